/*
 * Drives the auto-adjust detection page: camera choice, detection start, colour mode and the
 * detection result grid. The constructor hands four page methods to
 * ContentAreaFmpAutoAdjustViewModel as delegates. This lets the view model set the radio buttons
 * and refresh the grid without knowing this page type. It also brackets InitializeComponent with
 * blnInit. A flag tracking the camera combo's drop-down blocks wheel and key input while the list
 * is closed. Clicking a grid cell opens an error dialog when it shows a failure, and a nested
 * scroll viewer passes wheel input to its outer viewer at its edges.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Wpf.Ui.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Contents;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using System;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Interaction logic for ContentAreaFmpAutoAdjustPage.xaml
    /// </summary>
    public partial class ContentAreaFmpAutoAdjustPage : UiPage, IDisposable
    {
        // Colour modes that SetColorMode stores: 0 colour, 1 monochrome, 2 gray code.
        private static class CmdType_0
        {
            public const int CL_SEN_COLORTYPE_COLOR = 0, CL_SEN_COLORTYPE_MONO = 1, CL_SEN_COLORTYPE_GRAY = 2;
        }

        private ContentAreaFmpAutoAdjustViewModel _viewModel;
        /// <summary>
        /// Set by the drop-down open and close events. It is read by the wheel and keyboard preview
        /// handlers.
        /// </summary>
        private bool isDropDownOpen = false;
        public ContentAreaFmpAutoAdjustPage()
        {
            _viewModel = new ContentAreaFmpAutoAdjustViewModel();
            // The view model keeps these delegates and calls them to push layout, orientation,
            // grid and colour-mode changes back into the view.
            _viewModel.UpdateLayoutType = new Action<int>(this.UpdateLayoutType);
            _viewModel.UpdateHorVerMode = new Action<bool>(this.UpdateHorVerMode);
            _viewModel.RefreshDataGrid = new Action(this.RefreshDetectionGrid);
            _viewModel.UpdateColorModel = new Action<int>(this.UpdateColorModel);
            this.DataContext = _viewModel;

            // blnInit is true exactly while InitializeComponent builds and binds the controls. It
            // is false at all other times.
            _viewModel.blnInit = true;
            InitializeComponent();
            _viewModel.blnInit = false;
        }

        public void Dispose()
        {
            // Clears both view-model flags and drops the DataContext so bindings release the view
            // model.
            _viewModel.IsActive = false;
            _viewModel.IsLoad = false;
            this.DataContext = null;
        }

        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing IsLoad makes ColorMode_Checked ignore later checks. The string "false" is
            // sent on the floating-window token.
            _viewModel.IsLoad = false;
            WeakReferenceMessenger.Default.Send("false", MessageToken.CameraLayoutFloatingWinShow);
        }

        /// <summary>
        /// Update Color Model Radio Button Onchecked Status
        /// </summary>
        /// <param name="type">0:Color、1:Monochrome、2:Greycode</param>
        private void UpdateColorModel(int type)
        {
            // Values other than 0, 1 or 2 leave the radio buttons unchanged. Setting IsChecked
            // raises the matching Checked handler below, which calls SetColorMode with the same
            // mode; for colour, this happens only while IsLoad is true.
            if (type == 0) redColor.IsChecked = true;
            else if (type == 1) redMonochrome.IsChecked = true;
            else if (type == 2) redGraycode.IsChecked = true;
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
            // While the list is closed, marking the event handled stops the wheel from changing
            // the selected camera.
            if (isDropDownOpen == false)  //remove mouse wheel. 
            {
                e.Handled = true;
            }
        }

        private void cmbCamera_PreviewKeyBoard(object sender, KeyboardEventArgs e)
        {
            if (isDropDownOpen == false)  //remove keyboard. 
            {
                e.Handled = true;
            }
        }

        private void CameraList_Loaded(object sender, RoutedEventArgs e)
        {
            // Acts only on tab 0. If index 0 is already selected, SelectionChanged will not fire,
            // so the capture is started directly. Otherwise, setting index 0 raises
            // SelectionChanged, which does the capture.
            if(_viewModel.TabSelectIndex == 0)
            {
                if (CameraList.SelectedIndex == 0)
                {
                    _viewModel.CaptureCameraImage();
                }
                else
                {
                    CameraList.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// SimCamList Selection Changed Event
        /// Set Cross Cursor Move To Focus Camera Sim Layout
        /// Message Send sim camera list current index to SimLayoutFloantingWin to get Camera serial number
        /// Load Correct Camera Live Screen
        /// </summary>
        private void CameraList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty list skips both the message and the capture.
            if (CameraList.Items.Count != 0)
            {
                WeakReferenceMessenger.Default.Send(CameraList.SelectedIndex.ToString(), MessageToken.RefershOnFocusSimCamLayout);
                _viewModel.CaptureCameraImage();
            }
        }

        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests the click point and walks up the visual tree to the clicked DataGridCell.
            Point position = e.GetPosition(AutoAdjustDetectionGrid);
            var hitTestResult = VisualTreeHelper.HitTest(AutoAdjustDetectionGrid, position);

            if (hitTestResult != null)
            {
                var cell = hitTestResult.VisualHit.GetParent<DataGridCell>();
                if (cell != null)
                {
                    var dataItem = cell.DataContext;
                    var column = AutoAdjustDetectionGrid.Columns[cell.Column.DisplayIndex];

                    if (dataItem is AutoAdjustDetectionItem)
                    {
                        var detectItem = dataItem as AutoAdjustDetectionItem;
                        // DisplayIndex is the column's current on-screen position. Column 2 opens
                        // the exposure error dialog when ExposureStatus equals the failure
                        // resource key, column 1 opens the reliability error dialog when Detection
                        // equals its key, and other columns do nothing.
                        if (cell.Column.DisplayIndex == 2)
                        {
                            if (detectItem.ExposureStatus.Equals("O_CA_CLIST_ExposureAdjust_Failure"))
                            {
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode);
                            }
                        }
                        else if (cell.Column.DisplayIndex == 1)
                        {
                            if (detectItem.Detection.Equals("O_CA_CL_Reliability_Error"))
                            {
                                MessageBoxWindow.ShowDialog(null,
                                                         MessageBoxWindow.IconType.Error,
                                                         LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Title"),
                                                         LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Happen") + "\r\n" + LanguageUtils.GetLanguageText("EM_O_DetectionPointFailError_Approach"));
                            }
                        }
                    }
                }
            }
        }


        private void RefreshDetectionGrid()
        {
            // Regenerates the rows from their items so that changes made without change
            // notification become visible.
            AutoAdjustDetectionGrid.Items.Refresh();
        }

        private void UpdateHorVerMode(bool blnIsHorMode)
        {
            if (blnIsHorMode)
                rBtnHorMode.IsChecked = true;
            else
                rBtnVerMode.IsChecked = true;
        }

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void UpdateLayoutType(int layoutType)
        {
            switch (layoutType)
            {
                // Auto Camera Layout
                case 0:
                    break;
                // Horizontal Camera Layout
                case 1:
                    break;
                // Vertical Camera Layout
                case 2:
                    break;
            }
        }

        private void Detection_Click(object sender, RoutedEventArgs e)
        {
            // Camera ID "1" starts the full detection; any other ID is passed to
            // AutoAdjustToCamera.
            if (_viewModel.ComDeviceSelectItem.CameraID.Equals("1"))
            {
                _viewModel.StartDetection();
            }
            else
            {
                _viewModel.AutoAdjustToCamera(_viewModel.ComDeviceSelectItem.CameraID);
            }
        }

        private void ColorMode_Checked(object sender, RoutedEventArgs e)
        {
            // The colour mode is sent only while IsLoad is true; the monochrome and gray handlers
            // below have no such check.
            if (_viewModel.IsLoad)
            {
                _viewModel.SetColorMode(CmdType_0.CL_SEN_COLORTYPE_COLOR);
            }
        }

        private void Monochrome_Checked(object sender, RoutedEventArgs e)
        {
            _viewModel.SetColorMode(CmdType_0.CL_SEN_COLORTYPE_MONO);
        }

        private void Graycode_Checked(object sender, RoutedEventArgs e)
        {
            _viewModel.SetColorMode(CmdType_0.CL_SEN_COLORTYPE_GRAY);
        }
        private void DetectResultScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            bool isMouseWheelUp = e.Delta > 0;
            // Scrolling up at offset 0, or down once the offset reaches ScrollableHeight, means
            // this viewer cannot move any further.
            bool isAtTop = scrollViewer.VerticalOffset == 0;
            bool isAtBottom = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight;

            if ((isMouseWheelUp && isAtTop) || (!isMouseWheelUp && isAtBottom))
            {
                e.Handled = true; // 阻止事件传播
                                  // 向上滚动
                DependencyObject parent = VisualTreeHelper.GetParent(scrollViewer);
                // The search starts at the parent, so the inner viewer itself is never matched. It
                // stops at the first enclosing ScrollViewer.
                while (parent != null && !(parent is ScrollViewer))
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }

                if (parent is ScrollViewer parentScrollViewer)
                {
                    // Re-raises the wheel event on the outer viewer with the same delta, so an
                    // upward 120 at the top scrolls the outer viewer by that notch.
                    parentScrollViewer.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                    {
                        RoutedEvent = UIElement.MouseWheelEvent
                    });
                }
            }
        }
    }
}
