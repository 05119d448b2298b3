/*
 * Draws projector tiles and camera rectangles on the Sketchpad canvas and keeps each camera's list
 * of bound projector ids in step with what is drawn. Messages from WeakReferenceMessenger drive
 * every rebuild; they are registered when the view model raises ShowChange with Visible and
 * unregistered when it is hidden. Each rebuild clears the canvas, calls RefreshPjLayoutPosition to
 * fill pjLayoutRectList, then calls CalCameraLayoutPosition to place camLayoutRectList over those
 * tiles by reading the tiles' canvas positions. It then focuses the first camera and calls
 * RefreshCameraBindingInfo. The shared fields ItemWidth/ItemHight, LayoutTypeMode,
 * CurrentCameraUnits and pjLayoutViewModelList must be set before the rebuild reads them.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.AutoAdjust.AutoAdjustControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa.Views.Windows
{
    public partial class CameraLayoutFloatingWindow : Window
    {
        private IWindowsFocusService _windowsFocusService;
        /// <summary>
        /// Resolved from INavigationWindow in the constructor; it becomes the Owner on each show,
        /// and its layout is refreshed before the floating window is positioned against it.
        /// </summary>
        private readonly IIAMainWindow _mainWindow;
        private CameraLayoutFloatingWindowViewModel _viewModel;
        /// <summary>
        /// Camera rectangles, rebuilt by CalCameraLayoutPosition in the same order as
        /// CamLayoutList; each cameraId is its build index formatted as "00", and
        /// RefreshCamLayoutName and RefreshCameraBindingInfo depend on that index match.
        /// </summary>
        private List<RectLayout> camLayoutRectList = new List<RectLayout>();
        /// <summary>
        /// Projector tiles in the order RefreshPjLayoutPosition builds them, including "_copy"
        /// tiles in layout type 1; the neighbour arithmetic in RefreshCameraBindingInfo and the
        /// index lookups in CalCameraLayoutPosition rely on this order.
        /// </summary>
        private List<RectLayout> pjLayoutRectList = new List<RectLayout>();
        /// <summary>
        /// Last projector list received; incoming lists are compared against it to decide whether
        /// camera rectangles must be reset to their computed default positions.
        /// </summary>
        private List<PjLayoutViewModel> pjLayoutViewModelList;
        /// <summary>
        /// Supplies the current object id, the sim check, projector and camera layout info, and the
        /// OpenOldProject flag that changes how InitPjAndCamLayout detects a changed layout.
        /// </summary>
        private CameraLayoutFloatingHelp CameraLayoutFloatingContents = new CameraLayoutFloatingHelp();
        private BaseObject? contents;
        /// <summary>
        /// Tile size in canvas units; SetOrientation swaps width and height for "Portrait".
        /// </summary>
        private double ItemWidth = 1920;
        private double ItemHight = 1080;
        /// <summary>
        /// Largest camera rectangle accepted by JudgeRectMove; 7680 × 4320 is four tiles each way,
        /// and RefreshPjLoaciton recomputes it from the tile size minus blending.
        /// </summary>
        private double RectMaxWidth = 7680;
        private double RectMaxHeight = 4320;
        /// <summary>
        /// Far-edge limits for a camera rectangle in JudgeRectMove; they stay zero until a layout
        /// message sets them.
        /// </summary>
        private double PJRectMaxWidth = 0;
        private double PJRectMaxHeight = 0;
        /// <summary>
        /// The camera rectangle drawn on top; FormatCamLayoutPosition snaps it and SetCamRectFocus
        /// raises it, so it must be set before either runs.
        /// </summary>
        private RectLayout onFocusCamRect;
        /// <summary>
        /// Passed to every RectLayout created; it changes only through SetOrientation.
        /// </summary>
        private string Orientation = "LandScape";
        private int pjHorNum;
        private int pjVertNum;
        /// <summary>
        /// Layout type. With 1, a copy column or row of tiles is added. With 2, one camera is
        /// placed per tile and bound to its neighbours. Other values split the tiles among cameras
        /// using CalCameraLayout.
        /// </summary>
        private int LayoutTypeMode = 0;
        /// <summary>
        /// Number of cameras, which sizes the array from CalCameraLayout; a change in value
        /// received by a message forces a position reset.
        /// </summary>
        private int CurrentCameraUnits;
        /// <summary>
        /// Object last initialised; used for the lock overlay and to detect that a different object
        /// was selected.
        /// </summary>
        private string _objectId;

        /// <summary>
        /// Remembers the tab the user last picked, so a reshow with the sim toolbar visible reopens
        /// the layout tab only if that was the choice.
        /// </summary>
        bool IsLayoutGridChecked = true;
        public CameraLayoutFloatingWindow(CameraLayoutFloatingWindowViewModel vm
            ,IWindowsFocusService windowsFocusService)
        {
            // The navigation window is cast to the concrete main window so it can serve as Owner
            // and be laid out before positioning.
            IIAMainWindow mainWindow = (IIAMainWindow)App.GetService<INavigationWindow>();
            this._mainWindow = mainWindow;
            _windowsFocusService = windowsFocusService;
            _viewModel = vm;
            // Subscribed before anything else so visibility changes from the view model start and
            // stop message handling.
            _viewModel.ShowChange += _viewModel_ShowChange;
            this.DataContext = _viewModel;
            // Lets the view model force the camera tab; the delegate is only stored here and runs
            // later, after the named controls exist.
            _viewModel.CameraLayoutState = RBChecked;
            InitializeComponent();
            // Attached after InitializeComponent; UpdateSubWinSizeAndPos detaches both handlers
            // while it sets size and position in code.
            this.SizeChanged += Window_SizeChanged;
            this.LocationChanged += Window_LocationChanged;
            //調整ウィンドウサイズを取得二行くを登録
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            // Starts the zoom view at the top-left corner.
            PanelScrollViewer.ScrollToVerticalOffset(0);
            PanelScrollViewer.ScrollToHorizontalOffset(0);
            // With a non-unit DPI scale, the available area is multiplied by the scale factor,
            // e.g. a global height of 1440 at scale 1.5 gives (1440 − 668) × 1.5 = 1158; at scale
            // 1 the plain difference is used.
            if (dpi.DpiScaleX != 1)
            {
                _viewModel.CurrentScreenH = (CommonGlobal.currentScreenH - 668) * dpi.DpiScaleY;
                _viewModel.CurrentScreenW = (CommonGlobal.currentScreenW - 1076) * dpi.DpiScaleX;
                ZoomPanel.Margin = new Thickness(-120, 0, 0, -40);
            }
            else
            {
                _viewModel.CurrentScreenH = CommonGlobal.currentScreenH - 668;
                _viewModel.CurrentScreenW = CommonGlobal.currentScreenW - 1076;
                ZoomPanel.Margin = new Thickness(-120, 0, 0, -40);
            }
        }

        /// <summary>
        /// Forces the camera tab and disables the layout tab; the view model calls it through
        /// CameraLayoutState, and the show handler calls it when IsSIMFMP is true.
        /// </summary>
        private void RBChecked()
        {
            CameraRB.IsChecked = true;
            LayoutGrid.Visibility = Visibility.Hidden;
            CameraGrid.Visibility = Visibility.Visible;
            LayoutRB.IsEnabled = false;   
        }

        #region Wondow生命週期
        /// <summary>
        /// Message registration follows visibility, so layout messages are only handled while the
        /// window is visible.
        /// </summary>
        private void _viewModel_ShowChange(object? sender, Visibility e)
        {
            if (e == Visibility.Visible)
            {
                //離開二オウナー登録
                this.Owner = _mainWindow;
                // Size and position are restored before handlers are registered, so the window is
                // placed before any layout message redraws it.
                UpdateSubWinSizeAndPos();
                WindowShow_RegistMessage();
                // フォーカス設定
                if (IsLoaded)
                {
                    (App.GetService<IWindowsFocusService?>() as WindowsFocusService)?.AddWindowToExceptList(this);
                }
                // The toolbar is made visible by InitPjAndCamLayout only for sim-3D objects; only
                // then can the user choose between the two tabs.
                if (SimToolbar.Visibility == Visibility.Visible)
                {
                    this.LayoutRB.IsEnabled = true;
                    if (IsLayoutGridChecked)
                    {
                        this.LayoutRB.IsChecked = true;
                        this.CameraGrid.Visibility = Visibility.Hidden;
                        this.LayoutGrid.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Without the sim toolbar the layout tab is shown regardless of the remembered
                    // choice.
                    this.CameraGrid.Visibility = Visibility.Hidden;
                    this.LayoutGrid.Visibility = Visibility.Visible;
                    this.LayoutRB.IsChecked = true;
                }
                // Refreshes the lock overlay for the current object each time the window is shown.
                UpadataDivicesLock();
            }
            else
            {
                // Hidden on hide so the next show starts without the toolbar until an init message
                // decides again.
                SimToolbar.Visibility = Visibility.Hidden;
                WindowShow_UnRegistMessage();
                (App.GetService<IWindowsFocusService?>() as WindowsFocusService)?.RemoveWindowFromExceptList(this);
            }

            // Runs after either branch, so in SIMFMP mode the camera tab wins even over a layout
            // tab selected just above.
            if (_viewModel.IsSIMFMP)
            {
                RBChecked();
            }
        }

        /// <summary>
        /// Also runs on UpdateDeviceLockSim messages. When no master object exists for _objectId,
        /// for example before any init message, it returns and leaves the overlay as it was.
        /// </summary>
        public void UpadataDivicesLock()
        {
            if (!_viewModel.IsSIMFMP)
            {
                var obj = MasterDataManager.Default.GetObject(_objectId);
                if (obj == null)
                {
                    return;
                }
                LockGrid.Visibility = obj.Lock ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                this.LockGrid.Visibility = Visibility.Hidden;
            }
        }
        #region Scale
        /// <summary>
        /// Zoom steps by 0.01 and is clamped to [0.03, 10]; e.g. 10.00 + 0.01 stays at 10.
        /// </summary>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // 拡大
            _viewModel.Scale = Math.Max(0.03, Math.Min(10, _viewModel.Scale + 0.01)); ;
        }

        /// <summary>
        /// Clamped the same way; e.g. 0.035 − 0.01 = 0.025 is raised to 0.03.
        /// </summary>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // 縮小
            _viewModel.Scale = Math.Max(0.03, Math.Min(10, _viewModel.Scale - 0.01));
        }
        #endregion

        #region スクロールバー
        /// <summary>
        /// Keeps the viewport centre fixed across a scale change, and acts only while the view
        /// model's IsScrollChanged flag is set.
        /// </summary>
        private void PanelScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_viewModel.IsScrollChanged)
            {
                var oldScale = _viewModel.LastScale;
                var curScale = _viewModel.Scale;
                var currentSizeW = PanelScrollViewer.ActualWidth;
                var currentSizeH = PanelScrollViewer.ActualHeight;
                // The new offset is the old offset scaled by cur/old plus half the viewport times
                // (cur/old − 1). E.g. a width of 800, scale 0.5 → 0.51 and offset 100 give
                // widthOffset 8 and a new offset of 102 + 8 = 110.
                var widthOffset = ((currentSizeW / 2 / oldScale) - (currentSizeW / 2 / curScale)) * curScale;
                var heightOffset = ((currentSizeH / 2 / oldScale) - (currentSizeH / 2 / curScale)) * curScale;
                var newOffSetW = PanelScrollViewer.ContentHorizontalOffset * curScale / oldScale + widthOffset;
                var newOffSetH = PanelScrollViewer.ContentVerticalOffset * curScale / oldScale + heightOffset;
                // When the previous scale rounds to 0.031, the view returns to the origin instead
                // of being recentred.
                if (Math.Round(oldScale, 3) == 0.031)
                {
                    PanelScrollViewer.ScrollToHorizontalOffset(0);
                    PanelScrollViewer.ScrollToVerticalOffset(0);
                }
                else
                {
                    PanelScrollViewer.ScrollToHorizontalOffset(newOffSetW);
                    PanelScrollViewer.ScrollToVerticalOffset(newOffSetH);
                }
                // Cleared so the offset correction runs once per scale change and not on the
                // scroll events it causes itself.
                _viewModel.IsScrollChanged = false;
            }
        }
        #endregion

        /// <summary>
        /// Runs on each ThumbDragDelta message and marks the focused rectangle WrongPosition when
        /// it breaks the size or coverage rules.
        /// </summary>
        private void OnThumbDragDelta()
        {
            JudgeRectMove(onFocusCamRect);
        }

        /// <summary>
        /// 登録情報初期化
        /// </summary>
        private void WindowShow_RegistMessage()
        {
            // 登録情報初期化
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.PJInitLayoutInfo);
            // Unregistering first lets repeated Visible events register again;
            // WeakReferenceMessenger throws if a recipient registers twice for the same message
            // type and token.
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.PJRefershCameraPjLayout);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.PJRefershOnFocusCamLayout);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.PJRefershCamLayoutArrangementMode);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.PJRefershLayoutType);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.PJRefreshCamLayoutName);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.InitLayoutInfo);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.RefershCameraPjLayoutSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefershOnFocusSimCamLayout);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.RefershCamLayoutArrangementMode);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.RefershLayoutType);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshCamLayoutName);

            // IIA/FMP情報登録
            WeakReferenceMessenger.Default.Register<List<object>, string>(
                this
                , MessageToken.PJInitLayoutInfo
                , (o, m) =>
                {
                    // Each of these handlers receives a List<object> whose element positions are
                    // read by the target method.
                    InitPjAndCamLayout(m);
                });
            WeakReferenceMessenger.Default.Register<List<object>, string>(
                this
                , MessageToken.PJRefershCameraPjLayout
                , (o, m) =>
                {
                    RefreshPjLoaciton(m);
                });
            WeakReferenceMessenger.Default.Register<string, string>(
                this
                , MessageToken.PJRefershOnFocusCamLayout
                , (o, m) =>
                {
                    RefreshOnFocusCamLayout(m);
                });
            WeakReferenceMessenger.Default.Register<List<object>, string>(
                this
                , MessageToken.PJRefershCamLayoutArrangementMode
                , (o, m) =>
                {
                    RefreshHorVerMode(m);
                });
            WeakReferenceMessenger.Default.Register<List<object>, string>(
                this
                , MessageToken.PJRefershLayoutType
                , (o, m) =>
                {
                    RefreshLayoutType(m);
                });
            WeakReferenceMessenger.Default.Register<string, string>(
                this
                , MessageToken.PJRefreshCamLayoutName
                , (o, m) =>
                {
                    RefreshCamLayoutName();
                });

            // The unprefixed tokens route to the same handlers as the PJ-prefixed ones, so either
            // sender family drives the same rebuilds.
            WeakReferenceMessenger.Default.Register<List<object>, string>(
                this
                , MessageToken.InitLayoutInfo
                , (o, m) =>
                {
                    InitPjAndCamLayout(m);
                });
            WeakReferenceMessenger.Default.Register<List<object>, string>(
                this
                , MessageToken.RefershCameraPjLayoutSim
                , (o, m) =>
                {
                    RefreshPjLoaciton(m);
                });
            WeakReferenceMessenger.Default.Register<string, string>(
                this
                , MessageToken.RefershOnFocusSimCamLayout
                , (o, m) =>
                {
                    RefreshOnFocusCamLayout(m);
                });
            WeakReferenceMessenger.Default.Register<List<object>, string>(
                this
                , MessageToken.RefershCamLayoutArrangementMode
                , (o, m) =>
                {
                    RefreshHorVerMode(m);
                });
            WeakReferenceMessenger.Default.Register<List<object>, string>(
                this
                , MessageToken.RefershLayoutType
                , (o, m) =>
                {
                    RefreshLayoutType(m);
                });
            WeakReferenceMessenger.Default.Register<string, string>(
                this
                , MessageToken.RefreshCamLayoutName
                , (o, m) =>
                {
                    RefreshCamLayoutName();
                });
        }

        /// <summary>
        /// 登録情報解除
        /// </summary>
        private void WindowShow_UnRegistMessage()
        {
            // IIA/FMP情報登録
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.PJInitLayoutInfo);
            // Mirrors the registration list; UpdateDeviceLockSim and ThumbDragDelta are not
            // touched here, because Window_Loaded and Window_Unloaded manage them.
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.PJRefershCameraPjLayout);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.PJRefershOnFocusCamLayout);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.PJRefershCamLayoutArrangementMode);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.PJRefershLayoutType);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.PJRefreshCamLayoutName);

            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.InitLayoutInfo);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.RefershCameraPjLayoutSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefershOnFocusSimCamLayout);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.RefershCamLayoutArrangementMode);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.RefershLayoutType);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshCamLayoutName);
        }

        /// <summary>
        /// 変更の対応
        /// </summary>
        private void SetOrientation(string msg)
        {
            // The string is stored even when it is neither "LandScape" nor "Portrait", and in that
            // case the sizes keep their previous values.
            Orientation = msg;
            // Portrait swaps the tile and limit sizes; e.g. a tile becomes 1080 wide and 1920
            // high.
            if (msg.Equals("LandScape"))
            {
                ItemWidth = 1920;
                ItemHight = 1080;
                RectMaxWidth = 7680;
                RectMaxHeight = 4320;
            }
            else if (msg.Equals("Portrait"))
            {
                ItemWidth = 1080;
                ItemHight = 1920;
                RectMaxWidth = 4320;
                RectMaxHeight = 7680;
            }
        }
        /// <summary>
        /// PJレイアウトとカメラレイアウトの初期化（登録情報変更あり）
        /// </summary>
        /// <param name="msg"></param>
        private void InitPjAndCamLayout(List<object> msg)
        {
            // In SIMFMP mode no layout is drawn; this guard also appears in each message handler.
            if (_viewModel.IsSIMFMP)
                return;


            // When refresh is true, CalCameraLayoutPosition discards saved camera spans and
            // recomputes the default split.
            bool objSwitched = false;
            bool refresh = false;
            // The message holds the object id at [0], the projector list at [1], the arrangement
            // mode at [2], the layout type at [3], an optional orientation at [4] and an optional
            // camera count at [5].
            string objId = msg[0].ToString();
            // A switch is only detected when an id was already held, so the first init after
            // construction is not treated as a switch.
            if (_objectId != null && objId != _objectId)
            {
                objSwitched = true;
            }
            if (objId != null)
            {
                _objectId = objId;
                this.CameraLayoutFloatingContents.SetObjectID(objId);
            }
            // Decides toolbar visibility, which the show handler later uses to choose the tab.
            if (this.CameraLayoutFloatingContents.IsSim3D())
            {
                SimToolbar.Visibility = Visibility.Visible;

            }
            else
            {
                SimToolbar.Visibility = Visibility.Hidden;
            }

            // Orientation must be applied before any tile is built, because ItemWidth and
            // ItemHight size every rectangle.
            if (msg.Count > 4)
            {
                if (msg[4] != null)
                {
                    string? orientation = msg[4].ToString();
                    if (orientation != null)
                    {
                        SetOrientation(orientation);
                    }
                }
            }
            if (msg.Count > 5)
            {
                if (msg[5] != null)
                {
                    // A different camera count forces a reset, because saved spans no longer match
                    // the number of cameras.
                    if (CurrentCameraUnits != Convert.ToInt32(msg[5]))
                    {
                        refresh = true;
                    }
                    CurrentCameraUnits = Convert.ToInt32(msg[5]);
                }
            }
            var tmp = (List<PjLayoutViewModel>)msg[1];
            // The OpenOldProject flag selects a check against the projector ids saved in the
            // camera layouts instead of the previous message's list; it is cleared below, so it
            // affects only one init.
            if (!CameraLayoutFloatingContents.OpenOldProject)
            {
                if (!objSwitched)
                {
                    if (pjLayoutViewModelList != null)
                    {
                        if (pjLayoutViewModelList.Count != tmp.Count)
                        {
                            refresh = true;
                        }
                        else
                        {
                            // Same object and same count: the lists are compared position by
                            // position; e.g. an equal id but a changed Left for one tile forces a
                            // reset.
                            for (int index = 0; index < tmp.Count; index++)
                            {
                                if (pjLayoutViewModelList[index].PjLayoutID != tmp[index].PjLayoutID || pjLayoutViewModelList[index].Top != tmp[index].Top || pjLayoutViewModelList[index].Left != tmp[index].Left)
                                {
                                    refresh = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // After an object switch, the distinct projector ids bound across all saved
                    // camera layouts are counted; e.g. bindings {A,B} and {B,C} give 3, so a
                    // received list of 4 tiles forces a reset.
                    List<string> pjIdList = new List<string>();
                    foreach (var camLayoutInfo in CameraLayoutFloatingContents.GetCamLayoutInfo().CamLayoutList)
                    {
                        foreach (var pjId in camLayoutInfo.PjObjIdList)
                        {
                            if (!pjIdList.Contains(pjId))
                                pjIdList.Add(pjId);
                        }
                    }
                    if (tmp.Count != pjIdList.Count)
                    {
                        refresh = true;
                    }
                    else
                    {
                        foreach (var pjId in pjIdList)
                        {
                            var item = tmp.FirstOrDefault(o => { return o.PjLayoutID == pjId; });
                            if (item != null)
                            {
                                if (tmp.IndexOf(item) == -1)
                                {
                                    refresh = true;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                List<string> pjIdList = new List<string>();
                foreach (var camLayoutInfo in CameraLayoutFloatingContents.GetCamLayoutInfo().CamLayoutList)
                {

                    foreach (var pjId in camLayoutInfo.PjObjIdList)
                    {
                        if (!pjIdList.Contains(pjId))
                            pjIdList.Add(pjId);
                    }
                }
                if (tmp.Count != pjIdList.Count)
                {
                    refresh = true;
                }
                else
                {
                    foreach (var pjId in pjIdList)
                    {
                        var item = tmp.FirstOrDefault(o => { return o.PjLayoutID == pjId; });
                        if (item != null)
                        {
                            if (tmp.IndexOf(item) == -1)
                            {
                                refresh = true;
                            }
                        }
                    }
                }
            }

            // Stored before the rebuild, because RefreshPjLayoutPosition reads the field.
            pjLayoutViewModelList = tmp;

            var camLayoutNum = msg[2].ToString();
            var pjLayoutType = msg[3].ToString();
            if (camLayoutNum != null && pjLayoutType != null)
            {
                var camLayout = int.Parse(camLayoutNum);
                var pjLayout = int.Parse(pjLayoutType);
                if (!CameraLayoutFloatingContents.OpenOldProject)
                {
                    if (!objSwitched)
                    {
                        // A change of layout type resets positions, except after an object switch
                        // or when an old project is opened.
                        if (LayoutTypeMode != pjLayout)
                            refresh = true;
                    }
                }
                LayoutTypeMode = pjLayout;
                // Cleared first because both rebuild helpers add children without removing old
                // ones.
                Sketchpad.Children.Clear();
                // Tiles must exist before camera placement, which reads their canvas positions.
                RefreshPjLayoutPosition(camLayout);
                // Arrangement −1 never resets; CalCameraLayoutPosition then uses a single-entry
                // split.
                if (camLayout == -1)
                {
                    refresh = false;
                }
                CalCameraLayoutPosition(camLayout, refresh);
                // Focus goes to the first camera; bindings are recomputed only when a real
                // arrangement is given.
                if (camLayoutRectList.Count > 0)
                {
                    onFocusCamRect = camLayoutRectList[0];
                    SetCamRectFocus();
                    if (camLayout != -1)
                    {
                        RefreshCameraBindingInfo();
                    }
                }
                CameraLayoutFloatingContents.OpenOldProject = false;
                // Overwrites the canvas size set in RefreshPjLayoutPosition, using the received
                // list count; e.g. 4 landscape tiles in type 1 give 1920 × 4 + 400 + 1920 = 10000
                // wide, with the far-edge limit 9600.
                if (LayoutTypeMode == 1)
                {
                    _viewModel.CanvasWidth = ItemWidth * pjLayoutViewModelList.Count + 400 + ItemWidth;
                    _viewModel.CanvasHeight = ItemHight * pjLayoutViewModelList.Count + 400 + ItemHight;
                    PJRectMaxWidth = ItemWidth * pjLayoutViewModelList.Count + ItemWidth;
                    PJRectMaxHeight = ItemHight * pjLayoutViewModelList.Count + ItemHight;
                }
                else
                {
                    _viewModel.CanvasWidth = ItemWidth * pjLayoutViewModelList.Count + 400;
                    _viewModel.CanvasHeight = ItemHight * pjLayoutViewModelList.Count + 400;
                    PJRectMaxWidth = ItemWidth * pjLayoutViewModelList.Count;
                    PJRectMaxHeight = ItemHight * pjLayoutViewModelList.Count;
                }
            }
        }

        /// <summary>
        /// PJレイアウトの位置リフレ（登録情報変更なし）
        /// </summary>
        private void RefreshPjLoaciton(List<object> msg)
        {
            // The message holds the projector list at [0], the object id at [1], the arrangement
            // at [2], an optional camera count at [3] and an optional layout type at [4].
            if (_viewModel.IsSIMFMP)
                return;

            // This local shadows the field so the new list can be compared with the stored one
            // before it is replaced.
            List<PjLayoutViewModel> pjLayoutViewModelList = (List<PjLayoutViewModel>)msg[0];
            var refresh = false;

            if (this.pjLayoutViewModelList != null)
            {
                if (this.pjLayoutViewModelList.Count != pjLayoutViewModelList.Count)
                {
                    refresh = true;
                }
                else
                {
                    // Only Top and Left are compared here; unlike the init path, ids are not
                    // checked.
                    for (int i = 0; i < pjLayoutViewModelList.Count; i++)
                    {
                        if (this.pjLayoutViewModelList[i].Top != pjLayoutViewModelList[i].Top ||
                            this.pjLayoutViewModelList[i].Left != pjLayoutViewModelList[i].Left)
                        {
                            refresh = true;
                            break;
                        }
                    }
                }
            }
            if (msg.Count > 3)
            {
                if (msg[3] != null)
                {
                    if (CurrentCameraUnits != Convert.ToInt32(msg[3]))
                    {
                        refresh = true;
                    }
                    CurrentCameraUnits = Convert.ToInt32(msg[3]);
                }
            }
            if (msg.Count > 4)
            {
                if (msg[4] != null)
                {
                    this.LayoutTypeMode = Convert.ToInt32(msg[4]);
                }
            }
            this.pjLayoutViewModelList = (List<PjLayoutViewModel>)msg[0];
            var objId = msg[1].ToString();
            if (objId != null)
            {
                this.CameraLayoutFloatingContents.SetObjectID(objId);
            }
            // The size limit is rebuilt as four tiles minus two blending overlaps, each BlendingX
            // / 100 (or BlendingY / 100) of a tile.
            RectMaxWidth = ItemWidth * 4;
            RectMaxHeight = ItemHight * 4;
            RectMaxWidth -= this.CameraLayoutFloatingContents.GetPjLayoutInfo().BlendingX / 100 * ItemWidth * 2;
            RectMaxHeight -= this.CameraLayoutFloatingContents.GetPjLayoutInfo().BlendingY / 100 * ItemHight * 2;
            Sketchpad.Children.Clear();
            var camLayoutNum = msg[2].ToString();
            if (camLayoutNum != null)
            {
                var camLayout = int.Parse(camLayoutNum);
                RefreshPjLayoutPosition(camLayout);
                CalCameraLayoutPosition(camLayout, refresh);
            }
            // Unlike the init path, bindings are refreshed for any arrangement value once cameras
            // exist.
            if (camLayoutRectList.Count != 0)
            {
                onFocusCamRect = camLayoutRectList[0];
                SetCamRectFocus();
                RefreshCameraBindingInfo();
            }
        }

        /// <summary>
        /// フォーカスの矩形を設定
        /// </summary>
        private void SetCamRectFocus()
        {
            // Every camera is lowered and unfocused, then only the focused one is raised to z 10;
            // onFocusCamRect must be set first.
            foreach (RectLayout camLayoutRect in camLayoutRectList)
            {
                Panel.SetZIndex(camLayoutRect, 0);
                camLayoutRect.OnFocus = false;
            }
            onFocusCamRect.OnFocus = true;
            Panel.SetZIndex(onFocusCamRect, 10);
        }

        /// <summary>
        /// カメラに変更する
        /// </summary>
        /// <param name="index"></param>
        private void RefreshOnFocusCamLayout(string index)
        {
            if (_viewModel.IsSIMFMP)
            {
                return;
            }
            // The index is the camera's position in camLayoutRectList; a negative value such as −1
            // leaves focus unchanged.
            if (int.Parse(index) >= 0 && camLayoutRectList.Count > 0)
            {
                onFocusCamRect = camLayoutRectList[int.Parse(index)];
                SetCamRectFocus();
            }
        }

        /// <summary>
        /// カメラレイアウトの位置の調整
        /// </summary>
        private void FormatCamLayoutPosition()
        {
            // Runs after a camera rectangle changes. A rectangle flagged WrongPosition returns to
            // its last accepted bounds; otherwise the edge that moved snaps to the nearest tile
            // edge.
            if (onFocusCamRect.WrongPosition)
            {
                Canvas.SetTop(onFocusCamRect, onFocusCamRect.origTop);
                Canvas.SetLeft(onFocusCamRect, onFocusCamRect.origLeft);
                onFocusCamRect.Width = onFocusCamRect.origWidth;
                onFocusCamRect.Height = onFocusCamRect.origHeight;
                onFocusCamRect.WrongPosition = false;
            }
            else
            {
                // thumbMoveSide selects the edge: 0 left, 1 top, 2 right, 3 bottom; −1 means no
                // edge moved and nothing snaps.
                if (onFocusCamRect.thumbMoveSide != -1)
                {
                    // _dif starts at 10000, so an edge snaps to position 0 when no tile edge lies
                    // within that distance.
                    double _dif = 10000;
                    double _rel = 0;
                    if (onFocusCamRect.thumbMoveSide == 0)
                    {
                        // The left edge snaps to the nearest tile left while the right edge stays
                        // put. E.g. left 1900 and width 2000 with tiles at 0, 1920 and 3840 give
                        // left 1920 and width 1980.
                        var focusLeft = Canvas.GetLeft(onFocusCamRect);
                        foreach (RectLayout pjLayoutRect in pjLayoutRectList)
                        {
                            double rel = Canvas.GetLeft(pjLayoutRect);
                            double dif = Math.Abs(focusLeft - rel);
                            if (dif < _dif)
                            {
                                _dif = dif;
                                _rel = rel;
                            }
                        }
                        onFocusCamRect.Width = focusLeft + onFocusCamRect.Width - _rel;
                        Canvas.SetLeft(onFocusCamRect, _rel);
                    }
                    else if (onFocusCamRect.thumbMoveSide == 1)
                    {
                        // The same rule vertically: the top snaps to the nearest tile top and the
                        // height is adjusted so the bottom stays put.
                        var focusTop = Canvas.GetTop(onFocusCamRect);
                        foreach (RectLayout pjLayoutRect in pjLayoutRectList)
                        {
                            double rel = Canvas.GetTop(pjLayoutRect);
                            double dif = Math.Abs(focusTop - rel);
                            if (dif < _dif)
                            {
                                _dif = dif;
                                _rel = rel;
                            }
                        }
                        onFocusCamRect.Height = focusTop + onFocusCamRect.Height - _rel;
                        Canvas.SetTop(onFocusCamRect, _rel);
                    }
                    else if (onFocusCamRect.thumbMoveSide == 2)
                    {
                        // The right edge is compared with each tile's left + ItemWidth, and only
                        // the width changes.
                        var focusRight = Canvas.GetLeft(onFocusCamRect) + onFocusCamRect.Width;
                        foreach (RectLayout pjLayoutRect in pjLayoutRectList)
                        {
                            double rel = Canvas.GetLeft(pjLayoutRect) + ItemWidth;
                            double dif = Math.Abs(focusRight - rel);
                            if (dif < _dif)
                            {
                                _dif = dif;
                                _rel = rel;
                            }
                        }
                        onFocusCamRect.Width = _rel - Canvas.GetLeft(onFocusCamRect);
                    }
                    else if (onFocusCamRect.thumbMoveSide == 3)
                    {
                        // The bottom edge is compared with each tile's top + ItemHight, and only
                        // the height changes.
                        var focusBottom = Canvas.GetTop(onFocusCamRect) + onFocusCamRect.Height;
                        foreach (RectLayout pjLayoutRect in pjLayoutRectList)
                        {
                            double rel = Canvas.GetTop(pjLayoutRect) + ItemHight;
                            double dif = Math.Abs(focusBottom - rel);
                            if (dif < _dif)
                            {
                                _dif = dif;
                                _rel = rel;
                            }
                        }
                        onFocusCamRect.Height = _rel - Canvas.GetTop(onFocusCamRect);
                    }
                    // The snapped bounds become the revert point for a later wrong move.
                    onFocusCamRect.origTop = Canvas.GetTop(onFocusCamRect);
                    onFocusCamRect.origLeft = Canvas.GetLeft(onFocusCamRect);
                    onFocusCamRect.origWidth = onFocusCamRect.Width;
                    onFocusCamRect.origHeight = onFocusCamRect.Height;
                }
            }
            // Bindings are recomputed after every adjustment, whether a revert or a snap.
            RefreshCameraBindingInfo();
        }

        /// <summary>
        /// PJレイヤーの変更
        /// </summary>
        /// <param name="arrangementMode"></param>
        private void RefreshPjLayoutPosition(int arrangementMode)
        {
            // Only the list is cleared; callers clear Sketchpad before calling.
            pjLayoutRectList.Clear();
            foreach (var item in pjLayoutViewModelList)
            {
                RectLayout pjLayoutRect = new RectLayout();
                pjLayoutRect.LayoutType = 1;
                pjLayoutRect.Orientation = Orientation;
                // Types 0 and 1 take one half of PjLayoutNameHV through GetValue; other types use
                // PjLayoutName parsed as an integer, so "03" is shown as "3".
                if (LayoutTypeMode == 1 || LayoutTypeMode == 0)
                    pjLayoutRect.LayoutName = GetValue(arrangementMode, item.PjLayoutNameHV);
                else
                    pjLayoutRect.LayoutName = int.Parse(item.PjLayoutName).ToString();
                pjLayoutRect.pjLayoutId = item.PjLayoutID;

                // Real tiles take their positions directly from the view models.
                Canvas.SetTop(pjLayoutRect, item.Top);
                Canvas.SetLeft(pjLayoutRect, item.Left);
                pjLayoutRect.Width = ItemWidth;
                pjLayoutRect.Height = ItemHight;
                Sketchpad.Children.Add(pjLayoutRect);
                pjLayoutRectList.Add(pjLayoutRect);
            }

            // Type 1 adds copy tiles: a copy of the first column on the right for arrangement 1,
            // otherwise a copy of the first row at the bottom.
            if (LayoutTypeMode == 1)
            {
                int PjHorNum = this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumH;
                int PjVerNum = this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumV;
                if (arrangementMode == 1)
                {
                    // When the list already has (H + 1) × V tiles, the copies are taken as present
                    // and the method returns early, leaving canvas size and limits unchanged; e.g.
                    // H=3 and V=2 with 8 tiles.
                    if (pjLayoutViewModelList.Count == (PjHorNum + 1) * PjVerNum)
                    {
                        return;
                    }
                    // Rows are walked bottom-up so each insert does not shift rows not yet
                    // visited. With H=3 and V=2, the order becomes 0,1,2,c0,3,4,5,c3, so each row
                    // is H + 1 wide.
                    for (int i = this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumV - 1; i >= 0; i--)
                    {
                        PjLayoutViewModel viewModel = pjLayoutViewModelList[this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumH * i];
                        RectLayout pjLayoutRect = new RectLayout();
                        pjLayoutRect.LayoutType = 3;
                        pjLayoutRect.Orientation = Orientation;
                        pjLayoutRect.Width = ItemWidth;
                        pjLayoutRect.Height = ItemHight;
                        pjLayoutRect.LayoutName = GetValue(arrangementMode, viewModel.PjLayoutNameHV);
                        pjLayoutRect.pjLayoutId = viewModel.PjLayoutID + "_copy";
                        Canvas.SetTop(pjLayoutRect, viewModel.Top);
                        // The copy column sits at H tile widths reduced by the blending fraction;
                        // e.g. H=3 and BlendingX 10 give 1920 × 3 × 0.9 = 5184.
                        Canvas.SetLeft(pjLayoutRect, ItemWidth * this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumH * (1 - (this.CameraLayoutFloatingContents.GetPjLayoutInfo().BlendingX * 0.01)));
                        Sketchpad.Children.Add(pjLayoutRect);
                        pjLayoutRectList.Insert(this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumH * (i + 1), pjLayoutRect);
                    }
                }
                else
                {
                    // The copy row is appended after the real tiles; its top is V tile heights
                    // reduced by the BlendingY fraction.
                    if (pjLayoutViewModelList.Count == PjHorNum * (PjVerNum + 1))
                    {
                        return;
                    }
                    for (int i = 0; i < this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumH; i++)
                    {
                        PjLayoutViewModel viewModel = pjLayoutViewModelList[i];
                        RectLayout pjLayoutRect = new RectLayout();
                        pjLayoutRect.Width = ItemWidth;
                        pjLayoutRect.Height = ItemHight;
                        pjLayoutRect.LayoutType = 3;
                        pjLayoutRect.Orientation = Orientation;
                        pjLayoutRect.LayoutName = GetValue(arrangementMode, viewModel.PjLayoutNameHV);
                        pjLayoutRect.pjLayoutId = viewModel.PjLayoutID + "_copy";
                        Canvas.SetTop(pjLayoutRect, ItemHight * this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumV * (1 - (this.CameraLayoutFloatingContents.GetPjLayoutInfo().BlendingY * 0.01)));
                        Canvas.SetLeft(pjLayoutRect, viewModel.Left);
                        Sketchpad.Children.Add(pjLayoutRect);
                        pjLayoutRectList.Add(pjLayoutRect);
                    }
                }
            }
            // The canvas is sized from the tile count, including copies, plus a 400-unit margin,
            // and the far-edge limits use the same count.
            _viewModel.CanvasWidth = ItemWidth * pjLayoutRectList.Count + 400;
            _viewModel.CanvasHeight = ItemHight * pjLayoutRectList.Count + 400;
            PJRectMaxWidth = ItemWidth * pjLayoutRectList.Count;
            PJRectMaxHeight = ItemHight * pjLayoutRectList.Count;
        }

        /// <summary>
        /// HV/VH違いの名称
        /// </summary>
        /// <param name="num"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        private string GetValue(int num, string str)
        {
            // Splits a two-part name on '-': arrangement 1 gives the second part and 2 the first;
            // e.g. "2-5" gives "5" for 1. Any other mode, or a name without exactly one '-', gives
            // an empty string.
            var parts = str.Split('-');

            if (parts.Length == 2)
            {
                if (num == 1)
                    return parts[1];
                else if (num == 2)
                    return parts[0];
            }
            return string.Empty;
        }

        private void RefreshCameraBindingInfo()
        {
            // For camera i, the tiles fully inside the rectangle whose cameraId is i formatted
            // "00" become UiPjObjIdList (raw ids, copies included); PjObjIdList is rebuilt from
            // them.
            var camLayoutInfoList = CameraLayoutFloatingContents.GetCamLayoutInfo().CamLayoutList;
            var PjHorNum = CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumH;
            var PjVerNum = CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumV;
            for (int i = 0; i < camLayoutInfoList.Count; i++)
            {
                var camLayoutInfo = camLayoutInfoList[i];
                List<string> pjLayoutIds = SearchCamLayoutBinding(i.ToString("00"));
                camLayoutInfo.UiPjObjIdList.Clear();
                camLayoutInfo.PjObjIdList.Clear();
                foreach (var pjLayoutId in pjLayoutIds)
                {
                    camLayoutInfo.UiPjObjIdList.Add(pjLayoutId);
                    // In type 2 each tile adds itself and its up, left, right and down neighbours
                    // using row width PjHorNum; e.g. H=3 and index 4 give 1, 3, 4, 5 and 7.
                    // Duplicates across tiles are kept.
                    if (LayoutTypeMode == 2)
                    {
                        var rectLayout = pjLayoutRectList.FirstOrDefault(o => { return o.pjLayoutId == pjLayoutId; });
                        if (rectLayout != null)
                        {
                            int relativeIndex = pjLayoutRectList.IndexOf(rectLayout);

                            if (relativeIndex - PjHorNum >= 0)
                            {
                                camLayoutInfo.PjObjIdList.Add(pjLayoutRectList[relativeIndex - PjHorNum].pjLayoutId);
                            }
                            // The same-row test stops wrap-around: for index 3 with H=3, 3/3=1 and
                            // 2/3=0, so tile 2 is not added as a left neighbour.
                            if (relativeIndex - 1 >= 0 && relativeIndex / PjHorNum == (relativeIndex - 1) / PjHorNum)
                            {
                                camLayoutInfo.PjObjIdList.Add(pjLayoutRectList[relativeIndex - 1].pjLayoutId);
                            }
                            camLayoutInfo.PjObjIdList.Add(pjLayoutId);
                            if (relativeIndex + 1 < pjLayoutRectList.Count && relativeIndex / PjHorNum == (relativeIndex + 1) / PjHorNum)
                            {
                                camLayoutInfo.PjObjIdList.Add(pjLayoutRectList[relativeIndex + 1].pjLayoutId);
                            }
                            if (relativeIndex + PjHorNum < pjLayoutRectList.Count)
                            {
                                camLayoutInfo.PjObjIdList.Add(pjLayoutRectList[relativeIndex + PjHorNum].pjLayoutId);
                            }
                        }
                    }
                    else
                    {
                        // Other types map "_copy" tiles back to the real id and skip ids already
                        // listed, so a copy and its source count once.
                        if (!camLayoutInfo.PjObjIdList.Contains(pjLayoutId.Replace("_copy", "")))
                        {
                            camLayoutInfo.PjObjIdList.Add(pjLayoutId.Replace("_copy", ""));
                        }
                    }
                }
            }
            // Notifies listeners that the binding lists changed; the payload is empty.
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.RefreshCamtoPjBindingInfo);
        }
        /// <summary>
        /// Maps a 1-based split position to a tile index. With one tile per row it is target − 1;
        /// otherwise it steps whole rows of size rows, e.g. rows=3 and target=2 give index 3.
        /// </summary>
        private int GetPosition(int rows, int cols, int target)
        {
            if (rows == 1)
            {
                return target - 1;
            }
            else
            {
                return (target - 1) * rows;
            }
        }

        /// <summary>
        /// Creates and places camera rectangles; when the reset flag is true, saved spans are
        /// ignored and default positions are computed.
        /// </summary>
        private void CalCameraLayoutPosition(int arrangementMode, bool blnResetCamLayoutPosition = false)
        {
            // Arrangement −1 uses a one-entry split, so only a single saved camera layout matches
            // the length check below.
            var cameralayout = new int[] { 1 };
            if (arrangementMode != -1)
            {
                cameralayout = CalCameraLayout(arrangementMode);
            }


            var PjHorNum = this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumH;
            var PjVerNum = this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumV;
            var supportCount = 0;
            // Only the list is cleared; callers have already cleared the canvas.
            camLayoutRectList.Clear();
            // Type 2 puts camera i on tile i at one tile's size. Cameras beyond the tile count
            // share the last tile, and the method returns with no cameras when there are no tiles.
            if (LayoutTypeMode == 2)
            {
                var camLayoutInfoList = CameraLayoutFloatingContents.GetCamLayoutInfo().CamLayoutList;
                for (int i = 0; i < camLayoutInfoList.Count; i++)
                {
                    int index = i;
                    if (index > pjLayoutRectList.Count - 1)
                    {
                        index = pjLayoutRectList.Count - 1;
                        if (index < 0)
                        {
                            return;
                        }
                    }
                    RectLayout camLayoutRect = new RectLayout();
                    // Type-2 rectangles get no snap callback and no saved revert bounds.
                    camLayoutRect.LayoutType = 4;
                    camLayoutRect.Orientation = Orientation;
                    camLayoutRect.ArrangementMode = arrangementMode;
                    camLayoutRect.cameraId = supportCount.ToString("00");
                    supportCount++;

                    // The camera's name comes from the master data when the object exists;
                    // otherwise "---" is shown.
                    if (MasterDataManager.Default.GetObject(camLayoutInfoList[i].CameraID) != null)
                    {
                        camLayoutRect.LayoutName = ((CameraObject)MasterDataManager.Default.GetObject(camLayoutInfoList[i].CameraID)).ObjName;
                    }
                    else
                    {
                        camLayoutRect.LayoutName = "---";
                    }
                    Canvas.SetTop(camLayoutRect, Canvas.GetTop(pjLayoutRectList[index]));
                    Canvas.SetLeft(camLayoutRect, Canvas.GetLeft(pjLayoutRectList[index]));
                    camLayoutRect.Height = ItemHight;
                    camLayoutRect.Width = ItemWidth;
                    Sketchpad.Children.Add(camLayoutRect);
                    camLayoutRectList.Add(camLayoutRect);
                }
            }
            else
            {
                // Other types build rectangles only when the split length equals the number of
                // saved camera layouts; otherwise the list stays empty.
                if (cameralayout.Length == CameraLayoutFloatingContents.GetCamLayoutInfo().CamLayoutList.Count)
                {
                    var camLayoutInfoList = CameraLayoutFloatingContents.GetCamLayoutInfo().CamLayoutList;
                    for (int i = 0; i < camLayoutInfoList.Count; i++)
                    {
                        CamLayout camLayoutInfo = camLayoutInfoList[i];
                        RectLayout camLayoutRect = new RectLayout();
                        camLayoutRect.LayoutType = 2;
                        camLayoutRect.Orientation = Orientation;
                        camLayoutRect.ArrangementMode = arrangementMode;
                        camLayoutRect.cameraId = supportCount.ToString("00");
                        supportCount++;
                        // The snap handler is attached per rectangle, so only these rectangles
                        // snap and revert.
                        camLayoutRect.FormatCamLayoutPosition = FormatCamLayoutPosition;
                        if (MasterDataManager.Default.GetObject(camLayoutInfo.CameraID) != null)
                        {
                            camLayoutRect.LayoutName = ((CameraObject)MasterDataManager.Default.GetObject(camLayoutInfo.CameraID)).ObjName;
                        }
                        else
                        {
                            camLayoutRect.LayoutName = "---";
                        }
                        // With no saved binding or a reset request, the split positions are used.
                        // Otherwise the saved tiles' bounding box is used.
                        if (camLayoutInfo.UiPjObjIdList.Count == 0 || blnResetCamLayoutPosition)
                        {
                            // Arrangement 1 gives full-height vertical strips. The split holds
                            // 1-based end columns, and each later strip starts on the previous end
                            // column, so neighbours share one tile; e.g. split {3,5} covers tiles
                            // 0–2 and 2–4.
                            if (arrangementMode == 1)
                            {
                                if (i == 0)
                                {
                                    var pjHCount = cameralayout[i] - 1;
                                    Canvas.SetTop(camLayoutRect, Canvas.GetTop(pjLayoutRectList[0]));
                                    Canvas.SetLeft(camLayoutRect, Canvas.GetLeft(pjLayoutRectList[0]));
                                    camLayoutRect.Height = ItemHight;
                                    // The first strip's width is measured from canvas origin to
                                    // the right edge of its end tile, so it assumes tile 0 sits at
                                    // left 0.
                                    camLayoutRect.Width = Canvas.GetLeft(pjLayoutRectList[pjHCount]) + ItemWidth;
                                }
                                else if (i < cameralayout.Length)
                                {
                                    var pjHCountStart = cameralayout[i - 1] - 1;
                                    var pjHCountEnd = cameralayout[i] - 1;
                                    Canvas.SetTop(camLayoutRect, Canvas.GetTop(pjLayoutRectList[pjHCountStart]));
                                    Canvas.SetLeft(camLayoutRect, Canvas.GetLeft(pjLayoutRectList[pjHCountStart]));
                                    camLayoutRect.Height = ItemHight;
                                    if (i == cameralayout.Length - 1)
                                    {
                                        camLayoutRect.Width = Canvas.GetLeft(pjLayoutRectList[pjHCountEnd]) - Canvas.GetLeft(pjLayoutRectList[pjHCountStart]) + ItemWidth;
                                    }
                                    else
                                    {
                                        camLayoutRect.Width = Canvas.GetLeft(pjLayoutRectList[pjHCountEnd]) - Canvas.GetLeft(pjLayoutRectList[pjHCountStart]) + ItemWidth;
                                    }
                                }
                                // Strip height spans every row.
                                camLayoutRect.Height = camLayoutRect.Height * PjVerNum;
                            }
                            else
                            {
                                // Other arrangements give full-width horizontal strips;
                                // GetPosition converts each 1-based end row to the index of that
                                // row's first tile.
                                if (i == 0)
                                {
                                    var pjVCount = GetPosition(PjHorNum, PjVerNum, cameralayout[i]);
                                    Canvas.SetTop(camLayoutRect, Canvas.GetTop(pjLayoutRectList[0]));
                                    Canvas.SetLeft(camLayoutRect, Canvas.GetLeft(pjLayoutRectList[0]));
                                    camLayoutRect.Height = Canvas.GetTop(pjLayoutRectList[pjVCount]) + ItemHight;
                                    camLayoutRect.Width = ItemWidth;
                                }
                                else if (i < cameralayout.Length)
                                {
                                    var pjVCountStart = GetPosition(PjHorNum, PjVerNum, cameralayout[i - 1]); ;
                                    var pjVCountEnd = GetPosition(PjHorNum, PjVerNum, cameralayout[i]);
                                    Canvas.SetTop(camLayoutRect, Canvas.GetTop(pjLayoutRectList[pjVCountStart]));
                                    Canvas.SetLeft(camLayoutRect, Canvas.GetLeft(pjLayoutRectList[pjVCountStart]));
                                    camLayoutRect.Width = ItemWidth;
                                    if (i == cameralayout.Length - 1)
                                    {
                                        camLayoutRect.Height = Canvas.GetTop(pjLayoutRectList[pjVCountEnd]) - Canvas.GetTop(pjLayoutRectList[pjVCountStart]) + ItemHight;
                                    }
                                    else
                                    {
                                        camLayoutRect.Height = Canvas.GetTop(pjLayoutRectList[pjVCountEnd]) - Canvas.GetTop(pjLayoutRectList[pjVCountStart]) + ItemHight;
                                    }
                                }
                                // Strip width spans every column.
                                camLayoutRect.Width = camLayoutRect.Width * PjHorNum;
                            }
                        }
                        else
                        {
                            // The bounding box starts from the last and first tiles and moves
                            // whenever a bound tile lies above or left of the current minimum, or
                            // below or right of the current maximum.
                            RectLayout minRectLayout = pjLayoutRectList[pjLayoutRectList.Count - 1];
                            RectLayout maxRectLayout = pjLayoutRectList[0];
                            for (int index = 0; index < camLayoutInfo.UiPjObjIdList.Count; index++)
                            {
                                var rectLayout = pjLayoutRectList.FirstOrDefault(o => { return camLayoutInfo.UiPjObjIdList[index].Equals(o.pjLayoutId); });
                                if (Canvas.GetTop(rectLayout) < Canvas.GetTop(minRectLayout) || Canvas.GetLeft(rectLayout) < Canvas.GetLeft(minRectLayout))
                                {
                                    minRectLayout = rectLayout;
                                }
                                if (Canvas.GetTop(rectLayout) > Canvas.GetTop(maxRectLayout) || Canvas.GetLeft(rectLayout) > Canvas.GetLeft(maxRectLayout))
                                {
                                    maxRectLayout = rectLayout;
                                }
                            }
                            Canvas.SetTop(camLayoutRect, Canvas.GetTop(minRectLayout));
                            Canvas.SetLeft(camLayoutRect, Canvas.GetLeft(minRectLayout));
                            // Size is the distance between the box corners plus one tile; e.g.
                            // tiles at (0,0) and (1080,1920) give 3840 × 2160.
                            camLayoutRect.Height = Canvas.GetTop(maxRectLayout) - Canvas.GetTop(minRectLayout) + ItemHight;
                            camLayoutRect.Width = Canvas.GetLeft(maxRectLayout) - Canvas.GetLeft(minRectLayout) + ItemWidth;
                        }
                        // The starting bounds are saved as the revert point for
                        // FormatCamLayoutPosition.
                        Sketchpad.Children.Add(camLayoutRect);
                        camLayoutRect.origTop = Canvas.GetTop(camLayoutRect);
                        camLayoutRect.origLeft = Canvas.GetLeft(camLayoutRect);
                        camLayoutRect.origWidth = camLayoutRect.Width;
                        camLayoutRect.origHeight = camLayoutRect.Height;
                        camLayoutRectList.Add(camLayoutRect);
                    }
                }
            }
        }

        /// <summary>
        /// Computes 1-based end positions so that consecutive cameras share one boundary tile. E.g.
        /// 6 tiles and 2 cameras give base (6−3)/2=1 and remainder 1, so the split is {4,6}.
        /// </summary>
        private int[] CalCameraLayout(int arrangementMode)
        {
            var CameraCount = CurrentCameraUnits;
            var cameralayout = new int[CameraCount];
            var PjHorNum = 0;
            if (arrangementMode == 1)
            {
                // The count is tiles per row for arrangement 1 and tiles per column otherwise.
                PjHorNum = this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumH;
            }
            else
            {
                PjHorNum = this.CameraLayoutFloatingContents.GetPjLayoutInfo().PjLayoutNumV;
            }
            if (LayoutTypeMode == 1)
            {
                // Type 1 counts the copy column or row as one extra tile.
                PjHorNum++;
            }
            var baseCount = (PjHorNum - (CameraCount + 1)) / CameraCount;
            var extendCount = (PjHorNum - (CameraCount + 1)) % CameraCount;
            for (int i = 0; i < CameraCount; i++)
            {
                int cameraPostion;
                if (i == 0)
                {
                    // The first camera starts from position 2; each later one starts one past the
                    // previous end, and the remainder adds one extra tile to the earliest cameras.
                    cameraPostion = 2;
                }
                else
                {
                    cameraPostion = cameralayout[i - 1] + 1;
                }
                cameraPostion += baseCount;
                if (extendCount > 0)
                {
                    extendCount -= 1;
                    cameraPostion += 1;
                }
                cameralayout[i] = cameraPostion;
            }
            return cameralayout;
        }

        /// <summary>
        /// A rectangle is wrong when it is larger than RectMax or extends past the PJRectMax far
        /// edges. It is also wrong when the cameras linked by shared tiles, starting from the first
        /// camera, do not cover every tile.
        /// </summary>
        private void JudgeRectMove(RectLayout rectlayout)
        {
            if (rectlayout.Width > RectMaxWidth ||
                Canvas.GetLeft(rectlayout) + rectlayout.Width > PJRectMaxWidth ||
                rectlayout.Height > RectMaxHeight ||
                Canvas.GetTop(rectlayout) + rectlayout.Height > PJRectMaxHeight)
            {
                rectlayout.WrongPosition = true;
                return;
            }
            rectlayout.WrongPosition = false;
            List<string> camLayoutIdList = new List<string>();
            List<string> pjLayoutIdList = new List<string>();

            // The walk always starts at the first camera, not at the moved one. With 4 tiles and
            // cameras covering {0,1} and {2,3}, nothing links them and only 2 of 4 tiles are
            // reached.
            JudgeCamLayoutIntersect(camLayoutRectList[0].cameraId, camLayoutIdList, pjLayoutIdList);
            // The count includes copy tiles, so copies must be covered as well.
            if (pjLayoutIdList.Count != pjLayoutRectList.Count)
            {
                rectlayout.WrongPosition = true;
                return;
            }
            rectlayout.WrongPosition = false;
        }
        /// <summary>
        /// A depth-first walk over cameras that share at least one fully covered tile;
        /// camLayoutList is the visited set and pjLayoutList gathers every tile reached.
        /// </summary>
        private void JudgeCamLayoutIntersect(string camLayoutId, List<string> camLayoutList, List<string> pjLayoutList)
        {
            // A camera already visited ends this branch, which stops the recursion on cycles.
            if (!camLayoutList.Contains(camLayoutId))
            {
                camLayoutList.Add(camLayoutId);
            }
            else
            {
                return;
            }
            var pjLayoutIds = SearchCamLayoutBinding(camLayoutId, LayoutTypeMode == 1);
            foreach (var pjLayoutId in pjLayoutIds)
            {
                if (!pjLayoutList.Contains(pjLayoutId))
                {
                    pjLayoutList.Add(pjLayoutId);
                }
            }
            // Any other camera sharing a tile with this one is visited next.
            foreach (var camLayoutRect in camLayoutRectList)
            {
                if (camLayoutRect.cameraId != camLayoutId)
                {
                    var _pjLayoutIds = SearchCamLayoutBinding(camLayoutRect.cameraId, LayoutTypeMode == 1);
                    foreach (var pjLayoutId in _pjLayoutIds)
                    {
                        if (pjLayoutIds.Contains(pjLayoutId))
                        {
                            JudgeCamLayoutIntersect(camLayoutRect.cameraId, camLayoutList, pjLayoutList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A tile counts only when it lies fully inside the camera rectangle. The far edges are
        /// compared with the camera's bottom and right edges rounded to integers, so 2159.6 becomes
        /// 2160 and a tile ending at 2160 passes.
        /// </summary>
        private List<string> SearchCamLayoutBinding(string CamLayoutId, bool bln360Mode = false)
        {
            List<string> pjObjIds = new List<string>();
            var camLayoutRect = camLayoutRectList.FirstOrDefault(x => x.cameraId == CamLayoutId);
            foreach (var pjLayoutRect in pjLayoutRectList)
            {
                if (Canvas.GetTop(pjLayoutRect) >= Canvas.GetTop(camLayoutRect) && Canvas.GetLeft(pjLayoutRect) >= Canvas.GetLeft(camLayoutRect))
                {
                    if ((Canvas.GetTop(pjLayoutRect) + pjLayoutRect.Height) <= Convert.ToInt32(Canvas.GetTop(camLayoutRect) + camLayoutRect?.Height))
                    {
                        if ((Canvas.GetLeft(pjLayoutRect) + pjLayoutRect.Width) <= Convert.ToInt32(Canvas.GetLeft(camLayoutRect) + camLayoutRect?.Width))
                        {
                            // Ids are added once even if tiles repeat an id.
                            if (pjObjIds.FindIndex((o) => { return o.Equals(pjLayoutRect.pjLayoutId); }) == -1)
                            {
                                pjObjIds.Add(pjLayoutRect.pjLayoutId);
                            }
                        }
                    }
                }
            }

            return pjObjIds;
        }

        /// <summary>
        /// 横／縦変更
        /// </summary>
        /// <param name="msg"></param>
        private void RefreshHorVerMode(List<object> msg)
        {
            if (_viewModel.IsSIMFMP)
                return;


            // The message holds the arrangement at [0] and a "True"/"False" reset flag at [1],
            // read with bool.Parse.
            var newHVMode = msg[0].ToString();
            var resetCamLayout = msg[1].ToString();
            if (newHVMode != null && resetCamLayout != null)
            {
                var camLayout = int.Parse(newHVMode);
                var isReset = bool.Parse(resetCamLayout);
                Sketchpad.Children.Clear();
                RefreshPjLayoutPosition(camLayout);
                CalCameraLayoutPosition(camLayout, isReset);
            }
            // The first camera is focused and bindings are recomputed after the redraw.
            onFocusCamRect = camLayoutRectList[0];
            SetCamRectFocus();
            RefreshCameraBindingInfo();
        }

        private void RefreshLayoutType(List<object> msg)
        {
            if (_viewModel.IsSIMFMP)
                return;


            // The message holds the layout type at [0] and the arrangement at [1]; a type change
            // always resets camera positions.
            var newLayoutMode = msg[0].ToString();
            var newHVMode = msg[1].ToString();
            if (newLayoutMode != null && newHVMode != null)
            {
                var camLayout = int.Parse(newHVMode);
                // Set before the rebuild, because both helpers branch on LayoutTypeMode.
                LayoutTypeMode = int.Parse(newLayoutMode);
                Sketchpad.Children.Clear();
                RefreshPjLayoutPosition(camLayout);
                CalCameraLayoutPosition(camLayout, true);
            }
            onFocusCamRect = camLayoutRectList[0];
            SetCamRectFocus();
            RefreshCameraBindingInfo();
        }

        private void RefreshCamLayoutName()
        {
            if (_viewModel.IsSIMFMP)
                return;


            // Only names are updated, with no re-layout; camLayoutRectList[i] must match
            // CamLayoutList[i], as CalCameraLayoutPosition builds them.
            var camLayoutInfoList = CameraLayoutFloatingContents.GetCamLayoutInfo().CamLayoutList;
            for (int i = 0; i < camLayoutInfoList.Count; i++)
            {
                var camLayoutInfo = camLayoutInfoList[i];
                var camId = camLayoutInfo.CameraID;
                if (MasterDataManager.Default.GetObject(camId) != null)
                {
                    camLayoutRectList[i].LayoutName = ((CameraObject)MasterDataManager.Default.GetObject(camId)).ObjName;
                }
                else
                {
                    camLayoutRectList[i].LayoutName = "---";
                }
            }
        }

        #region Window生命週期に関するコード
        //サイズ情報変更
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //clild windowのサイズを記録保存する
            CommonGlobal.windowHeight = Height;
            // The current size is stored globally so the next show restores it.
            CommonGlobal.windowWidth = Width;
            //調整ウィンドウの同じスクリーン範囲を記録(サイズ変更)
            if (e.PreviousSize.Width > 0d)
            {
                // The first layout pass, where the previous size is 0, is skipped; later resizes
                // add their delta to the available area, e.g. 700 → 800 wide adds 100.
                if (e.PreviousSize.Height > 0d)
                {
                    double xChange = e.NewSize.Width - e.PreviousSize.Width;
                    double yChange = e.NewSize.Height - e.PreviousSize.Height;
                    _viewModel.CurrentScreenW += xChange;
                    _viewModel.CurrentScreenH += yChange;
                }
            }
        }

        // 位置情報変異
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // 位置変更
            CommonGlobal.windowTop = Top;
            // The position is stored globally for the next show.
            CommonGlobal.windowLeft = Left;
        }

        // windowの大きさと現在位置を更新する(毎回更新したい場合は再次コードに必要)
        public void UpdateSubWinSizeAndPos()
        {
            try
            {
                // The main window's layout is brought up to date so its measured position is
                // current.
                _mainWindow.UpdateLayout();
                // The handlers are detached so sizes set in code are not added to the available
                // area as user resizes.
                this.SizeChanged -= Window_SizeChanged;
                this.LocationChanged -= Window_LocationChanged;
                DpiScale dpi = VisualTreeHelper.GetDpi(this);

                // On first open the window is 700 × 500 and sits at the bottom of the main window.
                // E.g. posX 0 and mainWidth 1920 give left 455 + (1920 − 1036)/2 − 350 = 547, and
                // 350 is half the width.
                if (CommonGlobal.isFirstOpenFloating == false)
                {
                    double width = 700;
                    double height = 500;
                    CommonGlobal.windowWidth = Width = width;
                    CommonGlobal.windowHeight = Height = height;

                    // 获取界面位置
                    var (posX, posY, mainWidth, mainHeight) = Utilities.PopWindowHelper.GetMainWindowPos(this);

                    CommonGlobal.windowTop = Top = posY + mainHeight - height;
                    CommonGlobal.windowLeft = Left = posX + 455 + (mainWidth - 455 - 575 - 6) / 2 - 350;
                    CommonGlobal.isFirstOpenFloating = true;
                }
                else
                {
                    // Later opens reuse the size and position stored by the change handlers.
                    Left = CommonGlobal.windowLeft;
                    Top = CommonGlobal.windowTop;
                    Height = CommonGlobal.windowHeight;
                    Width = CommonGlobal.windowWidth;
                }

                // Reattached once the code-driven changes are finished.
                this.SizeChanged += Window_SizeChanged;
                this.LocationChanged += Window_LocationChanged;
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so showing the window continues.
                Utilities.LogUtils.Error("CameraLayoutFloatingWindow.UpdateSubWinSizeAndPos.Error" + ex.Message);
            }
        }

        // initialize
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (App.GetService<IWindowsFocusService?>() as WindowsFocusService)?.AddWindowToExceptList(this);
            // These two registrations last from Loaded to Unloaded, separate from the show and
            // hide cycle.
            WeakReferenceMessenger.Default.Register<string, string>(
               this
               , MessageToken.UpdateDeviceLockSim
               , (o, m) =>
               {
                   UpadataDivicesLock();
               });
            WeakReferenceMessenger.Default.Register<string, string>(
              this
              , MessageToken.ThumbDragDelta
              , (o, m) =>
              {
                  OnThumbDragDelta();
              });
        }
        private void CameraRB_Click(object sender, RoutedEventArgs e)
        {
            LayoutGrid.Visibility = Visibility.Hidden;
            CameraGrid.Visibility = Visibility.Visible;
            // Remembered so the show handler can restore the user's tab.
            IsLayoutGridChecked = false;
        }

        private void LayoutRB_Click(object sender, RoutedEventArgs e)
        {
            CameraGrid.Visibility = Visibility.Hidden;
            LayoutGrid.Visibility = Visibility.Visible;
            IsLayoutGridChecked = true;
        }

        private void TitleBar_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // タイトルバー領域をクリックしても、子Windowのフォーカス状態を解除する
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Taking mouse capture and releasing it at once clears the capture state on a
                // title bar press.
                CaptureMouse();
                ReleaseMouseCapture();
            }
        }
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Undoes the Loaded registrations; the layout tokens are removed by the hide path.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ThumbDragDelta);
        }

        #endregion

        #endregion
    }
}
