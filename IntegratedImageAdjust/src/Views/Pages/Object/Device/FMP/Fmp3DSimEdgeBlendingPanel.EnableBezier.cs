/*
 * Manages the Bezier handle for the anchor points on the edge-blending canvas, through two
 * routines that share _selectedBezierPoint and _selectedBezierLine. ShowSelectedPoint makes one
 * anchor the selected one. If that anchor has Bezier enabled, it copies the matching stored
 * control point from one of eight Bezier line objects (a start line and an end line for each of
 * four sides) and draws the connector from that point to the anchor. EnableBezier switches Bezier
 * on for the selected anchor and places a new control point at a quarter or three quarters of the
 * canvas along that side. It writes that point into the line and pulls the side's middle anchor
 * onto the curve at the half mark. Both routines pick the side and slot from substrings of the
 * anchor's Tag and expect _selectedAnchorPoint to be set; EnableBezier then repositions the edge
 * blending, saves, and refreshes the projection markers and individual blending only if the middle
 * anchor moved.
 */
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using LorviZa.Controls;

namespace LorviZa.Views.Pages.Object.Device.FMP;

public partial class Fmp3DSimEdgeBlendingPanel : Wpf.Ui.Controls.UiPage, IComponentConnector
{
	/// <summary>
	/// アンカーポイントが選択されたら、ベジエが有効な場合はベジエラインとベジエポイントを表示して紐づける
	/// </summary>
	private void ShowSelectedPoint()
	{
		// Captures the anchor's coordinates as they are at selection time; nothing later in this
		// method reads _prePoint again.
		_prePoint.X = _selectedAnchorPoint.X;
		_prePoint.Y = _selectedAnchorPoint.Y;

		// 選択したポイント以外は非選択状態、自分自身は選択状態にする
		foreach (AnchorPoint point in _anchorPointList)
		{
			// Reference comparison, so only the exact selected instance is skipped and every other
			// entry in the list is cleared.
			if (point != _selectedAnchorPoint)
			{
				point.IsSelected = false;
			}
		}

		// Set after the loop, so the list ends with this anchor selected and every other entry
		// deselected.
		_selectedAnchorPoint.IsSelected = true;

		// ベジエラインの非表示
		SetBezierLineVisibility(false);

		// When Bezier is off, the connector stays hidden from the call above, and only the Bezier
		// point's selection flag is cleared at the end.
		if (_selectedAnchorPoint.IsEnableBezier)
		{
			// ベジエラインのZindexをアンカーポイントに合わせる
			System.Windows.Controls.Panel.SetZIndex(_selectedBezierLine, _selectedAnchorPoint.Zindex + 1);

			// 選択したアンカーポイントが左辺なら
			if (_selectedAnchorPoint.Tag.Contains("Left"))
			{
				// The side is decided first, then the slot by substring. Start1 and Start2 read
				// BezierPoint1 and BezierPoint2 of the side's start line, and End1 and End2 read
				// those of its end line; for example, a Tag containing "UpperEnd2" reads
				// _bezierLineUpperEnd.BezierPoint2. A Tag matching none of the four slots leaves
				// _selectedBezierPoint at whatever coordinates it already held.
				if (_selectedAnchorPoint.Tag.Contains("Start1"))
				{
					_selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint1.X;
					_selectedBezierPoint.Y = _bezierLineLeftStart.BezierPoint1.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("Start2"))
				{
					_selectedBezierPoint.X = _bezierLineLeftStart.BezierPoint2.X;
					_selectedBezierPoint.Y = _bezierLineLeftStart.BezierPoint2.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("End1"))
				{
					_selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint1.X;
					_selectedBezierPoint.Y = _bezierLineLeftEnd.BezierPoint1.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("End2"))
				{
					_selectedBezierPoint.X = _bezierLineLeftEnd.BezierPoint2.X;
					_selectedBezierPoint.Y = _bezierLineLeftEnd.BezierPoint2.Y;
				}
			}
			// 選択したアンカーポイントが上辺なら
			else if (_selectedAnchorPoint.Tag.Contains("Upper"))
			{
				if (_selectedAnchorPoint.Tag.Contains("Start1"))
				{
					_selectedBezierPoint.X = _bezierLineUpperStart.BezierPoint1.X;
					_selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint1.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("Start2"))
				{
					_selectedBezierPoint.X = _bezierLineUpperStart.BezierPoint2.X;
					_selectedBezierPoint.Y = _bezierLineUpperStart.BezierPoint2.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("End1"))
				{
					_selectedBezierPoint.X = _bezierLineUpperEnd.BezierPoint1.X;
					_selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint1.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("End2"))
				{
					_selectedBezierPoint.X = _bezierLineUpperEnd.BezierPoint2.X;
					_selectedBezierPoint.Y = _bezierLineUpperEnd.BezierPoint2.Y;
				}
			}
			// 選択したアンカーポイントが右辺なら
			else if (_selectedAnchorPoint.Tag.Contains("Right"))
			{
				if (_selectedAnchorPoint.Tag.Contains("Start1"))
				{
					_selectedBezierPoint.X = _bezierLineRightStart.BezierPoint1.X;
					_selectedBezierPoint.Y = _bezierLineRightStart.BezierPoint1.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("Start2"))
				{
					_selectedBezierPoint.X = _bezierLineRightStart.BezierPoint2.X;
					_selectedBezierPoint.Y = _bezierLineRightStart.BezierPoint2.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("End1"))
				{
					_selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint1.X;
					_selectedBezierPoint.Y = _bezierLineRightEnd.BezierPoint1.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("End2"))
				{
					_selectedBezierPoint.X = _bezierLineRightEnd.BezierPoint2.X;
					_selectedBezierPoint.Y = _bezierLineRightEnd.BezierPoint2.Y;
				}
			}
			// 選択したアンカーポイントが下辺なら
			else if (_selectedAnchorPoint.Tag.Contains("Lower"))
			{
				if (_selectedAnchorPoint.Tag.Contains("Start1"))
				{
					_selectedBezierPoint.X = _bezierLineLowerStart.BezierPoint1.X;
					_selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint1.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("Start2"))
				{
					_selectedBezierPoint.X = _bezierLineLowerStart.BezierPoint2.X;
					_selectedBezierPoint.Y = _bezierLineLowerStart.BezierPoint2.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("End1"))
				{
					_selectedBezierPoint.X = _bezierLineLowerEnd.BezierPoint1.X;
					_selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint1.Y;
				}
				else if (_selectedAnchorPoint.Tag.Contains("End2"))
				{
					_selectedBezierPoint.X = _bezierLineLowerEnd.BezierPoint2.X;
					_selectedBezierPoint.Y = _bezierLineLowerEnd.BezierPoint2.Y;
				}
			}

			// One above the anchor so the handle draws over it, matching the connector's Z-index
			// set earlier. The Tag takes the anchor's Key, tying the shared point to the anchor it
			// now belongs to.
			_selectedBezierPoint.Zindex = _selectedAnchorPoint.Zindex + 1;
			_selectedBezierPoint.Tag    = _selectedAnchorPoint.Key;

			// The connector runs from the control point (X1, Y1) to the anchor itself (X2, Y2).
			_selectedBezierLine.X1 = _selectedBezierPoint.X;
			_selectedBezierLine.Y1 = _selectedBezierPoint.Y;
			_selectedBezierLine.X2 = _selectedAnchorPoint.X;
			_selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

			// Move() comes after every position and Z-index assignment, so it works with the final
			// values.
			_selectedBezierPoint.IsSelected = false;
			_selectedBezierPoint.Move();

			// ベジエラインの表示
			SetBezierLineVisibility(true);
			// Returns here so the trailing deselect below runs only in the non-Bezier case; this
			// branch has already cleared the flag.
			return;
		}

		// The Bezier point is not moved or retagged here, so it keeps the position and Tag from
		// its last use.
		_selectedBezierPoint.IsSelected = false;
	}

	/// <summary>
	/// ベジエラインを有効にしているアンカーポイントが選択されたら、ベジエラインとベジエポイントを表示して紐づける
	/// </summary>
	private void EnableBezier()
	{
		// Edge位置を合わせるか
		var adjustEdge = false;
		// Holds the middle anchor's position before it is moved, so the method can later tell
		// whether it actually changed.
		var anchorPoint = new Point();

		// Set first, so a later ShowSelectedPoint for this anchor takes its Bezier branch and
		// reads back the control point stored below.
		_selectedAnchorPoint.IsEnableBezier = true;
		// ベジエラインのZindexをアンカーポイントに合わせる
		System.Windows.Controls.Panel.SetZIndex(_selectedBezierLine, _selectedAnchorPoint.Zindex + 1);

		// 選択したアンカーポイントが左辺なら
		if (_selectedAnchorPoint.Tag.Contains("Left"))
		{
			// Left and right sides call GetPoint with false and a distance along the canvas
			// height. Start1 and End1 use 0.25 and Start2 and End2 use 0.75, so an 800-high canvas
			// gives 200 and 600, and the middle anchor is sampled at 400. GetPoint is evaluated
			// twice, once per coordinate. If the Tag names no known side, no control point is
			// computed and no middle anchor moves, but the finishing steps still run.
			if (_selectedAnchorPoint.Tag.Contains("Start1"))
			{
				_selectedBezierPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.25).X;
				_selectedBezierPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.25).Y;
				// Stores the new control point in the line's first slot, the same slot
				// ShowSelectedPoint reads for Start1. Refresh follows the assignment.
				_bezierLineLeftStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);

				_bezierLineLeftStart.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("Start2"))
			{
				_selectedBezierPoint.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.75).X;
				_selectedBezierPoint.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height * 0.75).Y;
				_bezierLineLeftStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);

				_bezierLineLeftStart.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("End1"))
			{
				_selectedBezierPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.25).X;
				_selectedBezierPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.25).Y;

				_bezierLineLeftEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
				_bezierLineLeftEnd.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("End2"))
			{
				_selectedBezierPoint.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.75).X;
				_selectedBezierPoint.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height * 0.75).Y;

				_bezierLineLeftEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
				_bezierLineLeftEnd.Refresh();
			}

			// 中央のアンカーポイントをベジエライン上に移動する
			if (_selectedAnchorPoint.Tag.Contains("Start"))
			{
				// Any Start tag (Start1 or Start2) moves LeftStart3, and any End tag moves
				// LeftEnd3. Single() throws unless exactly one anchor carries that tag.
				var bp3 = _anchorPointList.Where(o => o.Tag.Equals("LeftStart3")).Single();

				// The old position is copied into a Point value, so the comparison below is not
				// affected by the assignments to bp3.
				anchorPoint = new Point(bp3.X, bp3.Y);

				// Sampled at half the canvas height from the same line object whose control point
				// was just assigned and refreshed above.
				bp3.X = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).X;
				bp3.Y = _bezierLineLeftStart.GetPoint(false, _canvas.Height / 2).Y;
				// Move() follows both coordinate assignments, so the marker is placed at the final
				// sampled point.
				bp3.Move();

				// Exact double comparison: any difference in X or Y, however small, sets
				// adjustEdge, and identical values leave it false.
				adjustEdge = anchorPoint.X != bp3.X || anchorPoint.Y != bp3.Y;
			}
			else if (_selectedAnchorPoint.Tag.Contains("End"))
			{
				var bp3 = _anchorPointList.Where(o => o.Tag.Equals("LeftEnd3")).Single();

				anchorPoint = new Point(bp3.X, bp3.Y);

				bp3.X = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).X;
				bp3.Y = _bezierLineLeftEnd.GetPoint(false, _canvas.Height / 2).Y;
				bp3.Move();

				adjustEdge = anchorPoint.X != bp3.X || anchorPoint.Y != bp3.Y;
			}
		}
		// 選択したアンカーポイントが上辺なら
		else if (_selectedAnchorPoint.Tag.Contains("Upper"))
		{
			if (_selectedAnchorPoint.Tag.Contains("Start1"))
			{
				// Upper and lower sides mirror the left and right sides but pass true with
				// distances along the canvas width. A 1200-wide canvas gives 300 for Start1 and
				// End1, 900 for Start2 and End2, and 600 for the middle anchor.
				_selectedBezierPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.25).X;
				_selectedBezierPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.25).Y;
				_bezierLineUpperStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);

				_bezierLineUpperStart.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("Start2"))
			{
				_selectedBezierPoint.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.75).X;
				_selectedBezierPoint.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width * 0.75).Y;
				_bezierLineUpperStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);

				_bezierLineUpperStart.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("End1"))
			{
				_selectedBezierPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.25).X;
				_selectedBezierPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.25).Y;

				_bezierLineUpperEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
				_bezierLineUpperEnd.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("End2"))
			{
				_selectedBezierPoint.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.75).X;
				_selectedBezierPoint.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width * 0.75).Y;

				_bezierLineUpperEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
				_bezierLineUpperEnd.Refresh();
			}

			// 中央のアンカーポイントをベジエライン上に移動する
			if (_selectedAnchorPoint.Tag.Contains("Start"))
			{
				// Same midpoint step as on the left side, using UpperStart3 or UpperEnd3 at half
				// the canvas width.
				var bp3 = _anchorPointList.Where(o => o.Tag.Equals("UpperStart3")).Single();

				anchorPoint = new Point(bp3.X, bp3.Y);

				bp3.X = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).X;
				bp3.Y = _bezierLineUpperStart.GetPoint(true, _canvas.Width / 2).Y;
				bp3.Move();

				adjustEdge = anchorPoint.X != bp3.X || anchorPoint.Y != bp3.Y;
			}
			else if (_selectedAnchorPoint.Tag.Contains("End"))
			{
				var bp3 = _anchorPointList.Where(o => o.Tag.Equals("UpperEnd3")).Single();

				anchorPoint = new Point(bp3.X, bp3.Y);

				bp3.X = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).X;
				bp3.Y = _bezierLineUpperEnd.GetPoint(true, _canvas.Width / 2).Y;
				bp3.Move();

				adjustEdge = anchorPoint.X != bp3.X || anchorPoint.Y != bp3.Y;
			}
		}
		// 選択したアンカーポイントが右辺なら
		else if (_selectedAnchorPoint.Tag.Contains("Right"))
		{
			if (_selectedAnchorPoint.Tag.Contains("Start1"))
			{
				// The right side repeats the left side's logic with the right start and end lines,
				// again along the canvas height.
				_selectedBezierPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.25).X;
				_selectedBezierPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.25).Y;
				_bezierLineRightStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);

				_bezierLineRightStart.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("Start2"))
			{
				_selectedBezierPoint.X = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.75).X;
				_selectedBezierPoint.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height * 0.75).Y;
				_bezierLineRightStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);

				_bezierLineRightStart.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("End1"))
			{
				_selectedBezierPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.25).X;
				_selectedBezierPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.25).Y;

				_bezierLineRightEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
				_bezierLineRightEnd.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("End2"))
			{
				_selectedBezierPoint.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.75).X;
				_selectedBezierPoint.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height * 0.75).Y;

				_bezierLineRightEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
				_bezierLineRightEnd.Refresh();
			}

			// 中央のアンカーポイントをベジエライン上に移動する
			if (_selectedAnchorPoint.Tag.Contains("Start"))
			{
				// Same midpoint step, using RightStart3 or RightEnd3 at half the canvas height.
				var bp3 = _anchorPointList.Where(o => o.Tag.Equals("RightStart3")).Single();

				anchorPoint = new Point(bp3.X, bp3.Y);

				bp3.X = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).X;
				bp3.Y = _bezierLineRightStart.GetPoint(false, _canvas.Height / 2).Y;
				bp3.Move();

				adjustEdge = anchorPoint.X != bp3.X || anchorPoint.Y != bp3.Y;
			}
			else if (_selectedAnchorPoint.Tag.Contains("End"))
			{
				var bp3 = _anchorPointList.Where(o => o.Tag.Equals("RightEnd3")).Single();

				anchorPoint = new Point(bp3.X, bp3.Y);

				bp3.X = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).X;
				bp3.Y = _bezierLineRightEnd.GetPoint(false, _canvas.Height / 2).Y;
				bp3.Move();

				adjustEdge = anchorPoint.X != bp3.X || anchorPoint.Y != bp3.Y;
			}
		}
		// 選択したアンカーポイントが下辺なら
		else if (_selectedAnchorPoint.Tag.Contains("Lower"))
		{
			if (_selectedAnchorPoint.Tag.Contains("Start1"))
			{
				// The lower side repeats the upper side's logic with the lower start and end
				// lines, along the canvas width.
				_selectedBezierPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.25).X;
				_selectedBezierPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.25).Y;
				_bezierLineLowerStart.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);

				_bezierLineLowerStart.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("Start2"))
			{
				_selectedBezierPoint.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.75).X;
				_selectedBezierPoint.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width * 0.75).Y;
				_bezierLineLowerStart.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);

				_bezierLineLowerStart.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("End1"))
			{
				_selectedBezierPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.25).X;
				_selectedBezierPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.25).Y;

				_bezierLineLowerEnd.BezierPoint1 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
				_bezierLineLowerEnd.Refresh();
			}
			else if (_selectedAnchorPoint.Tag.Contains("End2"))
			{
				_selectedBezierPoint.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.75).X;
				_selectedBezierPoint.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width * 0.75).Y;

				_bezierLineLowerEnd.BezierPoint2 = new Point(_selectedBezierPoint.X, _selectedBezierPoint.Y);
				_bezierLineLowerEnd.Refresh();
			}

			// 中央のアンカーポイントをベジエライン上に移動する
			if (_selectedAnchorPoint.Tag.Contains("Start"))
			{
				// Same midpoint step, using LowerStart3 or LowerEnd3 at half the canvas width.
				var bp3 = _anchorPointList.Where(o => o.Tag.Equals("LowerStart3")).Single();

				anchorPoint = new Point(bp3.X, bp3.Y);

				bp3.X = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).X;
				bp3.Y = _bezierLineLowerStart.GetPoint(true, _canvas.Width / 2).Y;
				bp3.Move();

				adjustEdge = anchorPoint.X != bp3.X || anchorPoint.Y != bp3.Y;
			}
			else if (_selectedAnchorPoint.Tag.Contains("End"))
			{
				var bp3 = _anchorPointList.Where(o => o.Tag.Equals("LowerEnd3")).Single();

				anchorPoint = new Point(bp3.X, bp3.Y);

				bp3.X = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).X;
				bp3.Y = _bezierLineLowerEnd.GetPoint(true, _canvas.Width / 2).Y;
				bp3.Move();

				adjustEdge = anchorPoint.X != bp3.X || anchorPoint.Y != bp3.Y;
			}
		}

		// Same finishing steps as the Bezier branch of ShowSelectedPoint, now using the control
		// point computed above rather than a stored one.
		_selectedBezierPoint.Zindex = _selectedAnchorPoint.Zindex + 1;
		_selectedBezierPoint.Tag    = _selectedAnchorPoint.Key;

		// The connector again runs from the new control point to the selected anchor.
		_selectedBezierLine.X1 = _selectedBezierPoint.X;
		_selectedBezierLine.Y1 = _selectedBezierPoint.Y;
		_selectedBezierLine.X2 = _selectedAnchorPoint.X;
		_selectedBezierLine.Y2 = _selectedAnchorPoint.Y;

		_selectedBezierPoint.IsSelected = false;
		// Moves the handle only after its coordinates, Z-index and Tag are final.
		_selectedBezierPoint.Move();

		// ベジエラインの表示
		SetBezierLineVisibility(true);

		// Edge位置の調整
		SetEdgeBlendingPos();

		// ポイントとラインの保存
		SavePointsAndLines();

		// 投射シミュレーターの表示変更と個別ブレンディングの更新
		if (adjustEdge)
		{
			// Runs only when a middle anchor moved. If it already sat exactly on the sampled
			// point, the edge position and saving above still happen, but the projection markers
			// and individual blending are not recomputed.
			UpdateProjectingMarkers();
			CalcIndividualBlending();
		}
	}
}
