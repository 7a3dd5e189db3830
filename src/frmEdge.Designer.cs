using System;
using System.Drawing;
using System.Windows.Forms;

namespace FavoriteLinkChecker
{
    partial class frmEdge
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmEdge));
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
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column8 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.StayFlag = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RowId = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewLinkColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewLinkColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column7 = new System.Windows.Forms.DataGridViewLinkColumn();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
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
            this.pnlMenu.Name = "pnlMenu";
            this.pnlMenu.Size = new System.Drawing.Size(1218, 41);
            this.pnlMenu.TabIndex = 1;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(93, 12);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnDuplication
            // 
            this.btnDuplication.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDuplication.ForeColor = System.Drawing.Color.DarkOrange;
            this.btnDuplication.Location = new System.Drawing.Point(1053, 12);
            this.btnDuplication.Name = "btnDuplication";
            this.btnDuplication.Size = new System.Drawing.Size(75, 23);
            this.btnDuplication.TabIndex = 9;
            this.btnDuplication.Text = "重複の解消";
            this.btnDuplication.UseVisualStyleBackColor = true;
            this.btnDuplication.Click += new System.EventHandler(this.btnDuplication_Click);
            // 
            // btnOption
            // 
            this.btnOption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOption.Location = new System.Drawing.Point(992, 12);
            this.btnOption.Name = "btnOption";
            this.btnOption.Size = new System.Drawing.Size(58, 23);
            this.btnOption.TabIndex = 8;
            this.btnOption.Text = "オプション";
            this.btnOption.UseVisualStyleBackColor = true;
            this.btnOption.Click += new System.EventHandler(this.btnOption_Click);
            // 
            // ckbCheckUpDirectory
            // 
            this.ckbCheckUpDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ckbCheckUpDirectory.AutoSize = true;
            this.ckbCheckUpDirectory.Location = new System.Drawing.Point(706, 16);
            this.ckbCheckUpDirectory.Name = "ckbCheckUpDirectory";
            this.ckbCheckUpDirectory.Size = new System.Drawing.Size(179, 16);
            this.ckbCheckUpDirectory.TabIndex = 7;
            this.ckbCheckUpDirectory.Text = "リンク切れの時上の階層をチェック";
            this.ckbCheckUpDirectory.UseVisualStyleBackColor = true;
            // 
            // ckbHatena
            // 
            this.ckbHatena.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ckbHatena.AutoSize = true;
            this.ckbHatena.Location = new System.Drawing.Point(891, 16);
            this.ckbHatena.Name = "ckbHatena";
            this.ckbHatena.Size = new System.Drawing.Size(69, 16);
            this.ckbHatena.TabIndex = 5;
            this.ckbHatena.Text = "△も削除";
            this.ckbHatena.UseVisualStyleBackColor = true;
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemove.Enabled = false;
            this.btnRemove.ForeColor = System.Drawing.Color.ForestGreen;
            this.btnRemove.Location = new System.Drawing.Point(1129, 12);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(86, 23);
            this.btnRemove.TabIndex = 4;
            this.btnRemove.Text = "リンク切れ削除";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // lblErrorNumber
            // 
            this.lblErrorNumber.AutoSize = true;
            this.lblErrorNumber.Font = new System.Drawing.Font("MS UI Gothic", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblErrorNumber.ForeColor = System.Drawing.Color.OrangeRed;
            this.lblErrorNumber.Location = new System.Drawing.Point(255, 13);
            this.lblErrorNumber.Name = "lblErrorNumber";
            this.lblErrorNumber.Size = new System.Drawing.Size(213, 22);
            this.lblErrorNumber.TabIndex = 3;
            this.lblErrorNumber.Text = "0件中0件がリンク切れ";
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(174, 12);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnStart
            // 
            this.btnStart.ForeColor = System.Drawing.Color.HotPink;
            this.btnStart.Location = new System.Drawing.Point(12, 12);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "チェック開始";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column8,
            this.StayFlag,
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5,
            this.Column6,
            this.Column7,
            this.RowId});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 75);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowTemplate.Height = 21;
            this.dataGridView1.Size = new System.Drawing.Size(1218, 156);
            this.dataGridView1.TabIndex = 7;
            this.dataGridView1.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellContentClick);
            this.dataGridView1.Sorted += new System.EventHandler(this.dataGridView1_Sorted);
            // 
            // Column8
            // 
            this.Column8.DataPropertyName = "Duplication";
            this.Column8.HeaderText = "重複";
            this.Column8.Name = "Column8";
            this.Column8.ReadOnly = true;
            this.Column8.Width = 40;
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
            // Column1
            // 
            this.Column1.DataPropertyName = "Result";
            this.Column1.HeaderText = "結果";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Width = 40;
            // 
            // RowId
            // 
            this.RowId.DataPropertyName = "RowId";
            this.RowId.HeaderText = "行番号";
            this.RowId.Name = "RowId";
            this.RowId.ReadOnly = true;
            this.RowId.Width = 70;
            // 
            // Column2
            // 
            this.Column2.DataPropertyName = "Title";
            this.Column2.HeaderText = "タイトル";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Width = 300;
            // 
            // Column3
            // 
            this.Column3.DataPropertyName = "URL";
            this.Column3.HeaderText = "URL";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column3.Width = 300;
            // 
            // Column4
            // 
            this.Column4.DataPropertyName = "RedirectURL";
            this.Column4.HeaderText = "リダイレクトURL";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // Column5
            // 
            this.Column5.DataPropertyName = "UpResult";
            this.Column5.HeaderText = "上の階層の結果";
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            this.Column5.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            // 
            // Column6
            // 
            this.Column6.DataPropertyName = "UpTitle";
            this.Column6.HeaderText = "上の階層のタイトル";
            this.Column6.Name = "Column6";
            this.Column6.ReadOnly = true;
            // 
            // Column7
            // 
            this.Column7.DataPropertyName = "UpURL";
            this.Column7.HeaderText = "上の階層のURL";
            this.Column7.Name = "Column7";
            this.Column7.ReadOnly = true;
            this.Column7.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column7.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.progressBar1.Location = new System.Drawing.Point(0, 41);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(1218, 34);
            this.progressBar1.TabIndex = 6;
            // 
            // frmEdge
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1218, 231);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.pnlMenu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmEdge";
            this.Text = "Edge用画面";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmEdge_FormClosed);
            this.Load += new System.EventHandler(this.frmEdge_Load);
            this.pnlMenu.ResumeLayout(false);
            this.pnlMenu.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel pnlMenu;
        private System.Windows.Forms.Button btnOption;
        private System.Windows.Forms.CheckBox ckbCheckUpDirectory;
        private System.Windows.Forms.CheckBox ckbHatena;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Label lblErrorNumber;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private Button btnDuplication;
        private DataGridViewTextBoxColumn Column8;
        private DataGridViewLinkColumn Column7;
        private DataGridViewTextBoxColumn Column6;
        private DataGridViewTextBoxColumn Column5;
        private DataGridViewLinkColumn Column4;
        private DataGridViewLinkColumn Column3;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn RowId;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewCheckBoxColumn StayFlag;
        private Button btnCancel;
    }
}
