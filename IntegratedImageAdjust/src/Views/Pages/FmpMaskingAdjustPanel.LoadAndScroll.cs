/*
 * Handles zooming and scrolling of the masking panel's canvas. ResetScale stores a new zoom,
 * repositions the scroll view, re-divides line and border thicknesses by the view model's Scale so
 * strokes keep a steady on-screen width, and swaps resize cursors for quarter-turn flips.
 * Ctrl+wheel changes Scale in steps that shrink at low zoom, and Shift+wheel scrolls horizontally.
 * Page_Loaded attaches a window message hook, which Page_Unloaded removes, so tilt-wheel messages
 * also scroll the view sideways.
 */
using CommunityToolkit.Mvvm.Messaging;
using log4net.Core;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages;

/// <summary>
/// MaskingAdjustPanel.xaml の相互作用ロジック
/// </summary>
public partial class FmpMaskingAdjustPanel : UiPage
{
    /// <summary>
    /// Thumbs are reset through ResetThumb and lines are re-thickened. Cursors, borders, the
    /// selection message and the flip center are then refreshed, all from m_ViewModel.Scale rather
    /// than from the scale argument.
    /// </summary>
    public void ResetScale(double scale)
    {

        // The old zoom is read before it is overwritten so AdjustViewScrollPosition can compare
        // both values.
        var oldscale = _zoom;
        this._zoom = scale;
        var newscale = _zoom;
        AdjustViewScrollPosition(oldscale, newscale);
        foreach (var uielement in _canvas.Children)
        {
            var thum = uielement as Thumb;
            if (thum != null)
            {
                ResetThumb(thum);
            }
            else if(uielement is Line)
            {
                // Dividing by Scale counters the zoom, e.g. a thickness of 2 at Scale 0.5 becomes
                // 4 canvas units, which still shows as 2 on screen.
                var Lnie=uielement as Line;
                if(Lnie!=null)
                    Lnie.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                else
                {
                    try
                    {
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("line is null"));
                    }
                    catch (InvalidOperationException e)
                    {
                        Utilities.LogUtils.Error(e);
                    }
                }
            }
        }

        foreach(var anchor in m_anchorPoints)
        {
            // At 90 or 270 degrees the image is turned a quarter turn, so an E/W handle moves
            // vertically on screen and its cursor swaps axes. Other angles leave cursors as they
            // were.
            if(m_ViewModel.FlipAngle==0||m_ViewModel.FlipAngle==180)
            {
                if (anchor.AnchorPointType == AnchorPointType.W || anchor.AnchorPointType == AnchorPointType.E)
                {
                    anchor.Cursor = Cursors.SizeWE;
                }
                else if (anchor.AnchorPointType == AnchorPointType.N || anchor.AnchorPointType == AnchorPointType.S)
                {
                    anchor.Cursor = Cursors.SizeNS;
                }
                else if (anchor.AnchorPointType == AnchorPointType.NW || anchor.AnchorPointType == AnchorPointType.SE)
                {
                    anchor.Cursor = Cursors.SizeNWSE;
                }
                else if (anchor.AnchorPointType == AnchorPointType.NE || anchor.AnchorPointType == AnchorPointType.SW)
                {
                    anchor.Cursor = Cursors.SizeNESW;
                }
            }
            else if(m_ViewModel.FlipAngle==90 || m_ViewModel.FlipAngle==270)
            {
                if (anchor.AnchorPointType == AnchorPointType.W || anchor.AnchorPointType == AnchorPointType.E)
                {
                    anchor.Cursor = Cursors.SizeNS;
                }
                else if (anchor.AnchorPointType == AnchorPointType.N || anchor.AnchorPointType == AnchorPointType.S)
                {
                    anchor.Cursor = Cursors.SizeWE;
                }
                else if (anchor.AnchorPointType == AnchorPointType.NW || anchor.AnchorPointType == AnchorPointType.SE)
                {
                    anchor.Cursor = Cursors.SizeNESW;
                }
                else if (anchor.AnchorPointType == AnchorPointType.NE || anchor.AnchorPointType == AnchorPointType.SW)
                {
                    anchor.Cursor = Cursors.SizeNWSE;
                }
            }
        }
        // The Bezier border uses a fixed width of 6 instead of m_borderThickness.
        m_currentBezierBorder.StrokeThickness = 6 / m_ViewModel.Scale;
        m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
        m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
        _canvasBorder.BorderThickness = new Thickness(1 / m_ViewModel.Scale);
        gridContainerBorder.BorderThickness = new Thickness(2 / m_ViewModel.Scale);
        // Only a border that is already dashed is given a new dash array, so a solid border stays
        // solid.
        if (m_currentBorder.StrokeDashArray != null)
        {
            m_currentBorder.StrokeDashArray = new DoubleCollection() { 2 / m_ViewModel.Scale };
        }

        // The selected image's tag is sent again so receivers of MaskSelectedChange can refresh
        // for the new scale.
        if (m_currentSeletedUIelement as Image!=null)
        {
            string tag = m_currentSeletedUIelement.Tag.ToString();
            if(tag!=null)
            {
                WeakReferenceMessenger.Default.Send<string, string>(tag, MessageToken.MaskSelectedChange);
            }

        }
        // E.g. a viewbox 800 wide at Scale 0.5 gives a center X of 200.
        m_ViewModel.FlipCenterX = gridViewbox.Width * m_ViewModel.Scale / 2;
        m_ViewModel.FlipCenterY = gridViewbox.Height * m_ViewModel.Scale / 2;
    }

    /// <summary>
    /// Ctrl zooms and Shift scrolls sideways; with neither key held, the event goes on to normal
    /// vertical scrolling.
    /// </summary>
    private void UiPage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
            double offset = 0.1;
            // E.g. Scale 0.4 steps by 0.02 and Scale 0.8 by 0.05. The result is clamped to 0.1–1,
            // so 0.98 plus 0.05 stops at 1.
            if (m_ViewModel.Scale <= 0.3)
                offset = 0.01;
            else if (m_ViewModel.Scale <= 0.5)
                offset = 0.02;
            else if (m_ViewModel.Scale <= 1)
                offset = 0.05;
            else
                offset = 0.1;

            if(e.Delta<0)
                offset *= -1;
            m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale + offset));
            // Marking the event handled stops the ScrollViewer from also scrolling vertically.
            e.Handled = true;
        }
        else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
        {
            // A delta of 120 moves the offset 24 units left, so wheel-up scrolls left here.
            var scrollvalue = e.Delta / 5d;
            scrollvalue = mainsv.HorizontalOffset - scrollvalue;
            mainsv.ScrollToHorizontalOffset(scrollvalue);
            // Re-issuing the current vertical offset keeps the view from moving vertically.
            mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            e.Handled = true;
        }
    }

    /// <summary>
    /// The hook receives the window's raw messages, including the horizontal-wheel ones handled
    /// below.
    /// </summary>
    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        var window = Window.GetWindow(this);
        if (window != null)
        {
            _hwndSource = PresentationSource.FromVisual(window) as HwndSource;
            _hwndSource?.AddHook(HwndHook);
        }
    }

    private void Page_Unloaded(object sender, RoutedEventArgs e)
    {
        // The hook belongs to the window, so without removal it would keep calling into this page
        // after it unloads.
        _hwndSource?.RemoveHook(HwndHook);
    }

    private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // The high word of wParam holds the signed delta, and the short cast keeps its sign, e.g.
        // 0xFF88 becomes -120.
        if (msg == WM_MOUSEHWHEEL)
        {
            // 横スクロール
            var delta = (short)((wParam.ToInt64() >> 16) & 0xffff);
            HandleHorizontalScroll(delta);
            handled = true;
            // Setting handled and returning nonzero ends processing of this message.
            return new IntPtr(1);
        }

        return IntPtr.Zero;
    }

    private void HandleHorizontalScroll(int delta)
    {
        // The scroll is queued on the dispatcher rather than run inside the message hook. Here a
        // positive delta scrolls right, the reverse of the Shift+wheel path.
        Dispatcher.BeginInvoke(() =>
        {
            try
            {
                // Dividing by 3 turns one tilt notch of 120 into 40 units of horizontal offset,
                // e.g. an offset of 200 becomes 240 for a delta of 120.
                var scrollvalue = mainsv.HorizontalOffset + delta / 3d;
                mainsv.ScrollToHorizontalOffset(scrollvalue);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"Error handling scroll: {ex}");
            }
        });
    }
}
