using System;
using Wpf.Ui.Controls;
using IIAController.Controller;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using LorviZa.Controls;
using Size = System.Windows.Size;
using Line = System.Windows.Shapes.Line;
using PointF = System.Drawing.PointF;
using System.ComponentModel.DataAnnotations;
using Point = System.Windows.Point;
using System.Windows.Controls.Primitives;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// ProjectorContentsCursorPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectorContentsCursorPanel : Page
    {
        /// <summary>
        /// Created in the constructor and bound as DataContext. It carries the cursor model and its
        /// backup, the grid counts, Scale, CurrentCamId and Coordinate. Most methods take the
        /// Sketchpad path when Coordinate is 0 and the ScreenLayoutCanvas path otherwise.
        /// </summary>
        private LorviZa.ViewModels.Contents.ProjectorContentsCursorPanelViewModel _viewModel;
        /// <summary>
        /// Key of the ContentsOutlineObject in MasterDataManager. Most methods fetch the object
        /// again by this id rather than using a stored copy, so SetObjectId must have set it before
        /// they run.
        /// </summary>
        private string _objectId = "";
        /// <summary>
        /// Performs the library cursor conversion (ChangeCursorCoordination) and the grid-index and
        /// coordinate translations that map between this page's row-major order and the library's
        /// orientation-dependent order.
        /// </summary>
        private AutoGeoEdgeblendingController _autoGeoBlendController = new AutoGeoEdgeblendingController();
        /// <summary>
        /// Copy of the layout object taken in SetObjectId. ShowGuide, ShowGuideLine,
        /// ClearCursorOfProjector and analyseCursorInfoJson read this copy and return early or log
        /// when it is null, while other methods look the object up again by _objectId.
        /// </summary>
        private ContentsOutlineObject _contentsAreaObj;
        /// <summary>
        /// Cursor controls currently on Sketchpad, rebuilt by drawCameraCursor. Keyboard stepping,
        /// rubber-band selection and recolouring in the camera view work on this list.
        /// </summary>
        private List<CrossCursorUserControl> _cameraLayoutCursorList = new List<CrossCursorUserControl>();
        /// <summary>
        /// Cursor controls currently on ScreenLayoutCanvas, rebuilt by drawScreenCursor and used
        /// the same way as the camera list when Coordinate is 1.
        /// </summary>
        private List<CrossCursorUserControl> _screenLayoutCursorList = new List<CrossCursorUserControl>();
        /// <summary>
        /// Grid cell (row, column, rowSpan) of each projector index, built by InitPjLayoutData and
        /// rebuilt by ShowScreenLayout. GetProjectId, JudgePointInPj, ConvertPjPoint2Screen and the
        /// key-step scaling look projectors up here by index, so a stale table gives stale hit
        /// tests.
        /// </summary>
        private List<PjLocation> _pjLocationInfos;
        /// <summary>
        /// Set by arrow-key moves and by Tab stepping and cleared by shift-scroll and digit keys.
        /// KeyUp writes control positions back to the model and refreshes guides only while it is
        /// set, then clears it.
        /// </summary>
        private bool _IskeyboradMove = false;
        /// <summary>
        /// Created in Page_Loaded and cancelled in Page_Unloaded. KeyboardTask polls it to know
        /// when to stop.
        /// </summary>
        private CancellationTokenSource cancelTokenSource;
        /// <summary>
        /// Projector list and grid extents from createPjLayoutJson. max_horizontial and
        /// max_vertical size the screen canvas, and pjInfoList drives hit tests and key-step
        /// scaling.
        /// </summary>
        private PjLayoutJson _pjLayoutJsonData = new PjLayoutJson();
        /// <summary>
        /// Selected controls, kept in step with the id list below. Redraws rebuild this list from
        /// the ids because the controls themselves are replaced on every redraw.
        /// </summary>
        private List<CrossCursorUserControl> _curSelectedCursors = new List<CrossCursorUserControl>();
        /// <summary>
        /// Ids of the selected cursors. They survive redraws, and ShowGuide uses the first id to
        /// pick the band of cursors sent to the projectors.
        /// </summary>
        private List<int> _curSelectedCursorIds = new List<int>();
        /// <summary>
        /// Pause that KeyboardTask waits for after the last digit key before it commits the buffer.
        /// Typing 1 then 2 within this gap selects cursor 12, while a longer pause between them
        /// selects 1 and then 2.
        /// </summary>
        private double _maxGaptime = 500; // [ms]
        /// <summary>
        /// Full screen canvas size including both margins, stored when the canvas is sized.
        /// GetProjectId subtracts the margins from it to turn normalised positions into layout
        /// units.
        /// </summary>
        private double _screenLayoutWidth;
        private double _screenLayoutHeight;
        private double sketchpadWidth;
        private double sketchpadHeight;
        /// <summary>
        /// Time of the last digit key. MinValue until the first digit, which keeps KeyboardTask
        /// idle. It is not reset after a commit, so later polls only clear an already empty buffer.
        /// </summary>
        private DateTime _lastInputTime = DateTime.MinValue; // 記録用変数
        /// <summary>
        /// Digits typed so far, appended by the key handler and parsed and emptied by KeyboardTask.
        /// </summary>
        private string _lastInputValue = string.Empty; // 記録用変数
        /// <summary>
        /// Layout units per projector tile, not the projector's own resolution, which
        /// GetPjResolution supplies. SetObjectId and ShowScreenLayout swap the two values to 2160
        /// by 3840 for portrait orientations.
        /// </summary>
        private double _pjDefaultWidth = 3840;
        private double _pjDefaultHeight = 2160;
        /// <summary>
        /// When false, every mouse and key handler returns at once, so cursors cannot be edited.
        /// SetCursorSettingMode sets it, and SetObjectId turns it on.
        /// </summary>
        private bool _isCursorSettingMode = true;
        /// <summary>
        /// Canvas units left empty around the projector grid on every side. Every conversion
        /// between canvas positions and normalised screen positions adds or subtracts it.
        /// </summary>
        private int _marginWidth = 100;
        /// <summary>
        /// Gates rubber-band selection. When false the selection rectangle is neither added to the
        /// sketchpad nor resized, and gridCanvas_MouseMove returns before selecting anything.
        /// </summary>
        private bool isMultiSelectEnable = true;
        /// <summary>
        /// Set through SetEdgeBlendingEnable and read only when SetCursorSettingMode leaves
        /// editing, to decide whether edge blending is switched back on.
        /// </summary>
        private bool _isEdgeBlendingEnable;
        /// <summary>
        /// Started by arrow-key moves and stopped on key release. Each 100 ms tick copies the
        /// selected screen cursors into the model and resends the guides while a key is held.
        /// </summary>
        private DispatcherTimer? sendCursorInfoTimer;

        /// <summary>
        /// カーソル操作モード
        /// </summary>
        public enum CursorActionMode
        {
            /// <summary>
            /// NONE lets a press on the empty canvas start a rubber band. Drage is set by a press
            /// on a cursor and blocks that, and MultiSelect is what the canvas move and release
            /// handlers require before they act. Both mouse-up paths return the mode to NONE.
            /// </summary>
            CursorActionMode_NONE = 0,
            CursorActionMode_Drage = 1,
            CursorActionMode_MultiSelect = 2,
        };

        /// <summary>
        /// 座標変換の種別
        /// </summary>
        public enum CoordinatePositionConverterType
        {
            /// <summary>
            /// Each value selects one case of CalcScreenOrCameraCursor, which picks the geoinfo
            /// cursor type and the library mode from it. CameraToStitchedImg has no case there, so
            /// that call converts nothing and returns 0.
            /// </summary>
            CoordinatePositionConverterType_ScreenToCamera = 0,  //スクリーン->カメラ
            CoordinatePositionConverterType_CameraToScreen = 1,  //カメラ->スクリーン
            CoordinatePositionConverterType_CameraToCamera = 2,  //カメラ->スクリーン->カメラ
            CoordinatePositionConverterType_CameraToStitchedImg = 3,  //カメラ->TV座標
            CoordinatePositionConverterType_StitchedImgToCamera = 4,  //TV座標->カメラ
            CoordinatePositionConverterType_StitchedImgToScreen = 5,  //TV座標->スクリーン
        };

        /// <summary>
        /// Current mouse gesture, shared by the cursor handlers and the canvas handlers so that a
        /// cursor drag and a rubber band cannot run at the same time.
        /// </summary>
        private CursorActionMode _cursorActMode = CursorActionMode.CursorActionMode_NONE;

        /// <summary>
        /// Anchor of the rubber band, in the coordinates of the element that received the press.
        /// The move handler builds the rectangle from this point to the pointer.
        /// </summary>
        private Point mouseDownPoint;

        /// <summary>
        /// 自動検出の画像幅
        /// </summary>
        public int _stitchedImageWidth = 0;

        /// <summary>
        /// 自動検出の画像高さ
        /// </summary>
        public int _stitchedImageHeight = 0;
        private Point _dragStartPosition;
        /// <summary>
        /// Pointer position at the previous mouse event, relative to the canvas being dragged on.
        /// Each move applies the difference from it to every selected cursor and then replaces it.
        /// </summary>
        private Point _lastMousePosition;
        /// <summary>
        /// True from a cursor press until its release. The camera and screen handlers share it, and
        /// the release handler writes model positions only when it is set.
        /// </summary>
        private bool _isDragging;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ProjectorContentsCursorPanel()
        {
            // The view model is created and set as DataContext before InitializeComponent, so the
            // page's bindings find it as soon as the elements exist.
            _viewModel = new LorviZa.ViewModels.Contents.ProjectorContentsCursorPanelViewModel();
            this.DataContext = _viewModel;
            // Any cursor layout change raised by the view model redraws the cursors of the current
            // view through drawCursor.
            _viewModel.CursorLayoutChange += viewModel_CursorLayoutChange;
            this.InitializeComponent();

            // The messenger holds this page weakly, so these registrations alone do not keep it
            // alive. The page-change message carries the string that selectPageChgAct parses as a
            // bool.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SelectPageChangeAction,
                (o,m) =>
                {
                    selectPageChgAct(m);
                });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.HideFirstEnterCanvas,
                (o, m) =>
                {
                    HideFirstEnterCanvas();
                });

            // The timer is created stopped and only KeyDown starts it. A DispatcherTimer ticks on
            // the UI thread, so the tick handler may read the cursor controls directly.
            sendCursorInfoTimer = new DispatcherTimer();
            sendCursorInfoTimer.Interval = TimeSpan.FromMilliseconds(100);
            sendCursorInfoTimer.Tick += SendCursorInfo_Tick;
        }

        public void InitPanelData()
        {
            // Empties the cursor model and both selection lists together, so no selected id is
            // left pointing at a removed cursor.
            _viewModel.CursorCollenction.Clear();
            _curSelectedCursors.Clear();
            _curSelectedCursorIds.Clear();
        }

        /// <summary>
        /// クリアスクリーンカーソル選択
        /// </summary>
        public void ClearSelectedCursors()
        {
            // Drops the selection without recolouring the drawn controls. Their colours change on
            // the next redraw, which no longer finds any selected ids.
            _curSelectedCursors.Clear();
            _curSelectedCursorIds.Clear();
        }


        private void SendCursorInfo_Tick(object? sender, EventArgs e)
        {
            // Coordinate 0 is the camera view. The timer only refreshes screen-view cursors and
            // projector guides.
            if (_viewModel.Coordinate == 0)
            {
                return;
            }
            // Recomputes the normalised screen position of each selected cursor from its current
            // canvas position, so the guides sent below follow a held arrow key before the key is
            // released.
            foreach (var item in _curSelectedCursors)
            {
                int cursorID = item.CusorId;
                // The range test assumes ids run from 0 to Count - 1, and First throws if no
                // cursor carries the id.
                if (cursorID >= 0 && cursorID < _viewModel.CursorCollenction.Count)
                {
                    var info = _viewModel.CursorCollenction.First(o => o.CursorID == cursorID);
                    var left = Canvas.GetLeft(item);
                    var top = Canvas.GetTop(item);
                    // The margin is removed before normalising, so 0 and 1 mark the edges of the
                    // projector area rather than of the canvas.
                    var posX = (left + item.ActualWidth / 2 - _marginWidth) / (ScreenLayoutCanvas.ActualWidth - 2 * _marginWidth);
                    var posY = (top + item.ActualHeight / 2 - _marginWidth) / (ScreenLayoutCanvas.ActualHeight - 2 * _marginWidth);
                    info.ScreenCursorPos = new IIAPoint() { X = posX, Y = posY };
                }
            }
            // The guide type comes from a fresh lookup of the layout object, while ShowGuide
            // itself works on the copy stored in _contentsAreaObj.
            ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            ShowGuide(contentsAreaObj.ShowGuideType);
        }

        /// <summary>
        /// カメラ架座標のカーソル描画
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void viewModel_CursorLayoutChange(object? sender, EventArgs e)
        {
            // Redraws the cursors of whichever view is active, not only those of the camera view.
            drawCursor();
        }

        /// <summary>
        /// オブジェクトIDを設定する
        /// </summary>
        /// <param name="objectId"></param>
        public void SetObjectId(string objectId)
        {
            // The order matters: the id must be stored before InitPjLayoutData loads the projector
            // layout by it, and that layout must exist before the canvas is sized from
            // _pjLayoutJsonData further down.
            _objectId = objectId;
            _viewModel.ObjectId = objectId;
            InitPjLayoutData();
            // Entering editing mode here sends geometry, edge-blending and masking resets to every
            // projector of the new layout before any cursor is shown.
            SetCursorSettingMode(true);
            // The as-cast yields null for a missing object or one of another type. In that case
            // the sizing and multi-select checks below are skipped, and the cached copy stays null
            // for ShowGuide and the other methods that use it.
            _contentsAreaObj = IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as ContentsOutlineObject;
            if (_contentsAreaObj != null)
            {
                // Reset before the scan so that a value left by a previously loaded object cannot
                // carry over.
                this.isMultiSelectEnable = true;

                // Multi-select stays on only if every projector reports a non-zero
                // GeoCursorSelect. The first projector with 0 turns it off and ends both loops.
                foreach (var item in _contentsAreaObj.PjLayoutInfo.PjLayoutList)
                {
                    foreach (var pjId in item.DevicseID)
                    {
                        ProjectorObject pjObj = (ProjectorObject)IIAController.Controller.MasterDataManager.Default.GetObject(pjId);
                        if (pjObj != null && pjObj.ProjectorInfo.GeoCursorSelect == 0)
                        {
                            isMultiSelectEnable = false;
                            break;
                        }
                    }
                    if (!isMultiSelectEnable)
                    {
                        break;
                    }
                }

                // Only the first camera of the layout decides the sketchpad size. Other cameras
                // are assumed to match it when their cursors are drawn.
                if (_contentsAreaObj.CamLayoutInfo.CamLayoutList.Count > 0)
                {
                    var camId = _contentsAreaObj.CamLayoutInfo.CamLayoutList.ElementAt(0).CameraID;
                    var camObject = IIAController.Controller.MasterDataManager.Default.GetObject(camId) as CameraObject;
                    if (camObject != null)
                    {
                        // The drawing surface and its viewbox take the camera image size in
                        // pixels, so a cursor at CursorPos X 0.5 sits in the middle of that image.
                        this.Sketchpad.Width = camObject.SettingInfo.ImageWidth;
                        this.Sketchpad.Height = camObject.SettingInfo.ImageHeight;
                        this.sketchpadWidth = camObject.SettingInfo.ImageWidth;
                        this.sketchpadHeight = camObject.SettingInfo.ImageHeight;

                        this.gridViewbox.Width = camObject.SettingInfo.ImageWidth;
                        this.gridViewbox.Height = camObject.SettingInfo.ImageHeight;
                    }
                    else
                    {
                        // A camera id that no longer resolves to a camera object falls back to a
                        // 1920 by 1080 surface.
                        this.Sketchpad.Width = 1920;
                        this.Sketchpad.Height = 1080;
                        this.sketchpadWidth = 1920;
                        this.sketchpadHeight = 1080;

                        this.gridViewbox.Width = 1920;
                        this.gridViewbox.Height = 1080;
                    }
                }
                else
                {
                        // The no-camera branch leaves sketchpadWidth and sketchpadHeight at their
                        // previous values.
                        this.Sketchpad.Width = 1920;
                        this.Sketchpad.Height = 1080;
                        this.gridViewbox.Width = 1920;
                        this.gridViewbox.Height = 1080;
                }

                // Only the two landscape orientations use wide tiles. The portrait ones swap the
                // tile size, so a 2 by 1 portrait layout is 4320 units wide.
                if (_contentsAreaObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                    _contentsAreaObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                {
                    _pjDefaultWidth = 3840;
                    _pjDefaultHeight = 2160;
                }
                else
                {
                    _pjDefaultWidth = 2160;
                    _pjDefaultHeight = 3840;
                }
                // Canvas size is the projector grid size plus a 100 margin on each side. For
                // example, a 2x1 layout at 3840x2160 gives a 7880x2360 canvas.
                this.ScreenLayoutCanvas.Width = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial + 2 * _marginWidth;
                this.ScreenLayoutCanvas.Height = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + 2 * _marginWidth;
                _screenLayoutWidth = this.ScreenLayoutCanvas.Width;
                _screenLayoutHeight = this.ScreenLayoutCanvas.Height;
                // The border is inset 10 from the canvas edge, matching its Canvas.Left/Top of 10
                // in the XAML.
                this.ScreenLayoutBorder.Width = this.ScreenLayoutCanvas.Width - 20;
                this.ScreenLayoutBorder.Height = this.ScreenLayoutCanvas.Height - 20;
            }

            // The page opens in the camera view, so the camera view's saved zoom is restored.
            _viewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;

            // Starts in the camera view. ShowScreenLayout later swaps the visibility of the two
            // canvases.
            this.Sketchpad.Visibility = Visibility.Visible;
            this.ScreenLayoutCanvas.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// リセットスケール
        /// </summary>
        public void ResetScale()
        {
            // Passes the current zoom to every projector tile control in the grid. Children of any
            // other type are skipped.
            foreach (var item in this.ScreenLayoutGrid.Children)
            {
                if (item is ScreenLayoutControl)
                {
                    ((ScreenLayoutControl)item).ResetScale(_viewModel.Scale);
                }
            }
        }

        /// <summary>
        /// 投写面・架座標のカーソルを檻に変換する。
        /// </summary>
        /// <param name="mode">convet mode</param>
        /// <param name="camid"> cam id</param>
        /// <returns> 0--success -1 -- failed</returns>
        public int CalcScreenOrCameraCursor(CoordinatePositionConverterType mode, int camid)
        {
            // Returns 0 on success or the library code that produced the error dialog below.
            int ret = 0;
            ContentsOutlineObject mgrObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            // Stored before the conversion because analyseCursorInfoJson uses it to choose between
            // duplicate results for one cursor.
            _viewModel.CurrentCamId = camid;
            // The same temp folder receives geoinfo.txt, is read by the library, and holds the
            // Cursor\cursor.json result.
            string geoAutoDataPath = ProjectFileUtils.GetAutoAjustGeoTempDir(mgrObj.ObjId);
            switch (mode)
            {
                // Projector to camera: the file is written with projector pixel positions (type
                // 1), library mode 4 runs, and the results replace CameraId and CursorPos.
                case CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera:
                    {
                        // The geometry file must be written before the library conversion runs,
                        // because the conversion reads it from the same temp directory. The
                        // argument is the cursor type the file is written for.
                        OutputGeoIniFile(1);
                        ret = _autoGeoBlendController.ChangeCursorCoordination(geoAutoDataPath, _objectId, 4);
                        if (ret == 0)
                        {
                            // File.OpenText throws if the library produced no cursor.json, so a
                            // missing result surfaces as an exception rather than as an error
                            // code.
                            List<CursorInfoJson> cursorInfoJson = analyseCursorInfoJson($"{geoAutoDataPath}\\Cursor\\cursor.json");
                            // For each model cursor the results are scanned until one maps to its
                            // id. A cursor with no matching result keeps its previous values.
                            foreach (var cursor in _viewModel.CursorCollenction)
                            {
                                foreach (var item in cursorInfoJson)
                                {
                                    var gridPos = _autoGeoBlendController.DePositionTranslate(item.cursor_index, _viewModel.HorGridNum, _viewModel.VerGridNum, 1, mgrObj.OrientationModeSelectIndex);
                                    // The library returns cursors by grid index in its own
                                    // orientation. DePositionTranslate maps each one back to
                                    // (column, row), and row * HorGridNum + column must equal
                                    // CursorID for the result to be applied.
                                    if (gridPos.ver * _viewModel.HorGridNum + gridPos.hor == cursor.CursorID)
                                    {
                                        // Library camera indices are kept for landscape, for
                                        // flipped landscape with at least as many camera columns
                                        // as rows, and for clockwise portrait with no more columns
                                        // than rows. Every other combination is mirrored below.
                                        if (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                                                    (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped && mgrObj.CamLayoutInfo.CamLayoutNumH >= mgrObj.CamLayoutInfo.CamLayoutNumV) ||
                                                    (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_Clockwise && mgrObj.CamLayoutInfo.CamLayoutNumH <= mgrObj.CamLayoutInfo.CamLayoutNumV))
                                        {
                                            cursor.CameraId = item.cam;
                                        }
                                        else
                                        {
                                            // For mirrored orientations the camera order is
                                            // reversed. With 3 cameras, library camera 0 becomes
                                            // camera 2.
                                            cursor.CameraId = mgrObj.CamLayoutInfo.CamLayoutList.Count() - 1 - item.cam;
                                        }
                                        // The camera object is taken from the library's camera
                                        // index, not from the possibly mirrored CameraId, and its
                                        // image size normalises the returned pixel position.
                                        CameraObject cam = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(mgrObj.CamLayoutInfo.CamLayoutList[item.cam].CameraID);
                                        double width = cam.SettingInfo.ImageWidth;
                                        double height = cam.SettingInfo.ImageHeight;
                                        // Camera positions are stored normalised to 0..1 by the
                                        // camera image size, so they are independent of the
                                        // display scale.
                                        cursor.CursorPos = new IIAPoint() { X = item.cursor.X / width, Y = item.cursor.Y / height };
                                        // Ends the scan at the first matching result.
                                        // analyseCursorInfoJson has already reduced duplicates of
                                        // one cursor_index to a single entry.
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    }
                case CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToScreen:
                    {
                        // Camera to screen: the file is written from camera pixel positions (type
                        // 0), and library mode 3 returns a projector index and a native projector
                        // pixel for each cursor.
                        OutputGeoIniFile(0);
                        ret = _autoGeoBlendController.ChangeCursorCoordination(geoAutoDataPath, _objectId, 3);
                        if (ret == 0)
                        {
                            List<CursorInfoJson> cursorInfoJson = analyseCursorInfoJson($"{geoAutoDataPath}\\Cursor\\cursor.json");
                            foreach (var cursor in _viewModel.CursorCollenction)
                            {
                                foreach (var item in cursorInfoJson)
                                {
                                    var gridPos = _autoGeoBlendController.DePositionTranslate(item.cursor_index, _viewModel.HorGridNum, _viewModel.VerGridNum, 1, mgrObj.OrientationModeSelectIndex);
                                    if (gridPos.ver * _viewModel.HorGridNum + gridPos.hor == cursor.CursorID)
                                    {
                                        IIAPoint pos = new IIAPoint();
                                        // The library projector index is translated back to column
                                        // and row of the projector grid, and row * PjLayoutNumH +
                                        // column gives the index looked up in _pjLocationInfos.
                                        var pjPos = _autoGeoBlendController.DePositionTranslate(item.pj, mgrObj.PjLayoutInfo.PjLayoutNumH, mgrObj.PjLayoutInfo.PjLayoutNumV, mgrObj.PjLayoutInfo.PjLayoutNumS, mgrObj.OrientationModeSelectIndex);
                                        var pjId = pjPos.ver * mgrObj.PjLayoutInfo.PjLayoutNumH + pjPos.hor;
                                        ConvertPjPoint2Screen(pjId, new IIAPoint() { X = item.cursor.X, Y = item.cursor.Y }, ref pos);
                                        // PosX and PosY record the cursor's grid column and row,
                                        // which createCrossCursor uses to decide on which side the
                                        // cursor's number is drawn.
                                        cursor.PosX = gridPos.hor;
                                        cursor.PosY = gridPos.ver;
                                        // ScreenCursorPos is replaced even when
                                        // ConvertPjPoint2Screen found no cell for the projector;
                                        // in that case pos keeps the values of the fresh IIAPoint.
                                        cursor.ScreenCursorPos = pos;
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    }
                case CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToCamera:
                    {
                        // Both library passes below read the type-0 file written here: mode 5
                        // refreshes the camera positions, and mode 3 then refreshes the screen
                        // positions.
                        OutputGeoIniFile(0);
                        ret = _autoGeoBlendController.ChangeCursorCoordination(geoAutoDataPath, _objectId, 5);
                        if (ret == 0)
                        {
                            List<CursorInfoJson> cursorInfoJson = analyseCursorInfoJson($"{geoAutoDataPath}\\Cursor\\cursor.json");
                            foreach (var cursor in _viewModel.CursorCollenction)
                            {
                                foreach (var item in cursorInfoJson)
                                {
                                    var gridPos = _autoGeoBlendController.DePositionTranslate(item.cursor_index, _viewModel.HorGridNum, _viewModel.VerGridNum, 1, mgrObj.OrientationModeSelectIndex);
                                    if (gridPos.ver * _viewModel.HorGridNum + gridPos.hor == cursor.CursorID)
                                    {
                                        if (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                                                    (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped && mgrObj.CamLayoutInfo.CamLayoutNumH >= mgrObj.CamLayoutInfo.CamLayoutNumV) ||
                                                    (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_Clockwise && mgrObj.CamLayoutInfo.CamLayoutNumH <= mgrObj.CamLayoutInfo.CamLayoutNumV))
                                        {
                                            cursor.CameraId = item.cam;
                                        }
                                        else
                                        {
                                            cursor.CameraId = mgrObj.CamLayoutInfo.CamLayoutList.Count() - 1 - item.cam;
                                        }
                                        CameraObject cam = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(mgrObj.CamLayoutInfo.CamLayoutList[item.cam].CameraID);
                                        double width = cam.SettingInfo.ImageWidth;
                                        double height = cam.SettingInfo.ImageHeight;
                                        cursor.CursorPos = new IIAPoint() { X = item.cursor.X / width, Y = item.cursor.Y / height };
                                        break;
                                    }
                                }
                            }
                        }
                        // camera -> screen
                        ret = _autoGeoBlendController.ChangeCursorCoordination(geoAutoDataPath, _objectId, 3);
                        // ret now holds only the second pass's code, so the dialog below reflects
                        // the camera-to-screen pass.
                        if (ret == 0)
                        {
                            List<CursorInfoJson> cursorInfoJson = analyseCursorInfoJson($"{geoAutoDataPath}\\Cursor\\cursor.json");
                            foreach (var cursor in _viewModel.CursorCollenction)
                            {
                                foreach (var item in cursorInfoJson)
                                {
                                    var gridPos = _autoGeoBlendController.DePositionTranslate(item.cursor_index, _viewModel.HorGridNum, _viewModel.VerGridNum, 1, mgrObj.OrientationModeSelectIndex);
                                    if (gridPos.ver * _viewModel.HorGridNum + gridPos.hor == cursor.CursorID)
                                    {
                                        IIAPoint pos = new IIAPoint();
                                        var pjPos = _autoGeoBlendController.DePositionTranslate(item.pj, mgrObj.PjLayoutInfo.PjLayoutNumH, mgrObj.PjLayoutInfo.PjLayoutNumV, mgrObj.PjLayoutInfo.PjLayoutNumS, mgrObj.OrientationModeSelectIndex);
                                        var pjId = pjPos.ver * mgrObj.PjLayoutInfo.PjLayoutNumH + pjPos.hor;
                                        ConvertPjPoint2Screen(pjId, new IIAPoint() { X = item.cursor.X, Y = item.cursor.Y }, ref pos);
                                        cursor.PosX = gridPos.hor;
                                        cursor.PosY = gridPos.ver;
                                        cursor.ScreenCursorPos = pos;
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    }
                case CoordinatePositionConverterType.CoordinatePositionConverterType_StitchedImgToCamera:
                    {
                        // Stitched image to camera: the file is written with stitched-image pixel
                        // positions (type 2), and library mode 1 returns camera positions.
                        OutputGeoIniFile(2);
                        ret = _autoGeoBlendController.ChangeCursorCoordination(geoAutoDataPath, _objectId, 1);
                        if (ret == 0)
                        {
                            List<CursorInfoJson> cursorInfoJson = analyseCursorInfoJson($"{geoAutoDataPath}\\Cursor\\cursor.json");
                            foreach (var cursor in _viewModel.CursorCollenction)
                            {
                                foreach (var item in cursorInfoJson)
                                {
                                    var gridPos = _autoGeoBlendController.DePositionTranslate(item.cursor_index, _viewModel.HorGridNum, _viewModel.VerGridNum, 1, mgrObj.OrientationModeSelectIndex);
                                    if (gridPos.ver * _viewModel.HorGridNum + gridPos.hor == cursor.CursorID)
                                    {
                                        if (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                                                    (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped && mgrObj.CamLayoutInfo.CamLayoutNumH >= mgrObj.CamLayoutInfo.CamLayoutNumV) ||
                                                    (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_Clockwise && mgrObj.CamLayoutInfo.CamLayoutNumH <= mgrObj.CamLayoutInfo.CamLayoutNumV))
                                        {
                                            cursor.CameraId = item.cam;
                                        }
                                        else
                                        {
                                            cursor.CameraId = mgrObj.CamLayoutInfo.CamLayoutList.Count() - 1 - item.cam;
                                        }
                                        CameraObject cam = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(mgrObj.CamLayoutInfo.CamLayoutList[item.cam].CameraID);
                                        double width = cam.SettingInfo.ImageWidth;
                                        double height = cam.SettingInfo.ImageHeight;
                                        cursor.CursorPos = new IIAPoint() { X = item.cursor.X / width, Y = item.cursor.Y / height };
                                        break;
                                    }
                                }
                            }
                        }
                        // The file is rewritten for camera cursors here because the type-2 file
                        // written earlier describes stitched-image cursors.
                        OutputGeoIniFile(0);
                        // With the camera positions just updated from the stitched image, mode 3
                        // reads the type-0 file written above and derives screen positions.
                        ret = _autoGeoBlendController.ChangeCursorCoordination(geoAutoDataPath, _objectId, 3);
                        if (ret == 0)
                        {
                            List<CursorInfoJson> cursorInfoJson = analyseCursorInfoJson($"{geoAutoDataPath}\\Cursor\\cursor.json");
                            foreach (var cursor in _viewModel.CursorCollenction)
                            {
                                foreach (var item in cursorInfoJson)
                                {
                                    var gridPos = _autoGeoBlendController.DePositionTranslate(item.cursor_index, _viewModel.HorGridNum, _viewModel.VerGridNum, 1, mgrObj.OrientationModeSelectIndex);
                                    if (gridPos.ver * _viewModel.HorGridNum + gridPos.hor == cursor.CursorID)
                                    {
                                        IIAPoint pos = new IIAPoint();
                                        var pjPos = _autoGeoBlendController.DePositionTranslate(item.pj, mgrObj.PjLayoutInfo.PjLayoutNumH, mgrObj.PjLayoutInfo.PjLayoutNumV, mgrObj.PjLayoutInfo.PjLayoutNumS, mgrObj.OrientationModeSelectIndex);
                                        var pjId = pjPos.ver * mgrObj.PjLayoutInfo.PjLayoutNumH + pjPos.hor;
                                        ConvertPjPoint2Screen(pjId, new IIAPoint() { X = item.cursor.X, Y = item.cursor.Y }, ref pos);
                                        cursor.PosX = gridPos.hor;
                                        cursor.PosY = gridPos.ver;
                                        cursor.ScreenCursorPos = pos;
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    }
                case CoordinatePositionConverterType.CoordinatePositionConverterType_StitchedImgToScreen:
                    {
                        // Stitched image to screen: one pass with a type-2 file and library mode
                        // 2. Only ScreenCursorPos, PosX and PosY change, and the camera positions
                        // are left alone.
                        OutputGeoIniFile(2);
                        ret = _autoGeoBlendController.ChangeCursorCoordination(geoAutoDataPath, _objectId, 2);
                        if (ret == 0)
                        {
                            List<CursorInfoJson> cursorInfoJson = analyseCursorInfoJson($"{geoAutoDataPath}\\Cursor\\cursor.json");
                            foreach (var cursor in _viewModel.CursorCollenction)
                            {
                                foreach (var item in cursorInfoJson)
                                {
                                    var gridPos = _autoGeoBlendController.DePositionTranslate(item.cursor_index, _viewModel.HorGridNum, _viewModel.VerGridNum, 1, mgrObj.OrientationModeSelectIndex);
                                    if (gridPos.ver * _viewModel.HorGridNum + gridPos.hor == cursor.CursorID)
                                    {
                                        IIAPoint pos = new IIAPoint();
                                        var pjPos = _autoGeoBlendController.DePositionTranslate(item.pj, mgrObj.PjLayoutInfo.PjLayoutNumH, mgrObj.PjLayoutInfo.PjLayoutNumV, mgrObj.PjLayoutInfo.PjLayoutNumS, mgrObj.OrientationModeSelectIndex);
                                        var pjId = pjPos.ver * mgrObj.PjLayoutInfo.PjLayoutNumH + pjPos.hor;
                                        ConvertPjPoint2Screen(pjId, new IIAPoint() { X = item.cursor.X, Y = item.cursor.Y }, ref pos);
                                        cursor.PosX = gridPos.hor;
                                        cursor.PosY = gridPos.ver;
                                        cursor.ScreenCursorPos = pos;
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    }

            }
            // Each library error code is shown with its own dialog. Any other non-zero code gets a
            // generic message, and 0 shows nothing.
            switch (ret)
            {
                // Each case compares ret with the library's error enum cast to int. Codes that
                // appear in none of these cases reach the default branch.
                case (int)AutoBlendingCalculationErrorState.AUTOBLENDINGCALCULATIONERROR_MASKINFONULL:
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode);
                        break;
                    }
                case (int)AutoBlendingCalculationErrorState.AUTOBLENDINGCALCULATIONERROR_SIMULATIONMOVE:
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode);
                        break;
                    }
                case (int)AutoBlendingCalculationErrorState.AUTOBLENDINGCALCULATIONERROR_MASKINFORETURN:
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode);
                        break;
                    }
                case (int)AutoBlendingCalculationErrorState.AUTOBLENDINGCALCULATIONERROR_INCORRECTPOINT:
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode);
                        break;
                    }
                case (int)AutoBlendingCalculationErrorState.AUTOBLENDINGCALCULATIONERROR_LOCATEMONITOR:
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode);
                        break;
                    }
                case (int)AutoBlendingCalculationErrorState.AUTOBLENDINGCALCULATIONERROR_MASKARG:
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode);
                        break;
                    }
                case (int)AutoBlendingCalculationErrorState.AUTOBLENDINGCALCULATIONERROR_COORDINATECONVERT:
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode);
                        break;
                    }
                case (int)AutoBlendingCalculationErrorState.AUTOBLENDINGCALCULATIONERROR_OVERRANGE:
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode);
                        break;
                    }
                default:
                    {
                        if (ret != 0)
                        {
                            // The generic text is looked up by key through LanguageUtils, so it
                            // follows the UI language.
                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                        }
                        break;
                    }
            }
            // Callers receive the same code the dialog reported, so they need not show their own
            // error.
            return ret;
        }

        /// <summary>
        /// 投写面変形済み画像作成時にカーソルデータ再構築
        /// </summary>
        /// <returns>結果コード</returns>
        public int CreateStitchedImage()
        {
            // Prepares the per-camera input images for the stitched-image library step, then runs
            // it and returns its code without showing any dialog.
            ContentsOutlineObject mgrObject = (ContentsOutlineObject)MasterDataManager.Default.GetObject(_objectId);

            int camNumH = mgrObject.CamLayoutInfo.CamLayoutNumH;
            int camNumV = mgrObject.CamLayoutInfo.CamLayoutNumV;

            string detectDir = ProjectFileUtils.GetDetectGridDir(mgrObject.ObjId);
            string geoAutoDataPath = ProjectFileUtils.GetAutoAjustGeoTempDir(mgrObject.ObjId);

            // Cameras are visited in row-major order. An index beyond the camera list or an empty
            // CameraID is skipped, so that camera gets no bitmap.
            for (int v = 0; v < camNumV; v++)
            {
                for (int h = 0; h < camNumH; h++)
                {
                    int index = v * camNumH + h;
                    if (index < mgrObject.CamLayoutInfo.CamLayoutList.Count && !String.IsNullOrEmpty(mgrObject.CamLayoutInfo.CamLayoutList[index].CameraID))
                    {
                        // Camera folders and bitmaps are numbered from 1 with three digits: layout
                        // index 0 uses Cam001 and test001.bmp.
                        string srcPath = $@"{detectDir}\testK\Cam{(index + 1).ToString("000")}\cursor_adjust.png";
                        // The destination number is the layout index plus one, three digits wide.
                        // A 2 by 2 camera grid gives test001 to test004 in row-major order.
                        string dstPath = $@"{geoAutoDataPath}\Cursor\test{(index + 1).ToString("000")}.bmp";
                        // Any stale bitmap is deleted first so File.Copy does not throw because
                        // the target exists. A missing source therefore leaves no bitmap for that
                        // camera.
                        if (File.Exists(dstPath))
                        {
                            File.Delete(dstPath);
                        }
                        if (File.Exists(srcPath))
                        {
                            File.Copy(srcPath, dstPath);
                        }
                    }
                }
            }

            // Library mode 0 runs on whatever test bitmaps are now in the Cursor folder. No
            // geoinfo.txt is written here, so the file left by the last conversion is used.
            return _autoGeoBlendController.ChangeCursorCoordination(geoAutoDataPath, _objectId, 0);
        }

        /// <summary>
        /// 投写面変形済み画像作成時にカーソルの原始データを保存する
        /// </summary>
        /// <returns></returns>
        public void BackupStitchedImgCursorData()
        {
            // 投写面変形済み画像作成時にカーソルの原始データを保存する
            _viewModel.StitchedImgCursorCollenction.Clear();
            // Replaces any earlier backup with a copy of every cursor: id, camera, grid position
            // and both normalised positions.
            for (int i = 0; i < _viewModel.CursorCollenction.Count; i++)
            {
                var backInfo = new CrossCursorInfo();
                backInfo.CursorID = _viewModel.CursorCollenction[i].CursorID;
                backInfo.CameraId = _viewModel.CursorCollenction[i].CameraId;
                backInfo.PosX = _viewModel.CursorCollenction[i].PosX;
                backInfo.PosY = _viewModel.CursorCollenction[i].PosY;
                // New point objects are filled with the coordinates, so the backup does not share
                // point instances with the live cursors that later conversions overwrite.
                IIAPoint cursorPoint = new IIAPoint();
                cursorPoint.X = _viewModel.CursorCollenction[i].CursorPos.X;
                cursorPoint.Y = _viewModel.CursorCollenction[i].CursorPos.Y;
                backInfo.CursorPos = cursorPoint;
                IIAPoint screenCursorPos = new IIAPoint();
                screenCursorPos.X = _viewModel.CursorCollenction[i].ScreenCursorPos.X;
                screenCursorPos.Y = _viewModel.CursorCollenction[i].ScreenCursorPos.Y;
                backInfo.ScreenCursorPos = screenCursorPos;
                _viewModel.StitchedImgCursorCollenction.Add(backInfo);
            }
        }

        /// <summary>
        /// 投写面変形済み画像作成時にカーソルの原始データを保存したものにはリセットする
        /// </summary>
        /// <returns></returns>
        public void RevertStitchedImgCursorData()
        {
            // The live collection is emptied and rebuilt from the backup with new point objects,
            // so the backup stays intact for another revert. An empty backup leaves no cursors at
            // all.
            _viewModel.CursorCollenction.Clear();
            // 投写面変形済み画像作成時にカーソルの原始データを保存する
            for (int i = 0; i < _viewModel.StitchedImgCursorCollenction.Count; i++)
            {
                var backInfo = new CrossCursorInfo();
                backInfo.CursorID = _viewModel.StitchedImgCursorCollenction[i].CursorID;
                backInfo.CameraId = _viewModel.StitchedImgCursorCollenction[i].CameraId;
                backInfo.PosX = _viewModel.StitchedImgCursorCollenction[i].PosX;
                backInfo.PosY = _viewModel.StitchedImgCursorCollenction[i].PosY;
                IIAPoint cursorPoint = new IIAPoint();
                cursorPoint.X = _viewModel.StitchedImgCursorCollenction[i].CursorPos.X;
                cursorPoint.Y = _viewModel.StitchedImgCursorCollenction[i].CursorPos.Y;
                backInfo.CursorPos = cursorPoint;
                IIAPoint screenCursorPos = new IIAPoint();
                screenCursorPos.X = _viewModel.StitchedImgCursorCollenction[i].ScreenCursorPos.X;
                screenCursorPos.Y = _viewModel.StitchedImgCursorCollenction[i].ScreenCursorPos.Y;
                backInfo.ScreenCursorPos = screenCursorPos;
                _viewModel.CursorCollenction.Add(backInfo);
            }
        }

        /// <summary>
        /// プロパテイのカーソルポイントを取得する
        /// </summary>
        /// <param name="crossCursorInfos"></param>
        /// <returns></returns>
        public int ConvertScreenCursorToPJ(ref List<ContentsOutlinePoint> crossCursorInfos)
        {
            // Appends one ContentsOutlinePoint per cursor that lands on a projector, holding the
            // projector index and the native pixel position. The caller's list is added to, not
            // cleared.
            int ret = 0;
            // Results are added in CursorID order. Cursors that fall outside every projector are
            // skipped, so the list can be shorter than the cursor set.
            var CursorCollenction = _viewModel.CursorCollenction.OrderBy(o => o.CursorID).ToList();
            foreach (var item in CursorCollenction)
            {
                int pjId = 0;
                System.Windows.Point pos = default;
                if (ret == 0)
                {
                    // blnRealPos is true, so a position on a projector spanning several rows is
                    // scaled back by its rowSpan before conversion.
                    pjId = GetProjectId(item.ScreenCursorPos.X, item.ScreenCursorPos.Y, ref pos,true);
                    if (pjId >= 0)
                    {
                        // The tile's rotation is undone here, so Center holds the position in the
                        // projector's own native pixel frame. The Z of the vector is left unset.
                        var pjPos = RotationScreenConvertToPjPosition(new IIAPoint(){X=pos.X,Y=pos.Y}, pjId);
                        ContentsOutlinePoint cursorInfo = new ContentsOutlinePoint();
                        cursorInfo.LayoutNo = pjId;
                        IIAVector3 point3D = new IIAVector3();
                        point3D.X = (float)pjPos.X;
                        point3D.Y = (float)pjPos.Y;
                        cursorInfo.ConfigInfo.Center = point3D;
                        crossCursorInfos.Add(cursorInfo);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// カメラ架の画面を表示する
        /// </summary>
        /// <returns></returns>
        public int ShowCameraLayout()
        {
            int ret = 0;

            // Switches to the camera view. drawCursor must run afterwards to put the cursors and
            // their connecting lines back.
            this.Sketchpad.Visibility = Visibility.Visible;
            this.ScreenLayoutCanvas.Visibility = Visibility.Hidden;

            // The sketchpad is resized to the camera image, so bci.Source must already be set when
            // this runs.
            this.Sketchpad.Width = this.bci.Source.Width;
            this.Sketchpad.Height = this.bci.Source.Height;
            this.gridViewbox.Width = this.Sketchpad.Width;
            this.gridViewbox.Height = this.Sketchpad.Height;
            // The children are rebuilt with only bci and, when multi-select is allowed, the camera
            // selection rectangle. All earlier cursors and lines are removed.
            this.Sketchpad.Children.Clear();
            this.Sketchpad.Children.Add(bci);
            if (isMultiSelectEnable)
            {
                this.Sketchpad.Children.Add(selectArea_Camera);
            }
            return ret;
        }


        /// <summary>
        /// カメラライアウトのカーソル座標を初期化
        /// </summary>
        public void InitCameraCursorPoint()
        {
            // Delegates to InitScreenPoint, which sets ScreenCursorPos of the four corner cursors.
            // CursorPos is not changed.
            InitScreenPoint();
        }

        /// <summary>
        /// スクリーン架レイアウト情報を初期化
        /// </summary>
        private void InitPjLayoutData()
        {
            string strJson = ProjectManager.GetInstance().GetWorkspace() + "\\" + _objectId;
            // Rebuilds the projector list from the layout object, then derives each projector's
            // grid cell from it.
            _pjLayoutJsonData = createPjLayoutJson();
            List<PjLocation> pjLocationInfos = new List<PjLocation>();
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                // Sorted by projector index, so the table is filled stack-fastest. Stacked
                // projectors get separate entries that share one cell.
                foreach (var info in _pjLayoutJsonData.pjInfoList.OrderBy(o => o.pj).ToList())
                {
                    // A projector in a full column covers one row. The rowSpan logic is reached
                    // only when n_vertical differs from max_vertical, and createPjLayoutJson
                    // always sets them equal.
                    if (info.n_vertical == _pjLayoutJsonData.max_vertical)
                    {
                        pjLocationInfos.Add(new PjLocation()
                        {
                            pj = info.pj,
                            rowIndex = info.vertical,
                            colIndex = info.horizontal,
                            rowSpan = 1,
                        });
                        continue;
                    }
                    // Collects the projectors in the same column so getRowSpan can find the free
                    // rows above and below this one.
                    var columnInfos = _pjLayoutJsonData.pjInfoList.Where(c => c.horizontal == info.horizontal).ToList();
                    if (columnInfos != null)
                    {
                        int upOffset = 0;
                        int lowOffset = 0;
                        getRowSpan(columnInfos, info.vertical, _pjLayoutJsonData.max_vertical, ref upOffset, ref lowOffset);
                        pjLocationInfos.Add(new PjLocation()
                        {
                            pj = info.pj,
                            rowIndex = info.vertical - upOffset,
                            colIndex = info.horizontal,
                            rowSpan = upOffset + lowOffset + 1,
                        });
                    }
                }
                // The table is replaced only when a projector list exists, so otherwise the
                // previous table stays in use.
                _pjLocationInfos = pjLocationInfos;
            }
        }

        /// <summary>
        /// フリースタイル時にスクリーンカーソルのデフォルト値を設定する
        /// </summary>
        private void InitScreenPoint()
        {
            // Only the four corner cursors, IDs 0 to 3, are placed, at 10% and 90% of the screen
            // on each axis.
            for (int v = 0; v < 2; v++)
            {
                for (int h = 0; h < 2; h++)
                {
                    int Id = v * 2 + h;
                    var cursorInfo = _viewModel.CursorCollenction.FirstOrDefault(o => o.CursorID == Id);
                    if (cursorInfo != null)
                    {
                        IIAPoint screenCursorPos = new IIAPoint();
                        // For ID 1 (h 1, v 0) this gives (0.9, 0.1), the top-right corner; ID 3
                        // gives (0.9, 0.9).
                        screenCursorPos.X = 0.1 + 0.8 * h;
                        screenCursorPos.Y = 0.1 + 0.8 * v;
                        cursorInfo.ScreenCursorPos = screenCursorPos;
                    }
                    else
                    {
                        try
                        {
                            // The exception is thrown and caught at once so the missing cursor is
                            // logged with a stack trace without interrupting the loop.
                            throw new InvalidOperationException(DebugInfo.FormatMessage("cursorInfo is null"));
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
        /// スクリーン架ライアウトの画面を表示
        /// </summary>
        /// <returns></returns>
        public int ShowScreenLayout()
        {
            // Rebuilds the screen view from the current layout object. It must run before hit
            // tests, guides and projector conversions use _pjLocationInfos, because it replaces
            // that table.
            int ret = 0;
            ContentsOutlineObject mgrObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            _pjLayoutJsonData = createPjLayoutJson();

            if (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                        mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
            {
                _pjDefaultWidth = 3840;
                _pjDefaultHeight = 2160;
            }
            else
            {
                _pjDefaultWidth = 2160;
                _pjDefaultHeight = 3840;
            }
            // The canvas is sized the same way as in SetObjectId, so a layout change between the
            // two calls is picked up here.
            this.ScreenLayoutCanvas.Width = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial + 2 * _marginWidth;
            this.ScreenLayoutCanvas.Height = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + 2 * _marginWidth;
            _screenLayoutWidth = this.ScreenLayoutCanvas.Width;
            _screenLayoutHeight = this.ScreenLayoutCanvas.Height;
            // The viewbox takes the full canvas size, margins included, so the whole layout fits
            // into the visible area.
            this.gridViewbox.Width = this.ScreenLayoutCanvas.Width;
            this.gridViewbox.Height = this.ScreenLayoutCanvas.Height;
            this.ScreenLayoutBorder.Width = this.ScreenLayoutCanvas.Width - 20;
            this.ScreenLayoutBorder.Height = this.ScreenLayoutCanvas.Height - 20;

            // Rows and columns are rebuilt with default definitions, which in WPF share the space
            // equally, so every tile cell has the same size.
            ScreenLayoutGrid.ColumnDefinitions.Clear();
            ScreenLayoutGrid.RowDefinitions.Clear();

            for (int i = 0; i < _pjLayoutJsonData.max_vertical; i++)
            {
                var row = new RowDefinition();
                ScreenLayoutGrid.RowDefinitions.Add(row);
            }
            for (int j = 0; j < _pjLayoutJsonData.max_horizontial; j++)
            {
                var column = new ColumnDefinition();
                ScreenLayoutGrid.ColumnDefinitions.Add(column);
            }

            List<PjLocation> pjLocationInfos = new List<PjLocation>();
            // Removes the tiles of any earlier layout before new ones are added.
            this.ScreenLayoutGrid.Children.Clear();
            // test draw 
            ScreenLayoutControl testBorder = new ScreenLayoutControl();
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                // Every entry in the list creates its own tile, so the members of a projector
                // stack add more than one tile to the same cell.
                foreach (var info in _pjLayoutJsonData.pjInfoList.OrderBy(o => o.pj).ToList())
                {
                    if (info.n_vertical == _pjLayoutJsonData.max_vertical)
                    {
                        testBorder = new ScreenLayoutControl();
                        this.ScreenLayoutGrid.Children.Add(testBorder);
                        // Tiles take the default layout-unit size rather than the projector
                        // resolution, so all cells match regardless of the projectors' native
                        // sizes.
                        testBorder.SetSize(_pjDefaultWidth, _pjDefaultHeight);
                        Grid.SetRow(testBorder, info.vertical);
                        Grid.SetColumn(testBorder, info.horizontal);

                        pjLocationInfos.Add(new PjLocation()
                        {
                            pj = info.pj,
                            rowIndex = info.vertical,
                            colIndex = info.horizontal,
                            rowSpan = 1,
                        });
                        // The actual* fields are set only on entries that take this branch.
                        info.actualX = (int)(_pjDefaultWidth * info.horizontal);
                        info.actualY = (int)(_pjDefaultHeight * info.vertical);
                        info.actualHeight = (int)_pjDefaultHeight;
                    }
                    // In a 2 by 2 grid the tile at column 1, row 1 sets only the top and left
                    // flags, while the tile at column 0, row 0 sets bottom and right.
                    bool blnVertical1 = false;
                    bool blnHorizontal1 = false;
                    bool blnHorizontal2 = false;
                    bool blnVertical2 = false;
                    // Flags mark the edges that have a neighbour: top when vertical > 0, otherwise
                    // bottom when another row follows. Because of the else, an inner tile sets
                    // only the top or left flag.
                    if (_pjLayoutJsonData.max_vertical != 1)
                    {
                        if (info.vertical > 0)
                        {
                            blnVertical1 = true;
                        }
                        else if (info.vertical < _pjLayoutJsonData.max_vertical - 1)
                        {
                            blnVertical2 = true;
                        }
                    }
                    if (_pjLayoutJsonData.max_horizontial != 1)
                    {
                        if (info.horizontal > 0)
                        {
                            blnHorizontal1 = true;
                        }
                        else if (info.horizontal < _pjLayoutJsonData.max_horizontial - 1)
                        {
                            blnHorizontal2 = true;
                        }
                    }
                    // The colours apply to the control most recently created, so this call must
                    // stay after the creation above.
                    testBorder.SetBorderColor(blnVertical1, blnHorizontal1, blnVertical2, blnHorizontal2);
                }
            }
            // Hit tests and conversions now use this freshly built table.
            this._pjLocationInfos = pjLocationInfos;

            // The screen view becomes the visible one, and the camera sketchpad is hidden but
            // keeps its children.
            this.Sketchpad.Visibility = Visibility.Hidden;
            this.ScreenLayoutCanvas.Visibility = Visibility.Visible;
            return ret;
        }

        /// <summary>
        /// スクリーンレイアウトが表示
        /// </summary>
        private void drawGrid()
        {
            // Draws 11 vertical and 11 horizontal lines that split the sketchpad into 10 by 10
            // cells. It returns at once when the grid is switched off.
            if (!_viewModel.ShowGrid)
            {
                return;
            }
            // ActualWidth and ActualHeight are used, so before the first layout pass the values
            // are 0 and every line collapses to the origin.
            double dWidth = Sketchpad.ActualWidth / 10;
            double dHeight = Sketchpad.ActualHeight / 10;
            for (int i = 0; i <= 10; ++i)
            {
                Line line = new Line
                {
                    X1 = i * dWidth,
                    Y1 = 0,
                    X2 = i * dWidth,
                    Y2 = Sketchpad.ActualHeight,
                    Stroke = Brushes.Green,
                    StrokeThickness = 1 / _viewModel.Scale,
                };
                Sketchpad.Children.Add(line);
            }
            for (int j = 0; j <= 10; ++j)
            {
                Line line = new Line
                {
                    X1 = 0,
                    Y1 = j * dHeight,
                    X2 = Sketchpad.ActualWidth,
                    Y2 = j * dHeight,
                    Stroke = Brushes.Green,
                    StrokeThickness = 1 / _viewModel.Scale,
                };
                Sketchpad.Children.Add(line);
            }
        }

        /// <summary>
        /// カーソルを表示
        /// </summary>
        private void drawCursor()
        {

            // The camera path rebuilds every Sketchpad child, including lines and the selection
            // rectangle. The screen path replaces only the cursor controls, which leaves tiles and
            // borders in place, and also sends guides.
            if (_viewModel.Coordinate == 0)
            {
                this.Sketchpad.Children.Clear();

                this.Sketchpad.Children.Add(bci);
                if (isMultiSelectEnable)
                {
                    this.Sketchpad.Children.Add(selectArea_Camera);
                }

                drawCameraCursor();
                drawCameraCursorLine();
            }
            else
            {
                drawScreenCursor(true);
            }

            // Applied after each redraw so the projector tiles follow the current zoom.
            ResetScale();
        }


        /// <summary>
        /// カメラ座標のカーソル描画
        /// </summary>
        private void drawCameraCursor()
        {
            // The list is cleared here, while the old controls were removed from the sketchpad by
            // the caller's Children.Clear.
            _cameraLayoutCursorList.Clear();
            _curSelectedCursors.Clear();
            List<int> cursorIds = new List<int>();
            // Surviving ids are kept in order. With ids [2, 7] and five cursors the selection
            // becomes [2, 4].
            if (_curSelectedCursorIds.Count != 0)
            {
                foreach (var index in _curSelectedCursorIds)
                {
                    // Selected IDs that no longer exist collapse onto the last cursor, added once.
                    // An empty collection gives -1.
                    if (index < _viewModel.CursorCollenction.Count)
                    {
                        cursorIds.Add(index);
                    }
                    else if (!cursorIds.Contains(_viewModel.CursorCollenction.Count - 1))
                    {
                        cursorIds.Add(_viewModel.CursorCollenction.Count - 1);
                    }
                }
                _curSelectedCursorIds = cursorIds;
            }
            foreach (var item in _viewModel.CursorCollenction)
            {
                // With CurrentCamId -1 every cursor is drawn; otherwise only the cursors assigned
                // to that camera are drawn.
                if (_viewModel.CurrentCamId == -1 || item.CameraId == _viewModel.CurrentCamId)
                {
                    // Cursor size is divided by scale so it keeps a constant on-screen size at any
                    // zoom.
                    double size = 17 / _viewModel.Scale; //8dot

                    var crossCursor = createCrossCursor(size, item);
                    // Red marks selection in the camera view and gold marks every other cursor.
                    // The screen view uses white instead of red.
                    if (_curSelectedCursorIds.Contains(crossCursor.CusorId))
                    {
                        crossCursor.CursorColor = Brushes.Red;
                        crossCursor.FontSize = 17 / _viewModel.Scale;
                        crossCursor.Foreground = Brushes.Red;
                        _curSelectedCursors.Add(crossCursor);
                    }
                    else
                    {
                        crossCursor.CursorColor = Brushes.Gold;
                        crossCursor.FontSize = 17 / _viewModel.Scale;
                        crossCursor.Foreground = Brushes.Gold;
                    }
                    // Handlers are attached to each new control. The replaced controls are no
                    // longer in the tree, so their handlers do not fire.
                    crossCursor.MouseDown += new MouseButtonEventHandler(Cursor_MouseDown);
                    crossCursor.MouseMove += new MouseEventHandler(Cursor_MouseMove);
                    crossCursor.MouseUp += new MouseButtonEventHandler(Cursor_MouseUp);
                    crossCursor.CursorIDBlackBK = true;
                    _cameraLayoutCursorList.Add(crossCursor);
                    this.Sketchpad.Children.Add(crossCursor);
                    // The control is 3 * size wide, so subtracting 1.5 * size centres it on the
                    // cursor point.
                    Canvas.SetLeft(crossCursor, bci.Source.Width * item.CursorPos.X - size * 3 / 2);
                    // With Scale 0.5 the size is 34 and the control is 102 wide, so a cursor at X
                    // 0.5 of a 1920-wide image gets Left 960 - 51 = 909.
                    Canvas.SetTop(crossCursor, bci.Source.Height * item.CursorPos.Y - size * 3 / 2);
                }
            }
        }

        /// <summary>
        /// カーソルライン描画
        /// </summary>
        private void drawCameraCursorLine()
        {
            // Positions are scaled by bci's Source size, which SetObjectId and ShowCameraLayout
            // also use to size the sketchpad.
            double lWidth = bci.Source.Width;
            double lHeight = bci.Source.Height;

            // This assumes CursorCollenction holds at least HorGridNum * VerGridNum entries with
            // IDs in row-major order.
            var tempList = new CrossCursorInfo[_viewModel.VerGridNum, _viewModel.HorGridNum];
            for (int i = 0; i < _viewModel.VerGridNum; i++)
            {
                for (int j = 0; j < _viewModel.HorGridNum; j++)
                {
                    // Cell (i, j) takes the cursor at sorted position i * HorGridNum + j. With
                    // HorGridNum 4, cell (1, 2) holds ID 6.
                    tempList[i, j] = _viewModel.CursorCollenction.OrderBy(o => o.CursorID).ToList()[_viewModel.HorGridNum * i + j];
                }
            }
            for (int i = 0; i < tempList.GetLength(0); i++)
            {
                for (int j = 0; j < tempList.GetLength(1); j++)
                {
                    // Each cursor links to its right neighbour here and to the cursor below it
                    // further down, so every grid edge is drawn once.
                    if (j < tempList.GetLength(1) - 1)
                    {
                        // A link is drawn only when both ends belong to the current camera, or
                        // when all cameras are shown (-1).
                        if ((tempList[i, j].CameraId == _viewModel.CurrentCamId && tempList[i, j + 1].CameraId == _viewModel.CurrentCamId) ||
                            _viewModel.CurrentCamId == -1)
                        {
                            Line line = new Line();
                            line.X1 = tempList[i, j].CursorPos.X * lWidth;
                            line.Y1 = tempList[i, j].CursorPos.Y * lHeight;
                            line.X2 = tempList[i, j + 1].CursorPos.X * lWidth;
                            line.Y2 = tempList[i, j + 1].CursorPos.Y * lHeight;
                            line.Stroke = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00C0C0"));
                            line.StrokeThickness = 2 / _viewModel.Scale;
                            // A dash array of 1 and 3 draws short dashes with gaps three times as
                            // long, both measured in units of the stroke thickness.
                            DoubleCollection testDash2 = new DoubleCollection();
                            testDash2.Add(1);
                            testDash2.Add(3);
                            line.StrokeDashArray = testDash2;
                            // Line names encode both endpoint IDs. CursorLineChange finds the
                            // lines to update by this pattern.
                            line.Name = "line" + tempList[i, j].CursorID.ToString() + "to" + tempList[i, j + 1].CursorID.ToString();
                            this.Sketchpad.Children.Add(line);
                        }
                    }
                    if (i < tempList.GetLength(0) - 1)
                    {
                        if ((tempList[i, j].CameraId == _viewModel.CurrentCamId && tempList[i + 1, j].CameraId == _viewModel.CurrentCamId) ||
                            _viewModel.CurrentCamId == -1)
                        {
                            Line line = new Line();
                            line.X1 = tempList[i, j].CursorPos.X * lWidth;
                            line.Y1 = tempList[i, j].CursorPos.Y * lHeight;
                            line.X2 = tempList[i + 1, j].CursorPos.X * lWidth;
                            line.Y2 = tempList[i + 1, j].CursorPos.Y * lHeight;
                            line.Stroke = new SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF00C0C0"));
                            line.StrokeThickness = 2 / _viewModel.Scale;
                            DoubleCollection testDash2 = new DoubleCollection();
                            testDash2.Add(1);
                            testDash2.Add(3);
                            line.StrokeDashArray = testDash2;
                            line.Name = "line" + tempList[i, j].CursorID.ToString() + "to" + tempList[i + 1, j].CursorID.ToString();
                            this.Sketchpad.Children.Add(line);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// スクリーンライアウト情報を作成
        /// </summary>
        /// <returns></returns>
        private PjLayoutJson createPjLayoutJson()
        {
            // Builds the projector list fresh from the layout object on every call, one entry per
            // projector including each stack member.
            ContentsOutlineObject mgrObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            PjLayoutJson json = new PjLayoutJson();
            json.pjInfoList = new List<PjInfoJson>();
            // Projector indices run stack-fastest, then horizontal, then vertical. With an H=2,
            // V=2, S=2 layout, index 5 is v=1, h=0, s=1.
            json.n_pj = mgrObj.PjLayoutInfo.PjLayoutNumH * mgrObj.PjLayoutInfo.PjLayoutNumV * mgrObj.PjLayoutInfo.PjLayoutNumS;
            json.max_horizontial = mgrObj.PjLayoutInfo.PjLayoutNumH;
            json.max_vertical = mgrObj.PjLayoutInfo.PjLayoutNumV;

            int index = 0;
            for (int v = 0; v < mgrObj.PjLayoutInfo.PjLayoutNumV; v++)
            {
                for (int h = 0; h < mgrObj.PjLayoutInfo.PjLayoutNumH; h++)
                {
                    for (int s = 0; s < mgrObj.PjLayoutInfo.PjLayoutNumS; s++)
                    {
                        PjInfoJson pj = new PjInfoJson();
                        // pj is the running index, so with a stack count of 2 the pair at column
                        // 0, row 0 are pj 0 and 1, and column 1 starts at pj 2.
                        pj.pj = index;
                        pj.n_horizontal = mgrObj.PjLayoutInfo.PjLayoutNumH;
                        pj.n_vertical = mgrObj.PjLayoutInfo.PjLayoutNumV;
                        pj.horizontal = h;
                        pj.vertical = v;
                        // Each of the four orientations maps to a tile rotation in degrees. Any
                        // other value leaves rotation unset, which the conversion methods treat
                        // like 0.
                        if (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape)
                        {
                            pj.rotation = 0;
                        }
                        else if (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                        {
                            pj.rotation = 180;
                        }
                        else if (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_Clockwise)
                        {
                            pj.rotation = 90;
                        }
                        else if (mgrObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_CounterClockwise)
                        {
                            pj.rotation = 270;
                        }
                        json.pjInfoList.Add(pj);
                        index++;
                    }
                }
            }
            return json;
        }

        /// <summary>
        /// 対象のcursor.jsonを解析する
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private List<CursorInfoJson> analyseCursorInfoJson(string filePath)
        {
            // Returns one result per cursor_index. Callers match results to cursors by index, so
            // the order of the list does not matter to them.
            List<CursorInfoJson> cursorInfoJson = new List<CursorInfoJson>();
            Dictionary<int, CursorInfoJson> tempInfoJson = new Dictionary<int, CursorInfoJson>();
            StringBuilder strBulder = new StringBuilder();
            // File.OpenText throws when the file is missing, so a failed library run that wrote no
            // JSON reaches the caller as an exception.
            StreamReader? streamReader = File.OpenText(filePath);
            if (streamReader != null)
            {
                string line;
                // Lines are joined without separators, which is enough for JSON because line
                // breaks may appear only as whitespace between tokens.
                while ((line = streamReader.ReadLine()) != null)
                {
                    strBulder.Append(line);
                }
                streamReader.Dispose();
                streamReader = null;
                //Json文字列解析
                System.Text.Json.JsonElement json = System.Text.Json.JsonSerializer.Deserialize<System.Text.Json.JsonElement>(strBulder.ToString());
                // ここから解析結果表示
                foreach (var jsonProperty in json.EnumerateObject())
                {
                    // "dest_cams"
                    System.Text.Json.JsonElement value = jsonProperty.Value;
                    if (value.ValueKind == System.Text.Json.JsonValueKind.Array)
                    {
                        value = jsonProperty.Value;
                        foreach (System.Text.Json.JsonElement element in value.EnumerateArray())
                        {
                            CursorInfoJson info = new CursorInfoJson();
                            // A non-object element still produces an entry with default fields,
                            // which is stored under its default cursor_index.
                            if (element.ValueKind == System.Text.Json.JsonValueKind.Object)
                            {
                                // cam, cursor_index and pj are read as integers, other numeric
                                // properties are ignored, and any array-valued property is taken
                                // as the cursor point.
                                foreach (var jsonProperty2 in element.EnumerateObject())
                                {
                                    value = jsonProperty2.Value;
                                    if (value.ValueKind == System.Text.Json.JsonValueKind.Number)
                                    {
                                        if (jsonProperty2.Name == "cam")
                                        {
                                            CursorInfoJson item = info;
                                            value = jsonProperty2.Value;
                                            item.cam = value.GetInt32();
                                        }
                                        else if (jsonProperty2.Name == "cursor_index")
                                        {
                                            CursorInfoJson item2 = info;
                                            value = jsonProperty2.Value;
                                            item2.cursor_index = value.GetInt32();
                                        }
                                        else
                                        {
                                            if (jsonProperty2.Name == "pj")
                                            {
                                                CursorInfoJson item3 = info;
                                                value = jsonProperty2.Value;
                                                item3.pj = value.GetInt32();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        value = jsonProperty2.Value;
                                        if (value.ValueKind == System.Text.Json.JsonValueKind.Array)
                                        {
                                            ref System.Drawing.PointF cursor = ref info.cursor;
                                            value = jsonProperty2.Value;
                                            // The cursor array is read as [x, y]. An array with
                                            // fewer than two elements throws.
                                            value = value.EnumerateArray().ElementAt(0);
                                            cursor.X = (float)value.GetDouble();
                                            ref System.Drawing.PointF cursor2 = ref info.cursor;
                                            value = jsonProperty2.Value;
                                            value = value.EnumerateArray().ElementAt(1);
                                            cursor2.Y = (float)value.GetDouble();
                                        }
                                    }
                                }
                            }

                            // When the same cursor index appears more than once, the entry from
                            // the current camera wins. Mirrored orientations first reverse the
                            // camera index to match the library's order.
                            if (tempInfoJson.ContainsKey(info.cursor_index))
                            {
                                // With three cameras in a mirrored arrangement and CurrentCamId 0,
                                // camId becomes 2, so the entry reported for library camera 2
                                // replaces the first one stored.
                                int camId = _viewModel.CurrentCamId;
                                if (_contentsAreaObj != null)
                                {
                                    if (!(_contentsAreaObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                                        (_contentsAreaObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped && _contentsAreaObj.CamLayoutInfo.CamLayoutNumH >= _contentsAreaObj.CamLayoutInfo.CamLayoutNumV) ||
                                        (_contentsAreaObj.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_Clockwise && _contentsAreaObj.CamLayoutInfo.CamLayoutNumH <= _contentsAreaObj.CamLayoutInfo.CamLayoutNumV)))
                                    {
                                        camId = _contentsAreaObj.CamLayoutInfo.CamLayoutList.Count() - 1 - camId;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        throw new InvalidOperationException(DebugInfo.FormatMessage("_contentsAreaObj is null"));
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                    }
                                }
                                // A duplicate from any other camera is dropped and the stored
                                // entry stays.
                                if (info.cam == camId)
                                {
                                    tempInfoJson[info.cursor_index] = info;
                                }
                            }
                            else
                            {
                                // The first entry for each cursor index is kept unless a later
                                // entry matches the camera.
                                tempInfoJson.Add(info.cursor_index, info);
                            }
                        }

                    }
                }
            }
            foreach (var item in tempInfoJson)
            {
                cursorInfoJson.Add(item.Value);
            }
            return cursorInfoJson;
        }

        /// <summary>
        /// スクリーン座標のカーソル描画
        /// </summary>
        private void drawScreenCursor(bool blnSendScreenCursorInfo = false)
        {
            // The layout object is fetched here only for its guide type.
            ContentsOutlineObject mgrObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            // The loop runs backwards so RemoveAt does not skip cursor controls. The borders,
            // select area and grid stay.
            for (var index = ScreenLayoutCanvas.Children.Count - 1; index >= 0; index--)
            {
                if (ScreenLayoutCanvas.Children[index] is CrossCursorUserControl)
                {
                    ScreenLayoutCanvas.Children.RemoveAt(index);
                }
            }
            // Same selection rebuild as in the camera view. Ids beyond the collection collapse
            // onto the last cursor.
            _screenLayoutCursorList.Clear();
            _curSelectedCursors.Clear();
            List<int> cursorIds = new List<int>();
            if (_curSelectedCursorIds.Count != 0)
            {
                foreach (var index in _curSelectedCursorIds)
                {
                    if (index < _viewModel.CursorCollenction.Count)
                    {
                        cursorIds.Add(index);
                    }
                    else if (!cursorIds.Contains(_viewModel.CursorCollenction.Count - 1))
                    {
                        cursorIds.Add(_viewModel.CursorCollenction.Count - 1);
                    }
                }
                _curSelectedCursorIds = cursorIds;
            }
            // Unlike the camera view, every cursor is drawn here, whichever camera it belongs to.
            foreach (var item in _viewModel.CursorCollenction)
            {
                double size = 17 / _viewModel.Scale; //8dot
                var crossCursor = createCrossCursor(size, item);
                if (_curSelectedCursorIds.Contains(crossCursor.CusorId))
                {
                    // White marks selection in the screen view and gold marks every other cursor.
                    crossCursor.CursorColor = Brushes.White;
                    crossCursor.FontSize = 17 / _viewModel.Scale;
                    crossCursor.Foreground = Brushes.White;
                    _curSelectedCursors.Add(crossCursor);
                }
                else
                {
                    crossCursor.CursorColor = Brushes.Gold;
                    crossCursor.FontSize = 17 / _viewModel.Scale;
                    crossCursor.Foreground = Brushes.Gold;
                }
                crossCursor.MouseDown += new MouseButtonEventHandler(ScreenCursor_MouseDown);
                crossCursor.MouseMove += new MouseEventHandler(ScreenCursor_MouseMove);
                crossCursor.MouseUp += new MouseButtonEventHandler(ScreenCursor_MouseUp);
                this.ScreenLayoutCanvas.Children.Add(crossCursor);
                _screenLayoutCursorList.Add(crossCursor);
                // UIが未生成の場合、ActuralWidth、ActualHeightは０になる。
                // この場合、デフォルトのサイズで検討する。
                if (ScreenLayoutGrid.ActualWidth == 0)
                {
                    // Before layout, the grid size is computed from the tile size. For a 2 by 1
                    // landscape layout at Scale 1, X 0.5 gives 3840 - 25.5 + 100 = 3914.5.
                    double width = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial;
                    double height = _pjDefaultHeight * _pjLayoutJsonData.max_vertical;
                    Canvas.SetLeft(crossCursor, width * item.ScreenCursorPos.X - size * 3 / 2 + _marginWidth);
                    Canvas.SetTop(crossCursor, height * item.ScreenCursorPos.Y - size * 3 / 2 + _marginWidth);
                }
                else
                {
                    // After layout, the set canvas Width minus both margins gives the same grid
                    // width, so both branches place a cursor at the same point.
                    Canvas.SetLeft(crossCursor, (ScreenLayoutCanvas.Width-2*_marginWidth) * item.ScreenCursorPos.X - size * 3 / 2 + _marginWidth);
                    Canvas.SetTop(crossCursor, (ScreenLayoutCanvas.Height-2*_marginWidth) * item.ScreenCursorPos.Y - size * 3 / 2 + _marginWidth);
                }
            }
            // Guides are sent only when the caller asks. drawCursor asks, so every screen redraw
            // also updates the projectors.
            if (blnSendScreenCursorInfo)
            {
                ShowGuide(mgrObj.ShowGuideType);
            }
        }

        /// <summary>
        /// キーボード移動量補正
        /// </summary>
        /// <param name="movePixel"></param>
        /// <param name="positionX"></param>
        /// <param name="positionY"></param>
        /// <param name="blnDirectionX"></param>
        /// <returns></returns>
        private double JudgeKeyBoardMoveInterval(double movePixel, double positionX, double positionY, bool blnDirectionX)
        {
            // The position is converted to layout space first, without the 100 margin, before
            // testing which projector contains it.
            var actualPosX = positionX - _marginWidth;
            var actualPosY = positionY - _marginWidth;
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                // The first projector whose cell contains the point decides the step size, and the
                // scan stops there.
                foreach (var info in _pjLayoutJsonData.pjInfoList)
                {
                    var pjInfo = _pjLocationInfos.FirstOrDefault(o => o.pj == info.pj);
                    if (pjInfo != null)
                    {
                        if (actualPosX >= pjInfo.colIndex * _pjDefaultWidth && actualPosX <= (pjInfo.colIndex + 1) * _pjDefaultWidth
                            && actualPosY >= pjInfo.rowIndex * _pjDefaultHeight && actualPosY <= (pjInfo.rowIndex + pjInfo.rowSpan) * _pjDefaultHeight)
                        {
                            var pjRes = GetPjResolution(info.pj);
                            if (blnDirectionX)
                            {
                                if (info.rotation == 0 || info.rotation == 180)
                                {
                                    // The key step is scaled so one step moves about one native
                                    // projector pixel. For example, 8 px on a 1920-wide projector
                                    // drawn 3840 wide becomes 16 layout units.
                                    movePixel = movePixel * _pjDefaultWidth / pjRes.Width;
                                }
                                else
                                {
                                    // On a 90 or 270 degree tile the projector's native height
                                    // runs along the layout's horizontal axis. A native height of
                                    // 1080 on a 2160-wide portrait tile turns 8 into 16.
                                    movePixel = movePixel * _pjDefaultWidth / pjRes.Height;
                                }
                            }
                            else
                            {
                                if (info.rotation == 0 || info.rotation == 180)
                                {
                                    // Vertical steps also scale by rowSpan because a spanning
                                    // projector is drawn over several rows.
                                    movePixel = movePixel * _pjDefaultHeight * pjInfo.rowSpan / pjRes.Height;
                                }
                                else
                                {
                                    movePixel = movePixel * _pjDefaultHeight * pjInfo.rowSpan / pjRes.Width;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            // When no projector contains the point, the step comes back unchanged.
            return movePixel;
        }

        /// <summary>
        /// カメラ座標をプロパテ座標に変換する
        /// </summary>
        /// <param name="cameraPoints">カメラ座標</param>
        /// <param name="pjPoints">プロパテ座標</param>
        private void ConvertCameraPoint2Pj(List<IIAPoint> cameraPoints, ref List<CursorInfoJson> pjPoints)
        {
            pjPoints.Clear();
            pjPoints.Add(new CursorInfoJson()
            {
                pj = 0,
                cursor_index = 0,
                cursor = new PointF(0, 0),
            });
            pjPoints.Add(new CursorInfoJson()
            {
                pj = 1,
                cursor_index = 1,
                cursor = new PointF(1910, 10),
            });
            pjPoints.Add(new CursorInfoJson()
            {
                pj = 2,
                cursor_index = 2,
                cursor = new PointF(1910, 1070),
            });
            pjPoints.Add(new CursorInfoJson()
            {
                pj = 3,
                cursor_index = 3,
                cursor = new PointF(10, 1070),
            });
        }

        /// <summary>
        /// プロパテ座標をスクリーン座標に変換する
        /// </summary>
        /// <param name="pjId">プロパテId番</param>
        /// <param name="pjPoint">プロパテ座標</param>
        /// <param name="screenPoint">スクリーン座標</param>
        private void ConvertPjPoint2Screen(int pjId, IIAPoint pjPoint, ref IIAPoint screenPoint)
        {
            // Converts a native projector pixel on one projector into a 0 to 1 position over the
            // whole tile grid, which is what ScreenCursorPos stores.
            var pjInfo = _pjLocationInfos.FirstOrDefault(o => o.pj == pjId);
            double totalWidth = _pjDefaultWidth * _pjLayoutJsonData.max_horizontial;
            double totalHeight = _pjDefaultHeight * _pjLayoutJsonData.max_vertical;
            // The pixel is first turned into layout units within the tile, undoing the tile's
            // rotation.
            var pjPos = RotationPjPositionConvertToScreen(pjPoint, pjId);
            if (pjInfo != null)
            {
                // X is the column offset plus the in-projector position, divided by the full
                // layout width. With 2 columns of 3840, column 1 at x 960 gives (3840 + 960) /
                // 7680 = 0.625.
                screenPoint.X = (pjInfo.colIndex * _pjDefaultWidth + pjPos.X) / totalWidth;
                if (pjInfo.rowSpan != 1)
                {
                    // A spanned projector starts at its row offset and stretches its Y over its
                    // rowSpan rows.
                    screenPoint.Y = (pjInfo.rowIndex * _pjDefaultHeight + pjInfo.rowSpan * pjPos.Y) / totalHeight;
                }
                else
                {
                    screenPoint.Y = (pjInfo.rowIndex * _pjDefaultHeight + pjPos.Y) / totalHeight;
                }

            }
            else
            {
                // With no cell for the projector, an error is logged and screenPoint keeps
                // whatever values the caller passed in.
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjInfo is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// スクリーン座標をプロパテ座標に変換する
        /// </summary>
        /// <param name="screenPoint">スクリーン座標</param>
        /// <param name="pjId">プロパテId番</param>
        /// <param name="pjPoint">プロパテ座標</param>
        private void ConvertScreenPoint2Pj(IIAPoint screenPoint, ref int pjId, ref IIAPoint pjPoint)
        {
        }

        /// <summary>
        /// スクリーン座標をカメラ座標に変換
        /// </summary>
        /// <param name="screenPoint">スクリーン座標</param>
        /// <param name="pjPoint">カメラ座標</param>
        private void ConvertScreenToCamera(IIAPoint screenPoint, ref IIAPoint pjPoint)
        {
        }


        /// <summary>
        /// 同座標列でちいないpjのrow cols回数取得
        /// </summary>
        /// <param name="list"></param>
        /// <param name="vIdx"></param>
        /// <param name="vMax"></param>
        /// <param name="upOffset"></param>
        /// <param name="lowOffset"></param>
        private void getRowSpan(List<PjInfoJson> list, int vIdx, int vMax, ref int upOffset, ref int lowOffset)
        {
            // Counts the empty rows above and below vIdx in one column. InitPjLayoutData uses the
            // result to stretch a projector over rows that no other projector in its column uses.
            bool rowUsed = false;
            int upCount = 1;
            int downCount = 1;
            // The search runs upward until it finds a row used in this column. If one is found,
            // upCount resets to 1, so upOffset is 0 and the span never extends upward.
            while (vIdx - upCount >= 0)
            {
                foreach (var item in list)
                {
                    if (item.vertical == vIdx - upCount)
                    {
                        rowUsed = true;
                        break;
                    }
                }
                if (rowUsed)
                {
                    upCount = 1;
                    break;
                }
                upCount++;
            }
            // For a column with projectors at rows 0 and 3 and vMax 4, vIdx 0 finds rows 1 and 2
            // empty, so downCount ends at 3 and lowOffset is 2, a rowSpan of 3.
            rowUsed = false;
            // This searches downward for the next used row, so lowOffset counts the empty rows
            // below vIdx, stopping at vMax.
            while (vIdx + downCount < vMax)
            {
                foreach (var item in list)
                {
                    if (item.vertical == vIdx + downCount)
                    {
                        rowUsed = true;
                        break;
                    }
                }
                if (rowUsed)
                {
                    break;
                }
                downCount++;
            }
            upOffset = upCount - 1;
            lowOffset = downCount - 1;
        }

        /// <summary>
        /// カーソルを移動する（表示範囲内に制限）
        /// </summary>
        /// <param name="crossCursorUserControl">カーソル</param>
        /// <param name="moveX">X方向の移動量</param>
        /// <param name="moveY">Y方向の移動量</param>
        private void MoveCursor(CrossCursorUserControl crossCursorUserControl, double moveX, double moveY)
        {
            double left = Canvas.GetLeft(crossCursorUserControl);
            double top = Canvas.GetTop(crossCursorUserControl);
            double newLeft;
            double newTop;
            if (_viewModel.Coordinate == 0)
            {
                // In the camera view the cursor centre is clamped to the sketchpad, so half the
                // control may hang past each edge.
                double maxLeft = Sketchpad.ActualWidth - crossCursorUserControl.ActualWidth / 2;
                // For a 1920-wide sketchpad and a 51-wide control, maxLeft is 1894.5, which keeps
                // the centre at 1920 at most.
                double maxTop = Sketchpad.ActualHeight - crossCursorUserControl.ActualHeight / 2;
                double minLeft = -crossCursorUserControl.ActualWidth / 2;
                double minTop = -crossCursorUserControl.ActualHeight / 2;
                newLeft = left + moveX;
                if (newLeft < minLeft)
                {
                    newLeft = minLeft;
                }
                if (newLeft > maxLeft)
                {
                    newLeft = maxLeft;
                }
                newTop = top + moveY;
                if (newTop < minTop)
                {
                    newTop = minTop;
                }
                if (newTop > maxTop)
                {
                    newTop = maxTop;
                }
            }
            else
            {
                // In the screen view the bounds shift by the margin so the centre stays within the
                // projector grid.
                double maxLeft = ScreenLayoutGrid.ActualWidth - crossCursorUserControl.ActualWidth / 2 + _marginWidth;
                double maxTop = ScreenLayoutGrid.ActualHeight - crossCursorUserControl.ActualHeight / 2 + _marginWidth;
                double minLeft = -crossCursorUserControl.ActualWidth / 2 + _marginWidth;
                double minTop = -crossCursorUserControl.ActualHeight / 2 + _marginWidth;
                newLeft = left + moveX;
                if (newLeft < minLeft)
                {
                    newLeft = minLeft;
                }
                if (newLeft > maxLeft)
                {
                    newLeft = maxLeft;
                }
                newTop = top + moveY;
                if (newTop < minTop)
                {
                    newTop = minTop;
                }
                if (newTop > maxTop)
                {
                    newTop = maxTop;
                }
            }
            // Each axis is clamped on its own, so a cursor pushed into a corner can still slide
            // along the free edge.
            Canvas.SetLeft(crossCursorUserControl, newLeft);
            Canvas.SetTop(crossCursorUserControl, newTop);
            // Only the camera view has connecting lines to update.
            if (_viewModel.Coordinate != 1)
            {
                CursorLineChange(crossCursorUserControl, newLeft, newTop);
            }
        }

        /// <summary>
        /// 矢印キーを押した時のカーソル移動
        /// </summary>
        /// <param name="isNext"></param>
        private void SelectNextorLastCursor(bool isNext)
        {
            // Acts only when something is selected. A multi-selection collapses to the neighbour
            // of its first cursor.
            if (_curSelectedCursors.Count > 0)
            {
                // Works on the controls of the visible view, as the drawing code does.
                var cursorList = _cameraLayoutCursorList;
                if (_viewModel.Coordinate == 1)
                {
                    cursorList = _screenLayoutCursorList;
                }
                var Id = _curSelectedCursors[0].CusorId;
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                // With five cursors, stepping forward from ID 4 finds no ID 5, and since 5 equals
                // the count the selection wraps to ID 0.
                if (isNext)
                {
                    // The selection steps to the next ID. Past the last one it wraps to 0, but
                    // only when the IDs are contiguous from 0.
                    if (cursorList.Where(c => c.CusorId == Id + 1).ToList().Count > 0)
                    {
                        Id = Id + 1;
                        _IskeyboradMove = true;
                    }
                    else if ((Id + 1) == cursorList.Count)
                    {
                        Id = 0;
                        _IskeyboradMove = true;
                    }
                }
                else
                {
                    if (cursorList.Where(c => c.CusorId == Id - 1).ToList().Count > 0)
                    {
                        Id = Id - 1;
                        _IskeyboradMove = true;
                    }
                    else if (Id - 1 < 0)
                    {
                        // Stepping back from ID 0 wraps to the last position, Count - 1. When
                        // neither branch applies, the same cursor is selected again.
                        Id = cursorList.Count - 1;
                        _IskeyboradMove = true;
                    }
                }
                // Every control is recoloured: the chosen one in the view's selection colour and
                // all others gold.
                foreach (var item in cursorList)
                {
                    if (item.CusorId == Id)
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
                        _curSelectedCursorIds.Add(Id);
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

        /// <summary>
        /// テンキーからのキー入力に対応してカーソルを移動
        /// </summary>
        /// <param name="cursorId"></param>
        private void SelectCursorById(int cursorId)
        {
            // blnFlag records whether the selection actually changes, so the guides are not resent
            // for a repeated request.
            bool blnFlag = false;
            var cursorList = _cameraLayoutCursorList;
            if (_viewModel.Coordinate == 1)
            {
                cursorList = _screenLayoutCursorList;
            }
            // Typed numbers above the largest ID are ignored. The caller passes the typed value
            // minus 1, so typing 1 selects ID 0.
            if (cursorList.Count == 0 || cursorId > cursorList.Max(c => c.CusorId))
            {
                return;
            }
            // The flag is also set when nothing was selected before.
            if (_curSelectedCursors.Count == 0 || _curSelectedCursors[0].CusorId != cursorId)
            {
                blnFlag = true;
            }
            // The matching control becomes the only selection, replacing any multi-selection.
            foreach (var item in cursorList)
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
            // Projector guides are refreshed only when the selection changed, which avoids
            // resending the same cursors.
            if (_viewModel.Coordinate == 1 & blnFlag)
            {
                ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
                ShowGuide(contentsAreaObj.ShowGuideType);
            }
        }

        /// <summary>
        /// カメラ座標でドラック終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cursor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isCursorSettingMode)
            {
                return;
            }
            this._cursorActMode = CursorActionMode.CursorActionMode_NONE;

            // Captures the cursor's centre into the model for every selected cursor when a
            // camera-view drag ends.
            CrossCursorUserControl cursor = sender as CrossCursorUserControl;
            if (_isDragging)
            {

                _isDragging = false;
                cursor.ReleaseMouseCapture();

                foreach (var item in _curSelectedCursors)
                {
                    int cursorID = item.CusorId;
                    if (cursorID >= 0 && cursorID < _viewModel.CursorCollenction.Count)
                    {
                        // Positions are written back on mouse-up only. During a camera drag the
                        // model keeps the old values.
                        var info = _viewModel.CursorCollenction.First(o => o.CursorID == cursorID);
                        var left = Canvas.GetLeft(item);
                        var top = Canvas.GetTop(item);
                        // The inverse of drawCameraCursor's placement: Left 909 plus half of 102
                        // gives 960, and 960 / 1920 = 0.5.
                        var posX = (left + item.ActualWidth / 2) / Sketchpad.ActualWidth;
                        var posY = (top + item.ActualHeight / 2) / Sketchpad.ActualHeight;
                        info.CursorPos = new IIAPoint() { X = posX, Y = posY };
                    }
                }
            }
        }

        /// <summary>
        /// カメラ座標でドラック中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cursor_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isCursorSettingMode)
            {
                return;
            }
            var cursor = sender as CrossCursorUserControl;
            // Moves happen only while the left button is still down, so a drag ends quietly if the
            // button was released without this control seeing the release.
            if (_isDragging && e.LeftButton == MouseButtonState.Pressed)
            {
                // ドラッグ開始位置から現在の位置へのベクトルを計算
                var currentMousePosition = e.GetPosition(Sketchpad);
                // Movement uses the delta since the last event so all selected cursors move
                // together with their spacing unchanged.
                var deltaX = currentMousePosition.X - _lastMousePosition.X;
                var deltaY = currentMousePosition.Y - _lastMousePosition.Y;
                foreach (var item in _curSelectedCursors)
                {
                    MoveCursor(item, deltaX, deltaY);
                }
                _lastMousePosition = currentMousePosition;
            }
        }

        /// <summary>
        /// カメラ座標でドラック開始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cursor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starts a camera-view drag on the pressed cursor.
            CrossCursorUserControl cursor = sender as CrossCursorUserControl;
            if (!_isCursorSettingMode)
            {
                return;
            }
            this._cursorActMode = CursorActionMode.CursorActionMode_Drage;

            // 選択中カーソルIDリスと存在しない場合、選択状態を上書きする
            if (_curSelectedCursors.Count <= 0 || !_curSelectedCursorIds.Contains(cursor.CusorId))
            {
                // Pressing an already selected cursor keeps the whole selection, so a group moves
                // together. Pressing any other cursor replaces the selection with that cursor
                // alone.
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                _curSelectedCursors.Add(cursor);
                _curSelectedCursorIds.Add(cursor.CusorId);
                // カメラカーソルを描画しなおす
                foreach (var item in _cameraLayoutCursorList)
                {
                    if (item == cursor)
                    {
                        item.CursorColor = Brushes.Red;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.Red;
                    }
                    else
                    {
                        item.CursorColor = Brushes.Gold;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.Gold;
                    }
                }
            }
            //
            _isDragging = true;
            _dragStartPosition = e.GetPosition(cursor);
            // The first move's delta is measured from this point on the sketchpad, not from the
            // cursor.
            _lastMousePosition = e.GetPosition(Sketchpad);
            // Capturing the mouse keeps move and up events coming when the pointer leaves the
            // small cursor control.
            cursor.CaptureMouse();
        }

        /// <summary>
        /// スクリーン座標でドラック終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScreenCursor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isCursorSettingMode)
            {
                return;
            }
            this._cursorActMode = CursorActionMode.CursorActionMode_NONE;

            // Ends a screen-view drag. The positions were already written during the moves, and
            // they are recomputed once more here from the final control positions.
            CrossCursorUserControl cursor = sender as CrossCursorUserControl;
            if (_isDragging)
            {
                _isDragging = false;
                cursor.ReleaseMouseCapture();
                foreach (var item in _curSelectedCursors)
                {
                    int cursorID = item.CusorId;
                    if (cursorID >= 0 && cursorID < _viewModel.CursorCollenction.Count)
                    {
                        var info = _viewModel.CursorCollenction.First(o => o.CursorID == cursorID);
                        var left = Canvas.GetLeft(item);
                        var top = Canvas.GetTop(item);
                        // The inverse of drawScreenCursor's placement: a centre at 3940 on a
                        // 7880-wide canvas gives (3940 - 100) / 7680 = 0.5.
                        var posX = (left + item.ActualWidth / 2 - _marginWidth) / (ScreenLayoutCanvas.ActualWidth - 2 * _marginWidth);
                        var posY = (top + item.ActualHeight / 2 - _marginWidth) / (ScreenLayoutCanvas.ActualHeight - 2 * _marginWidth);
                        info.ScreenCursorPos = new IIAPoint() { X = posX, Y = posY };
                    }
                }
                // This local shadows the field of the same name. ShowGuide still reads the field,
                // and the local only supplies the guide type.
                ContentsOutlineObject _contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
                ShowGuide(_contentsAreaObj.ShowGuideType);
            }
        }

        /// <summary>
        /// スクリーン座標でドラック中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScreenCursor_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isCursorSettingMode)
            {
                return;
            }
            var cursor = sender as CrossCursorUserControl;
            if (_isDragging && e.LeftButton == MouseButtonState.Pressed)
            {
                // Positions are taken relative to the screen canvas, so the deltas are in canvas
                // units, the same units as Canvas.Left.
                var currentMousePosition = e.GetPosition(ScreenLayoutCanvas);
                var deltaX = currentMousePosition.X - _lastMousePosition.X;
                var deltaY = currentMousePosition.Y - _lastMousePosition.Y;
                // In screen view the model and projector guides are updated on every move, not
                // only on release.
                _lastMousePosition = currentMousePosition;
                foreach (var item in _curSelectedCursors)
                {
                    // Each cursor is moved and clamped first, and its model position is then read
                    // back from the clamped control.
                    MoveCursor(item, deltaX, deltaY);
                    int cursorID = item.CusorId;
                    if (cursorID >= 0 && cursorID < _viewModel.CursorCollenction.Count)
                    {
                        var info = _viewModel.CursorCollenction.First(o => o.CursorID == cursorID);
                        var left = Canvas.GetLeft(item);
                        var top = Canvas.GetTop(item);
                        var posX = (left + item.ActualWidth / 2 - _marginWidth) / (ScreenLayoutCanvas.ActualWidth - 2 * _marginWidth);
                        var posY = (top + item.ActualHeight / 2 - _marginWidth) / (ScreenLayoutCanvas.ActualHeight - 2 * _marginWidth);
                        info.ScreenCursorPos = new IIAPoint() { X = posX, Y = posY };
                    }
                }
                // Sending guides on every move makes the projectors show the cursor while it is
                // still being dragged.
                ContentsOutlineObject _contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
                ShowGuide(_contentsAreaObj.ShowGuideType);
            }
        }

        /// <summary>
        /// スクリーン座標でドラック開始
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScreenCursor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_isCursorSettingMode)
            {
                return;
            }
            // Same selection rules as the camera press, with white for selection and the screen
            // cursor list.
            this._cursorActMode = CursorActionMode.CursorActionMode_Drage;
            CrossCursorUserControl cursor = sender as CrossCursorUserControl;
            if (_curSelectedCursors.Count <= 0 || !_curSelectedCursorIds.Contains(cursor.CusorId))
            {
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                _curSelectedCursors.Add(cursor);
                _curSelectedCursorIds.Add(cursor.CusorId);
                //スクリーンカーソルを描画しなおす
                foreach (var item in _screenLayoutCursorList)
                {
                    if (item == cursor)
                    {
                        item.CursorColor = Brushes.White;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.White;
                    }
                    else
                    {
                        item.CursorColor = Brushes.Gold;
                        item.FontSize = 17 / _viewModel.Scale;
                        item.Foreground = Brushes.Gold;
                    }
                }
            }
            //
            _isDragging = true;
            _dragStartPosition = e.GetPosition(cursor);
            _lastMousePosition = e.GetPosition(ScreenLayoutCanvas);
            // Capturing keeps the moves and the release coming to this cursor while the pointer is
            // outside it.
            cursor.CaptureMouse();
        }

        /// <summary>
        /// カーソルを作成する
        /// </summary>
        /// <param name="size">カーソルのサイズ</param>
        /// <param name="item">対応するInfo</param>
        /// <returns>CrossCursorUserControl</returns>
        public CrossCursorUserControl createCrossCursor(double size, CrossCursorInfo item)
        {
            // Builds a cursor control sized from the zoom, named and labelled from the cursor's
            // id, with its label placed by its grid position.
            CrossCursorUserControl crossCursor = new CrossCursorUserControl();
            // The last three characters of the name are the zero-padded ID that CursorLineChange
            // parses. IDs of 1000 or more would break this.
            crossCursor.Name = "Cursor" + item.CursorID.ToString("000");
            // The control is three cursor sizes square, which is why placement code offsets by 1.5
            // sizes to centre it.
            crossCursor.Width = 3 * size;
            crossCursor.Height = 3 * size;
            crossCursor.CusorId = item.CursorID;
            // The label is one-based, matching digit selection, where typing 1 picks ID 0.
            crossCursor.ShowText = (item.CursorID + 1).ToString();
            crossCursor.CursorColor = Brushes.Gold;
            crossCursor.FontSize = 17 / _viewModel.Scale;
            crossCursor.Foreground = Brushes.Gold;
            // The label is placed on the side toward the grid centre. Integer halving means that
            // with HorGridNum 3 only column 0 counts as the left half.
            if (item.PosX + 1 <= _viewModel.HorGridNum / 2 && item.PosY + 1 <= _viewModel.VerGridNum / 2)
            {
                // With a 4 by 2 grid, the cursor at column 0, row 0 has PosX + 1 = 1 <= 2 and PosY
                // + 1 = 1 <= 1, so its label goes right and down.
                crossCursor.TextShowPosition = TextShowPosition.RightDown;
            }
            else if (item.PosX + 1 <= _viewModel.HorGridNum / 2 && item.PosY + 1 > _viewModel.VerGridNum / 2)
            {
                crossCursor.TextShowPosition = TextShowPosition.RightUp;
            }
            else if (item.PosX + 1 > _viewModel.HorGridNum / 2 && item.PosY + 1 <= _viewModel.VerGridNum / 2)
            {
                crossCursor.TextShowPosition = TextShowPosition.LeftDown;
            }
            else if (item.PosX + 1 > _viewModel.HorGridNum / 2 && item.PosY + 1 > _viewModel.VerGridNum / 2)
            {
                crossCursor.TextShowPosition = TextShowPosition.LeftUp;
            }
            return crossCursor;

        }

        /// <summary>
        /// カーソルラインを変更する
        /// </summary>
        /// <param name="cursor">カーソル</param>
        /// <param name="dLeft">カーソル位置</param>
        /// <param name="dTop">カーソル位置</param>
        private void CursorLineChange(CrossCursorUserControl cursor, double dLeft, double dTop)
        {
            // The ID comes from the control name, not from CusorId, so the name format from
            // createCrossCursor must be kept.
            int.TryParse((cursor.Name).Substring((cursor.Name).Length - 3), out int result);
            List<Line> lines = new List<Line>();
            foreach (var item in this.Sketchpad.Children)
            {
                if (item is Line)
                {
                    var currentLine = (Line)item;
                    // The ID is matched as the start or the end of a line name. "^line5to" does
                    // not match line15to because the name must continue with "to" right after the
                    // 5.
                    if (System.Text.RegularExpressions.Regex.IsMatch(currentLine.Name, "^line" + result.ToString() + "to"))
                    {
                        lines.Add(currentLine);
                    }
                    else if (System.Text.RegularExpressions.Regex.IsMatch(currentLine.Name, "to" + result.ToString() + "$"))
                    {
                        lines.Add(currentLine);
                    }
                }

            }
            foreach (var item in lines)
            {
                // Matching lines are removed and added back after their endpoint is moved.
                this.Sketchpad.Children.Remove(item);
            }
            foreach (var item in lines)
            {
                // This tests the name as a substring, so cursor 1 also matches line10 and line12.
                if (item.Name.Contains("line" + cursor.CusorId.ToString()))
                {
                    // Both axes use ActualHeight as the half size, which relies on cursor controls
                    // being square.
                    item.X1 = dLeft + cursor.ActualHeight / 2;
                    item.Y1 = dTop + cursor.ActualHeight / 2;
                }
                else
                {
                    item.X2 = dLeft + cursor.ActualHeight / 2;
                    item.Y2 = dTop + cursor.ActualHeight / 2;
                }
                this.Sketchpad.Children.Add(item);
            }
        }

        /// <summary>
        /// カーソルデータをlibに渡す用
        /// </summary>
        private void PrepareLibCursorData(int cursorType = 0)
        {
            // オブジェクト登録
            ContentsOutlineObject mgrObject = (ContentsOutlineObject)MasterDataManager.Default.GetObject(_viewModel.ObjectId);
            mgrObject.ContetnsOutlinePointList.Clear();

            // NumV and NumH are stored on the object because the file builder reads the grid size
            // from there, not from the view model.
            mgrObject.NumV = _viewModel.VerGridNum;
            mgrObject.NumH = _viewModel.HorGridNum;

            for (int i = 0; i < _viewModel.CursorCollenction.Count; i++)
            {
                // Sorted by id so that list index equals cursor id, which the file builder relies
                // on when it reads points by row-major index.
                CrossCursorInfo crossCursorItem = _viewModel.CursorCollenction.OrderBy(o => o.CursorID).ToList()[i];

                ContentsOutlinePoint contentsOutlinePoint = new ContentsOutlinePoint();
                IIAVector3 centerPoint = new IIAVector3();
                // Type 0 writes camera pixel positions, type 1 writes native projector pixel
                // positions, and type 2 writes stitched-image pixel positions. The image size must
                // be loaded before type 2 runs.
                if (cursorType == 0)
                {
                    // CameraId [0-]
                    contentsOutlinePoint.LayoutNo = crossCursorItem.CameraId;
                    // The camera layout list is indexed by CameraId, so CameraId must be a valid
                    // list index.
                    string camObjId = mgrObject.CamLayoutInfo.CamLayoutList[crossCursorItem.CameraId].CameraID;
                    CameraObject camObjet = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(camObjId);
                    centerPoint.X = (float)crossCursorItem.CursorPos.X * camObjet.SettingInfo.ImageWidth;
                    centerPoint.Y = (float)crossCursorItem.CursorPos.Y * camObjet.SettingInfo.ImageHeight;
                }
                else if (cursorType == 1)
                {
                    var cursorPos = new System.Windows.Point();
                    // ProjectId [0-]
                    var pjId = GetProjectId(crossCursorItem.ScreenCursorPos.X, crossCursorItem.ScreenCursorPos.Y, ref cursorPos,true);
                    if (pjId >= 0)
                    {
                        // 回転はしない状態のスクリーン座標でのカーソル位置を求める
                        var pjPos = NoRotationScreenConvertToPjPosition(new IIAPoint() { X = cursorPos.X, Y = cursorPos.Y }, pjId);
                        contentsOutlinePoint.LayoutNo = pjId;
                        centerPoint.X = (float)pjPos.X;
                        centerPoint.Y = (float)pjPos.Y;
                    }
                }
                else if (cursorType == 2)
                {
                    // 自動検出の原始データを基に、画像の幅と高さをmaskinfoに与える
                    centerPoint.X = (float)crossCursorItem.CursorPos.X * _stitchedImageWidth;
                    centerPoint.Y = (float)crossCursorItem.CursorPos.Y * _stitchedImageHeight;
                }
                contentsOutlinePoint.ConfigInfo.Center = centerPoint;
                mgrObject.ContetnsOutlinePointList.Add(contentsOutlinePoint);
            }
        }

        /// <summary>
        /// libに渡す情報
        /// </summary>
        /// <returns></returns>
        private IIAAutoScreenProject CreateIIAAutoScreenProjectForOutputFile(ContentsOutlineObject contentsOutlineObject, int cursorType)
        {
            // Builds the library description from the layout object: projector and camera grids
            // with devices, overlap, margins, screen type, and one cursor per grid cell in the
            // chosen coordinate type.
            IIAAutoScreenProject iAutoScreenProject = new IIAAutoScreenProject();
            // Only type 1 uses the projector coordinate system; types 0 and 2 are passed as camera
            // coordinates.
            int coordinate = (cursorType == 1) ? 1 : 0;
            iAutoScreenProject.Coordinate = coordinate;

            //キャリブライブラリにはOpenCV座標系で渡す必要がある
            if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
            {
                // Landscape passes the counts as they are, while the portrait branch below swaps
                // horizontal and vertical for both projectors and cameras.
                iAutoScreenProject.ProjectorLayout.HorNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
                iAutoScreenProject.ProjectorLayout.VerNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
                iAutoScreenProject.ProjectorLayout.StackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;

                iAutoScreenProject.CameraLayout.HorNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumH;
                iAutoScreenProject.CameraLayout.VerNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumV;
                iAutoScreenProject.CameraLayout.CameraLayoutShape = contentsOutlineObject.LayoutType + 1;
            }
            else
            {
                iAutoScreenProject.ProjectorLayout.HorNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
                iAutoScreenProject.ProjectorLayout.VerNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
                iAutoScreenProject.ProjectorLayout.StackNum = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;

                iAutoScreenProject.CameraLayout.HorNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumV;
                iAutoScreenProject.CameraLayout.VerNum = contentsOutlineObject.CamLayoutInfo.CamLayoutNumH;
                iAutoScreenProject.CameraLayout.CameraLayoutShape = contentsOutlineObject.LayoutType + 1;
            }
            // プロパDevIDのリストをコントローラリストに変換して渡す

            int camlistIndex = 0;
            // The local names are swapped: pjLayoutNumV holds H and pjLayoutNumH holds V, so the
            // loops still walk rows by columns.
            int pjLayoutNumV = contentsOutlineObject.PjLayoutInfo.PjLayoutNumH;
            int pjLayoutNumH = contentsOutlineObject.PjLayoutInfo.PjLayoutNumV;
            int pjLayoutNumS = contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
            for (int pjY = 0; pjY < pjLayoutNumH; pjY++)
            {
                for (int pjX = 0; pjX < pjLayoutNumV; pjX++)
                {
                    // camlistIndex is the row-major PjLayoutList entry for this grid cell. Its
                    // stack members are read from DevicseID by stack index.
                    camlistIndex = pjY * pjLayoutNumV + pjX;
                    for (int pjS = 0; pjS < pjLayoutNumS; pjS++)
                    {
                        // 画像の歪みは、縦：横、プロパ座標出力は、横：縦
                        int indexCount = camlistIndex * pjLayoutNumS + pjS;
                        // The flat index includes the stack, for example entry 3 with stack 2
                        // gives 6 and 7, and PositionTranslate maps it into the library's
                        // orientation-dependent grid.
                        var pos = _autoGeoBlendController.PositionTranslate(indexCount, contentsOutlineObject.PjLayoutInfo.PjLayoutNumH, contentsOutlineObject.PjLayoutInfo.PjLayoutNumV, contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.OrientationModeSelectIndex);
                        var pjLayout = contentsOutlineObject.PjLayoutInfo.PjLayoutList.ElementAt(camlistIndex);
                        var pjObject = IIAController.Controller.MasterDataManager.Default.GetObject(pjLayout.DevicseID[pjS]);
                        // A missing projector gives 0 here and is skipped by the null check below.
                        int pjWidth = (int)(((ProjectorObject)pjObject)?.ProjectorInfo.ResolutionWidth ?? 0); // pjLayout.ProjResWidth;
                        int pjHeight = (int)(((ProjectorObject)pjObject)?.ProjectorInfo.ResolutionHeight ?? 0); // pjLayout.ProjResHeight;
                        if (pjObject != null)
                        {
                            var pjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ((ProjectorObject)pjObject).ObjId);
                            var geoSetting = new IIAPjObject();
                            geoSetting.PjDevice = pjController.iiaPjDevice;
                            var para = new RmiaPjSetting();
                            para.PjResolution.Width = ((ProjectorObject)pjObject).ProjectorInfo.ResolutionWidth; //pjWidth;
                            para.PjResolution.Height = ((ProjectorObject)pjObject).ProjectorInfo.ResolutionHeight; //pjHeight;
                            // The rotated-orientation branch swaps H and V, so for 90/270 layouts
                            // the library receives a transposed projector and camera grid.
                            geoSetting.RmiaPjSetting = para;
                            // Item2 goes into the slot that OutputGeoIniFile later reads back as
                            // the row (pjY) through GetProjector, and Item1 into the column.
                            iAutoScreenProject.ProjectorLayout.SetProjector(pos.Item2, pos.Item1, pjS, geoSetting);
                        }
                    }
                }
            }

            //マージン算出 正方向に膨張
            RmiaProjectionInfo rmiaProjectionInfo = default;
            // Overlap stays 0 on an axis with a single projector, whatever the saved setting.
            double blendingX = 0;
            if (contentsOutlineObject.PjLayoutInfo.PjLayoutNumH > 1)
            {
                // -1 asks the library to find the overlap automatically. Single-column layouts
                // send 0.
                blendingX = contentsOutlineObject.PjLayoutInfo.BlendingX_Overlap_Auto ? -1 : contentsOutlineObject.PjLayoutInfo.BlendingX_Overlap_Pixel;
            }
            double blendingY = 0;
            if (contentsOutlineObject.PjLayoutInfo.PjLayoutNumV > 1)
            {
                blendingY = contentsOutlineObject.PjLayoutInfo.BlendingY_Overlap_Auto ? -1 : contentsOutlineObject.PjLayoutInfo.BlendingY_Overlap_Pixel;
            }
            if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
            {
                // Landscape sends (X, Y) overlaps, and portrait sends them swapped, matching the
                // swapped projector grid.
                rmiaProjectionInfo.EdgeBlendOverlap = new RmiaSize2D(blendingX, blendingY);
                rmiaProjectionInfo.ScreenType = (RmiaScreenType)(contentsOutlineObject.ScreenType + 1);
            }
            else
            {
                rmiaProjectionInfo.EdgeBlendOverlap = new RmiaSize2D(blendingY, blendingX);
                RmiaScreenType screenType = (RmiaScreenType)(contentsOutlineObject.ScreenType + 1);
                // A rotated wall swaps the curvature direction, so cylindrical and inverted-U
                // screens trade types.
                if (screenType == RmiaScreenType.RmiaGCScreenType_HorizontalCurve)
                {
                    screenType = RmiaScreenType.RmiaGCScreenType_VerticalCurve;
                }
                else if (screenType == RmiaScreenType.RmiaGCScreenType_VerticalCurve)
                {
                    screenType = RmiaScreenType.RmiaGCScreenType_HorizontalCurve;
                }
                rmiaProjectionInfo.ScreenType = screenType;
            }
            rmiaProjectionInfo.MarginEnable = contentsOutlineObject.MarginEnable;
            if (contentsOutlineObject.MarginSettings.Count == 0)
            {
                // With no saved margins, all four corners get (0, 0).
                double marginWidth = 0;
                // Margins are stored as percentages and passed as fractions: 5 becomes 0.05. The
                // code expects four entries in order LT, RT, RB, LB.
                rmiaProjectionInfo.MarginLeftTop = new RmiaPosition2D((double)marginWidth / 100, (double)marginWidth / 100);
                rmiaProjectionInfo.MarginRightTop = new RmiaPosition2D((double)marginWidth / 100, (double)marginWidth / 100);
                rmiaProjectionInfo.MarginRightBottom = new RmiaPosition2D((double)marginWidth / 100, (double)marginWidth / 100);
                rmiaProjectionInfo.MarginLeftBottom = new RmiaPosition2D((double)marginWidth / 100, (double)marginWidth / 100);
            }
            else
            {
                rmiaProjectionInfo.MarginLeftTop = new RmiaPosition2D(contentsOutlineObject.MarginSettings[0].X / 100, contentsOutlineObject.MarginSettings[0].Y / 100);
                rmiaProjectionInfo.MarginRightTop = new RmiaPosition2D(contentsOutlineObject.MarginSettings[1].X / 100, contentsOutlineObject.MarginSettings[1].Y / 100);
                rmiaProjectionInfo.MarginRightBottom = new RmiaPosition2D(contentsOutlineObject.MarginSettings[2].X / 100, contentsOutlineObject.MarginSettings[2].Y / 100);
                rmiaProjectionInfo.MarginLeftBottom = new RmiaPosition2D(contentsOutlineObject.MarginSettings[3].X / 100, contentsOutlineObject.MarginSettings[3].Y / 100);
            }
            iAutoScreenProject.ProjectionInfo = rmiaProjectionInfo;

            // カメラリスト CameraLayout
            //  CamLayoutNumH　 横軸
            //  CamLayoutNumV　  縦軸
            int camNumH = contentsOutlineObject.CamLayoutInfo.CamLayoutNumH;
            int camNumV = contentsOutlineObject.CamLayoutInfo.CamLayoutNumV;
            for (int camY = 0; camY < camNumV; camY++)
            {
                for (int camX = 0; camX < camNumH; camX++)
                {
                    // Cameras are visited in row-major order of the UI layout, and each one is
                    // placed at its translated library position.
                    int index = camY * camNumH + camX;
                    // 画像の歪みは、縦：横、カメラ座標出力は、横：縦
                    var pos = _autoGeoBlendController.PositionTranslate(index, contentsOutlineObject.CamLayoutInfo.CamLayoutNumH, contentsOutlineObject.CamLayoutInfo.CamLayoutNumV, 1, contentsOutlineObject.OrientationModeSelectIndex);
                    var camLayout = contentsOutlineObject.CamLayoutInfo.CamLayoutList.ElementAt(index);
                    var camObject = IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID);
                    if (camObject != null)
                    {
                        int indexPjLayoutStart = 0;
                        int indexPjLayoutEnd = 0;
                        if (contentsOutlineObject.LayoutType == 2)
                        {
                            // Layout type 2 uses the UI projector list to pick the first and last
                            // projector a camera covers, and other types use the plain list.
                            // FindIndex returns -1 if no match is found.
                            indexPjLayoutStart = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.UiPjObjIdList.ElementAt(0) == pjLayout.ObjId);
                            indexPjLayoutEnd = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.UiPjObjIdList.ElementAt(camLayout.UiPjObjIdList.Count - 1) == pjLayout.ObjId);
                        }
                        else
                        {
                            indexPjLayoutStart = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.PjObjIdList.ElementAt(0) == pjLayout.ObjId);
                            indexPjLayoutEnd = contentsOutlineObject.PjLayoutInfo.PjLayoutList.FindIndex(pjLayout => camLayout.PjObjIdList.ElementAt(camLayout.PjObjIdList.Count - 1) == pjLayout.ObjId);
                        }
                        // The start and end entries are multiplied by the stack count so that they
                        // point at the first stack member. With stack 2, entry 3 becomes flat
                        // index 6.
                        var posStart = _autoGeoBlendController.PositionTranslate(indexPjLayoutStart * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.PjLayoutInfo.PjLayoutNumH, contentsOutlineObject.PjLayoutInfo.PjLayoutNumV, contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.OrientationModeSelectIndex);
                        var posEnd = _autoGeoBlendController.PositionTranslate(indexPjLayoutEnd * contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.PjLayoutInfo.PjLayoutNumH, contentsOutlineObject.PjLayoutInfo.PjLayoutNumV, contentsOutlineObject.PjLayoutInfo.PjLayoutNumS, contentsOutlineObject.OrientationModeSelectIndex);
                        RmiaCaptureRange captureRange = default;
                        if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape)
                        {
                            // Capture ranges are 1-based. The start and end are swapped per axis
                            // to match each orientation's direction.
                            captureRange.lHorStartIdx = posStart.Item1 + 1;
                            captureRange.lHorEndIdx = posEnd.Item1 + 1;
                            captureRange.lVerStartIdx = posStart.Item2 + 1;
                            captureRange.lVerEndIdx = posEnd.Item2 + 1;
                        }
                        else if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                        {
                            captureRange.lHorStartIdx = posEnd.Item1 + 1;
                            captureRange.lHorEndIdx = posStart.Item1 + 1;
                            captureRange.lVerStartIdx = posEnd.Item2 + 1;
                            captureRange.lVerEndIdx = posStart.Item2 + 1;
                        }
                        else if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_Clockwise)
                        {
                            captureRange.lHorStartIdx = posStart.Item1 + 1;
                            captureRange.lHorEndIdx = posEnd.Item1 + 1;
                            captureRange.lVerStartIdx = posEnd.Item2 + 1;
                            captureRange.lVerEndIdx = posStart.Item2 + 1;
                        }
                        else if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Portrait_CounterClockwise)
                        {
                            captureRange.lHorStartIdx = posEnd.Item1 + 1;
                            captureRange.lHorEndIdx = posStart.Item1 + 1;
                            captureRange.lVerStartIdx = posStart.Item2 + 1;
                            captureRange.lVerEndIdx = posEnd.Item2 + 1;
                        }
                        var camController = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, ((CameraObject)camObject).ObjId);
                        // The range is stored on the camera controller, and OutputGeoIniFile reads
                        // it back with GetCaptureRange when it writes the camera lines.
                        camController.SetCaptureRange(captureRange);
                        var camSetting = new IIACamObject();
                        camSetting.AravisCamDevice = camController.iIAAravisCamDevice;
                        camSetting.NikonCamDevice = camController.iIANikonCamDevice;
                        camSetting.CamResolution = new Resolution()
                        {
                            Width = ((CameraObject)camObject).SettingInfo.ResolutionWidth,
                            Height = ((CameraObject)camObject).SettingInfo.ResolutionHeight
                        };
                        // Cameras follow the same row-then-column slot order as the projectors.
                        iAutoScreenProject.CameraLayout.SetCamera(pos.Item2, pos.Item1, camSetting);
                    }
                }
            }



            // カーソルリスト CursorLayout
            //  CamLayoutNumH　 横軸
            //  CamLayoutNumV　  縦軸
            if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
            {
                // The cursor grid is swapped for portrait, just like the projector and camera
                // grids.
                iAutoScreenProject.CursorLayout.HorNum = contentsOutlineObject.NumH;
                iAutoScreenProject.CursorLayout.VerNum = contentsOutlineObject.NumV;
            }
            else
            {
                iAutoScreenProject.CursorLayout.HorNum = contentsOutlineObject.NumV;
                iAutoScreenProject.CursorLayout.VerNum = contentsOutlineObject.NumH;
            }
            for (int camY = 0; camY < contentsOutlineObject.NumV; camY++)
            {
                for (int camX = 0; camX < contentsOutlineObject.NumH; camX++)
                {
                    int index = camY * contentsOutlineObject.NumH + camX;
                    // 画像の歪みは、縦：横、カメラ座標出力は、横：縦
                    var posCursor = _autoGeoBlendController.PositionTranslate(index, contentsOutlineObject.NumH, contentsOutlineObject.NumV, 1, contentsOutlineObject.OrientationModeSelectIndex);
                    // Points are read by row-major index, so PrepareLibCursorData must already
                    // have written one point per cursor in id order; a shorter list throws here.
                    var countourOutPoint = contentsOutlineObject.ContetnsOutlinePointList.ElementAt(index);
                    IIACursor cursor = new IIACursor();
                    if (cursorType == 0)
                    {
                        // For camera cursors LayoutNo holds the camera index. With a 2-wide camera
                        // grid, translated position (1, 0) gives -(0 * 2 + 1 + 1) = -2.
                        var posCam = _autoGeoBlendController.PositionTranslate(countourOutPoint.LayoutNo, contentsOutlineObject.CamLayoutInfo.CamLayoutNumH, contentsOutlineObject.CamLayoutInfo.CamLayoutNumV, 1, contentsOutlineObject.OrientationModeSelectIndex);
                        if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                            contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                        {
                            // Camera cursors are sent with negative 1-based camera IDs, so camera
                            // 0 becomes -1. Projector cursors stay 0-based and non-negative.
                            cursor.PjOrCameraId = -1 * (posCam.Item2 * contentsOutlineObject.CamLayoutInfo.CamLayoutNumH + posCam.Item1 + 1);
                        }
                        else
                        {
                            cursor.PjOrCameraId = -1 * (posCam.Item2 * contentsOutlineObject.CamLayoutInfo.CamLayoutNumV + posCam.Item1 + 1);
                        }
                        cursor.CursorPos = new RmiaPosition2D(countourOutPoint.ConfigInfo.Center.X, countourOutPoint.ConfigInfo.Center.Y);
                    }
                    else if (cursorType == 1)
                    {
                        var posCam = _autoGeoBlendController.PositionTranslate(countourOutPoint.LayoutNo, contentsOutlineObject.PjLayoutInfo.PjLayoutNumH, contentsOutlineObject.PjLayoutInfo.PjLayoutNumV, 1, contentsOutlineObject.OrientationModeSelectIndex);
                        if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                            contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                        {
                            // For projector cursors the translation uses a stack count of 1, so
                            // the id names a grid cell rather than a stack member.
                            cursor.PjOrCameraId = posCam.Item2 * contentsOutlineObject.PjLayoutInfo.PjLayoutNumH + posCam.Item1;
                        }
                        else
                        {
                            cursor.PjOrCameraId = posCam.Item2 * contentsOutlineObject.PjLayoutInfo.PjLayoutNumV + posCam.Item1;
                        }
                        // Every projector cursor is translated with the resolution of the first
                        // projector that master data holds, which assumes all projectors share one
                        // resolution.
                        var objId = contentsOutlineObject.PjLayoutInfo.PjLayoutList.SelectMany(pjLayout => pjLayout.DevicseID).First(id => IIAController.Controller.MasterDataManager.Default.GetObject(id) is ProjectorObject);
                        var pjObj = (ProjectorObject)IIAController.Controller.MasterDataManager.Default.GetObject(objId);
                        // The native pixel is translated into the library's orientation, using the
                        // width and height of the first projector found.
                        var newPos = _autoGeoBlendController.CoordinateTranslate(countourOutPoint.ConfigInfo.Center.X, countourOutPoint.ConfigInfo.Center.Y, pjObj.ProjectorInfo.ResolutionWidth, pjObj.ProjectorInfo.ResolutionHeight, contentsOutlineObject.OrientationModeSelectIndex);
                        cursor.CursorPos = new RmiaPosition2D(newPos.Item1, newPos.Item2);
                    }
                    else if (cursorType == 2)
                    {
                        // libに渡す前に回転座標と回転ID整合する
                        cursor.PjOrCameraId = 0;
                        if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                            contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                        {
                            // デフォルト、180はそのまま
                            var posNew = _autoGeoBlendController.CoordinateTranslate(countourOutPoint.ConfigInfo.Center.X, countourOutPoint.ConfigInfo.Center.Y, _stitchedImageWidth, _stitchedImageHeight, contentsOutlineObject.OrientationModeSelectIndex);
                            cursor.CursorPos = new RmiaPosition2D(posNew.Item1, posNew.Item2);
                        }
                        else
                        {
                            // 90.270 toranspose
                            var posNew = _autoGeoBlendController.CoordinateTranslate(countourOutPoint.ConfigInfo.Center.X, countourOutPoint.ConfigInfo.Center.Y, _stitchedImageHeight, _stitchedImageWidth, contentsOutlineObject.OrientationModeSelectIndex);
                            cursor.CursorPos = new RmiaPosition2D(posNew.Item1, posNew.Item2);
                        }
                    }
                    // Cursors go into the row-then-column slots that OutputGeoIniFile reads back
                    // with GetCursor.
                    iAutoScreenProject.CursorLayout.SetCursor(posCursor.Item2, posCursor.Item1, cursor);
                }
            }
            return iAutoScreenProject;
        }

        /// <summary>
        /// 台形補正用ファイルを作成して出力する
        /// </summary>
        /// <param name="cursorType">カーソル種別、</param>
        /// <returns></returns>
        private int OutputGeoIniFile(int cursorType = 0)
        {
            // Writes geoinfo.txt for the library. The return value is 0 when written and -1 when
            // the stitched image is missing or the cursor grid size is not supported.
            int ret = 0;
            // オブジェクト登録
            ContentsOutlineObject contentsOutlineObject = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(this._objectId);

            string geoAutoDataPath = ProjectFileUtils.GetAutoAjustGeoTempDir(contentsOutlineObject.ObjId);
            // Creating a folder that already exists does nothing, so this is safe on every call.
            Directory.CreateDirectory(geoAutoDataPath);
            // Type 2 needs the rotated stitched image to get its pixel size. Without it, the
            // method returns -1 and writes no file.
            if (cursorType == 2)
            {
                string stitchImagePath = string.Format(@"{0}\Cursor\StitchedImageRotate.png", geoAutoDataPath);
                if (!File.Exists(stitchImagePath))
                {
                    return -1;
                }
                // Disposing the bitmap releases the file as soon as its size is read.
                using (var bmp = new System.Drawing.Bitmap(stitchImagePath))
                {
                    this._stitchedImageWidth = bmp.Width;
                    this._stitchedImageHeight = bmp.Height;
                }
            }
            // PrepareLibCursorData must run first: CreateIIAAutoScreenProjectForOutputFile reads
            // ContetnsOutlinePointList by index.
            PrepareLibCursorData(cursorType);
            var iiaAutoScreenProject = CreateIIAAutoScreenProjectForOutputFile(contentsOutlineObject, cursorType);

            StringBuilder sbContext = new StringBuilder();
            string path = System.IO.Path.Combine(geoAutoDataPath, "geoinfo.txt");

            // 横、縦、スタック

            int horNum = iiaAutoScreenProject.ProjectorLayout.HorNum;
            int verNum = iiaAutoScreenProject.ProjectorLayout.VerNum;
            int stackNum = iiaAutoScreenProject.ProjectorLayout.StackNum;

            // A single camera gives code 0 whatever the layout type. Layout type 0 gives 1 when
            // IsHorizontalMode agrees with a landscape orientation and 2 when it does not.
            int layoutType = 0;
            if (contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count == 1)
            {
                layoutType = 0; //カメラ1個 カメラで投写画像に合わせる
            }
            else if (contentsOutlineObject.LayoutType == 0)
            {
                if (contentsOutlineObject.IsHorizontalMode)
                {
                    if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                        contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                    {
                        layoutType = 1; //ヨコ ヨコ
                    }
                    else
                    {
                        layoutType = 2; //ヨコ タテ
                    }
                }
                else
                {
                    if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                        contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                    {
                        layoutType = 2; // タテ ヨコ
                    }
                    else
                    {
                        layoutType = 1; // タテ タテ
                    }
                }
            }
            else if (contentsOutlineObject.LayoutType == 1)
            {
                // 常に横に送る
                if (contentsOutlineObject.IsHorizontalMode)
                {
                    // Layout type 1 results in 17 for horizontal mode and 18 for vertical mode,
                    // because 16 is added to 1 or 2.
                    layoutType += 1;
                }
                else
                {
                    layoutType += 2;
                }
                layoutType += 16;
            }
            else
            {
                // Any layout type other than 0 and 1 writes 3.
                layoutType += 3;
            }
            // INI生成
            sbContext.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, 0", horNum, verNum, stackNum, contentsOutlineObject.CamLayoutInfo.CamLayoutList.Count, layoutType));

            //カメラ配置
            for (int camY = 0; camY < iiaAutoScreenProject.CameraLayout.VerNum; camY++)
            {
                for (int camX = 0; camX < iiaAutoScreenProject.CameraLayout.HorNum; camX++)
                {
                    bool blnHit = false;
                    // This finds the camera whose translated position matches the library grid
                    // cell, so capture ranges are written in the library's order.
                    for (int camY2 = 0; camY2 < contentsOutlineObject.CamLayoutInfo.CamLayoutNumV; camY2++)
                    {
                        for (int camX2 = 0; camX2 < contentsOutlineObject.CamLayoutInfo.CamLayoutNumH; camX2++)
                        {
                            int index = camY2 * contentsOutlineObject.CamLayoutInfo.CamLayoutNumH + camX2;
                            var cursorPos = _autoGeoBlendController.PositionTranslate(index, contentsOutlineObject.CamLayoutInfo.CamLayoutNumH, contentsOutlineObject.CamLayoutInfo.CamLayoutNumV, 1, contentsOutlineObject.OrientationModeSelectIndex);
                            if (cursorPos.Item1 == camX && cursorPos.Item2 == camY)
                            {
                                var camLayout = contentsOutlineObject.CamLayoutInfo.CamLayoutList.ElementAt(index);
                                var camObject = IIAController.Controller.MasterDataManager.Default.GetObject(camLayout.CameraID);
                                if (camObject != null)
                                {
                                    var camCon = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, ((CameraObject)camObject).ObjId);
                                    var cap = new RmiaCaptureRange();
                                    camCon.GetCaptureRange(ref cap);
                                    // One line per camera with the 1-based capture range stored by
                                    // CreateIIAAutoScreenProjectForOutputFile. A camera whose
                                    // object is missing writes no line but still ends the search.
                                    sbContext.AppendLine(string.Format("{0}, {1}, {2}, {3},", cap.lHorStartIdx, cap.lHorEndIdx, cap.lVerStartIdx, cap.lVerEndIdx));

                                }
                                blnHit = true;
                                break;
                            }
                        }
                        if (blnHit)
                        {
                            break;
                        }
                    }
                }
            }
            // プロパ
            for (int pjY = 0; pjY < iiaAutoScreenProject.ProjectorLayout.VerNum; pjY++)
            {
                for (int pjX = 0; pjX < iiaAutoScreenProject.ProjectorLayout.HorNum; pjX++)
                {
                    for (int pjS = 0; pjS < iiaAutoScreenProject.ProjectorLayout.StackNum; pjS++)
                    {
                        IIAPjObject pjObject = iiaAutoScreenProject.ProjectorLayout.GetProjector(pjY, pjX, pjS);
                        // Each projector line carries its native resolution, a fixed "11" and four
                        // zeros, in stack order within each cell, for example "1920, 1200, 11, 0,
                        // 0, 0, 0,".
                        string dcomMode = "11";
                        sbContext.AppendLine(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6},",
                            pjObject.RmiaPjSetting.PjResolution.Width,      //解析度幅 1200
                            pjObject.RmiaPjSetting.PjResolution.Height,     //解像度高　900
                            dcomMode,
                            0,
                            0,
                            0,
                            0));
                    }
                }
            }

            // 重なり
            var overlapX = iiaAutoScreenProject.ProjectionInfo.EdgeBlendOverlap.Width;
            var overlapY = iiaAutoScreenProject.ProjectionInfo.EdgeBlendOverlap.Height;
            // The (int) casts drop fractions. Automatic overlap is written as -1, so an automatic
            // X with one row gives "-1, 0,".
            sbContext.AppendLine(string.Format("{0}, {1},", (int)overlapX, (int)overlapY));  //　このパラが、オーバーラップ　ブレンディングよこ　たて

            // カーソルライン

            int pointCorrectType = -1;
            // Only grids of at least 2 by 2 are supported. Any other size sets -1, and no file is
            // written.
            if (_viewModel.HorGridNum == 2 && _viewModel.VerGridNum == 2)
            {
                // A 2 by 2 grid is type 0. A wider or taller grid with 2 on the other axis is type
                // 1 or 2 depending on orientation, and a grid of at least 3 on both axes is type
                // 4.
                pointCorrectType = 0;
            }
            else if (_viewModel.HorGridNum >= 3 && _viewModel.VerGridNum == 2)
            {
                if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                    contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                {
                    pointCorrectType = 1;
                }
                else
                {
                    pointCorrectType = 2;
                }
            }
            else if (_viewModel.VerGridNum >= 3 && _viewModel.HorGridNum == 2)
            {
                if (contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape ||
                    contentsOutlineObject.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                {
                    pointCorrectType = 2;
                }
                else
                {
                    pointCorrectType = 1;
                }
            }
            else if (_viewModel.VerGridNum >= 3 && _viewModel.HorGridNum >= 3)
            {
                pointCorrectType = 4;
            }

            if (pointCorrectType == -1)
            {
                ret = -1;
            }
            // ini書き込み
            if (ret == 0)
            { 
                if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
                {
                    // 24ゲージのgeo補正を2に張り替える
                    if (pointCorrectType == 0)
                    {
                        // Both branches write 2 in the new mode, so the second value is 2 whatever
                        // the correction type.
                        sbContext.AppendLine(string.Format("{0}, {1},", pointCorrectType, 2));
                    }
                    else
                    {
                        sbContext.AppendLine(string.Format("{0}, {1},", pointCorrectType, 2));
                    }
                }
                else
                {
                    // 24ゲージのgeo補正を0(A補正版)に張り替える
                    if (pointCorrectType == 0)
                    {
                        // In the older mode a 2 by 2 grid writes 0 here and every larger grid
                        // writes 1.
                        sbContext.AppendLine(string.Format("{0}, {1},", pointCorrectType, 0));
                    }
                    else
                    {
                        sbContext.AppendLine(string.Format("{0}, {1},", pointCorrectType, 1));
                    }
                }
                // Cursor count, columns and rows follow. A 3 by 2 landscape grid writes "6, 3, 2".
                sbContext.AppendLine(string.Format("{0}, {1}, {2}", iiaAutoScreenProject.CursorLayout.VerNum * iiaAutoScreenProject.CursorLayout.HorNum, iiaAutoScreenProject.CursorLayout.HorNum, iiaAutoScreenProject.CursorLayout.VerNum));

                if (pointCorrectType == 0)
                {
                    // The four cursors of a 2 by 2 grid are written around the square, top-left,
                    // top-right, bottom-right, bottom-left, not row by row.
                    var curserInfo = iiaAutoScreenProject.CursorLayout.GetCursor(0, 0);
                    sbContext.AppendLine(string.Format("{0}, {1}, {2},", curserInfo.PjOrCameraId, curserInfo.CursorPos.X, curserInfo.CursorPos.Y));
                    curserInfo = iiaAutoScreenProject.CursorLayout.GetCursor(0, 1);
                    sbContext.AppendLine(string.Format("{0}, {1}, {2},", curserInfo.PjOrCameraId, curserInfo.CursorPos.X, curserInfo.CursorPos.Y));
                    curserInfo = iiaAutoScreenProject.CursorLayout.GetCursor(1, 1);
                    sbContext.AppendLine(string.Format("{0}, {1}, {2},", curserInfo.PjOrCameraId, curserInfo.CursorPos.X, curserInfo.CursorPos.Y));
                    curserInfo = iiaAutoScreenProject.CursorLayout.GetCursor(1, 0);
                    sbContext.AppendLine(string.Format("{0}, {1}, {2},", curserInfo.PjOrCameraId, curserInfo.CursorPos.X, curserInfo.CursorPos.Y));
                }
                else if (pointCorrectType == 1 || pointCorrectType == 4)
                {
                    // Types 1 and 4 write every cursor row by row in the library's grid order.
                    for (int i = 0; i < iiaAutoScreenProject.CursorLayout.VerNum; i++)
                    {
                        for (int j = 0; j < iiaAutoScreenProject.CursorLayout.HorNum; j++)
                        {
                            var curserInfo = iiaAutoScreenProject.CursorLayout.GetCursor(i, j);
                            sbContext.AppendLine(string.Format("{0}, {1}, {2},", curserInfo.PjOrCameraId, curserInfo.CursorPos.X, curserInfo.CursorPos.Y));
                        }
                    }
                }
                else if (pointCorrectType == 2)
                {
                    // Type 2 writes the cursors column by column instead of row by row.
                    for (int i = 0; i < iiaAutoScreenProject.CursorLayout.HorNum; i++)
                    {
                        for (int j = 0; j < iiaAutoScreenProject.CursorLayout.VerNum; j++)
                        {
                            var curserInfo = iiaAutoScreenProject.CursorLayout.GetCursor(j, i);
                            sbContext.AppendLine(string.Format("{0}, {1}, {2},", curserInfo.PjOrCameraId, curserInfo.CursorPos.X, curserInfo.CursorPos.Y));
                        }
                    }
                }
            }

            if (ret == 0)
            {
                if (ret == 0)
                {
                    // The file is replaced as a whole. When ret is -1 nothing is written, and any
                    // geoinfo.txt from an earlier call stays in the folder.
                    File.WriteAllText(path, sbContext.ToString());
                }
            }

            return ret;
        }

        /// <summary>
        /// CrossCursorInfoのPos（v,h）を取得する
        /// </summary>
        /// <param name="v">Vertical</param>
        /// <param name="h">Horizontal</param>
        /// <param name="info">CrossCursorInfo</param>
        /// <returns></returns>
        private int GetCrossCursorInfo(int v, int h, ref CrossCursorInfo info)
        {
            // Finds a cursor by grid column (PosX) and row (PosY), not by id. The first match
            // wins, and when nothing matches it returns -1 and leaves info untouched.
            int ret = -1;
            foreach (var item in _viewModel.CursorCollenction)
            {
                if (item.PosX == h && item.PosY == v)
                {
                    info = item;
                    ret = 0;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// プロパレイアウト情報からプロパの解析度を取得する
        /// </summary>
        /// <param name="id">プロパID</param>
        /// <returns></returns>
        private Resolution GetPjResolution(int id)
        {
            var resolution = new Resolution();
            ContentsOutlineObject contentsOutlineObject = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(this._objectId);
            // Stacked projectors share one layout entry, and the first device's resolution stands
            // for the whole stack. With stack 2, ID 5 uses entry 2.
            id = id / contentsOutlineObject.PjLayoutInfo.PjLayoutNumS;
            var id1 = contentsOutlineObject.PjLayoutInfo.PjLayoutList[id].DevicseID[0];
            var pj = IIAController.Controller.MasterDataManager.Default.GetObject(id1) as ProjectorObject;
            // A missing projector object leaves the resolution at its default values.
            if (pj != null)
            {
                resolution.Width = (int)pj.ProjectorInfo.ResolutionWidth;
                resolution.Height = (int)pj.ProjectorInfo.ResolutionHeight;
            }
            return resolution;
        }

        /// <summary>
        /// プロパID、カーソルを取得する
        /// </summary>
        /// <param name="positionX">スクリーン座標X</param>
        /// <param name="positionY">スクリーン座標Y</param>
        /// <param name="cursorPos">プロパ座標</param>
        /// <returns></returns>
        public int GetProjectId(double positionX, double positionY, ref System.Windows.Point cursorPos, bool blnRealPos = false)
        {
            int projectId = -1;
            // The normalised position is scaled to layout units without the margins. For example,
            // 0.5 on a 7680-wide layout gives 3840.
            double actualPosX = positionX * (_screenLayoutWidth - 2 * _marginWidth);
            // GetProjectId depends on _screenLayoutWidth and _screenLayoutHeight, which
            // SetObjectId or ShowScreenLayout must have set for the current layout.
            double actualPosY = positionY * (_screenLayoutHeight - 2 * _marginWidth);
            ContentsOutlineObject contentsOutlineObject = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(this._objectId);
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                foreach (var pjInfo in _pjLayoutJsonData.pjInfoList)
                {
                    // The first projector containing the point wins. A point on a shared edge goes
                    // to the lower index. pjId is -1 when no projector contains it.
                    if (JudgePointInPj(pjInfo, ref actualPosX, ref actualPosY, blnRealPos))
                    {
                        projectId = pjInfo.pj;
                        cursorPos.X = actualPosX;
                        cursorPos.Y = actualPosY;
                        break;
                    }
                }
            }
            return projectId;
        }

        /// <summary>
        /// 座標がプロパの画像内にいいるか
        /// </summary>
        /// <param name="pjInfo">プロパ座標情報</param>
        /// <param name="pointX">スクリーン座標X/プロパ座標X</param>
        /// <param name="pointY">スクリーン座標Y/プロパ座標Y</param>
        /// <param name="blnRealPos">stackした場合、実際の座標を取得する</param>
        /// <returns></returns>
        private bool JudgePointInPj(PjInfoJson pjInfo, ref double pointX, ref double pointY, bool blnRealPos = false)
        {
            // The bounds are inclusive, so a point on a shared edge belongs to whichever projector
            // is tested first.
            bool retFlag = false;
            var info = _pjLocationInfos.FirstOrDefault(o => o.pj == pjInfo.pj);
            if (info != null)
            {
                if (pointX >= info.colIndex * _pjDefaultWidth && pointX <= (info.colIndex + 1) * _pjDefaultWidth
                    && pointY >= info.rowIndex * _pjDefaultHeight && pointY <= (info.rowIndex + info.rowSpan) * _pjDefaultHeight)
                {
                    retFlag = true;
                    // pointX and pointY become local to the projector only when they match. With
                    // blnRealPos, Y is divided by rowSpan to undo the spanning.
                    pointX -= info.colIndex * _pjDefaultWidth;
                    // At column 1 of a 3840-wide layout, X 5000 becomes 1160 within that
                    // projector.
                    pointY -= info.rowIndex * _pjDefaultHeight;
                    if (blnRealPos)
                    {
                        pointY = pointY / info.rowSpan;
                    }
                }
            }
            return retFlag;
        }

        /// <summary>
        /// プロパカーソルポジション(回転単位未整列された状態)->回転済み投写面のスクリーン座標->回転していない投写面のスクリーン座標
        /// </summary>
        /// <param name="cursorPoint">回転未整列のプロパカーソルポジション</param>
        /// <param name="pjId">カーソルポジション座落ちPJId</param>
        /// <returns></returns>
        private IIAPoint RotationScreenConvertToPjPosition(IIAPoint cursorPoint, int pjId)
        {
            // Maps a position in layout units inside one tile to the projector's native pixel
            // frame, undoing the tile's rotation. It is the inverse of
            // RotationPjPositionConvertToScreen.
            Resolution res = GetPjResolution(pjId);
            var pjInfoJson = _pjLayoutJsonData.pjInfoList?.FirstOrDefault(o => o.pj == pjId);
            double totalProjWidth = _pjDefaultWidth;
            double totalProjHeight = _pjDefaultHeight;
            double rotateDeg = 0;
            if (pjInfoJson != null)
            {
                rotateDeg = pjInfoJson.rotation;
            }
            else
            {
                // When the projector is not in the list, an error is logged and rotation stays 0,
                // so the point is converted as if unrotated.
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjInfoJson is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            IIAPoint pos = new IIAPoint();
            if (rotateDeg == 0)
            {
                // This maps layout units to native pixels and undoes the tile rotation. For 90
                // degrees, a point at layout (0, 0) maps to native (0, Height).
                pos.X = cursorPoint.X / _pjDefaultWidth * res.Width;
                pos.Y = cursorPoint.Y / _pjDefaultHeight * res.Height;
            }
            else if (rotateDeg == 90)
            {
                pos.X = cursorPoint.Y / totalProjHeight * res.Width;
                pos.Y = res.Height * (1 - cursorPoint.X / totalProjWidth);
            }
            else if (rotateDeg == 180)
            {
                //回転生成画像位置修正
                pos.X = res.Width * (1 - cursorPoint.X / totalProjWidth);
                pos.Y = res.Height * (1 - cursorPoint.Y / totalProjHeight);
            }
            else if (rotateDeg == 270)
            {
                pos.X = res.Width * (1 - cursorPoint.Y / totalProjHeight);
                pos.Y = cursorPoint.X / totalProjWidth * res.Height;
            }
            return pos;
        }

        /// <summary>
        /// 回転を許可するプロパ座標値４辺でのスクリーン座標に変換
        /// </summary>
        /// <param name="pjPoint">プロパ座標</param>
        /// <param name="pjId"></param>
        /// <returns></returns>
        private IIAPoint RotationPjPositionConvertToScreen(IIAPoint pjPoint, int pjId)
        {
            // Maps a native projector pixel to layout units inside its tile, applying the tile's
            // rotation. ConvertPjPoint2Screen calls it for library results.
            Resolution res = GetPjResolution(pjId);
            var pjInfoJson = _pjLayoutJsonData.pjInfoList?.FirstOrDefault(o => o.pj == pjId);
            double totalProjWidth = _pjDefaultWidth;
            double totalProjHeight = _pjDefaultHeight;
            double rotateDeg = 0;
            if (pjInfoJson != null)
            {
                rotateDeg = pjInfoJson.rotation;
            }
            else
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjInfoJson is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            IIAPoint pos = new IIAPoint();
            if (rotateDeg == 0)
            {
                // Unrotated, native 960 on a 1920-wide projector becomes 1920 units of a 3840-unit
                // tile.
                pos.X = pjPoint.X / res.Width * _pjDefaultWidth;
                pos.Y = pjPoint.Y / res.Height * _pjDefaultHeight;
            }
            else if (rotateDeg == 90)
            {
                // This is the inverse of RotationScreenConvertToPjPosition for each rotation,
                // going from native pixels back to layout units.
                pos.X = (res.Height - pjPoint.Y) / res.Height * totalProjWidth;
                pos.Y = pjPoint.X / res.Width * totalProjHeight;
            }
            else if (rotateDeg == 180)
            {
                pos.X = (res.Width - pjPoint.X) / res.Width * totalProjWidth;
                pos.Y = (res.Height - pjPoint.Y) / res.Height * totalProjHeight;
            }
            else if (rotateDeg == 270)
            {
                pos.X = pjPoint.Y / res.Height * totalProjWidth;
                pos.Y = (res.Width - pjPoint.X) / res.Width * totalProjHeight;
            }
            return pos;
        }


        /// <summary>
        /// 回転しないy4辺の座標で
        /// </summary>
        /// <param name="cursorPoint">スクリーンカーソルポジション</param>
        /// <param name="pjId">カーソルポジション在るプロパID</param>
        /// <returns></returns>
        public IIAPoint NoRotationScreenConvertToPjPosition(IIAPoint cursorPoint, int pjId)
        {
            // Scales a tile position to native pixels without undoing rotation.
            // PrepareLibCursorData uses it for type-1 points because CoordinateTranslate applies
            // the orientation afterwards.
            Resolution res = GetPjResolution(pjId);
            var pjInfoJson = _pjLayoutJsonData.pjInfoList?.FirstOrDefault(o => o.pj == pjId);
            double rotateDeg = 0;
            if (pjInfoJson != null)
            {
                rotateDeg = pjInfoJson.rotation;
            }
            else
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjInfoJson is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
            IIAPoint pos = new IIAPoint();
            if (rotateDeg == 0 || rotateDeg == 180)
            {
                pos.X = cursorPoint.X / _pjDefaultWidth * res.Width;
                pos.Y = cursorPoint.Y / _pjDefaultHeight * res.Height;
            }
            else if (rotateDeg == 90 || rotateDeg == 270)
            {
                // For 90 and 270 only the resolution axes are swapped. The point itself is not
                // rotated.
                pos.X = cursorPoint.X / _pjDefaultWidth * res.Height;
                // A portrait tile of 2160 by 3840 with a 1920 by 1080 projector maps layout (1080,
                // 1920) to (540, 960).
                pos.Y = cursorPoint.Y / _pjDefaultHeight * res.Width;
            }
            return pos;
        }

        private void Sketchpad_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            if (!_isCursorSettingMode)
            {
                return;
            }
            // マウスの当たり判定くんじは効かない
            if (e.KeyboardDevice.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Shift))
            {
                // Shift with the arrow keys scrolls the view instead of moving cursors. Shift+Tab
                // selects the previous cursor.
                if (e.Key == Key.Left)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this._IskeyboradMove = false;
                    //UIのスクロールバーを操作しない様に対応
                    mainsv.LineLeft();
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this._IskeyboradMove = false;
                    //UIのスクロールバーを操作しない様に対応
                    mainsv.LineRight();
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this._IskeyboradMove = false;
                    //UIのスクロールバーを操作しない様に対応
                    mainsv.LineUp();
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    this._IskeyboradMove = false;
                    //UIのスクロールバーを操作しない様に対応
                    mainsv.LineDown();
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Tab)
                {
                    SelectNextorLastCursor(false);
                    e.Handled = true;
                    return;
                }
            }
            // Tab without Shift steps to the next cursor, wrapping around at the end.
            if (e.Key == Key.Tab)
            {
                SelectNextorLastCursor(true);
                e.Handled = true;
                return;
            }
            //ChromKeyコントロールで上書きされないために先に行う
            //下記Ifで１０キーのキー入力入具合不都合が起きたのでここで１０キーキー入力の条件を判定している
            if (e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus) || e.KeyStates == Keyboard.GetKeyStates(Key.Add))
            {
                // The plus keys call the handler that raises Scale by 0.01, and the minus keys
                // call the one that lowers it.
                gridZoomOut_Click(new(), new());
                this._IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                gridZoomIn_Click(new(), new());
                this._IskeyboradMove = false;
                e.Handled = true;
                return;
            }

            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                this._IskeyboradMove = false;
                var converter = new System.Windows.Input.KeyConverter();
                // Number-pad names carry a NumPad prefix that is stripped, so both rows of digit
                // keys buffer the same characters.
                var str = converter.ConvertToString(e.Key);
                if (str != null)
                {
                    if (str.Contains("NumPad"))
                    {
                        str = str.Replace("NumPad", "");
                    }
                    // Digits are buffered. KeyboardTask turns the buffer into a cursor number once
                    // input has paused for 500 ms.
                    _lastInputTime = System.DateTime.Now;
                    // Typing 1 then 2 within the pause buffers "12", which KeyboardTask turns into
                    // ID 11.
                    _lastInputValue = _lastInputValue + str;
                }
                else
                {
                    try
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("key is null"));
                    }
                    catch(InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
                e.Handled = true;
                return;
            }

            // A key press moves the cursor 8 units: Alt raises this to 64 and Ctrl lowers it to 1.
            // Ctrl wins when both are held.
            double moveLength = 8;
            double x = 0;
            double y = 0;
            // Only one direction is taken per key event, and the first state that matches wins.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
            {
                x = -1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
            {
                y = -1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
            {
                x = 1;
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
            {
                y = 1;
            }
            if (e.KeyboardDevice.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Alt))
            {
                moveLength = 64;
            }
            if (e.KeyboardDevice.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Control))
            {
                moveLength = 1;
            }
            // Each selected cursor gets a step sized for the projector under its own centre, so
            // cursors on projectors with different resolutions move different distances.
            foreach (var item in _curSelectedCursors)
            {
                _IskeyboradMove = true;
                var left = Canvas.GetLeft(item);
                var top = Canvas.GetTop(item);
                // The centre is in canvas units including the margin, which
                // JudgeKeyBoardMoveInterval subtracts before its hit test.
                var actualPosX = left + item.ActualWidth / 2;
                var actualPosY = top + item.ActualHeight / 2;
                var xMoveLength = JudgeKeyBoardMoveInterval(moveLength, actualPosX, actualPosY, true);
                var yMoveLength = JudgeKeyBoardMoveInterval(moveLength, actualPosX, actualPosY, false);
                MoveCursor(item, x * xMoveLength, y * yMoveLength);
            }
            if (_curSelectedCursors.Count > 0)
            {
                if (x != 0 || y != 0)
                {
                    //キーを押している間、一定間隔で座標更新処理を行う
                    sendCursorInfoTimer?.Start();
                }
            }
            // Every key that reaches this point is marked handled, including keys that moved
            // nothing, so it goes no further up the tree.
            e.Handled = true;
        }

        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (!_isCursorSettingMode)
            {
                return;
            }
            // Positions are written back only after a move or a Tab step, so other key releases
            // leave the model alone.
            if (_IskeyboradMove)
            {
                // 選択中のカーソルの全てに反映させる
                foreach (var item in _curSelectedCursors)
                {
                    int cursorID = item.CusorId;
                    if (cursorID >= 0 && cursorID < _viewModel.CursorCollenction.Count)
                    {
                        var info = _viewModel.CursorCollenction.First(o => o.CursorID == cursorID);
                        // The same normalisations as the mouse-up handlers: the camera view
                        // divides by the sketchpad size, and the screen view removes the margins
                        // first.
                        if (_viewModel.Coordinate == 0)
                        {
                            var left = Canvas.GetLeft(item);
                            var top = Canvas.GetTop(item);
                            var posX = (left + item.ActualWidth / 2) / Sketchpad.ActualWidth;
                            var posY = (top + item.ActualHeight / 2) / Sketchpad.ActualHeight;
                            info.CursorPos = new IIAPoint() { X = posX, Y = posY };
                        }
                        else
                        {
                            var left = Canvas.GetLeft(item);
                            var top = Canvas.GetTop(item);
                            var posX = (left + item.ActualWidth / 2 - _marginWidth) / (ScreenLayoutCanvas.ActualWidth - 2 * _marginWidth);
                            var posY = (top + item.ActualHeight / 2 - _marginWidth) / (ScreenLayoutCanvas.ActualHeight - 2 * _marginWidth);
                            info.ScreenCursorPos = new IIAPoint() { X = posX, Y = posY };
                        }
                    }
                }
                // Stopping the timer here ends the periodic updates that started with the first
                // arrow press.
                sendCursorInfoTimer?.Stop();
                if (_viewModel.Coordinate == 1)
                {
                    ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
                    ShowGuide(contentsAreaObj.ShowGuideType);
                }
                _IskeyboradMove = false;
            }
        }

        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Zoom steps by 0.01 within 0.1 to 1. The camera and screen views save their scale
            // separately.
            if (_viewModel.Scale >= 0.11)
            {
                _viewModel.Scale = _viewModel.Scale - 0.01;
            }
            else
            {
                _viewModel.Scale = 0.1;
            }
            // The zoom is saved to the setting of the view it was changed in, so each view reopens
            // at its own scale.
            if (_viewModel.Coordinate == 0)
            {
                ProjectManager.GetInstance().CameraUIInfo.Scale = _viewModel.Scale;
            }
            else
            {
                ProjectManager.GetInstance().ScreenScale = _viewModel.Scale;
            }
        }

        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Steps up by 0.01 and caps at 1. A value of 0.99 or more jumps to exactly 1.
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

        private void ScreenLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// このメソッドは、カーソルを操作する機能を持っており、
        /// 投影面のレイアウト時の境界線上にカーソルがある状態で表示されないように、マスキングを行う目的で使用されます。
        /// 処理が重い場合は、分割・並列化等検討してください。
        /// </summary>
        /// <param name="cursorSetting">投影面レイアウト設定として使用する場合はtrue/投影面投影情報として使用する場合はfalse　</param>
        public void SetCursorSettingMode(bool cursorSetting)
        {
            // sradでは、カーソルの初期値が画面端よりわずかに小さいため
            // カーソル設定が終わる前に投影面設定を変えると、白い枠が描画される。
            _isCursorSettingMode = cursorSetting;

            // 処理が重い場合は、分割・並列化等検討してください。
            ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            // Entering editing mode resets every projector of every layout entry. A device without
            // a controller is skipped.
            if (cursorSetting)
            {
                // チャンネル情報がないとスレ中にはまらない
                foreach (var pjLayout in contentsAreaObj.PjLayoutInfo.PjLayoutList)
                {
                    foreach (var pjId in pjLayout.DevicseID)
                    {
                        // The as-cast gives null for a controller of another type, and that device
                        // is skipped.
                        var prjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjId) as ProjectorController;

                        if (prjController != null)
                        {
                            // Geometry is reset to mode 0 unless a free shape is saved and kept.
                            // Edge blending and custom masking are always turned off.
                            if (contentsAreaObj.FreeShapeSaveIn == 0 || !contentsAreaObj.FreeShapeKeepGeo)
                            {
                                IIAPjCmdValueSet value = new IIAPjCmdValueSet();
                                value.valueIdx = 0;
                                prjController.SetGeometoryMode(value);
                            }


                            IIAPjCmdValueSet valueEdge = new IIAPjCmdValueSet();
                            valueEdge.valueIdx = 0;
                            prjController.SetCustomCommand(VisualProtocolTypes.VisProtocol_PJLink, "EDGE BLENDING", "EDGE BLENDING", valueEdge);

                            IIAPjCmdValueSet value2 = new IIAPjCmdValueSet();
                            value2.valueIdx = 0;
                            prjController.SetCustomCommand(VisualProtocolTypes.VisProtocol_PJLink, "BLANKING", "CUSTOM MASKING", value2);
                        }
                    }
                }
            }
            else
            {
                // The blanking index is taken only from the first camera layout's selected history
                // entry and is applied to every projector.
                int blanking = contentsAreaObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[contentsAreaObj.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].PjMaskStorageType;
                foreach (var pjLayout in contentsAreaObj.PjLayoutInfo.PjLayoutList)
                {
                    foreach (var pjId in pjLayout.DevicseID)
                    {
                        var prjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjId) as ProjectorController;
                        if (prjController != null)
                        {
                            // The geometry index comes from history entry 0, keyed by projector
                            // object id, whereas the blanking value above comes from the selected
                            // history entry.
                            int geoIndex = contentsAreaObj.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].PjGeoStorageType[pjId];
                            IIAPjCmdValueSet value = new IIAPjCmdValueSet();
                            // A stored geometry index of 0 maps to mode 3; any other index n maps
                            // to n + 2. For example, 1 maps to 3 and 2 maps to 4, so indices 0 and
                            // 1 both select mode 3.
                            value.valueIdx = geoIndex == 0 ? 3 : geoIndex + 2;
                            prjController.SetGeometoryMode(value);
                            if (this._isEdgeBlendingEnable)
                            {
                                IIAPjCmdValueSet valueEdge = new IIAPjCmdValueSet();
                                if (contentsAreaObj.FreeShapeSaveIn > 0)
                                {
                                    // A saved free shape n selects edge-blending mode n + 2, for
                                    // example 1 gives 3. With no saved shape, mode 1 is used.
                                    valueEdge.valueIdx = contentsAreaObj.FreeShapeSaveIn + 2;
                                }
                                else
                                {
                                    valueEdge.valueIdx = 1;
                                }
                                prjController.SetCustomCommand(VisualProtocolTypes.VisProtocol_PJLink, "EDGE BLENDING", "EDGE BLENDING", valueEdge);
                            }

                            IIAPjCmdValueSet value2 = new IIAPjCmdValueSet();
                            // Every projector receives the same blanking value.
                            value2.valueIdx = blanking;
                            prjController.SetCustomCommand(VisualProtocolTypes.VisProtocol_PJLink, "BLANKING", "CUSTOM MASKING", value2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 外部PJのエッジブレンディングをオンにするフラグ
        /// </summary>
        /// <param name="edgeBlendingEnable">フラグ</param>
        public void SetEdgeBlendingEnable(bool edgeBlendingEnable)
        {
            this._isEdgeBlendingEnable = edgeBlendingEnable;
        }

        /// <summary>
        /// プロジェクタにカーソル描画;
        /// 負荷が高いため並列化;
        /// loopで描画ラグを発生させないためにcallback化
        /// </summary>
        /// <param name="type">カーソルのタイプ;0は指定したIDのみ;1は異なるグリッドのカーソル</param>
        public void ShowGuide(int type)
        {
            // 100 is the per-projector cursor slot count that ClearCursorOfProjector also uses.
            int pjMaxCursorNum = 100;
            int displayType = 1;

            // Uses the layout copy stored by SetObjectId, so it sends nothing until an object has
            // been loaded.
            if (_contentsAreaObj == null)
            {
                return;
            }
            // No guides are sent while a saved free shape is active.
            if (_contentsAreaObj.FreeShapeSaveIn > 0)
            {
                return;
            }
            ////設定値がカメラ輪郭の場合はプロパ画面上にカーソルを表示しない
            if (type == 2)
            {
                return;
            }
            //プロパ投影面変形と連動して描画する場合は、編集中のカーソルのみ描画
            if (_curSelectedCursors.Count > 0)
            {
                // Cursor IDs are banded in blocks of pjMaxCursorNum (100): IDs 0-99 give display
                // type 1, 100-199 give type 2, and 200 and above give type 3. Only the band of the
                // first selected cursor is sent to the projectors.
                if (_curSelectedCursorIds[0] >= 2 * pjMaxCursorNum)
                {
                    displayType = 3;
                }
                else if (_curSelectedCursorIds[0] < 1 * pjMaxCursorNum)
                {
                    displayType = 1;
                }
                else
                {
                    displayType = 2;
                }
            }

            // Cursors are grouped under the first device id of each layout entry. Other stack
            // members keep the all-off array built below.
            Dictionary<string, List<CrossCursorInfo>> outputCursor = new Dictionary<string, List<CrossCursorInfo>>();
            foreach (var pjLayout in _contentsAreaObj.PjLayoutInfo.PjLayoutList)
            {
                string pjID = pjLayout.DevicseID[0];

                // Cursors are collected in grid order, and each is looked up by its column and row
                // through GetCrossCursorInfo.
                for (int v = 0; v < _viewModel.VerGridNum; v++)
                {
                    for (int h = 0; h < _viewModel.HorGridNum; h++)
                    {
                        CrossCursorInfo info = new CrossCursorInfo();
                        System.Windows.Point cursorPos = default;
                        // A cursor is sent to a layout slot only when its ID falls in the active
                        // band and its projector index divided by the stack count equals that
                        // slot's index. For example, with a stack of 2, projectors 4 and 5 both
                        // map to slot 2.
                        if (GetCrossCursorInfo(v, h, ref info) == 0 && info.CursorID >= (displayType - 1) * pjMaxCursorNum && info.CursorID < displayType * pjMaxCursorNum
                            && GetProjectId(info.ScreenCursorPos.X, info.ScreenCursorPos.Y, ref cursorPos) / _contentsAreaObj.PjLayoutInfo.PjLayoutNumS == _contentsAreaObj.PjLayoutInfo.PjLayoutList.IndexOf(pjLayout))
                        {
                            if (outputCursor.ContainsKey(pjID))
                            {
                                outputCursor[pjID].Add(info);
                            }
                            else
                            {
                                outputCursor[pjID] = new List<CrossCursorInfo>();
                                outputCursor[pjID].Add(info);
                            }
                        }
                    }
                }
            }

            List<OutputCursorInfo> outputCursorList = new List<OutputCursorInfo>();
            foreach (var pjLayout in _contentsAreaObj.PjLayoutInfo.PjLayoutList)
            {
                foreach (var pjObjId in pjLayout.DevicseID)
                {
                    // One entry per device is built first, so every projector of the layout ends
                    // up in the queued list.
                    ProjectorController? prjController = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId);

                    IIAPjCmdValueSet value = new IIAPjCmdValueSet();
                    value.valueIdx = 0;
                    // Every projector first gets a full array of 100 cursors turned off, so
                    // projectors with no cursor in the active band are cleared rather than left
                    // showing old guides.
                    IIACameraLinkCursor[] offCursors = new IIACameraLinkCursor[pjMaxCursorNum];
                    for (int i = 0; i < pjMaxCursorNum; i++)
                    {
                        offCursors[i].isOnOff = 0;
                        offCursors[i].gridNo = (byte)i;
                    }
                    OutputCursorInfo info = new OutputCursorInfo()
                    {
                        pjController = prjController,
                        valueSet = value,
                        cursors = offCursors,
                        num = (uint)pjMaxCursorNum
                    };
                    outputCursorList.Add(info);
                }

            }
            foreach (var item in outputCursor)
            {

                // Only the first device of each stack gets a controller lookup here, because the
                // dictionary is keyed by that device.
                var prjController = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, item.Key);
                IIAPjCmdValueSet value = new IIAPjCmdValueSet();
                IIACameraLinkCursor[] cursors = new IIACameraLinkCursor[pjMaxCursorNum];
                for (int i = 0; i < pjMaxCursorNum; i++)
                {
                    cursors[i].isOnOff = 0;
                    // Grid numbers are shifted by one and wrap at 100: slot 0 carries grid 1, and
                    // slot 99 carries grid 0.
                    cursors[i].gridNo = (byte)((i + 1) % pjMaxCursorNum);
                }
                for (int i = 0; i < item.Value.Count; i++)
                {
                    // CursorID modulo 100 picks the slot, so cursors 5, 105 and 205 share slot 5.
                    // Only one band is sent at a time, so they never collide.
                    int id = item.Value[i].CursorID % pjMaxCursorNum;
                    // Only slots that hold a cursor in the active band are switched on, and every
                    // other slot stays off.
                    cursors[id].isOnOff = 1;
                    cursors[id].gridNo = (byte)((id + 1) % pjMaxCursorNum);
                    var clickedPoint = new System.Windows.Point();
                    var pjId = GetProjectId(item.Value[i].ScreenCursorPos.X, item.Value[i].ScreenCursorPos.Y, ref clickedPoint, true);
                    IIAPoint pjPoint = RotationScreenConvertToPjPosition(new IIAPoint() { X = clickedPoint.X, Y = clickedPoint.Y }, pjId);
                    // The uint casts truncate the fractional part. A negative projector position,
                    // which occurs when pjId is -1 or a cursor lies off a projector, does not
                    // survive the cast.
                    cursors[id].positionX = (uint)pjPoint.X;
                    cursors[id].positionY = (uint)pjPoint.Y;
                    // The band decides the colour: yellow for band 1, cyan for band 2 and magenta
                    // for band 3.
                    if (displayType == 1)
                    {
                        // 黄色
                        cursors[id].colorR = 255;
                        cursors[id].colorG = 255;
                        cursors[id].colorB = 000;
                    }
                    else if (displayType == 2)
                    {
                        // 水色
                        cursors[id].colorR = 000;
                        cursors[id].colorG = 255;
                        cursors[id].colorB = 255;
                    }
                    else
                    {
                        // 紫色
                        cursors[id].colorR = 255;
                        cursors[id].colorG = 000;
                        cursors[id].colorB = 255;
                    }
                    // Any selected cursor is sent white whatever its band, so the cursor being
                    // edited stands out on the projector.
                    if (_curSelectedCursorIds.Contains(item.Value[i].CursorID))
                    {
                        // 白黒反転処理
                        cursors[id].colorR = 255;
                        cursors[id].colorG = 255;
                        cursors[id].colorB = 255;
                    }
                }
                IIAPjCmdValueSet value2 = new IIAPjCmdValueSet();
                value2.valueIdx = 0;
                OutputCursorInfo info = new OutputCursorInfo()
                {
                    pjController = prjController,
                    valueSet = value2,
                    cursors = cursors,
                    num = (uint)pjMaxCursorNum
                };
                // 変更前の同名プロパの情報をリストから削除する

                for (int i = 0; i < outputCursorList.Count; i++)
                {
                    // The off-list entry for the same controller is replaced in place, so each
                    // projector appears once in the queue with either its cursors or an all-off
                    // array.
                    if (outputCursorList[i].outputIndex == info.outputIndex && outputCursorList[i].pjController == info.pjController)
                    {
                        outputCursorList[i] = info;
                        break;
                    }
                }

            }
            // プロパカーソルを出力
            ProjectorCursorTaskProcessor.EnqueueData(outputCursorList);
        }

        /// <summary>
        /// 投影面変形設定ボタンクリック時にプロパの枠線レイヤーを表示するかどうかを設定する
        /// </summary>
        /// <param name="type">表示設定（フラグ)</param>
        public void ShowGuideLine(int type)
        {
            // Uses the stored layout copy, so nothing is sent before SetObjectId has run or while
            // a saved free shape is active.
            if (_contentsAreaObj == null)
            {
                return;
            }
            if (_contentsAreaObj.FreeShapeSaveIn > 0)
            {
                return;
            }
            foreach (var pjLayout in _contentsAreaObj.PjLayoutInfo.PjLayoutList)
            {
                foreach (var pjId in pjLayout.DevicseID)
                {
                    var prjController = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjId);
                    IIAPjCmdValueSet value = new IIAPjCmdValueSet();
                    if (type == 0)
                    {
                        // 4 turns the outer frame on and 0 turns it off. Any type other than 0
                        // hides the frame.
                        value.valueIdx = 4;
                    }
                    else
                    {
                        value.valueIdx = 0;
                    }
                    prjController.SetProjectorPanelOuterFrameCameraLink(value);
                }
            }
        }

        /// <summary>
        /// プロパにセットしたカーソルをクリアなゆ
        /// </summary>
        private void ClearCursorOfProjector()
        {
            // Unlike ShowGuide, this sends directly through each controller rather than through
            // the queue.
            if (_contentsAreaObj == null)
            {
                return;
            }
            // This sends all 100 slots turned off to every projector, the same pattern ShowGuide
            // uses for projectors with no cursors.
            uint cursorCount = 100;
            // 投写面変形画面を閉じた時にOSDに表示されているカーソルを消す
            foreach (var pjLayout in _contentsAreaObj.PjLayoutInfo.PjLayoutList)
            {
                foreach (var pjId in pjLayout.DevicseID)
                {
                    ProjectorController? prjController = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjId);
                    IIAPjCmdValueSet value = new IIAPjCmdValueSet();
                    value.valueIdx = 0; // enable

                    // カーソル情報

                    IIACameraLinkCursor[] newCursors = new IIACameraLinkCursor[cursorCount];
                    for (int i = 0; i < cursorCount; i++)
                    {
                        newCursors[i].isOnOff = 0;
                        newCursors[i].gridNo = (byte)i;
                    }
                    prjController.SetProjectorDispCursorCameraLink(value, newCursors, cursorCount);
                }
            }
        }


        private void HideFirstEnterCanvas()
        {
            // Collapsed removes the sketchpad from layout. SetObjectId and ShowCameraLayout make
            // it visible again.
            this.Sketchpad.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 投影面変設定時の<プロパ><カメラ>の切り替え時のイベント
        /// </summary>
        /// <param name="strFlag"></param>
        private void selectPageChgAct(string strFlag)
        {
            // The message carries "True" or "False". Any other string makes bool.Parse throw.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                // "True" shows the outer frame and the guides for the object's guide type. "False"
                // passes 2, which hides the frame because only type 0 shows it.
                if (bool.Parse(strFlag))
                {
                    ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
                    ShowGuideLine(contentsAreaObj.ShowGuideType);
                    ShowGuide(contentsAreaObj.ShowGuideType);
                }
                else
                {
                    ShowGuideLine(2);
                }
            });
        }

        /// <summary>
        ///  キーボド入力
        /// </summary>
        private void KeyboardTask()
        {
            // This polls every 100 ms on a worker thread. Selection is sent to the UI thread
            // because cursor controls belong to it.
            while (!cancelTokenSource.IsCancellationRequested)
            {
                // 最終たタイムがあることを確認する 
                if (_lastInputTime != System.DateTime.MinValue)
                {
                    //終了判定
                    if ((System.DateTime.Now - _lastInputTime).TotalMilliseconds > _maxGaptime)
                    {
                        // An empty buffer means only the gap has passed since the last commit, so
                        // there is nothing to parse.
                        if (!string.IsNullOrEmpty(_lastInputValue))
                        {
                            try
                            {
                                // Parse failures are ignored, and the buffer is still cleared so
                                // the next digits start fresh.
                                var selectindex = int.Parse(_lastInputValue);
                                this.Dispatcher.BeginInvoke(() =>
                                {
                                    SelectCursorById(selectindex - 1);
                                });
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                        // The buffer is emptied on every commit, whether parsing worked or not.
                        _lastInputValue = string.Empty; // 入力値をクリア
                    }
                }
                // Polling every 100 ms means a selection follows about 500 to 600 ms after the
                // last digit.
                Thread.Sleep(100);
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            cancelTokenSource = new CancellationTokenSource();
            // Each load starts a new task and token source, so Unloaded must cancel the token to
            // stop the previous loop.
            Task.Factory.StartNew(KeyboardTask, cancelTokenSource.Token);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // pageを離れたらキーボードタスクをキャンセルする
            cancelTokenSource.Cancel();
            // Leaving the page also stops the projector cursor queue, so no guides are sent after
            // the page is gone.
            ProjectorCursorTaskProcessor.StopProcessing();
        }

        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Shift plus wheel scrolls sideways. Delta / 5 uses integer division, so one 120-unit
            // notch moves 24 units, and scrolling the wheel up moves the view to the left.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // マウスの小回りは参考にして得た5を何割
                double value = e.Delta / 5;
                value = mainsv.HorizontalOffset - value;
                mainsv.ScrollToHorizontalOffset(value);
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            }
        }

        private void gridCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_isCursorSettingMode)
            {
                return;
            }
            // A rubber-band selection starts only when no cursor drag is in progress. Cursor
            // MouseDown sets Drage first.
            if (this._cursorActMode != CursorActionMode.CursorActionMode_NONE)
            {
                return;
            }
            this._cursorActMode = CursorActionMode.CursorActionMode_MultiSelect;

            // The anchor is taken relative to the element that received the press, and the move
            // handler measures from the same element.
            Point clickPoint = e.GetPosition((UIElement)sender);
            Grid_MouseLeftButtonDown(clickPoint);
            ((UIElement)sender).CaptureMouse();
        }

        private void Grid_MouseLeftButtonDown(Point endPoint)
        {
            // Both rectangles are reset to zero size at the anchor. Only the one on the visible
            // canvas is seen.
            mouseDownPoint = endPoint;
            if (isMultiSelectEnable)
            {
                this.selectArea_Projector.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
                this.selectArea_Projector.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
                this.selectArea_Projector.Width = 0.0;
                this.selectArea_Projector.Height = 0.0;
                this.selectArea_Camera.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
                this.selectArea_Camera.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
                this.selectArea_Camera.Width = 0.0;
                this.selectArea_Camera.Height = 0.0;
            }
        }

        private void gridCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isCursorSettingMode)
            {
                return;
            }
            if (this._cursorActMode != CursorActionMode.CursorActionMode_MultiSelect)
            {
                return;
            }

            if (!isMultiSelectEnable)
            {
                return;
            }

            List<CrossCursorUserControl> tempSelectedList = new List<CrossCursorUserControl>();
            List<int> tempIdList = new List<int>();
            Point movePoint = e.GetPosition((UIElement)sender);
            // The (int) casts drop fractions of a unit, so the rectangle's size is whole units.
            int length = (int)(movePoint.X - mouseDownPoint.X);
            int height = (int)(movePoint.Y - mouseDownPoint.Y);
            double left = 0.0;
            double top = 0.0;
            // The rectangle is normalised so dragging left or up still gives a positive width and
            // height.
            if (length > 0)
            {
                left = mouseDownPoint.X;
            }
            else
            {
                left = movePoint.X;
            }
            this.selectArea_Projector.SetValue(Canvas.LeftProperty, left);
            this.selectArea_Camera.SetValue(Canvas.LeftProperty, left);
            if (height > 0)
            {
                top = mouseDownPoint.Y;
            }
            else
            {
                top = movePoint.Y;
            }
            this.selectArea_Projector.SetValue(Canvas.TopProperty, top);
            this.selectArea_Camera.SetValue(Canvas.TopProperty, top);
            this.selectArea_Projector.Width = Math.Abs(length);
            this.selectArea_Projector.Height = Math.Abs(height);
            this.selectArea_Camera.Width = Math.Abs(length);
            this.selectArea_Camera.Height = Math.Abs(height);
            Rect selectArea = new Rect(left, top, Math.Abs(length), Math.Abs(height));
            // A control's centre is its Left and Top plus 1.5 sizes, matching how the cursors were
            // placed.
            double size = 17 / _viewModel.Scale;
            if (_viewModel.Coordinate == 0)
            {
                List<CrossCursorUserControl> camera = new List<CrossCursorUserControl>();
                foreach (var item in _cameraLayoutCursorList)
                {
                    //カメラ座標
                    double x = Canvas.GetLeft(item) + size * 3 / 2;
                    double y = Canvas.GetTop(item) + size * 3 / 2;
                    Point itemPoint = new Point(x, y);
                    // A cursor counts as selected when its centre lies inside the rectangle or on
                    // its edge.
                    if (selectArea.Contains(itemPoint))
                    {
                        camera.Add(item);
                        tempSelectedList.Add(item);
                        tempIdList.Add(item.CusorId);
                    }
                }
                // An empty rectangle recolours nothing, and with no hits the previous selection is
                // kept.
                if (camera.Count > 0)
                {
                    foreach (var item in _cameraLayoutCursorList)
                    {
                        if (camera.Contains(item))
                        {
                            item.CursorColor = Brushes.Red;
                            item.FontSize = 17 / _viewModel.Scale;
                            item.Foreground = Brushes.Red;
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
            else
            {
                List<CrossCursorUserControl> screen = new List<CrossCursorUserControl>();
                foreach (var item in _screenLayoutCursorList)
                {
                    //スクリーン座標
                    double x = Canvas.GetLeft(item) + size * 3 / 2;
                    double y = Canvas.GetTop(item) + size * 3 / 2;
                    Point itemPoint = new Point(x, y);
                    if (selectArea.Contains(itemPoint))
                    {
                        screen.Add(item);
                        tempSelectedList.Add(item);
                        tempIdList.Add(item.CusorId);
                    }
                }
                if (screen.Count > 0)
                {
                    foreach (var item in _screenLayoutCursorList)
                    {
                        if (screen.Contains(item))
                        {
                            item.CursorColor = Brushes.White;
                            item.FontSize = 17 / _viewModel.Scale;
                            item.Foreground = Brushes.White;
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
            if (tempSelectedList.Count > 0)
            {
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                // The lists are replaced with new list objects rather than refilled.
                _curSelectedCursors = tempSelectedList;
                _curSelectedCursorIds = tempIdList;
            }
        }

        private void gridCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isCursorSettingMode)
            {
                return;
            }
            if (this._cursorActMode != CursorActionMode.CursorActionMode_MultiSelect)
            {
                return;
            }
            this._cursorActMode = CursorActionMode.CursorActionMode_NONE;
            // Ends the rubber band, hides both rectangles and sends the guides for the new
            // selection.
            Point clickPoint = e.GetPosition((UIElement)sender);
            if (isMultiSelectEnable)
            {
                this.selectArea_Projector.Width = 0;
                this.selectArea_Projector.Height = 0;
                this.selectArea_Camera.Width = 0;
                this.selectArea_Camera.Height = 0;
            }
            ContentsOutlineObject contentsAreaObj = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            // Guides are sent even when the rubber band was drawn in the camera view, using the
            // screen positions of the selected cursors.
            ShowGuide(contentsAreaObj.ShowGuideType);
            Selector.SetIsSelected(ScreenLayoutCanvas, true);
            // Focus moves to the screen canvas so the page's key handlers get arrow and digit keys
            // after a selection.
            ScreenLayoutCanvas.Focus();
            ((UIElement)sender).ReleaseMouseCapture();
        }
    }
}
