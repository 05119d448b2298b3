/*
 * Drives one shared playback cursor for several playlists laid side by side on playListTimeLine,
 * keeping three things in step: a VirtualPlayer clock, an optional master timeline player that
 * renders the previewed playlist into a PlaySyncViewItemControl's picture box, and the selected,
 * server-connected Fmp devices of each group on the timeline. Each transport action follows the
 * same pattern: stop the 60 ms tick timer and pause the local players, send the Fmp devices a
 * seek, play or pause in microseconds, and seek the virtual and master players to the matching
 * frame. When any Fmp target exists, local resumption is deferred behind a modal progress ring for
 * a few seconds. ReadyMedia must succeed (setting IsReady) before seeks or playback use the
 * players, and Timer_Tick then moves the cursor from whichever clock is authoritative and detects
 * the end. Messenger handlers registered on Loaded add or remove playlists, change the previewed
 * control and request a pause.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.CMS.CMSControls;
using LorviZa.Views.Windows;
using static System.Net.Mime.MediaTypeNames;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// PlaySyncTimeAxis.xaml 的互動邏輯
    /// </summary>
    public partial class PlaySyncTimeAxis : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Cursor saved in OnCursorDwon before the resize cursor is shown, and put back in
        /// OnCursorUp.
        /// </summary>
        private Cursor defaultCursor;
        /// <summary>
        /// Created once by StartDRCommndCallBackTimer; every 100 ms it hands control to
        /// CmsDataManager.Default.DRCommndCallBackTimeUITimerProcess, independently of playback.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dRCommndCallBackTimeUITimer;
        /// <summary>
        /// Playback tick (60 ms, about 16 per second) that runs Timer_Tick; started whenever local
        /// playback starts or resumes and stopped on pause, end, cursor drag, playlist removal and
        /// unload.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer;
        /// <summary>
        /// Set by ReadyMedia once the master timeline is built and the virtual player is sized;
        /// cleared when a new preview control arrives or a playlist removal leaves the virtual
        /// player in charge, so the next transport command calls ReadyMedia again.
        /// </summary>
        private bool IsReady = false;
        /// <summary>
        /// True from PlayMedia until pause or end; during a seek it stays true so the resume step
        /// restarts the players and SendFmpSeek sends play rather than seek commands.
        /// </summary>
        private bool isPlaying = false;
        /// <summary>
        /// Set on cursor-down when the media is ready or playing, and cleared on cursor-up;
        /// OnCursorMove only acts while it is set.
        /// </summary>
        private bool isCursorDown = false;
        /// <summary>
        /// Set when playback reaches its end; the next play starts over from 0, and Previous
        /// returns to the start of the current item instead of the one before.
        /// </summary>
        private bool isPlayEnd = false;
        /// <summary>
        /// Loop mode: the virtual player then runs up to MaxTimeline, and master and Fmp positions
        /// wrap modulo the playlist length instead of being clamped to its last frame.
        /// </summary>
        public bool isLoopPlay = false;
        /// <summary>
        /// Last frame time that Timer_Tick pushed to the cursor from the master player, so an
        /// unchanged frame does not set the cursor again.
        /// </summary>
        private double currentTime = 0;
        /// <summary>
        /// In loop mode this is also the end of the run: a cursor at 36000 s or beyond stops
        /// playback and disables fast forward.
        /// </summary>
        private double MaxTimeline = 36000;//大timeline的區間 固定10個小時 
        /// <summary>
        /// Plays the previewed playlist; recreated by ReadyMedia when null and closed by
        /// RemoveItemFromDic.
        /// </summary>
        private IIAService.ServiceModel.IIATimelinePlayer masterPlayer;
        /// <summary>
        /// Holds the AV items built by ReadyMedia; cleared before every rebuild and on
        /// RemoveItemFromDic.
        /// </summary>
        private IIAService.ServiceModel.IIATimelineStory masterTimelineStroy;
        /// <summary>
        /// Items added to masterTimelineStroy, kept so they can be disposed before the story is
        /// rebuilt or the master player is closed.
        /// </summary>
        private List<IIAService.ServiceModel.IIATimelineAVItem> timelineItems = new List<IIAService.ServiceModel.IIATimelineAVItem>();
        private LorviZa.Model.PlayListContents masterPlaylist;//正在播的PlayListContents
        /// <summary>
        /// maxPlaylist is recomputed whenever the timeline changes, as the entry with the largest
        /// Duration; masterPlaylist is read from playSyncViewItemControl.DataView in ReadyMedia.
        /// </summary>
        private LorviZa.Model.PlayListContents maxPlaylist;//最長的PlayListContents
        /// <summary>
        /// Clock that runs for maxPlaylist.Duration, or MaxTimeline when looping; its time moves
        /// the cursor whenever HasVitualPlayer is true, and its frame is the target for master
        /// seeks.
        /// </summary>
        private LorviZa.Utilities.VirtualPlayer virtualPlayer;
        /// <summary>
        /// Previewed control set by the ReadyMultiPlaylistPlaying message and cleared by
        /// CancelMultiPlaylistPlaying; while it is null the master player is not driven and the
        /// virtual player is the only clock.
        /// </summary>
        private PlaySyncViewItemControl playSyncViewItemControl;
        /// <summary>
        /// Frame that Timer_Tick treats as the current one; within 5 frames of the master's end it
        /// only follows the master while the master's frame keeps changing.
        /// </summary>
        private long TickCheckCurrentFrame = 0;
        private int TickFrameCheckTimeIndex = 0;
        /// <summary>
        /// Number of unchanged ticks allowed near the end: after more than 30 (about 1.9 s at 60
        /// ms) the frame is forced to the last one so the end check fires.
        /// </summary>
        private int TickFrameCheckTimeCount = 30;
        /// <summary>
        /// Sets up the commands, the master player and story, the playback timer and the virtual
        /// player; timeline wiring and messenger registration wait for Loaded.
        /// </summary>
        public PlaySyncTimeAxis()
        {
            InitializeComponent();

            Loaded += PlaySyncTimeAxis_Loaded;
            Unloaded += PlaySyncTimeAxis_Unloaded;
            
            PrevisousPlayCommand = new RelayCommand(ExecutePrevisousPlayCommand);
            RewindPlayCommand = new RelayCommand(ExecuteRewindPlayCommand);
            PlayCommand = new RelayCommand(ExecutePlayCommand);
            PausePlayCommand = new RelayCommand(ExecutePausePlayCommand);
            FastForwardPlayCommand = new RelayCommand(ExecuteFastForwardPlayCommand);
            NextPlayCommand = new RelayCommand(ExecuteNextPlayCommand);
            LoopPlayCommand = new RelayCommand(ExecuteLoopPlayCommand);
            FitMediaScreenCommand = new RelayCommand(ExecuteFitMediaScreenCommand);

            // Created up front so loop mode can be set on the player before any media is prepared;
            // ReadyMedia only recreates them if they are null.
            this.masterPlayer = IIAService.Service.TimelineService.Instance.CreateIIATimelinePlayer();
            this.masterTimelineStroy = IIAService.Service.TimelineService.Instance.CreateIIATimelineStory();
            timer = new System.Windows.Threading.DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 60) };
            timer.Tick += Timer_Tick;
            this.virtualPlayer = new VirtualPlayer();

            // Runs from construction onward, independently of Loaded and of playback.
            StartDRCommndCallBackTimer();
        }

        #region "控制項"
        /// <summary>
        /// Returns the control to a stopped, ended state: the tick stops, the virtual clock goes to
        /// 0, the master player is closed and its items disposed, the cursor goes to 0 and
        /// listeners are told playback is off. With isPlayEnd set, the next play starts from 0.
        /// </summary>
        private void PlaySyncTimeAxis_Unloaded(object sender, RoutedEventArgs e)
        {
            timer?.Stop();
            this.virtualPlayer.SeekTime(0);
            this.virtualPlayer.Stop();
            this.IsShowPlayBtn = true;
            this.isPlaying = false;
            this.isPlayEnd = true;
            this.IsPlayed = true;
            RemoveItemFromDic();
            this.playListTimeLine.SetCursorTime(0);
            SendInfoAboutEnableGroup(false);
        }

        //記錄執行順序時間
        private void StartDRCommndCallBackTimer()
        {
            // The timer is built and its Tick handler attached only once, so calling this again
            // restarts it without adding a second handler.
            if (dRCommndCallBackTimeUITimer == null)
            {
                dRCommndCallBackTimeUITimer = new System.Windows.Threading.DispatcherTimer();
                dRCommndCallBackTimeUITimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                dRCommndCallBackTimeUITimer.Tick += new EventHandler(DRCommndCallBackTimeUITimerProcess);
            }
            dRCommndCallBackTimeUITimer.Start();
        }

        private void DRCommndCallBackTimeUITimerProcess(object? sender, EventArgs e)
        {
            CmsDataManager.Default.DRCommndCallBackTimeUITimerProcess();
        }

        private void StopDRCommndCallBackTimer()
        {
            if (dRCommndCallBackTimeUITimer != null)
            {
                dRCommndCallBackTimeUITimer.Stop();
            }
        }


        /// <summary>
        /// Each tick picks the authoritative frame, moves the cursor, updates the first/last button
        /// flags and detects the end, which in non-loop mode is the last master frame or
        /// maxPlaylist.Duration, and in loop mode is MaxTimeline.
        /// </summary>
        private void Timer_Tick(object? sender, EventArgs e)
        {
            double frameTime = 0;
            //如果不是同一個 就要看virtualPlayer的currentframe  Ex : MaxTimeline
            if (playSyncViewItemControl != null && maxPlaylist?.ContentsId == masterPlaylist?.ContentsId)
            {
                var currentFrame = masterPlayer.GetCurrentFrame();
                long durationFrame = masterPlayer.GetDurationFrame();
                // Stall check near the end: with durationFrame 300 and the master stuck on frame
                // 296 (296 is within 5 frames of 300), the index grows by one each tick; after 31
                // unchanged ticks TickCheckCurrentFrame becomes 299, and 299 + 1 == 300 ends
                // playback below.
                if ((durationFrame - currentFrame) < 5)
                {
                    if (currentFrame != TickCheckCurrentFrame)
                    {
                        TickFrameCheckTimeIndex = 0;
                        TickCheckCurrentFrame = currentFrame;
                    }
                    else
                    {
                        TickFrameCheckTimeIndex = TickFrameCheckTimeIndex + 1;
                    }

                    if (TickFrameCheckTimeIndex > TickFrameCheckTimeCount)
                    {
                        TickCheckCurrentFrame = (durationFrame - 1);
                    }
                }
                else
                {
                    // Away from the end the check resets and the master's frame is taken as it is.
                    TickFrameCheckTimeIndex = 0;
                    TickCheckCurrentFrame = currentFrame;
                }
                // Frame to seconds, for example 150 frames at 30 fps gives 5.0 s.
                frameTime = (TickCheckCurrentFrame / (double)MediaFileHelper.GetFps());
            }
            else
            {
                // In this branch frameTime stays 0; the cursor then comes from the virtual player,
                // since HasVitualPlayer is true whenever this branch runs.
                TickCheckCurrentFrame = this.virtualPlayer.GetCurrentFrame();
                TickFrameCheckTimeIndex = 0;
            }
                
            // Read before the cursor is moved, so the end checks below compare the previous tick's
            // position.
            var cursorTime = this.playListTimeLine.GetCursorTime();
            if (isLoopPlay)
            {
                var vitTime = this.virtualPlayer.GetCurrentTime();
                this.playListTimeLine.SetCursorTime(vitTime);
            }
            else
            {
                // Without loop, when the virtual player drives and is not running, it is restarted
                // from the current cursor before its time is read.
                if (HasVitualPlayer())
                {
                    if (!this.virtualPlayer.IsRunning())
                    {
                        this.virtualPlayer.SeekTime(cursorTime);
                        this.virtualPlayer.Play();
                    }

                    var vitTime = this.virtualPlayer.GetCurrentTime();
                    this.playListTimeLine.SetCursorTime(vitTime);
                }
                else if (this.currentTime != frameTime)
                {
                    this.playListTimeLine.SetCursorTime(frameTime);
                    this.currentTime = frameTime;
                }
            }

            MediaButtonContral(TickCheckCurrentFrame);

            if (!isLoopPlay)
            {
                bool existMediaEnd = false;
                if (!HasVitualPlayer())
                {
                    // Master path: the end is reached when the frame is the last one, so that
                    // duration frames == frame + 1.
                    existMediaEnd = (masterPlayer?.GetDurationFrame() == (TickCheckCurrentFrame + 1));
                }
                else
                {
                    var currCursorTime = cursorTime;
                    // Virtual path: the end is reached once the cursor reaches the longest
                    // playlist's duration.
                    existMediaEnd = (currCursorTime >= (maxPlaylist?.Duration ?? null));
                }

                if (existMediaEnd)
                {
                    // End of playback: the play button is shown again, the players pause or stop,
                    // the tick stops and listeners are told playback is off.
                    this.IsShowPlayBtn = true;
                    this.isPlaying = false;
                    this.isPlayEnd = true;
                    this.IsPlayed = true;

                    if (playSyncViewItemControl != null)
                    {
                        masterPlayer?.Pause();
                    }

                    this.virtualPlayer.Stop();

                    timer.Stop();

                    SendInfoAboutEnableGroup(false);

                    return;
                }
            }
            else //loop
            {
                // Loop mode only ends at MaxTimeline; the Fmp devices are then told to pause at
                // the cursor position in microseconds.
                if (cursorTime >= MaxTimeline)
                {
                    this.virtualPlayer.Stop();
                    timer.Stop();
                    if (playSyncViewItemControl != null)
                    {
                        masterPlayer?.Pause();
                    }

                    this.IsShowPlayBtn = true;
                    this.isPlaying = false;
                    this.isPlayEnd = true;
                    this.IsPlayed = true;

                    SendInfoAboutEnableGroup(false);

                    SendFmpPause((long)cursorTime * 1000 * 1000);
                    return;
                }
            }
        }
        #endregion

        #region "control Demo"
        /// <summary>
        /// Transport commands, each created in the constructor as a RelayCommand around the
        /// matching Execute method.
        /// </summary>
        public System.Windows.Input.ICommand PrevisousPlayCommand { get; set; }
        public System.Windows.Input.ICommand RewindPlayCommand { get; set; }
        public System.Windows.Input.ICommand PlayCommand { get; set; }
        public System.Windows.Input.ICommand PausePlayCommand { get; set; }
        public System.Windows.Input.ICommand FastForwardPlayCommand { get; set; }
        public System.Windows.Input.ICommand NextPlayCommand { get; set; }
        public System.Windows.Input.ICommand LoopPlayCommand { get; set; }
        public System.Windows.Input.ICommand FitMediaScreenCommand { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Toggles loop mode and propagates it: FmpHelper and every selected Fmp are told, the
        /// timeline's loop copy area is drawn or removed, the virtual duration switches, and the
        /// master is put into the same mode and realigned to the virtual frame.
        /// </summary>
        private void ExecuteLoopPlayCommand()
        {
            this.isLoopPlay = !this.isLoopPlay;
            LorviZa.Utilities.FmpHelper.SetLoopStatus(isLoopPlay);
            SendFmpLoop(isLoopPlay);
            if (isLoopPlay == true)
            {
                this.playListTimeLine.GenerateCopyDrawObj();//設置循環拷貝區域
                // In loop mode the virtual clock can run past the playlist end up to MaxTimeline.
                this.virtualPlayer.SetDurationTime(MaxTimeline);
            }
            else
            {
                this.playListTimeLine.RemoveCopyDrawObject();//移除循環拷貝區域
                // maxPlaylist stays null until a playlist is on the timeline, so the duration is
                // kept as it is until then.
                if (maxPlaylist != null)
                {
                    this.virtualPlayer.SetDurationTime(maxPlaylist.Duration);
                }
            }
            // Re-seeking after the duration change keeps the virtual clock on the cursor.
            this.virtualPlayer.SeekTime(this.playListTimeLine.GetCursorTime());
            //切換真正播放器的資訊
            if (masterPlayer != null)
            {
                masterPlayer.SetLoopMode(isLoopPlay);
                // The master is only realigned when it is prepared (IsReady) and previewing, and
                // only if its frame differs from the virtual one.
                if (isLoopPlay && virtualPlayer != null && playSyncViewItemControl != null && IsReady)
                {
                    var vCurrentFrame = virtualPlayer.GetCurrentFrame();
                    var mCurrentFrame = this.masterPlayer.GetCurrentFrame();
                    if (vCurrentFrame != mCurrentFrame)
                    {
                        this.masterPlayer.Seek((int)vCurrentFrame);
                    }
                }

                if (isLoopPlay == false && virtualPlayer != null && playSyncViewItemControl != null && IsReady)
                {
                    long vCurrentFrame = virtualPlayer.GetCurrentFrame();
                    long mCurrentFrame = this.masterPlayer.GetCurrentFrame();
                    if (vCurrentFrame != mCurrentFrame)
                    {
                        if(mCurrentFrame >= masterPlayer.GetDurationFrame())
                        {
                            mCurrentFrame = this.masterPlayer.GetDurationFrame() - 1;
                        }

                        this.masterPlayer.Seek((int)vCurrentFrame);
                    }
                }

            }
        }

        /// <summary>
        /// Fits the timeline view to the media.
        /// </summary>
        private void ExecuteFitMediaScreenCommand()
        {
            this.playListTimeLine.FitMediaScreen();
        }

        /// <summary>
        /// Shows a modal progress ring and, after seconds, runs action(time), then closes the ring
        /// two seconds later. ShowDialog runs a nested message loop, so the dispatcher timer still
        /// fires while the caller is blocked. With (3, 0.5) the action runs at 3 s and the call
        /// returns at about 3.5 s. Callers send their Fmp command first, so the local change is
        /// applied after this delay.
        /// </summary>
        private void ShowWaitingWnd(double seconds, double two, Action<double> action, double time)
        {
            ProgressRingWnd ringWnd = new ProgressRingWnd();
            System.Windows.Threading.DispatcherTimer dtimer = new System.Windows.Threading.DispatcherTimer();
            dtimer.Interval = TimeSpan.FromSeconds(seconds);

            bool first = true;
            dtimer.Tick += (object? sender, EventArgs e) =>
            {
                if (first)
                {
                    dtimer.Interval = TimeSpan.FromSeconds(two);
                    if (action != null)
                    {
                        action(time);
                    }
                    first = false;
                }
                else
                {
                    dtimer.Stop();
                    ringWnd.Close();
                }
            };
            dtimer.Start();
            ringWnd.ShowDialog();

        }

        /// <summary>
        /// Blocks behind a modal progress ring for the given seconds only, without running
        /// anything.
        /// </summary>
        private void ShowWaitingWnd(double seconds)
        {
            ProgressRingWnd ringWnd = new ProgressRingWnd();
            System.Windows.Threading.DispatcherTimer dtimer = new System.Windows.Threading.DispatcherTimer();
            dtimer.Interval = TimeSpan.FromSeconds(seconds);

            dtimer.Tick += (object? sender, EventArgs e) =>
            {
                dtimer.Stop();
                ringWnd.Close();
            };
            dtimer.Start();
            ringWnd.ShowDialog();
        }

        /// <summary>
        /// As the edit timeline's: on to the end of the item under the cursor, where the next one starts.
        /// </summary>
        private void ExecuteNextPlayCommand()
        {
            // The item time is produced from the cursor inside FastForwardPlay, so Next goes
            // through the same seek, Fmp and wait path as fast forward.
            FastForwardPlay(time => GetPlaylistItemTime(time, true));
        }

        /// <summary>
        /// The items are those of the previewed playlist, or of the longest with none previewed, in the
        /// playlist's round the cursor is in when looping. Next gives the end of the item under the cursor
        /// (never before the cursor); previous the start of the item before it, or of its own once played to
        /// the end.
        /// </summary>
        private double GetPlaylistItemTime(double time, bool isNext)
        {
            // masterPlaylist is only set by ReadyMedia, which FastForwardPlay and RewindPlay run
            // before calling this when IsReady is false.
            var playlist = playSyncViewItemControl == null ? maxPlaylist : masterPlaylist;
            var items = playlist.PlayItemList.OrderBy(it => it.PlayBackStaTime).ToList();
            if (items.Count == 0)
            {
                return time;
            }
            // Example: looping with Duration 60 and cursor 135 gives round 120 and local time 15.
            // With items 0-10, 10-25 and 25-60, FindIndex picks 10-25; Next returns max(135, 120 +
            // 25) = 145, and Previous returns 120 + 0 = 120 (or 130 once isPlayEnd is set).
            double round = isLoopPlay && playlist.Duration != 0 ? time - time % playlist.Duration : 0;
            int index = items.FindIndex(it => it.PlayBackStaTime + it.Duration > time - round);
            // A cursor past every item (possible without loop) counts as being on the last item.
            index = index < 0 ? items.Count - 1 : index;
            if (isNext)
            {
                return Math.Max(time, round + items[index].PlayBackStaTime + items[index].Duration);
            }
            // Math.Max keeps index 0 on the first item, so Previous then returns that item's own
            // start.
            return round + items[Math.Max(0, isPlayEnd ? index : index - 1)].PlayBackStaTime;
        }


        /// <summary>
        /// Applies a forward seek locally after the Fmp seek (possibly after the waiting window):
        /// virtual and master seek, the cursor is clamped to the longest duration, the buttons
        /// update and FSNoLoopEnd either ends playback or resumes it.
        /// </summary>
        private void Forward15SecondNoLoop(double time)
        {
            this.virtualPlayer.SeekTime(time);

            long frame = 0;
            if (playSyncViewItemControl != null)
            {
                // Past the previewed playlist's end, the master is parked on its last frame.
                if(time >= masterPlaylist.Duration)
                {
                    frame = masterPlayer.GetDurationFrame();
                    masterPlayer?.Seek((int)frame - 1);
                }
                else
                {
                    // Seconds to frames in decimal, for example 12.5 s at 30 fps gives 375.
                    frame = (long)((decimal)time * (decimal)MediaFileHelper.GetFps());
                    masterPlayer?.Seek((int)frame);
                }
            }

            // Cursor clamped to the longest playlist: with Duration 60, a target of 70 shows 60.
            CurrentCursorTime = TimeSpan.FromSeconds(time > maxPlaylist.Duration ? maxPlaylist.Duration : time);
            this.playListTimeLine.SetCursorTime(time > maxPlaylist.Duration ? maxPlaylist.Duration : time);

            // The frame is taken from the unclamped time, so a target beyond the end yields a
            // frame beyond the duration and MediaButtonContral disables fast forward.
            frame = (long)((decimal)time * (decimal)MediaFileHelper.GetFps());
            MediaButtonContral(frame);

            FSNoLoopEnd(time);
        }

        /// <summary>
        /// Finishes a forward seek in either mode: at or past the limit (maxPlaylist.Duration
        /// without loop, MaxTimeline with it) it enters the ended state; otherwise the players are
        /// resumed only if playback was running before the seek.
        /// </summary>
        private void FSNoLoopEnd(double time)
        {
            if (isLoopPlay == false)
            {
                if (time >= maxPlaylist.Duration)
                {
                    if (playSyncViewItemControl != null)
                    {
                        masterPlayer?.Pause();
                    }
                    isPlayEnd = true;
                    timer.Stop();
                    virtualPlayer.Stop();
                    IsShowPlayBtn = true;
                    isPlaying = false;
                    IsPlayed = true;
                }
                else
                {
                    if (isPlaying)
                    {
                        timer.Start();
                        virtualPlayer.Play();
                        if (playSyncViewItemControl != null)
                        {
                            masterPlayer?.Play();
                        }
                    }
                }

            }
            else // isLoopPlay == true
            {
                if (time >= MaxTimeline)
                {
                    if (playSyncViewItemControl != null)
                    {
                        masterPlayer.Pause();
                    }
                    isPlayEnd = true;
                    timer.Stop();
                    virtualPlayer.Stop();
                    IsShowPlayBtn = true;
                    isPlaying = false;
                    IsPlayed = true;
                }
                else
                {
                    if (isPlaying)
                    {
                        timer.Start();
                        virtualPlayer.Play();
                        if (playSyncViewItemControl != null)
                        {
                            masterPlayer?.Play();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a forward seek in loop mode: the master frame wraps modulo the previewed
        /// playlist (or the longest without a preview). For example, Duration 40, time 95 at 30 fps
        /// gives 15 s, which is frame 450. Reaching MaxTimeline clamps the cursor there and ends
        /// playback.
        /// </summary>
        private void Forward15SecondLoop(double time)
        {
            this.virtualPlayer.SeekTime(time);
            long frame = 0;
            // With a zero duration the frame stays 0; the remainder would be NaN, and converting
            // NaN to decimal throws.
            if ((playSyncViewItemControl == null ? maxPlaylist.Duration : masterPlaylist.Duration) != 0)
            {
                frame = (long)((decimal)(time % (playSyncViewItemControl == null ? maxPlaylist.Duration : masterPlaylist.Duration)) * (decimal)MediaFileHelper.GetFps());
            }

            if (playSyncViewItemControl != null)
            {
                masterPlayer.Seek((int)frame);
            }
            if (time >= MaxTimeline)
            {
                CurrentCursorTime = TimeSpan.FromSeconds(MaxTimeline);
                this.playListTimeLine.SetCursorTime(MaxTimeline);
                if (playSyncViewItemControl != null)
                {
                    masterPlayer.Pause();
                }
                isPlayEnd = true;
                timer.Stop();
                virtualPlayer.Stop();
                IsShowPlayBtn = true;
                isPlaying = false;
                IsPlayed = true;
            }
            else
            {
                CurrentCursorTime = TimeSpan.FromSeconds(time);
                this.playListTimeLine.SetCursorTime(time);
                if (isPlaying)
                {
                    timer.Start();
                    virtualPlayer.Play();
                    if (playSyncViewItemControl != null)
                    {
                        masterPlayer?.Play();
                    }
                }
            }

            // Here the wrapped frame feeds the buttons, but in loop mode MediaButtonContral only
            // looks at the cursor time.
            MediaButtonContral(frame);
        }

        private void ExecuteFastForwardPlayCommand()
        {
            // The skip is added in decimal and converted back to double.
            FastForwardPlay(time => (double)((decimal)time + Utilities.Utilities.SkipSeconds));
        }

        /// <summary>
        /// Moves the cursor, the preview and the networked players forward to the time target gives
        /// for the cursor's.
        /// </summary>
        private void FastForwardPlay(Func<double, double> target)
        {
            // With no playlist on the timeline every transport command does nothing.
            if (this.playListTimeLine.GetTimelineCollection().Count == 0)
            {
                return;
            }
            // Media is prepared lazily; if preparation fails the seek is abandoned.
            if (IsReady == false && ReadyMedia() == false)
            {
                return;
            }

            {
                double time = target(this.playListTimeLine.GetCursorTime());

                // Playing with a preview: everything pauses and the master is moved now. Because
                // isPlaying stays true, SendFmpSeek sends play commands at the new position, and
                // FSNoLoopEnd resumes locally afterwards, after the wait when Fmp targets exist.
                if (isPlaying && playSyncViewItemControl != null)
                {
                    timer.Stop();
                    virtualPlayer.Pause();
                    virtualPlayer.SeekTime(time);
                    masterPlayer?.Pause();
                    {
                        long frame = 0;
                        if (isLoopPlay == false)
                        {
                            // Without loop, a target at or past the previewed end parks the master
                            // on its last frame.
                            if (time >= masterPlaylist.Duration)
                            {
                                frame = masterPlayer.GetDurationFrame();
                                masterPlayer?.Seek((int)frame - 1);
                            }
                            else

                            {
                                // In this branch a preview exists, so this is
                                // masterPlaylist.Duration, and the modulo leaves times before the
                                // end unchanged.
                                var mTotalTime = playSyncViewItemControl == null ? maxPlaylist.Duration : masterPlaylist.Duration;
                                if (mTotalTime != 0)
                                {
                                    frame = (long)((decimal)(time % mTotalTime) * (decimal)MediaFileHelper.GetFps());
                                }

                                masterPlayer?.Seek((int)frame);
                            }
                        }
                        else
                        {
                            frame = (long)((decimal)(time % (playSyncViewItemControl == null ? maxPlaylist.Duration : masterPlaylist.Duration)) * (decimal)MediaFileHelper.GetFps());
                            masterPlayer?.Seek((int)frame);
                        }

                        // Seconds to microseconds, for example 12.5 s becomes 12,500,000.
                        SendFmpSeek(0, (long)(time * 1000.0 * 1000.0), 0);

                        this.playListTimeLine.SetCursorTime(time);
                        CurrentCursorTime = TimeSpan.FromSeconds(time);

                        MediaButtonContral(frame);


                        // With Fmp targets the local resume waits 3 s behind the progress ring;
                        // without them it happens at once.
                        if (HasCanUsedFmp() == true)
                        {
                            ShowWaitingWnd(3, 0.5, new Action<double>(FSNoLoopEnd), time);
                        }
                        else
                        {
                            FSNoLoopEnd(time);
                        }
                    }

                }
                else
                {
                    // Without a preview, or when paused, the local players are only paused here;
                    // the seek itself is applied by the Forward15 methods, after the Fmp seek.
                    if (isPlaying)
                    {
                        timer.Stop();
                        virtualPlayer.Pause();
                        if (playSyncViewItemControl != null)
                        {
                            masterPlayer?.Pause();
                        }
                    }

                    // The Fmp seek goes out first, and the local seek follows after the waiting
                    // window when Fmp targets exist.
                    SendFmpSeek(0, (long)(time * 1000.0 * 1000.0));

                    if (isLoopPlay == false)
                    {
                        if (HasCanUsedFmp() == true)
                        {
                            ShowWaitingWnd(3, 0.5, new Action<double>(Forward15SecondNoLoop), time);
                        }
                        else
                        {
                            Forward15SecondNoLoop(time);
                        }
                    }
                    else // isLoopPlay == true
                    {                        
                        if (HasCanUsedFmp() == true)
                        {
                            ShowWaitingWnd(3, 0.5, new Action<double>(Forward15SecondLoop), time);
                        }
                        else
                        {
                            Forward15SecondLoop(time);
                        }
                    }
                }
                // ShowWaitingWnd returns only after its ring closes, so the cursor read here
                // already includes the local seek.
                LorviZa.Utilities.FmpHelper.SetCursorTime(playListTimeLine.GetCursorTime());
            }
        }
        /// <summary>
        /// Pauses slightly ahead so the local and remote stops match: the target is 0.3 s past the
        /// virtual time, capped at its duration. The Fmp devices are told to pause there. With Fmp
        /// targets the virtual player keeps running under a modal ring until it reaches the target,
        /// and then everything pauses and is moved to that point. Without Fmp targets it pauses at
        /// once.
        /// </summary>
        private void ExecutePausePlayCommand()
        {

            {
                if (this.playListTimeLine.GetTimelineCollection().Count == 0)
                {
                    return;
                }
                SendInfoAboutEnableGroup(false);
                // Example: at 10.0 s with duration 60 the target is 10.3; at 59.9 it is capped at
                // 60.
                var targetPauseTime = Math.Min(this.virtualPlayer.GetDurationTime(), this.virtualPlayer.GetCurrentTime() + 0.3f);
                if (isPlaying)
                {
                    SendFmpPause((long)(targetPauseTime * 1000.0 * 1000.0));
                    ProgressRingWnd ringWnd = new ProgressRingWnd();
                    System.Windows.Threading.DispatcherTimer dtimer = new System.Windows.Threading.DispatcherTimer();
                    // Polled every 10 ms; the playback tick keeps moving the cursor meanwhile.
                    dtimer.Interval = TimeSpan.FromMilliseconds(10);
                    //fake turnaround
                    if(HasCanUsedFmp()== true)
                    {
                        dtimer.Tick += (object? sender, EventArgs e) =>
                        {
                            // Fires once the virtual time is within 0.02 s of the target, for
                            // example at 10.28 s or later for a target of 10.3.
                            if (this.virtualPlayer.GetCurrentTime() + 0.02f >= targetPauseTime)
                            {
                                IsShowPlayBtn = true;

                                timer.Stop();

                                this.virtualPlayer.Pause();
                                // Setting the exact target puts the virtual clock on the position
                                // the Fmp devices were told to pause at.
                                this.virtualPlayer.SeekTime(targetPauseTime);
                                if (playSyncViewItemControl != null)
                                {
                                    masterPlayer.Pause();
                                    // Without loop the master stays on its last frame when the
                                    // virtual frame is past its end; with loop it follows the
                                    // virtual frame.
                                    if (isLoopPlay == false)
                                    {
                                        if (this.virtualPlayer.GetCurrentFrame() >= masterPlayer.GetDurationFrame())
                                        {
                                            masterPlayer.Seek((int)masterPlayer.GetDurationFrame() - 1);
                                        }
                                    }
                                    else
                                    {
                                        masterPlayer.Seek((int)virtualPlayer.GetCurrentFrame());
                                    }
                                }
                                isPlaying = false;
                                IsPlayed = true;
                                dtimer.Stop();
                                ringWnd.Close();
                                this.playListTimeLine.SetCursorTime(this.virtualPlayer.GetCurrentTime());
                                LorviZa.Utilities.FmpHelper.SetCursorTime(this.virtualPlayer.GetCurrentTime());
                            }
                        };
                        dtimer.Start();
                        ringWnd.ShowDialog();
                    }
                    else
                    {
                        IsShowPlayBtn = true;
                        timer.Stop();
                        if (playSyncViewItemControl != null)
                        {
                            masterPlayer.Pause();
                        }
                        this.virtualPlayer.Pause();
                        isPlaying = false;
                        IsPlayed = true;
                    }
                }
                
            }
        }

        /// <summary>
        /// Starts playback: rewinds first when at the end, tells the Fmp devices to play from the
        /// virtual time, then starts the local players 3 s later behind a modal ring that closes
        /// 0.5 s after that. Without Fmp targets the local players start at once.
        /// </summary>
        private void ExecutePlayCommand()
        {
            if (this.playListTimeLine.GetTimelineCollection().Count == 0)
            {
                return;
            }

            //ready fmp, ready media
            {
                ProgressRingWnd ringWnd = new ProgressRingWnd();
                System.Windows.Threading.DispatcherTimer dtimer = new System.Windows.Threading.DispatcherTimer();
                dtimer.Interval = TimeSpan.FromSeconds(3);
                bool bFirst = true;

                // Without loop, a cursor at or past the virtual duration starts over from 0.
                if (!isLoopPlay && this.playListTimeLine.GetCursorTime() >= this.virtualPlayer.GetDurationTime())
                {
                    playListTimeLine.SetCursorTime(0);
                    this.virtualPlayer.SeekTime(0);

                    if (playSyncViewItemControl != null)
                    {
                        masterPlayer?.Seek(0);
                    }
                }

                // After an end, the players are also stopped and the ended flag cleared before
                // starting again.
                if (isPlayEnd)
                {
                    CurrentCursorTime = TimeSpan.FromSeconds(0);
                    playListTimeLine.SetCursorTime(0);
                    if (playSyncViewItemControl != null)
                    {
                        masterPlayer.Stop();
                    }
                    virtualPlayer.Stop();
                    isPlayEnd = false;
                }


                if (HasCanUsedFmp() == true)
                {
                    dtimer.Tick += (object? sender, EventArgs e) =>
                    {
                        if (bFirst)
                        {
                            PlayMedia();
                            dtimer.Interval = TimeSpan.FromMilliseconds(500);
                            bFirst = false;
                        }
                        else
                        {
                            dtimer.Stop();
                            ringWnd.Close();
                        }
                    };
                    // Read after any rewind above, so the remote start position matches the local
                    // one.
                    var targetPlayTime = this.virtualPlayer.GetCurrentTime();
                    SendFmpPlay(0, (long)(targetPlayTime * 1000.0 * 1000.0));
                    dtimer.Start();
                    ringWnd.ShowDialog();
                }
                else
                {
                    PlayMedia();    
                }
            }
        }
        private long GetCurrentFrame()
        {
            return this.virtualPlayer.GetCurrentFrame();
        }

        /// <summary>
        /// Applies a backward seek without loop: the time is clamped to the longest duration, the
        /// master frame to its last frame, and then the cursor, buttons and B15SecondNoLoopEnd
        /// follow.
        /// </summary>
        private void Backward15SecondNoLoop(double time)
        {
            if (time > maxPlaylist.Duration)
            {
                time = maxPlaylist.Duration;
            }
            this.virtualPlayer.SeekTime(time);

            var frame = (long)((decimal)(time) * (decimal)MediaFileHelper.GetFps());
            if (playSyncViewItemControl != null)
            {
                if (frame >= + masterPlayer?.GetDurationFrame())
                {
                    frame = masterPlayer?.GetDurationFrame() - 1 ?? 0;  // GetDurationFrame() 最後1個frame
                }

                masterPlayer?.Seek((int)frame);
            }
            this.playListTimeLine.SetCursorTime(time);
            CurrentCursorTime = TimeSpan.FromSeconds(time);
            MediaButtonContral(frame);

            B15SecondNoLoopEnd(time);
        }

        /// <summary>
        /// Finishes a backward seek: the ended flag clears when the target is before the longest
        /// playlist's end, and the players restart if playback was running. The
        /// playing-with-preview branch of RewindPlay also uses it in loop mode.
        /// </summary>
        private void B15SecondNoLoopEnd(double time)
        {
            if (time < maxPlaylist.Duration)
            {
                isPlayEnd = false;
            }

            if (isPlaying)
            {
                timer.Start();
                virtualPlayer.Play();
                if (playSyncViewItemControl != null)
                {
                    masterPlayer?.Play();
                }
            }
        }

        /// <summary>
        /// Applies a backward seek in loop mode with the master frame wrapped modulo the playlist
        /// length, as in Forward15SecondLoop; only a target of 0 clears the ended flag here.
        /// </summary>
        private void Backward15SecondLoop(double time)
        {
            this.virtualPlayer.SeekTime((double)time);
            long frame = 0;

            var totalTime = (playSyncViewItemControl == null ? maxPlaylist.Duration : masterPlaylist.Duration);
            if (totalTime != 0)
            {
                frame = (long)((decimal)(time % totalTime) * (decimal)MediaFileHelper.GetFps());
            }

            if (playSyncViewItemControl != null)
            {
                masterPlayer?.Seek((int)frame);
            }
            this.playListTimeLine.SetCursorTime(time);
            CurrentCursorTime = TimeSpan.FromSeconds(time);

            MediaButtonContral(frame);

            if (time <= 0)
            {
                isPlayEnd = false;
            }

            if (isPlaying)
            {
                timer.Start();
                virtualPlayer.Play();
                if (playSyncViewItemControl != null)
                {
                    masterPlayer?.Play();
                }
            }
        }


        private void ExecuteRewindPlayCommand()
        {
            // The skip is subtracted in decimal and converted back to double.
            RewindPlay(time => (double)((decimal)time - Utilities.Utilities.SkipSeconds));
        }

        /// <summary>
        /// Moves the cursor, the preview and the networked players back to the time target gives for
        /// the cursor's.
        /// </summary>
        private void RewindPlay(Func<double, double> target)
        {
            if (this.playListTimeLine.GetTimelineCollection().Count == 0)
            {
                return;
            }
            if (IsReady == false && ReadyMedia() == false)
            {
                return;
            }

            double time = target(this.playListTimeLine.GetCursorTime());
            // Rewinding never goes before 0: a cursor at 5 s with a skip of 15 s lands at 0.
            time = time < 0 ? 0 : time;

            // Playing with a preview: pause, seek the master now, send Fmp play commands at the
            // new position (isPlaying is still true), and resume through B15SecondNoLoopEnd.
            if (isPlaying && playSyncViewItemControl != null)
            {
                timer.Stop();
                virtualPlayer.Pause();
                virtualPlayer.SeekTime(time);
                {
                    long frame = 0;
                    if (isLoopPlay == false)
                    {
                        // Without loop the frame is clamped to the master's last: at 30 fps with
                        // 900 duration frames, 31 s gives 930, which becomes 899.
                        frame = (long)((decimal)time * (decimal)MediaFileHelper.GetFps());
                        if (frame >= masterPlayer?.GetDurationFrame())
                        {
                            frame = masterPlayer.GetDurationFrame() - 1;
                        }
                    }
                    else
                    {
                        // In loop mode the frame wraps modulo the playlist length; with a zero
                        // length it stays 0.
                        var mTotalTime = playSyncViewItemControl == null ? maxPlaylist.Duration : masterPlaylist.Duration;
                        if (mTotalTime != 0)
                        {
                            frame = (long)((decimal)(time % mTotalTime) * (decimal)MediaFileHelper.GetFps());
                        }
                    }

                    masterPlayer?.Pause();

                    masterPlayer?.Seek((int)frame);

                    SendFmpSeek(0, (long)(time * 1000.0 * 1000.0));

                    this.playListTimeLine.SetCursorTime(time);
                    CurrentCursorTime = TimeSpan.FromSeconds(time);

                    MediaButtonContral(frame);


                    if (HasCanUsedFmp() == true)
                    {
                        ShowWaitingWnd(3, 0.5, new Action<double>(B15SecondNoLoopEnd), time);
                    }
                    else
                    {
                        B15SecondNoLoopEnd(time);
                    }
                }
            }
            else
            {
                // Without a preview, or when paused, the players are only paused here and the seek
                // is applied after the Fmp seek.
                if (isPlaying)
                {
                    timer.Stop();
                    virtualPlayer.Pause();
                    if (playSyncViewItemControl != null)
                    {
                        masterPlayer?.Pause();
                    }
                }

                SendFmpSeek(0, (long)(time * 1000.0 * 1000.0));

                if (isLoopPlay == false)
                {
                    if (HasCanUsedFmp() == true)
                    {
                        ShowWaitingWnd(3, 0.5, new Action<double>(Backward15SecondNoLoop), time);
                    }
                    else
                    {
                        Backward15SecondNoLoop(time);
                    }
                }
                else
                {
                    if (HasCanUsedFmp() == true)
                    {
                        ShowWaitingWnd(3, 0.5, new Action<double>(Backward15SecondLoop), time);
                    }
                    else
                    {
                        Backward15SecondLoop(time);
                    }
                }
            }

            LorviZa.Utilities.FmpHelper.SetCursorTime(playListTimeLine.GetCursorTime());
        }

        /// <summary>
        /// As the edit timeline's: back to the start of the item before the one under the cursor.
        /// </summary>
        private void ExecutePrevisousPlayCommand()
        {
            RewindPlay(time => GetPlaylistItemTime(time, false));
        }

        /// <summary>
        /// Prepares playback. With a preview it rebuilds the master timeline from the previewed
        /// items in start-time order, opens the player on the preview window, seeks to curTime's
        /// frame, pauses and waits for it to settle. In every case it then picks the longest
        /// playlist and sizes the virtual clock. The sleeps (35 ms, up to about 1 s of polling, and
        /// 200 ms) block the UI thread. Any failure returns false before IsReady is set.
        /// </summary>
        private bool ReadyMedia(double curTime = 0)
        {
            if (this.playListTimeLine.GetTimelineCollection().Count == 0)
            {
                return false;
            }

            if (playSyncViewItemControl != null)
            {
                masterPlaylist = playSyncViewItemControl.DataView;

                // A previewed playlist with no items cannot be prepared.
                List<PlayItemInformation> itemInformations = masterPlaylist.PlayItemList.OrderBy(it => it.PlayBackStaTime).ToList();
                if (itemInformations.Count == 0)
                {
                    return false;
                }

                if (masterPlayer == null)
                {
                    this.masterPlayer = IIAService.Service.TimelineService.Instance.CreateIIATimelinePlayer();
                    if (masterPlayer == null)
                    {
                        return false;
                    }
                }

                if (masterTimelineStroy == null)
                {
                    this.masterTimelineStroy = IIAService.Service.TimelineService.Instance.CreateIIATimelineStory();
                    if (masterTimelineStroy == null)
                    {
                        return false;
                    }
                }

                // The old items are cleared and disposed first, so a repeated call does not stack
                // items on the story.
                this.masterTimelineStroy.Clear();

                foreach (var item in timelineItems)
                {
                    item.Dispose();
                }
                timelineItems.Clear();

                foreach (var itemInfo in itemInformations)
                {
                    var mediaContent = LorviZa.Controller.CmsDataManager.Default.GetIIATimelineMediaContent(itemInfo.MediaId);
                    // Item bounds in milliseconds: an item at 12.5 s lasting 5 s spans 12500 to
                    // 17500. Items whose creation returns null are left out.
                    var timelineAVItem = IIAService.Service.TimelineService.Instance.CreateIIATimelineItem(mediaContent, LorviZa.Utilities.MediaFileHelper.TagetOnlineVideoFormat, LorviZa.Utilities.MediaFileHelper.TagetAudioFormat, itemInfo.PlayBackStaTime * 1000, (itemInfo.PlayBackStaTime + itemInfo.Duration) * 1000);
                    if (timelineAVItem != null)
                    {
                        masterTimelineStroy.AddAVLayerItem(timelineAVItem);
                        timelineItems.Add(timelineAVItem);
                    }
                }
                masterTimelineStroy.FixTimelineItem();
                bool isCodeCheck = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
                // The player renders into the native window handle of previewPicBox.
                var Result = masterPlayer.OpenOnlinePlayer(this.playSyncViewItemControl.previewPicBox.Handle
                    , MediaFileHelper.TagetOnlineVideoFormat, MediaFileHelper.TagetAudioFormat, masterTimelineStroy, isCodeCheck);
                if (Result == false)
                {
                    LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.CMS_TimelineErrorCode);
                    return false;
                }

                // Loop mode is set before the first seek.
                masterPlayer.SetLoopMode(isLoopPlay);
                {
                    System.Threading.Thread.Sleep(35);

                    int frame = 0;
                    if (isLoopPlay)
                    {
                        frame = (int)(curTime * MediaFileHelper.GetFps());
                    }
                    else
                    {
                        // Without loop the start is clamped to the last frame: Duration 40 at 30
                        // fps turns curTime 45 into frame 1199.
                        if (curTime >= masterPlaylist.Duration)
                        {
                            curTime = masterPlaylist.Duration;
                            frame = (int)(curTime * MediaFileHelper.GetFps()) - 1;
                        }
                        else
                        {
                            frame = (int)(curTime * MediaFileHelper.GetFps());
                        }
                    }

                    if (masterPlayer.Seek(frame) == false)
                    {
                        LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.CMS_TimelineErrorCode);
                        return false;
                    }

                    if (masterPlayer.Pause() == false)
                    {
                        LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.CMS_TimelineErrorCode);
                        return false;
                    }

                    // Polls every 10 ms, up to 100 times, for GetdwStatus to return 2, and carries
                    // on even if it never does.
                    for (int i = 0; i < 100; i++)
                    {
                        System.Threading.Thread.Sleep(10);
                        if (masterPlayer.GetdwStatus() == 2)
                        {
                            break;
                        }
                    }

                    System.Threading.Thread.Sleep(200);
                }

                playSyncViewItemControl.IsShowAirspace = true;
            }

            if (this.playListTimeLine.GetTimelineCollection().Count > 0)
            {
                // The longest entry is the last one after an ascending sort by Duration; with
                // equal durations the later entry in the collection wins, because OrderBy keeps
                // their order.
                maxPlaylist = this.playListTimeLine.GetTimelineCollection().OrderBy(t => t.Duration).ToList().Last().playListContent;
            }

            // The virtual clock covers the longest playlist, or MaxTimeline in loop mode.
            virtualPlayer.SetDurationTime(isLoopPlay == false ? maxPlaylist.Duration : MaxTimeline);

            IsReady = true;
            return true;
        }

        /// <summary>
        /// Decides which clock moves the cursor. It returns false only without loop when a preview
        /// exists and the previewed playlist is the longest; then the master player drives. Two
        /// null ContentsIds compare equal.
        /// </summary>
        private bool HasVitualPlayer()
        {
            bool ret = false;

            if (maxPlaylist?.ContentsId != masterPlaylist?.ContentsId || playSyncViewItemControl == null)//討論過 masterPlaylist跟maxPlaylist is Null是會發生的
            {
                if (isLoopPlay == false)
                {
                    ret = true;
                }
            }

            if (isLoopPlay == true)
                ret = true;

            return ret;
        }


        /// <summary>
        /// Broadcasts whether playback is running on the PlaySyncTimelinePlaying token: true at
        /// play start, false on pause, end, unload or a seek past the end.
        /// </summary>
        private void SendInfoAboutEnableGroup(bool bTrue)
        {
            var msg = new PlaySyncDataMessage()
            {
                IsPlaying = bTrue,
            };
            WeakReferenceMessenger.Default.Send(msg, MessageToken.PlaySyncTimelinePlaying);
        }

        /// <summary>
        /// Starts the local players: the master from its current position (parked on its last frame
        /// when past its end without loop), then the virtual clock re-sized and seeked to its own
        /// current frame, then the tick. A master failure shows the timeline error and returns
        /// before isPlaying is set.
        /// </summary>
        private bool PlayMedia()
        {
            {
                SendInfoAboutEnableGroup(true);
                IsShowPlayBtn = false;
                if (IsReady == false)
                {
                    if (ReadyMedia() == false)
                    {
                        return false;
                    }
                }
                var currentTime = this.virtualPlayer.GetCurrentTime();
                // Truncated: 10.25 s at 30 fps gives frame 307.
                int currCurFrame = (int)(currentTime * MediaFileHelper.GetFps());
                if (playSyncViewItemControl != null)
                {
                    if (isLoopPlay == false)
                    {
                        if (currentTime >= masterPlaylist.Duration)
                        {
                            masterPlayer.Seek((int)masterPlayer.GetDurationFrame() - 1);
                        }

                        var playBtnRes = masterPlayer.Play();

                        if (playBtnRes == false)
                        {
                            LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.CMS_TimelineErrorCode);
                            return false;
                        }
                    }
                    else
                    {
                        var playResult = masterPlayer.Play();
                        if (playResult == false)
                        {
                            LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.CMS_TimelineErrorCode);
                            return false;
                        }
                    }
                }

                isPlaying = true;
                IsPlayed = false;
                this.virtualPlayer.SetDurationTime(isLoopPlay == false ? maxPlaylist.Duration : MaxTimeline);
                this.virtualPlayer.SeekFrame(currCurFrame);
                this.virtualPlayer.Play();
                timer.Start();
            }

            return true;
        }

        /// <summary>
        /// Starts the master player at a wall-clock moment while the virtual player keeps running;
        /// a background task waits until syncTiming and then starts the master on the UI thread.
        /// Only the virtual duration is reset here. Without a preview nothing is scheduled.
        /// </summary>
        private bool PlayMediaWithTiming(double targetTime, DateTime syncTiming)
        {
            SendInfoAboutEnableGroup(true);
            IsShowPlayBtn = false;
            var currentTime = targetTime; 
            float fps = (float)MediaFileHelper.GetFps();

            if (playSyncViewItemControl != null)
            {
                if (isLoopPlay == false)
                {
                    if (currentTime >= masterPlaylist.Duration)
                    {
                        masterPlayer.Seek((int)masterPlayer.GetDurationFrame() - 1);
                    }
                }

                var Result = Task.Run(() =>
                    {
                        // Polls DateTime.Now every 5 ms, so the start lands within a few
                        // milliseconds after syncTiming.
                        while (DateTime.Now < syncTiming)
                        {
                            Thread.Sleep(5);
                        }
                        // The start runs on the UI thread, and is skipped when playback was
                        // paused or ended during the wait.
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (!isPlaying)
                            {
                                return;
                            }
                            masterPlayer.Play();
                            isPlaying = true;
                            IsPlayed = false;
                            timer.Start();
                        });
                    }
                ); 

                if (isLoopPlay == true)
                {
                    this.virtualPlayer.SetDurationTime(MaxTimeline);
                }
                else
                {
                    this.virtualPlayer.SetDurationTime(maxPlaylist.Duration);
                }
            }

            return true;
        }
        #endregion

        #region"Fmp"


        /// <summary>
        /// True when any group on the timeline has at least one Fmp that is selected and has
        /// IsConnectionDrServer == 1. This decides whether transport commands wait behind the
        /// progress ring.
        /// </summary>
        private bool HasCanUsedFmp()
        {
            bool ret = false;

            if (this.playListTimeLine.GetTimelineCollection().Count > 0)
            {
                this.playListTimeLine.GetTimelineCollection().ForEach(d =>
                {
                    if (GetGroupCheckedFmp(d.groupId).Count > 0)
                    {
                        ret = true;
                    };
                });
            }

            return ret;
        }

        /// <summary>
        /// Sends play to each group's Fmp devices, with the position mapped to that group's
        /// playlist length in microseconds. Without loop, a position past the end becomes one frame
        /// before the end, and one inside is advanced one frame; in loop mode it wraps. Example at
        /// 30 fps (one frame is 33,333 µs) with Duration 60: 12,000,000 becomes 12,033,333, and
        /// 70,000,000 becomes 59,966,667.
        /// </summary>
        private void SendFmpPlay(long dwStartTime, long dwPlayPosition)
        {
            var frameTime = (decimal)(1.0 / MediaFileHelper.GetFps());

            foreach (var drawObject in this.playListTimeLine.GetTimelineCollection())
            {

                long pos = dwPlayPosition;
                var allFrame = drawObject.playListContent.Duration * 1000 * 1000;
                if (isLoopPlay == false)
                {
                    if (pos >= allFrame)
                    {
                        pos = allFrame - (long)(frameTime * 1000 * 1000);
                    }
                    else if (pos <= 0)
                    {
                        pos = 0;
                    }
                    else
                    {
                        pos = pos + (long)(frameTime * 1000 * 1000);
                    }
                }
                else
                {
                    if (allFrame != 0)
                    {
                        pos = pos % allFrame;
                    }
                }

                GetGroupCheckedFmp(drawObject.groupId).ForEach(fmp =>
                {
                    var fmpCmd = GetFmpController((fmp).ObjId);
                    var timePair = fmpCmd.GetDelayCommandTimeMs();
                    // Sent only while DRServerCommandCheck returns true. A non-OK response
                    // refreshes that Fmp's status through the messenger and shows an error, with a
                    // separate code for TIMEOUT.
                    if (FmpHelper.DRServerCommandCheck() == true)
                    {
                        fmpCmd.PlayPlayList(timePair.Item1, pos, dRResponse =>
                        {
                            if (!dRResponse.ResponseCode.Equals("OK"))
                            {
                                if (dRResponse.ResponseCode.Equals("TIMEOUT"))
                                {
                                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                    LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandTOErrorCode);
                                }
                                else
                                {
                                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                    LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandErrorCode);
                                }
                            }
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Sends pause to each group's Fmp devices, with the same per-playlist position mapping as
        /// SendFmpPlay and no delay time.
        /// </summary>
        private void SendFmpPause(long dwPosition)
        {
            var frameTime = (decimal)(1.0 / MediaFileHelper.GetFps());
            foreach (var drawObject in this.playListTimeLine.GetTimelineCollection())
            {

                long pos = dwPosition;
                var allFrame = drawObject.playListContent.Duration * 1000 * 1000;
                if (isLoopPlay == false)
                {
                    if (pos >= allFrame)
                    {
                        pos = allFrame - (long)(frameTime * 1000 * 1000);
                    }
                    else if (pos <= 0)
                    {
                        pos = 0;
                    }
                    else
                    {
                        pos = pos + (long)(frameTime * 1000 * 1000);
                    }
                }
                else
                {
                    if (allFrame != 0)
                    {
                        pos = pos % allFrame;
                    }
                }

                GetGroupCheckedFmp(drawObject.groupId).ForEach(fmp =>
                {
                    var fmpCmd = GetFmpController((fmp).ObjId);
                    if (FmpHelper.DRServerCommandCheck() == true)
                    {
                        fmpCmd.PausePlayList(pos, dRResponse =>
                        {
                            if (!dRResponse.ResponseCode.Equals("OK"))
                            {
                                if (dRResponse.ResponseCode.Equals("TIMEOUT"))
                                {
                                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                    LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandTOErrorCode);
                                }
                                else
                                {
                                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                    LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandErrorCode);
                                }
                            }
                        });
                    }
                });


            }
        }

        /// <summary>
        /// Sends each group's Fmp devices a position. Without loop, a position past the playlist
        /// end goes to one frame before the end, marks the group as ended and broadcasts that
        /// playback is off; a position inside is shifted by offsetFrame frames, so the default 0
        /// leaves it unchanged. In loop mode the position wraps.
        /// </summary>
        private void SendFmpSeek(long dwStartTime, long dwPlayPosition, int offsetFrame = 0)
        {
            FmpHelper.DRServerCommandCheck();
            this.playListTimeLine.GetTimelineCollection().ForEach(d =>
            {
                bool isEnd = false;
                long pos = dwPlayPosition;
                var allFrame = d.playListContent.Duration * 1000 * 1000;

                if (isLoopPlay == false)
                {
                    if (pos >= allFrame)
                    {
                        decimal frameTime = (decimal)(1.0 / MediaFileHelper.GetFps());
                        pos = allFrame - (long)(frameTime * 1000 * 1000);
                        isEnd = true;

                        SendInfoAboutEnableGroup(false);
                    }
                    else if (pos <= 0)
                    {
                        pos = 0;
                    }
                    else
                    {
                        decimal frameTime = (decimal)(offsetFrame / MediaFileHelper.GetFps());
                        pos = pos + (long)(frameTime * 1000 * 1000);
                    }
                }
                else
                {
                    decimal frameTime = (decimal)(1.0 / MediaFileHelper.GetFps());
                    if (allFrame != 0)
                    {
                        pos = pos %allFrame;
                        
                    }
                    pos = pos - (long)(frameTime);
                }

                GetGroupCheckedFmp(d.groupId).ForEach(fmp =>
                {
                    var fmpCmd = GetFmpController((fmp).ObjId);
                    var timePair = fmpCmd.GetDelayCommandTimeMs();
                    // Per Fmp: an ended group pauses at its last frame while playing, a playing
                    // timeline plays from the new position, and a paused one only seeks.
                    if (isEnd == true && isPlaying == true)
                    {
                        fmpCmd.PausePlayList(pos, dRResponse =>
                        {
                            if (!dRResponse.ResponseCode.Equals("OK"))
                            {
                                if (dRResponse.ResponseCode.Equals("TIMEOUT"))
                                {
                                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                    LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandTOErrorCode);
                                }
                                else
                                {
                                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                    LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandErrorCode);
                                }
                            }
                        });
                    }
                    else
                    {
                        if (isPlaying == true)
                        {
                            fmpCmd.PlayPlayList(timePair.Item1, pos, dRResponse =>
                            {
                                if (!dRResponse.ResponseCode.Equals("OK"))
                                {
                                    if (dRResponse.ResponseCode.Equals("TIMEOUT"))
                                    {
                                        WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                        LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandTOErrorCode);
                                    }
                                    else
                                    {
                                        WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                        LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandErrorCode);
                                    }
                                }
                            });
                        }
                        else
                        {
                            fmpCmd.SeekPlayList(timePair.Item1, pos, dRResponse =>
                            {
                                if (!dRResponse.ResponseCode.Equals("OK"))
                                {
                                    if (dRResponse.ResponseCode.Equals("TIMEOUT"))
                                    {
                                        WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                        LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandTOErrorCode);
                                    }
                                    else
                                    {
                                        WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                        LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandErrorCode);
                                    }
                                }
                            });
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Tells every selected, server-connected Fmp in each group on the timeline to turn looping
        /// on or off; nothing is sent when DRServerCommandCheck fails.
        /// </summary>
        private void SendFmpLoop(bool isLoop)
        {
            if (FmpHelper.DRServerCommandCheck() == false)
            {
                return;
            }

            this.playListTimeLine.GetTimelineCollection().ForEach(d =>
            {
                GetGroupCheckedFmp(d.groupId).ForEach(fmp =>
                {
                    var fmpCmd = GetFmpController((fmp).ObjId);
                    fmpCmd.LoopPlayList(isLoop, dRResponse =>
                    {
                        if (!dRResponse.ResponseCode.Equals("OK"))
                        {
                            if (dRResponse.ResponseCode.Equals("TIMEOUT"))
                            {
                                WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandTOErrorCode);
                            }
                            else
                            {
                                WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);
                                LorviZa.Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.F_DRCommandErrorCode);
                            }
                        }
                    });
                });
            });
        }

        /// <summary>
        /// Looks up the Fmp's controller in ProjectManager by id.
        /// </summary>
        private FmpController GetFmpController(string fmpId)
        {
            return (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmpId);
        }

        /// <summary>
        /// Fmp devices of the first group with this ContentsId that are selected and have
        /// IsConnectionDrServer == 1.
        /// </summary>
        private List<FmpObject> GetGroupCheckedFmp(string groupId)
        {
            return CmsDataManager.Default.GroupList.FirstOrDefault(group => group.ContentsId == groupId).FmpList.FindAll(fm => fm.IsSelected && fm.IsConnectionDrServer == 1).ToList();
        }
        #endregion
        #region "Control display"
        /// <summary>
        /// Sets the button flags from the position. Without loop, frame 0 is the start, and frame +
        /// 1 reaching the duration frames (virtual or master, as HasVitualPlayer decides) is the
        /// end: with 900 frames, frame 899 disables fast forward. In loop mode only the cursor time
        /// counts: 0 is the start, below MaxTimeline is the middle, and anything else is the end.
        /// </summary>
        private void MediaButtonContral(long frame)
        {
            if (isLoopPlay == false)
            {
                if (frame == 0
                    || (frame + 1) >= (HasVitualPlayer() ? this.virtualPlayer.GetDurationFrame() : (this.masterPlayer.GetDurationFrame())))
                {
                    if (frame == 0)
                    {
                        FirstMediaDisable();
                    }
                    else
                    {
                        LastMediaDisable();
                    }
                }
                else
                {
                    FirstLastMediaEnable();
                }
            }
            else
            {
                double cursorTime = this.playListTimeLine.GetCursorTime();

                if (cursorTime == 0)
                {
                    FirstMediaDisable();
                }
                else if (cursorTime > 0 && cursorTime < MaxTimeline)
                {
                    FirstLastMediaEnable();
                }
                else
                {
                    LastMediaDisable();
                }
            }
        }

        /// <summary>
        /// The three states of the button pair: at the end only rewind stays enabled, at the start
        /// only fast forward, and in the middle both.
        /// </summary>
        private void LastMediaDisable()
        {
            IsFastForwardPlayEnd = false;  //Forwardpausebtn
            IsRewindPlayHead = true;       // Rewindpausebtn
        }


        private void FirstMediaDisable()
        {
            IsFastForwardPlayEnd = true;  // Forwardpausebtn
            IsRewindPlayHead = false;      // Rewindpausebtn
        }

        private void FirstLastMediaEnable()
        {
            IsFastForwardPlayEnd = true;   // Forwardpausebtn
            IsRewindPlayHead = true;       // Rewindpausebtn
        }
        #endregion


        #region "Demo play cursor"

        /// <summary>
        /// True while stopped or paused; PlayMedia and the timed master start set it false.
        /// </summary>
        public static readonly DependencyProperty IsPlayedProperty = DependencyProperty.Register(
            "IsPlayed", typeof(bool), typeof(PlaySyncTimeAxis), new PropertyMetadata(true));

        /// <summary>
        /// The defaults, true here and false for IsRewindPlayHead, match FirstMediaDisable, the
        /// state for a cursor at 0.
        /// </summary>
        public static readonly DependencyProperty IsFastForwardPlayEndProperty = DependencyProperty.Register(
            "IsFastForwardPlayEnd", typeof(bool), typeof(PlaySyncTimeAxis), new PropertyMetadata(true));
        public static readonly DependencyProperty IsRewindPlayHeadProperty = DependencyProperty.Register(
            "IsRewindPlayHead", typeof(bool), typeof(PlaySyncTimeAxis), new PropertyMetadata(false));

        public static readonly DependencyProperty IsShowPlayBtnProperty = DependencyProperty.Register(
            "IsShowPlayBtn", typeof(bool), typeof(PlaySyncTimeAxis), new PropertyMetadata(true));


        /// <summary>
        /// Cursor time as a TimeSpan, set on seeks and play resets but not by the playback tick.
        /// </summary>
        public static readonly DependencyProperty CurrentCursorTimeProperty = DependencyProperty.Register(
            "CurrentCursorTime", typeof(TimeSpan), typeof(PlaySyncTimeAxis), new PropertyMetadata(TimeSpan.Zero));




        public bool IsPlayed
        {
            get => (bool)GetValue(IsPlayedProperty);
            set => SetValue(IsPlayedProperty, value);
        }

        public bool IsFastForwardPlayEnd
        {
            get => (bool)GetValue(IsFastForwardPlayEndProperty);
            set => SetValue(IsFastForwardPlayEndProperty, value);
        }
        public bool IsRewindPlayHead
        {
            get => (bool)GetValue(IsRewindPlayHeadProperty);
            set => SetValue(IsRewindPlayHeadProperty, value);
        }

        public bool IsShowPlayBtn
        {
            get => (bool)GetValue(IsShowPlayBtnProperty);
            set => SetValue(IsShowPlayBtnProperty, value);
        }



        public TimeSpan CurrentCursorTime
        {
            get => (TimeSpan)GetValue(CurrentCursorTimeProperty);
            set
            {
                SetValue(CurrentCursorTimeProperty, value);
            }
        }
        #endregion


        #region"Drag play cursor"
        /// <summary>
        /// Runs once, because the handler removes itself: it connects the timeline to this control,
        /// hooks scroll viewer input through remove-then-add so no handler is attached twice, and
        /// sets the cursor callbacks. Each messenger token is unregistered before it is registered,
        /// because the messenger refuses a second registration of the same recipient and token.
        /// </summary>
        private void PlaySyncTimeAxis_Loaded(object sender, RoutedEventArgs e)
        {
            playListTimeLine.timeAxis = this;
            playListTimeLine.scrollViewer = this.Z_Parid_scrollViewer;
            playListTimeLine.cursorTemplete = this.Z_Parid_timeLine;
            playListTimeLine.InitizlizeData();

            this.Z_Parid_scrollViewer.PreviewMouseDown -= Z_Parid_scrollViewer_PreviewMouseDown;
            this.Z_Parid_scrollViewer.PreviewMouseDown += Z_Parid_scrollViewer_PreviewMouseDown;

            this.Z_Parid_scrollViewer.PreviewMouseMove -= Z_Parid_scrollViewer_PreviewMouseMove;
            this.Z_Parid_scrollViewer.PreviewMouseMove += Z_Parid_scrollViewer_PreviewMouseMove;

            this.Z_Parid_scrollViewer.PreviewMouseUp -= Z_Parid_scrollViewer_PreviewMouseUp;
            this.Z_Parid_scrollViewer.PreviewMouseUp += Z_Parid_scrollViewer_PreviewMouseUp;

            this.Z_Parid_scrollViewer.SizeChanged -= Z_Parid_scrollViewer_SizeChanged;
            this.Z_Parid_scrollViewer.SizeChanged += Z_Parid_scrollViewer_SizeChanged;

            this.Z_Parid_scrollViewer.ScrollChanged -= Z_Parid_scrollViewer_ScrollChanged;
            this.Z_Parid_scrollViewer.ScrollChanged += Z_Parid_scrollViewer_ScrollChanged;
            this.Z_Parid_scrollViewer.PreviewKeyDown -= Z_Parid_scrollViewer_PreviewKeyDown;
            this.Z_Parid_scrollViewer.PreviewKeyDown += Z_Parid_scrollViewer_PreviewKeyDown;

            playListTimeLine.CursorDownEvent = this.OnCursorDwon;
            playListTimeLine.CursorMoveEvent = this.OnCursorMove;
            playListTimeLine.CursorUpEvent = this.OnCursorUp;

            // Since this handler is gone, a later reload does not rewire anything, and the
            // messenger registrations stay in place across Unloaded.
            this.Loaded -= PlaySyncTimeAxis_Loaded;

            WeakReferenceMessenger.Default.Unregister<PlaySyncViewItemControl, string>(this, MessageToken.ReadyMultiPlaylistPlaying);
            WeakReferenceMessenger.Default.Register<PlaySyncViewItemControl, string>(this, MessageToken.ReadyMultiPlaylistPlaying, (o, m) =>
            {
                this.ReadyMultiPlaylistPlaying(m);
            });

            WeakReferenceMessenger.Default.Unregister<PlaySyncViewItemControl, string>(this, MessageToken.CancelMultiPlaylistPlaying);
            WeakReferenceMessenger.Default.Register<PlaySyncViewItemControl, string>(this, MessageToken.CancelMultiPlaylistPlaying, (o, m) =>
            {
                this.CancelMultiPlaylistPlaying(m);
            });


            WeakReferenceMessenger.Default.Unregister<PlaylistItemModel, string>(this, MessageToken.AutoGeneratePlaylistControlOnTimeAxis);
            WeakReferenceMessenger.Default.Register<PlaylistItemModel, string>(this, MessageToken.AutoGeneratePlaylistControlOnTimeAxis, (o, m) =>
            {
                this.AutoGeneratePlaylistControlOnTimeAxis(m);
            });

            WeakReferenceMessenger.Default.Unregister<PlaylistItemModel, string>(this, MessageToken.AutoDeletePlaylistControlOnTimeAxis);
            WeakReferenceMessenger.Default.Register<PlaylistItemModel, string>(this, MessageToken.AutoDeletePlaylistControlOnTimeAxis, (o, m) =>
            {
                this.AutoDeletePlaylistControlOnTimeAxis(m);
            });

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SetPlaySyncPauseStatus);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SetPlaySyncPauseStatus, (o, m) =>
            {
                this.SetPlaySyncPause(m);
            });
        }

        /// <summary>
        /// Space toggles play and pause. Any other key is marked handled, so the scroll viewer does
        /// not act on it. With an empty timeline the method returns first and keys pass through.
        /// </summary>
        private void Z_Parid_scrollViewer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.playListTimeLine.GetTimelineCollection().Count == 0)
            {
                return;
            }
            if (e.Key == Key.Space)
            {
                if (isPlaying)
                {
                    ExecutePausePlayCommand();
                }
                else
                {
                    ExecutePlayCommand();
                }
            }
            else
            {
                e.Handled = true;
            }


        }

        //timeAxis就via messaging接收同timeaxis上最長長度的media control的刪除刪除事件
        private void AutoDeletePlaylistControlOnTimeAxis(PlaylistItemModel m)
        {
            PlaylistItemModel playlistItem = m;
            GroupContents parentGroup = CmsDataManager.Default.GroupList.FirstOrDefault(t => t.ContentsId == playlistItem.ParentId);

            playListTimeLine.RemoveDrawObject(parentGroup.ContentsId);

            timer?.Stop();

            if (HasVitualPlayer())
            {
                IsReady = false;
            }


            if (playListTimeLine.GetTimelineCollection().Count > 0)
            {
                maxPlaylist = playListTimeLine.GetTimelineCollection().OrderBy(t => t.Duration).ToList().Last().playListContent;
            }
            else
            {
                this.virtualPlayer.Pause();
                this.virtualPlayer.Reset();
            }
        }


        /// <summary>
        /// Only the exact string "pause" triggers a pause.
        /// </summary>
        private void SetPlaySyncPause(string m)
        {
            if(m != null && m.Equals("pause"))
            {
                ExecutePausePlayCommand();
            }
        }

        //timeAxis就via messaging接收同timeaxis上最長長度的media control  
        private void AutoGeneratePlaylistControlOnTimeAxis(PlaylistItemModel m)
        {

            //拖進 值改變
            //值改變比較誰最長 喚起virtual player
            PlaylistItemModel playlistItem = m;
            if (playlistItem.IsLosed)
            {
                return;
            }

            GroupContents parentGroup = CmsDataManager.Default.GroupList.FirstOrDefault(t => t.ContentsId == playlistItem.ParentId);

            if (playlistItem.PlaylistContent != null)
            {
                var playSyncItem = new PlaySyncPlaylistItemControl(playlistItem.PlaylistContent)
                {
                    ParentName = parentGroup.ContentsName,
                    ParentId = parentGroup.ContentsId
                };
                playListTimeLine.AddPlayContentOrReplace(playSyncItem);
            }
            else
            {
                playListTimeLine.RemoveDrawObject(parentGroup.ContentsId);
            }

            isPlayEnd=false;
           
            

            //不要執行虛擬PlayListControl的播放器
            this.virtualPlayer.Pause();

            if (playListTimeLine.GetTimelineCollection().Count > 0)
            {
                maxPlaylist = playListTimeLine.GetTimelineCollection().OrderBy(t => t.Duration).ToList().Last().playListContent;
            }

            if (isLoopPlay == true)
            {
                this.virtualPlayer.SetDurationTime(MaxTimeline);
            }
            else
            {
                this.virtualPlayer.SetDurationTime(maxPlaylist.Duration);
            }

            this.virtualPlayer.SeekTime(this.playListTimeLine.GetCursorTime());

        }

        /// <summary>
        /// Applies a cursor drop locally: pause and seek the virtual clock, seek the master
        /// (clamped to its last frame without loop, wrapped with it), update the buttons, clear the
        /// ended flag before the end and resume if playback was running. Example: Duration 40 at 30
        /// fps gives targetframe 1200, so a drop at 41 s seeks the master to 1199.
        /// </summary>
        private void OnCursorUpLocal(double time)
        {
            virtualPlayer.Pause();
            virtualPlayer.SeekTime(time);
            long frame = 0;
            if (isLoopPlay == false)
            {
                frame = (long)((decimal)time * (decimal)MediaFileHelper.GetFps());
                if (playSyncViewItemControl != null)
                {
                    var targetframe = (int)(masterPlaylist.Duration * MediaFileHelper.GetFps());
                    if (frame >= targetframe)
                    {
                        frame = targetframe - 1;
                    }

                    masterPlayer?.Seek((int)frame);
                }
            }
            else
            {
                var totalTime = (playSyncViewItemControl == null ? maxPlaylist.Duration : masterPlaylist.Duration);
                if (totalTime != 0)
                {
                    frame = (long)((decimal)(time % totalTime) * (decimal)MediaFileHelper.GetFps());
                }

                if (playSyncViewItemControl != null)
                {
                    masterPlayer?.Seek((int)frame);
                }
            }

            MediaButtonContral(frame);
            if (isLoopPlay == false)
            {
                if (time < (HasVitualPlayer() ? maxPlaylist.Duration : masterPlaylist.Duration))
                {
                    isPlayEnd = false;
                }
            }

            if (isPlaying)
            {
                virtualPlayer.Play();
                timer.Start();
            }

            LorviZa.Utilities.FmpHelper.SetCursorTime(playListTimeLine.GetCursorTime());
        }


        /// <summary>
        /// Ends a drag and applies the drop only when the media is prepared. With Fmp targets and a
        /// running preview, the local players pause and seek now, and the Fmp devices are told to
        /// play from the new point. After the wait the virtual clock resumes, the master resumes
        /// only if still before its end (without loop), and the tick restarts. Other Fmp cases seek
        /// remotely and apply the drop locally after the wait; without Fmp it is applied at once.
        /// </summary>
        private void OnCursorUp(double time)
        {
            if (this.playListTimeLine.GetTimelineCollection().Count == 0)
            {
                return;
            }
            base.Cursor = defaultCursor;
            this.isCursorDown = false;
            if (this.IsReady)
            {
                if (HasCanUsedFmp())
                {
                    if (isPlaying && playSyncViewItemControl != null)
                    {
                        virtualPlayer.Pause();
                        virtualPlayer.SeekTime(time);

                        var fDurationFrame = masterPlayer.GetDurationFrame();
                        var fCurFrame = virtualPlayer.GetCurrentFrame();
                        double fCurTime = virtualPlayer.GetCurrentTime();

                        if (isLoopPlay == false)
                        {
                            if (fCurFrame >= fDurationFrame)
                            {
                                fCurFrame = fDurationFrame-1;
                            }
                        }
                        masterPlayer?.Pause();
                        masterPlayer?.Seek((int)fCurFrame);

                        SendFmpSeek(0, (long)(fCurTime * 1000.0 * 1000.0));

                        MediaButtonContral(fCurFrame);
                        if (isLoopPlay == false)
                        {
                            if (time < (HasVitualPlayer() ? maxPlaylist.Duration : masterPlaylist.Duration))
                            {
                                isPlayEnd = false;
                            }
                        }
                        LorviZa.Utilities.FmpHelper.SetCursorTime(playListTimeLine.GetCursorTime());

                        ShowWaitingWnd(3, 0.5, new Action<double>( (double d) => 
                        {
                            virtualPlayer.Play();
                            if (isLoopPlay == false)
                            {
                                var fCurFrame = virtualPlayer.GetCurrentFrame();
                                var fDurationFrame = masterPlayer?.GetDurationFrame();
                                if (fCurFrame < fDurationFrame)
                                {
                                    masterPlayer?.Play();
                                }
                            }
                            else
                            {
                                masterPlayer?.Play();
                            }

                            timer.Start();
                        }) , time);
                    }
                    else
                    {
                        SendFmpSeek(0, (long)(time * 1000.0 * 1000.0));
                        ShowWaitingWnd(3, 0.5, new Action<double>(OnCursorUpLocal), time);

                   }
                }
                else
                {
                    OnCursorUpLocal(time);
                }
            }
        }

        /// <summary>
        /// Starts a drag: shows the resize cursor, prepares media if needed, and stops the tick
        /// while playing, so Timer_Tick does not overwrite the dragged cursor.
        /// </summary>
        private void OnCursorDwon(double obj)
        {
            if (this.playListTimeLine.GetTimelineCollection().Count == 0)
            {
                return;
            }
            defaultCursor = base.Cursor;
            base.Cursor = Cursors.SizeWE;
            if (this.IsReady == false)
            {
                this.ReadyMedia();
            }
            if (isPlaying || IsReady)
            {
                this.isCursorDown = true;
                if (isPlaying)
                {
                    this.timer.Stop();
                }
            }
        }

        /// <summary>
        /// During a drag only the ended flag changes: it clears once the cursor is before the end.
        /// The timeline moves the cursor itself.
        /// </summary>
        private void OnCursorMove(double time)
        {
            if (this.playListTimeLine.GetTimelineCollection().Count == 0)
            {
                return;
            }
            if (this.IsReady && this.isCursorDown)
            {
                if (isLoopPlay == false)
                {
                    if (time < (HasVitualPlayer() ? maxPlaylist.Duration : masterPlaylist.Duration))
                    {
                        isPlayEnd = false;
                    }
                }
            }
        }

        /// <summary>
        /// Drops the preview and closes the master player; HasVitualPlayer is then true, so the
        /// virtual clock alone drives the cursor.
        /// </summary>
        private void CancelMultiPlaylistPlaying(PlaySyncViewItemControl m)
        {
            if (m == null)
            {
                return;
            }

            if (playSyncViewItemControl != null)
            {
                playSyncViewItemControl = null;
                RemoveItemFromDic();
            }
        }

        /// <summary>
        /// Switches the preview. While playing, the master is prepared paused at the virtual time
        /// plus 3 s and started when the wall clock reaches now plus 3 s, when the virtual clock
        /// should be there: at 20.0 s it opens at 23.0. startTime is taken before ReadyMedia, so
        /// its blocking sleeps count toward the 3 s. While paused it is prepared at the cursor.
        /// </summary>
        private void ReadyMultiPlaylistPlaying(PlaySyncViewItemControl viewItemControl)
        {
            if (viewItemControl == null || viewItemControl.DataView == null)
            {
                return;
            }

            this.IsReady = false;

            playSyncViewItemControl = viewItemControl;
            RemoveItemFromDic();
            if (isPlaying)
            {
                var targetTime = this.virtualPlayer.GetCurrentTime() + 3;
                DateTime startTime = DateTime.Now + TimeSpan.FromMilliseconds(3000);

                this.ReadyMedia(targetTime);
                this.PlayMediaWithTiming(targetTime, startTime);
            }
            else
            {
                double curTime = playListTimeLine.GetCursorTime();
                this.ReadyMedia(curTime);
                this.virtualPlayer.SeekTime(curTime);
            }
        }

        /// <summary>
        /// Closes the master player, clears its story and disposes the items built by ReadyMedia.
        /// </summary>
        private void RemoveItemFromDic()
        {
            if (this.masterPlayer != null)
            {
                this.masterPlayer.Close();
            }
            if (this.masterTimelineStroy != null)
            {
                this.masterTimelineStroy.Clear();
            }

            foreach (var item in timelineItems)
            {
                item.Dispose();
            }
            timelineItems.Clear();
        }
        /// <summary>
        /// The element that draws the timeline cursor.
        /// </summary>
        public System.Windows.FrameworkElement GetCursor()
        {
            return this.Z_Parid_timeLine;
        }

        private void TimeScaleChanged(double scale)
        {
           playListTimeLine.ZoomViewByPoint(scale);
        }

        private void Z_Parid_scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            playListTimeLine.ScrollView();
        }

        private void Z_Parid_scrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            playListTimeLine.UpdateViewSize(e.NewSize);
        }

        private void Z_Parid_scrollViewer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            playListTimeLine.OnMouseUp();
        }

        private void Z_Parid_scrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            playListTimeLine.OnMouseMove(e.GetPosition(this.Z_Parid_scrollViewer));
        }

        private void Z_Parid_scrollViewer_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            playListTimeLine.OnMouseDown(e.GetPosition(this.Z_Parid_scrollViewer));
        }

        public double TimeScale
        {
            get => (double)GetValue(TimeScaleProperty);
            set => SetValue(TimeScaleProperty, value);
        }
        /// <summary>
        /// Default scale 1.0; each change is forwarded to the timeline's zoom.
        /// </summary>
        public static readonly DependencyProperty TimeScaleProperty =
            DependencyProperty.Register(nameof(TimeScale), typeof(double), typeof(PlaySyncTimeAxis),
            new PropertyMetadata(1.0, OnTimeScaleChange));

        /// <summary>
        /// A sender that is not this control is logged and ignored. Before IsInitialized the change
        /// is not forwarded, so values set while XAML loads do not reach the timeline.
        /// </summary>
        private static void OnTimeScaleChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlaySyncTimeAxis? c = d as PlaySyncTimeAxis;

            try
            {
                if (c == null)
                {
                    throw new InvalidOperationException("PlaySyncTimeAxis.xaml.cs OnTimeScaleChange c is null");
                }

                if (c.IsInitialized == true)
                {
                    c.TimeScaleChanged((double)e.NewValue);
                }

            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }
        }

        public void AddCanvasChildren(FrameworkElement element)
        {
            playListTimeLine.AddPlayContent(80, 80, element);
        }

        public UIElementCollection GetCanvasChildren()
        {
            return null;
        }

        public void ClearChildren()
        {
            playListTimeLine.ClearPlayContent();
        }


        /// <summary>
        /// Accepts only a Move drop carrying a PlaylistItemModel that is not lost, and adds or
        /// replaces its group's entry. Unlike AutoGeneratePlaylistControlOnTimeAxis it leaves the
        /// virtual clock and maxPlaylist untouched.
        /// </summary>
        private void Z_Parid_scrollViewer_Drop(object sender, System.Windows.DragEventArgs e)
        {
            DragEventArgs dragEventArgs = e;
            if (dragEventArgs != null && dragEventArgs.Effects == DragDropEffects.Move)
            {
                var isPlaylistItem = dragEventArgs?.Data.GetData(typeof(PlaylistItemModel)) is PlaylistItemModel;
                if (isPlaylistItem == true)
                {

                    var pos = dragEventArgs.GetPosition(sender as UIElement);
                    PlaylistItemModel playlistItem = (PlaylistItemModel)dragEventArgs.Data.GetData(typeof(PlaylistItemModel));
                    if (playlistItem.IsLosed)
                    {
                        return;
                    }

                    GroupContents parentGroup = CmsDataManager.Default.GroupList.FirstOrDefault(t => t.ContentsId == playlistItem.ParentId);

                    var playSyncItem = new PlaySyncPlaylistItemControl(playlistItem.PlaylistContent)
                    {
                        ParentName = parentGroup.ContentsName,
                        ParentId = parentGroup.ContentsId
                    };
                    playListTimeLine.AddPlayContentOrReplace(playSyncItem);
                    dragEventArgs.Handled = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Ctrl+wheel steps the zoom rate by 10 within 1 to 600 (595 goes to 600) and broadcasts it
        /// as text on UpdateTimeScaleDataSync instead of applying it here. Shift+wheel scrolls
        /// horizontally by five times the delta, so a standard 120 notch moves 600 units.
        /// </summary>
        private void Grid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // zoom  timeline
                double currentRate = playListTimeLine.GetZoomRate();
                if (e.Delta > 0)
                {
                    currentRate = currentRate + 10 > 600 ? 600 : currentRate + 10;
                }
                else
                {
                    currentRate = currentRate - 10 < 1 ? 1 : currentRate - 10;
                }
                WeakReferenceMessenger.Default.Send(currentRate.ToString(), MessageToken.UpdateTimeScaleDataSync);
            }
            else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // move timeline
                this.Z_Parid_scrollViewer.ScrollToHorizontalOffset(this.Z_Parid_scrollViewer.HorizontalOffset + 5 * e.Delta);
            }
        }

    }
}
