/*
 * Handles zooming and scrolling on the edge-blending canvas, and draws warp grids into a custom
 * canvas. The zoom buttons keep the view-model Scale between 0.1 and 1. ResetScale then divides
 * thumb sizes, bezier stroke widths and the rotation centre by that Scale. Background images are
 * read fully into memory and frozen before use. VisualHostView keeps three DrawingVisual layers,
 * followed by any elements added through AddChild; each Set...WarpData call rebuilds the content
 * of one layer.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using Wpf.Ui.Controls;
using Image = System.Windows.Controls.Image;

#pragma warning disable CS8600, CS8601, CS8625

namespace LorviZa.Views.Pages.Object.Device
{
	/// <summary>
	/// Projector3DSimEdgeBlendingPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class Projector3DSimEdgeBlendingPanel : UiPage
	{
		private void gridZoomIn_Click(object sender, RoutedEventArgs e)
		{
			// Steps by 0.01 and clamps to [0.1, 1], so zooming in at 1.0 leaves Scale at 1.0.
			_viewModel.Scale = Math.Max(0.1, Math.Min(1, _viewModel.Scale + 0.01));
		}
		
		private void gridZoomOut_Click(object sender, RoutedEventArgs e)
		{
			// Clamping stops at the lower bound: 0.105 minus 0.01 gives 0.095, which becomes 0.1.
			_viewModel.Scale = Math.Max(0.1, Math.Min(1, _viewModel.Scale - 0.01));
		}

		/// <summary>
		/// Reset scale
		/// </summary>
		public void ResetScale()
		{
			// Only Thumb children change here. Their size and border scale inversely with Scale:
			// at Scale 0.5 a thumb becomes 20x20 with a 2-unit border.
			foreach (var child in _canvas.Children)
			{
				if (child is Thumb)
				{
					var thumbpoint = child as Thumb;
					if (thumbpoint != null)
					{
						TranslateTransform translateTransform = new TranslateTransform();
						// FindResource throws if the style key cannot be resolved from this thumb.
						// The comparison is by reference to the resource it finds.
						if (thumbpoint.Style == (thumbpoint.FindResource("ThumbDiamondStyle") as Style))
						{
							// Half the thumb's growth is shifted back so its centre stays where a
							// 10-unit thumb's centre was. At Scale 0.5, (10 - 20) / 2 = -5 for
							// normal thumbs. Diamond thumbs shift only in X, by sqrt(2) times that
							// amount, about -7.07.
							translateTransform.X = Math.Sqrt(2) * (10 - 10 / _viewModel.Scale) / 2;
						}
						else
						{
							translateTransform.X = (10 - 10 / _viewModel.Scale) / 2;
							translateTransform.Y = (10 - 10 / _viewModel.Scale) / 2;
						}
						thumbpoint.BorderThickness = new Thickness(1 / _viewModel.Scale);
						thumbpoint.RenderTransform = translateTransform;
						thumbpoint.Height = 10 / _viewModel.Scale;
						thumbpoint.Width = 10 / _viewModel.Scale;
					}
					else
					{
						try
						{
							DebugInfo.GetLocation();
							throw new InvalidOperationException(DebugInfo.FormatMessage("thumbpoint is null"));
						}
						catch (InvalidOperationException ex)
						{
							LogUtils.Error(ex);
						}
					}
				}
			}

			// Edge anchors swap their resize cursors at 90 and 270 degrees because the sides turn
			// with the flip. Other angles and other anchor types keep their current cursor.
			foreach (var anchorPoint in _anchorPointList)
			{
				if(_viewModel.FlipAngle == 0 || _viewModel.FlipAngle == 180)
                {
					if (anchorPoint.AnchorPointType == AnchorPointType.W || anchorPoint.AnchorPointType == AnchorPointType.E)
					{
						anchorPoint.Cursor = Cursors.SizeWE;
					}
					else if (anchorPoint.AnchorPointType == AnchorPointType.N || anchorPoint.AnchorPointType == AnchorPointType.S)
					{
						anchorPoint.Cursor = Cursors.SizeNS;
					}
				}
				else if(_viewModel.FlipAngle == 90 || _viewModel.FlipAngle == 270)
                {
					if (anchorPoint.AnchorPointType == AnchorPointType.W || anchorPoint.AnchorPointType == AnchorPointType.E)
					{
						anchorPoint.Cursor = Cursors.SizeNS;
					}
					else if (anchorPoint.AnchorPointType == AnchorPointType.N || anchorPoint.AnchorPointType == AnchorPointType.S)
					{
						anchorPoint.Cursor = Cursors.SizeWE;
					}
				}
			}

			// Strokes also scale as 2 / Scale, so at Scale 0.25 each line is 8 units thick.
			_bezierLineLeftStart.StrokeThickness = 2 / _viewModel.Scale;
			_bezierLineLeftEnd.StrokeThickness = 2 / _viewModel.Scale;
			_bezierLineRightStart.StrokeThickness = 2 / _viewModel.Scale;
			_bezierLineRightEnd.StrokeThickness = 2 / _viewModel.Scale;
			_bezierLineUpperStart.StrokeThickness = 2 / _viewModel.Scale;
			_bezierLineUpperEnd.StrokeThickness = 2 / _viewModel.Scale;
			_bezierLineLowerStart.StrokeThickness = 2 / _viewModel.Scale;
			_bezierLineLowerEnd.StrokeThickness = 2 / _viewModel.Scale;
			_selectedBezierLine.StrokeThickness = 2 / _viewModel.Scale;

			//rotate center
			// Adjust the scale so that it is properly aligned with the canvas center relative to the origin of the rotation

			_viewModel.FlipCenterX = gridViewbox.Width * _viewModel.Scale / 2;
			// The centre is half the viewbox size times Scale. A 1080-high viewbox at Scale 0.5
			// gives FlipCenterY 270.
			_viewModel.FlipCenterY = gridViewbox.Height * _viewModel.Scale / 2;
		}

		/// <summary>
		/// Returns null for a missing path; otherwise returns a frozen bitmap. Because CacheOption
		/// is OnLoad, decoding finishes inside EndInit. That is why the MemoryStream can be
		/// disposed right after the bitmap is created.
		/// </summary>
		BitmapImage GetImage(string imagePath)
		{
			var logoImage = new BitmapImage();
			// A missing file yields null rather than an exception.
			if (!File.Exists(imagePath))
				return null;

			logoImage.BeginInit();
			logoImage.CacheOption = BitmapCacheOption.OnLoad;
			using (Stream stream = new MemoryStream(File.ReadAllBytes(imagePath))) // read file with .NET I/O to close the file
			{
				logoImage.StreamSource = stream;
				logoImage.EndInit();
				logoImage.Freeze(); // make cross thread available
			}
			
			return logoImage;
		}

		/// <summary>
		/// Set backgraund image
		/// </summary>
		/// <param name="enableFlg"></param>
		public void SetBackgroundImage(bool enableFlg)
		{
            // The image element is sized to the resolution even when the image is being cleared.
            _backgroundImage.Height = _resolutionInfo.Height;
            _backgroundImage.Width = _resolutionInfo.Width;
            if (enableFlg)
			{
				// The object-space path and the relative ImagePath are joined by plain string
				// concatenation, with no separator added.
				string logoPath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + _ebAdjustData.ImagePath;
				// In SPLIT_LINE_DIRECT mode, markers are refreshed only when _lineFlg is nonzero.
				// Every other mode recomputes content blending instead.
				if (_ebAdjustData.EbSetting.ControlMode == EbCalcMode.SPLIT_LINE_DIRECT) {
					if (_lineFlg != 0)
					{
						UpdateProjectingMarkers();
					}
				}else {
					CalcContentBlending();
				}
				// GetImage returns null when the file is missing, so the element then shows
				// nothing.
				_backgroundImage.Source = GetImage(logoPath);
			}
			else
			{
				_backgroundImage.Source = null;
			}
		}

		/// <summary>
		/// UploadData
		/// </summary>
		public void UploadData()
		{
			// If the local image exists, it is uploaded. Otherwise a download is requested by the
			// relative path and the background is reloaded from the same full path.
			string logoPath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + _ebAdjustData.ImagePath;
			if (System.IO.File.Exists(logoPath))
			{
				_viewModel.UploadData(logoPath);
			}
			else
			{
				_viewModel.DownloadData(_ebAdjustData.ImagePath);
				SetBackgroundImage(true);
			}
		}

		private void Sketchpad_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Shift plus wheel scrolls horizontally. A Delta of 120 moves the offset by 24 units,
			// towards the left when Delta is positive.
			if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
			{
				double hoz = e.Delta / 5.0;
				hoz = mainsv.HorizontalOffset - hoz;
				mainsv.ScrollToHorizontalOffset(hoz);
				mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
			}
		}
	}

	/// <summary>
	/// VisualHost
	/// </summary>
	public class VisualHostView : Canvas
	{
		/// <summary>
		/// Backs VisualChildrenCount and GetVisualChild, so only entries in this list are rendered
		/// as visual children. The three drawing visuals sit at indices 0 to 2 (real, ope, disp),
		/// so later layers and added elements draw over earlier ones.
		/// </summary>
		List<Visual> visuals = new List<Visual>();

		DrawingVisual _realDrawingVisual = new DrawingVisual();
		DrawingVisual _opeDrawingVisual = new DrawingVisual();
		DrawingVisual _dispDrawingVisual = new DrawingVisual();

		/// <summary>
		/// Initializes a new instance of the <see cref="VisualHostView"/> class
		/// </summary>
		public VisualHostView()
		{
			// adding visual as a child
			this.AddVisualChild(_realDrawingVisual);
			// adding visual as a logical child
			this.AddLogicalChild(_realDrawingVisual);
			// adding the visual to the visual collection
			this.visuals.Add(_realDrawingVisual);

			// adding visual as a child
			this.AddVisualChild(_opeDrawingVisual);
			// adding visual as a logical child
			this.AddLogicalChild(_opeDrawingVisual);
			// adding the visual to the visual collection
			this.visuals.Add(_opeDrawingVisual);

			// adding visual as a child
			this.AddVisualChild(_dispDrawingVisual);
			// adding visual as a logical child
			this.AddLogicalChild(_dispDrawingVisual);
			// adding the visual to the visual collection
			this.visuals.Add(_dispDrawingVisual);
		}

		/// <summary>
		/// Real data line drawing
		/// </summary>
		/// <param name="warpData"></param>
		/// <param name="horCount"></param>
		/// <param name="verCount"></param>
		/// <param name="scaleX"></param>
		/// <param name="scaleY"></param>
		/// <param name="offsetX"></param>
		/// <param name="offsetY"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <param name="isShowRealGrid"></param>
		/// <param name="zoom"></param>
		public void SetRealWarpData(RmiaPosition2D[,] warpData, int horCount, int verCount, double scaleX, double scaleY, double offsetX, double offsetY, double width, double height, bool isShowRealGrid, double zoom)
		{
			// Grid points map as value / scale + offset; X 960 with scaleX 2 and offsetX 10 lands
			// at 490. The outer frame is drawn as four separate open, unfilled segments.
			var geo = new StreamGeometry();
			var context = geo.Open();

			//outer frame
			var pos = new Point(offsetX, offsetY);
			var pos2 = new Point(offsetX+width, offsetY);
			var pos3 = new Point(offsetX, offsetY+height);
			var pos4 = new Point(offsetX+width, offsetY+height);

			context.BeginFigure(pos, false, false);
			context.LineTo(pos2, true, false);
			context.BeginFigure(pos, false, false);
			context.LineTo(pos3, true, false);
			context.BeginFigure(pos2, false, false);
			context.LineTo(pos4, true, false);
			context.BeginFigure(pos3, false, false);
			context.LineTo(pos4, true, false);


			// Each node connects to its right and lower neighbours, and the last column and row
			// skip that neighbour. A 3-wide, 2-high grid therefore gives 4 horizontal and 3
			// vertical segments. warpData is indexed [row, column] and must cover verCount by
			// horCount.
			if (isShowRealGrid)
			{
				for (int i = 0; i < verCount; i++)
				{
					for (int j = 0; j < horCount; j++)
					{
						//Horizontal line
						if (j < horCount - 1)
						{
							Point pos5 = new Point(warpData[i, j].X / scaleX + offsetX, warpData[i, j].Y / scaleY + offsetY);
							Point pos6 = new Point(warpData[i, j + 1].X / scaleX + offsetX, warpData[i, j + 1].Y / scaleY + offsetY);
							context.BeginFigure(pos5, false, false);
							context.LineTo(pos6, true, false);
						}
						//Vertical line
						if (i < verCount - 1)
						{
							Point pos5 = new Point(warpData[i, j].X / scaleX + offsetX, warpData[i, j].Y / scaleY + offsetY);
							Point pos6 = new Point(warpData[i + 1, j].X / scaleX + offsetX, warpData[i + 1, j].Y / scaleY + offsetY);
							context.BeginFigure(pos5, false, false);
							context.LineTo(pos6, true, false);
						}
					}
				}
			}


			// The geometry must be closed before Freeze; after that it cannot be modified.
			context.Close();
			geo.Freeze();

			// RenderOpen replaces whatever this layer drew before, so each call redraws the layer
			// in full.
			DrawingContext drawingContext = _realDrawingVisual.RenderOpen();

			// Pen width divides by zoom, so 0.5 at zoom 0.5 becomes 1.0.
			var pen = new Pen(Brushes.Gray, 0.5 / zoom);
			drawingContext.DrawGeometry(null, pen, geo);
			drawingContext.Close();
		}
		/// <summary>
		/// Ope data line drawing
		/// </summary>
		/// <param name="warpDataH"></param>
		/// <param name="horCountH"></param>
		/// <param name="verCountH"></param>
		/// <param name="warpDataV"></param>
		/// <param name="horCountV"></param>
		/// <param name="verCountV"></param>
		/// <param name="scaleX"></param>
		/// <param name="scaleY"></param>
		/// <param name="offsetX"></param>
		/// <param name="offsetY"></param>
		/// <param name="zoom"></param>
		public void SetOpeWarpData(RmiaPosition2D[,] warpDataH, int horCountH, int verCountH, RmiaPosition2D[,] warpDataV, int horCountV, int verCountV, double scaleX, double scaleY, double offsetX, double offsetY, double zoom)
		{
			// Horizontal lines come from warpDataH indexed [row, column], joining neighbouring
			// columns. The result replaces the middle layer's content.
			var geo = new StreamGeometry();
			var context = geo.Open();

			for (int i = 0; i < verCountH; i++)
			{
				for (int j = 0; j < horCountH; j++)
				{
					//Horizontal line
					if (j < horCountH - 1)
					{
						Point pos = new Point(warpDataH[i, j].X / scaleX + offsetX, warpDataH[i, j].Y / scaleY + offsetY);
						Point pos2 = new Point(warpDataH[i, j + 1].X / scaleX + offsetX, warpDataH[i, j + 1].Y / scaleY + offsetY);
						context.BeginFigure(pos, false, false);
						context.LineTo(pos2, true, false);
					}
				}
			}
			// warpDataV is indexed [column, row]. The outer loop runs over horCountV, and segments
			// join entries j and j+1 of the second index, which gives vertical lines.
			for (int i = 0; i < horCountV; i++)
			{
				for (int j = 0; j < verCountV; j++)
				{
					//Vertical line
					if (j < verCountV - 1)
					{
						Point pos = new Point(warpDataV[i, j].X / scaleX + offsetX, warpDataV[i, j].Y / scaleY + offsetY);
						Point pos2 = new Point(warpDataV[i, j + 1].X / scaleX + offsetX, warpDataV[i, j + 1].Y / scaleY + offsetY);
						context.BeginFigure(pos, false, false);
						context.LineTo(pos2, true, false);
					}
				}
			}

			context.Close();
			geo.Freeze();

			DrawingContext drawingContext = _opeDrawingVisual.RenderOpen();

			var pen = new Pen(Brushes.White, 1 / zoom);
			drawingContext.DrawGeometry(null, pen, geo);
			drawingContext.Close();
		}

		/// <summary>
		/// Disp data line drawing
		/// </summary>
		/// <param name="warpDataH"></param>
		/// <param name="horCountH"></param>
		/// <param name="verCountH"></param>
		/// <param name="warpDataV"></param>
		/// <param name="horCountV"></param>
		/// <param name="verCountV"></param>
		/// <param name="scaleX"></param>
		/// <param name="scaleY"></param>
		/// <param name="offsetX"></param>
		/// <param name="offsetY"></param>
		/// <param name="zoom"></param>
		public void SetDispWarpData(RmiaPosition2D[,] warpDataH, int horCountH, int verCountH, RmiaPosition2D[,] warpDataV, int horCountV, int verCountV, double scaleX, double scaleY, double offsetX, double offsetY, double zoom)
		{
			// Uses the same construction as SetOpeWarpData but draws into the top drawing layer.
			var geo = new StreamGeometry();
			var context = geo.Open();

			for (int i = 0; i < verCountH; i++)
			{
				for (int j = 0; j < horCountH; j++)
				{
					//Horizontal line
					if (j < horCountH - 1)
					{
						Point pos = new Point(warpDataH[i, j].X / scaleX + offsetX, warpDataH[i, j].Y / scaleY + offsetY);
						Point pos2 = new Point(warpDataH[i, j + 1].X / scaleX + offsetX, warpDataH[i, j + 1].Y / scaleY + offsetY);
						context.BeginFigure(pos, false, false);
						context.LineTo(pos2, true, false);
					}
				}
			}
			for (int i = 0; i < horCountV; i++)
			{
				for (int j = 0; j < verCountV; j++)
				{
					//Vertical line
					if (j < verCountV - 1)
					{
						Point pos = new Point(warpDataV[i, j].X / scaleX + offsetX, warpDataV[i, j].Y / scaleY + offsetY);
						Point pos2 = new Point(warpDataV[i, j + 1].X / scaleX + offsetX, warpDataV[i, j + 1].Y / scaleY + offsetY);
						context.BeginFigure(pos, false, false);
						context.LineTo(pos2, true, false);
					}
				}
			}

			context.Close();
			geo.Freeze();

			DrawingContext drawingContext = _dispDrawingVisual.RenderOpen();

			var pen = new Pen(Brushes.White, 1/zoom);
			drawingContext.DrawGeometry(null, pen, geo);
			drawingContext.Close();
		}

		/// <summary>
		/// Number of children
		/// </summary>
		protected override int VisualChildrenCount
		{
			get { return this.visuals.Count; }
		}

		/// <summary>
		/// Returns the visual child
		/// </summary>
		/// <param name="index">The index</param>
		/// <returns><see cref="Visual"/></returns>
		/// <exception cref="IndexOutOfRangeException"></exception>
		protected override Visual GetVisualChild(int index)
		{
			// A negative index reaches the List indexer, which throws ArgumentOutOfRangeException
			// instead.
			if (index < visuals.Count)
			{
				return this.visuals[index];
			}

			throw new IndexOutOfRangeException();
		}

		/// <summary>
		/// AddChild
		/// </summary>
		/// <param name="element"></param>
		public void AddChild(UIElement element)
		{
			// Adds the element both to Children, so Canvas lays it out, and to visuals, so it is
			// rendered. Remove it only through RemoveChild to keep both collections matching.
			base.Children.Add(element);
			visuals.Add(element);
		}

		/// <summary>
		/// RemoveChild
		/// </summary>
		/// <param name="element"></param>
		public void RemoveChild(UIElement element)
		{
			// Removes the element from both collections; an element that is absent is ignored by
			// each Remove.
			base.Children.Remove(element);
			visuals.Remove(element);
		}
	}
}
