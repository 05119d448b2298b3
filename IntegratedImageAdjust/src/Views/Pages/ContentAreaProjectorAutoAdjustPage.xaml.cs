/*
 * Code-behind for the projector auto-adjust page. It creates its view model and gives it delegates
 * so the view model can set this page's radio buttons, the camera unit text, the camera selection
 * and the detection grid refresh. User actions such as camera selection, the detection click,
 * colour mode changes and grid clicks are passed back as view-model calls. An AutoAdjustDispose
 * message, or unloading the page, clears the view model's IsActive and IsLoad flags.
 * CameraLayoutFloatingWinShow messages show or hide the camera layout window when the camera list
 * loads and when the page unloads.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using ContentAreaProjectorAutoAdjustViewModel = LorviZa.ViewModels.ContentAreaProjectorAutoAdjustViewModel;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Interaction logic for ContentAreaProjectorAutoAdjustPage.xaml
    /// </summary>
    public partial class ContentAreaProjectorAutoAdjustPage : Wpf.Ui.Controls.UiPage, IDisposable
    {
        /// <summary>
        /// Created once in the constructor and used as the DataContext until Dispose sets that to
        /// null.
        /// </summary>
        private ContentAreaProjectorAutoAdjustViewModel _viewModel;
        /// <summary>
        /// True only between DropDownOpened and DropDownClosed; the wheel and keyboard handlers
        /// read it to decide whether to swallow input.
        /// </summary>
        private bool isDropDownOpen = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContentAreaProjectorAutoAdjustPage()
        {
            _viewModel = new ContentAreaProjectorAutoAdjustViewModel();
            // The view model cannot reach named controls, so each delegate lets it push a state
            // into a control on this page.
            _viewModel.UpdateLayoutType = new Action<int>(UpdateLayoutType);
            _viewModel.UpdateHorVerMode = new Action<bool>(UpdateHorVerMode);
            _viewModel.UpdateUnits = new Action<int>(UpdateUnits);
            _viewModel.DataGridSelectIndex = new Action<bool>(DataGridSelectIndex);
            _viewModel.RefreshDataGrid = new Action(RefreshDetectionGrid);
            _viewModel.UpdateColorModel = new Action<int>(UpdateColorModel);
            this.DataContext = _viewModel;
            // blnInit is true only while InitializeComponent runs, covering bindings and handlers
            // that fire while the XAML is built.
            _viewModel.blnInit = true;
            InitializeComponent();
            _viewModel.blnInit = false;
            // The weak-reference messenger does not keep the page alive; any AutoAdjustDispose
            // message runs Dispose, and the payload and recipient arguments are ignored.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoAdjustDispose, (m, o) =>
            {
                Dispose();
            });
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Clears the same two flags as the Unloaded handler, then detaches the DataContext so
            // bindings stop reading the view model.
            _viewModel.IsActive = false;
            _viewModel.IsLoad = false;

            this.DataContext = null;
        }

        /// <summary>
        /// Unloaded Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Hides the camera layout floating window that CameraList_Loaded may have shown.
            WeakReferenceMessenger.Default.Send("false", MessageToken.CameraLayoutFloatingWinShow);
            _viewModel.IsActive = false;
            _viewModel.IsLoad = false;
        }

        /// <summary>
        /// Camera Select Change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CameraList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With no items there is no camera to capture from, so nothing is sent or captured.
            if (CameraList.Items.Count != 0)
            {
                // The selected index is sent as text, for example "2" for the third camera, then a
                // new image is captured.
                WeakReferenceMessenger.Default.Send(CameraList.SelectedIndex.ToString(), MessageToken.RefershOnFocusSimCamLayout);

                _viewModel.CaptureCameraImage();
            }
        }

        /// <summary>
        /// DataGrid Select Index
        /// </summary>
        /// <param name="blnIsHorMode"></param>
        private void DataGridSelectIndex(bool blnIsHorMode)
        {
            // The parameter is ignored; selecting index 0 raises SelectionChanged only if the
            // index was not already 0.
            this.CameraList.SelectedIndex = 0;
        }

        /// <summary>
        /// Update Units
        /// </summary>
        /// <param name="layoutType"></param>
        private void UpdateUnits(int layoutType)
        {
            // Shows the number as decimal text, for example 4 becomes "4".
            this.CameraUnits.Text = layoutType.ToString();
        }

        /// <summary>
        /// Update Layout Type
        /// </summary>
        /// <param name="layoutType"></param>
        private void UpdateLayoutType(int layoutType)
        {
            // Values 0, 1 and 2 each check one radio button; any other value leaves the buttons
            // unchanged.
            switch (layoutType)
            {
                case 0:
                    rBtnNormal.IsChecked = true;
                    break;
                case 1:
                    rBtn360.IsChecked = true;
                    break;
                case 2:
                    rBtn1by1.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Update Color Model
        /// </summary>
        /// <param name="type"></param>
        private void UpdateColorModel(int type)
        {
            // Every value other than 0 selects monochrome, so 1 and 2 both check redMonochrome.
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
        /// Update Hor
        /// </summary>
        /// <param name="blnIsHorMode"></param>
        private void UpdateHorVerMode(bool blnIsHorMode)
        {
            //hor ver
            if (blnIsHorMode == true)
            {
                // true checks the horizontal button and false checks the vertical one.
                rBtnHorMode.IsChecked = true;
            }
            else
            {
                rBtnVerMode.IsChecked = true;
            }
        }

        /// <summary>
        /// DropDownOpened
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_DropDownOpened(object? sender, EventArgs e)
        {
            isDropDownOpen = true;
        }

        /// <summary>
        /// DropDownClosed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_DropDownClosed(object? sender, EventArgs e)
        {
            isDropDownOpen = false;
        }

        /// <summary>
        /// Lock Mouse Wheel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbCamera_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview event handled keeps the combo box from acting on the wheel while
            // its list is closed; while the list is open, the wheel works normally.
            if (!isDropDownOpen)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Lock Keyboard Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbCamera_PreviewKeyBoard(object sender, KeyboardEventArgs e)
        {
            // Same rule as the wheel handler: keyboard input reaches the combo box only while its
            // drop-down is open.
            if (!isDropDownOpen)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Prevent Clicking for Un-active Detect Result
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The point is taken relative to the grid because the hit test below is done against
            // the grid.
            Point p = e.GetPosition(AutoAdjustDetectionGrid);
#pragma warning disable CS8600,IDE0059
            HitTestResult hit = VisualTreeHelper.HitTest(AutoAdjustDetectionGrid, p);
#pragma warning restore CS8600
            // HitTest returns null when nothing visual lies under the point.
            if (hit != null)
            {
                // find cell
                DataGridCell cell = hit.VisualHit.GetParent<DataGridCell>();
                // A null cell means no enclosing DataGridCell was found, so the click is left
                // alone.
                if (cell != null)
                {
                    object item = cell.DataContext;
                    var column = AutoAdjustDetectionGrid.Columns[cell.Column.DisplayIndex];
                    if (item is AutoAdjustDetectionItem)
                    {
                        var detectionItem = item as AutoAdjustDetectionItem;
                        if (detectionItem != null)
                        {
                            // DisplayIndex is the column's on-screen position, so reordering
                            // columns changes which column matches. Index 2 is checked against
                            // ExposureStatus and index 1 against Detection. Any other cell or
                            // status does nothing, and the click itself is never marked handled.
                            if (cell.Column.DisplayIndex == 2)
                            {
                                // The status holds a resource key, not translated text, so the
                                // comparison works in any language.
                                if (detectionItem.ExposureStatus.Equals("O_CA_CLIST_ExposureAdjust_Failure"))
                                {
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode);
                                }
                            }
                            else if (cell.Column.DisplayIndex == 1)
                            {
                                // The three language keys give the title, then the cause and the
                                // remedy on separate lines.
                                if (detectionItem.Detection.Equals("O_CA_CL_Reliability_Error"))
                                {
                                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Title"), LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Happen") + "\r\n" + LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Approach"));
                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                // The exception is thrown and caught at once, so it is only logged
                                // with location details and never leaves the handler.
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("item is null"));
                            }
                            catch (InvalidOperationException e2)
                            {
                                LogUtils.Error(e2);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refresh Detection Grid
        /// </summary>
        private void RefreshDetectionGrid()
        {
            // Items.Refresh regenerates the grid rows from the current items, so changed values
            // appear even without change notifications.
            this.AutoAdjustDetectionGrid.Items.Refresh();
        }

        /// <summary>
        /// CameraList Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CameraList_Loaded(object sender, RoutedEventArgs e)
        {
            // Only tab index 0 runs this setup; on any other tab loading the list does nothing.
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

                // When the list has items, each branch ends in exactly one capture, either
                // directly or through CameraList_SelectionChanged.
                if (this.CameraList.SelectedIndex == 0)
                {// SelectedIndex changed won't raise event, need to check select index is 0 again
                    _viewModel.CaptureCameraImage();
                }
                else
                {
                    this.CameraList.SelectedIndex = 0; // 强制触发 SelectionChanged 事件
                }
            }
        }

        /// <summary>
        /// Detection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Detection_Click(object sender, RoutedEventArgs e)
        {
            // CameraID "1" starts detection in the view model; any other ID, for example "3", runs
            // the auto-adjust toward that camera instead.
            if (_viewModel.ComDeviceSelectItem.CameraID.Equals("1"))
            {
                _viewModel.StartDetection();
            }
            else
            {
                _viewModel.AutoAdjustToCamera(_viewModel.ComDeviceSelectItem.CameraID);
            }
        }

        /// <summary>
        /// Color Mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColorMode_Checked(object sender, RoutedEventArgs e)
        {
            // Checks that happen before the view model reports IsLoad, such as those made by
            // UpdateColorModel or the XAML, do not call SetColorMode(0).
            if (_viewModel.IsLoad == true)
            {
                _viewModel.SetColorMode(0);
            }
        }

        /// <summary>
        /// Monochrome Mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Monochrome_Checked(object sender, RoutedEventArgs e)
        {
            // Unlike the colour handler, this one has no IsLoad check, so every check of the
            // monochrome button calls SetColorMode(1).
            _viewModel.SetColorMode(1);
        }

        /// <summary>
        /// Preview Mouse Wheel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DetectResultScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // The handler is attached to a ScrollViewer, so the cast holds for its own sender.
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // Delta is positive when the wheel turns away from the user, for example +120 for one
            // notch up.
            bool isScrollingUp = e.Delta > 0;
            bool isAtTop = scrollViewer.VerticalOffset == 0;
            // When the content fits, VerticalOffset and ScrollableHeight are both 0, so both edge
            // flags are true and every wheel turn is passed on.
            bool isAtBottom = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight;

            // If scrolling is at the boundary, bubble the event to the parent
            if ((isScrollingUp && isAtTop) || (!isScrollingUp && isAtBottom))
            {
                e.Handled = true; // Prevent this ScrollViewer from handling the event

                // Find and scroll the parent ScrollViewer
                DependencyObject parent = VisualTreeHelper.GetParent(scrollViewer);
                // Walks up to the first ScrollViewer ancestor. A new MouseWheelEventArgs with the
                // same device, timestamp and delta is raised on it as MouseWheelEvent. If no
                // ancestor is found, the wheel turn is simply swallowed.
                while (parent != null && !(parent is ScrollViewer))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }

                (parent as ScrollViewer)?.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent
                });
            }
        }
    }
}
