/*
 * A WPF page for projector auto adjustment that shares one view model with its auto focus and
 * zoom/shift subpages and mirrors view-model state into radio buttons, a text field and a camera
 * grid through callbacks the view model invokes. Loaded enables the right floating panel and loads
 * camera settings unless IsFromImagesPage is set. Unloaded tears the auto focus subpage down
 * again. Exposure in manual mode captures and adjusts, then navigates to a cached ImagesPage whose
 * BackToPage points back here. Selecting a camera in a grid-cell combo box and selecting a grid
 * row share the isComboxSelectionChange flag, so one selection is handled once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Camera;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using Wpf.Ui.Controls;
using ContentAreaProjectorAutoAdjustViewModel = LorviZa.ViewModels.Contents.ContentAreaProjectorAutoAdjustViewModel;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// Interaction logic for ContentAreaProjectorAutoAdjustPage.xaml
    /// </summary>
    public partial class ContentAreaProjectorAutoAdjustPage : UiPage, IDisposable
    {
        /// <summary>
        /// Created in the constructor, set as DataContext and passed to both subpages, so all three
        /// act on the same instance.
        /// </summary>
        ContentAreaProjectorAutoAdjustViewModel _viewModel;
        /// <summary>
        /// isExposure is set after a manual exposure and cleared on Loaded; isDropDownOpen tracks
        /// the camera combo popup, so wheel and key input are swallowed only while it is closed.
        /// </summary>
        bool isExposure, isDropDownOpen;
        /// <summary>
        /// Read and cleared in UiPage_Loaded, so when it is set, only the next load skips
        /// GetCameraSettingFromPre.
        /// </summary>
        private bool _isFromImagesPage = false;
        public bool IsFromImagesPage { get { return _isFromImagesPage; } set { _isFromImagesPage = value; } }
        /// <summary>
        /// Created on the first manual exposure and reused after that; its view model fields are
        /// refreshed before each navigation.
        /// </summary>
        private LorviZa.Views.Pages.Camera.ImagesPage _manualCamSetupPage;
        /// <summary>
        /// One-shot flag set by cmbCamera_SelectionChanged before it changes CameraList's
        /// selection, so the SelectionChanged that follows returns early once and clears the flag
        /// instead of running camera selection again.
        /// </summary>
        bool isComboxSelectionChange = false;
        public ContentAreaProjectorAutoAdjustPage()
        {
            _viewModel = new ContentAreaProjectorAutoAdjustViewModel();
            // The view model calls these delegates to push state into controls that it reaches
            // only through this page.
            _viewModel.UpdateLayoutType = UpdateLayoutType;
            _viewModel.UpdateUnits = UpdateUnits;
            _viewModel.UpdateHorVerMode = UpdateHorVerMode;
            _viewModel.DataGridSelectIndex = DataGridSelectIndex;
            _viewModel.RefreshDataGrid = RefreshDetectionGrid;
            _viewModel.UpdateColorModel = UpdateColorModel;

            this.DataContext = _viewModel;
            // blnInit stays true while the XAML and both subpages are built and is cleared right
            // after.
            _viewModel.blnInit = true;
            InitializeComponent();
            InitPanel();
            _viewModel.blnInit = false;
            // Any message sent under the AutoAdjustDispose token disposes the page; the string
            // content is ignored.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoAdjustDispose, (o, m) =>
            {
                 Dispose();

            });

        }


        /// <summary>
        /// Deactivates the view model and detaches DataContext, so the page's bindings no longer
        /// reach it.
        /// </summary>
        public void Dispose()
        {
            _viewModel.IsActive = false;
            _viewModel.IsLoad = false;
            this.DataContext = null;
        }

        private void InitPanel()
        {
            auto_focus.Content = new ContentareaProjectorAutoFocusPage(_viewModel);
            auto_zoomshift.Content = new ContentAreaProjectorAutoZoomShiftPage(_viewModel);
        }

        /// <summary>
        /// Values other than the three listed layouts leave every radio button as it was.
        /// </summary>
        private void UpdateLayoutType(int layoutType)
        {

            switch (layoutType)
            {
                case (int)LayoutType.LayoutTypeNormal:
                    rBtnNormal.IsChecked = true;
                    break;
                case (int)LayoutType.LayoutType360:
                    rBtn360.IsChecked = true;
                    break;
                case (int)LayoutType.LayoutType1:
                    rBtn1by1.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Shows the given integer as plain text.
        /// </summary>
        private void UpdateUnits(int layoutType)
        {
            CameraUnits.Text = layoutType.ToString();
        }

        /// <summary>
        /// Hides the camera layout floating window by sending "false" and drops only the auto focus
        /// subpage; UiPage_Loaded rebuilds it when it finds the content null.
        /// </summary>
        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            _viewModel.ShutdownDigitalProjectionUnconventionally();
            WeakReferenceMessenger.Default.Send("false", MessageToken.CameraLayoutFloatingWinShow);
            _viewModel.IsActive = false;
            _viewModel.IsLoad = false;
            auto_focus.Content = null;
            WeakReferenceMessenger.Default.Unregister<object, string>(true, MessageToken.NotifyLicenseColorAdjustPlugin);
        }

        private void CameraList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isComboxSelectionChange)
            {
                isComboxSelectionChange = false;
                return;
            }
            // A nested control's SelectionChanged bubbles here with a non-DataGrid OriginalSource.
            // originalSourceGrid is then null, null compares unequal to the source grid's count,
            // and nothing runs. Selection runs only when both resolve to grids with equal counts,
            // or when neither casts.
            var originalSourceGrid = e.OriginalSource as Wpf.Ui.Controls.DataGrid;
            var sourceGrid = e.Source as Wpf.Ui.Controls.DataGrid;
            if (CameraList.SelectedIndex >= 0)
            {
                if (originalSourceGrid?.Items.Count == sourceGrid?.Items.Count)
                {
                    // The center page is emptied, the camera at the index is selected, and then
                    // the index is broadcast as a string on PJRefershOnFocusCamLayout.
                    _viewModel.EmptyCenterPage();
                    _viewModel.CameraSelection(CameraList.SelectedIndex);
                    WeakReferenceMessenger.Default.Send(CameraList.SelectedIndex.ToString(), MessageToken.PJRefershOnFocusCamLayout);
                }
            }
        }
        private void UpdateHorVerMode(bool blnIsHorMode)
        {
            if (blnIsHorMode)
            {
                rBtnHorMode.IsChecked = true;
            }
            else
            {
                rBtnVerMode.IsChecked = true;
            }
        }
        /// <summary>
        /// The argument is not used. Setting the index to 0 raises SelectionChanged and runs camera
        /// selection only if the index was not already 0.
        /// </summary>
        private void DataGridSelectIndex(bool blnIsHorMode)
        {
            CameraList.SelectedIndex = 0;

        }
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            isDropDownOpen = true;
        }
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            isDropDownOpen = false;
        }
        private void cmbCamera_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // With the popup closed, the wheel event is marked handled, so scrolling over the box
            // does not change its selection.
            if (!isDropDownOpen)
            {
                e.Handled = true;
            }
        }
        private void cmbCamera_PreviewKeyBoard(object sender, KeyboardEventArgs e)
        {
            if (!isDropDownOpen)
            {
                e.Handled = true;
            }
        }

        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            isExposure = false;

            // If the right floating window is missing or holds a different content type, the
            // throw-and-catch logs the error with its location, and loading continues.
            var rightPanel = App.GetService<Views.Windows.RightFloatingWindow>()?.WorkAreaRight.Content as ContentsDeviceProjectorRightPanel;
            if (rightPanel != null)
            {
                rightPanel.ViewModel.AutoLayoutEnable = true;
                rightPanel.ViewModel.AutoAdjustEnable = true; 
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("panel is null"));

                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }


            }
            // Rebuilds the subpage that UiPage_Loaded's counterpart, UiPage_Unloaded, set to null.
            if(auto_focus.Content == null)
            {
                auto_focus.Content = new ContentareaProjectorAutoFocusPage(_viewModel);
            }
            if (!_isFromImagesPage)
            {
                _viewModel.GetCameraSettingFromPre();
            }
            // The flag is cleared whether or not it was set, so it affects only one load.
            _isFromImagesPage = false;


        }

        /// <summary>
        /// In automatic mode the exposure runs in place. In manual mode a frame is captured: live
        /// mode starts for a GigE camera, and one frame is taken for a Nikon one. The exposure
        /// then runs under a progress dialog, and the page navigates to ImagesPage with the
        /// settings from before the adjustment, so they can be restored there.
        /// </summary>
        private void Exposure_Click(object sender, RoutedEventArgs e)
        {
            // Exposure status is set before either branch runs.
            _viewModel.SetExposureSettingStatus(true);//set
            if (_viewModel.IsAutomaticChecked)
            {
                _viewModel.AutoSetUpToCamera();

            }
            else
            {
                // Stays null when no camera ID is selected, and ImagesPage then receives null as
                // the old settings.
                Dictionary<string, Dictionary<string, IIAPjCmdValueSet>>? ManualAdjustmentOldSettings = null;

                // An empty CameraID skips the capture and the exposure, but the page still
                // navigates to ImagesPage.
                if (!string.IsNullOrEmpty(_viewModel.ComDeviceSelectItem.CameraID))
                {
                    // The direct cast throws InvalidCastException if the returned controller is
                    // not a CameraController.
                    CameraController cc = (CameraController)(ProjectManager.GetInstance().GetController(global::LorviZa.Controller.ProjectManager.ControllerType.CameraController, _viewModel.ComDeviceSelectItem.CameraID));

                    // GigE cameras start live mode; every other device type takes one frame
                    // through NikonCaptureOneFrame. If the master data object is not a
                    // CameraObject, no capture starts, the error is logged and the exposure below
                    // still runs.
                    if (IIAController.Controller.MasterDataManager.Default.GetObject(_viewModel.ComDeviceSelectItem.CameraID) is CameraObject cameraSetting)
                    {
                        if (cameraSetting.CameraInfo.DeviceType == CameraTypes.GiGE)
                        {
                            cc.StartCameraLive();
                        }
                        else
                        {
                            cc.NikonCaptureOneFrame();
                        }
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("cameraInfo is null"));

                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }

                    // The lambda writes ManualAdjustmentOldSettings, and the lines below read it,
                    // so they depend on the action having finished when ShowDialog returns.
                    ProgressBarWindow.ShowDialog(() =>
                    {
                        //Start Exp
                        cc.Stacks = Convert.ToInt32(_viewModel.SelectStacks);
                        ManualAdjustmentOldSettings = cc.ManualAdustmentoExposureColorOnsite(_viewModel.ObjectId);
                    });
                    
                }
                // isExposure is set whether or not a camera was selected.
                isExposure = true;
                
                // BackToPage and Type are set only when the page is created; the fields below are
                // refreshed on every exposure.
                if (_manualCamSetupPage == null)
                {
                    _manualCamSetupPage = new LorviZa.Views.Pages.Camera.ImagesPage();
                    _manualCamSetupPage.Type = 0;
                    _manualCamSetupPage.BackToPage = this;
                }
                _manualCamSetupPage._vm.CameraID = _viewModel.ComDeviceSelectItem.CameraID;
                _manualCamSetupPage._vm.IsLiveMode = false;
                _manualCamSetupPage._vm.ObjectId = _viewModel.ObjectId;
                // ContentAreaID is given the same ObjectId as ObjectId.
                _manualCamSetupPage._vm.ContentAreaID = _viewModel.ObjectId;
                _manualCamSetupPage._vm.ManualAdjustmentOldSettings = ManualAdjustmentOldSettings;
                _manualCamSetupPage._vm.UpdateShowData();
                // The right panel's auto layout and auto adjust are disabled while ImagesPage is
                // shown; UiPage_Loaded enables them again on return.
                var rightFloadWin = App.GetService<Views.Windows.RightFloatingWindow>();
                if (rightFloadWin != null)
                {
                    var panel = rightFloadWin.WorkAreaRight.Content as ContentsDeviceProjectorRightPanel;
                    if (panel != null)
                    {
                        panel.ViewModel.AutoLayoutEnable = false;
                        panel.ViewModel.AutoAdjustEnable = false;
                    }
                }
                // Copies the current ComDevice and ComStacks selections into the view model before
                // leaving the page.
                _viewModel.SelectIndex = ComDevice.SelectedIndex;
                _viewModel.SelectedStacksIndex = ComStacks.SelectedIndex;
                this.NavigationService.Navigate(_manualCamSetupPage);
            }
            // IsLastEnabled is cleared in both the automatic and the manual branch.
            _viewModel.IsLastEnabled = false;
        }

        /// <summary>
        /// Runs only while tab 0 is selected. Setting the index to 0 again would raise no
        /// SelectionChanged, so when it is already 0, selection is called directly; otherwise
        /// assigning 0 lets CameraList_SelectionChanged do it.
        /// </summary>
        private void CameraList_Loaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel.TabSelectIndex == 0)
            {
                if (_viewModel.VisCameraLayoutWinShow())
                {
                    WeakReferenceMessenger.Default.Send("true", MessageToken.CameraLayoutFloatingWinShow);
                }
                else
                {
                    WeakReferenceMessenger.Default.Send("false", MessageToken.CameraLayoutFloatingWinShow);
                }
                if (CameraList.SelectedIndex == 0)
                {
                    _viewModel.EmptyCenterPage();
                    _viewModel.CameraSelection(CameraList.SelectedIndex);
                }
                else
                {
                    CameraList.SelectedIndex = 0;
                }
            }
        }

        private void Detection_Click(object sender, RoutedEventArgs e)
        {
            // Nothing runs when CheckedMonochrome returns true. Otherwise all NX settings are
            // switched off before detection and restored after it, whichever detection path ran.
            if (!_viewModel.CheckedMonochrome())
            {
                _viewModel.SetAllNXSettingOff();

                // Camera ID "1" goes through StartDetection; any other ID goes through
                // AutoAdjustToCamera with that ID.
                if (_viewModel.ComDeviceSelectItem.CameraID.Equals("1"))
                {

                    _viewModel.StartDetection();

                }
                else
                {
                    _viewModel.AutoAdjustToCamera(_viewModel.ComDeviceSelectItem.CameraID);
                }

                _viewModel.RestoreAllNXSetting();
            }
        }

        /// <summary>
        /// Hit-tests the press to find the cell and its row item. An exposure failure in the LC
        /// column or a reliability error in the Detection column shows an error dialog. The event
        /// is never marked handled, so the grid still processes the press.
        /// </summary>
        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var pos = e.GetPosition(AutoAdjustDetectionGrid);
            HitTestResult result = VisualTreeHelper.HitTest(AutoAdjustDetectionGrid, pos);
            if (result != null)
            {
                // Walks up the visual tree from the element that was hit to the cell that contains
                // it.
                DataGridCell cell = result.VisualHit.GetParent<DataGridCell>();
                if (cell != null)
                {
                    var item = cell.DataContext;

                    _ = AutoAdjustDetectionGrid.Columns[cell.Column.DisplayIndex];
                    if (item is AutoAdjustDetectionItem it)
                    {

                        var selectItem = it;
                        if (selectItem != null)
                        {
                            if (cell.Column.DisplayIndex == (int)DataGird_Index.Index_LC)
                            {
                                if (selectItem.ExposureStatus.Equals("O_CA_CLIST_ExposureAdjust_Failure"))
                                {
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode, string.Empty, "");
                                    return;
                                }
                            }
                            else if (cell.Column.DisplayIndex == (int)DataGird_Index.Index_Detection)
                            {
                                if (selectItem.Detection.Equals("O_CA_CL_Reliability_Error"))
                                {
                                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error,
                                        LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Title"),
                                        LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Happen") + "\r\n" +
                                        LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Approach"),
                                        string.Empty, "");
                                    return;
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("item is null"));

                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }

                    }

                }
            }

        }

        /// <summary>
        /// Finds the row that holds the combo box and selects that row's item in CameraList. The
        /// flag makes the SelectionChanged that follows skip camera selection, so the focus-layout
        /// message is sent here instead.
        /// </summary>
        private void cmbCamera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                DataGridCell cell = GetParent<DataGridCell>(comboBox);
                if (cell != null)
                {
                    DataGridRow row = GetParent<DataGridRow>(cell);
                    if (row != null)
                    {
                        var rowItem = row.Item;
                        isComboxSelectionChange = true;
                        CameraList.SelectedItem = rowItem;
                        WeakReferenceMessenger.Default.Send(CameraList.SelectedIndex.ToString(), MessageToken.PJRefershOnFocusCamLayout);
                    }
                }
            }
        }

        /// <summary>
        /// Recursive lookup that starts at the parent, so the child itself never matches; it
        /// returns null when the root is reached without a match.
        /// </summary>
        private T? GetParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            if (parent == null)
            {
                return null;
            }

            if (parent is T)
            {
                return (T)parent;
            }

            return GetParent<T>(parent);
        }
        /// <summary>
        /// Every press opens the drop-down and is marked handled, so the ComboBox's default press
        /// handling does not run.
        /// </summary>
        private void cmbCamera_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            ComboBox comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                comboBox.IsDropDownOpen = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Refresh rebuilds the grid's view of its items, so changes to the items show up without
        /// new bindings.
        /// </summary>
        private void RefreshDetectionGrid()
        {
            AutoAdjustDetectionGrid.Items.Refresh();
        }

        /// <summary>
        /// Type 0 checks the color button, and any other value checks monochrome.
        /// </summary>
        private void UpdateColorModel(int type)
        {
            if (type == 0)
            {
                redColor.IsChecked = true;
            }
            else
            {
                redMonochrome.IsChecked = true;
            }
        }

        /// <summary>
        /// Forwards only while IsLoad is true, so checks made while the view model is not loaded do
        /// not reach SetColorMode.
        /// </summary>
        private void ColorMode_Checked(object sender, RoutedEventArgs e)
        {
            if (_viewModel.IsLoad)
            {
                _viewModel.SetColorMode(0);
            }
        }

        private void Monochrome_Checked(object sender, RoutedEventArgs e)
        {
            _viewModel.SetColorMode(1);
        }
        /// <summary>
        /// Hands the wheel to the nearest ancestor ScrollViewer when the inner one is already at
        /// the edge it is scrolling toward. For example, at VerticalOffset 0 a Delta of +120 is an
        /// upward scroll at the top, so the event is handled here and raised again on the parent.
        /// </summary>
        private void DetectResultScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer innerScrollViewer = (ScrollViewer)sender;

            bool isMouseScrollingUp = e.Delta > 0;
            bool isInnerViewerAtTop = innerScrollViewer.VerticalOffset == 0;
            // Using >= includes an offset equal to ScrollableHeight. When the content fits,
            // ScrollableHeight is 0, so the viewer counts as both at the top and at the end, and
            // every wheel turn goes to the parent.
            bool isInnerViewerAtEnd = innerScrollViewer.VerticalOffset >= innerScrollViewer.ScrollableHeight;

            // When the inner viewer can still scroll, the event is left alone and the inner viewer
            // scrolls normally.
            if ((isMouseScrollingUp && isInnerViewerAtTop) || (!isMouseScrollingUp && isInnerViewerAtEnd))
            {
                e.Handled = true;

                //find parent scrollViewer
                DependencyObject parent = VisualTreeHelper.GetParent(innerScrollViewer);
                while (parent != null && !(parent is ScrollViewer))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }

                //Bubble up mouseWheel Event
                (parent as ScrollViewer)?.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent
                });
            }
        }
    }
    /// <summary>
    /// Extension form of the same ancestor search that uses a loop instead of recursion;
    /// DataGrid_PreviewMouseLeftButtonDown uses it.
    /// </summary>
    public static class VisualTreeHelperExtensions
    {
        /// <summary>
        /// Starts from the parent, so the child itself is never returned, and returns null if no
        /// ancestor is of type T.
        /// </summary>
        public static T? GetParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as T;
        }
    }
}
