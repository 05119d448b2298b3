/*
 * Shows a floating WPF window in which the user places numbered cross cursors, either over a
 * camera image sketchpad or over a grid of projector screens, and sends their positions to the
 * projection devices. Cursor data lives in the view model's CursorCollenction as normalized
 * positions: drawScreenCursor turns them into CrossCursorUserControl elements on
 * ScreenLayoutCanvas, and mouse drags, rubber-band selection and arrow keys move those elements
 * and write normalized positions back. ShowGuide then groups the cursors of the selected
 * hundred-block by projector layout and converts each to device pixels through GetProjectId and
 * RotationScreenConvertToPjPosition. It queues one cursor array per output with
 * FmpCursorTaskProcessor. The selection is held in the two parallel lists _curSelectedCursors and
 * _curSelectedCursorIds, which many handlers read and rewrite. ShowScreenLayout or SetObjectId
 * load the content object and canvas sizes that the drawing and coordinate code read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using CommunityToolkit.Mvvm.Messaging;


using IIAServices = LorviZa.Services;
using Wpf.Ui;
using Wpf.Ui.Mvvm.Contracts;
using LorviZa.Controls;
using LorviZa.Model;
using LorviZa.ViewModels.Messager;
using LorviZa.Services;
using LorviZa.Views.Pages.Contents;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Contents;
using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using System.Xml.Linq;
using LorviZa.Service;
using LorviZa.Utilities;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// SimContentsCursorFloatingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SimContentsCursorFloatingWindow : Window
    {
        #region '------Private members
        private IWindowsFocusService _windowsFocusService;
        /// <summary>
        /// Resolved from the service container in the constructor; it becomes this window's Owner
        /// when the view model shows the window, and it is laid out before the floating window is
        /// positioned against it.
        /// </summary>
        private readonly IIAMainWindow _mainWindow;

        // 色参照用
        private uint mainCameraLinkGridColor = 0x0080FF00;
        /// <summary>
        /// ShowGuideLine sends this colour to every device after the first one listed in a
        /// projector layout; the first device gets mainCameraLinkGridColor instead.
        /// </summary>
        private uint slaveCameraLinkGridColor = 0x00B0FF00;

        /// <summary>
        /// Content object loaded from _objectId by ShowScreenLayout or SetObjectId; drawing, guide
        /// output and ShowGuideLine do nothing, or only log, while it is null.
        /// </summary>
        GarvoLio.Data.ContentsOutlineSimObject contents;
        SimContentsCursorFloatingViewModel _viewModel;
        private string _objectId = "";

        /// <summary>
        /// Cursor controls currently on ScreenLayoutCanvas, rebuilt by drawScreenCursor; hit
        /// testing, Tab navigation and recolouring iterate this list rather than the canvas
        /// children.
        /// </summary>
        private List<CrossCursorUserControl> _screenLayoutCursorList = new List<CrossCursorUserControl>();

        /// <summary>
        /// Canvas width and height including both margins, stored whenever the canvas is sized;
        /// GetProjectId subtracts 2 * _marginWidth from them to map normalized positions to
        /// projector-area pixels.
        /// </summary>
        private double _screenLayoutWidth;
        private double _screenLayoutHeight;
        /// <summary>
        /// Projector list built by createPjLayoutJson in ShowScreenLayout: one entry per projector
        /// id with its grid cell and rotation, read by the hit test and rotation conversion.
        /// </summary>
        private PjLayoutJson _pjLayoutJsonData = new PjLayoutJson();
        private CrossCursorUserControl _curSelectedCursor;
        /// <summary>
        /// Grid cell of each projector id, built by ShowScreenLayout; JudgePointInPj looks the ids
        /// up here to decide which projector a point falls in.
        /// </summary>
        private List<PjLocation> _pjLocationInfos;

        // オフセット設定
        private int _marginWidth = 100;
        /// <summary>
        /// Size of one projector cell in canvas units; ShowScreenLayout switches it to 1080 x 1920
        /// for portrait orientations, and the placement, hit-test and conversion formulas multiply
        /// or divide by these values.
        /// </summary>
        private double _pjDefaultWidth = 1920;
        private double _pjDefaultHeight = 1080;

        private int _curSelectedCursorId;

        // キー入力取得用 
        private DateTime _lastInputTime = DateTime.MinValue;

        /// <summary>
        /// Digits typed on the canvas accumulate here; KeyboardTask parses and clears the text once
        /// no digit has arrived for _maxGaptime milliseconds.
        /// </summary>
        private string _lastInputValue = string.Empty;
        /// <summary>
        /// Quiet period in milliseconds before a typed number is applied; with 500, typing 1 and
        /// then 2 within half a second builds "12" and selects the cursor shown as 12.
        /// </summary>
        private double _maxGaptime = 500;

        /// <summary>
        /// The canvas and cursor mouse handlers and the key-up handler return immediately while
        /// this is false.
        /// </summary>
        private bool _isCursorSettingMode = true;

        //マウスドラッグ処理用
        private bool _isDragging = false;

        //マルチ選択用
        private List<CrossCursorUserControl> _curSelectedCursors = new List<CrossCursorUserControl>();

        /// <summary>
        /// Parallel to _curSelectedCursors, holding the CusorId of each selected control; it
        /// outlives drawScreenCursor, which rebuilds the control list from these ids.
        /// </summary>
        private List<int> _curSelectedCursorIds = new List<int>();
        #endregion

        #region '------Protected method
        #endregion

        #region '------Public method

        /// <summary>
        /// Tracks which pointer gesture is in progress: NONE between gestures, Drage after a press
        /// on a cursor, MultiSelect while a rubber band is drawn on the canvas; the canvas handlers
        /// only act in the matching mode.
        /// </summary>
        public enum CursorActionMode
        {
            CursorActionMode_NONE = 0,
            CursorActionMode_Drage = 1,
            CursorActionMode_MultiSelect = 2,
        }

        private double sketchpadWidth;

        private double sketchpadHeight;

        private Point _dragStartPosition;

        /// <summary>
        /// Canvas position of the previous drag step; ScreenCursor_MouseMove moves the selection by
        /// the difference and then overwrites it, so each step adds only the new movement.
        /// </summary>
        private Point _lastMousePosition;

        /// <summary>
        /// Set when arrow keys or Tab changed cursor placement or selection; m_Canvas_KeyUp writes
        /// positions back and refreshes the guide only while it is true, then clears it.
        /// </summary>
        bool _IskeyboradMove = false;

        /// <summary>
        /// Created on each load and cancelled on unload; KeyboardTask polls its
        /// IsCancellationRequested flag to leave its loop.
        /// </summary>
        CancellationTokenSource cancelTokenSource;

        private CursorActionMode _cursorActMode;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SimContentsCursorFloatingWindow(SimContentsCursorFloatingViewModel vm, IWindowsFocusService windowsFocusService)
        {

            // The cast throws if the registered navigation window does not implement
            // IIAMainWindow, so the window cannot be built without that main window.
            IIAMainWindow mainWindow = (IIAMainWindow)App.GetService<INavigationWindow>();
            _mainWindow = mainWindow;
            _windowsFocusService = windowsFocusService;
            this._viewModel = vm;
            DataContext = _viewModel;
            _viewModel.ShowChange += Vm_ShowChange;
            _viewModel.CursorLayoutChange += viewModel_CursorLayoutChange;
            SizeChanged += Window_SizeChanged;
            LocationChanged += Window_LocationChanged;

            // Lets the view model empty this window's selection lists directly; the controls keep
            // their current colours until the next redraw recolours them from the ids.
            _viewModel.UpdateCursorSelect = this.UpdateCursorSelect;

            InitializeComponent();

            // Messages sent with this token carry a content id string and rebuild the screen
            // layout for it; WeakReferenceMessenger holds the recipient weakly, so the
            // registration does not keep the window alive.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshSimContentsCursorFloatingScreenMode, (RecipientObj_, message_) =>
            {
                ShowScreenLayout(message_);
            });
        }

        private void TitleBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                CaptureMouse();
                ReleaseMouseCapture();
            }
        }

        #endregion

        #region '------Private method
        /// <summary>
        /// Empties both selection lists together so they stay parallel.
        /// </summary>
        private void UpdateCursorSelect()
        {
            _curSelectedCursors.Clear();
            _curSelectedCursorIds.Clear();
        }

        private void Grid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // スクロールバー移動
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Only Shift plus wheel is handled. Delta is an int, so Delta / 5 is integer
                // division and one notch of 120 scrolls 24 units; a positive delta moves the view
                // left, and the vertical offset is re-applied unchanged.
                double offset = e.Delta / 5;
                offset = this.mainsv.HorizontalOffset - offset;
                mainsv.ScrollToHorizontalOffset(offset);
                mainsv.ScrollToVerticalOffset(mainsv.VerticalOffset);
            }
        }

        /// <summary>
        /// Lowers Scale by 0.01 and clamps it to 0.03..10 before redrawing; the minus keys also
        /// route here. For example 0.035 becomes 0.03 through the clamp, not 0.025.
        /// </summary>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Scale = Math.Max(0.03, Math.Min(10, _viewModel.Scale - 0.01));
            ResetScale();
        }

        /// <summary>
        /// Starts a rubber-band selection on the canvas when no other gesture is active; a press
        /// while the mode is Drage or MultiSelect is ignored.
        /// </summary>
        private void gridCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!_isCursorSettingMode)
                return;
            if (_cursorActMode != CursorActionMode.CursorActionMode_NONE)
            {
                return;
            }
            
            this._cursorActMode = CursorActionMode.CursorActionMode_MultiSelect;
            
            // The press point is taken in the sender's coordinates, and capturing the mouse keeps
            // MouseMove and MouseLeftButtonUp arriving even when the pointer leaves the element.
            var getPoint = e.GetPosition((UIElement)sender);
            Grid_MouseLeftButtonDown(getPoint);
            ((UIElement)sender).CaptureMouse();
        }

        /// <summary>
        /// 視点  マウスドラッグ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isCursorSettingMode)
                return;
            if (_cursorActMode != CursorActionMode.CursorActionMode_MultiSelect)
                return;
            // While a rubber band is being drawn, resizes the band to the pointer and selects
            // every cursor whose centre lies inside it.
            List<CrossCursorUserControl> selectTmps = new List<CrossCursorUserControl>();
            List<int> selectIds = new List<int>();

            // get the position of the mouse relative to the Canvas

            Point getPoint = e.GetPosition((UIElement)sender);
            Point endPoint = new Point(getPoint.X, getPoint.Y);
            // The band is normalized so it always has a positive size: pressing at (300, 200) and
            // moving to (100, 250) gives w = -200, so left becomes 100 and the width 200, while
            // top stays 200 with height 50.
            int w = (int)(endPoint.X - this.mouseDownPoint.X);
            int h = (int)(endPoint.Y - this.mouseDownPoint.Y);
            double left = 0;
            double top = 0;

            if (w > 0)
            {
                left = this.mouseDownPoint.X;
            }
            else
            {
                left = endPoint.X;
            }
            this.selectArea_Projector.SetValue(Canvas.LeftProperty, left);

            if (h > 0)
            {
                top = this.mouseDownPoint.Y;
            }
            else
            {
                top = endPoint.Y;
            }

            this.selectArea_Projector.SetValue(Canvas.TopProperty, top);

            this.selectArea_Projector.Width = Math.Abs(w);
            this.selectArea_Projector.Height = Math.Abs(h);


            Rect rect = new Rect(left, top, Math.Abs(w), Math.Abs(h));

            // Controls are 3 * cursorSize wide, so adding 1.5 * cursorSize to Canvas left and top
            // gives each cursor's centre; at Scale 0.5 the size is 34 and the centre lies 51 units
            // in.
            var cursorSize = (17 / _viewModel.Scale);
            var hitCursors = new List<CrossCursorUserControl>();
            foreach (var posCursor in _screenLayoutCursorList)
            {
                var objLeft = Canvas.GetLeft(posCursor) + cursorSize * 3 / 2;
                var objTop = Canvas.GetTop(posCursor) + cursorSize * 3 / 2;
                Point p = new Point(objLeft, objTop);
                if (rect.Contains(p))
                {
                    hitCursors.Add(posCursor);
                    selectTmps.Add(posCursor);
                    selectIds.Add(posCursor.CusorId);
                }
            }
            // Colours are changed only when something was hit: selected cursors turn white, all
            // others gold.
            if (hitCursors.Count > 0)
            {
                foreach (var posCursor in _screenLayoutCursorList)
                {
                    if (hitCursors.Contains(posCursor))
                    {
                        posCursor.CursorColor = Brushes.White;
                        posCursor.FontSize = (17 / _viewModel.Scale);
                        posCursor.Foreground = Brushes.White;
                    }
                    else
                    {
                        posCursor.CursorColor = Brushes.Gold;
                        posCursor.FontSize = (17 / _viewModel.Scale);
                        posCursor.Foreground = Brushes.Gold;
                    }
                }
            }
            // A band that covers no cursor leaves the previous selection in place; otherwise the
            // new lists replace the old ones wholesale.
            if (selectTmps.Count > 0)
            {
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                _curSelectedCursors = selectTmps;
                _curSelectedCursorIds = selectIds;
            }
        }

        /// <summary>
        /// Anchors the band at the press point with zero size; gridCanvas_MouseMove measures from
        /// mouseDownPoint.
        /// </summary>
        private void Grid_MouseLeftButtonDown(Point endPoint)
        {
            mouseDownPoint = endPoint;
            this.selectArea_Projector.SetValue(Canvas.LeftProperty, mouseDownPoint.X);
            this.selectArea_Projector.SetValue(Canvas.TopProperty, mouseDownPoint.Y);
            this.selectArea_Projector.Width = 0;
            this.selectArea_Projector.Height = 0;
        }

        /// <summary>
        /// 視点 マウスドラッグ End
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isCursorSettingMode)
                return;
            if (_cursorActMode != CursorActionMode.CursorActionMode_MultiSelect)
                return;
            // Ends the rubber band, hides it and sends the selection made to the devices.
            _cursorActMode = CursorActionMode.CursorActionMode_NONE;
            var curPos = e.GetPosition((UIElement)sender);
            this.selectArea_Projector.Width = 0;
            this.selectArea_Projector.Height = 0;

            // The content is fetched again by _objectId rather than read from the contents field,
            // then ShowGuide pushes the new selection and its white highlight to the devices.
            var ct = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as GarvoLio.Data.ContentsOutlineSimObject;
            if (ct != null)
            {
                ShowGuide(ct.ShowGuideType);
            }
            else
            {
                // The exception is created only so LogUtils.Error can record it with the DebugInfo
                // message; it is caught at once and the handler carries on.
                try
                {
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage("contentsOutlineObject is null"));
                }
                catch (InvalidOperationException exception)
                {
                    LogUtils.Error(exception);
                }
            }
            // Marking the canvas selected and focusing it lets the following key presses (arrows,
            // Tab, digits) reach m_Canvas_KeyDown.
            Selector.SetIsSelected(ScreenLayoutCanvas, true);
            ScreenLayoutCanvas.Focus();
            ((UIElement)sender).ReleaseMouseCapture();
        }

        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Scale = Math.Max(0.03, Math.Min(10, _viewModel.Scale + 0.01));
            ResetScale();
        }

        /// <summary>
        /// A negative Coordinate is ignored and 0, the sketchpad mode, causes no redraw; any other
        /// value redraws the screen-layout cursors and sends them to the devices.
        /// </summary>
        private void viewModel_CursorLayoutChange(object sender, EventArgs e)
        {
            if (_viewModel.Coordinate < 0)
            {
                return;
            }

            if (_viewModel.Coordinate != 0)
            {
                this.drawScreenCursor(true);
            }
        }

        /// <summary>
        /// With Shift held, arrows scroll the view and Shift+Tab selects the previous cursor;
        /// without it, Tab selects the next cursor, plus and minus change the zoom, digits build a
        /// cursor number, and other keys move the selected cursors.
        /// </summary>
        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
            // スクロールバー移動 shift キーを押下
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                if (e.Key == Key.Left)
                {
                    // Each Shift+arrow branch scrolls the view instead of moving cursors and
                    // clears _IskeyboradMove, so the matching key-up writes nothing back.
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineLeft();
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Right)
                {
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineRight();
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Up)
                {
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineUp();
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Down)
                {
                    CommandManager.InvalidateRequerySuggested();
                    _IskeyboradMove = false;
                    mainsv.LineDown();
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Tab)
                {
                    this.SelectNextorLastCursor(false);
                    e.Handled = true;
                    return;
                }
            }

            if (e.Key == Key.Tab)
            {
                this.SelectNextorLastCursor(true);
                e.Handled = true;
                return;
            }
            // The plus keys call gridZoomOut_Click, which raises Scale, and the minus keys call
            // gridZoomIn_Click, which lowers it; each test compares the event's key states with
            // that key's current states.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add)
                || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus))
            {
                this.gridZoomOut_Click(new object(), new RoutedEventArgs());
                _IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus)
               || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract))
            {
                this.gridZoomIn_Click(new object(), new RoutedEventArgs());
                _IskeyboradMove = false;
                e.Handled = true;
                return;
            }
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                _IskeyboradMove = false;
                KeyConverter cvt = new KeyConverter();
                // NumPad keys convert to names with a NumPad prefix, which is stripped so only the
                // digit is appended; each digit also restarts the KeyboardTask quiet period
                // through _lastInputTime.
                string key = cvt.ConvertToString(e.Key);
                if (key != null)
                {
                    if (key.Contains("NumPad"))
                    {
                        key = key.Replace("NumPad", "");
                    }

                    _lastInputTime = DateTime.Now;
                    _lastInputValue += key;
                }
                else
                {
                    try
                    {
                        throw new System.InvalidOperationException(DebugInfo.FormatMessage("key is null"));
                    }
                    catch (InvalidOperationException exception)
                    {
                        LogUtils.Error(exception);
                    }

                }
                e.Handled = true;
            }
            else
            {
                // Moves each selected cursor 8 canvas units per press, 64 with Alt and 1 with
                // Ctrl; Ctrl is tested last, so Ctrl+Alt gives 1. Keys that are not arrows leave
                // dx and dy at 0 but still set _IskeyboradMove when a cursor is selected, so the
                // key-up writes positions back.
                double Speed = 8;
                double dx = 0;
                double dy = 0;
                if (e.KeyStates == Keyboard.GetKeyStates(Key.Left))
                {
                    dx = -1;
                }
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Up))
                {
                    dy = -1;
                }
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Right))
                {
                    dx = 1;
                }
                else if (e.KeyStates == Keyboard.GetKeyStates(Key.Down))
                {
                    dy = 1;
                }
                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    Speed = 64;
                }
                if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
                {
                    Speed = 1;
                }
                foreach (var item in _curSelectedCursors)
                {
                    _IskeyboradMove = true;
                    MoveCursor(item, dx * Speed, dy * Speed);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// 上下左右退上押下、ゲージ、情報取り
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Canvas_KeyUp(object sender, KeyEventArgs e)
        {
            if (!_isCursorSettingMode)
                return;
            // Writes the moved controls back into the view model: in sketchpad mode (Coordinate 0)
            // as CursorPos normalized by the Sketchpad size, otherwise as ScreenCursorPos
            // normalized by the canvas size minus both margins.
            if (_IskeyboradMove)
            {
                foreach (var item in _curSelectedCursors)
                {
                    int selectedCursorId = item.CusorId;
                    // Only ids from 0 to Count - 1 are written; First then expects an item with
                    // that CursorID in CursorCollenction and throws if there is none.
                    if (selectedCursorId >= 0 && selectedCursorId < _viewModel.CursorCollenction.Count)
                    {
                        CrossCursorInfo crossCursor = _viewModel.CursorCollenction.First((o) => o.CursorID == selectedCursorId);

                        if (this._viewModel.Coordinate == 0)
                        {
                            //プロジェクタ左上が(0, 0) 座標                
                            double nowX = Canvas.GetLeft(item);
                            double nowY = Canvas.GetTop(item);

                            // The control's centre is Left + ActualWidth / 2: on a Sketchpad 1920
                            // wide, a 40-wide control at Left 940 gives X = 960 / 1920 = 0.5.
                            double xScreenPos = (nowX + item.ActualWidth / 2) / Sketchpad.ActualWidth;
                            double yScreenPos = (nowY + item.ActualHeight / 2) / Sketchpad.ActualHeight;

                            crossCursor.CursorPos = new IIAPoint() { X = xScreenPos, Y = yScreenPos };
                        }
                        else
                        {
                            //snapline 左上が(0,0) 座標                            
                            double nowX = Canvas.GetLeft(item);
                            double nowY = Canvas.GetTop(item);
                            // Inverse of the placement in drawScreenCursor: on a 4040-wide canvas
                            // with margin 100, a 51-wide control at Left 1994.5 gives X = (1894.5
                            // + 25.5) / 3840 = 0.5.
                            double xScreenPos = ((nowX - _marginWidth) + item.ActualWidth / 2) / (ScreenLayoutCanvas.ActualWidth - _marginWidth * 2);
                            double yScreenPos = ((nowY - _marginWidth) + item.ActualHeight / 2) / (ScreenLayoutCanvas.ActualHeight - _marginWidth * 2);
                            crossCursor.ScreenCursorPos = new IIAPoint() { X = xScreenPos, Y = yScreenPos };
                        }
                    }
                }
                // Only the screen-layout mode sends positions to the devices after a keyboard
                // move.
                if (this._viewModel.Coordinate == 1)
                {
                    if (contents != null)
                    {
                        ShowGuide(contents.ShowGuideType);
                    }
                    else
                    {
                        try
                        {
                            throw new System.InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                        }
                        catch (InvalidOperationException exception)
                        {
                            LogUtils.Error(exception);
                        }
                    }
                }
                _IskeyboradMove = false;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts KeyboardTask on a task each time the element loads; the token passed to
            // StartNew only stops a start after cancellation, while the loop itself checks the
            // token source field.
            cancelTokenSource = new CancellationTokenSource();
            Task.Factory.StartNew(KeyboardTask, cancelTokenSource.Token);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Ends the digit polling loop and stops the shared cursor queue that ShowGuide feeds.
            cancelTokenSource.Cancel();
            // キュー処理を停止
            FmpCursorTaskProcessor.StopProcessing();
        }

        /// <summary>
        /// On Visible, the window is owned by the main window, restored to its saved size and
        /// position, and added to the focus service's except list; any other visibility removes it
        /// from that list.
        /// </summary>
        private void Vm_ShowChange(object sender, Visibility e)
        {

            if (e == Visibility.Visible)
            {
                this.Owner = this._mainWindow;

                UpdateSubWinSizeAndPos();

                // Only the concrete WindowsFocusService exposes the except list; any other
                // registered implementation is logged instead.
                if (App.GetService<IWindowsFocusService>() is WindowsFocusService wfs)
                {
                    wfs.AddWindowToExceptList(this);
                }
                else
                {
                    try
                    {
                        throw new System.InvalidOperationException(DebugInfo.FormatMessage("wfs is null"));
                    }
                    catch (InvalidOperationException exception)
                    {
                        LogUtils.Error(exception);
                    }
                }
            }
            else
            {
                if (App.GetService<IWindowsFocusService>() is WindowsFocusService wfs)
                {
                    wfs.RemoveWindowFromExceptList(this);
                }
                else
                {
                    try
                    {
                        throw new System.InvalidOperationException(DebugInfo.FormatMessage("wfs is null"));
                    }
                    catch (InvalidOperationException exception)
                    {
                        LogUtils.Error(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds every cursor control from CursorCollenction while keeping the selection by id;
        /// it does nothing while the view model hides cursors or no content is loaded.
        /// </summary>
        private void drawScreenCursor(bool blnSendScreenCursorInfo = false)
        {
            if (this._viewModel.ShowCursor == false)
            {
                return;
            }

            if (contents == null)
            {
                try
                {
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                }
                catch (InvalidOperationException exception)
                {
                    LogUtils.Error(exception);
                    return;
                }
            }
            // Removes only the cursor controls, walking from the end so RemoveAt does not shift
            // indexes not yet visited; other canvas children stay.
            for (int i = ScreenLayoutCanvas.Children.Count - 1; i >= 0; i--)
            {
                if (ScreenLayoutCanvas.Children[i] is CrossCursorUserControl)
                {
                    ScreenLayoutCanvas.Children.RemoveAt(i);
                }
            }
            _screenLayoutCursorList.Clear();
            _curSelectedCursors.Clear();

            // Selected ids beyond the current cursor count collapse onto the last cursor: with 5
            // cursors, a selection of {2, 7, 9} becomes {2, 4}.
            List<int> newCursorIds = new List<int>();
            if (_curSelectedCursorIds.Count > 0)
            {
                foreach (var curid in _curSelectedCursorIds)
                {
                    if (curid < _viewModel.CursorCollenction.Count)
                    {
                        newCursorIds.Add(curid);
                    }
                    else
                    {
                        if (!newCursorIds.Contains(_viewModel.CursorCollenction.Count - 1))
                        {
                            newCursorIds.Add(_viewModel.CursorCollenction.Count - 1);
                        }
                    }
                }
                _curSelectedCursorIds = newCursorIds;
            }

            foreach (var item in _viewModel.CursorCollenction)
            {
                // The cursor is 3 * (17 / Scale) units square, so zooming out (smaller Scale)
                // draws larger cursors on the canvas and keeps their on-screen size.
                double cursorSize = (17 / _viewModel.Scale);
                CrossCursorUserControl cursor = createCrossCursor(cursorSize, item);
                if (_curSelectedCursorIds.Contains(cursor.CusorId))
                {
                    cursor.CursorColor = Brushes.White;
                    cursor.FontSize = (17 / _viewModel.Scale);
                    cursor.Foreground = Brushes.White;
                    _curSelectedCursors.Add(cursor);
                }
                else
                {
                    cursor.CursorColor = Brushes.Gold;
                    cursor.FontSize = (17 / _viewModel.Scale);
                    cursor.Foreground = Brushes.Gold;
                }
                cursor.MouseDown += ScreenCursor_MouseDown;
                cursor.MouseMove += ScreenCursor_MouseMove;
                cursor.MouseUp += ScreenCursor_MouseUp;
                ScreenLayoutCanvas.Children.Add(cursor);
                _screenLayoutCursorList.Add(cursor);

                // Before ScreenLayoutGrid is laid out its ActualWidth is 0, so positions use the
                // projector count times the cell size instead of the canvas Width. At Scale 1
                // (size 17), with two 1920-wide columns and X 0.5: 3840 * 0.5 - 25.5 + 100 =
                // 2014.5, which puts the 51-wide control's centre at 2040.
                if (ScreenLayoutGrid.ActualWidth == 0)
                {
                    int pj_num_h = contents.PjLayoutInfo.PjLayoutNumH;
                    int pj_num_v = contents.PjLayoutInfo.PjLayoutNumV;
                    double totalWidth = _pjDefaultWidth * pj_num_h;
                    double totalHeight = _pjDefaultHeight * pj_num_v;
                    Canvas.SetLeft(cursor, totalWidth * item.ScreenCursorPos.X - cursorSize * 3 / 2 + _marginWidth);
                    Canvas.SetTop(cursor, totalHeight * item.ScreenCursorPos.Y - cursorSize * 3 / 2 + _marginWidth);
                }
                else
                {
                    Canvas.SetLeft(cursor, (ScreenLayoutCanvas.Width - _marginWidth * 2) * item.ScreenCursorPos.X - cursorSize * 3 / 2 + _marginWidth);
                    Canvas.SetTop(cursor, (ScreenLayoutCanvas.Height - _marginWidth * 2) * item.ScreenCursorPos.Y - cursorSize * 3 / 2 + _marginWidth);
                }
            }

            // Only callers that pass true, such as the CursorLayoutChange handler, push the
            // redrawn cursors to the devices; ResetScale redraws without sending.
            if (blnSendScreenCursorInfo)
            {
                ShowGuide(contents.ShowGuideType);
            }
        }

        /// <summary>
        /// Moves one control by the given offset and clamps it so its centre stays within the
        /// sketchpad or the projector area, depending on Coordinate.
        /// </summary>
        private void MoveCursor(CrossCursorUserControl crossCursorUserControl, double moveX, double moveY)
        {
            var nowX = Canvas.GetLeft(crossCursorUserControl);
            var nowY = Canvas.GetTop(crossCursorUserControl);

            double xPos;
            double yPos;
            if (_viewModel.Coordinate == 0)
            {
                // The limits let the control's centre reach, but not pass, the Sketchpad edges:
                // with a 40-wide control the left limit is -20 and the right limit is Width - 20.
                double maxWidth = Sketchpad.ActualWidth - crossCursorUserControl.ActualWidth / 2;
                double maxHeight = Sketchpad.ActualHeight - crossCursorUserControl.ActualHeight / 2;
                double minWidth = -crossCursorUserControl.ActualWidth / 2;
                double minHeight = -crossCursorUserControl.ActualHeight / 2;

                xPos = nowX + moveX;
                if (xPos < minWidth)
                {
                    xPos = minWidth;
                }
                if (xPos > maxWidth)
                {
                    xPos = maxWidth;
                }

                yPos = nowY + moveY;
                if (yPos < minHeight)
                {
                    yPos = minHeight;
                }
                if (yPos > maxHeight)
                {
                    yPos = maxHeight;
                }
            }
            else
            {
                // In screen-layout mode the limits are the grid's laid-out size shifted by the
                // margin, so the centre stays within the projector area that starts _marginWidth
                // units in.
                double maxWidth = ScreenLayoutGrid.ActualWidth - crossCursorUserControl.ActualWidth / 2 + _marginWidth;
                double maxHeight = ScreenLayoutGrid.ActualHeight - crossCursorUserControl.ActualHeight / 2 + _marginWidth;
                double minWidth = -crossCursorUserControl.ActualWidth / 2 + _marginWidth;
                double minHeight = -crossCursorUserControl.ActualHeight / 2 + _marginWidth;

                xPos = nowX + moveX;
                if (xPos < minWidth)
                {
                    xPos = minWidth;
                }
                if (xPos > maxWidth)
                {
                    xPos = maxWidth;
                }

                yPos = nowY + moveY;
                if (yPos < minHeight)
                {
                    yPos = minHeight;
                }
                if (yPos > maxHeight)
                {
                    yPos = maxHeight;
                }
            }

            Canvas.SetLeft(crossCursorUserControl, xPos);
            Canvas.SetTop(crossCursorUserControl, yPos);
        }

        /// <summary>
        /// Moves a single selection from the first selected cursor to the neighbouring id, wrapping
        /// at the ends; with no selection nothing happens.
        /// </summary>
        private void SelectNextorLastCursor(bool isNext)
        {
            if (_curSelectedCursors.Count > 0)
            {
                var cursors = _screenLayoutCursorList;
                int newIndex = _curSelectedCursors[0].CusorId;
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                if (isNext)
                {
                    // With 3 cursors (ids 0 to 2) and id 2 selected, next finds no id 3, and 2 + 1
                    // equals the count, so the selection wraps to 0; previous from 0 wraps to 2.
                    // Setting _IskeyboradMove makes the Tab key-up rewrite positions and, in
                    // screen-layout mode, resend the guide.
                    if (cursors.Where(c => c.CusorId == (newIndex + 1)).ToList().Count > 0)
                    {
                        newIndex++;
                        _IskeyboradMove = true;
                    }
                    else
                    {
                        if (newIndex + 1 == cursors.Count)
                        {
                            newIndex = 0;
                            _IskeyboradMove = true;
                        }
                    }
                }
                else
                {
                    if (cursors.Where(c => c.CusorId == (newIndex - 1)).ToList().Count > 0)
                    {
                        newIndex--;
                        _IskeyboradMove = true;
                    }
                    else
                    {
                        if (newIndex - 1 < 0)
                        {
                            newIndex = cursors.Count - 1;
                            _IskeyboradMove = true;
                        }
                    }
                }

                // The newly selected cursor turns white in screen-layout mode and red in sketchpad
                // mode; all others turn gold.
                foreach (var item in cursors)
                {
                    if (item.CusorId == newIndex)
                    {
                        if (_viewModel.Coordinate == 1)
                        {
                            item.CursorColor = Brushes.White;
                            item.FontSize = (17 / _viewModel.Scale);
                            item.Foreground = Brushes.White;
                        }
                        else
                        {
                            item.CursorColor = Brushes.Red;
                            item.FontSize = (17 / _viewModel.Scale);
                            item.Foreground = Brushes.Red;
                        }

                        _curSelectedCursors.Add(item);
                        _curSelectedCursorIds.Add(newIndex);
                    }
                    else
                    {
                        item.CursorColor = Brushes.Gold;
                        item.FontSize = (17 / _viewModel.Scale);
                        item.Foreground = Brushes.Gold;
                    }
                }

            }

        }


        /// <summary>
        /// Selects exactly the cursor with the given id and recolours the rest gold.
        /// </summary>
        private void SelectCursorById(int cursorId)
        {
            bool blnChanged = false;
            var cursors = _screenLayoutCursorList;
            // Ids above the highest cursor id are ignored. An id of -1, from typing 0, passes this
            // check, matches no cursor, turns every cursor gold and leaves both selection lists as
            // they were.
            if (cursors.Count == 0 || cursorId > cursors.Max(c => c.CusorId))
            {
                return;
            }
            if (_curSelectedCursors.Count == 0 || _curSelectedCursors[0].CusorId != cursorId)
                blnChanged = true;
            foreach (var item in cursors)
            {
                if (item.CusorId == cursorId)
                {
                    if (_viewModel.Coordinate == 1)
                    {
                        item.CursorColor = Brushes.White;
                        item.FontSize = (17 / _viewModel.Scale);
                        item.Foreground = Brushes.White;
                    }
                    else
                    {
                        item.CursorColor = Brushes.Red;
                        item.FontSize = (17 / _viewModel.Scale);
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
                    item.FontSize = (17 / _viewModel.Scale);
                    item.Foreground = Brushes.Gold;
                }
            }
            // The devices are updated only in screen-layout mode and only when the first selected
            // id differs from the requested one; both operands of & are evaluated, with the same
            // result as &&.
            if (_viewModel.Coordinate == 1 & blnChanged)
            {
                var cts = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as GarvoLio.Data.ContentsOutlineSimObject;
                if (cts != null)
                {
                    ShowGuide(cts.ShowGuideType);
                }
                else
                {
                    try
                    {
                        throw new System.InvalidOperationException(DebugInfo.FormatMessage("contentsOutlineObject is null"));
                    }
                    catch (InvalidOperationException exception)
                    {
                        LogUtils.Error(exception);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on a background thread and checks every 100 ms whether a typed number has been idle
        /// longer than _maxGaptime.
        /// </summary>
        private void KeyboardTask()
        {
            while (!cancelTokenSource.IsCancellationRequested)
            {
                if (_lastInputTime != DateTime.MinValue)
                {
                    if ((DateTime.Now - _lastInputTime).TotalMilliseconds > _maxGaptime && !string.IsNullOrEmpty(_lastInputValue))
                    {
                        try
                        {
                            // Typed numbers are one-based and cursor ids zero-based, hence the -1;
                            // the selection is marshalled to the UI thread through the Dispatcher.
                            // Text that does not parse, such as a number too large for int, is
                            // dropped, and the buffer is cleared either way.
                            int selectindex = int.Parse(_lastInputValue);
                            Dispatcher.BeginInvoke(() =>
                            {
                                SelectCursorById(selectindex - 1);
                            });
                        }
                        catch (Exception)
                        {
                            //number parse is failed
                        }

                        _lastInputValue = string.Empty;
                    }
                }

                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Sizes and places the window: a fixed size and position relative to the main window the
        /// first time, the values saved in CommonGlobal afterwards.
        /// </summary>
        public void UpdateSubWinSizeAndPos()
        {

            _mainWindow.UpdateLayout();
            // The size and location handlers are detached while the values are set so the
            // intermediate values are not written to CommonGlobal; they are reattached at the end.
            this.SizeChanged -= Window_SizeChanged;
            this.LocationChanged -= Window_LocationChanged;
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            double scale = dpi.DpiScaleX;
            if (CommonGlobal.isFirstOpenFloating == false)
            {
                CommonGlobal.windowWidth = this.Width = 700;
                CommonGlobal.windowHeight = this.Height = 500;
                var (_mainWinLeft, _mainWinTop, _mainWinRight, _mainWinBottom) = PopWindowHelper.GetMainWindowPos(this);
                // Bottom-aligns the window using the main window bounds; with main left 0, top 0,
                // right 1920 and bottom 1000, Top is 500 and Left is 455 + 884 / 2 - 350 = 547.
                CommonGlobal.windowTop = this.Top = _mainWinTop + _mainWinBottom - this.Height;
                CommonGlobal.windowLeft = this.Left = _mainWinLeft + 455 + (_mainWinRight - 455 - 575 - 6) / 2 - this.Width / 2;

                CommonGlobal.isFirstOpenFloating = true;
            }
            else
            {
                // Later openings reuse the position and size saved by the handlers below.
                this.Left = CommonGlobal.windowLeft;
                this.Top = CommonGlobal.windowTop;
                this.Height = CommonGlobal.windowHeight;
                this.Width = CommonGlobal.windowWidth;
            }
            _mainWindow.UpdateLayout();
            this.SizeChanged += Window_SizeChanged;
            this.LocationChanged += Window_LocationChanged;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Saves every size change so the next UpdateSubWinSizeAndPos reopens the window at the
            // same size.
            CommonGlobal.windowHeight = this.Height;
            CommonGlobal.windowWidth = this.Width;
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Saves every move so the next UpdateSubWinSizeAndPos reopens the window at the same
            // place.
            CommonGlobal.windowTop = this.Top;
            CommonGlobal.windowLeft = this.Left;
        }

        /// <summary>
        /// Loads the content by id and lays out one grid cell per projector on the screen-layout
        /// canvas, then redraws at the current scale; missing content is logged and nothing else
        /// changes except _objectId.
        /// </summary>
        public void ShowScreenLayout(string contentId)
        {
            _objectId = contentId;
            contents = IIAController.Controller.MasterDataManager.Default.GetObject(contentId) as GarvoLio.Data.ContentsOutlineSimObject;
            if (contents == null)
            {
                try
                {
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                }
                catch (InvalidOperationException exception)
                {
                    LogUtils.Error(exception);
                    return;
                }
            }
            _pjLayoutJsonData = createPjLayoutJson();
            // Index 0 and the flipped landscape mode use 1920 x 1080 cells; every other
            // orientation uses 1080 x 1920.
            if (contents.Sim_orientationModeSelectIndex == 0 || contents.Sim_orientationModeSelectIndex == GarvoLio.Data.ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape_Flipped)
            {
                // 通常投写、天地逆
                _pjDefaultWidth = 1920;
                _pjDefaultHeight = 1080;
            }
            else
            {
                // 水平逆、天地水平逆
                _pjDefaultWidth = 1080;
                _pjDefaultHeight = 1920;
            }

            // Two landscape columns and one row give a canvas of 3840 + 200 = 4040 by 1080 + 200 =
            // 1280; the border is drawn 20 units smaller in each dimension.
            ScreenLayoutCanvas.Width = (_pjDefaultWidth * _pjLayoutJsonData.max_horizontial) + _marginWidth * 2;
            ScreenLayoutCanvas.Height = _pjDefaultHeight * _pjLayoutJsonData.max_vertical + _marginWidth * 2;
            _screenLayoutWidth = ScreenLayoutCanvas.Width;
            _screenLayoutHeight = ScreenLayoutCanvas.Height;
            gridViewbox.Width = ScreenLayoutCanvas.Width;
            gridViewbox.Height = ScreenLayoutCanvas.Height;
            ScreenLayoutBorder.Width = ScreenLayoutCanvas.Width - 20;
            ScreenLayoutBorder.Height = ScreenLayoutCanvas.Height - 20;
            ScreenLayoutGrid.ColumnDefinitions.Clear();
            ScreenLayoutGrid.RowDefinitions.Clear();
            // The grid gets one star-sized row per vertical projector and one column per
            // horizontal projector, replacing any previous definitions.
            for (int i = 0; i < _pjLayoutJsonData.max_vertical; i++)
            {
                RowDefinition rowDefinition = new RowDefinition();
                ScreenLayoutGrid.RowDefinitions.Add(rowDefinition);
            }

            for (int i = 0; i < _pjLayoutJsonData.max_horizontial; i++)
            {
                ColumnDefinition columnDefinition = new ColumnDefinition();
                ScreenLayoutGrid.ColumnDefinitions.Add(columnDefinition);
            }

            List<PjLocation> locationInfos = new List<PjLocation>();
            ScreenLayoutGrid.Children.Clear();
            var cameraControl = new ScreenLayoutControl();

            if (_pjLayoutJsonData.pjInfoList != null)
            {
                // Each projector gets its own ScreenLayoutControl in its row and column, so
                // stacked projectors sharing a cell add several controls to that cell; every
                // location is recorded with a row span of 1.
                foreach (var item in _pjLayoutJsonData.pjInfoList.OrderBy(o => o.pj).ToList())
                {
                    if (item.n_vertical == _pjLayoutJsonData.max_vertical)
                    {
                        cameraControl = new ScreenLayoutControl();
                        ScreenLayoutGrid.Children.Add(cameraControl);
                        cameraControl.SetSize(_pjDefaultWidth, _pjDefaultHeight);
                        Grid.SetRow(cameraControl, item.vertical);
                        Grid.SetColumn(cameraControl, item.horizontal);
                        locationInfos.Add(new PjLocation()
                        {
                            pj = item.pj,
                            rowIndex = item.vertical,
                            colIndex = item.horizontal,
                            rowSpan = 1,
                        });
                        item.actualX = (int)(_pjDefaultWidth * item.horizontal);
                        item.actualY = (int)(_pjDefaultHeight * item.vertical);
                        item.actualHeight = (int)_pjDefaultHeight;
                    }
                    // Border flags by position: in a grid of several rows, row 0 gets a bottom
                    // edge and later rows a top edge; in a grid of several columns, column 0 gets
                    // a right edge and later columns a left edge.
                    bool blnTop = false;
                    bool blnLeft = false;
                    bool blnBottom = false;
                    bool blnRight = false;
                    if (_pjLayoutJsonData.max_vertical != 1)
                    {
                        if (item.vertical > 0)
                        {
                            blnTop = true;
                        }
                        else if (item.vertical < _pjLayoutJsonData.max_vertical - 1)
                        {
                            blnBottom = true;
                        }
                    }
                    if (_pjLayoutJsonData.max_horizontial != 1)
                    {
                        if (item.horizontal > 0)
                        {
                            blnLeft = true;
                        }
                        else if (item.horizontal < _pjLayoutJsonData.max_horizontial - 1)
                        {
                            blnRight = true;
                        }
                    }
                    cameraControl.SetBorderColor(blnTop, blnLeft, blnBottom, blnRight);
                }
            }

            // JudgePointInPj reads the new locations, so the guide only reflects this layout after
            // this assignment.
            _pjLocationInfos = locationInfos;
            ResetScale();
        }


        /// <summary>
        /// In screen-layout mode the cursors are redrawn first because their size depends on Scale;
        /// each projector cell control then receives the new scale.
        /// </summary>
        public void ResetScale()
        {
            if (_viewModel.Coordinate == 1)
            {
                this.drawScreenCursor();
            }
            foreach (var cameraControl in ScreenLayoutGrid.Children)
            {
                if (cameraControl is ScreenLayoutControl)
                {
                    ((ScreenLayoutControl)cameraControl).ResetScale(_viewModel.Scale);
                }
            }
        }

        /// <summary>
        /// Ends a cursor drag: releases capture and writes each dragged cursor's ScreenCursorPos
        /// with the margin-adjusted formula, then sends the guide to the devices.
        /// </summary>
        private void ScreenCursor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isCursorSettingMode)
                return;
            this._cursorActMode = CursorActionMode.CursorActionMode_NONE;
            if (_isDragging)
            {
                _isDragging = false;
                ((CrossCursorUserControl)sender).ReleaseMouseCapture();
                foreach (var item in _curSelectedCursors)
                {
                    int selectedCursorId = item.CusorId;
                    if (selectedCursorId >= 0 && selectedCursorId < _viewModel.CursorCollenction.Count)
                    {
                        CrossCursorInfo crossCursor = _viewModel.CursorCollenction.First((o) => o.CursorID == selectedCursorId);

                        //snapline 左上が(0,0) 座標                            
                        double nowX = Canvas.GetLeft(item);
                        double nowY = Canvas.GetTop(item);
                        // Same inverse as in the key-up handler: the centre minus the margin,
                        // divided by the canvas size without margins, gives a 0..1 position inside
                        // the projector area.
                        double xScreenPos = ((nowX - _marginWidth) + item.ActualWidth / 2) / (ScreenLayoutCanvas.ActualWidth - _marginWidth * 2);
                        double yScreenPos = ((nowY - _marginWidth) + item.ActualHeight / 2) / (ScreenLayoutCanvas.ActualHeight - _marginWidth * 2);
                        crossCursor.ScreenCursorPos = new IIAPoint() { X = xScreenPos, Y = yScreenPos };
                    }
                }
                if (contents != null)
                {
                    ShowGuide(contents.ShowGuideType);
                }
                else
                {
                    try
                    {
                        throw new System.InvalidOperationException(DebugInfo.FormatMessage("contents is null"));
                    }
                    catch (InvalidOperationException exception)
                    {
                        LogUtils.Error(exception);
                    }
                }
            }
        }

        /// <summary>
        /// While dragging with the left button held, moves every selected cursor by the pointer's
        /// movement since the previous step.
        /// </summary>
        private void ScreenCursor_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_isCursorSettingMode)
                return;
            if (_isDragging && e.LeftButton == MouseButtonState.Pressed)
            {
                var fe = (CrossCursorUserControl)sender;
                Point mousePos = e.GetPosition(ScreenLayoutCanvas);
                Vector moveVector = mousePos - _lastMousePosition;
                _lastMousePosition = mousePos;
                foreach (var item in _curSelectedCursors)
                {
                    MoveCursor(item, moveVector.X, moveVector.Y);
                    int selectedCursorId = item.CusorId;
                    if (selectedCursorId >= 0 && selectedCursorId < _viewModel.CursorCollenction.Count)
                    {
                        CrossCursorInfo crossCursor = _viewModel.CursorCollenction.First((o) => o.CursorID == selectedCursorId);

                        //snapline 左上が(0,0) 座標                            
                        double nowX = Canvas.GetLeft(item);
                        double nowY = Canvas.GetTop(item);
                        // During the drag the position is divided by the full canvas size without
                        // subtracting the margins; ScreenCursor_MouseUp rewrites it with the
                        // margin-adjusted formula once the drag ends.
                        double xScreenPos = (nowX + item.ActualWidth / 2) / ScreenLayoutCanvas.ActualWidth;
                        double yScreenPos = (nowY + item.ActualHeight / 2) / ScreenLayoutCanvas.ActualHeight;
                        crossCursor.ScreenCursorPos = new IIAPoint() { X = xScreenPos, Y = yScreenPos };
                    }
                }

            }
        }

        /// <summary>
        /// Starts a cursor drag; the mode is set to Drage before the pointer is captured.
        /// </summary>
        private void ScreenCursor_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!_isCursorSettingMode)
                return;
            this._cursorActMode = CursorActionMode.CursorActionMode_Drage;
            var cursor = (CrossCursorUserControl)sender;
            // Pressing a cursor that is already part of the selection keeps the whole group so it
            // drags together; pressing any other cursor makes it the only selection and recolours
            // it white.
            if (_curSelectedCursors.Count > 0 && _curSelectedCursorIds.Contains(cursor.CusorId))
            {

            }
            else
            {
                _curSelectedCursors.Clear();
                _curSelectedCursorIds.Clear();
                _curSelectedCursors.Add(cursor);
                _curSelectedCursorIds.Add(cursor.CusorId);
                foreach (var item in _screenLayoutCursorList)
                {
                    if (item == cursor)
                    {
                        item.CursorColor = Brushes.White;
                        item.FontSize = (17 / _viewModel.Scale);
                        item.Foreground = Brushes.White;
                    }
                    else
                    {
                        item.CursorColor = Brushes.Gold;
                        item.FontSize = (17 / _viewModel.Scale);
                        item.Foreground = Brushes.Gold;
                    }
                }
            }
            _isDragging = true;
            _dragStartPosition = e.GetPosition(cursor);
            _lastMousePosition = e.GetPosition(ScreenLayoutCanvas);

            cursor.CaptureMouse();
        }

        /// <summary>
        /// Turns the outer-frame guide on or off for every device of every projector layout: type 0
        /// sends value index 1, other types send 0, and type 2 also clears the cursors.
        /// </summary>
        public void ShowGuideLine(int type)
        {
            if (contents != null)
            {
                foreach (var item in contents.PjLayoutInfo.PjLayoutList)
                {
                    var idx = 0;
                    foreach (string id in item.DevicseID)
                    {
                        IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                        if (type == 0)
                        {
                            valueSet.valueIdx = 1;
                        }
                        else
                        {
                            valueSet.valueIdx = 0;
                        }
                        // Devices registered as FmpObject are addressed through the controller and
                        // output index for that id; other ids go through the project manager's
                        // projector controller, and a missing controller is logged.
                        if (IIAController.Controller.MasterDataManager.Default.GetObject(id) is FmpObject)
                        {
                            var fmpController = LorviZa.Controller.BaseController.GetFmpControllerByOutput(id);
                            var outputIndex = LorviZa.Controller.BaseController.GetFmpOutputIndex(id);
                            fmpController.SetPanelOuterFrameCameraLink(outputIndex, valueSet);
                        }
                        else
                        {
                            var _proController = LorviZa.Controller.ProjectManager.GetInstance().GetController(id) as LorviZa.Controller.ProjectorController;
                            if (_proController != null)
                            {
                                uint color = 0;
                                // idx counts devices within one layout, so only its first device
                                // gets the main colour.
                                if (idx == 0)
                                {
                                    color = mainCameraLinkGridColor;
                                }
                                else
                                {
                                    color = slaveCameraLinkGridColor;
                                }
                                _proController.SetPanelOuterFrameCameraLink(valueSet, color);
                            }
                            else
                            {
                                try
                                {
                                    throw new System.InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                                }
                                catch (InvalidOperationException exception)
                                {
                                    LogUtils.Error(exception);
                                }
                            }

                        }
                        idx++;
                    }
                }
                if (type == 2)
                {
                    ClearCursorOfFmp();
                }
            }
        }

        /// <summary>
        /// Sends every device of every layout an array of 100 switched-off cursors numbered 0 to
        /// 99, then clears the cursors held by FmpCursorTaskProcessor.
        /// </summary>
        private void ClearCursorOfFmp()
        {
            if (contents != null)
            {
                byte gridNum = 100;
                foreach (var item in contents.PjLayoutInfo.PjLayoutList)
                {
                    var idx = 0;
                    foreach (string id in item.DevicseID)
                    {
                        IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                        valueSet.valueIdx = 0;
                        IIACameraLinkCursor[] cursors = new IIACameraLinkCursor[gridNum];
                        for (int i = 0; i < gridNum; i++)
                        {
                            cursors[i].isOnOff = 0;
                            cursors[i].gridNo = (byte)i;
                        }
                        if (IIAController.Controller.MasterDataManager.Default.GetObject(id) is FmpObject)
                        {
                            var fmpController = LorviZa.Controller.BaseController.GetFmpControllerByOutput(id);
                            var outputIndex = LorviZa.Controller.BaseController.GetFmpOutputIndex(id);
                            fmpController.SetDispCursorCameraLink(outputIndex, valueSet, cursors, gridNum);
                        }
                        else
                        {
                            var proController = LorviZa.Controller.ProjectManager.GetInstance().GetController(id) as LorviZa.Controller.ProjectorController;
                            if (proController != null)
                            {
                                proController.SetDispCursorCameraLink(valueSet, cursors, gridNum);
                            }
                            else
                            {
                                try
                                {
                                    throw new System.InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                                }
                                catch (InvalidOperationException exception)
                                {
                                    LogUtils.Error(exception);
                                }
                            }
                        }
                        idx++;
                    }
                }

                FmpCursorTaskProcessor.ClearAllCursor();
            }
        }

        /// <summary>
        /// Sends the cursors of the selected block to the devices: guide lines first, then one
        /// 100-entry cursor array per layout output, queued on FmpCursorTaskProcessor. Type 2 only
        /// turns the guide off and clears the cursors.
        /// </summary>
        public void ShowGuide(int type)
        {
            int gridNum = 100;
            int blockNum = 1;
            if (contents != null)
            {
                ShowGuideLine(type);

                if (type == 2)
                {
                    return;
                }

                // The first selected id picks the block of 100 cursors to show: below 100 gives
                // block 1, 100 to 199 block 2, 200 and above block 3, so id 150 shows ids 100 to
                // 199; with no selection block 1 is used.
                if (_curSelectedCursors.Count > 0)
                {
                    if (_curSelectedCursorIds[0] >= 200)
                    {
                        blockNum = 3;
                    }
                    else if (_curSelectedCursorIds[0] < 100)
                    {
                        blockNum = 1;
                    }
                    else
                    {
                        blockNum = 2;
                    }
                }

                // Groups the block's cursors by the first device id of the layout that contains
                // them.
                Dictionary<string, List<CrossCursorInfo>> guidInfos = new Dictionary<string, List<CrossCursorInfo>>();
                for (int layoutIndex = 0; layoutIndex < contents.PjLayoutInfo.PjLayoutList.Count; layoutIndex++)
                {
                    var pjLayout = contents.PjLayoutInfo.PjLayoutList[layoutIndex];
                    var id = pjLayout.DevicseID[0];

                    for (int v = 0; v < _viewModel.VerGridNum; v++)
                    {
                        for (int h = 0; h < _viewModel.HorGridNum; h++)
                        {
                            CrossCursorInfo info = new CrossCursorInfo();
                            Point cursorPos = new Point();
                            // Each grid position is looked up in CursorCollenction and kept only
                            // when its id is in [(blockNum - 1) * 100, blockNum * 100); for block
                            // 2 that is 100 to 199.
                            if (GetCrossCursorInfo(v, h, ref info) == 0 && info.CursorID >= (blockNum - 1) * 100 && info.CursorID < blockNum * 100)
                            {
                                // Projector ids run through the stacked projectors of each cell,
                                // so dividing by PjLayoutNumS gives the cell index: with 2 stacked
                                // projectors, projector 5 belongs to layout 2. The cursor is kept
                                // only when that index is this layout.
                                if (GetProjectId(info.ScreenCursorPos.X, info.ScreenCursorPos.Y, ref cursorPos) / contents.PjLayoutInfo.PjLayoutNumS == contents.PjLayoutInfo.PjLayoutList.IndexOf(pjLayout))
                                {
                                    if (guidInfos.ContainsKey(id))
                                    {
                                        guidInfos[id].Add(info);
                                    }
                                    else
                                    {
                                        guidInfos[id] = new List<CrossCursorInfo>();
                                        guidInfos[id].Add(info);
                                    }
                                }
                            }
                        }
                    }
                }

                // Every output starts with an all-off array numbered 0 to 99, so outputs without
                // cursors in the block are cleared when the queue is processed.
                List<OutputCursorInfo> infos = new List<OutputCursorInfo>();
                for (int outputIndex = 0; outputIndex < contents.PjLayoutInfo.PjLayoutList.Count; outputIndex++)
                {
                    var id = contents.PjLayoutInfo.PjLayoutList[outputIndex].DevicseID[0];
                    LorviZa.Controller.BaseController deviceController = null;
                    if (IIAController.Controller.MasterDataManager.Default.GetObject(id) is FmpObject)
                    {
                       deviceController = LorviZa.Controller.BaseController.GetFmpControllerByOutput(id);
                    }
                    else
                    {                       
                        deviceController = LorviZa.Controller.ProjectManager.GetInstance().GetController(id);
                    }
                    var index = outputIndex;
                    IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                    valueSet.valueIdx = 0;
                    IIACameraLinkCursor[] cursors = new IIACameraLinkCursor[gridNum];
                    
                    for (int i = 0; i < gridNum; i++)
                    {
                        cursors[i].isOnOff = 0;
                        cursors[i].gridNo = (byte)i;
                    }
                    OutputCursorInfo outputInfo = new OutputCursorInfo();
                    outputInfo.deviceController = deviceController;
                    outputInfo.outputIndex = index;
                    outputInfo.valueSet = valueSet;
                    outputInfo.cursors = cursors;
                    outputInfo.num = (uint)gridNum;
                    infos.Add(outputInfo);
                }
                int outputindex = 0;
                // Builds the lit array for each layout that has cursors and replaces that output's
                // all-off entry.
                foreach (var guidInfo in guidInfos)
                {
                    var pjLayout = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault(o => o.DevicseID[0].Equals(guidInfo.Key));
                    outputindex = contents.PjLayoutInfo.PjLayoutList.IndexOf(pjLayout);
                    LorviZa.Controller.BaseController deviceController = null;
                    if (IIAController.Controller.MasterDataManager.Default.GetObject(guidInfo.Key) is FmpObject)
                    {
                        deviceController = LorviZa.Controller.BaseController.GetFmpControllerByOutput(guidInfo.Key);
                    }
                    else
                    {
                        deviceController = LorviZa.Controller.ProjectManager.GetInstance().GetController(guidInfo.Key);
                    }
                    IIACameraLinkCursor[] cursors = new IIACameraLinkCursor[gridNum];
                    
                    for (int i = 0; i < gridNum; i++)
                    {
                        cursors[i].isOnOff = 0;
                        // Here the off entries are numbered 1 to 100, and a lit entry gets (index
                        // + 1) % 100: cursor 205 uses slot 5 with gridNo 6, and slot 99 wraps to
                        // gridNo 0.
                        cursors[i].gridNo = (byte)(i + 1);
                    }
                    for (int j = 0; j < guidInfo.Value.Count; j++)
                    {
                        int index = guidInfo.Value[j].CursorID % 100;

                        cursors[index].isOnOff = 1;
                        cursors[index].gridNo = (byte)((index + 1) % 100);

                        //convert fmp
                        Point cursorPos = new Point();
                        // The screen position is converted to the local position inside its
                        // projector, then to that projector's native pixels with rotation; the
                        // uint casts truncate to whole pixels.
                        var pjId = GetProjectId(guidInfo.Value[j].ScreenCursorPos.X, guidInfo.Value[j].ScreenCursorPos.Y, ref cursorPos, true);
                        var consPoint = RotationScreenConvertToPjPosition(new IIAPoint() { X = cursorPos.X, Y = cursorPos.Y }, pjId);

                        cursors[index].positionX = (uint)consPoint.X;
                        cursors[index].positionY = (uint)consPoint.Y;
                        // Block 1 is sent as RGB 255,255,0, block 2 as 0,255,255 and block 3 as
                        // 255,0,255; a selected cursor is overridden with white.
                        if (blockNum == 1)
                        {
                            cursors[index].colorR = 255;
                            cursors[index].colorG = 255;
                            cursors[index].colorB = 0;
                        }
                        else if (blockNum == 2)
                        {
                            cursors[index].colorR = 0;
                            cursors[index].colorG = 255;
                            cursors[index].colorB = 255;
                        }
                        else
                        {
                            cursors[index].colorR = 255;
                            cursors[index].colorG = 0;
                            cursors[index].colorB = 255;
                        }
                        if (_curSelectedCursorIds.Contains(guidInfo.Value[j].CursorID))
                        {
                            cursors[index].colorR = 255;
                            cursors[index].colorG = 255;
                            cursors[index].colorB = 255;
                        }
                    }

                    IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();
                    valueSet.valueIdx = 0;
                    OutputCursorInfo cursorInfo = new OutputCursorInfo();
                    cursorInfo.deviceController = deviceController;
                    cursorInfo.outputIndex = outputindex;
                    cursorInfo.valueSet = valueSet;
                    cursorInfo.cursors = cursors;
                    cursorInfo.num = (uint)gridNum;
                    // The matching all-off entry is found by output index and the same controller
                    // instance, and replaced in place so the queue keeps one entry per output.
                    for (int j = 0; j < infos.Count; j++)
                    {
                        if (infos[j].outputIndex == cursorInfo.outputIndex && infos[j].deviceController == cursorInfo.deviceController)
                        {
                            infos[j] = cursorInfo;
                            break;
                        }
                    }
                    outputindex++;
                }
                FmpCursorTaskProcessor.EnqueueData(infos);
            }
        }

        /// <summary>
        /// Linear search for the first cursor at column h and row v; returns 0 and sets info when
        /// found, or -1 with info left untouched.
        /// </summary>
        private int GetCrossCursorInfo(int v, int h, ref CrossCursorInfo info)
        {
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
        /// Returns the first projector whose cell contains the normalized position, or -1, and sets
        /// cursorPos to the point local to that cell. On a 4040-wide canvas, X 0.75 gives 2880,
        /// which lies in column 1 (1920 to 3840), so the local X is 960.
        /// </summary>
        public int GetProjectId(double positionX, double positionY, ref Point cursorPos, bool blnRealPos = false)
        {
            int pjId = -1;
            double x = positionX * (_screenLayoutWidth - _marginWidth * 2);
            double y = positionY * (_screenLayoutHeight - _marginWidth * 2);
            if (_pjLayoutJsonData.pjInfoList != null)
            {
                foreach (var pjInfo in _pjLayoutJsonData.pjInfoList)
                {
                    if (JudgePointInPj(pjInfo, ref x, ref y, blnRealPos))
                    {
                        pjId = pjInfo.pj;
                        cursorPos = new Point(x, y);
                        break;
                    }
                }
            }
            return pjId;
        }

        /// <summary>
        /// Tests the point against the projector's cell and, on a hit, rewrites it in place to be
        /// relative to the cell's top-left corner.
        /// </summary>
        private bool JudgePointInPj(PjInfoJson pjInfo, ref double pointX, ref double pointY, bool blnRealPos = false)
        {
            bool blnIn = false;

            var pjLocation = _pjLocationInfos.FirstOrDefault(o => o.pj == pjInfo.pj);
            if (pjLocation != null)
            {
                // Both edges are inclusive, so a point on a shared border belongs to whichever
                // projector comes first in pjInfoList.
                if (pointX >= pjLocation.colIndex * _pjDefaultWidth
                    && pointX <= (pjLocation.colIndex + 1) * _pjDefaultWidth
                    && pointY >= pjLocation.rowIndex * _pjDefaultHeight
                    && pointY <= (pjLocation.rowIndex + pjLocation.rowSpan) * _pjDefaultHeight)
                {
                    blnIn = true;
                    pointX = pointX - (pjLocation.colIndex * _pjDefaultWidth);
                    pointY = pointY - (pjLocation.rowIndex * _pjDefaultHeight);
                    // Row span is 1 for every location ShowScreenLayout builds, so this division
                    // keeps the value unchanged for those entries.
                    if (blnRealPos)
                    {
                        pointY = pointY / pjLocation.rowSpan;
                    }
                }
            }

            return blnIn;
        }

        /// <summary>
        /// Maps a point inside a projector cell to the projector's native resolution, rotating it
        /// by that projector's rotation; a projector missing from the list is logged and treated as
        /// rotation 0.
        /// </summary>
        private Model.IIAPoint RotationScreenConvertToPjPosition(Model.IIAPoint cursorPoint, int pjId)
        {
            var res = GetPjResolution(pjId);
            var width = _pjDefaultWidth;
            var height = _pjDefaultHeight;
            var pjInfoJson = _pjLayoutJsonData.pjInfoList?.FirstOrDefault(o => o.pj == pjId);
            double rotation = 0;
            if (pjInfoJson != null)
            {
                rotation = pjInfoJson.rotation;
            }
            else
            {
                try
                {
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage("pjInfoJson is null"));
                }
                catch (InvalidOperationException exception)
                {
                    LogUtils.Error(exception);
                }
            }
            Model.IIAPoint point = new Model.IIAPoint();
            if (rotation == 0)
            {
                // For rotation 0, a point at X 960 in a 1920-wide cell on a 3840-wide projector
                // becomes 1920.
                point.X = (cursorPoint.X / _pjDefaultWidth * res.Width);
                point.Y = (cursorPoint.Y / _pjDefaultHeight * res.Height);
                return point;
            }
            else if (rotation == 90)
            {
                // For 90 degrees, in a 1080 x 1920 cell on a 1920 x 1080 projector, the point
                // (270, 960) becomes X = 960 / 1920 * 1920 = 960 and Y = 1080 * (1 - 270 / 1080) =
                // 810.
                point.X = cursorPoint.Y / (double)height * res.Width;
                point.Y = res.Height * (1 - cursorPoint.X / (double)width);
                return point;
            }
            else if (rotation == 180)
            {
                point.X = (res.Width - (cursorPoint.X / (double)width * res.Width));
                point.Y = (res.Height - (cursorPoint.Y / (double)height * res.Height));
                return point;
            }
            else if (rotation == 270)
            {
                point.X = res.Width * (1 - cursorPoint.Y / (double)height); ;
                point.Y = cursorPoint.X / (double)width * res.Height;
                return point;
            }

            // Rotations other than 0, 90, 180 and 270 return the point with its default
            // coordinates.
            return point;
        }

        /// <summary>
        /// Looks up the native resolution of the device behind a projector id; when the content is
        /// missing or the device is not a ProjectorObject, the default-constructed Resolution is
        /// returned.
        /// </summary>
        private Model.Resolution GetPjResolution(int id)
        {
            Model.Resolution res = new Resolution();

            if (!(IIAController.Controller.MasterDataManager.Default.GetObject(this._objectId) is GarvoLio.Data.ContentsOutlineSimObject content))
            {
                return res;
            }
            // The projector id is turned into its layout index by dividing by the stacked count,
            // and the first device of that layout supplies the resolution.
            id = id / content.PjLayoutInfo.PjLayoutNumS;
            string projectorId = content.PjLayoutInfo.PjLayoutList[id].DevicseID[0];
            if (IIAController.Controller.MasterDataManager.Default.GetObject(projectorId) is Model.ProjectorObject projectorObject)
            {
                res.Width = (int)projectorObject.ProjectorInfo.ResolutionWidth;
                res.Height = (int)projectorObject.ProjectorInfo.ResolutionHeight;
            }

            return res;
        }

        /// <summary>
        /// Scales a cell point to the projector's resolution without rotating it: 0 and 180 degrees
        /// scale each axis by its own resolution, 90 and 270 swap the resolution axes, and any
        /// other rotation returns the default point.
        /// </summary>
        public Model.IIAPoint NoRotationScreenConvertToPjPosition(Model.IIAPoint cursorPoint, int pjId)
        {
            var res = GetPjResolution(pjId);
            var pjInfoJson = _pjLayoutJsonData.pjInfoList?.FirstOrDefault(o => o.pj == pjId);
            double rotation = 0;
            if (pjInfoJson != null)
            {
                rotation = pjInfoJson.rotation;
            }
            else
            {
                try
                {
                    throw new System.InvalidOperationException(DebugInfo.FormatMessage("pjInfoJson is null"));
                }
                catch (InvalidOperationException exception)
                {
                    LogUtils.Error(exception);
                }
            }
            Model.IIAPoint point = new Model.IIAPoint();
            if (rotation == 0 || rotation == 180)
            {
                point.X = (cursorPoint.X / _pjDefaultWidth * res.Width);
                point.Y = (cursorPoint.Y / _pjDefaultHeight * res.Height);
                return point;
            }
            else if (rotation == 90 || rotation == 270)
            {
                point.X = cursorPoint.X / _pjDefaultWidth * res.Height;
                point.Y = cursorPoint.Y / _pjDefaultHeight * res.Width;
                return point;
            }
            return point;
        }

        /// <summary>
        /// Creates a gold cursor control three times the given size, labelled with its one-based id
        /// and with the label placed by grid quadrant.
        /// </summary>
        public CrossCursorUserControl createCrossCursor(double size, CrossCursorInfo item)
        {
            var cursor = new CrossCursorUserControl();

            // Ids are zero-padded to three digits, so id 7 gets the name Cursor007 and the label
            // 8.
            cursor.Name = "Cursor" + item.CursorID.ToString("000");

            cursor.Width = 3 * size;
            cursor.Height = 3 * size;

            cursor.CusorId = item.CursorID;
            cursor.ShowText = (item.CursorID + 1).ToString();
            cursor.CursorColor = Brushes.Gold;
            cursor.FontSize = 17 / _viewModel.Scale;
            cursor.Foreground = Brushes.Gold;

            // Halves use integer division: with HorGridNum 5, columns 0 and 1 count as the left
            // half and their labels go right, while columns from 2 on put labels to the left; rows
            // work the same way.
            if (item.PosX + 1 <= _viewModel.HorGridNum / 2 && item.PosY + 1 <= _viewModel.VerGridNum / 2)
            {
                cursor.TextShowPosition = TextShowPosition.RightDown;
            }
            else if (item.PosX + 1 <= _viewModel.HorGridNum / 2 && item.PosY + 1 > _viewModel.VerGridNum / 2)
            {
                cursor.TextShowPosition = TextShowPosition.RightUp;
            }
            else if (item.PosX + 1 > _viewModel.HorGridNum / 2 && item.PosY + 1 <= _viewModel.VerGridNum / 2)
            {
                cursor.TextShowPosition = TextShowPosition.LeftDown;
            }
            else if (item.PosX + 1 > _viewModel.HorGridNum / 2 && item.PosY + 1 > _viewModel.VerGridNum / 2)
            {
                cursor.TextShowPosition = TextShowPosition.LeftUp;
            }

            return cursor;
        }

        /// <summary>
        /// Corner where the current rubber band started, in the canvas's coordinates.
        /// </summary>
        private Point mouseDownPoint;
        #endregion

        /// <summary>
        /// Loads the content for sketchpad mode: sizes the sketchpad to the first camera's image,
        /// sizes the screen canvas from the projector counts, applies the saved camera scale and
        /// shows the sketchpad instead of the screen layout.
        /// </summary>
        public void SetObjectId(string objectId)
        {
            this._objectId = objectId;
            contents = IIAController.Controller.MasterDataManager.Default.GetObject(objectId) as GarvoLio.Data.ContentsOutlineSimObject;
            if (contents != null)
            {
                // Without a camera object, or with no camera in the layout, the sketchpad falls
                // back to 1920 x 1080.
                if (contents.CamLayoutInfo.CamLayoutList.Count > 0)
                {
                    var camID = contents.CamLayoutInfo.CamLayoutList.ElementAt(0).CameraID;
                    var camObj = IIAController.Controller.MasterDataManager.Default.GetObject(camID) as CameraObject;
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
                int pj_num_h = contents.PjLayoutInfo.PjLayoutNumH;
                int pj_num_v = contents.PjLayoutInfo.PjLayoutNumV;

                // The canvas size uses the current cell size, which ShowScreenLayout may have
                // switched to portrait; two columns and one row of landscape cells give 4040 x
                // 1280.
                this.ScreenLayoutCanvas.Width = pj_num_h * _pjDefaultWidth + _marginWidth * 2;
                this.ScreenLayoutCanvas.Height = pj_num_v * _pjDefaultHeight + _marginWidth * 2;

                _screenLayoutWidth = ScreenLayoutCanvas.Width;
                _screenLayoutHeight = ScreenLayoutCanvas.Height;
                this.ScreenLayoutBorder.Width = ScreenLayoutCanvas.Width - 20;
                this.ScreenLayoutBorder.Height = ScreenLayoutCanvas.Height - 20;
            }

            // Scale comes from the project manager's camera UI settings; ResetScale then redraws
            // with it.
            _viewModel.Scale = LorviZa.Controller.ProjectManager.GetInstance().CameraUIInfo.Scale;

            ResetScale();

            // SetObjectId always leaves the sketchpad visible and the screen layout collapsed.
            Sketchpad.Visibility = Visibility.Visible;
            ScreenLayoutCanvas.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// コンテンツをベースに、PjLayoutJsonを作成
        /// </summary>
        /// <returns></returns>
        private PjLayoutJson createPjLayoutJson()
        {
            // Builds the projector list from the content's layout counts; without content an empty
            // PjLayoutJson is returned.
            var ct = IIAController.Controller.MasterDataManager.Default.GetObject(_objectId) as GarvoLio.Data.ContentsOutlineSimObject;
            PjLayoutJson pjLayoutJson = new PjLayoutJson();
            if (ct == null)
            {
                return pjLayoutJson;            }
            pjLayoutJson.pjInfoList = new List<PjInfoJson>();
            // The projector count is columns x rows x stacked projectors: 2 x 1 x 2 gives 4.
            pjLayoutJson.n_pj = (ct.PjLayoutInfo.PjLayoutNumH * ct.PjLayoutInfo.PjLayoutNumV) * ct.PjLayoutInfo.PjLayoutNumS;
            pjLayoutJson.max_horizontial = ct.PjLayoutInfo.PjLayoutNumH;
            pjLayoutJson.max_vertical = ct.PjLayoutInfo.PjLayoutNumV;

            int pj = 0;
            for (int v = 0; v < ct.PjLayoutInfo.PjLayoutNumV; v++)
            {
                for (int h = 0; h < ct.PjLayoutInfo.PjLayoutNumH; h++)
                {
                    // Ids are numbered row by row, then column, then stack: id = (v * NumH + h) *
                    // NumS + s, so with 2 columns and 2 stacked projectors, v 0, h 1, s 1 gives 3,
                    // and id / NumS recovers the cell index 1.
                    for (int s = 0; s < ct.PjLayoutInfo.PjLayoutNumS; s++)
                    {
                        PjInfoJson pjInfo = new PjInfoJson();
                        pjInfo.pj = pj;
                        pjInfo.n_horizontal = ct.PjLayoutInfo.PjLayoutNumH;
                        pjInfo.n_vertical = ct.PjLayoutInfo.PjLayoutNumV;
                        pjInfo.horizontal = h;
                        pjInfo.vertical = v;
                        // Each orientation maps to a rotation in degrees: flipped landscape 180,
                        // clockwise portrait 90, counter-clockwise portrait 270; any other mode
                        // keeps 0.
                        if (ct.Sim_orientationModeSelectIndex == GarvoLio.Data.ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape)
                        {
                            pjInfo.rotation = 0;
                        }
                        else if (ct.Sim_orientationModeSelectIndex == GarvoLio.Data.ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.LandScape_Flipped)
                        {
                            pjInfo.rotation = 180;
                        }
                        else if (ct.Sim_orientationModeSelectIndex == GarvoLio.Data.ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait_Clockwise)
                        {
                            pjInfo.rotation = 90;
                        }
                        else if (ct.Sim_orientationModeSelectIndex == GarvoLio.Data.ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait_CounterClockwise)
                        {
                            pjInfo.rotation = 270;
                        }
                        pjLayoutJson.pjInfoList.Add(pjInfo);
                        pj++;
                    }
                }
            }

            return pjLayoutJson;
        }
    }
}
