/*
 * Drives a month-grid calendar view. It builds the rows of day cells for a month, colours the
 * cells that have a timetable assigned, and keeps at most one cell marked as clicked. Data arrives
 * by messenger: an UpdateCalendarInfo message carrying the month date, the schedule contents and
 * an optional clicked-date string runs refershMonthCalendar. That method rebuilds the grid through
 * refereshMonthCalendar (getWeeks, then getMonthDays) and then lays timetable data over it with
 * refreshDayInfo. A press and release on one enabled cell is reported through SelectedDateChanged
 * and CalendarUpdateSelectedDay messages. The first weekday is reread from the global schedule
 * setting on every rebuild, so the headers and the grid use the same week start.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using MediaColor = System.Windows.Media.Color;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.CMS.Schedule
{
    /// <summary>
    /// 月日历页面 ViewModel
    /// </summary>
    public partial class CalendarMonthPageViewModel : ObservableRecipient
    {
        /// <summary>
        /// 每月中有几周，默认一周
        /// </summary>
        [ObservableProperty]
        int weeksNum = 1;

        /// <summary>
        /// 每周的第一天(星期日或星期一)
        /// </summary>
        private DayOfWeek _firstDayOfWeek;

        /// <summary>
        /// 星期抬头(作为ListView Header)
        /// </summary>
        [ObservableProperty]
        [NotNull]
        private ObservableCollection<string> _weekHeaders = new ObservableCollection<string>();

        /// <summary>
        /// 每个月中需要显示的日期列表，列表总数量应该为 weeksNum * 7
        /// </summary>
        [ObservableProperty]
        [NotNull]
        public ObservableCollection<MonthDayInfo> _showMonthDays = new ObservableCollection<MonthDayInfo>();


        /// <summary>
        /// Last clicked date. It is set by a cell click or by a parseable third element of an
        /// update message, and falls back to DateTime.MinValue when that text does not parse.
        /// </summary>
        private DateTime? clickedDate = DateTime.MinValue;
        /// <summary>
        /// True when the incoming month differs from the schedule's current month, meaning the user
        /// paged to another month; in that case click marks are cleared after the rebuild.
        /// </summary>
        private bool IsFlipPage;
        /// <summary>
        /// Set by a press on a cell and cleared by leaving a cell or releasing. A release therefore
        /// only counts as a click if no leave happened since the press.
        /// </summary>
        private bool blnMouseDown;

        public CalendarMonthPageViewModel()
        {
            // Setting IsActive makes ObservableRecipient call OnActivated, so both handlers are
            // registered before CalendarLoaded is sent. Messenger sends run synchronously, so an
            // UpdateCalendarInfo sent in reaction during that Send is still received.
            IsActive = true;
            updateWeekHeader();
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.CalendarLoaded);
        }

        /// <summary>
        /// The UpdateCalendarInfo payload is expected to be [month date, ScheduleContents or null,
        /// clicked-date string]; other shapes are ignored by refershMonthCalendar.
        /// </summary>
        protected override void OnActivated()
        {
            //更新日历的显示内容
            WeakReferenceMessenger.Default.Register<List<object>, string>(this, MessageToken.UpdateCalendarInfo, (o, m) =>
            {
                refershMonthCalendar(m);
            });

            //业务流程选择模式变更
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SetSelectMode, (o, m) =>
            {
                resetClicledItem();
            });
        }


        protected override void OnDeactivated()
        {
            // Removes exactly the two registrations made in OnActivated, so a deactivated page
            // stops reacting to calendar updates and select-mode changes.
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.UpdateCalendarInfo);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SetSelectMode);
        }

        [RelayCommand]
        public void DayItemMouseDown(object obj)
        {
            blnMouseDown = true;
        }

        [RelayCommand]
        public void DayItemMouseLeave(object obj)
        {
            // Leaving the cell cancels a pending press, so dragging out of a cell and releasing
            // elsewhere selects nothing.
            if (blnMouseDown)
            {
                blnMouseDown = false;
            }
        }

        [RelayCommand]
        public void DayItemMouseUp(object obj)
        {
            if (blnMouseDown)
            {
                // The command parameter must be a MonthDayInfo; any other type makes this cast
                // throw.
                MonthDayInfo item = (MonthDayInfo)obj;
                // Cells that getMonthDays disabled (past days and days more than a year ahead)
                // ignore clicks.
                if (!item.Enable) return;
                // Clears every cell first so that only the released cell ends up marked as
                // clicked; ToList is used only to get ForEach over the collection.
                ShowMonthDays.ToList().ForEach(o => o.IsClicked = false);
                item.IsClicked = true;
                clickedDate = item.DateValue;
                // Two messages go out: the whole cell for listeners that need its timetable data,
                // and the bare date wrapped for CalendarUpdateSelectedDay.
                WeakReferenceMessenger.Default.Send(item, MessageToken.SelectedDateChanged);
                WeakReferenceMessenger.Default.Send(new TransferValueMessage<DateTime>(clickedDate.Value), MessageToken.CalendarUpdateSelectedDay);
            }
            blnMouseDown = false;
        }

        /// <summary>
        /// 重置clicked item
        /// </summary>
        private void resetClicledItem()
        {
            ShowMonthDays.ToList().ForEach(o => o.IsClicked = false);
        }
        
        private void refershMonthCalendar(List<object> msg)
        {
            // Anything other than the three-element payload is ignored without changing the grid.
            if (msg.Count != 3)
            {
                return;
            }

            /**
             * Get month info
             */
            IsFlipPage = false;
            // An empty or null string leaves clickedDate as it was. A non-empty string is parsed
            // with the current culture.
            if (!string.IsNullOrEmpty((string)msg[2]))
            {
                bool ret = DateTime.TryParse((string)msg[2], CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime clDate);
                clickedDate = ret ? clDate : DateTime.MinValue;
            }


            var dt = (DateTime)msg[0];

            // Compares the year and month of msg[0] with the schedule's CurrentDate as strings. A
            // null msg[1] makes the right side null, so Equals fails and the else branch treats it
            // as a page flip.
            if (dt.Year.ToString().Equals(((ScheduleContents)msg[1])?.CurrentDate.Year.ToString()) &&
                dt.Month.ToString().Equals(((ScheduleContents)msg[1])?.CurrentDate.Month.ToString()))
            {
                // When the month matches, the schedule's CurrentDate (with its own day) replaces
                // msg[0], so that exact date gets the clicked mark in the rebuild.
                if (msg[1] is ScheduleContents scheduleContents)
                {
                    try
                    {
                        if (scheduleContents is null) throw new InvalidOperationException("CalendarMonthPageViewModel.cs refershMonthCalendar item is null");
                        dt = scheduleContents.CurrentDate;
                    }
                    catch (InvalidOperationException iOEx)
                    {
                        // The error dialog is shown through the dispatcher so it runs on the UI
                        // thread. A false result shuts the application down, while true or null
                        // lets it continue, and the grid is left unrefreshed either way.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                            if (result != null && result == false)
                            {
                                Application.Current.Shutdown();
                            }
                        }));
                        LogUtils.Error(iOEx);
                        return;
                    }
                }
            }
            else
            {
                // A different month means the user paged. dt stays msg[0], and its clicked mark is
                // cleared below if schedule data came with the message.
                IsFlipPage = true;
                dt = (DateTime)msg[0];
            }

            // The grid is always rebuilt before timetable data is applied, because refreshDayInfo
            // looks up cells in the new ShowMonthDays.
            refereshMonthCalendar(dt);

            if (msg[1] != null)
            {
                if (IsFlipPage)
                {
                    ShowMonthDays.ToList().ForEach(o => o.IsClicked = false);
                }
                refreshDayInfo((ScheduleContents)msg[1]);
            }
        }

        /// <summary>
        /// 刷新日历下的内容
        /// </summary>
        /// <param name="dtNew"></param>
        private void refereshMonthCalendar(DateTime dtNew)
        {
            //重新计算需要显示几周的数据
            WeeksNum = getWeeks(dtNew.Year, dtNew.Month);
            //获取本月完整的月数据
            ShowMonthDays = new ObservableCollection<MonthDayInfo>();
            ShowMonthDays = getMonthDays(dtNew);

            // Marks the cell whose default string form, time of day included, equals dtNew. A
            // dtNew whose time part differs from the cell dates therefore marks no cell.
            ShowMonthDays.ToList().ForEach(o =>
            {
                if ((o.DateValue?.ToString() ?? "").Equals(dtNew.ToString()))
                {
                    o.IsClicked = true;
                }
            });
        }

        /// <summary>
        /// 返回给定年月的月视图需要显示的周数(有几行)
        /// </summary>
        /// <remarks>
        /// 显示格式为完整周,跨月显示.
        /// </remarks>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        int getWeeks(int year, int month)
        {
            //取得指定月第一天
            DateTime firstOfMonth = new DateTime(year, month, 1);
            //取得指定月最后一天
            DateTime lastOfMonth = firstOfMonth.AddMonths(1).AddDays(-1d);
            // The week start is chosen here, before the week numbers are taken, and
            // updateWeekHeader keeps the headers in step with it. getMonthDays relies on
            // _firstDayOfWeek already being set by this call.
            if (GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas.IsStartFromSunday)
            {
                _firstDayOfWeek = DayOfWeek.Sunday;
            }
            else
            {
                _firstDayOfWeek = DayOfWeek.Monday;
            }
            updateWeekHeader();
            int intWeek1 = CalendarHelp.GetWeekNumber(firstOfMonth, _firstDayOfWeek);
            int intWeek2 = CalendarHelp.GetWeekNumber(lastOfMonth, _firstDayOfWeek);
            // Counts the rows spanned by the month. Example: first day in week 18 and last day in
            // week 22 gives 22 − 18 + 1 = 5 rows.
            return intWeek2 - intWeek1 + 1;
        }

        /// <summary>
        /// 编辑月视图下的日历数据
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private ObservableCollection<MonthDayInfo> getMonthDays(DateTime date)
        {
            ObservableCollection<MonthDayInfo> lstResult = new ObservableCollection<MonthDayInfo>();
            //计算指定月有几周
            //此段代码中的完整周以指定月所在月份为准
            DateTime firstOfMonth = new DateTime(date.Year, date.Month, 1);
            //计算出指定月第一天是一年中的第几周
            DateTime lastday = firstOfMonth.AddMonths(1).AddDays(-1d);
            int week1 = CalendarHelp.GetWeekNumber(firstOfMonth, _firstDayOfWeek);
            int week2 = CalendarHelp.GetWeekNumber(lastday, _firstDayOfWeek);

            // The grid starts on the first weekday of the week holding the 1st, so it can begin in
            // the previous month.
            DateTime weekstartday = CalendarHelp.GetWeekFirstDay(date.Year, week1, _firstDayOfWeek);
            int firstday = CalendarHelp.GetDayOfYear(weekstartday, date.Year);
            // Ends on the day before the week after the one holding the last day, so the final row
            // is full and can spill into the next month.
            DateTime lastWeekstartday = CalendarHelp.GetWeekFirstDay(date.Year, week2 + 1, _firstDayOfWeek);
            int lastDay = CalendarHelp.GetDayOfYear(lastWeekstartday.AddDays(-1d), date.Year);
            // The cell count equals WeeksNum × 7 when the week numbers behave as in getWeeks.
            // Example: weeks 18 to 22 give 35 cells.
            int num = lastDay - firstday + 1;
            for (int a = 0; a < num; a++)
            {
                DateTime dt = weekstartday.AddDays(a);

                MonthDayInfo day = new MonthDayInfo();
                day.DateValue = dt;
                if (dt.Day == 1)
                {
                    day.ShowText = dt.ToString("dd");
                }
                else
                {
                    day.ShowText = dt.ToString("dd");
                }
                // Only days of the displayed month are editable, which greys out the leading and
                // trailing days from neighbouring months.
                if (dt.Month == date.Month)
                {
                    day.CanEdit = true;
                }
                else
                {
                    day.CanEdit = false;
                }

                // Days before today are locked entirely; Enable false also makes DayItemMouseUp
                // ignore them.
                if (dt.Date < DateTime.Now.Date)
                {
                    day.CanEdit = false;
                    day.Enable = false;
                }
                // Days more than one year after today are locked as well, so only the window from
                // today to a year ahead accepts clicks.
                if (dt.Date > DateTime.Now.AddYears(1).Date)
                {
                    day.CanEdit = false;
                    day.Enable = false;
                }

                lstResult.Add(day);
            }
            return lstResult;
        }


        /// <summary>
        /// 刷新月视图下每日绑定的timetable信息
        /// </summary>
        /// <param name="scheduleContent"></param>
        private void refreshDayInfo(ScheduleContents scheduleContent)
        {
            if (scheduleContent != null)
            {
                if (scheduleContent.DayInfoList.Count > 0)
                {
                    foreach (DayInfoContents item in scheduleContent.DayInfoList)
                    {
                        // Matches by yyyyMMdd, so the time of day is ignored. Schedule days
                        // outside the displayed range find no cell and are skipped.
                        MonthDayInfo firstResult = ShowMonthDays.ToList().Find(o => o.DateValue?.ToString("yyyyMMdd") == item.DateTime.ToString("yyyyMMdd"));
                        if (firstResult != null)
                        {
                            firstResult.IsSelected = true;
                            firstResult.TimetableID = item.TimeTableId;
                            // Cells with an empty timetable ID stay marked as selected but keep
                            // the default transparent colour and no name.
                            if (firstResult.TimetableID != "")
                            {
                                TimeTableContents ttc = (TimeTableContents)CmsDataManager.Default.GetContents(item.TimeTableId);

                                //临时Color
                                MediaColor showcolor = new MediaColor();
                                // If the timetable cannot be found, the default Color is used; all
                                // of its channels are zero, so the cell stays fully transparent.
                                if (ttc != null)
                                {
                                    showcolor.A = ttc.TagColorA;
                                    showcolor.B = ttc.TagColorB;
                                    showcolor.G = ttc.TagColorG;
                                    showcolor.R = ttc.TagColorR;
                                }

                                firstResult.ShowColor = new SolidColorBrush(showcolor);
                                try
                                {
                                    // A missing timetable is only logged; the cell is still shown,
                                    // with an empty name and a transparent colour.
                                    if (ttc == null) throw new InvalidOperationException("CalendarMonthPageViewModel.cs refreshDayInfo ttc is null");
                                }
                                catch (InvalidOperationException iOEx)
                                {
                                    LogUtils.Error(iOEx);
                                }
                                LogUtils.Info("ttc.ContentsName:" + (ttc?.ContentsName ?? string.Empty));
                                firstResult.TimetableName = ttc?.ContentsName ?? string.Empty;
                                // Copies the day's IsWeek flag into SingleDays.
                                firstResult.SingleDays = item.IsWeek;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Also writes _firstDayOfWeek, so the constructor's call gives the headers a week start
        /// before any grid is built.
        /// </summary>
        void updateWeekHeader()
        {
            if (GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas.IsStartFromSunday)
            {
                _firstDayOfWeek = DayOfWeek.Sunday;
            }
            else
            {
                _firstDayOfWeek = DayOfWeek.Monday;
            }
            // Rotates the culture's day names, which begin at Sunday, so that they begin at index
            // (int)_firstDayOfWeek: 0 for Sunday, 1 for Monday.
            string[] weeknames = CalendarHelp.AdjustDayNamesOrder(LanguageUtils.CurrentCulture.DateTimeFormat.DayNames, (int)_firstDayOfWeek);
            // The existing collection is cleared and refilled instead of replaced, so the bound
            // header view keeps the same instance.
            WeekHeaders.Clear();
            foreach (string item in weeknames)
            {
                WeekHeaders.Add(item);
            }
        }
    }





    /// <summary>
    /// 月视图中每个格子的单元格
    /// </summary>
    public partial class MonthDayInfo : ObservableRecipient
    {
        /// <summary>
        /// 日期
        /// </summary>
        [ObservableProperty]
        DateTime? dateValue;
        /// <summary>
        /// 表示界面中显示的文字(大部分显示的是日期数字)
        /// </summary>
        [ObservableProperty]
        string _showText;
        /// <summary>
        /// 该日绑定的timetableID
        /// </summary>
        [ObservableProperty]
        string _timetableID;
        /// <summary>
        /// timetableName
        /// </summary>
        [ObservableProperty]
        string _timetableName;

        /// <summary>
        /// 是否设置了timetable
        /// </summary>
        [ObservableProperty]
        bool _isSelected;

        /// <summary>
        /// 该日是否可编辑
        /// </summary>
        [ObservableProperty]
        bool _canEdit = true;
        /// <summary>
        /// 该日绑定的timetable显示颜色
        /// </summary>
        [NotNull]
        [ObservableProperty]
        Brush _showColor = Brushes.Transparent;

        /// <summary>
        /// 该日是否被点击
        /// </summary>
        [ObservableProperty]
        bool _isClicked;

        /// <summary>
        /// Set to true in the constructor for each instance.
        /// </summary>
        private bool IsInit { get; set; }

        /// <summary>
        /// 该日是否是单客设定
        /// </summary>
        [ObservableProperty]
        bool _singleDays;

        /// <summary>
        /// 是否通过编辑能处理
        /// </summary>
        [ObservableProperty]
        bool _enable = true;

        /// <summary>
        /// Cells start editable, enabled, unclicked and transparent; getMonthDays and
        /// refreshDayInfo then adjust these per date.
        /// </summary>
        public MonthDayInfo()
        {
            IsInit = true;
        }
    }
}
