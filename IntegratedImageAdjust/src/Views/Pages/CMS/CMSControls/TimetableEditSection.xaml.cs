using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using LorviZa.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using static LorviZa.Utilities.LogUtils;
using System.Collections.Generic;
using System.Windows.Documents;
using System;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// TimetableEditSection.xaml 的交互逻辑
    /// </summary>
    public partial class TimetableEditSection : UserControl
    {
        /// <summary>
        /// 依赖属性，将对应的父级时间表ID传入该控件
        /// </summary>
        public static readonly DependencyProperty TimeTableIDProperty = DependencyProperty.Register("TimeTableID", typeof(string), typeof(TimetableEditSection), new PropertyMetadata("", OnTimeTableIDChanged));
        /// <summary>
        /// CLR wrapper for TimeTableIDProperty. Assigning a non-empty ID runs OnTimeTableIDChanged,
        /// which reloads the contents and rebuilds every item on the canvas; Duplicate_Click relies
        /// on this to fill a newly built copy.
        /// </summary>
        public string TimeTableID
        {
            get
            {
                return (string)GetValue(TimeTableIDProperty);
            }
            set
            {
                SetValue(TimeTableIDProperty, value);
            }
        }

        //Mouse position property
        Point mouseCurPoint = new();
        /// <summary>
        /// Rewritten at the end of every cvTimeTable_MouseMove, so during a drag it holds the
        /// pointer position from the previous move event, and each step's delta is measured from
        /// it.
        /// </summary>
        Point mouseDownPoint = new();

        /// <summary>
        /// True when the last press landed inside an item's rectangle. MouseMove moves the focused
        /// item only while this is set, and both mouse-up and a move without the left button clear
        /// it.
        /// </summary>
        bool isItemBeingDragged = false;

        //Draw situation constant
        private readonly double timeInterval = 32.8225;
        private double timeChangeInterval = 180;
        private const double ITEM_CV_WIDTH = 130;
        private const double EDIT_CV_WIDTH = 180;
        /// <summary>
        /// EDIT_CV_HEIGHT equals 24 × timeInterval (24 × 32.8225 = 787.74), the unzoomed height of
        /// a whole day, so EDIT_CV_HEIGHT * ZoomRatio is the same bottom edge that drawTimeTable
        /// gives cvTimeTable. timeInterval is the pixel height of one hour at zoom 1.
        /// </summary>
        private const double EDIT_CV_HEIGHT = 787.74;
        /// <summary>
        /// Half an hour at zoom 1: 32.8225 / 2 = 16.41125 px, which equals SecondToPixel(1800) once
        /// multiplied by ZoomRatio. CalInsertPosition uses it as the smallest height a dropped item
        /// may take.
        /// </summary>
        private double ITEM_INS_MIN_HEIGHT => timeInterval / 2;

        //Zoom situation variable
        private const double SliderMin = 1;
        /// <summary>
        /// Zoom range kept by the slider, the SliderValue setter, the zoom buttons, the mouse wheel
        /// and FitMediaScreen.
        /// </summary>
        private const double SliderMax = 370;
        private const double startValue = 0;
        /// <summary>
        /// Seconds in one hour. SecondToPixel and PixelToSecond divide by it because timeInterval
        /// is measured per hour.
        /// </summary>
        private const double endValue = 60 * 60;
        private double _sliderValue = 1;

        private double SliderValue
        {
            get { return _sliderValue; }
            // Clamps to [SliderMin, SliderMax] before storing, so 0.5 becomes 1 and 400 becomes
            // 370. The result is then pushed to the time scale and to every item currently in
            // plCvItems.
            set
            {
                if (value <= SliderMin)
                {
                    value = SliderMin;
                }
                if (value >= SliderMax)
                {
                    value = SliderMax;
                }

                _sliderValue = value;

                // The zoom is broadcast only by the editable variant, and only after
                // UserControl_Loaded has finished restoring the saved zoom, so restoring never
                // echoes a message.
                if (IsSendSliderValueUpdate)
                {
                    if (!IsPublicFlag)
                    {
                        WeakReferenceMessenger.Default.Send<object, string>(ZoomRatio, MessageToken.ChangeTimetableEditSectionZoomRatio);
                    }
                }

                TSL.ZoomRatio = _sliderValue;
                plCvItems.ForEach(item => item.ZoomRatio = _sliderValue);
            }
        }

        private double ZoomRatio
        {
            // Currently the same value as SliderValue. Every pixel/second conversion and every
            // bottom bound (EDIT_CV_HEIGHT * ZoomRatio) goes through this getter.
            get { return SliderValue * 1; }
        }

        private TimeScaleLine TSL;
        List<PlayListCanvasItem> plCvItems = new List<PlayListCanvasItem>();
        /// <summary>
        /// Built anew on each access by sorting plCvItems on playListInfo.InTime. It therefore
        /// follows stored start times rather than canvas tops, and a loop that indexes it
        /// repeatedly re-sorts on every access.
        /// </summary>
        public List<PlayListCanvasItem> OrderPlayListItem => plCvItems.OrderBy(o => o.playListInfo.InTime).ToList();

        private bool IsRefreshFlag = false;

        /// <summary>
        /// Set in Loaded and cleared in Unloaded. SldZoom_ValueChanged and
        /// svTimeTable_ScrollChanged do nothing while it is false, so slider values assigned during
        /// construction do not run ZoomView.
        /// </summary>
        private bool IsLoadedFlag = false;
        bool IsPublicFlag; //paired with 「PublicFlag」

        // Timesheet up and down distribution sequence data description signal
        bool IsSendSliderValueUpdate;

        // Mouse pressed down for moving total distance
        double TotalPressedMoveDistance = 0;

        /// <summary>
		/// Constructor - Exclusive to the Timeline Sign List (Only one control is needed and does not respond to it.）
		/// </summary>
		public TimetableEditSection()
        {
            InitializeComponent();

            // This variant keeps its zoom and scroll in the Public* fields of TimeTableContents
            // and receives its content later through TimeTableID.
            IsPublicFlag = true;
            IsSendSliderValueUpdate = false;
            // Only the zoom and scroll handlers are wired here; this constructor attaches no drop,
            // press or drag handlers to the canvas.
            RegisterEventForSendSchedule();

            InitForSendSchedule();
        }

        private static void OnTimeTableIDChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // An empty ID leaves the current canvas as it is.
            if (string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                return;
            }
            var ttEs = d as TimetableEditSection;
            // The as cast yields null when the ID resolves to something other than a
            // TimeTableContents.
            var tImetableContent = CmsDataManager.Default.GetContents(e.NewValue.ToString()) as TimeTableContents;
            try
            {
                if (ttEs == null)
                {
                    throw new InvalidOperationException("TimetableEditSection.xaml.cs OnTimeTableIDChanged ttEs is null");
                }
                ttEs.timeTableContent = tImetableContent;
                // Clearing removes the time scale and all item controls together.
                // drawTimeTable(true) then re-adds the scale, and CreateTimeTableDetailInfo
                // rebuilds one item for each stored playlist entry.
                ttEs.cvTimeTable.Children.Clear();
                ttEs.drawTimeTable(true);
                ttEs.CreateTimeTableDetailInfo(e.NewValue.ToString());

                ttEs.cvBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF292929"));

            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        public TimetableEditSection(TimeTableContents ttbContent, bool blnCopy = false)
        {
            InitializeComponent();

            // Editable variant: zoom and scroll are kept in SliderValue and ScrollOffset, and
            // RegisterEvent wires the full mouse, drop and zoom handling.
            IsPublicFlag = false;
            IsSendSliderValueUpdate = false;
            RegisterEvent();

            timeTableContent = ttbContent;
            // When true, the next CreateTimeTableDetailInfo keeps the action menu visible and
            // builds items in edit mode, then resets the flag.
            copyFlg = blnCopy;

            // Drawing first sets cvTimeTable.Height for the current zoom; Init then fills in the
            // header, the delegates and the message registrations.
            drawTimeTable();
            Init();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            IsLoadedFlag = true;

            if (IsPublicFlag)
            {
                if (timeTableContent != null)
                {
                    // Assigning the slider fires SldZoom_ValueChanged because IsLoadedFlag is
                    // already true. The direct SliderValue assignment and ZoomView below still
                    // apply the zoom when the slider already held that value and raised no event.
                    sldZoom.Value = timeTableContent.PublicSliderValue;
                    
                    SliderValue = timeTableContent.PublicSliderValue;
                    ZoomView();
                    // The scroll comes after ZoomView so the saved offset is applied to the canvas
                    // height of the restored zoom.
                    svTimeTable.ScrollToVerticalOffset(timeTableContent.PublicScrollOffset);
                }
            }
            else
            {
                if (timeTableContent != null)
                {
                    sldZoom.Value = timeTableContent.SliderValue;
                    SliderValue = timeTableContent.SliderValue;
                    ZoomView();
                    svTimeTable.ScrollToVerticalOffset(timeTableContent.ScrollOffset);
                }
            }

            // Enabled only now, so the zoom restored above is not broadcast.
            IsSendSliderValueUpdate = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            IsLoadedFlag = false;
            // Zoom broadcasts stay off until the next Loaded has restored state again.
            IsSendSliderValueUpdate = false;

            //Record the vertical scrolling position of the time scale of each time schedule.
            if (IsPublicFlag)
            {
                if (timeTableContent != null)
                {
                    timeTableContent.PublicScrollOffset = svTimeTable.ContentVerticalOffset;
                }
            }
            else
            {
                if (timeTableContent != null)
                {
                    timeTableContent.ScrollOffset = svTimeTable.ContentVerticalOffset;
                }
            }
        }

        private void cvTimeTable_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Focus moves in start-time order: Down goes to the next later item and Up to the
            // previous one, and neither wraps at the ends.
            for (int i = 0; i < OrderPlayListItem.Count; ++i)
            {
                PlayListCanvasItem plc = OrderPlayListItem[i];
                if (plc.OnFocus)
                {
                    if (e.Key == Key.Down && i != OrderPlayListItem.Count - 1)
                    {
                        plc.OnFocus = false;
                        OrderPlayListItem[i + 1].OnFocus = true;
                        break;
                    }

                    if (e.Key == Key.Up && i != 0)
                    {
                        plc.OnFocus = false;
                        OrderPlayListItem[i - 1].OnFocus = true;
                        break;
                    }

                    // Delete hides the shared detail display before the focused item removes
                    // itself.
                    if (e.Key == Key.Delete)
                    {
                        hideTimeScaleDetialAction();
                        plc.selfDelete();
                    }
                }
            }
            // Every key reaching this handler is marked handled, including keys other than Up,
            // Down and Delete.
            e.Handled = true;
        }

        private void svTimeTable_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (IsLoadedFlag == true)
            {
                ScrollViewer sv = (ScrollViewer)sender;
                // Keeps the scale line's visible window in step with the scroll position so that
                // it redraws the part now on screen.
                TSL.VisibleArea.Y = sv.ContentVerticalOffset;
                TSL.InvalidateVisual();
            }
        }

        private void ChangeTimeTableStaTime_Click(object sender, RoutedEventArgs e)
        {
            // Toggles between the two day starts; the menu header always names the start time that
            // the next click would switch to.
            if (timeTableContent.DayStaTime.Equals(IIAConstant.START_TIME_ZERO))
            {
                timeTableContent.DayStaTime = IIAConstant.START_TIME_THREE;
                chgMItem.Header = "Change Start Time 00:00 AM";
            }
            else
            {
                timeTableContent.DayStaTime = IIAConstant.START_TIME_ZERO;
                chgMItem.Header = "Change Start Time 03:00 AM";
            }
            // The scale is redrawn for the new start before ChangePlcItemPosition shifts the items
            // by three hours.
            drawTimeTable(true);
            ChangePlcItemPosition();
        }

        private void cvTimeTable_Drop(object sender, DragEventArgs e)
        {
            // Only move drops that carry a ContentItemModel are accepted; anything else is
            // ignored.
            if (e.Effects == DragDropEffects.Move && e.Data.GetData(typeof(TimetableLeftPanelViewModel.ContentItemModel)) is TimetableLeftPanelViewModel.ContentItemModel)
            {
                mouseCurPoint = e.GetPosition((UIElement)sender);
                // The bottom bound is the zoomed day height, e.g. 787.74 px at zoom 1 or 1575.48
                // px at zoom 2.
                if (mouseCurPoint.X < 0 || mouseCurPoint.X > EDIT_CV_WIDTH || mouseCurPoint.Y < 0 || mouseCurPoint.Y > EDIT_CV_HEIGHT * ZoomRatio)  //Out of range Rectangle
                {
                    return;
                }
                double cvTop = 0;
                double height = 0;
                TimetableLeftPanelViewModel.ContentItemModel item = (TimetableLeftPanelViewModel.ContentItemModel)e.Data.GetData(typeof(TimetableLeftPanelViewModel.ContentItemModel));

                // The cursor Y is rounded to a whole pixel. CalInsertPosition fills cvTop and
                // height and returns false when no free space near the cursor fits the playlist,
                // in which case nothing is created.
                if (CalInsertPosition(Math.Round(mouseCurPoint.Y), ConvertTimeFormatToSeconds(item.Duration), ref cvTop, ref height))
                {
                    PlayListInformation playList = new PlayListInformation();
                    // The new PlayListInformation comes from the content factory and is added to
                    // the timetable's PlayListInfoList before its times are set.
                    PlayListInformation playListInfo = (PlayListInformation)IIAController.Controller.CmsFactory.Defalut.CreateContent(playList);
                    PlayListCanvasItem plCvItem = new PlayListCanvasItem(playListInfo, item.IsLosed);
                    plCvItem.timeTableContent = timeTableContent;
                    plCvItem.deletePlcItemAction = deletePlcItemAction;
                    plCvItem.showTimeScaleDetailAction = showTimeScaleDetailAction;
                    plCvItem.updatePlayListItemLimitAction = updatePlayListItemLimitAction;
                    // The item receives the sorted copy made at this moment, which does not yet
                    // include the item itself.
                    plCvItem.OrderPlayListItem = OrderPlayListItem;

                    timeTableContent.PlayListInfoList.Add(playListInfo);
                    // The start time is read back from the chosen top. For example, cvTop 98.4675
                    // at zoom 1 gives 98.4675 × 3600 / 32.8225 = 10800 s, i.e. 03:00:00.
                    plCvItem.playListInfo.InTime = (long)PixelToSecond(cvTop);

                    // Durations under half an hour are stored as 1800 s. A 00:10:00 playlist is
                    // stored as 1800 and shown as 00:30:00 by ItemDur below, matching the
                    // half-hour height that CalInsertPosition returns for it.
                    plCvItem.playListInfo.Duration = ConvertTimeFormatToSeconds(item.Duration) < 1800 ? 1800 : ConvertTimeFormatToSeconds(item.Duration);
                    plCvItem.playListInfo.PlayListContentId = item.Id;
                    plCvItem.IsEditMode = true;
                    plCvItem.Height = height;
                    plCvItem.Width = ITEM_CV_WIDTH;
                    plCvItem.ItemImg = item.DescImage;
                    plCvItem.ItemTitle = item.Title;
                    plCvItem.ItemDur = plCvItem.playListInfo.Duration < 1800 ? ConvertSecondsToTimeFormat(1800) : item.Duration;
                    plCvItem.IsShowHAP = CmsHelper.PlayListContainHAPVideo(item.Id);
                    Canvas.SetTop(plCvItem, cvTop);
                    // All items sit 80 px from the left, to the right of the 71 px wide scale
                    // line.
                    Canvas.SetLeft(plCvItem, 80);

                    cvTimeTable.Children.Add(plCvItem);
                    plCvItems.Add(plCvItem);

                    if (OrderPlayListItem.Count > 1)    //As it is, this time the time scale information has been cropped. Need to refresh the PlayList canvas.
                    {
                        // With its default argument, UpdatePlayListItemLimit also rewrites InTime
                        // and Duration of every item from its pixels.
                        UpdatePlayListItemLimit();
                    }
                }
            }
        }

        private void cvTimeTable_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the control commits any pending drag through the same overlap resolution
            // that MouseMove uses.
            UpdatePlCvItems();
        }

        private void cvTimeTable_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            mouseCurPoint = e.GetPosition((UIElement)sender);
            // A press counts as the start of a drag only if it falls strictly inside an item's
            // rectangle.
            isItemBeingDragged = judgeWillPlCvItemOnFocus();

            //It is judged that there should be only one timetable pair with the same anchor point.
            if ((Parent as StackPanel).Name == "cvContainer")
            {
                foreach (object o in (Parent as StackPanel).Children)
                {
                    if (this != o)
                    {
                        (o as TimetableEditSection).ClearRectFocus();
                    }
                }
            }

            bool hitTest = false;  //判定是否按在物件上

            if ((Parent as StackPanel).Name == "cvContainer")
            {
                foreach (object o in (Parent as StackPanel).Children)
                {
                    // Every section in the container is asked, this one included.
                    if ((o as TimetableEditSection).JudgeHavItemOnFocus())
                    {
                        hitTest = true;
                    }
                }
            }
            //after above judgement,if can't find anything,do hideTimeScaleDetialAction
            if (!hitTest)
            {
                hideTimeScaleDetialAction();
            }
        }
        private void cvTimeTable_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            isItemBeingDragged = false;
            // Resetting the accumulated distance keeps leftover sub-second movement from one drag
            // out of the next.
            TotalPressedMoveDistance = 0;
        }

        private void cvTimeTable_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                isItemBeingDragged = false;
            }
            mouseCurPoint = e.GetPosition((UIElement)sender);
            foreach (PlayListCanvasItem plCvItem in plCvItems)
            {
                if (plCvItem.OnFocus)
                {
                    // The delta since the previous move event is added to the running distance so
                    // that sub-second movements are not lost.
                    double tmoveDis = mouseCurPoint.Y - mouseDownPoint.Y;
                    TotalPressedMoveDistance = (TotalPressedMoveDistance) + (tmoveDis);
                    double totalMoveSecond = PixelToSecond(TotalPressedMoveDistance);

                    //Currently, each (block) moves 1 second on the timestamp.
                    if (Math.Abs(totalMoveSecond) > 1.0)
                    {
                        // Only whole seconds are applied, and their pixel size is subtracted so
                        // the fraction carries forward. At zoom 370 one second is 370 × 32.8225 /
                        // 3600 ≈ 3.373 px, so a 5 px move gives 1.48 s, moves the item 3.373 px
                        // and keeps 1.627 px. At zoom 1 one pixel is about 109.7 s, so a 1 px move
                        // shifts the item by 109 s.
                        double totalMovePixel = SecondToPixel((Math.Truncate(totalMoveSecond)));
                        TotalPressedMoveDistance = TotalPressedMoveDistance - totalMovePixel;
                        double ctop = Canvas.GetTop(plCvItem) + totalMovePixel;

                        // Movement applies only while the press began on an item and the item's
                        // thumb is not held. The top is clamped so the item stays between 0 and
                        // the zoomed day height, and itemMove marks the item for UpdatePlCvItems.
                        if (totalMovePixel != 0 && isItemBeingDragged && plCvItem.ThumbMouseDown == false)
                        {
                            if (ctop < 0)
                            {
                                Canvas.SetTop(plCvItem, 0);
                                plCvItem.itemMove = true;
                            }
                            else if (ctop + plCvItem.Height > EDIT_CV_HEIGHT * ZoomRatio)
                            {
                                Canvas.SetTop(plCvItem, EDIT_CV_HEIGHT * ZoomRatio - plCvItem.Height);
                                plCvItem.itemMove = true;
                            }
                            else
                            {
                                Canvas.SetTop(plCvItem, ctop);
                                plCvItem.itemMove = true;
                            }
                        }
                    }
                    // Runs on every move while an item is focused, so overlap resolution and the
                    // detail display update continuously during a drag.
                    UpdatePlCvItems();
                }
            }
            mouseDownPoint = e.GetPosition((UIElement)sender);
        }

        //movement -- up(true) / bottom(false) moving
        public void overlapAdjust(bool topMoveOrBottomMove)
        {
            // Finds the focused item in start-time order; if none is focused, idx stays 0. For an
            // upward move, each earlier item that overlaps or sits below its successor is pushed
            // up so that it ends where the successor starts, stopping at the first item already
            // clear; a downward move pushes later items down in the same way.
            int idx = 0;
            bool overflowed = false;
            if (OrderPlayListItem.Count > 0)
            {
                for (int i = 0; i < OrderPlayListItem.Count; ++i)
                {
                    if (OrderPlayListItem[i].OnFocus)
                    {
                        idx = i;
                        break;
                    }
                }
                if (topMoveOrBottomMove)
                {
                    for (int i = idx - 1; i >= 0; --i)
                    {
                        // The order behind i and i+1 comes from stored InTime values, which this
                        // loop does not change, so the order stays fixed while the tops move.
                        if (Canvas.GetTop(OrderPlayListItem[i]) > Canvas.GetTop(OrderPlayListItem[i + 1]) || JudgeRectOverlap(OrderPlayListItem[i], OrderPlayListItem[i + 1]))
                        {
                            Canvas.SetTop(OrderPlayListItem[i], Canvas.GetTop(OrderPlayListItem[i + 1]) - OrderPlayListItem[i].Height);
                            if (Canvas.GetTop(OrderPlayListItem[i]) < 0)
                            {
                                overflowed = true;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    for (int i = idx + 1; i < OrderPlayListItem.Count; ++i)
                    {
                        if (Canvas.GetTop(OrderPlayListItem[i]) < Canvas.GetTop(OrderPlayListItem[i - 1]) || JudgeRectOverlap(OrderPlayListItem[i], OrderPlayListItem[i - 1]))
                        {
                            Canvas.SetTop(OrderPlayListItem[i], Canvas.GetTop(OrderPlayListItem[i - 1]) + OrderPlayListItem[i - 1].Height);
                            if (Canvas.GetTop(OrderPlayListItem[i]) + OrderPlayListItem[i].Height > EDIT_CV_HEIGHT * ZoomRatio)
                            {
                                overflowed = true;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                // If any pushed item would leave the day, every item is put back to the top and
                // height given by its stored seconds, discarding the whole adjustment.
                if (overflowed)
                {
                    foreach (PlayListCanvasItem plCvItem in OrderPlayListItem)
                    {
                        Canvas.SetTop(plCvItem, SecondToPixel(plCvItem.playListInfo.InTime));
                        plCvItem.Height = SecondToPixel(plCvItem.playListInfo.Duration);
                    }
                }
            }
        }

        private void Rename_Click(object sender, RoutedEventArgs e)
        {
            // The rename dialog is modal and centred on the main navigation window.
            Window owner = (Window)IntegratedImageAdjust.App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();
            TimeTableChangeNamePopWindow Rename = new TimeTableChangeNamePopWindow(timeTableContent) { WindowStartupLocation = WindowStartupLocation.CenterOwner, Owner = owner };
            _ = Rename.ShowDialog();
        }

        private void Duplicate_Click(object sender, RoutedEventArgs e)
        {
            // At the timetable limit a warning is shown, and duplication continues only if the
            // dialog returns true.
            if (CmsDataManager.Default.TimeTableList.Count >= Utilities.Utilities.Maximum)
            {
                MessageBoxWindow copyMessageBox = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_MT_Title"), LanguageUtils.GetLanguageText("WM_CMS_MT_Content"), "", LanguageUtils.GetLanguageText("GL_Close")) { MessageIcon = MessageBoxWindow.IconType.Warning };
                if (!copyMessageBox.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
            }

            // GetCopyName derives the copy's name from the existing timetable names. If the name
            // exceeds InputMaxLength, the same dialog rule applies.
            string copyContentsName = Utilities.Utilities.GetCopyName(CmsDataManager.Default.TimeTableList, timeTableContent.ContentsName);
            if (copyContentsName.Length > Utilities.Utilities.InputMaxLength)
            {
                MessageBoxWindow copyMessageBox = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_EC_Title"), LanguageUtils.GetLanguageText("WM_CMS_EC_Content"), "", LanguageUtils.GetLanguageText("GL_Close")) { MessageIcon = MessageBoxWindow.IconType.Warning };
                if (!copyMessageBox.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
            }

            TimeTableContents ttcCopy = null;
            // The factory builds the copy record from this timetable; a null result is logged and
            // nothing is added.
            ttcCopy = (TimeTableContents)IIAController.Controller.CmsFactory.Defalut.CreateContent(timeTableContent);

            try
            {
                if (ttcCopy == null)
                {
                    throw new InvalidOperationException("TimetableEditSection.xaml.cs Duplicate_Click ttcCopy is null");
                }

                //If the time table does not have a playlist, the basic content of the time table should be copied.
                ttcCopy.ContentsName = copyContentsName;
                // Copy mode makes the next load show the action menu and build the items in edit
                // mode.
                TimetableEditSection tTES = new TimetableEditSection(ttcCopy, true);
                tTES.showTimeScaleDetailAction = showTimeScaleDetailAction;
                tTES.hideTimeScaleDetialAction = hideTimeScaleDetialAction;
                // Setting the ID runs OnTimeTableIDChanged on the new control, which loads the
                // copy's playlist entries onto its canvas. The detail delegates are assigned first
                // so that the items created there receive them.
                tTES.TimeTableID = ttcCopy.ContentsId;
                (Parent as StackPanel).Children.Add(tTES);
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            bool flg = false;

            MessageBoxWindow deleteMessageBox = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_DT_Title"), LanguageUtils.GetLanguageText("WM_CMS_DT_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel")) { MessageIcon = MessageBoxWindow.IconType.Warning };
            if (deleteMessageBox.ShowDialog().GetValueOrDefault())
            {
                // A timetable that appears in any schedule's day list cannot be deleted; the user
                // is told so and nothing changes.
                foreach (ScheduleContents scheduleContent in CmsDataManager.Default.ScheduleList)
                {
                    if (scheduleContent.DayInfoList.Any(m => m.TimeTableId == timeTableContent.ContentsId))
                    {
                        flg = true;
                        break;
                    }
                }

                if (flg)
                {
                    MessageBoxWindow errorMessageBox = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_UDT_Title"), LanguageUtils.GetLanguageText("WM_CMS_UDT_Content"), "", LanguageUtils.GetLanguageText("GL_Close")) { MessageIcon = MessageBoxWindow.IconType.Warning };
                    _ = errorMessageBox.ShowDialog().GetValueOrDefault();
                }
                else
                {
                    // The stored timetable is deleted and the control removed from its container.
                    // Only the ChgTimeTableTimeFormat registration is dropped here.
                    CmsDataManager.Default.DeleteContents(timeTableContent.ContentsId);

                    (Parent as StackPanel).Children.Remove(this);
                    WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ChgTimeTableTimeFormat);

                    // If one of this timetable's items held focus, the shared detail display is
                    // hidden because its item is gone.
                    foreach (PlayListCanvasItem plcItem in plCvItems)
                    {
                        if (plcItem.OnFocus)
                        {
                            hideTimeScaleDetialAction();
                        }
                    }
                }

            }
        }

        private void ZoomSmall(object sender, RoutedEventArgs e)
        {
            // One step down, clamped at SliderMin, applied through the slider so that
            // SldZoom_ValueChanged applies and saves the new zoom.
            double sliderValueNew = SliderValue;
            sliderValueNew -= 1;
            if (sliderValueNew <= SliderMin)
            {
                sliderValueNew = SliderMin;
            }
            sldZoom.Value = sliderValueNew;
        }

        private void ZoomBig(object sender, RoutedEventArgs e)
        {
            // One step up, clamped at SliderMax, applied through the slider in the same way as
            // ZoomSmall.
            double sliderValueNew = SliderValue;
            sliderValueNew += 1;
            if (sliderValueNew >= SliderMax)
            {
                sliderValueNew = SliderMax;
            }
            sldZoom.Value = sliderValueNew;
        }

        // window zoom ratio
        private void SldZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsLoadedFlag == true)
            {
                // The SliderValue setter clamps and broadcasts the value. The value is then stored
                // on the timetable for this variant, and ZoomView rescales the canvas.
                SliderValue = ((Slider)sender).Value;

                if(timeTableContent != null)
                {
                    if (IsPublicFlag == true)
                    {
                        timeTableContent.PublicSliderValue = SliderValue;
                    }
                    else
                    {
                        timeTableContent.SliderValue = SliderValue;
                    }
                }
                //PlListCanvasItem list dynamic refresh
                ZoomView();
            }
        }

        private void FitMediaScreen(object sender, RoutedEventArgs e)
        {
            if (OrderPlayListItem.Count > 0)
            {
                // The zoom is chosen so that the span from the earliest start to the end of the
                // last-starting entry fills the viewport. Example: entries from 06:00 to 12:00
                // span 21600 s, which is 21600 / 3600 × 32.8225 = 196.935 px at zoom 1; a 600 px
                // viewport then gives 600 / 196.935 ≈ 3.05.
                var pllist = OrderPlayListItem;
                double PlListStaTime = pllist[0].playListInfo.InTime;
                double PlListEndTime = pllist[pllist.Count - 1].playListInfo.InTime + pllist[pllist.Count - 1].playListInfo.Duration;
                double PlListLength = (PlListEndTime - PlListStaTime) / endValue * timeInterval;
                // This local shadows the ZoomRatio property.
                double ZoomRatio = svTimeTable.ActualHeight / PlListLength;

                if (ZoomRatio > SliderMax)
                {
                    ZoomRatio = SliderMax;
                }
                if (ZoomRatio <= SliderMin)
                {
                    ZoomRatio = SliderMin;
                }
                sldZoom.Value = ZoomRatio;
                // Once loaded, setting the slider above runs ZoomView synchronously, so this top
                // is already measured at the new zoom.
                double verticalOffset = Canvas.GetTop(pllist[0]);
                svTimeTable.ScrollToVerticalOffset(verticalOffset);
            }
            else
            {
                sldZoom.Value = SliderMin;
            }
        }

        private void ZoomView()
        {
            //get the percent
            double zoomTop = svTimeTable.ContentVerticalOffset / cvTimeTable.Height;
            double zoomBottom = (EDIT_CV_HEIGHT / 2) / cvTimeTable.Height;

            drawTimeTable(false);

            // zoomTop and zoomBottom hold the old scroll offset and half of the 787.74 px viewport
            // as fractions of the old canvas height; the new offset puts the same fraction at the
            // view centre. Example: at zoom 1 with offset 0 the centre fraction is 393.87 / 787.74
            // = 0.5; at zoom 2 the canvas is 1575.48 px and the new offset is 1575.48 × 0.5 −
            // 393.87 = 393.87.
            double changes = cvTimeTable.Height * zoomTop + cvTimeTable.Height * zoomBottom - (EDIT_CV_HEIGHT / 2);
            svTimeTable.ScrollToVerticalOffset(changes);
            // Item tops and heights are rebuilt from stored seconds at the new zoom, and the
            // limits are then recomputed without writing seconds back.
            plCvItems.ForEach(item =>
            {
                Canvas.SetTop(item, SecondToPixel(item.playListInfo.InTime));
                item.Height = SecondToPixel(item.playListInfo.Duration);
            });
            
            UpdatePlayListItemLimit(false);

            if (IsPublicFlag == true)
            {
                timeTableContent.PublicSliderValue = SliderValue;
            }
            else
            {
                timeTableContent.SliderValue = SliderValue;
            }
        }
        /// <summary>
        /// The timetable being shown. OnTimeTableIDChanged and CreateTimeTableDetailInfo replace
        /// it, and each item built receives the same reference.
        /// </summary>
        public TimeTableContents timeTableContent;
        bool copyFlg;

        /// <summary>
        /// Show and hide callbacks for the shared detail display. Neither constructor sets them;
        /// items copy whatever value is present when they are built, so Duplicate_Click assigns
        /// them before loading.
        /// </summary>
        public Action<PlayListCanvasItem> showTimeScaleDetailAction;
        public Action hideTimeScaleDetialAction;
        /// <summary>
        /// Set by Init and InitForSendSchedule to this control's DeletePlayListCvItem and
        /// UpdatePlayListItemLimitAndCvItem, and handed to every item built.
        /// </summary>
        public Action<PlayListCanvasItem> deletePlcItemAction;
        public Action updatePlayListItemLimitAction;
        /// <summary>
        /// A single tooltip per control, reused whenever the name text is refreshed.
        /// </summary>
        ToolTip toolTip = new ToolTip();

        public void ClearRectFocus()
        {
            // Called by sibling sections on mouse press so that focus stays only in the section
            // being clicked.
            foreach (PlayListCanvasItem plc in plCvItems)
            {
                plc.OnFocus = false;
            }
        }
        public void DeleteSelf()
        {
            // Deletes each playlist entry record first and then the timetable record itself; the
            // control stays in its container.
            foreach (PlayListInformation pli in timeTableContent.PlayListInfoList)
            {
                CmsDataManager.Default.DeleteContents(pli.ContentsId);
            }
            CmsDataManager.Default.DeleteContents(timeTableContent.ContentsId);
        }
        private void Init()
        {
            // Items built later receive these delegates, so deletions and limit updates started
            // from an item run back into this control.
            deletePlcItemAction = DeletePlayListCvItem;
            updatePlayListItemLimitAction = UpdatePlayListItemLimitAndCvItem;

            cvBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF292929"));
            cvBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3A3A3A"));
            cvTimeTable.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1A1A1A"));
            TimeTableName.Text = timeTableContent.ContentsName;
            toolTip.MaxWidth = 1000;
            toolTip.Content = timeTableContent.ContentsName;
            TimeTableName.ToolTip = toolTip;
            // The header names the other start time, the one a click would switch to.
            if (timeTableContent.DayStaTime.Equals(IIAConstant.START_TIME_ZERO))
            {
                chgMItem.Header = "Change Start Time 03:00 AM";
            }
            else
            {
                chgMItem.Header = "Change Start Time 00:00 AM";
            }
            Color c = new Color
            {
                A = timeTableContent.TagColorA,
                B = timeTableContent.TagColorB,
                G = timeTableContent.TagColorG,
                R = timeTableContent.TagColorR
            };
            TimeTableTagColor.Fill = new SolidColorBrush(c);

            //Zoom init 
            sldZoom.Minimum = SliderMin;
            sldZoom.Maximum = SliderMax;

            #region Message Token
            // Three registrations: name and tag colour changes, time format changes that redraw
            // the scale, and playlist refreshes that prune items whose playlist no longer exists.
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<TimeTableContents>, string>(this, MessageToken.TimeTableInfoUpdated, (o, m) =>
            {
                UpdateTimeTableName(m);
            });
            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.ChgTimeTableTimeFormat, (o, m) =>
            {
                drawTimeTable(true);
            });
            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.RefreshTimetable, (o, m) =>
            {
                UpdateTimeTableItem();
            });
            #endregion
        }
        #region Public Schedule
        private void InitForSendSchedule()
        {
            // The same setup as Init without the header text and the name message; the name and
            // tag colour are filled in later by CreateTimeTableDetailInfo.
            deletePlcItemAction = DeletePlayListCvItem;
            updatePlayListItemLimitAction = UpdatePlayListItemLimitAndCvItem;

            cvBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF292929"));
            cvBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF3A3A3A"));
            cvTimeTable.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF1A1A1A"));

            //Zoom Initial
            sldZoom.Minimum = SliderMin;
            sldZoom.Maximum = SliderMax;

            #region Message Token
            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.ChgTimeTableTimeFormat, (o, m) =>
            {
                drawTimeTable(true);
            });
            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.RefreshTimetable, (o, m) =>
            {
                UpdateTimeTableItem();
            });
            #endregion
        }
        private void RegisterEventForSendSchedule()
        {
            btnZoomIn.Click += new RoutedEventHandler(ZoomBig);
            btnZoomOut.Click += new RoutedEventHandler(ZoomSmall);
            btnScreen.Click += new RoutedEventHandler(FitMediaScreen);
            sldZoom.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SldZoom_ValueChanged);

            svTimeTable.ScrollChanged += new ScrollChangedEventHandler(svTimeTable_ScrollChanged);
        }
        #endregion
        #region Message
        /// <summary>
		/// MVVM:Message Transmitter -- Refresh time schedule, text
		/// </summary>
		private void UpdateTimeTableName(TransferValueMessage<TimeTableContents> msg)
        {
            #region Non-Public Schedule
            if (!IsPublicFlag)
            {
                // Acts only in the editable variant and only for a message about this control's
                // timetable. The matching entry in TimeTableList is updated as well, and an ID
                // missing from that list ends the handler before the display changes.
                if (timeTableContent != null && msg.TValue != null && msg.TValue.ContentsId == timeTableContent.ContentsId)
                {
                    TimeTableContents ttc = CmsDataManager.Default.TimeTableList.FirstOrDefault(o => o.ContentsId == msg.TValue.ContentsId);
                    if (ttc == null)
                    {
                        return;
                    }
                    ttc.ContentsName = msg.TValue.ContentsName;

                    // update tag's color
                    ttc.TagColorA = msg.TValue.TagColorA;
                    ttc.TagColorB = msg.TValue.TagColorB;
                    ttc.TagColorG = msg.TValue.TagColorG;
                    ttc.TagColorR = msg.TValue.TagColorR;

                    TimeTableName.Text = msg.TValue.ContentsName;
                    toolTip.MaxWidth = 1000;
                    toolTip.Content = timeTableContent.ContentsName;
                    TimeTableName.ToolTip = toolTip;

                    //Refresh message
                    Color c = new Color
                    {
                        A = msg.TValue.TagColorA,
                        B = msg.TValue.TagColorB,
                        G = msg.TValue.TagColorG,
                        R = msg.TValue.TagColorR
                    };
                    TimeTableTagColor.Fill = new SolidColorBrush(c);
                }
            }
            #endregion
        }
        #endregion
        /// <summary>
		/// Determine whether the mouse is on the specified object.
		/// </summary>
		private bool judgeClickInRect(PlayListCanvasItem plCvItem)
        {
            bool var = false;
            // Edges are excluded, so a press exactly on an item's top or left border does not
            // count as inside.
            if (mouseCurPoint.Y > Canvas.GetTop(plCvItem) && mouseCurPoint.Y < Canvas.GetTop(plCvItem) + plCvItem.Height &&
                mouseCurPoint.X > Canvas.GetLeft(plCvItem) && mouseCurPoint.X < Canvas.GetLeft(plCvItem) + plCvItem.Width)
            {
                var = true;
            }
            return var;
        }

        /// <summary>
		/// Judge whether the selected item needs to be focused
		/// </summary>
		private bool judgeWillPlCvItemOnFocus()
        {
            bool var = false;
            // True as soon as any item contains mouseCurPoint.
            foreach (PlayListCanvasItem plCvItem in plCvItems)
            {
                if (judgeClickInRect(plCvItem))
                {
                    var = true;
                    break;
                }
            }
            return var;
        }

        private void drawTimeTable(bool ClearFlag = false)
        {
            if (timeTableContent == null)
            {
                return;
            }

            else
            {
                // The scale is rebuilt when it does not exist yet or when the caller asks, as on
                // start-time or format changes. It is created only once, 71 px wide with a 787.74
                // px visible window, and later calls reuse it.
                int dataVLHeight = 70;
                if ((TSL == null ) | ClearFlag)
                {
                    cvTimeTable.Children.Remove(TSL);

                    if (TSL == null)
                    {
                        TSL = new TimeScaleLine();

                        TSL.VisibleArea.Height = EDIT_CV_HEIGHT;
                        TSL.Width = dataVLHeight + 1;

                        Canvas.SetTop(TSL, 0);
                        Canvas.SetLeft(TSL, 0);

                        TSL.VisibleArea.X = 0;
                        TSL.VisibleArea.Width = dataVLHeight + 1;

                        TSL.LineDistance = timeInterval;
                    }

                    TSL.DayStaTime = timeTableContent.DayStaTime;
                    cvTimeTable.Children.Add(TSL);
                    // Z-index −1 keeps the scale behind the items.
                    Panel.SetZIndex(TSL, -1);

                    TSL.InvalidateVisual();
                }

                // Runs on every call: a whole day is 24 × 32.8225 × zoom, e.g. 787.74 px at zoom 1
                // and 1575.48 px at zoom 2.
                cvTimeTable.Height = TSL.Height = 24 * timeInterval * ZoomRatio;
            }
        }

        private void RegisterEvent()
        {
            // Full wiring for the editable variant: leave, drop, move, press and release on the
            // canvas, plus the zoom controls and the scroll.
            MouseLeave += new MouseEventHandler(cvTimeTable_MouseLeave);
            cvTimeTable.AllowDrop = true;
            cvTimeTable.Drop += new DragEventHandler(cvTimeTable_Drop);
            cvTimeTable.MouseMove += new MouseEventHandler(cvTimeTable_MouseMove);
            cvTimeTable.PreviewMouseUp += new MouseButtonEventHandler(cvTimeTable_PreviewMouseUp);
            cvTimeTable.PreviewMouseDown += new MouseButtonEventHandler(cvTimeTable_PreviewMouseDown);
            btnZoomIn.Click += new RoutedEventHandler(ZoomBig);
            btnZoomOut.Click += new RoutedEventHandler(ZoomSmall);
            btnScreen.Click += new RoutedEventHandler(FitMediaScreen);

            sldZoom.ValueChanged += new RoutedPropertyChangedEventHandler<double>(SldZoom_ValueChanged);

            svTimeTable.ScrollChanged += new ScrollChangedEventHandler(svTimeTable_ScrollChanged);
        }

        private void CreateTimeTableDetailInfo(string TimeTableId)
        {
            // Reloads the record by ID, replaces timeTableContent with it and rebuilds plCvItems
            // from its PlayListInfoList. Canvas children are not removed here;
            // OnTimeTableIDChanged clears them beforehand.
            TimeTableContents timetableContents = (TimeTableContents)CmsDataManager.Default.GetContents(TimeTableId);
            this.TimeTableName.Text = timetableContents.ContentsName;
            toolTip.MaxWidth = 1000;
            toolTip.Content = timeTableContent.ContentsName;
            TimeTableName.ToolTip = toolTip;
            // Outside copy mode the action menu is hidden. copyFlg is cleared at the end, so later
            // reloads hide the menu too.
            if (!copyFlg)
            {
                this.actMenu.Visibility = Visibility.Hidden;
            }
            this.timeTableContent = timetableContents;
            Color c = new Color
            {
                A = timetableContents.TagColorA,
                B = timetableContents.TagColorB,
                G = timetableContents.TagColorG,
                R = timetableContents.TagColorR
            };
            this.TimeTableTagColor.Fill = new SolidColorBrush(c);
            plCvItems.Clear();

            foreach (PlayListInformation pli in timetableContents.PlayListInfoList)
            {
                PlayListContents pll = (PlayListContents)CmsDataManager.Default.GetContents(pli.PlayListContentId);
                // Each entry's playlist is looked up by PlayListContentId for its name, thumbnail,
                // duration text and HAP marker, and the item is given the stored
                // PlayListInformation.
                PlayListCanvasItem plCvItem = new PlayListCanvasItem(pll.IsLosed);
                plCvItem.timeTableContent = timeTableContent;
                plCvItem.showTimeScaleDetailAction = showTimeScaleDetailAction;
                plCvItem.deletePlcItemAction = deletePlcItemAction;
                plCvItem.updatePlayListItemLimitAction = updatePlayListItemLimitAction;
                plCvItem.IsEditMode = copyFlg;
                plCvItem.Height = SecondToPixel(pli.Duration);
                plCvItem.Width = ITEM_CV_WIDTH;
                plCvItem.ItemTitle = pll.ContentsName;
                plCvItem.playListInfo = pli;
                ImageSource thumbnailImage = MediaFileHelper.GetPlaylistThumbnail(pll);
                if (thumbnailImage != null)
                {
                    plCvItem.ItemImg = thumbnailImage;
                }
                plCvItem.ItemDur = MediaFileHelper.ConvertToHoursMinutesSeconds(pll.Duration);
                plCvItem.IsShowHAP = CmsHelper.PlayListContainHAPVideo(pli.PlayListContentId);
                // With a 03:00 start the top is drawn three hours earlier, so an entry stored at
                // 03:00:00 (10800 s) is drawn at 0, and one at 04:00:00 is drawn at 32.8225 ×
                // zoom.
                if (timeTableContent.DayStaTime == IIAConstant.START_TIME_ZERO)
                {
                    Canvas.SetTop(plCvItem, SecondToPixel(pli.InTime));
                }
                else
                {
                    Canvas.SetTop(plCvItem, SecondToPixel((pli.InTime - 3 * 60 * 60)));
                }

                Canvas.SetLeft(plCvItem, 80);

                cvTimeTable.Children.Add(plCvItem);
                plCvItems.Add(plCvItem);
            }

            // The saved zoom is put on the slider. Before Loaded this only sets the value;
            // UserControl_Loaded applies it.
            if (IsPublicFlag)
            {
                sldZoom.Value = timeTableContent.PublicSliderValue;
            }
            else
            {
                sldZoom.Value = timeTableContent.SliderValue;
            }
            copyFlg = false;
        }

        private void UpdatePlayListItemLimitAndCvItem()
        {
            if (OrderPlayListItem.Count > 0)
            {

                // Each item gets its neighbours as movement limits, in pixels and in seconds: the
                // top limit is the previous item's bottom and end time, and the bottom limit is
                // the next item's top and start time. The first item starts at 0, and the last may
                // reach the zoomed day height and 86400 s. Example: A at 3600 s lasting 1800 s and
                // B at 10800 s give A.bottomLimitSec 10800 and B.topLimitSec 5400.
                OrderPlayListItem[0].topLimit = 0;
                OrderPlayListItem[0].topLimitSec = 0;
                for (int i = 0; i < OrderPlayListItem.Count; ++i)
                {
                    if ((i - 1) >= 0)
                    {
                        OrderPlayListItem[i].topLimit = Canvas.GetTop(OrderPlayListItem[i - 1]) + OrderPlayListItem[i - 1].Height;
                        OrderPlayListItem[i].topLimitSec = OrderPlayListItem[i - 1].playListInfo.InTime + OrderPlayListItem[i - 1].playListInfo.Duration;
                    }
                    if ((i + 1) < OrderPlayListItem.Count)
                    {
                        OrderPlayListItem[i].bottomLimit = Canvas.GetTop(OrderPlayListItem[i + 1]);
                        OrderPlayListItem[i].bottomLimitSec = OrderPlayListItem[i + 1].playListInfo.InTime;
                    }
                }
                OrderPlayListItem[OrderPlayListItem.Count - 1].bottomLimit = EDIT_CV_HEIGHT * ZoomRatio;
                OrderPlayListItem[OrderPlayListItem.Count - 1].bottomLimitSec = 24 * 60 * 60;
            }

            for (int i = 0; i < plCvItems.Count; ++i)
            {
                // Seconds are then written back from pixels. Rounding to five decimals before the
                // cast removes float noise: 5399.9999999 becomes 5400, while 5399.6 still
                // truncates to 5399.
                plCvItems[i].playListInfo.InTime = (long)Math.Round(PixelToSecond(Canvas.GetTop(plCvItems[i])), 5);
                plCvItems[i].playListInfo.Duration = (long)Math.Round(PixelToSecond(plCvItems[i].Height), 5);
                if (plCvItems[i].OnFocus)
                {
                    // Focused items refresh the detail display with their new times.
                    plCvItems[i].showTimeScaleDetailAction(plCvItems[i]);
                }
            }
        }

        private void UpdatePlayListItemLimit(bool blnSetCV = true)
        {
            if (OrderPlayListItem.Count > 0)
            {
                OrderPlayListItem[0].topLimit = 0;
                OrderPlayListItem[0].topLimitSec = 0;
                for (int i = 0; i < OrderPlayListItem.Count; ++i)
                {
                    if ((i - 1) >= 0)
                    {
                        OrderPlayListItem[i].topLimit = Canvas.GetTop(OrderPlayListItem[i - 1]) + OrderPlayListItem[i - 1].Height;
                        OrderPlayListItem[i].topLimitSec = OrderPlayListItem[i - 1].playListInfo.InTime + OrderPlayListItem[i - 1].playListInfo.Duration;
                    }
                    if ((i + 1) < OrderPlayListItem.Count)
                    {
                        OrderPlayListItem[i].bottomLimit = Canvas.GetTop(OrderPlayListItem[i + 1]);
                        OrderPlayListItem[i].bottomLimitSec = OrderPlayListItem[i + 1].playListInfo.InTime;
                    }
                }
                OrderPlayListItem[OrderPlayListItem.Count - 1].bottomLimit = EDIT_CV_HEIGHT * ZoomRatio;
                OrderPlayListItem[OrderPlayListItem.Count - 1].bottomLimitSec = 24 * 60 * 60;
            }
            // With blnSetCV false only the limits change; zoom, deletion and drag resolution use
            // this after setting pixels or seconds themselves.
            if (blnSetCV)
            {
                for (int i = 0; i < plCvItems.Count; ++i)
                {
                    plCvItems[i].playListInfo.InTime = (long)Math.Round(PixelToSecond(Canvas.GetTop(plCvItems[i])), 5);
                    // Here Duration rounds to the nearest whole second (midpoint to even) rather
                    // than truncating after five decimals, so 1799.6 becomes 1800.
                    plCvItems[i].playListInfo.Duration = (long)Math.Round(PixelToSecond(plCvItems[i].Height));
                    if (plCvItems[i].OnFocus)
                    {
                        plCvItems[i].showTimeScaleDetailAction(plCvItems[i]);
                    }
                }
            }

        }

        private void UpdatePlCvItems()
        {
            for (int i = 0; i < plCvItems.Count; ++i)
            {
                PlayListCanvasItem plc = plCvItems[i];
                // Only a focused item that was actually moved is processed.
                if (plc.OnFocus && plc.itemMove)
                {
                    // While the item's thumb is held, its pixels are taken as they are and
                    // converted to seconds without overlap resolution.
                    if (plc.ThumbMouseDown == true)
                    {
                        plc.playListInfo.InTime = (long)Math.Round(PixelToSecond(Canvas.GetTop(plc)), 5);
                        plc.playListInfo.Duration = (long)Math.Round(PixelToSecond(plc.Height), 5);
                    }
                    else
                    {
                        bool blnFind = false;
                        bool blnWillMoveUpOrDown = true; //true:up, false:down
                        bool blnConvertMoveDirection = true;
                        PlayListCanvasItem plcKeepItem = null;
                        // The first other item overlapping plc decides the outcome. If its centre
                        // is at or below plc's centre, plc is tried directly above it, otherwise
                        // directly below it; the attempt fails when that slot leaves the day or
                        // any pixel row in it lies inside a third item. Example: t at top 100,
                        // height 20 and plc at top 95, height 10 give centres 110 and 100, so plc
                        // is tried at top 90 after rows 99 down to 90 are checked.
                        foreach (PlayListCanvasItem t in plCvItems)
                        {
                            if ((t != plc) && JudgeRectOverlap(t, plc))
                            {
                                blnFind = true;
                                plcKeepItem = t;
                                if (Canvas.GetTop(t) + t.Height / 2 >= Canvas.GetTop(plc) + plc.Height / 2)
                                {
                                    blnWillMoveUpOrDown = true;
                                    if ((Canvas.GetTop(t) - plc.Height) < 0)
                                    {
                                        blnConvertMoveDirection = false;
                                        break;
                                    }
                                    else
                                    {
                                        for (int j = (int)(Canvas.GetTop(t) - 1); j >= Canvas.GetTop(t) - plc.Height; --j)
                                        {
                                            if (JudgePlcInPlayListArea(j, plc))
                                            {
                                                blnConvertMoveDirection = false;
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    blnWillMoveUpOrDown = false;
                                    if ((Canvas.GetTop(t) + t.Height + plc.Height) > EDIT_CV_HEIGHT * ZoomRatio)
                                    {
                                        blnConvertMoveDirection = false;
                                        break;
                                    }
                                    else
                                    {
                                        for (int j = (int)(Canvas.GetTop(t) + t.Height + 1); j <= Canvas.GetTop(t) + t.Height + plc.Height; ++j)
                                        {
                                            if (JudgePlcInPlayListArea(j, plc))
                                            {
                                                blnConvertMoveDirection = false;
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        // When the slot fails, plc returns to the top of its stored InTime,
                        // undoing the drag; for any other day start this uses a formula with
                        // timeChangeInterval instead of SecondToPixel.
                        if (blnFind && blnConvertMoveDirection == false)
                        {
                            if (timeTableContent.DayStaTime == IIAConstant.START_TIME_ZERO)
                            {
                                Canvas.SetTop(plc, SecondToPixel(plc.playListInfo.InTime));
                            }
                            else
                            {
                                Canvas.SetTop(plc, (plc.playListInfo.InTime) / endValue * timeInterval - timeChangeInterval);
                            }
                        }
                        else if (blnFind & blnConvertMoveDirection == true)
                        {
                            // When the slot is free, plc is snapped flush against the overlapping
                            // item, above or below it.
                            if (blnWillMoveUpOrDown == true)
                            {
                                Canvas.SetTop(plc, Canvas.GetTop(plcKeepItem) - plc.Height);
                                if (timeTableContent.DayStaTime == IIAConstant.START_TIME_ZERO)
                                {
                                    plc.playListInfo.InTime = (long)Math.Round(PixelToSecond(Canvas.GetTop(plc)), 5);
                                }
                                else
                                {
                                    plc.playListInfo.InTime = (long)((Canvas.GetTop(plc) + timeChangeInterval) / timeInterval * endValue);
                                }
                            }
                            else
                            {
                                Canvas.SetTop(plc, Canvas.GetTop(plcKeepItem) + plcKeepItem.Height);
                                if (timeTableContent.DayStaTime == IIAConstant.START_TIME_ZERO)
                                {
                                    plc.playListInfo.InTime = (long)Math.Round(PixelToSecond(Canvas.GetTop(plc)), 5);
                                }
                                else
                                {
                                    plc.playListInfo.InTime = (long)((Canvas.GetTop(plc) + timeChangeInterval) / timeInterval * endValue);
                                }
                            }
                        }
                        // Whichever branch ran, InTime and Duration are finally taken from the
                        // item's current top and height.
                        plc.playListInfo.InTime = (long)Math.Round(PixelToSecond(Canvas.GetTop(plc)), 5);
                        plc.playListInfo.Duration = (long)Math.Round(PixelToSecond(plc.Height), 5);
                    }

                    //Update the values ​​on the left and right
                    plc.showTimeScaleDetailAction(plc);
                }
            }
            // With at least two items, the limits are refreshed without another write-back.
            if (OrderPlayListItem.Count > 1)
            {
                UpdatePlayListItemLimit(false);
            }
        }

        private bool JudgeRectOverlap(PlayListCanvasItem plcItem1, PlayListCanvasItem plcItem2)
        {
            // Two items count as apart only when one lies wholly below the other (its top at or
            // past the other's bottom) or wholly above it, so touching edges are not an overlap: A
            // at top 0, height 10 and B at top 10 do not overlap. Equal tops always count as an
            // overlap, because both tests need strictly different tops.
            bool blnOverlap = true;
            if (((Canvas.GetTop(plcItem1) > Canvas.GetTop(plcItem2)     //Item1 is below Item2
                && Canvas.GetTop(plcItem1) >= (Canvas.GetTop(plcItem2) + plcItem2.Height)
                && (Canvas.GetTop(plcItem1) + plcItem1.Height) > Canvas.GetTop(plcItem2)
                && (Canvas.GetTop(plcItem1) + plcItem1.Height) > (Canvas.GetTop(plcItem2) + plcItem2.Height)))
                ||
                ((Canvas.GetTop(plcItem1) < Canvas.GetTop(plcItem2)     //Item1 is above Item2
                && Canvas.GetTop(plcItem1) < (Canvas.GetTop(plcItem2) + plcItem2.Height)
                && (Canvas.GetTop(plcItem1) + plcItem1.Height) <= Canvas.GetTop(plcItem2)
                && (Canvas.GetTop(plcItem1) + plcItem1.Height) < (Canvas.GetTop(plcItem2) + plcItem2.Height))))
            {
                blnOverlap = false;
            }

            return blnOverlap;
        }

        /// <summary>
		/// Calculate the location of the insertion through mouse position INSERT_POSITION
		/// </summary>
		private bool CalInsertPosition(double mouseLocation, long duration, ref double cvTop, ref double height)
        {
            bool blnInsertOrPass = true;
            double findAnchor = 0;
            // Pixels per second at the current zoom: 32.8225 / 3600 ≈ 0.009117 at zoom 1. The
            // space checked is the playlist's length or half an hour, whichever is taller, and
            // insertMinHeightSec is the same minimum in seconds, so
            // SecondToPixel(insertMinHeightSec) equals totalSecHeight.
            double oneSecHeight = (timeInterval * ZoomRatio) / endValue;
            double totalSecHeight = (oneSecHeight * duration > ITEM_INS_MIN_HEIGHT * ZoomRatio ? oneSecHeight * duration : ITEM_INS_MIN_HEIGHT * ZoomRatio);
            double insertMinHeightSec = (duration > 1800 ? duration : 1800);
            PlayListCanvasItem crashItem = null;
            // A cursor over an existing item places the new one beside the contiguous run that
            // contains it: above the run when the cursor is in the item's upper half, below it
            // otherwise.
            if (JudgeHalfTimeAreaInPlayListArea(mouseLocation, ref blnInsertOrPass, ref findAnchor, ref crashItem))
            {
                // A run that reaches the very top or bottom of the day leaves no room on that
                // side.
                if (findAnchor == 0 || findAnchor == EDIT_CV_HEIGHT * ZoomRatio)
                {
                    return false;
                }
                else
                {
                    if (blnInsertOrPass)
                    {
                        // Steps up one second at a time across the needed height. Leaving the loop
                        // early, at the day's start or at another item, means there is not enough
                        // space and the drop is refused.
                        double i = findAnchor - oneSecHeight;
                        for (; i >= (findAnchor - totalSecHeight); i -= oneSecHeight)
                        {
                            if (i < 0 || JudgeHalfTimeAreaInPlayListArea(i, null))
                            {
                                break;
                            }
                        }
                        if (i >= (findAnchor - totalSecHeight))
                        {
                            return false;
                        }
                        // The new item ends exactly at the top of the adjoining run and spans
                        // insertMinHeightSec.
                        cvTop = findAnchor - SecondToPixel(insertMinHeightSec);
                        height = SecondToPixel(insertMinHeightSec);
                    }
                    else
                    {
                        // The downward case mirrors it: the new item starts at the run's end, and
                        // the whole height below must be free and inside the day.
                        double i = findAnchor + oneSecHeight;
                        for (; i <= (findAnchor + totalSecHeight); i += oneSecHeight)
                        {
                            if (i > EDIT_CV_HEIGHT * ZoomRatio || JudgeHalfTimeAreaInPlayListArea(i, null))
                            {
                                break;
                            }
                        }
                        cvTop = findAnchor;
                        if (i <= ((int)findAnchor + totalSecHeight))
                        {
                            return false;
                        }
                        height = SecondToPixel(insertMinHeightSec);
                    }
                }
            }
            else
            {
                //Check position one by one and determine whether to insert up or down
                double i = oneSecHeight * 10;
                // The scan begins ten seconds' worth of pixels below the cursor and looks for the
                // first occupied point within the needed height.
                for (; i <= totalSecHeight; i += oneSecHeight)
                {
                    if (JudgeHalfTimeAreaInPlayListArea(mouseLocation + i, null))
                    {
                        break;
                    }
                }
                if (i <= totalSecHeight)    //Find out if there is room
                {
                    // An obstacle at offset i leaves too little room below, so the item is shifted
                    // up by the shortfall if the area above the cursor is free. Example at zoom 1
                    // for a one-hour playlist: height 32.8225 px, cursor at 100 and an obstacle at
                    // 120 give i ≈ 20 and a shortfall ≈ 12.83 px, so the new top is ≈ 87.18 and
                    // the bottom lands near 120.
                    double changeInterval = (totalSecHeight + oneSecHeight) - i;
                    double j = oneSecHeight;
                    for (; j <= changeInterval; j += oneSecHeight)
                    {
                        if ((mouseLocation - j) < 0 || JudgeHalfTimeAreaInPlayListArea(mouseLocation - j, null))
                        {
                            break;
                        }
                    }
                    if (j > changeInterval) //Space found: Insert up
                    {
                        cvTop = (mouseLocation - j + oneSecHeight);
                        height = totalSecHeight;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                { //Free time: Insert down
                    cvTop = (mouseLocation);
                    height = totalSecHeight;
                }
                // Either placement is refused if it would run past the end of the day.
                if (cvTop + height > EDIT_CV_HEIGHT * ZoomRatio)
                {
                    return false;
                }
            }
            return true;
        }

        private bool JudgeHalfTimeAreaInPlayListArea(double mouseLocation, ref bool findDirection, ref double findAnchor, ref PlayListCanvasItem crashItem)
        {
            bool blnFind = false;
            // Finds the first item in start-time order whose span contains the point (top
            // included, bottom excluded). From there the anchor extends across neighbours whose
            // span contains a point one pixel beyond the current anchor, so items less than a
            // pixel apart form one run. Example: items at 10–20 and 20.5–30 with the cursor at 21,
            // in the upper half of the second item, give an anchor of 10.
            for (int i = 0; i < OrderPlayListItem.Count; ++i)
            {
                PlayListCanvasItem plCvItem = OrderPlayListItem[i];
                if (mouseLocation >= Canvas.GetTop(plCvItem) && mouseLocation < (Canvas.GetTop(plCvItem) + plCvItem.Height))
                {
                    blnFind = true;
                    if (mouseLocation < (Canvas.GetTop(plCvItem) + plCvItem.Height / 2))
                    {
                        findDirection = true;
                        findAnchor = Canvas.GetTop(plCvItem); //As long as you keep looking up from here 
                        for (int j = i - 1; j >= 0; --j)
                        {
                            if (JudgeHalfTimeAreaInPlayListArea(findAnchor - 1, OrderPlayListItem[j]))
                            {
                                findAnchor = Canvas.GetTop(OrderPlayListItem[j]);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        findDirection = false;
                        findAnchor = Canvas.GetTop(plCvItem) + plCvItem.Height;//As long as you keep looking down from here 
                        for (int j = i + 1; j < OrderPlayListItem.Count; ++j)
                        {
                            if (JudgeHalfTimeAreaInPlayListArea(findAnchor + 1, OrderPlayListItem[j]))
                            {
                                findAnchor = Canvas.GetTop(OrderPlayListItem[j]) + OrderPlayListItem[j].Height;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    crashItem = plCvItem;
                    break;
                }
            }
            return blnFind;
        }

        private bool JudgeHalfTimeAreaInPlayListArea(double cvPositionY, PlayListCanvasItem tempPlcItem = null)
        {
            bool blnFind = false;
            // With no item given, any item that contains the point counts; otherwise only the
            // given one does. Containment is strict at both ends, except that items 1 px tall or
            // less include their edges so that very thin items are still detected.
            if (tempPlcItem == null)
            {
                foreach (PlayListCanvasItem plc in OrderPlayListItem)
                {
                    if (cvPositionY > Canvas.GetTop(plc) && cvPositionY < (Canvas.GetTop(plc) + plc.Height))
                    {
                        blnFind = true;
                        break;
                    }
                    if (plc.Height <= 1
                        && cvPositionY >= Canvas.GetTop(plc)
                        && cvPositionY <= (Canvas.GetTop(plc) + plc.Height))
                    {
                        blnFind = true;
                        break;
                    }
                }
            }
            else
            {
                if (cvPositionY > Canvas.GetTop(tempPlcItem) && cvPositionY < (Canvas.GetTop(tempPlcItem) + tempPlcItem.Height))
                {
                    blnFind = true;
                }
                else if (tempPlcItem.Height <= 1
                    && cvPositionY >= Canvas.GetTop(tempPlcItem)
                    && cvPositionY <= (Canvas.GetTop(tempPlcItem) + tempPlcItem.Height))
                {
                    blnFind = true;
                }
            }
            return blnFind;
        }

        private bool JudgePlcInPlayListArea(double cvPositionY, PlayListCanvasItem tempPlcItem)
        {
            bool blnFind = false;
            // The same test as the overload above, run over all items except tempPlcItem, so a
            // moving item never blocks its own target slot.
            foreach (PlayListCanvasItem plc in OrderPlayListItem)
            {
                if (plc != tempPlcItem)
                {
                    if (cvPositionY > Canvas.GetTop(plc) && cvPositionY < (Canvas.GetTop(plc) + plc.Height))
                    {
                        blnFind = true;
                        break;
                    }
                    if (plc.Height <= 1
                        && cvPositionY >= Canvas.GetTop(plc)
                        && cvPositionY <= (Canvas.GetTop(plc) + plc.Height))
                    {
                        blnFind = true;
                        break;
                    }
                }
            }
            return blnFind;
        }

        private void DeletePlayListCvItem(PlayListCanvasItem plcItem)
        {
            // Only the list entry is dropped and the neighbour limits recomputed; the stored
            // seconds of the remaining items are left as they are.
            plCvItems.Remove(plcItem);
            UpdatePlayListItemLimit(false);
        }

        private void ChangePlcItemPosition()
        {
            // Walking backwards keeps the remaining indices valid if an item leaves plCvItems
            // during selfDelete.
            for (int i = plCvItems.Count - 1; i >= 0; i--)
            {
                PlayListCanvasItem item = plCvItems[i];
                if (timeTableContent.DayStaTime == IIAConstant.START_TIME_ZERO)
                {
                    // Switching to a 00:00 start moves items down by three hours.
                    // Items that would then run past the day's end are deleted.
                    if (Canvas.GetTop(item) + SecondToPixel(3 * 60 * 60) + item.Height > EDIT_CV_HEIGHT * ZoomRatio)
                    {
                        item.selfDelete();
                        if (item.OnFocus)
                        {
                            hideTimeScaleDetialAction();
                        }
                    }
                    else
                    {
                        Canvas.SetTop(item, Canvas.GetTop(item) + SecondToPixel(3 * 60 * 60));
                        item.playListInfo.InTime += 3 * 60 * 60;
                    }
                }
                else
                {
                    // Switching to a 03:00 start moves items up by three hours (98.4675 px at zoom
                    // 1). An item that would then start above the top is deleted, and the detail
                    // display is hidden if that item was focused.
                    if (Canvas.GetTop(item) - SecondToPixel(3 * 60 * 60) < 0)
                    {
                        item.selfDelete();
                        if (item.OnFocus)
                        {
                            hideTimeScaleDetialAction();
                        }
                    }
                    else
                    {
                        Canvas.SetTop(item, Canvas.GetTop(item) - SecondToPixel(3 * 60 * 60));
                        item.playListInfo.InTime -= 3 * 60 * 60;
                    }
                }
            }
        }
        /// <summary>
		/// MVVM:Message Transmitter -- Refresh time schedule's data
		/// </summary>
		private void UpdateTimeTableItem()
        {
            // Items whose playlist is no longer in PlayListList are removed, walking backwards for
            // the same reason as in ChangePlcItemPosition.
            for (int i = plCvItems.Count - 1; i >= 0; i--)
            {
                PlayListCanvasItem item = plCvItems[i];
                if (!CmsDataManager.Default.PlayListList.Any(o => o.ContentsId == item.playListInfo.PlayListContentId))
                {
                    item.selfDelete();
                    if (item.OnFocus)
                    {
                        hideTimeScaleDetialAction();
                    }
                }
            }
        }
        /// <summary>
        /// Second time to string "HH:mm:ss" 
        /// </summary>
        public static string ConvertSecondsToTimeFormat(long totalSeconds)
        {
            // Hours are not wrapped at 24: 3725 gives 01:02:05 and 90000 gives 25:00:00.
            long hours = totalSeconds / 3600;
            long minutes = (totalSeconds % 3600) / 60;
            long seconds = totalSeconds % 60;

            return $"{hours:D2}:{minutes:D2}:{seconds:D2}";
        }

        /// <summary>
        /// String time ("HH:mm:ss") to second 
        /// </summary>
        /// <param name="timeFormat"></param>
        /// <returns></returns>
        public static long ConvertTimeFormatToSeconds(string timeFormat)
        {
            // Needs at least three colon-separated numeric parts, and any further parts are
            // ignored. "01:02:05" gives 3600 + 120 + 5 = 3725; fewer parts throw
            // IndexOutOfRangeException and a non-number throws FormatException.
            long var = long.Parse(timeFormat.Split(":")[0]) * 60 * 60 +
                              long.Parse(timeFormat.Split(":")[1]) * 60 +
                              long.Parse(timeFormat.Split(":")[2]);
            return var;
        }

        /// <summary>
        /// Determine whether the timetable has focus items
        /// </summary>
        /// <returns></returns>
        public bool JudgeHavItemOnFocus()
        {
            // Checks every item without stopping early and returns true if any is focused.
            bool var = false;
            foreach (PlayListCanvasItem item in plCvItems)
            {
                if (item.OnFocus)
                {
                    var = true;
                }
            }
            return var;
        }

        private double SecondToPixel(double second)
        {
            double pixel;
            // Example: 3600 s at zoom 2 is 3600 × 32.8225 × 2 / 3600 = 65.645 px. PixelToSecond
            // below is the exact inverse at the same zoom.
            pixel = second * timeInterval * ZoomRatio / endValue;
            return pixel;
        }

        private double PixelToSecond(double pixel)
        {
            double second;
            second = pixel * endValue / timeInterval / ZoomRatio;
            return second;
        }

        /// <summary>
		/// Mouse Wheel
		/// </summary>
		private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Acts only while a Ctrl key is held. Each wheel event changes the zoom by 10 in the
            // wheel's direction, clamped to the slider range, and is applied through the slider
            // like the buttons.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                double val = SliderValue;
                if (e.Delta > 0)
                {
                    val = (val + 10) > SliderMax ? SliderMax : (val + 10);
                }
                else
                {
                    val = (val - 10) < SliderMin ? SliderMin : (val - 10);
                }
                sldZoom.Value = val;
            }
        }
    }
}
