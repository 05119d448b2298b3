/*
 * Handles mouse presses on the zoom canvas. A right press stores the pointer position in the
 * canvas's untransformed space. A left press on a canvas child selects it, records its offset from
 * the scaled pointer, clears any anchor or bezier point selection and hides the bezier lines.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorviZa.ViewModels.Common;
using LorviZa.Controls;
using Wpf.Ui.Controls;
using Point = System.Windows.Point;
using Utilities = LorviZa.Utilities.Utilities;

namespace LorviZa.Views.Pages.Object.Device.FMP;

/// <summary>
/// Fmp3DSimEdgeBlendingPanel.xaml の相互作用ロジック
/// </summary>
public partial class Fmp3DSimEdgeBlendingPanel : UiPage
{
    private void ZoomCanvas_MouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.ChangedButton == MouseButton.Right)
        {
            // Inverting MTransform maps the page position back to canvas coordinates before any
            // zoom or pan.
            _zoomCanvas.InitialMousePosition = _zoomCanvas.MTransform.Inverse.Transform(e.GetPosition(this));
        }

        if (e.ChangedButton == MouseButton.Left)
        {
            if (_zoomCanvas.Children.Contains(e.Source as UIElement))
            {
                _zoomCanvas.SelectedElement = e.Source as UIElement;

                Point current = System.Windows.Input.Mouse.GetPosition(this);

                // Scale factors are read by field name from the view model, then divided out of
                // the pointer position; pointer (200,100) with scales 2 and 0.5 gives (100,200).
                var scaleXValue = Utilities.Utilities.GetFieldValueByName(_viewModel, "ScaleX");
                var scaleYValue = Utilities.Utilities.GetFieldValueByName(_viewModel, "ScaleY");

                current.X /= (double)scaleXValue;
                current.Y /= (double)scaleYValue;

                double left = Canvas.GetLeft(_zoomCanvas.SelectedElement);
                double top = Canvas.GetTop(_zoomCanvas.SelectedElement);

                Point elementPos = new Point(left, top);
                // Element (50,40) minus pointer (100,200) gives (-50,-160), so element top-left
                // equals pointer plus this delta.
                _zoomCanvas.DraggingDelta = elementPos - current;

                if (_selectedAnchorPoint.IsSelected)
                {
                    _selectedAnchorPoint.IsSelected = false;
                    SetBezierLineVisibility(false);
                }

                if (_selectedBezierPoint.IsSelected)
                {
                    _selectedBezierPoint.IsSelected = false;
                    SetBezierLineVisibility(false);
                }
            }

            // This is set on every left press, including presses that hit no child.
            _zoomCanvas.Dragging = true;
        }
    }
}
