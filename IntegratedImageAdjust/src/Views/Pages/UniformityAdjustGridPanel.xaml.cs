/*
 * Lets the user place elliptical colour-correction zones over a projector panel drawn as a grid of
 * cells, composites them into one bitmap and sends one sampled colour per grid point to the view
 * model. SetObjectId sizes the panel through InitPanel and rebuilds the zones from the level's
 * first history entry. Drag handlers move or resize a zone's ellipse, frames and handles live, and
 * on release write the rectangles back to the selected model. BlendColors then rasterises the base
 * layer and every visible zone into _blendBitmap and its copy _sendBitmap, which
 * SendUniformityData samples, so BlendColors must run before any send.
 */
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Enumeration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Color = System.Windows.Media.Color;
using Image = System.Windows.Controls.Image;
using PixelFormat = System.Windows.Media.PixelFormat;
using PixelFormats = System.Windows.Media.PixelFormats;
using Rectangle = System.Windows.Shapes.Rectangle;
using Stretch = System.Windows.Media.Stretch;
using CoreUtilities = LorviZa.Utilities;
using System.Numerics;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// UniformityAdjustGridPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class UniformityAdjustGridPanel
    {
        #region Private Field
        // Z軸の値
        // 後端クロスポイント
        private const int ZINDEX_BLEND_POINT = 1000;

        // 透視変換用AnchorPoint
        private const int ZINDEX_THUMB = 999;

        // Blend枠
        private const int ZINDEX_BLEND_BORDER = 998;

        // スクエア編集枠(選択されてる画像)
        private const int ZINDEX_CURRENT_BORDER = 997;
        /// <summary>
        /// Cap applied before computing 1/(1-v) so a fully dark channel (v = 1) never divides by
        /// zero; 0.9999 bounds the factor at 10000.
        /// </summary>
        private const float UNIF_LIMIT = 0.9999f;
        /// <summary>
        /// Pixel size assumed by the flat index maths in the hotspot pass; it matches Bgra32, so
        /// the blend bitmap must stay a 32-bit format.
        /// </summary>
        private const int BYTES_PER_PIXEL = 4;
        /// <summary>
        /// Id of the object being shown. It stays empty until the first SetObjectId call, which
        /// compares it with the new id to decide whether the view model must reload.
        /// </summary>
        private string _objectId = "";
        /// <summary>
        /// Set by InitPanel from the display device. It picks the neutral colour (255 or 127), the
        /// blend formula in BlendColors, how InitDefaultImage decodes received data, and whether
        /// SendUniformityData sends a clipped sub-area or the whole device table.
        /// </summary>
        private bool _isDLP = true;
        /// <summary>
        /// Cell counts of the panel on each axis. These start values are replaced by InitPanel,
        /// which derives them from the projector resolution and the cell size.
        /// </summary>
        private int _horCellCount = 30;
        private int _verCellCount = 19;
        /// <summary>
        /// Margin round the panel, in cells. Multiplied by the cell size it is the offset
        /// subtracted everywhere to turn container coordinates into panel coordinates, e.g. 15
        /// cells of 64 pixels gives 960.
        /// </summary>
        private int _horOffsetCellCount = 15;
        private int _verOffsetCellCount = 10;
        /// <summary>
        /// Horizontal wheel message, handled in HwndHook because WPF raises no routed event for
        /// tilt-wheel scrolling.
        /// </summary>
        private const int WM_MOUSEHWHEEL = 0x020E;
        private UniformityAdjustGridPanelViewModel m_ViewModel;
        /// <summary>
        /// Zone data for the current level, taken from the first history entry by SetObjectId and
        /// ChangeAdjustmentLevel. SetUniformityOnOff and InitDefaultImage read it without a null
        /// check, so one of those two must have set it first.
        /// </summary>
        private UniformityAdjustData _uniformityAdjustData;
        private ProjectorObject _projectorObject;
        /// <summary>
        /// Projector resolution as reported by the device; _resolutionPanel below is the same size
        /// rounded up to whole cells, and it is the panel size that the canvas, blending and
        /// sending code use.
        /// </summary>
        private Resolution _resolutionInfo;
        private Resolution _resolutionPanel;
        /// <summary>
        /// Neutral byte written into unused pixels and passed to the soft-edge renderer: 255 on the
        /// multiply path and 127 on the grey path.
        /// </summary>
        private int _defaultColor;
        /// <summary>
        /// Quarter-resolution base image shown by _defaultImage; BlendColors stretches it to panel
        /// size when it builds the composite.
        /// </summary>
        private WriteableBitmap _defaultBitmap = null;
        /// <summary>
        /// Composite of the base layer and all visible zones over the whole container, margins
        /// included. It is shown by _blendImage and rebuilt in place by BlendColors.
        /// </summary>
        private WriteableBitmap _blendBitmap = null;
        /// <summary>
        /// Copy of _blendBitmap taken in BlendColors before the hotspot pass. SendUniformityData
        /// reads only this bitmap, so it is null until BlendColors has run once.
        /// </summary>
        private WriteableBitmap _sendBitmap = null;
        /// <summary>
        /// Cell size in container pixels, taken from the projector's step sizes. Most index maths
        /// casts it to int, so any fraction is dropped there.
        /// </summary>
        private double _cellWidth;
        private double _cellHeight;
        private bool _isShowCursor = false;

        /// <summary>
        /// Level passed to the view model when reading data and stored in flexibleParam for sends:
        /// 0 on the multiply path, the history index plus one on the grey path, or whatever value
        /// ChangeAdjustmentLevel receives.
        /// </summary>
        private int _adjustmentLevel;

        /// <summary>
        /// Largest signed correction step on the grey path; the decode in InitDefaultImage and the
        /// encode in SendUniformityData both scale by it, so a byte of 255 corresponds to +max and
        /// 0 to −max.
        /// </summary>
        private int _correctionMax;
        /// <summary>
        /// Only the value 1 enables CalcChromaOnlyHotspot. SetObjectId loads it from the saved
        /// data, and it can also be set through the property.
        /// </summary>
        private int _flexibleCorrectionMode = 0;
        public int FlexibleCorrectionMode { get { return _flexibleCorrectionMode; } set { _flexibleCorrectionMode = value; } }
        /// <summary>
        /// Maps each zone guid to its canvas element: "Default" to _defaultImage and every other
        /// key to an Ellipse. BlendColors composites the zones in this dictionary's enumeration
        /// order, and Add throws on a guid already present.
        /// </summary>
        private Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();
        /// <summary>
        /// Corner handles of every zone, four per zone, each tagged with its zone guid. Handlers
        /// find the handle that fired by matching its Key against the Thumb's DataContext.
        /// </summary>
        private List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();
        /// <summary>
        /// Parameters sent with every colour upload. InitPanel fills the device table size and
        /// level, ChangeAdjustmentLevel updates the level, and SendUniformityData sets the store
        /// flag on each call.
        /// </summary>
        private RmiaUniformitySendParam flexibleParam;

        /// <summary>
        /// Grid-point origin and size of the area uploaded by the last SendUniformityData call,
        /// counted in panel grid points.
        /// </summary>
        private RmiaRect changeArea;

        /// <summary>
        /// Colour buffer with two uses: InitDefaultImage fills it from the view model, and
        /// SendUniformityData replaces it with a new array sized to each upload.
        /// </summary>
        private RmiaColorFloatRGB[] pColorRGB = null;
        /// <summary>
        /// Effective rectangle of the selected zone as last sent. Later sends cover its union with
        /// the new rectangle so cells the zone has left are recomputed too; Rect.Union with the
        /// initial Empty value yields the other rectangle unchanged.
        /// </summary>
        private Rect _lastPosRect = Rect.Empty;
        // Canvas
        private ZoomCanvas m_Canvas;

        // 現在選択してるAnchorPoint
        private AnchorPoint m_currentAnchorPoint = null;

        // 現在選択してるFrameworkElement
        private FrameworkElement m_currentSeletedUIelement = null;

        // 現在選択してる画像の枠
        private Rectangle m_currentBorder = new Rectangle();
        /// <summary>
        /// Frame thickness in screen pixels; every use divides it by the zoom so the frame looks
        /// equally thick at any scale.
        /// </summary>
        private double m_borderThickness = 1;
        private SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(3, 165, 217));

        // 現在選択してるモデル
        private UniformityModel m_currentUniformityModel = null;

        // 後端クロスポイント
        private AnchorPoint m_BlendPoint = new AnchorPoint() { Width = 10, Height = 10 };

        // 後端クロスポイント枠
        private Rectangle m_BlendBorder = new Rectangle();

        // 現在選択してるアンダイ
        private Ellipse m_currentellipse = null;

        /// <summary>
        /// Window source that carries the message hook, kept so Page_Unloaded can remove the same
        /// hook it added.
        /// </summary>
        private HwndSource _hwndSource;

        // 補正ユーティリティ
        private UniformityUtility uniformityUtility = new UniformityUtility();
        private OpencvUtilController opencvUtilController = new OpencvUtilController();
        #endregion

        public UniformityAdjustGridPanel()
        {
            // The view model becomes the DataContext before InitializeComponent runs, so XAML
            // bindings resolve against it from the start.
            m_ViewModel = new UniformityAdjustGridPanelViewModel();
            DataContext = m_ViewModel;
            InitializeComponent();
            #region Canvas初期化

            // m_Canvas is the XAML gridContainer itself, so sizing gridContainer in SetObjectId
            // also sets the bounds used for clamping and the size of the blend bitmap.
            m_Canvas = gridContainer;

            m_Canvas.MouseDown += PanAndZoomCanvas_MouseDown;
            m_Canvas.MouseLeftButtonUp += PanAndZoomCanvas_LeftMouseUp;
            m_Canvas.MouseMove += PanAndZoomCanvas_MouseMove;
            m_Canvas.MouseLeave += PanAndZoomCanvas_MouseLeave;

            // Frames never take hits, so clicks pass through them to the ellipse below and still
            // start a drag.
            m_BlendBorder.IsHitTestVisible = false;
            m_BlendBorder.Tag = string.Empty;
            m_BlendBorder.Fill = Brushes.Transparent;
            m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            m_BlendBorder.Stroke = m_BorderColorBrush;

            m_currentBorder.Tag = string.Empty;
            m_currentBorder.IsHitTestVisible = false;

            // ブレンド枠を最初にCanvasに追加しておく
            m_Canvas.Children.Add(m_BlendBorder);
            m_Canvas.Children.Add(m_currentBorder);

            #endregion

            #region サムネイル初期化
            m_BlendPoint.Draw();
            // The blend handle gets its own drag handlers, which resize the outer rectangle,
            // rather than the corner handlers used by the zone handles; the shared mouse-down
            // handler records it as the selected element.
            m_BlendPoint.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            m_BlendPoint.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BlendPoint.Thumb.DragDelta += BlendThumb_DragDelta;
            m_BlendPoint.Thumb.DragCompleted += BlendThumb_DragCompleted;

            m_Canvas.Children.Add(m_BlendPoint.Thumb);

            // Stays hidden until a zone with soft edges is selected.
            m_BlendPoint.IsVisibility = false;

            m_currentBorder.Visibility = Visibility.Hidden;
            m_BlendBorder.Visibility = Visibility.Hidden;
            #endregion

            // The tag matches the "Default" key used in m_uiDictionary and in the saved zone list.
            _defaultImage.Tag = "Default";

        }

        #region BezierThumbのDrag時の処理

        /// <summary>
        /// BlendThumbのDrag時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BezierThumb_MouseMove(object sender, MouseEventArgs e)
        {
            // Shows a hand cursor while the pointer is over the blend handle.
            Mouse.SetCursor(Cursors.Hand);
        }

        /// <summary>
        /// BlendThumbのDragDelta
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BlendThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Reads the selected model, so a zone must be selected before this handle is dragged;
            // with no model this line throws.
            double ow = m_currentUniformityModel.CenterRect.Width;
            double oh = m_currentUniformityModel.CenterRect.Height;
            // Only horizontal drag is used, and height follows the inner aspect ratio so the outer
            // ellipse keeps the inner's shape; e.g. inner 800x400 and a drag of 10 shrinks the
            // outer by 20 wide and 10 high.
            double dstw = m_BlendBorder.Width - e.HorizontalChange * 2;
            double dsth = m_BlendBorder.Height - e.HorizontalChange * 2 * oh / ow;
            // Left moves by the full change while the width drops by twice it, so the centre stays
            // put, e.g. left 20 and width 960 become 30 and 940 after a drag of 10, both centred
            // on 500.
            double dstleft = m_BlendPoint.X + e.HorizontalChange;
            double dsttop = m_BlendPoint.Y + e.HorizontalChange * oh / ow;
            // The outer rectangle may not become smaller than the inner one nor move past the top
            // left of the canvas.
            if (dstw >= ow && dsth >= oh && dstleft >= 0 && dsttop >= 0)
            {
                m_BlendPoint.X = dstleft;
                m_BlendPoint.Y = dsttop;
                m_BlendPoint.Move();

                m_BlendBorder.Width = dstw;
                m_BlendBorder.Height = dsth;
                Canvas.SetLeft(m_BlendBorder, m_BlendPoint.X);
                Canvas.SetTop(m_BlendBorder, m_BlendPoint.Y);

                var rect = new Rect(dstleft, dsttop, dstw, dsth);
                // Only the model's outer rectangle changes during the drag; the ellipse and its
                // fill are regenerated once in BlendThumb_DragCompleted.
                m_currentUniformityModel.GradationRect = rect;
            }
        }

        /// <summary>
        /// BlendThumbのDragCompleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BlendThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // EllipseBlend moves the ellipse to the new outer rectangle, stores the new
            // inner-to-outer width ratio and rebuilds the gradient fill, which BlendColors then
            // rasterises before the send.
            EllipseBlend(m_currentellipse, m_currentUniformityModel, true);
            BlendColors();
            // Sends the union of the old and new area so cells that the zone has just left are
            // also refreshed.
            var storeRect = Rect.Union(_lastPosRect, m_currentUniformityModel.GradationRect);
            SendUniformityData(storeRect, true);
            _lastPosRect = m_currentUniformityModel.GradationRect;
        }

        #endregion
        #region Canvas管理

        /// <summary>
        /// Canvasのマウスダウン時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanAndZoomCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                // The initial mouse position is mapped back through the canvas transform so it is
                // held in untransformed canvas coordinates.
                m_Canvas.InitialMousePosition = m_Canvas.MTransform.Inverse.Transform(e.GetPosition(this));
            }

            // Zones have opacity 0 but stay hit-testable, so a click on a zone arrives here with
            // the ellipse as source; elements that are not direct canvas children never start a
            // drag.
            if (e.ChangedButton == MouseButton.Left && m_Canvas.Children.Contains((UIElement)e.Source))
            {
                m_Canvas.SelectedElement = (UIElement)e.Source;
                var p = Mouse.GetPosition(this);

                // Mouse position is divided by the view scale so drag offsets are in canvas units
                // whatever the zoom.
                p.X = p.X / m_ViewModel.ScaleX;
                p.Y = p.Y / m_ViewModel.ScaleY;

                // PrePos holds the last mouse position in scaled units; MouseMove moves the
                // element by the difference from it and then replaces it.
                m_Canvas.PrePos = p;
                m_Canvas.Dragging = true;
            }
        }

        /// <summary>
        /// Canvasのマウスアップ時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanAndZoomCanvas_LeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Dragging ends on every release, but data is written back and sent only when
            // MouseMove actually moved something and set Moving.
            m_Canvas.Dragging = false;
            m_Canvas.SelectedElement = null;

            if (m_Canvas.Moving)
            {
                if (m_currentSeletedUIelement != null)
                {
                    // Width and height stay as they are in the model because a move never resizes;
                    // only the position is read back from the inner frame that moved with the
                    // ellipse.
                    var r = m_currentUniformityModel.CenterRect;
                    r.X = Canvas.GetLeft(m_currentBorder);
                    r.Y = Canvas.GetTop(m_currentBorder);
                    m_currentUniformityModel.CenterRect = r;

                    // ごうりゅう
                    var rb = m_currentUniformityModel.GradationRect;
                    // The blend handle was shifted by the same delta as the zone, so its position
                    // is the outer rectangle's new top-left.
                    rb.X = m_BlendPoint.X;
                    rb.Y = m_BlendPoint.Y;
                    m_currentUniformityModel.GradationRect = rb;

                    // The composite must be rebuilt before sending because SendUniformityData
                    // samples the copy that BlendColors makes.
                    BlendColors();
                    var storeRect = Rect.Union(_lastPosRect, m_currentUniformityModel.EffectiveRect);
                    SendUniformityData(storeRect, true);
                    _lastPosRect = m_currentUniformityModel.EffectiveRect;
                }

                m_Canvas.Moving = false;
            }
        }

        /// <summary>
        /// Canvasのマウスムーブ時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanAndZoomCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_Canvas.Dragging && e.LeftButton == MouseButtonState.Pressed)
            {
                // Same scaled coordinates as PrePos, so the difference is a drag distance in
                // canvas units whatever the zoom.
                var x = Mouse.GetPosition(this).X / m_ViewModel.ScaleX;
                var y = Mouse.GetPosition(this).Y / m_ViewModel.ScaleY;

                if (m_Canvas.SelectedElement != null && !(sender is Thumb))
                {
                    var left = Canvas.GetLeft(m_Canvas.SelectedElement);
                    var top = Canvas.GetTop(m_Canvas.SelectedElement);

                    double dstleft = 0;
                    double dsttop = 0;

                    // The view is rotated by FlipAngle, so the screen drag is turned back into
                    // canvas axes; e.g. at 90 degrees moving the mouse down moves the zone right.
                    switch (m_ViewModel.FlipAngle)
                    {
                        case 0:
                            dstleft = left + x - m_Canvas.PrePos.X;
                            dsttop = top + y - m_Canvas.PrePos.Y;
                            break;
                        case 90:
                            dstleft = left + y - m_Canvas.PrePos.Y;
                            dsttop = top - (x - m_Canvas.PrePos.X);
                            break;
                        case 180:
                            dstleft = left - (x - m_Canvas.PrePos.X);
                            dsttop = top - (y - m_Canvas.PrePos.Y);
                            break;
                        case 270:
                            dstleft = left - (y - m_Canvas.PrePos.Y);
                            dsttop = top + x - m_Canvas.PrePos.X;
                            break;
                        default:
                            dstleft = left + x - m_Canvas.PrePos.X;
                            dsttop = top + y - m_Canvas.PrePos.Y;
                            break;
                    }

                    // Clamping happens after the rotation so the limits apply in canvas axes; it
                    // uses the dragged element's own size, which for a zone with soft edges is the
                    // outer rectangle.
                    CheckIsOutSide((FrameworkElement)m_Canvas.SelectedElement, ref dstleft, ref dsttop);

                    m_Canvas.Moving = true;

                    // Only elements found in m_uiDictionary are moved; the handles, outer frame
                    // and selection frame are shifted by the same delta to stay attached.
                    var keys = m_uiDictionary.Where(q => q.Value == m_Canvas.SelectedElement).ToList();
                    if (keys.Count > 0)
                    {
                        var key = keys.FirstOrDefault().Key;

                        // Each handle keeps its offset from the element, e.g. a handle 800 right
                        // of a left edge at 100 stays 800 right when the left edge moves to 150.
                        foreach (AnchorPoint c in m_anchorPoints.Where(c => c.Tag == key).ToList())
                        {
                            c.X = dstleft + c.X - left;
                            c.Y = dsttop + c.Y - top;
                            c.Move();
                        }

                        var blend_dstleft = dstleft + m_BlendPoint.X - left;
                        var blend_dsttop = dsttop + m_BlendPoint.Y - top;
                        Canvas.SetLeft(m_BlendBorder, blend_dstleft);
                        Canvas.SetTop(m_BlendBorder, blend_dsttop);

                        m_BlendPoint.X = blend_dstleft;
                        m_BlendPoint.Y = blend_dsttop;
                        m_BlendPoint.Move();

                        // The inner frame keeps its offset too; when soft edges are on it lies
                        // inside the larger dragged ellipse, not on its edge.
                        var current_dstleft = dstleft + Canvas.GetLeft(m_currentBorder) - left;
                        var current_dsttop = dsttop + Canvas.GetTop(m_currentBorder) - top;
                        Canvas.SetLeft(m_currentBorder, current_dstleft);
                        Canvas.SetTop(m_currentBorder, current_dsttop);

                        Canvas.SetLeft(m_Canvas.SelectedElement, dstleft);
                        Canvas.SetTop(m_Canvas.SelectedElement, dsttop);
                        if (_isShowCursor)
                        {
                            // The cursor goes to the inner frame's centre, converted to panel
                            // coordinates.
                            Point centerPoint = GetCenterPoint(m_currentBorder);
                            m_ViewModel.SetCursor((int)centerPoint.X, (int)centerPoint.Y);
                        }
                    }
                }

                // PrePos moves on every event, so each step applies only the movement since the
                // previous one, including steps that were clamped at the canvas edge.
                m_Canvas.PrePos = new Point(x, y);
            }
        }

        /// <summary>
        /// Canvasのマウスがオンにある時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanAndZoomCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the canvas ends the drag and clears Moving, so a later button release does
            // not write positions back to the model or send.
            m_Canvas.Dragging = false;
            m_Canvas.SelectedElement = null;

            if (m_Canvas.Moving)
            {
                m_Canvas.Moving = false;
            }
        }

        /// <summary>
        /// Canvasのズームの処理
        /// </summary>
        /// <param name="frameworkElement"></param>
        /// <param name="dstleft"></param>
        /// <param name="dsttop"></param>
        private void CheckIsOutSide(FrameworkElement frameworkElement, ref double dstleft, ref double dsttop)
        {
            // Keeps the element wholly on the canvas; if it is bigger than the canvas the left or
            // top ends up negative.
            if (dstleft < 0)
            {
                dstleft = 0;
            }
            else if (dstleft + frameworkElement.Width > m_Canvas.Width)
            {
                // e.g. canvas 3840 wide, element 800 wide and requested left 3100 becomes 3040, so
                // the right edge sits exactly on the canvas edge.
                dstleft = m_Canvas.Width - frameworkElement.Width;
            }

            if (dsttop < 0)
            {
                dsttop = 0;
            }
            else if (dsttop + frameworkElement.Height > m_Canvas.Height)
            {
                dsttop = m_Canvas.Height - frameworkElement.Height;
            }
        }

        #endregion
        #region Public関数

        /// <summary>
        /// オブジェクトのIDを設定する
        /// </summary>
        public void SetObjectId(string objectId)
        {
            // The view model reloads only when switching from one object to another, not on first
            // assignment.
            if (!string.IsNullOrEmpty(_objectId) && _objectId != objectId)
            {
                // The view model is told to show data for the new object before the fields below
                // are replaced.
                m_ViewModel.UpdateShowData(objectId);
            }
            this._objectId = objectId;
            // The object is cast with as, so an object of any other type leaves _projectorObject
            // null and only the zoom is reset below.
            this._projectorObject = MasterDataManager.Default.GetObject(objectId) as ProjectorObject;

            if (_projectorObject != null)
            {
                _resolutionInfo = new Resolution();
                _resolutionInfo.Width = (int)_projectorObject.ProjectorInfo.ResolutionWidth;
                _resolutionInfo.Height = (int)_projectorObject.ProjectorInfo.ResolutionHeight;
                // InitPanel must run first because every size below depends on the cell size,
                // panel size and margin counts it sets.
                InitPanel();
                double horOffsetWidth = _horOffsetCellCount * _cellWidth;
                double verOffsetHeight = _verOffsetCellCount * _cellHeight;
                // The container is the panel plus one margin on each side, e.g. a 1920-wide panel
                // with 15 margin cells of 64 gives 1920 + 2 × 960 = 3840.
                gridViewbox.Width = _resolutionPanel.Width + horOffsetWidth * 2;
                gridViewbox.Height = _resolutionPanel.Height + verOffsetHeight * 2;

                gridContainer.Width = _resolutionPanel.Width + horOffsetWidth * 2;
                gridContainer.Height = _resolutionPanel.Height + verOffsetHeight * 2;

                gridContainerBorder.Width = _resolutionPanel.Width + horOffsetWidth * 2;
                gridContainerBorder.Height = _resolutionPanel.Height + verOffsetHeight * 2;

                // Both sides use the width, so this marker is square.
                gridOutSideBorder.Width = gridContainerBorder.Width / 32;
                gridOutSideBorder.Height = gridContainerBorder.Width / 32;

                _canvas.Width = _resolutionPanel.Width;
                _canvas.Height = _resolutionPanel.Height;
                // The inner canvas sits inside the margins, so its origin is the panel origin in
                // container coordinates.
                _canvas.Margin = new Thickness(horOffsetWidth, verOffsetHeight, horOffsetWidth, verOffsetHeight);

                // Two extra pixels leave room for a one-pixel border on each side; ResetScale
                // later recomputes this size for the current zoom.
                _canvasBorder.Width = _resolutionPanel.Width + 2;
                _canvasBorder.Height = _resolutionPanel.Height + 2;

                // The blend bitmap takes m_Canvas's size, so it must be created after the
                // container has been sized above.
                InitBlendImage();

                // Only the first entry of the current level's history is used.
                if (_projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex] != null && _projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex].AdjustDataList.Count > 0)
                {
                    _uniformityAdjustData = (UniformityAdjustData)_projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex].AdjustDataList[0];

                    _flexibleCorrectionMode  = _uniformityAdjustData.FlexibleCorrectionMode;

                    // ResetPanel clears the previous zones first, because ReloadUniformity adds
                    // them back to m_uiDictionary and Add throws on a duplicate key.
                    ResetPanel();
                    ReloadUniformity();
                    if(_uniformityAdjustData.RequiresSending == true)
                    {
                        // The flag is cleared only after ReloadUniformity, which reads it to
                        // choose the saved image file; the full-panel send then pushes the
                        // reloaded state to the device.
                        _uniformityAdjustData.RequiresSending = false;
                        // This rectangle is exactly the panel area inside the margins, so the
                        // whole panel is resent.
                        Rect storeRect = new Rect(_horOffsetCellCount * _cellWidth , _verOffsetCellCount * _cellHeight, _resolutionPanel.Width, _resolutionPanel.Height);
                        SendUniformityData(storeRect, false);
                    }
                    
                    if (!string.IsNullOrEmpty(_uniformityAdjustData.SelectedGuid))
                    {
                        // The selection goes out as a message rather than a direct call, so
                        // whatever handles UniformitySelectedChange performs the actual selection.
                        WeakReferenceMessenger.Default.Send(_uniformityAdjustData.SelectedGuid, MessageToken.UniformitySelectedChange);
                    }
                    if (_uniformityAdjustData.FlexibleCorrection == 0)
                    {
                        // A FlexibleCorrection value of 0 hides the correction layers and frames
                        // without removing any zone.
                        SetUniformityOnOff(false);
                    }

                    ChangeCursorDisp(_uniformityAdjustData.IsShowCursor);
                }

                // The image direction picks the view rotation; a direction not listed here keeps
                // the previous FlipAngle.
                if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.Landscape)
                {
                    m_ViewModel.FlipAngle = 0;
                }
                else if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.HORIZONTAL_MIRROR_IMAGE)
                {
                    m_ViewModel.FlipAngle = 180;
                }
                else if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.Portrait_Clockwise)
                {
                    m_ViewModel.FlipAngle = 90;
                }
                else if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.Portrait_Counterclockwise)
                {
                    m_ViewModel.FlipAngle = 270;
                }
            }
            //初期化
            m_ViewModel.Scale = ProjectManager.GetInstance().ManualAdjustScale;
            //倍率に合わせて画像と円のサイズを調整する。
            ResetScale();
        }

        #endregion

        #region Private関数

        /// <summary>
        /// Panelを初期化する
        /// </summary>
        private void InitPanel()
        {
            int displayDevice = _projectorObject.ProjectorInfo.DisplayDevice;
            // Devices 0 and 1 take the multiply path; every other value takes the grey path.
            if (0 == displayDevice || 1 == displayDevice)
            {
                _isDLP = true;
            }
            else
            {
                _isDLP = false;
            }
            uint majorId = _projectorObject.ProjectorInfo.MajorId;
            uint minorId = _projectorObject.ProjectorInfo.MinorId;
            uint extId = _projectorObject.ProjectorInfo.ExtId;
            _resolutionPanel = new Resolution();
            // A cell size below 1 truncates to 0 in the int casts below, and the integer modulo
            // then throws DivideByZeroException.
            _cellWidth = _projectorObject.ProjectorInfo.UniStepSizeHor;
            _cellHeight = _projectorObject.ProjectorInfo.UniStepSizeVer;
            _correctionMax = _projectorObject.ProjectorInfo.UniAdjustmentRangeMax;

            // Cell counts round up so a resolution that is not a multiple of the cell size still
            // gets a partial last cell, e.g. width 1920 with 64-pixel cells gives 30 cells, width
            // 1930 gives 31.
            _horCellCount = _resolutionInfo.Width % (int)_cellWidth == 0 ? _resolutionInfo.Width / (int)_cellWidth : _resolutionInfo.Width / (int)_cellWidth + 1;
            _verCellCount = _resolutionInfo.Height % (int)_cellHeight == 0 ? _resolutionInfo.Height / (int)_cellHeight : _resolutionInfo.Height / (int)_cellHeight + 1;
            // The panel is a whole number of cells, so it can be wider or taller than the
            // projector resolution by up to one cell less one pixel.
            _resolutionPanel.Width = (int)_cellWidth * _horCellCount;
            _resolutionPanel.Height = (int)_cellHeight * _verCellCount;
            // The margin round the panel is half the cell count rounded up, so zones can be
            // dragged past the panel edge by about half a panel on each side.
            _horOffsetCellCount = _horCellCount % 2 == 0 ? _horCellCount / 2 : (_horCellCount + 1) / 2;
            _verOffsetCellCount = _verCellCount % 2 == 0 ? _verCellCount / 2 : (_verCellCount + 1) / 2;

            // Display devices 0 and 1 use white as neutral and multiply colours; any other device
            // uses mid grey 127 as neutral and a signed correction range.
            if (_isDLP)
            {
                _adjustmentLevel = 0;
                _projectorBackground.Fill = System.Windows.Media.Brushes.White;
                _defaultColor = 255;
            }
            else
            {
                // The level is stored one higher than the history index for this path, while the
                // other path always uses level 0.
                _adjustmentLevel = _projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex + 1;
                _projectorBackground.Fill = new SolidColorBrush(Color.FromRgb(127, 127, 127));
                _defaultColor = 127;
            }

            // The utility works on grid points, not cells, so there is one more point than cells
            // on each axis.
            uniformityUtility.szGridCountX = (_horCellCount) + 1;
            uniformityUtility.szGridCountY = (_verCellCount) + 1;
            uniformityUtility.szCellSize.Width = (int)_cellWidth;
            uniformityUtility.szCellSize.Height = (int)_cellHeight;

            // Only the exact id triple 14/26/0 sets this flag.
            flexibleParam.bIsMZ16K = majorId == 14 && minorId == 26 && extId == 0;
            // The device table can differ in size from the local grid; InitDefaultImage reads at
            // least this many points and the grey send path always sends exactly this many.
            flexibleParam.gridCountX = _projectorObject.ProjectorInfo.UniTableSizeHor;
            flexibleParam.gridCountY = _projectorObject.ProjectorInfo.UniTableSizeVer;

            flexibleParam.adjustmentLevel = _adjustmentLevel;

        }

        public void SetUniformityOnOff(bool isOnOrOff)
        {
            // Turning on restores layers and, for an enabled selected zone, its frames and
            // handles; turning off hides them all without touching zone data, and neither branch
            // re-blends or sends.
            if (isOnOrOff)
            {
                // Needs _uniformityAdjustData, so this must be called only after zone data has
                // been loaded.
                var defaultUniformityModel = _uniformityAdjustData.UniformityList.Find(n => n.guid == "Default");
                if (defaultUniformityModel != null && defaultUniformityModel.isEnable)
                {
                    _defaultImage.Visibility = Visibility.Visible;
                }
                _blendImage.Visibility = Visibility.Visible;
                // Frames and handles come back only for the current zone, and only when that zone
                // is enabled; the blend frame also needs soft edges on.
                if (m_currentellipse != null && m_currentUniformityModel.IsEnable)
                {
                    m_currentBorder.Visibility = Visibility.Visible;
                    if (m_currentUniformityModel.IsGradation)
                    {
                        m_BlendBorder.Visibility = Visibility.Visible;
                        m_BlendPoint.IsVisibility = true;
                    }

                    string guid = m_currentellipse.Tag.ToString();
                    foreach (var anch in m_anchorPoints)
                    {
                        if (anch.Tag == guid)
                        {
                            anch.IsVisibility = true;
                        }
                    }
                }
            }
            else
            {
                _defaultImage.Visibility = Visibility.Collapsed;
                _blendImage.Visibility = Visibility.Collapsed;
                m_currentBorder.Visibility = Visibility.Collapsed;
                m_BlendBorder.Visibility = Visibility.Collapsed;
                m_BlendPoint.IsVisibility = false;

                if (m_currentellipse != null)
                {
                    string guid = m_currentellipse.Tag.ToString();
                    foreach (var anch in m_anchorPoints)
                    {
                        if (anch.Tag == guid)
                        {
                            anch.IsVisibility = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the base image from the data the device currently holds, saves it as a PNG and
        /// registers it as the "Default" element.
        /// </summary>
        private void InitDefaultImage()
        {
            // The default image is built at a quarter of panel resolution and stretched by the
            // Image control back to full size.
            int width = _resolutionPanel.Width / 4;
            int height = _resolutionPanel.Height / 4;
            _defaultBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr24, null);
            int stride = _defaultBitmap.BackBufferStride;
            byte[] buffer = new byte[stride * height];
            // Fills three bytes at a time over the whole buffer including stride padding; with
            // Bgr24 each pixel starts on a multiple of three only when the stride has no padding.
            for (int i = 0; i < buffer.Length; i += 3)
            {
                buffer[i] = 255;
                buffer[i + 1] = 255;
                buffer[i + 2] = 255;
            }
            // One call writes the whole bitmap from the filled buffer.
            _defaultBitmap.WritePixels(new Int32Rect(0, 0, width, height), buffer, stride, 0);
            _defaultImage.Source = _defaultBitmap;
            m_uiDictionary.Add("Default", _defaultImage);

            uint gridCountX = 0;
            uint gridCountY = 0;
            // Fixed 693-entry buffer; the grid counts returned must keep gridCountX * gridCountY
            // within it or the loops below read past its end.
            pColorRGB = new RmiaColorFloatRGB[693];
            // The view model fills pColorRGB and returns the grid size of the data it read; both
            // counts start at 0 so a read that returns nothing falls back to the table size below.
            m_ViewModel.GetUniformityData((uint)_adjustmentLevel, ref gridCountX, ref gridCountY, pColorRGB);

            // 実際に取得した値が構造体のMIXを下回っている場合はDefaultのMINで生成する
            if (gridCountX < _projectorObject.ProjectorInfo.UniTableSizeHor)
            {
                gridCountX = (uint)_projectorObject.ProjectorInfo.UniTableSizeHor;
            }

            // 実際に取得した値が構造体のMIXを下回っている場合はDefaultのMINで生成する
            if (gridCountY < _projectorObject.ProjectorInfo.UniTableSizeVer)
            {
                gridCountY = (uint)_projectorObject.ProjectorInfo.UniTableSizeVer;
            }

            // dataIndex walks the received array in row order using the sender's row width,
            // independent of the local grid size.
            int dataIndex = 0;
            if (_isDLP == true)
            {
                for (int y = 0; y < gridCountY; y++)
                {
                    for (int x = 0; x < gridCountX; x++)
                    {
                        // Points beyond the local grid are skipped but still counted, so dataIndex
                        // keeps following the sender's row layout.
                        if (y < (_verCellCount + 1) && x < (_horCellCount + 1))
                        {
                            // This path stores the complement of the received value, e.g. a
                            // received 0.2 becomes 0.8.
                            uniformityUtility.wkData[x, y].r = 1 - pColorRGB[dataIndex].R;
                            uniformityUtility.wkData[x, y].g = 1 - pColorRGB[dataIndex].G;
                            uniformityUtility.wkData[x, y].b = 1 - pColorRGB[dataIndex].B;
                        }
                        dataIndex++;
                    }
                }
            }
            else
            {
                for (int y = 0; y < gridCountY; y++)
                {
                    for (int x = 0; x < gridCountX; x++)
                    {
                        if (y < (_verCellCount + 1) && x < (_horCellCount + 1))
                        {
                            // Maps the signed range −max..+max onto 1..0, e.g. with max 100 a
                            // value of 100 gives 0, 0 gives 0.5 and −100 gives 1.
                            uniformityUtility.wkData[x, y].r = (_correctionMax - pColorRGB[dataIndex].R) / (_correctionMax * 2f);
                            uniformityUtility.wkData[x, y].g = (_correctionMax - pColorRGB[dataIndex].G) / (_correctionMax * 2f);
                            uniformityUtility.wkData[x, y].b = (_correctionMax - pColorRGB[dataIndex].B) / (_correctionMax * 2f);
                        }
                        dataIndex++;
                    }
                }
            }

            // The utility turns the grid values just filled into pixels of _defaultBitmap.
            uniformityUtility.CreateUniformityImage(_defaultBitmap);

            var objspace = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);

            // The file name depends only on the level index, so each level keeps one default image
            // and rebuilding overwrites it.
            var fileName = $"manual_Uniformity_{_projectorObject?.AdjustInfo.UniformityAdjustmentLevelIndex}.png";

            var filePath = objspace + fileName;
            // Any older file for this level is removed before the new image is written.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            if(_defaultBitmap != null)
            {
                PngBitmapEncoder _encoder = new PngBitmapEncoder();
                _encoder.Frames.Add(BitmapFrame.Create(_defaultBitmap));
                using (var fileStream = new FileStream(filePath, FileMode.Create))
                {
                    _encoder.Save(fileStream);
                }
                // Only the file name is stored; ReloadUniformity rebuilds the full path from the
                // object space and the level index.
                var defaultUniformityModel = _uniformityAdjustData.UniformityList.Find(n => n.guid == "Default");
                if (defaultUniformityModel != null)
                {
                    defaultUniformityModel.filepath = fileName;
                }
            }
        }

        private void InitBlendImage()
        {
            // The blend bitmap covers the whole container including the outer margins, so its
            // pixel coordinates match canvas coordinates one to one.
            _blendBitmap = new WriteableBitmap((int)m_Canvas.Width, (int)m_Canvas.Height, 96, 96, PixelFormats.Bgra32, null);
            _ = _blendBitmap.BackBuffer;
            int blendBufferStride = _blendBitmap.BackBufferStride;
            _ = _blendBitmap.Format.BitsPerPixel / 8; // 4bytes
            byte[] blendBuffer = new byte[blendBufferStride * _blendBitmap.PixelHeight];
            // 初期化
            byte defaultColor = (byte)_defaultColor;
            // Every pixel starts at the neutral colour, so later reads of untouched pixels see a
            // neutral base.
            for (int i = 0; i < blendBuffer.Length; i += 4) // B, G, R, A
            {
                blendBuffer[i] = defaultColor;     // B
                blendBuffer[i + 1] = defaultColor; // G
                blendBuffer[i + 2] = defaultColor; // R
                // Alpha 0 keeps the margin see-through until BlendColors writes real content.
                blendBuffer[i + 3] = 0; // A  last one
            }
            _blendBitmap.WritePixels(new Int32Rect(0, 0, _blendBitmap.PixelWidth, _blendBitmap.PixelHeight), blendBuffer, blendBufferStride, 0);
            // The image control now shows a new bitmap; BlendColors later writes into it through
            // its back buffer instead of replacing it.
            _blendImage.Source = _blendBitmap;
        }

        private void ResetPanel()
        {
            // デフォルト画像
            _defaultImage.Source = null;
            _defaultImage.Visibility = Visibility.Visible;
           _blendImage.Visibility = Visibility.Visible;
            
            // "Default" is removed first so the loop below meets only ellipse keys; it is added
            // again when the default image is reloaded.
            if (m_uiDictionary.ContainsKey("Default"))
            {
                m_uiDictionary.Remove("Default");
            }
            // Entries are removed from m_uiDictionary while it is being enumerated with foreach.
            foreach (string guid in m_uiDictionary.Keys)
            {
                var dstElipse = m_uiDictionary[guid] as Ellipse;
                m_Canvas.Children.Remove(dstElipse);
                // ToList takes a snapshot, so handles can be removed from m_anchorPoints inside
                // this loop.
                foreach (var anch in m_anchorPoints.Where(c => c.Tag == guid).ToList())
                {
                    m_Canvas.Children.Remove(anch.Thumb);
                    m_anchorPoints.Remove(anch);
                }
                m_uiDictionary.Remove(guid);
            }

            m_currentBorder.Visibility = Visibility.Collapsed;
            m_BlendBorder.Visibility = Visibility.Collapsed;
            m_BlendPoint.IsVisibility = false;
            // Selection state is cleared so later handlers do not touch elements that are no
            // longer on the canvas.
            m_currentellipse = null;
            m_currentSeletedUIelement = null;
            m_currentUniformityModel = null;
        }

        public void ChangeAdjustmentLevel(int adjustmentLevel)
        {
            // Both the field and flexibleParam take the new level, so later reads and sends use
            // it.
            _adjustmentLevel = adjustmentLevel;
            flexibleParam.adjustmentLevel = adjustmentLevel;
            // Runs the same reload as SetObjectId for the current history entry, except that the
            // blend bitmap is recreated before the panel is reset; nothing happens when that entry
            // is missing or empty.
            if (_projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex] != null && _projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex].AdjustDataList.Count > 0)
            {
                _uniformityAdjustData = (UniformityAdjustData)_projectorObject.AdjustInfo.UniHistoryList[_projectorObject.AdjustInfo.UniformityAdjustmentLevelIndex].AdjustDataList[0];

                InitBlendImage();
                ResetPanel();
                ReloadUniformity();
                if (_uniformityAdjustData.RequiresSending == true)
                {
                    _uniformityAdjustData.RequiresSending = false;
                    Rect storeRect = new Rect(_horOffsetCellCount * _cellWidth , _verOffsetCellCount * _cellHeight, _resolutionPanel.Width, _resolutionPanel.Height);
                    SendUniformityData(storeRect, false);
                }
                if (!string.IsNullOrEmpty(_uniformityAdjustData.SelectedGuid))
                {
                    WeakReferenceMessenger.Default.Send(_uniformityAdjustData.SelectedGuid, MessageToken.UniformitySelectedChange);
                }
                if (_uniformityAdjustData.FlexibleCorrection == 0)
                {
                    SetUniformityOnOff(false);
                }

                ChangeCursorDisp(_uniformityAdjustData.IsShowCursor);
            }
        }

        private void ReloadUniformity()
        {
            // Each saved zone is rebuilt on the canvas: the "Default" entry becomes the base image
            // and every other entry an ellipse.
            foreach (var uniformityDataModel in _uniformityAdjustData.UniformityList)
            {
                // load ui
                if (uniformityDataModel.guid == "Default")
                {
                    // An empty path means no saved base image, so it is rebuilt from the device
                    // data.
                    if (string.IsNullOrEmpty(uniformityDataModel.filepath))
                    {
                        InitDefaultImage();
                    }
                    else
                    {
                        var objspace = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);
                        // When data still has to be sent, the saved copy with the "Saved_" prefix
                        // is read instead of the working image.
                        var fileName = $"{(_uniformityAdjustData.RequiresSending == true ? "Saved_" : "" )}manual_Uniformity_{_projectorObject?.AdjustInfo.UniformityAdjustmentLevelIndex}.png";
                        var filePath = objspace + fileName;
                        // When the file is missing, the default image keeps no source and is not
                        // added to m_uiDictionary, so BlendColors falls back to the background
                        // colour.
                        if (File.Exists(filePath))
                        {
                            PngBitmapDecoder decoder;
                            using (FileStream stream = File.OpenRead(filePath))
                            {
                                // OnLoad reads the whole image before the stream closes at the end
                                // of the using block.
                                decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                            }
                            var frame = decoder.Frames[0];
                            _defaultBitmap = new WriteableBitmap(frame);
                            _defaultImage.Source = _defaultBitmap;

                            // Add throws if "Default" is already a key, so ResetPanel must run
                            // first and remove it.
                            m_uiDictionary.Add("Default", _defaultImage);
                        }
                    }
                    if (uniformityDataModel.isEnable)
                    {
                        _defaultImage.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _defaultImage.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    Ellipse elipse = ReloadCustomEllipse(uniformityDataModel);
                    if (uniformityDataModel.isGradation)
                    {
                        // Soft edges are drawn only when the ratio is strictly between 0 and 1; at
                        // 1 the inner and outer ellipses match and a solid fill is used.
                        if (uniformityDataModel.gradationValue > 0 && uniformityDataModel.gradationValue < 1)
                        {
                            System.Drawing.Bitmap enlargedBitmap = null;
                            // The fill bitmap is made at the outer size, truncated to whole
                            // pixels, matching the ellipse ReloadCustomEllipse placed at the outer
                            // rectangle.
                            int enlargeWidth = (int)uniformityDataModel.g_width;
                            int enlargeHeight = (int)uniformityDataModel.g_height;
                            try {
                                enlargedBitmap = new System.Drawing.Bitmap(enlargeWidth, enlargeHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                var bitmapData = enlargedBitmap.LockBits(new System.Drawing.Rectangle(0, 0, enlargedBitmap.Width, enlargedBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                                var stride = bitmapData.Stride;

                                // The helper writes into the locked pixels, given the
                                // inner-to-outer ratio, the zone colour and the neutral colour.
                                this.opencvUtilController.EllipseUniformityBlend(bitmapData.Scan0, enlargeWidth, enlargeHeight, stride, uniformityDataModel.gradationValue
                                    , uniformityDataModel.colorR, uniformityDataModel.colorG, uniformityDataModel.colorB
                                    , _defaultColor, _defaultColor, _defaultColor
                                );

                                enlargedBitmap.UnlockBits(bitmapData);
                                // 拡大した楕円画像をbrushに変換し、楕円の塗りつぶしに使う
                                elipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(enlargedBitmap));


                            } catch (Exception) {
                                 //failed processing
                            } finally {
                                if (enlargedBitmap != null) {
                                        enlargedBitmap.Dispose();
                                    enlargedBitmap = null;
                                }
                            }
}
                        else
                        {
                            elipse.Fill = new SolidColorBrush(Color.FromRgb(uniformityDataModel.colorR, uniformityDataModel.colorG, uniformityDataModel.colorB));
                        }
                    }
                    else
                    {
                        elipse.Fill = new SolidColorBrush(Color.FromRgb(uniformityDataModel.colorR, uniformityDataModel.colorG, uniformityDataModel.colorB));
                    }
                    if (uniformityDataModel.isEnable)
                    {
                        elipse.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        elipse.Visibility = Visibility.Collapsed;
                    }
                }
            }

            // The composite is rebuilt once after all zones exist; nothing is sent from here.
            BlendColors();
        }

        public void InitUniformity()
        {
            // Clears all zones from the canvas, builds a composite of the base layer alone and
            // sends the whole panel without a data-model message.
            InitBlendImage();
            ResetPanel();
            BlendColors();
            Rect storeRect = new Rect(_horOffsetCellCount * _cellWidth, _verOffsetCellCount * _cellHeight, _resolutionPanel.Width, _resolutionPanel.Height);
            SendUniformityData(storeRect, false);
        }

        /// <summary>
        /// カーソルの動作を切り替える
        /// </summary>
        /// <param name="isShowCursor"></param>
        public void ChangeCursorDisp(bool isShowCursor)
        {
            // The flag persists, so later drags and selections keep moving the cursor until it is
            // turned off.
            _isShowCursor = isShowCursor;
            if (isShowCursor && m_currentUniformityModel != null)
            {
                var centerPoint = GetCenterPoint(m_currentUniformityModel.CenterRect);
                m_ViewModel.SetCursor((int)centerPoint.X, (int)centerPoint.Y);
            }
            else
            {
                m_ViewModel.HideCursor();
            }
        }

        /// <summary>
        /// 中心座標の計算（矩形）
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        private Point GetCenterPoint(Rect rect)
        {
            Point centerPoint = new Point();
            if (!rect.IsEmpty)
            {
                // Converts to panel coordinates, e.g. with a 960 margin a rectangle at x 1280 and
                // width 800 gives 1280 − 960 + 400 = 720; an empty rectangle gives (0, 0).
                centerPoint.X = rect.X - _horOffsetCellCount * _cellWidth + rect.Width / 2;
                centerPoint.Y = rect.Y - _verOffsetCellCount * _cellHeight + rect.Height / 2;
            }
            return centerPoint;
        }

        /// <summary>
        /// 中心座標の計算（FrameworkElement）
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private Point GetCenterPoint(FrameworkElement element)
        {
            Point centerPoint = new Point();
            if (element != null)
            {
                // Same conversion, using the element's canvas position and its own size.
                centerPoint.X = Canvas.GetLeft(element) - _horOffsetCellCount * _cellWidth + element.Width / 2;
                centerPoint.Y = Canvas.GetTop(element) - _verOffsetCellCount * _cellHeight + element.Height / 2;
            }
            return centerPoint;
        }

        /// <summary>
        /// オプションを追加する
        /// </summary>
        /// <param name="uniformityModel"></param>
        public void AddCustomEllipse(UniformityModel uniformityModel)
        {
            // A new zone always starts at this fixed size, whatever the panel size or zoom.
            double w = 800;
            double h = 400;
            double wb = 0;
            double hb = 0;
            // A new zone is 800 by 400 and centred on the whole canvas including margins.
            double left = (m_Canvas.Width - w) / 2;
            double top = (m_Canvas.Height - h) / 2;
            double l = 0;
            double t = 0;
            uniformityModel.CenterRect = new Rect(left, top, w, h);
            // The soft-edge rectangle is 20 percent larger and keeps the same centre, e.g. 800x400
            // at (100,50) gives 960x480 at (20,10).
            l = uniformityModel.CenterRect.X - uniformityModel.CenterRect.Width * 0.1;
            t = uniformityModel.CenterRect.Y - uniformityModel.CenterRect.Height * 0.1;
            wb = uniformityModel.CenterRect.Width * 1.2;
            hb = uniformityModel.CenterRect.Height * 1.2;

            uniformityModel.GradationRect = new Rect(l, t, wb, hb);


            // The ellipse is invisible on screen yet hit-testable; what the user sees of the zone
            // comes from the composite, where BlendColors draws a copy of its fill at full
            // opacity.
            m_currentellipse = new Ellipse()
            {
                Fill = new SolidColorBrush(Color.FromRgb(uniformityModel.ColorR, uniformityModel.ColorG, uniformityModel.ColorB)),
                Width = w,
                Height = h,
                Tag = uniformityModel.Guid,
                Opacity = 0,
            };
            m_currentellipse.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            Canvas.SetLeft(m_currentellipse, left);
            Canvas.SetTop(m_currentellipse, top);
            // ZIndex decides which overlapping zone takes a click; the composite order does not
            // use it.
            Panel.SetZIndex(m_currentellipse, uniformityModel.ZIndex);
            m_Canvas.Children.Add(m_currentellipse);
            // The four corner handles sit on the inner rectangle, not the soft-edge one.
            AddEllipseThumb(uniformityModel.CenterRect, uniformityModel.Guid, ZINDEX_THUMB);
            // Add throws if the guid is already registered.
            m_uiDictionary.Add(uniformityModel.Guid, m_currentellipse);

            //倍率に合わせて円拡大
            ResetScale();

            //新規作成したらBlendも計算しておく
            BlendColors();
            // The new zone's outer rectangle is sent without a data-model message.
            SendUniformityData(uniformityModel.GradationRect, false);
        }

        public Ellipse ReloadCustomEllipse(UniformityDataModel uniformityDataModel)
        {
            // A zone with soft edges is drawn at its outer rectangle; the handles still use the
            // inner rectangle.
            double left = uniformityDataModel.isGradation ? uniformityDataModel.g_left : uniformityDataModel.c_left;
            double top = uniformityDataModel.isGradation ? uniformityDataModel.g_top : uniformityDataModel.c_top;
            double w = uniformityDataModel.isGradation ? uniformityDataModel.g_width : uniformityDataModel.c_width;
            double h = uniformityDataModel.isGradation ? uniformityDataModel.g_height : uniformityDataModel.c_height;

            // The fill is left unset; ReloadUniformity assigns it after this returns.
            Ellipse ellipse = new Ellipse()
            {
                Width = w,
                Height = h,
                Tag = uniformityDataModel.guid,
                Opacity = 0,
            };
            ellipse.MouseLeftButtonDown += Shape_MouseLeftButtonDown;
            Canvas.SetLeft(ellipse, left);
            Canvas.SetTop(ellipse, top);
            Panel.SetZIndex(ellipse, uniformityDataModel.zIndex);
            m_Canvas.Children.Add(ellipse);
            Rect cRect = new Rect(uniformityDataModel.c_left, uniformityDataModel.c_top, uniformityDataModel.c_width, uniformityDataModel.c_height);
            AddEllipseThumb(cRect, uniformityDataModel.guid, ZINDEX_THUMB);

            // Add throws if the guid is already registered, so ResetPanel must have cleared
            // earlier zones first.
            m_uiDictionary.Add(uniformityDataModel.guid, ellipse);

            return ellipse;
        }

        private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var ellips = sender as Ellipse;
            // Clicking the zone that is already current does nothing; another zone is selected by
            // broadcasting its guid, not by selecting it here.
            if (ellips != null && m_currentellipse != ellips)
            {
                var guid = ellips.Tag.ToString();
                if (guid != null)
                {
                    WeakReferenceMessenger.Default.Send(guid, MessageToken.UniformitySelectedChange);
                }

            }
        }

        /// <summary>
        /// カスタムでのSelected
        /// </summary>
        /// <param name="uniformityModel"></param>
        public void SetCustomSelected(UniformityModel uniformityModel)
        {
            // A guid not on the canvas is ignored and the selection stays as it was.
            if (m_uiDictionary.ContainsKey(uniformityModel.Guid))
            {
                m_currentUniformityModel = uniformityModel;

                var uiElement = m_uiDictionary[uniformityModel.Guid];

                var z = Panel.GetZIndex(uiElement);

                // Handles of every other zone are hidden, so only the selected zone shows handles,
                // and only while it is enabled.
                foreach (var anch in m_anchorPoints)
                {
                    if (anch.Tag == uniformityModel.Guid)
                    {
                        if (uniformityModel.IsEnable)
                        {
                            anch.IsVisibility = true;
                        }
                        else
                        {
                            anch.IsVisibility = false;
                        }
                    }
                    else
                    {
                        anch.IsVisibility = false;
                    }
                }

                // For "Default" the element is an Image, so the cast yields null and no ellipse
                // becomes current.
                var ellipse = uiElement as Ellipse;
                if (ellipse != null)
                {
                    m_currentellipse = ellipse;
                    // The frames are placed from the model's rectangles, not from the ellipse,
                    // with stroke and dash divided by the zoom.
                    m_currentBorder.Width = uniformityModel.CenterRect.Width;
                    m_currentBorder.Height = uniformityModel.CenterRect.Height;
                    m_currentBorder.Fill = Brushes.Transparent;
                    m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
                    m_currentBorder.Stroke = m_BorderColorBrush;
                    m_currentBorder.Tag = uniformityModel.Guid;
                    m_currentBorder.StrokeDashArray = new DoubleCollection { 2 / m_ViewModel.Scale };
                    m_currentBorder.IsHitTestVisible = false;
                    Canvas.SetLeft(m_currentBorder, uniformityModel.CenterRect.X);
                    Canvas.SetTop(m_currentBorder, uniformityModel.CenterRect.Y);
                    Panel.SetZIndex(m_currentBorder, ZINDEX_CURRENT_BORDER);

                    m_BlendBorder.Width = uniformityModel.GradationRect.Width;
                    m_BlendBorder.Height = uniformityModel.GradationRect.Height;
                    m_BlendBorder.Tag = ellipse.Tag;
                    Canvas.SetLeft(m_BlendBorder, uniformityModel.GradationRect.X);
                    Canvas.SetTop(m_BlendBorder, uniformityModel.GradationRect.Y);
                    Panel.SetZIndex(m_BlendBorder, ZINDEX_BLEND_BORDER);

                    // The shared blend handle is re-keyed to this zone and moved to its outer
                    // top-left.
                    m_BlendPoint.Key = ellipse.Tag.ToString();
                    m_BlendPoint.X = uniformityModel.GradationRect.Left;
                    m_BlendPoint.Y = uniformityModel.GradationRect.Top;
                    m_BlendPoint.Zindex = ZINDEX_BLEND_POINT;
                    m_BlendPoint.Move();

                    if (uniformityModel.IsEnable)
                    {
                        m_currentBorder.Visibility = Visibility.Visible;
                        if (uniformityModel.IsGradation)
                        {
                            m_BlendBorder.Visibility = Visibility.Visible;
                            m_BlendPoint.IsVisibility = true;
                        }
                        else
                        {
                            m_BlendBorder.Visibility = Visibility.Collapsed;
                            m_BlendPoint.IsVisibility = false;
                        }
                    }
                    else
                    {
                        m_currentBorder.Visibility = Visibility.Collapsed;
                        m_BlendBorder.Visibility = Visibility.Collapsed;
                        m_BlendPoint.IsVisibility = false;
                    }
                }
                else
                {
                    m_currentellipse = null;
                }

                // "Default" has no frame or handles, so selecting it hides them and the cursor.
                if (!uniformityModel.Guid.Equals("Default"))
                {
                    m_currentSeletedUIelement = uiElement as FrameworkElement;
                    // Recording the zone's rectangle here means the first move after selection
                    // also resends the area where the zone started.
                    _lastPosRect = uniformityModel.EffectiveRect;
                    if (_isShowCursor)
                    {
                        // The cursor here uses the soft-edge rectangle; other callers use the
                        // inner one, and both share a centre only while the outer rectangle stays
                        // centred on it.
                        Point centerPoint = GetCenterPoint(uniformityModel.GradationRect);
                        m_ViewModel.SetCursor((int)centerPoint.X, (int)centerPoint.Y);
                    }
                }
                else
                {
                    m_currentBorder.Visibility = Visibility.Collapsed;
                    m_BlendBorder.Visibility = Visibility.Collapsed;
                    m_BlendPoint.IsVisibility = false;

                    m_currentSeletedUIelement = null;

                    m_ViewModel.HideCursor();
                }
            }
        }

        /// <summary>
        /// カスタムでのSelectedの色更新
        /// </summary>
        /// <param name="uniformityModel"></param>
        public void SetCustomColor(UniformityModel uniformityModel)
        {
            // Uses m_currentellipse, so the model must belong to the selected zone.
            if (!uniformityModel.IsGradation)
            {
                var color = Color.FromRgb(uniformityModel.ColorR, uniformityModel.ColorG, uniformityModel.ColorB);
                m_currentellipse.Fill = new SolidColorBrush(color);
            }
            else
            {
                // EllipseBlend regenerates the gradient fill for the new colour at the current
                // outer rectangle.
                EllipseBlend(m_currentellipse, uniformityModel);
            }

            // A disabled zone is neither re-blended nor sent; only the data-model message goes
            // out.
            if (uniformityModel.IsEnable)
            {
                BlendColors();
                SendUniformityData(uniformityModel.GradationRect);
            }
            else
            {
                WeakReferenceMessenger.Default.Send("", MessageToken.UpdateUniformityDataModel);
            }
        }

        #endregion

        #region サムネイル

        private void AddEllipseThumb(Rect ellipseRect, string guid, int zindex)
        {
            List<AnchorPoint> anchorPoints = new List<AnchorPoint>();
            // Handles are made in the order NW, NE, SW, SE at the inner rectangle's corners, and
            // each carries the zone guid as its tag.
            AnchorPoint NWPoint = new AnchorPoint(ellipseRect.Left, ellipseRect.Top, AnchorPointType.NW, guid, zindex, "");
            AnchorPoint NPoint = new AnchorPoint(ellipseRect.Right, ellipseRect.Top, AnchorPointType.NE, guid, zindex, "");
            AnchorPoint WPoint = new AnchorPoint(ellipseRect.Left, ellipseRect.Bottom, AnchorPointType.SW, guid, zindex, "");
            AnchorPoint EPoint = new AnchorPoint(ellipseRect.Right, ellipseRect.Bottom, AnchorPointType.SE, guid, zindex, "");
            anchorPoints.Add(NWPoint);
            anchorPoints.Add(NPoint);
            anchorPoints.Add(WPoint);
            anchorPoints.Add(EPoint);
            foreach (AnchorPoint p in anchorPoints)
            {
                p.Draw();
                // New handles start hidden; SetCustomSelected or SetUniformityEnable shows them.
                p.IsVisibility = false;
                m_Canvas.Children.Add(p.Thumb);
                p.Thumb.DragDelta += Thumb_Ellipse_DragDelta;
                p.Thumb.MouseMove += Thumb_MouseMove;
                p.Thumb.DragCompleted += Thumb_DragCompleted;
                p.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
                // Sizes the handle for the current zoom, as ResetScale does for all handles.
                ResetThumb(p.Thumb);
            }
            m_anchorPoints.AddRange(anchorPoints);
        }
        
        private void Thumb_Ellipse_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Needs a selected model; the branch decides whether the ellipse itself or only the
            // frames are resized while dragging.
            if (!m_currentUniformityModel.IsGradation)
            {
                Thumb_Ellipse_DragDeltaNoGradation(sender, e);
            }
            else
            {
                Thumb_Ellipse_DragDeltaGradation(sender, e);
            }

            if (_isShowCursor)
            {
                // After either branch the cursor follows the inner frame's centre.
                Point centerPoint = GetCenterPoint(m_currentBorder);
                m_ViewModel.SetCursor((int)centerPoint.X, (int)centerPoint.Y);
            }
        }

        private void Thumb_Ellipse_DragDeltaNoGradation(object sender, DragDeltaEventArgs e)
        {
            Thumb ot = (Thumb)sender;
            // Single throws unless exactly one handle has this key.
            AnchorPoint o = m_anchorPoints.Where(o => o.Key == ot.DataContext.ToString()).Single();
            // The zone is found from the handle's tag and becomes the current ellipse, whichever
            // zone was current before.
            m_currentellipse = (Ellipse)m_uiDictionary[o.Tag];
            // toNW
            List<AnchorPoint> cand = m_anchorPoints.Where(c => c.Tag == o.Tag).ToList();

            // Without soft edges the ellipse is the inner rectangle, so its own position is the
            // starting point.
            double left = Canvas.GetLeft(m_currentellipse);
            double top = Canvas.GetTop(m_currentellipse);

            // Drag deltas are cut to whole units, so moves under one unit are lost and edges stay
            // on whole-pixel steps.
            var tempHor = (int)e.HorizontalChange;
            var tempVer = (int)e.VerticalChange;

            double hor = tempHor;
            double ver = tempVer;

            // GradationValue is inner width over outer width, so dividing the inner change by it
            // grows the outer frame in proportion, e.g. ratio 0.8 turns 8 units into 10.
            double scale = m_currentUniformityModel.GradationValue;
            if (o.AnchorPointType == AnchorPointType.NW || o.AnchorPointType == AnchorPointType.NE)
            {
                // An edge moves only while it stays inside the canvas and the size stays positive;
                // otherwise that part of the drag is dropped.
                if (top + ver >= 0 && top + ver <= m_Canvas.Height && m_currentellipse.Height - ver > 0)
                {
                    m_currentellipse.Height -= ver;
                    Canvas.SetTop(m_currentellipse, top + ver);

                    // The outer frame is kept in step on this path too, so it stays valid if soft
                    // edges are turned on later.
                    m_BlendBorder.Height -= (ver) / scale;
                    // The outer frame is re-centred on the inner frame after each change.
                    Canvas.SetTop(m_BlendBorder, (Canvas.GetTop(m_currentBorder)) - (m_BlendBorder.Height - m_currentBorder.Height) / 2);
                    m_BlendPoint.Y = Canvas.GetTop(m_BlendBorder);
                    m_BlendPoint.Move();

                    for (int i = 0; i < cand.Count; i++)
                    {
                        if (cand[i].AnchorPointType == AnchorPointType.NW || cand[i].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetTop(cand[i].Thumb, Canvas.GetTop(cand[i].Thumb) + ver);
                        }
                    }
                }
            }

            if (o.AnchorPointType == AnchorPointType.NW || o.AnchorPointType == AnchorPointType.SW) // toWest
            {
                if (left + hor >= 0 && left + hor <= m_Canvas.Width && m_currentellipse.Width - hor > 0)
                {
                    m_currentellipse.Width -= hor;
                    Canvas.SetLeft(m_currentellipse, left + hor);

                    m_BlendBorder.Width -= (hor / scale);
                    Canvas.SetLeft(m_BlendBorder, Canvas.GetLeft(m_currentBorder) - (m_BlendBorder.Width - m_currentBorder.Width) / 2);
                    m_BlendPoint.X = Canvas.GetLeft(m_BlendBorder);
                    m_BlendPoint.Move();

                    for (int i = 0; i < cand.Count; i++)
                    {
                        if (cand[i].AnchorPointType == AnchorPointType.NW || cand[i].AnchorPointType == AnchorPointType.SW)
                        {
                            Canvas.SetLeft(cand[i].Thumb, Canvas.GetLeft(cand[i].Thumb) + hor);
                        }
                    }
                }
            }

            if (o.AnchorPointType == AnchorPointType.SE || o.AnchorPointType == AnchorPointType.SW) // toSouth
            {
                // The south test checks the bottom edge after the move; the top edge does not
                // move.
                if (top + m_currentellipse.Height + ver >= 0 && top + m_currentellipse.Height + ver <= m_Canvas.Height && m_currentellipse.Height + ver > 0)
                {
                    m_currentellipse.Height += ver;

                    m_BlendBorder.Height += (ver / scale);
                    Canvas.SetTop(m_BlendBorder, (Canvas.GetTop(m_currentBorder)) - (m_BlendBorder.Height - m_currentBorder.Height) / 2);
                    m_BlendPoint.Y = Canvas.GetTop(m_BlendBorder);
                    m_BlendPoint.Move();

                    for (int i = 0; i < cand.Count; i++)
                    {
                        if (cand[i].AnchorPointType == AnchorPointType.SW || cand[i].AnchorPointType == AnchorPointType.SE)
                        {
                            Canvas.SetTop(cand[i].Thumb, Canvas.GetTop(cand[i].Thumb) + ver);
                        }
                    }
                }
            }

            if (o.AnchorPointType == AnchorPointType.SE || o.AnchorPointType == AnchorPointType.NE) // toEast
            {
                if (left + m_currentellipse.Width + hor >= 0 && left + m_currentellipse.Width + hor <= m_Canvas.Width && m_currentellipse.Width + hor > 0)
                {
                    m_currentellipse.Width += hor;

                    m_BlendBorder.Width += (hor / scale);
                    Canvas.SetLeft(m_BlendBorder, Canvas.GetLeft(m_currentBorder) - (m_BlendBorder.Width - m_currentBorder.Width) / 2);
                    m_BlendPoint.X = Canvas.GetLeft(m_BlendBorder);
                    m_BlendPoint.Move();

                    for (int i = 0; i < cand.Count; i++)
                    {
                        if (cand[i].AnchorPointType == AnchorPointType.SE || cand[i].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetLeft(cand[i].Thumb, Canvas.GetLeft(cand[i].Thumb) + hor);
                        }
                    }
                }
            }

            // The inner frame copies the ellipse after all edges are processed, so on this path
            // the frame always matches the ellipse.
            m_currentBorder.Width = m_currentellipse.Width;
            m_currentBorder.Height = m_currentellipse.Height;
            Canvas.SetLeft(m_currentBorder, Canvas.GetLeft(m_currentellipse));
            Canvas.SetTop(m_currentBorder, Canvas.GetTop(m_currentellipse));

            // 単色; // No Blend
            foreach (AnchorPoint p in cand)
            {
                // Each of the zone's handles is updated after its Thumb has been moved directly on
                // the canvas above.
                p.UpdateLocation();
            }
        }

        private void Thumb_Ellipse_DragDeltaGradation(object sender, DragDeltaEventArgs e)
        {
            Thumb ot = (Thumb)sender;
            AnchorPoint o = m_anchorPoints.Where(o => o.Key == ot.DataContext.ToString()).Single();
            m_currentellipse = (Ellipse)m_uiDictionary[o.Tag];
            // toNW
            List<AnchorPoint> cand = m_anchorPoints.Where(c => c.Tag == o.Tag).ToList();

            // With soft edges the bounds are tested against the outer frame; the ellipse keeps its
            // old size until Thumb_DragCompleted calls EllipseBlend.
            double left = Canvas.GetLeft(m_BlendBorder);
            double top = Canvas.GetTop(m_BlendBorder);

            var tempHor = (int)e.HorizontalChange;
            var tempVer = (int)e.VerticalChange;

            double hor = tempHor;
            double ver = tempVer;

            var complex = m_currentUniformityModel.IsGradation;
            double scale = m_currentUniformityModel.GradationValue;


            double cLeft = Canvas.GetLeft(m_currentBorder);
            double cTop = Canvas.GetTop(m_currentBorder);

            if (o.AnchorPointType == AnchorPointType.NW || o.AnchorPointType == AnchorPointType.NE)
            {
                // Bounds are tested on scaled outer-frame values, while the change applied to the
                // inner frame stays unscaled.
                if (top + ver / scale >= 0 && top + ver / scale <= m_Canvas.Height && m_currentBorder.Height - ver > 0)
                {
                    // e.g. ratio 0.8 and a north drag of 8 shrink the inner frame by 8 and the
                    // outer by 10, and the outer is then re-centred on the inner.
                    m_currentBorder.Height -= ver;
                    Canvas.SetTop(m_currentBorder, cTop + ver);

                    m_BlendBorder.Height -= (ver) / scale;
                    Canvas.SetTop(m_BlendBorder, (Canvas.GetTop(m_currentBorder)) - (m_BlendBorder.Height - m_currentBorder.Height) / 2);
                    m_BlendPoint.Y = Canvas.GetTop(m_BlendBorder);
                    m_BlendPoint.Move();

                    for (int i = 0; i < cand.Count; i++)
                    {
                        if (cand[i].AnchorPointType == AnchorPointType.NW || cand[i].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetTop(cand[i].Thumb, Canvas.GetTop(cand[i].Thumb) + ver);
                        }
                    }
                }
            }

            if (o.AnchorPointType == AnchorPointType.NW || o.AnchorPointType == AnchorPointType.SW) // toWest
            {
                if (left + hor / scale >= 0 && left + hor / scale <= m_Canvas.Width && m_currentBorder.Width - hor > 0)
            {
                    m_currentBorder.Width -= hor;
                    Canvas.SetLeft(m_currentBorder, cLeft + hor);

                    m_BlendBorder.Width -= (hor / scale);
                    Canvas.SetLeft(m_BlendBorder, Canvas.GetLeft(m_currentBorder) - (m_BlendBorder.Width - m_currentBorder.Width) / 2);
                    m_BlendPoint.X = Canvas.GetLeft(m_BlendBorder);
                    m_BlendPoint.Move();

                    for (int i = 0; i < cand.Count; i++)
                    {
                        if (cand[i].AnchorPointType == AnchorPointType.NW || cand[i].AnchorPointType == AnchorPointType.SW)
                        {
                            Canvas.SetLeft(cand[i].Thumb, Canvas.GetLeft(cand[i].Thumb) + hor);
                        }
                    }
                }
            }

            if (o.AnchorPointType == AnchorPointType.SE || o.AnchorPointType == AnchorPointType.SW) // toSouth
            {
                // The south and east tests add the scaled new inner size to the outer frame's left
                // or top.
                if (top + (m_currentBorder.Height + ver) / scale >= 0 && top + (m_currentBorder.Height + ver) / scale <= m_Canvas.Height && m_currentBorder.Height + ver > 0)
                {
                    m_currentBorder.Height += ver;

                    m_BlendBorder.Height += (ver / scale);
                    Canvas.SetTop(m_BlendBorder, (Canvas.GetTop(m_currentBorder)) - (m_BlendBorder.Height - m_currentBorder.Height) / 2);
                    m_BlendPoint.Y = Canvas.GetTop(m_BlendBorder);
                    m_BlendPoint.Move();

                    for (int i = 0; i < cand.Count; i++)
                    {
                        if (cand[i].AnchorPointType == AnchorPointType.SW || cand[i].AnchorPointType == AnchorPointType.SE)
                        {
                            Canvas.SetTop(cand[i].Thumb, Canvas.GetTop(cand[i].Thumb) + ver);
                        }
                    }
                }
            }

            if (o.AnchorPointType == AnchorPointType.SE || o.AnchorPointType == AnchorPointType.NE) // toEast
            {
                if (left + (m_currentBorder.Width + hor) / scale >= 0 && left + (m_currentBorder.Width + hor) / scale <= m_Canvas.Width && m_currentBorder.Width + hor > 0)
                {
                    m_currentBorder.Width += hor;

                    m_BlendBorder.Width += (hor / scale);
                    Canvas.SetLeft(m_BlendBorder, Canvas.GetLeft(m_currentBorder) - (m_BlendBorder.Width - m_currentBorder.Width) / 2);
                    m_BlendPoint.X = Canvas.GetLeft(m_BlendBorder);
                    m_BlendPoint.Move();

                    for (int i = 0; i < cand.Count; i++)
                    {
                        if (cand[i].AnchorPointType == AnchorPointType.SE || cand[i].AnchorPointType == AnchorPointType.NE)
                        {
                            Canvas.SetLeft(cand[i].Thumb, Canvas.GetLeft(cand[i].Thumb) + hor);
                        }
                    }
                }
            }

            foreach (AnchorPoint p in cand)
            {
                p.UpdateLocation();
            }
        }

        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            Thumb ot = (Thumb)sender;
            // Single throws unless exactly one handle matches; the cursor comes from the handle
            // type, which ResetScale sets for the current rotation.
            AnchorPoint o = m_anchorPoints.Where(o => o.Key == ot.DataContext.ToString()).Single();
            if (o != null)
            {
                Mouse.SetCursor(o.Cursor);
            }
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A click with no movement does nothing, so nothing is sent.
            if (e.HorizontalChange != 0 || e.VerticalChange != 0)
            {
                // The frames are what the drag moved, so the model takes its inner and outer
                // rectangles from them.
                Rect r = new Rect();
                r.X = Canvas.GetLeft(m_currentBorder);
                r.Y = Canvas.GetTop(m_currentBorder);
                r.Width = m_currentBorder.Width;
                r.Height = m_currentBorder.Height;
                m_currentUniformityModel.CenterRect = r;

                Rect rb = new Rect();
                rb.X = Canvas.GetLeft(m_BlendBorder);
                rb.Y = Canvas.GetTop(m_BlendBorder);
                rb.Width = m_BlendBorder.Width;
                rb.Height = m_BlendBorder.Height;
                m_currentUniformityModel.GradationRect = rb;

                // Only with soft edges is the ellipse regenerated here; without them it was
                // already resized during the drag.
                if (m_currentUniformityModel.IsGradation)
                {
                    EllipseBlend(m_currentellipse, m_currentUniformityModel);
                }
                BlendColors();
                // The send covers both where the zone was and where it is now, then the new area
                // is remembered for the next change.
                var storeRect = Rect.Union(_lastPosRect, m_currentUniformityModel.EffectiveRect);
                SendUniformityData(storeRect, true);
                _lastPosRect = m_currentUniformityModel.EffectiveRect;
            }
        }

        // 選択したThumbの処理
        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb ot = (Thumb)sender;
            // A handle counts as the selected element, so a later canvas mouse-up after a move can
            // write positions back.
            m_currentSeletedUIelement = ot;
            foreach (AnchorPoint c in m_anchorPoints)
            {
                c.IsSelected = false;
            }
            m_BlendPoint.IsSelected = false;

            // The blend handle is not in m_anchorPoints, so this returns before the lookup below,
            // which throws when no handle matches.
            if (ot == m_BlendPoint.Thumb)
            {
                m_BlendPoint.IsSelected = true;
                return;
            }

            m_currentAnchorPoint = m_anchorPoints.Where(o => o.Key == ot.DataContext.ToString()).Single();
            m_currentAnchorPoint.IsSelected = true;
        }

        private void ResetThumb(Thumb thumb)
        {
            // Center
            TranslateTransform templeTransform = new TranslateTransform();
            // FindResource throws if the style resource cannot be found.
            if (thumb.Style == thumb.FindResource("ThumbDiamondStyle") as Style)
            {
                // The offset keeps the handle centred as its size shrinks with zoom; the diamond
                // style is rotated, hence the √2 factor.
                templeTransform.X = System.Math.Sqrt(2) * (10 - 10 / m_ViewModel.Scale) / 2;
            }
            else
            {
                templeTransform.X = (10 - 10 / m_ViewModel.Scale) / 2;
                templeTransform.Y = (10 - 10 / m_ViewModel.Scale) / 2;
            }

            ScaleTransform tempScale = new ScaleTransform();

            thumb.BorderThickness = new Thickness(1 / m_ViewModel.Scale);
            thumb.RenderTransform = templeTransform;
            // Handles are 10 divided by the scale, so they stay about 10 pixels on screen at any
            // zoom.
            thumb.Height = 10 / m_ViewModel.Scale;
            thumb.Width = 10 / m_ViewModel.Scale;
        }

        public void SetUniformityEnable(UniformityModel uniformityModel)
        {
            string guid = uniformityModel.Guid;
            bool isenable = uniformityModel.IsEnable;
            bool isgradation = uniformityModel.IsGradation;
            // ui
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement uiElement = m_uiDictionary[guid];
                if (guid == "Default")
                {
                    if (isenable)
                    {
                        _defaultImage.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _defaultImage.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    var ellipse = (Ellipse)uiElement;
                    if (isenable)
                    {
                        ellipse.Visibility = System.Windows.Visibility.Visible;
                        // The shared frames are shown or hidden on this call whichever zone is
                        // current, the blend frame only when soft edges are on.
                        m_currentBorder.Visibility = Visibility.Visible;
                        if (isgradation)
                        {
                            m_BlendBorder.Visibility = Visibility.Visible;
                            m_BlendPoint.IsVisibility = true;
                        }

                        if (_isShowCursor && m_currentUniformityModel != null)
                        {
                            Point centerPoint = GetCenterPoint(m_currentUniformityModel.CenterRect);
                            m_ViewModel.SetCursor((int)centerPoint.X, (int)centerPoint.Y);
                        }
                    }
                    else
                    {
                        ellipse.Visibility = System.Windows.Visibility.Collapsed;
                        m_currentBorder.Visibility = Visibility.Collapsed;
                        m_BlendBorder.Visibility = Visibility.Collapsed;
                        m_BlendPoint.IsVisibility = false;
                        m_ViewModel.HideCursor();
                    }

                    foreach (var anch in m_anchorPoints)
                    {
                        if (anch.Tag == guid)
                        {
                            if (isenable)
                            {
                                anch.IsVisibility = true;
                            }
                            else
                            {
                                anch.IsVisibility = false;
                            }
                        }
                    }
                }

                BlendColors();
                // The base layer affects the whole panel; for a zone the last sent rectangle is
                // used, which belongs to the selected zone.
                Rect storeRect = guid == "Default" ? new Rect(_horOffsetCellCount * _cellWidth, _verOffsetCellCount * _cellHeight, _resolutionPanel.Width, _resolutionPanel.Height) : _lastPosRect;
                SendUniformityData(storeRect, true);
            }
        }
        #endregion

        public void GradationBlend(UniformityModel uniformityModel)
        {
            // Turning soft edges off shrinks the ellipse back to the inner rectangle with a solid
            // fill.
            if (!uniformityModel.IsGradation)
            {
                if (uniformityModel.IsEnable)
                {
                    m_BlendBorder.Visibility = Visibility.Hidden;
                    m_BlendPoint.IsVisibility = false;
                }
                m_BlendPoint.IsSelected = false;

                if (m_uiDictionary.ContainsKey(uniformityModel.Guid))
                {
                    Ellipse dstElipse = m_uiDictionary[uniformityModel.Guid] as Ellipse;
                    if (dstElipse != null)
                    {
                        Canvas.SetLeft(dstElipse, uniformityModel.CenterRect.Left);
                        Canvas.SetTop(dstElipse, uniformityModel.CenterRect.Top);
                        dstElipse.Width = uniformityModel.CenterRect.Width;
                        dstElipse.Height = uniformityModel.CenterRect.Height;
                        dstElipse.Fill = new SolidColorBrush(Color.FromRgb(uniformityModel.ColorR, uniformityModel.ColorG, uniformityModel.ColorB));
                    }
                }
            }
            else
            {
                if (m_uiDictionary.ContainsKey(uniformityModel.Guid))
                {
                    UIElement ui = m_uiDictionary[uniformityModel.Guid];
                    if (ui is Ellipse)
                    {
                        // When the outer and inner sizes match, soft edges start with the same 20
                        // percent margin as a new zone.
                        if (uniformityModel.GradationRect.Size == uniformityModel.CenterRect.Size)
                        {
                            double l = uniformityModel.CenterRect.X - uniformityModel.CenterRect.Width * 0.1;
                            double t = uniformityModel.CenterRect.Y - uniformityModel.CenterRect.Height * 0.1;
                            double wb = uniformityModel.CenterRect.Width * 1.2;
                            double hb = uniformityModel.CenterRect.Height * 1.2;
                            Rect r = new Rect(l, t, wb, hb);
                            uniformityModel.GradationRect = r;
                        }

                        // The constraint is the whole container, margins included.
                        var contaraintRect = new Rect(0, 0, m_Canvas.Width, m_Canvas.Height);
                        // If the outer frame leaves the canvas, it is rebuilt as the largest
                        // same-shape rectangle centred on the inner one that fits.
                        if (!contaraintRect.Contains(uniformityModel.GradationRect))
                        {
                            uniformityModel.GradationRect = GetFitRect(contaraintRect, uniformityModel.CenterRect);
                        }
                        EllipseBlend((Ellipse)ui, uniformityModel);
                        if (m_currentAnchorPoint != null)
                        {
                            m_currentAnchorPoint.IsSelected = false;
                        }
                        m_BlendPoint.IsSelected = true;
                    }
                }
            }
            // The remembered rectangle becomes the model's new effective area without a union, so
            // a later send starts from here.
            _lastPosRect = uniformityModel.EffectiveRect;
            if (uniformityModel.IsEnable)
            {
            BlendColors();
                // Sends the outer rectangle; a disabled zone only raises the data-model message.
                SendUniformityData(uniformityModel.GradationRect);
            }
            else
            {
                WeakReferenceMessenger.Default.Send("", MessageToken.UpdateUniformityDataModel);
            }
        }

        private void EllipseBlend(Ellipse ellipse, UniformityModel uniformityModel, bool isUpdateImage = true)
        {
            // The ellipse takes the outer rectangle, so with soft edges its clickable area is the
            // outer ellipse.
            ellipse.Width = uniformityModel.GradationRect.Width;
            ellipse.Height = uniformityModel.GradationRect.Height;
            Canvas.SetLeft(ellipse, uniformityModel.GradationRect.X);
            Canvas.SetTop(ellipse, uniformityModel.GradationRect.Y);
            m_BlendBorder.Tag = ellipse.Tag;
            m_BlendBorder.Width = uniformityModel.GradationRect.Width;
            m_BlendBorder.Height = uniformityModel.GradationRect.Height;
            if (uniformityModel.IsEnable)
            {
                // The frame is only ever shown here, never hidden; callers hide it for disabled
                // zones.
                m_BlendBorder.Visibility = Visibility.Visible;
            }
            Canvas.SetLeft(m_BlendBorder, uniformityModel.GradationRect.X);
            Canvas.SetTop(m_BlendBorder, uniformityModel.GradationRect.Y);
            Panel.SetZIndex(m_BlendBorder, ZINDEX_BLEND_BORDER);

            int width = (int)uniformityModel.GradationRect.Width;
            int height = (int)uniformityModel.GradationRect.Height;

            m_BlendPoint.Key = ellipse.Tag.ToString();
            m_BlendPoint.X = uniformityModel.GradationRect.Left;
            m_BlendPoint.Y = uniformityModel.GradationRect.Top;
            m_BlendPoint.Zindex = ZINDEX_BLEND_POINT;
            m_BlendPoint.Move();
            if (uniformityModel.IsEnable)
            {
                m_BlendPoint.IsVisibility = true;
            }
            // The ratio is taken from widths only; heights are assumed to share it.
            double inverseScale = uniformityModel.CenterRect.Width / uniformityModel.GradationRect.Width;
            // The ratio is written back to the model, and the resize handlers divide by it to
            // scale the outer frame.
            uniformityModel.GradationValue = inverseScale;
            if (isUpdateImage)
            {
                // A ratio of 1 or more, including an outer rectangle smaller than the inner one,
                // gets a solid fill instead.
                if (inverseScale > 0 && inverseScale < 1)
                {
                    System.Drawing.Bitmap enlargedBitmap = null;
                    try
                    {
                        enlargedBitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        var bitmapData = enlargedBitmap.LockBits(new System.Drawing.Rectangle(0, 0, enlargedBitmap.Width, enlargedBitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        var stride = bitmapData.Stride;

                        this.opencvUtilController.EllipseUniformityBlend(bitmapData.Scan0, width, height, stride, inverseScale
                            , uniformityModel.ColorR, uniformityModel.ColorG, uniformityModel.ColorB
                            , _defaultColor, _defaultColor, _defaultColor
                        );

                        enlargedBitmap.UnlockBits(bitmapData);
                        // On an exception the ellipse keeps whatever fill it had before.
                        ellipse.Fill = new ImageBrush(ConvertBitmapToBitmapSource(enlargedBitmap));
                    }
                    catch (Exception)
                    {
                        //failed processing
                    }
                    finally
                    {
                        if (enlargedBitmap != null)
                        {
                            enlargedBitmap.Dispose();
                            enlargedBitmap = null;
                        }
                    }
                }
                else
                {
                    ellipse.Fill = new SolidColorBrush(Color.FromRgb(uniformityModel.ColorR, uniformityModel.ColorG, uniformityModel.ColorB));
                }
            }
        }
        /// <summary>
        /// 拡大した楕円画像をbrushに変換し、楕円の塗りつぶしに使う
        /// </summary>
        /// <param name="bitmap"></param>
        /// <returns></returns>
        private BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            MemoryStream memoryStream = new MemoryStream();
            // The bitmap is passed through a BMP stream and loaded with OnLoad, so the result no
            // longer depends on the System.Drawing bitmap disposed afterwards.
            bitmap.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Bmp);
            memoryStream.Position = 0;

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = memoryStream;
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.EndInit();
            return bitmapImage;
        }

        private Rect GetFitRect(Rect outer, Rect inner)
        {
            // The result keeps the inner rectangle's aspect ratio and centre and is scaled until
            // it touches the nearest side of the outer rectangle.
            double centerX = inner.X + inner.Width / 2;
            double centerY = inner.Y + inner.Height / 2;

            double newLeft = centerX - outer.Left;
            double newRight = outer.Right - centerX;
            double newTop = centerY - outer.Top;
            double newBottom = outer.Bottom - centerY;

            double dx = Math.Min(newLeft, newRight);
            double dy = Math.Min(newTop, newBottom);

            // d is the largest scale at which the rectangle fits round its centre, e.g. inner
            // width 100 centred 30 from the nearest side gives 0.6 before the vertical limit is
            // checked.
            double dx1 = dx * 2 / inner.Width;
            double dy1 = dy * 2 / inner.Height;
            double d = Math.Min(dx1, dy1);
            // When d is below 1 the result is smaller than the inner rectangle, and EllipseBlend
            // then uses a solid fill because the ratio exceeds 1.
            double newWidth = inner.Width * d;
            double newHeight = inner.Height * d;
            double newX = centerX - newWidth / 2;
            double newY = centerY - newHeight / 2;
            return new Rect(newX, newY, newWidth, newHeight);

        }

        public void DeleteUniformity(string guid)
        {
            if (m_uiDictionary.ContainsKey(guid))
            {
                UIElement dstElipse = m_uiDictionary[guid];

                // The base layer is only hidden and its bitmap stays, but its key is removed
                // below, so later calls for "Default" find nothing.
                if (guid == "Default")
                {
                    _defaultImage.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // A zone's ellipse and its handles leave both the canvas and the lists.
                    m_Canvas.Children.Remove(dstElipse);
                    foreach (var anch in m_anchorPoints.Where(c => c.Tag == guid).ToList())
                    {
                        m_Canvas.Children.Remove(anch.Thumb);
                        m_anchorPoints.Remove(anch);
                    }

                    m_currentBorder.Visibility = Visibility.Collapsed;
                    m_BlendBorder.Visibility = Visibility.Collapsed;
                    m_BlendPoint.IsVisibility = false;
                    m_ViewModel.HideCursor();
                }

                m_uiDictionary.Remove(guid);

                BlendColors();

                // Sends the whole panel for the base layer, or the last sent rectangle for a zone.
                Rect storeRect = guid == "Default" ? new Rect(_horOffsetCellCount * _cellWidth, _verOffsetCellCount * _cellHeight, _resolutionPanel.Width, _resolutionPanel.Height) : _lastPosRect;
                SendUniformityData(storeRect, true);
            }
        }

        #region zoom

        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // The buttons step by 1 percent and keep the scale between 10 and 100 percent.
            m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale + 0.01));
        }

        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // e.g. from 0.1 this stays at 0.1.
            m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale - 0.01));
        }

        private void UiPage_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Ctrl-wheel uses smaller steps at low zoom so fine control stays possible.
                double delta = 0.1;
                // e.g. at scale 0.4 each notch moves 0.02, at 0.8 it moves 0.05.
                if (m_ViewModel.Scale <= 0.3)
                {
                    delta = 0.01;
                }
                else if (m_ViewModel.Scale <= 0.5)
                {
                    delta = 0.02;
                }
                else if (m_ViewModel.Scale <= 1)
                {
                    delta = 0.05;
                }
                else
                {
                    delta = 0.1;
                }

                if (e.Delta < 0)
                {
                    delta *= -1;
                }

                m_ViewModel.Scale = Math.Max(0.1, Math.Min(1, m_ViewModel.Scale + delta));
                e.Handled = true;
            }
            else if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Shift-wheel scrolls horizontally by a fifth of the wheel delta, i.e. 24 units
                // per notch of 120.
                double dstleft = (double)e.Delta / 5;
                // Subtracting makes a forward wheel notch scroll left.
                dstleft = mainsv.HorizontalOffset - dstleft;
                mainsv.ScrollToHorizontalOffset(dstleft);
                // The vertical offset is restated unchanged.
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
                e.Handled = true;
            }
        }
        #endregion

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                // The hook sits on the window's handle, which receives the raw wheel messages;
                // Page_Unloaded removes it.
                _hwndSource = PresentationSource.FromVisual(window) as HwndSource;
                if (_hwndSource != null)
                {
                    _hwndSource.AddHook(HwndHook);
                }
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_hwndSource != null)
            {
                _hwndSource.RemoveHook(HwndHook);
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(System.Windows.Point pt);

        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEHWHEEL)
            {
                // The signed wheel delta is the high word of wParam and needs a cast to short to
                // keep its sign.
                int delta = (short)((wParam.ToInt64() >> 16) & 0xffff);
                HandleHorizontalScroll(delta);
                // Marking the message handled stops WPF from processing it further.
                handled = true;
                return new IntPtr(1);
            }
            // Every other message passes through untouched.
            return IntPtr.Zero;
        }

        private void HandleHorizontalScroll(int delta)
        {
            // Dispatcherを使用して非同期で処理を実行
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // ScrollViewerの現在の水平オフセットを取得
                    double newOffset = mainsv.HorizontalOffset + (delta / 3.0); // deltaの値をスケーリング

                    // ScrollViewerの水平オフセットを設定
                    mainsv.ScrollToHorizontalOffset(newOffset);
                }
                catch (Exception)
                {
                }
            }));
        }

        #region LDAからのMessage処理に反応

        public void ResetScale()
        {
            // ラインの太さを調整
            double reverscale = 1 / m_ViewModel.Scale;

            // Every Thumb on the canvas is resized, including the shared blend handle.
            foreach (var c in m_Canvas.Children)
            {
                if (c is Thumb)
                {
                    var cast = c as Thumb;
                    if (cast != null)
                    {
                        ResetThumb(cast);
                    }
                }
            }

            // flipに応じて端部ThumbのMouseIconを変更する
            foreach (AnchorPoint pt in m_anchorPoints)
            {
                // With the view turned 90 or 270 degrees, the diagonal resize cursors swap.
                if (m_ViewModel.FlipAngle == 0 || m_ViewModel.FlipAngle == 180)
                {
                    if (pt.AnchorPointType == AnchorPointType.NW || pt.AnchorPointType == AnchorPointType.SE)
                    {
                        pt.Cursor = Cursors.SizeNWSE;
                    }
                    else if (pt.AnchorPointType == AnchorPointType.NE || pt.AnchorPointType == AnchorPointType.SW)
                    {
                        pt.Cursor = Cursors.SizeNESW;
                    }
                }
                else if (m_ViewModel.FlipAngle == 90 || m_ViewModel.FlipAngle == 270)
                {
                    if (pt.AnchorPointType == AnchorPointType.NW || pt.AnchorPointType == AnchorPointType.SE)
                    {
                        pt.Cursor = Cursors.SizeNESW;
                    }
                    else if (pt.AnchorPointType == AnchorPointType.NE || pt.AnchorPointType == AnchorPointType.SW)
                    {
                        pt.Cursor = Cursors.SizeNWSE;
                    }
                }
            }

            // The panel border sits outside the panel by its own thickness, hence the negative
            // offset below.
            _canvasBorder.BorderThickness = new Thickness(reverscale);
            _canvasBorder.Width = _resolutionPanel.Width + reverscale * 2;
            _canvasBorder.Height = _resolutionPanel.Height + reverscale * 2;

            m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;

            Canvas.SetLeft(_canvasBorder, -reverscale);
            Canvas.SetTop(_canvasBorder, -reverscale);

            gridContainerBorder.BorderThickness = new Thickness(2 / m_ViewModel.Scale);

            // The dash array exists only once a zone has been selected.
            if (m_currentBorder.StrokeDashArray != null)
            {
                m_currentBorder.StrokeDashArray = new DoubleCollection { 2 / m_ViewModel.Scale };
            }

            // The rotation centre is taken in scaled size so the view turns round its own centre
            // at any zoom.
            m_ViewModel.FlipCenterX = gridViewbox.Width * m_ViewModel.Scale / 2;
            m_ViewModel.FlipCenterY = gridViewbox.Height * m_ViewModel.Scale / 2;
        }

        #endregion

        #region Private method

        public void BlendColors()
        {
            // _blendBitmap must already exist, so InitBlendImage has to run before the first call.
            IntPtr pBackBuffer = _blendBitmap.BackBuffer;
            int blendBufferStride = _blendBitmap.BackBufferStride;
            int blendBufferBPP = _blendBitmap.Format.BitsPerPixel / 8; // 4bytes
            int pixelWidth = _blendBitmap.PixelWidth;
            int pixelHeight = _blendBitmap.PixelHeight;
            // The back buffer is written directly, so it stays locked for the whole pass and a
            // dirty rect is added before unlock.
            _blendBitmap.Lock();
            try
            {

                // The base layer's size comes from whichever element is visible.
                double defaultWidth = _defaultImage.Visibility == Visibility.Visible ? _defaultImage.Width : _projectorBackground.Width;
                double defaultHeight = _defaultImage.Visibility == Visibility.Visible ? _defaultImage.Height : _projectorBackground.Height;

                double horOffsetWidth = _cellWidth * _horOffsetCellCount;
                double verOffsetHeight = _cellHeight * _verOffsetCellCount;
                // ラスター化したい要素を含む親キャンバス
                var canvas = new Canvas { Width = pixelWidth, Height = pixelHeight, Background = Brushes.Transparent };

                if (_defaultImage.Source != null && _defaultImage.Visibility == Visibility.Visible)
                {
                    var image = new Image()
                    {
                        Width = defaultWidth,
                        Height = defaultHeight,
                        Stretch = Stretch.UniformToFill,
                        Source = _defaultBitmap,
                    };

                    Canvas.SetLeft(image, horOffsetWidth);
                    Canvas.SetTop(image, verOffsetHeight);
                    canvas.Children.Add(image);
                }
                else
                {
                    // Without a visible base image the neutral background colour fills the panel
                    // area.
                    var rect = new Rectangle
                    {
                        Width = defaultWidth,
                        Height = defaultHeight,
                        Fill = _projectorBackground.Fill,
                    };
                    Canvas.SetLeft(rect, horOffsetWidth);
                    Canvas.SetTop(rect, verOffsetHeight);
                    canvas.Children.Add(rect);
                }

                // The canvas is not in the visual tree, so it must be measured and arranged by
                // hand before RenderTargetBitmap can render it.
                canvas.Measure(new Size(canvas.Width, canvas.Height));
                canvas.Arrange(new Rect(0, 0, canvas.Width, canvas.Height));

                // Pbgra32 is premultiplied; for the opaque base layer that is the same as straight
                // colour.
                var fontRender = new RenderTargetBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32);
                fontRender.Render(canvas);

                int stride = (fontRender.PixelWidth * fontRender.Format.BitsPerPixel + 7) / 8;
                byte[] buffer = new byte[fontRender.PixelHeight * stride];
                fontRender.CopyPixels(buffer, stride, 0);

                byte tempDefaultColor = (byte)_defaultColor;
                // Output indexes match source indexes, so this relies on both bitmaps sharing
                // width and stride.
                for (int i = 0; i < buffer.Length; i += 4)
                {
                    // Pixels the base layer covers become opaque; the margins are reset to neutral
                    // and made transparent.
                    if (buffer[i + 3] != 0) // Alpha
                    {
                        Marshal.WriteByte(pBackBuffer, i, buffer[i]);
                        Marshal.WriteByte(pBackBuffer, i + 1, buffer[i + 1]);
                        Marshal.WriteByte(pBackBuffer, i + 2, buffer[i + 2]);
                        Marshal.WriteByte(pBackBuffer, i + 3, 0xFF);
                    }
                    else
                    {
                        Marshal.WriteByte(pBackBuffer, i, tempDefaultColor);
                        Marshal.WriteByte(pBackBuffer, i + 1, tempDefaultColor);
                        Marshal.WriteByte(pBackBuffer, i + 2, tempDefaultColor);
                        Marshal.WriteByte(pBackBuffer, i + 3, 0);
                    }
                }
                // Zones are applied in dictionary order, not by ZIndex.
                foreach (string guid in m_uiDictionary.Keys)
                {
                    if (guid != "Default")
                    {
                        if (m_uiDictionary[guid] is Ellipse dstElipse)
                        {
                            if (dstElipse.Visibility == Visibility.Visible)
                            {
                                double dwidth = dstElipse.Width;
                                double dheight = dstElipse.Height;
                                double left = Canvas.GetLeft(dstElipse);
                                double top = Canvas.GetTop(dstElipse);


                                // Each zone is rendered on its own canvas, so overlapping zones
                                // combine one after another in the back buffer.
                                Canvas dcanvas = new Canvas { Width = pixelWidth, Height = pixelHeight, Background = Brushes.Transparent };
                                // Aliased edges keep the zone edge from leaving half-covered
                                // pixels that would blend at reduced strength.
                                RenderOptions.SetEdgeMode(dcanvas, EdgeMode.Aliased);

                                // A fresh ellipse is needed because the canvas one has opacity 0;
                                // this copy draws the same fill at full opacity.
                                Ellipse customEllipse = new Ellipse()
                                {
                                    Width = dwidth,
                                    Height = dheight,
                                    StrokeThickness = 0,
                                    Fill = dstElipse.Fill,
                                };

                                Canvas.SetLeft(customEllipse, left);
                                Canvas.SetTop(customEllipse, top);
                                dcanvas.Children.Add(customEllipse);

                                dcanvas.Measure(new Size(pixelWidth, pixelHeight));
                                dcanvas.Arrange(new Rect(0, 0, pixelWidth, pixelHeight));
                                RenderTargetBitmap rtb = new RenderTargetBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Pbgra32);
                                rtb.Render(dcanvas);

                                int stride_ = (rtb.PixelWidth * rtb.Format.BitsPerPixel + 7) / 8;
                                byte[] buffer_ = new byte[rtb.PixelHeight * stride_];
                                rtb.CopyPixels(buffer_, stride_, 0);

                                if (_isDLP == true) // 白抜きの時
                                {
                                    for (int i = 0; i < buffer_.Length; i += 4)
                                    {
                                        // Only pixels the zone covers change; the multiplied
                                        // result is made opaque.
                                        if (buffer_[i + 3] != 0) // あるとこだけdefaultとブレンド
                                        {
                                            byte dBlue = Marshal.ReadByte(pBackBuffer, i);
                                            byte dGreen = Marshal.ReadByte(pBackBuffer, i + 1);
                                            byte dRed = Marshal.ReadByte(pBackBuffer, i + 2);
                                            // On this path colours multiply: 255 leaves the base
                                            // unchanged, e.g. base 200 under zone 128 becomes 100.
                                            byte blendBlue = (byte)((dBlue * buffer_[i]) / 255);
                                            byte blendGreen = (byte)((dGreen * buffer_[i + 1]) / 255);
                                            byte blendRed = (byte)((dRed * buffer_[i + 2]) / 255);

                                            Marshal.WriteByte(pBackBuffer, i, blendBlue);
                                            Marshal.WriteByte(pBackBuffer, i + 1, blendGreen);
                                            Marshal.WriteByte(pBackBuffer, i + 2, blendRed);
                                            Marshal.WriteByte(pBackBuffer, i + 3, 0xFF);
                                        }
                                    }
                                }
                                else // 黒抜きの時
                                {
                                    for (int i = 0; i < buffer_.Length; i += 4)
                                    {
                                        if (buffer_[i + 3] != 0) // あるとこだけdefaultとブレンド
                                        {
                                            byte dBlue = Marshal.ReadByte(pBackBuffer, i);
                                            byte dGreen = Marshal.ReadByte(pBackBuffer, i + 1);
                                            byte dRed = Marshal.ReadByte(pBackBuffer, i + 2);
                                            byte blendBlue;
                                            byte blendGreen;
                                            byte blendRed;
                                            // On the grey path, a neutral base takes the zone
                                            // colour as is, and a neutral zone leaves the base
                                            // untouched.
                                            if (dBlue == 127 && dGreen == 127 && dRed == 127)
                                            {
                                                blendBlue = buffer_[i];
                                                blendGreen = buffer_[i + 1];
                                                blendRed = buffer_[i + 2];
                                            }
                                            else if (buffer_[i] == 127 && buffer_[i + 1] == 127 && buffer_[i + 2] == 127)
                                            {
                                                // A neutral zone pixel leaves the base pixel and its
                                                // alpha as they are.
                                                continue;
                                            }
                                            else
                                            {
                                                {
                                                    // Both values go to a 0.5 to 2 gain where 127 is 1,
                                                    // the gains multiply, and the product goes back to a
                                                    // byte.
                                                    var dif = MapRGBToLCDBlendValue(dBlue);
                                                    var tgt = MapRGBToLCDBlendValue(buffer_[i]);
                                                    blendBlue = MapLCDBlendValueToRGB(dif * tgt);
                                                }
                                                {
                                                    var dif = MapRGBToLCDBlendValue(dGreen);
                                                    var tgt = MapRGBToLCDBlendValue(buffer_[i + 1]);
                                                    blendGreen = MapLCDBlendValueToRGB(dif * tgt);
                                                }
                                                {
                                                    var dif = MapRGBToLCDBlendValue(dRed);
                                                    var tgt = MapRGBToLCDBlendValue(buffer_[i + 2]);
                                                    blendRed = MapLCDBlendValueToRGB(dif * tgt);
                                                }
                                            }
                                            {
                                                Marshal.WriteByte(pBackBuffer, i, blendBlue);
                                                Marshal.WriteByte(pBackBuffer, i + 1, blendGreen);
                                                Marshal.WriteByte(pBackBuffer, i + 2, blendRed);
                                                Marshal.WriteByte(pBackBuffer, i + 3, 0xFF);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An entry other than "Default" that is not an Ellipse is logged and
                            // skipped.
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(
                                    DebugInfo.FormatMessage("ellipse is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }
                        }
                    }
                }

                // Rectangleのように一つ一つ取るには影響のない部分も影響してしまうのでできない
                var dirtyRect = new Int32Rect(0, 0, pixelWidth, pixelHeight);

                _blendBitmap.AddDirtyRect(dirtyRect);
            }
            finally
            {
                _blendBitmap.Unlock();
            }

            if (_blendBitmap != null)
            {
                // A copy is kept for sending so the hotspot pass can rewrite the displayed bitmap
                // afterwards without changing what is sampled.
                _sendBitmap = DeepCopy(_blendBitmap);
            }
            
            // The hotspot pass runs after the copy, so it changes only the displayed bitmap, not
            // what is sent.
            CalcChromaOnlyHotspot();
        }
        private double MapRGBToLCDBlendValue(byte colorValue)
        {
            double targetBlendValue;
            // e.g. 63 gives 0.748 and 126 gives 0.996; 127 gives exactly 1.
            if (colorValue < 127)
            {
                // Below 127 the mapping is linear from 0.5 at 0 towards 1; from 127 up it is
                // (v+1)/128, giving 1 at 127 and 2 at 255.
                targetBlendValue = 0.5 + (double)colorValue / 254;
            }
            else
            {
                // e.g. 200 gives 201/128 ≈ 1.570, which MapLCDBlendValueToRGB turns back into 200.
                targetBlendValue = (colorValue + 1) / 128d;
            }
            return targetBlendValue;
        }
        /// <summary>
        /// 加重平均で求めたblendValue値（LCD画像のブレンド時に使用）をRGB値に変換する
        /// </summary>
        /// <param name="blendValue"></param>
        /// <returns></returns>
        private byte MapLCDBlendValueToRGB(double blendValue)
        {
            byte colorValue;
            // A gain of exactly 1 takes the else branch and gives 127, the neutral grey.
            if (blendValue < 1)
            {
                // 一定以下の値にすると画面の周辺部分が濃い色になる
                if (blendValue < 0.5)
                {
                    // Gains below 0.5 are raised to 0.5 so the result never falls below byte 0.
                    blendValue = 0.5;
                }
                // e.g. a gain of 0.75 gives (0.25)*254 = 63.5, rounded to 64.
                colorValue = (byte)Math.Round((blendValue - 0.5) * 254, MidpointRounding.AwayFromZero);
            }
            else
            {
                // 小数点以下誤差で>2になるケースがある
                if (blendValue > 2)
                {
                    blendValue = 2;
                }
                // e.g. a gain of 1.5 gives 1.5*128-1 = 191.
                colorValue = (byte)Math.Round(blendValue * 128 - 1, MidpointRounding.AwayFromZero);
            }

            return colorValue;
        }

        private void SendUniformityData(Rect updateRect, bool isUpdateDataModel = true, bool isStore = true)
        {
            // An empty rectangle sends nothing and does not trigger a data-model update either.
            if (updateRect.IsEmpty)
            {
                return;
            }

            // Every call in this class leaves isStore at its default, so the flag is set true on
            // each send.
            if (isStore)
            {
                flexibleParam.bIsStore = true;
            }
            else
            {
                flexibleParam.bIsStore = false;
            }
            
            // The panel area in container coordinates; the margins are never sent.
            Rect range = new Rect(_horOffsetCellCount * _cellWidth , _verOffsetCellCount * _cellHeight, _resolutionPanel.Width, _resolutionPanel.Height);

            if (_isDLP)
            {
                // The first path sends only the cells the change touches; the grey path always
                // resends the whole panel.
                updateRect.Intersect(range);
            }
            else
            {
                updateRect = range;
            }

            if (!updateRect.IsEmpty)
            {
                // Shifted so that 0 is the panel's top-left corner.
                updateRect.X = updateRect.X - _horOffsetCellCount * _cellWidth;
                updateRect.Y = updateRect.Y - _verOffsetCellCount * _cellHeight;

                // Left and top round up and right and bottom round down, so only grid points
                // inside the rectangle are sent; e.g. left 70 with 64-wide cells starts at point
                // 2.
                int left = updateRect.Left % _cellWidth == 0 ? (int)(updateRect.Left / _cellWidth) : (int)(updateRect.Left / _cellWidth) + 1;
                // Right and bottom round down, e.g. a right edge of 700 with 64-wide cells ends at
                // point 10; a 1920-wide panel ends at point 30, the last of its 31 points.
                int right = (int)(updateRect.Right / _cellWidth);
                int top = updateRect.Top % _cellHeight == 0 ? (int)(updateRect.Top / _cellHeight) : (int)(updateRect.Top / _cellHeight) + 1;
                int bottom = (int)(updateRect.Bottom / _cellHeight);

                // Counts are inclusive grid points, so a span of points 2 to 5 gives 4.
                int width = right - left + 1;
                // A rectangle that lies between two grid points gives a width or height of 0, an
                // empty buffer and loops that do not run.
                int height = bottom - top + 1;

                if (_isDLP)
                {
                    changeArea.Position.X = left;
                    changeArea.Position.Y = top;
                    changeArea.Size.Width = width;
                    changeArea.Size.Height = height;
                }
                else
                {
                    // The grey path always uploads the device's full table from origin 0, 0.
                    changeArea.Position.X = 0;
                    changeArea.Position.Y = 0;
                    changeArea.Size.Width = flexibleParam.gridCountX;
                    changeArea.Size.Height = flexibleParam.gridCountY;
                }

                
                // The buffer is sized to the area sent, so its length must match the loops below.
                pColorRGB = new RmiaColorFloatRGB[(int)changeArea.Size.Width * (int)changeArea.Size.Height];

                // _sendBitmap comes from BlendColors, so BlendColors must have run before any
                // send.
                IntPtr pBackBuffer = _sendBitmap.BackBuffer;
                int stride = _sendBitmap.BackBufferStride;
                int bpp = _sendBitmap.Format.BitsPerPixel / 8; // 4bytes
                _sendBitmap.Lock();
                try
                {
                    int dataIndex = 0;
                    if (_isDLP)
                    {
                        for (int y = top; y <= bottom; ++y)
                        {
                            for (int x = left; x <= right; ++x)
                            {
                                // Each grid point samples the single pixel at its cell corner,
                                // shifted past the margin.
                                int i = ((y + _verOffsetCellCount) * (int)_cellHeight) * stride + ((x + _horOffsetCellCount) * (int)_cellWidth) * bpp;
                                byte blue = Marshal.ReadByte(pBackBuffer, i);
                                byte green = Marshal.ReadByte(pBackBuffer, i + 1);
                                byte red = Marshal.ReadByte(pBackBuffer, i + 2);

                                // e.g. a byte of 204 is sent as 0.8.
                                pColorRGB[dataIndex].B = blue / 255f;
                                pColorRGB[dataIndex].G = green / 255f;
                                pColorRGB[dataIndex].R = red / 255f;
                                dataIndex++;
                            }
                        }
                    }
                    else
                    {
                        for (int y = 0; y < flexibleParam.gridCountY; ++y)
                        {
                            for (int x = 0; x < flexibleParam.gridCountX; ++x)
                            {
                                // Table points outside the panel grid are skipped but still
                                // counted, so dataIndex follows the table's row layout.
                                if (y >= top && y <= bottom && x >= left && x <= right)
                                {
                                    int i = ((y + _verOffsetCellCount) * (int)_cellHeight) * stride + ((x + _horOffsetCellCount) * (int)_cellWidth) * bpp;
                                    byte blue = Marshal.ReadByte(pBackBuffer, i);
                                    byte green = Marshal.ReadByte(pBackBuffer, i + 1);
                                    byte red = Marshal.ReadByte(pBackBuffer, i + 2);

                                    // Maps a byte to a signed step: 255 gives +max, 0 gives −max,
                                    // e.g. with max 100 a value of 127 gives 0.
                                    pColorRGB[dataIndex].B = (int)Math.Round(_correctionMax - (_correctionMax * 2 * ((255 - blue) / 255f)), MidpointRounding.AwayFromZero);
                                    pColorRGB[dataIndex].G = (int)Math.Round(_correctionMax - (_correctionMax * 2 * ((255 - green) / 255f)), MidpointRounding.AwayFromZero);
                                    pColorRGB[dataIndex].R = (int)Math.Round(_correctionMax - (_correctionMax * 2 * ((255 - red) / 255f)), MidpointRounding.AwayFromZero);
                                }
                                dataIndex++;
                            }
                        }
                    }
                }
                finally
                {
                    _sendBitmap.Unlock();
                }
                // The view model gets the area in grid points and the colours in row order.
                m_ViewModel.SendUniformityData(flexibleParam, changeArea, pColorRGB);
            }

            if (isUpdateDataModel)
            {
                // Raised even when the area became empty after clipping.
                WeakReferenceMessenger.Default.Send("", MessageToken.UpdateUniformityDataModel);
            }
        }

        private WriteableBitmap DeepCopy(WriteableBitmap original)
        {
            
           // The copy has the same size, resolution, format and palette, so the original's stride
           // fits it.
           var bitmap = new WriteableBitmap(original.PixelWidth, original.PixelHeight, original.DpiX, original.DpiY, original.Format, original.Palette);

            int stride = original.BackBufferStride;

            byte[] imageData = new byte[original.PixelHeight * stride];

            // Pixels go through a managed array, so the copy shares no buffer with the original.
            original.CopyPixels(imageData, stride, 0);

            bitmap.WritePixels(new Int32Rect(0, 0, original.PixelWidth, original.PixelHeight), imageData, stride, 0);

            return bitmap;
        }

        private void CalcChromaOnlyHotspot()
        {
            // Runs only in mode 1; otherwise the displayed composite stays as BlendColors left it.
            if(_flexibleCorrectionMode != 1)
            {
                return;
            }

            int w = _blendBitmap.PixelWidth;
            int h = _blendBitmap.PixelHeight;
            int stride = _blendBitmap.BackBufferStride;
            int bitsPerPixel = _blendBitmap.Format.BitsPerPixel / 8;

            // The size assumes no row padding; with Bgra32 the stride is always width*4, so this
            // holds.
            byte[] pixelBuffer = new byte[w * h * bitsPerPixel];
            _blendBitmap.CopyPixels(pixelBuffer, stride, 0);

            // Red, green and blue go into separate planes so the centre and each pixel can be
            // looked up by position.
            float[,,] floatData = ConvertToFloatArray(pixelBuffer, w, h);

            // The centre is taken over the whole canvas including margins, rounding an odd total
            // up.
            int centerCellX = (_horCellCount + (_horOffsetCellCount * 2 )) / 2 + (_horCellCount + (_horOffsetCellCount * 2 )) % 2;
            int centerCellY = (_verCellCount + (_verOffsetCellCount * 2 )) / 2 + (_verCellCount + (_verOffsetCellCount * 2 )) % 2;
            // e.g. 30 cells with 15-cell margins give centre cell 30, so x is 1920 with 64-wide
            // cells, the middle of the panel.
            int centerX = centerCellX * (int)_cellWidth;
            int centerY = centerCellY * (int)_cellHeight;

            // 中心値計算
            CalculateCenterValues(floatData, centerX, centerY, out float rByg, out float bByg);

            // The pixel buffer is rewritten in place and then written back to the displayed
            // bitmap.
            ProcessAllPixels(pixelBuffer, floatData, w, h, rByg, bByg);

            Int32Rect rect = new Int32Rect(0, 0, w, h);
            _blendBitmap.WritePixels(rect, pixelBuffer, stride, 0);
        }
        private float[,,] ConvertToFloatArray(byte[] pixelBuffer, int width, int height)
        {
            float[,,] floatData = new float[width, height, 3];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // This index assumes rows have no padding, as the buffer size above does.
                    int index = (y * width + x) * BYTES_PER_PIXEL;
                    // Values are stored inverted so 0 means no reduction and 1 means full
                    // reduction, in R, G, B order.
                    floatData[x, y, 0] =1 - pixelBuffer[index + 2] / 255f;
                    floatData[x, y, 1] =1 - pixelBuffer[index + 1] / 255f;
                    floatData[x, y, 2] =1 - pixelBuffer[index + 0] / 255f;
                }
            }

            return floatData;
        }
        private void CalculateCenterValues(float[,,] floatData, int x, int y, out float rByg, out float bByg)
        {
            // e.g. a reduction of 0.5 gives a gain of 2; 0.75 gives 4.
            float centerVr = 1f / (1f - Math.Min(floatData[x, y, 0], UNIF_LIMIT));
            float centerVg = 1f / (1f - Math.Min(floatData[x, y, 1], UNIF_LIMIT));
            float centerVb = 1f / (1f - Math.Min(floatData[x, y, 2], UNIF_LIMIT));

            // Red and blue gains at the centre are taken relative to green and used as the target
            // ratio for every pixel.
            rByg = centerVr / centerVg;
            bByg = centerVb / centerVg;
        }
        private void ProcessAllPixels(byte[] pixelBuffer, float[,,] floatData, int width, int height, float rByg, float bByg)
        {
            for (int y = 0; y < height; y++)
            {
                // Only panel pixels are processed; margins are left untouched.
                if (y < _verOffsetCellCount * _cellHeight)
                {
                    continue;
                }
                if (y > _verOffsetCellCount * _cellHeight + _resolutionPanel.Height)
                {
                    break;
                }
                for (int x = 0; x < width; x++)
                {
                    if (x < _horOffsetCellCount * _cellWidth)
                    {
                        continue;
                    }

                    if (x > _horOffsetCellCount * _cellWidth + _resolutionPanel.Width)
                    {
                        break;
                    }
                    float destR = floatData[x, y, 0];
                    float destG = floatData[x, y, 1];
                    float destB = floatData[x, y, 2];

                    // Each channel's reduction becomes a gain 1/(1−v), capped as at the centre.
                    Vector3 destV = new Vector3(
                        1f / (1f - Math.Min(destR, UNIF_LIMIT)),
                        1f / (1f - Math.Min(destG , UNIF_LIMIT)),
                        1f / (1f - Math.Min(destB , UNIF_LIMIT))
                    );

                    // Green is fixed at 1 and red and blue scaled so each pixel's ratio to green
                    // matches the centre's.
                    Vector3 outV = new Vector3(
                        1f / (destV.X / destV.Y / rByg),
                        1f,
                        1f / (destV.Z / destV.Y / bByg)
                        );

                    // If a channel goes above 1, all three are divided by the largest so it
                    // becomes 1 and the ratios hold.
                    if (outV.X > outV.Y && outV.X >= outV.Z)
                    {
                        outV.Y = outV.Y / outV.X;
                        outV.Z = outV.Z / outV.X;
                        outV.X = 1;
                    }
                    else if (outV.Z > outV.Y)
                    {
                        outV.Y = outV.Y / outV.Z;
                        outV.X = outV.X / outV.Z;
                        outV.Z = 1;
                    }

                    int index = (y * width + x) * BYTES_PER_PIXEL;
                    // Values are truncated to bytes, e.g. 0.5 gives 127.
                    pixelBuffer[index] = (byte)((outV.Z * 255));
                    pixelBuffer[index + 1] = (byte)((outV.Y * 255));
                    pixelBuffer[index + 2] = (byte)((outV.X * 255));
                    // Every processed pixel becomes opaque.
                    pixelBuffer[index + 3] = 255;


                }
            }
        }
        #endregion
    }
}
