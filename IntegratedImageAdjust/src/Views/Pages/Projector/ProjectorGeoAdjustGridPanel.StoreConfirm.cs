/*
 * Confirms a manual geometry change on a projector. When the controller reports unsaved manual
 * warp edits, a save dialog lets the user choose among the PC1, PC2 and PC3 slots. On confirm, a
 * progress dialog runs the save: each chosen slot whose first warp entry has base grid points is
 * sent with SendGeoWarpData and has its aspect options copied into the restore fields, and each
 * slot that was not chosen has its base grid cleared. On cancel, the current slot gets its aspect
 * options back from those restore fields and its grid is cleared. Both outcomes then empty the
 * undo history and reset the change flag.
 */
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Pages.AutoAdjust;
using LorviZa.Views.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Wpf.Ui.Mvvm.Contracts;
using static LorviZa.Controller.ProjectManager;

namespace LorviZa.Views.Pages.Projector;

public partial class ProjectorGeoAdjustGridPanel : BasePage
{
    static string prefixRectangle = "iia_gride_Rectangle";

    /// <summary>
    /// The value "StandBy" returns at once with nothing saved. The value "SaveIn" changes only the
    /// cancel path, where it skips the mode switch. Only the page whose _projectId is the current
    /// object acts.
    /// </summary>
    private void storeConfirm(string msg)
    {
        if (!LorviZa.Utilities.Utilities.IsCurrentObject(_projectId))
        {
            return;
        }
        if (msg == "StandBy")
        {
            return;
        }
        // The as-cast gives null when the controller is missing or of another type. Nothing
        // happens in that case, and because the undo clearing also sits inside this branch, the
        // undo history is kept too.
        ProjectorController? controller = ProjectManager.GetInstance().GetController(ControllerType.ProjectorController, _projectId) as ProjectorController;
        if (controller != null && controller.IsManualGeoChanged)
        {
            SaveGeometryDataWindow saveData = new();
            // Preselects the slot the view model is currently saving into.
            saveData.SaveInIdx = viewModel.SaveInIndex;
            // A freshly created window has no owner, so the dialog is parented to the app's
            // navigation window.
            if (saveData.Owner == null)
            {
                Window top = (Window)IntegratedImageAdjust.App.GetService<INavigationWindow>()!;
                saveData.Owner = top;
            }
            // ShowDialog returns a nullable bool. Only an explicit true counts as saving; false or
            // null goes to the restore branch.
            var dr = saveData.ShowDialog();
            if (dr.HasValue && dr.Value)
            {
                // The selection is captured here so the progress action reads the choice made in
                // the dialog.
                var targetPcList = saveData.SelectPcList;
                // The save work is the action shown by the progress dialog. The trailing arguments
                // pass empty texts, false and null.
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    ProjectorObject? projectorModel = IIAController.Controller.MasterDataManager.Default.GetObject(_projectId) as ProjectorObject;
                    if (projectorModel != null)
                    {
                        // Sends through the panel instance resolved from the app's service
                        // container, not through this instance.
                        ProjectorGeoAdjustGridPanel? _geoSetting = App.GetService<ProjectorGeoAdjustGridPanel>();
                        if (_geoSetting != null)
                        {
                            // Slot PC1 maps to WarpHistoryList index 0 and to the number 1 passed
                            // to SendGeoWarpData. PC2 uses index 1 and number 2, and PC3 uses
                            // index 2 and number 3.
                            if (targetPcList.Contains("PC1"))
                            {
                                if (projectorModel.AdjustInfo.WarpHistoryList[0] != null)
                                {
                                    if (projectorModel.AdjustInfo.WarpHistoryList[0].AdjustDataList.Count > 0)
                                    {
                                        // A chosen slot with an empty base grid has nothing to
                                        // send, so it is left untouched, neither sent nor cleared.
                                        if ((projectorModel.AdjustInfo.WarpHistoryList[0].AdjustDataList[0] as WarpAdjustData).BaseGridData.Count > 0)
                                        {
                                            // After sending, the current aspect index and ratio
                                            // check become the values that a later cancel
                                            // restores.
                                            _geoSetting.SendGeoWarpData(1, false);
                                            (projectorModel.AdjustInfo.WarpHistoryList[0].AdjustDataList[0] as WarpAdjustData).OptionAspectIndexForRestore = (projectorModel.AdjustInfo.WarpHistoryList[0].AdjustDataList[0] as WarpAdjustData).OptionAspectIndex;
                                            (projectorModel.AdjustInfo.WarpHistoryList[0].AdjustDataList[0] as WarpAdjustData).OptionAspectRatioCheckForRestore = (projectorModel.AdjustInfo.WarpHistoryList[0].AdjustDataList[0] as WarpAdjustData).OptionAspectRatioCheck;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A slot that was not chosen has its base grid emptied, so a later
                                // confirm finds nothing to send for it.
                                if (projectorModel.AdjustInfo.WarpHistoryList[0] != null && projectorModel.AdjustInfo.WarpHistoryList[0].AdjustDataList.Count > 0)
                                {
                                    (projectorModel.AdjustInfo.WarpHistoryList[0].AdjustDataList[0] as WarpAdjustData).BaseGridData.Clear();
                                }
                            }
                            if (targetPcList.Contains("PC2"))
                            {
                                if (projectorModel.AdjustInfo.WarpHistoryList[1] != null)
                                {
                                    if (projectorModel.AdjustInfo.WarpHistoryList[1].AdjustDataList.Count > 0)
                                    {
                                        if ((projectorModel.AdjustInfo.WarpHistoryList[1].AdjustDataList[0] as WarpAdjustData).BaseGridData.Count > 0)
                                        {
                                            _geoSetting.SendGeoWarpData(2, false);
                                            (projectorModel.AdjustInfo.WarpHistoryList[1].AdjustDataList[0] as WarpAdjustData).OptionAspectIndexForRestore = (projectorModel.AdjustInfo.WarpHistoryList[1].AdjustDataList[0] as WarpAdjustData).OptionAspectIndex;
                                            (projectorModel.AdjustInfo.WarpHistoryList[1].AdjustDataList[0] as WarpAdjustData).OptionAspectRatioCheckForRestore = (projectorModel.AdjustInfo.WarpHistoryList[1].AdjustDataList[0] as WarpAdjustData).OptionAspectRatioCheck;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (projectorModel.AdjustInfo.WarpHistoryList[1] != null && projectorModel.AdjustInfo.WarpHistoryList[1].AdjustDataList.Count > 0)
                                {
                                    (projectorModel.AdjustInfo.WarpHistoryList[1].AdjustDataList[0] as WarpAdjustData).BaseGridData.Clear();
                                }
                            }
                            if (targetPcList.Contains("PC3"))
                            {
                                if (projectorModel.AdjustInfo.WarpHistoryList[2] != null)
                                {
                                    if (projectorModel.AdjustInfo.WarpHistoryList[2].AdjustDataList.Count > 0)
                                    {
                                        if ((projectorModel.AdjustInfo.WarpHistoryList[2].AdjustDataList[0] as WarpAdjustData).BaseGridData.Count > 0)
                                        {
                                            _geoSetting.SendGeoWarpData(3, false);
                                            (projectorModel.AdjustInfo.WarpHistoryList[2].AdjustDataList[0] as WarpAdjustData).OptionAspectIndexForRestore = (projectorModel.AdjustInfo.WarpHistoryList[2].AdjustDataList[0] as WarpAdjustData).OptionAspectIndex;
                                            (projectorModel.AdjustInfo.WarpHistoryList[2].AdjustDataList[0] as WarpAdjustData).OptionAspectRatioCheckForRestore = (projectorModel.AdjustInfo.WarpHistoryList[2].AdjustDataList[0] as WarpAdjustData).OptionAspectRatioCheck;
                                        }
                                    }
                                }
                                return;
                            }
                            else
                            {
                                if (projectorModel.AdjustInfo.WarpHistoryList[2] != null && projectorModel.AdjustInfo.WarpHistoryList[2].AdjustDataList.Count > 0)
                                {
                                    (projectorModel.AdjustInfo.WarpHistoryList[2].AdjustDataList[0] as WarpAdjustData).BaseGridData.Clear();
                                }
                            }
                        }
                    }
                }
                , String.Empty, String.Empty, false, String.Empty, null);
            }
            else
            {
                // Cancel path. The slot at SaveInIndex gets back the aspect settings stored at the
                // last confirm, and its base grid is cleared.
                ProjectorObject? projectorModel = IIAController.Controller.MasterDataManager.Default.GetObject(_projectId) as ProjectorObject;
                if (projectorModel != null)
                {
                    if (projectorModel.AdjustInfo.WarpHistoryList[viewModel.SaveInIndex] != null && projectorModel.AdjustInfo.WarpHistoryList[viewModel.SaveInIndex].AdjustDataList.Count > 0)
                    {
                        (projectorModel.AdjustInfo.WarpHistoryList[viewModel.SaveInIndex].AdjustDataList[0] as WarpAdjustData).OptionAspectIndex = (projectorModel.AdjustInfo.WarpHistoryList[viewModel.SaveInIndex].AdjustDataList[0] as WarpAdjustData).OptionAspectIndexForRestore;
                        (projectorModel.AdjustInfo.WarpHistoryList[viewModel.SaveInIndex].AdjustDataList[0] as WarpAdjustData).OptionAspectRatioCheck = (projectorModel.AdjustInfo.WarpHistoryList[viewModel.SaveInIndex].AdjustDataList[0] as WarpAdjustData).OptionAspectRatioCheckForRestore;
                        (projectorModel.AdjustInfo.WarpHistoryList[viewModel.SaveInIndex].AdjustDataList[0] as WarpAdjustData).BaseGridData.Clear();
                    }
                }
                // Unless the call came from the save-in action, a geometry-enabled projector is
                // set to DISABLE and then to the value SaveInIndex + 3. For example, index 1 gives
                // 4. One command object is reused, with valueIdx changed between the two calls.
                if (!msg.Equals("SaveIn") && viewModel.GeoEnable)
                { 
                    IIAPjCmdValueSet cmd = new IIAPjCmdValueSet();
                    cmd.valueIdx = (int)GEOMETORY_MODE.DISABLE;
                    controller.SetGeometoryMode(cmd);
                    cmd.valueIdx = viewModel.SaveInIndex + 3;
                    controller.SetGeometoryMode(cmd);
                }
            }
            // Runs after both outcomes. The undo and redo history is cleared and the buttons are
            // refreshed from it. IsManualGeoChanged is then reset, so the next call does nothing
            // until the flag is set again.
            UndoUtils.Clear();
            refreshRedoUndoBtn();
            controller.IsManualGeoChanged = false;
        }
    }

    /// <summary>
    /// Each button is enabled exactly when its stack holds at least one entry.
    /// </summary>
    private void refreshRedoUndoBtn()
    {
        viewModel.UndoEnable = Utilities.UndoUtils.UndoCount() > 0;
        viewModel.RedoEnable = Utilities.UndoUtils.RedoCount() > 0;
    }

}
