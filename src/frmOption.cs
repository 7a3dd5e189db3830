/*
 * Options dialog that reads and writes its owner's settings by reflection, so it can serve any
 * form with the named public properties. The timeout goes to the owner's TimeoutPeriod. Each check
 * box's Tag names a bool property, and a box whose property the owner lacks is hidden and skipped
 * on OK. Cancel closes without writing anything.
 */
namespace FavoriteLinkChecker
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// オプション画面です。開いたチェック画面(Owner)の設定を表示し、OKで書き戻します。
    /// 画面が持たない設定は表示しません。
    /// </summary>
    public class frmOption : Form
    {
        /// <summary>
        /// HttpClientが受け付ける最大のタイムアウト（秒）
        /// </summary>
        private const int CONST_MAX_TIMEOUT = int.MaxValue / 1000;

        private FlowLayoutPanel pnlOptions;
        private Label lblTimeout;
        private NumericUpDown nudTimeout;
        private CheckBox ckbCheckUpDirectory;
        private CheckBox ckbHatena;
        private CheckBox ckbError;
        private CheckBox ckbTimeout;
        private CheckBox ckbReplaceRedirect;
        private Button btnOK;
        private Button btnCancel;

        public frmOption()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 各チェックボックスのTagに書いた名前の設定を画面から読む
        /// </summary>
        private void frmOption_Load(object sender, EventArgs e)
        {
            // Old Edge用画面のタイムアウトだけはミリ秒
            lblTimeout.Text = Owner is frmEdge ? "タイムアウト（ミリ秒）" : "タイムアウト（秒）";
            // GetProperty looks on the owner's runtime type, so the owner needs a public int
            // TimeoutPeriod or this line throws. A stored value outside 1 to CONST_MAX_TIMEOUT
            // also throws, since NumericUpDown.Value rejects values beyond Minimum and Maximum.
            nudTimeout.Value = (int)Owner.GetType().GetProperty(nameof(frmFile.TimeoutPeriod)).GetValue(Owner);

            foreach (CheckBox ckb in pnlOptions.Controls.OfType<CheckBox>())
            {
                PropertyInfo property = Owner.GetType().GetProperty((string)ckb.Tag);
                ckb.Visible = property != null;
                ckb.Checked = property != null && (bool)property.GetValue(Owner);
            }
        }

        /// <summary>
        /// 設定を画面に書き戻す
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Owner.GetType().GetProperty(nameof(frmFile.TimeoutPeriod)).SetValue(Owner, (int)nudTimeout.Value);

            foreach (CheckBox ckb in pnlOptions.Controls.OfType<CheckBox>())
            {
                // The null-conditional skips the boxes that Load hid, so an owner lacking a
                // property is never written.
                Owner.GetType().GetProperty((string)ckb.Tag)?.SetValue(Owner, ckb.Checked);
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            pnlOptions = new FlowLayoutPanel();
            lblTimeout = new Label();
            nudTimeout = new NumericUpDown();
            ckbCheckUpDirectory = new CheckBox();
            ckbHatena = new CheckBox();
            ckbError = new CheckBox();
            ckbTimeout = new CheckBox();
            ckbReplaceRedirect = new CheckBox();
            btnOK = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)nudTimeout).BeginInit();
            pnlOptions.SuspendLayout();
            SuspendLayout();
            // 
            // pnlOptions
            // 
            pnlOptions.AutoSize = true;
            pnlOptions.Controls.AddRange(new Control[] { lblTimeout, nudTimeout, ckbCheckUpDirectory, ckbHatena, ckbError, ckbTimeout, ckbReplaceRedirect });
            pnlOptions.Dock = DockStyle.Top;
            pnlOptions.FlowDirection = FlowDirection.TopDown;
            pnlOptions.Name = "pnlOptions";
            pnlOptions.Padding = new Padding(10);
            // 
            // lblTimeout
            // 
            lblTimeout.AutoSize = true;
            lblTimeout.Name = "lblTimeout";
            // 
            // nudTimeout
            // 
            nudTimeout.Maximum = CONST_MAX_TIMEOUT;
            nudTimeout.Minimum = 1;
            nudTimeout.Name = "nudTimeout";
            nudTimeout.Size = new Size(120, 23);
            // 
            // チェックボックス（Tagは画面の設定の名前）
            // 
            ckbCheckUpDirectory.AutoSize = true;
            ckbCheckUpDirectory.Name = "ckbCheckUpDirectory";
            ckbCheckUpDirectory.Tag = nameof(frmFile.CheckUpDirectory);
            ckbCheckUpDirectory.Text = "リンク切れの時上の階層をチェック";
            ckbHatena.AutoSize = true;
            ckbHatena.Name = "ckbHatena";
            ckbHatena.Tag = nameof(frmFile.DeleteHatena);
            ckbHatena.Text = "△も削除";
            ckbError.AutoSize = true;
            ckbError.Name = "ckbError";
            ckbError.Tag = nameof(frmFile.DeleteError);
            ckbError.Text = "Eも削除";
            ckbTimeout.AutoSize = true;
            ckbTimeout.Name = "ckbTimeout";
            ckbTimeout.Tag = nameof(frmFile.DeleteTimeout);
            ckbTimeout.Text = "Tも削除";
            ckbReplaceRedirect.AutoSize = true;
            ckbReplaceRedirect.Name = "ckbReplaceRedirect";
            ckbReplaceRedirect.Tag = nameof(frmFile.ReplaceRedirect);
            ckbReplaceRedirect.Text = "リダイレクトを置き換える";
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Location = new Point(90, 265);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(90, 30);
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.Location = new Point(190, 265);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(90, 30);
            btnCancel.Text = "キャンセル";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // frmOption
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(292, 307);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            Controls.Add(pnlOptions);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmOption";
            StartPosition = FormStartPosition.CenterParent;
            Text = "オプション";
            Load += frmOption_Load;
            ((System.ComponentModel.ISupportInitialize)nudTimeout).EndInit();
            pnlOptions.ResumeLayout(false);
            pnlOptions.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
