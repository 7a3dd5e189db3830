/*
 * Loads the Edge favorites from their ESENT database into _dt, which is bound to the grid, checks
 * each URL over HTTP in parallel tasks, and soft-deletes chosen favorites in that same database.
 * GetBookmarkData fills _dt and the per-URL counts in _dicURL. btnStart_Click starts one DoCheck
 * task per row, and each task writes its result codes through Invoke into btnInform_Click, which
 * calls Completed once no Result is empty or the run is cancelled. btnRemove_Click and
 * btnDuplication_Click gather RowIds for removeData, which sets IsDeleted and DateUpdated. The
 * integer column constants must match _dt's column order.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Isam.Esent.Interop;

namespace FavoriteLinkChecker
{
    public partial class frmEdge : Form
    {
        /// <summary>
        /// 表示文字 
        /// ○：リンク切れがない
        /// </summary>
        const string CONST_OK = "○";
        /// <summary>
        /// 表示文字
        /// ×：リンク切れ
        /// </summary>
        const string CONST_BAD = "×";
        /// <summary>
        /// 表示文字
        /// △：アクセス拒否など
        /// </summary>
        const string CONST_HATENA = "△";
        /// <summary>
        /// 表示文字 
        /// R：リダイレクトあり
        /// </summary>
        const string CONST_REDIRECT = "R";
        /// <summary>
        /// 表示文字
        /// T：接続タイムアウト
        /// </summary>
        const string CONST_TIMEOUT = "T";
        /// <summary>
        /// 表示文字
        /// E：その他のエラー
        /// </summary>
        const string CONST_ERROR = "E";

        /// <summary>
        /// タイムアウト時間の初期値（ミリ秒）
        /// </summary>
        const int CONST_TIMEOUT_PERIOD = 10000;

        /// <summary>
        /// タイムアウト時間（ミリ秒）
        /// </summary>
        public int TimeoutPeriod { get; set; }

        MatchCollection _mcMain;

        /// <summary>
        /// 削除終了メッセージ
        /// </summary>
        const string CONST_COMPLETED_DELETE = "削除が終了しました。";
        /// <summary>
        /// 重複解消メッセージ
        /// </summary>
        const string CONST_CLEAR_DUPLICATION = "データの重複を解消しました。";

        /// <summary>
        /// 基準の列番号
        /// </summary>
        const int CONST_BASE_COLUMN_INDEX = 2;
        /// <summary>
        /// 重複数の列番号
        /// </summary>
        const int CONST_DUPLICATION_COUNT = 0;
        /// <summary>
        /// 残すフラグの列番号
        /// </summary>
        const int CONST_STAY_FLAG = 1;
        /// <summary>
        /// 結果の列番号
        /// </summary>
        const int CONST_RESULT_COLUMN_INDEX = 2;
        /// <summary>
        /// タイトルの列番号
        /// </summary>
        const int CONST_TITLE_COLUMN_INDEX = 3;
        /// <summary>
        /// URLの列番号
        /// </summary>
        const int CONST_URL_COLUMN_INDEX = 4;
        /// <summary>
        /// リダイレクトURLの列番号
        /// </summary>
        const int CONST_REDIRECT_URL_COLUMN_INDEX = 5;
        /// <summary>
        /// 上の階層の結果の列番号
        /// </summary>
        const int CONST_UPPER_RESULT_COLUMN_INDEX = 6;
        /// <summary>
        /// 上の階層のタイトルの列番号
        /// </summary>
        const int CONST_UPPER_TITLE_COLUMN_INDEX = 7;
        /// <summary>
        /// 上の階層のURLの列番号
        /// </summary>
        const int CONST_UPPER_URL_COLUMN_INDEX = 8;

        /// <summary>
        /// Edgeで開くときの接頭辞
        /// </summary>
        const string CONST_EDGE = "microsoft-edge:";

        /// <summary>
        /// ブックマークのエンコーディング
        /// </summary>
        private Encoding _bookmarkEncoding = new UTF8Encoding();
        /// <summary>
        /// Edgeのお気に入りのあるフォルダは固定
        /// </summary>
        private readonly string CONST_EDGE_1 = "Packages\\";
        /// <summary>
        /// Directory search pattern: getFavoritePath lists the folders under Packages that match it
        /// and goes on only when exactly one folder does.
        /// </summary>
        private readonly string CONST_EDGE_2 = "Microsoft.MicrosoftEdge_*";
        private readonly string CONST_EDGE_3 = "AC\\MicrosoftEdge\\User\\Default\\Favorites\\";
        /// <summary>
        /// Appended to the one matching package folder. The single subfolder found beneath the
        /// result is the folder that holds DBStore.
        /// </summary>
        private readonly string CONST_EDGE_4 = "AC\\MicrosoftEdge\\User\\Default\\DataStore\\Data\\nouser1\\";
        /// <summary>
        /// getFavoritePath joins DBStore\ to that subfolder and then adds the database file name to
        /// get the database path. The DBStore folder itself becomes the ESENT system path, and
        /// DBStore plus CONST_EDGE_6 becomes the log and temp path.
        /// </summary>
        private readonly string CONST_EDGE_5 = "DBStore\\";
        private readonly string CONST_EDGE_DB = "spartan.edb";
        private readonly string CONST_EDGE_6 = "LogFiles\\.";

        /// <summary>
        /// タイトル取得の正規表現
        /// </summary>
        private string REGEX_GET_TITLE = @"[<]title[>](?<t>[^<]*)[<]/title[>]";

        /// <summary>
        /// ブックマークのパス
        /// </summary>
        string _strBookmark = "";
        /// <summary>
        /// システムファイルのパス
        /// </summary>
        string _strSystemPath = "";
        /// <summary>
        /// ログファイルのパス
        /// </summary>
        string _strLogPath = "";

        /// <summary>
        /// 行番号の列名
        /// </summary>
        private readonly string CONST_ROWID_COLUMN_NAME = "RowId";
        /// <summary>
        /// URLの列名
        /// </summary>
        private readonly string CONST_URL_COLUMN_NAME = "URL";
        /// <summary>
        /// タイトルの列名
        /// </summary>
        private readonly string CONST_TITLE_COLUMN_NAME = "Title";
        /// <summary>
        /// リダイレクトURLの列名
        /// </summary>
        private readonly string CONST_REDIRECT_URL_COLUMN_NAME = "RedirectURL";
        /// <summary>
        /// 上の階層のURLの列名
        /// </summary>
        private readonly string CONST_UPPER_URL_COLUMN_NAME = "UpURL";
        /// <summary>
        /// 削除済み判定カラム名
        /// </summary>
        private readonly string CONST_ISDELETED_COLUMN_NAME = "IsDeleted";
        /// <summary>
        /// フォルダ判定カラム名
        /// </summary>
        private readonly string CONST_ISFOLDER_COLUMN_NAME = "IsFolder";
        /// <summary>
        /// 更新日
        /// </summary>
        private readonly string CONST_DATEUPDATED_COLUMN_NAME = "DateUpdated";

        /// <summary>
        /// Trueを表す値（Trueかどうかは255で判断する）
        /// </summary>
        private readonly int CONST_TRUE = 255;

        /// <summary>
        /// 重複している個数
        /// </summary>
        private int _duplicationCount = 0;

        /// <summary>
        /// URLを開くブラウザ
        /// </summary>
        private string _browser = "microsoft-edge:";

        /// <summary>
        /// URLごとの重複数管理
        /// </summary>
        private Dictionary<string, int> _dicURL = new Dictionary<string, int>();


        /// <summary>
        /// Holds one row per live, non-folder favorite. It is the grid's DataSource, the source of
        /// the check tasks and the target of their results. Its integer column positions are fixed
        /// by the Add order in frmEdge_Load and must match the CONST_*_COLUMN_INDEX values.
        /// </summary>
        DataTable _dt = new DataTable();

        #region 非同期用
        /// <summary>
        /// Milliseconds that the reader and writer locks wait. ReaderWriterLock throws
        /// ApplicationException when a lock is not granted in that time, so a check that hits the
        /// limit ends with an exception and writes no result.
        /// </summary>
        const int CONST_TIMEOUT_ASYNC = 500;
        /// <summary>
        /// Orders access to _dt rows between the pool threads and the UI thread. DoCheck takes the
        /// reader lock to read _canceled and the URL, and the writer lock to store the results and
        /// refresh progress.
        /// </summary>
        ReaderWriterLock rwl = new ReaderWriterLock();
        /// <summary>
        /// Gets one task per row each time DoWork runs, in row order. DoWork only appends to it.
        /// </summary>
        List<Task<DataRow>> _list = new List<Task<DataRow>>();

        /// <summary>
        /// Set by btnCancel_Click and cleared by btnStart_Click. DoCheck reads it under the reader
        /// lock before sending any request, and btnInform_Click treats it like the all-done state
        /// and calls Completed.
        /// </summary>
        private bool _canceled;
        #endregion

        #region リダイレクト先のタイトル取得用
        // Vlidate用のハンドラ
        HttpClientHandler handler = new HttpClientHandler();
        #endregion

        public frmEdge()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Locks every control that could reload or change _dt, or start another run, while tasks
        /// are pending. Completed re-enables all of them except btnStart.
        /// </summary>
        private void btnStart_Click(object sender, EventArgs e)
        {
            btnStart.Enabled = false;
            btnClose.Enabled = false;
            btnOption.Enabled = false;
            btnRemove.Enabled = false;
            btnDuplication.Enabled = false;
            ckbCheckUpDirectory.Enabled = false;
            dataGridView1.Enabled = false;

            // Reset before the tasks start, so a cancel from a previous run does not make every
            // new check return at once.
            _canceled = false;

            //プログレスバーの最大値
            progressBar1.Maximum = _dt.Rows.Count;

            //メインの処理
            DoWork();
            // With no rows no check reports back, so the run ends here.
            if (_dt.Rows.Count == 0)
            {
                Completed();
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            btnStart.Enabled = true;
            // Closing raises FormClosed, and frmEdge_FormClosed then clears the rows of _dt.
            this.Close();
        }

        private void btnOption_Click(object sender, EventArgs e)
        {
            using frmOption fo = new frmOption();
            // Shown modally with this form as owner. The using declaration disposes the dialog
            // when the handler returns.
            fo.ShowDialog(this);
        }

        /// <summary>
        /// Edgeのお気に入りのファイルパスを探して返す
        /// </summary>
        /// <param name="user">ファイルパスを探すのに必要なユーザー文字列</param>
        /// <returns>見つからなければ空文字</returns>
        private String getFavoritePath(ref string user, ref string SystemPath,ref string LogPath)
        {
            // rtn stays empty and is returned on every failure path. frmEdge_Load tests the result
            // against string.Empty to decide whether to load anything.
            String rtn = string.Empty;

            // The ref argument is overwritten with the LocalApplicationData folder and then built
            // up step by step, so whatever the caller passed in is ignored. The partial path stays
            // in it even when the method fails.
            user = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            if (user.EndsWith("\\"))
            {
                user += CONST_EDGE_1;
            }
            else
            {
                user += "\\" + CONST_EDGE_1;
            }
            // GetDirectories throws DirectoryNotFoundException when the Packages folder does not
            // exist. Nothing in this method catches it, so the exception reaches frmEdge_Load.
            string[] dirs = System.IO.Directory.GetDirectories(user, CONST_EDGE_2);
            // Zero matching package folders and several matching folders are both treated as an
            // unknown location, so the method never picks one of several.
            if (dirs.Length == 1)
            {
                if (dirs[0].EndsWith("\\"))
                {
                    user = dirs[0] + CONST_EDGE_4;
                }
                else
                {
                    user = dirs[0] + "\\" + CONST_EDGE_4;
                }
                // Every subfolder of nouser1 is listed. As with the package folder, exactly one
                // subfolder is required.
                dirs= System.IO.Directory.GetDirectories(user, "*");
                if (dirs.Length == 1)
                {
                    if (dirs[0].EndsWith("\\"))
                    {
                        user = dirs[0] + CONST_EDGE_5;
                    }
                    else
                    {
                        user = dirs[0] + "\\" +CONST_EDGE_5;
                    }
                    // LogPath and SystemPath are assigned before the database file is checked, so
                    // they are filled even when the method then returns empty.
                    LogPath = user + CONST_EDGE_6;
                    SystemPath = user;
                    user = user + CONST_EDGE_DB;
                    // Only the file's existence is tested here. Whether the file opens as an ESENT
                    // database is left to GetBookmarkData.
                    if (!System.IO.File.Exists(user))
                    {
                        System.Windows.Forms.MessageBox.Show("Edgeのお気に入りのデータベースを見つけれませんでした。", FavoriteLinkChecker.Properties.Resources.GCONST_ERROR);
                        return rtn;
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Edgeのお気に入りのパスを判断できません。", FavoriteLinkChecker.Properties.Resources.GCONST_ERROR);
                    return rtn;
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Edgeのお気に入りのパスを判断できません。", FavoriteLinkChecker.Properties.Resources.GCONST_ERROR);
                return rtn;
            }

            // On success the returned value and the ref argument hold the same database path, and
            // frmEdge_Load keeps that path in _strBookmark for both ESENT methods.
            return user;
        }


        /// <summary>
        /// Builds the schema of _dt, finds the database and loads the favorites. The schema must
        /// exist first because GetBookmarkData writes into these columns by name and by index.
        /// </summary>
        private void frmEdge_Load(object sender, EventArgs e)
        {
            //タイムアウト期間（ミリ秒）
            TimeoutPeriod = CONST_TIMEOUT_PERIOD;

            //この画面に表示するときは、グリッドは自動生成しない
            dataGridView1.AutoGenerateColumns = false;



            //列の定義
            DataColumn dc1 = new DataColumn();
            // Holds the per-URL count as text. GetBookmarkData writes it from _dicURL after all
            // rows are read.
            dc1.ColumnName = "Duplication";
            dc1.DataType = typeof(string);
            dc1.Caption = "重複";

            DataColumn dc2 = new DataColumn();
            dc2.ColumnName = "StayFlag";
            dc2.DataType = typeof(bool);
            dc2.Caption = "残す";
            // The default of false means that every loaded row has a bool here, so the (bool)
            // casts in btnRemove_Click and dataGridView1_CellContentClick always find a value.
            dc2.DefaultValue = false;

            DataColumn dc3 = new DataColumn();
            // Stays empty until that row's check finishes. btnInform_Click counts the rows whose
            // Result is still empty to know how many checks remain.
            dc3.ColumnName = "Result";
            dc3.DataType = typeof(string);
            dc3.Caption = "結果";

            DataColumn dc4 = new DataColumn();
            // Record id read from the database. removeData finds the records to mark as deleted by
            // comparing this value.
            dc4.ColumnName = this.CONST_ROWID_COLUMN_NAME;
            dc4.DataType = typeof(int);
            dc4.Caption = "行番号";

            DataColumn dc5 = new DataColumn();
            dc5.ColumnName = CONST_TITLE_COLUMN_NAME;
            dc5.DataType = typeof(string);
            dc5.Caption = "タイトル";


            DataColumn dc6 = new DataColumn();
            dc6.ColumnName = this.CONST_URL_COLUMN_NAME;
            dc6.DataType = typeof(string);
            dc6.Caption = "URL";

            DataColumn dc7 = new DataColumn();
            dc7.ColumnName = "RedirectURL";
            dc7.DataType = typeof(string);
            dc7.Caption = "リダイレクトURL";

            DataColumn dc8 = new DataColumn();
            dc8.ColumnName = "UpResult";
            dc8.DataType = typeof(string);
            dc8.Caption = "上の階層の結果";

            DataColumn dc9 = new DataColumn();
            dc9.ColumnName = "UpTitle";
            dc9.DataType = typeof(string);
            dc9.Caption = "上の階層のタイトル";

            DataColumn dc10 = new DataColumn();
            dc10.ColumnName = "UpURL";
            dc10.DataType = typeof(string);
            dc10.Caption = "上の階層のURL";

            // IsDeleted and IsFolder have no grid column. GetBookmarkData stores the raw flag
            // values in them while reading, and rows flagged 255 are never added to the table.
            DataColumn dc11 = new DataColumn();
            dc11.ColumnName = this.CONST_ISDELETED_COLUMN_NAME;
            dc11.DataType = typeof(Int32);

            DataColumn dc12 = new DataColumn();
            dc12.ColumnName = this.CONST_ISFOLDER_COLUMN_NAME;
            dc12.DataType = typeof(Int32);

            // The Add order fixes the integer indices: Duplication 0, StayFlag 1, Result 2, Title
            // 3, URL 4, RedirectURL 5, UpResult 6, UpTitle 7, UpURL 8, RowId 9, IsDeleted 10,
            // IsFolder 11. These match the CONST_*_COLUMN_INDEX values and the grid's column
            // order, so reordering these calls breaks every indexed read and write.
            this._dt.Columns.Add(dc1);
            this._dt.Columns.Add(dc2);
            this._dt.Columns.Add(dc3);
            this._dt.Columns.Add(dc5);
            this._dt.Columns.Add(dc6);
            this._dt.Columns.Add(dc7);
            this._dt.Columns.Add(dc8);
            this._dt.Columns.Add(dc9);
            this._dt.Columns.Add(dc10);
            // RowId is added after UpURL even though dc4 was built earlier. This keeps it at index
            // 9, behind all the columns that are addressed by constants.
            this._dt.Columns.Add(dc4);
            this._dt.Columns.Add(dc11);
            this._dt.Columns.Add(dc12);

            //ブックマークのパス取得
            if (this.getFavoritePath(ref this._strBookmark, ref this._strSystemPath, ref this._strLogPath) == string.Empty)
            {
                // No database was found. The controls are enabled but _dt stays empty, so Start
                // finds no rows and goes straight to Completed. btnRemove stays disabled.
                btnStart.Enabled = true;
                btnClose.Enabled = true;
                btnOption.Enabled = true;
                btnRemove.Enabled = false;
                ckbCheckUpDirectory.Enabled = true;
                dataGridView1.Enabled = true;
                btnDuplication.Enabled = true;
            }
            else
            {
                // Allows TLS 1.0, 1.1 and 1.2 through the process-wide ServicePointManager. This
                // is set once, before any check can start.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                                       | SecurityProtocolType.Tls11
                                                       | SecurityProtocolType.Tls12;

                //ブックマークの取得
                if (!this.GetBookmarkData())
                {
                    // On failure the grid still shows the rows read before the error, because
                    // GetBookmarkData binds _dt before it returns false.
                    MessageBox.Show("ブックマークの読み込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
        }


        /// <summary>
        /// タスク作成
        /// </summary>
        /// <returns></returns>
        private DataTable DoWork()
        {
            // Starts one task per row and awaits none of them. The tasks run at the same time on
            // the thread pool, and their results arrive one by one through Invoke and
            // btnInform_Click, not through the table this method returns.
            for (int intIdx = 0; intIdx < this._dt.Rows.Count; intIdx++)
            {

                var task = this.AsyncTCP(this._dt.Rows[intIdx]);
                this._list.Add(task);
            }
            return this._dt;
        }

        /// <summary>
        /// 1件ごとのタスク化
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private Task<DataRow> AsyncTCP(DataRow dr) =>
             Task.Run(() =>
             {
                 // Task.Run with an async lambda returning Task<DataRow> unwraps the inner task.
                 // The returned task therefore completes when DoCheck finishes all its awaits, not
                 // at its first await, and DoCheck starts on a pool thread, not on the UI thread.
                 return DoCheck(dr);
             });

        /// <summary>
        /// 1件分のURLをチェックして結果を行に書き込む
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        private async Task<DataRow> DoCheck(DataRow dr)
        {
            string strInformation = string.Empty;
            string strGetURL = string.Empty;

            // The reader lock lets many checks read at once, but none of them while a result is
            // being written under the writer lock.
            rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
            try
            {
                // A cancelled check returns the row untouched and makes no Invoke call. Its Result
                // stays empty, so finishing the run depends on _canceled being tested in
                // btnInform_Click.
                if (this._canceled)
                {
                    return dr;
                }
                // The URL is copied to a local so that all the HTTP work below runs without
                // holding the lock.
                strGetURL = dr[CONST_URL_COLUMN_NAME].ToString();
            }
            finally
            {
                rwl.ReleaseReaderLock();
            }

            String strUpperURL = string.Empty;
            string strResult = string.Empty;
            string strUpperResult = string.Empty;
            string strRedirectURL = string.Empty;
            string strHTML = string.Empty;

            // The pattern captures the text between <title> and </title>, up to the first '<'. For
            // example, '<TITLE>Top</TITLE>' gives 'Top' because of IgnoreCase. A title tag that
            // has attributes does not match.
            Regex rTitle2 = new Regex(@REGEX_GET_TITLE, RegexOptions.IgnoreCase);
            string strTitle = string.Empty;

            // Every check's client is built on the one shared handler field, so all checks share
            // its connections and its redirect settings. The timeout comes from TimeoutPeriod,
            // which frmEdge_Load sets to 10000 ms.
            var client = new HttpClient(this.handler);
            client.Timeout = TimeSpan.FromMilliseconds(TimeoutPeriod);
            HttpResponseMessage res = null;

            try
            {
                // GetAsync returns a response for any status code, including 4xx and 5xx. A
                // failure to resolve the host or to connect throws HttpRequestException, and the
                // client timeout surfaces as TaskCanceledException. Redirects are followed by
                // default, so res describes the last hop.
                res = await client.GetAsync(strGetURL);

                if (res != null)
                {
                    // 408 and 504 are tested before the general 400-or-higher test, so they get T
                    // and not E.
                    if (res.StatusCode == HttpStatusCode.RequestTimeout || res.StatusCode == HttpStatusCode.GatewayTimeout)
                    {
                        strResult = CONST_TIMEOUT;
                    }
                    else if ((int)res.StatusCode >= 400)
                    {
                        //なんかエラーはある
                        if (res.StatusCode == HttpStatusCode.NotFound)
                        {
                            // Only 404 counts as a broken link (×); every other 4xx or 5xx status
                            // gets E. Deletion acts on × rows, and on △ rows only when ckbHatena
                            // is checked, so E rows are never deleted.
                            strResult = CONST_BAD;
                        }
                        else
                        {
                            strResult = CONST_ERROR;
                        }
                        // For an error, the reason phrase (for example 'Not Found') goes into the
                        // RedirectURL column. dataGridView1_CellContentClick does not open it,
                        // because it does not start with 'http'.
                        strRedirectURL = res.ReasonPhrase;

                        //4XX系エラー（リンク切れはあるが他のURLでは見られているかもしれないので調べてみる）
                        if (this.ckbCheckUpDirectory.Checked)
                        {
                            Regex rt = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);

                            Match m = rt.Match(strGetURL);
                            string strParentDir = string.Empty;

                            if (m.Success)
                            {
                                strUpperURL = m.Groups["host"].ToString();
                                strParentDir = m.Groups["path"].ToString();
                                //最後から見て「/」が見つかったところで終了すればいい
                                int it = strParentDir.LastIndexOf(@"/");
                                if (it >= 0)
                                {
                                    strParentDir = strParentDir.Substring(0, it);

                                    //もういっかい
                                    int it2 = strParentDir.LastIndexOf(@"/");
                                    if (it2 >= 0)
                                    {
                                        strParentDir = strParentDir.Substring(0, it2);
                                    }
                                }
                            }
                            strUpperURL = strUpperURL + strParentDir;

                            //さっき見た結果と同じだったらRequest先を見なくても終了
                            if (strUpperURL == strGetURL)
                            {
                                strUpperResult = strResult;
                            }
                            else
                            {
                                // A separate client with the default handler and the same timeout.
                                // The using declaration disposes it when this block ends.
                                using var client2 = new HttpClient();
                                client2.Timeout = TimeSpan.FromMilliseconds(this.TimeoutPeriod);
                                HttpResponseMessage res2 = null;

                                try
                                {
                                    res2 = await client2.GetAsync(strUpperURL);

                                    if (res2 != null)
                                    {
                                        if (res2.StatusCode == HttpStatusCode.RequestTimeout || res2.StatusCode == HttpStatusCode.GatewayTimeout)
                                        {
                                            strUpperResult = CONST_TIMEOUT;
                                        }
                                        else if ((int)res2.StatusCode >= 400)
                                        {
                                            if (res2.StatusCode == HttpStatusCode.NotFound)
                                            {
                                                strUpperResult = CONST_BAD;
                                            }
                                            else
                                            {
                                                strUpperResult = CONST_ERROR;
                                            }
                                        }
                                        else if ((int)res2.StatusCode >= 300)
                                        {
                                            // A 3xx left after the handler has followed redirects
                                            // means the chain stopped there. RedirectURL then gets
                                            // the parent's last requested URL, which replaces the
                                            // reason phrase stored above.
                                            strRedirectURL = res2.RequestMessage.RequestUri.AbsoluteUri; //二重になるのでリダイレクトが終わって最終アクセスしたURLを保存しておく
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                        else if (res2.RequestMessage.RequestUri.AbsoluteUri == new Uri(strUpperURL).AbsoluteUri)
                                        {
                                            //正常系
                                            strUpperResult = CONST_OK;

                                            //タイトル取得
                                            strHTML = await res2.Content.ReadAsStringAsync();

                                            Match Match2 = rTitle2.Match(strHTML);

                                            if (Match2.Success)
                                            {
                                                strTitle = Match2.Groups["t"].Value;
                                            }
                                            else
                                            {
                                                // The fallback text goes into UpTitle, so a
                                                // reachable parent with no matching title tag does
                                                // not show a blank title.
                                                strTitle = "タイトルを取得できませんでした。";
                                            }
                                        }
                                        else
                                        {
                                            //正常系はあるけど判断つけれない
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                    }
                                    else
                                    {
                                        strUpperResult = CONST_HATENA;
                                    }
                                }
                                catch (TaskCanceledException)
                                {
                                    // No cancellation token is passed, so a TaskCanceledException
                                    // here is the client timeout, and the parent counts as T.
                                    strUpperResult = CONST_TIMEOUT;
                                }
                                catch (HttpRequestException e)
                                {
                                    //HTTPで拡張コードでうまく拾えている場合はここで処理を行うらしい
                                    if (e.StatusCode == null)
                                    {
                                        // No response arrived, so the parent cannot be judged.
                                        strUpperResult = CONST_HATENA;
                                    }
                                    else if (e.StatusCode == HttpStatusCode.RequestTimeout || e.StatusCode == HttpStatusCode.GatewayTimeout)
                                    {
                                        strUpperResult = CONST_TIMEOUT;
                                    }
                                    else if ((int)e.StatusCode >= 400)
                                    {
                                        //なんかエラーはある
                                        if (e.StatusCode == HttpStatusCode.NotFound)
                                        {
                                            strUpperResult = CONST_BAD;
                                        }
                                        else
                                        {
                                            strUpperResult = CONST_ERROR;
                                        }
                                    }
                                    else if ((int)e.StatusCode >= 300)
                                    {
                                        strUpperResult =CONST_REDIRECT;
                                    }
                                    else
                                    {
                                        strUpperResult = CONST_OK;
                                    }
                                }
                                finally
                                {
                                    res2 = null;
                                }
                            }

                        }
                    }
                    else if ((int)res.StatusCode >= 300)
                    {
                        // Because the handler follows redirects, a 3xx here is the final response
                        // of a chain. Its request URI is stored as the redirect target.
                        strRedirectURL = res.RequestMessage.RequestUri.AbsoluteUri; //二重になるのでリダイレクトが終わって最終アクセスしたURLを保存しておく
                        strResult = CONST_REDIRECT;
                    }
                    else if (res.RequestMessage.RequestUri.AbsoluteUri == strGetURL)
                    {
                        //正常系
                        strResult = CONST_OK;
                    }
                    else
                    {
                        //正常系はあるけど判断つけれない
                        strResult = CONST_REDIRECT;
                        strRedirectURL = res.RequestMessage.RequestUri.AbsoluteUri; //二重になるのでリダイレクトが終わって最終アクセスしたURLを保存しておく
                    }
                }
                else
                {
                    //はてな！
                    strResult = CONST_HATENA;
                }
            }
            catch (TaskCanceledException)
            {
                // Timeout of the main request. No parent check and no https retry follow.
                strResult = CONST_TIMEOUT;
            }
            catch (HttpRequestException e)
            {
                //HTTPで拡張コードでうまく拾えている場合はここで処理を行うらしい
                strResult = CONST_BAD;
                // The exception message is put in UpResult first. Branches below that set
                // strUpperResult replace it. The others keep it, including the no-status branch
                // and 4xx without the parent check.
                strUpperResult = e.Message;

                // A non-null StatusCode means the exception came with a response status. A null
                // one means no response arrived at all, which the else branch handles with an
                // https retry.
                if (e.StatusCode != null)
                {
                    if ((int)e.StatusCode >= 400)
                    {
                        //なんかエラーはある
                        if (e.StatusCode == HttpStatusCode.NotFound)
                        {
                            strResult = CONST_BAD;
                        }
                        else
                        {
                            strResult = CONST_ERROR;
                        }
                        strRedirectURL = e.Message;

                        //4XX系エラー（リンク切れはあるが他のURLでは見られているかもしれないので調べてみる）
                        if (this.ckbCheckUpDirectory.Checked)
                        {
                            Regex rt = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);

                            Match m = rt.Match(strGetURL);
                            string strParentDir = string.Empty;

                            if (m.Success)
                            {
                                strUpperURL = m.Groups["host"].ToString();
                                strParentDir = m.Groups["path"].ToString();
                                //最後から見て「/」が見つかったところで終了すればいい
                                int it = strParentDir.LastIndexOf(@"/");
                                if (it >= 0)
                                {
                                    strParentDir = strParentDir.Substring(0, it);


                                    //もういっかい
                                    int it2 = strParentDir.LastIndexOf(@"/");
                                    if (it2 >= 0)
                                    {
                                        strParentDir = strParentDir.Substring(0, it2);
                                    }
                                    strParentDir = strParentDir + "/";
                                }
                            }
                            strUpperURL = strUpperURL + strParentDir;

                            //さっき見た結果と同じだったらRequest先を見なくても終了
                            if (strUpperURL == strGetURL)
                            {
                                strUpperResult = strResult;
                            }
                            else
                            {
                                // res is reused for the parent request, and the finally below sets
                                // it to null again.
                                res = null;
                                using var client2 = new HttpClient();
                                client2.Timeout = TimeSpan.FromMilliseconds(this.TimeoutPeriod);
                                try
                                {
                                    res = await client2.GetAsync(strUpperURL);

                                    if (res != null)
                                    {
                                        if (res.StatusCode == HttpStatusCode.RequestTimeout || res.StatusCode == HttpStatusCode.GatewayTimeout)
                                        {
                                            strUpperResult = CONST_TIMEOUT;
                                        }
                                        else if ((int)res.StatusCode >= 400)
                                        {
                                            if (res.StatusCode == HttpStatusCode.NotFound)
                                            {
                                                strUpperResult = CONST_BAD;
                                            }
                                            else
                                            {
                                                strUpperResult = CONST_ERROR;
                                            }
                                        }
                                        else if ((int)res.StatusCode >= 300)
                                        {
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                        else if (res.RequestMessage.RequestUri.AbsoluteUri == new Uri(strUpperURL).AbsoluteUri)
                                        {
                                            //正常系
                                            strUpperResult = CONST_OK;

                                            //タイトル取得
                                            strHTML = await res.Content.ReadAsStringAsync();

                                            Match Match2 = rTitle2.Match(strHTML);

                                            if (Match2.Success)
                                            {
                                                strTitle = Match2.Groups["t"].Value;
                                            }
                                            else
                                            {
                                                strTitle = "タイトルを取得できませんでした。";
                                            }

                                            // The page text is dropped once the title has been
                                            // taken from it.
                                            strHTML = string.Empty;
                                        }
                                        else
                                        {
                                            //正常系はあるけど判断つけれない
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                    }
                                    else
                                    {
                                        strUpperResult = CONST_HATENA;
                                    }
                                }
                                catch (HttpRequestException ex)
                                {
                                    //HTTPで拡張コードでうまく拾えている場合はここで処理を行うらしい
                                    if (ex.StatusCode == HttpStatusCode.RequestTimeout || ex.StatusCode == HttpStatusCode.GatewayTimeout)
                                    {
                                        strUpperResult = CONST_TIMEOUT;
                                    }
                                    else if ((int)ex.StatusCode >= 400)
                                    {
                                        //なんかエラーはある
                                        if (ex.StatusCode == HttpStatusCode.NotFound)
                                        {
                                            strUpperResult = CONST_BAD;
                                        }
                                        else
                                        {
                                            strUpperResult = CONST_ERROR;
                                        }
                                    }
                                    else if ((int)ex.StatusCode >= 300)
                                    {
                                        strUpperResult = CONST_REDIRECT;
                                    }
                                    else
                                    {
                                        strUpperResult = CONST_OK;
                                    }
                                }
                                catch (TaskCanceledException)
                                {
                                    strUpperResult = CONST_TIMEOUT;
                                }
                                catch (Exception ex2)
                                {
                                    // Any other failure of the parent request marks only the
                                    // parent as △. The main result set above stays as it is.
                                    strUpperResult = CONST_HATENA;
                                }
                                finally
                                {
                                    res = null;
                                }
                            }

                        }
                    }
                    else if ((int)e.StatusCode >= 300)
                    {
                        // Only the name of the status enum value is available here, so that name
                        // goes into RedirectURL instead of an address.
                        strRedirectURL = e.StatusCode.ToString(); //リダイレクトが2つ以上存在する場合は結局わからないっていう
                        strResult = CONST_REDIRECT;
                    }
                    else
                    {
                        strResult = CONST_OK;
                    }

                }
                else
                {
                    // No response arrived. The favorite is △ with the error text as its
                    // RedirectURL, unless the https retry below reaches the page.
                    strResult = CONST_HATENA;
                    strRedirectURL = e.Message;
                    //httpで繋がらなかったらhttpsでもう一度チェック
                    if (strGetURL.StartsWith("http://"))
                    {
                        strUpperURL = strGetURL;
                        strUpperURL = strUpperURL.Replace("http://", "https://");
                        using var client2 = new HttpClient();
                        client2.Timeout = TimeSpan.FromMilliseconds(TimeoutPeriod);
                        try
                        {
                            // A success over https means the favorite moved there; any other
                            // status is read in the catch below.
                            using (HttpResponseMessage res3 = await client2.GetAsync(strUpperURL))
                            {
                                res3.EnsureSuccessStatusCode();
                            }
                            // Reached only after a 2xx over https. The favorite is marked R, with
                            // the https address as its redirect.
                            strResult = CONST_REDIRECT;
                            strRedirectURL = strUpperURL;
                        }
                        catch (HttpRequestException ex)
                        {
                            // EnsureSuccessStatusCode puts the status on the exception. A null
                            // StatusCode means the https connection itself failed, so the favorite
                            // stays △.
                            if (ex.StatusCode != null)
                            {
                                //HTTPで拡張コードでうまく拾えている場合はここで処理を行うらしい
                                if (ex.StatusCode == HttpStatusCode.RequestTimeout || ex.StatusCode == HttpStatusCode.GatewayTimeout)
                                {
                                    strResult = CONST_TIMEOUT;
                                }
                                else if ((int)ex.StatusCode >= 400)
                                {
                                    //なんかエラーはある
                                    if (ex.StatusCode == HttpStatusCode.NotFound)
                                    {
                                        strResult = CONST_BAD;
                                    }
                                    else
                                    {
                                        strResult = CONST_ERROR;
                                    }
                                }
                                else if ((int)ex.StatusCode >= 300)
                                {
                                    // Any non-error status over https still counts as the page
                                    // having moved to the https address, so both branches mark R
                                    // with that URL.
                                    strResult = CONST_REDIRECT;
                                    strRedirectURL = strUpperURL;
                                }
                                else
                                {
                                    strResult = CONST_REDIRECT;
                                    strRedirectURL = strUpperURL;
                                }

                            }
                            else
                            {
                                strResult = CONST_HATENA;
                            }
                        }
                        catch (TaskCanceledException)
                        {
                            // A timeout on the https retry is the favorite's result.
                            strResult = CONST_TIMEOUT;
                        }


                    }
                }
            }
            catch
            {
                //Uriを作れなかったらはてな！
                strResult = CONST_HATENA;
            }
            finally
            {
                res = null;
            }

            // DoCheck runs on pool threads, so the results are written and the progress refreshed on
            // the UI thread, which owns the grid bound to _dt. The writer lock is taken there, so no
            // task waits on it while the grid repaints, and it keeps these writes apart from the
            // read at the start of DoCheck.
            Invoke(new delProgress(() =>
            {
                rwl.AcquireWriterLock(CONST_TIMEOUT_ASYNC);
                try
                {
                    // Results are written by integer index, so these writes depend on the column
                    // order of _dt set in frmEdge_Load.
                    dr[CONST_RESULT_COLUMN_INDEX] = strResult;

                    // An empty redirect text leaves the column as it was, so a value from an
                    // earlier run stays. The three upper-level columns are always overwritten,
                    // with empty strings when no parent was checked.
                    if (strRedirectURL != string.Empty) { dr[CONST_REDIRECT_URL_COLUMN_INDEX] = strRedirectURL; }

                    //上の階層のタイトル
                    dr[CONST_UPPER_TITLE_COLUMN_INDEX] = strTitle;

                    //上の階層またはhttpsへ変えたURL
                    dr[CONST_UPPER_URL_COLUMN_INDEX] = strUpperURL;

                    //↑もリンク切れかもしれないからその結果
                    dr[CONST_UPPER_RESULT_COLUMN_INDEX] = strUpperResult;

                    // Refreshes the progress and calls Completed once no Result is empty. This
                    // runs on the UI thread while the writer lock is still held.
                    MyDelegate();
                }
                finally
                {
                    rwl.ReleaseWriterLock();
                }
            }));
            
            
            // The returned row is the same object that was just updated, and it becomes the result
            // of the task kept in _list.
            return dr;
        }



        /// <summary>
        /// チェック実行（HttpWebRequest版）
        /// </summary>
        /// <param name="dr">チェックする行</param>
        /// <returns></returns>
        private DataRow DoCheck_OLD(DataRow dr)
        {
            string strInformation = string.Empty;
            string strGetURL = string.Empty;

            rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
            try
            {
                if (this._canceled)
                {
                    return dr;
                }
                strGetURL = dr[CONST_URL_COLUMN_NAME].ToString();
            }
            finally
            {
                rwl.ReleaseReaderLock();
            }

            String strUpperURL = string.Empty;
            string strResult = string.Empty;
            string strUpperResult = string.Empty;
            string strRedirectURL = string.Empty;
            string strHTML = string.Empty;

            Regex rTitle2 = new Regex(@REGEX_GET_TITLE, RegexOptions.IgnoreCase);
            string strTitle = string.Empty;

            // HttpWebRequest.GetResponse throws WebException for 4xx and 5xx statuses. In this
            // method, therefore, most error classification happens in the catch blocks, which read
            // the status from ex.Response.
            HttpWebRequest web_req = (HttpWebRequest)HttpWebRequest.Create(strGetURL);
            // Timeout is in milliseconds, the same unit as TimeoutPeriod.
            web_req.Timeout = TimeoutPeriod;
            HttpWebResponse web_res = null;
            System.IO.Stream st = null;
            System.IO.StreamReader sr = null;

            try
            {
                web_res = (HttpWebResponse)web_req.GetResponse();
                while (true)
                {
                    //応答ストリームを取得
                    st = web_res.GetResponseStream();

                    //取得できなかったらすべて終了
                    if (st != null)
                    {
                        //ストリームを開く
                        sr = new System.IO.StreamReader(st);

                        //ストリームが開けなかったらすべて終了
                        if (sr != null)
                        {
                            break;
                        }
                    }
                }
                // The main response body is never read. The reader is closed before the status is
                // examined.
                sr.Close();

                if (web_res != null)
                {
                    if (web_res.StatusCode == HttpStatusCode.RequestTimeout || web_res.StatusCode == HttpStatusCode.GatewayTimeout)
                    {
                        strResult = CONST_TIMEOUT;
                    }
                    else if ((int)web_res.StatusCode >= 400)
                    {
                        //なんかエラーはある
                        strResult = CONST_BAD;
                        // Here any status of 400 or more, 404 included, is marked ×. No E result
                        // is produced on this path.
                        strRedirectURL = web_res.StatusDescription;

                        //4XX系エラー（リンク切れはあるが他のURLでは見られているかもしれないので調べてみる）
                        if (this.ckbCheckUpDirectory.Checked)
                        {
                            Regex r = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);

                            Match m = r.Match(strGetURL);
                            string strParentDir = string.Empty;

                            if (m.Success)
                            {
                                strUpperURL = m.Groups["host"].ToString();
                                strParentDir = m.Groups["path"].ToString();
                                //最後から見て「/」が見つかったところで終了すればいい
                                int i = strParentDir.LastIndexOf(@"/");
                                if (i >= 0)
                                {
                                    strParentDir = strParentDir.Substring(0, i);

                                    //もういっかい
                                    int i2 = strParentDir.LastIndexOf(@"/");
                                    if (i2 >= 0)
                                    {
                                        strParentDir = strParentDir.Substring(0, i2);
                                    }
                                }
                            }
                            strUpperURL = strUpperURL + strParentDir;

                            //さっき見た結果と同じだったらRequest先を見なくても終了
                            if (strUpperURL == strGetURL)
                            {
                                strUpperResult = strResult;
                            }
                            else
                            {
                                HttpWebRequest web_req2 = (HttpWebRequest)HttpWebRequest.Create(strUpperURL);
                                web_req2.Timeout = this.TimeoutPeriod;
                                HttpWebResponse web_res2 = null;
                                System.IO.Stream st2 = null;
                                System.IO.StreamReader sr2 = null;

                                try
                                {
                                    web_res2 = (HttpWebResponse)web_req2.GetResponse();
                                    while (true)
                                    {
                                        //応答ストリームを取得
                                        st2 = web_res2.GetResponseStream();

                                        //取得できなかったらすべて終了
                                        if (st2 != null)
                                        {
                                            //ストリームを開く
                                            sr2 = new System.IO.StreamReader(st2);

                                            //ストリームが開けなかったらすべて終了
                                            if (sr2 != null)
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    if (web_res2 != null)
                                    {
                                        if (web_res2.StatusCode == HttpStatusCode.RequestTimeout || web_res2.StatusCode == HttpStatusCode.GatewayTimeout)
                                        {
                                            strUpperResult = CONST_TIMEOUT;
                                        }
                                        else if ((int)web_res2.StatusCode >= 400)
                                        {
                                            strUpperResult = CONST_BAD;
                                        }
                                        else if ((int)web_res2.StatusCode >= 300)
                                        {
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                        else if (web_res2.ResponseUri.AbsoluteUri == strUpperURL)
                                        {
                                            //正常系
                                            strUpperResult = CONST_OK;

                                            //タイトルを取得するため捜査
                                            strHTML = sr2.ReadToEnd();
                                            // The parent's title is taken only when its
                                            // ResponseUri equals the trimmed URL exactly, with no
                                            // Uri normalization.
                                            Match Match2 = rTitle2.Match(strHTML);

                                            if (Match2.Success)
                                            {
                                                strTitle = Match2.Groups["t"].Value;
                                            }
                                            else
                                            {
                                                strTitle = "タイトルを取得できませんでした。";
                                            }
                                        }
                                        else
                                        {
                                            //正常系はあるけど判断つけれない
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                    }
                                    else
                                    {
                                        strUpperResult = CONST_HATENA;
                                    }
                                }
                                catch (WebException ex2)
                                {
                                    //HTTPで拡張コードでうまく拾えている場合はここで処理を行うらしい
                                    HttpWebResponse web_res3 = (HttpWebResponse)ex2.Response;
                                    // Error statuses of the parent arrive here through
                                    // ex2.Response. With no response at all, the parent is △.
                                    if (web_res3 != null)
                                    {
                                        if (web_res3.StatusCode == HttpStatusCode.RequestTimeout || web_res3.StatusCode == HttpStatusCode.GatewayTimeout)
                                        {
                                            strUpperResult = CONST_TIMEOUT;
                                        }
                                        else if ((int)web_res3.StatusCode >= 400)
                                        {
                                            //なんかエラーはある
                                            strUpperResult = CONST_BAD;
                                        }
                                        else if ((int)web_res3.StatusCode >= 300)
                                        {
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                        else if (web_res3.ResponseUri.AbsoluteUri == strUpperURL)
                                        {
                                            strUpperResult = CONST_OK;
                                        }
                                        else
                                        {
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                    }
                                    else
                                    {
                                        strUpperResult = CONST_HATENA;
                                    }

                                    if (web_res3 != null)
                                    {
                                        // The error response is closed here, because the finally
                                        // closes only sr2 and web_res2.
                                        web_res3.Close();
                                    }
                                }
                                finally
                                {
                                    if (sr2 != null)
                                    {
                                        sr2.Close();
                                    }
                                    if (web_res2 != null)
                                    {
                                        web_res2.Close();
                                    }
                                }
                            }

                        }
                    }
                    else if ((int)web_res.StatusCode >= 300)
                    {
                        strRedirectURL = web_res.ResponseUri.AbsoluteUri; //二重になるのでリダイレクトが終わって最終アクセスしたURLを保存しておく
                        strResult = CONST_REDIRECT;
                    }
                    else if (web_res.ResponseUri.AbsoluteUri == strGetURL)
                    {
                        //正常系
                        strResult = CONST_OK;
                    }
                    else
                    {
                        //正常系はあるけど判断つけれない
                        strResult = CONST_REDIRECT;
                        strRedirectURL = web_res.ResponseUri.AbsoluteUri; //二重になるのでリダイレクトが終わって最終アクセスしたURLを保存しておく
                    }
                }
                else
                {
                    //はてな！
                    strResult = CONST_HATENA;
                }
            }
            catch (WebException ex)
            {
                //HTTPで拡張コードでうまく拾えている場合はここで処理を行うらしい
                HttpWebResponse web_res4 = (HttpWebResponse)ex.Response;
                // web_res4 is null when no response arrived, for example after a name resolution,
                // connection or timeout failure. The favorite is then △ with the exception text,
                // and no other address is tried.
                if (web_res4 != null)
                {
                    if ((int)web_res4.StatusCode >= 400)
                    {
                        //なんかエラーはある
                        strResult = CONST_BAD;
                        strRedirectURL = web_res4.StatusDescription;

                        //4XX系エラー（リンク切れはあるが他のURLでは見られているかもしれないので調べてみる）
                        if (this.ckbCheckUpDirectory.Checked)
                        {
                            Regex r = new Regex(@"^(?<host>https?://)(?<path>.+)", RegexOptions.IgnoreCase);

                            Match m = r.Match(strGetURL);
                            string strParentDir = string.Empty;

                            if (m.Success)
                            {
                                strUpperURL = m.Groups["host"].ToString();
                                strParentDir = m.Groups["path"].ToString();
                                //最後から見て「/」が見つかったところで終了すればいい
                                int i = strParentDir.LastIndexOf(@"/");
                                if (i >= 0)
                                {
                                    strParentDir = strParentDir.Substring(0, i);


                                    //もういっかい
                                    int i2 = strParentDir.LastIndexOf(@"/");
                                    if (i2 >= 0)
                                    {
                                        strParentDir = strParentDir.Substring(0, i2);
                                    }
                                    strParentDir = strParentDir + "/";
                                }
                            }
                            strUpperURL = strUpperURL + strParentDir;

                            //さっき見た結果と同じだったらRequest先を見なくても終了
                            if (strUpperURL == strGetURL)
                            {
                                strUpperResult = strResult;
                            }
                            else
                            {
                                HttpWebRequest web_req3 = (HttpWebRequest)HttpWebRequest.Create(strUpperURL);
                                web_req3.Timeout = this.TimeoutPeriod;
                                HttpWebResponse web_res5 = null;
                                System.IO.Stream st3 = null;
                                System.IO.StreamReader sr3 = null;

                                try
                                {
                                    web_res5 = (HttpWebResponse)web_req3.GetResponse();
                                    while (true)
                                    {
                                        //応答ストリームを取得
                                        st3 = web_res5.GetResponseStream();

                                        //取得できなかったらすべて終了
                                        if (st3 != null)
                                        {
                                            //ストリームを開く
                                            sr3 = new System.IO.StreamReader(st3);

                                            //ストリームが開けなかったらすべて終了
                                            if (sr3 != null)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    if (web_res5 != null)
                                    {
                                        if (web_res5.StatusCode == HttpStatusCode.RequestTimeout || web_res5.StatusCode == HttpStatusCode.GatewayTimeout)
                                        {
                                            strUpperResult = CONST_TIMEOUT;
                                        }
                                        else if ((int)web_res5.StatusCode >= 400)
                                        {
                                            //なんかエラーはある
                                            strUpperResult = CONST_BAD;
                                        }
                                        else if ((int)web_res5.StatusCode >= 300)
                                        {
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                        else if (web_res5.ResponseUri.AbsoluteUri == strUpperURL)
                                        {
                                            //正常系
                                            strUpperResult = CONST_OK;

                                            //タイトルを取得するため捜査
                                            strHTML = sr3.ReadToEnd();
                                            Match Match3 = rTitle2.Match(strHTML);

                                            if (Match3.Success)
                                            {
                                                strTitle = Match3.Groups["t"].Value;
                                            }
                                            else
                                            {
                                                strTitle = "タイトルを取得できませんでした。";
                                            }
                                            strHTML = string.Empty;
                                        }
                                        else
                                        {
                                            //正常系はあるけど判断つけれない
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                    }
                                    else
                                    {
                                        strUpperResult = CONST_HATENA;
                                    }
                                }
                                catch (WebException ex2)
                                {
                                    //HTTPで拡張コードでうまく拾えている場合はここで処理を行うらしい
                                    HttpWebResponse web_res6 = (HttpWebResponse)ex2.Response;
                                    if (web_res6 != null)
                                    {
                                        if (web_res6.StatusCode == HttpStatusCode.RequestTimeout || web_res6.StatusCode == HttpStatusCode.GatewayTimeout)
                                        {
                                            strResult = CONST_TIMEOUT;
                                        }
                                        else if ((int)web_res6.StatusCode >= 400)
                                        {
                                            //なんかエラーはある
                                            strUpperResult = CONST_BAD;
                                        }
                                        else if ((int)web_res6.StatusCode >= 300)
                                        {
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                        else if (web_res6.ResponseUri.AbsoluteUri == strUpperURL)
                                        {
                                            strUpperResult = CONST_OK;
                                        }
                                        else
                                        {
                                            //データはあるけど判断はつけられない
                                            strUpperResult = CONST_REDIRECT;
                                        }
                                    }
                                    else
                                    {
                                        strUpperResult = CONST_HATENA;
                                    }

                                    if (web_res6 != null)
                                    {
                                        web_res6.Close();
                                    }
                                }
                                finally
                                {
                                    if (sr3 != null)
                                    {
                                        sr3.Close();
                                    }
                                    if (web_res5 != null)
                                    {
                                        web_res5.Close();
                                    }
                                }
                            }
                        }
                    }
                    else if ((int)web_res4.StatusCode >= 300)
                    {
                        strRedirectURL = web_res4.ResponseUri.AbsoluteUri; //二重になるのでリダイレクトが終わって最終アクセスしたURLを保存しておく
                        strResult = CONST_REDIRECT;
                    }
                    else if (web_res4.ResponseUri.AbsoluteUri == strGetURL)
                    {
                        strResult = CONST_OK;
                    }
                    else
                    {
                        //正常系はあるけど判断つけれない
                        strResult = CONST_REDIRECT;
                        strRedirectURL = web_res4.ResponseUri.AbsoluteUri; //二重になるのでリダイレクトが終わって最終アクセスしたURLを保存しておく
                    }
                }
                else
                {
                    strResult = CONST_HATENA;
                    strRedirectURL = ex.Message;
                }

                if (web_res4 != null)
                {
                    web_res4.Close();
                }
            }
            finally
            {
                // Closes the reader and the response whichever path ran. Closing a reader that the
                // try block already closed is allowed.
                if (sr != null)
                {
                    sr.Close();
                }
                if (web_res != null)
                {
                    web_res.Close();
                }
            }

            // The writer lock is taken on this worker thread and held while Invoke runs MyDelegate
            // on the UI thread.
            rwl.AcquireWriterLock(CONST_TIMEOUT_ASYNC);
            try
            {
                dr[CONST_RESULT_COLUMN_INDEX] = strResult;

                if (strRedirectURL != string.Empty)
                {
                    dr[CONST_REDIRECT_URL_COLUMN_INDEX] = strRedirectURL;
                }
                dr[CONST_UPPER_TITLE_COLUMN_INDEX] = strTitle;
                dr[CONST_UPPER_URL_COLUMN_INDEX] = strUpperURL;
                dr[CONST_UPPER_RESULT_COLUMN_INDEX] = strUpperResult;

                // InvokeRequired is true on the pool thread running the check, so the progress
                // update is marshalled to the UI thread. If this ran on the UI thread, the update
                // would be skipped.
                if (InvokeRequired)
                {
                    Invoke(new delProgress(MyDelegate), null);
                }
            }
            finally
            {
                rwl.ReleaseWriterLock();
            }
            return dr;
        }

        /// <summary>
        /// デリゲートの定義
        /// </summary>
        delegate void delProgress();

        /// <summary>
        /// delProgressで定義したデリゲートからコールバックされる
        /// </summary>
        private void MyDelegate()
        {
            // Reuses the progress handler, so both check methods share one progress display and
            // one completion test.
            this.btnInform_Click(this, new System.EventArgs());
        }

        /// <summary>
        /// 終了時の処理
        /// </summary>
        private void Completed()
        {
            // Runs when a run ends. After a cancel it also runs from btnCancel_Click and again for
            // each late result. Each call recounts from the grid, so repeated calls show the
            // current state.
            int intBad = 0;
            int intHatena = 0;
            //色塗り
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                // Colors each row by its Result: × pink, △ light yellow, R light green, T aqua. ○,
                // E and still-empty results match none of the tests and keep the default color.
                if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value != null
                    && (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_BAD))
                {
                    intBad++;
                    //赤く塗る
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Pink;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value != null
                    && (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_HATENA))
                {
                    intHatena++;
                    //黄色く塗る
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightYellow;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value != null
                    && (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_REDIRECT))
                {
                    //薄緑に塗る
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightGreen;
                    }
                }
                else if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value != null
                    && (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_TIMEOUT))
                {
                    //水色に塗る
                    for (int j = 0; j < dataGridView1.Columns.Count; j++)
                    {
                        dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Aqua;
                    }
                }

            }
            // For example, 12 rows with 3 marked × give 'チェック完了！ 12件中3件がリンク切れ'. △ rows are counted
            // separately and are not part of this number.
            lblErrorNumber.Text = "チェック完了！ " + dataGridView1.Rows.Count.ToString() + "件中" + intBad.ToString() + "件がリンク切れ";

            if (intBad > 0)
            {
                btnRemove.Enabled = true;
            }

            if (intHatena > 0)
            {
                btnRemove.Enabled = true;
            }
            // Update repaints the invalidated parts of the grid immediately instead of waiting for
            // the message loop.
            dataGridView1.Update();

            // Restores the controls that btnStart_Click disabled, except btnStart itself.
            dataGridView1.Enabled = true;
            btnClose.Enabled = true;
            ckbCheckUpDirectory.Enabled = true;
            btnOption.Enabled = true;
            btnRemove.Enabled = true;
            btnDuplication.Enabled = true;
        }

        /// <summary>
        /// ブックマークファイルのデータを取得する
        /// </summary>
        /// <returns></returns>
        private bool GetBookmarkData()
        {
            // Starts as true and is cleared by any caught failure. The counting and binding after
            // the ESENT work run in either case.
            bool blnRtn = true;

            string strDbPath = this._strBookmark;
            string strlogPath = this._strLogPath;
            string strsyspath = this._strSystemPath;

            //テーブルに内容Clear
            this._dt.Clear();
            // The table, the per-URL counts and the total are cleared together. Without this, a
            // reload such as the one after duplicate removal would count the previous load's rows
            // again.
            this._dicURL.Clear();
            this._duplicationCount = 0;

            int pageSize = 0;
            bool blnInstanceCreated = false;
            bool blnTableOpended = false;
            JET_TABLEID tableid = JET_TABLEID.Nil;

            JET_COLUMNBASE columnidRowId;
            JET_COLUMNBASE columnidURL;
            JET_COLUMNBASE columnidTitle;
            JET_COLUMNBASE columnidIsDeletedFlag;
            JET_COLUMNBASE columnidIsFolderFlag;
            // Every column is read into a buffer of this 5120-byte size, replaced with a fresh
            // zeroed array before each read. The decoding below reads the whole array, so bytes
            // left over from a longer earlier value would end up in the next result.
            byte[] coldata = new byte[5120];
            int intColLength = 5120;
            int intColActual = 0;
            JET_RETINFO retinfo = new JET_RETINFO();
            // itagSequence 1 asks for the first value of each column.
            retinfo.itagSequence = 1;

            JET_SESID sesid = JET_SESID.Nil;
            JET_DBID dbid = JET_DBID.Nil;
            JET_INSTANCE instance = JET_INSTANCE.Nil;

            try
            {
                // The page size is read from the file and set globally before the instance is
                // created, because ESENT can attach only a database whose page size matches the
                // engine setting.
                Api.JetGetDatabaseFileInfo(strDbPath, out pageSize, JET_DbInfo.PageSize);
                SystemParameters.DatabasePageSize = pageSize;

                // Initialize 
                Api.JetCreateInstance(out instance, "instance");
                //「一時ファイルは作らないよ」よく分からないので定型文っぽく
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.BaseName, 0, "edb");
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.LogFileSize, 512, null);
                // The log, temp and system files go to the paths that getFavoritePath derived from
                // the DBStore folder beside the database.
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.LogFilePath, 0, strlogPath);
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.TempPath, 0, strlogPath);
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.SystemPath, 0, strsyspath);
                // Circular logging lets ESENT reuse its log files instead of keeping every
                // generation.
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.CircularLog, 1, null);

                Api.JetInit(ref instance);

                // Begin the session 
                Api.JetBeginSession(instance, out sesid, null, null);
                // Attach to the database 
                Api.JetAttachDatabase(sesid, strDbPath, AttachDatabaseGrbit.None);
                // Set only after the attach succeeded, so the finally block detaches only a
                // database that was actually attached.
                blnInstanceCreated = true;

                try
                {
                    // Open the database 
                    Api.JetOpenDatabase(sesid, strDbPath, null, out dbid, OpenDatabaseGrbit.None);

                    //一応トランザクションはかけておこうかな
                    Api.JetBeginTransaction(sesid);

                    // Column ids are looked up by name in the Favorites table. A missing column
                    // throws before the table is opened and ends the load through the catch below.
                    Api.JetGetColumnInfo(sesid, dbid, "Favorites", CONST_ROWID_COLUMN_NAME, out columnidRowId);
                    Api.JetGetColumnInfo(sesid, dbid, "Favorites", CONST_ISDELETED_COLUMN_NAME, out columnidIsDeletedFlag);
                    Api.JetGetColumnInfo(sesid, dbid, "Favorites", CONST_ISFOLDER_COLUMN_NAME, out columnidIsFolderFlag);
                    Api.JetGetColumnInfo(sesid, dbid, "Favorites", CONST_URL_COLUMN_NAME, out columnidURL);
                    Api.JetGetColumnInfo(sesid, dbid, "Favorites", CONST_TITLE_COLUMN_NAME, out columnidTitle);


                    // The Sequential flag matches the front-to-back scan done with JetMove below.
                    Api.JetOpenTable(sesid, dbid, "Favorites", null, 0, OpenTableGrbit.Sequential, out tableid);
                    blnTableOpended = true;

                    Api.JetSetTableSequential(sesid, tableid, SetTableSequentialGrbit.None);

                    try
                    {
                        //まずは最初からスタート
                        Api.JetMove(sesid, tableid, JET_Move.First, MoveGrbit.None);

                        // The loop has no exit condition of its own. JetMove past the last record,
                        // or JetMove First on an empty table, throws
                        // EsentNoCurrentRecordException. That exception is the normal end, and its
                        // handler commits the transaction.
                        while (true)
                        {
                            coldata = new byte[coldata.Length];
                            DataRow dr = this._dt.NewRow();

                            #region 削除フラグ
                            Api.JetRetrieveColumn(sesid, tableid,
                                columnidIsDeletedFlag.columnid, coldata, intColLength, out intColActual, RetrieveColumnGrbit.None, retinfo);
                            // ToInt32 reads the first four bytes. A one-byte flag of 255 sits in
                            // the zeroed buffer as FF 00 00 00, which gives 255 and matches
                            // CONST_TRUE. Any other value keeps the record.
                            dr[CONST_ISDELETED_COLUMN_NAME] = BitConverter.ToInt32(coldata, 0);
                            coldata = new byte[coldata.Length];

                            // Deleted records are skipped, including those marked by removeData,
                            // so a reload no longer shows them.
                            if (int.Parse(dr[CONST_ISDELETED_COLUMN_NAME].ToString()) == this.CONST_TRUE)
                            {
                                //削除済みフラグがTrueだったら読み飛ばす
                                Api.JetMove(sesid, tableid, JET_Move.Next, MoveGrbit.None);
                                continue;
                            }
                            #endregion

                            #region フォルダ
                            Api.JetRetrieveColumn(sesid, tableid,
                                columnidIsFolderFlag.columnid, coldata, intColLength, out intColActual, RetrieveColumnGrbit.None, retinfo);
                            dr[CONST_ISFOLDER_COLUMN_NAME] = BitConverter.ToInt32(coldata, 0);
                            coldata = new byte[coldata.Length];

                            // Folder entries have no URL to check and are skipped in the same way.
                            if (int.Parse(dr[CONST_ISFOLDER_COLUMN_NAME].ToString()) == this.CONST_TRUE)
                            {
                                //フォルダフラグがTrueだったら読み飛ばす
                                Api.JetMove(sesid, tableid, JET_Move.Next, MoveGrbit.None);
                                continue;
                            }
                            #endregion

                            //行の情報
                            Api.JetRetrieveColumn(sesid, tableid,
                                columnidRowId.columnid, coldata, intColLength, out intColActual, RetrieveColumnGrbit.None, retinfo);
                            dr[CONST_ROWID_COLUMN_NAME] = BitConverter.ToInt32(coldata, 0);
                            coldata = new byte[coldata.Length];

                            //データの取得
                            Api.JetRetrieveColumn(sesid, tableid,
                                columnidTitle.columnid, coldata, intColLength, out intColActual, RetrieveColumnGrbit.None, retinfo);

                            //末尾のヌル文字をトリムしてから格納（unicodeでエンコードしてあるから末尾のヌル文字が大量）
                            dr[CONST_TITLE_COLUMN_NAME] = Encoding.GetEncoding("UTF-16").GetString(coldata).TrimEnd('\0');
                            // The title is decoded from the whole buffer and trailing zero
                            // characters are trimmed, so at most 2560 UTF-16 characters fit.
                            // intColActual does not bound the decoded length.
                            coldata = new byte[coldata.Length];

                            Api.JetRetrieveColumn(sesid, tableid,
                                columnidURL.columnid, coldata, intColLength, out intColActual, RetrieveColumnGrbit.None, retinfo);
                            dr[CONST_URL_COLUMN_NAME] = Encoding.GetEncoding("UTF-16").GetString(coldata).TrimEnd('\0');

                            // Only records that pass both flag checks reach _dt. The new row of a
                            // skipped record is dropped without being added.
                            this._dt.Rows.Add(dr);
                            Api.JetMove(sesid, tableid, JET_Move.Next, MoveGrbit.None);
                        }
                    }
                    catch (EsentNoCurrentRecordException)
                    {
                        //末尾まで行ったので正常に行程終了
                        Api.JetCommitTransaction(sesid, CommitTransactionGrbit.None);

                    }
                    catch (Exception ex2)
                    {
                        //やっぱりだめでした
                        System.Windows.Forms.MessageBox.Show(ex2.Message);
                        // Any failure other than end-of-table rolls back the read transaction and
                        // fails the load. The rows added so far stay in _dt.
                        Api.JetRollback(sesid, RollbackTransactionGrbit.None);
                        blnRtn = false;
                    }
                }
                catch (Exception ex)
                {
                    // Reached when opening the database, starting the transaction or looking up
                    // columns fails. The rollback runs only once the table is open, and clearing
                    // the flag keeps the finally block from closing the table.
                    if (blnTableOpended)
                    {
                        Api.JetRollback(sesid, RollbackTransactionGrbit.None);
                        blnTableOpended = false;
                    }

                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    blnRtn = false;
                }
            }
            catch (Exception ex)
            {
                // Failures while creating, configuring, initializing or attaching the instance
                // land here.
                if (blnTableOpended)
                {
                    Api.JetRollback(sesid, RollbackTransactionGrbit.None);
                    blnTableOpended = false;
                }

                System.Windows.Forms.MessageBox.Show(ex.Message);
                blnRtn = false;
            }
            finally
            {
                // Cleanup runs in the reverse order of opening: table, database, detach, session,
                // and then JetTerm for the instance.
                if (blnTableOpended)
                {
                    Api.JetCloseTable(sesid, tableid);
                    blnTableOpended = false;
                }
                if (dbid != JET_DBID.Nil)
                {
                    Api.JetCloseDatabase(sesid, dbid, CloseDatabaseGrbit.None);
                }
                if (sesid != JET_SESID.Nil)
                {
                    if (blnInstanceCreated)
                    {
                        Api.JetDetachDatabase(sesid, strDbPath);
                        blnInstanceCreated = false;
                    }
                    Api.JetEndSession(sesid, EndSessionGrbit.None);
                }
                // Ending the instance releases the database, so a later GetBookmarkData or
                // removeData call can create a new instance on the same files.
                Api.JetTerm(instance);
            }

            foreach (DataRow dr in this._dt.Rows)
            {
                if (this._dicURL.ContainsKey(dr["URL"].ToString()))
                {
                    this._dicURL[dr["URL"].ToString()] += 1;
                }
                else
                {
                    this._dicURL.Add(dr["URL"].ToString(), 1);
                }
            }

            //重複数
            foreach (DataRow dr in this._dt.Rows)
            {
                // Column index 4 is the URL, so a URL stored three times shows '3' in each of its
                // three rows.
                dr[CONST_DUPLICATION_COUNT] = this._dicURL[dr[CONST_URL_COLUMN_INDEX].ToString()].ToString();
            }

            foreach (string Key in this._dicURL.Keys)
            {
                // Each URL adds its extra copies. A URL seen three times adds 2 and a unique one
                // adds 0, so four rows holding two URLs this way give a total of 2.
                _duplicationCount += (this._dicURL[Key] - 1);
            }
            // This text stays in the label until a check starts and btnInform_Click replaces it.
            this.lblErrorNumber.Text = "重複数は" + this._duplicationCount.ToString() + "件です";
            //データバインド
            this.dataGridView1.DataSource = this._dt;

            // false tells the caller to show its own error. The rows read so far are still bound
            // to the grid.
            return blnRtn;
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // The grid's column indices equal those of _dt, so index 4 is the URL link column. The
            // address is prefixed with 'microsoft-edge:' and started through the shell, which
            // passes it to the handler registered for that scheme.
            if (e.RowIndex >= 0 && e.ColumnIndex == CONST_URL_COLUMN_INDEX)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(this._browser + dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()) { UseShellExecute = true });
            }
            else if (e.RowIndex >= 0 && e.ColumnIndex == CONST_REDIRECT_URL_COLUMN_INDEX)
            {
                // RedirectURL and UpURL can hold reason phrases, status names or exception text,
                // so only values starting with 'http' are opened.
                if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty &&
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(this._browser + dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()) { UseShellExecute = true });
                }
            }
            else if (e.RowIndex >= 0 && e.ColumnIndex == CONST_UPPER_URL_COLUMN_INDEX)
            {
                if (dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty &&
                    dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(this._browser + dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()) { UseShellExecute = true });
                }
            }
            else if (e.RowIndex >= 0 && e.ColumnIndex == CONST_STAY_FLAG)
            {
                // The grid is read-only, so the StayFlag checkbox cannot change by itself. The
                // click flips the bound value here, and the default of false guarantees that the
                // cast finds a bool.
                dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            }
        }

        private void dataGridView1_Sorted(object sender, EventArgs e)
        {
            // Re-applies the same coloring as Completed after a sort, choosing each row's color
            // from the Result it now holds.
            int intBad = 0;
            int intHatena = 0;

            for (int j = 0; j < dataGridView1.Rows.Count; j++)
            {
                //結果がBADだったら赤にする
                if (dataGridView1.Rows[j].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_BAD)
                {
                    intBad++;
                    //赤く塗る
                    for (int i = 0; i < dataGridView1.Columns.Count; i++)
                    {
                        dataGridView1.Rows[j].Cells[i].Style.BackColor = Color.Pink;
                    }
                }
                else if (dataGridView1.Rows[j].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_HATENA)
                {
                    intHatena++;
                    //黄色く塗る
                    for (int i = 0; i < dataGridView1.Columns.Count; i++)
                    {
                        dataGridView1.Rows[j].Cells[i].Style.BackColor = Color.LightYellow;
                    }
                }
                else if (dataGridView1.Rows[j].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_REDIRECT)
                {
                    //薄緑に塗る
                    for (int i = 0; i < dataGridView1.Columns.Count; i++)
                    {
                        dataGridView1.Rows[j].Cells[i].Style.BackColor = Color.LightGreen;
                    }
                }
                else if (dataGridView1.Rows[j].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_TIMEOUT)
                {
                    //水色に塗る
                    for (int i = 0; i < dataGridView1.Columns.Count; i++)
                    {
                        dataGridView1.Rows[j].Cells[i].Style.BackColor = Color.Aqua;
                    }
                }
            }
        }

        private void frmEdge_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Removes the rows but keeps the column schema of _dt.
            this._dt.Clear();
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            //削除ボタン押下不可に
            this.btnRemove.Enabled = false;

            // The Hatena checkbox and the start and duplicate buttons are locked while removing.
            // At the end only btnRemove and ckbHatena are unlocked again.
            this.ckbHatena.Enabled = false;
            this.btnStart.Enabled = false;
            btnDuplication.Enabled = false;

            DataRow dr = null;
            // dtDelData carries the RowId and URL of each record to delete. The IsDeleted and
            // IsFolder columns are needed because removeData uses delTable.NewRow() as scratch
            // rows and writes those flags into them.
            DataTable dtDelData = new DataTable();
            DataColumn dc1 = new DataColumn();
            dc1.ColumnName = this.CONST_ROWID_COLUMN_NAME;
            dc1.DataType = typeof(int);

            DataColumn dc2 = new DataColumn();
            dc2.ColumnName = this.CONST_URL_COLUMN_NAME;
            dc2.DataType = typeof(string);

            DataColumn dc3 = new DataColumn();
            dc3.ColumnName = this.CONST_ISDELETED_COLUMN_NAME;
            dc3.DataType = typeof(int);

            DataColumn dc4 = new DataColumn();
            dc4.ColumnName = this.CONST_ISFOLDER_COLUMN_NAME;
            dc4.DataType = typeof(int);

            dtDelData.Columns.Add(dc1);
            dtDelData.Columns.Add(dc2);
            dtDelData.Columns.Add(dc3);
            dtDelData.Columns.Add(dc4);


            //削除対象データの抽出処理
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                //404問題は確実に削除
                if (dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_BAD)
                {
                    //残すチェックボックスがついてなかったら
                    if (!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_FLAG].Value)
                    {
                        // A × row is queued unless its StayFlag is ticked.
                        dr = dtDelData.NewRow();

                        // RowId is read from the grid by column name and parsed from its text into
                        // the int column.
                        dr[CONST_ROWID_COLUMN_NAME] = int.Parse(dataGridView1.Rows[i].Cells[CONST_ROWID_COLUMN_NAME].Value.ToString());
                        dr[CONST_URL_COLUMN_NAME] = dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_INDEX].Value.ToString();

                        dtDelData.Rows.Add(dr);
                    }
                }
                else if (this.ckbHatena.Checked
                    && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_INDEX].Value.ToString() == CONST_HATENA
                    && !(bool)dataGridView1.Rows[i].Cells[CONST_STAY_FLAG].Value)
                {
                    //残すチェックボックスがついてなかったら
                    dr = dtDelData.NewRow();

                    // △ rows are added only when ckbHatena is checked. T, E, R and ○ rows are
                    // never queued here.
                    dr[CONST_ROWID_COLUMN_NAME] = int.Parse(dataGridView1.Rows[i].Cells[CONST_ROWID_COLUMN_NAME].Value.ToString());
                    dr[CONST_URL_COLUMN_NAME] = dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_INDEX].Value.ToString();

                    dtDelData.Rows.Add(dr);
                }
            }

            // The grid is not reloaded after removal, so the removed rows stay visible until
            // GetBookmarkData runs again.
            if (removeData(dtDelData))
            {
                System.Windows.Forms.MessageBox.Show(CONST_COMPLETED_DELETE, FavoriteLinkChecker.Properties.Resources.GCONST_INFORMATION);
            }
            this.btnRemove.Enabled = true;
            this.ckbHatena.Enabled = true;
        }

        /// <summary>
        /// 進捗を表示し、全件終わったら終了処理を呼ぶ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnInform_Click(object sender, EventArgs e)
        {
            int count = 0;
            // Progress comes from scanning _dt, not from a counter. A row whose Result is still
            // empty (DBNull reads as '') is pending. For example, 10 rows with 7 results give
            // count 3, a progress value of 7 of 10, and '10件中残り3件'.
            for (int i = 0; i < this._dt.Rows.Count; i++)
            {
                if (this._dt.Rows[i]["Result"].ToString() == "")
                {
                    count++;
                }
            }
            this.progressBar1.Value = this.progressBar1.Maximum - count;
            this.lblErrorNumber.Text = this._dt.Rows.Count.ToString() + "件中残り" + count.ToString() + "件";

            // Completion happens when nothing is pending, or at once when the run was cancelled.
            // After a cancel, every later result calls Completed again.
            if (count == 0 || this._canceled)
            {
                this.Completed();
            }
            dataGridView1.Update();
        }

        /// <summary>
        /// ブックマークファイルのデータを削除済みにする
        /// </summary>
        /// <param name="delTable">削除対象データ</param>
        /// <returns>失敗したらfalse</returns>
        private bool removeData(DataTable delTable)
        {
            // Opens the same database in the same way as GetBookmarkData and, in one transaction,
            // soft-deletes each live record whose RowId is listed in delTable.
            bool blnRtn = true;
            DataRow dr = null;
            string strDbPath = this._strBookmark;
            string strlogPath = this._strLogPath;
            string strsyspath = this._strSystemPath;
            int pageSize = 0;
            bool blnInstanceCreated = false;
            bool blnTableOpended = false;
            JET_TABLEID tableid = JET_TABLEID.Nil;

            JET_COLUMNBASE columnidRowId;
            JET_COLUMNBASE columnidURL;
            JET_COLUMNBASE columnidIsDeletedFlag;
            JET_COLUMNBASE columnidIsFolderFlag;
            JET_COLUMNBASE columnidDateUpdated;
            byte[] coldata = new byte[5120];
            int intColLength = 5120;
            int intColActual = 0;
            JET_RETINFO retinfo = new JET_RETINFO();
            retinfo.itagSequence = 1;

            // Called before the try, so a failure to read the file information reaches the caller
            // as an exception, not as a false return.
            Api.JetGetDatabaseFileInfo(strDbPath, out pageSize, JET_DbInfo.PageSize);
            JET_SESID sesid = JET_SESID.Nil;
            JET_DBID dbid = JET_DBID.Nil;
            JET_INSTANCE instance = JET_INSTANCE.Nil;

            SystemParameters.DatabasePageSize = pageSize;

            try
            {
                // Initialize 
                Api.JetCreateInstance(out instance, "instance");
                //「一時ファイルは作らないよ」よく分からないので定型文っぽく
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.BaseName, 0, "edb");
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.LogFileSize, 512, null);
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.LogFilePath, 0, strlogPath);
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.TempPath, 0, strlogPath);
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.SystemPath, 0, strsyspath);
                Api.JetSetSystemParameter(instance, JET_SESID.Nil, JET_param.CircularLog, 1, null);

                Api.JetInit(ref instance);

                // Begin the session 
                Api.JetBeginSession(instance, out sesid, null, null);
                // Attach to the database 
                Api.JetAttachDatabase(sesid, strDbPath, AttachDatabaseGrbit.None);
                blnInstanceCreated = true;

                try
                {
                    // Open the database 
                    Api.JetOpenDatabase(sesid, strDbPath, null, out dbid, OpenDatabaseGrbit.None);

                    //一応トランザクションはかけておこうかな
                    Api.JetBeginTransaction(sesid);

                    Api.JetGetColumnInfo(sesid, dbid, "Favorites", CONST_ROWID_COLUMN_NAME, out columnidRowId);
                    Api.JetGetColumnInfo(sesid, dbid, "Favorites", CONST_ISDELETED_COLUMN_NAME, out columnidIsDeletedFlag);
                    Api.JetGetColumnInfo(sesid, dbid, "Favorites", CONST_ISFOLDER_COLUMN_NAME, out columnidIsFolderFlag);
                    Api.JetGetColumnInfo(sesid, dbid, "Favorites", CONST_URL_COLUMN_NAME, out columnidURL);
                    Api.JetGetColumnInfo(sesid, dbid, "Favorites", CONST_DATEUPDATED_COLUMN_NAME, out columnidDateUpdated);

                    // Prepare to update the Favorites table. 
                    Api.JetOpenTable(sesid, dbid, "Favorites", null, 0, OpenTableGrbit.Sequential, out tableid);
                    blnTableOpended = true;

                    // Traversing while searching the item which has the same ID.
                    Api.JetSetTableSequential(sesid, tableid, SetTableSequentialGrbit.None);

                    try
                    {
                        //まずは最初からスタート
                        Api.JetMove(sesid, tableid, JET_Move.First, MoveGrbit.None);

                        while (true)
                        {
                            coldata = new byte[coldata.Length];
                            // dr is a scratch row from delTable that is never added to it. It only
                            // holds the flags and RowId of the current record.
                            dr = delTable.NewRow();

                            #region 削除済みフラグ
                            Api.JetRetrieveColumn(sesid, tableid,
                                columnidIsDeletedFlag.columnid, coldata, intColLength, out intColActual, RetrieveColumnGrbit.None, retinfo);
                            dr[CONST_ISDELETED_COLUMN_NAME] = BitConverter.ToInt32(coldata, 0);
                            coldata = new byte[coldata.Length];

                            // Records that are already deleted, and folders, are skipped, so they
                            // are never written even if their RowId is listed.
                            if (int.Parse(dr[CONST_ISDELETED_COLUMN_NAME].ToString()) == this.CONST_TRUE)
                            {
                                //削除済みフラグがTrueだったら読み飛ばす
                                Api.JetMove(sesid, tableid, JET_Move.Next, MoveGrbit.None);
                                continue;
                            }
                            #endregion

                            #region フォルダ
                            Api.JetRetrieveColumn(sesid, tableid,
                                columnidIsFolderFlag.columnid, coldata, intColLength, out intColActual, RetrieveColumnGrbit.None, retinfo);
                            dr[CONST_ISFOLDER_COLUMN_NAME] = BitConverter.ToInt32(coldata, 0);
                            coldata = new byte[coldata.Length];

                            if (int.Parse(dr[CONST_ISFOLDER_COLUMN_NAME].ToString()) == this.CONST_TRUE)
                            {
                                //フォルダフラグがTrueだったら読み飛ばす
                                Api.JetMove(sesid, tableid, JET_Move.Next, MoveGrbit.None);
                                continue;
                            }
                            #endregion

                            //行の情報
                            Api.JetRetrieveColumn(sesid, tableid,
                                columnidRowId.columnid, coldata, intColLength, out intColActual, RetrieveColumnGrbit.None, retinfo);
                            dr[CONST_ROWID_COLUMN_NAME] = BitConverter.ToInt32(coldata, 0);
                            coldata = new byte[coldata.Length];

                            // Each live record is compared with every listed RowId, so n records
                            // and m targets take up to n×m comparisons.
                            for (int i = 0; i < delTable.Rows.Count; i++)
                            {
                                if (int.Parse(delTable.Rows[i][this.CONST_ROWID_COLUMN_NAME].ToString()) == int.Parse(dr[this.CONST_ROWID_COLUMN_NAME].ToString()))
                                {
                                    //行が合ったらそのデータバインド位置に行って書き換えて終わり
                                    byte[] columnNameData;
                                    byte[] columnNameData2;
                                    // IsDeleted is written as the single byte 255, the value the
                                    // reading code treats as true.
                                    columnNameData = new byte[] { 255 };
                                    // DateUpdated gets the current time as an 8-byte FILETIME.
                                    // ToFileTime converts local time to UTC, counted in
                                    // 100-nanosecond ticks since 1601.
                                    columnNameData2 = BitConverter.GetBytes(DateTime.Now.ToFileTime());

                                    // Replaces the current record in place, and JetUpdate then
                                    // writes both columns. The writes stay inside the transaction
                                    // begun above and become lasting only at the commit at the end
                                    // of the table.
                                    Api.JetPrepareUpdate(sesid, tableid, JET_prep.ReplaceNoLock);
                                    Api.JetSetColumn(sesid, tableid, columnidIsDeletedFlag.columnid, columnNameData, columnNameData.Length, SetColumnGrbit.None, null);
                                    Api.JetSetColumn(sesid, tableid, columnidDateUpdated.columnid, columnNameData2, columnNameData2.Length, SetColumnGrbit.None, null);
                                    Api.JetUpdate(sesid, tableid);

                                    //削除対象行は削除完了（同じRowIDはあり得ないから）
                                    break;
                                }
                            }
                            // The break above leaves only the inner for loop, so the scan always
                            // continues with the next record.
                            Api.JetMove(sesid, tableid, JET_Move.Next, MoveGrbit.None);
                        }
                    }
                    catch (EsentNoCurrentRecordException)
                    {
                        //末尾まで行ったので正常に行程終了
                        Api.JetCommitTransaction(sesid, CommitTransactionGrbit.None);

                    }
                    catch (Exception ex2)
                    {
                        System.Windows.Forms.MessageBox.Show(ex2.Message);
                        // Any other failure during the scan rolls back, so no IsDeleted or
                        // DateUpdated change from this call remains, and the call fails.
                        Api.JetRollback(sesid, RollbackTransactionGrbit.None);
                        blnRtn = false;
                    }
                }
                catch (Exception ex)
                {
                    if (blnTableOpended)
                    {
                        Api.JetRollback(sesid, RollbackTransactionGrbit.None);
                        blnTableOpended = false;
                    }

                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    blnRtn = false;
                }
            }
            catch (Exception ex)
            {
                if (blnTableOpended)
                {
                    Api.JetRollback(sesid, RollbackTransactionGrbit.None);
                    blnTableOpended = false;
                }

                System.Windows.Forms.MessageBox.Show(ex.Message);
                blnRtn = false;
            }
            finally
            {
                if (blnTableOpended)
                {
                    Api.JetCloseTable(sesid, tableid);
                    blnTableOpended = false;
                }
                if (dbid != JET_DBID.Nil)
                {
                    Api.JetCloseDatabase(sesid, dbid, CloseDatabaseGrbit.None);
                }
                if (sesid != JET_SESID.Nil)
                {
                    if (blnInstanceCreated)
                    {
                        Api.JetDetachDatabase(sesid, strDbPath);
                        blnInstanceCreated = false;
                    }
                    Api.JetEndSession(sesid, EndSessionGrbit.None);
                }
                Api.JetTerm(instance);
            }

            // Also true when delTable is empty. The scan then commits without any change.
            return blnRtn;
        }

        /// <summary>
        /// 重複しているURLの重複数が1件より多い場合に削除対象としてリストを作成
        /// </summary>
        private void btnDuplication_Click(object sender, EventArgs e)
        {
            //削除ボタン押下不可に
            this.btnRemove.Enabled = false;
            this.btnStart.Enabled = false;
            btnDuplication.Enabled = false;

            DataRow dr = null;
            DataTable dtDelData = new DataTable();


            DataColumn dc1 = new DataColumn();
            dc1.ColumnName = this.CONST_ROWID_COLUMN_NAME;
            dc1.DataType = typeof(int);

            DataColumn dc2 = new DataColumn();
            dc2.ColumnName = this.CONST_URL_COLUMN_NAME;
            dc2.DataType = typeof(string);

            DataColumn dc3 = new DataColumn();
            dc3.ColumnName = this.CONST_ISDELETED_COLUMN_NAME;
            dc3.DataType = typeof(int);

            DataColumn dc4 = new DataColumn();
            dc4.ColumnName = this.CONST_ISFOLDER_COLUMN_NAME;
            dc4.DataType = typeof(int);

            dtDelData.Columns.Add(dc1);
            dtDelData.Columns.Add(dc2);
            dtDelData.Columns.Add(dc3);
            dtDelData.Columns.Add(dc4);


            //削除対象データの抽出処理
            //最初にヒットした行以外削除対象とする
            // _dicURL tells URLs apart by case, so the filter below compares them the same way.
            this._dt.CaseSensitive = true;
            // Only URLs that GetBookmarkData counted more than once are examined.
            foreach (string strKey in this._dicURL.Keys)
            {
                if (this._dicURL[strKey] > 1)
                {
                    // Single quotes in the URL are doubled for the filter expression, so a'b is
                    // matched as 'a''b'. The first row that Select returns is kept.
                    DataRow[] removedData = this._dt.Select("URL = '" + strKey.Replace("'", "''") + "'");

                    for (int i = 0; i < removedData.Length; i++)
                    {
                        // With three copies, indices 1 and 2 go to dtDelData and index 0 stays.
                        if (i > 0)
                        {
                            dr = dtDelData.NewRow();

                            dr[CONST_ROWID_COLUMN_NAME] = int.Parse(removedData[i][this.CONST_ROWID_COLUMN_NAME].ToString());
                            dr[CONST_URL_COLUMN_NAME] = removedData[i][CONST_URL_COLUMN_INDEX].ToString();
                            dtDelData.Rows.Add(dr);
                        }
                    }
                }
            }

            //重複データ削除
            // The message is shown before the reload, so it appears even if GetBookmarkData fails
            // afterwards; it is not shown when the database could not be changed.
            if (this.removeData(dtDelData))
            {
                System.Windows.Forms.MessageBox.Show(CONST_CLEAR_DUPLICATION, FavoriteLinkChecker.Properties.Resources.GCONST_INFORMATION);
            }

            // The reload runs even when removal failed. It rebuilds _dicURL and the duplicate
            // total from the database.
            if (!this.GetBookmarkData())
            {
                MessageBox.Show("ブックマークの読み込みに失敗しました。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Reached only after a successful reload. When the reload fails, the method returns
            // first, and these two buttons stay disabled, as btnRemove does.
            if (btnDuplication.Enabled == false)
            {
                btnDuplication.Enabled = true;
            }
            if (btnStart.Enabled == false)
            {
                btnStart.Enabled = true;
            }
        }

        private async void btnCancel_Click(object sender, EventArgs e)
        {
            // The flag stops only the checks that have not read it yet. Requests already in flight
            // continue and still report their results.
            this._canceled = true;
            // The one-second wait gives some running checks time to finish before Completed colors
            // the grid. It does not wait for all of them.
            await Task.Delay(1000);
            Completed();
        }
    }



}
