/*
 * Reads the chosen Edge profile's Bookmarks JSON as plain text and uses regular expressions to
 * pull each URL bookmark into a DataTable that is bound to the grid. It then checks every URL over
 * HTTP on pool threads. Each check writes its mark (ok, not found, unknown, redirect, timeout,
 * other error) back to its row on the UI thread, which updates progress. Once no Result cell is
 * empty, the UI colors the rows and re-enables the buttons. Removal and duplicate clearing edit
 * the raw JSON text with regex replacements keyed on each URL, then overwrite the same file. Row
 * writes use the index constants and grid reads use column names, so both lists must stay in the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Diagnostics;
using System.Net;
using System.Drawing;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace FavoriteLinkChecker
{
	/// <summary>
	/// Chromium版Edgeのお気に入りのリンク切れをチェックする画面
	/// </summary>
	public class frmChromiumEdge : Form
	{
		//定数
		const string CONST_OK = "○";
		/// <summary>
		/// Marks rows whose server answered 404, either as a response or inside an
		/// HttpRequestException. btnRemove_Click deletes such rows unless they are flagged to stay.
		/// </summary>
		const string CONST_BAD = "×";
		/// <summary>
		/// Unknown outcome: a null response, an exception without a status code, or any other
		/// exception type. It is also the fallback whenever a check leaves its result empty.
		/// </summary>
		const string CONST_HATENA = "△";
		/// <summary>
		/// A 3xx status, or a 2xx whose final request URI differs from the one asked for, which
		/// happens when the handler followed a redirect.
		/// </summary>
		const string CONST_REDIRECT = "R";
		/// <summary>
		/// Set for status 408 or 504, or for TaskCanceledException, which is how HttpClient reports
		/// that its Timeout elapsed.
		/// </summary>
		const string CONST_TIMEOUT = "T";
		/// <summary>
		/// Any status of 400 or above other than 404; 408 and 504 are tested first and become the
		/// timeout mark instead.
		/// </summary>
		const string CONST_ERROR = "E";
		/// <summary>
		/// In seconds. It is copied into TimeoutPeriod on load, and btnCancel_Click multiplies it
		/// by 25 to get its wait in milliseconds.
		/// </summary>
		const int CONST_TIMEOUT_PERIOD = 40;
		
		/// <summary>
		/// The executable is started with the clicked URL as its only argument. If starting it
		/// throws, the click handler's catch hands the cell text to the shell instead.
		/// </summary>
		const string CONST_BROWSER = @"C:\Program Files (x86)\Microsoft\Edge\Application\msedge.exe";
		/// <summary>
		/// Holds all matches of EVERY_ITEM over the whole file from the latest ReadURLinFile call.
		/// </summary>
		MatchCollection _mcMain;
		//お気に入りのJSON文字列内から読み込む項目に付与された正規表現文字列
		string _strBookmark = "";
		/// <summary>
		/// Set by ReadURLinFile from the profile path. Both rewrite handlers reuse it as the file
		/// they overwrite.
		/// </summary>
		string _strBookmarksPath = "";
		string EVERY_ITEM = "\\{[^\\{\\}]+?(\"meta_info\"[^\\{]+\\{[^\\}]+\\}[^\\{\\}]+)?\"name\"[^\"]+\"[^\"]*\"[^\\{\\}]*\"url\"[^\"]+\"https?://[^\"]*\"[^\\{\\}]*\\}";
		/// <summary>
		/// Allows zero or one whitespace character after the colon. Used to keep only bookmark
		/// entries among the matched objects.
		/// </summary>
		string URL_TYPE = "\"type\":\\s?\"url\"";
		/// <summary>
		/// Captures the URL value into group URL, up to the next double quote.
		/// </summary>
		string URL_PATH = "\"url\":\\s?\"(?<URL>https?://[^\"]+)";
		/// <summary>
		/// Unlike the two patterns above, this one needs exactly one space after the colon. An
		/// empty name gives an empty TITLE group.
		/// </summary>
		string TITLE = "\"name\": \"(?<TITLE>[^\"]*)\"";
		
		/// <summary>
		/// Case-insensitive. Takes the text of the first title element of a fetched page into group
		/// t as is, without decoding HTML entities.
		/// </summary>
		string REGEX_GET_TITLE = @"[<]title[>](?<t>[^<]*)[<]/title[>]";

		/// <summary>
		/// UTF-8 with no byte order mark, used both for reading and for rewriting the Bookmarks
		/// file.
		/// </summary>
		Encoding _bookmarkEncoding = new System.Text.UTF8Encoding(false);
		
		const string CONST_COMPLETED_DELETE = "削除が終了しました。";
		const string CONST_CLEAR_DUPLICATION = "データの重複を解消しました。";

		const int CONST_BASE_COLUMN_INDEX = 4;
		/// <summary>
		/// These are the column positions in the order frmChromiumEdge_Load adds them. DoCheck and
		/// ReadURLinFile write rows by these indexes, so adding or reordering a column means
		/// renumbering these values.
		/// </summary>
		const int CONST_DUPLICATION_COUNT = 0;
		const int CONST_STAY_FLAG = 1;
		const int CONST_DELETE_FLAG = 2;
		const int CONST_NOT_REPLACE_FLAG = 3;
		const int CONST_RESULT_COLUMN_INDEX = 4;
		const int CONST_TITLE_COLUMN_INDEX = 5;
		const int CONST_URL_COLUMN_INDEX = 6;
		const int CONST_REDIRECT_URL_COLUMN_INDEX = 7;
		const int CONST_UPPER_RESULT_COLUMN_INDEX = 8;
		const int CONST_UPPER_TITLE_COLUMN_INDEX = 9;
		const int CONST_UPPER_URL_COLUMN_INDEX = 10;

		/// <summary>
		/// These names are used to find grid cells and are compared with DataPropertyName in the
		/// click handler. They must equal the DataPropertyName values set in InitializeComponent so
		/// the bound data lands in the designer columns.
		/// </summary>
		readonly string CONST_DUPLICATION_COLUMN_NAME  = "Duplication";
		readonly string CONST_STAY_COLUMN_NAME  = "StayFlag";
		readonly string CONST_DELETE_COLUMN_NAME  = "DeleteFlag";
		readonly string CONST_NOT_REPLACE_COLUMN_NAME = "NotReplaceFlag";
		readonly string CONST_RESULT_COLUMN_NAME  = "Result";
		readonly string CONST_TITLE_COLUMN_NAME  = "MyTitle";
		readonly string CONST_URL_COLUMN_NAME  = "URL";
		readonly string CONST_REDIRECT_URL_COLUMN_NAME  = "RedirectURL";
		readonly string CONST_UPPER_RESULT_COLUMN_NAME  = "UpResult";
		readonly string CONST_UPPER_TITLE_COLUMN_NAME  = "UpTitle";
		readonly string CONST_UPPER_URL_COLUMN_NAME  = "UpURL";
		
		/// <summary>
		/// One table is shared by the UI thread and every check task. Tasks only read it under rwl
		/// reader locks; rows are written on the UI thread under the writer lock.
		/// </summary>
		DataTable _dt = new DataTable();
		
		//重複数
		Dictionary<string,int> _dicURL = new Dictionary<string,int>();
		
		/// <summary>
		/// Sum over distinct URLs of their count minus one. For example, a URL stored three times
		/// adds 2.
		/// </summary>
		int _duplicationCount = 0;

		/// <summary>
		/// Parameterless delegate used to send a row update to the UI thread through Invoke.
		/// </summary>
		private delegate void delProgress();

		/// <summary>
		/// Milliseconds to wait for rwl. If the wait runs out, ReaderWriterLock throws
		/// ApplicationException.
		/// </summary>
		const int CONST_TIMEOUT_ASYNC = 500;
		//キャンセルされたかどうか
		bool _canceled = false;
		/// <summary>
		/// Keeps the tasks' reads of _canceled and of the URL cell apart from the row writes made
		/// on the UI thread.
		/// </summary>
		ReaderWriterLock rwl= new ReaderWriterLock();
		/// <summary>
		/// A single handler is shared by every HttpClient. Clients are built with disposeHandler
		/// false, so disposing a client leaves the handler usable; it is disposed when the form
		/// closes.
		/// </summary>
		private HttpClientHandler handler = new HttpClientHandler();
		
		/// <summary>
		/// プロフィール情報
		/// </summary>
		public ProfileInfo Profile
		{
			// Must be set before the form loads, because ReadURLinFile reads blnBookmarksExist and
			// path from it.
			get;set;
		}
		
		/// <summary>
		/// 通信時のタイムアウト
		/// </summary>
		public int TimeoutPeriod {
			// Per-request timeout in seconds, applied to each client. The Load handler overwrites
			// it with CONST_TIMEOUT_PERIOD.
			get;set;
		}
		/// <summary>
		/// 上の階層もチェックしたかどうか
		/// </summary>
		public bool CheckUpDirectory {
			// Read by DoCheck after a 4xx/5xx result to decide whether to also probe a parent
			// path. False unless set from outside.
			get;set;
		}
		/// <summary>
		/// △を削除したかどうか
		/// </summary>
		public bool DeleteHatena {
			// When true, btnRemove_Click also deletes rows with the unknown mark, unless they are
			// flagged to stay.
			get;set;
		}
		/// <summary>
		/// ×を削除したかどうか
		/// </summary>
		public bool DeleteError {
			// When true, btnRemove_Click also deletes rows with the error mark, unless they are
			// flagged to stay.
			get;set;
		}
		/// <summary>
		/// Tを削除したかどうか
		/// </summary>
		public bool DeleteTimeout {
			// When true, btnRemove_Click also deletes rows with the timeout mark, unless they are
			// flagged to stay.
			get;set;
		}
		/// <summary>
		/// リダイレクトURLで置き換えたかどうか
		/// </summary>
		public bool ReplaceRedirect {
			// When true, btnRemove_Click rewrites each redirect-mark row's URL to its RedirectURL
			// value, unless the row has the not-replace flag.
			get;set;
		}
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public frmChromiumEdge()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
		}
		
		#region テーブル作成
		
		/// <summary>
		/// フォームロード
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void frmChromiumEdge_Load(object sender, EventArgs e)
		{
			//通信時のタイムアウト
			TimeoutPeriod = CONST_TIMEOUT_PERIOD;
			
			#region テーブル作成
			DataColumn dcDuplication = new DataColumn();
			dcDuplication.ColumnName = CONST_DUPLICATION_COLUMN_NAME;
			dcDuplication.DataType = typeof(string);
			dcDuplication.Caption = "重複";
			
			DataColumn dcStayFlag = new DataColumn();
			dcStayFlag.ColumnName = CONST_STAY_COLUMN_NAME;
			dcStayFlag.DataType = typeof(Boolean);
			dcStayFlag.Caption = "残す";
			// The Boolean flags default to false, so new rows never hold DBNull there and the
			// (bool) casts in the click handler and btnRemove_Click succeed.
			dcStayFlag.DefaultValue = false;
			
			DataColumn dcDeleteFlag = new DataColumn();
			dcDeleteFlag.ColumnName = CONST_DELETE_COLUMN_NAME;
			dcDeleteFlag.DataType = typeof(Boolean);
			dcDeleteFlag.Caption = "削除";
			dcDeleteFlag.DefaultValue = false;
			
			DataColumn dcNotReplaceFlag = new DataColumn();
			dcNotReplaceFlag.ColumnName = CONST_NOT_REPLACE_COLUMN_NAME;
			dcNotReplaceFlag.DataType = typeof(Boolean);
			dcNotReplaceFlag.Caption = "置き換えない";
			dcNotReplaceFlag.DefaultValue = false;
			
			DataColumn dcResult  = new DataColumn();
			dcResult.ColumnName = CONST_RESULT_COLUMN_NAME;
			dcResult.DataType = typeof(string);
			dcResult.Caption = "結果";
			
			DataColumn dcTitle  = new DataColumn();
			dcTitle.ColumnName = CONST_TITLE_COLUMN_NAME;
			dcTitle.DataType = typeof(string);
			dcTitle.Caption = "タイトル";
			
			DataColumn dcURL  = new DataColumn();
			dcURL.ColumnName = CONST_URL_COLUMN_NAME;
			dcURL.DataType = typeof(string);
			dcURL.Caption = "URL";
			
			DataColumn dcRedirectURL = new DataColumn();
			dcRedirectURL.ColumnName = CONST_REDIRECT_URL_COLUMN_NAME;
			dcRedirectURL.DataType = typeof(string);
			dcRedirectURL.Caption = "リダイレクトURL";
			
			DataColumn dcUpResult = new DataColumn();
			dcUpResult.ColumnName = CONST_UPPER_RESULT_COLUMN_NAME;
			dcUpResult.DataType = typeof(string);
			dcUpResult.Caption = "上の階層の結果";
			
			DataColumn dcUpTitle  = new DataColumn();
			dcUpTitle.ColumnName = CONST_UPPER_TITLE_COLUMN_NAME;
			dcUpTitle.DataType = typeof(string);
			dcUpTitle.Caption = "上の階層のタイトル";
			
			DataColumn dcUpURL  = new DataColumn();
			dcUpURL.ColumnName = CONST_UPPER_URL_COLUMN_NAME;
			dcUpURL.DataType = typeof(string);
			dcUpURL.Caption = "上の階層のURL";
			
			// The order of Add calls fixes each column's index, from Duplication at 0 to UpURL at
			// 10, matching the index constants.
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
			
			#endregion
			
			// TLSプロトコルを使用する
			handler.SslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13;
			
			//お気に入りファイルの読み込み
			if (ReadURLinFile())
			{
				// The table is bound only after it has been filled. On failure the start button is
				// disabled, so no check can run.
				dataGridView1.DataSource = _dt;
			}
			else
			{
				MessageBox.Show("お気に入りのファイルの読み込みに失敗しました。","エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
				btnStart.Enabled = false;
			}
		}
		#endregion
		
		#region チェック開始
		/// <summary>
		/// チェック開始ボタンクリック
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void btnStart_Click(object sender, EventArgs e)
		{
			//有効・無効
			btnStart.Enabled = false;
			btnClose.Enabled = false;
			btnRemove.Enabled = false;
			btnOption.Enabled = false;
			dataGridView1.Enabled = false;
			btnDuplication.Enabled = false;
			
			//キャンセルボタン
			_canceled = false;
			
			// btnInform_Click sets the bar's Value to this maximum minus the number of rows whose
			// Result is still empty.
			prgBar.Maximum = _dt.Rows.Count;
			//チェック開始
			DoWork();
			//行がなければ結果を書くチェックもないので、ここで終える
			if(_dt.Rows.Count == 0)
			{
				// With zero rows no task runs, so btnInform_Click is never reached; Completed is
				// called here instead to restore the controls.
				Completed();
			}
		}
		#endregion
		
		#region 閉じるボタンクリック
		/// <summary>
		/// 閉じるボタンクリック
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		#endregion
		
		#region デリゲードメソッド
		/// <summary>
		/// Runs the progress update. DoCheck calls it inside Invoke, so it executes on the UI
		/// thread while the writer lock is held.
		/// </summary>
		private void MyDelegate()
		{
			btnInform_Click(this,new EventArgs());
		}
		#endregion
		
		#region DoWork
		/// <summary>
		/// Starts one task per row and awaits none of them, so all checks run at the same time on
		/// the thread pool and this method returns at once. The value returned is _dt itself.
		/// </summary>
		private DataTable DoWork()
		{
			for(int i = 0;i<_dt.Rows.Count;i++)
			{
				AsyncTCP(_dt.Rows[i]);
			}
			
			return _dt;
		}
		#endregion
		
		#region 非同期でURL通信
		/// <summary>
		/// 非同期でURL通信
		/// </summary>
		/// <param name="dr">データ表の行</param>
		/// <returns>データ表の行</returns>
		private Task<DataRow> AsyncTCP(DataRow dr)
		{
			// Task.Run unwraps the async DoCheck, so this task completes only after the check and
			// its UI write are done.
			return Task.Run(() => DoCheck(dr));
		}
		
		/// <summary>
		/// URL通信
		/// </summary>
		/// <param name="dr">データ表の行</param>
		/// <returns>データ表の行</returns>
		async private Task<DataRow> DoCheck(DataRow dr)
		{
			string url = string.Empty;
			
			// The reader lock covers only the cancel test and the URL read. The network calls
			// below run without it, so they never delay another task or the UI write.
			rwl.AcquireReaderLock(CONST_TIMEOUT_ASYNC);
			try
			{
				//キャンセルされていたら抜ける
				if(_canceled)
				{
					// A task that sees the cancel flag returns before writing anything, so its
					// Result cell stays empty.
					return dr;
				}
				// Reads the URL that ReadURLinFile extracted from the bookmark.
				url = dr[CONST_URL_COLUMN_INDEX].ToString();
			}finally
			{
				rwl.ReleaseReaderLock();
			}
			
			// Holds the parent URL, or the https variant, used for a second request. It is written
			// to UpURL and stays empty when no second request is prepared.
			string url2 = string.Empty;
			
			string result = string.Empty;
			// result goes to Result and result2 to UpResult. In the HttpRequestException branch
			// result2 starts out holding the exception message.
			string result2 = string.Empty;
			
			// Written to RedirectURL only when non-empty. Depending on the branch it holds the
			// final URI, a reason phrase, an exception message or a status name.
			string redirectURL = string.Empty;
			string strContents = string.Empty;
			
			Regex rTitle = new Regex(REGEX_GET_TITLE,RegexOptions.IgnoreCase);
			string strTitle = string.Empty;
			
			//HttpClient は内部状態（Cookie や リクエストヘッダーなど）を保存しているので利用し回すことはできないので、毎回作成する
			using (HttpClient client = new HttpClient(handler, false))
			{
				// When this timeout elapses, GetAsync throws TaskCanceledException, which the
				// catches below turn into the timeout mark.
				client.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);
				
				HttpResponseMessage response = null;
				
				try
				{
					// The handler follows redirects by default, so a redirected request usually
					// ends in a 2xx whose RequestMessage.RequestUri is the final address. The
					// comparisons below use that to detect redirects.
					response = await client.GetAsync(url);//URL通信
					//応答あり
					if(response != null)
					{
						//対象サーバ又はgatewayサーバからのレスポンスが普通に帰ってこない状態
						if(response.StatusCode == HttpStatusCode.RequestTimeout || response.StatusCode ==  HttpStatusCode.GatewayTimeout)
						{
							result = CONST_TIMEOUT;
						}
						//400番のステータスコードなら
						else if((int)response.StatusCode >= 400)
						{
							// Only 404 counts as a broken link. For example, 403 or 500 become the
							// error mark.
							if(response.StatusCode == HttpStatusCode.NotFound)
							{
								result = CONST_BAD;
							}
							else
							{
								result = CONST_ERROR;
							}
							// For 4xx/5xx the reason phrase, such as Not Found, is put in the
							// RedirectURL column. The click handler ignores it there because it
							// does not start with http.
							redirectURL = response.ReasonPhrase;
							
							//上の階層もチェックする
							if(CheckUpDirectory)
							{
								//上の階層のURL
								Regex rUrlPath = new Regex("^(?<host>https?://)(?<path>.+)",RegexOptions.IgnoreCase);
								Match mcUrlPath = rUrlPath.Match(url);
								string strPathTemp = string.Empty;
								if(mcUrlPath.Success)
								{
									url2 = mcUrlPath.Groups["host"].ToString();
									strPathTemp = mcUrlPath.Groups["path"].ToString();//hoge.jp/dir/

									//配列の最後は/（のようなはず）
									int lastSlesh = strPathTemp.LastIndexOf("/");

									if(lastSlesh >= 0)
									{
										//それも除いて最後の/
										strPathTemp = strPathTemp.Substring(0,lastSlesh);
										int secondSlesh = strPathTemp.LastIndexOf("/");
										if(secondSlesh >= 0)
										{
											strPathTemp = strPathTemp.Substring(0,secondSlesh);
										}
									}
								}
								url2 += strPathTemp;
								
								//上の階層がなければ
								if(url2 == url)//一緒なら=このパスだった
								{
									result2 = result;
								}
								else
								{
									// A separate client on the shared handler, so it gets its own
									// timeout and disposing it leaves the handler usable.
									using (HttpClient client2 = new HttpClient(handler, false))
									{
										client2.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);
										HttpResponseMessage response2 = null;
										try
										{
											response2 = await client2.GetAsync(url2);

											//応答あり
											if(response2 != null)
											{
												//対象サーバ又はgatewayサーバからのレスポンスが普通に帰ってこない状態
												if( response2.StatusCode == HttpStatusCode.RequestTimeout || response2.StatusCode ==  HttpStatusCode.GatewayTimeout)
												{
													result2 = CONST_TIMEOUT;
												}
												//400番のステータスコードなら
												else if((int)response2.StatusCode >= 400)
												{
													if(response2.StatusCode == HttpStatusCode.NotFound)
													{
														result2 = CONST_BAD;
													}
													else
													{
														result2 = CONST_ERROR;
													}
												}
												//300番のステータスコードなら。異常
												else if((int)response2.StatusCode >= 300)
												{
													// For a 3xx the handler did not follow, the address
													// recorded is the URI of the request the client last
													// made.
													redirectURL = response2.RequestMessage.RequestUri.AbsoluteUri;
													result2 = CONST_REDIRECT;
												}
												//URL通信先とリクエストしたURLが一緒なら
												else
												{
													if(response2.RequestMessage.RequestUri.AbsoluteUri == new Uri(url2).AbsoluteUri)
													{
														result2 = CONST_OK;
														
														//レスポンスの内容
														strContents = await response2.Content.ReadAsStringAsync();
														Match mcTitle = rTitle.Match(strContents);
														if(mcTitle.Success)
														{
															strTitle = mcTitle.Groups["t"].Value ;
														}
														else
														{
															strTitle = "タイトルを取得できませんでした。";	
														}
													}
													else
													{
														result2 = CONST_REDIRECT;
													}
												}
											}
											//応答なし
											else
											{
												result2 = CONST_HATENA;
											}
										}
										catch (TaskCanceledException)
										{
											// The client's timeout for the parent request elapsed.
											result2 = CONST_TIMEOUT;
											response2 = null;
										}
										catch (HttpRequestException err)
										{
											//ステータスコードが不明な状態
											if(err.StatusCode == null)
											{
												// No response arrived, so the parent cannot be judged.
												result2 = CONST_HATENA;
											}
											else if(err.StatusCode == HttpStatusCode.RequestTimeout || err.StatusCode ==  HttpStatusCode.GatewayTimeout)
											{
												result2 = CONST_TIMEOUT;
											}
											//400番のステータスコードなら
											else if((int)err.StatusCode >= 400)
											{
												if(err.StatusCode == HttpStatusCode.NotFound)
												{
													result2 = CONST_BAD;
												}
												else
												{
													result2 = CONST_ERROR;
												}
											}
											//300番のステータスコードなら
											else if((int)err.StatusCode >= 300)
											{
												result2 = CONST_REDIRECT;
											}
											else
											{
												// A status below 300 carried by the exception counts
												// as reachable.
												result2 = CONST_OK;
											}
										}
										catch
										{
											// Any other exception type, such as a URI the client
											// rejects, becomes the unknown mark.
											result2 = CONST_HATENA;
										}
										finally
										{
											//クライアント側のエラーでリクエストを遂行できず、Webブラウザで表示するのにはエッジケースなレスポンスステータスコード
											if(result2 == "")
											{
												// Ensures UpResult is not left blank once a parent
												// request was attempted.
												result2 = CONST_HATENA;
											}
											//最終的にnullにするということ・・・
											response2 = null;
										}
									}
								}
							}
						}
						//300番のステータスコードなら
						else if((int)response.StatusCode >= 300)
						{
							// Only 3xx responses the handler did not follow reach this branch.
							result = CONST_REDIRECT;
							redirectURL = response.RequestMessage.RequestUri.AbsoluteUri;
						}
						//URL通信先とリクエストしたURLが一緒なら
						else if(response.RequestMessage.RequestUri.AbsoluteUri == url)
						{
							result = CONST_OK;
						}
						else
						{
							result = CONST_REDIRECT;
							// The final address after the handler followed a redirect.
							// ReplaceRedirect later uses it to rewrite the bookmark.
							redirectURL = response.RequestMessage.RequestUri.AbsoluteUri;
						}
					}
					//応答なし
					else
					{
						result = CONST_HATENA;
					}
				}
				catch (TaskCanceledException)
				{
					// HttpClient reports its own Timeout as TaskCanceledException, so this becomes
					// the timeout mark.
					result = CONST_TIMEOUT;
					response = null;
				}
				catch (HttpRequestException err)
				{
					result = CONST_BAD;
					// These are defaults set before the status is inspected. The exception message
					// stays in UpResult unless a later branch overwrites result2.
					result2 = err.Message;
					
					//errにステータスコード入ってんじゃんw
					if(err.StatusCode.HasValue)
					{
						//400番のステータスコードなら
						if((int)err.StatusCode.Value >= 400)
						{
							if(err.StatusCode.Value == HttpStatusCode.NotFound)
							{
								result = CONST_BAD;
							}
							else
							{
								result = CONST_ERROR;
							}
							// Unlike the response branch, the exception message rather than a
							// reason phrase goes into RedirectURL.
							redirectURL = err.Message;
							
							//上の階層もチェックする
							if(CheckUpDirectory)
							{
								//上の階層のURL
								Regex rUrlPath = new Regex("^(?<host>https?://)(?<path>.+)",RegexOptions.IgnoreCase);
								Match mcUrlPath = rUrlPath.Match(url);
								string strPathTemp = string.Empty;
								if(mcUrlPath.Success)
								{
									url2 = mcUrlPath.Groups["host"].ToString();
									strPathTemp = mcUrlPath.Groups["path"].ToString();//hoge.jp/dir/

									//配列の最後は/（のようなはず）
									int lastSlesh = strPathTemp.LastIndexOf("/");

									if(lastSlesh >= 0)
									{
										//それも除いて最後の/
										strPathTemp = strPathTemp.Substring(0,lastSlesh);
										int secondSlesh = strPathTemp.LastIndexOf("/");
										if(secondSlesh >= 0)
										{
											strPathTemp = strPathTemp.Substring(0,secondSlesh);
										}
										//ホスト名以下にはもう上の階層がなさそう。。
										strPathTemp += "/";
									}
								}
								url2 += strPathTemp;
								
								//上の階層がなければ
								if(url2 == url)//一緒なら=このパスだった
								{
									// No slash in the path leaves url2 equal to url, so the parent
									// result copies the main one.
									result2 = result;
								}
								else
								{
									// The response variable is reused for the parent request; the
									// outer finally clears it again.
									response = null;
									
									using (HttpClient client2 = new HttpClient(handler, false))
									{
										client2.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);
										try
										{
											response = await client2.GetAsync(url2);

											//応答あり
											if(response != null)
											{
												//対象サーバ又はgatewayサーバからのレスポンスが普通に帰ってこない状態
												if( response.StatusCode == HttpStatusCode.RequestTimeout || response.StatusCode ==  HttpStatusCode.GatewayTimeout)
												{
													result2 = CONST_TIMEOUT;
												}
												//400番のステータスコードなら
												else if((int)response.StatusCode >= 400)
												{
													if(response.StatusCode == HttpStatusCode.NotFound)
													{
														result2 = CONST_BAD;
													}
													else
													{
														result2 = CONST_ERROR;
													}
												}
												//300番のステータスコードなら。異常
												else if((int)response.StatusCode >= 300)
												{
													result2 = CONST_REDIRECT;
												}
												//リダイレクトするとこのパスとHttpResponseMessage.RequestMessage.RequestUri.AbsoluteUrlは一致しない
												else
												{
													//URL通信先とリクエストしたURLが一緒なら
													if(response.RequestMessage.RequestUri.AbsoluteUri == new Uri(url2).AbsoluteUri)
													{
														result2 = CONST_OK;
														
														//レスポンスの内容
														strContents = await response.Content.ReadAsStringAsync();
														Match mcTitle = rTitle.Match(strContents);
														if(mcTitle.Success)
														{
															strTitle = mcTitle.Groups["t"].Value ;
														}
														else
														{
															strTitle = "タイトルを取得できませんでした。";
														}
														
														// The body text is dropped once the title has been
														// taken from it.
														strContents = string.Empty;
													}
													else
													{
														result2 = CONST_REDIRECT;
													}
												}
											}
											//応答なし
											else
											{
												result2 = CONST_HATENA;
											}
										}
										catch (HttpRequestException err2)
										{
											//ステータスコードが不明な状態
											if(err2.StatusCode == HttpStatusCode.RequestTimeout || err2.StatusCode ==  HttpStatusCode.GatewayTimeout)
											{
												result2 = CONST_TIMEOUT;
											}
											//400番のステータスコードなら
											else if((int)err2.StatusCode >= 400)
											{
												if(err2.StatusCode == HttpStatusCode.NotFound)
												{
													result2 = CONST_BAD;
												}
												else
												{
													result2 = CONST_ERROR;
												}
											}
											//300番のステータスコードなら
											else if((int)err2.StatusCode >= 300)
											{
												result2 = CONST_REDIRECT;
											}
											else
											{
												result2 = CONST_OK;
											}
										}
										catch (TaskCanceledException)
										{
											result2 = CONST_TIMEOUT;
										}
										catch
										{
											result2 = CONST_HATENA;
										}
										finally
										{
											response = null;
										}
									}
								}
							}
						}
						else if((int)err.StatusCode.Value >= 300)
						{
							// For a 3xx carried by the exception, RedirectURL receives the enum
							// name of the status, not an address.
							redirectURL = err.StatusCode.ToString();

							result = CONST_REDIRECT;
						}
						else
						{
							// A status below 300 carried by the exception is treated as reachable.
							result = CONST_OK;
						}
					}
					else//スキーマ判断できないURL
					{
						result = CONST_HATENA;
						// With no status code, the row gets the unknown mark and the exception
						// message is shown in RedirectURL.
						redirectURL = err.Message;
						
						//手動でhttpsにしたら使えたので
						//http://aaa.jp以外の場合の通常の処理でNGなら、http:の後にsをつけて再度処理しちゃいます
						if(url.StartsWith("http://"))
						{
							url2 = url;
							url2 = url2.Replace("http://","https://");
							using (HttpClient client2 = new HttpClient(handler, false))
							{
								client2.Timeout = TimeSpan.FromSeconds(TimeoutPeriod);
								try
								{
									//httpsで成功したらそちらへのリダイレクト、それ以外のステータスは下のcatchで判断
									using (HttpResponseMessage response2 = await client2.GetAsync(url2))
									{
										// EnsureSuccessStatusCode throws HttpRequestException,
										// with StatusCode set, for any non-2xx status. Only a
										// success reaches the lines after this block.
										response2.EnsureSuccessStatusCode();
									}
									// A success over https is recorded as a redirect to the https
									// URL, so ReplaceRedirect can switch the bookmark to it.
									result = CONST_REDIRECT;
									redirectURL = url2;
								}
								catch (HttpRequestException err2)
								{
									//ステータスコードが分かる時
									if(err2.StatusCode.HasValue)
									{
										//ステータスコードが不明な状態
										if(err2.StatusCode == HttpStatusCode.RequestTimeout || err2.StatusCode ==  HttpStatusCode.GatewayTimeout)
										{
											result = CONST_TIMEOUT;
										}
										//400番のステータスコードなら
										else if((int)err2.StatusCode >= 400)
										{
											if(err2.StatusCode == HttpStatusCode.NotFound)
											{
												result = CONST_BAD;
											}
											else
											{
												result = CONST_ERROR;
											}
										}
										//300番のステータスコードなら
										else if((int)err2.StatusCode >= 300)
										{
											result = CONST_REDIRECT;
											redirectURL = url2;
										}
										else
										{
											result = CONST_REDIRECT;
											// Both 3xx and statuses below 300 here record the
											// https URL as the redirect target.
											redirectURL = url2;
										}
									}
									else
									{
										// No status for the https attempt either, so the row keeps
										// the unknown mark.
										result = CONST_HATENA;
									}
								}
								catch (TaskCanceledException)
								{
									// The https attempt ran into the client timeout.
									result = CONST_TIMEOUT;
								}
								catch
								{
									result2 = CONST_HATENA;
								}
							}
						}
					}
				}
				catch
				{
					// Any other exception type from the first request, such as a malformed URL,
					// gives the unknown mark.
					result = CONST_HATENA;
				}
				finally
				{
					//クライアント側のエラーでリクエストを遂行できず、Webブラウザで表示するのにはエッジケースなレスポンスステータスコード
					if(result == "")
					{
						// Ensures the Result cell gets a mark whenever the task reaches the write
						// below.
						result = CONST_HATENA;
					}
					//最終的にnullにするということ・・・
					response = null;
				}
			}
			
			// DoCheck runs on pool threads, so the row is written and the progress refreshed on the
			// UI thread, which owns the grid bound to _dt. The writer lock is taken there, so no
			// task waits on it while the grid repaints.
			try
			{
				Invoke(new delProgress(() =>
				{
					// Waits for any task that is still inside its reader section. Holding the lock
					// while MyDelegate runs makes the progress count see this row as already
					// written.
					rwl.AcquireWriterLock(CONST_TIMEOUT_ASYNC);
					try
					{
						dr[CONST_RESULT_COLUMN_INDEX] = result;
						
						if(redirectURL != string.Empty)
						{
							// When nothing was recorded, RedirectURL keeps its DBNull default.
							dr[CONST_REDIRECT_URL_COLUMN_INDEX] = redirectURL;
						}
						// UpTitle, UpURL and UpResult are always written, and hold empty strings
						// when no second request ran.
						dr[CONST_UPPER_TITLE_COLUMN_INDEX] = strTitle;
						
						dr[CONST_UPPER_URL_COLUMN_INDEX] = url2;
						dr[CONST_UPPER_RESULT_COLUMN_INDEX] = result2;
						// Called after Result is set, so this row no longer counts as remaining.
						// The write that fills the last row triggers Completed from here.
						MyDelegate();
					}
					finally
					{
						rwl.ReleaseWriterLock();
					}
				}));
			}catch
			{
				// Invoke throws once the form's handle is gone, for example after the form closed.
				// The row is then returned unwritten.
				return dr;	
			}

			return dr;
		}
		#endregion
		
		#region 完了
		
		/// <summary>
		/// すべての通信が完了
		/// </summary>
		private void Completed()
		{
			int errorCount = 0;
			int warningCount = 0;
			
			#region グリッド内の色塗り
			//結果ごとに背景色を塗る
			for(int i = 0;i<dataGridView1.Rows.Count;i++)
			{
				// Row colors follow the mark: pink for not found (also counted), light yellow for
				// unknown, light green for redirect, aqua for timeout and light salmon for error.
				// Ok rows keep the default color.
				if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value != null && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
				{
					errorCount++;
					for(int j = 0;j<dataGridView1.Columns.Count;j++)
					{
						dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Pink;
					}
				}
				else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value != null && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
				{
					warningCount++;
					for(int j = 0;j<dataGridView1.Columns.Count;j++)
					{
						dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightYellow;
					}
				}
				else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value != null && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
				{
					for(int j = 0;j<dataGridView1.Columns.Count;j++)
					{
						dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightGreen;//黄緑色
					}
				}
				else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value != null && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
				{
					for(int j = 0;j<dataGridView1.Columns.Count;j++)
					{
						dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Aqua;
					}
				}
				else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
				{
					for(int j = 0;j<dataGridView1.Columns.Count;j++)
					{
						dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightSalmon;
					}
				}
				
				// The label is rewritten for every row, so after the loop it shows the total row
				// count and the number of not-found rows. With no rows it keeps its previous text.
				lblErrorNumber.Text = "チェック完了！ " + dataGridView1.Rows.Count.ToString() + "件中" + errorCount.ToString() + "件がリンク切れ";
			}
			#endregion
			
			// Removal is enabled only after a check finished or was canceled, because it reads the
			// Result marks.
			btnRemove.Enabled = true;
							
			dataGridView1.Update();
			
			dataGridView1.Enabled = true;
			btnClose.Enabled = true;
			btnOption.Enabled = true;
			btnDuplication.Enabled = true;
		}
		#endregion
		
		#region Chromeのお気に入りファイルを読み込んでDataTableに詰める
		
		/// <summary>
		/// Chromeのお気に入りファイルを読み込んでDataTableに詰める
		/// </summary>
		/// <returns>成功失敗</returns>
		private bool ReadURLinFile()
		{
			string strRead = string.Empty;
			
			//Table初期化
			_dt.Clear();
			// Resetting the table, the dictionary and the count first lets btnDuplication_Click
			// call this again without keeping old rows or totals.
			_dicURL.Clear();
			_duplicationCount = 0;
			
			// Without a Bookmarks file the method fails before touching the disk, and the caller
			// shows the error.
			if(Profile.blnBookmarksExist)
			{
				_strBookmarksPath = Profile.path + @"\" + "Bookmarks";
			}
			else
			{
				return false;
			}
			
			StreamReader sr = null;
			
			try
			{
				sr = new StreamReader(_strBookmarksPath,_bookmarkEncoding);
				strRead = sr.ReadToEnd();
			}
			catch(Exception e)
			{
				MessageBox.Show(e.Message,FavoriteLinkChecker.Properties.Resources.GCONST_ERROR);
				return false;
			}
			finally
			{
				// Assigned in finally, so _strBookmark matches the text that was read and is empty
				// after a read failure.
				_strBookmark = strRead;
				
				if(sr != null)
				{
					sr.Close();
				}
			}

			Regex rEveryItem = new Regex(EVERY_ITEM);
			// Each match is one flat bookmark object. Folder bodies contain nested braces, so they
			// are skipped.
			_mcMain = rEveryItem.Matches(strRead);
			DataRow dr = null;
			
			foreach(Match mc in _mcMain)
			{
				//type = urlでなければ（即ちフォルダ分けのところは何もしない）
				
				Regex rURL_TYPE = new Regex(URL_TYPE);
				Regex rURL_PATH = new Regex(URL_PATH);
				Regex rTITLE = new Regex(TITLE);
				
				// Keeps only objects whose type is url.
				if(rURL_TYPE.IsMatch(mc.Value))
				{
					Match mcTitle = rTITLE.Match(mc.Value);
					Match mchURLPath = rURL_PATH.Match(mc.Value);
					
					dr = _dt.NewRow();
					// Groups of a failed match give empty strings, so a row may get an empty title
					// or URL instead of throwing.
					dr[CONST_TITLE_COLUMN_INDEX] = mcTitle.Groups["TITLE"].Value;
					dr[CONST_URL_COLUMN_INDEX] = mchURLPath.Groups["URL"].Value;
					_dt.Rows.Add(dr);
				}
			}
			
			//重複数調査
			//重複数チェック
			foreach(DataRow drCheck in _dt.Rows)
			{
				if(_dicURL.ContainsKey(drCheck[CONST_URL_COLUMN_INDEX].ToString()))
				{
					_dicURL[drCheck[CONST_URL_COLUMN_INDEX].ToString()] += 1;
				}
				else
				{
					_dicURL.Add(drCheck[CONST_URL_COLUMN_INDEX].ToString(),1);
				}
			}
			
			//重複数を設定
			foreach(DataRow drColor in _dt.Rows)
			{
				drColor[CONST_DUPLICATION_COUNT] = _dicURL[drColor[CONST_URL_COLUMN_INDEX].ToString()].ToString();
			}
				
			//重複数
			foreach(string key in _dicURL.Keys)
			{
				// Example: counts {a:3, b:1} give 2 + 0 = 2 surplus copies.
				_duplicationCount += _dicURL[key] - 1;
			}
			lblErrorNumber.Text = "重複数は" + _duplicationCount.ToString() + "件です";

			return true;
		}
		#endregion
		
		#region DataGridViewのセル内のボタンを押したら、リンクを開く
		
		/// <summary>
		/// DataGridViewのセル内のボタンを押したら、リンクを開く
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// Any failure in these branches, including a missing browser executable, goes to the
			// catch, which hands the clicked cell's text to the shell.
			try
			{
				//URL
				if(e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_URL_COLUMN_NAME)
				{
					// ArgumentList passes the URL as a single argument, so spaces or ampersands in
					// it are neither split nor interpreted.
					Process.Start(new ProcessStartInfo(CONST_BROWSER){ArgumentList = {dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()}});
				}
				//リダイレクトURL
				else if(e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_REDIRECT_URL_COLUMN_NAME)
				{
					// Only values starting with http are opened. Reason phrases, exception
					// messages and status names stored in this column are ignored.
					if(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty)
					{
						if(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
						{
							Process.Start(new ProcessStartInfo(CONST_BROWSER){ArgumentList = {dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()}});
						}
					}
				}
				//上のURL
				else if(e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_UPPER_URL_COLUMN_NAME)
				{
					if(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() != string.Empty)
					{
						if(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().StartsWith("http"))
						{
							Process.Start(new ProcessStartInfo(CONST_BROWSER){ArgumentList = {dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()}});
						}
					}
				}
				//残す
				else if(e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_STAY_COLUMN_NAME)
				{
					// The grid is read-only, so each flag is toggled here by hand. The bool cast
					// works because the flag columns default to false.
					dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;//CheckBox。提示のレスポンスが押したらチェックが外れる
				}
				//削除
				else if(e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_DELETE_COLUMN_NAME)
				{
					dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;//CheckBox。提示のレスポンスが押したらチェックが外れる
				}
				//置き換えない
				else if(e.RowIndex >= 0 && dataGridView1.Columns[e.ColumnIndex].DataPropertyName == CONST_NOT_REPLACE_COLUMN_NAME)
				{
					dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !(bool)dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;//CheckBox。提示のレスポンスが押したらチェックが外れる
				}
			}
			catch(System.Exception)
			{
				//开启默认程序打开文件等
				Process.Start(new ProcessStartInfo(dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()){UseShellExecute = true});
			}
		}
		#endregion
		
		#region 解析完了
		/// <summary>
		/// 解析完了
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void btnRemove_Click(object sender, EventArgs e)
		{
			btnRemove.Enabled = false;
			btnStart.Enabled = false;
			btnDuplication.Enabled = false;
			
			//削除を実行
			for(int i = 0; i < dataGridView1.Rows.Count ; i++)
			{
				// An explicit delete flag takes priority over the result tests. The stay flag
				// blocks deletion in every branch.
				if((bool)dataGridView1.Rows[i].Cells[CONST_DELETE_COLUMN_NAME].Value && !(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
				{
					// Removes every object in the raw text with a property value equal to this
					// exact quoted URL, along with its optional meta_info sub-object. All
					// duplicates of the URL go at once.
					Regex rDelete = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + "\"[^\\{\\}]*\\}");
					_strBookmark = rDelete.Replace(_strBookmark,"");
				}
				//リンク切れ削除
				else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
				{
					if(!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
					{
						Regex rDelete = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + "\"[^\\{\\}]*\\}");
						_strBookmark = rDelete.Replace(_strBookmark,"");
					}
				}
				//△も削除するなら
				else if(DeleteHatena && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
				{
					// Rows with the unknown, error or timeout marks are deleted only when the
					// matching option is on.
					if(!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
					{
						Regex rDelete = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + "\"[^\\{\\}]*\\}");
						_strBookmark = rDelete.Replace(_strBookmark,"");
					}
				}
				//Eも削除するなら
				else if(DeleteError && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
				{
					if(!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
					{
						Regex rDelete = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + "\"[^\\{\\}]*\\}");
						_strBookmark = rDelete.Replace(_strBookmark,"");
					}
				}
				//Tも削除するなら
				else if(DeleteTimeout && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
				{
					if(!(bool)dataGridView1.Rows[i].Cells[CONST_STAY_COLUMN_NAME].Value)
					{
						Regex rDelete = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + "\"[^\\{\\}]*\\}");
						_strBookmark = rDelete.Replace(_strBookmark,"");
					}
				}
			}
			
			//余計な空白整理
			Regex rReplaceComma = new Regex(@"(?<=\}),[\s,]+(?=\{)");
			Regex rReplace2 = new Regex(@"(?<=\[)[\s,]+");
			Regex rReplace3 = new Regex(@"(?<=\{)[\s,]+");
			Regex rReplaceHead = new Regex(@"[\s,]+(?=\])");
			Regex rReplaceTail = new Regex(@"[\s,]+(?=\})");
			
			// Removing objects leaves stray commas and whitespace. These passes turn a gap like
			// "},  ,{" into "},{" and strip separators just after "[" or "{" and just before "]"
			// or "}". Example: "[ {a}, {b} ]" with {b} removed becomes "[{a}]". Indentation inside
			// every bracket is removed as well.
			_strBookmark = rReplaceComma.Replace(_strBookmark,",");
			_strBookmark = rReplace2.Replace(_strBookmark,"");
			_strBookmark = rReplace3.Replace(_strBookmark,"");
			_strBookmark = rReplaceHead.Replace(_strBookmark,"");
			_strBookmark = rReplaceTail.Replace(_strBookmark,"");
			
			//リダイレクトURLで置き換える
			if(ReplaceRedirect)
			{
				// Runs after the deletions, so a URL removed above is no longer in the text to be
				// replaced.
				for(int i = 0; i < dataGridView1.Rows.Count ; i++)
				{
					if(ReplaceRedirect && !(bool)dataGridView1.Rows[i].Cells[CONST_NOT_REPLACE_COLUMN_NAME].Value && dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
					{
						//URL全体が引用符で囲まれた値だけを置き換え、置き換え後のURLの$はそのまま書く
						Regex rRedirect = new Regex("\"" + Regex.Escape(dataGridView1.Rows[i].Cells[CONST_URL_COLUMN_NAME].Value.ToString()) + "\"");
						_strBookmark = rRedirect.Replace(_strBookmark,"\"" + dataGridView1.Rows[i].Cells[CONST_REDIRECT_URL_COLUMN_INDEX].Value.ToString().Replace("$", "$$") + "\"");
					}
				}
			}

			//変更したお気に入りファイルを書き込む
			StreamWriter writer = null;
			try
			{
				// Overwrites the profile's Bookmarks file with the edited text.
				writer = new StreamWriter(_strBookmarksPath,false,_bookmarkEncoding);//「false」は上書きモード
				writer.Write(_strBookmark);
				writer.Flush();
			}catch(Exception ep)
			{
				MessageBox.Show(ep.Message,FavoriteLinkChecker.Properties.Resources.GCONST_ERROR);
			}
			finally
			{
				if(writer != null)
				{
					writer.Close();
				}
			}
			
			// The completion message appears even after a write error was shown.
			MessageBox.Show(CONST_COMPLETED_DELETE,FavoriteLinkChecker.Properties.Resources.GCONST_INFORMATION);
			// The table and grid are not reloaded, so they still list the removed rows.
			btnRemove.Enabled = true;
		}
		#endregion
		
		#region オプション呼び出し
		/// <summary>
		/// オプション呼び出し
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void btnOption_Click(object sender, EventArgs e)
		{
			using frmOption frm = new frmOption();
			frm.ShowDialog(this);
		}
		#endregion
		
		#region グリッド内の色塗り
		
		/// <summary>
		/// ソート済み
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void dataGridView1_Sorted(object sender, EventArgs e)
		{
			int errorCount = 0;
			int warningCount = 0;
			
			//結果ごとに背景色を塗る
			for(int i = 0;i<dataGridView1.Rows.Count;i++)
			{
				// Sorting rebuilds the displayed rows, so the colors are reapplied with the same
				// mapping as in Completed.
				if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_BAD)
				{
					errorCount++;
					for(int j = 0;j<dataGridView1.Columns.Count;j++)
					{
						dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Pink;
					}
				}
				else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_HATENA)
				{
					warningCount++;
					for(int j = 0;j<dataGridView1.Columns.Count;j++)
					{
						dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightYellow;
					}
				}
				else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_REDIRECT)
				{
					for(int j = 0;j<dataGridView1.Columns.Count;j++)
					{
						dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightGreen;//黄緑色
					}
				}
				else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_TIMEOUT)
				{
					for(int j = 0;j<dataGridView1.Columns.Count;j++)
					{
						dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.Aqua;
					}
				}
				else if(dataGridView1.Rows[i].Cells[CONST_RESULT_COLUMN_NAME].Value.ToString() == CONST_ERROR)
				{
					for(int j = 0;j<dataGridView1.Columns.Count;j++)
					{
						dataGridView1.Rows[i].Cells[j].Style.BackColor = Color.LightSalmon;
					}
				}
			
			}

		}
		#endregion
		
		#region フォームを閉じた時
		
		/// <summary>
		/// フォームを閉じた時
		/// /DataTableをクリア
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void frmChromiumEdge_FormClosed(object sender, FormClosedEventArgs e)
		{
			_dt.Clear();
		}
		#endregion
		
		#region 状況を知らせる
		
		/// <summary>
		/// 状況を知らせる
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void btnInform_Click(object sender, EventArgs e)
		{
			// Counts rows whose Result is still empty. A canceled task never writes its row, so
			// such rows stay counted.
			int counter = 0;
			
			for(int i = 0;i < _dt.Rows.Count;i++)
			{
				//結果カラムが空白を優先でカウントすることで仕上がり率ベースのプログレスバーを作成
				if(_dt.Rows[i]["Result"].ToString() == string.Empty)
				{
					counter++;
				}
			}
			
			// Example: 10 rows with 3 still empty give a Value of 7 out of a Maximum of 10.
			prgBar.Value = prgBar.Maximum - counter;
			
			lblErrorNumber.Text = _dt.Rows.Count.ToString() + "件中残り" + counter.ToString() + "件";
			
			//0になったら正常終了
			if(counter == 0 || _canceled)
			{
				// Runs when the last row is written, and also on every later update once cancel
				// was pressed.
				Completed();
				
			}
			
			dataGridView1.Update();
		}
		#endregion
		
		#region 重複の解消

		/// <summary>
		/// 重複の解消
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void btnDuplication_Click(object sender, EventArgs e)
		{
			//お気に入りを読み込んで、DTにも入れている前提
			
			btnDuplication.Enabled = false;
			btnRemove.Enabled = false;
			btnStart.Enabled = false;
			
			//重複解消を実行
			foreach(string key in _dicURL.Keys)
			{
				//Dictionaryの中身の重複を見る
				if(_dicURL[key] > 1)
				{
					// Finds each object holding this exact quoted URL. The count argument removes
					// only the first (count - 1) matches in text order, so with 3 copies only the
					// third remains.
					Regex rDelete = new Regex(@"\{[^\{\}]+(""meta_info""[^\{]+\{[^\}]+\}[^\{\}]+)?""" + Regex.Escape(key) + "\"[^\\{\\}]*\\}");
					_strBookmark = rDelete.Replace(_strBookmark,"",_dicURL[key] - 1);
				}
			}
			
			//余計な空白整理
			Regex rReplace = new Regex(@"(?<=\}),[\s,]+(?=\{)");
			Regex rReplace2 = new Regex(@"(?<=\[)[\s,]+");
			Regex rReplace3 = new Regex(@"(?<=\{)[\s,]+");
			Regex rReplaceHead = new Regex(@"[\s,]+(?=\])");
			Regex rReplaceTail = new Regex(@"[\s,]+(?=\})");
			
			// Same cleanup as in btnRemove_Click: it collapses leftover commas and whitespace and
			// also removes indentation inside brackets.
			_strBookmark = rReplace.Replace(_strBookmark,",");
			_strBookmark = rReplace2.Replace(_strBookmark,"");
			_strBookmark = rReplace3.Replace(_strBookmark,"");
			_strBookmark = rReplaceHead.Replace(_strBookmark,"");
			_strBookmark = rReplaceTail.Replace(_strBookmark,"");

			//変更したお気に入りファイルを書き込む
			StreamWriter writer = null;
			try
			{
				// Overwrites the profile's Bookmarks file with the deduplicated text.
				writer = new StreamWriter(_strBookmarksPath,false,_bookmarkEncoding);//「false」は上書きモード
				writer.Write(_strBookmark);
				writer.Flush();
			}catch(Exception ep)
			{
				MessageBox.Show(ep.Message,FavoriteLinkChecker.Properties.Resources.GCONST_ERROR);
			}
			finally
			{
				if(writer != null)
				{
					writer.Close();
				}
			}
			
			MessageBox.Show(CONST_CLEAR_DUPLICATION,FavoriteLinkChecker.Properties.Resources.GCONST_INFORMATION);
			
			//データーリロード
			if(ReadURLinFile())
			{
				// Rereading the file rebuilds _dt, _dicURL and _strBookmark from what was written,
				// so the Duplication column and the label reflect the result.
				dataGridView1.DataSource = _dt;
				dataGridView1.Update();
			}
			else
			{
				MessageBox.Show("お気に入りのファイルの読み込みに失敗しました。","エラー",MessageBoxButtons.OK,MessageBoxIcon.Error);
				
			}
			
			btnDuplication.Enabled = true;
			// Removal stays disabled until a new check completes, because the reloaded rows have
			// no results.
			btnStart.Enabled = true;

		}
		#endregion
		
		#region キャンセルボタンクリック

		/// <summary>
		/// キャンセルボタンクリック
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		async private void btnCancel_Click(object sender, EventArgs e)
		{
			// Tasks that have not yet passed their cancel test return without writing. Requests
			// already in flight still finish and write their rows.
			_canceled = true;
			// 40 * 25 = 1000 ms of delay before Completed colors the rows and re-enables the
			// controls.
			await Task.Delay(CONST_TIMEOUT_PERIOD * 25);
			
			Completed();
		}
		#endregion
		
		#region フォームを閉じた時

		/// <summary>
		/// フォームを閉じた時
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		void frmChromiumEdge_FormClosed_1(object sender, FormClosedEventArgs e)
		{
			// Disposed here rather than per request, because every client shares it.
			handler.Dispose();
			_dt.Clear();
		}
		#endregion

		#region dispose

		/// <summary>
		/// dispose
		/// </summary>
		/// <param name="disposing">Disposeする時にやることあるか</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			
			base.Dispose(disposing);
		}
		#endregion
		#region 初期化

		/// <summary>
		/// 初期化
		/// </summary>
		private void InitializeComponent()
		{
			#region 初期化開始
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmChromiumEdge));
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
			this.prgBar = new System.Windows.Forms.ProgressBar();
			this.btnDuplication = new System.Windows.Forms.Button();
			this.btnOption = new System.Windows.Forms.Button();
			this.ckbCheckUpDirectory = new System.Windows.Forms.CheckBox();
			this.ckbHatena = new System.Windows.Forms.CheckBox();
			this.btnRemove = new System.Windows.Forms.Button();
			this.lblErrorNumber = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.btnStart = new System.Windows.Forms.Button();
			this.pnlMenu = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.pnlMenu.SuspendLayout();
			this.SuspendLayout();
			#endregion
			#region dataGridView1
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
			this.dataGridView1.Location = new System.Drawing.Point(0, 93);
			this.dataGridView1.Margin = new System.Windows.Forms.Padding(4);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			this.dataGridView1.RowTemplate.Height = 21;
			this.dataGridView1.Size = new System.Drawing.Size(1421, 389);
			this.dataGridView1.TabIndex = 8;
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

			#endregion
			#region prgBar
			// 
			// prgBar
			// 
			this.prgBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.prgBar.Location = new System.Drawing.Point(0, 51);
			this.prgBar.Margin = new System.Windows.Forms.Padding(4);
			this.prgBar.Name = "prgBar";
			this.prgBar.Size = new System.Drawing.Size(1421, 42);
			this.prgBar.TabIndex = 7;
			#endregion
			#region btnDuplication
			// 
			// btnDuplication
			// 
			this.btnDuplication.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.btnDuplication.ForeColor = System.Drawing.Color.DarkOrange;
			this.btnDuplication.Location = new System.Drawing.Point(1225, 15);
			this.btnDuplication.Margin = new System.Windows.Forms.Padding(4);
			this.btnDuplication.Name = "btnDuplication";
			this.btnDuplication.Size = new System.Drawing.Size(88, 29);
			this.btnDuplication.TabIndex = 9;
			this.btnDuplication.Text = "重複の解消";
			this.btnDuplication.UseVisualStyleBackColor = true;
			this.btnDuplication.Click += new System.EventHandler(this.btnDuplication_Click);
			#endregion
			#region btnOption
			// 
			// btnOption
			// 
			this.btnOption.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.btnOption.Location = new System.Drawing.Point(1149, 15);
			this.btnOption.Margin = new System.Windows.Forms.Padding(4);
			this.btnOption.Name = "btnOption";
			this.btnOption.Size = new System.Drawing.Size(68, 29);
			this.btnOption.TabIndex = 8;
			this.btnOption.Text = "オプション";
			this.btnOption.UseVisualStyleBackColor = true;
			this.btnOption.Click += new System.EventHandler(this.btnOption_Click);
			#endregion
			#region ckbCheckUpDirectory
			// 
			// ckbCheckUpDirectory
			// 
			this.ckbCheckUpDirectory.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.ckbCheckUpDirectory.AutoSize = true;
			this.ckbCheckUpDirectory.Location = new System.Drawing.Point(859, 20);
			this.ckbCheckUpDirectory.Margin = new System.Windows.Forms.Padding(4);
			this.ckbCheckUpDirectory.Name = "ckbCheckUpDirectory";
			this.ckbCheckUpDirectory.Size = new System.Drawing.Size(185, 19);
			this.ckbCheckUpDirectory.TabIndex = 7;
			this.ckbCheckUpDirectory.Text = "リンク切れの時上の階層をチェック";
			this.ckbCheckUpDirectory.UseVisualStyleBackColor = true;
			this.ckbCheckUpDirectory.Visible = false;
			#endregion
			#region ckbHatena
			// 
			// ckbHatena
			// 
			this.ckbHatena.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.ckbHatena.AutoSize = true;
			this.ckbHatena.Location = new System.Drawing.Point(1061, 20);
			this.ckbHatena.Margin = new System.Windows.Forms.Padding(4);
			this.ckbHatena.Name = "ckbHatena";
			this.ckbHatena.Size = new System.Drawing.Size(71, 19);
			this.ckbHatena.TabIndex = 5;
			this.ckbHatena.Text = "△も削除";
			this.ckbHatena.UseVisualStyleBackColor = true;
			this.ckbHatena.Visible = false;
			#endregion
			#region btnRemove
			// 
			// btnRemove
			// 
			this.btnRemove.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.btnRemove.Enabled = false;
			this.btnRemove.ForeColor = System.Drawing.Color.ForestGreen;
			this.btnRemove.Location = new System.Drawing.Point(1317, 15);
			this.btnRemove.Margin = new System.Windows.Forms.Padding(4);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(100, 29);
			this.btnRemove.TabIndex = 4;
			this.btnRemove.Text = "リンク切れ削除";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			#endregion
			#region lblErrorNumber
			// 
			// lblErrorNumber
			// 
			this.lblErrorNumber.AutoSize = true;
			this.lblErrorNumber.Font = new System.Drawing.Font("MS UI Gothic", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.lblErrorNumber.ForeColor = System.Drawing.Color.OrangeRed;
			this.lblErrorNumber.Location = new System.Drawing.Point(298, 15);
			this.lblErrorNumber.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			this.lblErrorNumber.Name = "lblErrorNumber";
			this.lblErrorNumber.Size = new System.Drawing.Size(213, 22);
			this.lblErrorNumber.TabIndex = 3;
			this.lblErrorNumber.Text = "0件中0件がリンク切れ";
			#endregion
			#region btnClose
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(203, 15);
			this.btnClose.Margin = new System.Windows.Forms.Padding(4);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(88, 29);
			this.btnClose.TabIndex = 2;
			this.btnClose.Text = "閉じる";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			#endregion
			#region btnStart
			// 
			// btnStart
			// 
			this.btnStart.ForeColor = System.Drawing.Color.HotPink;
			this.btnStart.Location = new System.Drawing.Point(14, 15);
			this.btnStart.Margin = new System.Windows.Forms.Padding(4);
			this.btnStart.Name = "btnStart";
			this.btnStart.Size = new System.Drawing.Size(88, 29);
			this.btnStart.TabIndex = 0;
			this.btnStart.Text = "チェック開始";
			this.btnStart.UseVisualStyleBackColor = true;
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			#endregion
			#region pnlMenu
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
			this.pnlMenu.Margin = new System.Windows.Forms.Padding(4);
			this.pnlMenu.Name = "pnlMenu";
			this.pnlMenu.Size = new System.Drawing.Size(1421, 51);
			this.pnlMenu.TabIndex = 6;
			#endregion
			#region btnCancel
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(108, 15);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(88, 29);
			this.btnCancel.TabIndex = 10;
			this.btnCancel.Text = "キャンセル";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			#endregion
			#region frmChromiumEdge
			// 
			// frmChromiumEdge
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1421, 482);
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.prgBar);
			this.Controls.Add(this.pnlMenu);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "frmChromiumEdge";
			this.Text = "Chromium版Edge用画面";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmChromiumEdge_FormClosed_1);
			this.Load += new System.EventHandler(this.frmChromiumEdge_Load);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.pnlMenu.ResumeLayout(false);
			this.pnlMenu.PerformLayout();
			this.ResumeLayout(false);
			#endregion
		}
		
		/// <summary>
		/// Designer grid columns. Their DataPropertyName values bind them to the _dt columns of the
		/// same names, and their order matches the index constants.
		/// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn Duplication;
		private System.Windows.Forms.DataGridViewCheckBoxColumn StayFlag;
		private System.Windows.Forms.DataGridViewCheckBoxColumn DeleteFlag;
		private System.Windows.Forms.DataGridViewCheckBoxColumn NotReplaceFlag;
		private System.Windows.Forms.DataGridViewTextBoxColumn Result;
		private System.Windows.Forms.DataGridViewTextBoxColumn MyTitle;
		private System.Windows.Forms.DataGridViewLinkColumn URL;
		private System.Windows.Forms.DataGridViewLinkColumn RedirectURL;
		private System.Windows.Forms.DataGridViewTextBoxColumn UpResult;
		private System.Windows.Forms.DataGridViewTextBoxColumn UpTitle;
		private System.Windows.Forms.DataGridViewLinkColumn UpURL;
		private System.Windows.Forms.Button btnCancel;
		
		private IContainer components;
		private DataGridView dataGridView1;
		private ProgressBar prgBar;
		private Button btnDuplication;
		private Button btnOption;
		private CheckBox ckbCheckUpDirectory;
		private CheckBox ckbHatena;
		private Button btnRemove;
		private Label lblErrorNumber;
		private Button btnClose;
		private Button btnStart;
		private Panel pnlMenu;

		#endregion
	}
}
