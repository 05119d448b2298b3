/*
 * Creates native timeline objects and wraps each returned pointer in an IIATimelineBase subclass
 * that carries the same native wrapper. The wrapper and library handle are static, so every
 * TimelineService instance, including the lazily created Instance, shares them. Media content,
 * color content, stories, AV items and players are created here; each create method returns null
 * when the native call yields a zero pointer. Codec configuration is set at first initialization
 * and again before thumbnails.
 */
using LorviZa.Service;
using System;
using System.Drawing;
using IIAService.Native;
using IIAService.ServiceModel;

namespace IIAService.Service
{
    /// <summary>
    /// Pairs a native object pointer with the wrapper used to call into it, so model classes can
    /// call the library without going through TimelineService.
    /// </summary>
    public class IIATimelineBase
    {
        IIATimelineNative timelineNative = null;
        IntPtr cIntPtr = IntPtr.Zero;
        public IIATimelineBase(IIATimelineNative iIATimelineNative, IntPtr cIntPtr)
        {
            timelineNative = iIATimelineNative;
            this.cIntPtr = cIntPtr;
        }


        public IntPtr CIntPtr { get => cIntPtr;  }
        public IIATimelineNative TimelineNative { get => timelineNative; }
    }

    public class TimelineService
    {
        private static TimelineService instance = null;

        /// <summary>
        /// Static so that constructing further instances reuses the library instead of initializing
        /// it again.
        /// </summary>
        static IntPtr timelineLibrary = IntPtr.Zero;
        static IIATimelineNative timelineNative = null;

        public static TimelineService Instance
        {
            get
            {
                // The constructor is public, so other instances can exist beside this one, but
                // they all share the static fields.
                if (instance == null)
                {
                    instance = new TimelineService();
                }
                return instance;
            }
        }

        public TimelineService()
        {
            if(timelineNative == null)
            {
                timelineNative = new IIATimelineNative();
            }

            // Only the first constructor, or the first after Dispose, initializes; 4 and 2 are the
            // values CreateMediaContentThumbnail uses for hardware codecs.
            if (timelineLibrary == IntPtr.Zero)
            {
                timelineLibrary = timelineNative.InitLibrary();
                timelineNative.SetCodecConfig(4u, 2u);
            }
        }

        public void Dispose()
        {
            // Dispose nulls the shared wrapper, so any instance, Instance included, throws on
            // create calls until a new TimelineService is constructed.
            if (timelineLibrary != IntPtr.Zero)
            {
                timelineNative.FinishLibrary(timelineLibrary);
            }
            timelineLibrary = IntPtr.Zero;
            timelineNative = null;
        }

        /// <summary>
        /// Media Content の作成
        /// </summary>
        public IIATimelineMediaContent CreateMediaContent(string filePath)
        {
            MediaContentInfo mediaContentInfo = new MediaContentInfo();
            IntPtr mcPtr = timelineNative.TimelineLoadMediaContent(filePath, ref mediaContentInfo);

            // create IIA.timeline.mediaContent
            if (mcPtr == IntPtr.Zero)
            {
                return null;
            }

            IIATimelineMediaContent mediaContent = null;

            // Only video and image content get a wrapper; other content types, or a failed video
            // info query, give null.
            if (mediaContentInfo.ContentType == MediaContentTypes.MediaContent_Video ||
                mediaContentInfo.ContentType == MediaContentTypes.MediaContent_Image)
            {
                MediaVideoInfo video = new MediaVideoInfo();
                MediaAudioInfo audio = new MediaAudioInfo();
                if (timelineNative.TimelineGetMediaVideoInfo(mcPtr, ref video,ref audio))
                {
                    mediaContent = new IIATimelineMediaContent(timelineNative, mcPtr);
                    mediaContent.MediaVideoInfo = video;
                    mediaContent.MediaAudioInfo = audio;
                    mediaContent.MediaContentInfo = mediaContentInfo;
                }
            }

            return mediaContent;
        }

        /// <summary>
        /// Media Content の作成
        /// </summary>
        public IIATimelineMediaContent CreateColorContent(Color color)
        {
            MediaContentInfo mediaContentInfo = new MediaContentInfo();
            // Bytes are sent in R, G, B, A order, for example Color.Red as {255, 0, 0, 255}.
            IntPtr mcPtr = timelineNative.TimelineCreateColorContent(
                new byte[] { color.R, color.G, color.B, color.A }, ref mediaContentInfo);

            // create IIA.timeline.mediaContent
            if (mcPtr == IntPtr.Zero)
            {
                return null;
            }

            IIATimelineMediaContent iia = null;

            MediaColorInfo mediaColorInfo = new MediaColorInfo();
            if (timelineNative.TimelineGetMediaColorInfo(mcPtr, ref mediaColorInfo))
            {
                iia = new IIATimelineMediaContent(timelineNative, mcPtr);
                iia.MediaColorInfo = mediaColorInfo;
            }

            return iia;
        }

        /// <summary>
        /// 編集項目のストーリーを作成
        /// </summary>
        public IIATimelineStory CreateIIATimelineStory()
        {
            IIATimelineStory iia = null;
            IntPtr iaTimelineStory = timelineNative.TimelineCreateStory();

            if(iaTimelineStory != IntPtr.Zero)
            {
                // A new story is cleared and fixed before wrapping, the same calls
                // IIATimelineStory.Clear and FixTimelineItem expose.
                timelineNative.TimelineStoryClear(iaTimelineStory);
                timelineNative.TimelineStoryFixTimelineItem(iaTimelineStory);

                iia = new IIATimelineStory(timelineNative, iaTimelineStory);
            }
             
            return iia;
        }

        public IIATimelineAVItem CreateIIATimelineItem(IIATimelineMediaContent iIAMediaContent,VideoFormat videoFormat, AudioFormat audioFormat, long startMsec, long endMsec)
        {
            IIATimelineAVItem iia = null;
            // iIAMediaContent must not be null, since its CIntPtr is read before the native call.
            IntPtr iaTimelineItem = timelineNative.TimelineCreateAvTimelineItem(iIAMediaContent.CIntPtr, videoFormat, audioFormat, startMsec, endMsec);

            if(iaTimelineItem != IntPtr.Zero)
            {
                iia = new IIATimelineAVItem(timelineNative, iaTimelineItem);
            }

            return iia;
        }

        public IIATimelinePlayer CreateIIATimelinePlayer()
        {
            IIATimelinePlayer iia = null;
            IntPtr iaTimelinePlayer = timelineNative.TimelineCreateTimelinePlayer();

            if(iaTimelinePlayer != IntPtr.Zero)
            {
                iia = new IIATimelinePlayer(timelineNative, iaTimelinePlayer);
            }

            return iia;
        }

        public bool CreateMediaContentThumbnail(IntPtr pIMediaContent, long llTimeMS,
            ref VideoResolution pThumbResolution, string pszFilePath, bool isHardwareCodec)
        {
            // true gives decoder 4 and encoder 2, false gives 0 and 0, the same mapping
            // IIATimelinePlayer uses when opening.
            uint dwVideoDecoderMode = isHardwareCodec ? 4u : 0u;
            uint dwVideoEncoderMode = isHardwareCodec ? 2u : 0u;
            timelineNative.SetCodecConfig(dwVideoDecoderMode, dwVideoEncoderMode);

            return timelineNative.TimelineCreateThumbnail(pIMediaContent, llTimeMS, ref pThumbResolution, pszFilePath);
        }
        /// <summary>
        /// codecコンフィグ
        /// </summary>
        /// <param name="dwVideoDecoderMode"></param>
        /// <param name="dwVideoEncoderMode"></param>
        public void SetCodecConfig(uint dwVideoDecoderMode, uint dwVideoEncoderMode)
        {
            timelineNative.SetCodecConfig(dwVideoDecoderMode, dwVideoEncoderMode);
        }

    }
}
