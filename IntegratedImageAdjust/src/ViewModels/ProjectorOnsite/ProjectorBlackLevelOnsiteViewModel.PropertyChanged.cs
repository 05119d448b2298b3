/*
 * Handles every property change of the black-level onsite view model. It mirrors the new value
 * into the edge-blending panel, the working adjustment data (_ebAdjustData) and the history data
 * (edgeBlendBLDataHistory), and picks a SEND_CODE for the change. Before the switch, both data
 * objects are cloned into oldEbAdjustData and oldHistoryEbAdjustData, unless an undo/redo, reset,
 * RGB or border change is in progress or lockedChanging is off. Border and keystone edits become
 * signed deltas for the panel's MidpointMoved, with border deltas clamped to the panel resolution.
 * The history keeps linked and UnLink copies of each side's values, and GeometryChecked decides
 * which copy an edit goes into. After the switch, the SEND_CODE is either queued in the panel's
 * sendCodesList or sent through SendDataMode, together with any codes already queued.
 */
using CommonEnum = LorviZa.Common.CommonEnum;
namespace LorviZa.ViewModels.ProjectorOnsite;

using System;
using System.Net.NetworkInformation;
using System.Windows;
using LorviZa.Common;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using System.Threading;
using LorviZa.Utilities;
using log4net;
using System.IO.Compression;
using LorviZa.Service;
using static LorviZa.Utilities.LogUtils;
using System.Runtime.CompilerServices;
using System.Management;
using System.Linq;

/// <summary>
/// ProjectorBlackLevelOnsiteViewModel
/// </summary>
public partial class ProjectorBlackLevelOnsiteViewModel : BasePageViewModel
{
	/// <summary>
	/// 当属性值变化时引发的事件。
	/// </summary>
	/// <param name="e">事件参数</param>
	protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
	{
		// The base handler runs before the null checks, so it still runs when a missing
		// collaborator or property name makes this method return early.
		base.OnPropertyChanged(e);

		// The four collaborators and the property name must all be set. The first null one throws,
		// is logged, and ends the method before any snapshot, switch case or send happens.
		try
		{
			DebugInfo.GetLocation();

			// Each discard-with-throw line only tests for null; nothing is assigned. Because
			// _ebAdjustData can be tested with ?? and its members are assigned through it, it is a
			// reference type.
			_ = _ebAdjustData ?? throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustData is null"));
			_ = _edgeBlendingPageVM ?? throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPageVM is null"));
			_ = _edgeBlendingPage ?? throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPage is null"));
			_ = _edgeBlendingPanel ?? throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPanel is null"));
			// A null PropertyName means "every property changed" under the INotifyPropertyChanged
			// convention. Here it is rejected, so the switch and the Equals calls in the send
			// filter below never see null.
			_ = e.PropertyName ?? throw new InvalidOperationException(DebugInfo.FormatMessage("e.PropertyName is null"));
		}
		catch (InvalidOperationException ex)
		{
			// The exception is logged with a null second argument. The return skips both the
			// switch and the send step, so nothing is queued or sent for this notification.
			LogUtils.Error(ex, null);
			return;
		}

		// 缓存更改前属性数据
		int leftKeystoneArea = 0;
		// The snapshot is taken only when lockedChanging is set and none of these are active: RGB
		// editing, undo/redo, midpoint change, data reset, color reset, or border-value change.
		// Nested or replayed changes therefore do not overwrite the pre-change copies.
		if ((!_isRgbChanging) && (!_edgeBlendingPanel.isUndoOrRedo)
			&& (!_edgeBlendingPanel.isMidChanged) && (!isResetData) && (!isResetColorData)
			&& (lockedChanging) && (!isBorderValueChanging))
		{
			// Both objects are cloned before any case below edits them, so the copies hold the
			// state from before this change. The history clone is taken at the same moment, so the
			// two copies always describe the same point in time.
			oldEbAdjustData = _ebAdjustData.Clone();
			//ダーティマークを付けました。作業中に、履歴として使ってます
			oldHistoryEbAdjustData = edgeBlendBLDataHistory.Clone();
		}

		// Each case keys on the property name string. A name with no case falls through to the
		// send step with whatever SEND_CODE was last assigned.
		switch (e.PropertyName)
		{
			// lockedChanging is cleared while the area flags and page index are updated. If the
			// setters below raise change notifications, those nested calls skip the snapshot and
			// fail the lockedChanging test in the send step. The flag is set back to true before
			// the break, so this change itself can still be sent.
			case "EdgeBlendingIdx":
				this.SEND_CODE = 21102;
				this.lockedChanging = false;
				// Indexes above 2 select free-shape mode and hide all four areas. For example,
				// index 3 sets IsFreeShapeMode and clears every IsShow*Area flag, while indexes 0
				// to 2 copy the four show flags from the edge-blending page view model.
				if (this.EdgeBlendingIdx > 2)
				{
					this.IsFreeShapeMode = true;
					this.IsShowLeftArea = false;
					this.IsShowLowerArea = false;
					this.IsShowUpperArea = false;
					this.IsShowRightArea = false;
				}
				else
				{
					this.IsFreeShapeMode = false;
					this.IsShowLeftArea = this._edgeBlendingPageVM.IsShowLeft;
					this.IsShowLowerArea = this._edgeBlendingPageVM.IsShowLower;
					this.IsShowUpperArea = this._edgeBlendingPageVM.IsShowUpper;
					this.IsShowRightArea = this._edgeBlendingPageVM.IsShowRight;
				}

				// The page view model gets the new index first, then the panel rebuilds its
				// individual data from the updated state.
				this._edgeBlendingPageVM.EdgeBlendingIdx = EdgeBlendingIdx;
				this._edgeBlendingPanel.MakeIndividualData();
				this.lockedChanging = true;
				break;
			// The panel's geometry flags are updated on every call. The projector command, the
			// data swap and the redraw happen only outside initialization; during init, only
			// MakeIndividualData runs after this block.
			case "GeometryChecked":
				this._edgeBlendingPanel.IsShowGeometry = IsShowGeometry;
				this._edgeBlendingPanel.GeometryChecked = GeometryChecked;
				if (!this.IsInit)
				{
					// Everything inside the lambda runs through ProgressBarWindow.ShowDialog. The
					// panel reload and redraw that follow come after that call in source order.
					ProgressBarWindow.ShowDialog(() =>
					{
						// The geometry flag goes out as 1 or 0 before the data swap below. The
						// swap then loads the value set that matches the new flag.
						this.SendGeometry(this.GeometryChecked ? 1 : 0);
						// Unchecking geometry loads the UnLink copy of each side into
						// _ebAdjustData, and checking it loads the linked copy. Each branch
						// touches six fields on each of the four sides: OutsideArea, KeystoneArea,
						// BlackBorderWidth, AdjustmentPoints, Points and FreeShape.
						if (!GeometryChecked)
						{
							//onSend ↑画像合わせ がオフ
							//⇒左辺左端の黒枠領域
							_ebAdjustData.EbLocationL.OutsideArea = edgeBlendBLDataHistory.EbLocationL.OutsideAreaUnLink;
							//⇒左辺Keystone領域
							_ebAdjustData.EbLocationL.KeystoneArea = edgeBlendBLDataHistory.EbLocationL.KeystoneAreaUnLink;
							//⇒Black Level domain left offset
							_ebAdjustData.BlLocationL.BlackBorderWidth = edgeBlendBLDataHistory.BlLocationL.BlackBorderWidthUnLink;
							//⇒Black Level domain adjustment points
							_ebAdjustData.BlLocationL.AdjustmentPoints = edgeBlendBLDataHistory.BlLocationL.AdjustmentPointsUnLink;

							// Points and FreeShape for the left side come from the UnLink copy,
							// like the four fields above them.
							_ebAdjustData.BlLocationL.Points = edgeBlendBLDataHistory.BlLocationL.PointsUnLink;
							_ebAdjustData.BlLocationL.FreeShape = edgeBlendBLDataHistory.BlLocationL.FreeShapeUnLink;

							//⇒上辺の上端の黒枠領域
							_ebAdjustData.EbLocationT.OutsideArea = edgeBlendBLDataHistory.EbLocationT.OutsideAreaUnLink;
							//⇒上辺Keystone領域
							_ebAdjustData.EbLocationT.KeystoneArea = edgeBlendBLDataHistory.EbLocationT.KeystoneAreaUnLink;
							//⇒Black Level domain upper offset
							_ebAdjustData.BlLocationT.BlackBorderWidth = edgeBlendBLDataHistory.BlLocationT.BlackBorderWidthUnLink;
							//⇒Black Level domain adjustment points
							_ebAdjustData.BlLocationT.AdjustmentPoints = edgeBlendBLDataHistory.BlLocationT.AdjustmentPointsUnLink;

							// The upper side follows the same six-field UnLink copy as the left
							// side.
							_ebAdjustData.BlLocationT.Points = edgeBlendBLDataHistory.BlLocationT.PointsUnLink;
							_ebAdjustData.BlLocationT.FreeShape = edgeBlendBLDataHistory.BlLocationT.FreeShapeUnLink;

							//⇒右辺右端の黒枠領域
							_ebAdjustData.EbLocationR.OutsideArea = edgeBlendBLDataHistory.EbLocationR.OutsideAreaUnLink;
							//⇒右辺Keystone領域
							_ebAdjustData.EbLocationR.KeystoneArea = edgeBlendBLDataHistory.EbLocationR.KeystoneAreaUnLink;
							//⇒Black Level domain right offset
							_ebAdjustData.BlLocationR.BlackBorderWidth = edgeBlendBLDataHistory.BlLocationR.BlackBorderWidthUnLink;
							//⇒Black Level domain adjustment points
							_ebAdjustData.BlLocationR.AdjustmentPoints = edgeBlendBLDataHistory.BlLocationR.AdjustmentPointsUnLink;

							// The right side's Points and FreeShape also come from their UnLink
							// fields.
							_ebAdjustData.BlLocationR.Points = edgeBlendBLDataHistory.BlLocationR.PointsUnLink;
							_ebAdjustData.BlLocationR.FreeShape = edgeBlendBLDataHistory.BlLocationR.FreeShapeUnLink;

							//⇒下辺の下端の黒枠領域
							_ebAdjustData.EbLocationB.OutsideArea = edgeBlendBLDataHistory.EbLocationB.OutsideAreaUnLink;
							//⇒下辺Keystone領域
							_ebAdjustData.EbLocationB.KeystoneArea = edgeBlendBLDataHistory.EbLocationB.KeystoneAreaUnLink;
							//⇒Black Level domain lower offset
							_ebAdjustData.BlLocationB.BlackBorderWidth = edgeBlendBLDataHistory.BlLocationB.BlackBorderWidthUnLink;
							//⇒Black Level domain adjustment points
							_ebAdjustData.BlLocationB.AdjustmentPoints = edgeBlendBLDataHistory.BlLocationB.AdjustmentPointsUnLink;

							// The lower side completes the 24 fields restored from the UnLink
							// copy.
							_ebAdjustData.BlLocationB.Points = edgeBlendBLDataHistory.BlLocationB.PointsUnLink;
							_ebAdjustData.BlLocationB.FreeShape = edgeBlendBLDataHistory.BlLocationB.FreeShapeUnLink;
						}
						else
						{
							//onSend ↑画像合わせ がオン
							//⇒左辺左端の黒枠領域
							_ebAdjustData.EbLocationL.OutsideArea = edgeBlendBLDataHistory.EbLocationL.OutsideArea;
							//⇒左辺Keystone領域
							_ebAdjustData.EbLocationL.KeystoneArea = edgeBlendBLDataHistory.EbLocationL.KeystoneArea;
							//⇒Black Level domain left offset
							_ebAdjustData.BlLocationL.BlackBorderWidth = edgeBlendBLDataHistory.BlLocationL.BlackBorderWidth;
							//⇒Black Level domain adjustment points
							_ebAdjustData.BlLocationL.AdjustmentPoints = edgeBlendBLDataHistory.BlLocationL.AdjustmentPoints;

							// In the linked branch, the left side's Points and FreeShape come from
							// the plain (linked) fields of the history.
							_ebAdjustData.BlLocationL.Points = edgeBlendBLDataHistory.BlLocationL.Points;
							_ebAdjustData.BlLocationL.FreeShape = edgeBlendBLDataHistory.BlLocationL.FreeShape;

							//⇒上辺の上端の黒枠領域
							_ebAdjustData.EbLocationT.OutsideArea = edgeBlendBLDataHistory.EbLocationT.OutsideArea;
							//⇒上辺Keystone領域
							_ebAdjustData.EbLocationT.KeystoneArea = edgeBlendBLDataHistory.EbLocationT.KeystoneArea;
							//⇒Black Level domain upper offset
							_ebAdjustData.BlLocationT.BlackBorderWidth = edgeBlendBLDataHistory.BlLocationT.BlackBorderWidth;
							//⇒Black Level domain adjustment points
							_ebAdjustData.BlLocationT.AdjustmentPoints = edgeBlendBLDataHistory.BlLocationT.AdjustmentPoints;

							// The upper side's linked Points and FreeShape are restored the same
							// way.
							_ebAdjustData.BlLocationT.Points = edgeBlendBLDataHistory.BlLocationT.Points;
							_ebAdjustData.BlLocationT.FreeShape = edgeBlendBLDataHistory.BlLocationT.FreeShape;

							//⇒右辺右端の黒枠領域
							_ebAdjustData.EbLocationR.OutsideArea = edgeBlendBLDataHistory.EbLocationR.OutsideArea;
							//⇒右辺Keystone領域
							_ebAdjustData.EbLocationR.KeystoneArea = edgeBlendBLDataHistory.EbLocationR.KeystoneArea;
							//⇒Black Level domain right offset
							_ebAdjustData.BlLocationR.BlackBorderWidth = edgeBlendBLDataHistory.BlLocationR.BlackBorderWidth;
							//⇒Black Level domain adjustment points
							_ebAdjustData.BlLocationR.AdjustmentPoints = edgeBlendBLDataHistory.BlLocationR.AdjustmentPoints;

							// The right side's linked Points and FreeShape follow the same
							// pattern.
							_ebAdjustData.BlLocationR.Points = edgeBlendBLDataHistory.BlLocationR.Points;
							_ebAdjustData.BlLocationR.FreeShape = edgeBlendBLDataHistory.BlLocationR.FreeShape;

							//⇒下辺の下端の黒枠領域
							_ebAdjustData.EbLocationB.OutsideArea = edgeBlendBLDataHistory.EbLocationB.OutsideArea;
							//⇒下辺Keystone領域
							_ebAdjustData.EbLocationB.KeystoneArea = edgeBlendBLDataHistory.EbLocationB.KeystoneArea;
							//⇒Black Level domain lower offset
							_ebAdjustData.BlLocationB.BlackBorderWidth = edgeBlendBLDataHistory.BlLocationB.BlackBorderWidth;
							//⇒Black Level domain adjustment points
							_ebAdjustData.BlLocationB.AdjustmentPoints = edgeBlendBLDataHistory.BlLocationB.AdjustmentPoints;

							// The lower side completes the 24 fields restored from the linked
							// copy.
							_ebAdjustData.BlLocationB.Points = edgeBlendBLDataHistory.BlLocationB.Points;
							_ebAdjustData.BlLocationB.FreeShape = edgeBlendBLDataHistory.BlLocationB.FreeShape;
						}

						// SetUndoHistoryData(true) is called only after all 24 fields are swapped,
						// so whatever it records reflects the restored values rather than the
						// pre-toggle ones.
						SetUndoHistoryData(true);
						// The page view model gets the same data object reference, so both view
						// models work on one shared instance after the toggle.
						this._edgeBlendingPageVM._ebAdjustData = _ebAdjustData;
						// If pjController is null, the null-conditional call sends nothing.
						// Otherwise the whole swapped data set goes out in one call, with the
						// arguments 20000 and false.
						this.pjController?.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, 20000, false);
					});
					// isOppositeGeometryChecked holds the inverse of GeometryChecked only while
					// midpoints are reset and the data is reloaded. It is set back to true before
					// the adjustment point values are read again.
					this._edgeBlendingPanel.isOppositeGeometryChecked = !GeometryChecked;
					// The order matters: midpoints are reset, the data is reloaded with the
					// current undo/redo flag, the flag is restored, and only then are the
					// adjustment point values recomputed from the reloaded panel.
					this._edgeBlendingPanel.ResetMidPoints();
					this._edgeBlendingPage.LoadedEdgeBlendingBLData(_ebAdjustData, this._edgeBlendingPanel.isUndoOrRedo);
					this._edgeBlendingPanel.isOppositeGeometryChecked = true;
					this._edgeBlendingPanel.GetAdjustmentPointsValueForMovePoint();

					//表示したい線↓
					this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LeftFrame, (this.IsShowLeftArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.LeftFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
					this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.UpperFrame, (this.IsShowUpperArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.UpperFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
					this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.RightFrame, (this.IsShowRightArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.RightFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
					this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LowerFrame, (this.IsShowLowerArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.LowerFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
				}
				// This rebuild runs both during init and after a live toggle, so the panel's
				// individual data always follows the new geometry flags.
				this._edgeBlendingPanel.MakeIndividualData();
				break;
			// The panel gets the new mode and rebuilds before the init check, so the display
			// follows the value even during initialization.
			case "ModeSelectIndex"://Black Border Area Mode
				this._edgeBlendingPanel.ModeSelectIndex = ModeSelectIndex;
				this._edgeBlendingPanel.MakeIndividualData();
				// During init the break leaves SEND_CODE unchanged. If the panel is in onsite
				// operation, the send step after the switch still queues whatever SEND_CODE
				// already holds.
				if (this.IsInit)
				{
					break;
				}
				SEND_CODE = 21101;
				// The mode goes into both the working data and the history, with no split between
				// linked and UnLink values.
				_ebAdjustData.EbSetting.BlackLevelArea = ModeSelectIndex;
				edgeBlendBLDataHistory.EbSetting.BlackLevelArea = ModeSelectIndex;
				break;
			// The border delta is measured from _oldLeftBorderBlack and clamped so that left plus
			// right, and the keystone total when geometry is on, does not exceed the width.
			// Example: width 1920, right 300, old left 100, new left 1700, geometry off. Since
			// 1700 + 300 = 2000 > 1920, the delta becomes 1920 - 300 - 100 = 1520 instead of 1600.
			case "LeftBlackBorderValue":
				// The panel is moved only when the value differs from _preLeftBorderBlack. The
				// size of the move comes from _oldLeftBorderBlack, not from _preLeftBorderBlack.
				if (this._preLeftBorderBlack != LeftBlackBorderValue)
				{
					// 左辺黒枠領域値変更時フレーム数計算ロジック
					int changeFrameWidth = LeftBlackBorderValue - this._oldLeftBorderBlack;
					// The keystone total adds Start and End of both the left and right locations,
					// because both sides share the horizontal resolution.
					int keystoneAreaTotal = _ebAdjustData.EbLocationL.Start + _ebAdjustData.EbLocationL.End + _ebAdjustData.EbLocationR.Start + _ebAdjustData.EbLocationR.End;
					// With geometry on, the keystone total counts against the width. Example:
					// width 1920, right 300, keystone total 120, old left 100, new left 1600.
					// Since 2020 > 1920, the delta becomes 1920 - 300 - 100 - 120 = 1400.
					if (this.GeometryChecked)
					{
						// 値変更時の左辺と右辺の水平黒枠領域値の合計値とKeystone値の合計値が水平解像を超える場合
						if ((LeftBlackBorderValue + RightBlackBorderValue + keystoneAreaTotal) > (this._edgeBlendingPanel._resolutionInfo.Width))
						{
							// 水平解像 - 右辺水平黒枠領域値 - 左辺水平黒枠領域値変更前の値 - Keystone値 = 変更後の水平黒枠領域値の変更幅
							changeFrameWidth = this._edgeBlendingPanel._resolutionInfo.Width - this.RightBlackBorderValue - this._oldLeftBorderBlack - keystoneAreaTotal;
						}
					}
					else if ((LeftBlackBorderValue + RightBlackBorderValue) > (this._edgeBlendingPanel._resolutionInfo.Width))
					{
						// 水平解像 - 右辺水平黒枠領域値 - 左辺水平黒枠領域値変更前の値 = 変更後の水平黒枠領域値の変更幅
						changeFrameWidth = this._edgeBlendingPanel._resolutionInfo.Width - this.RightBlackBorderValue - this._oldLeftBorderBlack;
					}

					// The zeros fill the keystone-only arguments. The last flag is true only
					// outside init and only while adjustment points are hidden.
					this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.LeftBorderWidth, changeFrameWidth, 0, 0, 0, (!this.IsInit) && !this.IsShowAdjustmentPoint);
				}

				// Outside init, the working data always takes the new value. In the history,
				// GeometryChecked picks the field: the linked OutsideArea or OutsideAreaUnLink.
				if (!this.IsInit)
				{
					SEND_CODE = 24101;
					_ebAdjustData.EbLocationL.OutsideArea = LeftBlackBorderValue;
					if (GeometryChecked)
					{
						edgeBlendBLDataHistory.EbLocationL.OutsideArea = LeftBlackBorderValue;
					}
					else
					{
						edgeBlendBLDataHistory.EbLocationL.OutsideAreaUnLink = LeftBlackBorderValue;
					}
				}

				// _oldLeftBorderBlack is updated even during init and even when no move happened,
				// so the next delta starts from this value. It stores the requested value, not the
				// clamped one.
				this._oldLeftBorderBlack = LeftBlackBorderValue;
				break;

			// The keystone move is a signed delta from _oldLeftKeystoneArea. Example: old 40, new
			// 25 gives leftKeystoneArea = 15, and -15 is passed. Both branches also pass the new
			// value, the old value and the current left border value.
			case "LeftKeystoneAreaValue":
				if (this._preLeftKeystoneArea != LeftKeystoneAreaValue)
				{
					// 左辺Keystone値変更ロジック
					if (LeftKeystoneAreaValue >= this._oldLeftKeystoneArea)
					{
						this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.LeftBorderKeystoneArea, (LeftKeystoneAreaValue - this._oldLeftKeystoneArea), LeftKeystoneAreaValue, this._oldLeftKeystoneArea, LeftBlackBorderValue, (!this.IsInit) && !this.IsShowAdjustmentPoint);
					}
					else
					{
						leftKeystoneArea = this._oldLeftKeystoneArea - LeftKeystoneAreaValue;
						this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.LeftBorderKeystoneArea, (-leftKeystoneArea), LeftKeystoneAreaValue, this._oldLeftKeystoneArea, LeftBlackBorderValue, (!this.IsInit) && !this.IsShowAdjustmentPoint);
					}
				}

				// As with the border value, the working KeystoneArea always changes, while the
				// history field follows GeometryChecked.
				if (!this.IsInit)
				{
					SEND_CODE = 24102;
					_ebAdjustData.EbLocationL.KeystoneArea = LeftKeystoneAreaValue;
					if (GeometryChecked)
					{
						edgeBlendBLDataHistory.EbLocationL.KeystoneArea = LeftKeystoneAreaValue;
					}
					else
					{
						edgeBlendBLDataHistory.EbLocationL.KeystoneAreaUnLink = LeftKeystoneAreaValue;
					}
				}

				// The stored previous keystone value is updated on every call, including init and
				// unchanged values.
				this._oldLeftKeystoneArea = LeftKeystoneAreaValue;
				break;
			// The upper border uses the vertical rules: height instead of width, with the lower
			// border and the upper/lower keystone total. Example: height 1080, lower 200, old
			// upper 50, new upper 950, geometry off. Since 1150 > 1080, the delta becomes 1080 -
			// 200 - 50 = 830.
			case "UpperBlackBorderValue":
				if (this._preUpperBorderBlack != UpperBlackBorderValue)
				{
					// 上辺黒枠領域値変更時フレーム数計算ロジック
					int changeFrameWidth = UpperBlackBorderValue - this._oldUpperBorderBlack;
					// The keystone total adds Start and End of both the top and bottom locations,
					// which share the vertical resolution.
					int keystoneAreaTotal = _ebAdjustData.EbLocationT.Start + _ebAdjustData.EbLocationT.End + _ebAdjustData.EbLocationB.Start + _ebAdjustData.EbLocationB.End;
					if (this.GeometryChecked)
					{
						// 値変更時の上辺と下辺の垂直黒枠領域値の合計値とKeystone値の合計値が垂直解像を超える場合
						if ((UpperBlackBorderValue + LowerBlackBorderValue + keystoneAreaTotal) > (this._edgeBlendingPanel._resolutionInfo.Height))
						{
							// 垂直解像 - 下辺垂直黒枠領域値 - 上辺垂直黒枠領域値変更前の値 - Keystone値 = 変更後の垂直黒枠領域値の変更幅
							changeFrameWidth = this._edgeBlendingPanel._resolutionInfo.Height - this.LowerBlackBorderValue - this._oldUpperBorderBlack - keystoneAreaTotal;
						}
					}
					else if ((UpperBlackBorderValue + LowerBlackBorderValue) > (this._edgeBlendingPanel._resolutionInfo.Height))
					{
						// 垂直解像 - 下辺垂直黒枠領域値 - 上辺垂直黒枠領域値変更前の値 = 変更後の垂直黒枠領域値の変更幅
						changeFrameWidth = this._edgeBlendingPanel._resolutionInfo.Height - this.LowerBlackBorderValue - this._oldUpperBorderBlack;
					}

					// The flag passed here is true only outside init and while adjustment points
					// are hidden, the same rule as for the left border.
					this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.UpperBorderWidth, changeFrameWidth, 0, 0, 0, (!this.IsInit) && !this.IsShowAdjustmentPoint);
				}

				if (!this.IsInit)
				{
					SEND_CODE = 24201;
					_ebAdjustData.EbLocationT.OutsideArea = UpperBlackBorderValue;
					if (GeometryChecked)
					{
						edgeBlendBLDataHistory.EbLocationT.OutsideArea = UpperBlackBorderValue;
					}
					else
					{
						edgeBlendBLDataHistory.EbLocationT.OutsideAreaUnLink = UpperBlackBorderValue;
					}
				}

				// The requested upper value becomes the base for the next delta, even when the
				// panel was moved by a clamped amount.
				this._oldUpperBorderBlack = UpperBlackBorderValue;
				break;
			// The upper keystone reuses the local leftKeystoneArea to hold the size of a decrease.
			// Example: old 30, new 10 passes -20 for UpperBorderKeystoneArea.
			case "UpperKeystoneAreaValue":
				if (this._preUpperKeystoneArea != UpperKeystoneAreaValue)
				{
					// 上辺Keystone値変更ロジック
					if (UpperKeystoneAreaValue >= this._oldUpperKeystoneArea)
					{
						this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.UpperBorderKeystoneArea, (UpperKeystoneAreaValue - this._oldUpperKeystoneArea), UpperKeystoneAreaValue, this._oldUpperKeystoneArea, UpperBlackBorderValue, (!this.IsInit) && !this.IsShowAdjustmentPoint);
					}
					else
					{
						leftKeystoneArea = this._oldUpperKeystoneArea - UpperKeystoneAreaValue;
						this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.UpperBorderKeystoneArea, (-leftKeystoneArea), UpperKeystoneAreaValue, this._oldUpperKeystoneArea, UpperBlackBorderValue, (!this.IsInit) && !this.IsShowAdjustmentPoint);
					}
				}

				// The upper keystone is written to the working data and to the history field
				// picked by GeometryChecked.
				if (!this.IsInit)
				{
					SEND_CODE = 24202;
					_ebAdjustData.EbLocationT.KeystoneArea = UpperKeystoneAreaValue;
					if (GeometryChecked)
					{
						edgeBlendBLDataHistory.EbLocationT.KeystoneArea = UpperKeystoneAreaValue;
					}
					else
					{
						edgeBlendBLDataHistory.EbLocationT.KeystoneAreaUnLink = UpperKeystoneAreaValue;
					}
				}

				this._oldUpperKeystoneArea = UpperKeystoneAreaValue;
				break;
			// The right border mirrors the left case, with the left value fixed. Example with
			// geometry on: width 1920, left 400, keystone total 120, old right 100, new right
			// 1500. Since 2020 > 1920, the delta becomes 1920 - 400 - 100 - 120 = 1300.
			case "RightBlackBorderValue":
				if (this._preRightBorderBlack != RightBlackBorderValue)
				{
					// 右辺黒枠領域値変更時フレーム数計算ロジック
					int changeFrameWidth = RightBlackBorderValue - this._oldRightBorderBlack;
					// The same left-plus-right keystone total used for the left border counts
					// against the width here.
					int keystoneAreaTotal = _ebAdjustData.EbLocationL.Start + _ebAdjustData.EbLocationL.End + _ebAdjustData.EbLocationR.Start + _ebAdjustData.EbLocationR.End;
					if (this.GeometryChecked)
					{
						// 値変更時の左辺と右辺の水平黒枠領域値の合計値とKeystone値の合計値が水平解像を超える場合
						if ((LeftBlackBorderValue + RightBlackBorderValue + keystoneAreaTotal) > (this._edgeBlendingPanel._resolutionInfo.Width))
						{
							// 　水平解像 - 左辺水平黒枠領域値 - 右辺水平黒枠領域値変更前の値 - Keystone値 = 変更後の水平黒枠領域値の変更幅
							changeFrameWidth = this._edgeBlendingPanel._resolutionInfo.Width - this.LeftBlackBorderValue - this._oldRightBorderBlack - keystoneAreaTotal;
						}
					}
					else if ((LeftBlackBorderValue + RightBlackBorderValue) > (this._edgeBlendingPanel._resolutionInfo.Width))
					{
						// 　水平解像 - 左辺水平黒枠領域値 - 右辺水平黒枠領域値変更前の値 = 変更後の水平黒枠領域値の変更幅
						changeFrameWidth = this._edgeBlendingPanel._resolutionInfo.Width - this.LeftBlackBorderValue - this._oldRightBorderBlack;
					}

					// The zeros fill the keystone-only arguments, as in the other border-width
					// moves.
					this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.RightBorderWidth, changeFrameWidth, 0, 0, 0, (!this.IsInit) && !this.IsShowAdjustmentPoint);
				}

				if (!this.IsInit)
				{
					SEND_CODE = 24301;
					_ebAdjustData.EbLocationR.OutsideArea = RightBlackBorderValue;
					if (GeometryChecked)
					{
						edgeBlendBLDataHistory.EbLocationR.OutsideArea = RightBlackBorderValue;
					}
					else
					{
						edgeBlendBLDataHistory.EbLocationR.OutsideAreaUnLink = RightBlackBorderValue;
					}
				}

				// The requested right value is kept as the base for the next delta.
				this._oldRightBorderBlack = RightBlackBorderValue;
				break;
			// The right keystone passes a signed delta from _oldRightKeystoneArea, along with the
			// new value, the old value and RightBlackBorderValue.
			case "RightKeystoneAreaValue":
				if (this._preRightKeystoneArea != RightKeystoneAreaValue)
				{
					// 右辺Keystone値変更ロジック
					if (RightKeystoneAreaValue >= this._oldRightKeystoneArea)
					{
						this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.RightBorderKeystoneArea, (RightKeystoneAreaValue - this._oldRightKeystoneArea), RightKeystoneAreaValue, this._oldRightKeystoneArea, RightBlackBorderValue, (!this.IsInit) && !this.IsShowAdjustmentPoint);
					}
					else
					{
						leftKeystoneArea = this._oldRightKeystoneArea - RightKeystoneAreaValue;
						this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.RightBorderKeystoneArea, (-leftKeystoneArea), RightKeystoneAreaValue, this._oldRightKeystoneArea, RightBlackBorderValue, (!this.IsInit) && !this.IsShowAdjustmentPoint);
					}
				}

				if (!this.IsInit)
				{
					// The right keystone is stored in the working data and in the history field
					// picked by GeometryChecked.
					SEND_CODE = 24302;
					_ebAdjustData.EbLocationR.KeystoneArea = RightKeystoneAreaValue;
					if (GeometryChecked)
					{
						edgeBlendBLDataHistory.EbLocationR.KeystoneArea = RightKeystoneAreaValue;
					}
					else
					{
						edgeBlendBLDataHistory.EbLocationR.KeystoneAreaUnLink = RightKeystoneAreaValue;
					}
				}

				this._oldRightKeystoneArea = RightKeystoneAreaValue;
				break;
			// The lower border mirrors the upper case against the height, with the upper value
			// fixed. Example: height 1080, upper 300, old lower 100, new lower 900, geometry off.
			// Since 1200 > 1080, the delta becomes 1080 - 300 - 100 = 680.
			case "LowerBlackBorderValue":
				if (this._preLowerBorderBlack != LowerBlackBorderValue)
				{
					// 下辺黒枠領域値変更時フレーム数計算ロジック
					int changeFrameWidth = LowerBlackBorderValue - this._oldLowerBorderBlack;
					int keystoneAreaTotal = _ebAdjustData.EbLocationT.Start + _ebAdjustData.EbLocationT.End + _ebAdjustData.EbLocationB.Start + _ebAdjustData.EbLocationB.End;
					if (this.GeometryChecked)
					{
						// 値変更時の上辺と下辺の垂直黒枠領域値の合計値とKeystone値の合計値が垂直解像を超える場合
						if ((UpperBlackBorderValue + LowerBlackBorderValue + keystoneAreaTotal) > (this._edgeBlendingPanel._resolutionInfo.Height))
						{
							// With geometry on, the top and bottom keystone total is also
							// subtracted from the remaining height.
							changeFrameWidth = this._edgeBlendingPanel._resolutionInfo.Height - this.UpperBlackBorderValue - this._oldLowerBorderBlack - keystoneAreaTotal;
						}
					}
					else if ((UpperBlackBorderValue + LowerBlackBorderValue) > (this._edgeBlendingPanel._resolutionInfo.Height))
					{
						changeFrameWidth = this._edgeBlendingPanel._resolutionInfo.Height - this.UpperBlackBorderValue - this._oldLowerBorderBlack;
					}

					this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.LowerBorderWidth, changeFrameWidth, 0, 0, 0, (!this.IsInit) && !this.IsShowAdjustmentPoint);
				}

				if (!this.IsInit)
				{
					SEND_CODE = 24401;
					// The lower border goes into the working data and into the history field
					// picked by GeometryChecked.
					_ebAdjustData.EbLocationB.OutsideArea = LowerBlackBorderValue;
					if (GeometryChecked)
					{
						edgeBlendBLDataHistory.EbLocationB.OutsideArea = LowerBlackBorderValue;
					}
					else
					{
						edgeBlendBLDataHistory.EbLocationB.OutsideAreaUnLink = LowerBlackBorderValue;
					}
				}

				// The requested lower value becomes the base for the next delta.
				this._oldLowerBorderBlack = LowerBlackBorderValue;
				break;
			// The lower keystone is handled like the other keystones: a signed delta from
			// _oldLowerKeystoneArea, passed together with LowerBlackBorderValue.
			case "LowerKeystoneAreaValue":
				if (this._preLowerKeystoneArea != LowerKeystoneAreaValue)
				{
					// 下辺Keystone値変更ロジック
					if (LowerKeystoneAreaValue >= this._oldLowerKeystoneArea)
					{
						this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.LowerBorderKeystoneArea, (LowerKeystoneAreaValue - this._oldLowerKeystoneArea), LowerKeystoneAreaValue, this._oldLowerKeystoneArea, LowerBlackBorderValue, (!this.IsInit) && !this.IsShowAdjustmentPoint);
					}
					else
					{
						leftKeystoneArea = this._oldLowerKeystoneArea - LowerKeystoneAreaValue;
						this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.LowerBorderKeystoneArea, (-leftKeystoneArea), LowerKeystoneAreaValue, this._oldLowerKeystoneArea, LowerBlackBorderValue, (!this.IsInit) && !this.IsShowAdjustmentPoint);
					}
				}

				if (!this.IsInit)
				{
					// The lower keystone is stored in the working data and in the history field
					// picked by GeometryChecked.
					SEND_CODE = 24402;
					_ebAdjustData.EbLocationB.KeystoneArea = LowerKeystoneAreaValue;
					if (GeometryChecked)
					{
						edgeBlendBLDataHistory.EbLocationB.KeystoneArea = LowerKeystoneAreaValue;
					}
					else
					{
						edgeBlendBLDataHistory.EbLocationB.KeystoneAreaUnLink = LowerKeystoneAreaValue;
					}
				}

				this._oldLowerKeystoneArea = LowerKeystoneAreaValue;
				break;
			// All three components are written to panel color slot 0 no matter which one changed.
			// Casting to byte keeps only the low eight bits in C#'s default unchecked context, so
			// 256 would become 0.
			case "NonOverlappedRValue":
			case "NonOverlappedGValue":
			case "NonOverlappedBValue":
				this._edgeBlendingPanel.RmiaColorRGBArray[0].R = (byte)NonOverlappedRValue;
				this._edgeBlendingPanel.RmiaColorRGBArray[0].G = (byte)NonOverlappedGValue;
				this._edgeBlendingPanel.RmiaColorRGBArray[0].B = (byte)NonOverlappedBValue;
				// Non-Overlapped Colorのリンクチェックボックスにチェック入る場合
				if (IsNonOverlappedRgbLinked)
				{
					switch (e.PropertyName)
					{
						case "NonOverlappedRValue":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.NonOverlappedColor, CommonEnum.EdgeBlendingColorElementType.R, NonOverlappedRValue);
							break;
						case "NonOverlappedGValue":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.NonOverlappedColor, CommonEnum.EdgeBlendingColorElementType.G, NonOverlappedGValue);
							break;
						case "NonOverlappedBValue":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.NonOverlappedColor, CommonEnum.EdgeBlendingColorElementType.B, NonOverlappedBValue);
							break;
					}
				}

				if (!this.IsInit)
				{
					SEND_CODE = 22102;
					// The color is stored as the decimal string of RgbToLong in both the working
					// data and the history. The panel rebuild is skipped while _isRgbChanging is
					// set.
					_ebAdjustData.EbBrightInside.Color = Utilities.RgbToLong(NonOverlappedRValue, NonOverlappedGValue, NonOverlappedBValue).ToString();
					edgeBlendBLDataHistory.EbBrightInside.Color = Utilities.RgbToLong(NonOverlappedRValue, NonOverlappedGValue, NonOverlappedBValue).ToString();
					if (_isRgbChanging == false)
					{
						this._edgeBlendingPanel.MakeIndividualData();
					}
				}

				break;
			// The outside-background border color uses panel slot 1. Together with the cases
			// below, the slots are: 0 non-overlapped, 1 border, 2 left, 3 upper, 4 right, 5 lower.
			case "BackBorderRValue":
			case "BackBorderGValue":
			case "BackBorderBValue":
				this._edgeBlendingPanel.RmiaColorRGBArray[1].R = (byte)BackBorderRValue;
				this._edgeBlendingPanel.RmiaColorRGBArray[1].G = (byte)BackBorderGValue;
				this._edgeBlendingPanel.RmiaColorRGBArray[1].B = (byte)BackBorderBValue;
				// Border Color (Outside Background Area)のリンクチェックボックスにチェック入る場合
				if (IsBorderBlackRgbLinked)
				{
					switch (e.PropertyName)
					{
						case "BackBorderRValue":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColor, CommonEnum.EdgeBlendingColorElementType.R, BackBorderRValue);
							break;
						case "BackBorderGValue":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColor, CommonEnum.EdgeBlendingColorElementType.G, BackBorderGValue);
							break;
						case "BackBorderBValue":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColor, CommonEnum.EdgeBlendingColorElementType.B, BackBorderBValue);
							break;
					}
				}

				if (!this.IsInit)
				{
					// Unlike the per-side colors, this color has a single SEND_CODE that does not
					// depend on IsShowAdjustmentPoint.
					SEND_CODE = 23102;
					_ebAdjustData.EbBrightOutside.Color = Utilities.RgbToLong(BackBorderRValue, BackBorderGValue, BackBorderBValue).ToString();
					edgeBlendBLDataHistory.EbBrightOutside.Color = Utilities.RgbToLong(BackBorderRValue, BackBorderGValue, BackBorderBValue).ToString();
					if (_isRgbChanging == false)
					{
						this._edgeBlendingPanel.MakeIndividualData();
					}
				}

				break;
			// Changes to the left border color fill panel slot 2 and are mirrored into both the
			// edge-blend and black-level left locations.
			case "BackBorderRValueLeft":
			case "BackBorderGValueLeft":
			case "BackBorderBValueLeft":
				this._edgeBlendingPanel.RmiaColorRGBArray[2].R = (byte)BackBorderRValueLeft;
				this._edgeBlendingPanel.RmiaColorRGBArray[2].G = (byte)BackBorderGValueLeft;
				this._edgeBlendingPanel.RmiaColorRGBArray[2].B = (byte)BackBorderBValueLeft;
				// Border Color Left (Left Outside Background Area)のリンクチェックボックスにチェック入る場合
				if (IsBorderBlackLeftRgbLinked)
				{
					switch (e.PropertyName)
					{
						case "BackBorderRValueLeft":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorLeft, CommonEnum.EdgeBlendingColorElementType.R, BackBorderRValueLeft);
							break;
						case "BackBorderGValueLeft":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorLeft, CommonEnum.EdgeBlendingColorElementType.G, BackBorderGValueLeft);
							break;
						case "BackBorderBValueLeft":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorLeft, CommonEnum.EdgeBlendingColorElementType.B, BackBorderBValueLeft);
							break;
					}
				}

				if (!this.IsInit)
				{
					// The SEND_CODE depends on whether adjustment points are shown. The stored
					// color data is identical in both cases.
					if (IsShowAdjustmentPoint)
					{
						SEND_CODE = 25112;
					}
					else
					{
						SEND_CODE = 24112;
					}
					// The same RgbToLong string is written to four places: EbLocationL and
					// BlLocationL in both the working data and the history. This keeps the two
					// location colors equal.
					_ebAdjustData.EbLocationL.Color = Utilities.RgbToLong(BackBorderRValueLeft, BackBorderGValueLeft, BackBorderBValueLeft).ToString();
					_ebAdjustData.BlLocationL.Color = Utilities.RgbToLong(BackBorderRValueLeft, BackBorderGValueLeft, BackBorderBValueLeft).ToString();
					edgeBlendBLDataHistory.EbLocationL.Color = Utilities.RgbToLong(BackBorderRValueLeft, BackBorderGValueLeft, BackBorderBValueLeft).ToString();
					edgeBlendBLDataHistory.BlLocationL.Color = Utilities.RgbToLong(BackBorderRValueLeft, BackBorderGValueLeft, BackBorderBValueLeft).ToString();
					if (_isRgbChanging == false)
					{
						this._edgeBlendingPanel.MakeIndividualData();
					}
				}

				break;
			// The upper border color uses panel slot 3 and writes the T locations in both data
			// objects.
			case "BackBorderRValueUpper":
			case "BackBorderGValueUpper":
			case "BackBorderBValueUpper":
				this._edgeBlendingPanel.RmiaColorRGBArray[3].R = (byte)BackBorderRValueUpper;
				this._edgeBlendingPanel.RmiaColorRGBArray[3].G = (byte)BackBorderGValueUpper;
				this._edgeBlendingPanel.RmiaColorRGBArray[3].B = (byte)BackBorderBValueUpper;
				// Border Color Upper (Upper Outside Background Area)のリンクチェックボックスにチェック入る場合
				if (IsBorderBlackUpperRgbLinked)
				{
					switch (e.PropertyName)
					{
						case "BackBorderRValueUpper":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorUpper, CommonEnum.EdgeBlendingColorElementType.R, BackBorderRValueUpper);
							break;
						case "BackBorderGValueUpper":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorUpper, CommonEnum.EdgeBlendingColorElementType.G, BackBorderGValueUpper);
							break;
						case "BackBorderBValueUpper":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorUpper, CommonEnum.EdgeBlendingColorElementType.B, BackBorderBValueUpper);
							break;
					}
				}

				if (!this.IsInit)
				{
					if (IsShowAdjustmentPoint)
					{
						SEND_CODE = 25212;
					}
					else
					{
						SEND_CODE = 24212;
					}
					// The upper color string is written to EbLocationT and BlLocationT in the
					// working data and the history.
					_ebAdjustData.EbLocationT.Color = Utilities.RgbToLong(BackBorderRValueUpper, BackBorderGValueUpper, BackBorderBValueUpper).ToString();
					_ebAdjustData.BlLocationT.Color = Utilities.RgbToLong(BackBorderRValueUpper, BackBorderGValueUpper, BackBorderBValueUpper).ToString();
					edgeBlendBLDataHistory.EbLocationT.Color = Utilities.RgbToLong(BackBorderRValueUpper, BackBorderGValueUpper, BackBorderBValueUpper).ToString();
					edgeBlendBLDataHistory.BlLocationT.Color = Utilities.RgbToLong(BackBorderRValueUpper, BackBorderGValueUpper, BackBorderBValueUpper).ToString();
					if (_isRgbChanging == false)
					{
						this._edgeBlendingPanel.MakeIndividualData();
					}
				}

				break;
			// The right border color uses panel slot 4 and writes the R locations in both data
			// objects.
			case "BackBorderRValueRight":
			case "BackBorderGValueRight":
			case "BackBorderBValueRight":
				this._edgeBlendingPanel.RmiaColorRGBArray[4].R = (byte)BackBorderRValueRight;
				this._edgeBlendingPanel.RmiaColorRGBArray[4].G = (byte)BackBorderGValueRight;
				this._edgeBlendingPanel.RmiaColorRGBArray[4].B = (byte)BackBorderBValueRight;
				// Border Color Right (Right Outside Background Area)のリンクチェックボックスにチェック入る場合
				if (IsBorderBlackRightRgbLinked)
				{
					switch (e.PropertyName)
					{
						case "BackBorderRValueRight":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorRight, CommonEnum.EdgeBlendingColorElementType.R, BackBorderRValueRight);
							break;
						case "BackBorderGValueRight":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorRight, CommonEnum.EdgeBlendingColorElementType.G, BackBorderGValueRight);
							break;
						case "BackBorderBValueRight":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorRight, CommonEnum.EdgeBlendingColorElementType.B, BackBorderBValueRight);
							break;
					}
				}

				if (!this.IsInit)
				{
					if (IsShowAdjustmentPoint)
					{
						SEND_CODE = 25312;
					}
					else
					{
						SEND_CODE = 24312;
					}
					// The right color string is written to EbLocationR and BlLocationR in the
					// working data and the history.
					_ebAdjustData.EbLocationR.Color = Utilities.RgbToLong(BackBorderRValueRight, BackBorderGValueRight, BackBorderBValueRight).ToString();
					_ebAdjustData.BlLocationR.Color = Utilities.RgbToLong(BackBorderRValueRight, BackBorderGValueRight, BackBorderBValueRight).ToString();
					edgeBlendBLDataHistory.EbLocationR.Color = Utilities.RgbToLong(BackBorderRValueRight, BackBorderGValueRight, BackBorderBValueRight).ToString();
					edgeBlendBLDataHistory.BlLocationR.Color = Utilities.RgbToLong(BackBorderRValueRight, BackBorderGValueRight, BackBorderBValueRight).ToString();
					if (_isRgbChanging == false)
					{
						this._edgeBlendingPanel.MakeIndividualData();
					}
				}

				break;
			// The lower border color uses panel slot 5 and passes BlackBorderColorBottom to
			// SetInterlockedColor.
			case "BackBorderRValueLower":
			case "BackBorderGValueLower":
			case "BackBorderBValueLower":
				this._edgeBlendingPanel.RmiaColorRGBArray[5].R = (byte)BackBorderRValueLower;
				this._edgeBlendingPanel.RmiaColorRGBArray[5].G = (byte)BackBorderGValueLower;
				this._edgeBlendingPanel.RmiaColorRGBArray[5].B = (byte)BackBorderBValueLower;
				// Border Color Lower (Lower Outside Background Area)のリンクチェックボックスにチェック入る場合
				if (IsBorderBlackLowerRgbLinked)
				{
					switch (e.PropertyName)
					{
						case "BackBorderRValueLower":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorBottom, CommonEnum.EdgeBlendingColorElementType.R, BackBorderRValueLower);
							break;
						case "BackBorderGValueLower":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorBottom, CommonEnum.EdgeBlendingColorElementType.G, BackBorderGValueLower);
							break;
						case "BackBorderBValueLower":
							this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorBottom, CommonEnum.EdgeBlendingColorElementType.B, BackBorderBValueLower);
							break;
					}
				}

				if (!this.IsInit)
				{
					if (IsShowAdjustmentPoint)
					{
						SEND_CODE = 25412;
					}
					else
					{
						SEND_CODE = 24412;
					}
					// The lower color string is written to EbLocationB and BlLocationB in the
					// working data and the history.
					_ebAdjustData.EbLocationB.Color = Utilities.RgbToLong(BackBorderRValueLower, BackBorderGValueLower, BackBorderBValueLower).ToString();
					_ebAdjustData.BlLocationB.Color = Utilities.RgbToLong(BackBorderRValueLower, BackBorderGValueLower, BackBorderBValueLower).ToString();
					edgeBlendBLDataHistory.EbLocationB.Color = Utilities.RgbToLong(BackBorderRValueLower, BackBorderGValueLower, BackBorderBValueLower).ToString();
					edgeBlendBLDataHistory.BlLocationB.Color = Utilities.RgbToLong(BackBorderRValueLower, BackBorderGValueLower, BackBorderBValueLower).ToString();
					if (_isRgbChanging == false)
					{
						this._edgeBlendingPanel.MakeIndividualData();
					}
				}

				break;
			// Orientation lines are added before the area is enabled, and the marker state is
			// checked last. No SEND_CODE is set, and the send filter below excludes this property
			// name.
			case "IsShowLeftArea":
				this._edgeBlendingPanel.AddLinesForOrientation(CommonEnum.EdgeBlendingFrameType.LeftFrame);
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LeftFrame, (this.IsShowLeftArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.LeftFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
				//左（top view）の適用領域表示にチェック／チェックを外す。←反応するところ
				this.CheckBlackLevelMarkerEnable();
				break;
			// The upper area follows the same three steps as the left one: add lines, set area
			// enable, check the marker.
			case "IsShowUpperArea":
				this._edgeBlendingPanel.AddLinesForOrientation(CommonEnum.EdgeBlendingFrameType.UpperFrame);
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.UpperFrame, (this.IsShowUpperArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.UpperFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
				//上（top view）の適用領域表示にチェック／チェックを外す。←反応するところ
				this.CheckBlackLevelMarkerEnable();
				break;
			// The right area uses the same three steps with the right free-shape flag.
			case "IsShowRightArea":
				this._edgeBlendingPanel.AddLinesForOrientation(CommonEnum.EdgeBlendingFrameType.RightFrame);
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.RightFrame, (this.IsShowRightArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.RightFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
				//右（top view）の適用領域表示にチェック／チェックを外す。←反応するところ
				this.CheckBlackLevelMarkerEnable();
				break;
			// The lower area uses the same three steps with the lower free-shape flag.
			case "IsShowLowerArea":
				this._edgeBlendingPanel.AddLinesForOrientation(CommonEnum.EdgeBlendingFrameType.LowerFrame);
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LowerFrame, (this.IsShowLowerArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.LowerFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
				//下（top view）の適用領域表示にチェック／チェックを外す。←反応するところ
				this.CheckBlackLevelMarkerEnable();
				break;
			// The selected index goes to the panel as the adjustment point type, and the area is
			// redrawn even during init.
			case "LeftAdjustmentPointSelectValue":
				this._edgeBlendingPanel._leftAdjustmentPointType = LeftAdjustmentPointSelectValue;
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LeftFrame, (this.IsShowLeftArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.LeftFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
				if (!this.IsInit)
				{
					// 左辺調整ポイント数変更を保存する
					SEND_CODE = 25103;
					// The stored count is the AdjustmentPointsItemSource entry at the selected
					// index, converted to int, not the index itself.
					_ebAdjustData.BlLocationL.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[LeftAdjustmentPointSelectValue]);
					// When geometry is not shown, both history fields get the same count so they
					// stay equal. When it is shown, only the field picked by GeometryChecked
					// changes.
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationL.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[LeftAdjustmentPointSelectValue]);
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationL.AdjustmentPointsUnLink = Convert.ToInt32(AdjustmentPointsItemSource[LeftAdjustmentPointSelectValue]);
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationL.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[LeftAdjustmentPointSelectValue]);
						edgeBlendBLDataHistory.BlLocationL.AdjustmentPointsUnLink = Convert.ToInt32(AdjustmentPointsItemSource[LeftAdjustmentPointSelectValue]);
					}
				}

				//調整ポイントを「非表示」する場合
				this._edgeBlendingPanel.SetBlackLevelMarkerShow(this.MarkersChecked);
				break;
			// The upper adjustment point count follows the same flow as the left one, using the T
			// locations.
			case "UpperAdjustmentPointSelectValue":
				this._edgeBlendingPanel._upperAdjustmentPointType = UpperAdjustmentPointSelectValue;
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.UpperFrame, (this.IsShowUpperArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.UpperFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
				if (!this.IsInit)
				{
					// 上辺調整ポイント数変更を保存する
					SEND_CODE = 25203;
					_ebAdjustData.BlLocationT.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[UpperAdjustmentPointSelectValue]);
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationT.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[UpperAdjustmentPointSelectValue]);
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationT.AdjustmentPointsUnLink = Convert.ToInt32(AdjustmentPointsItemSource[UpperAdjustmentPointSelectValue]);
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationT.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[UpperAdjustmentPointSelectValue]);
						edgeBlendBLDataHistory.BlLocationT.AdjustmentPointsUnLink = Convert.ToInt32(AdjustmentPointsItemSource[UpperAdjustmentPointSelectValue]);
					}
				}

				//調整ポイントを「非表示」する場合
				this._edgeBlendingPanel.SetBlackLevelMarkerShow(this.MarkersChecked);
				break;
			// The right adjustment point count follows the same flow, using the R locations.
			case "RightAdjustmentPointSelectValue":
				this._edgeBlendingPanel._rightAdjustmentPointType = RightAdjustmentPointSelectValue;
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.RightFrame, (this.IsShowRightArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.RightFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
				if (!this.IsInit)
				{
					// 右辺調整ポイント数変更を保存する
					SEND_CODE = 25303;
					_ebAdjustData.BlLocationR.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[RightAdjustmentPointSelectValue]);
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationR.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[RightAdjustmentPointSelectValue]);
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationR.AdjustmentPointsUnLink = Convert.ToInt32(AdjustmentPointsItemSource[RightAdjustmentPointSelectValue]);
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationR.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[RightAdjustmentPointSelectValue]);
						edgeBlendBLDataHistory.BlLocationR.AdjustmentPointsUnLink = Convert.ToInt32(AdjustmentPointsItemSource[RightAdjustmentPointSelectValue]);
					}
				}

				//調整ポイントを「非表示」する場合
				this._edgeBlendingPanel.SetBlackLevelMarkerShow(this.MarkersChecked);
				break;
			// The lower adjustment point count follows the same flow, using the B locations.
			case "LowerAdjustmentPointSelectValue":
				this._edgeBlendingPanel._lowerAdjustmentPointType = LowerAdjustmentPointSelectValue;
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LowerFrame, (this.IsShowLowerArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.LowerFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);
				if (!this.IsInit)
				{
					// 下辺調整ポイント数変更を保存する
					SEND_CODE = 25403;
					_ebAdjustData.BlLocationB.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[LowerAdjustmentPointSelectValue]);
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationB.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[LowerAdjustmentPointSelectValue]);
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationB.AdjustmentPointsUnLink = Convert.ToInt32(AdjustmentPointsItemSource[LowerAdjustmentPointSelectValue]);
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationB.AdjustmentPoints = Convert.ToInt32(AdjustmentPointsItemSource[LowerAdjustmentPointSelectValue]);
						edgeBlendBLDataHistory.BlLocationB.AdjustmentPointsUnLink = Convert.ToInt32(AdjustmentPointsItemSource[LowerAdjustmentPointSelectValue]);
					}
				}

				//調整ポイントを「非表示」する場合
				this._edgeBlendingPanel.SetBlackLevelMarkerShow(this.MarkersChecked);
				break;
			// The adjustment width moves with a plain delta from _oldLeftAdjustmentWidth and is
			// not clamped. Example: old 20, new 35 passes +15. Its last flag needs
			// IsShowAdjustmentPoint to be true, the opposite of the border-width moves.
			case "LeftAdjustmentWidth":
				if (this._preLeftAdjustmentBorderBlack != LeftAdjustmentWidth)
				{
					this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.LeftAdjustmentBorderWidth, LeftAdjustmentWidth - this._oldLeftAdjustmentWidth, 0, 0, 0, (!this.IsInit) && this.IsShowAdjustmentPoint);
				}

				if (!this.IsInit)
				{
					SEND_CODE = 25101;
					_ebAdjustData.BlLocationL.BlackBorderWidth = LeftAdjustmentWidth;
					// When IsShowGeometry is false, both history width fields get the value. When
					// it is true, GeometryChecked picks the linked or UnLink field.
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationL.BlackBorderWidth = LeftAdjustmentWidth;
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationL.BlackBorderWidthUnLink = LeftAdjustmentWidth;
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationL.BlackBorderWidth = LeftAdjustmentWidth;
						edgeBlendBLDataHistory.BlLocationL.BlackBorderWidthUnLink = LeftAdjustmentWidth;
					}
				}

				// The previous adjustment width is updated on every call, so the next delta starts
				// from this value.
				this._oldLeftAdjustmentWidth = LeftAdjustmentWidth;
				break;
			// The upper adjustment width follows the left flow, with a plain unclamped delta.
			case "UpperAdjustmentWidth":
				if (this._preUpperAdjustmentBorderBlack != UpperAdjustmentWidth)
				{
					this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.UpperAdjustmentBorderWidth, UpperAdjustmentWidth - this._oldUpperAdjustmentWidth, 0, 0, 0, (!this.IsInit) && this.IsShowAdjustmentPoint);
				}

				if (!this.IsInit)
				{
					SEND_CODE = 25201;
					_ebAdjustData.BlLocationT.BlackBorderWidth = UpperAdjustmentWidth;
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationT.BlackBorderWidth = UpperAdjustmentWidth;
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationT.BlackBorderWidthUnLink = UpperAdjustmentWidth;
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationT.BlackBorderWidth = UpperAdjustmentWidth;
						edgeBlendBLDataHistory.BlLocationT.BlackBorderWidthUnLink = UpperAdjustmentWidth;
					}
				}

				this._oldUpperAdjustmentWidth = UpperAdjustmentWidth;
				break;
			// The right adjustment width follows the left flow, with a plain unclamped delta.
			case "RightAdjustmentWidth":
				if (this._preRightAdjustmentBorderBlack != RightAdjustmentWidth)
				{
					this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.RightAdjustmentBorderWidth, RightAdjustmentWidth - this._oldRightAdjustmentWidth, 0, 0, 0, (!this.IsInit) && this.IsShowAdjustmentPoint);
				}

				if (!this.IsInit)
				{
					SEND_CODE = 25301;
					_ebAdjustData.BlLocationR.BlackBorderWidth = RightAdjustmentWidth;
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationR.BlackBorderWidth = RightAdjustmentWidth;
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationR.BlackBorderWidthUnLink = RightAdjustmentWidth;
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationR.BlackBorderWidth = RightAdjustmentWidth;
						edgeBlendBLDataHistory.BlLocationR.BlackBorderWidthUnLink = RightAdjustmentWidth;
					}
				}

				this._oldRightAdjustmentWidth = RightAdjustmentWidth;
				break;
			// The lower adjustment width follows the left flow, with a plain unclamped delta.
			case "LowerAdjustmentWidth":
				if (this._preLowerAdjustmentBorderBlack != LowerAdjustmentWidth)
				{
					this._edgeBlendingPanel.MidpointMoved(CommonEnum.EdgeBlendingLocationType.LowerAdjustmentBorderWidth, LowerAdjustmentWidth - this._oldLowerAdjustmentWidth, 0, 0, 0, (!this.IsInit) && this.IsShowAdjustmentPoint);
				}

				if (!this.IsInit)
				{
					SEND_CODE = 25401;
					_ebAdjustData.BlLocationB.BlackBorderWidth = LowerAdjustmentWidth;
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationB.BlackBorderWidth = LowerAdjustmentWidth;
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationB.BlackBorderWidthUnLink = LowerAdjustmentWidth;
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationB.BlackBorderWidth = LowerAdjustmentWidth;
						edgeBlendBLDataHistory.BlLocationB.BlackBorderWidthUnLink = LowerAdjustmentWidth;
					}
				}

				this._oldLowerAdjustmentWidth = LowerAdjustmentWidth;
				break;
			case "LeftFreeShapChecked":
				//左（top view）の適用領域の「フリーシェイプ」にチェック／チェックを外す。←反応するところ
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LeftFrame, (this.IsShowLeftArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.LeftFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);

				// The area is redrawn before the panel's free-shape flag is set. The individual
				// data is rebuilt only after the flag is set, so the rebuild sees the new value.
				this._edgeBlendingPanel.IsLeftFreeShap = LeftFreeShapChecked;
				this._edgeBlendingPanel.MakeIndividualData();

				if (!this.IsInit)
				{
					SEND_CODE = 25102;
					// The flag is stored as 1 or 0. The history field follows the same
					// IsShowGeometry and GeometryChecked rules as the adjustment widths.
					_ebAdjustData.BlLocationL.FreeShape = LeftFreeShapChecked ? 1 : 0;
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationL.FreeShape = LeftFreeShapChecked ? 1 : 0;
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationL.FreeShapeUnLink = LeftFreeShapChecked ? 1 : 0;
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationL.FreeShape = LeftFreeShapChecked ? 1 : 0;
						edgeBlendBLDataHistory.BlLocationL.FreeShapeUnLink = LeftFreeShapChecked ? 1 : 0;
					}
				}

				// The black-level marker state is rechecked after each free-shape toggle, both
				// during init and afterwards.
				this.CheckBlackLevelMarkerEnable();
				break;
			// The upper free-shape toggle follows the same order: redraw, set the flag, rebuild,
			// store, check the marker.
			case "UpperFreeShapChecked":
				//上の適用領域の「フリーシェイプ」にチェック／チェックを外す。←反応するところ
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.UpperFrame, (this.IsShowUpperArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.UpperFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);

				this._edgeBlendingPanel.IsUpperFreeShap = UpperFreeShapChecked;
				this._edgeBlendingPanel.MakeIndividualData();

				if (!this.IsInit)
				{
					SEND_CODE = 25202;
					_ebAdjustData.BlLocationT.FreeShape = UpperFreeShapChecked ? 1 : 0;
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationT.FreeShape = UpperFreeShapChecked ? 1 : 0;
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationT.FreeShapeUnLink = UpperFreeShapChecked ? 1 : 0;
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationT.FreeShape = UpperFreeShapChecked ? 1 : 0;
						edgeBlendBLDataHistory.BlLocationT.FreeShapeUnLink = UpperFreeShapChecked ? 1 : 0;
					}
				}

				this.CheckBlackLevelMarkerEnable();
				break;
			// The right free-shape toggle follows the same order, using the R locations.
			case "RightFreeShapChecked":
				//右（top view）の適用領域の「フリーシェイプ」にチェック／チェックを外す。←反応するところ
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.RightFrame, (this.IsShowRightArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.RightFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);

				this._edgeBlendingPanel.IsRightFreeShap = RightFreeShapChecked;
				this._edgeBlendingPanel.MakeIndividualData();

				if (!this.IsInit)
				{
					SEND_CODE = 25302;
					_ebAdjustData.BlLocationR.FreeShape = RightFreeShapChecked ? 1 : 0;
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationR.FreeShape = RightFreeShapChecked ? 1 : 0;
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationR.FreeShapeUnLink = RightFreeShapChecked ? 1 : 0;
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationR.FreeShape = RightFreeShapChecked ? 1 : 0;
						edgeBlendBLDataHistory.BlLocationR.FreeShapeUnLink = RightFreeShapChecked ? 1 : 0;
					}
				}

				this.CheckBlackLevelMarkerEnable();
				break;
			// The lower free-shape toggle follows the same order, using the B locations.
			case "LowerFreeShapChecked":
				//下（top view）の適用領域の「フリーシェイプ」にチェック／チェックを外す。←反応するところ
				this._edgeBlendingPanel.SetEdgeBlendingAreaEnable(CommonEnum.EdgeBlendingFrameType.LowerFrame, (this.IsShowLowerArea && this._edgeBlendingPageVM.IsEbEnable), this.IsShowAdjustmentPoint, this._edgeBlendingPageVM.IsShowMarkers, this.GeometryChecked, this.LowerFreeShapChecked, this.IsShowAdjustmentPoint ? this.MarkersChecked : true);

				this._edgeBlendingPanel.IsLowerFreeShap = LowerFreeShapChecked;
				this._edgeBlendingPanel.MakeIndividualData();

				if (!this.IsInit)
				{
					SEND_CODE = 25402;
					_ebAdjustData.BlLocationB.FreeShape = LowerFreeShapChecked ? 1 : 0;
					if (IsShowGeometry)
					{
						//画像合わせがオン（連動しているとき）
						if (GeometryChecked)
						{
							edgeBlendBLDataHistory.BlLocationB.FreeShape = LowerFreeShapChecked ? 1 : 0;
						}
						//画像合わせがオフ（連動していないとき）
						else
						{
							edgeBlendBLDataHistory.BlLocationB.FreeShapeUnLink = LowerFreeShapChecked ? 1 : 0;
						}
					}
					else
					{
						edgeBlendBLDataHistory.BlLocationB.FreeShape = LowerFreeShapChecked ? 1 : 0;
						edgeBlendBLDataHistory.BlLocationB.FreeShapeUnLink = LowerFreeShapChecked ? 1 : 0;
					}
				}

				this.CheckBlackLevelMarkerEnable();
				break;
			// Only the history records the marker setting. The custom command goes out right away,
			// and only when a controller exists and black level is enabled.
			case "MarkersChecked":
				//Markers表示する。←反応するところ
				edgeBlendBLDataHistory.EbSetting.BlackLevelMarker = MarkersChecked;
				//エンコンになったら
				if (this.pjController != null && IsBlackLevelEnable)
				{
					// The command value is 1 when markers are checked and 0 otherwise.
					IIAPjCmdValueSet customValueSet = new IIAPjCmdValueSet();
					customValueSet.valueIdx = MarkersChecked ? 1 : 0;

					this.pjController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-BLACKLEVEL FREE SHAPE", customValueSet);
					this._edgeBlendingPanel.SetBlackLevelMarkerShow(MarkersChecked);
				}

				// This return skips the send step after the switch, so the marker toggle is never
				// queued in sendCodesList or sent through SendDataMode.
				return;
			// The link flag is stored as 1 or 0 outside init. Turning the link on calls
			// SetInterlockedColor with the R element and the current R value.
			case "IsNonOverlappedRgbLinked":
				if (!this.IsInit)
				{
					SEND_CODE = 22101;
					_ebAdjustData.EbBrightInside.InterLocked = IsNonOverlappedRgbLinked ? 1 : 0;
					edgeBlendBLDataHistory.EbBrightInside.InterLocked = IsNonOverlappedRgbLinked ? 1 : 0;
				}

				if (IsNonOverlappedRgbLinked)
				{
					this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.NonOverlappedColor, CommonEnum.EdgeBlendingColorElementType.R, this.NonOverlappedRValue);
				}

				break;

			// The border color link works like the non-overlapped one, passing the current border
			// R value when the link turns on.
			case "IsBorderBlackRgbLinked":
				if (!this.IsInit)
				{
					SEND_CODE = 23101;
					_ebAdjustData.EbBrightOutside.InterLocked = IsBorderBlackRgbLinked ? 1 : 0;
					edgeBlendBLDataHistory.EbBrightOutside.InterLocked = IsBorderBlackRgbLinked ? 1 : 0;
				}

				if (IsBorderBlackRgbLinked)
				{
					this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColor, CommonEnum.EdgeBlendingColorElementType.R, this.BackBorderRValue);
				}

				break;

			// The left link flag is written to BlLocationL and copied to EbLocationL, so the two
			// stay equal. The history's EbLocationL copies the working BlLocationL value, which
			// equals what the history's BlLocationL just received.
			case "IsBorderBlackLeftRgbLinked":
				if (!this.IsInit)
				{
					if (IsShowAdjustmentPoint)
					{
						SEND_CODE = 25111;
					}
					else
					{
						SEND_CODE = 24111;
					}
					_ebAdjustData.BlLocationL.InterLocked = IsBorderBlackLeftRgbLinked ? 1 : 0;
					_ebAdjustData.EbLocationL.InterLocked = _ebAdjustData.BlLocationL.InterLocked;
					edgeBlendBLDataHistory.BlLocationL.InterLocked = IsBorderBlackLeftRgbLinked ? 1 : 0;
					edgeBlendBLDataHistory.EbLocationL.InterLocked = _ebAdjustData.BlLocationL.InterLocked;
				}

				if (IsBorderBlackLeftRgbLinked)
				{
					this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorLeft, CommonEnum.EdgeBlendingColorElementType.R, this.BackBorderRValueLeft);
				}

				break;

			// The upper link flag keeps BlLocationT and EbLocationT equal in both data objects.
			// The SEND_CODE depends on IsShowAdjustmentPoint.
			case "IsBorderBlackUpperRgbLinked":
				if (!this.IsInit)
				{
					if (IsShowAdjustmentPoint)
					{
						SEND_CODE = 25211;
					}
					else
					{
						SEND_CODE = 24211;
					}
					_ebAdjustData.BlLocationT.InterLocked = IsBorderBlackUpperRgbLinked ? 1 : 0;
					_ebAdjustData.EbLocationT.InterLocked = _ebAdjustData.BlLocationT.InterLocked;
					edgeBlendBLDataHistory.BlLocationT.InterLocked = IsBorderBlackUpperRgbLinked ? 1 : 0;
					edgeBlendBLDataHistory.EbLocationT.InterLocked = _ebAdjustData.BlLocationT.InterLocked;
				}

				if (IsBorderBlackUpperRgbLinked)
				{
					this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorUpper, CommonEnum.EdgeBlendingColorElementType.R, this.BackBorderRValueUpper);
				}

				break;

			// The right link flag keeps BlLocationR and EbLocationR equal in both data objects.
			case "IsBorderBlackRightRgbLinked":
				if (!this.IsInit)
				{
					if (IsShowAdjustmentPoint)
					{
						SEND_CODE = 25311;
					}
					else
					{
						SEND_CODE = 24311;
					}
					_ebAdjustData.BlLocationR.InterLocked = IsBorderBlackRightRgbLinked ? 1 : 0;
					_ebAdjustData.EbLocationR.InterLocked = _ebAdjustData.BlLocationR.InterLocked;
					edgeBlendBLDataHistory.BlLocationR.InterLocked = IsBorderBlackRightRgbLinked ? 1 : 0;
					edgeBlendBLDataHistory.EbLocationR.InterLocked = _ebAdjustData.BlLocationR.InterLocked;
				}

				if (IsBorderBlackRightRgbLinked)
				{
					this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorRight, CommonEnum.EdgeBlendingColorElementType.R, this.BackBorderRValueRight);
				}

				break;

			// The lower link flag keeps BlLocationB and EbLocationB equal and passes the current
			// lower R value to SetInterlockedColor.
			case "IsBorderBlackLowerRgbLinked":
				if (!this.IsInit)
				{
					if (IsShowAdjustmentPoint)
					{
						SEND_CODE = 25411;
					}
					else
					{
						SEND_CODE = 24411;
					}
					_ebAdjustData.BlLocationB.InterLocked = IsBorderBlackLowerRgbLinked ? 1 : 0;
					_ebAdjustData.EbLocationB.InterLocked = _ebAdjustData.BlLocationB.InterLocked;
					edgeBlendBLDataHistory.BlLocationB.InterLocked = IsBorderBlackLowerRgbLinked ? 1 : 0;
					edgeBlendBLDataHistory.EbLocationB.InterLocked = _ebAdjustData.BlLocationB.InterLocked;
				}

				if (IsBorderBlackLowerRgbLinked)
				{
					this.SetInterlockedColor(CommonEnum.EdgeBlendingColorType.BlackBorderColorBottom, CommonEnum.EdgeBlendingColorElementType.R, this.BackBorderRValueLower);
				}

				break;
		}

		// During onsite panel operation, the current SEND_CODE is queued once. A code already in
		// the list is not added again, and nothing is sent yet.
		if (this._edgeBlendingPanel.isPjEdgeBlendingPanelOnsiteOperat)
		{
			if (!this._edgeBlendingPanel.sendCodesList.Contains(SEND_CODE))
			{
				this._edgeBlendingPanel.sendCodesList.Add(SEND_CODE);
			}
		}
		else
		{
			// Codes are sent only outside init, with lockedChanging set, and with no reset, RGB or
			// border change in progress. The listed property names never trigger a send, even if
			// they queued or changed data above.
			if (((!this.IsInit) && (lockedChanging))
			&& (!e.PropertyName.Equals("IsShowLeftArea"))
			&& (!e.PropertyName.Equals("IsShowUpperArea"))
			&& (!e.PropertyName.Equals("IsShowRightArea"))
			&& (!e.PropertyName.Equals("IsShowLowerArea"))
			&& (!e.PropertyName.Equals("GeometryChecked"))
			&& (!e.PropertyName.Equals("PatternChecked"))
			&& (!e.PropertyName.Equals("IsBlackLevelEnable"))
			&& (!e.PropertyName.Equals("IsBlackBorderColorEnable"))
			&& (!e.PropertyName.Equals("IsSupportPC123"))
			&& (!e.PropertyName.Equals("IsFreeShapeMode"))
			&& (!this.isBlackBorderAreaReset)
			&& (!this._isRgbChanging)
			&& (!this.isBorderValueChanging))
			{
				// The current change's code is sent first, then each queued code in list order.
				// Example: current 24101 with queue [25101, 25102] gives three SendDataMode(0)
				// calls.
				SendDataMode(0);
				if (this._edgeBlendingPanel.sendCodesList.Count > 0)
				{
					for (int i = 0; i < this._edgeBlendingPanel.sendCodesList.Count; i++)
					{
						SEND_CODE = this._edgeBlendingPanel.sendCodesList[i];
						SendDataMode(0);
						// UndoUtils.Lock runs after each queued send, and UnLock runs once after
						// the loop. The queue is cleared only after every queued code has been
						// sent.
						UndoUtils.Lock();
					}

					UndoUtils.UnLock();
					this._edgeBlendingPanel.sendCodesList.Clear();
				}
			}
		}
	}
}
