/*
 * Presents one PlayListContents as a selectable row. Its name, id, thumbnail, duration, size and
 * lost flag read through from the record, while width, height and frame rate come from the media
 * of its first play item. IsSelected and IsEnabled are its two observable fields. The list view
 * model reads IsSelected and sets IsEnabled to cap how many rows can be selected.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using System;
using System.Windows.Media;

namespace LorviZa.ViewModels.CMS.Playlist
{
    partial class PlaySyncAddPlaylistItemModel : ObservableObject
    {
        [ObservableProperty]
        private bool _isSelected = false;

        public ImageSource ImgSource => MediaFileHelper.GetPlaylistThumbnail(PlaylistContent);

        public string PlaylistName => PlaylistContent.ContentsName;

        public string ContentId => PlaylistContent.ContentsId;

        /// <summary>
        /// The record's Duration is taken as seconds, so 90 becomes 00:01:30.
        /// </summary>
        public TimeSpan Duration => TimeSpan.FromSeconds(PlaylistContent.Duration);
        public bool IsShowHAP => CmsHelper.PlayListContainHAPVideo(PlaylistContent.ContentsId);

        public int Width
        {
            get
            {
                // Width, Height and Fps each return 0 when the playlist has no items or when the
                // first item's media cannot be found. They repeat the media lookup on every read.
                if (PlaylistContent.PlayItemList.Count == 0)
                {
                    return 0;
                }
                var mediaContent = CmsDataManager.Default.GetIIATimelineMediaContent(PlaylistContent.PlayItemList[0].MediaId);
                if(mediaContent == null)
                {
                    return 0;
                }
                return mediaContent.MediaVideoInfo.videoFormat.Resolution.Width;
            }
        }

        public int Height
        {
            get
            {
                if (PlaylistContent.PlayItemList.Count == 0)
                {
                    return 0;
                }
                var mediaContent = CmsDataManager.Default.GetIIATimelineMediaContent(PlaylistContent.PlayItemList[0].MediaId);
                if (mediaContent == null)
                {
                    return 0;
                }
                return mediaContent.MediaVideoInfo.videoFormat.Resolution.Height;
            }
        }

        public int Fps
        {
            get
            {
                if (PlaylistContent.PlayItemList.Count == 0)
                {
                    return 0;
                }
                var mediaContent = CmsDataManager.Default.GetIIATimelineMediaContent(PlaylistContent.PlayItemList[0].MediaId);
                if (mediaContent == null)
                {
                    return 0;
                }
                // Integer division truncates the rate: a frame count of 30000 over a scale of 1001
                // gives 29.
                return mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame / mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale;
            }
        }

        /// <summary>
        /// Set only by the constructor, and dereferenced by every read-through property.
        /// </summary>
        public PlayListContents PlaylistContent { get; private set; }

        public bool IsLosed => PlaylistContent.IsLosed;
        public string FileSize => MediaFileHelper.GetReadableFileSize(PlaylistContent.FileSize);

        public string ParentContentId { get; set; }

        [ObservableProperty]
        private bool _isEnabled = true;

        public PlaySyncAddPlaylistItemModel(PlayListContents playListContent)
        {
            PlaylistContent = playListContent;
        }
    }
}
