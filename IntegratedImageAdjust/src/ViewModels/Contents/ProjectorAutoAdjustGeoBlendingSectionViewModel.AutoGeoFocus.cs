/*
 * Runs automatic geometric correction for one content outline object, optionally preceded by
 * zoom/shift and per-layer autofocus passes. DoAutoGeo checks its dependencies, device state,
 * projector layout and disk space, and commits the temporary margin settings. It converts cursors
 * and prepares input files, then runs the native adjustment inside a progress dialog whose work
 * and completion callbacks share the ret and error-code locals. Successful results are moved into
 * a numbered history folder and uploaded to each projector in parallel. DoAutoFocus and
 * AutoFocusExecuteByLayer share the _autoFocusCancel flag with the dialog's cancel callback, so
 * every loop can stop between cameras and areas.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using LorviZa.ViewModels.Messager;
namespace LorviZa.ViewModels.Contents
{
    public partial class ProjectorAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {
        /// <summary>
        /// RelayCommand exposes this method as a command. Each check below returns quietly on
        /// failure, except the missing-dependency case, which is logged first.
        /// </summary>
        [RelayCommand]
        private void DoAutoGeo()
        {
            // The cursor panel view model later supplies the grid counts, the coordinate mode and
            // the current camera ID, so the run cannot continue without it.
            ProjectorContentsCursorPanel cursorPanel = App.GetService<ProjectorContentsCursorPanel>();
            ProjectorContentsCursorPanelViewModel cursorPanelVM = null;
            if (cursorPanel != null)
            {
                cursorPanelVM = cursorPanel.DataContext as ProjectorContentsCursorPanelViewModel;
            }
            ContentsOutlineObject contentsOutlineObject = IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as ContentsOutlineObject;
            if (contentsOutlineObject == null || cursorPanel == null || cursorPanelVM == null)
            {
                // Throwing and catching at once turns the first missing dependency into a logged
                // InvalidOperationException that carries location info; the method then returns
                // without doing any work.
                try
                {
                    DebugInfo.GetLocation();
                    if (contentsOutlineObject == null) { throw new InvalidOperationException(DebugInfo.FormatMessage("contentsOutlineObject is null")); }
                    if (cursorPanel == null) { throw new InvalidOperationException(DebugInfo.FormatMessage("cursorPanel is null")); }
                    if (cursorPanelVM == null) { throw new InvalidOperationException(DebugInfo.FormatMessage("cursorPanelVM is null")); }
                }
                catch (InvalidOperationException ex) { LogUtils.Error(ex); }
                return;
            }

            // The message is answered synchronously with a string. A response equal to
            // false.ToString() ("False") stops the run before anything is changed.
            UpdateDeviceRequestMessage result = WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(this.ObjectId, true));
            if (result.Response.Equals(false.ToString()))
            {
                return;
            }

            // A single projector layout with no device, or with an empty first device ID, aborts
            // the whole run.
            foreach (PjLayout layout in contentsOutlineObject.PjLayoutInfo.PjLayoutList)
            {
                if (layout.DevicseID.Count <= 0 || string.IsNullOrEmpty(layout.DevicseID[0]))
                {
                    return;
                }
            }

            // Runs before any settings or files are touched, so a failed disk check leaves the
            // contents unchanged.
            if (!Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contents, 1))
            {
                return;
            }

            // Zoom/Shiftとピント調整を実施する
            if (IsSizeOptimization)
            {
                // Zoom/shift and focus each show their own progress dialog and finish before
                // geometry starts; their return values are not used here.
                DoAutoZoomShift();
                DoAutoFocus();
            }

            // Grid counts are copied from the cursor panel before the input files are prepared
            // below.
            contents.NumH = cursorPanelVM.HorGridNum;
            contents.NumV = cursorPanelVM.VerGridNum;

            // Commits the Temp* margin settings to the live ones. Each margin point is copied into
            // a new IIAPoint, so the live list holds its own point objects rather than those of
            // the temp list.
            this.changeMarginEnable();
            contents.AutoMasking = contents.TempAutoMasking;
            contents.MarginSettingPixelHeight = contents.TempMarginSettingPixelHeight;
            contents.MarginSettingPixelWidth = contents.TempMarginSettingPixelWidth;
            contents.MarginSettings.Clear();
            foreach (IIAPoint point in contents.TempMarginSettings)
            {
                IIAPoint newpoint = new IIAPoint();
                newpoint.X = point.X;
                newpoint.Y = point.Y;
                contents.MarginSettings.Add(newpoint);
            }
            contents.UnitType = contents.TempUnitType;
            contents.ContetnsOutlinePointList.Clear();

            // Coordinate 0 means cursors need conversion to screen space. With several targets and
            // the first one selected, stitched-image cursors are backed up and mapped to camera
            // space first; the backup is restored after the dialog closes.
            if (cursorPanelVM.Coordinate == 0)
            {
                if ((TargetList.Count > 1) && (TargetValueIdx == 0))
                {
                    cursorPanel.BackupStitchedImgCursorData();
                    cursorPanel.CalcScreenOrCameraCursor(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_StitchedImgToCamera, cursorPanelVM.CurrentCamId);
                }
                cursorPanel.CalcScreenOrCameraCursor(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToScreen, cursorPanelVM.CurrentCamId);
            }

            // Prepare File
            PrepareFreeShapePrjFile();
            // Both preparation steps run after the cursor conversion above, so they see the
            // converted cursor data.
            PrepareLibCursorData();
            // Get folder path to workfolder.(Copy)
            String rootDir = Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contentsOutlineObject.ObjId);
            // rootDir is the object's folder in the workspace. workFolderPath is the temporary
            // folder where the native step writes its projector_NN.prj/.png results.
            String workFolderPath = ProjectFileUtils.GetAutoAjustGeoTempDir(contentsOutlineObject.ObjId);
            List<AutoAdjustHistory> historys = new List<AutoAdjustHistory>();
            string key = string.Empty;
            // A positive FreeShapeSaveIn selects the first camera layout's free-shape history and
            // the "geoFS" subfolder; otherwise the plain geo history and "geo" are used.
            if (contentsOutlineObject.FreeShapeSaveIn > 0)
            {
                historys = contentsOutlineObject.CamLayoutInfo.CamLayoutList[0].GeoFSHistory;
                key = "geoFS";
            }
            else
            {
                historys = contentsOutlineObject.CamLayoutInfo.CamLayoutList[0].GeoHistory;
                key = "geo";
            }

            int attempt = 0;
            var executetime = DateTime.Now;
            AutoAdjustHistory adjustHistory = new AutoAdjustHistory();
            // Naming example: with an empty history the entry is "Original". If the last entry is
            // "Attempt3", the "Attempt" text is stripped, 3 parses and the new name is "Attempt4".
            // If the last entry is "Original", parsing fails and the new name is "Attempt1".
            if (historys.Count == 0)
            {
                adjustHistory.Name = "Original";
            }
            else
            {
                if (historys.Count >= 1)
                {
                    if (!int.TryParse(historys[historys.Count - 1].Name.Replace("Attempt", ""), out attempt))
                    {
                        attempt = 1;
                    }
                    else
                    {
                        attempt++;
                    }
                    adjustHistory.Name = "Attempt" + attempt;
                }
            }
            // The time has minute precision. historyDir is
            // rootDir/AUTO_ADJUST_HISTORY_FOLDER_NAME/key/name.
            adjustHistory.UpdateTime = executetime.ToString("yyyy-MM-dd HH:mm");
            var historyDir = Path.Combine(rootDir, AUTO_ADJUST_HISTORY_FOLDER_NAME, key, adjustHistory.Name);
            // At the limit, the entry at index 1 and its folder are removed, so index 0 is kept
            // and the oldest attempt after it is dropped. Only one entry is removed per run.
            if (historys.Count >= AUTO_ADJUST_HISTORY_MAX)
            {
                var removeItem = historys[1];
                ProjectFileUtils.SafeDeleteDirectory(Path.Combine(rootDir, AUTO_ADJUST_HISTORY_FOLDER_NAME, key, removeItem.Name), true);
                historys.RemoveAt(1);
            }

            // The folder must exist before the work callback moves result files into it.
            if (!Directory.Exists(historyDir))
            {
                DirectoryInfo di = new DirectoryInfo(historyDir);
                di.Create();
            }
            UInt32 errorCode = 0;
            bool ret = false;
            UInt32 dllErrorCode = 0;
            // The first lambda does the work and the second runs on completion. errorCode,
            // dllErrorCode and ret are written by the first and read by the second.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // 一部のDllメソッドは別スレッドから実行できないためdllを呼出すスレッドと同じスレッドで実行する
                // そのため今回は画面のBusyes表示をdllを呼出すスレッドではないスレッドで実行する
                IIAAutoScreenProject pProject = _adjustController.CreateIIAAutoScreenProjectForAutoGeo(contentsOutlineObject, Coordinate);
                pProject.WorkPath = workFolderPath;
                errorCode = _adjustController.ExecuteAutoAdjustGeo(pProject);
                // Only the low 16 bits are compared against the native result codes, e.g.
                // 0x00020007 & 0x0000FFFF gives 0x0007.
                dllErrorCode = errorCode & 0x0000FFFF;
                // Full success is matched on the whole code, but cursor-out-of-area is matched on
                // the low bits only. That case still counts as success and is recorded in the
                // history entry's result.
                if (errorCode == (UInt32)EIF_AAS_Ret.EIF_E_AAS_SUCCESS
                    || dllErrorCode == (UInt32)EIF_AAS_Ret.EIF_E_AAS_GEO_Cur_OutOfArea)
                {
                    ret = true;
                    if (dllErrorCode == (UInt32)EIF_AAS_Ret.EIF_E_AAS_GEO_Cur_OutOfArea)
                    {
                        adjustHistory.AdjustResult = AdjustResultTypes.AutoAdjustCursorOutOfArea;
                    }
                }

                if (ret)
                {
                    // 一時フォルダのpointsetを適用してファイル書き換え
                    // prjとpngの2種類。
                    string workFolder = pProject.WorkPath;
                    List<Task> TaskList = new List<Task>();
                    bool uploadFailed = false;
                    int rootFolderIndex = 0;

                    // rootFolderIndex numbers devices in iteration order across all layouts and
                    // names the history files. pjLayoutIndex, derived from the translated layer
                    // position, names the native work files, so work file projector_NN is renamed
                    // to history file projector_MM.
                    foreach (PjLayout pjLayout in contentsOutlineObject.PjLayoutInfo.PjLayoutList)
                    {
                        foreach (string deviceID in pjLayout.DevicseID)
                        {
                            int pjLayoutIndex = 0;
                            int tmpPjIndex = rootFolderIndex;
                            (int layerX, int layerY) = _adjustController.PositionTranslate(rootFolderIndex
                                                           , contentsOutlineObject.PjLayoutInfo.PjLayoutNumH
                                                           , contentsOutlineObject.PjLayoutInfo.PjLayoutNumV
                                                           , contentsOutlineObject.PjLayoutInfo.PjLayoutNumS
                                                           , contentsOutlineObject.OrientationModeSelectIndex);

                            // Example for Horizontal: NumH=2, NumS=2, layerX=1, layerY=0, device
                            // second in its layout gives 0*2*2 + 1*2 + 1 = 3, i.e. "projector_04".
                            // Other orientations use NumV as the row stride. IndexOf returns the
                            // first match, so duplicate IDs within one layout get the same index.
                            if ((contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Horizontal)
                                    || (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Horizontal_Stack))
                            {
                                pjLayoutIndex = (layerY * contentsOutlineObject.PjLayoutInfo.PjLayoutNumH * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS)
                                                    + (layerX * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS)
                                                    + pjLayout.DevicseID.IndexOf(deviceID);
                            }
                            else
                            {
                                pjLayoutIndex = (layerY * contentsOutlineObject.PjLayoutInfo.PjLayoutNumV * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS)
                                                    + (layerX * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS)
                                                    + pjLayout.DevicseID.IndexOf(deviceID);
                            }

                            // ToString("00") pads to two digits, e.g. index 3 + 1 gives "04"; a
                            // value of 100 or more gives three digits.
                            var sourceWorkPrjPath = workFolderPath + "\\projector_" + (pjLayoutIndex + 1).ToString("00") + ".prj";
                            var historyPrjPath = historyDir + "\\projector_" + (tmpPjIndex + 1).ToString("00") + ".prj";
                            var sourceWorkPngPath = workFolderPath + "\\projector_" + (pjLayoutIndex + 1).ToString("00") + ".png";
                            var historyPngPath = historyDir + "\\projector_" + (tmpPjIndex + 1).ToString("00") + ".png";
                            var roolDirPath = Path.Combine(rootDir, Path.GetFileName(sourceWorkPrjPath));

                            // The .prj is first copied into rootDir, overwriting any existing
                            // file. Any copy exception is swallowed, so the move into history
                            // below still runs.
                            try
                            {
                                File.Copy(sourceWorkPrjPath, roolDirPath, true);
                            }
                            catch (Exception) { }

                            // Both moves overwrite existing history files. A missing work file is
                            // skipped, so that device's history entry may lack a .prj or .png.
                            if (File.Exists(sourceWorkPrjPath))
                            {
                                File.Move(sourceWorkPrjPath, historyPrjPath, true);
                            }

                            if (File.Exists(sourceWorkPngPath))
                            {
                                File.Move(sourceWorkPngPath, historyPngPath, true);
                            }

                            // Uploads run in parallel, one per device. Any failed upload sets
                            // uploadFailed, which clears ret once all of them have finished.
                            TaskList.Add(Task.Run(() =>
                            {
                                // deviceID and tmpPjIndex are per-iteration variables, so each
                                // task uploads its own device's files by its own history index.
                                if (contentsOutlineObject.FreeShapeSaveIn > 0)
                                {
                                    if (!UploadFreeShapeResultToPj(historyDir, deviceID, tmpPjIndex)) { uploadFailed = true; }
                                }
                                else
                                {
                                    if (!UploadResultToPj(historyDir, deviceID, tmpPjIndex)) { uploadFailed = true; }
                                }

                                // Whether or not its upload succeeded, the projector's geo and
                                // blend switch states are set to true.
                                var editProjector = IIAController.Controller.MasterDataManager.Default.GetObject(deviceID) as ProjectorObject;
                                if (editProjector != null)
                                {
                                    editProjector.AdjustInfo.OrigGeoSwitchState = true;
                                    editProjector.AdjustInfo.OrigBlendSwitchState = true;
                                }
                                return;
                            }));
                            rootFolderIndex++;
                        }
                    }
                    // Blocks the work thread until every upload task has finished, so uploadFailed
                    // is final when it is checked.
                    Task.WaitAll(TaskList.ToArray());
                    if (uploadFailed)
                    {
                        ret = false;
                    }
                }

                // Capture ranges are recomputed only when the coordinate is not Original and the
                // orientation is not plain Horizontal. This happens even if the geometry step
                // failed.
                if (Coordinate != (int)CoordinateTypes.Original)
                {
                    if (contentsOutlineObject.OrientationModeSelectIndex != ContentsOutlineObject.Layout_RenderingModeListMode.Horizontal)
                    {
                        for (int by = 0; by < contentsOutlineObject.CamLayoutInfo.CamLayoutNumV; by++)
                        {
                            for (int bx = 0; bx < contentsOutlineObject.CamLayoutInfo.CamLayoutNumH; bx++)
                            {
                                // Camera layouts are visited in row-major order, index = by *
                                // CamLayoutNumH + bx. The direct cast throws if the object found
                                // is not a CameraObject; a null result just skips the camera.
                                int index = by * contentsOutlineObject.CamLayoutInfo.CamLayoutNumH + bx;
                                CamLayout camLayout = contentsOutlineObject.CamLayoutInfo.CamLayoutList.ElementAt(index);
                                CameraObject camera = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID);
                                if (camera != null)
                                {
                                    // Start and end are the positions of the camera layout's first
                                    // and last projector IDs in the projector layout list.
                                    // FindIndex gives -1 when an ID is not found.
                                    int startIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(
                                        pjLayout => camLayout.PjObjIdList.ElementAt(0) == pjLayout.ObjId);
                                    int endIndex = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(
                                        pjLayout => camLayout.PjObjIdList.ElementAt(camLayout.PjObjIdList.Count - 1) == pjLayout.ObjId);
                                    RmiaCaptureRange rmiaCaptureRange = new RmiaCaptureRange();
                                    // The ranges are 1-based. Example: NumS=2, NumH=3, index 8 →
                                    // 8/2=4 → column 4%3+1=2, row 4/3+1=2. An index of -1
                                    // truncates to 0 and gives column 1, row 1.
                                    rmiaCaptureRange.lHorStartIdx = (startIndex / contentsOutlineObject.PjLayoutInfo.PjLayoutNumS) % contentsOutlineObject.PjLayoutInfo.PjLayoutNumH + 1;
                                    rmiaCaptureRange.lHorEndIdx = (endIndex / contentsOutlineObject.PjLayoutInfo.PjLayoutNumS) % contentsOutlineObject.PjLayoutInfo.PjLayoutNumH + 1;
                                    rmiaCaptureRange.lVerStartIdx = (startIndex / contentsOutlineObject.PjLayoutInfo.PjLayoutNumS) / contentsOutlineObject.PjLayoutInfo.PjLayoutNumH + 1;
                                    rmiaCaptureRange.lVerEndIdx = (endIndex / contentsOutlineObject.PjLayoutInfo.PjLayoutNumS) / contentsOutlineObject.PjLayoutInfo.PjLayoutNumH + 1;
                                    ((CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camera.ObjId)).SetCaptureRange(rmiaCaptureRange);
                                }
                            }
                        }
                    }
                }

                // The project is released at the end of the work callback, on the same thread that
                // created it and after the uploads and capture-range updates.
                _adjustController.ReleaseIIAAutoScreenProject(pProject);
                return;
            }, () =>
            {
                if (ret)
                {
                    // In free-shape mode the projector test pattern is switched off after a
                    // successful run.
                    if (contentsOutlineObject.FreeShapeSaveIn > 0)
                    {
                        _adjustController.SetProjectorTestPatternOFF(contentsOutlineObject);
                    }

                    // EdgeBlending is set while IsInit is true, and IsInit is cleared straight
                    // afterward.
                    IsInit = true;
                    EdgeBlending = true;
                    IsInit = false;

                    // The history entry is added only on success. CurrentHistoryIndex and
                    // CursorSave both use the new last index.
                    historys.Add(adjustHistory);
                    _adjustController.SaveRecentlyGeoSetting(contentsOutlineObject, adjustHistory);
                    RefreshHistoryView();
                    // Warp data is marked unsaved only outside free-shape mode.
                    if (contents.FreeShapeSaveIn == 0)
                    {
                        IsWarpDataSaved = false;
                    }
                    IsAutoAdjExecute = true;
                    CurrentHistoryIndex = historys.Count - 1;
                    GetAutoOverlapValue(historyDir);
                    CursorSave(historys.Count - 1);
                    CursorSetting = false;   // カーソル表示をOFFする
                    // A cursor-out-of-area result succeeds but shows a warning instead of the
                    // completion message.
                    if (dllErrorCode == (uint)EIF_AAS_Ret.EIF_E_AAS_GEO_Cur_OutOfArea)
                    {
                        MessageBoxWindow.ShowWarningDialog(null, "WM_O_GB_OutOfArea_Title", "WM_O_GB_OutOfArea_Content", "", "");
                    }
                    else
                    {
                        MessageBoxWindow.ShowDialog(null, Views.Windows.MessageBoxWindow.IconType.Success, string.Empty, LanguageUtils.GetLanguageText("O_CA_GB_Msg_Completed"));
                    }
                }
                else
                {
                    // ret can be false because the native call failed or because an upload failed.
                    // In the upload case, dllErrorCode can hold the success value, which has no
                    // case here and falls through to the generic not-completed message.
                    switch (dllErrorCode)
                    {
                        case (UInt32)EIF_AAS_Ret.EIF_E_AAS_GEO_ReadGeoInfo:         // 初期化エラー
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode);
                            break;
                        case (UInt32)EIF_AAS_Ret.EIF_E_AAS_GEO_ReadPointcsv:         // 点群データ読込エラー
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode);
                            break;
                        case (UInt32)EIF_AAS_Ret.EIF_E_AAS_GEO_Correct:              // 幾何補正実行エラー
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode);
                            break;
                        case (UInt32)EIF_AAS_Ret.EIF_E_AAS_GEO_Cur:                  // カーソル算出エラー
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode);
                            break;
                        case (UInt32)EIF_AAS_Ret.EIF_E_AAS_GEO_Arg:                  // 引数不正エラー
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode);
                            break;
                        case (UInt32)EIF_AAS_Ret.EIF_E_AAS_GEO_Cur_Trans:            // カメラ変換エラー
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode);
                            break;
                        case (UInt32)EIF_AAS_Ret.EIF_E_AAS_GEO_Cur_Trans_OutOfArea:  // カーソル算出可能領域外エラー
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode);
                            break;
                        default:
                            MessageBoxWindow.ShowDialog(null, Views.Windows.MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                            break;
                    }
                }
            },
            LanguageUtils.GetLanguageText("O_CA_GB_Running"),
            LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));

            // Uses the same condition as the backup before the dialog, so stitched-image cursors
            // are restored only when they were backed up and converted.
            if ((cursorPanelVM.Coordinate == 0) && ((TargetList.Count > 1) && (TargetValueIdx == 0)))
            {
                cursorPanel.RevertStitchedImgCursorData();
            }
        }

        /// <summary>
        /// ズーム・シフト調整の実行
        /// </summary>
        /// <returns></returns>
        private int DoAutoZoomShift()
        {
            // Stays -1 if the work callback never assigns the controller's result.
            int errorCode = -1;
            IIAAutoScreenProject iIAAutoScreenProject = null;

            // 調整実行
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // The project is built from contents and writes into the same temporary folder
                // that the geometry step later uses.
                iIAAutoScreenProject = _adjustController.CreateIIAAutoScreenProject(contents);
                iIAAutoScreenProject.WorkPath = ProjectFileUtils.GetAutoAjustGeoTempDir(contents.ObjId);

                errorCode = (int)_adjustController.ExecuteAutoAdjust(iIAAutoScreenProject);
            }, () =>
            {
            },
            LanguageUtils.GetLanguageText("O_PJ_AZS_Running_AutoAdjust_Tite"),
            LanguageUtils.GetLanguageText("O_PJ_AZS_Running_AutoAdjust_Msg"),
            true,
            "",
            () =>
            {
                // キャンセル処理を呼ばないと、アプリケーションを強制終了した場合、
                // ReleaseIIAAutoScreenProject以降の処理が動かず、Modelオブジェクトが
                // GCが走ってDestructorが作動し、Releaseが動きアプリケーションがフリーズする。
                _adjustController.Cancel();
            });

            // Released after the dialog closes, whether or not cancel was pressed. If the work
            // callback never ran, null is passed.
            _adjustController.ReleaseIIAAutoScreenProject(iIAAutoScreenProject);

            return errorCode;
        }

        /// <summary>
        /// ピント調整の実行
        /// </summary>
        /// <returns></returns>
        private int DoAutoFocus()
        {
            int errorCode = -1;
            // The flag is reset before every run. The cancel callback sets it, and the per-layer
            // loops check it between cameras, areas and target settings.
            _autoFocusCancel = false;
            // Defaults to an empty collection. If the autofocus panel or its view model is
            // missing, no camera is focused, but shutters and test patterns are still set and
            // restored.
            ObservableCollection<ExposureInfoArea> AutoAdjustCameraInfo = new ObservableCollection<ExposureInfoArea>();

            ContentareaProjectorAutoFocusPanel pageProAutoFocus = App.GetService<ContentareaProjectorAutoFocusPanel>();
            if (pageProAutoFocus != null && pageProAutoFocus.DataContext is ContentareaProjectorAutoFocusPanelViewModel)
            {
                var pageProAutoFocusVM = (ContentareaProjectorAutoFocusPanelViewModel)pageProAutoFocus.DataContext;
                // Reuses the panel view model's collection instance rather than copying its items.
                AutoAdjustCameraInfo = pageProAutoFocusVM.AutoAdjustCameraInfo;
            }

            // 調整実行
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // One pass per stack layer, from 0 to PjLayoutNumS - 1, each covering every
                // camera.
                for (var layer = 0; layer < this.contents.PjLayoutInfo.PjLayoutNumS; layer++)
                {
                    // Boardシャッターを'ALL'に設定する
                    AutoFocusExecuteByLayer(layer, AutoAdjustCameraInfo, "ALL");
                }
            }, () =>
            {
                // フォーカステスト終了時、ボードシャッター状態を元に戻す
                SetShutterByLayer("ALL", false);
                // フォーカステスト終了時、プロジェクター投影画像をデフォルト画像に戻す
                if (IsSupportAFTestPattern)
                {
                    SetAllTestPattern(this.contents, "autofocus(NEAR)");
                }
                else
                {
                    SetAllTestPattern(this.contents, "Cross Hatch");
                }

                // フォーカス調整完了後、メッセージを表示します
                if (!_autoFocusCancel)
                {
                    var projectorAutoFocusResult = new ProjectorAutoFocusSuccessMessage();
                    projectorAutoFocusResult.ShowDialog();
                }
            }, LanguageUtils.GetLanguageText("O_PJ_AF_Running_AutoAdjust_Tite"), LanguageUtils.GetLanguageText("O_PJ_AZS_Running_AutoAdjust_Msg"),
            true, LanguageUtils.GetLanguageText("GL_Cancel"),
            () =>
            {
                // Setting the flag first lets the layer loops stop at their next check while the
                // controller cancels any focus run in progress.
                _autoFocusCancel = true;
                _adjustController.AutoFocusCancel();
            });

            return errorCode;
        }
        /// <summary>
        /// layer is 0-based and is passed to the shutter call as a 1-based string. camera is either
        /// "ALL" or a camera ObjName that limits which cameras are focused.
        /// </summary>
        private void AutoFocusExecuteByLayer(int layer, ObservableCollection<ExposureInfoArea> AutoAdjustCameraInfo, string camera)
        {
            // Boardシャッターを'ALL'に設定する
            SetShutterByLayerAndCamera( (layer + 1).ToString(), camera, false);
            // フォーカステスト開始（プロジェクターにテストパターンを表示）
            if (IsSupportAFTestPattern)
            {
                SetAllTestPattern(this.contents, "autofocus(NEAR)");
            }
            else
            {
                SetAllTestPattern(this.contents, "Cross Hatch");
            }
            foreach (var exposureInfo in AutoAdjustCameraInfo)
            {
                // Cancellation is checked once per camera; an unknown camera ID is logged and
                // skipped.
                if (_autoFocusCancel) return;
                var rectParams = new List<IIAAutoFocusParam>();

                var cameraObject = IIAController.Controller.MasterDataManager.Default.GetObject(exposureInfo.CameraID) as CameraObject;
                try
                {
                    if (cameraObject == null) { DebugInfo.GetLocation(); throw new InvalidOperationException(DebugInfo.FormatMessage("cameraObject is null")); }
                }
                catch (InvalidOperationException ex) { LogUtils.Error(ex); continue; }

                if (camera.Equals("ALL") || cameraObject.ObjName.Equals(camera))
                {
                    var cameraPropertyVm = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, exposureInfo.CameraID) as CameraController;
                    if (cameraPropertyVm != null)
                    {
                        foreach (var area in exposureInfo.AutoFocusAreaList)
                        {
                            if (_autoFocusCancel) break;

                            bool isProjectorTarget = false;
                            // Each focus area belongs to one projector layout. The device at index
                            // layer in that layout's DevicseID is the projector for the current
                            // layer.
                            var pjLayout = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(item => item.ObjId == area.PjLayoutId);
                            if (pjLayout != null)
                            {
                                int currentLayer = layer;
                                foreach (var setting in TargetAreaList)
                                {
                                    if (_autoFocusCancel) break;

                                    // ProjectionArea is a comma-separated list of two-digit
                                    // projector numbers, e.g. "01,02" matches ObjNumId 2. The
                                    // first matching setting decides: if its selected camera
                                    // differs from this camera, the area is dropped.
                                    string[] parts = setting.ProjectionArea.Split(",");
                                    var target = IIAController.Controller.MasterDataManager.Default.GetObject(pjLayout.DevicseID[currentLayer])as ProjectorObject;
                                    if (target != null)
                                    {
                                        if (parts.Contains(target.ObjNumId.ToString("00")))
                                        {
                                            if (setting.CameraList[setting.CameraSelected].CameraID != exposureInfo.CameraID) break;

                                            isProjectorTarget = true;
                                            break;
                                        }
                                    }
                                }

                                if (isProjectorTarget)
                                {
                                    var projectorPropertyVm = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjLayout.DevicseID[currentLayer]) as ProjectorController;
                                    if (projectorPropertyVm != null)
                                    {
                                        var rectParam = new IIAAutoFocusParam();
                                        rectParam.pIRmiaProjector = projectorPropertyVm.iiaPjDevice.IRmiaProjector;
                                        // The rectangle is normalised to the real image size.
                                        // Example: RectangleLeft 300, ImgOffsetX 100, ImgRealWidth
                                        // 1000 gives 0.2, and a width of 200 gives a size of 0.2.
                                        rectParam.targetNormRect.Position = new RmiaPosition2D((area.RectangleLeft - area.ImgOffsetX) / area.ImgRealWidth, (area.RectangleTop - area.ImgOffsetY) / area.ImgRealHeight);
                                        rectParam.targetNormRect.Size = new RmiaSize2D(area.RectangleWidth / area.ImgRealWidth, area.RectangleHeight / area.ImgRealHeight);
                                        rectParams.Add(rectParam);
                                    }
                                }
                            }
                        }

                        // コントローラ内から呼ぶとUIブロックしてキャンセルできない
                        if (cameraPropertyVm.iIAAravisCamDevice != null && cameraPropertyVm.iIAAravisCamDevice.IImageProvider != IntPtr.Zero)
                        {
                            // The Aravis image provider is preferred and Nikon is the fallback.
                            // The call is made even when no area qualified and rectParams is
                            // empty.
                            _adjustController.AutoFocusExecute(cameraPropertyVm.iIAAravisCamDevice.IImageProvider, rectParams.ToArray(), rectParams.Count());
                        }
                        else if (cameraPropertyVm.iIANikonCamDevice != null && cameraPropertyVm.iIANikonCamDevice.IImageProvider != IntPtr.Zero)
                        {
                            _adjustController.AutoFocusExecute(cameraPropertyVm.iIANikonCamDevice.IImageProvider, rectParams.ToArray(), rectParams.Count());
                        }
                    }
                }
            }
        }
    }
}
