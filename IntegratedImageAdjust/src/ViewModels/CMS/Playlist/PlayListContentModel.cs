/*
 * Wraps one PlayListContents record for display. Most properties read through from the wrapped
 * record or are looked up from it, so none of them store data and all of them need PlaylistContent
 * to be set first. Assigning PlaylistContent raises change notifications for the derived name,
 * lost flag and resolution. Calling Refresh raises the same notifications after the record has
 * changed in place.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Views.Pages.CMS.PlayList;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace LorviZa.ViewModels.CMS.Playlist
{
    public partial class PlayListContentModel : ObservableObject
    {
        [ObservableProperty]
        private ObservableCollection<PlayItemControl> _childrenContent = new ();

        public string PlayListResolution => PlaylistContent.ResoutionScale;

        public Aspect GetPlayListResolutionAspect => CommonGlobal.Playlist_Resolution[PlayListResolution];

        public bool IsLosed => playlistContent.IsLosed;

        public bool IsFitMedia = false;
        public string Name => PlaylistContent.ContentsName;

        public string ContentsId => PlaylistContent.ContentsId;

        /// <summary>
        /// The thumbnail is fetched from CmsDataManager on every read, keyed by the content id.
        /// </summary>
        public ImageSource ImgSource => CmsDataManager.Default.GetContentThumbnail(PlaylistContent.ContentsId);

        private PlayListContents playlistContent;
        public PlayListContents PlaylistContent
        {
            get => playlistContent;
            set
            {
                SetProperty(ref playlistContent, value);
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(IsLosed));
                OnPropertyChanged(nameof(PlayListResolution));
            }
        }

        public void Refresh()
        {
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(IsLosed));
            OnPropertyChanged(nameof(PlayListResolution));
        }
    }
}
