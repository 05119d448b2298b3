/*
 * Adds vertices to the selected cubic Bézier polygon on the black-level canvas, and reverses
 * vertex deletion and Bézier disabling for undo. Each addition creates an AnchorPoint and wires
 * its Thumb to the page's shared drag and mouse handlers. It inserts the anchor into
 * m_anchorPoints, the vertex into the polygon's PointCollection and two handles into
 * ContrlPointCollection, then hands both collections to m_currentBezierBorder and redraws border
 * and polygon. All methods work on the shared selection fields m_currentAnchorPoint,
 * m_currentpolygon and m_currentBezierBorder. They assume vertex i keeps its right handle at 2i
 * and its left handle at 2i-1, with vertex 0's left handle stored last; additions push undo
 * records.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using LorviZa.Models;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpBlackLevelPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpBlackLevelPanel : BasePage
    {
        #region UTILITY METHODS
        /// <summary>
        /// 境界線上の選択位置にポイントを追加
        /// </summary>
        private void AddPointFromBorder(string key = "")
        {
            // Anchors of the border's shape, in vertex order, so anchorPoints[i] belongs to
            // PointCollection[i]; the index from GetPointAndIndex is used against this list.
            List<AnchorPoint> anchorPoints = m_anchorPoints.Where(p => p.Tag == m_currentBezierBorder.Tag.ToString()).ToList();

            #region 基準点を追加

            (int index, Point point) = m_currentBezierBorder.GetPointAndIndex(m_CurrentPolygonPoint);

            // GetPointAndIndex reports no match with -1, and nothing is changed then.
            if (index == -1)
            {
                return;
            }

            // The new vertex follows this anchor; anchoridx is its position in the list of all
            // shapes' anchors, so the new anchor can be placed right after it there as well.
            m_currentAnchorPoint = anchorPoints[index];

            int anchoridx = m_anchorPoints.IndexOf(m_currentAnchorPoint);

            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

            // Vertices are stored relative to the polygon's canvas position, anchors in canvas
            // coordinates: a point (10, 5) on a polygon at (100, 200) becomes an anchor at (110,
            // 205).
            double cx = Canvas.GetLeft(m_currentpolygon);
            double cy = Canvas.GetTop(m_currentpolygon);

            // Each anchor's UpdateLocation runs before any coordinates are used, even when the
            // vertex limit below then stops the addition.
            foreach (var p in m_anchorPoints)
            {
                p.UpdateLocation();
            }

            // A polygon already at m_polygonMaxCount vertices gets no new point;
            // m_currentAnchorPoint and m_currentpolygon keep the values just assigned.
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
            {
                return;
            }

            string? keyOfObj = m_currentpolygon.Tag.ToString();
            if (keyOfObj == null) { return; }

            // 選択したポイントが最後のポイント以外の場合、ポイントを挿入
            if (index >= 0 && index < anchorPoints.Count - 1)
            {
                // Middle case: the new vertex goes at index+1, between the selected vertex and the
                // next one, and both its handles equal the vertex itself; with index 2 the handles
                // go at 5 (left) and 6 (right), shifting every later handle by two.
                Point p = point;
                AnchorPoint anchorPoint = new(p.X + cx, p.Y + cy, type: AnchorPointType.None, tag: keyOfObj, zIndex: m_currentAnchorPoint.Zindex, key);

                // The thumb gets the same context menu and drag and mouse handlers as the other
                // anchors, so it behaves like them once on the canvas.
                Thumb thumb = anchorPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += new DragDeltaEventHandler(Thumb_Polygon_DragDelta);

                thumb.DragStarted += new DragStartedEventHandler(Thumb_DragStarted);
                thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);

                // Inserting right after the selected anchor keeps anchor order in step with
                // PointCollection order.
                m_anchorPoints.Insert(anchoridx + 1, anchorPoint);

                m_currentpolygon.PointCollection.Insert(index + 1, p);

                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, p);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), p);
            }
            else if (index == anchorPoints.Count - 1)
            {
                // Last-vertex case: the vertex is appended. With N vertices and index N-1 the
                // handles go at 2N-1 and 2N, which pushes vertex 0's left handle from 2N-1 to the
                // final slot 2N+1, where it belongs.
                Point p = point;
                AnchorPoint anchorPoint = new(p.X + cx, p.Y + cy, type: AnchorPointType.None, tag: keyOfObj, zIndex: m_currentAnchorPoint.Zindex, key);

                Thumb thumb = anchorPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += new DragDeltaEventHandler(Thumb_Polygon_DragDelta);

                thumb.DragStarted += new DragStartedEventHandler(Thumb_DragStarted);
                thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);

                m_anchorPoints.Insert(anchoridx + 1, anchorPoint);

                m_currentpolygon.PointCollection.Add(p);

                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, p);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), p);
            }

            #endregion

            // ボーダーの更新
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            // Border and polygon are redrawn from the same updated vertex and handle lists, so the
            // outline matches the new shape.
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);

            // マーキングの更新
            m_currentpolygon.Refresh(true);

            // アンドゥの更新
            UndoUtils.Add(new UndoFmpBLAddPointFromBorder
            {
                OwnerUIParts = this,
                ObjId = m_anchorPoints[anchoridx + 1].Key,
                AnchorPoint = m_CurrentPolygonPoint,
                IndexInAnchorPoints = anchoridx + 1
            });
        }

        /// <summary>
        /// 選択中のポイントと同じ位置にポイントを追加
        /// </summary>
        private void AddPointFromPoint(string key = "")
        {
            // index is the selected anchor's position among all anchors; anchoridx is its position
            // within its own shape, which is also its vertex index.
            int index = m_anchorPoints.IndexOf(m_currentAnchorPoint);

            List<AnchorPoint> anchorPoints = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList();

            int anchoridx = anchorPoints.IndexOf(m_currentAnchorPoint);

            // The shape is looked up in m_uiDictionary by the anchor's Tag.
            m_currentpolygon = (CubicBezierPolygon)m_uiDictionary[m_currentAnchorPoint.Tag];

            // 座標の更新
            foreach (var p in m_anchorPoints)
            {
                p.UpdateLocation();
            }

            // 図形の頂点が上限に達している場合、ポイントを追加できない
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
            {
                return;
            }

            string? keyOfObj = m_currentpolygon.Tag.ToString();
            if (keyOfObj == null) { return; }

            // 選択したポイントが最後のポイント以外の場合、ポイントを挿入
            if (anchoridx >= 0 && anchoridx < anchorPoints.Count - 1)
            {
                // Middle case: the new anchor takes the selected anchor's canvas position, and the
                // new vertex copies PointCollection[anchoridx]. The inserted vertex at anchoridx+1
                // therefore coincides with the selected one, and so do both of its handles.
                AnchorPoint point = anchorPoints[anchoridx];
                AnchorPoint anchorPoint = new(point.X, point.Y, type: AnchorPointType.None, tag: keyOfObj, zIndex: m_currentAnchorPoint.Zindex, key);

                Thumb thumb = anchorPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += new DragDeltaEventHandler(Thumb_Polygon_DragDelta);

                thumb.DragStarted += new DragStartedEventHandler(Thumb_DragStarted);
                thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);

                // index+1 in the full list places the new anchor directly after the selected one.
                m_anchorPoints.Insert(index + 1, anchorPoint);

                Point p = new(m_currentpolygon.PointCollection[anchoridx].X, m_currentpolygon.PointCollection[anchoridx].Y);
                m_currentpolygon.PointCollection.Insert(anchoridx + 1, p);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (anchoridx + 1) - 1, p);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (anchoridx + 1), p);
            }
            else if (anchoridx == anchorPoints.Count - 1)
            {
                AnchorPoint point = anchorPoints[anchoridx];
                AnchorPoint anchorPoint = new(point.X, point.Y, type: AnchorPointType.None, tag: keyOfObj, zIndex: m_currentAnchorPoint.Zindex, key);

                Thumb thumb = anchorPoint.Draw();
                AddContentMenu(thumb);
                thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                thumb.DragDelta += new DragDeltaEventHandler(Thumb_Polygon_DragDelta);

                thumb.DragStarted += new DragStartedEventHandler(Thumb_DragStarted);
                thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

                m_Canvas.Children.Add(thumb);
                ResetThumb(thumb);

                m_anchorPoints.Insert(index + 1, anchorPoint);

                // Last-vertex case: the vertex is derived from the anchor by subtracting the
                // polygon offset, so an anchor at (110, 205) on a polygon at (100, 200) gives (10,
                // 5). The handles are inserted at 2N-1 and 2N, which keeps vertex 0's left handle
                // last.
                double cx = Canvas.GetLeft(m_currentpolygon);
                double cy = Canvas.GetTop(m_currentpolygon);
                Point p = new(anchorPoint.X - cx, anchorPoint.Y - cy);
                m_currentpolygon.PointCollection.Add(p);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (anchoridx + 1) - 1, p);
                m_currentpolygon.ContrlPointCollection.Insert(2 * (anchoridx + 1), p);
            }

            // ボーダーの更新
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);

            // マーキングの更新
            m_currentpolygon.Refresh(true);

            // 制御点のスケール調整
            ResetScale();

            // アンドゥ更新
            UndoUtils.Add(new UndoFmpBLAddPointFromPoint
            {
                OwnerUIParts = this,
                ObjId = m_anchorPoints[index + 1].Key,
                IndexInAnchorPoints = index + 1
            });
        }

        /// <summary>
        /// Ctrl＋Zの場合、削除されたポイントを復元
        /// </summary>
        /// <param name="history">点を削除したアンドゥ履歴</param>
        private void UndoDeleteAnchorPoint(UndoFmpBLDeletePoint history)
        {
            // A missing polygon is thrown and caught at once, so it is only logged and the undo
            // step returns without changes.
            try
            {
                if (m_currentpolygon == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // This offset turns the recorded polygon-relative vertex and handles back into canvas
            // coordinates.
            double cx = Canvas.GetLeft(m_currentpolygon);
            double cy = Canvas.GetTop(m_currentpolygon);

            // 座標の更新
            foreach (var p in m_anchorPoints)
            {
                p.UpdateLocation();
            }

            // 図形の頂点が上限に達している場合、ポイントを追加できない
            if (m_currentpolygon.PointCollection.Count >= m_polygonMaxCount)
            {
                // At the vertex limit the deleted point is not restored, and the undo ends without
                // altering any list.
                return;
            }

            string? keyOfObj = m_currentpolygon.Tag.ToString();
            if (keyOfObj == null) { return; }

            // 削除されたポイントを復元
            m_currentAnchorPoint = new(x: history.AnchorPoint.X + cx, y: history.AnchorPoint.Y + cy, type: AnchorPointType.None, tag: keyOfObj, zIndex: history.Zindex, history.ObjId);

            // The restored anchor reuses history.ObjId as its key and takes back the recorded
            // z-order, Bézier flag and selection. Its thumb is wired like any newly added anchor.
            Thumb thumb = m_currentAnchorPoint.Draw();
            AddContentMenu(thumb);
            thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            thumb.MouseMove += Thumb_Polygon_OnMouseMove;
            thumb.DragDelta += new DragDeltaEventHandler(Thumb_Polygon_DragDelta);

            thumb.DragStarted += new DragStartedEventHandler(Thumb_DragStarted);
            thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);

            m_currentAnchorPoint.IsEnableBezier = history.IsEnableBezier;
            m_currentAnchorPoint.IsSelected = history.IsSelected;

            m_Canvas.Children.Add(thumb);
            ResetThumb(thumb);

            // IndexInAnchorPoints and IndexInCurrentPolygon must still fit the lists as they were
            // right after the deletion, or the anchor and vertex land in the wrong place.
            m_anchorPoints.Insert(history.IndexInAnchorPoints, m_currentAnchorPoint);
            m_currentpolygon.PointCollection.Insert(history.IndexInCurrentPolygon, history.AnchorPoint);
            // Vertex 0 is handled apart because its left handle sits at the end of the handle
            // list.
            if (history.IndexInCurrentPolygon == 0)
            {
                // The last entry is the left handle of the vertex that becomes vertex 1, and it is
                // moved to the front. Inserting the right handle at 0 then pushes it to index 1
                // (2*1-1), and the restored left handle is appended as the new last entry.
                m_currentpolygon.ContrlPointCollection.Move(m_currentpolygon.ContrlPointCollection.Count - 1, 0);
                m_currentpolygon.ContrlPointCollection.Add(history.ControlPointLeft);
                m_currentpolygon.ContrlPointCollection.Insert(0, history.ControlPointRight);
            }
            else
            {
                // Other vertices take their left handle at 2i-1 and their right at 2i; restoring
                // vertex 3 puts the handles at 5 and 6.
                m_currentpolygon.ContrlPointCollection.Insert(2 * history.IndexInCurrentPolygon - 1, history.ControlPointLeft);
                m_currentpolygon.ContrlPointCollection.Insert(2 * history.IndexInCurrentPolygon, history.ControlPointRight);
            }

            // ボーダーの更新
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);

            // マーキングの更新
            m_currentpolygon.Refresh(true);

            // ベジエの設定を再表示
            if (history.IsRestoreBezier)
            {
                // Handle 1 shows the right control point and handle 2 the left, both moved into
                // canvas coordinates. Each guide line runs from its handle to the restored anchor.
                m_BezierPoint1.X = history.ControlPointRight.X + cx;
                m_BezierPoint1.Y = history.ControlPointRight.Y + cy;
                m_BezierPoint2.X = history.ControlPointLeft.X + cx;
                m_BezierPoint2.Y = history.ControlPointLeft.Y + cy;
                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                m_BezierLine1.X2 = m_currentAnchorPoint.X;
                m_BezierLine1.Y2 = m_currentAnchorPoint.Y;
                m_BezierLine2.X1 = m_BezierPoint2.X;
                m_BezierLine2.Y1 = m_BezierPoint2.Y;
                m_BezierLine2.X2 = m_currentAnchorPoint.X;
                m_BezierLine2.Y2 = m_currentAnchorPoint.Y;
                m_BezierPoint1.IsSelected = history.IsSelected1;
                m_BezierPoint2.IsSelected = history.IsSelected2;

                // Move and the visibility call come after every coordinate and selection flag is
                // set, so the handles appear at their restored positions.
                m_BezierPoint1.Move();
                m_BezierPoint2.Move();

                SetBezierLineVisibility(true);
            }

            // 制御点のスケール調整
            ResetScale();
        }

        /// <summary>
        /// Ctrl＋Zの場合、無効化されたベジエ曲線を再び有効にする
        /// </summary>
        /// <param name="history">ベジエを無効化するアンドゥ履歴</param>
        private void UndoDisableBezier(UndoFmpBLDisableBezier history)
        {
            // As in UndoDeleteAnchorPoint, a null polygon is only logged and the method returns
            // without changes.
            try
            {
                if (m_currentpolygon == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // ベジエ曲線を有効
            m_currentAnchorPoint.IsEnableBezier = true;

            // ポリゴンに図形の制御点を表示
            m_currentpolygon.ContrlPointCollection[2 * history.IndexInCurrentPolygon] = history.ControlPointRight;
            // The flag above is set on m_currentAnchorPoint, so the vertex at
            // IndexInCurrentPolygon is expected to be the selected one. Its right handle always
            // lives at 2i; its left handle goes at 2i-1, or at the end for vertex 0.
            if (history.IndexInCurrentPolygon == 0)
            {
                // For vertex 0 of a 4-vertex polygon the handle list has 8 entries, so the right
                // handle goes to 0 and the left to 7.
                m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = history.ControlPointLeft;
            }
            else
            {
                // Restoring vertex 2 puts its left handle at 3, next to its right handle at 4.
                m_currentpolygon.ContrlPointCollection[2 * history.IndexInCurrentPolygon - 1] = history.ControlPointLeft;
            }

            // ボーダーの更新
            m_currentBezierBorder.PointCollection = m_currentpolygon.PointCollection;
            m_currentBezierBorder.ContrlPointCollection = m_currentpolygon.ContrlPointCollection;
            m_currentBezierBorder.Refresh(true);

            // マーキングの更新
            m_currentpolygon.Refresh(true);

            // ベジエの設定を再表示
            if (history.IsRestoreBezier)
            {
                // The offset is read only when the handles are shown again; from here on the steps
                // mirror the handle restore in UndoDeleteAnchorPoint.
                double cx = Canvas.GetLeft(m_currentpolygon);
                double cy = Canvas.GetTop(m_currentpolygon);

                m_BezierPoint1.X = history.ControlPointRight.X + cx;
                m_BezierPoint1.Y = history.ControlPointRight.Y + cy;
                m_BezierPoint2.X = history.ControlPointLeft.X + cx;
                m_BezierPoint2.Y = history.ControlPointLeft.Y + cy;
                m_BezierLine1.X1 = m_BezierPoint1.X;
                m_BezierLine1.Y1 = m_BezierPoint1.Y;
                m_BezierLine1.X2 = m_currentAnchorPoint.X;
                m_BezierLine1.Y2 = m_currentAnchorPoint.Y;
                m_BezierLine2.X1 = m_BezierPoint2.X;
                m_BezierLine2.Y1 = m_BezierPoint2.Y;
                m_BezierLine2.X2 = m_currentAnchorPoint.X;
                m_BezierLine2.Y2 = m_currentAnchorPoint.Y;
                m_BezierPoint1.IsSelected = history.IsSelected1;
                m_BezierPoint2.IsSelected = history.IsSelected2;

                // The guide lines are made visible only once both handles and lines have their
                // final coordinates.
                m_BezierPoint1.Move();
                m_BezierPoint2.Move();

                SetBezierLineVisibility(true);
            }
        }
        #endregion
    }
}
