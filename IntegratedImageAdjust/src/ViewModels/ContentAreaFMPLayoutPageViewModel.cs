/*
 * Drives a page that assigns devices to the layout entries of one content area object, held in
 * contents and looked up from MasterDataManager by ObjectId. LinkedDeviceList holds one row per
 * entry of contents.PjLayoutInfo.PjLayoutList and is rebuilt by the transfer methods, while
 * DeviceList holds the selectable outputs and projectors. Changing FreeUnits outside IsInit
 * resizes the entry list, rebuilds the rows, sends draw messages through WeakReferenceMessenger
 * and pushes the layout out through updateObjectMsg. Link commands write device ids into the
 * entries and broadcast link and unlink messages. Messenger handlers exist only between
 * OnActivated and OnDeactivated, which follow IsActive as Loaded and UnLoaded set it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using log4net;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaFMPLayoutPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Shared message object used by both Notify methods to send the layout data outward, once
        /// through UpdateLayoutWpf and once through LayoutSubProjectorByPjLayoutInfoWpf.
        /// </summary>
        private ContentAreaMsg updateObjectMsg = CommunicationMsgManager.Default.GetMessage<ContentAreaMsg>();
        /// <summary>
        /// Content area object for ObjectId; the FreeUnits handler, the link commands and the draw
        /// helpers read it directly, so it must be set by the constructor or UpdateShowData before
        /// any of them runs.
        /// </summary>
        private GarvoLio.Data.ContentsOutlineSimObject contents;

        /// <summary>
        /// Kept as the opposite of IsFreeLayoutType; Loaded and UpdateShowData always set the two
        /// together and mirror the value into CommonGlobal.IsAlignLayoutType.
        /// </summary>
        [ObservableProperty] private bool _isAlignLayoutType = true;

        /// <summary>
        /// Read by transferPjLayoutToDR to choose between the free and the aligned way of building
        /// rows, so it must hold the intended mode before that call.
        /// </summary>
        [ObservableProperty] bool _isFreeLayoutType;


        /// <summary>
        /// Number of layout entries in free mode, laid out as a single row. Values from 1 to 99
        /// trigger a resize in OnPropertyChanged; 0 and -1 are set only while IsInit is true, so
        /// they never reach the resize.
        /// </summary>
        [ObservableProperty] int _freeUnits = 1;

        /// <summary>
        /// Lets the base raise the notification first, then resizes the layout only for a FreeUnits
        /// change made outside initialisation and within the range checkLayoutUnits accepts.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Freeモードの設定範囲 伸ばしたい場合はCheckUnitsメソッドを変更
            if (!IsInit && e.PropertyName == nameof(FreeUnits) && checkLayoutUnits())
            {
                // On shrinking, trailing rows are unlinked before updatePjLayout removes their
                // entries, so their devices are released first. Example: PjLayoutNumH still holds
                // the old 4 and FreeUnits is now 2, so num is 2 and the rows at Count-1 and
                // Count-2 are unlinked.
                if (FreeUnits < contents.PjLayoutInfo.PjLayoutNumH)
                {
                    int num = contents.PjLayoutInfo.PjLayoutNumH - FreeUnits;
                    for (int i = 1; i <= num; i++)
                    {
                        // LinkedToDeviceDel clears only the entry's device slot and never removes
                        // a row, so LinkedDeviceList.Count stays fixed while i walks back from the
                        // end.
                        var deviceItem = this.LinkedDeviceList[this.LinkedDeviceList.Count - i];
                        LinkedToDeviceDel(deviceItem);
                    }
                }
                // Resizes the entry list to FreeUnits, rebuilds the rows and draws the difference;
                // only afterwards are the counts recorded as one row of FreeUnits entries with one
                // vertical and one S unit.
                this.updatePjLayout();
                contents.PjLayoutInfo.PjLayoutNumH = FreeUnits;
                contents.PjLayoutInfo.PjLayoutNumV = 1;
                contents.PjLayoutInfo.PjLayoutNumS = 1;
                //map変更時の更新--S
                contents.BindingStates = 1;
                new SimAutoGeoEdgeblendingController().ClearRecentlyGeoSetting(contents);
                //map変更時の更新--E
                // Unity側への更新
                NotifyUnityToContentsOutlineSim(ObjectId);
                NotifyUnityToLayoutSubProjectorAll(ObjectId, false);
                // Placement availability is recomputed from the resized entry list.
                IsEnabledPlacement = Utilities.Utilities.isContentAreaPlacementContiune(contents.PjLayoutInfo.PjLayoutList);

                // Camera results depend on the layout, so every camera layout loses its detect
                // flag and then its filter list; ToList iterates a copy of the collection.
                contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
                {
                    item.IsDetectGridDone = false;
                });

                contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
                {
                    item.PjObjectFilterList.Clear();
                });
            }
        }

        /// <summary>
        /// Both Notify methods return at once while this is true, suppressing every outward layout
        /// update.
        /// </summary>
        private bool isUnitySend = false;
        /// <summary>
        /// Read by LinkedToDevice to decide whether to notify; fmpAutoLinkSim sets it only around
        /// the assignment of one row's LinkedDeviceId.
        /// </summary>
        public bool isDealAll;
        /// <summary>
        /// Together with isDealAll, makes LinkedToDevice notify with isLayout true; fmpAutoLinkSim
        /// sets it only for the assignment that meets its count test.
        /// </summary>
        public bool isDeal;
        /// <summary>
        /// One row per layout entry, with Index 0 in both transfer methods; the transfer methods
        /// replace the whole collection rather than editing it.
        /// </summary>
        [ObservableProperty] ObservableCollection<ContentsDeviceLinkItem> _linkedDeviceList = new ObservableCollection<ContentsDeviceLinkItem>();
        /// <summary>
        /// Devices offered for linking; LoadDeviceList keeps a "---" item with an empty DeviceID at
        /// index 0.
        /// </summary>
        [ObservableProperty] ObservableCollection<DeviceInfoItem> _deviceList = new ObservableCollection<DeviceInfoItem>();
        [ObservableProperty] ObservableCollection<PjLayoutViewModel> _pjLayouts = new ObservableCollection<PjLayoutViewModel>();
        /// <summary>
        /// Result of isContentAreaPlacementContiune over the entry list, recomputed after each
        /// layout or link change.
        /// </summary>
        [ObservableProperty] private bool _isEnabledPlacement = true;
        #region 初期化
        /// <summary>
        /// Caches contents only when the master object for ObjectId is a ContentsOutlineSimObject;
        /// otherwise it stays null and UpdateShowData tries again.
        /// </summary>
        public ContentAreaFMPLayoutPageViewModel() : base()
        {
            if (contents == null)
            {
                if (MasterDataManager.Default.GetObject(this.ObjectId) is GarvoLio.Data.ContentsOutlineSimObject)
                {
                    contents = (GarvoLio.Data.ContentsOutlineSimObject)MasterDataManager.Default.GetObject(this.ObjectId);
                }
                else
                {
                    return;
                }
            }

           
        }

        /// <summary>
        /// Registers four handlers keyed by string tokens; OnDeactivated removes each with the same
        /// message type and token, and both pairs must match for a handler to be removed.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            WeakReferenceMessenger.Default.Register<PjLayoutViewModel, string>(this, MessageToken.ChangePJLayout, (o, m) =>
            {
                this.changePjLayout(m);
            });

            WeakReferenceMessenger.Default.Register<DeviceTreeUpdateMessage, string>(this, MessageToken.FMPAutoLinkSim, (o, m) =>
            {
                this.fmpAutoLinkSim(m);
            });

            // AutoPlacementLink sends this token and reads
            // CommonGlobal.Sim_DeviceList_Projector_Num right afterwards, which works because
            // WeakReferenceMessenger delivers the message synchronously.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FMPAutoLinkSimCheck, (o, m) =>
            {
                fmpAutoLinkSimCheck();
            });

            WeakReferenceMessenger.Default.Register<DeviceTreeUpdateMessage, string>(this, MessageToken.FMPProjectorAutoLinkSim, (o, m) =>
            {
                this.fmpProjectorAutoLinkSim(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<PjLayoutViewModel, string>(this, MessageToken.ChangePJLayout);
            WeakReferenceMessenger.Default.Unregister<DeviceTreeUpdateMessage, string>(this, MessageToken.FMPAutoLinkSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.FMPAutoLinkSimCheck);
            WeakReferenceMessenger.Default.Unregister<DeviceTreeUpdateMessage, string>(this, MessageToken.FMPProjectorAutoLinkSim);
        }

        /// <summary>
        /// Adds one to the global counter for each row without a LinkedDeviceId and never resets
        /// it, so the sender zeroes it first. Example: 3 of 5 rows empty adds 3.
        /// </summary>
        private void fmpAutoLinkSimCheck()
        {
            var unassignedItems = LinkedDeviceList.Where(x => string.IsNullOrEmpty(x.LinkedDeviceId)).ToList();
            foreach (var item in unassignedItems)
            {
                if (!string.IsNullOrEmpty(item.LinkedDeviceId))
                {
                    continue;
                }
                CommonGlobal.Sim_DeviceList_Projector_Num++;
            }
        }

        /// <summary>
        /// Links the outputs of one FMP device, in order, to rows that have no device yet. Example:
        /// OutputNum 4 and 6 empty rows give the first four rows FmpOutputs[0] to [3], and the loop
        /// breaks at the fifth. Each linked output is also added to DeviceList and, when its
        /// DeviceID is not there yet, to CommonGlobal.Sim_DeviceList.
        /// </summary>
        private void fmpAutoLinkSim(DeviceTreeUpdateMessage message)
        {
            try
            {
                // A missing device raises InvalidOperationException, which the catch below turns
                // into the continue or end dialog plus a log entry.
                if (message.Device == null)
                {
                    var ex = new InvalidOperationException(DebugInfo.FormatMessage("message.Device is null"));
                    throw ex;
                }
                // Direct cast: the id must name an FmpObject.
                FmpObject device = (FmpObject)MasterDataManager.Default.GetObject(message.Device.ObjId);
                // i is the 1-based output position, so FmpOutputs[i - 1] is the next output; j
                // counts assignments for the isDeal test.
                int i = 1;
                int j = 1;
                // ToList takes a snapshot, so assigning LinkedDeviceId during the loop does not
                // change the set being walked.
                var unassignedItems = LinkedDeviceList.Where(x => string.IsNullOrEmpty(x.LinkedDeviceId)).ToList();
                foreach (var item in unassignedItems)
                {
                    if (!string.IsNullOrEmpty(item.LinkedDeviceId))
                    {
                        continue;
                    }
                    if ((i - 1) >= device.OutputNum)
                    {
                        break;
                    }
                    DeviceInfoItem infoItem = new DeviceInfoItem();
                    infoItem.DeviceID = device.FmpOutputs[i - 1];
                    infoItem.DeviceName = device.ObjName + " - " + "Output" + i.ToString();
                    infoItem.IsShow = true;
                    DeviceList.Add(infoItem);
                    if (!CommonGlobal.Sim_DeviceList.Any(x => x.DeviceID.Equals(infoItem.DeviceID)))
                    {
                        CommonGlobal.Sim_DeviceList.Add(infoItem);
                    }
                    // Raised only around the assignment below, so if LinkedDeviceId changes cause
                    // LinkedToDevice to run, it skips its per-row notification unless isDeal is
                    // also set.
                    isDealAll = true;
                    // Integer division. Example: OutputNum 2 and one empty row give 1/2 = 0 on the
                    // first pass and 2/2 = 1 on the second, which equals the count, so only the
                    // second assignment sets isDeal.
                    if (j / device.OutputNum == unassignedItems.Count)
                    {
                        isDeal = true;
                    }
                    item.LinkedDeviceId = device.FmpOutputs[i - 1];
                    // Both flags drop immediately, so later manual changes notify normally.
                    isDealAll = false;
                    isDeal = false;
                    j++;
                    i++;
                }
            }
            catch (InvalidOperationException ex)
            {
                // The dialog runs on the UI thread through Dispatcher.Invoke; a false result shuts
                // the application down, while true or null keeps it running.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (result.HasValue)
                    {
                        bool? isFinishProcess = result;
                        if (isFinishProcess == false)
                        {
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                });
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// Gives the first row that has no LinkedSubDeviceId the device's ObjId and applies it
        /// through LinkedSubDeviceId, so each message fills at most one row.
        /// </summary>
        private void fmpProjectorAutoLinkSim(DeviceTreeUpdateMessage message)
        {
            try
            {
                if (message.Device == null)
                {
                    var ex = new InvalidOperationException(DebugInfo.FormatMessage("message.Device is null"));
                    throw ex;
                }
                BaseObject device = MasterDataManager.Default.GetObject(message.Device.ObjId);
                var unassignedItems = LinkedDeviceList.Where(x => string.IsNullOrEmpty(x.LinkedSubDeviceId)).ToList();
                foreach (var item in unassignedItems)
                {
                    if (!string.IsNullOrEmpty(item.LinkedSubDeviceId))
                    {
                        continue;
                    }
                    item.LinkedSubDeviceId = device.ObjId;
                    this.LinkedSubDeviceId(item);
                    break;
                }
            }
            catch (InvalidOperationException ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (result.HasValue)
                    {
                        bool? isFinishProcess = result;
                        if (isFinishProcess == false)
                        {
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                });
                LogUtils.Error(ex);
            }
        }

        private void changePjLayout(PjLayoutViewModel msg)
        {
            PjLayoutViewModel layout = PjLayouts.FirstOrDefault(o => o.PjLayoutID == msg.PjLayoutID);
            if (layout != null)
            {
                layout = msg;
            }
        }
        #endregion
        #region Unity連携
        /// <summary>
        /// Sends this content area's layout and camera layout information through updateObjectMsg
        /// with a callback that does nothing; obj refers to contents itself, so the values sent are
        /// its current ones.
        /// </summary>
        private void NotifyUnityToContentsOutlineSim(string objID)
        {
            if (isUnitySend)
            {
                return;
            }
            // ref_領域テーブルから最新値を取得する（※Unity側からの更新により、最新値になっている）
            ContentsOutlineSimObject obj = new ContentsOutlineSimObject();
            obj = contents;

            updateObjectMsg.UpdateLayoutWpf(objID, obj.PjLayoutInfo,
                    obj.CamLayoutInfo,
                    isDone => { });

        }

        /// <summary>
        /// Collects the distinct ParentId of the FmpOutput linked in slot 0 of each entry and sends
        /// them with the layout. Example: entries linked to A1 and A2 under P and B1 under Q send
        /// [P, Q]. The callback writes returned configuration back into the master objects.
        /// </summary>
        private void NotifyUnityToLayoutSubProjectorAll(string contentObjid, bool isLayout)
        {
            if (isUnitySend)
            {
                return;
            }

            List<FmpObject> updateFmpObjectList = new List<FmpObject>();
            List<string> projectorIdList = new List<string>();

            // ref_領域テーブルから最新値を取得する（※Unity側からの更新により、最新値になっている）
            int count = contents.PjLayoutInfo.PjLayoutList.Count();
            for (int i = 0; i < count; i++)
            {
                // Each entry must have a slot 0 naming an FmpOutput; a null lookup result is
                // skipped.
                FmpOutput FmpobjCache = (FmpOutput)MasterDataManager.Default.GetObject(contents.PjLayoutInfo.PjLayoutList[i].DevicseID[0]);
                if (FmpobjCache != null)
                {
                    if (!projectorIdList.Contains(FmpobjCache.ParentId))
                    {
                        projectorIdList.Add(FmpobjCache.ParentId);
                    }
                }
            }

            updateObjectMsg.LayoutSubProjectorByPjLayoutInfoWpf(contentObjid,
                    contents.PjLayoutInfo,
                    projectorIdList,
                    isLayout,
                    value =>
                    {
                        // Only an object[] of exactly two items is used: a string[] of ids and a
                        // ConfigInformation[] matched to it by index; any other shape is ignored.
                        if (value is object[])
                        {
                            object[] updateObj = (object[])value;

                            if (updateObj.Length == 2)
                            {

                                string[] projectorIDs = (string[])updateObj[0];
                                ConfigInformation[] projectorConfigInfos = (ConfigInformation[])updateObj[1];

                                for (int i = 0; i < projectorIDs.Length; i++)
                                {
                                    var tempObj = (GeneralObject)MasterDataManager.Default.GetObject(projectorIDs[i]);
                                    tempObj.ConfigInfo = projectorConfigInfos[i];
                                }
                            }
                        }
                    });
        }

        #endregion

        #region Command
        [RelayCommand]
        public void Loaded(object obj)
        {
            // On first load IsActive is switched on inside an IsInit window, so property changes
            // raised while the handlers are being registered do not trigger the FreeUnits resize.
            if (!IsActive)
            {
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }
            if (contents != null)
            {
                // Sends DeleteBaseContentSim with the ContentsId and reloads through the base
                // UpdateShowData, not this class's override, so the device list and rows are not
                // rebuilt here; then the stored layout type is forced to Free.
                WeakReferenceMessenger.Default.Send(contents.PjLayoutInfo.ContentsId, MessageToken.DeleteBaseContentSim);
                base.UpdateShowData(contents.ObjId);
                contents.PjLayoutInfo.LayoutType = PjLayoutTypes.Free;
                IsInit = false;
                IsFreeLayoutType = true;
                IsAlignLayoutType = false;
                CommonGlobal.IsAlignLayoutType = false;
                WeakReferenceMessenger.Default.Send("1", MessageToken.UpdateAutoAdjustEnable);
            }
            // Recorded on every load, even when contents is null.
            CommonGlobal.Sim_LastPageIndex = 2;
        }

        [RelayCommand]
        public void UnLoaded(object obj)
        {
            // Turning IsActive off leads to OnDeactivated, which drops the messenger handlers.
            IsActive = false;
        }

        [RelayCommand]
        public void InitPageData()
        {
            // IsInit stays true for the whole reset, so the FreeUnits changes below never reach
            // the resize in OnPropertyChanged.
            IsInit = true;
            // Unlinks every row from last to first, releasing each entry's device before the
            // entries are removed.
            for (int i = LinkedDeviceList.ToList().Count - 1; i > -1; i--)
            {
                ContentsDeviceLinkItem item = LinkedDeviceList[i];
                LinkedToDeviceDel(item);
            }
            // FreeUnits 0 makes updatePjLayout remove every entry. Example: 3 entries give
            // createPjLayout a result of -3, which is sent on DeletePjLayoutSim.
            FreeUnits = 0;
            this.updatePjLayout();

            // The entry list is already empty, so DeleteBaseContentsSim carries a count of 0.
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<int>(contents.PjLayoutInfo.PjLayoutList.Count), MessageToken.DeleteBaseContentsSim);
            WeakReferenceMessenger.Default.Send(this.ObjectId, MessageToken.DeletePjLayoutOneSim);

            // PjLayoutInfo is replaced with a fresh object and contents is fetched again from
            // master data before the counts are set to 1 and every blending value to 0.
            contents.PjLayoutInfo = new PjLayoutInformation();

            contents = null;
            contents = (GarvoLio.Data.ContentsOutlineSimObject)MasterDataManager.Default.GetObject(this.ObjectId);

            contents.PjLayoutInfo.PjLayoutNumH = 1;
            contents.PjLayoutInfo.PjLayoutNumV = 1;
            contents.PjLayoutInfo.PjLayoutNumS = 1;
            contents.PjLayoutInfo.BlendingX = 0;
            contents.PjLayoutInfo.BlendingY = 0;
            contents.PjLayoutInfo.BlendingX_pixel = 0;
            contents.PjLayoutInfo.BlendingY_pixel = 0;

            // With one vertical and one horizontal unit, total is 1, so exactly one entry named
            // "01" is created under this content area.
            int total = contents.PjLayoutInfo.PjLayoutNumV * contents.PjLayoutInfo.PjLayoutNumH;
            for (int i = 0; i < total; i++)
            {
                PjLayout newLayout = new PjLayout();
                newLayout.ObjId = Guid.NewGuid().ToString();
                newLayout.ObjName = (i + 1).ToString("00");
                newLayout.ParentId = this.ObjectId;
                contents.PjLayoutInfo.PjLayoutList.Add(newLayout);
            }
            // Set back to 1 while IsInit is still true, so no resize runs; UpdateShowData then
            // rebuilds the page from the new entry.
            FreeUnits = 1;

            IsInit = false;
            this.UpdateShowData(this.ObjectId);
        }

        [RelayCommand]
        public void InitColorData(object obj)
        {
        }

        [RelayCommand]
        public void AutoPlacementLink(object obj)
        {
            // Reads the content area again from master data by ObjectId rather than through the
            // contents field.
            var content = (GarvoLio.Data.ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId);
            int scsPjAreaSum = 0;
            for (int i = 0; i < content.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                // Counts empty device slots across every entry. Example: 9 empty slots give
                // Math.Ceiling(9 / 4.0) = 3 extra FMP objects added to the existing count before
                // the Media_Num limit is checked.
                scsPjAreaSum += content.PjLayoutInfo.PjLayoutList[i].DevicseID.Where(x => string.IsNullOrEmpty(x)).ToList().Count;
            }
            int _Sim_66wayNum = (int)Math.Ceiling((scsPjAreaSum / 4.0));

            if ((MasterDataManager.Default.GetObjectNum(ObjectTypes.Fmp) + _Sim_66wayNum) > GlobalSettingModeService.Instance.globalObjNumMode.Media_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }
            // Zeroed before the check message, because the handler only increments it; the result
            // is then added to the existing projector count and compared with Projector_Num.
            CommonGlobal.Sim_DeviceList_Projector_Num = 0;
            WeakReferenceMessenger.Default.Send("", MessageToken.FMPAutoLinkSimCheck);

            var projectorNum = MasterDataManager.Default.GetObjectNum(ObjectTypes.Projector);
            if ((CommonGlobal.Sim_DeviceList_Projector_Num + projectorNum) > GlobalSettingModeService.Instance.globalObjNumMode.Projector_Num)
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.S_MaximumNumErrorCode);
                return;
            }

            // Opens the auto placement page as a dialog only after both limits pass.
            Utilities.PopWindowHelper.ShowDialogWindow(new ContentAreaFMPLayoutAutoPage());
        }

        /// <summary>
        /// デバイスリストをロードする
        /// 1.所属先が同一もしくは所属先が医ければ（マスターデータから取得）→①
        /// 　[入力ソースタイプ=“FMP”]、[データID=“＊＊＊”]　⇒　[表示名＝“＊＊＊”]　/　[値＝“＊＊＊”]　→②
        ///　[入力ソースタイプ=“FMP 映像出力メッシュポイント”]、[データID=“＊＊＊”]　⇒　[表示名＝“＊＊＊ - ＊＊＊”]　/　[値＝“＊＊＊”]
        ///　[入力ソースタイプ=“Projector”]、[データID=“＊＊＊”]　⇒　[表示名＝“＊＊＊”]　/　[値＝“＊＊＊”]
        /// </summary>
        [RelayCommand]
        public void LoadDeviceList()
        {
            // Because && binds tighter than ||, this keeps objects of any type whose ParentId
            // equals ObjectId, plus FMP objects with an empty ParentId.
            List<BaseObject> objList = MasterDataManager.Default.AllObjectList(true).FindAll(
                                    o => o.ParentId == ObjectId
                                    || (string.IsNullOrEmpty(o.ParentId))
                                    && o.ObjType == ObjectTypes.Fmp
                            );

            // First pass: every named item except "---" whose DeviceID is not an output of some
            // FmpObject in objList is collected for removal, including ids of other kinds; removal
            // happens afterwards so the indexed loop is not disturbed.
            List<DeviceInfoItem> deviceInfoItemsToRemove = new List<DeviceInfoItem>();

            for (int i = 0; i < DeviceList.Count(); i++)
            {
                bool exists = false;
                if (!string.IsNullOrEmpty(DeviceList[i].DeviceName) && !DeviceList[i].DeviceName.Equals("---"))
                {
                    foreach (BaseObject item in objList)
                    {
                        if (item is FmpObject fmpObject)
                        {
                            exists = fmpObject.FmpOutputs.Exists(x => x.Equals(DeviceList[i].DeviceID));
                            if (exists)
                            {
                                break;
                            }
                        }
                    }
                    if (!exists)
                    {
                        deviceInfoItemsToRemove.Add(DeviceList[i]);
                    }
                }
            }

            // 実際の削除
            for (int i = 0; i < deviceInfoItemsToRemove.Count(); i++)
            {
                DeviceList.Remove(deviceInfoItemsToRemove[i]);
            }

            // Second pass: a projector is added under its own id and name, while an FMP object
            // adds each of its outputs that exists, is marked IsShow and has a non-negative
            // GetFmpOutputIndex.
            foreach (BaseObject device in objList)
            {
                DeviceInfoItem existingItem = DeviceList.ToList().Find(o => o.DeviceID == device.ObjId);
                if (existingItem == null)
                {

                    if (device.ObjType == ObjectTypes.Projector)
                    {
                        DeviceInfoItem item = new DeviceInfoItem
                        {
                            DeviceID = device.ObjId,
                            DeviceName = device.ObjName,
                            IsShow = true,
                        };
                        this.DeviceList.Add(item);
                    }
                    else if (device.ObjType == ObjectTypes.Fmp)
                    {
                        FmpObject fmpDeviceInfo = (FmpObject)device;
                        foreach (var outputId in fmpDeviceInfo.FmpOutputs)
                        {
                            FmpOutput outputInfo = (FmpOutput)MasterDataManager.Default.GetObject(outputId);
                            if (outputInfo != null && outputInfo.FmpInfo.IsShow && this.GetFmpOutputIndex(outputInfo.ObjId) >= 0)
                            {
                                bool isFMPRelationSim = false;
                                var ContentSimList = MasterDataManager.Default.ContentAreaSimList(true);
                                var ContentSim = ContentSimList.FirstOrDefault(x => x.ObjId.Equals(this.ObjectId));
                                if (ContentSim != null)
                                {
                                    isFMPRelationSim = ContentSim.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(outputId)));
                                    // An output already used by another content area is skipped
                                    // unless this area uses it as well. Example: an output used
                                    // only by area B is skipped; an output used by both B and this
                                    // area is kept.
                                    if (ContentSimList.Any(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.DevicseID.Any(z => z.Equals(outputId)))) && !isFMPRelationSim)
                                    {
                                        continue;
                                    }
                                }

                                // DeviceListに該当FMP出力先が含まれていない場合、新規にListItemに追加
                                if (!DeviceList.ToList().Exists(o => o.DeviceID == outputId))
                                {

                                    // Output items are named "FMP name - output name" and carry
                                    // the output's resolution, which the link commands later use
                                    // for width and height.
                                    DeviceInfoItem item = new DeviceInfoItem
                                    {
                                        DeviceID = outputId,
                                        DeviceName = fmpDeviceInfo.ObjName + " - " + outputInfo.ObjName,
                                        IsShow = true,
                                        ResolutionInfo = outputInfo.FmpInfo.ResolutionInfo
                                    };
                                    this.DeviceList.Add(item);
                                }
                            }
                        }
                    }
                }
            }

            // Third pass: a device already linked in a row is hidden so it cannot be chosen twice;
            // items with an empty id are always shown.
            for (int i = 0; i < this.DeviceList.Count; i++)
            {
                DeviceInfoItem item = DeviceList[i];
                if (string.IsNullOrEmpty(item.DeviceID))
                {
                    item.IsShow = true;
                    continue;
                }
                if (this.LinkedDeviceList.ToList().Exists(o => o.LinkedDeviceId == item.DeviceID))
                {
                    item.IsShow = false;
                }
                else
                {
                    item.IsShow = true;
                }
            }

            // Makes sure an empty-id "---" item sits at index 0. Example: [Out1, Out2] becomes
            // ["---", Out1, Out2]; a list already starting with an empty id is left as it is.
            if (this.DeviceList.Count > 0)
            {
                if (!string.IsNullOrEmpty(this.DeviceList[0].DeviceID))
                {
                    DeviceInfoItem item = new DeviceInfoItem();
                    item.DeviceID = string.Empty;
                    item.DeviceName = "---";
                    item.IsShow = true;
                    this.DeviceList.Insert(0, item);
                }
            }
            else if (this.DeviceList.Count == 0)
            {
                DeviceInfoItem item = new DeviceInfoItem();
                item.DeviceID = string.Empty;
                item.DeviceName = "---";
                item.IsShow = true;
                this.DeviceList.Add(item);
            }
        }

        [RelayCommand]
        public void LinkedToDevice(object obj)
        {
            // Applies one row's device choice to its layout entry. Clearing the device also clears
            // the sub device; picking an output with no sub device takes the output's
            // FmpOutputProjectorId.
            ContentsDeviceLinkItem msg = (ContentsDeviceLinkItem)obj;

            // マスターデータでプロジェクターの配置先を更新する
            if (string.IsNullOrEmpty(msg.LinkedDeviceId))
            {
                msg.LinkedSubDeviceId = "";
            }
            else
            {
                // A non-empty LinkedDeviceId must name an FmpOutput here.
                FmpOutput fmpObject = (FmpOutput)MasterDataManager.Default.GetObject(msg.LinkedDeviceId);
                if (string.IsNullOrEmpty(msg.LinkedSubDeviceId) && !string.IsNullOrEmpty(fmpObject.FmpOutputProjectorId))
                {
                    msg.LinkedSubDeviceId = fmpObject.FmpOutputProjectorId;
                }
            }

            // The row's PjLayoutID names the entry; if none is found the method returns, with only
            // the row's sub device id possibly changed.
            PjLayout pjLayout = getPjLayout(msg.PjLayoutID);
            if (pjLayout == null)
            {
                return;
            }
            // The previous id is kept so an unlink message can be sent for it below.
            string oldDeviceID = pjLayout.DevicseID[msg.Index];
            pjLayout.DevicseID[msg.Index] = msg.LinkedDeviceId;
            // A sub list that has items is overwritten at the same index; an empty one gets the
            // value appended only when it is non-empty.
            if (pjLayout.DevicseSubID.Count() > 0)
            {
                pjLayout.DevicseSubID[msg.Index] = msg.LinkedSubDeviceId;
            }
            else if(!string.IsNullOrEmpty(msg.LinkedSubDeviceId))
            {
                pjLayout.DevicseSubID.Add(msg.LinkedSubDeviceId);
            }

            // The description lists the display names of the non-empty device ids, each followed
            // by CRLF, and is trimmed before use.
            string PjlayoutDescription = string.Empty;
            DeviceInfoItem itemLinked = new DeviceInfoItem();
            foreach (var deviceId in pjLayout.DevicseID)
            {
                if (!string.IsNullOrEmpty(deviceId))
                {
                    PjlayoutDescription += getLinkedDeviceShowName(deviceId) + "\r\n";
                }
            }
            // Size comes from the DeviceList item for slot 0, with 1920 or 1080 used where the
            // resolution is 0; if Left and Top are still 0, a 3840 by 2160 output puts the centre
            // at (1920, 1080).
            if (pjLayout.DevicseID.Count > 0)
            {
                itemLinked = this.DeviceList.FirstOrDefault(x => x.DeviceID == pjLayout.DevicseID[0]);
            }

            List<PjLayoutViewModel> list = new List<PjLayoutViewModel>();
            PjLayoutViewModel vm = new PjLayoutViewModel();
            vm.PjLayoutID = msg.PjLayoutID;
            vm.PjlayoutDescription = PjlayoutDescription.Trim();
            if (!string.IsNullOrEmpty(itemLinked?.DeviceID))
            {
                vm.Width = itemLinked.ResolutionInfo.Width != 0 ? itemLinked.ResolutionInfo.Width : 1920;
                vm.Height = itemLinked.ResolutionInfo.Height != 0 ? itemLinked.ResolutionInfo.Height : 1080;
                vm.CenterPoint = new Point((vm.Left + vm.Width) / 2, (vm.Top + vm.Height) / 2);
            }
            list.Add(vm);
            // A single-item list carrying only id, description and size is sent on
            // UpdatePjLayoutSim.
            WeakReferenceMessenger.Default.Send(list, MessageToken.UpdatePjLayoutSim);

            // One message object is reused and sent on the default channel: first LinkTo false for
            // the old output, then LinkTo true for the new one.
            if (!string.IsNullOrEmpty(oldDeviceID) || !string.IsNullOrEmpty(msg.LinkedDeviceId))
            {
                Messager.FmpOutLinkToContenArea linkMessage = new();
                linkMessage.ContentAreaId = ObjectId;
                if (!string.IsNullOrEmpty(oldDeviceID))
                {
                    linkMessage.LinkTo = false;
                    linkMessage.FmpOutputId = oldDeviceID;
                    WeakReferenceMessenger.Default.Send(linkMessage);
                }

                if (!string.IsNullOrEmpty(msg.LinkedDeviceId))
                {
                    linkMessage.LinkTo = true;
                    linkMessage.FmpOutputId = msg.LinkedDeviceId;
                    WeakReferenceMessenger.Default.Send(linkMessage);
                }
            }
            //map変更時の更新--S
            contents.BindingStates = 1;
            new SimAutoGeoEdgeblendingController().ClearRecentlyGeoSetting(contents);
            //map変更時の更新--E
            //map変更時の更新--S
            if (!isDealAll)
            {
                NotifyUnityToLayoutSubProjectorAll(pjLayout.ParentId, false);
            }
            else if(isDeal)
            {
                NotifyUnityToLayoutSubProjectorAll(pjLayout.ParentId, true);
            }
          
            //map変更時の更新--E
            IsEnabledPlacement = Utilities.Utilities.isContentAreaPlacementContiune(contents.PjLayoutInfo.PjLayoutList);

            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
            {
                item.IsDetectGridDone = false;
            });

            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
            {
                item.PjObjectFilterList.Clear();
            });
        }

        public void LinkedSubDeviceId(object obj)
        {
            // Sets the sub device of one row's entry and keeps the output and the projector object
            // consistent; fmpProjectorAutoLinkSim calls it directly.
            ContentsDeviceLinkItem msg = (ContentsDeviceLinkItem)obj;

            PjLayout pjLayout = getPjLayout(msg.PjLayoutID);
            if (pjLayout == null)
            {
                return;
            }
            string oldDeviceID = "";
            // A sub list that has items is overwritten at the row's index and the old value
            // remembered; otherwise the list is created if needed and the value appended, leaving
            // the old value empty.
            if (pjLayout.DevicseSubID != null && pjLayout.DevicseSubID.Count() > 0)
            {
                oldDeviceID = pjLayout.DevicseSubID[msg.Index];
                pjLayout.DevicseSubID[msg.Index] = msg.LinkedSubDeviceId;
            }
            else
            {
                if (pjLayout.DevicseSubID == null)
                {
                    pjLayout.DevicseSubID = new List<string>();
                }
                pjLayout.DevicseSubID.Add(msg.LinkedSubDeviceId);
            }
            var FmpOutputObj = (FmpOutput)MasterDataManager.Default.GetObject(msg.LinkedDeviceId);
            // The output's projector id is updated only when msg.LinkedDeviceId names an existing FmpOutput.
            if (FmpOutputObj != null)
            {
                FmpOutputObj.FmpOutputProjectorId = pjLayout.DevicseSubID[msg.Index];
            }

            // Link messages go out only if an old or a new sub device exists, on the
            // FMPProjectorOutLinkToContenAreaSim token rather than the default channel.
            if (!string.IsNullOrEmpty(oldDeviceID) || !string.IsNullOrEmpty(msg.LinkedSubDeviceId))
            {
                Messager.FmpOutLinkToContenArea linkMessage = new();
                linkMessage.ContentAreaId = ObjectId;
                if (!string.IsNullOrEmpty(oldDeviceID))
                {
                    // An old projector loses its ParentId before the LinkTo false message is sent.
                    var deviceObj = MasterDataManager.Default.GetObject(oldDeviceID);
                    if (deviceObj is ProjectorObject)
                    {
                        deviceObj.ParentId = "";
                    }
                    linkMessage.LinkTo = false;
                    linkMessage.FmpOutputId = msg.LinkedDeviceId;
                    linkMessage.FmpPorjectorOutputId = msg.LinkedSubDeviceId;
                    WeakReferenceMessenger.Default.Send<FmpOutLinkToContenArea, string>(linkMessage, MessageToken.FMPProjectorOutLinkToContenAreaSim);
                }

                if (!string.IsNullOrEmpty(msg.LinkedDeviceId))
                {
                    // The projector's ParentId is set only when msg.LinkedSubDeviceId names a ProjectorObject.
                    var PjobjCache = (ProjectorObject)MasterDataManager.Default.GetObject(msg.LinkedSubDeviceId);
                    if (PjobjCache != null)
                    {
                        PjobjCache.ParentId = msg.LinkedDeviceId;
                    }
                    linkMessage.LinkTo = true;
                    linkMessage.FmpOutputId = msg.LinkedDeviceId;
                    linkMessage.FmpPorjectorOutputId = msg.LinkedSubDeviceId;
                    WeakReferenceMessenger.Default.Send<FmpOutLinkToContenArea, string>(linkMessage, MessageToken.FMPProjectorOutLinkToContenAreaSim);
                }
            }
            //map変更時の更新--S
            contents.BindingStates = 1;
            NotifyUnityToLayoutSubProjectorAll(pjLayout.ParentId, true);
            //map変更時の更新--E
        }
        #endregion

        /// <summary>
        /// Accepts 1 to 99 inclusive; 0, negatives and 100 are rejected, which also keeps the
        /// transient values of UpdateShowData and InitPageData out of the resize.
        /// </summary>
        private bool checkLayoutUnits()
        {
            bool isValid = false;
            if (this.FreeUnits < 1 || this.FreeUnits > 99)
            {
                isValid = false;
            }
            else
            {
                isValid = true;
            }
            return isValid;
        }

        public override void UpdateShowData(string objectId)
        {
            // The whole reload runs with IsInit true, so FreeUnits assignments here only update
            // bindings and never resize the entry list.
            IsInit = true;
            base.UpdateShowData(objectId);
            // The device list is loaded before the rows, so the rows are rebuilt against the
            // current choices.
            LoadDeviceList();

            if (contents == null)
            {
                if (MasterDataManager.Default.GetObject(ObjectId) is GarvoLio.Data.ContentsOutlineSimObject)
                {
                    contents = (GarvoLio.Data.ContentsOutlineSimObject)MasterDataManager.Default.GetObject(ObjectId);
                    // On the first fetch of contents, DeleteAllPjLayoutSim is sent with the
                    // ContentsId to clear any previous drawing.
                    WeakReferenceMessenger.Default.Send(contents.PjLayoutInfo.ContentsId, MessageToken.DeleteAllPjLayoutSim);
                }
                else
                {
                    return;
                }
            }

            // Layout drawing and rows are built only for 3D objects; other objects only get the
            // placement check below.
            if (contents != null && contents.Is3DObject)
            {
                PjLayoutInformation pjLayoutInfo = contents.PjLayoutInfo;
                if (pjLayoutInfo.LayoutType == PjLayoutTypes.Aligned)
                {
                    //配置レイアウト設定
                    this.IsAlignLayoutType = true;
                    this.IsFreeLayoutType = false;
                    CommonGlobal.IsAlignLayoutType = true;
                    // IsFreeLayoutType is false at this point, so the aligned draw and transfer
                    // run first, and the stored type is switched to Free afterwards.
                    sendDrawDeviceCommand();
                    transferPjLayoutToDR(pjLayoutInfo.PjLayoutList);
                    pjLayoutInfo.LayoutType = PjLayoutTypes.Free;
                    this.IsFreeLayoutType = true;
                    this.IsAlignLayoutType = false;
                    CommonGlobal.IsAlignLayoutType = false;
                }
                else
                {
                    // The generated setter raises no notification for an unchanged value, so 1 is
                    // first moved to -1 to make the count below raise a change even when it is
                    // also 1.
                    if (FreeUnits == 1)
                    {
                        FreeUnits = -1;
                    }
                    FreeUnits = pjLayoutInfo.PjLayoutList.Count;
                    this.IsFreeLayoutType = true;
                    this.IsAlignLayoutType = false;
                    CommonGlobal.IsAlignLayoutType = false;
                    sendDrawDeviceForFreeCommand(pjLayoutInfo.PjLayoutList);
                    transferPjLayoutToDR(pjLayoutInfo.PjLayoutList);
                }
            }
            IsInit = false;
            IsInit = true;
            // A null contents is logged and disables placement instead of propagating the
            // exception.
            try
            {
                if (contents == null)
                {
                    var ex = new InvalidOperationException("ContentAreaFMPLayoutPageViewModel.cs UpdateShowData contents is null");
                    throw ex;
                }
                this.IsEnabledPlacement = Utilities.Utilities.isContentAreaPlacementContiune(contents.PjLayoutInfo.PjLayoutList);
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                this.IsEnabledPlacement = false;
            }
            IsInit = false;
        }

        /// <summary>
        /// プロジェクターレイアウト情報をデバイスデータとして、リンク設定デバイスリストに転送
        /// </summary>
        /// <param name="pjLayoutList"></param>
        private void transferPjLayoutToDR(List<PjLayout> pjLayoutList)
        {
            // Chooses by IsFreeLayoutType, which callers set before this call.
            if (IsFreeLayoutType)
            {
                this.transferPjLayoutToDRAtFree(pjLayoutList);
            }
            else
            {
                this.transferPjLayoutToDRAtAligned(pjLayoutList);
            }
        }

        private void transferPjLayoutToDRAtAligned(List<PjLayout> pjLayoutList)
        {
            ObservableCollection<ContentsDeviceLinkItem> linkedDeviceList = new ObservableCollection<ContentsDeviceLinkItem>();

            //プロジェクターエリアの順片付け
            pjLayoutList.Sort((x, y) => x.ObjName.CompareTo(y.ObjName));

            //プロジェクターエリア分割化
            foreach (PjLayout pjLayout in pjLayoutList)
            {
                // Every entry is trimmed or padded to exactly one device slot: extra slots are
                // removed from the end, and an empty slot is added when there is none.
                if (pjLayout.DevicseID.Count > 1)
                {
                    for (int i = pjLayout.DevicseID.Count; i > 1; i--)
                    {
                        pjLayout.DevicseID.RemoveAt(i - 1);
                    }
                }
                else
                {
                    if (pjLayout.DevicseID.Count < 1)
                    {
                        for (int i = pjLayout.DevicseID.Count; i < 1; i++)
                        {
                            pjLayout.DevicseID.Add(string.Empty);
                        }
                    }
                }

                for (int i = 0; i < 1; i++)
                {
                    ContentsDeviceLinkItem item = new ContentsDeviceLinkItem();
                    item.PjLayoutID = pjLayout.ObjId;
                    // An entry with an empty name is labelled "01".
                    item.ProjectionArea = string.IsNullOrEmpty(pjLayout.ObjName) ? "01" : pjLayout.ObjName;
                    item.Index = i;
                    item.LinkedDeviceId = pjLayout.DevicseID[i];
                    if (pjLayout.DevicseSubID != null && pjLayout.DevicseSubID.Count() > 0)
                    {
                        item.LinkedSubDeviceId = pjLayout.DevicseSubID[0];
                    }
                    linkedDeviceList.Add(item);
                }
            }
            // Replacing the collection raises a LinkedDeviceList change so the bound rows are
            // rebuilt.
            this.LinkedDeviceList = linkedDeviceList;
        }

        /// <summary>
        /// Copies each entry's stored geometry and description into a draw model and sends the
        /// whole list at once on RefershPjLayoutFreeSim.
        /// </summary>
        private void sendDrawDeviceForFreeCommand(List<PjLayout> pjLayouts)
        {
            List<PjLayoutViewModel> drawDataList = new List<PjLayoutViewModel>();
            foreach (PjLayout pjLayout in pjLayouts)
            {
                PjLayoutViewModel drawData = new PjLayoutViewModel();
                drawData.PjLayoutID = pjLayout.ObjId;
                drawData.PjLayoutName = pjLayout.ObjName;
                drawData.PjlayoutDescription = pjLayout.PjlayoutDescription;
                drawData.Left = pjLayout.StartX;
                drawData.Top = pjLayout.StartY;
                drawData.Width = pjLayout.LayoutWidth;
                drawData.Height = pjLayout.LayoutHeight;
                drawData.RotateAngle = pjLayout.Rotation;
                drawData.IsAlignLayoutType = false;
                drawData.Right = pjLayout.EndX;
                drawData.Bottom = pjLayout.EndY;
                drawData.CenterPoint = pjLayout.Center;
                drawDataList.Add(drawData);
            }

            WeakReferenceMessenger.Default.Send(drawDataList, MessageToken.RefershPjLayoutFreeSim);
        }

        private void updatePjLayout()
        {
            // Order matters: the list is resized first, the rows are built from the new list, and
            // the signed difference selects add, delete or aligned drawing.
            int pjLayoutNum = this.createPjLayout();
            this.transferPjLayoutToDRAtFree(contents.PjLayoutInfo.PjLayoutList);
            this.sendDrawDeviceCommand(pjLayoutNum);
        }

        /// <summary>
        /// Returns FreeUnits minus the current count, taken before any change. Example: count 2 and
        /// FreeUnits 5 add "03", "04" and "05" and return 3; count 4 and FreeUnits 1 remove the
        /// last three and return -3.
        /// </summary>
        private int createPjLayout()
        {
            int pjLayoutNum = 0;
            int layoutUnitsFreeHCount = 0;

            layoutUnitsFreeHCount = FreeUnits;

            pjLayoutNum = layoutUnitsFreeHCount - contents.PjLayoutInfo.PjLayoutList.Count;
            if (contents.PjLayoutInfo.PjLayoutList.Count < layoutUnitsFreeHCount)
            {
                for (int i = contents.PjLayoutInfo.PjLayoutList.Count; i < layoutUnitsFreeHCount; i++)
                {
                    PjLayout newPjLayout = new PjLayout();

                    // New entries get a fresh id, a two-digit name continuing the numbering, the
                    // 3D flag and one empty device slot and one empty sub slot each.
                    newPjLayout.ObjId = Guid.NewGuid().ToString();
                    newPjLayout.ParentId = contents.ObjId;
                    newPjLayout.ObjName = (i + 1).ToString("00");
                    newPjLayout.Is3DObject = true;
                    for (int j = 0; j < 1; j++)
                    {
                        newPjLayout.DevicseID.Add(string.Empty);
                        newPjLayout.DevicseSubID.Add(string.Empty);
                    }

                    contents.PjLayoutInfo.PjLayoutList.Add(newPjLayout);
                }
            }
            else if (contents.PjLayoutInfo.PjLayoutList.Count > layoutUnitsFreeHCount)
            {
                for (int i = contents.PjLayoutInfo.PjLayoutList.Count; i > layoutUnitsFreeHCount; i--)
                {
                    // Removes from the end of the list, which after the transfer's sort holds the
                    // highest names.
                    contents.PjLayoutInfo.PjLayoutList.RemoveAt(i - 1);
                }
            }
            return pjLayoutNum;
        }

        /// <summary>
        /// Scans backwards for the last entry with positive width and height. If none qualifies,
        /// the loop leaves the first entry in pjLayout and returns it; only an empty list produces
        /// a fresh 1920 by 1080 entry.
        /// </summary>
        private PjLayout getPjLayout(List<PjLayout> PjLayoutList)
        {
            PjLayout pjLayout = null;
            for (int i = PjLayoutList.Count - 1; i >= 0; i--)
            {
                pjLayout = PjLayoutList[i];
                if (pjLayout.LayoutWidth > 0 && pjLayout.LayoutHeight > 0)
                {
                    return pjLayout;
                }
            }

            if (pjLayout == null)
            {
                pjLayout = new PjLayout();
                pjLayout.LayoutWidth = 1920;
                pjLayout.LayoutHeight = 1080;
            }


            return pjLayout;
        }

        /// <summary>
        /// Compares with the entry ObjId; callers pass a row's PjLayoutID, and null is returned
        /// when contents is null or nothing matches.
        /// </summary>
        private PjLayout getPjLayout(string deviceID)
        {
            PjLayout pjLayout = null;
            if (contents != null)
            {
                pjLayout = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == deviceID);
            }
            return pjLayout;
        }

        /// <summary>
        /// A projector shows its own name, an FmpOutput shows "parent name - output name", and any
        /// other type or missing id gives an empty string.
        /// </summary>
        private string getLinkedDeviceShowName(string deviceID)
        {
            string name = string.Empty;
            BaseObject device = MasterDataManager.Default.GetObject(deviceID);
            if (device != null)
            {
                switch (device.ObjType)
                {
                    case ObjectTypes.Projector:
                        name = device.ObjName;
                        break;
                    case ObjectTypes.FmpOutput:
                        name = MasterDataManager.Default.GetObject(device.ParentId).ObjName + " - " + device.ObjName;
                        break;
                }
            }
            return name;
        }

        private void transferPjLayoutToDRAtFree(List<PjLayout> pjLayoutList)
        {
            // Same name sort as the aligned path but without trimming slots; an entry without
            // device slots still gets a row with no ids.
            ObservableCollection<ContentsDeviceLinkItem> linkedDeviceList = new ObservableCollection<ContentsDeviceLinkItem>();

            //プロジェクターエリアの順番を整理
            pjLayoutList.Sort((x, y) => x.ObjName.CompareTo(y.ObjName));

            //プロジェクターエリアの分割
            foreach (PjLayout pjLayout in pjLayoutList)
            {
                ContentsDeviceLinkItem item = new ContentsDeviceLinkItem();
                item.PjLayoutID = pjLayout.ObjId;
                item.ProjectionArea = string.IsNullOrEmpty(pjLayout.ObjName) ? "01" : pjLayout.ObjName;
                item.Index = 0;
                if (pjLayout.DevicseID.Count > 0)
                {
                    item.LinkedDeviceId = pjLayout.DevicseID[0];
                    if (pjLayout.DevicseSubID != null && pjLayout.DevicseSubID.Count() > 0)
                    {
                        item.LinkedSubDeviceId = pjLayout.DevicseSubID[0];
                    }
                }
                linkedDeviceList.Add(item);
            }
            this.LinkedDeviceList = linkedDeviceList;
        }

        /// <summary>
        /// Dispatches on the sign of the count: 0 sends the aligned drawing on RefershPjLayoutSim,
        /// positive sends the newly added entries on AddPjLayoutSim, and negative sends the count
        /// itself on DeletePjLayoutSim.
        /// </summary>
        private void sendDrawDeviceCommand(int pjLayoutNum = 0)
        {
            List<PjLayoutViewModel> drawData = new List<PjLayoutViewModel>();
            if (pjLayoutNum == 0)
            {
                drawData = this.getAlignedDrawInfo();
                WeakReferenceMessenger.Default.Send(drawData, MessageToken.RefershPjLayoutSim);
            }
            else if (pjLayoutNum > 0)
            {
                drawData = this.getFreeDrawInfo(pjLayoutNum);
                WeakReferenceMessenger.Default.Send(drawData, MessageToken.AddPjLayoutSim);
            }
            else if (pjLayoutNum < 0)
            {
                WeakReferenceMessenger.Default.Send(new TransferValueMessage<int>(pjLayoutNum), MessageToken.DeletePjLayoutSim);
            }
        }

        private List<PjLayoutViewModel> getAlignedDrawInfo()
        {
            List<PjLayoutViewModel> pjLayouts = new List<PjLayoutViewModel>();
            double blendingX = 1;
            double blendingY = 1;
            // Both loops run once with v and h at 0, so one draw model is built for the entry
            // named "01".
            for (int v = 0; v < 1; v++)
            {
                for (int h = 0; h < 1; h++)
                {
                    string strPjArea = (v + h + 1).ToString("00");
                    PjLayoutViewModel layoutDrawDate = new PjLayoutViewModel();
                    PjLayout pjLayout = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjName == strPjArea);
                    if (pjLayout != null)
                    {
                        layoutDrawDate.PjLayoutID = pjLayout.ObjId;
                        layoutDrawDate.PjLayoutName = pjLayout.ObjName;
                        // With h and v at 0, Left and Top are 0 whatever the width, giving Right
                        // 1920, Bottom 1080 and a centre of (960, 540).
                        layoutDrawDate.Left = layoutDrawDate.Width * h * blendingX;
                        layoutDrawDate.Top = layoutDrawDate.Height * v * blendingY;
                        layoutDrawDate.Right = layoutDrawDate.Left + 1920;
                        layoutDrawDate.Bottom = layoutDrawDate.Top + 1080;
                        layoutDrawDate.CenterPoint = new Point((layoutDrawDate.Left + layoutDrawDate.Right) / 2, (layoutDrawDate.Top + layoutDrawDate.Bottom) / 2);
                    }
                    // Display names of all rows in area "01" are joined with CRLF into the
                    // description; without an entry named "01" the model is still added, with no
                    // id.
                    List<ContentsDeviceLinkItem> linkedDevicesItems = LinkedDeviceList.ToList().FindAll(o => o.ProjectionArea == strPjArea);
                    if (linkedDevicesItems.Count > 0)
                    {
                        foreach (var linkedDeviceItem in linkedDevicesItems)
                        {
                            if (string.IsNullOrEmpty(layoutDrawDate.PjlayoutDescription))
                            {
                                layoutDrawDate.PjlayoutDescription = getLinkedDeviceShowName(linkedDeviceItem.LinkedDeviceId);
                            }
                            else
                            {
                                layoutDrawDate.PjlayoutDescription += "\r\n" + getLinkedDeviceShowName(linkedDeviceItem.LinkedDeviceId);
                            }
                        }
                    }
                    pjLayouts.Add(layoutDrawDate);
                }
            }
            return pjLayouts;
        }

        private List<PjLayoutViewModel> getFreeDrawInfo(int num)
        {
            List<PjLayoutViewModel> pjLayouts = new List<PjLayoutViewModel>();
            // Walks the last |num| entries in list order, since index - i moves from Count - num
            // up to Count - 1.
            for (int i = Math.Abs(num); i > 0; i--)
            {
                int index = contents.PjLayoutInfo.PjLayoutList.Count;
                PjLayout currentPjLayouts = contents.PjLayoutInfo.PjLayoutList[index - i];
                PjLayoutViewModel drawInfo = new PjLayoutViewModel();
                drawInfo.PjLayoutID = currentPjLayouts.ObjId;
                drawInfo.PjLayoutName = currentPjLayouts.ObjName;

                if (!string.IsNullOrEmpty(currentPjLayouts.DevicseID[0]))
                {
                    drawInfo.PjlayoutDescription = getLinkedDeviceShowName(currentPjLayouts.DevicseID[0]);
                }

                // Each new entry takes the size of the reference entry and sits one width to its
                // right. Example: a reference at StartX 0 and width 1920 gives Left 1920 and Right
                // EndX + 1920.
                PjLayout pjLayout = getPjLayout(contents.PjLayoutInfo.PjLayoutList);
                drawInfo.Width = pjLayout.LayoutWidth;
                drawInfo.Height = pjLayout.LayoutHeight;
                drawInfo.Left = pjLayout.StartX + pjLayout.LayoutWidth;
                drawInfo.Top = pjLayout.StartY;
                drawInfo.RotateAngle = pjLayout.Rotation;
                drawInfo.Right = pjLayout.EndX + pjLayout.LayoutWidth;
                drawInfo.Bottom = pjLayout.EndY;
                drawInfo.CenterPoint = new Point(pjLayout.Center.X + pjLayout.LayoutWidth, pjLayout.Center.Y);

                // Names are two-digit positions starting at "01", so parsing the reference's name
                // gives the index of the entry right after it, and the computed geometry is stored
                // there; when new entries start without a size, the next pass picks this entry as
                // its reference, tiling new entries to the right.
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].LayoutWidth = drawInfo.Width;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].LayoutHeight = drawInfo.Height;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].StartX = drawInfo.Left;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].StartY = drawInfo.Top;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].Rotation = drawInfo.RotateAngle;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].EndX = drawInfo.Right;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].EndY = drawInfo.Bottom;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].Center = drawInfo.CenterPoint;

                pjLayouts.Add(drawInfo);
            }
            return pjLayouts;
        }

        /// <summary>
        /// For each camera with an id, clears detection results in the content area found for that
        /// camera id, which may be another object than contents.
        /// </summary>
        private void ClearAllCameraDetectResult()
        {
            for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count(); i++)
            {
                string cameraId = contents.CamLayoutInfo.CamLayoutList[i].CameraID;
                if (!string.IsNullOrEmpty(cameraId))
                {
                    this.ClearDetectGridResult(cameraId);
                }
            }
        }

        private void ClearDetectGridResult(string cameraId)
        {
            GarvoLio.Data.ContentsOutlineSimObject contentArea = IIAController.Controller.MasterDataManager.Default.GetContentAreasSimByCameraId(cameraId);
            if (contentArea != null)
            {
                // Every entry of the found area loses its filter setting, filter list and
                // effective point ratio, but only camera layouts of the same camera have their
                // detect flag reset.
                foreach (PjLayout pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    pjLayout.FilterEnable = false;
                    pjLayout.FilterList.Clear();
                    pjLayout.EffectivePointRatio = 0;
                }
                foreach (CamLayout camLayout in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    if (camLayout.CameraID == cameraId)
                    {
                        camLayout.IsDetectGridDone = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup as getPjLayout(string): the row's PjLayoutID is compared with the entry
        /// ObjId.
        /// </summary>
        private PjLayout getPjLayoutDel(string deviceID)
        {
            PjLayout pjLayout = null;
            if (contents != null)
            {
                pjLayout = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == deviceID);
            }
            return pjLayout;
        }

        public void LinkedToDeviceDel(object obj)
        {
            // Clears one row's device slot without touching the row or its sub slot, then sends
            // the updated description and an unlink message carrying the old output and sub ids.
            // It makes no outward layout call itself; the FreeUnits handler notifies after its
            // loop.
            ContentsDeviceLinkItem msg = (ContentsDeviceLinkItem)obj;

            // マスターデータのプロジェクターの配置先を0に更新
            PjLayout pjLayout = getPjLayoutDel(msg.PjLayoutID);
            if (pjLayout == null)
            {
                return;
            }

            // The old ids are read before the slot is cleared so they can go into the unlink
            // message.
            string oldDeviceID = pjLayout.DevicseID[msg.Index];
            string oldDeviceSubID = "";
            if (pjLayout.DevicseSubID != null && pjLayout.DevicseSubID.Count() > 0)
            {
                oldDeviceSubID = pjLayout.DevicseSubID[msg.Index];
            }
            pjLayout.DevicseID[msg.Index] = "";

            string PjlayoutDescription = string.Empty;
            foreach (var deviceId in pjLayout.DevicseID)
            {
                if (!string.IsNullOrEmpty(deviceId))
                {
                    PjlayoutDescription += getLinkedDeviceShowName(deviceId) + "\r\n";
                }
            }
            // Size again comes from the DeviceList item for slot 0, defaulting to 1920 by 1080
            // when the resolution is 0; no centre point is set here.
            DeviceInfoItem itemLinked = new DeviceInfoItem();
            if (pjLayout.DevicseID.Count > 0)
            {
                itemLinked = this.DeviceList.FirstOrDefault(x => x.DeviceID == pjLayout.DevicseID[0]);
            }

            List<PjLayoutViewModel> list = new List<PjLayoutViewModel>();
            PjLayoutViewModel vm = new PjLayoutViewModel();
            vm.PjLayoutID = msg.PjLayoutID;
            vm.PjlayoutDescription = PjlayoutDescription.Trim();
            if (!string.IsNullOrEmpty(itemLinked?.DeviceID))
            {
                vm.Width = itemLinked.ResolutionInfo.Width != 0 ? itemLinked.ResolutionInfo.Width : 1920;
                vm.Height = itemLinked.ResolutionInfo.Height != 0 ? itemLinked.ResolutionInfo.Height : 1080;
            }
            list.Add(vm);
            WeakReferenceMessenger.Default.Send(list, MessageToken.UpdatePjLayoutSim);
            if (!string.IsNullOrEmpty(oldDeviceID))
            {
                // マスターデータにあたえた配置先をもとに戻す
                Messager.FmpOutLinkToContenArea linkMessage = new();
                linkMessage.ContentAreaId = ObjectId;
                linkMessage.LinkTo = false;
                linkMessage.FmpOutputId = oldDeviceID;
                linkMessage.FmpPorjectorOutputId = oldDeviceSubID;
                WeakReferenceMessenger.Default.Send(linkMessage);
            }

            // Marks the binding as changed, clears the recent geometry setting and drops every
            // camera's detection results, since the entry no longer has the same device.
            contents.BindingStates = 1;
            //map変更時の更新--S
            new SimAutoGeoEdgeblendingController().ClearRecentlyGeoSetting(contents);
            //map変更時の更新--E

            ClearAllCameraDetectResult();

            // Placement availability is recomputed after the slot is cleared.
            IsEnabledPlacement = Utilities.Utilities.isContentAreaPlacementContiune(contents.PjLayoutInfo.PjLayoutList);
        }
    }
}
