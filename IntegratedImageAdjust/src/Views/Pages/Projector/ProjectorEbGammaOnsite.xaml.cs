/*
 * Lets the user set an edge-blending gamma value by dragging a marker on a 200-by-200 canvas
 * curve, and keeps the drawn curve and the view model in step. A press on the marker starts a drag
 * and captures the mouse. Each move turns the marker's clamped position into gain and position
 * values for the selected frame, redraws the curve from the vertical position, and writes the
 * matching gamma to the view model. Whenever the view model raises GammaUpdateEvent, the curve is
 * redrawn from its Gamma. Each redraw moves the marker to the arc-length midpoint of the new
 * curve, found by the PathGeometryExtensions helpers at the end, which measure only line and
 * polyline segments.
 */
#pragma warning disable CS8618

using LorviZa.Common;
using LorviZa.Model;
using LorviZa.ViewModels.Projector;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorviZa.Utilities;
using LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorEbGamma.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorEbGammaOnsite : Page
    {
        /// <summary>
        /// Built in the constructor with the same frame location and adjustment data. It is also
        /// the DataContext, and this page handles its GammaUpdateEvent.
        /// </summary>
        private ProjectorEbGammaOnsiteViewModel _viewModel;
        /// <summary>
        /// Shared with the view model; MouseMove reads from it the Start and End of the frame edge
        /// matching _location.
        /// </summary>
        private PjEdgeBlendingAdjustData ebAdjustData;
        /// <summary>
        /// Is dragging
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Cursor Point Offset
        /// </summary>
        private Point offset;
        /// <summary>
        /// Control point Y taken from the cursor while dragging
        /// </summary>
        private double dragY = 100;


        
        /// <summary>
        /// Bounds applied to every gamma computed or drawn here. Dragging only moves gamma between
        /// them for vertical positions of about 65 to 126 pixels; outside that band the value sits
        /// at a bound.
        /// </summary>
        private const double MinGamma = 0.3;
        private const double MaxGamma = 2.5;
        /// <summary>
        /// Gammaの調整を行う調整画像の場所
        /// </summary>
        private EdgeBlendingFrameType _location;

        /// <summary>
        /// Initialize
        /// </summary>
        public ProjectorEbGammaOnsite(EdgeBlendingFrameType location, PjEdgeBlendingAdjustData _ebAdjustData)
        {
            this.ebAdjustData = _ebAdjustData;
            this._location = location;
            // The view model exists before InitializeComponent, so the DataContext is already set
            // when the XAML bindings are created.
            _viewModel = new ProjectorEbGammaOnsiteViewModel(location, this.ebAdjustData);
            _viewModel.GammaUpdateEvent += ViewModel_GammaUpdateEvent;
            // DataContext を設定
            this.DataContext = _viewModel;
            // Creates the named elements mainCanvas, ctrlPoint, SliderGamma and NB_gamma, so curve
            // drawing has to come after it.
            InitializeComponent();

            InitializeCurve();

        }

        /// <summary>
        /// Draws the gamma-1 diagonal from (0,200) to (200,0), whose midpoint (100,100) puts the
        /// marker at 95,95. It then redraws from the view model's current Gamma, which moves the
        /// marker again to that curve's midpoint.
        /// </summary>
        private void InitializeCurve()
        {
            // 初期カーブの描画
            UpdateBezierCurve(100, 100);
            // These coordinates match what UpdateBezierCurve just set for the straight line: 100
            // minus the 5-pixel centering offset.
            Canvas.SetLeft(ctrlPoint, 95);
            Canvas.SetTop(ctrlPoint, 95);

            if (_viewModel == null)
            {
                // The exception is thrown and caught at once only so LogUtils.Error gets an
                // exception object carrying the formatted message; nothing reaches the caller.
                try
                {
                    throw new InvalidOperationException(
                  Utilities.DebugInfo.FormatMessage(
                      "_viewModel is null"));
                }
                catch(InvalidOperationException ex)
                {
                    Utilities.LogUtils.Error(ex);
                }

                
            }
            else
            {
                UpdateCurveByGamma(_viewModel.Gamma);
            }
        }

        /// <summary>
        /// Redraws the curve from the view model's Gamma; unlike a drag, this leaves dragY and the
        /// gain and position values untouched.
        /// </summary>
        private void ViewModel_GammaUpdateEvent(object? sender, EventArgs e)
        {
            if (_viewModel == null)
            {
                try
                {
                    throw new InvalidOperationException(
                        Utilities.DebugInfo.FormatMessage(
                            "_viewModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    Utilities.LogUtils.Error(ex);
                }

            }
            else
            {
                UpdateCurveByGamma(_viewModel.Gamma);
            }
        }

        /// <summary>
        /// Only presses whose Source is the marker start a drag. offset records where inside the
        /// marker the cursor grabbed it, so later moves keep that grip point. Capturing the mouse
        /// keeps mouse input on the marker while the button is held.
        /// </summary>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Source == ctrlPoint)
            {
                isDragging = true;
                Point mousePos = e.GetPosition(mainCanvas);
                offset = new Point(
                    mousePos.X - Canvas.GetLeft(ctrlPoint),
                    mousePos.Y - Canvas.GetTop(ctrlPoint));
                ctrlPoint.CaptureMouse();
            }
        }

        private void Canvas_MouseMove(object? sender, MouseEventArgs e)
        {
            if (_viewModel == null)
            {
                try
                {
                    throw new InvalidOperationException(
                        Utilities.DebugInfo.FormatMessage(
                            "_viewModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    Utilities.LogUtils.Error(ex);
                }

                // Returns after logging, so no drag processing happens without a view model.
                return;
            }

            if (isDragging)
            {
                Point mousePosition = e.GetPosition(mainCanvas);
                // The marker's top-left is clamped to 0..190 on both axes; for example, a cursor
                // at Y 250 with a 5-pixel offset gives 245, clamped to 190.
                double newX = Math.Max(0, Math.Min(mousePosition.X - offset.X, 190));
                double newY = Math.Max(0, Math.Min(mousePosition.Y - offset.Y, 190));
                // Keeps the clamped Y for UpdateValues, which recomputes gamma from it after the
                // redraw.
                dragY = newY;

                // Horizontal position drives gain and position for the selected frame. X is
                // truncated to an int, and for position it is paired with that edge's Start and
                // End; GammaFrame changes neither.
                switch (_location)
                {
                    case EdgeBlendingFrameType.LeftFrame:
                        _viewModel.GammaGainValue = Utilities.Utilities.GammaPiexlToGain((int)newX);
                        _viewModel.GammaPositionValue = Utilities.Utilities.GammaPiexlToPosition((int)newX, ebAdjustData.EbLocationL.Start, ebAdjustData.EbLocationL.End);
                        break;
                    case EdgeBlendingFrameType.UpperFrame:
                        _viewModel.GammaGainValue = Utilities.Utilities.GammaPiexlToGain((int)newX);
                        _viewModel.GammaPositionValue = Utilities.Utilities.GammaPiexlToPosition((int)newX, ebAdjustData.EbLocationT.Start, ebAdjustData.EbLocationT.End);
                        break;
                    case EdgeBlendingFrameType.RightFrame:
                        _viewModel.GammaGainValue = Utilities.Utilities.GammaPiexlToGain((int)newX);
                        _viewModel.GammaPositionValue = Utilities.Utilities.GammaPiexlToPosition((int)newX, ebAdjustData.EbLocationR.Start, ebAdjustData.EbLocationR.End);
                        break;
                    case EdgeBlendingFrameType.LowerFrame:
                        _viewModel.GammaGainValue = Utilities.Utilities.GammaPiexlToGain((int)newX);
                        _viewModel.GammaPositionValue = Utilities.Utilities.GammaPiexlToPosition((int)newX, ebAdjustData.EbLocationB.Start, ebAdjustData.EbLocationB.End);
                        break;
                    case EdgeBlendingFrameType.GammaFrame:
                        // 何もしない
                        break;
                }

                // The redraw and UpdateValues derive the same gamma from the same Y, so the curve
                // and the view model agree.
                UpdateBezierCurve(newX, newY);
                UpdateValues();
            }
        }

        /// <summary>
        /// Maps vertical position to gamma as 2^(10*(Y/200 - 0.5)). So Y 100 gives 1.0, Y 120 gives
        /// 2.0 and Y 80 gives 0.5. Y 190 would give about 22.6 and is clamped to 2.5; Y 0 gives
        /// 0.03125 and is clamped to 0.3. The curve drawn is a sampled power curve y = x^gamma.
        /// </summary>
        private void UpdateBezierCurve(double newX, double newY)
        {
            // 制御点のY座標からcontrolYを計算
            double controlY = newY / 200.0;
            
            // gammaを計算
            // controlY = 0.5 のとき gamma = 1.0 になるように計算
            double gamma = Math.Pow(2.0, 10.0 * (controlY - 0.5));
            
            // Gamma値を制限（0.3から2.5の範囲に制限）
            gamma = Math.Max(MinGamma, Math.Min(MaxGamma, gamma));

            // 新しいPathGeometryを作成
            var geometry = new PathGeometry();
            var figure = new PathFigure
            {
                StartPoint = new Point(0, 200) // 始点を設定
            };

            // Within 0.01 of 1.0 a single straight line is drawn, so a value like 1.005 renders as
            // the diagonal.
            if (Math.Abs(gamma - 1.0) < 0.01) // ガンマ値が1.0の場合
            {
                // 直線を追加
                figure.Segments.Add(new LineSegment(new Point(200, 0), true));
            }
            else
            {
                // ガンマ曲線の点列を生成
                var points = new PointCollection();
                // 101 samples at x steps of 0.01 map normalized (x, x^gamma) into canvas pixels
                // with Y flipped, so (0,0) lands at (0,200) and (1,1) at (200,0). With gamma 2, x
                // 0.5 gives y 0.25, drawn at (100,150).
                for (int x = 0; x <= 100; x++)
                {
                    double xNorm = x / 100.0;
                    double yNorm = Math.Pow(xNorm, gamma);
                    points.Add(new Point(xNorm * 200, (1.0 - yNorm) * 200));
                }
                
                // 点列を使用して曲線を追加（最初の点は既に開始点として使用されているのでスキップ）
                figure.Segments.Add(new PolyLineSegment(points.Skip(1), true));
            }

            geometry.Figures.Add(figure);

            // Pathを更新
            var gammaCurve = mainCanvas.Children.OfType<Path>().FirstOrDefault();
            // Only the first Path child of mainCanvas is updated; if there is none, the geometry
            // is still used to place the marker.
            if (gammaCurve != null)
            {
                gammaCurve.Data = geometry;
            }

            // 制御点を中点に更新
            Point midPoint = GetCurveMidPoint(geometry);
            // The midpoint is by arc length, not at x 100, and subtracting 5 centers the marker on
            // it; for gamma 1 it is (100,100).
            Canvas.SetLeft(ctrlPoint, midPoint.X - 5);
            Canvas.SetTop(ctrlPoint, midPoint.Y - 5);
        }

        /// <summary>
        /// Returns the point halfway along the path length; GetPointAtFractionLength measures the
        /// total length itself.
        /// </summary>
        private Point GetCurveMidPoint(PathGeometry geometry)
        {
            double totalLength = geometry.GetTotalLength();
            Point midPoint = geometry.GetPointAtFractionLength(0.5);
            return midPoint;
        }

        /// <summary>
        /// Recomputes gamma with the same formula and clamp as UpdateBezierCurve, but from dragY.
        /// isCurveGamma is set before Gamma is assigned, so anything the Gamma setter runs already
        /// sees the flag as true.
        /// </summary>
        private void UpdateValues()
        {
            if(_viewModel == null)
            {
                try
                {
                    throw new InvalidOperationException(
                        Utilities.DebugInfo.FormatMessage(
                            "_viewModel is null"));
                }
                catch(InvalidOperationException ex)
                {
                    Utilities.LogUtils.Error(ex);
                }

                return;
            }


            // 現在のY座標からcontrolYを計算
            double controlY = dragY / 200.0;
            
            // gammaを計算
            double gamma = Math.Pow(2.0, 10.0 * (controlY - 0.5));
            
            // Gamma値を制限（0.3から2.5の範囲に制限）
            gamma = Math.Max(MinGamma, Math.Min(MaxGamma, gamma));

            _viewModel.isCurveGamma = true;
            _viewModel.Gamma = gamma;
        }

        /// <summary>
        /// Ends the drag only if one was started, releasing the capture taken on mouse down; the
        /// values from the last move stay in the view model.
        /// </summary>
        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                isDragging = false;
                ctrlPoint.ReleaseMouseCapture();
            }
        }

        // Gamma値に基づいてカーブを更新
        private void UpdateCurveByGamma(double gamma)
        {
            // Gamma値を制限（0.3から2.5の範囲に制限）
            gamma = Math.Max(MinGamma, Math.Min(MaxGamma, gamma));

            // 新しいPathGeometryを作成
            var geometry = new PathGeometry();
            // Same drawing as UpdateBezierCurve, but gamma comes straight from the caller
            // (InitializeCurve or the GammaUpdateEvent handler). It is clamped first, so values
            // outside 0.3..2.5 draw as the nearer bound.
            var figure = new PathFigure
            {
                StartPoint = new Point(0, 200)
            };

            if (Math.Abs(gamma - 1.0) < 0.01)
            {
                // ガンマ値が1.0の場合は直線
                figure.Segments.Add(new LineSegment(new Point(200, 0), true));
            }
            else
            {
                // ガンマ曲線の点列を生成
                var points = new PointCollection();
                for (int x = 0; x <= 100; x++)
                {
                    double xNorm = x / 100.0;
                    double yNorm = Math.Pow(xNorm, gamma);
                    points.Add(new Point(xNorm * 200, (1.0 - yNorm) * 200));
                }
                
                // 点列を使用して曲線を追加（最初の点は既に開始点として使用されているのでスキップ）
                figure.Segments.Add(new PolyLineSegment(points.Skip(1), true));
            }

            geometry.Figures.Add(figure);

            // Pathを更新
            var gammaCurve = mainCanvas.Children.OfType<Path>().FirstOrDefault();
            if (gammaCurve != null)
            {
                gammaCurve.Data = geometry;
            }

            // 制御点を中点に更新
            Point midPoint = GetCurveMidPoint(geometry);
            Canvas.SetLeft(ctrlPoint, midPoint.X - 5);
            Canvas.SetTop(ctrlPoint, midPoint.Y - 5);
        }

        /// <summary>
        /// Puts both controls at 1.0, then lets the view model reset. CurveResetButton_Click and
        /// resetGamma_btn_MouseLeftButtonUp repeat the same steps.
        /// </summary>
        private void InitializeButton_Click(object sender, RoutedEventArgs e)
        {
            SliderGamma.Value = 1.0;
            NB_gamma.Value = 1.0;
            if (_viewModel != null)
            {
                _viewModel.onReset();
            }
        }

        /// <summary>
        /// isSlider stays true from the start of a slider thumb drag until its completion.
        /// </summary>
        private void SliderGamma_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.isSlider = true;
            }
        }

        private void SliderGamma_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_viewModel != null)
            {
                // The stop command runs while isSlider is still true; the flag is cleared only
                // afterwards.
                _viewModel.SliderChangeStopCommand.Execute(null);
                _viewModel.isSlider = false;
            }
        }

        /// <summary>
        /// Creates a new view model without subscribing to GammaUpdateEvent or setting DataContext,
        /// both of which the constructor does for its own instance.
        /// </summary>
        private void CreateViewModel(EdgeBlendingFrameType location)
        {
            _viewModel = new ProjectorEbGammaOnsiteViewModel(location, ebAdjustData);
        }

        private void CurveResetButton_Click(object sender, RoutedEventArgs e)
        {
            SliderGamma.Value = 1.0;
            NB_gamma.Value = 1.0;
            if (_viewModel != null)
            {
                _viewModel.onReset();
            }
        }

        /// <summary>
        /// Applying is left to the view model's onApply; nothing on the page changes here.
        /// </summary>
        private void CurveApplyButton_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                _viewModel.onApply();
            }
        }

        private void resetGamma_btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SliderGamma.Value = 1.0;
            NB_gamma.Value = 1.0;
            if (_viewModel != null)
            {
                _viewModel.onReset();
            }
        }

    }



#nullable restore
/// <summary>
/// Arc-length helpers used by GetCurveMidPoint. They handle only LineSegment and PolyLineSegment;
/// any other segment type is skipped without advancing the current point.
/// </summary>
public static class PathGeometryExtensions
{
    /// <summary>
    /// Sums straight-line distances between consecutive points in each figure, restarting at each
    /// figure's StartPoint. The gamma-1 diagonal from (0,200) to (200,0) measures 200√2, about
    /// 282.84.
    /// </summary>
    public static double GetTotalLength(this PathGeometry geometry)
    {
        double totalLength = 0;

        foreach (PathFigure figure in geometry.Figures)
        {
            Point previousPoint = figure.StartPoint;

            foreach (PathSegment segment in figure.Segments)
            {
                if (segment is LineSegment lineSegment)
                {
                    totalLength += (lineSegment.Point - previousPoint).Length;
                    previousPoint = lineSegment.Point;
                }
                else if (segment is PolyLineSegment polyLineSegment)
                {
                    foreach (Point point in polyLineSegment.Points)
                    {
                        totalLength += (point - previousPoint).Length;
                        previousPoint = point;
                    }
                }
            }
        }

        return totalLength;
    }

    /// <summary>
    /// Walks the segments as GetTotalLength does until the running length reaches progress times
    /// the total, then interpolates linearly within that piece. For the diagonal and progress 0.5,
    /// the target is 141.42 and the factor 0.5, giving (100,100).
    /// </summary>
    public static Point GetPointAtFractionLength(this PathGeometry geometry, double progress)
    {
        double totalLength = geometry.GetTotalLength() * progress;
        double currentLength = 0;

        foreach (PathFigure figure in geometry.Figures)
        {
            Point previousPoint = figure.StartPoint;

            foreach (PathSegment segment in figure.Segments)
            {
                if (segment is LineSegment lineSegment)
                {
                    double segmentLength = (lineSegment.Point - previousPoint).Length;
                    if (currentLength + segmentLength >= totalLength)
                    {
                        // The factor is the share of this piece needed to reach the target;
                        // polyline points are handled the same way, one piece at a time.
                        double factor = (totalLength - currentLength) / segmentLength;
                        return new Point(
                            previousPoint.X + (lineSegment.Point.X - previousPoint.X) * factor,
                            previousPoint.Y + (lineSegment.Point.Y - previousPoint.Y) * factor);
                    }
                    currentLength += segmentLength;
                    previousPoint = lineSegment.Point;
                }
                else if (segment is PolyLineSegment polyLineSegment)
                {
                    foreach (Point point in polyLineSegment.Points)
                    {
                        double segmentLength = (point - previousPoint).Length;
                        if (currentLength + segmentLength >= totalLength)
                        {
                            double factor = (totalLength - currentLength) / segmentLength;
                            return new Point(
                                previousPoint.X + (point.X - previousPoint.X) * factor,
                                previousPoint.Y + (point.Y - previousPoint.Y) * factor);
                        }
                        currentLength += segmentLength;
                        previousPoint = point;
                    }
                }
            }
        }

        // Reached only when no piece reaches the target, such as progress above 1 or a geometry
        // with no measurable segments; indexing Figures[0] throws when the geometry has no
        // figures.
        return geometry.Figures[0].StartPoint;
    }
}
}
