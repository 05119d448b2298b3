/*
 * Hosts the edge blending adjustment page for one output: the output image sits on a canvas with a
 * margin on every side, per-edge anchor and Bezier points are drawn over it, and arrow keys move
 * whichever point is selected. Edits only set flags. Two background loops, started in Page_Loaded
 * and stopped in Page_Unloaded, poll those flags, build marker or upload data on the UI thread
 * through the dispatcher, then send or upload it from the worker thread. SetObjectId has to run
 * before RefreshPanel, because RefreshPanel does nothing until SetObjectId has found an output
 * object and loaded its adjustment data.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Win32;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.FMP;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using GarvoLio.Enumeration;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// Interaction logic for FmpEdgeBlendingPanel.xaml
    /// </summary>
    public partial class FmpEdgeBlendingPanel : UiPage
    {
        // Edge areas, as SetEdgeBlendingAreaEnable numbers them (0 left, 1 upper, 2 right, 3 lower);
        // STAGE is the overall entry of the gamma list.
        private enum Area { LEFT = 0, UPPER = 1, RIGHT = 2, LOWER = 3, STAGE = 4 }

        // The way an arrow key moves the selected point on the unrotated image.
        private enum AnchorPointMoveDirection { Left = 0, Top = 1, Right = 2, Bottom = 3 }

        // EbSetting.ControlMode: 0 is the per-edge (marker) adjustment; ChangeModeShow opens
        // retouching for any mode other than 0 and 1.
        private enum ControlMode { Marker = 0, Retouching = 2 }

        // Tags of the edge anchor points: start and end lines of each edge, 1 and 2 at the ends and
        // 3 in the middle.
        private enum AreaPosition
        {
            /// <summary>
            /// The six tags of each edge follow the same left, upper, right, lower order as Area,
            /// so a tag's value divided by 6 gives its Area; for example, UpperEnd2 is 10, and 10 /
            /// 6 = 1 = UPPER.
            /// </summary>
            LeftStart1, LeftStart2, LeftStart3, LeftEnd1, LeftEnd2, LeftEnd3,
            UpperStart1, UpperStart2, UpperStart3, UpperEnd1, UpperEnd2, UpperEnd3,
            RightStart1, RightStart2, RightStart3, RightEnd1, RightEnd2, RightEnd3,
            LowerStart1, LowerStart2, LowerStart3, LowerEnd1, LowerEnd2, LowerEnd3
        }

        /// <summary>
        /// Stays empty until SetObjectId stores the id that was used to look up the output object.
        /// </summary>
        private string _objectId = string.Empty;
        /// <summary>
        /// Is the page's DataContext. It also holds FlipAngle and Scale, which the key handlers and
        /// RefreshPanel read and write.
        /// </summary>
        private FmpEdgeBlendingPanelViewModel _viewModel = new FmpEdgeBlendingPanelViewModel();
        private Resolution _resolutionInfo = new Resolution();
        /// <summary>
        /// The constructor points this at the XAML canvas, so every handler and child element in
        /// this file works on that canvas.
        /// </summary>
        private ZoomCanvas _zoomCanvas = new ZoomCanvas();

        [DllImport("user32.dll")]
        private static extern IntPtr WindowFromPoint(Point pt);

        /// <summary>
        /// Eight lines, a start and an end line for each edge. When no saved markers exist,
        /// RefreshPanel removes all of them from the canvas before rebuilding.
        /// </summary>
        private BezierLine _bezierLineLeftStart = new BezierLine();
        private BezierLine _bezierLineLeftEnd = new BezierLine();
        private BezierLine _bezierLineUpperStart = new BezierLine();
        private BezierLine _bezierLineUpperEnd = new BezierLine();
        private BezierLine _bezierLineRightStart = new BezierLine();
        private BezierLine _bezierLineRightEnd = new BezierLine();
        private BezierLine _bezierLineLowerStart = new BezierLine();
        private BezierLine _bezierLineLowerEnd = new BezierLine();

        /// <summary>
        /// The anchor point that the keyboard moves. When both it and the Bezier handle are
        /// selected, key presses go to this one.
        /// </summary>
        private AnchorPoint _selectedAnchorPoint = new AnchorPoint
        {
            IsBezierPoint = false
        };
        /// <summary>
        /// The only Bezier handle. The constructor draws it once and keeps its 10 by 10 thumb on
        /// the canvas, hidden until it is needed.
        /// </summary>
        private AnchorPoint _selectedBezierPoint = new AnchorPoint
        {
            IsBezierPoint = true,
            Width = 10,
            Height = 10,
        };
        /// <summary>
        /// Gets a thickness of 2 in the constructor and is added to the canvas once, just before
        /// the Bezier handle's thumb.
        /// </summary>
        private Line _selectedBezierLine = new Line();
        /// <summary>
        /// Each entry's thumb is a canvas child. RefreshPanel removes every thumb from the canvas
        /// before it clears this list, so no thumb is left behind.
        /// </summary>
        private List<AnchorPoint> _anchorPointList = new List<AnchorPoint>();  
        private bool _showMarkersFlg = true;
        private bool _showRetouchMarkersFlg = true;
        /// <summary>
        /// RefreshPanel resets this to 0 when it builds the markers afresh.
        /// </summary>
        private int _lineFlg = 0;
        private Image _backgroundImage = new Image();
        /// <summary>
        /// Holds one gamma per Area value: index 0 to 3 for the edges and 4 (STAGE) for the whole
        /// image. Every entry starts at 2.2, and RefreshPanel overwrites all five from EbGamma.
        /// </summary>
        private double[] _gammaList = { 2.2, 2.2, 2.2, 2.2, 2.2, };
        private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";
        private const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";
        private bool _initFlg = false;
        private bool _initMarkFlg = false;
        private EdgeBlendingAdjustData _ebAdjustData = new EdgeBlendingAdjustData();
        private FmpMarkerPointInfo _markerSolidStr = new FmpMarkerPointInfo();
        private FmpMarkerPointInfo _markerSolidEnd = new FmpMarkerPointInfo();
        private FmpMarkerPointInfo _markerDotStr = new FmpMarkerPointInfo();
        private FmpMarkerPointInfo _markerDotEnd = new FmpMarkerPointInfo();
        /// <summary>
        /// The key-up handler compares the selected point with this position to decide whether a
        /// key press moved it.
        /// </summary>
        private Point _prePoint;
        /// <summary>
        /// The margin on each side of the image, in canvas units. RefreshPanel sets it to 400 or
        /// 200.
        /// </summary>
        private double _overViewSize;
        /// <summary>
        /// Page_Loaded replaces both sources each time it runs and Page_Unloaded cancels them, so
        /// each load starts its loops with fresh, uncancelled tokens.
        /// </summary>
        private CancellationTokenSource _markerCts = new CancellationTokenSource();
        private CancellationTokenSource _uploadCts = new CancellationTokenSource();
        private double _zoom = 0.25;
        private int _radius = 100;
        /// <summary>
        /// Is 50 or 100, chosen by the output resolution in RefreshPanel together with the matching
        /// cursor shape.
        /// </summary>
        private int _markerCursorSize = 50;
        private List<Point> _fixPoints = new List<Point>();

        /// <summary>
        /// Stays null until SetObjectId finds an FmpOutput. The upload loop uses it to build the
        /// upload path.
        /// </summary>
        private FmpOutput fmpOutputObject;
        /// <summary>
        /// The Windows message number for horizontal wheel tilt. Raw window messages reach this
        /// page through the hook that Page_Loaded adds.
        /// </summary>
        const int WM_MOUSEHWHEEL = 0x020E;

        #region EdgeBlendingMarkers
        private bool _bezierModeFlg = false;
        /// <summary>
        /// Set this to request one marker refresh. The worker clears it before building, so a
        /// request made during a build causes one more pass.
        /// </summary>
        private bool _updateMarkerFlag;
        private Thread _markerThread;
        /// <summary>
        /// Upload requests. The upload loop handles one per pass, checking them in declaration
        /// order.
        /// </summary>
        private bool _uploadIndividualFlag;
        private bool _uploadContentFlag;
        private bool _uploadGammaFlag;
        private bool _uploadFixFlag;
        /// <summary>
        /// When set, these end the marker loop and the upload loop at their next check. Page_Loaded
        /// clears them again.
        /// </summary>
        private bool _isStopUpdate = false;
        private bool _isStopUpload = false;
        private bool _isCurrentPathClose = false;
        private Thread _uploadThread;
        /// <summary>
        /// Stays null when the page is not inside a window. In that case no message hook is added
        /// and none is removed.
        /// </summary>
        private HwndSource? _hwndSource;
        private bool _isFirstMouseMove = true;
        #endregion

        private System.Windows.Shapes.Path _currentPath;
        private Point _lastPoint;
        private EditMode _editMode;

        public string ObjectId { get => _objectId; set => _objectId = value; }
        public bool ShowMarkersFlg { get => _showMarkersFlg; set => _showMarkersFlg = value; }
        public bool ShowRetouchMarkersFlg { get => _showRetouchMarkersFlg; set => _showRetouchMarkersFlg = value; }
        public int LineFlg { get => _lineFlg; set => _lineFlg = value; }
        /// <summary>
        /// Returns the array itself, not a copy, so writing an element through this property
        /// changes the panel's gamma values.
        /// </summary>
        public double[] GammaList { get => _gammaList; set => _gammaList = value; }
        public bool BezierModeFlg { get => _bezierModeFlg; set => _bezierModeFlg = value; }

        public FmpEdgeBlendingPanel()
        {
            InitializeComponent();
            DataContext = _viewModel;
            // The initial ZoomCanvas instance is replaced by the XAML canvas here, before any
            // handler or child is attached.
            _zoomCanvas = _canvas;

            _zoomCanvas.MouseDown += ZoomCanvas_MouseDown;
            // Move, up and leave come from the surrounding grid, which covers the canvas and its
            // margins, so they still fire when the pointer is outside the image area.
            gridContainer.MouseMove += ZoomCanvas_MouseMove;
            gridContainer.MouseUp += ZoomCanvas_MouseUp;
            gridContainer.MouseLeave += ZoomCanvas_MouseLeave;
            gridContainer.MouseDown += GridContainer_MouseDown;

            _zoomCanvas.Background = Brushes.White;

            // The thumb's drag events are hooked, and the thumb is added to the canvas, only after
            // Draw has run.
            _selectedBezierPoint.Draw();
            _selectedBezierPoint.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            _selectedBezierPoint.Thumb.MouseMove += BezierThumb_MouseMove;
            _selectedBezierPoint.Thumb.DragDelta += BezierThumb_DragDelta;
            _selectedBezierPoint.Thumb.DragCompleted += BezierThumb_DragCompleted;

            //ベジェ線初期化
            #region 背景生成
            _backgroundImage = new Image();
            // The background depends on the Enable flag of the default adjustment data.
            // RefreshPanel sets it again once real data is loaded.
            SetBackgroundImage(_ebAdjustData.EbSetting.Enable);
            _zoomCanvas.Children.Add(_backgroundImage);
            // Z-index 0 keeps the image beneath the lines and thumbs added after it.
            Canvas.SetZIndex(_backgroundImage, 0);
            #endregion
            #region ベジェ線
            _selectedBezierLine = new Line()
            {
                StrokeThickness = 2,
                Stroke = new SolidColorBrush(Color.FromRgb(0x03, 0xA5, 0xD9))
            };
            _zoomCanvas.Children.Add(_selectedBezierLine);
            _zoomCanvas.Children.Add(_selectedBezierPoint.Thumb);
            // Hidden until an anchor selection or Bezier edit shows the handle.
            _selectedBezierPoint.IsVisibility = false;
            #endregion
            //マーカ初期化
            InitEbMarker();
            ResetScale(_viewModel.Scale);
            // All four edges start disabled. RefreshPanel disables them again when it rebuilds
            // markers.
            SetEdgeBlendingAreaEnable((int)Area.LEFT, false);
            SetEdgeBlendingAreaEnable((int)Area.UPPER, false);
            SetEdgeBlendingAreaEnable((int)Area.RIGHT, false);
            SetEdgeBlendingAreaEnable((int)Area.LOWER, false);
            SetToolBarSelectedItem();
            // Shows the tool set for the default data's control mode: marker adjustment for 0,
            // retouching for other values.
            ChangeModeShow(_ebAdjustData.EbSetting.ControlMode);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var parentWindow = Window.GetWindow(this);
            if (parentWindow != null)
            {
                // The hook is added to the parent window's message source, so window messages such
                // as wheel tilt reach HwndHook while the page is loaded.
                _hwndSource = PresentationSource.FromVisual(parentWindow) as HwndSource;
                if (_hwndSource != null)
                {
                    _hwndSource.AddHook(HwndHook);
                }
            }

            // Page_Unloaded set the stop flags and cancelled the old tokens. Both are reset here;
            // a cancelled token would end a new loop at once.
            _isStopUpdate = false;
            _markerCts = new CancellationTokenSource();
            //マーカ更新スレッド　停止⇒起動
            OnLoadUpdateTask();
            _isStopUpload = false;
            _uploadCts = new CancellationTokenSource();
            //アップロードスレッド　停止⇒起動
            OnLoadUploadTask();
        }
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_hwndSource != null)
            {
                // Removing the hook stops window messages from reaching an unloaded page.
                _hwndSource.RemoveHook(HwndHook);
            }

            // These flags and tokens only ask the worker loops to stop. They end at their next
            // check, after at most one sleep or one pending pass.
            _isStopUpdate = true;
            _isStopUpload = true;           
            _markerCts.Cancel();
            _uploadCts.Cancel();
        }


        #region Update Markers
        /// <summary>
        /// Because this is async void, an exception from the marker loop is rethrown on the UI
        /// thread's context when the await resumes.
        /// </summary>
        private async void OnLoadUpdateTask()
        {
            // 非同期タスクの実行(マーカ更新)
            await UpdateTaskCheckAsync();
        }
        /// <summary>
        /// The token is captured now, so later replacement of _markerCts does not reach the running
        /// loop. The returned string is always empty.
        /// </summary>
        private Task<string> UpdateTaskCheckAsync()
        {
            var token = _markerCts.Token;
            return Task.Run(() =>
            {
                // 実行したい処理（マーカ更新）
                UpdateMarkersProcess(token);

                return "";
            });
        }

        /// <summary>
        /// マーカ更新 
        /// </summary>
        private void UpdateMarkersProcess(CancellationToken token)
        {
            // This loop polls every 100 ms and exits only when _isStopUpdate is set or the token it
            // was started with is cancelled. Once set, the loop still finishes the pass it is in.
            while (!_isStopUpdate && !token.IsCancellationRequested)
            {
                // マーカ更新フラグ
                if (_updateMarkerFlag)
                {
                    // フラグリセット
                    _updateMarkerFlag = false;
                    // Starts as a fresh marker object. If the control mode is neither Marker nor
                    // Retouching, this is what gets sent.
                    IIAFmpVssLineMarker processMarkers = new IIAFmpVssLineMarker(6);
                    //メインスレッド用
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Dispatcher.Invoke runs this build on the UI thread and blocks the worker
                        // until it returns, so processMarkers is set before SendMarkersData runs
                        // on the worker.
                        if (_ebAdjustData.EbSetting.ControlMode == (int)ControlMode.Marker)
                        {
                            // 個別調整中
                            processMarkers = MakeMarkersData();
                        }
                        else if (_ebAdjustData.EbSetting.ControlMode == (int)ControlMode.Retouching)
                        {
                            // 粗調整中
                            processMarkers = MakeRetouchingMarker();
                        }
                    });
                    // 個別調整、粗調整用 マーカ描画
                    SendMarkersData(processMarkers);
                }
                else
                {
                    // With no request pending, the loop sleeps for 100 ms, so a new request waits
                    // at most about that long.
                    Thread.Sleep(100);
                }
            }
        }
        #endregion

        #region Upload Task
        private async void OnLoadUploadTask()
        {
            // 非同期タスクの実行(データアップロード)
            await UploadTaskCheckAsync();
        }
        private Task<string> UploadTaskCheckAsync()
        {
            // As with the marker loop, the token is taken when the task starts, so later
            // replacement of the source does not affect it.
            var token = _uploadCts.Token;
            return Task.Run(() =>
            {
                // 実行したい処理（データアップロード）
                UploadDataProcess(token);

                return "";
            });
        }

        /// <summary>
        /// データアップロード 
        /// </summary>
        private void UploadDataProcess(CancellationToken token)
        {
            // Each pass clears and handles only the first flag set, in the order individual,
            // content, gamma. A second flag is handled on the next pass without a sleep in
            // between.
            while (!_isStopUpload && !token.IsCancellationRequested)
            {
                // データアップロードフラグ
                if (_uploadIndividualFlag || _uploadContentFlag || _uploadGammaFlag)
                {
                    // Stays false for the content request, which is only cleared, so that pass
                    // uploads nothing.
                    bool successFlg = false;
                    //メインスレッド用
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // 個別調整
                        if (_uploadIndividualFlag)
                        {
                            _uploadIndividualFlag = false; //フラグOFF
                            // The flag is cleared before the data is built. If the build fails, no
                            // upload follows and the request is not retried.
                            successFlg = MakeIndividualData(); // データ作成
                        }
                        // 個別調整の *BG, *PK アップロードフラグ(不使用)
                        else if (_uploadContentFlag)
                        {
                            _uploadContentFlag = false; //フラグOFF
                        }
                        // γ調整
                        else if (_uploadGammaFlag)
                        {
                            _uploadGammaFlag = false; //フラグOFF
                            successFlg = MakeGammaData(); // データ作成
                        }
                    });
                    // 個別調整、γ調整 データ--アップロード
                    if (successFlg)
                    {
                        // This runs on the worker after Invoke returns. The upload path is the
                        // output's FMP space with the adjustment image path appended.
                        _viewModel.UploadData(ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject) + _ebAdjustData.ImagePath);
                    }
                    // A collection is forced after each pass that handled a flag, whether or not
                    // anything was uploaded.
                    GC.Collect();
                }
                else
                {
                    // Idle wait between flag checks, the same 100 ms as the marker loop.
                    Thread.Sleep(100);
                }
            }
        }
        #endregion


        /// <summary>
        /// オブジェクトIDを設定
        /// </summary>
        /// <param name="objId"></param>
        public void SetObjectId(string objId)
        {
            _objectId = objId;
            // The `as` cast yields null when the id is unknown or the object is not an FmpOutput.
            // In that case _ebAdjustData keeps its previous value.
            fmpOutputObject = IIAController.Controller.MasterDataManager.Default.GetObject(objId) as FmpOutput;
            _viewModel.UpdateShowData(objId);
            if(fmpOutputObject != null)
            {
                // Uses the first entry of the first adjustment info's history. The direct cast
                // throws if that entry is not EdgeBlendingAdjustData.
                _ebAdjustData = (EdgeBlendingAdjustData)fmpOutputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
            }
        }

        /// <summary>
        /// 初期化変数
        /// </summary>
        public void RefreshPanel()
        { 
            // Without an output object from SetObjectId, the panel is left unchanged.
            if (fmpOutputObject != null)
            {
                _resolutionInfo = fmpOutputObject.FmpInfo.ResolutionInfo;

                // Either dimension is enough. For example, 1920x1080 or 1920x720 gives a 400
                // margin, and 1280x720 gives 200.
                if (_resolutionInfo.Width >= 1920 || _resolutionInfo.Height >= 1080)
                {
                    _overViewSize = 400;
                }
                else
                {
                    _overViewSize = 200;
                }
                // 3840x2160 picks the 100 cursor. The polygon's points span twice the cursor size,
                // 0 to 200 here and 0 to 100 below.
                if (_resolutionInfo.Width >= 3840 || _resolutionInfo.Height >= 2160)
                {
                    _markerCursorSize = 100;
                    // 100x100
                    MarkerCursor.Points = PointCollection.Parse("100,0 200,100 100,200 0,100 200,100 100,0 100,200 0,100");
                }
                else
                {
                    _markerCursorSize = 50;
                    // 50x50
                    MarkerCursor.Points = PointCollection.Parse("50,0 100,50 50,100 0,50 100,50 50,0 50,100 0,50");
                }

                // The container is the image plus a margin on each side. For example, 1920x1080
                // with a 400 margin gives 2720x1880.
                gridViewbox.Width = _resolutionInfo.Width + (_overViewSize * 2);
                gridViewbox.Height = _resolutionInfo.Height + (_overViewSize * 2);
                gridContainer.Width = _resolutionInfo.Width + (_overViewSize * 2);
                gridContainer.Height = _resolutionInfo.Height + (_overViewSize * 2);

                gridContainerBorder.Width = _resolutionInfo.Width + (_overViewSize * 2);
                gridContainerBorder.Height = _resolutionInfo.Height + (_overViewSize * 2);

                // Both sides are taken from the width, so the border is square. For example, 2720
                // / 32 = 85 by 85.
                gridOutSideBorder.Width = gridContainerBorder.Width / 32;
                gridOutSideBorder.Height = gridContainerBorder.Width / 32;

                // The canvas matches the output resolution exactly, and the equal margin centres
                // it in the container.
                _canvas.Width = _resolutionInfo.Width;
                _canvas.Height = _resolutionInfo.Height;
                _canvas.Margin = new Thickness(_overViewSize, _overViewSize, _overViewSize, _overViewSize);

                // The border is 2 larger than the image in each dimension, leaving 1 unit on every
                // side of the canvas.
                _canvasBorder.Width = _resolutionInfo.Width + 2;
                _canvasBorder.Height = _resolutionInfo.Height + 2;

                // Turns the image direction into a rotation angle that the arrow-key mapping
                // depends on. Any other direction leaves FlipAngle as it was.
                if (fmpOutputObject.FmpInfo.ImageDirection == ImageDirectionTypes.Bottom)
                {
                    _viewModel.FlipAngle = 0;
                }
                else if (fmpOutputObject.FmpInfo.ImageDirection == ImageDirectionTypes.Top)
                {
                    _viewModel.FlipAngle = 180;
                }
                else if (fmpOutputObject.FmpInfo.ImageDirection == ImageDirectionTypes.Right)
                {
                    _viewModel.FlipAngle = 90;
                }
                else if (fmpOutputObject.FmpInfo.ImageDirection == ImageDirectionTypes.Left)
                {
                    _viewModel.FlipAngle = 270;
                }

                _viewModel.Scale = ProjectManager.GetInstance().ManualAdjustScale;

                _showMarkersFlg = _ebAdjustData.EbSetting.Marker;
                // Retouch markers are shown only when edge blending is also enabled.
                _showRetouchMarkersFlg = _ebAdjustData.EbSetting.RetouchMarker && _ebAdjustData.EbSetting.Enable;

                //保存線初期化
                if (_ebAdjustData.EbLocationL.MarkerDotStr == null)
                {
                    // A null left dotted start point is the only test for missing marker data.
                    // When it is null, all 24 points are created and the panel is rebuilt from
                    // scratch, instead of loading saved points in the else branch.
                    _ebAdjustData.EbLocationL.MarkerDotStr = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationL.MarkerDotMid = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationL.MarkerDotEnd = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationT.MarkerDotStr = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationT.MarkerDotMid = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationT.MarkerDotEnd = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationR.MarkerDotStr = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationR.MarkerDotMid = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationR.MarkerDotEnd = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationB.MarkerDotStr = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationB.MarkerDotMid = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationB.MarkerDotEnd = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationL.MarkerSolidStr = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationL.MarkerSolidMid = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationL.MarkerSolidEnd = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationT.MarkerSolidStr = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationT.MarkerSolidMid = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationT.MarkerSolidEnd = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationR.MarkerSolidStr = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationR.MarkerSolidMid = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationR.MarkerSolidEnd = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationB.MarkerSolidStr = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationB.MarkerSolidMid = new FmpMarkerPointInfo();
                    _ebAdjustData.EbLocationB.MarkerSolidEnd = new FmpMarkerPointInfo();
                    // Fetches the adjustment image from its image path before the markers are
                    // rebuilt.
                    _viewModel.DownloadData(_ebAdjustData.ImagePath);
                    foreach (var item in _anchorPointList)
                    {
                        _zoomCanvas.Children.Remove(item.Thumb);
                    }
                    _anchorPointList.Clear();
                    _zoomCanvas.Children.Remove(_bezierLineLeftStart);
                    _zoomCanvas.Children.Remove(_bezierLineLeftEnd);
                    _zoomCanvas.Children.Remove(_bezierLineUpperStart);
                    _zoomCanvas.Children.Remove(_bezierLineUpperEnd);
                    _zoomCanvas.Children.Remove(_bezierLineRightStart);
                    _zoomCanvas.Children.Remove(_bezierLineRightEnd);
                    _zoomCanvas.Children.Remove(_bezierLineLowerStart);
                    _zoomCanvas.Children.Remove(_bezierLineLowerEnd);
                    // A selected anchor would refer to a thumb that was just removed. It is
                    // deselected, and its Bezier lines and the tool bar are updated to match.
                    if (_selectedAnchorPoint.IsSelected)
                    {
                        _selectedAnchorPoint.IsSelected = false;
                        SetBezierLineVisibility(_selectedAnchorPoint.IsSelected);
                        SetToolBarSelectedItem();
                    }
                    // Rebuilds the default markers. ResetScale and SavePointsAndLines run after
                    // it, so they act on the new points.
                    InitEbMarker();
                    ResetScale(_viewModel.Scale);
                    SavePointsAndLines();
                    SetEdgeBlendingAreaEnable((int)Area.LEFT, false);
                    SetEdgeBlendingAreaEnable((int)Area.UPPER, false);
                    SetEdgeBlendingAreaEnable((int)Area.RIGHT, false);
                    SetEdgeBlendingAreaEnable((int)Area.LOWER, false);
                    _lineFlg = 0;
                    // Fills the gamma list from the stored data in Area order. STAGE takes the
                    // overall value GammaF.
                    _gammaList[(int)Area.LEFT] = _ebAdjustData.EbGamma.GammaL;
                    _gammaList[(int)Area.UPPER] = _ebAdjustData.EbGamma.GammaT;
                    _gammaList[(int)Area.RIGHT] = _ebAdjustData.EbGamma.GammaR;
                    _gammaList[(int)Area.LOWER] = _ebAdjustData.EbGamma.GammaB;
                    _gammaList[(int)Area.STAGE] = _ebAdjustData.EbGamma.GammaF;
                    SetBackgroundImage(_ebAdjustData.EbSetting.Enable);
                    // Requests projection of the freshly built markers once the background matches
                    // the Enable flag.
                    UpdateProjectingMarkers();
                    _bezierModeFlg = false;
                    SetToolBarSelectedItem();
                }
                else
                {
                    // Saved markers exist, so they are loaded instead of being rebuilt, and then
                    // scaled to the current zoom.
                    LoadPointsAndLines();
                    ResetScale(_viewModel.Scale);
                    _gammaList[(int)Area.LEFT] = _ebAdjustData.EbGamma.GammaL;
                    _gammaList[(int)Area.UPPER] = _ebAdjustData.EbGamma.GammaT;
                    _gammaList[(int)Area.RIGHT] = _ebAdjustData.EbGamma.GammaR;
                    _gammaList[(int)Area.LOWER] = _ebAdjustData.EbGamma.GammaB;
                    _gammaList[(int)Area.STAGE] = _ebAdjustData.EbGamma.GammaF;
                    SetBackgroundImage(_ebAdjustData.EbSetting.Enable);
                    _bezierModeFlg = false;
                    SetToolBarSelectedItem();
                }
            }
        }

        /// <summary>
        /// SHIFT+(矢印)でのスクロール
        /// (矢印)でのアンカーポイントの移動
        /// (+/-)での拡大縮小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            // Shift with an arrow key scrolls the main scroll viewer by one line and does not move
            // any point.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                if (e.Key == Key.Left)
                {
                    // Asks WPF to re-evaluate command availability before the view scrolls.
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineLeft();
                }
                else if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineRight();
                }
                else if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineUp();
                }
                else if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    mainsv.LineDown();
                }
            }
            else if (_selectedAnchorPoint.IsSelected || _selectedBezierPoint.IsSelected)
            {
                // A key press moves the point by one unit on one axis. These stay 0 on the other
                // axis.
                double horizontal = 0;
                double vertical = 0;
                int direction = -1;
                // Screen directions are mapped to image directions through FlipAngle. At 90,
                // screen-left moves toward Bottom of the unrotated image; at 180 it moves Right.
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
                {
                    switch (_viewModel.FlipAngle)
                    {
                        case 0:
                            direction = (int)AnchorPointMoveDirection.Left;
                            break;
                        case 90:
                            direction = (int)AnchorPointMoveDirection.Bottom;
                            break;
                        case 180:
                            direction = (int)AnchorPointMoveDirection.Right;
                            break;
                        case 270:
                            direction = (int)AnchorPointMoveDirection.Top;
                            break;

                    }
                }
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
                {
                    switch (_viewModel.FlipAngle)
                    {
                        case 0:
                            direction = (int)AnchorPointMoveDirection.Top;
                            break;
                        case 90:
                            direction = (int)AnchorPointMoveDirection.Left;
                            break;
                        case 180:
                            direction = (int)AnchorPointMoveDirection.Bottom;
                            break;
                        case 270:
                            direction = (int)AnchorPointMoveDirection.Right;
                            break;

                    }
                }
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
                {
                    switch (_viewModel.FlipAngle)
                    {
                        case 0:
                            direction = (int)AnchorPointMoveDirection.Right;
                            break;
                        case 90:
                            direction = (int)AnchorPointMoveDirection.Top;
                            break;
                        case 180:
                            direction = (int)AnchorPointMoveDirection.Left;
                            break;
                        case 270:
                            direction = (int)AnchorPointMoveDirection.Bottom;
                            break;

                    }                    
                }
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                {
                    switch (_viewModel.FlipAngle)
                    {
                        case 0:
                            direction = (int)AnchorPointMoveDirection.Bottom;
                            break;
                        case 90:
                            direction = (int)AnchorPointMoveDirection.Right;
                            break;
                        case 180:
                            direction = (int)AnchorPointMoveDirection.Top;
                            break;
                        case 270:
                            direction = (int)AnchorPointMoveDirection.Left;
                            break;

                    }                      
                }

                // If no arrow key was matched, the handler returns here, before the zoom keys are
                // checked and before e.Handled is set.
                switch (direction)
                {
                    case (int)AnchorPointMoveDirection.Left:
                        horizontal = -1;
                        break;
                    case (int)AnchorPointMoveDirection.Top:
                        vertical = -1;
                        break;
                    case (int)AnchorPointMoveDirection.Right:
                        horizontal = 1;
                        break;
                    case (int)AnchorPointMoveDirection.Bottom:
                        vertical = 1;
                        break;
                    default:
                        return;
                }

                // The DragDeltaEventArgs carries the thumb drag event, so raising it on the thumb
                // runs the same drag handler as a mouse drag.
                var args = new DragDeltaEventArgs(horizontal, vertical);
                if (_selectedAnchorPoint.IsSelected)
                {
                    _selectedAnchorPoint.Thumb.RaiseEvent(args);
                }
                else if (_selectedBezierPoint.IsSelected)
                {
                    _selectedBezierPoint.Thumb.RaiseEvent(args);
                }

            }
            // Plus and minus, on the main keyboard or the keypad, run the zoom button handlers.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus) || e.KeyStates == Keyboard.GetKeyStates(Key.Add))
            {
                gridZoomIn_Click(new object(), new RoutedEventArgs());
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                gridZoomOut_Click(new object(), new RoutedEventArgs());
            }

            // Marks every key that reaches this point as handled, which stops it from bubbling
            // further.
            e.Handled = true;
        }

        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            // Projection and blending are recalculated on key release, not on each repeated press,
            // and only when Shift is not held.
            if (!e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                if (_selectedAnchorPoint.IsSelected || _selectedBezierPoint.IsSelected)
                {
                    if (e.KeyStates == Keyboard.GetKeyStates(Key.Left) || e.KeyStates == Keyboard.GetKeyStates(Key.Right) || 
                        e.KeyStates == Keyboard.GetKeyStates(Key.Up) || e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                    {
                        if (_selectedAnchorPoint.IsSelected)
                        {
                            // In Bezier mode, releasing a key after moving an anchor does not
                            // recalculate anything.
                            if (_bezierModeFlg)
                            {
                                return;
                            }
                            // Recalculation happens only if the point moved away from _prePoint.
                            // Projection runs first, then individual blending.
                            if (_selectedAnchorPoint.X != _prePoint.X || _selectedAnchorPoint.Y != _prePoint.Y)
                            {
                                UpdateProjectingMarkers();
                                CalcIndividualBlending();
                            }
                        }
                        else if (_selectedBezierPoint.IsSelected)
                        {
                            if (_selectedBezierPoint.X != _prePoint.X || _selectedBezierPoint.Y != _prePoint.Y)
                            {
                                // The handle's location is updated first, so projection and
                                // blending use the moved position.
                                _selectedBezierPoint.UpdateLocation();
                                UpdateProjectingMarkers();
                                CalcIndividualBlending();
                            }
                        }
                    }

                }
            }
        }
    }
}
