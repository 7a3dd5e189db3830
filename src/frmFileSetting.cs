/*
 * Dialog that writes a file path and a text encoding back into its owner, which must be a frmFile,
 * because every handler casts Owner and Owner must be set before Show. Loading clears the owner's
 * FilePath, so leaving by Cancel or by the close box leaves it empty. Only OK stores the text box
 * and the chosen encoding.
 */
namespace FavoriteLinkChecker
{
    using System;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// ファイル設定画面です。チェックするファイルのパスと文字コードをファイル用画面(Owner)に設定します。
    /// </summary>
    public class frmFileSetting : Form
    {
        private Label lblPath;
        private TextBox txtPath;
        private Button btnBrowse;
        private Label lblEncoding;
        private ComboBox cmbEncoding;
        private Button btnOK;
        private Button btnCancel;

        public frmFileSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// OKで設定するまでファイル用画面のパスは空（未設定）
        /// </summary>
        private void frmFileSetting_Load(object sender, EventArgs e)
        {
            ((frmFile)Owner).FilePath = string.Empty;
        }

        /// <summary>
        /// ファイルを選ぶ
        /// </summary>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                if (ofd.ShowDialog(this) == DialogResult.OK)
                {
                    txtPath.Text = ofd.FileName;
                }
            }
        }

        /// <summary>
        /// パスと文字コードを設定する。パスが空ならファイル用画面は未設定として扱う
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            frmFile owner = (frmFile)Owner;
            owner.FilePath = txtPath.Text;
            // The combo box is a drop-down list preset to index 0, so SelectedItem is never null
            // and GetEncoding always gets "UTF-8" or "Shift_JIS".
            owner.FileEncoding = Encoding.GetEncoding((string)cmbEncoding.SelectedItem);
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            lblPath = new Label();
            txtPath = new TextBox();
            btnBrowse = new Button();
            lblEncoding = new Label();
            cmbEncoding = new ComboBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // lblPath
            // 
            lblPath.AutoSize = true;
            lblPath.Location = new Point(15, 18);
            lblPath.Name = "lblPath";
            lblPath.Text = "ファイル";
            // 
            // txtPath
            // 
            txtPath.Location = new Point(90, 15);
            txtPath.Name = "txtPath";
            txtPath.Size = new Size(330, 23);
            // 
            // btnBrowse
            // 
            btnBrowse.Location = new Point(430, 13);
            btnBrowse.Name = "btnBrowse";
            btnBrowse.Size = new Size(75, 27);
            btnBrowse.Text = "参照";
            btnBrowse.UseVisualStyleBackColor = true;
            btnBrowse.Click += btnBrowse_Click;
            // 
            // lblEncoding
            // 
            lblEncoding.AutoSize = true;
            lblEncoding.Location = new Point(15, 53);
            lblEncoding.Name = "lblEncoding";
            lblEncoding.Text = "文字コード";
            // 
            // cmbEncoding
            // 
            cmbEncoding.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbEncoding.Items.AddRange(new object[] { "UTF-8", "Shift_JIS" });
            cmbEncoding.Location = new Point(90, 50);
            cmbEncoding.Name = "cmbEncoding";
            cmbEncoding.SelectedIndex = 0;
            cmbEncoding.Size = new Size(150, 23);
            // 
            // btnOK
            // 
            btnOK.Location = new Point(330, 90);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(85, 30);
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(420, 90);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(85, 30);
            btnCancel.Text = "キャンセル";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // frmFileSetting
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(520, 132);
            Controls.Add(lblPath);
            Controls.Add(txtPath);
            Controls.Add(btnBrowse);
            Controls.Add(lblEncoding);
            Controls.Add(cmbEncoding);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmFileSetting";
            StartPosition = FormStartPosition.CenterParent;
            Text = "ファイル設定";
            Load += frmFileSetting_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
