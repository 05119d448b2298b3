/*
 * Keeps a content's projector grid, held in contents.PjLayoutInfo.PjLayoutList, in step with the
 * HorUnits × VerUnits setting, where each cell's area is named by a two-digit, row-major number
 * such as "01". Each area carries one device slot per stack, and transferPjLayoutToDRAtAligned
 * flattens those slots into LinkedDeviceList. getAlignedDrawInfo then turns the grid into
 * rectangles per cell, labelled from LinkedDeviceList, which sendDrawDeviceCommand_Rect broadcasts
 * through WeakReferenceMessenger. The edge-overlap setting is kept both as a percentage and as
 * pixels, and the two Notify methods turn it into blending percentages that they pass to
 * updateObjectMsg.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Common;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorLayoutPageViewModel : BasePageViewModel
    {
        #region function

        /// <summary>
        /// Stores the overlap as blending percentages on contents.PjLayoutInfo, then sends the
        /// layout to updateObjectMsg without handling a reply. While isUnitySend is set, nothing is
        /// computed or sent.
        /// </summary>
        public void NotifyUnityToContentsOutlineSim(string objID)
        {
            if (isUnitySend)
            {
                return;
            }
            ContentsOutlineSimObject model = new ContentsOutlineSimObject();

            // Both axes measure the overlap against the first area only, so an empty PjLayoutList
            // throws ArgumentOutOfRangeException.
            if (IsEnablePixelH)
            {
                // Pixel mode gives pixels over layout width as a ratio, scaled to percent: 192
                // pixels over a width of 1920 gives 0.1, stored as 10.
                contents.PjLayoutInfo.BlendingX_double = Utilities.Utilities.GetNumberDouble(OverlapHorNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 5) * 100;
            }
            else
            {
                // Percentage mode first turns the percentage into a pixel count (second argument
                // 0), then back into a percentage, so the stored value follows that pixel count:
                // 10% of 1920 gives 192, and 192 / 1920 × 100 gives 10 again.
                var pixelH = Utilities.Utilities.GetNumberDouble(OverlapHorNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 0);
                contents.PjLayoutInfo.BlendingX_double = Utilities.Utilities.GetNumberDouble(pixelH / contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 5) * 100;
            }

            if (IsEnablePixelV)
            {
                contents.PjLayoutInfo.BlendingY_double = Utilities.Utilities.GetNumberDouble(OverlapVerNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 5) * 100;
            }
            else
            {
                var pixelV = Utilities.Utilities.GetNumberDouble(OverlapVerNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 0);
                contents.PjLayoutInfo.BlendingY_double = Utilities.Utilities.GetNumberDouble(pixelV / contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 5) * 100;
            }

            model = contents;

            // Only the layout and camera info of contents is sent; the callback is empty.
            updateObjectMsg.UpdateLayoutWpf(objID, model.PjLayoutInfo, model.CamLayoutInfo, (v) =>
            {
            });

        }

        /// <summary>
        /// Same blending calculation as NotifyUnityToContentsOutlineSim, but sends through
        /// LayoutProjectorByPjLayoutInfoWpf and applies any configurations that come back.
        /// </summary>
        public void NotifyUnityToLayoutProjectorAll(string contentObjid, bool isLayout)
        {
            if (isUnitySend)
            {
                return;
            }

            if (IsEnablePixelH)
            {
                contents.PjLayoutInfo.BlendingX_double = Utilities.Utilities.GetNumberDouble(OverlapHorNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 5) * 100;
            }
            else
            {
                var pixelH = Utilities.Utilities.GetNumberDouble(OverlapHorNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 0);
                contents.PjLayoutInfo.BlendingX_double = Utilities.Utilities.GetNumberDouble(pixelH / contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 5) * 100;
            }

            if (IsEnablePixelV)
            {
                contents.PjLayoutInfo.BlendingY_double = Utilities.Utilities.GetNumberDouble(OverlapVerNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 5) * 100;
            }
            else
            {
                var pixelV = Utilities.Utilities.GetNumberDouble(OverlapVerNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 0);
                contents.PjLayoutInfo.BlendingY_double = Utilities.Utilities.GetNumberDouble(pixelV / contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 5) * 100;
            }

            updateObjectMsg.LayoutProjectorByPjLayoutInfoWpf(contentObjid, contents.PjLayoutInfo, isLayout, (v) =>
            {

                // A reply is used only if it is a two-element object array: object IDs first, then
                // their ConfigInformation values in the same order. Replies of any other shape are
                // ignored.
                if (v is object[])
                {
                    var vv = (object[])v;
                    if (vv.Length == 2)
                    {
                        // The loop runs over the ID array and indexes the config array by the same
                        // position. Each looked-up object is cast directly to GeneralObject, so a
                        // lookup of another type throws.
                        var JsonValue = (string[])vv[0];
                        var ArrayValue = (ConfigInformation[])vv[1];
                        for (int i = 0; i < JsonValue.Length; i++)
                        {
                            var tmp = (GeneralObject)MasterDataManager.Default.GetObject(JsonValue[i]);
                            tmp.ConfigInfo = ArrayValue[i];
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Resizes PjLayoutList to HorUnits × VerUnits. It returns the target count minus the count
        /// before resizing: positive when areas were added, negative when some were meant to be
        /// removed, zero when nothing changed. For example, a 3 × 2 grid over 4 areas returns 2 and
        /// appends areas "05" and "06".
        /// </summary>
        private int createPjLayout(List<ContentsDeviceLinkItem> delLinkedDeviceList = null)
        {
            int pjLayoutCount = 0;
            int subPjLayout = 0;
            pjLayoutCount = HorUnits * VerUnits;
            subPjLayout = pjLayoutCount - contents.PjLayoutInfo.PjLayoutList.Count;
            if (contents.PjLayoutInfo.PjLayoutList.Count < pjLayoutCount)
            {
                // New areas are named after their list position, get a 1920 × 1080 size and one
                // empty device slot per stack.
                for (int i = contents.PjLayoutInfo.PjLayoutList.Count; i < pjLayoutCount; i++)
                {
                    PjLayout newPjLayout = new Model.PjLayout();
                    newPjLayout.ObjId = Guid.NewGuid().ToString();
                    newPjLayout.ParentId = contents.ObjId;
                    newPjLayout.ObjName = (i + 1).ToString("00");
                    newPjLayout.ObjNameHV = Utilities.Utilities.GetNameHV(newPjLayout.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                    newPjLayout.Is3DObject = true;
                    newPjLayout.LayoutWidth = 1920;
                    newPjLayout.LayoutHeight = 1080;
                    for (int j = 0; j < Stacks; j++)
                    {
                        newPjLayout.DevicseID.Add(string.Empty);
                    }
                    contents.PjLayoutInfo.PjLayoutList.Add(newPjLayout);
                }
            }
            else if (contents.PjLayoutInfo.PjLayoutList.Count > pjLayoutCount)
            {
                // When link items to delete are given, the areas they point to are removed by
                // ObjId instead of trimming from the end. Several link items can name the same
                // area; once it is gone, later matches find nothing and Remove does nothing.
                if (delLinkedDeviceList != null && delLinkedDeviceList.Count > 0)
                {
                    for (int i = 0; i < delLinkedDeviceList.Count(); i++)
                    {
                        PjLayout delPjLayout = contents.PjLayoutInfo.PjLayoutList.Where(x => x.ObjId == delLinkedDeviceList[i].PjLayoutID).FirstOrDefault();
                        contents.PjLayoutInfo.PjLayoutList.Remove(delPjLayout);
                    }

                    // After removals by ID, every remaining area is renamed "01", "02", … in list
                    // order, so the names stay contiguous. The row/column names are recomputed
                    // from the current PjLayoutNumH and PjLayoutNumV.
                    for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count(); i++)
                    {
                        contents.PjLayoutInfo.PjLayoutList[i].ObjName = (i + 1).ToString("D2");
                        contents.PjLayoutInfo.PjLayoutList[i].ObjNameHV = Utilities.Utilities.GetNameHV(contents.PjLayoutInfo.PjLayoutList[i].ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                    }
                }
                else
                {
                    // Without a delete list, surplus areas are removed from the end of the list.
                    for (int i = contents.PjLayoutInfo.PjLayoutList.Count; i > pjLayoutCount; i--)
                    {
                        contents.PjLayoutInfo.PjLayoutList.RemoveAt(i - 1);
                    }
                }
            }


            return subPjLayout;
        }

        /// <summary>
        /// ObjNameHV属性缺省会出现对不上现象
        /// </summary>
        /// <param name="addDeviceProjectionAreaList"></param>
        /// <param name="pjLayoutHVS"></param>
        private int createPjLayout(List<string> addDeviceProjectionAreaList, List<int> pjLayoutHVS)
        {
            // Inserts new areas with the given names and renumbers existing areas so the old grid
            // lands in a wider one. pjLayoutHVS[0] is the old column count;
            // contents.PjLayoutInfo.PjLayoutNumH must already hold the new one. Example: going
            // from 2 to 3 columns with areas 01–04 and new names "03" and "06". Areas 01 and 02
            // stay. The new area takes "03" and the old 03 becomes 04. The old 04 now clashes, so
            // it becomes 05. "06" is appended last. The result is 01–06, and the return value is
            // 2.
            List<PjLayout> addPjlayoutList = new List<PjLayout>();
            List<PjLayout> pjLayoutList = new List<PjLayout>();
            int j = 0;
            for (int i = 0; i < addDeviceProjectionAreaList.Count; i++)
            {
                PjLayout newPjLayout = new Model.PjLayout();
                newPjLayout.ObjId = Guid.NewGuid().ToString();
                newPjLayout.ParentId = contents.ObjId;
                newPjLayout.ObjName = addDeviceProjectionAreaList[i];
                // The free number is computed from MasterDataManager's projector list on every
                // pass, together with the numbers of areas already created in this call.
                List<int> lstPjlayoutExistNums = IIACommonUtility.GetNumList(MasterDataManager.Default.ProjectorList);
                lstPjlayoutExistNums.AddRange(addPjlayoutList.Select(x => x.ObjNumId));
                newPjLayout.ObjNumId = IIACommonUtility.GetMaxNumWithVacancy(lstPjlayoutExistNums);
                newPjLayout.ObjNameHV = Utilities.Utilities.GetNameHV(newPjLayout.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                newPjLayout.Is3DObject = true;
                newPjLayout.LayoutWidth = 1920;
                newPjLayout.LayoutHeight = 1080;
                for (j = 0; j < Stacks; j++)
                {
                    newPjLayout.DevicseID.Add(string.Empty);
                }
                addPjlayoutList.Add(newPjLayout);
            }
            int k = 0;
            int n = 1;
            // All names must parse as integers (decimal.Parse and int.Parse throw otherwise), and
            // a pjLayoutHVS[0] of zero throws DivideByZeroException.
            for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                string contentsObjName = contents.PjLayoutInfo.PjLayoutList[i].ObjName;
                // n is the row factor for the shift. Any name up to the old column count gives b ≤
                // 1 and n = 2, so first-row and second-row names are both shifted by (new columns
                // − old columns) × 1. Third-row names are shifted by twice that, and so on.
                decimal a = decimal.Parse(contentsObjName);
                decimal b = a / pjLayoutHVS[0];
                if (b <= 1)
                {
                    n = (int)Math.Ceiling(b) + 1;
                }
                else
                {
                    n = (int)Math.Ceiling(b);
                }

                // An area whose name is not being inserted keeps it unless an area already placed
                // in this pass holds that name, as happens after an earlier area was shifted onto
                // it.
                if (!addDeviceProjectionAreaList.Contains(contentsObjName))
                {
                    if ((pjLayoutList.Where(x => x.ObjName.Equals(contentsObjName)).ToList().Count) > 0)
                    {
                        contents.PjLayoutInfo.PjLayoutList[i].ObjName = (int.Parse(contents.PjLayoutInfo.PjLayoutList[i].ObjName) + (contents.PjLayoutInfo.PjLayoutNumH - pjLayoutHVS[0]) * (n - 1)).ToString("D2");
                        contents.PjLayoutInfo.PjLayoutList[i].ObjNameHV = Utilities.Utilities.GetNameHV(contents.PjLayoutInfo.PjLayoutList[i].ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                        pjLayoutList.Add(contents.PjLayoutInfo.PjLayoutList[i]);
                    }
                    else
                    {
                        pjLayoutList.Add(contents.PjLayoutInfo.PjLayoutList[i]);
                    }
                }
                else
                {
                    // When a new area takes an existing name, the new area goes in first and the
                    // existing area is shifted by the row offset.
                    pjLayoutList.Add(addPjlayoutList[k]);
                    k++;
                    contents.PjLayoutInfo.PjLayoutList[i].ObjName = (int.Parse(contents.PjLayoutInfo.PjLayoutList[i].ObjName) + (contents.PjLayoutInfo.PjLayoutNumH - pjLayoutHVS[0]) * (n - 1)).ToString("D2");
                    contents.PjLayoutInfo.PjLayoutList[i].ObjNameHV = Utilities.Utilities.GetNameHV(contents.PjLayoutInfo.PjLayoutList[i].ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                    pjLayoutList.Add(contents.PjLayoutInfo.PjLayoutList[i]);
                }
            }
            // New areas not placed in the loop above are added here unless their name is already
            // taken. The loop starts at index k, so it assumes the first k new areas are the ones
            // already used.
            for (int i = k; i < addDeviceProjectionAreaList.Count; i++)
            {
                if (pjLayoutList.Where(x => x.ObjName.Equals(addDeviceProjectionAreaList[i])).ToList().Count <= 0)
                {
                    pjLayoutList.Add(addPjlayoutList[i]);
                }
            }

            // Sorts by numeric name, then replaces the list's contents in place rather than
            // swapping in a new list instance.
            pjLayoutList = pjLayoutList.OrderBy(x => int.Parse(x.ObjName)).ToList();
            contents.PjLayoutInfo.PjLayoutList.Clear();
            contents.PjLayoutInfo.PjLayoutList.AddRange(pjLayoutList);

            return addPjlayoutList.Count;
        }

        /// <summary>
        /// Rebuilds LinkedDeviceList from the given areas: one link item per area and stack index.
        /// For example, 2 areas with Stacks = 3 give 6 items with Index 0, 1, 2 for each area.
        /// </summary>
        private void transferPjLayoutToDRAtAligned(List<PjLayout> pjLayoutList)
        {
            ObservableCollection<ContentsDeviceLinkItem> LinkedDeviceList = new ObservableCollection<ContentsDeviceLinkItem>();
            // Sorts the caller's list in place by name as text. With two-digit names this matches
            // numeric order from 01 to 99.
            pjLayoutList.Sort((PjLayout x, PjLayout y) => { return x.ObjName.CompareTo(y.ObjName); });
            foreach (var n in pjLayoutList)
            {
                // The area's DevicseID list is trimmed or padded with empty IDs to exactly Stacks
                // entries, so the indexing by i below stays in range.
                if (n.DevicseID.Count > Stacks)
                {
                    for (int i = n.DevicseID.Count; i > Stacks; i--)
                    {
                        n.DevicseID.RemoveAt(i - 1);
                    }
                }
                else if (n.DevicseID.Count < Stacks)
                {
                    for (int i = n.DevicseID.Count; i < Stacks; i++)
                    {
                        n.DevicseID.Add(string.Empty);
                    }
                }

                for (int i = 0; i < Stacks; i++)
                {
                    ContentsDeviceLinkItem linkInfo = new ContentsDeviceLinkItem();
                    linkInfo.PjLayoutID = n.ObjId;
                    // An area with no name is listed under "01". The area's own ObjNameHV is also
                    // refreshed here as a side effect.
                    linkInfo.ProjectionArea = string.IsNullOrEmpty(n.ObjName) ? (1).ToString("00") : n.ObjName;
                    n.ObjNameHV = Utilities.Utilities.GetNameHV(n.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                    linkInfo.ProjectionAreaHV = n.ObjNameHV;
                    linkInfo.Index = i;
                    linkInfo.LinkedDeviceId = n.DevicseID[i];
                    LinkedDeviceList.Add(linkInfo);
                }
            }

            // Assigns a new collection instead of editing the old one, so anything bound to the
            // old collection instance will not see later changes.
            this.LinkedDeviceList = LinkedDeviceList;
        }

        private void sendDrawDeviceCommand(int pjLayoutNum = 0, List<ContentsDeviceLinkItem> delLinkedDeviceList = null)
        {

        }

        /// <summary>
        /// Recomputes area sizes through UpdatePjLayoutWH, then broadcasts the aligned rectangles
        /// with the RefershPjLayout_Rect token. pjLayoutNum follows createPjLayout's sign: a zero
        /// or positive value only triggers a redraw.
        /// </summary>
        private void sendDrawDeviceCommand_Rect(int pjLayoutNum = 0, List<ContentsDeviceLinkItem> delLinkedDeviceList = null)
        {
            UpdatePjLayoutWH();

            List<PjLayoutViewModel> drawInfors = new List<PjLayoutViewModel>();
            if (pjLayoutNum >= 0)
            {
                drawInfors = getAlignedDrawInfo(CommonGlobal.ShowModel);
                // send info to draw
                WeakReferenceMessenger.Default.Send(drawInfors, MessageToken.RefershPjLayout_Rect);
                return;
            }

            // For a negative count with no delete list, DeletePjLayout_Rect is sent first,
            // carrying the count, and the redraw follows. When link items were deleted, only the
            // redraw is sent.
            if (pjLayoutNum < 0)
            {
                if (delLinkedDeviceList != null && delLinkedDeviceList.Count() > 0)
                {
                    drawInfors = getAlignedDrawInfo(CommonGlobal.ShowModel);
                    // send info to draw
                    WeakReferenceMessenger.Default.Send(drawInfors, MessageToken.RefershPjLayout_Rect);
                    return;
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(new TransferValueMessage<int>(pjLayoutNum), MessageToken.DeletePjLayout_Rect);
                    drawInfors = getAlignedDrawInfo(CommonGlobal.ShowModel);
                    // send info to draw
                    WeakReferenceMessenger.Default.Send(drawInfors, MessageToken.RefershPjLayout_Rect);
                }
            }
        }

        /// <summary>
        /// Derives the overlap in pixels from the stored percentages and the class's width and
        /// height: 10% of a width of 1920 gives 192 pixels.
        /// </summary>
        private void RefreshHVPixelWithModeChanged_Rect()
        {
            double RatioH = OverlapHorNum;
            double RatioV = OverlapVerNum;

            OverlapHorNumPixel = RatioH / 100 * width;
            OverlapVerNumPixel = RatioV / 100 * height;

        }
        /// <summary>
        /// The parameters hide the properties of the same names, so the given pixel values are
        /// used. The call's effect is the percentage update inside getAlignedDrawInfoPixel; the
        /// list it returns is empty.
        /// </summary>
        private void sendDrawDeviceCommandPixel(double OverlapHorNumPixel, double OverlapVerNumPixel)
        {
            int showModel = CommonGlobal.ShowModel;
            List<PjLayoutViewModel> drawInfors = new List<PjLayoutViewModel>();
            drawInfors = getAlignedDrawInfoPixel(showModel, OverlapHorNumPixel, OverlapVerNumPixel);
        }

        /// <summary>
        /// Builds one rectangle per grid cell, row by row. showModel 0 uses 3840 × 2160 tiles, 1
        /// uses 2720 × 1530, 2 uses fixed 800 × 900 tiles, and any other value returns an empty
        /// list.
        /// </summary>
        private List<PjLayoutViewModel> getAlignedDrawInfo(int showModel)
        {
            List<PjLayoutViewModel> drawInfors = new List<PjLayoutViewModel>();
            if (showModel == 0 || showModel == 1)
            {
                double height;
                double width;
                if (showModel == 0)
                {
                    width = 3840;
                    height = 2160;
                }
                else
                {
                    width = 2720;
                    height = 1530;
                }

                for (int i = 0; i < VerUnits; i++)
                {
                    for (int j = 0; j < HorUnits; j++)
                    {
                        // Cell (row i, column j) becomes area number i × HorUnits + j + 1. With
                        // HorUnits = 3, row 1, column 2 is area "06".
                        int pjArea = i * HorUnits + j + 1;
                        string strPjArea = pjArea.ToString("00");
                        PjLayoutViewModel drawInfo = new PjLayoutViewModel();
                        // A cell with no area of that name is still added, with default geometry
                        // and no ID, but may still pick up device labels.
                        PjLayout pjInfo = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjName == strPjArea);
                        if (pjInfo != null)
                        {
                            drawInfo.PjLayoutID = pjInfo.ObjId;
                            drawInfo.PjLayoutName = pjInfo.ObjName;
                            drawInfo.PjLayoutNameHV = Utilities.Utilities.GetNameHV(pjInfo.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                            drawInfo.IsAlignLayoutType = true;
                            // The portrait modes keep width × height. All other orientations swap
                            // the two, making tiles 2160 wide and 3840 high in showModel 0. In
                            // portrait showModel 0, area "06" above spans 7680–11520 × 2160–4320
                            // with its center at (9600, 3240).
                            if (OrientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait
                                || OrientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait_Flip
                                )
                            {
                                drawInfo.Width = width;
                                drawInfo.Height = height;
                                drawInfo.Left = drawInfo.Width * j;
                                drawInfo.Top = drawInfo.Height * i;
                                drawInfo.Right = drawInfo.Left + width;
                                drawInfo.Bottom = drawInfo.Top + height;
                                drawInfo.CenterPoint = new Point((drawInfo.Left + drawInfo.Right) / 2, (drawInfo.Top + drawInfo.Bottom) / 2);
                            }
                            else
                            {
                                drawInfo.Height = width;
                                drawInfo.Width = height;
                                drawInfo.Top = drawInfo.Height * i;
                                drawInfo.Left = drawInfo.Width * j;
                                drawInfo.Bottom = drawInfo.Top + width;
                                drawInfo.Right = drawInfo.Left + height;
                                drawInfo.CenterPoint = new Point((drawInfo.Left + drawInfo.Right) / 2, (drawInfo.Top + drawInfo.Bottom) / 2);
                            }

                        }

                        // Each link item for the area adds one label, either the device ID or an
                        // empty string for an empty slot, so slot positions keep their stack
                        // order. Nothing is added if the description list is null.
                        var lstLinkDevice = LinkedDeviceList.ToList().FindAll(o => o.ProjectionArea == strPjArea);
                        if (lstLinkDevice.Count > 0)
                        {
                            foreach (var linkDevice in lstLinkDevice)
                            {
                                if (string.IsNullOrEmpty(linkDevice.LinkedDeviceId))
                                {
                                    drawInfo.PjlayoutDescriptionList?.Add("");
                                }
                                else
                                {
                                    drawInfo.PjlayoutDescriptionList?.Add(linkDevice.LinkedDeviceId);
                                }
                            }
                        }

                        drawInfors.Add(drawInfo);
                    }
                }
            }
            else if (showModel == 2)
            {
                // Unlike modes 0 and 1, this layout ignores the orientation setting.
                for (int i = 0; i < VerUnits; i++)
                {
                    for (int j = 0; j < HorUnits; j++)
                    {
                        int pjArea = i * HorUnits + j + 1;
                        string strPjArea = pjArea.ToString("00");
                        PjLayoutViewModel drawInfo = new PjLayoutViewModel();
                        PjLayout pjInfo = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjName == strPjArea);
                        if (pjInfo != null)
                        {
                            drawInfo.PjLayoutID = pjInfo.ObjId;
                            drawInfo.PjLayoutName = pjInfo.ObjName;
                            drawInfo.PjLayoutNameHV = Utilities.Utilities.GetNameHV(pjInfo.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                            drawInfo.IsAlignLayoutType = true;
                            // showModel 2 uses 800 wide by 900 high tiles for placement and
                            // extent.
                            drawInfo.Height = 900;
                            drawInfo.Width = 800;
                            drawInfo.Left = drawInfo.Width * j;
                            drawInfo.Top = drawInfo.Height * i;
                            drawInfo.Bottom = drawInfo.Top + 900;
                            drawInfo.Right = drawInfo.Left + 800;
                            drawInfo.CenterPoint = new Point((drawInfo.Left + drawInfo.Right) / 2, (drawInfo.Top + drawInfo.Bottom) / 2);

                        }

                        var lstLinkDevice = LinkedDeviceList.ToList().FindAll(o => o.ProjectionArea == strPjArea);
                        if (lstLinkDevice.Count > 0)
                        {
                            foreach (var linkDevice in lstLinkDevice)
                            {
                                if (string.IsNullOrEmpty(linkDevice.LinkedDeviceId))
                                {
                                    drawInfo.PjlayoutDescriptionList?.Add("");
                                }
                                else
                                {
                                    drawInfo.PjlayoutDescriptionList?.Add(linkDevice.LinkedDeviceId);
                                }
                            }
                        }

                        drawInfors.Add(drawInfo);
                    }
                }
            }

            return drawInfors;
        }

        /// <summary>
        /// Writes the percentage overlap back from pixel values, using the class's width and height
        /// fields: 192 pixels of 1920 gives 10%. It returns an empty list.
        /// </summary>
        private List<PjLayoutViewModel> getAlignedDrawInfoPixel(int showModel, double OverlapHorNumPixel, double OverlapVerNumPixel)
        {
            OverlapHorNum = OverlapHorNumPixel / width * 100;
            OverlapVerNum = OverlapVerNumPixel / height * 100;

            List<PjLayoutViewModel> drawInfors = new List<PjLayoutViewModel>();

            return drawInfors;
        }

        /// <summary>
        /// Gives a projector its own name, and a BLENDING object "parent name - own name". Any
        /// other type, or an ID that isn't found, gives an empty string.
        /// </summary>
        private string getLinkedDeviceShowName(string deviceID)
        {
            string vehicleName = string.Empty;
            var projectorModel = IIAController.Controller.MasterDataManager.Default.GetObject(deviceID);
            if (projectorModel != null)
            {
                switch (projectorModel.ObjType)
                {
                    case ObjectTypes.Projector:
                        vehicleName = projectorModel.ObjName;
                        break;
                    case ObjectTypes.BLENDING:
                        // The parent lookup is used directly, so if it returns null, reading
                        // ObjName throws NullReferenceException.
                        var parentName = IIAController.Controller.MasterDataManager.Default.GetObject(projectorModel.ParentId);
                        vehicleName = parentName.ObjName + " - " + projectorModel.ObjName;
                        break;
                }
            }
            return vehicleName;
        }

        #endregion
    }
}
