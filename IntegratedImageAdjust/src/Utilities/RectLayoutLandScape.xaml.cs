/*
 * A WPF user control that draws one projector layout rectangle on a canvas, holding a list of
 * stack slots, which the user can resize and fill by dragging devices onto it. Dependency property
 * callbacks restyle the inner layoutRect and name text whenever LayoutType, OnFocus, WrongPosition
 * or LayoutName change. The four thumb handlers resize the control with a floor of 1920 by 1080,
 * keeping Top and Left at or above 0, and record the dragged side in thumbMoveSide; releasing a
 * thumb calls FormatCamLayoutPosition. Drag-over handlers mark a target slot through IsShowMask
 * and Stack, and the drop handler reads Stack, checks the device against the content area, writes
 * it into the slot and sends a LinkedToDevice message. UserControl_Loaded sets IsSimProjector,
 * which decides whether the drop checks use simulated or real data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using LorviZa.Model;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels;
using LorviZa.Views.Windows;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Controls;
using LorviZa.Controller;
using static LorviZa.Controller.ProjectManager;
using LorviZa.Models;
using System.Net.Mail;
using System.Windows.Input;
using System.Windows.Media;
using GarvoLio.Data;
using IIAController.Controller;
using System.Buffers;
using LorviZa.IntegratedImageAdjust;

namespace LorviZa.Utilities
{
    public partial class RectLayoutLandScape : UserControl
    {
        /// <summary>
        /// Static brushes shared by every instance: the unfocused fill, the normal stroke, the
        /// focused fill and the stroke shown for a wrong position.
        /// </summary>
        private static SolidColorBrush defaultBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF2f2f2f"));
        private static SolidColorBrush defaultStrokeBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFe0e0e0"));
        private static SolidColorBrush onFocusBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF355a65"));
        private static SolidColorBrush wrongBrush = new SolidColorBrush(Colors.Red);
        public string cameraId = string.Empty;
        /// <summary>
        /// Set only by the view-model constructor; the PjLayoutId setter and the drag and drop
        /// handlers dereference it, so instances made with the parameterless constructor must not
        /// reach those paths.
        /// </summary>
        private StackListViewItemViewModel _viewModel;
        /// <summary>
        /// Set in UserControl_Loaded from the content area type; false until then, so drops before
        /// Loaded use the non-simulated lists.
        /// </summary>
        private bool IsSimProjector = false;
        public double origTop = 0, origLeft = 0, origWidth = 0, origHeight = 0;
        /// <summary>
        /// True from ThumbOnMouseDown until ThumbOnMouseUp, so other code can tell whether a resize
        /// drag is in progress.
        /// </summary>
        public bool thumbMouseDown = false;
        /// <summary>
        /// Called on every thumb release; it must be assigned before the first resize, because
        /// Invoke on a null delegate throws.
        /// </summary>
        public Action FormatCamLayoutPosition;
        /// <summary>
        /// Holds the last DeviceInfoItem read from a drop, replaced on each drop that carries one.
        /// </summary>
        public DeviceInfoItem deviceInfoItem = new DeviceInfoItem();
        /// <summary>
        /// The ListView inside this control that last raised SelectionChanged;
        /// layoutRect_MouseLeftButtonDown keeps its selection and clears every other list.
        /// </summary>
        public ListView selectedListView = new ListView();
        private string pjLayoutId = string.Empty;
        public string delDeviceId = "";
        /// <summary>
        /// Side of the last thumb drag: 0 left, 1 top, 2 right, 3 bottom; -1 until a thumb has been
        /// dragged.
        /// </summary>
        public int thumbMoveSide = -1;
        /// <summary>
        /// Cleared by a sibling instance while it nulls this control's selection, so
        /// stackList_SelectionChanged returns early instead of clearing selections in the other
        /// instances in turn.
        /// </summary>
        public bool isSet = true;


        public RectLayoutLandScape()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// DataContext is set before InitializeComponent so the XAML bindings resolve against the
        /// view model when created, and the view model gets a reference back to this control.
        /// </summary>
        public RectLayoutLandScape(StackListViewItemViewModel stackListViewItemViewModel)
        {
            _viewModel = stackListViewItemViewModel;
            DataContext = _viewModel;
            this.InitializeComponent();
            _viewModel.rectLayoutLandScape = this;

        }


        /// <summary>
        /// Mirrors every value into the view model; the selection handler compares it to tell
        /// sibling layouts apart, and Loaded and the drop checks look up the content area by it.
        /// </summary>
        public string PjLayoutId
        {
            get
            {
                return pjLayoutId;
            }

            set
            {
                pjLayoutId = value;
                _viewModel.PjLayoutId = value;
            }
        }

        /// <summary>
        /// The slot a drag is currently aimed at, set by userControl_DragOver or panel_DragOver and
        /// read by userControl_Drop to decide which slot gets the device.
        /// </summary>
        public StackListViewItemModel Stack { get; set; }

        public static readonly DependencyProperty LayoutTypeProperty =
        DependencyProperty.Register("LayoutType", typeof(int),
        typeof(RectLayoutLandScape), new PropertyMetadata(-1, new PropertyChangedCallback(OnLayoutTypeChanged)));
        public int LayoutType
        {
            get { return (int)GetValue(LayoutTypeProperty); }
            set { SetValue(LayoutTypeProperty, value); }
        }
        /// <summary>
        /// Main and sub stacks get opacity 0.8 and a solid stroke, additional screens 0.5 and
        /// solid, unused screens 0.5 with dashes of 3; any other value leaves the look as it was.
        /// OnWrongPositionChanged also writes StrokeDashArray, so whichever property changed last
        /// sets the dash pattern.
        /// </summary>
        private static void OnLayoutTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayoutLandScape rectLayout = d as RectLayoutLandScape;
            try
            {
                if (rectLayout == null)
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"rectLayout is null"));

                if ((int)e.NewValue == (int)LayoutTypes.MainStack || (int)e.NewValue == (int)LayoutTypes.SubStack)
                {
                    rectLayout.Opacity = 0.8;
                    rectLayout.layoutRect.StrokeDashArray = new DoubleCollection();
                }
                else if ((int)e.NewValue == (int)LayoutTypes.AdditionalScreen)
                {
                    rectLayout.Opacity = 0.5;
                    rectLayout.layoutRect.StrokeDashArray = new DoubleCollection();
                }
                else if ((int)e.NewValue == (int)LayoutTypes.NoUseScreen)
                {
                    rectLayout.Opacity = 0.5;
                    rectLayout.layoutRect.StrokeDashArray = new DoubleCollection() { 3 };
                }
            }
            catch (InvalidOperationException ex)
            {
                // Runs the dialog on the UI thread; a false answer shuts the application down,
                // while true or null lets it continue, and the error is logged once the dialog has
                // closed.
                App.Current.Dispatcher.Invoke(() =>
                {
                    bool? dialogResult = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (dialogResult != null)
                    {
                        bool? dialogResultparsed = dialogResult;
                        if (dialogResultparsed == false)
                        {
                            System.Windows.Application.Current.Shutdown();
                        }
                    }
                });
                LogUtils.Error(ex);
            }
        }


        public static readonly DependencyProperty ArrangementModeProperty =
          DependencyProperty.Register("ArrangementMode", typeof(int),
          typeof(RectLayoutLandScape), new PropertyMetadata(0, new PropertyChangedCallback(OnArrangementModeChanged)));
        public int ArrangementMode
        {
            get { return (int)GetValue(ArrangementModeProperty); }
            set { SetValue(ArrangementModeProperty, value); }
        }
        /// <summary>
        /// Only checks the target type and logs; a change of ArrangementMode has no visual effect
        /// here.
        /// </summary>
        private static void OnArrangementModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayoutLandScape rectLayout = d as RectLayoutLandScape;
            try
            {
                if (rectLayout == null)
                    throw new InvalidOperationException("RectLayoutLandScape.cs OnArrangementModeChanged rectLayout is null");
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }


        public static readonly DependencyProperty OnFocusProperty =
         DependencyProperty.Register("OnFocus", typeof(bool),
         typeof(RectLayoutLandScape), new PropertyMetadata(false, new PropertyChangedCallback(OnFocusChanged)));
        public bool OnFocus
        {
            get { return (bool)GetValue(OnFocusProperty); }
            set { SetValue(OnFocusProperty, value); }
        }
        /// <summary>
        /// Swaps layoutRect's fill between the focus brush and the default brush; the thumb
        /// handlers also read OnFocus and only resize while it is true.
        /// </summary>
        private static void OnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayoutLandScape rectLayout = d as RectLayoutLandScape;
            try
            {
                if (rectLayout == null)
                    throw new InvalidOperationException("RectLayoutLandScape.cs OnFocusChanged rectLayout is null");

                bool newValue = (bool)e.NewValue;
                if (newValue)
                {
                    rectLayout.layoutRect.Fill = onFocusBrush;
                }
                else
                {
                    rectLayout.layoutRect.Fill = defaultBrush;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }


        public static readonly DependencyProperty LayoutNameProperty =
         DependencyProperty.Register("LayoutName", typeof(string),
         typeof(RectLayoutLandScape), new PropertyMetadata(null, new PropertyChangedCallback(OnLayoutNameChanged)));
        public string LayoutName
        {
            get { return (string)GetValue(LayoutNameProperty); }
            set { SetValue(LayoutNameProperty, value); }
        }
        /// <summary>
        /// LayoutName is copied straight into txtLayoutName on each change.
        /// </summary>
        private static void OnLayoutNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayoutLandScape rectLayout = d as RectLayoutLandScape;
            try
            {
                if (rectLayout == null)
                    throw new InvalidOperationException("RectLayoutLandScape.cs OnLayoutNameChanged rectLayout is null");

                // Clearing LayoutName to null shows an empty name.
                rectLayout.txtLayoutName.Text = e.NewValue?.ToString() ?? string.Empty;
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }


        public static readonly DependencyProperty WrongPositionProperty =
         DependencyProperty.Register("WrongPosition", typeof(bool),
         typeof(RectLayoutLandScape), new PropertyMetadata(false, new PropertyChangedCallback(OnWrongPositionChanged)));
        public bool WrongPosition
        {
            get { return (bool)GetValue(WrongPositionProperty); }
            set { SetValue(WrongPositionProperty, value); }
        }
        /// <summary>
        /// True draws a red-brush stroke with dashes of 5; false returns to a solid default stroke,
        /// which also removes the dashes of 3 that LayoutType set for an unused screen.
        /// </summary>
        private static void OnWrongPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RectLayoutLandScape rectLayout = d as RectLayoutLandScape;
            try
            {
                if (rectLayout == null)
                    throw new InvalidOperationException("RectLayoutLandScape.cs OnWrongPositionChanged rectLayout is null");

                bool newValue = (bool)e.NewValue;
                if (newValue)
                {
                    rectLayout.layoutRect.StrokeDashArray = new DoubleCollection() { 5 };
                    rectLayout.layoutRect.Stroke = wrongBrush;
                }
                else
                {
                    rectLayout.layoutRect.StrokeDashArray = new DoubleCollection();
                    rectLayout.layoutRect.Stroke = defaultStrokeBrush;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }



        /// <summary>
        /// Dragging the top edge keeps the bottom edge fixed: Height shrinks by VerticalChange
        /// while Top moves by the same amount. Example with Top 100 and Height 1200: a change of
        /// +200 gives 1000, under the floor, so Top becomes 100 + 1200 - 1080 = 220 and Height
        /// 1080; a change of -150 would push Top to -50, so Height becomes 1300 and Top 0. In both
        /// cases the bottom stays at 1300.
        /// </summary>
        private void TopThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = 1;
                double temp = Height - e.VerticalChange;
                // Normal case, where the new height keeps the 1080 floor and the new Top stays
                // inside the canvas.
                if (temp >= 1080 && Canvas.GetTop(this) + e.VerticalChange >= 0)
                {
                    Height -= e.VerticalChange;
                    Canvas.SetTop(this, Canvas.GetTop(this) + e.VerticalChange);
                }
                else if (temp < 1080)
                {
                    Canvas.SetTop(this, Canvas.GetTop(this) + Height - 1080);
                    Height = 1080;
                }
                else if (Canvas.GetTop(this) + e.VerticalChange < 0)
                {
                    Height = Canvas.GetTop(this) + Height;
                    Canvas.SetTop(this, 0);
                }
            }
        }
        /// <summary>
        /// Top stays fixed and only Height changes, clamped up to 1080, with no upper bound here;
        /// unlike the other sides, thumbMoveSide is recorded even when the control is not focused.
        /// </summary>
        private void BottomThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            thumbMoveSide = 3;
            if (OnFocus)
            {
                double temp = Height + e.VerticalChange;
                if (temp >= 1080)
                {
                    Height += e.VerticalChange;
                }
                else if (temp < 1080)
                {
                    Height = 1080;
                }
                
            }
        }
        /// <summary>
        /// Mirrors the top thumb horizontally with a 1920 floor, keeping the right edge fixed.
        /// Example with Left 50 and Width 2000: a change of +200 gives 1800, so Left becomes 50 +
        /// 2000 - 1920 = 130 and Width 1920; a change of -100 gives Left -50, so Width becomes 2050
        /// and Left 0.
        /// </summary>
        private void LeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = 0;
                double temp = Width - e.HorizontalChange;
                if (temp >= 1920 && Canvas.GetLeft(this) + e.HorizontalChange >= 0)
                {
                    Width -= e.HorizontalChange;
                    Canvas.SetLeft(this, Canvas.GetLeft(this) + e.HorizontalChange);
                }
                else if (temp < 1920)
                {
                    Canvas.SetLeft(this, Canvas.GetLeft(this) + Width - 1920);
                    Width = 1920;
                }
                else if (Canvas.GetLeft(this) + e.HorizontalChange < 0)
                {
                    Width = Canvas.GetLeft(this) + Width;
                    Canvas.SetLeft(this, 0);
                }
            }
        }
        /// <summary>
        /// Left stays fixed and Width grows or shrinks by HorizontalChange, never below 1920.
        /// </summary>
        private void RightThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = 2;
                double temp = Width + e.HorizontalChange;
                if (temp >= 1920)
                {
                    Width += e.HorizontalChange;
                }
                else if (temp < 1920)
                {
                    Width = 1920;
                }
            }
        }



        /// <summary>
        /// Releases the capture taken in ThumbOnMouseDown; FormatCamLayoutPosition runs after the
        /// try block, so it is called even when the sender is not a Thumb.
        /// </summary>
        private void ThumbOnMouseUp(object sender, MouseEventArgs e)
        {
            Thumb thumb = sender as Thumb;
            thumbMouseDown = false;
            try
            {
                if (thumb == null)
                    throw new InvalidOperationException("RectLayoutLandScape.cs ThumbOnMouseUp thumb is null");
                thumb.ReleaseMouseCapture();
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }


            FormatCamLayoutPosition.Invoke();
        }
        /// <summary>
        /// Capturing the mouse keeps the thumb receiving moves and the release while the pointer is
        /// outside it during a resize.
        /// </summary>
        private void ThumbOnMouseDown(object sender, MouseEventArgs e)
        {

            Thumb thumb = sender as Thumb;
            thumbMouseDown = true;
            try
            {
                if (thumb == null)
                    throw new InvalidOperationException("RectLayoutLandScape.cs ThumbOnMouseDown thumb is null");

                thumb.CaptureMouse();
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// Up and Down move the selected slot one place by swapping it with its neighbour in Items,
        /// then select it again at its new index. Example: Items A, B, C with C selected; Up gives
        /// A, C, B with C still selected. Handled is set for both keys even when no swap happens,
        /// so the ListView's own arrow-key navigation never runs.
        /// </summary>
        private void ListView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            StackListViewItemModel lastItem = new StackListViewItemModel();
            StackListViewItemModel currentItem = new StackListViewItemModel();
            if (e.Key == System.Windows.Input.Key.Up)
            {
                StackListViewItemViewModel stackList = DataContext as StackListViewItemViewModel;

                if (stackList != null && stackList.SelectedItem != null)
                {
                    int currentIndex = stackList.Items.IndexOf(stackList.SelectedItem);
                    // 如果当前选中的Item不是第一个Item
                    if (currentIndex > 0)
                    {
                        // 交换当前选中的Item与上一个Item
                        lastItem = stackList.Items[currentIndex - 1];
                        currentItem = stackList.SelectedItem;
                        stackList.Items[currentIndex - 1] = currentItem;
                        stackList.Items[currentIndex] = lastItem;
                        stackList.SelectedItem = currentItem;
                    }
                }
                e.Handled = true;
            }
            else if (e.Key == System.Windows.Input.Key.Down)
            {
                StackListViewItemViewModel stackList = DataContext as StackListViewItemViewModel;

                if (stackList != null && stackList.SelectedItem != null)
                {
                    int currentIndex = stackList.Items.IndexOf(stackList.SelectedItem);
                    // 如果当前选中的Item不是最后一个Item
                    if (currentIndex < stackList.Items.Count - 1)
                    {
                        // 交换当前选中的Item与下一个Item
                        lastItem = stackList.Items[currentIndex + 1];
                        currentItem = stackList.SelectedItem;

                        stackList.Items[currentIndex + 1] = currentItem;
                        stackList.Items[currentIndex] = lastItem;
                        stackList.SelectedItem = currentItem;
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

        /// <summary>
        /// Picking an item in this control's list clears the selection of every RectLayoutLandScape
        /// under the same parent whose PjLayoutId differs, so only one layout shows a selection;
        /// instances with the same PjLayoutId, this one included, are left alone.
        /// </summary>
        private void stackList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isSet)
                return;
            selectedListView = sender as ListView;
            if (selectedListView == null)
            {
                return;
            }
            foreach (RectLayoutLandScape rectLayoutLandScape in Utilities.FindVisualChildren<RectLayoutLandScape>(this.Parent))
            {
                if (!rectLayoutLandScape.PjLayoutId.Equals(PjLayoutId))
                {
                    if (rectLayoutLandScape.selectedListView != null)
                    {
                        // isSet is lowered around the clear so the sibling's own SelectionChanged
                        // handler returns at once instead of walking the siblings again.
                        rectLayoutLandScape.isSet = false;
                        rectLayoutLandScape.selectedListView.SelectedItem = null;
                        rectLayoutLandScape.isSet = true;
                    }
                }
            }


        }
        /// <summary>
        /// Clicking the rectangle clears the selection of every ListView inside this control except
        /// the one recorded in selectedListView.
        /// </summary>
        private void layoutRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            foreach (ListView listView in Utilities.FindVisualChildren<ListView>(this))
            {
                if (listView != selectedListView)
                {
                    listView.SelectedItem = null;
                }

            }
        }
        /// <summary>
        /// Masks are cleared before anything else, so the highlight disappears whether or not the
        /// drop is accepted. A drop is only handled when some slot still shows the placeholder
        /// "---", the effect is Move, the data is a DeviceInfoItem not yet linked, and the slot in
        /// Stack is still present by its Text.
        /// </summary>
        private void userControl_Drop(object sender, DragEventArgs e)
        {
            foreach (StackListViewItemModel stackListViewItem in _viewModel.Items)
            {
                stackListViewItem.IsShowMask = false;
            }
            if (_viewModel.Items.Any(x => x.Text.Equals("---")))
            {
                if (e.Effects == System.Windows.DragDropEffects.Move)
                {
                    DeviceInfoItem data = e.Data.GetData(typeof(DeviceInfoItem)) as DeviceInfoItem;

                    if (data != null)
                    {
                        deviceInfoItem = data;
                        if (deviceInfoItem.IsLinkDevice == false && Stack != null && _viewModel.Items.Where(x => x.Text.Equals(Stack.Text)).ToList().Count > 0)
                        {
                            // Starts as accepted; each failed check below sets it to false and
                            // shows an error dialog, and the slot is only written while it stays
                            // true.
                            bool result = true;
                            List<BaseObject> AreaBaseItemList = new List<BaseObject>();
                            ContentsOutlineObject? currentAreaItem = null;
                            ContentsOutlineSimObject? currentSimAreaItem = null;
                            if (!IsSimProjector)
                            {
                                List<ContentsOutlineObject> listAreaItem = MasterDataManager.Default.ContentAreaList(false);
                                // The content area is the one whose PjLayoutList holds this
                                // layout's PjLayoutId; candidate objects are Graphics objects that
                                // either have no ParentId or whose parent is one of that area's
                                // layouts.
                                currentAreaItem = listAreaItem.FirstOrDefault(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(_viewModel.PjLayoutId)));
                                // If no content area owns this PjLayoutId, only objects without a
                                // ParentId are kept.
                                AreaBaseItemList = MasterDataManager.Default.AllObjectList(false).FindAll(x => (String.IsNullOrEmpty(x.ParentId) || (currentAreaItem != null && currentAreaItem.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(x.ParentId)))) && x.ObjType == ObjectTypes.Graphics);
                            }
                            else if (IsSimProjector)
                            {
                                List<ContentsOutlineSimObject> listAreaItem = MasterDataManager.Default.ContentAreaSimList(true);
                                currentSimAreaItem = listAreaItem.FirstOrDefault(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(_viewModel.PjLayoutId)));
                                AreaBaseItemList = MasterDataManager.Default.AllObjectList(true).FindAll(x => (String.IsNullOrEmpty(x.ParentId) || (currentSimAreaItem != null && currentSimAreaItem.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(x.ParentId)))) && x.ObjType == ObjectTypes.Graphics);
                            }
                            // Sorting by ObjNumId makes the loop below pick the lowest-numbered
                            // object already registered in the area as the device to compare
                            // against.
                            AreaBaseItemList = AreaBaseItemList.OrderBy(x => x.ObjNumId).ToList();

                            // When no content area owns this layout, result stays true and the
                            // device is accepted without any checks.
                            if (currentAreaItem != null || currentSimAreaItem != null)
                            {
                                string currentDeviceId = string.Empty;
                                foreach (BaseObject item in AreaBaseItemList)
                                {
                                    // Skips objects whose ObjId is not in any DevicseID list of
                                    // the area's layouts, so currentDeviceId ends up as the first
                                    // object actually assigned to a device there.
                                    if (currentAreaItem != null && !currentAreaItem.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(item.ObjId))))
                                        continue;
                                    if (currentSimAreaItem != null && !currentSimAreaItem.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(item.ObjId))))
                                        continue;

                                    currentDeviceId = item.ObjId;
                                    break;
                                }

                                if (!string.IsNullOrEmpty(currentDeviceId))
                                {
                                    // Both controllers are fetched by device id; the new device
                                    // must match the existing one on whether its DisplayDevice
                                    // equals 2, checking the real device pair first and the
                                    // virtual pair second, whichever mode is active.
                                    ProjectorController currentAreaDevice = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, currentDeviceId) as ProjectorController;
                                    ProjectorController newPjDevice = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, data.DeviceID) as ProjectorController;

                                    if (currentAreaDevice.iiaPjDevice != null && newPjDevice.iiaPjDevice != null)
                                    {
                                        bool currentAreaisFrontDevice = currentAreaDevice.iiaPjDevice.RmiaModelInfo.DisplayDevice == 2;
                                        bool newPjisFrontDevice = newPjDevice.iiaPjDevice.RmiaModelInfo.DisplayDevice == 2;
                                        if (currentAreaisFrontDevice != newPjisFrontDevice)
                                        {
                                            result = false;
                                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_CA_DevRegistErrorCode, "", "");
                                        }
                                    }
                                    else if (currentAreaDevice.iiaPjVirtualDevice != null && newPjDevice.iiaPjVirtualDevice != null)
                                    {
                                        bool currentAreaisFrontDevice = currentAreaDevice.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice == 2;
                                        bool newPjisFrontDevice = newPjDevice.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice == 2;
                                        if (currentAreaisFrontDevice != newPjisFrontDevice)
                                        {
                                            result = false;
                                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_CA_DevRegistErrorCode, "", "");
                                        }
                                    }
                                    else
                                    {
                                        result = false;
                                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_ConnectionErrorCode, "", "");
                                    }
                                }
                                else
                                {
                                    // The area has no registered device yet, so there is nothing
                                    // to compare; the new device only needs a real device in
                                    // normal mode or a virtual device in simulation mode.
                                    ProjectorController newPjDevice = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, data.DeviceID) as ProjectorController;
                                    if (!IsSimProjector)
                                    {
                                        if (newPjDevice.iiaPjDevice == null)
                                        {
                                            result = false;
                                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_ConnectionErrorCode, "", "");
                                        }
                                    }
                                    else if (IsSimProjector && newPjDevice.iiaPjVirtualDevice == null)
                                    {
                                        result = false;
                                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_ConnectionErrorCode, "", "");
                                    }
                                }
                            }
                            if (result)
                            {
                                // The slot is found again by Index rather than by reference, and
                                // both it and Stack receive the device id and name.
                                StackListViewItemModel itemp = _viewModel.Items.FirstOrDefault(x => x.Index.Equals(Stack.Index));
                                    
                                try
                                {
                                    if (itemp == null)
                                        throw new InvalidOperationException("RectLayoutLandScape.xaml.cs userControl_Drop stackListViewItemModel is null");

                                    itemp.DeviceID = data.DeviceID;
                                    itemp.Text = data.DeviceName;
                                    Stack.DeviceID = data.DeviceID;
                                    Stack.Text = data.DeviceName;

                                    // The control itself is the message payload, sent under the
                                    // LinkedToDevice token; marking the DeviceInfoItem as linked
                                    // makes later drops of the same item fail the IsLinkDevice
                                    // check.
                                    WeakReferenceMessenger.Default.Send((object)this, token: MessageToken.LinkedToDevice);
                                    data.IsLinkDevice = true;
                                }
                                catch (InvalidOperationException ex)
                                {
                                    LogUtils.Error(ex);
                                }
                            }

                        }
                    }
                }
            }

        }

        /// <summary>
        /// Targets the first slot showing "---", not the slot under the pointer: the mask moves off
        /// any previously masked slot onto it, and Stack is pointed at it for the coming drop.
        /// </summary>
        private void userControl_DragOver(object sender, DragEventArgs e)
        {
            if (_viewModel.Items.Any(x => x.Text.Equals("---")))
            {
                if (sender is RectLayoutLandScape && e.Effects == System.Windows.DragDropEffects.Move)
                {
                    DeviceInfoItem data = e.Data.GetData(typeof(DeviceInfoItem)) as DeviceInfoItem;

                    if (data != null)
                    {
                        StackListViewItemModel itemp = _viewModel.Items.FirstOrDefault(x => x.Text.Equals("---"));

                        if (itemp != null)
                        {
                            StackListViewItemModel oldStack = _viewModel.Items.FirstOrDefault(x => x.IsShowMask);
                            if (oldStack != null && !itemp.Equals(oldStack))
                            {
                                oldStack.IsShowMask = false;
                            }
                            itemp.IsShowMask = true;
                            Stack = itemp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaving the control clears every slot's mask; Stack keeps its last value.
        /// </summary>
        private void userControl_DragLeave(object sender, DragEventArgs e)
        {
            foreach (StackListViewItemModel stackListViewItem in _viewModel.Items)
            {
                stackListViewItem.IsShowMask = false;
            }
        }

        /// <summary>
        /// Marking these events handled stops them from bubbling to ancestor handlers that do not
        /// ask for handled events.
        /// </summary>
        private void stackList_DragLeave(object sender, DragEventArgs e)
        {
            e.Handled = true;

        }

        private void stackList_DragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Clears every mask, then masks the slot under this panel only when its DeviceID is empty;
        /// over an occupied slot nothing is masked and Stack keeps its previous value.
        /// </summary>
        private void panel_DragOver(object sender, DragEventArgs e)
        {
            StackPanel? itemControl = sender as StackPanel;
            foreach (StackListViewItemModel stackListViewItem in _viewModel.Items)
            {
                stackListViewItem.IsShowMask = false;
            }
            try
            {
                if (itemControl == null)
                    throw new InvalidOperationException("RectLayoutLandScape.xaml.cs panel_DragOver panel is null");

                StackListViewItemModel? stackListViewItem = itemControl.DataContext as StackListViewItemModel;
                if (stackListViewItem != null && string.IsNullOrEmpty(stackListViewItem.DeviceID))
                {
                    stackListViewItem.IsShowMask = true;
                    Stack = stackListViewItem;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// The content area found by PjLayoutId decides the mode: a ContentsOutlineSimObject means
        /// simulation, a ContentsOutlineObject means normal, and any other result leaves
        /// IsSimProjector as it was.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if(_viewModel != null && !String.IsNullOrEmpty(_viewModel.PjLayoutId))
            {

                var AreaBaseItemObj = MasterDataManager.Default.GetContentAreasByPjLayoutId(_viewModel.PjLayoutId);
                if (AreaBaseItemObj is ContentsOutlineObject)
                {
                    IsSimProjector = false;
                }
                else if (AreaBaseItemObj is ContentsOutlineSimObject)
                {
                    IsSimProjector = true;
                }
            }
        }
    }
}
