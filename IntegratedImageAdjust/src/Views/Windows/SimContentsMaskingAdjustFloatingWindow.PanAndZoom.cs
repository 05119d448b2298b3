/*
 * Handles mouse work on the masking window's canvas: selecting shapes, dragging them along with
 * their anchor points and outlines, wheel zoom, and a right-click menu for reset and flips.
 * UserControl_Loaded wires the canvas and the shared outline, Bezier and blend handles once,
 * guarded by m_IsInit. A left press stores the selected element and the offset from the scaled
 * cursor to its top-left. A move applies that offset and shifts every anchor point tagged with the
 * element's dictionary key. A release clears the drag and, if anything moved, posts a mask upload
 * through UpdateMask, which reset and the flips also use.
 */
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// SimContentsMaskingAdjustFloatingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SimContentsMaskingAdjustFloatingWindow : Window
    {
        /// <summary>
        /// Copies the window's position into the shared CommonGlobal fields on every move.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            CommonGlobal.windowTop = Top;
            CommonGlobal.windowLeft = Left;
        }

        private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The as-cast gives null for senders that are not FrameworkElements, and the whole
            // body is then skipped.
            m_currentSeletedUIelement = sender as FrameworkElement;
            if (m_currentSeletedUIelement != null)
            {
                // Capturing keeps later move and up events on this element even when the cursor
                // leaves it.
                m_currentSeletedUIelement.CaptureMouse();
                string strTag = m_currentSeletedUIelement.Tag.ToString();
                if (strTag != null)
                {
                    // Broadcasts the element's tag string as the selection key to subscribers of
                    // ContentsMaskSelectedChange.
                    CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(strTag, ViewModels.Messager.MessageToken.ContentsMaskSelectedChange);
                }
            }
        }

        /// <summary>
        /// reset polygon status to unselected
        /// </summary>
        /// <param name="polygon"></param>
        private void SetPolygonUnselected(CubicBezierPolygon polygon)
        {
            // Clears the selection flag on every anchor point in m_anchorPoints, whichever shape
            // it belongs to.
            foreach (var anchor in m_anchorPoints)
            {
                anchor.IsSelected = false;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so handlers and canvas children are added only on
            // the first load; the focus-service registration below runs on every load.
            if (!m_IsInit)
            {
                m_Canvas = _canvas;
                _canvas.MouseDown += PanAndZoomCanvas_MouseDown;
                m_Canvas.MouseLeftButtonUp += PanAndZoomCanvas_LeftMouseUp;
                m_Canvas.MouseMove += PanAndZoomCanvas_MouseMove;

                m_Canvas.Background = m_InvertColorBrush;
                if (m_ViewModel.HasContextMenu)
                {
                    AddPanAndZoomCanvasContentMenu(m_Canvas);
                }

                // The blend outline is display only; turning off hit testing lets clicks reach the
                // elements beneath it.
                m_BlendBorder.IsHitTestVisible = false;
                m_BlendBorder.Tag = string.Empty;
                m_BlendBorder.Fill = Brushes.Transparent;
                m_BlendBorder.StrokeThickness = m_borderThickness;
                m_BlendBorder.Stroke = m_BorderColorBrush;

                m_currentBorder.Tag = string.Empty;
                m_currentBezierBorder.Tag = string.Empty;
                m_currentBezierBorder.Stroke = m_BorderColorBrush;
                m_currentBezierBorder.StrokeThickness = m_borderThickness;
                m_currentBezierBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;
                m_currentBezierBorder.MouseRightButtonDown += BezierBorder_MouseRightButtonDown;
                m_currentBezierBorder.MouseMove += BezierBorder_MouseMove;
                m_currentBezierBorder.MouseUp += BezierBorder_MouseUp;
                AddContentMenu(m_currentBezierBorder);

                // Children with equal ZIndex draw in the order added, so the Bezier outline sits
                // under the blend outline, which sits under the current outline; the lines and
                // thumbs added later draw above all three.
                m_Canvas.Children.Add(m_currentBezierBorder);
                m_Canvas.Children.Add(m_BlendBorder);
                m_Canvas.Children.Add(m_currentBorder);
                
                m_BlendPoint.Draw();
                m_BezierPoint1.Draw();
                m_BezierPoint2.Draw();

                // Both Bezier control thumbs share one set of handlers; the blend thumb has its
                // own press and drag handlers but reuses BezierThumb_MouseMove.
                m_BezierPoint1.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
                m_BezierPoint1.Thumb.MouseMove += BezierThumb_MouseMove;
                m_BezierPoint1.Thumb.DragDelta += BezierThumb_DragDelta;
                m_BezierPoint1.Thumb.DragCompleted += BezierThumb_DragCompleted;
                m_BezierPoint2.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
                m_BezierPoint2.Thumb.MouseMove += BezierThumb_MouseMove;
                m_BezierPoint2.Thumb.DragDelta += BezierThumb_DragDelta;
                m_BezierPoint2.Thumb.DragCompleted += BezierThumb_DragCompleted;

                m_BlendPoint.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                m_BlendPoint.Thumb.MouseMove += BezierThumb_MouseMove;
                m_BlendPoint.Thumb.DragDelta += BlendThumb_DragDelta;
                m_BlendPoint.Thumb.DragCompleted += BlendThumb_DragCompleted;

                m_BezierLine1 = new Line() { StrokeThickness = m_borderThickness, Stroke = m_BorderColorBrush };
                m_BezierLine2 = new Line() { StrokeThickness = m_borderThickness, Stroke = m_BorderColorBrush };
                m_Canvas.Children.Add(m_BezierLine1);
                m_Canvas.Children.Add(m_BezierLine2);
                // Thumbs are added after the connecting lines so the handles draw on top of them.
                m_Canvas.Children.Add(m_BezierPoint1.Thumb);
                m_Canvas.Children.Add(m_BezierPoint2.Thumb);
                m_Canvas.Children.Add(m_BlendPoint.Thumb);

                // Every helper outline, handle and line starts hidden.
                m_BlendPoint.IsVisibility = false;
                m_currentBorder.Visibility = Visibility.Hidden;
                m_BlendBorder.Visibility = Visibility.Hidden;
                m_BezierPoint1.IsVisibility = false;
                m_BezierPoint2.IsVisibility = false;
                m_BezierLine1.Visibility = Visibility.Hidden;
                m_BezierLine2.Visibility = Visibility.Hidden;

                m_IsInit = true;
            }

            // The as-cast to the concrete WindowsFocusService yields null when the service is
            // missing or has another implementation.
            var wfs = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            if (wfs != null)
            {
                wfs.AddWindowToExceptList(this);
            }
            else
            {
                try
                {
                    // The exception is thrown and caught on the spot only to send a formatted
                    // error through LogUtils; loading carries on.
                    DebugInfo.GetLocation(); throw new InvalidOperationException(DebugInfo.FormatMessage("wfs is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// 右クリックメニューを追加する
        /// </summary>
        /// <param name="canvas"></param>
        private void AddPanAndZoomCanvasContentMenu(Canvas canvas)
        {
            // Builds three items, Reset, Flip vertical and Flip horizontal, whose headers come
            // from view-model strings.
            canvas.ContextMenu = new ContextMenu();
            MenuItem mnuItem = new MenuItem();
            mnuItem.Header = m_ViewModel.MenuItem_Reset;
            mnuItem.Click += ResetItem_Click;
            canvas.ContextMenu.Items.Add(mnuItem);

            MenuItem mnuItem2 = new MenuItem();
            mnuItem2.Header = m_ViewModel.MenuItem_FlipVertical;
            mnuItem2.Click += FlipVerItem_Click;
            canvas.ContextMenu.Items.Add(mnuItem2);

            MenuItem mnuItem3 = new MenuItem();
            mnuItem3.Header = m_ViewModel.MenuItem_FlipHorizontal;
            mnuItem3.Click += FlipHorItem_Click;
            canvas.ContextMenu.Items.Add(mnuItem3);

            // The menu is positioned and opened by hand in Canvas_MouseRightButtonDown.
            canvas.MouseRightButtonDown += Canvas_MouseRightButtonDown;
        }

        private void Canvas_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it from bubbling further up the tree.
            e.Handled = true;

            var canvas = sender as Canvas;
            var contextMenu = canvas.ContextMenu;
            if (contextMenu == null) return;

            //  必要なサイズを測る
            Point ptContextMenu = e.GetPosition(grid);

            // Measuring with unlimited space gives the menu's natural size before it is shown,
            // which the clamping below needs.
            contextMenu.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            double menuHeight = contextMenu.DesiredSize.Height;
            double menuWidth = contextMenu.DesiredSize.Width;

            // Example: grid 400 wide, menu 150 wide, click at x=300; 300+150 > 400, so drawX
            // becomes 250. If the menu were 500 wide, drawX would be -100 and Math.Max clamps it
            // to 0.
            double drawX = ptContextMenu.X;
            double drawY = ptContextMenu.Y;
            // 横方向が見切れそうなら左に出す
            if (drawX + menuWidth > grid.ActualWidth)
            {
                drawX = grid.ActualWidth - menuWidth;
            }
            drawX = Math.Max(0, drawX);
            // 縦方向が見切れそうなら上に出す
            if (drawY + menuHeight > grid.ActualHeight)
            {
                drawY = grid.ActualHeight - menuHeight;
            }
            drawY = Math.Max(0, drawY);

            // Relative placement makes the offsets measure from the grid's top-left corner.
            contextMenu.PlacementTarget = grid;
            contextMenu.Placement = PlacementMode.Relative;
            contextMenu.HorizontalOffset = drawX;
            contextMenu.VerticalOffset = drawY;
            contextMenu.IsOpen = true;
        }

        private void FlipHorItem_Click(object sender, RoutedEventArgs e)
        {
            // Toggling the sign (1 → -1 → 1) means two flips restore the original orientation.
            m_ViewModel.FlipX = -m_ViewModel.FlipX;
            UpdateMask();
        }
        private void FlipVerItem_Click(object sender, RoutedEventArgs e)
        {
            m_ViewModel.FlipY = -m_ViewModel.FlipY;
            UpdateMask();
        }
        private void ResetItem_Click(object sender, RoutedEventArgs e)
        {
            // Each anchor thumb must be taken off the canvas before the list is replaced;
            // otherwise it would stay drawn with nothing tracking it.
            foreach(var anchor in m_anchorPoints)
            {
                m_Canvas.Children.Remove(anchor.Thumb);
            }
            m_anchorPoints = new List<AnchorPoint>();

            foreach(var pair in m_uiDictionary)
            {
                m_Canvas.Children.Remove(pair.Value);
            }
            m_uiDictionary = new Dictionary<string, UIElement>();
            SetBezierLineVisibility(false);

            m_currentBorder.Visibility = Visibility.Collapsed;
            m_currentBezierBorder.Visibility = Visibility.Collapsed;
            m_BlendBorder.Visibility = Visibility.Collapsed;
            m_BlendPoint.IsVisibility = false;
            // Clears the selection, then sends the reset message ahead of the upload.
            m_currentSeletedUIelement = null;
            CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(string.Empty, ViewModels.Messager.MessageToken.ContentsMaskReset);
            UpdateMask();
        }

        private void UpdateMask()
        {
            // BeginInvoke queues the send on the UI dispatcher, so it runs after the current
            // handler returns rather than inline.
            this.Dispatcher.BeginInvoke(() =>
            {
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send(string.Empty, ViewModels.Messager.MessageToken.ContentsMaskUpload);
            });
        }

        private void PanAndZoomCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                // A right press stores the cursor mapped back through the inverse canvas
                // transform, which gives the position in untransformed canvas coordinates.
                m_Canvas.InitialMousePosition = m_Canvas.MTransform.Inverse.Transform(e.GetPosition(this));
            }

            var source = (UIElement)e.Source;
            if (e.ChangedButton == MouseButton.Left)
            {
                // A left press starts a drag in the selector tool, or on a polygon whatever tool
                // is active.
                if (toolBar.SelectTools == SelectTools.Selector || source is CubicBezierPolygon)
                {
                    // Only direct canvas children become the selected element; Dragging is still
                    // set for other presses.
                    if (m_Canvas.Children.Contains(source))
                    {
                        m_Canvas.SelectedElement = source;
                        Point pos = Mouse.GetPosition(this);
                        // The cursor is divided by the view scale to get canvas units.
                        // DraggingDelta is the top-left minus the cursor: with left 100 and cursor
                        // 130 it is -30, so moving the cursor to 180 places the left edge at 150
                        // and keeps the grab point under the cursor.
                        pos.X /= m_ViewModel.ScaleX;
                        pos.Y /= m_ViewModel.ScaleY;
                        double left = Canvas.GetLeft(m_Canvas.SelectedElement);
                        double top = Canvas.GetTop(m_Canvas.SelectedElement);
                        Point p = new Point(left, top);
                        m_Canvas.DraggingDelta = p - pos;
                    }
                    m_Canvas.Dragging = true;
                }
            }
        }

        private void PanAndZoomCanvas_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Moving is set only in MouseMove, so an upload is posted only after a real drag, and
            // only when a shape was picked through Shape_MouseLeftButtonDown.
            m_Canvas.SelectedElement?.ReleaseMouseCapture();
            m_Canvas.Dragging = false;
            m_Canvas.SelectedElement = null;

            if (m_Canvas.Moving)
            {
                if (m_currentSeletedUIelement != null)
                {
                    UpdateMask();
                }
                m_Canvas.Moving = false;
            }
        }

        private void PanAndZoomCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_Canvas.Dragging && e.LeftButton == MouseButtonState.Pressed)
            {
                double curx = Mouse.GetPosition(this).X / m_ViewModel.ScaleX;
                double cury = Mouse.GetPosition(this).Y / m_ViewModel.ScaleY;
                // Thumb senders are excluded here; anchor and handle drags go through their own
                // Thumb handlers.
                if (m_Canvas.SelectedElement != null && (sender is not Thumb))
                {
                    double canvasleft = curx + m_Canvas.DraggingDelta.X;
                    double canvastop = cury + m_Canvas.DraggingDelta.Y;
                    // CheckIsOutSide takes the proposed position by ref, so it can adjust it
                    // before any of it is used.
                    CheckIsOutSide((FrameworkElement)m_Canvas.SelectedElement, ref canvasleft, ref canvastop);
                    m_Canvas.Moving = true;

                    // Looks up the element's key by reverse search on value; only elements
                    // registered in m_uiDictionary are moved, and their anchor points carry that
                    // key as Tag.
                    List<KeyValuePair<string, UIElement>> elements = m_uiDictionary.Where(q => q.Value == m_Canvas.SelectedElement).ToList();
                    if (elements.Count > 0)
                    {
                        string key = elements.FirstOrDefault().Key;
                        var anchorPoints = m_anchorPoints.Where(c => c.Tag == key).ToList();
                        // The old position is read before the element is moved at the end, so each
                        // anchor keeps its offset: with old left 100, anchor 150 and new left 120,
                        // the anchor goes to 170.
                        double oldX = Canvas.GetLeft(m_Canvas.SelectedElement);
                        double oldY = Canvas.GetTop(m_Canvas.SelectedElement);
                        foreach (var point in anchorPoints)
                        {
                            point.X = canvasleft + point.X - oldX;
                            point.Y = canvastop + point.Y - oldY;
                            point.Move();
                        }
                        if (m_BlendPoint.IsVisibility)
                        {
                            // The blend outline and blend point move by the same delta as the
                            // element.
                            Canvas.SetLeft(m_BlendBorder, canvasleft + m_BlendPoint.X - oldX);
                            Canvas.SetTop(m_BlendBorder, canvastop + m_BlendPoint.Y - oldY);
                            m_BlendPoint.X = canvasleft + m_BlendPoint.X - oldX;
                            m_BlendPoint.Y = canvastop + m_BlendPoint.Y - oldY;
                            m_BlendPoint.Move();
                        }

                        if (m_Canvas.SelectedElement is Image)
                        {
                            // The image outline sits outward by border thickness divided by view
                            // scale; thickness 2 at scale 2 shifts it by 1 unit.
                            Canvas.SetLeft(m_currentBorder, canvasleft - m_borderThickness / m_ViewModel.Scale);
                            Canvas.SetTop(m_currentBorder, canvastop - m_borderThickness / m_ViewModel.Scale);
                        }
                        else if (m_Canvas.SelectedElement is CubicBezierPolygon)
                        {
                            Canvas.SetLeft(m_currentBezierBorder, canvasleft);
                            Canvas.SetTop(m_currentBezierBorder, canvastop);
                        }
                        else
                        {
                            Canvas.SetLeft(m_currentBorder, canvasleft);
                            Canvas.SetTop(m_currentBorder, canvastop);
                        }
                        // The element moves last, so the oldX/oldY reads above still saw its
                        // previous position.
                        Canvas.SetLeft(m_Canvas.SelectedElement, canvasleft);
                        Canvas.SetTop(m_Canvas.SelectedElement, canvastop);
                    }
                }
            }
        }

        /// <summary>
        /// Does the same move as a drag, but from a relative offset (x, y) instead of the cursor;
        /// null returns at once.
        /// </summary>
        private void MoveElement(UIElement element, double x, double y)
        {
            if (element == null)
                return;
            List<KeyValuePair<string, UIElement>> elements = m_uiDictionary.Where(q => q.Value == element).ToList();
            if (elements.Count > 0)
            {
                string key = elements.FirstOrDefault().Key;
                var anchorPoints = m_anchorPoints.Where(c => c.Tag == key).ToList();
                double oldX = Canvas.GetLeft(element);
                double oldY = Canvas.GetTop(element);
                // New position = old + offset, e.g. old left 50 with x = -5 gives 45, before
                // CheckIsOutSide runs.
                double newx = x + oldX;
                double newy = y + oldY;
                CheckIsOutSide((FrameworkElement)element, ref newx, ref newy);
                foreach (var point in anchorPoints)
                {
                    point.X = newx + point.X - oldX;
                    point.Y = newy + point.Y - oldY;
                    point.Move();
                }
                if (m_BlendPoint.IsVisibility)
                {
                    Canvas.SetLeft(m_BlendBorder, newx + m_BlendPoint.X - oldX);
                    Canvas.SetTop(m_BlendBorder, newy + m_BlendPoint.Y - oldY);
                    m_BlendPoint.X = newx + m_BlendPoint.X - oldX;
                    m_BlendPoint.Y = newy + m_BlendPoint.Y - oldY;
                    m_BlendPoint.Move();
                }

                if (element is Image)
                {
                    Canvas.SetLeft(m_currentBorder, newx - m_borderThickness / m_ViewModel.Scale);
                    Canvas.SetTop(m_currentBorder, newy - m_borderThickness / m_ViewModel.Scale);
                }
                else if (element is CubicBezierPolygon)
                {
                    Canvas.SetLeft(m_currentBezierBorder, newx);
                    Canvas.SetTop(m_currentBezierBorder, newy);
                }
                else
                {
                    Canvas.SetLeft(m_currentBorder, newx);
                    Canvas.SetTop(m_currentBorder, newy);
                }
                Canvas.SetLeft(element, newx);
                Canvas.SetTop(element, newy);
            }
        }

        private void PanAndZoomCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var zoomfactor = m_Canvas.ZoomFactor;
            // Zoom limits: a zoom-in is refused when Scale × factor exceeds 2, and a zoom-out when
            // Scale ÷ factor drops below 0.5. With factor 1.1 and Scale 1.9, 2.09 > 2 blocks it.
            if (m_Canvas.Scale * m_Canvas.ZoomFactor > 2 && e.Delta > 0)
                return;
            if (m_Canvas.Scale / m_Canvas.ZoomFactor < 0.5 && e.Delta < 0)
                return;

            // A negative wheel delta uses the reciprocal factor, so one notch up and one notch
            // down cancel out.
            if (e.Delta < 0)
                zoomfactor = 1 / zoomfactor;

            Point position = e.GetPosition(this);
            Matrix matrix = m_Canvas.MTransform.Matrix;
            // Scaling about the cursor keeps the point under it fixed on screen.
            matrix.ScaleAt(zoomfactor, zoomfactor, position.X, position.Y);
            m_Canvas.MTransform.Matrix = matrix;
            // Each child's Canvas.Left/Top is multiplied by the factor, and every child shares the
            // same MTransform instance; an unset Left or Top stays NaN.
            foreach (UIElement child in m_Canvas.Children)
            {
                var left = Canvas.GetLeft(child);
                var top = Canvas.GetTop(child);
                var newleft = left * zoomfactor;
                var newtop = top * zoomfactor;
                Canvas.SetLeft(child, newleft);
                Canvas.SetTop(child, newtop);
                child.RenderTransform = m_Canvas.MTransform;
            }
        }

        /// <summary>
        /// Builds the image's four corner anchor points from its Canvas position and Width/Height.
        /// Each is tagged with guid so the drag code can find them through that dictionary key.
        /// </summary>
        private void AddImageThumb(Image image, string guid)
        {
            double marleft = Canvas.GetLeft(image);
            double martop = Canvas.GetTop(image);
            int zIndex = Panel.GetZIndex(image);
            List<AnchorPoint> anchors = new List<AnchorPoint>();
            AnchorPoint anchor1 = new AnchorPoint(marleft, martop, AnchorPointType.NW, guid, zIndex, "");
            AnchorPoint anchor2 = new AnchorPoint(marleft + image.Width, martop, AnchorPointType.NE, guid, zIndex, "");
            AnchorPoint anchor3 = new AnchorPoint(marleft, martop + image.Height, AnchorPointType.SW, guid, zIndex, "");
            AnchorPoint anchor4 = new AnchorPoint(marleft + image.Width, martop + image.Height, AnchorPointType.SE, guid, zIndex, "");
            anchors.Add(anchor1);
            anchors.Add(anchor2);
            anchors.Add(anchor3);
            anchors.Add(anchor4);

            foreach (AnchorPoint commAnchor in anchors)
            {
                // Each thumb is drawn, hidden, added to the canvas and wired for drag and press,
                // then passed to ResetThumb.
                commAnchor.Draw();
                commAnchor.IsVisibility = false;
                m_Canvas.Children.Add(commAnchor.Thumb);

                commAnchor.Thumb.DragDelta += new DragDeltaEventHandler(Thumb_Image_DragDelta);
                commAnchor.Thumb.DragCompleted += Thumb_DragCompleted;
                commAnchor.Thumb.MouseMove += Thumb_MouseMove;
                commAnchor.Thumb.PreviewMouseLeftButtonDown += Thumb_Image_MouseLeftButtonDown;

                ResetThumb(commAnchor.Thumb);
            }
            // Added to the shared m_anchorPoints list, which ResetItem_Click clears along with the
            // thumbs.
            m_anchorPoints.AddRange(anchors);
        }
    }
}
