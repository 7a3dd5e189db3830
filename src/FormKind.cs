/*
 * Chooses the check screen frmSelectProfile opens, which falls back to frmFireFox.
 */
namespace FavoriteLinkChecker
{
    /// <summary>
    /// プロファイル選択画面から開く画面の種類です。
    /// </summary>
    public enum FormKind
    {
        GoogleChrome,
        MicrosoftEdge,
        Vivaldi,
        FireFox
    }
}
