/*
 * Static helpers for importing media into the playlist and CMS data. They classify files by
 * extension, build WPF thumbnails, check an imported file against codec, profile, resolution,
 * frame-rate and audio limits, and convert between enum families, sizes and durations.
 * GenerateMediaItemModel is the central path. For a file on disk, it gets a media content from the
 * timeline service, registers image or video contents with the CMS data manager, and caches a
 * thumbnail. For a missing file, it rebuilds the same records from a MediaFileOverview and flags
 * the item as lost. The static constructor fills the shared target formats once, before any member
 * is used.
 */
using System;
using IIAController;
using IIAController.Controller;
using GarvoLio;
using IIAService;
using IIAService.Service;
using IIAService.ServiceModel;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.SingletonModel;
using LorviZa.ViewModels.CMS.Playlist;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;
using ImageConverter = System.Drawing.ImageConverter;
using ImageSource = System.Windows.Media.ImageSource;
using PixelFormats = System.Windows.Media.PixelFormats;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;

namespace LorviZa.Utilities;

/// <summary>
/// All members are static. The public static fields are mutable and shared, so a change made by one
/// caller is seen by every later caller, including GetFps.
/// </summary>
internal class MediaFileHelper
{
    
    /// <summary>
    /// Limit in characters for file name plus extension in GetMediaError; a 78-character name with
    /// ".mp4" counts 82 and is rejected.
    /// </summary>
    public static int MediaFileNameMaxLength = 80;
    /// <summary>
    /// Compared directly against MediaContentInfo.Duration.llDuration in GetMediaError, so it must
    /// use the same unit the media service reports for that field.
    /// </summary>
    public static long MediaFileMinDuration = 10000000;
    /// <summary>
    /// Main output format, filled by the static constructor; GetFps reads its frame rate.
    /// </summary>
    public static Service.VideoFormat TagetVideoFormat;
    /// <summary>
    /// Starts with the same values as TagetVideoFormat but is assigned its own new object, so a
    /// change to one does not reach the other.
    /// </summary>
    public static Service.VideoFormat TagetOnlineVideoFormat;
    public static Service.VideoFormat PreviewVideoFormat;
    public static Service.AudioFormat TagetAudioFormat;
    /// <summary>
    /// Shared list that starts empty; this class only creates it.
    /// </summary>
    public static List<MediaItemModel> MediaItemModels = new();

    /// <summary>
    /// Codec type meaning no codec was detected. GetMediaError accepts a video whose audio codec is
    /// this only when sampling rate, channel count and bits per sample are all zero.
    /// </summary>
    private const uint AvCodec_Unknown = 0x0; //unknown
    ///<summary>video h264</summary>
    private const uint VideoCodec_H264 = 0x48323634; //H264
    ///<summary>video hevc(h265)</summary>
    private const uint VideoCodec_HEVC = 0x48455643; //HEVC
    ///<summary>video hap hap_a hap_fast hap_lossless</summary>
    private const uint VideoCodec_HAP = 0x48415020; //HAP

    ///<summary>audio aac</summary>
    private const uint AudioCodec_AAC = 0x41414320; //AAC

    /// <summary>
    /// Tags compared against MediaVideoInfo.dwCodecTag when the codec type is HAP. GetMediaError
    /// accepts only HAP1 and HAPY, and refuses HAPY at 60 fps.
    /// </summary>
    private const uint CodecTag_HAP1 = 0x31706148;  //HAP
    private const uint CodecTag_HAP5 = 0x35706148;  //HAP
    private const uint CodecTag_HAPY = 0x59706148;  //HAP
    private const uint CodecTag_HAPM = 0x4D706148;  //HAP
    private const uint CodecTag_HAPA = 0x41706148;  //HAP
    private const uint CodecTag_HAP7 = 0x37706148;  //HAP
    private const uint CodecTag_HAPH = 0x48706148;  //HAP

    /// <summary>
    /// Flag bits OR-ed onto a base H.264 profile number. For example, constrained baseline is 66 |
    /// 512 = 578, and high 10 intra is 110 | 2048 = 2158.
    /// </summary>
    private const int FF_PROFILE_H264_CONSTRAINED = (1 << 9);
    private const int FF_PROFILE_H264_INTRA = (1 << 11);

    /// <summary>
    /// Matched against MediaVideoInfo.ffCodecProfileID. Only baseline (66), constrained baseline
    /// (578), main (77) and high (100) pass the H.264 check.
    /// </summary>
    private const int FF_PROFILE_H264_BASELINE = 66;
    private const int FF_PROFILE_H264_CONSTRAINED_BASELINE = (66 | FF_PROFILE_H264_CONSTRAINED);
    private const int FF_PROFILE_H264_MAIN = 77;
    private const int FF_PROFILE_H264_EXTENDED = 88;
    private const int FF_PROFILE_H264_HIGH = 100;
    private const int FF_PROFILE_H264_HIGH_10 = 110;
    private const int FF_PROFILE_H264_HIGH_10_INTRA = (110 | FF_PROFILE_H264_INTRA);
    private const int FF_PROFILE_H264_MULTIVIEW_HIGH = 118;
    private const int FF_PROFILE_H264_HIGH_422 = 122;
    private const int FF_PROFILE_H264_HIGH_422_INTRA = (122 | FF_PROFILE_H264_INTRA);
    private const int FF_PROFILE_H264_STEREO_HIGH = 128;
    private const int FF_PROFILE_H264_HIGH_444 = 144;
    private const int FF_PROFILE_H264_HIGH_444_PREDICTIVE = 244;
    private const int FF_PROFILE_H264_HIGH_444_INTRA = (244 | FF_PROFILE_H264_INTRA);
    private const int FF_PROFILE_H264_CAVLC_444 = 44;

    /// <summary>
    /// Only HEVC_MAIN passes the HEVC profile check in GetMediaError.
    /// </summary>
    private const int FF_PROFILE_HEVC_MAIN = 1;
    private const int FF_PROFILE_HEVC_MAIN_10 = 2;
    private const int FF_PROFILE_HEVC_MAIN_STILL_PICTURE = 3;
    private const int FF_PROFILE_HEVC_REXT = 4;

    /// <summary>
    /// GetMediaError rejects AAC MAIN, HE, HE_V2, MPEG-2 HE and MPEG-2 LOW, and lets any other
    /// profile value through, LOW included.
    /// </summary>
    private const int FF_PROFILE_AAC_MAIN = 0;
    private const int FF_PROFILE_AAC_LOW = 1;
    private const int FF_PROFILE_AAC_SSR = 2;
    private const int FF_PROFILE_AAC_LTP = 3;
    private const int FF_PROFILE_AAC_HE = 4;
    private const int FF_PROFILE_AAC_HE_V2 = 28;
    private const int FF_PROFILE_AAC_LD = 22;
    private const int FF_PROFILE_AAC_ELD = 38;

    /// <summary>
    /// The MPEG-2 values are the MPEG-4 value plus 128: 0 + 128 = 128 and 3 + 128 = 131.
    /// </summary>
    private const int FF_PROFILE_MPEG2_AAC_LOW = (0 + 128);
    private const int FF_PROFILE_MPEG2_AAC_HE = (3 + 128);

    private const int FF_PROFILE_UNKNOWN = -99;
    private const int FF_PROFILE_RESERVED = -100;
    
     /// <summary>
     /// Runs once, before the first use of any static member. Both targets are 1920x1080
     /// progressive and 16:9, the preview is 960x540 with the same rate and aspect, and audio is
     /// 48000 Hz, 2 channels, 16 bits.
     /// </summary>
     static MediaFileHelper() {
        TagetVideoFormat = new Service.VideoFormat();
        TagetVideoFormat.FrameStruct = Service.VideoFrameStruct.FrmSt_Progressive;
        TagetVideoFormat.Resolution.Width = 1920;
        TagetVideoFormat.Resolution.Height = 1080;
        // Frame rate is stored as a Frame/Scale pair, so 30000 over 1000 is 30 frames per second.
        TagetVideoFormat.FrameRate.Frame = 30000;
        TagetVideoFormat.FrameRate.Scale = 1000;
        TagetVideoFormat.AspectRatio.X = 16;
        TagetVideoFormat.AspectRatio.Y = 9;
         
        TagetOnlineVideoFormat = new Service.VideoFormat();
        TagetOnlineVideoFormat.FrameStruct = Service.VideoFrameStruct.FrmSt_Progressive;
        TagetOnlineVideoFormat.Resolution.Width = 1920;
        TagetOnlineVideoFormat.Resolution.Height = 1080;
        TagetOnlineVideoFormat.FrameRate.Frame = 30000;
        TagetOnlineVideoFormat.FrameRate.Scale = 1000;
        TagetOnlineVideoFormat.AspectRatio.X = 16;
        TagetOnlineVideoFormat.AspectRatio.Y = 9;
        //预览视频帧格式
        PreviewVideoFormat = new Service.VideoFormat();
        PreviewVideoFormat.FrameStruct = Service.VideoFrameStruct.FrmSt_Progressive;
        PreviewVideoFormat.Resolution.Width = 960;
        PreviewVideoFormat.Resolution.Height = 540;
        PreviewVideoFormat.FrameRate.Frame = 30000;
        PreviewVideoFormat.FrameRate.Scale = 1000;
        PreviewVideoFormat.AspectRatio.X = 16;
        PreviewVideoFormat.AspectRatio.Y = 9;
        //目标音频格式
        TagetAudioFormat = new Service.AudioFormat();
        TagetAudioFormat.dwSamplingRate = 48000;
        TagetAudioFormat.dwChannelCount = 2;
        TagetAudioFormat.dwBitsPerSample = 16;
    }
    /// <summary>
    /// 获取现在选择的帧率
    /// </summary>
    public static double GetFps()
    {
        // Reads the shared target format, so it reflects any change made to TagetVideoFormat. With
        // the defaults, 30000 / 1000 gives 30.
        var max = TagetVideoFormat.FrameRate.Frame;
        var min = TagetVideoFormat.FrameRate.Scale;
        return max / min;
    }

   

    /// <summary>
    /// 获取媒体文件概要
    /// </summary>
    /// <param name="path"></param> 
    public static MediaFileOverview GetMediaFileOverview(string path)
    {
        // Fps starts at 30 for every file. Only images get their size filled; videos get just
        // their content type; any other extension returns the overview with its defaults.
        var overview = new MediaFileOverview {Fps = 30};
        // Lower-casing lets ".JPG" and ".jpg" take the same branch; Path.GetExtension includes the
        // leading dot.
        var extension = Path.GetExtension(path).ToLower();

        if (extension == ".png"
            || extension == ".jpeg"
            || extension == ".bmp"
            || extension == ".jpg"
           )
        {
            // Only the source width and height from GetThumbnail are kept; the 108x32 box affects
            // only the thumbnail bitmap, which is discarded here.
            var r = GetThumbnail(path, 108, 32);
            // Text form such as "1920x1080".
            overview.Resolution = $"{r.width}x{r.height}";
            overview.Width = r.width;
            overview.Height = r.height;
            overview.ContentType = ContentsTypes.Image;
        }
        else if (extension == ".mp4"
                 || extension == ".avi"
                 || extension == ".mov"
                 )
        {
            overview.ContentType = Model.ContentsTypes.Video;
        }

        return overview;
    }

    /// <summary>
    /// 生成媒体信息
    /// </summary>
    /// <param name="fileOverview">媒体概要</param>
    /// <param name="path">媒体文件路径</param>
    /// <param name="contentName"></param>
    /// <param name="id"></param>
    public static MediaItemModel GenerateMediaItemModel(MediaFileOverview fileOverview, string path, string id = "", string contentName ="")
    {
        // Has two paths. When the file exists, the media service describes it; otherwise every
        // field comes from fileOverview and the item is marked lost. On both paths, a non-blank id
        // replaces the generated contents id in the CMS store.
        MediaItemModel item = new();
        
        if (File.Exists(path))
        {
            // The service content is stored on the item and, below, in the CMS data manager under
            // the final ContentId.
            var mediaContent = TimelineService.Instance.CreateMediaContent(path);
            MediaContent content = new MediaContent();
            // First thumbnail, taken straight from the file. For .mp4, .avi and .mov, GetThumbnail
            // returns a null bitmap, and the video branch sets it again later.
            content.Thnumbnail = GetThumbnail(path, 108, 64).bmp;
            item.IIAMediaContent = mediaContent;
            item.mediaContent = content;
            item.IsLosed = false;
            item.ContentId = id;
            // The branch is chosen from item.ContentType on the freshly created item;
            // fileOverview's content type is read only on the missing-file path.
            if (item.ContentType == ContentsTypes.Image)
            {
                ImageContents ic = new ImageContents { ContentsType = item.ContentType };
                var imageContents = (ImageContents)CmsFactory.Defalut.CreateContent(ic);
                // A non-empty contentName sets both the CMS contents name and the item's
                // MediaName; otherwise the item's current MediaName is copied over.
                if (contentName != "")
                {
                    imageContents.ContentsName = item.MediaName = contentName;
                }
                else
                {
                    imageContents.ContentsName = item.MediaName;
                }
                imageContents.ContentsPath = item.ContentPath;
                imageContents.ImageInfo.ResolutionInfo.Width = item.Width;
                imageContents.ImageInfo.ResolutionInfo.Height = item.Height;
                // With a caller id, the generated ContentsId is passed to DeleteContents, and the
                // same object is re-added under the caller's id. Thumbnails and media registered
                // later under ContentId then use that id.
                if (!string.IsNullOrWhiteSpace(id))
                {
                    CmsDataManager.Default.DeleteContents(imageContents.ContentsId);
                    imageContents.ContentsId = id;
                    CmsDataManager.Default.AddContentsByContentsId(id, imageContents);
                }
                item.ContentId = imageContents.ContentsId;
            }
            else if (item.ContentType == ContentsTypes.Video)
            {
                VideoContents vc = new VideoContents { ContentsType = item.ContentType };
                var videoContents = (VideoContents)CmsFactory.Defalut.CreateContent(vc);
                if (contentName != "")
                {
                    videoContents.ContentsName = item.MediaName = contentName;
                }
                else
                {
                    videoContents.ContentsName = item.MediaName;
                }
                videoContents.ContentsPath = item.ContentPath;
                // The cast truncates to whole seconds, so 12.9 s becomes 12.
                videoContents.Duration = (long)item.DurationTimeSpan.TotalSeconds;
                // Both stream lists are cleared first, so the contents ends with exactly one video
                // stream and one audio stream, taken from the service's description.
                videoContents.VideoStreamList.Clear();
                videoContents.VideoStreamList.Add(new VideoStreamInformation()
                {
                    ResolutionInfo = new Resolution()
                    {
                        Width = item.Width,
                        Height = item.Height
                    },
                    FrameRateInfo = new FrameRate()
                    {
                        Frame = mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame,
                        Scale = mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale
                    },
                    AspectInfo = new Aspect()
                    {
                        X = mediaContent.MediaVideoInfo.videoFormat.AspectRatio.X,
                        Y = mediaContent.MediaVideoInfo.videoFormat.AspectRatio.Y
                    },
                    CodecType  = (CodecTypes)mediaContent.MediaVideoInfo.dwCodecType ,
                    FrameStructureType = ConvertToFrameStructureTypes(mediaContent.MediaVideoInfo.videoFormat.FrameStruct)
                });
                videoContents.AudioStreamList.Clear();
                // Bitrate is filled from bits per sample, so a 16-bit track stores 16 here.
                videoContents.AudioStreamList.Add(new AudioStreamInformation()
                {
                    Bitrate = (int)mediaContent.MediaAudioInfo.audioFormat.dwBitsPerSample,
                    Channel = (int)mediaContent.MediaAudioInfo.audioFormat.dwChannelCount,
                    CodecType = (CodecTypes)mediaContent.MediaAudioInfo.dwCodecType,
                    SamplingFrequency = (int)mediaContent.MediaAudioInfo.audioFormat.dwSamplingRate,
                });
                if (!string.IsNullOrWhiteSpace(id))
                {
                    CmsDataManager.Default.DeleteContents(videoContents.ContentsId);
                    videoContents.ContentsId = id;
                    CmsDataManager.Default.AddContentsByContentsId(id, videoContents);
                }
                item.ContentId = videoContents.ContentsId;
                // Size asked for when generating a new video thumbnail on disk; 192 by 108 keeps
                // 16:9.
                VideoResolution tagetSize;
                tagetSize.Width = 192;
                tagetSize.Height = 108;
                // Video thumbnails are cached as <ContentId>.png in the project thumbnail folder,
                // the same name DeleteThumbnailFromDisk removes. The id must therefore be final
                // before this path is built.
                string imagePath = Path.Combine(ProjectManager.GetInstance().GetThumbnailPath(),
                    item.ContentId + ".png");
                if (File.Exists(imagePath))
                {
                    content.Thnumbnail = GetThumbnail(imagePath, 108, 64).bmp;
                }
                else
                {
                    var keepRatio = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
                    // The service writes the image to imagePath and reports success as a bool. On
                    // success the file is reloaded as a 108x64 thumbnail; on failure a black
                    // 108x64 image is used.
                    var result = TimelineService.Instance.CreateMediaContentThumbnail(mediaContent.CIntPtr, 5000, ref tagetSize, imagePath, keepRatio);
                    if (result)
                    {
                        content.Thnumbnail = GetThumbnail(imagePath, 108, 64).bmp;
                    }
                    else
                    {
                        content.Thnumbnail = CreateBlackImg(108, 64);
                    }
                }
            }
            // Runs after any id replacement above, so the media content is found under the same id
            // as the contents.
            CmsDataManager.Default.AddIIATimelineMediaContent(item.ContentId,mediaContent);
          
            // Stores item.DescImage under ContentId; GetPlaylistThumbnail reads thumbnails back
            // through GetContentThumbnail.
            CmsDataManager.Default.AddContentThumbnail(item.ContentId,item.DescImage);
        }
        else
        {

            // The source file is not on disk, so nothing here reads it; sizes, duration and file
            // size all come from fileOverview.
            if (fileOverview.ContentType == ContentsTypes.Image)
            {
                ImageContents ic = new ImageContents() { ContentsType = ContentsTypes.Image };
                var content = (ImageContents)CmsFactory.Defalut.CreateContent(ic);
                if (contentName != "")
                {
                    content.ContentsName = item.MediaName = contentName;
                }
                else
                {
                    content.ContentsName = item.MediaName;
                }
                content.ContentsPath = path;
                content.ImageInfo.ResolutionInfo.Width = fileOverview.Width;
                content.ImageInfo.ResolutionInfo.Height = fileOverview.Height;
                content.FileSize = fileOverview.FileSize;
                if (!string.IsNullOrWhiteSpace(id))
                {
                    CmsDataManager.Default.DeleteContents(content.ContentsId);
                    content.ContentsId = id;
                    CmsDataManager.Default.AddContentsByContentsId(id, content);
                }
                item.ContentId = content.ContentsId;
            }
            else if (fileOverview.ContentType == ContentsTypes.Video)
            {
                VideoContents vc = new VideoContents() { ContentsType = ContentsTypes.Video };
                var content = (VideoContents)CmsFactory.Defalut.CreateContent(vc);
                if (contentName != "")
                {
                    content.ContentsName = item.MediaName = contentName;
                }
                else
                {
                    content.ContentsName = item.MediaName;
                }
                content.ContentsPath = path;
                content.Duration = fileOverview.Duration;
                content.FileSize = fileOverview.FileSize;
                // Frame rate is set to Frame 30000, Scale 10000 whatever the overview says. The
                // aspect pair is the raw width and height, for example X 1920 and Y 1080.
                VideoStreamInformation stream = new VideoStreamInformation()
                {
                    ResolutionInfo = new Resolution()
                    {
                        Width = fileOverview.Width,
                        Height = fileOverview.Height
                    },
                    FrameRateInfo = new FrameRate()
                    {
                        Frame = 30000,
                        Scale = 10000
                    },
                    AspectInfo = new Aspect()
                    {
                        X = fileOverview.Width,
                        Y = fileOverview.Height
                    }
                };
                content.VideoStreamList.Clear();
                content.VideoStreamList.Add(stream);
                if (!string.IsNullOrWhiteSpace(id))
                {
                    CmsDataManager.Default.DeleteContents(content.ContentsId);
                    content.ContentsId = id;
                    CmsDataManager.Default.AddContentsByContentsId(id, content);
                }

                item.ContentId = content.ContentsId;
            }

            // Media content built only from the overview. Duration converts the overview's
            // seconds, so 90 becomes 00:01:30.
            MediaContent mc = new MediaContent()
            {
                ContentPath = path,
                ContentName = Path.GetFileName(path),
                Fps = fileOverview.Fps,
                Width = fileOverview.Width,
                Height = fileOverview.Height,
                ContentId = item.ContentId,
                FileSize = fileOverview.FileSize,
                Duration = TimeSpan.FromSeconds(fileOverview.Duration),
            };
            item.mediaContent = mc;
            // IsLosed true marks a missing source; the existing-file path sets it false.
            item.IsLosed = true;
            // From here ContentId is the caller's id when one was given, and the cached thumbnail
            // below is looked up under that id.
            item.ContentId = string.IsNullOrWhiteSpace(id) ? item.ContentId : id;
            string imagePath = Path.Combine(ProjectManager.GetInstance().GetThumbnailPath(),
                item.ContentId + ".png");
            // A thumbnail cached under this id by an earlier run is reused; otherwise a black
            // 108x64 image is used.
            if (File.Exists(imagePath))
            {
                mc.Thnumbnail = GetThumbnail(imagePath, 108, 64).bmp;
            }
            else
            {
                mc.Thnumbnail = CreateBlackImg(108, 64);
            }
        }
        return item;
    }

    /// <summary>
    /// 获取缩略图
    /// </summary>
    /// <param name="imageFilePath"></param>
    /// <param name="thumbWidth"></param>
    /// <param name="thumbHeight"></param>
    public static (int width, int height, BitmapImage bmp) GetThumbnail(string imageFilePath, int thumbWidth, int thumbHeight)
    {
        // Video extensions return (0, 0, null) at once. Any other path is opened as a
        // System.Drawing bitmap, and that constructor throws if the file cannot be loaded.
        string extension = Path.GetExtension(imageFilePath);
        (int width, int height, BitmapImage bmp) r = new(0, 0, null);
        extension = extension.ToLower();
        if (extension == ".mp4" || extension == ".avi" || extension == ".mov")
        {
            return r;
        }
        
        // The using block disposes the decoded source once the thumbnail has been drawn.
        using (System.Drawing.Bitmap b = new(imageFilePath))
        {
            // Fits the source into the box, keeping its ratio. A source wider than the box keeps
            // the width and shrinks the height; otherwise the height is kept. For a 108x64 box
            // (1.6875) and a 1920x1080 source (1.777…), height is (int)(108 / 1.777…) = 60, giving
            // 108x60. A 1000x1000 source gives 64x64.
            var tdouble = thumbWidth / (double)thumbHeight;
            int srcWidth = b.Width;
            int srcHeight = b.Height;
            double sdouble = srcWidth / (double)srcHeight;

            if (tdouble < sdouble)
            {
                thumbHeight = (int)(thumbWidth / sdouble);
            }
            else
            {
                thumbWidth = (int)(thumbHeight * sdouble);
            }

            // 获取原始宽高
            r.width = srcWidth;
            r.height = srcHeight;
            // Draws the whole source into the smaller bitmap with high-quality bicubic settings.
            // It then round-trips the result through a PNG in memory to get a WPF BitmapImage.
            using (Bitmap bitmap = new Bitmap(thumbWidth, thumbHeight))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                    g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                    Rectangle bounds = new(0, 0, thumbWidth, thumbHeight);
                    g.DrawImage(b, bounds, 0, 0, b.Width, b.Height, GraphicsUnit.Pixel);
                    BitmapImage target = new BitmapImage();
                    using (MemoryStream ms = new())
                    {
                        bitmap.Save(ms, ImageFormat.Png);
                        ms.Position = 0;
                        target.BeginInit();
                        target.StreamSource = ms;
                        // OnLoad decodes during EndInit, so the memory stream can be disposed when
                        // its using block ends. Freeze makes the image read-only and usable from
                        // other threads.
                        target.CacheOption = BitmapCacheOption.OnLoad;
                        // The decode size equals the drawn size, so WPF does no further scaling.
                        target.DecodePixelHeight = thumbHeight;
                        target.DecodePixelWidth = thumbWidth;
                        target.EndInit();
                        target.Freeze();
                    }
                    r.bmp = target;
                }
            }

        }

        return r;
    }

    /// <summary>
    /// Builds an opaque black BitmapImage of the given size by filling a Bgra32 buffer, writing it
    /// into a WriteableBitmap, and encoding that as PNG. For 108x64, the stride is 108 * 4 = 432
    /// bytes and the buffer is 64 * 432 = 27648 bytes.
    /// </summary>
    public static BitmapImage CreateBlackImg(int width, int height)
    {
        // 缩略图的大小是 108宽 64 高
        // 计算图像的步幅
        int stride = width * (PixelFormats.Bgra32.BitsPerPixel / 8);

        // 创建一个具有指定宽度、高度和像素设置的字节数组
        byte[] pixels = new byte[height * stride];

        // 设置字节数组为黑色
        // 初始化背景颜色，默认透明度为不透明255
        for (int i = 0; i < pixels.Length; i += 4)
        {
            // Bgra32 stores bytes in blue, green, red, alpha order, so each step of 4 is one
            // pixel.
            pixels[i] = 0; // Blue
            pixels[i + 1] = 0; // Green
            pixels[i + 2] = 0; // Red
            pixels[i + 3] = 255; // Alpha
        }

        // 创建 WriteableBitmap
        WriteableBitmap writeableBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);

        // 将背景颜色写入可写位图
        writeableBitmap.WritePixels(new Int32Rect(0, 0, width, height), pixels, stride, 0);

        // 将可写位图转换为 BitmapImage
        BitmapImage bitmapImage = new BitmapImage();
        // OnLoad decodes while the stream is still open, so the returned image does not depend on
        // the disposed stream.
        using (MemoryStream stream = new MemoryStream())
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(writeableBitmap));
            encoder.Save(stream);
            stream.Position = 0;
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.DecodePixelWidth = width;
            bitmapImage.DecodePixelHeight = height;
            bitmapImage.EndInit();
        }

        // 返回表示黑色背景图像的 BitmapImage
        return bitmapImage;
    }

    /// <summary>
    /// 删除缩略图
    /// </summary>
    public static void DeleteThumbnailFromDisk(string contentId)
    {
        // Uses the same <ContentId>.png naming as GenerateMediaItemModel; a file that does not
        // exist is skipped without error.
        string path = Path.Combine(ProjectManager.GetInstance().GetThumbnailPath(), contentId + ".png");
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
    /// <summary>
    /// 保存缩略图到文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="bytes"></param>
    public static void SaveThumbnailToDisk(string path, byte[] bytes)
    {
        // File.WriteAllBytes creates the file or overwrites an existing one at path.
        File.WriteAllBytes(path,bytes);
    }
    /// <summary>
    /// 创建缩略图
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="pixels"></param>
    /// <returns></returns>
    public static BitmapImage CreateImgByBytes(int width, int height,byte[] pixels)
    {
        // pixels must be packed Rgb24: three bytes per pixel, rows of width * 3 bytes, no padding.
        // A 108x64 image needs 108 * 3 * 64 = 20736 bytes.
        WriteableBitmap writeableBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Rgb24, null);
        writeableBitmap.WritePixels(new Int32Rect(0, 0, width, height), pixels, width *3, 0);

        // 将字节数组转换为 BitmapImage
        BitmapImage bitmapImage = new BitmapImage();
        using (MemoryStream stream = new MemoryStream())
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(writeableBitmap));
            encoder.Save(stream);
            stream.Position = 0;
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = stream;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
        }

        return bitmapImage;
    }

    /// <summary>
    /// 获取播放列表缩略图
    /// </summary>
    /// <param name="PlaylistContent">播放列表</param>
    public static ImageSource? GetPlaylistThumbnail(PlayListContents PlaylistContent)
    {
        // A thumbnail stored for the playlist itself wins. Otherwise the thumbnail of the item
        // with the earliest PlayBackStaTime is used, and an empty item list gives null.
        var thumbnail = CmsDataManager.Default.GetContentThumbnail(PlaylistContent.ContentsId);
        if (thumbnail != null)
        {
            return thumbnail;
        }

        if (PlaylistContent.PlayItemList.Count == 0)
        {
            return null;
        }

        // OrderBy is stable, so among items with equal start times the first one in list order is
        // chosen.
        var firstItem = PlaylistContent.PlayItemList.OrderBy(t => t.PlayBackStaTime).First();
        return CmsDataManager.Default.GetContentThumbnail(firstItem.MediaId);
    }

    /// <summary>
    /// 验证输入字符串
    /// </summary>
    /// <param name="content">输入内容</param>
    public static bool ValidateInputStr(string content)
    {
        // Accepts only non-empty text made of ASCII letters, digits, whitespace and the listed
        // punctuation. "clip_01 (v2).mp4" passes; an empty string, "a/b" or a non-ASCII letter
        // fails.
        Regex regex = new Regex(@"^[a-zA-Z0-9\s!#$'()+,\-.;@^_`{}~]+$");
        return regex.IsMatch(content);
    }


    /// <summary>
    /// 媒体类型转换
    /// </summary>
    /// <param name="value">播放列表日容器媒体类型枚举</param>
    public static ContentsTypes ConvertToContentsTypes(MediaContentTypes value)
    {
        // Only Video and Image are mapped; any other value throws ArgumentException. The
        // dictionary is rebuilt on every call.
        var map = new Dictionary<MediaContentTypes, ContentsTypes>
        {
            {MediaContentTypes.MediaContent_Video, ContentsTypes.Video},
            {MediaContentTypes.MediaContent_Image, ContentsTypes.Image},
        };
        if (map.TryGetValue(value, out var result))
        {
            return result;
        }
        throw new ArgumentException("Invalid value for MediaContentTypes.");
    }

    /// <summary>
    /// 媒体类型转换
    /// </summary>
    ///  /// <param name="value">视频素材容器素材类型枚举</param>
    public static MediaContentTypes ConvertToMediaContentTypes(ContentsTypes value)
    {
        // Inverse of ConvertToContentsTypes, with the same two pairs; any other value throws
        // ArgumentException.
        var map = new Dictionary<ContentsTypes, MediaContentTypes>
        {
            {ContentsTypes.Video, MediaContentTypes.MediaContent_Video},
            { ContentsTypes.Image,MediaContentTypes.MediaContent_Image},
        };
        if (map.TryGetValue(value, out var result))
        {
            return result;
        }
        throw new ArgumentException("Invalid value for MediaContentTypes.");
    }

    /// <summary>
    /// 帧结构枚举类型转换
    /// </summary>
    /// <param name="value">服务数据帧结构枚举</param>
    public static FrameStructureTypes ConvertToFrameStructureTypes(Service.VideoFrameStruct value)
    {
        // Maps the three service frame structures; any other value throws ArgumentException with
        // the same message text as the other converters.
        var map = new Dictionary<Service.VideoFrameStruct, FrameStructureTypes>
        {
            {Service.VideoFrameStruct.FrmSt_TopFieldFirst, FrameStructureTypes.TopFieldFirst},
            {Service.VideoFrameStruct.FrmSt_BottomFieldFirst, FrameStructureTypes.BottomFieldFirst},
            {Service.VideoFrameStruct.FrmSt_Progressive, FrameStructureTypes.Progressive},
        };
        if (map.TryGetValue(value, out var result))
        {
            return result;
        }
        throw new ArgumentException("Invalid value for MediaContentTypes.");
    }
    /// <summary>
    /// 帧结构枚举类型转换
    /// </summary>
    /// <param name="value">模型数据帧结构枚举</param>
    public static VideoFrameStruct ConvertToVideoFrameStruct(FrameStructureTypes value)
    {
        // Inverse of ConvertToFrameStructureTypes; values outside the three pairs throw.
        var map = new Dictionary<FrameStructureTypes, VideoFrameStruct>
        {
            {FrameStructureTypes.TopFieldFirst, VideoFrameStruct.FrmSt_TopFieldFirst},
            {FrameStructureTypes.BottomFieldFirst, VideoFrameStruct.FrmSt_BottomFieldFirst},
            {FrameStructureTypes.Progressive, VideoFrameStruct.FrmSt_Progressive},
        };
        if (map.TryGetValue(value, out var result))
        {
            return result;
        }
        throw new ArgumentException("Invalid value for MediaContentTypes.");
    }

    #region IIA接口

    /// <summary>
    /// Runs checks in a fixed order and returns the first failure: null content, extension, name
    /// length, then the per-type rules. The accepted extensions are .mp4, .mov, .jpg, .jpeg, .bmp
    /// and .png; .avi is not accepted here. None means every check was passed.
    /// </summary>
    public static ErrorCode GetMediaError(IIATimelineMediaContent mediaContent, string mediaFilePath)
    {
        if (mediaContent == null)
        {
            // A null media content is reported as an import error before the path is read.
            return ErrorCode.CMS_MediaImportErrorCode;
        }

        ///获取文件后缀名
        string extension = Path.GetExtension(mediaFilePath).ToLower();

        ///支持格式验证
        if (extension != ".mp4" && extension != ".mov" && extension != ".jpg"
            && extension != ".jpeg" && extension != ".bmp" && extension != ".png")
        {
            return ErrorCode.CMS_MediaExtentionErrorCode;
        }

        ///常规格式验证
        if (Path.GetFileNameWithoutExtension(mediaFilePath).Length + extension.Length > MediaFileNameMaxLength)
        {
            // The length counts the extension with its dot, so "name.mp4" counts 4 + 4 = 8.
            return ErrorCode.CMS_MediaTooLongErrorCode;
        }

        // The next line's ConvertToContentsTypes throws for a content type other than video or
        // image, so such content ends this method with an exception instead of a code.
        string filename = Path.GetFileName(mediaFilePath);
        ///规格验证
        var media = ConvertToContentsTypes(mediaContent.MediaContentInfo.ContentType);
        if (media == ContentsTypes.Video)
        {
            // A too-short video fails before any codec or audio check.
            if (mediaContent.MediaContentInfo.Duration.llDuration < MediaFileMinDuration)
            {
                return ErrorCode.CMS_VideoDurationErrorCode;
            }

            // H.264 rules: profile 66, 578, 77 or 100; size from 240x180 up to 3840x2160; frame
            // rate 25, 30, 50 or 60; bitrate at most 315000000.
            if (mediaContent.MediaVideoInfo.dwCodecType == VideoCodec_H264)
            {
                if (mediaContent.MediaVideoInfo.ffCodecProfileID != FF_PROFILE_H264_BASELINE
                    && mediaContent.MediaVideoInfo.ffCodecProfileID != FF_PROFILE_H264_CONSTRAINED_BASELINE
                    && mediaContent.MediaVideoInfo.ffCodecProfileID != FF_PROFILE_H264_MAIN
                    && mediaContent.MediaVideoInfo.ffCodecProfileID != FF_PROFILE_H264_HIGH)
                {
                    return ErrorCode.CMS_VideoProfileErrorCode;
                }

                // Both bounds are inclusive: 3840x2160 and 240x180 pass, while 3841 wide or 239
                // wide fails.
                if (mediaContent.MediaVideoInfo.videoFormat.Resolution.Width > 3840 ||
                    mediaContent.MediaVideoInfo.videoFormat.Resolution.Height > 2160)
                {
                    return ErrorCode.CMS_VideoResolutionErrorCode;
                }
                else if(mediaContent.MediaVideoInfo.videoFormat.Resolution.Width < 240
                        ||mediaContent.MediaVideoInfo.videoFormat.Resolution.Height < 180)
                {
                    return ErrorCode.CMS_VideoResolutionErrorCode;
                }

                // Compares Frame * 1000 with Scale * rate so fractional pairs need no division.
                // Frame 30000, Scale 1000 gives 30000000 on both sides for 30 fps. 30000/1001
                // gives 30000000 against 30030000 and matches none of the four rates.
                if (mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 25000
                    && mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 30000
                    && mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 50000
                    && mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 60000)
                {
                    return ErrorCode.CMS_VideoFramerateErrorCode;
                }

                // The same bitrate limit applies to HEVC; HAP has no bitrate check.
                if (mediaContent.MediaVideoInfo.lBitrate > 315000000)
                {
                    return ErrorCode.CMS_VideoBitrateErrorCode;
                }
            }
            else if (mediaContent.MediaVideoInfo.dwCodecType == VideoCodec_HEVC)
            {
                // HEVC accepts only the main profile, then limits pixel area as well as each side.
                if (mediaContent.MediaVideoInfo.ffCodecProfileID != FF_PROFILE_HEVC_MAIN)
                {
                    return ErrorCode.CMS_VideoProfileErrorCode;
                }

                // Area may reach 18000000 pixels, and each side may be at most 7680 and at least
                // 240 by 180. 7680x2340 = 17971200 passes, but 7680x4320 = 33177600 fails on area
                // although both sides are within 7680.
                if (18000000 < mediaContent.MediaVideoInfo.videoFormat.Resolution.Width *mediaContent.MediaVideoInfo.videoFormat.Resolution.Height )
                {
                    return ErrorCode.CMS_VideoResolutionErrorCode;
                }
                else if (mediaContent.MediaVideoInfo.videoFormat.Resolution.Width > 7680 ||
                    mediaContent.MediaVideoInfo.videoFormat.Resolution.Height > 7680)
                {
                    return ErrorCode.CMS_VideoResolutionErrorCode;
                }
                else if(mediaContent.MediaVideoInfo.videoFormat.Resolution.Width < 240
                        ||mediaContent.MediaVideoInfo.videoFormat.Resolution.Height < 180)
                {
                    return ErrorCode.CMS_VideoResolutionErrorCode;
                }

                if (mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 25000
                    && mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 30000
                    && mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 50000
                    && mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 60000)
                {
                    return ErrorCode.CMS_VideoFramerateErrorCode;
                }

                if (mediaContent.MediaVideoInfo.lBitrate > 315000000)
                {
                    return ErrorCode.CMS_VideoBitrateErrorCode;
                }
            }
            else if (mediaContent.MediaVideoInfo.dwCodecType == VideoCodec_HAP)
            {
                // HAP accepts only the HAP1 and HAPY tags, with the same size bounds and frame
                // rates as H.264.
                if (mediaContent.MediaVideoInfo.dwCodecTag != CodecTag_HAP1
                    && mediaContent.MediaVideoInfo.dwCodecTag != CodecTag_HAPY)
                {
                    return ErrorCode.CMS_VideoCodecErrorCode;
                }

                if (mediaContent.MediaVideoInfo.videoFormat.Resolution.Width > 3840 ||
                    mediaContent.MediaVideoInfo.videoFormat.Resolution.Height > 2160)
                {
                    return ErrorCode.CMS_VideoResolutionErrorCode;
                }
                else if(mediaContent.MediaVideoInfo.videoFormat.Resolution.Width < 240
                        ||mediaContent.MediaVideoInfo.videoFormat.Resolution.Height < 180)
                {
                    return ErrorCode.CMS_VideoResolutionErrorCode;
                }

                if (mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 25000
                    && mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 30000
                    && mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 50000
                    && mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 != mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 60000)
                {
                    return ErrorCode.CMS_VideoFramerateErrorCode;
                }

                // HAPY is refused only at exactly 60 fps; HAP1 at 60 fps passes.
                if (mediaContent.MediaVideoInfo.videoFormat.FrameRate.Frame * 1000 == mediaContent.MediaVideoInfo.videoFormat.FrameRate.Scale * 60000
                    && mediaContent.MediaVideoInfo.dwCodecTag == CodecTag_HAPY)
                {
                    return ErrorCode.CMS_VideoFramerateErrorCode;
                }
            }
            else
            {
                // Any video codec other than H.264, HEVC or HAP fails.
                return ErrorCode.CMS_VideoCodecErrorCode;
            }

            // Audio is checked only after the video stream passes. An AAC track must be 44100 or
            // 48000 Hz, two channels and 16 bits, and its profile must not be one rejected below.
            var audioFormat = mediaContent.MediaAudioInfo.audioFormat;
            if (mediaContent.MediaAudioInfo.dwCodecType == AudioCodec_AAC)
            {
                if (mediaContent.MediaAudioInfo.ffCodecProfileID == FF_PROFILE_AAC_HE
                    || mediaContent.MediaAudioInfo.ffCodecProfileID == FF_PROFILE_AAC_HE_V2
                    || mediaContent.MediaAudioInfo.ffCodecProfileID == FF_PROFILE_MPEG2_AAC_HE)
                {
                    return ErrorCode.CMS_AudioCodecErrorCode;
                }
                else if (mediaContent.MediaAudioInfo.ffCodecProfileID == FF_PROFILE_AAC_MAIN
                         || mediaContent.MediaAudioInfo.ffCodecProfileID == FF_PROFILE_MPEG2_AAC_LOW)
                {
                    return ErrorCode.CMS_AudioCodecErrorCode;
                }

                if (mediaContent.MediaAudioInfo.audioFormat.dwSamplingRate != 44100
                    && mediaContent.MediaAudioInfo.audioFormat.dwSamplingRate != 48000)
                {
                    return ErrorCode.CMS_AudioSamplerateErrorCode;
                }

                if (mediaContent.MediaAudioInfo.audioFormat.dwChannelCount != 2)
                {
                    return ErrorCode.CMS_AudioChannelErrorCode;
                }

                if (mediaContent.MediaAudioInfo.audioFormat.dwBitsPerSample != 16)
                {
                    return ErrorCode.CMS_AudioBitdepthErrorCode;
                }
            }
            else if (mediaContent.MediaAudioInfo.dwCodecType == AvCodec_Unknown)
            {
                // With no detected audio codec, the file passes only when sampling rate, channel
                // count and bits per sample are all zero.
                if (audioFormat.dwSamplingRate != 0 || audioFormat.dwChannelCount != 0 || audioFormat.dwBitsPerSample != 0)
                {
                    return ErrorCode.CMS_AudioCodecErrorCode;
                }
            }
            else
            {
                // Any detected audio codec other than AAC fails.
                return ErrorCode.CMS_AudioCodecErrorCode;
            }
        }
        else if (media == ContentsTypes.Image)
        {
            //规格
            if ((extension == ".jpeg" || extension == ".jpg") &&
                (mediaContent.MediaVideoInfo.videoFormat.Resolution.Width > 9600 ||
                 mediaContent.MediaVideoInfo.videoFormat.Resolution.Height > 6400)
                || (extension == ".png" || extension == ".bmp") &&
                (mediaContent.MediaVideoInfo.videoFormat.Resolution.Width > 4096 ||
                 mediaContent.MediaVideoInfo.videoFormat.Resolution.Height > 4096))
            {
                // && binds tighter than ||, so JPEG is held to 9600x6400 and PNG or BMP to
                // 4096x4096 here, before the per-format checks below.
                return ErrorCode.CMS_ImageResolutionErrorCode;
            }

            // JPEG rejects 8-bit indexed images, then scans encoded bytes for a progressive frame
            // marker.
            if (extension == ".jpeg" || extension == ".jpg")
            {
                if (mediaContent.MediaVideoInfo.videoFormat.Resolution.Width > 9600 ||
                    mediaContent.MediaVideoInfo.videoFormat.Resolution.Height > 6400)
                {
                    return ErrorCode.CMS_ImageResolutionErrorCode;
                }

                // The finally block disposes the image on every path, including the early returns
                // inside try.
                System.Drawing.Image? img = null;
                try
                {
                    img = System.Drawing.Image.FromFile(mediaFilePath);
                    if (img.PixelFormat == PixelFormat.Format8bppIndexed)
                    {
                        return ErrorCode.CMS_ImageFormatErrorCode;
                    }

                    // The marker scan runs on the bytes ImageConverter returns for the loaded
                    // image.
                    var converter = new ImageConverter();
                    var jpgFileBytes = (byte[])converter.ConvertTo(img, typeof(byte[]))!;
                    try
                    {
                        if (jpgFileBytes == null)
                        {
                            throw new InvalidOperationException("MediaFileHelper.cs GetMediaError b is null");
                        }
                        else
                        {
                            // Bytes are compared as upper-case hex text, so 0xFF and 0xD8 become
                            // "FF" + "D8" = "FFD8", the JPEG start-of-image marker. Any other
                            // start skips the scan.
                            if (Convert.ToString(jpgFileBytes[0], 16).ToUpper() + Convert.ToString(jpgFileBytes[1], 16).ToUpper() == "FFD8")
                            {
                                // Walks segments. At i it expects a two-byte marker and reads the
                                // next two bytes as a big-endian length that includes themselves.
                                // A marker at 2 with length 16 sets i to 2 + 1 + 16 = 19, and i++
                                // then lands on 20, the next marker.
                                for (long i = 2; i <= jpgFileBytes.Length; i++)
                                {
                                    // FFC2 is the JPEG start-of-frame marker for progressive
                                    // coding, which is rejected.
                                    if (Convert.ToString(jpgFileBytes[i], 16).ToUpper() +
                                        Convert.ToString(jpgFileBytes[i + 1], 16).ToUpper() == "FFC2")
                                    {
                                        return ErrorCode.CMS_ImageFormatErrorCode;
                                    }

                                    int size = Convert.ToInt32(
                                        Convert.ToString(jpgFileBytes[i + 2], 16).PadLeft(2, '0').ToUpper() +
                                        Convert.ToString(jpgFileBytes[i + 3], 16).PadLeft(2, '0').ToUpper(), 16);
                                    i = i + 1 + size;
                                }
                            }
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        // Only InvalidOperationException is logged here. Any other exception, such
                        // as an index past the end during the walk, reaches the outer catch. That
                        // catch ignores it, and the image is not rejected by this scan.
                        LogUtils.Error(ex);
                    }
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    img?.Dispose();
                }
            }

            // PNG rejects any alpha pixel format and any format other than 24-bit RGB. If loading
            // throws, the exception is ignored and the check passes.
            if (extension == ".png")
            {
                if (mediaContent.MediaVideoInfo.videoFormat.Resolution.Width > 4096 ||
                    mediaContent.MediaVideoInfo.videoFormat.Resolution.Height > 4096)
                {
                    return ErrorCode.CMS_ImageResolutionErrorCode;
                }

                System.Drawing.Image? img = null;
                try
                {
                    img = System.Drawing.Image.FromFile(mediaFilePath);
                    if (System.Drawing.Image.IsAlphaPixelFormat(img.PixelFormat))
                    {
                        return ErrorCode.CMS_ImageFormatErrorCode;
                    }
                    else
                    {
                        if (img.PixelFormat != PixelFormat.Format24bppRgb)
                        {
                            return ErrorCode.CMS_ImageFormatErrorCode;
                        }
                    }
                }
                catch
                {
                    // ignored
                }
                finally
                {
                    img?.Dispose();
                }
            }

            // BMP checks the headers in the first 34 bytes of the file; a file shorter than that
            // fails.
            if (extension == ".bmp")
            {
                if (mediaContent.MediaVideoInfo.videoFormat.Resolution.Width > 4096 ||
                    mediaContent.MediaVideoInfo.videoFormat.Resolution.Height > 4096)
                {
                    return ErrorCode.CMS_ImageResolutionErrorCode;
                }

                const byte bcHeaderSize = 12; //OS/2 信息头大小
                const byte biHeaderSize = 40; //信息头大小
                using (FileStream fs = new FileStream(mediaFilePath, FileMode.Open, FileAccess.Read))
                {
                    // In the BMP layout, the info header size is at offset 14, height at 22 and
                    // compression at 30. The compression field's four bytes end at 34.
                    byte[] bytSource = new byte[34];

                    if (fs.Read(bytSource, 0, bytSource.Length) != bytSource.Length)
                    {
                        return ErrorCode.CMS_ImageFormatErrorCode;
                    }

                    if (BitConverter.IsLittleEndian)
                    {
                        var _ = bytSource.Reverse();
                    }

                    char[] bfType = { BitConverter.ToChar(bytSource, 0), BitConverter.ToChar(bytSource, 1) }; //文件类型

                    // BitConverter reads in machine byte order, which matches the little-endian
                    // BMP fields on a little-endian host.
                    Int32 biSize = BitConverter.ToInt32(bytSource, 14); //信息头大小
                    Int32 biHeight = BitConverter.ToInt32(bytSource, 22); //图像高度
                    Int32 biCompression = BitConverter.ToInt32(bytSource, 30); //压缩方式

                    try
                    {
                        if (bfType.ToString() is null)
                        {
                            throw new InvalidOperationException("MediaFileHelper.cs GetMediaError bfType.ToString() is null");
                        }
                        else
                        {
                            if (bfType.ToString().Equals("BM"))
                            {
                                return ErrorCode.CMS_ImageFormatErrorCode;
                            }
                        }
                    }
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                        return ErrorCode.CMS_ImageFormatErrorCode;
                    }
                    // The info header size must be exactly 40. Size 12 is rejected here, and any
                    // other size other than 40 is rejected by the next test.
                    if (biSize.Equals(bcHeaderSize))
                    {
                        return ErrorCode.CMS_ImageFormatErrorCode;
                    }

                    if (!biSize.Equals(biHeaderSize))
                    {
                        return ErrorCode.CMS_ImageFormatErrorCode;
                    }

                    // A negative height marks top-down row order in BMP, which is rejected.
                    if (biHeight < 0)
                    {
                        return ErrorCode.CMS_ImageFormatErrorCode;
                    }

                    // Only compression 0, uncompressed, passes.
                    if (biCompression != 0)
                    {
                        return ErrorCode.CMS_ImageFormatErrorCode;
                    }
                }

                // Constructing a Bitmap makes System.Drawing decode the whole file, and the object
                // is disposed at once. A decode failure is not caught, so it leaves this method as
                // an exception.
                using (var img = new Bitmap(mediaFilePath))
                {
                }
            }
        }
        // Reached when every applicable check passes, including image checks cut short by an
        // ignored exception.
        return ErrorCode.None;
    }


    public static bool GetPlayPathError(PlayListContents playList)
    {
        // True when any item's SourcePath does not exist. Every item is checked, and an empty list
        // gives false.
        var result = false;
        playList.PlayItemList.ForEach(it =>
        {
            if (!File.Exists(it.SourcePath))
            {
                result = true;
            }
        });
        return result;
    }
    /// <summary>
    /// 获取可读格式的文件大小
    /// </summary>
    /// <param name="bytes"> 输入字节</param>
    /// <returns></returns>
    public static string GetReadableFileSize(long bytes)
    {
        // Divides by 1024 while size is strictly above 1024, up to TB, then keeps one decimal by
        // truncation. 1536 gives "1.5KB"; 1024 stays "1024B" because the test is strict; 1048576
        // gives "1024KB".
        string[] units = { "B", "KB", "MB", "GB", "TB" };
        int unitIndex = 0;
        double size = bytes;

        while (size > 1024 && unitIndex < units.Length - 1)
        {
            size /= 1024;
            unitIndex++;
        }

        return $"{Format(size, 1)}{units[unitIndex]}";
    }
    /// <summary>
    /// Truncates rather than rounds, by cutting the text after decimalPlaces digits, so 1.99 with
    /// one place gives 1.9. It looks for '.', so under a culture whose ToString uses ',' no dot is
    /// found and the number is returned unchanged.
    /// </summary>
    static double Format(double number, int decimalPlaces)
    {
        string str = number.ToString();
        int dotIndex = str.IndexOf('.');
        if (dotIndex != -1 && decimalPlaces > 0)
        {
            string result = str.Substring(0, dotIndex + 1 + decimalPlaces);
            return double.Parse(result);
        }
        return number;
    }
    /// <summary>
    /// 获取媒体文件大小
    /// </summary>
    /// <param name="mediaFilePath">媒体文件路径</param>
    /// <returns>文件大小（字节）</returns>
    public static long GetMediaFileSize(string mediaFilePath)
    {
        // A missing file returns 0, the same as an empty file.
        if (!File.Exists(mediaFilePath))
        {
            return 0;
        }
        else
        {
            FileInfo fileInfo = new FileInfo(mediaFilePath);
            return fileInfo.Length;
        }
    }

    /// <summary>
    /// 将秒数转换为小时:分钟:秒格式的字符串
    /// </summary>
    /// <param name="totalSeconds"></param>
    /// <returns></returns>
    public static string ConvertToHoursMinutesSeconds(long totalSeconds)
    {
        // 3725 gives "01:02:05". Hours are not wrapped at 24, so 90000 gives "25:00:00", and D2
        // only pads, so 100 hours prints "100".
        int hours = (int)totalSeconds / 3600;
        int minutes = (int)(totalSeconds % 3600) / 60;
        int seconds = (int)totalSeconds % 60;

        return $"{hours:D2}:{minutes:D2}:{seconds:D2}";
    }

    /// <summary>
    /// 将秒数转换为(hh, mm, ss)格式的元组
    /// </summary>
    /// <param name="totalSeconds"></param>
    /// <returns></returns>
    public static (string hh, string mm, string ss) ConvertSecondToStringTuple(long totalSeconds)
    {
        // Same split as ConvertToHoursMinutesSeconds but without padding, so 3725 gives ("1", "2",
        // "5").
        int hours = (int)totalSeconds / 3600;
        int minutes = (int)(totalSeconds % 3600) / 60;
        int seconds = (int)totalSeconds % 60;

        return (hours.ToString(), minutes.ToString(), seconds.ToString());
    }

    /// <summary>
    /// 将秒数转换为(hh, mm, ss)格式的元组
    /// </summary>
    /// <param name="totalSeconds"></param>
    /// <returns></returns>
    public static (string hh, string mm, string ss) ConvertSecondToStringTuple(double totalSeconds)
    {
        // The fraction is dropped. Hours and seconds cast before dividing, while minutes takes %
        // on the double first. 3725.8 still gives ("1", "2", "5").
        int hours = (int)totalSeconds / 3600;
        int minutes = (int)(totalSeconds % 3600) / 60;
        int seconds = (int)totalSeconds % 60;

        return (hours.ToString(), minutes.ToString(), seconds.ToString());
    }
    #endregion
}
