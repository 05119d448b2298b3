using CommunityToolkit.Mvvm.ComponentModel;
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
    }
}
