using LorviZa.Model;

namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// プレイリストの解像度の比率が変わったことをプレビューに伝えるメッセージ
    /// </summary>
    public class PlayListUpdateAspectReadyMedia
    {
        /// <summary>
        /// 選択項目の切り替えによる変更か
        /// </summary>
        public bool IsSelectItem { get; set; }

        /// <summary>
        /// 解像度の比率
        /// </summary>
        public Aspect Aspect { get; set; }
    }
}
