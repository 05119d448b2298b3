/*
 * Code-behind for a zoomable mask-editing page for a projector or an FMP output. The constructor
 * creates the view model first, binds it, and wires mouse handlers on the canvas. It then puts the
 * helper shapes on the canvas: the blend and adjustment borders, the bezier control thumbs and
 * their guide lines, all hidden except the bezier border. SetObjectId must be called afterwards.
 * It reads the object's resolution, orientation and mask data, sizes the grids around the canvas,
 * clears an earlier load through ResetMask, and rebuilds the line mask and each stored shape.
 * Scale, FlipAngle, FlipX and FlipY on the view model are reached only through Utilities helpers
 * that take the member name as a string.
 */
using GarvoLio.Enumeration;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Wpf.Ui.Controls;
using System.Linq;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimMaskingAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Typed as object, so the page uses it only through the name-based Utilities helpers; if
        /// it is still null after CreateViewModel, the constructor logs the error and returns
        /// before InitializeComponent.
        /// </summary>
        public object? m_ViewModel;

        /// <summary>
        /// Set by SetObjectId from the object's stored mask history; it stays null for objects that
        /// are neither projectors nor FMP outputs, and then no line mask or shapes are loaded.
        /// </summary>
        private MaskAdjustData? _maskAdjustData;

        /// <summary>
        /// メインキャンバス
        /// </summary>
        public ZoomCanvas m_Canvas;

        /// <summary>
        /// 全領域の操作が可能ならtrue
        /// </summary>
        public bool isAllEnable = false;

        /// <summary>
        /// ImageMaskの初期のイメージ
        /// </summary>
#pragma warning disable CS8618
        public Image m_DefaultImage;
#pragma warning restore CS8618
        /// <summary>
        /// Recorded by SetObjectId for the object whose masks are being edited.
        /// </summary>
        private string _objectId = "";

        /// <summary>
        /// UIElementのkeyはTag情報を記録する
        /// </summary>
        private Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();

        /// <summary>
        /// 初期化完了フラグ
        /// </summary>
        private bool m_IsInit = false;

        /// <summary>
        /// キーボード操作中のフラグ
        /// </summary>
        private bool m_IskeyboradMove = false;

        /// <summary>
        /// ポジション操作中の頂点
        /// </summary>
        private Point m_CurrentPolygonPoint = new Point();

        /// <summary>
        /// ブレンド領域のサイズを拡大しないための変数
        /// (ブレンド領域は最大FMP解像度以外の変更可能な解像度(4K)のサイズまで)
        /// </summary>
        private double m_BlendMaxHeight = 0;
        /// <summary>
        /// Starts at 0 together with m_BlendMaxHeight.
        /// </summary>
        private double m_BlendMaxWidth = 0;
        /// <summary>
        /// Cleared to null by ResetMask, so nothing stays selected once the mask is rebuilt.
        /// </summary>
        private FrameworkElement? m_currentSeletedUIelement = null;

        /// <summary>
        /// 10x10 anchor for the blend region; its thumb is added last in the constructor, so it is
        /// drawn above the other helpers, and it starts hidden.
        /// </summary>
        private AnchorPoint m_BlendPoint = new AnchorPoint { Width = 10, Height = 10 };
        /// <summary>
        /// ブレンドのベジエ制御点用アンカーポイント
        /// </summary>
        private AnchorPoint m_BezierPoint1 = new AnchorPoint { IsBezierPoint = true, Width = 10, Height = 10 };
        /// <summary>
        /// Wired to exactly the same thumb handlers as m_BezierPoint1.
        /// </summary>
        private AnchorPoint m_BezierPoint2 = new AnchorPoint { IsBezierPoint = true, Width = 10, Height = 10 };
        /// <summary>
        /// ブレンドのベジエ制御線
        /// </summary>
        private Line m_BezierLine1 = new Line();
        /// <summary>
        /// The constructor replaces both guide lines with new ones whose thickness is scaled, so
        /// these initial instances are never added to the canvas.
        /// </summary>
        private Line m_BezierLine2 = new Line();

        /// <summary>
        /// 選択中のポリゴン
        /// </summary>
        public CubicBezierPolygon? m_currentpolygon;

        /// <summary>
        /// 選択中のアンカーポイント
        /// </summary>
        private AnchorPoint? m_currentAnchorPoint;

        /// <summary>
        /// 選択中のイメージ
        /// </summary>
        private Image? m_currentImage;

        /// <summary>
        /// 選択中の楕円
        /// </summary>
        private Ellipse? m_currentellipse;

        #region maskpolygon

        /// <summary>
        /// ブレンド領域（枠線のみ→中身透過）のポリゴン
        /// </summary>
        private Rectangle m_BlendBorder = new Rectangle();

        /// <summary>
        /// Line-mask polygons for the four edges; ResetMask takes them off the canvas along with
        /// the four Line fields below.
        /// </summary>
        private Polygon m_LineLeftPolygon = new Polygon();
        private Polygon m_LineRightPolygon = new Polygon();
        private Polygon m_LineUpPolygon = new Polygon();
        private Polygon m_LineDownPolygon = new Polygon();
        /// <summary>
        /// SetObjectId treats m_LineLeft being on the canvas as the sign that a mask was already
        /// loaded and must be cleared first.
        /// </summary>
        public Line m_LineLeft = new Line();
        public Line m_LineRight = new Line();
        public Line m_LineUp = new Line();
        public Line m_LineDown = new Line();

        /// <summary>
        /// マスクに追加する図形（多角形）の制御点の最大値
        /// </summary>
        private int m_polygonMaxCount = 20;
        /// <summary>
        /// Three points is the fewest that enclose an area.
        /// </summary>
        private int m_polygonMinCount = 3;

        /// <summary>
        /// ライン調整ポリゴンの外枠制御用rect
        /// </summary>
        private Rectangle m_currentBorder = new Rectangle();

        /// <summary>
        /// ベジエ曲線制御枠
        /// </summary>
        private CubicBezierPolygon m_currentBezierBorder = new CubicBezierPolygon();

        /// <summary>
        /// ライン調整ポリゴンの枠線の太さ
        /// </summary>
        private double m_borderThickness = 2.0;

        /// <summary>
        /// Stroke brush shared by the blend border, the bezier border and both bezier guide lines.
        /// </summary>
        private SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(0x03, 0xa5, 0xd9));
        private SolidColorBrush m_FillColorBrush = System.Windows.Media.Brushes.Black;
        /// <summary>
        /// Also used as the canvas background in the constructor.
        /// </summary>
        private SolidColorBrush m_InvertColorBrush = System.Windows.Media.Brushes.White;

        /// <summary>
        /// SetObjectId dereferences this with the null-forgiving operator, so it must already hold
        /// a value from a projector or FMP output passed in this call or an earlier one.
        /// </summary>
        private Resolution? _resolutionInfo;

        #endregion maskpolygon

        /// <summary>
        /// Anchors whose thumbs sit on the canvas; ResetMask removes each thumb and swaps in a new
        /// empty list.
        /// </summary>
        private List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();
        /// <summary>
        /// Order matters: DataContext and the Scale read both need the view model, and
        /// InitializeComponent must run before _canvas exists.
        /// </summary>
        public Fmp3DSimMaskingAdjustPanel()
        {
            // ViewModelの作成
            CreateViewModel();
            // The exception is thrown and caught locally only to send a formatted message through
            // LogUtils.Error; after the early return the page has no XAML content and m_Canvas
            // stays unassigned.
            try
            {
                if (this.m_ViewModel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_ViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            DataContext = m_ViewModel;
            InitializeComponent();
            // スケール取得
            double scale = (double)LorviZa.Utilities.Utilities.GetFieldValueByName(this.m_ViewModel, "Scale");

            // m_Canvas and _canvas refer to the same element; the rest of the page uses both
            // names.
            m_Canvas = _canvas;
            // Canvasに対するイベント登録はここで行う
            m_Canvas.MouseDown += PanAndZoomCanvas_MouseDown;
            m_Canvas.MouseLeftButtonUp += PanAndZoomCanvas_LeftMouseUp;
            m_Canvas.MouseMove += PanAndZoomCanvas_MouseMove;

            m_Canvas.Background = m_InvertColorBrush;
            this.AddPanAndZoomCanvasContentMenu(m_Canvas);

            // Not hit-testable, so clicks inside the blend outline reach the shapes beneath it.
            m_BlendBorder.IsHitTestVisible = false;
            m_BlendBorder.Tag = string.Empty;

            // 外枠のフレーム設定
            m_BlendBorder.Fill = Brushes.Transparent;
            // Thickness is divided by the current scale so the line keeps about the same on-screen
            // width; for example, at scale 0.5 a 2.0 border becomes 4 canvas units.
            m_BlendBorder.StrokeThickness = m_borderThickness / scale;
            m_BlendBorder.Stroke = m_BorderColorBrush;

            // 調整領域
            m_currentBorder.Tag = string.Empty;
            m_currentBorder.IsHitTestVisible = false;
            m_currentBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;

            m_currentBezierBorder.Tag = string.Empty;
            // Strokeの初期値
            m_currentBezierBorder.Stroke = m_BorderColorBrush;
            // Thicknessの初期値
            m_currentBezierBorder.StrokeThickness = m_borderThickness;
            m_currentBezierBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;
            m_currentBezierBorder.MouseRightButtonDown += BezierBorder_MouseRightButtonDown;
            m_currentBezierBorder.MouseMove += BezierBorder_MouseMove;
            m_currentBezierBorder.MouseUp += BezierBorder_MouseUp;
            AddContentMenu(m_currentBezierBorder);

            // Order of addition sets drawing order: later children draw over earlier ones, so the
            // adjustment border sits above the bezier border, which sits above the blend border.
            this.m_Canvas.Children.Add(m_BlendBorder);
            this.m_Canvas.Children.Add(m_currentBezierBorder);
            this.m_Canvas.Children.Add(m_currentBorder);

            // Line調整のためにアンカーポイントを追加
            m_BlendPoint.Draw();
            m_BezierPoint1.Draw();
            m_BezierPoint2.Draw();

            // PreviewMouseLeftButtonDown tunnels, so these handlers run before the Thumb handles
            // the press itself to start dragging.
            m_BezierPoint1.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            m_BezierPoint1.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BezierPoint1.Thumb.DragDelta += BezierThumb_DragDelta;
            m_BezierPoint1.Thumb.DragCompleted += BezierThumb_DragCompleted;
            m_BezierPoint2.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            m_BezierPoint2.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BezierPoint2.Thumb.DragDelta += BezierThumb_DragDelta;
            m_BezierPoint2.Thumb.DragCompleted += BezierThumb_DragCompleted;

            // The blend thumb has its own press and drag handlers but shares the bezier thumbs'
            // MouseMove handler.
            m_BlendPoint.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            m_BlendPoint.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BlendPoint.Thumb.DragDelta += BlendThumb_DragDelta;
            m_BlendPoint.Thumb.DragCompleted += BlendThumb_DragCompleted;
            m_BezierLine1 = new Line { StrokeThickness = m_borderThickness / scale, Stroke = m_BorderColorBrush };
            m_BezierLine2 = new Line { StrokeThickness = m_borderThickness / scale, Stroke = m_BorderColorBrush };
            // Guide lines are added before the thumbs so the thumbs draw on top and stay
            // clickable.
            m_Canvas.Children.Add(m_BezierLine1);
            m_Canvas.Children.Add(m_BezierLine2);
            m_Canvas.Children.Add(m_BezierPoint1.Thumb);
            m_Canvas.Children.Add(m_BezierPoint2.Thumb);
            m_Canvas.Children.Add(m_BlendPoint.Thumb);
            // Only the bezier border starts visible; every other helper waits until something is
            // selected.
            m_BlendPoint.IsVisibility = false;
            m_currentBorder.Visibility = Visibility.Hidden;
            m_currentBezierBorder.Visibility = Visibility.Visible;
            m_BlendBorder.Visibility = Visibility.Hidden;
            m_BezierPoint1.IsVisibility = false;
            m_BezierPoint2.IsVisibility = false;
            m_BezierLine1.Visibility = Visibility.Hidden;
            m_BezierLine2.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// objectIdからGrid、Canvasサイズ、Object情報の設定
        /// </summary>
        /// <param name="objectId"></param>
        public void SetObjectId(string objectId)
        {
            _objectId = objectId;
            // The object is looked up by id; types other than ProjectorObject and FmpOutput fall
            // through and leave the resolution and mask data as they were.
            BaseObject? obj = IIAController.Controller.MasterDataManager.Default.GetObject(objectId);
            if (obj is ProjectorObject)
            {
                // 投写機解像度取得
                ProjectorObject? projector = obj as ProjectorObject;
                if (projector != null)
                {
                    _resolutionInfo = new Resolution();
                    // Resolution values are cast to int for the Resolution fields.
                    _resolutionInfo.Width = (int)projector.ProjectorInfo.ResolutionWidth;
                    _resolutionInfo.Height = (int)projector.ProjectorInfo.ResolutionHeight;
                    // Orientation maps to FlipAngle as FRONT 0, REAR 180, CEILING 90, CEILING_REAR
                    // 270; any other value leaves FlipAngle unchanged.
                    if (projector.ProjectorInfo.ImageDirection == ImageDirectionTypes.FRONT)
                    {
                        LorviZa.Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipAngle", 0);
                    }
                    else if (projector.ProjectorInfo.ImageDirection == ImageDirectionTypes.REAR)
                    {
                        LorviZa.Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipAngle", 180);
                    }
                    else if (projector.ProjectorInfo.ImageDirection == ImageDirectionTypes.CEILING)
                    {
                        LorviZa.Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipAngle", 90);
                    }
                    else if (projector.ProjectorInfo.ImageDirection == ImageDirectionTypes.CEILING_REAR)
                    {
                        LorviZa.Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipAngle", 270);
                    }
                    // Takes the first adjust entry of the history item at MaskSaveInIndex; the
                    // cast throws InvalidCastException if that entry is not MaskAdjustData.
                    _maskAdjustData = (MaskAdjustData)projector.AdjustInfo.MaskBmpHistoryList[projector.AdjustInfo.MaskSaveInIndex].AdjustDataList[0];
                }
            }
            else if (obj is FmpOutput)
            {
                FmpOutput? fmpOutput = obj as FmpOutput;
                if (fmpOutput != null)
                {
                    _resolutionInfo = fmpOutput.FmpInfo.ResolutionInfo;
                    if (fmpOutput.FmpInfo.ImageDirection == ImageDirectionTypes.FRONT)
                    {
                        LorviZa.Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipAngle", 0);
                    }
                    else if (fmpOutput.FmpInfo.ImageDirection == ImageDirectionTypes.REAR)
                    {
                        LorviZa.Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipAngle", 180);
                    }
                    else if (fmpOutput.FmpInfo.ImageDirection == ImageDirectionTypes.CEILING)
                    {
                        LorviZa.Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipAngle", 90);
                    }
                    else if (fmpOutput.FmpInfo.ImageDirection == ImageDirectionTypes.CEILING_REAR)
                    {
                        LorviZa.Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipAngle", 270);
                    }
                    // For FMP outputs the mask comes from the first adjust-info entry's
                    // MaskHistory, again cast from its first AdjustDataList item.
                    _maskAdjustData = (MaskAdjustData)fmpOutput.FmpAdjustInfoList.ElementAt(0).MaskHistory.AdjustDataList[0];
                }
            }
            // UI作成
            double ImageMargin;
            // Either dimension reaching full HD picks the larger margin: 1920x1200 gives 400 and a
            // 2720x2000 grid, while 1280x720 gives 200 and a 1680x1120 grid.
            if (_resolutionInfo!.Width >= 1920 || _resolutionInfo.Height >= 1080)
            {
                ImageMargin = 400;
            }
            else
            {
                ImageMargin = 200;
            }
            gridViewbox.Width = _resolutionInfo.Width + ImageMargin * 2;
            gridViewbox.Height = _resolutionInfo.Height + ImageMargin * 2;
            gridContainer.Width = _resolutionInfo.Width + ImageMargin * 2;
            gridContainer.Height = _resolutionInfo.Height + ImageMargin * 2;
            gridContainerBorder.Width = _resolutionInfo.Width + ImageMargin * 2;
            gridContainerBorder.Height = _resolutionInfo.Height + ImageMargin * 2;
            // Both sides come from the container width, making a square; for a 2720-wide container
            // that is 2720 / 32 = 85.
            gridOutSideBorder.Width = gridContainerBorder.Width / 32;
            gridOutSideBorder.Height = gridContainerBorder.Width / 32;
            // The canvas matches the output resolution exactly, and the margin centres it inside
            // the larger grid.
            _canvas.Width = _resolutionInfo.Width;
            _canvas.Height = _resolutionInfo.Height;
            _canvas.Margin = new Thickness(ImageMargin);
            _canvasBorder.Width = _resolutionInfo.Width;
            _canvasBorder.Height = _resolutionInfo.Height;
            // Clears shapes from an earlier SetObjectId call so a reload does not stack
            // duplicates; on the first call the line is not on the canvas yet.
            if (_canvas.Children.Contains(m_LineLeft))
            {
                this.ResetMask();
            }
            if (_maskAdjustData != null)
            {
                if (_maskAdjustData.IsInitLine == true)
                {
                    // When both stored second points are still at the origin (0,0), the line mask
                    // was never set up, so a default one is created instead of reloading it.
                    if (_maskAdjustData.LineRightPoint2 == new System.Drawing.Point() && _maskAdjustData.LineLowerPoint2 == new System.Drawing.Point())
                    {
                        this.InitLineMask();
                    }
                    else
                    {
                        this.ReloadLineMask(_maskAdjustData);
                    }

                    // Shapes load in MaskList order: the entry whose guid is "Default" is the base
                    // bitmap, types 1, 2 and 3 are polygon, ellipse and image, and any other type
                    // is skipped.
                    foreach (MaskDataModel model in _maskAdjustData.MaskList)
                    {
                        if ("Default".Equals(model.guid))
                        {
                            // マスクはTIFF形式で出力
                            BitmapImage bitmap = new BitmapImage();
                            // If the stored file is absent, the Default image is skipped without
                            // an error.
                            if (File.Exists(ProjectManager.GetInstance().GetObjectSpace(obj) + model.filepath))
                            {
                                ProjectManager.GetInstance().GetObjectSpace(obj);
                                bitmap.BeginInit();
                                // OnLoad decodes the whole image during EndInit, so the stream can
                                // be disposed when the using block ends, and Freeze makes the
                                // bitmap read-only and usable across threads.
                                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                                using (Stream stream = new MemoryStream(File.ReadAllBytes(ProjectManager.GetInstance().GetObjectSpace(obj) + model.filepath)))
                                {
                                    bitmap.StreamSource = stream;
                                    bitmap.EndInit();
                                    bitmap.Freeze();
                                }
                                AddDefaultImage(bitmap, model.guid, model.zIndex, model.isEnable);
                            }
                        }
                        else if (model.type == 1)
                        {
                            // Both point collections are passed with the null-forgiving operator,
                            // so a stored polygon is expected to carry them.
                            LoadAddPolygon(model.isEnable, model.guid, model.zIndex, model.isInvert, model.isGradation, model.gradationValue, model.PointCollection!, model.ContrlPointCollection!, model.left, model.top);
                        }
                        else if (model.type == 2)
                        {
                            LoadAddEllipse(model.isEnable, model.guid, model.zIndex, model.isInvert, model.isGradation, model.gradationValue, model.width, model.height, model.left, model.top);
                        }
                        else if (model.type == 3)
                        {
                            // The full path is built from the object space plus the stored
                            // relative path and passed on without an existence check.
                            string path = ProjectManager.GetInstance().GetObjectSpace(obj) + model.filepath;
                            LoadAddImage(model.isEnable, path, model.guid, model.zIndex, model.isInvert, model.width, model.height, model.left, model.top);
                        }
                    }
                }
                else
                {
                    // When IsInitLine is false, a default line mask is created and the stored
                    // MaskList is not loaded.
                    this.InitLineMask();
                }
                LorviZa.Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipX", _maskAdjustData.MaskSetting.FlipX);
                LorviZa.Utilities.Utilities.SetFieldValueByName(m_ViewModel, "FlipY", _maskAdjustData.MaskSetting.FlipY);
                // Line enable is applied only after the line mask exists, so the flag acts on the
                // shapes just built.
                SetMaskEnable("Line", _maskAdjustData.IsLineEnable);
            }
            // Scale is replaced with the project-wide value before ResetScale; stroke widths set
            // in the constructor keep the scale that was current then.
            LorviZa.Utilities.Utilities.SetFieldValueByName(m_ViewModel, "Scale", ProjectManager.GetInstance().ManualProjectorAdjustScale);
            this.ResetScale();
        }

        /// <summary>
        /// マスクをリセットして、ラインマスクを描画する
        /// </summary>
        private void ResetMask()
        {
            // マスク情報を初期化
            foreach (var kvp in m_uiDictionary)
            {
                // Removes every shape registered under its Tag and every anchor thumb; both
                // collections are then replaced with new empty instances rather than cleared in
                // place.
                m_Canvas.Children.Remove(kvp.Value);
            }
            foreach (var point in m_anchorPoints)
            {
                m_Canvas.Children.Remove(point.Thumb);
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

            m_uiDictionary = new Dictionary<string, UIElement>();
            // Helpers are collapsed, not hidden, so even the bezier border that the constructor
            // made visible takes no layout space until a new selection shows it.
            SetBezierLineVisibility(false);
            m_currentBorder.Visibility = Visibility.Collapsed;
            m_currentBezierBorder.Visibility = Visibility.Collapsed;
            m_BlendBorder.Visibility = Visibility.Collapsed;
            m_BlendPoint.IsVisibility = false;
            m_currentSeletedUIelement = null;

        }
    }
}
