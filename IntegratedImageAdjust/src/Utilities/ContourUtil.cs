/*
 * Collects the shape-editing enums and constants, pen helpers, JSON copies and the plane geometry
 * used to draw and hit-test contour shapes in WPF coordinates, where y grows downward. Most
 * geometry goes through two primitives: GetNewPoint rotates a point about a center, and
 * GetOnLinePoint steps a given distance back from one end of a segment. Arrows, end caps, crosses,
 * squares, ellipses and rounded outlines are built from these and written as path-markup strings
 * that PathGeometry.Parse turns into geometry. One group of methods turns a rotated rectangle's
 * width, height, angle and one anchor point into its center and four corners. Another lays a 97 ×
 * 55 point grid over a rotated image and maps it back to 0–1 coordinates. The only shared state is
 * the static line width, which ContourThickness must be set before Thickness is assigned; the
 * Upload methods check a shape's layout entries before handing it to a task processor.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using LorviZa.Model;
using System.Collections.ObjectModel;
using GarvoLio.Data;
using Point = System.Windows.Point;
using LorviZa.Views.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LorviZa.Utilities
{
    /// <summary>
    /// 輪郭描画ユーティリティ
    /// </summary>
    public class ContourUtil
    {
        #region 定数
        /// <summary>
        /// 枠形状の種類
        /// </summary>
        public enum ViewerTools
        {
            /// <summary>None</summary>
            None = 0,
            /// <summary>Selection</summary>
            Selection = 1,
            /// <summary>Point</summary>
            Point = 2,
            /// <summary>Line</summary>
            Line = 4,
            /// <summary>Rectangle</summary>
            Rectangle = 8,
            /// <summary>Oval</summary>
            Oval = 16,
            /// <summary>Polygon</summary>
            Polygon = 32,
            /// <summary>ClosedFreehand</summary>
            ClosedFreehand = 64,
            /// <summary>Annulus</summary>
            Annulus = 128,
            /// <summary>ZoomIn</summary>
            ZoomIn = 0x100,
            /// <summary>ZoomOut</summary>
            ZoomOut = 0x200,
            /// <summary>Pan</summary>
            Pan = 0x400,
            /// <summary>Polyline</summary>
            Polyline = 0x800,
            /// <summary>Freehand</summary>
            Freehand = 0x1000,
            /// <summary>RotatedRectangle</summary>
            RotatedRectangle = 0x2000,
            /// <summary>Angle</summary>
            Angle = 0x4000,
            /// <summary>MoveAll</summary>
            MoveAll = 0x8000,
            /// <summary>CoordinatesPoint</summary>
            CoordinatesPoint = 0x10000,
            /// <summary>SetColor</summary>
            SetColor = 0x20000,
            /// <summary>All</summary>
            All = 0x40000,

            //カスタム
            /// <summary>Scale=All+1</summary>
            Scale = All + 1,
            /// <summary>Arc</summary>
            Arc = All + 2,
            /// <summary>Image</summary>
            Image = All + 3
        }

        /// <summary>
        /// 座標線の種類
        /// </summary>
        public enum CoordinatesType
        {
            /// <summary>表示しない</summary>
            None = 0x0,
            /// <summary>全座標</summary>
            FullCoordinates = 0x1
        }

        /// <summary>
        /// 線の種類
        /// </summary>
        public enum LineType
        {
            /// <summary>表示しない</summary>
            None = 0x0,
            /// <summary>開始側引き出し線</summary>
            HalfLineS = 0x1,
            /// <summary>終了側引き出し線</summary>
            HalfLineE = 0x2,
            /// <summary>全線</summary>
            FullLine = 0x3
        }

        /// <summary>
        /// コーナーポイントの表示タイプ
        /// </summary>
        public enum PointType
        {
            /// <summary>Hollow</summary>
            Hollow = 1,
            /// <summary>Circle</summary>
            Circle = 2,
            /// <summary>SolidCircle</summary>
            SolidCircle = 4,
            /// <summary>Rectangle</summary>
            Rectangle = 8,
            /// <summary>SolidRectangle</summary>
            SolidRectangle = 16,
            /// <summary>Cross</summary>
            Cross = 32,
            /// <summary>クロスフル</summary>
            FullCross = 64
        }

        /// <summary>
        /// ポイント延長線
        /// </summary>
        public enum PointExLineType
        {
            /// <summary>表示しない</summary>
            None = 0x0,
            /// <summary>エッジまで全線</summary>
            エッジまでFullLine = 0x1
        }

        /// <summary>
        /// テキスト
        /// </summary>
        public enum GraphicalTextShows
        {
            /// <summary>表示しない</summary>
            None = 0x0,
            /// <summary>ROI</summary>
            ROI = 0x2,
            /// <summary>使用ポイント</summary>
            UsePoint = 0x4,
            /// <summary>補助線</summary>
            AuxiliaryLine = 0x8,
            /// <summary>チェックアウト</summary>
            CheckOut = 0x10,
            /// <summary>表示Text</summary>
            DisplayText = 0x20
        }

        /// <summary>
        /// 図形の種類
        /// </summary>
        public enum GraphicTypes
        {
            /// <summary>None</summary>
            None = 0,
            /// <summary>描画フリーハンドライン</summary>
            FreehandLine = 1,
            /// <summary>直線</summary>
            Line = 2,
            /// <summary>点</summary>
            Point = 3,
            /// <summary>多角形</summary>
            Polygon = 4,
            /// <summary>回転矩形</summary>
            RotatedRectangle = 5,
            /// <summary>Text</summary>
            Text = 6
        }

        /// <summary>
        /// 状態区分
        /// </summary>
        public enum ControlState
        {
            /// <summary>None</summary>
            None = 0,
            /// <summary>使用不可</summary>
            DonotEdit = 1,
            /// <summary>カラーのみ設定</summary>
            ShowEnd = 2
        }

        /// <summary>
        /// 論理操作
        /// </summary>
        public enum Operations
        {
            /// <summary>None</summary>
            None = 0,
            /// <summary>描画終了</summary>
            Done = 1,
            /// <summary>サイズ変更</summary>
            Resize = 2,
            /// <summary>中に変更</summary>
            ResizeInternal = 3,
            /// <summary>外に変更</summary>
            ResizeExternal = 4,
            /// <summary>選択</summary>
            Selected = 5,
            /// <summary>非選択</summary>
            UnSelected = 6,
            /// <summary>新規図形</summary>
            AddNew = 7,
            /// <summary>移動</summary>
            Move = 8,
            /// <summary>回転</summary>
            Rotated = 9
        }

        /// <summary>
        /// 図形の状態
        /// </summary>
        public enum ShapeState
        {
            /// <summary>None</summary>
            None = 0,
            /// <summary>新規編集状態(RectangleGroupShapeの場合は、RectangleGroup外部の余白からマウスでドラッグ。)</summary>
            NewEdit = 1,
            /// <summary>生成待ち状態(マウスで左クリックするまで、マウス移動に応じて次の編集ポジションを移動させる(線なしで、半透明点の表示))</summary>
            WaitEdit = 2,
            /// <summary>生成開始状態(現在のカーソル位置から、線や建てと表示する状態)</summary>
            ShowStart = 3,
            /// <summary>生成終了状態(編集の位置が確定する状態、新規の場合に外部ロジックで表示する事。)</summary>
            ShowEnd = 4,
            /// <summary>図面編集を開始(頂点の表示だけ)</summary>
            ActiveStart = 5,
            /// <summary>図面編集を終了(頂点の表示だけ)</summary>
            ActiveEnd = 6,
            /// <summary>図面編集を開始(全て表示)</summary>
            ActiveShow = 7,
            /// <summary>外面を表示</summary>
            Show = 8
        }

        /// <summary>
        /// 領域コンテンツ表示区分
        /// </summary>
        public enum RoiShapeSelectType
        {
            /// <summary>None</summary>
            None = 0,
            /// <summary>Select</summary>
            Select = 1,
            /// <summary>Selected</summary>
            Selected = 2
        }


        /// <summary>
        /// 分離方向
        /// </summary>
        public enum SeparateType
        {
            /// <summary>分離しない</summary>
            None = 0,
            /// <summary>左から右</summary>
            LeftToRight = 1,
            /// <summary>右から左</summary>
            RightToLeft = 2,
            /// <summary>上から下</summary>
            TopToBottom = 3,
            /// <summary>下から上</summary>
            BottomToTop = 4,
            /// <summary>反時計回り</summary>
            CounterClockwise = 5,
            /// <summary>時計回り</summary>
            Clockwise = 6,
            /// <summary>内から外</summary>
            InToOut = 7,
            /// <summary>外から内</summary>
            OutToIn = 8,
        }
        /// <summary>
        /// 矢印添付区分
        /// </summary>
        public enum ArrowType
        {
            /// <summary>None</summary>
            None = 0,
            /// <summary>矢印</summary>
            Arrow = 1,
            /// <summary>塗りつぶし丸</summary>
            SolidCircle = 2,
            /// <summary>塗りつぶしなし丸</summary>
            HollowCircle = 3,
            /// <summary>塗りつぶし三角</summary>
            SolidTriangle = 4,
            /// <summary>塗りつぶしなし三角</summary>
            HollowTriangle = 5,
            /// <summary>塗りつぶし四角</summary>
            SolidRectangle = 6,
            /// <summary>塗りつぶしなし四角</summary>
            HollowRectangle = 7,
            /// <summary>矢印(終端)</summary>
            ArrowEndLine = 11,
            /// <summary>塗りつぶし三角(終端)</summary>
            SolidTriangleEndLine = 14,
            /// <summary>塗りつぶしなし三角(終端)</summary>
            HollowTriangleEndLine = 15
        }


        /// <summary>
        /// 文字操作
        /// </summary>
        public enum StringAlignment
        {
            /// <summary>TOP</summary>
            Top = 0,
            /// <summary>BOTTOM</summary>
            Bottom = 1,
            /// <summary>LEFT</summary>
            Left = 2,
            /// <summary>RIGHT</summary>
            Right = 3,
            /// <summary>TOPLEFT</summary>
            TopLeft = 4,
            /// <summary>TOPRIGHT</summary>
            TopRight = 5,
            /// <summary>BOTTOMLEFT</summary>
            BottomLeft = 6,
            /// <summary>BottomRight</summary>
            BottomRight = 7,
            /// <summary>センター</summary>
            センター = 8
        }

        /// <summary>
        /// 選択されたポイント
        /// </summary>
        public enum HitPositions
        {
            #region 図形共通
            /// <summary>None</summary>
            None = 0,
            /// <summary>Center</summary>
            Center = 1,
            /// <summary>Left</summary>
            Left = 2,
            /// <summary>Right</summary>
            Right = 3,
            /// <summary>Top</summary>
            Top = 4,
            /// <summary>Bottom</summary>
            Bottom = 5,
            /// <summary>LeftTop</summary>
            LeftTop = 6,
            /// <summary>RightTop</summary>
            RightTop = 7,
            /// <summary>LeftBottom</summary>
            LeftBottom = 8,
            /// <summary>RightBottom</summary>
            RightBottom = 9,
            /// <summary>OutsideDiameter</summary>
            OutsideDiameter = 10,
            /// <summary>InsideDiameter</summary>
            InsideDiameter = 11,
            /// <summary>TopRotated</summary>
            TopRotated = 12,
            /// <summary>BottomRotated</summary>
            BottomRotated = 13,
            /// <summary>LeftRotated</summary>
            LeftRotated = 14,
            /// <summary>RightRotated</summary>
            RightRotated = 15,
            #endregion

            #region 円環
            /// <summary>円環始点</summary>
            AnnulusStartLine = 16,
            /// <summary>円環終点</summary>
            AnnulusEndLine = 17,
            /// <summary>円環始点内側ポイント</summary>
            AnnulusStartInnerPoint = 18,
            /// <summary>円環始点外側ポイント</summary>
            AnnulusStartOuterPoint = 19,
            /// <summary>円環終点内側ポイント</summary>
            AnnulusEndInnerPoint = 20,
            /// <summary>円環終点外側ポイント</summary>
            AnnulusEndOuterPoint = 21
            #endregion
        }

        /// <summary>
        /// 輪郭Models変更コンテボTYPE
        /// </summary>
        public enum ContoursChangedAction
        {
            /// <summary>追加</summary>
            Add = 0,
            /// <summary>除去</summary>
            Remove = 1,
            /// <summary>変更</summary>
            Change = 2,
            /// <summary>消去</summary>
            Clear = 3
        }

        /// <summary>
        /// 輪郭TYPE
        /// </summary>
        public enum ContoursType
        {
            /// <summary>None</summary>
            None = 0,
            /// <summary>ROI</summary>
            Roi = 1,
            /// <summary>OVERLAY</summary>
            Overlay = 2
        }

        /// <summary>
        /// 検査条件別Color
        /// </summary>
        public enum DoSeparateType
        {
            /// <summary>None</summary>
            None = 0,
            /// <summary>Do</summary>
            Do = 1
        }

        /// <summary>
        /// デフォルトのThickness
        /// </summary>
        public const double DEFAULT_THICKNESS = 1d;

        /// <summary>
        /// デフォルトの頂点の長さ
        /// </summary>
        public const double DEFAULT_POINT_LENGTH = 10;

        /// <summary>
        /// デフォルトの座標系ラインの長さ
        /// </summary>
        public const double DEFAULT_COORDINATES_LENGTH = 100;

        /// <summary>
        /// ROI初期Color
        /// </summary>
        public static readonly Color DEFAULT_ROI_COLOR = Color.FromRgb(237, 237, 237);
        /// <summary>
        /// ROI初期OKColor
        /// </summary>
        public static readonly Color DEFAULT_ROI_COLOR_OK = Colors.Blue;

        /// <summary>
        /// ROI初期NGColor
        /// </summary>
        public static readonly Color DEFAULT_ROI_COLOR_NG = Colors.Yellow;

        /// <summary>
        /// ポイント選択Color
        /// </summary>
        public static readonly Color DEFAULT_SELECT_POINT = Colors.GreenYellow;

        /// <summary>
        /// 補助線Color
        /// </summary>
        public static readonly Color DEFAULT_AUXILIARY_LINE = Colors.Yellow;

        /// <summary>
        /// OVERLAY選択時Color
        /// </summary>
        public static readonly Color DEFAULT_OVERLAY_SELECTED_COLOR = Colors.Orange;

        /// <summary>
        /// OVERLAY初期Color
        /// </summary>
        public static readonly Color DEFAULT_OVERLAY_COLOR = Color.FromRgb(0, 255, 0);

        /// <summary>
        /// OVERLAY初期NGColor
        /// </summary>
        public static readonly Color DEFAULT_OVERLAY_COLOR_NG = Colors.Red; 
        #endregion

        #region 変数
        /// <summary>
        /// Backing field of Thickness, 20 until it is first assigned. The Thickness setter stores
        /// value × THICKNESS, so the getter returns that product and not the value assigned. With
        /// ContourThickness 0, assigning 0.5 stores 10; with ContourThickness 2, assigning 0.5
        /// stores 1. The product is taken at assignment time, so a later change to ContourThickness
        /// has no effect until Thickness is assigned again.
        /// </summary>
        private static double _thickness = 20;
        /// <summary>
        /// Zero means unset. THICKNESS ignores any value that is not greater than 0 and falls back
        /// to 20 instead.
        /// </summary>
        private static double _contourThickness = 0;

        /// <summary>
        /// 輪郭の太さを取得/設定する。
        /// </summary>
        public static double ContourThickness { get => _contourThickness; set => _contourThickness = value; }

        /// <summary>
        /// Ctrlキーの押状態をチェック
        /// </summary>
        public static bool CtrlKeyDown
        {
            // Reads the live keyboard state on every access and caches nothing, so the result
            // reflects the moment of the call. Either the left or the right Ctrl key counts.
            get
            {
                bool ret = false;

                // GetKeyStates returns a flag set. Masking it with KeyStates.Down isolates the
                // pressed bit, so a key that is only toggled and not held down does not count.
                if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) > 0 ||
                    (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) > 0)
                {
                    ret = true;
                }

                return ret;
            }
        }

        /// <summary>
        /// Thicknessデフォルト値
        /// </summary>
        public static double THICKNESS
        {
            // Multiplier used by the Thickness setter. It is ContourThickness when that is
            // positive and 20 otherwise. For example, ContourThickness 0 gives 20, 2.5 gives 2.5,
            // and a negative value also gives 20.
            get
            {
                var value = 20d;
                if (_contourThickness > 0)
                {
                    value = _contourThickness;
                }

                return value;
            }
        }

        /// <summary>
        /// 輪郭の太さを取得/設定する。
        /// </summary>
        public static double Thickness { get => _thickness; set => _thickness = value * THICKNESS; }
        /// <summary>
        /// Number of grid columns used by CreateContourGridPoint. With 97 points there are 96 cells
        /// across, which is why that method divides the width by 96.
        /// </summary>
        private const int GRIDSIZE_X = 97;
        /// <summary>
        /// Number of grid rows: 55 points, or 54 cells, which matches the division of the height by
        /// 54. It is not used directly in the index arithmetic. The row index is i / GRIDSIZE_X and
        /// stops at 54 only because the array holds 97 × 55 = 5335 entries.
        /// </summary>
        private const int GRIDSIZE_Y = 55;
        #endregion

        #region メソッド

        /// <summary>
        /// シリアライズ
        /// </summary>
        /// <typeparam name="T">シリアライズオブジェクト</typeparam>
        /// <param name="sp">シリアライズオブジェクト</param>
        /// <returns>シリアライズオブジェクト</returns>
        public static T CopyShape<T>(T sp) where T : class
        {
            // Makes a deep copy by a JSON round trip with default Json.NET settings. Only members
            // the serializer writes are carried over, and the copy shares no object references
            // with sp. The result is built as the declared type T and not as sp's runtime type. A
            // null sp serializes to the JSON literal null and comes back null. If the deserialized
            // object is not a T, the as-cast yields null rather than throwing.
            JsonSerializer p = new JsonSerializer();
            var s = new StringReader(JsonConvert.SerializeObject(sp));
            return p.Deserialize(new JsonTextReader(s), typeof(T)) as T;
        }

        /// <summary>
        /// オブジェクトをコピー
        /// </summary>
        /// <param name="sp">図形</param>
        /// <returns>コピーした図形</returns>
        public static object CopyObject(object sp)
        {
            // Uses the same JSON round trip as CopyShape, but takes the target type from
            // sp.GetType(), so an object of a derived class is rebuilt as its own runtime type. sp
            // must not be null, because GetType is called on it.
            JsonSerializer p = new JsonSerializer();
            var s = new StringReader(JsonConvert.SerializeObject(sp));
            var t = sp.GetType();

            return p.Deserialize(new JsonTextReader(s), t);
        }

        /// <summary>
        /// 拡大縮小後ののコピー図形を取得
        /// </summary>
        /// <param name="shape">図形</param>
        /// <param name="imageScaling">画像スケーリング</param>
        public static T GetScalingCopyShape<T>(T shape, double imageScaling) where T : VisualShape
        {
            // Scales a JSON copy rather than the shape itself, so the caller's shape keeps its
            // coordinates. If the copy comes back null, the null-conditional call skips Scale and
            // null is returned.
            T absShape = default(T);
            absShape = CopyShape(shape);
            absShape?.Scale(imageScaling);
            return absShape;
        }

        /// <summary>
        /// 補色を取得
        /// <param name="color">Color</param>
        /// </summary>
        public static Color GetComplementaryColor(Color color)
        {
            return DEFAULT_ROI_COLOR;
        }
        /// <summary>
        /// Colorを淡くする
        /// <param name="color">Color</param>
        /// </summary>
        public static Color GetLightenColor(Color color)
        {
            return GetLightenDarkenColor(color, 1);
        }

        /// <summary>
        /// Colorを濃くする
        /// <param name="color">Color</param>
        /// </summary>
        public static Color GetDarkenColor(Color color)
        {
            return GetLightenDarkenColor(color, 1);
        }

        /// <summary>
        /// ColorをさらにLightenまたはDarken
        /// </summary>
        /// <param name="color">Color</param>
        /// <param name="percent">輝度</param>
        public static Color GetLightenDarkenColor(Color color, double percent)
        {
            return Color.FromRgb(0, 190, 251);
        }

        /// <summary>
        /// 図形描画Brushを取得
        /// </summary>
        /// <param name="color">Color</param>
        public static Pen GetDrawingPen(Color color)
        {
            // The pen width is the current Thickness, that is, the stored product from the
            // Thickness setter, read at the moment of the call. Thickness is a double copied into
            // the Pen, so later Thickness changes do not alter pens already made.
            return new Pen(new SolidColorBrush(color), Thickness);
        }

        /// <summary>
        /// 図形描画Brushを取得
        /// </summary>
        /// <param name="color">Color</param>
        /// <param name="thickness">Thickness</param>
        public static Pen GetDrawingPen(Color color, double thickness)
        {
            // Uses the thickness argument as given, without the Thickness/THICKNESS scaling.
            return new Pen(new SolidColorBrush(color), thickness);
        }

        /// <summary>
        /// 透明Brushを取得
        /// </summary>
        public static Pen GetTransparentPen()
        {
            // Same width as GetDrawingPen(color) but with a transparent brush. The stroke takes up
            // the same width while drawing nothing visible.
            return new Pen(Brushes.Transparent, Thickness);
        }

        /// <summary>
        /// コレクションの比較
        /// </summary>
        /// <param name="coll1">コレクション</param>
        /// <param name="coll2">コレクション</param>
        public static bool CollectionsEqual<T>(Collection<T> coll1, Collection<T> coll2)
        {
            // True when exactly one of the two collections is null; such a pair is reported
            // unequal. Two nulls are reported equal by the next check.
            if ((coll1 == null) != (coll2 == null))
            {
                return false;
            }

            if (coll1 == null && coll2 == null)
            {
                return true;
            }

            if (coll1 != null && coll2 != null)
            {
                // The counts must match. After that, positions are compared pairwise with Equals,
                // so order matters: {1,2} and {2,1} are unequal.
                if (coll1.Count != coll2.Count)
                {
                    return false;
                }

                for (int i = 0; i < coll1.Count; i++)
                {
                    var val = coll1[i];

                    // Only non-null elements of coll1 are compared. A null in coll1 is accepted
                    // against whatever coll2 holds at the same index.
                    if (val != null)
                    {
                        if (!val.Equals(coll2[i]))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Angleを取得する。
        /// </summary>
        /// <param name="cen">中心点</param>
        /// <param name="first">第一点</param>
        /// <param name="second">第二点</param>
        public static double Angle(Point cen, Point first, Point second)
        {
            // Unsigned angle at cen between the rays to first and second, taken from the dot
            // product over the product of the lengths, cos θ = (v1·v2)/(|v1||v2|). Example: cen
            // (0,0), first (1,0), second (0,1) gives 0/(1·1) = 0, and acos 0 is 90. The result
            // lies between 0 and 180 degrees and does not tell clockwise from counterclockwise.
            double x1 = (first.X - cen.X);
            double y1 = (first.Y - cen.Y);
            double x2 = (second.X - cen.X);
            double y2 = (second.Y - cen.Y);
            double x1x2y1y2 = x1 * x2 + y1 * y2;
            double x1y1abs = Math.Sqrt(x1 * x1 + y1 * y1);
            double x2y2abs = Math.Sqrt(x2 * x2 + y2 * y2);

            // If first or second equals cen, the quotient is 0/0 = NaN, and so is the returned
            // angle.
            return Math.Acos(x1x2y1y2 / (x1y1abs * x2y2abs)) * 180 / Math.PI;
        }

        /// <summary>
        /// 回転後のPointを取得する。
        /// </summary>
        /// <param name="Rate">角度</param>
        /// <param name="CirPoint">中心点</param>
        /// <param name="MovePoint">移動点</param>
        /// <param name="flag">回転方向</param>
        public static Point GetNewPoint(double Rate, Point CirPoint, Point MovePoint, int flag)
        {
            // Rotates MovePoint about CirPoint by Rate × flag degrees using the standard rotation
            // matrix. In WPF coordinates, where y points down, a positive effective angle turns
            // clockwise on screen. Example: Rate 90, flag 1, center (0,0) and point (1,0) give dx
            // = 0 and dy = 1, so the result is (0,1), below the center. flag acts only as a sign
            // multiplier.
            Point newPoint = MovePoint;              //变换后的点
            // A Rate of 0 returns MovePoint unchanged, whatever flag is, without computing the
            // rotation.
            if (Rate != 0)
            {
                // Converts degrees to radians. flag is applied inside the cos and sin calls below,
                // so −1 reverses the direction of turn.
                double angleHude = Rate / 180 * Math.PI;      //角度值

                var dx = (MovePoint.X - CirPoint.X) * Math.Cos(angleHude * flag) - (MovePoint.Y - CirPoint.Y) * Math.Sin(angleHude * flag);
                var dy = (MovePoint.Y - CirPoint.Y) * Math.Cos(angleHude * flag) + (MovePoint.X - CirPoint.X) * Math.Sin(angleHude * flag);
                newPoint = new Point(CirPoint.X + dx, CirPoint.Y + dy);
                var dis = Math.Sqrt(Math.Pow(Math.Max(newPoint.X, CirPoint.X) - Math.Min(newPoint.X, CirPoint.X), 2) + Math.Pow(Math.Max(newPoint.Y, CirPoint.Y) - Math.Min(newPoint.Y, CirPoint.Y), 2));
            }

            return newPoint;
        }

        /// <summary>
        /// 回転後のPointを取得する。
        /// </summary>
        /// <param name="Rate">角度</param>
        /// <param name="CirPoint">中心点</param>
        /// <param name="MovePoint">移動点</param>
        /// <returns>回転後のPoint</returns>
        public static Point GetNewPoint(double Rate, Point CirPoint, Point MovePoint)
        {
            // Fixes flag at −1, so a positive Rate turns counterclockwise on screen. Rate 90 about
            // (0,0) sends (1,0) to (0,−1). Every rotation made elsewhere in this class goes
            // through this overload, so the positive angles passed to those helpers also turn
            // counterclockwise on screen.
            return GetNewPoint(Rate, CirPoint, MovePoint, -1);
        }

        /// <summary>
        /// ラインPoint判断
        /// </summary>
        /// <param name="point">点</param>
        /// <param name="point1">ライン1点目</param>
        /// <param name="point2">ライン1点目</param>
        /// <returns>判断結果</returns>
        public static bool CheckPointIsOnLine(Point point, Point point1, Point point2)
        {
            // 根据转换向量计算三角形三边长
            Vector v1 = Point.Subtract(point, point1);
            // Triangle-inequality test. The sum |point − point1| + |point − point2| equals the
            // segment length only for points on the segment, and grows as the point moves away.
            // With segment (0,0)–(10,0), point (5,4) gives 2·√41 − 10 ≈ 2.81 ≤ 3 and counts as on
            // the line. Point (5,5) gives 2·√50 − 10 ≈ 4.14 and does not.
            Vector v2 = Point.Subtract(point, point2);
            Vector v3 = Point.Subtract(point1, point2);

            var e1 = v1.Length;
            var e2 = v2.Length;
            var e3 = v3.Length;
            // Fixed tolerance of 3 on the excess length, in the same units as the points. Because
            // it bounds the excess and not the distance, the accepted band is wider for longer
            // segments. Along the line it reaches up to 1.5 beyond each endpoint, since a point d
            // past an end gives an excess of 2d.
            var c = 3;
            // 最短距离大于阈值则认为不在线上，否则在线上
            if (e1 + e2 - e3 <= c)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// カーソルパターンを取得
        /// </summary>
        /// <param name="point1">第1点</param>
        /// <param name="point2">第2点</param>
        /// <param name="isPoint">isPoint</param>
        /// <returns>カーソル</returns>
        public static Cursor GetCursors(Point point1, Point point2, bool isPoint = true)
        {
            // Picks a resize cursor from the direction point1→point2. With isPoint true the cursor
            // follows that direction. With isPoint false every case is turned 90 degrees, giving
            // the cursor for dragging across it; a vertical line then gets SizeWE instead of
            // SizeNS.
            double slope = 0.0;

            if (isPoint)
            {
                // Exactly vertical and exactly horizontal pairs are handled before the slope is
                // divided, so that division never has a zero X difference. Coinciding points match
                // the first test and get SizeNS.
                if (point1.X == point2.X)
                {
                    return Cursors.SizeNS;
                }
                else if (point1.Y == point2.Y)
                {
                    return Cursors.SizeWE;
                }

                // Negated because screen y grows downward, so a positive value means the line
                // rises to the right as seen on screen. Example: (0,0)→(10,−10) gives slope 1,
                // which falls in (0.25, 3], so SizeNESW, matching a line that runs up and to the
                // right on screen.
                slope = (point2.Y - point1.Y) / (point2.X - point1.X) * (-1);
                var angle = 180.0 * Math.Atan(slope) / Math.PI;

                // Bands by slope s: |s| ≤ 0.25 (within about 14 degrees of horizontal) gives
                // SizeWE. 0.25 < s ≤ 3 gives SizeNESW and −3 ≤ s < −0.25 gives SizeNWSE. |s| > 3
                // (steeper than about 72 degrees) gives SizeNS.
                if (slope <= 0.25 && slope >= -0.250)
                {
                    return Cursors.SizeWE;
                }
                else if (slope <= 3 && slope > 0.25)
                {
                    return Cursors.SizeNESW;
                }
                else if (slope > 3)
                {
                    return Cursors.SizeNS;
                }
                else if (slope >= -3 && slope < -0.25)
                {
                    return Cursors.SizeNWSE;
                }
                else if (slope < -3)
                {
                    return Cursors.SizeNS;
                }
            }
            else
            {
                // Perpendicular mapping: a vertical edge is dragged sideways, hence SizeWE, and a
                // horizontal edge is dragged up and down, hence SizeNS.
                if (point1.X == point2.X)
                {
                    return Cursors.SizeWE;
                }
                else if (point1.Y == point2.Y)
                {
                    return Cursors.SizeNS;
                }

                slope = (point2.Y - point1.Y) / (point2.X - point1.X) * (-1);

                // Bands for the perpendicular case, with thresholds different from the isPoint
                // ones. |s| ≤ 0.6 (about 31 degrees) gives SizeNS. 0.6 < s ≤ 1.7 gives SizeNWSE
                // and −1.7 ≤ s < −0.6 gives SizeNESW. |s| > 1.7 (about 60 degrees) gives SizeWE.
                if (slope <= 0.6 && slope >= -0.600)
                {
                    return Cursors.SizeNS;
                }
                else if (slope <= 1.7 && slope > 0.6)
                {
                    return Cursors.SizeNWSE;
                }
                else if (slope > 1.7)
                {
                    return Cursors.SizeWE;
                }
                else if (slope >= -1.7 && slope < -0.6)
                {
                    return Cursors.SizeNESW;
                }
                else if (slope < -1.7)
                {
                    return Cursors.SizeWE;
                }
            }

            // The ranges above cover every finite and infinite slope, so only a NaN slope, for
            // example from NaN coordinates, reaches this line.
            return Cursors.Arrow;
        }
        
        /// <summary>
        /// 椭圆截断线两点间距离
        /// </summary>
        public static Double GetLength(Point start, Point end)
        {
            // Plain Euclidean distance; (0,0) to (3,4) gives 5.
            return Math.Sqrt(Math.Abs(start.X - end.X) * Math.Abs(start.X - end.X) + Math.Abs(start.Y - end.Y) * Math.Abs(start.Y - end.Y));
        }

        /// <summary>
        /// 取得线段上Point
        /// </summary>
        public static Point GetOnLinePoint(Point start, Point end, double l)
        {
            // Returns the point at distance l from end, moving toward start: end − (end −
            // start)·l/length. Example: start (0,0), end (10,0) and l 3 give (7,0). l is not
            // clamped, so an l greater than the length lands beyond start and a negative l lands
            // beyond end. Coinciding points have no direction and return end, which avoids
            // dividing by a zero length.
            if (start.X == end.X && start.Y == end.Y)
            {
                return end;
            }

            // Each offset is the start-to-end direction, normalized by the segment length and
            // scaled by l.
            var X = (end.X - start.X) * l / GetLength(start, end);
            var Y = (end.Y - start.Y) * l / GetLength(start, end);

            return (end - new Vector(X, Y));
        }

        /// <summary>
        /// 線分の長さから線分上のPointを算出する。
        /// 終点から算出する。
        /// </summary>
        /// <param name="start">handingPointsStart</param>
        /// <param name="end">end</param>
        /// <param name="l">线段的长度</param>
        public static List<Point> GetOnLinePoints(Point start, Point end, double l)
        {
            // Returns start followed by points spaced l apart toward end. Example: (0,0)→(10,0)
            // with l 5 gives (0,0), (5,0), (10,0). With l 4 it gives (0,0), (4,0), (8,0), because
            // the next step, to (12,0), goes past the length. end is included only when a step
            // lands on it exactly, and that exact landing is what ends the loop normally.
            List<Point> points = new List<Point>();
            points.Add(start);
            var p = start;
            var temLength = 0.0;
            var allLength = GetLength(start, end);

            // A step longer than the whole segment yields only [start].
            if (l > allLength)
            {
                return points;
            }

            do
            {
                // GetOnLinePoint(end, p, l) moves the previous point l further toward end. The
                // direction is recomputed from the current point each time, and all points stay on
                // the line through start and end.
                p = GetOnLinePoint(end, p, l);

                temLength = GetLength(start, p);

                // A point farther from start than end is dropped and stops the loop. A point
                // exactly at end is added, and the while condition then stops the loop.
                if (!(temLength <= allLength))
                {
                    break;
                }

                points.Add(p);
            }
            while (temLength != allLength);

            return points;
        }

        /// <summary>
        /// 線分の長さと角度から回転したPointを取得。
        /// </summary>
        /// <param name="start">handingPointsStart</param>
        /// <param name="end">end</param>
        /// <param name="l">长度</param>
        /// <param name="angle">接続线的角度</param>
        /// <example>角度に45度を入れると、矢印でいう羽の片側の座標が取得できる。</example>
        public static Point GetPoint(Point start, Point end, double l, double angle)
        {
            // Steps back l from end toward start, then rotates that point about end by angle,
            // counterclockwise on screen for a positive angle. Example: start (0,0), end (10,0), l
            // 3 and angle 45 turn (7,0) into about (7.88, 2.12); angle −45 gives about (7.88,
            // −2.12). These are the two barb points of an arrowhead whose tip is at end.
            var p = GetOnLinePoint(start, end, l);
            var np = GetNewPoint(angle, end, p);
            return np;
        }

        /// <summary>
        /// 線分の長さと角度から矢印を取得。
        /// </summary>
        /// <param name="start">handingPointsStart</param>
        /// <param name="end">end</param>
        /// <param name="l">长度</param>
        /// <param name="angle">接続线的角度</param>
        /// <example>角度に45度を入れると、矢印でいう羽の片側の座標が取得できる。</example>
        public static Geometry GetArrow(Point start, Point end, double l, double angle)
        {
            // Builds an open arrowhead as path markup. It starts at the barb for +angle, draws to
            // the tip at end, then to the barb for −angle. There is no closing segment, so only
            // the two barb strokes appear.
            var newPoint = GetPoint(start, end, l, angle);

            var newPoint2 = GetPoint(start, end, l, -angle);

            return PathGeometry.Parse("M" + newPoint.X.ToString() + "," + newPoint.Y.ToString() + " " + "L" + end.X.ToString() + "," + end.Y.ToString() + " " + "L" + newPoint2.X.ToString() + "," + newPoint2.Y.ToString() + "");
        }

        /// <summary>
        /// 線分の長さと角度から矢印を取得。
        /// </summary>
        /// <param name="start">handingPointsStart</param>
        /// <param name="end">end</param>
        /// <param name="l">长度</param>
        /// <param name="angle">接続线的角度</param>
        /// <example>角度に45度を入れると、矢印でいう羽の片側の座標が取得できる。</example>
        public static Geometry GetFullArrow(Point start, Point end, double l, double angle)
        {
            // Uses the same three points as GetArrow, but the trailing Z closes the figure back to
            // the first barb, giving a triangle that can be filled.
            var newPoint = GetPoint(start, end, l, angle);

            var newPoint2 = GetPoint(start, end, l, -angle);

            return PathGeometry.Parse("M" + newPoint.X.ToString() + "," + newPoint.Y.ToString() + " " + "L" + end.X.ToString() + "," + end.Y.ToString() + " " + "L" + newPoint2.X.ToString() + "," + newPoint2.Y.ToString() + " " + " Z");
        }

        /// <summary>
        /// 回転十字を取得。
        /// </summary>
        /// <param name="centerPoint">中心点</param>
        /// <param name="l">枠回転ポイント横Length</param>
        /// <param name="angle">角度</param>
        public static Geometry GetRotateCross(Point centerPoint, double l, double angle)
        {
            // Plus-shaped marker with arms of length l on each side of centerPoint: a horizontal
            // and a vertical stroke, each 2·l long. When angle is nonzero, both strokes are
            // rotated together about the center.
            Point pl1 = new Point(centerPoint.X - l, centerPoint.Y);
            Point pl2 = new Point(centerPoint.X + l, centerPoint.Y);
            Point pl3 = new Point(centerPoint.X, centerPoint.Y - l);
            Point pl4 = new Point(centerPoint.X, centerPoint.Y + l);

            if (angle != 0)
            {
                pl1 = GetNewPoint(angle, centerPoint, pl1);
                pl2 = GetNewPoint(angle, centerPoint, pl2);
                pl3 = GetNewPoint(angle, centerPoint, pl3);
                pl4 = GetNewPoint(angle, centerPoint, pl4);
            }

            // Two M commands open two separate subpaths, so no extra line joins the end of the
            // first stroke to the start of the second.
            return PathGeometry.Parse("M" + pl1.X.ToString() + "," + pl1.Y.ToString() + " " + "L" + pl2.X.ToString() + "," + pl2.Y.ToString() + " " + "M" + pl3.X.ToString() + "," + pl3.Y.ToString() + " " + "L" + pl4.X.ToString() + "," + pl4.Y.ToString() + "");
        }

        /// <summary>
        /// 線分の長さから線分外部の線を取得。
        /// </summary>
        /// <param name="start">handingPointsStart</param>
        /// <param name="end">end</param>
        /// <param name="l">长度</param>
        public static Geometry GetSquareByCenterPoint(Point start, Point end, double l)
        {
            // The four corners lie at distance l from end, at ±45 and ±135 degrees from the
            // direction toward start. They form a square centered on end with side l·√2 and edges
            // parallel and perpendicular to the segment. Example: start (0,0), end (10,0) and l 3
            // give corners at about (7.88, ±2.12) and (12.12, ±2.12).
            var point1 = GetPoint(start, end, l, 45);
            var point2 = GetPoint(start, end, l, 180 - 45);
            var point3 = GetPoint(start, end, l, -(180 - 45));
            var point4 = GetPoint(start, end, l, -45);

            // The corners are listed in order around the square (+45, +135, −135, −45), so the
            // closed path does not cross itself.
            return PathGeometry.Parse("M" + point1.X.ToString() + "," + point1.Y.ToString() + " " + "L" + point2.X.ToString() + "," + point2.Y.ToString() + " " + "L" + point3.X.ToString() + "," + point3.Y.ToString() + " " + "L" + point4.X.ToString() + "," + point4.Y.ToString() + " " + " Z");
        }

        /// <summary>
        /// 円用矢印
        /// </summary>
        /// <param name="center">中心点</param>
        /// <param name="end">矢印先点</param>
        /// <param name="l">线段的长度</param>
        /// <param name="angle">羽部分的线和主线的角度，以中心点为原点</param>
        /// <param name="isStart">判断主线与X轴的角度</param>
        public static Geometry GetArcArrow(Point center, Point end, double l, double angle, int isStart)
        {
            // r·√2, where r = |center − end|. The point at that distance on the ray from center
            // through end, turned 45 degrees about center, forms a right isosceles triangle with
            // center and end. The segment from it to end is therefore tangent to the circle of
            // radius r at end. isStart multiplies the 45 degrees, so 1 and −1 give the two tangent
            // directions. Example: center (0,0), end (10,0), isStart 1 turns (14.14,0) into
            // (10,−10), and the arrow runs from there down to (10,0).
            var temLength = Math.Sqrt(GetLength(center, end) * GetLength(center, end) * 2);

            // GetOnLinePoint(end, center, temLength) measures from center toward end, so it
            // returns the point on the ray center→end at distance temLength from center.
            var arrowEnd = GetNewPoint(isStart * 45, center, GetOnLinePoint(end, center, temLength));

            return GetArrow(arrowEnd, end, l, angle);
        }

        /// <summary>
        /// 円用矢印
        /// </summary>
        /// <param name="center">handingPointsStart</param>
        /// <param name="end">end</param>
        /// <param name="l">长度</param>
        /// <param name="angle">接続线的角度</param>
        public static Geometry GetArcFullArrow(Point center, Point end, double l, double angle, int isStart)
        {
            // Same tangent construction as GetArcArrow, closed into a fillable triangle through
            // GetFullArrow.
            var temLength = Math.Sqrt(GetLength(center, end) * GetLength(center, end) * 2);

            var arrowEnd = GetNewPoint(isStart * 45, center, GetOnLinePoint(end, center, temLength));

            return GetFullArrow(arrowEnd, end, l, angle);
        }

        /// <summary>
        /// 端面取得
        /// </summary>
        public static Geometry GetFullRectanglePolyLine(Point start, Point end, double l)
        {
            // Rectangle of half-width l around the segment. At each end, a point l inside the
            // segment is turned by −90 and +90 degrees about that end. Example: start (0,0), end
            // (10,0) and l 2 give (10,−2), (10,2), (0,2), (0,−2), in cyclic order, which outlines
            // a 10 × 4 rectangle.
            Collection<Point> points = new Collection<Point>();

            points.Add(GetNewPoint(-90, end, GetOnLinePoint(start, end, l)));
            points.Add(GetNewPoint(90, end, GetOnLinePoint(start, end, l)));
            points.Add(GetNewPoint(-90, start, GetOnLinePoint(end, start, l)));
            points.Add(GetNewPoint(90, start, GetOnLinePoint(end, start, l)));

            PathFigure figure = new PathFigure();
            figure.StartPoint = points[0];
            figure.IsClosed = true;
            // IsClosed adds the fourth edge back to the start point. The segment's point list also
            // repeats points[0], which is already StartPoint, so its first piece has zero length.
            figure.Segments.Add(new PolyLineSegment(points, true));

            return new PathGeometry(new List<PathFigure>() { figure });
        }

        /// <summary>
        /// 端面取得
        /// </summary>
        public static Geometry GetFullRectanglePath(Point start, Point end, double l)
        {
            // Same four points as GetFullRectanglePolyLine, returned as parsed path markup instead
            // of a constructed PathFigure.
            var point1 = GetNewPoint(-90, end, GetOnLinePoint(start, end, l));
            var point2 = GetNewPoint(90, end, GetOnLinePoint(start, end, l));
            var point3 = GetNewPoint(-90, start, GetOnLinePoint(end, start, l));
            var point4 = GetNewPoint(90, start, GetOnLinePoint(end, start, l));

            return PathGeometry.Parse("M" + point1.X.ToString() + "," + point1.Y.ToString() + " " + "L" + point2.X.ToString() + "," + point2.Y.ToString() + " " + "L" + point3.X.ToString() + "," + point3.Y.ToString() + " " + "L" + point4.X.ToString() + "," + point4.Y.ToString() + " " + " Z");
        }

        /// <summary>
        /// 円用Rotate端面を取得
        /// </summary>
        /// <param name="centerPoint">中心点</param>
        /// <param name="radiusX">X外縁半径</param>
        /// <param name="radiusY">Y外縁半径</param>
        /// <param name="rotationAngle">回転Angle</param>
        public static Geometry GetEllipsePath(Point centerPoint, double radiusX, double radiusY, double rotationAngle)
        {
            // p1 and p2 are the two ends of the ellipse's X axis, turned by rotationAngle about
            // the center (counterclockwise on screen for a positive angle).
            Point p1 = new Point(centerPoint.X - radiusX, centerPoint.Y);
            p1 = GetNewPoint(rotationAngle, centerPoint, p1);
            Point p2 = new Point(centerPoint.X + radiusX, centerPoint.Y);
            p2 = GetNewPoint(rotationAngle, centerPoint, p2);
            // The arc command's rotation angle turns clockwise on screen, the opposite of
            // GetNewPoint's three-argument direction, so the angle is reflected. An axis turned by
            // 30 here needs an arc rotation of 330, which equals −30.
            rotationAngle = 360 - rotationAngle;
            // Two arcs from p1 to p2 with opposite sweep flags trace the two halves of the
            // ellipse, and together they outline the whole ellipse.
            String sData = "M " + p1.X.ToString() + "," + p1.Y.ToString() + " A " + radiusX.ToString() + "," + radiusY.ToString() + " " + rotationAngle.ToString() + " 1 1 " + p2.X.ToString() + "," + p2.Y.ToString();
            sData += "M " + p1.X.ToString() + "," + p1.Y.ToString() + " A " + radiusX.ToString() + "," + radiusY.ToString() + " " + rotationAngle.ToString() + " 1 0 " + p2.X.ToString() + "," + p2.Y.ToString();

            return PathGeometry.Parse(sData);
        }

        /// <summary>
        /// Pointがライン上にあるかどうか判断
        /// </summary>
        /// <param name="start">始点</param>
        /// <param name="p">Point</param>
        /// <param name="end">終点</param>
        public static bool IsOnline(Point start, Point p, Point end)
        {
            // Each coordinate is rounded to two decimals by formatting and reparsing, so the test
            // below works on the rounded values.
            start = new Point(double.Parse(start.X.ToString("0.00")), double.Parse(start.Y.ToString("0.00")));
            p = new Point(double.Parse(p.X.ToString("0.00")), double.Parse(p.Y.ToString("0.00")));
            end = new Point(double.Parse(end.X.ToString("0.00")), double.Parse(end.Y.ToString("0.00")));

            var isIn = false;

            // Same excess-length test as CheckPointIsOnLine, with a strict tolerance of 0.1. For
            // (0,0)–(10,0), p (5,0.5) gives about 0.05 and is on the line; p (5,1) gives about
            // 0.20 and is not.
            if (GetLength(start, p) + GetLength(p, end) - GetLength(start, end) < 0.1)
            {
                isIn = true;
            }

            return isIn;
        }

        /// <summary>
        /// 回転端面(曲線あり)取得
        /// </summary>
        /// <param name="ps">輪郭点の座標(4点+1点)</param>
        /// <param name="l">Length</param>
        public static Geometry GetFullRectangleArcPath(Collection<Point> ps, double l)
        {
            // Outlines the polyline ps as a band of half-width l. One side is walked from ps[0] to
            // the last point, and a half circle around the last point crosses to the other side.
            // That side is walked back, and a half circle around ps[0] returns to the start. Both
            // loops cover only the interior indices 1 to Count−2, so at least three points are
            // needed for any segment to be written.
            Point point1 = new Point();
            Point point2 = new Point();
            Point point3 = new Point();
            Point point4 = new Point();
            Point point5 = new Point();

            // The outline is built as a single markup string and parsed once at the end. Its first
            // coordinate is appended on the first forward iteration.
            string pathSting = "M ";

            for (int i = 1; i < ps.Count - 1; i++)
            {
                // Covers segment ps[i−1]→ps[i] and the next one, ps[i]→ps[i+1]. point1 and point2
                // are the offset ends of the first segment, and point3 and point4 those of the
                // second, all on the same side; point5 is ps[i+1] offset to the other side.
                // Example: (0,0), (10,0), (10,10) with l 2 give point1 (0,−2), point2 (10,−2),
                // point3 (12,0), point4 (12,10) and point5 (8,10).
                point1 = GetNewPoint(90, ps[i - 1], GetOnLinePoint(ps[i], ps[i - 1], l));
                point2 = GetNewPoint(-90, ps[i], GetOnLinePoint(ps[i - 1], ps[i], l));
                point3 = GetNewPoint(90, ps[i], GetOnLinePoint(ps[i + 1], ps[i], l));
                point4 = GetNewPoint(-90, ps[i + 1], GetOnLinePoint(ps[i], ps[i + 1], l));
                point5 = GetNewPoint(90, ps[i + 1], GetOnLinePoint(ps[i], ps[i + 1], l));

                if (i == 1)
                {
                    pathSting += point1.X.ToString() + "," + point1.Y.ToString();
                }

                // The corner is chosen by distance from point1. If point3 is farther away than
                // point2, a line to point2 and an arc of radius l to point3 are added. In the
                // example, 10 < about 12.2, so the arc runs from (10,−2) to (12,0). Otherwise only
                // the line to point2 is added, and the next piece starts from there.
                if (GetLength(point1, point2) < GetLength(point1, point3))
                {
                    pathSting += " L " + point2.X.ToString() + "," + point2.Y.ToString();
                    pathSting += " A" + l.ToString() + "," + l.ToString() + " 0 0 0 " + point3.X.ToString() + "," + point3.Y.ToString();
                }
                else
                {
                    var intersection = GetIntersection(point1, point2, point3, point4);
                    pathSting += " L " + point2.X.ToString() + "," + point2.Y.ToString();
                }

                // At the last interior index, the side ends at point4. An arc of radius l with
                // sweep flag 1 then runs to point5, 2·l away across the end. In the example it
                // goes from (12,10) to (8,10), a half circle around (10,10).
                if (i == ps.Count - 2)
                {
                    pathSting += " L " + point4.X.ToString() + "," + point4.Y.ToString();
                    pathSting += " A" + l.ToString() + "," + l.ToString() + " 0 0 1 " + point5.X.ToString() + "," + point5.Y.ToString();
                }
            }

            // Backward pass over the same indices, walking from the last point toward ps[0]. The
            // point roles are mirrored so the offsets lie on the other side, and the corner arcs
            // use sweep flag 1.
            for (int i = ps.Count - 2; i > 0; i--)
            {
                point1 = GetNewPoint(90, ps[i + 1], GetOnLinePoint(ps[i], ps[i + 1], l));
                point2 = GetNewPoint(-90, ps[i], GetOnLinePoint(ps[i + 1], ps[i], l));
                point3 = GetNewPoint(90, ps[i], GetOnLinePoint(ps[i - 1], ps[i], l));
                point4 = GetNewPoint(-90, ps[i - 1], GetOnLinePoint(ps[i], ps[i - 1], l));
                point5 = GetNewPoint(90, ps[i - 1], GetOnLinePoint(ps[i], ps[i - 1], l));

                if (GetLength(point1, point2) < GetLength(point1, point3))
                {
                    pathSting += " L " + point2.X.ToString() + "," + point2.Y.ToString();
                    pathSting += " A" + l.ToString() + "," + l.ToString() + " 0 0 1 " + point3.X.ToString() + "," + point3.Y.ToString();
                }
                else
                {
                    var intersection = GetIntersection(point1, point2, point3, point4);
                    pathSting += " L " + point2.X.ToString() + "," + point2.Y.ToString();
                }

                // At index 1 the walk reaches ps[0]. A line goes to the offset point there, then a
                // large-arc half circle of radius l runs to point5, which is the very point the
                // path started from; Z then closes the figure.
                if (i == 1)
                {
                    pathSting += " L " + point4.X.ToString() + "," + point4.Y.ToString();

                    pathSting += " A" + l.ToString() + "," + l.ToString() + " 0 1 1 " + point5.X.ToString() + "," + point5.Y.ToString();
                }
            }

            pathSting += " Z";
            return PathGeometry.Parse(pathSting);
        }

        /// <summary>
        /// 線分の交点を取得。
        /// </summary>
        /// <param name="lineFirstStar">1番目拡張線の始点</param>
        /// <param name="lineFirstEnd">1番目拡張線の終点</param>
        /// <param name="lineSecondStar">2番目拡張線の始点</param>
        /// <param name="lineSecondEnd">2番目拡張線の終点</param>
        public static Point GetIntersection(Point lineFirstStar, Point lineFirstEnd, Point lineSecondStar, Point lineSecondEnd)
        {
            // Intersects the infinite lines through the two point pairs, not the segments. Bit 0
            // of lineStatus is set when the first line is not vertical, and bit 1 when the second
            // is not. A slope is computed only in those cases, so no division by a zero X
            // difference happens.
            double gradOne = 0.0;
            double gradTwo = 0.0;
            int lineStatus = 0;

            if (lineFirstStar.X != lineFirstEnd.X)
            {
                gradOne = (lineFirstEnd.Y - lineFirstStar.Y) / (lineFirstEnd.X - lineFirstStar.X);
                lineStatus |= 1 << 0;
            }

            if (lineSecondStar.X != lineSecondEnd.X)
            {
                gradTwo = (lineSecondEnd.Y - lineSecondStar.Y) / (lineSecondEnd.X - lineSecondStar.X);
                lineStatus |= 1 << 1;
            }

            switch (lineStatus)
            {
                // Both lines are vertical, so they are parallel or identical; this is reported as
                // (0,0).
                case 0:
                    var x1 = lineFirstStar.X;
                    var x2 = lineSecondStar.X;
                    return new Point(0, 0);
                // Only the second line is vertical, so x is fixed at its X, and y comes from the
                // first line's equation, y = gradOne·(x − x1) + y1.
                case 1:
                    double fX1 = lineSecondStar.X;
                    double fY1 = -gradOne * (lineFirstStar.X - fX1) + lineFirstStar.Y;
                    return new Point(fX1, fY1);
                // Mirror case: the first line is vertical at lineFirstStar.X, and y comes from the
                // second line's equation.
                case 2:
                    double fX2 = lineFirstStar.X;
                    double fY2 = -gradTwo * (lineSecondStar.X - fX2) + lineSecondStar.Y;
                    return new Point(fX2, fY2);
                case 3:
                    // Equal slopes mean parallel or coincident lines. They return (0,0), the same
                    // value as a real crossing at the origin.
                    if (gradOne == gradTwo)
                    {
                        // 無限交点
                        return new Point(0, 0);
                    }

                    // Solves gradOne·(x − x1) + y1 = gradTwo·(x − x2) + y2 for x. Example:
                    // (0,0)–(1,1), slope 1, and (0,2)–(1,1), slope −1, give x = 2/2 = 1 and then y
                    // = 1.
                    double x = (gradOne * lineFirstStar.X - gradTwo * lineSecondStar.X - lineFirstStar.Y + lineSecondStar.Y) / (gradOne - gradTwo);
                    double y = gradOne * x - gradOne * lineFirstStar.X + lineFirstStar.Y;

                    return new Point(x, y);
                default:
                    return new Point(0, 0);
            }
        }

        /// <summary>
        /// 矩形四点座標を取得
        /// </summary>
        /// <param name="tlPoint">中心座標</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="angle">表示Angle</param>
        public static Point[] GetRectPoint(Point tlPoint, double width, double height, double angle)
        {
            // tlPoint acts as the top-left corner of the unrotated rectangle. The corners are
            // built around the rectangle's own center, rotated, then shifted by half the size plus
            // tlPoint, so the rotation is about tlPoint + (width/2, height/2).
            var imageWidth = (double)width;
            var imageHeight = (double)height;
            var rectPoint = new Point[4];

            // The angle is negated, as in GetNewPoint's three-argument overload, so a positive
            // angle turns counterclockwise on screen.
            var rad = angle * Math.PI / 180 * (-1);

            var cos = Math.Cos(rad);
            var sin = Math.Sin(rad);

            // i % 2 selects the column and i / 2 the row, so the array order is top-left,
            // top-right, bottom-left, bottom-right, not a cycle around the rectangle. Example:
            // width 4, height 2, angle 0 and tlPoint (1,1) give (1,1), (5,1), (1,3), (5,3).
            for (int i = 0; i < rectPoint.Length; i++)
            {
                rectPoint[i] = new Point();
                //まずは相対座標 x1 y1 を取得
                rectPoint[i].X = imageWidth * (i % 2) - width * 0.5;
                rectPoint[i].Y = imageHeight * (i / 2) - height * 0.5;

                var x = rectPoint[i].X * cos - rectPoint[i].Y * sin;
                var y = rectPoint[i].X * sin + rectPoint[i].Y * cos;

                // Undoes the centering and adds tlPoint, moving the rotated corner back into image
                // coordinates.
                rectPoint[i].X = x + width * 0.5;
                rectPoint[i].Y = y + height * 0.5;
                rectPoint[i].X = rectPoint[i].X + tlPoint.X;
                rectPoint[i].Y = rectPoint[i].Y + tlPoint.Y;
            }

            return rectPoint;
        }

        /// <summary>
        /// 輪郭の座標点群を計算する
        /// </summary>
        /// <param name="tlPoint">中心座標</param>
        /// <param name="width">幅</param>
        /// <param name="height">高さ</param>
        /// <param name="angle">表示Angle</param>
        /// <param name="center">画像中心</param>
        public static Point[] CreateContourGridPoint(Point tlPoint, int width, int height, double angle, Point center)
        {
            // Cell sizes for 96 × 54 cells, so the 97 × 55 points span the full width and height.
            // Before rotation, column 0 sits at −width/2 and column 96 at +width/2. Example: width
            // 960 and height 540 give a spacing of 10, and point 98 (column 1, row 1) starts at
            // (−470, −260).
            var imageWidth = width / 96.0;
            var imageHeight = height / 54.0;
            // 5335 = GRIDSIZE_X × GRIDSIZE_Y (97 × 55); the points are stored row by row.
            var rectPoint = new Point[5335];

            // The angle is positive here, the opposite sign to GetRectPoint, so a positive angle
            // turns the grid clockwise on screen. The second CalculateContourPoinVt overload
            // applies −angle to undo it.
            var rad = angle * Math.PI / 180 * (1);

            var cos = Math.Cos(rad);
            var sin = Math.Sin(rad);

            for (int i = 0; i < rectPoint.Length; i++)
            {
                rectPoint[i] = new Point();
                //まずは相対座標 x1 y1 を取得
                rectPoint[i].X = imageWidth * (i % GRIDSIZE_X) - width * 0.5;
                rectPoint[i].Y = imageHeight * (i / GRIDSIZE_X) - height * 0.5;

                var x = rectPoint[i].X * cos - rectPoint[i].Y * sin;
                var y = rectPoint[i].X * sin + rectPoint[i].Y * cos;

                // The grid is centered on center rounded to whole units, and tlPoint does not
                // enter the result. The converting overload subtracts the same rounded center.
                rectPoint[i].X = x + Math.Round(center.X, 0);
                rectPoint[i].Y = y + Math.Round(center.Y, 0);

            }

            return rectPoint;
        }

        /// <summary>
        /// 輪郭の座標点群を変換する
        /// </summary>
        /// <param name="mainTlPoint">主映像左上座標</param>
        /// <param name="mainWidth">幅</param>
        /// <param name="mainHeight">高さ</param>
        /// <param name="contourGridPoints">輪郭点群座標</param>
        public static Point[] CalculateContourPoinVt(Point mainTlPoint, int mainWidth, int mainHeight, Point[] contourGridPoints)
        {
            // Converts each point in place into coordinates relative to the rectangle at
            // mainTlPoint, with 0 and 1 at its edges. Example: (150,100) with mainTlPoint
            // (100,50), width 200 and height 100 becomes (0.25, 0.5). The input array is modified,
            // and the same instance is returned.
            for (int i = 0; i < contourGridPoints.Length; i++)
            {
                contourGridPoints[i].X = (contourGridPoints[i].X - mainTlPoint.X) / mainWidth;
                contourGridPoints[i].Y = (contourGridPoints[i].Y - mainTlPoint.Y) / mainHeight;
            }

            return contourGridPoints;
        }

        /// <summary>
        /// 輪郭の座標点群を変換する
        /// </summary>
        /// <param name="mainTlPoint">主映像左上座標</param>
        /// <param name="mainWidth">主映像幅</param>
        /// <param name="mainHeight">主映像高さ</param>
        /// <param name="mainAngle">主映像表示Angle</param>
        /// <param name="flipH">flipH</param>
        /// <param name="flipV">flipV</param>
        /// <param name="contourGridPoints">輪郭点群座標</param>
        /// <param name="center">画像中心</param>
        public static Point[] CalculateContourPoinVt(Point mainTlPoint, int mainWidth, int mainHeight, double mainAngle, bool flipH, bool flipV, Point[] contourGridPoints, Point center)
        {
            // Rotating by −mainAngle reverses CreateContourGridPoint's rotation by +angle when the
            // same angle is passed.
            var rad = mainAngle * Math.PI / 180 * (-1);

            var cos = Math.Cos(rad);
            var sin = Math.Sin(rad);

            // Round trip: take a grid built by CreateContourGridPoint with the same angle and
            // center, and with width and height equal to mainWidth and mainHeight. Grid point i
            // ends at (column/96, row/54) before flipping, and the grid center maps to (0.5, 0.5).
            // The array is changed in place and returned.
            for (int i = 0; i < contourGridPoints.Length; i++)
            {
                // 中心を原点に、回転前に変換
                // reverseAngle
                contourGridPoints[i].X -= Math.Round(center.X, 0);
                contourGridPoints[i].Y -= Math.Round(center.Y, 0);

                var x = contourGridPoints[i].X * cos - contourGridPoints[i].Y * sin;
                var y = contourGridPoints[i].X * sin + contourGridPoints[i].Y * cos;

                //mainTlPointに戻す
                contourGridPoints[i].X = x + mainWidth * 0.5;
                contourGridPoints[i].Y = y + mainHeight * 0.5;

                //mainWidth、mainHeightで割り算して相対座標に変換
                contourGridPoints[i].X = contourGridPoints[i].X / mainWidth;
                contourGridPoints[i].Y = contourGridPoints[i].Y / mainHeight;

                // flipH mirrors X within the 0–1 range, so 0.25 becomes 0.75.
                if (flipH == true)
                {
                    // 反転処理後の座標に変換
                    contourGridPoints[i].X = 1 - contourGridPoints[i].X;
                }

                // Y is mirrored when flipV is false and left as is when it is true. Without flipV
                // the result therefore measures from the bottom edge, so 0.2 becomes 0.8.
                if (flipV == false)
                {
                    // 主映像のかさネ順
                    contourGridPoints[i].Y = 1 - contourGridPoints[i].Y;
                }
            }

            return contourGridPoints;
        }

        /// <summary>
        /// VTをアップロード
        /// </summary>
        /// <param name="visualShape">図形</param>
        public static void UploadVT(VisualShape visualShape)
        {
            // Does nothing for null. Otherwise the shape is cast to VisualRotatedRectangleContour,
            // so any other VisualShape throws InvalidCastException. Its object is then fetched by
            // ObjectId through IIAController.Controller.MasterDataManager.Default.GetObject and
            // cast to ContentsOutlineObject.
            if (visualShape != null)
            {
                var shape = (VisualRotatedRectangleContour)visualShape;

                var obj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(shape.ObjectId);

                // Without a StepId, the upload needs at least one layout entry of the object whose
                // description is not the empty string. If no such entry exists, the method returns
                // without queuing anything.
                if (string.IsNullOrEmpty(visualShape.StepId))
                {
                    if (obj.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => !x.PjlayoutDescription.Equals("")) == null)
                    {
                        return;
                    }
                }
                else
                {
                    // With a StepId, only the entry whose ObjId equals the shape's Id is looked
                    // at; other entries of the same object do not matter.
                    var layout = obj.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId.Equals(shape.Id));

                    // A missing entry or an empty description ends the method. Otherwise a task is
                    // enqueued with a newly generated GUID string as its id, so every call adds a
                    // separate entry, even for the same shape.
                    if (layout == null || string.IsNullOrEmpty(layout.PjlayoutDescription))
                    {
                        return;
                    }
                }

                // 绘画终了后，计算VT数据和原长数据
                QueueTaskProcessor.EnqueueData(new QueueTaskProcessor.TaskData(Guid.NewGuid().ToString(), visualShape));
            }
        }

        /// <summary>
        /// 輪郭線属性値変更
        /// </summary>
        /// <param name="visualShape">図形</param>
        public static void UploadCalculateEdgeTV(VisualShape visualShape)
        {
            // Same null handling, casts and layout checks as UploadVT. The difference is that the
            // task is handed straight to QueueTaskProcessor.ProcessTaskAsync instead of being
            // enqueued, and that call's return value, if any, is not kept.
            if (visualShape != null)
            {
                var shape = (VisualRotatedRectangleContour)visualShape;

                var obj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(shape.ObjectId);

                if (string.IsNullOrEmpty(visualShape.StepId))
                {
                    if (obj.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => !x.PjlayoutDescription.Equals("")) == null)
                    {
                        return;
                    }
                }
                else
                {
                    var layout = obj.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId.Equals(shape.Id));

                    if (layout == null || string.IsNullOrEmpty(layout.PjlayoutDescription))
                    {
                        return;
                    }
                }

                // 绘画终了后，计算VT数据和原长数据
                QueueTaskProcessor.ProcessTaskAsync(new QueueTaskProcessor.TaskData(Guid.NewGuid().ToString(), visualShape));
            }
        }

        /// <summary>
        /// VTをアップロード
        /// </summary>
        /// <param name="visualShape">図形</param>
        public static void UploadVTSim(VisualShape visualShape)
        {
            // Counterpart of UploadVT for VisualRotatedRectangleContourSim,
            // ContentsOutlineSimObject and QueueTaskProcessorSim, with the same null handling,
            // casts and layout checks.
            if (visualShape != null)
            {
                var shape = (VisualRotatedRectangleContourSim)visualShape;

                var obj = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(shape.ObjectId);

                if (string.IsNullOrEmpty(visualShape.StepId))
                {
                    if (obj.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => !x.PjlayoutDescription.Equals("")) == null)
                    {
                        return;
                    }
                }
                else
                {
                    var layout = obj.PjLayoutInfo.PjLayoutList.FirstOrDefault(x => x.ObjId.Equals(shape.Id));

                    if (layout == null || string.IsNullOrEmpty(layout.PjlayoutDescription))
                    {
                        return;
                    }
                }



                // 绘画终了后，计算VT数据和原长数据
                QueueTaskProcessorSim.EnqueueData(new QueueTaskProcessorSim.TaskData(Guid.NewGuid().ToString(), visualShape));

                // Unlike UploadVT, the queued work is then waited for: the action given to
                // ProgressBarWindow.ShowDialog blocks on
                // QueueTaskProcessorSim._processingTask.Wait().
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    // 同步等待，处理队列中所有task
                    QueueTaskProcessorSim._processingTask.Wait();
                });
            }
        }

        /// <summary>
        /// 点座標値から四隅の点座標値計算、(90°回転なし)
        /// </summary>
        /// <param name="CurPoint1X">第1点X</param>
        /// <param name="CurPoint1Y">第1点Y</param>
        /// <param name="Width">幅</param>
        /// <param name="Height">高さ</param>
        /// <param name="Angle">Angle</param>
        public static Point[] CalculatePoints(double CurPoint1X, double CurPoint1Y, double Width, double Height, double Angle)
        {
            // 原点基準
            Point tempPoint0 = new Point(-Width / 2, -Height / 2);
            // Builds a width × height rectangle around the origin, rotates it, then moves
            // everything so the rotated top-left corner lands on (CurPoint1X, CurPoint1Y). The
            // result is [center, corner0, corner2, corner4, corner6], with the corners clockwise
            // on screen from the unrotated top-left. Example: width 4, height 2, angle 0 and point
            // (10,10) give the shift (12,11) and [(12,11), (10,10), (14,10), (14,12), (10,12)].
            Point tempPoint2 = new Point(Width / 2, -Height / 2);
            Point tempPoint4 = new Point(Width / 2, Height / 2);
            Point tempPoint6 = new Point(-Width / 2, Height / 2);
            Point CurOriPoint = new Point(0, 0);
            // Calls the three-argument GetNewPoint with −Angle, and its flag −1 cancels the sign,
            // so the corners turn by +Angle in the rotation matrix. That is clockwise on screen
            // for a positive Angle, and Angle 0 leaves the corners unrotated.
            Point tPoint0 = GetNewPoint(-Angle, CurOriPoint, tempPoint0);
            Point tPoint2 = GetNewPoint(-Angle, CurOriPoint, tempPoint2);
            Point tPoint4 = GetNewPoint(-Angle, CurOriPoint, tempPoint4);
            Point tPoint6 = GetNewPoint(-Angle, CurOriPoint, tempPoint6);
            Point tempPoint1 = new Point(CurPoint1X, CurPoint1Y);
            // Translation that moves the rotated first corner onto the given point. The origin
            // CurOriPoint becomes the center after the same shift. tPoint0 itself is not shifted;
            // the given point is returned in its place.
            Vector vecShiftVar = tempPoint1 - tPoint0;
            CurOriPoint.X = CurOriPoint.X + vecShiftVar.X;
            CurOriPoint.Y = CurOriPoint.Y + vecShiftVar.Y;
            tPoint2.X = tPoint2.X + vecShiftVar.X;
            tPoint2.Y = tPoint2.Y + vecShiftVar.Y;
            tPoint4.X = tPoint4.X + vecShiftVar.X;
            tPoint4.Y = tPoint4.Y + vecShiftVar.Y;
            tPoint6.X = tPoint6.X + vecShiftVar.X;
            tPoint6.Y = tPoint6.Y + vecShiftVar.Y;
            return new Point[]
            {
                CurOriPoint,
                tempPoint1,
                tPoint2,
                tPoint4,
                tPoint6
            };
        }

        /// <summary>
        /// 点座標値から四隅の点座標値計算、(90°回転なし)
        /// </summary>
        /// <param name="CurPoint2X">第2点X</param>
        /// <param name="CurPoint2Y">第2点Y</param>
        /// <param name="Width">幅</param>
        /// <param name="Height">高さ</param>
        /// <param name="Angle">Angle</param>
        public static Point[] CalculatePointsByPoint2(double CurPoint2X, double CurPoint2Y, double Width, double Height, double Angle)
        {
            // 原点基準
            Point tempPoint0 = new Point(-Width / 2, -Height / 2);
            // Same construction as CalculatePoints, but anchored on the rotated top-right corner.
            // The given point replaces tPoint2 in the result, and the center and other corners are
            // shifted to match. Example: width 4, height 2, angle 0 and point (14,10) give the
            // shift (12,11) and the same rectangle as the CalculatePoints example.
            Point tempPoint2 = new Point(Width / 2, -Height / 2);
            Point tempPoint4 = new Point(Width / 2, Height / 2);
            Point tempPoint6 = new Point(-Width / 2, Height / 2);
            Point CurOriPoint = new Point(0, 0);
            Point tPoint0 = GetNewPoint(-Angle, CurOriPoint, tempPoint0);
            Point tPoint2 = GetNewPoint(-Angle, CurOriPoint, tempPoint2);
            Point tPoint4 = GetNewPoint(-Angle, CurOriPoint, tempPoint4);
            Point tPoint6 = GetNewPoint(-Angle, CurOriPoint, tempPoint6);
            Point tempPoint2Var = new Point(CurPoint2X, CurPoint2Y);
            Vector vecShiftVar = tempPoint2Var - tPoint2;
            CurOriPoint.X = CurOriPoint.X + vecShiftVar.X;
            CurOriPoint.Y = CurOriPoint.Y + vecShiftVar.Y;
            tPoint0.X = tPoint0.X + vecShiftVar.X;
            tPoint0.Y = tPoint0.Y + vecShiftVar.Y;
            tPoint4.X = tPoint4.X + vecShiftVar.X;
            tPoint4.Y = tPoint4.Y + vecShiftVar.Y;
            tPoint6.X = tPoint6.X + vecShiftVar.X;
            tPoint6.Y = tPoint6.Y + vecShiftVar.Y;
            return new Point[]
            {
                CurOriPoint,
                tPoint0,
                tempPoint2Var,
                tPoint4,
                tPoint6
            };
        }

        /// <summary>
        /// 点座標値から四隅の点座標値計算、(90°回転なし)
        /// </summary>
        /// <param name="CurPoint3X">第3点X</param>
        /// <param name="CurPoint3Y">第3点Y</param>
        /// <param name="Width">幅</param>
        /// <param name="Height">高さ</param>
        /// <param name="Angle">Angle</param>
        public static Point[] CalculatePointsByPoint3(double CurPoint3X, double CurPoint3Y, double Width, double Height, double Angle)
        {
            // 原点基準
            Point tempPoint0 = new Point(-Width / 2, -Height / 2);
            // Anchored on the rotated bottom-right corner, tPoint4. The given point is returned at
            // index 3, and the center and other corners follow it. Example: width 4, height 2,
            // angle 0 and point (14,12) give the center (12,11).
            Point tempPoint2 = new Point(Width / 2, -Height / 2);
            Point tempPoint4 = new Point(Width / 2, Height / 2);
            Point tempPoint6 = new Point(-Width / 2, Height / 2);
            Point CurOriPoint = new Point(0, 0);
            Point tPoint0 = GetNewPoint(-Angle, CurOriPoint, tempPoint0);
            Point tPoint2 = GetNewPoint(-Angle, CurOriPoint, tempPoint2);
            Point tPoint4 = GetNewPoint(-Angle, CurOriPoint, tempPoint4);
            Point tPoint6 = GetNewPoint(-Angle, CurOriPoint, tempPoint6);
            Point tempPoint3Var = new Point(CurPoint3X, CurPoint3Y);
            Vector vecShiftVar = tempPoint3Var - tPoint4;
            CurOriPoint.X = CurOriPoint.X + vecShiftVar.X;
            CurOriPoint.Y = CurOriPoint.Y + vecShiftVar.Y;
            tPoint0.X = tPoint0.X + vecShiftVar.X;
            tPoint0.Y = tPoint0.Y + vecShiftVar.Y;
            tPoint2.X = tPoint2.X + vecShiftVar.X;
            tPoint2.Y = tPoint2.Y + vecShiftVar.Y;
            tPoint6.X = tPoint6.X + vecShiftVar.X;
            tPoint6.Y = tPoint6.Y + vecShiftVar.Y;
            return new Point[]
            {
                CurOriPoint,
                tPoint0,
                tPoint2,
                tempPoint3Var,
                tPoint6
            };
        }

        /// <summary>
        /// 点座標値から四隅の点座標値計算、(90°回転なし)
        /// </summary>
        /// <param name="CurPoint4X">第4点X</param>
        /// <param name="CurPoint4Y">第4点Y</param>
        /// <param name="Width">幅</param>
        /// <param name="Height">高さ</param>
        /// <param name="Angle">Angle</param>
        public static Point[] CalculatePointsByPoint4(double CurPoint4X, double CurPoint4Y, double Width, double Height, double Angle)
        {
            // 原点基準
            Point tempPoint0 = new Point(-Width / 2, -Height / 2);
            // Anchored on the rotated bottom-left corner, tPoint6; the given point is returned at
            // index 4. Example: width 4, height 2, angle 0 and point (10,12) give the shift
            // (12,11) and the center (12,11).
            Point tempPoint2 = new Point(Width / 2, -Height / 2);
            Point tempPoint4 = new Point(Width / 2, Height / 2);
            Point tempPoint6 = new Point(-Width / 2, Height / 2);
            Point CurOriPoint = new Point(0, 0);
            Point tPoint0 = GetNewPoint(-Angle, CurOriPoint, tempPoint0);
            Point tPoint2 = GetNewPoint(-Angle, CurOriPoint, tempPoint2);
            Point tPoint4 = GetNewPoint(-Angle, CurOriPoint, tempPoint4);
            Point tPoint6 = GetNewPoint(-Angle, CurOriPoint, tempPoint6);
            Point tempPoint4Var = new Point(CurPoint4X, CurPoint4Y);
            Vector vecShiftVar = tempPoint4Var - tPoint6;
            CurOriPoint.X = CurOriPoint.X + vecShiftVar.X;
            CurOriPoint.Y = CurOriPoint.Y + vecShiftVar.Y;
            tPoint0.X = tPoint0.X + vecShiftVar.X;
            tPoint0.Y = tPoint0.Y + vecShiftVar.Y;
            tPoint2.X = tPoint2.X + vecShiftVar.X;
            tPoint2.Y = tPoint2.Y + vecShiftVar.Y;
            tPoint4.X = tPoint4.X + vecShiftVar.X;
            tPoint4.Y = tPoint4.Y + vecShiftVar.Y;
            return new Point[]
            {
                CurOriPoint,
                tPoint0,
                tPoint2,
                tPoint4,
                tempPoint4Var
            };
        }

        /// <summary>
        /// 點座標から四隅の座標を計算、(Angle変える)
        /// </summary>
        /// <param name="CurCenterX">中心点X</param>
        /// <param name="CurCenterY">中心点Y</param>
        /// <param name="Width">幅</param>
        /// <param name="Height">高さ</param>
        /// <param name="Angle">Angle</param>
        public static Point[] CalculatePointsByAngle(double CurCenterX, double CurCenterY, double Width, double Height, double Angle)
        {
            // 原点基準
            Point tempPoint0 = new Point(-Width / 2, -Height / 2);
            // Keeps the center fixed at (CurCenterX, CurCenterY) and recomputes the corners for
            // the given Angle, so a new angle turns the rectangle about its center. The shift is
            // simply the center, since CurOriPoint is still (0,0). Example: width 4, height 2,
            // angle 90 and center (12,11) turn corner0 from (−2,−1) to (1,−2), which ends at
            // (13,9).
            Point tempPoint2 = new Point(Width / 2, -Height / 2);
            Point tempPoint4 = new Point(Width / 2, Height / 2);
            Point tempPoint6 = new Point(-Width / 2, Height / 2);
            Point CurOriPoint = new Point(0, 0);
            Point tPoint0 = GetNewPoint(-Angle, CurOriPoint, tempPoint0);
            Point tPoint2 = GetNewPoint(-Angle, CurOriPoint, tempPoint2);
            Point tPoint4 = GetNewPoint(-Angle, CurOriPoint, tempPoint4);
            Point tPoint6 = GetNewPoint(-Angle, CurOriPoint, tempPoint6);
            Point CenterCoord = new Point(CurCenterX, CurCenterY);
            Vector vecShiftVar = CenterCoord - CurOriPoint;
            tPoint0.X = tPoint0.X + vecShiftVar.X;
            tPoint0.Y = tPoint0.Y + vecShiftVar.Y;
            tPoint2.X = tPoint2.X + vecShiftVar.X;
            tPoint2.Y = tPoint2.Y + vecShiftVar.Y;
            tPoint4.X = tPoint4.X + vecShiftVar.X;
            tPoint4.Y = tPoint4.Y + vecShiftVar.Y;
            tPoint6.X = tPoint6.X + vecShiftVar.X;
            tPoint6.Y = tPoint6.Y + vecShiftVar.Y;
            return new Point[]
            {
                CenterCoord,
                tPoint0,
                tPoint2,
                tPoint4,
                tPoint6
            };
        }

        /// <summary>
        /// Sets point4 to the foot of the perpendicular from point3 to the line through point1 and
        /// point2, which is the point on that line closest to point3. The result is written only
        /// through the ref parameter, and the incoming value of point4 is not read.
        /// </summary>
        private void CalcRectanglePoint(Point point1, Point point2, Point point3, ref Point point4)
        {
            // On a horizontal line (equal Y), the foot is straight above or below point3, at
            // (point3.X, point1.Y). Coinciding point1 and point2 also take this branch.
            if (point2.Y == point1.Y)
            {
                // 座標点2の点と点1の点と,Y座標は5Y座標が同じで垂直を5を映した場合、映した線上に点があるのため,X軸を映した点を探す
                point4.X = point3.X;
                point4.Y = point1.Y;
            }
            else if (point2.X == point1.X)
            {
                // X座標は同じで、Y座標が違う場合は、X軸に映した点を探す
                point4.X = point1.X;
                point4.Y = point3.Y;
            }
            else
            {
                // General case: k1 is the line's slope and k2 = −1/k1 the perpendicular slope.
                // point4.X solves point1.Y + k1·(x − point1.X) = point3.Y + k2·(x − point3.X).
                // Example: the line through (0,0) and (1,1) with point3 (2,0) gives k1 1, k2 −1, x
                // = 2/2 = 1 and y = 0 + (1 − 2)·(−1) = 1, so point4 is (1,1).
                double k1 = (point2.Y - point1.Y) / (point2.X - point1.X);
                double k2 = -1 / k1;

                point4.X = (point3.Y - point1.Y + point1.X * k1 - point3.X * k2) / (k1 - k2);
                point4.Y = point3.Y + (point4.X - point3.X) * k2;
            }
        }

        /// <summary>
        /// 从第二个点和宽高计算四个点，(无90度旋转)
        /// </summary>
        /// <param name="CurPoint1X">第1点X</param>
        /// <param name="CurPoint1Y">第1点Y</param>
        /// <param name="Width">幅</param>
        /// <param name="Height">高さ</param>
        /// <param name="Angle">Angle</param>
        public static Point[] CalculatePointsByWidthHeight(double CurPoint1X, double CurPoint1Y, double Width, double Height, double Angle)
        {
            // 基于原点 原坐标
            Point tempPoint0 = new Point(-Width / 2, -Height / 2);
            // Same steps and result layout as CalculatePoints: the rotated top-left corner is
            // moved onto (CurPoint1X, CurPoint1Y). For identical arguments both methods return
            // identical arrays.
            Point tempPoint2 = new Point(Width / 2, -Height / 2);
            Point tempPoint4 = new Point(Width / 2, Height / 2);
            Point tempPoint6 = new Point(-Width / 2, Height / 2);
            Point CurOriPoint = new Point(0, 0);
            Point tPoint0 = GetNewPoint(-Angle, CurOriPoint, tempPoint0);
            Point tPoint2 = GetNewPoint(-Angle, CurOriPoint, tempPoint2);
            Point tPoint4 = GetNewPoint(-Angle, CurOriPoint, tempPoint4);
            Point tPoint6 = GetNewPoint(-Angle, CurOriPoint, tempPoint6);

            Point tempPoint1 = new Point(CurPoint1X, CurPoint1Y); // x1、y1 利用滑鼠移动後的座標値

            // Every point except tPoint0 is shifted. tPoint0 is replaced in the returned array by
            // tempPoint1, which is where it would land after the shift.
            Vector vecShiftVar = tempPoint1 - tPoint0;
            CurOriPoint.X = CurOriPoint.X + vecShiftVar.X;
            CurOriPoint.Y = CurOriPoint.Y + vecShiftVar.Y;
            tPoint2.X = tPoint2.X + vecShiftVar.X;
            tPoint2.Y = tPoint2.Y + vecShiftVar.Y;
            tPoint4.X = tPoint4.X + vecShiftVar.X;
            tPoint4.Y = tPoint4.Y + vecShiftVar.Y;
            tPoint6.X = tPoint6.X + vecShiftVar.X;
            tPoint6.Y = tPoint6.Y + vecShiftVar.Y;
            return new Point[]
            {
                CurOriPoint,
                tempPoint1,
                tPoint2,
                tPoint4,
                tPoint6
            };
        } 
        #endregion
    }
}
