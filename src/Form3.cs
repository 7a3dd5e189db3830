/*
 * Loads the bookmark JSON text from the profile folder, picks each url entry out by regular
 * expression into _dt, which the grid shows, and counts how often each URL occurs. The start
 * button queues one pool task per row; each sends a GET, turns the outcome into a one-character
 * mark, may probe a parent path, and then writes the row and refreshes progress on the UI thread,
 * where Completed runs once no row's Result is empty or the run is cancelled. Removing links and
 * resolving duplicates both edit the raw text held in _strBookmark by regex, tidy the commas and
 * overwrite the file. Profile must be set before the form loads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Drawing;
using System.Net.Http;
using System.Net;
using FavoriteLinkChecker.Properties;
using System.Threading;
using System.Security.Authentication;

namespace FavoriteLinkChecker
{
    /// <summary>
    /// Chrome用ブックマークメンテナーです。
    /// </summary>
    public partial class Form3 : Form
    {
        #region 定数定義
        /// <summary>
        /// リンク結果定数
        /// </summary>
        const string CONST_OK = "○";
        /// <summary>
        /// With CONST_OK above, these are the marks written to the Result and UpResult columns: ○
        /// for success at the same URL, × for 404, △ when no answer could be judged, R for a
        /// redirect or a move to https, T for a timeout (408, 504 or the client's own timeout), E
        /// for any other status of 400 or more. Completed, the sort handler and btnRemove_Click
        /// compare cell text against these, so changing one changes colouring and deletion too; an
        /// empty Result means the row is still unchecked.
        /// </summary>
        const string CONST_BAD = "×";
        const string CONST_HATENA = "△";
        const string CONST_REDIRECT = "R";
        const string CONST_TIMEOUT = "T";
        const string CONST_ERROR = "E";

        /// <summary>
        /// タイムアウト秒数
        /// </summary>
        private const int CONST_TIMEOUT_PERIOD = 40;

        /// <summary>
        /// ブラウザの場所
        /// </summary>
        private const string CONST_BROWSER = @"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe";
        #endregion

        #region メンバー変数定義
        /// <summary>
        /// URL検索結果
        /// </summary>
        MatchCollection _mcMain;

        /// <summary>
        /// プロフィール
        /// </summary>
        public ProfileInfo Profile { get; set; } = null;

        /// <summary>
        /// ブックマークのエンコーディング
        /// </summary>
        Encoding _bookmarkEncoding = new UTF8Encoding();

        #region 正規表現
        /// <summary>
        /// type:urlのmatch
        /// </summary>
        string EVERY_ITEM = "\\{[^\\{\\}]+?(\"meta_info\"[^\\{]+\\{[^\\}]+\\}[^\\{\\}]+)?\"name\"[^\"]+\"[^\"]*\"[^\\{\\}]*\"url\"[^\"]+\"https?://[^\"]*\"[^\\{\\}]*\\}";
        /// <summary>
        /// The item pattern above takes one brace-delimited object with no nested braces other than
        /// an optional meta_info object, holding a "name" string followed later by a "url" that
        /// begins with http or https; this pattern then keeps only objects whose type is url. The
        /// optional \s? allows one space after the colon.
        /// </summary>
        string URL_TYPE = "\"type\":\\s?\"url\"";
        string URL_PATH = "\"url\":\\s?\"(?<URL>https?://[^\"]+)";
        /// <summary>
        /// titleのmatch
        /// </summary>
        string TITLE = "\"name\": \"(?<TITLE>[^\"]*)\"";
        /// <summary>
        /// title取得
        /// </summary>
        string REGEX_GET_TITLE = @"[<]title[>](?<t>[^<]*)[<]/title[>]";

        #endregion

        #region ブックマーク読込時の変数定義
        /// <summary>
        /// ブックマークファイルの内容
        /// </summary>
        string _strBookmark = "";

        /// <summary>
        /// ブックマークファイルのパス
        /// </summary>
        string _strBookmarksPath = "";
        #endregion

        #region ListView用ヘッダー定数
        // 列順：[重複][残す][削除][置き換えない][結果(404/400/200/R(Redirect))][タイトル][URL][Redirect URL][上の階層の結果][上の階層のTitle][上の階層のURL]
        readonly string CONST_DUPLICATION_COLUMN_NAME = "Duplication";
        /// <summary>
        /// These names must equal the DataPropertyName of the designer's grid columns so that the
        /// bound columns pick up _dt's data; the click handler and the colouring code look cells up
        /// by them.
        /// </summary>
        readonly string CONST_STAY_COLUMN_NAME = "StayFlag";
        readonly string CONST_DELETE_COLUMN_NAME = "DeleteFlag";
        readonly string CONST_NOT_REPLACE_COLUMN_NAME = "NotReplaceFlag";
        readonly string CONST_RESULT_COLUMN_NAME = "Result";
        readonly string CONST_TITLE_COLUMN_NAME = "MyTitle";
        readonly string CONST_URL_COLUMN_NAME = "URL";
        readonly string CONST_REDIRECT_URL_COLUMN_NAME = "RedirectURL";
        readonly string CONST_UPPER_RESULT_COLUMN_NAME = "UpResult";
        readonly string CONST_UPPER_TITLE_COLUMN_NAME = "UpTitle";
        readonly string CONST_UPPER_URL_COLUMN_NAME = "UpURL";

        /// <summary>
        /// Shown after btnRemove_Click and btnDuplication_Click have tried to write the file.
        /// </summary>
        private const string CONST_COMPLETED_DELETE = "削除が終了しました。";
        private const string CONST_CLEAR_DUPLICATION = "データの重複を解消しました。";

        /// <summary>
        /// DataTableの列インデックス
        /// </summary>
        private const int CONST_BASE_COLUMN_INDEX = 4;
        /// <summary>
        /// Starting value of _duplicationCount; ReadURLinFile also uses this value 0 as the column
        /// index of Duplication when writing each row's count.
        /// </summary>
        private const int CONST_DUPLICATION_COUNT = 0;
        private const int CONST_STAY_FLAG = 1;
        private const int CONST_DELETE_FLAG = 2;
        private const int CONST_NOT_REPLACE_FLAG = 3;
        /// <summary>
        /// Indexes follow the order in which Form3_Load adds columns to _dt, which is also the
        /// designer's column order, so the same index works on a DataRow and on a grid row's Cells,
        /// as btnRemove_Click does with the redirect index.
        /// </summary>
        private const int CONST_RESULT_COLUMN_INDEX = 4;        // result
        private const int CONST_TITLE_COLUMN_INDEX = 5;         // title
        private const int CONST_URL_COLUMN_INDEX = 6;           // url
        private const int CONST_REDIRECT_URL_COLUMN_INDEX = 7;  // redirect-url
        private const int CONST_UPPER_RESULT_COLUMN_INDEX = 8;  // up-result
        private const int CONST_UPPER_TITLE_COLUMN_INDEX = 9;   // up-title
        private const int CONST_UPPER_URL_COLUMN_INDEX = 10;    // up-url
        #endregion

        #region 変数定義
        /// <summary>
        /// 重複数
        /// </summary>
        int _duplicationCount = CONST_DUPLICATION_COUNT;

        /// <summary>
        /// timeout 時間
        /// </summary>
        const int CONST_TIMEOUT_ASYNC = 500;
        #endregion

        #region 設定項目
        /// <summary>
        /// Seconds given to every HttpClient.Timeout in DoCheck; Form3_Load sets it to
        /// CONST_TIMEOUT_PERIOD.
        /// </summary>
        public int TimeoutPeriod { get; set; }
        /// <summary>
        /// CheckUpDirectory makes DoCheck probe a parent path of a failing URL; DeleteHatena,
        /// DeleteError and DeleteTimeout let btnRemove_Click delete △, E and T rows;
        /// ReplaceRedirect makes it rewrite R rows to their redirect address. No code in this file
        /// assigns these flags, so they stay false unless set from outside.
        /// </summary>
        public bool CheckUpDirectory { get; set; }
        public bool DeleteHatena { get; set; }
        public bool DeleteError { get; set; }
        public bool DeleteTimeout { get; set; }
        public bool ReplaceRedirect { get; set; }
        #endregion

        /// <summary>
        /// DataTable定義
        /// </summary>
        DataTable _dt = new DataTable();

        /// <summary>
        /// URLの辞書
        /// </summary>
        Dictionary<string, int> _dicURL = new Dictionary<string, int>();

        /// <summary>
        /// ReaderWriterLock
        /// </summary>
        ReaderWriterLock rwl = new ReaderWriterLock();

        /// <summary>
        /// キャンセルフラグ
        /// </summary>
        private bool _canceled = false;

        /// <summary>
        /// HTTPクライアントのhandler
        /// </summary>
        HttpClientHandler handler = new HttpClientHandler();
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Form3()
        {
            // Only builds the controls; columns, the TLS setting and the file read happen in
            // Form3_Load, which dereferences Profile, so Profile has to be assigned between
            // construction and showing the form.
            InitializeComponent();
        }

        /// <summary>
        /// Form Loadイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form3_Load(object sender, EventArgs e)
        {
            // Set here, before any check can start, so each request gets a 40 second timeout.
            TimeoutPeriod = CONST_TIMEOUT_PERIOD;

            #region DataTable設定
            // Columns are added once per form; ReadURLinFile later clears only rows, so this
            // schema stays for every reload.
            DataColumn Duplication = new DataColumn
            {
                ColumnName = CONST_DUPLICATION_COLUMN_NAME,
                DataType = typeof(string),
                Caption = "重複"
            };
            // The three flag columns default to false so that every new row holds a bool;
            // btnRemove_Click and the click handler cast these cells straight to bool, which a
            // DBNull would fail.
            DataColumn StayFlag = new DataColumn
            {
                ColumnName = CONST_STAY_COLUMN_NAME,
                DataType = typeof(bool),
                Caption = "残す",
                DefaultValue = false
            };
            DataColumn DeleteFlag = new DataColumn
            {
                ColumnName = CONST_DELETE_COLUMN_NAME,
                DataType = typeof(bool),
                Caption = "削除",
                DefaultValue = false
            };
            DataColumn NotReplaceFlag = new DataColumn
            {
                ColumnName = CONST_NOT_REPLACE_COLUMN_NAME,
                DataType = typeof(bool),
                Caption = "置き換えない",
                DefaultValue = false
            };
            DataColumn Result = new DataColumn
            {
                ColumnName = CONST_RESULT_COLUMN_NAME,
                DataType = typeof(string),
                Caption = "結果"
            };
            DataColumn MyTitle = new DataColumn
            {
                ColumnName = CONST_TITLE_COLUMN_NAME,
                DataType = typeof(string),
                Caption = "タイトル"
            };
            DataColumn URL = new DataColumn
            {
                ColumnName = CONST_URL_COLUMN_NAME,
                DataType = typeof(string),
                Caption = "URL"
            };
            DataColumn RedirectURL = new DataColumn
            {
                ColumnName = CONST_REDIRECT_URL_COLUMN_NAME,
                DataType = typeof(string),
                Caption = "リダイレクトURL"
            };
            DataColumn UpResult = new DataColumn
            {
                ColumnName = CONST_UPPER_RESULT_COLUMN_NAME,
                DataType = typeof(string),
                Caption = "上の階層の結果"
            };
            DataColumn UpTitle = new DataColumn
            {
                ColumnName = CONST_UPPER_TITLE_COLUMN_NAME,
                DataType = typeof(string),
                Caption = "上の階層のタイトル"
            };
            DataColumn UpURL = new DataColumn
            {
                ColumnName = CONST_UPPER_URL_COLUMN_NAME,
                DataType = typeof(string),
                Caption = "上の階層のURL"
            };

            // The order of these Add calls defines the CONST_*_INDEX values used throughout.
            _dt.Columns.Add(Duplication);
            _dt.Columns.Add(StayFlag);
            _dt.Columns.Add(DeleteFlag);
            _dt.Columns.Add(NotReplaceFlag);
            _dt.Columns.Add(Result);
            _dt.Columns.Add(MyTitle);
            _dt.Columns.Add(URL);
            _dt.Columns.Add(RedirectURL);
            _dt.Columns.Add(UpResult);
            _dt.Columns.Add(UpTitle);
            _dt.Columns.Add(UpURL);
            #endregion

            // HTTP設定
            handler.SslProtocols = SslProtocols.Tls12 | SslProtocols.Tls13;

            // The TLS protocols are set before the first request because HttpClientHandler refuses
            // property changes once it has sent one. On a failed read the grid is left unbound and
            // the start button disabled, so no check can run on an empty or partial table.
            if (ReadURLinFile())
            {
                dataGridView1.DataSource = _dt;
            }
            else
            {
                MessageBox.Show(@"お気に入りのファイルの読み込みに失敗しました。", @"エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnStart.Enabled = false;
            }

        }

        /// <summary>
        /// リンクチェック開始ボタンClickイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStart_Click(object sender, EventArgs e)
        {
            // Everything that could change _dt or the bookmark text is locked during the run;
            // Completed enables them again, except btnStart, which stays off after a run.
            btnStart.Enabled = false;
            btnClose.Enabled = false;
            btnRemove.Enabled = false;
            btnOption.Enabled = false;
            dataGridView1.Enabled = false;
            btnDuplication.Enabled = false;

            // Cleared so that a new run after a cancel checks every row; DoCheck reads it under
            // the reader lock.
            _canceled = false;

            // The bar counts finished rows; btnInform_Click sets its value to Maximum minus the
            // rows whose Result is still empty.
            prgBar.Maximum = _dt.Rows.Count;

            // DoWork only queues the tasks and returns at once; results come back later through
            // DoCheck's Invoke.
            DoWork();
            // With no rows no check reports back, so the run ends here.
            if (_dt.Rows.Count == 0)
            {
                Completed();
            }
        }

        /// <summary>
        /// Closeボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, which disposes the shared handler and clears _dt.
            Close();
        }

        /// <summary>
        /// 進捗表示デリゲードです
        /// </summary>
        private void MyDelegate()
        {
            // Runs btnInform_Click directly; DoCheck calls this on the UI thread while still
            // holding the writer lock, so progress and completion are computed while no other row
            // is being written.
            btnInform_Click(this, new EventArgs());
        }

        /// <summary>
        /// Parameterless delegate type that Control.Invoke needs for the lambda in DoCheck.
        /// </summary>
        delegate void delProgress();

        /// <summary>
        /// リンクチェック処理スレッドを起こします
        /// </summary>
        private DataTable DoWork()
        {
            // Queues one check per row without awaiting, so all rows are fetched concurrently on
            // the thread pool; the returned tasks are not kept, and the return value is the same
            // _dt.
            for (int i = 0; i < _dt.Rows.Count; i++)
            {
                AsyncTCP(_dt.Rows[i]);
            }
            return _dt;
        }

        /// <summary>
        /// 非同期リンクチェック処理
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private Task<DataRow> AsyncTCP(DataRow dr)
        {
            // Task.Run unwraps the async DoCheck, so the returned task finishes when the check and
            // its UI write are done, not at the first await.
            return Task.Run(() =>
            {
                return DoCheck(dr);
            });
        }

        /// <summary>
        /// チェック処理
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private async Task<DataRow> DoCheck(DataRow obj)
        {
            // レスポンス本文を受け取るための変数
            string str = string.Empty;

            // 接続するURL
            string url = string.Empty;

            // The reader lock, with a 500 millisecond limit, keeps this read apart from the writer
            // in the Invoke callback. A cancelled run returns the row untouched, so its Result
            // stays empty.
            rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
            try
            {
                if (_canceled) return obj;
                url = obj[CONST_URL_COLUMN_INDEX].ToString();
            }
            finally
            {
                rwl.ReleaseReaderLock();
            }

            // 上の階層のURLを受け取るための変数
            string url2 = string.Empty;

            // 接続結果を受け取るための変数
            string result = string.Empty;

            // 上の階層の接続結果を受け取るための変数
            string upResult = string.Empty;

            // リダイレクト先のURLを受け取るための変数
            string redirectURL = string.Empty;

            // タイトルを受け取るための変数
            string strTitle = string.Empty;

            // Used for any parent page that answers with success at its own address; it takes the
            // text between <title> and the next '<', ignoring case, so a title tag carrying
            // attributes does not match.
            Regex rTitle3 = new Regex(REGEX_GET_TITLE, RegexOptions.IgnoreCase);

            // disposeHandler false keeps the shared handler alive when this client is disposed;
            // the handler is disposed only in Form3_FormClosed. When TimeoutPeriod runs out,
            // GetAsync ends with TaskCanceledException, which becomes T.
            using (HttpClient client = new HttpClient(handler, false))
            {
                client.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);
                HttpResponseMessage res = null;

                try
                {
                    //GetAsyncを実行することで
                    //HttpResponseMessageクラスのオブジェクトが戻り値として返却されます。
                    res = await client.GetAsync(url);

                    if (res != null)
                    {
                        // Status classification, in this order: 408 or 504 gives T, 404 gives ×,
                        // any other status of 400 or more gives E, 300 to 399 gives R, and a lower
                        // status gives ○ only when the final request URI still equals the
                        // bookmark.
                        if (res.StatusCode == HttpStatusCode.RequestTimeout || res.StatusCode == HttpStatusCode.GatewayTimeout)
                        {
                            result = CONST_TIMEOUT;
                        }
                        else if (res.StatusCode >= HttpStatusCode.BadRequest)
                        {
                            if (res.StatusCode == HttpStatusCode.NotFound)
                            {
                                result = CONST_BAD;
                            }
                            else
                            {
                                result = CONST_ERROR;
                            }
                            // For failures the RedirectURL column carries the reason phrase, such
                            // as Not Found, instead of an address; the click handler opens that
                            // column only when its text starts with http.
                            redirectURL = res.ReasonPhrase;

                            if (CheckUpDirectory)
                            {
                                Regex _regex = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                                Match _match = _regex.Match(url);

                                string strNextPath = string.Empty;

                                if (_match.Success)
                                {
                                    url2 = _match.Groups["host"].ToString();
                                    strNextPath = _match.Groups["path"].ToString();
                                    int idx = strNextPath.LastIndexOf("/");
                                    if (idx >= 0)
                                    {
                                        strNextPath = strNextPath.Substring(0, idx);
                                        int idx2 = strNextPath.LastIndexOf("/");
                                        if (idx2 >= 0)
                                        {
                                            strNextPath = strNextPath.Substring(0, idx2);
                                        }
                                    }
                                }
                                url2 = url2 + strNextPath;

                                // When there is no shorter path to try, the parent gets the
                                // bookmark's own mark and no second request is sent.
                                if (url2 == url)
                                {
                                    upResult = result;
                                }
                                else
                                {
                                    // A second client on the same handler, with the same timeout,
                                    // probes the parent address.
                                    using (HttpClient subClient = new HttpClient(handler, false))
                                    {
                                        subClient.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);
                                        HttpResponseMessage subRes = null;

                                        try
                                        {
                                            subRes = await subClient.GetAsync(url2);
                                            if (subRes != null)
                                            {
                                                if (subRes.StatusCode == HttpStatusCode.RequestTimeout || subRes.StatusCode == HttpStatusCode.GatewayTimeout)
                                                {
                                                    upResult = CONST_TIMEOUT;
                                                }
                                                else if (subRes.StatusCode >= HttpStatusCode.BadRequest)
                                                {
                                                    if (subRes.StatusCode == HttpStatusCode.NotFound)
                                                    {
                                                        upResult = CONST_BAD;
                                                    }
                                                    else
                                                    {
                                                        upResult = CONST_ERROR;
                                                    }
                                                }
                                                else if (subRes.StatusCode >= HttpStatusCode.MultipleChoices)
                                                {
                                                    // This replaces the reason phrase stored in
                                                    // redirectURL above with the parent's request URI.
                                                    redirectURL = subRes.RequestMessage.RequestUri.AbsoluteUri;
                                                    upResult = CONST_REDIRECT;
                                                }
                                                else if (subRes.RequestMessage.RequestUri.AbsoluteUri == new Uri(url2).AbsoluteUri)
                                                {
                                                    upResult = CONST_OK;
                                                    str = await subRes.Content.ReadAsStringAsync();
                                                    Match m3 = rTitle3.Match(str);
                                                    if (m3.Success)
                                                    {
                                                        strTitle = m3.Groups["t"].Value;
                                                    }
                                                    else
                                                    {
                                                        strTitle = @"タイトルを取得できませんでした。";
                                                    }
                                                }
                                                else
                                                {
                                                    // Success at a different final address means the
                                                    // parent redirected.
                                                    upResult = CONST_REDIRECT;
                                                }
                                            }
                                            else
                                            {
                                                // GetAsync returning no response object is treated
                                                // as unknown.
                                                upResult = CONST_HATENA; // null
                                            }
                                        }
                                        catch (TaskCanceledException)
                                        {
                                            // The sub-client's timeout surfaces here.
                                            upResult = CONST_TIMEOUT;
                                        }
                                        catch (HttpRequestException ex)
                                        {
                                            if (ex.StatusCode == null)
                                            {
                                                // No response arrived, so the parent cannot be judged.
                                                upResult = CONST_HATENA;
                                            }
                                            else if (ex.StatusCode == HttpStatusCode.RequestTimeout || ex.StatusCode == HttpStatusCode.GatewayTimeout)
                                            {
                                                upResult = CONST_TIMEOUT;
                                            }
                                            else if (ex.StatusCode.Value >= HttpStatusCode.BadRequest)
                                            {
                                                if (ex.StatusCode.Value == HttpStatusCode.NotFound)
                                                {
                                                    upResult = CONST_BAD;
                                                }
                                                else
                                                {
                                                    upResult = CONST_ERROR;
                                                }
                                            }
                                            else if (ex.StatusCode.Value >= HttpStatusCode.MultipleChoices)
                                            {
                                                upResult = CONST_REDIRECT;
                                            }
                                            else
                                            {
                                                upResult = CONST_OK;
                                            }
                                        }
                                        catch
                                        {
                                            upResult = CONST_HATENA;
                                        }
                                        finally
                                        {
                                            // Makes sure the parent column is never left empty
                                            // once a probe was sent.
                                            if (upResult == "")
                                            {
                                                upResult = CONST_HATENA;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (res.StatusCode >= HttpStatusCode.MultipleChoices)
                        {
                            // A 3xx reaching this point was returned as the response rather than
                            // followed, so the request URI is recorded as the redirect address.
                            result = CONST_REDIRECT;
                            redirectURL = res.RequestMessage.RequestUri.AbsoluteUri;
                        }
                        else if (res.RequestMessage.RequestUri.AbsoluteUri == url)
                        {
                            result = CONST_OK;
                        }
                        else
                        {
                            // Success at another address means redirects were followed; the final
                            // address goes to RedirectURL so that btnRemove_Click can replace the
                            // bookmark with it.
                            result = CONST_REDIRECT;
                            redirectURL = res.RequestMessage.RequestUri.AbsoluteUri;
                        }
                    }
                    else
                    {
                        // No response object counts as unknown.
                        result = CONST_HATENA;      // ?
                    }
                }
                catch (TaskCanceledException)
                {
                    // HttpClient's timeout ends GetAsync with TaskCanceledException, so the mark
                    // is T.
                    result = CONST_TIMEOUT;
                }
                catch (HttpRequestException ex)
                {
                    // Starts as × and puts the exception message into UpResult; the branches below
                    // refine the mark when a status code is known.
                    result = CONST_BAD;
                    upResult = ex.Message;

                    // StatusCode is set when the failure came with an HTTP status; classification
                    // then follows the same order as for a normal response.
                    if (ex.StatusCode != null)
                    {
                        if (ex.StatusCode >= HttpStatusCode.BadRequest)
                        {
                            if (ex.StatusCode == HttpStatusCode.NotFound)
                            {
                                result = CONST_BAD;
                            }
                            else
                            {
                                result = CONST_ERROR;
                            }
                            // Here the exception message, not a reason phrase, goes into
                            // RedirectURL.
                            redirectURL = ex.Message;

                            // Same parent probe as in the response branch, except that a slash is
                            // appended after the cuts.
                            if (CheckUpDirectory)
                            {
                                Regex _regex = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                                Match _match = _regex.Match(url);

                                string strNextPath = string.Empty;

                                if (_match.Success)
                                {
                                    url2 = _match.Groups["host"].ToString();
                                    strNextPath = _match.Groups["path"].ToString();
                                    int idx = strNextPath.LastIndexOf("/");
                                    if (idx >= 0)
                                    {
                                        strNextPath = strNextPath.Substring(0, idx);
                                        int idx2 = strNextPath.LastIndexOf("/");
                                        if (idx2 >= 0)
                                        {
                                            strNextPath = strNextPath.Substring(0, idx2);
                                        }
                                        strNextPath += "/";
                                    }
                                }
                                url2 = url2 + strNextPath;

                                // No shorter path means the bookmark's own mark is reused as the
                                // parent's.
                                if (url2 == url)
                                {
                                    upResult = result;
                                }
                                else
                                {
                                    HttpResponseMessage subRes = null;

                                    using (HttpClient subClient = new HttpClient(handler, false))
                                    {
                                        subClient.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);

                                        try
                                        {
                                            subRes = await subClient.GetAsync(url2);
                                            if (subRes != null)
                                            {
                                                if (subRes.StatusCode == HttpStatusCode.RequestTimeout || subRes.StatusCode == HttpStatusCode.GatewayTimeout)
                                                {
                                                    upResult = CONST_TIMEOUT;
                                                }
                                                else if (subRes.StatusCode >= HttpStatusCode.BadRequest)
                                                {
                                                    if (subRes.StatusCode == HttpStatusCode.NotFound)
                                                    {
                                                        upResult = CONST_BAD;
                                                    }
                                                    else
                                                    {
                                                        upResult = CONST_ERROR;
                                                    }
                                                }
                                                else if (subRes.StatusCode >= HttpStatusCode.MultipleChoices)
                                                {
                                                    upResult = CONST_REDIRECT;
                                                }
                                                else if (subRes.RequestMessage.RequestUri.AbsoluteUri == new Uri(url2).AbsoluteUri)
                                                {
                                                    upResult = CONST_OK;
                                                    str = await subRes.Content.ReadAsStringAsync();
                                                    Match m3 = rTitle3.Match(str);
                                                    if (m3.Success)
                                                    {
                                                        strTitle = m3.Groups["t"].Value;
                                                    }
                                                    else
                                                    {
                                                        strTitle = @"タイトルを取得できませんでした。";
                                                    }
                                                    // The body is dropped once the title is taken.
                                                    str = string.Empty;
                                                }
                                                else
                                                {
                                                    upResult = CONST_REDIRECT;
                                                }
                                            }
                                            else
                                            {
                                                upResult = CONST_HATENA;
                                            }
                                        }
                                        catch (HttpRequestException subEx)
                                        {
                                            // Failures of the parent request are classified by
                                            // their status in the same order as a response.
                                            if (subEx.StatusCode == HttpStatusCode.RequestTimeout || subEx.StatusCode == HttpStatusCode.GatewayTimeout)
                                            {
                                                upResult = CONST_TIMEOUT;
                                            }
                                            else if (subEx.StatusCode.Value >= HttpStatusCode.BadRequest)
                                            {
                                                if (subEx.StatusCode.Value == HttpStatusCode.NotFound)
                                                {
                                                    upResult = CONST_BAD;
                                                }
                                                else
                                                {
                                                    upResult = CONST_ERROR;
                                                }
                                            }
                                            else if (subEx.StatusCode.Value >= HttpStatusCode.MultipleChoices)
                                            {
                                                upResult = CONST_REDIRECT;
                                            }
                                            else
                                            {
                                                upResult = CONST_OK;
                                            }
                                        }
                                        catch (TaskCanceledException)
                                        {
                                            upResult = CONST_TIMEOUT;
                                        }
                                        catch
                                        {
                                            upResult = CONST_HATENA;
                                        }
                                    }
                                }
                            }
                        }
                        else if (ex.StatusCode >= HttpStatusCode.MultipleChoices)
                        {
                            // A 3xx status here leaves the status name, not an address, in
                            // RedirectURL, so the click handler will not open it.
                            redirectURL = ex.StatusCode.ToString();
                            result = CONST_REDIRECT;
                        }
                        else
                        {
                            // A known status below 300 counts as ○.
                            result = CONST_OK;
                        }
                    }
                    else
                    {
                        // No status means no HTTP answer at all, such as a connection or name
                        // failure; the mark is △ and the message goes to RedirectURL.
                        result = CONST_HATENA;      // ?
                        redirectURL = ex.Message;

                        if (url.StartsWith("http://"))
                        {
                            url2 = url;
                            url2 = url2.Replace("http://", "https://");

                            using (HttpClient subClient = new HttpClient(handler, false))
                            {
                                subClient.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);

                                try
                                {
                                    // An https answer of success means the bookmark moved there; any
                                    // other status is read in the catch below as for the bookmark.
                                    using (HttpResponseMessage subRes = await subClient.GetAsync(url2))
                                    {
                                        subRes.EnsureSuccessStatusCode();
                                    }
                                    // The https address goes into RedirectURL, so with
                                    // ReplaceRedirect on, btnRemove_Click rewrites the bookmark to
                                    // it.
                                    result = CONST_REDIRECT;
                                    redirectURL = url2;
                                }
                                catch (HttpRequestException subEx)
                                {
                                    // Statuses below 400 other than timeouts still mark R with the
                                    // https address; an exception with no status keeps △.
                                    if (subEx.StatusCode.HasValue)
                                    {
                                        if (subEx.StatusCode == HttpStatusCode.RequestTimeout || subEx.StatusCode == HttpStatusCode.GatewayTimeout)
                                        {
                                            result = CONST_TIMEOUT;
                                        }
                                        else if (subEx.StatusCode >= HttpStatusCode.BadRequest)
                                        {
                                            if (subEx.StatusCode == HttpStatusCode.NotFound)
                                            {
                                                result = CONST_BAD;
                                            }
                                            else
                                            {
                                                result = CONST_ERROR;
                                            }
                                        }
                                        else if (subEx.StatusCode >= HttpStatusCode.MultipleChoices)
                                        {
                                            result = CONST_REDIRECT;
                                            redirectURL = url2;
                                        }
                                        else
                                        {
                                            result = CONST_REDIRECT;
                                            redirectURL = url2;
                                        }
                                    }
                                    else
                                    {
                                        result = CONST_HATENA;      // ?
                                    }
                                }
                                catch (TaskCanceledException)
                                {
                                    result = CONST_TIMEOUT;
                                }
                                catch
                                {
                                    upResult = CONST_HATENA;
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any other exception gives △.
                    result = CONST_HATENA;
                }
                finally
                {
                    // Makes sure the row never stays empty, since btnInform_Click treats an empty
                    // Result as unfinished and its count of remaining rows would not reach zero.
                    if (result == "")
                    {
                        result = CONST_HATENA;
                    }
                }
            }

            // DoCheck runs on pool threads, so the row is written and the progress refreshed on the
            // UI thread, which owns the grid bound to _dt. The writer lock is taken there, so no
            // task waits on it while the grid repaints, and it keeps these writes apart from the
            // read at the start of DoCheck.
            try
            {
                this.Invoke(new delProgress(() =>
                {
                    rwl.AcquireWriterLock(CONST_TIMEOUT_ASYNC);
                    try
                    {
                        // Result, UpTitle, UpURL and UpResult are always written, even as empty
                        // text; RedirectURL only when something was found, so otherwise it keeps
                        // whatever the row held.
                        obj[CONST_RESULT_COLUMN_INDEX] = result;
                        if (redirectURL != string.Empty)
                        {
                            obj[CONST_REDIRECT_URL_COLUMN_INDEX] = redirectURL;      // redirectURLなど 
                        }
                        obj[CONST_UPPER_TITLE_COLUMN_INDEX] = strTitle;
                        obj[CONST_UPPER_URL_COLUMN_INDEX] = url2;
                        obj[CONST_UPPER_RESULT_COLUMN_INDEX] = upResult;
                        // Progress and the completion check run after this row's Result is set and
                        // before the lock is released, so the last row to finish sees no empty
                        // Result and triggers Completed.
                        this.MyDelegate();
                    }
                    finally
                    {
                        rwl.ReleaseWriterLock();
                    }
                }));
            }
            catch
            {
                // デリゲードの呼び出し中にフォームが閉じられた場合、アプリケーションが落ちないように対処。
                return obj;
            }
            // The returned row is the same object passed in; DoWork does not use it.
            return obj;
        }

        /// <summary>
        /// 異常リンクメッセージ表示
        /// </summary>
        private void Completed()
        {
            // Counts only × rows for the label and colours each row by its mark; ○ rows and
            // unchecked rows keep the default colour.
            int nErrorCount = 0;
            int nHatenaCount = 0;

            // ループの色付け成功404リダイレクトを解析する
            for (int iCount = 0; iCount < dataGridView1.Rows.Count; iCount++)
            {
                // Cells are looked up by column name. Completed may run several times for one run:
                // after a cancel, each late result calls it again through btnInform_Click, and
                // btnCancel_Click calls it too, so this recolouring must stay repeatable.
                if (dataGridView1.Rows[iCount].Cells[CONST_RESULT_COLUMN_NAME].Value != null && dataGridView1.Rows[iCount].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    nErrorCount += 1;
                    for (int column = 0; column < dataGridView1.Columns.Count; column++)
                    {
                        dataGridView1.Rows[iCount].Cells[column].Style.BackColor = Color.Pink;
                    }
                }
                else if (dataGridView1.Rows[iCount].Cells[CONST_RESULT_COLUMN_NAME].Value != null && dataGridView1.Rows[iCount].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    nHatenaCount += 1;
                    for (int column = 0; column < dataGridView1.Columns.Count; column++)
                    {
                        dataGridView1.Rows[iCount].Cells[column].Style.BackColor = Color.LightYellow;
                    }
                }
                else if (dataGridView1.Rows[iCount].Cells[CONST_RESULT_COLUMN_NAME].Value != null && dataGridView1.Rows[iCount].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                {
                    for (int column = 0; column < dataGridView1.Columns.Count; column++)
                    {
                        dataGridView1.Rows[iCount].Cells[column].Style.BackColor = Color.LightGreen;
                    }
                }
                else if (dataGridView1.Rows[iCount].Cells[CONST_RESULT_COLUMN_NAME].Value != null && dataGridView1.Rows[iCount].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    for (int column = 0; column < dataGridView1.Columns.Count; column++)
                    {
                        dataGridView1.Rows[iCount].Cells[column].Style.BackColor = Color.Aqua;
                    }
                }
                else if (dataGridView1.Rows[iCount].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
                {
                    for (int column = 0; column < dataGridView1.Columns.Count; column++)
                    {
                        dataGridView1.Rows[iCount].Cells[column].Style.BackColor = Color.LightSalmon;
                    }
                }
                // The label is rewritten on each pass with the running × count, so after the loop
                // it shows the total; with no rows it stays as it was.
                lblErrorNumber.Text = "チェック完了！ " + dataGridView1.Rows.Count.ToString() + "件中" + nErrorCount.ToString() + "件がリンク切れ";
            }

            // Removal becomes possible only once results exist; btnStart is left disabled.
            btnRemove.Enabled = true;
            dataGridView1.Update();
            dataGridView1.Enabled = true;
            btnClose.Enabled = true;
            btnOption.Enabled = true;
            btnDuplication.Enabled = true;
        }

        /// <summary>
        /// ファイル読込みメソッド
        /// </summary>
        private bool ReadURLinFile()
        {
            // Rebuilds all parsed state from the file: rows, URL counts and the duplicate total
            // are reset first, so a reload after btnDuplication_Click starts fresh.
            string strBookmark = string.Empty;

            // Clear removes rows but keeps the columns set up in Form3_Load.
            _dt.Clear();

            _dicURL.Clear();

            _duplicationCount = CONST_DUPLICATION_COUNT;

            // Matchの生成
            if (this.Profile.blnBookmarksExist)
            {
                // The file named Bookmarks in the profile folder; btnRemove_Click and
                // btnDuplication_Click write back to this same path.
                _strBookmarksPath = this.Profile.path + @"\Bookmarks";
            }
            else
            {
                // A profile without the file returns false so the caller shows its error.
                return false;
            }

            StreamReader sr = null;

            try
            {
                // Read with the same encoding object used for writing; UTF8Encoding built with no
                // arguments writes no byte order mark.
                sr = new StreamReader(_strBookmarksPath, _bookmarkEncoding);
                strBookmark = sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.GCONST_ERROR);
                return false;
            }
            finally
            {
                // Set in finally, so _strBookmark is replaced even when the read fails, in which
                // case it becomes empty text.
                _strBookmark = strBookmark;
                sr?.Close();
            }

            // type:urlのアイテムを抜き出す
            Regex regEveryItem = new Regex(EVERY_ITEM);
            // Kept in _mcMain; each item match is then checked for type url before a row is made.
            _mcMain = regEveryItem.Matches(strBookmark);

            DataRow dr = null;

            foreach (Match MyMatch in _mcMain)
            {
                Regex r1 = new Regex(URL_TYPE);
                Regex r2 = new Regex(URL_PATH);
                Regex r3 = new Regex(TITLE);
                if (r1.IsMatch(MyMatch.Value))
                {
                    Match m3 = r3.Match(MyMatch.Value);
                    Match m2 = r2.Match(MyMatch.Value);

                    //1行分のデータをテーブルに追加(ここではローカル変数)
                    dr = _dt.NewRow();

                    //変数のデータを1行分の列に設定していく(ここではローカル変数)
                    dr[CONST_TITLE_COLUMN_INDEX] = m3.Groups["TITLE"].Value;
                    dr[CONST_URL_COLUMN_INDEX] = m2.Groups["URL"].Value;

                    //テーブルに1行分のデータを追加する
                    _dt.Rows.Add(dr);
                }
            }

            //URLの重複カウント
            foreach (DataRow row in _dt.Rows)
            {
                if (_dicURL.ContainsKey(row[CONST_URL_COLUMN_INDEX].ToString()))
                {
                    _dicURL[row[CONST_URL_COLUMN_INDEX].ToString()] += 1;
                }
                else
                {
                    _dicURL.Add(row[CONST_URL_COLUMN_INDEX].ToString(), 1);
                }
            }

            foreach (DataRow row in _dt.Rows)
            {
                // Each row shows how many times its URL occurs in total; in the example every A
                // row shows 3 and the B row 1. Index 0 here is the Duplication column.
                row[CONST_DUPLICATION_COUNT] = _dicURL[row[CONST_URL_COLUMN_INDEX].ToString()].ToString();
            }

            foreach (string key in _dicURL.Keys)
            {
                // Extra copies are summed: 3 - 1 plus 1 - 1 gives 2, the number of items
                // btnDuplication_Click removes.
                _duplicationCount += _dicURL[key] - 1;
            }

            lblErrorNumber.Text = "重複数は" + _duplicationCount.ToString() + "件です";

            return true;
        }

        /// <summary>
        /// セルクリック時のブラウザ表示処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Link cells open in the browser at CONST_BROWSER; flag cells are toggled here because
            // the grid is read-only and would not change them on its own.
            try
            {
                if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_URL_COLUMN_NAME)
                {
                    System.Diagnostics.Process.Start(CONST_BROWSER, new[] { dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() });
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_REDIRECT_URL_COLUMN_NAME)
                {
                    // RedirectURL and UpURL can hold a reason phrase or an exception message
                    // instead of an address, so they are opened only when the text starts with
                    // http.
                    if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != String.Empty && dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                    {
                        System.Diagnostics.Process.Start(CONST_BROWSER, new[] { dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() });
                    }
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_UPPER_URL_COLUMN_NAME)
                {
                    if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != String.Empty && dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                    {
                        System.Diagnostics.Process.Start(CONST_BROWSER, new[] { dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() });
                    }
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_STAY_COLUMN_NAME)
                {
                    // Flipping the cell writes through to the bound DataRow, which btnRemove_Click
                    // reads back as bool.
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_DELETE_COLUMN_NAME)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                }
                else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_NOT_REPLACE_COLUMN_NAME)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                }
            }
            catch (Exception)
            {
                // Any failure above, such as no executable at CONST_BROWSER, falls back to opening
                // the cell text through the shell's default handler.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// リンク切れ削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Rows are handled in grid order; the rule chain gives the Stay flag priority over
            // everything, then the Delete flag, then the × mark, then △, E or T when their option
            // is on.
            btnRemove.Enabled = false;
            btnStart.Enabled = false;
            btnDuplication.Enabled = false;

            // 【個別削除】それぞれの行を読み込んでいき「×」の場合Strから削除する。
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                // 削除フラグオンかつ、残すフラグがオフの場合
                if ((bool)dataGridView1.Rows[i].Cells[CONST_DELETE_COLUMN_NAME].Value && !((bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value))
                {
                    // Removes every object that contains this URL as a whole quoted value, so all
                    // duplicates of it go at once. The URL is escaped so that characters such as ?
                    // and . match literally.
                    Regex regDel = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"""[^\{\}]*\}");
                    _strBookmark = regDel.Replace(_strBookmark, "");
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    if (!((bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value))
                    {
                        Regex regDel = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"""[^\{\}]*\}");
                        _strBookmark = regDel.Replace(_strBookmark, "");
                    }
                }
                // リンクチェック設定で△を削除するとなっているものを削除する
                else if (DeleteHatena && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    if (!((bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value))
                    {
                        Regex regDel = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"""[^\{\}]*\}");
                        _strBookmark = regDel.Replace(_strBookmark, "");
                    }
                }
                // リンクチェック設定でEを削除するとなっているものを削除する
                else if (DeleteError && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
                {
                    if (!((bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value))
                    {
                        Regex regDel = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"""[^\{\}]*\}");
                        _strBookmark = regDel.Replace(_strBookmark, "");
                    }
                }
                // リンクチェック設定でTを削除するとなっているものを削除する
                else if (DeleteTimeout && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    if (!((bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value))
                    {
                        Regex regDel = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"""[^\{\}]*\}");
                        _strBookmark = regDel.Replace(_strBookmark, "");
                    }
                }
            }

            // 【Json整形】
            Regex rCamma1 = new Regex(@"(?<=\}),[\s,]+(?=\{)");
            // Removing objects leaves stray commas and blank runs, which these passes fold back
            // into valid JSON: rCamma1 turns }, , { into },{ and the others drop whitespace and
            // commas right after [ or { and right before ] or }. Example: [ {a}, , {b}, ] becomes
            // [{a},{b}]. Indentation next to brackets is removed as well.
            Regex rCamma2 = new Regex(@"(?<=\[)[\s,]+");
            Regex rCamma3 = new Regex(@"(?<=\{)[\s,]+");
            Regex rCamma4 = new Regex(@"[\s,]+(?=\])");
            Regex rCamma5 = new Regex(@"[\s,]+(?=\})");

            _strBookmark = rCamma1.Replace(_strBookmark, ",");
            _strBookmark = rCamma2.Replace(_strBookmark, "");
            _strBookmark = rCamma3.Replace(_strBookmark, "");
            _strBookmark = rCamma4.Replace(_strBookmark, "");
            _strBookmark = rCamma5.Replace(_strBookmark, "");

            // 【リダイレクト置き換え】Rのリダイレクトを置き換える
            if (ReplaceRedirect)
            {
                // Runs after the deletions on the already tidied text, only for rows marked R
                // without the do-not-replace flag. The redirect address is read by index 7, which
                // lines up with the grid's RedirectURL column.
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    if (ReplaceRedirect && !((bool)dataGridView1.Rows[i].Cells[CONST_NOT_REPLACE_COLUMN_NAME].Value) && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                    {
                        // The original URL is escaped so that it matches literally, and only as a whole
                        // quoted value, so a longer URL that starts with it stays; "$" in the new URL is
                        // doubled so that it is written as it is.
                        Regex regReplace = new Regex(@"""" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"""");
                        _strBookmark = regReplace.Replace(_strBookmark, @"""" + dataGridView1.Rows[i].Cells[CONST_REDIRECT_URL_COLUMN_INDEX].Value.ToString().Replace("$", "$$") + @"""");
                    }
                }
            }

            // 【ブックマークファイルの書き出し】
            StreamWriter sw = null;
            try
            {
                // Overwrites the whole file, append false, with the edited text in the same
                // encoding it was read with.
                sw = new StreamWriter(_strBookmarksPath, false, _bookmarkEncoding);
                sw.Write(_strBookmark);
                sw.Flush();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.GCONST_ERROR);
            }
            finally
            {
                sw?.Close();
            }

            MessageBox.Show(CONST_COMPLETED_DELETE, Resources.GCONST_INFORMATION);

            // Only this button comes back; btnStart and btnDuplication stay disabled, the grid
            // still shows the rows as read before the edit, and _strBookmark keeps the edited text
            // for another removal.
            btnRemove.Enabled = true;
        }


        /// <summary>
        /// オプションボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOption_Click(object sender, EventArgs e)
        {
            using frmOption fo = new frmOption();
            // Opened modally with this form as owner; this method reads nothing back from it.
            fo.ShowDialog(this);
        }

        /// <summary>
        /// ソート時の色づけメソッド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_Sorted(object sender, EventArgs e)
        {
            // After a sort the colours are laid again from each row's Result, with the same
            // colours as Completed. Before any check every Result is empty and no row is coloured.
            int nErrorCount = 0;
            int nHatenaCount = 0;
            // ループの色付け成功404リダイレクトを解析する
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    nErrorCount++;
                    for (int column = 0; column < dataGridView1.Columns.Count; column++)
                    {
                        dataGridView1.Rows[i].Cells[column].Style.BackColor = Color.Pink;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    nHatenaCount++;
                    for (int column = 0; column < dataGridView1.Columns.Count; column++)
                    {
                        dataGridView1.Rows[i].Cells[column].Style.BackColor = Color.LightYellow;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                {
                    for (int column = 0; column < dataGridView1.Columns.Count; column++)
                    {
                        dataGridView1.Rows[i].Cells[column].Style.BackColor = Color.LightGreen;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    for (int column = 0; column < dataGridView1.Columns.Count; column++)
                    {
                        dataGridView1.Rows[i].Cells[column].Style.BackColor = Color.Aqua;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
                {
                    for (int column = 0; column < dataGridView1.Columns.Count; column++)
                    {
                        dataGridView1.Rows[i].Cells[column].Style.BackColor = Color.LightSalmon;
                    }
                }
            }
        }

        /// <summary>
        /// フォームクローズイメント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form3_FormClosed(object sender, FormClosedEventArgs e)
        {
            // HttpClientHandlerを廃棄しないとAccess Violationのエラーが出る。
            handler.Dispose();

            // Only rows go; the columns set up in Form3_Load stay.
            _dt.Clear();
        }

        /// <summary>
        /// Called through MyDelegate after each row is written; it rescans all rows each time.
        /// Example: 10 rows with 3 written leave 7 empty, so the bar shows 3 of 10 and the label
        /// reads 10件中残り7件.
        /// </summary>
        private void btnInform_Click(object sender, EventArgs e)
        {
            // 【スレッド終了を監視するルーチン】
            int remains = 0;

            for (int lpCnt = 0; lpCnt < _dt.Rows.Count; lpCnt++)
            {
                // DBNull and empty text both turn into an empty string, so any row DoCheck has not
                // written counts as remaining, including rows skipped after a cancel.
                if (_dt.Rows[lpCnt]["Result"].ToString() == "")
                {
                    remains += 1;
                }
            }
            prgBar.Value = prgBar.Maximum - remains;
            lblErrorNumber.Text = _dt.Rows.Count + "件中残り" + remains + "件";

            // 終了したら終了処理
            if (remains == 0 || _canceled)
            {
                // With cancel set, completion runs on every call, since skipped rows never get a
                // Result and remains would not reach zero.
                Completed();
            }

            // Repaints the grid so each written row shows at once.
            dataGridView1.Update();
        }

        /// <summary>
        /// 重複の解消のクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDuplication_Click(object sender, EventArgs e)
        {
            // Works from the counts in _dicURL taken at the last read of the file.
            btnDuplication.Enabled = false;
            btnRemove.Enabled = false;
            btnStart.Enabled = false;
            // 重複の解消を行う。同一のURLを1つ残して他を削除する。
            foreach (string key in _dicURL.Keys)
            {
                if (_dicURL[key] > 1)
                {
                    Regex regDel = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(key) + @"""[^\{\}]*\}");
                    // Regex.Replace with a count removes only the first count - 1 matches in text
                    // order, so the last copy stays. Example: A with count 3 loses its first two
                    // objects.
                    _strBookmark = regDel.Replace(_strBookmark, "", _dicURL[key] - 1);
                }
            }
            // 【Json整形】
            Regex rCamma1 = new Regex(@"(?<=\}),[\s,]+(?=\{)");
            Regex rCamma2 = new Regex(@"(?<=\[)[\s,]+");
            Regex rCamma3 = new Regex(@"(?<=\{)[\s,]+");
            Regex rCamma4 = new Regex(@"[\s,]+(?=\])");
            Regex rCamma5 = new Regex(@"[\s,]+(?=\})");

            // Same comma and whitespace folding as in btnRemove_Click.
            _strBookmark = rCamma1.Replace(_strBookmark, ",");
            _strBookmark = rCamma2.Replace(_strBookmark, "");
            _strBookmark = rCamma3.Replace(_strBookmark, "");
            _strBookmark = rCamma4.Replace(_strBookmark, "");
            _strBookmark = rCamma5.Replace(_strBookmark, "");

            // 【ブックマークファイルの書き出し】
            StreamWriter sw = null;
            try
            {
                // Overwrites the Bookmarks file in the same way as btnRemove_Click.
                sw = new StreamWriter(_strBookmarksPath, false, _bookmarkEncoding);
                sw.Write(_strBookmark);
                sw.Flush();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.GCONST_ERROR);
            }
            finally
            {
                sw?.Close();
            }

            MessageBox.Show(CONST_CLEAR_DUPLICATION, Resources.GCONST_INFORMATION);

            // The file is read back so that rows, counts and _strBookmark match what was written;
            // results from an earlier check are gone, and btnRemove stays disabled until a new
            // check completes.
            if (ReadURLinFile())
            {
                dataGridView1.DataSource = _dt;
                dataGridView1.Update();
            }
            else
            {
                MessageBox.Show(@"お気に入りのファイルの読み込みに失敗しました。", @"エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Start is available again because the table now holds fresh, unchecked rows.
            btnDuplication.Enabled = true;
            btnStart.Enabled = true;
        }

        /// <summary>
        /// Sets the flag read at the start of DoCheck; checks already past that point still send
        /// their request and write their row.
        /// </summary>
        private async void btnCancel_Click(object sender, EventArgs e)
        {
            // キャンセルフラグオン
            _canceled = true;
            // The one second pause lets checks that finish within it write their rows before
            // Completed colours the grid.
            await Task.Delay(1000);
            Completed();
        }


    }
}
