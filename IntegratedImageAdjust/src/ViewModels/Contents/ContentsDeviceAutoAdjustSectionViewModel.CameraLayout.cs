/*
 * Manages the camera side of a content area's auto-adjust page: it keeps the content's camera
 * layout list, the CameraSettingList rows and the FMPCameraInfoAreaList entries in step by index
 * as cameras are added or removed. It also captures camera images into per-camera folders under
 * the workspace, sends FMP test patterns and edge-blending commands to projector outputs, and
 * checks measured progress values and the checkpoint file against 10 and 50 thresholds. Detection
 * rows are shown as localized text in CameraSettingList and copied, converted back to language
 * keys, into AutoAdjustDetectionList for the selected camera or for all cameras.
 */
using LorviZa.SingletonModel;
namespace LorviZa.ViewModels.Contents
{
    using CommunityToolkit.Mvvm.Messaging;
    using IIAController.Controller;
    using Wpf.Ui.Common.Interfaces;
    using System.Collections.Generic;
    using LorviZa.Model;
    using LorviZa.ViewModels.Camera;
    using LorviZa.ViewModels.Common;
    using LorviZa.ViewModels.Messager;
    using LorviZa.Controller;
    using LorviZa.Service;
    using LorviZa.Utilities;
    using LorviZa.Views.Pages.Contents;
    using LorviZa.Views.Windows;
    using System;
    using Newtonsoft.Json;
    using System.Windows;
    using System.Windows.Media;
    using System.Linq;
    using System.IO;
    using System.Windows.Threading;
    using System.Threading;

    /// <summary>
    /// ContentsDeviceAutoAdjustSectionViewModel class.
    /// </summary>
    public partial class ContentsDeviceAutoAdjustSectionViewModel : BasePageViewModel, INavigationAware
    {
        /// <summary>
        /// Results with no areas are skipped first, because All over an empty area list is true;
        /// the answer is true when some remaining result has every area below 10.
        /// </summary>
        private bool GetRatioLessThan10Percent()
        {
            return CameraInfoOutPutResults.Where(result => result.CameraInfoAreas.Count > 0).Any(result =>
              result.CameraInfoAreas.All(area => area.Progress < 10));
        }
        /// <summary>
        /// No empty-area filter is applied here, so a result whose CameraInfoAreas is empty
        /// satisfies All and makes this return true by itself.
        /// </summary>
        private bool GetRatioBetween10And50Percent()
        {
            return CameraInfoOutPutResults.Any(result =>
               result.CameraInfoAreas.All(area => area.Progress >= 10 && area.Progress < 50));
        }

        /// <summary>
        /// Each result needs only one area at 50 or more. A result with no areas gives false, and
        /// an empty CameraInfoOutPutResults gives true.
        /// </summary>
        public bool AllCameraInfoAreasHaveProgressGreaterThan50()
        {
            return CameraInfoOutPutResults.All(model =>
                model.CameraInfoAreas.Any(area => area.Progress >= 50)
                );
        }
        /// <summary>
        /// Returns true unless checkpoint.json exists, deserializes to an object, and none of the
        /// entries chosen for this output has an effective_point_ratio of 50 or more. A missing
        /// file or a null deserialization result therefore counts as passing.
        /// </summary>
        private bool GetOutPutResultThan50(int outputid)
        {
            bool result = true;
            // The checkpoint is read from workspace\<content ObjId>\checkpoint.json.
            string checkpointPath = ProjectManager.GetInstance().GetWorkspace() + "\\" + contents.ObjId + "\\" + "checkpoint.json";
            CheckPointResult? resultObject = null;
            if (File.Exists(checkpointPath))
            {
                resultObject = JsonConvert.DeserializeObject<CheckPointResult>(File.ReadAllText(checkpointPath));
            }

            // The output id is turned into text with + "" before being passed as the file-name
            // filter.
            if (resultObject != null && _autoAdjust.FMPFilterByFileName(resultObject.result, outputid + "").Count(item => item.effective_point_ratio >= 50) == 0)
            {
                result = false;
            }

            return result;
        }
        /// <summary>
        /// True as soon as at least one output result has CommonValid equal to 1; an empty result
        /// list gives false.
        /// </summary>
        private bool FMPCommandValidChecked()
        {
            bool result = false;
            if (CameraInfoOutPutResults.Count(item => item.CommonValid == 1) > 0)
            {
                result = true;
            }
            return result;
        }


        /// <summary>
        /// setCameraLayoutList
        /// </summary>
        private void setCameraLayoutList()
        {
            // The list is rebuilt from scratch, and it reads CamLayoutList[0..CameraUnits-1], so
            // CamLayoutList must already hold at least CameraUnits entries or the indexer throws.
            CameraSettingList.Clear();
            for (int i = 0; i < CameraUnits; i++)
            {
                var camLayout = contents.CamLayoutInfo.CamLayoutList[i];

                var obj = new CameraLayoutSetting();
                obj.CameraId = camLayout.CameraID;
                obj.ProjectionArea = getPjLayoutInCamLayout(camLayout);
                obj.Detection = "---";
                obj.DetectionTextColor = new SolidColorBrush(Colors.White);
                obj.ExposureStatus = "---";
                obj.ExposureTextColor = new SolidColorBrush(Colors.White);
                // Index equals the row's position, which changeCameraLayout and the removal paths
                // rely on when they remove by index.
                obj.Index = i;
                this.CameraSettingList.Add(obj);
            }
        }


        /// <summary>
        /// createSelectCameraList
        /// </summary>
        private void CreateSelectCameraList()
        {
            // The list is rebuilt on each call and starts with one default CameraInfoItem ahead of
            // the real cameras.
            CameraList.Clear();
            CameraList.Add(new CameraInfoItem());
            // Only non-3D cameras are offered, and only those with no parent or whose parent is
            // this content area.
            List<CameraObject> cameras = IIAController.Controller.MasterDataManager.Default.CameraList.FindAll(o => !o.Is3DObject && (string.IsNullOrEmpty(o.ParentId) || o.ParentId == this.ObjectId));
            if (cameras.Count > 0)
            {
                foreach (var obj in cameras)
                {
                    var cameraItem = new CameraInfoItem();
                    cameraItem.CameraID = obj.ObjId;
                    cameraItem.CameraName = obj.ObjName;
                    cameraItem.IsShow = true;
                    CameraList.Add(cameraItem);
                }
            }

            // ToList iterates over a copy, so removing items from CameraList inside the loop does
            // not break the enumeration; entries with an empty CameraID are never removed.
            this.CameraList.ToList().ForEach(m =>
            {
                if (!string.IsNullOrEmpty(m.CameraID) && !IIAController.Controller.MasterDataManager.Default.CameraList.Exists(o => o.ObjId == m.CameraID))
                    this.CameraList.Remove(m);
            });
        }

        /// <summary>
        /// ErrorCameraLayoutState
        /// </summary>
        private void ErrorCameraLayoutState()
        {
            // Every row whose camera still resolves to a CameraObject is marked with the error;
            // rows without a camera keep their current text and colour.
            foreach (var cameralayout in CameraSettingList)
            {
                CameraObject? cameraObject = IIAController.Controller.MasterDataManager.Default.GetObject(cameralayout.CameraId) as CameraObject;
                if (cameraObject != null)
                {
                    cameralayout.Detection = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error");
                    cameralayout.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF64032"));
                }
            }

            foreach (var cameralayout in this.AutoAdjustDetectionList)
            {
                CameraObject? cameraObject = IIAController.Controller.MasterDataManager.Default.GetObject(cameralayout.CameraID) as CameraObject;
                if (cameraObject != null)
                {
                    // The detection list stores the language key rather than the translated text,
                    // matching what DetectionType produces when that list is built.
                    cameralayout.Detection = "O_CA_CL_Reliability_Error";
                    cameralayout.DetectionTextColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF64032"));
                }
            }
        }

        /// <summary>
        /// GetPjLayoutInCamLayout
        /// </summary>
        private string getPjLayoutInCamLayout(CamLayout cl)
        {
            string strResult = string.Empty;
            // Joins the names of the projector layouts in PjObjIdList order with commas, skipping
            // ids not found; for ids [a, b, c] with b missing and names A and C, the result is
            // "A,C". An empty id list gives an empty string.
            foreach (var pjid in cl.PjObjIdList)
            {
                var prLayout = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == pjid);
                if (prLayout != null)
                {
                    if (string.IsNullOrEmpty(strResult))
                    {
                        strResult = prLayout.ObjName;
                    }
                    else
                    {
                        strResult = strResult + "," + prLayout.ObjName;
                    }
                }
            }

            return strResult;
        }

        /// <summary>
        /// initCameraLayout 初期化カメラレイアウトを1個格納
        /// </summary>
        private void initCameraLayout()
        {
            // The new layout has no camera yet and references every projector layout currently in
            // the content, in list order.
            var camLayoutObject = new CamLayout();
            camLayoutObject.CameraID = string.Empty;
            camLayoutObject.ParentId = contents.ObjId;

            //PJレイアウトの情報を格納
            for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                camLayoutObject.PjObjIdList.Add(contents.PjLayoutInfo.PjLayoutList[i].ObjId);
            }

            //カメラレイアウトを格納
            contents.CamLayoutInfo.CamLayoutList.Add(camLayoutObject);
        }


        /// <summary>
        /// 画像_CA_CL_角度反転設定のチェックボックス判断
        /// v1.1.0以前はカメラが一つしかない場合は、垂直配置／ヘッドで設定する、水平配置／フットで設定する　のラジオボタンが灰色（非アクティブ）となります
        /// </summary>
        private void RefreshHorVerMode()
        {
            // With more than one camera both alignment choices are enabled; with one camera or
            // none they are disabled, and a vertical setting is switched to horizontal in both the
            // content object and the view-model property.
            if (this.CameraUnits > 1)
            {
                VerModeEnabled = true;
                HorModeEnabled = true;
            }
            else
            {
                VerModeEnabled = false;
                HorModeEnabled = false;

                if (this.IsVerticalAlignmentMode == true)
                {
                    this.contents.IsHorizontalMode = true;
                    this.IsHorizontalMode = true;
                    this.IsVerticalAlignmentMode = false;
                }
            }

        }

        /// <summary>
        /// レイアウト設定_370：タイプ
        /// </summary>

        private void RefreshType()
        {

            // The R360 option needs at least five projector layouts. Below that it is disabled,
            // and a layout type of 1 is reset to 0 and applied through UpdateLayoutType.
            if (this.contents.PjLayoutInfo.PjLayoutList.Count >= 5)
            {
                R360ModeEnabled = true;
            }
            else
            {
                if (this.LayoutType == 1)
                {
                    this.contents.LayoutType = 0;
                    this.UpdateLayoutType(this.contents.LayoutType);
                }

                R360ModeEnabled = false;
            }

        }

        /// <summary>
        /// Walks the projector grid V by H by S and, for each FMP output, shows a white test
        /// pattern, sets geometry mode value 1 and then sends EDGE BLENDING with value 0. The
        /// return value stays 0.
        /// </summary>
        private int SwtichTestPatternForAutoAdjuest()
        {
            var result = 0;
            var hNum = contents.PjLayoutInfo.PjLayoutNumH;
            var vNum = contents.PjLayoutInfo.PjLayoutNumV;
            var sNum = contents.PjLayoutInfo.PjLayoutNumS;

            // layoutIndex is the area index and advances once per grid cell, so a layout with an
            // empty first device ID is skipped.
            int layoutIndex = 0;
            for (int v = 0; v < vNum; v++)
            {
                for (int h = 0; h < hNum; h++)
                {
                    // The S loop runs with the same layoutIndex each time, so with sNum 2 the same
                    // output receives the commands twice.
                    for (int s = 0; s < sNum; s++)
                    {

                        // The count check guards grids larger than the layout list; DevicseID must
                        // hold at least one element, because index 0 is read without a length
                        // check.
                        if (layoutIndex < contents.PjLayoutInfo.PjLayoutList.Count && !string.IsNullOrEmpty(contents.PjLayoutInfo.PjLayoutList[layoutIndex].DevicseID[0]))
                        {
                            var key = contents.PjLayoutInfo.PjLayoutList[layoutIndex].DevicseID[0];
                            if (IIAController.Controller.MasterDataManager.Default.GetObject(key) is FmpOutput)
                            {

                                var fmpController = GetFmpControllerByOutput(key);

                                var op_num = GetFmpOutputIndex(key);

                                fmpController.SetTestPattern("White", op_num, false);
                                //エッジブレンディング（警告状態クリア）
                                IIAPjCmdValueSet value;
                                value = new IIAPjCmdValueSet() { valueIdx = 1 };

                                fmpController.SetGeometoryMode(op_num, value);
                                {
                                    // The same value object is reused, so valueIdx is changed to 0
                                    // only after SetGeometoryMode has been called with 1.
                                    value.valueIdx = 0;

                                    fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING",
                                        op_num, value);
                                }


                            }
                            else
                            {
                                var ptzController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, key);
                                
                            }

                        }


                    }

                    layoutIndex++;




                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the grid walk above, this visits every projector layout of the given object in
        /// list order, and it does not skip an empty first device ID before looking it up. A null
        /// pattern sends nothing; the return value stays 0.
        /// </summary>
        private int SetAllFmpTestPattern(ContentsOutlineObject contentsOutlineObject, string testPattern)
        {

            var result = 0;
            for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                var key = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i].DevicseID[0];
                if (IIAController.Controller.MasterDataManager.Default.GetObject(key) is FmpOutput)
                {
                    var fmpController = GetFmpControllerByOutput(key);

                    var op_num = GetFmpOutputIndex(key);

                    if (testPattern != null)
                    {
                        fmpController.SetTestPattern(testPattern, op_num, false);
                    }

                }

            }


            return result;
        }


        /// <summary>
        /// Captures cursor_adjust.png for each assigned camera in row-major order; cell (v, h) maps
        /// to layout v * hNum + h, so with hNum 3 the cell (1, 2) is layout 5 and is saved under
        /// Cam006.
        /// </summary>
        private int DoCaptureForCursorAdjust()
        {
            var result = 0;

            var hNum = contents.CamLayoutInfo.CamLayoutNumH;
            var vNum = contents.CamLayoutInfo.CamLayoutNumV;

            for (int v = 0; v < vNum; v++)
            {
                for (int h = 0; h < hNum; h++)
                {
                    var i = v * hNum + h;
                    if (i < contents.CamLayoutInfo.CamLayoutList.Count && !string.IsNullOrEmpty(contents.CamLayoutInfo.CamLayoutList[i].CameraID))
                    {
                        var camID = contents.CamLayoutInfo.CamLayoutList[i].CameraID;

                        var cameraController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camID);
                        string filepath = ProjectManager.GetInstance().GetWorkspace();
                        filepath = filepath + "\\" + contents.ObjId;
                        var imagePath = string.Format("{0}\\testK\\Cam{1}\\cursor_adjust.png", filepath, (i + 1).ToString("000"));
                        // In no-connect-camera mode an existing image is reused; in every other
                        // case the camera captures again and overwrites the file.
                        if (!File.Exists(imagePath) || !GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNoConnectCameraMode)
                            cameraController.Capture(imagePath);
                        // A missing file after capture sets -1, but break leaves only the H loop,
                        // so later rows are still captured and the method still returns -1.
                        if (!File.Exists(imagePath))
                        {
                            result = -1;
                            break;
                        }

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// changeCameraLayout カメラレイアウトの数を変更
        /// </summary>
        private void changeCameraLayout()
        {
            // Zero or negative unit counts are ignored, so at least one layout always remains.
            if (CameraUnits < 1)
                return;

            // カメラレイアウトの増加
            if (CameraUnits > CameraSettingList.Count)
            {
                while (CameraUnits > contents.CamLayoutInfo.CamLayoutList.Count)
                {
                    if (CameraUnits > contents.CamLayoutInfo.CamLayoutList.Count)
                    {
                        addCameraLayout();
                        //指定したものを追加する
                        var newLayout = contents.CamLayoutInfo.CamLayoutList[contents.CamLayoutInfo.CamLayoutList.Count - 1];
                        var obj = new CameraLayoutSetting();
                        obj.CameraId = newLayout.CameraID;
                        obj.ProjectionArea = getPjLayoutInCamLayout(newLayout);
                        obj.Detection = "---";
                        obj.ExposureStatus = "---";
                        obj.DetectionTextColor = new SolidColorBrush(Colors.White);
                        obj.ExposureTextColor = new SolidColorBrush(Colors.White);
                        // The new row's Index is the position of the layout just appended, keeping
                        // rows and layouts aligned.
                        obj.Index = contents.CamLayoutInfo.CamLayoutList.Count - 1;
                        this.CameraSettingList.Add(obj);

                        // An FMP panel entry is added with the same index, so
                        // FMPCameraInfoAreaList grows in step with the rows.
                        this.AddFMPRootPanelItem(obj.CameraId, obj.Index);
                    }
                }
                return;
            }

            // カメラレイアウトの減少
            if (CameraUnits < CameraSettingList.Count)
            {
                // Removes from the end until the layout count matches CameraUnits. The row and the
                // FMP area entry are removed at the layout's last index before the layout itself,
                // so all three lists shrink together.
                while (CameraUnits < contents.CamLayoutInfo.CamLayoutList.Count)
                {
                    var lastLayoutIndex = contents.CamLayoutInfo.CamLayoutList.Count - 1;
                    this.CameraSettingList.RemoveAt(lastLayoutIndex);
                    FMPCameraInfoAreaList.RemoveAt(lastLayoutIndex);
                    removeCameraLayout();
                }
                return;
            }
        }

        /// <summary>
        /// addCameraLayout カメラレイアウトを1個追加
        /// </summary>
        private void addCameraLayout()
        {
            var camLayoutObject = new CamLayout();
            camLayoutObject.CameraID = string.Empty;
            camLayoutObject.ParentId = contents.ObjId;

            //PJレイアウトの情報を格納
            for (int i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                camLayoutObject.PjObjIdList.Add(contents.PjLayoutInfo.PjLayoutList[i].ObjId);
            }

            //カメラレイアウトを格納
            contents.CamLayoutInfo.CamLayoutList.Add(camLayoutObject);
        }

        /// <summary>
        /// removeCameraLayout　カメラレイアウトを1個削除
        /// </summary>
        private void removeCameraLayout()
        {
            // If the last layout has a camera, an unlink message for that camera and this content
            // area is sent before the layout is removed; the list must not be empty here.
            if (!string.IsNullOrEmpty(contents.CamLayoutInfo.CamLayoutList[contents.CamLayoutInfo.CamLayoutList.Count - 1].CameraID))
            {
                var message = new CameraLinkToContenArea();
                message.ContentAreaId = this.ObjectId;
                message.LinkTo = false;
                message.CameraId = contents.CamLayoutInfo.CamLayoutList[contents.CamLayoutInfo.CamLayoutList.Count - 1].CameraID;

                WeakReferenceMessenger.Default.Send(message);
            }
            contents.CamLayoutInfo.CamLayoutList.RemoveAt(contents.CamLayoutInfo.CamLayoutList.Count - 1);
        }

        /// <summary>
        /// Fills the FMP area entry at cameraLayoutIndex with a fresh capture when the camera
        /// resolves and has a controller, and clears it when the camera is unknown. If the camera
        /// resolves but has no controller, the entry is left unchanged.
        /// </summary>
        private void ShowImage(int cameraLayoutIndex, string cameraID)
        {
            CameraObject? camera = IIAController.Controller.MasterDataManager.Default.GetObject(cameraID) as CameraObject;

            var model = FMPCameraInfoAreaList[cameraLayoutIndex];

            if (camera != null)
            {
                CameraController? cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camera.ObjId) as CameraController;
                cameraController?.StopCameraLive();
                if (cameraController != null)
                {
                    model.ContentAreaID = this.ObjectId;
                    model.CameraID = cameraID;
                    model.IsFlip = camera.SettingInfo.IsFlip;
                    model.RotationAngle = camera.SettingInfo.RotationAngle;
                    // ContentAreaID is assigned twice, and this assignment is the one that
                    // remains.
                    model.ContentAreaID = this.contents.ObjId;
                    // The stored layout index is 1-based, so layout 0 appears as 1, matching the
                    // Cam001 folder.
                    model.CameraLayoutIndex = cameraLayoutIndex + 1;
                    model.CameraName = camera.ObjName;

                    model.ResultImagePath = cameraCapture(cameraController, ObjectId, cameraLayoutIndex + 1);
                };

            }
            else
            {
                model.IsFlip = false;
                model.RotationAngle = 0;
                model.ContentAreaID = "";
                model.CameraID = "";
                model.CameraLayoutIndex = 0;
                model.CameraName = "";
                model.ResultImagePath = "";


            }
        }

        /// <summary>
        /// Builds workspace\&lt;area id&gt;\testK\CamNNN with the index padded to three digits
        /// (index 7 gives Cam007), creates the folder, captures ContentsArea_Capture.png and stops
        /// live view.
        /// </summary>
        private string cameraCapture(CameraController cameraController, string contentAreaId, int cameraIndex)
        {
            var path = string.Format("{0}\\{1}\\testK\\Cam{2:D3}", ProjectManager.GetInstance().GetWorkspace(), contentAreaId, cameraIndex);
            Directory.CreateDirectory(path);
            var fileName = string.Format("{0}\\ContentsArea_Capture.png", path);
            cameraController.Capture(fileName);
            cameraController.StopCameraLive();

            return fileName;
        }

        private void ALLStopCameraLive()
        {

            var data = contents;

            // Stops live view for every layout that has a camera assigned; layouts with an empty
            // CameraID are skipped.
            for (int i = 0; i < data.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                if (!string.IsNullOrEmpty(data.CamLayoutInfo.CamLayoutList[i].CameraID))
                {
                    var cameraController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, data.CamLayoutInfo.CamLayoutList[i].CameraID);
                    cameraController.StopCameraLive();
                }
            }

        }

        /// <summary>
        /// Runs inside the progress dialog: after a 1.5 second pause it clears the target panel's
        /// camera info, then captures each assigned camera and adds one entry per capture.
        /// </summary>
        private void SelectAllCamera(ProjectorContentsAdjustPanel rootPane)
        {
            ProgressBarWindow.ShowDialog(null, () =>
            {

                var contentArea = contents;
                Thread.Sleep(1500);
                // Collection changes go through Application.Current.Dispatcher.Invoke so that they
                // run on the UI thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    rootPane.m_ViewModel.AutoAdjustCameraInfo.Clear();
                }));
                for (int i = 0; i < contentArea.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    CamLayout item = contentArea.CamLayoutInfo.CamLayoutList[i];
                    if (!string.IsNullOrEmpty(item.CameraID))
                    {
                        var cameraController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, item.CameraID) as CameraController;
                        var path = string.Format("{0}\\{1}\\testK\\Cam{2:D3}", ProjectManager.GetInstance().GetWorkspace(), contentArea.ObjId, i + 1);
                        Directory.CreateDirectory(path);
                        var imagePath = string.Format("{0}\\ContentsArea_Capture.png", path);

                        if (cameraController != null)
                        {

                            cameraController.Capture(imagePath);
                            cameraController.StopCameraLive();


                            CameraObject? camera = IIAController.Controller.MasterDataManager.Default.GetObject(item.CameraID) as CameraObject;
                            // Invoke is synchronous, so the lambda reads the loop variable i
                            // before the loop advances and CameraLayoutIndex gets the intended
                            // 1-based value.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                rootPane.m_ViewModel.AutoAdjustCameraInfo.Add(new ExposureInfoArea
                                {
                                    CameraID = item.CameraID,
                                    CameraName = camera.ObjName,
                                    ResultImagePath = imagePath,
                                    IsFlip = camera.SettingInfo.IsFlip,
                                    RotationAngle = camera.SettingInfo.RotationAngle,
                                    ContentAreaID = contentArea.ObjId,
                                    CameraLayoutIndex = i + 1
                                });
                            }));
                        }
                        else
                        {
                            // An assigned camera without a controller aborts the whole loop;
                            // entries added before it stay in the panel.
                            throw new InvalidOperationException("ContentsDeviceAutoAdjustSectionViewModel.cs SelectAllCamera cameraController is null");
                        }

                    }
                }


            });
        }


        /// <summary>
        /// Disables and empties every projector filter on every camera layout of the given content
        /// area.
        /// </summary>
        private void ClearFilterSetting(ContentsOutlineObject contentArea)
        {
            foreach (CamLayout item in contentArea.CamLayoutInfo.CamLayoutList)
            {
                item.PjObjectFilterList.ForEach(obj => obj.FilterEnable = false);
                item.PjObjectFilterList.ForEach(obj => obj.FilterList.Clear());

            }

        }

        /// <summary>
        /// When the selected item's CameraID is "1", every row with a camera is copied; otherwise
        /// only the first row whose CameraId equals the selection is copied. Detection text is
        /// converted back to a language key, and each copied camera id is cast to CameraObject, so
        /// it must resolve.
        /// </summary>
        private void UpdatAutoAdjustDetection()
        {
            if (ComDeviceSelectItem.CameraID.Equals("1"))
            {
                this.AutoAdjustDetectionList.Clear();
                foreach (var obj in CameraSettingList)
                {
                    if (!string.IsNullOrEmpty(obj.CameraId))
                    {
                        var model = new AutoAdjustDetectionItem();
                        model.Detection = DetectionType(obj.Detection).ToString();
                        model.CameraID = obj.CameraId;
                        model.ExposureStatus = ExposureType(obj.ExposureStatus).ToString();
                        var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(obj.CameraId)!;
                        model.CameraName = camera.ObjName;
                        model.DetectionTextColor = obj.DetectionTextColor;
                        model.ExposureTextColor = obj.ExposureTextColor;
                        model.Index = obj.Index;
                        this.AutoAdjustDetectionList.Add(model);
                    }

                }

            }
            else
            {
                this.AutoAdjustDetectionList.Clear();
                foreach (var obj in CameraSettingList)
                {
                    if (ComDeviceSelectItem.CameraID.Equals(obj.CameraId))
                    {
                        var model = new AutoAdjustDetectionItem();
                        model.Detection = DetectionType(obj.Detection).ToString();
                        model.CameraID = obj.CameraId;
                        model.ExposureStatus = ExposureType(obj.ExposureStatus).ToString();
                        var camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(obj.CameraId)!;
                        model.CameraName = camera.ObjName;
                        model.DetectionTextColor = obj.DetectionTextColor;
                        model.ExposureTextColor = obj.ExposureTextColor;
                        model.Index = obj.Index;
                        this.AutoAdjustDetectionList.Add(model);
                        break;
                    }

                }

            }
        }
        /// <summary>
        /// Maps displayed, localized detection text back to its language key: the translated error
        /// text gives "O_CA_CL_Reliability_Error", the translated end text gives "GL_End", and any
        /// other text, including "---", gives "---".
        /// </summary>
        private string DetectionType(string Detection)
        {
            string detection = "---";
            if (Detection.Equals("---"))
            {
                detection = "---";
            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Error")))
            {
                detection = "O_CA_CL_Reliability_Error";

            }
            else if (Detection.Equals(LanguageUtils.GetLanguageText("GL_End")))
            {
                detection = "GL_End";
            }
            return detection;

        }

        /// <summary>
        /// Returns false when any layout already holds a camera of the same DeviceType as the
        /// chosen camera, and true when none does or when no camera is chosen.
        /// </summary>
        private bool CheckCameraModel(List<CamLayout> CamLayoutList, string CameraId)
        {
            bool result = true;

            if (string.IsNullOrEmpty(CameraId))
            {
                return true;
            }

            if (CamLayoutList.Count > 0)
            {
                foreach (var CamLayout in CamLayoutList)
                {
                    if (!string.IsNullOrEmpty(CamLayout.CameraID))
                    {
                        var Camera = IIAController.Controller.MasterDataManager.Default.GetObject(CamLayout.CameraID) as CameraObject;
                        var CameraSelec = (IIAController.Controller.MasterDataManager.Default.GetObject(CameraId) as CameraObject)?.CameraInfo.DeviceType;
                        // If neither the chosen camera nor a layout's camera resolves to a
                        // CameraObject, both sides are null and compare equal, so the result is
                        // also false.
                        if (CameraSelec == Camera?.CameraInfo.DeviceType)
                        {
                            result = false;
                            break;
                        }
                    }

                }
            }


            return result;
        }
    }
}
