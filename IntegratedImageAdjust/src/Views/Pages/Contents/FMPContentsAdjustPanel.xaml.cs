/*
 * Backs a WPF page for adjusting camera images. It sets up the page's overlay shapes, keeps them a
 * constant on-screen size as the zoom changes, and applies rotate and flip commands to cameras.
 * The constructor makes the view model the DataContext before the XAML loads, and the view model's
 * Scale then drives all sizing: the zoom buttons and slider change it, ResetScale and ResetThumb
 * divide stroke widths and thumb sizes by it, and AdjustViewScrollPosition keeps the scroll
 * position proportional. The camera handlers take an ExposureInfoArea from the sender's
 * DataContext, find the matching CameraObject and CameraController, and store the new orientation
 * on both the camera settings and the UI object. They then push the orientation to the controller,
 * capture a fresh image into the workspace when a content area is linked, and reset that area's
 * detection grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Documents;
using System.Windows.Input;
using LorviZa.ViewModels.Contents;
using WIN = System.Windows.Input;
using System.Windows.Media.Imaging;
using LorviZa.Model;
using LorviZa.ViewModels.Messager;
using System.IO;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using LorviZa.Controller;
using IIAController.Controller;
using LorviZa.Controls;
using static LorviZa.Controls.CubicBezierPolygon;
using LorviZa.ViewModels.Common;
using LorviZa.Service;

namespace LorviZa.Views.Pages.Contents
{
	/// <summary>
	/// FMPContentsAdjustPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class FMPContentsAdjustPanel : Wpf.Ui.Controls.UiPage
    {
        #region Variable

        /// <summary>
        /// Dictionary witch to store all the control
        /// </summary>
        Dictionary<string, UIElement> m_uiDictionary = new Dictionary<string, UIElement>();

        /// <summary>
        /// View model created in the constructor and used as DataContext; its Scale is the divisor
        /// for every size computed in ResetScale and ResetThumb.
        /// </summary>
        public LorviZa.ViewModels.Contents.FMPContentsAdjustPanelViewModel m_ViewModel;

        /// <summary>
        /// The object id
        /// </summary>
        private string _objectId = "";

        private double _opacityValue = 0.7;

        /// <summary>
        /// The current anchor point of blend control
        /// </summary>
        private AnchorPoint m_BlendPoint = new AnchorPoint() { Width = 10, Height = 10 };

        /// <summary>
        /// The current border of blend control
        /// </summary>
        private Rectangle m_BlendBorder = new Rectangle();

        /// <summary>
        /// The resolution information of project.
        /// </summary>
        private Resolution _resolutionInfo = new Resolution() { Width = 1920, Height = 1080 };

        /// <summary>
        /// First bezier handle, drawn once and hidden on first load together with its guide line
        /// m_BezierLine1.
        /// </summary>
        private AnchorPoint m_BezierPoint1 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };

        /// <summary>
        /// Second bezier handle, drawn once and hidden on first load together with its guide line
        /// m_BezierLine2.
        /// </summary>
        private AnchorPoint m_BezierPoint2 = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };

        private int m_polygonMaxCount = 20;

        private int m_polygonMinCount = 3;

        /// <summary>
        /// Guards the one-time overlay setup in UserControl_Loaded, since WPF raises Loaded again
        /// whenever the page is re-added to the visual tree.
        /// </summary>
        private bool m_IsInit;

        private Rectangle m_currentBorder = new Rectangle();

        private CubicBezierPolygon m_currentBezierBorder = new CubicBezierPolygon();

        private double m_borderThickness = 2;

        public bool isAllEnable = false;

        /// <summary>
        /// Stroke color shared by the blend border, the bezier border and both bezier guide lines.
        /// </summary>
        private SolidColorBrush m_BorderColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromRgb(3, 165, 217));
        private SolidColorBrush m_FillColorBrush = Brushes.Black;
        private SolidColorBrush m_InvertColorBrush = Brushes.White;

        /// <summary>
        /// Whether the point is moving by keyboard
        /// </summary>
        private bool m_IskeyboradMove;

        /// <summary>
        /// The current polygon point
        /// </summary>
        private Point m_CurrentPolygonPoint;

        private byte MaskAlphaChannel = 170;

        /// <summary>
        /// The max height of blend control.
        /// </summary>
        private double m_BlendMaxHeight;

        /// <summary>
        /// The max width of blend control.
        /// </summary>
        private double m_BlendMaxWidth;

        /// <summary>
        /// The current selected UIElement control
        /// </summary>
        private FrameworkElement m_currentSeletedUIelement;

        /// <summary>
        /// The current bezier line1
        /// </summary>
        private Line m_BezierLine1;

        /// <summary>
        /// The current bezier line2
        /// </summary>
        private Line m_BezierLine2;

        /// <summary>
        /// The current anchor point
        /// </summary>
        private AnchorPoint m_currentAnchorPoint;

        /// <summary>
        /// The current image
        /// </summary>
        private System.Windows.Controls.Image m_currentImage;

        /// <summary>
        /// The current polygon.
        /// </summary>
        private CubicBezierPolygon m_currentpolygon;

        /// <summary>
        /// The current ellipse
        /// </summary>
        private System.Windows.Shapes.Ellipse m_currentellipse;

        /// <summary>
        /// The anchor points
        /// </summary>
        private List<AnchorPoint> m_anchorPoints = new List<AnchorPoint>();

        /// <summary>
        /// Set only by the AddShapeUIType constructor; it keeps the enum default when the
        /// parameterless constructor is used.
        /// </summary>
        private AddShapeUIType m_AddShapeUIType;

		/// <summary> 
		/// The default image of image adjust panel
		/// </summary>
		public System.Windows.Controls.Image m_DefaultImage = null;

        #endregion

        #region Constructor
        /// <summary>
        /// The view model is assigned to DataContext before InitializeComponent, so XAML bindings
        /// resolve against it as soon as the elements are created.
        /// </summary>
        public FMPContentsAdjustPanel()
        {
            m_ViewModel = new LorviZa.ViewModels.Contents.FMPContentsAdjustPanelViewModel();
            DataContext = m_ViewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Constructor of ImageAdjust Panel.
        /// </summary>
        /// <param name="type">the type of add shape UI</param>
        public FMPContentsAdjustPanel(AddShapeUIType type) : this()
        {
			// Runs after this(), so the view model and the XAML elements already exist when the
			// type is stored.
			m_AddShapeUIType = type;

		}
        #endregion

        #region Public method
        /// <summary>
        /// Gets the polygon of the current select.
        /// </summary>
        public CubicBezierPolygon GetCurrentpolygon {
            get {
                return m_currentpolygon;
            }
        }
        /// <summary>
        /// Sets the polygon unselected
        /// </summary>
        private void SetPolygonUnselected(CubicBezierPolygon polygon)
        {
            // Clears the IsSelected flag on every anchor in m_anchorPoints, whatever polygon is
            // passed in.
            foreach (var item in m_anchorPoints)
            {
                item.IsSelected = false;
            }
        }
        #endregion

        #region Component event

        /// <summary>
        /// Happened while the element isloaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The overlay styling and the hiding below happen only once; later Loaded events skip
            // straight to syncing the scale.
            if (!m_IsInit)
            {
                // The blend border does not take hit tests, so mouse input passes through to the
                // elements beneath it.
                m_BlendBorder.IsHitTestVisible = false;
                m_BlendBorder.Tag = string.Empty;
                m_BlendBorder.Fill = Brushes.Transparent;
                m_BlendBorder.StrokeThickness = m_borderThickness;
                m_BlendBorder.Stroke = m_BorderColorBrush;

                m_currentBorder.Tag = string.Empty;

                m_currentBezierBorder.Tag = string.Empty;
                m_currentBezierBorder.Stroke = m_BorderColorBrush;
                m_currentBezierBorder.StrokeThickness = m_borderThickness;

                // Draw is called once for each handle here, before the handles are hidden.
                m_BlendPoint.Draw();

                m_BezierPoint1.Draw();

                m_BezierPoint2.Draw();

                m_BezierLine1 = new Line() { StrokeThickness = m_borderThickness, Stroke = m_BorderColorBrush };
                m_BezierLine2 = new Line() { StrokeThickness = m_borderThickness, Stroke = m_BorderColorBrush };

                // Every overlay starts hidden and is shown only when an element is selected.
                m_BlendPoint.IsVisibility = false;

                m_currentBorder.Visibility = Visibility.Hidden;

                m_BlendBorder.Visibility = Visibility.Hidden;

                m_BezierPoint1.IsVisibility = false;

                m_BezierPoint2.IsVisibility = false;

                m_BezierLine1.Visibility = Visibility.Hidden;

                m_BezierLine2.Visibility = Visibility.Hidden;


                m_IsInit = true;

                // Applies the view model's current Scale to the stroke widths before the scale is
                // read from the project.
                ResetScale();
            }

            // Runs on every load, so the page's zoom follows the project's CameraUIInfo.Scale each
            // time it is shown.
            m_ViewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
        }


        /// <summary>
        /// Moves a GDI bitmap into WPF by encoding it as BMP into a memory stream and decoding that
        /// stream as a BitmapImage.
        /// </summary>
        private BitmapSource ConvertBitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            MemoryStream stream = new MemoryStream();
            bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
            // Save leaves the stream positioned at its end; rewinding it lets the decoder read the
            // image from the first byte.
            stream.Position = 0;

            BitmapImage img = new BitmapImage();
            img.BeginInit();
            img.StreamSource = stream;
            // OnLoad decodes all pixels during EndInit, so the returned image does not depend on
            // the stream afterwards.
            img.CacheOption = BitmapCacheOption.OnLoad;
            img.EndInit();
            return img;
        }

        /// <summary>
        /// Lowers Scale by 0.01 with a floor of 0.1. For example, 0.11 becomes 0.10, and 0.105 is
        /// below the 0.11 threshold, so it snaps to 0.1.
        /// </summary>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            if (m_ViewModel.Scale >= 0.11)
            {
                m_ViewModel.Scale -= 0.01;
            }
            else
            {
                m_ViewModel.Scale = 0.1;
            }
            ResetScale();
        }

        /// <summary>
        /// Raises Scale by 0.01 with a ceiling of 1. For example, 0.98 becomes 0.99, and 0.995
        /// snaps to 1.
        /// </summary>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            if (m_ViewModel.Scale >= 0.99)
            {
                m_ViewModel.Scale = 1;
            }
            else
            {
                m_ViewModel.Scale += 0.01;
            }
            ResetScale();
        }

        /// <summary>
        /// Stroke widths are reset first, and the scroll is corrected only when both scales are
        /// positive, because AdjustViewScrollPosition divides by the old scale.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            double beforeScale = e.OldValue;
            double afterScale = e.NewValue;
            ResetScale();
            if (beforeScale > 0 && afterScale > 0)
            {
                AdjustViewScrollPosition(beforeScale, afterScale);
            }
        }

        /// <summary>
        /// Sizes a thumb to 10/Scale so it stays 10 pixels on screen, and shifts it by half the
        /// growth so it stays centred. At Scale 0.5 the size is 20 and the shift is (10-20)/2 = -5.
        /// The diamond style shifts only X, by √2 times that amount.
        /// </summary>
        private void ResetThumb(System.Windows.Controls.Primitives.Thumb thumb)
        {
            TranslateTransform translate = new TranslateTransform();
            if (thumb.Style == thumb.FindResource("ThumbDiamondStyle") as Style)
            {
                translate.X = Math.Sqrt(2) * (10 - 10 / m_ViewModel.Scale) / 2;
            }
            else
            {
                translate.X = (10 - 10 / m_ViewModel.Scale) / 2;
                translate.Y = (10 - 10 / m_ViewModel.Scale) / 2;
            }

            ScaleTransform scale = new ScaleTransform();
            thumb.BorderThickness = new Thickness(1 / m_ViewModel.Scale);
            thumb.RenderTransform = translate;
            thumb.Height = 10 / m_ViewModel.Scale;
            thumb.Width = 10 / m_ViewModel.Scale;
        }

        public void ResetScale()
        {
            // The bezier border uses a base of 5 while the rectangles use m_borderThickness (2).
            // At Scale 0.5 that gives 10 and 4 before the view scales them back down to 5 and 2
            // pixels.
            m_currentBezierBorder.StrokeThickness = 5 / m_ViewModel.Scale;

            m_currentBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;
            m_BlendBorder.StrokeThickness = m_borderThickness / m_ViewModel.Scale;

            // Only a border that is already dashed gets its dash length rescaled to 2/Scale; a
            // solid border stays solid.
            if (m_currentBorder.StrokeDashArray != null)
            {
                m_currentBorder.StrokeDashArray = new DoubleCollection() { 2 / m_ViewModel.Scale };
            }
        }

        /// <summary>
        /// Keeps the same relative scroll position after a zoom change. The new extent is estimated
        /// by scaling the old extent, minus gridViewbox's margins, by afterScale/beforeScale and
        /// adding the margins back.
        /// </summary>
        private void AdjustViewScrollPosition(double beforeScale,double afterScale)
        {
            if (beforeScale == afterScale)
            {
                return;
            }
            double horizontalOffset = 0;
            double verticalOffset = 0;

            double horizontalMargin = gridViewbox.Margin.Left + gridViewbox.Margin.Right;
            double verticalMargin = gridViewbox.Margin.Top + gridViewbox.Margin.Bottom;
            double oldHorizontalMaxOffset = mainsv.ExtentWidth - mainsv.ViewportWidth;
            double newHorizontalMaxOffset = (mainsv.ExtentWidth - horizontalMargin) * afterScale / beforeScale + horizontalMargin - mainsv.ViewportWidth;
            // Worked example with no margins: old extent 2000, viewport 1000 and offset 500 give
            // an old maximum of 1000; doubling the scale makes the new maximum 4000-1000 = 3000,
            // so the offset becomes 500*3000/1000 = 1500, still halfway.
            if (oldHorizontalMaxOffset > 0 && newHorizontalMaxOffset > 0)
            {
                horizontalOffset = mainsv.HorizontalOffset * newHorizontalMaxOffset / oldHorizontalMaxOffset;
            }
            else if(newHorizontalMaxOffset > 0)
            {
                horizontalOffset = newHorizontalMaxOffset * 0.5;
            }
            // The vertical axis repeats the horizontal calculation using ExtentHeight,
            // ViewportHeight and the top and bottom margins.
            double oldVerticalOffset = mainsv.ExtentHeight - mainsv.ViewportHeight;
            double newVerticalOffset = (mainsv.ExtentHeight - verticalMargin) * afterScale / beforeScale + verticalMargin - mainsv.ViewportHeight;
            if (oldVerticalOffset > 0 && newVerticalOffset > 0)
            {
                verticalOffset = mainsv.VerticalOffset * newVerticalOffset / oldVerticalOffset;
            }
            else if(newVerticalOffset > 0)
            {
                verticalOffset = newVerticalOffset * 0.5;
            }
            mainsv.ScrollToHorizontalOffset(horizontalOffset);
            mainsv.ScrollToVerticalOffset(verticalOffset);
        }
        #endregion

        #region Private method

        /// <summary>
        /// Only Shift+wheel is handled here, as horizontal scrolling. Delta is an int, so a 120
        /// notch gives 24 pixels, and a positive delta moves the view left.
        /// </summary>
        private void gridContainer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (WIN.Keyboard.IsKeyDown(WIN.Key.LeftShift) || WIN.Keyboard.IsKeyDown(WIN.Key.RightShift))
            {
                //x方向への移動量
                double currentPosition = e.Delta / 5;
                currentPosition = mainsv.HorizontalOffset - currentPosition;
                mainsv.ScrollToHorizontalOffset(currentPosition); //スクリーンをスクロールさせる（X座標指定）
                // The vertical offset is set to its own value, so only the horizontal position
                // changes.
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);   //スクリーンをスクロールさせる（Y座標指定）
            }
        }

        /// <summary>
        /// Rotation the camera capture image 90°.
        /// </summary>
        /// <param name="sender">Button control</param>
        /// <param name="e">RoutedEventArgs</param>
        private void BtnRotationAngle_Click(object sender, RoutedEventArgs e)
        {
            // The handler does its work only when the sender is a Wpf.Ui button whose DataContext
            // is an ExposureInfoArea with a camera ID; otherwise it returns without changes.
            if (sender is Wpf.Ui.Controls.Button button)
            {
                if (button.DataContext is ExposureInfoArea exposureInfoArea)
                {
                    if (string.IsNullOrEmpty(exposureInfoArea.CameraID))
                    {
                        return;
                    }

                    // The controller is looked up with camera?.ObjId, so a missing camera yields a
                    // null id; the work below needs both the camera and its controller.
                    CameraObject? camera = MasterDataManager.Default.GetObject(exposureInfoArea.CameraID) as CameraObject;
                    CameraController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camera?.ObjId) as CameraController;
                    if (camera != null && controller != null)
                    {
                        // 90度ずつ階段状に回転させる。270度の時は押されたら0度に戻す。
                        camera.SettingInfo.RotationAngle += 90;
                        // Steps the angle through 0, 90, 180, 270 and back to 0. An angle that is
                        // not a multiple of 90 still advances by 90, and GetCamImageRotation maps
                        // such values to Rotation_0.
                        if (camera.SettingInfo.RotationAngle > 270)
                        {
                            camera.SettingInfo.RotationAngle = 0;
                        }
                        // update the UI cameracontrol info
                        exposureInfoArea.RotationAngle = camera.SettingInfo.RotationAngle;
                        // Both the current flip and the new rotation are passed, so the controller
                        // always receives the full orientation.
                        controller.SetCamImageDirection(GetCamImageFlipTypes(camera.SettingInfo.IsFlip), GetCamImageRotation(camera.SettingInfo.RotationAngle));
                        // A new capture is taken only when the area is linked to a content area,
                        // and the returned path becomes the area's result image.
                        if (!string.IsNullOrEmpty(exposureInfoArea.ContentAreaID))
                        {
                            // update the DataGridControl result image based on the button operation.
                            exposureInfoArea.ResultImagePath = cameraCapture(controller, exposureInfoArea.ContentAreaID, exposureInfoArea.CameraLayoutIndex);
                        }
                        
                        // Clear the UIDetectGrid control of cube and border color to normal.
                        ClearDaetctGrid(camera.ObjId);
                    }
                }
            }
            else
            {
                // The exception is thrown and caught at once so that it can be logged through
                // LogUtils; the handler then returns normally.
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"button is null"));
                }
                catch(InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Turns horizontal flip on for the camera setting and the UI object together, keeping the
        /// current rotation, then captures again and clears the grid just as rotation does.
        /// </summary>
        private void rbnFlip_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton rbn)
            {
                if (rbn.DataContext is ExposureInfoArea exposureInfoArea)
                {
                    if (string.IsNullOrEmpty(exposureInfoArea.CameraID))
                    {
                        return;
                    }

                    CameraObject? camera = MasterDataManager.Default.GetObject(exposureInfoArea.CameraID) as CameraObject;
                    CameraController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camera?.ObjId) as CameraController;
                    if (camera != null && controller != null)
                    {
                        // The chained assignment sets both IsFlip values to true, so the setting
                        // and the UI object cannot disagree.
                        exposureInfoArea.IsFlip = camera.SettingInfo.IsFlip = true;
                        controller.SetCamImageDirection(CamImageFlipTypes.Flip, GetCamImageRotation(camera.SettingInfo.RotationAngle));
                        if (!string.IsNullOrEmpty(exposureInfoArea.ContentAreaID))
                        {
                            // update the DataGridControl result image based on the button operation.
                            exposureInfoArea.ResultImagePath = cameraCapture(controller, exposureInfoArea.ContentAreaID, exposureInfoArea.CameraLayoutIndex);
                        }

                        // Clear the UIDetectGrid control of cube and border color to normal.
                        ClearDaetctGrid(camera.ObjId);
                    }
                }
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"button is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Turns flip off by sending CamImageFlipTypes.None together with the current rotation,
        /// then captures again and clears the grid just as the flip handler does.
        /// </summary>
        private void rbnStay_Click(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton rbn)
            {
                if (rbn.DataContext is ExposureInfoArea exposureInfoArea)
                {
                    if (string.IsNullOrEmpty(exposureInfoArea.CameraID))
                    {
                        return;
                    }

                    CameraObject? camera = MasterDataManager.Default.GetObject(exposureInfoArea.CameraID) as CameraObject;
                    CameraController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camera?.ObjId) as CameraController;
                    if (camera != null && controller != null)
                    {
                        // update the UI cameracontrol info
                        exposureInfoArea.IsFlip = camera.SettingInfo.IsFlip = false;
                        controller.SetCamImageDirection(CamImageFlipTypes.None, GetCamImageRotation(camera.SettingInfo.RotationAngle));
                        if (!string.IsNullOrEmpty(exposureInfoArea.ContentAreaID))
                        {
                            // update the DataGridControl result image based on the button operation.
                            exposureInfoArea.ResultImagePath = cameraCapture(controller, exposureInfoArea.ContentAreaID, exposureInfoArea.CameraLayoutIndex);
                        }

                        // Clear the UIDetectGrid control of cube and border color to normal.
                        ClearDaetctGrid(camera.ObjId);
                    }
                }
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"button is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Clear the UIDetectGrid control of cube and border color to normal.
        /// </summary>
        /// <param name="cameraId"></param>
        private void ClearDaetctGrid(string cameraId)
        {
            // Nothing happens when no content area uses this camera.
            var contentsArea = MasterDataManager.Default.GetContentAreasByCameraId(cameraId);

            if (contentsArea != null)
            {
                // Each layout's object filter list is emptied and its IsDetectGridDone flag is
                // reset, so detection has to run again for the new orientation.
                contentsArea.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
                {
                    item.PjObjectFilterList.Clear();
                });

                contentsArea.CamLayoutInfo.CamLayoutList.ToList().ForEach(item =>
                {
                    item.IsDetectGridDone = false;
                });

                // The content area's ObjId is broadcast under ContentsAreaClearDetectGridDone so
                // that any view registered for that token can update.
                WeakReferenceMessenger.Default.Send(contentsArea.ObjId, MessageToken.ContentsAreaClearDetectGridDone);
            }
        }

        /// <summary>
        /// Capture the picture according to the rotation status
        /// </summary>
        /// <param name="cameraController"></param>
        /// <param name="contentAreaId"></param>
        /// <param name="cameraIndex"></param>
        /// <returns></returns>
        private string cameraCapture(CameraController cameraController, string contentAreaId, int cameraIndex)
        {
            // Builds workspace\contentAreaId\testK\CamNNN, where the zero-based camera index
            // becomes a 1-based, three-digit number: index 0 gives Cam001 and index 11 gives
            // Cam012.
            var path = string.Format("{0}\\{1}\\testK\\Cam{2:D3}",
                ProjectManager.GetInstance().GetWorkspace(),
                contentAreaId, cameraIndex + 1);
            // CreateDirectory does nothing if the folder already exists, so repeated captures
            // reuse the same folder.
            Directory.CreateDirectory(path);

            // The file name is fixed, so each capture for the same camera and area replaces the
            // previous image.
            string savePath = string.Format("{0}\\ContentsArea_Capture.png", path);
            cameraController.Capture(savePath);
            // The live view is stopped right after the still image is saved.
            cameraController.StopCameraLive();
            return savePath;
        }

        /// <summary>
        /// Gets the cam image rotation according to the rotation
        /// </summary>
        /// <param name="Rotation">the angle of the rotation</param>
        /// <returns>the rotation type of the camera image</returns>
        private CamImageRotationTypes GetCamImageRotation(int Rotation)
        {
            // Any angle other than 0, 90, 180 or 270 falls through to the default and returns
            // Rotation_0.
            CamImageRotationTypes rotationState = CamImageRotationTypes.Rotation_0;
            switch (Rotation)
            {
                case 0:
                    rotationState = CamImageRotationTypes.Rotation_0;
                    break;
                case 90:
                    rotationState = CamImageRotationTypes.Rotation_90;
                    break;
                case 180:
                    rotationState = CamImageRotationTypes.Rotation_180;
                    break;
                case 270:
                    rotationState = CamImageRotationTypes.Rotation_270;
                    break;
                default:
                    break;
            }
            return rotationState;
        }

        /// <summary>
        /// Gets the cam image flip types according to the flipping status
        /// </summary>
        /// <param name="isFlip">Is flip left and right.</param>
        /// <returns>the flip type of the camera image</returns>
        private CamImageFlipTypes GetCamImageFlipTypes(bool isFlip)
        {
            // Maps the boolean flip setting to Flip or None for SetCamImageDirection.
            CamImageFlipTypes flipState = CamImageFlipTypes.None;
            if (isFlip)
            {
                flipState = CamImageFlipTypes.Flip;
            }
            else
            {
                flipState = CamImageFlipTypes.None;
            }
            return flipState;
        }

        #endregion
    }
}
