using CommunityToolkit.Mvvm.ComponentModel;
using GarvoLio.Data;
using LorviZa.Controls;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.ViewModels.Camera
{
    /// <summary>
    /// カメラ撮影結果に検出除外領域（フィルター）を設定するページの ViewModel
    /// </summary>
    public partial class FilterOptionPageViewModel : ObservableObject
    {
        /// <summary>
        /// フィルターを読み書きする対象
        /// </summary>
        public enum FilterOptionTypes
        {
            /// <summary>
            /// 実機（映像表示エリアのカメラ）
            /// </summary>
            Onsite,
            /// <summary>
            /// 3D シミュレーション
            /// </summary>
            Simulation,
            /// <summary>
            /// 実機（プロジェクタごと）
            /// </summary>
            OnsiteProjector,
        }

        /// <summary>
        /// 表示倍率のスライダー値
        /// </summary>
        [ObservableProperty]
        private double _sliderValue;

        /// <summary>
        /// 以下は対象カメラの撮影結果（ページがカメラ情報から設定する）
        /// </summary>
        [ObservableProperty]
        private int _progress;

        [ObservableProperty]
        private string _resultImagePath;

        [ObservableProperty]
        private ObservableCollection<Point> _csvValidPoint;

        [ObservableProperty]
        private Brush _symbolIconColor;

        [ObservableProperty]
        private Brush _textColor;

        /// <summary>
        /// 設定済みのフィルター（一覧の行とズームグリッドの輪郭）
        /// </summary>
        public ObservableCollection<FilterCubicBezierPolygon> FilterBezierPolygons { get; set; } =
            new ObservableCollection<FilterCubicBezierPolygon>();

        /// <summary>
        /// 一覧で選択中のフィルター
        /// </summary>
        [ObservableProperty]
        private FilterCubicBezierPolygon _filterSelcetValue;

        /// <summary>
        /// Builds the outline of a stored filter from its points, tagged with guid, and adds it to
        /// the zoom grid and to the list. A filter with no points gets a rectangle of width x
        /// height at (locationLeft, locationTop). The row is named "Mask" and the two-digit index.
        /// </summary>
        public void AddPolygon(string guid, ZoomGridCameraFilter zoomGrid, double width, double height, double locationLeft, double locationTop, IIAPointFilterInfo filter)
        {
            CubicBezierPolygon polygon = new CubicBezierPolygon()
            {
                Stroke = Brushes.Yellow,
                StrokeThickness = 2,
                Fill = Brushes.Transparent,
                Tag = guid
            };
            if (filter.iIAPoints != null && filter.iIAPoints.Count > 0)
            {
                foreach (var point in filter.iIAPoints)
                {
                    polygon.PointCollection.Add(new Point(point.X, point.Y));
                }
            }
            else
            {
                polygon.PointCollection.Add(new Point(locationLeft, locationTop));
                polygon.PointCollection.Add(new Point(locationLeft + width, locationTop));
                polygon.PointCollection.Add(new Point(locationLeft + width, locationTop + height));
                polygon.PointCollection.Add(new Point(locationLeft, locationTop + height));
            }
            // The grid subscribes to the collection when it is set, so it is set before the add.
            zoomGrid.BezierPolygons ??= new ObservableCollection<CubicBezierPolygon>();
            zoomGrid.BezierPolygons.Add(polygon);
            FilterBezierPolygons.Add(new FilterCubicBezierPolygon()
            {
                FilterBezierPolygon = polygon,
                FilterName = $"Mask{filter.Index:D2}"
            });
        }
    }
}
