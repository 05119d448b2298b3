/*
 * Backs the geometry and edge-blending auto-adjust page for a single content outline object. The
 * device id shown in the right floating window selects that object. On construction the page
 * copies its detected grid points into a temporary working folder and snapshots its masking,
 * margin and unit values into the object's Temp fields. On load it shows either a free-shape panel
 * or the shared cursor panel and turns all output settings off. On unload it restores them from
 * the project manager's saved pre-adjust settings. The remaining handlers edit the first camera
 * layout's geometry history (lock, delete, restore) and forward gamma, camera and cursor actions
 * to the view model.
 */
using log4net;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ComboBox = System.Windows.Controls.ComboBox;
using CheckBox = System.Windows.Controls.CheckBox;
using LorviZa.Service;
using LorviZa.Controller;
using LorviZa.ViewModels;
using IIAController.Controller;
using UserControl = System.Windows.Controls.UserControl;
using MessageBox = LorviZa.Views.Windows.MessageBoxWindow;

namespace LorviZa.Views.Pages.AutoAdjust
{
    /// <summary>
    /// ProjectorAutoAdjustGeoBlendingSection.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorAutoAdjustGeoBlendingSection : Wpf.Ui.Controls.UiPage
    {
        /// <summary>
        /// Folder segment under the workspace's per-object directory. Deleted history entries are
        /// removed from it under a "geo" subfolder named after the entry.
        /// </summary>
        private static string AUTO_ADJUST_HISTORY_FOLDER_NAME = "AutoAdustHistory";

        private ProjectorAutoAdjustGeoBlendingSectionViewModel _viewModel;
        ContentsOutlineObject? _contentOulineObj;
        ProjectorContentsCursorPanel? _contentsCursorPanel;
        /// <summary>
        /// Starts true for every new page, so the cursor panel receives the object id the first
        /// time the constructor finds one.
        /// </summary>
        bool cursorPanelFirstEnter = true;
        /// <summary>
        /// Cap on how many geometry history entries may be locked at once. AdjResultLock_MouseDown
        /// refuses a sixth lock.
        /// </summary>
        private int ADJ_RESULT_MAX_LOCKED_NUM = 5;

        public ProjectorAutoAdjustGeoBlendingSection()
        {
            // The cursor panel comes from the service container, so this instance is the one
            // UserControl_Loaded shows later.
            _contentsCursorPanel = App.GetService<ProjectorContentsCursorPanel>();
            RightFloatingWindowViewModel? vm = App.GetService<RightFloatingWindowViewModel>();
            string id = string.Empty;
            if (vm is not null)
            {
                id = vm.ShowDeviceId;

                if (!string.IsNullOrEmpty(id))
                {
                    _contentOulineObj = MasterDataManager.Default.GetObject(id) as ContentsOutlineObject;

                    if (_contentsCursorPanel is not null && cursorPanelFirstEnter)
                    {
                        _contentsCursorPanel.SetObjectId(id);
                        cursorPanelFirstEnter = false;
                    }
                }
            }
            // With an object present, the temporary folder is created before the point CSV is
            // translated and copied into it. This means the copy never targets a missing
            // directory.
            if (_contentOulineObj is not null)
            {
                string detectGridDir = ProjectFileUtils.GetDetectGridDir(_contentOulineObj.ObjId);
                string tempAutogeoDir = ProjectFileUtils.GetAutoAjustGeoTempDir(_contentOulineObj.ObjId);
                
                Directory.CreateDirectory(tempAutogeoDir);

                AutoGeoEdgeblendingController autoGeoEdgeblendingController = new AutoGeoEdgeblendingController();
                autoGeoEdgeblendingController.TranslateAndCopyPointCsv(_contentOulineObj, detectGridDir, tempAutogeoDir);
            } else
            {
                // The exception is thrown only to be caught here, so a missing object surfaces
                // through the unexpected-error dialog and the log rather than ending construction.
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_contentOulineObj is null"));
                }
                catch (InvalidOperationException ex)
                {
                    var result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode,
                           LanguageUtils.GetLanguageText("GL_Continue"),
                           LanguageUtils.GetLanguageText("GL_End")
                           );
                    if (result != null)
                    {
                        // Only an explicit false (the "End" button) shuts the application down.
                        // Continue or a null result falls through to logging, and the page is
                        // still built with no object.
                        if (result.HasValue && false == result)
                        {
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                    LogUtils.Error(ex);
                }
            }

            _viewModel = new();
            DataContext = _viewModel;
            InitializeComponent();

            // Store the original outline object's values before it's changed
            if (_contentOulineObj is not null)
            {
                _contentOulineObj.TempAutoMasking = _contentOulineObj.AutoMasking;
                _contentOulineObj.TempMarginSettingPixelHeight = _contentOulineObj.MarginSettingPixelHeight;
                _contentOulineObj.TempMarginSettingPixelWidth = _contentOulineObj.MarginSettingPixelWidth;

                // Each margin point is copied into a new IIAPoint, so the Temp list does not share
                // point objects with MarginSettings.
                _contentOulineObj.TempMarginSettings.Clear();
                foreach (var marginObject in _contentOulineObj.MarginSettings)
                {
                    IIAPoint newObj = new();
                    newObj.X = marginObject.X;
                    newObj.Y = marginObject.Y;

                    _contentOulineObj.TempMarginSettings.Add(newObj);
                }

                _contentOulineObj.TempUnitType = _contentOulineObj.UnitType;
            }
        }

        /// <summary>
        /// 外周余白画面を開く
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // Opens the outer margin settings as a modal window.
            PopWindowHelper.ShowDialogWindow(new MarginSetting());

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Camera settings are re-read from the previous step on every load.
            _viewModel.CursorSetting = true;
            _viewModel.GetCameraSettingFromPre();

            GeomtryPage? pageGeomtryPage = App.GetService<GeomtryPage>();

            if (_contentOulineObj is not null)
            {
                // A positive FreeShapeSaveIn shows a fresh free-shape panel. Otherwise the shared
                // cursor panel is shown and its view model is handed to RestoreRecentlyCursor.
                if (_contentOulineObj.FreeShapeSaveIn > 0)
                {
                    ProjectorContentsFreeShapeAdjustPanel? geometerPanel = new ProjectorContentsFreeShapeAdjustPanel();

                    if (pageGeomtryPage is not null && geometerPanel is not null)
                    {
                        pageGeomtryPage.ShowPanel(geometerPanel);
                    }
                }
                else
                {
                    ProjectorContentsCursorPanel? contentsCursorPanel = App.GetService<ProjectorContentsCursorPanel>();

                    if (pageGeomtryPage is not null && contentsCursorPanel is not null)
                    {
                        pageGeomtryPage.ShowPanel(contentsCursorPanel);
                        _viewModel.RestoreRecentlyCursor((ProjectorContentsCursorPanelViewModel)contentsCursorPanel.DataContext);
                    }
                }
                // Outputs are switched off after the panel is chosen. Page_Unloaded undoes this
                // with RestoreAllOutputSetting.
                AutoGeoEdgeblendingController autoGeoEdgeblendingController = new AutoGeoEdgeblendingController();
                autoGeoEdgeblendingController.SetAllOutputSettingOff(_contentOulineObj, null);
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_contentOulineObj is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            // Runs whether or not an outline object was found.
            _viewModel.ShowGuideLine();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Restores from the project manager's saved settings, not from values captured by this
            // page.
            AutoGeoEdgeblendingController autoGeoEdgeblendingController = new AutoGeoEdgeblendingController();
            if (_contentOulineObj is not null)
            {
                autoGeoEdgeblendingController.RestoreAllOutputSetting(_contentOulineObj, ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings);
            }
        }

        private void TargetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var box = (sender as ComboBox);
            //comboboxのUnloadは実行されないためIndexを設定
            if (box.SelectedIndex >= 0)
            {
                // A SelectedIndex of -1 (cleared selection) is ignored. Otherwise SelectedValue is
                // taken from TargetList at the same position.
                box.SelectedValue = _viewModel.TargetList[box.SelectedIndex];
            }
        }

        private void ResultTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a result whose text matches the localized "Fair" reliability label shows the
            // out-of-area warning. Other texts do nothing.
            if (sender is TextBlock && (sender as TextBlock).Text.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair")))
            {
                //一部エリア外判定の場合
                MessageBox.ShowWarningDialog(null, "WM_O_GB_OutOfArea_Title", "WM_O_GB_OutOfArea_Content");
            }
        }
        private void CursorSettingClick(object sender, RoutedEventArgs e)
        {
            _viewModel.RestoreCurrentGeoRam();
        }
        private void resetGamma_btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Resets both the slider and the numeric box to a gamma of 1.0.
            this.SliderGamma.Value = 1.0;
            this.NB_gamma.Value = 1.0;
        }

        private void ApplyAllDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel is not null)
            {
                _viewModel.ApplyFreeShapeDataWithGamma();
            }
        }

        /// <summary>
        /// GammaChanging is true only between drag start and drag completion.
        /// </summary>
        private void SliderGamma_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (this._viewModel is not null)
            {
                _viewModel.GammaChanging = true;
            }
        }

        private void SliderGamma_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (this._viewModel is not null)
            {
                _viewModel.GammaChanging = false;
            }
        }

        private void cmbCamera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passes the view model's target area list to the auto-focus panel, if that service
            // resolves.
            var page = App.GetService<ContentareaProjectorAutoFocusPanel>();
            if (page is not null)
            {
                page.RefreshAutoFocusAreaVisibility(_viewModel.TargetAreaList);
            }
        }

        private void TargetAreaModeIcon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.ShowDialog(null, MessageBox.IconType.Info, LanguageUtils.GetLanguageText("O_ALA_InfoTitle_AF"), LanguageUtils.GetLanguageText("O_ALA_InfoText_AF"));
            // Marks the click handled so it does not travel further up the element tree.
            e.Handled = true;
        }

        private void AdjResultLock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Counts locked entries in the first camera layout's geometry history. With no object
            // the count stays 0 and the limit never applies.
            int LockedDataCount = 0;
            if (_contentOulineObj is not null)
            {
                for (int i = 0; i < _contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count; i++)
                {
                    if (_contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[i].IsGeoAdjustDataLocked)
                    {
                        LockedDataCount++;
                    }
                }
            }
            var data = (sender as Image).DataContext as ExecuteResult;
            if (data is not null)
            {
                // Only a lock attempt (row currently unlocked) is checked against the cap. With 5
                // entries already locked, a sixth is refused, while unlocking is always allowed.
                if (data.IsUnLocked && LockedDataCount >= ADJ_RESULT_MAX_LOCKED_NUM)
                {
                    MessageBox.ShowDialog(null, LanguageUtils.GetLanguageText("O_CA_GB_Protected_Results_Limit_Title"), LanguageUtils.GetLanguageText("O_CA_GB_Protected_Results_Limit_Msg"));
                    return;
                }
                // IsLocked and IsUnLocked are flipped together, so they stay opposite.
                data.IsLocked = !data.IsLocked;
                data.IsUnLocked = !data.IsUnLocked;

                int dataIndex = _viewModel.DataGridItemSource.IndexOf(data);

                // When CursorInfoList is not empty, the grid has one extra leading row, so the
                // history index is one less. For example, grid row 3 maps to GeoHistory[2].
                if (_contentOulineObj is not null)
                {
                    if (_contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoSetting.CursorInfoList.Count == 0)
                    {
                        _contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[dataIndex].IsGeoAdjustDataLocked = data.IsLocked;
                    }
                    else
                    {
                        _contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[dataIndex - 1].IsGeoAdjustDataLocked = data.IsLocked;
                    }
                }
            }
        }

        private void AdjResultDelete_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var result = MessageBox.ShowDialog(null, LanguageUtils.GetLanguageText("WM_O_CA_Delete_Result_Title"), LanguageUtils.GetLanguageText("WM_O_CA_Delete_Result_Msg"), LanguageUtils.GetLanguageText("GL_Delete"));
            if (result == false)
            {
                return;
            }

            var data = (sender as Image).DataContext as ExecuteResult;
            if (data is not null)
            {
                int dataIndex = _viewModel.DataGridItemSource.IndexOf(data);

                if (_contentOulineObj is not null)
                {
                    // The same grid-to-history offset as in the lock handler: subtract one when
                    // cursor info exists.
                    if (_contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoSetting.CursorInfoList.Count != 0)
                    {
                        dataIndex--;
                    }

                    //対象のファイルを削除
                    var saveProjectFolder = $@"{ProjectManager.GetInstance().GetWorkspace()}\{_contentOulineObj.ObjId}";
                    // The folder is resolved from the entry's Name before the entry is removed. It
                    // is deleted recursively only if it exists.
                    var saveFolder = $@"{saveProjectFolder}\{AUTO_ADJUST_HISTORY_FOLDER_NAME}\geo\{_contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[dataIndex].Name}";
                    if (Directory.Exists(saveFolder))
                    {
                        Directory.Delete(saveFolder, true);
                    }

                    _contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoHistory.RemoveAt(dataIndex);
                    // Keeps the selected history index pointing at the same entry. With a
                    // selection of 3, deleting index 1 or 3 gives 2, while deleting index 4 leaves
                    // 3.
                    if (dataIndex <= _contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex)
                    {
                        _contentOulineObj.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex--;
                    }
                }
            }
            // The history view is refreshed even when the clicked item had no ExecuteResult.
            _viewModel.RefreshHistoryView();
        }

        private void RestoreCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 0 runs the full restore command, and index 1 restores settings only.
            if (RestoreCmb.SelectedIndex == 0)
            {
                _viewModel.RestoreCommandExecute();
            }
            else if (RestoreCmb.SelectedIndex == 1)
            {
                _viewModel.RestoreSettingOnly();                
            }
            // Clearing the selection lets the same option fire SelectionChanged again next time.
            // The -1 this produces matches neither branch.
            RestoreCmb.SelectedIndex = -1;
            RestoreCmb.Text = string.Empty;
        }
    }

}
