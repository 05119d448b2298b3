/*
 * Handles pointer editing on the masking canvas: dragging a selected shape, zooming with the mouse
 * wheel, and the corner thumbs used to reshape shapes. A drag and a programmatic move both shift
 * the shape by one adjusted step. They also shift the anchor points that share its dictionary key,
 * the blend marker while it is visible, and the selection border, so all of these stay aligned.
 * Thumbs are built per image or ellipse as four corner anchor points tagged with the shape guid
 * and collected in m_anchorPoints. An anchor's position among same-tag entries in that list
 * decides which Bezier control points it owns. Masks are rebuilt through UpdateMask and
 * UpdateSeletecdMask after drag steps and thumb interactions.
 */
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels.Pages.Object.Device;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using WpfUi = Wpf.Ui.Controls;
using MediaColor = System.Windows.Media.Color;
using Point = System.Windows.Point;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseWheelEventArgs = System.Windows.Input.MouseWheelEventArgs;
using System.Collections.Generic;
using Border = System.Windows.Controls.Border;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimMaskingAdjustPanel : WpfUi.UiPage
    {
        #region Thumb Event
        /// <summary>
        /// Runs while the canvas reports a drag and the left button is held. It turns the pointer
        /// step since the last event into a new Left/Top for the selected shape and carries every
        /// attached helper along by the same step. PrePos is refreshed on each such event, even
        /// when the sender is a Thumb, so a later shape drag measures its step from the latest
        /// pointer position.
        /// </summary>
        private void PanAndZoomCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_Canvas.Dragging && e.LeftButton == MouseButtonState.Pressed)
            {
                // Dividing by the view model scale measures the step in canvas units rather than
                // screen pixels; for example with ScaleX 2 a 10 pixel pointer move becomes a 5
                // unit step.
                double x = Mouse.GetPosition(this).X / m_ViewModel.ScaleX;
                double y = Mouse.GetPosition(this).Y / m_ViewModel.ScaleY;

                if (m_Canvas.SelectedElement != null)
                {
                    // Thumbs have their own DragDelta handlers, so only a drag on the shape itself
                    // moves it here, while PrePos below still tracks the pointer.
                    if (!(sender is Thumb))
                    {
                        // Left/Top are read before any change, and every helper below is shifted
                        // by the difference between these and the new values.
                        double leftValue = Canvas.GetLeft(m_Canvas.SelectedElement);
                        double topValue = Canvas.GetTop(m_Canvas.SelectedElement);
                        double actleftValue = 0;
                        double acttopValue = 0;
                        // The screen step is rotated into the shape's unflipped frame. With PrePos
                        // (10,10) and pointer (12,15), dx is 2 and dy is 5. Angle 0 gives Left+2,
                        // Top+5; 90 gives Left+5, Top-2; 180 gives Left-2, Top-5; 270 gives
                        // Left-5, Top+2. Any other angle uses the 0 mapping.
                        switch (m_ViewModel.FlipAngle)
                        {
                            case 0:
                            default:
                                actleftValue = leftValue + x - m_Canvas.PrePos.X;
                                acttopValue = topValue + y - m_Canvas.PrePos.Y;
                                break;
                            case 90:
                                actleftValue = leftValue + y - m_Canvas.PrePos.Y;
                                acttopValue = topValue - (x - m_Canvas.PrePos.X);
                                break;
                            case 180:
                                actleftValue = leftValue - (x - m_Canvas.PrePos.X);
                                acttopValue = topValue - (y - m_Canvas.PrePos.Y);
                                break;
                            case 270:
                                actleftValue = leftValue - (y - m_Canvas.PrePos.Y);
                                acttopValue = topValue + x - m_Canvas.PrePos.X;
                                break;
                        }

                        // The position is adjusted before helpers move, so anchors and borders are
                        // shifted by the adjusted step (actleftValue - leftValue), not by the raw
                        // pointer step.
                        CheckIsOutSide((FrameworkElement)m_Canvas.SelectedElement, ref actleftValue, ref acttopValue);
                        // Set before the dictionary lookup, so it becomes true even when the
                        // selected element has no entry and nothing moves.
                        m_Canvas.Moving = true;

                        //Blendの検証を行うため、場所を移動させているEllipse,ImageよっEllipseでなくてよいもの除き、Tag同一性を判断
                        var list = m_uiDictionary.Where(q => q.Value == m_Canvas.SelectedElement).ToList();
                        //同一性判断
                        if (list.Count > 0)
                        {
                            //選択されているElllipseのX軸y軸をApointにセット
                            string key = list.FirstOrDefault().Key;
                            // Each anchor tagged with the shape's key keeps its offset from the
                            // shape's corner; e.g. Left 100 moved to 103 shifts an anchor at X 150
                            // to 153.
                            foreach (AnchorPoint anchorPoint in m_anchorPoints.Where(c => c.Tag == key).ToList())
                            {
                                anchorPoint.X = actleftValue + anchorPoint.X - leftValue;
                                anchorPoint.Y = acttopValue + anchorPoint.Y - topValue;
                                anchorPoint.Move();
                            };
                            // The blend marker and its border follow the shape only while the
                            // marker is visible; its old X/Y are used for the border before being
                            // overwritten, so both get the same new position.
                            if (m_BlendPoint.IsVisibility)
                            {
                                Canvas.SetLeft(m_BlendBorder, actleftValue + m_BlendPoint.X - leftValue);
                                Canvas.SetTop(m_BlendBorder, acttopValue + m_BlendPoint.Y - topValue);
                                m_BlendPoint.X = actleftValue + m_BlendPoint.X - leftValue;
                                m_BlendPoint.Y = acttopValue + m_BlendPoint.Y - topValue;
                                m_BlendPoint.Move();
                            }

                            //Image,Ellipse,Rectangleにかかわらず、移動
                            if (m_Canvas.SelectedElement is System.Windows.Controls.Image)
                            {
                                // Every angle places the border the same way. For an image, the
                                // border sits up and left by m_borderThickness divided by the view
                                // scale; e.g. thickness 4 at Scale 2 gives an offset of 2.
                                switch (m_ViewModel.FlipAngle)
                                {
                                    case 90:
                                        Canvas.SetLeft(m_currentBorder, actleftValue - (m_borderThickness / m_ViewModel.Scale));
                                        Canvas.SetTop(m_currentBorder, acttopValue - (m_borderThickness / m_ViewModel.Scale));
                                        break;
                                    case 180:
                                        Canvas.SetLeft(m_currentBorder, actleftValue - (m_borderThickness / m_ViewModel.Scale));
                                        Canvas.SetTop(m_currentBorder, acttopValue - (m_borderThickness / m_ViewModel.Scale));
                                        break;
                                    case 270:
                                        Canvas.SetLeft(m_currentBorder, actleftValue - (m_borderThickness / m_ViewModel.Scale));
                                        Canvas.SetTop(m_currentBorder, acttopValue - (m_borderThickness / m_ViewModel.Scale));
                                        break;
                                    default:
                                        Canvas.SetLeft(m_currentBorder, actleftValue - (m_borderThickness / m_ViewModel.Scale));
                                        Canvas.SetTop(m_currentBorder, acttopValue - (m_borderThickness / m_ViewModel.Scale));
                                        break;
                                }
                            }
                            else if (m_Canvas.SelectedElement is CubicBezierPolygon)
                            {
                                // A Bezier polygon has its own border object, placed exactly at
                                // the polygon's new position for every angle.
                                switch (m_ViewModel.FlipAngle)
                                {
                                    case 90:
                                        Canvas.SetLeft(m_currentBezierBorder, actleftValue);
                                        Canvas.SetTop(m_currentBezierBorder, acttopValue);
                                        break;
                                    case 180:
                                        Canvas.SetLeft(m_currentBezierBorder, actleftValue);
                                        Canvas.SetTop(m_currentBezierBorder, acttopValue);
                                        break;
                                    case 270:
                                        Canvas.SetLeft(m_currentBezierBorder, actleftValue);
                                        Canvas.SetTop(m_currentBezierBorder, acttopValue);
                                        break;
                                    default:
                                        Canvas.SetLeft(m_currentBezierBorder, actleftValue);
                                        Canvas.SetTop(m_currentBezierBorder, acttopValue);
                                        break;
                                }

                            }
                            else
                            {
                                // Other shapes reuse m_currentBorder without the thickness offset
                                // that images get.
                                switch (m_ViewModel.FlipAngle)
                                {
                                    case 90:
                                        Canvas.SetLeft(m_currentBorder, actleftValue);
                                        Canvas.SetTop(m_currentBorder, acttopValue);
                                        break;
                                    case 180:
                                        Canvas.SetLeft(m_currentBorder, actleftValue);
                                        Canvas.SetTop(m_currentBorder, acttopValue);
                                        break;
                                    case 270:
                                        Canvas.SetLeft(m_currentBorder, actleftValue);
                                        Canvas.SetTop(m_currentBorder, acttopValue);
                                        break;
                                    default:
                                        Canvas.SetLeft(m_currentBorder, actleftValue);
                                        Canvas.SetTop(m_currentBorder, acttopValue);
                                        break;
                                }

                            }
                            //Image。Ellipse,Rectangleにかかわらず、移動
                            Canvas.SetLeft(m_Canvas.SelectedElement, actleftValue);
                            Canvas.SetTop(m_Canvas.SelectedElement, acttopValue);
                            // Masks are rebuilt on each drag step, and an empty tag is passed to
                            // the selected-mask refresh.
                            UpdateMask();
                            UpdateSeletecdMask("");
                        }
                    }
                }
                // Stored in canvas units, so the next event's step uses the same units as x and y.
                m_Canvas.PrePos = new Point(x, y);
            }
        }

        /// <summary>
        /// Moves a shape by a relative offset (x, y) in canvas units, following the drag steps but
        /// with no angle mapping and no mask rebuild. A null element, or one with no entry in
        /// m_uiDictionary, is ignored.
        /// </summary>
        private void MoveElement(UIElement element, double x, double y)
        {
            if (element == null) { return; }
            //Blendの検証を行うため、場所を移動させているUIElementよUIElementでなくてよいもの除き、Tag同一性を判断
            var list = m_uiDictionary.Where(q => q.Value == element).ToList();
            //同一性判断
            if (list.Count > 0)
            {

                string key = list.FirstOrDefault().Key;
                // The tagged anchors are gathered before any position changes.
                var anchorPoints = m_anchorPoints.Where(c => c.Tag == key).ToList();
                //選択されているElllipseのX軸y軸をApointにセット
                double leftValue = Canvas.GetLeft(element);
                double topValue = Canvas.GetTop(element);
                // Example: Left 100, Top 50 with offset (3, -2) asks for 103, 48, which
                // CheckIsOutSide may then adjust.
                double actleftValue = x + leftValue;
                double acttopValue = y + topValue;

                CheckIsOutSide((FrameworkElement)element, ref actleftValue, ref acttopValue);
                // Anchors move by the adjusted step, so a move that CheckIsOutSide fully cancels
                // leaves them in place.
                foreach (AnchorPoint anchorPoint in anchorPoints)
                {
                    anchorPoint.X = actleftValue + anchorPoint.X - leftValue;
                    anchorPoint.Y = acttopValue + anchorPoint.Y - topValue;
                    anchorPoint.Move();
                };

                //BlendElement移動
                if (m_BlendPoint.IsVisibility)
                {
                    Canvas.SetLeft(m_BlendBorder, actleftValue + m_BlendPoint.X - leftValue);
                    Canvas.SetTop(m_BlendBorder, acttopValue + m_BlendPoint.Y - topValue);
                    m_BlendPoint.X = actleftValue + m_BlendPoint.X - leftValue;
                    m_BlendPoint.Y = acttopValue + m_BlendPoint.Y - topValue;
                    m_BlendPoint.Move();
                }

                //Image,Ellipse,Rectangleにかかわらず、移動
                if (element is System.Windows.Controls.Image)
                {
                    // Border placement matches the drag handler. Images get the border offset by
                    // thickness over scale, Bezier polygons get their own border, and other shapes
                    // get m_currentBorder with no offset.
                    Canvas.SetLeft(m_currentBorder, actleftValue - (m_borderThickness / m_ViewModel.Scale));
                    Canvas.SetTop(m_currentBorder, acttopValue - (m_borderThickness / m_ViewModel.Scale));
                }
                else if (element is CubicBezierPolygon)
                {
                    Canvas.SetLeft(m_currentBezierBorder, actleftValue);
                    Canvas.SetTop(m_currentBezierBorder, acttopValue);

                }
                else
                {
                    Canvas.SetLeft(m_currentBorder, actleftValue);
                    Canvas.SetTop(m_currentBorder, acttopValue);
                }

                //Image。Ellipse,Rectangleにかかわらず、移動
                Canvas.SetLeft(element, actleftValue);
                Canvas.SetTop(element, acttopValue);
            }
        }

        /// <summary>
        /// Zooms around the pointer by ZoomFactor per wheel event, applying one shared transform to
        /// every child and scaling each child's Left/Top by the same factor.
        /// </summary>
        private void PanAndZoomCanvas_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scale = m_Canvas.ZoomFactor;
            // Zoom-in stops once one more step would pass 2, and zoom-out once one more step would
            // fall below 0.5. With ZoomFactor 1.1, Scale 1.9 gives 2.09, so zoom-in is ignored;
            // Scale 0.5 gives about 0.45, so zoom-out is ignored. Both checks read m_Canvas.Scale,
            // which this method does not change.
            if (m_Canvas.Scale * m_Canvas.ZoomFactor > 2 && e.Delta > 0)
            {
                return;
            }

            if (m_Canvas.Scale / m_Canvas.ZoomFactor < 0.5 && e.Delta < 0)
            {
                return;
            }

            // Only a negative Delta inverts the factor, so 1.1 becomes about 0.909 for zooming
            // out.
            if (e.Delta < 0)
            {
                scale = 1 / scale;
            }

            var absolute = e.GetPosition(this);
            // Matrix is a struct, so the copy is changed and then assigned back; scaling at the
            // pointer keeps the point under the cursor fixed.
            var resultMatrix = m_Canvas.MTransform.Matrix;
            resultMatrix.ScaleAt(scale, scale, absolute.X, absolute.Y);
            m_Canvas.MTransform.Matrix = resultMatrix;
            // A child with no Left or Top set returns NaN, and NaN stays NaN after scaling.
            foreach (UIElement child in m_Canvas.Children)
            {
                double x = Canvas.GetLeft(child);
                double y = Canvas.GetTop(child);

                //拡大|縮小値計算
                x *= scale;
                y *= scale;

                Canvas.SetLeft(child, x);
                Canvas.SetTop(child, y);

                // Every child shares the same transform instance, so a later change to
                // MTransform's matrix applies to all of them.
                child.RenderTransform = m_Canvas.MTransform;
            }
        }
        #endregion
        #region Thumb
        /// <summary>
        /// Builds the four corner anchor points of an image from its Canvas position and
        /// Width/Height, tags them with the shape guid, draws them at ZINDEX_THUMB and registers
        /// them.
        /// </summary>
        private void AddImageThumb(System.Windows.Controls.Image image, string guid)
        {
            double left = Canvas.GetLeft(image);
            double top = Canvas.GetTop(image);
            var index = Panel.GetZIndex(image);
            //四角形のドットを初期化する
            List<AnchorPoint> anchorPoints = new List<AnchorPoint>();
            AnchorPoint topLeftAnchor = new AnchorPoint(left, top, AnchorPointType.NW, guid, ZINDEX_THUMB, "");
            AnchorPoint topRightAnchor = new AnchorPoint(left + image.Width, top, AnchorPointType.NE, guid, ZINDEX_THUMB, "");
            AnchorPoint bottomLeftAnchor = new AnchorPoint(left, top + image.Height, AnchorPointType.SW, guid, ZINDEX_THUMB, "");
            AnchorPoint bottomRightAnchor = new AnchorPoint(left + image.Width, top + image.Height, AnchorPointType.SE, guid, ZINDEX_THUMB, "");

            // The order NW, NE, SW, SE is kept when the list is appended to m_anchorPoints, and
            // Thumb_MouseLeftButtonDown takes an anchor's index within its tag from that order.
            anchorPoints.Add(topLeftAnchor);
            anchorPoints.Add(topRightAnchor);
            anchorPoints.Add(bottomLeftAnchor);
            anchorPoints.Add(bottomRightAnchor);
            foreach (var item in anchorPoints)
            {
                // Each thumb starts hidden. It is added to the canvas and wired to the image drag
                // and press handlers plus the shared drag-completed and move handlers before
                // ResetThumb.
                item.Draw();
                item.IsVisibility = false;
                //マッピングはカーソルをドットの上に移動させる時、要らないイベントを処理する、
                m_Canvas.Children.Add(item.Thumb);
                item.Thumb.DragDelta += Thumb_Image_DragDelta;
                //ドラグぎ終わる場合、データ登録を行う
                item.Thumb.DragCompleted += Thumb_DragCompleted;
                item.Thumb.MouseMove += Thumb_MouseMove;
                item.Thumb.PreviewMouseLeftButtonDown += Thumb_Image_MouseLeftButtonDown;
                ResetThumb(item.Thumb);
            }
            // Appended only after all four are wired, so m_anchorPoints gains the whole set
            // together.
            m_anchorPoints.AddRange(anchorPoints);
        }

        /// <summary>
        /// Same steps as AddImageThumb, but with a caller-supplied z-index and the ellipse drag and
        /// press handlers.
        /// </summary>
        private void AddEllipseThumb(System.Windows.Shapes.Ellipse ellipse, string guid, int zindex)
        {
            double left = Canvas.GetLeft(ellipse);
            double top = Canvas.GetTop(ellipse);
            //四角形のドットを初期化する
            List<AnchorPoint> anchorPoints = new List<AnchorPoint>();
            AnchorPoint topLeftAnchor = new AnchorPoint(left, top, AnchorPointType.NW, guid, zindex, "");
            AnchorPoint topRightAnchor = new AnchorPoint(left + ellipse.Width, top, AnchorPointType.NE, guid, zindex, "");
            AnchorPoint bottomLeftAnchor = new AnchorPoint(left, top + ellipse.Height, AnchorPointType.SW, guid, zindex, "");
            AnchorPoint bottomRightAnchor = new AnchorPoint(left + ellipse.Width, top + ellipse.Height, AnchorPointType.SE, guid, zindex, "");

            anchorPoints.Add(topLeftAnchor);
            anchorPoints.Add(topRightAnchor);
            anchorPoints.Add(bottomLeftAnchor);
            anchorPoints.Add(bottomRightAnchor);
            foreach (var item in anchorPoints)
            {
                item.Draw();
                item.IsVisibility = false;
                //マッピングはカーソルをドットの上に移動させる時、要らないイベントを処理する、
                m_Canvas.Children.Add(item.Thumb);
                item.Thumb.DragDelta += Thumb_Ellipse_DragDelta;
                item.Thumb.MouseMove += Thumb_MouseMove;
                item.Thumb.DragCompleted += Thumb_DragCompleted;
                item.Thumb.PreviewMouseLeftButtonDown += Thumb_Ellipse_MouseLeftButtonDown;
                ResetThumb(item.Thumb);
            }
            m_anchorPoints.AddRange(anchorPoints);

        }

        /// <summary>
        /// Selects the pressed thumb. It clears every selection and hides the Bezier handle lines.
        /// Then it either selects the blend marker and stops, or selects the matching anchor, shows
        /// its Bezier handles if it has them, and applies the current toolbar tool.
        /// </summary>
        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            m_currentSeletedUIelement = thumb;
            // All anchors and the blend marker are deselected first, so only one item ends up
            // selected.
            foreach (var item in m_anchorPoints)
            {
                item.IsSelected = false;
            }
            m_BlendPoint.IsSelected = false;
            SetBezierLineVisibility(false);
            if (thumb == m_BlendPoint.Thumb)
            {
                m_BlendPoint.IsSelected = true;
                return;
            }
            //Bezierボタンと交互
            m_currentAnchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            m_currentAnchorPoint.IsSelected = true;

            if (m_currentAnchorPoint.IsEnableBezier)
            {
                //Tagリストのインデックスを設定
                var index = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                // The dictionary indexer throws if the tag is missing, and a shape that is not a
                // CubicBezierPolygon gives null, which is logged below.
                m_currentpolygon = m_uiDictionary[m_currentAnchorPoint.Tag] as CubicBezierPolygon;
                if (m_currentpolygon != null)
                {
                    var left = Canvas.GetLeft(m_currentpolygon);
                    var top = Canvas.GetTop(m_currentpolygon);
                    // Handle lines and handle points are drawn one level above the anchor, so they
                    // stack over it.
                    Panel.SetZIndex(m_BezierLine1, m_currentAnchorPoint.Zindex + 1);
                    Panel.SetZIndex(m_BezierLine2, m_currentAnchorPoint.Zindex + 1);
                    int count = 0;
                    //Bezier
                    m_BezierPoint1.X = m_currentpolygon.ContrlPointCollection[2 * index].X + left;
                    m_BezierPoint1.Y = m_currentpolygon.ContrlPointCollection[2 * index].Y + top;
                    m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
                    count += CheckIsOutSide(m_BezierPoint1);
                    m_currentpolygon.ContrlPointCollection[2 * index] = new Point(m_BezierPoint1.X - left, m_BezierPoint1.Y - top);

                    m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
                    m_BezierPoint2.Tag = m_currentAnchorPoint.Key;
                    // The first anchor wraps to the last control point for its second handle; e.g.
                    // with 8 control points, index 0 uses 0 and 7, and index 2 uses 4 and 3.
                    if (index == 0)
                    {

                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + left;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + top;
                        count += CheckIsOutSide(m_BezierPoint2);
                        m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(m_BezierPoint2.X - left, m_BezierPoint2.Y - top);
                    }
                    else
                    {
                        m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[2 * index - 1].X + left;
                        m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + top;
                        count += CheckIsOutSide(m_BezierPoint2);
                        m_currentpolygon.ContrlPointCollection[2 * index - 1] = new Point(m_BezierPoint2.X - left, m_BezierPoint2.Y - top);
                    }
                    //Line
                    m_BezierLine1.X1 = m_BezierPoint1.X;
                    m_BezierLine1.Y1 = m_BezierPoint1.Y;
                    m_BezierLine1.X2 = m_currentAnchorPoint.X;
                    m_BezierLine1.Y2 = m_currentAnchorPoint.Y;

                    m_BezierLine2.X1 = m_BezierPoint2.X;
                    m_BezierLine2.Y1 = m_BezierPoint2.Y;
                    m_BezierLine2.X2 = m_currentAnchorPoint.X;
                    m_BezierLine2.Y2 = m_currentAnchorPoint.Y;

                    // Both handles start deselected each time an anchor is pressed.
                    m_BezierPoint1.IsSelected = false;
                    m_BezierPoint2.IsSelected = false;
                    // The border polygon is given the same collections as the polygon, so the
                    // adjusted control points appear in both after Refresh.
                    m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
                    m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
                    m_currentBezierBorder.Refresh(true);
                    m_currentpolygon.Refresh(true);
                    //Move
                    m_BezierPoint1.Move();
                    m_BezierPoint2.Move();
                    SetBezierLineVisibility(true);

                    // Masks are rebuilt only when CheckIsOutSide reported a nonzero count for a
                    // handle.
                    if (count > 0)
                    {
                        UpdateMask();
                        UpdateSeletecdMask(m_currentpolygon.Tag.ToString());
                    }
                }
                else
                {    //core log
                    // Throwing and catching at once sends the null-polygon case through
                    // LogUtils.Error with location details, and the handler keeps running.
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
            //Bezier modeなら、選択、以外の図形は(add、subtract),Bezier化にする
            if (toolBar.SelectTools == SelectTools.Bezier)
            {
                //この単一選択のanchorpointは曲線にしない場合、操作性の向上のために、それを曲線にする
                //要はAnchorpoint中で、一つスコアの中に、最少一つの曲線の場合、このanchorpointを曲線にする
                if (!m_currentAnchorPoint.IsEnableBezier && m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) && m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                {
                    // Tool checks use the anchor's state from before this press; in Bezier mode a
                    // non-curved anchor on a Bezier polygon is passed to Thumb_EnbaleBezier_Click.
                    Thumb_EnbaleBezier_Click(m_currentAnchorPoint, null);
                }
            }
            else if (toolBar.SelectTools == SelectTools.Add)
            {

                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) && m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                {
                    // In Add mode the pressed anchor is passed to Thumb_Add_Click, but only when
                    // its shape is a Bezier polygon.
                    Thumb_Add_Click(m_currentAnchorPoint, null);
                }
            }
            else if (toolBar.SelectTools == SelectTools.Subtract)
            {
                if (m_uiDictionary.ContainsKey(m_currentAnchorPoint.Tag) && m_uiDictionary[m_currentAnchorPoint.Tag] is CubicBezierPolygon)
                {
                    // In Subtract mode no arguments are passed; m_currentAnchorPoint has already
                    // been set to the pressed anchor above.
                    Thumb_Remove_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Runs on every pointer move over a thumb. It shows the anchor's own cursor and rebuilds
        /// the masks each time, and Single requires exactly one anchor whose Key equals the thumb's
        /// DataContext text.
        /// </summary>
        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            var anchorPoint = m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            if (anchorPoint != null)
            {
                Mouse.SetCursor(anchorPoint.Cursor);
            }
            UpdateMask();
            UpdateSeletecdMask("");
        }
        #endregion
    }
}
