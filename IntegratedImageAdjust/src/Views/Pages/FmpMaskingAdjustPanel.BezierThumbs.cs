/*
 * Edits the vertices and curve handles of mask polygons on the canvas: adding a vertex after the
 * selected one, turning curve handles on or off for a vertex, dragging those handles, and enabling
 * the vertex context menu entries. The right-click handler stores the clicked vertex in
 * m_currentAnchorPoint, and the add, enable and disable handlers then act on it, so the
 * right-click must come first. A polygon's vertices are the entries of m_anchorPoints that share
 * its Tag, in list order, and m_uiDictionary maps that Tag to the CubicBezierPolygon. Each polygon
 * holds one point and two control-point slots per vertex. After an edit, m_currentBezierBorder is
 * given the polygon's collections and both are refreshed.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using TextBlock = System.Windows.Controls.TextBlock;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// Interaction logic for MaskingAdjustPanel.xaml
    /// </summary>
    public partial class FmpMaskingAdjustPanel
    {
        /// <summary>
        /// 頂点追加のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_Add_Click(object sender, RoutedEventArgs e)
        {
            // index_origin is the vertex's position among all vertices and is used to insert into
            // m_anchorPoints. index is its position within this polygon only and is used for the
            // point and control-point collections. For example, if polygon A's three vertices come
            // first in the list, B's second vertex gives index_origin 4 and index 1.
            var index_origin = this.m_anchorPoints.IndexOf(this.m_currentAnchorPoint!);
            var leds = this.m_anchorPoints.Where(p => p.Tag == this.m_currentAnchorPoint!.Tag).ToList();
            var index = leds.IndexOf(this.m_currentAnchorPoint!);
            this.m_currentpolygon = (CubicBezierPolygon)this.m_uiDictionary[this.m_currentAnchorPoint!.Tag];

            // This runs before the limit check, so every vertex's location is updated even when
            // the add is then refused.
            foreach (var ap in this.m_anchorPoints)
            {
                ap.UpdateLocation();
            }
            // The right-click handler also disables the add menu item once the polygon reaches
            // this count.
            if (this.m_currentpolygon!.PointCollection.Count >= this.m_polygonMaxCount)
            {
                // ポリゴンの頂点の最大数を超える場合は何もしない
                return;
            }
            // The new vertex takes the polygon's tag text so that it groups with this polygon's
            // vertices. Without a tag, nothing is added.
            var tag = this.m_currentpolygon.Tag.ToString();
            if (tag == null)
            {
                return;
            }

            // For any vertex except the last, the new vertex goes right after the selected one at
            // the same position, so the shape does not change until it is dragged.
            if (index >= 0 && index < leds.Count - 1)
            {
                AnchorPoint ledpre = leds[index];
                // 新しい点はすべてそれの前点と同じように作成します
                AnchorPoint anchorPoint = new AnchorPoint(ledpre.X, ledpre.Y, AnchorPointType.None, tag, (this.m_currentAnchorPoint).Zindex, "") { };
                {
                    #region APオブジェクトのメソッド
                    // The new thumb gets the same mouse and drag handlers as the other vertex
                    // thumbs before it is placed on the canvas.
                    Thumb thumb = anchorPoint.Draw();
                    AddContentMenu(thumb);
                    thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    thumb.DragDelta += Thumb_Polygon_DragDelta;
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    this.m_Canvas.Children.Add(thumb);
                    ResetThumb(thumb);
                    #endregion

                    // ポリゴンに頂点追加する
                    this.m_anchorPoints.Insert(index_origin + 1, anchorPoint);

                    #region ポリゴンのメソッド
                    // Point index is already in the polygon's own coordinates, so it is copied
                    // without an offset.
                    var pt = new Point(this.m_currentpolygon.PointCollection[index].X, this.m_currentpolygon.PointCollection[index].Y);
                    this.m_currentpolygon.PointCollection.Insert(index + 1, pt);
                    // The new vertex k = index + 1 takes control slots 2k-1 and 2k, and both equal
                    // its point, so its segments start straight. For index 1, the point goes to 2,
                    // the controls go to slots 3 and 4, and all later slots shift by two.
                    this.m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, pt);
                    this.m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), pt);
                    #endregion
                }

            }
            else if (index == leds.Count - 1)
            {
                // 最終一の前点と同じ点を追加しました
                AnchorPoint ledpreend = leds[index]; // 新しい点はすべてそれの前点と同じように作成します
                // For the last vertex, the same copy is made, but the polygon point is appended
                // instead of inserted.
                AnchorPoint anchorPoint = new AnchorPoint(ledpreend.X, ledpreend.Y, AnchorPointType.None, tag, (this.m_currentAnchorPoint).Zindex, "") { };
                {
                    #region APオブジェクトのメソッド
                    Thumb thumb = anchorPoint.Draw();
                    AddContentMenu(thumb);
                    thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                    thumb.MouseMove += Thumb_Polygon_OnMouseMove;
                    thumb.DragDelta += Thumb_Polygon_DragDelta;
                    thumb.DragStarted += Thumb_DragStarted;
                    thumb.DragCompleted += Thumb_Polygon_DragCompleted;
                    this.m_Canvas.Children.Add(thumb);
                    ResetThumb(thumb);
                    #endregion

                    // ポリゴンに頂点追加する
                    this.m_anchorPoints.Insert(index_origin + 1, anchorPoint);

                    #region ポリゴンのメソッド
                    // Vertex coordinates are canvas coordinates, while polygon points are relative
                    // to the polygon's Canvas.Left and Top. For example, a vertex at (150, 80) on
                    // a polygon at (100, 50) becomes (50, 30).
                    double left = Canvas.GetLeft(this.m_currentpolygon);
                    double top = Canvas.GetTop(this.m_currentpolygon);
                    Point pt = new Point(anchorPoint.X - left, anchorPoint.Y - top);
                    this.m_currentpolygon.PointCollection.Add(pt);
                    // With N vertices, the inserts land at 2N-1 and 2N. This pushes the old last
                    // slot, vertex 0's second handle, back to the end, so it stays last.
                    this.m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1) - 1, pt);
                    this.m_currentpolygon.ContrlPointCollection.Insert(2 * (index + 1), pt);
                    #endregion
                }
            }
            // The border takes the polygon's updated collections so its outline matches the edit,
            // and then both are redrawn.
            this.m_currentBezierBorder!.PointCollection = this.m_currentpolygon.PointCollection;
            this.m_currentBezierBorder.ContrlPointCollection = this.m_currentpolygon.ContrlPointCollection;
            this.m_currentBezierBorder.Refresh();
            this.m_currentpolygon.Refresh();
        }
        

        /// <summary>
        /// ベジエを有効する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_EnbaleBezier_Click(object sender, RoutedEventArgs e)
        {

            // This marks the vertex as curved, then positions the two shared handle thumbs and
            // their guide lines around it.
            this.m_currentAnchorPoint!.IsEnableBezier = true;

            this.m_currentpolygon = (CubicBezierPolygon)this.m_uiDictionary[this.m_currentAnchorPoint!.Tag];
            var data = this.m_anchorPoints.Where(p => p.Tag == this.m_currentAnchorPoint.Tag).ToList();
            var index = data.IndexOf(this.m_currentAnchorPoint);
            // The polygon's canvas offset converts its local control points into canvas positions
            // for the handle thumbs.
            var x = Canvas.GetLeft(this.m_currentpolygon);
            var y = Canvas.GetTop(this.m_currentpolygon);

            // コントロール点を初期化
            Panel.SetZIndex(this.m_BezierLine1, this.m_currentAnchorPoint.Zindex + 1);
            Panel.SetZIndex(this.m_BezierLine2, this.m_currentAnchorPoint.Zindex + 1);
            // The first returned point becomes BezierPoint1 and the last becomes BezierPoint2,
            // each shifted by the polygon offset.
            var controLpoints = this.m_currentpolygon.GetNearestBezierPoints(this.m_currentpolygon.PointCollection[index]);
            this.m_BezierPoint1.X = controLpoints.FirstOrDefault().X + x;
            this.m_BezierPoint1.Y = controLpoints.FirstOrDefault().Y + y;
            this.m_BezierPoint1.Zindex = this.m_currentAnchorPoint.Zindex + 1;
            // Both handles' Tag is set to the vertex Key. The drag handler reads BezierPoint1's
            // Tag to find which vertex it is editing.
            this.m_BezierPoint1.Tag = this.m_currentAnchorPoint.Key;

            this.m_BezierPoint2.X = controLpoints.LastOrDefault().X + x;
            this.m_BezierPoint2.Y = controLpoints.LastOrDefault().Y + y;
            this.m_BezierPoint2.Zindex = this.m_currentAnchorPoint.Zindex + 1;
            this.m_BezierPoint2.Tag = this.m_currentAnchorPoint.Key;

            // Slot 2*index takes the first handle. The other handle goes to slot 2*index-1, except
            // at vertex 0, where it wraps to the last slot. For example, with 4 vertices, vertex 0
            // uses slots 0 and 7 and vertex 2 uses slots 4 and 3.
            this.m_currentpolygon.ContrlPointCollection[2 * index] = controLpoints.FirstOrDefault();
            if (index == 0)
            {
                this.m_currentpolygon.ContrlPointCollection[this.m_currentpolygon.ContrlPointCollection.Count - 1] = controLpoints.LastOrDefault();
            }
            else
            {
                this.m_currentpolygon.ContrlPointCollection[2 * index - 1] = controLpoints.LastOrDefault();
            }
            // コントロール線を初期化
            this.m_BezierLine1.X1 = this.m_BezierPoint1.X;
            // Each guide line runs from its handle to the vertex it shapes.
            this.m_BezierLine1.Y1 = this.m_BezierPoint1.Y;
            this.m_BezierLine1.X2 = this.m_currentAnchorPoint.X;
            this.m_BezierLine1.Y2 = this.m_currentAnchorPoint.Y;

            this.m_BezierLine2.X1 = this.m_BezierPoint2.X;
            this.m_BezierLine2.Y1 = this.m_BezierPoint2.Y;
            this.m_BezierLine2.X2 = this.m_currentAnchorPoint.X;
            this.m_BezierLine2.Y2 = this.m_currentAnchorPoint.Y;

            // The handles start unselected. They are moved to the positions set above, their
            // thumbs are reset, and then the handles and lines are shown.
            this.m_BezierPoint1!.IsSelected = false;
            this.m_BezierPoint2!.IsSelected = false;
            this.m_BezierPoint1!.Move();
            this.m_BezierPoint2!.Move();

            ResetThumb(this.m_BezierPoint1.Thumb);
            ResetThumb(this.m_BezierPoint2.Thumb);
            SetBezierLineVisibility(true);

        }
        /// <summary>
        /// ベジエ制御点マウス左ボタン下げイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierThumb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Vertex selection is cleared so that only the pressed handle is selected. Any thumb
            // other than BezierPoint1's is treated as BezierPoint2.
            var thumb = (Thumb)sender;
            foreach (var anchorPoint in this.m_anchorPoints)
            {
                anchorPoint.IsSelected = false;
            }

            if (this.m_BezierPoint1!.Thumb == thumb)
            {
                this.m_BezierPoint1!.IsSelected = true;
                this.m_BezierPoint2!.IsSelected = false;
            }
            else
            {
                this.m_BezierPoint2!.IsSelected = true;
                this.m_BezierPoint1!.IsSelected = false;
            }
            // The pressed handle is kept as the currently selected element.
            m_currentSeletedUIelement = thumb;
        }

        /// <summary>
        /// ベジエ制御点カーソル移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            // Both masks are recomputed on every mouse move over a handle, so the mask follows the
            // drag as it happens.
            Mouse.SetCursor(Cursors.Hand);
            this.UpdateMask();
            this.UpdateSeletecdMask();
        }

        /// <summary>
        /// ベジエTumbドラッグ終了イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A press and release without movement leaves the handles and masks as they are.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                this.m_BezierPoint1!.UpdateLocation();
                this.m_BezierPoint2!.UpdateLocation();

                if (this.m_BlendPoint!.IsVisibility)
                {
                    // The blend value is the blend border's width divided by its maximum width.
                    // For example, 50 of 200 gives 0.25, which is sent as text with the
                    // MaskGradation token.
                    var blend = this.m_BlendBorder!.Width / this.m_BlendMaxWidth;
                    WeakReferenceMessenger.Default.Send<string, string>(blend.ToString(), MessageToken.MaskGradation);

                }
                this.UpdateMask();
                this.UpdateSeletecdMask();
            }
        }

        /// <summary>
        /// ベジエTumbドラッグ中イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)sender;

            // Both handles carry the same vertex Key, so BezierPoint1's Tag identifies the vertex
            // for either handle. The polygon is then looked up by that vertex's tag.
            this.m_currentAnchorPoint = this.m_anchorPoints.Where(p => p.Key == this.m_BezierPoint1!.Tag).FirstOrDefault();
            if (this.m_currentAnchorPoint != null)
            {
                this.m_currentpolygon = this.m_uiDictionary![this.m_currentAnchorPoint.Tag] as CubicBezierPolygon;
            }

            // If the polygon or the vertex is missing, the error is logged and this drag step is
            // ignored.
            try
            {
                if (this.m_currentpolygon == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                }
                if (this.m_currentAnchorPoint == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentAnchorPoint is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            var data = this.m_anchorPoints.Where(p => p.Tag == this.m_currentAnchorPoint.Tag).ToList();
            var index = data.IndexOf(this.m_currentAnchorPoint);

            //増分
            var influenceX = (int)e.HorizontalChange;
            var influenceY = (int)e.VerticalChange;
            double dx, dy;
            dx = influenceX;
            dy = influenceY;
            //ピクセルを微調整すると
            //焦点がコントロール点にあることを示しています
            double dcx, dcy;
            dcx = dx;

            // Each handle is held inside a band centred on the canvas and as wide as
            // gridContainer. X runs from (canvas.Width - grid.Width)/2 to (grid.Width +
            // canvas.Width)/2, so a canvas 800 wide in a 1000-wide grid gives -100 to 900. The
            // delta is cut so that the handle stops at the edge, and Y is limited the same way.
            if (this.m_BezierPoint1.Thumb == thumb)
            {
                //コントロール点位置増分判定と設定
                if (this.m_BezierPoint1.X + dcx > (this.gridContainer.Width + this._canvas.Width) / 2)
                    dcx = (this.gridContainer.Width + this._canvas.Width) / 2 - this.m_BezierPoint1.X;
                if (this.m_BezierPoint1.X + dcx < (this._canvas.Width - this.gridContainer.Width) / 2)
                    dcx = (this._canvas.Width - this.gridContainer.Width) / 2 - this.m_BezierPoint1.X;
                if (this.m_BezierPoint1.Y + dy > (this.gridContainer.Height + this._canvas.Height) / 2)
                    dy = (this.gridContainer.Height + this._canvas.Height) / 2 - this.m_BezierPoint1.Y;
                if (this.m_BezierPoint1.Y + dy < (this._canvas.Height - this.gridContainer.Height) / 2)
                    dy = (this._canvas.Height - this.gridContainer.Height) / 2 - this.m_BezierPoint1.Y;

                //コントロール点に等しい
                this.m_BezierPoint1.X = this.m_BezierPoint1.X + dcx;
                this.m_BezierPoint1.Y = this.m_BezierPoint1.Y + dy;
                // The thumb is moved to the handle's new position, and the guide line's handle end
                // follows.
                this.m_BezierPoint1.Move();

                //コントロール線に等しい
                this.m_BezierLine1.X1 = this.m_BezierPoint1.X;
                this.m_BezierLine1.Y1 = this.m_BezierPoint1.Y;

                //多角形の制御点
                this.m_currentpolygon.ContrlPointCollection[2 * index] = new Point(this.m_currentpolygon.ContrlPointCollection[2 * index].X + dcx,
                                                                                   this.m_currentpolygon.ContrlPointCollection[2 * index].Y + dy);
                // Slot 2*index was shifted by the same clamped delta. A shift needs no polygon
                // offset, unlike an absolute position.
                this.m_currentpolygon.Refresh();
            }
            else
            {
                //コントロール点位置増分判定と設定
                if (this.m_BezierPoint2.X + dcx > (this.gridContainer.Width + this._canvas.Width) / 2)
                    dcx = (this.gridContainer.Width + this._canvas.Width) / 2 - this.m_BezierPoint2.X;
                // These are the same band limits, applied to the second handle.
                if (this.m_BezierPoint2.X + dcx < (this._canvas.Width - this.gridContainer.Width) / 2)
                    dcx = (this._canvas.Width - this.gridContainer.Width) / 2 - this.m_BezierPoint2.X;
                if (this.m_BezierPoint2.Y + dy > (this.gridContainer.Height + this._canvas.Height) / 2)
                    dy = (this.gridContainer.Height + this._canvas.Height) / 2 - this.m_BezierPoint2.Y;
                if (this.m_BezierPoint2.Y + dy < (this._canvas.Height - this.gridContainer.Height) / 2)
                    dy = (this._canvas.Height - this.gridContainer.Height) / 2 - this.m_BezierPoint2.Y;

                //コントロール点に等しい
                this.m_BezierPoint2.X = this.m_BezierPoint2.X + dcx;
                this.m_BezierPoint2.Y = this.m_BezierPoint2.Y + dy;
                this.m_BezierPoint2.Move();
                //コントロール線に等しい
                this.m_BezierLine2.X1 = this.m_BezierPoint2.X;
                this.m_BezierLine2.Y1 = this.m_BezierPoint2.Y;

                //多角形の制御点
                if (index == 0)
                {
                    // For vertex 0, the second handle's slot is the last one, which matches the
                    // wrap used when the handles were placed.
                    this.m_currentpolygon.ContrlPointCollection[this.m_currentpolygon.ContrlPointCollection.Count - 1] = new Point(this.m_currentpolygon.ContrlPointCollection[this.m_currentpolygon.ContrlPointCollection.Count - 1].X + dcx,
                                                                                                                                   this.m_currentpolygon.ContrlPointCollection[this.m_currentpolygon.ContrlPointCollection.Count - 1].Y + dy);
                }
                else
                {
                    this.m_currentpolygon.ContrlPointCollection[
                        2 * index - 1] = new Point(this.m_currentpolygon.ContrlPointCollection[2 * index - 1].X + dcx,
                        this.m_currentpolygon.ContrlPointCollection[2 * index - 1].Y + dy);
                }

                this.m_currentpolygon.Refresh();
            }
            // The border takes the edited control points so its outline matches the curve.
            this.m_currentBezierBorder!.PointCollection = this.m_currentpolygon.PointCollection;
            this.m_currentBezierBorder.ContrlPointCollection = this.m_currentpolygon.ContrlPointCollection;
            this.m_currentBezierBorder.Refresh();
        }

        /// <summary>
        /// ベジエを無効する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_DisableBezier_Click(object sender, RoutedEventArgs e)
        {
            // The polygon is found by the tag of the vertex chosen with the right-click. If it is
            // missing, the error is logged and nothing changes.
            this.m_currentpolygon = this.m_uiDictionary![this.m_currentAnchorPoint!.Tag] as CubicBezierPolygon;

            try
            {
                if (this.m_currentpolygon == null)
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

            this.m_currentAnchorPoint!.IsEnableBezier = false;
            var data = this.m_anchorPoints.Where(p => p.Tag == this.m_currentAnchorPoint!.Tag).ToList();
            var index = data.IndexOf(this.m_currentAnchorPoint);
            // Both of the vertex's handle slots are set back to the vertex point itself, which
            // removes the curve there. Vertex 0 again wraps to the last slot.
            var controLpoints = this.m_currentpolygon.PointCollection[index];
            this.m_currentpolygon.ContrlPointCollection[2 * index] = controLpoints;
            if (index == 0)
            {
                this.m_currentpolygon.ContrlPointCollection[this.m_currentpolygon.ContrlPointCollection.Count - 1] = controLpoints;
            }
            else
            {
                this.m_currentpolygon.ContrlPointCollection[2 * index - 1] = controLpoints;
            }
            this.m_currentBezierBorder!.PointCollection = this.m_currentpolygon.PointCollection;
            this.m_currentBezierBorder.ContrlPointCollection = this.m_currentpolygon.ContrlPointCollection;
            this.m_currentBezierBorder.Refresh();
            this.m_currentpolygon.Refresh();

            // The shared handles and guide lines are hidden because this vertex no longer uses
            // them.
            this.SetBezierLineVisibility(false);
            // When the blend point is visible, the polygon tag is sent with MaskGradationBorder,
            // followed by the blend ratio with MaskGradation. Otherwise, the mask is rebuilt
            // directly.
            if (this.m_BlendPoint!.IsVisibility)
            {
                var tag = this.m_currentpolygon.Tag.ToString();
                if (tag != null)
                {
                    WeakReferenceMessenger.Default.Send<string, string>(tag, MessageToken.MaskGradationBorder);
                }
                var blend = this.m_BlendBorder!.Width / this.m_BlendMaxWidth;
                WeakReferenceMessenger.Default.Send<string, string>(blend.ToString(), MessageToken.MaskGradation);
            }
            else
            {
                this.UpdateMask();
            }
            // The selected-item mask is updated in both cases.
            this.UpdateSeletecdMask();
        }

        /// <summary>
        /// 頂点右ボタン下げイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb thumb = (Thumb)sender;
            // This finds the vertex whose Key equals the thumb's DataContext text. Single throws
            // if no vertex or more than one vertex matches.
            AnchorPoint anchorpoint = this.m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            var leds = this.m_anchorPoints.Where(p => p.Tag == anchorpoint.Tag).ToList();
            var leds_count = leds.Count;

            // Menu items are recognised by whether their header contains the view model's add or
            // delete label. Add is disabled at m_polygonMaxCount or more vertices, and delete at
            // m_polygonMinCount or fewer.
            foreach (var item in thumb.ContextMenu.Items)
            {
                var menuItem = item as MenuItem;
                if (menuItem != null)
                {
                    string? headertext = menuItem.Header.ToString();
                    if (headertext != null && headertext.Contains(this.m_ViewModel!.MenuItem_AddPoint!))
                    {
                        if (leds_count >= this.m_polygonMaxCount)
                        {
                            // ポリゴンの場合は頂点の最大数を超えない
                            menuItem.IsEnabled = false;
                        }
                        else
                        {
                            menuItem.IsEnabled = true;
                        }
                    }
                    else if (headertext != null && headertext.Contains(this.m_ViewModel!.MenuItem_DeletePoint!))
                    {
                        if (leds_count <= this.m_polygonMinCount)
                        {
                            // ポリゴンの頂点の最小数を超えてはなりません
                            menuItem.IsEnabled = false;

                        }
                        else
                        {
                            menuItem.IsEnabled = true;
                        }
                    }
                }
            }

            // The vertex is stored last. The add, enable and disable handlers that may follow from
            // this menu all act on it.
            this.m_currentAnchorPoint = anchorpoint;
        }

        /// <summary>
        /// Tumbドラッグ開始イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // This acts only while the Selector tool is active, updating the dragged vertex's
            // location at drag start. Single throws if the Key matches no vertex or more than one.
            if (this.toolBar.SelectTools == SelectTools.Selector)
            {
                if (sender is Thumb)
                {
                    Thumb thumb = (Thumb)sender;
                    if (thumb.DataContext.ToString() != null)
                    {
                        this.m_anchorPoints.Where(o => o.Key == thumb.DataContext.ToString()).Single().UpdateLocation();
                    }
                }
            }
        }

        /// <summary>
        /// 頂点カーソル移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_Polygon_OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // As with the handles, both masks are recomputed on every mouse move over a vertex
            // thumb.
            Mouse.SetCursor(Cursors.Hand);
            this.UpdateMask();
            this.UpdateSeletecdMask();
        }
    }
}
