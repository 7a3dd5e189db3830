/*
 * Reads the bookmark entries out of a profile's Bookmarks JSON text with regular expressions,
 * checks every address over HTTP in parallel, and then rewrites that same text to drop broken,
 * flagged or duplicate entries or to swap in redirect targets. frmVivaldi_Load builds the
 * DataTable columns, whose order the index constants rely on, sets TLS on the shared handler and
 * calls ReadURLinFile. btnStart_Click then starts one DoCheck task per row through DoWork and
 * AsyncTCP. Each task reads its URL under the reader lock on a pool thread and hands its results
 * to the UI thread, where btnInform_Click updates the progress and calls Completed once no Result
 * is empty or the run was canceled. btnRemove_Click and btnDuplication_Click edit _strBookmark in
 * memory, tidy the commas and whitespace left behind, and overwrite the file. Profile must be set
 * before the form loads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;

namespace FavoriteLinkChecker
{
    public partial class frmVivaldi : Form
    {
        /// <summary>
        /// チェック結果画像定義
        /// </summary>
        private const string CONST_OK = "\u25CB";
        /// <summary>
        /// Together with CONST_OK above, these are the exact strings written to the Result and
        /// UpResult cells. Completed, dataGridView1_Sorted and btnRemove_Click compare against them
        /// by plain string equality, so changing one changes what gets colored, counted and
        /// deleted.
        /// </summary>
        private const string CONST_BAD = "\u00D7";
        private const string CONST_HATENA = "\u25B3";
        private const string CONST_REDIRECT = "R";
        private const string CONST_TIMEOUT = "T";
        private const string CONST_ERROR = "E";

        /// <summary>
        /// Default for TimeoutPeriod, applied in frmVivaldi_Load. DoCheck reads it through
        /// TimeSpan.FromSeconds, so 40 gives each request 40 seconds before HttpClient cancels it
        /// and the row is marked CONST_TIMEOUT.
        /// </summary>
        private const int CONST_TIMEOUT_PERIOD = 40;
        /// <summary>
        /// Appended by plain concatenation to the LocalApplicationData folder to form the browser
        /// path in dataGridView1_CellContentClick, which is why it starts with a backslash.
        /// </summary>
        private const string CONST_BROWSER = "\\Vivaldi\\Application\\vivaldi.exe";

        /// <summary>
        /// お気に入りの記述：１つの項目
        /// </summary>
        private string EVERY_ITEM = "\\{[^\\{\\}]+?(\"meta_info\"[^\\{]+\\{[^\\}]+\\}[^\\{\\}]+)?\"name\"[^\"]+\"[^\"]*\"[^\\{\\}]*\"url\"[^\"]+\"https?://[^\"]*\"[^\\{\\}]*\\}";
        /// <summary>
        /// お気に入りの記述：URLの形式のチェック用
        /// </summary>
        private string URL_TYPE = "\"type\":\\s?\"url\"";
        /// <summary>
        /// お気に入りの記述：URLの部Regex
        /// </summary>
        private string URL_PATH = "\"url\":\\s?\"(?<URL>https?://[^\"]+)";
        /// <summary>
        /// お気に入りの記述：タイトルの部Regex
        /// </summary>
        private string TITLE = "\"name\": \"(?<TITLE>[^\"]*)\"";
        /// <summary>
        /// HTMLのタイトル取得用Regex
        /// </summary>
        private string REGEX_GET_TITLE = "[<]title[>](?<t>[^<]*)[<]/title[>]";

        /// <summary>
        /// お気に入りの記述
        /// </summary>
        private string _strBookmark = "";
        /// <summary>
        /// "Bookmarks"ファイルのパス
        /// </summary>
        private string _strBookmarksPath = "";

        /// <summary>
        /// 削除が終了しました。
        /// </summary>
        private const string CONST_COMPLETED_DELETE = "削除が終了しました。";
        /// <summary>
        /// データの重複を解消しました。
        /// </summary>
        private const string CONST_CLEAR_DUPLICATION = "データの重複を解消しました。";

        /// <summary>
        /// 一番近い1列目を作ったGridノードの番号
        /// </summary>
        private const int CONST_BASE_COLUMN_INDEX = 4;

        /// <summary>
        /// 重複数の列名
        /// </summary>
        private readonly string CONST_DUPLICATION_COLUMN_NAME = "Duplication";
        /// <summary>
        /// 重複数の列の列番号
        /// </summary>
        private const int CONST_DUPLICATION_COUNT = 0;
        /// <summary>
        /// 残すフラグの列名
        /// </summary>
        private readonly string CONST_STAY_COLUMN_NAME = "StayFlag";
        /// <summary>
        /// 残すフラグが立っている時の値
        /// </summary>
        private const int CONST_STAY_FLAG = 1;
        /// <summary>
        /// 削除フラグの列名
        /// </summary>
        private readonly string CONST_DELETE_COLUMN_NAME = "DeleteFlag";
        /// <summary>
        /// 削除フラグが立っている時の値
        /// </summary>
        private const int CONST_DELETE_FLAG = 2;
        /// <summary>
        /// 置き換えないフラグの列名
        /// </summary>
        private readonly string CONST_NOT_REPLACE_COLUMN_NAME = "NotReplaceFlag";
        /// <summary>
        /// 置き換えないフラグが立っている時の値
        /// </summary>
        private const int CONST_NOT_REPLACE_FLAG = 3;
        /// <summary>
        /// 結果の列名
        /// </summary>
        private readonly string CONST_RESULT_COLUMN_NAME = "Result";
        /// <summary>
        /// 結果の列の列番号
        /// </summary>
        private const int CONST_RESULT_COLUMN_INDEX = 4;
        /// <summary>
        /// タイトルの列名
        /// </summary>
        private readonly string CONST_TITLE_COLUMN_NAME = "MyTitle";
        /// <summary>
        /// タイトルの列の列番号
        /// </summary>
        private const int CONST_TITLE_COLUMN_INDEX = 5;
        /// <summary>
        /// URLの列名
        /// </summary>
        private readonly string CONST_URL_COLUMN_NAME = "URL";
        /// <summary>
        /// URLの列の列番号
        /// </summary>
        private const int CONST_URL_COLUMN_INDEX = 6;
        /// <summary>
        /// リダイレクトURLの列名
        /// </summary>
        private readonly string CONST_REDIRECT_URL_COLUMN_NAME = "RedirectURL";
        /// <summary>
        /// リダイレクトURLの列の列番号
        /// </summary>
        private const int CONST_REDIRECT_URL_COLUMN_INDEX = 7;
        /// <summary>
        /// 上の階層の結果の列名
        /// </summary>
        private readonly string CONST_UPPER_RESULT_COLUMN_NAME = "UpResult";
        /// <summary>
        /// 上の階層の結果の列の列番号
        /// </summary>
        private const int CONST_UPPER_RESULT_COLUMN_INDEX = 8;
        /// <summary>
        /// 上の階層のタイトルの列名
        /// </summary>
        private readonly string CONST_UPPER_TITLE_COLUMN_NAME = "UpTitle";
        /// <summary>
        /// 上の階層のタイトルの列の列番号
        /// </summary>
        private const int CONST_UPPER_TITLE_COLUMN_INDEX = 9;
        /// <summary>
        /// 上の階層のURLの列名
        /// </summary>
        private readonly string CONST_UPPER_URL_COLUMN_NAME = "UpURL";
        /// <summary>
        /// 上の階層のURLの列の列番号
        /// </summary>
        private const int CONST_UPPER_URL_COLUMN_INDEX = 10;

        /// <summary>
        /// Grid用DataTable
        /// </summary>
        private System.Data.DataTable _dt = new System.Data.DataTable();
        /// <summary>
        /// URLが何個重複しているか
        /// </summary>
        private Dictionary<string, int> _dicURL = new Dictionary<string, int>();
        /// <summary>
        /// 重複数
        /// </summary>
        private int _duplicationCount;

        /// <summary>
        /// 非同期処理のTimeoutPeriod
        /// </summary>
        private const int CONST_TIMEOUT_ASYNC = 500;

        /// <summary>
        /// urlのマッチング結果
        /// </summary>
        private MatchCollection _mcMain;

        /// <summary>
        /// プロファイル
        /// </summary>
        public ProfileInfo Profile { set; get; }

        /// <summary>
        /// お気に入りファイルの文字コード
        /// </summary>
        private Encoding _bookmarkEncoding = new UTF8Encoding(false);

        /// <summary>
        /// ReaderWriterLock
        /// </summary>
        private ReaderWriterLock rwl = new ReaderWriterLock();

        /// <summary>
        /// 中断フラグ
        /// </summary>
        private bool _canceled = false;

        /// <summary>
        /// HttpClientHandler
        /// </summary>
        private HttpClientHandler handler = new HttpClientHandler();

        /// <summary>
        /// 進捗更新用デリゲート
        /// </summary>
        private delegate void delProgress();

        /// <summary>
        /// Only builds the controls and wires their events. The table, the handler settings and the
        /// file load wait for frmVivaldi_Load, which runs when the form is shown, after the caller
        /// has set Profile.
        /// </summary>
        public frmVivaldi()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ロード時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmVivaldi_Load(object sender, EventArgs e)
        {
            // Assigned unconditionally, so any TimeoutPeriod set on the form before it is shown is
            // replaced by 40.
            TimeoutPeriod = CONST_TIMEOUT_PERIOD;
            // Columns are created here and added below in one fixed order: Duplication 0, StayFlag
            // 1, DeleteFlag 2, NotReplaceFlag 3, Result 4, MyTitle 5, URL 6, RedirectURL 7,
            // UpResult 8, UpTitle 9, UpURL 10. The CONST_*_COLUMN_INDEX constants index DataRow
            // cells by these positions, so reordering the Add calls moves every indexed read and
            // write to a different column.
            DataColumn dc1 = new DataColumn();
            dc1.ColumnName = CONST_DUPLICATION_COLUMN_NAME;
            dc1.DataType = typeof(string);
            dc1.Caption = "重複";

            DataColumn dc2 = new DataColumn();
            dc2.ColumnName = CONST_STAY_COLUMN_NAME;
            dc2.DataType = typeof(bool);
            dc2.Caption = "残す";
            // The three flag columns default to false so that every new row holds a real bool,
            // which the (bool) casts in dataGridView1_CellContentClick and btnRemove_Click depend
            // on.
            dc2.DefaultValue = false;

            DataColumn dc3 = new DataColumn();
            dc3.ColumnName = CONST_DELETE_COLUMN_NAME;
            dc3.DataType = typeof(bool);
            dc3.Caption = "削除";
            dc3.DefaultValue = false;

            DataColumn dc4 = new DataColumn();
            dc4.ColumnName = CONST_NOT_REPLACE_COLUMN_NAME;
            dc4.DataType = typeof(bool);
            dc4.Caption = "置き換えない";
            dc4.DefaultValue = false;

            // Result has no default, so a new row holds DBNull there, and its ToString() is the
            // empty string. btnInform_Click counts those empty cells as checks still running.
            DataColumn dc5 = new DataColumn();
            dc5.ColumnName = CONST_RESULT_COLUMN_NAME;
            dc5.DataType = typeof(string);
            dc5.Caption = "結果";

            DataColumn dc6 = new DataColumn();
            dc6.ColumnName = CONST_TITLE_COLUMN_NAME;
            dc6.DataType = typeof(string);
            dc6.Caption = "タイトル";

            DataColumn dc7 = new DataColumn();
            dc7.ColumnName = CONST_URL_COLUMN_NAME;
            dc7.DataType = typeof(string);
            dc7.Caption = "URL";

            // Besides redirect targets, DoCheck also stores reason phrases, status names and
            // exception messages in this column. That is why dataGridView1_CellContentClick only
            // opens values that start with "http".
            DataColumn dc8 = new DataColumn();
            dc8.ColumnName = CONST_REDIRECT_URL_COLUMN_NAME;
            dc8.DataType = typeof(string);
            dc8.Caption = "リダイレクトURL";

            // The three Up columns are filled only by DoCheck. UpResult can hold an exception
            // message instead of a result code when the main request threw.
            DataColumn dc9 = new DataColumn();
            dc9.ColumnName = CONST_UPPER_RESULT_COLUMN_NAME;
            dc9.DataType = typeof(string);
            dc9.Caption = "上の階層の結果";

            DataColumn dc10 = new DataColumn();
            dc10.ColumnName = CONST_UPPER_TITLE_COLUMN_NAME;
            dc10.DataType = typeof(string);
            dc10.Caption = "上の階層のタイトル";

            DataColumn dc11 = new DataColumn();
            dc11.ColumnName = CONST_UPPER_URL_COLUMN_NAME;
            dc11.DataType = typeof(string);
            dc11.Caption = "上の階層のURL";

            // The columns must exist before ReadURLinFile runs. It calls _dt.Clear(), which drops
            // rows but keeps the schema, and then writes cells by position.
            _dt.Columns.Add(dc1);
            _dt.Columns.Add(dc2);
            _dt.Columns.Add(dc3);
            _dt.Columns.Add(dc4);
            _dt.Columns.Add(dc5);
            _dt.Columns.Add(dc6);
            _dt.Columns.Add(dc7);
            _dt.Columns.Add(dc8);
            _dt.Columns.Add(dc9);
            _dt.Columns.Add(dc10);
            _dt.Columns.Add(dc11);

            // Set before any request is sent, because HttpClientHandler rejects property changes
            // after its first request. Every client in DoCheck reuses this handler, so all checks
            // share TLS 1.2/1.3 and one connection pool.
            handler.SslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13;

            // On failure the grid stays unbound and btnStart is disabled, so no check can start on
            // an empty table.
            if (ReadURLinFile())
            { 
                dataGridView1.DataSource = _dt;
            }
            else
            {
                MessageBox.Show("お気に入りのファイルの読み込みに失敗しました。", "エラー",
                                  MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnStart.Enabled = false;
            }
        }

        /// <summary>
        /// チェック開始のボタンのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStart_Click(object sender, EventArgs e)
        {
            // Disables every control that could change _dt or the file while tasks run. Completed
            // enables all of them again except btnStart, and btnCancel stays enabled throughout.
            btnStart.Enabled = false;
            btnClose.Enabled = false;
            btnRemove.Enabled = false;
            btnOption.Enabled = false;
            dataGridView1.Enabled = false;
            btnDuplication.Enabled = false;
            // Cleared before starting so that a cancel from an earlier run does not make every new
            // DoCheck return at once.
            _canceled = false;

            // The bar's maximum is the row count, because btnInform_Click sets its value to the
            // row count minus the rows whose Result is still empty.
            prgBar.Maximum = _dt.Rows.Count;
            // DoWork only starts the tasks and returns at once. The end of the run is detected row
            // by row in btnInform_Click, not by awaiting here.
            DoWork();
            // With no rows no check reports back, so the run ends here.
            if (_dt.Rows.Count == 0)
            {
                Completed();
            }
        }

        /// <summary>
        /// 閉じるのボタンのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing raises frmVivaldi_FormClosed, which clears _dt and disposes the shared
            // handler that running checks use.
            this.Close();
        }

        /// <summary>
        /// プログレスバーと結果の件数更新
        /// </summary>
        private void MyDelegate()
        {
            // btnInform_Click ignores both arguments, so placeholders are passed. This is called
            // from inside the Invoke block in DoCheck, so it already runs on the UI thread.
            btnInform_Click(this, new EventArgs());
        }

        /// <summary>
        /// 非同期処理チェック
        /// </summary>
        /// <returns>チェック結果</returns>
        private DataTable DoWork()
        {
            // Starts one task per row and awaits none of them, so every request is in flight at
            // the same time. Each task reports back through Invoke when it finishes.
            for (int i = 0; i < _dt.Rows.Count; i++)
            {
                AsyncTCP(_dt.Rows[i]);
            }

            // The result is the shared _dt itself, still without any check results at this point.
            // btnStart_Click does not use it.
            return _dt;
        }

        /// <summary>
        /// 非同期処理TCP
        /// </summary>
        /// <returns>非同期処理したDataRow</returns>
        private Task<DataRow> AsyncTCP(DataRow dr)
        {
            // Task.Run picks its overload for a function returning Task<DataRow> and unwraps it.
            // Starting DoCheck on a pool thread means no UI synchronization context is captured,
            // so its await continuations also run on pool threads. That is why DoCheck writes its
            // results through Invoke.
            return Task.Run(() => { return DoCheck(dr); });
        }

        /// <summary>
        /// URLに対する非同期チェック処理
        /// </summary>
        /// <param name="dr"></param>
        /// <returns>DataRow</returns>
        private async Task<DataRow> DoCheck(DataRow dr)
        {
            string url = string.Empty;

            // Reads _canceled and the URL under the shared reader lock, which keeps them apart
            // from the UI-thread writes in the Invoke block below. If the lock is not granted
            // within CONST_TIMEOUT_ASYNC (500 ms), ReaderWriterLock throws ApplicationException
            // before the try. A row that returns on cancel keeps an empty Result and sends no
            // progress report.
            rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
            try
            {
                // フォームが閉じられたら、ここで排除しないとDepose後にアクセスして落ちる…
                if (_canceled) { return dr; }
                // Index 6 is the URL column. The value is the address exactly as read from the
                // file, and later steps compare it as a plain string.
                url = dr[CONST_URL_COLUMN_INDEX].ToString();
            }
            finally
            {
                rwl.ReleaseReaderLock();
            }

            string urlUpper = string.Empty;
            // result and resultUpper start empty. The finally blocks below turn any path that
            // leaves them empty into CONST_HATENA.
            string result = string.Empty;
            string resultUpper = string.Empty;//要件定義にないのであってもなくても良いとは思うが…。
            string redirectURL = string.Empty;
            string strBuf = string.Empty;
            // Built once per call with IgnoreCase, so <TITLE> also matches. strTitle is set only
            // when the parent address answers with success at the same address.
            Regex rTitle = new Regex(this.REGEX_GET_TITLE, RegexOptions.IgnoreCase);
            string strTitle = string.Empty;

            // disposeHandler false keeps the shared handler alive when this client is disposed; it
            // is disposed once, in frmVivaldi_FormClosed. Every request therefore shares one connection
            // pool and one TLS setting.
            using (HttpClient httpClient = new HttpClient(handler, false))
            {
                // HttpClient reports an expired Timeout as TaskCanceledException, and the catch
                // below maps it to CONST_TIMEOUT. TimeoutPeriod is read here for each row, not
                // once per run.
                httpClient.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);

                HttpResponseMessage response = null;
                try
                {
                    // GetAsync does not throw for error statuses, so 4xx and 5xx answers are
                    // sorted by the branches below. Exceptions come from failures such as
                    // connection, DNS or TLS errors and timeouts. The handler follows redirects by
                    // default, so RequestMessage.RequestUri holds the last address requested.
                    response = await httpClient.GetAsync(url);

                    if (response != null)
                    {
                        // Order matters here. 408 and 504 are tested before the 400-or-above
                        // branch, which would otherwise record both as CONST_ERROR.
                        if (response.StatusCode == HttpStatusCode.RequestTimeout || response.StatusCode == HttpStatusCode.GatewayTimeout)
                        {
                            result = CONST_TIMEOUT;
                        }
                        else if ((int)response.StatusCode >= 400)
                        {
                            // Only 404 counts as a broken link (CONST_BAD), which btnRemove_Click
                            // removes unless StayFlag is checked. Any other status of 400 or above
                            // becomes CONST_ERROR, which is removed only when DeleteError is set.
                            if(response.StatusCode == HttpStatusCode.NotFound)
                            {
                                result = CONST_BAD; //404は「見つからない」
                            }
                            else
                            {
                                result = CONST_ERROR;
                            }
                            // The reason phrase from the status line goes into the RedirectURL
                            // column as a note on why the request failed. It is not an address.
                            redirectURL = response.ReasonPhrase;

                            // CheckUpDirectory is read while each task runs, not when the run
                            // starts.
                            if (CheckUpDirectory)
                            {
                                urlUpper = string.Empty;

                                Regex re = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                                Match ma = re.Match(url);

                                string strPath = string.Empty;

                                if (ma.Success)
                                {
                                    // マッチした場合は名前付きグループを使って文字列を取得
                                    urlUpper = ma.Groups["host"].ToString();
                                    strPath = ma.Groups["path"].ToString();
                                    var index = strPath.LastIndexOf(@"/");
                                    if (index >= 0)
                                    {
                                        strPath = strPath.Substring(0, index);
                                        var index2 = strPath.LastIndexOf(@"/");
                                        if (index2 >= 0)
                                        {
                                            strPath = strPath.Substring(0, index2);
                                        }
                                    }

                                }
                                urlUpper += strPath;

                                if (urlUpper == url)
                                {
                                    resultUpper = result;
                                }
                                else
                                {
                                    // A second client on the same handler, again with
                                    // disposeHandler false, so disposing it leaves the shared
                                    // handler usable by other rows.
                                    using (HttpClient httpClientUp = new HttpClient(handler, false))
                                    {
                                        httpClientUp.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);

                                        HttpResponseMessage responseUp = null;
                                        try
                                        {
                                            // Classified with the same status rules as the main
                                            // request. The difference is that only a success at
                                            // the unchanged address reads the page body for its
                                            // title.
                                            responseUp = await httpClientUp.GetAsync(urlUpper);

                                            if (responseUp != null)
                                            {
                                                if (responseUp.StatusCode == HttpStatusCode.RequestTimeout || responseUp.StatusCode == HttpStatusCode.GatewayTimeout)
                                                {
                                                    resultUpper = CONST_TIMEOUT;
                                                }
                                                else if ((int)responseUp.StatusCode >= 400)
                                                {
                                                    if(responseUp.StatusCode == HttpStatusCode.NotFound)
                                                    {
                                                        resultUpper = CONST_BAD;
                                                    }
                                                    else
                                                    {
                                                        resultUpper = CONST_ERROR;
                                                    }
                                                }
                                                else if ((int)responseUp.StatusCode >= 300)
                                                {
                                                    // A 3xx from the parent replaces the reason phrase
                                                    // in redirectURL with the parent's request address.
                                                    // RedirectURL then refers to the parent, not to this
                                                    // row's URL.
                                                    redirectURL = responseUp.RequestMessage.RequestUri.AbsoluteUri;
                                                    resultUpper = CONST_REDIRECT;
                                                }
                                                else
                                                {
                                                    // きちんとアクセスできた場合
                                                    if (responseUp.RequestMessage.RequestUri.AbsoluteUri == new Uri(urlUpper).AbsoluteUri)
                                                    {
                                                        resultUpper = CONST_OK;
                                                        // The whole body is read as a string only to search
                                                        // it for the first title element. The regex allows
                                                        // no attributes on the tag and no '<' inside the
                                                        // title text.
                                                        strBuf = await responseUp.Content.ReadAsStringAsync();
                                                        Match m = rTitle.Match(strBuf);
                                                        // マッチ部分を表示する
                                                        if (m.Success)
                                                        {
                                                            strTitle = m.Groups["t"].Value;
                                                        }
                                                        else
                                                        {
                                                            strTitle = "タイトルを取得できませんでした。";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        resultUpper = CONST_REDIRECT;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                resultUpper = CONST_HATENA;
                                            }
                                        }
                                        catch (TaskCanceledException)
                                        {
                                            resultUpper = CONST_TIMEOUT;
                                        }
                                        catch (HttpRequestException eu)
                                        {
                                            if (eu.StatusCode == null)
                                            {
                                                // No response arrived, so the parent cannot be judged.
                                                resultUpper = CONST_HATENA;
                                            }
                                            else if (eu.StatusCode == HttpStatusCode.RequestTimeout || eu.StatusCode == HttpStatusCode.GatewayTimeout)
                                            {
                                                resultUpper = CONST_TIMEOUT;
                                            }
                                            else if ((int)eu.StatusCode >= 400)
                                            {
                                                if(eu.StatusCode == HttpStatusCode.NotFound)
                                                {
                                                    resultUpper = CONST_BAD;
                                                }
                                                else
                                                {
                                                    resultUpper = CONST_ERROR;
                                                }
                                            }
                                            else if ((int)eu.StatusCode >= 300)
                                            {
                                                resultUpper = CONST_REDIRECT;
                                            }
                                            else
                                            {
                                                resultUpper = CONST_OK;
                                            }
                                        }
                                        catch
                                        {
                                            resultUpper = CONST_HATENA;
                                        }
                                        finally
                                        {
                                            // Any path that set nothing marks the parent
                                            // CONST_HATENA, so UpResult is never left empty after
                                            // a parent request.
                                            if (resultUpper == string.Empty)
                                            {
                                                resultUpper = CONST_HATENA;
                                            }
                                            // Clears the outer response variable, not responseUp.
                                            // The main result was already decided above.
                                            response = null;
                                        }
                                    }
                                }
                            }
                        }
                        else if ((int)response.StatusCode >= 300)
                        {
                            // With automatic redirects on, a 3xx reaches this branch only when the
                            // handler did not follow it, for example after its redirect limit or
                            // when it would go from https to http. RequestUri is then the last
                            // address asked for.
                            result = CONST_REDIRECT;
                            redirectURL = response.RequestMessage.RequestUri.AbsoluteUri;
                        }
                        else
                        {
                            // きちんとアクセスできた場合
                            if (response.RequestMessage.RequestUri.AbsoluteUri == url)
                            {
                                result = CONST_OK;
                            }
                            else
                            {
                                result = CONST_REDIRECT;
                                redirectURL = response.RequestMessage.RequestUri.AbsoluteUri;
                            }
                        }
                    }
                    else
                    {
                        // A null response cannot be judged, so the row is marked undecidable.
                        result = CONST_HATENA;
                    }
                }
                catch(TaskCanceledException)
                {
                    // A timeout of the main request marks the row CONST_TIMEOUT and skips the
                    // parent check.
                    result = CONST_TIMEOUT;
                }
                catch(HttpRequestException e)
                {
                    // Exceptions thrown by GetAsync itself usually carry no StatusCode, and those
                    // go to the else branch below. resultUpper takes the exception text, so
                    // UpResult shows why the request failed unless a later step overwrites it.
                    result = CONST_BAD;
                    resultUpper = e.Message;
                    if (e.StatusCode != null)
                    {
                        if ((int)e.StatusCode >= 400)
                        {
                            if(e.StatusCode == HttpStatusCode.NotFound)
                            {
                                result = CONST_BAD;
                            }
                            else
                            {
                                result = CONST_ERROR;
                            }
                            redirectURL = e.Message;

                            if (CheckUpDirectory)
                            {
                                urlUpper = string.Empty;

                                Regex re = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                                Match ma = re.Match(url);

                                string strPath = string.Empty;

                                if (ma.Success)
                                {
                                    // マッチした場合は名前付きグループを使って文字列を取得
                                    urlUpper = ma.Groups["host"].ToString();
                                    strPath = ma.Groups["path"].ToString();
                                    var index = strPath.LastIndexOf(@"/");
                                    if (index >= 0)
                                    {
                                        strPath = strPath.Substring(0, index);
                                        var index2 = strPath.LastIndexOf(@"/");
                                        if (index2 >= 0)
                                        {
                                            strPath = strPath.Substring(0, index2);
                                        }
                                        strPath += @"/";
                                    }

                                }
                                urlUpper += strPath;

                                if (urlUpper == url)
                                {
                                    resultUpper = result;
                                }
                                else
                                {
                                    // response is reused for the parent request, so after this
                                    // point it no longer refers to the main request.
                                    response = null;
                                    using (HttpClient httpClientUp = new HttpClient(handler, false))
                                    {
                                        httpClientUp.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);
                                        try
                                        {
                                            response = await httpClientUp.GetAsync(urlUpper);

                                            if (response != null)
                                            {
                                                if (response.StatusCode == HttpStatusCode.RequestTimeout || response.StatusCode == HttpStatusCode.GatewayTimeout)
                                                {
                                                    resultUpper = CONST_TIMEOUT;
                                                }
                                                else if ((int)response.StatusCode >= 400)
                                                {
                                                    if(response.StatusCode == HttpStatusCode.NotFound)
                                                    {
                                                        resultUpper = CONST_BAD;
                                                    }
                                                    else
                                                    {
                                                        resultUpper = CONST_ERROR;
                                                    }
                                                }
                                                else if ((int)response.StatusCode >= 300)
                                                {
                                                    resultUpper = CONST_REDIRECT;
                                                }
                                                else
                                                {
                                                    // きちんとアクセスできた場合
                                                    if (response.RequestMessage.RequestUri.AbsoluteUri == new Uri(urlUpper).AbsoluteUri)
                                                    {
                                                        resultUpper = CONST_OK;
                                                        strBuf = await response.Content.ReadAsStringAsync();
                                                        Match m = rTitle.Match(strBuf);
                                                        // マッチ部分を表示する
                                                        if (m.Success)
                                                        {
                                                            strTitle = m.Groups["t"].Value;
                                                        }
                                                        else
                                                        {
                                                            strTitle = "タイトルを取得できませんでした。";
                                                        }
                                                        strBuf = string.Empty;
                                                    }
                                                    else
                                                    {
                                                        resultUpper = CONST_REDIRECT;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                resultUpper = CONST_HATENA;
                                            }
                                        }
                                        catch(HttpRequestException eu)
                                        {
                                            if (eu.StatusCode == HttpStatusCode.RequestTimeout || eu.StatusCode == HttpStatusCode.GatewayTimeout)
                                            {
                                                resultUpper = CONST_TIMEOUT;
                                            }
                                            else if ((int)eu.StatusCode >= 400)
                                            {
                                                if(eu.StatusCode == HttpStatusCode.NotFound)
                                                {
                                                    resultUpper = CONST_BAD;
                                                }
                                                else
                                                {
                                                    resultUpper = CONST_ERROR;
                                                }
                                            }
                                            else if ((int)eu.StatusCode >= 300)
                                            {
                                                resultUpper = CONST_REDIRECT;
                                            }
                                            else
                                            {
                                                resultUpper = CONST_OK;
                                            }
                                        }
                                        catch(TaskCanceledException)
                                        {
                                            resultUpper = CONST_TIMEOUT;
                                        }
                                        catch
                                        {
                                            resultUpper = CONST_HATENA;
                                        }
                                        finally
                                        {
                                            response = null;
                                        }
                                    }
                                }
                            }
                        }
                        else if ((int)e.StatusCode >= 300)
                        {
                            // For a 3xx status the RedirectURL column gets the status name from
                            // HttpStatusCode.ToString(), not an address.
                            redirectURL = e.StatusCode.ToString();
                            result = CONST_REDIRECT;
                        }
                        else
                        {
                            // An exception that carries a status below 300 counts as reachable.
                            result = CONST_OK;
                        }
                    }
                    else
                    {
                        // No status means no usable response arrived, so the row is undecidable
                        // and the exception message becomes the note. For plain http addresses the
                        // https form is tried next.
                        result = CONST_HATENA;
                        redirectURL = e.Message;

                        //HTTPSがない場合！
                        if (url.StartsWith(@"http://"))
                        {
                            urlUpper = url;
                            urlUpper = urlUpper.Replace("http://", "https://");
                            using (HttpClient httpClientUp = new HttpClient(handler, false))
                            {
                                httpClientUp.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);

                                try
                                {
                                    // A success over https means the bookmark moved there; any other
                                    // status is read in the catch below.
                                    using (HttpResponseMessage responseUp = await httpClientUp.GetAsync(urlUpper))
                                    {
                                        responseUp.EnsureSuccessStatusCode();
                                    }
                                    // Reached only when EnsureSuccessStatusCode did not throw, so
                                    // the https form answered with a 2xx. It becomes the redirect
                                    // target that btnRemove_Click can write into the file when
                                    // ReplaceRedirect is on.
                                    result = CONST_REDIRECT;
                                    redirectURL = urlUpper;
                                }
                                catch (HttpRequestException e1)
                                {
                                    if (e1.StatusCode != null)
                                    {
                                        // These statuses come from EnsureSuccessStatusCode, which
                                        // puts the response status on the exception. 408 and 504
                                        // are tested first for the same reason as on the main
                                        // request.
                                        if (e1.StatusCode == HttpStatusCode.RequestTimeout || e1.StatusCode == HttpStatusCode.GatewayTimeout)
                                        {
                                            result = CONST_TIMEOUT;
                                        }
                                        else if ((int)e1.StatusCode >= 400)
                                        {
                                            if(e1.StatusCode == HttpStatusCode.NotFound)
                                            {
                                                result = CONST_BAD;
                                            }
                                            else
                                            {
                                                result = CONST_ERROR;
                                            }
                                        }
                                        else if ((int)e1.StatusCode >= 300)
                                        {
                                            result = CONST_REDIRECT;
                                            redirectURL = urlUpper;
                                        }
                                        else
                                        {
                                            //httpsあった（メッセージにも記載）
                                            result = CONST_REDIRECT;
                                            redirectURL = urlUpper;
                                        }
                                    }
                                    else
                                    {
                                        // The https attempt also failed without a status, so the
                                        // row stays undecidable.
                                        result = CONST_HATENA;
                                    }
                                }
                                catch (TaskCanceledException)
                                {
                                    // A timeout of this extra request is the row's result; another
                                    // failure sets resultUpper, and the row keeps △.
                                    result = CONST_TIMEOUT;
                                }
                                catch
                                {
                                    resultUpper = CONST_HATENA;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any other exception, such as a malformed address, marks the row undecidable.
                    result = CONST_HATENA;
                }
                finally
                {
                    // Ensures a non-empty Result. btnInform_Click relies on it to count this row
                    // as finished; an empty value would keep the progress below its maximum.
                    if (result == string.Empty)
                    {
                        result = CONST_HATENA;
                    }
                    if (response != null)
                    {
                        response = null;
                    }
                }
            }

            // DoCheck runs on pool threads, so each task's row is written and the progress refreshed
            // on the UI thread, which owns the grid bound to _dt. The writer lock is taken there, so
            // no task waits on it while the grid repaints.
            try
            {
                this.Invoke(new delProgress(() =>
                {
                    // Uses the same 500 ms limit as the reader lock. The UI thread can wait up to
                    // that long here while pool threads hold reader locks.
                    rwl.AcquireWriterLock(CONST_TIMEOUT_ASYNC);
                    try
                    {
                        dr[CONST_RESULT_COLUMN_INDEX] = result;
                        // RedirectURL is written only when this run produced a value, so a value
                        // from an earlier run stays in the cell when this run found none.
                        if (redirectURL != string.Empty)
                        {
                            dr[CONST_REDIRECT_URL_COLUMN_INDEX] = redirectURL;
                        }
                        // The three Up columns are always overwritten, with empty strings when no
                        // parent check ran.
                        dr[CONST_UPPER_TITLE_COLUMN_INDEX] = strTitle;
                        dr[CONST_UPPER_URL_COLUMN_INDEX] = urlUpper;
                        dr[CONST_UPPER_RESULT_COLUMN_INDEX] = resultUpper;

                        // Progress is refreshed after the row is written and inside the lock, so
                        // the empty-Result count in btnInform_Click already includes this row.
                        MyDelegate();
                    }
                    finally
                    {
                        rwl.ReleaseWriterLock();
                    }
                }));
            }
            catch
            {
                // Exceptions from the row writes or from Invoke, such as after the form is gone,
                // end in this empty catch.
            }

            // The same row instance that was passed in. AsyncTCP's caller does not wait for it.
            return dr;
        }

        /// <summary>
        /// 非同期処理チェック
        /// </summary>
        /// <param name="dr">チェック対象</param>
        /// <returns>チェック結果</returns>
        private async Task<DataRow> DoCheck_OLD(DataRow dr)
        {
            string url = string.Empty;

            rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
            try
            {
                // フォームが閉じられたら、ここで排除しないとDepose後にアクセスして落ちる…
                if (_canceled) { return dr; }
                url = dr[CONST_URL_COLUMN_INDEX].ToString();
            }
            finally
            {
                rwl.ReleaseReaderLock();
            }

            string urlUpper = string.Empty;
            string result = string.Empty;
            string resultUpper = string.Empty;//要件定義にないのであってもなくても良いとは思うが…。
            string redirectURL = string.Empty;
            string strBuf = string.Empty;
            Regex rTitle = new Regex(this.REGEX_GET_TITLE, RegexOptions.IgnoreCase);
            string strTitle = string.Empty;

            // The single-argument constructor sets disposeHandler to true, unlike DoCheck, which
            // passes false when it builds its clients on the shared handler.
            HttpClient httpClient = new HttpClient(handler);
            httpClient.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);

            HttpResponseMessage response = null;

            try
            {
                response = await httpClient.GetAsync(url);

                if (response != null)
                {
                    if(response.StatusCode == HttpStatusCode.RequestTimeout || response.StatusCode == HttpStatusCode.GatewayTimeout)
                    {
                        result = CONST_TIMEOUT;
                    }
                    else if ((int)response.StatusCode >= 400)
                    {
                        // In this method every status of 400 or above becomes CONST_BAD. It has no
                        // CONST_ERROR branch.
                        result = CONST_BAD;
                        redirectURL = response.ReasonPhrase;

                        if (CheckUpDirectory)
                        {
                            urlUpper = string.Empty;

                            Regex re = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                            Match ma = re.Match(url);

                            string strPath = string.Empty;

                            if (ma.Success)
                            {
                                // マッチした場合は名前付きグループを使って文字列を取得
                                urlUpper = ma.Groups["host"].ToString();
                                strPath = ma.Groups["path"].ToString();
                                var index = strPath.LastIndexOf(@"/");
                                if (index >= 0)
                                {
                                    strPath = strPath.Substring(0, index);
                                    var index2 = strPath.LastIndexOf(@"/");
                                    if (index2 >= 0)
                                    {
                                        strPath = strPath.Substring(0, index2);
                                    }
                                }

                            }
                            urlUpper += strPath;

                            if (urlUpper == url)
                            {
                                resultUpper = result;
                            }
                            else
                            {
                                // This client gets its own default handler, so the TLS setting
                                // made in frmVivaldi_Load does not apply to it.
                                HttpClient httpClientUp = new HttpClient();
                                httpClientUp.Timeout = new TimeSpan(0, 0, TimeoutPeriod);

                                HttpResponseMessage responseUp = null;
                                try
                                {
                                    responseUp = await httpClientUp.GetAsync(urlUpper);
                                    if (responseUp != null)
                                    {
                                        if (responseUp.StatusCode == HttpStatusCode.RequestTimeout || responseUp.StatusCode == HttpStatusCode.GatewayTimeout)
                                        {
                                            resultUpper = CONST_TIMEOUT;
                                        }
                                        else if ((int)responseUp.StatusCode >= 400)
                                        {
                                            resultUpper = CONST_BAD;
                                        }
                                        else if ((int)responseUp.StatusCode >= 300)
                                        {
                                            redirectURL = responseUp.RequestMessage.RequestUri.AbsoluteUri;
                                            resultUpper = CONST_REDIRECT;
                                        }
                                        else
                                        {
                                            // きちんとアクセスできた場合
                                            if (responseUp.RequestMessage.RequestUri.AbsoluteUri == urlUpper)
                                            {
                                                resultUpper = CONST_OK;
                                                strBuf = await responseUp.Content.ReadAsStringAsync();
                                                Match m = rTitle.Match(strBuf);
                                                // マッチ部分を表示する
                                                if (m.Success)
                                                {
                                                    strTitle = m.Groups["t"].Value;
                                                }
                                                else
                                                {
                                                    strTitle = "タイトルを取得できませんでした。";
                                                }
                                            }
                                            else
                                            {
                                                resultUpper = CONST_REDIRECT;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        resultUpper = CONST_HATENA;
                                    }
                                }
                                catch(TaskCanceledException)
                                {
                                    resultUpper = CONST_TIMEOUT;
                                }
                                catch (HttpRequestException eu)
                                {
                                    if (eu.StatusCode == HttpStatusCode.RequestTimeout || eu.StatusCode == HttpStatusCode.GatewayTimeout)
                                    {
                                        resultUpper = CONST_TIMEOUT;
                                    }
                                    else if ((int)eu.StatusCode >= 400)
                                    {
                                        resultUpper = CONST_BAD;
                                    }
                                    else if ((int)eu.StatusCode >= 300)
                                    {
                                        resultUpper = CONST_REDIRECT;
                                    }
                                    else
                                    {
                                        resultUpper = CONST_OK;
                                    }
                                }
                                finally
                                {
                                    response = null;
                                }
                            }
                        }
                    }
                    else if ((int)response.StatusCode >= 300)
                    {
                        redirectURL = response.RequestMessage.RequestUri.AbsoluteUri;
                        result = CONST_REDIRECT;
                    }
                    else
                    {
                        // きちんとアクセスできた場合
                        if (response.RequestMessage.RequestUri.AbsoluteUri == url)
                        {
                            result = CONST_OK;
                        }
                        else
                        {
                            result = CONST_REDIRECT;
                            redirectURL = response.RequestMessage.RequestUri.AbsoluteUri;
                        }
                    }
                }
                else
                {
                    result = CONST_HATENA;
                }
            }
            catch (TaskCanceledException)
            {
                result = CONST_TIMEOUT;
            }
            catch (HttpRequestException e)
            {
                result = CONST_BAD;
                resultUpper = e.Message;
                if (e.StatusCode != null)
                {
                    if ((int)e.StatusCode >= 400)
                    {
                        result = CONST_BAD;
                        redirectURL = e.Message;

                        if (CheckUpDirectory)
                        {
                            urlUpper = string.Empty;

                            Regex re = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                            Match ma = re.Match(url);

                            string strPath = string.Empty;

                            if (ma.Success)
                            {
                                // マッチした場合は名前付きグループを使って文字列を取得
                                urlUpper = ma.Groups["host"].ToString();
                                strPath = ma.Groups["path"].ToString();
                                var index = strPath.LastIndexOf(@"/");
                                if (index >= 0)
                                {
                                    strPath = strPath.Substring(0, index);
                                    var index2 = strPath.LastIndexOf(@"/");
                                    if (index2 >= 0)
                                    {
                                        strPath = strPath.Substring(0, index2);
                                    }
                                    strPath += @"/";
                                }

                            }
                            urlUpper += strPath;

                            if (urlUpper == url)
                            {
                                resultUpper = result;
                            }
                            else
                            {
                                response = null;
                                HttpClient httpClientUp = new HttpClient();
                                httpClientUp.Timeout = new TimeSpan(0, 0, TimeoutPeriod);
                                try
                                {
                                    response = await httpClientUp.GetAsync(urlUpper);
                                    if (response != null)
                                    {
                                        if (response.StatusCode == HttpStatusCode.RequestTimeout || response.StatusCode == HttpStatusCode.GatewayTimeout)
                                        {
                                            resultUpper = CONST_TIMEOUT;
                                        }
                                        else if ((int)response.StatusCode >= 400)
                                        {
                                            resultUpper = CONST_BAD;
                                        }
                                        else if ((int)response.StatusCode >= 300)
                                        {
                                            resultUpper = CONST_REDIRECT;
                                        }
                                        else
                                        {
                                            // きちんとアクセスできた場合
                                            if (response.RequestMessage.RequestUri.AbsoluteUri == urlUpper)
                                            {
                                                resultUpper = CONST_OK;
                                                strBuf = await response.Content.ReadAsStringAsync();
                                                Match m = rTitle.Match(strBuf);
                                                // マッチ部分を表示する
                                                if (m.Success)
                                                {
                                                    strTitle = m.Groups["t"].Value;
                                                }
                                                else
                                                {
                                                    strTitle = "タイトルを取得できませんでした。";
                                                }
                                                strBuf = string.Empty;
                                            }
                                            else
                                            {
                                                resultUpper = CONST_REDIRECT;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        resultUpper = CONST_HATENA;
                                    }
                                }
                                catch (HttpRequestException eu)
                                {
                                    if (eu.StatusCode == HttpStatusCode.RequestTimeout || eu.StatusCode == HttpStatusCode.GatewayTimeout)
                                    {
                                        resultUpper = CONST_TIMEOUT;
                                    }
                                    else if ((int)eu.StatusCode >= 400)
                                    {
                                        resultUpper = CONST_BAD;
                                    }
                                    else if ((int)eu.StatusCode >= 300)
                                    {
                                        resultUpper = CONST_REDIRECT;
                                    }
                                    else
                                    {
                                        resultUpper = CONST_OK;
                                    }
                                }
                                catch (TaskCanceledException)
                                {
                                    resultUpper = CONST_TIMEOUT;
                                }
                                catch
                                {
                                    resultUpper = CONST_HATENA;
                                }
                                finally
                                {
                                    response = null;
                                }
                            }
                        }
                    }
                    else if ((int)e.StatusCode >= 300)
                    {
                        redirectURL = e.StatusCode.ToString();
                        result = CONST_REDIRECT;
                    }
                    else
                    {
                        result = CONST_OK;
                    }
                }
                else
                {
                    result = CONST_HATENA;
                    redirectURL = e.Message;

                    //HTTPSがない場合！
                    if (url.StartsWith(@"http://"))
                    {
                        urlUpper = url;
                        urlUpper.Replace("http://", "https://");
                        HttpClient httpClientUp = new HttpClient();
                        httpClientUp.Timeout = new TimeSpan(0, 0, TimeoutPeriod);

                        try
                        {
                            await httpClientUp.GetAsync(urlUpper);
                        }
                        catch (HttpRequestException e1)
                        {
                            if (e1.StatusCode != null)
                            {
                                if (e1.StatusCode == HttpStatusCode.RequestTimeout || e1.StatusCode == HttpStatusCode.GatewayTimeout)
                                {
                                    result = CONST_TIMEOUT;
                                }
                                else if ((int)e1.StatusCode >= 400)
                                {
                                    // In this method a status of 400 or above from the https
                                    // attempt leaves the row CONST_HATENA.
                                    result = CONST_HATENA;
                                }
                                else if ((int)e1.StatusCode >= 300)
                                {
                                    result = CONST_REDIRECT;
                                    redirectURL = urlUpper;
                                }
                                else
                                {
                                    result = CONST_REDIRECT;
                                    redirectURL = urlUpper;
                                }
                            }
                            else
                            {
                                result = CONST_HATENA;
                            }
                        }
                        catch (TaskCanceledException)
                        {
                            resultUpper = CONST_TIMEOUT;
                        }
                    }
                }
            }
            catch
            {
                // 何かしらのエラーで失敗。
                result = CONST_HATENA;
            }
            finally
            {
                if (response != null)
                {
                    response = null;
                }
            }

            // Writes the row on the calling pool thread under the writer lock. It then calls
            // MyDelegate through Invoke only when off the UI thread, whereas DoCheck performs the
            // writes themselves inside Invoke.
            rwl.AcquireWriterLock(CONST_TIMEOUT_ASYNC);
            try
            {
                dr[CONST_RESULT_COLUMN_INDEX] = result;
                if (redirectURL != string.Empty)
                {
                    dr[CONST_REDIRECT_URL_COLUMN_INDEX] = redirectURL;
                }
                dr[CONST_UPPER_TITLE_COLUMN_INDEX] = strTitle;
                dr[CONST_UPPER_URL_COLUMN_INDEX] = urlUpper;
                dr[CONST_UPPER_RESULT_COLUMN_INDEX] = resultUpper;

                if (base.InvokeRequired) { this.Invoke(new delProgress(MyDelegate), null); }

            }
            finally
            {
                rwl.ReleaseWriterLock();
            }
            return dr;
        }

        /// <summary>
        /// チェック完了画面処理
        /// </summary>
        private void Completed()
        {
            // Counts and colors from the grid's rows rather than _dt, because the colors belong to
            // grid cells. AllowUserToAddRows is false, so there is no placeholder row and the grid
            // count matches the table's.
            int intErrorNumber = 0;
            int intHatenaNumber = 0;

            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                // Each result colors all cells of its row: CONST_BAD pink, CONST_HATENA light
                // yellow, CONST_REDIRECT light green, CONST_TIMEOUT aqua, CONST_ERROR light
                // salmon. CONST_OK and an empty Result keep the previous style. Only CONST_BAD
                // adds to the broken-link count shown.
                if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    intErrorNumber++;
                    for (var j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Pink;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    intHatenaNumber++;
                    for (var j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightYellow;
                    }
                }
                else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                {
                    for (var j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightGreen;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    for (var j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Aqua;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
                {
                    for (var j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightSalmon;
                    }
                }

                // Set on every row with the running count, so the final text is the one from the
                // last row. With no rows the loop does not run and the label keeps its previous
                // text.
                lblErrorNumber.Text = "チェック完了！ " + dataGridView1.Rows.Count.ToString() + "件中" + intErrorNumber.ToString() + "件がリンク切れ";
            }
            // btnStart stays disabled here. Only btnDuplication_Click enables it again, after
            // reloading the file.
            btnRemove.Enabled = true;
            dataGridView1.Update();
            dataGridView1.Enabled = true;
            btnClose.Enabled = true;
            btnOption.Enabled = true;
            btnDuplication.Enabled = true;
        }

        /// <summary>
        /// ファイルを読み込んでDataTableを作る。
        /// </summary>
        /// <returns>作れなかった場合はfalseを返す</returns>
        private bool ReadURLinFile()
        {
            // Resets the rows, the URL counts and the duplicate total first. A reload from
            // btnDuplication_Click therefore rebuilds them from scratch and drops earlier check
            // results.
            string strBookmark = string.Empty;
            _dt.Clear();
            _dicURL.Clear();
            _duplicationCount = 0;

            // Bookmarksファイルを探す…
            if (Profile.blnBookmarksExist)
            {
                // Profile must be set before this runs. Its path is the profile folder, and the
                // file read is the one named Bookmarks inside it.
                _strBookmarksPath = Profile.path + @"\Bookmarks";
            }
            else
            {
                // Returns before touching the file, so _strBookmarksPath and _strBookmark keep
                // their earlier values.
                return false;
            }

            StreamReader reader = null;

            try
            {
                // StreamReader still honors a byte order mark if the file has one. Writes use the
                // same encoding, which emits none.
                reader = new StreamReader(_strBookmarksPath, _bookmarkEncoding);
                strBookmark = reader.ReadToEnd();
            }
            catch(Exception e)
            {
                // The caller shows its own failure message after this one.
                MessageBox.Show(e.Message, Properties.Resources.GCONST_ERROR);
                return false;
            }
            finally
            {
                // Runs on both paths, so after a read failure _strBookmark becomes the empty
                // string.
                _strBookmark = strBookmark;
                reader?.Close();
            }

            // 文字列を切りだす
            Regex re = new Regex(EVERY_ITEM);
            _mcMain = re.Matches(strBookmark);
            // DataTableを作る。
            DataRow dr = null;

            foreach (Match m in _mcMain)
            {
                // The three item regexes are rebuilt for every match. Only objects whose text also
                // has "type" set to "url" become rows.
                Regex reType = new Regex(URL_TYPE);
                Regex reURL = new Regex(URL_PATH);
                Regex reTitle = new Regex(TITLE);

                if (reType.IsMatch(m.Value))
                {
                    Match maTitle = reTitle.Match(m.Value);
                    Match maURL = reURL.Match(m.Value);
                    dr = _dt.NewRow();
                    // TITLE requires exactly one space after the colon. When it does not match,
                    // the group value is empty and the row gets an empty title.
                    dr[CONST_TITLE_COLUMN_INDEX] = maTitle.Groups["TITLE"].Value;
                    dr[CONST_URL_COLUMN_INDEX] = maURL.Groups["URL"].Value;
                    _dt.Rows.Add(dr);
                }
            }

            // Counts each address across all rows, compared as exact strings. For rows A, A, A, B
            // this gives A 3 and B 1.
            foreach (DataRow dr1 in _dt.Rows)
            {
                if (_dicURL.ContainsKey(dr1[CONST_URL_COLUMN_INDEX].ToString()))
                {
                    _dicURL[dr1[CONST_URL_COLUMN_INDEX].ToString()] += 1;
                }
                else
                {
                    _dicURL.Add(dr1[CONST_URL_COLUMN_INDEX].ToString(), 1);
                }
            }

            foreach (DataRow dr1 in _dt.Rows)
            {
                // Each row shows its address's total count, so all three A rows show "3" and the B
                // row shows "1".
                dr1[CONST_DUPLICATION_COLUMN_NAME] = _dicURL[dr1[CONST_URL_COLUMN_INDEX].ToString()].ToString();
            }

            foreach (string key in _dicURL.Keys)
            {
                // Adds the copies beyond the first, 2 for A and 0 for B, so the label reports 2.
                _duplicationCount += (_dicURL[key] - 1);
            }

            lblErrorNumber.Text = "重複数は" + _duplicationCount.ToString() + "件です";

            return true;
        }

        /// <summary>
        /// DataGridの列をクリック時の挙動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Fixed path under LocalApplicationData. If starting it fails, the catch below opens
            // the clicked value through the shell instead.
            string strPathBrowser = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + CONST_BROWSER;

            // URL列で呼ばれたらブラウザで開く。
            try
            {
                // A RowIndex of -1 is a header click and is ignored. Columns are told apart by
                // DataPropertyName, which equals the table column names.
                if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_URL_COLUMN_NAME)
                {
                    System.Diagnostics.Process.Start(strPathBrowser, dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_REDIRECT_URL_COLUMN_NAME)
                {
                    // RedirectURL and UpURL can hold status names, reason phrases or exception
                    // messages, so only non-empty values starting with "http" are opened.
                    if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty 
                        && dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                    {
                        System.Diagnostics.Process.Start(strPathBrowser, dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());
                    }
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_UPPER_URL_COLUMN_NAME)
                {
                    if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty
                        && dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                    {
                        System.Diagnostics.Process.Start(strPathBrowser, dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());
                    }
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_STAY_COLUMN_NAME)
                {
                    // The grid is read-only, so check boxes do not toggle on their own. This flips
                    // the cell's bool value by hand, and the same applies to the two flag columns
                    // below.
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !((bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_DELETE_COLUMN_NAME)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !((bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_NOT_REPLACE_COLUMN_NAME)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !((bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                }
            }
            catch(Exception)
            {
                // Reached when any step above throws, for instance when the browser executable is
                // missing. UseShellExecute lets the system open the value with its default
                // handler.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString())
                {
                    UseShellExecute = true
                });
            }
            
        }

        /// <summary>
        /// リンク切れ削除ボタン押下時の挙動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Disables the buttons that rewrite the file or start checks. At the end only
            // btnRemove is enabled again, and btnStart stays disabled.
            btnRemove.Enabled = false;
            btnStart.Enabled = false;
            btnDuplication.Enabled = false;

            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                // StayFlag overrides every rule. A row is removed when DeleteFlag is set, when it
                // is CONST_BAD, or when it is CONST_HATENA, CONST_ERROR or CONST_TIMEOUT and the
                // matching option is on. The first true branch wins, and every branch removes the
                // same way.
                if ((bool)dataGridView1.Rows[i].Cells[CONST_DELETE_COLUMN_NAME].Value && (!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value))
                {
                    // Matches any brace-delimited object, with an optional meta_info object, that
                    // contains the escaped address as a whole quoted string. Replace removes every
                    // such object, so all copies of that address go together. Commas and
                    // whitespace around the removed objects are left for the cleanup below.
                    Regex re = new Regex("\\{[^\\{\\}]+(\"meta_info\"[^\\{]+\\{[^\\}]+\\}[^\\{\\}]+)?\"" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_INDEX].Value.ToString()) + "\"[^\\{\\}]*\\}");
                    _strBookmark = re.Replace(_strBookmark, "");
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_BAD
                            && !(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                {
                    Regex re = new Regex("\\{[^\\{\\}]+(\"meta_info\"[^\\{]+\\{[^\\}]+\\}[^\\{\\}]+)?\"" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_INDEX].Value.ToString()) + "\"[^\\{\\}]*\\}");
                    _strBookmark = re.Replace(_strBookmark, "");
                }
                else if (DeleteHatena && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_HATENA
                            && !(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                {
                    Regex re = new Regex("\\{[^\\{\\}]+(\"meta_info\"[^\\{]+\\{[^\\}]+\\}[^\\{\\}]+)?\"" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_INDEX].Value.ToString()) + "\"[^\\{\\}]*\\}");
                    _strBookmark = re.Replace(_strBookmark, "");
                }
                else if (DeleteError && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_ERROR
                                && !(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                {
                    Regex re = new Regex("\\{[^\\{\\}]+(\"meta_info\"[^\\{]+\\{[^\\}]+\\}[^\\{\\}]+)?\"" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_INDEX].Value.ToString()) + "\"[^\\{\\}]*\\}");
                    _strBookmark = re.Replace(_strBookmark, "");
                }
                else if (DeleteTimeout && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_TIMEOUT
                                && !(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                {
                    Regex re = new Regex("\\{[^\\{\\}]+(\"meta_info\"[^\\{]+\\{[^\\}]+\\}[^\\{\\}]+)?\"" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_INDEX].Value.ToString()) + "\"[^\\{\\}]*\\}");
                    _strBookmark = re.Replace(_strBookmark, "");
                }
            }

            //JSONで不正になっているカンマを消す！
            Regex reComma = new Regex("(?<=\\}),[\\s,]+(?=\\{)");
            Regex rLeftSquareBracket = new Regex("(?<=\\[)[\\s,]+"); // '['の後ろが改行とスペースだけだったらそれを消す
            Regex rLeftCurlyBracket = new Regex("(?<=\\{)[\\s,]+"); // '{'の後ろが改行とスペースだけだったらそれを消す
            Regex rRightSquareBracket = new Regex("[\\s,]+(?=\\])"); // ']'の前が改行とスペースだけだったらそれを消す
            Regex rRightCurlyBracket = new Regex("[\\s,]+(?=\\})"); // '}'の前が改行とスペースだけだったらそれを消す

            // The five passes tidy what the removals left. With "{a},\n{b},\n{c}" and b removed,
            // the text is "{a},\n,\n{c}", and the first pass turns it into "{a},{c}". The others
            // drop whitespace and commas directly after "[" or "{" and directly before "]" or "}".
            // They run over the whole text, so indentation next to every bracket in the file is
            // removed too.
            _strBookmark = reComma.Replace(_strBookmark, ",");
            _strBookmark = rLeftSquareBracket.Replace(_strBookmark, "");
            _strBookmark = rLeftCurlyBracket.Replace(_strBookmark, "");
            _strBookmark = rRightSquareBracket.Replace(_strBookmark, "");
            _strBookmark = rRightCurlyBracket.Replace(_strBookmark, "");

            //リダイレクトURL 置き換え処理
            if (ReplaceRedirect)
            {
                // Replacement runs after the deletions, on the remaining text. Every occurrence of
                // the address as a whole quoted value is replaced with the RedirectURL cell, whose
                // "$" is doubled so that it is written as it is.
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    // ResultがRのこと、チェックが外れていることを確認して置き換え
                    if (ReplaceRedirect
                        && !(bool)dataGridView1.Rows[i].Cells[CONST_NOT_REPLACE_COLUMN_NAME].Value 
                        && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_REDIRECT)
                    {
                        // Matches the old address only as a complete quoted value, so a longer
                        // address that begins with the same text is left alone. Rows already
                        // removed above find no match.
                        Regex re = new Regex("\"" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + "\"");
                        _strBookmark = re.Replace(_strBookmark, "\"" + dataGridView1.Rows[i].Cells[CONST_REDIRECT_URL_COLUMN_INDEX].Value.ToString().Replace("$", "$$") + "\"");
                    }
                }
            }

            // ファイルに書き出し！
            StreamWriter writer = null;
            try
            {
                // append is false, so the whole Bookmarks file is replaced by the edited text.
                writer = new StreamWriter(_strBookmarksPath, false, _bookmarkEncoding);
                writer.Write(_strBookmark);
                writer.Flush();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.GCONST_ERROR);
            }
            finally
            {
                writer?.Close();
            }

            // The grid is not reloaded, so removed entries stay visible until the file is read
            // again, as btnDuplication_Click does.
            MessageBox.Show(CONST_COMPLETED_DELETE, Properties.Resources.GCONST_INFORMATION);
            btnRemove.Enabled = true;
        }

        /// <summary>
        /// オプションのタイムアウト時間
        /// </summary>
        public int TimeoutPeriod { get; set; }
        /// <summary>
        /// オプションのリンク切れの時上の階層をチェック
        /// </summary>
        public bool CheckUpDirectory { get; set; }
        /// <summary>
        /// オプションの削除時に△を削除するか
        /// </summary>
        public bool DeleteHatena { get; set; }
        /// <summary>
        /// オプションの削除時にエラーを削除するか
        /// </summary>
        public bool DeleteError { get; set; }
        /// <summary>
        /// オプションの削除時にタイムアウトを削除するか
        /// </summary>
        public bool DeleteTimeout { get; set; }
        /// <summary>
        /// オプションのリダイレクトURLで置き換えるかどうか
        /// </summary>
        public bool ReplaceRedirect { get; set; }

        /// <summary>
        /// オプションのボタン押下時の挙動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOption_Click(object sender, EventArgs e)
        {
            using frmOption fo = new frmOption();

            // Modal, with this form as owner. The option properties are read when a check or
            // removal runs, not stored at start. The using declaration disposes the dialog when
            // this method returns.
            fo.ShowDialog(this);
        }

        /// <summary>
        /// ソートしたときの色を揃える処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_Sorted(object sender, EventArgs e)
        {
            // Applies Completed's color rules again after every sort, so colors follow each row's
            // Result in the new order. Labels and buttons are left alone.
            int intErrorNumber = 0;
            int intHatenaNumber = 0;

            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    intErrorNumber++;
                    for (var j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Pink;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    intHatenaNumber++;
                    for (var j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightYellow;
                    }
                }
                else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                {
                    for (var j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightGreen;
                    }
                }
                else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    for (var j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Aqua;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
                {
                    for (var j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightSalmon;
                    }
                }
            }
        }

        /// <summary>
        /// Form閉じ時の挙動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void frmVivaldi_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clears the rows and disposes the shared handler. Tasks still running then fail their
            // requests or their Invoke, and those failures end in DoCheck's catch blocks.
            _dt.Clear();
            handler.Dispose();
        }

        /// <summary>
        /// プログレスバーと件数の更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInform_Click(object sender, EventArgs e)
        {
            // A row counts as remaining while its Result is empty, which includes DBNull. With 10
            // rows and 3 empty, the bar shows 7 of 10 and the label reads 10件中残り3件.
            int intRemainNumber = 0;
            for (var i = 0; i < _dt.Rows.Count; i++)
            {
                if (_dt.Rows[i]["Result"].ToString() == string.Empty)
                {
                    intRemainNumber++;
                }
            }
            prgBar.Value = prgBar.Maximum - intRemainNumber;
            lblErrorNumber.Text = _dt.Rows.Count.ToString() + "件中残り" + intRemainNumber.ToString() + "件";

            // Runs Completed when the last result arrives. After a cancel it runs on every later
            // report as well, so colors and counts refresh as late results come in.
            if(intRemainNumber == 0 || _canceled)
            {
                Completed();
            }
            dataGridView1.Update();

        }

        /// <summary>
        /// 重複の解消のボタン押下時の挙動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDuplication_Click(object sender, EventArgs e)
        {
            // Disables the buttons that write the file or start checks. The end of this method
            // enables Duplication and Start again, and Remove stays disabled until a new check
            // completes.
            btnDuplication.Enabled = false;
            btnRemove.Enabled = false;
            btnStart.Enabled = false;
            //項目の削除
            foreach (var i in _dicURL.Keys)
            {
                // Only addresses counted more than once are touched. Replace with a count removes
                // the first count-1 matching objects in file order, so for an address counted 3
                // times the first two go and the last one stays.
                if (_dicURL[i] > 1)
                {
                    // Same object pattern as btnRemove_Click, so any object holding the address as
                    // a whole quoted value is matched.
                    Regex re = new Regex("\\{[^\\{\\}]+(\"meta_info\"[^\\{]+\\{[^\\}]+\\}[^\\{\\}]+)?\"" + Regex.Escape(i) + "\"[^\\{\\}]*\\}");
                    _strBookmark = re.Replace(_strBookmark, "", _dicURL[i] - 1);
                }
            }

            //JSONで不正になっているカンマを消す！
            Regex reComma = new Regex("(?<=\\}),[\\s,]+(?=\\{)");
            Regex rLeftSquareBracket = new Regex("(?<=\\[)[\\s,]+"); // '['の後ろが改行とスペースだけだったらそれを消す
            Regex rLeftCurlyBracket = new Regex("(?<=\\{)[\\s,]+"); // '{'の後ろが改行とスペースだけだったらそれを消す
            Regex rRightSquareBracket = new Regex("[\\s,]+(?=\\])"); // ']'の前が改行とスペースだけだったらそれを消す
            Regex rRightCurlyBracket = new Regex("[\\s,]+(?=\\})"); // '}'の前が改行とスペースだけだったらそれを消す

            // Same cleanup as in btnRemove_Click. It works on _strBookmark, which already includes
            // any removals made since the last reload.
            _strBookmark = reComma.Replace(_strBookmark, ",");
            _strBookmark = rLeftSquareBracket.Replace(_strBookmark, "");
            _strBookmark = rLeftCurlyBracket.Replace(_strBookmark, "");
            _strBookmark = rRightSquareBracket.Replace(_strBookmark, "");
            _strBookmark = rRightCurlyBracket.Replace(_strBookmark, "");

            // ファイルに書き出し！
            StreamWriter writer = null;
            try
            {
                // append is false, so the edited text replaces the whole file.
                writer = new StreamWriter(_strBookmarksPath, false, _bookmarkEncoding);
                writer.Write(_strBookmark);
                writer.Flush();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.GCONST_ERROR);
            }
            finally
            {
                writer?.Close();
            }

            MessageBox.Show(CONST_CLEAR_DUPLICATION, Properties.Resources.GCONST_INFORMATION);

            // Reloads the rewritten file so that _dicURL, the Duplication column and the label
            // match the new contents. Check results are dropped along with the old rows.
            if (ReadURLinFile())
            {
                dataGridView1.DataSource = _dt;
                dataGridView1.Update();
            }
            else
            {
                MessageBox.Show("お気に入りのファイルの読み込みに失敗しました。", "エラー",
                                  MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            btnDuplication.Enabled = true;
            btnStart.Enabled = true;
        }

        /// <summary>
        /// キャンセルボタン押下時の挙動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnCancel_Click(object sender, EventArgs e)
        {
            // Tasks that have not yet read their URL see the flag and return without writing.
            // Requests already in flight are not stopped and still report.
            _canceled = true;
            // Waits 1000 ms without blocking the UI thread, so results arriving in that time are
            // written first. Completed then colors the rows and enables the controls again; rows
            // still empty stay uncolored.
            await Task.Delay(1000);
            Completed();
        }
    }
}
