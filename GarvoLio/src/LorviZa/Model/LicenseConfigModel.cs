/*
 * Holds cks, a public two-element string array whose entries start null.
 */
namespace LorviZa.Model
{
    /// <summary>
    /// ライセンス管理処理に依存更新
    /// </summary>
    public class LicenseConfigModel
    {
        public string[] cks = new string[2];
    }
}
