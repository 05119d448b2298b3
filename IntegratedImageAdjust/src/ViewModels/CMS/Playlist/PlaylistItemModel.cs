/*
 * Wraps one PlayListContents as a list entry. Name, thumbnail, duration, HAP flag, id and the
 * IsLosed flag are computed from PlaylistContent on every read, so bindings see changes only when
 * the PlaylistContent setter or UpdateContent raises their notifications. A delete command
 * confirms and then broadcasts the entry. A messenger handler registered on activation sets
 * IsPlayOnFmp to the inverse of the owning group's play-on flag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System.Windows.Media;
using System;

namespace LorviZa.ViewModels.CMS.Playlist
{
    public partial class PlaylistItemModel : ObservableRecipient
    {
        /// <summary>
        ///  Playlist條件旗標 > 顯示進度，ture -> 顯示進度，false -> 不顯示進度
        /// </summary>
        [ObservableProperty]
        bool _isIndeterminate = false;

        /// <summary>
        /// Every derived property reads this field, and it has no default, so PlaylistContent must
        /// be assigned before those getters run.
        /// </summary>
        PlayListContents _playlistContent;

        /// <summary>
        /// Starts true and becomes the inverse of the group's play-on flag when a matching
        /// GetGroupPlayOnFmpStatus message arrives.
        /// </summary>
        [ObservableProperty]
        bool _isPlayOnFmp = true;
        public PlaylistItemModel()
        {
            // Setting IsActive runs OnActivated, which registers the group-status handler.
            IsActive = true;
        }

        /// <summary>
        /// Playlist 縮圖
        /// </summary>
        public ImageSource? ImgSource => MediaFileHelper.GetPlaylistThumbnail(PlaylistContent);

        /// <summary>
        /// Playlist 名稱
        /// </summary>
        public string? Name => PlaylistContent.ContentsName;

        /// <summary>
        /// Playlist 長度
        /// </summary>
        public TimeSpan Duration => TimeSpan.FromSeconds(PlaylistContent.Duration);

        /// <summary>
        /// Video 是否為 HAP，若是顯示右上角紅色"HAP"字體
        /// </summary>
        public bool IsShowHAP => CmsHelper.PlayListContainHAPVideo((PlaylistContent.ContentsId));

        /// <summary>
        /// Playlist Content Id
        /// </summary>
        public string? ContentId => PlaylistContent.ContentsId;

        public bool IsLosed => PlaylistContent.IsLosed;

        /// <summary>
        /// Playlist所屬GROUP Display Name
        /// </summary>
        public string? ParentName { get; set; }

        /// <summary>
        /// Playlist所屬GROUP ID
        /// </summary>
        public string? ParentId { get; set; }

        public PlayListContents PlaylistContent
        {
            get => _playlistContent;
            set
            {
                // Replacing the contents re-raises the five derived properties so bindings read
                // them from the new object.
                SetProperty(ref _playlistContent, value);
                OnPropertyChanged("ImgSource");
                OnPropertyChanged("Name");
                OnPropertyChanged("Duration");
                OnPropertyChanged("IsShowHAP");
                OnPropertyChanged("IsLosed");
            }
        }
        /// <summary>
        /// Raises the same five notifications without assigning a new PlayListContents, so bindings
        /// re-read the derived values from the current object.
        /// </summary>
        public void UpdateContent()
        {
            OnPropertyChanged("ImgSource");
            OnPropertyChanged("Name");
            OnPropertyChanged("Duration");
            OnPropertyChanged("IsShowHAP");
            OnPropertyChanged("IsLosed");
        }

        [RelayCommand]
        private void DeletePlaylist(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var meg = new MessageBoxWindow(null,
                LanguageUtils.GetLanguageText("WM_CMS_DP_Title"),
                LanguageUtils.GetLanguageText("WM_CMS_DP_Content"),
                LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"))
            {
                MessageIcon = MessageBoxWindow.IconType.Warning,
            };

            // Only on OK is the entry broadcast in a TransferValueMessage; this class takes no
            // further action.
            if (true == meg.ShowDialog())
            {
                PlaylistItemModel? fmp = obj as PlaylistItemModel;
                WeakReferenceMessenger.Default.Send(new TransferValueMessage<PlaylistItemModel>(fmp));
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            //取得GROUP 等等播控狀態
            WeakReferenceMessenger.Default.Register<PlaySyncDataMessage, string>(this,
            MessageToken.GetGroupPlayOnFmpStatus, (o, m) =>
            {
                // The handler filters by ParentId, so each entry reacts only to its own group's
                // status; OnDeactivated unregisters it by the same type and token.
                GetGroupPlayOnFmpStatus(m);
            });
        }
        private void GetGroupPlayOnFmpStatus(PlaySyncDataMessage m)
        {
            if (m != null)
            {
                if (m.GroupId == ParentId)
                {
                    // Example: a message with IsPlayOnFmp true for this group sets IsPlayOnFmp
                    // false here.
                    IsPlayOnFmp = !m.IsPlayOnFmp;
                }
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<PlaySyncDataMessage, string>(this,
                    MessageToken.GetGroupPlayOnFmpStatus);
        }
    }
}
