/*
 * Edits and previews one play list on a timeline. The selected play list's PlayItemControls are
 * drawn on playListTimeLine, and ReadyMedia builds an IIATimelineStory from the items sorted by
 * start time. It then opens an IIATimelinePlayer that renders into the window handle received
 * through the GetSinglePlayData message, and the transport commands seek and play that player.
 * While playing, a 100 ms DispatcherTimer polls the player's frame to move the cursor and to find
 * the end. Each edit (copy, delete, drop, or a changed drag on the timeline) first pushes a
 * snapshot onto the undo stack, then gives the play list a new VersionId and rebuilds the player
 * at the cursor's frame. The flags IsReady, isPlaying and isPlayEnd are shared by every command: a
 * command that seeks first calls ReadyMedia when IsReady is false, and most edits reset IsReady so
 * that the next command rebuilds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.Views.Pages.CMS.PlayList;
using LorviZa.ViewModels.CMS.Playlist;
using System.IO;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using System.Runtime.InteropServices;
using IIAService.Service;
using IIAService.ServiceModel;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// EditPlayTimeAxis.xaml 的交互逻辑
    /// </summary>
    public partial class EditPlayTimeAxis : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Set when Space toggles play or pause; the next Timer_Tick gives keyboard focus back to
        /// Z_Parid_scrollViewer and clears it, so keyboard shortcuts keep reaching PreviewKeyDown.
        /// </summary>
        private bool isGetFocus;
        /// <summary>
        /// Cursor in place when the time cursor was pressed; OnCursorUp puts it back after the drag
        /// showed SizeWE.
        /// </summary>
        private Cursor defaultCursor;
        /// <summary>
        /// Created once in the constructor and reused: ReadyMedia and ClearMedia close it and open
        /// it again on a rebuilt story rather than creating a new player.
        /// </summary>
        private IIATimelinePlayer _iIATimelinePlayer;
        /// <summary>
        /// Story the player opens; ReadyMedia clears it and adds one AV item per play item before
        /// calling FixTimelineItem.
        /// </summary>
        private IIATimelineStory _iIATimelineStory;
        /// <summary>
        /// Becomes true only inside ReadyMedia, once the player reports status 2 after the seek and
        /// pause. Edits, MediaClose and UpdatePlayListTimeLine set it false so that the next
        /// transport command or cursor press rebuilds the player first.
        /// </summary>
        public bool IsReady;
        /// <summary>
        /// Runs only while playing. Commands that seek stop it first and restart it afterwards, so
        /// that a tick cannot move the cursor back to a stale frame in the middle of a seek.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// PlaylistContent of SelectedItem. MediaClose assigns it when the selection changes and
        /// the edit commands assign it again; every transport command returns early when it is null
        /// or empty.
        /// </summary>
        private PlayListContents playlist;
        private bool isPlaying;
        /// <summary>
        /// Set when playback reaches the last frame. ExecutePlayCommand then restarts from time 0,
        /// and ExecutePrevisousPlayCommand jumps to the start of the current item instead of the
        /// one before it.
        /// </summary>
        private bool isPlayEnd;
        /// <summary>
        /// Last time given to playListTimeLine by Timer_Tick, so that the cursor is only redrawn
        /// when the time changes.
        /// </summary>
        private double currentTime;
        /// <summary>
        /// Frame that Timer_Tick treats as current. Near the end it may be forced to the last frame
        /// when the player stops advancing.
        /// </summary>
        private long TickCheckCurrentFrame;
        /// <summary>
        /// Number of consecutive ticks in which the player stayed on the same frame within 5 frames
        /// of the end.
        /// </summary>
        private int TickFrameCheckTimeIndex;
        /// <summary>
        /// After more than 30 unchanged ticks near the end (about 3.1 s at the 100 ms interval),
        /// Timer_Tick treats playback as finished.
        /// </summary>
        private int TickFrameCheckTimeCount = 30;
        /// <summary>
        /// AV items handed to the story, kept so they can be disposed each time the story is
        /// cleared by ReadyMedia or ClearMedia.
        /// </summary>
        private List<IIATimelineAVItem> iIATimelineAVItems = new List<IIATimelineAVItem>();
        // The play list's items with their start times and durations as they were before each edit
        // of this timeline (undo), and before each undo (redo); a press or a drag entering keeps them
        // as they are then, for the move or drop that may follow.
        private Stack<List<(PlayItemControl control, long time, long duration)>> undoItems = new(), redoItems = new();
        /// <summary>
        /// Snapshot taken at every mouse press and every accepted drag enter. It reaches the undo
        /// stack only when the following mouse up finds the items changed, or when a drop adds an
        /// item; otherwise the next press replaces it.
        /// </summary>
        private List<(PlayItemControl control, long time, long duration)> itemsBeforeEdit;

        public event EventHandler DropControlEvent;

        /// <summary>
        /// 初始化设置栏
        /// </summary>
        public EditPlayTimeAxis()
        {
            // Each registration is removed first because WeakReferenceMessenger throws when the
            // same recipient registers twice for the same message type and token.
            WeakReferenceMessenger.Default.Unregister<PlayDataInfo, string>(this, MessageToken.GetSinglePlayData);
            WeakReferenceMessenger.Default.Register<PlayDataInfo, string>(this, MessageToken.GetSinglePlayData, (o, p) =>
            {
                // The PlayDataInfo gives the native handle that ReadyMedia opens the player in,
                // and the element it makes visible.
                GetSinglePlayData(p);
            });
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshReplaceLosedMedia);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshReplaceLosedMedia, (o, p) =>
            {
                RefreshReplaceLosedMedia(p);
            });
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportSaveConfigStart);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportSaveConfigStart, (o, p) =>
            {
                // An import first releases the player and its story through ClearMedia; the end
                // message rebuilds them for the current selection.
                ImportSaveConfigStart();
            });
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportSaveConfigEnd);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportSaveConfigEnd, (o, p) =>
            {
                ImportSaveConfigEnd();
            });
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdatePlayListResolutionVideo);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdatePlayListResolutionVideo, (o, p) =>
            {
                // A resolution change rebuilds the player while keeping the cursor's position,
                // instead of going back to frame 0.
                UpdateVideoControl();
            });
            // The named elements such as playListTimeLine exist only after InitializeComponent.
            // The handlers that use them are attached in EditPlayTimeAxis_Loaded, which detaches
            // itself and so runs once.
            InitializeComponent();
            Loaded += EditPlayTimeAxis_Loaded;
            Unloaded += EditPlayTimeAxis_Unloaded;

            CopyMediaCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecuteCopyMediaCommand);
            DeleteMediaCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecuteDeleteMediaCommand);
            PrevisousPlayCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecutePrevisousPlayCommand);
            RewindPlayCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecuteRewindPlayCommand);
            PlayCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecutePlayCommand);
            PausePlayCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecutePausePlayCommand);
            FastForwardPlayCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecuteFastForwardPlayCommand);
            NextPlayCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecuteNextPlayCommand);
            SetPlaylistThumbnailCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecuteSetPlaylistThumbnailCommand);
            FitMediaScreenCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecuteFitMediaScreenCommand);
            UnDoCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecuteUnDoCommand);
            ReDoCommand = new CommunityToolkit.Mvvm.Input.RelayCommand(ExecuteReDoCommand);

            // At 100 ms, the cursor is updated about ten times a second during playback.
            // Timer_Tick runs on the UI thread, as every DispatcherTimer does.
            _timer = new DispatcherTimer();
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            _timer.Tick += Timer_Tick;
            _iIATimelinePlayer = TimelineService.Instance.CreateIIATimelinePlayer();
            _iIATimelineStory = TimelineService.Instance.CreateIIATimelineStory();
        }

        private void ImportSaveConfigEnd()
        {
            // Only a selected play list is rebuilt; ReadyMedia opens it at frame 0 because no
            // frame is given.
            if (SelectedItem != null)
            {
                ReadyMedia(SelectedItem.ContentsId);
            }
        }

        private void ImportSaveConfigStart()
        {
            ClearMedia();
        }

        private void RefreshReplaceLosedMedia(string p)
        {
            // UnEditMedia sets a dependency property, which must happen on the control's own
            // thread, so the call is marshalled with Dispatcher.Invoke.
            this.Dispatcher.Invoke(() =>
            {
                if (SelectedItem != null)
                {
                    UnEditMedia(SelectedItem);
                }
            });
        }

        /// <summary>
        /// 事件：卸载时执行
        /// </summary>
        private void EditPlayTimeAxis_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pauses only if playback is running; the player itself is not closed here.
            StopPlay();
        }

        /// <summary>
        /// 定时器：触发光标移动事件
        /// </summary>
        private void Timer_Tick(object? sender, EventArgs e)
        {
            // Focus is given back here instead of in the key handler, so it happens after the
            // toggle has finished.
            if (isGetFocus)
            {
                Z_Parid_scrollViewer.Focus();
                isGetFocus = false;
            }
            long currentFrame = _iIATimelinePlayer.GetCurrentFrame();
            // Within 5 frames of the end, the frame is tracked for a stall. Example: at 300 total
            // frames with the player held on 297, the counter rises each tick; after 31 ticks
            // TickCheckCurrentFrame becomes 299, and the check below finds 299 + 1 == 300 and ends
            // playback.
            if (_iIATimelinePlayer.GetDurationFrame() - currentFrame < 5)
            {
                if (currentFrame != TickCheckCurrentFrame)
                {
                    TickFrameCheckTimeIndex = 0;
                    TickCheckCurrentFrame = currentFrame;
                }
                else
                {
                    TickFrameCheckTimeIndex++;
                }
                if (TickFrameCheckTimeIndex > TickFrameCheckTimeCount)
                {
                    TickCheckCurrentFrame = _iIATimelinePlayer.GetDurationFrame() - 1;
                }
            }
            else
            {
                // Away from the end the stall counter is reset, and the player's frame is used as
                // it is.
                TickFrameCheckTimeIndex = 0;
                TickCheckCurrentFrame = currentFrame;
            }
            // Converts the frame to seconds at the helper's frame rate; for example, frame 150 at
            // 30 fps places the cursor at 5 s.
            double time = TickCheckCurrentFrame / MediaFileHelper.GetFps();
            if (currentTime != time)
            {
                playListTimeLine.SetCursorTime(time);
                currentTime = time;
            }
            MediaButtonContral(TickCheckCurrentFrame);
            // End of playback is detected as the frame just before the duration frame. The status
            // flags and the GetPlayStatus message are updated before the player is paused, and the
            // UI thread is held for 60 ms before the pause.
            if (_iIATimelinePlayer?.GetDurationFrame() == (TickCheckCurrentFrame + 1))
            {
                IsShowPlayBtn = true;
                isPlaying = false;
                WeakReferenceMessenger.Default.Send<string?, string>(isPlaying.ToString(), MessageToken.GetPlayStatus);
                isPlayEnd = true;
                Thread.Sleep(60);
                _iIATimelinePlayer.Pause();
                _timer.Stop();
                PauseEnableAnything();
            }
        }

        /// <summary>
        /// 命令：拷贝/粘贴素材
        /// </summary>
        public System.Windows.Input.ICommand CopyMediaCommand { get; set; }

        /// <summary>
        /// 命令：删除素材
        /// </summary>
        public System.Windows.Input.ICommand DeleteMediaCommand { get; set; }

        /// <summary>
        /// 命令：回到上一段
        /// </summary>
        public System.Windows.Input.ICommand PrevisousPlayCommand { get; set; }

        /// <summary>
        /// 命令：快退
        /// </summary>
        public System.Windows.Input.ICommand RewindPlayCommand { get; set; }

        /// <summary>
        /// 命令：播放
        /// </summary>
        public System.Windows.Input.ICommand PlayCommand { get; set; }

        /// <summary>
        /// 命令：暂停
        /// </summary>
        public System.Windows.Input.ICommand PausePlayCommand { get; set; }

        /// <summary>
        /// 命令：快放
        /// </summary>
        public System.Windows.Input.ICommand FastForwardPlayCommand { get; set; }

        /// <summary>
        /// 命令：前进到下一段
        /// </summary>
        public System.Windows.Input.ICommand NextPlayCommand { get; set; }

        /// <summary>
        /// 命令：设置缩略图
        /// </summary>
        public System.Windows.Input.ICommand SetPlaylistThumbnailCommand { get; set; }

        /// <summary>
        /// 命令：适应画面
        /// </summary>
        public System.Windows.Input.ICommand FitMediaScreenCommand { get; set; }

        /// <summary>
        /// 命令：撤销
        /// </summary>
        public System.Windows.Input.ICommand UnDoCommand { get; set; }

        /// <summary>
        /// 命令：重做
        /// </summary>
        public System.Windows.Input.ICommand ReDoCommand { get; set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void ExecuteUnDoCommand()
        {
            // Undo pops the newest snapshot from undoItems and pushes the present items onto
            // redoItems; redo does the same in the other direction.
            RestorePlayItems(undoItems, redoItems);
        }

        private void ExecuteReDoCommand()
        {
            RestorePlayItems(redoItems, undoItems);
        }

        /// <summary>
        /// The selected play list's items with their start times and durations as they are now.
        /// </summary>
        private List<(PlayItemControl control, long time, long duration)> GetPlayItems()
        {
            // Returns null when nothing is selected. The tuples hold the same PlayItemControl
            // instances as the live list, and only the start time and duration are copied as
            // values, so any other change to a control or its ViewModel is not stored in a
            // snapshot.
            return SelectedItem?.ChildrenContent.Select(c => (c, c.ViewModel.PlayBackStaTime, c.ViewModel.Duration)).ToList();
        }

        /// <summary>
        /// Keeps the items as they were before an edit; a new edit ends what could be redone.
        /// </summary>
        private void KeepPlayItems(List<(PlayItemControl control, long time, long duration)> items)
        {
            // Pushing a new edit clears redoItems, so redo is only possible directly after one or
            // more undos.
            undoItems.Push(items);
            redoItems.Clear();
        }

        /// <summary>
        /// Puts back the items last kept in from, keeping the present ones in to, and shows the play
        /// list again as a change of play list does.
        /// </summary>
        private void RestorePlayItems(Stack<List<(PlayItemControl control, long time, long duration)>> from, Stack<List<(PlayItemControl control, long time, long duration)>> to)
        {
            // Does nothing while playing, with no selection, or with an empty source stack, so an
            // undo with no history changes neither stack.
            if (SelectedItem == null || from.Count == 0 || isPlaying)
                return;
            // The present items are kept on the opposite stack before the pop, so that alternating
            // undo and redo swaps the two states back and forth.
            to.Push(GetPlayItems());
            // ChildrenContent and PlayItemList are rebuilt together in the same order, keeping the
            // control list and the model list parallel.
            SelectedItem.ChildrenContent.Clear();
            SelectedItem.PlaylistContent.PlayItemList.Clear();
            foreach (var (control, time, duration) in from.Pop())
            {
                control.ViewModel.PlayBackStaTime = time;
                control.ViewModel.Duration = duration;
                SelectedItem.ChildrenContent.Add(control);
                SelectedItem.PlaylistContent.PlayItemList.Add(control.ViewModel);
            }
            // A new VersionId marks the play list as changed, as every other edit here does.
            SelectedItem.PlaylistContent.VersionId = Guid.NewGuid().ToString();
            // If the restored state is empty, the play list is removed from every time table that
            // refers to it.
            checkPlayListItemCount();
            SelectedItem.Refresh();
            // MediaClose stops and closes the player, resets the cursor to 0 and assigns playlist
            // again. The timeline is then redrawn from ChildrenContent, and UpdatePlayListTimeLine
            // rebuilds the player at frame 0. Unlike a change of selection, the undo and redo
            // stacks are kept.
            MediaClose(SelectedItem);
            ClearChildren();
            foreach (var playItemControl in SelectedItem.ChildrenContent)
            {
                AddCanvasChildren(playItemControl);
            }
            UpdatePlayListTimeLine();
        }

        /// <summary>
        /// 适应媒体画面
        /// </summary>
        private void ExecuteFitMediaScreenCommand()
        {
            playListTimeLine.FitMediaScreen();
        }

        /// <summary>
        /// 设置播放列表缩略图
        /// </summary>
        private void ExecuteSetPlaylistThumbnailCommand()
        {
            // Needs a selected play list with at least one item, because the item under the cursor
            // is read by index.
            if (SelectedItem == null || SelectedItem.PlaylistContent.PlayItemList.Count <= 0)
                return;
            // The size is passed by ref to CreateMediaContentThumbnail, so the service may write
            // back to it.
            VideoResolution saveImageSize = new()
            {
                Width = 192,
                Height = 108
            };

            // The image file is named after the play list's ContentsId with a .png extension, in
            // the project's thumbnail folder, so a new thumbnail replaces the path of an earlier
            // one.
            string localSaveImagePath = Path.Combine(ProjectManager.GetInstance().GetThumbnailPath(), SelectedItem.PlaylistContent.ContentsId + ".png");
            // Stored in whole seconds, with the fraction truncated: a cursor at 12.8 s stores 12.
            SelectedItem.PlaylistContent.ThumbnailTime = (long)CurrentCursorTime.TotalSeconds;
            // Looks the index up in the items sorted by start time, which is the same order
            // GetPlaylistItemIndexByTime uses, so the index and the item agree.
            int playItemIndex = GetPlaylistItemIndexByTime(CurrentCursorTime.TotalSeconds);
            var item = playlist?.PlayItemList
                .OrderBy(item => item.PlayBackStaTime)
                .ToList()[playItemIndex];

            if (item.ContentsType == ContentsTypes.Video)
            {
                bool _fastMode = SingletonModel.GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
                // Video items render a frame at the cursor's time, in milliseconds, with the
                // fast-mode setting from the global play list settings.
                if (TimelineService.Instance.CreateMediaContentThumbnail(CmsDataManager.Default.GetIIATimelineMediaContent(item.MediaId).CIntPtr, (long)CurrentCursorTime.TotalMilliseconds, ref saveImageSize, localSaveImagePath, _fastMode))
                {
                    // On success, the saved image is reduced to 108 x 64 and registered as the
                    // play list's thumbnail; on failure, a black 108 x 64 image is registered
                    // instead.
                    CmsDataManager.Default.AddContentThumbnail(SelectedItem.PlaylistContent.ContentsId, MediaFileHelper.GetThumbnail(localSaveImagePath, 108, 64).bmp);
                }
                else
                {
                    CmsDataManager.Default.AddContentThumbnail(SelectedItem.PlaylistContent.ContentsId, MediaFileHelper.CreateBlackImg(108, 64));
                }
            }
            else if (item.ContentsType == ContentsTypes.Image)
            {
                // Image items reuse the thumbnail already kept for the media.
                var url = CmsDataManager.Default.GetContentThumbnail(item.MediaId);
                CmsDataManager.Default.AddContentThumbnail(SelectedItem.PlaylistContent.ContentsId, url);
            }
        }

        private void ExecuteDeleteMediaCommand()
        {
            // The version is renewed before the selection is checked, so it changes even when no
            // item is selected and the method returns.
            if (SelectedItem == null || playlist == null || playlist.PlayItemList.Count == 0) return;
            playlist.VersionId = Guid.NewGuid().ToString();
            var playListMouseSelect = playListTimeLine.GetSelectedControl();
            if (playListMouseSelect == null) return;
            // The snapshot is taken before the removal, so that undo brings the deleted control
            // back.
            KeepPlayItems(GetPlayItems());
            playListTimeLine.RemoveChildren(playListMouseSelect);
            // The control and its ViewModel leave both lists together, keeping ChildrenContent and
            // PlayItemList parallel.
            RemoveChildren((PlayItemControl)playListMouseSelect.element);
            // Removes the play list from the time tables when this delete emptied it.
            checkPlayListItemCount();
            SelectedItem.Refresh();
            IsReady = false;
            // With no items left, the player is closed instead of rebuilt, and the buttons take
            // the start-of-list state.
            if (playlist.PlayItemList.Count == 0)
            {
                playListTimeLine.SetCursorTime(0);
                _iIATimelinePlayer?.Close();
                MediaButtonContral(0);
            }
            else
            {
                Mouse.SetCursor(Cursors.Wait);
                // Cursor seconds times fps, in decimal and truncated. Example: at 30 fps with a 10
                // s play list, 4.5 s gives frame 135, and a cursor left at 12 s (360) is clamped
                // to 300.
                long currentFrame = (int)((decimal)playListTimeLine.GetCursorTime() * (decimal)MediaFileHelper.GetFps());
                long maxFrame = (long)(playlist.Duration * MediaFileHelper.GetFps());
                if (currentFrame >= maxFrame)
                {
                    currentFrame = maxFrame;
                }
                // ReadyMedia can return true with IsReady still false when the player did not
                // report paused within its polling loop; one more attempt is made after 500 ms.
                if (ReadyMedia(SelectedItem.ContentsId, (int)currentFrame) && !IsReady)
                {
                    Thread.Sleep(500);
                    ReadyMedia(SelectedItem.ContentsId, (int)currentFrame);
                }
                Mouse.SetCursor(Cursors.Arrow);
                MediaButtonContral(currentFrame);
            }

            WeakReferenceMessenger.Default.Send<string?, string>("ShowPropertyPage", MessageToken.HidePropertyPage);
        }

        private void checkPlayListItemCount()
        {
            // Runs only for an empty play list. Each time table is scanned from the end, so
            // RemoveAt does not skip entries: with entries [A, B, A] and A removed, index 2 goes,
            // 1 stays and 0 goes.
            if (playlist != null && playlist.PlayItemList.Count == 0)
            {
                var timeTables = CmsDataManager.Default.TimeTableList;
                foreach (var timeTable in timeTables)
                {
                    for (int i = timeTable.PlayListInfoList.Count - 1; i >= 0; i--)
                    {
                        if (timeTable.PlayListInfoList[i].PlayListContentId == playlist.ContentsId)
                        {
                            timeTable.PlayListInfoList.RemoveAt(i);
                        }
                    }
                }
            }

        }

        private void ExecuteCutMediaCommand()
        {
            if (SelectedItem == null)
                return;
            var playListContentModel = SelectedItem;
            var mouseOverControl = playListTimeLine.GetCursorOverControl();
            if (playListContentModel != null && mouseOverControl != null && mouseOverControl.playItemInformation != null)
            {
                // The cursor time is truncated to whole seconds. Example: an item at 5 s lasting 6
                // s with the cursor at 7.6 s keeps 5–7, and the copy starts at 7 with duration 11
                // − 7 = 4.
                double time = (long)playListTimeLine.GetCursorTime();
                double end = mouseOverControl.Time + mouseOverControl.Duration;
                playListTimeLine.UpdateDrawObject(mouseOverControl, mouseOverControl.Time, time - mouseOverControl.Time);
                var selectedInformation = mouseOverControl.playItemInformation;
                // The factory builds the new item from the one under the cursor; the fields below
                // are then copied or set one by one.
                PlayItemInformation newPlayItemInformation = (PlayItemInformation)IIAController.Controller.CmsFactory.Defalut.CreateContent(selectedInformation);
                newPlayItemInformation.ContentsName = selectedInformation.ContentsName;
                newPlayItemInformation.SourcePath = selectedInformation.SourcePath;
                newPlayItemInformation.Duration = (long)(end - time);
                newPlayItemInformation.MediaId = selectedInformation.MediaId;
                newPlayItemInformation.ContentsType = selectedInformation.ContentsType;
                newPlayItemInformation.PlaylistId = selectedInformation.PlaylistId;
                var url = CmsDataManager.Default.GetContentThumbnail(selectedInformation.MediaId);
                CmsDataManager.Default.AddContentThumbnail(newPlayItemInformation.MediaId, url);
                newPlayItemInformation.DefaultDuration = selectedInformation.Duration;
                var mediaContent = CmsDataManager.Default.GetIIATimelineMediaContent(selectedInformation.MediaId);
                CmsDataManager.Default.AddIIATimelineMediaContent(newPlayItemInformation.MediaId, mediaContent);
                newPlayItemInformation.PlayBackStaTime = (long)time;
                newPlayItemInformation.FileSize = selectedInformation.FileSize;
                PlayItemControl cloneControl = new PlayItemControl(newPlayItemInformation);
                playListTimeLine.AddPlayContentAuto(80, 80, cloneControl);
                playListContentModel.ChildrenContent.Add(cloneControl);
                playListContentModel.PlaylistContent.PlayItemList.Add(newPlayItemInformation);
                playlist = playListContentModel.PlaylistContent;
                // Only the timeline and the lists are changed here; IsReady is cleared so the next
                // transport command rebuilds the player.
                IsReady = false;
            }
        }

        private void ExecuteCopyMediaCommand()
        {
            if (SelectedItem == null || playlist == null || playlist.PlayItemList.Count == 0) return;
            playlist.VersionId = Guid.NewGuid().ToString();
            var playListContentModel = SelectedItem;
            var playListMouseSelect = playListTimeLine.GetSelectedControl();
            if (playListContentModel != null && playListMouseSelect != null && playListMouseSelect.playItemInformation != null)
            {
                // The snapshot is taken before the copy is added, so undo removes it.
                KeepPlayItems(GetPlayItems());
                Mouse.SetCursor(Cursors.Wait);
                var selectedInformation = playListMouseSelect.playItemInformation;
                // Fades, default duration, thumbnail and media content are copied; the thumbnail
                // and media content are copied from the source's ContentsId to the new item's
                // ContentsId.
                PlayItemInformation newPlayItemInformation = (PlayItemInformation)IIAController.Controller.CmsFactory.Defalut.CreateContent(selectedInformation);
                newPlayItemInformation.ContentsName = selectedInformation.ContentsName;
                newPlayItemInformation.SourcePath = selectedInformation.SourcePath;
                newPlayItemInformation.Duration = selectedInformation.Duration;
                newPlayItemInformation.MediaId = selectedInformation.MediaId;
                newPlayItemInformation.ContentsType = selectedInformation.ContentsType;
                newPlayItemInformation.PlaylistId = selectedInformation.PlaylistId;
                newPlayItemInformation.FadeInTime = selectedInformation.FadeInTime;
                newPlayItemInformation.FadeOutTime = selectedInformation.FadeOutTime;
                CmsDataManager.Default.CopyContentThumbnail(selectedInformation.ContentsId, newPlayItemInformation.ContentsId);
                newPlayItemInformation.DefaultDuration = selectedInformation.DefaultDuration;
                CmsDataManager.Default.CopyIIATimelineMediaContent(selectedInformation.ContentsId, newPlayItemInformation.ContentsId);
                // The copy is placed one second after the current end of the play list; for
                // example, a 20 s play list gives a start of 21 s.
                newPlayItemInformation.PlayBackStaTime = playlist.Duration + 1;
                PlayItemControl cloneControl = new PlayItemControl(newPlayItemInformation);
                playListTimeLine.AddPlayContentAuto(80, 80, cloneControl);
                playListContentModel.ChildrenContent.Add(cloneControl);
                playListContentModel.PlaylistContent.PlayItemList.Add(newPlayItemInformation);
                playlist = playListContentModel.PlaylistContent;
                IsReady = false;
                // The cursor frame is read before the rebuild, which opens at frame 0. It is
                // clamped against the play list's new duration, and after 200 ms the player seeks
                // back to it.
                long currentFrame = (int)((decimal)playListTimeLine.GetCursorTime() * (decimal)MediaFileHelper.GetFps());
                if (ReadyMedia(SelectedItem.ContentsId) && !IsReady)
                {
                    Thread.Sleep(500);
                    ReadyMedia(SelectedItem.ContentsId);
                }
                long maxFrame = (long)(playlist.Duration * MediaFileHelper.GetFps());
                if (currentFrame >= maxFrame)
                {
                    currentFrame = maxFrame;
                }
                Thread.Sleep(200);
                _iIATimelinePlayer?.Seek((int)currentFrame);
                Thread.Sleep(15);
                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// 暂停播放执行停止播放
        /// </summary>
        public void StopPlay()
        {
            // Also used when the control unloads, so that playback does not go on while the
            // control is not shown.
            if (isPlaying)
            {
                ExecutePausePlayCommand();
            }
        }

        /// <summary>
        /// 前进到下一段
        /// </summary>
        private void ExecuteNextPlayCommand()
        {
            if (playlist == null || playlist.PlayItemList.Count == 0)
                return;
            // Every transport command prepares the player first if IsReady is false, and stops if
            // preparing fails.
            if (IsReady == false)
            {
                if (!ReadyMedia(SelectedItem.ContentsId))
                    return;
            }

            if (isPlaying)
            {
                _timer.Stop();
            }

            // Jumps to the end of the item under CurrentCursorTime, which is the next item's
            // start. Example with items 0–5 and 5–12 at 30 fps: a cursor at 3 s seeks to frame
            // 150, and a cursor at 6 s reaches 12, the end.
            int currentIndex = GetPlaylistItemIndexByTime(CurrentCursorTime.TotalSeconds);
            PlayItemInformation playItemInformation = GetPlaylistItemByIndex(currentIndex);
            double nextTime = playItemInformation.PlayBackStaTime + playItemInformation.Duration;
            long frame = 0;
            // At or past the end, the seek goes to the last frame, duration frame − 1. A failed
            // seek shows an error and leaves the timer stopped.
            if (nextTime >= playlist.Duration)
            {
                frame = _iIATimelinePlayer.GetDurationFrame();
                if (!_iIATimelinePlayer.Seek((int)frame - 1))
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                    return;
                }
            }
            else
            {
                frame = (int)((decimal)nextTime * (decimal)MediaFileHelper.GetFps());
                if (!_iIATimelinePlayer.Seek((int)frame))
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                    return;
                }
            }

            playListTimeLine.SetCursorTime(nextTime);
            CurrentCursorTime = TimeSpan.FromSeconds(nextTime);
            MediaButtonContral(frame);
            // Reaching the end this way sets the same finished state as Timer_Tick, so the next
            // Play restarts from 0.
            if (nextTime >= playlist.Duration)
            {
                _iIATimelinePlayer.Pause();
                isPlayEnd = true;//播放已到播放列表末尾
                _timer.Stop();

                IsShowPlayBtn = true;
                isPlaying = false;
                WeakReferenceMessenger.Default.Send<string?, string>(isPlaying.ToString(), MessageToken.GetPlayStatus);
                PauseEnableAnything();
            }
            else
            {
                // If still playing, the timer resumes polling from the new position.
                if (isPlaying)
                {
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// 快放
        /// </summary>
        private void ExecuteFastForwardPlayCommand()
        {
            if (playlist == null || playlist.PlayItemList.Count == 0)
                return;
            if (IsReady == false)
            {
                if (!ReadyMedia(SelectedItem.ContentsId))
                    return;
            }

            if (isPlaying)
            {
                _timer.Stop();
            }

            double time = playListTimeLine.GetCursorTime();
            // Adds Utilities.SkipSeconds in decimal, so that repeated skips do not build up binary
            // rounding errors.
            time = (double)((decimal)time + Utilities.Utilities.SkipSeconds);
            long frame = 0;
            // A skip past the end seeks to the last frame, and the cursor is shown at the play
            // list's duration instead of the overshooting time.
            if (time >= playlist.Duration)
            {
                frame = _iIATimelinePlayer.GetDurationFrame();
                if (!_iIATimelinePlayer.Seek((int)frame - 1))
                {
                    Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                    return;
                }
            }
            else
            {
                frame = (int)((decimal)time * (decimal)MediaFileHelper.GetFps());
                if (!_iIATimelinePlayer.Seek((int)frame))
                {
                    Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                    return;
                }
            }
            CurrentCursorTime = TimeSpan.FromSeconds(time > playlist.Duration ? playlist.Duration : time);
            playListTimeLine.SetCursorTime(time > playlist.Duration ? playlist.Duration : time);
            MediaButtonContral(frame);
            if (time >= playlist.Duration)
            {
                _iIATimelinePlayer.Pause();
                isPlayEnd = true;//播放已到播放列表末尾
                _timer.Stop();

                IsShowPlayBtn = true;
                isPlaying = false;
                WeakReferenceMessenger.Default.Send<string?, string>(isPlaying.ToString(), MessageToken.GetPlayStatus);
                PauseEnableAnything();
            }
            else
            {
                if (isPlaying)
                {
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// 暂停播放
        /// </summary>
        private void ExecutePausePlayCommand()
        {
            if (playlist == null || playlist.PlayItemList.Count == 0)
                return;

            // The timer is stopped before the pause, so no tick runs while the frame is being
            // read. If Pause fails, an error is shown and isPlaying stays unchanged.
            _timer.Stop();
            if (!_iIATimelinePlayer.Pause())
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                return;
            }
            // The UI thread waits 100 ms before reading the frame the player stopped on.
            Thread.Sleep(100);
            if (isPlaying)
            {
                // The cursor is placed one frame after the player's frame: frame 90 at 30 fps
                // gives 3 s + 0.0333 s. This is done only when playback was running, so pausing
                // while already paused does not move the cursor.
                double time = (double)(_iIATimelinePlayer.GetCurrentFrame() / (decimal)MediaFileHelper.GetFps());
                decimal frameTime = (decimal)(1d / MediaFileHelper.GetFps());
                time = (double)((decimal)time + frameTime);
                playListTimeLine.SetCursorTime(time);
            }
            IsShowPlayBtn = true;
            isPlaying = false;
            WeakReferenceMessenger.Default.Send<string?, string>(isPlaying.ToString(), MessageToken.GetPlayStatus);
            PauseEnableAnything();
        }

        /// <summary>
        /// 播放
        /// </summary>
        private void ExecutePlayCommand()
        {
            if (playlist == null || playlist.PlayItemList.Count == 0)
                return;
            if (IsReady == false)
            {
                if (!ReadyMedia(SelectedItem.ContentsId))
                    return;
            }
            // Blocks drags and drops and editing while playing; PauseEnableAnything undoes this
            // when playback stops.
            PlayingDisableAnything();

            IsShowPlayBtn = false;

            // After the end was reached, Play starts over from time 0 instead of from the last
            // frame.
            if (isPlayEnd)
            {
                isPlayEnd = false;
                CurrentCursorTime = TimeSpan.FromSeconds(0);
                playListTimeLine.SetCursorTime(0);
                _iIATimelinePlayer?.Stop();
            }

            isPlaying = true;
            WeakReferenceMessenger.Default.Send<string?, string>(isPlaying.ToString(), MessageToken.GetPlayStatus);
            // The timer starts before the player, so polling is running once playback begins.
            _timer?.Start();
            _iIATimelinePlayer?.Play();
        }

        /// <summary>
        /// 快退
        /// </summary>
        private void ExecuteRewindPlayCommand()
        {
            if (playlist == null || playlist.PlayItemList.Count == 0)
                return;
            if (IsReady == false)
            {
                if (!ReadyMedia(SelectedItem.ContentsId))
                    return;
            }

            if (isPlaying)
            {
                _timer.Stop();
            }

            double time = playListTimeLine.GetCursorTime();
            // Subtracts Utilities.SkipSeconds in decimal and stops at 0, so rewinding near the
            // start seeks to frame 0.
            time = (double)((decimal)time - Utilities.Utilities.SkipSeconds);
            time = time < 0 ? 0 : time;
            long frame = (int)((decimal)time * (decimal)MediaFileHelper.GetFps());
            if (!_iIATimelinePlayer.Seek((int)frame))
            {
                Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                return;
            }
            playListTimeLine.SetCursorTime(time);
            CurrentCursorTime = TimeSpan.FromSeconds(time);
            MediaButtonContral(frame);

            // Moving back from the end clears the finished state, so that the next Play continues
            // from here instead of restarting.
            if (time < playlist.Duration)
            {
                isPlayEnd = false;
            }

            if (isPlaying)
            {
                _timer.Start();
            }
            else
            {
                // When paused, editing is enabled again, as after a pause.
                PauseEnableAnything();
            }
        }

        /// <summary>
        /// 回到上一段
        /// </summary>
        private void ExecutePrevisousPlayCommand()
        {
            if (playlist == null || playlist.PlayItemList.Count == 0)
                return;
            if (IsReady == false)
            {
                if (!ReadyMedia(SelectedItem.ContentsId))
                    return;
            }

            if (isPlaying)
            {
                _timer.Stop();
            }

            // Seeks to the start of the item before the current one, or to the start of the
            // current one once playback has ended. With items 0–5 and 5–12, a cursor at 7 s goes
            // to 0 s; at the end it goes to 5 s. GetPlaylistItemByIndex turns an index of −1 into
            // 0.
            int currentIndex = GetPlaylistItemIndexByTime(CurrentCursorTime.TotalSeconds);
            double time = GetPlaylistItemByIndex(isPlayEnd ? currentIndex : currentIndex - 1).PlayBackStaTime;
            long frame = (int)((decimal)time * (decimal)MediaFileHelper.GetFps());
            if (!_iIATimelinePlayer.Seek((int)frame))
            {
                Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                return;
            }
            playListTimeLine.SetCursorTime(time);
            CurrentCursorTime = TimeSpan.FromSeconds(time);
            MediaButtonContral(frame);
            if (time < playlist.Duration)
            {
                isPlayEnd = false;
            }
            if (isPlaying)
            {
                _timer.Start();
            }
            else
            {
                // When paused and back at the start, the pause state is set again so that the play
                // button and editing are available.
                if (time <= 0)
                {
                    IsShowPlayBtn = true;
                    isPlaying = false;
                    WeakReferenceMessenger.Default.Send<string?, string>(isPlaying.ToString(), MessageToken.GetPlayStatus);
                    _iIATimelinePlayer.Pause();
                    _timer.Stop();

                    PauseEnableAnything();
                }
            }
        }

        /// <summary>
        /// 停止并关闭播放器，清空时间线中的媒体
        /// </summary>
        private void ClearMedia()
        {
            // Stop and then Close. If either call fails, the method returns before the story and
            // the AV items are released.
            if (!_iIATimelinePlayer.Stop())
            {
                Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                return;
            }
            if (!_iIATimelinePlayer.Close())
            {
                Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                return;
            }
            _iIATimelineStory?.Clear();
            // Each AV item is disposed before the list is emptied, because the story no longer
            // refers to them after Clear.
            foreach (var playItem in iIATimelineAVItems)
            {
                playItem.Dispose();
            }
            iIATimelineAVItems.Clear();
        }

        /// <summary>
        /// 加载播放列表的媒体文件数据，加载完毕后可以任意播放
        /// </summary>
        /// <param name="playlistId">播放列表id</param>
        /// <param name="defaultFrame">跳转到指定帧</param>
        /// <returns></returns>
        private bool ReadyMedia(string playlistId, int defaultFrame = 0)
        {
            // Returns false without touching the player for a missing or empty play list, so
            // callers keep IsReady false.
            if (playlist == null || playlist.PlayItemList.Count == 0)
                return false;
            // When a media path is in error, the dialog decides: preparing continues only if it
            // returns true, and null counts as false.
            if (MediaFileHelper.GetPlayPathError(playlist))
            {
                if (!MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_PlayPathErrorCode).GetValueOrDefault())
                {
                    return false;
                }
            }
            if (!_iIATimelinePlayer.Close())
            {
                Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                return false;
            }
            // The story is built in start-time order, which is the order the index lookups in this
            // class also use.
            var playItemList = playlist.PlayItemList
                .OrderBy(it => it.PlayBackStaTime)
                .ToList();
            _iIATimelineStory?.Clear();
            foreach (var playItem in iIATimelineAVItems)
            {
                playItem.Dispose();
            }
            iIATimelineAVItems.Clear();
            foreach (var playItem in playItemList)
            {

                IIATimelineMediaContent mediaContent = CmsDataManager.Default.GetIIATimelineMediaContent(playItem.MediaId);
                // Start and end are passed in milliseconds: an item at 5 s lasting 3 s spans 5000
                // to 8000. An item whose creation returns null is left out of the story without an
                // error.
                IIATimelineAVItem aVItem = TimelineService.Instance.CreateIIATimelineItem(mediaContent, MediaFileHelper.TagetVideoFormat, MediaFileHelper.TagetAudioFormat, playItem.PlayBackStaTime * 1000, (playItem.PlayBackStaTime + playItem.Duration) * 1000);
                if (aVItem != null)
                {
                    _iIATimelineStory?.AddAVLayerItem(aVItem);
                    iIATimelineAVItems.Add(aVItem);
                }
            }
            // FixTimelineItem runs once, after all items have been added and before the player
            // opens the story.
            _iIATimelineStory?.FixTimelineItem();

            bool _fastMode = SingletonModel.GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
            // Opens into playBoxHandle, which stays IntPtr.Zero until a GetSinglePlayData message
            // has arrived.
            if (!_iIATimelinePlayer.Open(playBoxHandle, MediaFileHelper.TagetVideoFormat, MediaFileHelper.TagetAudioFormat, _iIATimelineStory, _fastMode))
            {
                Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                return false;
            }
            Thread.Sleep(35);//IIATimelinePlayer.Open()中有等待播放器处于暂停 先等待35ms否则返回的播放状态还不是暂停
            // Seeks to the requested frame and pauses, so that frame is shown without playback
            // starting.
            if (!_iIATimelinePlayer.Seek(defaultFrame))
            {
                Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                return false;
            }
            var pause = _iIATimelinePlayer.Pause();
            if (!pause)
            {
                Views.Windows.MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                return false;
            }
            // Polls up to 100 times at 10 ms, about 1 s, for status 2. If the status never comes,
            // the method still returns true with IsReady false, which is the case the callers
            // retry after 500 ms.
            for (int i = 0; i < 100; i++)
            {
                Thread.Sleep(10);
                if (_iIATimelinePlayer.GetdwStatus() == 2) //0：空闲 1：初始化 2：暂停 3：播放中
                {
                    IsReady = true;
                    break;
                }
            }
            Thread.Sleep(200);
            // The element received with the handle is shown after a further 200 ms wait.
            control.Visibility = Visibility.Visible;
            return true;
        }

        /// <summary>
        /// 逻辑控制播放按钮
        /// </summary>
        /// <param name="frame"></param>
        private void MediaButtonContral(long frame)
        {
            // Chooses one of three button states. With 300 frames: frame 0 gives the start state,
            // 299 or more the end state, and any other frame enables every button. With no player,
            // the lifted comparison with null is false, so every button is enabled.
            if (frame == 0)
            {
                FirstMediaDisable();
            }
            else if (frame + 1 >= _iIATimelinePlayer?.GetDurationFrame())
            {
                LastMediaDisable();
            }
            else
            {
                FirstLastMediaEnable();
            }
        }

        /// <summary>
        /// 播放列表末尾时的按钮状态
        /// </summary>
        private void LastMediaDisable()
        {
            // At the end, forward and next are disabled, while previous and rewind stay enabled.
            IsFirstMediaEnable = true;
            IsLastMediaEnable = false;
            IsFastForwardPlayEnd = false;
            IsRewindPlayHead = true;
        }

        /// <summary>
        /// 播放列表开头时的按钮状态
        /// </summary>
        private void FirstMediaDisable()
        {
            // At the start, previous and rewind are disabled. These values are also the dependency
            // properties' defaults.
            IsFirstMediaEnable = false;
            IsLastMediaEnable = true;
            IsFastForwardPlayEnd = true;
            IsRewindPlayHead = false;
        }

        /// <summary>
        /// 启用所有按钮
        /// </summary>
        private void FirstLastMediaEnable()
        {
            IsFirstMediaEnable = true;
            IsLastMediaEnable = true;
            IsFastForwardPlayEnd = true;
            IsRewindPlayHead = true;
        }

        /// <summary>
        /// 根据时间点返回索引
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private int GetPlaylistItemIndexByTime(double time)
        {
            // The time is clamped to the duration. The exact end maps to the last index and 0 maps
            // to index 0; any other time picks the first sorted item with start ≤ time < start +
            // duration. Items 0–5 and 5–12 give 1 for 5 s and 0 for 4.9 s, and a time in a gap
            // also gives 0.
            time = time > playlist.Duration ? playlist.Duration : time;
            int count = playlist.PlayItemList.Count;
            int index = 0;
            var playItemList = playlist?.PlayItemList
                .OrderBy(item => item.PlayBackStaTime)
                .ToList();

            if (time == playlist.Duration)
            {
                index = count - 1;
                return index;
            }
            if (time == 0)
            {
                return 0;
            }
            for (int i = 0; i < count; i++)
            {
                if (playItemList?[i].PlayBackStaTime <= time
                    && playItemList[i].PlayBackStaTime + playItemList[i].Duration > time)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// 根据索引返回播放项
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private PlayItemInformation GetPlaylistItemByIndex(int index)
        {
            // The index is clamped to 0..count − 1 and then read from the items sorted by start
            // time, matching the indices GetPlaylistItemIndexByTime returns.
            if (index < 0)
            {
                index = 0;
            }
            var count = playlist.PlayItemList.Count;
            if (index >= count)
            {
                index = count - 1;
            }
            var playItemList = playlist?.PlayItemList
                .OrderBy(item => item.PlayBackStaTime)
                .ToList();
            return playItemList[index];
        }

        /// <summary>
        /// 返回当前光标时间下的媒体文件的时间段
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        private (long start, long end) GetPlaylistItemRangeTimeByCursor(double time)
        {
            // Searches PlayItemList in stored order, not sorted, and returns (0, 0) when no item
            // contains the time, with start inclusive and end exclusive.
            int count = playlist?.PlayItemList?.Count ?? 0;
            long start = 0;
            long end = 0;

            for (int i = 0; i < count; i++)
            {
                if (playlist?.PlayItemList[i].PlayBackStaTime <= time
                    && playlist.PlayItemList[i].PlayBackStaTime + playlist.PlayItemList[i].Duration > time)
                {
                    start = playlist.PlayItemList[i].PlayBackStaTime;
                    end = playlist.PlayItemList[i].PlayBackStaTime + playlist.PlayItemList[i].Duration;
                    break;
                }
            }

            return (start, end);
        }

        /// <summary>
        /// 根据时间段返回最接近的播放项
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private PlayItemInformation GetPlaylistItemIndexByRangeTimeABS(long start, long end, bool isNext)
        {
            int count = playlist?.PlayItemList?.Count ?? 0;
            int index_start = -1;
            int index_end = -1;
            // Only differences below 10000 count as matches, and ties keep the earlier item.
            long minD = 10000;
            long minD_2 = 10000;
            for (int i = 0; i < count; i++)
            {
                // Here tmp_start holds an item's end and tmp_end its start. With isNext, the
                // result is the item whose start is nearest the given end; otherwise it is the
                // item whose end is nearest the given start. Example with items 0–5, 5–12 and
                // 12–20 and the range 5–12: next gives 12–20, and otherwise 0–5.
                long tmp_start = playlist.PlayItemList[i].PlayBackStaTime + playlist.PlayItemList[i].Duration;
                long tmp_end = playlist.PlayItemList[i].PlayBackStaTime;

                if (Math.Abs(tmp_end - end) < minD_2)
                {
                    minD_2 = Math.Abs(tmp_end - end);
                    index_start = i;
                }

                if (Math.Abs(tmp_start - start) < minD)
                {
                    minD = Math.Abs(tmp_start - start);
                    index_end = i;
                }
            }

            if (isNext)
            {
                return playlist.PlayItemList[index_start];
            }
            return playlist.PlayItemList[index_end];
        }

        /// <summary>
        /// 根据时间转为帧
        /// </summary>
        /// <param name="playItem"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private int GetFrameByTime(PlayItemInformation playItem, double time)
        {
            // Multiplies the time by fps and rounds half up: 1.01 s at 30 fps gives 30.3, which
            // becomes 30, and 1.02 s gives 30.6, which becomes 31. The playItem argument does not
            // enter the result.
            double fps = time * MediaFileHelper.GetFps();
            return (int)(fps % 2 == 0 || fps % 1 < 0.5 ? Math.Floor(fps) : Math.Ceiling(fps));
        }

        /// <summary>
        /// 根据帧转为时间
        /// </summary>
        /// <param name="playItem"></param>
        /// <returns></returns>
        private double GetTimeByFrame(PlayItemInformation playItem)
        {
            // Converts the player's current frame to seconds and rounds half up to whole seconds:
            // at 30 fps, frame 100 (3.33 s) gives 3 and frame 105 (3.5 s) gives 4.
            double time = _iIATimelinePlayer.GetCurrentFrame() / (double)MediaFileHelper.GetFps();
            time = time % 2 == 0 || time % 1 < 0.5 ? Math.Floor(time) : Math.Ceiling(time);
            return time;
        }

        /// <summary>
        /// 根据帧转为时间
        /// </summary>
        /// <param name="playItem"></param>
        /// <param name="frame"></param>
        /// <returns></returns>
        private double GetTimeByFrame(PlayItemInformation playItem, long frame)
        {
            // Same whole-second rounding for a given frame. The arrow keys use it, so after a
            // one-frame step the cursor is drawn at a whole second, even though the player sits on
            // the exact frame.
            double time = frame / (double)MediaFileHelper.GetFps();
            time = time % 2 == 0 || time % 1 < 0.5 ? Math.Floor(time) : Math.Ceiling(time);
            return time;
        }

        /// <summary>
        /// 开始播放禁用
        /// </summary>
        private void PlayingDisableAnything()
        {
            // IsPauseStatus false makes the drag and drop handlers ignore input. The
            // SetPlaylistPlayStatus message carries "False" while playing and "True" when paused.
            IsPauseStatus = false;
            playListTimeLine.ShowShadowSp();
            WeakReferenceMessenger.Default.Send<string?, string>(false.ToString(), MessageToken.SetPlaylistPlayStatus); //禁用素材列表删除
        }

        /// <summary>
        /// 暂停播放启用
        /// </summary>
        private void PauseEnableAnything()
        {
            // Reverses PlayingDisableAnything: drops are accepted again and the message carries
            // "True".
            IsPauseStatus = true;
            playListTimeLine.HideShadowSp();
            WeakReferenceMessenger.Default.Send<string?, string>(true.ToString(), MessageToken.SetPlaylistPlayStatus); //启动素材列表删除
        }

        /// <summary>
        /// 无媒体文件状态
        /// </summary>
        public bool UnLosedMedia
        {
            // Opposite of the play list's IsLosed flag, written by UnEditMedia; the default is
            // true.
            get { return (bool)GetValue(UnLosedMediaProperty); }
            set { SetValue(UnLosedMediaProperty, value); }
        }

        public static readonly DependencyProperty UnLosedMediaProperty =
            DependencyProperty.Register("UnLosedMedia", typeof(bool), typeof(EditPlayTimeAxis), new PropertyMetadata(true));

        /// <summary>
        /// 暂停播放标志
        /// </summary>
        public bool IsPauseStatus
        {
            // True whenever playback is not running; the drag and drop handlers check it before
            // doing anything.
            get { return (bool)GetValue(IsPauseStatusProperty); }
            set { SetValue(IsPauseStatusProperty, value); }
        }

        public static readonly DependencyProperty IsPauseStatusProperty =
            DependencyProperty.Register("IsPauseStatus", typeof(bool), typeof(EditPlayTimeAxis), new PropertyMetadata(true));


        /// <summary>
        /// 是否单素材倍速播放已到末尾
        /// </summary>
        public bool IsFastForwardPlayEnd
        {
            get { return (bool)GetValue(IsFastForwardPlayEndProperty); }
            set { SetValue(IsFastForwardPlayEndProperty, value); }
        }

        public static readonly DependencyProperty IsFastForwardPlayEndProperty =
            DependencyProperty.Register("IsFastForwardPlayEnd", typeof(bool), typeof(EditPlayTimeAxis), new PropertyMetadata(true));

        /// <summary>
        /// 是否单素材倍速播放未到开头
        /// </summary>
        public bool IsRewindPlayHead
        {
            get { return (bool)GetValue(IsRewindPlayHeadProperty); }
            set { SetValue(IsRewindPlayHeadProperty, value); }
        }

        public static readonly DependencyProperty IsRewindPlayHeadProperty =
            DependencyProperty.Register("IsRewindPlayHead", typeof(bool), typeof(EditPlayTimeAxis), new PropertyMetadata(false));

        /// <summary>
        /// 是否播放列表开始
        /// </summary>
        public bool IsFirstMediaEnable
        {
            get { return (bool)GetValue(IsFirstMediaEnableProperty); }
            set { SetValue(IsFirstMediaEnableProperty, value); }
        }

        public static readonly DependencyProperty IsFirstMediaEnableProperty =
            DependencyProperty.Register("IsFirstMediaEnable", typeof(bool), typeof(EditPlayTimeAxis), new PropertyMetadata(false));


        /// <summary>
        /// 是否播放列表末尾
        /// </summary>
        public bool IsLastMediaEnable
        {
            get { return (bool)GetValue(IsLastMediaEnableProperty); }
            set { SetValue(IsLastMediaEnableProperty, value); }
        }

        public static readonly DependencyProperty IsLastMediaEnableProperty =
            DependencyProperty.Register("IsLastMediaEnable", typeof(bool), typeof(EditPlayTimeAxis), new PropertyMetadata(true));

        /// <summary>
        /// 是否显示播放按钮
        /// </summary>
        public bool IsShowPlayBtn
        {
            get { return (bool)GetValue(IsShowPlayBtnProperty); }
            set { SetValue(IsShowPlayBtnProperty, value); }
        }

        public static readonly DependencyProperty IsShowPlayBtnProperty =
            DependencyProperty.Register("IsShowPlayBtn", typeof(bool), typeof(EditPlayTimeAxis), new PropertyMetadata(true));

        /// <summary>
        /// 播放列表的数据模型
        /// </summary>
        public PlayListContentModel SelectedItem
        {
            // Setting a new value resets the player and redraws the timeline through
            // OnSelectedItemChanged.
            get { return (PlayListContentModel)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(PlayListContentModel), typeof(EditPlayTimeAxis), new PropertyMetadata(null, OnSelectedItemChanged));

        /// <summary>
        /// 播放列表发生变化
        /// </summary>
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Changes made before the control is initialized are ignored, because the timeline
            // parts it redraws do not exist yet.
            if (d is EditPlayTimeAxis control && control.IsInitialized)
            {
                var newValue = (PlayListContentModel)e.NewValue;
                // MediaClose runs first, so that playlist refers to the new selection before the
                // timeline is redrawn and UpdatePlayListTimeLine prepares it at frame 0.
                control.MediaClose(newValue);
                // The snapshots hold the previous play list's controls, so both stacks are emptied
                // on every change of selection.
                control.undoItems.Clear();
                control.redoItems.Clear();
                control.ClearChildren();
                if (newValue is { } item)
                {
                    foreach (var playItemControl in item.ChildrenContent)
                    {
                        control.AddCanvasChildren(playItemControl);
                    }

                    control.UpdatePlayListTimeLine();
                }
            }
        }

        /// <summary>
        /// 媒体文件关闭
        /// </summary>
        private void MediaClose(PlayListContentModel selectedItem)
        {
            // Stops and closes the player, stops the timer and resets the cursor to 0. It also
            // clears isPlaying, isPlayEnd and IsReady, so the next transport command prepares the
            // player again.
            _iIATimelinePlayer?.Stop();
            _iIATimelinePlayer?.Close();
            _timer?.Stop();
            isPlaying = false;
            WeakReferenceMessenger.Default.Send<string?, string>(isPlaying.ToString(), MessageToken.GetPlayStatus);
            IsShowPlayBtn = true;
            isPlayEnd = false;
            IsReady = false;
            CurrentCursorTime = TimeSpan.FromSeconds(0);
            playListTimeLine.SetCursorTime(CurrentCursorTime.TotalSeconds);
            if (selectedItem != null)
            {
                // A play list with items hides the hint text and re-enables editing; an empty one
                // shows the hint text.
                if (selectedItem.PlaylistContent.PlayItemList.Count > 0)
                {
                    playListTimeLine.HideHintText();
                    PauseEnableAnything();
                }
                else
                {
                    playListTimeLine.ShowHintText();
                }
                playlist = selectedItem.PlaylistContent;

                WeakReferenceMessenger.Default.Send<string?, string>("ShowPropertyPage", MessageToken.HidePropertyPage);
                UnEditMedia(selectedItem);
            }
        }

        /// <summary>
        /// 检查素材是否删除
        /// </summary>
        private void UnEditMedia(PlayListContentModel selectedItem)
        {
            // A null selection leaves UnLosedMedia as it was; otherwise UnLosedMedia is set to the
            // opposite of IsLosed.
            if (selectedItem != null)
            {
                if (selectedItem.IsLosed)
                {
                    UnLosedMedia = false;
                }
                else
                {
                    UnLosedMedia = true;
                }
            }
        }

        /// <summary>
        /// 光标时间变化
        /// </summary>
        public TimeSpan CurrentCursorTime
        {
            // Set by the transport commands and by MediaClose; the skip and jump commands read it
            // to find the item under the cursor.
            get { return (TimeSpan)GetValue(CurrentCursorTimeProperty); }
            set { SetValue(CurrentCursorTimeProperty, value); }
        }

        /// <summary>
        /// DependencyProperty：素材的标尺
        /// </summary>
        public static readonly DependencyProperty CurrentCursorTimeProperty =
            DependencyProperty.Register("CurrentCursorTime", typeof(TimeSpan), typeof(EditPlayTimeAxis), new PropertyMetadata(TimeSpan.FromSeconds(0)));


        /// <summary>
        /// UI控件加载完成后执行
        /// </summary>
        private void EditPlayTimeAxis_Loaded(object sender, RoutedEventArgs e)
        {
            // 保存控件的引用
            playListTimeLine.timeAxis = this;
            // The template parts and the callbacks are handed to playListTimeLine before
            // InitizlizeData runs.
            playListTimeLine.scrollViewer = Z_Parid_scrollViewer;
            playListTimeLine.cursorTemplete = Z_Parid_timeLine;
            playListTimeLine.arrowTempleteR = Z_ArrowR;
            playListTimeLine.arrowTempleteL = Z_ArrowL;
            playListTimeLine.arrowHoverTempleteR = Z_ArrowRHover;
            playListTimeLine.arrowHoverTempleteL = Z_ArrowLHover;
            playListTimeLine.arrowLineTemplete = Z_ArrowLine;
            playListTimeLine.SelectPlayItemChange = OnSelectPlayItemChange;
            playListTimeLine.InitizlizeData();
            // Each handler is removed before it is added, so that there is one subscription per
            // event.
            Z_Parid_scrollViewer.PreviewMouseDown -= Z_Parid_scrollViewer_PreviewMouseDown;
            Z_Parid_scrollViewer.PreviewMouseDown += Z_Parid_scrollViewer_PreviewMouseDown;
            Z_Parid_scrollViewer.PreviewMouseMove -= Z_Parid_scrollViewer_PreviewMouseMove;
            Z_Parid_scrollViewer.PreviewMouseMove += Z_Parid_scrollViewer_PreviewMouseMove;
            Z_Parid_scrollViewer.PreviewMouseUp -= Z_Parid_scrollViewer_PreviewMouseUp;
            Z_Parid_scrollViewer.PreviewMouseUp += Z_Parid_scrollViewer_PreviewMouseUp;
            Z_Parid_scrollViewer.SizeChanged -= Z_Parid_scrollViewer_SizeChanged;
            Z_Parid_scrollViewer.SizeChanged += Z_Parid_scrollViewer_SizeChanged;
            Z_Parid_scrollViewer.ScrollChanged -= Z_Parid_scrollViewer_ScrollChanged;
            Z_Parid_scrollViewer.ScrollChanged += Z_Parid_scrollViewer_ScrollChanged;
            Z_Parid_scrollViewer.PreviewKeyDown -= Z_Parid_scrollViewer_PreviewKeyDown;
            Z_Parid_scrollViewer.PreviewKeyDown += Z_Parid_scrollViewer_PreviewKeyDown;
            playListTimeLine.CursorDownEvent = OnCursorDwon;
            playListTimeLine.CursorMoveEvent = OnCursorMove;
            playListTimeLine.CursorUpEvent = OnCursorUp;
            // The handler detaches itself, so the setup and the ImportOldEditPlaylist message
            // happen only on the first load.
            Loaded -= EditPlayTimeAxis_Loaded;
            WeakReferenceMessenger.Default.Send<string?, string>("ImportOldEditPlaylist", MessageToken.ImportOldEditPlaylist);
        }

        /// <summary>
        /// 快捷键
        /// </summary>
        private void Z_Parid_scrollViewer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Shortcuts act only when the play list has items, but e.Handled is set in every case,
            // so the scroll viewer does not get these keys itself.
            if (playlist != null && playlist.PlayItemList.Count > 0)
            {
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

                    // Focus is handed back on the next timer tick. The pause path stops the timer,
                    // so it has no tick to do this.
                    isGetFocus = true;
                    return;
                }
                else if (e.Key == Key.Delete)
                {
                    // Delete is ignored while playing, matching the disabled editing state.
                    if (isPlaying == false)
                        ExecuteDeleteMediaCommand();
                    return;
                }
                else if (e.Key == Key.Left && SelectedItem != null)
                {
                    if (isPlaying)
                    {
                        _timer.Stop();
                    }
                    if (IsReady == false)
                        ReadyMedia(SelectedItem.ContentsId);
                    int currentIndex = GetPlaylistItemIndexByTime(CurrentCursorTime.TotalSeconds);
                    PlayItemInformation playItemInformation = GetPlaylistItemByIndex(currentIndex);
                    // Steps one frame back, but not below frame 1. The result of ReadyMedia is not
                    // checked before the seek.
                    long frame = _iIATimelinePlayer.GetCurrentFrame() - 1;
                    if (frame < 1)
                    {
                        frame = 1;
                    }
                    _iIATimelinePlayer.Seek((int)frame);
                    double time = GetTimeByFrame(playItemInformation, frame);
                    playListTimeLine.SetCursorTime(time);
                    if (isPlaying)
                    {
                        _timer.Start();
                    }
                }
                else if (e.Key == Key.Right && SelectedItem != null)
                {
                    if (isPlaying)
                    {
                        _timer.Stop();
                    }
                    if (IsReady == false)
                        ReadyMedia(SelectedItem.ContentsId);
                    int currentIndex = GetPlaylistItemIndexByTime(CurrentCursorTime.TotalSeconds);
                    PlayItemInformation playItemInformation = GetPlaylistItemByIndex(currentIndex);
                    long currentFrame = _iIATimelinePlayer.GetCurrentFrame();
                    long maxFrame = _iIATimelinePlayer.GetDurationFrame();
                    // Steps one frame forward, but not past the last frame, duration frame − 1.
                    // For example, with 300 frames the limit is 299.
                    long frame = currentFrame + 1;
                    if (frame > maxFrame - 1)
                    {
                        frame = maxFrame - 1;
                    }
                    _iIATimelinePlayer.Seek((int)frame);
                    double time = GetTimeByFrame(playItemInformation, frame);
                    playListTimeLine.SetCursorTime(time);
                    if (isPlaying)
                    {
                        _timer.Start();
                    }
                }
            }
            e.Handled = true;
        }
        /// <summary>
        /// 模板中的视频播放器句柄
        /// </summary>
        IntPtr playBoxHandle = IntPtr.Zero;
        /// <summary>
        /// Element sent together with the player handle; ResetVideoWH sizes it, and ReadyMedia
        /// makes it visible.
        /// </summary>
        FrameworkElement control;
        private void GetSinglePlayData(PlayDataInfo p)
        {
            // A null message is ignored, and the previous handle and element are kept.
            if (p == null)
            {
                return;
            }
            playBoxHandle = p.Handle.Value;
            control = p.Element;
        }

        /// <summary>
        /// 时间光标弹起
        /// </summary>
        private void OnCursorUp(double time)
        {
            // The cursor is restored before the empty-list check, so the SizeWE cursor always ends
            // with the release.
            Cursor = defaultCursor;
            if (playlist == null || playlist.PlayItemList.Count == 0)
                return;
            isCursorDown = false;
            if (_iIATimelinePlayer != null && IsReady == true)
            {
                // Clamps the frame to the play list's duration, then commits it with Seeking
                // followed by EndSeeking. This closes the BeginSeeking started in OnCursorDwon.
                long frame = (int)((decimal)time * (decimal)MediaFileHelper.GetFps());
                long maxFrame = (long)(playlist.Duration * MediaFileHelper.GetFps());
                if (frame >= maxFrame)
                {
                    frame = maxFrame;
                }
                _iIATimelinePlayer.Seeking((int)frame);
                _iIATimelinePlayer.EndSeeking();
                if (isPlaying)
                {
                    _timer?.Start();
                }
                if (time < playlist.Duration)
                {
                    isPlayEnd = false;
                }

                MediaButtonContral(frame);
                currentSeekingFrame = (int)frame;
            }
        }

        /// <summary>
        /// Last frame sent to Seeking, so that a drag does not send the same frame again on every
        /// mouse move.
        /// </summary>
        int currentSeekingFrame = 0;
        private void OnCursorMove(double time)
        {
            if (playlist == null || playlist.PlayItemList.Count == 0)
                return;
            // Frames are sent only while the cursor is held. Frames beyond the play list's
            // duration are not sent, but the buttons are still updated.
            if (_iIATimelinePlayer != null && IsReady == true && isCursorDown == true)
            {
                int frame = (int)((decimal)time * (decimal)MediaFileHelper.GetFps());
                long maxFrame = (long)(playlist.Duration * MediaFileHelper.GetFps());
                if (currentSeekingFrame != frame && frame <= maxFrame)
                {
                    _iIATimelinePlayer.Seeking(frame);
                }
                if (time < playlist.Duration)
                {
                    isPlayEnd = false;
                }

                MediaButtonContral(frame);
                currentSeekingFrame = frame;
            }
        }

        /// <summary>
        /// Set by OnCursorDwon once seeking has begun, and cleared on release.
        /// </summary>
        bool isCursorDown;
        /// <summary>
        /// 时间光标拖拽 鼠标按下
        /// </summary>
        private void OnCursorDwon(double time)
        {
            if (playlist == null || playlist.PlayItemList.Count == 0)
                return;
            defaultCursor = Cursor;
            Cursor = Cursors.SizeWE;
            // A press on the cursor prepares the player if needed, so that dragging can seek right
            // away.
            if (IsReady == false)
            {
                if (!ReadyMedia(SelectedItem.ContentsId))
                    return;
            }
            // BeginSeeking starts the sequence that OnCursorMove continues and OnCursorUp closes;
            // the timer is stopped so that ticks do not move the cursor during the drag.
            if (isPlaying || IsReady == true)
            {
                _iIATimelinePlayer.BeginSeeking();
                isCursorDown = true;
                if (isPlaying)
                {
                    _timer.Stop();
                }
            }
        }

        /// <summary>
        /// 时间轴控件选择发送变化
        /// </summary>
        private void OnSelectPlayItemChange(PlayItemControl control, PlayItemInformation information)
        {
            // The chosen control is sent to the property page before the page is shown.
            WeakReferenceMessenger.Default.Send<PlayItemControl, string>(control, MessageToken.UpdatePropertyPageMove);
            WeakReferenceMessenger.Default.Send<string?, string>("ShowPropertyPage", MessageToken.ShowPropertyPage);
        }

        /// <summary>
        /// 获取播放指针
        /// </summary>
        /// <returns></returns>
        public FrameworkElement GetCursor()
        {
            return Z_Parid_timeLine;
        }

        /// <summary>
        /// 滚动调有变化时触发滚动条视图变化
        /// </summary>
        /// <param name="scale"></param>
        private void TimeScaleChanged(double scale)
        {
            // Called from OnTimeScaleChange when TimeScale changes.
            playListTimeLine.ZoomViewByPoint(scale);
        }

        /// <summary>
        /// 滚动调移动时触发滚动条视图变化
        /// </summary>
        private void Z_Parid_scrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            playListTimeLine.ScrollView();
        }

        /// <summary>
        /// 滚动调大小改变
        /// </summary>
        private void Z_Parid_scrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            playListTimeLine.UpdateViewSize(e.NewSize);
        }

        /// <summary>
        /// 滚动条拖拽结束
        /// </summary>
        private void Z_Parid_scrollViewer_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // OnMouseUp lets the timeline finish its own drag first; CompareMediaIsChangeStatus
            // then tells whether that drag changed the items.
            playListTimeLine.OnMouseUp();
            if (playlist != null && playlist.PlayItemList != null && playlist.PlayItemList.Count > 0 && playListTimeLine.CompareMediaIsChangeStatus())
            {
                // Pushes the snapshot from the mouse press, so undo returns to the layout before
                // the drag.
                KeepPlayItems(itemsBeforeEdit);
                playlist.VersionId = Guid.NewGuid().ToString();
                // The control and the timeline stay disabled until the rebuild has finished, so no
                // second edit can start during it.
                IsEnabled = false;
                playListTimeLine.IsEnabled = false;
                // The rebuild runs on the UI thread through Dispatcher.Invoke, after a 60 ms wait
                // on a worker thread, once this handler has returned.
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(60);
                    this.Dispatcher.Invoke(() =>
                    {
                        Mouse.SetCursor(Cursors.Wait);
                        long currentFrame = (int)((decimal)playListTimeLine.GetCursorTime() * (decimal)MediaFileHelper.GetFps());
                        long maxFrame = (long)(playlist.Duration * MediaFileHelper.GetFps());
                        if (currentFrame >= maxFrame)
                        {
                            currentFrame = maxFrame;
                        }
                        // Cleared so that the retry below can tell whether ReadyMedia actually
                        // reached the paused state.
                        IsReady = false;
                        if (ReadyMedia(SelectedItem.ContentsId, (int)currentFrame) && !IsReady)
                        {
                            Thread.Sleep(500);
                            ReadyMedia(SelectedItem.ContentsId, (int)currentFrame);
                        }
                        Mouse.SetCursor(Cursors.Arrow);
                        MediaButtonContral(currentFrame);
                        IsEnabled = true;
                        playListTimeLine.IsEnabled = true;
                    });
                });
            }
        }

        /// <summary>
        /// 滚动条拖拽移动
        /// </summary>
        private void Z_Parid_scrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            playListTimeLine.OnMouseMove(e.GetPosition(Z_Parid_scrollViewer));
        }

        /// <summary>
        /// 滚动条拖拽开始
        /// </summary>
        private void Z_Parid_scrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // 获取键盘焦点
            ((sender as FrameworkElement)).Focus();
            // A snapshot is taken on every press, because any press may start a drag that changes
            // the items.
            itemsBeforeEdit = GetPlayItems();
            playListTimeLine.OnMouseDown(e.GetPosition(Z_Parid_scrollViewer));
        }

        /// <summary>
        /// 滚动条缩放比例
        /// </summary>
        public double TimeScale
        {
            get { return (double)GetValue(TimeScaleProperty); }
            set { SetValue(TimeScaleProperty, value); }
        }

        /// <summary>
        /// DependencyProperty：滚动条缩放比例
        /// </summary>
        public static readonly DependencyProperty TimeScaleProperty =
            DependencyProperty.Register("TimeScale", typeof(double), typeof(EditPlayTimeAxis), new PropertyMetadata(1.0, OnTimeScaleChange));

        /// <summary>
        /// 滚动变化
        /// </summary>
        private static void OnTimeScaleChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Ignored before initialization, as with SelectedItem.
            if (d is EditPlayTimeAxis control && control.IsInitialized)
            {
                control.TimeScaleChanged((double)e.NewValue);
            }
        }

        /// <summary>
        /// 移除播放列表元素
        /// </summary>
        public void RemoveChildren(PlayItemControl control)
        {
            var playListContentModel = SelectedItem;
            if (playListContentModel != null)
            {
                // Removes the control and its ViewModel together, so both lists stay parallel.
                // Nothing happens without a selection.
                playListContentModel.ChildrenContent.Remove(control);
                playListContentModel.PlaylistContent.PlayItemList.Remove(control.ViewModel);
            }
        }
        /// <summary>
        /// 添加播放列表元素
        /// </summary>
        public void AddCanvasChildren(FrameworkElement element)
        {
            playListTimeLine.AddPlayContent(80, 80, element);
        }

        /// <summary>
        /// 返回播放列表元素
        /// </summary>
        public UIElementCollection GetCanvasChildren()
        {
            return null;
        }

        /// <summary>
        /// 清空播放列表元素
        /// </summary>
        public void ClearChildren()
        {
            playListTimeLine.ClearPlayContent();
        }

        /// <summary>
        /// 根据素材长度更改滚动条长度
        /// </summary>
        public void UpdatePlayListTimeLine(bool isInitSeek = true)
        {
            // The timeline is recalculated and IsReady cleared even when there is nothing to
            // prepare.
            playListTimeLine.UpdateTimeLine();
            IsReady = false;
            if (SelectedItem != null && SelectedItem.ChildrenContent != null && SelectedItem.ChildrenContent.Count > 0)
            {
                // IsFitMedia is a one-time request: it is cleared as soon as the view has been
                // fitted once.
                if (SelectedItem.IsFitMedia)
                {
                    SelectedItem.IsFitMedia = false;
                    playListTimeLine.FitMediaScreen();
                }
                Mouse.SetCursor(Cursors.Wait);
                int frame = 0;
                // With isInitSeek, the cursor goes to 0 and the player is prepared at frame 0.
                // Otherwise the cursor frame is kept, clamped to the duration, as
                // UpdateVideoControl needs.
                if (isInitSeek == true)
                {
                    playListTimeLine.SetCursorTime(frame);
                }
                else
                {
                    long currentFrame = (int)((decimal)playListTimeLine.GetCursorTime() * (decimal)MediaFileHelper.GetFps());
                    if (playlist != null)
                    {
                        long maxFrame = (long)(playlist.Duration * MediaFileHelper.GetFps());
                        if (currentFrame >= maxFrame)
                        {
                            currentFrame = maxFrame;
                        }
                    }
                    frame = (int)currentFrame;
                }
                // Retries once after 500 ms when the player did not report paused in time, as the
                // edit commands do.
                if (ReadyMedia(SelectedItem.ContentsId, frame) && !IsReady)
                {
                    Thread.Sleep(500);
                    ReadyMedia(SelectedItem.ContentsId, frame);
                }
                Mouse.SetCursor(Cursors.Arrow);
            }
            if (isInitSeek)
            {
                MediaButtonContral(0);
            }
        }

        /// <summary>
        /// 清晰度发生变化
        /// </summary>
        public void UpdateVideoControl()
        {
            UpdatePlayListTimeLine(false);
        }

        /// <summary>
        /// 更改PlayItemInformation
        /// </summary>
        public void PlayItemInformationChange()
        {
            // Used after an item's properties change. It rebuilds at the clamped cursor frame, or
            // closes the player if the play list is now empty.
            IsReady = false;
            if (playlist != null)
            {
                if (playlist.PlayItemList.Count == 0)
                {
                    playListTimeLine.SetCursorTime(0);
                    _iIATimelinePlayer?.Close();
                    MediaButtonContral(0);
                }
                else
                {
                    Mouse.SetCursor(Cursors.Wait);
                    long currentFrame = (int)((decimal)playListTimeLine.GetCursorTime() * (decimal)MediaFileHelper.GetFps());
                    long maxFrame = (long)(playlist.Duration * MediaFileHelper.GetFps());
                    if (currentFrame >= maxFrame)
                    {
                        currentFrame = maxFrame;
                    }
                    if (ReadyMedia(SelectedItem.ContentsId, (int)currentFrame) && !IsReady)
                    {
                        Thread.Sleep(500);
                        ReadyMedia(SelectedItem.ContentsId, (int)currentFrame);
                    }
                    Mouse.SetCursor(Cursors.Arrow);
                    MediaButtonContral(currentFrame);
                }
            }
        }

        /// <summary>
        /// 鼠标释放
        /// </summary>
        private void Z_Parid_scrollViewer_Drop(object sender, DragEventArgs e)
        {
            var playListContentModel = SelectedItem;
            if (playListContentModel == null)
                return;
            // Drops are refused while playing.
            if (IsPauseStatus == false)
                return;

            if (e != null && e.Effects == DragDropEffects.Copy)
            {
                if (e?.Data.GetData(typeof(MediaItemModel)) is MediaItemModel)
                {
                    MediaItemModel mediaItemModel = (MediaItemModel)e.Data.GetData(typeof(MediaItemModel));
                    // A missing file goes ahead only if the error dialog returns true; otherwise
                    // the drag preview is removed and the drop is dropped.
                    if (!File.Exists(mediaItemModel.ContentPath))
                    {
                        if (!MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_MediaPathErrorCode).GetValueOrDefault())
                        {
                            playListTimeLine.OnDragLeave();
                            e.Handled = true;
                            return;
                        }
                    }
                    var playItemInformation = new PlayItemInformation()
                    {
                        ContentsName = mediaItemModel.FileName,
                        ContentsType = mediaItemModel.ContentType,
                    };
                    // The factory creates the content from a template carrying only the name and
                    // type; the remaining fields come from the dragged media.
                    PlayItemInformation newPlayItemInformation = (PlayItemInformation)IIAController.Controller.CmsFactory.Defalut.CreateContent(playItemInformation);
                    newPlayItemInformation.ContentsName = mediaItemModel.FileName;
                    newPlayItemInformation.SourcePath = mediaItemModel.ContentPath;
                    // The duration is kept in whole seconds, with the fraction truncated: a 12.9 s
                    // clip is stored as 12.
                    newPlayItemInformation.Duration = (long)mediaItemModel.DurationTimeSpan.TotalSeconds;
                    newPlayItemInformation.MediaId = mediaItemModel.ContentId;
                    newPlayItemInformation.ContentsType = mediaItemModel.ContentType;
                    newPlayItemInformation.PlaylistId = playListContentModel.ContentsId;
                    CmsDataManager.Default.AddContentThumbnail(newPlayItemInformation.MediaId, mediaItemModel.DescImage);
                    newPlayItemInformation.DefaultDuration = (long)mediaItemModel.DurationTimeSpan.TotalSeconds;
                    CmsDataManager.Default.AddIIATimelineMediaContent(newPlayItemInformation.MediaId, mediaItemModel.IIAMediaContent);
                    newPlayItemInformation.FileSize = mediaItemModel.FileSize;
                    newPlayItemInformation.IsLosed = mediaItemModel.IsLosed;

                    // Pushes the snapshot taken when the drag entered, so undo removes the dropped
                    // item.
                    KeepPlayItems(itemsBeforeEdit);
                    PlayItemControl cloneControl = new PlayItemControl(newPlayItemInformation);
                    playListTimeLine.AddPlayContentDrop(80, 80, cloneControl, true);

                    playListContentModel.ChildrenContent.Add(cloneControl);
                    playListContentModel.PlaylistContent.PlayItemList.Add(newPlayItemInformation);

                    // The first item of a play list sends UpdatePlayListResolution, which leads to
                    // UpdatePlayListTimeLine(false) through the UpdatePlayListResolutionVideo
                    // message.
                    if (playListContentModel.PlaylistContent.PlayItemList.Count <= 1)
                    {
                        WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.UpdatePlayListResolution);
                    }
                    playListContentModel.Refresh();
                    playlist = playListContentModel.PlaylistContent;
                    playlist.VersionId = Guid.NewGuid().ToString();
                    playListTimeLine.HideHintText();
                    if (playListContentModel != null && playListContentModel.ChildrenContent != null && playListContentModel.ChildrenContent.Count > 0)
                    {
                        Mouse.SetCursor(Cursors.Wait);
                        long currentFrame = (int)((decimal)playListTimeLine.GetCursorTime() * (decimal)MediaFileHelper.GetFps());
                        long maxFrame = (long)(playlist.Duration * MediaFileHelper.GetFps());
                        if (currentFrame >= maxFrame)
                        {
                            currentFrame = maxFrame;
                        }
                        IsReady = false;
                        // Rebuilds at the cursor frame, clamped to the new duration, with the same
                        // single retry as the other edits.
                        if (ReadyMedia(SelectedItem.ContentsId, (int)currentFrame) && !IsReady)
                        {
                            Thread.Sleep(500);
                            ReadyMedia(SelectedItem.ContentsId, (int)currentFrame);
                        }
                        MediaButtonContral(currentFrame);
                        Mouse.SetCursor(Cursors.Arrow);
                    }
                    else
                    {
                        IsReady = false;
                    }


                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// 重设选中问坤的长宽
        /// </summary>
        /// <param name="width"></param>
        private void ResetVideoWH(double width, double height)
        {
            // Fits the element inside width × height, keeping the media's aspect ratio. For 1920 ×
            // 1080 (1.778) with 4:3 media (1.333), the height is kept: 1080 × 1440. With 2.35:1
            // media, the width is kept: 1920 × 817. Every item writes to the same element, so the
            // last item in PlayItemList decides the final size.
            double layoutRatio = width / height;

            foreach (var item in playlist.PlayItemList)
            {
                if (item.ContentsType == ContentsTypes.Image)
                {
                    var image = CmsDataManager.Default.ImageList.FirstOrDefault(t => t.ContentsId == item.MediaId);
                    int imageWidth = image.ImageInfo.ResolutionInfo.Width;
                    int imageHeight = image.ImageInfo.ResolutionInfo.Height;
                    double videoRatio = imageWidth / (double)imageHeight;
                    if (layoutRatio <= videoRatio)
                    {
                        control.Width = width;
                        control.Height = width / videoRatio;
                    }
                    else
                    {
                        control.Height = height;
                        control.Width = height * videoRatio;
                    }
                }
                else
                {
                    var video = CmsDataManager.Default.VideoList.FirstOrDefault(t => t.ContentsId == item.MediaId);
                    // Video items use the first video stream's resolution; images use the image's
                    // own resolution.
                    int videoWidth = video.VideoStreamList[0].ResolutionInfo.Width;
                    int videoHeight = video.VideoStreamList[0].ResolutionInfo.Height;
                    double videoRatio = videoWidth / (double)videoHeight;
                    if (layoutRatio <= videoRatio)
                    {
                        control.Width = width;
                        control.Height = width / videoRatio;
                    }
                    else
                    {
                        control.Height = height;
                        control.Width = height * videoRatio;
                    }
                }
            }

        }

        /// <summary>
        /// 拖拽经过控件
        /// </summary>
        private void Z_Parid_scrollViewer_DragOver(object sender, DragEventArgs e)
        {
            var playListContentModel = SelectedItem;
            if (playListContentModel == null)
                return;
            if (IsPauseStatus == false)
                return;
            if (e != null && e.Effects == DragDropEffects.Copy)
            {
                if (e?.Data.GetData(typeof(MediaItemModel)) is MediaItemModel)
                {
                    MediaItemModel mediaItemModel = (MediaItemModel)e.Data.GetData(typeof(MediaItemModel));
                    if (!File.Exists(mediaItemModel.ContentPath))
                    {
                        return;
                    }
                    // The timeline gets the pointer position and the clip length in seconds to
                    // draw the drop preview; missing files get no preview.
                    playListTimeLine.OnDragOver(e.GetPosition(Z_Parid_scrollViewer), mediaItemModel.DurationTimeSpan.TotalSeconds);
                }
            }
        }

        /// <summary>
        /// 离开拖拽控件
        /// </summary>
        private void Z_Parid_scrollViewer_DragLeave(object sender, DragEventArgs e)
        {
            var playListContentModel = SelectedItem;
            if (playListContentModel == null)
                return;
            if (IsPauseStatus == false)
                return;
            // Removes the drop preview unless there is no selection or playback is running.
            playListTimeLine.OnDragLeave();
        }

        /// <summary>
        /// 进入拖拽控件
        /// </summary>
        private void Z_Parid_scrollViewer_DragEnter(object sender, DragEventArgs e)
        {
            var playListContentModel = SelectedItem;
            if (playListContentModel == null)
                return;
            if (IsPauseStatus == false)
                return;
            // The snapshot is taken before the data is checked, so it is in place for the drop
            // that may follow.
            itemsBeforeEdit = GetPlayItems();
            if (e != null && e.Effects == DragDropEffects.Copy)
            {
                if (e?.Data.GetData(typeof(MediaItemModel)) is MediaItemModel)
                {
                    MediaItemModel mediaItemModel = (MediaItemModel)e.Data.GetData(typeof(MediaItemModel));
                    if (!File.Exists(mediaItemModel.ContentPath))
                    {
                        return;
                    }
                    playListTimeLine.OnDragEnter();
                }
            }
        }

        /// <summary>
        /// 鼠标滚动事件
        /// </summary>
        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Ctrl zooms in steps of 10 between 1 and 600: 595 goes up to 600 and 5 goes down to
            // 1. The new scale is sent as a message instead of being set on TimeScale.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                double timeScale = playListTimeLine.GetZoomRate();
                if (e.Delta > 0)
                {
                    timeScale = timeScale + 10 > 600 ? 600 : timeScale + 10;
                }
                else
                {
                    timeScale = timeScale - 10 < 1 ? 1 : timeScale - 10;
                }
                WeakReferenceMessenger.Default.Send<string?, string>(timeScale.ToString(), MessageToken.UpdateTimeScaleData);
            }
            else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Shift scrolls sideways by five times the wheel delta, so one standard notch of
                // 120 moves 600 pixels.
                Z_Parid_scrollViewer.ScrollToHorizontalOffset(Z_Parid_scrollViewer.HorizontalOffset + 5 * e.Delta);
            }
        }
    }
}
