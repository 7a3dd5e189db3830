/*
 * Drives frmFile on a text file of links: it loads the file through the frmFileSetting dialog,
 * checks the links against TestServer, and reads both the grid and the rewritten file. Each test
 * writes the temporary file first. Open then shows the form and goes through Choose, which fills
 * in the dialog's path and encoding. In Text the first line is a header that is not a link, and
 * SavedUrls indexes the lines after it, so expected arrays follow the line order of Text. Remove
 * keeps the line count: a removed link becomes an empty line, or an empty href inside its anchor.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace FavoriteLinkChecker.Tests
{
    public class FileScreenTests : IDisposable
    {
        readonly TestServer server = new();
        /// <summary>
        /// GetTempFileName creates the file, so it exists before any test writes it; Dispose
        /// deletes it.
        /// </summary>
        readonly string file = Path.GetTempFileName();

        public void Dispose()
        {
            server.Dispose();
            File.Delete(file);
        }

        /// <summary>
        /// A header line, then seven link lines: two anchors and five bare URLs. Both anchors hold
        /// the ok URL, so the load finds one duplicate.
        /// </summary>
        string Text() =>
            $"ブックマーク\n<a href=\"{server.Url}ok\">OK</a>\n{server.Url}docs/notfound/\n{server.Url}error\n{server.Url}redirect\n"
            + $"{server.Url}slow\n{server.Refused}\n<a href=\"{server.Url}ok\">again</a>\n";

        /// <summary>Opens the file screen and loads the file through ファイル選択 and the file setting dialog.</summary>
        frmFile Open(string encoding = "UTF-8", string more = "")
        {
            // Written in the encoding the dialog is told to use, so the Shift_JIS test reads the
            // header back the same way.
            File.WriteAllText(file, Text() + more, Encoding.GetEncoding(encoding));
            frmFile form = new();
            form.Show();
            Choose(form, file, encoding);
            return form;
        }

        static void Choose(frmFile form, string path, string encoding, string button = "btnOK")
        {
            // The dialog handler is registered before btnFile is clicked, because that click opens
            // the dialog.
            Ui.When<frmFileSetting>(dialog =>
            {
                Ui.Get<TextBox>(dialog, "txtPath").Text = path;
                Ui.Get<ComboBox>(dialog, "cmbEncoding").SelectedItem = encoding;
                Ui.Click(dialog, button);
            });
            Ui.Click(form, "btnFile");
        }

        /// <summary>
        /// First, not Single: the ok URL is in two rows and this returns the first.
        /// </summary>
        static DataGridViewRow Row(Form form, string url) => Ui.Grid(form).Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["URL"].Value == url);

        /// <summary>
        /// Skips the header; lines are read with File.ReadAllLines' default encoding, which is
        /// enough for the ASCII link lines.
        /// </summary>
        string[] SavedUrls() => File.ReadAllLines(file).Skip(1).ToArray();

        [Fact]
        public void FileSettingLoadsEveryUrlInFileOrder()
        {
            using frmFile form = Open();
            // URLs are compared relative to server.Url; the refused URL lies outside it and maps
            // to null. Anchor lines show only their href.
            Assert.Equal(new[] { "ok", "docs/notfound/", "error", "redirect", "slow", null, "ok" },
                Ui.Grid(form).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["URL"].Value).Select(u => u.StartsWith(server.Url) ? u.Substring(server.Url.Length) : null));
            Assert.Equal("2", Row(form, server.Url + "ok").Cells["Duplication"].Value);
            Assert.Equal("重複数は1件です", Ui.Get<Label>(form, "lblErrorNumber").Text);
            // Start is enabled once a file has loaded.
            Assert.True(Ui.Get<Button>(form, "btnStart").Enabled);
        }

        [Fact]
        public void CancelledOrEmptyFileSettingKeepsTheTableAndDisablesStart()
        {
            using frmFile form = Open();
            // Cancelling the dialog keeps the seven rows but disables Start.
            Choose(form, file, "UTF-8", "btnCancel");
            Assert.False(Ui.Get<Button>(form, "btnStart").Enabled);
            Assert.Equal(7, Ui.Grid(form).Rows.Count);
            Choose(form, file, "UTF-8");
            // An empty path, even after a good load, also disables Start.
            Choose(form, "", "UTF-8");
            Assert.False(Ui.Get<Button>(form, "btnStart").Enabled);
        }

        [Fact]
        public void CheckMarksEachResult()
        {
            using frmFile form = Open();
            Ui.Check(form, 1);
            Assert.Equal(new object[] { "○", "×", "E", "R", "T", "△", "○" }, Ui.Grid(form).Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Result"].Value));
            Assert.Equal(server.Url + "ok", Row(form, server.Url + "redirect").Cells["RedirectURL"].Value);
            // A T row's URL cell is Aqua.
            Assert.Equal(Color.Aqua, Row(form, server.Url + "slow").Cells["URL"].Style.BackColor);
            Assert.Equal(server.Refused.Replace("http://", "https://"), Row(form, server.Refused).Cells["UpURL"].Value);
            Assert.Equal("チェック完了！ 7件中1件がリンク切れ", Ui.Get<Label>(form, "lblErrorNumber").Text);
        }

        [Fact]
        public void HttpLinkAnsweringOnlyOverHttpsIsMarkedMovedThereOrTimedOut()
        {
            // No header line here; the first line is itself a link and is loaded as a row.
            File.WriteAllText(file, server.HttpsOnly + "\n" + server.HttpsSlow + "\n");
            using frmFile form = new();
            form.Show();
            Choose(form, file, "UTF-8");
            // Trusts the test server's certificate for this form, so requests over https can
            // complete.
            Ui.TrustTestCertificate(form);
            Ui.Check(form, 3);
            // This http URL answers only over https, so it is marked R with the https address as
            // RedirectURL, while the slow https one gives T.
            Assert.Equal("R", Row(form, server.HttpsOnly).Cells["Result"].Value);
            Assert.Equal(server.HttpsOnly.Replace("http://", "https://"), Row(form, server.HttpsOnly).Cells["RedirectURL"].Value);
            Assert.Equal("T", Row(form, server.HttpsSlow).Cells["Result"].Value);
        }

        [Fact]
        public void ManyRowsFinishingTogetherAllGetTheirResult()
        {
            // 1000 identical link lines and no header.
            File.WriteAllText(file, string.Concat(Enumerable.Repeat(server.Url + "ok\n", 1000)));
            using frmFile form = new();
            form.Show();
            Choose(form, file, "UTF-8");
            Ui.Check(form, 1, 90);
            Assert.Equal("チェック完了！ 1000件中0件がリンク切れ", Ui.Get<Label>(form, "lblErrorNumber").Text);
            Assert.DoesNotContain("", Ui.Grid(form).Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Result"].Value.ToString()));
        }

        [Fact]
        public void ParentDirectoryOptionFillsTheParentColumns()
        {
            using frmFile form = Open("UTF-8", server.Url + "notfound\n" + server.MissingUnderDroppedParent + "\n");
            // The parent-directory option is set through the property, before the check.
            form.CheckUpDirectory = true;
            Ui.Check(form, 1);
            // docs/notfound/ gives the parent server.Url + "docs", with UpResult ○ and the
            // parent's title.
            Assert.Equal(new object[] { server.Url + "docs", "○", "Test page" }, new[] { "UpURL", "UpResult", "UpTitle" }.Select(c => Row(form, server.Url + "docs/notfound/").Cells[c].Value));
            // A page at the root gives server.Url without its trailing slash as its parent.
            Assert.Equal(new object[] { server.Url.TrimEnd('/'), "○", "Test page" }, new[] { "UpURL", "UpResult", "UpTitle" }.Select(c => Row(form, server.Url + "notfound").Cells[c].Value));
            Assert.Equal(new object[] { "×", "△" }, new[] { "Result", "UpResult" }.Select(c => Row(form, server.MissingUnderDroppedParent).Cells[c].Value));
        }

        [Fact]
        public void CancelGivesTheControlsBackWhileAPageIsSlow()
        {
            using Form form = Open();
            Ui.StartAndCancel(form);
            Assert.Equal("", Row(form, server.Url + "slow").Cells["Result"].Value.ToString());
        }

        [Fact]
        public void RemoveRewritesTheFileAsTheOptionsAndFlagsSay()
        {
            using frmFile form = Open("Shift_JIS");
            // DeleteTimeout removes T rows, DeleteHatena removes △ rows, and ReplaceRedirect puts
            // the redirect target in place of an R row's URL.
            form.DeleteTimeout = true;
            form.DeleteHatena = true;
            form.ReplaceRedirect = true;
            Ui.Check(form, 1);
            // StayFlag outweighs DeleteHatena for the refused row; DeleteFlag removes the E row,
            // which Remove otherwise keeps.
            Row(form, server.Refused).Cells["StayFlag"].Value = true;
            Row(form, server.Url + "error").Cells["DeleteFlag"].Value = true;
            Ui.Click(form, "btnRemove");
            // The header survives and is still readable as Shift_JIS.
            Assert.Equal("ブックマーク", File.ReadAllLines(file, Encoding.GetEncoding("Shift_JIS"))[0]);
            // Line by line: the first anchor stays, and the × line and the flagged E line become
            // empty. The redirect line becomes the ok URL and the T line is emptied. The refused
            // line stays because of its StayFlag, and the second anchor stays.
            Assert.Equal(new[] { $"<a href=\"{server.Url}ok\">OK</a>", "", "", server.Url + "ok", "", server.Refused, $"<a href=\"{server.Url}ok\">again</a>" }, SavedUrls());
        }

        [Fact]
        public void ReplacingARedirectRewritesThatWholeUrlOnly()
        {
            using frmFile form = Open("UTF-8", $"{server.Url}redirect?a=$0\n{server.Url}redirect/below\n");
            form.ReplaceRedirect = true;
            Ui.Check(form, 1);
            Row(form, server.Url + "redirect/below").Cells["NotReplaceFlag"].Value = true;
            Ui.Click(form, "btnRemove");
            // Index 3 is the original redirect line, now the ok URL. Index 7 keeps its query with
            // $0 as literal text, so the replacement is not read as a pattern. Index 8 begins with
            // the replaced redirect URL, yet with its own NotReplaceFlag set it stays exactly as
            // written.
            Assert.Equal(new[] { server.Url + "ok", server.Url + "ok?a=$0", server.Url + "redirect/below" }, SavedUrls().Skip(3).Take(1).Concat(SavedUrls().Skip(7)));
        }

        [Fact]
        public void RemoveAfterSortingRemovesTheBrokenLink()
        {
            using frmFile form = Open();
            Ui.Check(form, 1);
            DataGridView grid = Ui.Grid(form);
            // After sorting by Result, grid positions no longer match file lines; Remove must
            // still empty the × line and leave the E line.
            grid.Sort(grid.Columns["Result"], System.ComponentModel.ListSortDirection.Descending);
            Ui.Click(form, "btnRemove");
            Assert.DoesNotContain(server.Url + "docs/notfound/", SavedUrls());
            Assert.Contains(server.Url + "error", SavedUrls());
        }

        [Fact]
        public void DuplicationKeepsTheLastCopy()
        {
            using frmFile form = Open();
            Ui.Click(form, "btnDuplication");
            // The earlier copy's href is emptied inside its anchor and the last copy is kept,
            // unlike frmEdge, which keeps the first.
            Assert.Equal("<a href=\"\">OK</a>", SavedUrls()[0]);
            Assert.Equal($"<a href=\"{server.Url}ok\">again</a>", SavedUrls()[6]);
            // Six rows remain after the reload and no duplicates are counted.
            Assert.Equal(6, Ui.Grid(form).Rows.Count);
            Assert.Equal("重複数は0件です", Ui.Get<Label>(form, "lblErrorNumber").Text);
        }

        [Fact]
        public void FlagCellsToggleAndSortingKeepsTheColours()
        {
            using frmFile form = Open();
            Ui.Check(form, 1);
            DataGridView grid = Ui.Grid(form);
            foreach (string column in new[] { "StayFlag", "DeleteFlag", "NotReplaceFlag" })
            {
                // Each click on row 1's flag cell toggles that flag from unset to true.
                Ui.Handle(form, "dataGridView1_CellContentClick", new DataGridViewCellEventArgs(grid.Columns[column].Index, 1));
                Assert.True((bool)grid.Rows[1].Cells[column].Value);
            }
            grid.Sort(grid.Columns["Result"], System.ComponentModel.ListSortDirection.Ascending);
            // An E row's URL cell is LightSalmon, and it stays so after the sort.
            Assert.Equal(Color.LightSalmon, Row(form, server.Url + "error").Cells["URL"].Style.BackColor);
        }
    }
}
