namespace FavoriteLinkChecker
{
    /// <summary>
    /// ブラウザのプロファイル情報です。選択画面が集め、各画面が読み込みます。
    /// </summary>
    public class ProfileInfo
    {
        /// <summary>
        /// プロファイル名（Chromium系はフォルダ名、FireFoxはprofiles.iniの見出し）
        /// </summary>
        public string profileName;

        /// <summary>
        /// ユーザー名
        /// </summary>
        public string userName;

        /// <summary>
        /// プロファイルのフォルダ
        /// </summary>
        public string path;

        /// <summary>
        /// ブックマークのファイルがあるかどうか
        /// </summary>
        public bool blnBookmarksExist;
    }
}
