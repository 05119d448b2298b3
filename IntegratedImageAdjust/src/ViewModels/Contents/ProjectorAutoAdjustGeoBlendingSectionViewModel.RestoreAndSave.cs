/*
 * Restores a stored geometry and blending history entry into the contents model and its bound
 * properties, pushes the stored data to every projector device, and saves the live cursor and grid
 * state as the first camera layout's "current setting". Restore turns SelectedHistoryIndex into
 * either a history-list entry or that current setting, copies margins, grid counts and overlaps,
 * then restores each device on its own task inside a progress dialog and reports success or
 * failure. SaveCurrentGeoSetting copies the other way, from the cursor panel and bound properties
 * into GeoSetting. Restore sets _isRestoreRunning while it works and consumes the one-shot
 * _onlySettingRestore flag.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection.Emit;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using LorviZa.IntegratedImageAdjust;
using Image = System.Windows.Controls.Image;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.Contents
{
    public partial class ProjectorAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {
        #region Private Mothod

        /// <summary>
        /// Restore Grid Setting
        /// </summary>
        [RelayCommand]
        private void Restore()
        {
            // Shared by every device task; any task whose device restore returns non-zero
            // overwrites it, so one failing device marks the whole restore as failed.
            int result = 0;

            // Asks the device owner, through the messenger, whether the device may be updated; the
            // reply is compared as the string "False", and that reply aborts before any state
            // changes.
            if (WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId, true)).Response.Equals("False"))
            {
                return;
            }

            if (this.SelectedHistoryIndex < 0)
            {
                return;
            }


            // Restore reads only the first camera layout, so an empty layout list ends here before
            // CamLayoutList[0] could throw.
            if (this.contents.CamLayoutInfo.CamLayoutList.Count <= 0)
            {
                return;
            }

            _isRestoreRunning = true;

            // A missing cursor panel is only logged: the grid, margin and device restore still
            // run, but cursorPanelVM stays null and the cursor step near the end is skipped.
            ProjectorContentsCursorPanel cursorPanel = App.GetService<ProjectorContentsCursorPanel>();
            ProjectorContentsCursorPanelViewModel cursorPanelVM = null!;
            if (cursorPanel != null) { 
                cursorPanelVM = cursorPanel.DataContext as ProjectorContentsCursorPanelViewModel;
                cursorPanel.ClearSelectedCursors();
            }
            else
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cursorPanel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }

            var cameraLayout = this.contents.CamLayoutInfo.CamLayoutList[0];

            AutoAdjustHistory adjustHistory = null!;
            List<AutoAdjustHistory> historyList = new List<AutoAdjustHistory>();

            string historyType = string.Empty;
            // A positive FreeShapeSaveIn selects the free-shape history and the "geoFS" folder
            // name; otherwise the plain history and "geo" are used, and the same name later picks
            // the folder path and the device restore method.
            if (contents.FreeShapeSaveIn > 0)
            {
                historyList = cameraLayout.GeoFSHistory;
                historyType = "geoFS";
            }
            else {
                historyList = cameraLayout.GeoHistory;
                historyType = "geo";
            }

            var isCurrentSetting = false;
            // Only when GeoSetting holds cursors, the license is present and FreeShapeSaveIn is 0
            // does the list the user sees include the current setting at index 1; in every other
            // case the index maps straight onto the history list.
            if (cameraLayout.GeoSetting.CursorInfoList.Count == 0 || !IsHasLicense || contents.FreeShapeSaveIn != 0)
            {
                adjustHistory = historyList[SelectedHistoryIndex];
                // A settings-only restore leaves the remembered history selection alone and
                // changes just the editing values.
                if (!_onlySettingRestore)
                {
                    cameraLayout.GeoSelectHistoryIndex = SelectedHistoryIndex;
                }

            }
            else
            {
                // Index mapping with the current-setting row present: 0 gives historyList[0], 1
                // gives GeoSetting, and higher indexes shift down by one, so a selection of 3
                // loads historyList[2] and stores 2 as GeoSelectHistoryIndex.
                if(SelectedHistoryIndex == 0)
                {
                    adjustHistory = historyList[SelectedHistoryIndex];
                    if (!_onlySettingRestore)
                    {
                        cameraLayout.GeoSelectHistoryIndex = SelectedHistoryIndex;
                    }
                    
                }else if(SelectedHistoryIndex == 1)
                {
                    adjustHistory = cameraLayout.GeoSetting;
                    isCurrentSetting = true;
                }

                else
                {
                    adjustHistory = historyList[SelectedHistoryIndex - 1];
                    if (!_onlySettingRestore)
                    {
                        cameraLayout.GeoSelectHistoryIndex = SelectedHistoryIndex - 1;
                    }
                }
            }
            try
            {
                // A null entry is logged and Restore returns at once, before any model value has
                // been overwritten.
                if(adjustHistory == null)
                {
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage("adjustHistory is null"));
                }
            }
            catch (System.InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // Only a real history entry in a full restore overwrites the committed contents
            // values; restoring the current setting or settings only touches the Temp copies
            // below.
            if (!isCurrentSetting && !_onlySettingRestore)
            {
                this.contents.MarginEnable = adjustHistory.MarginEnbale;
                this.contents.AutoMasking = adjustHistory.PjMaskStorageType;
                this.contents.MarginSettings.Clear();
                // Each margin point is copied into a new IIAPoint, so later edits to the contents
                // do not change the stored history entry.
                for (int i = 0; i < adjustHistory.MarginSettings.Count; i++)
                {
                    IIAPoint point = new IIAPoint
                    {
                        X = adjustHistory.MarginSettings[i].X,
                        Y = adjustHistory.MarginSettings[i].Y
                    };
                    this.contents.MarginSettings.Add(point);
                }
                this.contents.UnitType = adjustHistory.UnitType;
                this.contents.MarginSettingPixelHeight = adjustHistory.MarginSettingPixelHeight;
                this.contents.MarginSettingPixelWidth = adjustHistory.MarginSettingPixelWidth;
            }

            // The Temp margin values are always refreshed, so the editing UI shows the restored
            // margins even when the committed values are kept.
            this.MarginSetting = adjustHistory.MarginEnbale;
            this.contents.TempAutoMasking = adjustHistory.PjMaskStorageType;
            this.contents.TempMarginSettings.Clear();
            for (int i = 0; i < adjustHistory.MarginSettings.Count; i++)
            {
                IIAPoint point = new IIAPoint
                {
                    X = adjustHistory.MarginSettings[i].X,
                    Y = adjustHistory.MarginSettings[i].Y
                };
                this.contents.TempMarginSettings.Add(point);
            }
            this.contents.TempUnitType = adjustHistory.UnitType;
            this.contents.TempMarginSettingPixelHeight = adjustHistory.MarginSettingPixelHeight;
            this.contents.TempMarginSettingPixelWidth = adjustHistory.MarginSettingPixelWidth;

            // Screen type, grid counts and overlaps go both to the contents model and to the
            // matching view-model properties, so the bound controls match the restored data.
            this.contents.ScreenType = adjustHistory.ScreenType;
            this.ScreenType = adjustHistory.ScreenType;
            this.contents.NumH = adjustHistory.NumH;
            this.HorGridNum = adjustHistory.NumH;
            this.contents.NumV = adjustHistory.NumV;
            this.VerGridNum = adjustHistory.NumV;
            this.contents.PjLayoutInfo.BlendingX_Overlap = adjustHistory.BlendingX_Overlap;
            this.contents.PjLayoutInfo.BlendingY_Overlap = adjustHistory.BlendingY_Overlap;
            this.contents.PjLayoutInfo.BlendingX_Overlap_Pixel = adjustHistory.BlendingX_Overlap_Pixel;
            this.contents.PjLayoutInfo.BlendingY_Overlap_Pixel = adjustHistory.BlendingY_Overlap_Pixel;
            this.contents.PjLayoutInfo.BlendingX_Overlap_Auto = adjustHistory.BlendingX_Overlap_Auto;
            this.contents.PjLayoutInfo.BlendingY_Overlap_Auto = adjustHistory.BlendingY_Overlap_Auto;

            // The overlap properties are read back from PjLayoutInfo after it has just been
            // assigned, so they end up equal to the history entry's overlap values.
            this.OverlapHorNum = this.contents.PjLayoutInfo.BlendingX_Overlap;
            this.OverlapVerNum = this.contents.PjLayoutInfo.BlendingY_Overlap;
            this.OverlapHorNumPixel = this.contents.PjLayoutInfo.BlendingX_Overlap_Pixel;
            this.OverlapVerNumPixel = this.contents.PjLayoutInfo.BlendingY_Overlap_Pixel;
            this.OverlapHorAuto = this.contents.PjLayoutInfo.BlendingX_Overlap_Auto;
            this.OverlapVerAuto = this.contents.PjLayoutInfo.BlendingY_Overlap_Auto;


            // Only this path sends data to the devices; a current-setting or settings-only restore
            // just re-enables cursor editing in the else branch.
            if (!isCurrentSetting && !_onlySettingRestore)
            {
                // The first delegate does the device work and the second reports the outcome,
                // reading the result that the device tasks wrote.
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    // Folder layout is workspace\ObjId\history folder\type\entry name; for example
                    // workspace W, ObjId 5, type geo and entry H1 give
                    // W\5\<AUTO_ADJUST_HISTORY_FOLDER_NAME>\geo\H1.
                    var workFolderPath = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contents.ObjId);
                    var forlderPath = string.Format("{0}\\{1}\\{2}\\{3}", workFolderPath, AUTO_ADJUST_HISTORY_FOLDER_NAME, historyType, adjustHistory.Name);

                    List<Task> taskList = new List<Task>();

                    // One task is started for each device ID of each projector layout, so every
                    // device is restored in parallel from the same folder.
                    foreach (PjLayout pj in contents.PjLayoutInfo.PjLayoutList)
                    {
                        foreach (var deviceID in pj.DevicseID)
                        {
                            taskList.Add(Task.Run(() =>
                            {
                                int deviceResult;
                                if (contents.FreeShapeSaveIn > 0)
                                {
                                    deviceResult = RestoreFreeShapeToPj(forlderPath, workFolderPath, deviceID);
                                }else{
                                    deviceResult = RestoreToPj(forlderPath, workFolderPath, deviceID);
                                }
                                if (deviceResult != 0)
                                {
                                    result = deviceResult;
                                }
                            }));
                        }
                    }
                    // The recent geometry setting is saved while the device tasks may still be
                    // running; WaitAll then blocks until every task has finished before this
                    // delegate returns.
                    _adjustController.SaveRecentlyGeoSetting(this.contents, adjustHistory);

                    Task.WaitAll([.. taskList]);
                },
                () =>
                {
                    // A result of 0 means no device reported an error.
                    if (result == 0)
                    {
                        // EdgeBlending is switched on while IsInit is true, and IsInit is cleared
                        // right after the switch.
                        IsInit = true;
                        EdgeBlending = true;
                        IsInit = false;
                        CursorSetting = false;
                        // The warp-saved flag is cleared only for plain geometry restores;
                        // free-shape restores leave it unchanged.
                        if (contents.FreeShapeSaveIn == 0)
                        {
                            IsWarpDataSaved = false;
                        }                   
                        IsAutoAdjExecute = true;

                        // When a current-setting row exists, selections above 1 are shifted down
                        // by one to get the history-list position, so a selection of 3 becomes
                        // CurrentHistoryIndex 2.
                        if (cameraLayout.GeoSetting.CursorInfoList.Count != 0)
                        {
                            if (SelectedHistoryIndex > 1)
                            {
                                CurrentHistoryIndex = SelectedHistoryIndex - 1;
                            }
                            else
                            {
                                CurrentHistoryIndex = SelectedHistoryIndex;
                            }
                        }
                        else
                        {
                            CurrentHistoryIndex = SelectedHistoryIndex;
                        }
                        
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, string.Empty, LanguageUtils.GetLanguageText("O_CA_GB_Msg_Completed"));
                    }
                    else
                    {
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                    }
                },
                LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait")
                );
            }
            else
            {
                // Clearing _onlySettingRestore here makes a settings-only request apply to a
                // single Restore call.
                this.CursorSetting = true;
                _onlySettingRestore = false;
            }
            this.Coordinate = adjustHistory.CoordinateIdx;

            if (cursorPanelVM != null)
            {
                // The entry's cursors are copied field by field, including new point objects, into
                // contents.CursorInfoList, so moving cursors on the panel does not change the
                // history entry.
                List<CursorInfo> cursorInfoList = new List<CursorInfo>();

                foreach (var cursorInfo in adjustHistory.CursorInfoList)
                {
                    CursorInfo copiedCursorInfo = new CursorInfo();

                    copiedCursorInfo.CameraId = cursorInfo.CameraId;
                    copiedCursorInfo.CursorID = cursorInfo.CursorID;

                    if (cursorInfo.CursorPos != null)
                    {
                        copiedCursorInfo.CursorPos = new IIAPoint
                        {
                            X = cursorInfo.CursorPos.X,
                            Y = cursorInfo.CursorPos.Y
                        };
                    }

                    if (cursorInfo.ScreenCursorPos != null)
                    {
                        copiedCursorInfo.ScreenCursorPos = new IIAPoint
                        {
                            X = cursorInfo.ScreenCursorPos.X,
                            Y = cursorInfo.ScreenCursorPos.Y
                        };
                    }

                    copiedCursorInfo.PosX = cursorInfo.PosX;
                    copiedCursorInfo.PosY = cursorInfo.PosY;

                    cursorInfoList.Add(copiedCursorInfo);
                }
                this.contents.CursorInfoList = cursorInfoList;
                cursorPanelVM.CursorCollenction.Clear();

                // The panel collection is rebuilt from those copies, and each CrossCursorInfo
                // takes the same point objects that contents.CursorInfoList holds.
                foreach (var cursorInfo in this.contents.CursorInfoList)
                {
                    CrossCursorInfo crossCursorInfo = new CrossCursorInfo();

                    crossCursorInfo.CameraId = cursorInfo.CameraId;
                    crossCursorInfo.CursorID = cursorInfo.CursorID;
                    crossCursorInfo.CursorPos = cursorInfo.CursorPos;
                    crossCursorInfo.ScreenCursorPos = cursorInfo.ScreenCursorPos;
                    crossCursorInfo.PosX = cursorInfo.PosX;
                    crossCursorInfo.PosY = cursorInfo.PosY;

                    cursorPanelVM.CursorCollenction.Add(crossCursorInfo);
                }
                changeShowCusor(false, true, false);
            }
            else {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cursorPanelVM is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
                       
            // The target index is restored last, and only after this line is _isRestoreRunning
            // cleared.
            this.TargetValueIdx = adjustHistory.TargetValueIdx;
            _isRestoreRunning = false;
        }

        [RelayCommand]
        private void ResetGrid()
        {
            // The third flag passed to changeShowCusor is true only when there is more than one
            // target and the first target is selected.
            if (this.TargetList.Count > 1 && this.TargetValueIdx == 0)
            {
                changeShowCusor(true, false, true);
            }
            else
            {
                changeShowCusor(true, false, false);
            }
        }

        [RelayCommand]
        private void SaveCurrentGeoSetting()
        {
            // The cursor panel is looked up here as the content of the geometry page's main frame,
            // not through the service lookup that Restore uses.
            var cursorPanel = App.GetService<GeomtryPage>()?.mainFrame.Content as ProjectorContentsCursorPanel;

            var cursorPanelVM = cursorPanel?.DataContext as ProjectorContentsCursorPanelViewModel;

            // If either the panel or its view model is missing, the error is logged and nothing is
            // saved, so GeoSetting keeps its earlier values.
            try
            {
                if (cursorPanel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cursorPanel is null"));
                }

                if (cursorPanelVM == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cursorPanelVM is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            var now = DateTime.Now;

            // The timestamp has minute precision, for example "2024-01-31 09:05", so two saves in
            // the same minute show the same time.
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.UpdateTime = now.ToString("yyyy-MM-dd HH:mm");
            // The old cursors are cleared and replaced with field-by-field copies of the panel's
            // cursors, so later cursor moves do not change the saved setting.
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.CursorInfoList.Clear();
            if (cursorPanelVM != null)
            {
                foreach (var cursorInfo in cursorPanelVM.CursorCollenction)
                {
                    CursorInfo copiedCursorInfo = new CursorInfo();

                    copiedCursorInfo.CameraId = cursorInfo.CameraId;
                    copiedCursorInfo.CursorID = cursorInfo.CursorID;

                    if (cursorInfo.CursorPos != null)
                    {
                        copiedCursorInfo.CursorPos = new IIAPoint
                        {
                            X = cursorInfo.CursorPos.X,
                            Y = cursorInfo.CursorPos.Y
                        };
                    }

                    if (cursorInfo.ScreenCursorPos != null)
                    {
                        copiedCursorInfo.ScreenCursorPos = new IIAPoint
                        {
                            X = cursorInfo.ScreenCursorPos.X,
                            Y = cursorInfo.ScreenCursorPos.Y
                        };
                    }

                    copiedCursorInfo.PosX = cursorInfo.PosX;
                    copiedCursorInfo.PosY = cursorInfo.PosY;


                    this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.CursorInfoList.Add(copiedCursorInfo);
                }
            }
            // Grid counts, margin switch and screen type come from the bound properties, which
            // hold what the user is editing rather than the committed contents values.
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.NumH = HorGridNum;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.NumV = VerGridNum;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.MarginEnbale = MarginSetting;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.ScreenType = ScreenType;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.MarginSettings.Clear();
            // Margins, unit type, pixel sizes and masking are taken from the Temp copies, the same
            // values Restore fills whenever it loads an entry.
            for (int i = 0; i < contents.TempMarginSettings.Count; i++)
            {
                IIAPoint point = new IIAPoint
                {
                    X = contents.TempMarginSettings[i].X,
                    Y = contents.TempMarginSettings[i].Y
                };
                this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.MarginSettings.Add(point);
            }
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.UnitType = contents.TempUnitType;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.MarginSettingPixelHeight = contents.TempMarginSettingPixelHeight;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.MarginSettingPixelWidth = contents.TempMarginSettingPixelWidth;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.PjMaskStorageType = contents.TempAutoMasking;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.CoordinateIdx = this.Coordinate;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.TargetValueIdx = this.TargetValueIdx;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.BlendingX_Overlap = this.OverlapHorNum;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.BlendingY_Overlap = this.OverlapVerNum;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.BlendingX_Overlap_Pixel = this.OverlapHorNumPixel;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.BlendingY_Overlap_Pixel = this.OverlapVerNumPixel;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.BlendingX_Overlap_Auto = this.OverlapHorAuto;
            this.contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.BlendingY_Overlap_Auto = this.OverlapVerAuto;
            
            // The history view is refreshed so the list shows the updated current setting and its
            // new time.
            RefreshHistoryView();
        }		
        #endregion
    }
}
