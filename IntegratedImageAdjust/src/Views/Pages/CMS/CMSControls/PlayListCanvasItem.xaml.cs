/*
 * Shows one play-list entry as a block on a vertical day timetable Canvas, where the block's top
 * and height stand for its start and duration at timeInterval pixels per hour times ZoomRatio.
 * Dependency properties push an image, title, duration text and a marker flag into named XAML
 * parts. Setting OnFocus true brings the block to the front, clears OnFocus on sibling blocks,
 * calls showTimeScaleDetailAction and sends the timetable's slider value as a message. Once
 * IsEditMode is true, dragging the top or bottom thumb resizes the block in whole-second steps,
 * clamped by topLimit, bottomLimit and a ten-second minimum. The owner must set the callbacks,
 * playListInfo and a Canvas parent before focus or dragging happens.
 */
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    public partial class PlayListCanvasItem : UserControl
    {
        /// <summary>
        /// 편집 모드에 들어간 이펙트의 cv 창 Height
        /// </summary>
        private const double EDIT_CV_HEIGHT = 787.74;

        /// <summary>
        ///  Timeline, 타임테이블 Canvas UI 용 속성, 초_픽셀 관련 변수
        /// </summary>
        private double timeInterval => 32.8225;

        /// <summary>
        /// Pixel height of ten seconds at zoom 1: 32.8225 / 3600 * 10 ≈ 0.0912. It is multiplied by
        /// ZoomRatio wherever it bounds a resize, and it matches the 10-second Duration set when
        /// the bottom thumb hits the minimum.
        /// </summary>
        private double cvItemMinHeight => timeInterval / 60 / 60 * 10;
        private Point mousePrePoint;
        /// <summary>
        /// Bottom-thumb drags rewrite its Duration, and its ContentsId picks the timetable entries
        /// that selfDelete removes. It must be non-null before either runs.
        /// </summary>
        public PlayListInformation playListInfo;
        /// <summary>
        /// Called with this item when it gains focus and after every clamped thumb drag. It is
        /// invoked without a null check, so it must be assigned first.
        /// </summary>
        public Action<PlayListCanvasItem> showTimeScaleDetailAction;
        /// <summary>
        /// Called last by selfDelete, after the item has left its Canvas and the timetable lists.
        /// </summary>
        public Action<PlayListCanvasItem> deletePlcItemAction;
        /// <summary>
        /// Called only when a thumb drag is clamped at a limit or at the minimum height.
        /// </summary>
        public Action updatePlayListItemLimitAction;
        public List<PlayListCanvasItem> OrderPlayListItem;
        /// <summary>
        /// Canvas Y above which the top thumb may not move. A drag past it pins the top here.
        /// </summary>
        public double topLimit = 0;
        public long topLimitSec = 0;

        /// <summary>
        /// The default lower edge is the full canvas height, 787.74 = 24 × 32.8225, which is a
        /// whole day at zoom 1. Its seconds counterpart, 86400, is one day in seconds.
        /// </summary>
        public double bottomLimit = EDIT_CV_HEIGHT;
        public long bottomLimitSec = 86400;
        /// <summary>
        /// Set true by either thumb drag while the item has focus, and not cleared anywhere in this
        /// class.
        /// </summary>
        public bool itemMove = false;
        public bool blnDeleteFlg = false;
        public TimeTableContents timeTableContent;
        /// <summary>
        /// Records which thumb was dragged last: true for the top thumb, false for the bottom.
        /// </summary>
        public bool blnTopThumbMove = true;
        /// <summary>
        /// Scales pixels per second in both conversions and in the minimum height. It must be
        /// nonzero, because PixelToSecond divides by it.
        /// </summary>
        public double ZoomRatio = 1;
        public long playListDuration
        {
            get
            {
                // Expects ItemDur as H:M:S. For example, "01:02:03" gives 3600 + 120 + 3 = 3723. A
                // null value, fewer than three parts or a non-numeric part makes this getter
                // throw.
                string[] durSplit = ItemDur.Split(":");
                return (long.Parse(durSplit[0]) * 3600) + (long.Parse(durSplit[1]) * 60) + long.Parse(durSplit[2]);
            }
        }
        /// <summary>
        /// Background for a block whose IsLosed flag is set, whether or not it has focus.
        /// </summary>
        private static SolidColorBrush wariningBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#33CC0E00"));
        /// <summary>
        /// Background of a focused block. defaulfBrush2 is the unfocused background, and
        /// borderBrush1 and borderBrush2 are the matching focused and unfocused borders.
        /// </summary>
        private static SolidColorBrush defaulfBrush1 = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF224652"));
        private static SolidColorBrush defaulfBrush2 = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF313131"));
        private static SolidColorBrush borderBrush1 = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00B7F1"));
        /// <summary>
        /// Instance brushes used only by InitItem for the initial border and background.
        /// </summary>
        private SolidColorBrush defaultBorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFA1A1A1"));
        private static SolidColorBrush borderBrush2 = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFA1A1A1"));
        private SolidColorBrush defaultBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF313131"));
        
        public bool IsLosed { get; set; }

        /// <summary>
        /// Builds only the visual tree. The bool constructors add the IsLosed flag and the InitItem
        /// styling.
        /// </summary>
        public PlayListCanvasItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The bool constructor, and with it InitItem, runs before playListInfo is assigned, so
        /// InitItem cannot rely on playListInfo.
        /// </summary>
        public PlayListCanvasItem(PlayListInformation plLtInfo, bool isLosed) : this(isLosed) 
        {
            playListInfo = plLtInfo;
        }

        public PlayListCanvasItem(bool isLosed) : this()
        {
            IsLosed = isLosed;
            InitItem();
        }

        public static readonly DependencyProperty ItemImgProperty =
            DependencyProperty.Register("ItemImg", typeof(ImageSource), typeof(PlayListCanvasItem), new PropertyMetadata(null, OnItemImgChanged));

        public ImageSource ItemImg
        {
            get { return (ImageSource)GetValue(ItemImgProperty); }
            set { SetValue(ItemImgProperty, value); }
        }

        /// <summary>
        /// Copies the new image into plItemImg. A sender that is not a PlayListCanvasItem is logged
        /// rather than thrown, and the title and duration callbacks below follow the same pattern.
        /// </summary>
        private static void OnItemImgChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlayListCanvasItem plCvItem = d as PlayListCanvasItem;

            try
            {
                if (plCvItem == null)
                {
                    throw new InvalidOperationException("PlayListCanvasItem.xaml.cs OnItemImgChanged plCvItem is null");
                }

                plCvItem.plItemImg.Source = (ImageSource)e.NewValue;
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        public static readonly DependencyProperty ItemTitleProperty =
            DependencyProperty.Register("ItemTitle", typeof(string), typeof(PlayListCanvasItem), new PropertyMetadata(null, OnItemTitleChanged));

        public string ItemTitle
        {
            get { return (string)GetValue(ItemTitleProperty); }
            set { SetValue(ItemTitleProperty, value); }
        }

        private static void OnItemTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlayListCanvasItem plCvItem = d as PlayListCanvasItem;

            try
            {
                if (plCvItem == null)
                {
                    throw new InvalidOperationException("PlayListCanvasItem.xaml.cs OnItemTitleChanged plCvItem is null");
                }

                plCvItem.plItemTB.Text = (string)e.NewValue;
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        public static readonly DependencyProperty ItemDurProperty =
            DependencyProperty.Register("ItemDur", typeof(string), typeof(PlayListCanvasItem), new PropertyMetadata(null, OnItemDurChanged));

        public string ItemDur
        {
            get { return (string)GetValue(ItemDurProperty); }
            set { SetValue(ItemDurProperty, value); }
        }

        private static void OnItemDurChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlayListCanvasItem plCvItem = d as PlayListCanvasItem;

            try
            {
                if (plCvItem == null)
                {
                    throw new InvalidOperationException("PlayListCanvasItem.xaml.cs OnItemDurChanged plCvItem is null");
                }

                // Only the displayed text changes here. playListDuration reparses ItemDur on every
                // read.
                plCvItem.plItemDur.Text = (string)e.NewValue;
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        public static readonly DependencyProperty IsShowHAPProperty =
            DependencyProperty.Register("IsShowHAP", typeof(bool), typeof(PlayListCanvasItem), new PropertyMetadata(false, OnIsShowHAPChanged));

        public bool IsShowHAP
        {
            get { return (bool)GetValue(IsShowHAPProperty); }
            set { SetValue(IsShowHAPProperty, value); }
        }

        private static void OnIsShowHAPChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlayListCanvasItem plCvItem = d as PlayListCanvasItem;

            try
            {
                if (plCvItem == null)
                {
                    throw new InvalidOperationException("PlayListCanvasItem.xaml.cs OnIsShowHAPChanged plCvItem is null");
                }

                // Collapsed rather than Hidden, so the marker takes no layout space while it is
                // off.
                if ((bool)e.NewValue)
                {
                    plCvItem.plItemShowHAP.Visibility = Visibility.Visible;
                }
                else
                {
                    plCvItem.plItemShowHAP.Visibility = Visibility.Collapsed;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        public static readonly DependencyProperty OnFocusProperty =
            DependencyProperty.Register("OnFocus", typeof(bool), typeof(PlayListCanvasItem), new PropertyMetadata(false, OnFocusChanged));

        public bool OnFocus
        {
            get { return (bool)GetValue(OnFocusProperty); }
            set { SetValue(OnFocusProperty, value); }
        }

        private static void OnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The item must sit directly in a Canvas, because Parent is cast to Canvas below.
            PlayListCanvasItem plCvItem = d as PlayListCanvasItem;

            if ((bool)e.NewValue == true)
            {
                // Pushes every other block back to Z-index 1 and raises this one to 10, so the
                // focused block draws over any overlapping blocks.
                foreach (var item in (((Canvas)plCvItem.Parent).Children))
                {
                    if (item is PlayListCanvasItem && plCvItem != item)
                    { 
                        Panel.SetZIndex((PlayListCanvasItem)item, 1);
                    }
                }

                Panel.SetZIndex(plCvItem, 10);
            
                // Runs before the brushes change and before the siblings lose focus.
                plCvItem.showTimeScaleDetailAction(plCvItem);
            }

            if ((bool)e.NewValue == true)
            {
                plCvItem.plItemRect.BorderBrush = borderBrush1;
                plCvItem.plItemRect.Background = plCvItem.IsLosed ? wariningBrush : defaulfBrush1;
                plCvItem.TopThumb.Cursor = Cursors.SizeNS;
                plCvItem.BottomThumb.Cursor = Cursors.SizeNS;
                // Clearing OnFocus on a sibling that was focused re-enters this callback with
                // false and restyles it as unfocused. Siblings that were already false get no
                // callback, because their value does not change.
                foreach (var item in (((Canvas)plCvItem.Parent).Children))
                {
                    if (item is PlayListCanvasItem && plCvItem != item)
                    {
                        ((PlayListCanvasItem)item).OnFocus = false;
                    }
                }
            }
            else
            {                
                plCvItem.plItemRect.BorderBrush = borderBrush2;
                plCvItem.TopThumb.Cursor = Cursors.Arrow;
                plCvItem.BottomThumb.Cursor = Cursors.Arrow;
                plCvItem.plItemRect.Background = plCvItem.IsLosed ? wariningBrush : defaulfBrush2;
            }
            
            // Sends the SliderValue of the item's timetable under the
            // ChangeTimetableEditSectionZoomRatio token. It is skipped when no timetable is
            // attached.
            if ((bool)e.NewValue == true && plCvItem.timeTableContent != null)
            {
                WeakReferenceMessenger.Default.Send<object, string>(plCvItem.timeTableContent.SliderValue, MessageToken.ChangeTimetableEditSectionZoomRatio);
            }
        }


        /// <summary>
        /// True from a thumb's preview mouse-down and during each focused drag step, until the
        /// preview mouse-up clears it.
        /// </summary>
        public static readonly DependencyProperty ThumbMouseDownProperty =
            DependencyProperty.Register("ThumbMouseDown", typeof(bool), typeof(PlayListCanvasItem), new PropertyMetadata(false));

        public bool ThumbMouseDown
        {
            get { return (bool)GetValue(ThumbMouseDownProperty); }
            set { SetValue(ThumbMouseDownProperty, value); }
        }

        public static readonly DependencyProperty IsEditModeProperty =
            DependencyProperty.Register("IsEditMode", typeof(bool), typeof(PlayListCanvasItem), new PropertyMetadata(false, OnIsEditModeChanged));

        public bool IsEditMode
        {
            get { return (bool)GetValue(IsEditModeProperty); }
            set { SetValue(IsEditModeProperty, value); }
        }

        /// <summary>
        /// Handlers are attached only when the value becomes true, and turning edit mode off does
        /// not remove them. Setting it true again does not add a second copy of any handler.
        /// </summary>
        private static void OnIsEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlayListCanvasItem plCvItem = d as PlayListCanvasItem;

            if ((bool)e.NewValue == true)
            {
                try
                {
                    if (plCvItem == null)
                    {
                        throw new InvalidOperationException("PlayListCanvasItem.xaml.cs OnIsEditModeChanged plCvItem is null");
                    }

                    // Entering edit mode sets a 1-pixel border and shrinks the title font to 10.
                    plCvItem.plItemRect.BorderThickness = new Thickness(1);
                    plCvItem.plItemTB.FontSize = 10;

                    plCvItem.MouseDown -= plCvItem.CvItem_MouseDown;
                    plCvItem.MouseDown += plCvItem.CvItem_MouseDown;
                    plCvItem.MouseUp -= plCvItem.CvItem_MouseUp;
                    plCvItem.MouseUp += plCvItem.CvItem_MouseUp;

                    plCvItem.TopThumb.DragDelta -= plCvItem.TopThumb_DragDelta;
                    plCvItem.TopThumb.DragDelta += plCvItem.TopThumb_DragDelta;
                    plCvItem.TopThumb.PreviewMouseDown -= plCvItem.ThumbOnMouseDown;
                    plCvItem.TopThumb.PreviewMouseDown += plCvItem.ThumbOnMouseDown;
                    plCvItem.TopThumb.PreviewMouseUp -= plCvItem.ThumbOnMouseUp;
                    plCvItem.TopThumb.PreviewMouseUp += plCvItem.ThumbOnMouseUp;

                    plCvItem.BottomThumb.DragDelta -= plCvItem.BottomThumb_DragDelta;
                    plCvItem.BottomThumb.DragDelta += plCvItem.BottomThumb_DragDelta;
                    plCvItem.BottomThumb.PreviewMouseDown -= plCvItem.ThumbOnMouseDown;
                    plCvItem.BottomThumb.PreviewMouseDown += plCvItem.ThumbOnMouseDown;
                    plCvItem.BottomThumb.PreviewMouseUp -= plCvItem.ThumbOnMouseUp;
                    plCvItem.BottomThumb.PreviewMouseUp += plCvItem.ThumbOnMouseUp;
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                }
            }
        }

        /// <summary>
        /// Drags are ignored unless the item has focus, which CvItem_MouseDown sets on any mouse
        /// press over the item in edit mode.
        /// </summary>
        private void TopThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus == true)
            {
                ThumbMouseDown = true;
                itemMove = true;
                blnTopThumbMove = true;
                topThumbMove(e.VerticalChange);
            }
        }

        private void BottomThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (OnFocus == true)
            {
                ThumbMouseDown = true;
                itemMove = true;
                blnTopThumbMove = false;
                bottomThumbMove(e.VerticalChange);
            }
        }

        private void ThumbOnMouseMove(object sender, MouseEventArgs e)
        {
            if (OnFocus == true)
            {
                Mouse.SetCursor(Cursors.SizeNS);
            }
        }

        private void CvItem_MouseDown(object sender, MouseEventArgs e)
        {
            OnFocus = true;
        }

        private void CvItem_MouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Clears ThumbMouseDown before releasing capture, so the flag drops even when the sender
        /// is not a Thumb.
        /// </summary>
        private void ThumbOnMouseUp(object sender, MouseEventArgs e)
        {
            Thumb thumb = sender as Thumb;
            ThumbMouseDown = false;

            try
            {
                if (thumb == null)
                {
                    throw new InvalidOperationException("PlayListCanvasItem.xaml.cs ThumbOnMouseUp thumb is null");
                }

                thumb.ReleaseMouseCapture();           
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// Capturing the mouse keeps mouse events going to this thumb while the pointer leaves it
        /// during a drag.
        /// </summary>
        private void ThumbOnMouseDown(object sender, MouseEventArgs e)
        {
            Thumb thumb = sender as Thumb;
            ThumbMouseDown = true;

            try
            {
                if (thumb == null)
                {
                    throw new InvalidOperationException("PlayListCanvasItem.xaml.cs ThumbOnMouseDown thumb is null");
                }

                thumb.CaptureMouse();    
            }
            catch(InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        /// <summary>
        /// Applies the unfocused border and background. When IsLosed is set, it uses the warning
        /// background and shows warngingGrid, which nothing in this class hides again.
        /// </summary>
        public void InitItem()
        {   
            plItemRect.BorderThickness = new Thickness(1);
            plItemRect.BorderBrush = defaultBorderBrush;
            plItemRect.Background = IsLosed ? wariningBrush : defaultBrush;

            if (IsLosed)
            {
                warngingGrid.Visibility = Visibility.Visible;
            }
        }

        private void topThumbMove(double VerticalChange)
        {
            // Snaps the drag to whole seconds. At zoom 1, 0.5 px is 0.5 × 3600 / 32.8225 ≈ 54.84
            // s, which rounds to 55 s and converts back to about 0.5015 px.
            var seconds = Math.Round(PixelToSecond(VerticalChange));
            VerticalChange = SecondToPixel(seconds);

            double newHeight = Height;

            newHeight -= VerticalChange;

            // The top thumb keeps the bottom edge fixed: the top shifts by the change and the
            // height shrinks by the same amount. The move is accepted only if the height stays at
            // least the zoomed minimum and the top stays at or below topLimit.
            if (newHeight >= cvItemMinHeight * ZoomRatio && Canvas.GetTop(this)+ VerticalChange >= topLimit)
            {
                Canvas.SetTop(this, Canvas.GetTop(this) + VerticalChange);
                Height -= VerticalChange;
            }
            else if (Canvas.GetTop(this) + VerticalChange < topLimit)
            {
                // The top would pass topLimit, so it is pinned there and the height stretches to
                // keep the old bottom edge. This branch is checked first, so it wins when both
                // limits are crossed.
                double tempBottom = Canvas.GetTop(this) + Height;
                Canvas.SetTop(this, topLimit);
                Height = tempBottom - topLimit;
                updatePlayListItemLimitAction();
                showTimeScaleDetailAction(this);
            }
            else if (newHeight < cvItemMinHeight * ZoomRatio)
            {
                // The height would fall below ten seconds, so the bottom edge is kept and the top
                // is placed exactly one minimum height above it.
                double tempBottom = Canvas.GetTop(this) + Height;
                Canvas.SetTop(this, tempBottom - cvItemMinHeight * ZoomRatio);
                Height = cvItemMinHeight * ZoomRatio;
                updatePlayListItemLimitAction();
                showTimeScaleDetailAction(this);
            }
        }

        private void bottomThumbMove(double VerticalChange)
        {

            // Uses the same whole-second snapping as topThumbMove.
            var seconds = Math.Round(PixelToSecond(VerticalChange));
            VerticalChange = SecondToPixel(seconds);
            double newHeight = Height;

            newHeight += VerticalChange;

            // Bottom drags keep the top fixed and change only Height. Duration is recomputed from
            // the new height and truncated to whole seconds, so 32.8225 px at zoom 1 gives 3600.
            if (newHeight >= cvItemMinHeight * ZoomRatio && (Canvas.GetTop(this) + newHeight) <= bottomLimit)
            {
                Height += VerticalChange;
                playListInfo.Duration = (long)PixelToSecond(Height);
            }
            else if (Canvas.GetTop(this) + newHeight > bottomLimit)
            {
                // Clamps the bottom edge to bottomLimit.
                Height = bottomLimit - Canvas.GetTop(this);
                playListInfo.Duration = (long)PixelToSecond(Height);
                updatePlayListItemLimitAction();
                showTimeScaleDetailAction(this);
            }
            else if (newHeight < cvItemMinHeight * ZoomRatio)
            {
                Height = cvItemMinHeight * ZoomRatio;
                // The minimum height equals ten seconds, so Duration is set directly instead of
                // being converted.
                playListInfo.Duration = 10;
                updatePlayListItemLimitAction();
                showTimeScaleDetailAction(this);
            }

            
        }

        /// <summary>
        /// Converts seconds to pixels. For example, 3600 s at zoom 2 gives 3600 × 32.8225 × 2 /
        /// 3600 = 65.645 px. PixelToSecond is its exact inverse.
        /// </summary>
        private double SecondToPixel(double second)
        {
            return second * timeInterval * ZoomRatio / 3600;
        }

        private double PixelToSecond(double pixel)
        {
            return pixel * 3600 / timeInterval / ZoomRatio;
        }

        public void selfDelete()
        {
            // The break right after Remove ends the foreach before the changed Children collection
            // is enumerated again.
            foreach (var item in (((Canvas)this.Parent).Children))
            {
                if (item is PlayListCanvasItem && this == item)
                {
                    ((Canvas)this.Parent).Children.Remove((PlayListCanvasItem)item);
                    break;
                }
            }

            // Removes from each timetable the first entry with this item's ContentsId. The break
            // likewise ends enumeration after each Remove, so later entries with the same id in
            // the same list remain.
            foreach(TimeTableContents timeTable in CmsDataManager.Default.TimeTableList)
            {
                foreach(PlayListInformation plInfo in timeTable.PlayListInfoList)
                {
                    if(plInfo.ContentsId == this.playListInfo.ContentsId)
                    {
                        timeTable.PlayListInfoList.Remove(plInfo);
                        break;
                    }
                }
            }
            

            deletePlcItemAction(this);
        }

        /// <summary>
        /// Returns false only when one block lies fully below or fully above the other, and shared
        /// edges count as no overlap. For example, top 10 height 5 against top 15 height 5 gives 10
        /// + 5 &lt;= 15, so the second branch returns false.
        /// </summary>
        private bool JudgeRectOverlap(PlayListCanvasItem plcItem1, PlayListCanvasItem plcItem2)
        {
            bool bRectOverlap = true;

            // A의 상단이 B의 하단보다 큰경우
            if (Canvas.GetTop(plcItem1) > Canvas.GetTop(plcItem2) && Canvas.GetTop(plcItem1) >= Canvas.GetTop(plcItem2) + plcItem2.Height &&
                Canvas.GetTop(plcItem1) + plcItem1.Height > Canvas.GetTop(plcItem2) && Canvas.GetTop(plcItem1) + plcItem1.Height > Canvas.GetTop(plcItem2) + plcItem2.Height)
            {
                bRectOverlap = false;
            }
            // B의 상단이 A의 하단보다 큰경우
            else if (Canvas.GetTop(plcItem1) < Canvas.GetTop(plcItem2) && Canvas.GetTop(plcItem1) < Canvas.GetTop(plcItem2) + plcItem2.Height &&
                    Canvas.GetTop(plcItem1) + plcItem1.Height <= Canvas.GetTop(plcItem2) && Canvas.GetTop(plcItem1) + plcItem1.Height < Canvas.GetTop(plcItem2) + plcItem2.Height)
            {
                bRectOverlap = false;
            }
            return bRectOverlap;
        }
    }
}
