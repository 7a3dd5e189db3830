/*
 * Profile picker that shows the caller's Profiles one row each, in list order, and opens the check
 * screen chosen by Kind as a modal child for the selected row. Profiles must be set before the
 * form loads, because Load iterates it. Nothing sorts the list view, so a row's index maps
 * straight back into Profiles.
 */
namespace FavoriteLinkChecker
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// プロファイル選択画面です。選んだプロファイルでKindのチェック画面を開きます。
    /// </summary>
    public class frmSelectProfile : Form
    {
        private ListView lvProfiles;
        private ColumnHeader colUserName;
        private ColumnHeader colFolder;
        private Button btnSelect;
        private Button btnClose;

        /// <summary>
        /// 開く画面の種類
        /// </summary>
        public FormKind Kind { get; set; }

        /// <summary>
        /// 選択画面が集めたプロファイル
        /// </summary>
        public List<ProfileInfo> Profiles { get; set; }

        public frmSelectProfile()
        {
            InitializeComponent();
        }

        private void frmSelectProfile_Load(object sender, EventArgs e)
        {
            // For a path such as C:\Data\Profile 2 the second column shows "Profile 2". A path
            // ending in a separator would show an empty name.
            foreach (ProfileInfo profile in Profiles)
            {
                // ユーザー名とプロファイルのフォルダ名で見分けられるようにする
                lvProfiles.Items.Add(new ListViewItem(new[] { profile.userName ?? "", profile.path.Split('\\', '/').Last() }));
            }
        }

        /// <summary>
        /// 選んだプロファイルでチェック画面を開く
        /// </summary>
        private void btnSelect_Click(object sender, EventArgs e)
        {
            if (lvProfiles.SelectedIndices.Count == 0)
            {
                return;
            }

            // MultiSelect is off, so index 0 is the only selection. The using disposes the screen
            // once its modal ShowDialog returns.
            ProfileInfo profile = Profiles[lvProfiles.SelectedIndices[0]];
            using Form frm = Kind switch
            {
                FormKind.GoogleChrome => new Form3 { Profile = profile },
                FormKind.MicrosoftEdge => new frmChromiumEdge { Profile = profile },
                FormKind.Vivaldi => new frmVivaldi { Profile = profile },
                _ => new frmFireFox { Profile = profile },
            };
            frm.ShowDialog(this);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            lvProfiles = new ListView();
            colUserName = new ColumnHeader();
            colFolder = new ColumnHeader();
            btnSelect = new Button();
            btnClose = new Button();
            SuspendLayout();
            // 
            // lvProfiles
            // 
            lvProfiles.Columns.AddRange(new[] { colUserName, colFolder });
            lvProfiles.FullRowSelect = true;
            lvProfiles.HideSelection = false;
            lvProfiles.Location = new Point(15, 15);
            lvProfiles.MultiSelect = false;
            lvProfiles.Name = "lvProfiles";
            lvProfiles.Size = new Size(400, 180);
            lvProfiles.View = View.Details;
            colUserName.Text = "ユーザー名";
            colUserName.Width = 200;
            colFolder.Text = "プロファイル";
            colFolder.Width = 190;
            // 
            // btnSelect
            // 
            btnSelect.Location = new Point(202, 205);
            btnSelect.Name = "btnSelect";
            btnSelect.Size = new Size(100, 30);
            btnSelect.Text = "選択";
            btnSelect.UseVisualStyleBackColor = true;
            btnSelect.Click += btnSelect_Click;
            // 
            // btnClose
            // 
            btnClose.Location = new Point(315, 205);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(100, 30);
            btnClose.Text = "閉じる";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += btnClose_Click;
            // 
            // frmSelectProfile
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(430, 247);
            Controls.Add(lvProfiles);
            Controls.Add(btnSelect);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSelectProfile";
            StartPosition = FormStartPosition.CenterParent;
            Text = "プロファイル選択";
            Load += frmSelectProfile_Load;
            ResumeLayout(false);
        }
    }
}
