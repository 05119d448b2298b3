using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.CMS.Playlist
{
    /// <summary>
    /// 編輯播放列表 - 重新命名媒體名稱
    /// </summary>
    public partial class EditPlaylistRenameMediaViewModel : ObservableObject
    {
        /// <summary>
        /// 媒體項目
        /// </summary>
        public MediaItemModel MediaItem { set; get; }

        /// <summary>
        /// 最初名稱
        /// </summary>
        [ObservableProperty]
        private string _initialName = string.Empty;

        /// <summary>
        /// 備份名稱
        /// </summary>
        [ObservableProperty]
        private string _backName = string.Empty;

        /// <summary>
        /// 媒體項目 ID
        /// </summary>
        [ObservableProperty]
        private string _id = string.Empty;

        /// <summary>
        /// 檔案副檔名
        /// </summary>
        [ObservableProperty]
        private string _fileExtension = string.Empty;
    }
}
