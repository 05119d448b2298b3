/*
 * Edits masks over an image on a zoomable WPF canvas. The constructor wires pan and zoom mouse
 * handlers and adds a shared set of overlay elements to the canvas once, most of them hidden: the
 * blend border, the curve border, the selection rectangle, two curve control handles with their
 * guide lines, and a blend handle. SetObjectId looks up the output object and sizes the grids and
 * canvas to its resolution plus a margin. It clears any earlier masks through ResetMask, then
 * rebuilds the line mask and the saved masks from the first history entry, and applies flip,
 * rotation and scale to the view model. ResetMask removes only the per-mask elements
 * (m_uiDictionary, m_anchorPoints and the four line/polygon pairs), so the overlays stay on the
 * canvas for reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wpf.Ui.Mvvm.Contracts;
using System.Windows;
using LorviZa.ViewModels;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using LorviZa.Model;
using Microsoft.Win32;
using System.IO;
using System.Windows.Interop;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using LorviZa.Services;
using LorviZa.Controls;
using System.Runtime.InteropServices;
using LorviZa.Views.Windows;
using System.Runtime.CompilerServices;
using GarvoLio.Enumeration;
using IIAController.Controller;
using LorviZa.Controller;
using System.Security.Cryptography;
using log4net;
using System.Windows.Documents;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages
{
    public partial class FmpMaskingAdjustPanel : UiPage
    {
        /// <summary>
        /// Assigned only when the loaded object has at least one adjust info whose mask history is
        /// not empty; otherwise it keeps the value from an earlier SetObjectId call.
        /// </summary>
        private MaskAdjustData _maskAdjustData;
        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(Point pt);

        /// <summary>
        /// Windows message id for horizontal mouse-wheel input.
        /// </summary>
        private const int WM_MOUSEHWHEEL = 0x020E;

        private HwndSource _hwndSource;

        /// <summary>
        /// Set by SetObjectId before the object is looked up, so it holds the id even when the
        /// lookup fails.
        /// </summary>
        private string _objectId = "";

        /// <summary>
        /// The same instance becomes the DataContext in the constructor, so the page bindings and
        /// the code here share one view model.
        /// </summary>
        public FmpMaskingAdjustPanelViewModel m_ViewModel = new FmpMaskingAdjustPanelViewModel();
        /// <summary>
        /// Per-mask canvas elements keyed by string. ResetMask removes every value from the canvas
        /// and then swaps in a new, empty dictionary.
        /// </summary>
        private Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();
        public ZoomCanvas m_Canvas;
        public bool isAllEnable;
        public System.Windows.Controls.Image m_DefaultImage;
        private bool m_IsInit = false;
        private bool m_IskeyboradMove = false;
        private Point m_CurrentPolygonPoint;
        private double m_BlendMaxHeight;
        private double m_BlendMaxWidth;

        /// <summary>
        /// Handle for the blend region. Its Thumb gets its own down, drag and drag-completed
        /// handlers but shares the curve handles' MouseMove handler.
        /// </summary>
        AnchorPoint m_BlendPoint = new AnchorPoint() { Width = 10, Height = 10 };
        Rectangle m_BlendBorder = new Rectangle();
        private FrameworkElement m_currentSeletedUIelement = null;

        //Bezier
        AnchorPoint m_BezierPoint1 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        AnchorPoint m_BezierPoint2 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        /// <summary>
        /// Guide lines drawn from the curve control handles. They start hidden and are stroked with
        /// the shared border brush.
        /// </summary>
        Line m_BezierLine1;
        Line m_BezierLine2;
        
        //4点選択
        Polygon m_LineLeftPolygon = new Polygon();
        /// <summary>
        /// The four polygons and the four Line fields that follow make up the four-point selection.
        /// ResetMask removes all eight from the canvas.
        /// </summary>
        Polygon m_LineRightPolygon = new Polygon();
        Polygon m_LineUpPolygon = new Polygon();
        Polygon m_LineDownPolygon = new Polygon();
        public Line m_LineLeft = new Line();
        public Line m_LineRight = new Line();
        public Line m_LineUp = new Line();
        public Line m_LineDown = new Line();
        /// <summary>
        /// ResetMask removes each point's Thumb from the canvas and replaces the list, so any
        /// handle left in the old list is no longer shown.
        /// </summary>
        private List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();

        /// <summary>
        /// Vertex count bounds for polygon masks, from 3 to 20 inclusive.
        /// </summary>
        private int m_polygonMaxCount = 20;
        private int m_polygonMinCount = 3;

        Rectangle m_currentBorder = new Rectangle();
        LorviZa.Controls.CubicBezierPolygon m_currentBezierBorder = new LorviZa.Controls.CubicBezierPolygon();
        /// <summary>
        /// Several overlays divide this by the view model's Scale. At Scale 0.5 the stroke is 4.0
        /// canvas units, which renders at about 2 screen pixels once the canvas is scaled.
        /// </summary>
        double m_borderThickness = 2.0;
        SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(03, 165, 217));
        /// <summary>
        /// Fill brush is black and the invert brush is white. The canvas background uses the invert
        /// brush.
        /// </summary>
        SolidColorBrush m_FillColorBrush = Brushes.Black;
        SolidColorBrush m_InvertColorBrush = Brushes.White;
        public LorviZa.Controls.CubicBezierPolygon m_currentpolygon;
        private LorviZa.Controls.AnchorPoint? m_currentAnchorPoint;
        private System.Windows.Controls.Image m_currentImage;
        private System.Windows.Shapes.Ellipse m_currentellipse;

        private Resolution _resolutionInfo;

        private double _zoom = 0.25;

        public FmpMaskingAdjustPanel()
        {
            // The DataContext is set before InitializeComponent so bindings resolve against the
            // view model when the XAML first loads.
            DataContext = m_ViewModel;

            InitializeComponent();

            //Zoom、PANの機能
            m_Canvas = this._canvas;

            m_Canvas.MouseDown += PanAndZoomCanvas_MouseDown;
            m_Canvas.MouseLeftButtonUp += PanAndZoomCanvas_LeftMouseUp;
            m_Canvas.MouseMove += PanAndZoomCanvas_MouseMove;
            m_Canvas.Background = m_InvertColorBrush;
            AddPanAndZoomCanvasContentMenu(m_Canvas);

            // Not hit-testable, so clicks inside the blend outline reach the elements beneath it.
            m_BlendBorder.IsHitTestVisible = false;
            m_BlendBorder.Tag = string.Empty;
            m_BlendBorder.Fill = Brushes.Transparent;
            // Uses the Scale the view model has at construction time. The value is not tied to
            // later Scale changes by anything in this constructor.
            m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            m_BlendBorder.Stroke = m_BorderColorBrush;

            //Polygon Rectangle
            m_currentBorder.Tag = string.Empty;
            m_currentBorder.IsHitTestVisible = false;
            m_currentBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;

            m_currentBezierBorder.Tag = string.Empty;
            m_currentBezierBorder.Stroke = m_BorderColorBrush;
            m_currentBezierBorder.StrokeThickness = m_borderThickness;
            m_currentBezierBorder.MouseLeftButtonDown += BezierBorder_MouseLeftButtonDown;
            m_currentBezierBorder.MouseRightButtonDown += BezierBorder_MouseRightButtonDown;
            m_currentBezierBorder.MouseMove += BezierBorder_MouseMove;
            m_currentBezierBorder.MouseUp += BezierBorder_MouseUp;
            AddContentMenu(m_currentBezierBorder);

            // Insertion order sets the drawing order. The borders go in first, the guide lines
            // next, and the handle Thumbs last, so handles sit above the lines they connect to.
            m_Canvas.Children.Add(m_BlendBorder);
            m_Canvas.Children.Add(m_currentBezierBorder);
            m_Canvas.Children.Add(m_currentBorder);

            // Each handle's Draw runs before its Thumb is wired up and added to the canvas below.
            m_BlendPoint.Draw();
            m_BezierPoint1.Draw();
            m_BezierPoint2.Draw();

            // Both curve handles share one set of handlers, so those handlers must work out which
            // handle fired from the event sender.
            m_BezierPoint1.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            m_BezierPoint1.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BezierPoint1.Thumb.DragDelta += BezierThumb_DragDelta;
            m_BezierPoint1.Thumb.DragCompleted += BezierThumb_DragCompleted;

            m_BezierPoint2.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            m_BezierPoint2.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BezierPoint2.Thumb.DragDelta += BezierThumb_DragDelta;
            m_BezierPoint2.Thumb.DragCompleted += BezierThumb_DragCompleted;

            m_BlendPoint.Thumb.PreviewMouseLeftButtonDown += Thumb_MouseLeftButtonDown;
            m_BlendPoint.Thumb.MouseMove += BezierThumb_MouseMove;
            m_BlendPoint.Thumb.DragDelta += BlendThumb_DragDelta;
            m_BlendPoint.Thumb.DragCompleted += BlendThumb_DragCompleted;

            m_BezierLine1 = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush};
            m_BezierLine2 = new Line() { StrokeThickness = m_borderThickness / m_ViewModel.Scale, Stroke = m_BorderColorBrush};
            m_Canvas.Children.Add(m_BezierLine1);
            m_Canvas.Children.Add(m_BezierLine2);

            m_Canvas.Children.Add(m_BezierPoint1.Thumb);
            m_Canvas.Children.Add(m_BezierPoint2.Thumb);
            m_Canvas.Children.Add(m_BlendPoint.Thumb);

            // Initial state: of the overlays, only the curve border is visible. The blend border,
            // blend handle, selection rectangle and curve guides start hidden.
            m_BlendPoint.IsVisibility = false;
            m_currentBorder.Visibility = Visibility.Hidden;
            m_currentBezierBorder.Visibility = Visibility.Visible;
            m_BlendBorder.Visibility = Visibility.Hidden;

            m_BezierPoint1.IsVisibility = false;
            m_BezierPoint2.IsVisibility = false;
            m_BezierLine1.Visibility = Visibility.Hidden;
            m_BezierLine2.Visibility = Visibility.Hidden;
        }
        public void SetObjectId(string objectId)
        {
            _objectId = objectId;
            // The `as` cast yields null when the stored object is not an FmpOutput. Sizing and
            // mask loading are then skipped, but the scale at the end is still applied.
            var fmpOutput = (IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as LorviZa.Model.FmpOutput);
            if (fmpOutput is not null)
            {
                this._resolutionInfo = fmpOutput.FmpInfo.ResolutionInfo;
                double blankSpace;
                // The margin is 400 if either dimension reaches 1920 by 1080, otherwise 200. For
                // example, 1920x1080 gives grids of 2720x1880, and 1280x720 gives 1680x1120.
                if (_resolutionInfo.Width >= 1920 || _resolutionInfo.Height >= 1080)
                {
                    blankSpace = 400.0;
                }
                else
                {
                    blankSpace = 200.0;
                }
                this.gridViewbox.Width = this._resolutionInfo.Width + blankSpace * 2;
                this.gridViewbox.Height = this._resolutionInfo.Height + blankSpace * 2;
                this.gridContainer.Width = this._resolutionInfo.Width + blankSpace * 2;
                this.gridContainer.Height = this._resolutionInfo.Height + blankSpace * 2;
                this.gridContainerBorder.Width = this._resolutionInfo.Width + blankSpace * 2;
                this.gridContainerBorder.Height = this._resolutionInfo.Height + blankSpace * 2;
                // Both the width and the height come from the container width. For a 2720-wide
                // container that is 2720/32 = 85.
                this.gridOutSideBorder.Width = this.gridContainerBorder.Width / 32.0;
                this.gridOutSideBorder.Height = this.gridContainerBorder.Width / 32.0;
                // The canvas is exactly the image size, inset by the margin on every side, so the
                // image area sits centred in the padded grid.
                this._canvas.Width = this._resolutionInfo.Width;
                this._canvas.Height = this._resolutionInfo.Height;
                this._canvas.Margin = new Thickness(blankSpace);
                this._canvasBorder.Width = this._resolutionInfo.Width;
                this._canvasBorder.Height = this._resolutionInfo.Height;

                // The presence of m_LineLeft marks an earlier load, so the old mask elements are
                // removed before new ones are added.
                if (_canvas.Children.Contains(m_LineLeft))
                {
                    ResetMask();
                }

                // Only the first adjust info and its first history entry are read. The direct cast
                // throws if that entry is not a MaskAdjustData.
                if (fmpOutput.FmpAdjustInfoList.Count != 0 && fmpOutput.FmpAdjustInfoList[0].MaskHistory.AdjustDataList.Count != 0)
                {
                    _maskAdjustData = (MaskAdjustData)fmpOutput.FmpAdjustInfoList[0].MaskHistory.AdjustDataList[0];

                    if (_maskAdjustData.IsInitLine)
                    {
                        // A default (0,0) value for both the right and lower second points counts
                        // as no saved four-point selection.
                        if (_maskAdjustData.LineRightPoint2 == new System.Drawing.Point() && _maskAdjustData.LineLowerPoint2 == new System.Drawing.Point())
                        {
                            //4点選択情報が無い場合
                            InitLineMask();
                        }
                        else
                        {
                            //4点選択情報を復元する
                            ReloadLineMask(_maskAdjustData);
                        }

                        // The "Default" guid is checked before type, so that entry always loads as
                        // the base image. Type 1 is a polygon, 2 an ellipse and 3 an image file,
                        // and any other type is skipped.
                        foreach (MaskDataModel? mask in _maskAdjustData.MaskList)
                        {
                            if ("Default".Equals(mask.guid))
                            {
                                var bi = new BitmapImage();
                                // The path is the workspace string joined directly to filepath,
                                // with no separator inserted. If the file is missing, the default
                                // image is silently skipped.
                                if (File.Exists(ProjectManager.GetInstance().GetFmpSpace(fmpOutput) + mask.filepath))
                                {
                                    var directory = ProjectManager.GetInstance().GetFmpSpace(fmpOutput);
                                    bi.BeginInit();
                                    // OnLoad with a fully read MemoryStream decodes the image
                                    // during EndInit, so the stream can be disposed straight after
                                    // and the file is not held open. Freeze makes the bitmap
                                    // immutable.
                                    bi.CacheOption = BitmapCacheOption.OnLoad;
                                    using (Stream s = new MemoryStream(File.ReadAllBytes(ProjectManager.GetInstance().GetFmpSpace(fmpOutput) + mask.filepath)))
                                    {
                                        bi.StreamSource = s;
                                        bi.EndInit();
                                        bi.Freeze();
                                    }
                                    AddDefaultImage(bi, mask.guid, mask.zIndex, mask.isEnable);
                                }
                            }
                            else if (mask.type == 1)
                            {
                                LoadAddPolygon(mask.isEnable, mask.guid, mask.zIndex, mask.isInvert, mask.isGradation, mask.gradationValue, mask.PointCollection, mask.ContrlPointCollection, mask.left, mask.top);
                            }
                            else if (mask.type == 2)
                            {
                                LoadAddEllipse(mask.isEnable, mask.guid, mask.zIndex, mask.isInvert, mask.isGradation, mask.gradationValue, mask.width, mask.height, mask.left, mask.top);
                            }
                            else if (mask.type == 3)
                            {
                                // No existence check is made here. The joined path goes straight
                                // to LoadAddImage.
                                var maskFile = ProjectManager.GetInstance().GetFmpSpace(fmpOutput) + mask.filepath;
                                LoadAddImage(mask.isEnable, maskFile, mask.guid, mask.zIndex, mask.isInvert, mask.width, mask.height, mask.left, mask.top);
                            }
                        }
                    }
                    else
                    {
                        // With no initialised line data, fresh lines are created and the saved
                        // MaskList is not loaded.
                        InitLineMask();
                    }

                    // Flip flags come from the saved mask settings and are applied only when a
                    // history entry exists.
                    m_ViewModel.FlipX = _maskAdjustData.MaskSetting.FlipX;
                    m_ViewModel.FlipY = _maskAdjustData.MaskSetting.FlipY;

                    SetMaskEnable("Line", _maskAdjustData.IsLineEnable, false);
                }

                // Landscape maps to 0, flipped landscape to 180, clockwise portrait to 90 and
                // counterclockwise portrait to 270. Any other direction leaves FlipAngle
                // unchanged.
                if (fmpOutput.FmpInfo.ImageDirection == ImageDirectionTypes.Landscape)
                {
                    m_ViewModel.FlipAngle = 0;
                }
                else if (fmpOutput.FmpInfo.ImageDirection == ImageDirectionTypes.Landscape_Flipped)
                {
                    m_ViewModel.FlipAngle = 180;
                }
                else if (fmpOutput.FmpInfo.ImageDirection == ImageDirectionTypes.Portrait_Clockwise)
                {
                    m_ViewModel.FlipAngle = 90;
                }
                else if (fmpOutput.FmpInfo.ImageDirection == ImageDirectionTypes.Portrait_Counterclockwise)
                {
                    m_ViewModel.FlipAngle = 270;
                }
            }
            // Runs whether or not the object was found, so the project-wide manual scale is
            // applied on every call.
            m_ViewModel.Scale = ProjectManager.GetInstance().ManualAdjustScale;
            ResetScale(m_ViewModel.Scale);
        }

        /// <summary>
        /// Detaches the masks and the four-point selection from the canvas and hides the overlays,
        /// which stay as canvas children. The overlays are set to Collapsed here, whereas the
        /// constructor hides them with Hidden.
        /// </summary>
        private void ResetMask()
        {
            foreach (var item in m_uiDictionary)
            {
                m_Canvas.Children.Remove(item.Value);
            }
            foreach (var point in m_anchorPoints)
            {
                m_Canvas.Children.Remove(point.Thumb);
            }
            // A new list replaces the old one rather than clearing it, so any other holder of the
            // old list still sees its handles.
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
            SetBezierLineVisibility(false);
            m_currentBorder.Visibility = Visibility.Collapsed;
            m_currentBezierBorder.Visibility = Visibility.Collapsed;
            m_BlendBorder.Visibility = Visibility.Collapsed;
            m_BlendPoint.IsVisibility = false;
            // Clears the selection so no later action targets an element that has been removed.
            m_currentSeletedUIelement = null;
        }
    }
}
