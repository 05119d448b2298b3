/*
 * Backs one device entry in a play-sync group's list. It exposes the device object's name and
 * address, and its check box connects to or disconnects from the DR server when the owning group
 * is in play-on-device mode; the group is found by ParentId in CmsDataManager.Default.GroupList.
 * Connection state lives in two fields, isConnectSuccess and the integer isConnectionDrServer,
 * which UpdateFmpObjStatus copies onto FmpObj and BConnectingStatus sums up. Group mode and the
 * selected playlist item arrive through WeakReferenceMessenger handlers registered in OnActivated,
 * which runs because the constructor sets IsActive. The property command edits the device and can
 * then push this entry's playlist to it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.CMS;
using LorviZa.Views.Pages.CMS.CMSControls;
using LorviZa.Views.Windows;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorviZa.ViewModels.CMS.Playlist
{
    public partial class FMPItemModel : ObservableRecipient
    {
        /// <summary>
        /// Generates the IsEditFmpName property; it starts false and nothing in this class sets it.
        /// </summary>
        [ObservableProperty]
        bool _isEditFmpName = false;

        /// <summary> 判斷這個播控的FMP是否屬於Group Play On FMP</summary>
        private bool isPlayOnFmpFromGroup = false;

        /// <summary>
        /// Generated IsPlayOnFmp; GetGroupPlayOnFmpStatus sets it to the inverse of the group's
        /// play-on flag, so it stays true until a message for this group says the group plays on
        /// the device.
        /// </summary>
        [ObservableProperty]
        bool _isPlayOnFmp = true;

        public FMPItemModel() 
        {
            // Setting IsActive runs OnActivated, which registers the messenger handlers; without
            // it the group-mode and selected-item messages would never reach this entry.
            IsActive = true;
        }

        /// <summary>
        /// FmpName and Ip both read through FmpObj and are null while it is null; the FmpObj setter
        /// and UpdateUIMessage raise their change notifications.
        /// </summary>
        public string? FmpName { get => FmpObj?.ObjName; }

        public string? Ip { get => FmpObj?.FmpInfo.IpAddress; }

        //選中的PLAYLIST Content
        public PlaylistItemModel? SelectedItem { get; set; }

        private bool _isChecked;

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // The new value is stored and copied to FmpObj.IsSelected before anything else, so
                // the connect path below starts from a checked state and later clears it itself.
                SetProperty(ref _isChecked, value);
                if (fmpObj != null)
                {
                    fmpObj.IsSelected = value;
                }

                if (_isChecked)
                {
                   
                    // The owning group is looked up by ParentId; if none matches, or the group is
                    // not in play-on-device mode, checking only stores the value.
                    var groupFmps = CmsDataManager.Default.GroupList
                   .FirstOrDefault(t => t.ContentsId == this.ParentId);

                    if (groupFmps != null && groupFmps.IsPlayOnFmp)
                    {
                        // If the DR server command check fails, the box is unchecked again and
                        // both the model and FmpObj are marked as not connected with status -1.
                        bool bret = FmpHelper.DRServerCommandCheck();
                        if (!bret)
                        {
                            SetProperty(ref _isChecked, false);
                            isConnectionDrServer = -1;
                            isConnectSuccess = false;
                            UpdateFmpObjStatus(false, -1);
                            return;
                        }

                        if (SelectedItem != null)
                        {
                            // A pause request goes out only when a playlist item has arrived
                            // through the AutoGeneratePlaylistControlOnTimeAxis message.
                            WeakReferenceMessenger.Default.Send<string, string>("pause",
                           MessageToken.SetPlaySyncPauseStatus);
                        }

                        // The connect call runs on a task. Result 1 resets TryNumber and hands
                        // this entry to the SetConnectionDrServer recipient, leaving the box
                        // checked and the progress window open. Result 2 records status 2 as
                        // connected, and any other result records -1 as failed; both of those
                        // uncheck the box and close the window.
                        Task.Run(() =>
                        {
                            int bConnectStatus = FmpHelper.ConnectDrServer(fmpObj);
                            if (bConnectStatus == 1)
                            {
                                TryNumber = 0;
                                WeakReferenceMessenger.Default.Send(this, MessageToken.SetConnectionDrServer);
                                return;
                            }
                            else if (bConnectStatus == 2)
                            {
                                isConnectionDrServer = 2;
                                UpdateFmpObjStatus(false, 2);
                                isConnectSuccess = true;
                                fmpObj.IsConnectSuccess = true;
                                UpdateConnectionStatus();
                            }
                            else
                            {
                                isConnectionDrServer = -1;
                                isConnectSuccess = false;
                                UpdateFmpObjStatus(false, -1);
                            }
                            SetProperty(ref _isChecked, false);
                            FmpHelper.CloseDialog();
                        });
                        // The progress window is opened after the connect task has been queued.
                        FmpHelper.ShowDialogProcessWnd();
                    }
                }
                else 
                {
                    var groupFmps = CmsDataManager.Default.GroupList
                       .FirstOrDefault(t => t.ContentsId == this.ParentId);

                    if (groupFmps != null && groupFmps.IsPlayOnFmp)
                    {
                        // Unchecking disconnects only when status is 1. The status is reset to 0
                        // on the model and FmpObj before the command check, so a failed check
                        // leaves it at 0 without sending the disconnect.
                        if (IsConnectionDrServer == 1)
                        {
                            IsConnectionDrServer = 0;
                            var fmpControl = (FmpController)ProjectManager.GetInstance()
                           .GetController(ProjectManager.ControllerType.FmpController, FmpObj.ObjId);

                            if (fmpObj != null)
                            {
                                fmpObj.IsConnectionDrServer = 0;
                            }					
                            
                            bool bret = FmpHelper.DRServerCommandCheck();
                            if (!bret)
                            {
                                return;
                            }

                            // The callback ignores OK, shows the timeout error for TIMEOUT and the
                            // general DR command error for any other response code.
                            fmpControl.DisconnectToDRServer((dRResponse) => {
                                if (dRResponse.ResponseCode.Equals("OK"))
                                {
                                }
                                else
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
                            FmpHelper.ShowHintWindow(5d);
                        }
                        else 
                        {
                            // For any status other than 1, the entry is handed to the
                            // SetDisConnectionDrServer recipient instead.
                            WeakReferenceMessenger.Default.Send(this, MessageToken.SetDisConnectionDrServer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This class writes 0, 2 and -1 here and tests for 1 when unchecking. The public property
        /// sets the field without a notification, so BConnectingStatus refreshes only through
        /// UpdateConnectionStatus or the IsPlayOnFmpFromGroup setter.
        /// </summary>
        private int isConnectionDrServer = 0;
        public int IsConnectionDrServer { get => isConnectionDrServer; set=> isConnectionDrServer = value; }

        /// <summary>是否連線成功, true -> 連線成功, false -> 連線失敗</summary>
        private bool isConnectSuccess = false;

        public bool IsConnectSuccess
        {
            get => isConnectSuccess;
            // Raises IsConnectSuccess only; BConnectingStatus, which depends on it, is not
            // re-raised here.
            set => SetProperty(ref isConnectSuccess, value);
        }

        /// <summary>
        /// Set from group messages; raising BConnectingStatus here makes bindings re-evaluate which
        /// rule applies.
        /// </summary>
        public bool IsPlayOnFmpFromGroup {
            get => isPlayOnFmpFromGroup;
            set {
                isPlayOnFmpFromGroup = value;
                OnPropertyChanged("BConnectingStatus");
            }
        }

        /// <summary>是否可以連線，isPlayOnFmpFromGroup == true 時為GROUP連線模式</summary>
        public bool BConnectingStatus
        {
            // In group mode the entry counts only if it is connected with status 0 or 1, so
            // connected with status 2 gives false. Outside group mode, a failed connection gives
            // false and status -1 gives false. Any other status, including codes not listed, keeps
            // the default true.
            get {
                bool ret = true;
                if (isPlayOnFmpFromGroup == true)
                {
                    ret = isConnectSuccess &&
                        (isConnectionDrServer == 1 || isConnectionDrServer == 0);
                }
                else if (isConnectSuccess == false)
                {
                    ret = false;
                }
                else if (isConnectionDrServer == 0
                    || isConnectionDrServer == 1
                    || isConnectionDrServer == 2)
                    ret = true;
                else if (isConnectionDrServer == -1)
                    ret = false; 

                return ret;
            }
        }
        
        /// <summary>
        /// play list所屬GROUP ID
        /// </summary>
        public string? ParentId { get; set; }

        /// <summary>
        /// ShowPropertyPage sends this collection to the device and needs it non-null with at least
        /// one item.
        /// </summary>
        public ObservableCollection<PlaylistItemModel>? PlaylistItemsCollection { get; set; }

        FmpObject? fmpObj;

       //播控對象
        public FmpObject? FmpObj
        {
            get => fmpObj;
            set 
            {
                SetProperty(ref fmpObj, value);
                OnPropertyChanged("FmpName");
                OnPropertyChanged("Ip");
            }
        }

        /// <summary>FMP 嘗試連線Dr4K次數紀錄</summary>
        public int TryNumber { get; set; }

        /// <summary>
        /// 更新UI
        /// </summary>
        public void UpdateUIMessage() 
        {
            OnPropertyChanged("FmpName");
            OnPropertyChanged("Ip");
        }

        public void UpdateConnectionStatus() 
        {
            OnPropertyChanged("BConnectingStatus");
        }

        /// <summary>
        /// Setting IsChecked here re-runs the connect or disconnect logic of the IsChecked setter
        /// when the group is in play-on-device mode, so that setter does not call it.
        /// </summary>
        public void UpdateStatus(bool bStatus, int iStatus)
        {
            // The fields are written before IsChecked, so the setter's unchecking path tests the
            // status passed here; for example, UpdateStatus(false, 1) sends a disconnect.
            // UpdateFmpObjStatus runs last, so FmpObj ends with the passed values even if the
            // setter wrote others.
            isConnectionDrServer = iStatus;
            isConnectSuccess = bStatus;
            IsChecked = bStatus;
            UpdateFmpObjStatus(bStatus, iStatus);
        }

        /// <summary>
        /// All three FmpObj flags follow the arguments; nothing happens while FmpObj is null.
        /// </summary>
        public void UpdateFmpObjStatus(bool bStaus, int iStatus) 
        {
            if (fmpObj != null) 
            {
                fmpObj.IsSelected = bStaus;
                fmpObj.IsConnectSuccess = bStaus;
                fmpObj.IsConnectionDrServer = iStatus;
            }
        }

        [RelayCommand]
        private void ShowPropertyPage(object obj) 
        {
            if (obj is null)
            {
                return;
            }

            // obj is the entry being edited, cast with as; the playlist pushed later is still read
            // from this instance's PlaylistItemsCollection.
            FMPItemModel? fmpModel = obj as FMPItemModel;

            // Both the editable fields and their Back copies start from the device's current
            // values.
            PlaySyncFmpPropertyPageViewModel pageViewModel = new PlaySyncFmpPropertyPageViewModel();

            pageViewModel.FmpName = fmpModel.FmpName;
            pageViewModel.IpAddress = fmpModel.Ip;
            pageViewModel.BackFmpName = fmpModel.FmpName;
            pageViewModel.UserName = fmpModel.FmpObj.FmpInfo.UserId;
            pageViewModel.Passwords = fmpModel.FmpObj.FmpInfo.Password;
            pageViewModel.FmpObj = fmpModel.FmpObj;
            pageViewModel.IsScheduleShow = false;
            pageViewModel.BackIpAddress = fmpModel.Ip;
            pageViewModel.BackUserName = fmpModel.FmpObj.FmpInfo.UserId;
            pageViewModel.BackPasswords = fmpModel.FmpObj.FmpInfo.Password;
            pageViewModel.IsShowProperty = true;
            pageViewModel.TitleName = "Property";
            pageViewModel.RevealButtonEnabled = false;
            
            PlaySyncFmpPropertyPage playSyncFmpPropertyPage = new PlaySyncFmpPropertyPage(pageViewModel);

            // Nothing changes unless the dialog returns true.
            if (PopWindowHelper.ShowDialogWindow(playSyncFmpPropertyPage) == true)
            {
                PlaySyncFmpPropertyPageViewModel? viewModel = playSyncFmpPropertyPage.DataContext as PlaySyncFmpPropertyPageViewModel;

                fmpModel.FmpObj = viewModel.FmpObj;
                fmpModel.IsConnectSuccess = viewModel.IsConnectSuccess;
                fmpModel.FmpObj.IsConnectSuccess = viewModel.IsConnectSuccess;
                // Assigning IsChecked runs the setter's connect or disconnect path for play-on
                // groups; afterwards the status is reset to 0 and BConnectingStatus is re-raised.
                fmpModel.IsChecked = viewModel.IsConnectSuccess;
                fmpModel.FmpObj.IsScheduleSelected = fmpModel.IsChecked;
                fmpModel.isConnectionDrServer = 0;

                fmpModel.UpdateConnectionStatus();

                // Sending is offered only when the device connected and the playlist has at least
                // one item, and it needs the user's OK.
                if (fmpModel.isConnectSuccess == true && PlaylistItemsCollection != null && PlaylistItemsCollection.Count > 0)
                {
                    fmpModel.FmpObj.IsConnectionDrServer = 0;

                    var meg = new MessageBoxWindow(null,
                     LanguageUtils.GetLanguageText("NM_CMS_DTR_Title"), LanguageUtils.GetLanguageText("NM_CMS_DTR_Content2"),
                        LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"))
                    {
                        MessageIcon = MessageBoxWindow.IconType.Info,
                    };

                    if (true == meg.ShowDialog())
                    {
                        var fmpList = new List<FMPItemModel>() { fmpModel };

                        // If CheckCannotPlayHAPError reports a HAP problem for this one-device
                        // list, a warning is shown and nothing is sent.
                        if (PlaySyncGroupSectionViewModel.CheckCannotPlayHAPError(PlaylistItemsCollection, fmpList))
                        {
                            MessageBoxWindow.ShowWarningDialog(null, "WM_CMS_HSD_Title"
                                , "WM_CMS_HSD_Content", "", "");
                            return;
                        }

                        //發送play list到FMP
                        CmsHelper.SendPlayListToFmp(fmpList, PlaylistItemsCollection.ToList());
                    }
                }
            }
        }

        [RelayCommand]
        private void DeleteFmp(object obj)
        {
            if (obj == null)
            {
                return;
            }

            var meg = new MessageBoxWindow(null,
                LanguageUtils.GetLanguageText("WM_CMS_DF_Title"),
                LanguageUtils.GetLanguageText("WM_CMS_DF_Content"),
                LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel"))
            {
                MessageIcon = MessageBoxWindow.IconType.Warning,
            };

            // After confirmation the entry is broadcast in a TransferValueMessage, and this class
            // does nothing further.
            if (true == meg.ShowDialog())
            {
                FMPItemModel? fmp = obj as FMPItemModel;
                WeakReferenceMessenger.Default.Send(new TransferValueMessage<FMPItemModel>(fmp));
            }
        }

        /// <summary>
        /// Both handlers use string tokens and filter by ParentId, so each entry reacts only to
        /// messages about its own group; OnDeactivated removes them by the same types and tokens.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            //取得GROUP 等等播控狀態
            WeakReferenceMessenger.Default.Register<PlaySyncDataMessage, string>(this,
            MessageToken.GetGroupPlayOnFmpStatus, (o, m) =>
            {
                GetGroupPlayOnFmpStatus(m);
            });

            WeakReferenceMessenger.Default.Register<PlaylistItemModel, string>(this,
           MessageToken.AutoGeneratePlaylistControlOnTimeAxis, (o, m) =>
           {
               GetSelectedItem(m);
           });
        }
        private void GetGroupPlayOnFmpStatus(PlaySyncDataMessage m)
        {
            if (m != null)
            {
                if(m.GroupId == ParentId)
                {
                    // Example: a group switching to play-on mode gives IsPlayOnFmp false and
                    // IsPlayOnFmpFromGroup true.
                    IsPlayOnFmp = !m.IsPlayOnFmp;
                    IsPlayOnFmpFromGroup = m.IsPlayOnFmp;
                }
            }
        }

        private void GetSelectedItem(PlaylistItemModel m) 
        {
            if (m != null && m.ParentId == ParentId)
            {
                // The last matching item wins, and this class never clears it.
                SelectedItem = m;
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<PlaySyncDataMessage, string>(this,
                    MessageToken.GetGroupPlayOnFmpStatus);
            WeakReferenceMessenger.Default.Unregister<PlaylistItemModel, string>(this,
            MessageToken.AutoGeneratePlaylistControlOnTimeAxis);
        }
    }
}
