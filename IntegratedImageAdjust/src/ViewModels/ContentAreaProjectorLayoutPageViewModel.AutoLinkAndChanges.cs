/*
 * Links a projector from a device-tree update into the content area's free layout slots, and
 * reacts to property changes on the projector grid (columns, rows, stacks), blend overlap,
 * orientation and projection. Both paths share the `contents` layout and camera data,
 * `LinkedDeviceList`, `DeviceList` and the `isDealAll`/`isDeal` flags. Both end by recomputing
 * aligned data, redrawing rectangles and clearing camera grid-detection state. `IsInit` is raised
 * around nested property writes so that `OnPropertyChanged` skips its switch for them.
 * `OnPropertyChanging` snapshots the grid counts first, so `OnPropertyChanged` can roll them back
 * when `checkLayoutUnits` rejects a change.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.Messaging;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorviZa.Models;
using LorviZa.Utilities;
using Point = System.Drawing.Point;
using System.Timers;
using IIAController.Controller;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using LorviZa.ViewModels.Contents;
using Brushes = System.Windows.Media.Brushes;
using static log4net.Appender.RollingFileAppender;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using System.Drawing.Text;
using System.Linq;
using System.Security.Policy;
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorLayoutPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Returns early if the projector already sits in a layout. Otherwise, for each link entry
        /// with no linked device, it builds a `DeviceInfoItem` from the projector and fills the
        /// first "---" placeholder on the sketchpad. It writes the device into the first empty
        /// layout slot, marks the entry linked, broadcasts the link and refreshes the derived
        /// state. Each pass uses the same projector object.
        /// </summary>
        private void projectorAutoLinkSim(DeviceTreeUpdateMessage message)
        {
            try
            {
                // A null device is thrown and caught right away, so it follows the same dialog,
                // log and return path as other failures in this block.
                if (message.Device == null) throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("message.Device is null"));
            }
            catch (InvalidOperationException ex)
            {
                // `Dispatcher.Invoke` runs the dialog on the UI thread and blocks until it closes;
                // logging and the return happen only after that.
                App.Current.Dispatcher.Invoke(() =>
                {
                    var result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    // Only an explicit false result shuts the application down; a null or true
                    // result falls through to logging and the return.
                    if (result.HasValue)
                    {
                        if (result == false)
                        {
                            Application.Current.Shutdown();
                        }
                    }
                });
                LogUtils.Error(ex);
                return;
            }

            // The object is cast to `ProjectorObject` further down, so a device of any other type
            // ends in an `InvalidCastException` there.
            var obj = MasterDataManager.Default.GetObject(message.Device.ObjId);
            var pjLayoutList = contents.PjLayoutInfo.PjLayoutList;

            // If any layout already lists this projector ID, nothing is changed, so a repeated
            // update for the same device does not link it twice.
            var isTrue = pjLayoutList.Any(x => { return x.DevicseID.Any(y => y.Equals(obj.ObjId)); });
            if (isTrue) return;
            // `ToList` takes a snapshot, because the loop sets `LinkedDeviceId` on these entries;
            // the snapshot's count also marks the last pass.
            var pjLayoutLinkList = LinkedDeviceList.Where(x => { return string.IsNullOrEmpty(x.LinkedDeviceId); }).ToList();
            // Counts passes starting at 1 and is compared with the snapshot size to detect the
            // final pass.
            var dealCount = 1;
            foreach (var linkItem in pjLayoutLinkList)
            {
                var info = new DeviceInfoItem();
                if (!string.IsNullOrEmpty(linkItem.LinkedDeviceId)) continue;
                info.DeviceID = obj.ObjId;
                info.DeviceName = $"{"[" + obj.ObjNumId.ToString("00") + "]" + obj.ObjName}";
                info.ResolutionInfo.Width = (int)((ProjectorObject)obj).ProjectorInfo.ResolutionWidth;
                info.ResolutionInfo.Height = (int)((ProjectorObject)obj).ProjectorInfo.ResolutionHeight;
                info.DeviceModel = ((ProjectorObject)obj).ProjectorInfo.ModelName;
                info.IsShow = true;
                DeviceList.Add(info);
                isDealAll = true;
                // Only the final pass sets `isDeal`, so drawing and the Unity notify run once at
                // the end. Example with 3 free entries: passes 1 and 2 leave `isDealAll` true and
                // `isDeal` false, so neither branch below fires; pass 3 draws and notifies with
                // true.
                if(dealCount == pjLayoutLinkList.Count)
                {
                    isDeal= true;
                }
                // If the window service is missing, `?.` yields null and the sketchpad update is
                // skipped, but the layout link and broadcast still happen.
                var stackChildren = App.GetService<CenterFloatingWindow>()?.SketchpadProjectorLayout.Children;
                // Set only when an empty layout slot is written. Once set, no further sketchpad
                // child or layout is visited in this pass.
                var projectorAutoLinkSimStatue = false;
                if (stackChildren != null)
                {
                    foreach (var sChild in stackChildren)
                    {
                        if (projectorAutoLinkSimStatue) break;
                        // Children that are none of the three rectangle types keep this empty
                        // list, so the loop below does nothing for them.
                        var stackList = new ObservableCollection<StackListViewItemModel>();
                        if (sChild is RectLayoutLandScape)
                        {
                            stackList = ((RectLayoutLandScape)sChild).DataContext is StackListViewItemViewModel vm ? vm.Items : new ObservableCollection<StackListViewItemModel>();
                        }
                        else if (sChild is RectLayoutPortrait)
                        {
                            stackList = ((RectLayoutPortrait)sChild).DataContext is StackListViewItemViewModel vm ? vm.Items : new ObservableCollection<StackListViewItemModel>();
                        }
                        else if (sChild is RectLayoutSimple)
                        {
                            stackList = ((RectLayoutSimple)sChild).DataContext is StackListViewItemViewModel vm ? vm.Items : new ObservableCollection<StackListViewItemModel>();
                        }
                        for (var s = 0; s < stackList.Count; s++)
                        {
                            var stackItem = stackList[s];
                            // "---" marks an empty placeholder; the first one found in this child
                            // receives the device.
                            if (stackItem.Text.Equals("---"))
                            {
                                stackItem.DeviceID = info.DeviceID;
                                stackItem.Text = info.DeviceName;
                                // `Index` is a string parsed with `int.Parse`, so a non-numeric
                                // value throws. The first item cannot move up and the last cannot
                                // move down. Example: index 0 in a 1-item list disables both;
                                // index 2 in a 3-item list enables up only.
                                if (int.Parse(stackItem.Index) == 0)
                                {
                                    stackItem.UpEnabled = false;
                                    if (int.Parse(stackItem.Index) + 1 == stackList.Count())
                                    {
                                        stackItem.DownEnabled = false;
                                    }
                                    else
                                    {
                                        stackItem.DownEnabled = true;
                                    }
                                }
                                else if (int.Parse(stackItem.Index) + 1 == stackList.Count())
                                {
                                    stackItem.UpEnabled = true;
                                    stackItem.DownEnabled = false;
                                }
                                else
                                {
                                    stackItem.UpEnabled = true;
                                    stackItem.DownEnabled = true;
                                }
                                stackItem.IsBtnShow = Visibility.Visible;
                                // Layouts are scanned in order. The first empty `DevicseID` entry
                                // takes the device, and that layout's width and height are set to
                                // the projector's resolution.
                                for (var p = 0; p < pjLayoutList.Count; p++)
                                {
                                    if (projectorAutoLinkSimStatue) break;
                                    var layout = pjLayoutList[p];
                                    for (var l = 0; l < layout.DevicseID.Count; l++)
                                    {
                                        if (string.IsNullOrEmpty(layout.DevicseID[l]))
                                        {
                                            pjLayoutList[p].DevicseID[l] = info.DeviceID;
                                            pjLayoutList[p].LayoutWidth = info.ResolutionInfo.Width;
                                            pjLayoutList[p].LayoutHeight = info.ResolutionInfo.Height;
                                            projectorAutoLinkSimStatue = true;
                                            break;
                                        }
                                    }
                                }
                                // Only the first placeholder in this child is filled, even when no
                                // empty layout slot was found.
                                break;
                            }
                        }
                    }
                }
                // Marks the entry occupied, so the empty-ID filter above skips it on later calls.
                linkItem.LinkedDeviceId = obj.ObjId;
                var linkItemPjLayoutId = string.Empty;
                var deviceInfoItem = new DeviceInfoItem();
                if (!string.IsNullOrEmpty(info.DeviceID))
                {
                    // Sets the projector's `ParentId` to the link entry's `PjLayoutID` and sends a
                    // link message for this content area to other listeners.
                    var msg = new ProjectorLinkToContenArea();
                    msg.ContentAreaId = this.ObjectId;
                    if (!string.IsNullOrEmpty(info.DeviceID))
                    {
                        var seleObj = (ProjectorObject)MasterDataManager.Default.GetObject(info.DeviceID);
                        seleObj.ParentId = linkItem.PjLayoutID;
                        seleObj.ObjType = ObjectTypes.Projector;
                        msg.LinkTo = true;
                        msg.ProjectorId = info.DeviceID;
                        if (deviceInfoItem == null)
                        {
                            deviceInfoItem = DeviceList.FirstOrDefault(x => { return x.DeviceID == info.DeviceID; });
                        }
                        if (deviceInfoItem != null)
                        {
                            deviceInfoItem.IsLinkDevice = true;
                        }
                        WeakReferenceMessenger.Default.Send(msg);
                    }
                }

                contents.BindingStates = 1;
                // `isDealAll` is true on every pass here, so the first branch does not run; the
                // draw and notify happen only on the final pass (see `dealCount`).
                if (!isDealAll)
                {
                    NotifyUnityToLayoutProjectorAll(contents.ObjId, false);
                }
                else if (isDeal)
                {
                    sendDrawDeviceCommand_Rect();
                    NotifyUnityToLayoutProjectorAll(contents.ObjId, true);
                }
                // Any change to the links clears grid-detection results and projector filters on
                // every camera layout, so they must be detected again.
                contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                var linkCount = 0;
                // After the device list is reloaded, linked devices are counted into
                // `RegPjLayoutNum`. Each linked projector's `ImageDirection` is taken from the
                // current orientation index.
                LoadDeviceList();
                foreach (var device in DeviceList)
                {
                    if (device.IsLinkDevice)
                    {
                        linkCount++;
                        var linkedObject = MasterDataManager.Default.AllObjectList().FirstOrDefault(x => { return x.ObjId.Equals(device.DeviceID); });
                        if (linkedObject is ProjectorObject)
                        {
                            ((ProjectorObject)linkedObject).ProjectorInfo.ImageDirection = (GarvoLio.Enumeration.ImageDirectionTypes)OrientationModeSelectIndex;
                        }
                    }
                }
                RegPjLayoutNum = linkCount;
                transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);
                CheckEnablePixel();
                DeviceShowHide(null);
                // `IsInit` is true while `IsEnabledPlacement` is assigned, so its change event
                // runs only `UpdatePjLayoutWH` and not the property switch below.
                IsInit = true;

                IsEnabledPlacement = Utilities.Utilities.isContentAreaPlacementContiune(contents.PjLayoutInfo.PjLayoutList);

                IsInit = false;

                // Both flags are cleared on every pass, so the final-pass test depends only on
                // `dealCount`.
                isDealAll = false;
                isDeal = false;

                dealCount++;
            }
        }
        /// <summary>
        /// Reloads the device list, recomputes aligned layout data and redraws the rectangles with
        /// default arguments.
        /// </summary>
        private void UpadataDivicesName()
        {
            LoadDeviceList();
            transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);
            sendDrawDeviceCommand_Rect();
        }
        private void changePjLayout(PjLayoutViewModel msg)
        {
            var pjLayout = PjLayouts.FirstOrDefault(o => o.PjLayoutID == msg.PjLayoutID);
            if (pjLayout != null)
            {
                var selectedPjLayoutID = msg.PjLayoutID;
            }
        }
        /// <summary>
        /// `int.Parse` throws on non-numeric text. Setting `MinHorUnits` reaches the "MinHorUnits"
        /// case below, which raises `HorUnits` if it is now under the minimum.
        /// </summary>
        private void changePjLayoutByType(System.String msg)
        {
            MinHorUnits = int.Parse(msg);
        }
        /// <summary>
        /// Only a value equal to the current column count sends the outline and layout-all
        /// notifications to Unity.
        /// </summary>
        private void changePjLayoutNotifyUnityByType(System.String msg)
        {
            if (HorUnits == int.Parse(msg))
            {
                NotifyUnityToContentsOutlineSim(ObjectId);
                NotifyUnityToLayoutProjectorAll(ObjectId, false);
            }
        }
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
        }
        /// <summary>
        /// Before any of the three grid counts changes, all three current values are copied into
        /// `horUnits`, `verUnits` and `stacks`. `OnPropertyChanged` restores from these when
        /// `checkLayoutUnits` fails.
        /// </summary>
        protected override void OnPropertyChanging(PropertyChangingEventArgs e)
        {
            base.OnPropertyChanging(e);

            switch (e.PropertyName)
            {
                case "HorUnits":
                case "VerUnits":
                case "Stacks":
                    horUnits = HorUnits;
                    verUnits = VerUnits;
                    stacks = Stacks;
                    break;
            }
        }
        /// <summary>
        /// `UpdatePjLayoutWH` runs for every property change, even while `IsInit` is true. The
        /// switch runs only when `IsInit` is false, which is how nested writes avoid re-entering
        /// it.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            var pjLayoutBeginId = 0;

            UpdatePjLayoutWH();
            if (!IsInit)
            {
                // Stays true for cases that changed the layout shape or overlap; the `MinHorUnits`
                // and default cases clear it, so no outline update is sent for them.
                var successClaulate = true;
                switch (e.PropertyName)
                {
                    case "HorUnits":
                    case "VerUnits":
                    case "Stacks":
                        // Large grids limit the other axis. Five or more columns allow only 1 to 4
                        // rows, and fewer allow 1 to 19; rows limit columns the same way. Example:
                        // 6 columns gives 1 to 4 rows.
                        if (HorUnits >= 5)
                        {
                            NumberBoxMinVerUnits = 1;
                            NumberBoxMaxVerUnits = 4;
                        }
                        else
                        {
                            NumberBoxMinVerUnits = 1;
                            NumberBoxMaxVerUnits = 19;
                        }
                        if (VerUnits >= 5)
                        {
                            NumberBoxMinHorUnits = 1;
                            NumberBoxMaxHorUnits = 4;
                        }
                        else
                        {
                            NumberBoxMinHorUnits = 1;
                            NumberBoxMaxHorUnits = 19;
                        }
                        // A rejected change is rolled back to the snapshot under `IsInit`, so the
                        // restoring assignments do not run this case again.
                        if (!checkLayoutUnits())
                        {
                            IsInit = true;
                            HorUnits = horUnits;
                            VerUnits = verUnits;
                            Stacks = stacks;
                            IsInit = false;
                        }
                        else
                        {
                            List<ContentsDeviceLinkItem> removedLinks = new List<ContentsDeviceLinkItem>();
                            List<string> pjLayoutIds = new List<string>();
                            List<int> iniIndex = new List<int>();
                            // Holds the old column, row and stack counts before they are
                            // overwritten; only the column-growth path passes it to
                            // `createPjLayout`.
                            iniIndex.Add(contents.PjLayoutInfo.PjLayoutNumH);
                            iniIndex.Add(contents.PjLayoutInfo.PjLayoutNumV);
                            iniIndex.Add(contents.PjLayoutInfo.PjLayoutNumS);
                            if (e.PropertyName == "VerUnits")
                            {
                                // `overNum` is the old cell total minus the new one. Example:
                                // 4×3×1 → 4×2×1 gives 12 − 8 = 4, so the last 4 link entries are
                                // unlinked. Growth gives a negative value, so the loop does not
                                // run and `IsEnablePixelH` is cleared.
                                var overNum = contents.PjLayoutInfo.PjLayoutNumH * contents.PjLayoutInfo.PjLayoutNumV * contents.PjLayoutInfo.PjLayoutNumS -
                                    HorUnits * VerUnits * Stacks;
                                if (overNum < 0)
                                {
                                    IsEnablePixelH = false;
                                }
                                for (var v = 1; v <= overNum; v++)
                                {
                                    var delete = LinkedDeviceList[LinkedDeviceList.Count - v];
                                    LinkedToDeviceDel(delete);
                                }
                                contents.PjLayoutInfo.PjLayoutNumH = HorUnits;
                                contents.PjLayoutInfo.PjLayoutNumV = VerUnits;
                                contents.PjLayoutInfo.PjLayoutNumS = Stacks;
                                pjLayoutBeginId = createPjLayout(null);
                            }
                            else if (e.PropertyName == "HorUnits")
                            {
                                // Shrinking columns removes the links whose IDs fall in the
                                // dropped columns. The ID for row v and dropped column i is
                                // HorUnits·v + i + diff·(v−1), written with two digits. Example:
                                // 4→3 columns, 2 rows: "04" and "08", the last column of each old
                                // row.
                                var overNum = contents.PjLayoutInfo.PjLayoutNumH * contents.PjLayoutInfo.PjLayoutNumV * contents.PjLayoutInfo.PjLayoutNumS -
                                    HorUnits * VerUnits * Stacks;
                                if (overNum > 0)
                                {
                                    for (var v = 1; v <= contents.PjLayoutInfo.PjLayoutNumV; v++)
                                    {
                                        for (var i = 1; i <= Math.Abs(HorUnits - contents.PjLayoutInfo.PjLayoutNumH); i++)
                                        {
                                            var strNum = (HorUnits * v + i + Math.Abs(HorUnits - contents.PjLayoutInfo.PjLayoutNumH) * (v - 1)).ToString("D2");
                                            foreach (var w in LinkedDeviceList.Where(lkr => lkr.PjLayoutID == strNum).ToList())
                                            {
                                                LinkedToDeviceDel(w);
                                                removedLinks.Add(w);
                                            }
                                        }
                                    }
                                    // The collected links are also removed from `LinkedDeviceList`
                                    // and handed to `createPjLayout` and to drawing.
                                    for (var a = 0; a < removedLinks.Count; a++)
                                    {
                                        LinkedDeviceList.Remove(removedLinks[a]);
                                    }
                                    contents.PjLayoutInfo.PjLayoutNumH = HorUnits;
                                    contents.PjLayoutInfo.PjLayoutNumV = VerUnits;
                                    contents.PjLayoutInfo.PjLayoutNumS = Stacks;
                                    pjLayoutBeginId = createPjLayout(removedLinks);
                                }
                                else
                                {
                                    // Growing columns collects the new cells' IDs as oldH·v + i +
                                    // diff·(v−1). Example: 3→4 columns, 2 rows gives "04" and
                                    // "08". An ID above 99 ends that row's inner loop only.
                                    IsEnablePixelV = false;
                                    for (var v = 1; v <= contents.PjLayoutInfo.PjLayoutNumV; v++)
                                    {
                                        for (var i = 1; i <= Math.Abs(HorUnits - contents.PjLayoutInfo.PjLayoutNumH); i++)
                                        {
                                            var strNum = (contents.PjLayoutInfo.PjLayoutNumH * v + i + Math.Abs(HorUnits - contents.PjLayoutInfo.PjLayoutNumH) * (v - 1)).ToString("D2");
                                            if (int.Parse(strNum) > 99)
                                            {
                                                break;
                                            }
                                            pjLayoutIds.Add(strNum);
                                        }
                                    }

                                    contents.PjLayoutInfo.PjLayoutNumH = HorUnits;
                                    contents.PjLayoutInfo.PjLayoutNumV = VerUnits;
                                    contents.PjLayoutInfo.PjLayoutNumS = Stacks;
                                    pjLayoutBeginId = createPjLayout(pjLayoutIds, iniIndex);
                                }
                            }
                            else if (e.PropertyName == "Stacks")
                            {
                                // Shrinking stacks unlinks entries whose ID is the stack number,
                                // then "0", then the old column and row counts. Example: 3→1
                                // stacks with a 2×2 grid checks "3022" and then "2022". Growth
                                // makes `num` ≤ 0, so nothing is removed.
                                var num = contents.PjLayoutInfo.PjLayoutNumS - Stacks;
                                for (var i = 1; i <= num; i++)
                                {
                                    foreach (var w in LinkedDeviceList.Where(lkr => lkr.PjLayoutID == (contents.PjLayoutInfo.PjLayoutNumS - i + 1).ToString() + "0" + contents.PjLayoutInfo.PjLayoutNumH.ToString() + contents.PjLayoutInfo.PjLayoutNumV.ToString()).ToList())
                                    {
                                        LinkedToDeviceDel(w);
                                    }
                                }
                                contents.PjLayoutInfo.PjLayoutNumS = Stacks;
                                pjLayoutBeginId = createPjLayout(null);
                            }
                            // Every accepted grid change ends the same way. It recomputes aligned
                            // data and redraws from the new begin ID with the removed links. It
                            // sends the canvas size only when `createPjLayout` returned a non-zero
                            // ID, reloads devices and announces the stack update.
                            transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);
                            sendDrawDeviceCommand_Rect(pjLayoutBeginId, removedLinks);
                            if (pjLayoutBeginId != 0)
                            {
                                var pint = new Point(HorUnits, VerUnits);
                                WeakReferenceMessenger.Default.Send<object, string>(pint, MessageToken.UpdateCanvasHW);
                            }
                            LoadDeviceList();
                            CheckEnablePixel();
                            DeviceShowHide(null);
                            IsInit = true;

                            IsEnabledPlacement = Utilities.Utilities.isContentAreaPlacementContiune(contents.PjLayoutInfo.PjLayoutList);

                            IsInit = false;
                            WeakReferenceMessenger.Default.Send(contents.ObjId, MessageToken.ContentsProjectorUpdateStack);
                        }
                        // Camera state is cleared for the grid cases even when the change was
                        // rolled back.
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                        break;
                    case "OverlapHorNum":
                        // Both percentage values are stored. Each enabled axis also gets a pixel
                        // value: percent / 100 × the first layout's size, rounded to 0 decimals
                        // (10 % of 1920 is 192); a disabled axis gets 0. `IsInit` keeps the pixel
                        // writes from re-entering the pixel cases. The first layout must exist.
                        contents.PjLayoutInfo.BlendingX = OverlapHorNum;
                        contents.PjLayoutInfo.BlendingY = OverlapVerNum;
                        IsInit = true;
                        if (IsEnablePixelH)
                        {
                            OverlapHorNumPixel = Utilities.Utilities.GetNumberDouble(OverlapHorNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 0);
                        }
                        else
                        {
                            OverlapHorNumPixel = 0;
                        }
                        if (IsEnablePixelV)
                        {
                            OverlapVerNumPixel = Utilities.Utilities.GetNumberDouble(OverlapVerNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 0);
                        }
                        else
                        {
                            OverlapVerNumPixel = 0;
                        }
                        IsInit = false;
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                        break;
                    // Same steps as the horizontal case, so editing either percentage recomputes
                    // the pixels for both axes.
                    case "OverlapVerNum":
                        contents.PjLayoutInfo.BlendingX = OverlapHorNum;
                        contents.PjLayoutInfo.BlendingY = OverlapVerNum;
                        IsInit = true;
                        if (IsEnablePixelH)
                        {
                            OverlapHorNumPixel = Utilities.Utilities.GetNumberDouble(OverlapHorNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 0);
                        }
                        else
                        {
                            OverlapHorNumPixel = 0;
                        }
                        if (IsEnablePixelV)
                        {
                            OverlapVerNumPixel = Utilities.Utilities.GetNumberDouble(OverlapVerNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 0);
                        }
                        else
                        {
                            OverlapVerNumPixel = 0;
                        }
                        IsInit = false;
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                        break;
                    case "OverlapHorNumPixel":
                        // Pixels convert back to percentages: pixel / first layout size, rounded
                        // to 3 decimals, times 100. Example: 100 / 1920 gives 0.052, so 5.2.
                        // `IsInit` stops the percentage cases from recomputing the pixels.
                        contents.PjLayoutInfo.BlendingX_pixel = OverlapHorNumPixel;
                        contents.PjLayoutInfo.BlendingY_pixel = OverlapVerNumPixel;
                        IsInit = true;
                        OverlapHorNum = Utilities.Utilities.GetNumberDouble(OverlapHorNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 3) * 100;
                        OverlapVerNum = Utilities.Utilities.GetNumberDouble(OverlapVerNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 3) * 100;
                        IsInit = false;
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                        break;
                    case "OverlapVerNumPixel":
                        // Same conversion as the horizontal pixel case, so either pixel edit
                        // refreshes both percentages.
                        contents.PjLayoutInfo.BlendingX_pixel = OverlapHorNumPixel;
                        contents.PjLayoutInfo.BlendingY_pixel = OverlapVerNumPixel;
                        IsInit = true;
                        OverlapHorNum = Utilities.Utilities.GetNumberDouble(OverlapHorNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 3) * 100;
                        OverlapVerNum = Utilities.Utilities.GetNumberDouble(OverlapVerNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 3) * 100;
                        IsInit = false;
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                        break;
                    // Raising `HorUnits` here runs this handler again with `IsInit` false, so the
                    // grid case then does the column rework.
                    case "MinHorUnits":
                        if (HorUnits < MinHorUnits)
                        {
                            HorUnits = MinHorUnits;
                        }
                        successClaulate = false;
                        break;
                    // Stores the orientation on the contents, tells Unity, redraws, and resends
                    // the canvas size as columns × rows.
                    case "OrientationModeSelectIndex":
                        contents.Sim_orientationModeSelectIndex = OrientationModeSelectIndex;
                        NotifyUnityOrientationMode(ObjectId);
                        transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);
                        sendDrawDeviceCommand_Rect();
                        var canvasSize = new Point(HorUnits, VerUnits);
                        WeakReferenceMessenger.Default.Send<object, string>(canvasSize, MessageToken.UpdateCanvasHW);
                        break;
                    case "IsProjection":
                        IsProjectionChanged();
                        break;
                    // Any other property skips the Unity outline notify, though the total below is
                    // still recomputed.
                    default:
                        successClaulate = false;
                        break;
                }
                if (e.PropertyName != null)
                {
                    if (successClaulate)
                    {
                        NotifyUnityToContentsOutlineSim(ObjectId);
                    }
                }
                // The total cell count is written under `IsInit`, so its change event skips the
                // switch. Example: 3 columns × 2 rows × 2 stacks gives 12.
                IsInit = true;
                AllPjLayoutNum = HorUnits * VerUnits * Stacks;
                IsInit = false;
            }
        }
    }
}
