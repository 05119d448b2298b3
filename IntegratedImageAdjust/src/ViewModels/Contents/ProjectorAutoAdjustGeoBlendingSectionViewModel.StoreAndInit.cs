/*
 * Stores the latest geometry adjustment on the selected projectors, handles this view model's
 * property-change reactions, and prepares the page and its history data. DoStoreToProjector asks
 * which storage slots to use, then starts one task per device that imports that device's .prj file
 * from the latest history folder into each chosen slot and stamps the store time through
 * SetSaveTime. OnPropertyChanged is the central reaction point: it is skipped while IsInit is
 * true, which lets internal code write paired properties without recursion. initPageData and
 * initGeoHistoryGrid build the lists and history shown on entry, and
 * DownloadEdgeBlendingFreeShapeDataToOriginal keeps one Original image per projector for
 * free-shape mode.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.AutoAdjust;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// ProjectorAutoAdjustGeoBlendingSectionViewModel
    /// </summary>
    public partial class ProjectorAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {
        /// <summary>
        /// ストア/プロジェクタへ保存コマンド。
        /// </summary>
        [RelayCommand]
        public void DoStoreToProjector()
        {
            // ストア先のポートを選択します
            SaveGeometryDataWindow wdw = new SaveGeometryDataWindow();
            // The dialog is parented to the main navigation window, taken from the service
            // container, only when it has no owner yet.
            if (wdw.Owner == null)
            {
                wdw.Owner = (Window)App.GetService<INavigationWindow>();
            }

            // ShowDialog returns a nullable bool, so only an explicit true takes the store path.
            // False or null falls to the else branch, which marks the pending Geo restore entries
            // as unchanged.
            var ret = wdw.ShowDialog();
            if (ret != null && ret.Value == true)
            {
                // The chosen slot names are compared with "PC1", "PC2" and "PC3". The first entry
                // decides the restore value below, and Contains decides which slots each task
                // imports into.
                List<string> pcList = wdw.SelectPcList;
                // The base folder is the project workspace joined with the contents' ObjId.
                string usingFoldPath = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contents.ObjId);

                // 最新履歴のデータを取得
                var recentlySetting = _adjustController.GetRecentlyGeoSetting(contents);
                string freeShapePath = string.Empty;
                // A FreeShapeSaveIn above 0 selects the geoFS history subfolder, which is the same
                // folder DownloadEdgeBlendingFreeShapeDataToOriginal fills with its Original
                // images. Otherwise the plain geo subfolder is used.
                if (contents.FreeShapeSaveIn > 0)
                {
                    freeShapePath = "geoFS";
                }
                else
                {
                    freeShapePath = "geo";
                }
                // The folder path is built as workspace\ObjId\history folder\geo or geoFS\name of
                // the most recent setting. Every task looks for its projector_NN.prj file under
                // this folder.
                var forlderPath = string.Format("{0}\\{1}\\{2}\\{3}", usingFoldPath, AUTO_ADJUST_HISTORY_FOLDER_NAME, freeShapePath, recentlySetting.Name);

                List<Task> tasks = new List<Task>();
                var objIndex = 0;
                // The shared result is reset before any task starts. Tasks write to it only on a
                // failed import, and the message after the progress dialog reads it.
                WarpDataMemSendRet = 0;
                // プロジェクタの保存を並行処理する
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    // For each device, this loop rewrites the restore entry synchronously and then
                    // starts that device's task. Only the work after that runs concurrently.
                    foreach (PjLayout pjlayout in contents.PjLayoutInfo.PjLayoutList)
                    {
                        foreach (string deviceID in pjlayout.DevicseID)
                        {
                            if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(deviceID))
                            {
                                var pjSettings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[deviceID];
                                // An existing "Geo" entry is replaced, but a new one is never
                                // added. PC1, PC2 and PC3 map to 3, 4 and 5, the same numbers the
                                // tasks place in setData.valueIdx. Any other first entry leaves
                                // valueIdx as constructed.
                                if (pjSettings.ContainsKey("Geo"))
                                {
                                    IIAPjCmdValueSet geoState = new IIAPjCmdValueSet() { };
                                    if (pcList[0] == "PC1")
                                    {
                                        geoState.valueIdx = 3;
                                    }
                                    else if (pcList[0] == "PC2")
                                    {
                                        geoState.valueIdx = 4;
                                    }
                                    else if (pcList[0] == "PC3")
                                    {
                                        geoState.valueIdx = 5;
                                    }
                                    pjSettings["Geo"] = geoState;
                                }
                            }
                            // Each foreach iteration has its own deviceID variable, so every
                            // lambda captures its own ID. The tasks share only WarpDataMemSendRet,
                            // and they read pcList and forlderPath.
                            tasks.Add(Task.Run(() =>
                            {
                                // レイアウト内でのプロジェクタの順番を求める
                                var currentHit = false;
                                // objLayoutIndex counts the IDs that come before the match, row by
                                // row. For rows [A,B] and [C,D], device C counts A and B, giving
                                // 2, so it reads projector_03.prj. Empty IDs in DevicseID are
                                // counted too.
                                var objLayoutIndex = 0;
                                foreach (PjLayout layout in contents.PjLayoutInfo.PjLayoutList)
                                {
                                    foreach (string id in layout.DevicseID)
                                    {
                                        if (id.Equals(deviceID))
                                        {
                                            currentHit = true;
                                            break;
                                        }
                                        objLayoutIndex++;
                                    }
                                    if (currentHit)
                                    {
                                        break;
                                    }
                                }
                                // プロジェクタ情報・コントローラ取得、無ければ落とす
                                var projector = IIAController.Controller.MasterDataManager.Default.GetObject(deviceID) as ProjectorObject;
                                var pjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) as ProjectorController;
                                // Both the master-data object and the controller are needed. If
                                // either is missing, the device is only logged in the else branch
                                // and nothing is sent to it.
                                if (pjController != null && projector != null)
                                {
                                    // プロジェクタの入力状態に対応したファイルが存在するかを確認
                                    var fileName = forlderPath + "\\projector_" + (objLayoutIndex + 1).ToString("00") + ".prj";
                                    // Without a matching .prj file, the import, the store-time
                                    // stamps and the geometry mode are all skipped for this
                                    // device. The original switch states below are still set.
                                    if (File.Exists(fileName))
                                    {
                                        // setData starts fresh for each device. The first selected
                                        // slot, checked in PC1, PC2, PC3 order, claims valueIdx
                                        // while it is still 0, and later slots keep it.
                                        IIAPjCmdValueSet setData = new IIAPjCmdValueSet() { };
                                        // Each task gates its own slots on its own import result,
                                        // and only a failure is written to the shared field, so
                                        // a parallel success cannot overwrite it.
                                        var importRet = 0;

                                        // Geoの格納先がON
                                        if (pcList.Contains("PC1") && importRet == 0)
                                        {
                                            // 格納先情報
                                            if (setData.valueIdx == 0)
                                            {
                                                // If PC1 and PC3 are both selected, PC1 sets 3 here
                                                // and the PC3 block leaves it unchanged.
                                                setData.valueIdx = 3;
                                            }

                                            // データ内データをメモリ領域にアップロードしてプロジェクタの「幾何補正のモード」をWARPに変更
                                            importRet = pjController.ImportPrjFile(fileName, PjStorageType.PjStorage_PC1);

                                            // The store time for slot 1 is stamped right after the
                                            // import call, whatever importRet it returned.
                                            SetSaveTime(1, pjController);

                                            // 格納先のデータを転送したから、履歴の情報をクリアします
                                            if (projector.AdjustInfo.WarpHistoryList[0] != null && projector.AdjustInfo.WarpHistoryList[0].AdjustDataList.Count > 0)
                                            {
                                                ((WarpAdjustData)projector.AdjustInfo.WarpHistoryList[0].AdjustDataList[0]).BaseGridData.Clear();
                                            }
                                        }

                                        // Geoの格納先がON
                                        if (pcList.Contains("PC2") && importRet == 0)
                                        {
                                            // 格納先情報
                                            if (setData.valueIdx == 0)
                                            {
                                                // valueIdx becomes 4 only when PC1 was not selected,
                                                // or did not set a value first.
                                                setData.valueIdx = 4;
                                            }

                                            // データ内データをメモリ領域にアップロードしてプロジェクタの「幾何補正のモード」をWARPに変更
                                            importRet = pjController.ImportPrjFile(fileName, PjStorageType.PjStorage_PC2);

                                            // The store time for slot 2 is stamped after its
                                            // import.
                                            SetSaveTime(2, pjController);

                                            // 格納先のデータを転送したから、履歴の情報をクリアします
                                            if (projector.AdjustInfo.WarpHistoryList[1] != null && projector.AdjustInfo.WarpHistoryList[1].AdjustDataList.Count > 0)
                                            {
                                                ((WarpAdjustData)projector.AdjustInfo.WarpHistoryList[1].AdjustDataList[0]).BaseGridData.Clear();
                                            }
                                        }

                                        // Geoの格納先がON
                                        if (pcList.Contains("PC3") && importRet == 0)
                                        {
                                            // 格納先情報
                                            if (setData.valueIdx == 0)
                                            {
                                                // valueIdx becomes 5 only when PC3 is the first
                                                // selected slot that is reached.
                                                setData.valueIdx = 5;
                                            }

                                            // データ内データをメモリ領域にアップロードしてプロジェクタの「幾何補正のモード」をWARPに変更
                                            importRet = pjController.ImportPrjFile(fileName, PjStorageType.PjStorage_PC3);

                                            // The store time for slot 3 is stamped after its
                                            // import, and the history grid for the third slot is
                                            // then cleared.
                                            SetSaveTime(3, pjController);

                                            // 格納先のデータを転送したから、履歴の情報をクリアします
                                            if (projector.AdjustInfo.WarpHistoryList[2] != null && projector.AdjustInfo.WarpHistoryList[2].AdjustDataList.Count > 0)
                                            {
                                                ((WarpAdjustData)projector.AdjustInfo.WarpHistoryList[2].AdjustDataList[0]).BaseGridData.Clear();
                                            }
                                        }

                                        // importRet holds the result of the last import that ran.
                                        // Once an import fails, the later slot blocks are skipped,
                                        // so the failing code is the one reported.
                                        if (importRet != 0)
                                        {
                                            WarpDataMemSendRet = importRet;
                                        }

                                        // Geoの格納先（ストアした先のポート）Geo格納先を"OFF"以外する時に、「幾何補正のモード」を"WARP"してください
                                        pjController.SetGeometoryMode(setData);
                                    }

                                    // プロジェクタ属性の値を更新
                                    if (projector != null)
                                    {
                                        // These flags are set for every device whose controller
                                        // and projector were found, even when no .prj file
                                        // existed.
                                        projector.AdjustInfo.OrigGeoSwitchState = true;
                                        projector.AdjustInfo.OrigBlendSwitchState = true;
                                    }
                                }
                                else
                                {
                                    // The exception is thrown and caught immediately so that
                                    // LogUtils.Error records which of the two lookups failed, with
                                    // the location captured by DebugInfo.
                                    try
                                    {
                                        DebugInfo.GetLocation();
                                        if (pjController == null)
                                        {
                                            throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                                        }
                                        if (projector == null)
                                        {
                                            throw new InvalidOperationException(DebugInfo.FormatMessage("projector is null"));
                                        }
                                    }
                                    catch (InvalidOperationException e)
                                    {
                                        LogUtils.Error(e);
                                    }
                                }
                            }));
                            objIndex++;
                        }
                    }
                    // Waiting inside the progress dialog's work delegate means every import has
                    // finished before the result message reads WarpDataMemSendRet. An exception
                    // thrown inside a task surfaces from WaitAll as an AggregateException.
                    Task.WaitAll(tasks.ToArray());
                }, () => { }, LanguageUtils.GetLanguageText("O_CA_GB_Running"), LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"), false, "");

                // A single nonzero import result from any device shows the not-completed error.
                // Otherwise the finished message is shown.
                if (WarpDataMemSendRet != 0)
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), string.Empty, string.Empty, string.Empty);
                }
                else
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, LanguageUtils.GetLanguageText("O_CA_GB_SG_Finish"), string.Empty, string.Empty, string.Empty);
                }
            }
            else
            {
                // On cancel, every device that has a saved "Geo" entry gets valueIdx 0, meaning
                // unchanged, so a later restore leaves its geometry slot alone.
                foreach (PjLayout pjlayout in contents.PjLayoutInfo.PjLayoutList)
                {
                    foreach (string deviceID in pjlayout.DevicseID)
                    {
                        if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(deviceID))
                        {
                            var pjSettings = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[deviceID];
                            if (pjSettings.ContainsKey("Geo"))
                            {
                                IIAPjCmdValueSet geoState = new IIAPjCmdValueSet() { };
                                // 未変更
                                geoState.valueIdx = 0;
                                pjSettings["Geo"] = geoState;
                            }
                        }
                    }
                }
            }

            // The flag is set after both the store path and the cancel path.
            IsWarpDataSaved = true;
            return;
        }

        /// <summary>
        /// 保存時間をプロジェクタへ設定します。
        /// </summary>
        /// <param name="storageType">ストレージタイプ</param>
        /// <param name="pjController">プロジェクタコントローラー</param>
        private void SetSaveTime(int storageType, ProjectorController pjController)
        {
            // The components are taken from the UTC clock, not local time.
            DateTime saveTime = DateTime.UtcNow;

            // The slot number is put into the argument text. A storageType of 2 gives "STORE TIME
            // PC2".
            string argSaveTime = string.Format("STORE TIME PC{0}", storageType);
            List<IIAPjCmdValueSetOther> setList = new List<IIAPjCmdValueSetOther>();
            // Six values are sent in the order year, month, day, hour, minute, second, each with
            // Type 1. For example, 14:05:09 UTC sends 14, 5, 9 as the last three.
            IIAPjCmdValueSetOther settingYear = new IIAPjCmdValueSetOther() { Type = 1, Value = saveTime.Year };
            setList.Add(settingYear);
            IIAPjCmdValueSetOther settingMonth = new IIAPjCmdValueSetOther() { Type = 1, Value = saveTime.Month };
            setList.Add(settingMonth);
            IIAPjCmdValueSetOther settingDay = new IIAPjCmdValueSetOther() { Type = 1, Value = saveTime.Day };
            setList.Add(settingDay);
            IIAPjCmdValueSetOther settingHour = new IIAPjCmdValueSetOther() { Type = 1, Value = saveTime.Hour };
            setList.Add(settingHour);
            IIAPjCmdValueSetOther settingMinute = new IIAPjCmdValueSetOther() { Type = 1, Value = saveTime.Minute };
            setList.Add(settingMinute);
            IIAPjCmdValueSetOther settingSecond = new IIAPjCmdValueSetOther() { Type = 1, Value = saveTime.Second };
            setList.Add(settingSecond);

            // All six values go out in one custom command under the GEOMETRY group.
            pjController.SetCustomCommandOther("GEOMETRY", argSaveTime, setList.ToArray());
        }

        /// <summary>
        /// プロパティ値が変更されたときのイベント
        /// </summary>
        /// <param name="e">イベント情報</param>
        /// <remarks></remarks>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call runs first, so bound listeners are notified before any of the checks
            // below can return early.
            base.OnPropertyChanged(e);
            // Internal code sets IsInit to true around its own writes, so the change notifications
            // those writes raise skip this whole block.
            if (!IsInit)
            {
                // This check runs on every property change, not only grid changes. It restores
                // both counts to the last accepted values, which are saved only in the grid case
                // below. The restoring writes raise further notifications.
                if (MAX_CUSOR_NUM < HorGridNum * VerGridNum)
                {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_GE_TooManyCursorErrorCode, String.Empty, string.Empty);

                    // エラーメッセージ表示し、元のグリッド数を復元する。
                    HorGridNum = preHorGridNum;
                    VerGridNum = preVerGridNum;
                    return;
                }

                // プロジェクタ情報取得
                var firstDeviceId = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault()?.DevicseID.FirstOrDefault();
                // The first device of the first layout row supplies the resolution. An empty
                // layout, row or ID yields null.
                var projectorObj = string.IsNullOrEmpty(firstDeviceId) ? null : IIAController.Controller.MasterDataManager.Default.GetObject(firstDeviceId) as ProjectorObject;
                try
                {
                    // When no projector is found, the error is logged and the method returns, so
                    // none of the cases below is handled.
                    if (projectorObj == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("projectorObj is null"));
                    }
                }
                catch (InvalidOperationException exception)
                {
                    LogUtils.Error(exception);
                    return;
                }

                // The resolution is read here but used only by the overlap percent and pixel
                // conversions.
                double resolutionWidth = projectorObj.ProjectorInfo.ResolutionWidth;
                double resolutionHeight = projectorObj.ProjectorInfo.ResolutionHeight;
                switch (e.PropertyName)
                {
                    case "Coordinate":
                        // During a rollback, even checkGridSettingEnable is skipped.
                        if (blnRollback)
                        {
                            return;
                        }
                        else
                        {
                            // Coordinate 0 is the first entry that initCoodinate adds, the camera.
                            // The camera panel is shown, and cursors are converted from screen to
                            // camera positions.
                            if (Coordinate == 0)
                            {
                                ShowCameraPanel();
                                calcScreenOrCamCursorPosition(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera, 0);
                                DrawMiddlePanelCursor();
                            }
                            else
                            {
                                ShowScreenPanel();
                                // The stitched-image conversion is used only when there are
                                // several targets and the first one, index 0, is selected.
                                // Otherwise cursors are converted from camera positions.
                                if (TargetList.Count > 1 && TargetValueIdx == 0)
                                {
                                    calcScreenOrCamCursorPosition(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_StitchedImgToScreen, 0);
                                }
                                else
                                {
                                    calcScreenOrCamCursorPosition(ProjectorContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToScreen, 0);
                                }
                                DrawMiddlePanelCursor();
                            }
                            // targetRollback is raised while the target list is rebuilt, so the
                            // TargetValueIdx notifications it causes skip TargetValueChanged.
                            targetRollback = true;
                            initTargetList();
                            targetRollback = false;
                        }
                        checkGridSettingEnable();
                        break;
                    case "HorGridNum":
                    case "VerGridNum":
                        // Counts below 2 are ignored without touching contents or the last
                        // accepted values.
                        if (HorGridNum < 2 || VerGridNum < 2)
                        {
                            return;
                        }

                        contents.NumH = HorGridNum;
                        contents.NumV = VerGridNum;

                        // These saved values are what the cursor-limit check above restores.
                        preHorGridNum = HorGridNum;
                        preVerGridNum = VerGridNum;

                        changeShowCusor(false, false, false);

                        // Inserting a column between each pair turns n columns into 2n-1. With 11
                        // by 15 that gives 21 × 15 = 315, so insert is disabled; 10 by 15 gives
                        // 285, so it is enabled. Camera coordinates with a non-first target of
                        // several also disable it.
                        if ((HorGridNum * 2 - 1) * VerGridNum > 300 || (Coordinate == 0 && TargetList.Count > 1 && TargetValueIdx != 0))
                        {
                            HorInsertBtnEnable = false;
                        }
                        else
                        {
                            HorInsertBtnEnable = true;
                        }

                        if ((VerGridNum * 2 - 1) * HorGridNum > 300 || (Coordinate == 0 && TargetList.Count > 1 && TargetValueIdx != 0))
                        {
                            VerInsertBtnEnable = false;
                        }
                        else
                        {
                            VerInsertBtnEnable = true;
                        }

                        // Deleting alternate columns needs an odd count and leaves (n+1)/2. For
                        // example, 9 columns leave 5, so delete is allowed when MinHorGridNum is
                        // at most 5, while 8 columns disable it.
                        if (HorGridNum % 2 == 0 || (HorGridNum + 1) / 2 < MinHorGridNum)
                        {
                            HorDeleteBtnEnable = false;
                        }
                        else
                        {
                            HorDeleteBtnEnable = true;
                        }

                        if (VerGridNum % 2 == 0 || (VerGridNum + 1) / 2 < MinVerGridNum)
                        {
                            VerDeleteBtnEnable = false;
                        }
                        else
                        {
                            VerDeleteBtnEnable = true;
                        }
                        break;
                    case "ShowGuideType":
                        contents.ShowGuideType = ShowGuideType;
                        break;
                    case "SelectedHistoryIndex":
                        // -1 means no row is selected, which disables restore.
                        if (SelectedHistoryIndex >= 0)
                        {
                            RestoreEnable = true;
                        }
                        else
                        {
                            RestoreEnable = false;
                        }
                        break;
                    case "OverlapHorNum":
                        contents.PjLayoutInfo.BlendingX_Overlap = OverlapHorNum;
                        IsInit = true;
                        // IsInit is raised around the pixel write so its notification does not run
                        // the pixel case and convert back to a percent. The percent is scaled by
                        // the width.
                        OverlapHorNumPixel = Utilities.Utilities.GetNumberDouble(OverlapHorNum / 100 * resolutionWidth, 0);
                        contents.PjLayoutInfo.BlendingX_Overlap_Pixel = OverlapHorNumPixel;
                        IsInit = false;
                        break;
                    case "OverlapVerNum":
                        contents.PjLayoutInfo.BlendingY_Overlap = OverlapVerNum;
                        IsInit = true;
                        OverlapVerNumPixel = Utilities.Utilities.GetNumberDouble(OverlapVerNum / 100 * resolutionHeight, 0);
                        contents.PjLayoutInfo.BlendingY_Overlap_Pixel = OverlapVerNumPixel;
                        IsInit = false;
                        break;
                    case "OverlapHorNumPixel":
                        contents.PjLayoutInfo.BlendingX_Overlap_Pixel = OverlapHorNumPixel;
                        IsInit = true;
                        // The pixel value is turned back into a percent. With a width of 1920, 192
                        // pixels gives 192 / 1920 = 0.1, passed to GetNumberDouble with 4, then
                        // times 100 gives 10.
                        OverlapHorNum = Utilities.Utilities.GetNumberDouble(OverlapHorNumPixel / resolutionWidth, 4) * 100;
                        contents.PjLayoutInfo.BlendingX_Overlap = OverlapHorNum;
                        IsInit = false;
                        break;
                    case "OverlapVerNumPixel":
                        contents.PjLayoutInfo.BlendingY_Overlap_Pixel = OverlapVerNumPixel;
                        IsInit = true;
                        OverlapVerNum = Utilities.Utilities.GetNumberDouble(OverlapVerNumPixel / resolutionHeight, 4) * 100;
                        contents.PjLayoutInfo.BlendingY_Overlap = OverlapVerNum;
                        IsInit = false;
                        break;
                    case "OverlapHorAuto":
                        // CheckEnablePixel runs before the auto flag is copied into the layout
                        // info.
                        CheckEnablePixel();

                        contents.PjLayoutInfo.BlendingX_Overlap_Auto = OverlapHorAuto;
                        break;
                    case "OverlapVerAuto":
                        CheckEnablePixel();

                        contents.PjLayoutInfo.BlendingY_Overlap_Auto = OverlapVerAuto;
                        break;
                    case nameof(IsSizeOptimization):
                        // The size-optimisation switch drives the auto-focus flag directly.
                        IsAutoFocusOn = IsSizeOptimization;
                        break;
                    case "EdgeBlending":
                        // Any change to EdgeBlending refreshes the dependent enable states, unless
                        // it was written while IsInit was true.
                        changeBlendingEnable();
                        break;
                    case "CursorSetting":
                        // Cursor setting and edge blending are kept opposite. The rest applies
                        // only outside free-shape mode.
                        EdgeBlending = !CursorSetting;
                        // カーソル設定は、エッジブレンドフリーシェイプではありません。
                        if (contents.FreeShapeSaveIn == 0)
                        {
                            // IsAutoAdjButtonEnableは、CursorSettingがTrue場合、Trueます
                            IsAutoAdjButtonEnable = CursorSetting;
                            // EdgeBlendingSettingEnableは、CursorSettingがFalse場合、Trueます
                            EdgeBlendingSettingEnable = !CursorSetting;

                            if (CursorSetting)
                            {
                                // クロス全表示(QPD)
                                SetAllQpdON();
                                // Cursor setting with projector coordinates, which are index 1,
                                // shows guide type 0. Every other combination uses type 2.
                                if (Coordinate == 1)
                                {
                                    // ガイドは枠線のみに表示する
                                    contents.ShowGuideType = 0;
                                    ShowGuideType = contents.ShowGuideType;
                                }
                                else
                                {
                                    // ガイド非表示の場合、各プロジェクタの線を表示させる。
                                    contents.ShowGuideType = 2;
                                    ShowGuideType = contents.ShowGuideType;
                                }
                            }
                            else
                            {
                                // ガイド非表示の場合、各プロジェクタの線を表示させる。
                                contents.ShowGuideType = 2;
                                ShowGuideType = contents.ShowGuideType;
                            }

                            // The guide is redrawn after contents and the bound property both hold
                            // the new type.
                            ShowGuideLine();
                        }
                        break;
                    case "TargetValueIdx":
                        // Target changes made while initTargetList rebuilds the list are ignored
                        // here.
                        if (!targetRollback)
                        {
                            TargetValueChanged();
                            checkGridSettingEnable();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 表示する前に実行する処理
        /// </summary>
        public void RestoreCommandExecute()
        {
            // The command runs only when it reports that it can execute.
            if (RestoreCommand.CanExecute(null))
            {
                RestoreCommand.Execute(null);
            }
        }

        /// <summary>
        /// 表示する前に実行する処理(カーソル以外)
        /// </summary>
        public void RestoreSettingOnly()
        {
            // The flag marks this call as restoring settings only, unlike RestoreCommandExecute.
            // It is cleared after Execute returns.
            _onlySettingRestore = true;
            if (RestoreCommand.CanExecute(null))
            {
                RestoreCommand.Execute(null);
            }
            _onlySettingRestore = false;
        }

        /// <summary>
        /// ページデータを初期化します。
        /// </summary>
        /// <remarks></remarks>
        private void initPageData()
        {
            // コンテンツ情報を取得
            if (contents == null)
            {
                // contents is loaded from master data by ObjectId only on the first call. Later
                // calls reuse the cached object.
                contents = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            }

            // 座標
            initCoodinate();
            // 調整対象
            initTargetList();
            // ガイド表示
            initShowGuide();

            // The screen type is set up after the coordinate, target and guide lists, and before
            // the grid enable check.
            initScreenType();

            // グリッド設定が有効かどうか
            checkGridSettingEnable();

            // EdgeBlendingSettingEnable is kept as the inverse of IsNotFreeShapeMode.
            IsNotFreeShapeMode = contents.FreeShapeSaveIn == 0;
            EdgeBlendingSettingEnable = !IsNotFreeShapeMode;

            App.GetService<GeomtryPage>();
            // The cursor panel resets its own data only if the service container returns one.
            var cursorPanel = App.GetService<ProjectorContentsCursorPanel>();
            if (cursorPanel != null)
            {
                cursorPanel.InitPanelData();
            }

            // An empty string is sent on the HideFirstEnterCanvas token. Recipients react to the
            // token, not the payload.
            WeakReferenceMessenger.Default.Send(string.Empty, Messager.MessageToken.HideFirstEnterCanvas);

            // 重畳入力の横数、縦数系初期化
            if (contents.CamLayoutInfo.CamLayoutList.Count() > 1)
            {
                // With more than one camera layout, the grid gets one point more than the
                // projector layout in each direction. A 2 by 1 layout gives 3 by 2.
                HorGridNum = contents.PjLayoutInfo.PjLayoutNumH + 1;
                VerGridNum = contents.PjLayoutInfo.PjLayoutNumV + 1;
            }
            changeShowCusor(false, true, false);
        }

        /// <summary>
        /// Geo更新履歴の一覧表示を行う
        /// </summary>
        private void initGeoHistoryGrid()
        {
            // result starts at -1, so the completion callback does nothing unless the preparation
            // returns 0.
            int result = -1;
            ProgressBarWindow.ShowDialog(
                null,
                () =>
                {
                    // The preparation and the free-shape download both run inside the progress
                    // dialog's work delegate.
                    result = _adjustController.PJExecuteAutoGeoCorrectOnsitePrepare(ObjectId);

                    if (contents.FreeShapeSaveIn > 0)
                    {
                        // フリーシェイプで一番始め、画像データ
                        DownloadEdgeBlendingFreeShapeDataToOriginal();
                    }
                },
                () =>
                {
                    if (result == 0)
                    {
                        // IsInit suppresses the EdgeBlending reaction in OnPropertyChanged while
                        // blending is reset to off.
                        IsInit = true;

                        EdgeBlending = false;

                        IsInit = false;

                        // 一覧再表示
                        RefreshHistoryView();
                    }
                },
                LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"),
                false,
                "");

            // When there is no history, the current cursor positions are saved as the first entry.
            if (noHistory)
            {
                // カーソル位置初期保存
                CursorSave(0);
            }
        }

        /// <summary>
        /// エッジブレンディングフリーシェイプ最初保存内容初期化する処理を行う
        /// </summary>
        private void DownloadEdgeBlendingFreeShapeDataToOriginal()
        {
            // Non-empty device IDs are collected in layout order, row by row. Their position in
            // this list sets the image numbers.
            List<string> usefulPjList = new List<string>();
            var tempFolderPath = ProjectFileUtils.GetAutoAjustGeoTempDir(contents.ObjId);
            // レイアウト内の全プロジェクタについて
            for (int row = 0; row < contents.PjLayoutInfo.PjLayoutList.Count(); row++)
            {
                // 映像信号元が"なし"(デバイスIDが保存していない）PJをスキップ
                var deviceIdList = contents.PjLayoutInfo.PjLayoutList[row].DevicseID.Where(x => !string.IsNullOrEmpty(x)).ToList();
                for (int col = 0; col < deviceIdList.Count; col++)
                {
                    if (!string.IsNullOrEmpty(deviceIdList[col]))
                    {
                        usefulPjList.Add(deviceIdList[col]);
                    }
                }
            }

            // GEOフリーシェイプのフォルダパス
            var usingFoldPath = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contents.ObjId);
            // This is the same geoFS branch of the history folder that the store command reads
            // from in free-shape mode.
            var forlderPath = string.Format("{0}\\{1}\\{2}\\{3}", usingFoldPath, AUTO_ADJUST_HISTORY_FOLDER_NAME, "geoFS", "Original");

            for (int i = 0; i < usefulPjList.Count(); i++)
            {
                // Numbers come from the position among non-empty IDs. The third usable projector
                // maps to projector_03.png.
                var fileName = Path.Combine(forlderPath, "projector_" + (i + 1).ToString("00") + ".png");
                var orginalNameTemp = string.Empty;
                // An Original image that already exists is never replaced.
                if (!System.IO.File.Exists(fileName))
                {
                    orginalNameTemp = Path.Combine(tempFolderPath, "projector_" + (i + 1).ToString("00") + ".png");
                    var deviceId = usefulPjList[i];
                    var pjController = GetProjectorControllerById(deviceId);
                    var projectorObj = IIAController.Controller.MasterDataManager.Default.GetObject(deviceId) as ProjectorObject;
                    var imageData = new IIAFmpCgiContent();
                    if (pjController != null && projectorObj != null)
                    {
                        // The slot index is one less than FreeShapeSaveIn, so a value of 1
                        // downloads slot 0.
                        imageData = pjController.DownloadFreeShapeData(contents.FreeShapeSaveIn - 1, FmpCgiDataTypes.FREESHAPE);
                        if (imageData != null && imageData.FmpCgiDataList.Count > 0)
                        {
                            if (imageData.FmpCgiDataList[0].Data.Count() > 0)
                            {
                                // Any temp file already there is deleted before the downloaded
                                // bytes are written.
                                if (System.IO.File.Exists(orginalNameTemp))
                                {
                                    System.IO.File.Delete(orginalNameTemp);
                                }

                                // Only the first data entry is written, and only when it holds at
                                // least one byte.
                                using (var memoryStream = new MemoryStream(imageData.FmpCgiDataList[0].Data))
                                using (var fileStream = System.IO.File.Create(orginalNameTemp))
                                {
                                    memoryStream.CopyTo(fileStream);
                                }
                            }
                        }
                    }

                    // ダウンロードできない場合、そのプロジェクタ用のリセット画像を作成します
                    if (System.IO.File.Exists(orginalNameTemp))
                    {
                        // A temp image, when present, becomes the Original. The destination is
                        // known not to exist, so the copy does not clash.
                        System.IO.File.Copy(orginalNameTemp, fileName);
                    }
                    else if (projectorObj != null)
                    {
                        // Without a temp image, a reset PNG at the projector's resolution is
                        // created instead. When the projector itself is unknown, nothing is
                        // written.
                        IIAController.Controller.OpencvUtilController opencvCont = new IIAController.Controller.OpencvUtilController();
                        int width = (int)projectorObj.ProjectorInfo.ResolutionWidth;
                        int height = (int)projectorObj.ProjectorInfo.ResolutionHeight;
                        opencvCont.CreateEdgeBlendingResetPng(width, height, fileName);
                    }
                }
            }
        }

        /// <summary>
        /// 最近のカーソルデータを復元
        /// </summary>
        /// <param name="cursorPanelVM">カーソルパネルviewmodel</param>
        /// <returns></returns>
        public bool RestoreRecentlyCursor(ProjectorContentsCursorPanelViewModel cursorPanelVM)
        {
            // The method returns false, leaving the cursors untouched, when no recent geometry
            // setting exists.
            bool result = false;

            // 最近のgeoデータを取得
            var historyData = _adjustController.GetRecentlyGeoSetting(contents);
            if (historyData != null)
            {
                //----------------------------------------------
                //入力座標　
                Coordinate = historyData.CoordinateIdx;
                //縦データ数
                VerGridNum = historyData.NumV;
                //横データ数
                HorGridNum = historyData.NumH;
                //----------------------------------------------

                //表示カーソル数
                cursorPanelVM.CursorCollenction.Clear();
                // The panel's cursor list is cleared and refilled in the order the history holds.
                foreach (var cursor in historyData.CursorInfoList)
                {
                    CrossCursorInfo crossCursorInfo = new CrossCursorInfo();
                    // New point objects are built, so the panel's cursors do not share position
                    // instances with the history record.
                    crossCursorInfo.CursorPos = new IIAPoint() { X = cursor.CursorPos.X, Y = cursor.CursorPos.Y };
                    crossCursorInfo.ScreenCursorPos = new IIAPoint() { X = cursor.ScreenCursorPos.X, Y = cursor.ScreenCursorPos.Y };
                    crossCursorInfo.PosX = cursor.PosX;
                    crossCursorInfo.PosY = cursor.PosY;
                    crossCursorInfo.CursorID = cursor.CursorID;
                    crossCursorInfo.CameraId = cursor.CameraId;

                    cursorPanelVM.CursorCollenction.Add(crossCursorInfo);
                }

                // The cursor display is refreshed only after the whole list has been rebuilt.
                changeShowCusor(false, true, false);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// 座標を初期化します。
        /// </summary>
        /// <remarks></remarks>
        private void initCoodinate()
        {
            // The list order matters: index 0 is the camera and index 1 the projector, matching
            // the Coordinate values tested in OnPropertyChanged.
            CoordinateList.Clear();
            CoordinateList.Add(LanguageUtils.GetLanguageText("GL_Camera"));
            CoordinateList.Add(LanguageUtils.GetLanguageText("GL_projector"));
        }
    }
}
