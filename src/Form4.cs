/*
 * Lets the user pick a browser and opens the matching bookmark dialog. For Chrome, Chromium Edge
 * and Vivaldi it scans the browser's User Data folder for profile subfolders and takes their
 * display names from the Local State JSON. For Firefox it parses profiles.ini instead. Either way
 * the results go into the shared profiles list, which each browser handler clears and refills
 * before passing it, with a FormKind, to frmSelectProfile. The remaining buttons open frmEdge,
 * Form1, Form2 or frmFile modally. The Check* methods switch browser buttons on or off depending
 * on whether bookmark files exist.
 */
namespace FavoriteLinkChecker
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.Json;
    using System.Windows.Forms;

    public class Form4 : Form
    {
        private IContainer components;
        private Button btnVivaldi;
        private Button btnChrome;
        private Button btnClose;
        private Button btnEdge;
        private Button btnInfo;
        private Button btnFile;
        private Button btnFireFox;
        private Label lblCaution;
        private Button btnChromiumEdge;
        private Button btnInternetExplorer;

        private readonly string CONST_EDGE_1 = "Packages\\";
        private readonly string CONST_EDGE_2 = "Microsoft.MicrosoftEdge_*";
        private readonly string CONST_EDGE_4 = "AC\\MicrosoftEdge\\User\\Default\\DataStore\\Data\\nouser1\\";
        private readonly string CONST_EDGE_5 = "DBStore\\";
        private readonly string CONST_EDGE_DB = "spartan.edb";
        /// <summary>
        /// The leading backslash is needed because CheckFireFox appends this to the AppData path by
        /// plain string concatenation, not Path.Combine.
        /// </summary>
        private readonly string CONST_BOOKMARK_PATH_1 = "\\Mozilla\\Firefox\\Profiles\\";
        private readonly string CONST_BOOKMARK_FILE_NAME = "places.sqlite";

        /// <summary>
        /// Shared scratch list for every browser handler; each one clears it before filling it, so
        /// the dialog only ever receives the profiles of the browser just clicked.
        /// </summary>
        List<ProfileInfo> profiles = new();

        public Form4()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Vivaldi用のボタン 処理
        /// </summary>
        /// <param name="sender"></param>
        private void btnVivaldi_Click(object sender, EventArgs e)
        {
            //フォルダ以下のDefaultフォルダ検索
            GetProfileForChromium(FormKind.Vivaldi);
            using frmSelectProfile fm = new()
            {
                Kind = FormKind.Vivaldi,
                Profiles = profiles
            };
            fm.ShowDialog();
        }


        /// <summary>
        /// Chrome用 処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChrome_Click(object sender, EventArgs e)
        {
            // Must run before the dialog is built, since the initializer below hands over the
            // profiles list this call has just refilled.
            GetProfileForChromium(FormKind.GoogleChrome);
            //選択画面を表示
            using frmSelectProfile fm = new()
            {
                Kind = FormKind.GoogleChrome,
                Profiles = profiles
            };
            fm.ShowDialog();
        }

        /// <summary>
        /// Edge用 処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEdge_Click(object sender, EventArgs e)
        {
            using frmEdge fm = new();
            fm.ShowDialog(this);
        }

        /// <summary>
        /// IE用 処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInternetExplorer_Click(object sender, EventArgs e)
        {
            using Form1 fm = new();
            fm.ShowDialog(this);
        }

        private void btnInfo_Click(object sender, EventArgs e)
        {
            using Form2 fm = new();
            fm.ShowDialog(this);
        }

        private void btnFile_Click(object sender, EventArgs e)
        {
            using frmFile fm = new();
            fm.ShowDialog(this);
        }

        private void Form4_Load(object sender, EventArgs e)
        {
            // Warns the user to close their browsers first, since an open browser may cause
            // errors.
            lblCaution.Text = "ブラウザは閉じて下さい。" + Environment.NewLine + "開いているとエラーが起きる可能性があります。";

            // Starts from an empty list; the browser handlers fill it on demand.
            profiles.Clear();
        }

        /// <summary>
        /// Firefox用 処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFireFox_Click(object sender, EventArgs e)
        {
            // Clears first so a Firefox click never shows profiles left over from a Chromium scan;
            // without profiles.ini the dialog still opens, with an empty list.
            profiles.Clear();
            string generalProfile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla\\Firefox");
            string profilesIni = Path.Combine(generalProfile, "profiles.ini");

            if (File.Exists(profilesIni))
            {
                // Holds the section being read; it is added to the list only once its header has
                // been seen.
                ProfileInfo profile = new();

                foreach (var line in System.IO.File.ReadAllLines(profilesIni))
                {
                    if (line.StartsWith("[Profile"))
                    {
                        // The first [Profile header finds profileName still null, so the empty
                        // starting object is reused rather than added as a blank entry.
                        if (profile.profileName != null)
                        {
                            profiles.Add(profile);
                            profile = new();
                        }
                        // Stores the whole header line, e.g. "[Profile0]", brackets included.
                        profile.profileName = line;
                    }
                    else if (line.StartsWith("Name="))
                    {
                        // Substring(5) drops the "Name=" prefix, so "Name=default-release" gives
                        // "default-release". Name= lines from any section land on the current
                        // object.
                        profile.userName = line.Substring(5);

                    }
                    else if (line.StartsWith("Path="))
                    {
                        // Relative paths use forward slashes, e.g. "Profiles/ab12.default" becomes
                        // "<AppData>\Mozilla\Firefox\Profiles\ab12.default"; an absolute path (a
                        // profile with IsRelative=0) is kept as it is.
                        profile.path = Path.Combine(generalProfile, line.Substring(5).Replace("/", @"\"));
                        // Uses the path just built, so this flag reflects the profile's folder
                        // whether the Name= line came before or after Path=.
                        profile.blnBookmarksExist = File.Exists(profile.path + "\\" + CONST_BOOKMARK_FILE_NAME);
                    }
                }

                // The last section has no following header to push it, so it is added here after
                // the loop.
                if (profile.profileName != null)
                {
                    profiles.Add(profile);
                }
            }

            using frmSelectProfile frm = new()
            {
                Kind = FormKind.FireFox,
                Profiles = profiles
            };
            frm.ShowDialog();
        }

        /// <summary>
        /// btnChromiumEdge_Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChromiumEdge_Click(object sender, EventArgs e)
        {
            GetProfileForChromium(FormKind.MicrosoftEdge);

            using frmSelectProfile frm = new()
            {
                Kind = FormKind.MicrosoftEdge,
                Profiles = profiles
            };
            frm.ShowDialog();
        }

        /// <summary>
        /// Runs the four button checks in turn; each sets one button's Enabled state from what is
        /// on disk.
        /// </summary>
        private void CheckBookmarksFile()
        {
            CheckIE();

            CheckChrome();

            CheckFireFox();

            CheckChromiumEdge();
        }

        private void CheckIE()
        {
            if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Favorites)))
            {
                btnVivaldi.Enabled = true;
            }
            else
            {
                btnVivaldi.Enabled = false;
            }
        }

        /// <summary>
        /// Enables Chrome only when a Bookmarks file sits in the "Default" or "Profile 1" folder;
        /// other profile folders are not looked at.
        /// </summary>
        private void CheckChrome()
        {
            var LocalApp = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            String path2 = LocalApp + @"\Google\Chrome\User Data\Default\Bookmarks";
            String path3 = LocalApp + @"\Google\Chrome\User Data\Profile 1\Bookmarks";

            if (System.IO.File.Exists(path2) || System.IO.File.Exists(path3))
            {
                btnChrome.Enabled = true;
            }
            else
            {
                btnChrome.Enabled = false;
            }
        }

        /// <summary>
        /// The button ends up enabled only if some direct subfolder of Profiles contains
        /// places.sqlite. A missing Profiles folder, or no such subfolder, leaves it disabled.
        /// </summary>
        private void CheckFireFox()
        {
            string profilesDir = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            profilesDir += CONST_BOOKMARK_PATH_1;

            if (!System.IO.Directory.Exists(profilesDir))
            {
                btnFireFox.Enabled = false;
                return;
            }
            else
            {
                btnFireFox.Enabled = false;
            }

            var dirs = System.IO.Directory.GetDirectories(profilesDir);

            if (dirs.Length != 0)
            {
                foreach (string path in dirs)
                {
                    string placesPath = path + "\\" + CONST_BOOKMARK_FILE_NAME;
                    if (System.IO.File.Exists(placesPath))
                    {
                        btnFireFox.Enabled = true;
                        // The first match is enough, so the scan stops here.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Checks only the Default profile's Bookmarks file.
        /// </summary>
        private void CheckChromiumEdge()
        {
            var LocalApp = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

            if (File.Exists(LocalApp + @"\Microsoft\Edge\User Data\Default\Bookmarks"))
            {
                btnChromiumEdge.Enabled = true;
            }
            else
            {
                btnChromiumEdge.Enabled = false;
            }
        }

        /// <summary>
        /// Rebuilds profiles for one Chromium-based browser. Only subfolders named "Default" or
        /// starting with "Profile " count. Each is paired with its display name from Local State's
        /// profile.info_cache, keyed by folder name. It returns with an empty list for any other
        /// kind, or when the User Data folder or Local State file is missing.
        /// </summary>
        private void GetProfileForChromium(FormKind kind)
        {
            profiles.Clear();
            var LocalApp = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string userDataDir = "";

            switch (kind)
            {
                case FormKind.GoogleChrome:
                    userDataDir = LocalApp + @"\Google\Chrome\User Data\";
                    break;
                case FormKind.MicrosoftEdge:
                    userDataDir = LocalApp + @"\Microsoft\Edge\User Data\";
                    break;
                case FormKind.Vivaldi:
                    userDataDir = LocalApp + @"\Vivaldi\User Data\";
                    break;
                default:
                    return;
            }

            // userDataDir ends with a backslash, so "Local State" can be appended directly below.
            if (!Directory.Exists(userDataDir))
            {
                return;
            }

            // Lazy and case-sensitive: a folder named "default" in lower case is skipped, and the
            // directory is only read when the loop below runs.
            var profileDirectories = Directory.EnumerateDirectories(userDataDir)
                 .Where(dir => Path.GetFileName(dir) == "Default" || Path.GetFileName(dir).StartsWith("Profile "));

            // Holds up to 100 info_cache entries; slots never filled keep a null ProfileName, so
            // they never match a folder name below.
            var infoCacheNames = new (string ProfileName, string UserName)[100];

            int idx = 0;

            string localStatePath = userDataDir + @"Local State";
            // Without Local State no profiles are listed at all, even when profile folders exist.
            if (!File.Exists(localStatePath))
            {
                return;
            }

            // Malformed JSON makes Parse throw; nothing here catches it.
            using (var jsonDoc = JsonDocument.Parse(File.ReadAllText(localStatePath)))
            {
                var root = jsonDoc.RootElement;

                // If either key is absent, no names are collected, but folders are still listed
                // below with a null userName.
                if (root.TryGetProperty("profile", out var profile)
                    && profile.TryGetProperty("info_cache", out var infoCache))
                {
                    foreach (var infoCacheItem in infoCache.EnumerateObject())
                    {
                        string profileName = infoCacheItem.Name;

                        // Entries lacking a "name" property are skipped and take no slot, so idx
                        // counts only named entries.
                        if (infoCacheItem.Value.TryGetProperty("name", out var nameProperty))
                        {
                            string userName = nameProperty.GetString();
                            // Example: key "Profile 1" with name "Work " is stored as ("Profile
                            // 1", "Work").
                            infoCacheNames[idx] = (profileName.Trim(), userName.TrimEnd());

                            idx++;
                        }
                    }
                }

                foreach (var dir in profileDirectories)
                {
                    var profileInfo = new ProfileInfo();
                    profileInfo.path = dir;
                    // Example: "...\User Data\Profile 1" checks "...\User Data\Profile
                    // 1\Bookmarks".
                    profileInfo.blnBookmarksExist = File.Exists(dir + "\\Bookmarks");
                    profileInfo.profileName = Path.GetFileName(dir);

                    // There is no break, so if two stored entries have the same profile name, the
                    // later one's user name wins.
                    for (int i = 0; i < infoCacheNames.Length; i++)
                    {
                        if (profileInfo.profileName == infoCacheNames[i].ProfileName)
                        {
                            profileInfo.userName = infoCacheNames[i].UserName;
                        }
                    }
                    profiles.Add(profileInfo);
                }
            }
        }

        /// <summary>
        /// Disposes designer-owned components before the base form releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places every control and wires each button's Click to its handler and Load
        /// to Form4_Load. SuspendLayout and ResumeLayout batch the layout work while properties are
        /// set.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form4));
            btnVivaldi = new Button();
            btnChrome = new Button();
            btnClose = new Button();
            btnEdge = new Button();
            btnInfo = new Button();
            btnFile = new Button();
            btnFireFox = new Button();
            lblCaution = new Label();
            btnChromiumEdge = new Button();
            btnInternetExplorer = new Button();
            SuspendLayout();
            // 
            // btnVivaldi
            // 
            btnVivaldi.Location = new Point(138, 79);
            btnVivaldi.Margin = new Padding(4);
            btnVivaldi.Name = "btnVivaldi";
            btnVivaldi.Size = new Size(117, 38);
            btnVivaldi.TabIndex = 0;
            btnVivaldi.Text = "Vivaldi用";
            btnVivaldi.UseVisualStyleBackColor = true;
            btnVivaldi.Click += btnVivaldi_Click;
            // 
            // btnChrome
            // 
            btnChrome.Location = new Point(15, 15);
            btnChrome.Margin = new Padding(4);
            btnChrome.Name = "btnChrome";
            btnChrome.Size = new Size(117, 38);
            btnChrome.TabIndex = 1;
            btnChrome.Text = "Chrome用";
            btnChrome.UseVisualStyleBackColor = true;
            btnChrome.Click += btnChrome_Click;
            // 
            // btnClose
            // 
            btnClose.Location = new Point(486, 79);
            btnClose.Margin = new Padding(4);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(117, 38);
            btnClose.TabIndex = 6;
            btnClose.Text = "閉じる";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += btnClose_Click;
            // 
            // btnEdge
            // 
            btnEdge.Location = new Point(263, 79);
            btnEdge.Margin = new Padding(4);
            btnEdge.Name = "btnEdge";
            btnEdge.Size = new Size(218, 38);
            btnEdge.TabIndex = 2;
            btnEdge.Text = "Old Edge用";
            btnEdge.UseVisualStyleBackColor = true;
            btnEdge.Click += btnEdge_Click;
            // 
            // btnInfo
            // 
            btnInfo.Location = new Point(486, 15);
            btnInfo.Margin = new Padding(4);
            btnInfo.Name = "btnInfo";
            btnInfo.Size = new Size(117, 38);
            btnInfo.TabIndex = 5;
            btnInfo.Text = "情報";
            btnInfo.UseVisualStyleBackColor = true;
            btnInfo.Click += btnInfo_Click;
            // 
            // btnFile
            // 
            btnFile.Location = new Point(15, 79);
            btnFile.Margin = new Padding(4);
            btnFile.Name = "btnFile";
            btnFile.Size = new Size(117, 38);
            btnFile.TabIndex = 4;
            btnFile.Text = "ファイル用";
            btnFile.UseVisualStyleBackColor = true;
            btnFile.Click += btnFile_Click;
            // 
            // btnFireFox
            // 
            btnFireFox.Location = new Point(138, 15);
            btnFireFox.Margin = new Padding(4);
            btnFireFox.Name = "btnFireFox";
            btnFireFox.Size = new Size(117, 38);
            btnFireFox.TabIndex = 3;
            btnFireFox.Text = "FireFox用";
            btnFireFox.UseVisualStyleBackColor = true;
            btnFireFox.Click += btnFireFox_Click;
            // 
            // lblCaution
            // 
            lblCaution.AutoSize = true;
            lblCaution.Font = new Font("MS UI Gothic", 16F, FontStyle.Regular, GraphicsUnit.Point);
            lblCaution.ForeColor = Color.Red;
            lblCaution.Location = new Point(15, 200);
            lblCaution.Margin = new Padding(4, 0, 4, 0);
            lblCaution.Name = "lblCaution";
            lblCaution.Size = new Size(63, 22);
            lblCaution.TabIndex = 7;
            lblCaution.Text = "label1";
            // 
            // btnChromiumEdge
            // 
            btnChromiumEdge.Location = new Point(263, 15);
            btnChromiumEdge.Margin = new Padding(4);
            btnChromiumEdge.Name = "btnChromiumEdge";
            btnChromiumEdge.Size = new Size(218, 38);
            btnChromiumEdge.TabIndex = 8;
            btnChromiumEdge.Text = "New Edge(Chromium)用";
            btnChromiumEdge.UseVisualStyleBackColor = true;
            btnChromiumEdge.Click += btnChromiumEdge_Click;
            // 
            // btnInternetExplorer
            // 
            btnInternetExplorer.Location = new Point(15, 143);
            btnInternetExplorer.Margin = new Padding(4);
            btnInternetExplorer.Name = "btnInternetExplorer";
            btnInternetExplorer.Size = new Size(117, 38);
            btnInternetExplorer.TabIndex = 9;
            btnInternetExplorer.Text = "IE用";
            btnInternetExplorer.UseVisualStyleBackColor = true;
            btnInternetExplorer.Click += btnInternetExplorer_Click;
            // 
            // Form4
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(620, 260);
            Controls.Add(btnInternetExplorer);
            Controls.Add(btnChromiumEdge);
            Controls.Add(lblCaution);
            Controls.Add(btnFireFox);
            Controls.Add(btnFile);
            Controls.Add(btnInfo);
            Controls.Add(btnEdge);
            Controls.Add(btnClose);
            Controls.Add(btnChrome);
            Controls.Add(btnVivaldi);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form4";
            Text = "選択画面";
            Load += Form4_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
