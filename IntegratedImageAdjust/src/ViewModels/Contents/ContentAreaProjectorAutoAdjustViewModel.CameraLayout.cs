/*
 * Prepares camera and projector layouts for a content area's automatic adjustment, and keeps the
 * camera list shown on the page in step with the content area's data. The test-pattern and capture
 * helpers walk the projector and camera grids in row-major order and send commands to FMP outputs
 * or projector controllers, or take captures through camera controllers. The layout helpers keep
 * contents.CamLayoutInfo.CamLayoutList and CameraSettingList the same length and order, and they
 * report the projector placement through WeakReferenceMessenger. The detection and exposure status
 * texts are worked out from flags on each CamLayout, so the clear, load and updateMsg methods
 * reset or re-read those flags and then refresh the status columns.
 */
using System;
using System.IO;
using System.Windows;

using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using GarvoLio.Data;

using Newtonsoft.Json;

using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels.Camera;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;

using VisualProtocolTypes = LorviZa.Controller.ProjectManager.ControllerType;

using System.Windows.Media;

using System.Collections.Generic;
using System.Windows.Threading;
using System.Linq;

using Wpf.Ui.Common.Interfaces;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentAreaProjectorAutoAdjustViewModel : BasePageViewModel, INavigationAware
    {
        /// <summary>
		/// AutoAdjustのテストパターン表示
		/// </summary>
        private int SwtichTestPatternForAutoAdjuest()
        {
            // ret is never changed, so the caller gets 0 whatever the devices do.
            int ret = 0;
            int pjAreaH = contents.PjLayoutInfo.PjLayoutNumH;
            int pjAreaV = contents.PjLayoutInfo.PjLayoutNumV;
            int pjUnitS = contents.PjLayoutInfo.PjLayoutNumS;
            int sort = 0;

            // Rows are the outer loop and columns the inner one, so sort counts areas in row-major
            // order. It ends up equal to j * pjAreaH + i, the same numbering used for the cameras
            // in DoCaptureForCursorAdjust.
            for (int j = 0; j < pjAreaV; j++)
            {
                for (int i = 0; i < pjAreaH; i++)
                {
                    for (int k = 0; k < pjUnitS; k++)
                    {
                        // sort is the area index and moves forward once per area, after all of its
                        // stacked units. Empty slots are skipped. The Count check keeps the index
                        // inside PjLayoutList.
                        if (sort < contents.PjLayoutInfo.PjLayoutList.Count && !string.IsNullOrEmpty(contents.PjLayoutInfo.PjLayoutList[sort].DevicseID[k]))
                        {
                            string deviceID = contents.PjLayoutInfo.PjLayoutList[sort].DevicseID[k];

                            // Any ID that does not resolve to an FmpOutput is taken to be a
                            // projector, and its controller is cast straight to
                            // ProjectorController.
                            if (IIAController.Controller.MasterDataManager.Default.GetObject(deviceID) is FmpOutput)
                            {
                                FmpController fmpController = GetFmpControllerByOutput(deviceID);
                                // One FmpController can drive several outputs, so each command is
                                // sent with the output's index on that controller.
                                int fmpOutputIndex = GetFmpOutputIndex(deviceID);
                                fmpController.SetTestPattern("White", fmpOutputIndex); //enable TestPattern
                                IIAPjCmdValueSet value = new IIAPjCmdValueSet();
                                value.valueIdx = 1;
                                // The same value object is used for both commands. Geometry mode
                                // is sent with valueIdx 1, and valueIdx is then set to 0 for the
                                // EDGE BLENDING custom command.
                                fmpController.SetGeometoryMode(fmpOutputIndex, value);
                                value.valueIdx = 0;
                                fmpController.SetCustomCommand(LorviZa.Service.VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING",
                                    "EDGE BLENDING", fmpOutputIndex, value); //// EdgeBlending block move cursor 対応
                            }
                            else
                            {
                                ProjectorController controller = (ProjectorController)ProjectManager.GetInstance()
                                    .GetController(VisualProtocolTypes.ProjectorController, deviceID);
                                controller.SetTestPattern("White");
                            }
                        }
                    }

                    // sort moves on once per grid cell, after all pjUnitS stacked units of that
                    // cell have been handled.
                    sort++;
                }
            }

            return ret;
        }

        private int DoCaptureForCursorAdjust()
        {
            int ret = 0;
            int camAreaH = contents.CamLayoutInfo.CamLayoutNumH;
            int camAreaV = contents.CamLayoutInfo.CamLayoutNumV;
            for (int j = 0; j < camAreaV; j++)
            {
                for (int i = 0; i < camAreaH; i++)
                {
                    // Row-major camera index. For example, with camAreaH = 3, the cell at row 1,
                    // column 2 gets camsort 5.
                    int camsort = j * camAreaH + i;
                    if (camsort < contents.CamLayoutInfo.CamLayoutList.Count && !string.IsNullOrEmpty(contents.CamLayoutInfo.CamLayoutList[camsort].CameraID))
                    {
                        string deviceID = contents.CamLayoutInfo.CamLayoutList[camsort].CameraID;
                        CameraController controller = (CameraController)ProjectManager.GetInstance()
                            .GetController(VisualProtocolTypes.CameraController, deviceID);

                        string ContentsPath = ProjectManager.GetInstance().GetWorkspace();
                        ContentsPath = $@"{ContentsPath}\{contents.ObjId}";
                        // The folder number is camsort + 1, padded to three digits. Camera index 0
                        // writes to ...\testK\Cam001\cursor_adjust.png under the workspace folder
                        // for this content area.
                        string filePathOrigin = string.Format(@"{0}\testK\Cam{1}\cursor_adjust.png", ContentsPath, (camsort + 1).ToString("000"));
                        controller.Capture(filePathOrigin);
                        // The capture is judged by whether the file exists afterwards, not by a
                        // return value.
                        if (!File.Exists(filePathOrigin))
                        {
                            ret = -1;
                            // break ends only the column loop. Later rows are still captured, but
                            // ret stays -1.
                            break;
                        }
                        string filePathDest = string.Format(@"{0}\testK\Cam{1}\auto_focus.png", ContentsPath, (camsort + 1).ToString("000"));
                        // The same image is also saved as auto_focus.png, overwriting any older
                        // copy.
                        File.Copy(filePathOrigin, filePathDest, true);
                    }
                }
            }

            return ret;
        }

        /// <summary>
		/// T/K Gen2対応
		/// 任意テストパターン切り替えメソッド
		/// </summary>
		private int SetAllTestPattern(ContentsOutlineObject contentsOutlineObject, string testPattern)
        {
            int ret = 0;
            // Every entry of PjLayoutList and every device ID in it is visited, not just the cells
            // inside the current H×V grid.
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                for (int j = 0; j < contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID.Count; j++)
                {
                    string deviceID = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[j];
                    BaseObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(deviceID);
                    // IDs that are neither FmpOutput nor ProjectorObject, including IDs the master
                    // data does not know, get no command.
                    if (obj is FmpOutput)
                    {
                        FmpController fmpController = GetFmpControllerByOutput(deviceID);
                        int fmpOutputIndex = GetFmpOutputIndex(deviceID);

                        // When testPattern is null no pattern is sent, but the controller lookups
                        // above still run.
                        if (testPattern != null)
                        {
                            fmpController.SetTestPattern(testPattern, fmpOutputIndex);
                        }
                    }
                    else if (obj is ProjectorObject)
                    {
                        ProjectorController controller = (ProjectorController)ProjectManager.GetInstance()
                            .GetController(VisualProtocolTypes.ProjectorController, deviceID);

                        if (testPattern != null)
                        {
                            controller.SetTestPattern(testPattern);
                        }
                    }
                }
            }

            return ret;
        }

        private void ClearDetectGridResult(string cameraId)
        {
            // The content area is found from the camera ID. If no area is linked to the camera,
            // nothing is reset.
            ContentsOutlineObject contentArea = IIAController.Controller.MasterDataManager.Default.GetContentAreasByCameraId(cameraId);
            if (contentArea != null)
            {
                // Filter settings and the effective point ratio are cleared on every projector
                // area of the content area, not only on those seen by this camera.
                foreach (var item in contentArea.PjLayoutInfo.PjLayoutList)
                {
                    item.FilterEnable = false;
                    item.FilterList.Clear();
                    item.EffectivePointRatio = 0;
                }
                foreach (var item in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    // Only layouts bound to this camera lose their grid-detection result.
                    if (item.CameraID == cameraId)
                    {
                        item.IsDetectGridDone = false;
                    }
                }
            }
        }

        /// <summary>
		/// Camera情報ビューモデルを初期化する
		/// </summary>
        private void initCameraLayout()
        {
            // Appends an empty camera slot owned by this content area. The slot is bound to a
            // camera later by setting CameraID.
            CamLayout cl = new CamLayout()
            {
                CameraID = string.Empty,
                ParentId = contents.ObjId
            };

            contents.CamLayoutInfo.CamLayoutList.Add(cl);
        }

        private void setCameraLayoutList()
        {
            // Rebuilds the status rows from the first CameraUnits camera layouts. CamLayoutList
            // must hold at least CameraUnits entries, or the index below goes out of range.
            CameraSettingList.Clear();
            for (int i = 0; i < CameraUnits; i++)
            {
                CamLayout cl = contents.CamLayoutInfo.CamLayoutList[i];
                CameraLayoutSetting setting = new CameraLayoutSetting();
                setting.CameraId = cl.CameraID;
                setting.ProjectionArea = getPjLayoutInCamLayout(cl);
                // Status columns start at "---" in white. updateMsg later fills in the detection
                // and exposure results.
                setting.Detection = "---";
                setting.DetectionTextColor = new SolidColorBrush(Colors.White);
                setting.ExposureStatus = "---";
                setting.ExposureTextColor = new SolidColorBrush(Colors.White);
                // Index matches the row's position in CamLayoutList, so later code can move
                // between the two lists by position.
                setting.Index = i;
                CameraSettingList.Add(setting);
            }
        }

        /// <summary>
        /// プロジェクターの配置を設定する
        /// </summary>
        private void InitLayoutInfo()
        {
            // LayoutTypeが静止画補助モードでけど静止画補助モードじゃない場合、自動にプロジェクター配置モードにする
            if (!IsActivated && contents.LayoutType == 2)
            {
                // Both the view-model property and the stored layout are moved back to mode 0. The
                // early return leaves IsHorizontalMode as it was instead of copying it from
                // contents.
                LayoutType = contents.LayoutType = 0;
                UpdateLayoutType(LayoutType);
                return;
            }

            // Otherwise the stored layout mode and orientation are copied into the view model.
            LayoutType = contents.LayoutType;
            UpdateLayoutType(LayoutType);
            IsHorizontalMode = contents.IsHorizontalMode;
        }

        private void ClearFilterSetting(ContentsOutlineObject contentArea)
        {
            foreach (var layout in contentArea.CamLayoutInfo.CamLayoutList)
            {
                // Each camera's projector filters are turned off and emptied, which leaves empty
                // filter lists on every camera layout.
                layout.PjObjectFilterList.ForEach(obj => obj.FilterEnable = false);
                layout.PjObjectFilterList.ForEach(obj => obj.FilterList.Clear());
            }
        }

        /// <summary>
        /// Closing the filter option page sets the focus service's menu flag to false. The Loaded
        /// handler below sets it to true while the page is open.
        /// </summary>
        private void FilterOptionPage_Closed(object sender, EventArgs e)
        {
            (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(false);
        }

        private void FilterOptionPage_Loaded(object sender, RoutedEventArgs e)
        {
            (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(true);
        }

        /// <summary>
        /// プロジェクトエリアビューモデルを作成する
        /// </summary>
        /// <returns>プロジェクトエリアビューモデル</returns>
        private List<PjLayoutViewModel> CreatePjLayoutInfo()
        {
            // Builds one view model per grid cell in row-major order. Cells with no matching
            // PjLayout still get a view model with default values, so the list length stays H × V.
            List<PjLayoutViewModel> pjAreaList = new List<PjLayoutViewModel>();
            // 計算式補助 = １- Blending*0.01
            double blendingRateX = 1 - contents.PjLayoutInfo.BlendingX / 100d;
            // The overlap fraction is taken off the step between cells. For example, BlendingY =
            // 20 gives a rate of 0.8, so each row starts 0.8 cell heights below the one above it.
            double blendingRateY = 1 - contents.PjLayoutInfo.BlendingY / 100d;

            // PJ場所情報を作成する
            for (int j = 0; j < contents.PjLayoutInfo.PjLayoutNumV; j++)
            {
                for (int i = 0; i < contents.PjLayoutInfo.PjLayoutNumH; i++)
                {
                    // Area names are the 1-based row-major cell number padded to two digits. On a
                    // 3-wide grid, the cell at row 1, column 0 is "04".
                    string strPjArea = (j * contents.PjLayoutInfo.PjLayoutNumH + i + 1).ToString("00");
                    var pjAreaViewModel = new PjLayoutViewModel();
                    var temp = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjName == strPjArea);
                    if (temp != null)
                    {
                        pjAreaViewModel.PjLayoutID = temp.ObjId;
                        pjAreaViewModel.PjLayoutName = temp.ObjName;
                        pjAreaViewModel.PjLayoutNameHV = Utilities.Utilities.GetNameHV(temp.ObjName,
                            contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                        pjAreaViewModel.IsAlignLayoutType = true;
                        if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.TopLeft
                            || contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.TopLeft_Orientation)
                        {
                            // 横長画像
                            pjAreaViewModel.Left = pjAreaViewModel.Width * i * blendingRateX;
                            // Offsets are built from the view model's own Width and Height. Right
                            // and Bottom add a fixed 3840×2160 landscape extent.
                            pjAreaViewModel.Top = pjAreaViewModel.Height * j * blendingRateY;
                            pjAreaViewModel.Right = pjAreaViewModel.Left + 3840;
                            pjAreaViewModel.Bottom = pjAreaViewModel.Top + 2160;
                        }
                        else if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.TopLeft_Pitch90
                            || contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.TopLeft_Pitch270)
                        {
                            // 縦長画像
                            pjAreaViewModel.Left = pjAreaViewModel.Height * i * blendingRateX;
                            // Portrait modes swap the two axes: Height is used for the horizontal
                            // step, Width for the vertical step, and the extent becomes 2160×3840.
                            pjAreaViewModel.Top = pjAreaViewModel.Width * j * blendingRateY;
                            pjAreaViewModel.Right = pjAreaViewModel.Left + 2160;
                            pjAreaViewModel.Bottom = pjAreaViewModel.Top + 3840;
                        }


                        // For orientation modes not listed above, the edges keep their defaults,
                        // and the centre is worked out from those defaults.
                        pjAreaViewModel.CenterPoint = new Point(
                            (pjAreaViewModel.Left + pjAreaViewModel.Right) / 2,
                            (pjAreaViewModel.Top + pjAreaViewModel.Bottom) / 2);
                    }
                    pjAreaList.Add(pjAreaViewModel);
                }
            }

            return pjAreaList;
        }

        /// <summary>
        /// Camera情報ビューモデルを作成する
        /// </summary>
        private void addCameraLayout()
        {
            // Appends an empty camera slot for this content area, the same slot initCameraLayout
            // creates.
            CamLayout cl = new CamLayout()
            {
                CameraID = string.Empty,
                ParentId = contents.ObjId
            };

            contents.CamLayoutInfo.CamLayoutList.Add(cl);
        }

        private void changeCameraLayout()
        {
            // Counts below 1 or above CameraUnitsMax are ignored, and nothing is changed or sent.
            if (CameraUnits < 1)
            {
                return;
            }

            if (CameraUnits > CameraUnitsMax)
            {
                return;
            }

            bool isAddCamera = false;

            // When the count grows, each new CamLayout gets a matching status row, whose Index is
            // its position in CamLayoutList.
            if (CameraUnits > CameraSettingList.Count)
            {
                while (CameraUnits > contents.CamLayoutInfo.CamLayoutList.Count)
                {
                    if (CameraUnits > contents.CamLayoutInfo.CamLayoutList.Count)
                    {
                        addCameraLayout();
                        CamLayout cl = contents.CamLayoutInfo.CamLayoutList[contents.CamLayoutInfo.CamLayoutList.Count - 1];
                        CameraLayoutSetting setting = new CameraLayoutSetting();
                        setting.CameraId = cl.CameraID;
                        setting.ProjectionArea = getPjLayoutInCamLayout(cl);
                        setting.Detection = "---";
                        setting.ExposureStatus = "---";
                        setting.DetectionTextColor = new SolidColorBrush(Colors.White);
                        setting.ExposureTextColor = new SolidColorBrush(Colors.White);
                        setting.Index = contents.CamLayoutInfo.CamLayoutList.Count - 1;
                        CameraSettingList.Add(setting);
                        isAddCamera = true;
                    }
                }
            }
            else if (CameraUnits < CameraSettingList.Count && CameraUnits >= CameraUnitsMin)
            {
                // When the count shrinks, the last row and the last layout are removed together,
                // one pair at a time. This keeps the two lists the same length. It runs only when
                // CameraUnits is at least CameraUnitsMin.
                while (CameraUnits < contents.CamLayoutInfo.CamLayoutList.Count)
                {
                    // Both lists are trimmed at the index CamLayoutList.Count - 1, which relies on
                    // the two lists being the same length.
                    CameraSettingList.RemoveAt(contents.CamLayoutInfo.CamLayoutList.Count - 1);
                    removeCameraLayout();
                }
            }

            // The new camera count is always sent out with the projector placement. The data grid
            // selection is refreshed only when no camera was added.
            SendPjLocationInfo();
            if (!isAddCamera)
            {
                DataGridSelectIndex(true);
            }
        }

        private string getPjLayoutInCamLayout(CamLayout cl)
        {
            string result = string.Empty;

            // Mode 2 reads the UI list of projector IDs, and the other modes read PjObjIdList.
            var temList = LayoutType == 2 ? cl.UiPjObjIdList : cl.PjObjIdList;
            foreach (var item in temList)
            {
                string pjId = item;
                // An ID with "_copy" stands for its base ID. It is skipped when PjObjIdList
                // already has the base ID, so the same area is not listed twice.
                if (pjId.Contains("_copy"))
                {
                    pjId = item.Replace("_copy", "");
                    if (cl.PjObjIdList.Contains(pjId))
                    {
                        continue;
                    }
                }
                var PjLayoutList = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == pjId);
                if (PjLayoutList != null)
                {
                    if (string.IsNullOrEmpty(result))
                    {
                        // Modes 0 and 1 list one part of the H-V area name, chosen by
                        // IsHorizontalMode. Mode 2 lists the area number without padding, so "03"
                        // becomes "3".
                        if (LayoutType == 0 || LayoutType == 1)
                        {
                            result = SplitData(
                                Utilities.Utilities.GetNameHV(PjLayoutList.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV),
                                IsHorizontalMode);
                        }
                        else
                        {
                            result = int.Parse(PjLayoutList.ObjName).ToString();
                        }
                    }
                    else
                    {
                        if (LayoutType == 0 || LayoutType == 1)
                        {
                            string data = SplitData(
                                Utilities.Utilities.GetNameHV(PjLayoutList.ObjName, contents.PjLayoutInfo.PjLayoutNumH,
                                contents.PjLayoutInfo.PjLayoutNumV), IsHorizontalMode);
                            // In modes 0 and 1, rows or columns that come up again are merged.
                            // Mode 2 keeps appending each number, for example "1,3,4".
                            result = AddIfNotExists(result, data);
                        }
                        else
                        {
                            result += ("," + int.Parse(PjLayoutList.ObjName));
                        }
                    }
                }
            }

            return result;
        }

        private string AddIfNotExists(string strResult,string newValue)
        {
            // Compares against each comma-separated entry exactly. For example, "1,2" plus "2"
            // stays "1,2", and "1,2" plus "3" becomes "1,2,3".
            foreach (string value in strResult.Split(','))
            {
                if(value == newValue)
                {
                    return strResult;
                }
            }

            return $"{strResult},{newValue}";
        }

        private static string SplitData(string data, bool isBefore)
        {
            // When isBefore is true, the text after the first '-' is returned, so data must
            // contain at least one '-'. Otherwise the text before it is returned.
            string[] temp = data.Split('-');
            if (isBefore)
            {
                return temp[1];
            }

            return temp[0];
        }

        private void removeCameraLayout()
        {
            // If the last slot is bound to a camera, a message with LinkTo = false is sent to
            // unlink that camera from this content area before the slot is removed.
            if (!string.IsNullOrEmpty(contents.CamLayoutInfo.CamLayoutList[contents.CamLayoutInfo.CamLayoutList.Count - 1].CameraID))
            {
                var message = new CameraLinkToContenArea()
                {
                    ContentAreaId = ObjectId,
                    LinkTo = false,
                    CameraId = contents.CamLayoutInfo.CamLayoutList[contents.CamLayoutInfo.CamLayoutList.Count - 1].CameraID
                };
                WeakReferenceMessenger.Default.Send<CameraLinkToContenArea>(message);
            }
            contents.CamLayoutInfo.CamLayoutList.RemoveAt(contents.CamLayoutInfo.CamLayoutList.Count - 1);
        }

        /// <summary>
        /// 表示しているプロジェクターの場所設定情報を作成する。
        /// </summary>
        private List<object> CreateLayoutInfo()
        {
            // The receiver reads this as a list by position: object ID, area view models, "1" for
            // horizontal or "2" otherwise, layout type, orientation text and camera count.
            // Changing the order breaks the reader.
            List<object> returnValue = new List<object>();
            List<PjLayoutViewModel> pjAreaList = new List<PjLayoutViewModel>();
            pjAreaList = CreatePjLayoutInfo();
            returnValue.Add(contents.ObjId);
            returnValue.Add(pjAreaList);
            returnValue.Add(IsHorizontalMode ? "1" : "2");
            returnValue.Add(LayoutType);
            // "LandScape" is also the result for orientation modes not matched below.
            string orientationModeText = "LandScape";
            if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.TopLeft || contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.TopLeft_Orientation)
            {
                orientationModeText = "LandScape";
            }
            else if (contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.TopLeft_Pitch90 ||
                contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.TopLeft_Pitch270)
            {
                orientationModeText = "Portrait";
            }
            returnValue.Add(orientationModeText);
            returnValue.Add(CameraUnits);
            return returnValue;
        }

        private void SendPjLocationInfo()
        {
            // The same data as CreateLayoutInfo, but in a different order, with LayoutType as a
            // string and no orientation text. It is sent under the PJRefershCameraPjLayout token,
            // whose receivers read the entries by position.
            List<PjLayoutViewModel> pjAreaList = new List<PjLayoutViewModel>();
            pjAreaList = CreatePjLayoutInfo();

            List<object> param = new List<object>();
            param.Add(pjAreaList);
            param.Add(contents.ObjId);
            param.Add(IsHorizontalMode ? "1" : "2");
            param.Add(CameraUnits);
            param.Add(LayoutType.ToString());

            WeakReferenceMessenger.Default.Send<List<object>, string>(param, MessageToken.PJRefershCameraPjLayout);

        }

        private void RefreshAutoPlacementBtnEnable()
        {
            // The auto-placement button is enabled only while at least one camera slot has no
            // camera bound to it.
            bool flag = false;
            foreach (var cameraLayout in contents.CamLayoutInfo.CamLayoutList)
            {
                if (string.IsNullOrEmpty(cameraLayout.CameraID))
                {
                    flag = true;
                    break;
                }
            }
            AutoBtnEnable = flag;

            // While blnInit is true, detection results are kept. Otherwise every change here
            // throws them away.
            if (!blnInit)
            {
                ClearDetectGrid();
            }
        }

        private void ClearDetectGrid()
        {
            // Clears the output results and every camera's projector filters and detection flags,
            // and turns off detection for each row.
            CameraInfoOutPutResults.Clear();
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
            if (CameraSettingList.Count > 0)
            {
                CameraSettingList.ToList().ForEach(item => item.CanDetection = false);
            }
            ShowDetectResult = false;
        }

        private void ClearDetectGrid(string ContentAreaID)
        {
            // Acts only when the ID is this page's content area. Unlike the overload without an
            // argument, it leaves the filter lists alone, clears the layout state, and then
            // refreshes the status texts.
            if (ContentAreaID.Equals(contents.ObjId))
            {
                CameraInfoOutPutResults.Clear();
                if (CameraSettingList.Count > 0)
                {
                    CameraSettingList.ToList().ForEach(item => item.CanDetection = false);
                }
                ShowDetectResult = false;
                ClearCameraLayoutState();
                updateMsg();
            }
        }

        private void RefreshCamLayoutHV()
        {
            // In mode 2 the camera grid copies the projector grid. Otherwise the cameras form one
            // row or one column; for example, 3 cameras in horizontal mode give H = 3, V = 1.
            if (LayoutType == 2)
            {
                contents.CamLayoutInfo.CamLayoutNumH = contents.PjLayoutInfo.PjLayoutNumH;
                contents.CamLayoutInfo.CamLayoutNumV = contents.PjLayoutInfo.PjLayoutNumV;
            }
            else
            {
                if (IsHorizontalMode)
                {
                    contents.CamLayoutInfo.CamLayoutNumH = CameraUnits;
                    contents.CamLayoutInfo.CamLayoutNumV = 1;
                }
                else
                {
                    contents.CamLayoutInfo.CamLayoutNumH = 1;
                    contents.CamLayoutInfo.CamLayoutNumV = CameraUnits;
                }
            }
        }

        private void RefreshCameraUnits()
        {
           // One camera per projector cell. For example, a 3×2 projector grid gives 6 cameras.
           CameraUnits = contents.PjLayoutInfo.PjLayoutNumH * contents.PjLayoutInfo.PjLayoutNumV;
        }

        private void RefreshUnitEnable()
        {
            // In mode 2 the camera count and orientation are set by the projector grid, so their
            // controls are turned off.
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

        private void RefreshModeEnable()
        {
            int pjH = contents.PjLayoutInfo.PjLayoutNumH;
            int pjV = contents.PjLayoutInfo.PjLayoutNumV;
            // 6分割以内だけ、１ｘ１画像補助モードはＯＫ：
            if (pjH * pjV <= 6)
            {
                OneByoneEnabled = true;
                if (LayoutType == 2)
                {
                    // blnInit is false while CameraUnits is assigned and is set to true
                    // afterwards, whatever its value was before.
                    blnInit = false;
                    CameraUnits = pjH * pjV;
                    blnInit = true;
                }
            }
            else
            {
                OneByoneEnabled = false;
                if(LayoutType == 2)
                {
                    UpdateLayoutType(0);
                    contents.LayoutType = 0;
                }
            }
        }

        private void loadCameraPanel()
        {
            var geometryPage = App.GetService<GeomtryPage>();
            // Calls ShowPanel with null on the geometry page when the service resolves one.
            geometryPage?.ShowPanel(null);
        }

        private void LoadDetectGridResult()
        {
            CameraInfoOutPutResults.Clear();
            if (contents != null)
            {
                for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    if (contents.CamLayoutInfo.CamLayoutList[i].IsDetectGridDone)
                    {
                        // The results collection is passed in and replaced on each call, so the
                        // results add up over every camera that has finished grid detection.
                        CameraInfoOutPutResults = _autoAdjust.ShowDetectGridResult(i, CameraInfoOutPutResults,
                            contents);
                    }

                    if (contents.CamLayoutInfo.CamLayoutList[i].PjObjectFilterList.Count != 0 && CameraSettingList.Count > 0)
                    {
                        // CamLayoutList and CameraSettingList are matched by position. A camera
                        // that has projector filters gets detection enabled.
                        CameraSettingList[i].CanDetection = true;
                    }
                }

            }

            if (contents != null)
            {
                // The detection results are shown only when every camera has finished grid
                // detection. An empty camera list also counts as finished.
                if (contents.CamLayoutInfo.CamLayoutList.Any(obj => !obj.IsDetectGridDone))
                {
                    ShowDetectResult = false;
                }
                else
                {
                    ShowDetectResult = true;
                }
            }
        }

        public void updateMsg()
        {
            // Both status columns are refreshed from the current layout flags before checkStatus
            // runs.
            updateCameraReliability();
            updateCameraExposureReliability();
            checkStatus();
        }

        private void updateCameraReliability()
        {
            foreach (var settingItem in CameraSettingList)
            {
                CameraObject cameraObj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(settingItem.CameraId);

                if (cameraObj != null)
                {
                    // The layout is found by camera ID, not by the row's Index.
                    var camLayout = contents.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == settingItem.CameraId);

                    double detection = 0;

                    try
                    {
                        // A bound camera with no layout raises an exception, which the catch below
                        // logs. That row's texts are then left unchanged.
                        if (camLayout == null)
                        {
                            throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs updateCameraReliability camLayout is null");
                        }

                        if (camLayout.IsDetectGridDone)
                        {
                            detection = GetDetectGridResult(contents.CamLayoutInfo.CamLayoutList.IndexOf(camLayout));
                        }

                        // detection is only computed after grid detection is done, so an
                        // unfinished camera always shows "---".
                        if (camLayout.IsDetectGridDone == false && detection == 0)
                        {
                            settingItem.Detection = "---";
                            settingItem.DetectionTextColor = new SolidColorBrush(Colors.White);
                        }
                        else
                        {
                            // Thresholds: below 10 is Poor, from 10 up to but not including 50 is
                            // Fair, and 50 or more is Good. For example, 35 shows Fair.
                            if (detection < 10)
                            {
                                settingItem.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Poor");
                                settingItem.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF64032"));
                            }
                            else if (detection >= 10 && detection < 50)
                            {
                                settingItem.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair");
                                settingItem.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFEB8E03"));
                            }
                            else if (detection >= 50)
                            {
                                settingItem.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Good");
                                settingItem.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00D583"));
                            }
                        }
                    }
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                    }
                }
                else
                {
                    settingItem.Detection = "---";
                    settingItem.DetectionTextColor = new SolidColorBrush(Colors.White);
                }
            }
        }

        private void updateCameraExposureReliability()
        {
            foreach (var settingItem in CameraSettingList)
            {
                CameraObject cameraObj = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(settingItem.CameraId);
                if (cameraObj != null)
                {
                    var camLayout = contents.CamLayoutInfo.CamLayoutList.FirstOrDefault(o => o.CameraID == settingItem.CameraId);

                    string exposureResult = string.Empty;

                    try
                    {
                        if (camLayout == null)
                        {
                            throw new InvalidOperationException("ContentAreaProjectorAutoAdjustViewModel.cs updateCameraExposureReliability camLayout is null");
                        }

                        // The stored exposure result is read only when the camera's exposure
                        // adjustment is done and the root panel has auto-adjust camera info. If
                        // that info is empty, exposureResult stays empty.
                        if (camLayout.IsExposureGridDone && ProjectorrootPanel.m_ViewModel.AutoAdjustCameraInfo.Count != 0)
                        {
                            exposureResult = camLayout.ExposureResults;
                        }

                        if (camLayout.IsExposureGridDone == false)
                        {
                            settingItem.ExposureStatus = "---";
                            settingItem.ExposureTextColor = new SolidColorBrush(Colors.White);
                        }
                        else
                        {
                            // An empty result means success, and any text means failure. A
                            // finished camera with no root-panel camera info therefore shows
                            // Success.
                            if (string.IsNullOrEmpty(exposureResult))
                            {
                                settingItem.ExposureStatus = LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Success");
                                settingItem.ExposureTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00D583"));
                            }
                            else
                            {

                                settingItem.ExposureStatus = LanguageUtils.GetLanguageText("O_CA_CLIST_ExposureAdjust_Failure");
                                settingItem.ExposureTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFEB33"));
                            }
                        }
                    }
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                    }
                }
                else
                {
                    // Rows whose camera ID does not resolve to a camera object are reset to "---"
                    // in white.
                    settingItem.ExposureStatus = "---";
                    settingItem.ExposureTextColor = new SolidColorBrush(Colors.White);
                }
            }
        }
    }
}
