/*
 * Holds the settings of the background image in an output image: an int enable state, a line
 * width, a marker flag, an image path, a load flag and a view brightness. Each property reads and
 * writes its backing field.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// FMP内の背景画像調整項目のオブジェクト
    /// </summary>
    [Serializable]
    public class BlackLevelSetting
    {
        #region Field
        /// <summary>
        /// Enable is an int that starts at -1, not a bool, so code that checks it must compare
        /// numbers; -1 differs from both 0 and 1.
        /// </summary>
        private int _enable = -1;
        /// <summary>
        /// Line width starts at 3 and the marker flag at true, and the image path starts empty
        /// rather than null.
        /// </summary>
        private int _lineWidth = 3;
        private bool _marker = true;
        private string _imagePath = string.Empty;
        /// <summary>
        /// Isload starts false and ViewBrightness starts at 0.
        /// </summary>
        private bool _isload;
        private int _viewBrightness;
        #endregion Field

        /// <summary>
        /// [出力画像 ]内の背景画像の有効無効
        /// </summary>
        public int Enable { get => _enable; set => _enable = value; }

        /// <summary>
        /// [出力画像 ]内の背景画像の線幅
        /// </summary>
        public int LineWidth { get => _lineWidth; set => _lineWidth = value; }

        /// <summary>
        /// [出力画像 ]内の背景画像のマーカー
        /// </summary>
        public bool Marker { get => _marker; set => _marker = value; }

        /// <summary>
        /// [出力画像 ]内の背景画像調整ファイル
        /// </summary>
        public string ImagePath { get => _imagePath; set => _imagePath = value; }
        public bool Isload { get => _isload; set => _isload = value; }
        public int ViewBrightness { get => _viewBrightness; set => _viewBrightness = value; }

    }
}
