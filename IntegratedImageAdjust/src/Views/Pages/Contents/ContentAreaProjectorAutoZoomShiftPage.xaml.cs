/*
 * A WPF page for projector auto adjustment, bound to a view model that wraps a shared auto-adjust
 * view model. On its first load it reads the device ID shown in the right floating window. If that
 * ID is present, it passes it to a zoom/shift panel taken from the app's services, and the
 * geometry page then shows that panel. A counter makes repeated Loaded events skip this work until
 * matching Unloaded events bring it back to zero. Left clicks on the detection grid are hit-tested
 * to find the cell under the pointer, and failure keys in two columns open error dialogs.
 */
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.Views.Windows;
using System;
using System.Reflection.Metadata.Ecma335;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using Wpf.Ui.Controls;
using Microsoft.AspNetCore.Mvc;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls.Primitives;
using DataGridTextColumn = System.Windows.Controls.DataGridTextColumn;
using System.Windows.Media.Animation;
using System.Threading.Channels;
using Wpf.Ui.Controls;
using ContentAreaProjectorAutoAdjustViewModel = LorviZa.ViewModels.Contents.ContentAreaProjectorAutoAdjustViewModel;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// 投影机自动调整画面
    /// </summary>
    public partial class ContentAreaProjectorAutoZoomShiftPage : UiPage, IDisposable
    {
        /// <summary>
        /// Holds the last ID passed to SetObjectId.
        /// </summary>
        private string _objectId = "";
        private ContentAreaProjectorAutoZoomShiftPageViewModel _viewModel;

        /// <summary>
        /// Number of Loaded events minus Unloaded events. Setup runs only when it goes from 0 to 1.
        /// For example, Loaded (0→1) runs setup, a second Loaded (1→2) is skipped, and Unloaded
        /// (2→1) followed by Loaded (1→2) is skipped again.
        /// </summary>
        private int _loadUnloadFlag = 0;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContentAreaProjectorAutoZoomShiftPage(ContentAreaProjectorAutoAdjustViewModel autoAdjustViewModel)
        {
            // The view model is created and set as DataContext before InitializeComponent, so the
            // bindings built from XAML inherit it from the start.
            _viewModel = new ContentAreaProjectorAutoZoomShiftPageViewModel(autoAdjustViewModel);
            DataContext = _viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// 对象ID设置
        /// 打开自动调整画面时，会调用该方法
        /// </summary>
        /// <param name="objectId"></param>
        public void SetObjectId(string objectId)
        {
            _objectId = objectId;

            // The panel and the geometry page are both resolved from the service container. If the
            // panel is missing, nothing is shown and an error is logged. If only the geometry page
            // is missing, the panel still receives the ID but is not displayed.
            ContentAreaProjectorAutoZoomShiftPanel autoZoomShiftPanel = App.GetService<ContentAreaProjectorAutoZoomShiftPanel>();
            if (autoZoomShiftPanel != null)
            {
                autoZoomShiftPanel.SetObjectId(objectId);
                GeomtryPage geomtryPage = App.GetService<GeomtryPage>();
                if (geomtryPage != null)
                {
                    geomtryPage.ShowPanel(autoZoomShiftPanel);
                }
            }
            else
            {
                try
                {
                    // The exception is thrown and caught on the spot, so the logger receives an
                    // exception object with the formatted message and nothing propagates to the
                    // caller.
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("autoZoomShiftPanel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }



        /// <summary>
        /// 画面加载
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Post-increment tests the value from before this load, so only the first load of an
            // unbalanced sequence continues.
            if (_loadUnloadFlag++ != 0)
            {
                return;
            }

            //--------------------------------メインウィンドウにオープン----------------------------
            var rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            string DeviceId = string.Empty;
            if (rightFloatingWindowViewModel != null)
            {
                DeviceId = rightFloatingWindowViewModel.ShowDeviceId;
                // A null or empty device ID leaves the panel and geometry page unchanged.
                if (!string.IsNullOrEmpty(DeviceId))
                {
                    SetObjectId(DeviceId);
                }
            }

            return;
        }

        private void AZSPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Balances the increment in UiPage_Loaded, so a later load after a full unload runs
            // setup again.
            _loadUnloadFlag--;
        }

        /// <summary>
        /// リソース解放
        /// </summary>
        public void Dispose()
        {
        }
        /// <summary>
        /// 自動調整の表示内容のマウスダウンイベント
        /// </summary>
        /// <param name="sender">送信元</param>
        /// <param name="e">イベントデータ</param>
        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The position is taken relative to the grid, matching the coordinate space of the hit
            // test below. The handler never sets e.Handled, so the click still reaches the grid
            // for normal selection.
            System.Windows.Point point = e.GetPosition(AutoAdjustDetectionGrid);

            HitTestResult hitTest = VisualTreeHelper.HitTest(AutoAdjustDetectionGrid, point);

            if (hitTest != null)
            {
                // GetParent maps the visual that was hit to a DataGridCell. A null result, such as
                // a click on a header or on empty space, ends handling.
                var cell = (hitTest.VisualHit).GetParent<DataGridCell>();
                if (cell != null)
                {
                    var item = cell.DataContext;
                    var column = ((System.Windows.Controls.DataGrid)sender).Columns[cell.Column.DisplayIndex];

                    if (item is AutoAdjustDetectionItem)
                    {
                        AutoAdjustDetectionItem? autoAdjustDetectionList = item as AutoAdjustDetectionItem;
                        if (autoAdjustDetectionList != null)
                        {
                            //マウスのクリック時に自動調整のカメラ露盘に表示される文言を取得し
                            //O_CA_CLIST_ExposureAdjust_Failureの場合
                            if (cell.Column.DisplayIndex == 2)
                            {
                                if (autoAdjustDetectionList.ExposureStatus.Equals("O_CA_CLIST_ExposureAdjust_Failure"))
                                {
                                    //エラーダイアログを表示
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CAM_ExposureErrorCode, string.Empty, string.Empty);
                                    return;
                                }
                            }
                            //検出結果がO_CA_CL_Reliability_Errorの場合
                            else if (cell.Column.DisplayIndex == 1)
                            {
                                if (autoAdjustDetectionList.Detection.Equals("O_CA_CL_Reliability_Error"))
                                {
                                    // The dialog body joins the localized "happen" and "approach"
                                    // texts with a CRLF between them.
                                    MessageBoxWindow.ShowDialog(
                                        null,
                                        MessageBoxWindow.IconType.Error,
                                        LanguageUtils.GetLanguageText($"EM_O_DetectionPointFailError_Title"),
                                        LanguageUtils.GetLanguageText($"EM_O_DetectionPointFailError_Happen") + "\r\n" + LanguageUtils.GetLanguageText($"EM_O_DetectionPointFailError_Approach"),
                                        string.Empty,
                                        string.Empty);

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
    }
}
