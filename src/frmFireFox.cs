/*
 * Loads the bookmark rows of a places.sqlite database into a DataTable bound to the grid. It
 * checks each http(s) address with concurrent HTTP requests, then deletes, rewrites or
 * deduplicates bookmarks in that database. btnStart_Click sends each row through DoWork and
 * AsyncTCP to DoCheck on a pool thread, and DoCheck writes its outcome back through Invoke.
 * btnInform_Click then counts the rows whose Result is still empty and calls Completed when none
 * remain. The checks share the rows of _dt, the _canceled flag, the rwl lock and one handler.
 * Profile must be set before the form loads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FavoriteLinkChecker
{
    /// <summary>
    /// FireFox用のFormクラス
    /// </summary>
    public class frmFireFox : Form
    {
        /// <summary>
        /// 定数 正常
        /// </summary>
        private const string CONST_OK = "○";
        /// <summary>
        /// 定数 リンク切れ
        /// </summary>
        private const string CONST_BAD = "×";
        /// <summary>
        /// 定数 ハテナ
        /// </summary>
        private const string CONST_HATENA = "△";
        /// <summary>
        /// 定数 リダイレクト
        /// </summary>
        private const string CONST_REDIRECT = "R";
        /// <summary>
        /// 定数 タイムアウト
        /// </summary>
        private const string CONST_TIMEOUT = "T";
        /// <summary>
        /// 定数 何かのエラー
        /// </summary>
        private const string CONST_ERROR = "E";

        /// <summary>
        /// 定数 タイムアウト時間　秒
        /// </summary>
        private const int CONST_TIMEOUT_PERIOD = 40;

        /// <summary>
        /// 定数 ブラウザ
        /// </summary>
        private const string CONST_BROWSER = @"C:\Program Files\Mozilla Firefox\firefox.exe";

        /// <summary>
        /// タイムアウト時間　秒
        /// </summary>
        public int TimeoutPeriod { get; set; }

        /// <summary>
        /// 定数 削除完了
        /// </summary>
        private const string CONST_COMPLETED_DELETE = "削除が終了しました。";

        /// <summary>
        /// 定数 データの重複を解消しました。
        /// </summary>
        private const string CONST_CLEAR_DUPLICATION = "データの重複を解消しました。";

        /// <summary>
        /// 定数 列番号ベース
        /// </summary>
        private const int CONST_BASE_COLUMN_INDEX = 4;
        /// <summary>
        /// 定数 重複数
        /// </summary>
        private const int CONST_DUPLICATION_COUNT = 0;
        /// <summary>
        /// 定数 残すフラグ
        /// </summary>
        private const int CONST_STAY_FLAG = 1;
        /// <summary>
        /// 定数 削除フラグ
        /// </summary>
        private const int CONST_DELETE_FLAG = 2;
        /// <summary>
        /// 定数 置き換えないフラグ
        /// </summary>
        private const int CONST_NOT_REPLACE_FLAG = 3;

        /// <summary>
        /// 定数 結果列番号
        /// </summary>
        private const int CONST_RESULT_COLUMN_INDEX = CONST_BASE_COLUMN_INDEX;
        /// <summary>
        /// 定数 タイトル列番号
        /// </summary>
        private const int CONST_TITLE_COLUMN_INDEX = CONST_BASE_COLUMN_INDEX + 1;
        /// <summary>
        /// 定数 URL列番号
        /// </summary>
        private const int CONST_URL_COLUMN_INDEX = CONST_BASE_COLUMN_INDEX + 2;
        /// <summary>
        /// 定数 リダイレクトURL列番号
        /// </summary>
        private const int CONST_REDIRECT_URL_COLUMN_INDEX = CONST_BASE_COLUMN_INDEX + 3;
        /// <summary>
        /// 定数 上の階層の結果列番号
        /// </summary>
        private const int CONST_UPPER_RESULT_COLUMN_INDEX = CONST_BASE_COLUMN_INDEX + 4;
        /// <summary>
        /// 定数 上の階層のタイトル列番号
        /// </summary>
        private const int CONST_UPPER_TITLE_COLUMN_INDEX = CONST_BASE_COLUMN_INDEX + 5;
        /// <summary>
        /// 定数 上の階層のURL列番号
        /// </summary>
        private const int CONST_UPPER_URL_COLUMN_INDEX = CONST_BASE_COLUMN_INDEX + 6;
        /// <summary>
        /// 定数 URLのID
        /// </summary>
        private const int CONST_URL_ID = CONST_BASE_COLUMN_INDEX + 7;
        /// <summary>
        /// 定数 ブックマークのID
        /// </summary>
        private const int CONST_BOOKMARK_ID = CONST_BASE_COLUMN_INDEX + 8;

        /// <summary>
        /// 重複数
        /// </summary>
        private int _duplicationCount = CONST_DUPLICATION_COUNT;

        /// <summary>
        /// 非同期のタイムアウト
        /// </summary>
        private const int CONST_TIMEOUT_ASYNC = 500;

        /// <summary>
        /// 中止したか
        /// </summary>
        private bool _canceled = false;


        /// <summary>
        /// プロファイル情報
        /// </summary>
        public ProfileInfo Profile { get; set; }

        /// <summary>
        /// ファイルのエンコード
        /// </summary>
        private Encoding _bookmarkEncoding = new UTF8Encoding();


        /// <summary>
        /// ブックマークへのパス１
        /// </summary>
        /// <remarks>Windows</remarks>
        private readonly string CONST_BOOKMARK_PATH_1 = @"\Mozilla\Firefox\Profiles\";
        /// <summary>
        /// ブックマークファイル名
        /// </summary>
        private readonly string CONST_BOOKMARK_FILE_NAME = "places.sqlite";

        /// <summary>
        /// ブックマークファイルのルートパス
        /// </summary>
        private string strRootPath = string.Empty;
        /// <summary>
        /// タイトルの正規表現
        /// </summary>
        private string REGEX_GET_TITLE = @"[<]title[>](?<t>[^<]*)[<]/title[>]";

        /// <summary>
        /// 重複の列の名称
        /// </summary>
        private readonly string CONST_DUPLICATION_COLUMN_NAME = "Duplication";
        /// <summary>
        /// 残すフラグの列の名称
        /// </summary>
        private readonly string CONST_STAY_COLUMN_NAME = "StayFlag";
        /// <summary>
        /// 削除フラグの列の名称
        /// </summary>
        private readonly string CONST_DELETE_COLUMN_NAME = "DeleteFlag";
        /// <summary>
        /// 置き換えないフラグの列の名称
        /// </summary>
        private readonly string CONST_NOT_REPLACE_COLUMN_NAME = "NotReplaceFlag";
        /// <summary>
        /// チェック結果の列の名称
        /// </summary>
        private readonly string CONST_RESULT_COLUMN_NAME = "Result";
        /// <summary>
        /// タイトルの列の名称
        /// </summary>
        private readonly string CONST_TITLE_COLUMN_NAME = "MyTitle";
        /// <summary>
        /// URLの列の名称
        /// </summary>
        private readonly string CONST_URL_COLUMN_NAME = "URL";
        /// <summary>
        /// リダイレクトURLの列の名称
        /// </summary>
        private readonly string CONST_REDIRECT_URL_COLUMN_NAME = "RedirectURL";
        /// <summary>
        /// 上の階層の結果の列の名称
        /// </summary>
        private readonly string CONST_UPPER_RESULT_COLUMN_NAME = "UpResult";
        /// <summary>
        /// 上の階層のタイトルの列の名称
        /// </summary>
        private readonly string CONST_UPPER_TITLE_COLUMN_NAME = "UpTitle";
        /// <summary>
        /// 上の階層のURLの列の名称
        /// </summary>
        private readonly string CONST_UPPER_URL_COLUMN_NAME = "UpURL";
        /// <summary>
        /// URLのIDの列の名称
        /// </summary>
        private readonly string CONST_URL_ID_COLUMN_NAME = "id";
        /// <summary>
        /// ブックマークのIDの列の名称
        /// </summary>
        private readonly string CONST_BOOKMARK_ID_COLUMN_NAME = "BOOKMARK_ID";
        /// <summary>
        /// データソース
        /// </summary>
        private System.Data.DataTable _dt = new System.Data.DataTable();
        /// <summary>
        /// URL確認に使うディクショナリ
        /// </summary>
        /// <remarks>Key:URL Valye:出現数の辞書</remarks>
        private Dictionary<string, int> _dicURL = new Dictionary<string, int>();
        /// <summary>
        /// ライタ/リーダーのロック
        /// </summary>
        private ReaderWriterLock rwl = new ReaderWriterLock();
        /// <summary>
        /// HTTPハンドラのプロパティ
        /// </summary>
        /// <remarks>セキュリティプロトコルの設定</remarks>
        private HttpClientHandler handler = new HttpClientHandler();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmFireFox()
        {
            // コンポーネント利用可能化
            InitializeComponent();
        }

        /// <summary>
        /// ロード処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmFireFox_Load(object sender, EventArgs e)
        {
            // Resets the per-request limit to 40 seconds on every load, so a value assigned to
            // TimeoutPeriod before the form is shown does not survive. DoCheck copies it into each
            // HttpClient.Timeout, and a request that runs longer ends as T.
            this.TimeoutPeriod = CONST_TIMEOUT_PERIOD;

            // 重複
            System.Data.DataColumn dcDuplication = new System.Data.DataColumn();
            // The ColumnName of each column must equal the DataPropertyName of the matching
            // designer grid column. For id, URL, MyTitle and BOOKMARK_ID it must also equal the
            // alias in the SELECT, so Fill writes into these columns instead of adding columns of
            // its own.
            dcDuplication.ColumnName = CONST_DUPLICATION_COLUMN_NAME;
            dcDuplication.DataType = typeof(string);
            dcDuplication.Caption = "重複";
            // 残すフラグ
            System.Data.DataColumn dcStayFlag = new System.Data.DataColumn();
            dcStayFlag.ColumnName = CONST_STAY_COLUMN_NAME;
            dcStayFlag.DataType = typeof(bool);
            dcStayFlag.Caption = "残す";
            // A false default gives every row that Fill adds a real bool here. The (bool) casts in
            // btnRemove_Click and the toggle in dataGridView1_CellContentClick depend on this;
            // without it the cell would hold DBNull and the cast would throw.
            dcStayFlag.DefaultValue = false;
            // 削除フラグ
            System.Data.DataColumn dcDeleteFlag = new System.Data.DataColumn();
            dcDeleteFlag.ColumnName = CONST_DELETE_COLUMN_NAME;
            dcDeleteFlag.DataType = typeof(bool);
            dcDeleteFlag.Caption = "削除";
            // When this flag is true and StayFlag is false, btnRemove_Click deletes the row's
            // bookmarks whatever the check result was.
            dcDeleteFlag.DefaultValue = false;
            // 置き換えないフラグ
            System.Data.DataColumn dcNotReplaceFlag = new System.Data.DataColumn();
            dcNotReplaceFlag.ColumnName = CONST_NOT_REPLACE_COLUMN_NAME;
            dcNotReplaceFlag.DataType = typeof(bool);
            dcNotReplaceFlag.Caption = "置き換えない";
            // When true, the redirect replacement in btnRemove_Click leaves this row's stored
            // address unchanged, even if ReplaceRedirect is on and the result is R.
            dcNotReplaceFlag.DefaultValue = false;
            // 結果
            System.Data.DataColumn dcResult = new System.Data.DataColumn();
            dcResult.ColumnName =CONST_RESULT_COLUMN_NAME;
            // Result stays DBNull until DoCheck writes one of the six marks. DBNull.ToString()
            // gives an empty string, which is how btnInform_Click tells unchecked rows from
            // checked ones.
            dcResult.DataType = typeof(string);
            dcResult.Caption = "結果";
            // タイトル
            System.Data.DataColumn dcTitle = new System.Data.DataColumn();
            dcTitle.ColumnName =CONST_TITLE_COLUMN_NAME;
            dcTitle.DataType = typeof(string);
            dcTitle.Caption = "タイトル";
            // URL
            System.Data.DataColumn dcURL = new System.Data.DataColumn();
            dcURL.ColumnName = CONST_URL_COLUMN_NAME;
            dcURL.DataType = typeof(string);
            dcURL.Caption = "URL";
            // リダイレクトURL
            System.Data.DataColumn dcRedirectURL = new System.Data.DataColumn();
            dcRedirectURL.ColumnName = CONST_REDIRECT_URL_COLUMN_NAME;
            // Holds the final request address for R rows. DoCheck also stores a reason phrase, an
            // exception message or a status name here, so the click handler opens the value only
            // when it starts with http.
            dcRedirectURL.DataType = typeof(string);
            dcRedirectURL.Caption = "リダイレクトURL";
            // 上の階層の結果
            System.Data.DataColumn dcUpResult = new System.Data.DataColumn();
            dcUpResult.ColumnName = CONST_UPPER_RESULT_COLUMN_NAME;
            // Filled only when CheckUpDirectory is on and the bookmark failed. It then holds the
            // parent request's mark, a copy of Result when the parent equals the URL, or the text
            // of the caught exception.
            dcUpResult.DataType = typeof(string);
            dcUpResult.Caption = "上の階層の結果";
            // 上の階層のタイトル
            System.Data.DataColumn dcUpTitle = new System.Data.DataColumn();
            dcUpTitle.ColumnName = CONST_UPPER_TITLE_COLUMN_NAME;
            dcUpTitle.DataType = typeof(string);
            dcUpTitle.Caption = "上の階層のタイトル";
            // 上の階層のURL
            System.Data.DataColumn dcUpURL = new System.Data.DataColumn();
            dcUpURL.ColumnName = CONST_UPPER_URL_COLUMN_NAME;
            dcUpURL.DataType = typeof(string);
            dcUpURL.Caption = "上の階層のURL";
            // urlテーブルのID
            System.Data.DataColumn dcURLId = new System.Data.DataColumn();
            dcURLId.ColumnName = CONST_URL_ID_COLUMN_NAME;
            // Holds moz_places.id. btnRemove_Click deletes bookmarks by matching it against
            // moz_bookmarks.fk and adjusts foreign_count on that row, and the redirect replacement
            // updates the url of that same row.
            dcURLId.DataType = typeof(int);
            dcURLId.Caption = "id";
            // bookmarkテーブルのID
            System.Data.DataColumn dcBookmarkId = new System.Data.DataColumn();
            dcBookmarkId.ColumnName = CONST_BOOKMARK_ID_COLUMN_NAME;
            // Holds moz_bookmarks.id, the one bookmark this grid row came from.
            // btnDuplication_Click deletes by this id, so it can remove single duplicates while
            // keeping the first.
            dcBookmarkId.DataType = typeof(int);
            dcBookmarkId.Caption = "ブックマークID";

            // The order of these calls fixes the ordinals used by the CONST_*_INDEX constants:
            // Duplication 0 through NotReplaceFlag 3, Result 4, MyTitle 5, URL 6, RedirectURL 7,
            // UpResult 8, UpTitle 9, UpURL 10, id 11 and BOOKMARK_ID 12. Other methods read
            // row[6], row[11] and row[12] by these numbers, so reordering the calls would make
            // them read the wrong fields.
            _dt.Columns.Add(dcDuplication);
            _dt.Columns.Add(dcStayFlag);
            _dt.Columns.Add(dcDeleteFlag);
            _dt.Columns.Add(dcNotReplaceFlag);
            _dt.Columns.Add(dcResult);
            _dt.Columns.Add(dcTitle);
            _dt.Columns.Add(dcURL);
            _dt.Columns.Add(dcRedirectURL);
            _dt.Columns.Add(dcUpResult);
            _dt.Columns.Add(dcUpTitle);
            _dt.Columns.Add(dcUpURL);
            _dt.Columns.Add(dcURLId);
            _dt.Columns.Add(dcBookmarkId);

            // セキュリティプロトコルの設定
            handler.SslProtocols = System.Security.Authentication.SslProtocols.Tls12
                | System.Security.Authentication.SslProtocols.Tls13;

            // The TLS 1.2/1.3 restriction above is set on the shared handler before any HttpClient
            // uses it. When loading fails, Start stays disabled, so no check runs against an
            // unloaded table.
            if (!selectURLData())
            {
                // データソースの取得に失敗したらチェックスタートのボタンを使用不可にする
                btnStart.Enabled = false;
            }
        }

        /// <summary>
        /// 取得失敗したらfalse
        /// </summary>
        /// <returns></returns>
        private bool selectURLData()
        {
            // Clears the rows, the URL counts and the total first, which lets btnDuplication_Click
            // call this method again to reload. Without the clearing, Fill would add the rows a
            // second time and every URL would count as duplicated.
            _dt.Clear();
            _dicURL.Clear();
            _duplicationCount = CONST_DUPLICATION_COUNT;
            // URLデータを取得する
            strRootPath = this.Profile.path;


            // ブックマークファイルが無いとき
            if (!this.Profile.blnBookmarksExist)
            {
                // Profile must already be assigned, because its path and blnBookmarksExist are
                // read here. When the file is reported missing, nothing is queried and the caller
                // disables Start.
                MessageBox.Show("FireFoxのブックマークのファイルが見つかりませんでした。", "エラー"
                    , MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            try
            {
                System.Data.SQLite.SQLiteConnectionStringBuilder builder = new System.Data.SQLite.SQLiteConnectionStringBuilder();
                // The database path is the profile directory joined to places.sqlite by a
                // backslash. Every method that writes to the database builds the same string from
                // strRootPath, which is set just above.
                builder.DataSource = strRootPath + @"\" + CONST_BOOKMARK_FILE_NAME;

                // Fill opens and closes the connection itself when it is closed, so no Open call
                // is needed here. The write paths differ: they need an open connection for
                // BeginTransaction.
                using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(builder.ConnectionString))
                {
                    System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(conn);
                    // Returns one row per moz_bookmarks entry of type 1 that points to a
                    // non-hidden place whose url begins with http, so both http and https
                    // addresses are kept. A place bookmarked twice yields two rows with the same
                    // id and URL but different BOOKMARK_ID values.
                    command.CommandText = "SELECT t1.id AS id, t1.url AS URL, t2.title AS MyTitle, t2.id AS BOOKMARK_ID " +
                        "FROM moz_places t1 INNER JOIN moz_bookmarks t2 ON t1.id = t2.fk " +
                        "WHERE t1.hidden = 0 AND t2.type = 1 AND t1.url LIKE 'http%'";

                    System.Data.SQLite.SQLiteDataAdapter da = new System.Data.SQLite.SQLiteDataAdapter(command);
                    da.Fill(_dt);

                    // 重複件数を調べる
                    foreach (System.Data.DataRow row in _dt.Rows)
                    {
                        // Counts bookmarks per exact URL string with the default case-sensitive
                        // comparer. For rows A, A, B the dictionary ends as A:2 and B:1.
                        if (_dicURL.ContainsKey(row[CONST_URL_COLUMN_INDEX].ToString()))
                        {
                            _dicURL[row[CONST_URL_COLUMN_INDEX].ToString()] += 1;
                        }
                        else
                        {
                            _dicURL.Add(row[CONST_URL_COLUMN_INDEX].ToString(), 1);
                        }
                    }
                    foreach (System.Data.DataRow row in _dt.Rows)
                    {
                        // This is a second pass because a count is final only after every row has
                        // been seen. Both A rows get "2" and the B row gets "1".
                        row[CONST_DUPLICATION_COLUMN_NAME] = _dicURL[row[CONST_URL_COLUMN_INDEX].ToString()].ToString();
                    }
                    foreach (string key in _dicURL.Keys)
                    {
                        // Adds count minus one for each URL, which is the number of bookmarks
                        // beyond the first. A:2 and B:1 give 1 + 0 = 1, exactly the number of rows
                        // btnDuplication_Click would remove.
                        _duplicationCount += _dicURL[key] - 1;
                    }

                    lblErrorNumber.Text = "重複数は" + _duplicationCount.ToString() + "件です";
                    // Binding happens after Fill and the duplicate counts, so the grid shows the
                    // Duplication values at once. The designer columns pick their data by
                    // DataPropertyName.
                    dataGridView1.DataSource = _dt;
                }

            }
            catch (Exception ex)
            {
                // Any failure while opening, querying or filling, such as a locked or unreadable
                // database, is shown to the user. It is reported as false so that Start is
                // disabled.
                MessageBox.Show(ex.Message, "エラー"
                    , MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }


        /// <summary>
        /// 表示内容更新用の関数
        /// </summary>
        private void MyDelegate()
        {
            // Runs only inside the delegate that DoCheck passes to Invoke. btnInform_Click, and
            // any Completed it triggers, therefore execute on the UI thread while the writer lock
            // is still held.
            btnInform_Click(this, new EventArgs());
        }

        /// <summary>
        /// チェック開始ボタンのクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStart_Click(object sender, EventArgs e)
        {
            // Disables the controls that change or reload the table while checks run. The grid is
            // disabled so StayFlag, DeleteFlag and NotReplaceFlag cannot be toggled mid-check.
            // Cancel stays enabled, and Completed re-enables all of these except Start.
            btnStart.Enabled = false;
            btnClose.Enabled = false;
            btnRemove.Enabled = false;
            btnOption.Enabled = false;
            dataGridView1.Enabled = false;
            this.btnDuplication.Enabled = false;

            // Cleared before any task starts. A flag still set from an earlier cancel would make
            // every new task return at once and leave all Result cells empty.
            _canceled = false;

            // btnInform_Click sets Value to Maximum minus the rows still unchecked, so the bar
            // fills exactly when the last Result is written. For example, 20 rows with 5 unchecked
            // show 15 of 20.
            this.prgBar.Maximum = _dt.Rows.Count;

            // Returns as soon as all tasks are started. The run ends later, when btnInform_Click,
            // reached from the last task's Invoke, finds no empty Result and calls Completed.
            DoWork();
            // With no rows no check reports back, so the run ends here.
            if (_dt.Rows.Count == 0)
            {
                Completed();
            }
        }

        /// <summary>
        /// 閉じるボタンのクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Enables Start before closing. FormClosed then clears the table and disposes the
            // shared handler.
            btnStart.Enabled = true;
            this.Close();
        }

        /// <summary>
        /// リストに登録された件数分並列処理を行う
        /// </summary>
        private System.Data.DataTable DoWork()
        {
            // Starts one task per row at once, with no limit on how many requests run together.
            // The returned tasks are not awaited, because progress and completion are tracked
            // through the Result column instead.
            for (var i = 0; i < _dt.Rows.Count; i++)
            {
                AsyncTCP(_dt.Rows[i]);
            }
            // Returns the same _dt instance; btnStart_Click does not use the return value.
            return _dt;
        }

        /// <summary>
        /// 非同期に処理を開始する
        /// </summary>
        private System.Threading.Tasks.Task<System.Data.DataRow> AsyncTCP(System.Data.DataRow dr)
        {
            // Task.Run with a lambda that returns Task<DataRow> unwraps the inner task. This task
            // therefore finishes when DoCheck's awaits finish, not at its first await, and DoCheck
            // starts on a pool thread rather than the UI thread.
            System.Threading.Tasks.Task<System.Data.DataRow>
                       task = System.Threading.Tasks.Task.Run<System.Data.DataRow>(() =>
                       {
                           return DoCheck(dr);
                       });
            return task;
        }

        /// <summary>
        /// 並列処理
        /// </summary>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<System.Data.DataRow> DoCheck(System.Data.DataRow dr)
        {
            // All outcome fields start empty. The Invoke block at the end always writes result,
            // url_parent, result_parent and strTitle, but writes redirectURL only when it is
            // non-empty.
            string url = string.Empty;
            string url_parent = string.Empty;
            string result = string.Empty;
            string result_parent = string.Empty;
            string redirectURL = string.Empty;
            string conntent = string.Empty;
            // Captures the text between <title> and </title> when that text contains no '<',
            // ignoring case, so "<TITLE>Home</TITLE>" yields "Home". Only a parent page's body is
            // ever read, so the title found belongs to the parent, not the bookmark.
            System.Text.RegularExpressions.Regex rTitle = new Regex(REGEX_GET_TITLE, RegexOptions.IgnoreCase);
            string strTitle = string.Empty;

            // 相互排他制御
            rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
            // The reader lock, taken with a 500 ms timeout just above, orders this read of
            // _canceled and the URL against the UI-thread writer in the Invoke block. Readers do
            // not block one another, so many tasks can pass here together.
            try
            {
                // 中断フラグがオンなら処理しない
                if (_canceled)
                {
                    // A cancelled task returns before sending any request and before Invoke, so
                    // its Result stays empty. btnCancel_Click, not btnInform_Click, then has to
                    // end the run.
                    return dr;
                }

                // Reads the URL by ordinal 6 inside the lock; every later step uses only this
                // local copy.
                url = dr[CONST_URL_COLUMN_INDEX].ToString();
            }
            finally
            {
                rwl.ReleaseReaderLock();
            }

            // disposeHandler false keeps the shared handler alive when this client is disposed, so
            // the concurrent tasks reuse one handler, released in frmFireFox_FormClosed. Because
            // the handler follows redirects by default, the final response's
            // RequestMessage.RequestUri can differ from url. The branches below use that
            // difference to detect redirects.
            using (var client = new HttpClient(handler, false))
            {
                // When this limit passes, GetAsync throws TaskCanceledException, which the catch
                // below maps to T.
                client.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);

                HttpResponseMessage res = null;
                try
                {
                    // GetAsync returns a response for 4xx and 5xx statuses without throwing, so
                    // the status is classified here. Failures without a usable response surface as
                    // exceptions and are handled by the catch blocks below.
                    res = await client.GetAsync(url);
                    if (res != null)
                    {

                        // Status 408 and 504 count as T, like a client-side timeout. They are
                        // tested before the general 400-and-above rule so they do not become E.
                        if (res.StatusCode == System.Net.HttpStatusCode.RequestTimeout || res.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                        {
                            // タイムアウト
                            result = CONST_TIMEOUT;
                        }
                        else if ((int)res.StatusCode >= 400)
                        {
                            // Among the remaining 4xx and 5xx codes, only 404 becomes ×; 410 or
                            // 500, for example, become E. × rows are deleted by default, but E
                            // rows only when DeleteError is set.
                            if (res.StatusCode == System.Net.HttpStatusCode.NotFound)
                            {
                                result = CONST_BAD;
                            }
                            else
                            {
                                result = CONST_ERROR;
                            }

                            // For error responses, RedirectURL receives the reason phrase, such as
                            // "Not Found", instead of an address.
                            redirectURL = res.ReasonPhrase;
                            // The parent path is requested only for failed bookmarks, and only
                            // when CheckUpDirectory is set. Otherwise UpURL, UpResult and UpTitle
                            // are written as empty strings.
                            if (CheckUpDirectory)
                            {
                                // 上のディレクトリも見る

                                var r2 = new System.Text.RegularExpressions.Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                                // Splits the scheme and "://" from the rest of the address. An
                                // address that does not match leaves url_parent empty.
                                var m2 = r2.Match(url);
                                string pathS = string.Empty;
                                if (m2.Success)
                                {
                                    // HTTPもHTTPSも来るはず
                                    url_parent = m2.Groups["host"].ToString();
                                    pathS = m2.Groups["path"].ToString();
                                    int pathLast = pathS.LastIndexOf("/");
                                    if (pathLast >= 0)
                                    {
                                        pathS = pathS.Substring(0, pathLast);
                                        int pathLast2 = pathS.LastIndexOf("/");
                                        if (pathLast2 >= 0)
                                        {
                                            pathS = pathS.Substring(0, pathLast2);
                                        }
                                    }
                                }
                                // On this path url_parent gets no trailing slash, unlike the
                                // exception branch below, which appends one.
                                url_parent += pathS;

                                if (url_parent == url)
                                {
                                    result_parent = result;
                                }
                                else
                                {
                                    // Creates a second client on the same shared handler, with the
                                    // same timeout, for the parent request.
                                    using (var client2 = new HttpClient(handler, false))
                                    {
                                        client2.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);

                                        HttpResponseMessage res2 = null;
                                        try
                                        {
                                            // The parent's answer is classified with the same
                                            // rules as the bookmark's. Only a 2xx answer at the
                                            // exact parent address yields ○ and a title.
                                            res2 = await client2.GetAsync(url_parent);
                                            if (res2 != null)
                                            {
                                                if (res2.StatusCode == System.Net.HttpStatusCode.RequestTimeout || res2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                                {
                                                    // タイムアウト
                                                    result_parent = CONST_TIMEOUT;
                                                }
                                                else if ((int)res2.StatusCode >= 400)
                                                {
                                                    if (res2.StatusCode == System.Net.HttpStatusCode.NotFound)
                                                    {
                                                        result_parent = CONST_BAD;
                                                    }
                                                    else
                                                    {
                                                        result_parent = CONST_ERROR;
                                                    }
                                                }
                                                else if ((int)res2.StatusCode >= 300)
                                                {
                                                    // リダイレクト
                                                    redirectURL = res2.RequestMessage.RequestUri.AbsoluteUri;
                                                    // RedirectURL now holds the parent's request
                                                    // address, replacing the reason phrase stored above,
                                                    // while Result keeps the bookmark's own mark.
                                                    result_parent = CONST_REDIRECT;
                                                }
                                                else if (res2.RequestMessage.RequestUri.AbsoluteUri == new Uri(url_parent).AbsoluteUri)
                                                {
                                                    result_parent = CONST_OK;
                                                    conntent = await res2.Content.ReadAsStringAsync();

                                                    // タイトルを取得する
                                                    var matchObject = rTitle.Match(conntent);
                                                    if (matchObject.Success)
                                                    {
                                                        strTitle = matchObject.Groups["t"].Value;
                                                    }
                                                    else
                                                    {
                                                        // A fallback message goes into UpTitle when the
                                                        // parent page has no matching title element.
                                                        strTitle = "タイトルを取得できませんでした。";
                                                    }
                                                }
                                                else
                                                {
                                                    // リダイレクト
                                                    result_parent = CONST_REDIRECT;
                                                }
                                            }
                                            else
                                            {
                                                // A null parent response is treated as
                                                // undeterminable, the same way as a null response
                                                // for the bookmark itself.
                                                result_parent = CONST_HATENA;
                                            }
                                        }
                                        catch (System.Threading.Tasks.TaskCanceledException)
                                        {
                                            // タイムアウト
                                            result_parent = CONST_TIMEOUT;
                                        }
                                        catch (HttpRequestException err)
                                        {
                                            // A status carried on the exception is classified with
                                            // the same thresholds as a response status, so a
                                            // status reported either way maps to the same mark.
                                            if (err.StatusCode == null)
                                            {
                                                // No response arrived, so the parent cannot be judged.
                                                result_parent = CONST_HATENA;
                                            }
                                            else if (err.StatusCode == System.Net.HttpStatusCode.RequestTimeout || err.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                            {
                                                // タイムアウト
                                                result_parent = CONST_TIMEOUT;
                                            }
                                            else if ((int)err.StatusCode >= 400)
                                            {
                                                if (err.StatusCode == System.Net.HttpStatusCode.NotFound)
                                                {
                                                    result_parent = CONST_BAD;
                                                }
                                                else
                                                {
                                                    result_parent = CONST_ERROR;
                                                }
                                            }
                                            else if ((int)err.StatusCode >= 300)
                                            {
                                                // リダイレクト
                                                result_parent = CONST_REDIRECT;
                                            }
                                            else
                                            {
                                                // Any remaining status below 300 on the exception
                                                // counts as ○ for the parent, without reading a body
                                                // or a title.
                                                result_parent = CONST_OK;
                                            }

                                        }
                                        catch (Exception)
                                        {
                                            // Any other failure of the parent request, such as an
                                            // unusable parent address, becomes △. It never changes
                                            // the bookmark's own Result.
                                            result_parent = CONST_HATENA;
                                        }
                                        finally
                                        {
                                            // This finally block ensures UpResult is never left
                                            // empty once a parent request has been attempted.
                                            if (result_parent == "")
                                            {
                                                result_parent = CONST_HATENA;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if ((int)res.StatusCode >= 300)
                        {
                            // リダイレクト
                            result = CONST_REDIRECT;
                            // For a 3xx answer, the address of the last request sent is recorded
                            // as the redirect target.
                            redirectURL = res.RequestMessage.RequestUri.AbsoluteUri;
                        }
                        else if (res.RequestMessage.RequestUri.AbsoluteUri == url)
                        {
                            // 200は正常
                            result = CONST_OK;
                        }
                        else
                        {
                            // リダイレクト
                            result = CONST_REDIRECT;
                            // A 2xx answer whose last request address differs from the stored url
                            // becomes R. After an automatic redirect, the final address is kept as
                            // the new target.
                            redirectURL = res.RequestMessage.RequestUri.AbsoluteUri;
                        }
                    }
                    else
                    {
                        // A null response, which the branches above cannot classify, gives △.
                        result = CONST_HATENA;
                    }
                }
                catch (System.Threading.Tasks.TaskCanceledException)
                {
                    // タイムアウト
                    result = CONST_TIMEOUT;
                }
                catch (HttpRequestException err)
                {
                    // No response reached the classification above, so Result starts as × and
                    // UpResult temporarily holds the exception text. That text stays in UpResult
                    // unless a parent check or the https retry's final catch replaces it.
                    result = CONST_BAD;
                    result_parent = err.Message;
                    // HasValue separates failures that carry an HTTP status from those with none,
                    // such as a name lookup or connection failure. Failures with no status take
                    // the https retry path below.
                    if (err.StatusCode.HasValue)
                    {
                        // A status of 400 or above is classified as for a response: 404 gives ×,
                        // the rest give E, and the exception message goes into RedirectURL.
                        if ((int)err.StatusCode >= 400)
                        {
                            if (err.StatusCode == System.Net.HttpStatusCode.NotFound)
                            {
                                result = CONST_BAD;
                            }
                            else
                            {
                                result = CONST_ERROR;
                            }
                            redirectURL = err.Message;
                            // This parent check mirrors the one for error responses, but handles
                            // the parent path a little differently, as shown below.
                            if (CheckUpDirectory)
                            {
                                // 上のディレクトリも見る

                                var r2 = new System.Text.RegularExpressions.Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                                var m2 = r2.Match(url);
                                string pathS = string.Empty;
                                if (m2.Success)
                                {
                                    // HTTPもHTTPSも来るはず
                                    url_parent = m2.Groups["host"].ToString();
                                    pathS = m2.Groups["path"].ToString();
                                    int pathLast = pathS.LastIndexOf("/");
                                    if (pathLast >= 0)
                                    {
                                        pathS = pathS.Substring(0, pathLast);
                                        int pathLast2 = pathS.LastIndexOf("/");
                                        if (pathLast2 >= 0)
                                        {
                                            pathS = pathS.Substring(0, pathLast2);
                                        }
                                        pathS += "/";
                                    }
                                }
                                url_parent += pathS;

                                // As above, a parent equal to the bookmark copies Result instead
                                // of sending the request again.
                                if (url_parent == url)
                                {
                                    result_parent = result;
                                }
                                else
                                {
                                    HttpResponseMessage res2 = null;
                                    using (var client2 = new HttpClient(handler, false))
                                    {
                                        client2.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);
                                        try
                                        {
                                            // Uses the same classification as the parent request
                                            // in the response branch, except that a 3xx answer
                                            // here leaves redirectURL unchanged.
                                            res2 = await client2.GetAsync(url_parent);
                                            if (res2 != null)
                                            {
                                                if (res2.StatusCode == System.Net.HttpStatusCode.RequestTimeout || res2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                                {
                                                    // タイムアウト
                                                    result_parent = CONST_TIMEOUT;
                                                }
                                                else if ((int)res2.StatusCode >= 400)
                                                {
                                                    if (res2.StatusCode == System.Net.HttpStatusCode.NotFound)
                                                    {
                                                        result_parent = CONST_BAD;
                                                    }
                                                    else
                                                    {
                                                        result_parent = CONST_ERROR;
                                                    }
                                                }
                                                else if ((int)res2.StatusCode >= 300)
                                                {
                                                    // リダイレクト
                                                    result_parent = CONST_REDIRECT;
                                                }
                                                else if (res2.RequestMessage.RequestUri.AbsoluteUri == new Uri(url_parent).AbsoluteUri)
                                                {
                                                    result_parent = CONST_OK;
                                                    conntent = await res2.Content.ReadAsStringAsync();

                                                    // タイトルを取得する
                                                    var matchObject = rTitle.Match(conntent);
                                                    if (matchObject.Success)
                                                    {
                                                        strTitle = matchObject.Groups["t"].Value;
                                                    }
                                                    else
                                                    {
                                                        strTitle = "タイトルを取得できませんでした。";
                                                    }
                                                    // The page body is dropped once the title has been
                                                    // taken.
                                                    conntent = string.Empty;
                                                }
                                                else
                                                {
                                                    // リダイレクト
                                                    result_parent = CONST_REDIRECT;
                                                }
                                            }
                                            else
                                            {
                                                result_parent = CONST_HATENA;
                                            }
                                        }
                                        catch (HttpRequestException err2)
                                        {
                                            // Status values carried by this exception follow the
                                            // same timeout, 404, other-error, redirect and success
                                            // thresholds as a response status.
                                            if (err2.StatusCode == System.Net.HttpStatusCode.RequestTimeout || err2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                            {
                                                // タイムアウト
                                                result_parent = CONST_TIMEOUT;
                                            }
                                            else if ((int)err2.StatusCode >= 400)
                                            {
                                                if (err2.StatusCode == System.Net.HttpStatusCode.NotFound)
                                                {
                                                    result_parent = CONST_BAD;
                                                }
                                                else
                                                {
                                                    result_parent = CONST_ERROR;
                                                }
                                            }
                                            else if ((int)err2.StatusCode >= 300)
                                            {
                                                // リダイレクト
                                                result_parent = CONST_REDIRECT;
                                            }
                                            else
                                            {
                                                result_parent = CONST_OK;
                                            }
                                        }
                                        catch (System.Threading.Tasks.TaskCanceledException)
                                        {
                                            // タイムアウト
                                            result_parent = CONST_TIMEOUT;
                                        }
                                        catch (Exception)
                                        {
                                            result_parent = CONST_HATENA;
                                        }
                                    }
                                }
                            }
                        }
                        else if ((int)err.StatusCode >= 300)
                        {
                            // リダイレクト
                            redirectURL = err.StatusCode.ToString();
                            // For a redirect status carried on the exception, RedirectURL receives
                            // the status name from HttpStatusCode.ToString(), such as
                            // "MovedPermanently", not an address.
                            result = CONST_REDIRECT;
                        }
                        else
                        {
                            // A status below 300 carried on the exception counts as ○.
                            result = CONST_OK;
                        }
                    }
                    else
                    {
                        // With no status at all, the mark starts as △ and the exception message is
                        // shown in RedirectURL. A plain-http address then gets a second try over
                        // https.
                        result = CONST_HATENA;
                        redirectURL = err.Message;
                        if (url.StartsWith("http://"))
                        {
                            // HTTPSでも確認する
                            url_parent = url.Replace("http://", "https://");
                            using (var client2 = new HttpClient(handler, false))
                            {
                                client2.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);
                                try
                                {
                                    // HTTPSで成功したらそちらへのリダイレクト。それ以外のステータスは下のcatchで判断する
                                    using (var response2 = await client2.GetAsync(url_parent))
                                    {
                                        // EnsureSuccessStatusCode throws an HttpRequestException
                                        // carrying the status for any non-2xx answer. Only a 2xx
                                        // answer therefore reaches the lines after this using
                                        // block.
                                        response2.EnsureSuccessStatusCode();
                                    }
                                    // A 2xx https answer marks the bookmark R with the https
                                    // address as its target. btnRemove_Click can later write that
                                    // address into moz_places when ReplaceRedirect is set.
                                    result = CONST_REDIRECT;
                                    redirectURL = url_parent;
                                }
                                catch (HttpRequestException err2)
                                {
                                    if (err2.StatusCode.HasValue)
                                    {
                                        // A timeout status gives T, 404 gives ×, other 4xx and 5xx
                                        // give E, and 3xx gives R with the https address as
                                        // target.
                                        if (err2.StatusCode == System.Net.HttpStatusCode.RequestTimeout || err2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                        {
                                            // タイムアウト
                                            result = CONST_TIMEOUT;
                                        }
                                        else if ((int)err2.StatusCode >= 400)
                                        {
                                            if (err2.StatusCode == System.Net.HttpStatusCode.NotFound)
                                            {
                                                result = CONST_BAD;
                                            }
                                            else
                                            {
                                                result = CONST_ERROR;
                                            }
                                        }
                                        else if ((int)err2.StatusCode >= 300)
                                        {
                                            // リダイレクト
                                            result = CONST_REDIRECT;
                                            redirectURL = url_parent;
                                        }
                                        else
                                        {
                                            // リダイレクト
                                            result = CONST_REDIRECT;
                                            // Any status below 300 carried by the exception is
                                            // also treated as a move to the https address.
                                            redirectURL = url_parent;
                                        }
                                    }
                                    else
                                    {
                                        // When the https failure carries no status either, the
                                        // mark stays △.
                                        result = CONST_HATENA;
                                    }
                                }
                                catch (System.Threading.Tasks.TaskCanceledException)
                                {
                                    // タイムアウト
                                    result = CONST_TIMEOUT;
                                }
                                catch (Exception)
                                {
                                    // Other https failures set UpResult to △ and leave Result at
                                    // the △ set before the retry.
                                    result_parent = CONST_HATENA;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Exceptions of other types raised in the outer try, for example for an
                    // address HttpClient cannot send, become △.
                    result = CONST_HATENA;
                }
                finally
                {
                    // Guarantees a non-empty Result for every task that gets here. btnInform_Click
                    // treats an empty Result as still pending, so a single blank row would keep
                    // the run from ever reaching Completed.
                    if (result == "")
                    {
                        result = CONST_HATENA;
                    }
                }
            }

            // 相互排他制御
            // DoCheck runs on pool threads, so each task's results are written and the progress
            // refreshed on the UI thread, which owns the grid bound to _dt. The writer lock is taken
            // there, so no task waits on it while the grid repaints.
            try
            {
                // Invoke blocks this pool thread until the UI thread has run the delegate, so each
                // task waits for its row to be written. If Invoke fails, for example after the
                // form has closed, the empty catch drops the outcome and the task still returns
                // the row.
                this.Invoke(new delProgress(() =>
                {
                    // The 500 ms writer-lock timeout only matters while a pool thread holds a
                    // reader lock, which covers just the flag and URL read at the start of
                    // DoCheck.
                    rwl.AcquireWriterLock(CONST_TIMEOUT_ASYNC);
                    try
                    {
                        dr[CONST_RESULT_COLUMN_NAME] = result;
                        // RedirectURL is written only when a value was found, so a value from an
                        // earlier run is kept when this check finds none. The three Up columns
                        // below are always overwritten.
                        if (redirectURL != string.Empty)
                        {
                            dr[CONST_REDIRECT_URL_COLUMN_NAME] = redirectURL;
                        }
                        dr[CONST_UPPER_TITLE_COLUMN_NAME] = strTitle;
                        dr[CONST_UPPER_URL_COLUMN_NAME] = url_parent;
                        dr[CONST_UPPER_RESULT_COLUMN_NAME] = result_parent;

                        // 表示を更新する
                        MyDelegate();
                    }
                    finally
                    {
                        // Released in finally so that an exception from btnInform_Click or
                        // Completed does not leave the writer lock held, which would make every
                        // later reader time out.
                        rwl.ReleaseWriterLock();
                    }
                }));
            }
            catch
            {

            }

            // Returns the row that was passed in, now updated; DoWork ignores the task results.
            return dr;
        }

        /// <summary>
        /// 完了した時の後処理
        /// </summary>
        private void Completed()
        {
            // 色付け
            int rstNum_error = 0;
            // Counters for × and △ rows; only the × count is shown in the label.
            int rstNum_hatena = 0;

            // Walks the grid rows in their displayed order. A Result cell that is still DBNull, as
            // after a cancel, converts to an empty string and matches no colour.
            for (int rows = 0; rows < this.dataGridView1.Rows.Count; rows++)
            {
                // The colour scheme is shared with dataGridView1_Sorted: × is pink, △ light
                // yellow, R light green, T aqua and E light salmon, while ○ keeps the default
                // background.
                if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    rstNum_error++;

                    for (int columns = 0; columns < this.dataGridView1.Columns.Count; columns++)
                    {
                        // The colour is set on each cell's own style, across every column of the
                        // row.
                        dataGridView1.Rows[rows].Cells[columns].Style.BackColor = Color.Pink;
                    }
                }
                else if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    rstNum_hatena++;

                    for (int columns = 0; columns < this.dataGridView1.Columns.Count; columns++)
                    {
                        dataGridView1.Rows[rows].Cells[columns].Style.BackColor = Color.LightYellow;
                    }
                }
                else if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                {
                    for (int columns = 0; columns < this.dataGridView1.Columns.Count; columns++)
                    {
                        dataGridView1.Rows[rows].Cells[columns].Style.BackColor = Color.LightGreen;
                    }
                }
                else if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    for (int columns = 0; columns < this.dataGridView1.Columns.Count; columns++)
                    {
                        dataGridView1.Rows[rows].Cells[columns].Style.BackColor = Color.Aqua;
                    }
                }
                else if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
                {
                    for (int columns = 0; columns < this.dataGridView1.Columns.Count; columns++)
                    {
                        dataGridView1.Rows[rows].Cells[columns].Style.BackColor = Color.LightSalmon;
                    }
                }
            }


            // The summary counts only × rows as broken; for 3 of 50 it reads "チェック完了！
            // 50件中3件がリンク切れ". E, T and △ rows are not included.
            lblErrorNumber.Text = "チェック完了！ " + this.dataGridView1.Rows.Count + "件中" + rstNum_error + "件がリンク切れ";

            // Start is left disabled here. btnDuplication_Click is the method in this form that
            // enables it again, after its reload.
            btnRemove.Enabled = true;
            this.btnDuplication.Enabled = true;
            btnClose.Enabled = true;
            this.btnOption.Enabled = true;
            dataGridView1.Enabled = true; //ソートしたり、リンクをクリックできるように有効にしておく

            // Update repaints the invalidated parts of the grid at once, so the new colours show
            // before control returns.
            dataGridView1.Update();

        }

        /// <summary>
        /// リンククリックのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // The column is identified by DataPropertyName, so the check still works if
                // columns are reordered, and RowIndex of 0 or more skips header clicks. A URL
                // click passes the address as a single ArgumentList entry to the browser
                // executable, which quotes it for the command line.
                if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_URL_COLUMN_NAME)
                {
                    // URL
                    System.Diagnostics.Process.Start(new ProcessStartInfo(CONST_BROWSER) { ArgumentList = { dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() } });
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_REDIRECT_URL_COLUMN_NAME)
                {
                    // リダイレクトURL
                    if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty && dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                    {
                        // Only values starting with http are opened, so reason phrases, exception
                        // messages and status names stored in RedirectURL are ignored.
                        System.Diagnostics.Process.Start(new ProcessStartInfo(CONST_BROWSER) { ArgumentList = { dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() } });
                    }
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_UPPER_URL_COLUMN_NAME)
                {
                    // 上のURL
                    if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty && dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                    {
                        // UpURL is empty when no parent was checked, and then nothing is launched.
                        System.Diagnostics.Process.Start(new ProcessStartInfo(CONST_BROWSER) { ArgumentList = { dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() } });
                    }
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_STAY_COLUMN_NAME)
                {
                    // 残すフラグ
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_DELETE_COLUMN_NAME)
                {
                    // 削除フラグ
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_NOT_REPLACE_COLUMN_NAME)
                {
                    // リダイレクトURLへの置き換えフラグ
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                }
            }
            catch (Exception)
            {
                // Any exception in the branches above, for example when the browser executable
                // cannot be started, is handled here. The clicked cell's text is passed to the
                // shell with UseShellExecute, which opens it with the program registered for it.
                System.Diagnostics.Process.Start(new ProcessStartInfo(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// リンク切れの時上の階層をチェックするか
        /// </summary>
        public bool CheckUpDirectory { get; set; }

        /// <summary>
        /// △も削除するか
        /// </summary>
        public bool DeleteHatena { get; set; }

        /// <summary>
        /// エラーも削除するか
        /// </summary>
        public bool DeleteError { get; set; }

        /// <summary>
        /// タイムアウトも削除するか
        /// </summary>
        public bool DeleteTimeout { get; set; }

        /// <summary>
        /// リンク切れ削除ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Only Remove is re-enabled at the end; Start and Duplication stay disabled. Meanwhile
            // the grid keeps showing rows whose bookmarks may now be gone from the database.
            btnRemove.Enabled = false;
            btnStart.Enabled = false;
            this.btnDuplication.Enabled = false;

            // Rules are tried in order for each row. A checked DeleteFlag deletes whatever the
            // result; otherwise × deletes, and △, E and T delete only when DeleteHatena,
            // DeleteError or DeleteTimeout is set. StayFlag blocks every rule, so a × row with
            // both StayFlag and DeleteFlag checked is kept.
            for (int rows = 0; rows < this.dataGridView1.Rows.Count; rows++)
            {
                // 削除フラグがオン　かつ　残すフラグがオフだったら
                if ((bool)dataGridView1.Rows[rows].Cells[CONST_DELETE_COLUMN_NAME].Value
                    && !(bool)dataGridView1.Rows[rows].Cells[CONST_STAY_COLUMN_NAME].Value)
                {
                    // Each deleted row opens its own connection and transaction, so a failure
                    // affects only that row's two statements.
                    System.Data.SQLite.SQLiteConnectionStringBuilder builder = new System.Data.SQLite.SQLiteConnectionStringBuilder();
                    builder.DataSource = strRootPath + @"\" + CONST_BOOKMARK_FILE_NAME;

                    using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(builder.ConnectionString))
                    {
                        System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(conn);
                        // Deletes by fk, the place id, so every bookmark of this address is
                        // removed, including duplicates listed as separate rows. A later duplicate
                        // row of the same place then deletes nothing, and ret is 0.
                        command.CommandText = "DELETE FROM moz_bookmarks WHERE fk = @ID";
                        command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", dataGridView1.Rows[rows].Cells[CONST_URL_ID_COLUMN_NAME].Value));

                        System.Data.SQLite.SQLiteCommand command2 = new System.Data.SQLite.SQLiteCommand(conn);
                        // foreign_count is lowered by the number of bookmark rows just deleted. A
                        // place with foreign_count 3 that lost 2 bookmarks ends at 1.
                        command2.CommandText = "UPDATE moz_places SET foreign_count = (SELECT foreign_count FROM moz_places WHERE id = @ID) - @RET WHERE id = @ID";
                        command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", dataGridView1.Rows[rows].Cells[CONST_URL_ID_COLUMN_NAME].Value));

                        // The connection is opened explicitly because BeginTransaction requires an
                        // open connection. The delete and the count update then commit or roll
                        // back together.
                        conn.Open();
                        using (System.Data.SQLite.SQLiteTransaction tran = conn.BeginTransaction())
                        {
                            // トランザクション開始
                            try
                            {
                                // 削除処理
                                int ret = command.ExecuteNonQuery();

                                // @RET can only be bound after the delete has run, because its
                                // value is that statement's affected-row count.
                                command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@RET", ret));
                                command2.ExecuteNonQuery();

                                // トランザクションコミット
                                tran.Commit();
                            }
                            catch (Exception e2)
                            {
                                // 失敗したらロールバック
                                tran.Rollback();
                                // After a rollback, the error is shown and the loop goes on with
                                // the next row.
                                MessageBox.Show(e2.Message, Properties.Resources.GCONST_ERROR
                                    , MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
                else if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    // A × row is deleted even without its DeleteFlag, unless StayFlag is checked.
                    // The same delete-and-adjust pair as above follows.
                    if (!(bool)dataGridView1.Rows[rows].Cells[CONST_STAY_COLUMN_NAME].Value)
                    {
                        System.Data.SQLite.SQLiteConnectionStringBuilder builder = new System.Data.SQLite.SQLiteConnectionStringBuilder();
                        builder.DataSource = strRootPath + @"\" + CONST_BOOKMARK_FILE_NAME;

                        using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(builder.ConnectionString))
                        {
                            System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(conn);
                            command.CommandText = "DELETE FROM moz_bookmarks WHERE fk = @ID";
                            command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", dataGridView1.Rows[rows].Cells[CONST_URL_ID_COLUMN_NAME].Value));

                            System.Data.SQLite.SQLiteCommand command2 = new System.Data.SQLite.SQLiteCommand(conn);
                            command2.CommandText = "UPDATE moz_places SET foreign_count = (SELECT foreign_count FROM moz_places WHERE id = @ID) - @RET WHERE id = @ID";
                            command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", dataGridView1.Rows[rows].Cells[CONST_URL_ID_COLUMN_NAME].Value));

                            conn.Open();
                            using (System.Data.SQLite.SQLiteTransaction tran = conn.BeginTransaction())
                            {
                                // トランザクション開始
                                try
                                {
                                    // 削除処理
                                    int ret = command.ExecuteNonQuery();

                                    command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@RET", ret));
                                    command2.ExecuteNonQuery();

                                    // トランザクションコミット
                                    tran.Commit();
                                }
                                catch (Exception e2)
                                {
                                    // 失敗したらロールバック
                                    tran.Rollback();
                                    MessageBox.Show(e2.Message, Properties.Resources.GCONST_ERROR
                                        , MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }
                }
                else if (this.DeleteHatena && dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    // △ rows are deleted only when the DeleteHatena property is true and StayFlag
                    // is off.
                    if (!(bool)dataGridView1.Rows[rows].Cells[CONST_STAY_COLUMN_NAME].Value)
                    {
                        System.Data.SQLite.SQLiteConnectionStringBuilder builder = new System.Data.SQLite.SQLiteConnectionStringBuilder();
                        builder.DataSource = strRootPath + @"\" + CONST_BOOKMARK_FILE_NAME;

                        using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(builder.ConnectionString))
                        {
                            System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(conn);
                            command.CommandText = "DELETE FROM moz_bookmarks WHERE fk = @ID";
                            command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", dataGridView1.Rows[rows].Cells[CONST_URL_ID_COLUMN_NAME].Value));

                            System.Data.SQLite.SQLiteCommand command2 = new System.Data.SQLite.SQLiteCommand(conn);
                            command2.CommandText = "UPDATE moz_places SET foreign_count = (SELECT foreign_count FROM moz_places WHERE id = @ID) - @RET WHERE id = @ID";
                            command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", dataGridView1.Rows[rows].Cells[CONST_URL_ID_COLUMN_NAME].Value));

                            conn.Open();
                            using (System.Data.SQLite.SQLiteTransaction tran = conn.BeginTransaction())
                            {
                                // トランザクション開始
                                try
                                {
                                    // 削除処理
                                    int ret = command.ExecuteNonQuery();

                                    command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@RET", ret));
                                    command2.ExecuteNonQuery();

                                    // トランザクションコミット
                                    tran.Commit();
                                }
                                catch (Exception e2)
                                {
                                    // 失敗したらロールバック
                                    tran.Rollback();
                                    MessageBox.Show(e2.Message, Properties.Resources.GCONST_ERROR
                                        , MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }
                }
                else if (this.DeleteError && dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
                {
                    // E rows come from 4xx and 5xx statuses other than 404, 408 and 504. They are
                    // deleted only when DeleteError is true.
                    if (!(bool)dataGridView1.Rows[rows].Cells[CONST_STAY_COLUMN_NAME].Value)
                    {
                        System.Data.SQLite.SQLiteConnectionStringBuilder builder = new System.Data.SQLite.SQLiteConnectionStringBuilder();
                        builder.DataSource = strRootPath + @"\" + CONST_BOOKMARK_FILE_NAME;

                        using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(builder.ConnectionString))
                        {
                            System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(conn);
                            command.CommandText = "DELETE FROM moz_bookmarks WHERE fk = @ID";
                            command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", dataGridView1.Rows[rows].Cells[CONST_URL_ID_COLUMN_NAME].Value));

                            System.Data.SQLite.SQLiteCommand command2 = new System.Data.SQLite.SQLiteCommand(conn);
                            command2.CommandText = "UPDATE moz_places SET foreign_count = (SELECT foreign_count FROM moz_places WHERE id = @ID) - @RET WHERE id = @ID";
                            command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", dataGridView1.Rows[rows].Cells[CONST_URL_ID_COLUMN_NAME].Value));

                            conn.Open();
                            using (System.Data.SQLite.SQLiteTransaction tran = conn.BeginTransaction())
                            {
                                // トランザクション開始
                                try
                                {
                                    // 削除処理
                                    int ret = command.ExecuteNonQuery();

                                    command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@RET", ret));
                                    command2.ExecuteNonQuery();

                                    // トランザクションコミット
                                    tran.Commit();
                                }
                                catch (Exception e2)
                                {
                                    // 失敗したらロールバック
                                    tran.Rollback();
                                    MessageBox.Show(e2.Message, Properties.Resources.GCONST_ERROR
                                        , MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }
                }
                else if (DeleteTimeout && dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    // T rows come from a client timeout or a 408 or 504 status. They are deleted
                    // only when DeleteTimeout is true.
                    if (!(bool)dataGridView1.Rows[rows].Cells[CONST_STAY_COLUMN_NAME].Value)
                    {
                        System.Data.SQLite.SQLiteConnectionStringBuilder builder = new System.Data.SQLite.SQLiteConnectionStringBuilder();
                        builder.DataSource = strRootPath + @"\" + CONST_BOOKMARK_FILE_NAME;

                        using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(builder.ConnectionString))
                        {
                            System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(conn);
                            command.CommandText = "DELETE FROM moz_bookmarks WHERE fk = @ID";
                            command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", dataGridView1.Rows[rows].Cells[CONST_URL_ID_COLUMN_NAME].Value));

                            System.Data.SQLite.SQLiteCommand command2 = new System.Data.SQLite.SQLiteCommand(conn);
                            command2.CommandText = "UPDATE moz_places SET foreign_count = (SELECT foreign_count FROM moz_places WHERE id = @ID) - @RET WHERE id = @ID";
                            command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", dataGridView1.Rows[rows].Cells[CONST_URL_ID_COLUMN_NAME].Value));

                            conn.Open();
                            using (System.Data.SQLite.SQLiteTransaction tran = conn.BeginTransaction())
                            {
                                // トランザクション開始
                                try
                                {
                                    // 削除処理
                                    int ret = command.ExecuteNonQuery();

                                    command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@RET", ret));
                                    command2.ExecuteNonQuery();

                                    // トランザクションコミット
                                    tran.Commit();
                                }
                                catch (Exception e2)
                                {
                                    // 失敗したらロールバック
                                    tran.Rollback();
                                    MessageBox.Show(e2.Message, Properties.Resources.GCONST_ERROR
                                        , MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }
                }
            }

            // 最後にリダイレクトURLに置き換える
            for (int rows = 0; rows < this.dataGridView1.Rows.Count; rows++)
            {
                // Runs after all deletions. An R row is rewritten when ReplaceRedirect is true and
                // NotReplaceFlag is unchecked. This pass does not look at the delete outcome, so
                // an R row deleted above through its DeleteFlag still gets its place updated.
                if (ReplaceRedirect && !(bool)dataGridView1.Rows[rows].Cells[CONST_NOT_REPLACE_COLUMN_NAME].Value)
                {
                    // REDIRECTの時だけ
                    if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                    {
                        System.Data.SQLite.SQLiteConnectionStringBuilder builder = new System.Data.SQLite.SQLiteConnectionStringBuilder();
                        builder.DataSource = strRootPath + @"\" + CONST_BOOKMARK_FILE_NAME;

                        using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(builder.ConnectionString))
                        {
                            System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(conn);
                            // The url is changed on the moz_places row, so every bookmark that
                            // points to this place follows the new address, duplicates included.
                            command.CommandText = "UPDATE moz_places SET url = @URL WHERE id = @ID";
                            command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", dataGridView1.Rows[rows].Cells[CONST_URL_ID_COLUMN_NAME].Value));
                            // The new address is the value DoCheck stored in RedirectURL for this
                            // row.
                            command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@URL", dataGridView1.Rows[rows].Cells[CONST_REDIRECT_URL_COLUMN_NAME].Value));
                            
                            conn.Open();
                            using (System.Data.SQLite.SQLiteTransaction tran = conn.BeginTransaction())
                            {
                                // トランザクション開始
                                try
                                {
                                    // 更新処理
                                    command.ExecuteNonQuery();

                                    // トランザクションコミット
                                    tran.Commit();
                                }
                                catch (Exception e2)
                                {
                                    // 失敗したらロールバック
                                    tran.Rollback();
                                    MessageBox.Show(e2.Message, Properties.Resources.GCONST_ERROR
                                        , MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                    }
                }
            }

            // The completion message appears even when some rows failed and showed their own
            // error. The grid is not reloaded, so deleted rows remain visible.
            MessageBox.Show(CONST_COMPLETED_DELETE, Properties.Resources.GCONST_INFORMATION);

            btnRemove.Enabled = true;
        }

        /// <summary>
        /// リダイレクトURLで置き換えるフラグ
        /// </summary>
        public bool ReplaceRedirect { get; set; }

        private void btnOption_Click(object sender, EventArgs e)
        {
            // The options dialog is shown modally with this form as owner, and the using
            // declaration disposes it when the handler returns.
            using var frm = new frmOption();

            frm.ShowDialog(this);
        }

        /// <summary>
        /// ソートした時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_Sorted(object sender, EventArgs e)
        {
            // 色付け
            int rstNum_error = 0;
            int rstNum_hatena = 0;

            for (int rows = 0; rows < this.dataGridView1.Rows.Count; rows++)
            {
                // These literals equal CONST_BAD, CONST_HATENA, CONST_REDIRECT, CONST_TIMEOUT and
                // CONST_ERROR, and repeat Completed's colours after each sort. Changing a constant
                // means changing the matching literal too, or sorted rows lose that colour.
                if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == "×")
                {
                    rstNum_error++;

                    for (int columns = 0; columns < this.dataGridView1.Columns.Count; columns++)
                    {
                        dataGridView1.Rows[rows].Cells[columns].Style.BackColor = Color.Pink;
                    }
                }
                else if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == "△")
                {
                    rstNum_hatena++;

                    for (int columns = 0; columns < this.dataGridView1.Columns.Count; columns++)
                    {
                        dataGridView1.Rows[rows].Cells[columns].Style.BackColor = Color.LightYellow;
                    }
                }
                else if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == "R")
                {
                    for (int columns = 0; columns < this.dataGridView1.Columns.Count; columns++)
                    {
                        dataGridView1.Rows[rows].Cells[columns].Style.BackColor = Color.LightGreen;
                    }
                }
                else if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == "T")
                {
                    for (int columns = 0; columns < this.dataGridView1.Columns.Count; columns++)
                    {
                        dataGridView1.Rows[rows].Cells[columns].Style.BackColor = Color.Aqua;
                    }
                }
                else if (dataGridView1.Rows[rows].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == "E")
                {
                    for (int columns = 0; columns < this.dataGridView1.Columns.Count; columns++)
                    {
                        dataGridView1.Rows[rows].Cells[columns].Style.BackColor = Color.LightSalmon;
                    }
                }
            }
        }

        /// <summary>
        /// 閉じた時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmFireFox_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clears the rows, so the bound grid holds no data after closing.
            if (_dt != null)
            {
                _dt.Clear();
            }

            // The handler belongs to the form, because every HttpClient was built with
            // disposeHandler false. This is where it is released, so checks still in flight
            // afterwards can no longer send through it.
            if (handler != null)
            {
                // 解放
                handler.Dispose();
            }
        }

        /// <summary>
        /// ファイルパス
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// ファイルのエンコード
        /// </summary>
        public Encoding FileEncoding { get; set; }

        /// <summary>
        /// 進捗の処理をやる 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInform_Click(object sender, EventArgs e)
        {
            // Pending rows are those whose Result is empty or DBNull. They are found by the
            // literal column name "Result", which is the same as CONST_RESULT_COLUMN_NAME.
            int cnt = 0;

            // 未チェックの件数を数える
            for (int i = 0; i < _dt.Rows.Count; i++)
            {
                if (_dt.Rows[i]["Result"].ToString() == string.Empty)
                {
                    cnt++;
                }
            }

            // With 10 rows and 3 still pending, Value becomes 7 and the label reads "10件中残り3件".
            prgBar.Value = prgBar.Maximum - cnt;
            lblErrorNumber.Text = _dt.Rows.Count.ToString() + "件中残り" + cnt + "件";

            // After a cancel, every task that still finishes reaches here through Invoke and calls
            // Completed again, in addition to the call from btnCancel_Click. Completed recolours
            // the rows and re-enables the controls each time.
            if (cnt == 0 || _canceled)
            {
                Completed();
            }

            // Repaints at once, on the UI thread inside Invoke, so progress shows as each task
            // reports.
            this.dataGridView1.Update();
        }

        /// <summary>
        /// 重複の解消を実行する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDuplication_Click(object sender, EventArgs e)
        {
            // Remove and Start are disabled during deduplication. Only Start and Duplication are
            // enabled again afterwards.
            this.btnDuplication.Enabled = false;
            btnRemove.Enabled = false;
            btnStart.Enabled = false;

            System.Data.SQLite.SQLiteConnectionStringBuilder builder = new System.Data.SQLite.SQLiteConnectionStringBuilder();
            builder.DataSource = strRootPath + @"\" + CONST_BOOKMARK_FILE_NAME;

            // _dicURL tells URLs apart by case, so the filter below compares them the same way.
            _dt.CaseSensitive = true;
            // _dicURL holds the counts from the last selectURLData call, so the URLs handled are
            // those that had more than one bookmark at that time.
            foreach (string url in _dicURL.Keys)
            {
                if (_dicURL[url] > 1)
                {
                    // Single quotes are doubled for the filter expression, so it's becomes
                    // 'it''s'. The matching rows come back in table order; the first is kept and
                    // each later one loses its bookmark, so a URL with three bookmarks has two
                    // removed.
                    System.Data.DataRow[] rows = _dt.Select("URL = '" + url.Replace("'", "''") + "'");
                    for (int i = 0; i < rows.Length; i++)
                    {
                        if (i > 0)
                        {

                            using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(builder.ConnectionString))
                            {
                                System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(conn);
                                command.CommandText = "DELETE FROM moz_bookmarks WHERE id = @ID";
                                // Deletes one bookmark by BOOKMARK_ID at ordinal 12.
                                // btnRemove_Click differs: it deletes all bookmarks of a place by
                                // fk.
                                command.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", rows[i][CONST_BOOKMARK_ID].ToString()));

                                System.Data.SQLite.SQLiteCommand command2 = new System.Data.SQLite.SQLiteCommand(conn);
                                command2.CommandText = "UPDATE moz_places SET foreign_count = (SELECT foreign_count FROM moz_places WHERE id = @ID) - @RET WHERE id = @ID";
                                // foreign_count is adjusted on the place whose id sits at ordinal
                                // 11. It is lowered by 1 when the bookmark was found and by 0
                                // otherwise.
                                command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@ID", rows[i][CONST_URL_ID].ToString()));

                                conn.Open();
                                using (System.Data.SQLite.SQLiteTransaction tran = conn.BeginTransaction())
                                {
                                    // トランザクション開始
                                    try
                                    {
                                        // 削除処理
                                        int ret = command.ExecuteNonQuery();

                                        // As in btnRemove_Click, @RET is bound only after the
                                        // delete reports its affected-row count.
                                        command2.Parameters.Add(new System.Data.SQLite.SQLiteParameter("@RET", ret));
                                        command2.ExecuteNonQuery();

                                        // トランザクションコミット
                                        tran.Commit();
                                    }
                                    catch (Exception e2)
                                    {
                                        // 失敗したらロールバック
                                        tran.Rollback();
                                        // A failed row is rolled back and reported, and the loop
                                        // carries on with the remaining duplicates.
                                        MessageBox.Show(e2.Message, Properties.Resources.GCONST_ERROR
                                            , MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The message appears before the reload that follows, which rebuilds _dt, _dicURL and
            // the duplicate count from the database.
            MessageBox.Show(CONST_CLEAR_DUPLICATION, Properties.Resources.GCONST_INFORMATION);

            // 再読み込む
            selectURLData();

            // Start is enabled again after the reload. Remove stays disabled until a new check
            // finishes in Completed.
            this.btnDuplication.Enabled = true;
            btnStart.Enabled = true;
        }

        /// <summary>
        /// キャンセルボタンのクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnCancel_Click(object sender, EventArgs e)
        {
            // Tasks that have not yet read the flag return without sending a request or writing a
            // Result. Requests already sent are not aborted and still write their outcome.
            _canceled = true;

            // Waits one second without blocking the UI thread, then ends the run. Rows without a
            // result stay empty and uncoloured.
            await Task.Delay(1000);
            Completed();
        }

        /// <summary>
        /// 進捗表示用のデリゲート
        /// </summary>
        private delegate void delProgress();

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            // components is null unless designer code creates it. The shared handler is not
            // disposed here but in frmFireFox_FormClosed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFireFox));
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
            this.id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.BOOKMARK_ID = new System.Windows.Forms.DataGridViewTextBoxColumn();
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
            this.btnDuplication.Location = new System.Drawing.Point(1052, 12);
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
            this.btnOption.Location = new System.Drawing.Point(989, 12);
            this.btnOption.Name = "btnOption";
            this.btnOption.Size = new System.Drawing.Size(59, 23);
            this.btnOption.TabIndex = 8;
            this.btnOption.Text = "オプション";
            this.btnOption.UseVisualStyleBackColor = true;
            this.btnOption.Click += new System.EventHandler(this.btnOption_Click);
            // 
            // ckbCheckUpDirectory
            // 
            this.ckbCheckUpDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ckbCheckUpDirectory.AutoSize = true;
            this.ckbCheckUpDirectory.Location = new System.Drawing.Point(705, 15);
            this.ckbCheckUpDirectory.Name = "ckbCheckUpDirectory";
            this.ckbCheckUpDirectory.Size = new System.Drawing.Size(179, 16);
            this.ckbCheckUpDirectory.TabIndex = 7;
            this.ckbCheckUpDirectory.Text = "リンク切れの時上の階層をチェック";
            this.ckbCheckUpDirectory.UseVisualStyleBackColor = true;
            this.ckbCheckUpDirectory.Visible = false;
            // 
            // ckbHatena
            // 
            this.ckbHatena.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ckbHatena.AutoSize = true;
            this.ckbHatena.Location = new System.Drawing.Point(895, 15);
            this.ckbHatena.Name = "ckbHatena";
            this.ckbHatena.Size = new System.Drawing.Size(69, 16);
            this.ckbHatena.TabIndex = 5;
            this.ckbHatena.Text = "△も削除";
            this.ckbHatena.UseVisualStyleBackColor = true;
            this.ckbHatena.Visible = false;
            // 
            // btnRemove
            // 
            this.btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRemove.Enabled = false;
            this.btnRemove.ForeColor = System.Drawing.Color.ForestGreen;
            this.btnRemove.Location = new System.Drawing.Point(1131, 12);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(84, 23);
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
            this.lblErrorNumber.Location = new System.Drawing.Point(255, 12);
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
            // prgBar
            // 
            this.prgBar.Dock = System.Windows.Forms.DockStyle.Top;
            this.prgBar.Location = new System.Drawing.Point(0, 41);
            this.prgBar.Name = "prgBar";
            this.prgBar.Size = new System.Drawing.Size(1218, 34);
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
            this.UpURL,
            this.id,
            this.BOOKMARK_ID});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 75);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowTemplate.Height = 21;
            this.dataGridView1.Size = new System.Drawing.Size(1218, 237);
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
            // id
            // 
            this.id.DataPropertyName = "id";
            this.id.HeaderText = "ID";
            this.id.Name = "id";
            this.id.ReadOnly = true;
            this.id.Width = 50;
            // 
            // BOOKMARK_ID
            // 
            this.BOOKMARK_ID.DataPropertyName = "BOOKMARK_ID";
            this.BOOKMARK_ID.HeaderText = "ID2";
            this.BOOKMARK_ID.Name = "BOOKMARK_ID";
            this.BOOKMARK_ID.ReadOnly = true;
            this.BOOKMARK_ID.Width = 40;
            // 
            // frmFireFox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1218, 312);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.prgBar);
            this.Controls.Add(this.pnlMenu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmFireFox";
            this.Text = "FireFox用画面";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmFireFox_FormClosed);
            this.Load += new System.EventHandler(this.frmFireFox_Load);
            this.pnlMenu.ResumeLayout(false);
            this.pnlMenu.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel pnlMenu;
        /// <summary>
        /// Hidden by InitializeComponent. The △ deletion rule reads the DeleteHatena property, not
        /// this checkbox.
        /// </summary>
        private System.Windows.Forms.CheckBox ckbHatena;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Label lblErrorNumber;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.ProgressBar prgBar;
        /// <summary>
        /// Bound to _dt. The designer columns below supply layout and link behaviour, and code
        /// looks up cells by these column names.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView1;
        /// <summary>
        /// Also hidden. The parent check reads the CheckUpDirectory property, not this checkbox.
        /// </summary>
        private System.Windows.Forms.CheckBox ckbCheckUpDirectory;
        private System.Windows.Forms.Button btnOption;
        private System.Windows.Forms.Button btnDuplication;
        /// <summary>
        /// Cancel is the one control left enabled while a check runs.
        /// </summary>
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Designer column Names equal the DataTable column names. This matters because Cells[...]
        /// lookups in this class use the grid column Name, while binding uses DataPropertyName.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Duplication;
        private System.Windows.Forms.DataGridViewCheckBoxColumn StayFlag;
        private System.Windows.Forms.DataGridViewCheckBoxColumn DeleteFlag;
        private System.Windows.Forms.DataGridViewCheckBoxColumn NotReplaceFlag;
        /// <summary>
        /// Named Result; Completed, dataGridView1_Sorted and btnRemove_Click pass this name to
        /// Cells[...] to read each row's mark.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Result;
        private System.Windows.Forms.DataGridViewTextBoxColumn MyTitle;
        /// <summary>
        /// A link column, so clicking an address raises CellContentClick, which opens it in the
        /// browser.
        /// </summary>
        private System.Windows.Forms.DataGridViewLinkColumn URL;
        private System.Windows.Forms.DataGridViewLinkColumn RedirectURL;
        private System.Windows.Forms.DataGridViewTextBoxColumn UpResult;
        private System.Windows.Forms.DataGridViewTextBoxColumn UpTitle;
        private System.Windows.Forms.DataGridViewLinkColumn UpURL;
        /// <summary>
        /// The header reads ID, but the Name id is what btnRemove_Click uses to find the place id
        /// for its SQL parameters.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn id;
        /// <summary>
        /// Shows the bookmark id. btnDuplication_Click reads the same value from _dt by ordinal
        /// rather than from this grid column.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn BOOKMARK_ID;
    }
}
