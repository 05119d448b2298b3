/*
 * Drives one screen recorder from a UI button or the R key, and shows its progress in optional
 * text labels. Start picks either the game-view or the camera recorder according to recorderType.
 * It then subscribes to that recorder's completion, error and frame events and points its output
 * at a Recordings folder under the process's current directory. Every later call goes through
 * activeRecorder, so if the chosen recorder field is empty nothing can be recorded and
 * ToggleRecording only logs an error. The button label and status are refreshed on start, on stop
 * and on each completion or error event, while Update rewrites the frame, FPS and time labels
 * every frame.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Draft.ScreenRecorder.Demo
{
    /// <summary>
    /// Example script demonstrating how to use ScreenRecorder in Unity
    /// This is a sample implementation showing common usage patterns
    /// </summary>
    public class RecorderSample : MonoBehaviour
    {
        /// <summary>
        /// Both recorder references can be set, but only the one matching recorderType is used;
        /// there is no fallback to the other when it is empty.
        /// </summary>
        [Header("Recorder")]
        [SerializeField] private GameViewRecorder gameViewRecorder;
        [SerializeField] private CameraRecorder cameraRecorder;
        [Header("Recorder Type")]
        [SerializeField] private RecorderType recorderType = RecorderType.GameView;

        [Header("UI")]
        [SerializeField] private Button recordButton;
        [SerializeField] private Text statusText;
        [SerializeField] private Text frameCountText;
        [SerializeField] private Text fpsText;
        [SerializeField] private Text timeText;
        [SerializeField] private Text lastSavedPathText;

        [Header("Others")]
        [SerializeField] private AudioSource audioSource;

        /// <summary>
        /// Set once in Start and never reassigned; it stays null when the selected recorder field
        /// is unassigned, and then every public method either returns early or logs an error.
        /// </summary>
        private ScreenRecorderBase activeRecorder;


        public enum RecorderType
        {
            GameView,
            Camera,
        }

        private void Start()
        {

            // Select active recorder based on type
            switch (recorderType)
            {
                case RecorderType.GameView:
                    if (gameViewRecorder != null)
                    {
                        activeRecorder = gameViewRecorder;
                    }
                    break;
                case RecorderType.Camera:
                    if (cameraRecorder != null)
                    {
                        activeRecorder = cameraRecorder;
                    }
                    break;
            }

            // Setup event listeners
            if (activeRecorder != null)
            {
                // These subscriptions pair with the removals in OnDestroy, so the same three
                // handlers must be listed in both places or the recorder keeps delegates pointing
                // at a destroyed component.
                activeRecorder.OnRecordingComplete += OnRecordingComplete;
                activeRecorder.OnRecordingError += OnRecordingError;
                activeRecorder.OnFrameCaptured += OnFrameCaptured;

                // Set output folder
                activeRecorder.outputFolder = Path.Combine(Environment.CurrentDirectory, "Recordings");
            }

            // Setup UI
            if (recordButton != null)
            {
                recordButton.onClick.AddListener(ToggleRecording);
            }

            // Runs after the recorder is chosen, so the button starts out reading Record and the
            // status shows the recorder's initial State.
            UpdateUI();

            // Show encoder information
            Debug.Log($"Hardware encoding available: {ScreenRecorderPlugin.IsHardwareEncodingAvailable()}");
            string[] encoders = ScreenRecorderPlugin.GetAvailableEncodersArray();
            Debug.Log($"Available encoders: {string.Join(", ", encoders)}");
        }

        private void OnDestroy()
        {
            if (activeRecorder != null)
            {
                activeRecorder.OnRecordingComplete -= OnRecordingComplete;
                activeRecorder.OnRecordingError -= OnRecordingError;
                activeRecorder.OnFrameCaptured -= OnFrameCaptured;
            }
        }

        /// <summary>
        /// Toggle recording on/off
        /// </summary>
        public void ToggleRecording()
        {
            if (activeRecorder == null)
            {
                Debug.LogError("No recorder assigned!");
                return;
            }

            // The recorder's own IsRecording flag decides the direction, so the button, the R key
            // and any other caller stay in step without a separate local flag.
            if (activeRecorder.IsRecording)
            {
                StopRecording();
            }
            else
            {
                StartRecording();
            }
        }

        /// <summary>
        /// Start recording
        /// </summary>
        public void StartRecording()
        {
            if (activeRecorder == null) return;

            // Audio playback and the UI refresh happen only when the recorder reports a successful
            // start; on failure only the error is logged.
            bool success = activeRecorder.StartRecording();

            if (success)
            {
                Debug.Log("Recording started!");
                UpdateUI();
                if (audioSource != null)
                    audioSource.Play();
            }
            else
            {
                Debug.LogError("Failed to start recording");
            }
        }

        /// <summary>
        /// Stop recording
        /// </summary>
        public void StopRecording()
        {
            if (activeRecorder == null) return;

            // UpdateUI runs right after the stop request, and the completion and error handlers
            // refresh it again once the recorder reports the outcome.
            activeRecorder.StopRecording();
            Debug.Log("Stopping recording...");
            UpdateUI();
            if (audioSource != null)
                audioSource.Stop();
        }

        private void OnRecordingComplete(string videoPath)
        {
            Debug.Log($"Recording saved to: {videoPath}");

            // This is the only place lastSavedPathText is written, so it keeps showing the
            // previous path until the next recording completes.
            if (lastSavedPathText != null)
            {
                lastSavedPathText.text = $"Saved: {videoPath}";
            }

            UpdateUI();
        }

        private void OnRecordingError(string error)
        {
            Debug.LogError($"Recording error: {error}");
            UpdateUI();
        }

        private void OnFrameCaptured(int frameCount)
        {
        }

        private void UpdateUI()
        {
            if (activeRecorder == null) return;

            // Update record button text
            if (recordButton != null)
            {
                // Takes the first Text found on the button or its children, so the label should be
                // the only Text under the button.
                Text buttonText = recordButton.GetComponentInChildren<Text>();
                if (buttonText != null)
                {
                    buttonText.text = activeRecorder.IsRecording ? "Stop" : "Record";
                }
            }

            // Update status text
            if (statusText != null)
            {
                statusText.text = $"{activeRecorder.State}";
            }
        }

        private void Update()
        {
            // Keyboard shortcut
            if (Input.GetKeyDown(KeyCode.R))
            {
                // The R shortcut is checked before the null guard, so with no recorder every press
                // logs the error from ToggleRecording.
                ToggleRecording();
            }

            if (activeRecorder == null)
            {
                return;
            }

            if (activeRecorder.IsRecording)
            {
                // Update recording info
                if (frameCountText != null)
                {
                    frameCountText.text = $"Frames: {activeRecorder.FrameCount}";
                }
                if (fpsText != null)
                {
                    // F1 formats with one decimal place, e.g. 29.97 is shown as FPS: 30.0.
                    fpsText.text = $"FPS: {activeRecorder.RecordingFPS:F1}";
                }
                if (timeText != null)
                {
                    timeText.text = $"{activeRecorder.ElapsedTimeFormatted}";
                }
            }
            else
            {
                // Labels are reset only in the Idle state; any other non-recording state leaves
                // the last frame, FPS and time values on screen.
                switch (activeRecorder.State)
                {
                    case RecordingState.Idle:
                        if (frameCountText != null)
                        {
                            frameCountText.text = "Frames: 0";
                        }
                        if (fpsText != null)
                        {
                            fpsText.text = "FPS: --";
                        }
                        if (timeText != null)
                        {
                            timeText.text = "00:00";
                        }
                        break;
                }
            }
        }
    }
}
