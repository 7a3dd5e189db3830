/*
 * About dialog: when it loads it fills its two labels with the assembly's product name and
 * version, and it closes from its one button, which AcceptButton also binds to Enter.
 */
namespace FavoriteLinkChecker
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// 情報画面です。プログラムの名前とバージョンを表示します。
    /// </summary>
    public class Form2 : Form
    {
        private Label lblName;
        private Label lblVersion;
        private Button btnOK;

        public Form2()
        {
            InitializeComponent();
        }

        private void Form2_Load(object sender, EventArgs e)
        {
            lblName.Text = Application.ProductName;
            lblVersion.Text = "バージョン " + Application.ProductVersion;
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            lblName = new Label();
            lblVersion = new Label();
            btnOK = new Button();
            SuspendLayout();
            // 
            // lblName
            // 
            lblName.AutoSize = true;
            lblName.Font = new Font("MS UI Gothic", 16F, FontStyle.Bold, GraphicsUnit.Point);
            lblName.Location = new Point(15, 15);
            lblName.Name = "lblName";
            // 
            // lblVersion
            // 
            lblVersion.AutoSize = true;
            lblVersion.Location = new Point(15, 55);
            lblVersion.Name = "lblVersion";
            // 
            // btnOK
            // 
            btnOK.Location = new Point(218, 85);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(90, 30);
            btnOK.Text = "閉じる";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // Form2
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(320, 127);
            Controls.Add(lblName);
            Controls.Add(lblVersion);
            Controls.Add(btnOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form2";
            StartPosition = FormStartPosition.CenterParent;
            Text = "情報";
            Load += Form2_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
