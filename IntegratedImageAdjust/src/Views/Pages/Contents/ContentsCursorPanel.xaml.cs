/*
 * Lets the user place a grid of cross cursors over either a camera image (camera view, Coordinate
 * 0) or a projector layout (screen view, Coordinate 1), and converts their positions between those
 * two systems and a stitched image. Each conversion runs in the same order: OutputGeoIniFile
 * writes geoinfo.txt from the current positions, then ChangeCursorCoordination on the controller
 * writes Cursor\cursor.json, and analyseCursorInfoJson reads that file back into the view model's
 * CursorCollenction. Screen positions are fractions of a canvas built from pjLayout.json.
 * GetProjectId, JudgePointInPj and the rotation helpers map those fractions to projector pixels,
 * which ShowGuide sends per output through FmpCursorTaskProcessor. Mouse, rubber-band and keyboard
 * handlers share the selection lists and write positions back when an action ends. Most members
 * read _objectId and the layout data that SetObjectId loads, so SetObjectId has to run before
 * them.
 */
using IIAController.Controller;
using LorviZa;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using static LorviZa.ViewModels.Contents.ContentsCursorPanelViewModel;
using System.IO;
using System.Windows.Media.Media3D;
using Point = System.Windows.Point;
using System.Windows.Controls.Primitives;
using CommunityToolkit.Mvvm.Messaging;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// カーソルインタフェース設定ページ
    /// </summary>
    public partial class ContentsCursorPanel : System.Windows.Controls.Page
    {
        /// <summary>
        /// カーソル動作モード
        /// NONE:動作なし
        /// Drage:ドラッグ中
        /// MultiSelect:複数選択
        /// </summary>
        public enum CursorActionMode
        {
            /// <summary>
            /// NONE is the idle state. Pressing a cursor sets Drage, and pressing empty canvas sets
            /// MultiSelect. Every mouse-up returns the mode to NONE. The rubber-band handlers act
            /// only from NONE or in MultiSelect, so a press that has already started a cursor drag
            /// cannot also start a rectangle selection.
            /// </summary>
            CursorActionMode_NONE = 0,
            CursorActionMode_Drage = 1,
            CursorActionMode_MultiSelect = 2
        };

        /// <summary>
        /// ビューモデル
        /// </summary>
        private ContentsCursorPanelViewModel _viewModel = null;
        /// <summary>
        /// Cached by SetObjectId. ShowGuide, ShowGuideLine and ClearCursorOfFmp read this cached
        /// object. Most other methods look the object up again by _objectId on every call.
        /// </summary>
        private ContentsOutlineObject _contentsAreaObj;

        /// <summary>
        /// Runs the coordinate conversions. The mode numbers passed to ChangeCursorCoordination in
        /// this page are 1 for stitched image to camera, 2 for stitched image to screen, 3 for
        /// camera to screen, 4 for screen to camera and 5 for camera to camera.
        /// </summary>
        private AutoGeoEdgeblendingController _autoGeoBlendController = new AutoGeoEdgeblendingController();
        /// <summary>
        /// Names the object's folder under the project workspace. pjLayout.json, geoinfo.txt and
        /// Cursor\cursor.json are all read or written there, so every path built in this page
        /// depends on this value.
        /// </summary>
        public string _objectId = "";

        /// <summary>
        /// カメラ画角上のカーソル情報の配列
        /// </summary>
        private List<LorviZa.Controls.CrossCursorUserControl> _cameraLayoutCursorList = new List<LorviZa.Controls.CrossCursorUserControl>();

        /// <summary>
        /// 画面画角上のカーソル情報の配列
        /// </summary>
        private List<LorviZa.Controls.CrossCursorUserControl> _screenLayoutCursorList = new List<LorviZa.Controls.CrossCursorUserControl>();

        /// <summary>
        /// プロジェクター情報
        /// </summary>
        List<PjLocation> _pjLocationInfos;

        /// <summary>
        /// プロジェクター配置表示情報
        /// </summary>
        private PjLayoutJson _pjLayoutJsonData = new PjLayoutJson();

        /// <summary>
        /// マルチタッチ認識間隔時間
        /// </summary>
        private double _maxGaptime = 500;

        /// <summary>
        /// 最後の入力時間
        /// </summary>
        private DateTime _lastInputTime = DateTime.MinValue;

        /// <summary>
        /// 最後の入力値
        /// </summary>
        private string _lastInputValue = string.Empty;

        /// <summary>
        /// デフォルトプロジェクト幅
        /// </summary>
        private double _pjDefaultWidth = 3840;

        /// <summary>
        /// デフォルトプロジェクト高さ
        /// </summary>
        private double _pjDefaultHeight = 2160;

        /// <summary>
        /// 画面レイアウト幅
        /// </summary>
        private double _screenLayoutWidth;

        /// <summary>
        /// 画面レイアウト高さ
        /// </summary>
        private double _screenLayoutHeight;

        /// <summary>
        /// カメラ画角幅
        /// </summary>
        private double sketchpadWidth;

        /// <summary>
        /// カメラ画角高さ
        /// </summary>
        private double sketchpadHeight;

        /// <summary>
        /// 取消要求
        /// </summary>
        CancellationTokenSource cancelTokenSource;

        /// <summary>
        /// ユーザー操作中スケール
        /// </summary>
        private double _zoom = ProjectManager.GetInstance().CameraUIInfo.Scale;

        #region ポインタ操作対象変更
        /// <summary>
        /// 選択中カーソルのリスト
        /// </summary>
        private List<LorviZa.Controls.CrossCursorUserControl> _curSelectedCursors = new List<LorviZa.Controls.CrossCursorUserControl>();

        /// <summary>
        /// 選択中カーソルIDのリスト
        /// </summary>
        public List<int> _curSelectedCursorIds = new List<int>();

        /// <summary>
        /// A deduplicated copy of the selection, taken when a rubber-band drag starts. At mouse-up
        /// it is compared with the new selection to decide whether isMultiSelectMove is set.
        /// </summary>
        public List<int> _multiCurSelectedCursorIds = new List<int>();

        /// <summary>
        /// A copy of the selection as it stood when the latest press began. Each press replaces it
        /// with a new list rather than clearing the old one.
        /// </summary>
        public List<int> _selectedCursorIds = new List<int>();

        /// <summary>
        /// カーソルのモード設定
        /// </summary>
        private CursorActionMode _cursorActMode = CursorActionMode.CursorActionMode_NONE;

        /// <summary>
        /// Set to true when a press lands on a cursor that is already selected and no rubber-band
        /// change came before it. Mouse-up checks it together with the list counts before clearing
        /// isMultiSelectMove.
        /// </summary>
        bool isNotMoveChanged = false;

        /// <summary>
        /// Set at rubber-band mouse-up when the selection changed, and cleared by the next cursor
        /// mouse-up. While it is set, pressing a selected cursor leaves isNotMoveChanged false.
        /// </summary>
        bool isMultiSelectMove = false;
        #endregion
        /// <summary>
        /// The press point relative to the pressed cursor itself rather than the canvas. It is
        /// recorded on every press.
        /// </summary>
        private Point _dragStartPosition;

        /// <summary>
        /// The reference point for drag deltas, in the coordinates of the active canvas. It is set
        /// on press and moved forward after each move, so each move applies only the change since
        /// the previous event.
        /// </summary>
        private Point _lastMousePosition;

        /// <summary>
        /// Set to the press point in canvas coordinates on each press, the same as
        /// _lastMousePosition at that moment.
        /// </summary>
        private Point _lastMouseChangePosition;

        /// <summary>
        /// True between a press on a cursor and its release. Move events do nothing while it is
        /// false, and mouse-up writes positions back only when it was true.
        /// </summary>
        private bool _isDragging;

        #region 座標系変換

        /// <summary>
        /// 座標系変換用定数の定義
        /// </summary>
        public enum CoordinatePositionConverterType
        {
            /// <summary>
            /// 画面からカメラへの座標
            /// </summary>
            CoordinatePositionConverterType_ScreenToCamera = 0,
            /// <summary>
            /// カメラから画面への座標
            /// </summary>
            CoordinatePositionConverterType_CameraToScreen = 1,
            /// <summary>
            /// カメラからカメラへの座標
            /// </summary>
            CoordinatePositionConverterType_CameraToCamera = 2,
            /// <summary>
            /// カメラから合成画像へ座標
            /// </summary>
            CoordinatePositionConverterType_CameraToStitchedImg = 3,
            /// <summary>
            /// 合成画像からカメラへ座標
            /// </summary>
            CoordinatePositionConverterType_StitchedImgToCamera = 4,
            /// <summary>
            /// 合成画像から画面へ座標
            /// </summary>
            CoordinatePositionConverterType_StitchedImgToScreen = 5,
        };
        #endregion


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContentsCursorPanel()
        {
            // DataContext is assigned before InitializeComponent, so XAML bindings resolve against
            // this view model as soon as the elements are created.
            _viewModel = new ContentsCursorPanelViewModel();
            DataContext = _viewModel;
            // The view model raises CursorLayoutChange when the cursor layout or its display
            // settings change. The handler redraws whichever view is active.
            _viewModel.CursorLayoutChange += viewModel_CursorLayoutChange;

            this.InitializeComponent();

            // The message payload is a string that selectPageChgAct passes to bool.Parse. It must
            // therefore read "True" or "False", with any letter case.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SelectPageChangeAction, (o, m) =>
            {
                selectPageChgAct(m);
            });

            // Hides the camera canvas on request, so the screen layout is not shown before its
            // first conversion.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.HideFirstEnterCanvas, (o, m) =>
            {
                HideFirstEnterCanvas();
            });

            // The timer is created stopped. Arrow keys start it and KeyUp stops it, so the tick
            // runs only while a key is held.
            sendCursorInfoTimer = new System.Windows.Threading.DispatcherTimer();
            sendCursorInfoTimer.Interval = TimeSpan.FromMilliseconds(100);//100ms
            sendCursorInfoTimer.Tick += SendCursorInfo_Tick;
        }
        /// <summary>
        /// Empties the cursor collection and both selection lists. The canvases are not touched, so
        /// existing controls stay visible until the next redraw.
        /// </summary>
        public void InitPanelData()
        {
            _viewModel.CursorCollenction.Clear();
            _curSelectedCursors.Clear();
            _curSelectedCursorIds.Clear();
        }
        /// <summary>
        /// Only the lists are cleared. Any highlighted cursor controls keep their red or white
        /// colour until they are redrawn.
        /// </summary>
        public void ClearSelectedCursors()
        {
            _curSelectedCursors.Clear();
            _curSelectedCursorIds.Clear();
        }
        private System.Windows.Threading.DispatcherTimer sendCursorInfoTimer;
        /// <summary>
        /// This runs every 100 ms during keyboard moves. In screen view it copies each selected
        /// cursor's center into ScreenCursorPos as a fraction of the screen canvas, then refreshes
        /// the projector guides. In camera view it does nothing.
        /// </summary>
        private void SendCursorInfo_Tick(object sender, EventArgs e)
        {
            // Coordinate 0 is camera view. Camera positions are written back only at KeyUp, so the
            // tick has nothing to do there.
            if (_viewModel.Coordinate == 0) return;
            ContentsOutlineObject contentsAreaObj = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineObject;
            if (contentsAreaObj == null) return;
            // The bounds check treats cursor IDs as 0 to Count - 1. Under that rule, First always
            // finds the entry with the matching ID.
            foreach (var cursor in _curSelectedCursors)
            {
                int cursorIndex = cursor.CusorId;
                if (cursorIndex >= 0 && cursorIndex < _viewModel.CursorCollenction.Count)
                {
                    var targetCursorInfoViewModel = _viewModel.CursorCollenction.First(o => o.CursorID == cursorIndex);
                    double dLeft = Canvas.GetLeft(cursor);
                    double dTop = Canvas.GetTop(cursor);
                    // Canvas.Left is the control's top-left corner, so half the width is added to
                    // get the cross center. Example: left 1000, width 51 and a 7880-wide canvas
                    // give (1000 + 25.5) / 7880 ≈ 0.130.
                    double posX = ((dLeft + cursor.ActualWidth / 2) / ScreenLayoutCanvas.ActualWidth);
                    double posY = ((dTop + cursor.ActualHeight / 2) / ScreenLayoutCanvas.ActualHeight) ;
                    targetCursorInfoViewModel.ScreenCursorPos = new IIAPoint() { X = posX, Y = posY };
                }
            }
            // Resends the guide cursors so the projectors follow the keyboard move while the key
            // is held.
            ShowGuide(contentsAreaObj.ShowGuideType);
        }

        /// <summary>
        /// ViewmodelからのイベントCursorLayoutChange
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void viewModel_CursorLayoutChange(object sender, EventArgs e)
        {
            //ガイドが表示済であれば、更新
            if (this.bci.Visibility == Visibility.Visible)
            {
                // Uses the declared Width and Height of Sketchpad. Sketchpad_SizeChanged uses the
                // actual sizes instead.
                bci.Width = Sketchpad.Width;
                bci.Height = Sketchpad.Height;
            }

            // A negative coordinate means no view is active yet, so nothing is redrawn.
            if (_viewModel.Coordinate < 0)
            {
                return;
            }
            if (_viewModel.Coordinate == 0)
            {
                // The children are rebuilt in a fixed order: the background image bci first, then
                // the selection rectangle. The cursors and lines added later carry ZIndex 10, so
                // they draw above both.
                Sketchpad.Children.Clear();
                Sketchpad.Children.Add(bci);
                Sketchpad.Children.Add(this.selectArea_Camera);
                // The content image mesh is added and rebuilt only when that option is enabled.
                if(SingletonModel.GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsContentImageShownOnFMPCameraCoordinate)
                {
                    Sketchpad.Children.Add(this.ViewFImgCanvas);
                    // The mesh must be rebuilt before drawCursor. drawCursor updates vertex
                    // positions only when the mesh has one vertex per drawn cursor, and
                    // CalcCursorMapping creates HorGridNum × VerGridNum vertices.
                    CalcCursorMapping();
                }
                // drawCursor and drawLine each read positions from the view model on their own, so
                // their order affects only the order of the children.
                drawCursor();
                drawLine();
                
            }
            else
            {
                //カーソルの位置表示中に、表示色やフォントサイズの修正を反映するため、カーソル位置表示中にも再描画する
                drawScreenCursor(true);
            }
        }

        /// <summary>
        /// 対象Objectを設定します
        /// </summary>
        /// <param name="objectId">ObjectID</param>
        public void SetObjectId(string objectId)
        {
            // _objectId is set first because InitPjLayoutData builds the pjLayout.json path from
            // it.
            _objectId = objectId;
            _viewModel.ObjectId = objectId;
            // Fills _pjLayoutJsonData and _pjLocationInfos. The canvas sizing below and every
            // later hit test read these.
            InitPjLayoutData();

            // コンテンツエリア取得
            _contentsAreaObj = IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as ContentsOutlineObject;
            // コンテンツエリアがNULLじゃない場合
            if (_contentsAreaObj != null)
            {
                // Only the first camera in CamLayoutList sets the camera canvas size. If that
                // camera cannot be found, or no camera is listed, 1920×1080 is used.
                if (_contentsAreaObj.CamLayoutInfo.CamLayoutList.Count > 0)
                {
                    // カメラObjectID取得
                    var cameraObjId = _contentsAreaObj.CamLayoutInfo.CamLayoutList.ElementAt(0).CameraID;
                    // カメラObject取得
                    var cameraObject = IIAController.Controller.MasterDataManager.Default.GetObject(cameraObjId) as CameraObject;

                    if (cameraObject != null)
                    {
                        // Sketchpad, the gridViewbox container and the cached sketchpad size all
                        // take the camera image resolution, so one canvas unit equals one camera
                        // pixel.
                        Sketchpad.Width = cameraObject.SettingInfo.ImageWidth;
                        Sketchpad.Height = cameraObject.SettingInfo.ImageHeight;
                        sketchpadWidth = cameraObject.SettingInfo.ImageWidth;
                        sketchpadHeight = cameraObject.SettingInfo.ImageHeight;
                        gridViewbox.Width = cameraObject.SettingInfo.ImageWidth;
                        gridViewbox.Height = cameraObject.SettingInfo.ImageHeight;
                    }
                    else
                    {
                        Sketchpad.Width = 1920;
                        Sketchpad.Height = 1080;
                        sketchpadWidth = 1920;
                        sketchpadHeight = 1080;
                        gridViewbox.Width = 1920;
                        gridViewbox.Height = 1080;
                    }
                }
                else
                {
                    // With no camera listed, only the canvas and viewbox get the 1920×1080
                    // default. The cached sketchpadWidth and sketchpadHeight fields are not
                    // assigned in this branch.
                    Sketchpad.Width = 1920;
                    Sketchpad.Height = 1080;
                    gridViewbox.Width = 1920;
                    gridViewbox.Height = 1080;
                }
                // The screen canvas uses one 3840×2160 cell per layout column and row, plus a 200
                // margin. It must match ShowScreenLayout.
                ScreenLayoutCanvas.Width = _pjLayoutJsonData.max_horizontial * _pjDefaultWidth + 200;
                ScreenLayoutCanvas.Height = _pjLayoutJsonData.max_vertical * _pjDefaultHeight + 200;
                _screenLayoutWidth = ScreenLayoutCanvas.Width;
                _screenLayoutHeight = ScreenLayoutCanvas.Height;

                // The border keeps the same 10-unit inset on each side that ShowScreenLayout
                // applies.
                ScreenLayoutBorder.Width = ScreenLayoutCanvas.Width - 20;
                ScreenLayoutBorder.Height = ScreenLayoutCanvas.Height - 20;
            }

            //前回値でスケールバーセット
            _viewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
            // Must run after the canvas size is set above, because the default screen positions
            // are fractions of that size.
            InitCameraCursorPoint();
            // _zoom was initialized from the same stored camera scale. On the first call the
            // scroll position is therefore left alone, and only the cursors are redrawn at that
            // scale.
            ResetScale(_viewModel.Scale);
            // カメラ画角表示
            Sketchpad.Visibility = Visibility.Visible;
            // The page always opens in camera view. ShowScreenLayout later switches the visible
            // canvas.
            ScreenLayoutCanvas.Visibility = Visibility.Collapsed;
        }

        /// <summary>
		/// スケールバー移動・Pinch移動時の表示スクロールバー調整
		/// </summary>
        /// <param name="beforeScale"></param>
        /// <param name="afterScale"></param>
        private void AdjustViewScrollPosition(double beforeScale, double afterScale)
        {
            // An unchanged scale would produce an identical scroll offset.
            if (beforeScale == afterScale) return;

            // Both offsets start at 0. If the content fits the viewport after scaling, the view
            // scrolls back to the origin.
            double offsetRateH = 0;
            double offsetRateV = 0;

            // The formula treats the current extent as measured at beforeScale. Multiplying by
            // afterScale / beforeScale predicts the new extent before layout updates it.
            double diffWidth = mainsv.ExtentWidth - mainsv.ViewportWidth;
            double viewWidthAfterScale = (mainsv.ExtentWidth * afterScale / beforeScale) - mainsv.ViewportWidth;
            if (diffWidth > 0 && viewWidthAfterScale > 0)
            {
                // The old offset is rescaled to the new scrollable range. Example: with extent
                // 2000, viewport 1000, offset 500 and the scale doubled, the new range is 3000 and
                // the offset becomes 1500.
                offsetRateH = mainsv.HorizontalOffset * viewWidthAfterScale / diffWidth;
            }
            else if (viewWidthAfterScale > 0)
            {
                // When there was nothing to scroll before, the view starts centered in the new
                // range.
                offsetRateH = viewWidthAfterScale * 0.5;
            }

            // The vertical offset uses the same proportional rule as the horizontal one, applied
            // to the extent and viewport heights.
            double diffHeight = mainsv.ExtentHeight - mainsv.ViewportHeight;
            double viewHeightAfterScale = (mainsv.ExtentHeight * afterScale / beforeScale) - mainsv.ViewportHeight;
            if (diffHeight > 0 && viewHeightAfterScale > 0)
            {
                offsetRateV = mainsv.VerticalOffset * viewHeightAfterScale / diffHeight;
            }
            else if (viewHeightAfterScale > 0)
            {
                offsetRateV = viewHeightAfterScale * 0.5;
            }
            // The offsets are applied together at the end, after both axes have been computed from
            // the same old extent.
            mainsv.ScrollToHorizontalOffset(offsetRateH);
            mainsv.ScrollToVerticalOffset(offsetRateV);
        }

        /// <summary>
        /// Applies a new zoom scale. It adjusts the scroll position, redraws the cursors of the
        /// active view at sizes tied to the scale, and passes the scale to each
        /// ScreenLayoutControl.
        /// </summary>
        public void ResetScale(double scale)
        {
            // _zoom holds the scale that was last applied. It is replaced first so the scroll
            // adjustment compares the previous value with the new one.
            double beforeScale = _zoom;
            _zoom = scale;
            double afterScale = _zoom;

            AdjustViewScrollPosition(beforeScale, afterScale);

            // A zero actual width means the camera canvas has not been laid out, which is treated
            // as screen view.
            if (Sketchpad.ActualWidth != 0)
            {
                // Cursors are rebuilt rather than moved, because their size (17 / Scale), font
                // size and line thickness (2 / Scale) are fixed at creation. Example: at scale 0.5
                // the base size is 34, so each cursor control is 102 units wide and stays the same
                // size on screen.
                Sketchpad.Children.Clear();
                Sketchpad.Children.Add(bci);
                Sketchpad.Children.Add(this.selectArea_Camera);
                if(SingletonModel.GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsContentImageShownOnFMPCameraCoordinate)
                {
                    Sketchpad.Children.Add(this.ViewFImgCanvas);
                }
                drawCursor();
                drawLine();
            }
            else
            {
                drawScreenCursor();
            }

            // Each layout cell control gets the new scale too, so its own drawing keeps a constant
            // on-screen size.
            foreach (var layout in ScreenLayoutGrid.Children)
            {
                if (layout is LorviZa.Controls.ScreenLayoutControl)
                {
                    ((LorviZa.Controls.ScreenLayoutControl)layout).ResetScale(_viewModel.Scale);
                }
            }
        }

        /// <summary> 画面上のカーソル座標をカメラ座標系に補正（初期化） </summary>
        public void InitConvertScreenCursorToCamera()
        {
            // Converts the current screen positions to camera positions. It keeps a copy of the
            // result as the reset baseline in retsetCursorPoints and then asks for the original
            // history to be reinitialized.
            ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);

            //位置情報出力処理
            int result = OutputGeoIniFile(1);

            // The object's workspace folder. The converter writes Cursor\cursor.json inside it.
            string path = ProjectManager.GetInstance().GetWorkspace();
            path += "\\" + _objectId;

            //換算処理（画面→カメラ）
            result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 4);
            // Every conversion here reads back cursor.json, which ChangeCursorCoordination writes
            // into the object's Cursor folder. Mode 4 is screen to camera and mode 3 is camera to
            // screen, as used throughout this page.
            if (result == (int)Result.PANA_IIA_OK)
            {
                // The baseline is emptied first, so it holds only the entries from this
                // conversion.
                _viewModel.retsetCursorPoints.Clear();
                // カーソルファイルを取得する
                string fileName = path + "\\Cursor\\cursor.json";
                List<CursorInfoJson> cursorInfoList = analyseCursorInfoJson(fileName);
                // Each view model cursor takes the first file entry with its ID. A cursor with no
                // entry in the file keeps its old CameraId and CursorPos and is left out of the
                // baseline.
                foreach (LorviZa.ViewModels.Contents.CrossCursorInfo item in _viewModel.CursorCollenction)
                {
                    foreach (CursorInfoJson info in cursorInfoList)
                    {
                        if (info.cursor_index == item.CursorID)
                        {
                            item.CameraId = info.cam;

                            // info.cam indexes CamLayoutList. Camera pixel coordinates are divided
                            // by that camera's own image size to give 0..1 positions.
                            CameraObject cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentsAreaObj.CamLayoutInfo.CamLayoutList[info.cam].CameraID);
                            double imageWidth = cameraObject.SettingInfo.ImageWidth;
                            double imageHeight = cameraObject.SettingInfo.ImageHeight;

                            // Dividing by that camera's own resolution gives a 0..1 fraction.
                            // Example: x = 960 on a 1920-wide camera becomes 0.5.
                            item.CursorPos = new IIAPoint() { X = info.cursor.X / imageWidth, Y = info.cursor.Y / imageHeight };

                            // The coordinates are copied into new IIAPoint objects, so the
                            // baseline does not share point instances with the live cursor items.
                            LorviZa.ViewModels.Contents.CrossCursorInfo mappingCursorinfo = new LorviZa.ViewModels.Contents.CrossCursorInfo();
                            mappingCursorinfo.CameraId = item.CameraId;
                            mappingCursorinfo.CursorID = item.CursorID;
                            mappingCursorinfo.PosX = item.PosX;
                            mappingCursorinfo.PosY = item.PosY;
                            mappingCursorinfo.CursorPos = new IIAPoint() { X = item.CursorPos.X, Y = item.CursorPos.Y };
                            mappingCursorinfo.ScreenCursorPos = new IIAPoint() { X = item.ScreenCursorPos.X, Y = item.ScreenCursorPos.Y };
                            // This snapshot of positions after conversion is kept on the view
                            // model as the reset baseline, and the original history is then
                            // reinitialized.
                            _viewModel.retsetCursorPoints.Add(mappingCursorinfo);
                            break;
                        }
                    }
                }

                // Sent only after a successful conversion, so the history is reset to positions
                // that match the new baseline.
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.InitOriginalHistory);
            }
            else
            {
                // Each known result code maps to its own error dialog, and any other code shows a
                // generic "not completed" message. The same mapping is repeated in every
                // conversion method of this page.
                switch (result)
                {
                    case (int)Result.RESULT_NG_000:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_002:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_004:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_005:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_006:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_100:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_10:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_200_10:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode, "", "");
                        break;
                    default:
                        MessageBoxWindow.ShowDialog(null,MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "", "", "");
                        break;
                }
            }
        }


        /// <summary> 画面上のカーソル座標をカメラ座標系に補正 </summary>
        public int ConvertScreenCursorToCamera()
        {
            // Runs the same screen-to-camera conversion as InitConvertScreenCursorToCamera, but it
            // keeps no baseline and resets no history. The result is returned so the caller can
            // decide what to do next.
            ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);

            //位置情報出力処理
            int result = OutputGeoIniFile(1);

            string path = ProjectManager.GetInstance().GetWorkspace();
            path += "\\" + _objectId;
            //カーソル位置交換処理（画面→カメラ）
            result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 4);
            if (result == (int)Result.PANA_IIA_OK)
            {
                // カーソルファイルを取得する
                string fileName = path + "\\Cursor\\cursor.json";
                List<CursorInfoJson> cursorInfoList = analyseCursorInfoJson(fileName);
                // For every cursor found in the file, its camera and normalized camera position
                // are updated in place. Cursors not found are left as they were.
                foreach (LorviZa.ViewModels.Contents.CrossCursorInfo item in _viewModel.CursorCollenction)
                {
                    foreach (CursorInfoJson info in cursorInfoList)
                    {
                        if (info.cursor_index == item.CursorID)
                        {
                            item.CameraId = info.cam;

                            CameraObject cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentsAreaObj.CamLayoutInfo.CamLayoutList[info.cam].CameraID);
                            double imageWidth = cameraObject.SettingInfo.ImageWidth;
                            double imageHeight = cameraObject.SettingInfo.ImageHeight;

                            item.CursorPos = new IIAPoint() { X = info.cursor.X / imageWidth, Y = info.cursor.Y / imageHeight };
                            break;
                        }
                    }
                }
            }
            else
            {
                switch (result)
                {
                    case (int)Result.RESULT_NG_000:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_002:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_004:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_005:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_006:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_100:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_10:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_200_10:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode, "", "");
                        break;
                    default:
                        MessageBoxWindow.ShowDialog(null,MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "", "", "");
                        break;
                }
            }
            return result;
        }

        /// <summary> 画面上カーソルプロジェクター座標系へ変换 </summary>
        public int ConvertScreenCursorToPJ(ref List<ContentsOutlinePoint> crossCursorInfos)
        {
            // result is never changed inside the loop, so every cursor is processed. Entries are
            // appended to the caller's list, which is not cleared here.
            int result = (int)Result.PANA_IIA_OK;
            // Cursors are processed in ID order, so output entries follow cursor IDs. Cursors
            // lying outside every projector are skipped, not reported.
            foreach (var info in _viewModel.CursorCollenction.OrderBy(o => o.CursorID).ToList())
            {
                int pjId = 0;
                Point point = new Point();
                if (result == (int)Result.PANA_IIA_OK)
                {
                    // blnRealPos true divides the in-projector Y by rowSpan, so a projector
                    // spanning several rows yields a point within one projector height.
                    pjId = GetProjectId(info.ScreenCursorPos.X, info.ScreenCursorPos.Y, ref point, true);
                    if(pjId >= 0)
                    {
                        //回転を加味して対象のプロジェクター座標
                        IIAPoint baseOffsetPoint = RotationScreenConvertToPjPosition(new IIAPoint() { X = point.X, Y = point.Y }, pjId);

                        ContentsOutlinePoint point1 = new ContentsOutlinePoint();
                        // LayoutNo takes the projector number from pjLayout.json, and the center
                        // is stored as a float vector in that projector's native pixels.
                        point1.LayoutNo = pjId;
                        IIAVector3 vector3 = new IIAVector3();
                        vector3.X = (float)baseOffsetPoint.X;
                        vector3.Y = (float)baseOffsetPoint.Y;
                        point1.ConfigInfo.Center = vector3;
                        crossCursorInfos.Add(point1);
                    }
                }
            }
            return result;
        }


        /// <summary> カメラ座標系の画面上のカーソル座標をプロジェクター座標系に変換 </summary>
        public int ConvertCameraCursorToScreen()
        {
            //位置情報出力処理
            int result = OutputGeoIniFile(0);

            string path = ProjectManager.GetInstance().GetWorkspace();
            path += "\\" + _objectId;

            //カーソル位置交換処理（カメラ→画面）
            result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 3);
            if (result == (int)Result.PANA_IIA_OK)
            {
                // Children are removed from the end backwards, so removing one does not shift the
                // indices still to be visited.
                for (int i = ScreenLayoutCanvas.Children.Count - 1; i >= 0; i--)
                {
                    if (ScreenLayoutCanvas.Children[i] is LorviZa.Controls.CrossCursorUserControl)
                    {
                        ScreenLayoutCanvas.Children.RemoveAt(i);
                    }
                }
                _screenLayoutCursorList.Clear();
                // カーソルファイルを取得する
                string fileName = path + "\\Cursor\\cursor.json";
                List<CursorInfoJson> cursorInfoList = analyseCursorInfoJson(fileName);

                foreach (CursorInfoJson info in cursorInfoList)
                {
                    IIAPoint screenPoint = new IIAPoint();
                    // The projector-pixel point from the file becomes a 0..1 fraction of the
                    // screen canvas.
                    ConvertPjPoint2Screen(info.pj, new IIAPoint() { X = info.cursor.X, Y = info.cursor.Y }, ref screenPoint);

                    //元のスクリーンのカーソル座標をプロジェクター座標により、置き換えする、カーソルを更新。
                    double cursorSize = 17 / _viewModel.Scale;//17はカーソルサイズの基準値
                    // New controls are created in the default gold colour. The selection highlight
                    // is not reapplied in this method.
                    CrossCursorInfo item = new CrossCursorInfo();
                    item.CursorID = info.cursor_index;
                    // The grid cell is derived from the ID in row-major order. Example: with 3
                    // across, ID 5 is column 2, row 1.
                    item.PosX = info.cursor_index % _viewModel.HorGridNum;
                    item.PosY = info.cursor_index / _viewModel.HorGridNum;
                    item.ScreenCursorPos = screenPoint;
                    CrossCursorUserControl crossCursorUserControl = createCrossCursor(cursorSize, item);
                    crossCursorUserControl.MouseDown += ScreenCursor_MouseDown;
                    crossCursorUserControl.MouseMove += ScreenCursor_MouseMove;
                    crossCursorUserControl.MouseUp += ScreenCursor_MouseUp;
                    ScreenLayoutCanvas.Children.Add(crossCursorUserControl);
                    _screenLayoutCursorList.Add(crossCursorUserControl);
                    // Before layout the grid's actual size is 0, so the canvas size is recomputed
                    // from the layout counts.
                    if (ScreenLayoutGrid.ActualWidth == 0)
                    {
                        double w = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial + 200;
                        double h = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + 200;
                        // Canvas.Left is the cursor's top-left corner. The control is 3 ×
                        // cursorSize wide, so 1.5 × cursorSize is subtracted to center it on the
                        // point.
                        Canvas.SetLeft(crossCursorUserControl, w * screenPoint.X - cursorSize * 3 / 2);
                        Canvas.SetTop(crossCursorUserControl, h * screenPoint.Y - cursorSize * 3 / 2);
                    }
                    else
                    {
                        Canvas.SetLeft(crossCursorUserControl, ScreenLayoutCanvas.ActualWidth * screenPoint.X - cursorSize * 3 / 2);
                        Canvas.SetTop(crossCursorUserControl, ScreenLayoutCanvas.ActualHeight * screenPoint.Y - cursorSize * 3 / 2);
                    }

                    // A view model entry is updated only when its grid cell and its ID both match
                    // the entry rebuilt from the file.
                    foreach (var cursor in _viewModel.CursorCollenction)
                    {
                        if (cursor.PosX == item.PosX && cursor.PosY == item.PosY && cursor.CursorID == item.CursorID)
                        {
                            cursor.ScreenCursorPos = new IIAPoint() { X = item.ScreenCursorPos.X, Y = item.ScreenCursorPos.Y };
                        }
                    }
                }
            }
            else
            {
                switch (result)
                {
                    case (int)Result.RESULT_NG_000:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_002:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_004:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_005:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_006:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_100:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_10:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_200_10:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode, "", "");
                        break;
                    default:
                        MessageBoxWindow.ShowDialog(null,MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "", "", "");
                        break;
                }
            }
            return result;
        }

        /// <summary>カメラ画角をアクティベートします</summary>
        public int ShowCameraLayout()
        {
            // Switches to camera view. The screen positions are converted to camera positions
            // first, and the view is changed and redrawn only if that conversion succeeds.
            ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            // The button for choosing a content image is shown only when the content-image overlay
            // option is on.
            if(SingletonModel.GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsContentImageShownOnFMPCameraCoordinate)
            {
                changeImage.Visibility = Visibility.Visible;
            }

            //位置情報出力処理
            int result = OutputGeoIniFile(1);

            string path = ProjectManager.GetInstance().GetWorkspace();
            path += "\\" + _objectId;

            //カーソル位置交換処理（画面→カメラ）
            result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 4);
            if (result == (int)Result.PANA_IIA_OK)
            {
                // カメラ画角表示
                Sketchpad.Visibility = Visibility.Visible;
                ScreenLayoutCanvas.Visibility = Visibility.Collapsed;

                // The viewbox takes the camera canvas size again, replacing the screen canvas size
                // that ShowScreenLayout set.
                gridViewbox.Width = Sketchpad.Width;
                gridViewbox.Height = Sketchpad.Height;
                // カーソルファイルを取得する
                string fileName = path + "\\Cursor\\cursor.json";
                List<CursorInfoJson> cursorInfoList = analyseCursorInfoJson(fileName);
                foreach (LorviZa.ViewModels.Contents.CrossCursorInfo item in _viewModel.CursorCollenction)
                {
                    foreach (CursorInfoJson info in cursorInfoList)
                    {
                        if (info.cursor_index == item.CursorID)
                        {
                            item.CameraId = info.cam;

                            CameraObject cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentsAreaObj.CamLayoutInfo.CamLayoutList[info.cam].CameraID);
                            double imageWidth = cameraObject.SettingInfo.ImageWidth;
                            double imageHeight = cameraObject.SettingInfo.ImageHeight;

                            item.CursorPos = new IIAPoint() { X = info.cursor.X / imageWidth, Y = info.cursor.Y / imageHeight };
                            break;
                        }
                    }
                }

                // All children are cleared before redrawing, which also drops the previous cursor
                // and line shapes.
                Sketchpad.Children.Clear();
                // カメラ画角のファイル名編集
                string baseFileName = ProjectManager.GetInstance().GetWorkspace();
                baseFileName = baseFileName + "\\" + contentsAreaObj.ObjId;
                // The camera image folder uses a 1-based, 3-digit number. Example: camera ID 0
                // reads Cam001.
                string originalImageFileName = string.Format("{0}\\testK\\Cam{1}\\cursor_adjust.png", baseFileName, (_viewModel.CurrentCamId  + 1).ToString("000"));

                // The path points at cursor_adjust.png under testK for the camera currently shown.
                _viewModel.ShowImagePath = originalImageFileName;
                Sketchpad.Children.Add(bci);
                Sketchpad.Children.Add(this.selectArea_Camera);
                if(SingletonModel.GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsContentImageShownOnFMPCameraCoordinate)
                {
                    Sketchpad.Children.Add(this.ViewFImgCanvas);
                }
                // The background image is stretched to the declared canvas size, which is the
                // camera resolution set in SetObjectId.
                bci.Width = Sketchpad.Width;
                bci.Height = Sketchpad.Height;
                drawCursor();
                drawLine();

                // Restores the camera view's own stored scale. The screen view keeps a separate
                // value in ScreenScale.
                _viewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;

            }
            else
            {
                switch (result)
                {
                    case (int)Result.RESULT_NG_000:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_002:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_004:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_005:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_006:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_100:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_10:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_200_10:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode, "", "");
                        break;
                    default:
                        MessageBoxWindow.ShowDialog(null,MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "", "", "");
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// カメラ画面を、カメラの座標系に補正
        /// </summary>
        public void InitCameraCursorPoint()
        {
            // Order matters here. Default screen positions must be in the view model before the
            // conversion writes geoinfo.txt from them.
            InitScreenPoint();
            InitConvertScreenCursorToCamera();
        }

        /// <summary> プロジェクター配置状況情報を初期化 </summary>
        private void InitPjLayoutData()
        {
            // pjLayout.json is read from the object's folder. File.OpenText throws if the file is
            // missing.
            string path = ProjectManager.GetInstance().GetWorkspace();
            path += "\\" + _objectId;
            _pjLayoutJsonData = analysePjLayoutJson(path + "\\pjLayout.json");

            List<PjLocation> pjLocations = new List<PjLocation>();
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                // Entries are processed in projector-number order, so _pjLocationInfos is ordered
                // by pj.
                foreach (PjInfoJson info in _pjLayoutJsonData.pjInfoList.OrderBy(o => o.pj).ToList())
                {
                    // A column fully populated vertically (n_vertical equals the row count) puts
                    // one projector in each cell. Otherwise the projector stretches over the
                    // neighbouring empty rows found by getRowSpan.
                    if (info.n_vertical == _pjLayoutJsonData.max_vertical)
                    {
                        // Each location records the top row, the column and the number of rows
                        // covered. The hit tests turn these into rectangles of 3840 × (2160 ×
                        // rowSpan) layout units.
                        pjLocations.Add(new PjLocation { pj = info.pj, rowIndex = info.vertical, colIndex = info.horizontal, rowSpan = 1 });
                    }
                    else
                    {
                        var targetList = _pjLayoutJsonData.pjInfoList.Where(c => c.horizontal == info.horizontal).ToList();
                        if (targetList != null)
                        {
                            int rowOffsetUp = 0;
                            int rowOffsetLow = 0;
                            getRowSpan(targetList, info.vertical, _pjLayoutJsonData.max_vertical, ref rowOffsetUp, ref rowOffsetLow);
                            // rowIndex moves up by the upward offset. Example: a projector at row
                            // 2 of a 3-row column with rows 0 and 1 empty gets rowOffsetUp 2, so
                            // rowIndex is 0 and rowSpan is 3.
                            pjLocations.Add(new PjLocation { pj = info.pj, rowIndex = info.vertical - rowOffsetUp, colIndex = info.horizontal, rowSpan = rowOffsetUp + rowOffsetLow + 1 });
                        }
                    }
                }
                _pjLocationInfos = pjLocations;
            }
        }

        /// <summary> カーソル座標の初期化  </summary>
        private void InitScreenPoint()
        {
            // Sets the default screen position of every cursor, spread evenly inside the projector
            // area of the canvas with an inset.
            ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            if (contentsAreaObj != null)
            {
                // This is a 10% inset divided by the projector count. Example: with 2 projectors
                // across, the ratio is 0.05, so edge cursors sit 5% in from the projector-grid
                // edges.
                double interval_ratioH = (double)10.0 / contentsAreaObj.PjLayoutInfo.PjLayoutNumH / 100.0;
                double interval_ratioV = (double)10.0 / contentsAreaObj.PjLayoutInfo.PjLayoutNumV / 100.0;
                //単体カメラの場合は2x2のカーソルを初期化する
                if (contentsAreaObj.CamLayoutInfo.CamLayoutList.Count() == 1)
                {
                    // A single camera always gets a 2×2 set of cursors, with IDs 0 to 3, whatever
                    // the grid counts are.
                    for (int v = 0; v < 2; v++)
                    {
                        for (int h = 0; h < 2; h++)
                        {
                            int id = v * 2 + h;
                            var item = _viewModel.CursorCollenction.FirstOrDefault(o => o.CursorID == id);

                            // Example with 2 projectors across on a 7880-wide canvas: the ratio is
                            // 0.05, so h = 1 gives ((0.05 + 0.9) × 7680 + 100) / 7880 ≈ 0.939.
                            IIAPoint screenPos = new IIAPoint()
                            {
                                X = ((interval_ratioH + ((1 - 2 * interval_ratioH) * h)
                                        ) * (ScreenLayoutCanvas.Width - 200) + 100) / ScreenLayoutCanvas.Width,              
                                Y = ((interval_ratioV + ((1 - 2 * interval_ratioV) * v)
                                        ) * (ScreenLayoutCanvas.Height - 200) + 100) / ScreenLayoutCanvas.Height
                            };
                            // A grid ID with no cursor in the collection is skipped without error.
                            if (item != null)
                            {
                                item.ScreenCursorPos = screenPos;
                            }
                        }
                    }
                }
                else
                {
                    // With several cameras the full HorGridNum × VerGridNum grid is spread out.
                    // Example: 3 across with ratio 0.05 puts h = 1 at 0.05 + 0.9 / 2 = 0.5 of the
                    // projector width, which is the center.
                    for (int v = 0; v < _viewModel.VerGridNum; v++)
                    {
                        for (int h = 0; h < _viewModel.HorGridNum; h++)
                        {
                            int id = v * _viewModel.HorGridNum + h;
                            var item = _viewModel.CursorCollenction.FirstOrDefault(o => o.CursorID == id);

                            IIAPoint screenPos = new IIAPoint()
                            {
                                X = ((interval_ratioH + ((1 - 2 * interval_ratioH) * h) / (_viewModel.HorGridNum - 1)
                                        ) * (ScreenLayoutCanvas.Width - 200) + 100) / ScreenLayoutCanvas.Width,
                                Y = ((interval_ratioV + ((1 - 2 * interval_ratioV) * v) / (_viewModel.VerGridNum - 1)
                                        ) * (ScreenLayoutCanvas.Height - 200) + 100) / ScreenLayoutCanvas.Height
                            };
                            if (item != null)
                            {
                                item.ScreenCursorPos = screenPos;
                            }
                        }
                    }
                }

                
                // On first use, the computed default screen positions are written into the
                // camera's first history entry. Once CursorInfoInitialDone is set, stored
                // positions are left alone.
                if (contentsAreaObj.CamLayoutInfo.CamLayoutList.Count() == 1 && !contentsAreaObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].CursorInfoInitialDone)
                {
                    // Updates the stored history entries in place by cursor ID.
                    // CursorInfoInitialDone is not set in this method.
                    foreach (CursorInfo cursorInfos in contentsAreaObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].CursorInfoList)
                    {
                        foreach (CrossCursorInfo item in _viewModel.CursorCollenction)
                        {
                            if (item.CursorID == cursorInfos.CursorID)
                            {
                                cursorInfos.ScreenCursorPos = item.ScreenCursorPos;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>画面レイアウトをアクティベートします</summary>
        public int ShowScreenLayout()
        {
            // Switches to screen view. It rebuilds the projector grid from pjLayout.json, converts
            // cursors from camera positions, and shows the canvas only if that conversion
            // succeeds.
            int result = -1;
            // The content-image button applies only to camera view.
            changeImage.Visibility= Visibility.Hidden;

            // ファイルを取得する
            string path = ProjectManager.GetInstance().GetWorkspace();
            path += "\\" + _objectId;
            // The layout file is read again, so changes made since SetObjectId are picked up.
            _pjLayoutJsonData = analysePjLayoutJson(path + "\\pjLayout.json");

            // The canvas is one 3840×2160 default cell per layout column and row, plus a margin of
            // 100 on each side (200 total). Example: a 2×1 layout gives 7880×2360. Cursor math
            // throughout subtracts or adds this 100.
            ScreenLayoutCanvas.Width = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial + 200;
            ScreenLayoutCanvas.Height = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + 200;
            _screenLayoutWidth = ScreenLayoutCanvas.Width;
            _screenLayoutHeight = ScreenLayoutCanvas.Height;
            gridViewbox.Width = ScreenLayoutCanvas.Width;
            gridViewbox.Height = ScreenLayoutCanvas.Height;

            // The border is inset by 10 on each side, matching its Canvas.Left and Canvas.Top of
            // 10 in XAML.
            ScreenLayoutBorder.Width = ScreenLayoutCanvas.Width - 20;
            ScreenLayoutBorder.Height = ScreenLayoutCanvas.Height - 20;

            // Rows and columns are rebuilt, one per layout row and column, with default sizing, so
            // each cell shares the grid evenly.
            ScreenLayoutGrid.ColumnDefinitions.Clear();
            ScreenLayoutGrid.RowDefinitions.Clear();
            for (int i = 0; i < _pjLayoutJsonData.max_vertical; i++)
            {
                var row = new RowDefinition();
                ScreenLayoutGrid.RowDefinitions.Add(row);
            }

            // Example: a 2×1 layout gives two columns and one row.
            for (int i = 0; i < _pjLayoutJsonData.max_horizontial; i++)
            {
                var col = new ColumnDefinition();
                ScreenLayoutGrid.ColumnDefinitions.Add(col);
            }

            List<PjLocation> pjLocations = new List<PjLocation>();
            ScreenLayoutGrid.Children.Clear();
            // This instance is replaced in each iteration before use. With no projector entries,
            // no layout control is added.
            var layoutControl = new LorviZa.Controls.ScreenLayoutControl();
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                foreach (PjInfoJson info in _pjLayoutJsonData.pjInfoList.OrderBy(o => o.pj).ToList())
                {
                    // This mirrors InitPjLayoutData, which builds the same PjLocation rules but
                    // without creating controls. The two must stay consistent, because hit tests
                    // use _pjLocationInfos.
                    if (info.n_vertical == _pjLayoutJsonData.max_vertical)
                    {
                        layoutControl = new LorviZa.Controls.ScreenLayoutControl();
                        ScreenLayoutGrid.Children.Add(layoutControl);
                        // Each control is sized to one default cell, 3840×2160 layout units.
                        layoutControl.SetSize(_pjDefaultWidth, _pjDefaultHeight);
                        Grid.SetRow(layoutControl, info.vertical);
                        Grid.SetColumn(layoutControl, info.horizontal);
                        pjLocations.Add(new PjLocation { pj = info.pj, rowIndex = info.vertical, colIndex = info.horizontal, rowSpan = 1 });
                        // These cached pixel rectangles are written back into the parsed
                        // PjInfoJson entries held in _pjLayoutJsonData.
                        info.actualX = (int)(_pjDefaultWidth * info.horizontal);
                        info.actualY = (int)(_pjDefaultHeight * info.vertical);
                        info.actualHeight = (int)_pjDefaultHeight;
                    }
                    else
                    {
                        var targetList = _pjLayoutJsonData.pjInfoList.Where(c => c.horizontal == info.horizontal).ToList();
                        if (targetList != null)
                        {
                            int rowOffsetUp = 0;
                            int rowOffsetLow = 0;
                            getRowSpan(targetList, info.vertical, _pjLayoutJsonData.max_vertical, ref rowOffsetUp, ref rowOffsetLow);

                            layoutControl = new LorviZa.Controls.ScreenLayoutControl();
                            ScreenLayoutGrid.Children.Add(layoutControl);
                            // A spanning projector's control is stretched over rowSpan rows.
                            // Example: rowSpan 3 gives 3840×6480.
                            layoutControl.SetSize(_pjDefaultWidth, _pjDefaultHeight * (rowOffsetUp + rowOffsetLow + 1));
                            Grid.SetRow(layoutControl, info.vertical - rowOffsetUp);
                            Grid.SetRowSpan(layoutControl, rowOffsetUp + rowOffsetLow + 1);
                            Grid.SetColumn(layoutControl, info.horizontal);
                            pjLocations.Add(new PjLocation { pj = info.pj, rowIndex = info.vertical - rowOffsetUp, colIndex = info.horizontal, rowSpan = rowOffsetUp + rowOffsetLow + 1 });
                            info.actualX = (int)(_pjDefaultWidth * info.horizontal);
                            info.actualY = (int)(_pjDefaultHeight * (info.vertical - rowOffsetUp));
                            info.actualHeight = (int)(_pjDefaultHeight * (rowOffsetUp + rowOffsetLow + 1));
                        }
                    }

                    bool blnLeft = false;
                    bool blnRight = false;
                    bool blnBottom = false;
                    bool blnTop = false;

                    // The border flags are derived from grid position only. A single row or column
                    // leaves them all false.
                    if (_pjLayoutJsonData.max_vertical != 1)
                    {
                        if (info.vertical > 0)
                        {
                            blnLeft = true;
                        }
                        else if (info.vertical < _pjLayoutJsonData.max_vertical - 1)
                        {
                            blnBottom = true;
                        }
                    }
                    if (_pjLayoutJsonData.max_horizontial != 1)
                    {
                        if (info.horizontal > 0)
                        {
                            blnTop = true;
                        }
                        else if (info.horizontal < _pjLayoutJsonData.max_horizontial - 1)
                        {
                            blnRight = true;
                        }
                    }
                    layoutControl.SetBorderColor(blnLeft, blnTop, blnBottom, blnRight);
                }
            }

            // The hit-test locations are replaced together with the grid, so they always describe
            // the controls that were just built.
            _pjLocationInfos = pjLocations;

            // Cursors are converted and redrawn before the canvas is made visible. On failure the
            // camera view stays shown and the scale is left unchanged.
            result = drawConvertedScreenCursor();
            if (result == (int)Result.PANA_IIA_OK)
            {
                // 画面レイアウト表示
                Sketchpad.Visibility = Visibility.Collapsed;
                ScreenLayoutCanvas.Visibility = Visibility.Visible;
            }
            else
            {
                return result;
            }
            // The screen view's own stored scale is applied, and ResetScale redraws and rescales
            // the layout cells.
            _viewModel.Scale = ProjectManager.GetInstance().ScreenScale;
            ResetScale(_viewModel.Scale);
            return result;
        }

        /// <summary> グリッド描画  </summary>
        private void drawGrid()
        {
            // Draws a 10×10 reference grid over the camera canvas: 11 lines each way, including
            // both edges.
            if (!_viewModel.ShowGrid) return;

            var xinterval = Sketchpad.ActualWidth / 10;
            var yinterval = Sketchpad.ActualHeight / 10;
            for (int i = 0; i < 11; i++)
            {
                Line l = new Line()
                {
                    X1 = i * xinterval,
                    Y1 = 0,
                    X2 = i * xinterval,
                    Y2 = Sketchpad.ActualHeight,
                    Stroke = Brushes.Green,
                    StrokeThickness = 1 / _viewModel.Scale,
                };
                Sketchpad.Children.Add(l);
            }
            for (int i = 0; i < 11; i++)
            {
                Line l = new Line()
                {
                    X1 = 0,
                    Y1 = i * yinterval,
                    X2 = Sketchpad.ActualWidth,
                    Y2 = i * yinterval,
                    Stroke = Brushes.Green,
                    StrokeThickness = 1 / _viewModel.Scale,
                };
                Sketchpad.Children.Add(l);
            }
        }

        /// <summary> カーソルを表示  </summary>
        private void drawCursor()
        {
            // With cursor display off, nothing is drawn and the cursor and selection lists keep
            // their previous contents.
            if (!_viewModel.ShowCursor) return;

            // Every call creates new controls, so callers clear Sketchpad.Children before calling
            // to avoid duplicates.
            _cameraLayoutCursorList.Clear();
            //選択されているカーソルID更新
            _curSelectedCursors.Clear();

            List<int> cursorIdlist = new List<int>();

            // Selected IDs beyond the current cursor count collapse onto the last cursor, with no
            // duplicates, so a selection survives a grid shrink.
            if (_curSelectedCursorIds.Count != 0)
            {
                // Example: with 4 cursors and selected IDs {2, 5, 7}, both 5 and 7 collapse to 3,
                // giving {2, 3}.
                foreach (var item in _curSelectedCursorIds)
                {
                    if (item < _viewModel.CursorCollenction.Count)
                    {
                        cursorIdlist.Add(item);
                    }
                    else if (!cursorIdlist.Contains(_viewModel.CursorCollenction.Count - 1))
                    {
                        cursorIdlist.Add(_viewModel.CursorCollenction.Count - 1);
                    }
                }
                _curSelectedCursorIds = cursorIdlist;
            }
            foreach (var item in _viewModel.CursorCollenction)
            {
                // CurrentCamId -1 shows cursors from every camera.
                if (_viewModel.CurrentCamId == -1 || item.CameraId == _viewModel.CurrentCamId)
                {
                    double cursorSize = 17 / _viewModel.Scale;
                    CrossCursorUserControl crossCursorUserControl = createCrossCursor(cursorSize, item);
                    // Selected cursors are red in camera view. Screen view uses white for the same
                    // state.
                    if (_curSelectedCursorIds.Contains(crossCursorUserControl.CusorId))
                    {
                        crossCursorUserControl.CursorColor = Brushes.Red;
                        crossCursorUserControl.FontSize = 17 / _viewModel.Scale;
                        crossCursorUserControl.Foreground = Brushes.Red;
                        _curSelectedCursors.Add(crossCursorUserControl);
                    }
                    else
                    {
                        crossCursorUserControl.CursorColor = Brushes.Gold;
                        crossCursorUserControl.FontSize = 17 / _viewModel.Scale;
                        crossCursorUserControl.Foreground = Brushes.Gold;
                    }
                    crossCursorUserControl.MouseDown += Cursor_MouseDown;
                    crossCursorUserControl.MouseMove += Cursor_MouseMove;
                    crossCursorUserControl.MouseUp += Cursor_MouseUp;

                    // ZIndex 10 keeps the cursors above the camera image and the content-image
                    // mesh.
                    Panel.SetZIndex(crossCursorUserControl, 10);
                    crossCursorUserControl.CursorIDBlackBK = true;
                    _cameraLayoutCursorList.Add(crossCursorUserControl);
                    Sketchpad.Children.Add(crossCursorUserControl);

                    // Example: a 1920-wide canvas, X 0.5 and scale 1 give size 17, so Left = 960 −
                    // 25.5 = 934.5 and the cross center lands on x = 960.
                    Canvas.SetLeft(crossCursorUserControl, Sketchpad.ActualWidth * item.CursorPos.X - cursorSize * 3 / 2);
                    Canvas.SetTop(crossCursorUserControl, Sketchpad.ActualHeight * item.CursorPos.Y - cursorSize * 3 / 2);
                }
            }
            // The 3D mesh is updated only when it has one vertex per drawn cursor. This holds only
            // when every cursor is drawn, which in turn needs CurrentCamId -1 or all cursors on
            // one camera.
            if (ViewFImgControl.Positions.Count == _cameraLayoutCursorList.Count)
            {
                for (int i = 0; i < _cameraLayoutCursorList.Count; i++)
                {
                    // Width is used instead of ActualWidth because a control that has just been
                    // created has not been laid out, so its actual size is still 0.
                    double xpos = ((Canvas.GetLeft(_cameraLayoutCursorList[i]) + _cameraLayoutCursorList[i].Width * 0.5) / this.ViewFImgCanvas.Width);
                    double ypos = ((Canvas.GetTop(_cameraLayoutCursorList[i]) + _cameraLayoutCursorList[i].Height * 0.5) / this.ViewFImgCanvas.Height);
                    // Canvas fractions map to the orthographic camera's space. X runs from -1 to 1
                    // across the width of 2, and Y is flipped and scaled by the aspect ratio.
                    // Example: the center (0.5, 0.5) maps to (0, 0).
                    ViewFImgControl.Positions[_cameraLayoutCursorList[i].CusorId] = new System.Windows.Media.Media3D.Point3D(( xpos - 0.5) * 2, (1 - ypos - 0.5) * 2 * (this.ViewFImgCanvas.Height / this.ViewFImgCanvas.Width), 0);
                }
            }
        }

        /// <summary> カーソル間のライン  </summary>
        private void drawLine()
        {
            // Builds a [row, column] table where cell (v, h) holds the cursor with ID HorGridNum ×
            // v + h. Dotted lines are then drawn between horizontal and vertical neighbours.
            CrossCursorInfo[,] crossCursorInfos = new CrossCursorInfo[_viewModel.VerGridNum, _viewModel.HorGridNum];
            for (int v = 0; v < _viewModel.VerGridNum; v++)
            {
                for (int h = 0; h < _viewModel.HorGridNum; h++)
                {
                    // Cursors are re-sorted by ID for every cell, so IDs must be 0..N-1 with
                    // exactly HorGridNum × VerGridNum entries, or the index goes out of range.
                    crossCursorInfos[v, h] = _viewModel.CursorCollenction.OrderBy(o => o.CursorID).ToList()[_viewModel.HorGridNum * v + h];
                }
            }

            for (int v = 0; v < crossCursorInfos.GetLength(0); v++)
            {
                for (int h = 0; h < crossCursorInfos.GetLength(1); h++)
                {
                    if (h < crossCursorInfos.GetLength(1) - 1)
                    {
                        // A horizontal line is drawn only when both ends belong to the camera
                        // shown, or when all cameras are shown.
                        if ((crossCursorInfos[v, h].CameraId == _viewModel.CurrentCamId && crossCursorInfos[v, h + 1].CameraId == _viewModel.CurrentCamId) || _viewModel.CurrentCamId == -1)
                        {
                            Line line1 = new Line();
                            line1.X1 = crossCursorInfos[v, h].CursorPos.X * Sketchpad.ActualWidth;
                            line1.Y1 = crossCursorInfos[v, h].CursorPos.Y * Sketchpad.ActualHeight;
                            line1.X2 = crossCursorInfos[v, h + 1].CursorPos.X * Sketchpad.ActualWidth;
                            line1.Y2 = crossCursorInfos[v, h + 1].CursorPos.Y * Sketchpad.ActualHeight;
                            line1.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00C0C0"));
                            // A width of 2 / Scale and a 1-on, 3-off dash keep the line the same
                            // look at any zoom.
                            line1.StrokeThickness = 2 / _viewModel.Scale;
                            DoubleCollection dc = new DoubleCollection() { 1, 3 };
                            line1.StrokeDashArray = dc;
                            // The name encodes both end IDs. CursorLineChange finds a cursor's
                            // lines with regexes on this pattern.
                            line1.Name = "line" + crossCursorInfos[v, h].CursorID.ToString() + "to" + crossCursorInfos[v, h + 1].CursorID.ToString();
                            Panel.SetZIndex(line1, 10);
                            Sketchpad.Children.Add(line1);
                        }
                    }
                    // Vertical links between a cursor and the one below use the same camera rule
                    // and styling.
                    if (v < crossCursorInfos.GetLength(0) - 1)
                    {
                        if ((crossCursorInfos[v, h].CameraId == _viewModel.CurrentCamId && crossCursorInfos[v + 1, h].CameraId == _viewModel.CurrentCamId) || _viewModel.CurrentCamId == -1)
                        {
                            Line line1 = new Line();
                            line1.X1 = crossCursorInfos[v, h].CursorPos.X * Sketchpad.ActualWidth;
                            line1.Y1 = crossCursorInfos[v, h].CursorPos.Y * Sketchpad.ActualHeight;
                            line1.X2 = crossCursorInfos[v + 1, h].CursorPos.X * Sketchpad.ActualWidth;
                            line1.Y2 = crossCursorInfos[v + 1, h].CursorPos.Y * Sketchpad.ActualHeight;
                            line1.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00C0C0"));
                            line1.StrokeThickness = 2 / _viewModel.Scale;
                            DoubleCollection dc = new DoubleCollection() { 1, 3 };
                            line1.StrokeDashArray = dc;
                            line1.Name = "line" + crossCursorInfos[v, h].CursorID.ToString() + "to" + crossCursorInfos[v + 1, h].CursorID.ToString();
                            Panel.SetZIndex(line1, 10);
                            Sketchpad.Children.Add(line1);
                        }
                    }
                }
            }
        }

        /// <summary> pjLayoutファイル解析  </summary>
        public PjLayoutJson analysePjLayoutJson(string filePath)
        {
            // Parses pjLayout.json into layout counts and one PjInfoJson per projector. The list
            // is created up front, so callers always get a non-null pjInfoList.
            PjLayoutJson pjLayoutJsonData = new PjLayoutJson();
            pjLayoutJsonData.pjInfoList = new List<PjInfoJson>();
            StringBuilder fileContent = new StringBuilder();

            // ファイルを読み込む
            StreamReader sr = File.OpenText(filePath);

            if (sr != null)
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    fileContent.Append(line);
                }
                sr.Dispose();
                sr = null;
                // Lines are joined without separators, which is valid for JSON. The root must be
                // an object, because EnumerateObject throws on any other kind.
                JsonElement root = JsonSerializer.Deserialize<JsonElement>(fileContent.ToString());

                foreach (var rule in root.EnumerateObject())
                {
                    //レイアウトパラメーター解析
                    JsonElement sub = rule.Value;
                    // TryGetInt32 leaves the field at 0 when the number is not an integer.
                    if (sub.ValueKind == JsonValueKind.Number)
                    {
                        // The JSON key is "max_horizontal", while the field is named
                        // max_horizontial.
                        if (rule.Name == "max_horizontal")
                        {
                            sub = rule.Value;
                            sub.TryGetInt32(out pjLayoutJsonData.max_horizontial);
                        }
                        else if (rule.Name == "max_vertical")
                        {
                            sub = rule.Value;
                            sub.TryGetInt32(out pjLayoutJsonData.max_vertical);
                        }
                        else if (rule.Name == "n_pj")
                        {
                            sub = rule.Value;
                            sub.TryGetInt32(out pjLayoutJsonData.n_pj);
                        }
                    }

                    sub = rule.Value;
                    // Each object-valued top-level property is taken as one projector entry. Its
                    // key name is not used, so projector identity comes only from its "pj" field.
                    if (sub.ValueKind == JsonValueKind.Object)
                    {
                        PjInfoJson info = new PjInfoJson();

                        sub = rule.Value;
                        // The object is parsed again from its text, then each known numeric field
                        // is read. Unknown keys are ignored.
                        var jsonElement = JsonSerializer.Deserialize<JsonElement>(sub.ToString());

                        foreach (var ps in jsonElement.EnumerateObject())
                        {
                            sub = ps.Value;
                            if (sub.ValueKind == JsonValueKind.Number)
                            {
                                if (ps.Name == "flip")
                                {
                                    sub = ps.Value;
                                    sub.TryGetInt32(out info.flip);
                                }
                                else if (ps.Name == "horizontal")
                                {
                                    sub = ps.Value;
                                    sub.TryGetInt32(out info.horizontal);
                                }
                                else if (ps.Name == "n_horizontal")
                                {
                                    sub = ps.Value;
                                    sub.TryGetInt32(out info.n_horizontal);
                                }
                                else if (ps.Name == "n_vertical")
                                {
                                    sub = ps.Value;
                                    sub.TryGetInt32(out info.n_vertical);
                                }
                                else if (ps.Name == "pj")
                                {
                                    sub = ps.Value;
                                    sub.TryGetInt32(out info.pj);
                                }
                                else if (ps.Name == "rotation")
                                {
                                    sub = ps.Value;
                                    sub.TryGetInt32(out info.rotation);
                                }
                                else if (ps.Name == "vertical")
                                {
                                    sub = ps.Value;
                                    sub.TryGetInt32(out info.vertical);
                                }
                            }
                        }

                        // Entries are added in file order. Callers that need projector order sort
                        // by pj themselves.
                        pjLayoutJsonData.pjInfoList.Add(info);
                    }
                }
            }
            return pjLayoutJsonData;
        }

        /// <summary> カーソル情報ファイル解析  </summary>
        private List<CursorInfoJson> analyseCursorInfoJson(string filePath)
        {
            // Parses cursor.json into one entry per cursor index. The dictionary enforces one
            // entry per index.
            List<CursorInfoJson> cursorInfoList = new List<CursorInfoJson>();
            Dictionary<int, CursorInfoJson> cursorInfoDic = new Dictionary<int, CursorInfoJson>();
            StringBuilder fileContent = new StringBuilder();

            // ファイルを読み込む
            StreamReader sr = File.OpenText(filePath);

            if (sr != null)
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    fileContent.Append(line);
                }
                sr.Dispose();
                sr = null;
                JsonElement root = JsonSerializer.Deserialize<JsonElement>(fileContent.ToString());

                foreach (var rule in root.EnumerateObject())
                {
                    //カーソルパラメーター解析
                    JsonElement sub = rule.Value;
                    // Every array-valued top-level property is read as a list of cursor entries,
                    // so several arrays are merged into one result.
                    if (sub.ValueKind == JsonValueKind.Array)
                    {
                        sub = rule.Value;
                        JsonElement.ArrayEnumerator arrayEnumerator = sub.EnumerateArray();
                        foreach (JsonElement element in arrayEnumerator)
                        {
                            CursorInfoJson info = new CursorInfoJson();
                            if (element.ValueKind == JsonValueKind.Object)
                            {
                                foreach (JsonProperty jsonProperty in element.EnumerateObject())
                                {
                                    sub = jsonProperty.Value;
                                    if (sub.ValueKind == JsonValueKind.Number)
                                    {
                                        if (jsonProperty.Name == "cam")
                                        {
                                            sub = jsonProperty.Value;
                                            // GetInt32 throws on a non-integer number, unlike the
                                            // TryGetInt32 calls used when parsing the layout file.
                                            info.cam = sub.GetInt32();
                                        }
                                        else if (jsonProperty.Name == "cursor_index")
                                        {
                                            sub = jsonProperty.Value;
                                            info.cursor_index = sub.GetInt32();
                                        }
                                        else if (jsonProperty.Name == "pj")
                                        {
                                            sub = jsonProperty.Value;
                                            info.pj = sub.GetInt32();
                                        }
                                    }
                                    else
                                    {
                                        sub = jsonProperty.Value;
                                        if (sub.ValueKind == JsonValueKind.Array)
                                        {
                                            sub = jsonProperty.Value;
                                            // The cursor coordinate is read as a two-element array
                                            // of x and y. Any non-numeric, non-array property is
                                            // ignored.
                                            sub = sub.EnumerateArray().ElementAt(0);
                                            info.cursor.X = (float)sub.GetDouble();
                                            sub = jsonProperty.Value;
                                            sub = sub.EnumerateArray().ElementAt(1);
                                            info.cursor.Y = (float)sub.GetDouble();
                                        }
                                    }
                                }
                            }
                            // When cursor.json lists a cursor index more than once, the entry for
                            // the current camera wins. Otherwise the first entry read is kept.
                            if (cursorInfoDic.ContainsKey(info.cursor_index))
                            {
                                // The outcome depends on CurrentCamId at the moment of the call.
                                // CalcScreenOrCameraCursor sets it before converting for that
                                // reason.
                                if (info.cam == this._viewModel.CurrentCamId)
                                {
                                    cursorInfoDic[info.cursor_index] = info;
                                }
                            }
                            else
                            {
                                cursorInfoDic.Add(info.cursor_index, info);
                            }
                        }
                    }
                }
            }
            // Callers match entries by cursor_index, except drawConvertedScreenCursor, which adds
            // them to the collection in the order returned here.
            foreach (var item in cursorInfoDic)
            {
                cursorInfoList.Add(item.Value);
            }
            return cursorInfoList;
        }

        /// <summary>
		/// 画面レイアウトのカーソル描画
		/// （画面レイアウトの座標系でクリックなどでのカーソル値の更新処理をすると呼ばれる）
		/// </summary>
		private void drawScreenCursor(bool blnSendScreenCursorInfo=false)
        {
            // Rebuilds every screen-view cursor control from ScreenCursorPos. Only
            // CrossCursorUserControl children are removed, so the projector grid and border stay.
            if (!_viewModel.ShowCursor) return;

            for (int i = ScreenLayoutCanvas.Children.Count - 1; i >= 0; i--)
            {
                if (ScreenLayoutCanvas.Children[i] is LorviZa.Controls.CrossCursorUserControl)
                {
                    ScreenLayoutCanvas.Children.RemoveAt(i);
                }
            }

            _screenLayoutCursorList.Clear();
            //選択されているカーソルID更新
            _curSelectedCursors.Clear();

            List<int> cursorIdlist = new List<int>();
            // Selected IDs beyond the current cursor count collapse onto the last cursor, the same
            // way as in drawCursor.
            if (_curSelectedCursorIds.Count != 0)
            {
                foreach (var item in _curSelectedCursorIds)
                {
                    if (item < _viewModel.CursorCollenction.Count)
                    {
                        cursorIdlist.Add(item);
                    }
                    else if (!cursorIdlist.Contains(_viewModel.CursorCollenction.Count - 1))
                    {
                        cursorIdlist.Add(_viewModel.CursorCollenction.Count - 1);
                    }
                }
                _curSelectedCursorIds = cursorIdlist;
            }
            foreach (var item in _viewModel.CursorCollenction)
            {
                double cursorSize = 17 / _viewModel.Scale;//17はカーソルサイズの基準値
                CrossCursorUserControl crossCursorUserControl = createCrossCursor(cursorSize, item);
                if (_curSelectedCursorIds.Contains(crossCursorUserControl.CusorId))
                {
                    // White marks selected cursors in screen view, unlike the red used in camera
                    // view.
                    crossCursorUserControl.CursorColor = Brushes.White;
                    crossCursorUserControl.FontSize = 17 / _viewModel.Scale;
                    crossCursorUserControl.Foreground = Brushes.White;
                    _curSelectedCursors.Add(crossCursorUserControl);
                }
                else
                {
                    crossCursorUserControl.CursorColor = Brushes.Gold;
                    crossCursorUserControl.FontSize = 17 / _viewModel.Scale;
                    crossCursorUserControl.Foreground = Brushes.Gold;
                }

                crossCursorUserControl.MouseDown += ScreenCursor_MouseDown;
                crossCursorUserControl.MouseMove += ScreenCursor_MouseMove;
                crossCursorUserControl.MouseUp += ScreenCursor_MouseUp;

                ScreenLayoutCanvas.Children.Add(crossCursorUserControl);

                _screenLayoutCursorList.Add(crossCursorUserControl);
                // Before the first layout pass the grid size is 0, so the canvas size is
                // recomputed from the layout counts. Both branches give the same result once the
                // canvas has its declared size.
                if (ScreenLayoutGrid.ActualWidth == 0)
                {
                    double screenLayoutGridWidth = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial + 200;
                    double screenLayoutGridHeight = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + 200;
                    Canvas.SetLeft(crossCursorUserControl, screenLayoutGridWidth * item.ScreenCursorPos.X - cursorSize * 3 / 2);
                    Canvas.SetTop(crossCursorUserControl, screenLayoutGridHeight * item.ScreenCursorPos.Y - cursorSize * 3 / 2);
                }
                else
                {
                    Canvas.SetLeft(crossCursorUserControl, ScreenLayoutCanvas.Width * item.ScreenCursorPos.X - cursorSize * 3 / 2);
                    Canvas.SetTop(crossCursorUserControl, ScreenLayoutCanvas.Height * item.ScreenCursorPos.Y - cursorSize * 3 / 2);
                }
            }

            // Only the redraw triggered by CursorLayoutChange asks for the guides to be resent to
            // the projectors.
            if (blnSendScreenCursorInfo)
            {
                var contentsAreaObj = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineObject;
                ShowGuide(contentsAreaObj.ShowGuideType);
            }
        }

        /// <summary>
        /// 矢印キーの移動量をプロジェクターの実際解像度に合わせて補正
        /// </summary>
        /// <param name="movePixel"></param>
        /// <param name="positionX"></param>
        /// <param name="positionY"></param>
        /// <param name="blnDirectionX"></param>
        /// <returns></returns>
        private double JudgeKeyBoardMoveInterval(double movePixel, double positionX, double positionY, bool blnDirectionX)
        {
            // The cursor center is shifted out of the 100 canvas margin into projector-grid
            // coordinates.
            var cursorPositionX = positionX - 100;
            // Converts an arrow-key step in projector pixels into layout units for the projector
            // under the cursor center. A cursor outside every projector gets movePixel back
            // unchanged.
            var cursorPositionY = positionY - 100;
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                // Projectors are checked in file order and the first one containing the point
                // decides the step.
                foreach (PjInfoJson info in _pjLayoutJsonData.pjInfoList)
                {
                    var pj = _pjLocationInfos.FirstOrDefault(o => o.pj == info.pj);
                    if (pj != null && cursorPositionX >= pj.colIndex * _pjDefaultWidth && cursorPositionX <= (pj.colIndex + 1) * _pjDefaultWidth
                        && cursorPositionY >= (pj.rowIndex) * _pjDefaultHeight && cursorPositionY <= (pj.rowIndex + pj.rowSpan) * _pjDefaultHeight)
                    {
                        Resolution resolution = GetPjResolution(info.pj);
                        if (blnDirectionX)
                        {
                            if (info.rotation == 0 || info.rotation == 180)
                            {
                                // Layout units per real projector pixel. Example: a 1920-wide
                                // projector makes 1 pixel equal to 2 layout units. When rotated by
                                // 90 or 270, the other axis is used.
                                movePixel = movePixel * _pjDefaultWidth / resolution.Width;
                            }
                            else
                            {
                                movePixel = movePixel * _pjDefaultWidth / resolution.Height;
                            }
                        }
                        else
                        {
                            if (info.rotation == 0 || info.rotation == 180)
                            {
                                // Vertical steps include rowSpan because a spanning projector
                                // stretches its native height over several cells. Example: rowSpan
                                // 2 and height 2160 turn 8 pixels into 16 layout units.
                                movePixel = movePixel * _pjDefaultHeight * pj.rowSpan / resolution.Height;
                            }
                            else
                            {
                                movePixel = movePixel * _pjDefaultHeight * pj.rowSpan / resolution.Width;
                            }
                        }
                        break;
                    }
                }
            }
            return movePixel;
        }

        /// <summary> 画面レイアウトのカーソル交換出力  </summary>
        public int drawConvertedScreenCursor()
        {
            //位置情報出力
            int result = OutputGeoIniFile(0);

            string path = ProjectManager.GetInstance().GetWorkspace();
            path += "\\" + _objectId;

            //カーソル位置交換処理（カメラ→画面）
            result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 3);
            if (result == (int)Result.PANA_IIA_OK)
            {
                for (int i = ScreenLayoutCanvas.Children.Count - 1; i >= 0; i--)
                {
                    if (ScreenLayoutCanvas.Children[i] is LorviZa.Controls.CrossCursorUserControl)
                    {
                        ScreenLayoutCanvas.Children.RemoveAt(i);
                    }
                }
                _screenLayoutCursorList.Clear();

                // The collection is emptied only after a successful conversion. On failure the
                // previous cursors stay in the view model.
                _viewModel.CursorCollenction.Clear();
                // カーソルファイルを取得する
                string fileName = path + "\\Cursor\\cursor.json";

                List<CursorInfoJson> cursorInfoList = analyseCursorInfoJson(fileName);

                foreach (CursorInfoJson info in cursorInfoList)
                {
                    IIAPoint screenPoint = new IIAPoint();
                    //プロジェクター座標からスクリーン座標に変換
                    ConvertPjPoint2Screen(info.pj, new IIAPoint() { X = info.cursor.X, Y = info.cursor.Y }, ref screenPoint);

                    var cursorSize = 17 / _viewModel.Scale;//17はカーソルサイズの基準値

                    CrossCursorInfo item = new CrossCursorInfo();
                    item.CursorID = info.cursor_index;
                    // Example: with 4 across, ID 6 is column 2, row 1.
                    item.PosX = info.cursor_index % _viewModel.HorGridNum;
                    item.PosY = info.cursor_index / _viewModel.HorGridNum;
                    item.ScreenCursorPos = screenPoint;
                    CrossCursorUserControl crossCursorUserControl = createCrossCursor(cursorSize, item);

                    crossCursorUserControl.MouseDown += ScreenCursor_MouseDown;
                    crossCursorUserControl.MouseMove += ScreenCursor_MouseMove;
                    crossCursorUserControl.MouseUp += ScreenCursor_MouseUp;
                    ScreenLayoutCanvas.Children.Add(crossCursorUserControl);
                    _screenLayoutCursorList.Add(crossCursorUserControl);
                    if (ScreenLayoutGrid.ActualWidth == 0)
                    {
                        double w = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial + 200;
                        double h = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + 200;

                        Canvas.SetLeft(crossCursorUserControl, w * screenPoint.X - cursorSize * 3 / 2);
                        Canvas.SetTop(crossCursorUserControl, h * screenPoint.Y - cursorSize * 3 / 2);
                    }
                    else
                    {
                        Canvas.SetLeft(crossCursorUserControl, ScreenLayoutCanvas.ActualWidth * screenPoint.X - cursorSize * 3 / 2);
                        Canvas.SetTop(crossCursorUserControl, ScreenLayoutCanvas.ActualHeight * screenPoint.Y - cursorSize * 3 / 2);
                    }
                    // The item is added after its control is placed, so the collection order
                    // follows the order returned by analyseCursorInfoJson.
                    _viewModel.CursorCollenction.Add(item);
                }
            }
            else
            {
                switch (result)
                {
                    case (int)Result.RESULT_NG_000:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_002:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_004:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_005:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_006:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_100:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_10:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode, "", "");
                        break;
                    case (int)Result.RESULT_NG_200_10:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode, "", "");
                        break;
                    default:
                        MessageBoxWindow.ShowDialog(null,MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "", "", "");
                        break;
                }
            }
            return result;
        }

        /// <summary> カメラ座標からプロジェクター座標へ（テスト用固定値）  </summary>
        private void ConvertCameraPoint2Pj(List<IIAPoint> cameraPoints, ref List<CursorInfoJson> pjPoints)
        {
            // Ignores cameraPoints and fills the output list with four fixed entries, one for each
            // projector number 0 to 3.
            pjPoints.Clear();
            pjPoints.Add(new CursorInfoJson { pj = 0, cursor_index = 0, cursor = new System.Drawing.PointF(0f, 0f) });
            pjPoints.Add(new CursorInfoJson { pj = 1, cursor_index = 1, cursor = new System.Drawing.PointF(1910f, 10f) });
            pjPoints.Add(new CursorInfoJson { pj = 2, cursor_index = 2, cursor = new System.Drawing.PointF(1910f, 1070f) });
            pjPoints.Add(new CursorInfoJson { pj = 3, cursor_index = 3, cursor = new System.Drawing.PointF(10f, 1070f) });
        }

        /// <summary> プロジェクターから画面座標へ  </summary>
        private void ConvertPjPoint2Screen(int pjId, IIAPoint pjPoint, ref IIAPoint screenPoint)
        {
            //座標変換処理
            PjLocation pjInfo = _pjLocationInfos.FirstOrDefault(o => o.pj == pjId);
            // The canvas size is computed from the layout counts, so the result does not depend on
            // whether the canvas has been laid out.
            double w = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial + 200;
            double h = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + 200;

            //オフセット取得
            IIAPoint baseOffsetPoint = RotationPjPositionConvertToScreen(pjPoint, pjId);
            // Rotation is undone first, turning native pixels into layout units inside the
            // projector cell before the cell origin is added.
            try
            {
                if (pjInfo != null)
                {
                    // Column origin plus in-projector offset plus the 100 margin, divided by the
                    // full canvas width, gives a 0..1 fraction. Example with two columns: colIndex
                    // 1 and offset 0 give (3840 + 100) / 7880 ≈ 0.5.
                    screenPoint.X = ((pjInfo.colIndex) * _pjDefaultWidth + baseOffsetPoint.X + 100) / w;
                    if(pjInfo.rowSpan != 1)
                    {
                        // A spanned projector starts at its row offset and stretches its Y over
                        // its rowSpan rows.
                        screenPoint.Y = (pjInfo.rowIndex * _pjDefaultHeight + pjInfo.rowSpan * baseOffsetPoint.Y + 100) / h;
                    }
                    else
                    {
                        // Example: rowIndex 0, offset Y 1080 and a one-row layout of height 2360
                        // give (1080 + 100) / 2360 = 0.5.
                        screenPoint.Y = (((pjInfo.rowIndex)) * _pjDefaultHeight + baseOffsetPoint.Y + 100) / h;
                    }
                }
                else
                {
                    // Thrown and caught in the same method, so an unknown projector is only
                    // logged. screenPoint then keeps whatever the caller passed in, which is
                    // usually (0,0).
                    throw new InvalidOperationException($"ContentsCursorPanel.xaml.cs ConvertPjPoint2Screen pjInfo is null");
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary> 画面座標よりプロジェクター座標へ  </summary>
        private void ConvertScreenPoint2Pj(IIAPoint screenPoint, ref int pjId, ref IIAPoint pjPoint)
        {
        }

        /// <summary> カメラ座標計算  </summary>
        private void ConvertScreenToCamera(IIAPoint screenPoint, ref IIAPoint pjPoint)
        {
        }

        /// <summary>
        /// 縦方向の結合行数（上側・下側のオフセット）を算出
        /// </summary>
        /// <param name="list"></param>
        /// <param name="vIdx"></param>
        /// <param name="vMax"></param>
        /// <param name="upOffset"></param>
        /// <param name="lowOffset"></param>
        private void getRowSpan(List<PjInfoJson> list, int vIdx, int vMax, ref int upOffset, ref int lowOffset)
        {
            // list holds only the projectors in the same column. Both scans start one row away
            // from vIdx.
            bool findOffset = false;
            int up = 1;
            int low = 1;

            // This scans upward for the nearest row in the same column that holds another
            // projector. Whenever one is found, up is reset to 1, which makes the upward offset 0.
            // A non-zero upward offset therefore arises only when no projector lies above and the
            // loop reaches row 0.
            for (; vIdx - up >= 0; up++)
            {
                foreach (var item in list)
                {
                    if (item.vertical == vIdx - up)
                    {
                        findOffset = true;
                        break;
                    }
                }
                if (findOffset == true)
                {
                    up = 1;
                    break;
                }
            }

            findOffset = false;
            // This scans downward until the next occupied row or the bottom. lowOffset becomes the
            // number of empty rows below that this projector stretches into. Example: a projector
            // at row 0 with nothing below in a 3-row layout gets lowOffset 2 and rowSpan 3.
            for (; vIdx + low < vMax; low++)
            {
                foreach (var item in list)
                {
                    if (item.vertical == vIdx + low)
                    {
                        findOffset = true;
                        break;
                    }
                }
                if (findOffset == true)
                {
                    break;
                }
            }
            // Example: a projector at row 1 of 3, with another at row 0 and none at row 2, gets
            // upOffset 0. The downward scan finds row 2 empty and stops at the bottom with low 2,
            // so lowOffset is 1 and rowSpan is 2.
            upOffset = up - 1;
            lowOffset = low - 1;
        }

        /// <summary> カメラ画角のカーソル移動処理  </summary>
        private void MoveCursor(LorviZa.Controls.CrossCursorUserControl crossCursorUserControl, double moveX, double moveY)
        {
            // Moves one cursor by a delta, clamped to the active canvas. In camera view it also
            // moves the lines attached to the cursor.
            double dLeft = Canvas.GetLeft(crossCursorUserControl);
            double dTop = Canvas.GetTop(crossCursorUserControl);

            double destLeft;
            double destTop;
            // Limits are applied to the top-left corner, offset by half the control size, so the
            // clamp acts on the cross center.
            if (_viewModel.Coordinate == 0)
            {
                // In camera view the cursor center may reach the canvas edges but not go past
                // them.
                double maxLeft = Sketchpad.ActualWidth - crossCursorUserControl.ActualWidth / 2;
                // Example: a 51-wide control on a 1920-wide canvas gives maxLeft 1894.5, which
                // puts the center at 1920 at most.
                double maxTop = Sketchpad.ActualHeight - crossCursorUserControl.ActualHeight / 2;
                double minLeft = -crossCursorUserControl.ActualWidth / 2;
                double minTop = -crossCursorUserControl.ActualHeight / 2;
                destLeft = dLeft + moveX;
                if (destLeft < minLeft)
                    destLeft = minLeft;
                if (destLeft > maxLeft)
                    destLeft = maxLeft;
                destTop = dTop + moveY;
                if (destTop < minTop)
                    destTop = minTop;
                if (destTop > maxTop)
                    destTop = maxTop;
            }
            else
            {
                // In screen view the center is clamped to the projector grid, offset by the 100
                // margin.
                double maxLeft = ScreenLayoutGrid.ActualWidth - crossCursorUserControl.ActualWidth / 2 + 100;
                double maxTop = ScreenLayoutGrid.ActualHeight - crossCursorUserControl.ActualHeight / 2 +100;
                double minLeft = -crossCursorUserControl.ActualWidth / 2 + 100;
                double minTop = -crossCursorUserControl.ActualHeight / 2 + 100;
                destLeft = dLeft + moveX;
                if (destLeft < minLeft)
                    destLeft = minLeft;
                if (destLeft > maxLeft)
                    destLeft = maxLeft;
                destTop = dTop + moveY;
                if (destTop < minTop)
                    destTop = minTop;
                if (destTop > maxTop)
                    destTop = maxTop;
            }

            // The same corner is stored whether or not a clamp was applied. Callers read it back
            // to compute fractions.
            Canvas.SetLeft(crossCursorUserControl, destLeft);
            Canvas.SetTop(crossCursorUserControl, destTop);
            // Connecting lines exist only in camera view.
            if (_viewModel.Coordinate != 1)
            {
                CursorLineChange(crossCursorUserControl, destLeft, destTop);
            }
        }

        /// <summary> カーソル次・前に移動  </summary>
        private void SelectNextorLastCursor(bool isNext)
        {
            //カーソルを選択していたら
            if (_curSelectedCursors.Count > 0)
            {
                // Tab cycles through the cursors of whichever view is active.
                List<LorviZa.Controls.CrossCursorUserControl> curClickListCursor = _cameraLayoutCursorList;
                if (_viewModel.Coordinate == 1)
                {
                    curClickListCursor = _screenLayoutCursorList;
                }
                //一旦前後のカーソル存在有無確認
                int bid = _curSelectedCursors[0].CusorId;
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                if (isNext)
                {
                    //次のカーソルが存在あり
                    if (curClickListCursor.Where(c => c.CusorId == bid + 1).ToList().Count > 0)
                    {
                        bid = bid + 1;

                        // Setting the keyboard-move flag makes KeyUp write positions back and, in
                        // screen view, resend the guides.
                        _IskeyboradMove = true;
                    }
                    else
                    {
                        // At the last ID the selection wraps to 0. This assumes the IDs are
                        // contiguous.
                        if (bid + 1 == curClickListCursor.Count)
                        {
                            // Example: with IDs 0 to 3 and cursor 3 selected, Tab finds no 4, 3 +
                            // 1 equals the count 4, and selection wraps to 0.
                            bid = 0;
                            _IskeyboradMove = true;
                        }
                    }

                }
                else
                {
                    //前のカーソルが存在あり
                    if (curClickListCursor.Where(c => c.CusorId == bid - 1).ToList().Count > 0)
                    {
                        bid = bid - 1;
                        _IskeyboradMove = true;
                    }
                    else
                    {
                        if (bid - 1 < 0)
                        {
                            bid = curClickListCursor.Count - 1;
                            _IskeyboradMove = true;
                        }
                    }

                }
                // Every cursor is recoloured. If no cursor has the target ID, nothing becomes
                // selected.
                foreach (var item in curClickListCursor)
                {
                    if (item.CusorId == bid)
                    {
                        if (_viewModel.Coordinate == 1)
                        {
                            item.CursorColor = Brushes.White;
                            item.FontSize = 17 / _viewModel.Scale;
                            item.Foreground = Brushes.White;
                        }
                        else
                        {
                            item.CursorColor = Brushes.Red;
                            item.FontSize = 17 / _viewModel.Scale;
                            item.Foreground = Brushes.Red;
                        }
                        _curSelectedCursors.Add(item);
                        _curSelectedCursorIds.Add(bid);
                    }
                    else
                    {
                        item.CursorColor = Brushes.Gold;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.Gold;
                    }
                }
            }
        }

        /// <summary> カーソルID指定でカーソルを選択状態に  </summary>
        private void SelectCursorById(int cursorId)
        {
            // Selects one cursor by ID for the number-key input, recolours the active view, and
            // resends guides in screen view only when the selection changed.
            bool blnShowContents = false;

            //クリック可能なカーソル
            List<LorviZa.Controls.CrossCursorUserControl> curClickListCursor = _cameraLayoutCursorList;
            if (_viewModel.Coordinate == 1)
            {
                curClickListCursor = _screenLayoutCursorList;
            }
            // IDs beyond the highest cursor are ignored. Max throws when the list is empty.
            if (cursorId > curClickListCursor.Max(c => c.CusorId))
            {
                return;
            }

            //選択カーソルが変わった場合のみガイドを更新する
            if ((_curSelectedCursors.Count == 0 || _curSelectedCursors[0].CusorId != cursorId))
            {
                blnShowContents = true;
            }

            // Cursors of the active view are recoloured. The other view's controls are left as
            // they were.
            foreach (var item in curClickListCursor)
            {
                if (item.CusorId == cursorId)
                {
                    if (_viewModel.Coordinate == 1)
                    {
                        item.CursorColor = Brushes.White;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.White;
                    }
                    else
                    {
                        item.CursorColor = Brushes.Red;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.Red;
                    }

                    _curSelectedCursors.Clear();
                    _curSelectedCursors.Add(item);
                    _curSelectedCursorIds.Clear();
                    _curSelectedCursorIds.Add(item.CusorId);
                }
                else
                {
                    item.CursorColor = Brushes.Gold;
                    item.FontSize = 17 / _viewModel.Scale;
                    item.Foreground = Brushes.Gold;
                }
            }

            // Guides are sent only in screen view, because projector guides follow screen
            // positions.
            if (_viewModel.Coordinate == 1 && blnShowContents)
            {
                var contentsAreaObj = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineObject;
                ShowGuide(contentsAreaObj.ShowGuideType);
            }
        }
        #region カメラ画角のTouch操作
        private System.Windows.Point mouseDownPoint;

        /// <summary>
        /// Ends a camera-view drag. Each selected cursor's center is stored as a fraction of the
        /// camera canvas in CursorPos.
        /// </summary>
        private void Cursor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The mode goes back to NONE on every release, even when no drag was active, so the
            // rubber-band handlers work again.
            _cursorActMode = CursorActionMode.CursorActionMode_NONE;
            if (_isDragging)
            {
                _isDragging = false;

                CrossCursorUserControl cursor = (CrossCursorUserControl)sender;
                // Releasing capture lets other elements receive mouse input again.
                cursor.ReleaseMouseCapture();

                // Every selected cursor is written back, because they all moved together.
                foreach (var cc in _curSelectedCursors)
                {
                    var cursorIndex = cc.CusorId;
                    if (cursorIndex >= 0 && cursorIndex < _viewModel.CursorCollenction.Count)
                    {
                        var targetCursorInfoViewModel = _viewModel.CursorCollenction.First(o => o.CursorID == cursorIndex);
                        double dLeft = Canvas.GetLeft(cc);
                        double dTop = Canvas.GetTop(cc);
                        // The cursor's center is saved as a fraction of the camera canvas.
                        double posX = ((dLeft + cc.ActualWidth / 2) / Sketchpad.ActualWidth);
                        double posY = ((dTop + cc.ActualHeight / 2) / Sketchpad.ActualHeight);
                        targetCursorInfoViewModel.CursorPos = new IIAPoint() { X = posX, Y = posY };
                    }
                }

                //複数選択後の操作であれば、複数選択移動フラグを解除する
                if (_curSelectedCursors.Count != _curSelectedCursorIds.Count || !isNotMoveChanged)
                {
                    if (isMultiSelectMove == true)
                    {
                        isMultiSelectMove = false;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Moves every selected cursor by the pointer delta while the left button is held, then
        /// updates the content-image mesh.
        /// </summary>
        private void Cursor_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging && e.LeftButton == MouseButtonState.Pressed)
            {
                // Positions are taken relative to Sketchpad, so deltas are in canvas units and the
                // current zoom is already accounted for.
                System.Windows.Point currentPosition = e.GetPosition(Sketchpad);
                Vector moveDelta = currentPosition - _lastMousePosition;
                foreach (var cc in _curSelectedCursors)
                {
                    MoveCursor(cc, moveDelta.X, moveDelta.Y);
                }
                _lastMousePosition = currentPosition;
                // The mesh follows the cursors live. ActualWidth is valid here because the
                // controls have been laid out.
                if (ViewFImgControl.Positions.Count == _cameraLayoutCursorList.Count)
                {
                    for (int i = 0; i < _cameraLayoutCursorList.Count; i++)
                    {
                        double xpos = ((Canvas.GetLeft(_cameraLayoutCursorList[i]) + _cameraLayoutCursorList[i].ActualWidth * 0.5) / this.ViewFImgCanvas.Width);
                        double ypos = ((Canvas.GetTop(_cameraLayoutCursorList[i]) + _cameraLayoutCursorList[i].ActualHeight * 0.5) / this.ViewFImgCanvas.Height);
                        ViewFImgControl.Positions[_cameraLayoutCursorList[i].CusorId] = new System.Windows.Media.Media3D.Point3D((xpos - 0.5) * 2, (1 - ypos - 0.5) * 2 * (this.ViewFImgCanvas.Height / this.ViewFImgCanvas.Width), 0);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a camera-view drag. Pressing a selected cursor keeps the whole selection, so the
        /// group moves together. Pressing any other cursor replaces the selection with that one
        /// cursor.
        /// </summary>
        private void Cursor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Drage mode makes the canvas rubber-band handler ignore this press when it reaches
            // the canvas.
            _cursorActMode = CursorActionMode.CursorActionMode_Drage;
            CrossCursorUserControl cursor = (CrossCursorUserControl)sender;

            // A copy of the selection before this press is kept.
            _selectedCursorIds = new List<int>();
            for (int i = 0; i < _curSelectedCursorIds.Count; i++)
            {
                _selectedCursorIds.Add(_curSelectedCursorIds[i]);
            }
            //選択中のカーソルをタッチした場合
            if (_curSelectedCursors.Count > 0 && _curSelectedCursorIds.Contains(cursor.CusorId))
            {
                if (isMultiSelectMove == true)
                {
                    //複数選択後のタッチのため、フラグは立てない。
                    isNotMoveChanged = false;
                }
                else
                {
                    //選択中カーソルの数は変わらないので、フラグ立てる。
                    isNotMoveChanged = true;
                }
            }
            else
            {
                // A press outside the selection selects only the pressed cursor and repaints all
                // camera cursors.
                isNotMoveChanged = false;
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                _curSelectedCursors.Add(cursor);
                _curSelectedCursorIds.Add(cursor.CusorId);

                foreach (LorviZa.Controls.CrossCursorUserControl item in _cameraLayoutCursorList)
                {
                    if (item == cursor)
                    {
                        item.CursorColor = Brushes.Red;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.Red;
                        continue;
                    }
                    else
                    {
                        item.CursorColor = Brushes.Gold;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.Gold;
                    }
                }
            }

            _isDragging = true;
            _dragStartPosition = e.GetPosition(cursor);
            // Both reference points use the canvas, which MouseMove uses for its deltas.
            _lastMousePosition = e.GetPosition(Sketchpad);
            _lastMouseChangePosition = e.GetPosition(Sketchpad);
            // Capturing the mouse keeps move and up events arriving on this cursor while the
            // pointer leaves it.
            cursor.CaptureMouse();
        }
        #endregion

        #region 画面レイアウトのTouch操作
        /// <summary>
        /// Ends a screen-view drag. It stores each selected cursor's center as a fraction of the
        /// screen canvas and resends the guides.
        /// </summary>
        private void ScreenCursor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _cursorActMode = CursorActionMode.CursorActionMode_NONE;
            if (_isDragging)
            {
                _isDragging = false;

                CrossCursorUserControl cursor = (CrossCursorUserControl)sender;
                cursor.ReleaseMouseCapture();

                foreach (var cc in _curSelectedCursors)
                {
                    var cursorIndex = cc.CusorId;
                    if (cursorIndex >= 0 && cursorIndex < _viewModel.CursorCollenction.Count)
                    {
                        var targetCursorInfoViewModel = _viewModel.CursorCollenction.First(o => o.CursorID == cursorIndex);
                        double dLeft = Canvas.GetLeft(cc);
                        double dTop = Canvas.GetTop(cc);
                        // Example: left 3800, width 51 and a 7880-wide canvas give (3800 + 25.5) /
                        // 7880 ≈ 0.485.
                        double posX = ((dLeft + cc.ActualWidth / 2) / ScreenLayoutCanvas.ActualWidth);
                        double posY = ((dTop + cc.ActualHeight / 2) / ScreenLayoutCanvas.ActualHeight);
                        targetCursorInfoViewModel.ScreenCursorPos = new IIAPoint() { X = posX, Y = posY };
                    }
                }

                // Guides are resent once more on release, so the projectors show the final
                // position.
                var contentsAreaObj = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineObject;
                ShowGuide(contentsAreaObj.ShowGuideType);

                //複数選択後の操作であれば、複数選択移動フラグを解除する
                if (_curSelectedCursors.Count != _curSelectedCursorIds.Count || !isNotMoveChanged)
                {
                    if (isMultiSelectMove == true)
                    {
                        isMultiSelectMove = false;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// In screen view the view model is updated on every move, not only on release as in camera
        /// view, so ShowGuide can use the live positions.
        /// </summary>
        private void ScreenCursor_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging && e.LeftButton == MouseButtonState.Pressed)
            {
                System.Windows.Point currentPosition = e.GetPosition(ScreenLayoutCanvas);
                Vector moveDelta = currentPosition - _lastMousePosition;

                // The last position is updated before moving, so each move applies only the delta
                // since the previous event.
                _lastMousePosition = currentPosition;

                // MoveCursor clamps the cursor before its center is read back, so the stored
                // fraction is always the clamped position.
                foreach (var cc in _curSelectedCursors)
                {
                    MoveCursor(cc, moveDelta.X, moveDelta.Y);
                    var cursorIndex = cc.CusorId;
                    if (cursorIndex >= 0 && cursorIndex < _viewModel.CursorCollenction.Count)
                    {
                        var targetCursorInfoViewModel = _viewModel.CursorCollenction.First(o => o.CursorID == cursorIndex);
                        double dLeft = Canvas.GetLeft(cc);
                        double dTop = Canvas.GetTop(cc);
                        double posX = ((dLeft + cc.ActualWidth / 2) / ScreenLayoutCanvas.ActualWidth);
                        double posY = ((dTop + cc.ActualHeight / 2) / ScreenLayoutCanvas.ActualHeight);
                        targetCursorInfoViewModel.ScreenCursorPos = new IIAPoint() { X = posX, Y = posY };
                    }
                }
                var contentsAreaObj = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineObject;
                // Guides are resent on every move event while dragging in screen view.
                ShowGuide(contentsAreaObj.ShowGuideType);
            }
        }

        /// <summary>
        /// Starts a screen-view drag with the same selection rules as camera view, using white to
        /// mark selected cursors.
        /// </summary>
        private void ScreenCursor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _cursorActMode = CursorActionMode.CursorActionMode_Drage;
            CrossCursorUserControl cursor = (CrossCursorUserControl)sender;

            _selectedCursorIds = new List<int>();
            for (int i = 0; i < _curSelectedCursorIds.Count; i++)
            {
                _selectedCursorIds.Add(_curSelectedCursorIds[i]);
            }

            //選択中のカーソルをタッチした場合
            if (_curSelectedCursors.Count > 0 && _curSelectedCursorIds.Contains(cursor.CusorId))
            {
                if (isMultiSelectMove == true)
                {
                    //複数選択後のタッチのため、フラグは立てない。
                    isNotMoveChanged = false;
                }
                else
                {
                    //選択中カーソルの数は変わらないので、フラグ立てる。
                    isNotMoveChanged = true;
                }
            }
            else
            {
                isNotMoveChanged = false;
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                _curSelectedCursors.Add(cursor);
                _curSelectedCursorIds.Add(cursor.CusorId);

                // Only screen-view cursors are recoloured here.
                foreach (LorviZa.Controls.CrossCursorUserControl item in _screenLayoutCursorList)
                {
                    if (item == cursor)
                    {
                        item.CursorColor = Brushes.White;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.White;
                        continue;
                    }
                    else
                    {
                        item.CursorColor = Brushes.Gold;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.Gold;
                    }
                }
            }

            _isDragging = true;
            _dragStartPosition = e.GetPosition(cursor);
            // Deltas are measured on ScreenLayoutCanvas, matching ScreenCursor_MouseMove.
            _lastMousePosition = e.GetPosition(ScreenLayoutCanvas);
            _lastMouseChangePosition= e.GetPosition(ScreenLayoutCanvas);
            // Capture keeps move and up events coming to this cursor while the pointer leaves it.
            cursor.CaptureMouse();
        }
        #endregion

        /// <summary>
		/// カーソルの初期化
		/// </summary>
        /// <param name="size"></param>
        /// <param name="item"></param>
        /// <returns></returns>
		public CrossCursorUserControl createCrossCursor(double size, CrossCursorInfo item)
        {
            // Builds one cross-cursor control with its size, a 1-based label and a label position
            // chosen by its grid quadrant.
            LorviZa.Controls.CrossCursorUserControl crossCursorUserControl = new LorviZa.Controls.CrossCursorUserControl();
            // IDs are written with three digits, for example ID 7 gives Cursor007.
            // CursorLineChange reads the last three characters of this name.
            crossCursorUserControl.Name = "Cursor" + item.CursorID.ToString("000");

            // The control is three times the base size. The cross center is therefore 1.5 × size
            // from its top-left corner.
            crossCursorUserControl.Width = 3 * size;
            crossCursorUserControl.Height = 3 * size;
            crossCursorUserControl.CusorId = item.CursorID;
            // The label is 1-based, matching the number keys. Typing 1 selects ID 0.
            crossCursorUserControl.ShowText = (item.CursorID + 1).ToString();
            crossCursorUserControl.CursorColor = Brushes.Gold;
            crossCursorUserControl.FontSize = 17 / _viewModel.Scale;
            crossCursorUserControl.Foreground = Brushes.Gold;
            //カーソルIDの表示位置をグリッド内の位置に合わせる
            if (item.PosX + 1 <= _viewModel.HorGridNum / 2
                && item.PosY + 1 <= _viewModel.VerGridNum / 2)
            {
                crossCursorUserControl.TextShowPosition = TextShowPosition.RightDown;
            }
            else if (item.PosX + 1 <= _viewModel.HorGridNum / 2
                && item.PosY + 1 > _viewModel.VerGridNum / 2)
            {
                crossCursorUserControl.TextShowPosition = TextShowPosition.RightUp;
            }
            else if (item.PosX + 1 > _viewModel.HorGridNum / 2
                && item.PosY + 1 <= _viewModel.VerGridNum / 2)
            {
                crossCursorUserControl.TextShowPosition = TextShowPosition.LeftDown;
            }
            else if (item.PosX + 1 > _viewModel.HorGridNum / 2
                && item.PosY + 1 > _viewModel.VerGridNum / 2)
            {
                crossCursorUserControl.TextShowPosition = TextShowPosition.LeftUp;
            }
            return crossCursorUserControl;
        }
        
        /// <summary> 移動時のカーソル間の線　  </summary>
        private void CursorLineChange(CrossCursorUserControl cursor, double dLeft, double dTop)
        {
            // Moves the lines attached to a cursor so they follow its new top-left position.
            int index = 0;
            // The cursor ID is parsed from the last three characters of the control name. This
            // relies on createCrossCursor's three-digit format, so IDs above 999 would be misread.
            _ = int.TryParse(cursor.Name.Substring(cursor.Name.Length - 3), out index);
            List<Line> lines = new List<Line>();
            // The matching lines are gathered first and changed afterwards, so the children
            // collection is not modified while it is being enumerated.
            foreach (var item in Sketchpad.Children)
            {
                if (item is Line)
                {
                    Line line = (Line)item;
                    // The match has no boundary after the number, so for ID 1 the pattern
                    // "^line1to" does not match line10to. The suffix pattern "to1$" does match
                    // "...to11", however.
                    if (Regex.IsMatch(line.Name, "^line" + index.ToString() + "to"))
                    {
                        lines.Add(line);
                    }
                    else if (Regex.IsMatch(line.Name, "to" + index.ToString() + "$"))
                    {
                        lines.Add(line);
                    }
                }
            }
            foreach (Line line in lines)
            {
                // Lines are removed and then re-added after their ends change, so they end up on
                // top of the other children.
                Sketchpad.Children.Remove(line);
            }
            foreach (Line line in lines)
            {
                // Contains has no boundary either, so "line1" also matches "line12to...". That can
                // move the wrong end for a cursor whose ID is a prefix of another ID.
                if (line.Name.Contains("line" + cursor.CusorId.ToString()))
                {
                    // The center uses ActualHeight on both axes, which works because the control
                    // is square, 3 × size each way.
                    line.X1 = dLeft + cursor.ActualHeight / 2;
                    line.Y1 = dTop + cursor.ActualHeight / 2;
                }
                else
                {
                    line.X2 = dLeft + cursor.ActualHeight / 2;
                    line.Y2 = dTop + cursor.ActualHeight / 2;
                }
                Sketchpad.Children.Add(line);
            }
        }
        /// <summary> geoinfoファイル出力  </summary>
        /// <param name="cursorType">0-カメラ画角基準　1-画面ﾚｲｱｳﾄ基準　2-合成画像基準</param>
        private int OutputGeoIniFile(int cursorType)
        {
            // Writes geoinfo.txt for the converter. It holds a header, capture ranges per camera,
            // one resolution row per output, a grid-shape line and the cursor points in the
            // coordinate system that cursorType selects. It returns -1 without writing the file
            // when the grid shape is not supported.
            int result = 0;
            ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);

            // カメラObject取得
            CameraObject cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentsAreaObj.CamLayoutInfo.CamLayoutList[0].CameraID);
            double imageWidth = cameraObject.SettingInfo.ImageWidth;
            double imageHeight = cameraObject.SettingInfo.ImageHeight;

            StringBuilder strBuilder = new StringBuilder();
            // The file goes into the object's workspace folder and is overwritten on each
            // successful call.
            string geoinfoPath = ProjectManager.GetInstance().GetWorkspace() + "\\" + contentsAreaObj.ObjId + "\\" + "geoinfo.txt";

            int PjLayoutNumH = contentsAreaObj.PjLayoutInfo.PjLayoutNumH;
            int PjLayoutNumV = contentsAreaObj.PjLayoutInfo.PjLayoutNumV;
            int PjLayoutNumS = contentsAreaObj.PjLayoutInfo.PjLayoutNumS;
            int CaptureMode = 0;

            // CaptureMode encodes the camera setup for geoinfo.txt. 0 means a single camera and 1
            // or 2 means horizontal or vertical NoConverge. With overlap, 16 is added to the
            // direction, giving 17 or 18. Every other layout type uses 3.
            if (contentsAreaObj.CamLayoutInfo.CamLayoutList.Count == 1)
            {
                CaptureMode = 0;    // 単体cam
            }
            else
            {
                if (contentsAreaObj.LayoutType == (int)PJLayoutType.NoConverge)
                {
                    if (contentsAreaObj.IsHorizontalMode)
                    {
                        CaptureMode = 1;
                    }
                    else
                    {
                        CaptureMode = 2;
                    }
                }
                else if (contentsAreaObj.LayoutType == (int)PJLayoutType.WithOverlapped)
                {
                    if (contentsAreaObj.IsHorizontalMode)
                    {
                        CaptureMode += 1;
                    }
                    else
                    {
                        CaptureMode += 2;
                    }
                    CaptureMode += 16;
                }
                else
                {
                    CaptureMode = 3;
                }
            }

            // Header line: projector counts H, V and S, camera count, capture mode, then a
            // constant 1.
            strBuilder.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, 1,", PjLayoutNumH, PjLayoutNumV, PjLayoutNumS, contentsAreaObj.CamLayoutInfo.CamLayoutList.Count, CaptureMode));

            RmiaCaptureRange rmiaCaptureRange = new RmiaCaptureRange();
            // Example: a single-line layout of 3×2 projectors gives a horizontal end index of 6
            // and a vertical end index of 1. Otherwise the ends are the layout counts.
            if (contentsAreaObj.PjLayoutInfo.LayoutType == PjLayoutTypes.NoConvergeSinngleLine)
            {
                rmiaCaptureRange.lHorStartIdx = 1;
                rmiaCaptureRange.lHorEndIdx = PjLayoutNumH * PjLayoutNumV;
                rmiaCaptureRange.lVerStartIdx = 1;
                rmiaCaptureRange.lVerEndIdx = 1;
            }
            else
            {
                rmiaCaptureRange.lHorStartIdx = 1;
                rmiaCaptureRange.lHorEndIdx = PjLayoutNumH;
                rmiaCaptureRange.lVerStartIdx = 1;
                rmiaCaptureRange.lVerEndIdx = PjLayoutNumV;
            }

            for (int i = 0; i < contentsAreaObj.CamLayoutInfo.CamLayoutList.Count; i++)
            {
                // The same capture range is written once per camera. The start indices are fixed
                // at 1.
                strBuilder.AppendLine(string.Format("{0}, {1}, {2}, {3},", 1, rmiaCaptureRange.lHorEndIdx, 1, rmiaCaptureRange.lVerEndIdx));
            }

            // One row is written per stack slot of each projector, in row, column, slot order. It
            // holds the output resolution followed by fixed values.
            for (int j = 0; j < PjLayoutNumV; j++)
            {
                for (int i = 0; i < PjLayoutNumH; i++)
                {
                    for (int k = 0; k < PjLayoutNumS; k++)
                    {
                        // Output devices are addressed row-major: projector index = row ×
                        // PjLayoutNumH + column, then stack slot k.
                        var outputId = contentsAreaObj.PjLayoutInfo.PjLayoutList[j * PjLayoutNumH + i].DevicseID[k];

                        var fmpOutput = IIAController.Controller.MasterDataManager.Default.GetObject(outputId) as LorviZa.Model.FmpOutput;
                        int resolutionWidth = 0;
                        int resolutionHeight = 0;
                        try
                        {
                            if (fmpOutput == null)
                            {
                                throw new InvalidOperationException($"ContentsCursorPanel.xaml.cs OutputGeoIniFile fmpOutput is null\n");
                            }
                            // A missing output is turned into an exception so that the fallback
                            // dialog below handles it.
                            resolutionWidth = fmpOutput.FmpInfo.ResolutionInfo.Width;
                            resolutionHeight = fmpOutput.FmpInfo.ResolutionInfo.Height;
                        }
                        catch (InvalidOperationException ex)
                        {
                            // If the user chooses End, the application shuts down. Otherwise a
                            // 1920×1080 resolution is assumed for this output.
                            var dialogAnswer = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                            if (dialogAnswer.HasValue)
                            {
                                bool? dialogResult = dialogAnswer;
                                if (dialogResult == false)
                                {
                                    System.Windows.Application.Current.Shutdown();
                                }
                            }
                            LogUtils.Error(ex);
                            resolutionWidth = 1920;
                            resolutionHeight = 1080;
                        }
                        var layoutNo = 11;

                        strBuilder.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6},",
                           resolutionWidth, resolutionHeight, layoutNo, 0, 0, 0, 0));
                    }
                }
            }
            strBuilder.AppendLine(string.Format("{0}, {1},", 0, 0));

            // The grid shape code is 0 for 2×2, 1 for N×2, 2 for 2×N and 4 for N×N with N ≥ 3. Any
            // other shape, such as a 1-wide grid, makes the method return -1 without writing the
            // file.
            int cursorRowSpecify = -1;
            if (this._viewModel.HorGridNum == 2 && this._viewModel.VerGridNum == 2)
            {
                cursorRowSpecify = 0;
            }
            else if (this._viewModel.HorGridNum >= 3 && this._viewModel.VerGridNum == 2)
            {
                cursorRowSpecify = 1;
            }
            else if (this._viewModel.VerGridNum >= 3 && this._viewModel.HorGridNum == 2)
            {
                cursorRowSpecify = 2;
            }
            else if (this._viewModel.VerGridNum >= 3 && this._viewModel.HorGridNum >= 3)
            {
                cursorRowSpecify = 4;
            }

            if (cursorRowSpecify == -1)
            {
                result = -1;
            }
            // The next line holds the grid-shape code and a second value. In the new
            // geometric-correction mode that value is 2 for every shape. Otherwise 2×2 uses the
            // red grid type and other shapes the light-blue one.
            if (result == (int)Result.PANA_IIA_OK)
            {
                if (SingletonModel.GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
                {
                    if (cursorRowSpecify == 0)
                    {
                        strBuilder.AppendLine(string.Format("{0}, {1},", cursorRowSpecify, 2));
                    }
                    else
                    {
                        strBuilder.AppendLine(string.Format("{0}, {1},", cursorRowSpecify, 2));
                    }
                }
                else
                {
                    if (cursorRowSpecify == 0)
                    {
                        strBuilder.AppendLine(string.Format("{0}, {1},", cursorRowSpecify, (int)FmpCursor.GridType.red));
                    }
                    else
                    {
                        strBuilder.AppendLine(string.Format("{0}, {1},", cursorRowSpecify, (int)FmpCursor.GridType.lightblue));
                    }
                }
                {
                    // The count line lists total, across and down. Example: a 3×3 grid writes 9,
                    // 3, 3.
                    strBuilder.AppendLine(string.Format("{0}, {1}, {2}", this._viewModel.HorGridNum * this._viewModel.VerGridNum, this._viewModel.HorGridNum, this._viewModel.VerGridNum));

                    // A 2×2 grid is written clockwise from the top-left: (0,0), (0,1), (1,1),
                    // (1,0). It is not in ID order.
                    if (cursorRowSpecify == 0)//横2点、縦2点
                    {
                        // Camera-based rows are in pixels of the first camera: fraction ×
                        // resolution.
                        if (cursorType == 0)
                        {
                            double width_Camera = imageWidth;
                            double height_Camera = imageHeight;
                            {
                                CrossCursorInfo info = new CrossCursorInfo();
                                if (GetCrossCursorInfo(0, 0, ref info) == 0)
                                {//-1×(CamID+1)を出力
                                    // In camera-based output the first column holds -(CameraId +
                                    // 1), so camera 0 becomes -1. This keeps camera rows apart
                                    // from the non-negative projector IDs used in screen-based
                                    // output.
                                    strBuilder.AppendLine(string.Format("{0}, {1}, {2},", (-1 * (info.CameraId + 1)), info.CursorPos.X * width_Camera, info.CursorPos.Y * height_Camera));
                                }
                                if (GetCrossCursorInfo(0, 1, ref info) == 0)
                                {//-1×(CamID+1)を出力
                                    strBuilder.AppendLine(string.Format("{0}, {1}, {2},", (-1 * (info.CameraId + 1)), info.CursorPos.X * width_Camera, info.CursorPos.Y * height_Camera));
                                }
                                if (GetCrossCursorInfo(1, 1, ref info) == 0)
                                {//-1×(CamID+1)を出力
                                    strBuilder.AppendLine(string.Format("{0}, {1}, {2},", (-1 * (info.CameraId + 1)), info.CursorPos.X * width_Camera, info.CursorPos.Y * height_Camera));
                                }
                                if (GetCrossCursorInfo(1, 0, ref info) == 0)
                                {//-1×(CamID+1)を出力
                                    strBuilder.AppendLine(string.Format("{0}, {1}, {2},", (-1 * (info.CameraId + 1)), info.CursorPos.X * width_Camera, info.CursorPos.Y * height_Camera));
                                }
                            }
                        }
                        else if (cursorType == 1)
                        {
                            {
                                // Screen-based rows are converted to projector pixels through
                                // GetProjectId and the rotation for that projector.
                                CrossCursorInfo info = new CrossCursorInfo();
                                int pjId=0;
                                Point point=new Point ();
                                if (GetCrossCursorInfo(0, 0, ref info) == 0)
                                {
                                    pjId = GetProjectId(info.ScreenCursorPos.X, info.ScreenCursorPos.Y, ref point, true);
                                    if(pjId>=0)
                                    {
                                        IIAPoint pjPoint = RotationScreenConvertToPjPosition(new IIAPoint() { X = point.X, Y = point.Y }, pjId);
                                        // Screen-based rows carry the projector ID and the point
                                        // in that projector's native pixels after rotation.
                                        // Cursors outside every projector are dropped from the
                                        // file.
                                        strBuilder.AppendLine(string.Format("{0}, {1}, {2},", pjId, pjPoint.X, pjPoint.Y));
                                    }
                                }
                                if (GetCrossCursorInfo(0, 1, ref info) == 0)
                                {
                                    pjId = GetProjectId(info.ScreenCursorPos.X, info.ScreenCursorPos.Y, ref point, true);
                                    if (pjId >= 0)
                                    {
                                        IIAPoint pjPoint = RotationScreenConvertToPjPosition(new IIAPoint() { X = point.X, Y = point.Y }, pjId);
                                        strBuilder.AppendLine(string.Format("{0}, {1}, {2},", pjId, pjPoint.X, pjPoint.Y));
                                    }
                                }
                                if (GetCrossCursorInfo(1, 1, ref info) == 0)
                                {
                                    pjId = GetProjectId(info.ScreenCursorPos.X, info.ScreenCursorPos.Y, ref point, true);
                                    if (pjId >= 0)
                                    {
                                        IIAPoint pjPoint = RotationScreenConvertToPjPosition(new IIAPoint() { X = point.X, Y = point.Y }, pjId);
                                        strBuilder.AppendLine(string.Format("{0}, {1}, {2},", pjId, pjPoint.X, pjPoint.Y));
                                    }
                                }
                                if (GetCrossCursorInfo(1, 0, ref info) == 0)
                                {
                                    pjId = GetProjectId(info.ScreenCursorPos.X, info.ScreenCursorPos.Y, ref point, true);
                                    if (pjId >= 0)
                                    {
                                        IIAPoint pjPoint = RotationScreenConvertToPjPosition(new IIAPoint() { X = point.X, Y = point.Y }, pjId);
                                        strBuilder.AppendLine(string.Format("{0}, {1}, {2},", pjId, pjPoint.X, pjPoint.Y));
                                    }
                                }
                            }
                        }
                        else if (cursorType == 2)
                        {
                            // The composite-image size falls back to the image source size when
                            // the canvas has not been laid out yet.
                            double width_Image = (Sketchpad.ActualWidth != 0 ? Sketchpad.ActualWidth : bci.Source.Width);
                            double height_Image = (Sketchpad.ActualHeight != 0 ? Sketchpad.ActualHeight : bci.Source.Height);
                            {
                                CrossCursorInfo info = new CrossCursorInfo();
                                if (GetCrossCursorInfo(0, 0, ref info) == 0)
                                {
                                    strBuilder.AppendLine(string.Format("{0}, {1}, {2},", 0, info.CursorPos.X * width_Image, info.CursorPos.Y * height_Image));
                                }
                                if (GetCrossCursorInfo(0, 1, ref info) == 0)
                                {
                                    strBuilder.AppendLine(string.Format("{0}, {1}, {2},", 0, info.CursorPos.X * width_Image, info.CursorPos.Y * height_Image));
                                }
                                if (GetCrossCursorInfo(1, 1, ref info) == 0)
                                {
                                    strBuilder.AppendLine(string.Format("{0}, {1}, {2},", 0, info.CursorPos.X * width_Image, info.CursorPos.Y * height_Image));
                                }
                                if (GetCrossCursorInfo(1, 0, ref info) == 0)
                                {
                                    strBuilder.AppendLine(string.Format("{0}, {1}, {2},", 0, info.CursorPos.X * width_Image, info.CursorPos.Y * height_Image));
                                }
                            }
                        }
                    }
                    else if (cursorRowSpecify == 1 || cursorRowSpecify == 4)//横が複数点
                    {
                        if (cursorType == 0)
                        {
                            // Row-major order: r is the grid row and v the grid column, passed as
                            // GetCrossCursorInfo(row, column).
                            for (int r = 0; r < this._viewModel.VerGridNum; r++)
                            {
                                for (int v = 0; v < this._viewModel.HorGridNum; v++)
                                {
                                    CrossCursorInfo info = new CrossCursorInfo();
                                    var result1 = GetCrossCursorInfo(r, v, ref info);
                                    // The camera is looked up by the cursor's CameraId before
                                    // result1 is checked. When no cursor matches, info keeps its
                                    // default CameraId.
                                    CameraObject cameraObject1 = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentsAreaObj.CamLayoutInfo.CamLayoutList[info.CameraId].CameraID);
                                    double imageWidth1 = cameraObject1.SettingInfo.ImageWidth;
                                    double imageHeight1 = cameraObject1.SettingInfo.ImageHeight;
                                    if (result1 == 0)
                                    {   //-1×(CamID+1)を出力
                                        strBuilder.AppendLine(string.Format("{0}, {1}, {2},", (-1 * (info.CameraId + 1)), info.CursorPos.X * imageWidth1, info.CursorPos.Y * imageHeight1));
                                    }
                                }
                            }
                        }
                        else if (cursorType == 1)
                        {
                            {
                                // Each cursor becomes projector ID and native pixels. Cursors
                                // outside every projector are dropped, so the row count can be
                                // below the total in the count line.
                                for (int r = 0; r < this._viewModel.VerGridNum; r++)
                                {
                                    for (int v = 0; v < this._viewModel.HorGridNum; v++)
                                    {
                                        CrossCursorInfo info = new CrossCursorInfo();
                                        int pjId = 0;
                                        Point point = new Point();
                                        if (GetCrossCursorInfo(r, v, ref info) == 0)
                                        {
                                            pjId = GetProjectId(info.ScreenCursorPos.X, info.ScreenCursorPos.Y, ref point, true);
                                            if (pjId >= 0)
                                            {
                                                IIAPoint pjPoint = RotationScreenConvertToPjPosition(new IIAPoint() { X = point.X, Y = point.Y }, pjId);
                                                strBuilder.AppendLine(string.Format("{0}, {1}, {2},", pjId, pjPoint.X, pjPoint.Y));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (cursorType == 2)
                        {
                            // Stitched-image rows use 0 in the first column and the canvas size,
                            // or the image size, as scale.
                            double width_Image = (Sketchpad.ActualWidth != 0 ? Sketchpad.ActualWidth : bci.Source.Width);
                            double height_Image = (Sketchpad.ActualHeight != 0 ? Sketchpad.ActualHeight : bci.Source.Height);
                            for (int r = 0; r < this._viewModel.VerGridNum; r++)
                            {
                                for (int v = 0; v < this._viewModel.HorGridNum; v++)
                                {
                                    CrossCursorInfo info = new CrossCursorInfo();
                                    if (GetCrossCursorInfo(r, v, ref info) == 0)
                                    {
                                        strBuilder.AppendLine(string.Format("{0}, {1}, {2},", 0, info.CursorPos.X * width_Image, info.CursorPos.Y * height_Image));
                                    }
                                }
                            }
                        }
                    }
                    else if (cursorRowSpecify == 2)//横2点で、縦が複数点
                    {
                        if (cursorType == 0)
                        {
                            // For 2×N grids the order is column-major: all rows of column 0, then
                            // column 1. The N×2 and N×N grids are written row-major.
                            for (int v = 0; v < this._viewModel.HorGridNum; v++)
                            {
                                for (int h = 0; h < this._viewModel.VerGridNum; h++)
                                {
                                    CrossCursorInfo info = new CrossCursorInfo();
                                    var result1 = GetCrossCursorInfo(h, v, ref info);
                                    // In column-major order h is the row and v the column, so the
                                    // arguments are still passed as (row, column).
                                    CameraObject cameraObject1 = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentsAreaObj.CamLayoutInfo.CamLayoutList[info.CameraId].CameraID);
                                    double imageWidth1 = cameraObject1.SettingInfo.ImageWidth;
                                    double imageHeight1 = cameraObject1.SettingInfo.ImageHeight;
                                    if (result1 == 0)
                                    {       //-1×(CamID+1)を出力
                                        strBuilder.AppendLine(string.Format("{0}, {1}, {2},", (-1 * (info.CameraId + 1)), info.CursorPos.X * imageWidth1, info.CursorPos.Y * imageHeight1));
                                    }
                                }
                            }
                        }
                        else if (cursorType == 1)
                        {

                            for (int v = 0; v < this._viewModel.HorGridNum; v++)
                            {
                                for (int h = 0; h < this._viewModel.VerGridNum; h++)
                                {
                                    CrossCursorInfo info = new CrossCursorInfo();
                                    int pjId = 0;
                                    Point point = new Point();
                                    if (GetCrossCursorInfo(h, v, ref info) == 0)
                                    {
                                        pjId = GetProjectId(info.ScreenCursorPos.X, info.ScreenCursorPos.Y, ref point, true);
                                        if (pjId >= 0)
                                        {
                                            IIAPoint pjPoint = RotationScreenConvertToPjPosition(new IIAPoint() { X = point.X, Y = point.Y }, pjId);
                                            strBuilder.AppendLine(string.Format("{0}, {1}, {2},", pjId, pjPoint.X, pjPoint.Y));
                                        }
                                    }
                                }
                            }
                        }
                        else if (cursorType == 2)
                        {
                            double width_Image = (Sketchpad.ActualWidth != 0 ? Sketchpad.ActualWidth : bci.Source.Width);
                            double height_Image = (Sketchpad.ActualHeight != 0 ? Sketchpad.ActualHeight : bci.Source.Height);
                            for (int v = 0; v < this._viewModel.HorGridNum; v++)
                            {
                                for (int h = 0; h < this._viewModel.VerGridNum; h++)
                                {
                                    CrossCursorInfo info = new CrossCursorInfo();
                                    if (GetCrossCursorInfo(h, v, ref info) == 0)
                                    {
                                        strBuilder.AppendLine(string.Format("{0}, {1}, {2},", 0, info.CursorPos.X * width_Image, info.CursorPos.Y * height_Image));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (result == (int)Result.PANA_IIA_OK)
            {
                // geoinfo.txt is written only on success. A -1 result leaves any earlier file on
                // disk.
                File.WriteAllText(geoinfoPath, strBuilder.ToString());
            }
            return result;
        }

        /// <summary> クロスカーソル情報取得  </summary>
        private int GetCrossCursorInfo(int v, int h, ref CrossCursorInfo info)
        {
            // A linear search by grid cell, not by ID. It returns 0 and sets info on a hit. On a
            // miss it returns -1 and info is left as passed in.
            int result = -1;
            foreach (CrossCursorInfo item in _viewModel.CursorCollenction)
            {
                if (item.PosX == h && item.PosY == v)
                {
                    info = item;
                    result = 0;
                    break;
                }
            }
            return result;
        }

        /// <summary>
		/// プロジェクター解像度取得
		/// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
		private Resolution GetPjResolution(int id)
        {
            // id is used directly as an index into PjLayoutList, and only the first device of that
            // entry is read. The projector number must therefore equal its position in
            // PjLayoutList.
            var contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            var outputId = contentsAreaObj.PjLayoutInfo.PjLayoutList[id].DevicseID[0];
            var fmpOutput = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(outputId);
            return fmpOutput.FmpInfo.ResolutionInfo;
        }

        /// <summary>
		/// スクリーン座標よりプロジェクターID検索
		/// </summary>
        /// <param name="positionX"></param>
        /// <param name="positionY"></param>
        /// <param name="cursorPos"></param>
        /// <param name="blnRealPos"></param>
        /// <returns></returns>
		private int GetProjectId(double positionX, double positionY, ref Point cursorPos, bool blnRealPos = false)
        {
            // Returns the projector whose layout rectangle contains the point, or -1. On a hit,
            // cursorPos receives the position inside that projector.
            int pjId = -1;
            // Normalized position times the stored layout size, minus the 100 margin, gives layout
            // units measured from the projector grid's origin. Example: 0.5 across a 7880-wide
            // layout gives 3840, the left edge of the second column.
            double realTotalPositionH = positionX * _screenLayoutWidth - 100;
            // These sizes come from _screenLayoutWidth and _screenLayoutHeight, which SetObjectId
            // and ShowScreenLayout set.
            double realTotalPositionV = positionY * _screenLayoutHeight - 100;

            if (_pjLayoutJsonData.pjInfoList != null)
            {
                // Projectors are tried in file order. JudgePointInPj changes the position only on
                // a hit, so each try sees the original values.
                foreach (PjInfoJson info in _pjLayoutJsonData.pjInfoList)
                {
                    if (JudgePointInPj(info, ref realTotalPositionH, ref realTotalPositionV, blnRealPos))
                    {
                        pjId = info.pj;
                        cursorPos.X = realTotalPositionH;
                        cursorPos.Y = realTotalPositionV;
                        break;
                    }
                }
            }
            return pjId;
        }

        /// <summary> プロジェクターに定義した座標が存在確認  </summary>
        private bool JudgePointInPj(PjInfoJson pjInfo, ref double pointX, ref double pointY, bool blnRealPos = false)
        {
            bool result = false;
            PjLocation pj = _pjLocationInfos.FirstOrDefault(o => o.pj == pjInfo.pj);
            // Bounds are inclusive on both sides, so a point exactly on a shared edge matches
            // whichever projector comes first in pjInfoList.
            if (pj != null
                && pointX >= pj.colIndex * _pjDefaultWidth && pointX <= (pj.colIndex + 1) * _pjDefaultWidth
                && pointY >= (pj.rowIndex) * _pjDefaultHeight && pointY <= (pj.rowIndex + pj.rowSpan) * _pjDefaultHeight)
            {
                // The position becomes relative to the projector's top-left. Example: column 1 and
                // X 4000 give 4000 − 3840 = 160.
                result = true;
                pointX = pointX - pj.colIndex * _pjDefaultWidth;
                pointY = pointY - (pj.rowIndex) * _pjDefaultHeight;
                if (blnRealPos)
                {
                    // A projector spanning several rows covers rowSpan × 2160 layout units
                    // vertically. With blnRealPos set, Y is divided by rowSpan so the value falls
                    // back within one projector height (0..2160) before it is rotated and scaled
                    // to the projector's resolution.
                    pointY = pointY / pj.rowSpan;
                }
            }
            return result;
        }

        /// <summary> 回転を踏まえて画面座標をプロジェクターの座標に変換  </summary>
        private IIAPoint RotationScreenConvertToPjPosition(IIAPoint cursorPoint, int pjId)
        {
            // The native resolution comes from the first device of the projector's layout entry.
            Resolution resolution = GetPjResolution(pjId);
            PjInfoJson pjInfo = null;
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                pjInfo = _pjLayoutJsonData.pjInfoList.FirstOrDefault(o => o.pj == pjId);
            }
            double pjWidth = _pjDefaultWidth;
            double pjHeight = _pjDefaultHeight;
            double rotation = 0;
            if (pjInfo != null)
            {
                rotation = pjInfo.rotation;
            }

            IIAPoint pjPoint = new IIAPoint();
            // Only rotations of 0, 90, 180 and 270 are mapped. Any other value returns (0,0).
            if (rotation == 0)
            {
                // Example: X 1920 layout units on a 1920-wide projector gives 1920 / 3840 × 1920 =
                // 960.
                pjPoint.X = cursorPoint.X / _pjDefaultWidth * resolution.Width;
                pjPoint.Y = cursorPoint.Y / _pjDefaultHeight * resolution.Height;
            }
            else if (rotation == 90)
            {
                pjPoint.X = cursorPoint.Y / pjHeight * resolution.Width;
                // At 90° the layout's X axis runs reversed along the projector's Y axis. Example:
                // X = 0 in layout units maps to Y = resolution.Height.
                pjPoint.Y = resolution.Height * (1 - cursorPoint.X / pjWidth);
            }
            else if (rotation == 180)
            {
                // At 180° both axes are mirrored. Example: layout (0, 0) maps to (Width, Height).
                pjPoint.X = resolution.Width * (1 - cursorPoint.X / pjWidth);
                pjPoint.Y = resolution.Height * (1 - cursorPoint.Y / pjHeight);
            }
            else if (rotation == 270)
            {
                // Example at 270°: layout (0, 0) maps to (Width, 0).
                pjPoint.X = resolution.Width * (1 - cursorPoint.Y / pjHeight);
                pjPoint.Y = cursorPoint.X / pjWidth * resolution.Height;
            }

            return pjPoint;
        }

        /// <summary>
		/// 回転を踏まえてプロジェクター座標を画面座標に変換
		/// </summary>
        /// <param name="pjPoint"></param>
        /// <param name="pjId"></param>
        /// <returns></returns>
		private IIAPoint RotationPjPositionConvertToScreen(IIAPoint pjPoint, int pjId)
        {
            // Inverse of RotationScreenConvertToPjPosition. It turns native projector pixels back
            // into layout units inside the projector cell.
            Resolution resolution = GetPjResolution(pjId);
            PjInfoJson pjInfo = null;
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                pjInfo = _pjLayoutJsonData.pjInfoList.FirstOrDefault(o => o.pj == pjId);
            }
            double pjWidth = _pjDefaultWidth;
            double pjHeight = _pjDefaultHeight;
            double rotation = 0;
            if (pjInfo != null)
            {
                rotation = pjInfo.rotation;
            }

            IIAPoint screenPoint = new IIAPoint();
            if (rotation == 0)
            {
                //カーソル座標
                screenPoint.X = pjPoint.X / resolution.Width * _pjDefaultWidth;
                // Example: pixel (960, 540) on a 1920×1080 projector gives (1920, 1080) layout
                // units, the middle of the cell.
                screenPoint.Y = pjPoint.Y / resolution.Height * _pjDefaultHeight;
            }
            else if (rotation == 90)
            {
                // This is the inverse of the 90° case in RotationScreenConvertToPjPosition, so a
                // round trip returns the original layout point.
                screenPoint.X = (resolution.Height - pjPoint.Y) / resolution.Height * pjWidth;
                screenPoint.Y = pjPoint.X / resolution.Width * pjHeight;
            }
            else if (rotation == 180)
            {
                // Mirrors the 180° forward mapping, so a round trip gives the original point.
                screenPoint.X = (resolution.Width - pjPoint.X) / resolution.Width * pjWidth;
                screenPoint.Y = (resolution.Height - pjPoint.Y) / resolution.Height * pjHeight;
            }
            else if (rotation == 270)
            {
                // Inverts the 270° mapping: native Y goes to layout X, and reversed native X goes
                // to layout Y.
                screenPoint.X = pjPoint.Y / resolution.Height * pjWidth;
                screenPoint.Y = (resolution.Width - pjPoint.X) / resolution.Width * pjHeight;
            }
            return screenPoint;
        }

        /// <summary> カメラ画角のサイズ変更時の再描画  </summary>
        private void Sketchpad_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Uses the actual rendered size, unlike CursorLayoutChange, which uses the declared
            // Width and Height.
            if (this.bci.Visibility == Visibility.Visible)
            {
                bci.Width = Sketchpad.ActualWidth;
                bci.Height = Sketchpad.ActualHeight;
            }

            if (_viewModel.Coordinate < 0)
            {
                return;
            }
            // Cursor and line positions are fractions times the actual size, so they are redrawn
            // whenever the camera canvas size changes. This path does not rebuild the mesh.
            if (_viewModel.Coordinate == 0)
            {
                Sketchpad.Children.Clear();
                Sketchpad.Children.Add(bci);
                Sketchpad.Children.Add(this.selectArea_Camera);
                if (SingletonModel.GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsContentImageShownOnFMPCameraCoordinate)
                {
                    Sketchpad.Children.Add(this.ViewFImgCanvas);
                }
                drawCursor();
                drawLine();
            }
        }

        #region キー操作

        /// <summary> キーボード割り込み操作  </summary>
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            
            // Shift combined with an arrow key scrolls the view, and Shift+Tab selects the
            // previous cursor. Each of these ends handling of the key.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                if (e.Key == Key.Left)
                {
                    // Asks WPF to check again whether commands can run. The keyboard-move flag is
                    // cleared so KeyUp does not save positions after a scroll.
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineLeft();
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineRight();
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineUp();
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineDown();
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.Tab)
                {
                    SelectNextorLastCursor(false);
                    e.Handled = true;
                    return;
                }
            }
            // Tab without Shift selects the next cursor, wrapping from the last to the first.
            if (e.Key == Key.Tab)
            {
                SelectNextorLastCursor(true);
                e.Handled = true;
            }
            else if ((e.KeyStates == Keyboard.GetKeyStates(System.Windows.Input.Key.Subtract)) || (e.KeyStates == Keyboard.GetKeyStates(System.Windows.Input.Key.OemMinus)))
            {
                // A blank sender and args are passed, since the handler uses neither.
                gridZoomOut_Click(new object(), new RoutedEventArgs());
                _IskeyboradMove = false;
                e.Handled = true;
            }
            else if ((e.KeyStates == Keyboard.GetKeyStates(System.Windows.Input.Key.OemPlus)) || (e.KeyStates == Keyboard.GetKeyStates(System.Windows.Input.Key.Add)))
            {
                gridZoomIn_Click(new object(), new RoutedEventArgs());
                _IskeyboradMove = false;
                e.Handled = true;
            }
            else if ((e.Key >= System.Windows.Input.Key.D0 && e.Key <= System.Windows.Input.Key.D9)
                || (e.Key >= System.Windows.Input.Key.NumPad0 && e.Key <= System.Windows.Input.Key.NumPad9))
            {//テンキー操作時
                _IskeyboradMove = false;

                // Number-pad names have the "NumPad" prefix removed, so a number-pad key adds only
                // its digit.
                KeyConverter converter = new KeyConverter();
                string str = converter.ConvertToString(e.Key);
                try
                {
                    if (str != null)
                    {
                        if (str.Contains("NumPad"))
                        {
                            str = str.Replace("NumPad", "");
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException($"ContentsCursorPanel.xaml.cs m_Canvas_KeyDown key is null");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                // The timestamp starts the 500 ms wait in KeyboardTask. Each new digit pushes that
                // wait back.
                _lastInputTime = DateTime.Now;
                _lastInputValue += str;
                e.Handled = true;
            }
            else
            {
                // Arrow moves are 8 units. Alt raises this to 64 and Ctrl lowers it to 1; Ctrl
                // wins when both are held. Each move is then rescaled to the projector's real
                // resolution.
                double movePixel = 8;
                // Only one direction is set per key event, so a single arrow press moves along one
                // axis.
                double x = 0;
                double y = 0;
                if (e.KeyStates == Keyboard.GetKeyStates(System.Windows.Input.Key.Left))
                    x = -1;
                else if (e.KeyStates == Keyboard.GetKeyStates(System.Windows.Input.Key.Up))
                    y = -1;
                else if (e.KeyStates == Keyboard.GetKeyStates(System.Windows.Input.Key.Right))
                    x = 1;
                else if (e.KeyStates == Keyboard.GetKeyStates(System.Windows.Input.Key.Down))
                    y = 1;

                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))//より大きく
                {
                    movePixel = 64;
                }
                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
                {
                    movePixel = 1;
                }

                // Each selected cursor gets its own step, since cursors can lie on projectors with
                // different resolutions. Example: Ctrl gives 1 pixel, which on a 1920-wide
                // projector is 2 layout units.
                foreach (var item in _curSelectedCursors)
                {
                    _IskeyboradMove = true;
                    double dLeft = Canvas.GetLeft(item);
                    double dTop = Canvas.GetTop(item);
                    double cursorPositionX = dLeft + item.ActualWidth / 2;
                    double cursorPositionY = dTop + item.ActualHeight / 2;
                    double offsetX = JudgeKeyBoardMoveInterval(movePixel, cursorPositionX, cursorPositionY, true);
                    double offsetY = JudgeKeyBoardMoveInterval(movePixel, cursorPositionX, cursorPositionY, false);
                    MoveCursor(item, x * offsetX, y * offsetY);

                    // Each arrow step restarts the 100 ms timer, which saves positions and
                    // refreshes guides. KeyUp stops it.
                    sendCursorInfoTimer.Start();
                }
                // The timer is started only when a cursor is selected and a direction was set.
                if (_curSelectedCursors.Count > 0)
                {
                    if (x != 0 || y != 0)
                    {
                        sendCursorInfoTimer.Start();
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Set when keys have moved or changed the selected cursor. KeyUp acts only while it is
        /// true.
        /// </summary>
        private bool _IskeyboradMove = false;

        /// <summary> キーボード割り込み操作終了  </summary>
        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            // Saves the new positions of the moved cursors into the view model, stops the timer
            // and resends the guides in screen view.
            if (_IskeyboradMove == true)
            {
                foreach (var cc in _curSelectedCursors)
                {
                    var cursorIndex = cc.CusorId;
                    if (cursorIndex >= 0 && cursorIndex < _viewModel.CursorCollenction.Count)
                    {
                        var targetCursorInfoViewModel = _viewModel.CursorCollenction.First(o => o.CursorID == cursorIndex);
                        // Coordinate 0 stores camera fractions and any other value stores screen
                        // fractions. The comparison uses the enum value 0.
                        if (_viewModel.Coordinate == (int)CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera)
                        {
                            double dLeft = Canvas.GetLeft(cc);
                            double dTop = Canvas.GetTop(cc);
                            double posX = ((dLeft + cc.ActualWidth / 2) / Sketchpad.ActualWidth);
                            double posY = ((dTop + cc.ActualHeight / 2) / Sketchpad.ActualHeight);
                            targetCursorInfoViewModel.CursorPos = new IIAPoint() { X = posX, Y = posY };
                        }
                        else
                        {
                            double dLeft = Canvas.GetLeft(cc);
                            double dTop = Canvas.GetTop(cc);
                            double posX = ((dLeft + cc.ActualWidth / 2) / ScreenLayoutCanvas.ActualWidth);
                            double posY = ((dTop + cc.ActualHeight / 2) / ScreenLayoutCanvas.ActualHeight);
                            targetCursorInfoViewModel.ScreenCursorPos = new IIAPoint() { X = posX, Y = posY };
                        }
                    }
                }

                sendCursorInfoTimer.Stop();
                // Camera view has no projector guides to refresh.
                if (_viewModel.Coordinate == 1)
                {
                    var contentsAreaObj = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineObject;
                    ShowGuide(contentsAreaObj.ShowGuideType);
                }
                _IskeyboradMove = false;
            }
        }
        #endregion

        #region スケール操作関係
        /// <summary>
        /// スケールを下げる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {

            // The scale steps by 0.01 and is clamped at a lower bound of 0.1 here. The +/-
            // handlers are swapped relative to their names. The value is stored per view, camera
            // or screen.
            if (_viewModel.Scale >= 0.11)
            {
                // Example: 0.15 becomes 0.14. At 0.1 the scale stays at 0.1.
                _viewModel.Scale = _viewModel.Scale - 0.01;
            }
            else
            {
                _viewModel.Scale = 0.1;
            }
            // The new scale is saved for the active view only. Camera view and screen view keep
            // separate values.
            if (_viewModel.Coordinate == 0)
            { 
                ProjectManager.GetInstance().CameraUIInfo.Scale= _viewModel.Scale;
            }
            else
            {
                ProjectManager.GetInstance().ScreenScale = _viewModel.Scale;
            }

        }

        /// <summary>
        /// スケールを上げる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {

            // The scale goes up by 0.01 and stops at 1. Example: 0.5 becomes 0.51, and 0.995
            // becomes 1.
            if (_viewModel.Scale < 0.1)
            {
                _viewModel.Scale = 0.1;
            }
            else if (_viewModel.Scale >= 0.99)
            {
                _viewModel.Scale = 1;
            }
            else
            {
                _viewModel.Scale = _viewModel.Scale + 0.01;
            }

            if (_viewModel.Coordinate == 0)
            {
                ProjectManager.GetInstance().CameraUIInfo.Scale = _viewModel.Scale;
            }
            else
            {
                ProjectManager.GetInstance().ScreenScale = _viewModel.Scale;
            }
        }
        #endregion

        /// <summary> 画面ﾚｲｱｳﾄ更新処理  </summary>
        private void ScreenLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        #region タッチ連携
        /// <summary>
        /// 単体カーソル表示
        /// </summary>
        public void ShowSingleCursor()
        {
            IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet() { valueIdx = 0 };
        }

        /// <summary>
        /// 各プロジェクターへガイドカーソルを表示する
        /// </summary>
        /// <param name="type">ガイド種別（Clearの場合は何もしない）</param>
        public void ShowGuide(int type)
        {
            // Projectors take cursors in pages of 100. The selected cursor's ID picks the page:
            // 0-99 is 1, 100-199 is 2, and 200 or more is 3. Only that page's cursors are shown.
            int gridCount = 100;//プロジェクタ１台当たりのカーソル数
            // Builds one 100-slot cursor array per projector output and queues them all. Outputs
            // with nothing to show get all slots off, so stale guides disappear.
            int page = 1;

            if (_contentsAreaObj != null)
            {

                // A Clear guide type sends nothing. ShowGuideLine handles clearing the cursors on
                // the projectors.
                if (type == (int)Constants.ShowGuideType.Clear)
                {
                    return;
                }

                // Without a selection, page 1 (IDs 0 to 99) is shown.
                if (_curSelectedCursors.Count > 0)
                {
                    if (_curSelectedCursorIds[0] >= 200)
                    {
                        page = 3;
                    }
                    else if (_curSelectedCursorIds[0] < 100)
                    {
                        page = 1;
                    }
                    else
                    {
                        page = 2;
                    }
                }

                //出力毎に表示対象のカーソルを振り分ける
                Dictionary<string, List<CrossCursorInfo>> dicByOutput = new Dictionary<string, List<CrossCursorInfo>>();
                foreach (PjLayout pjLayout in _contentsAreaObj.PjLayoutInfo.PjLayoutList)
                {
                    foreach (string outputId in pjLayout.DevicseID)
                    {
                        int layoutNo = 0;
                        // layoutNo is the projector number for this output. A cursor goes to the
                        // output when GetProjectId places it on that same projector number.
                        IIAController.Controller.MasterDataManager.Default.GetPJLayoutByFmpOutputId(outputId, out layoutNo);
                        for (int v = 0; v < _viewModel.VerGridNum; v++)
                        {
                            for (int h = 0; h < _viewModel.HorGridNum; h++)
                            {
                                CrossCursorInfo info = new CrossCursorInfo();
                                Point point = new Point();
                                if (GetCrossCursorInfo(v, h, ref info) == 0
                                    && info.CursorID >= (page - 1) * gridCount && info.CursorID < page * gridCount
                                    && GetProjectId(info.ScreenCursorPos.X, info.ScreenCursorPos.Y, ref point, false) == layoutNo)
                                {
                                    if (dicByOutput.ContainsKey(outputId))
                                    {
                                        dicByOutput[outputId].Add(info);
                                    }
                                    else
                                    {
                                        dicByOutput[outputId] = new List<CrossCursorInfo>();
                                        dicByOutput[outputId].Add(info);
                                    }
                                }
                            }
                        }
                    }
                }

                //全出力のカーソルを非表示で初期化
                List<OutputCursorInfo> list = new List<OutputCursorInfo>();
                // The base list covers every device of every layout entry with all slots off. The
                // loop below replaces the entries that have cursors.
                foreach (PjLayout pjLayout in _contentsAreaObj.PjLayoutInfo.PjLayoutList)
                {
                    foreach (string outputId in pjLayout.DevicseID)
                    {
                        LorviZa.Controller.FmpController fmpController = LorviZa.Controller.BaseController.GetFmpControllerByOutput(outputId);
                        int fmpOutput = LorviZa.Controller.BaseController.GetFmpOutputIndex(outputId);
                        IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet() { valueIdx = 0 };

                        IIACameraLinkCursor[] cursors = new IIACameraLinkCursor[gridCount];
                        for (int i = 0; i < gridCount; i++)
                        {
                            cursors[i].isOnOff = 0;
                            cursors[i].gridNo = (byte)i;
                        }
                        OutputCursorInfo outputCursor = new OutputCursorInfo();
                        outputCursor.deviceController = fmpController;
                        outputCursor.outputIndex = fmpOutput;
                        outputCursor.valueSet = valueSet;
                        outputCursor.cursors = cursors;
                        outputCursor.num = (uint)gridCount;
                        list.Add(outputCursor);
                    }
                }

                //表示対象のカーソルがある出力を上書きする
                foreach (var pair in dicByOutput)
                {
                    LorviZa.Controller.FmpController fmpController = LorviZa.Controller.BaseController.GetFmpControllerByOutput(pair.Key);

                    IIACameraLinkCursor[] cursor = new IIACameraLinkCursor[gridCount];
                    for (int i = 0; i < gridCount; i++)
                    {
                        cursor[i].isOnOff = 0;
                        // Grid numbers in the overriding arrays start at 1, unlike the 0-based
                        // fill above. The last slot wraps to 0 because of the modulo 100.
                        cursor[i].gridNo = (byte)(i + 1);
                    }
                    foreach (var cursorItem in pair.Value)
                    {
                        // The slot is the ID modulo 100. Example: ID 105 on page 2 uses slot 5 and
                        // is given grid number 6.
                        int gridNo = cursorItem.CursorID % gridCount;
                        cursor[gridNo].isOnOff = 1;
                        cursor[gridNo].gridNo = (byte)((gridNo + 1) % gridCount);

                        Point point = new Point();
                        // The projector is looked up again with blnRealPos true, so the sent
                        // position is scaled for a projector spanning several rows.
                        int pjId = GetProjectId(cursorItem.ScreenCursorPos.X, cursorItem.ScreenCursorPos.Y, ref point, true);
                        IIAPoint pjPoint = RotationScreenConvertToPjPosition(new IIAPoint() { X = point.X, Y = point.Y }, pjId);
                        // Negative converted values become large numbers when cast to uint.
                        cursor[gridNo].positionX = (uint)pjPoint.X;
                        cursor[gridNo].positionY = (uint)pjPoint.Y;

                        if (page == 1)//黄色
                        {
                            cursor[gridNo].colorR = 0xFF;
                            cursor[gridNo].colorG = 0xFF;
                            cursor[gridNo].colorB = 0x00;
                        }
                        else if (page == 2)//水色
                        {
                            cursor[gridNo].colorR = 0x00;
                            cursor[gridNo].colorG = 0xFF;
                            cursor[gridNo].colorB = 0xFF;
                        }
                        else//マゼンタ
                        {
                            cursor[gridNo].colorR = 0xFF;
                            cursor[gridNo].colorG = 0x00;
                            cursor[gridNo].colorB = 0xFF;
                        }
                        // A selected cursor is always shown white, overriding the page color.
                        if (_curSelectedCursorIds.Contains(cursorItem.CursorID))
                        {//選択中のカーソルは白
                            cursor[gridNo].colorR = 0xFF;
                            cursor[gridNo].colorG = 0xFF;
                            cursor[gridNo].colorB = 0xFF;
                        }
                    }

                    int fmpOutput = LorviZa.Controller.BaseController.GetFmpOutputIndex(pair.Key);

                    IIAPjCmdValueSet valueSet1 = new IIAPjCmdValueSet() { valueIdx = 0 };

                    OutputCursorInfo outputCursor = new OutputCursorInfo();
                    outputCursor.deviceController = fmpController;
                    outputCursor.outputIndex = fmpOutput;
                    outputCursor.valueSet = valueSet1;
                    outputCursor.cursors = cursor;
                    outputCursor.num = (uint)gridCount;
                    // An output is replaced by matching both its controller and its output index.
                    // Every output not replaced keeps its all-off cursor array.
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].outputIndex == outputCursor.outputIndex
                            && (list[i].deviceController == outputCursor.deviceController))
                        {
                            list[i] = outputCursor;
                            break;
                        }
                    }
                }
                // The list is queued for FmpCursorTaskProcessor rather than sent directly, so a
                // fast drag can produce many queued updates.
                FmpCursorTaskProcessor.EnqueueData(list);

            }
        }
        /// <summary>
        /// 各プロジェクターのパネル外枠表示を切り替える
        /// </summary>
        public void ShowGuideLine(int type)
        {
            // Turns the outer panel frame on or off on every device of every projector, and clears
            // projector cursors when the type is Clear.
            if (_contentsAreaObj != null)
            {
                foreach (PjLayout pjLayout in _contentsAreaObj.PjLayoutInfo.PjLayoutList)
                {
                    foreach (var pjdevice in pjLayout.DevicseID)
                    {
                        LorviZa.Controller.FmpController fmpController = LorviZa.Controller.BaseController.GetFmpControllerByOutput(pjdevice);
                        int fmpPanelIndex = LorviZa.Controller.BaseController.GetFmpOutputIndex(pjdevice);
                        IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                        if (type == (int)Constants.ShowGuideType.Wall)
                        {
                            valueSet.valueIdx = 1;
                        }
                        else
                        {
                            valueSet.valueIdx = 0;
                        }
                        // The frame is on only for the Wall guide type. Every other type turns it
                        // off.
                        fmpController.SetPanelOuterFrameCameraLink(fmpPanelIndex, valueSet);
                    }
                }

                if (type == (int)Constants.ShowGuideType.Clear)
                {
                    // Clearing also removes guide cursors, so Clear leaves nothing on the
                    // projectors.
                    ClearCursorOfFmp();
                }
            }
        }
        #endregion

        /// <summary>
        /// 画面レイアウトモードのカーソルを初期化します。
        /// </summary>
        private void ClearCursorOfFmp()
        {
            // Sends an all-off cursor array straight to each output, then clears the queued cursor
            // state in FmpCursorTaskProcessor.
            if (_contentsAreaObj != null)
            {
                uint gridCount = 100;
                foreach (PjLayout pjLayout in _contentsAreaObj.PjLayoutInfo.PjLayoutList)
                {
                    foreach (var pjdevice in pjLayout.DevicseID)
                    {
                        LorviZa.Controller.FmpController fmpController = LorviZa.Controller.BaseController.GetFmpControllerByOutput(pjdevice);
                        int fmpPanelIndex = LorviZa.Controller.BaseController.GetFmpOutputIndex(pjdevice);
                        IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet() { valueIdx = 0 };
                        IIACameraLinkCursor[] cursor = new IIACameraLinkCursor[gridCount];
                        for (int i = 0; i < gridCount; i++)
                        {
                            cursor[i].isOnOff = 0;
                            cursor[i].gridNo = (byte)i;
                        }
                        fmpController.SetDispCursorCameraLink(fmpPanelIndex, valueSet, cursor, gridCount);
                    }
                }
                FmpCursorTaskProcessor.ClearAllCursor();
            }
        }

        /// <summary> 変換前のままの画面レイアウト画面を初回から非表示  </summary>
        private void HideFirstEnterCanvas()
        {
            // The screen canvas keeps its state. Only the camera canvas is hidden.
            Sketchpad.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 画面遷移時のガイド表示切り替え
        /// </summary>
        /// <param name="strFlag">ガイドを表示するかのフラグ</param>
        private void selectPageChgAct(string strFlag)
        {
            // The guide commands run under a progress dialog. "True" turns on the frame and
            // cursors for the stored guide type, and anything else that parses turns everything
            // off.
            LorviZa.Views.Windows.ProgressBarWindow.ShowDialog(null, () =>
            {
                if (bool.Parse(strFlag))
                {            
                    ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
                    ShowGuideLine(contentsAreaObj.ShowGuideType);
                    ShowGuide(contentsAreaObj.ShowGuideType);
                }
                else
                {
                    ShowGuideLine((int)Constants.ShowGuideType.Clear);
                }
            }, "", "");
        }

        /// <summary>テンキー入力によるカーソルID指定の監視処理
        /// </summary>
        private void KeyboardTask()
        {
            // Polls every 100 ms until the page unloads. Once digits have been idle for more than
            // 500 ms, it selects the cursor with that 1-based number.
            while (!cancelTokenSource.IsCancellationRequested)
            {
                if (_lastInputTime != DateTime.MinValue)
                {
                    // A number typed within 500 ms of the previous key accumulates. After a 500 ms
                    // pause the 1-based number selects that cursor. Example: typing 1 then 2
                    // quickly selects ID 11.
                    if ((DateTime.Now - _lastInputTime).TotalMilliseconds > _maxGaptime && !string.IsNullOrEmpty(_lastInputValue))
                    {
                        try
                        {
                            // int.Parse throws on input such as an overlong digit string. The
                            // catch swallows that, and the buffer is cleared either way.
                            int selectindex = int.Parse(_lastInputValue);
                            // This runs on a background task, so selection is marshalled back to
                            // the UI thread.
                            base.Dispatcher.BeginInvoke(delegate ()
                            {
                                SelectCursorById(selectindex - 1);
                            });
                        }
                        catch (Exception)
                        {
                        }

                        _lastInputValue = string.Empty;
                    }
                }
                // The 100 ms poll means a selection happens between 500 and about 600 ms after the
                // last digit.
                Thread.Sleep(100);
            }
        }

        /// <summary> ページの開始 </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            //キーボード入力を行うスレッド
            cancelTokenSource = new CancellationTokenSource();
            // The polling task runs until Page_Unloaded cancels it. A second Loaded event replaces
            // the token source without cancelling the old one.
            Task.Factory.StartNew(KeyboardTask, cancelTokenSource.Token);
        }

        /// <summary> ページの終了 </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            //キーボード入力を行うスレッド終了
            cancelTokenSource.Cancel();
            // Stops the cursor queue processor when the page unloads.
            FmpCursorTaskProcessor.StopProcessing();
        }

        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Shift with the mouse wheel scrolls horizontally. Example: one notch of 120 moves 24
            // units.
            if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift))
            {
                double moveLine = e.Delta / 5;
                moveLine = mainsv.HorizontalOffset - moveLine;
                mainsv.ScrollToHorizontalOffset(moveLine);
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);//縦位置の固定
            }
        }

        /// <summary>
        /// 画面-カメラ間のカーソル位置演算
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="camid"></param>
        /// <returns></returns>
        public int CalcScreenOrCameraCursor(CoordinatePositionConverterType mode, int camid)
        {
            // Converts cursor positions in the given direction through geoinfo.txt and cursor.json
            // and updates the view model. It shows a dialog for any failure and returns the last
            // result.
            int result = (int)Result.PANA_IIA_OK;

            // ファイルを取得する
            string path = ProjectManager.GetInstance().GetWorkspace();
            path += "\\" + _objectId;
            // コンテンツエリアオブジェクトを取得する
            ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);

            // CurrentCamId is set first, because analyseCursorInfoJson uses it to choose between
            // duplicate entries for a cursor.
            _viewModel.CurrentCamId = camid;
            switch (mode)
            {
                case CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera:
                    //位置情報出力
                    result = OutputGeoIniFile(1);

                    //カーソル位置交換処理（画面→カメラ）
                    result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 4);
                    // On failure nothing in the view model changes and the dialog below reports
                    // the code.
                    if (result != (int)Result.PANA_IIA_OK) break;

                    // カーソルファイルを取得する
                    string scfileName = path + "\\Cursor\\cursor.json";
                    List<CursorInfoJson> cursorInfoList = analyseCursorInfoJson(scfileName);

                    foreach (LorviZa.ViewModels.Contents.CrossCursorInfo item in _viewModel.CursorCollenction)
                    {
                        foreach (CursorInfoJson info in cursorInfoList)
                        {
                            if (info.cursor_index == item.CursorID)
                            {
                                item.CameraId = info.cam;

                                CameraObject cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentsAreaObj.CamLayoutInfo.CamLayoutList[info.cam].CameraID);
                                double imageWidth = cameraObject.SettingInfo.ImageWidth;
                                double imageHeight = cameraObject.SettingInfo.ImageHeight;

                                item.CursorPos = new IIAPoint() { X = info.cursor.X / imageWidth, Y = info.cursor.Y / imageHeight };
                                break;
                            }
                        }
                    }
                    break;
                // Camera to screen updates only ScreenCursorPos and the grid cell of matching
                // cursors. Camera positions are kept.
                case CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToScreen:
                    //位置情報出力
                    result = OutputGeoIniFile(0);

                    //カーソル位置交換処理（カメラ→画面）
                    result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 3);
                    if (result != (int)Result.PANA_IIA_OK) break;

                    // カーソルファイルを取得する
                    string csfileName = path + "\\Cursor\\cursor.json";
                    List<CursorInfoJson> csInfoList = analyseCursorInfoJson(csfileName);

                    foreach (CrossCursorInfo item in _viewModel.CursorCollenction)
                    {
                        foreach (CursorInfoJson info in csInfoList)
                        {
                            if (info.cursor_index == item.CursorID)
                            {
                                IIAPoint screenPoint = new IIAPoint();
                                ConvertPjPoint2Screen(info.pj, new IIAPoint() { X = info.cursor.X, Y = info.cursor.Y }, ref screenPoint);
                                item.PosX = info.cursor_index % _viewModel.HorGridNum;
                                item.PosY = info.cursor_index / _viewModel.HorGridNum;
                                item.ScreenCursorPos = screenPoint;
                                break;
                            }
                        }
                    }
                    break;
                // Two conversions run in sequence, camera to camera and then camera to screen. The
                // second runs even if the first fails, and the returned result comes from the
                // second.
                case CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToCamera:
                    //位置情報出力
                    result = OutputGeoIniFile(0);

                    //カーソル位置交換処理（カメラ→カメラ）
                    result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 5);
                    if (result == (int)Result.PANA_IIA_OK)
                    {
                        // カーソルファイルを取得する
                        string cmserfileName = path + "\\Cursor\\cursor.json";
                        List<CursorInfoJson> cmsInfoList = analyseCursorInfoJson(cmserfileName);

                        foreach (CursorInfoJson info in cmsInfoList)
                        {
                            foreach (CrossCursorInfo item in _viewModel.CursorCollenction)
                            {
                                if (item.CursorID == info.cursor_index)
                                {
                                    item.CameraId = info.cam;

                                    CameraObject cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentsAreaObj.CamLayoutInfo.CamLayoutList[info.cam].CameraID);
                                    double imageWidth = cameraObject.SettingInfo.ImageWidth;
                                    double imageHeight = cameraObject.SettingInfo.ImageHeight;

                                    item.CursorPos = new IIAPoint() { X = info.cursor.X / imageWidth, Y = info.cursor.Y / imageHeight };
                                }
                            }
                        }
                    }

                    //カーソル位置交換処理（カメラ→画面）
                    result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 3);
                    if (result == (int)Result.PANA_IIA_OK)
                    {
                        // カーソルファイルを取得する
                        string ccsfileName = path + "\\Cursor\\cursor.json";
                        List<CursorInfoJson> ccsInfoList = analyseCursorInfoJson(ccsfileName);

                        foreach (CrossCursorInfo item in _viewModel.CursorCollenction)
                        {
                            foreach (CursorInfoJson info in ccsInfoList)
                            {
                                if (info.cursor_index == item.CursorID)
                                {
                                    IIAPoint screenPoint = new IIAPoint();
                                    ConvertPjPoint2Screen(info.pj, new IIAPoint() { X = info.cursor.X, Y = info.cursor.Y }, ref screenPoint);
                                    item.PosX = info.cursor_index % _viewModel.HorGridNum;
                                    item.PosY = info.cursor_index / _viewModel.HorGridNum;
                                    item.ScreenCursorPos = screenPoint;
                                    break;
                                }
                            }
                        }
                    }
                    break;
                // Stitched image to camera is converted first. geoinfo.txt is then written again
                // from the updated camera positions before the camera-to-screen step, so screen
                // positions follow the new camera positions.
                case CoordinatePositionConverterType.CoordinatePositionConverterType_StitchedImgToCamera:

                    //位置情報出力
                    result = OutputGeoIniFile(2);

                    //カーソル位置交換処理（合成画像→カメラ）
                    result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 1);
                    if (result == (int)Result.PANA_IIA_OK)
                    {
                        // カーソルファイルを取得する
                        string ciimfileName = path + "\\Cursor\\cursor.json";
                        List<CursorInfoJson> ciimInfoList = analyseCursorInfoJson(ciimfileName);

                        foreach (CursorInfoJson info in ciimInfoList)
                        {
                            foreach (CrossCursorInfo item in _viewModel.CursorCollenction)
                            {
                                if (item.CursorID == info.cursor_index)
                                {
                                    item.CameraId = info.cam;

                                    CameraObject cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contentsAreaObj.CamLayoutInfo.CamLayoutList[info.cam].CameraID);
                                    double imageWidth = cameraObject.SettingInfo.ImageWidth;
                                    double imageHeight = cameraObject.SettingInfo.ImageHeight;

                                    item.CursorPos = new IIAPoint() { X = info.cursor.X / imageWidth, Y = info.cursor.Y / imageHeight };
                                }
                            }
                        }
                    }

                    //位置情報出力
                    result = OutputGeoIniFile(0);

                    //カーソル位置交換処理（カメラ→画面）
                    result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 3);
                    if (result == (int)Result.PANA_IIA_OK)
                    {
                        // カーソルファイルを取得する
                        string cisfileName = path + "\\Cursor\\cursor.json";
                        List<CursorInfoJson> cisInfoList = analyseCursorInfoJson(cisfileName);

                        foreach (CrossCursorInfo item in _viewModel.CursorCollenction)
                        {
                            foreach (CursorInfoJson info in cisInfoList)
                            {
                                if (info.cursor_index == item.CursorID)
                                {
                                    IIAPoint screenPoint = new IIAPoint();
                                    ConvertPjPoint2Screen(info.pj, new IIAPoint() { X = info.cursor.X, Y = info.cursor.Y }, ref screenPoint);
                                    item.PosX = info.cursor_index % _viewModel.HorGridNum;
                                    item.PosY = info.cursor_index / _viewModel.HorGridNum;
                                    item.ScreenCursorPos = screenPoint;
                                    break;
                                }
                            }
                        }
                    }
                    break;
                // Stitched image goes straight to screen positions in a single conversion.
                case CoordinatePositionConverterType.CoordinatePositionConverterType_StitchedImgToScreen:

                    //位置情報出力
                    result = OutputGeoIniFile(2);

                    //カーソル位置交換処理（合成画像→画面）
                    result = _autoGeoBlendController.ChangeCursorCoordination(this._objectId, 2);
                    if (result != (int)Result.PANA_IIA_OK) break;

                    // カーソルファイルを取得する
                    string sisfileName = path + "\\Cursor\\cursor.json";
                    List<CursorInfoJson> sisChangeInfoList = analyseCursorInfoJson(sisfileName);

                    foreach (CrossCursorInfo item in _viewModel.CursorCollenction)
                    {
                        foreach (CursorInfoJson info in sisChangeInfoList)
                        {
                            if (info.cursor_index == item.CursorID)
                            {
                                IIAPoint screenPoint = new IIAPoint();
                                ConvertPjPoint2Screen(info.pj, new IIAPoint() { X = info.cursor.X, Y = info.cursor.Y }, ref screenPoint);
                                item.PosX = info.cursor_index % _viewModel.HorGridNum;
                                item.PosY = info.cursor_index / _viewModel.HorGridNum;
                                item.ScreenCursorPos = screenPoint;
                                break;
                            }
                        }
                    }
                    break;
            }
            // Success shows nothing. Every other code goes through the same dialog mapping as the
            // other conversion methods.
            switch (result)
            {
                case (int)Result.PANA_IIA_OK:
                    break;
                case (int)Result.RESULT_NG_000:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode, "", "");
                    break;
                case (int)Result.RESULT_NG_002:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode, "", "");
                    break;
                case (int)Result.RESULT_NG_004:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode, "", "");
                    break;
                case (int)Result.RESULT_NG_005:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode, "", "");
                    break;
                case (int)Result.RESULT_NG_006:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode, "", "");
                    break;
                case (int)Result.RESULT_NG_100:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode, "", "");
                    break;
                case (int)Result.RESULT_NG_10:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode, "", "");
                    break;
                case (int)Result.RESULT_NG_200_10:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode, "", "");
                    break;

                default:
                    MessageBoxWindow.ShowDialog(null,MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "", "", "");
                    break;
            }
            return result;
        }

        #region ドラッグ選択

        private void gridCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press that already started a cursor drag is ignored, so this handler runs only for
            // presses on empty canvas.
            if (_cursorActMode != CursorActionMode.CursorActionMode_NONE)
            {
                return;
            }
            _cursorActMode = CursorActionMode.CursorActionMode_MultiSelect;
            // The position is relative to the canvas that received the press, which is the same
            // space the cursors are placed in.
            System.Windows.Point pointStart = e.GetPosition((UIElement)sender);
            Grid_MouseLeftButtonDown(pointStart);
            ((UIElement)sender).CaptureMouse();
        }

        private void Grid_MouseLeftButtonDown(System.Windows.Point endPoint)
        {
            // The current selection is copied without duplicates. Mouse-up compares the new
            // selection with this copy.
            _selectedCursorIds = new List<int>();
            _multiCurSelectedCursorIds = new List<int>();
            for (int i = 0; i < _curSelectedCursorIds.Count; i++)
            {
                if (!_multiCurSelectedCursorIds.Contains(_curSelectedCursorIds[i]))
                {
                    _multiCurSelectedCursorIds.Add(_curSelectedCursorIds[i]);
                    _selectedCursorIds.Add(_curSelectedCursorIds[i]);
                }
            }

            mouseDownPoint = endPoint;

            //選択枠をリセット
            selectArea_Projector.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
            selectArea_Projector.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
            selectArea_Projector.Width = 0;
            selectArea_Projector.Height = 0;

            selectArea_Camera.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
            selectArea_Camera.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
            selectArea_Camera.Width = 0;
            selectArea_Camera.Height = 0;
        }

        private void gridCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (_cursorActMode != CursorActionMode.CursorActionMode_MultiSelect)
            {
                return;
            }


            List<CrossCursorUserControl> list = new List<CrossCursorUserControl>();
            List<int> listId = new List<int>();
            System.Windows.Point point = e.GetPosition((UIElement)sender);
            // The offsets are truncated to whole units. Example: press at (100, 100) and pointer
            // at (40, 160) give a rectangle with left 40, top 100 and size 60×60.
            int v = (int)(point.X - mouseDownPoint.X);
            int v2 = (int)(point.Y - mouseDownPoint.Y);
            double v3 = 0;
            double v4 = 0;
            if (v > 0)
            {
                v3 = (double)mouseDownPoint.X;
            }
            else
            {
                v3 = (double)point.X;
            }
            selectArea_Projector.SetValue(Canvas.LeftProperty, v3);
            selectArea_Camera.SetValue(Canvas.LeftProperty, v3);

            if (v2 > 0)
            {
                v4 = (double)mouseDownPoint.Y;
            }
            else
            {
                v4 = (double)point.Y;
            }
            selectArea_Projector.SetValue(Canvas.TopProperty, v4);
            selectArea_Camera.SetValue(Canvas.TopProperty, v4);

            selectArea_Projector.Width = Math.Abs(v);
            selectArea_Projector.Height = Math.Abs(v2);
            selectArea_Camera.Width = Math.Abs(v);
            selectArea_Camera.Height = Math.Abs(v2);


            // The rectangle is normalized so dragging in any direction selects the area between
            // the two points.
            Rect rect = new Rect((double)v3, (double)v4, Math.Abs(v), Math.Abs(v2));
            // The hit test uses the cursor center, computed from the current scale.
            double size = 17 / _viewModel.Scale;
            if (_viewModel.Coordinate == (int)CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera)
            {
                List<CrossCursorUserControl> ctrllist = new List<CrossCursorUserControl>();
                foreach (CrossCursorUserControl item in _cameraLayoutCursorList)
                {
                    // This uses the computed size rather than ActualWidth, so hit-testing matches
                    // cursors laid out at the current scale.
                    double curLeft = Canvas.GetLeft(item) + size * 3 / 2;//カーソル中央に合わせる
                    double curTop = Canvas.GetTop(item) + size * 3 / 2;//カーソル中央に合わせる
                    if (rect.Contains(new Point(curLeft, curTop)))
                    {
                        ctrllist.Add(item);
                        list.Add(item);
                        listId.Add(item.CusorId);
                    }
                }
                // Colours change only when the rectangle holds at least one cursor, so an empty
                // rectangle keeps the old highlight.
                if (ctrllist.Count > 0)
                {
                    foreach (CrossCursorUserControl item in _cameraLayoutCursorList)
                    {
                        {
                            if (ctrllist.Contains(item))
                            {
                                item.CursorColor = Brushes.Red;
                                item.FontSize = 17 / _viewModel.Scale;
                                item.Foreground = Brushes.Red;
                                continue;
                            }
                            else
                            {
                                item.CursorColor = Brushes.Gold;
                                item.FontSize = 17 / _viewModel.Scale;
                                item.Foreground = Brushes.Gold;
                            }
                        }
                    }
                }
            }
            else
            {
                List<CrossCursorUserControl> ctrllist = new List<CrossCursorUserControl>();
                foreach (CrossCursorUserControl item in _screenLayoutCursorList)
                {
                    double curLeft = Canvas.GetLeft(item) + size * 3 / 2;//カーソル中央に合わせる
                    double curTop = Canvas.GetTop(item) + size * 3 / 2;//カーソル中央に合わせる
                    if (rect.Contains(new Point(curLeft, curTop)))
                    {
                        ctrllist.Add(item);
                        list.Add(item);
                        listId.Add(item.CusorId);
                    }
                }
                if (ctrllist.Count > 0)
                {
                    foreach (CrossCursorUserControl item in _screenLayoutCursorList)
                    {
                        {
                            if (ctrllist.Contains(item))
                            {
                                item.CursorColor = Brushes.White;
                                item.FontSize = 17 / _viewModel.Scale;
                                item.Foreground = Brushes.White;
                                continue;
                            }
                            else
                            {
                                item.CursorColor = Brushes.Gold;
                                item.FontSize = 17 / _viewModel.Scale;
                                item.Foreground = Brushes.Gold;
                            }
                        }
                    }
                }
            }

            // An empty rectangle leaves the previous selection in place.
            if (list.Count > 0)
            {
                // The selection updates while the pointer moves, so keyboard moves and guides use
                // it as soon as the drag ends.
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                _curSelectedCursors = list;
                _curSelectedCursorIds = listId;
            }
        }

        /// <summary>
        /// Ends a rubber-band selection. It hides the rectangles, resends guides, records whether
        /// the selection changed and returns focus to the screen canvas.
        /// </summary>
        private void gridCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_cursorActMode != CursorActionMode.CursorActionMode_MultiSelect)
            {
                return;
            }

            _cursorActMode = CursorActionMode.CursorActionMode_NONE;
            selectArea_Projector.Width = 0;
            selectArea_Projector.Height = 0;
            selectArea_Camera.Width = 0;
            selectArea_Camera.Height = 0;

            var contentsAreaObj = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineObject;
            // Guides are resent whichever view is active.
            ShowGuide(contentsAreaObj.ShowGuideType);

            //選択前と選択後のカーソルが異なる場合、複数選択移動フラグを立てる
            if (_curSelectedCursorIds.Count != 0)
            {
                // Example: before {1, 2} and after {1, 2, 3} give an intersection of 2, which is
                // fewer than 3, so the multi-select flag is set.
                List<int> different = _curSelectedCursorIds.Intersect(_multiCurSelectedCursorIds).ToList<int>();
                // Any difference between the selections before and after the drag marks a
                // multi-select move. The next press on a selected cursor then does not set
                // isNotMoveChanged.
                if (different.Count == 0 || different.Count < _curSelectedCursorIds.Count || different.Count != _multiCurSelectedCursorIds.Count || _curSelectedCursorIds.Count != _multiCurSelectedCursorIds.Count)
                {
                    isMultiSelectMove = true;
                }
            }

            ScreenLayoutCanvas.SetValue(Selector.IsSelectedProperty, true);
            // Focus moves to the screen canvas after a rectangle selection.
            ScreenLayoutCanvas.Focus();
            ((UIElement)sender).ReleaseMouseCapture();
        }
        #endregion
        #region ショートカットキー
        //Undoボタンのクリック処理
        private void OnUndoBtnClick(object sender, RoutedEventArgs e)
        {
            // Undo and redo go through the shared undo utility.
            UndoUtils.Undo();
        }
        //Redoボタンのクリック処理
        private void OnRedoBtnClick(object sender, RoutedEventArgs e)
        {
            UndoUtils.Redo();
        }
        #endregion


        #region マップ対応
        private void CalcCursorMapping()
        {
            // Builds a flat grid mesh with one vertex per cursor and two triangles per grid cell,
            // so the content image can be warped to follow the cursors.
            if (string.IsNullOrEmpty(this._objectId)) { return; }

            // コンテンツエリアオブジェクトを取得する
            ContentsOutlineObject contentsAreaObj = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as ContentsOutlineObject;
            if (contentsAreaObj == null) { return; }

            // The mesh canvas takes the camera canvas size, so the fractions drawCursor computes
            // line up with the cursors.
            ViewFImgCanvas.Width = Sketchpad.Width;
            ViewFImgCanvas.Height = Sketchpad.Height;

            Point3DCollection pointPosCollection = new Point3DCollection();
            PointCollection pointtexCoordinatesCollection = new System.Windows.Media.PointCollection();
            System.Windows.Media.Int32Collection triangleIndicesCollection = new System.Windows.Media.Int32Collection();
            for (int iVertical = 0; iVertical < _viewModel.VerGridNum; iVertical++)
            {
                for (int iHorizontal = 0; iHorizontal < _viewModel.HorGridNum; iHorizontal++)
                {
                    pointPosCollection.Add(new Point3D() { }); // ダミー
                    // Texture coordinates spread the image evenly across the cursor grid. The
                    // vertex positions are filled by drawCursor from where the cursors sit.
                    pointtexCoordinatesCollection.Add(new System.Windows.Point((double)(1.0 / (_viewModel.HorGridNum - 1) * iHorizontal), (1.0 / (_viewModel.VerGridNum - 1) * iVertical)));


                    // Example with 3 across: cell (0, 0) uses vertices 0, 1, 3 and 4, giving
                    // triangles 0-3-1 and 1-3-4.
                    if ((iVertical < _viewModel.VerGridNum - 1) && (iHorizontal < _viewModel.HorGridNum - 1))
                    {
                        // 3---4
                        // | / |
                        // 1---2
                        int i1 = iVertical * _viewModel.HorGridNum + iHorizontal;
                        int i2 = i1 + 1;
                        int i3 = (iVertical + 1) * _viewModel.HorGridNum + iHorizontal;
                        int i4 = i3 + 1;
                        triangleIndicesCollection.Add(i1);
                        triangleIndicesCollection.Add(i3);
                        triangleIndicesCollection.Add(i2);
                        triangleIndicesCollection.Add(i2);
                        triangleIndicesCollection.Add(i3);
                        triangleIndicesCollection.Add(i4);
                    }
                }
            }
            // The collections are assigned together so vertex count, texture coordinates and
            // indices stay consistent.
            ViewFImgControl.Positions = pointPosCollection;
            ViewFImgControl.TextureCoordinates = pointtexCoordinatesCollection;
            ViewFImgControl.TriangleIndices = triangleIndicesCollection;
        }
        private void changeImage_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user pick an image file for the content-image overlay in camera view.
            System.Windows.Forms.OpenFileDialog ofd = null; // DPI対策でusingの代替手段を実施
            try
            {
                ofd = new System.Windows.Forms.OpenFileDialog();
                ofd.Title = "Select Image File";
                ofd.Filter = "ImageFile (*.jpg; *.jpeg; *.png; *.bmp)|*.jpg;*.jpeg;*.png;*.bmp|AllFile (*.*)|*.*";
                ofd.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
                if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string imagePath = ofd.FileName;
                    // 画像の表示
                    System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = new Uri(imagePath);
                    // OnLoad reads the file fully at load time, so the image file is not kept
                    // open.
                    bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    // The new image replaces the brush source. If the load throws, the exception
                    // is caught and ignored, and the previous image stays.
                    ForegroundBrush.ImageSource = bitmapImage;
                }
            }
            catch
            {
            }
            finally
            {
                if (ofd != null)
                {
                    // The dialog is disposed in finally whether or not an image was chosen.
                    ofd.Dispose();
                    ofd = null;
                }
            }
        }
        #endregion

    }
}
