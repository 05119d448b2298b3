/*
 * Handles the cursor, grid and stitched-image side of the projector geometry and blending section.
 * It shows guide lines, writes a saved geometry history back to the projectors, converts cursor
 * positions between screen, camera and stitched-image coordinates through the shared cursor panel,
 * and stores cursors with grid, margin and blending settings into the first camera layout's
 * history lists. The cursor panel and its view model are fetched from the service container on
 * each call, and methods return early when either is missing. _isRestoreRunning is raised by
 * RestoreCurrentGeoRam and read by calcScreenOrCamCursorPosition and TargetValueChanged, which
 * skip dialogs and stitched-image checks while it is set. TargetValueChanged depends on
 * InitStitchedImage and preTargetValueIdx: a failed init or a cancelled prompt writes
 * preTargetValueIdx back into TargetValueIdx with targetRollback raised.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Model;
using LorviZa.Views;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Service;
using System.Windows.Input;
using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using System.IO;
using System.Windows.Controls;
using LorviZa.ViewModels.Common;
using LorviZa.IntegratedImageAdjust;
using IIAController.Controller;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorviZa.ViewModels.Contents;

public partial class ProjectorAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
{
    #region Methods

    /// <summary>
    /// Inside the progress dialog, hands the current CursorSetting flag to the cursor panel. Only
    /// when IsShowGuideEnable is set does it stop the projector cursor task processor and draw the
    /// guide line and guide for ShowGuideType. Nothing happens if the panel cannot be resolved.
    /// </summary>
    public void ShowGuideLine()
    {
        ProgressBarWindow.ShowDialog(null, new Action(delegate ()
        {
            ProjectorContentsCursorPanel panel = App.GetService<ProjectorContentsCursorPanel>();
            if (panel != null)
            {
                panel.SetCursorSettingMode(CursorSetting);
                if(IsShowGuideEnable)
                {
                    ProjectorCursorTaskProcessor.StopProcessing();
                    panel.ShowGuideLine(ShowGuideType);
                    panel.ShowGuide(ShowGuideType);
                }
            }
        }));
    }

    /// <summary>
    /// Writes the geometry history entry selected by CurrentHistoryIndex back to every projector in
    /// the layout, one task per device, inside a modal progress dialog. It returns without work
    /// while CursorSetting is on, when the index is negative, or when there is no camera layout.
    /// Each early exit after the flag is raised lowers _isRestoreRunning again.
    /// </summary>
    public void RestoreCurrentGeoRam()
    {
        int ret = 0;

        if (CursorSetting)
        {
            return;
        }
        // Stays true until the progress dialog has finished; calcScreenOrCamCursorPosition and
        // TargetValueChanged read it to skip cursor regeneration and confirmation dialogs.
        _isRestoreRunning=true;
        if (CurrentHistoryIndex < 0)
        {
            // invalid history
            _isRestoreRunning = false;
            return;
        }

        if (contents.CamLayoutInfo.CamLayoutList.Count <= 0)
        {
            _isRestoreRunning = false;
            return;
        }

        ProgressBarWindow.ShowDialog(null, new Action(delegate()
        {
            // The history folder is workspace\ObjId\<history folder>\geo\<entry name>, with the
            // entry taken from the first camera layout's GeoHistory at CurrentHistoryIndex.
            var pjPrjDir = $"{ProjectManager.GetInstance().GetWorkspace()}\\{contents.ObjId}";
            AutoAdjustHistory ahist = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[CurrentHistoryIndex];
            string geoHistoryDir = $@"{pjPrjDir}\{AUTO_ADJUST_HISTORY_FOLDER_NAME}\geo\{ahist.Name}";
            List<Task> done = new List<Task>();
            foreach (var layout in contents.PjLayoutInfo.PjLayoutList)
            {
                // Process each device
                foreach (var deviceID in layout.DevicseID)
                {
                    // One task per device ID in every projector layout. All of them are awaited by
                    // Task.WaitAll before the dialog action ends, so the projector commands run in
                    // parallel but the restore finishes only after all of them.
                    done.Add(Task.Run(() =>
                    {
                        // Recomputes the device's position in the flattened layout order (layouts
                        // in list order, IDs in slot order). A repeated ID maps to its first slot,
                        // and an ID that is not found leaves deviceidx equal to the total slot
                        // count.
                        bool find = false;
                        int deviceidx = 0;
                        foreach (var setLayout in contents.PjLayoutInfo.PjLayoutList)
                        {
                            foreach (var layoutDeviceId in setLayout.DevicseID)
                            {
                                if (layoutDeviceId.Equals(deviceID))
                                {
                                    find = true;
                                    break;
                                }
                                deviceidx++;
                            }
                            if (find)
                            {
                                break;
                            }
                        }
                        // The file name is the one-based slot number padded to two digits, e.g.
                        // the third slot (deviceidx 2) reads projector_03.prj.
                        var filePath = $"{geoHistoryDir}\\projector_{(deviceidx + 1):00}.prj";
                        var proj = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) as ProjectorController;
                        // A device without a projector controller, or without a matching .prj file
                        // in the history folder, is skipped with no message.
                        if (proj != null && File.Exists(filePath))
                        {
                            // The storage type comes from GeoHistory[0] of the first camera
                            // layout, keyed by device ID.
                            int type = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].PjGeoStorageType[deviceID];
                            if (type == 0)
                            {
                                // For type 0, GeoSelectHistoryIndex decides the path. When it is
                                // 0, the projector is only switched to geometry mode 0 and no file
                                // is imported; otherwise it is switched to mode 3 and the .prj
                                // file is imported into PC1 storage.
                                if (contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex == 0)
                                {
                                    // 原点（自由2）モードの場合０(自由２)モード変更
                                    var inGeoMode = new IIAPjCmdValueSet();
                                    inGeoMode.valueIdx = 0;
                                    proj.SetGeometoryMode(inGeoMode);
                                }
                                else
                                {
                                    // 原点（自由１）モードの場合は自由１モード変更
                                    var inGeoMode = new IIAPjCmdValueSet();
                                    inGeoMode.valueIdx = 3;
                                    proj.SetGeometoryMode(inGeoMode);
                                    ret = proj.ImportPrjFile(filePath, PjStorageType.PjStorage_PC1);
                                }
                            }
                            else
                            {
                                // free1-2
                                var inGeoMode = new IIAPjCmdValueSet();
                                // Other storage types map to mode type + 2, so type 1 gives mode 3
                                // and type 2 gives mode 4, followed by an import into PC1 storage.
                                inGeoMode.valueIdx = type + 2;
                                proj.SetGeometoryMode(inGeoMode);
                                ret = proj.ImportPrjFile(filePath, PjStorageType.PjStorage_PC1);
                            }
                        }
                    }));
                }
            }
            Task.WaitAll(done.ToArray());
        }));
        // Cleared after ShowDialog returns, so the flag spans the whole restore.
        _isRestoreRunning=false;
    }
    #endregion

    #region methods
    /// <summary>
    /// 補正領域カーソル座標計算
    /// クロスカーソルパネルのカーソル計算を実施。
    /// </summary>
    /// <param name="mode"></param>
    /// <param name="camid"></param>
    private void calcScreenOrCamCursorPosition(ProjectorContentsCursorPanel.CoordinatePositionConverterType mode, int camid = 0)
    {
        // Converts cursors through the panel for the given mode. The CameraToStitchedImg mode is
        // handled here instead: it only records camid as the panel view model's current camera
        // and, unless a restore is running, refreshes the cursor display through changeShowCusor.
        ProjectorContentsCursorPanel cursorPanel = App.GetService<ProjectorContentsCursorPanel>();
        if (cursorPanel == null)
        {
            // A missing panel is reported by throwing and at once catching an
            // InvalidOperationException. The error is logged with the location captured by
            // DebugInfo, and nothing is raised to the caller.
            try
            {
                DebugInfo.GetLocation();
                throw new InvalidOperationException(DebugInfo.FormatMessage("cursorPanel is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
            }
            return;
        }

        if (ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToStitchedImg == mode)
        {
            var vm = cursorPanel.DataContext as ProjectorContentsCursorPanelViewModel;
            if (vm != null)
            {
                vm.CurrentCamId = camid;
            }
            if(!_isRestoreRunning)
            {
                changeShowCusor(true, false, true);    // 処理負荷が大きいので、カーソル数分の再生成は行わないように設定。
            }
        }
        else
        {
            cursorPanel.CalcScreenOrCameraCursor(mode, camid);
        }
    }


    /// <summary>
    /// stitch画像初期化
    /// </summary>
    /// <returns></returns>
    private int InitStitchedImage()
    {
        // Returns 0 when no stitched image is needed or it is ready, and -1 when it is not. Only
        // the case with more than one target and TargetValueIdx 0 does any work. The first time,
        // it builds the image through CreateStitchedImage and sets bStitchedImgInit; afterwards it
        // only checks that StitchedImageRotate.png is still in the temp Cursor folder.
        int ret = 0;
        if (TargetList.Count > 1 && TargetValueIdx == 0)
        {
            if (!bStitchedImgInit)
            {
                ret = CreateStitchedImage();
                if (ret != 0)
                {
                    // On failure the selection goes back to preTargetValueIdx; targetRollback is
                    // raised only for the length of this assignment, marking the change as a
                    // rollback.
                    targetRollback = true;
                    TargetValueIdx = preTargetValueIdx;
                    targetRollback = false;
                    return -1;
                }
                bStitchedImgInit = true;
            }
            else if (!File.Exists($"{ProjectFileUtils.GetAutoAjustGeoTempDir(contents.ObjId)}\\Cursor\\StitchedImageRotate.png"))
            {
                targetRollback = true;
                TargetValueIdx = preTargetValueIdx;
                targetRollback = false;
                return -1;
            }
        }
        return ret;
    }

    /// <summary>
    /// stitch画像生成
    /// ※事前生成した結果、保存後に画面がチラつくデメリットが残る
    /// </summary>
    /// <returns></returns>
    private int CreateStitchedImage()
    {

        // Builds only after the user confirms the warning. Cancel, a missing panel, or a missing
        // panel view model all give -1; otherwise the result of the panel's own
        // CreateStitchedImage is returned.
        if (MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning,
            LanguageUtils.GetLanguageText("WM_O_GB_StitchedImage_Title"),
            LanguageUtils.GetLanguageText("WM_O_GB_StitchedImage_Content"),
            LanguageUtils.GetLanguageText("GL_OK"),
            LanguageUtils.GetLanguageText("GL_Cancel")) == true)
        {
            ProjectorContentsCursorPanel cursorPanel = App.GetService<ProjectorContentsCursorPanel>();
            if (cursorPanel != null)
            {
                var cursorPanelVM = cursorPanel.DataContext as ProjectorContentsCursorPanelViewModel;
                if (cursorPanelVM == null)
                {
                    return -1;
                }
                int ret = 0;

                ProgressBarWindow.ShowDialog(null, new Action(delegate ()
                {
                    // Cursor positions for the current camera go through the screen-to-camera
                    // conversion before the stitched image is created, inside a progress dialog
                    // that offers an abort button.
                    cursorPanel.CalcScreenOrCameraCursor(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera, cursorPanelVM.CurrentCamId);    // カメラカーソル⇒画面カーソル
                    ret = cursorPanel.CreateStitchedImage();
                }), LanguageUtils.GetLanguageText("O_CAM_FP_AutoSetUp_Msg_PleaseWait"), "", false, LanguageUtils.GetLanguageText("GL_Abort"));

                return ret;
            }
        }
        return -1;
    }


    /// <summary>
    /// Fills the cursor list and settings of a geometry history entry. Index 0 gets either the most
    /// recent geometry setting from _adjustController or, if there is none, a default grid. Any
    /// other index gets the panel's live cursors plus the section's current grid, margin and
    /// blending settings. The target list is GeoFSHistory when FreeShapeSaveIn is positive and
    /// GeoHistory otherwise, both from the first camera layout.
    /// </summary>
    private void CursorSave(int historyIndex)
    {
        GeomtryPage geometoryPage = App.GetService<GeomtryPage>();
        ProjectorContentsCursorPanel cursorPanel = App.GetService<ProjectorContentsCursorPanel>();
        ProjectorContentsCursorPanelViewModel? cursorPanelVM = null;
        if (cursorPanel != null)
        {
            cursorPanelVM = cursorPanel.DataContext as ProjectorContentsCursorPanelViewModel;
            if (cursorPanelVM == null)
            {
                return;
            }
        }
        else
        {
            try
            {
                DebugInfo.GetLocation();
                throw new InvalidOperationException(DebugInfo.FormatMessage("cursorPanel is null"));
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
            }
            return;
        }

        // カメラカーソル座標から画面カーソル座標と、その逆を算出
        if (cursorPanelVM.CursorCollenction.Count > 0)
        {
            // Only the first cursor is checked. A missing camera position means the screen
            // positions are current and are converted to camera; a missing screen position means
            // the reverse. Either way, both sets exist before they are copied below.
            if (cursorPanelVM.CursorCollenction.ElementAt(0).CursorPos == null) // 画面カーソル⇒カメラカーソル
            {
                cursorPanel.CalcScreenOrCameraCursor(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera, cursorPanelVM.CurrentCamId);

            }
            else if (cursorPanelVM.CursorCollenction.ElementAt(0).ScreenCursorPos == null) // カメラカーソル⇒画面カーソル
            {
                cursorPanel.CalcScreenOrCameraCursor(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToScreen, cursorPanelVM.CurrentCamId);
            }
        }

        //save cursor info
        contents.CursorInfoList.Clear();

        // This new list is replaced at once by a reference to one of the stored history lists, so
        // every change below lands directly in contents.
        var history = new List<AutoAdjustHistory>();

        if (contents.FreeShapeSaveIn > 0)
        {
            history = contents.CamLayoutInfo.CamLayoutList[0].GeoFSHistory;
        }
        else
        {
            history = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory;
        }

        if (historyIndex == 0)
        {
            var ha = _adjustController.GetRecentlyGeoSetting(contents);
            if (ha == null)
            {
                // With a single camera layout, the default is a fixed 2x2 grid whose camera
                // positions sit at 0.1 and 0.9 on each axis, with IDs 0 to 3 in row order. The
                // screen position is taken from the panel cursor with the same ID and stays unset
                // if none matches.
                if (contents.CamLayoutInfo.CamLayoutList.Count() == 1)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < 2; j++)
                        {
                            var ci = new CursorInfo();
                            ci.CursorID = i * 2 + j;
                            var cp = new IIAPoint();
                            // Example: j = 1 and i = 0 give cursor ID 1 at X 0.9, Y 0.1.
                            cp.X = 0.1 + 0.8 * j;
                            cp.Y = 0.1 + 0.8 * i;
                            ci.CursorPos = cp;
                            foreach (var cci in cursorPanelVM.CursorCollenction)
                            {
                                if (cci.CursorID == ci.CursorID)
                                {
                                    ci.ScreenCursorPos = cci.ScreenCursorPos;
                                    break;
                                }
                            }
                            ci.PosX = j;
                            ci.PosY = i;
                            history[0].CursorInfoList.Add(ci);
                        }
                    }
                    history[0].NumH = 2;
                    history[0].NumV = 2;
                    history[0].ScreenType = 0;
                    history[0].MarginEnbale = false;
                }
                else
                {
                    // With several camera layouts, the default spans HorGridNum by VerGridNum
                    // points from 0.1 to 0.9 in steps of 0.8 / (count - 1), using the same value
                    // for camera and screen positions. For example, HorGridNum 3 gives X values
                    // 0.1, 0.5 and 0.9.
                    for (int i = 0; i < VerGridNum; i++)
                    {
                        for (int j = 0; j < HorGridNum; j++)
                        {
                            var ci = new CursorInfo();
                            ci.CursorID = i * HorGridNum + j;
                            var cp = new IIAPoint();
                            cp.X = 0.1 + 0.8 * j / (HorGridNum - 1);
                            cp.Y = 0.1 + 0.8 * i / (VerGridNum - 1);
                            ci.CursorPos = cp;
                            var screenPos = new IIAPoint();
                            screenPos.X = 0.1 + 0.8 * j / (HorGridNum - 1);
                            screenPos.Y = 0.1 + 0.8 * i / (VerGridNum - 1);
                            ci.ScreenCursorPos = screenPos;
                            ci.PosX = j;
                            ci.PosY = i;
                            history[0].CursorInfoList.Add(ci);
                        }
                    }
                    history[0].NumH = HorGridNum;
                    history[0].NumV = VerGridNum;
                    history[0].ScreenType = 0;
                    history[0].MarginEnbale = false;
                }

                // Both default branches finish with coordinate index 1 and target index 0.
                history[0].CoordinateIdx = 1;
                history[0].TargetValueIdx = 0;
            }
            else
            {
                // Copies the recent setting field by field into history[0], appending its cursors
                // and margin points to the entry's existing lists.
                foreach (var hci in ha.CursorInfoList)
                {
                    var ci = new CursorInfo();
                    ci.CursorID = hci.CursorID;
                    ci.CursorPos = hci.CursorPos;
                    ci.ScreenCursorPos = hci.ScreenCursorPos;
                    ci.PosX = hci.PosX;
                    ci.PosY = hci.PosY;
                    history[0].CursorInfoList.Add(ci);
                }
                history[0].NumH = ha.NumH;
                history[0].NumV = ha.NumV;
                history[0].ScreenType = ha.ScreenType;
                history[0].MarginEnbale = ha.MarginEnbale;
                history[0].BlendingX_Overlap = ha.BlendingX_Overlap;
                history[0].BlendingY_Overlap = ha.BlendingY_Overlap;
                history[0].BlendingX_Overlap_Pixel = ha.BlendingX_Overlap_Pixel;
                history[0].BlendingY_Overlap_Pixel = ha.BlendingY_Overlap_Pixel;
                history[0].BlendingX_Overlap_Auto = ha.BlendingX_Overlap_Auto;
                history[0].BlendingY_Overlap_Auto = ha.BlendingY_Overlap_Auto;
                for (int i = 0; i < ha.MarginSettings.Count; i++)
                {
                    var p = new IIAPoint();
                    p.X = ha.MarginSettings[i].X;
                    p.Y = ha.MarginSettings[i].Y;
                    history[0].MarginSettings.Add(p);
                }
                history[0].UnitType = ha.UnitType;
                history[0].MarginSettingPixelHeight = ha.MarginSettingPixelHeight;
                history[0].MarginSettingPixelWidth = ha.MarginSettingPixelWidth;
                history[0].PjMaskStorageType = ha.PjMaskStorageType;
                history[0].CoordinateIdx = ha.CoordinateIdx;
                history[0].TargetValueIdx = ha.TargetValueIdx;
            }
        }
        else
        {
            // With coordinate 0, several targets and target 0, the stitched-image cursor
            // collection is the source; every other case uses the panel's ordinary cursors. Each
            // point is rebuilt from its X and Y.
            if (cursorPanelVM.Coordinate == 0 && TargetList.Count > 1 && TargetValueIdx == 0)
            {
                // stitched img coordinate type
                foreach (var hci in cursorPanelVM.StitchedImgCursorCollenction)
                {
                    var ci = new CursorInfo();
                    ci.CameraId = hci.CameraId;
                    ci.CursorID = hci.CursorID;
                    ci.CursorPos = new IIAPoint() { X = hci.CursorPos.X, Y = hci.CursorPos.Y };
                    ci.ScreenCursorPos = new IIAPoint() { X = hci.ScreenCursorPos.X, Y = hci.ScreenCursorPos.Y };
                    ci.PosX = hci.PosX;
                    ci.PosY = hci.PosY;
                    history[historyIndex].CursorInfoList.Add(ci);
                }
            }
            else
            {
                foreach (var hci in cursorPanelVM.CursorCollenction)
                {
                    var ci = new CursorInfo();
                    ci.CameraId = hci.CameraId;
                    ci.CursorID = hci.CursorID;
                    ci.CursorPos = new IIAPoint() { X = hci.CursorPos.X, Y = hci.CursorPos.Y };
                    ci.ScreenCursorPos = new IIAPoint() { X = hci.ScreenCursorPos.X, Y = hci.ScreenCursorPos.Y };
                    ci.PosX = hci.PosX;
                    ci.PosY = hci.PosY;
                    history[historyIndex].CursorInfoList.Add(ci);
                }
            }
            // GeoSelectHistoryIndex is set to the last entry, and the settings below go to that
            // entry, while the cursors above went to historyIndex. The two are the same entry only
            // when historyIndex is history.Count - 1.
            contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex = history.Count() - 1;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumH = HorGridNum;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumV = VerGridNum;

            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginEnbale = MarginSetting;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].ScreenType = ScreenType;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingX_Overlap = contents.PjLayoutInfo.BlendingX_Overlap;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingY_Overlap = contents.PjLayoutInfo.BlendingY_Overlap;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingX_Overlap_Pixel = contents.PjLayoutInfo.BlendingX_Overlap_Pixel;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingY_Overlap_Pixel = contents.PjLayoutInfo.BlendingY_Overlap_Pixel;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingX_Overlap_Auto = contents.PjLayoutInfo.BlendingX_Overlap_Auto;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingY_Overlap_Auto = contents.PjLayoutInfo.BlendingY_Overlap_Auto;
            // Margin points are appended to the entry's list rather than replacing it.
            for (int i = 0; i < contents.MarginSettings.Count; i++)
            {
                var p = new IIAPoint();
                p.X = contents.MarginSettings[i].X;
                p.Y = contents.MarginSettings[i].Y;
                history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginSettings.Add(p);
            }
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].UnitType = contents.UnitType;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginSettingPixelHeight = contents.MarginSettingPixelHeight;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginSettingPixelWidth = contents.MarginSettingPixelWidth;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].PjMaskStorageType = contents.AutoMasking;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].CoordinateIdx = Coordinate;
            history[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].TargetValueIdx = TargetValueIdx;
        }

    }

    /// <summary>
    /// Enables or disables the grid controls. With coordinate 0, several targets and a camera
    /// selected (TargetValueIdx not 0), all grid editing is off. Otherwise, insertion turns a line
    /// count n into 2n - 1 and is allowed while the resulting point total stays below 300. Deletion
    /// turns 2n - 1 back into n and needs an odd count whose half is not below the minimum.
    /// </summary>
    private void checkGridSettingEnable()
    {
        if (Coordinate == 0 && TargetList.Count > 1 && TargetValueIdx != 0)
        {
            IsGridSettingEnable = false;
            HorInsertBtnEnable = false;
            VerInsertBtnEnable = false;
            HorDeleteBtnEnable = false;
            VerDeleteBtnEnable = false;
        }
        else
        {
            IsGridSettingEnable = true;
            //横線追加ボタンの選択可能判定
            if (((HorGridNum * 2 - 1) * VerGridNum) >= 300)
            {
                HorInsertBtnEnable = false;
            }
            else
            {
                HorInsertBtnEnable = true;
            }
            //縦線追加ボタンの選択可能判定
            if (((VerGridNum * 2 - 1) * HorGridNum) >= 300)
            {
                VerInsertBtnEnable = false;
            }
            else
            {
                VerInsertBtnEnable = true;
            }
            //横線削除ボタンの選択可能判定
            if (HorGridNum % 2 == 0 || (HorGridNum + 1) / 2 < MinHorGridNum)
            {
                HorDeleteBtnEnable = false;
            }
            else
            {
                HorDeleteBtnEnable = true;
            }
            //縦線削除ボタンの選択可能判定
            if (VerGridNum % 2 == 0 || (VerGridNum + 1) / 2 < MinVerGridNum)
            {
                VerDeleteBtnEnable = false;
            }
            else
            {
                VerDeleteBtnEnable = true;
            }
        }
    }

    /// <summary>
    /// すべてのプロジェクターが同一解像度であることを確認
    /// </summary>
    private void CheckEnablePixel()
    {
        // Walks every slot of every projector layout. An empty slot, or a projector whose
        // resolution differs from the first one found, ends the walk with allSameSpec false.
        // Objects that are not ProjectorObject are skipped without comparison, and width and
        // height keep the first projector's resolution for the pixel limits below.
        int width = 0;
        int height = 0;
        bool allSameSpec = true;
        int row = contents.PjLayoutInfo.PjLayoutNumH;
        int col = contents.PjLayoutInfo.PjLayoutNumV;
        int num = contents.PjLayoutInfo.PjLayoutNumS;
        foreach (var layout in contents.PjLayoutInfo.PjLayoutList)
        {
            foreach(var dev in layout.DevicseID)
            {
                if (string.IsNullOrEmpty(dev))
                {
                    // 空きスロットがあった場合は機能比較しない
                    allSameSpec = false;
                    // This break leaves only the inner loop; the outer loop then stops through the
                    // allSameSpec check after it.
                    break;
                }
                BaseObject? obj = MasterDataManager.Default.GetObject(dev);
                if (obj is ProjectorObject proj)
                {
                    // 異なるスペックのプロジェクターは機能比較しない
                    if (width == 0)
                    {
                        width = (int)proj.ProjectorInfo.ResolutionWidth;
                        height = (int)proj.ProjectorInfo.ResolutionHeight;
                    }
                    else if (width == (int)proj.ProjectorInfo.ResolutionWidth &&
                        height == (int)proj.ProjectorInfo.ResolutionHeight)
                    {
                        // OK
                    }
                    else
                    {
                        allSameSpec = false;
                        break;
                    }
                }
            }
            if (!allSameSpec)
            {
                break;
            }
        }


        // Pixel overlap is editable only in a direction with more than one projector, all of the
        // same resolution, and with automatic overlap off. In every other case the pixel value for
        // that direction is set to 0.
        if (allSameSpec)
        {
            // VM操作中の場合はOverlapHorNumPixelのSetterを呼ぶとClampされるのでSetterを呼ばないように対処
            if (contents.PjLayoutInfo.PjLayoutNumH > 1)
            {
                // The pixel maximum is half the projector width, and the pixel value is derived
                // from the percentage. For example, width 1920 with OverlapHorNum 15 gives 15 /
                // 100 * 1920 = 288, passed through GetNumberDouble with 0 digits.
                MaxOverlapHorNumPixel = width * 0.5;
                if (OverlapHorAuto)
                {
                    IsEnablePixelH = false;
                }
                else
                {
                    IsEnablePixelH = true;
                }
                IsInit = true;
                OverlapHorNumPixel = Utilities.Utilities.GetNumberDouble(OverlapHorNum / 100.0 * width, 0);
                IsInit = false;
            }
            else
            {
                IsEnablePixelH = false;
                IsInit = true;
                OverlapHorNumPixel = 0;
                IsInit = false;
            }
            if (contents.PjLayoutInfo.PjLayoutNumV > 1)
            {
                MaxOverlapVerNumPixel = height * 0.5;
                if (OverlapVerAuto)
                {
                    IsEnablePixelV = false;
                }
                else
                {
                    IsEnablePixelV = true;
                }
                IsInit = true;
                OverlapVerNumPixel = Utilities.Utilities.GetNumberDouble(OverlapVerNum / 100.0 * height, 0);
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

    /// <summary>
    /// Reacts to a new TargetValueIdx while Coordinate is 0, where index 0 is the stitched image
    /// and index k &gt; 0 is camera k - 1. Outside a restore, the stitched image must first be
    /// ready through InitStitchedImage, which rolls back the index and ends the method when it is
    /// not. preTargetValueIdx is updated at the end, so the next call knows which target the
    /// cursors were last converted for.
    /// </summary>
    private void TargetValueChanged()
    {
        if (Coordinate == 0)
        {
            // stitch initial
            if (!_isRestoreRunning)
            {
                if (InitStitchedImage() != 0)
                {
                    return;
                }
            }

            if (TargetValueIdx > 0)
            {
                ShowCameraPanel();
                // Coming from the stitched image (previous index 0), the cursors are converted
                // from stitched-image to camera coordinates; coming from another camera, they are
                // converted camera to camera.
                if (preTargetValueIdx == 0)
                {
                    // after init 
                    calcScreenOrCamCursorPosition(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_StitchedImgToCamera, TargetValueIdx - 1);
                }
                else
                {
                    // change cam
                    calcScreenOrCamCursorPosition(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToCamera, TargetValueIdx - 1);
                }
                DrawMiddlePanelCursor();
            }
            else
            {
                if(!_isRestoreRunning)
                {
                    // Going back to the stitched image asks the user to confirm resetting the
                    // cursors. OK converts camera cursors back to the stitched image with camera
                    // id -1; cancel restores the previous index through the same rollback used by
                    // InitStitchedImage.
                    if (MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Warning,
                        LanguageUtils.GetLanguageText("WM_O_GB_ResetCursor_Title"),
                        LanguageUtils.GetLanguageText("WM_O_GB_ResetCursor_Content"),
                        LanguageUtils.GetLanguageText("GL_OK"),
                        LanguageUtils.GetLanguageText("GL_Cancel")) == true)
                    {
                        // restore
                        ShowCameraPanel();
                        calcScreenOrCamCursorPosition(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToStitchedImg, -1);
                        DrawMiddlePanelCursor();

                    }
                    else
                    {
                        targetRollback = true;
                        TargetValueIdx = preTargetValueIdx;
                        targetRollback = false;
                    }
                }
                else
                {
                    // restore
                    ShowCameraPanel();
                    DrawMiddlePanelCursor();
                }
            }
            // Also stored after a rollback, which leaves it unchanged because TargetValueIdx was
            // set back to it.
            preTargetValueIdx = TargetValueIdx;
        }
    }

    #endregion
}
