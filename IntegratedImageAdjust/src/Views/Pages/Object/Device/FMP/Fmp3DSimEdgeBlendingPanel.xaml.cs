#pragma warning disable CS1591
#pragma warning disable IDE1006
#pragma warning disable CS0169
using LorviZa.Controls;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Image = System.Windows.Controls.Image;
using System.Collections.Generic;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using Wpf.Ui.Controls;
using File = System.IO.File;
using GarvoLio.Enumeration;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimEdgeBlendingPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingPanel : UiPage
    {
        // Bits of _lineFlg (bit 0 left, 1 upper, 2 right, 3 lower).
        private enum LineFlgBit { LeftBit = 1, UpperBit = 2, RightBit = 4, LowerBit = 8 }

        // Tags of the edge anchor points that the markers are read from.
        private enum PointTag
        {
            LeftStart1, LeftStart2, LeftEnd1, LeftEnd2, UpperStart1, UpperStart2, UpperEnd1, UpperEnd2,
            RightStart1, RightStart2, RightEnd1, RightEnd2, LowerStart1, LowerStart2, LowerEnd1, LowerEnd2
        }

        private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";
        private const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";

        //--------------------------------------
        // 変数
        //--------------------------------------
        #region

        /// <summary>
        /// カスタムコントロール生成用フラグ
        /// </summary>
        private bool _initFlg = false;

        /// <summary>
        /// カスタムコントロール生成用フラグ
        /// </summary>
        private bool _initMarkFlg = false;

        /// <summary>
        /// ラインフラグ
        /// </summary>
        private int _lineFlg = 0;

        /// <summary>
        /// 以前のマウス位置
        /// </summary>
        private Point _prePoint;

        /// <summary>
        /// 編集外の部分の大きさ
        /// </summary>
        private double _overViewSize;

        /// <summary>
        /// 対象オブジェクト
        /// </summary>
        private BaseObject _baseObject;

        /// <summary>
        /// ベジエフラグ
        /// </summary>
        private bool _bezierModeFlg = false;

        /// <summary>
        /// マーカー更新フラグ
        /// </summary>
        private bool _updateMarkerFlag;

        /// <summary>
        /// マーカースレッド
        /// </summary>
        private Thread? _markerThread;

        /// <summary>
        /// 個別アップロードフラグ
        /// </summary>
        private bool _uploadIndividualFlag;

        /// <summary>
        /// コンテンツアップロードフラグ
        /// </summary>
        private bool _uploadContentFlag;

        /// <summary>
        /// ガンマアップロードフラグ
        /// </summary>
        private bool _uploadGammaFlag;

        /// <summary>
        /// アップロードスレッド
        /// </summary>
        private Thread? _uploadThread;
        
        /// <summary>
        /// 更新処理停止制御
        /// </summary>
        private bool _isStopUpdate = false;
        
        /// <summary>
        /// アップロード処理停止制御
        /// </summary>
        private bool _isStopUpload = false;

#if false // duplicate piece: the fields built are the ones Fmp3DSimEdgeBlendingPanel.xaml generates
        /// <summary>
        /// 画面要素
        /// </summary>
        internal Wpf.Ui.Controls.Button selectBtn;
        internal Wpf.Ui.Controls.Button bezierBtn;
        internal Grid grid;
        internal ScrollViewer mainsv;
        internal Viewbox gridViewbox;
        internal Canvas gridContainer;
        internal Border gridContainerBorder;
        internal Border gridOutSideBorder;
        internal ZoomCanvas _canvas;
        internal Border _canvasBorder;
        internal Grid LockGrid;
#endif
        #endregion

        //--------------------------------------
        // プロパティー
        //--------------------------------------

        #region

        /// <summary>
        /// オブジェクトID
        /// </summary>
        private string _objectId = string.Empty;
        /// <summary>
        /// オブジェクトID
        /// </summary>
        public string ObjectId
        {
            get { return _objectId; }
            set { _objectId = value; }
        }
        /// <summary>
        /// ベースページの ViewModel
        /// </summary>
        private BasePageViewModel _viewModel = new BasePageViewModel();

        /// <summary>
        /// カスタムコントロール
        /// </summary>
        private Resolution _resolutionInfo = new Resolution();
        private ZoomCanvas _zoomCanvas = new ZoomCanvas();

        private BezierLine _bezierLineLeftStart = new BezierLine();
        private BezierLine _bezierLineLeftEnd = new BezierLine();
        private BezierLine _bezierLineUpperStart = new BezierLine();
        private BezierLine _bezierLineUpperEnd = new BezierLine();
        private BezierLine _bezierLineRightStart = new BezierLine();
        private BezierLine _bezierLineRightEnd = new BezierLine();
        private BezierLine _bezierLineLowerStart = new BezierLine();
        private BezierLine _bezierLineLowerEnd = new BezierLine();
        private AnchorPoint _selectedAnchorPoint = new AnchorPoint() { IsBezierPoint = false };
        private AnchorPoint _selectedBezierPoint = new AnchorPoint() { IsBezierPoint = true, Width = 10, Height = 10 };
        private Line _selectedBezierLine = new Line();

        private List<AnchorPoint> _anchorPointList = new List<AnchorPoint>();
        public bool ShowMarkersFlg
        {
            get { return _showMarkersFlg; }
            set { _showMarkersFlg = value; }
        }
        private bool _showMarkersFlg = true;

        private Image _backgroundImage = new Image();

        /// <summary>
        /// ラインフラグ
        /// </summary>
        public int LineFlg
        {
            get { return _lineFlg; }
            set { _lineFlg = value; }
        }

        /// <summary>
        /// ガンマ調整値
        /// </summary>
        public double[] GammaList
        {
            get { return _gammaList; }
            set { _gammaList = value; }
        }
        private double[] _gammaList = new[] { 2.2, 2.2, 2.2, 2.2, 2.2 };

        /// <summary>
        /// ベジエフラグ
        /// </summary>
        public bool BezierModeFlg
        {
            get { return _bezierModeFlg; }
            set { _bezierModeFlg = value; }
        }

        /// <summary>
        /// エッジブレンデング調整データ
        /// </summary>
        private EdgeBlendingAdjustData _ebAdjustData = new();

        /// <summary>
        /// マーカー　線枠
        /// </summary>
        private FmpMarkerPointInfo _markerSolidStr = new FmpMarkerPointInfo();
        private FmpMarkerPointInfo _markerSolidEnd = new FmpMarkerPointInfo();

        /// <summary>
        /// マーカーの点滅線
        /// </summary>
        private FmpMarkerPointInfo _markerDotStr = new FmpMarkerPointInfo();
        private FmpMarkerPointInfo _markerDotEnd = new FmpMarkerPointInfo();

        /// <summary>
        /// CancellationTokenSource変数宣言
        /// </summary>
        private CancellationTokenSource _markerCts = new CancellationTokenSource();
        private CancellationTokenSource _uploadCts = new CancellationTokenSource();
        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        public Fmp3DSimEdgeBlendingPanel()
        {
            //viewModel定義
            CreateViewModel();

            //画面表示定義
            this.DataContext = _viewModel;

            //画面
            InitializeComponent();

            #region UI初期化操作

            //ZoomCanvasをインスタンス化
            _zoomCanvas = _canvas;

            //カンバス設定
            _zoomCanvas.MouseDown += ZoomCanvas_MouseDown;
            _zoomCanvas.Background = System.Windows.Media.Brushes.White;

            //ベジエートのつまみを生成
            _selectedBezierPoint.Draw();
            _selectedBezierPoint.Thumb.PreviewMouseLeftButtonDown += BezierThumb_PreviewMouseLeftButtonDown;
            _selectedBezierPoint.Thumb.MouseMove += BezierThumb_MouseMove;
            _selectedBezierPoint.Thumb.DragDelta += BezierThumb_DragDelta;
            _selectedBezierPoint.Thumb.DragCompleted += BezierThumb_DragCompleted;

            //背景画像を読み込む
            _backgroundImage = new Image
            {
                Height = _resolutionInfo.Height,
                Width = _resolutionInfo.Width
            };

            SetBackgroundImage(_ebAdjustData.EbSetting.Enable);

            _zoomCanvas.Children.Add(_backgroundImage);

            Panel.SetZIndex(_backgroundImage, 0);

            //ベジエ延長線を作成
            _selectedBezierLine = new Line
            {
                StrokeThickness = 2,
                Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(3, 165, 217))
            };
            _zoomCanvas.Children.Add(_selectedBezierLine);

            //ベジエートのつまみを追加
            _zoomCanvas.Children.Add(_selectedBezierPoint.Thumb);
            _selectedBezierPoint.IsVisibility = false;

            //エッジブレンデングマーカーの初期化
            InitEbMarker();

            ResetScale();

            SetEdgeBlendingAreaEnable(0, false);
            SetEdgeBlendingAreaEnable(1, false);
            SetEdgeBlendingAreaEnable(2, false);
            SetEdgeBlendingAreaEnable(3, false);

            SetToolBarSelectedItem();

            #endregion
        }

        /// <summary>
        /// Page_Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The stop flags are reset before the loops are started, because the page can be
            // loaded again after an unload and each loop exits at once while its flag is true.
            _isStopUpdate = false;
            _markerCts = new CancellationTokenSource();
            OnLoadUpdateTask();
            _isStopUpload = false;
            _uploadCts = new CancellationTokenSource();
            OnLoadUploadTask();
            // Lock changes arrive through the messenger under UpdateDeviceLockSim; the direct call
            // after it applies the current state once, since no message may come while the page is
            // shown.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim,
                (o, m) =>
                {
                    UpadataDivicesLock();
                });
            UpadataDivicesLock();
        }

        /// <summary>
        /// Page_Unloaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unload sets the flags and cancels the tokens; each worker finishes its current pass
            // and exits at its next check, up to about 100 ms later.
            _isStopUpdate = true;
            _isStopUpload = true;
            _markerCts.Cancel();
            _uploadCts.Cancel();
            // Unregistering here pairs with the Register in Page_Loaded, so a page that is loaded
            // again does not register the handler twice.
            WeakReferenceMessenger.Default.Unregister<string,string>(this,MessageToken.UpdateDeviceLockSim);
        }

        /// <summary>
        /// デバイスロックの更新
        /// </summary>
        public void UpadataDivicesLock()
        {
            // ロック状態を取得して反映させます
            var dev = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            // An id that MasterDataManager does not know leaves the overlay as it is instead of
            // throwing.
            if (dev is null)
            {
                return;
            }
            // The overlay is shown while the device is locked and collapsed otherwise.
            this.LockGrid.Visibility = dev.Lock ? Visibility.Visible : Visibility.Collapsed ;
        }
        /// <summary>
        /// 表示更新用スレッド起動関数
        /// </summary>
        private async void OnLoadUpdateTask()
        {
            await UpdateTaskCheckAsync();
        }
        
        /// <summary>
        /// 表示更新用スレッド
        /// </summary>
        /// <returns></returns>
        private Task<string> UpdateTaskCheckAsync()
        {
            var token = _markerCts.Token;
            return Task.Run(() =>
            {
                UpdateMarkersProcess(token);
                return "";
            });
        }

        /// <summary>
        /// マーカー更新処理
        /// </summary>
        private void UpdateMarkersProcess(CancellationToken token)
        {
            // The loop runs on a pool thread until Page_Unloaded sets _isStopUpdate or cancels
            // the token the loop was started with; setting _updateMarkerFlag is the only way to
            // request a send, and several requests made before the next poll merge into one.
            while (!_isStopUpdate && !token.IsCancellationRequested)
            {
                if (_updateMarkerFlag)
                {
                    // The flag is cleared before the data is built, so a request raised while the
                    // markers are being built or sent is kept and handled on the next pass instead
                    // of being lost.
                    _updateMarkerFlag = false;

                    var marker = new IIAFmpVssLineMarker(3);

                    // メインスレッド上で実行する必要があるためInvoke使用
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        marker = MakeMarkersData();
                    });

                    // マーカー送信
                    SendMarkersData(marker);
                }
                else
                {
                    // Idle poll of 100 ms; this sets the longest delay between a change and its
                    // marker send, and also how long the loop may keep running after unload is
                    // requested.
                    Thread.Sleep(100);
                }
            }
        }
        
        /// <summary>
        /// アップロード用スレッド起動関数
        /// </summary>
        private async void OnLoadUploadTask()
        {
            await UploadTaskCheckAsync();
        }
        
        /// <summary>
        /// アップロード用スレッド
        /// </summary>
        /// <returns></returns>
        private Task<string> UploadTaskCheckAsync()
        {
            var token = _uploadCts.Token;
            return Task.Run(() =>
            {
                UploadDataProcess(token);
                return "";
            });
        }

        /// <summary>
        /// アップロード処理
        /// </summary>
        private void UploadDataProcess(CancellationToken token)
        {
            // Same polling pattern as the marker loop, stopped by _isStopUpload or by the token
            // the loop was started with, both from Page_Unloaded.
            while (!_isStopUpload && !token.IsCancellationRequested)
            {
                if (_uploadIndividualFlag || _uploadContentFlag || _uploadGammaFlag)
                {
                    var successFlg = false;
                    // Only one kind of data is built per pass, in the priority individual,
                    // content, gamma; any other raised flags stay set and are handled on the next
                    // passes, so no request is dropped.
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
                        else if (_uploadGammaFlag)
                        {
                            _uploadGammaFlag = false;

                            successFlg = MakeGammaData();
                        }
                    });

                    // The upload runs only when the build step reported success; a failed build
                    // clears its flag anyway, so it is not retried until it is requested again.
                    if (successFlg)
                    {
                        // The upload path is the object's space followed by
                        // _ebAdjustData.ImagePath, so ImagePath is expected to be relative to that
                        // space.
                        Utilities.Utilities.InvokeMethod(_viewModel, "UploadData",
                            new object[] { ProjectManager.GetInstance().GetObjectSpace(_baseObject) + _ebAdjustData.ImagePath });
                    }
                    GC.Collect();
                }
                else
                {
                    // Idle poll of 100 ms while no upload is pending.
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// 親側から設定用
        /// </summary>
        public void SetObjectId(string objId)
        {
            _objectId = objId;
            _viewModel.UpdateShowData(objId);

            _baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(objId);

            //Projector Data
            _resolutionInfo = new Resolution();

            // Only ProjectorObject and FmpOutput set the resolution and the adjust data; for any
            // other object the resolution stays as a fresh Resolution and the earlier
            // _ebAdjustData is kept.
            if (_baseObject is ProjectorObject)
            {
                var curProjector = (_baseObject as ProjectorObject);

                if (curProjector != null)
                {
                    _resolutionInfo.Width = (int)curProjector.ProjectorInfo.ResolutionWidth;
                    _resolutionInfo.Height = (int)curProjector.ProjectorInfo.ResolutionHeight;

                    var projectUserDirection = curProjector.ProjectorInfo.ImageDirection;
                    // Each image direction maps to a fixed FlipAngle (NORMAL 0, VERTICAL 180,
                    // TILTED 90, DEFORMATED 270); the arrow key handling relies on these four
                    // values.
                    if (projectUserDirection == ImageDirectionTypes.Landscape)
                    {
                        Utilities.Utilities.SetFieldValueByName(_viewModel, "FlipAngle", 0);
                    }
                    else if (projectUserDirection == ImageDirectionTypes.VERTICAL)
                    {
                        Utilities.Utilities.SetFieldValueByName(_viewModel, "FlipAngle", 180);
                    }
                    else if (projectUserDirection == ImageDirectionTypes.TILTED)
                    {
                        Utilities.Utilities.SetFieldValueByName(_viewModel, "FlipAngle", 90);
                    }
                    else if (projectUserDirection == ImageDirectionTypes.DEFORMATED)
                    {
                        Utilities.Utilities.SetFieldValueByName(_viewModel, "FlipAngle", 270);
                    }
                    Utilities.Utilities.SetFieldValueByName(_viewModel, "Scale", ProjectManager.GetInstance().ManualProjectorAdjustScale);

                    // The projector's edge blending data is always taken from the first entry of
                    // its history.
                    _ebAdjustData = (EdgeBlendingAdjustData)curProjector.AdjustInfo.EbHistory.AdjustDataList[0];
                }
            }
            else if (_baseObject is FmpOutput)
            {
                var curFmpOutput = (_baseObject as FmpOutput);

                if (curFmpOutput != null)
                {
                    _resolutionInfo.Width = curFmpOutput.FmpInfo.ResolutionInfo.Width;
                    _resolutionInfo.Height = curFmpOutput.FmpInfo.ResolutionInfo.Height;

                    var fmpUserDirection = curFmpOutput.FmpInfo.ImageDirection;
                    if (fmpUserDirection == ImageDirectionTypes.Landscape)
                    {
                        Utilities.Utilities.SetFieldValueByName(_viewModel, "FlipAngle", 0);
                    }
                    else if (fmpUserDirection == ImageDirectionTypes.VERTICAL)
                    {
                        Utilities.Utilities.SetFieldValueByName(_viewModel, "FlipAngle", 180);
                    }
                    else if (fmpUserDirection == ImageDirectionTypes.TILTED)
                    {
                        Utilities.Utilities.SetFieldValueByName(_viewModel, "FlipAngle", 90);
                    }
                    else if (fmpUserDirection == ImageDirectionTypes.DEFORMATED)
                    {
                        Utilities.Utilities.SetFieldValueByName(_viewModel, "FlipAngle", 270);
                    }
                    // For an output, the data comes from the first adjust info and the first
                    // history entry.
                    _ebAdjustData = (EdgeBlendingAdjustData)curFmpOutput.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];

                    //前回起動時の値をセットする
                    Utilities.Utilities.SetFieldValueByName(_viewModel, "Scale", ProjectManager.GetInstance().ManualProjectorAdjustScale);
                }
            }
            // The margin around the editable area is 400 when either side reaches 1920x1080 and
            // 200 otherwise; for example, 1920x1080 gives a grid of 2720x1880.
            if ((_resolutionInfo.Width >= 1920) || (_resolutionInfo.Height >= 1080))
            {
                _overViewSize = 400;
            }
            else
            {
                _overViewSize = 200;
            }

            // The view box, container and border each include the margin on both sides, so their
            // size is the resolution plus two margins.
            gridViewbox.Width = _resolutionInfo.Width + (_overViewSize * 2);
            gridViewbox.Height = _resolutionInfo.Height + (_overViewSize * 2);
            gridContainer.Width = _resolutionInfo.Width + (_overViewSize * 2);
            gridContainer.Height = _resolutionInfo.Height + (_overViewSize * 2);
            gridContainerBorder.Width = _resolutionInfo.Width + (_overViewSize * 2);
            gridContainerBorder.Height = _resolutionInfo.Height + (_overViewSize * 2);
            // The outer border uses the container width for both sides, so it is square; with a
            // 2720 wide grid each side is 85.
            gridOutSideBorder.Width = gridContainerBorder.Width / 32;
            gridOutSideBorder.Height = gridContainerBorder.Width / 32;

            _canvas.Width = _resolutionInfo.Width;
            _canvas.Height = _resolutionInfo.Height;
            // Setting the margin to _overViewSize centres the canvas inside the larger grid, and
            // canvas coordinates still start at 0 at the image corner.
            _canvas.Margin = new Thickness(_overViewSize);
            // The border is 2 larger than the canvas, leaving one unit for the line on each side.
            _canvasBorder.Width = _resolutionInfo.Width + 2;
            _canvasBorder.Height = _resolutionInfo.Height + 2;

            //マーカデータは旧設定ファイルではNULLになる
            if (_ebAdjustData.EbLocationL.MarkerDotStr == null)
            {
                // マーカー初期化
                _ebAdjustData.EbLocationL.MarkerDotStr = new FmpMarkerPointInfo();
                // Data from old settings files has no markers, so all twelve dot markers and
                // twelve solid markers on the four edges are created together, before any code
                // reads them.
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

                // With old data the points are rebuilt from scratch: the existing thumbs and
                // bezier lines are taken off the canvas first, so the new points are not drawn on
                // top of the old ones.
                Utilities.Utilities.InvokeMethod(_viewModel, "DownloadData", new object[] { _ebAdjustData.ImagePath });

                foreach (var anchorPoint in _anchorPointList)
                {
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

                //選択がある場合
                if (_selectedAnchorPoint.IsSelected)
                {
                    //ポイント未選択に
                    _selectedAnchorPoint.IsSelected = false;
                    //ベジエライン非表示
                    SetBezierLineVisibility(false);
                    //ツールバー選択変更
                    SetToolBarSelectedItem();
                }

                //エッジブレンデングマーカーの初期化
                InitEbMarker();

                Utilities.Utilities.InvokeMethod(_viewModel, "InitEdgeBlendingPos", null);

                ResetScale();

                // The rebuilt points and lines are saved back into _ebAdjustData so the next load
                // goes through the normal path.
                SavePointsAndLines();
                //ガンマスライダは全て有効
                SetEdgeBlendingAreaEnable(0, false);
                SetEdgeBlendingAreaEnable(1, false);
                SetEdgeBlendingAreaEnable(2, false);
                SetEdgeBlendingAreaEnable(3, false);

                //線種をリセット
                _lineFlg = 0;

                // The gamma order is L, T, R, B, F, and both branches keep this index order.
                _gammaList[0] = _ebAdjustData.EbGamma.GammaL;
                _gammaList[1] = _ebAdjustData.EbGamma.GammaT;
                _gammaList[2] = _ebAdjustData.EbGamma.GammaR;
                _gammaList[3] = _ebAdjustData.EbGamma.GammaB;
                _gammaList[4] = _ebAdjustData.EbGamma.GammaF;

                SetBackgroundImage(_ebAdjustData.EbSetting.Enable);
                UpdateProjectingMarkers();

                _bezierModeFlg = false;

                SetToolBarSelectedItem();
            }
            else
            {
                // Normal path: the points come from the saved data, and no markers are sent until
                // something else requests it.
                LoadPointsAndLines();

                Utilities.Utilities.InvokeMethod(_viewModel, "InitEdgeBlendingPos", null);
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

        /// <summary>
        /// マーク打つＣｎａｖａｓ＿ＫｅｙＤｏｗｎ
        /// </summary>
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            // Shift with an arrow key scrolls the view by one line instead of moving the selected
            // point.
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
            else if (_selectedAnchorPoint.IsSelected || _selectedBezierPoint.IsSelected)
            {
                //移動処理
                var x = 0.0;
                var y = 0.0;

                var direction = -1;
                var convertFlip = Utilities.Utilities.GetFieldValueByName(_viewModel, "FlipAngle");
                // Arrow keys are mapped through FlipAngle so that a point moves the same way on
                // screen as the key; for example, Left at 180 gives direction 2, which is x += 1.
                // For any other angle the direction stays -1 and the key does nothing.
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
                {
                    if ((int)convertFlip == 0) direction = 0; //正像
                    else if ((int)convertFlip == 90) direction = 3;
                    else if ((int)convertFlip == 180) direction = 2;
                    else if ((int)convertFlip == 270) direction = 1;
                }
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
                {

                    if ((int)convertFlip == 0) direction = 1; //正像
                    else if ((int)convertFlip == 90) direction = 0;
                    else if ((int)convertFlip == 180) direction = 3;
                    else if ((int)convertFlip == 270) direction = 2;
                }
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
                {

                    if ((int)convertFlip == 0) direction = 2; //正像
                    else if ((int)convertFlip == 90) direction = 1;
                    else if ((int)convertFlip == 180) direction = 0;
                    else if ((int)convertFlip == 270) direction = 3;
                }
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                {
                    if ((int)convertFlip == 0) direction = 3; //正像
                    else if ((int)convertFlip == 90) direction = 2;
                    else if ((int)convertFlip == 180) direction = 1;
                    else if ((int)convertFlip == 270) direction = 0;    
                }

                // Directions 0 to 3 are left, up, right and down in canvas coordinates, one unit
                // per key press.
                switch (direction)
                {
                    case 0:
                        x -= 1;
                        break;
                    case 1:
                        y -= 1;
                        break;
                    case 2:
                        x += 1;
                        break;
                    case 3:
                        y += 1;
                        break;
                    default:
                        // This return also skips the zoom check and e.Handled, so keys that are
                        // not arrows, such as + and -, never reach the zoom code while a point is
                        // selected.
                        return;
                }

                //左右移動キーが押された場合の処理
                var eventArgs = new System.Windows.Controls.Primitives.DragDeltaEventArgs(x, y);
                if (_selectedAnchorPoint.IsSelected)
                {
                    _selectedAnchorPoint.Thumb.RaiseEvent(eventArgs);
                }
                else if (_selectedBezierPoint.IsSelected)
                {
                    _selectedBezierPoint.Thumb.RaiseEvent(eventArgs);
                }
            }

            // Zoom keys work here only when nothing is selected, because the return above stops
            // them otherwise.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add)
                || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                gridZoomIn_Click(new object(), new RoutedEventArgs());
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus)
                     || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                gridZoomOut_Click(new object(), new RoutedEventArgs());
            }

            // The key is always marked handled, so the ScrollViewer does not scroll again on arrow
            // keys.
            e.Handled = true;
        }

        /// <summary>
        /// マーク打つ＿ＫｅｙＵｐ
        /// </summary>
        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            // Recalculation happens on key release and not on each repeated key down, so holding a
            // key sends one update.
            if (!e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                //位置決めの矢印キー設定
                if (_selectedAnchorPoint.IsSelected || _selectedBezierPoint.IsSelected)
                {
                    if (e.KeyStates == Keyboard.GetKeyStates(Key.Left)
                        || e.KeyStates == Keyboard.GetKeyStates(Key.Right)
                        || e.KeyStates == Keyboard.GetKeyStates(Key.Up)
                        || e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                    {
                        if (_selectedAnchorPoint.IsSelected)
                        {
                            // In bezier mode an anchor move done by key is not recalculated here.
                            if (_bezierModeFlg)
                            {
                                return;
                            }
                            // Nothing is recalculated when the point did not move away from
                            // _prePoint.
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
                                // The bezier handle position is written back to its line before
                                // the markers are rebuilt from it.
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
