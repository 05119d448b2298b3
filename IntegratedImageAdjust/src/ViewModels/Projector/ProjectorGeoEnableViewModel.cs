/*
 * View model for a projector's geometry-correction page: it picks which of three stored geometry
 * slots the device uses, whether correction is on, and the Quad Pixel Drive setting.
 * UpdateShowData must run first. It binds the view model to a projector object by id, links the
 * three warp records to that projector's history and fetches its controller. RefreshGeoData then
 * reads the device mode and maps it onto the bound properties. The property-change overrides send
 * user edits back to the device, broadcast them to the grid panel, and record the previous slot so
 * a failed or undone change can be restored.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;
using System;
using System.ComponentModel;
using System.Windows;
using GarvoLio = LorviZa.Model;
using LorviZa.IntegratedImageAdjust;


namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// ProjectorGeoEnableViewModel
    /// </summary>
    public partial class ProjectorGeoEnableViewModel : BasePageViewModel
    {
        #region -- Member

        /// <summary>
        /// IsGeoEnable
        /// </summary>
        [ObservableProperty]
        private bool _isGeoEnable;

        /// <summary>
        /// IsGeoQPD
        /// </summary>
        [ObservableProperty]
        private bool _isGeoQPD;

        /// <summary>
        /// Set true once the device answers the Quad Pixel Drive query; OnPropertyChanged sends
        /// IsGeoQPD to the device only while this is true.
        /// </summary>
        [ObservableProperty]
        private bool _isGeoQPDAvaliable;

        /// <summary>
        /// 編集対象のGEO SaveIn
        /// </summary>
        [ObservableProperty]
        private string _strObjId = "";

        /// <summary>
        /// GEO SaveIn
        /// </summary>
        [ObservableProperty]
        private int _saveInIndex;

        /// <summary>
        /// Local time the selected slot was stored, as "yyyy/MM/dd HH:mm:ss", or a dash placeholder
        /// when correction is off or the device gives no time.
        /// </summary>
        [ObservableProperty]
        private string _savedTime = "";

        [ObservableProperty]
        private Visibility _saveInVisibility;

        /// <summary>
        /// Stays collapsed unless the device's model info reports the QPD-off-use flag, checked in
        /// RefreshGeoData.
        /// </summary>
        [ObservableProperty]
        private Visibility _QPDVisibility = Visibility.Collapsed;

        /// <summary>
        /// Guard flag: while true, changing SaveInIndex neither records an undo entry nor sends the
        /// slot to the device, so a rollback can set the old value quietly.
        /// </summary>
        [ObservableProperty]
        private bool _isInitial;


        /// <summary>
        /// ProjectorController
        /// </summary>
        private ProjectorController _controller = new ProjectorController();

        /// <summary>
        /// Warp Data
        /// </summary>
        private WarpAdjustData[] _data = new WarpAdjustData[3];

        /// <summary>
        /// Undo
        /// </summary>
        private UndoGeSaveIn? undoHistory = new UndoGeSaveIn();

        #endregion
        /// <summary>
        /// The three placeholders let RefreshGeoData and OnPropertyChanged write IsGeoEnable safely
        /// even if UpdateShowData found no projector object.
        /// </summary>
        public ProjectorGeoEnableViewModel()
        {
            IsActive = true;
            _data[0] = new WarpAdjustData();
            _data[1] = new WarpAdjustData();
            _data[2] = new WarpAdjustData();
        }
        /// <param name="strObjId"></param>
        public override void UpdateShowData(string strObjId)
        {
            StrObjId = strObjId;

            // If the id does not resolve to a ProjectorObject, _data keeps whatever objects it
            // already held.
            var data = IIAController.Controller.MasterDataManager.Default.GetObject(StrObjId) as ProjectorObject;

            if (data != null)
            {

                // Each of the three slots is given a history with a Warp entry. When one is
                // missing, a new object is added, so _data[i] always refers to the object stored
                // in this projector's history list.
                for (int i = 0; i < 3; i++)
                {
                    if (data.AdjustInfo.WarpHistoryList[i] == null)
                    {
                        data.AdjustInfo.WarpHistoryList[i] = new AdjustHistory();
                    }

                    bool find = false;
                    // Only the first WarpData entry in a slot's list is used; later ones are
                    // ignored.
                    foreach (AdjustData adjustData in data.AdjustInfo.WarpHistoryList[i].AdjustDataList)
                    {
                        if (adjustData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            _data[i] = (WarpAdjustData)adjustData;
                            find = true;
                            break;
                        }
                    }

                    if (!find)
                    {
                        _data[i] = new WarpAdjustData();
                        _data[i].AdjustDataType = AdjustDataTypes.WarpData;
                        data.AdjustInfo.WarpHistoryList[i].AdjustDataList.Add(_data[i]);
                    }

                }
            }

            // The controller is replaced even when no projector object was found, so later device
            // calls go to the controller registered for this id.
            _controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, StrObjId);

        }

        /// <summary>
        /// StrObjIdのGEO SaveInを取得して表記
        /// </summary>
        public void RefreshGeoData(IIAPjCmdValueSet? valueSet = null)
        {
            // SaveInChangedRefresh passes the mode it has just read back, which avoids a second
            // query to the device.
            if (valueSet == null)
            {
                valueSet = _controller.GetGeometoryMode();
            }

            // With no reply (empty valueName) the slot, enable flag and time are left as they are,
            // but the enable mirroring and the QPD check below still run.
            if (valueSet != null && !string.IsNullOrEmpty(valueSet.Value.valueName))
            {
                // Device modes 3 to 5 are the three stored slots; any other mode means correction
                // is off and is shown as slot 0.
                if (valueSet?.valueIdx < 3 || valueSet?.valueIdx > 5)
                {
                    SaveInIndex = 0;
                    IsGeoEnable = false;
                    SavedTime = "----/--/-- --:--:--";
                }
                else
                {
                    try
                    {
                        if (valueSet == null)
                        {
                            throw new InvalidOperationException(String.Format("ProjectorGeoEnableViewModel.cs RefreshGeoData valueSet.valueIdx is null\n"));
                        }
                    }
                    catch (InvalidOperationException ioe)
                    {
                        // The user chooses to continue or end; a false result shuts the
                        // application down, and the error is logged either way.
                        var result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText(@"GL_Continue"), LanguageUtils.GetLanguageText(@"GL_End"));
                        if (result != null && result == false)
                        {
                            System.Windows.Application.Current.Shutdown();
                        }
                        LogUtils.Error(ioe);
                    }

                    // Mode to slot: 3 gives 1, 4 gives 2, 5 gives 3. Generated setters raise
                    // change events only when the value differs, so a new value here also runs
                    // SaveInChangedRefresh.
                    SaveInIndex = (valueSet?.valueIdx ?? 2) - 2;
                    IsGeoEnable = true;

                    // For slot 2 this asks the device for "STORE TIME PC2".
                    string command = string.Format(@"STORE TIME PC{0}", SaveInIndex);
                    var valueOther = _controller.GetCustomCommandOther("GEOMETRY", command);

                    // The first six values are read as year, month, day, hour, minute and second
                    // in UTC and converted to local time before formatting.
                    if (valueOther != null && valueOther.Count > 5)
                    {
                        DateTime time = TimeZoneInfo.ConvertTimeFromUtc(
                            new DateTime(valueOther[0].Value, valueOther[1].Value, valueOther[2].Value
                                        , valueOther[3].Value, valueOther[4].Value, valueOther[5].Value), TimeZoneInfo.Local);
                        SavedTime = String.Format("{0}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2}", time.Year, time.Month, time.Day
                                                    , time.Hour, time.Minute, time.Second);
                    }
                    else
                    {
                        SavedTime = "----/--/-- --:--:--";
                    }
                }
            }
            // All three warp records get the same enable state, whichever slot is selected.
            if (IsGeoEnable)
            {
                _data[0].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_ON;
                _data[1].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_ON;
                _data[2].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_ON;
            }
            else
            {
                _data[0].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_OFF;
                _data[1].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_OFF;
                _data[2].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_OFF;
            }

            // A missing device object hides the QPD controls the same way an unsupported model
            // does.
            if ((_controller.iiaPjDevice != null) && ((uint)IIAMaskQpdOffType.IIA_MASKQPD_OFF_USE == _controller.iiaPjDevice.RmiaModelInfo.GeoMaskQpdOff))
            {
                QPDVisibility = Visibility.Visible;
                valueSet = _controller!.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "QUAD PIXEL DRIVE", "QUAD PIXEL DRIVE");
                if (!string.IsNullOrEmpty(valueSet?.valueName))
                {
                    // Device index 0 means QPD off; any other index means on.
                    IsGeoQPD = !(valueSet?.valueIdx == 0);
                    IsGeoQPDAvaliable = true;
                }
                else
                {
                    // Without a reply the box shows unchecked, and IsGeoQPDAvaliable keeps its
                    // earlier value.
                    IsGeoQPD = false;
                }
            }
            else
            {
                QPDVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// SaveInChanged時の処理
        /// </summary>
        public void SaveInChangedRefresh()
        {
            // Slot 0 turns correction off locally. Nothing is sent to the device for it, so only
            // slots 1 to 3 reach SetGeometoryMode. For those, RefreshGeoData turns the enable on
            // once the device reports the new slot; turning it on before the send would re-read
            // the old mode and reset the slot.
            if (SaveInIndex == 0)
            {
                IsGeoEnable = false;
            }

            if (SaveInIndex > 0)
            {
                IIAPjCmdValueSet setval = new();
                // Slot to device mode is slot + 2, so slot 2 is sent as mode 4.
                setval.valueIdx = SaveInIndex + 2;

                _controller.SetGeometoryMode(setval);
                // The mode is read back to confirm that the device accepted the slot.
                var val = _controller.GetGeometoryMode();
                if ((val == null) || string.IsNullOrEmpty(val.Value.valueName) || (uint)val.Value.valueIdx != (uint)setval.valueIdx)
                {
                    if (IIAController.Controller.MasterDataManager.Default.GetObject(StrObjId) is ProjectorObject)
                    {
                        // The rollback is queued on the dispatcher so it runs after the current
                        // change notification ends. IsInitial keeps the restore from recording
                        // undo or sending the slot again.
                        App.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            IsInitial = true;
                            SaveInIndex = undoHistory!.OldValue;
                            IsInitial = false;
                            return;
                        }));
                    }
                    return;
                }

                // Reusing the mode already read updates the slot, time and enable state without
                // querying the device again.
                RefreshGeoData(val);

                ProjectorGeoAdjustGridPanel? projector = App.GetService<ProjectorGeoAdjustGridPanel>();

                // The grid panel and the message both take a zero-based slot, so UI slot 1 becomes
                // 0.
                projector?.SetProjectorGeoSaveIn(SaveInIndex - 1);
                TransferValueMessage<int> message = new TransferValueMessage<int>(SaveInIndex - 1);
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshProjectorGeoSaveIn);

                projector?.SendGeoWarpDataSync();

                // After a slot switch the cursor and grid-point calls are issued with these fixed
                // arguments.
                _controller.SetDispCursorAll(false, 0, 0, 0);
                _controller.SetGeoGridPoint(true, 0, 0, null);

            }

        }



        /// <summary>
        /// プロパティ変更前
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanging(PropertyChangingEventArgs e)
        {
            base.OnPropertyChanging(e);

            // OnPropertyChanging runs before the new value is stored, so SaveInIndex here is still
            // the previous slot.
            if (e.PropertyName == nameof(SaveInIndex))
            {
                if (!IsInitial)
                {
                    // Each user change gets a new entry; skipping this while IsInitial is true
                    // keeps a rollback from overwriting the value it restores.
                    undoHistory = new UndoGeSaveIn();
                    undoHistory.OwnerUIParts = this;
                    undoHistory.OldValue = SaveInIndex;
                }
            }
        }

        /// <summary>
        /// プロパティ変更後
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // The panel may not be registered; every use below is null-conditional.
            ProjectorGeoAdjustGridPanel? projector = App.GetService<ProjectorGeoAdjustGridPanel>();

            switch (e.PropertyName)
            {
                case nameof(IsGeoEnable):
                    {
                        TransferValueMessage<bool> message = new TransferValueMessage<bool>(IsGeoEnable);
                        CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(message, MessageToken.RefreshProjectorGeoEnable);
                        // The panel receives the slot number together with the enable change.
                        projector?.SetProjectorGeoEnable(SaveInIndex);
                    }
                    if (IsGeoEnable)
                    {
                        _data[0].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_ON;
                        _data[1].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_ON;
                        _data[2].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_ON;
                    }
                    else
                    {
                        _data[0].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_OFF;
                        _data[1].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_OFF;
                        _data[2].IsGeoEnable = (int)IIAEnableType.IIA_ENABLE_TYPE_OFF;
                    }

                    // The device's current mode has the last word: if it disagrees, RefreshGeoData
                    // sets IsGeoEnable again, which re-enters this case only when the value
                    // actually changes.
                    RefreshGeoData();

                    break;

                case nameof(SaveInIndex):
                    // Changes made during initialisation or rollback do not reach the device.
                    if (!IsInitial)
                    {
                        SaveInChangedRefresh();
                    }
                    break;

                case nameof(IsGeoQPD):
                    if (IsGeoQPDAvaliable)
                    {
                        IIAPjCmdValueSet setVal = new();
                        // Checked sends index 1 and unchecked sends 0, the same mapping
                        // RefreshGeoData reads back.
                        setVal.valueIdx = IsGeoQPD ? 1 : 0;

                        _controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "QUAD PIXEL DRIVE", "QUAD PIXEL DRIVE", setVal);
                    }

                    break;


                default:
                    break;
            }
        }

        /// <summary>
        /// Undoのコールバック
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        /// <returns>1:処理成功、0:処理失敗</returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Entries recorded by another view model are refused with 0.
            if (message.OwnerUIParts != this) return 0;

            if (message is UndoGeSaveIn)
            {
                UndoGeSaveIn? param = message as UndoGeSaveIn;
                if (param != null)
                {
                    // DataType 0 restores OldValue; any other DataType applies NewValue. Either
                    // assignment runs the normal change path, recording a new undo entry and
                    // sending the slot to the device.
                    if (param.DataType == 0)
                    {
                        SaveInIndex = param.OldValue;
                    }
                    else
                    {
                        SaveInIndex = param.NewValue;
                    }
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }

            }


            // Any entry owned by this view model returns 1, including entries of other undo types,
            // which are left unchanged.
            return 1;
        }

    }
}
