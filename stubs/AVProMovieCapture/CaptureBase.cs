// Stand-in for the AVPro Movie Capture plugin's runtime API (RenderHeads.Media.AVProMovieCapture):
// CaptureBase with the settings, events and statistics that LorviZa.View3D's RenderHeads scripts and IIAVideoCapture use, and the
// types it names. There is no encoder here: a capture counts one frame each frame (LateUpdate),
// and when it stops it reports success once the frame limit was reached, failure when stopped
// before (no file is written either way).
using System;
using UnityEngine;

namespace RenderHeads.Media.AVProMovieCapture
{
    public enum StopMode { None = 0, FramesEncoded = 1 }
    public enum AudioCaptureSource { None = 0, Microphone = 2 }
    public enum OutputTarget { VideoFile = 0, ImageSequence = 1 }

    public static class NativePlugin
    {
        public enum Platform { Current = -1 }
    }

    public class VideoEncoderHints
    {
        public bool useHardwareEncoding;
    }

    public class EncoderHints
    {
        public VideoEncoderHints videoHints = new VideoEncoderHints();
    }

    public class FileWritingHandler
    {
        public enum CompletionStatus { Success = 0, Failed = 1 }
        public string Path { get; }
        public CompletionStatus Status { get; }
        public FileWritingHandler(string path, CompletionStatus status) { Path = path; Status = status; }
    }

    public class CaptureStats
    {
        public float FPS { get; internal set; }
        public int FramesTotal { get; internal set; }
        public uint NumDroppedFrames { get; internal set; }
        public uint NumDroppedEncoderFrames { get; internal set; }
        public uint NumEncodedFrames { get; internal set; }
        public uint TotalEncodedSeconds { get; internal set; }
    }

    public class CaptureBase : MonoBehaviour
    {
        public enum Resolution { Original = 3, Custom = 4 }
        public enum DownScale { Original = 1, Custom = 100 }
        public enum OutputPath { RelativeToProject = 0, Absolute = 2 }

        private readonly EncoderHints m_Hints = new EncoderHints();
        private bool m_Capturing;
        protected Camera m_Camera;

        public bool IsRealTime { get; set; } = true;
        public Resolution CameraRenderResolution { get; set; } = Resolution.Original;
        public Vector2 CameraRenderCustomResolution { get; set; }
        public DownScale ResolutionDownScale { get; set; } = DownScale.Original;
        public Vector2 ResolutionDownscaleCustom { get; set; }
        public float FrameRate { get; set; } = 30f;
        public AudioCaptureSource AudioCaptureSource { get; set; }
        public OutputPath OutputFolder { get; set; } = OutputPath.RelativeToProject;
        public string OutputFolderPath { get; set; } = "Captures";
        public OutputTarget OutputTarget { get; set; }
        public string FilenamePrefix { get; set; } = "MovieCapture";
        public string FilenameExtension { get; set; } = "mp4";
        public bool AppendFilenameTimestamp { get; set; } = true;
        public bool AllowManualFileExtension { get; set; }
        public bool AllowOfflineVSyncDisable { get; set; }
        public StopMode StopMode { get; set; }
        public int StopAfterFramesElapsed { get; set; }
        public string LastFilePath { get; private set; }
        public CaptureStats CaptureStats { get; } = new CaptureStats();
        public Action<FileWritingHandler> CompletedFileWritingAction;
        public Action<int> CaptureErrorEvent;

        /// <summary>
        /// The platform argument is ignored here, so one hints object serves every platform,
        /// whereas the plugin keeps separate encoder hints for each platform.
        /// </summary>
        public EncoderHints GetEncoderHints(NativePlugin.Platform platform) => m_Hints;
        public void SetEncoderHints(EncoderHints hints, NativePlugin.Platform platform) { m_Hints.videoHints = hints.videoHints; }
        public void SetCamera(Camera camera, bool useContributingCameras = true) { m_Camera = camera; }
        public bool IsCapturing() => m_Capturing;

        public bool StartCapture()
        {
            if (m_Capturing) return false;
            string name = FilenamePrefix + (AppendFilenameTimestamp ? DateTime.Now.ToString("_yyyy-MM-dd_HH-mm-ss") : "") + "." + FilenameExtension;
            LastFilePath = System.IO.Path.Combine(OutputFolderPath ?? "", name);
            CaptureStats.FramesTotal = 0; CaptureStats.NumEncodedFrames = 0; CaptureStats.TotalEncodedSeconds = 0;
            m_Capturing = true;
            return true;
        }

        /// <summary>Counts one captured frame at the end of each frame, in place of the render loop; stops on the frame limit.</summary>
        private void LateUpdate()
        {
            if (!m_Capturing) return;
            CaptureStats.FramesTotal++;
            CaptureStats.NumEncodedFrames++;
            CaptureStats.FPS = FrameRate;
            CaptureStats.TotalEncodedSeconds = (uint)(CaptureStats.NumEncodedFrames / Math.Max(1f, FrameRate));
            if (FrameLimitReached) StopCapture();
        }

        private bool FrameLimitReached => StopMode == StopMode.FramesEncoded && StopAfterFramesElapsed > 0 && CaptureStats.NumEncodedFrames >= StopAfterFramesElapsed;

        /// <summary>Share of the frame limit captured so far, from 0 to 1.</summary>
        public float GetProgress() => StopMode == StopMode.FramesEncoded && StopAfterFramesElapsed > 0 ? (float)CaptureStats.NumEncodedFrames / StopAfterFramesElapsed : 0f;

        /// <summary>
        /// All three flags are ignored, and CompletedFileWritingAction runs at once inside this
        /// call. The plugin reports completion only after it has finished writing the file.
        /// </summary>
        public void StopCapture(bool skipPendingFrames = false, bool ignorePendingFileWrites = false, bool flushAudio = true)
        {
            if (!m_Capturing) return;
            m_Capturing = false;
            var status = FrameLimitReached ? FileWritingHandler.CompletionStatus.Success : FileWritingHandler.CompletionStatus.Failed;
            CompletedFileWritingAction?.Invoke(new FileWritingHandler(LastFilePath, status));
        }
    }
}
