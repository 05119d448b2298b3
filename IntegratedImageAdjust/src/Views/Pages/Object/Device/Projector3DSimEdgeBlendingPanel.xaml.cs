/*
 * Code-behind for a page that edits a projector's edge blending on a zoomable canvas that is as
 * large as the projector resolution and has a margin on every side. SetObjectId loads the
 * projector object, sizes the grids and canvas, takes the first edge blending history entry and
 * either rebuilds default markers or restores saved points and lines. Keyboard handlers nudge the
 * selected anchor or bezier handle, turning arrow keys by the projector's image direction, and
 * recompute the blending when the key is released. Page_Loaded starts two background loops that
 * poll _updateMarkerFlag, _uploadIndividualFlag and _uploadContentFlag every 100 ms. When a flag
 * is set, the loop builds the data on the UI dispatcher and sends or uploads it from the worker
 * thread. Page_Unloaded stops both loops through stop flags and cancellation tokens.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Microsoft.Win32;

using Newtonsoft.Json;

using GarvoLio.Enumeration;

using LorviZa.Controls;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Pages.Object.Device;

using Wpf.Ui.Controls;

using MasterDataManager = IIAController.Controller.MasterDataManager;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LorviZa.Views.Pages.Object.Device;

/// <summary>
/// Projector3DSimEdgeBlendingPanel.xaml の相互作用ロジック
/// </summary>
public partial class Projector3DSimEdgeBlendingPanel : UiPage
{
    // Edges as SetEdgeBlendingAreaEnable numbers them.
    private enum EbPosition { Left = 0, Upper = 1, Right = 2, Lower = 3 }

    // Bits of _lineFlg (bit 0 left, 1 upper, 2 right, 3 lower).
    private enum VisibleLine { Left = 1, Upper = 2, Right = 4, Lower = 8 }
    /// <summary>
    /// These constants use the same bit values as VisibleLine.
    /// </summary>
    private static class IsCursorActive
    {
        /// <summary>
        /// The values are powers of two, so they can be combined: LEFT | RIGHT gives 5.
        /// </summary>
        public const int LEFT = 1, UPPER = 2, RIGHT = 4, LOWER = 8;
    }

    // EbSetting.ControlMode 0: the edges are set one by one with split lines and markers.
    private static class EbCtrlMode { public const int AdvanceSetting = 0; }
    private static class EbControlModeEnum { public const int My_ControlMode = 0; }
    private static class EbCalcMode { public const int SPLIT_LINE_DIRECT = 0; }

    // Indexes into the points that ContourUtil.CalculatePoints returns: the centre, then the
    // corners clockwise from the top left.
    private enum ControlPoints { Center = 0, TopLeft = 1, TopRight = 2, BottomRight = 3, BottomLeft = 4 }

    // PjLayoutInfo.ContentsType: 0 none, 1 horizontal, 2 vertical, 3 both.
    private enum FlipType { flipH = 1, flipV = 2, flipHV = 3 }

    /// <summary>
    /// EB有効にする場合のIndividualデータファイル
    /// </summary>
    private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";
    /// <summary>
    /// EB無効にする場合のIndividualデータファイル
    /// </summary>
    private const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";

    /// <summary>
    /// Setting ObjectId only stores the id; SetObjectId also refreshes the view model, loads the
    /// projector and resizes the canvas.
    /// </summary>
    public string ObjectId { get => _objectId; set => _objectId = value; }
    private string _objectId = string.Empty;

    /// <summary>
    /// The view model becomes the DataContext before InitializeComponent, so the XAML bindings
    /// resolve against it on their first pass.
    /// </summary>
    private Projector3DSimEdgeBlendingPanelViewModel _viewModel = new Projector3DSimEdgeBlendingPanelViewModel();
    /// <summary>
    /// The constructor sizes _backgroundImage from this default instance; SetObjectId later
    /// replaces it with the projector's own width and height.
    /// </summary>
    private Resolution _resolutionInfo = new Resolution();
    /// <summary>
    /// The constructor replaces this instance with the XAML canvas _canvas, and the mouse handler
    /// is attached to that canvas.
    /// </summary>
    private ZoomCanvas _zoomCanvas = new ZoomCanvas();
    /// <summary>
    /// There are two bezier lines for each edge, a start and an end; when old data is reset,
    /// SetObjectId takes all eight off the canvas.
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
    /// IsBezierPoint false marks this as an anchor, while _selectedBezierPoint is the 10 by 10
    /// bezier handle.
    /// </summary>
    private AnchorPoint _selectedAnchorPoint = new AnchorPoint { IsBezierPoint = false };
    private AnchorPoint _selectedBezierPoint = new AnchorPoint { IsBezierPoint = true, Width = 10, Height = 10 };
    private Line _selectedBezierLine = new Line();
    /// <summary>
    /// Each anchor here has its Thumb on the canvas, and the reset path in SetObjectId removes
    /// every Thumb before it clears the list.
    /// </summary>
    private List<AnchorPoint> _anchorPointList = new List<AnchorPoint>();
    private bool _initFlg = false;
    private bool _initMarkFlg = false;
    private int _lineFlg = 0; // 0: Left, 1: Upper, 2: Right, 3: Lower
    public int LineFlg { get => _lineFlg; set => _lineFlg = value; }
    /// <summary>
    /// The key-up handler compares the selected point with _prePoint, so the markers and blending
    /// are recomputed only when the point has actually moved.
    /// </summary>
    private Point _prePoint = new Point();

    private bool _showMarkersFlg = true;
    public bool ShowMarkersFlg { get => _showMarkersFlg; set => _showMarkersFlg = value; }
    private Image _backgroundImage = new Image();
    /// <summary>
    /// The gamma values are ordered left, top, right, bottom, then GammaF. Each starts at 2.2 until
    /// SetObjectId copies them from the loaded data.
    /// </summary>
    private double[] _gammaList = new double[5] { 2.2, 2.2, 2.2, 2.2, 2.2 };
    public double[] GammaList { get => _gammaList; set => _gammaList = value; }
    /// <summary>
    /// This is the empty margin kept on each side of the canvas: 400 for resolutions of at least
    /// 1920 wide or 1080 high, otherwise 200.
    /// </summary>
    private double _overViewSize = 0;

    private bool _bezierModeFlg = false;
    public bool BezierModeFlg { get => _bezierModeFlg; set => _bezierModeFlg = value; }

    /// <summary>
    /// This stays null until SetObjectId finds a ProjectorObject; the upload loop uses it to build
    /// the upload path.
    /// </summary>
    private ProjectorObject _projectorObject;
    /// <summary>
    /// The constructor gives this default instance four edge locations; SetObjectId replaces it
    /// with the first history entry.
    /// </summary>
    private EdgeBlendingAdjustData _ebAdjustData = new EdgeBlendingAdjustData();
    private FmpMarkerPointInfo _markerSolidStr = new FmpMarkerPointInfo();
    private FmpMarkerPointInfo _markerSolidEnd = new FmpMarkerPointInfo();
    private FmpMarkerPointInfo _markerDotStr = new FmpMarkerPointInfo();
    private FmpMarkerPointInfo _markerDotEnd = new FmpMarkerPointInfo();

    /// <summary>
    /// UpdateMarkersProcess polls this flag, clears it and then sends one set of markers.
    /// </summary>
    private bool _updateMarkerFlag = false;
    private Thread? _markerThread = null;
    /// <summary>
    /// Page_Loaded replaces this source each time and Page_Unloaded cancels it, so a token
    /// cancelled on an earlier unload never reaches a new loop.
    /// </summary>
    private CancellationTokenSource _markerCts = new CancellationTokenSource();
    /// <summary>
    /// When both upload flags are set, one pass handles only the individual data; the content flag
    /// stays set and is handled on the next pass.
    /// </summary>
    private bool _uploadIndividualFlag = false;
    private bool _uploadContentFlag = false;
    private Thread? _uploadThread = null;
    private CancellationTokenSource _uploadCts = new CancellationTokenSource();
    private bool _isStopUpdate = false;
    private bool _isStopUpload = false;

    /// <summary>
    /// Setup order matters: bindings first, then event hooks, then the background image, the
    /// selection line and the bezier handle, added in that order for stacking. Markers, scale, all
    /// four edge areas switched off and the toolbar follow.
    /// </summary>
    public Projector3DSimEdgeBlendingPanel()
    {
        DataContext = _viewModel;
        InitializeComponent();

        // The default data gets non-null edge locations, so marker setup can run before any
        // projector is loaded.
        _ebAdjustData.EbLocationL = new EdgeBlendingLocation();
        _ebAdjustData.EbLocationT = new EdgeBlendingLocation();
        _ebAdjustData.EbLocationR = new EdgeBlendingLocation();
        _ebAdjustData.EbLocationB = new EdgeBlendingLocation();

        _zoomCanvas = _canvas;
        _zoomCanvas.MouseDown += ZoomCanvas_MouseDown;
        _zoomCanvas.Background = Brushes.White;
        _selectedBezierPoint.Draw();

        _selectedBezierPoint.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
        _selectedBezierPoint.Thumb.MouseMove += BezierThumb_MouseMove;
        _selectedBezierPoint.Thumb.DragDelta += BezierThumb_DragDelta;
        _selectedBezierPoint.Thumb.DragCompleted += BezierThumb_DragCompleted;

        _backgroundImage = new Image();
        _backgroundImage.Height = _resolutionInfo.Height;
        _backgroundImage.Width = _resolutionInfo.Width;

        // The background image follows the Enable flag of the default data until SetObjectId loads
        // real data.
        SetBackgroundImage(_ebAdjustData.EbSetting.Enable);

        _zoomCanvas.Children.Add(_backgroundImage);
        // With Z index 0 the image stays behind the markers and lines added later.
        Panel.SetZIndex(_backgroundImage, 0);

        _selectedBezierLine = new Line()
        {
            StrokeThickness = 2,
            Stroke = new SolidColorBrush(Color.FromRgb(3, 165, 217)),
        };
        _zoomCanvas.Children.Add(_selectedBezierLine);
        _zoomCanvas.Children.Add(_selectedBezierPoint.Thumb); //前面に表示させたいコントロールを最後に追加

        // The bezier handle stays hidden until a point is selected.
        _selectedBezierPoint.IsVisibility = false;
        InitEbMarker();
        ResetScale();

        // The edges are numbered as in EbPosition: 0 left, 1 upper, 2 right, 3 lower. All four
        // stay disabled until data is loaded.
        SetEdgeBlendingAreaEnable(0, false);
        SetEdgeBlendingAreaEnable(1, false);
        SetEdgeBlendingAreaEnable(2, false);
        SetEdgeBlendingAreaEnable(3, false);

        SetToolBarSelectedItem();
    }

    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        // The stop flag is cleared and a fresh token source made before each loop starts;
        // otherwise the state left by the last unload would end the new loop at once.
        _isStopUpdate = false;
        _markerCts = new CancellationTokenSource();
        OnLoadUpdateTask();
        _isStopUpload = false;
        _uploadCts = new CancellationTokenSource();
        OnLoadUploadTask();

        // After both loops are running, the view model is asked to refresh its device lock state.
        _viewModel.UpadataDivicesLock();
    }

    private void Page_Unloaded(object sender, RoutedEventArgs e)
    {
        // Both background loops see these flags and tokens only when they next check them, so a
        // pass that has already started still finishes after unload.
        _isStopUpdate = true;
        _isStopUpload = true;
        // Cancelling both sources ends the loops started on this load, even if the page is loaded
        // again before they notice.
        _markerCts.Cancel();
        _uploadCts.Cancel();
    }

    /// <summary>
    /// OnLoadUpdateTask実行
    /// </summary>
    private async void OnLoadUpdateTask()
    {
        // Because this is async void, an exception from the marker loop is raised on the UI
        // context, not returned to a caller.
        await UpdateTaskCheckAsync();
    }

    /// <summary>
    /// 非同期処理UpdateMarkersProcess
    /// </summary>
    private Task<string> UpdateTaskCheckAsync()
    {
        // The token is captured before Task.Run, so the loop keeps this load's token even after a
        // later Page_Loaded replaces _markerCts.
        var token = _markerCts.Token;
        return Task.Run(() =>
        {
            UpdateMarkersProcess(token);
            // The string result is not used by any caller.
            return "";
        });
    }

    private void UpdateMarkersProcess(CancellationToken token)
    {
        // The loop stops only when Page_Unloaded sets _isStopUpdate or cancels the token the loop
        // was started with. Page_Loaded clears the flag, makes a new token and starts a new loop,
        // so each load of the page gets its own worker.
        while (!_isStopUpdate && !token.IsCancellationRequested)
        {
            if (_updateMarkerFlag)
            {
                // The flag is cleared before the data is built, so a request made during this send
                // starts another pass instead of being lost.
                _updateMarkerFlag = false;
                var marker = new IIAFmpVssLineMarker(3);
                // MakeMarkersData reads UI elements, so it runs on the dispatcher. Invoke blocks
                // the worker until it returns, and the send then runs off the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    marker = MakeMarkersData();
                });
                SendMarkersData(marker);
            }
            else
            {
                // While nothing is requested, the loop wakes every 100 ms, so a request waits
                // about that long before it is handled.
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// OnLoadUploadTask実行
    /// </summary>
    private async void OnLoadUploadTask()
    {
        await UploadTaskCheckAsync();
    }

    /// <summary>
    /// 非同期処理UploadTaskCheckAsync
    /// </summary>
    private Task<string> UploadTaskCheckAsync()
    {
        var token = _uploadCts.Token;
        return Task.Run(() =>
        {
            UploadDataProcess(token);
            return "";
        });
    }

    private void UploadDataProcess(CancellationToken token)
    {
        // The loop ends the same way as the marker loop: through the stop flag or this load's
        // token.
        while (!_isStopUpload && !token.IsCancellationRequested)
        {
            if (_uploadIndividualFlag || _uploadContentFlag)
            {
                bool successFlg = false;
                // The flags are read and cleared, and the data built, on the UI thread, because
                // the Make methods work with UI state.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (_uploadIndividualFlag)
                    {
                        _uploadIndividualFlag = false;
                        successFlg = MakeIndividualData();
                    }
                    else if (_uploadContentFlag)
                    {
                        _uploadContentFlag = false;
                        successFlg = MakeContentData();
                    }
                });

                // An upload happens only when the Make method reported success; the path is the
                // projector's object space joined straight to the data's ImagePath.
                if (successFlg)
                {
                    _viewModel.UploadData(ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + _ebAdjustData.ImagePath);
                }

                // memory解放処理
                GC.Collect();
            }
            else
            {
                // Threadしたままだとwhileが回りっぱなしでCPUが無駄に圧迫されてしまうのでスリープを入れる
                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// If the id does not resolve to a ProjectorObject, the `as` cast yields null and only the id
    /// and the view model change.
    /// </summary>
    public void SetObjectId(string objId)
    {
        _objectId = objId;
        _viewModel.UpdateShowData(objId);

        // EB情報取得
        _projectorObject = MasterDataManager.Default.GetObject(objId) as ProjectorObject;

        if (_projectorObject != null)
        {
            // 解像度情報取得
            _resolutionInfo = new Resolution();
            _resolutionInfo.Width = (int)_projectorObject.ProjectorInfo.ResolutionWidth;
            _resolutionInfo.Height = (int)_projectorObject.ProjectorInfo.ResolutionHeight;
            // For 1920x1200 the margin is 400, so the grids become 2720x2000; for 1280x800 it is
            // 200, giving 1680x1200.
            if (_resolutionInfo.Width >= 1920 || _resolutionInfo.Height >= 1080)
            {
                _overViewSize = 400;
            }
            else
            {
                _overViewSize = 200;
            }

            gridViewbox.Width = _resolutionInfo.Width + (_overViewSize * 2);
            gridViewbox.Height = _resolutionInfo.Height + (_overViewSize * 2);

            gridContainer.Width = _resolutionInfo.Width + (_overViewSize * 2);
            gridContainer.Height = _resolutionInfo.Height + (_overViewSize * 2);
            gridContainerBorder.Width = _resolutionInfo.Width + (_overViewSize * 2);
            gridContainerBorder.Height = _resolutionInfo.Height + (_overViewSize * 2);
            // Both sides use the container width, so the outer border is square: 2720 / 32 gives
            // 85 by 85.
            gridOutSideBorder.Width = gridContainerBorder.Width / 32;
            gridOutSideBorder.Height = gridContainerBorder.Width / 32;

            _canvas.Width = _resolutionInfo.Width;
            _canvas.Height = _resolutionInfo.Height;
            // The uniform margin centres the canvas in the grid, leaving _overViewSize free on
            // every side.
            _canvas.Margin = new Thickness(_overViewSize);
            // The border is two units larger than the canvas in each direction.
            _canvasBorder.Width = _resolutionInfo.Width + 2;
            _canvasBorder.Height = _resolutionInfo.Height + 2;

            // FlipAngle follows the image direction, and the key-down handler uses it to turn
            // arrow keys. Any other direction keeps the previous angle.
            if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.Landscape)
            {
                _viewModel.FlipAngle = 0;
            }
            else if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.Back)
            {
                _viewModel.FlipAngle = 180;
            }
            else if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.Left)
            {
                _viewModel.FlipAngle = 90;
            }
            else if (_projectorObject.ProjectorInfo.ImageDirection == ImageDirectionTypes.Right)
            {
                _viewModel.FlipAngle = 270;
            }

            _viewModel.Scale = ProjectManager.GetInstance().ManualProjectorAdjustScale;

            // The first history entry is the data that is edited, so the history list must hold at
            // least one entry.
            _ebAdjustData = (EdgeBlendingAdjustData)_projectorObject.AdjustInfo.EbHistory.AdjustDataList[0];

            // 既存EBデータ(3Dマーカー無し)を開いた時の例外対策
            if (_ebAdjustData.EbLocationL.MarkerDotStr == null)
            {
                // Only the left edge's dotted start marker is checked; when it is null, all 24
                // dotted and solid markers on the four edges are replaced together.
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

                // 情報取得
                _viewModel.DownloadData(_ebAdjustData.ImagePath);

                // 全削除
                foreach (AnchorPoint anchorPoint in _anchorPointList)
                {
                    // Each anchor Thumb is removed from the canvas first, so no old handles are
                    // left once the list is cleared.
                    _zoomCanvas.Children.Remove(anchorPoint.Thumb);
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

                // A selected anchor is deselected and its bezier lines hidden, so no selection
                // refers to a removed point.
                if (_selectedAnchorPoint.IsSelected == true)
                {
                    _selectedAnchorPoint.IsSelected = false;
                    SetBezierLineVisibility(false);
                    SetToolBarSelectedItem();
                }

                // Default markers are built, positions and scale reset, then SavePointsAndLines
                // writes this fresh state back into the data.
                InitEbMarker();
                _viewModel.InitEdgeBlendingPos();
                ResetScale();
                SavePointsAndLines();

                SetEdgeBlendingAreaEnable(0, false);
                SetEdgeBlendingAreaEnable(1, false);
                SetEdgeBlendingAreaEnable(2, false);
                SetEdgeBlendingAreaEnable(3, false);

                // The edge selection returns to the first edge.
                _lineFlg = 0;
                // Index 4 receives GammaF, matching the layout of _gammaList.
                _gammaList[0] = _ebAdjustData.EbGamma.GammaL;
                _gammaList[1] = _ebAdjustData.EbGamma.GammaT;
                _gammaList[2] = _ebAdjustData.EbGamma.GammaR;
                _gammaList[3] = _ebAdjustData.EbGamma.GammaB;
                _gammaList[4] = _ebAdjustData.EbGamma.GammaF;
                SetBackgroundImage(_ebAdjustData.EbSetting.Enable);
                // The rebuilt markers are pushed out, and the return skips the restore path used
                // for data that already has markers.
                UpdateProjectingMarkers();
                _bezierModeFlg = false;
                SetToolBarSelectedItem();
                return;
            }
            else
            {
                // Data that already has markers is restored from the saved points and lines
                // instead of being rebuilt and saved.
                LoadPointsAndLines();
                _viewModel.InitEdgeBlendingPos();
                ResetScale();
                _gammaList[0] = _ebAdjustData.EbGamma.GammaL;
                _gammaList[1] = _ebAdjustData.EbGamma.GammaT;
                _gammaList[2] = _ebAdjustData.EbGamma.GammaR;
                _gammaList[3] = _ebAdjustData.EbGamma.GammaB;
                _gammaList[4] = _ebAdjustData.EbGamma.GammaF;
                SetBackgroundImage(_ebAdjustData.EbSetting.Enable);
                _bezierModeFlg = false;
                SetToolBarSelectedItem();
            }
        }
    }

    /// <summary>
    /// キー押下時の処理
    /// </summary>
    private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
    {
        // Shift with an arrow scrolls the scroll viewer by one line instead of moving a point.
        if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
        {
            if (e.Key == Key.Left)
            {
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
        else if (_selectedAnchorPoint.IsSelected == true || _selectedBezierPoint.IsSelected == true)
        {
            var x = 0.0;
            var y = 0.0;

            // The action is a direction on the canvas: 0 is -x, 1 is -y, 2 is +x, 3 is +y. Each
            // key is turned by FlipAngle; at 90, Left gives action 3, a move of +1 in y.
            int action = -1;
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                switch (_viewModel.FlipAngle)
                {
                    case 0:
                        action = 0;
                        break;
                    case 90:
                        action = 3;
                        break;
                    case 180:
                        action = 2;
                        break;
                    case 270:
                        action = 1;
                        break;
                    default:
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                switch (_viewModel.FlipAngle)
                {
                    case 0:
                        action = 1;
                        break;
                    case 90:
                        action = 0;
                        break;
                    case 180:
                        action = 3;
                        break;
                    case 270:
                        action = 2;
                        break;
                    default:
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                switch (_viewModel.FlipAngle)
                {
                    case 0:
                        action = 2;
                        break;
                    case 90:
                        action = 1;
                        break;
                    case 180:
                        action = 0;
                        break;
                    case 270:
                        action = 3;
                        break;
                    default:
                        break;
                }
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                switch (_viewModel.FlipAngle)
                {
                    case 0:
                        action = 3;
                        break;
                    case 90:
                        action = 2;
                        break;
                    case 180:
                        action = 1;
                        break;
                    case 270:
                        action = 0;
                        break;
                    default:
                        break;
                }
            }

            // Action -1, for a key that is not an arrow or an angle outside the four cases,
            // returns here. So while a point is selected, + and - never reach the zoom code below
            // and e.Handled is not set.
            switch (action)
            {
                case 0:
                    x = -1;
                    break;

                case 1:
                    y = -1;
                    break;

                case 2:
                    x = 1;
                    break;

                case 3:
                    y = 1;
                    break;

                case -1:
                default: //なにもしない
                    return;
            }

            // The synthetic DragDelta is raised on the Thumb, so a keyboard nudge goes through the
            // same DragDelta handler as a mouse drag.
            DragDeltaEventArgs args = new(x, y);
            if (_selectedAnchorPoint.IsSelected)
            {
                _selectedAnchorPoint.Thumb.RaiseEvent(args);
            }
            else if (_selectedBezierPoint.IsSelected)
            {
                _selectedBezierPoint.Thumb.RaiseEvent(args);
            }
        }

        // Both the numpad keys and the main-keyboard plus and minus keys zoom.
        if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
        {
            gridZoomIn_Click(new object(), new RoutedEventArgs());
        }
        else if (e.KeyStates == Keyboard.GetKeyStates(Key.Subtract) || e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus))
        {
            gridZoomOut_Click(new object(), new RoutedEventArgs());
        }

        // Marking the key as handled stops the scroll viewer from also reacting to the arrow keys.
        e.Handled = true;
    }

    /// <summary>
    /// キー離した時
    /// </summary>
    private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
    {
        // Recomputing only on key-up means a held arrow key moves the point many times but
        // triggers one recalculation.
        if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift) == false)
        {
            if (_selectedAnchorPoint.IsSelected || _selectedBezierPoint.IsSelected)
            {
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Left) || e.KeyStates == Keyboard.GetKeyStates(Key.Right) || e.KeyStates == Keyboard.GetKeyStates(Key.Up) || e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                {
                    if (_selectedAnchorPoint.IsSelected)
                    {
                        // In bezier mode, releasing a key after moving an anchor recomputes
                        // nothing here.
                        if (_bezierModeFlg)
                        {
                            return;
                        }

                        if (_selectedAnchorPoint.X != _prePoint.X ||
                            _selectedAnchorPoint.Y != _prePoint.Y)
                        {
                            //　座標を更新
                            UpdateProjectingMarkers();

                            CalcIndividualBlending();
                        }
                    }
                    else if (_selectedBezierPoint.IsSelected)
                    {
                        if (_selectedBezierPoint.X != _prePoint.X || _selectedBezierPoint.Y != _prePoint.Y)
                        {
                            // The handle's location is updated before the markers are rebuilt, so
                            // they use its new position.
                            _selectedBezierPoint.UpdateLocation();

                            UpdateProjectingMarkers();

                            CalcIndividualBlending();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// ズームキャンバスダウンイベント
    /// </summary>
    private void ZoomCanvas_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // The right button stores the mouse position in canvas coordinates, through the inverse of
        // the canvas transform, as the start of a pan.
        if (e.ChangedButton == MouseButton.Right)
        {
            _zoomCanvas.InitialMousePosition =
                _zoomCanvas.MTransform.Inverse.Transform(e.GetPosition(this));
        }
        if (e.ChangedButton == MouseButton.Left)
        {
            // Only direct children of the canvas start an element drag; the cursor is divided by
            // the view model scale so it matches canvas units.
            if (_zoomCanvas.Children.Contains(e.Source as UIElement))
            {
                _zoomCanvas.SelectedElement = e.Source as UIElement;

                Point currentPoint = Mouse.GetPosition(this);
                currentPoint.X = currentPoint.X / _viewModel.ScaleX;
                currentPoint.Y = currentPoint.Y / _viewModel.ScaleY;

                var elementX = Canvas.GetLeft(_zoomCanvas.SelectedElement);
                var elementY = Canvas.GetTop(_zoomCanvas.SelectedElement);

                Point elementLocation = new Point(elementX, elementY);

                // The offset from cursor to element keeps the grab point fixed during a drag:
                // element (100, 50) and scaled cursor (120, 70) give (-20, -20).
                _zoomCanvas.DraggingDelta = elementLocation - currentPoint;

                // A click on any canvas child deselects the anchor or bezier handle and hides the
                // bezier lines.
                if (_selectedAnchorPoint.IsSelected == true)
                {
                    _selectedAnchorPoint.IsSelected = false;
                    SetBezierLineVisibility(false);
                }
                if (_selectedBezierPoint.IsSelected == true)
                {
                    _selectedBezierPoint.IsSelected = false;
                    SetBezierLineVisibility(false);
                }
            }
            // Dragging is set on every left click, even one that does not land on a canvas child.
            _zoomCanvas.Dragging = true;
        }
    }
}
