using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using System.Windows.Threading;

using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Contents;
using LorviZa.Utilities;

using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Configuration;
using System.Windows.Shell;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// Interaction logic for SimFmpContentsCursorFloatingWindow.xaml
    /// </summary>
    public partial class SimFmpContentsCursorFloatingWindow : Window
    {
        public Action RefreshCursor;
        private SimFmpContentsCursorFloatingViewModel _viewModel;
        private GarvoLio.Data.ContentsOutlineSimObject contents;
        public string _objectId = "";
        private IWindowsFocusService _windowsFocusService;
        private readonly IIAMainWindow _mainWindow;
        private SimAutoGeoEdgeblendingController _autoGeoBlendController = new SimAutoGeoEdgeblendingController();
        private List<CrossCursorUserControl> _cameraLayoutCursorList = new List<CrossCursorUserControl>();
        private List<CrossCursorUserControl> _screenLayoutCursorList = new List<CrossCursorUserControl>();
        private List<PjLocation> _pjLocationInfos;
        private PjLayoutJson _pjLayoutJsonData = new PjLayoutJson();
        private bool _IskeyboradMove = false;

        private double _maxGaptime = 500;
        private DateTime _lastInputTime = DateTime.MinValue;
        private string _lastInputValue = string.Empty;

        private double _pjDefaultWidth = 3840;
        private double _pjDefaultHeight = 2160;
        private int _curSelectedCursorId;

        CancellationTokenSource cancelTokenSource;

        private double _screenLayoutWidth;
        private double _screenLayoutHeight;

        private double sketchpadWidth;
        private double sketchpadHeight;


        private DispatcherTimer sendCursorInfoTimer;


        private CursorActionMode _cursorActMode;
        private Point mouseDownPoint;
        private List<CrossCursorUserControl> _curSelectedCursors = new List<CrossCursorUserControl>();
        private List<int> _curSelectedCursorIds = new List<int>(); 
        private Point _dragStartPosition;
        private Point _lastMousePosition;
        private bool _isDragging = false;

#if false // duplicate piece: the fields built are the ones SimFmpContentsCursorFloatingWindow.xaml generates
        internal Grid GridBorder;
        internal ScrollViewer mainsv;
        internal Viewbox gridViewbox;
        internal ZoomCanvas Sketchpad;
        internal Image bci;
        internal Border selectArea_Camera;
        internal ZoomCanvas ScreenLayoutCanvas;
        internal Border ScreenLayoutBorder;
        internal Border selectArea_Projector;
        internal Grid ScreenLayoutGrid;
        internal StackPanel ZoomPanel;
#endif

        public SimFmpContentsCursorFloatingWindow(SimFmpContentsCursorFloatingViewModel vm, IWindowsFocusService windowsFocusService)
        {
            
            // The main window is taken from the app's service container, which must already hold
            // the navigation window.
            _mainWindow = (IIAMainWindow)LorviZa.IntegratedImageAdjust.App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();
            this._windowsFocusService = windowsFocusService;
            this._viewModel = vm;
            this.DataContext = _viewModel;
            _viewModel.ShowChange += Vm_ShowChange;
            _viewModel.CursorLayoutChange += viewModel_CursorLayoutChange;
            this.SizeChanged += Window_SizeChanged;
            this.LocationChanged += Window_LocationChanged;
            _viewModel.UpdateCursorSelect = UpdateCursorSelect;
            

            InitializeComponent();

            // The timer is only created and given its Tick handler here; it does not start running
            // in this constructor.
            sendCursorInfoTimer = new DispatcherTimer();
            sendCursorInfoTimer.Interval = TimeSpan.FromMilliseconds(100);
            sendCursorInfoTimer.Tick += SendCursorInfo_Tick;
        }
        /// <summary>
        /// Empties both the selected controls and their ids, so the next redraw paints every cursor
        /// gold.
        /// </summary>
        public void ClearSelectedCursors()
        {
            _curSelectedCursors.Clear();
            _curSelectedCursorIds.Clear();
        }
        /// <summary>
        /// Runs every 100 ms. It writes the on-canvas position of each selected cursor back to its
        /// CrossCursorInfo as a normalised screen position, then refreshes the guide display.
        /// </summary>
        private void SendCursorInfo_Tick(object sender, EventArgs e)
        {
            GarvoLio.Data.ContentsOutlineSimObject objsimfmp = (GarvoLio.Data.ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            foreach (CrossCursorUserControl control in _curSelectedCursors)
            {
                int selectid = control.CusorId;
                // Skips any control whose id is not between 0 and one less than the cursor count.
                // The lookup itself still matches on CursorID, not on the list index.
                if (selectid >= 0 && selectid < _viewModel.CursorCollenction.Count)
                {
                    CrossCursorInfo cursorInfo = _viewModel.CursorCollenction.First(o => o.CursorID == selectid);
                    double left = Canvas.GetLeft(control);
                    double top = Canvas.GetTop(control);

                    // Takes the centre of the control as a fraction of the layout canvas size. For
                    // example, left 990, width 20 and canvas width 2000 give (990 + 10) / 2000 =
                    // 0.5.
                    double screenx = (left + control.ActualWidth / 2) / ScreenLayoutCanvas.ActualWidth;
                    double screeny = (top + control.ActualHeight / 2) / ScreenLayoutCanvas.ActualHeight;
                    
                    cursorInfo.ScreenCursorPos = new IIAPoint() { 
                        X = screenx, 
                        Y = screeny 
                    };
                }
            }
            ShowGuide(objsimfmp.ShowGuideType);
        }
        /// <summary>
        /// Redraws whichever layout is active: camera when Coordinate is 0, screen otherwise.
        /// ResetScale then runs after either redraw.
        /// </summary>
        private void viewModel_CursorLayoutChange(object sender, EventArgs e)
        {
            if (_viewModel.Coordinate == 0)
            {
                // Clearing removes the image and the selection border too, so they are added back
                // first. Cursors and lines added afterwards sit on top of the image.
                Sketchpad.Children.Clear();
                Sketchpad.Children.Add(bci);
                Sketchpad.Children.Add(selectArea_Camera);

                drawCameraCursor();
                drawCameraCursorLine();
            }
            else
            {
                drawScreenCursor(true);
            }
            ResetScale();
        }



        /// <summary>
        /// Rebuilds the camera-layout cursor controls. A CurrentCamId of -1 shows the cursors of
        /// every camera. Otherwise only cursors on the current camera are shown.
        /// </summary>
        private void drawCameraCursor()
        {
            _cameraLayoutCursorList.Clear();
            _curSelectedCursors.Clear();
            var newSelectedCursorIds = new List<int>();
            // Keeps the selection valid after the cursor count shrinks. Any id at or past the
            // count is replaced by the last index, added once only. For example, with 4 cursors, a
            // selection of {1, 5, 6} becomes {1, 3}. An empty selection stays empty.
            if (_curSelectedCursorIds.Count != 0)
            {
                foreach (var id in _curSelectedCursorIds)
                {
                    if (id < _viewModel.CursorCollenction.Count)
                    {
                        newSelectedCursorIds.Add(id);
                    }
                    else
                    {
                        if (!newSelectedCursorIds.Contains(_viewModel.CursorCollenction.Count - 1))
                        {
                            newSelectedCursorIds.Add(_viewModel.CursorCollenction.Count - 1);
                        }
                    }
                }
                _curSelectedCursorIds = newSelectedCursorIds;
            }
            foreach (CrossCursorInfo data in _viewModel.CursorCollenction)
            {
                if (_viewModel.CurrentCamId == -1 || data.CameraId == _viewModel.CurrentCamId)
                {
                    // Dividing by Scale keeps the cross the same size on screen at any zoom. Scale
                    // 1 gives 17 and Scale 2 gives 8.5.
                    double cross_size = 17 / _viewModel.Scale;
                    CrossCursorUserControl crossCursor = createCrossCursor(cross_size, data);
                    
                    // Only cursors whose id is in the selection are red and go into
                    // _curSelectedCursors. These are the controls the timer reports.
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

                 
                    crossCursor.MouseDown += Cursor_MouseDown;
                    crossCursor.MouseMove += Cursor_MouseMove;
                    crossCursor.MouseUp += Cursor_MouseUp;

                    crossCursor.CursorIDBlackBK = true;

                    _cameraLayoutCursorList.Add(crossCursor);
                    Sketchpad.Children.Add(crossCursor);

                    // CursorPos is a fraction of the camera image. The control is shifted by one
                    // and a half cross sizes from that point. For example, width 1920, X 0.5 and
                    // cross_size 17 give a left of 960 - 25.5 = 934.5.
                    Canvas.SetLeft(crossCursor, bci.Source.Width * data.CursorPos.X - cross_size * 3 / 2);
                    Canvas.SetTop(crossCursor, bci.Source.Height * data.CursorPos.Y - cross_size * 3 / 2);
                }
            }

        }

        /// <summary>
        /// Draws dashed cyan lines between neighbouring cursors of the cursor grid, in both the
        /// horizontal and vertical direction.
        /// </summary>
        private void drawCameraCursorLine()
        {
            double sketchWith = bci.Source.Width;
            double sketchHeight = bci.Source.Height;
            // The grid has VerGridNum rows and HorGridNum columns, filled row by row from the
            // cursors sorted by CursorID. Cell [i, j] is list index HorGridNum * i + j, so with 3
            // columns, [1, 2] is index 5. The collection must hold at least VerGridNum *
            // HorGridNum cursors.
            CrossCursorInfo[,] cursorinfo2D = new CrossCursorInfo[_viewModel.VerGridNum, _viewModel.HorGridNum];
            for (int i = 0; i < _viewModel.VerGridNum; i++)
            {
                for (int j = 0; j < _viewModel.HorGridNum; j++)
                {
                    cursorinfo2D[i, j] = _viewModel.CursorCollenction.OrderBy(o => o.CursorID).ToList()[_viewModel.HorGridNum * i + j];
                }
            }
            for (int i = 0; i < cursorinfo2D.GetLength(0); i++)
            {
                for (int j = 0; j < cursorinfo2D.GetLength(1); j++)
                {
                    if (j < cursorinfo2D.GetLength(1) - 1)
                    {
                        // && binds tighter than ||. A CurrentCamId of -1 therefore draws every
                        // segment. Otherwise a segment is drawn only when both ends are on the
                        // current camera.
                        if (cursorinfo2D[i, j].CameraId == _viewModel.CurrentCamId && cursorinfo2D[i, j + 1].CameraId == _viewModel.CurrentCamId || _viewModel.CurrentCamId == -1)
                        {
                            Line tmpline = new Line();
                            tmpline.X1 = cursorinfo2D[i, j].CursorPos.X * sketchWith;
                            tmpline.Y1 = cursorinfo2D[i, j].CursorPos.Y * sketchHeight;
                            tmpline.X2 = cursorinfo2D[i, j + 1].CursorPos.X * sketchWith;
                            tmpline.Y2 = cursorinfo2D[i, j + 1].CursorPos.Y * sketchHeight;
                            tmpline.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00C0C0"));
                            // Dividing by Scale keeps the line about 2 pixels thick at any zoom.
                            tmpline.StrokeThickness = 2 / _viewModel.Scale;
                            DoubleCollection dashArray = new DoubleCollection();
                            dashArray.Add(1);
                            dashArray.Add(3);
                            tmpline.StrokeDashArray = dashArray;
                            // The name records both end cursor ids, for example "line3to4".
                            tmpline.Name = "line" + cursorinfo2D[i, j].CursorID.ToString() + "to" + cursorinfo2D[i, j + 1].CursorID.ToString();

                            Sketchpad.Children.Add(tmpline);
                        }

                    }
                    // Vertical segment to the cursor in the row below. It is skipped on the last
                    // row.
                    if (i < cursorinfo2D.GetLength(0) - 1)
                    {
                        if (cursorinfo2D[i, j].CameraId == _viewModel.CurrentCamId && cursorinfo2D[i + 1, j].CameraId == _viewModel.CurrentCamId || _viewModel.CurrentCamId == -1)
                        {
                            Line tmpline = new Line();
                            tmpline.X1 = cursorinfo2D[i, j].CursorPos.X * sketchWith;
                            tmpline.Y1 = cursorinfo2D[i, j].CursorPos.Y * sketchHeight;
                            tmpline.X2 = cursorinfo2D[i + 1, j].CursorPos.X * sketchWith;
                            tmpline.Y2 = cursorinfo2D[i + 1, j].CursorPos.Y * sketchHeight;
                            tmpline.Stroke = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00C0C0"));
                            tmpline.StrokeThickness = 2 / _viewModel.Scale;
                            DoubleCollection dashArray = new DoubleCollection();
                            dashArray.Add(1);
                            dashArray.Add(3);
                            tmpline.StrokeDashArray = dashArray;
                            tmpline.Name = "line" + cursorinfo2D[i, j].CursorID.ToString() + "to" + cursorinfo2D[i + 1, j].CursorID.ToString();

                            Sketchpad.Children.Add(tmpline);
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Binds the window to an object. The layout data must be loaded before the sizing below,
        /// because the screen canvas size is read from it.
        /// </summary>
        public void SetObjectId(string objectId)
        {
            _objectId = objectId;
            _viewModel.ObjectId = objectId;
            _viewModel.CursorListClear();
            InitPjLayoutData();
            contents = IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as GarvoLio.Data.ContentsOutlineSimObject;
            if (contents != null)
            {
                // The camera canvas takes the image size of the first camera in the layout. It
                // falls back to 1920 x 1080 when there is no camera or the object lookup gives
                // nothing.
                if (contents.CamLayoutInfo.CamLayoutList.Count > 0)
                {
                    string camId = contents.CamLayoutInfo.CamLayoutList.ElementAt(0).CameraID;
                    CameraObject camObj = IIAController.Controller.MasterDataManager.Default.GetObject(camId) as CameraObject;
                    if (camObj != null)
                    {
                        Sketchpad.Width = camObj.SettingInfo.ImageWidth;
                        Sketchpad.Height = camObj.SettingInfo.ImageHeight;
                        sketchpadWidth = camObj.SettingInfo.ImageWidth;
                        sketchpadHeight = camObj.SettingInfo.ImageHeight;
                        gridViewbox.Width = camObj.SettingInfo.ImageWidth;
                        gridViewbox.Height = camObj.SettingInfo.ImageHeight;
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
                    Sketchpad.Width = 1920;
                    Sketchpad.Height = 1080;
                    gridViewbox.Width = 1920;
                    gridViewbox.Height = 1080;
                }
                // Each projector cell is 3840 x 2160, plus a 200 margin. A 2 x 1 layout gives 2 *
                // 3840 + 200 = 7880 by 1 * 2160 + 200 = 2360. The border is 20 smaller in each
                // direction.
                ScreenLayoutCanvas.Width = (_pjLayoutJsonData.max_horizontial * _pjDefaultWidth) + 200;
                ScreenLayoutCanvas.Height = (_pjLayoutJsonData.max_vertical * _pjDefaultHeight) + 200;
                _screenLayoutWidth = ScreenLayoutCanvas.Width;
                _screenLayoutHeight = ScreenLayoutCanvas.Height;
                ScreenLayoutBorder.Width = ScreenLayoutCanvas.Width-20;
                ScreenLayoutBorder.Height = ScreenLayoutCanvas.Height-20;
            }
            // The camera view always starts visible and the screen layout hidden, whatever view
            // was active before.
            Sketchpad.Visibility = Visibility.Visible;
            ScreenLayoutCanvas.Visibility = Visibility.Hidden;
            _viewModel.Scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
            if (bci.Visibility == Visibility.Visible)
            {
                bci.Width = Sketchpad.Width;
                bci.Height = Sketchpad.Height;
            }

        }

        /// <summary>
        /// Passes the current zoom to every ScreenLayoutControl in the grid. Other children are
        /// ignored.
        /// </summary>
        public void ResetScale()
        {
            foreach (var co in ScreenLayoutGrid.Children)
            {
                if (co is ScreenLayoutControl)
                {
                    ((ScreenLayoutControl)co).ResetScale(_viewModel.Scale);
                }
            }
    
        }

        /// <summary>
        /// Converts screen cursors to camera positions. On success it also takes a snapshot in
        /// retsetCursorPoints and resets the history. Any non-zero result shows an error dialog
        /// instead.
        /// </summary>
        public void InitConvertScreenCursorToCamera()
        {
            GarvoLio.Data.ContentsOutlineSimObject objsimfmp = (GarvoLio.Data.ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            OutputGeoIniFile(1);
            string workspace = ProjectManager.GetInstance().GetWorkspace();
            workspace = workspace + "\\" + _objectId;
            // Zero means success. Only then is cursor.json, under <workspace>\<objectId>\Cursor,
            // read.
            int ret = _autoGeoBlendController.ChangeCursorCoordination(_objectId, 4);
            if (ret == 0)
            {
                // The snapshot is rebuilt from scratch on every successful call.
                _viewModel.retsetCursorPoints.Clear();
                List<CursorInfoJson> cursorInfoJsons = analyseCursorInfoJson(workspace + "\\Cursor\\cursor.json");
                foreach (CrossCursorInfo item in _viewModel.CursorCollenction)
                {
                    foreach (CursorInfoJson json in cursorInfoJsons)
                    {
                        // Only the first JSON entry with a matching index is used. Cursors with no
                        // entry keep their old camera and position.
                        if (json.cursor_index == item.CursorID)
                        {
                            item.CameraId = json.cam;
                            // json.cam is used as an index into CamLayoutList, so it must be in
                            // range for this object.
                            CameraObject tmpCameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(objsimfmp.CamLayoutInfo.CamLayoutList[json.cam].CameraID);
                            double w = tmpCameraObject.SettingInfo.ImageWidth;
                            double h = tmpCameraObject.SettingInfo.ImageHeight;
                            // cursor.json holds pixel coordinates in the matched camera's image.
                            // They are divided by that image's size. For example, 960 in a
                            // 1920-wide image gives 0.5.
                            item.CursorPos = new IIAPoint() { X = json.cursor.X / w, Y = json.cursor.Y / h };
                            // The copy gets its own IIAPoint objects, so later edits to the live
                            // cursor do not move the snapshot.
                            CrossCursorInfo tmpCrossCursor = new CrossCursorInfo();
                            tmpCrossCursor.CameraId = item.CameraId;
                            tmpCrossCursor.CursorID = item.CursorID;
                            tmpCrossCursor.PosX = item.PosX;
                            tmpCrossCursor.PosY = item.PosY;
                            tmpCrossCursor.CursorPos = new IIAPoint() { X = item.CursorPos.X, Y = item.CursorPos.Y };
                            tmpCrossCursor.ScreenCursorPos = new IIAPoint() { X = item.ScreenCursorPos.X, Y = item.ScreenCursorPos.Y };
                            _viewModel.retsetCursorPoints.Add(tmpCrossCursor);
                            break;
                        }
                    }
                }

                // Sent only after a successful conversion.
                WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.InitOriginalHistory);
                return;
            }

            // Each known converter code maps to its own error dialog. Any other non-zero value
            // shows the generic "not completed" message.
            switch (ret)
            {
                case 2001:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode);
                    break;
                case 2002:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode);
                    break;
                case 2004:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode);
                    break;
                case 2005:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode);
                    break;
                case 2006:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode);
                    break;
                case 2101:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode);
                    break;
                case 2104:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode);
                    break;
                case 2105:
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode);
                    break;
                default:
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                    break;
            }
        }


        /// <summary>
        /// Same conversion as InitConvertScreenCursorToCamera, but with no snapshot and no history
        /// message. The converter code is returned so the caller can decide what to do next.
        /// </summary>
        public int ConvertScreenCursorToCamera()
        {
            GarvoLio.Data.ContentsOutlineSimObject objsimfmp = (GarvoLio.Data.ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(_objectId);
            OutputGeoIniFile(1);
            string workspace = ProjectManager.GetInstance().GetWorkspace();
            workspace = workspace + "\\" + _objectId;
            int ret = _autoGeoBlendController.ChangeCursorCoordination(_objectId, 4);
            if (ret == 0)
            {
                List<CursorInfoJson> cursorInfoJsons = analyseCursorInfoJson(workspace + "\\Cursor\\cursor.json");
                foreach (CrossCursorInfo item in _viewModel.CursorCollenction)
                {
                    foreach (CursorInfoJson json in cursorInfoJsons)
                    {
                        if (json.cursor_index == item.CursorID)
                        {
                            item.CameraId = json.cam;
                            CameraObject tmpCameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(objsimfmp.CamLayoutInfo.CamLayoutList[json.cam].CameraID);
                            double w = tmpCameraObject.SettingInfo.ImageWidth;
                            double h = tmpCameraObject.SettingInfo.ImageHeight;
                            item.CursorPos = new IIAPoint() { X = json.cursor.X / w, Y = json.cursor.Y / h };
                            break;
                        }
                    }
                }
            }
            else
            {
                switch (ret)
                {
                    case 2001:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode);
                        break;
                    case 2002:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode);
                        break;
                    case 2004:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode);
                        break;
                    case 2005:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode);
                        break;
                    case 2006:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode);
                        break;
                    case 2101:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode);
                        break;
                    case 2104:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode);
                        break;
                    case 2105:
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode);
                        break;
                    default:
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                        break;
                }
            }
            return ret;
        }


        /// <summary>
        /// Appends one entry per cursor, in CursorID order, to the caller's list; the list is not
        /// cleared first. Cursors whose screen position falls in no projector are left out, so the
        /// list can end up shorter than the cursor count.
        /// </summary>
        public int ConvertScreenCursorToPJ(ref List<ContentsOutlinePoint> crossCursorInfos)
        {
            int ret = 0;

            foreach (CrossCursorInfo item in _viewModel.CursorCollenction.OrderBy(o => o.CursorID).ToList())
            {
                int layoutid = 0;
                Point screenPosInLayout = new Point();
                if(ret==0)
                {
                    layoutid = GetProjectId(item.ScreenCursorPos.X, item.ScreenCursorPos.Y, ref screenPosInLayout, true);
                    // A negative layout id means the position lies outside every projector.
                    if (layoutid >= 0)
                    {
                        // screenPosInLayout is filled in by GetProjectId. It is then turned into
                        // that projector's coordinates, taking the projector's rotation into
                        // account.
                        IIAPoint pp = RotationScreenConvertToPjPosition(new IIAPoint() { X = screenPosInLayout.X, Y = screenPosInLayout.Y }, layoutid);
                        ContentsOutlinePoint crossCursorInfo = new ContentsOutlinePoint();
                        crossCursorInfo.LayoutNo = layoutid;
                        // Narrowing to float here can lose precision on large pixel values.
                        crossCursorInfo.ConfigInfo.Center = new IIAVector3() { X = (float)pp.X, Y = (float)pp.Y };
                        crossCursorInfos.Add(crossCursorInfo);
                    }
                }
            }

            return ret;
        }
    }
}
