/*
 * Previews a playlist through a timeline player that draws into a hosted picture box. On load the
 * window subscribes to RefreshTimetable messages, builds a timeline story from the playlist items
 * sorted by start time, opens and pauses the player, and then creates a 60 ms timer. Each tick
 * turns the player's current frame into seconds through GetFps and moves the slider as a
 * percentage of the playlist duration. Dragging the slider reverses that conversion to seek. The
 * button icon and isPlaying track the play state together, and closing the window releases the
 * player and the host.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.DwayneNeed.Interop;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices.JavaScript;
using System.Windows;
using System.Windows.Input;
using Visibility = System.Windows.Visibility;
using IIAService.ServiceModel;
using IIAService.Service;
using System.IO;
using Wpf.Ui.Common;
using System.Diagnostics.Contracts;
using System.Security.Policy;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Threading;
using log4net;
using Microsoft.AspNetCore.Http;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// PlayListPreViewWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PlayListPreViewWindow : Window
    {
        /// <summary>
        /// Handles passed to the player's AddOutput after Open and before the first Pause. Set this
        /// before the window loads, or they are never added.
        /// </summary>
        public List<nint> AvDataInputList { get; set; }
        private TimelineService timelineService = TimelineService.Instance;
        private DispatcherTimer timer;
        private IIATimelinePlayer iIATimelinePlayer;
        private PlayItemInformation playItemInformation;
        private PlayListContents playListContents;
        private bool isPlaying = false;
        //判断是否为鼠标拖拽进度条
        private bool isSliderEdit = false;
        /// <summary>
        /// Last frame sent to Seeking, so repeated ValueChanged events that land on the same frame
        /// do not seek again.
        /// </summary>
        private int preFrame = 0;
        /// <summary>
        /// Width divided by height of the active video format. InitMediaPlayer and
        /// previewContainer_SizeChanged each recompute it before sizing the picture box.
        /// </summary>
        private double aspectRatio;
        private string PlayListContentId = String.Empty;
        private VideoFormat _videoFormat;        
        /// <summary>
        /// ResolutionRatio does not override equality, so this dictionary is only iterated. Each
        /// key is matched by cross-multiplying against the stream resolution.
        /// </summary>
        private Dictionary<ResolutionRatio, ReducedResolution> dicResolution = new Dictionary<ResolutionRatio, ReducedResolution>()
        {
            //16:9 
            { new ResolutionRatio(){ RatioWidth = 16, RatioHeight = 9 },
                new ReducedResolution(){ Width = 640, Height = 360 }
            },
            //16:10
            {  new ResolutionRatio(){ RatioWidth = 16, RatioHeight = 10 },
                new ReducedResolution(){ Width = 640, Height = 400 }
            },
            //4:3
            {  new ResolutionRatio(){ RatioWidth = 4, RatioHeight =3 },
                new ReducedResolution(){ Width = 480, Height = 360 }
            },
            //5:4
            {  new ResolutionRatio(){ RatioWidth = 5, RatioHeight = 4 },
                new ReducedResolution(){ Width = 500, Height = 400 }
            }
        };

        public class ResolutionRatio
        {

            /// <summary>
            /// 宽ratio
            /// </summary>
            public int RatioWidth;

            /// <summary>
            ///  高ratio
            /// </summary>
            public int RatioHeight;
        }

        public class ReducedResolution
        {

            /// <summary>
            /// 预览宽度
            /// </summary>
            public int Width;

            /// <summary>
            /// 预览高度
            /// </summary>
            public int Height;
        }

        /// <summary>
        /// This constructor leaves PlayListContentId as String.Empty, and InitMediaPlayer then asks
        /// for the contents of that empty id.
        /// </summary>
        public PlayListPreViewWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every RefreshTimetable message. If any item of this playlist has lost its source
        /// file, playback pauses, an error shows and the window closes. The check stops at the
        /// first missing item.
        /// </summary>
        private void UpdateMediaContent()
        {
            CmsDataManager.Default.PlayListList.ForEach((PlayListContents list) =>
            {
                if (list.ContentsId == PlayListContentId)
                {
                    foreach (PlayItemInformation Item in list.PlayItemList)
                    {
                        if (!File.Exists(Item.SourcePath))
                        {
                            if (iIATimelinePlayer != null)
                            {
                                iIATimelinePlayer.Pause();
                            }
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_PlayPathErrorCode, "", "");
                            Close();
                            // This return leaves only the lambda for the current list. ForEach
                            // still visits the remaining lists.
                            return;
                        }
                    }
                }
            });
        }

        public PlayListPreViewWindow(string PlayListContentId)
        {
            InitializeComponent();
            this.PlayListContentId = PlayListContentId;
        }

        private void Init()
        {
            timer = new DispatcherTimer();
            // A 60 ms interval moves the slider about 16 times a second.
            timer.Interval = new TimeSpan(0, 0, 0, 0, 60);
            timer.Tick += Timer_Tick;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Example: frame 90 at 30 fps is 3 s, and with DurationD 12 the slider goes to 25.
            // Setting Value raises ValueChanged with isSliderEdit false, and that is where the end
            // of playback is caught.
            double currentTime = iIATimelinePlayer.GetCurrentFrame() / GetFps();
            playerSlider.Value = currentTime / playListContents.DurationD * 100;
        }

        /// <summary>
        /// The playlist shown and whether it plays: the web API's local preview reports both.
        /// </summary>
        public string PlayListId => PlayListContentId;
        public bool IsPlaying => isPlaying;

        /// <summary>
        /// Plays from the web API as the play button does; only a paused or stopped player starts.
        /// </summary>
        public void Play()
        {
            if (!isPlaying && iIATimelinePlayer != null)
            {
                PlayOrPause_Click(btnPlayOrStop, null);
            }
        }

        private void PlayOrPause_Click(object sender, RoutedEventArgs e)
        {
            // The icon is the play state: Play24 means the player is paused or stopped.
            if (btnPlayOrStop.Icon == SymbolRegular.Play24)
            {
                // At the last frame (current + 1 equals duration), the player stops and the slider
                // rewinds, so playing again starts from the beginning.
                if (iIATimelinePlayer.GetDurationFrame() == iIATimelinePlayer.GetCurrentFrame() + 1)
                {
                    iIATimelinePlayer.Stop();
                    playerSlider.Value = 0;
                }
                btnPlayOrStop.Icon = SymbolRegular.Pause24;
                if (!iIATimelinePlayer.Play())
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode, "", "");
                    return;
                }
                timer.Start();
                isPlaying = true;
            }
            else
            {
                btnPlayOrStop.Icon = SymbolRegular.Play24;
                iIATimelinePlayer.Pause();
                timer.Stop();
                isPlaying = false;
            }
        }

        private void InitMediaPlayer(string PlayListContentId)
        {
            iIATimelinePlayer = timelineService.CreateIIATimelinePlayer();
            PlayListContents nowPlayListContents = (PlayListContents)CmsDataManager.Default.GetContents(PlayListContentId);
            this.playListContents = nowPlayListContents;
            // Sorting puts the earliest item first. Its media decides the video format in the
            // 3D-sim case, and it becomes playItemInformation, which GetFps checks.
            List<PlayItemInformation> playItems = nowPlayListContents.PlayItemList.OrderBy((it) => it.PlayBackStaTime).ToList();
            if (playItems == null || playItems.Count <= 0)
            {
                playerSlider.IsEnabled = false;
                btnStop.IsEnabled = false;
                btnPlayOrStop.IsEnabled = false;
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode, "", "");
                // Close is queued rather than called, because this runs inside Window_Loaded. Init
                // still runs after this return.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Close();
                }));
                return;
            }
            IIATimelineMediaContent mediaContent = CmsDataManager.Default.GetIIATimelineMediaContent(playItems[0].MediaId);

            //Timeline  const VideoFormat 
            this._videoFormat = default(VideoFormat);

            IIAMainWindowViewModel mainWindowViewModel = IntegratedImageAdjust.App.GetService<IIAMainWindowViewModel>();
            // With the main window's 3D simulation shown, the first item's native format is used;
            // otherwise the fixed preview format is used.
            if (null != mainWindowViewModel && mainWindowViewModel.IsShow3DSim)
            {
                _videoFormat = mediaContent.MediaVideoInfo.videoFormat;
            }
            else
            {
                _videoFormat = MediaFileHelper.PreviewVideoFormat;
            }
            IIATimelineStory story = timelineService.CreateIIATimelineStory();
            story.Clear();
            foreach (PlayItemInformation pi in playItems)
            {
                IIATimelineMediaContent iIATimelineMediaContent = CmsDataManager.Default.GetIIATimelineMediaContent(pi.MediaId);
                //首個素材調用N次
                IIATimelineAVItem iIATimelineAVItem = TimelineService.Instance.CreateIIATimelineItem(iIATimelineMediaContent, _videoFormat, MediaFileHelper.TagetAudioFormat, pi.PlayBackStaTime * 1000, (pi.PlayBackStaTime + pi.Duration) * 1000);
                if (null != iIATimelineAVItem)
                {
                    story.AddAVLayerItem(iIATimelineAVItem);
                }
            }
            //End 目前完成一组VideoFormat

            story.FixTimelineItem();

            playItemInformation = playItems[0];

            //时间轴
            var videoFormat = this._videoFormat;
            aspectRatio = videoFormat.Resolution.Width / (double)(videoFormat.Resolution.Height);
            var outpktVideoWidth = videoFormat.Resolution.Width;
            var outpktVideoHeighth = videoFormat.Resolution.Height;
            var width = previewContainer.ActualWidth;
            var height = previewContainer.ActualHeight;
            var showRatio = width / height;

            
            DpiScale dpiScale = VisualTreeHelper.GetDpi(this);
            // The box fits the container. When the container is relatively narrower than the
            // video, the width is filled. Example at DPI scale 1: an 800x600 container (1.33) with
            // 16:9 video (1.78) gives 800x450.
            if (showRatio <= aspectRatio)
            {
                previewPicBox.Width = (int)(width * dpiScale.DpiScaleX);
                previewPicBox.Height = (int)(width / aspectRatio * dpiScale.DpiScaleX);
            }
            else
            {
                previewPicBox.Height = (int)(height);
                previewPicBox.Width = (int)(height * aspectRatio);
            }

            //因为各码流之间的分辨率比例不同，为了让预览窗口均可以容纳各种比例的分辨率，这里将视频分辨率做一下缩减。
            //通过检索预置的分辨率比例集合，找到与当前码流相同比例的缩减比例，并将当前码流的分辨率设置为缩小预定倍数后的分辨率。
            //以此来实现支持各比例分辨率的在同一窗口预览播放。
            foreach (var list in dicResolution)
            {
                // Cross-multiplication avoids division. 1920x1080 matches 16:9 because 1920*9 =
                // 1080*16 = 17280, and it becomes 640x360. Streams 1000 pixels wide or narrower
                // are left unchanged.
                if ((outpktVideoWidth * list.Key.RatioHeight == outpktVideoHeighth * list.Key.RatioWidth) && (videoFormat.Resolution.Width > 1000))
                {
                    videoFormat.Resolution.Width = list.Value.Width;
                    videoFormat.Resolution.Height = list.Value.Height;
                }
            }

            bool IsChecked = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
            // The player renders into the picture box's window handle. The code-setting checkbox
            // from the playlist settings is passed as the last argument.
            if (!iIATimelinePlayer.Open(previewPicBox.Handle, _videoFormat, MediaFileHelper.TagetAudioFormat, story , IsChecked))
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode, "", "");
                return;
            }

            Thread.Sleep(35);

            if (AvDataInputList != null)
            {
                foreach (var avData in AvDataInputList)
                {
                    iIATimelinePlayer.AddOutput(avData);
                }
            }

            //---------------------------------------------------------
            if (!iIATimelinePlayer.Pause())
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode, "", "");
                return;
            }

            //确保播放器状态为pause(2)
            while (iIATimelinePlayer.GetdwStatus() != (uint)IIAService.Service.sharing_state_type_t.state_type_pause)
            {
                Thread.Sleep(10);
            }
            // The video area appears only once the player is paused on its first frame.
            playerAirSpace.Visibility = Visibility.Visible;
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The timer stops so its ticks do not move the slider while the user holds it. Each
            // drag is bracketed by BeginSeeking and EndSeeking.
            isSliderEdit = true;
            iIATimelinePlayer.BeginSeeking();
            timer.Stop();
        }

        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            isSliderEdit = false;
            iIATimelinePlayer.EndSeeking();
            // The timer restarts whether or not playback was running before the drag.
            timer.Start();
        }

        /// <summary>
        /// Frames per second of _videoFormat, for example 30000/1001 ≈ 29.97. It returns 30 when
        /// the scale is 0 or no playlist item is loaded yet.
        /// </summary>
        private double GetFps()
        {
            if (playItemInformation != null)
            {
                if (_videoFormat.FrameRate.Scale == 0)
                {
                    return 30;
                }
                else
                {
                    return (double)_videoFormat.FrameRate.Frame / _videoFormat.FrameRate.Scale;
                }
            }
            return 30;
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            playerAirSpace.Visibility = Visibility.Visible;
            // Stop followed by Pause leaves the player paused at the start, the same state
            // InitMediaPlayer produces. The slider is then reset to 0.
            iIATimelinePlayer.Stop();
            btnPlayOrStop.Icon = SymbolRegular.Play24;
            Thread.Sleep(200);
            iIATimelinePlayer.Pause();
            timer.Stop();
            playerSlider.Value = 0;
            isPlaying = false;
        }

        //预览窗口播放的滑块调整
        private void playerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //Slider滑动
            if (isSliderEdit)
            {
                //Slider移动位置对应的帧 = Slider的比例值 / 100 * 视频总长 * 帧率
                int currentFrame = (int)((playerSlider.Value / 100) * playListContents.DurationD * GetFps());
                if (preFrame != currentFrame)
                {
                    // At 100 % the computed frame equals the frame count, one past the last index.
                    // For example, 10 s at 30 fps gives 300, which is stepped back to 299.
                    if (playerSlider.Value == 100)
                    {
                        currentFrame -= 1;
                    }
                    iIATimelinePlayer.Seeking(currentFrame);
                    preFrame = currentFrame;
                }
            }
            else if (iIATimelinePlayer.GetDurationFrame() == iIATimelinePlayer.GetCurrentFrame() + 1)
            {
                btnPlayOrStop.Icon = SymbolRegular.Play24;
                iIATimelinePlayer.Pause();
                timer.Stop();
                isPlaying = false;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The timer stops first so no tick queries the player after it is closed. The host and
            // its child are released after the player.
            timer.Stop();
            iIATimelinePlayer.Close();
            iIATimelinePlayer.Dispose();
            previewContainer.Child.Dispose();
            previewContainer.Child = null;
            previewContainer.Dispose();
            previewContainer = null;
            playerAirSpace.IsOutputRedirectionEnabled = false;
            playerAirSpace = null;
        }

        /// <summary>
        /// Resizing always uses the preview format's ratio, not _videoFormat. DPI scaling applies
        /// to both branches here.
        /// </summary>
        private void previewContainer_SizeChanged()
        {
            DpiScale dpiScale = VisualTreeHelper.GetDpi(this);
            VideoFormat videoFormat = MediaFileHelper.PreviewVideoFormat;
            aspectRatio = videoFormat.Resolution.Width / (double)(videoFormat.Resolution.Height);
            var width = previewContainer.ActualWidth;
            var height = previewContainer.ActualHeight;
            var showRatio = width / height;
            //WindownsFormsHost
            if (showRatio <= aspectRatio)
            {
                previewPicBox.Width = (int)(width * dpiScale.DpiScaleX);
                previewPicBox.Height = (int)(width / aspectRatio * dpiScale.DpiScaleX);
            }
            else
            {
                previewPicBox.Height = (int)(height * dpiScale.DpiScaleX);
                previewPicBox.Width = (int)(height * aspectRatio * dpiScale.DpiScaleX);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           
            // The subscription comes before the player is built, and Window_Unloaded removes it.
            // Init runs after InitMediaPlayer, so timer is null while the player opens.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshTimetable, (o, m) =>
            {
                this.UpdateMediaContent();
            });

            InitMediaPlayer(PlayListContentId);
            Init();
        }

        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The picture box is hidden while it is resized and shown again afterwards.
            previewPicBox.Visible = false;
            this.previewContainer_SizeChanged();
            previewPicBox.Visible = true;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshTimetable);
        }
    }
}
