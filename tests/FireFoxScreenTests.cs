/*
 * Drives frmFireFox against a places.sqlite built by Places in a profile folder from Home. It
 * checks the links against TestServer and reads results either from the grid or straight from the
 * database through Query. Open builds the database, adds bookmark copies and extra places, then
 * passes the folder to the form through Profile before showing it. The fixtures include a folder,
 * a hidden place and a place: URL that the grid leaves out. Removals are checked through
 * moz_bookmarks rows and through moz_places.foreign_count, which drops by one for each deleted
 * bookmark.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace FavoriteLinkChecker.Tests
{
    public class FireFoxScreenTests : IDisposable
    {
        readonly TestServer server = new();
        readonly Home home = new();
        /// <summary>
        /// Set by Open and used by Query; tests that build the form themselves leave it null.
        /// </summary>
        string database;

        public void Dispose()
        {
            // Clears pooled SQLite connections first, so none still holds places.sqlite when
            // server and home are disposed.
            SQLiteConnection.ClearAllPools();
            server.Dispose();
            home.Dispose();
        }

        /// <summary>
        /// A places.sqlite with the tables and columns the screen's SQL names: six places, the 200 page
        /// bookmarked twice, a folder, a hidden place and a non-http place.
        /// </summary>
        internal static void Places(string file, TestServer server)
        {
            // Only the columns the screen's SQL uses; the inserts below give every column by
            // position.
            Run(file, "CREATE TABLE moz_places (id INTEGER PRIMARY KEY, url TEXT, hidden INTEGER, foreign_count INTEGER);"
                + "CREATE TABLE moz_bookmarks (id INTEGER PRIMARY KEY, type INTEGER, fk INTEGER, title TEXT);");
            // Place ids 1 to 8 follow this array. Index 6 becomes the hidden place and index 7 is
            // not an http URL, so neither appears in the grid.
            string[] urls = { server.Url + "ok", server.Url + "docs/notfound/", server.Url + "error", server.Url + "redirect", server.Url + "slow", server.Refused, server.Url + "hidden", "place:sort=8" };
            string[] titles = { "OK page", "Missing page", "Server error", "Moved page", "Slow page", "Refused", "Hidden", "Recent" };
            for (int i = 0; i < urls.Length; i++)
            {
                // Each place gets one type 1 bookmark with id i + 10. For i = 0 this gives place 1
                // (ok URL, hidden 0, foreign_count 2) and bookmark 10. The 2 counts bookmark 20,
                // which also points at place 1.
                Run(file, "INSERT INTO moz_places VALUES (@p0, @p1, @p2, @p3); INSERT INTO moz_bookmarks VALUES (@p4, 1, @p0, @p5);",
                    i + 1, urls[i], i == 6 ? 1 : 0, i == 0 ? 2 : 1, i + 10, titles[i]);
            }
            // Bookmark 20 is the second bookmark of place 1; bookmark 21 is a type 2 folder with
            // no place.
            Run(file, "INSERT INTO moz_bookmarks VALUES (20, 1, 1, 'OK page again'); INSERT INTO moz_bookmarks VALUES (21, 2, NULL, 'Folder');");
        }

        /// <summary>
        /// Runs SQL with the values as parameters @p0, @p1, … and returns the rows read, "|" between values
        /// and "," between rows.
        /// </summary>
        static string Run(string file, string sql, params object[] values)
        {
            using SQLiteConnection conn = new("Data Source=" + file);
            // Each call opens and disposes its own connection; System.Data.SQLite creates the file
            // on first use if it is missing.
            conn.Open();
            using SQLiteCommand command = new(sql, conn);
            for (int i = 0; i < values.Length; i++)
            {
                // Values bind by position, the i-th value as @pi, so SQL can use one value twice,
                // as Places does with @p0.
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            using SQLiteDataReader reader = command.ExecuteReader();
            List<string> rows = new();
            while (reader.Read())
            {
                // Joins each row's values with "|". Statements that return no rows, such as
                // INSERT, give an empty string. Two rows (1, 2) and (2, 0) give "1|2,2|0".
                rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
            }
            return string.Join(",", rows);
        }

        string Query(string sql) => Run(database, sql);

        /// <summary>
        /// Opens the screen on the places of Places, with the given number of further bookmarks of the 200 page,
        /// and a bookmark titled with its URL for each further URL.
        /// </summary>
        Form Open(int copies = 0, params string[] urls)
        {
            // The first folder of a profile named default; it is passed to the form as
            // Profile.path.
            string dir = home.FireFox("default")[0];
            database = Path.Combine(dir, "places.sqlite");
            Places(database, server);
            // Counts from 1 up to copies and adds one 'Copy' bookmark of place 1 per number, so
            // copies 3 gives n = 1, 2, 3 and three rows. The CTE always yields 1, so the WHERE
            // keeps copies 0 from adding one.
            Run(database, "WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < @p0) INSERT INTO moz_bookmarks (type, fk, title) SELECT 1, 1, 'Copy' FROM n WHERE @p0 > 0", copies);
            for (int i = 0; i < urls.Length; i++)
            {
                // Extra places get ids from 100 and a bookmark titled with the URL, so Row can
                // find them by URL.
                Run(database, "INSERT INTO moz_places VALUES (@p0, @p1, 0, 1); INSERT INTO moz_bookmarks (type, fk, title) VALUES (1, @p0, @p1);", 100 + i, urls[i]);
            }
            // blnBookmarksExist is true here; the missing-database test builds the form with false
            // instead.
            frmFireFox form = new() { Profile = new ProfileInfo { path = dir, blnBookmarksExist = true } };
            form.Show();
            return form;
        }

        /// <summary>
        /// Single on MyTitle, so the many 'Copy' titles added by Open(copies) cannot be looked up
        /// this way.
        /// </summary>
        static DataGridViewRow Row(Form form, string title) => Ui.Grid(form).Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["MyTitle"].Value == title);

        [Fact]
        public void LoadListsBookmarkedHttpPlacesWithDuplicates()
        {
            using Form form = Open();
            // Compared after sorting, so only the set of titles is asserted; Hidden, Recent and
            // Folder are absent.
            Assert.Equal(new[] { "Missing page", "Moved page", "OK page", "OK page again", "Refused", "Server error", "Slow page" },
                Ui.Grid(form).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["MyTitle"].Value).OrderBy(t => t));
            // Both bookmarks of place 1 show 2; the second one is checked here.
            Assert.Equal("2", Row(form, "OK page again").Cells["Duplication"].Value);
            Assert.Equal("重複数は1件です", Ui.Get<Label>(form, "lblErrorNumber").Text);
        }

        [Fact]
        public void MissingDatabaseGivesTheScreensError()
        {
            using frmFireFox form = new() { Profile = new ProfileInfo { path = home.FireFox("default")[0], blnBookmarksExist = false } };
            // Cleared after the form is built but before Show, so Messages[0] comes from loading.
            Ui.Messages.Clear();
            form.Show();
            Ui.Until(() => Ui.Messages.Count > 0);
            Assert.Contains("FireFoxのブックマークのファイルが見つかりませんでした。", Ui.Messages[0]);
        }

        [Fact]
        public void CheckMarksEachResult()
        {
            using Form form = Open();
            Ui.Check(form, 1);
            Assert.Equal(new[] { "○", "×", "E", "R", "T", "△" },
                new[] { "OK page", "Missing page", "Server error", "Moved page", "Slow page", "Refused" }.Select(t => Row(form, t).Cells["Result"].Value));
            Assert.Equal(server.Url + "ok", Row(form, "Moved page").Cells["RedirectURL"].Value);
            Assert.Equal(server.Refused.Replace("http://", "https://"), Row(form, "Refused").Cells["UpURL"].Value);
            // An E row's URL cell is LightSalmon.
            Assert.Equal(Color.LightSalmon, Row(form, "Server error").Cells["URL"].Style.BackColor);
        }

        [Fact]
        public void HttpLinkAnsweringOnlyOverHttpsIsMarkedMovedThereOrTimedOut()
        {
            using Form form = Open(0, server.HttpsOnly, server.HttpsSlow);
            // Trusts the test server's certificate so requests over https can complete; the two
            // extra rows are titled with their URLs.
            Ui.TrustTestCertificate(form);
            Ui.Check(form, 3);
            Assert.Equal("R", Row(form, server.HttpsOnly).Cells["Result"].Value);
            Assert.Equal(server.HttpsOnly.Replace("http://", "https://"), Row(form, server.HttpsOnly).Cells["RedirectURL"].Value);
            Assert.Equal("T", Row(form, server.HttpsSlow).Cells["Result"].Value);
        }

        [Fact]
        public void ManyRowsFinishingTogetherAllGetTheirResult()
        {
            using Form form = Open(1000);
            Ui.Check(form, 1, 90);
            // Under this load the 404 page of Places may time out first, so only the row count is fixed.
            Assert.StartsWith("チェック完了！ 1007件中", Ui.Get<Label>(form, "lblErrorNumber").Text);
            // Every one of the 1007 rows, the 1000 copies plus seven, must have some result.
            Assert.DoesNotContain("", Ui.Grid(form).Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Result"].Value.ToString()));
        }

        [Fact]
        public void ParentDirectoryOptionFillsTheParentColumns()
        {
            using Form form = Open(0, server.Url + "notfound", server.MissingUnderDroppedParent);
            ((frmFireFox)form).CheckUpDirectory = true;
            Ui.Check(form, 1);
            // docs/notfound/ gives the parent server.Url + "docs", with UpResult ○ and the
            // parent's title.
            Assert.Equal(new object[] { server.Url + "docs", "○", "Test page" }, new[] { "UpURL", "UpResult", "UpTitle" }.Select(c => Row(form, "Missing page").Cells[c].Value));
            // A page at the root gives server.Url without its trailing slash as its parent.
            Assert.Equal(new object[] { server.Url.TrimEnd('/'), "○", "Test page" }, new[] { "UpURL", "UpResult", "UpTitle" }.Select(c => Row(form, server.Url + "notfound").Cells[c].Value));
            Assert.Equal(new object[] { "×", "△" }, new[] { "Result", "UpResult" }.Select(c => Row(form, server.MissingUnderDroppedParent).Cells[c].Value));
        }

        [Fact]
        public void CancelGivesTheControlsBackWhileAPageIsSlow()
        {
            using Form form = Open();
            Ui.StartAndCancel(form);
            Assert.Equal("", Row(form, "Slow page").Cells["Result"].Value.ToString());
        }

        [Fact]
        public void RemoveDeletesBookmarksAndKeepsForeignCountInStep()
        {
            using Form form = Open();
            ((frmFireFox)form).DeleteHatena = true;
            ((frmFireFox)form).ReplaceRedirect = true;
            // The options are set before the check; StayFlag and DeleteFlag are set after it, on
            // the rows the check produced.
            Ui.Check(form, 1);
            Row(form, "Refused").Cells["StayFlag"].Value = true;
            Row(form, "Slow page").Cells["DeleteFlag"].Value = true;
            Ui.Click(form, "btnRemove");
            // Type 1 bookmarks by place after Remove. Both bookmarks of place 1 stay. Place 2 (×)
            // and place 5 (DeleteFlag) lose theirs. Place 6 (△) keeps its bookmark through
            // StayFlag, the E and R places stay, and places 7 and 8 are untouched.
            Assert.Equal("1|1|3|4|6|7|8", Query("SELECT group_concat(fk, '|') FROM (SELECT fk FROM moz_bookmarks WHERE type = 1 ORDER BY fk, id)"));
            // Places themselves are kept: places 2 and 5 remain with foreign_count 0, one less
            // than before, while place 1 keeps 2.
            Assert.Equal("1|2,2|0,3|1,4|1,5|0,6|1", Query("SELECT id, foreign_count FROM moz_places WHERE id <= 6"));
            // ReplaceRedirect rewrites the R place's URL in moz_places to the redirect target, the
            // ok URL.
            Assert.Equal(server.Url + "ok", Query("SELECT url FROM moz_places WHERE id = 4"));
        }

        [Fact]
        public void DuplicationKeepsOneBookmarkPerUrl()
        {
            using Form form = Open(0, server.Url + "OK");
            // No check first: duplicates come from URLs alone.
            Ui.Click(form, "btnDuplication");
            // One of place 1's two bookmarks is gone, and its foreign_count falls from 2 to 1.
            Assert.Equal("1", Query("SELECT count(*) FROM moz_bookmarks WHERE fk = 1"));
            Assert.Equal("1", Query("SELECT foreign_count FROM moz_places WHERE id = 1"));
            // The same address in other letter case is another URL, and it stays.
            Assert.Equal("1", Query("SELECT count(*) FROM moz_bookmarks WHERE fk = 100"));
            // The reload shows seven rows: seven checkable bookmarks plus the OK place, less the
            // removed copy.
            Assert.Equal(7, Ui.Grid(form).Rows.Count);
            Assert.Equal("重複数は0件です", Ui.Get<Label>(form, "lblErrorNumber").Text);
        }

        [Fact]
        public void FlagCellsToggleAndSortingKeepsTheColours()
        {
            using Form form = Open();
            Ui.Check(form, 1);
            DataGridView grid = Ui.Grid(form);
            int column = grid.Columns["StayFlag"].Index;
            // Clicking row 0's StayFlag cell toggles it to true.
            Ui.Handle(form, "dataGridView1_CellContentClick", new DataGridViewCellEventArgs(column, 0));
            Assert.True((bool)grid.Rows[0].Cells[column].Value);
            grid.Sort(grid.Columns["Result"], System.ComponentModel.ListSortDirection.Ascending);
            // A × row keeps its Pink title cell after the sort.
            Assert.Equal(Color.Pink, Row(form, "Missing page").Cells["MyTitle"].Style.BackColor);
        }
    }
}
