/*
 * Keeps the masking canvas's handles, lines and borders a constant on-screen size as the zoom
 * changes, and handles Ctrl+wheel zoom, Shift+wheel and tilt-wheel horizontal scrolling.
 * ResetScale divides each fixed pixel size by m_ViewModel.Scale and remaps resize cursors when the
 * view is turned 90 or 270 degrees. Tilt-wheel input comes through a window message hook that
 * Page_Loaded adds and Page_Unloaded removes. The same two handlers start and stop a background
 * loop that polls m_isSendMarker every 100 ms and calls ShowMaskingMarker when the flag is set.
 */
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Camera;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using Wpf.Ui.Controls;
using Brushes = System.Windows.Media.Brushes;
using Cursors = System.Windows.Input.Cursors;
using Line = System.Windows.Shapes.Line;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Sizes the thumb to 10/Scale canvas units so it stays 10 pixels on screen. The translate
        /// shifts it by half the growth: at Scale 0.5 the size is 20 and the offset is (10 - 20) /
        /// 2 = -5, which keeps it centred where a 10-unit thumb would sit.
        /// </summary>
        private void ResetThumb(System.Windows.Controls.Primitives.Thumb thumb)
        {
            TranslateTransform translateTransform = new TranslateTransform();
            // The diamond style moves only X, by sqrt(2) times the square's offset, which matches
            // the half-diagonal of a square turned 45 degrees.
            if (thumb.Style == thumb.FindResource("ThumbDiamondStyle") as Style)
            {
                translateTransform.X = Math.Sqrt(2) * (10 - 10 / m_ViewModel.Scale) / 2;
            }
            else
            {
                translateTransform.X = (10 - 10 / m_ViewModel.Scale) / 2;
                translateTransform.Y = (10 - 10 / m_ViewModel.Scale) / 2;
            }

            thumb.BorderThickness = new Thickness(1 / m_ViewModel.Scale);
            thumb.RenderTransform = translateTransform;
            thumb.Height = 10 / m_ViewModel.Scale;
            thumb.Width = 10 / m_ViewModel.Scale;
        }
        /// <summary>
        /// 改变画布比例后，重设每个Thumb的大小
        /// </summary>
        public void ResetScale()
        {
            // Canvas children other than Thumb and Line keep their size here.
            foreach (var item in _canvas.Children)
            {
                if (item is Thumb t)
                {
                    ResetThumb(t);
                }
                else if (item is Line)
                {
                    Line? line = item as Line;
                    if (line != null)
                    {
                        line.StrokeThickness = (m_borderThickness / m_ViewModel.Scale);
                    }
                }
            }

            foreach (AnchorPoint? anchorPoint in m_anchorPoints)
            {
                // At 90 or 270 degrees the screen axes are swapped, so W/E handles get a vertical
                // cursor and the diagonals trade places. Any other angle leaves the cursors
                // unchanged.
                if (m_ViewModel.FlipAngle == 0 || m_ViewModel.FlipAngle == 180)
                {
                    if (anchorPoint.AnchorPointType == AnchorPointType.W || anchorPoint.AnchorPointType == AnchorPointType.E)
                    {
                        anchorPoint.Cursor = Cursors.SizeWE;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.N || anchorPoint.AnchorPointType == AnchorPointType.S)
                    {
                        anchorPoint.Cursor = Cursors.SizeNS;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.NW || anchorPoint.AnchorPointType == AnchorPointType.SE)
                    {
                        anchorPoint.Cursor = Cursors.SizeNWSE;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.NE || anchorPoint.AnchorPointType == AnchorPointType.SW)
                    {
                        anchorPoint.Cursor = Cursors.SizeNESW;
                    }
                }
                else if (m_ViewModel.FlipAngle == 90 || m_ViewModel.FlipAngle == 270)
                {
                    if (anchorPoint.AnchorPointType == AnchorPointType.W || anchorPoint.AnchorPointType == AnchorPointType.E)
                    {
                        anchorPoint.Cursor = Cursors.SizeNS;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.N || anchorPoint.AnchorPointType == AnchorPointType.S)
                    {
                        anchorPoint.Cursor = Cursors.SizeWE;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.NW || anchorPoint.AnchorPointType == AnchorPointType.SE)
                    {
                        anchorPoint.Cursor = Cursors.SizeNESW;
                    }
                    else if (anchorPoint.AnchorPointType == AnchorPointType.NE || anchorPoint.AnchorPointType == AnchorPointType.SW)
                    {
                        anchorPoint.Cursor = Cursors.SizeNWSE;
                    }
                }
            }

            // The Bezier border is drawn at a fixed 6 pixels, independent of m_borderThickness.
            m_currentBezierBorder.StrokeThickness = 6 / m_ViewModel.Scale;
            m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;

            var borderThickness = 1 / m_ViewModel.Scale;
            _canvasBorder.BorderThickness = new Thickness(borderThickness);
            // The border is moved out by its own thickness and widened by twice that, so its
            // stroke lies outside the resolution area. At Scale 0.5 that is 2 units on each side.
            _canvasBorder.Width = _resolutionInfo.Width + borderThickness * 2;
            _canvasBorder.Height = _resolutionInfo.Height + borderThickness * 2;
            Canvas.SetLeft(_canvasBorder, -borderThickness);
            Canvas.SetTop(_canvasBorder, -borderThickness);
            gridContainerBorder.BorderThickness = new Thickness(2 / m_ViewModel.Scale);

            // Only a border that is already dashed gets its dash length rescaled, so a solid
            // border stays solid.
            if (m_currentBorder.StrokeDashArray != null)
            {
                m_currentBorder.StrokeDashArray = new DoubleCollection { 2 / m_ViewModel.Scale };
            }

            // When an image mask is selected, its Tag is re-sent as MaskSelectedChange so that the
            // listeners redraw the selection at the new scale.
            if (m_currentSeletedUIelement is System.Windows.Controls.Image)
            {
                string? seleteGuid = m_currentSeletedUIelement.Tag.ToString();
                if (seleteGuid != null) WeakReferenceMessenger.Default.Send(seleteGuid, MessageToken.MaskSelectedChange);
            }

            // The flip centre is half of the viewbox's scaled size, so any flip turns about the
            // middle of the zoomed view.
            m_ViewModel.FlipCenterX = gridViewbox.Width * m_ViewModel.Scale / 2;
            m_ViewModel.FlipCenterY = gridViewbox.Height * m_ViewModel.Scale / 2;
        }

        private void UiPage_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // The zoom step shrinks as the view shrinks. At Scale 0.4 one notch down gives 0.4
                // - 0.02 = 0.38, while at 0.8 it gives 0.75. A scale of exactly 0.3 still uses the
                // 0.01 step.
                var zoom = 0.1;
                if (m_ViewModel.Scale <= 0.3)
                {
                    zoom = 0.01; // Adjust speed as needed
                }
                else if (m_ViewModel.Scale <= 0.5)
                {
                    zoom = 0.02;
                }
                else if (m_ViewModel.Scale <= 1.0)
                {
                    zoom = 0.05;
                }
                else
                {
                    zoom = 0.1;
                }
                if (e.Delta < 0)
                {
                    zoom *= -1;
                }
                // Clamps the scale to 0.1 through 1.0, which also keeps the 10/Scale divisions in
                // ResetThumb finite.
                m_ViewModel.Scale = Math.Max(0.1, Math.Min(1.0, m_ViewModel.Scale + zoom));
                e.Handled = true;
            }
            else if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || System.Windows.Input.Keyboard.IsKeyDown(Key.RightShift))
            {
                // A standard 120-unit notch moves the view 24 pixels, and a positive delta scrolls
                // it left.
                var scrollAmount = e.Delta / 5.0;
                scrollAmount = mainsv.HorizontalOffset - scrollAmount;
                mainsv.ScrollToHorizontalOffset(scrollAmount);
                // Re-applying the current vertical offset pins the view vertically while it moves
                // sideways.
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clears the stop flag before starting the loop, because MarkerProcessMessages exits as
        /// soon as it sees the flag set.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            m_isStopMarker = false;
            Task.Run(() => MarkerProcessMessages());

            var window = Window.GetWindow(this);
            if (window != null)
            {
                // The hook attaches to the whole window's message procedure, so tilt-wheel
                // messages are caught anywhere in the window while this page is loaded.
                _hwndSource = PresentationSource.FromVisual(window) as HwndSource;
                if (_hwndSource != null)
                {
                    _hwndSource.AddHook(HwndHook);
                }
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_hwndSource != null)
            {
                _hwndSource.RemoveHook(HwndHook);
            }

            // Clears the marker state and requests one more send, so the loop's next pass runs
            // ShowMaskingMarker with the cleared state. The 200 ms pause on the UI thread is
            // longer than the loop's 100 ms poll, which lets that pass happen before
            // m_isStopMarker ends the loop.
            m_elementMarkerEnable = false;
            m_markerGuid = string.Empty;
            m_isSendMarker = true;
            System.Threading.Thread.Sleep(200);
            m_isStopMarker = true;
        }

        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEHWHEEL)
            {
                // wParam中包含了鼠标滚轮的差值信息
                // 高位字节是滚轮滚动的差值
                int delta = (short)(wParam.ToInt64() >> 16);

                // 处理水平滚动
                HandleHorizontalScroll(delta);

                // 标记事件已处理
                handled = true;
                // Returning non-zero with handled set stops further processing of the message.
                // Every other message returns zero and passes on.
                return new IntPtr(1);
            }
            
            return IntPtr.Zero;
        }
        /// <summary>
        /// 自定义处理方法所需的ViewBox和画布的水平手动滚动
        /// </summary>
        /// <param name="delta">水平滚轮的变化量</param>
        private void HandleHorizontalScroll(int delta)
        {
            // The hook runs inside the window procedure, so the scroll is queued on the dispatcher
            // rather than done inline. A delta of 120 moves the view 40 pixels to the right. Any
            // exception from the scroll is swallowed.
            this.Dispatcher.BeginInvoke(new Action(() => 
            {
                // 自定义处理方法
                try
                {
                    var scrollAmount = mainsv.HorizontalOffset + delta / 3.0;
                    mainsv.ScrollToHorizontalOffset(scrollAmount);
                }
                catch (Exception)
                {
                }
            }));
        }

        /// <summary>
        /// マーカー表示した消息体
        /// </summary>
        private struct MarkerInfo
        {
            /// <summary>
            /// マーカー色
            /// </summary>
            public int markerColor { get; set; }
            /// <summary>
            ///  マーカー中心色
            /// </summary>
            public int markerInnerColor { get; set; }
            /// <summary>
            /// マーカー種類
            /// </summary>
            public byte markerProp { get; set; }
            /// <summary>
            /// マーカー座標Ｘ
            /// </summary>
            public double posX { get; set; }
            /// <summary>
            /// マーカー座標Ｙ
            /// </summary>
            public double posY { get; set; }

            /// <summary>
            /// The colours are 0xRRGGBB values: a white marker with a black centre.
            /// </summary>
            public MarkerInfo(double x, double y)
            {
                //獲取並設置colors的值
                markerColor = 0xFFFFFF;
                markerInnerColor = 0x000000;
                markerProp = 0xFF;
                posX = x;
                posY = y;
            }

            public MarkerInfo(double x, double y, bool isSelect)
            {
                //獲取並設置colors的值
                markerColor = isSelect ? 0x00FF00 : 0xFFFFFF;
                markerInnerColor = 0x000000;
                markerProp = 0xFF;
                posX = x;
                posY = y;
            }
        }

        /// <summary>
        /// マーカー送信
        /// </summary>
        private void MarkerProcessMessages()
        {
            // Also ends when the application-wide exit flag is set, even if the page is never
            // unloaded.
            while (!m_isStopMarker && !Utilities.Utilities.IsExit)
            {
                if (m_isSendMarker)
                {
                    // The flag is cleared before the send, so a request that arrives while
                    // ShowMaskingMarker is running triggers another pass on the next poll.
                    m_isSendMarker = false;
                    ShowMaskingMarker();
                }
                System.Threading.Thread.Sleep(100);
            }
        }
    }
}
