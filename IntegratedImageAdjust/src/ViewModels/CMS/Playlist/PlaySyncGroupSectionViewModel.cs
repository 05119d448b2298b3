/*
 * Manages one PlaySync group as a WPF view model: it holds the group's FMP devices and playlists,
 * keeps them in step with the group record in CmsDataManager, and offers commands to add devices
 * and playlists and push playlists to devices. Turning IsPlayonFMP on connects each checked FMP to
 * the DR server on a background task, and queues each device whose connect call returns 1 in
 * timerFmpConnectionCollection. A 500 ms DispatcherTimer then polls the DR server device list
 * until each queued device appears, after which it syncs the device clock and sends the selected
 * playlist. Other views reach this instance through WeakReferenceMessenger handlers registered in
 * OnActivated, and most handlers ignore messages for other groups by comparing ParentId with
 * GroupId. Turning the flag off increments connectVersion, so results from a connect task still
 * running are discarded.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.CMS;
using LorviZa.Views.Pages.CMS.PlayList;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Cursors = System.Windows.Input.Cursors;

namespace LorviZa.ViewModels.CMS.Playlist
{
  public partial class PlaySyncGroupSectionViewModel : ObservableRecipient
  {
    private DispatcherTimer? timer;
    private int connetion;
    private int choosePlaylistCount = 99;
    private int timeOutTimes = 100;
    private bool timeerWorking = false;
    /// <summary>
    /// Devices waiting to be found on the DR server, read and trimmed by Timer_Tick on each tick;
    /// the background connect task adds to it only through Dispatcher.Invoke.
    /// </summary>
    List<FMPItemModel> timerFmpConnectionCollection = new List<FMPItemModel>();
    /// <summary>
    /// Generation counter: the connect task captures it, and turning PlaySync off increments it, so
    /// a task started earlier can no longer queue devices or start the timer.
    /// </summary>
    private int connectVersion = 0;
    private string selectGroupContentId = "";
    /// <summary>
    /// Upper bound checked when PlaySync is switched on: the timeline draw count plus the new group
    /// must not exceed it.
    /// </summary>
    private int MaxNum = 6;

    #region PlaySyncGroupSectionViewModel

    /// <summary>
    /// Setting IsActive to true makes ObservableRecipient call OnActivated, so the message handlers
    /// are registered before any group data is loaded.
    /// </summary>
    public PlaySyncGroupSectionViewModel()
    {
      IsActive = true;
      InitializeTimer();
    }

    /// <summary>
    /// Registers the message handlers first, then loads the group's devices and playlists from
    /// CmsDataManager, then creates the poll timer.
    /// </summary>
    public PlaySyncGroupSectionViewModel(string GroupContentId)
    {
      IsActive = true;
      InitGroup(GroupContentId);
      InitializeTimer();
    }
    #endregion

    #region Attribute setter and getter
    private string _groupName = string.Empty;
    public string GroupName
    {
      get { return _groupName; }
      set
      {
        // Only a real change is written back, and the new name is copied into the matching
        // GroupList entry found by GroupId, so GroupId must already be set before this setter
        // runs.
        if (_groupName != value)
        {
          _groupName = value;
          OnPropertyChanged(nameof(GroupName));
          //Update transition
          CmsDataManager.Default.GroupList.FirstOrDefault(t => { return t.ContentsId == GroupId; })!.ContentsName = _groupName;
        }
      }
    }

    private bool _isPlayonFMP;
    public bool IsPlayonFMP
    {
            get { return _isPlayonFMP; }
            set
            {
                // When the group has no FMP items, the setter returns without storing the value or
                // raising a change.
                if (FmpModelsCollection.Count > 0)
                {
                    if (value && !CmsDataManager.Default.DRServerConnectStatus)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_FMPtoDRKilledErrorCode, "", "");
                        return;
                    }

                    //change transition
                    GroupContents storeGroup = CmsDataManager.Default.GroupList.FirstOrDefault(t => { return t.ContentsId == GroupId; })!;
                    if (value)
                    {
                        // MaxPlaySyncDisplay
                        if (Views.Pages.CMS.CMSControls.PlayListPListTimeLine.GetDrawCount() + 1 > this.MaxNum)
                        {
                            // Example: with 6 playlists already drawn on the timeline and MaxNum
                            // 6, 6 + 1 > 6, so the request is refused, the flag is forced to false
                            // and the timeline is told to keep the group hidden.
                            MessageBoxWindow window = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MOG_Title"), LanguageUtils.GetLanguageText("WM_CMS_MOG_Content"), "", LanguageUtils.GetLanguageText("GL_Close"))
                            {
                                MessageIcon = MessageBoxWindow.IconType.Warning
                            };
                            window.ShowDialog();
                            SetProperty(ref _isPlayonFMP, false);

                            // Storage the _isPlayonFMP transition
                            storeGroup.IsPlayOnFmp = this._isPlayonFMP;
                            PlaySyncDataMessage messages = new PlaySyncDataMessage
                            {
                                GroupId = this.GroupId,
                                IsPlayOnFmp = this._isPlayonFMP
                            };
                            // Send to timeline to Hide or Show PlayList control
                            WeakReferenceMessenger.Default.Send(messages, MessageToken.GetGroupPlayOnFmpStatus);
                            return;
                        }

                        //  show wait cursor
                        Mouse.SetCursor(Cursors.Wait);

                        if (SelectedItem != null)
                        {
                            // init playlist registration timeline
                            WeakReferenceMessenger.Default.Send(SelectedItem, MessageToken.AutoGeneratePlaylistControlOnTimeAxis);
                        }
                        connetion = 0;
                        if (FmpModelsCollection.Count(it => it.IsChecked) > 0)
                        {
                            //pause playsync
                            if (SelectedItem!=null)
                            {
                                // Playback is paused before reconnecting, but only when a playlist
                                // is selected.
                                WeakReferenceMessenger.Default.Send("pause", MessageToken.SetPlaySyncPauseStatus);
                            }
                            //connetion
                            int version = connectVersion;
                            // The DR connect calls run off the UI thread; every touch of the
                            // shared queue and the timer goes back through the dispatcher.
                            Task.Run(() =>
                            {
                                foreach (var item in FmpModelsCollection)
                                {
                                    if (item.IsChecked)// only play list
                                    {
                                        item.IsConnectionDrServer = 0;
                                        if (item.FmpObj != null)
                                        {
                                            item.FmpObj.IsConnectionDrServer = 0;
                                            // The return code picks the outcome: 1 (success, per
                                            // the existing comment) queues the device for polling,
                                            // 2 sets status 2 but still marks the device as
                                            // connected, and any other value marks it failed.
                                            int Code = FmpHelper.ConnectDrServer(item.FmpObj);
                                            if (Code == 1) // connection successs !
                                            {
                                                item.TryNumber = 0;
                                                // The version check drops the device if PlaySync was
                                                // switched off while this connect call was running.
                                                Application.Current.Dispatcher.Invoke(() =>
                                                {
                                                    if (version == connectVersion)
                                                    {
                                                        timerFmpConnectionCollection.Add(item);
                                                    }
                                                });
                                            }
                                            else if (Code == 2)
                                            {
                                                item.UpdateStatus(false, 2);
                                                item.IsConnectSuccess = true;
                                                item.FmpObj.IsConnectSuccess = true;
                                            }
                                            else
                                            {
                                                item.UpdateStatus(false, -1);
                                            }
                                        }
                                    }
                                }

                                // timer Start ?
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    // The timer starts only for the current attempt, when it is
                                    // not already running and at least one device is queued;
                                    // otherwise the progress dialog is closed here, because
                                    // Timer_Tick would never close it.
                                    if (version == connectVersion && !timer!.IsEnabled && timerFmpConnectionCollection.Count > 0)
                                    {
                                        StartTimer();
                                    }
                                    else
                                    {
                                        FmpHelper.CloseDialog();
                                    }
                                });
                            });// end task

                            // The progress dialog opens after the task is queued; it is closed
                            // either by the task's final dispatcher step or by Timer_Tick once the
                            // queue empties.
                            FmpHelper.ShowDialogProcessWnd();
                        }

                        // The flag is stored, copied to the group record and broadcast to the
                        // timeline whether or not any device was checked.
                        SetProperty(ref _isPlayonFMP, value);

                        storeGroup.IsPlayOnFmp= value;
                        PlaySyncDataMessage message = new PlaySyncDataMessage
                        {
                            GroupId = GroupId,
                            IsPlayOnFmp = this._isPlayonFMP,

                        };

                        WeakReferenceMessenger.Default.Send(message, MessageToken.GetGroupPlayOnFmpStatus);
                        Mouse.SetCursor(System.Windows.Input.Cursors.Arrow);
                    }
                    else
                    {

                        //delete PlaySync playlist item and delete control
                        if (SelectedItem != null)
                        {
                            // init playlist registration timline
                            WeakReferenceMessenger.Default.Send(SelectedItem, MessageToken.AutoDeletePlaylistControlOnTimeAxis);
                        }
                        // hide connection DrServer status

                        bool IsConnectDR = false;
                        // This is read before the disconnect task runs because that task resets
                        // IsConnectionDrServer to 0, and the result decides whether the hint
                        // window appears below.
                        foreach (var item in FmpModelsCollection)
                        {
                            if (item.IsConnectionDrServer == 1)
                            {
                                IsConnectDR = true;
                                break;
                            }
                        }

                        // Disconnects run in the background; each device's flags are reset to 0
                        // even when the DR command check fails and no disconnect is sent.
                        Task.Factory.StartNew(() =>
                        {
                            foreach (var item in FmpModelsCollection)
                            {
                                if (item.IsConnectionDrServer == 1)
                                {
                                    FmpController fmp = (FmpController)ProjectManager.GetInstance()
                                                                .GetController(ProjectManager.ControllerType.FmpController, item.FmpObj.ObjId);
                                                              
                                    if (FmpHelper.DRServerCommandCheck())
                                    {
                                        // The callback shows a timeout or a general error dialog
                                        // for any response other than OK.
                                        fmp.DisconnectToDRServer((DRResponse dRResponse) =>
                                        {
                                            if (!dRResponse.ResponseCode.Equals("OK"))
                                            {
                                                if (dRResponse.ResponseCode.Equals("TIMEOUT"))
                                                {
                                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandTOErrorCode, "", "");
                                                }
                                                else
                                                {
                                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandErrorCode, "", "");
                                                }

                                            }
                                        });
                                    }
                                    item.IsConnectionDrServer = 0;
                                    item.FmpObj.IsConnectionDrServer = 0;
                                }
                            }
                        });
                        // Bumping the version invalidates a connect task that may still be
                        // running, then the poll queue is stopped and emptied so nothing
                        // reconnects later.
                        connectVersion++;
                        StopTimer();
                        timerFmpConnectionCollection.Clear();


                        SetProperty(ref _isPlayonFMP, value);

                        // change transition
                        storeGroup.IsPlayOnFmp=value;
                        PlaySyncDataMessage message = new PlaySyncDataMessage
                        {
                            GroupId = GroupId,
                            IsPlayOnFmp = this._isPlayonFMP,

                        };

                        WeakReferenceMessenger.Default.Send(message, MessageToken.GetGroupPlayOnFmpStatus);


                        // The hint is shown only if at least one device was connected and no page
                        // switch is in progress.
                        if (IsConnectDR && !Utilities.Utilities.IsSwitchPage)
                        {
                            FmpHelper.ShowHintWindow(5.0);
                        }
                    }
                }
                
    }
    }

    private PlaylistItemModel? _selectedItem;
    /// <summary>
    /// Only a new reference is stored; while PlaySync is on, a change also redraws the timeline and
    /// switches the playlist on the connected devices.
    /// </summary>
    public PlaylistItemModel? SelectedItem
    {
      get { return _selectedItem; }
      set
      {
        if (!ReferenceEquals(value, _selectedItem))
        {
          SetProperty(ref _selectedItem, value);

          // When PlaySync is open
          if (IsPlayonFMP)
          {
            // A null selection still sends a placeholder item carrying only ParentId, so the
            // timeline can update this group's row.
            if (_selectedItem == null)
            {
              PlaylistItemModel plm = new PlaylistItemModel
              {
                ParentId = GroupId,
              };
              // Update the time axis
              WeakReferenceMessenger.Default.Send(plm, MessageToken.AutoGeneratePlaylistControlOnTimeAxis);
            }
            else
            {
              // Update the time axis
              WeakReferenceMessenger.Default.Send(SelectedItem, MessageToken.AutoGeneratePlaylistControlOnTimeAxis);

              // check playlist path error
              if (CheckPlaylistPathError(new() { SelectedItem }))
              {
                // A playlist that has no items or has a path error is drawn on the timeline but is
                // not sent to any device.
                return;
              }

              // PlaySync playlist change
              foreach (var item in FmpModelsCollection)
              {
                if (item.IsChecked && FmpHelper.DRServerCommandCheck())
                {
                  // The cursor time is multiplied by 1,000,000 and truncated; for example 2.5
                  // becomes 2,500,000.
                  FmpHelper.ChangePlaylist(item.FmpObj, this._selectedItem, (long)(FmpHelper.GetCursorTime() * 1000 * 1000));
                }
              }
            }


            // The hint appears if any checked device is marked connected and registered on the DR
            // server.
            if (GetConnectingStatusFmp())
            {
              FmpHelper.ShowHintWindow(3);
            }
          }
        }
      }
    }

    // Get whether all FMP can be used
    public bool IsCanUsed
    {
      // Computed from the two collections, so every method that changes them raises this
      // property's change event by hand.
      get { return FmpModelsCollection.Count > 0 && PlaylistItemsCollection.Count > 0; }
    }
    #endregion

    #region FmpList Attribute
    /// <summary>
    /// The toolkit generates public properties from these fields, such as GroupId from groupId,
    /// with change notification.
    /// </summary>
    [ObservableProperty]
    private string groupId = string.Empty;
    [ObservableProperty]
    private bool isEditMode = false;
    [ObservableProperty]
    private Visibility showSendAll = Visibility.Collapsed;
    [ObservableProperty]
    private ObservableCollection<FMPItemModel> fmpModelsCollection = new();
    [ObservableProperty]
    private ObservableCollection<PlaylistItemModel> playlistItemsCollection = new();
    [ObservableProperty]
    private ObservableCollection<PlaySyncGroupSectionViewModel> groupSections = new();
    #endregion

    #region FmpList Method
    [RelayCommand]
    private void ConnectFMP()
    {
      // The total counts FMPs across every group, not only this one; the search panel still opens
      // if the warning dialog returns true.
      if (CmsDataManager.Default.GroupList.SelectMany(g => g.FmpList).Count() >= Utilities.Utilities.Maximum)
      {
        MessageBoxWindow overFmpWindow = new MessageBoxWindow(
            null,
            LanguageUtils.GetLanguageText("WM_CMS_MF_Title"), 
            LanguageUtils.GetLanguageText("WM_CMS_MF_Content"),
            "",
            LanguageUtils.GetLanguageText("GL_Close"))
        { MessageIcon = MessageBoxWindow.IconType.Warning };

        bool? dialogResult = overFmpWindow.ShowDialog();
        if (dialogResult != true)
        {
          return;
        }
      }

      var FmpPanel = new SearchFmpPanel();
      var vm = (SearchFmpViewModel)FmpPanel.DataContext;
      // Tells the search panel whether any playlist already in this group contains HAP video.
      foreach (var item in PlaylistItemsCollection)
      {
        if (CmsHelper.PlayListContainHAPVideo(item.ContentId))
        {
          vm.HasHapVideo = true;
          break;
        }
      }
      // The dialog is modal, so vm.registerFmpList holds the chosen devices once it returns.
      PopWindowHelper.ShowDialogWindow(FmpPanel);

      List<FMPItemModel> lists = new();
      foreach (var item in vm.registerFmpList)
      {
        if (item == null) continue;

        // Each new device gets a generated default name and is added to the group record before
        // its view item is built.
        string fmpDefaultName = Utilities.Utilities.GetFmpDefaultName("FMP");
        item.ObjName = fmpDefaultName;

        ((GroupContents)CmsDataManager.Default.GetContents(GroupId)).FmpList.Add(item);
        // New devices start checked and marked connected, and they share this section's playlist
        // collection.
        var i = new FMPItemModel
        {
          ParentId = GroupId,
          FmpObj = item,
          IsChecked = true,
          IsConnectSuccess = true,
          PlaylistItemsCollection = PlaylistItemsCollection,
          IsConnectionDrServer = 0
        };

        // Defined in the FMP object for use by the PlaySync service
        i.FmpObj.IsConnectSuccess = i.IsConnectSuccess;
        // The same flags are copied onto the FMP object, where the PlaySync service reads them.
        i.FmpObj.IsScheduleSelected = i.IsChecked;
        FmpModelsCollection.Add(i);
        OnPropertyChanged(nameof(IsCanUsed));

        lists.Add(i);
      }

      // Playlists are offered only to the devices just added, and only when the group already has
      // playlists.
      if (PlaylistItemsCollection.Count > 0 && lists.Count > 0)
      {
        if (PopPlaylistPathError(PlaylistItemsCollection.ToList()))
        {
          return;
        }

        MessageBoxWindow window = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("NM_CMS_DTR_Title"), LanguageUtils.GetLanguageText("NM_CMS_DTR_Content2"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"))
        {
          MessageIcon = MessageBoxWindow.IconType.Info
        };
        bool? windowResult = window.ShowDialog();
        if (windowResult == true)
        {
          // Sending stops with a warning when the playlists contain HAP video and any target
          // device is an SDM device.
          if (CheckCannotPlayHAPError(PlaylistItemsCollection, lists))
          {
            MessageBoxWindow.ShowWarningDialog(null, "WM_CMS_HSD_Title", "WM_CMS_HSD_Content", "", "");
            return;
          }

          SendPlayListToFmp(lists, PlaylistItemsCollection.ToList());
        }
      }
        }
    #endregion

    #region PlayList Method
    /// <summary>
    /// Add playlist
    /// </summary>
    [RelayCommand]
    private void AddPlayList()
    {
      // While PlaySync is on, a warning must be confirmed before the add dialog opens; the chosen
      // playlists arrive later through the GetPlaylistItems message handled by GetPlayListItems.
      if (IsPlayonFMP)
      {
        // check update id 1309
        MessageBoxWindow warningWindow = new MessageBoxWindow(
            null,
            LanguageUtils.GetLanguageText("WM_CMS_UTP_Title"),
            LanguageUtils.GetLanguageText("WM_CMS_UTP_Content"),
            "",
            LanguageUtils.GetLanguageText("GL_Close"))
        { MessageIcon = MessageBoxWindow.IconType.Warning };
        if (warningWindow.ShowDialog() != true) return;
        // end check update id 1309
      }

      // IsDisappear is true whenever the current playlist count differs from choosePlaylistCount,
      // which is 99.
      var playListGroup = new PlaySyncAddPlaylist
      {
        ContentId = GroupId,
        IsDisappear = PlaylistItemsCollection.Count != choosePlaylistCount,
        AddedPlaylist = PlaylistItemsCollection.ToList()
      };
      PopWindowHelper.ShowDialogWindow(playListGroup);

    }

    /// <summary>
    /// Update playlist
    /// </summary>
    [RelayCommand]
    private void UpdatePlayList()
    {
      //PlaySync no suppprt
      if (IsPlayonFMP)
      {
            // check update id 1309
            MessageBoxWindow warningWindow = new MessageBoxWindow(
                null,
                LanguageUtils.GetLanguageText("WM_CMS_UTP_Title"),
                LanguageUtils.GetLanguageText("WM_CMS_UTP_Content"),
                "",
                LanguageUtils.GetLanguageText("GL_Close"))
            { MessageIcon = MessageBoxWindow.IconType.Warning };
            // While PlaySync is on, this warning must be confirmed; if there are also checked
            // devices, the same warning is shown and must be confirmed a second time below.
            if (warningWindow.ShowDialog() != true) return;
            // end check update id 1309
        }
        
        // Nothing is sent when there are no playlists or no checked devices.
        if (PlaylistItemsCollection.Count > 0)
      {
        if (Enumerable.Count(FmpModelsCollection, fmp => fmp.IsChecked) > 0)
        {
          if (IsPlayonFMP)
          {
            // check update id 1310
            MessageBoxWindow warningWindow = new MessageBoxWindow(
                null,
                LanguageUtils.GetLanguageText("WM_CMS_UTP_Title"),
                LanguageUtils.GetLanguageText("WM_CMS_UTP_Content"),
                "",
                LanguageUtils.GetLanguageText("GL_Close"))
            { MessageIcon = MessageBoxWindow.IconType.Warning };
            if (warningWindow.ShowDialog() != true) return;
            // end check update id 1310
          }

          if (PopPlaylistPathError(PlaylistItemsCollection.ToList()))
          {
            return;
          }

          // After the path check passes, the user confirms the send, the HAP check runs, and only
          // checked devices receive the full current playlist set.
          MessageBoxWindow window = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("NM_CMS_DTR_Title"), LanguageUtils.GetLanguageText("NM_CMS_DTR_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"))
          {
            MessageIcon = MessageBoxWindow.IconType.Info
          };

          bool? result = window.ShowDialog();
          if (result == true)
          {
            List<FMPItemModel> fmpList = FmpModelsCollection.Where(fmp => fmp.IsChecked).ToList();

            if (CheckCannotPlayHAPError(PlaylistItemsCollection, fmpList))
            {
              MessageBoxWindow.ShowWarningDialog(null, "WM_CMS_HSD_Title", "WM_CMS_HSD_Content", "", "");
              return;
            }

            // With no playlist argument, the method falls back to a snapshot of every playlist in
            // the section.
            SendPlayListToFmp(fmpList);
          }
        }
      }
    }
    #endregion

    #region Common method

    /// <summary>
    /// Send the latest playlist to fmp
    /// </summary>
    /// <param name="fmpItemLists"></param>
    /// <param name="playListItemLists"></param>
    public void SendPlayListToFmp(List<FMPItemModel>? fmpItemLists = null, List<PlaylistItemModel>? playListItemLists = null)
    {
      // A null argument is replaced with a ToList snapshot of the whole collection, unchecked
      // devices included, so later collection changes do not affect the send.
      fmpItemLists ??= FmpModelsCollection.ToList();
      playListItemLists ??= PlaylistItemsCollection.ToList();
      CmsHelper.SendPlayListToFmp(fmpItemLists, playListItemLists);
    }

    /// <summary>
    /// Send the latest playlist to fmp
    /// </summary>
    /// <param name="fmpItemLists"></param>
    /// <param name="playListItemLists"></param>
    public bool SendAllPlayListToFmp(string groupId, UploadingFilesToFMPWindow win, List<FMPItemModel>? fmpItemLists = null, List<PlaylistItemModel>? playListItemLists = null)
    {
      fmpItemLists ??= FmpModelsCollection.ToList();
      playListItemLists ??= PlaylistItemsCollection.ToList();

      // Works like SendPlayListToFmp but passes the group id and the upload window, and returns
      // the helper's result.
      return CmsHelper.SendAllPlayListToFmp(fmpItemLists, playListItemLists, groupId, win);
    }

    /// <summary>
    /// use for check PlaylistPathError id1382
    /// return true if  have PlaylistPathError
    /// </summary>
    /// <param name="playListItemLists"></param>
    public bool CheckPlaylistPathError(List<PlaylistItemModel> playListItemLists) 
    {
      // ForEach visits every playlist; the inner return only skips the rest of that playlist's
      // checks, and ret stays true once set.
      var ret = false;
      playListItemLists.ForEach(list =>
      {
        // A playlist with zero play items counts as a path error.
        if (list.PlaylistContent.PlayItemList.Count == 0)
        {
          ret = true;
          return;
        }
        if (MediaFileHelper.GetPlayPathError(list.PlaylistContent))
        {
          ret = true;
          return;
        }
      });

      return ret;
    }

    /// <summary>
    /// Returns the same result as CheckPlaylistPathError, and shows the error dialog once when any
    /// playlist fails.
    /// </summary>
    public bool PopPlaylistPathError(List<PlaylistItemModel> playListItemLists)
    {
      var pop = false;
      if (CheckPlaylistPathError(playListItemLists))
      {
        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_PlaylistPathErrorCode, "", "");
        pop = true;
      }

      return pop;
    }

    /// <summary>
    /// Returns true only when at least one playlist contains HAP video and at least one device is
    /// an SDM device; an empty list on either side gives false.
    /// </summary>
    public static bool CheckCannotPlayHAPError(IList<PlaylistItemModel> playListItemLists, IList<FMPItemModel> fmpList)
    {
      var ret = false;
      var isSDM = false;
      var isHaveHap = false;

      // The loop stops at the first playlist with HAP video, so isHaveHap is true only if such a
      // playlist was found.
      foreach (var item in playListItemLists)
      {
        isHaveHap = CmsHelper.PlayListContainHAPVideo(item.PlaylistContent.ContentsId);
        if (isHaveHap)
        {
          break;
        }
      }

      foreach (var fmp in fmpList)
      {
        if (CmsHelper.IsSDMDevice(fmp.FmpObj))
        {
          isSDM = true;
          break;
        }
      }

      if (isSDM && isHaveHap) ret = true;

      return ret;
    }
    #endregion

    #region GroupList Method
    /// <summary>
    /// The current id and name are sent after the rename window is created and before it is shown,
    /// so a receiver registered for that token gets them first.
    /// </summary>
    [RelayCommand]
    private void RenameGroup(object? obj)
    {
      if (obj == null)
      {
        return;
      }

      PlaySyncGroupSectionViewModel group = (PlaySyncGroupSectionViewModel)obj;
      PlaySyncRenameGroup playSyncRenameGroup = new PlaySyncRenameGroup();
      playSyncRenameGroup.blnParentIsPlayListPage = true;
      TransferValueMessage<PlaylistDataMessage> m = new(new PlaylistDataMessage { Id = group.GroupId, Name = group.GroupName });
      WeakReferenceMessenger.Default.Send(m, MessageToken.GetPlaySyncGroupName);
      PopWindowHelper.ShowDialogWindow(playSyncRenameGroup);
    }

    /// <summary>
    /// The group is not removed here; after confirmation only its id is sent on the DeletGroupItem
    /// token, and the receiver does the removal.
    /// </summary>
    [RelayCommand]
    private void DeleteGroup(object? obj)
    {
      if (obj == null)
      {
        return;
      }

      MessageBoxWindow window = new(null, LanguageUtils.GetLanguageText("WM_CMS_DG_Title"), LanguageUtils.GetLanguageText("WM_CMS_DG_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"))
      {
        MessageIcon = MessageBoxWindow.IconType.Warning
      };

      bool? windowResult = window.ShowDialog();
      if (windowResult == true)
      {

        PlaySyncGroupSectionViewModel group = obj as PlaySyncGroupSectionViewModel;

        // notifier delete
        WeakReferenceMessenger.Default.Send(group.GroupId, MessageToken.DeletGroupItem);
      }
    }
    #endregion

    #region PlaySync message

    protected override void OnActivated()
    {
      // Token-based registrations stay on their own channels; each needs the matching Unregister
      // call with the same token in OnDeactivated.
      WeakReferenceMessenger.Default.Register<TransferValueMessage<List<PlaySyncAddPlaylistItemModel>>, string>(
          this,
          MessageToken.GetPlaylistItems,
          (o, m) =>
          {
            GetPlayListItems(m);
          });

      // These two use the default channel, so every section instance receives them, and the
      // handlers filter by ParentId.
      WeakReferenceMessenger.Default.Register<TransferValueMessage<FMPItemModel>>(this, (o, m) =>
      {
        DeleteConnectFmp(m);
      });

      WeakReferenceMessenger.Default.Register<TransferValueMessage<PlaylistItemModel>>(this, (o, m) =>
      {
        DeletePlaylist(m);
      });



      WeakReferenceMessenger.Default.Register<FMPItemModel, string>(this, MessageToken.SetConnectionDrServer, (o, m) =>
      {
        SetConnectionDrServer(m);
      });

      WeakReferenceMessenger.Default.Register<FMPItemModel, string>(this, MessageToken.SetDisConnectionDrServer, (o, m) =>
      {
        SetDisConnectionDrServer(m);
      });

      WeakReferenceMessenger.Default.Register<PlaySyncDataMessage, string>(this, MessageToken.PlaySyncTimelinePlaying, (o, m) =>
      {
        PlaySyncTimelinePlaying(m);
      });

      WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.DeletePlaySyncPlaylist, (o, m) =>
      {
        DeletePlaySyncPlaylist(m);
      });

      WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.DrCommandCallBackUpdateFmpStatus, (o, m) =>
      {
        DrCommandCallBackUpdateFmpStatus(m);
      });



      WeakReferenceMessenger.Default.Register<FmpDrClinetConnectionMsg, string>(this, MessageToken.DrClinetConnectionFmpStatus, (o, m) =>
      {
        DrClinetConnectionFmpStatus(m);
      });
    }

    /// <summary>
    /// Reacts only to connection-lost messages (State false), matching the device by its IP
    /// converted to a number and then to a string.
    /// </summary>
    private void DrClinetConnectionFmpStatus(FmpDrClinetConnectionMsg fmpDrClinetConnectionMsg) 
    {
      if (fmpDrClinetConnectionMsg.State) return;
      for (int i = 0; i < FmpModelsCollection.Count; i++)
      {
        var FmpObj = FmpModelsCollection[i].FmpObj;
        if (FmpObj != null)
        {
          if (IpHelper.IPToLong(FmpObj.FmpInfo.IpAddress).ToString() == fmpDrClinetConnectionMsg.IP)
          {
            // Devices still in the poll queue are skipped, because Timer_Tick decides their
            // outcome.
            if (timerFmpConnectionCollection.FirstOrDefault(item => item.FmpObj?.ObjId == FmpModelsCollection[i].FmpObj?.ObjId) == null)//filter timer connection
            {
              // Only a checked device in an active PlaySync group is marked failed, and the loop
              // stops after the first match with one error dialog.
              if (FmpModelsCollection[i].IsChecked && IsPlayonFMP) 
              {
                // if fail
                FmpModelsCollection[i].UpdateStatus(false, -1);
                FmpModelsCollection[i].UpdateConnectionStatus();
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandErrorCode, "", "");
                return;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Finds the device by ObjId; if it is not waiting in the poll queue, the method sends a
    /// disconnect with no callback and marks the device failed.
    /// </summary>
    private void DrCommandCallBackUpdateFmpStatus(string fmpId) 
    {
      for (int i = 0; i < FmpModelsCollection.Count; i++)
      {
        if (FmpModelsCollection[i].FmpObj != null && FmpModelsCollection[i].FmpObj.ObjId == fmpId)
        {
          if (timerFmpConnectionCollection.FirstOrDefault(item => item.FmpObj?.ObjId == fmpId) == null)//filter timer connection
          {
            FmpController? fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, FmpModelsCollection[i].FmpObj.ObjId) as FmpController;
            // send a DR command to disconnect from the DR server
            if (fmpController != null)
            {
              fmpController.DisconnectToDRServer(null);
            }
            // if fail
            FmpModelsCollection[i].UpdateStatus(false, -1);
            FmpModelsCollection[i].UpdateConnectionStatus();
            return;
          }
        }

      }
    }

    private void DeletePlaySyncPlaylist(string? m)
    {
      if (m != null)
      {
        // The loop runs backwards so removals do not shift items still to be checked; every
        // playlist with that ContentsId is removed from the view collection only.
        for (int i = PlaylistItemsCollection.Count - 1; i >= 0; i--)
        {
          PlaylistItemModel item = PlaylistItemsCollection[i];
          if (item.PlaylistContent.ContentsId == m)
          {
            PlaylistItemsCollection.Remove(item);
          }
        }
        OnPropertyChanged(nameof(IsCanUsed));
      }
    }

    /// <summary>
    /// The generated DisableGroupEnable property is false while the timeline is playing.
    /// </summary>
    [ObservableProperty]
    public bool _disableGroupEnable = true;
    private void PlaySyncTimelinePlaying(PlaySyncDataMessage? m)
    {
      if (m != null)
      {
        DisableGroupEnable = !m.IsPlaying;
      }
    }

    private void SetDisConnectionDrServer(FMPItemModel? m)
    {
      if (m != null && m.ParentId == GroupId)
      {
        // Removing the device from the poll queue stops Timer_Tick from polling it further.
        if (timerFmpConnectionCollection.Contains(m))
        {
          timerFmpConnectionCollection.Remove(m);

        }
      }
    }

    private void SetConnectionDrServer(FMPItemModel? m)
    {
      if (m != null && m.ParentId == GroupId)
      {
        // The Contains check keeps the same device from being queued twice; the timer restarts if
        // it had stopped.
        if (!timerFmpConnectionCollection.Contains(m))
        {
          timerFmpConnectionCollection.Add(m);
        }
        //timer Start ?
        if (!timer!.IsEnabled)
        {
          StartTimer();
        }
      }
    }

    private void DeleteConnectFmp(TransferValueMessage<FMPItemModel> m)
    {
      var temp = m.TValue;
      if (temp != null && temp.ParentId == GroupId)
      {
        // Removes the device both from the view and from the group record in CmsDataManager.
        FmpModelsCollection.Remove(temp);

        //remove Fmp
        ((GroupContents)CmsDataManager.Default.GetContents(GroupId)).FmpList.Remove(temp.FmpObj);
        OnPropertyChanged(nameof(IsCanUsed));
      }
    }

    private void DeletePlaylist(TransferValueMessage<PlaylistItemModel> m)
    {
      var temp = m.TValue;
      if (temp != null && temp.ParentId == GroupId)
      {
        PlaylistItemsCollection.Remove(temp);

        //remove PlayListContents
        var groupPlaylistContentsList = ((GroupContents)CmsDataManager.Default.GetContents(GroupId)).PlaylistContentsList;
        // The loop runs backwards so RemoveAt does not skip entries; every group entry with the
        // same ContentsId is removed.
        for (int i = groupPlaylistContentsList.Count - 1; i >= 0; i--)
        {
          var playlistContents = groupPlaylistContentsList[i];
          if (playlistContents.ContentsId.Equals(temp.PlaylistContent.ContentsId))
          {
            groupPlaylistContentsList.RemoveAt(i);
          }
        }

        // update SelectedItem
        if (PlaylistItemsCollection.Count > 0)
        {
          // The first remaining playlist becomes selected; when none remain, SelectedItem is not
          // changed here.
          SelectedItem = PlaylistItemsCollection[0];
        }

        OnPropertyChanged(nameof(IsCanUsed));
      }
    }

    private void GetPlayListItems(TransferValueMessage<List<PlaySyncAddPlaylistItemModel>> msg)
    {
      var playListItems = msg.TValue;
      // The batch is accepted only when its first item belongs to this group; items for other
      // groups are then skipped one by one.
      if (playListItems != null && playListItems.Count > 0 && playListItems[0].ParentContentId == GroupId)
      {

        // Checked devices are captured before anything changes, and they are the send targets
        // offered below.
        List<FMPItemModel> fmpList = FmpModelsCollection.Where(fmp => fmp.IsChecked).ToList();

        List<PlaylistItemModel> plList = new();

        playListItems.ForEach(item =>
        {
          if (item.ParentContentId == GroupId)
          {
            var playlist = item.PlaylistContent;
            PlaylistItemModel model = new()
            {
              PlaylistContent = playlist,
              ParentId = GroupId,
              ParentName = GroupName
            };
            plList.Add(model);

          }
        });



        // The path check runs before any change, so a batch containing one bad playlist adds
        // nothing at all.
        if (PopPlaylistPathError(plList))
        {
          return;
        }
        // Each playlist is added to the group record first, then to the view collection.
        playListItems.ForEach(item =>
        {
          if (item.ParentContentId == GroupId)
          {
            var playlist = item.PlaylistContent;
            //add  model  to group
            ((GroupContents)CmsDataManager.Default.GetContents(GroupId)).PlaylistContentsList.Add(playlist);

          }
        });

        plList.ForEach(item =>
        {
          //Add playlist
          PlaylistItemsCollection.Add(item);
        });

        //update isCanUsed
        OnPropertyChanged(nameof(IsCanUsed));

        //update SelectedItem
        if (PlaylistItemsCollection.Count > 0)
        {
          // Selecting the first playlist runs the SelectedItem setter, which switches the playlist
          // on devices when PlaySync is on.
          SelectedItem = PlaylistItemsCollection[0];
        }

        if (fmpList.Count > 0 && PlaylistItemsCollection.Count > 0)
        {
          MessageBoxWindow window = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("NM_CMS_DTR_Title"), LanguageUtils.GetLanguageText("NM_CMS_DTR_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"))
          {
            MessageIcon = MessageBoxWindow.IconType.Info
          };
          bool? result = window.ShowDialog();
          if (result == true)
          {
            if (CheckCannotPlayHAPError(PlaylistItemsCollection, fmpList))
            {
              MessageBoxWindow.ShowWarningDialog(null, "WM_CMS_HSD_Title", "WM_CMS_HSD_Content", "", "");
              return;
            }

            // All of the section's playlists, not only the new ones, are sent to the checked
            // devices.
            SendPlayListToFmp(fmpList, PlaylistItemsCollection.ToList());
          }
        }

      }
    }

    protected override void OnDeactivated()
    {
      // Stop listening for all messages
      WeakReferenceMessenger.Default.Unregister<TransferValueMessage<List<PlaySyncAddPlaylistItemModel>>, string>(this, MessageToken.GetPlaylistItems);

      // The default-channel registrations are removed by message type alone.
      WeakReferenceMessenger.Default.Unregister<TransferValueMessage<FMPItemModel>>(this);
      WeakReferenceMessenger.Default.Unregister<TransferValueMessage<PlaylistItemModel>>(this);


      WeakReferenceMessenger.Default.Unregister<FMPItemModel, string>(this, MessageToken.SetConnectionDrServer);
      WeakReferenceMessenger.Default.Unregister<FMPItemModel, string>(this, MessageToken.SetDisConnectionDrServer);
      WeakReferenceMessenger.Default.Unregister<PlaySyncDataMessage, string>(this, MessageToken.PlaySyncTimelinePlaying);
      WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.DeletePlaySyncPlaylist);
      WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.DrCommandCallBackUpdateFmpStatus);

      WeakReferenceMessenger.Default.Unregister<FmpDrClinetConnectionMsg, string>(this, MessageToken.DrClinetConnectionFmpStatus);
      // The poll timer is stopped, but devices left in the queue stay there.
      if (timer != null && timer.IsEnabled)
      {
        StopTimer();
      }

    }

    #endregion

    #region Timer FMP while connection DR Server

    /// <summary>
    /// True if any device is checked, marked connected and registered on the DR server
    /// (IsConnectionDrServer 1).
    /// </summary>
    private bool GetConnectingStatusFmp()
    {
      // filter checkbox is open and IsConnectSuccess && the first item 
      return FmpModelsCollection.FirstOrDefault(fmp => fmp.IsChecked && fmp.IsConnectSuccess && fmp.IsConnectionDrServer == 1) != null;
    }


    private void InitGroup(string groupContentId)
    {
      selectGroupContentId = groupContentId;
      GroupContents groupContents = (GroupContents)CmsDataManager.Default.GetContents(groupContentId);

      // GroupId is assigned before GroupName because the GroupName setter looks up the group by
      // GroupId.
      GroupId = groupContents.ContentsId;
      GroupName = groupContents.ContentsName;

      // clear fmp and playtacklist
      FmpModelsCollection.Clear(); // clear all
      PlaylistItemsCollection.Clear(); // clear all

      IsPlayonFMP = groupContents.IsPlayOnFmp;

      // add fmp and playtacklist
      foreach (var item in groupContents.FmpList)
      {
        // Device view items copy their selection and connection state from the stored FMP objects,
        // then refresh their displayed status.
        var i = new FMPItemModel();
        i.FmpObj = item;
        i.ParentId = GroupId;
        i.IsChecked = item.IsSelected;
        i.IsConnectSuccess = item.IsConnectSuccess;
        i.IsConnectionDrServer = item.IsConnectionDrServer;
        i.UpdateConnectionStatus();
        FmpModelsCollection.Add(i);
      }

      // Each stored playlist is wrapped with this group's id and name.
      foreach (var item in groupContents.PlaylistContentsList)
      {
        PlaylistItemsCollection.Add(new PlaylistItemModel { PlaylistContent = item, ParentId = GroupId, ParentName = GroupName });
      }

      // Selects the first playlist through the setter, as the other loaders do.
      if (PlaylistItemsCollection.Count > 0)
      {
        SelectedItem = PlaylistItemsCollection[0];
      }
    }

    /// <summary>
    /// The timer is created only once, ticks every 500 ms on the UI dispatcher, and is started and
    /// stopped through StartTimer and StopTimer.
    /// </summary>
    private void InitializeTimer()
    {
      if (timer is null)
      {
        timer = new DispatcherTimer();
        timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
        timer.Tick += Timer_Tick;
      }
    }

    private void StartTimer()
    {
      timer?.Start();
      timeerWorking = true; // start timer

    }

    private void StopTimer()
    {
      timer?.Stop();
      timeerWorking = false; // stop timer
    }

    /// <summary>
    /// Each tick reads the DR server's device list once and checks every queued device against it.
    /// </summary>
    private void Timer_Tick(object? sender, EventArgs e)
    {
      // Once the queue is empty, polling stops and a separate one-shot timer closes the progress
      // dialog two seconds later.
      if (timerFmpConnectionCollection.Count == 0)
      {
        StopTimer();


        DispatcherTimer timer = new DispatcherTimer();
        timer.Interval = TimeSpan.FromSeconds(2);
        timer.Tick += (s, c) =>
        {
          FmpHelper.CloseDialog();
          timer.Stop();
        };
        timer.Start();

        return;
      }

      uint Count = 0;

      // Up to 50 device entries are read; Count receives how many were filled.
      DeviceParam[] ReceivedParamArray = new DeviceParam[50];
      CmsDataManager.Default.GetDeviceListFromDRServer(ref Count, ReceivedParamArray);
      // The loop runs backwards because items are removed during it.
      for (int i = timerFmpConnectionCollection.Count - 1; i >= 0; i--)
      {
        FMPItemModel item = timerFmpConnectionCollection[i];
        // A device that is never found runs out of tries: TryNumber counts 0 to 100, so after 101
        // missed ticks (about 50 seconds) the next tick marks it failed and drops it.
        if (item.TryNumber <= timeOutTimes)
        {
          // A device already marked registered stays in the queue, without being polled again,
          // until its GetSystemTime callback removes it.
          if (item.IsConnectionDrServer != 1)
          {
            FmpController fmp = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, item.FmpObj.ObjId);
            DeviceParam TargetDevice = FmpHelper.FindTargetFmpByIp(item.Ip, Count, ReceivedParamArray);
            // A gobalAddr other than 0 means the device was found in the list.
            if (TargetDevice.gobalAddr != 0)
            {
              item.IsConnectionDrServer = 1;
              item.FmpObj.IsConnectionDrServer = 1;
              item.IsConnectSuccess = true;
              // The DR server's device ids are stored on the controller and its delay timer is
              // reset before the clock is queried.
              fmp.SetDRServerDeviceID(TargetDevice.rsDeviceID, TargetDevice.deviceID);

              // clear delay time
              fmp.ResetDelayTimer();

              // call GetSystemTimeCommand
              fmp.GetSystemTime((DRResponse dRResponse) =>
              {
                // On OK the clock offset is computed, the selected playlist is sent with the loop
                // state and cursor time, and the device leaves the queue.
                if ("OK".Equals(dRResponse.ResponseCode))
                {
                  item.UpdateConnectionStatus();
                  item.IsConnectSuccess = true;

                  //calculate time
                  // resolve response message
                  var rsp = dRResponse.Parmas;
                  if (!string.IsNullOrEmpty(rsp))
                  {
                    // An empty Parmas string leaves the controller's delay values as set by
                    // ResetDelayTimer.
                    GetDelayCommandTime(rsp, item.FmpObj.currentTimeMs, out long diffFromFmpMs, out long delayMs);
                    fmp.CalculateDelayTimer(diffFromFmpMs, delayMs);
                  }

                  // update playlist
                  if (SelectedItem != null && FmpHelper.DRServerCommandCheck())
                  {
                    FmpHelper.SendInfo(item.FmpObj, SelectedItem, FmpHelper.GetLoopStatus(), (long)(FmpHelper.GetCursorTime() * 1000 * 1000));
                  }

                  // connection successs !
                  timerFmpConnectionCollection.Remove(item);
                }
                else
                {
                  // On any other response TryNumber is set to the limit and the device is removed
                  // and marked failed; TIMEOUT shows its own error dialog, and every other code
                  // shows the general one.
                  item.TryNumber = timeOutTimes;
                  item.UpdateStatus(false, -1);
                  timerFmpConnectionCollection.Remove(item);
                  if ("TIMEOUT".Equals(dRResponse.ResponseCode))
                  {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandTOErrorCode, "", "");
                  }
                  else if ("NG".Equals(dRResponse.ResponseCode))
                  {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandErrorCode, "", "");
                  }
                  else
                  {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandErrorCode, "", "");
                  }
                }
              });
            }
            else
            {
              // Not found yet: the device counts one more try and is polled again on the next
              // tick.
              item.TryNumber++;
            }
          }
        }
        else
        {
          item.UpdateStatus(false, -1);
          timerFmpConnectionCollection.Remove(item);
        }
      }
    }

    /// <summary>
    /// Parses a response of the form key=value&amp;key=value; any other shape or a number that
    /// cannot be parsed leaves both outputs at 0.
    /// </summary>
    private void GetDelayCommandTime(string rspMessge, long currentTimeMs, out long diffFromFmpMs, out long delayMs)
    {
      diffFromFmpMs = 0;
      delayMs = 0;

      // Exactly two parts are needed; the keys themselves are never checked.
      string[] rgx = rspMessge.Split("&");
      if (rgx != null && rgx.Length == 2)
      {
        string[] reqTimmes = rgx[0].Split("=");
        if (reqTimmes == null || reqTimmes.Length != 2)
        {
          return;
        }
        string[] retTimes = rgx[1].Split("=");
        if (retTimes == null || retTimes.Length != 2)
        {
          return;
        }

        long returnTimes = currentTimeMs;
        try
        {
          // The first value is parsed only to make sure it is a number; its value is discarded.
          _ = long.Parse(reqTimmes[1]);
          returnTimes = long.Parse(retTimes[1]);
        }
        catch
        {
          return;
        }

        // Example: with a returned time of 1500 and currentTimeMs of 1000, diffFromFmpMs is 500.
        diffFromFmpMs = returnTimes - currentTimeMs;
        // delayMs is the time elapsed between the stored currentTimeMs and now.
        delayMs = FmpController.GetCurrentTimeMs() - currentTimeMs;
      }
    }

    #endregion
  }
}
