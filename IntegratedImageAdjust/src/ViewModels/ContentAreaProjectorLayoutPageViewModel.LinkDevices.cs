/*
 * Handles the projector-layout page's commands for one content area, identified by ObjectId:
 * resetting its layout, putting a projector into a layout cell or taking one out, rebuilding the
 * list of devices to pick from, changing image orientation, marking mismatched devices, and
 * showing projector numbers on the hardware. They share the cached contents object, the DeviceList
 * and LinkedDeviceList collections, and the projector objects held by MasterDataManager. A
 * device's link state is read back from its projector's ParentId. So LinkedToDevice and
 * DeviceShowHide call LoadDeviceList first, and only then count or colour linked devices. Link
 * changes are also broadcast through WeakReferenceMessenger, so other views follow them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using IIAController.Controller;
using GarvoLio.Data;
using Microsoft.AspNetCore.Mvc;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController;
using GarvoLio;
using IIAService;
using log4net.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorviZa.ViewModels.Contents;
using System.Security.Cryptography;
using System.Windows.Media;
using log4net.Appender;
using System.Windows;
using Wpf.Ui.Controls;
using Microsoft.AspNetCore.Builder;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Net.Sockets;
using Wpf.Ui;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ApplicationModels;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorLayoutPageViewModel : BasePageViewModel
    {
        #region OnClick
        /// <summary>
        /// Asks for confirmation first. GetValueOrDefault turns a null dialog result into false, so
        /// closing the dialog without choosing cancels the reset just like the cancel button.
        /// </summary>
        [RelayCommand]
        public void InitPageData()
        {
            if (LorviZa.Views.Windows.MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning, LanguageUtils.GetLanguageText("O_CA_Reset_Title"), LanguageUtils.GetLanguageText("O_CA_Reset_Msg"), LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_Cancel")).GetValueOrDefault())
            {
                IsInit = true;
                // DeviceList is rebuilt before unlinking, so the unlink steps below work on
                // current master-data state.
                LoadDeviceList();
                // The loop runs from the last index down to 0, so indices not yet visited stay
                // valid even if an entry is removed from LinkedDeviceList while the loop runs.
                for (int i = LinkedDeviceList.Count() - 1; i > -1; i--)
                {
                    var linkedData = LinkedDeviceList[i];
                    LinkedToDeviceDel(linkedData);
                }
                updatePjLayout();
                // row数の為に送る(ボタン表示用)
                WeakReferenceMessenger.Default.Send(new TransferValueMessage<int>(contents.PjLayoutInfo.PjLayoutList.Count),MessageToken.DeleteBaseContentsSim);
                // マルチキャスト
                WeakReferenceMessenger.Default.Send(ObjectId, MessageToken.DeletePjLayoutOneSim);
                // The layout info is replaced with an empty one, and contents is then fetched
                // again from MasterDataManager by ObjectId. All writes below go to that fetched
                // object.
                contents.PjLayoutInfo = new PjLayoutInformation();
                contents = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
                // 現状HV=1の為適切ではない場合は警告だす仕様ではなく勝手に1に設定
                contents.PjLayoutInfo.PjLayoutNumH = 1;
                contents.PjLayoutInfo.PjLayoutNumV = 1;
                contents.PjLayoutInfo.PjLayoutNumS = 1;
                contents.PjLayoutInfo.BlendingX = 0;
                contents.PjLayoutInfo.BlendingY = 0;
                // The cell count is V times H and ignores S. With all three set to 1, exactly one
                // cell is created.
                var blayoutCount = contents.PjLayoutInfo.PjLayoutNumV * contents.PjLayoutInfo.PjLayoutNumH;
                for (var i = 0; i < blayoutCount; i++)
                {
                    var pjLayout = new PjLayout();
                    pjLayout.ObjId = System.Guid.NewGuid().ToString();
                    // Cell names are one-based and padded to two digits: i=0 gives "01" and i=9
                    // gives "10".
                    pjLayout.ObjName = (i + 1).ToString("00");
                    pjLayout.ObjNameHV = Utilities.Utilities.GetNameHV(pjLayout.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                    pjLayout.ParentId = ObjectId;
                    // New cells start at 1920x1080. LinkedToDevice later overwrites this with the
                    // linked projector's resolution.
                    pjLayout.LayoutHeight = 1080;
                    pjLayout.LayoutWidth = 1920;
                    contents.PjLayoutInfo.PjLayoutList.Add(pjLayout);
                }
                horUnits = 1;
                verUnits = 1;
                IsInit = false;

                IsEnablePixelH = false;
                IsEnablePixelV = false;
                UpdateShowData(ObjectId);
                NotifyUnityToContentsOutlineSim(ObjectId);
                IsInit = false;


                // default() selects the enum member whose underlying value is zero.
                OrientationModeSelectIndex = default(ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode); 
                RegPjLayoutNum = 0;
                AllPjLayoutNum = HorUnits * VerUnits * Stacks;
                // Every device entry loses its link flag, to match the freshly emptied layout.
                foreach (DeviceInfoItem deviceInfo in DeviceList)
                {
                    if (deviceInfo.IsLinkDevice)
                    {
                        deviceInfo.IsLinkDevice = false;
                    }
                }
                IsChecked = true;
                // The horizontal and vertical unit number boxes are both limited to the range 1 to
                // 19.
                NumberBoxMinHorUnits = 1;
                NumberBoxMaxHorUnits = 19;
                NumberBoxMinVerUnits = 1;
                NumberBoxMaxVerUnits = 19;
                IsProjection = false;
                IsCheckWariningEnable = false;
                sendDrawDeviceCommand_Rect(0);
                System.Drawing.Point point = new System.Drawing.Point(HorUnits, VerUnits);
                // The point is boxed to object before sending, so it is delivered as an object
                // message under the UpdateCanvasHW token. X carries HorUnits and Y carries
                // VerUnits.
                WeakReferenceMessenger.Default.Send((object)point, MessageToken.UpdateCanvasHW);
                // First() would throw on an empty list, so a device is preselected only when one
                // exists.
                if (DeviceList.Count > 0)
                {
                    DeviceSelectItem = DeviceList.First();
                }
                // Model.ContentsOutlineSimObjectのStackInfoのIsDetectGridDoneをすべてfalseに変更
                contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                // Model.ContentsOutlineSimObjectのStackInfoのPjObjectFilterListをすべて空にする
                contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                // マルチキャスト
                WeakReferenceMessenger.Default.Send(contents.ObjId,MessageToken.ContentsProjectorUpdateStack);
            }
        }


        /// <summary>
        /// Places the device carried by a layout rectangle into a slot of its layout cell. The old
        /// occupant of that slot is unlinked and the new device is linked, both on the projector
        /// objects and through messages. Counts, warnings and placement state are then recomputed
        /// from a rebuilt DeviceList. An empty device ID in the rectangle empties the slot.
        /// </summary>
        [RelayCommand]
        public void LinkedToDevice(object obj)
        {
            string pjLayoutId = "";
            int key = 0;
            DeviceInfoItem _deviceInfoItem = new();

            PjLayout pjLayoutFit = new PjLayout();

            // The three rectangle types are handled the same way: take the cell ID, look up the
            // cell, and return early if the cell doesn't exist.
            if (obj is RectLayoutLandScape rectLayoutL)
            {
                pjLayoutId = rectLayoutL.PjLayoutId;
                pjLayoutFit = getPjLayout(pjLayoutId);
                if (pjLayoutFit == null) return;

                if (rectLayoutL.Stack != null)
                {
                    // The slot index is the stack's current device ID within the cell's DevicseID
                    // list. If that ID isn't found, the stack's position in its owning list is
                    // used instead. For example, with DevicseID ["P1","P2"] and a stack holding
                    // "P2", key is 1.
                    key = pjLayoutFit.DevicseID.IndexOf(rectLayoutL.Stack.DeviceID);
                    if (key == -1)
                    {
                        key = ((StackListViewItemViewModel)rectLayoutL.DataContext).Items.IndexOf(rectLayoutL.Stack);
                    }
                }
                _deviceInfoItem = rectLayoutL.deviceInfoItem;
            }
            else if (obj is RectLayoutPortrait rectLayoutP)
            {
                pjLayoutId = rectLayoutP.PjLayoutId;
                pjLayoutFit = getPjLayout(pjLayoutId);
                if (pjLayoutFit == null) return;

                if (rectLayoutP.Stack != null)
                {
                    key = pjLayoutFit.DevicseID.IndexOf(rectLayoutP.Stack.DeviceID);
                    if (key == -1)
                    {
                        key = ((StackListViewItemViewModel)rectLayoutP.DataContext).Items.IndexOf(rectLayoutP.Stack);
                    }
                }
                _deviceInfoItem = rectLayoutP.deviceInfoItem;
            }
            else if (obj is RectLayoutSimple rect)
            {
                pjLayoutId = rect.PjLayoutId;
                pjLayoutFit = getPjLayout(pjLayoutId);
                if (pjLayoutFit == null) return;

                if (rect.Stack != null)
                {
                    key = pjLayoutFit.DevicseID.IndexOf(rect.Stack.DeviceID);
                    if (key == -1)
                    {
                        key = ((StackListViewItemViewModel)rect.DataContext).Items.IndexOf(rect.Stack);
                    }
                }
                _deviceInfoItem = rect.deviceInfoItem;
            }

            // The previous device ID is kept before the slot is overwritten, so that projector can
            // be unlinked below.
            var oldDeviceId = pjLayoutFit.DevicseID[key];
            pjLayoutFit.DevicseID[key] = _deviceInfoItem.DeviceID;

            string pjLayoutDescriptionList = String.Empty;

            var deviceInfo = new DeviceInfoItem();
            if (pjLayoutFit.DevicseID.Count >= key)
            {
                // This can give null, for example when the new device ID is empty or isn't in
                // DeviceList. Every later use checks for null.
                deviceInfo = DeviceList.FirstOrDefault(x => x.DeviceID == _deviceInfoItem.DeviceID);
            }

            var pjLayoutVMList = new List<PjLayoutViewModel>();
            var pjLayoutVM = new PjLayoutViewModel();
            pjLayoutVM.PjLayoutID = pjLayoutId;
            pjLayoutVM.PjlayoutDescription = pjLayoutDescriptionList.Trim();
            foreach (var devicse in pjLayoutFit.DevicseID)
            {
                pjLayoutVM.PjlayoutDescriptionList?.Add(devicse);
            }
            // 幅を取る
            if (deviceInfo != null && !string.IsNullOrEmpty(deviceInfo.DeviceID))
            {
                // A resolution of zero falls back to 4K for each axis on its own. A device that
                // reports 0x1080 gives 3840x1080, and that size is written back into the cell.
                pjLayoutVM.Width = (deviceInfo.ResolutionInfo.Width != 0) ? deviceInfo.ResolutionInfo.Width : 3840;  // 4K
                pjLayoutVM.Height = (deviceInfo.ResolutionInfo.Height != 0) ? deviceInfo.ResolutionInfo.Height : 2160;  // 4K
                pjLayoutFit.LayoutWidth = pjLayoutVM.Width;
                pjLayoutFit.LayoutHeight = pjLayoutVM.Height;
            }

            pjLayoutVMList.Add(pjLayoutVM);

            // Nothing is sent when both the old and the new IDs are empty, that is, when an empty
            // slot is cleared again.
            if (!string.IsNullOrEmpty(oldDeviceId) || !string.IsNullOrEmpty(_deviceInfoItem.DeviceID))
            {
                var projectorLinkToContenArea = new ProjectorLinkToContenArea();
                projectorLinkToContenArea.ContentAreaId = ObjectId;

                if (!string.IsNullOrEmpty(oldDeviceId))
                {
                    ((ProjectorObject)IIAController.Controller.MasterDataManager.Default.GetObject(oldDeviceId)).ParentId = "";
                    projectorLinkToContenArea.LinkTo = false;
                    projectorLinkToContenArea.ProjectorId = oldDeviceId;
                    if (deviceInfo != null)
                    {
                        deviceInfo.IsLinkDevice = false;
                    }
                    var oneDeviceInfo = DeviceList.FirstOrDefault(x => x.DeviceID.Equals(oldDeviceId));
                    if (oneDeviceInfo != null)
                    {
                        oneDeviceInfo.IsLinkDevice = false;
                    }

                    // マルチキャスト
                    WeakReferenceMessenger.Default.Send(projectorLinkToContenArea);
                }

                if (!string.IsNullOrEmpty(_deviceInfoItem.DeviceID))
                {
                    var pjInfo = (ProjectorObject)IIAController.Controller.MasterDataManager.Default.GetObject(_deviceInfoItem.DeviceID);
                    // The projector's ParentId is set to the cell ID. LoadDeviceList reads a
                    // non-empty ParentId as "linked", so this write is what makes the link persist
                    // across rebuilds.
                    pjInfo.ParentId = pjLayoutId;
                    pjInfo.ObjType = ObjectTypes.Project;
                    projectorLinkToContenArea.LinkTo = true;
                    projectorLinkToContenArea.ProjectorId = _deviceInfoItem.DeviceID;

                    if (deviceInfo == null)
                    {
                        deviceInfo = DeviceList.FirstOrDefault(x => x.DeviceID == _deviceInfoItem.DeviceID);
                    }

                    if (deviceInfo != null)
                    {
                        deviceInfo.IsLinkDevice = true;
                    }

                    // マルチキャスト
                    WeakReferenceMessenger.Default.Send(projectorLinkToContenArea);
                }
            }

            contents.BindingStates = 1;

            // Unity is notified with false when isDealAll is false, and with true when both flags
            // are set. When isDealAll is true and isDeal is false, no notification is sent.
            if (!isDealAll)
            {
                NotifyUnityToLayoutProjectorAll(pjLayoutFit.ParentId, false);
            }
            else if (isDeal)
            {
                NotifyUnityToLayoutProjectorAll(pjLayoutFit.ParentId, true);
            }
            // Model.ContentsOutlineSimObjectのStackInfoのIsDetectGridDoneをすべてfalseに変更
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
            // Model.ContentsOutlineSimObjectのStackInfoのPjObjectFilterListをすべて空にする
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
            // DeviceList is rebuilt so IsLinkDevice reflects the ParentId values just changed. The
            // linked count is then taken from that fresh state.
            int RegPjLayoutNumTemp = 0;
            LoadDeviceList();

            foreach (var device in DeviceList)
            {
                if (device.IsLinkDevice)
                {
                    RegPjLayoutNumTemp++;
                    BaseObject projector = IIAController.Controller.MasterDataManager.Default.AllObjectList(true).FirstOrDefault(x => x.ObjId.Equals(device.DeviceID));
                    // Each linked projector gets the page's current orientation. The cast assumes
                    // the selector's values line up with ImageDirectionTypes.
                    if (projector is ProjectorObject)
                    {
                        (projector as ProjectorObject).ProjectorInfo.ImageDirection = (GarvoLio.Enumeration.ImageDirectionTypes)OrientationModeSelectIndex;
                    }
                }
            }
            RegPjLayoutNum = RegPjLayoutNumTemp;
            transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);
            CheckEnablePixel();
            DeviceShowHide();

            // IsInit is raised only while IsEnabledPlacement is recomputed from the cell list.
            IsInit = true;
            IsEnabledPlacement = Utilities.Utilities.isContentAreaPlacementContiune(contents.PjLayoutInfo.PjLayoutList);
            IsInit = false;
        }

        /// <summary>
        /// Rebuilds DeviceList from all loaded projectors. Only Project-type objects are added,
        /// each ID at most once. A projector is left out when this content area's cells don't
        /// reference it but another area's cells do. If this area's sim object isn't found, no
        /// projector is left out for that reason.
        /// </summary>
        [RelayCommand]
        public void LoadDeviceList()
        {
            DeviceList.Clear();
            foreach (var device in LoadedAllProjectorList())
            {
                if (!DeviceList.ToList().Exists(o => o.DeviceID == device.ObjId))
                {
                    if (device.ObjType == ObjectTypes.Project)
                    {
                        // Example: projector P sits in a cell of area B, and this area's cells
                        // don't reference P. Then the Any check over simList is true and P is
                        // skipped. If this area's cells do reference P, it is listed.
                        var simList = IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true);
                        var oneContentAreaSim =simList.FirstOrDefault(x => x.ObjId.Equals(ObjectId));
                        if (oneContentAreaSim != null &&
                            !oneContentAreaSim.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(device.ObjId))))
                        {
                            if (simList.Any(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.DevicseID.Any(z => z.Equals(device.ObjId)))))
                            {
                                continue;
                            }
                        }

                        if (DeviceList.ToList().Exists(o => o.DeviceID == device.ObjId))
                        {
                            continue;
                        }

                        var deviceInfo = new DeviceInfoItem();
                        deviceInfo.DeviceID = device.ObjId;
                        // The display name is the two-digit number in brackets followed by the
                        // name, for example ObjNumId 7 gives "[07]" plus ObjName.
                        deviceInfo.DeviceName = "[" + device.ObjNumId.ToString("00") + "]" + device.ObjName;
                        deviceInfo.ResolutionInfo.Width = (int)((ProjectorObject)device).ProjectorInfo.ResolutionWidth;
                        deviceInfo.ResolutionInfo.Height = (int)((ProjectorObject)device).ProjectorInfo.ResolutionHeight;
                        deviceInfo.DeviceModel = ((ProjectorObject)device).ProjectorInfo.ModelName;
                        deviceInfo.IsShow = true;

                        // Link state comes only from the projector's ParentId, not from this
                        // area's cells.
                        if (!string.IsNullOrEmpty(device.ParentId))
                        {
                            deviceInfo.IsLinkDevice = true;
                        }

                        DeviceList.Add(deviceInfo);
                    }
                }
                else
                {
                    // For an ID that is already listed, only the display name is refreshed. A
                    // missing entry is logged instead of being thrown out of the method.
                    var item = DeviceList.FirstOrDefault(x => x.DeviceID.Equals(device.ObjId));
                    try
                    {
                        if (item == null)
                        {
                            throw new InvalidOperationException($"ContentAreaProjectorLayoutPageViewModel.cs LoadDeviceList deviceInfo is null");
                        }
                        else
                        {
                            item.DeviceName = "[" + device.ObjNumId.ToString("00") + "]" + device.ObjName;
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }

            // Entries with an empty ID are always shown. Entries that appear in LinkedDeviceList
            // are hidden, and all others are shown.
            foreach (var item in DeviceList)
            {
                if (string.IsNullOrEmpty(item.DeviceID))
                {
                    item.IsShow = true;
                    continue;
                }

                if (LinkedDeviceList.ToList().Exists(o => o.LinkedDeviceId == item.DeviceID))
                {
                    item.IsShow = false;
                    continue;
                }

                item.IsShow = true;
            }

            // Sorting by DeviceNumId assigns a new list instance to DeviceList, not a reordering
            // of the old one.
            DeviceList = DeviceList.OrderBy(item => item.DeviceNumId).ToList();
        }

        [RelayCommand]
        public void InitColorData(object obj)
        {
        }

        /// <summary>
        /// A local contents hides the field. The selected orientation is stored on the sim object
        /// and pushed to every non-empty device ID in all of its cells.
        /// </summary>
        [RelayCommand]
        public void OrientationModeChange(object obj)
        {
            var contents = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            contents.Sim_orientationModeSelectIndex = OrientationModeSelectIndex;

            foreach (PjLayout pjLayout in contents.PjLayoutInfo.PjLayoutList)
            {
                foreach (string deviceId in pjLayout.DevicseID)
                {
                    if (!string.IsNullOrEmpty(deviceId))
                    {
                        ((ProjectorObject)IIAController.Controller.MasterDataManager.Default.GetObject(deviceId)).ProjectorInfo.ImageDirection = (GarvoLio.Enumeration.ImageDirectionTypes)OrientationModeSelectIndex;
                    }
                }
            }
            LogUtils.Info($"ContentAreaProjectorLayoutPageViewModel.cs OrientationModeChange ContentArea." + ObjectId + " orientationModeSelectIndex=" + OrientationModeSelectIndex);
        }

        /// <summary>
        /// Rebuilds the list, then keeps either every device (unchecked) or only unlinked devices
        /// (checked). Linked devices get a warning colour based on resolution and
        /// BlkLevelGeoLinked. When deviceId is given, its cached setting entries are dropped at the
        /// end.
        /// </summary>
        [RelayCommand]
        public void DeviceShowHide(string? deviceId = null)
        {
            LoadDeviceList();
            var itemList = new List<DeviceInfoItem>();
            // 显示全部装置
            if (!IsChecked)
            {
                foreach (var item in DeviceList)
                {
                    
                    item.IsShow = true;
                    itemList.Add(item);
                }
            }
            else
            {
                foreach (var item in DeviceList)
                {
                    if (item.IsLinkDevice)
                    {
                        item.IsShow = false;
                    }
                    else
                    {
                        itemList.Add(item);
                    }
                }

            }

            // The first linked device found becomes the reference. Every later linked device is
            // compared against that device's resolution.
            var isFirst = true;
            var standardProjectorId = String.Empty;
            // Brushes and application resources are handled on the UI thread through the
            // dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var item in DeviceList)
                {
                    if (item.IsLinkDevice)
                    {
                        if (isFirst)
                        {
                            standardProjectorId = item.DeviceID;
                            isFirst = false;
                        }

                        var projector = DeviceList.FirstOrDefault(x => x.DeviceID.Equals(standardProjectorId));
                        try
                        {
                            if (projector == null)
                            {
                                throw new InvalidOperationException($"ContentAreaProjectorLayoutPageViewModel.cs DeviceShowHide projector is null");
                            }

                            // Example: the reference is 1920x1080. A linked 3840x2160 device turns
                            // red and skips the BlkLevelGeoLinked check, while a 1920x1080 device
                            // gets the secondary text brush when that resource exists.
                            if (item.IsLinkDevice && item.ResolutionInfo.Width == projector.ResolutionInfo.Width &&
                                item.ResolutionInfo.Height == projector.ResolutionInfo.Height)
                            {
                                ResourceDictionary resources = Application.Current.Resources;

                                if (resources.Contains("TextFillColorSecondaryBrush"))
                                {
                                    item.WarningColor = (SolidColorBrush)resources["TextFillColorSecondaryBrush"];
                                }
                            }
                            else
                            {
                                item.WarningColor = new SolidColorBrush(Colors.Red);
                                continue;
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }

                        // A device that passed the resolution check still turns red when its
                        // BlkLevelGeoLinked equals 2.
                        if ((IIAController.Controller.MasterDataManager.Default.GetObject(item.DeviceID) as ProjectorObject).ProjectorInfo.BlkLevelGeoLinked != 2)
                        {
                            ResourceDictionary resources = Application.Current.Resources;

                            if (resources.Contains("TextFillColorSecondaryBrush"))
                            {
                                item.WarningColor = (SolidColorBrush)resources["TextFillColorSecondaryBrush"];
                            }
                        }
                        else
                        {
                            item.WarningColor = new SolidColorBrush(Colors.Red);
                        }
                    }
                }

                // Colors.Red prints as "#FFFF0000" in ARGB form, so this test finds any entry
                // marked red above.
                if (DeviceList.Any(x => x.WarningColor.ToString().Equals("#FFFF0000")))
                {
                    IsCheckWariningEnable = true;
                }
                else
                {
                    IsCheckWariningEnable = false;
                }
            });


            // DeviceList is replaced by the filtered list. In checked mode, linked devices are
            // therefore no longer in DeviceList after this call.
            DeviceList.Clear();
            DeviceList = itemList;

            if (!string.IsNullOrEmpty(deviceId))
            {
                _projectorSettingDic.Remove(deviceId);
                _projectorCurrentSettingDic.Remove(deviceId);
            }
        }

        [RelayCommand]
        public void ShowProjectorNum()
        {
            // Runs the hardware commands while the progress dialog is shown, one parallel
            // iteration per projector in AllProjectorList. The order in which devices receive
            // commands is not fixed.
            ProgressBarWindow.ShowDialog(() =>
            {
                Parallel.For(0, AllProjectorList.Count,
                    i =>
                    {
                        ProjectorObject projectorObject = AllProjectorList[i] as ProjectorObject;

                        if (projectorObject != null)
                        {
                            ProjectorController projectorController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorObject.ObjId);
                            // A linked projector shows its number modulo 100, for example ObjNumId
                            // 123 shows 23. An unlinked one hides its number and is sent the
                            // "Black" test pattern. A missing controller is skipped by the
                            // null-conditional calls.
                            if (!string.IsNullOrEmpty(projectorObject.ParentId))
                            {
                                var tempId = (projectorObject.ObjNumId % 100);
                                projectorController?.ShowProjectorNumber(tempId);
                            }
                            else
                            {
                                projectorController?.HideProjectorNumber();
                                projectorController?.SetTestPatternByName("Black");
                            }
                        }
                    }
                );
            });
        }
        #endregion
    }
}
