/*
 * Draws one layout as a resizable rectangle on a canvas, with a list of stack slots, and accepts
 * projector devices dropped onto a slot. Dependency-property callbacks restyle the inner
 * rectangle: LayoutType sets opacity and dash, OnFocus sets the fill, WrongPosition sets the
 * stroke, and LayoutName sets the label. While focused, edge thumbs resize the control with width
 * and height floors of 1920 and 1080, and releasing a thumb calls FormatCamLayoutPosition.
 * DragOver stores the first "---" slot in Stack, and Drop checks the device against projectors
 * already registered in the same content area, using the IsSimProjector value chosen in Loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Models;
using Wpf.Ui;
using LorviZa.ViewModels;

namespace LorviZa.Utilities
{
    /// <summary>
    /// RectLayoutSimple.xaml 的交互逻辑
    /// </summary>
    public partial class RectLayoutSimple : UserControl
    {
        /// <summary>
        /// Static brushes are shared by every instance: unfocused fill, normal stroke, focused
        /// fill, and the red stroke used while WrongPosition is true.
        /// </summary>
        private static SolidColorBrush defaultBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF2f2f2f"));
        private static SolidColorBrush defaultStrokeBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFe0e0e0"));
        private static SolidColorBrush onFocusBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF355a65"));
        private static SolidColorBrush wrongBrush = new SolidColorBrush(Colors.Red);

        /// <summary>
        /// Only the parameterized constructor sets this. The drag handlers, Loaded and the
        /// PjLayoutId setter read its Items, mask flags and PjLayoutId.
        /// </summary>
        StackListViewItemViewModel _viewModel;

        public string cameraId = string.Empty;

        /// <summary>
        /// stackList_SelectionChanged compares each sibling's PjLayoutId with this field to tell
        /// this control apart from the others.
        /// </summary>
        private string pjLayoutId = string.Empty;

        //PJ工程配置中的PjLayoutID
        public string PjLayoutId
        {
            get => pjLayoutId;
            // The setter also copies the id into the view model, because Loaded and Drop read it
            // from there.
            set{ pjLayoutId = value; _viewModel.PjLayoutId = value; }
        }

        /// <summary>
        /// Drop fills this slot. userControl_DragOver sets it to the first item whose Text is
        /// "---".
        /// </summary>
        public StackListViewItemModel Stack { get; set; }

        public string delDeviceId = "";

        /// <summary>
        /// Holds the edge dragged last: 0 left, 1 top, 2 right, 3 bottom, and -1 until a thumb
        /// moves.
        /// </summary>
        public int thumbMoveSide = -1;

        /// <summary>
        /// Decides which lists Drop queries and which device field must exist. When true, Drop uses
        /// the Sim content-area list, AllObjectList(true) and iiaPjVirtualDevice; otherwise the
        /// plain list, AllObjectList(false) and iiaPjDevice. UserControl_Loaded sets it.
        /// </summary>
        bool IsSimProjector = false;

        public int LayoutType
        {
            get { return (int)GetValue(LayoutTypeProperty); }
            set { SetValue(LayoutTypeProperty, value); }
        }
        public static readonly DependencyProperty LayoutTypeProperty =
            DependencyProperty.Register("LayoutType", typeof(int), typeof(RectLayoutSimple),
            new PropertyMetadata(-1, new PropertyChangedCallback(OnLayoutTypeChanged)));
        /// <summary>
        /// Values 2 and 4 give opacity 0.8 with a solid stroke, 1 gives 0.5 solid, and 3 gives 0.5
        /// with dash array {3}. Any other value, including the default -1, leaves the look
        /// unchanged.
        /// </summary>
        private static void OnLayoutTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayoutSimple rectShapeSimple = d as RectLayoutSimple;

            try
            {
                if (rectShapeSimple == null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage("rectLayout is null"));
                if ((int)e.NewValue == 2 || (int)e.NewValue == 4)
                {
                    rectShapeSimple.Opacity = 0.8;
                    rectShapeSimple.layoutRect.StrokeDashArray = new DoubleCollection();
                }
                else if ((int)e.NewValue == 1)
                {
                    rectShapeSimple.Opacity = 0.5;
                    rectShapeSimple.layoutRect.StrokeDashArray = new DoubleCollection();
                }
                else if ((int)e.NewValue == 3)
                {
                    rectShapeSimple.Opacity = 0.5;
                    rectShapeSimple.layoutRect.StrokeDashArray = new DoubleCollection
                    {
                        3.0
                    };
                }
            }
            catch (InvalidOperationException ex)
            {
                // Invoke runs synchronously on the UI thread, so the error dialog with continue
                // and end choices closes before the exception is logged. A false result shuts the
                // application down.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (result != null && !(bool)result)
                    {
                        Application.Current.Shutdown();
                    }
                });
                LogUtils.Error(ex);
            }
        }

        public int ArrangementMode
        {
            get { return (int)GetValue(ArrangementModeProperty); }
            set { SetValue(ArrangementModeProperty, value); }
        }

        public static readonly DependencyProperty ArrangementModeProperty =
            DependencyProperty.Register("ArrangementMode", typeof(int), typeof(RectLayoutSimple),
            new PropertyMetadata(0, new PropertyChangedCallback(OnArrangementModeChanged)));

        private static void OnArrangementModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayoutSimple rectShapeSimple = d as RectLayoutSimple;
            try
            {
                if (rectShapeSimple == null)
                    throw new InvalidOperationException("RectLayoutSimple.xaml.cs OnArrangementModeChanged rectLayout is null");

                if (rectShapeSimple.OnFocus && rectShapeSimple.LayoutType != 4)
                {
                    if ((int)e.NewValue == -1)
                    {
                        return;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// OnFocus sets the fill and also gates resizing: the thumb handlers change size only while
        /// it is true.
        /// </summary>
        public bool OnFocus
        {
            get { return (bool)GetValue(OnFocusProperty); }
            set { SetValue(OnFocusProperty, value); }
        }

        public static readonly DependencyProperty OnFocusProperty =
            DependencyProperty.Register("OnFocus", typeof(bool), typeof(RectLayoutSimple),
            new PropertyMetadata(false, new PropertyChangedCallback(OnFocusChanged)));

        private static void OnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayoutSimple rectShapeSimple = d as RectLayoutSimple;
            try
            {
                if (rectShapeSimple == null)
                    throw new InvalidOperationException("RectLayoutSimple.xaml.cs OnFocusChanged rectLayout is null");
                if ((bool)e.NewValue)
                {
                    // Losing focus restores the default fill. The stroke is left to WrongPosition
                    // and LayoutType.
                    rectShapeSimple.layoutRect.Fill = onFocusBrush;

                    if (rectShapeSimple.LayoutType == 4 || rectShapeSimple.ArrangementMode == -1)
                        return;
                }
                else
                {
                    rectShapeSimple.layoutRect.Fill = defaultBrush;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        public string LayoutName
        {
            get { return (string)GetValue(LayoutNameProperty); }
            set { SetValue(LayoutNameProperty, value); }
        }

        public static readonly DependencyProperty LayoutNameProperty =
            DependencyProperty.Register("LayoutName", typeof(string), typeof(RectLayoutSimple),
            new PropertyMetadata(new PropertyChangedCallback(OnLayoutNameChanged)));

        private static void OnLayoutNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayoutSimple rectShapeSimple = d as RectLayoutSimple;

            try
            {
                if (rectShapeSimple == null)
                    throw new InvalidOperationException("RectLayoutSimple.xaml.cs OnLayoutNameChanged rectLayout is null");
                // Clearing LayoutName to null shows an empty name.
                rectShapeSimple.txtLayoutName.Text = e.NewValue?.ToString() ?? string.Empty;
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        public bool WrongPosition
        {
            get { return (bool)GetValue(WrongPositionProperty); }
            set { SetValue(WrongPositionProperty, value); }
        }

        public static readonly DependencyProperty WrongPositionProperty =
            DependencyProperty.Register("WrongPosition", typeof(bool), typeof(RectLayoutSimple),
            new PropertyMetadata(false, new PropertyChangedCallback(OnWrongPositionChanged)));

        private static void OnWrongPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayoutSimple rectShapeSimple = d as RectLayoutSimple;
            try
            {
                if (rectShapeSimple == null)
                    throw new InvalidOperationException("RectLayoutSimple.xaml.cs OnWrongPositionChanged rectLayout is null");
                // True gives a red stroke dashed with {5}, and false gives a solid stroke with the
                // default brush. LayoutType also writes StrokeDashArray, so whichever of the two
                // changes last decides the dash pattern.
                if ((bool)e.NewValue)
                {
                    rectShapeSimple.layoutRect.StrokeDashArray = new DoubleCollection
                        {
                        5.0
                    };
                    rectShapeSimple.layoutRect.Stroke = wrongBrush;
                }
                else
                {
                    rectShapeSimple.layoutRect.StrokeDashArray = new DoubleCollection();
                    rectShapeSimple.layoutRect.Stroke = defaultStrokeBrush;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        public double origTop = 0;

        public double origLeft = 0;

        public double origWidth = 0;

        public double origHeight = 0;


        /// <summary>
        /// True from ThumbOnMouseDown until ThumbOnMouseUp.
        /// </summary>
        public bool thumbMouseDown = false;

        public RectLayoutSimple()
        {
            InitializeComponent();
        }

        public RectLayoutSimple(StackListViewItemViewModel stackListViewItemViewModel)
        {
            // DataContext is assigned before InitializeComponent, so XAML bindings see the view
            // model when the elements are created. The view model then gets a back-reference to
            // this control.
            _viewModel = stackListViewItemViewModel;
            DataContext = _viewModel;
            InitializeComponent();
            _viewModel.rectLayoutSimple = this;
        }

        /// <summary>
        /// Top and Height change together so the bottom edge stays fixed. Example with Top 100 and
        /// Height 1200: a change of 50 gives Top 150 and Height 1150, because both checks pass.
        /// </summary>
        private void TopThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = 1;
                double yadjust = this.Height - e.VerticalChange;
                if (yadjust >= 1080.0 && Canvas.GetTop(this) + e.VerticalChange >= 0.0)
                {
                    this.Height -= e.VerticalChange;
                    Canvas.SetTop(this, Canvas.GetTop(this) + e.VerticalChange);
                }
                else if (yadjust < 1080.0)
                {
                    // Here the height would drop under 1080. With change 200 from Top 100 and
                    // Height 1200, Top becomes 100 + 1200 − 1080 = 220 and Height becomes 1080, so
                    // the bottom stays at 1300.
                    Canvas.SetTop(this, Canvas.GetTop(this) + this.Height - 1080.0);
                    this.Height = 1080.0;
                }
                else if (Canvas.GetTop(this) + e.VerticalChange < 0.0)
                {
                    // Here the top would go above 0. With change −150 from Top 100, Height becomes
                    // 100 + 1200 = 1300 and Top becomes 0, so the bottom again stays at 1300.
                    this.Height = Canvas.GetTop(this) + this.Height;
                    Canvas.SetTop(this, 0.0);
                }
            }
        }

        private void BottomThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Unlike the other three thumbs, this side is recorded before the focus check, so it
            // updates even when the control is unfocused.
            thumbMoveSide = 3;
            if (OnFocus)
            {
                // Only Height changes. A drag that would take it below 1080 sets it to exactly
                // 1080, for example Height 1100 with change −50 gives 1080.
                double yadjust = this.Height + e.VerticalChange;
                if (yadjust >= 1080.0)
                {
                    this.Height += e.VerticalChange;
                }
                else if (yadjust < 1080.0)
                {
                    this.Height = 1080.0;
                }
            }
        }

        /// <summary>
        /// Horizontal counterpart of TopThumb: Left and Width move together so the right edge stays
        /// fixed, with Width floored at 1920 and Left at 0. Example: Left 50, Width 2000 and change
        /// −80 would put Left at −30, so the last branch sets Width to 2050 and Left to 0.
        /// </summary>
        private void LeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = 0;
                double xadjust = this.Width - e.HorizontalChange;
                if (xadjust >= 1920.0 && Canvas.GetLeft(this) + e.HorizontalChange >= 0)
                {
                    this.Width -= e.HorizontalChange;
                    Canvas.SetLeft(this, Canvas.GetLeft(this) + e.HorizontalChange);
                }
                else if (xadjust < 1920.0)
                {
                    Canvas.SetLeft(this, Canvas.GetLeft(this) + this.Width - 1920.0);
                    this.Width = 1920.0;
                }
                else if (Canvas.GetLeft(this) + e.HorizontalChange < 0.0)
                {
                    this.Width = Canvas.GetLeft(this) + this.Width;
                    Canvas.SetLeft(this, 0.0);
                }
            }
        }

        private void RightThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = 2;
                // Only Width changes. Anything that would fall below 1920 is set to exactly 1920.
                double xadjust = this.Width + e.HorizontalChange;
                if (xadjust >= 1920.0)
                {
                    this.Width += e.HorizontalChange;
                }
                else if (xadjust < 1920.0)
                {
                    this.Width = 1920.0;
                }
            }
        }

        /// <summary>
        /// Releases the capture taken in ThumbOnMouseDown, then calls FormatCamLayoutPosition so
        /// the owner can rearrange positions after a resize. The delegate is called even when the
        /// sender is not a Thumb, which is only logged.
        /// </summary>
        private void ThumbOnMouseUp(object sender, MouseEventArgs e)
        {
            Thumb thumb = sender as Thumb;
            thumbMouseDown = false;
            try
            {
                if (thumb == null)
                    throw new InvalidOperationException("RectLayoutSimple.xaml.cs ThumbOnMouseUp thumb is null");
                thumb.ReleaseMouseCapture();
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
            FormatCamLayoutPosition();
        }

        // Define a method to be passed which will format the hit layouts
        public Action FormatCamLayoutPosition;

        private void ThumbOnMouseDown(object sender, MouseEventArgs e)
        {
            Thumb thumb = sender as Thumb;
            thumbMouseDown = true;

            try
            {
                if (thumb == null)
                    throw new InvalidOperationException("RectLayoutSimple.xaml.cs ThumbOnMouseDown thumb is null");
                // Capturing the mouse keeps drag events going to the thumb when the pointer moves
                // off it.
                thumb.CaptureMouse();
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// 上移/下移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_KeyDown(object sender, KeyEventArgs e)
        {
            StackListViewItemModel neighbourItem = new StackListViewItemModel();
            StackListViewItemModel selectedItem = new StackListViewItemModel();
            // Up and Down swap the selected item with its neighbour in Items. Example: Items [A,
            // B, C] with B selected becomes [B, A, C] on Up and [A, C, B] on Down. At the matching
            // end of the list nothing moves.
            if (e.Key == Key.Up)
            {
                if (DataContext is StackListViewItemViewModel stackListViewItemViewModel)
                {
                    if (stackListViewItemViewModel.SelectedItem != null)
                    {
                        int i = stackListViewItemViewModel.Items.IndexOf(stackListViewItemViewModel.SelectedItem);
                        if (i > 0)
                        {
                            neighbourItem = stackListViewItemViewModel.Items[i - 1];
                            selectedItem = stackListViewItemViewModel.SelectedItem;
                            stackListViewItemViewModel.Items[i - 1] = selectedItem;
                            stackListViewItemViewModel.Items[i] = neighbourItem;
                            // Selection is assigned again after the two replacements so the moved
                            // item stays selected.
                            stackListViewItemViewModel.SelectedItem = selectedItem;
                        }
                    }
                }
                // Handled is set even when nothing moved, so the ListView does not also move its
                // selection on the arrow key.
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                if (DataContext is StackListViewItemViewModel stackListViewItemViewModel)
                {
                    if (stackListViewItemViewModel.SelectedItem != null)
                    {
                        int i = stackListViewItemViewModel.Items.IndexOf(stackListViewItemViewModel.SelectedItem);
                        if (i < stackListViewItemViewModel.Items.Count - 1)
                        {
                            neighbourItem = stackListViewItemViewModel.Items[i + 1];
                            selectedItem = stackListViewItemViewModel.SelectedItem;
                            stackListViewItemViewModel.Items[i + 1] = selectedItem;
                            stackListViewItemViewModel.Items[i] = neighbourItem;
                            stackListViewItemViewModel.SelectedItem = selectedItem;
                        }
                    }
                }
                e.Handled = true;
            }

        }

        private void StackName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void stackList_Selected(object sender, RoutedEventArgs e)
        {

        }

        public string pjLayoutIdTemp = string.Empty;
        /// <summary>
        /// The ListView in this control whose selection changed last. Sibling controls clear it so
        /// that only one layout keeps a selected slot.
        /// </summary>
        public ListView selectedListView;
        /// <summary>
        /// Re-entrancy guard: it is cleared while another control's selection is reset, so that
        /// control's handler returns at once instead of clearing the others in turn.
        /// </summary>
        public bool isSet = true;
        private void stackList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isSet)
                return;
            // The ! only silences nullable analysis. as still yields null for a sender that is not
            // a ListView, and the next check handles that.
            var listView = (sender as ListView)!;
            if (listView == null)
            {
                selectedListView = null;
                return;
            }
            selectedListView = listView;
            // Walks the RectLayoutSimple controls under the same parent. This control is skipped
            // because its PjLayoutId matches its own field; every other one with a recorded list
            // has its selection cleared.
            foreach (var item in Utilities.FindVisualChildren<RectLayoutSimple>(this.Parent))
            {

                if (!item.PjLayoutId.Equals(pjLayoutId) && item.selectedListView != null)
                {
                    item.isSet = false;
                    item.selectedListView.SelectedItem = null;
                    item.isSet = true;
                }
            }
        }
        /// <summary>
        /// Clicking the rectangle clears the selection in every ListView inside this control except
        /// selectedListView.
        /// </summary>
        private void layoutRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            foreach (var item in Utilities.FindVisualChildren<ListView>(this))
            {
                if (item != selectedListView)
                    item.SelectedItem = null;
            }
        }
        /// <summary>
        /// Holds the last device Drop accepted from the drag data.
        /// </summary>
        public DeviceInfoItem deviceInfoItem;
        #region Drop事件
        /// <summary>
        /// 投影机拖拽完成后执行事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void userControl_Drop(object sender, DragEventArgs e)
        {
            // Masks are cleared first so no slot stays highlighted, whatever the outcome of the
            // drop.
            foreach (var item in _viewModel.Items)
            {
                item.IsShowMask = false;
            }
            // Only a layout with a slot whose Text is "---" accepts a drop. The data must be a
            // DeviceInfoItem offered with the Copy effect.
            if (_viewModel.Items.Any(x => x.Text.Equals("---")))
            {
                if (e.Effects == DragDropEffects.Copy)
                {
                    if (e.Data.GetData(typeof(DeviceInfoItem)) is DeviceInfoItem devItem)
                    {
                        deviceInfoItem = devItem;
                        // A device that is already linked is not placed again; that branch only
                        // hides the mask.
                        if (!deviceInfoItem.IsLinkDevice)
                        {
                            // Stack comes from DragOver and must still match some item's Text.
                            if (Stack != null && _viewModel.Items.Where(x => x.Text.Equals(Stack.Text)).ToList().Count() > 0)
                            {
                                bool isNice = true;
                                //布局配置
                                List<BaseObject> allObject = new List<BaseObject>();
                                ContentsOutlineObject? contentsOutlineObject = null;
                                ContentsOutlineSimObject? contentsOutlineSimObject = null;
                                if (!IsSimProjector)
                                {
                                    // Finds the content area whose layouts include this control's
                                    // PjLayoutId. It then collects projector objects that either
                                    // have no parent or are parented to one of that area's
                                    // layouts.
                                    List<ContentsOutlineObject> contentsOutlineList = IIAController.Controller.MasterDataManager.Default.ContentAreaList(false);
                                    contentsOutlineObject = contentsOutlineList.FirstOrDefault(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(_viewModel.PjLayoutId)));
                                    allObject = IIAController.Controller.MasterDataManager.Default.AllObjectList(false).FindAll(x => (string.IsNullOrEmpty(x.ParentId) || (contentsOutlineObject != null && contentsOutlineObject.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(x.ParentId)))) && x.ObjType == ObjectTypes.Projector);
                                }
                                else if (IsSimProjector)
                                {
                                    List<ContentsOutlineSimObject> contentsOutlineSimList = IIAController.Controller.MasterDataManager.Default.ContentAreaSimList(true);
                                    contentsOutlineSimObject = contentsOutlineSimList.FirstOrDefault(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(_viewModel.PjLayoutId)));
                                    allObject = IIAController.Controller.MasterDataManager.Default.AllObjectList(true).FindAll(x => (string.IsNullOrEmpty(x.ParentId) || (contentsOutlineSimObject != null && contentsOutlineSimObject.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(x.ParentId)))) && x.ObjType == ObjectTypes.Projector);

                                }
                                // With this ordering, the first registered projector found below
                                // is the one with the lowest ObjNumId.
                                allObject = allObject.OrderBy(x => x.ObjNumId).ToList();
                                // Without a matching content area no device checks run, and isNice
                                // stays true.
                                if (contentsOutlineObject != null || contentsOutlineSimObject != null)
                                {
                                    string parentId = string.Empty;
                                    // Picks the first projector that already appears in the
                                    // DevicseID of any layout in the area. That projector is the
                                    // reference the dragged device is compared with.
                                    foreach (var item in allObject)
                                    {
                                        if (contentsOutlineObject != null)
                                        {
                                            if (!contentsOutlineObject!.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID!.Any(j => j.Equals(item.ObjId)))) continue;
                                            parentId = item.ObjId;
                                            break;
                                        }
                                        else if (contentsOutlineSimObject != null)
                                        {
                                            if (contentsOutlineSimObject!.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID!.Any(j => j.Equals(item.ObjId))))
                                            {
                                                parentId = item.ObjId;
                                                break;
                                            }
                                        }
                                        
                                    }
                                    if (!string.IsNullOrEmpty(parentId))
                                    {
                                        ProjectorController parentController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, parentId) as ProjectorController;
                                        ProjectorController draggingController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, devItem.DeviceID) as ProjectorController;
                                        // The dragged device must agree with the reference on
                                        // whether RmiaModelInfo.DisplayDevice equals 2. A mismatch
                                        // shows the registration error and rejects the drop. Real
                                        // devices are compared first, then virtual ones.
                                        if (parentController!.iiaPjDevice != null && draggingController!.iiaPjDevice != null)
                                        {
                                            var parentRec = parentController.iiaPjDevice.RmiaModelInfo.DisplayDevice == 2;
                                            var draggingRec = draggingController.iiaPjDevice.RmiaModelInfo.DisplayDevice == 2;
                                            if (parentRec != draggingRec)
                                            {
                                                isNice = false;
                                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_CA_DevRegistErrorCode, "", "");
                                            }
                                        }
                                        else if (parentController!.iiaPjVirtualDevice != null && draggingController!.iiaPjVirtualDevice != null)
                                        {
                                            var parentRec = parentController.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice == 2;
                                            var draggingRec = draggingController.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice == 2;
                                            if (parentRec != draggingRec)
                                            {
                                                isNice = false;
                                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_CA_DevRegistErrorCode, "", "");
                                            }
                                        }
                                        else
                                        {
                                            // Neither the real nor the virtual device exists on
                                            // both controllers, so a connection error is shown and
                                            // the drop is rejected.
                                            isNice = false;
                                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_ConnectionErrorCode, "", "");
                                        }

                                    }
                                    else
                                    {
                                        // When no projector is registered in the area yet, the
                                        // dragged device only needs the device object matching
                                        // IsSimProjector.
                                        ProjectorController draggingController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, devItem.DeviceID) as ProjectorController;
                                        if (!IsSimProjector)
                                        {
                                            if (draggingController.iiaPjDevice == null)
                                            {
                                                isNice = false;
                                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_ConnectionErrorCode, "", "");
                                            }
                                        }
                                        else if (IsSimProjector)
                                        {
                                            if (draggingController.iiaPjVirtualDevice == null)
                                            {
                                                isNice = false;
                                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_ConnectionErrorCode, "", "");
                                            }
                                        }
                                    }
                                }


                                if (isNice)
                                {
                                    // The slot is found again by Index, and both it and Stack
                                    // receive the device id and name.
                                    var stackListViewItemModel = _viewModel.Items.FirstOrDefault(x => x.Index.Equals(Stack.Index));
                                    try
                                    {
                                        if (stackListViewItemModel == null)
                                            throw new InvalidOperationException("RectLayoutSimple.xaml.xaml.cs userControl_Drop stackListViewItemModel is null");
                                        stackListViewItemModel.DeviceID = devItem.DeviceID;
                                        stackListViewItemModel.Text = devItem.DeviceName;
                                        Stack.DeviceID = devItem.DeviceID;
                                        Stack.Text = devItem.DeviceName;
                                        // After the write, listeners get LinkedToDevice and the
                                        // registered count goes up by one. The device is marked
                                        // linked, so a later drop of it only hides the mask.
                                        WeakReferenceMessenger.Default.Send<object, string>(this, MessageToken.LinkedToDevice);
                                        _viewModel.RegPjLayoutNum++;
                                        _viewModel.IsShowMask_Simple = false;
                                        devItem.IsLinkDevice = true;
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        LogUtils.Error(ex);
                                    }
                                }

                            }
                        }
                        else
                        {
                            _viewModel.IsShowMask_Simple = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 投影机拖拽时接触 区域时执行事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void userControl_DragOver(object sender, DragEventArgs e)
        {
            _ = (RectLayoutSimple)sender;
            // With a free "---" slot, the whole-control mask shows. For a Copy drag of a
            // DeviceInfoItem, the first free slot is also highlighted and stored in Stack for
            // Drop. Without a free slot, the mask is hidden.
            if (_viewModel.Items.Any(x => x.Text.Equals("---")))
            {
                _viewModel.IsShowMask_Simple = true;
                if (sender is RectLayoutSimple)
                {
                    if(e.Effects == DragDropEffects.Copy)
                    {
                        if (e.Data.GetData(typeof(DeviceInfoItem)) is DeviceInfoItem GridItem)
                        {

                            var stack = _viewModel.Items.FirstOrDefault(x => x.Text.Equals("---"));
                            if (stack != null)
                            {
                                stack.IsShowMask = true;
                                Stack = stack;
                            }
                        }
                    }
                }
            }
            else
            {
                _viewModel.IsShowMask_Simple = false;
            }

        }

        private void userControl_DragLeave(object sender, DragEventArgs e)
        {
            // Leaving the control hides the whole-control mask. Slot masks stay set until Drop
            // clears them.
            _viewModel.IsShowMask_Simple = false;
        }

        /// <summary>
        /// 矩形框DragLeave事件不触发UserControl的DragLeave事件，故写次事件用于阻塞
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rectangle_DragLeave(object sender, DragEventArgs e)
        {
            // Marking the event handled stops it from bubbling to userControl_DragLeave, so moving
            // between the rectangle and the rest of the control does not hide the mask.
            e.Handled = true;
        }
        #endregion
        #region UserControl

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // IsSimProjector is chosen by the runtime type of the content area that owns
            // PjLayoutId. With no view model, an empty id or another type, it keeps its current
            // value, which starts as false.
            if (_viewModel != null&&!string.IsNullOrEmpty(_viewModel.PjLayoutId))
            {
                var obj = IIAController.Controller.MasterDataManager.Default.GetContentAreasByPjLayoutId(_viewModel.PjLayoutId);
                if (obj is ContentsOutlineObject)
                {
                    IsSimProjector = false;
                }
                else if (obj is ContentsOutlineSimObject)
                {
                    IsSimProjector = true;
                }
            }
        }

        #endregion
    }
}
