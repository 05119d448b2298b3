/*
 * Fills in and places a four-entry layout list on a contents object, and wraps two device queries.
 * UpdateFMPLayout stores the contents in _contents. It then runs createFMPLayout, which pads the
 * list with blank layouts, and getFreeDrawInfo, which gives each new layout the size of the last
 * sized layout, moves it one width to the right and writes the values back into the list.
 * GetFirmWareVersion and CheckCannotPlayHAPError share no state with these.
 */
using IIAService;
using Newtonsoft.Json.Linq;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.SingletonModel;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.Contents;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Windows;
using IIAWebApi.Interface;
using IIAWebApi.DataModel;
using System.Net.NetworkInformation;

namespace IIAWebApi.Service
{
    public class MediaProcService : IMediaProcService
    {
        /// <summary>
        /// Only UpdateFMPLayout sets this, so the layout helpers must run after it.
        /// </summary>
        private ContentsOutlineObject _contents = null;

        public void UpdateFMPLayout(ContentsOutlineObject contents)
        {
            _contents = contents;
            int addedCount = createFMPLayout();
            // The returned view-model list is not kept here; the call matters for the positions it
            // writes into the layout list.
            getFreeDrawInfo(addedCount);
        }

        private int createFMPLayout()
        {
            int addedCount = 0;
            int targetCount = 4;
            // Worked out before the size check, so a list of 1 gives 3 and a list of 6 gives -2;
            // getFreeDrawInfo treats anything under 1 as nothing to place.
            addedCount = targetCount - _contents.PjLayoutInfo.PjLayoutList.Count;

            if (_contents.PjLayoutInfo.PjLayoutList.Count < 4)
            {
                for (int i = _contents.PjLayoutInfo.PjLayoutList.Count; i < targetCount; i++)
                {
                    PjLayout pjLayout = new PjLayout();
                    pjLayout.ObjId = Guid.NewGuid().ToString();
                    pjLayout.ParentId = _contents.ObjId;
                    // Two-digit one-based position, e.g. index 1 becomes "02"; getFreeDrawInfo
                    // parses this back to choose which entry to update.
                    pjLayout.ObjName = $"{i + 1:00}";
                    pjLayout.Is3DObject = false;

                    // Adds exactly one empty device ID, so DevicseID[0] exists when
                    // getFreeDrawInfo reads it.
                    for (int x = 0; x < 1; x++)
                    {
                        pjLayout.DevicseID.Add("");
                    }
                    _contents.PjLayoutInfo.PjLayoutList.Add(pjLayout);
                }
            }

            return addedCount;
        }

        private List<PjLayoutViewModel> getFreeDrawInfo(int addedCount)
        {
            List<PjLayoutViewModel> list = new List<PjLayoutViewModel>();

            // Walks the last addedCount entries oldest first, e.g. addedCount 3 on a list of 4 visits indexes
            // 1, 2, 3; an addedCount of zero or less visits none.
            for (int remaining = addedCount; remaining > 0; remaining--)
            {
                int count = _contents.PjLayoutInfo.PjLayoutList.Count;
                PjLayout pjLayout = _contents.PjLayoutInfo.PjLayoutList[count - remaining];
                PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
                pjLayoutViewModel.PjLayoutID = pjLayout.ObjId;
                pjLayoutViewModel.PjLayoutName = pjLayout.ObjName;

                if (!string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                {
                    pjLayoutViewModel.PjlayoutDescription = getLinkedDeviceShowName(pjLayout.DevicseID[0]);
                }


                // Looked up again on every pass, so an entry that has just been given a size
                // becomes the reference for the next pass.
                PjLayout referenceLayout = getPjLayout(_contents.PjLayoutInfo.PjLayoutList);

                if (referenceLayout != null)
                {
                    pjLayoutViewModel.Width = referenceLayout.LayoutWidth;
                    pjLayoutViewModel.Height = referenceLayout.LayoutHeight;
                    // The new spot is the reference shifted right by one width, e.g. StartX 0 and
                    // width 1920 give Left 1920; Right and CenterPoint move by the same amount and
                    // the vertical values stay.
                    pjLayoutViewModel.Left = referenceLayout.StartX + referenceLayout.LayoutWidth;
                    pjLayoutViewModel.Top = referenceLayout.StartY;
                    pjLayoutViewModel.RotateAngle = referenceLayout.Rotation;
                    pjLayoutViewModel.Right = referenceLayout.EndX + referenceLayout.LayoutWidth;
                    pjLayoutViewModel.Bottom = referenceLayout.EndY;
                    pjLayoutViewModel.CenterPoint = new Point(referenceLayout.Center.X + referenceLayout.LayoutWidth, referenceLayout.Center.Y);
                    // Because ObjName is the one-based position, parsing it indexes the entry
                    // after the reference. Take a sized "01" at StartX 0 and width 1920 followed
                    // by three blank entries. Pass one writes index 1 at StartX 1920, pass two
                    // writes index 2 at 3840, and pass three writes index 3 at 5760. int.Parse
                    // throws if ObjName is not a number.
                    _contents.PjLayoutInfo.PjLayoutList[int.Parse(referenceLayout.ObjName)].LayoutWidth = pjLayoutViewModel.Width;
                    _contents.PjLayoutInfo.PjLayoutList[int.Parse(referenceLayout.ObjName)].LayoutHeight = pjLayoutViewModel.Height;
                    _contents.PjLayoutInfo.PjLayoutList[int.Parse(referenceLayout.ObjName)].StartX = pjLayoutViewModel.Left;
                    _contents.PjLayoutInfo.PjLayoutList[int.Parse(referenceLayout.ObjName)].StartY = pjLayoutViewModel.Top;
                    _contents.PjLayoutInfo.PjLayoutList[int.Parse(referenceLayout.ObjName)].Rotation = pjLayoutViewModel.RotateAngle;
                    _contents.PjLayoutInfo.PjLayoutList[int.Parse(referenceLayout.ObjName)].EndX = pjLayoutViewModel.Right;
                    _contents.PjLayoutInfo.PjLayoutList[int.Parse(referenceLayout.ObjName)].EndY = pjLayoutViewModel.Bottom;
                    _contents.PjLayoutInfo.PjLayoutList[int.Parse(referenceLayout.ObjName)].Center = pjLayoutViewModel.CenterPoint;
                    list.Add(pjLayoutViewModel);
                }
            }

            return list;
        }

        private string getLinkedDeviceShowName(string deviceID)
        {
            string showName = string.Empty;
            BaseObject baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(deviceID);

            if (baseObject != null)
            {
                // Only projectors and virtual projectors get a name; any other type, or an ID that
                // finds no object, yields the empty string.
                switch (baseObject.ObjType)
                {
                    case ObjectTypes.Projector:
                        showName = baseObject.ObjName;
                        break;
                    case ObjectTypes.VirtualProjector:
                        // A virtual projector is shown under its parent, e.g. parent "PJ1" and
                        // child "V1" give "PJ1 - V1".
                        showName = IIAController.Controller.MasterDataManager.Default.GetObject(baseObject.ParentId).ObjName + " - " + baseObject.ObjName;
                        break;
                }
            }

            return showName;
        }

        private PjLayout getPjLayout(List<PjLayout> PjLayoutList)
        {
            PjLayout pjLayout = null;

            // Scans from the end and returns the last layout whose width and height are both above
            // zero.
            for (int i = PjLayoutList.Count - 1; i >= 0; i--)
            {
                pjLayout = PjLayoutList[i];

                if (pjLayout.LayoutWidth > 0.0 && pjLayout.LayoutHeight > 0.0)
                {
                    return pjLayout;
                }
            }

            // Reached when no layout is sized: the loop has stopped on index 0, so the first entry
            // gets 1920 by 1080 in place and is returned; only an empty list returns null.
            if (pjLayout != null)
            {
                pjLayout.LayoutWidth = 1920.0;
                pjLayout.LayoutHeight = 1080.0;
            }

            return pjLayout;
        }




        public string GetFirmWareVersion(string fmpIp, string userId, string ntPassword, string pjPassword, uint portNo)
        {
            FmpDeviceControlService fmpDeviceControlService = new FmpDeviceControlService();
            string pszParamStr = "";
            VisualDeviceInfo[] pstuDevice = new VisualDeviceInfo[1];
            pstuDevice[0].szIpAddress = fmpIp;
            pstuDevice[0].portNo = portNo;
            if (pstuDevice[0].portNo == 0)
            {
                pstuDevice[0].portNo = portNo;
            }
            // One device is set up from the single entry, and the firmware query goes to its first
            // output.
            IIAFmpDevice setIIAFmpDevice = fmpDeviceControlService.SetupFmpDevice(1, pstuDevice, userId, ntPassword, pjPassword);
            fmpDeviceControlService.GetCustomCommandParamString(VisualProtocolTypes.VisProtocol_MIS, "FIRMWARE VERSION", "FIRMWARE VERSION", setIIAFmpDevice.IFmpOutputList[0], out pszParamStr);
            var result = pszParamStr;
            // The reply is held in result so it can be returned after the device is released and
            // the service disposed.
            fmpDeviceControlService.ReleaseFmpDevice(setIIAFmpDevice);
            fmpDeviceControlService.Dispose();
            return result;
        }

        public bool CheckCannotPlayHAPError(IList<PlaylistItemModel> playListItemLists, IList<FMPItemModel> fmpList)
        {
            bool isError = false;
            bool isHapDevice = false;
            bool isCannotPlayHAP = false;

            // Stops at the first playlist item whose content holds HAP video, so isCannotPlayHAP
            // ends true only if such an item exists.
            foreach (var playListItemList in playListItemLists)
            {
                isCannotPlayHAP = CmsHelper.PlayListContainHAPVideo(playListItemList.PlaylistContent.ContentsId);
                if (isCannotPlayHAP)
                {
                    break;
                }
            }

            foreach (var item in fmpList)
            {
                if (CmsHelper.IsSDMDevice(item.FmpObj))
                {
                    isHapDevice = true;
                    break;
                }
            }

            // An error needs both a HAP playlist item and an SDM device in fmpList; an empty list
            // on either side gives false.
            if (isHapDevice && isCannotPlayHAP)
            {
                isError = true;
            }

            return isError;
        }


    }
}
