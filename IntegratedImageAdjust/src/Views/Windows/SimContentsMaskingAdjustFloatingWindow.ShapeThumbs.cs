/*
 * Provides the corner-handle (Thumb) behaviour for mask shapes on the window's canvas.
 * AddEllipseThumb creates four hidden corner anchors for an ellipse and wires them to the drag,
 * mouse-move, drag-completed and press handlers defined here. A press selects the anchor whose key
 * matches the thumb's DataContext. For a Bezier-enabled anchor, the press also places the two
 * shared handle points and guide lines from the polygon's control points, and the active toolbar
 * tool may then enable Bezier, add a point or remove one. Drag deltas resize the ellipse or image
 * stored in m_uiDictionary under the anchor's Tag, keeping its edges inside the grid container
 * area centred in the canvas, and then resize its selection border. When a Selector drag that
 * actually moved finishes, the gradation ratio is broadcast if the blend border is visible, and
 * the mask is updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Win32;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// SimContentsMaskingAdjustFloatingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SimContentsMaskingAdjustFloatingWindow : Window
    {
        /// <summary>
        /// Builds the four corner anchors from the ellipse's Canvas position and size. For example,
        /// an ellipse at (10, 20) sized 100×50 gets NW (10,20), NE (110,20), SW (10,70) and SE
        /// (110,70). All four receive the same guid and zindex.
        /// </summary>
        private void AddEllipseThumb(Ellipse ellipse, string guid, int zindex)
        {
            var x = Canvas.GetLeft(ellipse);
            var y = Canvas.GetTop(ellipse);
            var anchors = new List<AnchorPoint>();
            var anchorPointNW = new AnchorPoint(x, y, AnchorPointType.NW, guid, zindex);
            var anchorPointNE = new AnchorPoint(x + ellipse.Width, y, AnchorPointType.NE, guid, zindex);
            var anchorPointSW = new AnchorPoint(x, y + ellipse.Height, AnchorPointType.SW, guid, zindex);
            var anchorPointSE = new AnchorPoint(x + ellipse.Width, y + ellipse.Height, AnchorPointType.SE, guid, zindex);

            // The list order NW, NE, SW, SE is also the order in which they are appended to
            // m_anchorPoints.
            anchors.Add(anchorPointNW); anchors.Add(anchorPointNE); anchors.Add(anchorPointSW); anchors.Add(anchorPointSE);

            foreach (var anchor in anchors)
            {
                // Each thumb is drawn and hidden before it joins the canvas. The press handler is
                // attached to PreviewMouseLeftButtonDown, so it runs in the tunnelling phase,
                // before the Thumb handles the press itself.
                anchor.Draw();
                anchor.IsVisibility = false;
                m_Canvas.Children.Add(anchor.Thumb);
                anchor.Thumb.DragDelta += Thumb_Ellipse_DragDelta;
                anchor.Thumb.MouseMove += Thumb_MouseMove;
                anchor.Thumb.DragCompleted += Thumb_DragCompleted;
                anchor.Thumb.PreviewMouseLeftButtonDown += Thumb_Ellipse_MouseLeftButtonDown;
                ResetThumb(anchor.Thumb);
            }
            // Only after this do the key and Tag lookups in the handlers below find these anchors.
            m_anchorPoints.AddRange(anchors);
        }

        /// <summary>
        /// Common press handler, reached directly or through the ellipse and image wrappers. It
        /// records the pressed thumb, clears selection on every anchor and the blend point, and
        /// hides the Bezier guide lines before deciding what was hit.
        /// </summary>
        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var thumb = (Thumb)sender;
            m_currentSeletedUIelement = thumb;

            foreach (var anchor in m_anchorPoints)
            {
                anchor.IsSelected = false;
            }
            m_BlendPoint.IsSelected = false;

            SetBezierLineVisibility(false);

            // The blend point's thumb is checked here and the method returns, so the key lookup
            // below never runs for it.
            if (thumb == m_BlendPoint.Thumb)
            {
                m_BlendPoint.IsSelected = true;
                return;
            }

            // Single() requires exactly one anchor whose Key equals the thumb's DataContext text;
            // zero or several matches throw.
            m_currentAnchorPoint = (from o in m_anchorPoints
                                    where o.Key == thumb.DataContext.ToString()
                                    select o).Single();
            m_currentAnchorPoint.IsSelected = true;

            if (m_currentAnchorPoint.IsEnableBezier)
            {
                // index is the anchor's position among all anchors sharing its Tag, in
                // m_anchorPoints order. It selects the anchor's two control points below.
                var index = (from p in m_anchorPoints where p.Tag == m_currentAnchorPoint.Tag select p).ToList().IndexOf(m_currentAnchorPoint);
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;

                if(m_currentpolygon != null)
                {
                    // Control points are held relative to the polygon's Canvas position. Adding
                    // offsetX/offsetY gives canvas coordinates for the handle points, and
                    // subtracting them converts back when storing.
                    var offsetX = Canvas.GetLeft(m_currentpolygon);
                    var offsetY = Canvas.GetTop(m_currentpolygon);

                    Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
                    Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);

                    var movedCount = 0;
                    // Control points come two per vertex, and point 2*index is the first handle;
                    // for example, vertex 2 uses control point 4.
                    m_BezierPoint1.X = m_currentpolygon.ContrlPointCollection[2 * index].X + offsetX;
                    m_BezierPoint1.Y = m_currentpolygon.ContrlPointCollection[2 * index].Y + offsetY;
                    m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
                    // CheckIsOutSide's result is added to movedCount. The handle's current X/Y are
                    // then written back to the collection in polygon-local coordinates.
                    movedCount += CheckIsOutSide(m_BezierPoint1);
                    m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_BezierPoint1.X - offsetX, m_BezierPoint1.Y - offsetY);

                    m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint2.Tag = m_currentAnchorPoint.Key;

                    // The second handle is the control point just before 2*index, wrapping to the
                    // last one for the first vertex. For example, with 6 control points, vertex 0
                    // uses 0 and 5, while vertex 2 uses 4 and 3.
                    if (index == 0)
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + offsetX;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + offsetY;
                        movedCount += CheckIsOutSide(m_BezierPoint2);
                        m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_BezierPoint2.X - offsetX, m_BezierPoint2.Y - offsetY);
                    }
                    else
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[(2 * index) - 1].X + offsetX;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[(2 * index) - 1].Y + offsetY;
                        movedCount += CheckIsOutSide(m_BezierPoint2);
                        m_currentpolygon.ContrlPointCollection[(2 * index) - 1] = new Point(m_BezierPoint2.X - offsetX, m_BezierPoint2.Y - offsetY);
                    }

                    // Each guide line runs from one handle to the selected anchor itself.
                    m_BezierLine1.X1 = m_BezierPoint1.X;
                    m_BezierLine1.Y1 = m_BezierPoint1.Y;
                    m_BezierLine1.X2 = m_currentAnchorPoint.X;
                    m_BezierLine1.Y2 = m_currentAnchorPoint.Y;

                    m_BezierLine2.X1 = m_BezierPoint2.X;
                    m_BezierLine2.Y1 = m_BezierPoint2.Y;
                    m_BezierLine2.X2 = m_currentAnchorPoint.X;
                    m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

                    m_BezierPoint1.IsSelected = false;
                    m_BezierPoint2.IsSelected = false;


                    // The border is given the polygon's point and control-point collections, and
                    // both are refreshed with the handle positions written above.
                    m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                    m_currentBezierBorder.Refresh(true);
                    m_currentpolygon.Refresh(true);

                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();
                    SetBezierLineVisibility(true);

                    // The mask is rebuilt on press only when CheckIsOutSide reported at least one
                    // handle.
                    if(movedCount > 0)
                    {
                        UpdateMask();
                    }
                }
                else
                {
                    // When the Tag maps to no CubicBezierPolygon, the problem is logged as an
                    // error instead of escaping. The press then continues into the tool handling
                    // below.
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }              
            }

            // Tool actions run after the selection above. The ellipse and image wrappers set the
            // Selector tool before calling this method, so presses routed through them never take
            // these branches.
            if (toolBar.SelectTools == SelectTools.Bezier)
            {
                // The Bezier tool enables Bezier only on a polygon anchor that does not have it
                // yet.
                if (!m_currentAnchorPoint.IsEnableBezier && m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) && m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                {
                    Thumb_EnbaleBezier_Click(m_currentAnchorPoint, null);
                }
            }
            else if (toolBar.SelectTools == SelectTools.Add)
            {
                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) && m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                {
                    // Add receives the current anchor as sender, while Remove below is called with
                    // null for both arguments.
                    Thumb_Add_Click(m_currentAnchorPoint, null);
                }
            }
            else if (toolBar.SelectTools == SelectTools.Subtract)
            {
                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) && m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                {
                    Thumb_Remove_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Shows the anchor's own cursor while the pointer moves over its thumb, using the same
        /// Single() key match as the press handler.
        /// </summary>
        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            var thumb = (Thumb)sender;
            var anchor = (from o in m_anchorPoints where o.Key == thumb.DataContext.ToString() select o).Single();

            if (anchor != null)
            {
                Mouse.SetCursor(anchor.Cursor);
            }
        }

        /// <summary>
        /// Resizes the ellipse that owns the dragged corner; it does nothing unless the Selector
        /// tool is active.
        /// </summary>
        private void Thumb_Ellipse_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                var thumb = (Thumb)sender;
                var anchor = (from o in m_anchorPoints where o.Key == thumb.DataContext.ToString() select o).Single();
                m_currentellipse = (Ellipse)m_uiDictionary[anchor.Tag];
                var thumbPoints = (from c in m_anchorPoints where c.Tag == anchor.Tag select c).ToList();
                // x and y are read once, so every bound check below compares against the ellipse's
                // position at the start of this delta.
                var x = Canvas.GetLeft(m_currentellipse);
                var y = Canvas.GetTop(m_currentellipse);
                //Xのみとる
                var H = (int)e.HorizontalChange;
                //Yのみとる
                var V = (int)e.VerticalChange;

                //Xの増え幅
                var increaseX = (double)H;
                //Yの増え幅
                var increaseY = (double)V;

                // The deltas above are truncated toward zero, e.g. 3.7 becomes 3 and -2.9 becomes
                // -2. The top corners move the top edge. The new top must lie in [(canvasH -
                // gridH)/2, canvasH - (canvasH - gridH)/2], which is [200, 800] for a 1000-high
                // canvas and a 600-high grid, and the height must stay positive.
                if (anchor.AnchorPointType == AnchorPointType.NW || anchor.AnchorPointType == AnchorPointType.NE)
                {
                    if (y + increaseY >= (_canvas.Height - gridContainer.Height) / 2 && y + increaseY <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 && (m_currentellipse.Height - increaseY > 0))
                    {
                        m_currentellipse.Height = m_currentellipse.Height - increaseY;
                        // The new top is the dragged thumb's top plus the change plus half the
                        // anchor height, i.e. the thumb's centre after the move. Both top-row
                        // thumbs are then shifted by the same change.
                        Canvas.SetTop(m_currentellipse, Canvas.GetTop(thumb) + increaseY + anchor.Height / 2);

                        for (int index = 0; index < thumbPoints.Count; index++)
                        {
                            if (thumbPoints[index].AnchorPointType == AnchorPointType.NW || thumbPoints[index].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetTop(thumbPoints[index].Thumb, Canvas.GetTop(thumbPoints[index].Thumb) + increaseY);
                            }
                        }
                    }
                }

                // The left corners apply the same rules horizontally. Each axis is checked on its
                // own, so one axis of a corner drag can take effect while the other is rejected.
                if (anchor.AnchorPointType == AnchorPointType.NW || anchor.AnchorPointType == AnchorPointType.SW)
                {
                    if (x + increaseX >= (_canvas.Width - gridContainer.Width) / 2 && x + increaseX <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 && (m_currentellipse.Width - increaseX > 0))
                    {
                        m_currentellipse.Width = m_currentellipse.Width - increaseX;
                        Canvas.SetLeft(m_currentellipse, Canvas.GetLeft(thumb) + increaseX + anchor.Width / 2);
                        for (int index = 0; index < thumbPoints.Count; index++)
                        {
                            if (thumbPoints[index].AnchorPointType == AnchorPointType.NW || thumbPoints[index].AnchorPointType == AnchorPointType.SW)
                            {
                                Canvas.SetLeft(thumbPoints[index].Thumb, Canvas.GetLeft(thumbPoints[index].Thumb) + increaseX);
                            }
                        }
                    }
                }

                // The bottom corners change only the height, leaving the top where it is. The
                // bottom edge y + height + change must stay inside the same band.
                if (anchor.AnchorPointType == AnchorPointType.SE || anchor.AnchorPointType == AnchorPointType.SW)
                {
                    if (y + m_currentellipse.Height + increaseY >= (_canvas.Height - gridContainer.Height) / 2 && y + m_currentellipse.Height + increaseY <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 && (m_currentellipse.Height + increaseY > 0))
                    {
                        m_currentellipse.Height = m_currentellipse.Height + increaseY;
                        for (int index = 0; index < thumbPoints.Count; index++)
                        {
                            if (thumbPoints[index].AnchorPointType == AnchorPointType.SW || thumbPoints[index].AnchorPointType == AnchorPointType.SE)
                            {
                                Canvas.SetTop(thumbPoints[index].Thumb, Canvas.GetTop(thumbPoints[index].Thumb) + increaseY);
                            }
                        }

                    }
                }

                // The right corners change only the width, with the right edge y kept inside the
                // horizontal band.
                if (anchor.AnchorPointType == AnchorPointType.SE || anchor.AnchorPointType == AnchorPointType.NE)
                {
                    if (x + m_currentellipse.Width + increaseX >= (_canvas.Width - gridContainer.Width) / 2 && x + m_currentellipse.Width + increaseX <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 && (m_currentellipse.Width + increaseX > 0))
                    {
                        m_currentellipse.Width = m_currentellipse.Width + increaseX;
                        for (int index = 0; index < thumbPoints.Count; index++)
                        {
                            if (thumbPoints[index].AnchorPointType == AnchorPointType.SE || thumbPoints[index].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetLeft(thumbPoints[index].Thumb, Canvas.GetLeft(thumbPoints[index].Thumb) + increaseX);
                            }
                        }
                    }

                }

                // The selection border surrounds the ellipse with m_borderThickness on every side.
                // For example, thickness 3 around a 100-wide ellipse gives a width of 106, with
                // the border placed 3 to the left.
                m_currentBorder.Width = m_currentellipse.Width + 2 * m_borderThickness;
                m_currentBorder.Height = m_currentellipse.Height + 2 * m_borderThickness;
                Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentellipse) - m_borderThickness);
                Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentellipse) - m_borderThickness);

                // UpdateLocation runs on all four anchors of the shape, including those the drag
                // did not move.
                foreach (var thumbPoint in thumbPoints)
                {
                    thumbPoint.UpdateLocation();
                }

                // While the blend point is visible, the ellipse's Tag text is sent with the
                // ContentsMaskGradationBorder token on every delta.
                if (m_BlendPoint.IsVisibility)
                {
                    var guid = m_currentellipse.Tag.ToString();
                    if (guid != null)
                    {
                        WeakReferenceMessenger.Default.Send(guid, MessageToken.ContentsMaskGradationBorder);
                    }
                }
                
            }
        }

        /// <summary>
        /// Pressing an ellipse corner forces the Selector tool and then runs the common press
        /// logic.
        /// </summary>
        private void Thumb_Ellipse_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Applies the same corner-resize rules as the ellipse handler to the image stored under
        /// the anchor's Tag. Unlike the ellipse handler, it sends no gradation message.
        /// </summary>
        private void Thumb_Image_DragDelta(object sender, DragDeltaEventArgs e)
        {

            if (toolBar.SelectTools == SelectTools.Selector)
            {
                var thumb = (Thumb)sender;
                var anchor = (from o in m_anchorPoints where o.Key == thumb.DataContext.ToString() select o).Single();
                m_currentImage = (Image)m_uiDictionary[anchor.Tag];
                var thumbPoints = (from c in m_anchorPoints where c.Tag == anchor.Tag select c).ToList();
                var x = Canvas.GetLeft(m_currentImage);
                var y = Canvas.GetTop(m_currentImage);
                //Xのみとる
                var H = (int)e.HorizontalChange;
                //Yのみとる
                var V = (int)e.VerticalChange;

                //Xの増え幅
                var _H = (double)H;
                //Yの増え幅
                var _V = (double)V;

                if (anchor.AnchorPointType == AnchorPointType.NW || anchor.AnchorPointType == AnchorPointType.NE)
                {
                    if (y + _V >= (_canvas.Height - gridContainer.Height) / 2 && y + _V <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 && (m_currentImage.Height - _V > 0))
                    {
                        m_currentImage.Height = m_currentImage.Height - _V;
                        Canvas.SetTop(m_currentImage, Canvas.GetTop(thumb) + _V + anchor.Height / 2);

                        for (int index = 0; index < thumbPoints.Count; index++)
                        {
                            if (thumbPoints[index].AnchorPointType == AnchorPointType.NW || thumbPoints[index].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetTop(thumbPoints[index].Thumb, Canvas.GetTop(thumbPoints[index].Thumb) + _V);
                            }
                        }
                    }
                }

                if (anchor.AnchorPointType == AnchorPointType.NW || anchor.AnchorPointType == AnchorPointType.SW)
                {
                    if (x + _H >= (_canvas.Width - gridContainer.Width) / 2 && x + _H <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 && (m_currentImage.Width - _H > 0))
                    {
                        m_currentImage.Width = m_currentImage.Width - _H;
                        Canvas.SetLeft(m_currentImage, Canvas.GetLeft(thumb) + _H + anchor.Width / 2);
                        for (int index = 0; index < thumbPoints.Count; index++)
                        {
                            if (thumbPoints[index].AnchorPointType == AnchorPointType.NW || thumbPoints[index].AnchorPointType == AnchorPointType.SW)
                            {
                                Canvas.SetLeft(thumbPoints[index].Thumb, Canvas.GetLeft(thumbPoints[index].Thumb) + _H);
                            }
                        }
                    }
                }

                if (anchor.AnchorPointType == AnchorPointType.SE || anchor.AnchorPointType == AnchorPointType.SW)
                {
                    if (y + m_currentImage.Height + _V >= (_canvas.Height - gridContainer.Height) / 2 && y + m_currentImage.Height + _V <= _canvas.Height - (_canvas.Height - gridContainer.Height) / 2 && (m_currentImage.Height + _V > 0))
                    {
                        m_currentImage.Height = m_currentImage.Height + _V;
                        for (int index = 0; index < thumbPoints.Count; index++)
                        {
                            if (thumbPoints[index].AnchorPointType == AnchorPointType.SW || thumbPoints[index].AnchorPointType == AnchorPointType.SE)
                            {
                                Canvas.SetTop(thumbPoints[index].Thumb, Canvas.GetTop(thumbPoints[index].Thumb) + _V);
                            }
                        }

                    }
                }

                if (anchor.AnchorPointType == AnchorPointType.SE || anchor.AnchorPointType == AnchorPointType.NE)
                {
                    if (x + m_currentImage.Width + _H >= (_canvas.Width - gridContainer.Width) / 2 && x + m_currentImage.Width + _H <= _canvas.Width - (_canvas.Width - gridContainer.Width) / 2 && (m_currentImage.Width + _H > 0))
                    {
                        m_currentImage.Width = m_currentImage.Width + _H;
                        for (int index = 0; index < thumbPoints.Count; index++)
                        {
                            if (thumbPoints[index].AnchorPointType == AnchorPointType.SE || thumbPoints[index].AnchorPointType == AnchorPointType.NE)
                            {
                                Canvas.SetLeft(thumbPoints[index].Thumb, Canvas.GetLeft(thumbPoints[index].Thumb) + _H);
                            }
                        }
                    }

                }

                // Here the border margin is divided by the view model's Scale. For example,
                // thickness 4 at Scale 2 adds 2 on each side, so the width grows by 4.
                m_currentBorder.Width = m_currentImage.Width + 2 * m_borderThickness / m_ViewModel.Scale;
                m_currentBorder.Height = m_currentImage.Height + 2 * m_borderThickness / m_ViewModel.Scale;
                Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentImage) - m_borderThickness / m_ViewModel.Scale);
                Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentImage) - m_borderThickness / m_ViewModel.Scale);

                foreach (var thumbPoint in thumbPoints)
                {
                    thumbPoint.UpdateLocation();
                }
            }
        }

        /// <summary>
        /// Forces the Selector tool, as the ellipse wrapper does, before running the common press
        /// logic.
        /// </summary>
        private void Thumb_Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            toolBar.SelectTools = SelectTools.Selector;
            Thumb_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Runs when a drag ends on any thumb it is registered on. It acts only under the Selector
        /// tool, and only if the drag's total change is non-zero.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (toolBar.SelectTools == SelectTools.Selector)
            {
                if (e.HorizontalChange != 0 || e.VerticalChange != 0)
                {
                    if (m_BlendBorder.Visibility == Visibility.Visible)
                    {
                        // The value sent is the blend border's width as a fraction of
                        // m_BlendMaxWidth; for example, 50 of 200 sends "0.25".
                        var gradatiopn = m_BlendBorder.Width / m_BlendMaxWidth;
                        WeakReferenceMessenger.Default.Send(gradatiopn.ToString(), MessageToken.ContentsMaskGradation);
                    }
                    // The mask is rebuilt once per completed drag rather than on every DragDelta.
                    UpdateMask();
                }
            }
        }

    }
}
