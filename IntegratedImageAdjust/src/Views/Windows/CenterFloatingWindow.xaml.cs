/*
 * Drives a floating WPF window that holds two canvases: Sketchpad, with rotated rectangle
 * contours, and SketchpadProjectorLayout, with projector layout rectangles. Both stay in step with
 * the view model and with the rest of the app through WeakReferenceMessenger tokens. View-model
 * events make the window rebuild its layout rectangles, remove contours and recompute its own size
 * and position, while incoming messages select, replace, move or delete shapes. The current
 * selection lives in _layoutViewModel and a cloned snapshot in _oldLayoutViewModel; the canvas
 * mouse handlers compare the two and send old/new pairs for undo. Window geometry is saved in
 * CommonGlobal by the size and location handlers so UpdateSubWinSizeAndPos can restore it on later
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Pages.FMP;
using Wpf.Ui.Mvvm.Contracts;
using IIAController.Controller;
using GarvoLio.Data;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// CenterFloatingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CenterFloatingWindow : Window
    {

        /// <summary>
        /// layout字典
        /// </summary>
        private Dictionary<string , FrameworkElement> pageInstanceMapping= new Dictionary<string, FrameworkElement>();

        private IWindowsFocusService _windowsFocusService;
        private readonly IIAMainWindow _mainWindow;
        private double dBeforHideWidth = 0.0;
        private CenterFloatingWindowViewModel _viewModel;

        // 右侧显示区域是否是ContentsDeviceRighPanel页面
        private bool isContentsDeviceRightPanel = false;
        /// <summary>
        /// Set when navigation lands on ContentsAutoAdjustPanel, so that the next navigation to any
        /// other page sends AutoAdjustEnd once and then clears it.
        /// </summary>
        private bool isAutoAdjustStart = false;
        #region 属性
        /// <summary>
        /// Current selection state. The same instance is reused and sent by reference through
        /// ContentsViewToModelSim after each selection, so a receiver that keeps it sees later
        /// changes. SetContentsModelToView also takes ObjectId, name, description and ID from it
        /// when rebuilding a contour.
        /// </summary>
        private PjLayoutViewModel _layoutViewModel = new PjLayoutViewModel();
        /// <summary>
        /// Snapshot of the selection before the latest change, made with Clone so it shares no
        /// state with _layoutViewModel. The mouse handlers compare its ID and its Top, Left, Right
        /// and Bottom against _layoutViewModel to decide whether to send an undo pair.
        /// </summary>
        private PjLayoutViewModel _oldLayoutViewModel = new PjLayoutViewModel();
        #endregion
        /// <summary>
        /// Wires the view-model events and three messages that last for the life of the window. The
        /// messages registered in UiPage_Loaded are separate and are removed in UiPage_Unloaded,
        /// while these three stay until UnregisterAllRootPanelSim arrives.
        /// </summary>
        public CenterFloatingWindow(CenterFloatingWindowViewModel vm, IWindowsFocusService windowsFocusService)
        {
            this.SizeChanged += Window_SizeChanged;
            this.LocationChanged += Window_LocationChanged;
            // DataContext is set before InitializeComponent so that bindings created while the
            // XAML loads resolve against the view model at once.
            this.DataContext = vm;

            InitializeComponent();
            // The explicit cast throws InvalidCastException if the registered navigation window is
            // not an IIAMainWindow. The result becomes Owner each time the window is shown.
            var win = (IIAMainWindow)App.GetService<INavigationWindow>();
            _mainWindow = win;
            _windowsFocusService = windowsFocusService;
            vm.ShowChange += Vm_ShowChange;
            vm.PositionChange += Vm_PositionChange;

            this.Loaded += RightFloatingWindow_Loaded;
            _viewModel = vm;
            // Named elements such as Sketchpad exist only after InitializeComponent, so this
            // hand-off of the canvas to the view model has to come after it.
            _viewModel.drawingCanvas = Sketchpad;

            PanelScrollViewer.ScrollToVerticalOffset(0);
            PanelScrollViewer.ScrollToHorizontalOffset(0);

            // Initial canvas area taken from the screen size. For example, a 1920 by 1080 screen
            // gives 1080 - 668 - 60 = 352 high and 1920 - 1076 = 844 wide. UpdateSubWinSizeAndPos
            // overwrites both from the window size when ShowChange reports Visible.
            _viewModel.CurrentScreenH = CommonGlobal.currentScreenH - 668 - 60;
            _viewModel.CurrentScreenW = CommonGlobal.currentScreenW - 1076;
            ZoomPanel.Margin = new Thickness(-120, 0, 0, -40); // 左，顶，右，底

            // These events drive the two canvases. The plain requests draw or remove contours on
            // Sketchpad, and the _Rect requests rebuild the rectangles on
            // SketchpadProjectorLayout.
            _viewModel.initPjLayoutViewRequest += viewModel_InitPjLayoutViewRequest;
            _viewModel.delPjLayoutViewRequest += viewModel_DelPjLayoutViewRequest;
            _viewModel.PositionChange += Vm_PositionChange;
            _viewModel.WinWHLTSChange += Vm_WinWHLTSChange;
            _viewModel.initPjLayoutViewRequest_Rect += viewModel_InitPjLayoutViewRequest_Rect;
            _viewModel.delPjLayoutViewRequest_Rect += viewModel_DelPjLayoutViewRequest_Rect;

            // The messenger allows one handler per recipient, message type and token, and throws
            // on a second registration. UnregisterAll drops every registration of this window,
            // including those made in UiPage_Loaded.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterAllRootPanelSim, (o, m) =>
            {
                WeakReferenceMessenger.Default.UnregisterAll(this);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.DeleteBaseContentSim, (o, m) =>
            {
                DeleteBaseContent(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.DeleteAllPjLayoutSim, (o, m) =>
            {
                DeleteAllPjLayout(m);
            });
        }

        #region pjlayout矩形窗的操作
        /// <summary>
        /// 机器上移动
        /// </summary>
        /// <param name="deviceInfo"></param>
        public void MovePjlayoutItemUp(DeviceInfoItem deviceInfo)
        {
            // Visits each child of SketchpadProjectorLayout and takes the
            // StackListViewItemViewModel from the DataContext of each landscape, portrait or
            // simple rectangle. In every rectangle whose rows include the device, it selects that
            // row and moves it up through OnBtnUpClick with the row's DeviceID, so a device listed
            // in several rectangles moves in each of them. Matching is exact equality with the row
            // Text, which viewModel_InitPjLayoutViewRequest_Rect builds from "[", the two-digit
            // ObjNumId, "]" and ObjName; ObjNumId 3 with name P gives "[03]P".
            foreach (var item in SketchpadProjectorLayout.Children)
            {
                StackListViewItemViewModel vm = new StackListViewItemViewModel();
                RectLayoutLandScape rectLayoutLandScape = item as RectLayoutLandScape;
                if (rectLayoutLandScape != null)
                {
                    vm = rectLayoutLandScape.DataContext as StackListViewItemViewModel;
                }
                else
                {
                    RectLayoutPortrait rectLayoutPortrait = item as RectLayoutPortrait;
                    if (rectLayoutPortrait != null)
                    {
                        vm = rectLayoutPortrait.DataContext as StackListViewItemViewModel;
                    }
                    else
                    {
                        RectLayoutSimple rectLayoutSimple = item as RectLayoutSimple;
                        if (rectLayoutSimple != null)
                        {
                            vm = rectLayoutSimple.DataContext as StackListViewItemViewModel;
                        }
                    }
                }

                try
                {
                    // A rectangle whose DataContext is not a StackListViewItemViewModel leaves vm
                    // null. That case throws here, the catch below logs it, and the loop goes on
                    // with the next child.
                    if (vm != null)
                    {
                        if (vm.Items.Any(x => x.Text.Equals(deviceInfo.DeviceName)))
                        {
                            StackListViewItemModel stackListViewItemModel = vm.Items.FirstOrDefault(x => x.Text.Equals(deviceInfo.DeviceName));
                            if (stackListViewItemModel != null)
                            {
                                vm.SelectedItem = stackListViewItemModel;
                                vm.OnBtnUpClick(stackListViewItemModel.DeviceID);
                            }
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("CenterFloatingWindow.xaml.cs MovePjlayoutItemUp vm is null");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// 机器下移动
        /// </summary>
        /// <param name="deviceInfo"></param>
        public void MovePjlayoutItemDown(DeviceInfoItem deviceInfo)
        {
            // Same search as MovePjlayoutItemUp, but each matching row is moved down through
            // OnBtnDownClick. A null view model is logged and the next child is tried.
            foreach (var item in SketchpadProjectorLayout.Children)
            {
                StackListViewItemViewModel vm = new StackListViewItemViewModel();
                RectLayoutLandScape rectLayoutLandScape = item as RectLayoutLandScape;
                if (rectLayoutLandScape != null)
                {
                    vm = rectLayoutLandScape.DataContext as StackListViewItemViewModel;
                }
                else
                {
                    RectLayoutPortrait rectLayoutPortrait = item as RectLayoutPortrait;
                    if (rectLayoutPortrait != null)
                    {
                        vm = rectLayoutPortrait.DataContext as StackListViewItemViewModel;
                    }
                    else
                    {
                        RectLayoutSimple rectLayoutSimple = item as RectLayoutSimple;
                        if (rectLayoutSimple != null)
                        {
                            vm = rectLayoutSimple.DataContext as StackListViewItemViewModel;
                        }
                    }
                }

                try
                {
                    if (vm != null)
                    {
                        if (vm.Items.Any(x => x.Text.Equals(deviceInfo.DeviceName)))
                        {
                            StackListViewItemModel stackListViewItemModel = vm.Items.FirstOrDefault(x => x.Text.Equals(deviceInfo.DeviceName));
                            if (stackListViewItemModel != null)
                            {
                                vm.SelectedItem = stackListViewItemModel;
                                vm.OnBtnDownClick(stackListViewItemModel.DeviceID);
                            }
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("CenterFloatingWindow.xaml.cs MovePjlayoutItemDown vm is null");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// 取消设置机器
        /// </summary>
        /// <param name="deviceInfo"></param>
        public void PjlayoutItemUnregister(DeviceInfoItem deviceInfo)
        {
            // Same search as MovePjlayoutItemUp. Each matching row is removed through
            // OnBtnDelClick and that rectangle's RegPjLayoutNum drops by one, so a device listed
            // in two rectangles lowers both counts.
            foreach (var item in SketchpadProjectorLayout.Children)
            {
                StackListViewItemViewModel vm = new StackListViewItemViewModel();
                RectLayoutLandScape rectLayoutLandScape = item as RectLayoutLandScape;
                if (rectLayoutLandScape != null)
                {
                    vm = rectLayoutLandScape.DataContext as StackListViewItemViewModel;
                }
                else
                {
                    RectLayoutPortrait rectLayoutPortrait = item as RectLayoutPortrait;
                    if (rectLayoutPortrait != null)
                    {
                        vm = rectLayoutPortrait.DataContext as StackListViewItemViewModel;
                    }
                    else
                    {
                        RectLayoutSimple rectLayoutSimple = item as RectLayoutSimple;
                        if (rectLayoutSimple != null)
                        {
                            vm = rectLayoutSimple.DataContext as StackListViewItemViewModel;
                        }
                    }
                }
                try
                {
                    if (vm != null)
                    {
                        if (vm.Items.Any(x => x.Text.Equals(deviceInfo.DeviceName)))
                        {
                            StackListViewItemModel stackListViewItemModel = vm.Items.FirstOrDefault(x => x.Text.Equals(deviceInfo.DeviceName));
                            if (stackListViewItemModel != null)
                            {
                                vm.SelectedItem = stackListViewItemModel;
                                vm.OnBtnDelClick(stackListViewItemModel.DeviceID);
                                vm.RegPjLayoutNum--;
                            }
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("CenterFloatingWindow.xaml.cs PjlayoutItemUnregister vm is null");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }
        #endregion

        /// <summary>
        /// Registers the window with the focus service passed to the constructor once the window
        /// has loaded. Vm_ShowChange later adds or removes it again as its visibility changes.
        /// </summary>
        private void RightFloatingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _windowsFocusService.AddWindowToExceptList(this);
        }

        private void Vm_PositionChange(object sender, EventArgs e)
        {
            UpdateSubWinSizeAndPos();
        }
        private void Vm_WinWHLTSChange(object sender, EventArgs e) {
        }
        /// <summary>
        /// On Visible, the main window becomes Owner, which in WPF keeps this window above it and
        /// minimizes the two together. The geometry is then recomputed and the lock overlay
        /// refreshed.
        /// </summary>
        private void Vm_ShowChange(object sender, Visibility e)
        {
            if (e == Visibility.Visible)
            {
                Owner = _mainWindow;
                UpdateSubWinSizeAndPos();
                UpadataDivicesLock();
            }

            // The service is cast to the concrete WindowsFocusService. If it is another type, the
            // as-cast gives null and the except list is left as it is for both the show and the
            // hide case.
            var win = App.GetService<IWindowsFocusService>() as WindowsFocusService;
            if (e != Visibility.Visible)
            {
                win?.RemoveWindowFromExceptList(this);
            }
            else
            {
                win?.AddWindowToExceptList(this);
            }
        }
        /// <summary>
        /// 调整窗口目标大小和位置
        /// </summary>
        public void UpdateSubWinSizeAndPos()
        {
            // Places the window. The first call uses a default 700 by 500 size positioned from the
            // main window; later calls use the geometry saved in CommonGlobal. Either way, the
            // canvas area is then derived from the window size.
            _mainWindow.UpdateLayout();
            // The size and location handlers are detached while this method sets Width, Height,
            // Left and Top, and are attached again at the end. The canvas area is set directly
            // from the new size below rather than through the deltas that Window_SizeChanged adds.
            SizeChanged -= Window_SizeChanged;
            LocationChanged -= Window_LocationChanged;

            // isFirstOpenFloating stays false until the first placement. Once it is set, later
            // calls restore the geometry that Window_SizeChanged and Window_LocationChanged keep
            // in CommonGlobal.
            if (!CommonGlobal.isFirstOpenFloating)
            {
                CommonGlobal.windowWidth = Width = 700;
                CommonGlobal.windowHeight = Height = 500;

                (double mainLeft, double mainTop, double mainWidth, double mainHeight) = PopWindowHelper.GetMainWindowPos(this);
                //以主界面左边为基准
                CommonGlobal.windowTop = Top = mainTop - Height + mainHeight + 20;
                // With mainLeft 0, mainWidth 1920 and Width 700: 0 + 60 + 400 - 50 + (1920 - 60 -
                // 400 - 70 - 120) / 2 - 350 = 410 + 635 - 350 = 695. The Top line above puts the
                // window's bottom 20 below the main window's bottom; for example, mainTop 0 and
                // mainHeight 1000 give 1000 - 500 + 20 = 520.
                CommonGlobal.windowLeft = Left = mainLeft + 20 * 3 + 400 - 50 + (mainWidth - 20 * 3 - 400 - 70 - 40 * 3) / 2.0 - Width / 2.0;

                CommonGlobal.isFirstOpenFloating = true;
            }
            else
            {
                Left = CommonGlobal.windowLeft;
                Top = CommonGlobal.windowTop;
                Height = CommonGlobal.windowHeight;
                Width = CommonGlobal.windowWidth;
            }

            // The canvas area is the window size less fixed margins. For example, 700 by 500 gives
            // 660 wide and 500 - 88 - 60 = 352 high.
            _viewModel.CurrentScreenH = Height - 88 - 60;
            _viewModel.CurrentScreenW = Width - 40;
            SizeChanged += Window_SizeChanged;
            LocationChanged += Window_LocationChanged;
        }

        /// <summary>
        /// Adds one unselected ROI contour to Sketchpad for each layout in the list. Each contour
        /// is built from the layout's center, size and rotation and tagged with its ObjectId,
        /// PjLayoutID, description, contents type and image path.
        /// </summary>
        public void viewModel_InitPjLayoutViewRequest(object sender, ObservableCollection<PjLayoutViewModel> pjLayoutViewModelList)
        {
            if (pjLayoutViewModelList is null) return;

            #region 测试代码
            if (pjLayoutViewModelList.FirstOrDefault() != null) {
                for (int i = 0; i < pjLayoutViewModelList.Count; i++) {
                    VisualRotatedRectangleContourSim rotatedRectangleContour = new VisualRotatedRectangleContourSim(pjLayoutViewModelList[i].CenterPoint, pjLayoutViewModelList[i].Width, pjLayoutViewModelList[i].Height, pjLayoutViewModelList[i].RotateAngle);
                    rotatedRectangleContour.CType = ContourUtil.ContoursType.Roi;
                    rotatedRectangleContour.IsSelected = false;
                    rotatedRectangleContour.State = ContourUtil.ShapeState.None;
                    rotatedRectangleContour.SelectType = ContourUtil.RoiShapeSelectType.None;
                    rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);
                    rotatedRectangleContour.ObjectId = pjLayoutViewModelList[i].ObjectId;
                    // StepId uses PjLayoutNameHV unless it is the empty string, in which case
                    // PjLayoutName is used.
                    rotatedRectangleContour.StepId = pjLayoutViewModelList[i].PjLayoutNameHV != "" ? pjLayoutViewModelList[i].PjLayoutNameHV : pjLayoutViewModelList[i].PjLayoutName;
                    rotatedRectangleContour.Id = pjLayoutViewModelList[i].PjLayoutID;
                    rotatedRectangleContour.AppearanceSettingName = pjLayoutViewModelList[i].PjlayoutDescription;
                    rotatedRectangleContour.ScaleTransformType = pjLayoutViewModelList[i].ContentsType;
                    rotatedRectangleContour.imagePath = pjLayoutViewModelList[i].ImagePath;
                    Sketchpad.AddContour(rotatedRectangleContour);
                    rotatedRectangleContour.Draw(pjLayoutViewModelList[i].ContentsType);
                }
            }
            #endregion
        }

        /// <summary>
        /// Rebuilds SketchpadProjectorLayout from the list. Each layout gets a
        /// StackListViewItemViewModel with one row per slot of its PjlayoutDescriptionList. That
        /// model is wrapped in a landscape, portrait or simple rectangle, chosen from
        /// CommonGlobal.ShowModel and the contents orientation, and placed at the layout's Left and
        /// Top.
        /// </summary>
        public void viewModel_InitPjLayoutViewRequest_Rect(object sender, ObservableCollection<PjLayoutViewModel> pjLayoutViewModelList)
        {
            if (pjLayoutViewModelList is null) return;

            // The object named by _viewModel.ObjectId decides the path. A ContentsOutlineSimObject
            // becomes _viewModel.contents, and a ContentsOutlineObject stops here with the canvas
            // untouched. Anything else, including null, keeps the previous contents and goes on to
            // rebuild.
            BaseObject contentsObj = MasterDataManager.Default.GetObject(_viewModel.ObjectId);
            if (contentsObj is ContentsOutlineSimObject)
            {
                _viewModel.contents = contentsObj as ContentsOutlineSimObject;
            }
            else if (contentsObj is ContentsOutlineObject) {
                return;
            }
            
            if (SketchpadProjectorLayout.Children != null)
            {
                // Clearing first makes each call start from an empty canvas. The per-layout
                // removals below can then only hit earlier entries of the same list that share a
                // PjLayoutID.
                SketchpadProjectorLayout.Children.Clear();
            }

            #region 测试代码
            // FirstOrDefault is null both for an empty list and for a list whose first entry is
            // null. In either case no rectangle is added, but the canvas has already been cleared.
            if (pjLayoutViewModelList.FirstOrDefault() != null)
            {
                for (int i = 0; i < pjLayoutViewModelList.Count; i++)
                {
                    // Each entry is one slot. An empty entry means the slot is unassigned;
                    // otherwise the entry is a projector ObjId.
                    List<string> pjlayoutDescriptionList = pjLayoutViewModelList[i].PjlayoutDescriptionList;
                    StackListViewItemViewModel stackListViewItemViewModel = new StackListViewItemViewModel();
                    stackListViewItemViewModel.LayoutNameHV = pjLayoutViewModelList[i].PjLayoutNameHV;
                    if (CommonGlobal.ShowModel == ModelDefine.ShowModel1 || CommonGlobal.ShowModel == ModelDefine.ShowModel2) {
                        stackListViewItemViewModel.Items = new ObservableCollection<StackListViewItemModel>();
                        for (int k = 0; k < pjlayoutDescriptionList.Count(); k++)
                        {
                            if (string.IsNullOrEmpty(pjlayoutDescriptionList[k]))
                            {
                                // An unassigned slot shows "---" with an empty DeviceID, and its
                                // Up, Down and Delete commands still point at this rectangle's
                                // view model.
                                stackListViewItemViewModel.Items.Add(new StackListViewItemModel
                                {
                                    Index = k.ToString(),
                                    Text = "---",
                                    DeviceID = "",
                                    BtnUpCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnUpClick),
                                    BtnDownCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnDownClick),
                                    BtnDelCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnDelClick),
                                });
                            }
                            else
                            {
                                // If no projector has this ObjId, both ?. parts give null, which
                                // string.Concat treats as empty. The row then reads "[]" while
                                // DeviceID still holds the slot's ObjId.
                                ProjectorObject projectorObject = MasterDataManager.Default.ProjectorList.FirstOrDefault(x => x.ObjId == pjlayoutDescriptionList[k]);
                                stackListViewItemViewModel.Items.Add(new StackListViewItemModel
                                {
                                    Index = k.ToString(),
                                    Text = string.Concat("[", projectorObject?.ObjNumId.ToString("00"), "]", projectorObject?.ObjName),
                                    DeviceID = pjlayoutDescriptionList[k].ToString(),
                                    BtnUpCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnUpClick),
                                    BtnDownCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnDownClick),
                                    BtnDelCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnDelClick),
                                });
                            }
                        }
                        // The four orientation branches differ only in the orientation value and
                        // the rectangle class. If contents is null or its orientation is none of
                        // these four, the row model is built but no rectangle is added.
                        if (_viewModel.contents != null && _viewModel.contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Landscape16_9)
                        {
                            for (int r = 0; r < SketchpadProjectorLayout.Children.Count; r++)
                            {
                                // The cast expects every child to be a RectLayoutLandScape. Within
                                // one call, ShowModel and orientation pick the same class for
                                // every layout, and the canvas was cleared above, so the children
                                // added so far are all of that class.
                                RectLayoutLandScape tmpObj = (RectLayoutLandScape)SketchpadProjectorLayout.Children[r];
                                if (tmpObj.PjLayoutId == pjLayoutViewModelList[i].PjLayoutID)
                                {
                                    SketchpadProjectorLayout.Children.Remove(tmpObj);
                                }
                            }
                            stackListViewItemViewModel.OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.Landscape16_9;
                            RectLayoutLandScape tmpRectLayout = new RectLayoutLandScape(stackListViewItemViewModel);
                            tmpRectLayout.LayoutType = 2;
                            tmpRectLayout.Height = pjLayoutViewModelList[i].Height;
                            tmpRectLayout.Width = pjLayoutViewModelList[i].Width;
                            tmpRectLayout.PjLayoutId = pjLayoutViewModelList[i].PjLayoutID;
                            Canvas.SetTop(tmpRectLayout, pjLayoutViewModelList[i].Top);
                            Canvas.SetLeft(tmpRectLayout, pjLayoutViewModelList[i].Left);
                            SketchpadProjectorLayout.Children.Add(tmpRectLayout);
                        }
                        else if (_viewModel.contents != null && _viewModel.contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Landscape16_10)
                        {
                            for (int r = 0; r < SketchpadProjectorLayout.Children.Count; r++)
                            {
                                RectLayoutLandScape tmpObj = (RectLayoutLandScape)SketchpadProjectorLayout.Children[r];
                                if (tmpObj.PjLayoutId == pjLayoutViewModelList[i].PjLayoutID)
                                {
                                    SketchpadProjectorLayout.Children.Remove(tmpObj);
                                }
                            }
                            stackListViewItemViewModel.OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.Landscape16_10;
                            RectLayoutLandScape tmpRectLayout = new RectLayoutLandScape(stackListViewItemViewModel);
                            tmpRectLayout.LayoutType = 2;
                            tmpRectLayout.Height = pjLayoutViewModelList[i].Height;
                            tmpRectLayout.Width = pjLayoutViewModelList[i].Width;
                            tmpRectLayout.PjLayoutId = pjLayoutViewModelList[i].PjLayoutID;
                            Canvas.SetTop(tmpRectLayout, pjLayoutViewModelList[i].Top);
                            Canvas.SetLeft(tmpRectLayout, pjLayoutViewModelList[i].Left);
                            SketchpadProjectorLayout.Children.Add(tmpRectLayout);
                        }
                        else if (_viewModel.contents != null && _viewModel.contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait9_16)
                        {
                            for (int r = 0; r < SketchpadProjectorLayout.Children.Count; r++)
                            {
                                RectLayoutPortrait tmpObj = (RectLayoutPortrait)SketchpadProjectorLayout.Children[r];
                                if (tmpObj.PjLayoutId == pjLayoutViewModelList[i].PjLayoutID)
                                {
                                    SketchpadProjectorLayout.Children.Remove(tmpObj);
                                }
                            }
                            stackListViewItemViewModel.OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.Portrait9_16;
                            RectLayoutPortrait tmpRectLayout = new RectLayoutPortrait(stackListViewItemViewModel);
                            tmpRectLayout.LayoutType = 2;
                            tmpRectLayout.Height = pjLayoutViewModelList[i].Height;
                            tmpRectLayout.Width = pjLayoutViewModelList[i].Width;
                            tmpRectLayout.PjLayoutId = pjLayoutViewModelList[i].PjLayoutID;
                            Canvas.SetTop(tmpRectLayout, pjLayoutViewModelList[i].Top);
                            Canvas.SetLeft(tmpRectLayout, pjLayoutViewModelList[i].Left);
                            SketchpadProjectorLayout.Children.Add(tmpRectLayout);
                        }
                        else if (_viewModel.contents != null && _viewModel.contents.Sim_orientationModeSelectIndex == ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.Portrait10_16)
                        {
                            for (int r = 0; r < SketchpadProjectorLayout.Children.Count; r++)
                            {
                                RectLayoutPortrait tmpObj = (RectLayoutPortrait)SketchpadProjectorLayout.Children[r];
                                if (tmpObj.PjLayoutId == pjLayoutViewModelList[i].PjLayoutID)
                                {
                                    SketchpadProjectorLayout.Children.Remove(tmpObj);
                                }
                            }
                            stackListViewItemViewModel.OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.Portrait10_16;
                            RectLayoutPortrait tmpRectLayout = new RectLayoutPortrait(stackListViewItemViewModel);
                            tmpRectLayout.LayoutType = 2;
                            tmpRectLayout.Height = pjLayoutViewModelList[i].Height;
                            tmpRectLayout.Width = pjLayoutViewModelList[i].Width;
                            tmpRectLayout.PjLayoutId = pjLayoutViewModelList[i].PjLayoutID;
                            Canvas.SetTop(tmpRectLayout, pjLayoutViewModelList[i].Top);
                            Canvas.SetLeft(tmpRectLayout, pjLayoutViewModelList[i].Left);
                            SketchpadProjectorLayout.Children.Add(tmpRectLayout);
                        }
                    }
                    else if (CommonGlobal.ShowModel == ModelDefine.ShowModel3)
                    {
                        // ShowModel3 uses RectLayoutSimple whatever the orientation. Unlike the
                        // other modes, it also fills in the registered and total slot counts.
                        for (int r = 0; r < SketchpadProjectorLayout.Children.Count; r++)
                        {
                            RectLayoutSimple tmpObj = (RectLayoutSimple)SketchpadProjectorLayout.Children[r];
                            if (tmpObj.PjLayoutId == pjLayoutViewModelList[i].PjLayoutID)
                            {
                                SketchpadProjectorLayout.Children.Remove(tmpObj);
                            }
                        }
                        stackListViewItemViewModel.Items = new ObservableCollection<StackListViewItemModel>();
                        for (int k = 0; k < pjlayoutDescriptionList.Count(); k++)
                        {
                            if (string.IsNullOrEmpty(pjlayoutDescriptionList[k]))
                            {
                                stackListViewItemViewModel.Items.Add(new StackListViewItemModel
                                {
                                    Index = k.ToString(),
                                    Text = "---",
                                    DeviceID = "",
                                    BtnUpCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnUpClick),
                                    BtnDownCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnDownClick),
                                    BtnDelCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnDelClick),
                                });
                            }
                            else
                            {
                                ProjectorObject projectorObject = MasterDataManager.Default.ProjectorList.FirstOrDefault(x => x.ObjId == pjlayoutDescriptionList[k]);
                                stackListViewItemViewModel.Items.Add(new StackListViewItemModel
                                {
                                    Index = k.ToString(),
                                    Text = string.Concat("[", projectorObject?.ObjNumId.ToString("00"), "]", projectorObject?.ObjName),
                                    DeviceID = pjlayoutDescriptionList[k].ToString(),
                                    BtnUpCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnUpClick),
                                    BtnDownCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnDownClick),
                                    BtnDelCommand = new RelayCommand<string>(stackListViewItemViewModel.OnBtnDelClick),
                                });
                            }
                        }
                        stackListViewItemViewModel.OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.Portrait9_16;
                        RectLayoutSimple tmpRectLayout = new RectLayoutSimple(stackListViewItemViewModel);
                        tmpRectLayout.LayoutType = 2;
                        tmpRectLayout.Height = pjLayoutViewModelList[i].Height;
                        tmpRectLayout.Width = pjLayoutViewModelList[i].Width;
                        tmpRectLayout.PjLayoutId = pjLayoutViewModelList[i].PjLayoutID;
                        // Counts the non-empty slots and all slots. For example, ["P1", "", "P2"]
                        // gives RegPjLayoutNum 2 and AllPjLayoutNum 3.
                        stackListViewItemViewModel.RegPjLayoutNum = pjlayoutDescriptionList.Where(x => !string.IsNullOrEmpty(x)).ToList().Count();
                        stackListViewItemViewModel.AllPjLayoutNum = pjlayoutDescriptionList.Count();
                        Canvas.SetTop(tmpRectLayout, pjLayoutViewModelList[i].Top);
                        Canvas.SetLeft(tmpRectLayout, pjLayoutViewModelList[i].Left);
                        SketchpadProjectorLayout.Children.Add(tmpRectLayout);
                    }
                    // Called once per layout after its rows are complete, whichever branch ran.
                    // This includes a ShowModel other than the three handled here, where Items was
                    // not set.
                    stackListViewItemViewModel.UpdataUpOrDownState();
                }
            }
            #endregion
        }

        /// <summary>
        /// Builds a selected contour with the layout's geometry, ObjectId, PjLayoutID, name and
        /// description, converts it with ToShape, and hands that shape to Sketchpad.RemoveContour.
        /// Which canvas contour goes depends on how RemoveContour matches it.
        /// </summary>
        public void viewModel_DelPjLayoutViewRequest(object sender, PjLayoutViewModel pjLayoutViewModel)
        {
            #region 测试代码
            VisualRotatedRectangleContourSim rotatedRectangleContour = new VisualRotatedRectangleContourSim(pjLayoutViewModel.CenterPoint, pjLayoutViewModel.Width, pjLayoutViewModel.Height, pjLayoutViewModel.RotateAngle);
            rotatedRectangleContour.CType = ContourUtil.ContoursType.Roi;
            rotatedRectangleContour.IsSelected = true;
            rotatedRectangleContour.State = ContourUtil.ShapeState.None;
            rotatedRectangleContour.SelectType = ContourUtil.RoiShapeSelectType.None;
            rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);
            rotatedRectangleContour.ObjectId = pjLayoutViewModel.ObjectId;
            rotatedRectangleContour.StepId = pjLayoutViewModel.PjLayoutName;
            rotatedRectangleContour.Id = pjLayoutViewModel.PjLayoutID;
            rotatedRectangleContour.AppearanceSettingName = pjLayoutViewModel.PjlayoutDescription;

            VisualShape visualShape = rotatedRectangleContour.ToShape();
            Sketchpad.RemoveContour(visualShape);
            #endregion
        }

        public void viewModel_DelPjLayoutViewRequest_Rect(object sender, PjLayoutViewModel pjLayoutViewModel)
        {
            #region 测试代码
            VisualRotatedRectangleContour rotatedRectangleContour = new VisualRotatedRectangleContour(pjLayoutViewModel.CenterPoint, pjLayoutViewModel.Width, pjLayoutViewModel.Height, pjLayoutViewModel.RotateAngle);
            rotatedRectangleContour.CType = ContourUtil.ContoursType.Roi;
            rotatedRectangleContour.IsSelected = true;
            rotatedRectangleContour.State = ContourUtil.ShapeState.None;
            rotatedRectangleContour.SelectType = ContourUtil.RoiShapeSelectType.None;
            rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);
            rotatedRectangleContour.ObjectId = pjLayoutViewModel.ObjectId;
            rotatedRectangleContour.StepId = pjLayoutViewModel.PjLayoutName;
            rotatedRectangleContour.Id = pjLayoutViewModel.PjLayoutID;
            rotatedRectangleContour.AppearanceSettingName = pjLayoutViewModel.PjlayoutDescription;

            rotatedRectangleContour.ToShape();
            #endregion
        }

        /// <summary>
        /// ObjectId is set before setContents. viewModel_InitPjLayoutViewRequest_Rect and
        /// UpadataDivicesLock read this ObjectId to look up the object.
        /// </summary>
        public void viewModel_SetObjectID(string objectID)
        {
            _viewModel.ObjectId = objectID;
            _viewModel.setContents(objectID);
        }

        /// <summary>
        /// Adds the shape to Sketchpad and draws it, then copies its identity and geometry into
        /// _layoutViewModel and sends that as ContentsViewToModelSim. Point1 supplies Left and Top,
        /// and Point3 supplies Right and Bottom. The shape must be a
        /// VisualRotatedRectangleContourSim or the cast throws InvalidCastException.
        /// SetContentsModelToView reaches this method by sending TopVisualShapeSim, which this
        /// window receives itself.
        /// </summary>
        public void TopVisualShape(VisualShape visualShape) 
        {
            Sketchpad.AddContour(visualShape);
            VisualRotatedRectangleContourSim rotatedRectangleContour = (VisualRotatedRectangleContourSim)visualShape;            
            visualShape.Draw(rotatedRectangleContour.ScaleTransformType);
            _layoutViewModel.ObjectId = rotatedRectangleContour.ObjectId;
            _layoutViewModel.PjLayoutID = rotatedRectangleContour.Id;
            _layoutViewModel.PjLayoutName = rotatedRectangleContour.StepId.ToString();
            _layoutViewModel.PjlayoutDescription = rotatedRectangleContour.AppearanceSettingName;
            _layoutViewModel.ContentsType = rotatedRectangleContour.ScaleTransformType;
            _layoutViewModel.Width = rotatedRectangleContour.Width;
            _layoutViewModel.Height = rotatedRectangleContour.Height;
            _layoutViewModel.Left = rotatedRectangleContour.Point1.X;
            _layoutViewModel.Top = rotatedRectangleContour.Point1.Y;
            _layoutViewModel.Right = rotatedRectangleContour.Point3.X;
            _layoutViewModel.Bottom = rotatedRectangleContour.Point3.Y;
            _layoutViewModel.CenterPoint = rotatedRectangleContour.Center;
            _layoutViewModel.RotateAngle = rotatedRectangleContour.Angle;
            WeakReferenceMessenger.Default.Send<PjLayoutViewModel, string>(_layoutViewModel, MessageToken.ContentsViewToModelSim);
        }

        /// <summary>
        /// Asks Sketchpad for the base-contents contour of objectId. When one is returned,
        /// _layoutViewModel is filled from it, marked IsBaseContents and sent as
        /// ContentsViewToModelSim. A null result leaves the selection as it was.
        /// </summary>
        private void TopVisualShapeBaseContents(string objectId)
        {
            VisualShape visualShape = Sketchpad.AddBaseContentsContour(objectId);
            if (visualShape != null)
            {
                VisualRotatedRectangleContourSim rotatedRectangleContour = (VisualRotatedRectangleContourSim)visualShape;                
                _layoutViewModel.ObjectId = rotatedRectangleContour.ObjectId;                
                _layoutViewModel.PjLayoutID = rotatedRectangleContour.Id;
                _layoutViewModel.PjLayoutName = rotatedRectangleContour.StepId.ToString();
                _layoutViewModel.PjlayoutDescription = rotatedRectangleContour.AppearanceSettingName;
                _layoutViewModel.Width = rotatedRectangleContour.Width;
                _layoutViewModel.Height = rotatedRectangleContour.Height;
                _layoutViewModel.Left = rotatedRectangleContour.Point1.X;
                _layoutViewModel.Top = rotatedRectangleContour.Point1.Y;
                _layoutViewModel.Right = rotatedRectangleContour.Point3.X;
                _layoutViewModel.Bottom = rotatedRectangleContour.Point3.Y;
                _layoutViewModel.CenterPoint = rotatedRectangleContour.Center;
                _layoutViewModel.RotateAngle = rotatedRectangleContour.Angle;
                _layoutViewModel.ImagePath = rotatedRectangleContour.imagePath;
                _layoutViewModel.IsBaseContents = true;
                _layoutViewModel.ContentsType = rotatedRectangleContour.ScaleTransformType;
                WeakReferenceMessenger.Default.Send<PjLayoutViewModel, string>(_layoutViewModel, MessageToken.ContentsViewToModelSim);
            }
        }

        /// <summary>
        /// Calls AddPjLayoutContour for every contour with a non-empty StepId except the requested
        /// one, and then for the requested one, so that one is handled last. Before the selection
        /// is overwritten, its previous state is cloned into _oldLayoutViewModel as the before
        /// state for undo. When the requested ID yields no contour, neither the snapshot nor the
        /// selection changes.
        /// </summary>
        private void TopVisualShapePjLayout(string PjLayoutId) {
            List<VisualShape> visualShapeAll = Sketchpad.GetAllContour().FindAll(x => !string.IsNullOrEmpty(x.StepId));
            foreach (var visualShape in visualShapeAll)
            {
                if (!visualShape.Id.Equals(PjLayoutId))
                {
                    Sketchpad.AddPjLayoutContour(visualShape.Id);
                }
            }
            VisualShape selectvisualShape = Sketchpad.AddPjLayoutContour(PjLayoutId);
            if (selectvisualShape != null)
            {
                _oldLayoutViewModel = _layoutViewModel.Clone();
                VisualRotatedRectangleContourSim rotatedRectangleContour = (VisualRotatedRectangleContourSim)selectvisualShape;
                _layoutViewModel.ObjectId = rotatedRectangleContour.ObjectId;
                _layoutViewModel.PjLayoutID = rotatedRectangleContour.Id;
                _layoutViewModel.PjLayoutName = rotatedRectangleContour.StepId.ToString();
                _layoutViewModel.PjlayoutDescription = rotatedRectangleContour.AppearanceSettingName;
                _layoutViewModel.Width = rotatedRectangleContour.Width;
                _layoutViewModel.Height = rotatedRectangleContour.Height;
                _layoutViewModel.Left = rotatedRectangleContour.Point1.X;
                _layoutViewModel.Top = rotatedRectangleContour.Point1.Y;
                _layoutViewModel.Right = rotatedRectangleContour.Point3.X;
                _layoutViewModel.Bottom = rotatedRectangleContour.Point3.Y;
                _layoutViewModel.CenterPoint = rotatedRectangleContour.Center;
                _layoutViewModel.RotateAngle = rotatedRectangleContour.Angle;
                _layoutViewModel.IsAngleChange = false;
                WeakReferenceMessenger.Default.Send<PjLayoutViewModel, string>(_layoutViewModel, MessageToken.ContentsViewToModelSim);
            }
        }

        /// <summary>
        /// Deletes the first contour whose Id equals the given PjLayoutID. With no match, nothing
        /// is deleted.
        /// </summary>
        private void DeleteBaseContent(string pjLayoutId) {
            VisualShape visualShape = Sketchpad.GetAllContour().FirstOrDefault(x => x.Id.Equals(pjLayoutId));
            if (visualShape != null) {
                Sketchpad.DeleteContour(visualShape);
            }
        }

        /// <summary>
        /// Deletes every contour on Sketchpad, whatever ID the message carried. Walking from the
        /// last index down keeps each index valid whether GetAllContour returns the live list or a
        /// copy.
        /// </summary>
        private void DeleteAllPjLayout(string pjLayoutId) {
            List<VisualShape> visualShapeAll = Sketchpad.GetAllContour();
            if (visualShapeAll != null) {
                for (int i = visualShapeAll.Count() - 1; i >= 0; i--)
                {
                    Sketchpad.DeleteContour(visualShapeAll[i]);
                }
            }
        }

        /// <summary>
        /// Returns the midpoint of a segment of the given length that starts at (left, top) and
        /// runs at angleInDegrees. Y is subtracted because WPF's y axis points down, so positive
        /// angles go up on screen. For example, left 0, top 0, length 10 and angle 90 give an end
        /// point of about (0, -10) and a center of about (0, -5).
        /// </summary>
        public Point CalculateCenter(double left, double top, double length, double angleInDegrees)
        {
            // 将角度转换为弧度
            double angleInRadians = angleInDegrees * (Math.PI / 180.0);

            // 计算另一个点的坐标
            double x2 = left + length * Math.Cos(angleInRadians);
            double y2 = top - length * Math.Sin(angleInRadians);

            // 计算中心点的坐标
            double centerX = (left + x2) / 2;
            double centerY = (top + y2) / 2;

            return new Point(centerX, centerY);
        }

        /// <summary>
        /// Forms the top-left and bottom-right corners of an unrotated box around _center; for
        /// example, center (100, 50), width 40 and height 20 give (80, 40) and (120, 60). It passes
        /// each corner to ContourUtil.GetNewPoint with the angle and returns the midpoint of newlp
        /// and newrp.
        /// </summary>
        public Point getCenterPoint(Point _center, double _width, double _height, double _angle) {
            // 传入的宽高为形状原始宽高，这里要考虑缩放线宽
            double len = ContourUtil.Thickness / ContourUtil.THICKNESS;
            var newlp = new Point(_center.X - _width / 2, _center.Y - _height / 2);
            var newrp = new Point(_center.X + _width / 2, _center.Y + _height / 2);
            ContourUtil.GetNewPoint(_angle, _center, newlp);
            ContourUtil.GetNewPoint(_angle, _center, newrp);
            return new Point((newlp.X + newrp.X) / 2.0, (newlp.Y + newrp.Y) / 2.0);
        }

        /// <summary>
        /// Replaces a contour on Sketchpad with one built from an incoming model. Two cases go
        /// ahead: a base-contents model whose PjLayoutID matches a selection with no PjLayoutName,
        /// or a non-base model while the selection has a PjLayoutName; any other case returns with
        /// nothing changed. Geometry, rotation, image path and contents type come from the incoming
        /// model, and ObjectId, name, description and ID come from _layoutViewModel. The new
        /// contour is re-sent as TopVisualShapeSim, replaces the PjLayouts entry with the same ID,
        /// and is uploaded when IsUpload is set.
        /// </summary>
        private void SetContentsModelToView(PjLayoutViewModel pjLayoutViewModel)
        {

            if (this._layoutViewModel != null)
            {
                if (pjLayoutViewModel.IsBaseContents && string.IsNullOrEmpty(this._layoutViewModel.PjLayoutName) && this._layoutViewModel.PjLayoutID.Equals(pjLayoutViewModel.PjLayoutID))
                {
                    // The old contour's ID, name and description are copied into the incoming
                    // model before the contour is removed, so the PjLayouts entry added below
                    // keeps them. If no contour has this ID, the base-contents path still builds
                    // and adds a new one.
                    if (this.Sketchpad.GetContourByID(pjLayoutViewModel.PjLayoutID) is VisualRotatedRectangleContourSim rotatedRectangleOld)
                    {
                        pjLayoutViewModel.PjLayoutID = rotatedRectangleOld.Id;
                        pjLayoutViewModel.PjLayoutName = rotatedRectangleOld.StepId;
                        pjLayoutViewModel.PjlayoutDescription = rotatedRectangleOld.AppearanceSettingName;
                        this.Sketchpad.RemoveContour(rotatedRectangleOld);
                    }

                    rotatedRectangleContour = new VisualRotatedRectangleContourSim(pjLayoutViewModel.CenterPoint, pjLayoutViewModel.Width, pjLayoutViewModel.Height, pjLayoutViewModel.RotateAngle);
                    rotatedRectangleContour.CType = ContourUtil.ContoursType.Roi;
                    rotatedRectangleContour.IsSelected = true;
                    rotatedRectangleContour.State = ContourUtil.ShapeState.None;
                    rotatedRectangleContour.SelectType = ContourUtil.RoiShapeSelectType.None;
                    rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);
                    rotatedRectangleContour.ObjectId = this._layoutViewModel.ObjectId;
                    rotatedRectangleContour.StepId = this._layoutViewModel.PjLayoutName;
                    rotatedRectangleContour.AppearanceSettingName = this._layoutViewModel.PjlayoutDescription;
                    rotatedRectangleContour.Id = this._layoutViewModel.PjLayoutID;
                    rotatedRectangleContour.RoiColor = System.Windows.Media.Color.FromRgb(0, 0xbe, 0xfb);
                    rotatedRectangleContour.RotateAngle = pjLayoutViewModel.RotateAngle;
                    rotatedRectangleContour.imagePath = pjLayoutViewModel.ImagePath;
                    rotatedRectangleContour.ScaleTransformType = pjLayoutViewModel.ContentsType;
                    rotatedRectangleContour.ToShape();
                    this.Sketchpad.AddContour(rotatedRectangleContour);
                    rotatedRectangleContour.Draw(rotatedRectangleContour.ScaleTransformType);
                    WeakReferenceMessenger.Default.Send<VisualShape, string>(rotatedRectangleContour, MessageToken.TopVisualShapeSim);
                    // 更新数据    
                    var oldmodel = this._viewModel.PjLayouts.FirstOrDefault(x => x.PjLayoutID == pjLayoutViewModel.PjLayoutID);
                    if (oldmodel != null)
                    {
                        this._viewModel.PjLayouts.Remove(oldmodel);
                    }
                    this._viewModel.PjLayouts.Add(pjLayoutViewModel);
                    if (pjLayoutViewModel.IsUpload)
                    {
                        ContourUtil.UploadVTSim(rotatedRectangleContour);
                    }
                }
                else if (!pjLayoutViewModel.IsBaseContents && !string.IsNullOrEmpty(this._layoutViewModel.PjLayoutName))
                {
                    // Here the contour is looked up by the selection's PjLayoutID rather than the
                    // incoming one. If none exists, the method returns before anything is removed
                    // or added.
                    if (this.Sketchpad.GetContourByID(this._layoutViewModel.PjLayoutID) is VisualRotatedRectangleContourSim rotatedRectangleOld)
                    {
                        pjLayoutViewModel.PjLayoutID = rotatedRectangleOld.Id;
                        pjLayoutViewModel.PjLayoutName = rotatedRectangleOld.StepId;
                        pjLayoutViewModel.PjlayoutDescription = rotatedRectangleOld.AppearanceSettingName;

                        this.Sketchpad.RemoveContour(rotatedRectangleOld);
                    }
                    else
                    {
                        return;
                    }

                    rotatedRectangleContour = new VisualRotatedRectangleContourSim(pjLayoutViewModel.CenterPoint, pjLayoutViewModel.Width, pjLayoutViewModel.Height, pjLayoutViewModel.RotateAngle);
                    rotatedRectangleContour.CType = ContourUtil.ContoursType.Roi;
                    rotatedRectangleContour.IsSelected = true;
                    rotatedRectangleContour.State = ContourUtil.ShapeState.None;
                    rotatedRectangleContour.SelectType = ContourUtil.RoiShapeSelectType.None;
                    rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);
                    rotatedRectangleContour.ObjectId = this._layoutViewModel.ObjectId;
                    rotatedRectangleContour.StepId = this._layoutViewModel.PjLayoutName;
                    rotatedRectangleContour.AppearanceSettingName = this._layoutViewModel.PjlayoutDescription;
                    rotatedRectangleContour.Id = this._layoutViewModel.PjLayoutID;
                    rotatedRectangleContour.RoiColor = System.Windows.Media.Color.FromRgb(0, 0xbe, 0xfb);
                    rotatedRectangleContour.RotateAngle = pjLayoutViewModel.RotateAngle;
                    rotatedRectangleContour.imagePath = pjLayoutViewModel.ImagePath;
                    rotatedRectangleContour.ScaleTransformType = pjLayoutViewModel.ContentsType;

                    rotatedRectangleContour.ToShape();
                    this.Sketchpad.AddContour(rotatedRectangleContour);
                    rotatedRectangleContour.Draw(rotatedRectangleContour.ScaleTransformType);
                    WeakReferenceMessenger.Default.Send<VisualShape, string>(rotatedRectangleContour, MessageToken.TopVisualShapeSim);
                    // 更新数据  
                    var oldmodel = this._viewModel.PjLayouts.FirstOrDefault(x => x.PjLayoutID == pjLayoutViewModel.PjLayoutID);
                    if (oldmodel != null)
                    {
                        this._viewModel.PjLayouts.Remove(oldmodel);
                    }
                    this._viewModel.PjLayouts.Add(pjLayoutViewModel);
                    if (pjLayoutViewModel.IsUpload)
                    {
                        ContourUtil.UploadVTSim(rotatedRectangleContour);
                    }
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 放大
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // The zoom-in button raises Scale by 0.01, and the zoom-out button lowers it. The
            // result is clamped to the range 0.03 to 10.
            this._viewModel.Scale = Math.Max(0.03, Math.Min(10, this._viewModel.Scale + 0.01));
        }
        /// <summary>
        /// 缩小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // For example, Scale 0.035 steps to 0.025 and is raised to the 0.03 floor, and from 10
            // one step gives 9.99.
            this._viewModel.Scale = Math.Max(0.03, Math.Min(10, this._viewModel.Scale - 0.01));
        }

        /// <summary>
        /// Keeps the content point at the viewport center fixed across a zoom. Take a viewport 800
        /// wide, LastScale 1, Scale 2 and offset 100: moveHoriValue = (400 - 200) * 2 = 400, and
        /// the new offset is 100 / 1 * 2 + 400 = 600. The center point is (100 + 400) / 1 = 500
        /// before and (600 + 400) / 2 = 500 after.
        /// </summary>
        private void PanelScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // IsScrollChanged makes this a one-shot correction. It is cleared below, so the
            // ScrollChanged events raised by the ScrollTo calls themselves do not shift the offset
            // again.
            if (_viewModel.IsScrollChanged)
            {
                var lastScale = _viewModel.LastScale;
                var currentScale = _viewModel.Scale;

                var containerWidth = PanelScrollViewer.ActualWidth;
                var containerHeight = PanelScrollViewer.ActualHeight;

                var lastMiddleHoriPosition = containerWidth / 2 / lastScale;   //缩放前容器内容𠈌h度除以缩放背景 得出水平滚动原本位置
                var currentMiddleHoriPosition = containerWidth / 2 / currentScale; //缩放后容器内容𠈌h度除以缩放背景 得出水平滚动现在位置

                var moveHoriValue = (lastMiddleHoriPosition - currentMiddleHoriPosition) * currentScale;

                var lastMiddleVertPosition = containerHeight / 2 / lastScale;
                var currentMiddleVertPosition = containerHeight / 2 / currentScale;

                var moveVertValue = (lastMiddleVertPosition - currentMiddleVertPosition) * currentScale;

                double horiScrlValue = (PanelScrollViewer.ContentHorizontalOffset / lastScale * currentScale) + moveHoriValue;  //   当前的滚动条position乘以缩放的本例看得出移动前的滚动条位置，在加上移动偏移的值，得出移动后滚动条的position.

                double vertScroValue = (PanelScrollViewer.ContentVerticalOffset / lastScale * currentScale) + moveVertValue;

                // When the previous scale rounds to 0.031, the view is reset to the top-left
                // corner instead of being recentered.
                if (Math.Round(lastScale, 3) == 0.031)
                {
                    PanelScrollViewer.ScrollToHorizontalOffset(0);
                    PanelScrollViewer.ScrollToVerticalOffset(0);
                }
                else
                {
                    PanelScrollViewer.ScrollToHorizontalOffset(horiScrlValue);
                    PanelScrollViewer.ScrollToVerticalOffset(vertScroValue);
                }
                _viewModel.IsScrollChanged = false;
            }
        }

        /// <summary>
        /// With either Shift key held, the wheel scrolls sideways by Delta / 5 in integer division.
        /// One notch of 120 moves the view 24 toward the left, and -120 moves it 24 toward the
        /// right. The event is not marked handled.
        /// </summary>
        private void Sketchpad_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                var value = e.Delta / 5;
                var horiValue = this.PanelScrollViewer.HorizontalOffset - value;
                this.PanelScrollViewer.ScrollToHorizontalOffset(horiValue); // 左右移动
                this.PanelScrollViewer.ScrollToVerticalOffset(this.PanelScrollViewer.VerticalOffset);   // 上下移动
            }
        }

        /// <summary>
        /// 控件加载时添加
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Each registration here has a matching Unregister in UiPage_Unloaded. The messenger
            // rejects a second registration for the same recipient, message type and token, so
            // Loaded must not run again for this window without an Unloaded in between.
            WeakReferenceMessenger.Default.Register<PjLayoutViewModel, string>(this, MessageToken.ContentsModelToViewSim, (o, m) =>
            {
                this.SetContentsModelToView(m);
            });

            WeakReferenceMessenger.Default.Register<VisualShape, string>(this, MessageToken.TopVisualShapeSim, (o, m) =>
            {
                this.TopVisualShape(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.TopVisualShapeBaseContentsSim, (o, m) =>
            {
                this.TopVisualShapeBaseContents(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.TopVisualShapePjLayoutSim, (o, m) =>
            {
                this.TopVisualShapePjLayout(m);
            });

            WeakReferenceMessenger.Default.Register<List<PjLayout>, string>(this, MessageToken.DeleteAllContourSim, (o, m) =>
            {
                foreach (var item in m)
                {
                    // Each PjLayout's ObjId is handed to RemoveContour in list order.
                    this.Sketchpad.RemoveContour(item.ObjId);
                }
            });

            #region pjlayout矩形窗的操作
            // 机器上移动
            WeakReferenceMessenger.Default.Register<DeviceInfoItem, string>(this, MessageToken.ProjectorMoveUpPjlayoutRect, (o, m) =>
            {
                this.MovePjlayoutItemUp(m);
            });

            // 机器下移动
            WeakReferenceMessenger.Default.Register<DeviceInfoItem, string>(this, MessageToken.ProjectorMoveDownPjlayoutRect, (o, m) =>
            {
                this.MovePjlayoutItemDown(m);
            });

            // 取消设置机器
            WeakReferenceMessenger.Default.Register<DeviceInfoItem, string>(this, MessageToken.ProjectorPjlayoutItemUnregister, (o, m) =>
            {
                this.PjlayoutItemUnregister(m);
            });
            #endregion

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) =>
            {
                // The string payload is not read; the message only triggers a fresh read of the
                // lock state.
                this.UpadataDivicesLock();
            });
        }

        /// <summary>
        /// Prepares the window to show the page of objectType for objectId and returns whether it
        /// may open. With replaceObj set and the same objectId already shown, it returns true at
        /// once. An objectType missing from PageDictionary.PageTypeMapping returns false. Otherwise
        /// it sends the auto-adjust messages, recomputes geometry, records objectId in ShowDeviceId
        /// and clears or refreshes the center page.
        /// </summary>
        public bool NavigateRequestPage(string objectType ,string objectId,bool replaceObj=true)
        {
            bool isOpen = true;
            bool canClose = true;
            BasePage oldPage = null;
            BasePageViewModel oldPageVM = null;
            if (replaceObj)
            {
                if (objectId == _viewModel.ShowDeviceId)
                {
                    return isOpen;
                }
            }
            if (oldPage != null)
            {
                canClose = oldPage.CheckCanbeClose();
            }
            if (canClose && oldPageVM != null)
            {
                canClose = oldPageVM.CheckCanbeClose();
            }

            if (!canClose)
            {
                isOpen = false;
                return isOpen;
            }
            if (!PageDictionary.PageTypeMapping.ContainsKey(objectType))
            {
                return false;
            }

            Type objType = PageDictionary.PageTypeMapping[objectType];

            // Going to ContentsAutoAdjustPanel, then to a device panel, then to another device
            // panel sends AutoAdjustStart, then AutoAdjustEnd, then nothing, because
            // isAutoAdjustStart is cleared after the end message.
            if (objType == typeof(ContentsAutoAdjustPanel))
            {
                //开始自动
                isAutoAdjustStart = true;
                WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.AutoAdjustStart);
            }
            else
            {
                if (isAutoAdjustStart)
                {
                    //自动完成
                    WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.AutoAdjustEnd);
                }
                isAutoAdjustStart = false;
            }
            if (objType == typeof(ContentsDeviceRightPanel) || objType == typeof(FMPRootPanel) || objType == typeof(ContentsAutoAdjustPanel) || objType == typeof(CameraSettings))
            {
                isContentsDeviceRightPanel = true;
            }
            else
            {
                isContentsDeviceRightPanel = false;
            }
            UpdateSubWinSizeAndPos();
            // ShowDeviceId is what the early return at the top compares against, so a later
            // request for the same objectId with replaceObj set returns at once.
            _viewModel.ShowDeviceId = objectId;
            if (oldPage == null || oldPage.GetType() != objType)
            {
                EmptyCenterPage();
            }
            else//设备信息刷新
            {
                oldPage.UpdateShowData();
                if (oldPageVM != null)
                {
                    oldPageVM.UpdateShowData(objectId);
                }                
            }
            return isOpen;
        }

        /// <summary>
        /// Clears the main frame of the GeomtryPage service. A CameraSettingsGraph in the frame has
        /// StopLive called before the frame is emptied. A missing service or an empty frame leaves
        /// nothing to do.
        /// </summary>
        private void EmptyCenterPage()
        {
            var geometry = App.GetService<GeomtryPage>();
            if (geometry == null)
            {
                return;
            }
            var basePage = geometry.mainFrame.Content;
            if (basePage is CameraSettingsGraph)
            {
                var tmp = basePage as CameraSettingsGraph;
                tmp?.StopLive();
            }
            //清空所有page
            if (basePage != null)
            {
                geometry.mainFrame.Content = null;
            }

        }

        private void m_Canvas_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private Point mouseOffset;

        /// <summary>
        /// Position of the last left press, relative to this window. Moving away from it with the
        /// button held starts a window drag.
        /// </summary>
        private Point _pressedPosition ;

        /// <summary>
        /// Set when a drag starts, so that the following left-button release can be marked handled.
        /// </summary>
        private bool _isDragMoved;
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedPosition = e.GetPosition(this);
        }

        /// <summary>
        /// DragMove needs the left button down, which the check makes sure of. It runs a modal move
        /// loop until the button is released, so one press moves the window once.
        /// </summary>
        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed && _pressedPosition != e.GetPosition(this))
            {
                _isDragMoved = true;
                DragMove();
            }
        }

        /// <summary>
        /// Marking the release handled keeps the click that ended a drag from reaching the controls
        /// under the pointer. The flag is reset for the next press.
        /// </summary>
        private void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragMoved)
            {
                _isDragMoved = false;
                e.Handled = true;
            }
        }
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            var mouseButtons = e.LeftButton;
        }
        /// <summary>
        /// Saves the new size for UpdateSubWinSizeAndPos and shifts the canvas area by the same
        /// change. The first layout, where the previous size is 0, only saves the size. For
        /// example, widening from 700 to 800 adds 100 to CurrentScreenW.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CommonGlobal.windowHeight = this.Height;
            CommonGlobal.windowWidth = this.Width;

            if (e.PreviousSize.Width > 0)
            {
                if (e.PreviousSize.Height > 0)
                {
                    double deltaWidth = e.NewSize.Width - e.PreviousSize.Width;
                    double deltaHeight = e.NewSize.Height - e.PreviousSize.Height;

                    _viewModel.CurrentScreenW = _viewModel.CurrentScreenW + deltaWidth;
                    _viewModel.CurrentScreenH = _viewModel.CurrentScreenH + deltaHeight;
                }
            }

        }
        /// <summary>
        /// Saves the position so that UpdateSubWinSizeAndPos can restore it when the window is
        /// shown again.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            CommonGlobal.windowTop = Top ;
            CommonGlobal.windowLeft = Left ;
        }

        /// <summary>
        /// Capturing the mouse to the window and releasing it at once takes capture away from
        /// whatever element held it, leaving no element with capture.
        /// </summary>
        private void TitleBar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.CaptureMouse();
                this.ReleaseMouseCapture();
            }
        }

        private void OnUndoBtnClick(object sender, RoutedEventArgs e)
        {
            UndoUtils.Undo();
        }
        private void OnRedoBtnClick(object sender, RoutedEventArgs e)
        {
            UndoUtils.Redo();
        }

        /// <summary>
        /// 控件卸载、撤销订阅信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UiPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the nine registrations made in UiPage_Loaded, one per type and token. The
            // three made in the constructor stay in place.
            WeakReferenceMessenger.Default.Unregister<PjLayoutViewModel, string>(this, MessageToken.ContentsModelToViewSim);
            WeakReferenceMessenger.Default.Unregister<VisualShape, string>(this, MessageToken.TopVisualShapeSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.TopVisualShapeBaseContentsSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.TopVisualShapePjLayoutSim);
            WeakReferenceMessenger.Default.Unregister<List<PjLayout>, string>(this, MessageToken.DeleteAllContourSim);
            WeakReferenceMessenger.Default.Unregister<DeviceInfoItem, string>(this, MessageToken.ProjectorMoveUpPjlayoutRect);
            WeakReferenceMessenger.Default.Unregister<DeviceInfoItem, string>(this, MessageToken.ProjectorMoveDownPjlayoutRect);
            WeakReferenceMessenger.Default.Unregister<DeviceInfoItem, string>(this, MessageToken.ProjectorPjlayoutItemUnregister);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
        }

        /// <summary>
        /// 更新锁定状态
        /// </summary>
        public void UpadataDivicesLock()
        {
            // Shows LockGrid when the object named by _viewModel.ObjectId is locked and collapses
            // it when not. If the ID finds no object, the overlay keeps its current state.
            var dev = MasterDataManager.Default.GetObject(_viewModel.ObjectId);
            if (dev == null)
            {
                return;
            }
            switch (dev.Lock)
            {
                case true:
                    LockGrid.Visibility = Visibility.Visible;
                    break;
                case false:
                    LockGrid.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Set by a left press that lands on a VisualRotatedRectangleContourSim, and read on
        /// release to decide whether to check for a move to undo.
        /// </summary>
        bool isPjLayout = false;
        /// <summary>
        /// On a press that hits a layout contour, sends [old, current] as ViewContentsDataToUndo
        /// when the selection's ID or any edge differs from the _oldLayoutViewModel snapshot. It
        /// then refreshes the snapshot from the current selection if the selected ID changed. For
        /// example, the same ID with Left 10 in the snapshot and 30 now sends one undo pair. A null
        /// ID in either snapshot throws, is logged, and skips the rest of that check.
        /// </summary>
        private void Sketchpad_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isPjLayout = false;
            Point point = e.GetPosition(this);
            // The hit test runs in window coordinates at the press point, so the topmost visual
            // under the pointer decides. A press on nothing returns before the list selections
            // below are cleared.
            HitTestResult hitTestResults = VisualTreeHelper.HitTest(this, point);
            if (hitTestResults == null)
            {
                return;
            }
            else
            {
                VisualShape visualShape = hitTestResults.VisualHit as VisualShape;
                if (visualShape is VisualRotatedRectangleContourSim)
                {
                    isPjLayout = true;
                }
            }

            if (isPjLayout)
            {
                // The pre-press snapshot is kept in oldPjLayoutViewModelTempPre, so the ID
                // comparison below is made against the state before _oldLayoutViewModel is
                // reassigned.
                oldPjLayoutViewModelTempPre = _oldLayoutViewModel.Clone();
                try
                {
                    if (_oldLayoutViewModel.PjLayoutID != null)
                    {
                        if (!_oldLayoutViewModel.PjLayoutID.Equals(_layoutViewModel.PjLayoutID) || _oldLayoutViewModel.Top != _layoutViewModel.Top || _oldLayoutViewModel.Left != _layoutViewModel.Left || _oldLayoutViewModel.Right != _layoutViewModel.Right || _oldLayoutViewModel.Bottom != _layoutViewModel.Bottom)
                        {
                            List<PjLayoutViewModel> oldAndNewContentsList = new List<PjLayoutViewModel>() { _oldLayoutViewModel, _layoutViewModel };
                            WeakReferenceMessenger.Default.Send<List<PjLayoutViewModel>, string>(oldAndNewContentsList, MessageToken.ViewContentsDataToUndo);
                        }

                        if (oldPjLayoutViewModelTempPre.PjLayoutID != null)
                        {
                            if (!oldPjLayoutViewModelTempPre.PjLayoutID.Equals(_layoutViewModel.PjLayoutID))
                            {
                                _oldLayoutViewModel = _layoutViewModel.Clone();
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException("CenterFloatingWindow.xaml.cs Sketchpad_MouseLeftButtonDown oldPjLayoutViewModelTempPre.PjLayoutID is null");
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("CenterFloatingWindow.xaml.cs Sketchpad_MouseLeftButtonDown _oldLayoutViewModel.PjLayoutID is null");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }

            //将之前的pjlayout取消select
            var rectLayoutLandScapes = LorviZa.Utilities.Utilities.FindVisualChildren<RectLayoutLandScape>(this);
            foreach (var child in rectLayoutLandScapes)
            {
                if (child.selectedListView != null)
                {
                    child.isSet = false;
                    child.selectedListView.SelectedItem = null;
                    child.isSet = true;
                }
            }

            var rectLayoutPortraits = LorviZa.Utilities.Utilities.FindVisualChildren<RectLayoutPortrait>(this);
            foreach (var child in rectLayoutPortraits)
            {
                if (child.selectedListView != null)
                {
                    child.isSet = false;
                    child.selectedListView.SelectedItem = null;
                    child.isSet = true;
                }
            }
        }

        /// <summary>
        /// The contour most recently built by SetContentsModelToView.
        /// </summary>
        private VisualRotatedRectangleContourSim rotatedRectangleContour ;
        #region pjlayout底图动作执行
        /// <summary>
        /// Copy of _oldLayoutViewModel taken on a press over a layout contour; the release sets it
        /// back to null.
        /// </summary>
        private PjLayoutViewModel oldPjLayoutViewModelTempPre = null;
        #endregion
        /// <summary>
        /// After a press on a layout contour, sends [old, current] as ViewContentsDataToUndo when
        /// the same layout is still selected but any of Top, Left, Right or Bottom differs from the
        /// snapshot, which records a move or resize. A changed selected ID sends nothing here,
        /// since the press already sends a pair for that case.
        /// </summary>
        private void Sketchpad_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isPjLayout)
            {
                try
                {
                    if (_oldLayoutViewModel.PjLayoutID != null)
                    {
                        if (_oldLayoutViewModel.PjLayoutID.Equals(_layoutViewModel.PjLayoutID) && (_oldLayoutViewModel.Top != _layoutViewModel.Top || _oldLayoutViewModel.Left != _layoutViewModel.Left || _oldLayoutViewModel.Right != _layoutViewModel.Right || _oldLayoutViewModel.Bottom != _layoutViewModel.Bottom))
                        {
                            List<PjLayoutViewModel> oldAndNewContentsList = new List<PjLayoutViewModel>() { _oldLayoutViewModel, _layoutViewModel };
                            WeakReferenceMessenger.Default.Send<List<PjLayoutViewModel>, string>(oldAndNewContentsList, MessageToken.ViewContentsDataToUndo);
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("CenterFloatingWindow.xaml.cs Sketchpad_MouseLeftButtonUp _oldLayoutViewModel.PjLayoutID is null");
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
                oldPjLayoutViewModelTempPre = null;
            }
        }
    }
}
