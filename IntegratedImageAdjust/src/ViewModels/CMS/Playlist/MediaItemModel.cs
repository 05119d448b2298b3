/*
 * Wraps one media item for playlist display. Each shown value comes from an attached timeline
 * media record when there is one, and otherwise from a plain MediaContent holder. Most properties
 * are computed on every read rather than stored, so the setters of the two sources raise change
 * notifications for the derived names so that bindings re-read them. Names derive from the file
 * name, while size, dimensions, frame rate, duration and codec text come from the timeline
 * record's content and video info.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Model;
using System.IO;
using System.Windows.Media;
using LorviZa.Utilities;
using IIAService.ServiceModel;

namespace LorviZa.ViewModels.CMS.Playlist
{
    public class MediaItemModel : ObservableObject
    {
        /// <summary>
        /// Fallback source, read whenever no timeline record is attached; DescImage always reads
        /// from it.
        /// </summary>
        private MediaContent _mediaContent;
        public MediaContent mediaContent
        {
            get { return _mediaContent; }
            set
            {
                SetProperty(ref _mediaContent, value);
                // DescImage has no backing field, so its binding is refreshed here by name.
                OnPropertyChanged("DescImage");
            }
        }

        IIATimelineMediaContent iIAMediaContent;
        /// <summary>
        /// Setting the timeline record changes the source of nearly every derived property, so each
        /// dependent name is notified after the field is stored.
        /// </summary>
        public IIATimelineMediaContent IIAMediaContent
        {
            get { return iIAMediaContent; }
            set
            {
                SetProperty(ref iIAMediaContent, value);
                OnPropertyChanged("MediaName");
                OnPropertyChanged("ContentPath");
                OnPropertyChanged("DescImage");
                OnPropertyChanged("StrFileSize");
                OnPropertyChanged("Width");
                OnPropertyChanged("Height");
                OnPropertyChanged("Fps");
                OnPropertyChanged("DurationTimeSpan");
                OnPropertyChanged("IsShowDuration");
                OnPropertyChanged("IsShowFps");
                OnPropertyChanged("FileExtension");
                OnPropertyChanged("FileTileName");
                OnPropertyChanged("FileName");
                OnPropertyChanged("DurationTS");
                OnPropertyChanged("CodecName");
                OnPropertyChanged("IsShowCodecName");
            }
        }

        /// <summary>
        /// Takes the file name from the record's content path when a record is attached, otherwise
        /// the stored content name; the other name properties all derive from this.
        /// </summary>
        public string FileName
        {
            get
            {
                if (iIAMediaContent != null)
                {
                    return Path.GetFileName(iIAMediaContent.MediaContentInfo.szContentPath);
                }
                return mediaContent.ContentName;
            }
        }

        string mediaName = string.Empty;
        public string MediaName
        {
            get
            {
                // The shortened name is computed on first read and kept in the field, so later
                // reads return the stored text until the setter replaces it.
                if (string.IsNullOrWhiteSpace(mediaName))
                {
                    var fileNameWithoutExt = Path.GetFileNameWithoutExtension(FileName);
                    var fileExt = Path.GetExtension(FileName);
                    // Base names over 15 characters are cut to 15 and joined to the extension with
                    // "..": "ABCDEFGHIJKLMNOPQRS.mp4" becomes "ABCDEFGHIJKLMNO...mp4".
                    if (fileNameWithoutExt.Length > 15)
                    {
                        fileNameWithoutExt = fileNameWithoutExt.Substring(0, 15);
                        mediaName = fileNameWithoutExt + ".." + fileExt;
                    }
                    else
                    {
                        mediaName = FileName;
                    }
                }
                return mediaName;
            }
            set
            {
                SetProperty(ref mediaName, value);
            }
        }

        string fileExtension = string.Empty;
        public string FileExtension
        {
            get
            {
                string ext = string.Empty;
                // When FileName is empty the last extension stored in the field is returned,
                // initially an empty string.
                if (!string.IsNullOrEmpty(FileName))
                {
                    fileExtension = Path.GetExtension(FileName);
                }
                return fileExtension;
            }
        }

        string fileTileName = string.Empty;
        public string FileTileName
        {
            get
            {
                string _ = string.Empty;
                // Same pattern as FileExtension: the field keeps the last non-empty result.
                if (!string.IsNullOrEmpty(FileName))
                {
                    fileTileName = Path.GetFileNameWithoutExtension(FileName);
                }
                return fileTileName;
            }
        }

        string mediaTileName = string.Empty;
        public string MediaTileName
        {
            get
            {
                // Unlike MediaName, the rebuilt name is returned without being stored, so it is
                // recomputed on each read while the field is blank.
                if (string.IsNullOrWhiteSpace(mediaTileName))
                {
                    var fileNameWithoutExt = Path.GetFileNameWithoutExtension(FileName);
                    var fileExt = Path.GetExtension(FileName);
                    return fileNameWithoutExt + fileExt;
                }
                return mediaTileName;
            }
            set
            {
                SetProperty(ref mediaTileName, value);
            }
        }

        public string ContentPath
        {
            get
            {
                if (iIAMediaContent != null)
                {
                    return iIAMediaContent.MediaContentInfo.szContentPath;
                }
                return mediaContent.ContentPath;
            }
        }

        public ImageSource DescImage
        {
            get { return mediaContent.Thnumbnail; }
        }

        public string StrFileSize
        {
            get
            {
                // Formats the byte count from FileSize into readable text, so it follows the same
                // source choice as FileSize.
                return MediaFileHelper.GetReadableFileSize(FileSize);
            }
        }

        public long FileSize
        {
            get
            {
                if (iIAMediaContent != null)
                {
                    // For timeline items the size is looked up from the file at the content path
                    // on every read, not cached.
                    return MediaFileHelper.GetMediaFileSize(iIAMediaContent.MediaContentInfo.szContentPath);
                }
                return mediaContent.FileSize;
            }
        }

        public int Width
        {
            get
            {
                if (iIAMediaContent != null)
                {
                    return iIAMediaContent.MediaVideoInfo.videoFormat.Resolution.Width;
                }
                return mediaContent.Width;
            }
        }

        public int Height
        {
            get
            {
                if (iIAMediaContent != null)
                {
                    return iIAMediaContent.MediaVideoInfo.videoFormat.Resolution.Height;
                }
                return mediaContent.Height;
            }
        }

        public int Fps
        {
            get
            {
                if (iIAMediaContent != null)
                {
                    // Integer division of frame count by scale, so fractional rates are truncated:
                    // 30000 / 1001 gives 29.
                    return iIAMediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame / this.iIAMediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale;
                }
                return mediaContent.Fps;
            }
        }

        public TimeSpan DurationTimeSpan
        {
            get
            {
                if (iIAMediaContent != null)
                {
                    // Only video records carry a real duration; any other attached content type
                    // reports a fixed 10 seconds.
                    if (ContentType == ContentsTypes.Video)
                    {
                        // The divisor is cast to double, so fractional seconds are kept: 90090 /
                        // 30000 gives 3.003 seconds.
                        return TimeSpan.FromSeconds(iIAMediaContent.MediaContentInfo.Duration.llDuration / (double)this.iIAMediaContent.MediaContentInfo.Duration.llTimeScale);
                    }
                    else
                    {
                        return TimeSpan.FromSeconds(10);
                    }

                }
                return mediaContent.Duration;
            }
        }

        public TimeSpan DurationTS
        {
            get
            {
                if (iIAMediaContent != null)
                {
                    if (ContentType == ContentsTypes.Video)
                    {
                        // The cast to double applies after the division, so with integer duration
                        // fields the fraction is dropped: 90090 / 30000 gives 3 seconds.
                        return TimeSpan.FromSeconds((double)(this.iIAMediaContent.MediaContentInfo.Duration.llDuration / this.iIAMediaContent.MediaContentInfo.Duration.llTimeScale));
                    }
                    else
                    {
                        return TimeSpan.FromSeconds(10);
                    }

                }
                return mediaContent.Duration;
            }
        }

        public bool IsShowCodecName
        {
            get
            {
                // Visibility follows whether the helper produced any codec text, including the
                // text it returns for the default codec.
                if (string.IsNullOrEmpty(CodecName))
                {
                    return false;
                }
                return true;
            }
        }

        public string CodecName
        {
            get
            {
                // Without a timeline record the default codec type is passed to the helper instead
                // of reading mediaContent.CodecType.
                CodecTypes objVideoType = CodecTypes.CODEC_DEFAULT;
                if (iIAMediaContent != null)
                {
                    // The record's numeric codec value is cast directly to the enum, so the helper
                    // receives whatever value the record holds.
                    objVideoType = (CodecTypes)iIAMediaContent.MediaVideoInfo.dwCodecType;
                }
                return CmsHelper.ConvertCodecName(objVideoType);
            }
        }

        public string ContentId
        {
            get
            {
                return contentId;
            }

            set
            {
                this.contentId = value;
            }
        }

        private string contentId = string.Empty;

        public ContentsTypes ContentType
        {
            get
            {
                if (iIAMediaContent != null)
                {
                    // Timeline content types are mapped to ContentsTypes by the helper; this
                    // result decides the duration branch and the duration and fps visibility
                    // flags.
                    return MediaFileHelper.ConvertToContentsTypes(this.iIAMediaContent.MediaContentInfo.ContentType);
                }
                return this.mediaContent.ContentType;
            }
        }

        private bool isLosed;
        public bool IsLosed
        {
            get { return isLosed; }
            set { SetProperty(ref isLosed, value); }
        }

        /// <summary>
        /// Always the inverse of IsLosed.
        /// </summary>
        public bool IsHideMenu
        {
            get { return !this.isLosed; }
        }

        /// <summary>
        /// Duration and fps are shown only for video content.
        /// </summary>
        public bool IsShowDuration
        {
            get
            {
                return ContentType == ContentsTypes.Video;
            }
        }

        public bool IsShowFps
        {
            get
            {
                return ContentType == ContentsTypes.Video;
            }
        }

        public MediaItemModel(MediaContent mediaC, IIATimelineMediaContent media)
        {
            // The record is stored in the field without raising notifications, then mediaContent
            // is assigned through its property, which raises change events for mediaContent and
            // DescImage.
            iIAMediaContent = media;
            mediaContent = mediaC;
        }

        public MediaItemModel()
        {

        }
    }

    /// <summary>
    /// Plain data holder supplying every value when no timeline record is attached.
    /// </summary>
    public class MediaContent
    {
        public string ContentId { get; set; }
        public ContentsTypes ContentType { get; set; }
        public string ContentPath { get; set; }
        public string ContentName { get; set; }
        public int Fps { get; set; }
        public TimeSpan Duration { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Read by MediaItemModel.DescImage as the item's preview image.
        /// </summary>
        public ImageSource Thnumbnail { get; set; }
        public long FileSize { get; set; }
        /// <summary>
        /// Not read by MediaItemModel, whose codec text comes only from the timeline record.
        /// </summary>
        public int CodecType { get; set; }
    }
}
