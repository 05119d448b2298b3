/*
 * Drives a content area's projection-layout page. It keeps the area's list of projection areas
 * (PjLayoutList) in step with the unit-count properties in Free or Aligned mode, builds the rows
 * that link each area to an FMP output, and sends draw, link and delete messages through
 * WeakReferenceMessenger. Property setters funnel into OnPropertyChanged, which does nothing while
 * IsInit is true, so bulk reloads such as UpdateShowData, InitPageData and LayoutTypeChange can
 * assign many properties without triggering a rebuild for each one. Loaded builds the projector
 * registration rows and hooks their events, and UnLoaded unhooks them. Checked projectors collect
 * in ProjectorLinkedList, and UpdateProjectorIdToPJList maps them onto areas by position; commands
 * to the projectors run in parallel behind a progress dialog.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using LorviZa.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Service;
using IIAController.Controller;
using LorviZa.Views.Windows;
using LorviZa.Utilities;
using LorviZa.Controller;
using LorviZa.ViewModels.Messager;
using System.Threading.Tasks;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentsDeviceLayoutSectionViewModel : Common.BasePageViewModel
    {
        /// <summary>
        /// The area being edited, resolved from MasterDataManager by ObjectId. Most methods
        /// dereference it without a null check, so it must be set first, by the constructor or by
        /// UpdateShowData.
        /// </summary>
        private ContentsOutlineObject contents { get; set; }

        /// <summary>
        /// Registration rows whose projector is currently checked. Item_PropertyChanged adds and
        /// removes rows in the order they are checked, so readers sort it by ProjectorIndex before
        /// mapping it to areas.
        /// </summary>
        public ObservableCollection<ContentsAreaFmpForProjectorRegistrationModel> ProjectorLinkedList = new ObservableCollection<ContentsAreaFmpForProjectorRegistrationModel>();

        /// <summary>
        /// The FreeUnits value before the latest change, used to detect a decrease (for example 4
        /// to 3) in OnPropertyChanged. Loaded seeds it from PjLayoutNumH, InitPageData resets it to
        /// 1, and the FreeUnits handler refreshes it after every change.
        /// </summary>
        private int _oldFreeUnits;

        public ContentsDeviceLayoutSectionViewModel()
        {
            // The object is resolved only when the entry for ObjectId really is a
            // ContentsOutlineObject; otherwise contents stays null and UpdateShowData tries again
            // later.
            if (contents == null && MasterDataManager.Default.GetObject(ObjectId) is ContentsOutlineObject)
            {
                contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            }
        }

        #region Commnad

        [RelayCommand]
        public void Loaded(object? obj)
        {
            // Resets the shared page index to the first page each time this page loads.
            CommonGlobal.lastPageIndex = 0;
            bool isShowIcon = false;
            if (contents != null)
            {
                // Sends the current background-content id so the receiver can remove the
                // background drawn for this area before the areas are redrawn.
                WeakReferenceMessenger.Default.Send(contents.PjLayoutInfo.ContentsId, MessageToken.DeleteBaseContent);
            }
            if (contents != null && !contents.Is3DObject)
            {
                // Free-layout rectangles are redrawn only for 2D areas; a 3D area gets no layout
                // drawing here.
                sendDrawDeviceForFreeCommand(contents.PjLayoutInfo.PjLayoutList);
            }

            if (contents != null)
            {
                // Loaded always switches the area to Free layout, whatever type was stored. The
                // string "1" sent on UpdateAutoAdjustEnable goes with Free mode, and "0" goes with
                // Aligned mode elsewhere in this class.
                contents.PjLayoutInfo.LayoutType = PjLayoutTypes.Free;
                IsInit = false;
                IsFreeLayoutType = true;
                IsAlignLayoutType = false;
                CommonGlobal.IsAlignLayoutType = false;
                WeakReferenceMessenger.Default.Send("1", MessageToken.UpdateAutoAdjustEnable);
            }

            // The subscription is made before any rows are added, so every row added below is
            // hooked to Item_PropertyChanged by the CollectionChanged handler.
            this.ProjectorRegistrationItemSource.CollectionChanged += ProjectorRegistrationItemSource_CollectionChanged;
            // An empty list means this is the first load, and the rows are built from master data.
            // Otherwise the rows already exist from an earlier visit and only need their handlers
            // attached again.
            if (this.ProjectorRegistrationItemSource.Count == 0)
            {
                // Only objects of type Projector are kept; the foreach below casts each of them to
                // ProjectorObject.
                List<BaseObject> projectors = MasterDataManager.Default.AllObjectList(false).FindAll((x) => { return x.ObjType.Equals(ObjectTypes.Projector); });
                if (projectors != null && projectors.Count > 0)
                {
                    foreach (ProjectorObject projector in projectors)
                    {
                        ContentsAreaFmpForProjectorRegistrationModel projectorRegistration = new ContentsAreaFmpForProjectorRegistrationModel();
                        // The row is added before its fields are set, so it is already hooked.
                        // Setting IsProjectorChecked to true below then runs Item_PropertyChanged,
                        // which adds the row to ProjectorLinkedList and sets its linked area name.
                        this.ProjectorRegistrationItemSource.Add(projectorRegistration);

                        projectorRegistration.ObjectId = this.ObjectId;
                        projectorRegistration.ProjectorObjectId = projector.ObjId;
                        projectorRegistration.ProjectorIndex = projector.ObjNumId;
                        projectorRegistration.ProjectorName = projector.ObjName;
                        projectorRegistration.ProjectorModelName = projector.ProjectorInfo.DeviceName;

                        // A projector with no ParentId is not assigned to any area, so it can be
                        // picked.
                        if (string.IsNullOrEmpty(projector.ParentId))
                        {
                            projectorRegistration.IsProjectorEnableItem = true;
                        }
                        else
                        {
                            // A projector's ParentId holds the ObjId of a PjLayout. This finds the
                            // content area whose layout list contains that id, that is, the area
                            // the projector is assigned to.
                            var contentArea = MasterDataManager.Default.ContentAreaList(false)
                                            .FirstOrDefault(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(projector.ParentId)));

                            if (contentArea != null)
                            {
                                // The projector is assigned to this area: the row is checked, and
                                // the icon and the implement button are enabled.
                                if (contentArea.ObjId.Equals(this.ObjectId))
                                {
                                    projectorRegistration.IsProjectorEnableItem = true;
                                    projectorRegistration.IsProjectorChecked = true;
                                    isShowIcon = true;
                                    IsImplement = true;
                                }
                                else
                                {
                                    // The projector belongs to another area: the row is disabled
                                    // and shows that area's name. If no area matched, the row
                                    // keeps its default state.
                                    projectorRegistration.IsProjectorEnableItem = false;
                                    projectorRegistration.LinkedContentsAreaName = contentArea.ObjName;
                                }
                            }
                        }

                    }
                }

                if (contents != null)
                {
                    // Records the current unit count as the baseline for detecting a FreeUnits
                    // decrease.
                    this._oldFreeUnits = contents.PjLayoutInfo.PjLayoutNumH;
                }
            }
            else
            {
                // The rows were unhooked in UnLoaded, so each one is hooked again here. isShowIcon
                // becomes true if any row is already checked.
                foreach (ContentsAreaFmpForProjectorRegistrationModel item in this.ProjectorRegistrationItemSource)
                {
                    item.PropertyChanged += Item_PropertyChanged;
                    if (item.IsProjectorChecked && !isShowIcon)
                    {
                        isShowIcon = true;
                    }
                }

                // Projector numbers are hidden unless the page is being re-entered from auto
                // adjustment.
                if (!CommonGlobal.IsFromAutoAdjust)
                {
                    HideNumber();
                }
            }

            // This assignment can raise the IsAutomaticallyChecked branch of OnPropertyChanged,
            // which reads CommonGlobal.IsFromAutoAdjust. The flag is therefore cleared only on the
            // next line, after that branch has seen it.
            IsAutomaticallyChecked = isShowIcon;

            // The auto-adjust return flag is used by one load only.
            CommonGlobal.IsFromAutoAdjust = false;
        }

        [RelayCommand]
        public void UnLoaded()
        {
            // Detaches the collection handler and the handler on every row, which Loaded will
            // attach again, so the rows stay unhooked while the page is away.
            this.ProjectorRegistrationItemSource.CollectionChanged -= ProjectorRegistrationItemSource_CollectionChanged;
            foreach (ContentsAreaFmpForProjectorRegistrationModel item in this.ProjectorRegistrationItemSource)
            {
                item.PropertyChanged -= Item_PropertyChanged;
            }

            // Behind a progress dialog, every registered projector that has a controller gets its
            // test pattern turned off and its number hidden, all in parallel. Projectors without a
            // controller are skipped.
            ProgressBarWindow.ShowDialog(() =>
            {
                // en未疎明解消ISでは、非表示に処理を変更する。値を持つ必要が無い。
                Parallel.For(0, this.ProjectorRegistrationItemSource.Count, (i) =>
                {
                    var projector = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, this.ProjectorRegistrationItemSource[i].ProjectorObjectId);
                    if (projector != null)
                    {
                        projector.SetTestPattern("OFF");
                        projector.HideProjectorNumber();
                    }
                });

            });

        }

        /// <summary>
        /// Handler for the LayoutTypeChange message. It updates only the stored layout type, the
        /// shared flag and the auto-adjust enable message. It does not touch IsFreeLayoutType or
        /// IsAlignLayoutType and does not rebuild the area list. Strings other than the two known
        /// modes are ignored.
        /// </summary>
        public void SetLayoutType(string type)
        {
            switch (type)
            {
                case "FreeMode":
                    {
                        contents.PjLayoutInfo.LayoutType = PjLayoutTypes.Free;
                        CommonGlobal.IsAlignLayoutType = false;
                        WeakReferenceMessenger.Default.Send("1", MessageToken.UpdateAutoAdjustEnable);
                        break;
                    }
                case "AlignedMode":
                    {
                        contents.PjLayoutInfo.LayoutType = PjLayoutTypes.Aligned;
                        CommonGlobal.IsAlignLayoutType = true;
                        WeakReferenceMessenger.Default.Send("0", MessageToken.UpdateAutoAdjustEnable);
                        break;
                    }

            }

        }

        [RelayCommand]
        public void LayoutTypeChange(object? obj)
        {
            // A null parameter is ignored. Any other object is compared through ToString, so the
            // string command parameters "FreeMode" and "AlignedMode" select the branch.
            if (obj == null)
            {
                return;
            }
            string? type = obj.ToString();

            switch (type)
            {
                case "FreeMode":
                    {
                        //初期化
                        IsInit = true;
                        contents.PjLayoutInfo.LayoutType = PjLayoutTypes.Free;
                        IsInit = false;
                        IsFreeLayoutType = true;
                        IsAlignLayoutType = false;
                        CommonGlobal.IsAlignLayoutType = false;
                        WeakReferenceMessenger.Default.Send("1", MessageToken.UpdateAutoAdjustEnable);
                        break;
                    }
                case "AlignedMode":
                    {
                        //初期化
                        IsInit = true;
                        // Aligned mode starts as a single row that has as many columns as there
                        // were free areas. For example, FreeUnits 4 becomes a 4x1 grid with one
                        // stack and no overlap, and FreeUnits goes back to 1.
                        HorUnits = FreeUnits;
                        VerUnits = 1;
                        Stacks = 1;
                        OverlapHorNum = 0;
                        OverlapVerNum = 0;
                        FreeUnits = 1;
                        contents.PjLayoutInfo.LayoutType = PjLayoutTypes.Aligned;
                        IsInit = false;
                        // The mode flags are set after IsInit is cleared. updatePjLayout below
                        // reads them to choose the target area count and the row shape.
                        IsFreeLayoutType = false;
                        IsAlignLayoutType = true;
                        CommonGlobal.IsAlignLayoutType = true;
                        WeakReferenceMessenger.Default.Send("0", MessageToken.UpdateAutoAdjustEnable);
                        break;
                    }
            }

            // ここで、（仮）背景を非表示になる。
            if (!string.IsNullOrEmpty(contents.PjLayoutInfo.ContentsId))
            {
                contents.PjLayoutInfo.ContentsId = string.Empty;
                contents.PjLayoutInfo.ContentsType = 0;
                contents.PjLayoutInfo.ContentsStartX = 0;
                contents.PjLayoutInfo.ContentsStartY = 0;
                contents.PjLayoutInfo.ContentsLayoutWidth = 1920;
                contents.PjLayoutInfo.ContentsLayoutHeight = 1080;
                contents.PjLayoutInfo.ContentsRotation = 0;
                contents.PjLayoutInfo.ContentsEndX = 1920;
                contents.PjLayoutInfo.ContentsEndY = 1080;
                contents.PjLayoutInfo.ContentsCenter = new Point(contents.PjLayoutInfo.ContentsStartX + contents.PjLayoutInfo.ContentsLayoutWidth / 2, contents.PjLayoutInfo.ContentsStartY + contents.PjLayoutInfo.ContentsLayoutHeight / 2);
            }
            // Resizes the area list for the new mode, rebuilds the link rows and redraws. The
            // target count is FreeUnits in Free mode and HorUnits times VerUnits in Aligned mode.
            updatePjLayout();
        }

        [RelayCommand]
        public void FreeModeClick(object? obj)
        {
            // A confirmation is shown only while the page is in Free mode. Once Aligned is active,
            // the click passes through unchanged.
            if (IsAlignLayoutType)
            {
                return;
            }
            // The command parameter must be the click's RoutedEventArgs, because Cancel marks it
            // handled.
            RoutedEventArgs e = (RoutedEventArgs)obj!;
            var result = MessageBoxWindow.ShowDialog(null, "レイアウト情報を破棄して続行しますか?", "Alignモードに移行すると、Freeモードで設定した情報は失われてしまいます。", "OK", "Cancel");
            // OK sets the Aligned flag. Cancel clears it and marks the event handled, so the
            // control does not complete the switch.
            if (result.Value)
            {
                IsAlignLayoutType = true;
            }
            else
            {
                IsAlignLayoutType = false;
                e.Handled = true;
            }
        }

        [RelayCommand]
        public void InitPageData()
        {
            IsInit = true;
            // Every link row is cleared from the last to the first. Each LinkedToDeviceDel call
            // empties the row's slot, sends an unlink message for the old output and clears the
            // auto-adjust history.
            for (int i = LinkedDeviceList.Count() - 1; i > -1; i--)
            {
                ContentsDeviceLinkItem item = LinkedDeviceList[i];

                LinkedToDeviceDel(item);
            }
            // Setting FreeUnits to 0 while IsInit is true skips the FreeUnits handler. In Free
            // mode, the updatePjLayout call below then removes every area.
            FreeUnits = 0;

            // Every projector assigned to an area of this content area is unlinked through a
            // message, and each area's projector list is emptied.
            var childObjects = ((ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId)).PjLayoutInfo.PjLayoutList;
            foreach (var child in childObjects)
            {
                if(child.DevicseSubID.Count > 0)
                {
                    foreach(var id in child.DevicseSubID)
                    {
                        ProjectorLinkToContenArea linkProjector = new ProjectorLinkToContenArea();
                        linkProjector.ProjectorId = id;
                        linkProjector.LinkTo = false;
                        linkProjector.ContentAreaId = ObjectId;
                        WeakReferenceMessenger.Default.Send(linkProjector);
                    }
                    child.DevicseSubID.Clear();
                }
            }
            // In Free mode with FreeUnits at 0, createPjLayout removes all areas and returns a
            // negative count, which sendDrawDeviceCommand sends as DeletePjLayout.
            updatePjLayout();
            // Tells receivers how many areas remain, then asks them to delete this area's layout
            // drawing.
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<int>(contents.PjLayoutInfo.PjLayoutList.Count), MessageToken.DeleteBaseContents);
            WeakReferenceMessenger.Default.Send(ObjectId, MessageToken.DeletePjLayoutOne);
            // The layout information is replaced with a fresh instance, and contents is fetched
            // again from master data before the defaults are written.
            contents.PjLayoutInfo = new PjLayoutInformation();
            contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId); ;
            // The defaults are a 1x1 grid with one stack and no blending, so the loop below
            // creates exactly one area, named "01".
            contents.PjLayoutInfo.PjLayoutNumH = 1;
            contents.PjLayoutInfo.PjLayoutNumV = 1;
            contents.PjLayoutInfo.PjLayoutNumS = 1;
            contents.PjLayoutInfo.BlendingX = 0;
            contents.PjLayoutInfo.BlendingY = 0;

            int num = contents.PjLayoutInfo.PjLayoutNumV * contents.PjLayoutInfo.PjLayoutNumH;
            for (int i = 0; i < num; i++)
            {
                PjLayout tmpPjLayout = new PjLayout();
                tmpPjLayout.ObjId = Guid.NewGuid().ToString();
                tmpPjLayout.ObjName = (i + 1).ToString("00");
                tmpPjLayout.ParentId = ObjectId;

                contents.PjLayoutInfo.PjLayoutList.Add(tmpPjLayout);
            }

            // Both the unit count and its baseline return to 1 while IsInit is still true, so no
            // decrease is detected.
            FreeUnits = 1;
            _oldFreeUnits = 1;
            IsInit = false;
            IsAutomaticallyChecked = false;
            IsLinkedContentsChecked = false;
            // Unchecks each row that is visible, enabled and checked, and clears its projector's
            // ParentId. Unchecking runs Item_PropertyChanged, which removes the row from
            // ProjectorLinkedList and recounts LinkedNum.
            foreach(var item in this.ProjectorRegistrationItemSource)
            {
                if(item.IsShowLinkedContentsItem && item.IsProjectorEnableItem && item.IsProjectorChecked)
                {
                    item.IsProjectorChecked = false;
                    BaseObject projector = MasterDataManager.Default.GetObject(item.ProjectorObjectId);
                    projector.ParentId = string.Empty;
                }
            }
            // Reloads the page from the reset data. UpdateShowData manages IsInit itself.
            UpdateShowData(ObjectId);
            // Ends by forcing Free mode, which also rebuilds the rows and the drawing for the
            // single area.
            LayoutTypeChange("FreeMode");
        }

        [RelayCommand]
        public void LinkedToDevice(object? obj)
        {
            // The parameter is the link row whose LinkedDeviceId has just been changed in the UI,
            // so the new choice is already stored in the row.
            ContentsDeviceLinkItem item = (ContentsDeviceLinkItem)obj;
            // The row's PjLayoutID is an area ObjId. If no area of this content area matches it,
            // nothing is done.
            PjLayout? linkedPjInfo = getPjLayout(item.PjLayoutID);
            if (linkedPjInfo == null)
            {
                return;
            }
            // The device previously in this slot is kept so it can be unlinked below. Index must
            // be inside DevicseID, which transferPjLayoutToDR pads to the stack count.
            string deleteDeviceID = linkedPjInfo.DevicseID[item.Index];
            linkedPjInfo.DevicseID[item.Index] = item.LinkedDeviceId;

            string pjAreaName = string.Empty;
            DeviceInfoItem fmpDeviceInfo = new DeviceInfoItem();
            // The area's caption joins the display names of all non-empty slots, each followed by
            // CRLF. For example, two stacked outputs give "F1 - O1\r\nF1 - O2\r\n", and Trim then
            // removes the trailing break.
            foreach (string deviceID in linkedPjInfo.DevicseID)
            {
                if (!string.IsNullOrEmpty(deviceID))
                {
                    pjAreaName = pjAreaName + getLinkedDeviceShowName(deviceID) + "\r\n";
                }
            }
            // The area size comes from the device in the first slot. An empty first slot matches
            // the "---" entry, whose DeviceID is empty, so the width and height are left unset.
            if(linkedPjInfo.DevicseID.Count > 0)
            {
                fmpDeviceInfo = DeviceList.FirstOrDefault(x => x.DeviceID == linkedPjInfo.DevicseID[0]);
            }
            
            List<PjLayoutViewModel> pjlayoutViewModels = new List<PjLayoutViewModel>();
            PjLayoutViewModel pjlayout = new PjLayoutViewModel();
            pjlayout.PjLayoutID = item.PjLayoutID;
            pjlayout.PjlayoutDescription = pjAreaName.Trim();
            if (!string.IsNullOrEmpty(fmpDeviceInfo?.DeviceID))
            {
                pjlayout.Width = fmpDeviceInfo.ResolutionInfo.Width;
                pjlayout.Height = fmpDeviceInfo.ResolutionInfo.Height;
            }
            pjlayoutViewModels.Add(pjlayout);
            // Sends a one-element list so the receiver updates only this area's caption and size.
            WeakReferenceMessenger.Default.Send(pjlayoutViewModels, MessageToken.UpdatePjLayout);

            // An unlink message for the old output is sent first, then a link message for the new
            // one. The same message object is changed between the two sends, so each send must
            // finish before the next assignment.
            if (!string.IsNullOrEmpty(deleteDeviceID) || !string.IsNullOrEmpty(item.LinkedDeviceId))
            {
                FmpOutLinkToContenArea fmp = new FmpOutLinkToContenArea();
                fmp.ContentAreaId = ObjectId;
                if (!string.IsNullOrEmpty(deleteDeviceID))
                {
                    fmp.LinkTo = false;
                    fmp.FmpOutputId = deleteDeviceID;
                    WeakReferenceMessenger.Default.Send(fmp);
                }
                if (!string.IsNullOrEmpty(item.LinkedDeviceId))
                {
                    fmp.LinkTo = true;
                    fmp.FmpOutputId = item.LinkedDeviceId;
                    WeakReferenceMessenger.Default.Send(fmp);
                }
            }
            // Any change to the output assignment clears the recent geometry settings, three kinds
            // of auto-adjust history and every camera's grid-detection result.
            var controller = new AutoGeoEdgeblendingController();
            controller.ClearRecentlyGeoSetting(this.contents);
            controller.ClearAutoAdjustHistory(this.contents, AdjustDataTypes.ALL);
            controller.ClearAutoAdjustHistory(this.contents, AdjustDataTypes.GEO_INITALIZED_DATA);
            controller.ClearAutoAdjustHistory(this.contents, AdjustDataTypes.EB_DATA_WITHOUT_BLK);
            ClearAllCameraDetectResult();
        }

        public void LinkedToDeviceDel(object? obj)
        {
            ContentsDeviceLinkItem item = (ContentsDeviceLinkItem)obj;
            PjLayout? linkedPjInfo = getPjLayoutDel(item.PjLayoutID);
            if (linkedPjInfo == null)
            {
                return;
            }
            string deleteDeviceID = linkedPjInfo.DevicseID[item.Index];
            linkedPjInfo.DevicseID[item.Index] = "";

            string pjAreaName = string.Empty;
            DeviceInfoItem fmpDeviceInfo = new DeviceInfoItem();
            foreach (string deviceID in linkedPjInfo.DevicseID)
            {
                if (!string.IsNullOrEmpty(deviceID))
                {
                    pjAreaName = pjAreaName + getLinkedDeviceShowName(deviceID) + "\r\n";
                }
            }
            if (linkedPjInfo.DevicseID.Count > 0)
            {
                fmpDeviceInfo = DeviceList.FirstOrDefault(x => x.DeviceID == linkedPjInfo.DevicseID[0]);
            }

            List<PjLayoutViewModel> pjlayoutViewModels = new List<PjLayoutViewModel>();
            PjLayoutViewModel pjlayout = new PjLayoutViewModel();
            pjlayout.PjLayoutID = item.PjLayoutID;
            pjlayout.PjlayoutDescription = pjAreaName.Trim();
            if (!string.IsNullOrEmpty(fmpDeviceInfo?.DeviceID))
            {
                pjlayout.Width = fmpDeviceInfo.ResolutionInfo.Width;
                pjlayout.Height = fmpDeviceInfo.ResolutionInfo.Height;
            }
            pjlayoutViewModels.Add(pjlayout);
            WeakReferenceMessenger.Default.Send(pjlayoutViewModels, MessageToken.UpdatePjLayout);

            if (!string.IsNullOrEmpty(deleteDeviceID))
            {
                FmpOutLinkToContenArea fmp = new FmpOutLinkToContenArea();
                fmp.ContentAreaId = ObjectId;
                fmp.LinkTo = false;
                fmp.FmpOutputId = deleteDeviceID;
                WeakReferenceMessenger.Default.Send(fmp);
            }
            var controller = new AutoGeoEdgeblendingController();
            controller.ClearRecentlyGeoSetting(this.contents);
            controller.ClearAutoAdjustHistory(this.contents, AdjustDataTypes.ALL);
            controller.ClearAutoAdjustHistory(this.contents, AdjustDataTypes.GEO_INITALIZED_DATA);
            controller.ClearAutoAdjustHistory(this.contents, AdjustDataTypes.EB_DATA_WITHOUT_BLK);
            ClearAllCameraDetectResult();
        }
        #endregion

        #region OnOtherPropertyChanged
        protected override void OnPropertyChanging(PropertyChangingEventArgs e)
        {
            base.OnPropertyChanging(e);
            switch (e.PropertyName)
            {
                case nameof(HorUnits)
                    :
                case nameof(VerUnits)
                    :
                case nameof(Stacks):
                    {
                        horUnits = HorUnits;
                        verUnits = VerUnits;
                        stacks = Stacks;
                        break;
                    }
                default:
                    break;
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            int deleteNum = 0;
            if (!IsInit)
            {
                switch (e.PropertyName)
                {

                    case nameof(HorUnits):
                    case nameof(VerUnits):
                    case nameof(Stacks):
                        {
                            // Out-of-range values are reverted to the snapshot. For example,
                            // VerUnits 20 fails because of the 1..19 limit, and 10x10 with 1 stack
                            // fails because 100 is more than 99. The revert runs with IsInit true
                            // so it does not recurse.
                            if (!checkLayoutUnits())
                            {
                                IsInit = true;
                                HorUnits = horUnits;
                                VerUnits = verUnits;
                                Stacks = stacks;
                                IsInit = false;
                                return;
                            }

                            contents.PjLayoutInfo.PjLayoutNumH = HorUnits;
                            contents.PjLayoutInfo.PjLayoutNumV = VerUnits;
                            contents.PjLayoutInfo.PjLayoutNumS = Stacks;

                            // Only the horizontal and vertical counts change the number of areas.
                            // A Stacks change keeps the areas, but transferPjLayoutToDR pads or
                            // trims each area's device slots to the new stack count.
                            if (e.PropertyName == nameof(HorUnits) || e.PropertyName == nameof(VerUnits))
                            {
                                deleteNum = createPjLayout();
                            }

                            transferPjLayoutToDR(contents.PjLayoutInfo.PjLayoutList);
                            // The sign of deleteNum decides whether the drawing is rebuilt or
                            // areas are deleted; see sendDrawDeviceCommand.
                            sendDrawDeviceCommand(deleteNum);
                        }
                        break;
                    case nameof(FreeUnits):
                        {
                            // デクリース検知情報を非表示にする
                            if (FreeUnits < _oldFreeUnits && FreeUnits > 0)
                            {
                                var projectorList = ProjectorLinkedList.OrderBy(x => x.ProjectorIndex).ToList();

                                var childObjects = ((ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId)).PjLayoutInfo.PjLayoutList;
                                foreach (var child in childObjects)
                                {
                                    if (child.DevicseSubID.Count > 0)
                                    {
                                        foreach (var id in child.DevicseSubID)
                                        {
                                            ProjectorLinkToContenArea linkProjector = new ProjectorLinkToContenArea();
                                            linkProjector.ProjectorId = id;
                                            linkProjector.LinkTo = false;
                                            linkProjector.ContentAreaId = ObjectId;
                                            WeakReferenceMessenger.Default.Send(linkProjector);
                                        }
                                        child.DevicseSubID.Clear();
                                    }
                                }
                                for (int i = 0; i < projectorList.Count; i++)
                                {
                                    projectorList[i].IsProjectorChecked = false;
                                }
                            }
                            // The area list is resized only for a valid count (1..99) and only in
                            // Free mode.
                            if (checkLayoutUnits() && IsFreeLayoutType)
                            {

                                // For example, with PjLayoutNumH 5 and FreeUnits 3, number is 2,
                                // so the last two rows (Count-1 and Count-2) are unlinked before
                                // updatePjLayout removes their areas.
                                if (FreeUnits < contents.PjLayoutInfo.PjLayoutNumH)
                                {
                                    var listviewSource = this.LinkedDeviceList;
                                    var number = contents.PjLayoutInfo.PjLayoutNumH - FreeUnits;
                                    for (int i = 1; i <= number; i++)
                                    {
                                        ContentsDeviceLinkItem item = listviewSource[this.LinkedDeviceList.Count - i];
                                        LinkedToDeviceDel(item);
                                        
                                    }
                                }
                                updatePjLayout();
                                // The stored counts are updated after the resize. Free layout is
                                // always kept as a single row and a single stack.
                                contents.PjLayoutInfo.PjLayoutNumH = FreeUnits;
                                contents.PjLayoutInfo.PjLayoutNumV = 1;
                                contents.PjLayoutInfo.PjLayoutNumS = 1;
                            }
                            // The auto-adjust history and camera detection are cleared on every
                            // FreeUnits change, whether or not it passed the range check.
                            var controller = new AutoGeoEdgeblendingController();
                            controller.ClearRecentlyGeoSetting(this.contents);
                            controller.ClearAutoAdjustHistory(this.contents, AdjustDataTypes.ALL);
                            controller.ClearAutoAdjustHistory(this.contents, AdjustDataTypes.GEO_INITALIZED_DATA);
                            controller.ClearAutoAdjustHistory(this.contents, AdjustDataTypes.EB_DATA_WITHOUT_BLK);
                            ClearAllCameraDetectResult();
                            // The baseline follows each change, so the next change is compared
                            // with this value.
                            _oldFreeUnits = FreeUnits;
                            break;
                        }
                    // Overlap is stored as a percentage. The redraw uses the properties directly,
                    // and the values are then copied into the model as blending.
                    case nameof(OverlapHorNum)
                    :
                    case nameof(OverlapVerNum)
                        :
                        sendDrawDeviceCommand();
                        contents.PjLayoutInfo.BlendingX = OverlapHorNum;
                        contents.PjLayoutInfo.BlendingY = OverlapVerNum;
                        break;
                    case nameof(IsLinkedContentsChecked):
                        {
                            // When the filter is on, a row is shown only if it is unassigned
                            // ("---") or checked for this area. When the filter is off, every row
                            // is shown.
                            foreach (var item in ProjectorRegistrationItemSource)
                            {
                                if (IsLinkedContentsChecked)
                                {
                                    if (item.LinkedContentsAreaName.Equals("---") || item.IsProjectorChecked)
                                    {
                                        item.IsShowLinkedContentsItem = true;
                                    }
                                    else
                                    {
                                        item.IsShowLinkedContentsItem = false;
                                    }
                                }
                                else
                                {
                                    item.IsShowLinkedContentsItem = true;
                                }
                            }
                            break;
                        }
                    case nameof(IsAutomaticallyChecked):
                        {
                            // ===デクリースに...のチェックを外す時、投写割り当ての変化を非表示する===START=====
                            if (!IsAutomaticallyChecked && FreeUnits > 0)
                            {
                                var projectorList = ProjectorLinkedList.OrderBy(x => x.ProjectorIndex).ToList();

                                var childObjects = ((ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId)).PjLayoutInfo.PjLayoutList;
                                foreach (var child in childObjects)
                                {
                                    if (child.DevicseSubID.Count > 0)
                                    {
                                        foreach (var id in child.DevicseSubID)
                                        {
                                            ProjectorLinkToContenArea linkProjector = new ProjectorLinkToContenArea();
                                            linkProjector.ProjectorId = id;
                                            linkProjector.LinkTo = false;
                                            linkProjector.ContentAreaId = ObjectId;
                                            WeakReferenceMessenger.Default.Send(linkProjector);
                                        }
                                        child.DevicseSubID.Clear();
                                    }
                                }
                                for (int i = 0; i < projectorList.Count; i++)
                                {
                                    projectorList[i].IsProjectorChecked = false;
                                }
                            }
                            // ===デクリースに...のチェックを外す時、投写割り当ての変化を非表示する===END=====
                            if (!CommonGlobal.IsFromAutoAdjust)
                            {
                                HideNumber();
                            }
                                break;
                        }
                    default:
                        break;
                }

            }

        }
        #endregion

        #region Common
        /// <summary>
        /// Maps the checked projectors onto areas by position. The projectors are sorted by
        /// ProjectorIndex, and the i-th one goes to the i-th area. For example, indexes 3 and 1
        /// become 1 to area[0] and 3 to area[1]. The area list needs at least as many entries as
        /// there are linked projectors.
        /// </summary>
        public void UpdateProjectorIdToPJList()
        {
            List<ContentsAreaFmpForProjectorRegistrationModel> projectorList = ProjectorLinkedList.OrderBy(x => x.ProjectorIndex).ToList();
            var childObjects = ((ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId)).PjLayoutInfo.PjLayoutList;
            // Existing assignments are unlinked and cleared first, so each run starts from an
            // empty mapping.
            foreach (var child in childObjects)
            {
                if (child.DevicseSubID.Count > 0)
                {
                    foreach (var id in child.DevicseSubID)
                    {
                        ProjectorLinkToContenArea linkProjector = new ProjectorLinkToContenArea();
                        linkProjector.ProjectorId = id;
                        linkProjector.LinkTo = false;
                        linkProjector.ContentAreaId = ObjectId;
                        WeakReferenceMessenger.Default.Send(linkProjector);
                    }
                    child.DevicseSubID.Clear();
                }
            }
            if (projectorList.Count > 0)
            {
                for (int i = 0; i < projectorList.Count; i++)
                {
                    
                    PjLayout pjLayout = childObjects[i];
                    
                        // The projector's ParentId is set to the area's ObjId. Loaded and
                        // RefreshProjectorList use that link to find the area that owns the
                        // projector.
                        pjLayout.DevicseSubID.Add(projectorList[i].ProjectorObjectId);
                        BaseObject projectorObject = MasterDataManager.Default.GetObject(projectorList[i].ProjectorObjectId);
                        projectorObject.ParentId = pjLayout.ObjId;

                    ProjectorLinkToContenArea linkProjector = new ProjectorLinkToContenArea();
                    linkProjector.ProjectorId = projectorList[i].ProjectorObjectId;
                    linkProjector.LinkTo = true;
                    linkProjector.ContentAreaId = ObjectId;
                    WeakReferenceMessenger.Default.Send(linkProjector);
                }

            }


        }
        /// <summary>
        /// Handler for UpdateDeviceName: copies the current name from master data into the matching
        /// registration row. An id with no row is ignored.
        /// </summary>
        private void UpadataDivicesName(string objectId)
        {
            ContentsAreaFmpForProjectorRegistrationModel? projectorRegistration = ProjectorRegistrationItemSource.FirstOrDefault(x => x.ProjectorObjectId.Equals(objectId));
            BaseObject baseObject = MasterDataManager.Default.GetObject(objectId);
                if (projectorRegistration != null)
                {
                    projectorRegistration.ProjectorName = baseObject.ObjName;

                }
        }

        /// <summary>
        /// Handler for RefreshProjectorList: keeps the registration rows in step with projectors
        /// being added to or deleted from the device tree.
        /// </summary>
        private void RefreshProjectorList(UpdateDeviceTreeRefreshDeviceList deviceInfo)
        {
            ProjectorObject? projector = (ProjectorObject?)MasterDataManager.Default.GetObject(deviceInfo.DeviceObjId);
            if (deviceInfo.DeviceOperation.Equals(CommonEnum.DeviceOptionType.Delete))
            {
                ContentsAreaFmpForProjectorRegistrationModel? projectorRegistration = ProjectorRegistrationItemSource.FirstOrDefault(x => x.ProjectorObjectId.Equals(deviceInfo.DeviceObjId));
                if (projectorRegistration != null)
                {
                    // Removing the row raises CollectionChanged, which detaches its
                    // PropertyChanged handler.
                    ProjectorRegistrationItemSource.Remove(projectorRegistration);
                }
            }
            else if (deviceInfo.DeviceOperation.Equals(CommonEnum.DeviceOptionType.Add) && projector != null && !projector.Is3DObject)
            {
                ContentsAreaFmpForProjectorRegistrationModel projectorRegistration = new ContentsAreaFmpForProjectorRegistrationModel();
                // The add is marshalled to the UI thread through the dispatcher. The row is added
                // before its fields are set, so the checked assignment below runs
                // Item_PropertyChanged.
                Application.Current.Dispatcher.Invoke(() => { 
                    ProjectorRegistrationItemSource.Add(projectorRegistration);
                
                });

                projectorRegistration.ObjectId = this.ObjectId;
                projectorRegistration.ProjectorObjectId = projector.ObjId;
                projectorRegistration.ProjectorIndex = projector.ObjNumId;
                projectorRegistration.ProjectorName = projector.ObjName;
                projectorRegistration.ProjectorModelName = projector.ProjectorInfo.DeviceName;

                if (string.IsNullOrEmpty(projector.ParentId))
                {
                    projectorRegistration.IsProjectorEnableItem = true;
                }
                else
                {
                    var contentArea = MasterDataManager.Default.ContentAreaList(false)
                                    .FirstOrDefault(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(projector.ParentId)));

                    // The row is checked only when the owning area is this one. An owner
                    // elsewhere, or an owner that cannot be found, gives a disabled row that shows
                    // that area's name, or null.
                    if (contentArea != null && contentArea.ObjId.Equals(this.ObjectId))
                    {
                        projectorRegistration.IsProjectorEnableItem = true;
                        projectorRegistration.IsProjectorChecked = true;
                    }
                    else
                    {
                        projectorRegistration.IsProjectorEnableItem = false;
                        projectorRegistration.LinkedContentsAreaName = contentArea?.ObjName;
                    }
                }

                // If nothing is selected yet, the first enabled row becomes the selected
                // projector.
                var projectionEnableList = this.ProjectorRegistrationItemSource.Where(x => x.IsProjectorEnableItem).ToList();
                if (projectionEnableList != null && projectionEnableList.Count > 0)
                {
                    if (this.ProjectorSelectItem == null)
                    {
                        this.ProjectorSelectItem = projectionEnableList[0];
                    }
                }
            }
        }
        /// <summary>
        /// For every camera placed in this area that has an id, the camera's grid-detection state
        /// is cleared.
        /// </summary>
        private void ClearAllCameraDetectResult()
        {
            for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count(); i++)
            {
                string cameraId = contents.CamLayoutInfo.CamLayoutList[i].CameraID;
                if (!string.IsNullOrEmpty(cameraId))
                {
                    ClearDetectGridResult(cameraId);
                }
            }
        }

        private void ClearDetectGridResult(string cameraId)
        {
            // The content area linked to the camera may be a different one. All of its areas lose
            // their filters and effective-point ratio, and only the rows for this camera are
            // marked as not detected.
            var contentArea = MasterDataManager.Default.GetContentAreasByCameraId(cameraId);
            if (contentArea != null)
            {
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
        #endregion


        #region GetLayoutInfo
        /// <summary>
        /// Registers four message handlers keyed by token strings. OnDeactivated unregisters the
        /// same four, so any handler added here needs a matching removal there.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            WeakReferenceMessenger.Default.Register<PjLayoutViewModel, string>(this, MessageToken.ChangePJLayout, (o, m) =>
            {
                changePjLayout(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.LayoutTypeChange, (o, m) =>
            {
                SetLayoutType(m);
            });

            WeakReferenceMessenger.Default.Register<UpdateDeviceTreeRefreshDeviceList, string>(this, MessageToken.RefreshProjectorList, (o, m) =>
            {
                RefreshProjectorList(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<PjLayoutViewModel, string>(this, MessageToken.ChangePJLayout);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.LayoutTypeChange);
            WeakReferenceMessenger.Default.Unregister<UpdateDeviceTreeRefreshDeviceList, string>(this, MessageToken.RefreshProjectorList);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
        }

        public override void UpdateShowData(string objectId)
        {
            // IsInit stays true while the stored counts are copied into the properties, so none of
            // the assignments triggers a rebuild.
            IsInit = true;
            base.UpdateShowData(objectId);
            // The list of selectable outputs is refreshed before the rows are built, so row
            // choices resolve against current devices.
            LoadDeviceList();
            if (contents == null)
            {
                if (MasterDataManager.Default.GetObject(ObjectId) is ContentsOutlineObject)
                {
                    contents = (ContentsOutlineObject?)MasterDataManager.Default.GetObject(ObjectId);
                }
                else
                {
                    return;
                }
            }

            if (contents != null)
            {
                if (!contents.Is3DObject)
                {
                    var info = contents.PjLayoutInfo;
                    // Aligned layout restores the grid, stack and overlap values and draws the
                    // grid. Free layout sets FreeUnits to the number of existing areas and draws
                    // them at their stored positions.
                    if (info.LayoutType == PjLayoutTypes.Aligned)
                    {
                        HorUnits = info.PjLayoutNumH;
                        VerUnits = info.PjLayoutNumV;
                        Stacks = info.PjLayoutNumS;
                        OverlapHorNum = info.BlendingX;
                        OverlapVerNum = info.BlendingY;
                        IsAlignLayoutType = true;
                        IsFreeLayoutType = false;
                        CommonGlobal.IsAlignLayoutType = true;
                        sendDrawDeviceCommand();
                    }
                    else
                    {
                        FreeUnits = info.PjLayoutList.Count;
                        IsFreeLayoutType = true;
                        IsAlignLayoutType = false;
                        CommonGlobal.IsAlignLayoutType = false;
                        sendDrawDeviceForFreeCommand(info.PjLayoutList);
                    }

                    // The orientation list is rebuilt, and the selection always goes back to
                    // landscape at 0 degrees.
                    setOrientationList();
                    Orientation = new KeyValuePair<int, string>(0, "LandScape");
                    transferPjLayoutToDR(info.PjLayoutList);
                }
            }
            IsInit = false;
        }

        //接続先設定一覧取得
        private void transferPjLayoutToDR(List<PjLayout> pjLayoutList)
        {
            // Chooses the row shape by mode: one row per stack slot in Aligned mode, one row per
            // area in Free mode.
            if (IsFreeLayoutType)
            {
                transferPjLayoutToDRAtFree(pjLayoutList);
                return;
            }

            transferPjLayoutToDRAtAligned(pjLayoutList);
        }

        private void transferPjLayoutToDRAtAligned(List<PjLayout> pjLayoutList)
        {
            ObservableCollection<ContentsDeviceLinkItem> sources = new ObservableCollection<ContentsDeviceLinkItem>();


            // Sorts the model's list in place by name. The names are two-digit ("01", "02" and so
            // on), so string order equals numeric order up to 99.
            pjLayoutList.Sort((x, y) => x.ObjName.CompareTo(y.ObjName));
            foreach (PjLayout item in pjLayoutList)
            {
                //スタック数とデバイス数が合わない場合の修正
                if (item.DevicseID.Count > Stacks)
                {
                    for (int i = item.DevicseID.Count; i > Stacks; i--)
                    {
                        item.DevicseID.RemoveAt(i - 1);
                    }
                }
                else if (item.DevicseID.Count < Stacks)
                {
                    for (int i = item.DevicseID.Count; i < Stacks; i++)
                    {
                        item.DevicseID.Add(string.Empty);
                    }
                }

                for (int i = 0; i < Stacks; i++)
                {
                    ContentsDeviceLinkItem dr = new ContentsDeviceLinkItem();
                    dr.PjLayoutID = item.ObjId;
                    // An area with an empty name is shown as "01".
                    dr.ProjectionArea = string.IsNullOrEmpty(item.ObjName) ? "01" : item.ObjName;
                    dr.Index = i;
                    dr.LinkedDeviceId = item.DevicseID[i];
                    sources.Add(dr);
                }
            }

            // The whole collection is replaced rather than edited, so the bound list gets one
            // property change.
            LinkedDeviceList = sources;
        }

        private void transferPjLayoutToDRAtFree(List<PjLayout> pjLayoutList)
        {
            ObservableCollection<ContentsDeviceLinkItem> sources = new ObservableCollection<ContentsDeviceLinkItem>();

            pjLayoutList.Sort((x, y) => x.ObjName.CompareTo(y.ObjName));
            foreach (PjLayout item in pjLayoutList)
            {
                ContentsDeviceLinkItem dr = new ContentsDeviceLinkItem();
                dr.PjLayoutID = item.ObjId;
                dr.ProjectionArea = item.ObjName;
                dr.Index = 0;
                // Only the first slot is shown in Free mode. An area with no slots leaves the
                // row's device at its default.
                if (item.DevicseID.Count > 0)
                {
                    dr.LinkedDeviceId = item.DevicseID[0];
                }

                sources.Add(dr);
            }

            LinkedDeviceList = sources;
        }

        private void setOrientationList()
        {
            // Each key is the rotation in degrees that goes with the label.
            List<KeyValuePair<int, string>> values = new List<KeyValuePair<int, string>>();
            values.Add(new KeyValuePair<int, string>(0, "LandScape"));
            values.Add(new KeyValuePair<int, string>(180, "LandScape(Flipped)"));
            values.Add(new KeyValuePair<int, string>(90, "Portrait (Clockwise)"));
            values.Add(new KeyValuePair<int, string>(270, "Portrait (CounterClockwise)"));

            OrientationList = values;
        }


        /// <summary>
        /// Resets the Aligned inputs to a 1x1 grid with one stack and no overlap. When IsInit is
        /// false, each assignment runs through OnPropertyChanged.
        /// </summary>
        private void initAlignedModeData()
        {
            HorUnits = 1;
            VerUnits = 1;
            Stacks = 1;
            OverlapHorNum = 0;
            OverlapVerNum = 0;
        }


        /// <summary>
        /// Range check for the current mode. Aligned needs H and V in 1..19, Stacks in 1..6 and
        /// H*V*S at most 99 (19x5x1 = 95 passes, 10x10x1 = 100 fails). Free needs FreeUnits in
        /// 1..99.
        /// </summary>
        private bool checkLayoutUnits()
        {

            bool ret = false;
            if (IsAlignLayoutType)
            {
                if (HorUnits < 1 || HorUnits > 19)
                {
                    return ret;
                }

                if (VerUnits < 1 || VerUnits > 19)
                {
                    return ret;
                }

                if (Stacks < 1 || Stacks > 6)
                {
                    return ret;
                }

                if (HorUnits * VerUnits * Stacks > 99)
                {
                    ret = false;
                }
                else
                {
                    ret = true;
                }

            }
            else if (FreeUnits < 1 || FreeUnits > 99)
            {
                ret = false;
            }
            else
            {
                ret = true;
            }


            return ret;
        }

        private void sendDrawDeviceForFreeCommand(List<PjLayout> pjLayouts)
        {
            List<PjLayoutViewModel> pjLayoutViewModels = new List<PjLayoutViewModel>();

            // The shared mode flag is published before the message goes out, so receivers see the
            // current mode.
            CommonGlobal.IsAlignLayoutType = IsAlignLayoutType; 
            // Each area is copied into a view model with its stored position, size, rotation,
            // corners and center, and the list is sent as one RefershPjLayoutFree message.
            foreach (PjLayout item in pjLayouts)
            {
                
                PjLayoutViewModel pjLayout= new PjLayoutViewModel();
                pjLayout.PjLayoutID = item.ObjId;
                pjLayout.PjLayoutName = item.ObjName;
                pjLayout.PjlayoutDescription = item.PjlayoutDescription;
                pjLayout.Left = item.StartX;
                pjLayout.Top = item.StartY;
                pjLayout.Width = item.LayoutWidth;
                pjLayout.Height = item.LayoutHeight;
                pjLayout.RotateAngle = item.Rotation;
                pjLayout.IsAlignLayoutType = IsAlignLayoutType;
                pjLayout.Right = item.EndX;
                pjLayout.Bottom = item.EndY;
                pjLayout.CenterPoint = item.Center;
                pjLayoutViewModels.Add(pjLayout);

            }
            WeakReferenceMessenger.Default.Send(pjLayoutViewModels, MessageToken.RefershPjLayoutFree);

        }

        private void sendDrawBaseContentsCommand()
        {
            PjLayoutViewModel pjLayoutViewModel;

            // A background is created with default geometry if none exists yet; otherwise the
            // stored one is reused. The resource image path is attached in both cases.
            if (string.IsNullOrEmpty(contents.PjLayoutInfo.ContentsId))
            {
                pjLayoutViewModel = createBaseContents();
            }
            else
            {
                pjLayoutViewModel = getBaseContentsDrawInfo();
            }
            pjLayoutViewModel.ImagePath = imagePath;
            WeakReferenceMessenger.Default.Send(pjLayoutViewModel, MessageToken.RefershBaseContents);

        }
        private void sendDrawInitBaseContentsCommand()
        {
            // Runs only when a background exists. It resets the background to the default
            // 1920x1080 geometry, writes it back to the model and redraws it.
            if (!string.IsNullOrEmpty(contents.PjLayoutInfo.ContentsId))
            {
                PjLayoutViewModel pjLayoutViewModel = setInitBaseContentsDrawInfo();
                WeakReferenceMessenger.Default.Send(pjLayoutViewModel, MessageToken.RefershBaseContents);
            }
        }

        /// <summary>
        /// The sign of pjLayoutNum picks the message. A value of 0 or more redraws the whole grid
        /// in Aligned mode, or adds the last n areas in Free mode. A negative value is sent as is
        /// on DeletePjLayout. For example, Free 3 to 5 adds two areas, and 5 to 3 sends -2.
        /// </summary>
        private void sendDrawDeviceCommand(int pjLayoutNum=0)
        {
            List<PjLayoutViewModel> pjLayoutViewModels = new List<PjLayoutViewModel>();

            CommonGlobal.IsAlignLayoutType = IsAlignLayoutType;
            if (IsAlignLayoutType)
            {
                if (pjLayoutNum >= 0)
                {
                    pjLayoutViewModels = getAlignedDrawInfo();
                
                    WeakReferenceMessenger.Default.Send(pjLayoutViewModels, MessageToken.RefershPjLayout);
                    return;
                }
                if (pjLayoutNum < 0)
                {
                    WeakReferenceMessenger.Default.Send(new TransferValueMessage<int>(pjLayoutNum), MessageToken.DeletePjLayout);
                    return;
                }
            }
            else
            {
                if (pjLayoutNum >= 0)
                {
                    pjLayoutViewModels = getFreeDrawInfo(pjLayoutNum);
                    WeakReferenceMessenger.Default.Send(pjLayoutViewModels, MessageToken.AddPjLayout);
                    return;
                }
                if (pjLayoutNum < 0)
                {
                    WeakReferenceMessenger.Default.Send(new TransferValueMessage<int>(pjLayoutNum), MessageToken.DeletePjLayout);
                    return;
                }
            }
        }

        /// <summary>
        /// Copies the stored background geometry into a view model without changing the model.
        /// </summary>
        private PjLayoutViewModel getBaseContentsDrawInfo()
        {
            PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
            pjLayoutViewModel.PjLayoutID = contents.PjLayoutInfo.ContentsId;
            pjLayoutViewModel.ContentsType = contents.PjLayoutInfo.ContentsType;
            pjLayoutViewModel.Left = contents.PjLayoutInfo.ContentsStartX;
            pjLayoutViewModel.Top = contents.PjLayoutInfo.ContentsStartY;
            pjLayoutViewModel.Width = contents.PjLayoutInfo.ContentsLayoutWidth;
            pjLayoutViewModel.Height = contents.PjLayoutInfo.ContentsLayoutHeight;
            pjLayoutViewModel.RotateAngle = contents.PjLayoutInfo.ContentsRotation;
            pjLayoutViewModel.Right = contents.PjLayoutInfo.ContentsEndX;
            pjLayoutViewModel.Bottom = contents.PjLayoutInfo.ContentsEndY;
            pjLayoutViewModel.CenterPoint = contents.PjLayoutInfo.ContentsCenter;

            return pjLayoutViewModel;
        }

        private PjLayoutViewModel setInitBaseContentsDrawInfo()
        {
            PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
            pjLayoutViewModel.PjLayoutID = contents.PjLayoutInfo.ContentsId;
            pjLayoutViewModel.ContentsType = 0;
            pjLayoutViewModel.Left = 0;
            pjLayoutViewModel.Top = 0;
            pjLayoutViewModel.Width = 1920;
            pjLayoutViewModel.Height = 1080;
            pjLayoutViewModel.RotateAngle = 0;
            pjLayoutViewModel.ImagePath = imagePath;
            pjLayoutViewModel.Right = 1920;
            pjLayoutViewModel.Bottom = 1080;
            // (960, 540) is the center of the 1920x1080 default. The values are written back
            // below, so the model matches what is drawn.
            pjLayoutViewModel.CenterPoint = new Point(960, 540);

            contents.PjLayoutInfo.ContentsId = pjLayoutViewModel.PjLayoutID;
            contents.PjLayoutInfo.ContentsType = pjLayoutViewModel.ContentsType;
            contents.PjLayoutInfo.ContentsStartX = pjLayoutViewModel.Left;
            contents.PjLayoutInfo.ContentsStartY = pjLayoutViewModel.Top;
            contents.PjLayoutInfo.ContentsLayoutWidth = pjLayoutViewModel.Width;
            contents.PjLayoutInfo.ContentsLayoutHeight = pjLayoutViewModel.Height;
            contents.PjLayoutInfo.ContentsRotation = pjLayoutViewModel.RotateAngle;
            contents.PjLayoutInfo.ImagePath = pjLayoutViewModel.ImagePath;
            contents.PjLayoutInfo.ContentsEndX = pjLayoutViewModel.Right;
            contents.PjLayoutInfo.ContentsEndY = pjLayoutViewModel.Bottom;
            contents.PjLayoutInfo.ContentsCenter = pjLayoutViewModel.CenterPoint;

            return pjLayoutViewModel;
        }

        private List<PjLayoutViewModel> getAlignedDrawInfo()
        {
            List<PjLayoutViewModel> pjLayoutViewModels = new List<PjLayoutViewModel>();
            // Overlap is a percentage, and these are the step factors between neighbours. For
            // example, OverlapHorNum 20 gives 1 - 20/100 = 0.8, so column h starts at Width * h *
            // 0.8.
            double overlapHorNum = 1 - OverlapHorNum / 100;
            double overlapVerNum = 1 - OverlapVerNum / 100;

            for (int v = 0; v < VerUnits; v++)
            {
                for (int h = 0; h < HorUnits; h++)
                {
                    // Areas are numbered row by row from 1. For example, HorUnits 3, v 1, h 2
                    // gives 1*3 + 2 + 1 = 6, which is "06".
                    string strPjArea = (v * HorUnits + h + 1).ToString("00");
                    PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
                    PjLayout? pjLayout = contents.PjLayoutInfo.PjLayoutList.Find((o) => { return o.ObjName == strPjArea; });
                    if (pjLayout != null)
                    {
                        pjLayoutViewModel.PjLayoutID = pjLayout.ObjId;
                        pjLayoutViewModel.PjLayoutName = pjLayout.ObjName;
                        pjLayoutViewModel.IsAlignLayoutType = IsAlignLayoutType;
                        pjLayoutViewModel.Left = pjLayoutViewModel.Width * h * overlapHorNum;
                        pjLayoutViewModel.Top = pjLayoutViewModel.Height * v * overlapVerNum;
                        // Right and Bottom assume a fixed 1920x1080 area size measured from the
                        // computed top-left corner.
                        pjLayoutViewModel.Right = pjLayoutViewModel.Left + 1920;
                        pjLayoutViewModel.Bottom = pjLayoutViewModel.Top + 1080;
                        pjLayoutViewModel.CenterPoint = new Point((pjLayoutViewModel.Left + pjLayoutViewModel.Right) / 2, (pjLayoutViewModel.Top + pjLayoutViewModel.Bottom) / 2);
                    }


                    // Every link row for this area, one per stack slot, adds its device name to
                    // the caption on its own line.
                    var pjlayoutDR = this.LinkedDeviceList.ToList().FindAll((o) => { return o.ProjectionArea == strPjArea; });

                    if (pjlayoutDR.Count > 0)
                    {
                        foreach (var drPJLayout in pjlayoutDR)
                        {
                            if (string.IsNullOrEmpty(pjLayoutViewModel.PjlayoutDescription))
                            {
                                pjLayoutViewModel.PjlayoutDescription = getLinkedDeviceShowName(drPJLayout.LinkedDeviceId);
                            }
                            else
                            {
                                pjLayoutViewModel.PjlayoutDescription = pjLayoutViewModel.PjlayoutDescription + "\r\n" + getLinkedDeviceShowName(drPJLayout.LinkedDeviceId);

                            }
                        }
                    }

                    // A view model is added even when no area matches the name, in which case it
                    // carries only the caption.
                    pjLayoutViewModels.Add(pjLayoutViewModel);
                }
            }

            return pjLayoutViewModels;
        }


        private List<PjLayoutViewModel> getFreeDrawInfo(int num)
        {
            List<PjLayoutViewModel> pjLayoutViewModels = new List<PjLayoutViewModel>();
            // Takes the last |num| areas in list order. For example, with 5 areas and num 2 it
            // visits indexes 3 and 4.
            for (var n = Math.Abs(num); n > 0; n--)
            {
                var objNum = contents.PjLayoutInfo.PjLayoutList.Count;
                PjLayout tempPjLayout = contents.PjLayoutInfo.PjLayoutList[objNum - n];

                PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
                pjLayoutViewModel.PjLayoutID = tempPjLayout.ObjId;
                pjLayoutViewModel.PjLayoutName = tempPjLayout.ObjName;
                
                // The first slot must exist. createPjLayout gives every new area one empty slot in
                // Free mode.
                if (!string.IsNullOrEmpty(tempPjLayout.DevicseID[0]))
                {
                    pjLayoutViewModel.PjlayoutDescription = getLinkedDeviceShowName(tempPjLayout.DevicseID[0]);
                }

                // Each new area is placed one width to the right of the last area that already has
                // a size, with the same top, height and rotation.
                PjLayout pjLayout = getPjLayout(contents.PjLayoutInfo.PjLayoutList);
                pjLayoutViewModel.Width = pjLayout.LayoutWidth;
                pjLayoutViewModel.Height = pjLayout.LayoutHeight;
                pjLayoutViewModel.Left = pjLayout.StartX + pjLayout.LayoutWidth;
                pjLayoutViewModel.Top = pjLayout.StartY;
                pjLayoutViewModel.RotateAngle = pjLayout.Rotation;
                pjLayoutViewModel.Right = pjLayout.EndX + pjLayout.LayoutWidth;
                pjLayoutViewModel.Bottom = pjLayout.EndY;
                pjLayoutViewModel.CenterPoint = new Point(pjLayout.Center.X + pjLayout.LayoutWidth, pjLayout.Center.Y);

                // int.Parse of the reference name points at the entry after it; for example,
                // reference "03" at index 2 gives 3. That entry receives the shifted geometry, so
                // the next pass finds it as the last sized area and places the following area
                // further right.
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].LayoutWidth = pjLayoutViewModel.Width;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].LayoutHeight = pjLayoutViewModel.Height;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].StartX = pjLayoutViewModel.Left;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].StartY = pjLayoutViewModel.Top;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].Rotation = pjLayoutViewModel.RotateAngle;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].EndX = pjLayoutViewModel.Right;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].EndY = pjLayoutViewModel.Bottom;
                contents.PjLayoutInfo.PjLayoutList[int.Parse(pjLayout.ObjName)].Center = pjLayoutViewModel.CenterPoint;


                pjLayoutViewModels.Add(pjLayoutViewModel);
            }
            return pjLayoutViewModels;
        }

        private PjLayout getPjLayout(List<PjLayout> PjLayoutList)
        {
            PjLayout pjLayout = null;
            // Scans from the end for the first area with positive width and height. If the list is
            // non-empty but nothing is sized, the loop ends on index 0 and that element is
            // returned, so the 1920x1080 default applies only to an empty list.
            for (int i = PjLayoutList.Count - 1; i >= 0; i--)
            {
                pjLayout = PjLayoutList[i];
                if(pjLayout.LayoutWidth > 0 && pjLayout.LayoutHeight > 0)
                {
                    return pjLayout;
                }
            }
            if(pjLayout == null)
            {
                pjLayout = new PjLayout();
                pjLayout.LayoutWidth = 1920;
                pjLayout.LayoutHeight = 1080;
            }
            return pjLayout;
        }

        private PjLayoutViewModel createBaseContents()
        {
            PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
            // A new background gets a fresh GUID and the default geometry, with center (960, 540).
            // It is then read back through getBaseContentsDrawInfo.
            contents.PjLayoutInfo.ContentsId = Guid.NewGuid().ToString();
            contents.PjLayoutInfo.ContentsType = 0;
            contents.PjLayoutInfo.ContentsStartX = 0;
            contents.PjLayoutInfo.ContentsStartY = 0;
            contents.PjLayoutInfo.ContentsLayoutWidth = 1920;
            contents.PjLayoutInfo.ContentsLayoutHeight = 1080;
            contents.PjLayoutInfo.ContentsRotation = 0;
            contents.PjLayoutInfo.ContentsCenter = new Point(contents.PjLayoutInfo.ContentsStartX + contents.PjLayoutInfo.ContentsLayoutWidth / 2, contents.PjLayoutInfo.ContentsStartY + contents.PjLayoutInfo.ContentsLayoutHeight / 2);

            pjLayoutViewModel = getBaseContentsDrawInfo();

            return pjLayoutViewModel;
        }

        /// <summary>
        /// Brings the number of areas to the target (H*V in Aligned mode, FreeUnits in Free mode)
        /// and returns target minus the old count. For example, Aligned 3x2 with 4 areas adds "05"
        /// and "06" and returns 2; Free with 5 areas and target 3 removes the last two and returns
        /// -2.
        /// </summary>
        private int createPjLayout()
        {
            int deleteNum = 0;
            int num = 0;
            if (IsAlignLayoutType)
            {
                num = HorUnits * VerUnits;
            }
            else
            {
                num = FreeUnits;
            }

            deleteNum = num - contents.PjLayoutInfo.PjLayoutList.Count;
            if (contents.PjLayoutInfo.PjLayoutList.Count < num)
            {
                for (int i = contents.PjLayoutInfo.PjLayoutList.Count; i < num; i++)
                {
                    PjLayout tmpPjLayout = new PjLayout();
                    tmpPjLayout.ObjId = Guid.NewGuid().ToString();
                    tmpPjLayout.ParentId = contents.ObjId;
                    tmpPjLayout.ObjName = (i + 1).ToString("00");
                    tmpPjLayout.Is3DObject = false;

                    if (IsAlignLayoutType)
                    {
                        // A new Aligned area gets one empty slot per stack, and a new Free area
                        // gets exactly one.
                        for (int p = 0; p < Stacks; p++)
                        {
                            tmpPjLayout.DevicseID.Add(string.Empty);
                        }

                        contents.PjLayoutInfo.PjLayoutList.Add(tmpPjLayout);
                    }
                    else
                    {
                        for (int p = 0; p < 1; p++)
                        {
                            tmpPjLayout.DevicseID.Add(string.Empty);
                        }

                        contents.PjLayoutInfo.PjLayoutList.Add(tmpPjLayout);
                    }

                }

            }
            else if (contents.PjLayoutInfo.PjLayoutList.Count > num)
            {
                // Areas are removed from the end, so the remaining names stay consecutive from
                // "01".
                for (int i = contents.PjLayoutInfo.PjLayoutList.Count; i > num; i--)
                {
                    contents.PjLayoutInfo.PjLayoutList.RemoveAt(i - 1);
                }
            }

            if (IsFreeLayoutType)
            {
                foreach (var item in contents.PjLayoutInfo.PjLayoutList)
                {
                    // In Free mode every area is trimmed to its first slot. RemoveRange(1, Count -
                    // 1) needs each area to have at least one slot.
                    item.DevicseID.RemoveRange(1, item.DevicseID.Count - 1);
                }

            }

            return deleteNum;
        }

        /// <summary>
        /// Builds the label for a linked device. A projector shows its own name, and an FMP output
        /// shows "FMP name - output name", the same form as DeviceList entries. Unknown ids and
        /// other types give an empty string.
        /// </summary>
        private string getLinkedDeviceShowName(string deviceID)
        {
            string showName = string.Empty;
            var baseObject = MasterDataManager.Default.GetObject(deviceID);
            if (baseObject != null)
            {
                switch (baseObject.ObjType)
                {
                    case ObjectTypes.Projector:
                        {
                            showName = baseObject.ObjName;
                            break;
                        }
                    case ObjectTypes.FmpOutput:
                        {
                            showName = MasterDataManager.Default.GetObject(baseObject.ParentId).ObjName + " - " + baseObject.ObjName;
                            break;
                        }
                }
            }
            return showName;
        }


        /// <summary>
        /// Despite the parameter name, the value is matched against area ObjIds. The result is null
        /// when contents is not set or no area matches.
        /// </summary>
        private PjLayout? getPjLayout(string deviceID)
        {
            PjLayout? info = null;
            var objBase = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            if (contents != null)
            {
                info = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == deviceID);
            }

            return info;
        }
        

        private PjLayout? getPjLayoutDel(string deviceID)
        {
            PjLayout? info = null;
            var objBase = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            if (contents != null)
            {
                info = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == deviceID);
            }

            return info;
        }

        // 追加：接続先レイアウトを更新
        private void updatePjLayout()
        {
            int deleteNum = createPjLayout();
            transferPjLayoutToDR(contents.PjLayoutInfo.PjLayoutList);
            sendDrawDeviceCommand(deleteNum);
        }

        private void changePjLayout(PjLayoutViewModel msg)
        {
            var pj = this.PjLayouts.FirstOrDefault(o => o.PjLayoutID == msg.PjLayoutID);
        }

        #endregion
        #region Loaded
        //接続先設定一覧取得
        [RelayCommand]
        public void LoadDeviceList()
        {
            // Collects FMP objects owned by this area or by no area; their outputs are the
            // selectable devices.
            List<BaseObject> allFmpOutpus = MasterDataManager.Default.AllObjectList(false)
                      .FindAll(o => (o.ParentId == ObjectId || string.IsNullOrEmpty(o.ParentId)) && o.ObjType == ObjectTypes.Fmp);
            //用途クリア
            List<DeviceInfoItem> deleteList = new List<DeviceInfoItem>();

            // Named entries other than "---" are removed when none of the collected FMPs still
            // lists their id as an output. Removal happens after the loop, so the collection is
            // not changed while it is being iterated.
            for (int i = 0; i < DeviceList.Count(); i++)
            {
                var isExist = false;
                if (!string.IsNullOrEmpty(DeviceList[i].DeviceName) && !DeviceList[i].DeviceName.Equals("---"))
                {
                    foreach (var fmpDevice in allFmpOutpus)
                    {
                        if (fmpDevice is FmpObject)
                        {
                            var fmpDeviceInfo = (FmpObject)fmpDevice;
                            isExist = fmpDeviceInfo.FmpOutputs.Exists(x => x.Equals(DeviceList[i].DeviceID));
                            if (isExist)
                            {
                                break;
                            }
                        }

                    }
                    if (!isExist)
                    {
                        deleteList.Add(DeviceList[i]);
                    }
                }
            }
            for (int i = 0; i < deleteList.Count(); i++)
            {
                DeviceList.Remove(deleteList[i]);
            }

            foreach (var device in allFmpOutpus)
            {
                if (!DeviceList.ToList().Exists((o) => { return o.DeviceID == device.ObjId; }))
                {
                    if (device.ObjType == ObjectTypes.Projector)
                    {
                        DeviceInfoItem newDeviceInfo = new DeviceInfoItem();
                        newDeviceInfo.DeviceID = device.ObjId;
                        newDeviceInfo.DeviceName = device.ObjName;
                        newDeviceInfo.IsShow = true;
                        DeviceList.Add(newDeviceInfo);
                    }
                    else
                    {
                        FmpObject fmpObject = (FmpObject)device;
                        foreach (var outputId in fmpObject.FmpOutputs)
                        {
                            FmpOutput? fmpOutput = (FmpOutput?)MasterDataManager.Default.GetObject(outputId);
                            if (fmpOutput != null)
                            {
                                // Only outputs marked shown and with a non-negative index from
                                // GetFmpOutputIndex are offered.
                                if (fmpOutput.FmpInfo.IsShow)
                                {
                                    var showOutputIndex = GetFmpOutputIndex(fmpOutput.ObjId);
                                    if (showOutputIndex < 0)
                                    {
                                        continue;
                                    }
                                    var allOutputAreas = MasterDataManager.Default.ContentAreaList(false);
                                    var currentContent = allOutputAreas.FirstOrDefault(x => x.ObjId.Equals(ObjectId));
                                    // An output is offered if this area already uses it or is not
                                    // found in the content-area list, or if no area uses it at
                                    // all. Outputs used only by other areas are left out.
                                    var isLinkedAreatOutput = currentContent == null || currentContent.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j != null && j.Equals(outputId)));
                                    var isOtherAreaLinkedOutput = allOutputAreas.Any(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.DevicseID.Any(z => z != null && z.Equals(outputId))));
                                    if (isLinkedAreatOutput || !isOtherAreaLinkedOutput)
                                    {
                                        // The existence check keeps each output id in the list
                                        // only once across repeated loads.
                                        if (!DeviceList.ToList().Exists((o) => { return o.DeviceID == outputId; }))
                                        {
                                            DeviceInfoItem newDeviceInfo = new DeviceInfoItem();
                                            newDeviceInfo.DeviceID = outputId;
                                            newDeviceInfo.DeviceName = fmpObject.ObjName + " - " + fmpOutput.ObjName;
                                            newDeviceInfo.IsShow = true;
                                            newDeviceInfo.ResolutionInfo = fmpOutput.FmpInfo.ResolutionInfo;
                                            DeviceList.Add(newDeviceInfo);
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Outputs already chosen in a link row of this page are hidden, so each output can be
            // picked only once. The empty "---" entry is always shown.
            foreach (DeviceInfoItem item in this.DeviceList)
            {

                if (string.IsNullOrEmpty(item.DeviceID))
                {
                    item.IsShow = true;
                }
                else if (this.LinkedDeviceList.ToList().Exists((o) => { return o.LinkedDeviceId == item.DeviceID; }))
                {
                    item.IsShow = false;
                }
                else
                {
                    item.IsShow = true;
                }
            }
            // Guarantees an empty "---" choice at the top. It is inserted when the first entry has
            // an id, or added when the list is empty.
            if (DeviceList.Count > 0 && !string.IsNullOrEmpty(DeviceList[0].DeviceID))
            {
                DeviceInfoItem item = new DeviceInfoItem();
                item.DeviceID = string.Empty;
                item.DeviceName = "---";
                item.IsShow = true;
                DeviceList.Insert(0, item);
            }
            else if (DeviceList.Count == 0)
            {
                DeviceInfoItem item = new DeviceInfoItem();
                item.DeviceID = string.Empty;
                item.DeviceName = "---";
                item.IsShow = true;
                DeviceList.Add(item);
            }
        }
        #endregion

        #region Projector

        /// <summary>
        /// Aligned is the default until a load or mode change sets the flags.
        /// </summary>
        [ObservableProperty]
        private bool _isAlignLayoutType = true;

        [ObservableProperty]
        private bool _isFreeLayoutType;

        [ObservableProperty]
        private int _freeUnits = 1;

        /// <summary>
        /// Snapshot filled by OnPropertyChanging just before HorUnits, VerUnits or Stacks changes,
        /// and used to revert an invalid grid.
        /// </summary>
        private int horUnits;
        [ObservableProperty]
        private int _horUnits = 1;

        private int verUnits;
        [ObservableProperty]
        private int _verUnits = 1;

        private int stacks;
        [ObservableProperty]
        private int _stacks = 1;

        [ObservableProperty]
        private List<KeyValuePair<int, string>> _orientationList = new List<KeyValuePair<int, string>>();

        [ObservableProperty]
        private KeyValuePair<int, string> _orientation;

        /// <summary>
        /// Horizontal overlap as a percentage; 20 means neighbours overlap by 20%.
        /// </summary>
        [ObservableProperty]
        private double _overlapHorNum;

        [ObservableProperty]
        private double _overlapVerNum;

        /// <summary>
        /// One row per area slot. transferPjLayoutToDR replaces the whole collection.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ContentsDeviceLinkItem> _linkedDeviceList = new ObservableCollection<ContentsDeviceLinkItem>();

        /// <summary>
        /// Selectable outputs, with the empty "---" entry kept at index 0.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<DeviceInfoItem> _deviceList = new ObservableCollection<DeviceInfoItem>();


        [ObservableProperty]
        private ObservableCollection<PjLayoutViewModel> _pjLayouts = new ObservableCollection<PjLayoutViewModel>();

        /// <summary>
        /// One row per non-3D projector, each showing whether it is free, assigned here or assigned
        /// to another area.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ContentsAreaFmpForProjectorRegistrationModel> _projectorRegistrationItemSource = new ObservableCollection<ContentsAreaFmpForProjectorRegistrationModel>();

        #region 投景モード変更

        [RelayCommand]
        public void SelectionChanged()
        {
            // Among the enabled projectors, the selected one shows its number and the others hide
            // their numbers and show black. If nothing is selected, the first enabled row is used.
            // The number is ObjNumId % 100; for example, 123 shows 23.
            ProgressBarWindow.ShowDialog(() =>
          {
              // en未疎明解消ISでは、新しく選択した投景機にProjectorNumberでProjectorNumberの表示を行う
              var projectorList = this.ProjectorRegistrationItemSource.Where(x => x.IsProjectorEnableItem).ToList();
              Parallel.For(0, projectorList.Count, (i) =>
              {
                  var projector = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorList[i].ProjectorObjectId);
                  if (projector != null)
                  {
                      if (this.ProjectorSelectItem == null)
                      {
                          this.ProjectorSelectItem = projectorList[0];
                      }
                      if (projectorList[i].ProjectorObjectId.Equals(this.ProjectorSelectItem.ProjectorObjectId))
                      {
                          // ProjectorNumber
                          int projectorNumber = ((ProjectorObject)MasterDataManager.Default.GetObject(this.ProjectorSelectItem.ProjectorObjectId)).ObjNumId % 100;
                          // The number is not shown when returning from auto adjustment.
                          if (!CommonGlobal.IsFromAutoAdjust)
                          {
                              projector.ShowProjectorNumber(projectorNumber);
                          }
                      }
                      else
                      {
                          projector.HideProjectorNumber();
                          projector.SetTestPatternByName("Black");
                      }
                  }
              });

          });
        }

        #endregion
        [RelayCommand]
        public void DoImplement()
        {
            // Implementing the assignment resets the assigned projectors through ProjectorOff.
            ProjectorOff();
        }

        private void HideNumber()
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                // With the automatic option off, every registered projector shows black with its
                // number hidden. With it on, only the selected enabled projector shows its number.
                if (!IsAutomaticallyChecked)
                {
                    Parallel.For(0, this.ProjectorRegistrationItemSource.Count, (i) =>
                    {
                        var projector = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, this.ProjectorRegistrationItemSource[i].ProjectorObjectId);
                        if (projector != null)
                        {
                            projector.SetTestPattern("Black");
                            projector.HideProjectorNumber();
                        }
                    });

                }
                else
                {
                    // The list selection is cleared while the selected projector item is kept or
                    // defaulted to the first enabled row.
                    this.SelectIndex = -1;

                    var projectorList = this.ProjectorRegistrationItemSource.Where(x => x.IsProjectorEnableItem).ToList();
                    if (projectorList != null && projectorList.Count > 0)
                    {
                        if (this.ProjectorSelectItem == null)
                        {
                            this.ProjectorSelectItem = projectorList[0];
                        }
                    }
                    Parallel.For(0, projectorList.Count, (i) =>
                    {
                        var projector = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projectorList[i].ProjectorObjectId);
                        if (projector != null)
                        {
                            if (this.ProjectorSelectItem != null && !string.IsNullOrEmpty(this.ProjectorSelectItem.ProjectorObjectId) && projectorList[i].ProjectorObjectId.Equals(this.ProjectorSelectItem.ProjectorObjectId))
                            {
                                int projectorNumber = ((ProjectorObject)MasterDataManager.Default.GetObject(this.ProjectorSelectItem.ProjectorObjectId)).ObjNumId % 100;
                                projector.ShowProjectorNumber(projectorNumber);
                            }
                            else
                            {
                                projector.HideProjectorNumber();
                                projector.SetTestPatternByName("Black");
                            }
                        }
                    });


                }

            });
        }

        private void ProjectorOff()
        {
            var contentArea = contents;
            // When the standby check fails, the method returns and the completion message is not
            // shown.
            if (CheckStandbyStatus(contentArea))
            {
                ProgressBarWindow.ShowDialog(() =>
                {

                    List<Task> taskList = new List<Task>();
                    for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
                    {
                        if (contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count != 0)
                        {
                            for (int j = 0; j < contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count; j++)
                            {
                                // pjObjId is declared inside the loop body, so each task captures
                                // its own id.
                                var pjObjId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID[j].ToString();
                                if (!string.IsNullOrEmpty(pjObjId))
                                {
                                    taskList.Add(Task.Run(() =>
                                    {
                                        var projector = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                                        // Each assigned projector gets SetShutter(false) and test
                                        // pattern OFF in its own task. A missing controller is
                                        // skipped.
                                        projector?.SetShutter(false);
                                        projector?.SetTestPattern("OFF");
                                    }));
                                }
                            }
                        }
                    }

                    // Every shutter and pattern task must finish before the detailed reset in
                    // SetAllProjectorForFMPOff starts.
                    Task.WaitAll(taskList.ToArray());

                    SetAllProjectorForFMPOff(contentArea);
                });
            }
            else
            {
                return;
            }

            // The completion message is shown after the progress dialog closes.
            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.None, string.Empty, LanguageUtils.GetLanguageText("O_CA_EndProjectorPrepSettings"));
        }

        /// <summary>
        /// Each assigned projector gets its own task that resets gamma, dynamic contrast, zoom
        /// (100), shift and blanking (0), and turns geometry, edge blending and masking off. A
        /// projector with no controller is skipped. All tasks are awaited.
        /// </summary>
        private void SetAllProjectorForFMPOff(ContentsOutlineObject contentsOutlineObject)
        {
            List<Task> taskList = new List<Task>();
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                if (contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count != 0)
                {
                    for (int j = 0; j < contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count; j++)
                    {
                        var pjObjId = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseSubID[j].ToString();
                        var pjLayout = MasterDataManager.Default.GetObject(pjObjId);
                        var pjGeometrySetting = new Dictionary<string, object>();
                        taskList.Add(Task.Run(() =>
                        {
                            var projector = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);
                            if (projector == null)
                            {
                                return;
                            }
                            {
                                // Each task creates its own command objects, so parallel tasks
                                // never share them.
                                var setting = new IIAPjCmdValueSet();
                                var otherSettings = new IIAPjCmdValueSetOther[1];
                                var otherSetting = new IIAPjCmdValueSetOther();

                                // Within one task, setting and otherSetting are reused for each
                                // command in turn, so each value must be set just before its call.
                                setting.valueIdx = 2;//BLACK SENSE OFF
                                projector.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "GAMMA", "GAMMA", setting);

                                setting.valueIdx = 0;//DYNAMIC IRIS CONTROL OFF
                                projector.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "DYNAMIC CONTRAST", "DYNAMIC CONTRAST/IRIS", setting);

                                setting.valueIdx = 0;//DYNAMIC BLACK
                                projector.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "DYNAMIC CONTRAST NX", "DYNAMIC CONTRAST NX", setting);

                                setting.valueIdx = 0;//ZOOM
                                projector.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-MODE", setting);

                                setting.valueIdx = 0;//ZOOM
                                projector.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "ZOOM", "ZOOM-INTERLOCKED", setting);

                                otherSetting.Type = 1;
                                otherSetting.Value = 100;
                                otherSettings[0] = otherSetting;
                                projector.SetCustomCommandOther("ZOOM", "ZOOM-HORIZONTAL", otherSettings);

                                otherSetting.Type = 1;
                                otherSetting.Value = 100;
                                otherSettings[0] = otherSetting;
                                projector.SetCustomCommandOther("ZOOM", "ZOOM-VERTICAL", otherSettings);

                                otherSetting.Type = 1;
                                otherSetting.Value = 0;
                                otherSettings[0] = otherSetting;
                                projector.SetCustomCommandOther("SHIFT", "SHIFT-HORIZONTAL", otherSettings);

                                otherSetting.Type = 1;
                                otherSetting.Value = 0;
                                otherSettings[0] = otherSetting;
                                projector.SetCustomCommandOther("SHIFT", "SHIFT-VERTICAL", otherSettings);

                                otherSetting.Type = 1;
                                otherSetting.Value = 0;
                                otherSettings[0] = otherSetting;
                                projector.SetCustomCommandOther("BLANKING", "BLANKING-UPPER", otherSettings);

                                otherSetting.Type = 1;
                                otherSetting.Value = 0;
                                otherSettings[0] = otherSetting;
                                projector.SetCustomCommandOther("BLANKING", "BLANKING-LOWER", otherSettings);

                                otherSetting.Type = 1;
                                otherSetting.Value = 0;
                                otherSettings[0] = otherSetting;
                                projector.SetCustomCommandOther("BLANKING", "BLANKING-LEFT", otherSettings);

                                otherSetting.Type = 1;
                                otherSetting.Value = 0;
                                otherSettings[0] = otherSetting;
                                projector.SetCustomCommandOther("BLANKING", "BLANKING-RIGHT", otherSettings);

                                setting.valueIdx = 0;// Geometry Mode OFF
                                projector.SetGeometoryMode(setting);

                                setting.valueIdx = 0;// Edge Blending OFF
                                projector.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", setting);

                                setting.valueIdx = 0;// Edge Blending Mode OFF
                                projector.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", setting);

                                setting.valueIdx = 0;// Masking Mode OFF
                                projector.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "BLANKING", "CUSTOM MASKING", setting);
                            }
                            // After the reset, status is disabled and the task waits 500 ms. Then
                            // the selected projector shows its number (ObjNumId % 100) and the
                            // others show black.
                            projector.SetStatusEnable(false);
                            System.Threading.Thread.Sleep(500);
                            if (this.ProjectorSelectItem != null && this.ProjectorSelectItem.ProjectorObjectId == pjObjId)
                            {
                                int projectorNumber = ((ProjectorObject)MasterDataManager.Default.GetObject(this.ProjectorSelectItem.ProjectorObjectId)).ObjNumId % 100;
                                projector.ShowProjectorNumber(projectorNumber);
                            }
                            else
                            {
                                projector.SetTestPattern("Black");
                            }
                        }));
                    }
                }
            }

            // Blocks until every projector's reset task has finished.
            Task.WaitAll(taskList.ToArray());
        }

        /// <summary>
        /// Gathers the projectors assigned to the area's layout. It shows the standby error and
        /// returns false only when every code from CheckProjectorConnectedStatus is 0 and
        /// CheckPowerStatus returns true. With no projectors, All over an empty sequence is true,
        /// so the outcome then depends on CheckPowerStatus alone.
        /// </summary>
        private bool CheckStandbyStatus(ContentsOutlineObject contents)
        {
            bool ret = true;
            List<BaseObject> pjList = new List<BaseObject>();
            var contentArea = contents;

            List<BaseObject> allObjects = MasterDataManager.Default.AllObjectList(false);

            for (int i = 0; i < contentArea.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                if (contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count != 0)
                {
                    for (int j = 0; j < contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID.Count; j++)
                    {
                        var pjObjId = contentArea.PjLayoutInfo.PjLayoutList[i].DevicseSubID[j].ToString();
                        if (!string.IsNullOrEmpty(pjObjId))
                        {
                            var pjBaseObject = allObjects.FirstOrDefault(Item => Item.ObjId.Equals(pjObjId));
                            if (pjBaseObject != null)
                            {
                                pjList.Add(pjBaseObject);
                            }
                        }
                    }
                }
            }


            List<BaseObject> projectors = pjList;

            if (Utilities.Utilities.CheckProjectorConnectedStatus(projectors).All(x => x.Equals(0u)) && Utilities.Utilities.CheckPowerStatus(projectors))
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_AutoAdjust_StandbyErrorCode);
                ret = false;
            }
            return ret;
        }

        // 一つ選択。
        [ObservableProperty]
        private bool _isAutomaticallyChecked;

        // 連続名を含む。
        [ObservableProperty]
        private bool _isLinkedContentsChecked;

        /// <summary>
        /// Number of checked registration rows, recounted by Item_PropertyChanged after each check
        /// change.
        /// </summary>
        [ObservableProperty]
        private int _linkedNum;

        /// <summary>
        /// The registration row whose projector displays its number. Several methods default it to
        /// the first enabled row.
        /// </summary>
        [ObservableProperty]
        private ContentsAreaFmpForProjectorRegistrationModel _projectorSelectItem;

        [ObservableProperty]
        private int _selectIndex;

        /// <summary>
        /// True while at least one projector is checked. Item_PropertyChanged updates it after
        /// every recount, and Loaded sets it for projectors already assigned here.
        /// </summary>
        [ObservableProperty]
        private bool _isImplement;
        #region プロ状態追加

        /// <summary>
        /// Keeps the row handlers in step with the collection: rows added get Item_PropertyChanged,
        /// and rows removed lose it.
        /// </summary>
        private void ProjectorRegistrationItemSource_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if(e.NewItems != null)
            {
                foreach(var item in e.NewItems)
                {
                    ((ContentsAreaFmpForProjectorRegistrationModel)item).PropertyChanged += Item_PropertyChanged;
                }
            }

            if(e.OldItems != null)
            {
                foreach(var item in e.OldItems)
                {
                    ((ContentsAreaFmpForProjectorRegistrationModel)item).PropertyChanged -= Item_PropertyChanged;
                }
            }
        }

        private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName != null)
            {
                // Only IsProjectorChecked matters. Checking a row sets its area name to this area
                // and adds it to ProjectorLinkedList. Unchecking sets the name to "---", which the
                // IsLinkedContentsChecked filter treats as unassigned, clears the projector's
                // ParentId and removes the row from ProjectorLinkedList.
                if (e.PropertyName.Equals("IsProjectorChecked"))
                {
                    int linkNum = 0;
                    var value = sender as ContentsAreaFmpForProjectorRegistrationModel;
                    var projector = MasterDataManager.Default.GetObject(value.ProjectorObjectId);
                    if (value.IsProjectorChecked)
                    {
                        value.LinkedContentsAreaName = contents.ObjName;
                        ProjectorLinkedList.Add(value);
                    }
                    else
                    {
                        value.LinkedContentsAreaName = "---";
                        projector.ParentId = string.Empty;
                        ProjectorLinkedList.Remove(value);
                    }

                    // Recounts checked rows across the whole list. For example, three checked rows
                    // give LinkedNum 3 and IsImplement true, and zero gives false.
                    foreach (ContentsAreaFmpForProjectorRegistrationModel item in this.ProjectorRegistrationItemSource)
                    {
                        if (item.IsProjectorChecked)
                        {
                            linkNum = linkNum + 1;
                        }
                    }
                    LinkedNum = linkNum;
                    if (LinkedNum == 0)
                    {
                        IsImplement = false;
                    }
                    else
                    {
                        IsImplement = true;
                    }
                }
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// WPF pack URI of a resource image that is attached to the background content drawings.
        /// </summary>
        public string imagePath = "pack://application:,,,/Resources/geopro.png";
    }
}
