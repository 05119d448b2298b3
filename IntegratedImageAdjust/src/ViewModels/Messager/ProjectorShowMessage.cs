namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// プロジェクタの表示・非表示の切り替えを伝えるメッセージ
    /// </summary>
    public class ProjectorShowMessage
    {
        /// <summary>
        /// プロジェクタの ID
        /// </summary>
        public string ProjectorId { get; set; }

        /// <summary>
        /// true:表示 false:非表示
        /// </summary>
        public bool IsShow { get; set; }
    }
}
