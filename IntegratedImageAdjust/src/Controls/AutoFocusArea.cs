using CommunityToolkit.Mvvm.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.Controls
{
    /// <summary>
    /// AFエリア画像などの制御用クラス
    /// </summary>
    public partial class AutoFocusArea: ObservableRecipient
    {
		/// <summary>
		/// アンカーサイズ
		/// </summary>
		[ObservableProperty]
		private int _anchorSize = 40;

        /// <summary>
        /// プロジェクタID
        /// </summary>
        [ObservableProperty]
		private int _projectorId;

        /// <summary>
        /// PJレイアウトID
        /// </summary>
        [ObservableProperty]
        private string _pjLayoutId = string.Empty;

        /// <summary>
        /// 白枠左上X
        /// </summary>
        [ObservableProperty]
		private double _rectangleLeft;

		/// <summary>
		/// 白枠左上Y
		/// </summary>
		[ObservableProperty]
		private double _rectangleTop;

		/// <summary>
		/// 白枠幅（左右線の合計幅）
		/// </summary>
		[ObservableProperty]
		private double _rectangleWidth;

		/// <summary>
		/// 白枠高さ（上下線の合計幅）
		/// </summary>
		[ObservableProperty]
		private double _rectangleHeight;

		/// <summary>
		/// 白枠太さ
		/// </summary>
		[ObservableProperty]
		private int _rectangleThickness = 10;

		/// <summary>
		/// LTAnchorX
		/// </summary>
		[ObservableProperty]
		private double _LTAnchorX;

		/// <summary>
		/// LTAnchorY
		/// </summary>
		[ObservableProperty]
		private double _LTAnchorY;

		/// <summary>
		/// RTAnchorX
		/// </summary>
		[ObservableProperty]
		private double _RTAnchorX;

		/// <summary>
		/// RTAnchorY
		/// </summary>
		[ObservableProperty]
		private double _RTAnchorY;

		/// <summary>
		/// LBAnchorX
		/// </summary>
		[ObservableProperty]
		private double _LBAnchorX;

		/// <summary>
		/// LBAnchorY
		/// </summary>
		[ObservableProperty]
		private double _LBAnchorY;

		/// <summary>
		/// RBAnchorX
		/// </summary>
		[ObservableProperty]
		private double _RBAnchorX;

		/// <summary>
		/// RBAnchorY
		/// </summary>
		[ObservableProperty]
		private double _RBAnchorY;

		/// <summary>
		/// エリア色
		/// </summary>
		[ObservableProperty]
		private Brush _areaColor = new SolidColorBrush(Color.FromRgb(255, 255, 0));

		/// <summary>
		/// キャンバス幅
		/// </summary>
		[ObservableProperty]
		private int _canvasWidth;

		/// <summary>
		/// キャンバス高さ
		/// </summary>
		[ObservableProperty]
		private int _canvasHeight;

		/// <summary>
		/// ラベル左上X
		/// </summary>
		[ObservableProperty]
		private double _labelX;
		
		/// <summary>
		/// ラベル左上Y
		/// </summary>
		[ObservableProperty]
		private double _labelY;
		
		/// <summary>
		/// ラベルテキスト
		/// </summary>
		[ObservableProperty]
		private string _labelText = string.Empty;
		
		/// <summary>
		/// 表示可否
		/// </summary>
		[ObservableProperty]
		private bool _isVisible;

		/// <summary>
		/// 画像の左上のX
		/// </summary>
		[ObservableProperty]
		private double _imgOffsetX;

		/// <summary>
		/// 画像の左上のY
		/// </summary>
		[ObservableProperty]
		private double _imgOffsetY;

		/// <summary>
		/// 画像の幅
		/// </summary>
		[ObservableProperty]
		private double _imgRealWidth;

		/// <summary>
		/// 画像の高さ
		/// </summary>
		[ObservableProperty]
		private double _imgRealHeight;

        


        /// <summary>
        /// 各アンカー位置を更新します。
        /// </summary>
        public void RefreshAnchorPosition()
        {
            // Both halves use integer division, so odd values lose a pixel. Thickness 10 gives 5
            // and 11 also gives 5; AnchorSize 40 gives 20. Call this after any frame property
            // changes, because the anchors and label are not recomputed on their own.
            var adj = this.RectangleThickness / 2;

            // LT（左上）
            this.LTAnchorX = this.RectangleLeft - this.AnchorSize / 2 + adj;
            // Each anchor is centred on the middle of the frame line, not on its outer edge. With
            // Left 100, thickness 10 and anchor 40: 100 - 20 + 5 = 85, so the anchor spans 85 to
            // 125 with its centre at 105, the middle of the line from 100 to 110.
            this.LTAnchorY = this.RectangleTop - this.AnchorSize / 2 + adj;

            // RT（右上）
            this.RTAnchorX = this.RectangleLeft + this.RectangleWidth - this.AnchorSize / 2 - adj;
            // The width already includes both side lines, so the right line spans Left+Width-10 to
            // Left+Width. Subtracting adj puts the anchor centre at Left+Width-5.
            this.RTAnchorY = this.RectangleTop - this.AnchorSize / 2 + adj;

            // LB（左下）
            this.LBAnchorX = this.RectangleLeft - this.AnchorSize / 2 + adj;
            // The bottom edge uses the same rule as the right edge: the height includes both
            // lines, so adj is subtracted.
            this.LBAnchorY = this.RectangleTop + this.RectangleHeight - this.AnchorSize / 2 - adj;

            // RB（右下）
            this.RBAnchorX = this.RectangleLeft + this.RectangleWidth - this.AnchorSize / 2 - adj;
            this.RBAnchorY = this.RectangleTop + this.RectangleHeight - this.AnchorSize / 2 - adj;

            // ラベル位置
            this.LabelX = this.RectangleLeft;
            // The label sits a fixed 120 above the frame's top. When RectangleTop is below 120,
            // this value becomes negative.
            this.LabelY = this.RectangleTop - 120;
        }


    }
}
