/*
 * Pushes the anchor and control points of a closed cubic Bezier mask polygon along their vertex
 * normals by a border width. It then re-syncs that polygon's anchor handles, the border outline
 * and the guide handles of the selected anchor, and recomputes the black level and the selected
 * mask. SetBlackBorderWidth reads only the ...Ori collections and writes the live PointCollection
 * and ContrlPointCollection, so each call starts again from the original shape instead of adding
 * to earlier offsets. The remaining helpers work on single Bezier lines: GetBezierIntersection
 * samples a vertical and a horizontal curve (using GetBezierBounds and CalcDistance) to find where
 * they cross. SplitBezierLine cuts a line at up to two points and refits each piece through
 * GetPointOnBezier and CreateBezierLine. The _pointInitValue sentinel means "no point" both in
 * GetBezierIntersection's result and in SplitBezierLine's inputs.
 */
using LorviZa.Services;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static System.Windows.Controls.Slider;
using System.Drawing;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpBlackLevelPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpBlackLevelPanel : BasePage
    {
        /// <summary>
        /// 黒枠をセット
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="borderWidth"></param>
        public void SetBlackBorderWidth(string guid, int borderWidth)
        {
            // The guid selects the element in m_uiDictionary. Only a CubicBezierPolygon is
            // processed; for any other element type the method returns without changing geometry
            // and without calling UpdateBlackLevel or UpdateSeletecdMask.
            UIElement uiElement = m_uiDictionary[guid];
            if (uiElement is CubicBezierPolygon)
            {
                var polygon = (CubicBezierPolygon)uiElement;
                // Stored points are local to the polygon. dX and dY are its canvas offset, and
                // every canvas-bounds test adds them.
                double dX = Canvas.GetLeft(polygon);
                double dY = Canvas.GetTop(polygon);
                bool isInCanvas = false;

                // New positions are gathered in dictionaries keyed by point index and written only
                // after each loop. totalPoints drives the modular wrap-around for neighbours.
                Dictionary<int, System.Windows.Point> newPointDic = new Dictionary<int, System.Windows.Point>();
                int totalPoints = polygon.PointCollectionOri.Count;
                Dictionary<int, System.Windows.Point> ctrlPointDictionary = new Dictionary<int, System.Windows.Point>();
                for (int i = 0; i < polygon.PointCollectionOri.Count; i++)
                {
                    isInCanvas = false;
                    // A point qualifies only if it lies inside [0, Width] by [0, Height], edges
                    // included, and at least one of its two ring neighbours does too. A point that
                    // fails keeps the value PointCollection already holds. Example: with four
                    // points where only point 2 is off-canvas, point 1 still qualifies through
                    // point 0, but point 2 is skipped.
                    if (0 <= polygon.PointCollectionOri[i].X + dX && polygon.PointCollectionOri[i].X + dX <= _canvas.Width
                        && 0 <= polygon.PointCollectionOri[i].Y + dY && polygon.PointCollectionOri[i].Y + dY <= _canvas.Height)
                    {
                        if (i > 0)
                        {
                            if (0 <= polygon.PointCollectionOri[i - 1].X + dX && polygon.PointCollectionOri[i - 1].X + dX <= _canvas.Width
                                && 0 <= polygon.PointCollectionOri[i - 1].Y + dY && polygon.PointCollectionOri[i - 1].Y + dY <= _canvas.Height)
                            {
                                isInCanvas = true;
                            }
                        }
                        else if (i == 0)
                        {
                            // For the first point, the previous neighbour is the last point, which
                            // closes the ring. With a single point, both neighbour checks test
                            // that same point.
                            if (0 <= polygon.PointCollectionOri[polygon.PointCollectionOri.Count - 1].X + dX && polygon.PointCollectionOri[polygon.PointCollectionOri.Count - 1].X + dX <= _canvas.Width
                                && 0 <= polygon.PointCollectionOri[polygon.PointCollectionOri.Count - 1].Y + dY && polygon.PointCollectionOri[polygon.PointCollectionOri.Count - 1].Y + dY <= _canvas.Height)
                            {
                                isInCanvas = true;
                            }
                        }
                        if (i < polygon.PointCollectionOri.Count - 1)
                        {
                            if (0 <= polygon.PointCollectionOri[i + 1].X + dX && polygon.PointCollectionOri[i + 1].X + dX <= _canvas.Width
                                && 0 <= polygon.PointCollectionOri[i + 1].Y + dY && polygon.PointCollectionOri[i + 1].Y + dY <= _canvas.Height)
                            {
                                isInCanvas = true;
                            }
                        }
                        else if (i == polygon.PointCollectionOri.Count - 1)
                        {
                            // For the last point, the next neighbour is point 0.
                            if (0 <= polygon.PointCollectionOri[0].X + dX && polygon.PointCollectionOri[0].X + dX <= _canvas.Width
                                && 0 <= polygon.PointCollectionOri[0].Y + dY && polygon.PointCollectionOri[0].Y + dY <= _canvas.Height)
                            {
                                isInCanvas = true;
                            }
                        }
                        if (isInCanvas)
                        {
                            System.Windows.Point currentPoint = new System.Windows.Point(polygon.PointCollectionOri[i].X, polygon.PointCollectionOri[i].Y);
                            // Neighbours wrap modulo totalPoints. With 5 points, i = 0 takes prev
                            // index 4, and i = 4 takes next index 0.
                            System.Windows.Point prev = polygon.PointCollectionOri[(i - 1 + totalPoints) % totalPoints];
                            System.Windows.Point next = polygon.PointCollectionOri[(i + 1) % totalPoints];

                            //1. 2点の座標から、２ノードの法線ベクトルnを算出
                            System.Windows.Vector tangent = currentPoint - prev;
                            // Swapping the tangent's components and negating the new Y gives a
                            // perpendicular. Normalize makes it unit length, so segment length
                            // does not affect the offset.
                            System.Windows.Vector normal = new System.Windows.Vector(tangent.Y, -tangent.X);
                            normal.Normalize();

                            System.Windows.Vector tangent2 = next - currentPoint;
                            System.Windows.Vector normal2 = new System.Windows.Vector(tangent2.Y, -tangent2.X);
                            normal2.Normalize();
                            // joint is the sum of two unit normals and is not renormalized. On a
                            // straight run its length is 2, at a right-angle corner about 1.414,
                            // so the point moves that multiple of borderWidth. Example: prev
                            // (0,0), current (10,0), next (10,10), borderWidth 5 give normals
                            // (0,-1) and (1,0), joint (1,-1) and offset (15,-5). The Y snap below
                            // then turns this into (15,0).
                            System.Windows.Vector joint = normal + normal2;
                            System.Windows.Point offsetPoint = currentPoint + joint * borderWidth;
                            // A point within 2 units of a canvas edge has its new coordinate
                            // pinned to that edge, so edge-hugging points stay on the edge. The
                            // test reads currentPoint in local coordinates, without dX or dY.
                            if (Math.Abs(currentPoint.X - 0) < 2)
                            {
                                offsetPoint.X = 0;
                            }

                            if (Math.Abs(currentPoint.X - _canvas.Width) < 2)
                            {
                                offsetPoint.X = _canvas.Width;
                            }

                            if (Math.Abs(currentPoint.Y - 0) < 2)
                            {
                                offsetPoint.Y = 0;
                            }

                            if (Math.Abs(currentPoint.Y - _canvas.Height) < 2)
                            {
                                offsetPoint.Y = _canvas.Height;
                            }

                            newPointDic.Add(i, offsetPoint);
                        }
                    }
                }
                // Only qualifying indices are overwritten. All other live points keep their
                // current positions.
                foreach (var item in newPointDic)
                {
                    polygon.PointCollection[item.Key] = item.Value;
                }

                // Control points pass the same qualification test, here using their neighbours in
                // ContrlPointCollectionOri rather than the anchors.
                for (int i = 0; i < polygon.ContrlPointCollectionOri.Count; i++)
                {
                    isInCanvas = false;
                    if (0 <= polygon.ContrlPointCollectionOri[i].X + dX && polygon.ContrlPointCollectionOri[i].X + dX <= _canvas.Width
                        && 0 <= polygon.ContrlPointCollectionOri[i].Y + dY && polygon.ContrlPointCollectionOri[i].Y + dY <= _canvas.Height)
                    {
                        if (i > 0)
                        {
                            if (0 <= polygon.ContrlPointCollectionOri[i - 1].X + dX && polygon.ContrlPointCollectionOri[i - 1].X + dX <= _canvas.Width
                                && 0 <= polygon.ContrlPointCollectionOri[i - 1].Y + dY && polygon.ContrlPointCollectionOri[i - 1].Y + dY <= _canvas.Height)
                            {
                                isInCanvas = true;
                            }
                        }
                        else if (i == 0)
                        {
                            if (0 <= polygon.ContrlPointCollectionOri[polygon.ContrlPointCollectionOri.Count - 1].X + dX && polygon.ContrlPointCollectionOri[polygon.ContrlPointCollectionOri.Count - 1].X + dX <= _canvas.Width
                                && 0 <= polygon.ContrlPointCollectionOri[polygon.ContrlPointCollectionOri.Count - 1].Y + dY && polygon.ContrlPointCollectionOri[polygon.ContrlPointCollectionOri.Count - 1].Y + dY <= _canvas.Height)
                            {
                                isInCanvas = true;
                            }
                        }
                        if (i < polygon.ContrlPointCollectionOri.Count - 1)
                        {
                            if (0 <= polygon.ContrlPointCollectionOri[i + 1].X + dX && polygon.ContrlPointCollectionOri[i + 1].X + dX <= _canvas.Width
                                && 0 <= polygon.ContrlPointCollectionOri[i + 1].Y + dY && polygon.ContrlPointCollectionOri[i + 1].Y + dY <= _canvas.Height)
                            {
                                isInCanvas = true;
                            }
                        }
                        else if (i == polygon.ContrlPointCollectionOri.Count - 1)
                        {
                            if (0 <= polygon.ContrlPointCollectionOri[0].X + dX && polygon.ContrlPointCollectionOri[0].X + dX <= _canvas.Width
                                && 0 <= polygon.ContrlPointCollectionOri[0].Y + dY && polygon.ContrlPointCollectionOri[0].Y + dY <= _canvas.Height)
                            {
                                isInCanvas = true;
                            }
                        }
                        if (isInCanvas)
                        {
                            System.Windows.Point currentPoint = new System.Windows.Point(polygon.ContrlPointCollectionOri[i].X, polygon.ContrlPointCollectionOri[i].Y);
                            // midI is the anchor that owns control point i: indices 2k-1 and 2k
                            // belong to anchor k, and the last index 2n-1 would give n, which
                            // wraps to anchor 0. Example with 4 anchors: i = 3 and i = 4 give 2,
                            // and i = 7 gives 4, which becomes 0.
                            int midI = ((i + 1) / 2) >= totalPoints ? 0 : (i + 1) / 2;
                            // Both tangents are built from the control point to the anchors before
                            // and after its owner. The control point is therefore pushed along a
                            // normal based on its owner's neighbours, not its own.
                            System.Windows.Point prev = polygon.PointCollectionOri[(midI - 1 + totalPoints) % totalPoints];
                            System.Windows.Point next = polygon.PointCollectionOri[(midI + 1) % totalPoints];

                            //1. 2点の座標から、２ノードの法線ベクトルnを算出
                            System.Windows.Vector tangent = currentPoint - prev;
                            System.Windows.Vector normal = new System.Windows.Vector(tangent.Y, -tangent.X);
                            normal.Normalize();

                            System.Windows.Vector tangent2 = next - currentPoint;
                            System.Windows.Vector normal2 = new System.Windows.Vector(tangent2.Y, -tangent2.X);
                            normal2.Normalize();
                            System.Windows.Vector joint = normal + normal2;
                            System.Windows.Point offsetPoint = currentPoint + joint * borderWidth;
                            if (Math.Abs(currentPoint.X - 0) < 2)
                            {
                                offsetPoint.X = 0;
                            }

                            if (Math.Abs(currentPoint.X - _canvas.Width) < 2)
                            {
                                offsetPoint.X = _canvas.Width;
                            }

                            if (Math.Abs(currentPoint.Y - 0) < 2)
                            {
                                offsetPoint.Y = 0;
                            }

                            if (Math.Abs(currentPoint.Y - _canvas.Height) < 2)
                            {
                                offsetPoint.Y = _canvas.Height;
                            }

                            ctrlPointDictionary.Add(i, offsetPoint);
                        }
                    }
                }
                foreach (var item in ctrlPointDictionary)
                {
                    polygon.ContrlPointCollection[item.Key] = item.Value;
                }

                // The handles for this polygon are the anchor points tagged with its guid. The
                // list must hold at least as many entries as PointCollection, in the same order,
                // or the List indexer throws. Handles live in canvas coordinates, so dX and dY are
                // added back.
                var pointsList = m_anchorPoints.Where(c => c.Tag == guid).ToList();

                if (pointsList != null)
                {
                    for (int i = 0; i < polygon.PointCollection.Count; i++)
                    {
                        pointsList[i].X = polygon.PointCollection[i].X + dX;
                        pointsList[i].Y = polygon.PointCollection[i].Y + dY;
                        // Move is called only after both X and Y are set.
                        pointsList[i].Move();
                    }
                }

                //多角形と核
                polygon.Refresh(false);
                // The border outline is given the polygon's live collections and redrawn after the
                // polygon itself.
                m_currentBezierBorder.PointCollection = polygon.PointCollection;
                m_currentBezierBorder.ContrlPointCollection = polygon.ContrlPointCollection;
                m_currentBezierBorder.Refresh(true);

                // With a selected polygon and anchor, the anchor's two guide handles and guide
                // lines are rebuilt from the control points. This uses m_currentpolygon and its
                // own offset, which need not be the polygon edited above.
                if (m_currentpolygon != null && m_currentAnchorPoint != null)
                {
                    double dXX = Canvas.GetLeft(m_currentpolygon);
                    double dYY = Canvas.GetTop(m_currentpolygon);
                    //ベジェ補助線選択
                    var index = 0;
                    // positionIndex is the anchor's position among anchors with the same Tag,
                    // which matches its index in the polygon's point list. A value of -1 skips the
                    // guide update.
                    var positionIndex = m_anchorPoints.Where(p => p.Tag == m_currentAnchorPoint.Tag).ToList().IndexOf(m_currentAnchorPoint);
                    if (positionIndex != -1)
                    {
                        // Anchor k's control points are 2k and 2k-1, except that anchor 0 uses the
                        // last control point instead of -1 because the ring wraps. Example: k = 3
                        // uses indices 6 and 5, and k = 0 uses 0 and Count-1.
                        m_BezierPoint1.X = m_currentpolygon.ContrlPointCollection[2 * positionIndex].X + dXX;
                        m_BezierPoint1.Y = m_currentpolygon.ContrlPointCollection[2 * positionIndex].Y + dYY;
                        m_BezierPoint1.Zindex = m_currentAnchorPoint.Zindex + 1;
                        m_BezierPoint1.Tag = m_currentAnchorPoint.Key;
                        // CheckIsOutSide runs on the handle before its position is written back.
                        // Any change it makes to the handle's X or Y is stored in
                        // ContrlPointCollection after dXX and dYY are subtracted.
                        index += CheckIsOutSide(m_BezierPoint1);
                        m_currentpolygon.ContrlPointCollection[2 * positionIndex] = new System.Windows.Point(m_BezierPoint1.X - dXX, m_BezierPoint1.Y - dYY);
                        m_BezierPoint2.Zindex = m_currentAnchorPoint.Zindex + 1;
                        m_BezierPoint2.Tag = m_currentAnchorPoint.Key;
                        if (positionIndex == 0)
                        {
                            m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].X + dXX;
                            m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1].Y + dYY;
                            index += CheckIsOutSide(m_BezierPoint2);
                            m_currentpolygon.ContrlPointCollection[m_currentpolygon.ContrlPointCollection.Count - 1] = new System.Windows.Point(m_BezierPoint2.X - dXX, m_BezierPoint2.Y - dYY);
                        }
                        else
                        {
                            m_BezierPoint2.X = m_currentpolygon.ContrlPointCollection[2 * positionIndex - 1].X + dXX;
                            m_BezierPoint2.Y = m_currentpolygon.ContrlPointCollection[2 * positionIndex - 1].Y + dYY;
                            index += CheckIsOutSide(m_BezierPoint2);
                            m_currentpolygon.ContrlPointCollection[2 * positionIndex - 1] = new System.Windows.Point(m_BezierPoint2.X - dXX, m_BezierPoint2.Y - dYY);
                        }
                        // Each guide line runs from its handle to the selected anchor. Both
                        // handles are moved after the lines are set.
                        m_BezierLine1.X1 = m_BezierPoint1.X;
                        m_BezierLine1.Y1 = m_BezierPoint1.Y;
                        m_BezierLine1.X2 = m_currentAnchorPoint.X;
                        m_BezierLine1.Y2 = m_currentAnchorPoint.Y;
                        m_BezierLine2.X1 = m_BezierPoint2.X;
                        m_BezierLine2.Y1 = m_BezierPoint2.Y;
                        m_BezierLine2.X2 = m_currentAnchorPoint.X;
                        m_BezierLine2.Y2 = m_currentAnchorPoint.Y;
                        m_BezierPoint1.Move();
                        m_BezierPoint2.Move();
                    }
                }
                else
                {
                    // Whichever selection is missing is thrown and caught in this same block. It
                    // therefore only reaches LogUtils.Error, never leaves the method, and
                    // execution continues to the black-level update.
                    try
                    {
                        if (m_currentpolygon is null)
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentpolygon is null"));
                        }
                        if (m_currentAnchorPoint is null)
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("m_currentAnchorPoint is null"));
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }

                // These run on both branches, after all geometry has been written.
                UpdateBlackLevel();
                UpdateSeletecdMask();
            }
        }
        /// <summary>
        /// 2つの点の距離を算出
        /// </summary>
        /// <param name="p1">点１</param>
        /// <param name="p2">点２</param>
        /// <returns>点1と点2の距離</returns>
        /// <remarks>三平方の定理を利用</remarks>
        private double CalcDistance(PointF p1, PointF p2)
        {
            // Euclidean distance, with the square root taken as a 0.5 power. Example: (0,0) and
            // (3,4) give √25 = 5.
            return Math.Pow(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2), 0.5);
        }

        /// <summary>
        /// 2本のBezierの交点を算出
        /// </summary>
        /// <param name="lineV">垂直方向のベジェ</param>
        /// <param name="lineH">水平方向のベジェ</param>
        /// <returns>交点の座標</returns>
        private PointF GetBezierIntersection(BezierLine lineV, BezierLine lineH)
        {
            // Both curves are sampled at a count equal to the canvas width truncated to int. The
            // loops read indices up to fCanvasSize-1, so GetSplinePoints must return at least that
            // many points.
            int fCanvasSize = (int)_canvas.Width;
            double dDist;
            // dDistMin is the best distance for the current vertical sample. dDistMax holds the
            // best distance over all pairs so far. The search stops once that value falls below
            // dThreshold.
            double dDistMin = 9999;
            double dDistMax = 9999;
            double dThreshold = 1;

            // init starts as the sentinel on both axes and is returned when no close pair is
            // found. SplitBezierLine treats that value as "no split point".
            PointF init = new PointF(_pointInitValue, _pointInitValue);

            // A line whose two endpoints are both at the origin counts as unset, for either curve.
            if (((lineV.Point1.X == 0.0) && (lineV.Point1.Y == 0.0)) && ((lineV.Point2.X == 0.0) && (lineV.Point2.Y == 0.0)))
            {
                return init;
            }

            if ((((lineH.Point1.X == 0.0) && (lineH.Point1.Y == 0.0)) && (lineH.Point2.X == 0.0)) && (lineH.Point2.Y == 0.0))
            {
                return init;
            }

            List<PointF> verticalPoints = lineV.GetSplinePoints(fCanvasSize);  //垂直方向のBezierの各点
            List<PointF> horizontalPoints = lineH.GetSplinePoints(fCanvasSize);//水平方向のBezierの各点

            System.Drawing.RectangleF boundsV = GetBezierBounds(lineV);//垂直方向Bezier外接矩形
            System.Drawing.RectangleF boundsH = GetBezierBounds(lineH);//水平方向Bezier外接矩形
            System.Drawing.RectangleF intersect = RectangleF.Intersect(boundsV, boundsH);//交差判定用オブジェクト

            // RectangleF.Intersect returns the empty rectangle at (0,0) when the boxes do not
            // overlap, and a zero-size rectangle at the shared corner when they touch at one
            // point. Either location is returned here without sampling, so disjoint boxes give
            // (0,0), not the sentinel.
            if (intersect.Width == 0 && intersect.Height == 0)
            {
                init = new PointF(intersect.X, intersect.Y);
                return init;
            }
            //外接矩形が重なっていない
            if (intersect.Height == 0)
            {
                // A straight horizontal curve has a zero-height box. The overlap is widened to a
                // 4-unit band around it, e.g. y = 100 becomes 98 to 102, so samples within 2 units
                // pass the filter. The width case below is the same.
                intersect.Y += -2;
                intersect.Height = 4;
            }

            if (intersect.Width == 0)
            {
                intersect.X += -2;
                intersect.Width = 4;
            }

            // Brute-force search: each vertical sample inside the overlap box is compared with
            // each horizontal sample inside it, up to fCanvasSize² distances. The result is the
            // vertical curve's sample, not a midpoint of the pair.
            for (int i = 0; i < fCanvasSize; i++)
            {
                dDistMin = 9999;
                System.Drawing.PointF p1 = verticalPoints[i];

                if (p1.X < intersect.X || p1.Y < intersect.Y ||
                    intersect.X + intersect.Width < p1.X || intersect.Y + intersect.Height < p1.Y)
                    continue;

                // The horizontal loop starts at 1, so horizontal sample 0 is never compared.
                for (int j = 1; j < fCanvasSize; j++)
                {
                    System.Drawing.PointF p2 = horizontalPoints[j];

                    if (p2.X < intersect.X || p2.Y < intersect.Y ||
                        intersect.X + intersect.Width < p2.X || intersect.Y + intersect.Height < p2.Y)
                        continue;

                    dDist = CalcDistance(p1, p2);

                    if (dDist < dDistMin)
                    {
                        dDistMin = dDist;

                        if (dDistMin < dDistMax)
                        {
                            dDistMax = dDistMin;

                            if (dDistMax < dThreshold)
                            {
                                // The first pair closer than 1 unit wins. This break leaves the
                                // inner loop, and the check after it leaves the outer loop.
                                init = p1;
                                break;
                            }
                        }
                    }
                }

                if (dDistMax < dThreshold)
                {
                    break;
                }
            }
            return init;
        }

        /// <summary>
        /// 始点と終点のあるベジェ補助線に3次元のベジェをもとめる
        /// </summary>
        /// <param name="line">補助線</param>
        /// <param name="point1">始点</param>
        /// <param name="point2">終点</param>
        /// <param name="isHor">始点と終点の区分判定</param>
        /// <param name="isLineBezier">補助線のベジェ状態</param>
        /// <param name="isPoint1Bezier">ベジェ始点のベジェ状態</param>
        /// <param name="isPoint2Bezier">ベジェ終点のベジェ状態</param>
        /// <returns></returns>
        private List<BezierLine> SplitBezierLine(BezierLine line, System.Drawing.PointF point1, System.Drawing.PointF point2, bool isHor, bool isLineBezier, bool isPoint1Bezier, bool isPoint2Bezier)
        {
            // Splits line into consecutive pieces running from line.Point1 to line.Point2: three
            // pieces if both points are valid, two if one is, the line itself if neither, and none
            // if the line is unset. A point is valid only when neither coordinate equals
            // _pointInitValue. A piece is refitted as a curve when the line or a neighbouring
            // split point is flagged as Bezier; otherwise it is straight.
            List<BezierLine> lines = new List<BezierLine>();
            List<System.Drawing.PointF> list = new List<System.Drawing.PointF>();
            BezierLine newLine = new BezierLine();

            if (line.Point1.X == 0 && line.Point1.Y == 0 && line.Point2.X == 0 && line.Point2.Y == 0)
            {
                return lines;
            }

            if (point1.X != _pointInitValue && point1.Y != _pointInitValue && point2.X != _pointInitValue && point2.Y != _pointInitValue)
            {
                // The first piece samples line between its start and point1 and fits a cubic
                // through the samples. When the line itself is not Bezier, the start-side control
                // point is pinned onto line.Point1.
                if (isLineBezier | isPoint1Bezier)
                {
                    list = GetPointOnBezier(line, new PointF((float)line.Point1.X, (float)line.Point1.Y), point1, isHor);
                    if (list.Count == 4)
                    {
                        newLine = CreateBezierLine(list[0], list[1], list[2], list[3]);
                        if (!isLineBezier)
                        {
                            newLine.BezierPoint1 = new System.Windows.Point((float)line.Point1.X, (float)line.Point1.Y);
                        }
                        lines.Add(newLine);
                    }
                }
                else
                {
                    // For a straight piece, the constructor receives each endpoint twice.
                    newLine = new BezierLine(line.Point1, line.Point1, point1, point1);
                    lines.Add(newLine);
                }

                if (isLineBezier | isPoint1Bezier | isPoint2Bezier)
                {
                    // The middle piece is refitted if any flag is set. A control point is pinned
                    // onto its split point when neither the line nor that point is Bezier.
                    list = GetPointOnBezier(line, point1, point2, isHor);
                    if (list.Count == 4)
                    {
                        newLine = CreateBezierLine(list[0], list[1], list[2], list[3]);
                        if (!isLineBezier && !isPoint1Bezier)
                        {
                            newLine.BezierPoint1 = new System.Windows.Point((float)point1.X, (float)point1.Y);
                        }
                        if (!isLineBezier && !isPoint2Bezier)
                        {
                            newLine.BezierPoint2 = new System.Windows.Point((float)point2.X, (float)point2.Y);
                        }
                        lines.Add(newLine);
                    }
                }
                else
                {
                    newLine = new BezierLine(point1, point1, point2, point2);
                    lines.Add(newLine);
                }

                // The last piece mirrors the first, pinning the end-side control point onto
                // line.Point2 when the line is not Bezier.
                if (isLineBezier | isPoint2Bezier)
                {
                    list = GetPointOnBezier(line, point2, new PointF((float)line.Point2.X, (float)line.Point2.Y), isHor);
                    if (list.Count == 4)
                    {
                        newLine = CreateBezierLine(list[0], list[1], list[2], list[3]);
                        if (!isLineBezier)
                        {
                            newLine.BezierPoint2 = new System.Windows.Point((float)line.Point2.X, (float)line.Point2.Y);
                        }
                        lines.Add(newLine);
                    }
                }
                else
                {
                    newLine = new BezierLine(point2, point2, line.Point2, line.Point2);
                    lines.Add(newLine);
                }
            }
            else if (point1.X != _pointInitValue && point1.Y != _pointInitValue)
            {
                // With only point1 valid, both pieces around it are refitted together, or both are
                // built straight.
                if (isLineBezier | isPoint1Bezier)
                {
                    list = GetPointOnBezier(line, new PointF((float)line.Point1.X, (float)line.Point1.Y), point1, isHor);
                    if (list.Count == 4)
                    {
                        newLine = CreateBezierLine(list[0], list[1], list[2], list[3]);
                        if (!isLineBezier)
                        {
                            newLine.BezierPoint1 = new System.Windows.Point((float)line.Point1.X, (float)line.Point1.Y);
                        }
                        lines.Add(newLine);
                    }

                    list = GetPointOnBezier(line, point1, new System.Drawing.PointF((float)line.Point2.X, (float)line.Point2.Y), isHor);
                    if (list.Count == 4)
                    {
                        newLine = CreateBezierLine(list[0], list[1], list[2], list[3]);
                        if (!isLineBezier)
                        {
                            newLine.BezierPoint2 = new System.Windows.Point((float)line.Point2.X, (float)line.Point2.Y);
                        }
                        lines.Add(newLine);
                    }
                }
                else
                {
                    newLine = new BezierLine(line.Point1, line.Point1, point1, point1);
                    lines.Add(newLine);

                    newLine = new BezierLine(point1, point1, line.Point2, line.Point2);
                    lines.Add(newLine);
                }
            }
            else if (point2.X != _pointInitValue && point2.Y != _pointInitValue)
            {
                // With only point2 valid, the same two-piece split is made around point2.
                if (isLineBezier | isPoint2Bezier)
                {
                    list = GetPointOnBezier(line, new PointF((float)line.Point1.X, (float)line.Point1.Y), point2, isHor);
                    if (list.Count == 4)
                    {
                        newLine = CreateBezierLine(list[0], list[1], list[2], list[3]);
                        if (!isLineBezier)
                        {
                            newLine.BezierPoint1 = new System.Windows.Point((float)line.Point1.X, (float)line.Point1.Y);
                        }
                        lines.Add(newLine);
                    }

                    list = GetPointOnBezier(line, point2, new System.Drawing.PointF((float)line.Point2.X, (float)line.Point2.Y), isHor);
                    if (list.Count == 4)
                    {
                        newLine = CreateBezierLine(list[0], list[1], list[2], list[3]);
                        if (!isLineBezier)
                        {
                            newLine.BezierPoint2 = new System.Windows.Point((float)line.Point2.X, (float)line.Point2.Y);
                        }
                        lines.Add(newLine);
                    }
                }
                else
                {
                    newLine = new BezierLine(line.Point1, line.Point1, point2, point2);
                    lines.Add(newLine);

                    newLine = new BezierLine(point2, point2, line.Point2, line.Point2);
                    lines.Add(newLine);
                }
            }
            else
            {
                // With neither point valid, the same line instance is returned unchanged as the
                // only element.
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// ベジェ補助線上の点を算出
        /// </summary>
        /// <param name="line">補助線</param>
        /// <param name="point1">始点</param>
        /// <param name="point2">終点</param>
        /// <param name="isHor">始点と終点の区分判定</param>
        /// <returns>ベジェ補助線上の点</returns>
        private List<System.Drawing.PointF> GetPointOnBezier(BezierLine line, System.Drawing.PointF point1, System.Drawing.PointF point2, bool isHor)
        {
            // Returns point1, two points on line taken at 30% and 70% of the way from point1 to
            // point2, and then point2. Only the axis chosen by isHor is interpolated;
            // line.GetPoint supplies the other coordinate. Example: with isHor and X from 100 to
            // 200, the line is asked for its points at X = 130 and X = 170.
            List<System.Drawing.PointF> list = new List<System.Drawing.PointF>();
            double newMoveComponent;
            System.Drawing.PointF newPoint = new System.Drawing.PointF();

            list.Add(point1);

            if (isHor)
            {
                newMoveComponent = point1.X + (point2.X - point1.X) * 0.3;
            }
            else
            {
                newMoveComponent = point1.Y + (point2.Y - point1.Y) * 0.3;
            }
            newPoint = line.GetPoint(isHor, newMoveComponent);
            list.Add(newPoint);

            if (isHor)
            {
                newMoveComponent = point1.X + (point2.X - point1.X) * 0.7;
            }
            else
            {
                newMoveComponent = point1.Y + (point2.Y - point1.Y) * 0.7;
            }
            newPoint = line.GetPoint(isHor, newMoveComponent);
            list.Add(newPoint);

            list.Add(point2);
            return list;
        }
        /// <summary>
        /// ベジェ（数式の算出値）
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        private BezierLine CreateBezierLine(System.Drawing.PointF p1, System.Drawing.PointF c1, System.Drawing.PointF c2, System.Drawing.PointF p2)
        {
            // These parameters match GetPointOnBezier's 30% and 70% fractions, so its middle
            // samples are treated as curve points at t = 0.3 and t = 0.7.
            float tP30 = 0.3f;
            float tP70 = 0.7f;

            // Each row of p is one sample point, with x and y in the first two columns and zeros
            // elsewhere.
            Matrix4x4 p = new Matrix4x4(p1.X, p1.Y, 0.0f, 0.0f, c1.X, c1.Y, 0.0f, 0.0f, c2.X, c2.Y, 0.0f, 0.0f, p2.X, p2.Y, 0.0f, 0.0f);
            // Each row of t is [t³, t², t, 1] for t = 0, 0.3, 0.7 and 1.
            Matrix4x4 t = new Matrix4x4((float)0.0f, (float)0.0f, (float)0.0f, (float)1.0f,
                                (float)tP30 * tP30 * tP30, (float)tP30 * tP30, (float)tP30, (float)1.0f,
                                (float)tP70 * tP70 * tP70, (float)tP70 * tP70, (float)tP70, (float)1.0f,
                                (float)1.0f, (float)1.0f, (float)1.0f, (float)1.0f);
            // m is the cubic Bezier basis matrix: [t³ t² t 1]·m·C gives the curve point for
            // control-point rows C.
            Matrix4x4 m = new Matrix4x4(-1.0f, 3.0f, -3.0f, 1.0f, 3.0f, -6.0f, 3.0f, 0.0f, -3.0f, 3.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f, 0.0f);
            // Because t·m·C = p, the control points are C = (t·m)⁻¹·p. The t = 0 and t = 1 rows of
            // tm are [1,0,0,0] and [0,0,0,1], so the first and last control points equal p1 and p2
            // exactly.
            Matrix4x4 tm = t * m;
            Matrix4x4 tmInv;
            // The success flag from Invert is not read. With four distinct t values and an
            // invertible m, tm is invertible.
            Matrix4x4.Invert(tm, out tmInv);
            Matrix4x4 bezier = tmInv * p;

            var line = new BezierLine();
            // Each row of bezier is one control point. The int casts truncate toward zero, e.g.
            // 12.9 becomes 12 and -3.7 becomes -3.
            line.Point1 = new System.Windows.Point((int)bezier.M11, (int)bezier.M12);
            line.BezierPoint1 = new System.Windows.Point((int)bezier.M21, (int)bezier.M22);
            line.BezierPoint2 = new System.Windows.Point((int)bezier.M31, (int)bezier.M32);
            line.Point2 = new System.Windows.Point((int)bezier.M41, (int)bezier.M42);
            return line;
        }
        /// <summary>
        /// Bezier外接矩形をもとめて返す
        /// </summary>
        /// <param name="line">座標オブジェクト</param>
        /// <returns>外接矩形</returns>
        private System.Drawing.RectangleF GetBezierBounds(BezierLine line)
        {
            // Builds a GDI+ path holding a single cubic segment and returns the bounding rectangle
            // reported by GetBounds. Any exception from AddBezier or GetBounds is swallowed, which
            // leaves the empty rectangle at (0,0) as the result.
            System.Drawing.RectangleF ret = new System.Drawing.RectangleF();
            System.Drawing.PointF P1 = new System.Drawing.PointF((float)line.Point1.X, (float)line.Point1.Y);
            System.Drawing.PointF C1 = new System.Drawing.PointF((float)line.BezierPoint1.X, (float)line.BezierPoint1.Y);
            System.Drawing.PointF C2 = new System.Drawing.PointF((float)line.BezierPoint2.X, (float)line.BezierPoint2.Y);
            System.Drawing.PointF P2 = new System.Drawing.PointF((float)line.Point2.X, (float)line.Point2.Y);
            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
            try
            {
                gp.AddBezier(P1, C1, C2, P2);
                ret = gp.GetBounds();
            }
            catch
            {
            }
            finally
            {
                // The path is disposed in finally on both the success and the exception paths.
                if(gp!=null)
                    gp.Dispose();
            }
            return ret;
        }
    }
}
