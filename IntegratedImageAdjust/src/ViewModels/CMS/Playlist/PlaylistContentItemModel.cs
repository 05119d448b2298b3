/*
 * Holds a playlist's name and duration as bindable text; each setter uses SetProperty, which
 * raises change notifications only when the value actually changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.CMS.Playlist
{
    public class PlaylistContentItemModel : ObservableObject
    {
        private string playlistName;
        
        public string PlaylistName
        {
            get => playlistName;
            set => SetProperty(ref playlistName, value);
        }

        /// <summary>
        /// Duration is stored as plain text and is never parsed or checked here.
        /// </summary>
        private string playlistDuration;

        public string PlaylistDuration
        {
            get => playlistDuration;
            set => SetProperty(ref playlistDuration, value);
        }
    }
}
