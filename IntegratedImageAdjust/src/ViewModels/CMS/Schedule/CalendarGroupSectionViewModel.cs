/*
 * Backs one group section of a schedule calendar page: it shows a group's name, its list of media
 * players (FMP items) and the schedule chosen for it, and keeps these in step with the shared
 * CmsDataManager data. The constructors load the group and then rebuild the schedule list.
 * Messenger messages keep that list current while the instance is active. The Schedule setter
 * writes each choice back to the group's GroupSelectItem. Before a choice is kept or a schedule is
 * sent, the code checks whether it holds HAP-coded video while any listed player counts as an SDM
 * device, and lists both in a warning dialog.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.CMS;
using LorviZa.Views.Pages.CMS.CMSControls;
using LorviZa.Views.Pages.CMS.PlayList;
using LorviZa.Views.Pages.CMS.Schedule;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace LorviZa.ViewModels.CMS.Schedule
{
    /// <summary>
    /// The group view model.
    /// </summary>
    public partial class CalendarGroupSectionViewModel : ObservableRecipient
    {
        /// <summary>
        /// The schedule.
        /// </summary>
        private ScheduleContents _schedule;

        /// <summary>
        /// The _group id.
        /// </summary>
        [ObservableProperty]
        private string _groupId = string.Empty;

        /// <summary>
        /// The _group name.
        /// </summary>
        [ObservableProperty]
        private string _groupName = string.Empty;

        /// <summary>
        /// The _schedule contents.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ScheduleContents> _scheduleContents = [];

        /// <summary>
        /// Gets or sets a value indicating whether is check cannot play hap error.
        /// </summary>
        /// <value>
        /// The value indicating is check cannot play hap error.
        /// </value>
        public bool IsCheckCannotPlayHAPError { get; set; }

        /// <summary>
        /// The _fmp list.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<FmpItem> _fmpList = [];

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarGroupSectionViewModel"/> class.
        /// </summary>
        public CalendarGroupSectionViewModel()
        {
            // Setting IsActive to true runs OnActivated, so the messenger handlers are registered
            // before the first refresh.
            IsActive = true;
            this.refershSchedule();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarGroupSectionViewModel"/> class.
        /// </summary>
        /// <param name="GroupContentId">
        /// The group content id.
        /// </param>
        public CalendarGroupSectionViewModel(string GroupContentId)
        {
            IsActive = true;
            // InitGroup must run before the refresh: it sets GroupId and the stored schedule, so
            // the refresh can keep that schedule if it still exists and write it back to the right
            // group.
            InitGroup(GroupContentId);
            this.refershSchedule();
        }

        /// <summary>
        /// Gets or sets the schedule.
        /// </summary>
        public ScheduleContents Schedule
        {
            get => _schedule;
            set
            {
                // An equal value skips the HAP check and the change notification, but the group
                // write-back below still runs.
                if (value != this.Schedule)
                {
                    if (value != null)
                    {
                        string id = value.ContentsId;
                        // The check only runs when the flag was set just before this assignment;
                        // the flag is cleared at the end of every set, so it covers one assignment
                        // only.
                        if (IsCheckCannotPlayHAPError && this.CheckCannotPlayHAPError(id, FmpList))
                        {
                            this.ShowCannotPlayHAPError(false, id, FmpList);
                            // The new value is still stored below and the revert runs later
                            // through the dispatcher. By then the flag is false, so the revert to
                            // the old schedule raises no second warning.
                            var oldSchedule = _schedule;

                            // not call Schedule once when IsCheckCannotPlayHAPError = false
                            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(() =>
                            {
                                this.Schedule = oldSchedule;
                            });
                        }
                    }

                    // SetProperty raises the change for Schedule; IsEnabled is raised separately
                    // because it is computed from Schedule.
                    _ = SetProperty(ref _schedule, value);
                    OnPropertyChanged(nameof(IsEnabled));
                }

                // update group schedule infomation to playsync group content
                var groupInfo = (GroupContents)CmsDataManager.Default.GetContents(this.GroupId);
                if (groupInfo != null)
                {
                    groupInfo.GroupSelectItem = value;
                }

                IsCheckCannotPlayHAPError = false;
            }
        }

        /// <summary>
        /// enable IsEnabled. 
        /// when all of the following conditions. the currently selected schedule is selected.
        /// more than one FMP is registered and the selected state of FMP is selected
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // Example: two FMPs with none checked gives false. One checked, three schedules
                // and a selected schedule gives true. The outer count test is already implied by
                // the checked count.
                if (FmpList.Count > 0)
                {
                    if (FmpList.Count(fmp => fmp.IsChecked) > 0 && ScheduleContents.Count > 0)
                    {
                        return Schedule != null;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is schedule contents com box enabled.
        /// </summary>
        /// <value>
        /// The value indicating is schedule contents com box enabled.
        /// </value>
        public bool IsScheduleContentsComBoxEnabled
        {
            // Read by the schedule combo box; refershSchedule raises a change for it after each
            // rebuild.
            get { return ScheduleContents.Count > 0; }
        }

        /// <inheritdoc/>
        protected override void OnActivated()
        {
            // The first three tokens all cause a full rebuild of the schedule list from
            // CmsDataManager. The message payloads are ignored.
            this.Messenger.Register<TransferValueMessage<ScheduleContents>, string>(this, MessageToken.AddNewSchedule, (o, m) =>
            {
                this.refershSchedule();
            });
            this.Messenger.Register<TransferValueMessage<ScheduleContents>, string>(this, MessageToken.CalendarInfoUpdate, (o, m) =>
            {
                this.refershSchedule();
            });
            this.Messenger.Register<string, string>(this, MessageToken.DeletedSchedule, (o, m) =>
            {
                this.refershSchedule();
            });
            // The payload is only checked for null or empty; a non-empty string makes IsEnabled be
            // evaluated again.
            Messenger.Register<string, string>(this, MessageToken.CheckOrUnCheckFmp, (o, m) =>
            {
                this.CheckOrUnCheckFmp(m);
            });
        }

        /// <summary>
        /// The check or un check fmp.
        /// </summary>
        /// <param name="m">
        /// The m.
        /// </param>
        private void CheckOrUnCheckFmp(string m)
        {
            if (string.IsNullOrEmpty(m))
            {
                return;
            }

            this.OnPropertyChanged("IsEnabled");
        }

        /// <inheritdoc/>
        protected override void OnDeactivated()
        {
            // Removes this recipient's TransferValueMessage<ScheduleContents> handlers on all
            // tokens, and the DeletedSchedule string handler on WeakReferenceMessenger.Default.
            this.Messenger.Unregister<TransferValueMessage<ScheduleContents>>(this);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.DeletedSchedule);
        }

        /// <summary>
        /// The add conect fmp.
        /// </summary>
        [RelayCommand]
        public void AddConectFmp()
        {
            //////limit maximun FMP number
            int fmpCount = CmsDataManager.Default.GroupList.SelectMany(g => g.FmpList).Count();
            // The count covers FMPs in all groups, not just this one. At the limit, the method
            // goes on only if the warning dialog returns true; false or null ends the command.
            if (fmpCount >= Utilities.Utilities.Maximum)
            {
                var maxWin = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MF_Title"), LanguageUtils.GetLanguageText("WM_CMS_MF_Content"), string.Empty, LanguageUtils.GetLanguageText("GL_Close")) { MessageIcon = MessageBoxWindow.IconType.Warning };
                bool result = maxWin.ShowDialog() ?? false;
                if (!result)
                {
                    return;
                }
            }

            //////limit maximun FMP number check end

            SearchFmpPanel searchFmp = new SearchFmpPanel();
            SearchFmpViewModel vm = (SearchFmpViewModel)searchFmp.DataContext;

            if (this.Schedule != null)
            {
                // The search panel is told whether the selected schedule holds HAP video; with no
                // schedule selected, HasHapVideo keeps its default.
                vm.HasHapVideo = CmsHelper.ScheduleContainHAPVideo(this.Schedule.ContentsId);
            }

            PopWindowHelper.ShowDialogWindow(searchFmp);

            // Every non-null entry in registerFmpList is added whatever the search dialog
            // returned.
            foreach (var fmp in vm!.registerFmpList)
            {
                if (fmp != null)
                {
                    // Each FMP gets a default name before it is stored in the group's data list
                    // and wrapped in an FmpItem. Both the wrapper and the FMP start as connected
                    // and selected.
                    string obj_name = Utilities.Utilities.GetFmpDefaultName("FMP");
                    fmp.ObjName = obj_name;
                    var group = (GroupContents)CmsDataManager.Default.GetContents(GroupId);
                    group.FmpList.Add(fmp);
                    var fmpContent = new FmpItem
                    {
                        Fmp = fmp,
                        IsChecked = true,
                        IsConnectSuccess = true,
                        ParentId = this.GroupId
                    };
                    fmpContent.Fmp.IsConnectSuccess = true;
                    fmpContent.Fmp.IsSelected = true;
                    FmpList.Add(fmpContent);
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// The group rename.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        [RelayCommand]
        private void RenameGroup(object obj)
        {
            if (obj == null)
            {
                return;
            }
            // The command parameter must be a CalendarGroupSectionViewModel; any other non-null
            // type makes the cast throw.
            CalendarGroupSectionViewModel viewModel = (CalendarGroupSectionViewModel)obj;
            PlaySyncRenameGroup window = new PlaySyncRenameGroup();
            window.blnParentIsPlayListPage = false;
            PlaylistDataMessage playlistData = new PlaylistDataMessage
            {
                Id = viewModel!.GroupId,
                Name = viewModel.GroupName,
            };
            TransferValueMessage<PlaylistDataMessage> message = new TransferValueMessage<PlaylistDataMessage>(playlistData);
            // The window is created before the message is sent and shown after it, so the id and
            // name are published while the rename window exists.
            WeakReferenceMessenger.Default.Send(message, MessageToken.GetPlaySyncGroupName);
            PopWindowHelper.ShowDialogWindow(window);
        }

        /// <summary>
        /// Delete the group.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        [RelayCommand]
        private void DeleteGroup(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var msg = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_DG_Title"), LanguageUtils.GetLanguageText("WM_CMS_DG_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel")) { MessageIcon = MessageBoxWindow.IconType.Warning };
            // The group is deleted only when the confirmation returns true; Cancel or closing the
            // box gives false or null and nothing changes.
            if (msg.ShowDialog() ?? false)
            {
                CalendarGroupSectionViewModel group = obj as CalendarGroupSectionViewModel;
                //// delete group
                CmsDataManager.Default.DeleteContents(group.GroupId);
                // The section's own view model is broadcast on DeletGroupItem after the data is
                // removed.
                WeakReferenceMessenger.Default.Send<CalendarGroupSectionViewModel, string>(group, MessageToken.DeletGroupItem);
            }
        }

        /// <summary>
        /// The send schedule to all fmp.
        /// </summary>
        [RelayCommand]
        public void SendScheduleToAllFmp()
        {
            // Only checked FMPs decide whether sending may start. An empty selection ends the
            // command without a message.
            var selectFmpList = FmpList.Where(fmp => fmp.IsChecked).ToList();

            if (selectFmpList.Count == 0)
            {
                return;
            }

            // A selected schedule is required: Schedule is dereferenced here and below with no
            // null check. The media path check runs before the HAP check, so a path error is
            // reported first.
            if (this.CheckScheduleMediaError(this.Schedule))
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_SchedulePathErrorCode);
                return;
            }

            if (this.CheckCannotPlayHAPError(this.Schedule.ContentsId, selectFmpList))
            {
                // Here the dialog uses the "send" title; the Schedule setter uses the other title.
                this.ShowCannotPlayHAPError(true, this.Schedule.ContentsId, selectFmpList);
                return;
            }

            if (PopWindowHelper.ShowDialogWindow(new ProceedDataSendSchedulePage()))
            {
                // The whole FmpList is passed, not the filtered selection, so CmsHelper receives
                // every item with its IsChecked flag.
                CmsHelper.SendScheduleToFmp(FmpList, Schedule);
            }
        }

        /// <summary>
        /// The delete fmp.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        [RelayCommand]
        private void DeleteFmp(object obj)
        {
            if (obj == null)
            {
                return;
            }
            var msg = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_DF_Title"), LanguageUtils.GetLanguageText("WM_CMS_DF_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel")) { MessageIcon = MessageBoxWindow.IconType.Warning };
            if (msg.ShowDialog() ?? false)
            {
                // The item is removed from the view list and from the group's stored FmpList, so
                // the two stay matched.
                var item = (FmpItem)obj;
                if (item != null)
                {
                    FmpList.Remove(item);
                    var group = (GroupContents)CmsDataManager.Default.GetContents(GroupId);
                    group.FmpList.Remove(item.Fmp);
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// The show property win.
        /// </summary>
        /// <param name="obj">
        /// The object.
        /// </param>
        [RelayCommand]
        private void ShowPropertyPage(object obj)
        {
            if (obj == null)
            {
                return;
            }
            var item = obj as FmpItem;
            // The Back* fields hold copies of the current name, address and credentials next to
            // the editable values.
            var model = new PlaySyncFmpPropertyPageViewModel
            {
                FmpName = item.FmpName,
                IpAddress = item.Ip,
                BackFmpName = item.FmpName,
                BackIpAddress = item.Ip,
                BackUserName = item.Fmp.FmpInfo.UserId,
                BackPasswords = item.Fmp.FmpInfo.Password,
                UserName = item.Fmp.FmpInfo.UserId,
                Passwords = item.Fmp.FmpInfo.Password,
                FmpObj = item.Fmp,
                IsScheduleShow = true,
                IsShowProperty = true,
                TitleName = "Property",
                RevealButtonEnabled = false
            };
            PlaySyncFmpPropertyPage propertyPage = new PlaySyncFmpPropertyPage(model);
            bool isClickOK = PopWindowHelper.ShowDialogWindow(propertyPage);
            // On OK, the edited FMP object replaces the old one. The connection result then sets
            // the checked and selected states, so an FMP that failed to connect ends up unchecked
            // and drops out of sends.
            if (isClickOK)
            {
                PlaySyncFmpPropertyPageViewModel viewModel = (PlaySyncFmpPropertyPageViewModel)propertyPage.DataContext;
                item.Fmp = viewModel.FmpObj;
                item.IsConnectSuccess = viewModel.IsConnectSuccess;
                item.Fmp.IsConnectSuccess = viewModel.IsConnectSuccess;
                item.IsChecked = viewModel.IsConnectSuccess;
                item.Fmp.IsSelected = viewModel.IsConnectSuccess;
                base.OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// The refersh schedule.
        /// </summary>
        private void refershSchedule()
        {
            // The current selection is saved first because the collection is rebuilt below.
            ScheduleContents oldValue = null;
            if (this.Schedule != null)
            {
                oldValue = this.Schedule;
            }

            ScheduleContents.Clear();
            // A new collection instance is assigned, which raises ScheduleContents' change
            // notification, then it is filled from CmsDataManager.ScheduleList in that list's
            // order.
            ScheduleContents = [];
            CmsDataManager.Default.ScheduleList.ForEach(o =>
            {
                ScheduleContents.Add(o);
            });
            OnPropertyChanged(nameof(IsScheduleContentsComBoxEnabled));
            // The old selection survives only if Contains finds it in the new list. Otherwise
            // Schedule becomes null, which also clears the group's GroupSelectItem through the
            // setter.
            if ((oldValue == null) || (!ScheduleContents.Contains(oldValue)))
            {
                this.Schedule = null;
            }
            else
            {
                this.Schedule = oldValue;
            }
        }

        /// <summary>
        /// The init group.
        /// </summary>
        /// <param name="groupContentId">
        /// The group content id.
        /// </param>
        private void InitGroup(string groupContentId)
        {
            // The id must resolve to GroupContents: the result is cast and dereferenced with no
            // null check.
            var group = (GroupContents)CmsDataManager.Default.GetContents(groupContentId);
            GroupId = group.ContentsId;
            GroupName = group.ContentsName;
            // Set before FmpList is filled; the HAP flag is false in the constructor, so no HAP
            // check runs here.
            Schedule = group.GroupSelectItem;
            FmpList.Clear();
            foreach (var item in group.FmpList)
            {
                var fmpItem = new FmpItem();
                fmpItem.Fmp = item;
                // Each FMP's checked state comes from its stored IsScheduleSelected flag, so
                // earlier selections come back when a group is reloaded.
                fmpItem.IsChecked = item.IsScheduleSelected;
                fmpItem.IsConnectSuccess = item.IsConnectSuccess;
                FmpList.Add(fmpItem);
            }
            OnPropertyChanged("IsEnabled");
        }

        /// <summary>
        /// 检查Schedule中是否含有缺少媒体的播放列表。
        /// </summary>
        /// <param name="schedule"></param>
        /// <returns> bResult : true 含有/false 没有。</returns>
        public bool CheckScheduleMediaError(ScheduleContents schedule)
        {
            // Walks schedule days to timetables to play lists and asks MediaFileHelper whether
            // each play list has a path error. Days whose timetable is not found, and unknown play
            // list ids, are skipped.
            bool bResult = false;
            schedule.DayInfoList.ForEach(day =>
            {
                TimeTableContents timeTableContents = CmsDataManager.Default.TimeTableList.FirstOrDefault(timetab => timetab.ContentsId == day.TimeTableId);
                if (timeTableContents != null)
                {
                    timeTableContents.PlayListInfoList.ForEach(pl =>
                    {
                        var playList = CmsDataManager.Default.PlayListList.FirstOrDefault(p => p.ContentsId == pl.PlayListContentId);
                        if (playList != null && MediaFileHelper.GetPlayPathError(playList))
                        {
                            bResult = true;
                            // Returning from a ForEach lambda only skips the rest of that item.
                            // Later items are still visited, but bResult stays true once set.
                            // Example: if the first of three play lists has an error, the other
                            // two are still checked and the result is true.
                            return;
                        }
                    });

                    if (bResult)
                    {
                        return;
                    }
                }
            });
            return bResult;
        }

        /// <summary>
        /// The check cannot play hap error.
        /// </summary>
        /// <param name="scheduleId">
        /// The schedule id.
        /// </param>
        /// <param name="fmpList">
        /// The fmp list.
        /// </param>
        /// <returns>
        /// The value indicating is showing play hap error.
        /// </returns>
        private bool CheckCannotPlayHAPError(string scheduleId, IList<FmpItem> fmpList)
        {
            bool result = false;

            bool containHAPVideo = false;
            bool containSDMDevice = false;
            // The HAP test is per schedule and the SDM test per FMP; the loop stops at the first
            // SDM device found.
            if (CmsHelper.ScheduleContainHAPVideo(scheduleId))
            {
                containHAPVideo = true;
            }

            foreach (var fmp in fmpList)
            {
                if (CmsHelper.IsSDMDevice(fmp.Fmp))
                {
                    containSDMDevice = true;
                    break;
                }
            }

            // True only when both hold. Example: HAP video with no SDM device gives false, and an
            // SDM device with no HAP video also gives false.
            if (containSDMDevice && containHAPVideo)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// The get hap video play list.
        /// </summary>
        /// <param name="scheduleId">
        /// The schedule id.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        private static IList<PlayListContents> GetHAPVideoPlayList(string scheduleId)
        {
            List<PlayListContents> result = new List<PlayListContents>();

            // Returns the play lists reached from the schedule that count as HAP play lists. An
            // unknown schedule id gives an empty list.
            var schedule = CmsDataManager.Default.ScheduleList.FirstOrDefault(s => s.ContentsId == scheduleId);

            if (schedule != null)
            {
                foreach (var dayInfo in schedule.DayInfoList)
                {
                    var timeTable = CmsDataManager.Default.TimeTableList.FirstOrDefault(t => t.ContentsId == dayInfo.TimeTableId);
                    // As in CheckScheduleMediaError, a day whose timetable is not found is
                    // skipped here.
                    if (timeTable == null)
                    {
                        continue;
                    }

                    foreach (var playItem in timeTable.PlayListInfoList)
                    {
                        var playList = CmsDataManager.Default.PlayListList.FirstOrDefault(p => p.ContentsId == playItem.PlayListContentId);

                        if (playList != null)
                        {
                            // Non-video items are passed over. The first video item whose media
                            // has a non-null first stream decides the play list, and the loop then
                            // stops. Example: for [image, non-HAP video, HAP video], the non-HAP
                            // video stops the scan and the play list is not added.
                            foreach (var item in playList.PlayItemList)
                            {
                                if (item.ContentsType == ContentsTypes.Video)
                                {
                                    var media = CmsDataManager.Default.VideoList.FirstOrDefault(m => m.ContentsId == item.MediaId);

                                    if (media != null && media.VideoStreamList != null && media.VideoStreamList.Count >= 1 && media.VideoStreamList[0] != null)
                                    {
                                        // Only the first stream's codec is compared. Contains
                                        // keeps a play list from being listed twice when several
                                        // timetables or days refer to it.
                                        if (media.VideoStreamList[0].CodecType != CodecTypes.HAP || result.Contains(playList))
                                        {
                                            break;
                                        }

                                        result.Add(playList);
                                        break;
                                    }
                                    else
                                    {
                                        // Missing media or stream data is raised and caught at
                                        // once, so a logged exception goes with the dialog. If the
                                        // dialog returns false the application shuts down;
                                        // otherwise the error is logged and the scan of this play
                                        // list stops.
                                        try
                                        {
                                            throw new InvalidOperationException($"PlayList:{playList.ContentsName} PlayItemId:" + item.MediaId + " media is null");
                                        }
                                        catch (InvalidOperationException ex)
                                        {
                                            bool? choice = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                                            if (choice.HasValue) if (choice == false) System.Windows.Application.Current.Shutdown();  
                                            LogUtils.Error(ex);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The get group sdm.
        /// </summary>
        /// <param name="fmpList">
        /// The fmp list.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        private static IList<FmpObject> GetGroupSDM(IList<FmpItem> fmpList)
        {
            List<FmpObject> result = new List<FmpObject>();

            foreach (var fmp in fmpList)
            {
                // FMPs are kept in list order; Contains keeps the same FmpObject from being listed
                // twice. Only SDM devices are returned.
                if (CmsHelper.IsSDMDevice(fmp.Fmp) && !result.Contains(fmp.Fmp))
                {
                    result.Add(fmp.Fmp);
                }
            }

            return result;
        }

        /// <summary>
        /// The show cannot play hap error.
        /// </summary>
        /// <param name="fromSend">
        /// The value indicating whether the error is shown when sending.
        /// </param>
        /// <param name="scheduleId">
        /// The schedule id.
        /// </param>
        /// <param name="fmpItemList">
        /// The fmp item list.
        /// </param>
        private bool ShowCannotPlayHAPError(bool fromSend, string scheduleId, IList<FmpItem> fmpItemList)
        {
            bool result = false;

            // Both lists are worked out again here, apart from the checks that led to this call,
            // so the dialog shows the current HAP play lists and SDM devices.
            IList<PlayListContents> playList = GetHAPVideoPlayList(scheduleId);
            IList<FmpObject> sdmList = GetGroupSDM(fmpItemList);

            string title;

            // fromSend chooses between the send title and the selection title; the body text is
            // the same for both.
            if (fromSend)
            {
                title = LanguageUtils.GetLanguageText("WM_CMS_HSD_Title");
            }
            else
            {
                title = LanguageUtils.GetLanguageText("WM_CMS_HSL_Title");
            }

            // The body is the content text, a blank line, the player heading with one indented
            // name per line, a blank line, then the play list heading with one indented play list
            // name per line.
            StringBuilder content = new StringBuilder();
            content.Append(LanguageUtils.GetLanguageText("WM_CMS_HSL_Content"));
            content.Append("\n");
            content.Append("\n");

            content.Append(LanguageUtils.GetLanguageText("WM_CMS_HSL_List_MP"));
            content.Append("\n");

            foreach (var mediaplayer in sdmList)
            {
                content.Append("    ");
                content.Append(mediaplayer.ObjName);
                content.Append("\n");
            }

            content.Append("\n");
            content.Append(LanguageUtils.GetLanguageText("WM_CMS_HSL_List_PL"));
            content.Append("\n");

            foreach (var playlist in playList)
            {
                content.Append("    ");
                content.Append(playlist.ContentsName);
                content.Append("\n");
            }

            string message = content.ToString();

            string btnRightText = LanguageUtils.GetLanguageText("GL_Close");

            // The box has no left button text and only a Close button; its result is not read. The
            // returned value stays false on every path.
            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, title, message, string.Empty, btnRightText);

            return result;
        }
    }
}
