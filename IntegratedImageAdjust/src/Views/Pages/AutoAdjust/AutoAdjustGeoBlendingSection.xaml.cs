/*
 * Drives the geometric blending auto-adjust page for the device shown in the right floating
 * window. The constructor copies that device outline object's auto-masking, margin and unit
 * settings into its Temp fields, and Loaded shows the cursor panel in the geometry page and
 * restores its last cursor mode. The history handlers map a data-grid row to an entry of the first
 * camera layout's GeoHistory, locking, unlocking or deleting it. Gamma and restore actions are
 * passed to a dialog or to the view model.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IIAController.Controller;
using Microsoft.Extensions.DependencyInjection;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using Wpf.Ui.Controls;
using Image = System.Windows.Controls.Image;

namespace LorviZa.Views.Pages.AutoAdjust;

public partial class AutoAdjustGeoBlendingSection : UiPage
{
    private readonly AutoAdjustGeoBlendingSectionViewModel _viewModel;
    private ContentsOutlineObject? _contentOulineObj;

    private ContentsCursorPanel? _contentsCursorPanel;

    /// <summary>
    /// Folder under the object's workspace directory that holds one folder per geo history result,
    /// removed by AdjResultDelete_MouseDown.
    /// </summary>
    private static string AUTO_ADJUST_HISTORY_FOLDER_NAME = "AutoAdustHistory";

    /// <summary>
    /// Cleared after the first Loaded so the cursor panel gets its object id only once per section
    /// instance.
    /// </summary>
    private bool cursorPanelFirstEnter = true;

    /// <summary>
    /// Most history results that may be locked at once; checked in AdjResultLock_MouseDown.
    /// </summary>
    private int ADJ_RESULT_MAX_LOCKED_NUM = 5;

    public AutoAdjustGeoBlendingSection()
    {
        _viewModel = new();
        DataContext = _viewModel;
        InitializeComponent();
        var rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
        var deviceId = string.Empty;
        if (rightFloatingWindowViewModel != null)
        {
            deviceId = rightFloatingWindowViewModel.ShowDeviceId;
            if (!string.IsNullOrEmpty(deviceId))
            {
                // A direct cast, so the object found for the id has to be a ContentsOutlineObject.
                _contentOulineObj = (ContentsOutlineObject)MasterDataManager.Default.GetObject(deviceId);
            }
        }

        //Temporary restore related settings
        if (_contentOulineObj != null)
        {
            _contentOulineObj.TempAutoMasking = _contentOulineObj.AutoMasking;
            _contentOulineObj.TempMarginSettingPixelHeight = _contentOulineObj.MarginSettingPixelHeight;
            _contentOulineObj.TempMarginSettingPixelWidth = _contentOulineObj.MarginSettingPixelWidth;
            // The temporary list is cleared and refilled with new IIAPoint objects carrying X and
            // Y, so edits to these points do not change the MarginSettings entries.
            _contentOulineObj.TempMarginSettings.Clear();

            foreach (var marginSetting in _contentOulineObj.MarginSettings)
            {
                IIAPoint point = new IIAPoint();
                point.X = marginSetting.X;
                point.Y = marginSetting.Y;
                _contentOulineObj.TempMarginSettings.Add(point);
            }

            _contentOulineObj.TempUnitType = _contentOulineObj.UnitType;
        }
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        PopWindowHelper.ShowDialogWindow(new LorviZa.Views.Pages.Contents.MarginSetting());
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        // IsActive is set on Loaded and cleared in Page_Unloaded.
        _viewModel.IsActive = true;
        _viewModel.GetCameraSettingFromPre();
        var rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
        var deviceId = string.Empty;
        if (rightFloatingWindowViewModel != null)
        {
            deviceId = rightFloatingWindowViewModel.ShowDeviceId;
            if (!string.IsNullOrEmpty(deviceId))
            {
                _contentsCursorPanel = App.GetService<ContentsCursorPanel>();
                if (_contentsCursorPanel != null)
                {
                    if (cursorPanelFirstEnter)
                    {
                        _contentsCursorPanel.SetObjectId(deviceId);
                        cursorPanelFirstEnter = false;
                    }
                    var mainWindow = App.GetService<GeomtryPage>();
                    if (mainWindow != null)
                    {
                        mainWindow.ShowPanel(_contentsCursorPanel);
                        _viewModel.Coordinate = 1;
                        _viewModel.changeShowCusor(true, false, false);
                        
                        // Restore last mode
                        if (_contentsCursorPanel.DataContext is ContentsCursorPanelViewModel contentsCursorPanelViewModel)
                        {
                            _viewModel.RestoreRecentlyCursor(contentsCursorPanelViewModel);
                        }

                        _contentsCursorPanel.Focus();
                    }
                }
            }
        }

        if (_contentOulineObj != null)
        {
            // Selecting the stored guide type raises CbxShowGuide_SelectionChanged when the index
            // changes, which draws the guide if enabled.
            cbx_showGuide.SelectedIndex = _contentOulineObj.ShowGuideType;
        }
    }

    private void Page_Unloaded(object sender, RoutedEventArgs e)
    {
        _viewModel.IsActive = false;
    }

    private void CbxShowGuide_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        ShowGuideLine();
    }

    private void ShowGuideLine()
    {
        // Only acts once Loaded has set the cursor panel; cursor processing is stopped and
        // existing cursors cleared before the guide is drawn for the chosen type.
        if (_viewModel.IsShowGuideEnable)
        {
            if (_contentsCursorPanel != null)
            {
                FmpCursorTaskProcessor.StopProcessing();
                FmpCursorTaskProcessor.ClearAllCursor();
                _contentsCursorPanel.ShowGuideLine(_viewModel.ShowGuideType);
                _contentsCursorPanel.ShowGuide(_viewModel.ShowGuideType);
            }
        }
    }

    private void TargetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var comboBox = (ComboBox)sender;
        // SelectedIndex is -1 when nothing is selected, which would be out of range for
        // TargetList.
        if (comboBox.SelectedIndex >= 0)
        {
            comboBox.SelectedValue = _viewModel.TargetList[comboBox.SelectedIndex];
        }
    }

    private void Gamma_Click(object sender, RoutedEventArgs e)
    {
        if (CommonGlobal.gammaObject != null)
        {
            // Subscribing to Closed before the modal ShowDialog lets GammaSetting_Closed store the
            // dialog's result.
            FMPAutoAdjustGammaSetting fMPAutoAdjustGammaSetting =
                new FMPAutoAdjustGammaSetting(CommonGlobal.gammaObject);
            fMPAutoAdjustGammaSetting.Closed += GammaSetting_Closed;
            fMPAutoAdjustGammaSetting.ShowDialog();
        }
    }

    private void AdjResultLock_MouseDown(object sender, MouseButtonEventArgs e)
    {
        // Counts locked entries in the first camera layout's GeoHistory to enforce the limit.
        // Example with the limit of 5: if 5 are locked, clicking an unlocked result shows the
        // limit message and changes nothing, while clicking a locked one still unlocks it.
        int adjCounter = 0;
        if (_contentOulineObj != null)
        {
            foreach (var geoTemporaryHistory in _contentOulineObj.CamLayoutInfo.CamLayoutList[0]
                         .GeoHistory)
            {
                if (geoTemporaryHistory.IsGeoAdjustDataLocked)
                {
                    adjCounter++;
                }
            }
        }

        if (sender is Image image && image.DataContext is ExecuteResult executeResult)
        {
            if (executeResult.IsUnLocked && adjCounter >= ADJ_RESULT_MAX_LOCKED_NUM)
            {
                MessageBoxWindow.ShowDialog(null,
                    LanguageUtils.GetLanguageText("O_CA_GB_Protected_Results_Limit_Title"),
                    LanguageUtils.GetLanguageText("O_CA_GB_Protected_Results_Limit_Msg"));
                return;
            }

            // IsLocked and IsUnLocked are flipped together so they stay opposite.
            executeResult.IsLocked = !executeResult.IsLocked;
            executeResult.IsUnLocked = !executeResult.IsUnLocked;
            int index = _viewModel.DataGridItemSource.IndexOf(executeResult);
            if (_contentOulineObj != null)
            {
                // When CursorInfoList has entries, grid rows are one ahead of GeoHistory, so row 3
                // maps to history entry 2; otherwise the row index is used as is.
                if (_contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoSetting.CursorInfoList.Count == 0)
                {
                    _contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[index].IsGeoAdjustDataLocked =
                        executeResult.IsLocked;
                }
                else
                {
                    _contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[index - 1].IsGeoAdjustDataLocked =
                        executeResult.IsLocked;
                }
            }
        }
    }

    private void AdjResultDelete_MouseDown(object sender, MouseButtonEventArgs e)
    {
        var categoryConfirm = MessageBoxWindow.ShowDialog(null,
            LanguageUtils.GetLanguageText("WM_O_CA_Delete_Result_Title"),
            LanguageUtils.GetLanguageText("WM_O_CA_Delete_Result_Msg"),
            LanguageUtils.GetLanguageText("GL_Delete"));

        if (categoryConfirm == false) return;

        if (sender is Image image && image.DataContext is ExecuteResult executeResult)
        {
            int index = _viewModel.DataGridItemSource.IndexOf(executeResult);
            if (_contentOulineObj != null)
            {
                // Same row-to-history shift as in AdjResultLock_MouseDown.
                if (_contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoSetting.CursorInfoList.Count != 0)
                {
                    index--;
                }

                // The result's files live in the workspace folder for the object id, under
                // AutoAdustHistory\geo and the entry name; that folder is deleted recursively
                // before the entry is removed from GeoHistory.
                var projectPath =
                    $"{ProjectManager.GetInstance().GetWorkspace()}\\{_contentOulineObj.ObjId}";
                var folderPath =
                    $"{projectPath}\\{AUTO_ADJUST_HISTORY_FOLDER_NAME}\\geo" +
                    $"\\{_contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[index].Name}";
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }

                _contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory.RemoveAt(index);
                // Keeps GeoSelectHistoryIndex on the same entry after removal: deleting entry 1
                // with entry 3 selected moves the selection to 2, and deleting the selected entry
                // itself moves it to the previous one.
                if (index <= _contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex)
                {
                    _contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex--;
                }
            }
        }

        // The view is refreshed on every confirmed click, even when the sender is not a result
        // image.
        _viewModel.RefreshHistoryView();
    }

    private void RestoreCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Index 0 runs the full restore command and index 1 restores settings only.
        if (RestoreCmb.SelectedIndex == 0)
        {
            _viewModel.RestoreCommandExecute();
        }
        else if (RestoreCmb.SelectedIndex == 1)
        {
            _viewModel.RestoreSettingOnly();
        }

        // Resetting the selection lets the same choice be picked again; the SelectionChanged this
        // raises has index -1 and matches neither branch.
        RestoreCmb.SelectedIndex = -1;
        RestoreCmb.Text = string.Empty;
    }

    private void GammaSetting_Closed(object? sender, EventArgs e)
    {
        // The closed dialog's gamma object replaces CommonGlobal.gammaObject, which Gamma_Click
        // passes in the next time it opens the dialog.
        if (sender is FMPAutoAdjustGammaSetting setting)
        {
            CommonGlobal.gammaObject = setting.GetGammaObject();
        }
    }
}
