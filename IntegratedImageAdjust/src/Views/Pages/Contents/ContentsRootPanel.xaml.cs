/*
 * Hosts a zoomable, scrollable canvas (Sketchpad) of rotated rectangle contours for projector
 * layouts and base contents. A second layer (SketchpadProjectorLayout) holds list panels that show
 * each layout's device slots. View model events build and remove the contours and panels, and
 * WeakReferenceMessenger messages drive selection, model-to-view geometry updates, slot moves and
 * removals, deletion and edge-blending undo. The shared field _layoutViewModel holds the selected
 * layout's geometry and is sent on ContentsViewToModel; the mouse handlers compare it with the
 * baseline _oldLayoutViewModel to push undo pairs. Handlers registered on Loaded are removed on
 * Unloaded, and the two constructor registrations are released only through
 * UnregisterAllRootPanel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using static LorviZa.Utilities.Utilities;
using static LorviZa.Utilities.ContourUtil;
using System.Windows.Resources;
using System.Drawing;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using IIAController.Controller;
using ContentsOutlineObject = LorviZa.Model.ContentsOutlineObject;
using LorviZa.Views.Pages;
using System.Media;
using Wpf.Ui.Controls;
using LorviZa.ViewModels;

namespace LorviZa.Views.Pages.Contents {
    /// <summary>
    /// RootPanel.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class ContentsRootPanel : BasePage {
        /// <summary>
        /// The page's view model. The constructor creates it and sets it as DataContext. The zoom
        /// scale, the scroll flag, the screen size and the layout list all live on it, and the page
        /// subscribes to its layout events.
        /// </summary>
        private ContentsRootPanelViewModel _viewModel = null!;



        /// <summary>
        /// IIAMainWindow
        /// </summary>
        private readonly IIAMainWindow _mainWindow;

        //ProjectorLayoutChanged
        private PjLayoutViewModel _layoutViewModel = new PjLayoutViewModel();
        /// <summary>
        /// The baseline compared with _layoutViewModel, the shared current-selection object that
        /// the TopVisualShape methods overwrite and send. This field is only ever replaced by a
        /// Clone of the current selection, never assigned the same reference, so later in-place
        /// edits to the current selection do not change the baseline.
        /// </summary>
        private PjLayoutViewModel _oldLayoutViewModel = new PjLayoutViewModel();

        //Rectangle
        private VisualRotatedRectangleContour? rotatedRectangleContour;
        /// <summary>
        /// A Clone of the baseline taken at mouse press and set back to null on release. The press
        /// handler uses it to decide whether the selection switched to another layout and the
        /// baseline must be reset.
        /// </summary>
        private PjLayoutViewModel? oldPjLayoutViewModelTempPre;
        /// <summary>
        /// True only when the current press hit a rotated rectangle contour directly. The release
        /// handler does nothing while it is false.
        /// </summary>
        private bool isPjLayout;

        //基本設定、リサイズ
        public ContentsRootPanel() {
            // Created before DataContext is set and before InitializeComponent, so the XAML
            // bindings find the view model as soon as the elements are built.
            _viewModel = new ContentsRootPanelViewModel();
            // Queries the DPI before InitializeComponent. The page is not yet in a visual tree at
            // that point, so the value may not reflect the monitor it ends up on.
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            this.DataContext = _viewModel;
            InitializeComponent();
            // Resolves the navigation window from the application's service container and
            // hard-casts it, so the registered window must be an IIAMainWindow. The size of its
            // RootFrame gives the usable screen size below.
            IIAMainWindow window = (IIAMainWindow)IntegratedImageAdjust.App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>()!;
            _mainWindow = window;
            // Gives the view model direct access to the drawing canvas, in addition to the contour
            // work this page does on it.
            _viewModel.drawingCanvas = Sketchpad;

            // スクロールバーの位置をリセット
            PanelScrollViewer.ScrollToVerticalOffset(0);
            PanelScrollViewer.ScrollToHorizontalOffset(0);

            //OSのDPIを設定を100%以外に設定したとき、Windows SnipやMiroなどでスクリーンショットを撮るとコントローラー項目が異常によって表示しない。現在の暫定対策を取ります
            if (dpi.DpiScaleX != 1) {
                // Both branches set the same screen size, frame height less 60 and frame width.
                // Only the bottom margin of ZoomPanel differs: it is scaled by the horizontal DPI
                // factor. Example: at 150% scaling DpiScaleX is 1.5, so the bottom margin becomes
                // 30 instead of 20.
                _viewModel.CurrentScreenH = _mainWindow.RootFrame.ActualHeight - 60;
                _viewModel.CurrentScreenW = _mainWindow.RootFrame.ActualWidth;
                ZoomPanel.Margin = new Thickness(-120, 0, 0, 20 * dpi.DpiScaleX);
            }
            else {
                _viewModel.CurrentScreenH = _mainWindow.RootFrame.ActualHeight - 60;
                _viewModel.CurrentScreenW = _mainWindow.RootFrame.ActualWidth;
                ZoomPanel.Margin = new Thickness(-120, 0, 0, 20);
            }

            // ページ読み込み時に一度既存データを描画する。
            _viewModel.initPjLayoutViewRequest += viewModel_InitPjLayoutViewRequest;
            _viewModel.delPjLayoutViewRequest += viewModel_DelPjLayoutViewRequest;
            // PositionChange from the view model recomputes the screen size and the zoom panel
            // margin through UpdateSubWinSizeAndPos.
            _viewModel.PositionChange += Vm_PositionChange;
            //ProjectorLayoutを矩形に変更する
            _viewModel.initPjLayoutViewRequest_Rect += viewModel_InitPjLayoutViewRequest_Rect;
            // The _Rect events build and remove the list panels on SketchpadProjectorLayout. The
            // events above work on contours on Sketchpad.
            _viewModel.delPjLayoutViewRequest_Rect += viewModel_DelPjLayoutViewRequest_Rect;

            //この画面を離れる前の、メッセージだまり解放通知
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterAllRootPanel, (o, m) => {
                // Removes every registration of this page, including this one and the Loaded-time
                // ones. The Loaded handlers come back on the next Loaded, but this registration
                // and the DeleteBaseContent one are not registered again for this instance.
                WeakReferenceMessenger.Default.UnregisterAll(this);
            });


            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.DeleteBaseContent, (o, m) => {
                // The payload is a layout ID. DeleteBaseContent deletes the first canvas contour
                // whose Id equals it and ignores an ID with no match.
                DeleteBaseContent(m);
            });
        }

        //Layout上下移動
        public void MovePjlayoutItemUp(DeviceInfoItem deviceInfo) {
            //repeat if the same
            //プロジェクター30台登録済みマスターに対して上下の矢印をクリックしたときに台数が重複する事象が複数回発生する
            foreach (object panel in SketchpadProjectorLayout.Children) {

                // A placeholder. Each matching type branch replaces it with the DataContext cast,
                // which gives null when the cast fails and so ends in the logged exception below.
                // A child of any other type keeps the placeholder, which is searched like any
                // other view model.
                StackListViewItemViewModel? vm = new StackListViewItemViewModel();
                if (panel is RectLayoutLandScape rectLayout) {
                    vm = rectLayout.DataContext as StackListViewItemViewModel;
                }
                else if (panel is RectLayoutPortrait rectPortrait) {
                    vm = rectPortrait.DataContext as StackListViewItemViewModel;
                }
                else if (panel is RectLayoutSimple rectSimple) {
                    vm = rectSimple.DataContext as StackListViewItemViewModel;
                }
                // A panel whose DataContext is not a StackListViewItemViewModel throws inside the
                // try. It is logged and the loop moves on to the next panel.
                try {
                    if (vm is null) {
                        throw new InvalidOperationException("ContentsRootPanel.xaml.cs MovePjlayoutItemUp vm is null");
                    }
                    // The match is on the display text, which has the form "[NN]name". DeviceName
                    // must therefore match that exact text.
                    if (vm.Items.Any(x => x.Text.Equals(deviceInfo.DeviceName))) {
                        // Any and FirstOrDefault run the same text test twice, and only the first
                        // matching row of a panel is moved. The loop does not stop after a match,
                        // so every panel whose list contains that text moves its own row.
                        var items = vm.Items.FirstOrDefault(x => x.Text.Equals(deviceInfo.DeviceName));
                        if (items != null) {
                            // The item must be selected before the move call.
                            vm.SelectedItem = items;
                            // The row's DeviceID is passed, which is the master object ID of the
                            // slot's projector. An empty "---" row has an empty DeviceID.
                            vm.OnBtnUpClick(items.DeviceID);
                        }
                    }
                }
                catch (InvalidOperationException e) {
                    LogUtils.Error(e);
                }
            }

        }

        //Layout上下移動
        public void MovePjlayoutItemDown(DeviceInfoItem deviceInfo) {
            // Same search as MovePjlayoutItemUp, except that the matched row is moved down with
            // OnBtnDownClick.
            foreach (object panel in SketchpadProjectorLayout.Children) {

                // Same placeholder rule as in MovePjlayoutItemUp: a failed DataContext cast gives
                // null and is logged, and an unrecognised child keeps the empty placeholder.
                StackListViewItemViewModel? vm = new StackListViewItemViewModel();
                if (panel is RectLayoutLandScape rectLayout) {
                    vm = rectLayout.DataContext as StackListViewItemViewModel;
                }
                else if (panel is RectLayoutPortrait rectPortrait) {
                    vm = rectPortrait.DataContext as StackListViewItemViewModel;
                }
                else if (panel is RectLayoutSimple rectSimple) {
                    vm = rectSimple.DataContext as StackListViewItemViewModel;
                }
                try {
                    if (vm is null) {
                        throw new InvalidOperationException("ContentsRootPanel.xaml.cs MovePjlayoutItemDown vm is null");
                    }
                    if (vm.Items.Any(x => x.Text.Equals(deviceInfo.DeviceName))) {
                        var items = vm.Items.FirstOrDefault(x => x.Text.Equals(deviceInfo.DeviceName));
                        if (items != null) {
                            vm.SelectedItem = items;
                            // The row is selected first, in the same order as the move-up path.
                            vm.OnBtnDownClick(items.DeviceID);
                        }
                    }
                }
                catch (InvalidOperationException e) {
                    LogUtils.Error(e);
                }
            }
        }


        //Layout登録解除
        public void PjlayoutItemUnregister(DeviceInfoItem deviceInfo) {
            // Same search as the move methods. In each panel the first row whose text matches is
            // deleted with OnBtnDelClick.
            foreach (object panel in SketchpadProjectorLayout.Children) {

                // Placeholder view model, replaced by the panel's DataContext for the three known
                // panel types.
                StackListViewItemViewModel? vm = new StackListViewItemViewModel();
                if (panel is RectLayoutLandScape rectLayout) {
                    vm = rectLayout.DataContext as StackListViewItemViewModel;
                }
                else if (panel is RectLayoutPortrait rectPortrait) {
                    vm = rectPortrait.DataContext as StackListViewItemViewModel;
                }
                else if (panel is RectLayoutSimple rectSimple) {
                    vm = rectSimple.DataContext as StackListViewItemViewModel;
                }
                try {
                    if (vm is null) {
                        throw new InvalidOperationException("ContentsRootPanel.xaml.cs PjlayoutItemUnregister vm is null");
                    }
                    if (vm.Items.Any(x => x.Text.Equals(deviceInfo.DeviceName))) {
                        var items = vm.Items.FirstOrDefault(x => x.Text.Equals(deviceInfo.DeviceName));
                        if (items != null) {
                            vm.SelectedItem = items;
                            // The delete command receives the row's device ID. The registration
                            // counter is lowered separately below, because this method lowers it
                            // itself.
                            vm.OnBtnDelClick(items.DeviceID);
                            // Lowers the registered count, which keeps the counter in step with
                            // the removal.
                            vm.RegPjLayoutNum--;
                        }
                    }
                }
                catch (InvalidOperationException e) {
                    LogUtils.Error(e);
                }
            }
        }

        
        #region ProjectorLayoutの移動や回転は幾何学的な操作が必要

        /// <summary>
        /// 位置が変わった場合に通知する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Vm_PositionChange(object? sender, EventArgs e)
        {
            // Fired by the view model when a position changes. It only refreshes the screen size
            // and margin, not any contour.
            UpdateSubWinSizeAndPos();
        }

        /// <summary>
        /// 位置調整
        /// </summary>
        public void UpdateSubWinSizeAndPos() {
            // Read here after the page is in a visual tree, unlike the constructor, so the value
            // follows the monitor the page is shown on.
            DpiScale dpi = VisualTreeHelper.GetDpi(this);
            //OSのDPIを設定を100%以外に設定したとき、Windows SnipやMiroなどでスクリーンショットを撮るとコントローラー項目が異常によって表示しない。現在の暫定対策を取ります
            if (dpi.DpiScaleX != 1) {
                // Same values as the constructor's non-default branch: frame height less 60, frame
                // width, and a bottom margin of 20 times DpiScaleX.
                _viewModel.CurrentScreenH = _mainWindow.RootFrame.ActualHeight - 60;
                _viewModel.CurrentScreenW = _mainWindow.RootFrame.ActualWidth;
                ZoomPanel.Margin = new Thickness(-120, 0, 0, 20 * dpi.DpiScaleX);
            }
            else {
                // At a scale of 1 the divisions by DpiScale change nothing, and the "0 /" terms
                // are zero. The result is frame height - 60, as in the other branch.
                _viewModel.CurrentScreenH = _mainWindow.RootFrame.ActualHeight / dpi.DpiScaleY - 0 / dpi.DpiScaleY - 60;
                _viewModel.CurrentScreenW = _mainWindow.RootFrame.ActualWidth / dpi.DpiScaleX - 0 / dpi.DpiScaleX;
                ZoomPanel.Margin = new Thickness(-120, 0, 0, 20);
            }
        }
        #endregion

        #region ProjectorLayoutの変更

        //Layoutが投影領域に表示されます
        public void viewModel_InitPjLayoutViewRequest(
            object? sender, ObservableCollection<PjLayoutViewModel> pjLayoutViewModelList)
        {
            // A null list is ignored. An empty list adds no contours. Each layout becomes an
            // unselected contour, drawn with its contents type.
            if (pjLayoutViewModelList == null) {
                return;
            }
            // Adds contours only when the first element is not null. A list whose first entry is
            // null is skipped entirely, even if later entries are set.
            if (pjLayoutViewModelList.FirstOrDefault() != null)
            {
                for (int i = 0; i < pjLayoutViewModelList.Count; i++)
                {
                    // This local shadows the field of the same name, so the field keeps whatever
                    // SetContentsModelToView or SetCalculateEdge last stored in it.
                    VisualRotatedRectangleContour rotatedRectangleContour = new VisualRotatedRectangleContour(
                        pjLayoutViewModelList[i].CenterPoint,
                        pjLayoutViewModelList[i].Width,
                        pjLayoutViewModelList[i].Height,
                        pjLayoutViewModelList[i].RotateAngle)
                    {
                        CType = ContourUtil.ContoursType.Roi,
                        IsSelected = false,
                        State = ContourUtil.ShapeState.None,
                        SelectType = ContourUtil.RoiShapeSelectType.None,
                    };
                    // Properties are copied onto the contour before Draw, because Draw uses them,
                    // for example the image path and the transform type.
                    rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);
                    // Id takes the layout ID. GetContourByID, DeleteBaseContent and the delete
                    // paths look contours up by this value. StepId takes the layout name, and
                    // TopVisualShapePjLayout uses a non-empty StepId to pick layout contours.
                    rotatedRectangleContour.ObjectId = pjLayoutViewModelList[i].ObjectId;
                    rotatedRectangleContour.StepId = pjLayoutViewModelList[i].PjLayoutName;
                    rotatedRectangleContour.Id = pjLayoutViewModelList[i].PjLayoutID;
                    rotatedRectangleContour.AppearanceSettingName = pjLayoutViewModelList[i].PjlayoutDescription;
                    rotatedRectangleContour.ScaleTransformType = pjLayoutViewModelList[i].ContentsType;
                    rotatedRectangleContour.imagePath = pjLayoutViewModelList[i].ImagePath;
                    // The contour is added to the canvas before Draw is called with the layout's
                    // contents type.
                    Sketchpad.AddContour(rotatedRectangleContour);
                    rotatedRectangleContour.Draw(pjLayoutViewModelList[i].ContentsType);
                }
            }
        }

        //LayoutをRectに変更する矩形が投影領域に表示されます
        public void viewModel_InitPjLayoutViewRequest_Rect(
            object? sender, ObservableCollection<PjLayoutViewModel> pjLayoutViewModelList)
        {
            // A null list leaves the existing panels in place. Any non-null list, even an empty
            // one, clears every panel first.
            if (pjLayoutViewModelList == null) {
                return;
            }
            // This clear also empties every loop that removes an existing panel by PjLayoutId in
            // this call. Those loops then do nothing, and the hard casts in them are never
            // applied.
            SketchpadProjectorLayout.Children.Clear();
            if (pjLayoutViewModelList.FirstOrDefault() != null)
            {
                for (int i = 0; i < pjLayoutViewModelList.Count; i++)
                {
                    // One entry per projector slot. Each entry is a projector object ID, or empty
                    // for an unused slot. The list's length is the number of slots the panel
                    // shows.
                    var pjlayoutDescriptionList = pjLayoutViewModelList[i].PjlayoutDescriptionList;
                            // A fresh row view model per layout, passed to the panel's
                            // constructor. The Move and Unregister methods later find it again
                            // through the panel's DataContext.
                            var vm = new StackListViewItemViewModel();
                            vm.LayoutNameHV = pjLayoutViewModelList[i].PjLayoutNameHV;
                            // ShowModel 0 and 1 use the orientation-specific panels with
                            // per-device rows. ShowModel 2 uses the simple panel with registration
                            // counts. For any other value no panel is added.
                            if (LorviZa.Common.CommonGlobal.ShowModel == 0
                                || LorviZa.Common.CommonGlobal.ShowModel == 1)
                            {
                                vm.Items = new ObservableCollection<StackListViewItemModel>();
                                for (int index = 0; index < pjlayoutDescriptionList.Count(); index++)
                                {
                                    // An empty slot is still listed as a "---" row, so the row
                                    // index keeps matching the slot position.
                                    if (string.IsNullOrEmpty(pjlayoutDescriptionList[index]))
                                    {
                                        vm.Items.Add(new StackListViewItemModel()
                                        {
                                            Index = index.ToString(),
                                            Text = "---",
                                            DeviceID = "",
                                            BtnUpCommand = new RelayCommand<string>(vm.OnBtnUpClick),
                                            BtnDownCommand = new RelayCommand<string>(vm.OnBtnDownClick),
                                            BtnDelCommand = new RelayCommand<string>(vm.OnBtnDelClick),
                                        });
                                        continue;
                                    }
                                    // Looks up the slot's projector in the master list by ObjId.
                                    // When no projector matches, both null-conditional parts give
                                    // null and the text becomes "[]", while DeviceID still holds
                                    // the slot's ID. Example: ObjNumId 7 and name "PJ" give
                                    // "[07]PJ", the text the Move methods match against.
                                    var device = MasterDataManager.Default.ProjectorList.FirstOrDefault(x => x.ObjId == pjlayoutDescriptionList[index]);
                                    vm.Items.Add(new StackListViewItemModel()
                                    {
                                        Index = index.ToString(),
                                        Text = "[" + device?.ObjNumId.ToString("00") + "]" + device?.ObjName,
                                        DeviceID = pjlayoutDescriptionList[index].ToString(),
                                        BtnUpCommand = new RelayCommand<string>(vm.OnBtnUpClick),
                                        BtnDownCommand = new RelayCommand<string>(vm.OnBtnDownClick),
                                        BtnDelCommand = new RelayCommand<string>(vm.OnBtnDelClick),
                                    });
                                }

                                // The contents orientation picks the panel type. Both landscape
                                // modes use RectLayoutLandScape and both portrait modes use
                                // RectLayoutPortrait. Any other orientation value builds the rows
                                // but adds no panel. The row view model records the same mode as
                                // the contents.
                                if (_viewModel.contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape)
                                {
                                    for (int _i = 0; _i < SketchpadProjectorLayout.Children.Count; _i++)
                                    {
                                        var panel = (RectLayoutLandScape)SketchpadProjectorLayout.Children[_i];
                                        if (panel.PjLayoutId == pjLayoutViewModelList[i].PjLayoutID)
                                        {
                                            SketchpadProjectorLayout.Children.Remove(panel);
                                        }
                                    }
                                    vm.OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.LandScape;
                                    // LayoutType 2, the layout's width and height, and the layout
                                    // ID. PjLayoutId is what the removal loops compare against.
                                    var rectLayoutLandScape = new RectLayoutLandScape(vm)
                                    {
                                        LayoutType = 2,
                                        Height = pjLayoutViewModelList[i].Height,
                                        Width = pjLayoutViewModelList[i].Width,
                                        PjLayoutId = pjLayoutViewModelList[i].PjLayoutID
                                    };
                                    // Placed at the layout's own Top and Left with no offset,
                                    // unlike the simple panel below.
                                    Canvas.SetTop(rectLayoutLandScape, pjLayoutViewModelList[i].Top);
                                    Canvas.SetLeft(rectLayoutLandScape, pjLayoutViewModelList[i].Left);
                                    SketchpadProjectorLayout.Children.Add(rectLayoutLandScape);
                                }
                                else if (_viewModel.contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped)
                                {
                                    for (int _i = 0; _i < SketchpadProjectorLayout.Children.Count; _i++)
                                    {
                                        var panel = (RectLayoutLandScape)SketchpadProjectorLayout.Children[_i];
                                        if (panel.PjLayoutId == pjLayoutViewModelList[i].PjLayoutID)
                                        {
                                            SketchpadProjectorLayout.Children.Remove(panel);
                                        }
                                    }
                                    vm.OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.LandScape_Flipped;
                                    // Built the same way as the LandScape case. Only the recorded
                                    // orientation differs.
                                    var rectLayoutLandScape = new RectLayoutLandScape(vm)
                                    {
                                        LayoutType = 2,
                                        Height = pjLayoutViewModelList[i].Height,
                                        Width = pjLayoutViewModelList[i].Width,
                                        PjLayoutId = pjLayoutViewModelList[i].PjLayoutID
                                    };
                                    Canvas.SetTop(rectLayoutLandScape, pjLayoutViewModelList[i].Top);
                                    Canvas.SetLeft(rectLayoutLandScape, pjLayoutViewModelList[i].Left);
                                    SketchpadProjectorLayout.Children.Add(rectLayoutLandScape);
                                }
                                else if (_viewModel.contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.NormalPortrait)
                                {
                                    for (int _i = 0; _i < SketchpadProjectorLayout.Children.Count; _i++)
                                    {
                                        var panel = (RectLayoutPortrait)SketchpadProjectorLayout.Children[_i];
                                        if (panel.PjLayoutId == pjLayoutViewModelList[i].PjLayoutID)
                                        {
                                            SketchpadProjectorLayout.Children.Remove(panel);
                                        }
                                    }
                                    vm.OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.NormalPortrait;
                                    // Portrait panels take the same size, ID and position fields
                                    // as the landscape ones.
                                    var rectLayoutLandScape = new RectLayoutPortrait(vm)
                                    {
                                        LayoutType = 2,
                                        Height = pjLayoutViewModelList[i].Height,
                                        Width = pjLayoutViewModelList[i].Width,
                                        PjLayoutId = pjLayoutViewModelList[i].PjLayoutID
                                    };
                                    Canvas.SetTop(rectLayoutLandScape, pjLayoutViewModelList[i].Top);
                                    Canvas.SetLeft(rectLayoutLandScape, pjLayoutViewModelList[i].Left);
                                    SketchpadProjectorLayout.Children.Add(rectLayoutLandScape);
                                }
                                else if (_viewModel.contents.OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Rotation180Portrait)
                                {
                                    for (int _i = 0; _i < SketchpadProjectorLayout.Children.Count; _i++)
                                    {
                                        var panel = (RectLayoutPortrait)SketchpadProjectorLayout.Children[_i];
                                        if (panel.PjLayoutId == pjLayoutViewModelList[i].PjLayoutID)
                                        {
                                            SketchpadProjectorLayout.Children.Remove(panel);
                                        }
                                    }
                                    vm.OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.Rotation180Portrait;
                                    var rectLayoutLandScape = new RectLayoutPortrait(vm)
                                    {
                                        LayoutType = 2,
                                        Height = pjLayoutViewModelList[i].Height,
                                        Width = pjLayoutViewModelList[i].Width,
                                        PjLayoutId = pjLayoutViewModelList[i].PjLayoutID
                                    };
                                    Canvas.SetTop(rectLayoutLandScape, pjLayoutViewModelList[i].Top);
                                    Canvas.SetLeft(rectLayoutLandScape, pjLayoutViewModelList[i].Left);
                                    SketchpadProjectorLayout.Children.Add(rectLayoutLandScape);
                                }                                
                            }
                            else if (LorviZa.Common.CommonGlobal.ShowModel == 2)
                            {
                                // Clears any panel already bound to this layout ID before the rows
                                // are rebuilt.
                                for (int _i = 0; _i < SketchpadProjectorLayout.Children.Count; _i++)
                                {
                                    var panel = (RectLayoutSimple)SketchpadProjectorLayout.Children[_i];
                                    if (panel.PjLayoutId == pjLayoutViewModelList[i].PjLayoutID){
                                        SketchpadProjectorLayout.Children.Remove(panel);
                                    }
                                }
                                // Rows are built the same way as in the orientation branch,
                                // including "---" rows for empty slots.
                                vm.Items = new ObservableCollection<StackListViewItemModel>();
                                for (int index = 0; index < pjlayoutDescriptionList.Count(); index++)
                                {   
                                    if (string.IsNullOrEmpty(pjlayoutDescriptionList[index])){
                                        vm.Items.Add(new StackListViewItemModel() { 
                                            Index = index.ToString(), 
                                            Text = "---", 
                                            DeviceID = "",
                                            BtnUpCommand = new RelayCommand<string>(vm.OnBtnUpClick),
                                            BtnDownCommand = new RelayCommand<string>(vm.OnBtnDownClick),
                                            BtnDelCommand = new RelayCommand<string>(vm.OnBtnDelClick),
                                        });
                                        continue;
                                    }
                                    var device = MasterDataManager.Default.ProjectorList.FirstOrDefault(x => x.ObjId == pjlayoutDescriptionList[index]);
                                    vm.Items.Add(new StackListViewItemModel() { 
                                        Index = index.ToString(), 
                                        Text = "[" + device?.ObjNumId.ToString("00") + "]" + device?.ObjName, 
                                        DeviceID = pjlayoutDescriptionList[index].ToString(),
                                        BtnUpCommand = new RelayCommand<string>(vm.OnBtnUpClick),
                                        BtnDownCommand = new RelayCommand<string>(vm.OnBtnDownClick),
                                        BtnDelCommand = new RelayCommand<string>(vm.OnBtnDelClick),
                                    });
                                }  
                                // The simple panel always records LandScape, whatever the contents
                                // orientation is.
                                vm.OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.LandScape;
                                var rectLayoutLandScape = new RectLayoutSimple(vm)
                                {
                                    LayoutType = 2,
                                    Height = pjLayoutViewModelList[i].Height,
                                    Width = pjLayoutViewModelList[i].Width,
                                    PjLayoutId = pjLayoutViewModelList[i].PjLayoutID,
                                };
                                // Registered means the non-empty slots. Example: ["a","","b"]
                                // gives 2 registered out of 3.
                                vm.RegPjLayoutNum = pjlayoutDescriptionList.Where(x => !string.IsNullOrEmpty(x)).ToList().Count();
                                // Counts every slot, empty ones included. Example: ["a","","b"]
                                // gives 3 here against 2 registered.
                                vm.AllPjLayoutNum = pjlayoutDescriptionList.Count();
                                // The simple panel is raised by the height of its expand and title
                                // strips, so the layout area itself lines up with Top.
                                Canvas.SetTop(rectLayoutLandScape, pjLayoutViewModelList[i].Top - rectLayoutLandScape.gridExpandCollapse.Height- rectLayoutLandScape.gridtitle.Height);
                                Canvas.SetLeft(rectLayoutLandScape, pjLayoutViewModelList[i].Left);
                                SketchpadProjectorLayout.Children.Add(rectLayoutLandScape);
                            }
                    // Runs once per panel after its rows are built, so the move up and move down
                    // state reflects the final list.
                    vm.UpdataUpOrDownState();
                }
            }
        }
        #endregion

        #region ProjectorLayout解除
        //ProjectorLayoutの解除
        public void viewModel_DelPjLayoutViewRequest(
            object? sender, PjLayoutViewModel pjLayoutViewModel)
        {

            // Rebuilds a contour from the model's geometry and identity and converts it with
            // ToShape. RemoveContour receives this newly built shape, not one taken from the
            // canvas, so removal depends on how RemoveContour matches it against the canvas
            // contents.
            var rotatedRectangleContour = new VisualRotatedRectangleContour(
               pjLayoutViewModel.CenterPoint,
               pjLayoutViewModel.Width,
               pjLayoutViewModel.Height,
               pjLayoutViewModel.RotateAngle)
            {
                CType = ContourUtil.ContoursType.Roi,
                IsSelected = true,
                State = ContourUtil.ShapeState.None,
                SelectType = ContourUtil.RoiShapeSelectType.None,
            };
            rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);
            rotatedRectangleContour.ObjectId = pjLayoutViewModel.ObjectId;
            rotatedRectangleContour.StepId = pjLayoutViewModel.PjLayoutName;
            rotatedRectangleContour.Id = pjLayoutViewModel.PjLayoutID;
            rotatedRectangleContour.AppearanceSettingName = pjLayoutViewModel.PjlayoutDescription;
            var visualShape = rotatedRectangleContour.ToShape();
            Sketchpad.RemoveContour(visualShape);
        }

        //ProjectorLayoutの解除
        public void viewModel_DelPjLayoutViewRequest_Rect(
            object? sender, PjLayoutViewModel pjLayoutViewModel)
        {
            // Builds the same selected contour as viewModel_DelPjLayoutViewRequest from the
            // model's geometry and identity.
            var rotatedRectangleContour = new VisualRotatedRectangleContour(
               pjLayoutViewModel.CenterPoint,
               pjLayoutViewModel.Width,
               pjLayoutViewModel.Height,
               pjLayoutViewModel.RotateAngle)
            {
                CType = ContourUtil.ContoursType.Roi,
                IsSelected = true,
                State = ContourUtil.ShapeState.None,
                SelectType = ContourUtil.RoiShapeSelectType.None,
            };
            rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);
            rotatedRectangleContour.ObjectId = pjLayoutViewModel.ObjectId;
            rotatedRectangleContour.StepId = pjLayoutViewModel.PjLayoutName;
            rotatedRectangleContour.Id = pjLayoutViewModel.PjLayoutID;
            rotatedRectangleContour.AppearanceSettingName = pjLayoutViewModel.PjlayoutDescription;
            // Only the shape is built. Nothing is added to or removed from the canvas.
            rotatedRectangleContour.ToShape();
        }
        #endregion

        #region 变更ProjectorLayout
        //顶至新投影区域
        public void TopVisualShape(VisualShape visualShape)
        {
            // The shape is added and only then cast, so a shape that is not a
            // VisualRotatedRectangleContour has already been added when the cast throws.
            Sketchpad.AddContour(visualShape);
            var visualRotatedRectangleContour = (VisualRotatedRectangleContour)visualShape;

            // Redrawn with its own contents type, so a base-content image keeps its transform.
            visualShape.Draw(visualRotatedRectangleContour.ScaleTransformType);
            // Overwrites the shared selection field by field and then sends that same object.
            // Receivers hold a reference to it, so later selections change what they hold in
            // place.
            _layoutViewModel.ObjectId = visualRotatedRectangleContour.ObjectId;
            _layoutViewModel.PjLayoutID = visualRotatedRectangleContour.Id;
            _layoutViewModel.PjLayoutName = visualRotatedRectangleContour.StepId.ToString();
            _layoutViewModel.PjlayoutDescription = visualRotatedRectangleContour.AppearanceSettingName;
            _layoutViewModel.ContentsType = visualRotatedRectangleContour.ScaleTransformType;
            _layoutViewModel.Width = visualRotatedRectangleContour.Width;
            _layoutViewModel.Height = visualRotatedRectangleContour.Height;
            // Left and Top come from Point1, Right and Bottom from Point3, and the centre and
            // angle from the contour. The mouse handlers compare these four edge values to detect
            // a move.
            _layoutViewModel.Left = visualRotatedRectangleContour.Point1.X;
            _layoutViewModel.Top = visualRotatedRectangleContour.Point1.Y;
            _layoutViewModel.Right = visualRotatedRectangleContour.Point3.X;
            _layoutViewModel.Bottom = visualRotatedRectangleContour.Point3.Y;
            _layoutViewModel.CenterPoint = visualRotatedRectangleContour.Center;
            _layoutViewModel.RotateAngle = visualRotatedRectangleContour.Angle;

            WeakReferenceMessenger.Default.Send(_layoutViewModel, MessageToken.ContentsViewToModel);
        }

        //顶至新投影区域
        private void TopVisualShapeBaseContents(string objectId)
        {
            // AddBaseContentsContour takes the object ID and returns the contour it added, or
            // null. On null nothing is copied or sent, and the current selection stays as it was.
            var visualRotatedRectangleContour = Sketchpad.AddBaseContentsContour(objectId);
            if (visualRotatedRectangleContour != null)
            {
                var _contour = (VisualRotatedRectangleContour)visualRotatedRectangleContour;
                _layoutViewModel.ObjectId = _contour.ObjectId;
                _layoutViewModel.PjLayoutID = _contour.Id;
                _layoutViewModel.PjLayoutName = _contour.StepId.ToString();
                _layoutViewModel.PjlayoutDescription = _contour.AppearanceSettingName;
                _layoutViewModel.Width = _contour.Width;
                _layoutViewModel.Height = _contour.Height;
                _layoutViewModel.Left = _contour.Point1.X;
                _layoutViewModel.Top = _contour.Point1.Y;
                _layoutViewModel.Right = _contour.Point3.X;
                _layoutViewModel.Bottom = _contour.Point3.Y;
                _layoutViewModel.CenterPoint = _contour.Center;
                _layoutViewModel.RotateAngle = _contour.Angle;
                _layoutViewModel.ImagePath = _contour.imagePath;
                // Set here when a base-content contour is selected. SetContentsModelToView uses
                // its own incoming model's flag together with an empty PjLayoutName in this field
                // to choose its base-contents branch.
                _layoutViewModel.IsBaseContents = true;
                _layoutViewModel.ContentsType = _contour.ScaleTransformType;

                WeakReferenceMessenger.Default.Send(_layoutViewModel, MessageToken.ContentsViewToModel);
            }
        }

        //顶至新投影区域
        private void TopVisualShapePjLayout(string PjLayoutId)
        {
            //増加新选项
            List<VisualShape> all = Sketchpad.GetAllContour().FindAll(x => !string.IsNullOrEmpty(x.StepId));
            foreach (VisualShape visualShape in all)
            {
                // The comparison uses Equals on each contour's Id, so every contour in the list
                // needs a non-null Id.
                if (!visualShape.Id.Equals(PjLayoutId))
                {
                    Sketchpad.AddPjLayoutContour(visualShape.Id);
                }
            }
            // Only the result of this last call decides whether the selection is updated and sent.
            var visualRotatedRectangleContour = Sketchpad.AddPjLayoutContour(PjLayoutId);

            if (visualRotatedRectangleContour != null)
            {
                // Saves the previous selection before it is overwritten, so undo can compare the
                // two.
                _oldLayoutViewModel = _layoutViewModel.Clone();
                var _contour = (VisualRotatedRectangleContour)visualRotatedRectangleContour;
                _layoutViewModel.ObjectId = _contour.ObjectId;
                _layoutViewModel.PjLayoutID = _contour.Id;
                _layoutViewModel.PjLayoutName = _contour.StepId.ToString();
                _layoutViewModel.PjlayoutDescription = _contour.AppearanceSettingName;
                _layoutViewModel.Width = _contour.Width;
                _layoutViewModel.Height = _contour.Height;
                _layoutViewModel.Left = _contour.Point1.X;
                _layoutViewModel.Top = _contour.Point1.Y;
                _layoutViewModel.Right = _contour.Point3.X;
                _layoutViewModel.Bottom = _contour.Point3.Y;
                _layoutViewModel.CenterPoint = _contour.Center;
                _layoutViewModel.RotateAngle = _contour.Angle;
                // The angle flag is reset on reselection.
                _layoutViewModel.IsAngleChange = false;

                WeakReferenceMessenger.Default.Send(_layoutViewModel, MessageToken.ContentsViewToModel);
            }
        }

        /// <summary>
        /// ベースコンテンツ削除
        /// </summary>
        private void DeleteBaseContent(string pjLayoutId)
        {
            // Deletes only the first contour whose Id matches. A missing ID is ignored.
            var visualShape = Sketchpad.GetAllContour().FirstOrDefault(x => x.Id.Equals(pjLayoutId));
            if (visualShape != null)
            {
                Sketchpad.DeleteContour(visualShape);
            }
        }

        #endregion

        #region Contents ProjectorLayout中心幾何学的処理
        /// <summary>
        /// 始点から指定の長さと角度で伸ばした線分の中点を返す
        /// </summary>
        public Point CalculateCenter(
            double left, double top, double length, double angleInDegrees)
        {
            // Converts degrees to radians. Y is subtracted because screen Y grows downward, so a
            // positive angle points up. Example: left 0, top 0, length 10, angle 0 gives right 10,
            // bottom 0 and centre (5, 0). At 90 degrees bottom is -10 and the centre is about (0,
            // -5).
            double angleInRadians = angleInDegrees * (Math.PI / 180);

            double right = left + length * Math.Cos(angleInRadians);
            double bottom = top - length * Math.Sin(angleInRadians);

            double centerX = (left + right) / 2;
            double centerY = (top + bottom) / 2;

            Point centerPoint = new Point(centerX, centerY);
            return centerPoint;
        }

        /// <summary>
        /// 矩形の左上と右下の点から中心点を求める
        /// </summary>
        public Point getCenterPoint(Point _center, double _width, double _height, double _angle)
        {
            // The returned point is the midpoint of the unrotated corners a and b, which equals
            // _center for any size. Example: centre (10, 20), width 4, height 6 give a = (8, 17)
            // and b = (12, 23), whose midpoint is (10, 20). The float literals are widened to
            // double.
            var _length = ContourUtil.Thickness / ContourUtil.THICKNESS;
            Point a = new Point(_center.X - _width / 2.0, _center.Y - _height / 2.0);
            Point b = new Point(_center.X + _width / 2.0, _center.Y + _height / 2.0);

            Point a1 = GetNewPoint(_angle, _center, a);
            Point b1 = GetNewPoint(_angle, _center, b);
            return new Point((a.X + b.X) / 2f, (a.Y + b.Y) / 2f);
        }
        #endregion

        #region Edge Blendingの幾何学的処理

        #region UNDO

        /// <summary>
        /// Edge Blending計算のUNDO処理。
        /// 旧値を反映した後、計算を有効化して新値を反映する
        /// </summary>
        private void UndoCalculateEdgeBlending(CalculateEdgeData data)
        {
            // With no old values, only the edge image refresh is requested and nothing is applied.
            // Otherwise the steps run in a fixed order: old values applied, activation sent, then
            // new values applied.
            if (data.OldValue == null)
            {
                WeakReferenceMessenger.Default.Send("", MessageToken.UpdateFMPCalculateEdgeImage);
                return;
            }
            foreach (var contents in data.OldValue)
            {
                // PropertyName on each entry picks the base-contents or target path in
                // SetCalculateEdge. Any other name is ignored there.
                SetCalculateEdge(contents.Value, contents.PropertyName);
            }

            WeakReferenceMessenger.Default.Send("", MessageToken.CalculateEdgeActivate);

            // New values are applied only after CalculateEdgeActivate has been sent, so their
            // uploads happen with the calculation active.
            foreach (var contents in data.NewValue)
            {
                SetCalculateEdge(contents.Value, contents.PropertyName);
            }
        }

        /// <summary>
        /// 提供されたvmがベースコンテンツの場合はベースコンテンツを、
        /// レイアウトの場合はレイアウト本体を、画面上で再作成する
        /// </summary>
        private void SetContentsModelToView(PjLayoutViewModel pjLayoutViewModel)
        {
            if (_layoutViewModel != null)
            {
                // Two cases act. Base contents, when the incoming model is base contents, the
                // current selection has no layout name and the IDs match. Layout, when the
                // incoming model is not base contents and the current selection has a name. Any
                // other combination returns with no change to the canvas or PjLayouts.
                if (pjLayoutViewModel.IsBaseContents && string.IsNullOrEmpty(_layoutViewModel.PjLayoutName))
                {
                    //ベースコンテンツ
                    if (_layoutViewModel.PjLayoutID.Equals(pjLayoutViewModel.PjLayoutID))
                    {
                        // The layout ID must resolve to a rotated rectangle on the canvas.
                        // Otherwise the method returns before anything is removed.
                        VisualRotatedRectangleContour?
                            _contour = Sketchpad.GetContourByID(pjLayoutViewModel.PjLayoutID) as VisualRotatedRectangleContour;
                        if (_contour == null)
                        {
                            return;
                        }

                        // The identity comes from the canvas contour, so the saved entry keeps the
                        // current name and description.
                        pjLayoutViewModel.PjLayoutID = _contour.Id;
                        pjLayoutViewModel.PjLayoutName = _contour.StepId;
                        pjLayoutViewModel.PjlayoutDescription = _contour.AppearanceSettingName;

                        // The old contour is removed and rebuilt from the incoming geometry.
                        // ObjectId, name, description and ID come from the current selection,
                        // whose ID was checked to be equal.
                        Sketchpad.RemoveContour(_contour);

                        rotatedRectangleContour = new VisualRotatedRectangleContour(
                            pjLayoutViewModel.CenterPoint,
                            pjLayoutViewModel.Width,
                            pjLayoutViewModel.Height,
                            pjLayoutViewModel.RotateAngle)
                        {
                            CType = ContourUtil.ContoursType.Roi,
                            IsSelected = true,
                            State = ContourUtil.ShapeState.None,
                            SelectType = RoiShapeSelectType.None,
                        };
                        rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);
                        rotatedRectangleContour.ObjectId = _layoutViewModel.ObjectId;
                        rotatedRectangleContour.StepId = _layoutViewModel.PjLayoutName;
                        rotatedRectangleContour.AppearanceSettingName = _layoutViewModel.PjlayoutDescription;
                        rotatedRectangleContour.Id = _layoutViewModel.PjLayoutID;
                        // The rebuilt contour takes a fixed selection colour.
                        rotatedRectangleContour.RoiColor = Color.FromRgb(0, 190, 251);
                        rotatedRectangleContour.RotateAngle = pjLayoutViewModel.RotateAngle;

                        // The image path and contents type are copied in the base-contents case
                        // only, so Draw shows the same content at the new position.
                        rotatedRectangleContour.imagePath = pjLayoutViewModel.ImagePath;
                        rotatedRectangleContour.ScaleTransformType = pjLayoutViewModel.ContentsType;
                        rotatedRectangleContour.ToShape();
                        Sketchpad.AddContour(rotatedRectangleContour);
                        rotatedRectangleContour.Draw(rotatedRectangleContour.ScaleTransformType);

                        if (rotatedRectangleContour != null)
                        {
                            // The page's own TopVisualShape handler, registered on Loaded, passes
                            // this contour to AddContour and Draw again, copies its geometry into
                            // _layoutViewModel and sends ContentsViewToModel. A model update
                            // therefore also refreshes the current selection.
                            WeakReferenceMessenger.Default.Send(rotatedRectangleContour, MessageToken.TopVisualShape);
                        }

                        // Replaces any entry with the same ID, so PjLayouts never holds two
                        // entries for one layout.
                        PjLayoutViewModel? oldPjLayout = _viewModel.PjLayouts.FirstOrDefault(x => x.PjLayoutID == pjLayoutViewModel.PjLayoutID);
                        if (oldPjLayout != null)
                        {
                            _viewModel.PjLayouts.Remove(oldPjLayout);
                        }
                        // The incoming model itself is stored, after its ID, name and description
                        // were replaced from the canvas contour.
                        _viewModel.PjLayouts.Add(pjLayoutViewModel);
                        //ベースコンテンツ投影領域変更
                        if (pjLayoutViewModel.IsUpload)
                        {
                            // Uploads only when the incoming model asks for it through IsUpload.
                            // Otherwise the change stays on the canvas and in PjLayouts.
                            ContourUtil.UploadVT(rotatedRectangleContour);
                        }
                    }
                }
                else if(!pjLayoutViewModel.IsBaseContents && !string.IsNullOrEmpty(_layoutViewModel.PjLayoutName))
                {
                    // Layout case: the same lookup, remove, rebuild and reselect sequence as for
                    // base contents, with identity taken from the canvas contour.
                    VisualRotatedRectangleContour?
                        _contour = Sketchpad.GetContourByID(pjLayoutViewModel.PjLayoutID) as VisualRotatedRectangleContour;
                    if (_contour == null)
                    {
                        return;
                    }

                    pjLayoutViewModel.PjLayoutID = _contour.Id;
                    pjLayoutViewModel.PjLayoutName = _contour.StepId;
                    pjLayoutViewModel.PjlayoutDescription = _contour.AppearanceSettingName;

                    Sketchpad.RemoveContour(_contour);

                    rotatedRectangleContour = new VisualRotatedRectangleContour(
                        pjLayoutViewModel.CenterPoint,
                        pjLayoutViewModel.Width,
                        pjLayoutViewModel.Height,
                        pjLayoutViewModel.RotateAngle)
                    {
                        CType = ContourUtil.ContoursType.Roi,
                        IsSelected = true,
                        State = ContourUtil.ShapeState.None,
                        SelectType = RoiShapeSelectType.None,
                    };
                    rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);
                    // ObjectId comes from the old canvas contour. No image path or contents type
                    // is set, so Draw receives whatever ScaleTransformType the new contour holds
                    // by default.
                    rotatedRectangleContour.ObjectId = _contour.ObjectId;
                    rotatedRectangleContour.StepId = pjLayoutViewModel.PjLayoutName;
                    rotatedRectangleContour.AppearanceSettingName = pjLayoutViewModel.PjlayoutDescription;
                    rotatedRectangleContour.Id = pjLayoutViewModel.PjLayoutID;
                    rotatedRectangleContour.RoiColor = Color.FromRgb(0, 190, 251);
                    rotatedRectangleContour.RotateAngle = pjLayoutViewModel.RotateAngle;
                    rotatedRectangleContour.ToShape();
                    Sketchpad.AddContour(rotatedRectangleContour);
                    rotatedRectangleContour.Draw(rotatedRectangleContour.ScaleTransformType);

                    if (rotatedRectangleContour != null)
                    {
                        WeakReferenceMessenger.Default.Send(rotatedRectangleContour, MessageToken.TopVisualShape);
                    }

                    PjLayoutViewModel? oldPjLayout = _viewModel.PjLayouts.FirstOrDefault(x => x.PjLayoutID == pjLayoutViewModel.PjLayoutID);
                    if (oldPjLayout != null)
                    {
                        _viewModel.PjLayouts.Remove(oldPjLayout);
                    }
                    _viewModel.PjLayouts.Add(pjLayoutViewModel);
                    //Layout投影領域変更
                    if (pjLayoutViewModel.IsUpload)
                    {
                        ContourUtil.UploadVT(rotatedRectangleContour);
                    }
                }

            }
        }

        /// <summary>
        /// CalculateEdge用
        /// 指定されたベースコンテンツまたはレイアウトの位置を反映し、アップロードする
        /// </summary>
        private void SetCalculateEdge(PjLayoutViewModel pjLayoutViewModel, string PropertyName)
        {
            // Unlike SetContentsModelToView, this never changes the canvas. It builds a contour
            // only to upload it. "ContentBase" and "ContentTarget" act, and any other name does
            // nothing.
            if (_layoutViewModel != null)
            {
                if (PropertyName == "ContentBase")
                {
                    //ベースコンテンツ
                    VisualRotatedRectangleContour?
                        _contour = Sketchpad.GetContourByID(pjLayoutViewModel.PjLayoutID) as VisualRotatedRectangleContour;
                    if (_contour == null)
                    {
                        return;
                    }

                    pjLayoutViewModel.PjLayoutID = _contour.Id;
                    pjLayoutViewModel.PjLayoutName = _contour.StepId;
                    pjLayoutViewModel.PjlayoutDescription = _contour.AppearanceSettingName;

                    // Stored in the shared field but never added to the canvas. Nothing is drawn,
                    // and the object serves only as the upload payload.
                    rotatedRectangleContour = new VisualRotatedRectangleContour(
                        pjLayoutViewModel.CenterPoint,
                        pjLayoutViewModel.Width,
                        pjLayoutViewModel.Height,
                        pjLayoutViewModel.RotateAngle)
                    {
                        CType = ContourUtil.ContoursType.Roi,
                        IsSelected = true,
                        State = ContourUtil.ShapeState.None,
                        SelectType = RoiShapeSelectType.None,
                    };
                    rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);

                    rotatedRectangleContour.ObjectId = pjLayoutViewModel.ObjectId;
                    rotatedRectangleContour.StepId = pjLayoutViewModel.PjLayoutName;
                    rotatedRectangleContour.AppearanceSettingName = pjLayoutViewModel.PjlayoutDescription;
                    rotatedRectangleContour.Id = pjLayoutViewModel.PjLayoutID;
                    rotatedRectangleContour.RoiColor = Color.FromRgb(0, 190, 251);
                    rotatedRectangleContour.RotateAngle = pjLayoutViewModel.RotateAngle;

                    rotatedRectangleContour.imagePath = pjLayoutViewModel.ImagePath;
                    rotatedRectangleContour.ScaleTransformType = pjLayoutViewModel.ContentsType;

                    //ベースコンテンツ投影領域変更
                    if (pjLayoutViewModel.IsUpload)
                    {
                        // The edge-calculation upload runs only when IsUpload is set.
                        ContourUtil.UploadCalculateEdgeTV(rotatedRectangleContour);
                    }
                }
                else if (PropertyName == "ContentTarget")
                {
                    // The target case also writes the new geometry into the master data's stored
                    // layout before uploading.
                    VisualRotatedRectangleContour?
                        _contour = Sketchpad.GetContourByID(pjLayoutViewModel.PjLayoutID) as VisualRotatedRectangleContour;
                    if (_contour == null)
                    {
                        return;
                    }

                    pjLayoutViewModel.PjLayoutID = _contour.Id;
                    pjLayoutViewModel.PjLayoutName = _contour.StepId;
                    pjLayoutViewModel.PjlayoutDescription = _contour.AppearanceSettingName;

                    rotatedRectangleContour = new VisualRotatedRectangleContour(
                        pjLayoutViewModel.CenterPoint,
                        pjLayoutViewModel.Width,
                        pjLayoutViewModel.Height,
                        pjLayoutViewModel.RotateAngle)
                    {
                        CType = ContourUtil.ContoursType.Roi,
                        IsSelected = true,
                        State = ContourUtil.ShapeState.None,
                        SelectType = RoiShapeSelectType.None,
                    };
                    rotatedRectangleContour.SetOperation(ContourUtil.Operations.Selected);

                    rotatedRectangleContour.ObjectId = pjLayoutViewModel.ObjectId;
                    rotatedRectangleContour.StepId = pjLayoutViewModel.PjLayoutName;
                    rotatedRectangleContour.AppearanceSettingName = pjLayoutViewModel.PjlayoutDescription;
                    rotatedRectangleContour.Id = pjLayoutViewModel.PjLayoutID;
                    rotatedRectangleContour.RoiColor = Color.FromRgb(0, 190, 251);
                    rotatedRectangleContour.RotateAngle = pjLayoutViewModel.RotateAngle;

                    // The master object for ObjectId is cast to ContentsOutlineObject, so it must
                    // be that type.
                    PjLayout? pjLayout =
                        ((ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(
                            pjLayoutViewModel.ObjectId)).PjLayoutInfo.PjLayoutList
                        .FirstOrDefault(x => x.ObjId.Equals(pjLayoutViewModel.PjLayoutID));
                    try {
                        if (pjLayout is null) {
                            throw new InvalidOperationException("ContentsRootPanel.xaml.cs SetCalculateEdge pjLayout is null");
                        }
                        // StartX takes Left and StartY takes Top, and the stored layout receives
                        // them in that arrangement.
                        pjLayout.StartX = pjLayoutViewModel.Left;
                        pjLayout.StartY = pjLayoutViewModel.Top;
                        pjLayout.LayoutWidth = pjLayoutViewModel.Width;
                        pjLayout.LayoutHeight = pjLayoutViewModel.Height;
                        pjLayout.Rotation = pjLayoutViewModel.RotateAngle;
                        // Rotation and Center complete the geometry, so the stored layout matches
                        // the uploaded contour.
                        pjLayout.Center = pjLayoutViewModel.CenterPoint;

                        //ベースコンテンツ投影領域変更
                        if (pjLayoutViewModel.IsUpload) {
                            ContourUtil.UploadCalculateEdgeTV(rotatedRectangleContour);
                        }
                    }
                    catch (InvalidOperationException e) {
                        LogUtils.Error(e);
                    }

                }
            }
        }

        #endregion


        #endregion

        #region UI操作その他

        private void m_Canvas_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Ctrl+Z and Ctrl+Y go through the view model commands and respect CanExecute. The
            // toolbar buttons call UndoUtils directly instead.
            if (e.Key == Key.Z && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Reads the view model back from DataContext instead of the field. This is the
                // same object unless DataContext has been replaced.
                ContentsRootPanelViewModel? vm = this.DataContext as ContentsRootPanelViewModel;
                if (vm != null)
                {
                    if (vm.UndoCommand.CanExecute(null)) {
                        vm.UndoCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == Key.Y && Keyboard.Modifiers == ModifierKeys.Control)
            {
                ContentsRootPanelViewModel? vm = this.DataContext as ContentsRootPanelViewModel;
                if (vm != null)
                {
                    if (vm.RedoCommand.CanExecute(null)) {
                        vm.RedoCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            }
            // With Shift held, the arrow keys scroll the canvas by one line instead of reaching
            // the shapes.
            if (e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Shift))
            {
                if (e.Key == Key.Left) {
                    // Asks WPF to re-evaluate the CanExecute state of commands before the scroll
                    // by one line.
                    CommandManager.InvalidateRequerySuggested();
                    PanelScrollViewer.LineLeft();
                }
                else if (e.Key == Key.Right) {
                    CommandManager.InvalidateRequerySuggested();
                    PanelScrollViewer.LineRight();
                }
                else if (e.Key == Key.Up) {
                    CommandManager.InvalidateRequerySuggested();
                    PanelScrollViewer.LineUp();
                }
                else if (e.Key == Key.Down) {
                    CommandManager.InvalidateRequerySuggested();
                    PanelScrollViewer.LineDown();
                }
            }

            // Plus calls the handler that raises Scale and minus calls the one that lowers it. The
            // handler names are crossed relative to the keys, so check the direction before
            // renaming either one.
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Add) || e.KeyStates == Keyboard.GetKeyStates(Key.OemPlus)) {
                // The sender and arguments are placeholders, because both zoom handlers ignore
                // them.
                gridZoomOut_Click(new object(), new RoutedEventArgs());
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.OemMinus) || e.KeyStates == Keyboard.GetKeyStates(Key.Subtract)) {
                gridZoomIn_Click(new object(), new RoutedEventArgs());
            }

            // Keys are marked handled only while no landscape layout has a list view selection.
            // Otherwise arrow and other keys still reach that list. Portrait and simple layouts
            // are not checked here.
            bool isCanKeyDown = true;
            // FindVisualChildren walks this page's visual tree. One landscape panel with a
            // non-null selected list is enough to leave the event unhandled.
            foreach (RectLayoutLandScape rect in FindVisualChildren<RectLayoutLandScape>(this)) {
                if (rect.selectedListView != null) {
                    isCanKeyDown = false;
                    break;
                }
            }

            if (isCanKeyDown) {
                e.Handled = isCanKeyDown;
            }
        }

        private void gridZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Scale is clamped to the range 0.03 to 1 in steps of 0.01. Example: 0.035 - 0.01
            // gives 0.025, which is raised to 0.03. The "ZoomIn" handler lowers the scale.
            _viewModel.Scale = Math.Max(0.03, Math.Min(1, _viewModel.Scale - 0.01));
        }

        private void gridZoomOut_Click(object sender, RoutedEventArgs e)
        {
            // Raises the scale by 0.01, capped at 1. Example: 0.995 + 0.01 gives 1.
            _viewModel.Scale = Math.Max(0.03, Math.Min(1, _viewModel.Scale + 0.01));
        }

        private void PanelScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only a zoom sets this flag. The flag is cleared after one adjustment, so ordinary
            // user scrolling and the scroll events that the adjustment itself raises are not
            // re-scaled.
            if (_viewModel.IsScrollChanged)
            {
                // LastScale must hold the scale from before the zoom and Scale the new one. Both
                // are read from the view model when the flag is set.
                double beforeScale = _viewModel.LastScale;
                double afterScale = _viewModel.Scale;
                AdjustViewScrollPosition(beforeScale, afterScale);
                // This is cleared after AdjustViewScrollPosition. The ScrollTo calls only queue an
                // offset change, so the next ScrollChanged arrives after the flag is already
                // false.
                _viewModel.IsScrollChanged = false;
            }
        }

        /// <summary>
        /// Keeps the view anchored when the zoom changes. The scrollable range is measured as
        /// extent minus viewport, with the Viewbox margins taken out before scaling and added back
        /// after, because the margins do not scale. Example: extent 2000, margins 100, viewport
        /// 800, scale going from 0.5 to 0.6 gives an old range of 1200 and a new range of
        /// (1900*1.2)+100-800 = 1580. An offset of 600 then maps to 790. When there was no old
        /// range but there is a new one, the view centres on half of the new range. When the new
        /// range is not positive, both offsets go to 0.
        /// </summary>
        private void AdjustViewScrollPosition(double beforeScale, double afterScale)
        {
            // When the scale is unchanged the ratio would be 1, so nothing needs to move.
            // Returning here also skips the division by beforeScale when it is the same value.
            if (beforeScale == afterScale) return;

            // xAxis
            double offsetX = 0;
            // Horizontal margins of the Viewbox. They are removed before the extent is scaled and
            // added back after, because they do not scale with the zoom.
            double extentAddX = mainViewBox.Margin.Left + mainViewBox.Margin.Right;
            
            double extentXBefore = PanelScrollViewer.ExtentWidth - PanelScrollViewer.ViewportWidth;
            double extentXAfter = (PanelScrollViewer.ExtentWidth - extentAddX) * afterScale / beforeScale + extentAddX - PanelScrollViewer.ViewportWidth;
            
            // Both ranges must be positive, so this never divides by zero or maps onto a negative
            // range.
            if (extentXBefore > 0 && extentXAfter > 0) {
                // Keeps the offset at the same fraction of the scrollable range. Example: an
                // offset of 300 in a 1200 range, with a new range of 1580, gives 395.
                offsetX = PanelScrollViewer.HorizontalOffset * extentXAfter / extentXBefore;
            }
            else if (extentXAfter > 0) {
                offsetX = extentXAfter * 0.5;
            }

            // yAxis
            double offsetY = 0;
            double extentAddY = mainViewBox.Margin.Top + mainViewBox.Margin.Bottom;

            double extentYBefore = PanelScrollViewer.ExtentHeight - PanelScrollViewer.ViewportHeight;
            // Same computation as the horizontal axis, using the top and bottom margins and the
            // viewport height.
            double extentYAfter = (PanelScrollViewer.ExtentHeight - extentAddY) * afterScale / beforeScale + extentAddY - PanelScrollViewer.ViewportHeight;
            if (extentYBefore > 0 && extentYAfter > 0)
            {
                offsetY = PanelScrollViewer.VerticalOffset * extentYAfter / extentYBefore;
            }
            else if (extentYAfter > 0)
            {
                offsetY = extentYAfter * 0.5;
            }

            // Both offsets are applied even when one axis did not change, so an axis whose new
            // range is not positive returns to 0.
            PanelScrollViewer.ScrollToHorizontalOffset(offsetX);
            PanelScrollViewer.ScrollToVerticalOffset(offsetY);
        }

        private void Sketchpad_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Only Shift with the wheel scrolls sideways. e.Handled is left unset on both paths.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                // Delta is an int, so /5 is integer division. Example: a standard notch of 120
                // scrolls 24 units, and -120 scrolls -24. Wheeling forward moves left.
                double _scrollDeltaX = e.Delta / 5;
                _scrollDeltaX = PanelScrollViewer.HorizontalOffset - _scrollDeltaX;
                PanelScrollViewer.ScrollToHorizontalOffset(_scrollDeltaX);
                // Re-applies the current vertical offset so that only the horizontal position
                // changes on a Shift+wheel.
                PanelScrollViewer.ScrollToVerticalOffset(PanelScrollViewer.VerticalOffset);
            }
        }

        /// <summary>
        /// Starts an undo snapshot. When the click lands on a layout contour, the previous layout
        /// state is compared with the current one and any difference is pushed as an undo entry.
        /// </summary>
        private void Sketchpad_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Reset on every press, so a press that misses the contours makes the next release do
            // nothing.
            isPjLayout = false;
            // The hit test runs against the whole page. The position must therefore be taken
            // relative to this page, not to the canvas.
            Point pt = e.GetPosition(this);

            // check if mouse clicked a visual shape
            var hitResult = VisualTreeHelper.HitTest(this, pt);
            if (hitResult == null) {
                return;
            }

            if (hitResult.VisualHit is VisualShape hitShape
                && hitShape is VisualRotatedRectangleContour) {
                isPjLayout = true;
            }

            if (isPjLayout)
            {
                // Keeps a copy of the old state from before this press. The old state is
                // re-baselined only when the selected layout has changed since the last press.
                oldPjLayoutViewModelTempPre = _oldLayoutViewModel.Clone();
                try {
                    // A null baseline ID stops both the undo push and the re-baseline for this
                    // press. It is only logged.
                    if (_oldLayoutViewModel.PjLayoutID is null) {
                        throw new InvalidOperationException("ContentsRootPanel.xaml.cs Sketchpad_MouseLeftButtonDown _oldLayoutViewModel.PjLayoutID is null");
                    }
                    // A different ID, or a moved edge, means an edit finished since the last
                    // snapshot. The undo entry is the pair [old, current] in that order.
                    if (!_oldLayoutViewModel.PjLayoutID.Equals(_layoutViewModel.PjLayoutID)
                        || _oldLayoutViewModel.Top != _layoutViewModel.Top
                        || _oldLayoutViewModel.Left != _layoutViewModel.Left
                        || _oldLayoutViewModel.Right != _layoutViewModel.Right
                        || _oldLayoutViewModel.Bottom != _layoutViewModel.Bottom) {
                        // Sends the two live objects rather than copies. The current-selection
                        // object continues to be overwritten in place by later selections.
                        var oldvalue = new List<PjLayoutViewModel>() { _oldLayoutViewModel, _layoutViewModel };
                        WeakReferenceMessenger.Default.Send(oldvalue, MessageToken.ViewContentsDataToUndo);
                    }
                    // The clone was taken before any change in this press, so its ID is the
                    // baseline's ID before the press.
                    if (oldPjLayoutViewModelTempPre.PjLayoutID is null) {
                        throw new InvalidOperationException("ContentsRootPanel.xaml.cs Sketchpad_MouseLeftButtonDown oldPjLayoutViewModelTempPre.PjLayoutID is null");
                    }
                    // Switching to another layout re-baselines the old state to the newly selected
                    // one. A later move of that layout is then compared against its own starting
                    // position.
                    if (!oldPjLayoutViewModelTempPre.PjLayoutID.Equals(_layoutViewModel.PjLayoutID)) {
                        // After this, the baseline is a copy of the newly selected layout, and a
                        // move released later is compared against that starting point.
                        _oldLayoutViewModel = _layoutViewModel.Clone();
                    }
                }
                catch (InvalidOperationException ex) {
                    LogUtils.Error(ex);
                }
            }

            // Clicking the canvas clears list selections in both orientations. isSet is dropped
            // around the reset, so the SelectedItem change is not handled as a user pick.
            foreach (RectLayoutLandScape rect in FindVisualChildren<RectLayoutLandScape>(this))
            {
                // A non-null selectedListView means a list in that panel holds a selection that
                // the click should clear.
                if (rect.selectedListView != null)
                {
                    rect.isSet = false;
                    rect.selectedListView.SelectedItem = null;
                    rect.isSet = true;
                }
            }
            // The same reset for portrait panels. Simple panels are not cleared here.
            foreach (RectLayoutPortrait rect in FindVisualChildren<RectLayoutPortrait>(this))
            {
                if (rect.selectedListView != null)
                {
                    rect.isSet = false;
                    rect.selectedListView.SelectedItem = null;
                    rect.isSet = true;
                }
            }
        }

        private void OnUndoBtnClick(object sender, RoutedEventArgs e) {
            // The toolbar button goes straight to UndoUtils, without a CanExecute check.
            UndoUtils.Undo();
        }

        private void OnRedoBtnClick(object sender, RoutedEventArgs e) {
            // The redo button also bypasses the view model's RedoCommand.
            UndoUtils.Redo();
        }


        /// <summary>
        /// On release, an undo entry is pushed only when the same layout moved. Switching layouts
        /// is handled on the press.
        /// </summary>
        private void Sketchpad_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (isPjLayout)
            {
                try {
                    if (_oldLayoutViewModel.PjLayoutID is null) {
                        throw new InvalidOperationException("ContentsRootPanel.xaml.cs Sketchpad_MouseLeftButtonUp _oldLayoutViewModel.PjLayoutID is null");
                    }
                    // Only a move of the same layout pushes here. The pair is [baseline, current],
                    // the same order as on press.
                    if (_oldLayoutViewModel.PjLayoutID.Equals(_layoutViewModel.PjLayoutID)) {
                        if (_oldLayoutViewModel.Top != _layoutViewModel.Top
                            || _oldLayoutViewModel.Left != _layoutViewModel.Left
                            || _oldLayoutViewModel.Right != _layoutViewModel.Right
                            || _oldLayoutViewModel.Bottom != _layoutViewModel.Bottom) {
                            var oldvalue = new List<PjLayoutViewModel>() { _oldLayoutViewModel, _layoutViewModel };
                            WeakReferenceMessenger.Default.Send(oldvalue, MessageToken.ViewContentsDataToUndo);
                        }
                    }
                }
                catch (InvalidOperationException ex) {
                    LogUtils.Error(ex);
                }
                
                // The press-time snapshot is only valid within one press and release pair.
                oldPjLayoutViewModelTempPre = null;
            }
        }

        /// <summary>
        /// Message handlers are registered on Loaded and removed on Unloaded, so a page that is
        /// reloaded does not receive each message twice. The tokens registered in the constructor
        /// are left out here and are released through UnregisterAllRootPanel.
        /// </summary>
        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            //Layoutの値確認

            WeakReferenceMessenger.Default.Register(this, MessageToken.ContentsModelToView, (object o, PjLayoutViewModel m) => {
                // Each handler below only forwards its payload to one method of this page.
                SetContentsModelToView(m);
            });


            WeakReferenceMessenger.Default.Register(this, MessageToken.TopVisualShape, (object o, VisualShape m) => {
                // SetContentsModelToView sends this message to this same page, so the registration
                // must be active for a model update to reselect the contour.
                TopVisualShape(m);
            });

            //base
            WeakReferenceMessenger.Default.Register(this, MessageToken.TopVisualShapeBaseContents, (object o, string m) => {
                TopVisualShapeBaseContents(m);
            });
            //projectorLayout
            WeakReferenceMessenger.Default.Register(this, MessageToken.TopVisualShapePjLayout, (object o, string m) => {
                TopVisualShapePjLayout(m);
            });

            WeakReferenceMessenger.Default.Register(this, MessageToken.DeleteAllContour, (object o, List<PjLayout> m) => {
                // Removes one contour per stored layout, by its ObjId. This overload takes an ID,
                // while the other removal paths pass a shape.
                foreach (PjLayout pjLayout in m)
                {
                    Sketchpad.RemoveContour(pjLayout.ObjId);
                }
            });

            WeakReferenceMessenger.Default.Register(this, MessageToken.ProjectorMoveUpPjlayoutRect, (object o, DeviceInfoItem m) => {
                // Forwarded to the slot-move methods, which match rows by display text.
                MovePjlayoutItemUp(m);
            });
            WeakReferenceMessenger.Default.Register(this, MessageToken.ProjectorMoveDownPjlayoutRect, (object o, DeviceInfoItem m) => {
                MovePjlayoutItemDown(m);
            });
            WeakReferenceMessenger.Default.Register(this, MessageToken.ProjectorPjlayoutItemUnregister, (object o, DeviceInfoItem m) => {
                PjlayoutItemUnregister(m);
            });
            WeakReferenceMessenger.Default.Register(this, MessageToken.CalculateEdgeToUndo, (object o, CalculateEdgeData m) => {
                // Edge-blending undo goes through UndoCalculateEdgeBlending, which applies the old
                // values, activates the calculation and applies the new ones.
                UndoCalculateEdgeBlending(m);
            });
        }

        /// <summary>
        /// Each Unregister must use the same message type as its Register. A mismatched type
        /// silently leaves the handler attached.
        /// </summary>
        private void UiPage_Unloaded(object sender, RoutedEventArgs e) {
            //この画面を離れる前に、メッセージだまり解放
            WeakReferenceMessenger.Default.Unregister<PjLayoutViewModel, string>(this, MessageToken.ContentsModelToView);

            // Each type argument matches the payload type used in UiPage_Loaded for the same
            // token.
            WeakReferenceMessenger.Default.Unregister<VisualShape, string>(this, MessageToken.TopVisualShape);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.TopVisualShapeBaseContents);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.TopVisualShapePjLayout);
            WeakReferenceMessenger.Default.Unregister<List<PjLayout>, string>(this, MessageToken.DeleteAllContour);

            WeakReferenceMessenger.Default.Unregister<DeviceInfoItem, string>(this, MessageToken.ProjectorMoveUpPjlayoutRect);
            WeakReferenceMessenger.Default.Unregister<DeviceInfoItem, string>(this, MessageToken.ProjectorMoveDownPjlayoutRect);
            WeakReferenceMessenger.Default.Unregister<DeviceInfoItem, string>(this, MessageToken.ProjectorPjlayoutItemUnregister);
            // The DeleteBaseContent and UnregisterAllRootPanel registrations from the constructor
            // are not removed here.
            WeakReferenceMessenger.Default.Unregister<CalculateEdgeData, string>(this, MessageToken.CalculateEdgeToUndo);
        }

        #endregion

    }
}
