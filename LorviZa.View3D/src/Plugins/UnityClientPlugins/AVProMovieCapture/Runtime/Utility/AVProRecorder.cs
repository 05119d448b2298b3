/*
 * Wraps an AVPro capture component so a scene can record video or take single-frame screenshots
 * into a chosen folder. Both paths set an absolute output folder, timestamped filenames and an
 * output target before starting. Video runs until Stop, while a screenshot ends itself after one
 * encoded frame. The _isRecording flag, set by StartCapture and cleared by StopCapture, makes
 * screenshot requests return early while a video is running. Once a screenshot's file is written,
 * a callback moves that frame out of its image-sequence folder and deletes the folder.
 */
using System.IO;
using Cysharp.Threading.Tasks;
using RenderHeads.Media.AVProMovieCapture;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Plugins.UnityClientPlugins.AVProMovieCapture.Runtime.Utility
{
    public class AVProRecorder : MonoBehaviour
    {
        [SerializeField]
        private CaptureBase capture;

        [SerializeField]
        private Camera defaultCamera;

        [SerializeField]
        private Image screenshotFlashImage;

        [SerializeField]
        private AnimationCurve flashAlphaCurve;

        [SerializeField]
        private float flashDuration;

        [SerializeField]
        private float frameRate = 60;

        [SerializeField]
        private AudioClip cameraSfx;

        [SerializeField]
        private AudioSource audioSource;

        private bool _isRecording;

        /// <summary>
        /// Empty until SetRecordingDirectory runs; both capture paths pass it to the capture as the
        /// absolute output folder.
        /// </summary>
        private string _recordingDirectory = string.Empty;

        private void Start()
        {
            // Applied once at start, so later changes to frameRate don't reach the capture.
            capture.FrameRate = frameRate;
        }

        private void OnDestroy()
        {
            // Ends any capture still running when this object is destroyed.
            Stop();
        }

        public void ToggleRecordingAuido(bool isMuted)
        {
            // True sets no audio source; false captures from the microphone.
            capture.AudioCaptureSource = isMuted ? AudioCaptureSource.None : AudioCaptureSource.Microphone;
        }

        public void SetRecordingDirectory(string directory)
        {
            if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);

            _recordingDirectory = directory;
        }

        public void Capture()
        {
            Debug.Log("Starting recording", this);
            StartCapture();
        }

        public void Stop()
        {
            Debug.Log("Stopping recording", this);
            StopCapture();
        }

        public async UniTask CaptureScreenshot(bool screenFlashEffect, Vector2 resolution)
        {
            // Returns at once while video is recording, since both modes share one capture
            // component.
            if (_isRecording) return;
            
            if (audioSource) audioSource.PlayOneShot(cameraSfx);

            // StartCapture doesn't reset this, so the custom resolution also applies to later
            // video recordings.
            capture.CameraRenderResolution = CaptureBase.Resolution.Custom;
            capture.CameraRenderCustomResolution = resolution;

            if (screenFlashEffect && screenshotFlashImage) StartCoroutine(FlashScreen());

            capture.OutputFolder = CaptureBase.OutputPath.Absolute;
            capture.OutputFolderPath = _recordingDirectory;
            capture.AppendFilenameTimestamp = true;
            capture.OutputTarget = OutputTarget.ImageSequence;

            // Ends the capture automatically after one encoded frame, giving a single image.
            capture.StopMode = StopMode.FramesEncoded;
            capture.StopAfterFramesElapsed = 1;

            capture.StartCapture();
            // The handler removes itself on its first call, so it runs once per screenshot.
            capture.CompletedFileWritingAction += OnCompleteFinalFileWriting;
        }

        private System.Collections.IEnumerator FlashScreen()
        {
            var color = screenshotFlashImage.color;
            // Samples the curve from 0 toward 1 over flashDuration seconds of frame time; with 0.5
            // s at 60 fps that is about 30 frames.
            for (var elapsed = 0f; elapsed < flashDuration; elapsed += Time.deltaTime)
            {
                color.a = flashAlphaCurve.Evaluate(elapsed / flashDuration);
                screenshotFlashImage.color = color;
                yield return null;
            }

            // The loop stops short of t = 1, so the final alpha is set explicitly.
            color.a = flashAlphaCurve.Evaluate(1f);
            screenshotFlashImage.color = color;
        }

        public void SwitchCaptureCamera(Camera targetCamera)
        {
            // Other capture component types ignore the camera switch.
            if (capture is CaptureFromCamera captureFromCamera)
            {
                captureFromCamera.SetCamera(targetCamera, true);
            }
        }

        private void OnCompleteFinalFileWriting(FileWritingHandler handler)
        {
            //unsubscribe
            capture.CompletedFileWritingAction -= OnCompleteFinalFileWriting;

            MoveScreenshotFile(capture.LastFilePath);
        }

        private void MoveScreenshotFile(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            var extension = Path.GetExtension(filePath);

            // Example: for /out/shot/frame-000000.png the folder name shot yields /out/shot.png
            // beside that folder.
            var rootFileDirectory = Path.GetFileName(directory.TrimEnd(Path.DirectorySeparatorChar));
            var relocatedFileLocation = Path.Combine(directory, "..", rootFileDirectory + extension);

            Directory.Move(Path.Combine(directory, "frame-000000" + extension), relocatedFileLocation);
            // A non-recursive delete needs an empty folder, so it only succeeds after the frame
            // has been moved out.
            Directory.Delete(directory);
        }

        private void StartCapture()
        {
            capture.OutputFolder = CaptureBase.OutputPath.Absolute;
            capture.OutputFolderPath = _recordingDirectory;
            capture.AppendFilenameTimestamp = true;
            capture.OutputTarget = OutputTarget.VideoFile;

            // No stop condition, so recording lasts until Stop; clearing the frame limit undoes
            // the screenshot's limit of 1.
            capture.StopMode = StopMode.None;
            capture.StopAfterFramesElapsed = 0;

            capture.StartCapture();
            _isRecording = true;
        }

        private void StopCapture()
        {
            // The guard lets OnDestroy call this when the capture is missing or idle; the flag is
            // cleared either way.
            if (capture && capture.IsCapturing()) capture.StopCapture(false, false, false);

            _isRecording = false;
        }
    }
}
