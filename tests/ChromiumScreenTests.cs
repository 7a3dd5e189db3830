/*
 * xUnit tests that drive the Chrome (Form3), Chromium Edge and Vivaldi check screens through their
 * own controls, against a local TestServer and a Home directory; each theory runs once per screen
 * type in Screens. Open writes a Bookmarks JSON file into a profile folder under the browser's
 * user-data path, creates the screen by reflection, sets its Profile and shows it, so the screen's
 * Load reads that file. Tests then press buttons or call handlers through Ui and wait for results.
 * Finally they read the grid cells or parse the rewritten Bookmarks file through Saved.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Forms;
using Xunit;

namespace FavoriteLinkChecker.Tests
{
    /// <summary>
    /// The three screens that read Chromium's Bookmarks JSON: Chrome (Form3), Chromium Edge and Vivaldi.
    /// </summary>
    public class ChromiumScreenTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test case and disposes it afterwards, so each test
        /// gets its own server and home.
        /// </summary>
        readonly TestServer server = new();
        readonly Home home = new();

        public void Dispose()
        {
            server.Dispose();
            home.Dispose();
        }

        /// <summary>
        /// Builds one Chromium bookmark node of type url. Name and url are pasted into the JSON
        /// unescaped, so they must hold no quote or backslash.
        /// </summary>
        static string Item(int id, string name, string url) =>
            $"{{\n   \"date_added\": \"1\",\n   \"id\": \"{id}\",\n   \"meta_info\": {{\n      \"last_visited\": \"1\"\n   }},\n   \"name\": \"{name}\",\n   \"type\": \"url\",\n   \"url\": \"{url}\"\n}}";

        /// <summary>Seven bookmarks, one of each result and the 200 page twice, one of them in a sub-folder.</summary>
        string Bookmarks() =>
            "{\n   \"checksum\": \"0\",\n   \"roots\": {\n      \"bookmark_bar\": {\n         \"children\": [ "
            + string.Join(", ", Item(5, "OK page", server.Url + "ok"), Item(6, "Missing page", server.Url + "docs/notfound/"),
                Item(7, "Server error", server.Url + "error"), Item(8, "Moved page", server.Url + "redirect"))
            + " ],\n         \"id\": \"1\",\n         \"name\": \"Bookmarks bar\",\n         \"type\": \"folder\"\n      },\n"
            + "      \"other\": {\n         \"children\": [ {\n            \"children\": [ "
            + string.Join(", ", Item(9, "Slow page", server.Url + "slow"), Item(10, "Refused", server.Refused), Item(11, "OK page again", server.Url + "ok"))
            + " ],\n            \"id\": \"12\",\n            \"name\": \"Folder\",\n            \"type\": \"folder\"\n         } ],\n"
            + "         \"id\": \"2\",\n         \"name\": \"Other bookmarks\",\n         \"type\": \"folder\"\n      }\n   },\n   \"version\": 1\n}\n";

        /// <summary>
        /// Relative user-data folder per screen type. Any type other than Form3 and frmChromiumEdge
        /// gets Vivaldi's.
        /// </summary>
        static string UserData(Type screen) =>
            screen == typeof(Form3) ? "Google/Chrome/User Data" : screen == typeof(frmChromiumEdge) ? "Microsoft/Edge/User Data" : "Vivaldi/User Data";

        /// <summary>
        /// Set by Open and read by Saved, so Saved works only after Open in the same test.
        /// </summary>
        string profileDir;

        /// <summary>
        /// home.Chromium writes the given Bookmarks text, or Bookmarks() when null, into a profile
        /// folder and returns its path. Profile is set before Show because the screen reads the
        /// file while loading.
        /// </summary>
        Form Open(Type screen, string bookmarks = null)
        {
            profileDir = home.Chromium(UserData(screen), ("Default", "Person 1", bookmarks ?? Bookmarks()));
            Form form = (Form)Activator.CreateInstance(screen);
            screen.GetProperty("Profile").SetValue(form, new ProfileInfo { profileName = "Default", path = profileDir, blnBookmarksExist = true });
            form.Show();
            return form;
        }

        /// <summary>
        /// Single throws when no row or more than one row has the title, so titles within one
        /// test's bookmarks must be unique.
        /// </summary>
        static DataGridViewRow Row(Form form, string title) => Ui.Grid(form).Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["MyTitle"].Value == title);

        /// <summary>
        /// Calls ToString on the cell value, so a null cell throws; the assertions of "" show that
        /// the screens fill empty cells with empty text.
        /// </summary>
        static string Cell(Form form, string title, string column) => Row(form, title).Cells[column].Value.ToString();

        /// <summary>The saved bookmarks as "name|url", in file order; the file must be valid JSON.</summary>
        string[] Saved() => JsonDocument.Parse(File.ReadAllText(Path.Combine(profileDir, "Bookmarks"))).RootElement.GetProperty("roots")
            .EnumerateObject().SelectMany(root => Titles(root.Value)).ToArray();

        /// <summary>
        /// Walks a node recursively: a url node gives one "name|url" entry, and any other node must
        /// have children, which are flattened in file order.
        /// </summary>
        static string[] Titles(JsonElement node) => node.GetProperty("type").GetString() == "url"
            ? new[] { node.GetProperty("name").GetString() + "|" + node.GetProperty("url").GetString() }
            : node.GetProperty("children").EnumerateArray().SelectMany(Titles).ToArray();

        /// <summary>
        /// The three Chromium screens that every theory below runs against.
        /// </summary>
        public static TheoryData<Type> Screens => new() { typeof(Form3), typeof(frmChromiumEdge), typeof(frmVivaldi) };

        [Theory]
        [MemberData(nameof(Screens))]
        public void LoadListsEveryBookmarkWithDuplicates(Type screen)
        {
            using Form form = Open(screen);
            // Grid order follows the file: the bar's four items come first, then the three inside
            // the sub-folder under Other bookmarks.
            Assert.Equal(new[] { "OK page", "Missing page", "Server error", "Moved page", "Slow page", "Refused", "OK page again" },
                Ui.Grid(form).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["MyTitle"].Value));
            Assert.Equal(server.Url + "docs/notfound/", Cell(form, "Missing page", "URL"));
            // OK page and OK page again share one URL, so each counts 2 and the label reports one
            // duplicate. A unique URL such as Refused counts 1.
            Assert.Equal("2", Cell(form, "OK page again", "Duplication"));
            Assert.Equal("1", Cell(form, "Refused", "Duplication"));
            Assert.Equal("重複数は1件です", Ui.Get<Label>(form, "lblErrorNumber").Text);
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void MissingBookmarksFileGivesTheScreensError(Type screen)
        {
            // Null bookmarks text, so the screen finds no file to read; blnBookmarksExist false
            // matches that.
            string dir = home.Chromium(UserData(screen), ("Default", "Person 1", null));
            using Form form = (Form)Activator.CreateInstance(screen);
            screen.GetProperty("Profile").SetValue(form, new ProfileInfo { path = dir, blnBookmarksExist = false });
            // Cleared first so that index 0 is the message this screen shows while loading.
            Ui.Messages.Clear();
            form.Show();
            Ui.Until(() => Ui.Messages.Count > 0);
            Assert.Contains("お気に入りのファイルの読み込みに失敗しました。", Ui.Messages[0]);
            Assert.False(Ui.Get<Button>(form, "btnStart").Enabled);
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void CheckMarksEachResultAndColoursTheRows(Type screen)
        {
            using Form form = Open(screen);
            // Each server path gives one mark: ok gives ○, docs/notfound/ gives ×, error gives E,
            // redirect gives R with its target, slow gives T and the refused address gives △.
            Ui.Check(form, 1);
            Assert.Equal("○", Cell(form, "OK page", "Result"));
            Assert.Equal("×", Cell(form, "Missing page", "Result"));
            Assert.Equal("E", Cell(form, "Server error", "Result"));
            Assert.Equal("R", Cell(form, "Moved page", "Result"));
            Assert.Equal(server.Url + "ok", Cell(form, "Moved page", "RedirectURL"));
            Assert.Equal("T", Cell(form, "Slow page", "Result"));
            Assert.Equal("△", Cell(form, "Refused", "Result"));
            // For a △ row, UpURL holds the same address with https in place of http.
            Assert.Equal(server.Refused.Replace("http://", "https://"), Cell(form, "Refused", "UpURL"));
            // Only × counts as broken, so the summary reads 1 of 7; E, R, T and △ are not counted.
            Assert.Equal("チェック完了！ 7件中1件がリンク切れ", Ui.Get<Label>(form, "lblErrorNumber").Text);
            // The progress bar ends at the number of bookmarks checked.
            Assert.Equal(7, Ui.Get<ProgressBar>(form, "prgBar").Value);
            Assert.Equal(Color.Pink, Row(form, "Missing page").Cells["URL"].Style.BackColor);
            Assert.Equal(Color.LightGreen, Row(form, "Moved page").Cells["URL"].Style.BackColor);
            Assert.True(Ui.Get<Button>(form, "btnRemove").Enabled);
        }

        /// <summary>A Bookmarks file of one bar with the given items.</summary>
        static string Bar(IEnumerable<string> items) => "{\n   \"roots\": {\n      \"bookmark_bar\": {\n         \"children\": [ "
            + string.Join(", ", items) + " ],\n         \"type\": \"folder\"\n      }\n   }\n}\n";

        [Theory]
        [MemberData(nameof(Screens))]
        public void HttpLinkAnsweringOnlyOverHttpsIsMarkedMovedThereOrTimedOut(Type screen)
        {
            using Form form = Open(screen, Bar(new[] { Item(5, "Secure", server.HttpsOnly), Item(6, "Secure but slow", server.HttpsSlow) }));
            Ui.TrustTestCertificate(form);
            Ui.Check(form, 3);
            Assert.Equal("R", Cell(form, "Secure", "Result"));
            // An http address that answers only over https is recorded as R with the https form as
            // its redirect URL. A slow https answer gives T instead.
            Assert.Equal(server.HttpsOnly.Replace("http://", "https://"), Cell(form, "Secure", "RedirectURL"));
            Assert.Equal("T", Cell(form, "Secure but slow", "Result"));
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void ManyRowsFinishingTogetherAllGetTheirResult(Type screen)
        {
            using Form form = Open(screen, Bar(Enumerable.Range(0, 1000).Select(i => Item(i, "Page " + i, server.Url + "ok"))));
            // A thousand rows on one URL make many answers arrive together. The check that no
            // Result text is empty shows that every row was marked.
            Ui.Check(form, 1, 90);
            Assert.Equal("チェック完了！ 1000件中0件がリンク切れ", Ui.Get<Label>(form, "lblErrorNumber").Text);
            Assert.DoesNotContain("", Ui.Grid(form).Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Result"].Value.ToString()));
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void ParentDirectoryOptionFillsTheParentColumns(Type screen)
        {
            using Form form = Open(screen, Bar(new[] { Item(5, "OK page", server.Url + "ok"), Item(6, "Missing page", server.Url + "docs/notfound/"),
                Item(7, "Missing root page", server.Url + "notfound"), Item(8, "Missing page of a dropped parent", server.MissingUnderDroppedParent) }));
            // Setting the public property directly does what OK in the options dialog does.
            screen.GetProperty("CheckUpDirectory").SetValue(form, true);
            Ui.Check(form, 1);
            // For docs/notfound/ the trailing slash and the last segment are dropped, giving
            // .../docs, which answers with the title Test page.
            Assert.Equal(server.Url + "docs", Cell(form, "Missing page", "UpURL"));
            Assert.Equal("○", Cell(form, "Missing page", "UpResult"));
            Assert.Equal("Test page", Cell(form, "Missing page", "UpTitle"));
            // The site root, given without its slash, is the address that answered.
            Assert.Equal(new[] { server.Url.TrimEnd('/'), "○", "Test page" }, new[] { "UpURL", "UpResult", "UpTitle" }.Select(c => Cell(form, "Missing root page", c)));
            // When the parent does not answer either, the row stays × and the parent check gives
            // △.
            Assert.Equal(new[] { "×", "△" }, new[] { "Result", "UpResult" }.Select(c => Cell(form, "Missing page of a dropped parent", c)));
            // Rows that answered are not walked upward, so their parent columns stay empty.
            Assert.Equal("", Cell(form, "OK page", "UpResult"));
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void CancelGivesTheControlsBackWhileAPageIsSlow(Type screen)
        {
            using Form form = Open(screen);
            // Slow page is still pending at cancel time, so its Result stays empty while the
            // remove button is enabled again.
            Ui.StartAndCancel(form);
            Assert.Equal("", Cell(form, "Slow page", "Result"));
            Assert.True(Ui.Get<Button>(form, "btnRemove").Enabled);
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void RemoveDropsBrokenLinksOnly(Type screen)
        {
            using Form form = Open(screen);
            Ui.Check(form, 1);
            Ui.Click(form, "btnRemove");
            // With default options only the × row goes; both copies of the OK page stay.
            Assert.Equal(new[] { "OK page", "Server error", "Moved page", "Slow page", "Refused", "OK page again" },
                Saved().Select(b => b.Split('|')[0]));
            Assert.Contains("削除が終了しました。", Ui.Messages.Last());
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void RemoveFollowsTheOptionsAndTheFlags(Type screen)
        {
            using Form form = Open(screen);
            foreach (string option in new[] { "DeleteHatena", "DeleteError", "DeleteTimeout", "ReplaceRedirect" })
            {
                screen.GetProperty(option).SetValue(form, true);
            }
            Ui.Check(form, 1);
            // Traced over the seven rows: × goes by default and Slow page by DeleteTimeout. Both
            // OK pages go through the DeleteFlag on one of them. Server error and Refused stay
            // through StayFlag, and Moved page stays with its URL replaced by the target.
            Row(form, "Server error").Cells["StayFlag"].Value = true;
            Row(form, "OK page again").Cells["DeleteFlag"].Value = true;
            Row(form, "Refused").Cells["StayFlag"].Value = true;
            Row(form, "Refused").Cells["DeleteFlag"].Value = true;
            Ui.Click(form, "btnRemove");
            // 削除 removes every copy of that URL; 残す wins over 削除 and over the options; the redirect is replaced.
            Assert.Equal(new[] { "Server error|" + server.Url + "error", "Moved page|" + server.Url + "ok", "Refused|" + server.Refused }, Saved());
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void NotReplaceFlagKeepsTheRedirectedUrl(Type screen)
        {
            using Form form = Open(screen);
            screen.GetProperty("ReplaceRedirect").SetValue(form, true);
            Ui.Check(form, 1);
            Row(form, "Moved page").Cells["NotReplaceFlag"].Value = true;
            Ui.Click(form, "btnRemove");
            Assert.Contains("Moved page|" + server.Url + "redirect", Saved());
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void ReplacingARedirectRewritesThatWholeUrlOnly(Type screen)
        {
            using Form form = Open(screen, Bar(new[] { Item(5, "Moved with a dollar", server.Url + "redirect?a=$0"), Item(6, "Moved page", server.Url + "redirect"),
                Item(7, "Moved page below", server.Url + "redirect/below") }));
            screen.GetProperty("ReplaceRedirect").SetValue(form, true);
            Ui.Check(form, 1);
            Row(form, "Moved page below").Cells["NotReplaceFlag"].Value = true;
            // The expected file shows that the $0 in a URL comes through literally. It also shows
            // that a URL that only starts with the redirect address, flagged here, is left as it
            // was.
            Ui.Click(form, "btnRemove");
            Assert.Equal(new[] { "Moved with a dollar|" + server.Url + "ok?a=$0", "Moved page|" + server.Url + "ok", "Moved page below|" + server.Url + "redirect/below" }, Saved());
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void DuplicationKeepsOneCopyAndReloads(Type screen)
        {
            using Form form = Open(screen);
            // Duplicates are removed from the file and the grid reloads. The earlier OK page goes
            // and the later copy stays, leaving 6 rows and a count of 0.
            Ui.Click(form, "btnDuplication");
            Assert.Equal(new[] { "Missing page", "Server error", "Moved page", "Slow page", "Refused", "OK page again" },
                Saved().Select(b => b.Split('|')[0]));
            Assert.Equal(6, Ui.Grid(form).Rows.Count);
            Assert.Equal("重複数は0件です", Ui.Get<Label>(form, "lblErrorNumber").Text);
        }

        [Theory]
        [MemberData(nameof(Screens))]
        public void FlagCellsToggleAndSortingKeepsTheColours(Type screen)
        {
            using Form form = Open(screen);
            Ui.Check(form, 1);
            DataGridView grid = Ui.Grid(form);
            foreach (string column in new[] { "StayFlag", "DeleteFlag", "NotReplaceFlag" })
            {
                // Each click on a flag cell flips its bool, so two clicks bring it back to false.
                Ui.Handle(form, "dataGridView1_CellContentClick", new DataGridViewCellEventArgs(grid.Columns[column].Index, 0));
                Assert.True((bool)grid.Rows[0].Cells[column].Value);
                Ui.Handle(form, "dataGridView1_CellContentClick", new DataGridViewCellEventArgs(grid.Columns[column].Index, 0));
                Assert.False((bool)grid.Rows[0].Cells[column].Value);
            }
            // Sorting reorders rows, so the colours checked after it show that they move with each
            // row: pink for ×, aqua for T, light yellow for △.
            grid.Sort(grid.Columns["Result"], System.ComponentModel.ListSortDirection.Descending);
            Assert.Equal(Color.Pink, Row(form, "Missing page").Cells["MyTitle"].Style.BackColor);
            Assert.Equal(Color.Aqua, Row(form, "Slow page").Cells["MyTitle"].Style.BackColor);
            Assert.Equal(Color.LightYellow, Row(form, "Refused").Cells["MyTitle"].Style.BackColor);
        }
    
        [Fact]
        public void OptionsSetInTheDialogAreShownAgainAndFollowedByCheckAndRemoval()
        {
            using Form form = Open(typeof(Form3));
            // Registered before the btnOption click below, since the dialog opens modally. OK
            // stores timeout 1, the parent check and △ deletion.
            Ui.When<frmOption>(o =>
            {
                Ui.Get<NumericUpDown>(o, "nudTimeout").Value = 1;
                Ui.Get<CheckBox>(o, "ckbCheckUpDirectory").Checked = true;
                Ui.Get<CheckBox>(o, "ckbHatena").Checked = true;
                Ui.Click(o, "btnOK");
            });
            Ui.Click(form, "btnOption");
            string shown = null;
            Ui.When<frmOption>(o =>
            {
                shown = string.Join(",", Ui.Get<NumericUpDown>(o, "nudTimeout").Value, Ui.Get<CheckBox>(o, "ckbCheckUpDirectory").Checked,
                    Ui.Get<CheckBox>(o, "ckbHatena").Checked, Ui.Get<CheckBox>(o, "ckbError").Checked);
                Ui.Get<CheckBox>(o, "ckbError").Checked = true;
                // Cancel must leave ckbError's change unwritten, which the later survival of
                // Server error on removal confirms.
                Ui.Click(o, "btnCancel");
            });
            Ui.Click(form, "btnOption");
            // Reopening shows timeout 1, both chosen boxes ticked and ckbError still clear.
            Assert.Equal("1,True,True,False", shown);
            Ui.Click(form, "btnStart");
            Ui.Until(() => Ui.Get<Label>(form, "lblErrorNumber").Text.StartsWith("チェック完了"));
            // With a one-second timeout on Form3 the slow page is T, and UpURL shows that the
            // parent check ran.
            Assert.Equal("T", Cell(form, "Slow page", "Result"));
            Assert.Equal(server.Url + "docs", Cell(form, "Missing page", "UpURL"));
            Ui.Click(form, "btnRemove");
            // △ deletion removes Refused, while E stays because DeleteError stayed off.
            Assert.DoesNotContain("Refused|" + server.Refused, Saved());
            Assert.Contains("Server error|" + server.Url + "error", Saved());
        }
    
        [Fact]
        public void VivaldiHandsAClickedUrlToItsBrowser()
        {
            using Form form = Open(typeof(frmVivaldi));
            // The Vivaldi screen launches the browser from this path under the data folder. The
            // xdg-open copied there writes the URL it receives to the file named by XDG_OPEN_LOG.
            string browser = Path.Combine(home.Data, "Vivaldi", "Application", "vivaldi.exe");
            Directory.CreateDirectory(Path.GetDirectoryName(browser));
            File.Copy(Path.Combine(Stubs, "xdg-open"), browser);
            string log = Path.Combine(home.Root, "opened.log");
            Environment.SetEnvironmentVariable("XDG_OPEN_LOG", log);
            DataGridView grid = Ui.Grid(form);
            // A click on a row's URL cell hands that row's address to the browser. Until polls
            // because the launched process runs apart from the test.
            Ui.Handle(form, "dataGridView1_CellContentClick", new DataGridViewCellEventArgs(grid.Columns["URL"].Index, Row(form, "Missing page").Index));
            Ui.Until(() => File.Exists(log));
            Assert.Equal(server.Url + "docs/notfound/", File.ReadAllText(log).Trim());
        }

        /// <summary>The repository's stubs folder, found upwards from the test assembly.</summary>
        static string Stubs
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Climbs parent folders from the test binaries until one holds a stubs folder.
                // GetDirectoryName of a root gives null, so the loop needs that folder to exist
                // somewhere above.
                while (!Directory.Exists(Path.Combine(dir, "stubs")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return Path.Combine(dir, "stubs");
            }
        }
    }
}
