/*
 * Code-behind for a WPF page that edits projector masks on a zoomable canvas sized to the
 * projector's resolution. The constructor builds the shared editing overlays once: the blend
 * border and point, the Bézier handles and connector lines, and the selection borders. It wires
 * their mouse and drag handlers, adds them to the canvas and hides them. SetObjectId then loads a
 * projector object: it sizes the surrounding grids and canvas, clears an earlier load through
 * ResetMask, restores or initializes the line mask, recreates the saved polygon, ellipse, image
 * and default-image masks, and applies flip settings and zoom. m_uiDictionary and m_anchorPoints
 * hold the mask elements and anchor thumbs that ResetMask removes before the next load.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Media;
using CommunityToolkit.Mvvm.DependencyInjection;
using LorviZa.Controls;
using LorviZa.Utilities;
using System.Windows.Shapes;
using System.IO;
using LorviZa.Model;
using LorviZa.ViewModels.Pages.Object.Device;
using System.Windows.Media.Imaging;
using LorviZa.Controller;
using System.Net.Mime;
using IIAService;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimMaskingAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        #region プロパティ
        /// <summary>
        /// Z-order for canvas children: thumbs draw above everything, then lines and the selected
        /// border, then the projector border, and polygons draw lowest.
        /// </summary>
        private const int ZINDEX_THUMB = 999;
        private const int ZINDEX_LINE = 998;
        private const int ZINDEX_SELECTED_BORDER = 998;
        private const int ZINDEX_PROJECTER_BORDER = 997;
        private const int ZINDEX_LINE_POLYGON = 996;
        
        /// <summary>
        /// Set by SetObjectId before the object lookup, so it keeps the id even when the object is
        /// not a projector.
        /// </summary>
        private string _objectId = "";
        private MaskAdjustData _maskAdjustData;
        public ZoomCanvas m_Canvas;
        /// <summary>
        /// Created at field initialization so the constructor can make it the DataContext before
        /// InitializeComponent runs.
        /// </summary>
        public Projector3DSimMaskingAdjustPanelViewModel m_ViewModel = new Projector3DSimMaskingAdjustPanelViewModel();
        public bool isAllEnable = false;//イベントで呼び出しを制御する。
        /// <summary>
        /// Mask elements on the canvas, keyed by string; ResetMask removes each value from the
        /// canvas and then replaces the dictionary with an empty one.
        /// </summary>
        Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();

        public System.Windows.Controls.Image m_DefaultImage = null;

        /// <summary>
        /// ブレンドゾーンポイント
        /// </summary>
        private AnchorPoint m_BlendPoint = new AnchorPoint() { Width = 10, Height = 10 };

        /// <summary>
        /// ブレンドゾーンの外枠
        /// </summary>
        private Rectangle m_BlendBorder = new Rectangle();

        /// <summary>
        /// ベジエ調節点１
        /// </summary>
        private AnchorPoint m_BezierPoint1 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };

        /// <summary>
        /// ベジエ調節点２
        /// </summary>
        private AnchorPoint m_BezierPoint2 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };

        /// <summary>
        /// ラインの左側のポリゴン
        /// </summary>
        private Polygon m_LineLeftPolygon = new Polygon();

        /// <summary>
        /// ラインの右側のポリゴン
        /// </summary>
        private Polygon m_LineRightPolygon = new Polygon();

        /// <summary>
        /// ラインの上のポリゴン
        /// </summary>
        private Polygon m_LineUpPolygon = new Polygon();

        /// <summary>
        /// ラインの下のポリゴン
        /// </summary>
        private Polygon m_LineDownPolygon = new Polygon();

        /// <summary>
        /// ラインの中心ポリゴン
        /// </summary>
        private Polygon m_centerPolygon = new Polygon();

        /// <summary>
        /// Anchor points whose thumbs sit on the canvas; ResetMask removes every thumb and starts a
        /// new empty list.
        /// </summary>
        private List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();

        /// <summary>
        /// ラインの左側アンカーポイント
        /// </summary>
        public Line m_LineLeft = new Line();

        /// <summary>
        /// ラインの右側アンカーポイント
        /// </summary>
        public Line m_LineRight = new Line();

        /// <summary>
        /// ラインの上のアンカーポイント
        /// </summary>
        public Line m_LineUp = new Line();

        /// <summary>
        /// ラインの下のアンカーポイント
        /// </summary>
        public Line m_LineDown = new Line();

        /// <summary>
        /// ポリゴンの最大サポートする数
        /// </summary>
        private int m_polygonMaxCount = 20;

        /// <summary>
        /// ポリゴンの最小サポートする数
        /// </summary>
        private int m_polygonMinCount = 3;

        /// <summary>
        /// ボーダー
        /// </summary>
        private Rectangle m_currentBorder = new Rectangle();

        /// <summary>
        /// ベジエボーダー
        /// </summary>
        private CubicBezierPolygon m_currentBezierBorder = new CubicBezierPolygon();

        /// <summary>
        /// 選択されたUIElement
        /// </summary>
        private FrameworkElement m_currentSeletedUIelement;

        /// <summary>
        /// ポリゴンを描画するとき、前回のポイント
        /// </summary>
        private Point m_CurrentPolygonPoint = new Point();

        /// <summary>
        /// Blend範囲の固定値
        /// </summary>
        private double m_BlendMaxHeight;

        /// <summary>
        /// Blend範囲の固定値
        /// </summary>
        private double m_BlendMaxWidth;

        #region ボーダー関連

        /// <summary>
        /// ボーダーの線の幅
        /// </summary>
        private double m_borderThickness = 2;

        //選択中のボーダーの色
        private SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(3, 165, 217));

        //選択中のボーダーの填充色
        private SolidColorBrush m_FillColorBrush = Brushes.Black;

        //非選択中のボーダーの填充色
        private SolidColorBrush m_InvertColorBrush = Brushes.White;

        #endregion

        //ベジエ用の連結する線
        private Line m_BezierLine1 ;
        /// <summary>
        /// Both connector lines are created in the constructor with the scale-adjusted stroke,
        /// added to the canvas and start hidden.
        /// </summary>
        private Line m_BezierLine2 ;


        private Point m_centerPolygonPoint1 = new Point();
        private Point m_centerPolygonPoint2 = new Point();
        private Point m_centerPolygonPoint3 = new Point();
        private Point m_centerPolygonPoint4 = new Point();

        //ベジエ用

        public CubicBezierPolygon m_currentpolygon;
        private AnchorPoint m_currentAnchorPoint;

        #endregion
        private System.Windows.Controls.Image m_currentImage;
        private Ellipse m_currentellipse;
        private bool m_IsInit;
        private bool m_IskeyboradMove;
        /// <summary>
        /// Stays null until SetObjectId finds a projector object; it then holds that projector's
        /// resolution truncated to int.
        /// </summary>
        private Resolution _resolutionInfo;
        #region コンストラクタ

        /// <summary>
        /// 初期化
        /// </summary>
        public Projector3DSimMaskingAdjustPanel()
        {
            // ビューモデルを設定する
            DataContext = m_ViewModel;

            // コンポーネント初期化
            InitializeComponent();
            // Assigned after InitializeComponent, because the XAML field _canvas does not exist
            // until then; handlers below attach to this alias.
            m_Canvas = _canvas;
            // コントロールにイベントを設定
            this.m_Canvas.MouseDown += PanAndZoomCanvas_MouseDown;
            this.m_Canvas.MouseLeftButtonUp += PanAndZoomCanvas_LeftMouseUp;
            this.m_Canvas.MouseMove += PanAndZoomCanvas_MouseMove;

            // The canvas background uses the same white brush as the unselected fill.
            this.m_Canvas.Background = m_InvertColorBrush;



            // 右クリックメニュー追加
            AddPanAndZoomCanvasContentMenu(this.m_Canvas);

            // Not hit-testable, so clicks on the blend outline pass through to the elements
            // beneath it.
            this.m_BlendBorder.IsHitTestVisible = false;
            this.m_BlendBorder.Tag = string.Empty;
            this.m_BlendBorder.Fill = Brushes.Transparent;
            // Thickness is divided by the view-model scale at construction time; for example, with
            // Scale 2 the stroke is 1 canvas unit.
            this.m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            this.m_BlendBorder.Stroke = this.m_BorderColorBrush;

            this.m_currentBorder.Tag = string.Empty;
            this.m_currentBorder.IsHitTestVisible = false;
            // This handler is shared with the Bézier border, so both borders route left clicks to
            // BezierBorder_MouseLeftButtonDown.
            this.m_currentBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;

            //PolygonBorder描画
            this.m_currentBezierBorder.Tag = string.Empty;
            this.m_currentBezierBorder.Stroke = this.m_BorderColorBrush;
            // Unlike the blend border and the connector lines, this stroke is not divided by
            // Scale.
            this.m_currentBezierBorder.StrokeThickness = this.m_borderThickness;
            this.m_currentBezierBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;
            this.m_currentBezierBorder.MouseRightButtonDown += BezierBorder_MouseRightButtonDown;
            this.m_currentBezierBorder.MouseMove += BezierBorder_MouseMove;
            this.m_currentBezierBorder.MouseUp += BezierBorder_MouseUp;


            //PolygonBorderに右クリックメニューを追加
            AddContentMenu(m_currentBezierBorder);


            // Children added later draw on top when ZIndex is equal, so the borders go in first
            // and the thumbs are added last, above them.
            this.m_Canvas.Children.Add(m_BlendBorder);
            this.m_Canvas.Children.Add(m_currentBezierBorder);
            this.m_Canvas.Children.Add(m_currentBorder);

            // Each anchor point is drawn before its Thumb gets handlers and before the Thumb is
            // placed on the canvas.
            this.m_BlendPoint.Draw();
            this.m_BezierPoint1.Draw();
            this.m_BezierPoint2.Draw();

            this.m_BezierPoint1.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            this.m_BezierPoint1.Thumb.MouseMove += BezierThumb_MouseMove;
            this.m_BezierPoint1.Thumb.DragDelta += BezierThumb_DragDelta;
            this.m_BezierPoint1.Thumb.DragCompleted += BezierThumb_DragCompleted;
            this.m_BezierPoint2.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            this.m_BezierPoint2.Thumb.MouseMove += BezierThumb_MouseMove;
            this.m_BezierPoint2.Thumb.DragDelta += BezierThumb_DragDelta;
            this.m_BezierPoint2.Thumb.DragCompleted += BezierThumb_DragCompleted;
            // The blend point reuses the Bézier MouseMove handler, but it has its own press, drag
            // and drag-completed handlers.
            this.m_BlendPoint.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            this.m_BlendPoint.Thumb.MouseMove += BezierThumb_MouseMove;
            this.m_BlendPoint.Thumb.DragDelta += BlendThumb_DragDelta;
            this.m_BlendPoint.Thumb.DragCompleted += BlendThumb_DragCompleted;

            // Connector lines share the border brush and the same scale-divided thickness as the
            // blend border.
            m_BezierLine1 = new System.Windows.Shapes.Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = this.m_BorderColorBrush };
            m_BezierLine2 = new System.Windows.Shapes.Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = this.m_BorderColorBrush };
            this.m_Canvas.Children.Add(m_BezierLine1);
            this.m_Canvas.Children.Add(m_BezierLine2);

            this.m_Canvas.Children.Add(m_BezierPoint1.Thumb);
            this.m_Canvas.Children.Add(m_BezierPoint2.Thumb);
            this.m_Canvas.Children.Add(m_BlendPoint.Thumb);
            // Initial state: only the Bézier border is visible; the blend point, the Bézier
            // handles and their lines stay hidden until something shows them.
            m_BlendPoint.IsVisibility = false;
            m_currentBorder.Visibility = Visibility.Hidden;
            m_currentBezierBorder.Visibility = Visibility.Visible;
            m_BlendBorder.Visibility = Visibility.Hidden;
            this.m_BezierPoint1.IsVisibility = false;
            this.m_BezierPoint2.IsVisibility = false;
            this.m_BezierLine1.Visibility = Visibility.Hidden;
            this.m_BezierLine2.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// オブジェクトIDを設定する
        /// </summary>
        /// <param name="objectId">オブジェクトID</param>
        public void SetObjectId(string objectId)
        {
            this._objectId = objectId;
            // The "as" cast yields null for an object that is not a projector; that skips the
            // whole setup block, and only the zoom at the end is applied.
            Model.ProjectorObject projObject = IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as Model.ProjectorObject;

            if (projObject != null)
            {
                // 解像度サイズ取得
                _resolutionInfo = new Resolution();
                // Resolution values are cast to int, so any fractional part is dropped.
                _resolutionInfo.Width = (int)projObject.ProjectorInfo.ResolutionWidth;
                _resolutionInfo.Height = (int)projObject.ProjectorInfo.ResolutionHeight;

                // Padding around the canvas: 400 when either dimension reaches full HD, else 200.
                // For example, 1920x1080 gives 400, so the outer grids become 2720x1880.
                double offset = (_resolutionInfo.Width >= 1920 || _resolutionInfo.Height >= 1080) ? 400: 200;

                gridViewbox.Width = _resolutionInfo.Width + offset * 2;
                gridViewbox.Height = _resolutionInfo.Height + offset * 2;
                gridContainer.Width = _resolutionInfo.Width + offset * 2;
                gridContainer.Height = _resolutionInfo.Height + offset * 2;
                gridContainerBorder.Width = _resolutionInfo.Width + offset * 2;
                gridContainerBorder.Height = _resolutionInfo.Height + offset * 2;
                // Both dimensions come from the container width, so this border is square; at 2720
                // wide it is 85x85.
                gridOutSideBorder.Width = gridContainerBorder.Width / 32d;
                gridOutSideBorder.Height = gridContainerBorder.Width / 32d;
                _canvas.Width = _resolutionInfo.Width;
                _canvas.Height = _resolutionInfo.Height;
                // A uniform margin equal to the padding centers the canvas inside a container that
                // is 2*offset larger in each dimension.
                _canvas.Margin = new Thickness(offset);
                // The canvas border is 2 units larger than the canvas in each dimension.
                _canvasBorder.Width = _resolutionInfo.Width + 2;
                _canvasBorder.Height = _resolutionInfo.Height + 2;


                // If the line mask is already on the canvas from an earlier call, every element of
                // the previous load is removed first, so a reload does not add duplicate elements.
                if (_canvas.Children.Contains(m_LineLeft))
                {
                    //マスク調整再呼び出し
                    ResetMask();
                }

                // Takes the first adjust-data entry of the saved history item at MaskSaveInIndex;
                // "as" gives null if that entry is not MaskAdjustData.
                _maskAdjustData = projObject.AdjustInfo.MaskBmpHistoryList[projObject.AdjustInfo.MaskSaveInIndex].AdjustDataList[0] as MaskAdjustData;
                // The exception is thrown and caught here only to log it; the method then returns
                // before the flip settings and the zoom are applied.
                try
                {
                    DebugInfo.GetLocation();
                    if (_maskAdjustData == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_maskAdjustData is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);

                    return;
                }
                if (_maskAdjustData.IsInitLine)
                {
                    // A default System.Drawing.Point is (0,0). When both second points are still
                    // zero, no line geometry was saved, so a default line mask is built instead of
                    // reloading.
                    if (_maskAdjustData.LineRightPoint2== new System.Drawing.Point() &&
                        _maskAdjustData.LineLowerPoint2 == new System.Drawing.Point())
                    {
                        InitLineMask(false);
                    }
                    else
                    {
                        ReloadLineMask(_maskAdjustData);
                    }

                    // Saved masks are recreated only in this branch; when IsInitLine is false, the
                    // MaskList is not read.
                    foreach (MaskDataModel data in _maskAdjustData.MaskList)
                    {

                        // The "Default" entry is the base image rather than a shape. It is loaded
                        // only if its file exists, and continue keeps it out of the type branches
                        // either way.
                        if ("Default".Equals(data.guid))
                        {
                            var source = new BitmapImage();
                            if (File.Exists(ProjectManager.GetInstance().GetObjectSpace(projObject) + data.filepath))
                            {
                                string spacePath = ProjectManager.GetInstance().GetObjectSpace(projObject);

                                source.BeginInit();
                                // OnLoad reads the whole stream during EndInit, so the
                                // MemoryStream can be disposed right after; reading the bytes
                                // first also means the image does not hold the file open.
                                source.CacheOption = BitmapCacheOption.OnLoad;
                                using (var mem = new MemoryStream(File.ReadAllBytes(ProjectManager.GetInstance().GetObjectSpace(projObject) + data.filepath)))
                                {
                                    source.StreamSource = mem;
                                    source.EndInit();
                                    // Freezing makes the bitmap immutable, so WPF can use it
                                    // across threads.
                                    source.Freeze();
                                }
                                AddDefaultImage(source, data.guid, data.zIndex, data.isEnable);
                            }

                            continue;
                        }

                        // Type codes: 1 is a polygon with control points, 2 an ellipse and 3 an
                        // image file; any other value is skipped.
                        if (data.type == 1)
                        {
                            LoadAddPolygon(data.isEnable, data.guid, data.zIndex, data.isInvert, data.isGradation, data.gradationValue, data.PointCollection, data.ContrlPointCollection, data.left, data.top);
                        }
                        else if (data.type == 2)
                        {
                            LoadAddEllipse(data.isEnable, data.guid, data.zIndex, data.isInvert, data.isGradation, data.gradationValue, data.width, data.height, data.left, data.top);
                        }
                        else if (data.type == 3)
                        {
                            // The stored file path is concatenated directly onto the object's
                            // space path, so the stored path must already carry any needed
                            // separator.
                            var imagePath = ProjectManager.GetInstance().GetObjectSpace(projObject) + data.filepath;
                            LoadAddImage(data.isEnable, imagePath, data.guid, data.zIndex, data.isInvert, data.width, data.height, data.left, data.top);
                        }
                    }

                }
                else
                {


                    InitLineMask(false);
                }

                // Flip flags and the line-enable state come from the saved mask settings,
                // whichever branch built the line mask.
                m_ViewModel.FlipX = _maskAdjustData.MaskSetting.FlipX;
                m_ViewModel.FlipY = _maskAdjustData.MaskSetting.FlipY;
                SetMaskEnable("Line", _maskAdjustData.IsLineEnable, false);

                //所属プロジェクタの投写方向を設定する
                if (projObject.ProjectorInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.Landscape)
                {
                    // Projection direction maps to a rotation: Landscape 0, FLIP 180, FLIP_LEFT
                    // 90, FLIP_RIGHT 270; any other value leaves FlipAngle unchanged.
                    m_ViewModel.FlipAngle = 0;
                }
                else if (projObject.ProjectorInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.FLIP)
                {
                    m_ViewModel.FlipAngle = 180;
                }
                else if (projObject.ProjectorInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.FLIP_LEFT)
                {
                    //右上へ
                    m_ViewModel.FlipAngle = 90;
                }
                else if (projObject.ProjectorInfo.ImageDirection == GarvoLio.Enumeration.ImageDirectionTypes.FLIP_RIGHT)
                {
                    //左下へ
                    m_ViewModel.FlipAngle = 270;
                }
            }

            // プロジェクタ調整のズームに合わせる
            m_ViewModel.Scale = ProjectManager.GetInstance().ManualProjectorAdjustScale;

            // Called after Scale is set, so the rescale uses the new zoom.
            ResetScale();
        }

        /// <summary>
        /// Returns the canvas to the state the constructor leaves it in: removes the loaded mask
        /// elements, anchor thumbs, the four lines and five polygons, hides the borders, the blend
        /// point and the Bézier lines, and clears the selection.
        /// </summary>
        private void ResetMask()
        {
            // Elements are removed before the collections are replaced, since afterwards nothing
            // would reference them for removal.
            foreach (var child in m_uiDictionary)
            {
                m_Canvas.Children.Remove(child.Value);
            }
            foreach (var dot in m_anchorPoints)
            {
                m_Canvas.Children.Remove(dot.Thumb);
            }
            m_anchorPoints = new List<AnchorPoint>();

            m_Canvas.Children.Remove(m_LineLeft);
            m_Canvas.Children.Remove(m_LineRight);
            m_Canvas.Children.Remove(m_LineUp);
            m_Canvas.Children.Remove(m_LineDown);
            m_Canvas.Children.Remove(m_LineLeftPolygon);
            m_Canvas.Children.Remove(m_LineUpPolygon);
            m_Canvas.Children.Remove(m_LineDownPolygon);
            m_Canvas.Children.Remove(m_LineRightPolygon);
            m_Canvas.Children.Remove(m_centerPolygon);
            m_uiDictionary = new Dictionary<string, UIElement>();

            SetBezierLineVisibility(false);
            m_currentBorder.Visibility = Visibility.Collapsed;
            m_currentBezierBorder.Visibility = Visibility.Collapsed;
            m_BlendBorder.Visibility = Visibility.Collapsed;
            m_BlendPoint.IsVisibility = false;
            // Clearing the selection stops later handlers from acting on an element that is no
            // longer on the canvas.
            m_currentSeletedUIelement = null;
        }

        #endregion
    }
}
