/*
 * Loads a text file, lists every http or https URL in it in a grid, checks each link over HTTP,
 * and lets the user delete or rewrite links in the file. Loading keeps the whole text in
 * _strBookmark, turns each URL_PATH match into a row of _dt, and tallies repeats in _dicURL. Start
 * queues one DoCheck task per row. Each task maps its response to a one-character result, may
 * probe a parent path, and hands its values to the UI thread, where btnInform_Click updates
 * progress and calls Completed once no row is blank. Removal and de-duplication edit _strBookmark
 * with delimited regexes and overwrite FilePath.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Authentication;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FavoriteLinkChecker
{
    /// <summary>
    /// The form holds all state for one file at a time: the text, the row table bound to
    /// dataGridView1, the URL tally and the flags of a running check. Each load replaces all of it.
    /// </summary>
    public class frmFile : Form
    {
        /// <summary>
        /// Result for a page that answered with a 2xx status at the very URL that was requested.
        /// Completed leaves such rows uncolored, and only these rows get the link's own title.
        /// </summary>
        private const string CONST_OK = "○";
        /// <summary>
        /// Result for a 404 status, and the first value given when the request throws
        /// HttpRequestException. Completed counts only this symbol in its broken-link total.
        /// btnRemove_Click removes these rows unless their stay box is ticked.
        /// </summary>
        private const string CONST_BAD = "×";
        /// <summary>
        /// Result when no verdict could be reached: a null response, an exception of an unhandled
        /// kind, a failure that carries no status, or a result still empty when DoCheck ends.
        /// btnRemove_Click deletes such rows only when DeleteHatena is set.
        /// </summary>
        private const string CONST_HATENA = "△";
        /// <summary>
        /// Result for a 3xx status or for a page served from another final URL. The RedirectURL
        /// column then holds the target, which btnRemove_Click writes in place of the old URL when
        /// ReplaceRedirect is on and the row's not-replace box is clear.
        /// </summary>
        private const string CONST_REDIRECT = "R";
        /// <summary>
        /// Result for a 408 or 504 status in the main response path, or for a request that ran past
        /// HttpClient.Timeout and surfaced as TaskCanceledException.
        /// </summary>
        private const string CONST_TIMEOUT = "T";
        /// <summary>
        /// Result for other error statuses of 400 or more, such as 403 or 500. btnRemove_Click
        /// deletes these rows only when DeleteError is set.
        /// </summary>
        private const string CONST_ERROR = "E";
        /// <summary>
        /// Default request timeout in seconds. frmFile_Load copies it into TimeoutPeriod, and
        /// DoCheck turns that into HttpClient.Timeout with TimeSpan.FromSeconds, so 40 gives each
        /// request 40 seconds.
        /// </summary>
        private const int    CONST_TIMEOUT_PERIOD = 40;

        private string URL_PATH = @"https?://[^""'><\n\r\p{Z}]+";
        /// <summary>
        /// Captures the text between a bare &lt;title&gt; and &lt;/title&gt;. DoCheck compiles it
        /// with IgnoreCase, so &lt;TITLE&gt; also matches. A tag with attributes, or a title
        /// containing '&lt;', does not match, and the fallback text is stored instead.
        /// </summary>
        private string REGEX_GET_TITLE = @"[<]title[>](?<t>[^<]*)[<]/title[>]";
      
        /// <summary>
        /// One row per URL occurrence, in file order, bound to dataGridView1. The column order is
        /// fixed by the Add calls in frmFile_Load and must match the index constants below.
        /// </summary>
        DataTable _dt = new DataTable();

        /// <summary>
        /// Maps each distinct URL text to the number of times URL_PATH found it. Rebuilt on every
        /// load, it feeds the Duplication column, the duplicate total and btnDuplication_Click.
        /// </summary>
        private Dictionary<string, int> _dicURL = new Dictionary<string, int>();
      
        /// <summary>
        /// Every URL_PATH match of the last loaded text, kept from the load that built the rows.
        /// </summary>
        MatchCollection _mcMain = null;

        /// <summary>
        /// The whole text of the loaded file. Removal, replacement and de-duplication edit this
        /// copy and then write it over FilePath.
        /// </summary>
        private string _strBookmark = "";
        /// <summary>
        /// Message shown after btnRemove_Click has written the file.
        /// </summary>
        private readonly string CONST_COMPLETED_DELETE = "削除が終了しました。";
        /// <summary>
        /// Message shown after btnDuplication_Click has written the file.
        /// </summary>
        private readonly string CONST_CLEAR_DUPLICATION = "データの重複を解消しました。";

        /// <summary>
        /// Guards row access between checks on pool threads and writes on the UI thread. DoCheck
        /// reads a row's URL under a reader lock and writes its results under the writer lock. Each
        /// acquire waits at most CONST_TIMEOUT_ASYNC milliseconds; ReaderWriterLock throws
        /// ApplicationException when that wait expires.
        /// </summary>
        ReaderWriterLock rwl = new ReaderWriterLock();

        const int CONST_BASE_COLUMN_INDEX = 4;

        /// <summary>
        /// Column names. The grid's designer columns use the same strings as DataPropertyName and
        /// as Name, so both data binding and the Cells[name] lookups depend on them staying equal.
        /// </summary>
        private readonly string CONST_DUPLICATION_COLUMN_NAME = "Duplication";
        private readonly string CONST_STAY_COLUMN_NAME = "StayFlag";
        private readonly string CONST_DELETE_COLUMN_NAME = "DeleteFlag";
        private readonly string CONST_NOT_REPLACE_COLUMN_NAME = "NotReplaceFlag";
        private readonly string CONST_RESULT_COLUMN_NAME = "Result";
        private readonly string CONST_TITLE_COLUMN_NAME = "MyTitle";
        private readonly string CONST_URL_COLUMN_NAME = "URL";
        private readonly string CONST_REDIRECT_URL_COLUMN_NAME = "RedirectURL";
        private readonly string CONST_UPPER_RESULT_COLUMN_NAME = "UpResult";
        private readonly string CONST_UPPER_TITLE_COLUMN_NAME = "UpTitle";
        private readonly string CONST_UPPER_URL_COLUMN_NAME = "UpURL";

        /// <summary>
        /// Positions in _dt, set by the Add order in frmFile_Load rather than by the variable
        /// names. The not-replace flag (dc9) is added fourth, so it sits at 3, and the result sits
        /// at 4.
        /// </summary>
        private const int CONST_DUPLICATION_COUNT = 0;
        private const int CONST_STAY_FLAG = 1;
        private const int CONST_DELETE_FLAG = 2;
        private const int CONST_NOT_REPLACE_FLAG = 3;
        private const int CONST_RESULT_COLUMN_INDEX = 4;      
        private const int CONST_TITLE_COLUMN_INDEX = 5;
        private const int CONST_URL_COLUMN_INDEX = 6;
        /// <summary>
        /// Also used as a grid cell index in btnRemove_Click, which reaches the RedirectURL cell
        /// only while the grid's column order matches the table's.
        /// </summary>
        private const int CONST_REDIRECT_URL_COLUMN_INDEX = 7;
        private const int CONST_UPPER_RESULT_COLUMN_INDEX = 8;
        private const int CONST_UPPER_TITLE_COLUMN_INDEX = 9;
        private const int CONST_UPPER_URL_COLUMN_INDEX = 10;
        /// <summary>
        /// Sum over all distinct URLs of their occurrences minus one. It is reset before each load
        /// and shown in lblErrorNumber.
        /// </summary>
        private int _duplicationCount = 0;

        /// <summary>
        /// Milliseconds that each reader or writer lock request may wait.
        /// </summary>
        private const int CONST_TIMEOUT_ASYNC = 500;
      
        /// <summary>
        /// Set by btnCancel_Click and reset by btnStart_Click. A DoCheck that sees it before
        /// reading its URL returns without making a request, so that row's Result stays blank.
        /// </summary>
        private bool _canceled = false;
        
        /// <summary>
        /// One handler is shared by every HttpClient that DoCheck builds. The clients pass
        /// disposeHandler false, so disposing a client leaves the handler usable;
        /// frmFile_FormClosed disposes it. Its TLS setting is made in frmFile_Load, before any
        /// request, because HttpClientHandler refuses property changes after its first request.
        /// </summary>
        HttpClientHandler handler = new HttpClientHandler();

        public frmFile()
        {
            // Builds the controls only. The table columns are added in frmFile_Load, so rows can
            // be made only after the form has loaded.
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the form first shows. It sets the default timeout, defines the eleven table
        /// columns in the order the index constants expect, and limits the TLS versions the shared
        /// handler may use.
        /// </summary>
        private void frmFile_Load(object sender, EventArgs e)
        {
            // Runs on load, so any TimeoutPeriod set on the form before it is shown is replaced by
            // 40 here.
            this.TimeoutPeriod = CONST_TIMEOUT_PERIOD;

            //DataTable定義
            DataColumn dc1 = new DataColumn();
            dc1.ColumnName = CONST_DUPLICATION_COLUMN_NAME;
            // String column with no default, so a new row holds DBNull here until btnFile_Click or
            // btnDuplication_Click writes the occurrence count.
            dc1.DataType = System.Type.GetType("System.String");
            dc1.Caption = "重複";

            DataColumn dc2 = new DataColumn();
            dc2.ColumnName = CONST_STAY_COLUMN_NAME;
            // The three flag columns default to false, so every new row holds a real bool.
            // btnRemove_Click and the click handler cast these cells straight to bool, and that
            // cast would fail on DBNull.
            dc2.DataType = System.Type.GetType("System.Boolean");
            dc2.Caption = "残す";
            dc2.DefaultValue = false;

            DataColumn dc3 = new DataColumn();
            dc3.ColumnName = CONST_DELETE_COLUMN_NAME;
            dc3.DataType = System.Type.GetType("System.Boolean");
            dc3.Caption = "削除";
            dc3.DefaultValue = false;

            DataColumn dc9 = new DataColumn();
            dc9.ColumnName = CONST_NOT_REPLACE_COLUMN_NAME;
            dc9.DataType = System.Type.GetType("System.Boolean");
            dc9.Caption = "置き換えない";
            dc9.DefaultValue = false;

            DataColumn dc4 = new DataColumn();
            dc4.ColumnName = CONST_RESULT_COLUMN_NAME;
            // No default: Result stays DBNull until DoCheck writes it. DBNull.ToString() gives an
            // empty string, which is how btnInform_Click counts unchecked rows and why Completed
            // leaves them uncolored.
            dc4.DataType = System.Type.GetType("System.String");
            dc4.Caption = "結果";

            DataColumn dc5 = new DataColumn();
            dc5.ColumnName = CONST_TITLE_COLUMN_NAME;
            dc5.DataType = System.Type.GetType("System.String");
            dc5.Caption = "タイトル";

            DataColumn dc6 = new DataColumn();
            dc6.ColumnName = CONST_URL_COLUMN_NAME;
            dc6.DataType = System.Type.GetType("System.String");
            dc6.Caption = "URL";

            DataColumn dc7 = new DataColumn();
            dc7.ColumnName = CONST_REDIRECT_URL_COLUMN_NAME;
            dc7.DataType = System.Type.GetType("System.String");
            dc7.Caption = "リダイレクトURL";

            DataColumn dc8 = new DataColumn();
            dc8.ColumnName = CONST_UPPER_RESULT_COLUMN_NAME;
            dc8.DataType = System.Type.GetType("System.String");
            dc8.Caption = "上の階層の結果";

            DataColumn dc10 = new DataColumn();
            dc10.ColumnName = CONST_UPPER_TITLE_COLUMN_NAME;
            dc10.DataType = System.Type.GetType("System.String");
            dc10.Caption = "上の階層のタイトル";

            DataColumn dc11 = new DataColumn();
            dc11.ColumnName = CONST_UPPER_URL_COLUMN_NAME;
            dc11.DataType = System.Type.GetType("System.String");
            dc11.Caption = "上の階層のURL";

            // The Add order, not the numbering of the variables, gives each column its index: dc9
            // goes fourth and dc4 fifth.
            _dt.Columns.Add(dc1);
            _dt.Columns.Add(dc2);
            _dt.Columns.Add(dc3);
            _dt.Columns.Add(dc9);
            _dt.Columns.Add(dc4);
            _dt.Columns.Add(dc5);
            _dt.Columns.Add(dc6);
            _dt.Columns.Add(dc7);
            _dt.Columns.Add(dc8);
            _dt.Columns.Add(dc10);
            _dt.Columns.Add(dc11);

            // Limits the shared handler to TLS 1.2 and 1.3. An https site that offers only older
            // versions then fails with no status, and DoCheck marks it △.
            handler.SslProtocols = SslProtocols.Tls12 |
                                    SslProtocols.Tls13;

        }

        /// <summary>
        /// Disables the controls, then starts every check at once. The controls come back in
        /// Completed, which btnInform_Click calls when the last row gets its result.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            btnStart.Enabled = false;
            btnClose.Enabled = false;
            btnRemove.Enabled = false;
            btnOption.Enabled = false;
            btnFile.Enabled = false;
            dataGridView1.Enabled = false;
            btnDuplication.Enabled = false;
            _canceled = false;

            // One step per row. btnInform_Click sets Value to Maximum minus the rows still blank.
            prgBar.Maximum = _dt.Rows.Count;

            // Returns as soon as the tasks are queued. Results arrive later on this thread through
            // Control.Invoke.
            DoWork();
            // With no rows no check reports back, so the run ends here.
            if (_dt.Rows.Count == 0)
            {
                Completed();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, which clears the table and disposes the shared handler.
            this.Close();
        }

        

        /// <summary>
        /// Queues one check per row without awaiting them and without any throttling, so all
        /// requests are in flight together. Each task reports its own row back, which is why the
        /// caller needs nothing from here.
        /// </summary>
        private System.Data.DataTable DoWork()
        {
            for (int i = 0; i < _dt.Rows.Count; i++)
            {
                // The discard drops the task. Progress and completion come only from the rows that
                // DoCheck writes back, not from the tasks themselves.
                _ = AsyncTCP(_dt.Rows[i]);
            }

            return _dt;
        }

        /// <summary>
        /// Task.Run with an async lambda returns a task that finishes when DoCheck finishes. It
        /// also moves DoCheck's synchronous start, including the lock wait and regex setup, off the
        /// UI thread.
        /// </summary>
        private Task<DataRow> AsyncTCP(DataRow dr)
        {
            return Task.Run(() => DoCheck(dr));
        }

        /// <summary>
        /// Checks one row. It reads the URL under the reader lock, requests it, maps the status or
        /// exception to a result symbol, may probe a parent path when the link is broken, reads the
        /// page title on success, and writes all values into the row on the UI thread.
        /// </summary>
        private async Task<DataRow> DoCheck(DataRow dr)
        {
            // Stays empty only if no branch assigns it; the finally further down turns that into
            // △.
            string result = string.Empty;

            string url = string.Empty;

            // Reader locks are shared, so checks do not block one another here. Only the UI-thread
            // write further down excludes them.
            rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
            try
            {
                // Cancelled before this row started: the row is returned untouched with Result
                // still blank, and btnCancel_Click closes the run instead of btnInform_Click.
                if (_canceled) return dr;

                // Copied into a local so the row is not read again while the request runs.
                url = dr[CONST_URL_COLUMN_INDEX].ToString();
            }
            catch
            {
            }
            finally
            {
                rwl.ReleaseReaderLock();
            }

            string upURL = string.Empty;
            string upResult = string.Empty;
            string redirectURL = string.Empty;
            string strContent = string.Empty;

            // Built per call; the same pattern serves both the link's own page and its parent's
            // page.
            Regex rTitle = new Regex(REGEX_GET_TITLE, RegexOptions.IgnoreCase);
            string strTitle = string.Empty;
            // strOriginTitle goes to the MyTitle column and strTitle to the parent-title column.
            // Both stay empty unless a page body is read.
            string strOriginTitle = string.Empty;

            // A new client per row over the shared handler. Passing false keeps the handler alive
            // when this client is disposed at the end of the block.
            using (HttpClient client = new HttpClient(handler, false))
            {
                // HttpClient.Timeout covers the whole GetAsync call. When it expires the call
                // throws TaskCanceledException, which is caught below as T.
                client.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);
                
                HttpResponseMessage res = null;
                try
                {
                    try
                    {
                        // GetAsync returns for any HTTP status without throwing, and the handler
                        // follows redirects by default, so res.RequestMessage.RequestUri is the
                        // last URL reached. Network, DNS and TLS failures throw
                        // HttpRequestException instead.
                        res = await client.GetAsync(url);

                        if (res != null)
                        {
                            // The timeout statuses are tested first because 408 and 504 are also
                            // at least 400 and would otherwise become × or E.
                            if ((res.StatusCode == HttpStatusCode.RequestTimeout) || (res.StatusCode == HttpStatusCode.GatewayTimeout))
                            {
                                result = CONST_TIMEOUT; //タイムアウト
                            }
                            else if (((int)res.StatusCode) >= 400)
                            {
                                // Only 404 becomes ×, so only it enters Completed's broken-link
                                // total. A 410 or 500, for example, becomes E.
                                if (res.StatusCode == HttpStatusCode.NotFound)
                                {
                                    result = CONST_BAD; //見つからない
                                }
                                else
                                {
                                    result = CONST_ERROR; //リンク切れ
                                }

                                // The reason phrase, such as Not Found, goes to the RedirectURL
                                // column. It does not start with http, so the click handler never
                                // opens it.
                                redirectURL = res.ReasonPhrase;

                                if (CheckUpDirectory)
                                {
                                    //リンク切れなら、上の階層のURLを探す
                                    Regex rpath = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                                    Match m = rpath.Match(url);

                                    string path = string.Empty;

                                    if (m.Success)
                                    {
                                        upURL = m.Groups["host"].ToString();        //host
                                        path = m.Groups["path"].ToString();

                                        int n = path.LastIndexOf("/");
                                        if (n >= 0)
                                        {
                                            //まずは末尾の「/」を切り落とす
                                            path = path.Substring(0, n);

                                            //次の末尾に「/」があれば、切り落とす　本当の親フォルダを探す。
                                            int m2 = path.LastIndexOf("/");
                                            if (m2 >= 0)
                                            {
                                                path = path.Substring(0, m2);
                                            }
                                        }
                                    }

                                    upURL += path;
                                    // There is nothing above the link, so its own result is copied
                                    // instead of requesting the same URL twice.
                                    if (upURL == url)
                                    {
                                        //上の階層のURLのチェックはしなくていいので、処理をスキップ
                                        upResult = result;
                                    }
                                    else
                                    {
                                        //上の階層のURLをチェック
                                        using (HttpClient client2 = new HttpClient(handler, false))
                                        {
                                            // Same timeout as the main request, so a broken link
                                            // with an unresponsive parent can take up to twice
                                            // TimeoutPeriod.
                                            client2.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);

                                            HttpResponseMessage res2 = null;
                                            try
                                            {
                                                // This probe fills only the parent columns. The
                                                // link's own verdict in result is not changed by it.
                                                res2 = await client2.GetAsync(upURL);

                                                if (res2 != null)
                                                {
                                                    if ((res2.StatusCode == HttpStatusCode.RequestTimeout) || (res2.StatusCode == HttpStatusCode.GatewayTimeout))
                                                    {
                                                        upResult = CONST_TIMEOUT; //タイムアウト
                                                    }
                                                    else if (((int)res2.StatusCode) >= 400)
                                                    {
                                                        if (res2.StatusCode == HttpStatusCode.NotFound)
                                                        {
                                                            upResult = CONST_BAD; //見つからない
                                                        }
                                                        else
                                                        {
                                                            upResult = CONST_ERROR; //リンク切れ
                                                        }
                                                    }
                                                    else if (((int)res2.StatusCode) >= 300)
                                                    {
                                                        // Overwrites the reason phrase stored above with the
                                                        // parent's final URL.
                                                        redirectURL = res2.RequestMessage.RequestUri.AbsoluteUri;
                                                        upResult = CONST_REDIRECT; //リダイレクト
                                                    }
                                                    else
                                                    {
                                                        if (res2.RequestMessage.RequestUri.AbsoluteUri == new Uri(upURL).AbsoluteUri)
                                                        {
                                                            upResult = CONST_OK;
                                                            // The parent's body is read only when the parent
                                                            // answered at its own URL. Its title fills the
                                                            // parent-title column.
                                                            strContent = await res2.Content.ReadAsStringAsync();
                                                            Match m2 = rTitle.Match(strContent);
                                                            if (m2.Success)
                                                            {
                                                                strTitle = m2.Groups["t"].Value;
                                                            }
                                                            else
                                                            {
                                                                strTitle = "タイトルを取得できませんでした。";
                                                            }  
                                                        }
                                                        else
                                                        {
                                                            upResult = CONST_REDIRECT;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // No response object, so the parent is undetermined.
                                                    upResult = CONST_HATENA;
                                                }
                                            }
                                            catch (System.Threading.Tasks.TaskCanceledException)
                                            {
                                                // The parent request ran past its timeout.
                                                upResult = CONST_TIMEOUT; //タイムアウト
                                            }
                                            catch (System.Net.Http.HttpRequestException ex)
                                            {
                                                if (ex.StatusCode == null)
                                                {
                                                    // No response arrived, so the parent cannot be judged.
                                                    upResult = CONST_HATENA;
                                                }
                                                else if ((ex.StatusCode == System.Net.HttpStatusCode.RequestTimeout) || (ex.StatusCode == System.Net.HttpStatusCode.GatewayTimeout))
                                                {
                                                    upResult = CONST_TIMEOUT; //タイムアウト
                                                }
                                                else if (((int)ex.StatusCode) >= 400)
                                                {
                                                    if (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
                                                    {
                                                        upResult = CONST_BAD; //見つからない
                                                    }
                                                    else
                                                    {
                                                        upResult = CONST_ERROR; //リンク切れ
                                                    }
                                                }
                                                else if (((int)ex.StatusCode) >= 300)
                                                {
                                                    upResult = CONST_REDIRECT;
                                                }
                                                else
                                                {
                                                    // A status below 300 carried by the exception counts
                                                    // the parent as reachable.
                                                    upResult = CONST_OK;
                                                }
                                            }
                                            catch
                                            {
                                                upResult = CONST_HATENA;
                                            }
                                            finally
                                            {
                                                // Makes sure the parent-result column is filled
                                                // whenever a probe was made.
                                                if (upResult == "")
                                                {
                                                    upResult = CONST_HATENA;
                                                }
                                                res2 = null;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (((int)res.StatusCode) >= 300)
                            {
                                // A 3xx that the handler did not follow ends here, and the URL
                                // last requested is stored as the target.
                                result = CONST_REDIRECT; //リダイレクト

                                redirectURL = res.RequestMessage.RequestUri.AbsoluteUri;
                            }
                            else
                            {
                                if (res.RequestMessage.RequestUri.AbsoluteUri == url)
                                {
                                    // The body is read only for ○ rows, so a title is shown only
                                    // for links that answered at their own URL.
                                    strContent = await res.Content.ReadAsStringAsync();
                                    Match m2 = rTitle.Match(strContent);
                                    if (m2.Success)
                                    {
                                        strOriginTitle = m2.Groups["t"].Value;
                                    }
                                    else
                                    {
                                        // Fallback text, so a ○ row never shows an empty title.
                                        strOriginTitle = "タイトルを取得できませんでした。";
                                    }
                                    result = CONST_OK;
                                }
                                else
                                {
                                    result = CONST_REDIRECT; //リダイレクト

                                    redirectURL = res.RequestMessage.RequestUri.AbsoluteUri;
                                }
                            }
                        }
                        else
                        {
                            // No response object, so the link's verdict is undetermined.
                            result = CONST_HATENA;
                        }

                    }
                    catch (System.Threading.Tasks.TaskCanceledException)
                    {
                        // Expiry of HttpClient.Timeout is reported as TaskCanceledException, so
                        // this is the usual route to T.
                        result = CONST_TIMEOUT; //タイムアウト
                    }
                    catch(System.Net.Http.HttpRequestException ex)
                    {
                        // The request failed without a normal response. The result starts as ×,
                        // and the exception message goes to the parent-result column until a
                        // status or a parent probe below sets something else.
                        result = CONST_BAD;
                        upResult = ex.Message;

                        // A status is present only when the exception carries one. 408 and 504 are
                        // not tested separately here, so they fall into the 400-or-more branch and
                        // become E.
                        if (ex.StatusCode != null)
                        {
                            if (((int)ex.StatusCode) >= 400)
                            {
                                if (ex.StatusCode == System.Net.HttpStatusCode.NotFound)
                                {
                                    result = CONST_BAD; //見つからない
                                }
                                else
                                {
                                    result = CONST_ERROR; //リンク切れ
                                }

                                // The exception message is shown in the RedirectURL column in
                                // place of a reason phrase.
                                redirectURL = ex.Message;

                                if (CheckUpDirectory)
                                {
                                    //リンク切れなら、上の階層のURLを探す
                                    Regex rpath = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                                    Match m = rpath.Match(url);

                                    string path = string.Empty;

                                    if (m.Success)
                                    {
                                        upURL = m.Groups["host"].ToString();        //host
                                        path = m.Groups["path"].ToString();

                                        int n = path.LastIndexOf("/");
                                        if (n >= 0)
                                        {
                                            //まずは末尾の「/」を切り落とす
                                            path = path.Substring(0, n);

                                            //次の末尾に「/」があれば、切り落とす　本当の親フォルダを探す。
                                            int m2 = path.LastIndexOf("/");
                                            if (m2 >= 0)
                                            {
                                                path = path.Substring(0, m2);
                                            }
                                            path += "/";
                                        }
                                    }

                                    upURL += path;
                                    if (upURL == url)
                                    {
                                        //上の階層のURLのチェックはしなくていいので、処理をスキップ
                                        upResult = result;
                                    }
                                    else
                                    {
                                        //上の階層のURLをチェック
                                        HttpResponseMessage res2 = null;
                                        using (HttpClient client2 = new HttpClient(handler, false))
                                        {
                                            client2.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);
                                            try
                                            {
                                                res2 = await client2.GetAsync(upURL);

                                                if (res2 != null)
                                                {
                                                    if ((res2.StatusCode == HttpStatusCode.RequestTimeout) || (res2.StatusCode == HttpStatusCode.GatewayTimeout))
                                                    {
                                                        upResult = CONST_TIMEOUT; //タイムアウト
                                                    }
                                                    else if (((int)res2.StatusCode) >= 400)
                                                    {
                                                        if (res2.StatusCode == HttpStatusCode.NotFound)
                                                        {
                                                            upResult = CONST_BAD; //見つからない
                                                        }
                                                        else
                                                        {
                                                            upResult = CONST_ERROR; //リンク切れ
                                                        }
                                                    }
                                                    else if (((int)res2.StatusCode) >= 300)
                                                    {
                                                        upResult = CONST_REDIRECT; //リダイレクト
                                                    }
                                                    else
                                                    {
                                                        // As in the branch above, Uri normalises upURL
                                                        // before the comparison.
                                                        if (res2.RequestMessage.RequestUri.AbsoluteUri == new Uri(upURL).AbsoluteUri)
                                                        {
                                                            upResult = CONST_OK;

                                                            strContent = await res2.Content.ReadAsStringAsync();
                                                            Match m2 = rTitle.Match(strContent);
                                                            if (m2.Success)
                                                            {
                                                                strTitle = m2.Groups["t"].Value;
                                                            }
                                                            else
                                                            {
                                                                strTitle = "タイトルを取得できませんでした。";
                                                            }
                                                            // The body is dropped once its title has been taken.
                                                            strContent = string.Empty;
                                                        }
                                                        else
                                                        {
                                                            upResult = CONST_REDIRECT;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    upResult = CONST_HATENA;
                                                }
                                            }
                                            catch (System.Net.Http.HttpRequestException ex2)
                                            {
                                                if ((ex2.StatusCode == System.Net.HttpStatusCode.RequestTimeout) || (ex2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout))
                                                {
                                                    upResult = CONST_TIMEOUT; //タイムアウト
                                                }
                                                else if (((int)ex2.StatusCode) >= 400)
                                                {
                                                    if (ex2.StatusCode == System.Net.HttpStatusCode.NotFound)
                                                    {
                                                        upResult = CONST_BAD; //見つからない
                                                    }
                                                    else
                                                    {
                                                        upResult = CONST_ERROR; //リンク切れ
                                                    }
                                                }
                                                else if (((int)ex2.StatusCode) >= 300)
                                                {
                                                    upResult = CONST_REDIRECT; //リダイレクト
                                                }
                                                else
                                                {
                                                    upResult = CONST_OK;
                                                }
                                            }
                                            catch (System.Threading.Tasks.TaskCanceledException)
                                            {
                                                upResult = CONST_TIMEOUT; //タイムアウト
                                            }
                                            catch
                                            {
                                                // Any other failure leaves the parent undetermined.
                                                upResult = CONST_HATENA;
                                            }
                                            finally
                                            {
                                                res2 = null;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (((int)ex.StatusCode) >= 300)
                            {
                                // The enum name of the status is stored as text where a URL would
                                // otherwise go.
                                redirectURL = ex.StatusCode.ToString();
                                result = CONST_REDIRECT; //リダイレクト
                            }
                            else
                            {
                                // A status below 300 carried by the exception is treated as
                                // reachable.
                                result = CONST_OK;
                            }
                        }
                        else
                        {
                            // No status at all, as with a DNS, connection or TLS failure. The link
                            // gets △ with the message as its detail, and a plain-http link gets
                            // one more attempt over https.
                            result = CONST_HATENA;
                            redirectURL = ex.Message;

                            if (url.StartsWith("http://"))
                            {
                                //httpからhttpsに変更して再チェック
                                upURL = url;
                                upURL = upURL.Replace("http://", "https://");

                                using (HttpClient client2 = new HttpClient(handler, false))
                                {
                                    client2.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);

                                    try
                                    {
                                        // When this retry succeeds, the link is marked R and its
                                        // https form becomes the redirect target; another status
                                        // is read in the catch below.
                                        res = await client2.GetAsync(upURL);
                                        // Turns any non-2xx response into an HttpRequestException
                                        // that carries its status, so only a 2xx reaches the two
                                        // lines after it.
                                        res.EnsureSuccessStatusCode();
                                        result = CONST_REDIRECT;
                                        redirectURL = upURL;
                                    }
                                    catch (System.Net.Http.HttpRequestException ex2)
                                    {
                                        // The status comes from EnsureSuccessStatusCode. Timeout
                                        // statuses become T, 404 becomes ×, other errors become E,
                                        // and a lower status still marks the link R with the https
                                        // form as target.
                                        if (ex2.StatusCode != null)
                                        {
                                            if ((ex2.StatusCode == System.Net.HttpStatusCode.RequestTimeout) || (ex2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout))
                                            {
                                                result = CONST_TIMEOUT; //タイムアウト
                                            }
                                            else if (((int)ex2.StatusCode) >= 400)
                                            {
                                                if (ex2.StatusCode == System.Net.HttpStatusCode.NotFound)
                                                {
                                                    result = CONST_BAD; //見つからない
                                                }
                                                else
                                                {
                                                    result = CONST_ERROR; //リンク切れ
                                                }
                                            }
                                            else if (((int)ex2.StatusCode) >= 300)
                                            {
                                                result = CONST_REDIRECT; //リダイレクト
                                                redirectURL = upURL;
                                            }
                                            else
                                            {
                                                result = CONST_REDIRECT; //リダイレクト
                                                redirectURL = upURL;
                                            }
                                        }
                                        else
                                        {
                                            // The retry also failed without a status, so the link
                                            // stays △.
                                            result = CONST_HATENA;
                                        }
                                    }
                                    catch (System.Threading.Tasks.TaskCanceledException)
                                    {
                                        // A timeout of the retry is the link's result; another
                                        // failure is written to the parent column, and result stays △.
                                        result = CONST_TIMEOUT; //タイムアウト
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
                        //結果を「△」に置き換える
                        result = CONST_HATENA;
                    }
                }              
                finally
                {
                    // Every path that runs the request ends with a non-empty result, so
                    // btnInform_Click counts this row as done once it is written.
                    if (result == "")
                    {
                        result = CONST_HATENA;
                    }

                    res = null;
                }              
                
            }
            

            //データロック
            // DoCheck runs on pool threads, so the results are written and the progress refreshed on
            // the UI thread, which owns the grid bound to _dt. The writer lock is taken there, so no
            // task waits on it while the grid repaints, and no task reads a row while it is filled.
            try
            {
                // 委譲の登録
                this.Invoke(new delProgress(() =>
                {
                    // Invoke blocks this task until the UI thread has run the lambda, so rows are
                    // written one at a time, in the order their checks finish.
                    rwl.AcquireWriterLock(CONST_TIMEOUT_ASYNC);
                    try
                    {
                        dr[CONST_RESULT_COLUMN_INDEX] = result;
                        dr[CONST_TITLE_COLUMN_INDEX] = strOriginTitle;
                        // An empty redirectURL leaves the column as it was, which for a fresh row
                        // is DBNull.
                        if (redirectURL != string.Empty)
                        {
                            dr[CONST_REDIRECT_URL_COLUMN_INDEX] = redirectURL;
                        }

                        // The parent columns are always written, as empty strings when no probe
                        // ran.
                        dr[CONST_UPPER_TITLE_COLUMN_INDEX] = strTitle;
                        dr[CONST_UPPER_URL_COLUMN_INDEX] = upURL;
                        dr[CONST_UPPER_RESULT_COLUMN_INDEX] = upResult;

                        // Runs btnInform_Click while the writer lock is still held. The progress
                        // update and, for the last row, Completed therefore finish before any
                        // other result is written.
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

            }

            // The row becomes the task's result. If Invoke or the lock threw, for example because
            // the form is already closed, the catch above has dropped the write and the row is
            // returned unfilled.
            return dr;
        }

        private DataRow DoCheck_OLD(DataRow dr)
        {
            
            string result = string.Empty;

            string url = string.Empty;

            rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
            try
            {
                if (_canceled) return dr;

                url = dr[CONST_URL_COLUMN_INDEX].ToString();
            }        
            finally
            {
                rwl.ReleaseReaderLock();
            }

            string upURL = string.Empty;
            string upResult = string.Empty;
            string redirectURL = string.Empty;
            string strContent = string.Empty;

            Regex rTitle = new Regex(REGEX_GET_TITLE, RegexOptions.IgnoreCase);
            string strTitle = string.Empty;
            string strOriginTitle = string.Empty;

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Timeout = this.TimeoutPeriod;

            HttpWebResponse res = null;
            Stream st = null;
            StreamReader sr = null;


            try
            {
                res = (HttpWebResponse)req.GetResponse();
                while(true)
                {
                    st = res.GetResponseStream();
                    if (st != null)
                    {
                        sr = new StreamReader(st);
                        if (sr != null)
                        {
                            break;
                        }
                    }
                }
                
                if (res != null)
                {
                    //404エラーかどうかをチェック
                    if ((res.StatusCode == System.Net.HttpStatusCode.RequestTimeout) || (res.StatusCode == System.Net.HttpStatusCode.GatewayTimeout))
                    {
                        result = CONST_TIMEOUT; //タイムアウト
                    }
                    else if (((int)res.StatusCode) >= 400)
                    { 
                        result = CONST_BAD; //見つからない
                        redirectURL = res.StatusDescription;

                        if (CheckUpDirectory)
                        {
                            //リンク切れなら、上の階層のURLを探す
                            Regex rpath = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                            Match m = rpath.Match(url);

                            string path = string.Empty;

                            if (m.Success)
                            {
                                upURL = m.Groups["host"].ToString();        //host
                                path = m.Groups["path"].ToString();

                                int n = path.LastIndexOf("/");
                                if (n >= 0)
                                {
                                    //まずは末尾の「/」を切り落とす
                                    path = path.Substring(0, n);

                                    //次の末尾に「/」があれば、切り落とす　本当の親フォルダを探す。
                                    int m2 = path.LastIndexOf("/");
                                    if (m2 >= 0)
                                    {
                                        path = path.Substring(0, m2);
                                    }
                                }
                            }

                            upURL += path;
                            if (upURL == url)
                            {
                                //上の階層のURLのチェックはしなくていいので、処理をスキップ
                                upResult = result;
                            }
                            else
                            {
                                //上の階層のURLをチェック
                                HttpWebRequest req2 = (HttpWebRequest)WebRequest.Create(upURL);
                                req2.Timeout = this.TimeoutPeriod;

                                HttpWebResponse res2 = null;
                                Stream st2 = null;
                                StreamReader sr2 = null;

                                try
                                {
                                    res2 = (HttpWebResponse)req2.GetResponse();
                                    while (true)
                                    {
                                        st2 = res2.GetResponseStream();
                                        if (st2 != null)
                                        {
                                            sr2 = new StreamReader(st2);
                                            if (sr2 != null)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                        
                                    if (res2 != null)
                                    {
                                        if ((res2.StatusCode == System.Net.HttpStatusCode.RequestTimeout) || (res2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout))
                                        {
                                            upResult = CONST_TIMEOUT; //タイムアウト
                                        }
                                        else if (((int)res2.StatusCode) >= 400)
                                        {
                                            upResult = CONST_BAD; //見つからない
                                        }
                                        else if (((int)res2.StatusCode) >= 300)
                                        {
                                            upResult = CONST_REDIRECT; //リダイレクト
                                        }
                                        else if (res2.ResponseUri.AbsoluteUri == upURL)
                                        {
                                            upResult = CONST_OK;

                                            strContent = sr2.ReadToEnd();
                                            Match m2 = rTitle.Match(strContent);
                                            if (m2.Success)
                                            {
                                                strTitle = m2.Groups["t"].Value;
                                            }
                                            else
                                            {
                                                strTitle = "タイトルを取得できませんでした。";
                                            }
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
                                catch (System.Net.WebException exUp)
                                {
                                    HttpWebResponse resUp = ((HttpWebResponse)exUp.Response);

                                    if (resUp != null)
                                    {
                                        //404エラーかどうかをチェック
                                        if ((resUp.StatusCode == System.Net.HttpStatusCode.RequestTimeout) || (resUp.StatusCode == System.Net.HttpStatusCode.GatewayTimeout))
                                        {
                                            upResult = CONST_TIMEOUT; //タイムアウト
                                        }
                                        else if (((int)resUp.StatusCode) >= 400)
                                        {
                                            upResult = CONST_BAD; //見つからない
                                        }
                                        else if (((int)resUp.StatusCode) >= 300)
                                        {
                                            upResult = CONST_REDIRECT; //リダイレクト
                                        }                                
                                        else if (resUp.ResponseUri.AbsoluteUri == upURL)
                                        {
                                            upResult = CONST_OK;
                                        }
                                        else
                                        {
                                            upResult = CONST_REDIRECT; //リダイレクト
                                        }
                                    }
                                    else
                                    {
                                        upResult = CONST_HATENA;
                                    }

                                    //リソースを解放する
                                    if (resUp != null)
                                    {
                                        resUp.Close();
                                    }
                                }
                                finally
                                {
                                    if (sr2 != null)
                                        sr2.Close();
                                    if (res2 != null)
                                        res2.Close();
                                }
                            }
                        }
                    }
                    else if (((int)res.StatusCode) >= 300)
                    {
                        redirectURL = res.ResponseUri.AbsoluteUri;
                        result = CONST_REDIRECT; //リダイレクト
                    }
                    else
                    {
                        if (res.ResponseUri.AbsoluteUri == url)
                        {
                            result = CONST_OK;
                        }
                        else
                        {
                            result = CONST_REDIRECT; //リダイレクト
                            redirectURL = res.ResponseUri.AbsoluteUri;
                        }

                        strContent = sr.ReadToEnd();
                        Match m2 = rTitle.Match(strContent);
                        if (m2.Success)
                        {
                            strOriginTitle = m2.Groups["t"].Value;
                        }
                        else
                        {
                            strOriginTitle = "タイトルを取得できませんでした。";
                        }
                    }
                }
                else
                {
                    result = CONST_HATENA;
                }

                if(sr != null )sr.Close();
            }
            catch (System.Net.WebException ex)
            {
                HttpWebResponse res2 = ((HttpWebResponse)ex.Response);

                if (res2 != null)
                {
                    if(((int)res2.StatusCode) >= 400)
                    {
                        result = CONST_BAD;
                        redirectURL = res2.StatusDescription;

                        if (CheckUpDirectory)
                        {
                            //リンク切れなら、上の階層のURLを探す
                            Regex rpath = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                            Match m = rpath.Match(url);

                            string path = string.Empty;

                            if (m.Success)
                            {
                                upURL = m.Groups["host"].ToString();        //host
                                path = m.Groups["path"].ToString();

                                int n = path.LastIndexOf("/");
                                if (n >= 0)
                                {
                                    //まずは末尾の「/」を切り落とす
                                    path = path.Substring(0, n);

                                    //次の末尾に「/」があれば、切り落とす　本当の親フォルダを探す。
                                    int m2 = path.LastIndexOf("/");
                                    if (m2 >= 0)
                                    {
                                        path = path.Substring(0, m2);
                                    }

                                    path += "/";

                                }
                            }

                            upURL += path;
                            if (upURL == url)
                            {
                                //上の階層のURLのチェックはしなくていいので、処理をスキップ
                                upResult = result;
                            }
                            else
                            {
                                //上の階層のURLをチェック
                                HttpWebRequest req2 = (HttpWebRequest)WebRequest.Create(upURL);
                                req2.Timeout = this.TimeoutPeriod;

                                HttpWebResponse res3 = null;
                                Stream st2 = null;
                                StreamReader sr2 = null;

                                try
                                {
                                    res3 = (HttpWebResponse)req2.GetResponse();
                                    while (true)
                                    {
                                        st2 = res3.GetResponseStream();
                                        if (st2 != null)
                                        {
                                            sr2 = new StreamReader(st2);
                                            if (sr2 != null)
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    if (res3 != null)
                                    {
                                        //404エラーかどうかをチェック
                                        if ((res3.StatusCode == System.Net.HttpStatusCode.RequestTimeout) || (res3.StatusCode == System.Net.HttpStatusCode.GatewayTimeout))
                                        {
                                            upResult = CONST_TIMEOUT; //タイムアウト
                                        }
                                        else if (((int)res3.StatusCode) >= 400)
                                        {
                                            upResult = CONST_BAD; //見つからない
                                        }
                                        else if (((int)res3.StatusCode) >= 300)
                                        {
                                            upResult = CONST_REDIRECT; //リダイレクト
                                        }
                                        else if (res3.ResponseUri.AbsoluteUri == upURL)
                                        {
                                            upResult = CONST_OK;

                                            strContent = sr2.ReadToEnd();
                                            Match m2 = rTitle.Match(strContent);
                                            if (m2.Success)
                                            {
                                                strTitle = m2.Groups["t"].Value;
                                            }
                                            else
                                            {
                                                strTitle = "タイトルを取得できませんでした。";
                                            }
                                            strContent = string.Empty;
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
                                catch (System.Net.WebException exUp)
                                {
                                    HttpWebResponse resUp = ((HttpWebResponse)exUp.Response);

                                    if (resUp != null)
                                    {
                                        //404エラーかどうかをチェック
                                        if ((resUp.StatusCode == System.Net.HttpStatusCode.RequestTimeout) || (resUp.StatusCode == System.Net.HttpStatusCode.GatewayTimeout))
                                        {
                                            result = CONST_TIMEOUT; //タイムアウト
                                        }
                                        else if (((int)resUp.StatusCode) >= 400)
                                        {
                                            upResult = CONST_BAD; //見つからない
                                        }
                                        else if (((int)resUp.StatusCode) >= 300)
                                        {
                                            upResult = CONST_REDIRECT; //リダイレクト
                                        }
                                        else if (resUp.ResponseUri.AbsoluteUri == upURL)
                                        {
                                            upResult = CONST_OK;
                                        }
                                        else
                                        {
                                            upResult = CONST_REDIRECT; //リダイレクト
                                        }
                                    }
                                    else
                                    {
                                        upResult = CONST_HATENA;
                                    }

                                    //リソースを解放する
                                    if (resUp != null)
                                    {
                                        resUp.Close();
                                    }
                                }
                                finally
                                {
                                    if (sr2 != null)
                                        sr2.Close();
                                    if (res3 != null)
                                        res3.Close();
                                }
                            }
                        }
                    }
                    else if (((int)res2.StatusCode) >= 300)
                    {
                        redirectURL = res2.ResponseUri.AbsoluteUri;
                        result = CONST_REDIRECT; //リダイレクト
                    }
                    else if (res2.ResponseUri.AbsoluteUri == url)
                    {
                        result = CONST_OK;
                    }
                    else
                    {
                        result = CONST_REDIRECT; //リダイレクト
                        redirectURL = res2.ResponseUri.AbsoluteUri;
                    }        
                }
                else
                {
                    result = CONST_HATENA;
                    redirectURL = ex.Message;
                }

                if (res2 != null)
                {
                    //リソースを解放する
                    res2.Close();
                }
                
            }
            finally
            {
                if (sr != null)
                    sr.Close();
                if (res != null)
                    res.Close();
            }

            //データロック
            rwl.AcquireWriterLock(CONST_TIMEOUT_ASYNC);

            try
            {
                dr[CONST_RESULT_COLUMN_INDEX] = result;
                dr[CONST_TITLE_COLUMN_INDEX] = strOriginTitle;
                if (redirectURL != string.Empty)
                {
                    dr[CONST_REDIRECT_URL_COLUMN_INDEX] = redirectURL;
                }

                dr[CONST_UPPER_TITLE_COLUMN_INDEX] = strTitle;
                dr[CONST_UPPER_URL_COLUMN_INDEX] = upURL;
                dr[CONST_UPPER_RESULT_COLUMN_INDEX] = upResult;

                if (this.InvokeRequired)
                {
                    // 委譲の登録
                    this.Invoke(new delProgress(MyDelegate), null);                   
                }

            }
            finally
            {
                
                rwl.ReleaseWriterLock();
            }

            return dr;
        }

        /// <summary>
        /// 正常終了
        /// </summary>
        private void Completed()
        {
            // Recolors every grid row by its Result and re-enables the controls that
            // btnStart_Click disabled. It is reached from btnInform_Click when no row is blank,
            // from btnStart_Click with an empty table, and from btnCancel_Click.
            int badCount = 0;
            int survived = 0;

            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                // Value.ToString() gives an empty string for a row that was never checked. That
                // matches no symbol, so the row stays uncolored, as ○ rows do.
                if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    badCount++;
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Pink;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    survived++;
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightYellow;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                {
                    // 淡緑
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightGreen;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    // 淡青
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Aqua;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
                {
                    // サーモン色
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightSalmon;
                    }
                }
            }

            // Only × rows are counted as broken. E, T and △ rows are colored but not included in
            // this number.
            lblErrorNumber.Text = "チェック完了！ " + dataGridView1.Rows.Count.ToString() + "件中" + badCount.ToString() + "件がリンク切れ";


            // Removal is enabled only here, so it always works on the results of a finished or
            // cancelled check.
            btnRemove.Enabled = true;

            //背景色変更後、画面を更新する
            dataGridView1.Update();

            // btnStart stays disabled. Another run needs a file load or a de-duplication, and both
            // re-enable it.
            dataGridView1.Enabled = true;
            btnClose.Enabled = true;
            btnOption.Enabled = true;
            btnFile.Enabled = true;
            btnDuplication.Enabled = true;
        }

        /// <summary>
        /// Handles clicks on link and checkbox cells. The grid is read-only, so the stay, delete
        /// and not-replace boxes change only because this handler flips their bound bool. Links are
        /// passed to Process.Start, and the catch retries through the shell, which also lets a file
        /// path open.
        /// </summary>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                //URLをクリック
                if (e.RowIndex >= 0 &&
                dataGridView1.Columns[e.ColumnIndex].DataPropertyName == this.CONST_URL_COLUMN_NAME)
                {
                    // Process.Start(string) does not use the shell by default on modern .NET, so a
                    // URL here throws, and the catch below opens it with UseShellExecute set to
                    // true.
                    Process.Start(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());
                }
                else if (e.RowIndex >= 0 &&
                dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_REDIRECT_URL_COLUMN_NAME)
                {
                    //リダイレクトURLをクリック
                    if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty)
                    {
                        // Only values beginning with http are opened. Reason phrases, status names
                        // and exception messages stored in this column are ignored.
                        if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                        {
                            Process.Start(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());
                        }
                    }
                }
                else if (e.RowIndex >= 0 &&
                   dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_UPPER_URL_COLUMN_NAME)
                {
                    //上の階層のURLをクリック
                    if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty)
                    {
                        if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                        {
                            Process.Start(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString());
                        }   
                    }
                }
                else if (e.RowIndex >= 0 &&
                dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_STAY_COLUMN_NAME)
                {
                    //「残す」チェックボックスをクリック
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !((bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                }
                else if (e.RowIndex >= 0 &&
                dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_DELETE_COLUMN_NAME)
                {
                    //「削除」チェックボックスをクリック
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !((bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                }
                else if (e.RowIndex >= 0 &&
                dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_NOT_REPLACE_COLUMN_NAME)
                {
                    //「置き換えない」チェックボックスをクリック
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !((bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                }
            }
            catch
            {
                //ファイルパスでもOKにする
                Process.Start(new ProcessStartInfo(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()) { UseShellExecute = true });
            }
            
        }

        /// <summary>
        /// Edits the loaded text and overwrites the file. It first deletes URLs by flag or result,
        /// then, if ReplaceRedirect is on, swaps redirected URLs for their targets. Only the URL
        /// text is taken out; the quotes and tags around it stay.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Only Remove and File are re-enabled at the end, so a new check or a de-duplication
            // needs the file loaded again.
            btnRemove.Enabled = false;
            btnStart.Enabled = false;
            btnFile.Enabled = false;
            btnDuplication.Enabled = false;

            // Rows are taken in grid order and the first matching branch wins. A ticked delete box
            // removes the link whatever its result, and a ticked stay box blocks removal in every
            // branch.
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                //リンクを削除
                if ((bool)dataGridView1.Rows[i].Cells[CONST_DELETE_COLUMN_NAME].Value && !(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                {
                    Regex r = new Regex(@"(?<=[><""'"+"\n\r" + @"\p{Z}])" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"(?=[><""'" + "\n\r"+ @"\p{Z}])");                  
                    _strBookmark = r.Replace(this._strBookmark, "");
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    //リンク切れを削除
                    if (!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                    {
                        // × rows are removed unless kept; the options below add △, E and T rows.
                        Regex r = new Regex(@"(?<=[><""'" + "\n\r" + @"\p{Z}])" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"(?=[><""'" + "\n\r" + @"\p{Z}])");
                        _strBookmark = r.Replace(this._strBookmark, "");
                    }
                }
                else if (this.DeleteHatena && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    //確認不能を削除
                    if (!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                    {
                        // △ rows are removed only when DeleteHatena is set.
                        Regex r = new Regex(@"(?<=[><""'" + "\n\r" + @"\p{Z}])" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"(?=[><""'" + "\n\r" + @"\p{Z}])");
                        _strBookmark = r.Replace(this._strBookmark, "");
                    }
                }
                else if (this.DeleteError && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
                {
                    //エラーを削除
                    if (!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                    {
                        // E rows are removed only when DeleteError is set.
                        Regex r = new Regex(@"(?<=[><""'" + "\n\r" + @"\p{Z}])" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"(?=[><""'" + "\n\r" + @"\p{Z}])");
                        _strBookmark = r.Replace(this._strBookmark, "");
                    }
                }
                else if (this.DeleteTimeout && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    //タイムアウトを削除
                    if (!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                    {
                        // T rows are removed only when DeleteTimeout is set.
                        Regex r = new Regex(@"(?<=[><""'" + "\n\r" + @"\p{Z}])" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"(?=[><""'" + "\n\r" + @"\p{Z}])");
                        _strBookmark = r.Replace(this._strBookmark, "");
                    }
                }
            }

            // Runs after all removals, so a URL deleted above has no occurrence left to replace.
            if (this.ReplaceRedirect)
            {
                //「置き換えない」のチェックボックスがONでは無い、かつ、リダイレクトの時は置き換え
                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                {
                    // Rows whose not-replace box is ticked keep their URL even when the result is
                    // R.
                    if (this.ReplaceRedirect && !(bool)dataGridView1.Rows[i].Cells[CONST_NOT_REPLACE_COLUMN_NAME].Value && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                    {
                        // As in the removals above, the delimiter lookarounds match the whole URL only,
                        // so a longer URL that starts with it stays; "$" in the new URL is doubled so
                        // that it is written as it is.
                        Regex r = new Regex(@"(?<=[><""'" + "\n\r" + @"\p{Z}])" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + @"(?=[><""'" + "\n\r" + @"\p{Z}])");
                        // The target is read by index 7, which is the RedirectURL grid column only
                        // while the grid's column order matches the table's.
                        _strBookmark = r.Replace(this._strBookmark, dataGridView1.Rows[i].Cells[CONST_REDIRECT_URL_COLUMN_INDEX].Value.ToString().Replace("$", "$$"));
                    }
                }
            }
            

            //テキストファイルに保存する

            string file = this.FilePath;
            StreamWriter sw = null;

            try
            {
                // Overwrites FilePath with the edited text in FileEncoding. The false argument
                // truncates the file instead of appending to it.
                sw = new StreamWriter(file, false, FileEncoding);

                sw.Write(this._strBookmark);
                sw.Flush();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.GCONST_ERROR);
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }

            MessageBox.Show(CONST_COMPLETED_DELETE, Properties.Resources.GCONST_INFORMATION);
            btnRemove.Enabled = true;
            btnFile.Enabled = true;
        }

        /// <summary>
        /// タイムアウト値を取得・設定
        /// </summary>
        public int TimeoutPeriod { get; set; }

        /// <summary>
        /// リンク切れの時、上の階層をチェックするか取得・設定
        /// </summary>
        public bool CheckUpDirectory { get; set; }

        /// <summary>
        /// チェックに失敗したはてなリンクを削除するかを取得・設定
        /// </summary>
        public bool DeleteHatena { get; set; }

        /// <summary>
        /// エラーリンクを削除するかを取得・設定
        /// </summary>
        public bool DeleteError { get; set; }

        /// <summary>
        /// タイムアウトのリンクを削除するかを取得・設定
        /// </summary>
        public bool DeleteTimeout { get; set; }

        /// <summary>
        /// リダイレクトリンクで置き換えるかを取得・設定
        /// </summary>
        public bool ReplaceRedirect { get; set; }

        /// <summary>
        /// Shows the options form modally. The using declaration disposes it when this handler
        /// returns.
        /// </summary>
        private void btnOption_Click(object sender, EventArgs e)
        {
            using frmOption f = new frmOption();
            f.ShowDialog(this);
        }

        /// <summary>
        /// チェック対象ファイルのパスを取得・設定
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// チェック対象ファイルのエンコーディングを取得・設定
        /// </summary>
        public Encoding FileEncoding { get; set; }

        /// <summary>
        /// Shows frmFileSetting, then loads the file if FilePath is not empty and FileEncoding is
        /// set. Loading clears the old rows and counts, reads the whole file, makes one row per URL
        /// match, tallies repeats and binds the table to the grid.
        /// </summary>
        private void btnFile_Click(object sender, EventArgs e)
        {
            string s = string.Empty;

            using var frmFileSetting = new frmFileSetting();
            frmFileSetting.ShowDialog(this);


            // An empty path or a null FileEncoding leaves the current data in place and disables
            // Start.
            if (FilePath != string.Empty && FileEncoding != null)
            {
                //リンクを再読み込みする前にデータを消す
                _dt.Clear();
                // Without clearing, a second load would add its rows and counts to the first
                // file's.
                _dicURL.Clear();
                _duplicationCount = 0;

                string file = this.FilePath;
                StreamReader sr = null;

                try
                {
                    sr = new StreamReader(file, FileEncoding);
                    // The whole file is held in memory. The same text is searched for links and
                    // kept for later edits.
                    s = sr.ReadToEnd();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, Properties.Resources.GCONST_ERROR);
                    return;
                }
                finally
                {
                    // This runs even when reading fails, so a failed read leaves the stored text
                    // empty, with the table already cleared, before the method returns.
                    this._strBookmark = s;
                    if (sr != null)
                        sr.Close();
                }

                //リンク一覧を作成する
                Regex r = new Regex(URL_PATH);
                // Each match, duplicates included, becomes a row in file order.
                _mcMain = r.Matches(s);

                DataRow dr = null;
                foreach (Match m in _mcMain)
                {
                    dr = _dt.NewRow();

                    rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
                    try
                    {
                        dr = _dt.NewRow();
                        // Only the URL is set. The flags take their false defaults, and the text
                        // columns stay DBNull until a check writes them.
                        dr[CONST_URL_COLUMN_INDEX] = m.Value.ToString();
                    }
                    finally
                    {
                        rwl.ReleaseReaderLock();
                    }
                    _dt.Rows.Add(dr);
                }

                //リンクの重複を調べる
                foreach (DataRow dr2 in _dt.Rows)
                {
                    // The tally is by exact text, so the http and https forms of a link, or a link
                    // with and without a trailing slash, count as different URLs.
                    if (_dicURL.ContainsKey(dr2[CONST_URL_COLUMN_INDEX].ToString()))
                    {
                        _dicURL[dr2[CONST_URL_COLUMN_INDEX].ToString()] = _dicURL[dr2[CONST_URL_COLUMN_INDEX].ToString()] + 1;
                    }
                    else
                    {
                        _dicURL.Add(dr2[CONST_URL_COLUMN_INDEX].ToString(), 1);
                    }
                }

                //リンクの重複数をデータにセットする
                foreach (DataRow dr2 in _dt.Rows)
                {
                    // Every row of a repeated URL shows the same total; a URL found three times
                    // shows 3 on all three rows.
                    dr2[CONST_DUPLICATION_COUNT] = _dicURL[dr2[CONST_URL_COLUMN_INDEX].ToString()].ToString();
                }

                //重複の数をカウント
                foreach (string strKey in _dicURL.Keys)
                {
                    // Counts only the extra copies. For a text with a, b, a, a the tally is {a: 3,
                    // b: 1}, which gives 2 + 0 = 2.
                    _duplicationCount += _dicURL[strKey] - 1;
                }
                lblErrorNumber.Text = "重複数は" + _duplicationCount.ToString() + "件です";

                // Binding maps the table's columns onto the designer's grid columns by
                // DataPropertyName.
                this.dataGridView1.DataSource = _dt;

                // Start and de-duplication become available only after a load that got this far.
                btnStart.Enabled = true;
                btnDuplication.Enabled = true;
            }
            else
            {
                btnStart.Enabled = false;
            }
        }

        /// <summary>
        /// Sorting the bound grid rebuilds its rows, so the colors are reapplied from each row's
        /// Result with the same mapping as Completed.
        /// </summary>
        private void dataGridView1_Sorted(object sender, EventArgs e)
        {
            //ソートしたらセルの色を反映させる

            int badCount = 0;
            int survived = 0;

            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    //ピンク　リンク切れ
                    badCount++;
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Pink;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    //薄黄色　生存以外
                    survived++;
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightYellow;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                {
                    // 淡緑
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightGreen;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    // 淡青
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Aqua;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
                {
                    // サーモン色
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightSalmon;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the table and disposes the shared handler when the form closes.
        /// </summary>
        private void frmFile_FormClosed(object sender, FormClosedEventArgs e)
        {
            this._dt.Clear();

            // The handler is disposed here rather than with each client, because every client was
            // created with disposeHandler false.
            handler.Dispose();
        }

        /// <summary>
        /// Parameterless delegate type used to hand work to Control.Invoke.
        /// </summary>
        private delegate void delProgress();

        /// <summary>
        /// Reached through Invoke from the checks, so it runs on the UI thread after a row's
        /// results are stored.
        /// </summary>
        private void MyDelegate()
        {
            btnInform_Click(this, new EventArgs());
        }

        /// <summary>
        /// Recounts the blank results across the whole table on each call. With 10 rows of which 3
        /// are written, c is 7, the bar shows 3 of 10, and the label reports 7 of 10 remaining.
        /// </summary>
        private void btnInform_Click(object sender, EventArgs e)
        {
            int c = 0;

            for (int i = 0; i < _dt.Rows.Count; i++)
            {
                // DBNull.ToString() is empty, so rows that were never written are counted here.
                if (_dt.Rows[i][CONST_RESULT_COLUMN_NAME].ToString() == "")
                {
                    c++;
                }
            }

            //プログレスバーを進める
            this.prgBar.Value = this.prgBar.Maximum - c;

            this.lblErrorNumber.Text = _dt.Rows.Count.ToString() + "件中残り" + c.ToString() + "件";

            // c reaches 0 when the last row is written. After a cancel, every late write also ends
            // here, so Completed can run more than once in a cancelled run.
            if (c == 0 || _canceled)
            {
                Completed();
            }

            // Repaints at once, since this runs inside an Invoke made from a pool-thread check.
            dataGridView1.Update();
        }

        /// <summary>
        /// Removes repeated URLs from the text so that one copy of each is left, writes the file,
        /// then reloads it so the grid shows the saved state with fresh, unchecked rows.
        /// </summary>
        private void btnDuplication_Click(object sender, EventArgs e)
        {
            btnDuplication.Enabled = false;
            btnRemove.Enabled = false;
            btnStart.Enabled = false;
            btnFile.Enabled = false;

            foreach (string strKey in _dicURL.Keys)
            {
                // Regex.Replace with a count replaces only the first matches. A URL found 3 times
                // gets a count of 2, so its first two delimited copies are removed and the last
                // one stays.
                if (_dicURL[strKey] > 1)
                {
                    Regex r = new Regex(@"(?<=[><""'"+"\n\r" + @"\p{Z}])" + Regex.Escape(strKey) + @"(?=[><""'" + "\n\r" + @"\p{Z}])");
                    _strBookmark = r.Replace(this._strBookmark, "", _dicURL[strKey] - 1);
                }
            }

            //テキストファイルに保存する
            string file = this.FilePath;
            StreamWriter sw = null;

            try
            {
                // Overwrites FilePath with the edited text in FileEncoding, truncating the old
                // content.
                sw = new StreamWriter(file, false, FileEncoding);
                sw.Write(this._strBookmark);
                sw.Flush();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.GCONST_ERROR);
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }

            MessageBox.Show(CONST_CLEAR_DUPLICATION, Properties.Resources.GCONST_INFORMATION);

            // State is rebuilt from the file on disk, not from the edited text, so the grid shows
            // exactly what was saved. If the write failed, the old file is reloaded.
            _dt.Clear();

            _dicURL.Clear();
            _duplicationCount = 0;


            //==ここからファイルを再読込み=======================================================================


            string s = "";
            StreamReader sr2 = null;

            try
            {
                // This reload repeats btnFile_Click's loading steps; a change to one needs the
                // same change in the other.
                sr2 = new StreamReader(file, FileEncoding);

                s = sr2.ReadToEnd();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Properties.Resources.GCONST_ERROR);
                return;

            }
            finally
            {
                // As in btnFile_Click, a failed read leaves the stored text empty.
                this._strBookmark = s;
                if (sr2 != null)
                    sr2.Close();
            }

            //リンク一覧を作成する
            Regex r2 = new Regex(URL_PATH);
            _mcMain = r2.Matches(s);

            DataRow dr2 = null;
            foreach (Match m in _mcMain)
            {
                dr2 = _dt.NewRow();

                rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
                try
                {
                    dr2 = _dt.NewRow();
                    dr2[CONST_URL_COLUMN_INDEX] = m.Value.ToString();
                }
                finally
                {
                    rwl.ReleaseReaderLock();
                }

                _dt.Rows.Add(dr2);
                
            }

            //リンクの重複を調べる
            foreach (DataRow dr3 in _dt.Rows)
            {
                if (_dicURL.ContainsKey(dr3[CONST_URL_COLUMN_INDEX].ToString()))
                {
                    _dicURL[dr3[CONST_URL_COLUMN_INDEX].ToString()] = _dicURL[dr3[CONST_URL_COLUMN_INDEX].ToString()] + 1;
                }
                else
                {
                    _dicURL.Add(dr3[CONST_URL_COLUMN_INDEX].ToString(), 1);
                }
            }

            //リンクの重複数をデータにセットする
            foreach (DataRow dr3 in _dt.Rows)
            {
                dr3[CONST_DUPLICATION_COUNT] = _dicURL[dr3[CONST_URL_COLUMN_INDEX].ToString()].ToString();
            }

            //重複の数をカウント
            foreach (string strKey in _dicURL.Keys)
            {
                _duplicationCount += _dicURL[strKey] - 1;
            }
            lblErrorNumber.Text = "重複数は" + _duplicationCount.ToString() + "件です";

            //データグリッドビューにバインド
            this.dataGridView1.DataSource = _dt;

            //操作を有効に戻す
            btnDuplication.Enabled = true;
            // Remove stays disabled because the new rows carry no results yet.
            btnStart.Enabled = true;
            btnFile.Enabled = true;
        }

        /// <summary>
        /// Stops rows that have not yet started, and closes the run after a one-second pause.
        /// Checks already past the cancel test still finish and write their results.
        /// </summary>
        private async void btnCancel_Click(object sender, EventArgs e)
        {
            _canceled = true;

            // The await keeps the UI thread free, so results invoked during this second can still
            // be written before Completed recolors the grid.
            await Task.Delay(1000);

            // Rows that never ran keep a blank Result and are left uncolored.
            Completed();
        }

        /// <summary>
        /// Disposes the designer components when disposing. The shared HTTP handler is disposed
        /// separately in frmFile_FormClosed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFile));
            this.pnlMenu = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnDuplication = new System.Windows.Forms.Button();
            this.btnFile = new System.Windows.Forms.Button();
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
            this.pnlMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            //
            // pnlMenu
            //
            this.pnlMenu.Controls.Add(this.btnCancel);
            this.pnlMenu.Controls.Add(this.btnDuplication);
            this.pnlMenu.Controls.Add(this.btnFile);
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
            this.pnlMenu.TabIndex = 2;
            //
            // btnCancel
            //
            this.btnCancel.Location = new System.Drawing.Point(93, 12);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 11;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // btnDuplication
            //
            this.btnDuplication.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDuplication.Enabled = false;
            this.btnDuplication.ForeColor = System.Drawing.Color.DarkOrange;
            this.btnDuplication.Location = new System.Drawing.Point(1052, 12);
            this.btnDuplication.Name = "btnDuplication";
            this.btnDuplication.Size = new System.Drawing.Size(75, 23);
            this.btnDuplication.TabIndex = 10;
            this.btnDuplication.Text = "重複の解消";
            this.btnDuplication.UseVisualStyleBackColor = true;
            this.btnDuplication.Click += new System.EventHandler(this.btnDuplication_Click);
            //
            // btnFile
            //
            this.btnFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnFile.Location = new System.Drawing.Point(901, 12);
            this.btnFile.Name = "btnFile";
            this.btnFile.Size = new System.Drawing.Size(83, 23);
            this.btnFile.TabIndex = 9;
            this.btnFile.Text = "ファイルを指定";
            this.btnFile.UseVisualStyleBackColor = true;
            this.btnFile.Click += new System.EventHandler(this.btnFile_Click);
            //
            // btnOption
            //
            this.btnOption.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOption.Location = new System.Drawing.Point(989, 12);
            this.btnOption.Name = "btnOption";
            this.btnOption.Size = new System.Drawing.Size(58, 23);
            this.btnOption.TabIndex = 8;
            this.btnOption.Text = "オプション";
            this.btnOption.UseVisualStyleBackColor = true;
            this.btnOption.Click += new System.EventHandler(this.btnOption_Click);
            //
            // ckbCheckUpDirectory
            //
            this.ckbCheckUpDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ckbCheckUpDirectory.AutoSize = true;
            this.ckbCheckUpDirectory.Location = new System.Drawing.Point(634, 15);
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
            this.ckbHatena.Location = new System.Drawing.Point(821, 15);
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
            this.btnStart.Enabled = false;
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
            this.prgBar.TabIndex = 5;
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
            this.UpURL});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 75);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowTemplate.Height = 21;
            this.dataGridView1.Size = new System.Drawing.Size(1218, 214);
            this.dataGridView1.TabIndex = 6;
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
            // frmFile
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1218, 289);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.prgBar);
            this.Controls.Add(this.pnlMenu);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmFile";
            this.Text = "ファイル用画面";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmFile_FormClosed);
            this.Load += new System.EventHandler(this.frmFile_Load);
            this.pnlMenu.ResumeLayout(false);
            this.pnlMenu.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private IContainer components;
        private Panel pnlMenu;
        private Button btnOption;
        private CheckBox ckbCheckUpDirectory;
        private CheckBox ckbHatena;
        private Button btnRemove;
        /// <summary>
        /// Shows the duplicate total after a load, the remaining count during a check and the
        /// broken-link total when the check ends.
        /// </summary>
        private Label lblErrorNumber;
        private Button btnClose;
        /// <summary>
        /// Disabled in the designer and enabled only by a file load or a de-duplication.
        /// </summary>
        private Button btnStart;
        /// <summary>
        /// Its Maximum is set to the row count at the start of each run.
        /// </summary>
        private ProgressBar prgBar;
        /// <summary>
        /// Read-only and bound to _dt. Its per-cell styles carry the result colors that Completed
        /// and the Sorted handler set.
        /// </summary>
        private DataGridView dataGridView1;
        private Button btnFile;
        private Button btnDuplication;
        /// <summary>
        /// Never disabled in the shown code, so it can be pressed even when no check is running; it
        /// then calls Completed after the pause.
        /// </summary>
        private Button btnCancel;
        private DataGridViewTextBoxColumn Duplication;
        /// <summary>
        /// The three checkbox columns are read-only, so their values change only through
        /// dataGridView1_CellContentClick.
        /// </summary>
        private DataGridViewCheckBoxColumn StayFlag;
        private DataGridViewCheckBoxColumn DeleteFlag;
        private DataGridViewCheckBoxColumn NotReplaceFlag;
        /// <summary>
        /// Named like the table column, which the Cells[CONST_RESULT_COLUMN_NAME] lookups rely on.
        /// </summary>
        private DataGridViewTextBoxColumn Result;
        private DataGridViewTextBoxColumn MyTitle;
        /// <summary>
        /// Link columns raise CellContentClick when their text is clicked, and that handler opens
        /// the address.
        /// </summary>
        private DataGridViewLinkColumn URL;
        private DataGridViewLinkColumn RedirectURL;
        private DataGridViewTextBoxColumn UpResult;
        private DataGridViewTextBoxColumn UpTitle;
        private DataGridViewLinkColumn UpURL;
    }

}
