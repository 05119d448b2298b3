/*
 * Sets camera-count limits and layout-mode switches for a projector content area, builds a layout
 * payload, and runs camera grid detection. Layoutlimit, RefreshNormal and RefreshHorVerMode take
 * the projector grid size (PjLayoutNumH by PjLayoutNumV) from contents. They look that key up in
 * the LayoutTypeDictionary tables for normal, 360-degree and 1-by-1 layouts, which give
 * CameraUnitsMin, CameraUnitsMax and which orientation toggles are enabled. blnInit is raised
 * around some of these assignments, and RefreshAutoPlacementBtnEnable does not clear the detect
 * grid while it is set. AutoAdjustToCamera and StartDetection run grid detection, then output of
 * the geometry file, then the check-point step inside a progress dialog, and the result code
 * decides which message box follows.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.ViewModels
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, Wpf.Ui.Common.Interfaces.INavigationAware
    {
        /// <summary>
        /// param[0] is an object id and param[1] is parsed with bool.Parse, which throws on any
        /// text other than "True" or "False" in any letter case. A message for another content area
        /// changes nothing, and a matching one stores the flag and then calls updateMsg.
        /// </summary>
        private void UpdateContentsEstablishState(List<string> param)
        {
            string objId = param[0];
            bool state = bool.Parse(param[1]);

            if (objId == this.contents.ObjId)
            {
                this._contentsEstablish = state;
                this.updateMsg();
            }
        }
        #region private

        /// <summary>
        /// Links a device to the first camera setting entry whose CameraId is empty. Entries after
        /// it are untouched, and when no entry is empty nothing happens.
        /// </summary>
        private void cameraAutoLinkSim(DeviceTreeUpdateMessage message)
        {
            if (message.Device == null)
            {
                return;
            }

            BaseObject BObj = IIAController.Controller.MasterDataManager.Default.GetObject(message.Device.ObjId);
            var camControl = contents.CamLayoutInfo.CamLayoutList;
            foreach (var camItem in CameraSettingList)
            {
                if (string.IsNullOrEmpty(camItem.CameraId))
                {

                    // IscameraAutoLinkSim stays true only while LoadCameraList runs for this
                    // entry, and the device's ObjId is assigned after that call returns.
                    IscameraAutoLinkSim = true;
                    LoadCameraList(camItem);
                    camItem.CameraId = BObj.ObjId;
                    IscameraAutoLinkSim = false;
                    break;
                }
            }
        }

        /// <summary>
        /// obj must be an object[] of exactly 4 entries: entry 0 is a string[] of target object ids
        /// and entry 3 is a float[] whose first value is the projector field of view. Other lengths
        /// are ignored, and a wrong element type throws on the cast.
        /// </summary>
        private void Set360ModeEnabled(object obj)
        {
            object[] entities = (object[])obj;
            if (entities.Length == 4)
            {

                // 自定义消息内容
                string[] msg = (string[])entities[0];
                if (msg.Length != 0)
                {
                    for (int i = 0; i < msg.Length; i++)
                    {
                        // The loop does not break, so a duplicated id applies the same change
                        // twice. On the second pass LayoutType has already been switched, so
                        // UpdateLayoutType is not called again.
                        if (msg[i] == this.ObjectId)
                        {
                            // projectorFov編集項目
                            float[] projectorFov = (float[])entities[3];
                            // Any field of view other than exactly 360 selects normal mode. For
                            // example, projectorFov[0] = 180 with LayoutType 1 switches the view
                            // and contents to type 0. Type 2 is never changed here in either
                            // branch.
                            if (projectorFov[0] != 360)
                            {
                                // 通常
                                this.NormalModeEnabled = true;
                                this.R360ModeEnabled = false;
                                if (this.LayoutType == 1)
                                {
                                    this.UpdateLayoutType(0);
                                    this.contents.LayoutType = 0;
                                }
                            }
                            else
                            {
                                // 360度
                                this.NormalModeEnabled = false;
                                this.R360ModeEnabled = true;
                                if (this.LayoutType == 0)
                                {
                                    this.UpdateLayoutType(1);
                                    this.contents.LayoutType = 1;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a positional payload: object id, projector layout list, orientation code,
        /// LayoutType, orientation name and CameraUnits. Readers depend on this order, so inserting
        /// or reordering entries shifts every later index.
        /// </summary>
        private List<object> CreateLayoutInfo()
        {
            List<object> layoutInfos = new List<object>();
            List<PjLayoutViewModel> PjLayoutList = new List<PjLayoutViewModel>();
            PjLayoutList = CreatePjLayoutInfo();
            layoutInfos.Add(this.contents.ObjId);
            layoutInfos.Add(PjLayoutList);
            // Horizontal mode is encoded as "1" and any other value as "2".
            layoutInfos.Add(IsHorizontalMode == true ? "1" : "2");
            layoutInfos.Add(LayoutType);
            // LandScape is the default, so any rendering mode other than the four listed is
            // reported as LandScape.
            string orentation = "LandScape";
            if (contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape || contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape_Flipped)
            {
                orentation = "LandScape";
            }
            else if (contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.PortraitFlipped || contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait)
            {
                orentation = "Portrait";
            }
            layoutInfos.Add(orentation);
            layoutInfos.Add(CameraUnits);
            return layoutInfos;
        }

        /// <summary>
        /// Auto placement is enabled when at least one camera layout has no CameraID. An empty
        /// layout list gives false.
        /// </summary>
        private void RefreshAutoPlacementBtnEnable()
        {
            var bEnable = false;
            foreach (CamLayout camLayout in contents.CamLayoutInfo.CamLayoutList)
            {
                if (string.IsNullOrEmpty(camLayout.CameraID))
                {
                    bEnable = true;
                    break;
                }
            }
            AutoBtnEnable = bEnable;

            // Clear detect grid list;
            if (!this.blnInit)
            {
                ClearDetectGrid();
            }
            
        }

        /// <summary>
        /// Layout type 2 is the one tied to the 1-by-1 table in Layoutlimit, and it locks both the
        /// unit count and the orientation radio buttons. Every other type unlocks them.
        /// </summary>
        private void RefreshUnitEnable()
        {
            if (LayoutType == 2)
            {
                CamUnitsEnabled = false;
                RadioBtnEnabled = false;
            }
            else
            {
                CamUnitsEnabled = true;
                RadioBtnEnabled = true;
            }
        }

        /// <summary>
        /// Recomputes which layout types and orientations the current projector grid allows, then
        /// brings CameraUnits back into range. The steps run in order: large grids, normal table,
        /// 360 table, 1-by-1 table, clamp. Later steps can override toggles set by earlier ones.
        /// </summary>
        private void Layoutlimit()
        {
            int pjLayoutNumH = this.contents.PjLayoutInfo.PjLayoutNumH;
            int pjLayoutNumV = this.contents.PjLayoutInfo.PjLayoutNumV;

            // A grid of 5 or more in both directions (for example 5x5 or 6x7) skips every table.
            // It is forced to normal layout, horizontal orientation and 1 to 6 cameras with all
            // alternative modes disabled, and the early return also skips the clamp at the end.
            if (pjLayoutNumH >= 5 && pjLayoutNumV >= 5)
            {
                CameraUnitsMin = 1;
                CameraUnitsMax = 6;
                IsHorizontalMode = true;
                HorModeEnabled = false;
                VerModeEnabled = false;
                LayoutType = 0;
                this.contents.LayoutType = 0;
                this.R360ModeEnabled = false;
                this.OneByoneEnabled = false;
                NormalModeEnabled = true;
                return;
            }

            // The normal-table lookup runs only while the layout type is normal. For types 1 and
            // 2, the min and max stay at their previous values until RefreshNormal or
            // RefreshHorVerMode runs.
            if (LayoutType == 0)
            {
                this.blnInit = true;
                if (LayoutTypeDictionary.CameraLimitsNormal.ContainsKey((pjLayoutNumH, pjLayoutNumV)))
                {
                    var limits = LayoutTypeDictionary.CameraLimitsNormal[(pjLayoutNumH, pjLayoutNumV)];
                    // With more than one entry, entry 0 supplies the limits for horizontal mode
                    // and entry 1 for vertical mode. next_row is used as the minimum and next_col
                    // as the maximum.
                    if (limits.Count > 1)
                    {
                        if (IsHorizontalMode == true)
                        {
                            CameraUnitsMin = limits[0].next_row;
                            CameraUnitsMax = limits[0].next_col;
                        }
                        else
                        {
                            CameraUnitsMin = limits[1].next_row;
                            CameraUnitsMax = limits[1].next_col;
                        }
                        HorModeEnabled = true;
                        VerModeEnabled = true;
                    }
                    else
                    {
                        // With a single entry, the orientation is forced to that entry's
                        // direction, and only the matching toggle stays enabled.
                        CameraUnitsMin = limits[0].next_row;
                        CameraUnitsMax = limits[0].next_col;
                        if (limits[0].direction.Equals(VectorState.Horizontal.ToString()))
                        {
                            IsHorizontalMode = HorModeEnabled = true;
                            VerModeEnabled = false;
                        }
                        else
                        {
                            IsHorizontalMode = HorModeEnabled = false;
                            VerModeEnabled = true;
                        }
                    }
                }
                this.blnInit = false;
            }

            // This step reads the normal table with the same key, so every grid listed in the 360
            // table must also be listed in the normal table. Otherwise the indexer throws. The
            // chosen orientation is also copied to contents.
            if (LayoutTypeDictionary.CameraLimits360deg.ContainsKey((pjLayoutNumH, pjLayoutNumV)))
            {
                R360ModeEnabled = true;
                this.blnInit = true;
                if (LayoutTypeDictionary.CameraLimitsNormal[(pjLayoutNumH, pjLayoutNumV)][0].direction.Equals(VectorState.Horizontal.ToString()))
                {
                    IsHorizontalMode = HorModeEnabled = true;
                    VerModeEnabled = false;
                }
                else
                {
                   IsHorizontalMode = HorModeEnabled = false;
                    VerModeEnabled = true;
                }
                this.contents.IsHorizontalMode = IsHorizontalMode;
                this.blnInit = false;
            }
            else
            {
                // When the grid has no 360 entry but 360 layout is active, RefreshNormal falls
                // back to normal layout and resets the unit count.
                R360ModeEnabled = false;
                if (LayoutType == 1)
                {
                    RefreshNormal();
                }
            }


            // This step runs after the normal-table step, so for a grid in the 1-by-1 table both
            // orientation toggles end disabled whatever the layout type.
            if (LayoutTypeDictionary.CameraLimits1by1.ContainsKey((pjLayoutNumH, pjLayoutNumV)))
            {
                OneByoneEnabled = true;
                HorModeEnabled = false;
                VerModeEnabled = false;
            }
            else
            {
                OneByoneEnabled = false;
                if (LayoutType == 2)
                {
                    RefreshNormal();
                }
            }

            // Out-of-range values are reset to the minimum, including values above the maximum.
            // For example, with min 2 and max 4, a count of 6 becomes 2, not 4.
            if (CameraUnitsMin > CameraUnits || CameraUnits > CameraUnitsMax)
            {
                CameraUnits = CameraUnitsMin;
            }
        }

        /// <summary>
        /// Forces normal layout on the property, through UpdateLayoutType and on contents, then
        /// reloads the limits from the normal table. If the grid has no entry, the previous min and
        /// max are kept.
        /// </summary>
        private void RefreshNormal()
        {
            int pjLayoutNumH = this.contents.PjLayoutInfo.PjLayoutNumH;
            int pjLayoutNumV = this.contents.PjLayoutInfo.PjLayoutNumV;

            this.blnInit = true;
            LayoutType = 0;
            UpdateLayoutType(0);
            this.contents.LayoutType = 0;
            if (LayoutTypeDictionary.CameraLimitsNormal.ContainsKey((pjLayoutNumH, pjLayoutNumV)))
            {
                var limits = LayoutTypeDictionary.CameraLimitsNormal[(pjLayoutNumH, pjLayoutNumV)];
                // With several entries, entry 0 is always used here, even when IsHorizontalMode is
                // false. Layoutlimit picks entry 1 in that case.
                if (limits.Count > 1)
                {
                    CameraUnitsMin = limits[0].next_row;
                    CameraUnitsMax = limits[0].next_col;
                    HorModeEnabled = true;
                    VerModeEnabled = true;
                }
                else
                {
                    CameraUnitsMin = limits[0].next_row;
                    CameraUnitsMax = limits[0].next_col;
                    if (limits[0].direction.Equals(VectorState.Horizontal.ToString()))
                    {
                        IsHorizontalMode = HorModeEnabled = true;
                        VerModeEnabled = false;
                    }
                    else
                    {
                        IsHorizontalMode = HorModeEnabled = false;
                        VerModeEnabled = true;
                    }
                }
            }
            this.blnInit = false;

            // The count is reset to the minimum without any range check and is pushed through
            // UpdateUnits.
            CameraUnits = CameraUnitsMin;
            UpdateUnits(CameraUnits);
        }

        /// <summary>
        /// The raw value is stored as given, and RefreshColorModel maps it to the checkbox later.
        /// </summary>
        public void SetColorMode(int type)
        {
            this.contents.IsColorMode = type;
        }

        /// <summary>
        /// 0 checks the color-mode box and 1 clears it. Any other value leaves the box unchanged
        /// but is still passed to UpdateColorModel. The detection methods read the box back as type
        /// 0 when checked and 1 otherwise.
        /// </summary>
        private void RefreshColorModel()
        {
            if (this.contents.IsColorMode == 0)
            {
                this.IsColorModeChecked = true;
            }
            else if (this.contents.IsColorMode == 1)
            {
                this.IsColorModeChecked = false;
            }

            UpdateColorModel(this.contents.IsColorMode);
        }


        /// <summary>
        /// Recomputes the limits for the current layout type and orientation, for example after the
        /// orientation or layout type changes. Unlike Layoutlimit, it looks up the limits entry
        /// whose direction matches the orientation instead of indexing by position.
        /// </summary>
        private void RefreshHorVerMode()
        {
            int pjLayoutNumH = this.contents.PjLayoutInfo.PjLayoutNumH;
            int pjLayoutNumV = this.contents.PjLayoutInfo.PjLayoutNumV;

            // Grids of 5 or more in both directions keep the fixed 1 to 6 limits set by
            // Layoutlimit.
            if (pjLayoutNumH >= 5 && pjLayoutNumV >= 5)
            {
                return;
            }

            if (LayoutType == 0)
            {
                if (LayoutTypeDictionary.CameraLimitsNormal.ContainsKey((pjLayoutNumH, pjLayoutNumV)))
                {
                    var limits = LayoutTypeDictionary.CameraLimitsNormal[(pjLayoutNumH, pjLayoutNumV)];
                    string type = string.Empty;
                    if (limits.Count > 1)
                    {
                        HorModeEnabled = true;
                        VerModeEnabled = true;
                    }

                    if (IsHorizontalMode == true)
                    {
                        type = VectorState.Horizontal.ToString();
                    }
                    else
                    {
                        type = VectorState.Vertical.ToString();
                    }

                    // When the only entry's direction differs from the current orientation, the
                    // orientation is switched to that direction while blnInit is raised. For
                    // example, a Horizontal-only grid with vertical mode selected is turned back
                    // to horizontal, and its limits are used.
                    if (limits.Count == 1)
                    {
                        if (!limits[0].direction.Equals(type))
                        {
                            if (limits[0].direction.Equals(VectorState.Horizontal.ToString()))
                            {
                                this.blnInit = true;
                                IsHorizontalMode = true;
                                this.blnInit = false;
                                HorModeEnabled = true;
                                VerModeEnabled = false;
                                type = VectorState.Horizontal.ToString();
                            }
                            else
                            {
                                this.blnInit = true;
                                IsHorizontalMode = false;
                                this.blnInit = false;
                                HorModeEnabled = false;
                                VerModeEnabled = true;
                                type = VectorState.Vertical.ToString();
                            }
                        }
                        else
                        {
                            if (IsHorizontalMode == true)
                            {
                                HorModeEnabled = true;
                                VerModeEnabled = false;
                            }
                            else
                            {
                                HorModeEnabled = false;
                                VerModeEnabled = true;
                            }
                        }
                    }
                    // Reads next_row and next_col from the entry whose direction matches the
                    // orientation chosen above.
                    var item = limits.FirstOrDefault(item => item.direction.Equals(type));
                    CameraUnitsMin = item.next_row;
                    CameraUnitsMax = item.next_col;
                }
            }
            else if (LayoutType == 1)
            {
                if (LayoutTypeDictionary.CameraLimits360deg.ContainsKey((pjLayoutNumH, pjLayoutNumV)))
                {
                    var limits = LayoutTypeDictionary.CameraLimits360deg[(pjLayoutNumH, pjLayoutNumV)];
                    string type = string.Empty;
                    // For the 360 layout, the orientation is kept as it is and only its own toggle
                    // is enabled. There is no single-entry correction as in the other branches.
                    if (IsHorizontalMode == true)
                    {
                        type = VectorState.Horizontal.ToString();
                        HorModeEnabled = true;
                        VerModeEnabled = false;
                    }
                    else
                    {
                        type = VectorState.Vertical.ToString();
                        HorModeEnabled = false;
                        VerModeEnabled = true;
                    }

                    var item = limits.FirstOrDefault(item => item.direction.Equals(type));
                    CameraUnitsMin = item.next_row;
                    CameraUnitsMax = item.next_col;
                }
            }
            else if (LayoutType == 2)
            {
                if (LayoutTypeDictionary.CameraLimits1by1.ContainsKey((pjLayoutNumH, pjLayoutNumV)))
                {
                    var limits = LayoutTypeDictionary.CameraLimits1by1[(pjLayoutNumH, pjLayoutNumV)];
                    string type = string.Empty;
                    if (IsHorizontalMode == true)
                    {
                        type = VectorState.Horizontal.ToString();
                    }
                    else
                    {
                        type = VectorState.Vertical.ToString();
                    }

                    // For a single-entry 1-by-1 grid, the same orientation correction as the
                    // normal branch is applied. Both toggles are then disabled in every case, so
                    // the user cannot change orientation in this layout.
                    if (limits.Count == 1)
                    {
                        if (!limits[0].direction.Equals(type))
                        {
                            if (limits[0].direction.Equals(VectorState.Horizontal.ToString()))
                            {
                                this.blnInit = true;
                                IsHorizontalMode = true;
                                this.blnInit = false;
                                type = VectorState.Horizontal.ToString();
                            }
                            else
                            {
                                this.blnInit = true;
                                IsHorizontalMode = false;
                                this.blnInit = false;
                                type = VectorState.Vertical.ToString();
                            }
                        }
                    }

                    HorModeEnabled = false;
                    VerModeEnabled = false;

                    var item = limits.FirstOrDefault(item => item.direction.Equals(type));
                    CameraUnitsMin = item.next_row;
                    CameraUnitsMax = item.next_col;
                }
            }

            // Clamps to the nearest bound. For example, with min 2 and max 4, a count of 1 becomes
            // 2 and 6 becomes 4, unlike the reset-to-minimum in Layoutlimit.
            if (CameraUnitsMin > CameraUnits || CameraUnits > CameraUnitsMax)
            {
                if (CameraUnitsMin >= CameraUnits)
                {
                    CameraUnits = CameraUnitsMin;
                    return;
                }

                if (CameraUnits >= CameraUnitsMax)
                {
                    CameraUnits = CameraUnitsMax;
                    return;
                }
            }
        }

        #endregion


        /// <summary>
        /// Runs grid detection for the one camera layout whose CameraID equals the argument, then
        /// writes the geometry file and runs the check-point step. An empty id returns before edit
        /// mode is changed.
        /// </summary>
        public void AutoAdjustToCamera(string _cameraID)
        {
            if (string.IsNullOrEmpty(_cameraID))
            {
                return;
            }
            var cameraID = _cameraID;
            var contentArea = contents;
            // Starting detection switches the global edit mode from None to Edit and announces it
            // through the messenger. Any other mode is left as it is.
            if (CommonGlobal.VSEditMode == EditModeType.None)
            {
                CommonGlobal.VSEditMode = EditModeType.Edit;
                WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.UpdateEditModeSelectedSim);
            }

            // isCancel and result are captured by all three delegates. The abort delegate sets
            // isCancel, the work delegate sets result, and the completion delegate reads both to
            // choose the message box.
            bool isCancel = false;

            int result = 0;
            // The arguments are the owner, the work delegate, the completion delegate, the title
            // and message text, true with the abort button caption, and the abort delegate.
            Views.Windows.ProgressBarWindow.ShowDialog(
            null,
            () =>
            {
                if (contentArea == null)
                {
                    return;
                }
                // Every projector must have at least one device ID with a non-empty first entry.
                // If any does not, the work stops with a non-zero result, so the error dialog is
                // shown.
                foreach (var pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    if (pjLayout.DevicseID.Count <= 0 || string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                    {
                        result = -1;
                        return;
                    }
                }

                // Filter settings are always cleared, and the black-level history is cleared
                // unless BindingStates is 2.
                ClearFilterSetting(contentArea);
                if (contentArea.BindingStates != 2)
                {
                    _autoGeoBlendController.ClearBlackLevelHistory(contentArea);
                }

                refreshLoadImageCallback = RefreshLoadImageCallback;
                foreach (CamLayout camLayout in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    if (camLayout.CameraID.Equals(cameraID))
                    {
                        // The filter list is built only when it is empty: one disabled
                        // PjFilterState for each device id of each projector the camera covers. A
                        // projector id with no match is logged and skipped, and the other ids are
                        // still processed.
                        if (camLayout.PjObjectFilterList.Count == 0)
                        {
                            foreach (string PjlayoutObjId in camLayout.PjObjIdList)
                            {
                                var obj = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(PjlayoutObjId));
                                try
                                {
                                    if (obj is null)
                                    {
                                        throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs AutoAdjustToCamera obj is null");
                                    }

                                    foreach (var id in obj.DevicseID)
                                    {
                                        camLayout.PjObjectFilterList.Add(new PjFilterState(id, false));
                                    }
                                }
                                catch (InvalidOperationException ex)
                                {
                                    Utilities.LogUtils.Error(ex);
                                }

                            }
                        }

                        // Type 0 is passed when the color-mode box is checked and 1 otherwise,
                        // matching the 0/1 mapping in RefreshColorModel.
                        int type = 1;
                        if (IsColorModeChecked)
                        {
                            type = 0;
                        }
                        // Only the first matching layout is detected because of the break. If no
                        // layout matches, result stays 0 and the steps below still run.
                        result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithCamera(camLayout.CameraID, type, contentArea, refreshLoadImageCallback);
                        break;
                    }
                }

                // Each later step runs only if every earlier step returned 0, so the first
                // non-zero code is the one reported.
                if (result == 0)
                {
                    result = _autoGeoBlendController.SimOutputGeoIniFile(contentArea);
                }


                if (result == 0)
                {
                    result = _autoGeoBlendController.SimExecuteCheckPointDataOnsite(contentArea);
                }

            },
            () =>
            {
                if (result == 0)
                {
                    Views.Windows.MessageBoxWindow.ShowDialog(null, Views.Windows.MessageBoxWindow.IconType.Success, Utilities.LanguageUtils.GetLanguageText("O_CAM_DS_Title"), Utilities.LanguageUtils.GetLanguageText("O_CAM_DS_Msg"));


                    // The camera's position is read before the result list is cleared and passed
                    // to ShowDetectGridResult. FindIndex gives -1 when the camera has no earlier
                    // result.
                    var currentIndex = CameraInfoOutPutResults.ToList().FindIndex(x => x.CameraId.Equals(cameraID));

                    CameraInfoOutPutResults.Clear();

                    // The three flags are set on every layout with this camera id, not only on the
                    // first one that was detected.
                    contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) ?? false).ToList().ForEach(item => item.IsDetectGridDone = true);
                    contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) ?? false).ToList().ForEach(item => item.IsReDetectGridForGeo = true);
                    contentArea.CamLayoutInfo.CamLayoutList.Where(item => cameraID?.Equals(item.CameraID) ?? false).ToList().ForEach(item => item.IsReDetectGridForMask = true);

                    ShowDetectGridResult(cameraID, currentIndex);

                    updateMsg();
                    UpdatAutoAdjustDetection();
                    this.ShowDetectResult = true;

                }
                else
                {
                    // A cancelled run shows the warning, and any other non-zero result, including
                    // -1 from the device-id check, shows the detection error dialog.
                    if (isCancel)
                    {
                        Views.Windows.MessageBoxWindow.ShowDialog(null, Views.Windows.MessageBoxWindow.IconType.Warning, Utilities.LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"), null);
                    }
                    else
                    {
                        Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.D_DetectionPointErrorCode);
                    }
                }
            },
            Utilities.LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), Utilities.LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), true, Utilities.LanguageUtils.GetLanguageText("GL_Abort"), () =>
            {
                // The guard makes repeated abort clicks call the controller's cancel only once.
                // Here the work delegate does not read isCancel, so the returned result decides
                // what is shown.
                if (!isCancel)
                {
                    _autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
                    isCancel = true;
                }
            });

        }

        /// <summary>
        /// Runs grid detection for every camera layout in list order, then writes the geometry file
        /// and runs the check-point step, using the same three-delegate progress dialog as
        /// AutoAdjustToCamera.
        /// </summary>
        public void StartDetection()
        {
            var contentArea = contents;
            if (CommonGlobal.VSEditMode == EditModeType.None)
            {
                CommonGlobal.VSEditMode = EditModeType.Edit;
                WeakReferenceMessenger.Default.Send<object, string>("", MessageToken.UpdateEditModeSelectedSim);
            }

            bool isCancel = false;

            int result = 0;
            Views.Windows.ProgressBarWindow.ShowDialog(
            null,
            () =>
            {
                if (contentArea == null)
                {
                    return;
                }
                foreach (var pjLayout in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    if (pjLayout.DevicseID.Count <= 0 || string.IsNullOrEmpty(pjLayout.DevicseID[0]))
                    {
                        result = -1;
                        return;
                    }
                }

                ClearFilterSetting(contentArea);
                if (contentArea.BindingStates != 2)
                {
                    _autoGeoBlendController.ClearBlackLevelHistory(contentArea);
                }


                refreshLoadImageCallback = RefreshLoadImageCallback;

                // Each camera's filter list is built from its projectors' device ids when it is
                // empty, in the same way as in AutoAdjustToCamera, before that camera is detected.
                foreach (CamLayout camLayout in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    if (camLayout.PjObjectFilterList.Count == 0)
                    {
                        foreach (string PjlayoutObjId in camLayout.PjObjIdList)
                        {
                            var obj = contentArea.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId.Equals(PjlayoutObjId));
                            try
                            {
                                if (obj is null)
                                {
                                    throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs StartDetection obj is null");
                                }

                                foreach (var id in obj.DevicseID)
                                {
                                    camLayout.PjObjectFilterList.Add(new PjFilterState(id, false));
                                }
                            }
                            catch (InvalidOperationException ex)
                            {
                                Utilities.LogUtils.Error(ex);
                            }

                        }
                    }

                    int type = 1;
                    if (IsColorModeChecked)
                    { 
                        type = 0;
                    }
                    result = _autoGeoBlendController.ExecuteDetectGridOnsiteWithCamera(camLayout.CameraID, type, contentArea, refreshLoadImageCallback);
                    // Cancellation is checked only after the current camera's detection returns,
                    // so the camera in progress is always finished. A failed camera stops the
                    // loop, so any camera's failure keeps the geometry file from being written.
                    if (isCancel || result != 0)
                    {
                        break;
                    }
                }

                if (result == 0)
                {
                    result = _autoGeoBlendController.SimOutputGeoIniFile(contentArea);
                }


                if (result == 0)
                {
                    result = _autoGeoBlendController.SimExecuteCheckPointDataOnsite(contentArea);
                }
            },
            () =>
            {
                // On success, results are rebuilt for every layout index, and all layouts are
                // marked done, re-detect for geometry and mask, and feature-point enabled. Every
                // camera setting is also allowed to detect again.
                if (result == 0)
                {
                    Views.Windows.MessageBoxWindow.ShowDialog(null, Views.Windows.MessageBoxWindow.IconType.Success, Utilities.LanguageUtils.GetLanguageText("O_CAM_DS_Title"), Utilities.LanguageUtils.GetLanguageText("O_CAM_DS_Msg"));
                    CameraInfoOutPutResults.Clear();


                    for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                    {
                        ShowDetectGridResult(i);
                    }

                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsDetectGridDone = true);
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForGeo = true);
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.IsReDetectGridForMask = true);
                    contentArea.CamLayoutInfo.CamLayoutList.ForEach(item => item.FeaturePointEnable = true);

                    // The list is copied with ToList before the flags are set.
                    if (CameraSettingList.Count > 0)
                    {
                        CameraSettingList.ToList().ForEach(item => item.CanDetection = true);
                    }

                    this.ShowDetectResult = true;

                    updateMsg();
                    UpdatAutoAdjustDetection();
                }
                else
                {
                    // A cancel only shows the warning and leaves the filter lists as they were
                    // built.
                    if (isCancel)
                    {
                        Views.Windows.MessageBoxWindow.ShowDialog(null, Views.Windows.MessageBoxWindow.IconType.Warning, Utilities.LanguageUtils.GetLanguageText("WM_Onsite_CDA_Title"), null);
                    }
                    else
                    {
                        // After an error, every camera's filter list is emptied, so the next run
                        // rebuilds it from PjObjIdList, and every layout is marked not done before
                        // ErrorCameraLayoutState runs.
                        Views.Windows.MessageBoxWindow.ShowErrorDialog(null, Utilities.ErrorCode.D_DetectionPointErrorCode);
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        ErrorCameraLayoutState();
                    }
                }
            },
            Utilities.LanguageUtils.GetLanguageText("O_CAM_FP_Detecting"), Utilities.LanguageUtils.GetLanguageText("O_CAM_FP_DMsg"), true, Utilities.LanguageUtils.GetLanguageText("GL_Abort"), ()=>
            {
                // Sets isCancel once, and the work loop reads it after the current camera
                // finishes.
                if (!isCancel)
                {
                    _autoGeoBlendController.CancelDetectGridOnsiteWithCamera();
                    isCancel = true;
                }
            });
        }
    }
}
