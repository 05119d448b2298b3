/*
 * Builds the edge-blending overlays for one projector: Bezier marker lines for the device and
 * blend-mask images for the panel background. MakeMarkersData reads anchors from _anchorPointList
 * by tag and control points from eight Bezier line objects, then SendMarkersData forwards the
 * result to the view model. CalcIndividualBlending and CalcContentBlending only raise flags.
 * MakeIndividualData and MakeContentData do the work through OpencvUtilController: each writes a
 * mask to the project's image path and shows it in _backgroundImage. The two toolbar handlers
 * switch _bezierModeFlg and restyle the buttons to match.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Wpf.Ui.Common;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Pages.Object.Device;
using System;
using System.Drawing;
using System.Windows.Media;
using LorviZa.Utilities;

namespace LorviZa.Views.Pages.Object.Device
{
	/// <summary>
	/// Projector3DSimEdgeBlendingPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class Projector3DSimEdgeBlendingPanel
	{
		/// <summary>
		/// MakeMarkersData
		/// </summary>
		private IIAFmpVssLineMarker MakeMarkersData()
		{
			// Lines are appended in a fixed order (Left, Upper, Right, Lower), with each side
			// adding its Start line before its End line. The list ends up with zero to eight
			// entries.
			var lineMarker = new IIAFmpVssLineMarker(3);

			// _lineFlg is a bit set, and each side is tested on its own, so any combination of
			// sides can appear in the marker.
			if ((_lineFlg & (int)VisibleLine.Left)!=0) {
				MarkerLineInfo lineInfo;

				// Single() throws when no anchor, or more than one, carries the tag.
				// _anchorPointList must therefore hold exactly one point per tag for every visible
				// side.
				AnchorPoint anchorPointLeftStart1 = (from o in _anchorPointList where o.Tag.Equals("LeftStart1") select o).Single();
				lineInfo = new MarkerLineInfo();
				lineInfo.Anchor_1 = new RmiaPosition2D()
				{
					X = anchorPointLeftStart1.X,
					Y = anchorPointLeftStart1.Y
				};
				// Each line takes its two anchors from _anchorPointList and its two control points
				// from the matching Bezier line object. Together these are the four points of one
				// curve.
				lineInfo.CtrlPoint_1 = new RmiaPosition2D()
				{
					X = _bezierLineLeftStart.BezierPoint1.X,
					Y = _bezierLineLeftStart.BezierPoint1.Y
				};

				AnchorPoint anchorPointLeftStart2 = (from o in _anchorPointList where o.Tag.Equals("LeftStart2") select o).Single();
				lineInfo.Anchor_2 = new RmiaPosition2D()
				{
					X = anchorPointLeftStart2.X,
					Y = anchorPointLeftStart2.Y
				};
				lineInfo.CtrlPoint_2 = new RmiaPosition2D()
				{
					X = _bezierLineLeftStart.BezierPoint2.X,
					Y = _bezierLineLeftStart.BezierPoint2.Y
				};

				// Each side has its own color, shared by its Start and End lines: Left
				// (180,255,0), Upper (0,255,255), Right (255,128,128), Lower (255,180,0).
				lineInfo.Color.R = 180;
				lineInfo.Color.G = 255;
				lineInfo.Color.B = 0;
				// The width comes from the shared edge-blend setting and is narrowed to ushort, so
				// every line in the marker gets the same width.
				lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
				// Start lines get Attribute 1 and End lines get Attribute 0. Apart from the
				// points, this is the only field that tells a side's two lines apart.
				lineInfo.Attribute = 1;
				lineMarker.LineInfoList.Add(lineInfo);

				AnchorPoint anchorPointLeftEnd1 = (from o in _anchorPointList where o.Tag.Equals("LeftEnd1") select o).Single();
				lineInfo = new MarkerLineInfo();
				lineInfo.Anchor_1 = new RmiaPosition2D()
				{
					X = anchorPointLeftEnd1.X,
					Y = anchorPointLeftEnd1.Y
				};
				lineInfo.CtrlPoint_1 = new RmiaPosition2D()
				{
					X = _bezierLineLeftEnd.BezierPoint1.X,
					Y = _bezierLineLeftEnd.BezierPoint1.Y
				};

				AnchorPoint anchorPointLeftEnd2 = (from o in _anchorPointList where o.Tag.Equals("LeftEnd2") select o).Single();
				lineInfo.Anchor_2 = new RmiaPosition2D()
				{
					X = anchorPointLeftEnd2.X,
					Y = anchorPointLeftEnd2.Y
				};
				lineInfo.CtrlPoint_2 = new RmiaPosition2D()
				{
					X = _bezierLineLeftEnd.BezierPoint2.X,
					Y = _bezierLineLeftEnd.BezierPoint2.Y
				};
				lineInfo.Color.R = 180;
				lineInfo.Color.G = 255;
				lineInfo.Color.B = 0;
				lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
				lineInfo.Attribute = 0;
				lineMarker.LineInfoList.Add(lineInfo);
			}

			// Same pattern as the Left side, using the Upper tags and the Upper Bezier lines.
			if ((_lineFlg & (int)VisibleLine.Upper)!=0) {
				MarkerLineInfo lineInfo;

				AnchorPoint anchorPointUpperStart1 = (from o in _anchorPointList where o.Tag.Equals("UpperStart1") select o).Single();
				lineInfo = new MarkerLineInfo();
				lineInfo.Anchor_1 = new RmiaPosition2D()
				{
					X = anchorPointUpperStart1.X,
					Y = anchorPointUpperStart1.Y
				};
				lineInfo.CtrlPoint_1 = new RmiaPosition2D()
				{
					X = _bezierLineUpperStart.BezierPoint1.X,
					Y = _bezierLineUpperStart.BezierPoint1.Y
				};
				AnchorPoint anchorPointUpperStart2 = (from o in _anchorPointList where o.Tag.Equals("UpperStart2") select o).Single();
				lineInfo.Anchor_2 = new RmiaPosition2D()
				{
					X = anchorPointUpperStart2.X,
					Y = anchorPointUpperStart2.Y
				};
				lineInfo.CtrlPoint_2 = new RmiaPosition2D()
				{
					X = _bezierLineUpperStart.BezierPoint2.X,
					Y = _bezierLineUpperStart.BezierPoint2.Y
				};
				lineInfo.Color.R = 0;
				lineInfo.Color.G = 255;
				lineInfo.Color.B = 255;
				lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
				lineInfo.Attribute = 1;
				lineMarker.LineInfoList.Add(lineInfo);

				AnchorPoint anchorPointUpperEnd1 = (from o in _anchorPointList where o.Tag.Equals("UpperEnd1") select o).Single();
				lineInfo = new MarkerLineInfo();
				lineInfo.Anchor_1 = new RmiaPosition2D()
				{
					X = anchorPointUpperEnd1.X,
					Y = anchorPointUpperEnd1.Y
				};
				lineInfo.CtrlPoint_1 = new RmiaPosition2D()
				{
					X = _bezierLineUpperEnd.BezierPoint1.X,
					Y = _bezierLineUpperEnd.BezierPoint1.Y
				};
				AnchorPoint anchorPointUpperEnd2 = (from o in _anchorPointList where o.Tag.Equals("UpperEnd2") select o).Single();
				lineInfo.Anchor_2 = new RmiaPosition2D()
				{
					X = anchorPointUpperEnd2.X,
					Y = anchorPointUpperEnd2.Y
				};
				lineInfo.CtrlPoint_2 = new RmiaPosition2D()
				{
					X = _bezierLineUpperEnd.BezierPoint2.X,
					Y = _bezierLineUpperEnd.BezierPoint2.Y
				};
				lineInfo.Color.R = 0;
				lineInfo.Color.G = 255;
				lineInfo.Color.B = 255;
				lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
				lineInfo.Attribute = 0;
				lineMarker.LineInfoList.Add(lineInfo);
			}

			// Same pattern, using the Right tags and the Right Bezier lines.
			if ((_lineFlg & (int)VisibleLine.Right)!=0) {
				MarkerLineInfo lineInfo;

				AnchorPoint anchorPointRightStart1 = (from o in _anchorPointList where o.Tag.Equals("RightStart1") select o).Single();
				lineInfo = new MarkerLineInfo();
				lineInfo.Anchor_1 = new RmiaPosition2D()
				{
					X = anchorPointRightStart1.X,
					Y = anchorPointRightStart1.Y
				};
				lineInfo.CtrlPoint_1 = new RmiaPosition2D()
				{
					X = _bezierLineRightStart.BezierPoint1.X,
					Y = _bezierLineRightStart.BezierPoint1.Y
				};
				AnchorPoint anchorPointRightStart2 = (from o in _anchorPointList where o.Tag.Equals("RightStart2") select o).Single();
				lineInfo.Anchor_2 = new RmiaPosition2D()
				{
					X = anchorPointRightStart2.X,
					Y = anchorPointRightStart2.Y
				};
				lineInfo.CtrlPoint_2 = new RmiaPosition2D()
				{
					X = _bezierLineRightStart.BezierPoint2.X,
					Y = _bezierLineRightStart.BezierPoint2.Y
				};
				lineInfo.Color.R = 255;
				lineInfo.Color.G = 128;
				lineInfo.Color.B = 128;
				lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
				lineInfo.Attribute = 1;
				lineMarker.LineInfoList.Add(lineInfo);

				AnchorPoint anchorPointRightEnd1 = (from o in _anchorPointList where o.Tag.Equals("RightEnd1") select o).Single();
				lineInfo = new MarkerLineInfo();
				lineInfo.Anchor_1 = new RmiaPosition2D()
				{
					X = anchorPointRightEnd1.X,
					Y = anchorPointRightEnd1.Y
				};
				lineInfo.CtrlPoint_1 = new RmiaPosition2D()
				{
					X = _bezierLineRightEnd.BezierPoint1.X,
					Y = _bezierLineRightEnd.BezierPoint1.Y
				};
				AnchorPoint anchorPointRightEnd2 = (from o in _anchorPointList where o.Tag.Equals("RightEnd2") select o).Single();
				lineInfo.Anchor_2 = new RmiaPosition2D()
				{
					X = anchorPointRightEnd2.X,
					Y = anchorPointRightEnd2.Y
				};
				lineInfo.CtrlPoint_2 = new RmiaPosition2D()
				{
					X = _bezierLineRightEnd.BezierPoint2.X,
					Y = _bezierLineRightEnd.BezierPoint2.Y
				};
				lineInfo.Color.R = 255;
				lineInfo.Color.G = 128;
				lineInfo.Color.B = 128;
				lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
				lineInfo.Attribute = 0;
				lineMarker.LineInfoList.Add(lineInfo);
			}
			// Same pattern, using the Lower tags and the Lower Bezier lines.
			if ((_lineFlg & (int)VisibleLine.Lower) != 0) {
				MarkerLineInfo lineInfo;

				AnchorPoint anchorPointLowerStart1 = (from o in _anchorPointList where o.Tag.Equals("LowerStart1") select o).Single();
				lineInfo = new MarkerLineInfo();
				lineInfo.Anchor_1 = new RmiaPosition2D()
				{
					X = anchorPointLowerStart1.X,
					Y = anchorPointLowerStart1.Y
				};
				lineInfo.CtrlPoint_1 = new RmiaPosition2D()
				{
					X = _bezierLineLowerStart.BezierPoint1.X,
					Y = _bezierLineLowerStart.BezierPoint1.Y
				};
				AnchorPoint anchorPointLowerStart2 = (from o in _anchorPointList where o.Tag.Equals("LowerStart2") select o).Single();
				lineInfo.Anchor_2 = new RmiaPosition2D()
				{
					X = anchorPointLowerStart2.X,
					Y = anchorPointLowerStart2.Y
				};
				lineInfo.CtrlPoint_2 = new RmiaPosition2D()
				{
					X = _bezierLineLowerStart.BezierPoint2.X,
					Y = _bezierLineLowerStart.BezierPoint2.Y
				};
				lineInfo.Color.R = 255;
				lineInfo.Color.G = 180;
				lineInfo.Color.B = 0;
				lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
				lineInfo.Attribute = 1;
				lineMarker.LineInfoList.Add(lineInfo);

				AnchorPoint anchorPointLowerEnd1 = (from o in _anchorPointList where o.Tag.Equals("LowerEnd1") select o).Single();
				lineInfo = new MarkerLineInfo();
				lineInfo.Anchor_1 = new RmiaPosition2D()
				{
					X = anchorPointLowerEnd1.X,
					Y = anchorPointLowerEnd1.Y
				};
				lineInfo.CtrlPoint_1 = new RmiaPosition2D()
				{
					X = _bezierLineLowerEnd.BezierPoint1.X,
					Y = _bezierLineLowerEnd.BezierPoint1.Y
				};
				AnchorPoint anchorPointLowerEnd2 = (from o in _anchorPointList where o.Tag.Equals("LowerEnd2") select o).Single();
				lineInfo.Anchor_2 = new RmiaPosition2D()
				{
					X = anchorPointLowerEnd2.X,
					Y = anchorPointLowerEnd2.Y
				};
				lineInfo.CtrlPoint_2 = new RmiaPosition2D()
				{
					X = _bezierLineLowerEnd.BezierPoint2.X,
					Y = _bezierLineLowerEnd.BezierPoint2.Y
				};
				lineInfo.Color.R = 255;
				lineInfo.Color.G = 180;
				lineInfo.Color.B = 0;
				lineInfo.Width = (ushort)_ebAdjustData.EbSetting.LineWidth;
				lineInfo.Attribute = 0;
				lineMarker.LineInfoList.Add(lineInfo);
			}

			// Points and lines are saved on every call, even when no side is visible and the
			// marker is empty.
			SavePointsAndLines();

			return lineMarker;
		}

		/// <summary>
		/// Send Markers Data
		/// </summary>
		/// <param name="marker"></param>
		private void SendMarkersData(IIAFmpVssLineMarker marker)
		{
			// All three conditions must hold: blending enabled, control mode My_ControlMode, and
			// markers shown. Otherwise the marker is dropped without notice.
			if (_ebAdjustData.EbSetting.Enable && _ebAdjustData.EbSetting.ControlMode == EbControlModeEnum.My_ControlMode && _showMarkersFlg) {
				_viewModel.SetEBVssLineMarker(marker);
			}
		}

		/// <summary>
		/// Bitmap -> BitmapSource
		/// </summary>
		private System.Windows.Media.Imaging.BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
		{
			// The Bitmap is encoded as BMP into memory and then decoded by WPF.
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
			// Save leaves the stream at its end, so the position is reset to 0 before decoding.
			ms.Position = 0;
			System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
			bitmapImage.BeginInit();
			bitmapImage.StreamSource = ms;
			// OnLoad decodes all pixels during EndInit, so the result stays usable after the
			// caller disposes the source Bitmap.
			bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
			bitmapImage.EndInit();

			return bitmapImage;
		}
		/// <summary>
		///  Calculate Individual Blending
		/// </summary>
		public void CalcIndividualBlending()
		{
			// Only raises a flag; the mask itself is produced by MakeIndividualData.
			_uploadIndividualFlag = true;
		}

		/// <summary>
		/// Make Individual Data
		/// </summary>
		private bool MakeIndividualData()
		{
			System.Drawing.Bitmap bitmap = null;
			try
			{
				// The mask is computed at quarter resolution. For example, 1920x1080 gives a
				// 480x270 bitmap, and odd sizes are truncated by integer division.
				bitmap = new System.Drawing.Bitmap(_resolutionInfo.Width / 4,
					_resolutionInfo.Height / 4,
					System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				// LockBits exposes the raw ARGB buffer, whose Scan0 and Stride the native routine
				// writes into. Stride may be larger than width times 4.
				var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),
					System.Drawing.Imaging.ImageLockMode.ReadWrite,
					System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				int stride = data.Stride;
				// The object space and ImagePath are joined by plain string concatenation, so
				// ImagePath must carry any separator it needs.
				var filepath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + _ebAdjustData.ImagePath;

				OpencvUtilController util = new OpencvUtilController();
				// The 0.25 scale matches the quarter-size bitmap. Each side passes its start and
				// end curve points, whether it is active (its bit in _lineFlg and blending
				// enabled), and its gamma. Gammas are taken from _gammaList indices 0 to 3 in the
				// order Left, Upper, Right, Lower.
				util.CalcIndividualBlendingMask(data.Scan0, _resolutionInfo.Width / 4, _resolutionInfo.Height / 4, stride
													, (double)0.25
													, (_bezierLineLeftStart.GetPoints()), (_bezierLineLeftEnd.GetPoints())
													, (_lineFlg & (int)VisibleLine.Left) != 0 && _ebAdjustData.EbSetting.Enable, _gammaList[0]
													, (_bezierLineUpperStart.GetPoints()), (_bezierLineUpperEnd.GetPoints()), (_lineFlg & (int)VisibleLine.Upper) != 0 && _ebAdjustData.EbSetting.Enable, _gammaList[1]
													, (_bezierLineRightStart.GetPoints()), (_bezierLineRightEnd.GetPoints()), (_lineFlg & (int)VisibleLine.Right) != 0 && _ebAdjustData.EbSetting.Enable, _gammaList[2]
													, (_bezierLineLowerStart.GetPoints()), (_bezierLineLowerEnd.GetPoints()), (_lineFlg & (int)VisibleLine.Lower) != 0 && _ebAdjustData.EbSetting.Enable, _gammaList[3]);

				// The export receives the quarter-size buffer together with the full resolution,
				// and writes the mask to filepath.
				util.ExportMaskPng(data.Scan0, _resolutionInfo.Width / 4, _resolutionInfo.Height / 4, stride,
								0.0, 0.0, _resolutionInfo.Width, _resolutionInfo.Height, filepath);
				// Unlocking must come before ConvertBitmapToBitmapSource, which saves the bitmap.
				bitmap.UnlockBits(data);

				// The preview shown is the in-memory quarter-size mask, not the file just written.
				_backgroundImage.Source = this.ConvertBitmapToBitmapSource(bitmap);

				return true;
			}
			catch
			{
				// Any exception from the steps above yields false, and the finally block still
				// disposes the bitmap.
				return false;
			}
			finally
			{
				if (bitmap != null)
				{
					bitmap.Dispose();
					bitmap = null;
				}
			}
		}
		/// <summary>
		///  Calculate Content Blending
		/// </summary>
		public void CalcContentBlending()
		{
			// Only raises a flag; the mask itself is produced by MakeContentData.
			_uploadContentFlag = true;
		}

		/// <summary>
		/// Make Content Data
		/// </summary>
		private bool MakeContentData()
		{
			// Stays false when there is no projector, no content info, or no layout whose first
			// device ID is this projector.
			var result = false;
			if (_projectorObject != null) {
				var filepath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + _ebAdjustData.ImagePath;

				var contentInfo = MasterDataManager.Default.GetContentAreasByFmpOutputId(_projectorObject.ObjId);
				if (contentInfo != null) {
					var util = new OpencvUtilController();
					// Clears earlier state so layouts registered by a previous call do not build
					// up.
					util.ClearEdgeBlendInstance();
					foreach (var pjLayout in contentInfo.PjLayoutInfo.PjLayoutList) {
						var rotate = pjLayout.Rotation;
						// Corners are computed from the layout's start, size and rotation. They
						// are passed in TopLeft, TopRight, BottomRight, BottomLeft order.
						var points = ContourUtil.CalculatePoints(pjLayout.StartX, pjLayout.StartY, pjLayout.LayoutWidth, pjLayout.LayoutHeight, rotate);
						util.AddContentEdgeBlendInfo(pjLayout.ObjId, pjLayout.LayoutWidth, pjLayout.LayoutHeight, points[(int)ControlPoints.TopLeft], points[(int)ControlPoints.TopRight],
							points[(int)ControlPoints.BottomRight], points[(int)ControlPoints.BottomLeft]);
					}
					// A second pass runs after every layout has been registered. It picks the
					// first layout whose first device ID is this projector, and the break means
					// only that one is saved.
					foreach (var pjLayout in contentInfo.PjLayoutInfo.PjLayoutList) {
						if (pjLayout.DevicseID.Count > 0 && pjLayout.DevicseID[0].Equals(_projectorObject.ObjId)) {
							double flipX = 1;
							double flipY = 1;
							// ContentsType selects the mirroring: flipH sets x to -1, flipV sets y
							// to -1, and flipHV sets both. Any other value leaves both at 1.
							if (contentInfo.PjLayoutInfo.ContentsType == (int)FlipType.flipH) {
								flipX = -1;
							} else if (contentInfo.PjLayoutInfo.ContentsType == (int)FlipType.flipV) {
								flipY = -1;
							} else if (contentInfo.PjLayoutInfo.ContentsType == (int)FlipType.flipHV) {
								flipX = -1;
								flipY = -1;
							}
							// Content blending uses gamma index 4, separate from the four side
							// gammas used by MakeIndividualData.
							util.SaveEdgeBlendIMG(pjLayout.ObjId, _gammaList[4], flipX, flipY, filepath);
							// Unlike the individual path, the preview is reloaded from the file
							// that was just saved.
							_backgroundImage.Source = GetImage(filepath);
							result = true;
							break;
						}
					}
				}
			}
			return result;
		}

		private void SelectBtn_Click(object sender, RoutedEventArgs e)
		{
			// Select mode: leaves Bezier editing.
			_bezierModeFlg = false;
			SetToolBarSelectedItem();
		}

		private void BezierBtn_Click(object sender, RoutedEventArgs e)
		{
			// Bezier mode: turns on editing of the control points.
			_bezierModeFlg = true;
			SetToolBarSelectedItem();
		}

		/// <summary>
		/// The active tool's button gets the Primary appearance and the other gets Secondary, so
		/// exactly one button looks selected.
		/// </summary>
		private void SetToolBarSelectedItem()
		{
			if (_bezierModeFlg) {
				selectBtn.Appearance = ControlAppearance.Secondary;
				bezierBtn.Appearance = ControlAppearance.Primary;
			} else {
				selectBtn.Appearance = ControlAppearance.Primary;
				bezierBtn.Appearance = ControlAppearance.Secondary;
			}
		}
	}
}
