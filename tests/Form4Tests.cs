/*
 * Tests the browser-choice window Form4 end to end: each test writes browser data into a fresh
 * fake home, clicks a Form4 button and lets Ui answer each window that click opens. A button opens
 * its window modally, so PerformClick returns only once that window closes. Every Ui.When handler
 * is therefore registered before the click, and each handler closes what it opened. Results go
 * into locals captured by the handlers and are asserted after the click returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FavoriteLinkChecker.Tests
{
    public class Form4Tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own Home pointing the forms
        /// at a new temp folder, removed by Dispose.
        /// </summary>
        readonly Home home = new();

        public void Dispose() => home.Dispose();

        [Fact]
        public void InfoButtonShowsNameAndVersion()
        {
            using Form4 form4 = new();
            form4.Show();
            string shown = null;
            Ui.When<Form2>(f =>
            {
                shown = Ui.Get<Label>(f, "lblName").Text + " " + Ui.Get<Label>(f, "lblVersion").Text;
                Ui.Click(f, "btnOK");
            });
            Ui.Click(form4, "btnInfo");
            Assert.Equal("FavoriteLinkChecker バージョン 1.0.0", shown);
        }

        /// <summary>
        /// One url entry in the bookmark bar, which the chosen profile's screen should show as a
        /// single grid row.
        /// </summary>
        const string OneBookmark = "{\n   \"roots\": {\n      \"bookmark_bar\": {\n         \"children\": [ {\n            \"id\": \"5\",\n"
            + "            \"name\": \"Example\",\n            \"type\": \"url\",\n            \"url\": \"http://example.invalid/\"\n         } ],\n"
            + "         \"name\": \"Bookmarks bar\",\n         \"type\": \"folder\"\n      }\n   }\n}\n";

        /// <summary>
        /// Clicks a browser button of Form4, chooses the second profile in the profile dialog and returns
        /// what the dialog listed and what the opened screen loaded.
        /// </summary>
        static (string[] Listed, string Path, int Rows) ChooseSecondProfile(string button, Type screen)
        {
            using Form4 form4 = new();
            form4.Show();
            (string[] Listed, string Path, int Rows) seen = default;
            // Kept so the screen handler can also close the profile dialog, which otherwise stays
            // open and keeps the click on Form4 from returning.
            Form dialog = null;
            Ui.When<frmSelectProfile>(d =>
            {
                dialog = d;
                ListView list = Ui.Get<ListView>(d, "lvProfiles");
                // Each item is read as its text, a slash, then its first subitem, e.g. "Person
                // 1/Default" for the Default folder named Person 1 in Local State.
                seen.Listed = list.Items.Cast<ListViewItem>().Select(i => i.Text + "/" + i.SubItems[1].Text).ToArray();
                list.Items[1].Selected = true;
                Ui.Click(d, "btnSelect");
            });
            Ui.When(screen, opened =>
            {
                seen.Path = ((ProfileInfo)screen.GetProperty("Profile").GetValue(opened)).path;
                seen.Rows = Ui.Get<DataGridView>(opened, "dataGridView1").Rows.Count;
                Ui.Click(opened, "btnClose");
                Ui.Click(dialog, "btnClose");
            });
            // Both handlers are registered first; this click blocks until the dialog closes, and
            // then seen holds both results.
            Ui.Click(form4, button);
            return seen;
        }

        [Theory]
        [InlineData("btnChrome", "Google/Chrome/User Data", typeof(Form3))]
        [InlineData("btnChromiumEdge", "Microsoft/Edge/User Data", typeof(frmChromiumEdge))]
        [InlineData("btnVivaldi", "Vivaldi/User Data", typeof(frmVivaldi))]
        public void ChromiumButtonOpensItsScreenWithTheChosenProfile(string button, string userData, Type screen)
        {
            // Default gets no Bookmarks file and Profile 1 gets OneBookmark, so choosing the
            // second profile must show exactly one row.
            home.Chromium(userData, ("Default", "Person 1", null), ("Profile 1", "Work", OneBookmark));
            var seen = ChooseSecondProfile(button, screen);
            Assert.Equal(new[] { "Person 1/Default", "Work/Profile 1" }, seen.Listed);
            Assert.EndsWith("Profile 1", seen.Path);
            Assert.Equal(1, seen.Rows);
        }

        [Fact]
        public void FireFoxButtonOpensItsScreenWithTheChosenProfile()
        {
            string[] dirs = home.FireFox("default", "work");
            using (TestServer server = new())
            {
                FireFoxScreenTests.Places(Path.Combine(dirs[1], "places.sqlite"), server);
            }
            var seen = ChooseSecondProfile("btnFireFox", typeof(frmFireFox));
            // Closes pooled SQLite connections so the screen's places.sqlite is no longer held
            // open when Home deletes its folder.
            System.Data.SQLite.SQLiteConnection.ClearAllPools();
            Assert.Equal(new[] { "default/0.default", "work/1.work" }, seen.Listed);
            Assert.Equal(7, seen.Rows);
        }

        [Fact]
        public void WithoutProfilesTheDialogOpensEmptyAndChoosingDoesNothing()
        {
            using Form4 form4 = new();
            form4.Show();
            // -1 marks a handler that never ran, so the asserts fail instead of passing on a
            // default zero.
            int listed = -1;
            int opened = -1;
            Ui.When<frmSelectProfile>(d =>
            {
                listed = Ui.Get<ListView>(d, "lvProfiles").Items.Count;
                Ui.Click(d, "btnSelect");
                // Counted while the dialog is still open: 2 means only Form4 and the dialog, so
                // Select with nothing chosen opened no screen.
                opened = Application.OpenForms.Count;
                Ui.Click(d, "btnClose");
            });
            Ui.Click(form4, "btnChrome");
            Assert.Equal(0, listed);
            Assert.Equal(2, opened);
        }
    
        [Fact]
        public void IeButtonOpensTheIeScreenWithItsEmptyList()
        {
            using Form4 form4 = new();
            form4.Show();
            (int Rows, bool Start, bool Close) seen = default;
            Ui.When<Form1>(f =>
            {
                seen = (Ui.Get<DataGridView>(f, "dataGridView1").Rows.Count, Ui.Get<Button>(f, "btnStart").Enabled, Ui.Get<Button>(f, "btnClose").Enabled);
                Ui.Click(f, "btnClose");
            });
            Ui.Click(form4, "btnInternetExplorer");
            Assert.Equal((0, true, true), seen);
        }

        [Fact]
        public void OldEdgeButtonOpensTheOldEdgeScreen()
        {
            // One favorite, neither deleted nor a folder, so the old Edge screen should list one
            // row.
            home.Edge(("Example", "http://example.invalid/", false, false));
            using Form4 form4 = new();
            form4.Show();
            int rows = -1;
            Ui.When<frmEdge>(f =>
            {
                rows = Ui.Get<DataGridView>(f, "dataGridView1").Rows.Count;
                Ui.Click(f, "btnClose");
            });
            Ui.Click(form4, "btnEdge");
            Assert.Equal(1, rows);
        }
    
        [Fact]
        public void IeScreenWithItsEmptyListStartsAndCancels()
        {
            using Form1 form = new();
            form.Show();
            // With an empty list the label must hold the completed summary with both counts zero
            // once Close is enabled again.
            Ui.StartAndCancel(form);
            Assert.Equal("チェック完了！ 0件中0件がリンク切れ", Ui.Get<Label>(form, "lblErrorNumber").Text);
        }
    }
}
