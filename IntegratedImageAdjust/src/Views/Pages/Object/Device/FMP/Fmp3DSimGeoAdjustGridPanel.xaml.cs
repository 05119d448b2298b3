/*
 * Code-behind for the geometric correction grid page. The constructor creates the view model and
 * makes it the DataContext. It then reads the native grid calculator, its handle and the
 * guide-line counts from the view model by field name, and registers three grid callbacks with
 * that calculator. SetProjectorId must run next, and in a fixed order: it loads the resolution,
 * picks the margin sizes, lays out the canvas, hands the sizes to the native grid manager, and
 * allocates the warp arrays those sizes imply. Mouse handling shares the selection lists, the
 * mouseDown flag and the press point. A left press records undo data, locks, hit-tests earlier
 * selections and bezier handles, and captures the mouse. Each move while pressed is optionally
 * held to one axis with Shift and passed to Grid_MouseMove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using IIAController.Controller;
using GarvoLio.Enumeration;
using Wpf.Ui.Controls;

using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// 幾何補正グリッドパネル
    /// </summary>
    public partial class Fmp3DSimGeoAdjustGridPanel : BasePage
    {
        // Grid modes set by SetGeoAdjustMode: 0 on the overall (basic) tab, 1 on the bezier tab.
        private enum GEO_ADJ_MODE_TYPES { OVERALL_ADJ_TAB = 0, BEZIER_ADJ_TAB = 1 }

        #region 定数

        bool _isShowGuideLine = true;
        /// <summary>
        /// Each of these starting values of 60 is replaced in InitGrid by overViewSize times a
        /// ratio. The paddings mark where the projected area begins inside the canvas.
        /// </summary>
        private double paddingLeft = 60;
        private double paddingTop = 60;
        private double paddingRight = 60;
        private double paddingBottom = 60;

        /// <summary>
        /// InitGrid overwrites both with paddingLeft and paddingTop, so the allowed overshoot past
        /// the projected area equals the padding on that axis.
        /// </summary>
        private double canMoveOverDistanceHor = 40;//≧最大移動のみ位置点の数数(最大移動のみ位置点の数）
        private double canMoveOverDistanceVer = 40;//≧最大移動のみ位置点の数数(最大移動のみ位置点の数）

        private double MaxRectangleWidth = 8;//画像表現のみ位置点の正方形の幅

        private double _bezierPointWhith = 8;//操作点の正方形の幅
        /// <summary>
        /// Display grid cell counts per axis. InitGrid turns them into point counts by adding one,
        /// and SetProjectorId passes them to the native manager as dispSize.
        /// </summary>
        private int dispGridHorCount = 1;
        private int dispGridVerCount = 1;

        /// <summary>
        /// Operation grid cell counts, passed as dispOpeSize to GridManager_SetParam and used for
        /// the second dimension of warpDataDispH and warpDataDispV.
        /// </summary>
        private int dispOpeHorGridCount = 2;
        private int dispOpeVerGridCount = 2;

        /// <summary>
        /// ガイドラインの格子数（垂直方向）
        /// </summary>
        int guideLineGridVerCount = 75;

        /// <summary>
        /// ガイドラインの格子数（水平方向）
        /// </summary>
        int guideLineGridHorCount = 120;

        /// <summary>
        /// These defaults are replaced in SetProjectorId by the view model's ResolutionWidth and
        /// ResolutionHeight.
        /// </summary>
        private double pjScreenWidth = 1920;//プロジェクタ投影の横幅(px）
        private double pjScreenHeight = 1080;//プロジェクタ投影の縦幅(px）

        /// <summary>
        /// SetProjectorId resets these three to 3000/600/3000, or to 6000/1200/6000 for 4K. The
        /// canvas extends by overViewSize on every side of the projected area.
        /// </summary>
        private double overViewSize = 600; //操作できないグリッドエリアの横幅（投影エリアX)(px）
        private double borderOverViewSize = 600; //操作できないグリッドエリアの横幅（枠内Xr)(px）
        private double detailAdjMoveLimit = 600; //グリッド移動詳細調整の移動限界(px）

        /// <summary>
        /// SetProjectorId sets both equal to the resolution, so the aspect follows the pixel size.
        /// </summary>
        private double pjScreenWidthAspect = 1920;//投影画面領域のアスペクト比
        private double pjScreenHeightAspect = 1080;//投影画面領域のアスペクト比
        #endregion

        #region プロパティ

        /// <summary>
        /// Compared against GEO_ADJ_MODE_TYPES in the mouse code. The overall tab combined with
        /// _isKeyStone set blocks every press.
        /// </summary>
        private int _geoAdjMode;
        private bool _isKeyStone;
        private int _coordinateMode;

        /// <summary>
        /// ベジェモード：編集開始時は、編集中のみ論理操作点を表示するのでFalseNo
        /// </summary>
        private bool _isOpePointShowAllways = false;

        #endregion
        /// <summary>
        /// 操作エリアに表示する総グリッド線数(垂直方向)
        /// </summary>
        int dispPointHorCount;

        /// <summary>
        /// 操作エリアに表示する総グリッド線数(水平方向)
        /// </summary>
        int dispPointVerCount;

        /// <summary>
        /// 移動可能を確認する為の正方形リスト
        /// </summary>
        private List<RectIntersection> geoGridRectangles = new List<RectIntersection>();

        /// <summary>
        /// 選択された正方形リスト
        /// </summary>
        private List<RectIntersection> selectedRectangles = new List<RectIntersection>();

        /// <summary>
        /// 選択された正方形の中心点リスト
        /// </summary>
        private List<Point> selectedPoints = new List<Point>();

        //マウス左ボタンフラグ
        bool mouseDown = false;

        /// <summary>
        /// キーボード入力フラグ
        /// </summary>
        bool _isMoveKey = false;

        /// <summary>
        /// グリッドにマウスがダウンするのポイント
        /// </summary>
        private Point mouseDownPoint;

        /// <summary>
        /// グリッドにカーソルが前回の位置
        /// </summary>
        private Point mouseMovePoint;

        private Point _lastMove = new Point(0, 0);
        DateTime _lastDrawTime = DateTime.Now;

        #region 共通管理クラス

        //ベジェラインの左
        Line _bezierOpeLineLeft = new Line();
        //ベジェラインの右
        Line _bezierOpeLineRight = new Line();
        //ベジェラインの上
        Line _bezierOpeLineTop = new Line();
        //ベジェラインの下
        Line _bezierOpeLineBottom = new Line();

        //ベジエポイント：左
        Rectangle _bezierOpePointLeft = new Rectangle();

        //ベジエポイント：右
        Rectangle _bezierOpePointRight = new Rectangle();

        //ベジエポイント：上
        Rectangle _bezierOpePointTop = new Rectangle();

        //ベジエポイント：下
        Rectangle _bezierOpePointBottom = new Rectangle();

        /// <summary>
        /// Bezier handle hit on the last press. A value of zero or less means no handle was hit, so
        /// the press starts a rectangle selection and, without Ctrl on the bezier tab, clears the
        /// current selection.
        /// </summary>
        int _bezierOpePointIdx = 0;

        /// <summary>
        /// PJ_幅の理論補正点の位置
        /// </summary>
        LorviZa.Service.RmiaPosition2D[,] warpDataReal;

        /// <summary>
        /// PJ_幅の操作点の位置
        /// </summary>
        LorviZa.Service.RmiaPosition2D[,] warpDataOpeH;

        /// <summary>
        /// PJ_高さの操作点の位置
        /// </summary>
        LorviZa.Service.RmiaPosition2D[,] warpDataOpeV;

        /// <summary>
        /// PJ_幅の傾き補正点の位置
        /// </summary>
        LorviZa.Service.RmiaPosition2D[,] warpDataDispH;

        /// <summary>
        /// PJ_高さの傾き補正点の位置
        /// </summary>
        LorviZa.Service.RmiaPosition2D[,] warpDataDispV;

        private bool _is4CornerNotify;

        #region 投影エリアの周辺のグリッド制限
        private string _projectId = "";

        /// <summary>
        /// The movement bounds start wide at ±9999, so before any limit is computed nothing on the
        /// canvas restricts a move.
        /// </summary>
        private double _canMoveLeft = -9999; //選択グリッドのXを最小値に最大移動できるのポイント
        private double _canMoveRight = 9999; //選択グリッドのXを最大値に最大移動できるのポイント
        private double _canMoveTop = -9999; //選択グリッドのYを最小値に最大移動できるのポイント
        private double _canMoveBottom = 9999; //選択グリッドのYを最大値に最大移動できるのポイント
        #endregion

        #region 選択した位置のグリッドの座標値
        /// <summary>
        /// The start row and column begin at 999 and the end row and column at 0. Any real grid
        /// index is then smaller than the start and larger than the end.
        /// </summary>
        private int _selectedPointStartRow = 999;//選択の時のグリッド座標の端行
        private int _selectedPointStartCol = 999;//選択の時のグリッド座標の端列
        private int _selectedPointEndRow = 0; //選択した位置のグリッドの座標値
        private int _selectedPointEndCol = 0; //選択した位置のグリッドの座標値

        #endregion

        
        #region 画像表示倍率（ズーム）
        /// <summary>
        /// Passed as the zoom argument to gridCanvas.SetRealWarpData in InitGrid.
        /// </summary>
        private double _zoom = .25;
        #endregion

        #region 画面の設定
        //カーソルの移動差分
        private double realScaleX = 0;
        /// <summary>
        /// Set in InitGrid to projector pixels per canvas unit inside the paddings.
        /// </summary>
        private double realScaleY = 0;

        /// <summary>
        /// 一つの操作点の四角の中に含まれるノーマル頂点の数（垂直方向)
        /// </summary>
        private int oneOpeGridHasRealGridNumH = 0;

        /// <summary>
        /// 一つの操作点の四角の中に含まれるノーマル頂点の数（垂直方向)
        /// </summary>
        private int oneOpeGridHasRealGridNumV = 0;
        /// <summary>
        /// 一つのグリッドの四角の中に含まれるノーマル頂点の数（垂直方向)
        /// </summary>
        private int oneDispGridHasRealGridNumH = 0;

        /// <summary>
        /// 一つのグリッドの四角の中に含まれるノーマル頂点の数（垂直方向)
        /// </summary>
        private int oneDispGridHasRealGridNumV = 0;
        #endregion

        #region 変倍設定
        /// <summary>
        /// Attached as gridContainer's LayoutTransform in the constructor, so scaling changes the
        /// layout size the scroll viewer measures.
        /// </summary>
        private ScaleTransform _scaleTransform = new ScaleTransform();
        #endregion

        #region 幾何補正アプリの設定
        LorviZa.ViewModels.Common.BasePageViewModel viewModel;
        private LorviZa.Service.IIAGridCalcNative _gridCalcNative;
        /// <summary>
        /// Read from the view model by reflection and passed as the first argument of every
        /// GridManager call.
        /// </summary>
        private IntPtr _gridCalcHandle = IntPtr.Zero;
        /// <summary>
        /// Keeping the three delegates in fields keeps them referenced by the page after they are
        /// handed to GridManager_RegistCallback.
        /// </summary>
        private WarpGridRealCallback _realCallback;
        private WarpGridOpeCallback _opeCallback;
        private WarpGridDispCallback _dispCallback;
        /// <summary>
        /// The last key event. A press on the bezier tab checks it for a held Ctrl key to keep the
        /// current selection.
        /// </summary>
        private KeyEventArgs _keyEvent = null;

        private bool _isPageLoaded = false;
        private bool _isBezierMode = false;

        //描画Paddingの制限
        private double _limitXMin = 4294967295;
        private double _limitXMax = 4294967295;
        private double _limitYMin = 4294967295;
        private double _limitYMax = 4294967295;

        /// <summary>
        /// プロジェクターのスクリーンサイズの版の表示を移動操作が返して来たときのみに変更するフラグ
        /// </summary>
        bool _isUpdateCursor = false;
        private bool _isFromCoordinate = false;
        public bool _isSendToUnity = false;
        #endregion

        #region 処理クラス
        //レコーダー_移動
        private UndoMouseEvent moveGridUndo;

        //レコーダー_キー入力
        private UndoMouseEvent keyDownUndo;

        //レコーダー_ベジェポイント修正
        private UndoGeoPointBezier bezierPointsUndo;

        //レコーダー_サイズ修正
        private UndoGeoSetGridSize setGridSizeUndo;
        #endregion
        #endregion
        #region テスト
        /// <summary>
        /// The view model is created and set as DataContext before InitializeComponent. The native
        /// fields read after that come from this same view model, so the 120 by 75 guide-line
        /// defaults are replaced by its values.
        /// </summary>
        public Fmp3DSimGeoAdjustGridPanel()
        {
            CreateViewModel();
            this.DataContext = viewModel;

            InitializeComponent();

            _gridCalcNative = Utilities.Utilities.GetFieldValueByName(viewModel, "_gridCalcNative") as LorviZa.Service.IIAGridCalcNative;
            var g = Utilities.Utilities.GetFieldValueByName(viewModel, "_gridCalcHandle");
            // The unboxing cast needs the field to hold an IntPtr; a null value throws here.
            _gridCalcHandle = (IntPtr)g;
            // Like the handle, these (int) casts throw if the named field is null.
            guideLineGridVerCount = (int)Utilities.Utilities.GetFieldValueByName(viewModel, "GuideLineGridVerCount");
            guideLineGridHorCount = (int)Utilities.Utilities.GetFieldValueByName(viewModel, "GuideLineGridHorCount");

            // Focusable設定
            gridCanvas.Focusable = true;
            // The delegates are stored before registering. If the view model has no native
            // calculator, the null-conditional call skips registration.
            this._realCallback = RealGridCallback;
            this._opeCallback = OpeGridCallback;
            this._dispCallback = DispGridCallback;

            _gridCalcNative?.GridManager_RegistCallback(
                this._gridCalcHandle, this._realCallback, this._opeCallback, this._dispCallback);

            CreateBezierOpePoint();

            // The zoom transform is attached once. Later zoom changes only need to update
            // _scaleTransform.
            gridContainer.LayoutTransform = _scaleTransform;
        }

        /// <summary>
        /// Must run before any mouse interaction. It is the step that sizes the canvas, configures
        /// the native manager and allocates every warp array the callbacks and drawing use.
        /// </summary>
        public void SetProjectorId(string projectorId)
        {
            _projectId = projectorId;

            viewModel?.UpdateShowData(_projectId);

            this.pjScreenWidth = Convert.ToDouble(Utilities.Utilities.GetFieldValueByName(viewModel, "ResolutionWidth"));
            this.pjScreenHeight = Convert.ToDouble(Utilities.Utilities.GetFieldValueByName(viewModel, "ResolutionHeight"));


            // アスペクト
            this.pjScreenWidthAspect = pjScreenWidth;
            this.pjScreenHeightAspect = pjScreenHeight;

            // 投影画面は4K以上であれば、最大値が大きくなる
            if (this.pjScreenWidth >= 3840 || this.pjScreenHeight >= 2160)
            {
                this.borderOverViewSize = 1200;
                this.overViewSize = 6000;
                this.detailAdjMoveLimit = 6000;
            }
            else
            {
                this.borderOverViewSize = 600;
                this.overViewSize = 3000;
                this.detailAdjMoveLimit = 3000;
            }

            // Rotation and scroll position come from the stored object before InitGrid resizes the
            // canvas.
            RefreshImageDirection();
            InitGrid();

            // The resolution is passed as both of the first two size arguments, and overViewSize
            // is passed for both the horizontal and the vertical margin.
            var size = new LorviZa.Service.RmiaUnitSize { HorSize = (int)this.pjScreenWidth, VerSize = (int)this.pjScreenHeight };
            var guideGridSize = new LorviZa.Service.RmiaUnitSize { HorSize = this.guideLineGridHorCount, VerSize = this.guideLineGridVerCount };
            var dispSize = new LorviZa.Service.RmiaUnitSize { HorSize = this.dispGridHorCount, VerSize = this.dispGridVerCount };
            var dispOpeSize = new LorviZa.Service.RmiaUnitSize { HorSize = this.dispOpeHorGridCount, VerSize = this.dispOpeVerGridCount };

            _gridCalcNative?.GridManager_SetParam(
                _gridCalcHandle, ref size, ref size, ref guideGridSize, ref dispOpeSize, ref dispSize, this.overViewSize, this.overViewSize, false);

            // One slot per grid vertex. With the 120 by 75 guide grid this is 76 rows by 121
            // columns.
            warpDataReal = new LorviZa.Service.RmiaPosition2D[guideGridSize.VerSize + 1, guideGridSize.HorSize + 1];
            // The second dimension uses integer division. With the defaults, warpDataOpeH is 2 by
            // 1*(120/1+3)=123 and warpDataOpeV is 2 by 78. warpDataDispH is 3 by 2*(60+3)=126, and
            // warpDataDispV is 3 by 2*(37+3)=80, because 75/2 truncates to 37.
            warpDataOpeH = new LorviZa.Service.RmiaPosition2D[dispSize.VerSize + 1, dispSize.HorSize * ((guideGridSize.HorSize / dispSize.HorSize) + 3)];
            warpDataOpeV = new LorviZa.Service.RmiaPosition2D[dispSize.HorSize + 1, dispSize.VerSize * ((guideGridSize.VerSize / dispSize.VerSize) + 3)];
            warpDataDispH = new LorviZa.Service.RmiaPosition2D[dispOpeSize.VerSize + 1, dispOpeSize.HorSize * ((guideGridSize.HorSize / dispOpeSize.HorSize) + 3)];
            warpDataDispV = new LorviZa.Service.RmiaPosition2D[dispOpeSize.HorSize + 1, dispOpeSize.VerSize * ((guideGridSize.VerSize / dispOpeSize.VerSize) + 3)];

            // Runs only after all five arrays exist, since it fills the arrays just allocated.
            InitWarpData();

            // The project-wide geo scale is copied into the view model before
            // GridManager_InitBasicCalcParam, which comes last after SetParam and allocation.
            Utilities.Utilities.SetFieldValueByName(viewModel, "Scale", LorviZa.Controller.ProjectManager.GetInstance().ManualProjectorGeoScale);
            _gridCalcNative?.GridManager_InitBasicCalcParam(_gridCalcHandle);
        }

        //まずgridContainer(グリッド表示枠）で、次に下記の計算をして、以下gridビューボックスとグリッドCAnbasで同じ寸法設定
        private void InitGrid()
        {
            // Total size is the resolution plus overViewSize on both sides. At 1920x1080 with 3000
            // this gives 7920 by 7080.
            gridViewbox.Width = this.pjScreenWidth + overViewSize * 2;
            gridViewbox.Height = this.pjScreenHeight + overViewSize * 2;

            // 親コンテナのサイズを設定
            gridContainer.Width = this.pjScreenWidth + overViewSize * 2;
            gridContainer.Height = this.pjScreenHeight + overViewSize * 2;

            // 実際のスケーリング比率を計算してパディング値を更新
            double actualScaleX = gridContainer.Width / (this.pjScreenWidth + overViewSize * 2);
            // gridContainer was just given exactly these sums, so both ratios are 1 and each
            // padding equals overViewSize.
            double actualScaleY = gridContainer.Height / (this.pjScreenHeight + overViewSize * 2);
            this.paddingLeft = overViewSize * actualScaleX;
            this.paddingTop = overViewSize * actualScaleY;
            this.paddingRight = overViewSize * actualScaleX;
            this.paddingBottom = overViewSize * actualScaleY;

            //元来canMoveOverDistanceHortalの数をどれだけ移動いても、どこかの画面にあるべきので、画面以外の領域はあるグリッドの数以上にする必要がある
            //なので移動範囲を＋canMoveOverDistance分する。（変更：表示分の削減）
            this.canMoveOverDistanceHor = this.paddingLeft;
            this.canMoveOverDistanceVer = this.paddingTop;

            // 配置位置などを計算
            //子要素である背景矩形などのサイズと配置位置を計算する
            gridCanvas.Width = gridContainer.Width;
            gridCanvas.Height = gridContainer.Height;

            gridBorder.Width = this.pjScreenWidth + borderOverViewSize * 2;
            gridBorder.Height = this.pjScreenHeight + borderOverViewSize * 2;
            // The border is offset by overViewSize minus borderOverViewSize. At 1920x1080 it
            // starts at 2400, so it reaches 600 past the projected area that starts at 3000, and
            // it is 3120 wide.
            gridBorder.SetValue(Canvas.LeftProperty, overViewSize - borderOverViewSize);
            gridBorder.SetValue(Canvas.TopProperty, overViewSize - borderOverViewSize);

            // Both sides are derived from the border width. For a 3120-wide border that is 97.5 by
            // 97.5.
            gridOutSideBorder.Width = gridBorder.Width / 32; //外側（枠線の外側の透過黒）
            gridOutSideBorder.Height = gridBorder.Width / 32;

            // A grid of N cells has N+1 lines. With the default single cell this gives 2 points
            // per axis.
            dispPointHorCount = dispGridHorCount + 1;
            dispPointVerCount = dispGridVerCount + 1;

            //実画面把握:実際と実際に表示している寸法の差分をPADDINGを除いて把握する
            realScaleX = this.pjScreenWidth / (gridContainer.Width - this.paddingLeft - this.paddingRight);
            // Pixels per canvas unit inside the paddings. At 1920x1080 this is 1920/(7920-6000)=1.
            realScaleY = this.pjScreenHeight / (gridContainer.Height - this.paddingTop - this.paddingBottom);

            //１グリッドの理論長さ＝キャンバスの実際サイズ２群16－実際のオーバー分ー２群GRIDのMX:Yの数
            double realHeightEachGrid = (gridCanvas.Width - this.paddingLeft - this.paddingRight) / dispGridHorCount;
            double realWidthEachGrid = (gridCanvas.Height - this.paddingTop - this.paddingBottom) / dispGridVerCount;

            //ガイドラインの１グリッドの理論長さ
            double realHeightEachGuideLineGrid = (gridCanvas.Width - this.paddingLeft - this.paddingRight) / guideLineGridHorCount;
            double realWidthEachGuideLineGrid = (gridCanvas.Height - this.paddingTop - this.paddingBottom) / guideLineGridVerCount;

            // The last two size arguments are the inner projected area, with overViewSize removed
            // from each side, so 1920 by 1080 at full HD.
            gridCanvas.SetRealWarpData(this.warpDataReal, 0, 0, this.realScaleX, this.realScaleY, this.paddingLeft, this.paddingTop, gridCanvas.Width - 2 * overViewSize, gridCanvas.Height - 2 * overViewSize, false, _zoom);
            // The operation grid lines are deleted before they are drawn, so calling InitGrid
            // again does not stack duplicate lines.
            DeleteOpeGridLine();
            DrawOpeGridLine();

            // Each re-layout leaves bezier mode, and RefreshMiddleButton runs after the flag
            // changes.
            _isBezierMode = false;
            RefreshMiddleButton();
        }

        /// <summary>
        /// Maps the stored image direction to a flip angle: Landscape 0, Reverse 180, Left 90,
        /// Right 270. Any other direction leaves the angle unchanged. An id with no matching
        /// object, or an object of neither type, changes nothing.
        /// </summary>
        private void RefreshImageDirection()
        {
            var pro = IIAController.Controller.MasterDataManager.Default.GetObject(_projectId);

            if (pro != null)
            {
                // FmpOutput and ProjectorObject get the same mapping; only the info object the
                // values come from differs.
                if (pro is FmpOutput)
                {

                    var output = pro as FmpOutput;

                    if (output != null)
                    {

                        if (output.FmpInfo.ImageDirection == ImageDirectionTypes.Landscape)
                        {
                            Utilities.Utilities.InvokeMethod(viewModel, "SetFlipAngle", new object[] { 0 });
                        }
                        else if (output.FmpInfo.ImageDirection == ImageDirectionTypes.Reverse)
                        {
                            Utilities.Utilities.InvokeMethod(viewModel, "SetFlipAngle", new object[] { 180 });
                        }
                        else if (output.FmpInfo.ImageDirection == ImageDirectionTypes.Left)
                        {
                            Utilities.Utilities.InvokeMethod(viewModel, "SetFlipAngle", new object[] { 90 });
                        }
                        else if (output.FmpInfo.ImageDirection == ImageDirectionTypes.Right)
                        {
                            Utilities.Utilities.InvokeMethod(viewModel, "SetFlipAngle", new object[] { 270 });
                        }
                        // The stored offsets are fractions of the scrollable range. For example,
                        // 0.5 with a ScrollableWidth of 4000 scrolls to 2000.
                        this.mainsv.ScrollToHorizontalOffset(this.mainsv.ScrollableWidth * output.FmpInfo.GeoHorizontalOffset);
                        this.mainsv.ScrollToVerticalOffset(this.mainsv.ScrollableHeight * output.FmpInfo.GeoVerticalOffset);
                    }
                }
                else if (pro is ProjectorObject)
                {
                    var proj = pro as ProjectorObject;

                    if (proj != null)
                    {
                        if (proj.ProjectorInfo.ImageDirection == ImageDirectionTypes.Landscape)
                        {
                            Utilities.Utilities.InvokeMethod(viewModel, "SetFlipAngle", new object[] { 0 });
                        }
                        else if (proj.ProjectorInfo.ImageDirection == ImageDirectionTypes.Reverse)
                        {
                            Utilities.Utilities.InvokeMethod(viewModel, "SetFlipAngle", new object[] { 180 });
                        }
                        else if (proj.ProjectorInfo.ImageDirection == ImageDirectionTypes.Left)
                        {
                            Utilities.Utilities.InvokeMethod(viewModel, "SetFlipAngle", new object[] { 90 });
                        }
                        else if (proj.ProjectorInfo.ImageDirection == ImageDirectionTypes.Right)
                        {
                            Utilities.Utilities.InvokeMethod(viewModel, "SetFlipAngle", new object[] { 270 });
                        }

                        this.mainsv.ScrollToHorizontalOffset(this.mainsv.ScrollableWidth * proj.ProjectorInfo.GeoHorizontalOffset);
                        this.mainsv.ScrollToVerticalOffset(this.mainsv.ScrollableHeight * proj.ProjectorInfo.GeoVerticalOffset);
                    }
                }
            }
        }
        #endregion

        #region マウスイベント
        /// <summary>
        /// A new undo record is created on every press and filled with the grid positions before
        /// the lock is taken and the press is handled. Capturing the mouse keeps move events
        /// arriving when the cursor leaves the canvas.
        /// </summary>
        private void gridCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //Undo記録インスタンス
            moveGridUndo = new UndoMouseEvent();
            moveGridUndo.OwnerUIParts = this;

            //マウスダウンでのグリッドの座標値（役割：アンドゥ時の表示用座標計算）
            //＆GeoPointの選択チェック用データ
            CollectUndoPointsInfo(moveGridUndo, true);

            //グリッド行列に含まれているのの検索禁止
            UndoUtils.Lock();
            // The position is taken relative to the canvas, which is the same space as the
            // selection rectangles and selectArea.
            var endPoint = e.GetPosition((IInputElement)sender);
            Grid_MouseLeftButtonDown(endPoint);
            ((UIElement)sender).CaptureMouse();

        }

        private void Grid_MouseLeftButtonDown(Point endPoint)
        {
            // Both early returns leave mouseDown false, so gridCanvas_MouseMove ignores the whole
            // drag.
            if (GetGeoWarpAdjData().IsGeoEnable != 1)
                return;

            //キーストーンからのベジェ調整は禁止
            if (_geoAdjMode == (int)GEO_ADJ_MODE_TYPES.OVERALL_ADJ_TAB && _isKeyStone == true)
                return;

            bool isSelectPoint = false;
            mouseDown = true;
            mouseDownPoint = endPoint; //クリック位置座標
            mouseMovePoint = endPoint; //前のクリック座標

            #region 選択処理
            // selectedPoints is rebuilt from the centers of the current selection, which gives the
            // positions the drag starts from.
            selectedPoints.Clear();

            //最初のマウスの位置に選択確認のみ　作業_結果of前回_もし選択されたら選択場所処理する為に
            for (int i = 0; i < selectedRectangles.Count; i++)
            {
                var rect = selectedRectangles[i].Rectangle;
                var center = GetCenterPoint(rect); //CenterPointの移動前の中心地点
                var rectP = GetRect(rect); //矩形範囲
                var centerPoint = new Point(center.X, center.Y); //クリック時点の中心地点
                selectedPoints.Add(centerPoint);

                //前回選択点チェック
                if (rectP.Contains(mouseDownPoint) && selectedRectangles[i].Selected == true)
                {
                    isSelectPoint = true; //前回選択点を選択した選択済み場所にクリックするイベントフラグ
                }
            }

            // The press missed the selection. With Ctrl held on the bezier tab the selection is
            // kept and no handle is taken. Otherwise, on the bezier tab, a handle hit is tried
            // first, and the selection is cleared only when no handle was hit.
            if (!isSelectPoint)
            {
                //処理：移動
                //Ctrlキー押下中は選択を維持する
                if (_geoAdjMode == (int)GEO_ADJ_MODE_TYPES.BEZIER_ADJ_TAB && _keyEvent != null && _keyEvent.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control)
                    && (_keyEvent.Key == Key.LeftCtrl || _keyEvent.Key == Key.RightCtrl))
                {
                    _bezierOpePointIdx = 0;
                }
                else
                {
                    if (_geoAdjMode == (int)GEO_ADJ_MODE_TYPES.BEZIER_ADJ_TAB)
                    {
                        _bezierOpePointIdx = GetSelectBezierOpePoint(mouseDownPoint);
                    }
                    if (_bezierOpePointIdx <= 0)//0以上なのでベジェ四角。0は矩形選択枠
                    {
                        //選択配列を空っぽ
                        selectedRectangles.Clear();
                        selectedPoints.Clear();
                    }
                }
            }
            else
            {
                // The press landed on the selection. The handle index ends at 0 on either tab, so
                // the selection itself is dragged rather than a bezier handle.
                if (_geoAdjMode == (int)GEO_ADJ_MODE_TYPES.BEZIER_ADJ_TAB)
                {
                    _bezierOpePointIdx = GetSelectBezierOpePoint(mouseDownPoint);
                }
                _bezierOpePointIdx = 0;
            }
            #endregion

            //選択枠の設定
            selectArea.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
            // The selection rectangle collapses to zero size at the press point, and moves grow it
            // from here.
            selectArea.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
            selectArea.Width = 0;
            selectArea.Height = 0;
        }

        /// <summary>
        /// グリッドトラックマウス移動
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves without a prior accepted press are ignored; Grid_MouseLeftButtonDown sets the
            // flag only after its enable checks pass.
            if (mouseDown == false)
                return;

            if (GetGeoWarpAdjData().IsGeoEnable != 1)
                return;

            var endPoint = e.GetPosition((IInputElement)sender);
            // The equality test means only Shift on its own constrains the move. Example: press at
            // (100,100), cursor at (130,110): deltaX 30 is greater than 10, so Y snaps to 100 and
            // the move is horizontal. On a tie, X snaps instead.
            if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Shift)
            {
                double deltaX = Math.Abs(endPoint.X - mouseDownPoint.X);
                double deltaY = Math.Abs(endPoint.Y - mouseDownPoint.Y);
                if (deltaX > deltaY)
                    endPoint.Y = mouseDownPoint.Y;
                else
                    endPoint.X = mouseDownPoint.X;
            }
            Grid_MouseMove(endPoint);
        }
        #endregion
    }
}
