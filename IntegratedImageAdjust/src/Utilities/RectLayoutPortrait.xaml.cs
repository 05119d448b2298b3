/*
 * Shows one layout region as a resizable rectangle on a Canvas, with a list of stack items bound
 * to a StackListViewItemViewModel. When the LayoutType, OnFocus, WrongPosition and LayoutName
 * dependency properties change, their callbacks restyle the inner rectangle and the name label.
 * Four edge thumbs resize the control down to a minimum size and call the owner-supplied
 * FormatCamLayoutPosition delegate when released. Dragging a DeviceInfoItem onto a "---"
 * placeholder item links that device to the targeted stack item after projector checks, then sends
 * a LinkedToDevice message. The drop checks read IsSimProjector, which is set when the control is
 * loaded.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using LorviZa.ViewModels;

namespace LorviZa.Utilities
{
    /// <summary>
    /// RectLayout.xaml の相互作用ロジック
    /// </summary>
    public partial class RectLayoutPortrait : UserControl
    {
        // 選択できない場合に塗る色
        private readonly static System.Windows.Media.SolidColorBrush defaultBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF2f2f2f"));
        /// <summary>
        /// Static brushes, so every instance shares the same brush objects; this one is the stroke
        /// used when WrongPosition is false.
        /// </summary>
        private readonly static System.Windows.Media.SolidColorBrush defaultStrokeBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFe0e0e0"));
        // 選択する場合に塗る色
        private readonly static SolidColorBrush onFocusBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF355a65"));
        /// <summary>
        /// Stroke used while WrongPosition is true, together with a dashed outline.
        /// </summary>
        private readonly static SolidColorBrush wrongBrush = new SolidColorBrush(Colors.Red);

        /// <summary>
        /// Set only by the view-model constructor; with the parameterless constructor it stays
        /// null, so PjLayoutId's setter and the drag handlers need the other constructor.
        /// </summary>
        private StackListViewItemViewModel _viewModel;
        private string pjLayoutId = string.Empty;
        /// <summary>
        /// Chooses the simulated master data lists in userControl_Drop; set in UserControl_Loaded
        /// from the type of the owning content area, and false until then.
        /// </summary>
        private bool IsSimProjector;

        public double origTop;
        public double origLeft;
        public double origWidth;
        public double origHeight;
        public bool thumbMouseDown;

        /// <summary>
        /// Invoked unconditionally when a thumb is released, so the owner must assign it before the
        /// user can resize the control.
        /// </summary>
        public Action FormatCamLayoutPosition;

        /// <summary>
        /// Keeps the local id and the view model's id equal; stackList_SelectionChanged compares
        /// this id across sibling controls to tell them apart.
        /// </summary>
        public string PjLayoutId
        {
            get { return pjLayoutId; }
            set
            {
                pjLayoutId = value;
                _viewModel.PjLayoutId = value;
            }
        }

        /// <summary>
        /// The stack item a drag is currently over; the drag-over handlers set it and
        /// userControl_Drop writes the dropped device into it.
        /// </summary>
        public StackListViewItemModel Stack { get; set; }

        public string cameraId = "";

        public DeviceInfoItem deviceInfoItem;

        /// <summary>
        /// The list whose selection changed most recently; layoutRect_MouseLeftButtonDown keeps its
        /// selection and clears the others.
        /// </summary>
        public ListView selectedListView;

        public string delDeviceId = "";

        /// <summary>
        /// Edge being resized: 0 left, 1 top, 2 right, 3 bottom, as set by the thumb handlers; -1
        /// before any resize.
        /// </summary>
        public int thumbMoveSide = -1;

        /// <summary>
        /// Re-entrancy guard: cleared while another control programmatically clears this control's
        /// selection, so the resulting SelectionChanged returns early.
        /// </summary>
        public bool isSet = true;

        public RectLayoutPortrait()
        {
            InitializeComponent();
        }

        public RectLayoutPortrait(StackListViewItemViewModel stackListViewItemViewModel)
        {
            // DataContext is assigned before InitializeComponent, so the XAML bindings already
            // have the view model when they are created; the back-reference lets the view model
            // reach this control.
            _viewModel = stackListViewItemViewModel;
            this.DataContext = _viewModel;
            InitializeComponent();
            _viewModel.rectLayoutPortrait = this;
        }

        #region Layout type
        /// <summary>
        /// layout type
        /// 0:カメラ未登録
        /// 1:カメラ登録及び接続済み
        /// 2:無効領域
        /// 3:カメラ設定未完
        /// 4:プロジェクター設定
        /// 5:カメラフレーム初期値
        /// </summary>
        public int LayoutType
        {
            get { return (int)GetValue(LayoutTypeProperty); }
            set { SetValue(LayoutTypeProperty, value); }
        }

        public static readonly DependencyProperty LayoutTypeProperty =
            DependencyProperty.Register("LayoutType", typeof(int), typeof(RectLayoutPortrait), new PropertyMetadata(-1, new PropertyChangedCallback(OnLayoutTypeChanged)));

        /// <summary>
        /// Only values 1 to 4 are handled: 2 and 4 give opacity 0.8 and a solid outline, 1 gives
        /// 0.5 and solid, 3 gives 0.5 and a dash of 3. Any other value leaves opacity and dash as
        /// they were. The dash is also written by WrongPosition's callback, so whichever property
        /// changed last decides the outline.
        /// </summary>
        private static void OnLayoutTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rectLayout = d as RectLayoutPortrait;

            try
            {
                if (rectLayout == null) throw new InvalidOperationException(DebugInfo.FormatMessage("rectLayout is null"));

                if ((int)e.NewValue == 2 || (int)e.NewValue == 4)
                {
                    rectLayout.Opacity = 0.8;
                    rectLayout.layoutRect.StrokeDashArray = new DoubleCollection();
                }
                else if ((int)e.NewValue == 1)
                {
                    rectLayout.Opacity = 0.5;
                    rectLayout.layoutRect.StrokeDashArray = new DoubleCollection();
                }
                else if ((int)e.NewValue == 3)
                {
                    rectLayout.Opacity = 0.5;
                    rectLayout.layoutRect.StrokeDashArray = new DoubleCollection()
                    {
                       3,
                    };
                }
            }
            catch (InvalidOperationException ex)
            {
                // The dialog runs on the UI dispatcher; only an explicit false answer shuts the
                // application down, while true or a closed dialog (null) continues. The exception
                // is logged after the dialog returns.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));

                    if (result != null)
                    {
                        if (result == false)
                        {
                            Application.Current.Shutdown();
                        }
                    }
                });
                LogUtils.Error(ex);
            }
        }
        #endregion

        #region Arrangement mode
        /// <summary>
        /// 配置モード
        /// -2:しない
        /// -1:しない
        /// 0:自動配置
        /// 1:手動配置
        /// 10:キャンセル
        /// </summary>
        public int ArrangementMode
        {
            get { return (int)GetValue(ArrangementModeProperty); }
            set { SetValue(ArrangementModeProperty, value); }
        }

        public static readonly DependencyProperty ArrangementModeProperty =
            DependencyProperty.Register("ArrangementMode", typeof(int), typeof(RectLayoutPortrait), new PropertyMetadata(0,
                new PropertyChangedCallback(OnArrangementModeChanged)));

        private static void OnArrangementModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rectLayout = d as RectLayoutPortrait;

            try
            {
                if (rectLayout == null) throw new InvalidOperationException("RectLayoutPortrait.xaml.cs OnArrangementModeChanged rectLayout is null");

                if (rectLayout.OnFocus)
                {
                    if ((int)e.NewValue == -1)
                    {
                        return;
                    }
                    if (rectLayout.LayoutType == 4)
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
        #endregion

        #region On focus
        public bool OnFocus
        {
            get { return (bool)GetValue(OnFocusProperty); }
            set { SetValue(OnFocusProperty, value); }
        }

        public static readonly DependencyProperty OnFocusProperty =
            DependencyProperty.Register("OnFocus", typeof(bool), typeof(RectLayoutPortrait), new PropertyMetadata(false, new PropertyChangedCallback(OnFocusChanged)));

        /// <summary>
        /// Only the fill changes here: the focus brush when true, the default brush when false.
        /// OnFocus also enables the thumb handlers.
        /// </summary>
        private static void OnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rectLayout = d as RectLayoutPortrait;

            try
            {
                if (rectLayout == null) throw new InvalidOperationException("RectLayoutPortrait.xaml.cs OnFocusChanged rectLayout is null");

                if ((bool)e.NewValue == true)
                {
                    rectLayout.layoutRect.Fill = onFocusBrush;

                    if (rectLayout.LayoutType == 4 || rectLayout.ArrangementMode == -1)
                    {
                        return;
                    }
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
        #endregion

        #region Layout name
        public string LayoutName
        {
            get { return (string)GetValue(LayoutNameProperty); }
            set { SetValue(LayoutNameProperty, value); }
        }

        public static readonly DependencyProperty LayoutNameProperty =
            DependencyProperty.Register("LayoutName", typeof(string), typeof(RectLayoutPortrait), new PropertyMetadata(new PropertyChangedCallback(OnLayoutNameChanged)));

        /// <summary>
        /// A null LayoutName is shown as an empty label.
        /// </summary>
        private static void OnLayoutNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rectLayout = d as RectLayoutPortrait;

            try
            {
                if (rectLayout == null) throw new InvalidOperationException("RectLayoutPortrait.xaml.cs OnLayoutNameChanged rectLayout is null");

                // Clearing LayoutName to null shows an empty name.
                rectLayout.txtLayoutName.Text = e.NewValue?.ToString() ?? string.Empty;
            }

            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }
        #endregion

        #region Wrong position
        public bool WrongPosition
        {
            get { return (bool)GetValue(WrongPositionProperty); }
            set { SetValue(WrongPositionProperty, value); }
        }

        public static readonly DependencyProperty WrongPositionProperty =
        DependencyProperty.Register("WrongPosition", typeof(bool), typeof(RectLayoutPortrait), new PropertyMetadata(false, new PropertyChangedCallback(OnWrongPositionChanged)));

        /// <summary>
        /// True draws a red outline with a dash of 5; false restores a solid default stroke. This
        /// replaces any dash set by LayoutType, so for example LayoutType 3 followed by
        /// WrongPosition false leaves a solid line.
        /// </summary>
        private static void OnWrongPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rectLayout = d as RectLayoutPortrait;

            try
            {
                if (rectLayout == null) throw new InvalidOperationException("RectLayoutPortrait.xaml.cs OnWrongPositionChanged rectLayout is null");

                if ((bool)e.NewValue == true)
                {
                    rectLayout.layoutRect.StrokeDashArray = new DoubleCollection()
                    {
                       5,
                    };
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
        #endregion

        #region Event ハンドラー

        /// <summary>
        /// Moves the top edge while keeping the bottom edge fixed, with a minimum height of 1080
        /// and a top no smaller than 0. Drags are ignored unless the control has focus.
        /// </summary>
        private void TopThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = 1;
                // Dragging down (positive change) shrinks the height. Example: height 1200, top
                // 100, change 50 gives 1150, so height becomes 1150 and top 150, and the bottom
                // stays at 1300.
                double relativeHeight = this.Height - e.VerticalChange;

                if (relativeHeight >= 1080 && (Canvas.GetTop(this) + e.VerticalChange >= 0))
                {
                    this.Height -= e.VerticalChange;
                    Canvas.SetTop(this, Canvas.GetTop(this) + e.VerticalChange);
                }
                else
                {
                    // Too small: pin the height at 1080 and move the top so the bottom stays put.
                    // With height 1200, top 100 and change 200 the result is top 100 + 1200 − 1080
                    // = 220 and height 1080.
                    if (relativeHeight < 1080)
                    {
                        Canvas.SetTop(this, Canvas.GetTop(this) + this.Height - 1080);
                        this.Height = 1080;
                    }
                    else
                    {
                        // Top would go above 0: extend the height to the old bottom and clamp top
                        // at 0. With top 100, height 1200 and change −150 the result is height
                        // 1300 and top 0.
                        if (Canvas.GetTop(this) + e.VerticalChange < 0)
                        {
                            this.Height = Canvas.GetTop(this) + this.Height;
                            Canvas.SetTop(this, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves only the bottom edge, so the top stays put; the height is clamped to at least 1080
        /// (height 1200, change −200 gives 1080). Unlike the other edges, the side code is recorded
        /// before the focus check.
        /// </summary>
        private void BottomThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            thumbMoveSide = 3;

            if (OnFocus)
            {
                double relativeHeight = this.Height + e.VerticalChange;

                if (relativeHeight >= 1080)
                {
                    this.Height += e.VerticalChange;
                }
                else
                {
                    if (relativeHeight < 1080)
                    {
                        this.Height = 1080;
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the top edge on the horizontal axis: the right edge stays fixed, the width is at
        /// least 1920 and left is at least 0. Example: width 2000, left 50, change 100 gives 1900
        /// &lt; 1920, so left becomes 50 + 2000 − 1920 = 130 and the width becomes 1920.
        /// </summary>
        private void LeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = 0;

                double relativeWidth = this.Width - e.HorizontalChange;
                // Normal case: a positive change moves the left edge right and shrinks the width
                // by the same amount.
                if (relativeWidth >= 1920 && (Canvas.GetLeft(this) + e.HorizontalChange >= 0))
                {
                    this.Width -= e.HorizontalChange;
                    Canvas.SetLeft(this, Canvas.GetLeft(this) + e.HorizontalChange);
                }
                else
                {
                    if (relativeWidth < 1920)
                    {
                        Canvas.SetLeft(this, Canvas.GetLeft(this) + this.Width - 1920);
                        this.Width = 1920;
                    }
                    else
                    {
                        if (Canvas.GetLeft(this) + e.HorizontalChange < 0)
                        {
                            this.Width = Canvas.GetLeft(this) + this.Width;
                            Canvas.SetLeft(this, 0);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves only the right edge; the width is clamped to at least 1920, with no upper bound
        /// here.
        /// </summary>
        private void RightThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus)
            {
                thumbMoveSide = 2;

                double relativeWidth = this.Width + e.HorizontalChange;
                if (relativeWidth >= 1920)
                {
                    this.Width += e.HorizontalChange;
                }
                else
                {
                    if (relativeWidth < 1920)
                    {
                        this.Width = 1920;
                    }
                }
            }
        }


        /// <summary>
        /// Ends the resize gesture: clears the press flag, releases the capture taken on mouse
        /// down, then lets the owner reformat the position. The delegate is called even when the
        /// sender was not a Thumb.
        /// </summary>
        private void ThumbOnMouseUp(object sender, MouseEventArgs e)
        {
            Thumb thumb = sender as Thumb;
            thumbMouseDown = false;

            try
            {
                if (thumb == null) throw new InvalidOperationException("RectLayoutPortrait.xaml.cs ThumbOnMouseUp thumb is null");

                thumb.ReleaseMouseCapture();
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }

            FormatCamLayoutPosition();
        }

        /// <summary>
        /// Captures the mouse on the thumb so the drag keeps receiving input when the pointer
        /// leaves the small thumb area; the press flag stays true until ThumbOnMouseUp.
        /// </summary>
        private void ThumbOnMouseDown(object sender, MouseEventArgs e)
        {
            Thumb thumb = sender as Thumb;

            thumbMouseDown = true;

            try
            {
                if (thumb == null) throw new InvalidOperationException("RectLayoutPortrait.xaml.cs ThumbOnMouseDown thumb is null");
                thumb.CaptureMouse();
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// Up and Down reorder the list instead of moving the selection. The selected item swaps
        /// places with its neighbour and is selected again at its new index. Example: [A, B, C]
        /// with B selected and Up gives [B, A, C] with B still selected. The key is marked handled
        /// even when no swap happens, so the ListView's own arrow navigation never runs.
        /// </summary>
        private void ListView_KeyDown(object sender, KeyEventArgs e)
        {
            StackListViewItemModel tmpModel = new StackListViewItemModel();
            StackListViewItemModel currentModel = new StackListViewItemModel();
            switch (e.Key)
            {
                case Key.Up:
                    StackListViewItemViewModel upModel = this.DataContext as StackListViewItemViewModel;
                    if (upModel != null && upModel.SelectedItem != null)
                    {
                        int currentIndex = upModel.Items.IndexOf(upModel.SelectedItem);
                        // At index 0 there is no previous item, so Up does nothing.
                        if (currentIndex > 0)
                        {
                            tmpModel = upModel.Items[currentIndex - 1];
                            currentModel = upModel.SelectedItem;
                            upModel.Items[currentIndex - 1] = currentModel;
                            upModel.Items[currentIndex] = tmpModel;
                            upModel.SelectedItem = currentModel;
                        }
                    }
                    e.Handled = true;
                    break;
                case Key.Down:
                    StackListViewItemViewModel downModel = this.DataContext as StackListViewItemViewModel;
                    if (downModel != null && downModel.SelectedItem != null)
                    {
                        int currentIndex = downModel.Items.IndexOf(downModel.SelectedItem);
                        // On the last item Down does nothing.
                        if (currentIndex < downModel.Items.Count - 1)
                        {
                            tmpModel = downModel.Items[currentIndex + 1];
                            currentModel = downModel.SelectedItem;
                            downModel.Items[currentIndex + 1] = currentModel;
                            downModel.Items[currentIndex] = tmpModel;
                            downModel.SelectedItem = currentModel;
                        }
                    }
                    e.Handled = true;
                    break;
            }
        }

        private void StackName_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void stackList_Selected(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Keeps at most one selected stack item across the sibling layout controls that share this
        /// control's parent. Selecting here clears the selection in every other control with a
        /// different PjLayoutId.
        /// </summary>
        private void stackList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns when another control is clearing this one's selection, so that clear does
            // not start another sweep.
            if (!isSet) { return; }
            selectedListView = sender as ListView;
            if (selectedListView == null) { return; }
            // Searches from Parent, so the search covers siblings rather than only this control's
            // own children.
            var uielements = Utilities.FindVisualChildren<RectLayoutPortrait>(Parent);
            foreach (var uielement in uielements)
            {
                if (uielement.PjLayoutId.Equals(pjLayoutId) == false)
                {
                    if (uielement.selectedListView != null)
                    {
                        // isSet is turned off on the target around the clear, because setting
                        // SelectedItem to null raises that list's SelectionChanged.
                        uielement.isSet = false;
                        uielement.selectedListView.SelectedItem = null;
                        uielement.isSet = true;
                    }
                }
            }
        }

        /// <summary>
        /// Clicking the rectangle clears the selection in this control's list views, except the one
        /// selected most recently.
        /// </summary>
        private void layoutRect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var listviews = Utilities.FindVisualChildren<ListView>(this);
            foreach (var listview in listviews)
            {
                if (listview != selectedListView)
                {
                    listview.SelectedItem = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Links the dragged device to the stack item stored in Stack, but only after several
        /// checks. Each failed check returns or shows an error, and nothing is linked.
        /// </summary>
        private void userControl_Drop(object sender, DragEventArgs e)
        {
            // Highlights are cleared first, so the masks disappear whether or not the drop
            // succeeds.
            foreach (StackListViewItemModel stackModel in _viewModel.Items)
            {
                stackModel.IsShowMask = false;
            }
            // Drops are accepted only while at least one "---" placeholder item exists in the
            // list.
            if (_viewModel.Items.Any(x => x.Text.Equals("---")) == false)
                return;

            if (e.Effects != DragDropEffects.Move)
                return;

            var item = e.Data.GetData(typeof(DeviceInfoItem)) as DeviceInfoItem;
            if (item != null)
            {
                this.deviceInfoItem = item;

                // A device that is already linked cannot be dropped again; a successful drop sets
                // this flag at the end.
                if (deviceInfoItem.IsLinkDevice == true)
                    return;

                // Stack must have been set by a drag-over handler, and its text must still match
                // an item in the list.
                if (Stack == null || Stack.Text == null)
                    return;

                if (_viewModel.Items.Where(x => x.Text.Equals(Stack.Text)).ToList().Count <= 0)
                    return;

                bool flag = true;

                List<BaseObject> devices = new List<BaseObject>();

                ContentsOutlineObject contentsOutlineObject = null;
                ContentsOutlineSimObject contentsOutlineSimObject = null;
                // Candidates are Display objects that have no parent, or whose parent is a layout
                // of the content area that owns this layout. The real or simulated lists are
                // chosen by IsSimProjector.
                if (!IsSimProjector)
                {
                    var tmpContentAreas = MasterDataManager.Default.ContentAreaList(false);
                    contentsOutlineObject = tmpContentAreas.FirstOrDefault(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(this._viewModel.PjLayoutId)));
                    // Candidate devices are Display objects that either have no parent or whose
                    // parent is one of the layouts in the content area that owns this layout. When
                    // no owning area was found, only displays without a parent are candidates.
                    devices = MasterDataManager.Default.AllObjectList(false).FindAll(x =>
                        (string.IsNullOrEmpty(x.ParentId) || (contentsOutlineObject != null && contentsOutlineObject.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(x.ParentId))))
                        && x.ObjType == ObjectTypes.Display);
                }
                else if (IsSimProjector)
                {
                    var tmpSimAreas = MasterDataManager.Default.ContentAreaSimList(true);
                    contentsOutlineSimObject = tmpSimAreas.FirstOrDefault(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(this._viewModel.PjLayoutId)));
                    devices = MasterDataManager.Default.AllObjectList(true).FindAll(x =>
                        (string.IsNullOrEmpty(x.ParentId) || (contentsOutlineSimObject != null && contentsOutlineSimObject.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(x.ParentId))))
                        && x.ObjType == ObjectTypes.Display);
                }

                // Sorting by ObjNumId means the loop below picks the lowest-numbered candidate
                // that is already assigned to the area.
                devices = devices.OrderBy(x => x.ObjNumId).ToList();
                // With no owning content area found, the projector checks are skipped and the drop
                // goes ahead.
                if (contentsOutlineObject != null || contentsOutlineSimObject != null)
                {
                    string tmpDeviceId = string.Empty;
                    // Finds the first candidate that appears in the DevicseID list of any layout
                    // in the owning area, that is, a device already placed in that area.
                    foreach (var item2 in devices)
                    {
                        if (contentsOutlineObject != null)
                        {
                            if (!contentsOutlineObject.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(item2.ObjId))))
                                continue;
                            tmpDeviceId = item2.ObjId;
                            break;
                        }
                        else if (contentsOutlineSimObject != null)
                        {
                            if (!contentsOutlineSimObject.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(item2.ObjId))))
                                continue;
                            tmpDeviceId = item2.ObjId;
                            break;
                        }
                    }

                    // If such a device exists, the new device must match it: both controllers must
                    // have real devices, or both virtual ones, and their DisplayDevice-equals-2
                    // flags must agree.
                    if (!string.IsNullOrEmpty(tmpDeviceId))
                    {
                        var projectorController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, tmpDeviceId) as ProjectorController;
                        var newProjectorController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, item.DeviceID) as ProjectorController;

                        // The real-device pair is checked first; the virtual pair is used only
                        // when the real devices are not both present.
                        if (projectorController.iiaPjDevice != null && newProjectorController.iiaPjDevice != null)
                        {
                            bool cur_flag = projectorController.iiaPjDevice.RmiaModelInfo.DisplayDevice == 2;
                            bool new_flag = newProjectorController.iiaPjDevice.RmiaModelInfo.DisplayDevice == 2;

                            if (cur_flag != new_flag)
                            {
                                flag = false;
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_CA_DevRegistErrorCode, "", "");
                            }
                        }
                        else if (projectorController.iiaPjVirtualDevice != null && newProjectorController.iiaPjVirtualDevice != null)
                        {
                            bool cur_flag = projectorController.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice == 2;
                            bool new_flag = newProjectorController.iiaPjVirtualDevice.RmiaModelInfo.DisplayDevice == 2;

                            if (cur_flag != new_flag)
                            {
                                flag = false;
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.O_CA_DevRegistErrorCode, "", "");
                            }
                        }
                        else
                        {
                            // Neither pair is complete, so the drop is refused with a connection
                            // error.
                            flag = false;
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_ConnectionErrorCode, "", "");
                        }
                    }
                    else
                    {
                        // No device assigned to the area yet, so the only check is that the new
                        // device's controller has the real or virtual device object that
                        // IsSimProjector calls for.
                        var pjController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, item.DeviceID) as ProjectorController;
                        if (!IsSimProjector)
                        {
                            if (pjController.iiaPjDevice == null)
                            {
                                flag = false;
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_ConnectionErrorCode, "", "");
                            }
                        }
                        else if (IsSimProjector)
                        {
                            if (pjController.iiaPjVirtualDevice == null)
                            {
                                flag = false;
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.PJ_ConnectionErrorCode, "", "");
                            }
                        }
                    }
                }

                // The item is found again by Index, and its DeviceID and Text are written both to
                // that item and to Stack, which is usually the same object.
                if (flag)
                {
                    var stackListViewItemModel = _viewModel.Items.FirstOrDefault(x => x.Index.Equals(this.Stack.Index));
                    try
                    {
                        if (stackListViewItemModel == null)
                        {
                            throw new InvalidOperationException("RectLayoutPortrait.xaml.cs userControl_Drop stackListViewItemModel is null");
                        }
                        stackListViewItemModel.DeviceID = item.DeviceID;
                        stackListViewItemModel.Text = item.DeviceName;
                        this.Stack.DeviceID = item.DeviceID;
                        this.Stack.Text = item.DeviceName;
                        // Tells listeners that a device was linked, passing this control as the
                        // message.
                        WeakReferenceMessenger.Default.Send<object, string>(this, MessageToken.LinkedToDevice);
                        // Set last, so a drop that throws before this point leaves the device
                        // available to drop again.
                        item.IsLinkDevice = true;
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// While a DeviceInfoItem is dragged over the control with a Move effect, highlights the
        /// first "---" placeholder and makes it the drop target.
        /// </summary>
        private void userControl_DragOver(object sender, DragEventArgs e)
        {
            if (_viewModel.Items.Any(x => x.Text.Equals("---")) == false)
                return;

            if (sender is RectLayoutPortrait && e.Effects == DragDropEffects.Move && e.Data.GetData(typeof(DeviceInfoItem)) is DeviceInfoItem)
            {
                var maskModel = _viewModel.Items.FirstOrDefault(x => x.Text.Equals("---"));
                if (maskModel != null)
                {
                    // Only one highlight stays on: the previously highlighted item is cleared
                    // unless it is the same placeholder.
                    var prevModel = _viewModel.Items.FirstOrDefault(x => x.IsShowMask == true);
                    if (prevModel != null)
                    {
                        if (!maskModel.Equals(prevModel))
                            prevModel.IsShowMask = false;
                    }
                    maskModel.IsShowMask = true;
                    this.Stack = maskModel;
                }
            }
        }

        /// <summary>
        /// Removes every highlight when the drag leaves the control.
        /// </summary>
        private void userControl_DragLeave(object sender, DragEventArgs e)
        {
            foreach (StackListViewItemModel stackModel in this._viewModel.Items)
            {
                stackModel.IsShowMask = false;
            }
        }

        /// <summary>
        /// Marking the event handled stops it bubbling to ancestor handlers that only see unhandled
        /// events, so leaving the list does not clear highlights at that level.
        /// </summary>
        private void stackList_DragLeave(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Handled for the same reason, so ancestor drag-over handlers do not retarget Stack to the
        /// placeholder while the pointer is over the list.
        /// </summary>
        private void stackList_DragOver(object sender, DragEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Targets the specific item under the pointer: all highlights are cleared, then the
        /// panel's item is highlighted and stored in Stack for the drop. This item need not be a
        /// placeholder.
        /// </summary>
        private void panel_DragOver(object sender, DragEventArgs e)
        {
            var panel = sender as StackPanel;

            foreach (StackListViewItemModel stackModel in _viewModel.Items)
            {
                stackModel.IsShowMask = false;
            }

            try
            {
                if (panel == null) throw new InvalidOperationException("RectLayoutPortrait.xaml.cs panel_DragOver panel is null");

                var stackListViewItemModel = panel.DataContext as StackListViewItemModel;
                if (stackListViewItemModel != null)
                {
                    stackListViewItemModel.IsShowMask = true;
                    this.Stack = stackListViewItemModel;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// Decides whether this layout belongs to a real or a simulated content area. If the id is
        /// empty or the result is neither type, IsSimProjector keeps its previous value.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null && !string.IsNullOrEmpty(_viewModel.PjLayoutId))
            {
                var tmpContentOutline = IIAController.Controller.MasterDataManager.Default.GetContentAreasByPjLayoutId(_viewModel.PjLayoutId);
                if (tmpContentOutline is LorviZa.Model.ContentsOutlineObject)
                {
                    IsSimProjector = false;
                }
                else if (tmpContentOutline is ContentsOutlineSimObject)
                {
                    IsSimProjector = true;
                }
            }
        }
    }
}
