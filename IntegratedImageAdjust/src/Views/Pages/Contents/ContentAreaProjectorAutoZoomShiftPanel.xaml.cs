/*
 * Shows the first and last camera images of a content object and lets the user place four target
 * points on them, with each point kept as a pixel position (H, V) on the image of its camera. Show
 * runs first: it reads the cameras, sizes an overlay canvas for each image from its aspect ratio,
 * and builds the four points from stored or default positions. When the ItemsControl finishes
 * generating containers, the status handler puts a ZoomCanvas into the first and last item
 * templates and attaches the points, so it needs the sizes and points that Show set. The points
 * move with keys 1–4 and the arrow keys, or by mouse drag. Each change is sent through
 * WeakReferenceMessenger as a list [point number, 0 for H or 1 for V, value].
 */
using CommunityToolkit.Mvvm.Messaging;
using log4net;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Wpf.Ui.Controls;
using Brushes = System.Windows.Media.Brushes;
using Canvas = System.Windows.Controls.Canvas;
using MessageBox = System.Windows.MessageBox;
using WpfRect = System.Windows.Rect;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// ContentAreaProjectorAutoZoomShiftPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentAreaProjectorAutoZoomShiftPanel : Wpf.Ui.Controls.UiPage
    {

        /// <summary>
        /// Public and replaced by SetObjectId when the object changes, so it is also reassigned to
        /// DataContext each time to keep the bindings on the current instance.
        /// </summary>
        public ContentAreaProjectorAutoZoomShiftPanelViewModel m_ViewModel;

        /// <summary>
        /// Set by SetObjectId. While it is null, Show logs and returns, and the container handler
        /// attaches no points.
        /// </summary>
        private ContentsOutlineObject contents;
        /// <summary>
        /// Taken from the first and last CamLayoutList entries. With a one-entry layout, both
        /// fields hold the camera for the same ID.
        /// </summary>
        private CameraObject _firstCamera = null;
        private CameraObject _lastCamera= null;
        /// <summary>
        /// Canvas of the drag in progress: set on mouse down and cleared on mouse up, so MouseMove
        /// acts only between the two.
        /// </summary>
        private ZoomCanvas m_Canvas;
        /// <summary>
        /// Point numbering follows the layout. In horizontal mode, 1 and 3 lie on the first camera
        /// and 2 and 4 on the last. Otherwise 1 and 2 lie on the first and 3 and 4 on the last.
        /// </summary>
        private AZSTargetPoint _targetPoint1;
        private AZSTargetPoint _targetPoint2;
        private AZSTargetPoint _targetPoint3;
        private AZSTargetPoint _targetPoint4;
        /// <summary>
        /// Rebuilt on every Show in the order 1 to 4. SelectCurrentPoint uses it to clear the
        /// selection of the other points.
        /// </summary>
        private List<AZSTargetPoint> _targetPoints;
        /// <summary>
        /// Point that the arrow keys move. Set by the number keys or by pressing the mouse on a
        /// point, and never cleared.
        /// </summary>
        private AZSTargetPoint m_targetPoint;

        /// <summary>
        /// Overlays inside the item templates, recreated each time containers are generated. With a
        /// single item, _lastCanvas refers to the same canvas as _firstCanvas.
        /// </summary>
        private Canvas _firstCanvas;
        private Canvas _lastCanvas;

        /// <summary>
        /// Canvas sizes in template units, computed by Show and read later by the container
        /// handler, so the handler must not run before Show has set them.
        /// </summary>
        private double _firstCanvasWidth;
        private double _firstCanvasHeight;
        private double _lastCanvasWidth;
        private double _lastCanvasHeight;

        private string _objectId = "";

        /// <summary>
        /// The view model is created and set as DataContext before InitializeComponent, so the XAML
        /// bindings resolve against it. The page stays hidden until Show makes it visible.
        /// </summary>
        public ContentAreaProjectorAutoZoomShiftPanel()
        {
            this.m_ViewModel = new ContentAreaProjectorAutoZoomShiftPanelViewModel();
            DataContext = m_ViewModel;
            Visibility = Visibility.Hidden;
            InitializeComponent();

            // ItterControlのステータスが変更されたときのイベントハドラを呼び出して、ターゲットポイントを設定する
            items.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
        }

        /// <summary>
        /// The generator raises StatusChanged for several states, so the work is gated on
        /// ContainersGenerated. Without that, canvases would be rebuilt while the containers do not
        /// exist yet.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object? sender, EventArgs e)
        {
            // With no ItemsSource there are no containers to decorate.
            if (items.ItemsSource == null)
            {
                return;
            }

            if (items.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                // A WPF element can have only one parent, and adding a target point that still
                // sits in an old canvas throws. Clearing the old canvases detaches the points so
                // they can be added to the new ones.
                if (_firstCanvas != null && _firstCanvas.Children.Count > 0)
                {
                    _firstCanvas.Children.Clear();
                }

                if (_lastCanvas != null && _lastCanvas.Children.Count > 0)
                {
                    _lastCanvas.Children.Clear();
                }

                // コンテントプリゼンターを取得する
                ContentPresenter? container1 = items.ItemContainerGenerator.ContainerFromIndex(0) as ContentPresenter;
                // Applying the template first makes its root Grid exist as the visual child that
                // GetChild reads.
                container1?.ApplyTemplate();
                Grid? grid1 = VisualTreeHelper.GetChild(container1, 0) as Grid;
                // The named element is looked up in the template, where the image is shown, and
                // the overlay is placed there.
                Grid? imageGrid1 = grid1?.FindName("imageGrid") as Grid;


                // また初期化する、各ZoomCanvasの大きさを設定する
                _firstCanvas = new ZoomCanvas();
                // The sizes come from Show, so the overlay matches the image shape computed from
                // the camera's width and height.
                _firstCanvas.Width = _firstCanvasWidth;
                _firstCanvas.Height = _firstCanvasHeight;

                // A transparent brush, unlike a null background, makes the whole canvas area
                // hit-testable, so mouse events reach it outside the points as well.
                _firstCanvas.Background = Brushes.Transparent;
                // A high ZIndex keeps the overlay above the other children of imageGrid.
                Panel.SetZIndex(_firstCanvas, 999);

                _firstCanvas.MouseLeftButtonDown += ZoomCanvas_MouseLeftButtonDown;
                _firstCanvas.MouseMove += ZoomCanvas_MouseMove;
                _firstCanvas.MouseLeftButtonUp += ZoomCanvas_MouseLeftButtonUp;

                imageGrid1?.Children.Add(_firstCanvas);

                // The last container is at CameraList.Count - 1. With one camera that is index 0,
                // so both lookups reach the same container.
                ContentPresenter? container2 = items.ItemContainerGenerator.ContainerFromIndex(m_ViewModel.CameraList.Count - 1) as ContentPresenter;
                container2?.ApplyTemplate();
                Grid? grid2 = VisualTreeHelper.GetChild(container2, 0) as Grid;
                Grid? imageGrid2 = grid2?.FindName("imageGrid") as Grid;
                // The same grid means a single item. The one canvas is then shared, and all four
                // points are added to it.
                if (grid1 == grid2)
                {
                    _lastCanvas = _firstCanvas;
                }
                else
                {
                    _lastCanvas = new ZoomCanvas();
                    _lastCanvas.Width = _lastCanvasWidth;
                    _lastCanvas.Height = _lastCanvasHeight;

                    _lastCanvas.Background = Brushes.Transparent;
                    Panel.SetZIndex(_lastCanvas, 999);

                    _lastCanvas.MouseLeftButtonDown += ZoomCanvas_MouseLeftButtonDown;
                    _lastCanvas.MouseMove += ZoomCanvas_MouseMove;
                    _lastCanvas.MouseLeftButtonUp += ZoomCanvas_MouseLeftButtonUp;

                    imageGrid2?.Children.Add(_lastCanvas);
                }

                // ターゲットポイントを設定する
                // contentsが取得できない場合
                if (contents == null)
                {
                    // エラーを出力する
                    try
                    {
                        DebugInfo.GetLocation();
                        // The exception is thrown and caught at once only to log it with location
                        // info. The canvases stay in place but get no points.
                        throw new InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                    return;
                }

                // 横構図のとき
                if (contents.IsHorizontalMode == true)
                {
                    // Horizontal mode: 1 and 3 on the first camera, 2 and 4 on the last, matching
                    // the canvas sizes Show gave each point.
                    _firstCanvas?.Children.Add(_targetPoint1);
                    _firstCanvas?.Children.Add(_targetPoint3);

                    _lastCanvas?.Children.Add(_targetPoint2);
                    _lastCanvas?.Children.Add(_targetPoint4);
                }
                // 縦構図のとき
                else 
                {
                    // Vertical mode: 1 and 2 on the first camera, 3 and 4 on the last.
                    _firstCanvas?.Children.Add(_targetPoint1);
                    _firstCanvas?.Children.Add(_targetPoint2);

                    _lastCanvas?.Children.Add(_targetPoint3);
                    _lastCanvas?.Children.Add(_targetPoint4);
                }
            }
        }

        //タイミンング合わせることにより、このメソッドを呼び出す。
        public void SetObjectId(string objectId)
        {
            // Must run before Show, which reads contents to find the cameras and the mode.
            _objectId = objectId;
            contents = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineObject;

            // A different object ID gets a fresh view model, so state from the previous object is
            // not carried over.
            if (objectId != m_ViewModel.ObjectId)
            {
                this.m_ViewModel = new ContentAreaProjectorAutoZoomShiftPanelViewModel();
                DataContext = m_ViewModel;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The eight arguments are stored pixel positions for points 1–4. Only _lastUsedV1 is
        /// tested: -1 there selects the defaults, and any other value uses all eight as given.
        /// </summary>
        public void Show(int _lastUsedH1, int _lastUsedV1, int _lastUsedH2, int _lastUsedV2, int _lastUsedH3, int _lastUsedV3, int _lastUsedH4, int _lastUsedV4)
        {
            if (contents != null)
            {
                // First() and Last() need a non-empty CamLayoutList. When contents is null, the
                // camera fields keep the values from the previous call.
                string firstCameraId = contents.CamLayoutInfo.CamLayoutList.First().CameraID;
                _firstCamera = IIAController.Controller.MasterDataManager.Default.GetObject(firstCameraId) as CameraObject;
                string lastCameraId = contents.CamLayoutInfo.CamLayoutList.Last().CameraID;
                _lastCamera = IIAController.Controller.MasterDataManager.Default.GetObject(lastCameraId) as CameraObject;
            }

            try
            {
                // Each missing object is logged, and the method returns before any size or point
                // is changed.
                if (_firstCamera == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_firstCamera is null"));
                }

                if (_lastCamera == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_lastCamera is null"));
                }

                if (contents == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }


            // 1画面か2画面かによるテンプレートサイズを設定する
            if (contents.CamLayoutInfo.CamLayoutList.Count == 1)
            {
                // A single camera gets a 4000-unit square image grid. More cameras get 2500 units
                // each. The black grid is 10 units larger in both directions.
                m_ViewModel.TemplateItemBlackGridWidth = 2000 * 2 + 10;
                m_ViewModel.TemplateItemBlackGridHeight = 2000 * 2 + 10;

                m_ViewModel.TemplateItemImageGridWidth = 2000 * 2;
                m_ViewModel.TemplateItemImageGridHeight = 2000 * 2;
            }
            else
            {

                m_ViewModel.TemplateItemBlackGridWidth = 2500 + 10;
                m_ViewModel.TemplateItemBlackGridHeight = 2500 + 10;

                m_ViewModel.TemplateItemImageGridWidth = 2500;
                m_ViewModel.TemplateItemImageGridHeight = 2500;
            }


            // 各Canvasの大きさを設定する、アスペクト比による
            if (_firstCamera.SettingInfo.ImageWidth > _firstCamera.SettingInfo.ImageHeight)
            {
                _firstCanvasWidth = m_ViewModel.TemplateItemImageGridWidth;
                _firstCanvasHeight = _firstCanvasWidth * _firstCamera.SettingInfo.ImageHeight / _firstCamera.SettingInfo.ImageWidth;
            }
            else
            {
                _firstCanvasHeight = m_ViewModel.TemplateItemImageGridHeight;
                _firstCanvasWidth = _firstCamera.SettingInfo.ImageWidth * _firstCanvasHeight / _firstCamera.SettingInfo.ImageHeight;
            }

            // Same fit for the last camera. With one camera it gives the same sizes as the first.
            if (_lastCamera.SettingInfo.ImageWidth > _lastCamera.SettingInfo.ImageHeight)
            {
                _lastCanvasWidth = m_ViewModel.TemplateItemImageGridWidth;
                _lastCanvasHeight = _lastCanvasWidth * _lastCamera.SettingInfo.ImageHeight / _lastCamera.SettingInfo.ImageWidth;
            }
            else
            {
                _lastCanvasHeight = m_ViewModel.TemplateItemImageGridHeight;
                _lastCanvasWidth = _lastCamera.SettingInfo.ImageWidth * _lastCanvasHeight / _lastCamera.SettingInfo.ImageHeight;
            }

            // ターゲットポイントのMAX値を設定する
            double targetPointScale = 1 / m_ViewModel.Scale;
            int hMax1;
            int vMax1;
            int hMax2;
            int vMax2;
            int hMax3;
            int vMax3;
            int hMax4;
            int vMax4;
            // Each point is limited to the pixel size of the camera it lies on, following the same
            // layout split as the canvases.
            if (contents.IsHorizontalMode == true)
            {
                hMax1 = _firstCamera.SettingInfo.ImageWidth;
                vMax1 = _firstCamera.SettingInfo.ImageHeight;
                hMax2 = _lastCamera.SettingInfo.ImageWidth;
                vMax2 = _lastCamera.SettingInfo.ImageHeight;
                hMax3 = _firstCamera.SettingInfo.ImageWidth;
                vMax3 = _firstCamera.SettingInfo.ImageHeight;
                hMax4 = _lastCamera.SettingInfo.ImageWidth;
                vMax4 = _lastCamera.SettingInfo.ImageHeight;
            }
            else
            {
                hMax1 = _firstCamera.SettingInfo.ImageWidth;
                vMax1 = _firstCamera.SettingInfo.ImageHeight;
                hMax2 = _firstCamera.SettingInfo.ImageWidth;
                vMax2 = _firstCamera.SettingInfo.ImageHeight;
                hMax3 = _lastCamera.SettingInfo.ImageWidth;
                vMax3 = _lastCamera.SettingInfo.ImageHeight;
                hMax4 = _lastCamera.SettingInfo.ImageWidth;
                vMax4 = _lastCamera.SettingInfo.ImageHeight;
            }

            // ターゲットポイントの座標を設定する
            // 最後INIに保存された値を使用するか
            int h1;
            int v1;
            int h2;
            int v2;
            int h3;
            int v3;
            int h4;
            int v4;
            if (_lastUsedV1 == -1)
            {
                // 横構図のとき
                if (contents.IsHorizontalMode == true)
                {
                    // cam1 左上
                    h1 = (int)Math.Round(_firstCamera.SettingInfo.ImageWidth * 0.1, MidpointRounding.AwayFromZero);
                    v1 = (int)Math.Round(_firstCamera.SettingInfo.ImageHeight * 0.1, MidpointRounding.AwayFromZero);

                    // cam2 右上
                    h2 = (int)Math.Round(_lastCamera.SettingInfo.ImageWidth * 0.9, MidpointRounding.AwayFromZero);
                    v2 = (int)Math.Round(_lastCamera.SettingInfo.ImageHeight * 0.1, MidpointRounding.AwayFromZero);

                    // cam1 左下
                    h3 = (int)Math.Round(_firstCamera.SettingInfo.ImageWidth * 0.1, MidpointRounding.AwayFromZero);
                    v3 = (int)Math.Round(_firstCamera.SettingInfo.ImageHeight * 0.9, MidpointRounding.AwayFromZero);

                    // cam2 右下
                    h4 = (int)Math.Round(_lastCamera.SettingInfo.ImageWidth * 0.9, MidpointRounding.AwayFromZero);
                    v4 = (int)Math.Round(_lastCamera.SettingInfo.ImageHeight * 0.9, MidpointRounding.AwayFromZero);
                }
                //縦構図のとき
                else
                {
                    // cam1 左上
                    h1 = (int)Math.Round(_firstCamera.SettingInfo.ImageWidth * 0.1, MidpointRounding.AwayFromZero);
                    v1 = (int)Math.Round(_firstCamera.SettingInfo.ImageHeight * 0.1, MidpointRounding.AwayFromZero);

                    // cam1 右上 
                    h2 = (int)Math.Round(_firstCamera.SettingInfo.ImageWidth * 0.9, MidpointRounding.AwayFromZero);
                    v2 = (int)Math.Round(_firstCamera.SettingInfo.ImageHeight * 0.1, MidpointRounding.AwayFromZero);

                    // cam2 左下
                    h3 = (int)Math.Round(_lastCamera.SettingInfo.ImageWidth * 0.1, MidpointRounding.AwayFromZero);
                    v3 = (int)Math.Round(_lastCamera.SettingInfo.ImageHeight * 0.9, MidpointRounding.AwayFromZero);

                    // cam2 右下
                    h4 = (int)Math.Round(_lastCamera.SettingInfo.ImageWidth * 0.9, MidpointRounding.AwayFromZero);
                    v4 = (int)Math.Round(_lastCamera.SettingInfo.ImageHeight * 0.9, MidpointRounding.AwayFromZero);
                }
            }
            // 最後したの同じ設定を使用する
            else
            {
                h1 = _lastUsedH1;
                v1 = _lastUsedV1;

                h2 = _lastUsedH2;
                v2 = _lastUsedV2;

                h3 = _lastUsedH3;
                v3 = _lastUsedV3;

                h4 = _lastUsedH4;
                v4 = _lastUsedV4;
            }

            // subthreadで新たに生成したオブジェクトにアクセスできるのではなく、uiスレッドが新しいオブジェクトを作成する必要がある
            Application.Current.Dispatcher.Invoke(() =>
            {
                _targetPoint1 = new AZSTargetPoint { Num = 1, Scale = targetPointScale, H = h1, V = v1, HMax = hMax1, VMax = vMax1 };
                _targetPoint2 = new AZSTargetPoint { Num = 2, Scale = targetPointScale, H = h2, V = v2, HMax = hMax2, VMax = vMax2 };
                _targetPoint3 = new AZSTargetPoint { Num = 3, Scale = targetPointScale, H = h3, V = v3, HMax = hMax3, VMax = vMax3 };
                _targetPoint4 = new AZSTargetPoint { Num = 4, Scale = targetPointScale, H = h4, V = v4, HMax = hMax4, VMax = vMax4 };

            });

            if (contents.IsHorizontalMode == true)
            {
                // Each point keeps the size of its own canvas. ChangeTargetPointPos,
                // ResetCurrentPointPos and the drag code convert between pixels and canvas units
                // with it.
                _targetPoint1.CanvasWidth = _firstCanvasWidth;
                _targetPoint1.CanvasHeight = _firstCanvasHeight;

                _targetPoint3.CanvasWidth = _firstCanvasWidth;
                _targetPoint3.CanvasHeight = _firstCanvasHeight;

                _targetPoint2.CanvasWidth = _lastCanvasWidth;
                _targetPoint2.CanvasHeight = _lastCanvasHeight;

                _targetPoint4.CanvasWidth = _lastCanvasWidth;
                _targetPoint4.CanvasHeight = _lastCanvasHeight;
            }
            else
            {
                _targetPoint1.CanvasWidth = _firstCanvasWidth;
                _targetPoint1.CanvasHeight = _firstCanvasHeight;

                _targetPoint2.CanvasWidth = _firstCanvasWidth;
                _targetPoint2.CanvasHeight = _firstCanvasHeight;

                _targetPoint3.CanvasWidth = _lastCanvasWidth;
                _targetPoint3.CanvasHeight = _lastCanvasHeight;

                _targetPoint4.CanvasWidth = _lastCanvasWidth;
                _targetPoint4.CanvasHeight = _lastCanvasHeight;            
            }
            
            // 各Zoomキャンバスの内部のターゲットポイントの位置を設定する
            _targetPoints = new List<AZSTargetPoint>();
            _targetPoints.Add(_targetPoint1);
            _targetPoints.Add(_targetPoint2);
            _targetPoints.Add(_targetPoint3);
            _targetPoints.Add(_targetPoint4);

            if (contents.IsHorizontalMode == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    //cam1 左上
                    double topLeftX = _firstCanvasWidth * h1 / _firstCamera.SettingInfo.ImageWidth - _targetPoint1.Width / 2;
                    double topLeftY = _firstCanvasHeight * v1 / _firstCamera.SettingInfo.ImageHeight - _targetPoint1.Height / 2;
                    Canvas.SetLeft(_targetPoint1, topLeftX);
                    Canvas.SetTop(_targetPoint1, topLeftY);

                    //cam1 左下
                    double leftBottomX = _firstCanvasWidth * h3 / _firstCamera.SettingInfo.ImageWidth - _targetPoint3.Width / 2;
                    double leftBottomY = _firstCanvasHeight * v3 / _firstCamera.SettingInfo.ImageHeight - _targetPoint3.Height / 2;
                    Canvas.SetLeft(_targetPoint3, leftBottomX);
                    Canvas.SetTop(_targetPoint3, leftBottomY);


                    // cam2 右上
                    double rightTopX = _lastCanvasWidth * h2 / _lastCamera.SettingInfo.ImageWidth - _targetPoint2.Width / 2;
                    double rightTopY = _lastCanvasHeight * v2 / _lastCamera.SettingInfo.ImageHeight - _targetPoint2.Height / 2;
                    Canvas.SetLeft(_targetPoint2, rightTopX);
                    Canvas.SetTop(_targetPoint2, rightTopY);

                    // cam2 右下
                    double rightBottomX = _lastCanvasWidth * h4 / _lastCamera.SettingInfo.ImageWidth - _targetPoint4.Width / 2;
                    double rightBottomY = _lastCanvasHeight * v4 / _lastCamera.SettingInfo.ImageHeight - _targetPoint4.Height / 2;
                    Canvas.SetLeft(_targetPoint4, rightBottomX);
                    Canvas.SetTop(_targetPoint4, rightBottomY);
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // cam1 左上
                    double topLeftX = _firstCanvasWidth * h1 / _firstCamera.SettingInfo.ImageWidth - _targetPoint1.Width / 2;
                    double topLeftY = _firstCanvasHeight * v1 / _firstCamera.SettingInfo.ImageHeight - _targetPoint1.Height / 2;
                    Canvas.SetLeft(_targetPoint1, topLeftX);
                    Canvas.SetTop(_targetPoint1, topLeftY);

                    // cam1 右上
                    double rightTopX = _firstCanvasWidth * h2 / _firstCamera.SettingInfo.ImageWidth - _targetPoint2.Width / 2;
                    double rightTopY = _firstCanvasHeight * v2 / _firstCamera.SettingInfo.ImageHeight - _targetPoint2.Height / 2;
                    Canvas.SetLeft(_targetPoint2, rightTopX);
                    Canvas.SetTop(_targetPoint2, rightTopY);

                    // cam2 左下
                    double leftBottomX = _lastCanvasWidth * h3 / _lastCamera.SettingInfo.ImageWidth - _targetPoint3.Width / 2;
                    double leftBottomY = _lastCanvasHeight * v3 / _lastCamera.SettingInfo.ImageHeight - _targetPoint3.Height / 2;
                    Canvas.SetLeft(_targetPoint3, leftBottomX);
                    Canvas.SetTop(_targetPoint3, leftBottomY);

                    // cam2 右下
                    double rightBottomX = _lastCanvasWidth * h4 / _lastCamera.SettingInfo.ImageWidth - _targetPoint4.Width / 2;
                    double rightBottomY = _lastCanvasHeight * v4 / _lastCamera.SettingInfo.ImageHeight - _targetPoint4.Height / 2;
                    Canvas.SetLeft(_targetPoint4, rightBottomX);
                    Canvas.SetTop(_targetPoint4, rightBottomY);
                });
            }

            // The handler is removed before it is added, so repeated Show calls leave exactly one
            // subscription.
            m_ViewModel.InitCameraList(false);
            PreviewKeyDown -= AutoZoomShiftPanel_PreviewKeyDown;
            PreviewKeyDown += AutoZoomShiftPanel_PreviewKeyDown;
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The page is made visible last, after the points have their positions.
                Visibility = Visibility.Visible;
            });
        }

        public void ReloadCameraList()
        {
            // The argument differs from Show, which passes false.
            m_ViewModel.InitCameraList(true);
        }

        /// <summary>
        /// Records the current shutter setting of each listed camera from the first entry of its
        /// AutoAdjustSettingList. For GiGE cameras this is the raw Aravis value, otherwise an index
        /// into the controller's Nikon list. A failure is logged, and the loop goes on with the
        /// next camera.
        /// </summary>
        public void UpdateCameraListShutterSpeedIndexOriginal()
        {
            foreach (AZSCameraInfo info in m_ViewModel.CameraList)
            {
                CameraObject? camera = IIAController.Controller.MasterDataManager.Default.GetObject(info.CameraID) as CameraObject;

                CameraController? cameraController = ProjectManager
                    .GetInstance()
                    .GetController(ProjectManager.ControllerType.CameraController, info.CameraID)
                        as CameraController;

                // USBカメラのとき
                if (info.CameraType == CameraTypes.GiGE)
                {
                    if (camera != null)
                    {
                        info.ShutterSpeedIndexOriginal = camera.AutoAdjustSettingList[0].AravisShutterSpeed;
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            // The exception is thrown and caught only to log it, so the camera
                            // keeps its previous ShutterSpeedIndexOriginal.
                            throw new InvalidOperationException(DebugInfo.FormatMessage("camera is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
                // Nikonカメラのとき
                else
                {
                    if (camera != null && cameraController != null)
                    {
                        // Unlike the GiGE case, this stores an index into the controller's list,
                        // not a raw value. FindIndex gives -1 when the current speed is not in the
                        // list.
                        info.ShutterSpeedIndexOriginal = cameraController.NikonShutterSpeedList.FindIndex(n => n == camera.AutoAdjustSettingList[0].NikonShutterSpeed);
                    }
                    else
                    {
                        try
                        {
                            // When both are null, only the camera is reported, because the first
                            // throw leaves the try block.
                            if (camera == null)
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("camera is null"));
                            }

                            if (cameraController == null)
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("cameraController is null"));
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The number keys select a point. The arrow keys move the selected point by one image
        /// pixel and clamp it to 0..VMax or 0..HMax. Up lowers V and Left lowers H.
        /// </summary>
        private void AutoZoomShiftPanel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // ターゲットポイントのインスタンスが設定されていない時は終わり
            if (_targetPoint1 == null)
            {
                // Before Show has created the points, keys pass through without being marked
                // handled.
                return;
            }

            // NumPad1/D1
            if (e.Key == Key.NumPad1 || e.Key == Key.D1)
            {
                m_targetPoint = _targetPoint1;
                SelectCurrentPoint();
            }
            // NumPad2/D2
            else if (e.Key == Key.NumPad2 || e.Key == Key.D2)
            {
                m_targetPoint = _targetPoint2;
                SelectCurrentPoint();
            }
            // NumPad3/D3
            else if (e.Key == Key.NumPad3 || e.Key == Key.D3)
            {
                m_targetPoint = _targetPoint3;
                SelectCurrentPoint();
            }
            // NumPad4/D4
            else if (e.Key == Key.NumPad4 || e.Key == Key.D4)
            {
                m_targetPoint = _targetPoint4;
                SelectCurrentPoint();
            }
            // Up
            else if (m_targetPoint != null && e.Key == Key.Up)
            {
                // At V = 0, Up decrements to -1 and is clamped back to 0. ResetCurrentPointPos
                // still runs and sends V = 0.
                if (--m_targetPoint.V < 0)
                {
                    m_targetPoint.V = 0;
                }
                ResetCurrentPointPos(1);
            }
            // Down
            else if (m_targetPoint != null && e.Key == Key.Down)
            {
                // The clamp allows V to equal VMax, which maps to the canvas's far edge.
                if (++m_targetPoint.V > m_targetPoint.VMax)
                {
                    m_targetPoint.V = m_targetPoint.VMax;
                }
                ResetCurrentPointPos(1);
            }
            // Left
            else if (m_targetPoint != null && e.Key == Key.Left)
            {
                if (m_targetPoint != null && --m_targetPoint.H < 0)
                {
                    m_targetPoint.H = 0;
                }
                ResetCurrentPointPos(0);
            }
            // Right
            else if (m_targetPoint != null && e.Key == Key.Right)
            {
                if (++m_targetPoint.H > m_targetPoint.HMax)
                {
                    m_targetPoint.H = m_targetPoint.HMax;
                }
                ResetCurrentPointPos(0);
            }

            // 書いていない、NumPad1/NumPad2/NumPad3/NumPad4はview側でButtonのショートカット操作を設定して、
            // 上記同じとなりますので、eのhandledはtrueにする。
            e.Handled = true;
        }

        public void Hide()
        {
            // Only the camera list is cleared. The points and canvases stay in place until the
            // next container generation or Show.
            m_ViewModel.CameraList = null;
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Lets other code set a point's H (hOrV 0) or V (hOrV 1) in image pixels. Any num other
        /// than 1–4 is ignored. The value is used without clamping, and unlike the keyboard path no
        /// message is sent.
        /// </summary>
        public void ChangeTargetPointPos(int num, int hOrV, int value)
        {
            AZSTargetPoint targetPoint;
            if (num == 1)
            {
                targetPoint = _targetPoint1;
            }
            else if (num == 2)
            {
                targetPoint = _targetPoint2;
            }
            else if (num == 3)
            {
                targetPoint = _targetPoint3;
            }
            else if (num == 4)
            {
                targetPoint = _targetPoint4;
            }
            else
            {
                return;
            }

            if (hOrV == 0)
            {
                targetPoint.H = value;
                // Pixels to canvas units: CanvasWidth 2500, HMax 1920, value 960 gives 1250, minus
                // half the point width.
                double left = targetPoint.CanvasWidth * value / targetPoint.HMax - targetPoint.Width / 2;
                Canvas.SetLeft(targetPoint, left);
            }
            else if (hOrV == 1)
            {
                targetPoint.V = value;
                double top = targetPoint.CanvasHeight * value / targetPoint.VMax - targetPoint.Height / 2;
                Canvas.SetTop(targetPoint, top);
            }
        }

        /// <summary>
        /// Marks the current point selected and clears the others by reference. It depends on
        /// _targetPoints, which Show builds.
        /// </summary>
        private void SelectCurrentPoint()
        {
            if (m_targetPoint != null)
            {
                m_targetPoint.IsSelected = true;
                foreach (AZSTargetPoint point in _targetPoints)
                {
                    if (point != m_targetPoint)
                    {
                        point.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Repositions only the changed axis, then broadcasts [Num, axis, value] with the same
        /// token and format as the drag code.
        /// </summary>
        private void ResetCurrentPointPos(int hOrV)
        {
            if (m_targetPoint != null)
            {
                if (hOrV == 0)
                {
                    double left = m_targetPoint.CanvasWidth * m_targetPoint.H / m_targetPoint.HMax - m_targetPoint.Width / 2;
                    Canvas.SetLeft(m_targetPoint, left);

                    WeakReferenceMessenger.Default.Send(new List<int>() { m_targetPoint.Num, 0, m_targetPoint.H }, MessageToken.AutoZoomShiftUpdateTargetPointSetting);
                }
                else if (hOrV == 1)
                {
                    double top = m_targetPoint.CanvasHeight * m_targetPoint.V / m_targetPoint.VMax - m_targetPoint.Height / 2;
                    Canvas.SetTop(m_targetPoint, top);

                    WeakReferenceMessenger.Default.Send(new List<int>() { m_targetPoint.Num, 1, m_targetPoint.V }, MessageToken.AutoZoomShiftUpdateTargetPointSetting);
                }
            }
        }

        /// <summary>
        /// Only presses whose routed source is a target point start a drag. Presses on empty canvas
        /// space are ignored.
        /// </summary>
        private void ZoomCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // ターゲットポイントを押下していない場合
            if (!(e.Source is AZSTargetPoint))
            {
                return;
            }

            m_Canvas = sender as ZoomCanvas;
            try
            {
                if (m_Canvas == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("m_Canvas is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            AZSTargetPoint targetPoint = e.Source as AZSTargetPoint;
            m_targetPoint = targetPoint;
            SelectCurrentPoint();
            m_Canvas.SelectedElement = targetPoint;

            // The mouse position is divided by ScaleX and ScaleY to get canvas units, so later
            // mouse deltas compare directly with Canvas.Left and Canvas.Top.
            Point position = Mouse.GetPosition(this);
            position.X = position.X / m_ViewModel.ScaleX;
            position.Y = position.Y / m_ViewModel.ScaleY;
            m_Canvas.PrePos = position;

            m_Canvas.Dragging = true;
            // Capture keeps MouseMove and MouseLeftButtonUp coming to this canvas while the
            // pointer leaves it.
            m_Canvas.CaptureMouse();
        }

        /// <summary>
        /// Moves the dragged point by the mouse delta since PrePos, adjusted for FlipAngle. The new
        /// position is clamped to the canvas, converted back to image pixels, and both H and V are
        /// broadcast on every move.
        /// </summary>
        private void ZoomCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // ターゲットポイントが選択されたし、ドラッグ中の場合
            if (m_Canvas != null && m_Canvas.Dragging && e.LeftButton == MouseButtonState.Pressed)
            {
                double mousex = Mouse.GetPosition(this).X / m_ViewModel.ScaleX;
                double mousey = Mouse.GetPosition(this).Y / m_ViewModel.ScaleY;

                if (m_Canvas.SelectedElement != null)
                {
                    double dstleft = Canvas.GetLeft(m_Canvas.SelectedElement);
                    double dsttop = Canvas.GetTop(m_Canvas.SelectedElement);

                    // The delta is rotated to match the view orientation. At 90, moving the mouse
                    // 10 units right lowers top by 10, and moving it 10 down raises left by 10.
                    // Angles other than 0, 90, 180 and 270 are treated as 0.
                    switch (m_ViewModel.FlipAngle)
                    {
                        case 0:
                            dstleft = dstleft + mousex - m_Canvas.PrePos.X;
                            dsttop = dsttop + mousey - m_Canvas.PrePos.Y;
                            break;
                        case 90:
                            dstleft = dstleft + mousey - m_Canvas.PrePos.Y;
                            dsttop = dsttop - (mousex - m_Canvas.PrePos.X);
                            break;
                        case 180:
                            dstleft = dstleft - (mousex - m_Canvas.PrePos.X);
                            dsttop = dsttop - (mousey - m_Canvas.PrePos.Y);
                            break;
                        case 270:
                            dstleft = dstleft - (mousey - m_Canvas.PrePos.Y);
                            dsttop = dsttop + mousex - m_Canvas.PrePos.X;
                            break;
                        default:
                            dstleft = dstleft + mousex - m_Canvas.PrePos.X;
                            dsttop = dsttop + mousey - m_Canvas.PrePos.Y;
                            break;

                    }

                    AZSTargetPoint targetPoint = m_Canvas.SelectedElement as AZSTargetPoint;
                    if (targetPoint != null)
                    {
                        // The clamp runs before the pixel conversion, so H stays within 0..HMax
                        // and V within 0..VMax.
                        CheckIsOutSide(targetPoint, ref dstleft, ref dsttop);
                        m_Canvas.Moving = true;
                        Canvas.SetLeft(targetPoint, dstleft);
                        Canvas.SetTop(targetPoint, dsttop);

                        // Canvas units back to pixels, measured at the point's centre. Centre at
                        // 1250, HMax 1920, CanvasWidth 2500: 1250*1920/2500 = 960.
                        int newHValue = (int)Math.Round((dstleft + targetPoint.Width / 2) * targetPoint.HMax / targetPoint.CanvasWidth, MidpointRounding.AwayFromZero);
                        int newVValue = (int)Math.Round((dsttop + targetPoint.Height / 2) * targetPoint.VMax / targetPoint.CanvasHeight, MidpointRounding.AwayFromZero);
                        targetPoint.H = newHValue;
                        targetPoint.V = newVValue;

                        // 新しい値を送信する
                        WeakReferenceMessenger.Default.Send(new List<int>() { targetPoint.Num, 0, newHValue }, MessageToken.AutoZoomShiftUpdateTargetPointSetting);
                        WeakReferenceMessenger.Default.Send(new List<int>() { targetPoint.Num, 1, newVValue }, MessageToken.AutoZoomShiftUpdateTargetPointSetting);
                    }
                }
                // PrePos follows the mouse even when the point was clamped. Overshoot past an edge
                // does not build up, and moving back moves the point at once.
                m_Canvas.PrePos = new Point(mousex, mousey);
            }
        }

        private void ZoomCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_Canvas != null)
            {
                // Releasing capture and clearing m_Canvas ends the drag, so later moves are
                // ignored until the next press on a point.
                m_Canvas.ReleaseMouseCapture();
                m_Canvas.Dragging = false;
                m_Canvas.SelectedElement = null;
                m_Canvas.Moving = false;
                m_Canvas = null;
            }
        }

        /// <summary>
        /// Keeps the point's centre inside the canvas. With a point 20 wide, left is held between
        /// -10 and CanvasWidth - 10. Top is handled the same way with the height.
        /// </summary>
        private void CheckIsOutSide(AZSTargetPoint targetPoint, ref double dstleft, ref double dsttop)
        {
            if (dstleft < -targetPoint.Width / 2)
            {
                dstleft = -targetPoint.Width / 2;
            }
            else if (dstleft + targetPoint.Width / 2 > targetPoint.CanvasWidth)
            {
                dstleft = targetPoint.CanvasWidth - targetPoint.Width / 2;
            }

            if (dsttop < -targetPoint.Height / 2)
            {
                dsttop = -targetPoint.Height / 2;
            }
            else if (dsttop + targetPoint.Height / 2 > targetPoint.CanvasHeight)
            {
                dsttop = targetPoint.CanvasHeight - targetPoint.Height / 2;
            }
        }

        /// <summary>
        /// Lowers Scale by 0.01 down to a floor of 0.1. Any value below 0.11 is set straight to
        /// 0.1. The point scale, 1/Scale, grows as a result.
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

        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Raises Scale by 0.01 up to 1.0. Any value from 0.99 on is set to exactly 1.0.
            if (m_ViewModel.Scale >= 0.99)
            {
                m_ViewModel.Scale = 1.0;
            }
            else
            {
                m_ViewModel.Scale += 0.01;
            }
            ResetScale();
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Applies the new Scale to the points whenever the slider value changes.
            ResetScale();
        }

        /// <summary>
        /// Sets each point's Scale to 1/Scale, so Scale 0.25 gives 4. Only point 1 is tested, since
        /// Show creates all four together.
        /// </summary>
        private void ResetScale()
        {
            // 各ターゲットポイントのスケールを設定する
            if (_targetPoint1 != null)
            {
                double scale = 1 / m_ViewModel.Scale;
                _targetPoint1.Scale = scale;
                _targetPoint2.Scale = scale;
                _targetPoint3.Scale = scale;
                _targetPoint4.Scale = scale;
            }
        }
    }
}
