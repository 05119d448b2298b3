/*
 * Holds a native media content pointer with the info structs TimelineService fills at creation:
 * content, video and audio info for video or image content, color info for color content. The ones
 * not set keep their default-constructed values. Dispose does nothing.
 */
using LorviZa.Service;
using System;
using System.IO;
using IIAService.Service;
using IIAService.Native;

namespace IIAService.ServiceModel
{
    public class IIATimelineMediaContent : IIATimelineBase
    {
        private MediaContentInfo mediaContentInfo = new MediaContentInfo();

        private MediaVideoInfo mediaVideoInfo = new MediaVideoInfo();
        private MediaAudioInfo mediaAudioInfo = new MediaAudioInfo();

        MediaColorInfo mediaColorInfo = new MediaColorInfo();


        public IIATimelineMediaContent(IIATimelineNative iIATimelineNative, IntPtr cIntPtr) : base(iIATimelineNative, cIntPtr)
        {

        }

        public MediaContentInfo MediaContentInfo { get => mediaContentInfo; set => mediaContentInfo = value; }
        public MediaVideoInfo MediaVideoInfo { get => mediaVideoInfo; set => mediaVideoInfo = value; }
        public MediaAudioInfo MediaAudioInfo { get => mediaAudioInfo; set => mediaAudioInfo = value; }
        public MediaColorInfo MediaColorInfo { get => mediaColorInfo; set => mediaColorInfo = value; }

        public void Dispose()
        {
            
        }

        public bool IsExist()
        {
            // Checks the content path on disk, not the native object.
            return File.Exists(this.MediaContentInfo.szContentPath);
        }

        public double GetFps()
        {
            // Frame is cast to double first, so 30000 and 1001 give about 29.97, and a Scale of 0
            // gives infinity or NaN instead of throwing.
            return (double)mediaVideoInfo.videoFormat.FrameRate.Frame / mediaVideoInfo.videoFormat.FrameRate.Scale;
        }
    }
}
