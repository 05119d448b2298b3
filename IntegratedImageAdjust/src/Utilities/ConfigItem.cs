namespace LorviZa.Utilities
{
    /// <summary>
    /// コンフィグを管理
    /// </summary>
    public class ConfigItem
    {
        /// <summary>
        /// コンフィグオブジェクト
        /// </summary>
        public object ConfigObject { get; set; } = null!;

        /// <summary>
        /// json保存パス
        /// </summary>
        public string JsonFileName { get; set; } = string.Empty;
    }
}
