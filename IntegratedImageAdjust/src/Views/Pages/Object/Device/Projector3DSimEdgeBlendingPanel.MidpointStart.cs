/*
 * Moves one edge of the edge-blending outline as a whole. Each method shifts the two corner
 * anchors of one edge by the same amount along one axis and clamps each corner on its own against
 * its paired anchor and a canvas bound. It then carries the shift that was actually applied over
 * to that edge's Bezier control points. With the curve updated, the edge's third anchor is
 * re-placed on it at half the canvas width or height, and the selected Bezier handle and its guide
 * line are brought in line. The methods share the page's anchor list, the per-edge Bezier lines,
 * the canvas and the selection fields, and each returns the applied shift of its first anchor.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Services;
using LorviZa.Views.Pages.Object.Device;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device;

/// <summary>
/// Projector3DSimEdgeBlendingPanel.xaml の相互作用ロジック
/// </summary>
public partial class Projector3DSimEdgeBlendingPanel : UiPage
{
    #region エッジブレンド

    /// <summary>
    /// 上部の水平方向の中点の移動処理
    /// </summary>
    /// <param name="variation"></param>
    /// <returns></returns>
    private double MidpointMovedForUpperStart(double variation)
    {
        // Single throws unless exactly one anchor carries the tag, so each of these five tags must
        // appear once in _anchorPointList before this runs.
        var anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart1")).Single();
        var anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart2")).Single();
        var anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();
        var anchorEnd1 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd1")).Single();
        var anchorEnd2 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd2")).Single();
        double vS1 = 0.0;   // 始点1側への移動量
        double vS2 = 0.0;   // 始点2側への移動量
        double yS1 = anchorStart1.Y;  // 始点1位置の退避
        double yS2 = anchorStart2.Y;  // 始点2位置の退避
        // Corner 1 is clamped to the range 0 to its own end anchor's Y. For example, Y=10 with
        // variation -25 gives -15, which is clamped to 0, so vS1 is -10 rather than -25.
        anchorStart1.Y += variation;
        if (anchorStart1.Y <= 0)
        {
            anchorStart1.Y = 0;
        }
        else if (anchorStart1.Y >= anchorEnd1.Y)
        {
            anchorStart1.Y = anchorEnd1.Y;
        }
        anchorStart1.Move();
        vS1 = anchorStart1.Y - yS1;
        // Corner 2 is clamped on its own, so when only one corner hits a limit, vS1 and vS2 differ
        // and the edge tilts instead of moving straight.
        anchorStart2.Y += variation;
        if (anchorStart2.Y <= 0)
        {
            anchorStart2.Y = 0;
        }
        else if (anchorStart2.Y >= anchorEnd2.Y)
        {
            anchorStart2.Y = anchorEnd2.Y;
        }
        anchorStart2.Move();
        vS2 = anchorStart2.Y - yS2;

        // The endpoints take the clamped positions. The control points are then shifted by the
        // applied displacement, not the raw variation, so the curve keeps its shape relative to
        // its ends.
        _bezierLineUpperStart.Point1 = new Point(anchorStart1.X, anchorStart1.Y);
        _bezierLineUpperStart.Point2 = new Point(anchorStart2.X, anchorStart2.Y);
        // Control points may leave the canvas by up to _overViewSize on either side. A shift that
        // would pass that band pins Y to the band's limit instead of being applied in part.
        if (_bezierLineUpperStart.BezierPoint1.Y + vS1 < -1 * _overViewSize)
        {
            _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, -1 * _overViewSize);
        }
        else if (_bezierLineUpperStart.BezierPoint1.Y + vS1 > _canvas.Height + _overViewSize)
        {
            _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _canvas.Height + _overViewSize);
        }
        else
        {
            _bezierLineUpperStart.BezierPoint1 = new Point(_bezierLineUpperStart.BezierPoint1.X, _bezierLineUpperStart.BezierPoint1.Y + vS1);
        }
        // Control point 2 follows corner 2's own applied shift vS2, which can differ from vS1.
        if (_bezierLineUpperStart.BezierPoint2.Y + vS2 < -1 * _overViewSize)
        {
            _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, -1 * _overViewSize);
        }
        else if (_bezierLineUpperStart.BezierPoint2.Y + vS2 > _canvas.Height + _overViewSize)
        {
            _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _canvas.Height + _overViewSize);
        }
        else
        {
            _bezierLineUpperStart.BezierPoint2 = new Point(_bezierLineUpperStart.BezierPoint2.X, _bezierLineUpperStart.BezierPoint2.Y + vS2);
        }
        // All four points of the line are set before Refresh and before GetPoint is read.
        _bezierLineUpperStart.Refresh();
        // The third anchor is placed at the point GetPoint returns for half the canvas width on
        // the updated curve.
        anchorStart3.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
        anchorStart3.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
        anchorStart3.Move();
        // When the selected anchor uses a Bezier handle, only the handle's Y is copied from the
        // matching control point, since this edge moves only vertically. If the selected anchor is
        // neither of this edge's two corners, the handle keeps its position, but the guide line is
        // still redrawn from handle to anchor.
        if (_selectedAnchorPoint.IsEnableBezier)
        {
            // ベジェ調整
            if (_selectedAnchorPoint.Tag.Equals("UpperStart1"))
            {
                _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint1.Y;
            }
            else if (_selectedAnchorPoint.Tag.Equals("UpperStart2"))
            {
                _selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint2.Y;
            }
            _selectedBezierLine.X1 = _selectedBezierPoint.X; _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
            _selectedBezierLine.X2 = _selectedAnchorPoint.X; _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
            _selectedBezierPoint.Move();
        }
        // Only corner 1's applied shift is returned; corner 2's may differ when it reached a
        // different limit.
        return vS1;
    }

    /// <summary>
    /// 右部の水平方向の中点の移動処理
    /// </summary>
    /// <param name="variation"></param>
    /// <returns></returns>
    private double MidpointMovedForRightStart(double variation)
    {
        // Same flow as the upper edge but along X: the right-edge corners move horizontally, and Y
        // is left untouched.
        var anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("RightStart1")).Single();
        var anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("RightStart2")).Single();
        var anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();
        var anchorEnd1 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd1")).Single();
        var anchorEnd2 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd2")).Single();
        double vS1 = 0.0;   // 始点1側への移動量
        double vS2 = 0.0;   // 始点2側への移動量
        double xS1 = anchorStart1.X;  // 始点1位置の退避
        double xS2 = anchorStart2.X;  // 始点2位置の退避
        // The range runs from the matching end anchor's X up to the canvas width. For example,
        // X=790 on an 800-wide canvas with variation +30 gives 820, which is clamped to 800, so
        // vS1 is 10.
        anchorStart1.X += variation;
        if (anchorStart1.X <= anchorEnd1.X)
        {
            anchorStart1.X = anchorEnd1.X;
        }
        else if (anchorStart1.X >= _canvas.Width)
        {
            anchorStart1.X = _canvas.Width;
        }
        anchorStart1.Move();
        vS1 = anchorStart1.X - xS1;
        // Corner 2 is checked against RightEnd2 and the canvas width separately from corner 1.
        anchorStart2.X += variation;
        if (anchorStart2.X <= anchorEnd2.X)
        {
            anchorStart2.X = anchorEnd2.X;
        }
        else if (anchorStart2.X >= _canvas.Width)
        {
            anchorStart2.X = _canvas.Width;
        }
        anchorStart2.Move();
        vS2 = anchorStart2.X - xS2;

        _bezierLineRightStart.Point1 = new Point(anchorStart1.X, anchorStart1.Y);
        _bezierLineRightStart.Point2 = new Point(anchorStart2.X, anchorStart2.Y);
        // Each control point's X is kept within -_overViewSize to the canvas width plus
        // _overViewSize, and its Y is kept as is.
        if (_bezierLineRightStart.BezierPoint1.X + vS1 < -1 * _overViewSize)
        {
            _bezierLineRightStart.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
        }
        else if (_bezierLineRightStart.BezierPoint1.X + vS1 > _canvas.Width + _overViewSize)
        {
            _bezierLineRightStart.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint1.Y);
        }
        else
        {
            _bezierLineRightStart.BezierPoint1 = new Point(_bezierLineRightStart.BezierPoint1.X + vS1, _bezierLineRightStart.BezierPoint1.Y);
        }
        if (_bezierLineRightStart.BezierPoint2.X + vS2 < -1 * _overViewSize)
        {
            _bezierLineRightStart.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
        }
        else if (_bezierLineRightStart.BezierPoint2.X + vS2 > _canvas.Width + _overViewSize)
        {
            _bezierLineRightStart.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineRightStart.BezierPoint2.Y);
        }
        else
        {
            _bezierLineRightStart.BezierPoint2 = new Point(_bezierLineRightStart.BezierPoint2.X + vS2, _bezierLineRightStart.BezierPoint2.Y);
        }
        _bezierLineRightStart.Refresh();
        // For this vertical edge, GetPoint is called with false and half the canvas height, where
        // the horizontal edges pass true and half the width.
        anchorStart3.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
        anchorStart3.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
        anchorStart3.Move();
        // Only the handle's X is synced here, matching the horizontal movement of this edge.
        if (_selectedAnchorPoint.IsEnableBezier)
        {
            // ベジェ調整
            if (_selectedAnchorPoint.Tag.Equals("RightStart1"))
            {
                _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint1.X;
            }
            else if (_selectedAnchorPoint.Tag.Equals("RightStart2"))
            {
                _selectedBezierPoint.X = _bezierLineRightStart.BezierPoint2.X;
            }
            _selectedBezierLine.X1 = _selectedBezierPoint.X; _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
            _selectedBezierLine.X2 = _selectedAnchorPoint.X; _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
            _selectedBezierPoint.Move();
        }
        // Returns corner 1's applied X shift, which is 0 when it was already at a limit and pushed
        // further.
        return vS1;
    }

    /// <summary>
    /// 下部の水平方向の中点の移動処理
    /// </summary>
    /// <param name="variation"></param>
    /// <returns></returns>
    private double MidpointMovedForLowerStart(double variation)
    {
        // Mirrors the upper edge in Y, but the range runs from the end anchor's Y down to the
        // canvas height instead of from 0.
        var anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart1")).Single();
        var anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart2")).Single();
        var anchorStart3 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();
        var anchorEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd1")).Single();
        var anchorEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd2")).Single();
        double vS1 = 0.0;   // 始点1側への移動量
        double vS2 = 0.0;   // 始点2側への移動量
        double yS1 = anchorStart1.Y;  // 始点1位置の退避
        double yS2 = anchorStart2.Y;  // 始点2位置の退避
        // With the end anchor at Y=500 and the start at 520, variation -40 gives 480, which is
        // clamped back to 500, so vS1 is -20.
        anchorStart1.Y += variation;
        if (anchorStart1.Y <= anchorEnd1.Y)
        {
            anchorStart1.Y = anchorEnd1.Y;
        }
        else if (anchorStart1.Y >= _canvas.Height)
        {
            anchorStart1.Y = _canvas.Height;
        }
        anchorStart1.Move();
        vS1 = anchorStart1.Y - yS1;
        // Corner 2 uses LowerEnd2 as its own lower limit.
        anchorStart2.Y += variation;
        if (anchorStart2.Y <= anchorEnd2.Y)
        {
            anchorStart2.Y = anchorEnd2.Y;
        }
        else if (anchorStart2.Y >= _canvas.Height)
        {
            anchorStart2.Y = _canvas.Height;
        }
        anchorStart2.Move();
        vS2 = anchorStart2.Y - yS2;

        _bezierLineLowerStart.Point1 = new Point(anchorStart1.X, anchorStart1.Y);
        _bezierLineLowerStart.Point2 = new Point(anchorStart2.X, anchorStart2.Y);
        // Control point clamping uses the same band, -_overViewSize to the height plus
        // _overViewSize, as the upper edge.
        if (_bezierLineLowerStart.BezierPoint1.Y + vS1 < -1 * _overViewSize)
        {
            _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, -1 * _overViewSize);
        }
        else if (_bezierLineLowerStart.BezierPoint1.Y + vS1 > _canvas.Height + _overViewSize)
        {
            _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _canvas.Height + _overViewSize);
        }
        else
        {
            _bezierLineLowerStart.BezierPoint1 = new Point(_bezierLineLowerStart.BezierPoint1.X, _bezierLineLowerStart.BezierPoint1.Y + vS1);
        }
        if (_bezierLineLowerStart.BezierPoint2.Y + vS2 < -1 * _overViewSize)
        {
            _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, -1 * _overViewSize);
        }
        else if (_bezierLineLowerStart.BezierPoint2.Y + vS2 > _canvas.Height + _overViewSize)
        {
            _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _canvas.Height + _overViewSize);
        }
        else
        {
            _bezierLineLowerStart.BezierPoint2 = new Point(_bezierLineLowerStart.BezierPoint2.X, _bezierLineLowerStart.BezierPoint2.Y + vS2);
        }
        _bezierLineLowerStart.Refresh();
        // The third lower anchor is re-placed on the updated curve at half the canvas width, as
        // for the upper edge.
        anchorStart3.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
        anchorStart3.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
        anchorStart3.Move();
        // The handle is synced only for LowerStart1 or LowerStart2, and only in Y.
        if (_selectedAnchorPoint.IsEnableBezier)
        {
            // ベジェ調整
            if (_selectedAnchorPoint.Tag.Equals("LowerStart1"))
            {
                _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint1.Y;
            }
            else if (_selectedAnchorPoint.Tag.Equals("LowerStart2"))
            {
                _selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint2.Y;
            }
            _selectedBezierLine.X1 = _selectedBezierPoint.X; _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
            _selectedBezierLine.X2 = _selectedAnchorPoint.X; _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
            _selectedBezierPoint.Move();
        }
        // Only corner 1's applied shift is returned.
        return vS1;
    }

    /// <summary>
    /// 左部の水平方向の中点の移動処理
    /// </summary>
    /// <param name="variation"></param>
    /// <returns></returns>
    private double MidpointMovedForLeftEnd(double variation)
    {
        // Unlike the other three methods, this one moves the End anchors of the left edge. The
        // Start anchors serve only as the lower X limit, and LeftEnd3 is the anchor re-placed on
        // the curve.
        var anchorStart1 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart1")).Single();
        var anchorStart2 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart2")).Single();
        var anchorEnd1 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd1")).Single();
        var anchorEnd2 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd2")).Single();
        var anchorEnd3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();
        double vS1 = 0.0;   // 始点1側への移動量
        double vS2 = 0.0;   // 始点2側への移動量
        // xS1 and xS2 hold the End anchors' X before the move, so vS1 and vS2 become the End
        // anchors' applied shifts.
        double xS1 = anchorEnd1.X;  // 始点1位置の退避
        double xS2 = anchorEnd2.X;  // 始点2位置の退避
        // The range runs from the paired Start anchor's X up to the canvas width. For example, a
        // Start anchor at 40 and an End anchor at 60 with variation -30 give 30, which is clamped
        // to 40, so vS1 is -20.
        anchorEnd1.X += variation;
        if (anchorEnd1.X <= anchorStart1.X)
        {
            anchorEnd1.X = anchorStart1.X;
        }
        else if (anchorEnd1.X >= _canvas.Width)
        {
            anchorEnd1.X = _canvas.Width;
        }
        anchorEnd1.Move();
        vS1 = anchorEnd1.X - xS1;
        anchorEnd2.X += variation;
        if (anchorEnd2.X <= anchorStart2.X)
        {
            anchorEnd2.X = anchorStart2.X;
        }
        else if (anchorEnd2.X >= _canvas.Width)
        {
            anchorEnd2.X = _canvas.Width;
        }
        anchorEnd2.Move();
        vS2 = anchorEnd2.X - xS2;

        // The left-end curve takes the two End anchors as its endpoints.
        _bezierLineLeftEnd.Point1 = new Point(anchorEnd1.X, anchorEnd1.Y);
        _bezierLineLeftEnd.Point2 = new Point(anchorEnd2.X, anchorEnd2.Y);
        // Control points shift in X by the End anchors' applied shifts, within -_overViewSize to
        // the width plus _overViewSize.
        if (_bezierLineLeftEnd.BezierPoint1.X + vS1 < -1 * _overViewSize)
        {
            _bezierLineLeftEnd.BezierPoint1 = new Point(-1 * _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
        }
        else if (_bezierLineLeftEnd.BezierPoint1.X + vS1 > _canvas.Width + _overViewSize)
        {
            _bezierLineLeftEnd.BezierPoint1 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint1.Y);
        }
        else
        {
            _bezierLineLeftEnd.BezierPoint1 = new Point(_bezierLineLeftEnd.BezierPoint1.X + vS1, _bezierLineLeftEnd.BezierPoint1.Y);
        }
        if (_bezierLineLeftEnd.BezierPoint2.X + vS2 < -1 * _overViewSize)
        {
            _bezierLineLeftEnd.BezierPoint2 = new Point(-1 * _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
        }
        else if (_bezierLineLeftEnd.BezierPoint2.X + vS2 > _canvas.Width + _overViewSize)
        {
            _bezierLineLeftEnd.BezierPoint2 = new Point(_canvas.Width + _overViewSize, _bezierLineLeftEnd.BezierPoint2.Y);
        }
        else
        {
            _bezierLineLeftEnd.BezierPoint2 = new Point(_bezierLineLeftEnd.BezierPoint2.X + vS2, _bezierLineLeftEnd.BezierPoint2.Y);
        }

        _bezierLineLeftEnd.Refresh();
        // As on the right edge, GetPoint is called with false and half the canvas height to place
        // LeftEnd3.
        anchorEnd3.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
        anchorEnd3.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
        anchorEnd3.Move();
        // The handle is synced only when LeftEnd1 or LeftEnd2 is selected, and only its X is
        // copied.
        if (_selectedAnchorPoint.IsEnableBezier)
        {
            // ベジェ調整
            if (_selectedAnchorPoint.Tag.Equals("LeftEnd1"))
            {
                _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint1.X;
            }
            else if (_selectedAnchorPoint.Tag.Equals("LeftEnd2"))
            {
                _selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint2.X;
            }
            _selectedBezierLine.X1 = _selectedBezierPoint.X; _selectedBezierLine.Y1 = _selectedBezierPoint.Y;
            _selectedBezierLine.X2 = _selectedAnchorPoint.X; _selectedBezierLine.Y2 = _selectedAnchorPoint.Y;
            _selectedBezierPoint.Move();
        }
        // Returns the applied X shift of LeftEnd1.
        return vS1;
    }
    #endregion
}
