/*
 * Builds a seven-day week strip for a schedule calendar and tracks which day the user taps. An
 * UpdateCalendarInfo message carrying a date, a schedule and a selected-date string runs
 * refreshWeekCalendar. That method checks whether the date lies in the week of the schedule's
 * current date, rebuilds ShowWeekDays through getWeekDays and marks the highlighted day. A tap
 * counts only as mouse down followed by mouse up without leaving the item, and is broadcast as
 * SelectedDateChanged and CalendarUpdateSelectedDay. The first weekday comes from the global
 * schedule setting and is re-read by each helper that needs it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.CMS.Schedule
{
    public partial class CalendarWeekPageViewModel : ObservableRecipient
    {
        [ObservableProperty]
        private ObservableCollection<string> _weekHeaders = new();

        [ObservableProperty]
        private ObservableCollection<WeekDayInfo> _showWeekDays = new();

        /// <summary>
        /// Overwritten from the global setting every time getWeekDays, IsTimeRange or
        /// updateWeekHeader runs, so a changed setting takes effect on the next refresh.
        /// </summary>
        private DayOfWeek _firstDayOfWeek;
        /// <summary>
        /// Last schedule received; it is kept across messages because a message with null in slot 1
        /// reuses it.
        /// </summary>
        private ScheduleContents _scheduleContents;
        /// <summary>
        /// True when the requested date falls outside the week of the schedule's current date; the
        /// rebuilt week then has no highlighted day.
        /// </summary>
        private bool IsFlipPage;
        /// <summary>
        /// A mouse-up is treated as a tap only while this is set, so a press that began elsewhere
        /// or left the item is ignored.
        /// </summary>
        private bool blnMouseDown;
        /// <summary>
        /// Replaced on refresh by the parsed selected-date string, or by MinValue when parsing
        /// fails.
        /// </summary>
        private DateTime? clickedDate = DateTime.MinValue;

        #region 週表示時の曜日タップ処理

        /// <summary>
        /// DayItemのクリック
        /// </summary>
        [RelayCommand]
        public void DayItemMouseDown(object obj)
        {
            blnMouseDown = true;
        }

        /// <summary>
        /// DayItemのクリック解除
        /// </summary>
        [RelayCommand]
        public void DayItemMouseLeave(object obj)
        {
            // Leaving the item cancels the pending press, so releasing the button afterwards does
            // not select the day.
            if (blnMouseDown)
            {
                blnMouseDown = false;
            }
        }

        /// <summary>
        /// DayItemのクリック解除
        /// </summary>
        [RelayCommand]
        public void DayItemMouseUp(object obj)
        {
            if (blnMouseDown)
            {
                WeekDayInfo calendar = (WeekDayInfo)obj;
                // Days before today or more than a year ahead are disabled in getWeekDays and
                // ignore taps.
                if (!calendar.Enable)
                {
                    return;
                }

                // Clearing every day before marking this one keeps at most one day highlighted.
                ShowWeekDays.ToList().ForEach(o => { o.IsClicked = false; });
                calendar.IsClicked = true;

                clickedDate = calendar.DateValue;

                // Listeners get the whole day info under SelectedDateChanged, and only the date
                // under CalendarUpdateSelectedDay.
                WeakReferenceMessenger.Default.Send(calendar, MessageToken.SelectedDateChanged);
                WeakReferenceMessenger.Default.Send(new TransferValueMessage<DateTime>((DateTime)clickedDate), MessageToken.CalendarUpdateSelectedDay);
            }

            // Reset on every mouse-up so the next tap needs a fresh mouse-down.
            blnMouseDown = false;
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarWeekPageViewModel"/> class.
        /// ctor
        /// </summary>
        /// <param name="dt">datetime.</param>
        public CalendarWeekPageViewModel(DateTime? dt = null)
        {
            // Setting IsActive runs OnActivated, which registers the message handlers before
            // CalendarLoaded is sent, so a reply carrying calendar data can be received.
            IsActive = true;
            updateWeekHeader();

            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.CalendarLoaded);
        }

        /// <summary>
        /// OnActivated
        /// </summary>
        protected override void OnActivated()
        {
            // The payload must be a three-item list: the date, the schedule or null, and the
            // selected-date string.
            WeakReferenceMessenger.Default.Register<object, List<object>, string>(this, MessageToken.UpdateCalendarInfo, (o, m) => {
                refreshWeekCalendar(m);
            });

            // Switching select mode only clears the highlight; the week data stays as it is.
            WeakReferenceMessenger.Default.Register<object, string, string>(this, MessageToken.SetSelectMode, (o, m) => {
                // Reset clicked item.
                resetClicledItem();
            });
        }

        /// <summary>
        /// OnDeactivated
        /// </summary>
        protected override void OnDeactivated()
        {
            // Mirrors the two registrations in OnActivated so a deactivated instance stops
            // reacting to calendar messages.
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.UpdateCalendarInfo);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SetSelectMode);
        }

        /// <summary>
        /// プロパティの値が変更されたときの処理
        /// </summary>
        /// <param name="e">PropertyChangedEventArgs</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// Reset clicked item.
        /// </summary>
        private void resetClicledItem()
        {
            // ToList copies the items so the loop walks a snapshot of the collection.
            ShowWeekDays.ToList().ForEach(o =>
            {
                o.IsClicked = false;
            });
        }

        /// <summary>
        /// Get days by date.
        /// </summary>
        /// <param name="date">date.</param>
        /// <returns>list.</returns>
        private ObservableCollection<WeekDayInfo> getWeekDays(DateTime date)
        {
            ObservableCollection<WeekDayInfo> listWeekDays = new ();

            // Re-reading the setting and refreshing the headers here keeps the header order and
            // the day cells on the same first weekday.
            if (GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas.IsStartFromSunday)
            {
                _firstDayOfWeek = DayOfWeek.Sunday;
            }
            else
            {
                _firstDayOfWeek = DayOfWeek.Monday;
            }

            // update width week header
            updateWeekHeader();

            int weekNumber = CalendarHelp.GetWeekNumber(date, _firstDayOfWeek);
            // The seven cells are this start date plus 0 to 6 days; the week number is resolved
            // within date's year.
            DateTime dtMonthWeeksFirst = CalendarHelp.GetWeekFirstDay(date.Year, weekNumber, _firstDayOfWeek);

            var dayInfoList = _scheduleContents?.DayInfoList;

            for (int i = 0; i < 7; i++)
            {
                DateTime dtCurrent = dtMonthWeeksFirst.AddDays(i);
                var day = new WeekDayInfo
                {
                    DateValue = dtCurrent,
                };

                // 表示する文字列
                if (dtCurrent.Day == 1)
                {
                    // Both branches format the day as two digits, so the 1st shows as 01.
                    day.ShowText = dtCurrent.ToString("dd");
                }
                else
                {
                    day.ShowText = dtCurrent.ToString("dd");
                }

                // 先月、翌月をタップさせない
                if (dtCurrent.Month == date.Month)
                {
                    day.CanEdit = true;
                }
                else
                {
                    day.CanEdit = false;
                }

                // タップ制御のため今日より前は不可
                if (dtCurrent.Date < DateTime.Now.Date)
                {
                    day.CanEdit = false;
                    day.Enable = false;
                }

                // 時間外のデータは選択させない
                if (dtCurrent.Date > DateTime.Now.AddYears(1).Date)
                {
                    day.CanEdit = false;
                    day.Enable = false;
                }

                // dayInfoのデータそれぞれのカレンダーに色・タイトル名を適用する
                if (dayInfoList != null && dayInfoList.Where(n => n.DateTime.ToString("yyyyMMdd")
                    .Equals(dtCurrent.ToString("yyyyMMdd"))).ToList().Count > 0)
                {
                    var dayInfoTemp = dayInfoList?.FirstOrDefault(n => n.DateTime.ToString("yyyyMMdd")
                        .Equals(dtCurrent.ToString("yyyyMMdd")));
                    try
                    {
                        if (dayInfoTemp is null)
                        {
                            // Caught below and logged, so the day is still added, only without
                            // timetable data.
                            throw new InvalidOperationException($"{nameof(CalendarMonthPageViewModel)}.cs {nameof(dayInfoTemp)} {nameof(dayInfoTemp)} is null");
                        }

                        TimeTableContents timeTable = (TimeTableContents)CmsDataManager.Default.GetContents(dayInfoTemp.TimeTableId);

                        // DateValue takes the entry's full DateTime including its time, which
                        // matters for the string comparison in refreshWeekCalendar.
                        day.DateValue = dayInfoTemp?.DateTime ?? DateTime.Now;
                        day.TimetableID = dayInfoTemp?.TimeTableId ?? string.Empty;

                        if (timeTable is not null)
                        {
                            day.TimetableName = timeTable.ContentsName;
                            Color color = new ();

                            // The brush color is assembled from the timetable's four stored tag
                            // channels.
                            color.A = timeTable.TagColorA;
                            color.B = timeTable.TagColorB;
                            color.G = timeTable.TagColorG;
                            color.R = timeTable.TagColorR;
                            day.ShowColor = new SolidColorBrush(color);

                            // PlayListInfoList: PlayListContentId & Duration
                            foreach (var plitemInfo in timeTable.PlayListInfoList)
                            {
                                var playlistContent = (PlayListContents)CmsDataManager.Default.GetContents(plitemInfo.PlayListContentId);

                                // Both values are half-hour counts rounded to the nearest whole.
                                // For example, InTime 3600 and Duration 1800 give playlistheight 3
                                // (3.5 truncated) and playlistTop 2 (2.5 truncated).
                                int playlistheight = (int)(((plitemInfo.Duration + plitemInfo.InTime) / 1800D) + 0.5);
                                int playlistTop = (int)((plitemInfo.InTime / 1800D) + 0.5);

                                TimeTableItem timeTableItem = new ();

                                // height height of one hour == 100px
                                timeTableItem.height = (((plitemInfo.Duration / 3600D) * 100D) + playlistheight) - playlistTop;
                                timeTableItem.playListContentId = plitemInfo.PlayListContentId;
                                timeTableItem.cvTop = ((plitemInfo.InTime / 3600D) * 100D) + playlistTop;
                                timeTableItem.itemTitle = playlistContent.ContentsName;

                                timeTableItem.itemDuration = MediaFileHelper.ConvertToHoursMinutesSeconds(playlistContent.Duration);
                                // The thumbnail is assigned only when one is found, so the item
                                // keeps its default image otherwise.
                                ImageSource imageSource = MediaFileHelper.GetPlaylistThumbnail(playlistContent);
                                if (imageSource != null)
                                {
                                    timeTableItem.playListImg = imageSource;
                                }

                                timeTableItem.IsLosed = playlistContent.IsLosed;
                                day.TimeTableItems.Add(timeTableItem);
                            }
                        }

                        // Marks the day as having a schedule entry, whether or not its timetable
                        // resolved.
                        day.IsSelected = true;

                        // カレンダーのタイプ判定
                        if (timeTable is not null)
                        {
                            // SingleDays follows the entry's IsWeek flag only when the timetable
                            // was found; otherwise it is false.
                            day.SingleDays = dayInfoTemp.IsWeek;
                        }
                        else
                        {
                            day.SingleDays = false;
                        }
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }

                listWeekDays.Add(day);
            }

             return listWeekDays;
        }

        /// <summary>
        /// 週のカレンダーを更新する
        /// </summary>
        private void refreshWeekCalendar(List<object> msg)
        {
            // Any other item count is ignored and the current week stays on screen.
            if (msg.Count != 3)
            {
                return;
            }

            // 初期化
            IsFlipPage = false;

            // 選択日付をリセット
            if (!string.IsNullOrEmpty((string)msg[2]))
            {
                // Parsed with the current culture; an empty string leaves the previous clickedDate
                // unchanged.
                clickedDate = DateTime.TryParse((string)msg[2], CultureInfo.CurrentCulture, DateTimeStyles.None, out var temp) ? temp : DateTime.MinValue;
            }

            // データを取得
            if (msg[1] != null)
            {
                // Null keeps the previously stored schedule.
                _scheduleContents = (ScheduleContents)msg[1];
            }

            DateTime dt = (DateTime)msg[0];

            try
            {
                // Reached only when no schedule has arrived in this or any earlier message.
                if (_scheduleContents == null)
                {
                    throw new InvalidOperationException($"{nameof(CalendarMonthPageViewModel)}.cs refreshWeekCalendar _scheduleContents is null");
                }

                // Outside the current-date week, the requested week is shown with nothing
                // highlighted. Inside it, a newly supplied schedule moves the view to its current
                // date, which is then highlighted.
                if (!IsTimeRange(dt, _scheduleContents.CurrentDate))
                {
                    IsFlipPage = true;
                    dt = (DateTime)msg[0];
                }
                else
                {
                    if (msg[1] != null)
                    {
                        dt = _scheduleContents.CurrentDate;
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // The dialog is shown through the UI dispatcher. A false answer shuts the
                // application down, while true or no answer continues and leaves the week as it
                // was.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var response = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                        null,
                        ErrorCode.C_UnexpectedFatalerrorErrorCode,
                        LanguageUtils.GetLanguageText("GL_Continue"),
                        LanguageUtils.GetLanguageText("GL_End"));

                    if (response.HasValue && !(bool)response)
                    {
                        Application.Current.Shutdown();
                    }
                }));
                LogUtils.Error(ex);
                return;
            }

            // 週表示のUpdate
            ShowWeekDays = getWeekDays(dt);

            // Reset clicked item.
            if (IsFlipPage)
            {
                ShowWeekDays.ToList().ForEach(o =>
                {
                    o.IsClicked = false;
                });
            }
            else
            {
                ShowWeekDays.ToList().ForEach(o =>
                {
                    // The full date-time strings are compared, so the time of day must match too.
                    // A day whose DateValue carries 09:00 is not highlighted for dt at 00:00.
                    if ((o.DateValue?.ToString() ?? string.Empty).Equals(dt.ToString()))
                    {
                        o.IsClicked = true;
                    }
                });
            }
        }

        /// <summary>
        /// 選択日の週に現在日付が含まれるか判定する
        /// </summary>
        /// <param name="selectDate">selectDateUsed.</param>
        /// <returns>is within the time.</returns>
        private bool IsTimeRange(DateTime selectDate, DateTime currentDate)
        {
            bool isWithinTime = false;

            if (GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas.IsStartFromSunday)
            {
                _firstDayOfWeek = DayOfWeek.Sunday;
            }
            else
            {
                _firstDayOfWeek = DayOfWeek.Monday;
            }

            DateTime dtMonthWeeksFirst = CalendarHelp.GetWeekFirstDay(selectDate, _firstDayOfWeek);
            // The last day is one day before the week start found for selectDate plus 7. For
            // example, week starts of the 8th and the 15th give a range from the 8th to the 14th.
            DateTime endMonthWeeksFirst = CalendarHelp.GetWeekFirstDay(selectDate.AddDays(7), _firstDayOfWeek).AddDays(-1);

            // Boundary days are compared as yyyyMMdd strings, so a currentDate later in the day on
            // the last date still counts even though the strict less-than fails.
            if ((currentDate > dtMonthWeeksFirst && currentDate < endMonthWeeksFirst) || currentDate.ToString("yyyyMMdd").Equals(dtMonthWeeksFirst.ToString("yyyyMMdd")) || currentDate.ToString("yyyyMMdd").Equals(endMonthWeeksFirst.ToString("yyyyMMdd")))
            {
                isWithinTime = true;
            }
            else
            {
                isWithinTime = false;
            }

            return isWithinTime;
        }

        /// <summary>
        /// Update week header.
        /// </summary>
        private void updateWeekHeader()
        {
            if (GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas.IsStartFromSunday)
            {
                _firstDayOfWeek = DayOfWeek.Sunday;
            }
            else
            {
                _firstDayOfWeek = DayOfWeek.Monday;
            }

            // The culture's day names are reordered from the first weekday's index, where Sunday
            // is 0 and Monday is 1.
            var dayNames = CalendarHelp.AdjustDayNamesOrder(LanguageUtils.CurrentCulture.DateTimeFormat.DayNames, (int)_firstDayOfWeek);

            // The existing collection is cleared and refilled rather than replaced, so a view
            // bound to it sees the new order.
            WeekHeaders.Clear();

            foreach (string day in dayNames)
            {
                WeekHeaders.Add(day);
            }
        }
    }
}
