/*
 * View model for a schedule calendar editor that switches between a month view and a week view,
 * keeps a selected date and broadcasts calendar refreshes. Setting IsActive in the constructor
 * registers weak-reference messenger handlers for calendar-loaded, schedule-info and selected-day
 * messages, and deactivation removes them. Navigation commands and incoming messages all funnel
 * into NotifyCalendarUpate, which sends the date, the last received schedule and an optional
 * clicked-date string on UpdateCalendarInfo. The schedule field is set only by schedule-info
 * messages, so reset and loaded-refresh do nothing until one has arrived.
 */
using LorviZa.SingletonModel;
namespace LorviZa.ViewModels.CMS.Schedule
{
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Input;
    using CommunityToolkit.Mvvm.Messaging;
    using LorviZa.Model;
    using LorviZa.Utilities;
    using LorviZa.ViewModels.Common;
    using LorviZa.ViewModels.Messager;
    using LorviZa.Views.Windows;
    using System;
    using System.Collections.Generic;

    public partial class CalendarEditSectionViewModel : ObservableRecipient
    {

        /// <summary>
        /// Overwritten from the global week-start setting every time ShowDate is read in week mode;
        /// the Sunday default matters only before that.
        /// </summary>
        private DayOfWeek _firstDayOfWeek = DayOfWeek.Sunday;

        /// <summary>
        /// Toggling the mode changes the page, the header text and the picker format, so all three
        /// are re-notified.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CalendarPage), nameof(ShowDate), nameof(DateFormat))]
        private bool _isMonthMode = true;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShowDate))]
        private DateTime _selectDate = DateTime.Today;

        

        [ObservableProperty]
        private string _startTime = string.Empty;

        public Uri CalendarPage => IsMonthMode ? new Uri("CalendarMonthPage.xaml", UriKind.Relative) : new Uri("CalendarWeekPage.xaml", UriKind.Relative);

        

        public string ShowDate
        {
            get {

                if (IsMonthMode)
                    return CalendarHelp.GetCultureInfoFullMonth(SelectDate) + " " + SelectDate.Year.ToString();

                var fullText = string.Empty;
                // The week-start setting is read on every call, so a changed setting shows up on
                // the next ShowDate notification.
                if(GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas.IsStartFromSunday)
                {
                    _firstDayOfWeek = DayOfWeek.Sunday;
                }
                else
                {
                    _firstDayOfWeek = DayOfWeek.Monday;
                }

                var firstDay = CalendarHelp.GetWeekFirstDay(SelectDate, _firstDayOfWeek);
                // The end day is one day before the first day of the week that contains the date
                // seven days later, giving the last day of the selected week.
                var endDay = CalendarHelp.GetWeekFirstDay(SelectDate.AddDays(7), _firstDayOfWeek).AddDays(-1);

                fullText = CalendarHelp.GetCultureInfoMonth(firstDay) + " " + CalendarHelp.GetCultureInfoDay(firstDay) + " - ";

                // When the week stays in one month the month name appears once; otherwise both
                // ends carry a month name, and only the end carries the year.
                if (endDay.Month == firstDay.Month)
                    fullText += CalendarHelp.GetCultureInfoDay(endDay) + ", " + CalendarHelp.GetCultureInfoYear(endDay);
                else
                    fullText += CalendarHelp.GetCultureInfoMonth(endDay) + " " + CalendarHelp.GetCultureInfoDay(endDay) + ", " + CalendarHelp.GetCultureInfoYear(endDay);

                return fullText;
            }
        }

       

        /// <summary>
        /// Month mode uses a year-month format, week mode a full date.
        /// </summary>
        public string DateFormat => IsMonthMode ? "yyyy-MM" : "yyyy-MM-dd";

        

        [ObservableProperty]
        private DateTime _calendarDate = DateTime.Today;

        /// <summary>
        /// Starts true and is recomputed by each AddDays call.
        /// </summary>
        [ObservableProperty]
        private bool _disableUse = true;

        private ScheduleContents scheduleContents;

       

        public CalendarEditSectionViewModel()
        {
            // Activation runs OnActivated, so the handlers are registered as soon as the view
            // model is built.
            IsActive = true;
        }

        /// <summary>
        /// OnActivated
        /// </summary>
        protected override void OnActivated()
        {
          

            // The string payload is the clicked date, passed through to the calendar update.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.CalendarLoaded, (o, m) =>
            {
                refreshCalendar(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<ScheduleContents>, string>(this, MessageToken.CalendarInfoUpdate, (o, m) =>
            {
                refershScheduleDayInfo(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<DateTime>, string>(this, MessageToken.CalendarUpdateSelectedDay, (o, m) =>
            {
                CalendarUpdateSelectedDay(m);
            });

        }

        /// <summary>
        /// OnDeactivated
        /// </summary>
        protected override void OnDeactivated()
        {
           // Each unregister uses the same message and token types as its registration.
           WeakReferenceMessenger.Default.Unregister<TransferValueMessage<ScheduleContents>, string>(this, MessageToken.CalendarInfoUpdate);
           WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.CalendarLoaded);
           WeakReferenceMessenger.Default.Unregister<TransferValueMessage<DateTime>, string>(this, MessageToken.CalendarUpdateSelectedDay);
        }

        [RelayCommand]
        public void AddDays(object obj)
        {
            int intValue = 0;

            // A parameter that does not parse as an integer leaves the date unchanged.
            if (!int.TryParse(obj.ToString(), out intValue))
                return;

            var maxDate = DateTime.Now.AddYears(1);
            if (IsMonthMode)
            {
                SelectDate = SelectDate.AddMonths(intValue);
                // DisableUse is false only when the selection is in the same year and month as one
                // year from now, or a later month of that year. If now is in month 3 of year Y,
                // month 4 of Y+1 gives false and month 2 of Y+1 gives true.
                if (SelectDate.Year != maxDate.Year || SelectDate.Month < maxDate.Month)
                    DisableUse = true;
                else
                    DisableUse = false;
            }
            else
            {
                // Week mode steps seven days per unit and additionally requires the selected week
                // number to reach that of the one-year limit.
                SelectDate = SelectDate.AddDays(intValue * 7);
                int maxDateNumber = GetWeeKNumber(maxDate);
                int currentDateNumber = GetWeeKNumber(SelectDate);

                if (SelectDate.Year != maxDate.Year || SelectDate.Month < maxDate.Month || currentDateNumber < maxDateNumber)
                    DisableUse = true;
                else
                    DisableUse = false;
            }

            // Sent even when no schedule has been received yet, with a null schedule in the
            // payload.
            NotifyCalendarUpate(scheduleContents, SelectDate);
        }

        private void CalendarUpdateSelectedDay(TransferValueMessage<DateTime> dt)
        {
            if(dt != null)
            {
                // Only the date changes here; no calendar update is broadcast.
                SelectDate = dt.TValue;
            }
        }

        private int GetWeeKNumber(DateTime dt)
        {

            DayOfWeek firstDayOfWeek = DayOfWeek.Sunday;
            if (GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas.IsStartFromSunday)
            {
                firstDayOfWeek = DayOfWeek.Sunday;
            }
            else
            {
                firstDayOfWeek = DayOfWeek.Monday;
            }

            return CalendarHelp.GetWeekNumber(dt, firstDayOfWeek);
        }

        [RelayCommand]
        public void SelectedDateChanged(object obj)
        {
            

            // The parameter only gates the call; the date actually used comes from the bound
            // CalendarDate.
            if (!(obj is DateTime))
                return;
            var tempDate = CalendarDate;
            if(IsMonthMode)
            {
                if (tempDate.Month == SelectDate.Month && tempDate.Year == SelectDate.Year)
                    return;

                else
                {
                    // The day is clamped to the target month's length, so day 31 moved into a
                    // 30-day month becomes 30.
                    SelectDate = new DateTime(tempDate.Year, tempDate.Month, Math.Min(SelectDate.Day, DateTime.DaysInMonth(tempDate.Year, tempDate.Month)));
                }
            }
            else
            {
                // Week equality here always uses Sunday-start week numbers, regardless of the
                // week-start setting.
                if(tempDate.Year == SelectDate.Year && CalendarHelp.GetWeekNumber(tempDate, DayOfWeek.Sunday) == CalendarHelp.GetWeekNumber(SelectDate, DayOfWeek.Sunday))
                {
                    return;
                }
                else
                {
                    SelectDate = tempDate;
                }
            }

            
            NotifyCalendarUpate(scheduleContents, SelectDate);
        }

        /// <summary>
        /// The click command for reset schedule.
        /// </summary>
        [RelayCommand]
        public void ResetSchedule(object obj)
        {
            if (scheduleContents != null)
            {
                // A modal confirmation centred on the main window; anything other than a true
                // result (OK) leaves the schedule untouched.
                if(new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_CMS_CAC_Title"), LanguageUtils.GetLanguageText("WM_CMS_CAC_Content"), LanguageUtils.GetLanguageText("GL_OK"), LanguageUtils.GetLanguageText("GL_Cancel")) { MessageIcon = MessageBoxWindow.IconType.Warning,WindowStartupLocation=System.Windows.WindowStartupLocation.CenterOwner,Owner=System.Windows.Application.Current.MainWindow }.ShowDialog() == true)
                {
                    ScheduleContents schedule = scheduleContents;

                    if (schedule != null)
                    {
                        // The list is cleared in place on the stored schedule object, so every
                        // holder of that reference sees it empty.
                        if (schedule.DayInfoList != null && schedule.DayInfoList.Count > 0)
                            schedule.DayInfoList.Clear();

                        // Receivers are told to reinitialise day properties first, then that the
                        // schedule changed.
                        WeakReferenceMessenger.Default.Send<ScheduleContents, string>(schedule, MessageToken.InitScheduleDayProperty);

                        WeakReferenceMessenger.Default.Send(new TransferValueMessage<ScheduleContents>(schedule), MessageToken.ScheduleInfoUpdated);

                    }


                }
            }
        }

        private void refershScheduleDayInfo(TransferValueMessage<ScheduleContents> msg)
        {
            var schedule = msg.TValue;
            if (!string.IsNullOrEmpty(schedule.DayStaTime))
            {
                // Takes the first five characters of the start time, e.g. "08:30:00" becomes
                // "08:30", always with an " AM" suffix; a shorter non-empty string makes Substring
                // throw.
                StartTime = "Start " + schedule.DayStaTime.Substring(0, 5) + " AM";
            }

            refershScheduleDayInfo(schedule);
        }

        private void refershScheduleDayInfo(ScheduleContents msg)
        {
            // Stored so later navigation, reset and loaded refreshes use this schedule.
            scheduleContents = msg;
            NotifyCalendarUpate(msg, SelectDate);
        }

        private void refreshCalendar(string clickedDate)
        {
            // Re-raising ShowDate makes the header re-read the current week-start setting.
            OnPropertyChanged(nameof(ShowDate));
            if(scheduleContents != null)
                NotifyCalendarUpate(scheduleContents, SelectDate, clickedDate);
        }

        #region private method

        /// <summary>
        /// Receivers read the list by position: index 0 is the date, 1 the schedule, 2 the clicked
        /// date (empty when none).
        /// </summary>
        private void NotifyCalendarUpate(ScheduleContents schedule, DateTime date, string clickedDate = "")
        {
            List<object> objCollection = new List<object>()
            {
                date,
                schedule,
                clickedDate
            };
            WeakReferenceMessenger.Default.Send<List<object>, string>(objCollection, MessageToken.UpdateCalendarInfo);
        }

        #endregion

    }
}
