/*
 * Handles keyboard nudging, zooming, wheel scrolling and polygon placement on the black-level
 * editing canvas. Arrow keys are turned into canvas-space offsets according to the view's rotation
 * and mirroring. A selected thumb is moved by raising a DragDelta event on it, while a selected
 * polygon goes through MoveElement, which clamps it with CheckIsOutSide and shifts its anchor
 * points by the same amount. KeyDown stores the start position in _keyboradMoveStartPosition on
 * the first press, and KeyUp compares it with the final position to record a single undo entry,
 * then clears it. Zoom paths clamp Scale to 0.1–1, and ResetScale divides thumb sizes and stroke
 * widths by Scale so they keep their on-screen size.
 */
#pragma warning disable IDE0028

using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using System.Collections.Concurrent;
using LorviZa.ViewModels.FMP;
using System;

namespace LorviZa.Views.Pages.FMP
{
    public partial class FmpBlackLevelPanel : BasePage
    {
        #region addpolygon

        /// <summary>
        /// Writes four corner points and eight Bezier control points into the existing
        /// m_currentpolygon in place, then syncs the last four entries of m_anchorPoints to those
        /// corners. It assumes PointCollection has at least 4 entries, ContrlPointCollection at
        /// least 8, and m_anchorPoints at least 4, with the last four belonging to this polygon.
        /// </summary>
        private void AddPolygonByPoint(Point p1, Point p2, Point p3, Point p4, Point c1, Point c2, Point c3, Point c4, Point c5, Point c6, Point c7, Point c8)
        {
            // When the first and third points coincide, nothing is changed and no message is sent.
            if (p1.X == p3.X && p1.Y == p3.Y)
            {
                return;
            }

            if (m_currentpolygon is null)
            {
                // A missing polygon is only logged, and the method returns before the
                // BlackLevelAddPolygon message goes out.
                LogUtils.Error(new System.InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null")), null);
                return;
            }

            //blacklevelselect
            WeakReferenceMessenger.Default.Send("EdgeBlending", MessageToken.BlackLevelAddPolygon);

            // ポリゴンの座標は矩形領域を取った時に左上の座標になっている
            Canvas.SetLeft(m_currentpolygon, 0);      // とりあえず(0,0)を起点
            Canvas.SetTop(m_currentpolygon, 0);       // とりあえず(0,0)を起点
            // PointCollectionを作り直すとBezierの制御点とのひもづけが失われるので、
            // ポリゴンのPointCollection自体を弄るように変更する
            m_currentpolygon.PointCollection[0] = p1;
            m_currentpolygon.PointCollection[1] = p2;
            m_currentpolygon.PointCollection[2] = p3;
            m_currentpolygon.PointCollection[3] = p4;
            m_currentpolygon.ContrlPointCollection[0] = c1;
            m_currentpolygon.ContrlPointCollection[1] = c2;
            m_currentpolygon.ContrlPointCollection[2] = c3;
            m_currentpolygon.ContrlPointCollection[3] = c4;
            m_currentpolygon.ContrlPointCollection[4] = c5;
            m_currentpolygon.ContrlPointCollection[5] = c6;
            m_currentpolygon.ContrlPointCollection[6] = c7;
            m_currentpolygon.ContrlPointCollection[7] = c8;
            // Refresh runs only after all twelve points are written, so the redraw never sees a
            // half-updated shape.
            m_currentpolygon.Refresh(true);

            // Anchor i from the end matches corner i: Count-4 matches PointCollection[0], and so
            // on up to Count-1 matching PointCollection[3].
            m_anchorPoints[m_anchorPoints.Count - 4].X = m_currentpolygon.PointCollection[0].X;
            m_anchorPoints[m_anchorPoints.Count - 4].Y = m_currentpolygon.PointCollection[0].Y;
            // Each corner counts as a Bezier point when its two neighbouring control handles
            // differ, compared as text. The pairs are c1/c8 for corner 0, c2/c3 for corner 1,
            // c4/c5 for corner 2 and c6/c7 for corner 3. Equal handles such as (5,5) and (5,5)
            // clear both flags.
            m_anchorPoints[m_anchorPoints.Count - 4].IsBezierPoint = c1.ToString() != c8.ToString();//判断是否为贝塞尔点
            m_anchorPoints[m_anchorPoints.Count - 4].IsEnableBezier = c1.ToString() != c8.ToString();//判断是否启用贝塞尔点
            // Move is called only after X, Y and both flags are set, so it works with the complete
            // new state.
            m_anchorPoints[m_anchorPoints.Count - 4].Move();

            m_anchorPoints[m_anchorPoints.Count - 3].X = m_currentpolygon.PointCollection[1].X;
            m_anchorPoints[m_anchorPoints.Count - 3].Y = m_currentpolygon.PointCollection[1].Y;
            m_anchorPoints[m_anchorPoints.Count - 3].IsBezierPoint = c2.ToString() != c3.ToString();
            m_anchorPoints[m_anchorPoints.Count - 3].IsEnableBezier = c2.ToString() != c3.ToString();
            m_anchorPoints[m_anchorPoints.Count - 3].Move();

            m_anchorPoints[m_anchorPoints.Count - 2].X = m_currentpolygon.PointCollection[2].X;
            m_anchorPoints[m_anchorPoints.Count - 2].Y = m_currentpolygon.PointCollection[2].Y;
            m_anchorPoints[m_anchorPoints.Count - 2].IsBezierPoint = c4.ToString() != c5.ToString();
            m_anchorPoints[m_anchorPoints.Count - 2].IsEnableBezier = c4.ToString() != c5.ToString();
            m_anchorPoints[m_anchorPoints.Count - 2].Move();

            m_anchorPoints[m_anchorPoints.Count - 1].X = m_currentpolygon.PointCollection[3].X;
            m_anchorPoints[m_anchorPoints.Count - 1].Y = m_currentpolygon.PointCollection[3].Y;
            m_anchorPoints[m_anchorPoints.Count - 1].IsBezierPoint = c6.ToString() != c7.ToString();
            m_anchorPoints[m_anchorPoints.Count - 1].IsEnableBezier = c6.ToString() != c7.ToString();
            m_anchorPoints[m_anchorPoints.Count - 1].Move();
        }
        #endregion 画布内移动
        #region CheckIsOutSide
        /// <summary>
        /// Clamps an anchor point into the grid area centred in the canvas and returns how many
        /// bounds were hit. Example: canvas width 1200 and grid width 1000 give an X range of
        /// 100–1100, so X = 50 becomes 100 and the result is 1.
        /// </summary>
        private int CheckIsOutSide(AnchorPoint anchorPoint)
        {
            int result = 0;
            if (anchorPoint.X < (_canvas.Width - gridContainer.Width) / 2)
            {
                anchorPoint.X = (_canvas.Width - gridContainer.Width) / 2;
                result++;
            }
            if (anchorPoint.Y < (_canvas.Height - gridContainer.Height) / 2)
            {
                anchorPoint.Y = (_canvas.Height - gridContainer.Height) / 2;
                result++;
            }
            // The test and the assignment write the same far bound two ways: canvas − (canvas −
            // grid)/2 equals (grid + canvas)/2.
            if (anchorPoint.Y > _canvas.Height - (_canvas.Height - gridContainer.Height) / 2)
            {
                anchorPoint.Y = (gridContainer.Height + _canvas.Height) / 2;
                result++;
            }
            if (anchorPoint.X > _canvas.Width - (_canvas.Width - gridContainer.Width) / 2)
            {
                anchorPoint.X = (gridContainer.Width + _canvas.Width) / 2;
                result++;
            }
            return result;
        }
        /// <summary>
        /// Clamps a polygon's destination Canvas.Left/Top so that its visible bounding box stays
        /// inside the grid area. The box begins offsetPoint away from the Canvas origin, so the
        /// check works on the shifted edge and then subtracts the offset again. Any element that is
        /// not a polygon leaves dstleft and dsttop unchanged.
        /// </summary>
        private void CheckIsOutSide(FrameworkElement frameworkElement, ref double dstleft, ref double dsttop)
        {
            if (frameworkElement is CubicBezierPolygon polygon)
            {
                var checkResult = polygon.GetboundRectWidthHeight();
                double tempLeft = dstleft + checkResult.offsetPoint.X;
                double tempTop = dsttop + checkResult.offsetPoint.Y;
                // Near bounds are checked before far ones, so for a shape larger than the grid the
                // far-edge clamp is written last and wins.
                if (tempLeft < (_canvas.Width - gridContainer.Width) / 2)
                {
                    tempLeft = (_canvas.Width - gridContainer.Width) / 2;
                    dstleft = tempLeft - checkResult.offsetPoint.X;
                }
                if (tempTop < (_canvas.Height - gridContainer.Height) / 2)
                {
                    tempTop = (_canvas.Height - gridContainer.Height) / 2;
                    dsttop = tempTop - checkResult.offsetPoint.Y;
                }
                if (tempTop + checkResult.height > (_canvas.Height) - (_canvas.Height - gridContainer.Height) / 2)
                {
                    tempTop = (gridContainer.Height + _canvas.Height) / 2 - checkResult.height;
                    dsttop = tempTop - checkResult.offsetPoint.Y;
                }
                // Example: canvas 1200, grid 1000, offset X 30, width 200, dstleft 900. Then
                // tempLeft is 930, and 930 + 200 = 1130 exceeds 1100, so tempLeft becomes 900 and
                // dstleft becomes 870.
                if (tempLeft + checkResult.width > (_canvas.Width) - (_canvas.Width - gridContainer.Width) / 2)
                {
                    tempLeft = (gridContainer.Width + _canvas.Width) / 2 - checkResult.width;
                    dstleft = tempLeft - checkResult.offsetPoint.X;
                }
            }
        }
        #endregion

        #region KeyBorard

        /// <summary>
        /// Shift+arrow scrolls the viewer and plus/minus change the zoom; both clear
        /// m_IskeyboradMove so that KeyUp records no undo entry. A plain arrow key nudges the
        /// selected thumb or polygon one step, in a direction corrected for rotation and mirroring.
        /// </summary>
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) == true)
            {
                switch (e.Key)
                {//弥补键盘事件
                    case Key.Left:
                        // InvalidateRequerySuggestedイベントを発生させる
                        // これにより、UndoやRedoの状態が正しく更新される
                        CommandManager.InvalidateRequerySuggested();

                        mainsv.LineLeft();
                        m_IskeyboradMove = false;
                        e.Handled = true;
                        return;

                    case Key.Right:
                        // InvalidateRequerySuggestedイベントを発生させる
                        // これにより、UndoやRedoの状態が正しく更新される
                        CommandManager.InvalidateRequerySuggested();

                        mainsv.LineRight();
                        m_IskeyboradMove = false;
                        e.Handled = true;
                        return;

                    case Key.Up:
                        // InvalidateRequerySuggestedイベントを発生させる
                        // これにより、UndoやRedoの状態が正しく更新される
                        CommandManager.InvalidateRequerySuggested();

                        mainsv.LineUp();
                        m_IskeyboradMove = false;
                        e.Handled = true;
                        return;

                    case Key.Down:
                        // InvalidateRequerySuggestedイベントを発生させる
                        // これにより、UndoやRedoの状態が正しく更新される
                        CommandManager.InvalidateRequerySuggested();

                        mainsv.LineDown();
                        m_IskeyboradMove = false;
                        e.Handled = true;
                        return;
                }
            }

            // The plus keys call gridZoomOut_Click, which raises Scale by 0.01; the minus keys
            // call gridZoomIn_Click, which lowers it.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                gridZoomOut_Click(new object(), new RoutedEventArgs());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }

            if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                gridZoomIn_Click(new object(), new RoutedEventArgs());
                m_IskeyboradMove = false;
                e.Handled = true;
                return;
            }

            // Only a thumb or a polygon can be nudged; with anything else selected the key is left
            // unhandled.
            if (m_currentSeletedUIelement is not (Thumb or CubicBezierPolygon))
            {
                return;
            }

            // fmoverate is changed only on the thumb path, so polygons always move one unit per
            // press.
            double fmoverate = 1;//移动倍数
            double fx = 0;//偏移x
            double fy = 0;//偏移y
            int key = -1;

            // Direction indices are 0 = left, 1 = up, 2 = right, 3 = down in unrotated canvas
            // space. For each angle the index works out to (screen index − FlipAngle/90) mod 4;
            // for example, Left at 270° gives (0 − 3) mod 4 = 1, which is up.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))//左
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        key = 0;
                        break;
                    case 90:
                        key = 3;
                        break;
                    case 180:
                        key = 2;
                        break;
                    case 270:
                        key = 1;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))//上
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        key = 1;
                        break;
                    case 90:
                        key = 0;
                        break;
                    case 180:
                        key = 3;
                        break;
                    case 270:
                        key = 2;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))//右
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        key = 2;
                        break;
                    case 90:
                        key = 1;
                        break;
                    case 180:
                        key = 0;
                        break;
                    case 270:
                        key = 3;
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))//下
            {
                switch (m_ViewModel.FlipAngle)
                {
                    case 0:
                        key = 3;
                        break;
                    case 90:
                        key = 2;
                        break;
                    case 180:
                        key = 1;
                        break;
                    case 270:
                        key = 0;
                        break;
                }
            }

            // A FlipAngle other than 0, 90, 180 or 270, or a key that is not an arrow, leaves key
            // at −1 and returns before any move.
            switch (key)
            {
                case 0:
                    fx = -1;
                    break;
                case 1:
                    fy = -1;
                    break;
                case 2:
                    fx = 1;
                    break;
                case 3:
                    fy = 1;
                    break;
                default:
                    return;
            }

            // Mirroring is applied after the rotation mapping, by negating the affected axis.
            if (m_ViewModel.FlipX == -1)
            {
                fx = -fx;
            }

            if (m_ViewModel.FlipY == -1)
            {
                fy = -fy;
            }
            // The flag is set only after a valid direction is found, so KeyUp records undo only
            // for real nudges.
            m_IskeyboradMove = true;

            if (m_currentSeletedUIelement is Thumb thumb)
            {
                // The start position is captured only on the first press, and key repeats keep it.
                // Holding an arrow down therefore produces one undo entry for the whole move.
                if (_keyboradMoveStartPosition == null)
                {
                    _keyboradMoveStartPosition = new Point(Canvas.GetLeft(thumb), Canvas.GetTop(thumb));
                }
                //按下alt
                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt) == true)
                {
                    // Alt makes corner thumbs move 4 units per press; the check below resets
                    // Bezier control handles to 1.
                    fmoverate = 4;
                }
                //如果当前选择的是贝塞尔控制点的话
                if (m_currentSeletedUIelement == m_BezierPoint1.Thumb || m_currentSeletedUIelement == m_BezierPoint2.Thumb)
                {
                    fmoverate = 1;
                }
                // Moving through a DragDelta event routes the nudge through whatever drag handler
                // the thumb has, as if the user had dragged it.
                var EventBase = new DragDeltaEventArgs(fx * fmoverate, fy * fmoverate);
                thumb.RaiseEvent(EventBase);

                if (m_currentpolygon is not null)
                {
                    if (m_currentpolygon.Tag.ToString() is string tag)
                    {
                        // The polygon's Tag is sent so that listeners for BlackLevelRefreshPolygon
                        // can refresh that polygon.
                        WeakReferenceMessenger.Default.Send(tag, MessageToken.BlackLevelRefreshPolygon);
                    }
                }
                else
                {
                    LogUtils.Error(new System.InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null")), null);
                }
            }
            else
            {
                // キー移動開始時に座標はnull
                if (_keyboradMoveStartPosition == null)
                {
                    // Canvas position of the polygon before the first nudge, kept for the undo
                    // entry.
                    _keyboradMoveStartPosition = new Point(Canvas.GetLeft(m_currentSeletedUIelement), Canvas.GetTop(m_currentSeletedUIelement));
                }

                // MoveElement clamps the move to the grid area, so a nudge at an edge can leave
                // the polygon where it was.
                MoveElement(m_currentSeletedUIelement, fx * fmoverate, fy * fmoverate);

                if (m_currentSeletedUIelement.Tag.ToString() is string tag)
                {
                    WeakReferenceMessenger.Default.Send(tag, MessageToken.BlackLevelRefreshPolygon);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Acts only on the release of an arrow key that followed a nudge. It updates the black
        /// level and the selection mask, records an undo entry if the position changed, and clears
        /// the stored start position. Releasing any other key leaves that position in place.
        /// </summary>
        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (m_IskeyboradMove)
            {
                if (e.Key == Key.Left
                    || e.Key == Key.Right
                    || e.Key == Key.Up
                    || e.Key == Key.Down)
                {  // 黒レベル更新
                    UpdateBlackLevel();
                    // 選択マーカー更新
                    UpdateSeletecdMask();

                    // ポイントやベジエ制御点をキーボードから移動させたら、アンドゥ対象に登録する
                    if (m_currentSeletedUIelement is Thumb thumb)
                    {
                        var newPoint = new Point(Canvas.GetLeft(thumb), Canvas.GetTop(thumb));
                        // When the net move is zero, for example after nudging against a clamped
                        // edge, nothing is recorded.
                        if (_keyboradMoveStartPosition!.Value != newPoint)
                        {
                            bool isBezierPoint = false;
                            var elementType = FmpBlackLevelSelectableElementType.Point;
                            Thumb? beziorParent = null;

                            // Control handles are recognised only while m_BezierPoint1 is visible;
                            // otherwise the thumb is recorded as a plain point move.
                            if (m_BezierPoint1.IsVisibility)
                            {
                                if (thumb == m_BezierPoint1.Thumb)
                                {
                                    isBezierPoint = true;
                                    elementType = FmpBlackLevelSelectableElementType.BezierPoint1;
                                    beziorParent = m_currentAnchorPoint.Thumb;
                                }
                                else if (thumb == m_BezierPoint2.Thumb)
                                {
                                    isBezierPoint = true;
                                    elementType = FmpBlackLevelSelectableElementType.BezierPoint2;
                                    beziorParent = m_currentAnchorPoint.Thumb;
                                }
                            }

                            // beziorParent is set only for a visible Bezier handle; a plain corner
                            // thumb needs no parent and is recorded as a point move.
                            if (!isBezierPoint || beziorParent is not null)
                            {
                                // 移動履歴
                                var undoHistory = new UndoFmpBlackLevelChangeMoveThumbHistory()
                                {
                                    OwnerUIParts = this,
                                    OldSelectedElementType = elementType,
                                    OldSelectedElementGuid = isBezierPoint ? null : thumb.DataContext?.ToString(),
                                    OldSelectedBezierPointParentGuid = isBezierPoint ? beziorParent.DataContext?.ToString() : null,
                                    MovedThumbGuid = isBezierPoint ? null : thumb.DataContext?.ToString(),
                                    MovedThumbType = elementType,
                                    OldPosition = _keyboradMoveStartPosition!.Value,
                                    NewPosition = newPoint,
                                };
                                // A point entry is identified by the thumb's DataContext text; a
                                // Bezier handle entry is identified by its parent anchor's
                                // DataContext instead.
                                UndoUtils.Add(undoHistory);
                            }
                            else
                            {
                                LogUtils.Error(new System.InvalidOperationException(DebugInfo.FormatMessage("oldThumbBezierParent is null")), null);
                            }
                        }
                        // Cleared whether or not an entry was added, so the next press starts a
                        // fresh capture.
                        _keyboradMoveStartPosition = null;
                    }
                    else if (m_currentSeletedUIelement is CubicBezierPolygon polygon)
                    {
                        // A polygon's position is its Canvas.Left/Top, the same values that
                        // MoveElement writes.
                        var newPoint = new Point(Canvas.GetLeft(polygon), Canvas.GetTop(polygon));
                        if (_keyboradMoveStartPosition!.Value != newPoint)
                        {
                            // ポリゴン移動
                            // 移動履歴
                            var undoHistory = new UndoFmpBlackLevelChangeMoveElementHistory()
                            {
                                OwnerUIParts = this,
                                OldSelectedElementType = FmpBlackLevelSelectableElementType.Polygon,
                                OldSelectedElementGuid = polygon.Tag?.ToString(),
                                OldSelectedBezierPointParentGuid = null,
                                OldPointParentPolygonGuid = null,
                                MovedElementGuid = polygon.Tag?.ToString(),
                                OldPosition = _keyboradMoveStartPosition!.Value,
                                NewPosition = newPoint,
                            };
                            UndoUtils.Add(undoHistory);
                        }
                        // Reset so that the next keyboard move captures its own start position.
                        _keyboradMoveStartPosition = null;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 移动UIelement
        /// </summary>
        /// <param name="element">要移动的元素</param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private void MoveElement(UIElement element, double x, double y)
        {
            // Finds the dictionary key whose value is this element, using a linear scan. It
            // collects every anchor point tagged with that key, clamps the destination, and then
            // shifts the element and its anchors by the same clamped delta. An element that is not
            // in m_uiDictionary is not moved.
            if (element is null)
            {
                return;
            }

            var queryuielement = m_uiDictionary.Where(q => q.Value == element).ToList();
            if (queryuielement.Count == 0)
            {
                return;
            }

            var key = queryuielement.FirstOrDefault().Key;
            var queryAnchorPoint = m_anchorPoints.Where(c => c.Tag == key).ToList();
            var ax = Canvas.GetLeft(element);
            var ay = Canvas.GetTop(element);
            var dstleft = x + ax;
            var dsttop = y + ay;
            // Only a CubicBezierPolygon is actually clamped, and the cast assumes the element is a
            // FrameworkElement.
            CheckIsOutSide((FrameworkElement)element, ref dstleft, ref dsttop);

            foreach (var item in queryAnchorPoint)
            {
                // The anchors move by dstleft − ax, the delta after clamping. Example: ax = 100
                // and x = 1 give dstleft = 101, so each anchor moves +1. If the clamp holds
                // dstleft at 100, the anchors stay put, which keeps them aligned with the shape.
                item.X = dstleft + item.X - ax;
                item.Y = dsttop + item.Y - ay;
                item.Move();
            }

            // The Bezier border rectangle is given the same Canvas position as the polygon so the
            // two move together.
            if (element is CubicBezierPolygon)
            {
                Canvas.SetLeft(m_currentBezierBorder, dstleft);
                Canvas.SetTop(m_currentBezierBorder, dsttop);
            }
            Canvas.SetLeft(element, dstleft);
            Canvas.SetTop(element, dsttop);
        }
        #region Scale

        /// <summary>
        /// Lowers Scale by 0.01 within 0.1–1; at 0.1 it stays at 0.1.
        /// </summary>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // ズームインボタンの新しいコード:
            m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale - 0.01));
        }

        /// <summary>
        /// Raises Scale by 0.01 within 0.1–1; at 1 it stays at 1.
        /// </summary>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // ズームアウトボタンの新しいコード:
            m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale + 0.01));
        }

        /// <summary>
        /// Sizes a thumb to 10/Scale so it appears 10 units across after scaling. It shifts the
        /// thumb by (10 − 10/Scale)/2 to keep it centred where it was. Example: at Scale 0.5 the
        /// thumb is 20 across and is shifted −5 on each axis.
        /// </summary>
        private void ResetThumb(Thumb thumb)
        {
            TranslateTransform translateTransform = new TranslateTransform();
            if (thumb.Style == thumb.FindResource("ThumbDiamondStyle") as Style)
            {
                // The diamond style is shifted on X only, by √2 times the usual offset; at Scale
                // 0.5 that is about −7.07.
                translateTransform.X = Math.Sqrt(2) * (10 - 10 / m_ViewModel.Scale) / 2;
            }
            else
            {
                translateTransform.X = (10 - 10 / m_ViewModel.Scale) / 2;
                translateTransform.Y = (10 - 10 / m_ViewModel.Scale) / 2;
            }
            thumb.RenderTransform = translateTransform;
            thumb.Height = 10 / m_ViewModel.Scale;
            thumb.Width = 10 / m_ViewModel.Scale;
            thumb.BorderThickness = new Thickness(1 / m_ViewModel.Scale);
        }

        /// <summary>
        /// 重置缩放
        /// </summary>
        public void ResetScale()
        {
            // Only Thumb and CubicBezierPolygon children are adjusted; any other canvas child
            // keeps its size.
            foreach (var element in _canvas.Children)
            {
                if (element is Thumb)
                {
                    var monitorThumb = element as Thumb;
                    if (monitorThumb != null)
                    {
                        ResetThumb(monitorThumb);
                    }
                }
                if (element is CubicBezierPolygon)
                {
                    var monitorpolygon = element as CubicBezierPolygon;
                    if (monitorpolygon != null)
                    {
                        monitorpolygon.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                    }
                }
            }

            _currentSelectMarker.StrokeThickness = 0;
            gridContainerBorder!.BorderThickness = new Thickness(1 / m_ViewModel.Scale);
            // The grid canvas receives the full resolution rectangle together with the current
            // scale.
            gridCanvas.SetRealWarpData(0, 0, _resolutionInfo.Width, _resolutionInfo.Height, m_ViewModel.Scale);
            m_BezierLine1.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            m_BezierLine2.StrokeThickness = m_borderThickness / m_ViewModel.Scale;

            m_currentBezierBorder.StrokeThickness = m_bezierborderThickness / m_ViewModel.Scale;

            // The flip centre is half the scaled viewbox size. Example: a width of 1920 at Scale
            // 0.5 gives FlipCenterX = 480.
            m_ViewModel.FlipCenterX = gridViewbox.Width * m_ViewModel.Scale / 2;
            m_ViewModel.FlipCenterY = gridViewbox.Height * m_ViewModel.Scale / 2;
        }

        /// <summary>
        /// Ctrl+wheel zooms, with a step that depends on the current scale. Shift+wheel scrolls
        /// horizontally. Without either modifier the event is not handled, so default scrolling
        /// applies.
        /// </summary>
        private void UiPage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // 拡大・縮小処理
                var scaleDelta = 0.1;
                // Smaller scales use finer steps. Example: at 0.5 a wheel-up adds 0.02 to reach
                // 0.52, and the next step from 0.52 is 0.05; at 0.31 a wheel-down subtracts 0.02
                // to reach 0.29.
                if (m_ViewModel.Scale <= 0.3)
                {
                    scaleDelta = 0.01;
                }
                else if (m_ViewModel.Scale <= 0.5)
                {
                    scaleDelta = 0.02;
                }
                else if (m_ViewModel.Scale <= 1)
                {
                    scaleDelta = 0.05;
                }
                else
                {
                    scaleDelta = 0.1;
                }
                if (e.Delta < 0)
                {
                    scaleDelta *= -1;
                }
                // Every zoom path clamps Scale to the 0.1–1 range.
                m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale + scaleDelta));
                e.Handled = true;
            }
            else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // 横スクロール処理
                var scrollDelta = e.Delta / 5d;//这个参数主要是控制速度的，值越小滚轮一次滚动的画面越多。
                // A standard wheel notch of Delta 120 moves the view 24 units. A positive Delta
                // (wheel up) lowers the offset, which scrolls left.
                scrollDelta = mainsv.HorizontalOffset - scrollDelta;
                mainsv.ScrollToHorizontalOffset(scrollDelta);
                // The current vertical offset is re-applied so that only the horizontal position
                // changes.
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
                e.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// Turns off both the undo and the redo flag on the view model.
        /// </summary>
        public void ResetUndoRedoEnable()
        {
            m_ViewModel.UndoEnable = false;
            m_ViewModel.RedoEnable = false;
        }
    }
}
