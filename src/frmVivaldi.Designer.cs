namespace FavoriteLinkChecker
{
    partial class frmVivaldi
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVivaldi));
            this.pnlMenu = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnDuplication = new System.Windows.Forms.Button();
            this.btnOption = new System.Windows.Forms.Button();
            this.ckbCheckUpDirectory = new System.Windows.Forms.CheckBox();
            this.ckbHatena = new System.Windows.Forms.CheckBox();
            this.btnRemove = new System.Windows.Forms.Button();
            this.lblErrorNumber = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.prgBar = new System.Windows.Forms.ProgressBar();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Duplication = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StayFlag = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.DeleteFlag = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.NotReplaceFlag = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Result = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.MyTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.URL = new System.Windows.Forms.DataGridViewLinkColumn();
            this.RedirectURL = new System.Windows.Forms.DataGridViewLinkColumn();
            this.UpResult = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UpTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UpURL = new System.Windows.Forms.DataGridViewLinkColumn();
            this.pnlMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMenu
            // 
            this.pnlMenu.Controls.Add(this.btnCancel);
            this.pnlMenu.Controls.Add(this.btnDuplication);
            this.pnlMenu.Controls.Add(this.btnOption);
            this.pnlMenu.Controls.Add(this.ckbCheckUpDirectory);
            this.pnlMenu.Controls.Add(this.ckbHatena);
            this.pnlMenu.Controls.Add(this.btnRemove);
            this.pnlMenu.Controls.Add(this.lblErrorNumber);
            this.pnlMenu.Controls.Add(this.btnClose);
            this.pnlMenu.Controls.Add(this.btnStart);
            this.pnlMenu.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlMenu.Location = new System.Drawing.Point(0, 0);
            this.pnlMenu.Margin = new System.Windows.Forms.Padding(4);
            this.pnlMenu.Name = "pnlMenu";
            this.pnlMenu.Size = new System.Drawing.Size(1421, 51);
            this.pnlMenu.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(108, 15);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(88, 29);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnDuplication
            // 
            this.btnDuplication.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnDuplication.ForeColor = System.Drawing.Color.DarkOrange;
            this.btnDuplication.Location = new System.Drawing.Point(1225, 15);
            this.btnDuplication.Margin = new System.Windows.Forms.Padding(4);
            this.btnDuplication.Name = "btnDuplication";
            this.btnDuplication.Size = new System.Drawing.Size(88, 29);
            this.btnDuplication.TabIndex = 9;
            this.btnDuplication.Text = "重複の解消";
            this.btnDuplication.UseVisualStyleBackColor = true;
            this.btnDuplication.Click += new System.EventHandler(this.btnDuplication_Click);
            // 
            // btnOption
            // 
            this.btnOption.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnOption.Location = new System.Drawing.Point(1149, 15);
            this.btnOption.Margin = new System.Windows.Forms.Padding(4);
            this.btnOption.Name = "btnOption";
            this.btnOption.Size = new System.Drawing.Size(68, 29);
            this.btnOption.TabIndex = 8;
            this.btnOption.Text = "オプション";
            this.btnOption.UseVisualStyleBackColor = true;
            this.btnOption.Click += new System.EventHandler(this.btnOption_Click);
            // 
            // ckbCheckUpDirectory
            // 
            this.ckbCheckUpDirectory.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.ckbCheckUpDirectory.AutoSize = true;
            this.ckbCheckUpDirectory.Location = new System.Drawing.Point(859, 20);
            this.ckbCheckUpDirectory.Margin = new System.Windows.Forms.Padding(4);
            this.ckbCheckUpDirectory.Name = "ckbCheckUpDirectory";
            this.ckbCheckUpDirectory.Size = new System.Drawing.Size(185, 19);
            this.ckbCheckUpDirectory.TabIndex = 7;
            this.ckbCheckUpDirectory.Text = "リンク切れの時上の階層をチェック";
            this.ckbCheckUpDirectory.UseVisualStyleBackColor = true;
            this.ckbCheckUpDirectory.Visible = false;
            // 
            // ckbHatena
            // 
            this.ckbHatena.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.ckbHatena.AutoSize = true;
            this.ckbHatena.Location = new System.Drawing.Point(1061, 20);
            this.ckbHatena.Margin = new System.Windows.Forms.Padding(4);
            this.ckbHatena.Name = "ckbHatena";
            this.ckbHatena.Size = new System.Drawing.Size(71, 19);
            this.ckbHatena.TabIndex = 5;
            this.ckbHatena.Text = "△も削除";
            this.ckbHatena.UseVisualStyleBackColor = true;
            this.ckbHatena.Visible = false;
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnRemove.Enabled = false;
            this.btnRemove.ForeColor = System.Drawing.Color.ForestGreen;
            this.btnRemove.Location = new System.Drawing.Point(1317, 15);
            this.btnRemove.Margin = new System.Windows.Forms.Padding(4);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(100, 29);
            this.btnRemove.TabIndex = 4;
            this.btnRemove.Text = "リンク切れ削除";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // lblErrorNumber
            // 
            this.lblErrorNumber.AutoSize = true;
            this.lblErrorNumber.Font = new System.Drawing.Font("MS UI Gothic", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.lblErrorNumber.ForeColor = System.Drawing.Color.OrangeRed;
            this.lblErrorNumber.Location = new System.Drawing.Point(298, 16);
            this.lblErrorNumber.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblErrorNumber.Name = "lblErrorNumber";
            this.lblErrorNumber.Size = new System.Drawing.Size(213, 22);
            this.lblErrorNumber.TabIndex = 3;
            this.lblErrorNumber.Text = "0件中0件がリンク切れ";
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(203, 15);
            this.btnClose.Margin = new System.Windows.Forms.Padding(4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(88, 29);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnStart
            // 
            this.btnStart.ForeColor = System.Drawing.Color.HotPink;
            this.btnStart.Location = new System.Drawing.Point(14, 15);
            this.btnStart.Margin = new System.Windows.Forms.Padding(4);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(88, 29);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "チェック開始";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // prgBar
            // 
            this.prgBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.prgBar.Location = new System.Drawing.Point(0, 51);
            this.prgBar.Margin = new System.Windows.Forms.Padding(4);
            this.prgBar.Name = "prgBar";
            this.prgBar.Size = new System.Drawing.Size(1421, 42);
            this.prgBar.TabIndex = 4;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Duplication,
            this.StayFlag,
            this.DeleteFlag,
            this.NotReplaceFlag,
            this.Result,
            this.MyTitle,
            this.URL,
            this.RedirectURL,
            this.UpResult,
            this.UpTitle,
            this.UpURL});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 93);
            this.dataGridView1.Margin = new System.Windows.Forms.Padding(4);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowTemplate.Height = 21;
            this.dataGridView1.Size = new System.Drawing.Size(1421, 297);
            this.dataGridView1.TabIndex = 5;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.Sorted += new System.EventHandler(this.dataGridView1_Sorted);
            // 
            // Duplication
            // 
            this.Duplication.DataPropertyName = "Duplication";
            this.Duplication.HeaderText = "重複";
            this.Duplication.Name = "Duplication";
            this.Duplication.ReadOnly = true;
            this.Duplication.Width = 40;
            // 
            // StayFlag
            // 
            this.StayFlag.DataPropertyName = "StayFlag";
            this.StayFlag.HeaderText = "残す";
            this.StayFlag.Name = "StayFlag";
            this.StayFlag.ReadOnly = true;
            this.StayFlag.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.StayFlag.Width = 40;
            // 
            // DeleteFlag
            // 
            this.DeleteFlag.DataPropertyName = "DeleteFlag";
            this.DeleteFlag.HeaderText = "削除";
            this.DeleteFlag.Name = "DeleteFlag";
            this.DeleteFlag.ReadOnly = true;
            this.DeleteFlag.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.DeleteFlag.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.DeleteFlag.Width = 40;
            // 
            // NotReplaceFlag
            // 
            this.NotReplaceFlag.DataPropertyName = "NotReplaceFlag";
            this.NotReplaceFlag.HeaderText = "置き換えない";
            this.NotReplaceFlag.Name = "NotReplaceFlag";
            this.NotReplaceFlag.ReadOnly = true;
            this.NotReplaceFlag.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.NotReplaceFlag.ToolTipText = "リダイレクトURLで置き換えない";
            // 
            // Result
            // 
            this.Result.DataPropertyName = "Result";
            this.Result.HeaderText = "結果";
            this.Result.Name = "Result";
            this.Result.ReadOnly = true;
            this.Result.Width = 40;
            // 
            // MyTitle
            // 
            this.MyTitle.DataPropertyName = "MyTitle";
            this.MyTitle.HeaderText = "タイトル";
            this.MyTitle.Name = "MyTitle";
            this.MyTitle.ReadOnly = true;
            this.MyTitle.Width = 300;
            // 
            // URL
            // 
            this.URL.DataPropertyName = "URL";
            this.URL.HeaderText = "URL";
            this.URL.Name = "URL";
            this.URL.ReadOnly = true;
            this.URL.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.URL.Width = 300;
            // 
            // RedirectURL
            // 
            this.RedirectURL.DataPropertyName = "RedirectURL";
            this.RedirectURL.HeaderText = "リダイレクトURL";
            this.RedirectURL.Name = "RedirectURL";
            this.RedirectURL.ReadOnly = true;
            this.RedirectURL.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // UpResult
            // 
            this.UpResult.DataPropertyName = "UpResult";
            this.UpResult.HeaderText = "上の階層の結果";
            this.UpResult.Name = "UpResult";
            this.UpResult.ReadOnly = true;
            this.UpResult.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // UpTitle
            // 
            this.UpTitle.DataPropertyName = "UpTitle";
            this.UpTitle.HeaderText = "上の階層のタイトル";
            this.UpTitle.Name = "UpTitle";
            this.UpTitle.ReadOnly = true;
            // 
            // UpURL
            // 
            this.UpURL.DataPropertyName = "UpURL";
            this.UpURL.HeaderText = "上の階層のURL";
            this.UpURL.Name = "UpURL";
            this.UpURL.ReadOnly = true;
            this.UpURL.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.UpURL.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // frmVivaldi
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1421, 390);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.prgBar);
            this.Controls.Add(this.pnlMenu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "frmVivaldi";
            this.Text = "Vivaldi用画面";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmVivaldi_FormClosed);
            this.Load += new System.EventHandler(this.frmVivaldi_Load);
            this.pnlMenu.ResumeLayout(false);
            this.pnlMenu.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel pnlMenu;
        private System.Windows.Forms.CheckBox ckbHatena;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Label lblErrorNumber;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.ProgressBar prgBar;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.CheckBox ckbCheckUpDirectory;
        private System.Windows.Forms.Button btnOption;
        private System.Windows.Forms.Button btnDuplication;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.DataGridViewTextBoxColumn Duplication;
        private System.Windows.Forms.DataGridViewCheckBoxColumn StayFlag;
        private System.Windows.Forms.DataGridViewCheckBoxColumn DeleteFlag;
        private System.Windows.Forms.DataGridViewCheckBoxColumn NotReplaceFlag;
        private System.Windows.Forms.DataGridViewTextBoxColumn Result;
        private System.Windows.Forms.DataGridViewTextBoxColumn MyTitle;
        private System.Windows.Forms.DataGridViewLinkColumn URL;
        private System.Windows.Forms.DataGridViewLinkColumn RedirectURL;
        private System.Windows.Forms.DataGridViewTextBoxColumn UpResult;
        private System.Windows.Forms.DataGridViewTextBoxColumn UpTitle;
        private System.Windows.Forms.DataGridViewLinkColumn UpURL;
    }
}
