/*
 * Records a camera to a video file through the movie-capture component on the same GameObject.
 * Awake sets it up for non-realtime capture at a custom resolution and frame rate, with hardware
 * encoding, no audio and an absolute output folder. Setters later change resolution, frame rate,
 * stop length and file path. StartCameraCapture and StopCameraCapture drive recording while Update
 * reports progress through ProgressEvent about once a second. Completion and capture errors report
 * 100 with a success flag.
 */
using System;
using System.IO;
using UnityEngine;

public class IIAVideoCapture : MonoBehaviour
{
    public Camera mainCamera;
    /// <summary>
    /// Receives a percentage from 0 to 100 and a success flag; errors and finished files send 100
    /// with the outcome.
    /// </summary>
    public Action<float, bool> ProgressEvent;
    public Vector2 Resolution { get; protected set; } = new Vector2(1920, 1080);
    public float FrameRate { get; protected set; } = 60;
    /// <summary>
    /// Maximum length in milliseconds; zero or less means no frame limit.
    /// </summary>
    public float RecordTime { get; protected set; }

    private static IIAVideoCapture instance;
    [SerializeField]
    private RenderHeads.Media.AVProMovieCapture.CaptureFromCamera avProMovieCaptureObject;
    /// <summary>
    /// Local flag that only gates progress polling in Update; IsCapturing asks the capture
    /// component instead.
    /// </summary>
    private bool isCapturing;
    /// <summary>
    /// Seconds between progress reports.
    /// </summary>
    private float interval = 1;
    private float prevTime;
    public bool IsCapturing => avProMovieCaptureObject ? avProMovieCaptureObject.IsCapturing() : false;
    public static IIAVideoCapture Instance => instance;

    #region Config
    /// <summary>
    /// Needs the capture component on this GameObject. Render and downscale sizes both take
    /// Resolution, so the output matches it, and the empty prefix with no timestamp leaves the file
    /// name wholly to SetFilePath.
    /// </summary>
    private void Awake()
    {
        instance = this;
        mainCamera = GetComponent<Camera>();
        avProMovieCaptureObject = gameObject.GetComponent<RenderHeads.Media.AVProMovieCapture.CaptureFromCamera>();
        avProMovieCaptureObject.IsRealTime = false;
        avProMovieCaptureObject.CameraRenderResolution = RenderHeads.Media.AVProMovieCapture.CaptureBase.Resolution.Custom;
        avProMovieCaptureObject.CameraRenderCustomResolution = Resolution;
        avProMovieCaptureObject.ResolutionDownScale = RenderHeads.Media.AVProMovieCapture.CaptureBase.DownScale.Custom;
        avProMovieCaptureObject.ResolutionDownscaleCustom = Resolution;
        avProMovieCaptureObject.FrameRate = FrameRate;
        var encoderHints = avProMovieCaptureObject.GetEncoderHints(RenderHeads.Media.AVProMovieCapture.NativePlugin.Platform.Current);
        encoderHints.videoHints.useHardwareEncoding = true;
        avProMovieCaptureObject.SetEncoderHints(encoderHints, RenderHeads.Media.AVProMovieCapture.NativePlugin.Platform.Current);
        avProMovieCaptureObject.AudioCaptureSource = RenderHeads.Media.AVProMovieCapture.AudioCaptureSource.None;
        avProMovieCaptureObject.OutputFolder = RenderHeads.Media.AVProMovieCapture.CaptureBase.OutputPath.Absolute;
        avProMovieCaptureObject.OutputTarget = RenderHeads.Media.AVProMovieCapture.OutputTarget.VideoFile;
        avProMovieCaptureObject.FilenamePrefix = string.Empty;
        avProMovieCaptureObject.AppendFilenameTimestamp = false;
        avProMovieCaptureObject.AllowManualFileExtension = true;
        avProMovieCaptureObject.AllowOfflineVSyncDisable = true;

        avProMovieCaptureObject.CompletedFileWritingAction += OnCompletedFileWritting;
        avProMovieCaptureObject.CaptureErrorEvent = new Action<int>(CaptureErrorEvent);
    }

    /// <summary>
    /// Any capture error stops polling and reports failure.
    /// </summary>
    private void CaptureErrorEvent(int obj)
    {
        isCapturing = false;
        if (ProgressEvent != null)
        {
            ProgressEvent.Invoke(100, false);
        }
    }

    private void OnCompletedFileWritting(RenderHeads.Media.AVProMovieCapture.FileWritingHandler handler)
    {
        isCapturing = false;

        // Success is reported only for a handler with Success status; a null handler counts as
        // failure.
        if (handler != null && handler.Status == RenderHeads.Media.AVProMovieCapture.FileWritingHandler.CompletionStatus.Success)
        {
            if (ProgressEvent != null)
            {
                ProgressEvent.Invoke(100, true);
            }
        }
        else
        {
            if (ProgressEvent != null)
            {
                ProgressEvent.Invoke(100, false);
            }
        }
    }

    /// <summary>
    /// 设置录制摄像机
    /// </summary>
    /// <param name="camera"></param>
    public void SetCaptureTargetCamera(Camera camera)
    {
        avProMovieCaptureObject.SetCamera(camera, true);
    }

    /// <summary>
    /// 开始录制
    /// </summary>
    /// <returns></returns>
    public bool StartCapture()
    {
        return avProMovieCaptureObject.StartCapture();
    }

    /// <summary>
    /// 结束录制
    /// </summary>
    public void StopCapture()
    {
        // Stopping is skipped when no capture is running.
        if (avProMovieCaptureObject.IsCapturing())
        {
            avProMovieCaptureObject.StopCapture(false, false, false);
        }
    }

    /// <summary>
    /// 设置录制帧率
    /// </summary>
    /// <param name="frameRate"></param>
    public void SetFrameRate(float frameRate)
    {
        FrameRate = frameRate;
        avProMovieCaptureObject.FrameRate = FrameRate;

        // The frame limit depends on the frame rate, so it is recomputed from the stored
        // RecordTime.
        SetRecordTime(RecordTime);
    }

    /// <summary>
    /// 设置录制尺寸
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public void SetResolution(int width, int height)
    {
        Resolution = new Vector2(width, height);
        avProMovieCaptureObject.CameraRenderCustomResolution = Resolution;
        // Both are set together so render size and output size stay equal.
        avProMovieCaptureObject.ResolutionDownscaleCustom = Resolution;
    }

    /// <summary>
    /// 设置最大录制时长
    /// </summary>
    /// <param name="msec"></param>
    public void SetRecordTime(float msec)
    {
        RecordTime = msec;
        if (msec > 0)
        {
            avProMovieCaptureObject.StopMode = RenderHeads.Media.AVProMovieCapture.StopMode.FramesEncoded;
            //每帧毫秒
            var frameTime = (float)Math.Round(1000f / FrameRate, 4, MidpointRounding.AwayFromZero);
            // At 60 fps a frame is 16.6667 ms, so 10000 ms gives 10000 / 16.6667 ≈ 599.9988,
            // rounded to 600 frames.
            avProMovieCaptureObject.StopAfterFramesElapsed = (int)Math.Round(msec / frameTime, 0, MidpointRounding.AwayFromZero);
        }
        else
        {
            avProMovieCaptureObject.StopMode = RenderHeads.Media.AVProMovieCapture.StopMode.None;
        }
    }

    /// <summary>
    /// 设置录制文件路径
    /// </summary>
    /// <param name="path"></param>
    public void SetFilePath(string path)
    {
        if (avProMovieCaptureObject.OutputFolder != RenderHeads.Media.AVProMovieCapture.CaptureBase.OutputPath.Absolute)
        {
            avProMovieCaptureObject.OutputFolder = RenderHeads.Media.AVProMovieCapture.CaptureBase.OutputPath.Absolute;
        }

        // For "D:/rec/clip.mp4" this gives folder "D:/rec", prefix "clip" and extension "mp4"; a
        // path with no extension gives an empty extension.
        avProMovieCaptureObject.OutputFolderPath = Path.GetDirectoryName(path);
        avProMovieCaptureObject.FilenamePrefix = Path.GetFileNameWithoutExtension(path);
        avProMovieCaptureObject.FilenameExtension = Path.GetExtension(path).Replace(".", "");
    }

    /// <summary>
    /// 上一次录制输出的路径
    /// </summary>
    /// <returns></returns>
    public string GetLastCapturedPath()
    {
        return avProMovieCaptureObject.LastFilePath;
    }

    /// <summary>
    /// 录制状态
    /// </summary>
    /// <returns></returns>
    public string GetCaptureStats()
    {
        // Formats the capture statistics as one "Name:value" line each.
        var stats = avProMovieCaptureObject.CaptureStats;
        using (var writer = new StringWriter())
        {
            writer.WriteLine(string.Format("FPS:{0}", stats.FPS));
            writer.WriteLine(string.Format("FramesTotal:{0}", stats.FramesTotal));
            writer.WriteLine(string.Format("NumDroppedFrames:{0}", stats.NumDroppedFrames));
            writer.WriteLine(string.Format("NumDroppedEncoderFrames:{0}", stats.NumDroppedEncoderFrames));
            writer.WriteLine(string.Format("NumEncodedFrames:{0}", stats.NumEncodedFrames));
            writer.WriteLine(string.Format("TotalEncodedSeconds:{0}", stats.TotalEncodedSeconds));
            return writer.ToString();
        }
    }

    /// <summary>
    /// Update multiplies this value by 100 before passing it to ProgressEvent.
    /// </summary>
    public float GetProgress()
    {
        return avProMovieCaptureObject.GetProgress();
    }
    #endregion


    /// <summary>
    /// 录制
    /// </summary>
    /// <returns></returns>
    public bool StartCameraCapture()
    {
        // Resetting prevTime delays the first progress report by one interval after starting.
        isCapturing = true;
        prevTime = Time.time;
        return StartCapture();
    }

    /// <summary>
    /// 停止录制
    /// </summary>
    public void StopCameraCapture()
    {
        // Clearing the flag stops polling; the final result still comes from the completion or
        // error handlers.
        isCapturing = false;
        StopCapture();
    }

    private void Update()
    {
        if (isCapturing)
        {
            // Limits reports to one per interval, so ProgressEvent fires about once a second while
            // recording.
            if (Time.time - prevTime > interval)
            {
                prevTime = Time.time;
                if(ProgressEvent != null)
                {
                    ProgressEvent.Invoke(GetProgress() * 100, true);
                }
            }
        }

    }
}
