/*
 * Manages the projector layout of one content area object held in MasterDataManager. On page load,
 * Loaded and UpdateShowData pull the layout counts, overlap values and orientation from the
 * content's PjLayoutInfo. They then rebuild the device list and work out which overlap pixel
 * fields can be edited. LinkedToDeviceDel clears one projector from a layout slot and announces
 * the unlink through WeakReferenceMessenger. Other helpers build grid drawing data, drive every
 * projector's test pattern and send layout changes out through ContentAreaMsg. Many property
 * writes are bracketed by setting IsInit to true and back to false, and this bracketing is
 * repeated at each such write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using LorviZa.Views.Windows;
using GarvoLio.Data;
using IIAController;
using IIAController.Controller;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorLayoutPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Despite its parameter name, deviceID is looked up as a content object; any other object
        /// type, or no object, yields an empty list. Every projector found in any layout slot gets
        /// its ParentId set to that layout's ObjId, so the shared master-data objects are changed,
        /// not copied.
        /// </summary>
        private List<ProjectorObject> getAllProjectorByContentId(string deviceID)
        {
            List<ProjectorObject> lstPj = new List<ProjectorObject>();
            BaseObject obj = MasterDataManager.Default.GetObject(deviceID);
            if (obj is ContentsOutlineSimObject)
            {
                foreach (var pjLayoutTmp in ((ContentsOutlineSimObject)obj).PjLayoutInfo.PjLayoutList)
                {
                    foreach (var item in pjLayoutTmp.DevicseID)
                    {
                        BaseObject deviceObj = MasterDataManager.Default.GetObject(item);
                        if (deviceObj != null && deviceObj.ObjType == ObjectTypes.Projector)
                        {
                            deviceObj.ParentId = pjLayoutTmp.ObjId;
                            deviceObj.ObjType = ObjectTypes.Projector;
                            lstPj.Add((ProjectorObject)deviceObj);
                        }
                    }
                }

            }
            return lstPj;
        }

        /// <summary>
        /// obj must be a ContentsDeviceLinkItem, or the cast throws. The unlinked slot is set to an
        /// empty string rather than removed, so the Index positions of the other slots stay valid.
        /// </summary>
        public void LinkedToDeviceDel(object obj)
        {

            ContentsDeviceLinkItem contentsDeviceLinkItem = (ContentsDeviceLinkItem)obj;
            LoadDeviceList();

            PjLayout pjlayout = getPjLayoutDel(contentsDeviceLinkItem.PjLayoutID);
            if (pjlayout == null)
            {
                return;
            }

            // Kept before the slot is cleared, because the unlink message and the projector's
            // ParentId reset below need the id that was there.
            string oldDeviceId = pjlayout.DevicseID[contentsDeviceLinkItem.Index];

            pjlayout.DevicseID[contentsDeviceLinkItem.Index] = "";
            // Default size used when no device in the first slot can be resolved below.
            pjlayout.LayoutWidth = 1920d;
            pjlayout.LayoutHeight = 1080d;

            String Pjlayoutdescription = String.Empty;

            DeviceInfoItem devicetmp = new DeviceInfoItem();

            // The description lists the remaining linked devices' display names, one per line;
            // Trim drops the final CRLF.
            foreach (var item in pjlayout.DevicseID)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    Pjlayoutdescription += getLinkedDeviceShowName(item) + "\r\n";
                }
            }

            if (pjlayout.DevicseID.Count > 0)
            {
                // Size comes only from the device in slot 0; FirstOrDefault gives null when slot 0
                // is empty or unknown, which the check below handles.
                devicetmp = DeviceList.FirstOrDefault(x => x.DeviceID == (pjlayout.DevicseID[0]));
            }

            List<PjLayoutViewModel> listvm = new List<PjLayoutViewModel>();

            PjLayoutViewModel pjlayoutVM = new PjLayoutViewModel();
            pjlayoutVM.PjLayoutID = contentsDeviceLinkItem.PjLayoutID;
            pjlayoutVM.PjlayoutDescription = Pjlayoutdescription.Trim();

            if (devicetmp != null && !string.IsNullOrEmpty(devicetmp.DeviceID))
            {
                // A zero resolution falls back to 1920 x 1080 per axis, so a device reporting
                // width 0 and height 1200 gives 1920 x 1200.
                pjlayoutVM.Width = devicetmp.ResolutionInfo.Width != 0 ? devicetmp.ResolutionInfo.Width : 1920d;
                pjlayoutVM.Height = devicetmp.ResolutionInfo.Height != 0 ? devicetmp.ResolutionInfo.Height : 1080d;

                pjlayout.LayoutWidth = pjlayoutVM.Width;
                pjlayout.LayoutHeight = pjlayoutVM.Height;

                devicetmp.IsLinkDevice = false;
            }
            listvm.Add(pjlayoutVM);

            if (!string.IsNullOrEmpty(oldDeviceId))
            {
                // Sent with LinkTo false so that WeakReferenceMessenger subscribers learn this
                // projector left this content area.
                ProjectorLinkToContenArea msg = new ProjectorLinkToContenArea();
                msg.ContentAreaId = ObjectId;
                if (!string.IsNullOrEmpty(oldDeviceId))
                {
                    msg.LinkTo = false;
                    msg.ProjectorId = oldDeviceId;
                    WeakReferenceMessenger.Default.Send(msg);
                }

                ProjectorObject projectorObject = MasterDataManager.Default.ProjectorList.FirstOrDefault(x => x.ObjId.Equals(oldDeviceId));
                if (projectorObject != null)
                {
                    // Detaches the projector from the layout so that LoadedAllProjectorList treats
                    // it as unparented again.
                    projectorObject.ParentId = "";
                }
            }

            contents.BindingStates = (int)ContentsOutlineSimObject.PjLayoutBindingStates.Free;

            IsInit = true;
            // Placement availability is recomputed from the whole layout list, because one slot
            // has just become empty.
            IsEnabledPlacement = Utilities.Utilities.isContentAreaPlacementContiune(contents.PjLayoutInfo.PjLayoutList);
            IsInit = false;

            int num = 0;
            // The device list is reloaded after the unlink, so the count of linked devices
            // reflects the cleared slot.
            LoadDeviceList();
            foreach (var item in DeviceList)
            {
                if (item.IsLinkDevice)
                {
                    num++;
                }
            }
            RegPjLayoutNum = num;

            DeviceShowHide(null);

        }

        /// <summary>
        /// Finds a layout in the cached contents field by layout ObjId; the parameter holds a
        /// layout id, not a device id. Returns null when contents is null or no layout matches.
        /// </summary>
        private PjLayout getPjLayoutDel(string deviceID)
        {
            PjLayout pjlayout = null;
            ContentsOutlineSimObject obj = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(ObjectId);
            if (contents != null)
            {
                pjlayout = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == deviceID);
            }
            return pjlayout;
        }

        /// <summary>
        /// True only when HorUnits and VerUnits are each 1 to 99, Stacks is 1 to 6 and their
        /// product is at most 99. For example, 3 x 3 x 6 = 54 passes, while 5 x 5 x 4 = 100 fails.
        /// </summary>
        private bool checkLayoutUnits()
        {
            bool isLimit = false;
            if (HorUnits < 1 || HorUnits > 99)
                return isLimit;

            if (VerUnits < 1 || VerUnits > 99)
                return isLimit;

            if (Stacks < 1 || Stacks > 6)
                return isLimit;

            if (HorUnits * VerUnits * Stacks > 99)
            {
                isLimit = false;
            }
            else
            {
                isLimit = true;
            }

            return isLimit;
        }


        /// <summary>
        /// createPjLayout runs first so that the aligned transfer reads the rebuilt layout list.
        /// </summary>
        private void updatePjLayout()
        {

            createPjLayout(null);
            transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);

        }
        /// <summary>
        /// Same lookup as getPjLayoutDel: it matches layout ObjId within the cached contents and
        /// returns null when nothing matches.
        /// </summary>
        private PjLayout getPjLayout(string deviceID)
        {
            PjLayout pjlayout = null;
            ContentsOutlineSimObject obj = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(ObjectId);
            if (contents != null)
            {
                pjlayout = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == deviceID);
            }
            return pjlayout;
        }
        /// <summary>
        /// IsInit stays true for the whole refresh; the early return resets it when ObjectId is not
        /// a content area. updateObjectMsg is assigned here, and the Notify helpers below use it.
        /// </summary>
        public override void UpdateShowData(string objectId)
        {
            IsInit = true;
            base.UpdateShowData(objectId);
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<ContentAreaMsg>();

            if (contents == null)
            {
                if (MasterDataManager.Default.GetObject(ObjectId) is ContentsOutlineSimObject)
                {
                    contents = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(ObjectId);
                }
                else
                {
                    IsInit = false;
                    return;
                }
            }
            LoadDeviceList();
            PjLayoutInformation info = contents.PjLayoutInfo;

            // Layout(UR設定時に設定枚数で設定値を反映)
            if (HorUnits == 1)
            {
                // When a count already equals 1, it is first set to -1, so that the assignment
                // from info below is a change of value even if info also holds 1.
                HorUnits = -1;
            }
            if (VerUnits == 1)
            {
                VerUnits = -1;
            }
            if (Stacks == 1)
            {
                Stacks = -1;
            }

            HorUnits = info.PjLayoutNumH;
            VerUnits = info.PjLayoutNumV;
            Stacks = info.PjLayoutNumS;
            OverlapHorNum = info.BlendingX;
            OverlapVerNum = info.BlendingY;
            OverlapHorNumPixel = info.BlendingX_pixel;
            OverlapVerNumPixel = info.BlendingY_pixel;

            if (contents != null)
            {
                // Flat or circle content allows a single horizontal unit; other shapes need at
                // least two.
                if (contents.Sim_Transform_IsFlatOrCircle)
                {
                    MinHorUnits = 1;
                }
                else
                {
                    MinHorUnits = 2;
                }
            }

            if (contents != null)
            {
                OrientationModeSelectIndex = contents.Sim_orientationModeSelectIndex;
            }

            transferPjLayoutToDRAtAligned(info.PjLayoutList);

            // Runs after the aligned transfer, so that the rectangles drawn come from the layout
            // just transferred.
            sendDrawDeviceCommand_Rect(0);

            int num = 0;
            foreach (var item in DeviceList)
            {
                if (item.IsLinkDevice)
                {
                    num++;
                }
            }
            RegPjLayoutNum = num;

            // Total slot count; for example, 4 horizontal, 2 vertical and 1 stack gives 8.
            AllPjLayoutNum = HorUnits * VerUnits * Stacks;

            IsInit = false;

            IsInit = true;
            if (contents != null)
            {
                IsEnabledPlacement = Utilities.Utilities.isContentAreaPlacementContiune(contents.PjLayoutInfo.PjLayoutList);
            }
            IsInit = false;


            // The progress dialog is shown through the application dispatcher, so that it runs on
            // the UI thread with DeviceShowHide as its work.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    DeviceShowHide(null);
                });
            });
            OrientationModeChange(null);
        }

        /// <summary>
        /// Copies each model layout's position, size, rotation, edges and center into view models
        /// unchanged. It then sends the whole list under the RefershPjLayoutSim token; the global
        /// align flag is updated first.
        /// </summary>
        private void sendDrawDeviceForFreeCommand(List<Model.PjLayout> pjLayouts)
        {

            List<PjLayoutViewModel> listvm = new List<PjLayoutViewModel>();

            CommonGlobal.IsAlignLayoutType = IsAlignLayoutType;

            foreach (var item in pjLayouts)
            {
                PjLayoutViewModel pjlayoutVM = new PjLayoutViewModel();
                pjlayoutVM.PjLayoutID = item.ObjId;
                pjlayoutVM.PjLayoutName = item.ObjName;
                pjlayoutVM.PjlayoutDescription = item.PjlayoutDescription;

                pjlayoutVM.Left = item.StartX;
                pjlayoutVM.Top = item.StartY;
                pjlayoutVM.Width = item.LayoutWidth;
                pjlayoutVM.Height = item.LayoutHeight;
                pjlayoutVM.RotateAngle = item.Rotation;
                pjlayoutVM.IsAlignLayoutType = IsAlignLayoutType;

                pjlayoutVM.Right = item.EndX;
                pjlayoutVM.Bottom = item.EndY;
                pjlayoutVM.CenterPoint = item.Center;

                listvm.Add(pjlayoutVM);

            }

            WeakReferenceMessenger.Default.Send<List<PjLayoutViewModel>, string>(listvm, MessageToken.RefershPjLayoutSim);
        }
        /// <summary>
        /// Pixel overlap fields are enabled only when every layout slot is linked and all linked
        /// devices share one resolution. Otherwise both axes are disabled and their pixel values
        /// are zeroed.
        /// </summary>
        public void CheckEnablePixel()
        {
            int width = 0;
            int height = 0;

            var devices = contents.PjLayoutInfo.PjLayoutNumH * contents.PjLayoutInfo.PjLayoutNumV * contents.PjLayoutInfo.PjLayoutNumS;

            bool isDeviceValid = true;

            // Only items with a linked device count; the total must equal H x V x S before the
            // resolutions are compared.
            List<ContentsDeviceLinkItem> linkedDeviceListTemp = LinkedDeviceList.Where(x => !string.IsNullOrEmpty(x.LinkedDeviceId)).ToList();

            if (devices == linkedDeviceListTemp.Count())
            {
                for (int i = 0; i < devices; i++)
                {
                    // A linked id missing from DeviceList makes the whole set invalid, and the
                    // loop stops.
                    var deviceInfoItem = DeviceList.FirstOrDefault(x => x.DeviceID == (linkedDeviceListTemp[i].LinkedDeviceId));

                    if (deviceInfoItem == null)
                    {
                        isDeviceValid = false;
                        break;
                    }
                    // The first device sets the reference resolution; any later device that
                    // differs in width or height invalidates the set.
                    if (i == 0)
                    {
                        width = deviceInfoItem.ResolutionInfo.Width;
                        height = deviceInfoItem.ResolutionInfo.Height;
                    }
                    else
                    {
                        if (width != deviceInfoItem.ResolutionInfo.Width || height != deviceInfoItem.ResolutionInfo.Height)
                        {
                            isDeviceValid = false;
                            break;
                        }
                    }
                }

                if (isDeviceValid)
                {
                    if (contents.PjLayoutInfo.PjLayoutNumH > 1)
                    {
                        // The horizontal pixel overlap can be at most one device width. Its value
                        // is the overlap percentage applied to the first layout's width, rounded
                        // by GetNumberDouble with 0 digits.
                        MaxOverlapHorNumPixel = width;
                        IsEnablePixelH = true;
                        IsInit = true;
                        OverlapHorNumPixel = Utilities.Utilities.GetNumberDouble(OverlapHorNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 0);
                        IsInit = false;
                    }
                    else
                    {
                        // A single column has no horizontal overlap, so the pixel field is turned
                        // off and set to 0.
                        IsEnablePixelH = false;
                        IsInit = true;
                        OverlapHorNumPixel = 0;
                        IsInit = false;
                    }

                    if (contents.PjLayoutInfo.PjLayoutNumV > 1)
                    {
                        MaxOverlapVerNumPixel = height;
                        IsEnablePixelV = true;
                        IsInit = true;
                        OverlapVerNumPixel = Utilities.Utilities.GetNumberDouble(OverlapVerNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 0);
                        IsInit = false;
                    }
                    else
                    {
                        IsEnablePixelV = false;
                        IsInit = true;
                        OverlapVerNumPixel = 0;
                        IsInit = false;

                    }
                }
                else
                {
                    IsEnablePixelH = false;
                    IsEnablePixelV = false;
                    IsInit = true;
                    OverlapHorNumPixel = 0;
                    OverlapVerNumPixel = 0;
                    IsInit = false;
                }

            }
            else
            {
                IsEnablePixelH = false;
                IsEnablePixelV = false;
                IsInit = true;
                OverlapHorNumPixel = 0;
                OverlapVerNumPixel = 0;
                IsInit = false;
            }
        }

        /// <summary>
        /// Runs inside the progress dialog and drives every projector in AllProjectorList in
        /// parallel, so the calls to different controllers overlap in time. Ids with no
        /// ProjectorController are skipped.
        /// </summary>
        private void IsProjectionChanged()
        {

            ProgressBarWindow.ShowDialog(() =>
            {
                // While projecting, every projector shows a black pattern with its number hidden,
                // and only the selected device shows its name.
                if (IsProjection)
                {
                    Parallel.For(0, AllProjectorList.Count, i =>
                    {
                        ProjectorController pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, AllProjectorList[i].ObjId);
                        if (pjController != null)
                        {
                            pjController.HideProjectorNumber();
                            pjController.SetTestPatternByName("Black");
                            if (DeviceSelectItem != null && DeviceSelectItem.DeviceID.Equals(pjController.Objectid))
                            {
                                pjController.ShowName(DeviceSelectItem.DeviceNumId);
                            }
                        }
                    });
                }
                else
                {
                    Parallel.For(0, AllProjectorList.Count, i =>
                    {
                        ProjectorController pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, AllProjectorList[i].ObjId);
                        if (pjController != null)
                        {
                            // When projection ends, the test pattern is set to "OFF" and the
                            // numbers are hidden.
                            pjController.SetTestPattern("OFF");
                            pjController.HideProjectorNumber();
                        }
                    });
                }

            });
        }

        /// <summary>
        /// Projectors that are unparented or parented to one of this content's layouts. contents is
        /// read only for objects that have a ParentId, because the || short-circuits.
        /// </summary>
        private List<BaseObject> LoadedAllProjectorList()
        {
            return MasterDataManager.Default.AllObjectList(true).FindAll(x =>
                (string.IsNullOrEmpty(x.ParentId) || contents.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(x.ParentId))) && x.ObjType == ObjectTypes.Projector);
        }

        private void NotifyUnityOrientationMode(string objID)
        {
            // Skipped while isUnitySend is set; the same guard opens the other Notify helpers.
            if (isUnitySend)
            {
                return;
            }
            ContentAreaMsg contentAreaMsg =
                 CommunicationMsgManager.Default.GetMessage<LorviZa.CommunicationMsg.ContentAreaMsg>();
            // A new local object shadows the contents field, so only the orientation index is
            // sent, not the cached content.
            ContentsOutlineSimObject contents = new ContentsOutlineSimObject();
            contents.Sim_orientationModeSelectIndex = OrientationModeSelectIndex;
            // The completion callback is empty, so the result of the send is not examined.
            contentAreaMsg.UpdateOrientationModeWpf(ObjectId, contents, v => { });
        }

        private void NotifyUnityToLinkProjector(string contentObjid, string projectorId, int layoutIndex)
        {
            if (isUnitySend)
            {
                return;
            }
            // Sends the content's whole PjLayoutInfo rather than a single link.
            updateObjectMsg.LayoutProjectorByPjLayoutInfoWpf(contentObjid, contents.PjLayoutInfo, false, v => { });
        }

        private void NotifyUnityToLayoutProjectorUnLinkAll(string contentObjid)
        {
            if (isUnitySend)
            {
                return;
            }
            updateObjectMsg.LayoutProjectorUnLinkAllByContentIdWpf(contentObjid, v => { });

        }

        /// <summary>
        /// Builds one view model per grid cell, row by row, for HorUnits x VerUnits cells; stacks
        /// are not walked. A cell with no matching layout still adds an empty view model, so the
        /// list length always equals the cell count.
        /// </summary>
        private List<PjLayoutViewModel> getAlignedDrawInfo()
        {
            List<PjLayoutViewModel> pjLayoutViewModels = new List<PjLayoutViewModel>();
            double xUnit = 1 - OverlapHorNum / 100;
            double yUnit = 1 - OverlapVerNum / 100;
            for (int y = 0; y < VerUnits; y++)
            {
                for (int x = 0; x < HorUnits; x++)
                {
                    // Cell names are 1-based and two-digit. For example, y = 1, x = 2 with
                    // HorUnits = 3 gives 1*3 + 2 + 1 = 6, which becomes "06".
                    string strPjArea = (y * HorUnits + x + 1).ToString("00");
                    PjLayoutViewModel pjLayoutTmp = new PjLayoutViewModel();
                    Model.PjLayout pjLayoutModel = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjName == strPjArea);
                    if (pjLayoutModel != null)
                    {
                        pjLayoutTmp.PjLayoutID = pjLayoutModel.ObjId;
                        pjLayoutTmp.PjLayoutName = pjLayoutModel.ObjName;
                        pjLayoutTmp.PjLayoutNameHV = Utilities.Utilities.GetNameHV(pjLayoutModel.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                        pjLayoutTmp.IsAlignLayoutType = true;
                        // A zero layout size falls back to 1920 x 1080, the same default
                        // LinkedToDeviceDel uses.
                        pjLayoutTmp.Width = pjLayoutModel.LayoutWidth != 0 ? pjLayoutModel.LayoutWidth : 1920d;
                        pjLayoutTmp.Height = pjLayoutModel.LayoutHeight != 0 ? pjLayoutModel.LayoutHeight : 1080d;
                        // Each step to the next column moves by the tile width scaled by xUnit,
                        // which is 1 minus the overlap fraction, so neighbouring tiles overlap by
                        // that fraction.
                        pjLayoutTmp.Left = pjLayoutTmp.Width * x * xUnit;
                        pjLayoutTmp.Top = pjLayoutTmp.Height * y * yUnit;

                        pjLayoutTmp.Right = pjLayoutTmp.Left + (pjLayoutModel.LayoutWidth != 0 ? pjLayoutModel.LayoutWidth : 1920d);
                        pjLayoutTmp.Bottom = pjLayoutTmp.Top + (pjLayoutModel.LayoutHeight != 0 ? pjLayoutModel.LayoutHeight : 1080d);

                        pjLayoutTmp.CenterPoint = new Point((pjLayoutTmp.Left + pjLayoutTmp.Right) / 2, (pjLayoutTmp.Top + pjLayoutTmp.Bottom) / 2);

                    }

                    // Every linked device assigned to this cell name is added to the description,
                    // one name per line.
                    List<ContentsDeviceLinkItem> pjlayout = LinkedDeviceList.ToList().FindAll(o => o.ProjectionArea == strPjArea);
                    if (pjlayout.Count > 0)
                    {
                        foreach (var item in pjlayout)
                        {
                            if (string.IsNullOrEmpty(pjLayoutTmp.PjlayoutDescription))
                            {
                                pjLayoutTmp.PjlayoutDescription = getLinkedDeviceShowName(item.LinkedDeviceId);
                            }
                            else
                            {
                                pjLayoutTmp.PjlayoutDescription = pjLayoutTmp.PjlayoutDescription + "\r\n" + getLinkedDeviceShowName(item.LinkedDeviceId);

                            }
                        }
                    }

                    pjLayoutViewModels.Add(pjLayoutTmp);

                }
            }
            return pjLayoutViewModels;
        }

        /// <summary>
        /// Each ShowModel value 0, 1 or 2 sets a fixed width and height; any other value leaves
        /// both unchanged.
        /// </summary>
        private void UpdatePjLayoutWH()
        {
            if (CommonGlobal.ShowModel == 0)
            {
                width = 3840;
                height = 2160;
            }
            if (CommonGlobal.ShowModel == 1)
            {
                width = 2720;
                height = 1530;
            }
            if (CommonGlobal.ShowModel == 2)
            {
                width = 800;
                height = 900;
            }
        }

        #region Command

        /// <summary>
        /// RelayCommand generates LoadedCommand from this method; it refreshes the projector list,
        /// reloads the content data and forces the aligned layout type.
        /// </summary>
        [RelayCommand]
        public void Loaded(object obj)
        {
            AllProjectorList = LoadedAllProjectorList();

            IsInit = true;
            // Toggled off and then on, so that activation always goes through a false-to-true
            // change even if the page was already active.
            IsActive = false;
            IsActive = true;
            IsInit = false;

            #region 10_T0-3

            if (contents != null)
            {
                // UpdateShowData also reads the counts from PjLayoutInfo; H and V are then
                // assigned again from the same info.
                UpdateShowData(contents.ObjId);
                HorUnits = contents.PjLayoutInfo.PjLayoutNumH;
                VerUnits = contents.PjLayoutInfo.PjLayoutNumV;

                if (contents.Sim_Transform_IsFlatOrCircle)
                {
                    IsInit = true;
                    MinHorUnits = 1;
                    IsInit = false;
                }
                else
                {
                    if (MinHorUnits < 2)
                    {
                        MinHorUnits = 2;
                    }
                }
            }

            if (contents != null)
            {
                // Sends the content id under DeleteBaseContentSim before the layout type is set
                // below.
                WeakReferenceMessenger.Default.Send(contents.PjLayoutInfo.ContentsId, MessageToken.DeleteBaseContentSim);
            }

            if (contents != null)
            {
                // Loading always switches this content to the Aligned layout type, and the align
                // and free flags and the global flag are set to match.
                contents.PjLayoutInfo.LayoutType = PjLayoutTypes.Aligned;
                IsInit = false;
                IsFreeLayoutType = false;
                IsAlignLayoutType = true;

                CommonGlobal.IsAlignLayoutType = true;

                WeakReferenceMessenger.Default.Send("1", MessageToken.UpdateAutoAdjustEnable);
            }

            #endregion


            // Runs after UpdateShowData so that CheckEnablePixel compares resolutions against a
            // freshly loaded DeviceList.
            LoadDeviceList();
            //根据是否满足条件设置重叠幅的显示内容 Start
            CheckEnablePixel();
            //根据是否满足条件设置重叠幅的显示内容 End
            DeviceShowHide(null);

            IsInit = true;
            if (DeviceList != null && DeviceList.Count() > 0)
            {
                // Selects the first device by default, with IsInit raised around the assignment.
                DeviceSelectItem = DeviceList.First();
            }
            IsInit = false;
        }

        /// <summary>
        /// RelayCommand generates UnLoadedCommand from this method; it only clears IsActive, which
        /// Loaded turns back on.
        /// </summary>
        [RelayCommand]

        public void UnLoaded(object obj)
        {
            IsActive = false;
        }


        #endregion

    }
}
