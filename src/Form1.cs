/*
 * Loads each .URL shortcut under the user's Favorites folder into the DataTable _dt bound to the
 * grid, with its URL, file-name title, path and a per-URL duplicate count. Start queues one pool
 * task per row. Each task requests the URL, marks it ○, ×, △, R or T, and may probe a parent path
 * or an https form. It writes its findings back on the UI thread under the writer side of rwl.
 * Each write calls btnInform_Click, which moves the progress bar and calls Completed once no row
 * lacks a Result or a cancel is flagged. Remove and Duplication then delete or rewrite shortcut
 * files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FavoriteLinkChecker
{
    public partial class Form1 : Form
    {
        //定数
        //{
        private const string CONST_OK = "○";
        /// <summary>
        /// Written to Result when the status is 400 or above, other than 408 and 504. Completed
        /// counts these rows as broken links and colours them pink. btnRemove_Click deletes their
        /// files unless StayFlag is set.
        /// </summary>
        private const string CONST_BAD = "×";
        /// <summary>
        /// Marks a check that could not be judged, such as no response at all. It is also used when
        /// the https retry answers with an error. btnRemove_Click deletes these rows only when
        /// DeleteHatena is true.
        /// </summary>
        private const string CONST_HATENA = "△";
        /// <summary>
        /// Marks a redirect. Examples are a 3xx status, a final request URI that differs from the
        /// bookmark text, or an https form that answered where http did not. Only rows with this
        /// value are rewritten by the second pass of btnRemove_Click.
        /// </summary>
        private const string CONST_REDIRECT = "R";
        /// <summary>
        /// Marks a timeout: a 408 or 504 status, or the TaskCanceledException that HttpClient
        /// raises when its Timeout elapses.
        /// </summary>
        private const string CONST_TIMEOUT = "T";
        /// <summary>
        /// Default for TimeoutPeriod, set in Form1_Load. DoCheck converts it with
        /// TimeSpan.FromSeconds, so 40 allows each request 40 seconds.
        /// </summary>
        private const int CONST_TIMEOUT_PERIOD = 40;
        //<--

        //条件
        //■起動するブラウザ
        private const string CONST_IE = "iexplore.exe";//Process.Startでの条件
        /// <summary>
        /// Targets for Process.Start when a link cell is clicked. Form1_Load assigns only CONST_IE
        /// to _browser, and dataGridView1_CellContentClick passes _browser as the program with the
        /// URL as its argument.
        /// </summary>
        private const string CONST_EDGE = "microsoft-edge:";//Process.Startでの条件
        private const string CONST_BROWSER = @"C:\Program Files (x86)\Google\Chrome\Application\chrome.exe"; //Chromeのファイルパス

        //■表示メッセージ
        private const string CONST_COMPLETED_DELETE = "削除が終了しました。";
        /// <summary>
        /// Shown by btnDuplication_Click after the extra shortcut files are deleted and before the
        /// table is reloaded.
        /// </summary>
        private const string CONST_CLEAR_DUPLICATION = "データの重複を解消しました。";
        /// <summary>
        /// Shown when a shortcut file cannot be read for a redirect rewrite. btnRemove_Click then
        /// returns at once and leaves the rows after it unprocessed.
        /// </summary>
        private const string CONST_ERROR_READ_FILE = "お気に入りのファイルの読み込みに失敗しました。";
        /// <summary>
        /// Shown when a rewritten shortcut cannot be saved. The method returns at that point in the
        /// same way as on a read failure.
        /// </summary>
        private const string CONST_ERROR_WRITE_FILE = "お気に入りのファイルの書き込みに失敗しました。";
        //■Encoding
        private string BOOKMARKS_ENCODING = "SHIFT_JIS";

        //■ファイルのパス
        private IEnumerable<String> _files = Enumerable.Empty<String>();

        //■正規表現
        private string REGEX_GET_TITLE = "[<]title[>](?<t>[^<]*)[<]/title[>]";

        //■ブラウザ指定
        private string _browser = string.Empty;

        //■DataTable定数
        private readonly string CONST_DUPULICATION_COLUMN_NAME = "Duplication";
        /// <summary>
        /// These names are used three times: for the DataColumns built in Form1_Load, as the
        /// DataPropertyName of the designer grid columns, and for the cell lookups in the handlers.
        /// Renaming one without the others breaks the binding or makes a lookup fail.
        /// </summary>
        private readonly string CONST_STAY_COLUMN_NAME = "StayFlag";
        private readonly string CONST_DELETE_COLUMN_NAME = "DeleteFlag";
        private readonly string CONST_NOT_REPLACE_COLUMN_NAME = "NotReplaceFlag";
        private readonly string CONST_RESULT_COLUMN_NAME = "Result";
        private readonly string CONST_TITLE_COLUMN_NAME = "MyTitle";
        private readonly string CONST_URL_COLUMN_NAME = "URL";
        private readonly string CONST_FILE_NAME_COLUMN_NAME = "Path";
        /// <summary>
        /// RedirectURL holds more than URLs. It can hold a reason phrase, an exception message or a
        /// status name, which is why the click handler opens it only when it starts with "http".
        /// </summary>
        private readonly string CONST_REDIRECT_URL_COLUMN_NAME = "RedirectURL";
        private readonly string CONST_UPPER_RESULT_COLUMN_NAME = "UpResult";
        private readonly string CONST_UPPER_TITLE_COLUMN_NAME = "UpTitle";
        private readonly string CONST_UPPER_URL_COLUMN_NAME = "UpURL";

        /// <summary>
        /// Equal to CONST_RESULT_COLUMN_INDEX, the first column after the duplicate count and the
        /// three flag columns.
        /// </summary>
        private const int CONST_BASE_COLUMN_INDEX = 4;

        /// <summary>
        /// These positions must match the order of _dt.Columns.Add in Form1_Load, because the
        /// integer DataRow indexers used in ReadURLinFiles and DoCheck address columns by that
        /// order. Swapping an Add without changing the constant would write results into the wrong
        /// column.
        /// </summary>
        private const int CONST_DUPLICATION_COUNT = 0;
        //残す列
        private const int CONST_STAY_FLAG = 1;
        //削除列
        private const int CONST_DELETE_FLAG = 2;
        //置き換えない列
        private const int CONST_NOT_REPLACE_FLAG = 3;
        //結果列
        private const int CONST_RESULT_COLUMN_INDEX = 4;
        //タイトル列
        private const int CONST_TITLE_COLUMN_INDEX = 5;
        //URL列
        private const int CONST_URL_COLUMN_INDEX = 6;
        //お気に入りのファイル名列
        private const int CONST_FILE_NAME_COLUMN_INDEX = 7;
        //リダイレクトURL列
        private const int CONST_REDIRECT_URL_COLUMN_INDEX = 8;
        //上の結果列
        private const int CONST_UPPER_RESULT_COLUMN_INDEX = 9;
        //上のタイトル
        private const int CONST_UPPER_TITLE_COLUMN_INDEX = 10;
        //上のURL
        private const int CONST_UPPER_URL_COLUMN_INDEX = 11;

        //データテーブル作成             
        private DataTable _dt = new System.Data.DataTable();

        //URLごとの個数を保存するDictionary
        private Dictionary<string, int> _dicURL = new Dictionary<string, int>();
        /// <summary>
        /// Sum over distinct URLs of (rows with that URL − 1). For example, one URL shared by three
        /// files and one unique URL give 2 + 0 = 2.
        /// </summary>
        private int _duplicationCount;

        /// <summary>
        /// Shared by every HttpClient that DoCheck creates for the first request of a row. Its
        /// SslProtocols are set in Form1_Load before any request. Parent-path and https retries use
        /// new HttpClient() without it, so they keep the default handler settings.
        /// </summary>
        HttpClientHandler handler = new HttpClientHandler();
        //オプション値
        public int TimeoutPeriod { get; set; }

        //上の階層チェック
        public bool CheckUpDirectory { get; set; }

        //△も削除
        public bool DeleteHatena { get; set; }

        //リダイレクトをチェックしたURLで置き換え
        public bool ReplaceRedirect { get; set; }

        //ReaderWriterLockの設定
        const int CONST_TIMEOUT_ASYNC = 500;
        /// <summary>
        /// One lock for all check tasks. Tasks take the reader side while reading the cancel flag
        /// and the URL. The UI-thread callback takes the writer side while it stores results and
        /// recounts progress. CONST_TIMEOUT_ASYNC is the wait in milliseconds for either side.
        /// </summary>
        ReaderWriterLock rwl = new ReaderWriterLock();

        //スレッド処理全体のキャンセル用
        private bool _canceled = false;
        /// <summary>
        /// Only builds the controls. Table columns, options and the shortcut scan are set up in
        /// Form1_Load, which InitializeComponent hooks to the Load event.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }

        #region ボタンイベント
        /// <summary>
        /// Locks the UI for a run. Completed re-enables the other buttons and the grid but not
        /// btnStart; btnDuplication_Click and the empty-path branch of ReadURLinFiles set it
        /// enabled again.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            btnStart.Enabled = false;
            btnClose.Enabled = false;
            btnRemove.Enabled = false;
            btnOption.Enabled = false;
            dataGridView1.Enabled = false;
            btnDuplication.Enabled = false;
            // Cleared before tasks are queued. Otherwise a previous cancel would make every new
            // task return at its first check without writing a result.
            _canceled = false;//フラグリセット

            // _files is a lazy Directory.EnumerateFiles sequence, so Count() walks the folder tree
            // again now. It counts every .URL file, including files without a URL= line that
            // produced no row. btnInform_Click sets Value to Maximum minus unfinished rows; for
            // example, 120 and 30 give 90.
            prgBar.Maximum = _files.Count();
            // Returns as soon as every task is queued. Results and the end of the run arrive later
            // through the Invoke in DoCheck, not through this call.
            DoWork();
            // With no rows no check reports back, so the run ends here.
            if (_dt.Rows.Count == 0)
            {
                Completed();
            }
        }

        /// <summary>
        /// 閉じるボタンクリック時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, whose handler clears _dt.
            this.Close();
        }

        /// <summary>
        /// フォーム表示時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form1_Load(object sender, EventArgs e)
        {
            //オプション初期値
            TimeoutPeriod = CONST_TIMEOUT_PERIOD;
            // Title and browser are fixed here on each load. The Process.Start calls in the grid
            // click handler use _browser.
            this.Text = "IE用画面";
            _browser = CONST_IE;
            // Limits the shared handler to TLS 1.2 and 1.3. It has to happen here, before the
            // first GetAsync, because an HttpClientHandler rejects property changes once it has
            // sent a request.
            handler.SslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13;

            //お気に入り解析初期化
            #region dataTable初期化

            DataColumn duplication = new DataColumn();
            // Duplication is stored as text, the count converted with ToString in ReadURLinFiles.
            // Sorting by this column therefore orders "10" before "2".
            duplication.ColumnName = CONST_DUPULICATION_COLUMN_NAME;
            duplication.DataType = typeof(System.String);
            duplication.Caption = "重複";

            DataColumn stayFlag = new DataColumn();
            stayFlag.ColumnName = CONST_STAY_COLUMN_NAME;
            // Boolean with DefaultValue false. Every new row therefore holds false, not DBNull, so
            // the (bool) casts in the click handler and in btnRemove_Click succeed for rows nobody
            // has touched.
            stayFlag.DataType = typeof(System.Boolean);
            stayFlag.Caption = "残す";
            // Without this default a fresh row would hold DBNull and the (bool) unboxing of the
            // cell value would throw.
            stayFlag.DefaultValue = false;

            DataColumn deleteFlag = new DataColumn();
            deleteFlag.ColumnName = CONST_DELETE_COLUMN_NAME;
            deleteFlag.DataType = typeof(System.Boolean);
            deleteFlag.Caption = "削除";
            deleteFlag.DefaultValue = false;

            DataColumn notReplaceFlag = new DataColumn();
            notReplaceFlag.ColumnName = CONST_NOT_REPLACE_COLUMN_NAME;
            notReplaceFlag.DataType = typeof(System.Boolean);
            notReplaceFlag.Caption = "置き換えない";
            notReplaceFlag.DefaultValue = false;
            // Result has no default, so it stays DBNull until a check writes it. btnInform_Click
            // relies on this: DBNull.ToString() is "", and such rows count as still pending.
            DataColumn result = new DataColumn();
            result.ColumnName = CONST_RESULT_COLUMN_NAME;
            result.DataType = typeof(System.String);
            result.Caption = "結果";
            DataColumn dataColumnMyTitle = new DataColumn();

            dataColumnMyTitle.ColumnName = CONST_TITLE_COLUMN_NAME;
            dataColumnMyTitle.DataType = typeof(System.String);
            dataColumnMyTitle.Caption = "タイトル";
            DataColumn dataColumnURL = new DataColumn();

            dataColumnURL.ColumnName = CONST_URL_COLUMN_NAME;
            dataColumnURL.DataType = typeof(System.String);

            dataColumnURL.Caption = "URL";
            DataColumn dataColumnFileName = new DataColumn();

            dataColumnFileName.ColumnName = CONST_FILE_NAME_COLUMN_NAME;
            dataColumnFileName.DataType = typeof(System.String);
            dataColumnFileName.Caption = "ファイル名";
            DataColumn dataColumnRedirectURL = new DataColumn();
            dataColumnRedirectURL.ColumnName = CONST_REDIRECT_URL_COLUMN_NAME;
            dataColumnRedirectURL.DataType = typeof(System.String);
            dataColumnRedirectURL.Caption = "リダイレクトURL";

            DataColumn upResult = new DataColumn();
            upResult.ColumnName = CONST_UPPER_RESULT_COLUMN_NAME;
            upResult.DataType = typeof(System.String);
            upResult.Caption = "上の階層の結果";
            DataColumn upTitle = new DataColumn();
            upTitle.ColumnName = CONST_UPPER_TITLE_COLUMN_NAME;
            upTitle.DataType = typeof(System.String);
            upTitle.Caption = "上の階層のタイトル";
            DataColumn upURL = new DataColumn();
            upURL.ColumnName = CONST_UPPER_URL_COLUMN_NAME;
            upURL.DataType = typeof(System.String);
            upURL.Caption = "上の階層のURL";
            // The Add order fixes the indexes 0–11 that the CONST_*_INDEX constants assume.
            _dt.Columns.Add(duplication);
            _dt.Columns.Add(stayFlag);
            _dt.Columns.Add(deleteFlag);
            _dt.Columns.Add(notReplaceFlag);
            _dt.Columns.Add(result);
            _dt.Columns.Add(dataColumnMyTitle);
            _dt.Columns.Add(dataColumnURL);
            _dt.Columns.Add(dataColumnFileName);
            _dt.Columns.Add(dataColumnRedirectURL);
            _dt.Columns.Add(upResult);
            _dt.Columns.Add(upTitle);
            _dt.Columns.Add(upURL);
            #endregion

            // Fills _dt from the Favorites folder, counts duplicates and binds the grid. It also
            // writes the duplicate count into lblErrorNumber.
            ReadURLinFiles();
            // Here the maximum is the row count. btnStart_Click replaces it with the file count
            // when a run begins.
            prgBar.Maximum = _dt.Rows.Count;
        }

        /// <summary>
        /// Signature for the parameterless lambda that DoCheck passes to Invoke so the row update
        /// runs on the UI thread.
        /// </summary>
        delegate void delProgress();

        /// <summary>
        /// Runs btnInform_Click on whatever thread calls it. DoCheck calls it inside the Invoke
        /// lambda, so it runs on the UI thread while the writer lock is held.
        /// </summary>
        void MyDelegate()
        {
            this.btnInform_Click(this, new EventArgs());
        }

        /// <summary>
        /// 指定したお気に入りフォルダ以下のurlファイルを開き、中にある必要な部分を読み込んで、_dt変数に溜め込む
        /// </summary>
        private void ReadURLinFiles()
        {
            // Reused for each file: line first holds a file line and is later reused for the title
            // taken from the file name.
            string line = string.Empty;
            string url = string.Empty;
            int index = -1;
            DataRow dr = null;

            //内部値リセット
            _dt.Clear();
            // Counts restart at zero so a reload after btnDuplication_Click does not add to the
            // old totals.
            _dicURL.Clear();
            _duplicationCount = 0;
            // Environment.GetFolderPath returns an empty string when the Favorites folder is not
            // available, and the branch below handles that.
            string favoritePath = getFavoritePath();

            // No folder means no scan. The controls are re-enabled, and the grid, label and _files
            // keep their previous state.
            if (favoritePath == string.Empty)
            {
                btnStart.Enabled = true;
                btnClose.Enabled = true;
                btnRemove.Enabled = true;
                btnOption.Enabled = true;
                dataGridView1.Enabled = true;
                btnDuplication.Enabled = true;
                return;
            }
            // The "*.URL" pattern is matched without regard to case on Windows.
            // SearchOption.AllDirectories includes subfolders, and the folder path of each file is
            // what ends up in the Path column.
            _files = Directory.EnumerateFiles(favoritePath, "*.URL", SearchOption.AllDirectories);

            //お気に入りフォルダからURLへの参照ファイルを再帰的に検索
            foreach (var f in _files)
            {
                // Code-page encodings such as Shift_JIS are not built into .NET Core and later
                // until this provider is registered. btnRemove_Click depends on this registration
                // when it reopens files with BOOKMARKS_ENCODING.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                Encoding enc = Encoding.GetEncoding("shift_jis");
                // Each shortcut is decoded as Shift_JIS, so URLs stored in another encoding with
                // non-ASCII characters come out differently.
                StreamReader sr = new StreamReader(f, enc);
                // Reads until the first line that begins with "URL=". Shortcut files hold other
                // keys as well, and only this one is needed.
                while ((line = sr.ReadLine()) != null)
                {
                    //ファイル内行番号が"URL="のものを拾っていく
                    if (line.StartsWith("URL="))
                    {
                        url = line.Substring("URL=".Length);
                        dr = _dt.NewRow();
                        dr[CONST_URL_COLUMN_INDEX] = url;
                        dr[CONST_FILE_NAME_COLUMN_INDEX] = f;
                        // The title is the file name without its folder and without the last four
                        // characters.
                        index = f.LastIndexOf('\\');
                        // For example, "C:\Fav\News\Site.url" has its last '\' before "Site.url"
                        // (8 characters), and 8 − 4 leaves "Site". The extension's case does not
                        // matter because only its length is removed.
                        line = f.Substring(index + 1, f.Length - index - 1 - ".URL".Length);
                        dr[CONST_TITLE_COLUMN_INDEX] = line;
                        _dt.Rows.Add(dr);
                        // Stops at the first URL= line, so each file adds at most one row. A file
                        // with none adds no row but still counts in _files.
                        break;
                    }
                }
                // The reader is closed only after the loop, so an exception while reading leaves
                // this file open and ends the scan.
                sr.Close();
            }
            //重複チェック用ハッシュに値を格納
            foreach (var drt in _dt.AsEnumerable())
            {
                // Dictionary<string,int> compares keys ordinally and with case, so URLs that
                // differ only in case count as different.
                if (_dicURL.ContainsKey(drt[CONST_URL_COLUMN_INDEX].ToString()))
                {
                    _dicURL[drt[CONST_URL_COLUMN_INDEX].ToString()] += 1;
                }
                else
                {
                    _dicURL.Add(drt[CONST_URL_COLUMN_INDEX].ToString(), 1);
                }
            }
            //重複チェック用ハッシュから重複数を表示する列に値を戻す
            foreach (var drt in _dt.AsEnumerable())
            {
                // The Duplication column holds how many rows share this URL, with 1 meaning unique.
                drt[CONST_DUPLICATION_COUNT] = _dicURL[drt[CONST_URL_COLUMN_INDEX].ToString()].ToString();
            }
            //重複件数を取得
            foreach (var key in _dicURL.Keys)
            {
                // Each URL adds its extra copies. For example, counts {a: 3, b: 1} give 2 + 0 = 2
                // duplicates.
                _duplicationCount += (_dicURL[key] - 1);
            }
            // This text stays visible until a run starts, after which btnInform_Click and
            // Completed overwrite it.
            lblErrorNumber.Text = "重複数は" + _duplicationCount.ToString() + "件です";
            // Binds by DataPropertyName. Setting the same table again after a reload rebinds it,
            // and the grid shows the cleared and refilled rows.
            dataGridView1.DataSource = _dt;
        }

        /// <summary>
        /// Queues the checks and returns at once without waiting. btnStart_Click discards the
        /// returned table, because rows are updated in place as tasks finish.
        /// </summary>
        private DataTable DoWork()
        {
            // 全てのデータのチェック開始
            for (int i = 0; i < _dt.Rows.Count; i++)
            {
                // The task is not awaited here. Each task reports back by itself through the
                // Invoke at the end of DoCheck.
                AsyncTCP(_dt.Rows[i]);
            }
            return _dt;
        }

        /// <summary>
        /// Task.Run unwraps the async lambda into a Task&lt;DataRow&gt;. DoCheck starts on a pool
        /// thread, so its lock wait and setup never run on the UI thread.
        /// </summary>
        private Task<DataRow> AsyncTCP(DataRow dr)
        {
            //あるアドレスのチェック
            return Task.Run(() => DoCheck(dr));
        }

        /// <summary>
        /// アドレスチェック
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private async Task<DataRow> DoCheck(DataRow dr)
        {

            //ローカル変数HTTP応答用情報を保持する変数
            string result = string.Empty;

            //URLの格納
            string url = string.Empty;
            // DoCheck runs on pool threads. The row is read under the reader lock because finished
            // rows are written under the writer lock. AcquireReaderLock throws
            // ApplicationException if the lock is not obtained within CONST_TIMEOUT_ASYNC, which
            // is 500 ms.
            rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
            try
            {
                // A task that starts after a cancel returns the row without the final write. Its
                // Result stays empty, so btnInform_Click is not called for it.
                if (_canceled) return dr;
                url = dr[CONST_URL_COLUMN_INDEX].ToString();
            }
            finally
            {
                rwl.ReleaseReaderLock();
            }
            // Set to the derived parent URL when CheckUpDirectory is on, or to the https form in
            // the no-response retry. It is written to UpURL either way, and is empty when neither
            // applies.
            string upURL = string.Empty;
            //結果を保持する変数
            string upResult = string.Empty;
            //リダイレクト先保存用
            string returnURL = string.Empty;
            //HTML格納用
            string html = string.Empty;
            //正規表現
            Regex rTitle = new Regex(REGEX_GET_TITLE, RegexOptions.IgnoreCase);
            // Title of the parent page when that page returns a success status at its own address.
            // It is written to UpTitle, not to MyTitle.
            string strTitle = string.Empty;

            // A new client per row, but the shared handler keeps one connection pool and one TLS
            // setting for all first requests.
            HttpClient httpClient = new HttpClient(handler);
            // Read when the request starts, so changing TimeoutPeriod during a run affects only
            // the checks that start afterwards.
            httpClient.Timeout = TimeSpan.FromSeconds(this.TimeoutPeriod);

            //リクエスト結果を格納
            HttpResponseMessage res = null;
            try
            {
                // .NET Standard 2.1にはアクセスエラーになるため原則TLS1.2以上
                res = await httpClient.GetAsync(url);
                // A null response is treated as a check that could not be judged, shown as △ by
                // the else branch.
                if (res != null)
                {
                    // 408 and 504 are tested before the ≥ 400 rule, because otherwise they would
                    // be counted as broken links.
                    if (res.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                                res.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                    {
                        result = CONST_TIMEOUT;
                    }
                    else
                    {
                        //回答から取得したステータスコードで条件分岐
                        if ((int)res.StatusCode >= 400)
                        {
                            // GetAsync returns error statuses instead of throwing, so 4xx and 5xx
                            // responses arrive here.
                            result = CONST_BAD;
                            // The reason phrase, for example "Not Found" for 404, goes to the
                            // RedirectURL column. The click handler does not open it because it
                            // does not start with "http".
                            returnURL = res.ReasonPhrase;
                            // The parent probe runs only for broken links and only when the option
                            // is on. It fills upURL, upResult and possibly strTitle.
                            if (CheckUpDirectory)
                            {
                                //上の階層のURLを作成
                                Regex regHost = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                                // The host group is just the scheme with "://", and the path group
                                // is everything after it, host name included.
                                var m = regHost.Match(url);
                                string path = string.Empty;
                                if (m.Success)
                                {
                                    upURL = m.Groups["host"].ToString();
                                    path = m.Groups["path"].ToString();
                                    int ix = path.LastIndexOf("/");
                                    if (ix >= 0)
                                    {
                                        path = path.Substring(0, ix);
                                        var iy = path.LastIndexOf("/");
                                        if (iy >= 0)
                                        {
                                            path = path.Substring(0, iy);
                                        }
                                    }
                                }
                                // If the regex did not match, upURL and path are both empty and
                                // upURL ends up as "".
                                upURL += path;
                                if (upURL == url)
                                {
                                    //上の階層が存在しないのでそれでけで終了
                                    upResult = result;
                                }
                                else
                                {
                                    // Built without the shared handler, so this request uses
                                    // default TLS and redirect settings. The using declaration
                                    // disposes the client when this else block ends.
                                    using var req2 = new HttpClient();
                                    // Same limit as the first request: TimeoutPeriod in seconds.
                                    req2.Timeout = new TimeSpan(0, 0, this.TimeoutPeriod);
                                    HttpResponseMessage res2 = null;
                                    try
                                    {
                                        res2 = await req2.GetAsync(upURL);
                                        if (res2 != null)
                                        {
                                            if (res2.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                                                        res2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                            {
                                                upResult = CONST_TIMEOUT;
                                            }
                                            else
                                            {
                                                //回答から取得したステータスコードで条件分岐
                                                if ((int)res2.StatusCode >= 400)
                                                {
                                                    upResult = CONST_BAD;
                                                }
                                                else if ((int)res2.StatusCode >= 300 && (int)res2.StatusCode < 400)
                                                {
                                                    // The request URI of the final request replaces the
                                                    // reason phrase saved earlier, so RedirectURL then
                                                    // shows the parent's address.
                                                    returnURL = res2.RequestMessage.RequestUri.AbsoluteUri;
                                                    upResult = CONST_REDIRECT;
                                                }
                                                else
                                                {
                                                    if (res2.RequestMessage.RequestUri.AbsoluteUri == new Uri(upURL).AbsoluteUri)
                                                    {
                                                        upResult = CONST_OK;
                                                        // The body is read only for a parent that answered
                                                        // at its own address, and only to pull out its
                                                        // title.
                                                        html = await res2.Content.ReadAsStringAsync();

                                                        // The pattern needs a bare <title> tag, matched
                                                        // without regard to case, and text without '<'. For
                                                        // example, "<TITLE>Home</TITLE>" yields "Home". A
                                                        // tag with attributes does not match and gives the
                                                        // fallback text.
                                                        var g = rTitle.Match(html);
                                                        if (g.Success)
                                                        {
                                                            strTitle = g.Groups["t"].Value;
                                                        }
                                                        else
                                                        {
                                                            strTitle = "タイトルを取得できませんでした。";
                                                        }
                                                    }

                                                    else
                                                    {
                                                        //リダイレクトスローされている場合
                                                        upResult = CONST_REDIRECT;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A null parent response is marked △, the same rule as
                                            // for the bookmark itself.
                                            upResult = CONST_HATENA;
                                        }
                                    }
                                    catch (TaskCanceledException)
                                    {
                                        // HttpClient reports its own Timeout as
                                        // TaskCanceledException, so this means the parent did not
                                        // answer within TimeoutPeriod.
                                        upResult = CONST_TIMEOUT;
                                    }
                                    catch (System.Net.Http.HttpRequestException e)
                                    {
                                        if (e.StatusCode == null)
                                        {
                                            // No response arrived, so the parent cannot be judged.
                                            upResult = CONST_HATENA;
                                        }
                                        else if (e.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                                                                e.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                        {
                                            upResult = CONST_TIMEOUT;
                                        }
                                        else
                                        {
                                            // A status carried on the exception is sorted with the
                                            // same thresholds as a returned response: ≥ 400 is ×,
                                            // 300–399 is R, and anything lower is ○.
                                            if ((int)e.StatusCode >= 400)
                                            {
                                                upResult = CONST_BAD;
                                            }
                                            else if ((int)e.StatusCode >= 300 && (int)e.StatusCode < 400)
                                            {
                                                upResult = CONST_REDIRECT;
                                            }
                                            else
                                            {
                                                upResult = CONST_OK;
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        // Only the local reference is cleared. The response object
                                        // itself is not disposed here.
                                        res2 = null;
                                    }
                                }
                            }
                        }
                        else if ((int)res.StatusCode >= 300 && (int)res.StatusCode < 400)
                        {
                            // A 3xx reaching this point records the URI of the last request sent
                            // as the redirect target.
                            returnURL = res.RequestMessage.RequestUri.AbsoluteUri;
                            result = CONST_REDIRECT;
                        }
                        else
                        {
                            if (res.RequestMessage.RequestUri.AbsoluteUri == url)
                            {
                                result = CONST_OK;
                            }
                            else
                            {
                                result = CONST_REDIRECT;
                                returnURL = res.RequestMessage.RequestUri.AbsoluteUri;
                            }
                        }
                    }
                }
                else
                {
                    // No response object: the bookmark cannot be judged, so it gets △.
                    result = CONST_HATENA;
                }
            }
            catch (TaskCanceledException)
            {
                // The first request exceeded TimeoutPeriod seconds.
                result = CONST_TIMEOUT;
            }
            catch (System.Net.Http.HttpRequestException e)
            {
                //エラー発生時自分のチェックリストエラーのステータスをセットし、一階層上のリンクを確認するチェックがONになっているなら、一階層上をチェックする。
                result = CONST_BAD;
                // The exception message is kept in UpResult by default. Branches below replace it
                // when a parent probe runs or when the bookmark equals its derived parent.
                upResult = e.Message;
                // HttpRequestException.StatusCode is null when no HTTP response was received, such
                // as a name or connection failure. That case goes to the final else and its https
                // retry.
                if (e.StatusCode != null)
                {
                    if ((int)e.StatusCode >= 400)
                    {
                        result = CONST_BAD;
                        // For this branch the exception message, not a reason phrase, is what
                        // appears in RedirectURL.
                        returnURL = e.Message;

                        if (CheckUpDirectory)
                        {
                            //上の階層のURLを作成
                            Regex regHost = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                            var m = regHost.Match(url);
                            string path = string.Empty;
                            if (m.Success)
                            {
                                upURL = m.Groups["host"].ToString();
                                path = m.Groups["path"].ToString();
                                int ix = path.LastIndexOf("/");
                                if (ix >= 0)
                                {
                                    path = path.Substring(0, ix);
                                    int iy = path.LastIndexOf("/");
                                    if (iy >= 0)
                                    {
                                        path = path.Substring(0, iy);
                                    }
                                    path += "/";
                                }
                            }
                            // When the regex did not match, upURL stays "" here too.
                            upURL += path;
                            // No shorter URL could be made, so the parent shares the bookmark's ×.
                            if (upURL == url)
                            {
                                //上の階層が存在しないのでそれでけで終了
                                upResult = result;
                            }
                            else
                            {
                                // 上の階層からステータスを取得
                                res = null;
                                // A separate default client. res is reused for the parent
                                // response, and the bookmark's own outcome is already held in
                                // result and returnURL.
                                using var req2 = new HttpClient();
                                req2.Timeout = new TimeSpan(0, 0, this.TimeoutPeriod);
                                try
                                {
                                    // The parent request has the same timeout and the same
                                    // classification rules as in the response branch above.
                                    res = await req2.GetAsync(upURL);
                                    if (res != null)
                                    {
                                        if (res.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                                                    res.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                        {
                                            upResult = CONST_TIMEOUT;
                                        }
                                        else
                                        {
                                            //回答から取得したステータスコードで条件分岐
                                            if ((int)res.StatusCode >= 400)
                                            {
                                                upResult = CONST_BAD;
                                            }
                                            else if ((int)res.StatusCode >= 300 && (int)res.StatusCode < 400)
                                            {
                                                upResult = CONST_REDIRECT;
                                            }
                                            else
                                            {
                                                // As above, new Uri normalises upURL before the
                                                // comparison, so a missing trailing slash on a
                                                // host-only URL does not by itself count as a
                                                // redirect.
                                                if (res.RequestMessage.RequestUri.AbsoluteUri == new Uri(upURL).AbsoluteUri)
                                                {
                                                    upResult = CONST_OK;
                                                    html = await res.Content.ReadAsStringAsync();

                                                    var g = rTitle.Match(html);
                                                    if (g.Success)
                                                    {
                                                        strTitle = g.Groups["t"].Value;
                                                    }
                                                    else
                                                    {
                                                        strTitle = "タイトルを取得できませんでした。";
                                                    }
                                                    // The body is released once the title has been
                                                    // taken, since nothing else reads html afterwards.
                                                    html = string.Empty;
                                                }
                                                else
                                                {
                                                    //リダイレクトスローされている場合
                                                    upResult = CONST_REDIRECT;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        upResult = CONST_HATENA;
                                    }
                                }
                                catch (System.Net.Http.HttpRequestException e2)
                                {
                                    //上の階層のリクエストではEで捕捉したらこっち
                                    if (e2.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                                                e2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                    {
                                        upResult = CONST_TIMEOUT;
                                    }
                                    else
                                    {
                                        // Status codes carried on e2 are sorted with the same ≥
                                        // 400 / 300–399 / lower thresholds as returned responses.
                                        if ((int)e2.StatusCode >= 400)
                                        {
                                            upResult = CONST_BAD;
                                        }
                                        else if ((int)e2.StatusCode >= 300 && (int)e2.StatusCode < 400)
                                        {
                                            upResult = CONST_REDIRECT;
                                        }
                                        else
                                        {
                                            upResult = CONST_OK;
                                        }
                                    }
                                }
                                catch (TaskCanceledException)
                                {
                                    // The parent did not answer within TimeoutPeriod.
                                    upResult = CONST_TIMEOUT;
                                }
                                catch (Exception)
                                {
                                    // Any other failure of the parent request, for example a URL
                                    // string it cannot use, leaves the parent unjudged as △.
                                    upResult = CONST_HATENA;
                                }
                                finally
                                {
                                    res = null;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A status below 400 on the exception is split into R for 300–399 and ○
                        // for lower values.
                        if ((int)e.StatusCode >= 300 && (int)e.StatusCode < 400)
                        {
                            // The target shown is the enum name of the status, not a URL, so the
                            // click handler will not open it.
                            returnURL = e.StatusCode.ToString();
                            result = CONST_REDIRECT;
                        }
                        else
                        {
                            result = CONST_OK;
                        }
                    }
                }
                else
                {
                    result = CONST_HATENA;
                    // The message is shown in RedirectURL unless the https retry below replaces it
                    // with the https form.
                    returnURL = e.Message;
                    // For a plain http bookmark with no response, the https form is tried. A
                    // success there marks the bookmark R with the https form as its target; other
                    // statuses are read in the exception handlers, and a timeout gives T.
                    if (url.StartsWith("http://"))
                    {
                        // Copied into upURL, so the tried https form also appears in the UpURL
                        // column.
                        upURL = url;
                        upURL = upURL.Replace("http://", "https://");
                        using var req2 = new HttpClient();
                        req2.Timeout = new TimeSpan(0, 0, this.TimeoutPeriod);
                        try
                        {
                            // The response is disposed right away. EnsureSuccessStatusCode throws
                            // HttpRequestException, with StatusCode set, for any status outside
                            // 2xx.
                            using (var res2 = await req2.GetAsync(upURL))
                            {
                                res2.EnsureSuccessStatusCode();
                            }
                            // Reached only on a 2xx from the https form. With R and that target,
                            // the bookmark becomes a candidate for the rewrite in btnRemove_Click.
                            result = CONST_REDIRECT;
                            returnURL = upURL;
                        }
                        catch (System.Net.Http.HttpRequestException e2)
                        {
                            if (e2.StatusCode != null)
                            {
                                if (e2.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                                            e2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                {
                                    result = CONST_TIMEOUT;
                                }
                                else
                                {
                                    // An error from the https form gives △, not ×, because the
                                    // original http address never answered at all.
                                    if ((int)e2.StatusCode >= 400)
                                    {
                                        result = CONST_HATENA;
                                    }
                                    else if ((int)e2.StatusCode >= 300 && (int)e2.StatusCode < 400)
                                    {
                                        result = CONST_REDIRECT;
                                        returnURL = upURL;
                                    }
                                    else
                                    {
                                        // Any other non-2xx status below 300 is treated like a
                                        // redirect to the https form.
                                        result = CONST_REDIRECT;
                                        returnURL = upURL;
                                    }
                                }
                            }
                            else
                            {
                                //ここならhttpでアクセスしたらSSLの問題でhttpsだとアクセスできない
                                result = CONST_HATENA;
                            }
                        }
                        catch (TaskCanceledException)
                        {
                            // The https form did not answer within TimeoutPeriod.
                            result = CONST_TIMEOUT;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any other exception from the first request, for example one raised for a URL
                // string GetAsync cannot use, marks the bookmark △.
                result = CONST_HATENA;
            }
            finally
            {
                res = null;
            }
            //並列処理用Lock
            // DoCheck runs on pool threads, so the row is written and the progress refreshed on the
            // UI thread, which owns the grid bound to _dt. The writer lock is taken there, so no
            // task waits on it while the grid repaints.
            this.Invoke(new delProgress(() =>
            {
                // Invoke blocks this pool thread until the lambda finishes on the UI thread, so
                // the row is written before DoCheck returns it. btnInform_Click's scan runs inside
                // the same writer lock.
                rwl.AcquireWriterLock(CONST_TIMEOUT_ASYNC);
                try
                {
                    // Every path above sets result to one of the five symbols. That is what makes
                    // this row stop counting as pending in btnInform_Click.
                    dr[CONST_RESULT_COLUMN_INDEX] = result;
                    // An empty returnURL leaves RedirectURL as it was, so a row checked twice
                    // keeps an earlier target unless a new one replaces it.
                    if (returnURL != string.Empty)
                        dr[CONST_REDIRECT_URL_COLUMN_INDEX] = returnURL;
                    // UpTitle, UpURL and UpResult are always overwritten, with empty strings when
                    // no parent or https probe ran.
                    dr[CONST_UPPER_TITLE_COLUMN_INDEX] = strTitle;
                    dr[CONST_UPPER_URL_COLUMN_INDEX] = upURL;
                    dr[CONST_UPPER_RESULT_COLUMN_INDEX] = upResult;
                    // Recounts progress and, when no row is pending or a cancel is flagged, runs
                    // Completed, all before the writer lock is released.
                    MyDelegate();
                }
                finally
                {
                    rwl.ReleaseWriterLock();
                }
            }));
            // The returned row is the same object that was updated, not a copy.
            return dr;
        }


        /// <summary>
        /// アドレスチェック
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private DataRow DoCheck_OLD(DataRow dr)
        {

            //ローカル変数HTTP応答用情報を保持する変数
            string result = string.Empty;

            //URLの格納
            string url = string.Empty;
            // Same start as DoCheck: read the cancel flag and the URL under the reader lock.
            rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
            try
            {
                // A cancelled run returns here without writing anything to the row.
                if (_canceled) return dr;
                url = dr[CONST_URL_COLUMN_INDEX].ToString();
            }
            finally
            {
                rwl.ReleaseReaderLock();
            }
            string upURL = string.Empty;
            //結果を保持する変数
            string upResult = string.Empty;
            // In this method upResult is what goes to RedirectURL, and upDo is what goes to
            // UpResult, as the final writes show.
            string upDo = string.Empty;
            string html = string.Empty;
            Regex rTitle = new Regex(REGEX_GET_TITLE, RegexOptions.IgnoreCase);
            string strTitle = string.Empty;
            //リダイレクト先を自分でコントロールできるように。
            System.Net.HttpWebRequest httpReq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            // Timeout is set from TimeoutPeriod as is, without a unit conversion.
            httpReq.Timeout = TimeoutPeriod;

            //リクエスト結果を格納
            System.Net.HttpWebResponse httpRes = null;
            System.IO.Stream resStream = null;
            System.IO.StreamReader sr = null;
            try
            {
                // HttpWebRequest follows redirects by default and throws WebException for error
                // statuses. Those statuses are then sorted in the catch below from e.Response.
                httpRes = (System.Net.HttpWebResponse)httpReq.GetResponse();
                // Leaves the loop on the first iteration that yields a stream. sr wraps it and is
                // closed in the finally block.
                while (true)
                {
                    resStream = httpRes.GetResponseStream();
                    if (resStream != null)
                    {
                        sr = new System.IO.StreamReader(resStream);
                        if (sr != null) { break; }
                    }
                }
                if (httpRes != null)
                {
                    // 408 and 504 are tested before the ≥ 400 rule, as in DoCheck.
                    if (httpRes.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                            httpRes.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                    {
                        result = CONST_TIMEOUT;
                    }
                    //回答から取得したステータスコードで条件分岐
                    else if ((int)httpRes.StatusCode >= 400)
                    {
                        result = CONST_BAD;
                        // StatusDescription is stored for the RedirectURL column, like the reason
                        // phrase in DoCheck.
                        upResult = httpRes.StatusDescription;
                        // The parent derivation here matches the response branch of DoCheck: two
                        // segments cut and no trailing slash added.
                        if (CheckUpDirectory)
                        {
                            //上の階層のURLを作成
                            Regex regHost = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                            var m = regHost.Match(url);
                            string path = string.Empty;
                            if (m.Success)
                            {
                                upURL = m.Groups["host"].ToString();
                                path = m.Groups["path"].ToString();
                                int ix = path.LastIndexOf("/");
                                if (ix >= 0)
                                {
                                    path = path.Substring(0, ix);
                                    var iy = path.LastIndexOf("/");
                                    if (iy >= 0)
                                    {
                                        path = path.Substring(0, iy);
                                    }
                                }
                            }
                            // An unmatched regex leaves upURL as "".
                            upURL += path;
                            if (upURL == url)
                            {
                                // No shorter URL exists, so the parent result copies the
                                // bookmark's own ×.
                                upDo = result;
                            }
                            else
                            {
                                // A separate request with the same Timeout value, closed in the
                                // finally block below.
                                System.Net.HttpWebRequest req2 = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(upURL);
                                req2.Timeout = TimeoutPeriod;
                                System.Net.HttpWebResponse httpRes2 = null;
                                System.IO.Stream resStream2 = null;
                                System.IO.StreamReader sr2 = null;
                                try
                                {
                                    httpRes2 = (System.Net.HttpWebResponse)req2.GetResponse();
                                    while (true)
                                    {
                                        resStream2 = httpRes2.GetResponseStream();
                                        if (resStream2 != null)
                                        {
                                            sr2 = new System.IO.StreamReader(resStream2);
                                            if (sr2 != null) { break; }
                                        }
                                    }

                                    if (httpRes2 != null)
                                    {
                                        if (httpRes2.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                                                httpRes2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                        {
                                            upDo = CONST_TIMEOUT;
                                        }
                                        else if ((int)httpRes2.StatusCode >= 400)
                                        {
                                            upDo = CONST_BAD;
                                        }
                                        else if ((int)httpRes2.StatusCode >= 300 && (int)httpRes2.StatusCode < 400)
                                        {
                                            upDo = CONST_REDIRECT;
                                        }
                                        else
                                        {
                                            // ResponseUri is the address after redirects. Unlike
                                            // DoCheck, upURL is compared as a raw string, so a
                                            // missing trailing slash also counts as a redirect.
                                            if (httpRes2.ResponseUri.AbsoluteUri == upURL)
                                            {
                                                upDo = CONST_OK;
                                                html = sr2.ReadToEnd();

                                                var g = rTitle.Match(html);
                                                if (g.Success)
                                                {
                                                    strTitle = g.Groups["t"].Value;
                                                }
                                                else
                                                {
                                                    strTitle = "タイトルを取得できませんでした。";
                                                }
                                            }

                                            else
                                            {
                                                //upDoコードは上と一緒だが、redirect発生時はuriが指定時の場合がある。
                                                upDo = CONST_REDIRECT;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        upDo = CONST_HATENA;
                                    }
                                }
                                catch (System.Net.WebException e2)
                                {
                                    // For protocol errors, e2.Response holds the error response
                                    // and its status. For failures with no response it is null,
                                    // and the parent is marked △.
                                    System.Net.HttpWebResponse hwRes2 = (System.Net.HttpWebResponse)e2.Response;
                                    if (hwRes2 != null)
                                    {
                                        if (hwRes2.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                                                hwRes2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                        {
                                            upDo = CONST_TIMEOUT;
                                        }
                                        else if ((int)hwRes2.StatusCode >= 400)
                                        {
                                            upDo = CONST_BAD;
                                        }
                                        else if ((int)hwRes2.StatusCode >= 300 && (int)hwRes2.StatusCode < 400)
                                        {
                                            upDo = CONST_REDIRECT;
                                        }
                                        else if (hwRes2.ResponseUri.AbsoluteUri == upURL)
                                        {
                                            upDo = CONST_OK;
                                        }

                                        else
                                        {
                                            upDo = CONST_REDIRECT;
                                        }
                                    }
                                    else
                                    {
                                        upDo = CONST_HATENA;
                                    }
                                    if (hwRes2 != null)
                                    {
                                        hwRes2.Close();
                                    }
                                }
                                finally
                                {
                                    if (sr2 != null) { sr2.Close(); };
                                    if (httpRes2 != null) { httpRes2.Close(); };
                                }
                            }
                        }

                    }
                    else if ((int)httpRes.StatusCode >= 300 && (int)httpRes.StatusCode < 400)
                    {
                        // Holds the final address and is later written to RedirectURL.
                        upResult = httpRes.ResponseUri.AbsoluteUri;
                        result = CONST_REDIRECT;
                    }
                    else if (httpRes.ResponseUri.AbsoluteUri == url)
                    {
                        result = CONST_OK;
                    }
                    else
                    {
                        // Success at a different address is reported as R, with that address as
                        // the target.
                        result = CONST_REDIRECT;
                        upResult = httpRes.ResponseUri.AbsoluteUri;
                    }
                }
                else
                {
                    // Reached only if httpRes is null.
                    result = CONST_HATENA;
                    upResult = httpRes.StatusDescription;
                }

            }
            catch (System.Net.WebException e)
            {
                // Error statuses land here with e.Response set. Without any response, for example
                // on a name failure, hwRes is null and the else branch marks △ with the message.
                System.Net.HttpWebResponse hwRes = (System.Net.HttpWebResponse)e.Response;
                if (hwRes != null)
                {
                    if (hwRes.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                            hwRes.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                    {
                        result = CONST_TIMEOUT;
                    }
                    //回答から取得したステータスコードで条件分岐
                    else if ((int)hwRes.StatusCode >= 400)
                    {
                        result = CONST_BAD;
                        // Same classification and parent probe as in the try block. The only
                        // difference is the trailing slash added to the derived parent below.
                        upResult = hwRes.StatusDescription;
                        if (CheckUpDirectory)
                        {
                            //上の階層のURLを作成
                            Regex regHost = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);
                            var m = regHost.Match(url);
                            string path = string.Empty;
                            if (m.Success)
                            {
                                upURL = m.Groups["host"].ToString();
                                path = m.Groups["path"].ToString();
                                int ix = path.LastIndexOf("/");
                                if (ix >= 0)
                                {
                                    path = path.Substring(0, ix);
                                    var iy = path.LastIndexOf("/");
                                    if (iy >= 0)
                                    {
                                        path = path.Substring(0, iy);
                                    }
                                    path += "/";
                                }
                            }
                            upURL += path;
                            if (upURL == url)
                            {
                                upDo = result;
                            }
                            else
                            {
                                System.Net.HttpWebRequest req2 = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(upURL);
                                req2.Timeout = TimeoutPeriod;
                                System.Net.HttpWebResponse httpRes2 = null;
                                System.IO.Stream resStream2 = null;
                                System.IO.StreamReader sr2 = null;
                                try
                                {
                                    httpRes2 = (System.Net.HttpWebResponse)req2.GetResponse();
                                    while (true)
                                    {
                                        resStream2 = httpRes2.GetResponseStream();
                                        if (resStream2 != null)
                                        {
                                            sr2 = new System.IO.StreamReader(resStream2);
                                            if (sr2 != null) { break; }
                                        }
                                    }

                                    if (httpRes2 != null)
                                    {
                                        if (httpRes2.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                                                httpRes2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                        {
                                            upDo = CONST_TIMEOUT;
                                        }
                                        else if ((int)httpRes2.StatusCode >= 400)
                                        {
                                            upDo = CONST_BAD;
                                        }
                                        else if ((int)httpRes2.StatusCode >= 300 && (int)httpRes2.StatusCode < 400)
                                        {
                                            upDo = CONST_REDIRECT;
                                        }
                                        else
                                        {
                                            if (httpRes2.ResponseUri.AbsoluteUri == upURL)
                                            {
                                                upDo = CONST_OK;
                                                html = sr2.ReadToEnd();

                                                var g = rTitle.Match(html);
                                                if (g.Success)
                                                {
                                                    strTitle = g.Groups["t"].Value;
                                                }
                                                else
                                                {
                                                    strTitle = "タイトルを取得できませんでした。";
                                                }
                                                html = string.Empty;
                                            }

                                            else
                                            {
                                                //上の階層からredirect発生しているならredirect扱いにする。
                                                upDo = CONST_REDIRECT;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        upDo = CONST_HATENA;
                                    }
                                }
                                catch (System.Net.WebException e2)
                                {
                                    System.Net.HttpWebResponse hwRes2 = (System.Net.HttpWebResponse)e2.Response;
                                    if (hwRes2 != null)
                                    {
                                        if (hwRes2.StatusCode == System.Net.HttpStatusCode.RequestTimeout ||
                                                hwRes2.StatusCode == System.Net.HttpStatusCode.GatewayTimeout)
                                        {
                                            upDo = CONST_TIMEOUT;
                                        }
                                        else if ((int)hwRes2.StatusCode >= 400)
                                        {
                                            upDo = CONST_BAD;
                                        }
                                        else if ((int)hwRes2.StatusCode >= 300 && (int)hwRes2.StatusCode < 400)
                                        {
                                            upDo = CONST_REDIRECT;
                                        }
                                        else if (hwRes2.ResponseUri.AbsoluteUri == upURL)
                                        {
                                            upDo = CONST_OK;
                                        }

                                        else
                                        {
                                            upDo = CONST_REDIRECT;
                                        }
                                    }
                                    else
                                    {
                                        upDo = CONST_HATENA;
                                        upResult = e2.Message;
                                    }
                                    if (hwRes2 != null)
                                    {
                                        hwRes2.Close();
                                    }
                                }
                                finally
                                {
                                    if (sr2 != null) { sr2.Close(); };
                                    if (httpRes2 != null) { httpRes2.Close(); };
                                }
                            }
                        }
                    }
                    else if ((int)hwRes.StatusCode >= 300 && (int)hwRes.StatusCode < 400)
                    {
                        upResult = hwRes.ResponseUri.AbsoluteUri;
                        result = CONST_REDIRECT;
                    }
                    else if (hwRes.ResponseUri.AbsoluteUri == url)
                    {
                        result = CONST_OK;
                    }
                    else
                    {
                        result = CONST_REDIRECT;
                        upResult = hwRes.ResponseUri.AbsoluteUri;
                    }
                }
                else
                {
                    result = CONST_HATENA;
                    // The exception message ends up in RedirectURL, because upResult feeds that
                    // column in this method.
                    upResult = e.Message;
                }
                if (hwRes != null)
                {
                    hwRes.Close();
                }

            }
            finally
            {
                // The reader and response of the bookmark request are closed on every path.
                if (sr != null) { sr.Close(); };
                if (httpRes != null) { httpRes.Close(); };
            }
            //並列処理用Lock
            rwl.AcquireWriterLock(CONST_TIMEOUT_ASYNC);
            try
            {
                dr[CONST_RESULT_COLUMN_INDEX] = result;
                if (upResult != string.Empty)
                    dr[CONST_REDIRECT_URL_COLUMN_INDEX] = upResult;
                dr[CONST_UPPER_TITLE_COLUMN_INDEX] = strTitle;
                dr[CONST_UPPER_URL_COLUMN_INDEX] = upURL;
                dr[CONST_UPPER_RESULT_COLUMN_INDEX] = upDo;

                // On a pool thread InvokeRequired is true, so btnInform_Click runs on the UI
                // thread while this thread still holds the writer lock.
                if (InvokeRequired)
                {
                    this.Invoke(new delProgress(MyDelegate));
                }
            }
            finally
            {
                rwl.ReleaseWriterLock();
            }
            return dr;
        }



        /// <summary>
        /// Ends a run. It colours rows by Result: pink for ×, light yellow for △, light green for R
        /// and aqua for T, and ○ keeps the default colour. It also puts the × count in the label
        /// and re-enables every control except btnStart. It can run more than once per run: after a
        /// cancel, and from later callbacks.
        /// </summary>
        private void Completed()
        {
            int errorCounter = 0;
            int hatenaCounter = 0;
            // Walks the grid rows, not _dt, so the colours follow the current sort order. Rows
            // with an empty or DBNull result match no branch and keep their colour.
            for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
            {
                // The null test guards cells without a value. A DBNull cell reaches ToString and
                // gives "", which matches nothing.
                if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value != null &&
                    dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    errorCounter++;
                    for (int c = 0; c < this.dataGridView1.Columns.Count; c++)

                        this.dataGridView1.Rows[i].Cells[c].Style.BackColor = Color.Pink;
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value != null &&
                    dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    hatenaCounter++;
                    for (int c = 0; c < this.dataGridView1.Columns.Count; c++)
                        this.dataGridView1.Rows[i].Cells[c].Style.BackColor = Color.LightYellow;
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value != null &&
                        dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                {
                    for (int c = 0; c < this.dataGridView1.Columns.Count; c++)
                        this.dataGridView1.Rows[i].Cells[c].Style.BackColor = Color.LightGreen;
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value != null &&
                    dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    for (int c = 0; c < this.dataGridView1.Columns.Count; c++)
                        this.dataGridView1.Rows[i].Cells[c].Style.BackColor = Color.Aqua;
                }


            }
            // For example, 120 rows with 7 × give "チェック完了！ 120件中7件がリンク切れ". Rows with △ or T are
            // not included in this count.
            lblErrorNumber.Text = "チェック完了！ " + _dt.Rows.Count.ToString() + "件中" + errorCounter.ToString() + "件がリンク切れ";
            // Remove becomes available only once results exist to act on.
            btnRemove.Enabled = true;
            // Update repaints at once instead of waiting for the message loop, so the new colours
            // show straight away.
            dataGridView1.Update();
            dataGridView1.Enabled = true;
            btnClose.Enabled = true;
            btnOption.Enabled = true;
            btnDuplication.Enabled = true;
        }

        /// <summary>
        /// ■リンク情報(一番下の行：URL列)
        /// ■リダイレクトURL
        /// ■上の階層のURL
        ///     のアクションを処理する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

            // Columns are matched by DataPropertyName, so this keeps working if the grid columns
            // are reordered. Header clicks have RowIndex -1 and are excluded. The browser is named
            // without its folder, so it is started through the shell, which finds it.
            if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_URL_COLUMN_NAME)
            {
                // Opens the bookmark URL in the browser named by _browser. UseShellExecute lets
                // the shell find the program when no folder is given.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_browser, dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()) { UseShellExecute = true });
            }
            else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_REDIRECT_URL_COLUMN_NAME)
            {
                // RedirectURL can hold a reason phrase, a message or a status name. Requiring a
                // leading "http" keeps Process.Start from being handed anything that is not an
                // address. DBNull cells give "" and are skipped.
                if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty)
                {
                    if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_browser, dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()) { UseShellExecute = true });
                    }
                }
            }
            else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_UPPER_URL_COLUMN_NAME)
            {
                // UpURL is written as "" after a check with no parent probe, and holds DBNull
                // before any check. Both are skipped.
                if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty)
                {
                    if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                    {
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_browser, dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()) { UseShellExecute = true });
                    }
                }
            }
            else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_STAY_COLUMN_NAME)
            {
                // The grid and its columns are read-only, so clicking a check box does not change
                // it by itself. This handler flips the bound value in code instead, and
                // DefaultValue false makes the cast safe on rows nobody has touched.
                if ((bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = false;
                }
                else
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = true;
                }
            }
            else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_DELETE_COLUMN_NAME)
            {
                if ((bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = false;
                }
                else
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = true;
                }
            }
            else if (e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_NOT_REPLACE_COLUMN_NAME)
            {
                if ((bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = false;
                }
                else
                {
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = true;
                }
            }
        }

        /// <summary>
        /// Works in two passes over the grid rows. The first pass deletes shortcut files. The
        /// second rewrites the URL in files marked R when ReplaceRedirect is on. Rows stay in _dt
        /// and the grid afterwards, so a second click repeats the deletions on paths that no longer
        /// exist.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            // Start and Duplication stay disabled after this handler. Only btnRemove is turned
            // back on at the end.
            btnRemove.Enabled = false;
            btnStart.Enabled = false;
            btnDuplication.Enabled = false;

            //リンク切れの削除
            for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
            {
                //残す。削除。(×削除&&残すは保護対象を優先)
                if ((bool)dataGridView1.Rows[i].Cells[CONST_DELETE_COLUMN_NAME].Value && !(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                {
                    //削除チェックが入っていて残す項目にチェックが入っていない場合
                    System.IO.File.Delete(dataGridView1.Rows[i].Cells[CONST_FILE_NAME_COLUMN_NAME].Value.ToString());
                }
                //残す項目にチェックが入っていない場合、エラー項目を削除
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    // Reached only when DeleteFlag is off, or when both DeleteFlag and StayFlag
                    // are on. StayFlag still protects a × row.
                    if (!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                    {
                        System.IO.File.Delete(dataGridView1.Rows[i].Cells[CONST_FILE_NAME_COLUMN_NAME].Value.ToString());
                    }
                }
                //はてなマークも削除する場合かつ残す項目にチェックが入っていない場合、△項目を削除
                else if (DeleteHatena && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    // △ rows are removed only with the DeleteHatena option, and StayFlag still
                    // wins.
                    if (!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
                    {
                        System.IO.File.Delete(dataGridView1.Rows[i].Cells[CONST_FILE_NAME_COLUMN_NAME].Value.ToString());
                    }
                }
            }
            //リダイレクトを抹消する
            for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
            {
                // A rewrite needs the ReplaceRedirect option, NotReplaceFlag unset and Result R, and
                // a file that the first pass did not delete. The new URL comes from RedirectURL.
                if (ReplaceRedirect && !(bool)dataGridView1.Rows[i].Cells[CONST_NOT_REPLACE_COLUMN_NAME].Value && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT
                    && !((bool)dataGridView1.Rows[i].Cells[CONST_DELETE_COLUMN_NAME].Value && !(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value))
                {
                    // The old text is the URL as read from the file, so it matches the URL= line
                    // exactly.
                    string url = dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString();
                    // For an R row this is the final request URI, the https form or a status name
                    // from the 3xx exception branch. Whatever it holds replaces the old URL.
                    string newUrl = dataGridView1.Rows[i].Cells[CONST_REDIRECT_URL_COLUMN_NAME].Value.ToString();
                    string html = String.Empty;
                    System.IO.StreamReader sw = null;

                    try
                    {
                        // Read and written with the same Shift_JIS encoding, so characters that
                        // decoding kept come back as the same bytes.
                        sw = new System.IO.StreamReader(dataGridView1.Rows[i].Cells[CONST_FILE_NAME_COLUMN_NAME].Value.ToString(),
                                                                                    System.Text.Encoding.GetEncoding(BOOKMARKS_ENCODING));
                        html = sw.ReadToEnd();
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(CONST_ERROR_READ_FILE
                                                                , FavoriteLinkChecker.Properties.Resources.GCONST_ERROR);
                        // Returns without the completion message, and with Remove, Start and
                        // Duplication still disabled. Rows after this one are left unprocessed.
                        return;
                    }
                    finally
                    {
                        if (sw != null) { sw.Close(); }
                    }
                    html = html.Replace(url, newUrl);

                    System.IO.StreamWriter sw2 = null;

                    try
                    {
                        // false means overwrite: the file is truncated and replaced by the edited
                        // text.
                        sw2 = new System.IO.StreamWriter(dataGridView1.Rows[i].Cells[CONST_FILE_NAME_COLUMN_NAME].Value.ToString(),
                                                        false,
                                                        System.Text.Encoding.GetEncoding(BOOKMARKS_ENCODING));
                        sw2.Write(html);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(CONST_ERROR_WRITE_FILE
                                                                , FavoriteLinkChecker.Properties.Resources.GCONST_ERROR);
                        // Same early return as for a read failure. Files rewritten before this one
                        // keep their changes.
                        return;
                    }
                    finally
                    {
                        if (sw2 != null) { sw2.Close(); }
                    }
                }
            }
            // Shown after both passes, whether or not any file was deleted or rewritten.
            MessageBox.Show(CONST_COMPLETED_DELETE, FavoriteLinkChecker.Properties.Resources.GCONST_INFORMATION);
            btnRemove.Enabled = true;
        }

        /// <summary>
        /// お気に入りフォルダのパスを取得する
        /// </summary>
        /// <returns></returns>
        private string getFavoritePath()
        {
            //IO参照
            return Environment.GetFolderPath(System.Environment.SpecialFolder.Favorites);
        }
        #endregion

        /// <summary>
        /// オプションボタンクリック時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOption_Click(object sender, EventArgs e)
        {
            // Shown modally with this form as owner, and disposed by the using declaration once it
            // closes.
            using var opForm = new frmOption();
            opForm.ShowDialog(this);
        }
        /// <summary>
        /// Colours are set per cell, and this handler reapplies them after a header sort with the
        /// same mapping as Completed. Unlike Completed it does not test for null before calling
        /// ToString.
        /// </summary>
        private void dataGridView1_Sorted(object sender, EventArgs e)
        {
            int errorCounter = 0;
            int hatenaCounter = 0;
            for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
            {
                // Before any run, Result is DBNull and ToString gives "", so no row is coloured.
                if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
                {
                    errorCounter++;
                    for (int c = 0; c < this.dataGridView1.Columns.Count; c++)

                        this.dataGridView1.Rows[i].Cells[c].Style.BackColor = Color.Pink;
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
                {
                    hatenaCounter++;
                    for (int c = 0; c < this.dataGridView1.Columns.Count; c++)
                        this.dataGridView1.Rows[i].Cells[c].Style.BackColor = Color.LightYellow;
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
                {
                    for (int c = 0; c < this.dataGridView1.Columns.Count; c++)
                        this.dataGridView1.Rows[i].Cells[c].Style.BackColor = Color.LightGreen;
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
                {
                    for (int c = 0; c < this.dataGridView1.Columns.Count; c++)
                        this.dataGridView1.Rows[i].Cells[c].Style.BackColor = Color.Aqua;
                }
            }

        }

        /// <summary>
        /// Clearing the rows also empties the bound grid as the form closes.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            _dt.Clear();
        }

        /// <summary>
        ///スレッドからのコール
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInform_Click(object sender, EventArgs e)
        {
            //ここに表示処理があればプログレスバーやチェックボタンのラベル数値の増減などが可能
            int i = 0;
            // A row is pending while its Result reads as "". Every finished check writes a
            // non-empty symbol, so the count falls by one per completed task.
            for (int j = 0; j < _dt.Rows.Count; j++)
            {
                if (_dt.Rows[j]["Result"].ToString() == "") i++;
            }
            // For example, Maximum 120 with 30 pending gives 90.
            prgBar.Value = prgBar.Maximum - i;
            // Shows progress as total rows and how many remain, for example "120件中残り30件".
            lblErrorNumber.Text = _dt.Rows.Count.ToString() + "件中残り" + i.ToString() + "件";
            // Finishes the run when nothing is pending. After a cancel, every later callback also
            // calls Completed, since rows skipped by cancelled tasks never leave the pending
            // count.
            if (i == 0 || _canceled)
            {
                Completed();
            }
            // Repaints now so the new row value and the label show while checks continue.
            dataGridView1.Update();
        }

        /// <summary>
        /// Keeps one shortcut per repeated URL and deletes the other files, then rebuilds the table
        /// from disk. Checks from an earlier run are lost in the reload.
        /// </summary>
        private void btnDuplication_Click(object sender, EventArgs e)
        {
            btnDuplication.Enabled = false; ;
            btnRemove.Enabled = false;
            btnStart.Enabled = false;
            // _dicURL tells URLs apart by case, so the filter below compares them the same way.
            _dt.CaseSensitive = true;
            foreach (var key in _dicURL.Keys)
            {
                if (_dicURL[key] > 1)
                {
                    // Single quotes are doubled to escape them inside the filter literal. For
                    // example, a URL containing "it's" is searched as 'it''s'.
                    DataRow[] drt = _dt.Select("URL = '" + key.Replace("'", "''") + "'");
                    for (int i = 0; i < drt.Length; i++)
                    {
                        if (i > 0)
                        {
                            // The first row that Select returns is kept, and the files of the
                            // others are deleted. The rows themselves stay until ReadURLinFiles
                            // clears the table.
                            File.Delete(drt[i][CONST_FILE_NAME_COLUMN_INDEX].ToString());

                        }
                    }
                }
            }
            MessageBox.Show(CONST_CLEAR_DUPLICATION, FavoriteLinkChecker.Properties.Resources.GCONST_INFORMATION);
            // Rebuilds _dicURL and the duplicate count from the files left, and rebinds the grid.
            ReadURLinFiles();
            btnStart.Enabled = true;
            btnDuplication.Enabled = true;

        }
        /// <summary>
        /// Cancelling only sets a flag. Requests already sent keep running, and their results are
        /// still written when they finish.
        /// </summary>
        private async void btnCancel_Click(object sender, EventArgs e)
        {
            // Tasks that have not yet read the flag return without a result. Tasks already past
            // that point finish normally.
            _canceled = true;
            //Threadが停止する時間を考慮
            await Task.Delay(1000);
            // Runs after a one-second wait whether or not checks are still in flight, colouring
            // whatever results exist by then.
            Completed();
        }
    }
}
