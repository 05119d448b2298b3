/*
 * Snapshots the edge-blending curves into cached point lists, renders the content-blending image,
 * and switches the toolbar between select and Bezier modes. ChangeViewActive fills the twelve
 * _bezierLine*Points fields (start, end and black-border lists for the left, upper, right and
 * lower edges). For each edge it picks raw curve points, free-shape adjustment points, or points
 * flattened onto the _zoomCanvas border, depending on IsShowAdjustmentPoints, the two arguments,
 * tabIndex and the Is*FreeShap flags. MakeContentData registers every layout of the projector's
 * content with an OpencvUtilController, writes the blended image for the layout tied to this
 * projector, and shows it as the background. CalcContentBlending only raises _uploadContentFlag,
 * and the two toolbar handlers share _bezierModeFlg with SetToolBarSelectedItem.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using LorviZa.Model;
using LorviZa.Controller;
using IIAController.Controller;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEdgeBlendingPanelOnsite.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorEdgeBlendingPanelOnsite : Wpf.Ui.Controls.UiPage, IComponentConnector
    {
        /// <summary>
        /// Refreshes all twelve cached point lists from the Bezier controls. IsShowAdjustmentPoints
        /// (a member, not an argument) chooses the top-level branch. GeometryChecked then chooses
        /// between curve-based points and flattened points. IsShowGeometry is read only in the
        /// geometry-adjustment branch when GeometryChecked is true. Every path assigns all twelve
        /// fields, so callers can read any of them afterwards. The two early returns happen only
        /// when tabIndex is 0 with geometry unchecked, or in geometry mode when the geometry is
        /// checked but not shown.
        /// </summary>
        public void ChangeViewActive(bool IsShowGeometry, bool GeometryChecked)
        {
            // "Show Adjustment Points" view mode
            if (IsShowAdjustmentPoints)
            {
                // With geometry checked, each edge keeps its curve's own start and end points. The
                // black-border list comes from the free-shape adjustment points when that edge's
                // free-shape flag is set, and from the black-border curve otherwise.
                if (GeometryChecked)
                {
                    _bezierLineLeftStartPoints = _bezierLineLeftStart.GetPoints();
                    _bezierLineLeftEndPoints = _bezierLineLeftEnd.GetPoints();
                    if (IsLeftFreeShap)
                    {
                        // On a free-shaped left edge, the border points come from
                        // GetLeftAdjustmentPoints rather than from the _bezierLineLeftBorderBlack
                        // curve.
                        _bezierLineLeftBorderBlackPoints = GetLeftAdjustmentPoints();
                    }
                    else
                    {
                        _bezierLineLeftBorderBlackPoints = _bezierLineLeftBorderBlack.GetPoints();
                    }
                    // The upper, right and lower edges below repeat the left-edge pattern, each
                    // governed by its own free-shape flag.
                    _bezierLineUpperStartPoints = _bezierLineUpperStart.GetPoints();
                    _bezierLineUpperEndPoints = _bezierLineUpperEnd.GetPoints();
                    if (IsUpperFreeShap)
                    {
                        _bezierLineUpperBorderBlackPoints = GetUpperAdjustmentPoints();
                    }
                    else
                    {
                        _bezierLineUpperBorderBlackPoints = _bezierLineUpperBorderBlack.GetPoints();
                    }
                    _bezierLineRightStartPoints = _bezierLineRightStart.GetPoints();
                    _bezierLineRightEndPoints = _bezierLineRightEnd.GetPoints();
                    if (IsRightFreeShap)
                    {
                        _bezierLineRightBorderBlackPoints = GetRightAdjustmentPoints();
                    }
                    else
                    {
                        _bezierLineRightBorderBlackPoints = _bezierLineRightBorderBlack.GetPoints();
                    }
                    _bezierLineLowerStartPoints = _bezierLineLowerStart.GetPoints();
                    _bezierLineLowerEndPoints = _bezierLineLowerEnd.GetPoints();
                    if (IsLowerFreeShap)
                    {
                        _bezierLineLowerBorderBlackPoints = GetLowerAdjustmentPoints();
                    }
                    else
                    {
                        _bezierLineLowerBorderBlackPoints = _bezierLineLowerBorderBlack.GetPoints();

                    }
                }
                else
                {
                    // On tab 0 with geometry unchecked, each black-border field is pointed at the
                    // same List object as that edge's end points, not at a copy. A later change to
                    // one list is therefore seen through both fields. The return skips the
                    // flattening below.
                    if (tabIndex == 0)
                    {
                        _bezierLineLeftStartPoints = _bezierLineLeftStart.GetPoints();
                        _bezierLineLeftEndPoints = _bezierLineLeftEnd.GetPoints();
                        _bezierLineLeftBorderBlackPoints = _bezierLineLeftEndPoints;

                        _bezierLineUpperStartPoints = _bezierLineUpperStart.GetPoints();
                        _bezierLineUpperEndPoints = _bezierLineUpperEnd.GetPoints();
                        _bezierLineUpperBorderBlackPoints = _bezierLineUpperEndPoints;

                        _bezierLineRightStartPoints = _bezierLineRightStart.GetPoints();
                        _bezierLineRightEndPoints = _bezierLineRightEnd.GetPoints();
                        _bezierLineRightBorderBlackPoints = _bezierLineRightEndPoints;

                        _bezierLineLowerStartPoints = _bezierLineLowerStart.GetPoints();
                        _bezierLineLowerEndPoints = _bezierLineLowerEnd.GetPoints();
                        _bezierLineLowerBorderBlackPoints = _bezierLineLowerEndPoints;

                        return;
                    }

                    // Fresh lists hold the rebuilt points, because each list returned by GetPoints
                    // is cleared after it has been read. If the rebuilt points went back into that
                    // same list, the Clear would erase them.
                    List<System.Windows.Point> leftStarts = new List<System.Windows.Point>();
                    List<System.Windows.Point> rightLeftBorderBlackPoints = new List<System.Windows.Point>();
                    List<System.Windows.Point> rightStarts = new List<System.Windows.Point>();
                    List<System.Windows.Point> righttBorderBlackPoints = new List<System.Windows.Point>();
                    List<System.Windows.Point> upperStarts = new List<System.Windows.Point>();
                    List<System.Windows.Point> upperEnds = new List<System.Windows.Point>();
                    List<System.Windows.Point> upperBorderBlackPoints = new List<System.Windows.Point>();
                    List<System.Windows.Point> lowerStarts = new List<System.Windows.Point>();
                    List<System.Windows.Point> lowerBorderBlackPoints = new List<System.Windows.Point>();

                    //Left Adjustment Points
                    {
                        // The left start points are moved onto the canvas's left border: X becomes
                        // 0 and Y is kept, so (35.5, 120) becomes (0, 120). The point count is
                        // unchanged.
                        _bezierLineLeftStartPoints = _bezierLineLeftStart.GetPoints();
                        for (int pointsCnt = 0; pointsCnt < _bezierLineLeftStartPoints.Count; pointsCnt++)
                        {
                            leftStarts.Add(new System.Windows.Point { X = 0, Y = _bezierLineLeftStartPoints[pointsCnt].Y });
                        }
                        // Clear runs only after every point has been copied into leftStarts, so
                        // the rebuilt values are unaffected.
                        _bezierLineLeftStartPoints.Clear();
                        _bezierLineLeftStartPoints = leftStarts;

                        // The list the end curve returned is emptied and discarded. The end field
                        // then shares the flattened start list, so the left start and end fields
                        // refer to one List object.
                        _bezierLineLeftEndPoints = _bezierLineLeftEnd.GetPoints();
                        _bezierLineLeftEndPoints.Clear();
                        _bezierLineLeftEndPoints = _bezierLineLeftStartPoints;

                        if (IsLeftFreeShap)
                        {
                            _bezierLineLeftBorderBlackPoints = GetLeftAdjustmentPoints();
                        }
                        else
                        {
                            // Without free shape, each border point is copied with its X and Y
                            // unchanged into a new list before the list GetPoints returned is
                            // cleared. The field ends up owning a separate list.
                            _bezierLineLeftBorderBlackPoints = _bezierLineLeftBorderBlack.GetPoints();
                            for (int pointsCnt = 0; pointsCnt < _bezierLineLeftBorderBlackPoints.Count; pointsCnt++)
                            {
                                rightLeftBorderBlackPoints.Add(new System.Windows.Point { X = _bezierLineLeftBorderBlackPoints[pointsCnt].X, Y = _bezierLineLeftBorderBlackPoints[pointsCnt].Y });
                            }
                            _bezierLineLeftBorderBlackPoints.Clear();
                            _bezierLineLeftBorderBlackPoints = rightLeftBorderBlackPoints;
                        }
                    }

                    //Right Adjustment Points
                    {
                        // The right start points are pinned to X = _zoomCanvas.Width with Y kept.
                        // For a width of 1920, (1890, 300) becomes (1920, 300). The value is read
                        // fresh on each call, so it follows the canvas's current Width.
                        _bezierLineRightStartPoints = _bezierLineRightStart.GetPoints();
                        for (int pointsCnt = 0; pointsCnt < _bezierLineRightStartPoints.Count; pointsCnt++)
                        {
                            rightStarts.Add(new System.Windows.Point { X = this._zoomCanvas.Width, Y = _bezierLineRightStartPoints[pointsCnt].Y });
                        }
                        _bezierLineRightStartPoints.Clear();
                        _bezierLineRightStartPoints = rightStarts;

                        // As on the left edge, the end field is made to share the flattened start
                        // list after the end curve's list has been emptied.
                        _bezierLineRightEndPoints = _bezierLineRightEnd.GetPoints();
                        _bezierLineRightEndPoints.Clear();
                        _bezierLineRightEndPoints = _bezierLineRightStartPoints;

                        if (IsRightFreeShap)
                        {
                            _bezierLineRightBorderBlackPoints = GetRightAdjustmentPoints();
                        }
                        else
                        {
                            // The right black-border points are copied unchanged into
                            // righttBorderBlackPoints before the source list is cleared.
                            _bezierLineRightBorderBlackPoints = _bezierLineRightBorderBlack.GetPoints();
                            for (int pointsCnt = 0; pointsCnt < _bezierLineRightBorderBlackPoints.Count; pointsCnt++)
                            {
                                righttBorderBlackPoints.Add(new System.Windows.Point { X = _bezierLineRightBorderBlackPoints[pointsCnt].X, Y = _bezierLineRightBorderBlackPoints[pointsCnt].Y });
                            }
                            _bezierLineRightBorderBlackPoints.Clear();
                            _bezierLineRightBorderBlackPoints = righttBorderBlackPoints;
                        }
                    }

                    //Upper Adjustment Points
                    {
                        // The upper start points are pinned to Y = 0 with X kept, so (640, 25)
                        // becomes (0-row point) (640, 0).
                        _bezierLineUpperStartPoints = _bezierLineUpperStart.GetPoints();
                        for (int pointsCnt = 0; pointsCnt < _bezierLineUpperStartPoints.Count; pointsCnt++)
                        {
                            upperStarts.Add(new System.Windows.Point { X = _bezierLineUpperStartPoints[pointsCnt].X, Y = 0 });
                        }
                        _bezierLineUpperStartPoints.Clear();
                        _bezierLineUpperStartPoints = upperStarts;

                        // Unlike the left, right and lower edges, the upper end points are rebuilt
                        // from their own curve with Y = 0. They keep their own X values and their
                        // own list, and are not aliased to the start list.
                        _bezierLineUpperEndPoints = _bezierLineUpperEnd.GetPoints();
                        for (int pointsCnt = 0; pointsCnt < _bezierLineUpperEndPoints.Count; pointsCnt++)
                        {
                            upperEnds.Add(new System.Windows.Point { X = _bezierLineUpperEndPoints[pointsCnt].X, Y = 0 });
                        }
                        _bezierLineUpperEndPoints.Clear();
                        _bezierLineUpperEndPoints = upperEnds;

                        if (IsUpperFreeShap)
                        {
                            _bezierLineUpperBorderBlackPoints = GetUpperAdjustmentPoints();
                        }
                        else
                        {
                            // The upper black-border points are copied unchanged into
                            // upperBorderBlackPoints before the source list is cleared.
                            _bezierLineUpperBorderBlackPoints = _bezierLineUpperBorderBlack.GetPoints();
                            for (int pointsCnt = 0; pointsCnt < _bezierLineUpperBorderBlackPoints.Count; pointsCnt++)
                            {
                                upperBorderBlackPoints.Add(new System.Windows.Point { X = _bezierLineUpperBorderBlackPoints[pointsCnt].X, Y = _bezierLineUpperBorderBlackPoints[pointsCnt].Y });
                            }
                            _bezierLineUpperBorderBlackPoints.Clear();
                            _bezierLineUpperBorderBlackPoints = upperBorderBlackPoints;
                        }
                    }

                    //Lower Adjustment Points
                    {
                        // The lower start points are pinned to Y = _zoomCanvas.Height with X kept.
                        // For a height of 1080, (400, 1050) becomes (400, 1080). Clear runs after
                        // the foreach has finished, so the enumeration is never disturbed.
                        _bezierLineLowerStartPoints = _bezierLineLowerStart.GetPoints();
                        foreach (var start in _bezierLineLowerStartPoints)
                        {
                            lowerStarts.Add(new System.Windows.Point() { X = start.X, Y = this._zoomCanvas.Height });
                        }
                        _bezierLineLowerStartPoints.Clear();
                        _bezierLineLowerStartPoints = lowerStarts;

                        // The lower end field is made to share the flattened lower start list
                        // after the end curve's list has been emptied.
                        _bezierLineLowerEndPoints = _bezierLineLowerEnd.GetPoints();
                        _bezierLineLowerEndPoints.Clear();
                        _bezierLineLowerEndPoints = _bezierLineLowerStartPoints;

                        if (IsLowerFreeShap)
                        {
                            _bezierLineLowerBorderBlackPoints = GetLowerAdjustmentPoints();
                        }
                        else
                        {
                            // The lower black-border points are copied unchanged into
                            // lowerBorderBlackPoints before the source list is cleared.
                            _bezierLineLowerBorderBlackPoints = _bezierLineLowerBorderBlack.GetPoints();
                            for (int pointsCnt = 0; pointsCnt < _bezierLineLowerBorderBlackPoints.Count; pointsCnt++)
                            {
                                lowerBorderBlackPoints.Add(new System.Windows.Point { X = _bezierLineLowerBorderBlackPoints[pointsCnt].X, Y = _bezierLineLowerBorderBlackPoints[pointsCnt].Y });
                            }
                            _bezierLineLowerBorderBlackPoints.Clear();
                            _bezierLineLowerBorderBlackPoints = lowerBorderBlackPoints;
                        }
                    }
                }
            }
            // geometry adjustment mode
            else
            {
                // In the geometry-adjustment view the same three cases apply, except that
                // IsShowGeometry splits the checked case in two.
                if (GeometryChecked)
                {
                    // When geometry is checked but hidden, all twelve fields take the curves' raw
                    // points. The free-shape flags are ignored here, so free-shape adjustment
                    // points are never used on this path.
                    if (!IsShowGeometry)
                    {
                        _bezierLineLeftStartPoints = _bezierLineLeftStart.GetPoints();
                        _bezierLineLeftEndPoints = _bezierLineLeftEnd.GetPoints();
                        _bezierLineLeftBorderBlackPoints = _bezierLineLeftBorderBlack.GetPoints();

                        _bezierLineUpperStartPoints = _bezierLineUpperStart.GetPoints();
                        _bezierLineUpperEndPoints = _bezierLineUpperEnd.GetPoints();
                        _bezierLineUpperBorderBlackPoints = _bezierLineUpperBorderBlack.GetPoints();

                        _bezierLineRightStartPoints = _bezierLineRightStart.GetPoints();
                        _bezierLineRightEndPoints = _bezierLineRightEnd.GetPoints();
                        _bezierLineRightBorderBlackPoints = _bezierLineRightBorderBlack.GetPoints();

                        _bezierLineLowerStartPoints = _bezierLineLowerStart.GetPoints();
                        _bezierLineLowerEndPoints = _bezierLineLowerEnd.GetPoints();
                        _bezierLineLowerBorderBlackPoints = _bezierLineLowerBorderBlack.GetPoints();

                        return;
                    }

                    // When geometry is checked and shown, the result matches the checked case of
                    // the adjustment-points view. Start and end points come from the curves, and
                    // each border takes free-shape adjustment points when its flag is set.
                    _bezierLineLeftStartPoints = _bezierLineLeftStart.GetPoints();
                    _bezierLineLeftEndPoints = _bezierLineLeftEnd.GetPoints();
                    if (IsLeftFreeShap)
                    {
                        _bezierLineLeftBorderBlackPoints = GetLeftAdjustmentPoints();
                    }
                    else
                    {
                        _bezierLineLeftBorderBlackPoints = _bezierLineLeftBorderBlack.GetPoints();
                    }
                    _bezierLineUpperStartPoints = _bezierLineUpperStart.GetPoints();
                    _bezierLineUpperEndPoints = _bezierLineUpperEnd.GetPoints();
                    if (IsUpperFreeShap)
                    {
                        _bezierLineUpperBorderBlackPoints = GetUpperAdjustmentPoints();
                    }
                    else
                    {
                        _bezierLineUpperBorderBlackPoints = _bezierLineUpperBorderBlack.GetPoints();
                    }
                    _bezierLineRightStartPoints = _bezierLineRightStart.GetPoints();
                    _bezierLineRightEndPoints = _bezierLineRightEnd.GetPoints();
                    if (IsRightFreeShap)
                    {
                        _bezierLineRightBorderBlackPoints = GetRightAdjustmentPoints();
                    }
                    else
                    {
                        _bezierLineRightBorderBlackPoints = _bezierLineRightBorderBlack.GetPoints();
                    }
                    _bezierLineLowerStartPoints = _bezierLineLowerStart.GetPoints();
                    _bezierLineLowerEndPoints = _bezierLineLowerEnd.GetPoints();
                    if (IsLowerFreeShap)
                    {
                        _bezierLineLowerBorderBlackPoints = GetLowerAdjustmentPoints();
                    }
                    else
                    {
                        _bezierLineLowerBorderBlackPoints = _bezierLineLowerBorderBlack.GetPoints();
                    }
                }

                else
                {
                    // With geometry unchecked, this branch performs the same steps as the
                    // unchecked case of the adjustment-points view. The twelve fields therefore
                    // end up the same whichever view is active.
                    if (tabIndex == 0)
                    {
                        _bezierLineLeftStartPoints = _bezierLineLeftStart.GetPoints();
                        _bezierLineLeftEndPoints = _bezierLineLeftEnd.GetPoints();
                        // The border list is again the same object as the end list, not a copy.
                        _bezierLineLeftBorderBlackPoints = _bezierLineLeftEndPoints;

                        _bezierLineUpperStartPoints = _bezierLineUpperStart.GetPoints();
                        _bezierLineUpperEndPoints = _bezierLineUpperEnd.GetPoints();
                        _bezierLineUpperBorderBlackPoints = _bezierLineUpperEndPoints;

                        _bezierLineRightStartPoints = _bezierLineRightStart.GetPoints();
                        _bezierLineRightEndPoints = _bezierLineRightEnd.GetPoints();
                        _bezierLineRightBorderBlackPoints = _bezierLineRightEndPoints;

                        _bezierLineLowerStartPoints = _bezierLineLowerStart.GetPoints();
                        _bezierLineLowerEndPoints = _bezierLineLowerEnd.GetPoints();
                        _bezierLineLowerBorderBlackPoints = _bezierLineLowerEndPoints;

                        return;
                    }

                    // These are separate locals from those in the other branch, since each branch
                    // is its own scope. They are filled before any source list is cleared.
                    List<System.Windows.Point> leftStarts = new List<System.Windows.Point>();
                    List<System.Windows.Point> leftBorderBlackPoints = new List<System.Windows.Point>();
                    List<System.Windows.Point> rightStarts = new List<System.Windows.Point>();
                    List<System.Windows.Point> rightBorderBlackPoints = new List<System.Windows.Point>();
                    List<System.Windows.Point> upperStarts = new List<System.Windows.Point>();
                    List<System.Windows.Point> upperEnds = new List<System.Windows.Point>();
                    List<System.Windows.Point> upperBorderBlackPoints = new List<System.Windows.Point>();
                    List<System.Windows.Point> lowerStarts = new List<System.Windows.Point>();
                    List<System.Windows.Point> lowerBorderBlackPoints = new List<System.Windows.Point>();

                    //Left Adjustment Points
                    {
                        // The left start points are pinned to X = 0 with Y kept. The end field
                        // then shares this list, as in the adjustment-points view.
                        _bezierLineLeftStartPoints = _bezierLineLeftStart.GetPoints();
                        for (int pointsCnt = 0; pointsCnt < _bezierLineLeftStartPoints.Count; pointsCnt++)
                        {
                            leftStarts.Add(new System.Windows.Point { X = 0, Y = _bezierLineLeftStartPoints[pointsCnt].Y });
                        }
                        _bezierLineLeftStartPoints.Clear();
                        _bezierLineLeftStartPoints = leftStarts;

                        _bezierLineLeftEndPoints = _bezierLineLeftEnd.GetPoints();
                        _bezierLineLeftEndPoints.Clear();
                        _bezierLineLeftEndPoints = _bezierLineLeftStartPoints;

                        if (IsLeftFreeShap)
                        {
                            _bezierLineLeftBorderBlackPoints = GetLeftAdjustmentPoints();
                        }
                        else
                        {
                            // The left border points are copied unchanged into
                            // leftBorderBlackPoints, and the source list is cleared afterwards.
                            _bezierLineLeftBorderBlackPoints = _bezierLineLeftBorderBlack.GetPoints();
                            for (int pointsCnt = 0; pointsCnt < _bezierLineLeftBorderBlackPoints.Count; pointsCnt++)
                            {
                                leftBorderBlackPoints.Add(new System.Windows.Point { X = _bezierLineLeftBorderBlackPoints[pointsCnt].X, Y = _bezierLineLeftBorderBlackPoints[pointsCnt].Y });
                            }
                            _bezierLineLeftBorderBlackPoints.Clear();
                            _bezierLineLeftBorderBlackPoints = leftBorderBlackPoints;
                        }
                    }

                    //Right Adjustment Points
                    {
                        // The right start points are pinned to X = _zoomCanvas.Width, and the end
                        // field shares the resulting list.
                        _bezierLineRightStartPoints = _bezierLineRightStart.GetPoints();
                        for (int pointsCnt = 0; pointsCnt < _bezierLineRightStartPoints.Count; pointsCnt++)
                        {
                            rightStarts.Add(new System.Windows.Point { X = this._zoomCanvas.Width, Y = _bezierLineRightStartPoints[pointsCnt].Y });
                        }
                        _bezierLineRightStartPoints.Clear();
                        _bezierLineRightStartPoints = rightStarts;

                        _bezierLineRightEndPoints = _bezierLineRightEnd.GetPoints();
                        _bezierLineRightEndPoints.Clear();
                        _bezierLineRightEndPoints = _bezierLineRightStartPoints;

                        if (IsRightFreeShap)
                        {
                            _bezierLineRightBorderBlackPoints = GetRightAdjustmentPoints();
                        }
                        else
                        {
                            // The right border points are copied unchanged into
                            // rightBorderBlackPoints, and the source list is cleared afterwards.
                            _bezierLineRightBorderBlackPoints = _bezierLineRightBorderBlack.GetPoints();
                            for (int pointsCnt = 0; pointsCnt < _bezierLineRightBorderBlackPoints.Count; pointsCnt++)
                            {
                                rightBorderBlackPoints.Add(new System.Windows.Point { X = _bezierLineRightBorderBlackPoints[pointsCnt].X, Y = _bezierLineRightBorderBlackPoints[pointsCnt].Y });
                            }
                            _bezierLineRightBorderBlackPoints.Clear();
                            _bezierLineRightBorderBlackPoints = rightBorderBlackPoints;
                        }
                    }

                    //Upper Adjustment Points
                    {
                        // The upper start and end points both get Y = 0, each in its own list with
                        // its own X values.
                        _bezierLineUpperStartPoints = _bezierLineUpperStart.GetPoints();
                        for (int pointsCnt = 0; pointsCnt < _bezierLineUpperStartPoints.Count; pointsCnt++)
                        {
                            upperStarts.Add(new System.Windows.Point { X = _bezierLineUpperStartPoints[pointsCnt].X, Y = 0 });
                        }
                        _bezierLineUpperStartPoints.Clear();
                        _bezierLineUpperStartPoints = upperStarts;

                        _bezierLineUpperEndPoints = _bezierLineUpperEnd.GetPoints();
                        for (int pointsCnt = 0; pointsCnt < _bezierLineUpperEndPoints.Count; pointsCnt++)
                        {
                            upperEnds.Add(new System.Windows.Point { X = _bezierLineUpperEndPoints[pointsCnt].X, Y = 0 });
                        }
                        _bezierLineUpperEndPoints.Clear();
                        _bezierLineUpperEndPoints = upperEnds;

                        if (IsUpperFreeShap)
                        {
                            _bezierLineUpperBorderBlackPoints = GetUpperAdjustmentPoints();
                        }
                        else
                        {
                            // The upper border points are copied unchanged into
                            // upperBorderBlackPoints, and the source list is cleared afterwards.
                            _bezierLineUpperBorderBlackPoints = _bezierLineUpperBorderBlack.GetPoints();
                            for (int pointsCnt = 0; pointsCnt < _bezierLineUpperBorderBlackPoints.Count; pointsCnt++)
                            {
                                upperBorderBlackPoints.Add(new System.Windows.Point { X = _bezierLineUpperBorderBlackPoints[pointsCnt].X, Y = _bezierLineUpperBorderBlackPoints[pointsCnt].Y });
                            }
                            _bezierLineUpperBorderBlackPoints.Clear();
                            _bezierLineUpperBorderBlackPoints = upperBorderBlackPoints;
                        }
                    }

                    //Lower Adjustment Points
                    {
                        // The lower start points are pinned to Y = _zoomCanvas.Height, and the end
                        // field shares the resulting list.
                        _bezierLineLowerStartPoints = _bezierLineLowerStart.GetPoints();
                        foreach (var start in _bezierLineLowerStartPoints)
                        {
                            lowerStarts.Add(new System.Windows.Point() { X = start.X, Y = this._zoomCanvas.Height });
                        }
                        _bezierLineLowerStartPoints.Clear();
                        _bezierLineLowerStartPoints = lowerStarts;

                        _bezierLineLowerEndPoints = _bezierLineLowerEnd.GetPoints();
                        _bezierLineLowerEndPoints.Clear();
                        _bezierLineLowerEndPoints = _bezierLineLowerStartPoints;

                        if (IsLowerFreeShap)
                        {
                            _bezierLineLowerBorderBlackPoints = GetLowerAdjustmentPoints();
                        }
                        else
                        {
                            // The lower border points are copied unchanged into
                            // lowerBorderBlackPoints, and the source list is cleared afterwards.
                            _bezierLineLowerBorderBlackPoints = _bezierLineLowerBorderBlack.GetPoints();
                            for (int pointsCnt = 0; pointsCnt < _bezierLineLowerBorderBlackPoints.Count; pointsCnt++)
                            {
                                lowerBorderBlackPoints.Add(new System.Windows.Point { X = _bezierLineLowerBorderBlackPoints[pointsCnt].X, Y = _bezierLineLowerBorderBlackPoints[pointsCnt].Y });
                            }
                            _bezierLineLowerBorderBlackPoints.Clear();
                            _bezierLineLowerBorderBlackPoints = lowerBorderBlackPoints;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does no calculation itself. It only sets _uploadContentFlag to true, and the flag is
        /// never reset here, so repeated calls have the same effect as one.
        /// </summary>
        public void CalcContentBlending()
        {
           _uploadContentFlag=true;
        }

        /// <summary>
        /// Returns true only when a projector is set, its content outline exists, and some layout's
        /// first device ID equals the projector's ObjId. In that case the blended image is saved to
        /// contentFilePath and loaded as the background. In every other case it returns false and
        /// leaves the background unchanged.
        /// </summary>
        private bool MakeContentData()
        {
            bool ret = false;
            if (this._projectorObject != null)
            {
                // The path is built by plain string concatenation, not Path.Combine. The
                // object-space string and ImagePath must therefore supply the separator between
                // them themselves.
                string contentFilePath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + this._ebAdjustData.ImagePath;
                // The content areas are looked up by the projector's ObjId. A null result skips
                // all OpenCV work and gives false.
                ContentsOutlineObject contentOutlineData = IIAController.Controller.MasterDataManager.Default.GetContentAreasByFmpOutputId(this._projectorObject.ObjId);
                if (contentOutlineData != null)
                {
                    // A new controller is created on each call, and ClearEdgeBlendInstance is
                    // called once, before any layout is registered.
                    OpencvUtilController opencvEdgeBlending = new OpencvUtilController();
                    opencvEdgeBlending.ClearEdgeBlendInstance();
                    // Every layout is registered, including those whose device is another
                    // projector. The matching layout is chosen only afterwards, in the second
                    // loop.
                    foreach (var layoutData in contentOutlineData.PjLayoutInfo.PjLayoutList)
                    {
                        var rotation = layoutData.Rotation;
                        // CalculatePoints receives the layout's origin, size and rotation. Its
                        // results are passed in index order 1, 2, 4, 3, and index 0 is not passed,
                        // so the returned list needs at least five entries.
                        var basePoints = LorviZa.Utilities.ContourUtil.CalculatePoints(layoutData.StartX, layoutData.StartY, layoutData.LayoutWidth, layoutData.LayoutHeight, rotation);
                        opencvEdgeBlending.AddContentEdgeBlendInfo(layoutData.ObjId, layoutData.LayoutWidth, layoutData.LayoutHeight, basePoints[1], basePoints[2], basePoints[4], basePoints[3]);
                    }
                        // Only the first layout whose first device ID matches the projector is
                        // used, because the break ends the search. Layouts with an empty DevicseID
                        // list are skipped before index 0 is read.
                        foreach (var layoutData in contentOutlineData.PjLayoutInfo.PjLayoutList)
                    {
                        //接続機器を特定
                        if (layoutData.DevicseID.Count > 0 && layoutData.DevicseID[0].Equals(this._projectorObject.ObjId))
                        {
                            // Both factors start at 1. ContentsType 1 sets the up-down factor to
                            // -1, 2 sets the left-right factor to -1, and 3 sets both, giving (-1,
                            // -1). Any other value leaves both at 1.
                            double inversionUpDown = 1;
                            double inversionRightLeft = 1;
                            if (contentOutlineData.PjLayoutInfo.ContentsType == 1)//上下反転
                            {
                                inversionUpDown = -1;
                            }
                            else if (contentOutlineData.PjLayoutInfo.ContentsType == 2)//左右反転
                            {
                                inversionRightLeft = -1;
                            }
                            else if (contentOutlineData.PjLayoutInfo.ContentsType == 3)//上下,左右反転
                            {
                                inversionUpDown = -1;
                                inversionRightLeft = -1;
                            }
                            // Reads the fifth entry of _gammaList, so that list must hold at least
                            // five values. The image is written to the same path that is loaded
                            // next.
                            opencvEdgeBlending.SaveEdgeBlendIMG(layoutData.ObjId, this._gammaList[4], inversionUpDown, inversionRightLeft, contentFilePath);

                            // The file just written at contentFilePath is loaded through GetImage
                            // and shown as the page's background.
                            _backgroundImage.Source = GetImage(contentFilePath);
                            ret = true;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Leaves Bezier mode, then repaints the toolbar so the Select button is highlighted.
        /// </summary>
        private void SelectBtn_Click(object sender, RoutedEventArgs e)
        {
            this._bezierModeFlg = false;
            this.SetToolBarSelectedItem();
        }

        /// <summary>
        /// Enters Bezier mode, then repaints the toolbar so the Bezier button is highlighted.
        /// </summary>
        private void BezierBtn_Click(object sender, RoutedEventArgs e)
        {
            this._bezierModeFlg = true;
            this.SetToolBarSelectedItem();
        }

        /// <summary>
        /// Sets exactly one of the two buttons to Primary and the other to Secondary, according to
        /// _bezierModeFlg. It must be called after the flag changes, because the buttons do not
        /// track the flag on their own.
        /// </summary>
        private void SetToolBarSelectedItem()
        {
            if (this._bezierModeFlg)
            {
                this.selectBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                this.bezierBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
            }
            else
            {
                this.selectBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                this.bezierBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
            }
        }
    }
}
