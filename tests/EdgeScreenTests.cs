/*
 * Drives frmEdge against a bookmark database written by Home.Edge and pages served by TestServer,
 * then reads results from the grid, the summary label and the database file. Open writes nine
 * records before the form is built and shown: seven checkable ones, one already deleted and one
 * folder, plus any extra ones. It keeps the file path in database for Saved. Grid values are read
 * through Cell, which finds columns by data property. Edits are checked by parsing the file back,
 * where records keep their written order, so Saved indexes follow the tuple order in Open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FavoriteLinkChecker.Tests
{
    /// <summary>
    /// The old Edge screen, on a spartan.edb in the ESENT stand-in's format.
    /// </summary>
    public class EdgeScreenTests : IDisposable
    {
        readonly TestServer server = new();
        readonly Home home = new();
        /// <summary>
        /// Set only by Open; the tests that call home.Edge directly leave it unset and never call
        /// Saved.
        /// </summary>
        string database;

        public void Dispose()
        {
            server.Dispose();
            home.Dispose();
        }

        frmEdge Open(params (string Title, string Url, bool Deleted, bool Folder)[] more)
        {
            // Two records share the ok URL, so the load shows one duplicate, and the
            // docs/notfound/ URL has a parent directory to find. The last two are a deleted record
            // and a folder that the grid must leave out. Extra records go after them, starting at
            // Saved index 9.
            database = home.Edge(new[] { ("OK page", server.Url + "ok", false, false), ("Missing page", server.Url + "docs/notfound/", false, false),
                ("Server error", server.Url + "error", false, false), ("Moved page", server.Url + "redirect", false, false),
                ("Slow page", server.Url + "slow", false, false), ("Refused", server.Refused, false, false),
                ("OK page again", server.Url + "ok", false, false), ("Deleted", server.Url + "deleted", true, false), ("Folder", "", false, true) }.Concat(more).ToArray());
            // Built only after the database is written; the grid is already filled when Show
            // returns, as the load test reads it at once.
            frmEdge form = new();
            form.Show();
            return form;
        }

        /// <summary>The cell bound to a table column; the grid's own column names differ from those.</summary>
        static DataGridViewCell Cell(DataGridViewRow row, string column) =>
            row.Cells[row.DataGridView.Columns.Cast<DataGridViewColumn>().First(c => c.DataPropertyName == column).Index];

        /// <summary>
        /// Single throws when no row, or more than one row, has the title, so each visible title
        /// used here must be unique.
        /// </summary>
        static DataGridViewRow Row(Form form, string title) => Ui.Grid(form).Rows.Cast<DataGridViewRow>().Single(r => (string)Cell(r, "Title").Value == title);

        /// <summary>The records of the database as "title|deleted" (deleted: the IsDeleted byte, and whether DateUpdated is set).</summary>
        string[] Saved() => File.ReadAllLines(database).Skip(2).Select(line => line.Split('\t')).Select(c =>
            System.Text.Encoding.Unicode.GetString(Enumerable.Range(0, c[3].Length / 2).Select(i => Convert.ToByte(c[3].Substring(i * 2, 2), 16)).ToArray())
            + "|" + c[1] + (c[5] == "" ? "" : "+date")).ToArray();

        [Fact]
        public void LoadSkipsDeletedAndFolderRecords()
        {
            using frmEdge form = Open();
            // Seven rows in written order; the deleted record and the folder are not shown.
            Assert.Equal(new[] { "OK page", "Missing page", "Server error", "Moved page", "Slow page", "Refused", "OK page again" },
                Ui.Grid(form).Rows.Cast<DataGridViewRow>().Select(r => (string)Cell(r, "Title").Value));
            // Duplication holds, as text, how many rows share the URL: OK page and OK page again
            // both use server.Url + "ok".
            Assert.Equal("2", Cell(Row(form, "OK page"), "Duplication").Value);
            // The label counts the extra copy, so two rows of one URL give 1.
            Assert.Equal("重複数は1件です", Ui.Get<Label>(form, "lblErrorNumber").Text);
        }

        [Fact]
        public void WithoutADatabaseTheScreenShowsItsMessage()
        {
            // Only the Packages folder exists and there is no database under it, so the screen
            // reports instead of loading.
            Directory.CreateDirectory(Path.Combine(home.Data, "Packages"));
            // Cleared before the form is built, so Messages[0] is this screen's message.
            Ui.Messages.Clear();
            using frmEdge form = new();
            form.Show();
            // Ui.Until waits for the condition, so the assertion does not run before the message
            // is recorded.
            Ui.Until(() => Ui.Messages.Count > 0);
            Assert.Contains("Edgeのお気に入りのパスを判断できません。", Ui.Messages[0]);
        }

        [Fact]
        public void CheckMarksEachResult()
        {
            using frmEdge form = Open();
            Ui.Check(form, 1000);
            // The ok, docs/notfound/, error, redirect, slow and refused URLs give ○, ×, E, R, T
            // and △ in grid order; the second ok row also gets ○.
            Assert.Equal(new object[] { "○", "×", "E", "R", "T", "△", "○" }, Ui.Grid(form).Rows.Cast<DataGridViewRow>().Select(r => Cell(r, "Result").Value));
            Assert.Equal(server.Url + "ok", Cell(Row(form, "Moved page"), "RedirectURL").Value);
            // For the refused http URL, UpURL holds the same address with https in place of http.
            Assert.Equal(server.Refused.Replace("http://", "https://"), Cell(Row(form, "Refused"), "UpURL").Value);
            // Rows are coloured by result; a × row's URL cell is Pink.
            Assert.Equal(Color.Pink, Cell(Row(form, "Missing page"), "URL").Style.BackColor);
            // Seven rows checked and one broken: only the × row counts, not the E, R, T or △ rows.
            Assert.Equal("チェック完了！ 7件中1件がリンク切れ", Ui.Get<Label>(form, "lblErrorNumber").Text);
        }

        [Fact]
        public void ManyRowsFinishingTogetherAllGetTheirResult()
        {
            // 1000 records of one URL, with the returned path not kept, since this test reads only
            // the grid and the label.
            home.Edge(Enumerable.Range(0, 1000).Select(i => ("Page " + i, server.Url + "ok", false, false)).ToArray());
            using frmEdge form = new();
            form.Show();
            Ui.Check(form, 1, 90);
            Assert.Equal("チェック完了！ 1000件中0件がリンク切れ", Ui.Get<Label>(form, "lblErrorNumber").Text);
            // An empty Result means a row's finish was not recorded; ToString also throws if a
            // cell holds null.
            Assert.DoesNotContain("", Ui.Grid(form).Rows.Cast<DataGridViewRow>().Select(r => Cell(r, "Result").Value.ToString()));
        }

        [Fact]
        public void ParentDirectoryBoxFillsTheParentColumns()
        {
            using frmEdge form = Open(("Missing root page", server.Url + "notfound", false, false), ("Missing page of a dropped parent", server.MissingUnderDroppedParent, false, false));
            // The parent-directory box is visible on this screen; checking it before Check makes
            // the check fill UpURL, UpResult and UpTitle.
            Assert.True(Ui.Get<CheckBox>(form, "ckbCheckUpDirectory").Visible);
            Ui.Get<CheckBox>(form, "ckbCheckUpDirectory").Checked = true;
            Ui.Check(form, 1000);
            // The parent of docs/notfound/ drops the trailing slash and the last segment, giving
            // server.Url + "docs".
            Assert.Equal(server.Url + "docs", Cell(Row(form, "Missing page"), "UpURL").Value);
            Assert.Equal("○", Cell(Row(form, "Missing page"), "UpResult").Value);
            Assert.Equal("Test page", Cell(Row(form, "Missing page"), "UpTitle").Value);
            // For a page at the root, the parent is server.Url without its trailing slash.
            Assert.Equal(new object[] { server.Url.TrimEnd('/'), "○", "Test page" }, new[] { "UpURL", "UpResult", "UpTitle" }.Select(c => Cell(Row(form, "Missing root page"), c).Value));
            // This URL gives Result × and UpResult △.
            Assert.Equal(new object[] { "×", "△" }, new[] { "Result", "UpResult" }.Select(c => Cell(Row(form, "Missing page of a dropped parent"), c).Value));
        }

        [Fact]
        public void CancelGivesTheControlsBackWhileAPageIsSlow()
        {
            using Form form = Open();
            Ui.StartAndCancel(form);
            // After cancelling, the slow row has no result; ToString turns the cell value into
            // text for the comparison.
            Assert.Equal("", Cell(Row(form, "Slow page"), "Result").Value.ToString());
        }

        [Fact]
        public void RemoveFlagsBrokenRecordsAsDeleted()
        {
            using frmEdge form = Open();
            Ui.Check(form, 1000);
            // Checking ckbHatena makes Remove take △ rows as well as × rows.
            Assert.True(Ui.Get<CheckBox>(form, "ckbHatena").Visible);
            Ui.Get<CheckBox>(form, "ckbHatena").Checked = true;
            Ui.Click(form, "btnRemove");
            // Saved turns each record's hex title in column 3 into text with Encoding.Unicode, so
            // "4F004B00" gives bytes 4F 00 4B 00 and "OK". It then appends column 1, plus "+date"
            // when column 5 is set. Here Missing page (×) and Refused (△) get FF with a date. The
            // E, R and T rows stay 00. The already deleted record keeps FF without a date, so
            // Remove leaves it alone. Records are flagged in place, not dropped from the file.
            Assert.Equal(new[] { "OK page|00", "Missing page|FF+date", "Server error|00", "Moved page|00", "Slow page|00", "Refused|FF+date", "OK page again|00", "Deleted|FF", "Folder|00" }, Saved());
        }

        [Fact]
        public void StayFlagKeepsABrokenRecord()
        {
            using frmEdge form = Open();
            Ui.Check(form, 1000);
            // Column index 1 is the StayFlag column, as the next assertion shows; the click
            // toggles it on.
            Ui.Handle(form, "dataGridView1_CellContentClick", new DataGridViewCellEventArgs(1, Row(form, "Missing page").Index));
            Assert.True((bool)Cell(Row(form, "Missing page"), "StayFlag").Value);
            Ui.Click(form, "btnRemove");
            // With StayFlag set, the × record is not flagged.
            Assert.Equal("Missing page|00", Saved()[1]);
        }

        [Fact]
        public void DuplicationFlagsLaterCopiesAndReloads()
        {
            using frmEdge form = Open(("OK page in capitals", server.Url + "OK", false, false));
            // Runs without a check: duplicates are found from the URLs alone.
            Ui.Click(form, "btnDuplication");
            // The later copy of the ok URL is flagged as deleted and the first copy is kept.
            Assert.Equal("OK page again|FF+date", Saved()[6]);
            Assert.Equal("OK page|00", Saved()[0]);
            // Index 9 is the extra record: server.Url + "OK" differs only in letter case and
            // counts as another URL.
            Assert.Equal("OK page in capitals|00", Saved()[9]);
            // The grid reloads: eight visible rows less the flagged copy leave seven, and the
            // label drops to 0.
            Assert.Equal(7, Ui.Grid(form).Rows.Count);
            Assert.Equal("重複数は0件です", Ui.Get<Label>(form, "lblErrorNumber").Text);
        }

        [Fact]
        public void SortingKeepsTheColours()
        {
            using frmEdge form = Open();
            Ui.Check(form, 1000);
            DataGridView grid = Ui.Grid(form);
            // Column1 is the grid's own column name, not a data property, so it is looked up by
            // name here.
            grid.Sort(grid.Columns["Column1"], System.ComponentModel.ListSortDirection.Descending);
            // Colours move with their rows through the sort and cover the Title cell too: a T row
            // is Aqua and a △ row is LightYellow.
            Assert.Equal(Color.Aqua, Cell(Row(form, "Slow page"), "Title").Style.BackColor);
            Assert.Equal(Color.LightYellow, Cell(Row(form, "Refused"), "Title").Style.BackColor);
        }
    
        [Fact]
        public void ClickingATitleOpensNothing()
        {
            using frmEdge form = Open();
            DataGridViewRow row = Row(form, "OK page");
            // Record.Exception returns null when the handler throws nothing for a click on a title
            // cell.
            Assert.Null(Record.Exception(() => Ui.Handle(form, "dataGridView1_CellContentClick", new DataGridViewCellEventArgs(Cell(row, "Title").ColumnIndex, row.Index))));
        }
    }
}
