/*
 * Backs a calendar property panel that edits which timetable applies to which days of one shared
 * schedule. The panel works in single-day mode, on CurrentSelectedDate, or in repeat mode, on
 * StartDate and EndDate filtered by the weekday flags. Messages registered in OnActivated feed it
 * the schedule, calendar clicks and refresh requests. Picker and combo-box commands validate dates
 * against today and one year ahead, write DayInfoList entries through singleDaySetting or
 * MultiDaySetting, and then broadcast ScheduleInfoUpdated. Several private boolean flags are set
 * around property assignments made from code, so that handlers reached during those assignments
 * skip their normal writes or sends.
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

using System.Linq;

namespace LorviZa.ViewModels.CMS.Schedule
{
    public partial class CalendarPropertySectionViewModel : BasePageViewModel
    {
        /// <summary>
        /// Resource key for the text of the placeholder timetable that setTimeTableList puts at
        /// index 0 of TimeTables.
        /// </summary>
        private static string WordKey_CMS_S_Calender_NoSetting = "CMS_S_Calender_NoSetting";

        #region プロパティ

        /// <summary>
        /// Last accepted start and end of the repeat range. A rejected pick is undone by assigning
        /// these back, and they are refreshed only when StartTimeChange or EndTimeChange accepts a
        /// value.
        /// </summary>
        DateTime? startDateBack;
        DateTime? endDateBack;
        /// <summary>
        /// Day that was selected before the latest single-day picker change, taken from
        /// RemovedItems. It is restored when the new day is rejected.
        /// </summary>
        DateTime? currentSelectedDateBack;

        /// <summary>
        /// True after switching to repeat mode, so the first SpecifyRepeatedlyChange there only
        /// clears TimeTable and skips validation. That call sets it back to false.
        /// </summary>
        private bool IsFirstCheckRepeatDate = true;
        /// <summary>
        /// Set when addNewSchedule loads a ranged schedule. While it is true, MultiDaySetting takes
        /// the timetable of the start date and RefreshCalendarSelectedMode does nothing.
        /// MultiDaySetting, setSingleDayTimeTable and InitSelectedDateChanged's fallback clear it.
        /// </summary>
        private bool IsAddNewSchedule = true;
        /// <summary>
        /// Raised only around setSingleDayTimeTable in RadioButtonChecked. A
        /// SpecifyRepeatedlyChange that runs during that call returns without touching the
        /// schedule, and it lowers the flag itself.
        /// </summary>
        private bool isCodeTimeTableChange = false;

        //更新中(テンプレート追加))
        private bool IsRefreshedSchedule = false;
        /// <summary>
        /// Armed by InitSelectedDateChanged when a schedule with days arrives in single-day mode.
        /// The next RefreshCalendarSelectedMode then consumes it and returns early.
        /// </summary>
        private bool IsInit = false;
        /// <summary>
        /// True only while InitSelectedDateChanged runs. It keeps SpecifyRepeatedlyChange from
        /// warning and clearing the timetable while the panel is being loaded.
        /// </summary>
        private bool IsInitSelectedDateChanged = false;
        /// <summary>
        /// True only while a SelectedDateChanged handler runs. During that time RadioButtonChecked
        /// keeps the clicked date, and setSingleDayTimeTable and StartTimeChange send no
        /// ScheduleInfoUpdated.
        /// </summary>
        private bool IsSelectedDateChanged = false;

        /// <summary>
        /// True means single-day editing through CurrentSelectedDate. False means repeat editing
        /// through StartDate, EndDate and the weekday flags. The date commands and
        /// SpecifyRepeatedlyChange each act only in one of the two modes.
        /// </summary>
        [ObservableProperty]
        bool selectedMode = true;

        /// <summary>
        /// Day edited in single-day mode. It is set to null when repeat mode is chosen or a ranged
        /// schedule is added.
        /// </summary>
        [ObservableProperty]
        DateTime? currentSelectedDate = DateTime.Today;

        [ObservableProperty]
        DateTime? startDate;
        [ObservableProperty]
        DateTime? endDate;

        /// <summary>
        /// Index 0 always holds the placeholder whose DayStaTime is "NULL". Selecting it means
        /// removing the timetable from the affected days. setTimeTableList replaces the whole
        /// collection.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<TimeTableContents> timeTables = new ObservableCollection<TimeTableContents>();

        /// <summary>
        /// Timetable currently selected in the combo box. Null means nothing is selected, and then
        /// singleDaySetting and MultiDaySetting change nothing.
        /// </summary>
        [ObservableProperty]
        TimeTableContents timeTable;

        /// <summary>
        /// Schedule received through CalendarInfoUpdate. Its DayInfoList is edited in place, and
        /// this same instance is sent back in ScheduleInfoUpdated.
        /// </summary>
        ScheduleContents schedule;

        /// <summary>
        /// Backs IsLoadingData, the CanExecute condition of the two start-date commands.
        /// </summary>
        bool isLoadingData = true;

        /// <summary>
        /// Weekday filter for repeat mode. MultiDaySetting assigns only the days whose flag is
        /// true, and setWeek copies the flags onto the schedule.
        /// </summary>
        [ObservableProperty]
        bool isMon = true;
        [ObservableProperty]
        bool isTue = true;
        [ObservableProperty]
        bool isWed = true;
        [ObservableProperty]
        bool isThu = true;
        [ObservableProperty]
        bool isFri = true;
        [ObservableProperty]
        bool isSat = true;
        [ObservableProperty]
        bool isSun = true;
        [ObservableProperty]
        bool isEnable = true;

        /// <summary>
        /// Day last clicked on the month or week page. refreshCalendar sends it back when the
        /// calendar reloads, and it is cleared when that day is deselected or the mode is reset.
        /// </summary>
        DateTime? ClickedDate;
        #endregion プロパティ

        public CalendarPropertySectionViewModel()
        {
            // Setting IsActive runs OnActivated, so the message handlers are registered as soon as
            // the object is constructed.
            IsActive = true;
        }

        #region 状態変更発生時

        /// <summary>
        /// OnActivated
        /// </summary>
        protected override void OnActivated()
        {

            //カレンダー選択日付クリック発生後 
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.CalendarLoaded, (o, m) =>
            {
                // An empty message is a reload request, and refreshCalendar answers it on this
                // same token with a non-empty value.
                refreshCalendar(m);
            });

            //スケジュールを追加
            WeakReferenceMessenger.Default.Register<ScheduleContents, string>(this, MessageToken.AddNewSchedule, (o, m) =>
            {
                addNewSchedule(m);
            });

            //選択されたスケジュールリスト 
            WeakReferenceMessenger.Default.Register<TransferValueMessage<DateTime>, string>(this, MessageToken.EditScheduleInfo, (o, m) =>
            {
                refreshedScheduleListInfo(m);
            });

            WeakReferenceMessenger.Default.Register<ScheduleContents, string>(this, MessageToken.InitScheduleDayProperty, (o, m) =>
            {
                InitSelectedDateChanged(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<ScheduleContents>, string>(this, MessageToken.CalendarInfoUpdate, (o, m) =>
            {
                refreshedScheduleInfo(m);
            });

            // The same token is registered twice, once for MonthDayInfo and once for WeekDayInfo.
            // The messenger keys handlers by message type and token, so both stay active.
            WeakReferenceMessenger.Default.Register<MonthDayInfo, string>(this, MessageToken.SelectedDateChanged, (o, m) =>
            {
                SelectedDateChanged(m);
            });

            WeakReferenceMessenger.Default.Register<WeekDayInfo, string>(this, MessageToken.SelectedDateChanged, (o, m) =>
            {
                SelectedDateChanged(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateCalendarProperty, (o, m) =>
            {
                selftRefreshedScheduleListInfo();
            });

            WeakReferenceMessenger.Default.Register<ScheduleContents, string>(this, MessageToken.RefreshCalendarSelectedMode, (o, m) =>
            {
                RefreshCalendarSelectedMode(m);
            });
        }

        /// <summary>
        /// OnDeativated
        /// </summary>
        protected override void OnDeactivated()
        { 
            // Each Unregister repeats the exact message type and token pair of a Register in
            // OnActivated. A pair with a different type would leave that handler registered.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.CalendarLoaded);
            WeakReferenceMessenger.Default.Unregister<ScheduleContents, string>(this, MessageToken.AddNewSchedule);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<DateTime>, string>(this, MessageToken.EditScheduleInfo);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<ScheduleContents>, string>(this, MessageToken.CalendarInfoUpdate);
            WeakReferenceMessenger.Default.Unregister<MonthDayInfo, string>(this, MessageToken.SelectedDateChanged);
            WeakReferenceMessenger.Default.Unregister<WeekDayInfo, string>(this, MessageToken.SelectedDateChanged);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateCalendarProperty);
            WeakReferenceMessenger.Default.Unregister<ScheduleContents, string>(this, MessageToken.InitScheduleDayProperty);
            WeakReferenceMessenger.Default.Unregister<ScheduleContents, string>(this, MessageToken.RefreshCalendarSelectedMode);
        }

        #endregion 状態変更発生時

        #region イベント発生時

        /// <summary>
        /// RadioButtonChecked
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void RadioButtonChecked(object obj)
        {
            // The command parameter must be the RoutedEventArgs of a RadioButton, otherwise these
            // casts throw.
            var args = ((System.Windows.RoutedEventArgs)obj);
            var item = (System.Windows.Controls.RadioButton)args.OriginalSource;

            if (item != null)
            {
                // The mode is chosen by the control's Name: "OneDate" for a single day and
                // "RepeatDate" for a range. Any other name changes nothing, but the SetSelectMode
                // message is still sent.
                if (item.Name.ToString() == "OneDate")
                {
                    // A date that a calendar click is setting right now is kept. Otherwise
                    // single-day mode starts on today.
                    if (IsSelectedDateChanged == false)
                    {
                        CurrentSelectedDate = DateTime.Today;
                    }

                    // The flag wraps setSingleDayTimeTable so that a timetable selection change it
                    // causes does not write the timetable into the schedule.
                    isCodeTimeTableChange = true;
                    setSingleDayTimeTable();
                    isCodeTimeTableChange = false;

                    // Clears the range and turns every weekday back on, so a later switch to
                    // repeat mode starts with all seven days.
                    StartDate = null;
                    EndDate = null;
                    IsMon = true;
                    IsTue = true;
                    IsWed = true;
                    IsThu = true;
                    IsFri = true;
                    IsSat = true;
                    IsSun = true;
                }
                else if (item.Name.ToString() == "RepeatDate")
                {
                    // A new range starts today with no end, and single-day state is cleared.
                    // Because EndDate is null, MultiDaySetting writes nothing until an end is
                    // picked.
                    IsFirstCheckRepeatDate = true;

                    StartDate = DateTime.Today;
                    EndDate = null;
                    CurrentSelectedDate = null;
                    ClickedDate = null;

                    IsMon = true;
                    IsTue = true;
                    IsWed = true;
                    IsThu = true;
                    IsFri = true;
                    IsSat = true;
                    IsSun = true;
                }

                // The month and week pages drop the day clicked under the previous mode.
                WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.SetSelectMode);
            }
        }

        /// <summary>
        /// StartDateTimeChange
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand(CanExecute = nameof(IsLoadingData))]
        private void StartDateTimeChange(object obj)
        {
            // Handles the single-day picker only and is ignored in repeat mode.
            if (!SelectedMode)
            {
                return;
            }

            System.Windows.Controls.SelectionChangedEventArgs e = (System.Windows.Controls.SelectionChangedEventArgs)obj;

            // The day being left is remembered for restoring. If it was the clicked day,
            // ClickedDate is cleared so a reload does not bring it back.
            if (e.RemovedItems.Count > 0)
            {
                currentSelectedDateBack = (DateTime)e.RemovedItems[0];
                if (ClickedDate == currentSelectedDateBack)
                {
                    ClickedDate = null;
                }
            }

            DateTime? selectedDateTime = null;
            if (e.AddedItems.Count > 0)
            {
                // Past days and days more than a year ahead are rejected with a warning, and the
                // previous day is restored. If today is day D, the same date one year on is
                // accepted and the day after it is rejected.
                selectedDateTime = (DateTime?)e.AddedItems[0];

                if (selectedDateTime < DateTime.Today)
                {
                    ErrorMessage("WM_CMS_PD_Title", "WM_CMS_PD_Content");
                    CurrentSelectedDate = currentSelectedDateBack;
                }
                else if (selectedDateTime.Value.Date > DateTime.Today.AddYears(1).Date)
                {
                    ErrorMessage("WM_CMS_FFD_Title", "WM_CMS_FFD_Content");
                    CurrentSelectedDate = currentSelectedDateBack;
                }
            }

            // Covers a cleared picker. A warning is shown and the previous day is restored.
            if (CurrentSelectedDate == null)
            {
                ErrorMessage("WM_CMS_DB_Title", "WM_CMS_DB_Content");
                CurrentSelectedDate = currentSelectedDateBack;
            }

            // Loads the chosen day's timetable into the combo box and broadcasts the schedule with
            // that day as CurrentDate.
            setSingleDayTimeTable();
        }

        /// <summary>
        /// StartTimeChange
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand(CanExecute = nameof(IsLoadingData))]
        private void StartTimeChange(object obj)
        {
            // Handles the range-start picker only and is ignored in single-day mode.
            if (SelectedMode)
            {
                return;
            }

            bool isNeedReset = false;
            System.Windows.Controls.SelectionChangedEventArgs e = (System.Windows.Controls.SelectionChangedEventArgs)obj;
            DateTime? selectedDateTime = null;
            if (e.AddedItems.Count > 0)
            {
                selectedDateTime = (DateTime?)e.AddedItems[0];
                // Checks run in this order: null, past, end before start, more than a year ahead.
                // Only a value that passes all of them becomes the new backup range and marks the
                // change as accepted.
                if (selectedDateTime == null)
                {
                    ErrorMessage("WM_CMS_DB_Title", "WM_CMS_DB_Content");
                }
                else if (selectedDateTime < DateTime.Today)
                {
                    ErrorMessage("WM_CMS_PD_Title", "WM_CMS_PD_Content");
                    StartDate = startDateBack;
                }
                else
                if (EndDate != null && StartDate != null && EndDate.Value.Date < StartDate.Value.Date)
                {
                    ErrorMessage("WM_CMS_RD_Title", "WM_CMS_RD_Content");
                    StartDate = startDateBack;
                }
                else if (selectedDateTime.Value.Date > DateTime.Today.AddYears(1).Date)
                {
                    ErrorMessage("WM_CMS_FFD_Title", "WM_CMS_FFD_Content");
                    StartDate = startDateBack;
                }
                else
                {
                    isNeedReset = true;

                    startDateBack = StartDate;
                    endDateBack = EndDate;
                }
            }

            // A cleared start is refused and the last accepted start is put back.
            if (StartDate == null)
            {
                ErrorMessage("WM_CMS_DB_Title", "WM_CMS_DB_Content");
                StartDate = startDateBack;
            }

            // Tells the other views that the range start is now the current date, unless a
            // calendar click is being handled. A null StartDate also ends in the catch, because
            // Nullable.Value throws InvalidOperationException.
            if (!IsSelectedDateChanged)
            {
                // IsSelectedDateChangedがfalseの場合にWeakReferenceMessengerを実行
                try
                {
                    if (schedule == null)
                    {
                        // Throwing and catching turns a missing schedule into a log entry instead
                        // of an unhandled exception.
                        throw new InvalidOperationException("CalendarPropertySectionViewModel.cs StartTimeChange schedule is null");
                    }
                    schedule.CurrentDate = StartDate.Value;
                    WeakReferenceMessenger.Default.Send(new TransferValueMessage<ScheduleContents>(schedule), MessageToken.ScheduleInfoUpdated);
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                }
            }
            // Reapplies the selected timetable over the whole range with the new start.
            SpecifyRepeatedlyChange(isNeedReset);
        }

        /// <summary>
        /// EndTimeChange
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void EndTimeChange(object obj)
        {
            // Handles the range-end picker only. Unlike the start commands it has no CanExecute
            // condition.
            if (SelectedMode)
            {
                return;
            }

            bool isNeedReset = false;
            System.Windows.Controls.SelectionChangedEventArgs e = (System.Windows.Controls.SelectionChangedEventArgs)obj;
            DateTime? selectedDateTime = null;
            if (e.AddedItems.Count > 0)
            {
                selectedDateTime = (DateTime?)e.AddedItems[0];
                // Checks run in this order: before the start, more than a year ahead, past. Each
                // rejection restores the last accepted end. Comparing against a null StartDate is
                // false under lifted operators, so that check is skipped when no start is set.
                if (selectedDateTime < StartDate)
                {
                    ErrorMessage("WM_CMS_RD_Title", "WM_CMS_RD_Content");
                    EndDate = endDateBack;
                }
                else if (selectedDateTime.Value.Date > DateTime.Today.AddYears(1).Date)
                {
                    ErrorMessage("WM_CMS_FFD_Title", "WM_CMS_FFD_Content");
                    EndDate = endDateBack;
                }
                else if (selectedDateTime < DateTime.Today)
                {
                    ErrorMessage("WM_CMS_PD_Title", "WM_CMS_PD_Content");
                    EndDate = endDateBack;
                }
                else if (selectedDateTime == null)
                {
                    ErrorMessage("WM_CMS_DB_Title", "WM_CMS_DB_Content");
                }
                else
                {
                    isNeedReset = true;

                    startDateBack = StartDate;
                    endDateBack = EndDate;
                }
            }

            SpecifyRepeatedlyChange(isNeedReset);
        }

        /// <summary>
        /// SpecifyRepeatedlyChange
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void SpecifyRepeatedlyChange(object obj)
        {
            // Consumes the guard raised in RadioButtonChecked, so only the one call made during
            // setSingleDayTimeTable is skipped.
            if (isCodeTimeTableChange)
            {
                isCodeTimeTableChange = false;
                return;
            }

            bool isNeedReset = false;

            //テンプレートの登録完了時 
            if (IsRefreshedSchedule == true)
            {
                // After selftRefreshedScheduleListInfo sets the timetable from code, an incomplete
                // range stops here and the flag is lowered. With a complete range the flag stays
                // set and processing continues.
                if (EndDate == null || StartDate == null)
                {
                    IsRefreshedSchedule = false;
                    return;
                }
            }

            // Single-day path. singleDaySetting reports false only when no timetable, no date or a
            // date more than a year ahead prevents the write. With a real timetable selected, that
            // case gets a warning from CheckSingleDay and the combo box falls back to the
            // placeholder.
            if (SelectedMode)
            {
                System.Windows.Controls.SelectionChangedEventArgs e = (System.Windows.Controls.SelectionChangedEventArgs)obj;
                isNeedReset = singleDaySetting(e);

                if (TimeTable != TimeTables[0] && TimeTable != null && !isNeedReset)
                {
                    CheckSingleDay();

                    TimeTable = TimeTables[0];
                }
            }
            else
            {
                // Repeat path. MultiDaySetting reports false when the timetable, start or end is
                // missing. Outside the first check and outside initialisation, that case gets a
                // warning from CheckMultiDay and the selection is cleared.
                isNeedReset = MultiDaySetting();

                if (IsFirstCheckRepeatDate == false)
                {
                    if (TimeTable != TimeTables[0] && TimeTable != null && !isNeedReset && !IsInitSelectedDateChanged)
                    {
                        CheckMultiDay();

                        TimeTable = null;
                    }
                }
                else
                {
                    // First selection in a freshly chosen repeat mode: the timetable is cleared
                    // without any warning.
                    IsFirstCheckRepeatDate = false;
                    TimeTable = null;
                }
            }

            // After the schedule changes, it is broadcast with the date of the current mode as
            // CurrentDate. A null date ends in the catch through Nullable.Value's
            // InvalidOperationException.
            if (isNeedReset)
            {
                // 日付編集モードの場合にWeakReferenceMessengerを実行
                try
                {
                    if (schedule == null)
                    {
                        throw new InvalidOperationException("CalendarPropertySectionViewModel.cs SpecifyRepeatedlyChange schedule is null");
                    }
                    if (SelectedMode)
                    {
                        schedule.CurrentDate = CurrentSelectedDate.Value;
                    }
                    else
                    {
                        schedule.CurrentDate = StartDate.Value;
                    }
                    WeakReferenceMessenger.Default.Send(new TransferValueMessage<ScheduleContents>(schedule), MessageToken.ScheduleInfoUpdated);
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                }
            }
        }

        /// <summary>
        /// CheckSingleDay
        /// </summary>
        private void CheckSingleDay()
        {
            // Shows a warning only and changes no state. The caller decides what to reset.
            var selectedTime = CurrentSelectedDate;
            if (selectedTime == null)
            {
                ErrorMessage("WM_CMS_DB_Title", "WM_CMS_DB_Content");
            }
            else if (selectedTime.Value.Date > DateTime.Today.AddYears(1).Date)
            {
                ErrorMessage("WM_CMS_FFD_Title", "WM_CMS_FFD_Content");
            }

        }

        /// <summary>
        /// CheckMultiDay
        /// </summary>
        private void CheckMultiDay()
        {
            // Reports only the first problem found, in this order: start missing, start past, end
            // before start, start or end more than a year ahead, end past, end missing.
            var endTime = EndDate;
            var startTime = StartDate;

            if (startTime == null)
            {
                ErrorMessage("WM_CMS_DB_Title", "WM_CMS_DB_Content");
            }
            else if (startTime < DateTime.Today)
            {
                ErrorMessage("WM_CMS_PD_Title", "WM_CMS_PD_Content");
            }
            else if (EndDate != null && StartDate != null && EndDate.Value.Date < StartDate.Value.Date)
            {
                ErrorMessage("WM_CMS_RD_Title", "WM_CMS_RD_Content");
            }
            else if (startTime.Value.Date > DateTime.Today.AddYears(1).Date)
            {
                ErrorMessage("WM_CMS_FFD_Title", "WM_CMS_FFD_Content");
            }
            else if (endTime > DateTime.Today.AddYears(1).Date)
            {
                ErrorMessage("WM_CMS_FFD_Title", "WM_CMS_FFD_Content");
            }
            else if (endTime < DateTime.Today)
            {
                ErrorMessage("WM_CMS_PD_Title", "WM_CMS_PD_Content");
            }
            else if (endTime == null)
            {
                ErrorMessage("WM_CMS_DB_Title", "WM_CMS_DB_Content");
            }
        }

        /// <summary>
        /// CanExecute source for StartDateTimeChange and StartTimeChange.
        /// </summary>
        bool IsLoadingData
        {
            get
            {
                return isLoadingData;
            }
        }

        /// <summary>
        /// ClosePropertySectionPanel
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void ClosePropertySectionPanel(object obj)
        {
            // Only broadcasts the hide request. The panel's state is left as it is.
            WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.PropertySectionHidden);
        }

        /// <summary>
        /// OpenDropDown
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void OpenDropDown(object obj)
        {
            // Rebuilds the list from CmsDataManager on every open, so the dropdown shows the
            // manager's current timetables.
            setTimeTableList();
        }

        /// <summary>
        /// setWeek
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        private void setWeek(object obj)
        {
            // Copies all seven weekday flags onto the schedule. It needs schedule to be set,
            // otherwise the first assignment throws.
            if (IsMon)
            {
                schedule.HasMonday = true;
            }
            else
            {
                schedule.HasMonday = false;
            }
            if (IsTue)
            {
                schedule.HasTuesday = true;
            }
            else
            {
                schedule.HasTuesday = false;
            }
            if (IsWed)
            {
                schedule.HasWednesday = true;
            }
            else
            {
                schedule.HasWednesday = false;
            }
            if (IsThu)
            {
                schedule.HasThursday = true;
            }
            else
            {
                schedule.HasThursday = false;
            }
            if (IsFri)
            {
                schedule.HasFriday = true;
            }
            else
            {
                schedule.HasFriday = false;
            }
            if (IsSat)
            {
                schedule.HasSaturday = true;
            }
            else
            {
                schedule.HasSaturday = false;
            }
            if (IsSun)
            {
                schedule.HasSunday = true;
            }
            else
            {
                schedule.HasSunday = false;
            }
        }

        #endregion イベント発生時

        #region Messageハンドラ

        /// <summary>
        /// refreshCalendar
        /// </summary>
        /// <param name="m"></param>
        private void refreshCalendar(string m)
        {
            // An empty message is the reload request. The reply carries ClickedDate as a string,
            // or "1" when nothing is clicked, and this recipient also receives that non-empty
            // reply.
            if (string.IsNullOrEmpty(m))
            {
                string ticks = "1";

                if (ClickedDate.HasValue)
                {
                    ticks = ClickedDate.Value.ToString();
                }

                WeakReferenceMessenger.Default.Send(ticks, MessageToken.CalendarLoaded);
            }

            if (CurrentSelectedDate != null)
            {
                // Adding one tick makes each set date differ from its old value. The generated
                // setter then raises change notification and the bound pickers refresh, while the
                // date part stays the same.
                CurrentSelectedDate = CurrentSelectedDate.Value.AddTicks(1);
            }

            if (StartDate != null)
            {
                StartDate = StartDate.Value.AddTicks(1);
            }

            if (EndDate != null)
            {
                EndDate = EndDate.Value.AddTicks(1);
            }
        }

        /// <summary>
        /// addNewSchedule
        /// </summary>
        /// <param name="schedule"></param>
        private void addNewSchedule(ScheduleContents schedule)
        {

            // A schedule with both range ends set opens in repeat mode. Otherwise a schedule with
            // exactly one day opens in single-day mode on that day.
            if (schedule.StartDate != DateTime.MinValue && schedule.EndDate != DateTime.MinValue)
            {
                SelectedMode = false;

                // The chained assignment also moves the incoming schedule's CurrentDate to its
                // start.
                StartDate = schedule.CurrentDate = schedule.StartDate;

                {
                    CurrentSelectedDate = null;

                    // Lets MultiDaySetting pick up the start date's timetable on its next run.
                    IsAddNewSchedule = true;

                    IsMon = schedule.HasMonday;
                    IsTue = schedule.HasTuesday;
                    IsWed = schedule.HasWednesday;
                    IsThu = schedule.HasThursday;
                    IsFri = schedule.HasFriday;
                    IsSat = schedule.HasSaturday;
                    IsSun = schedule.HasSunday;

                    EndDate = schedule.EndDate;
                    if (StartDate != null)
                    {
                        // The parameter hides the field, so this message carries the field's
                        // schedule and not the one that was passed in.
                        WeakReferenceMessenger.Default.Send(new TransferValueMessage<ScheduleContents>(this.schedule), MessageToken.ScheduleInfoUpdated);
                    }
                }
            }
            else if (schedule.DayInfoList.Count == 1)
            {
                SelectedMode = true;
                CurrentSelectedDate = schedule.CurrentDate = schedule.DayInfoList[0].DateTime;

                setSingleDayTimeTable();
            }
        }

        /// <summary>
        /// refreshedScheduleListInfo
        /// </summary>
        /// <param name="msg"></param>
        private void refreshedScheduleListInfo(TransferValueMessage<DateTime> msg)
        {
            // In single-day mode the panel moves to the edited day. In either mode it shows that
            // day's timetable and clears the selection when the day has no entry. An id that
            // GetContents cannot resolve leaves TimeTable unchanged.
            if (msg == null)
            {
                return;
            }

            DateTime dt = msg.TValue;
            if (SelectedMode)
            {
                CurrentSelectedDate = dt;
            }

            if (schedule != null && schedule.DayInfoList.Count > 0)
            {
                var day = schedule.DayInfoList.Find(o => o.DateTime.Date == dt.Date);
                if (day != null)
                {
                    var temp = (TimeTableContents)CmsDataManager.Default.GetContents(day.TimeTableId);
                    if (temp != null)
                    {
                        TimeTable = temp;
                    }
                }
                else
                {
                    TimeTable = null;
                }
            }
        }

        /// <summary>
        /// RefreshCalendarSelectedMode
        /// </summary>
        /// <param name="schedule"></param>
        private void RefreshCalendarSelectedMode(ScheduleContents schedule)
        {
            // Consumes the one-shot skip armed by InitSelectedDateChanged.
            if (IsInit)
            {
                IsInit = false;
                return;
            }

            if (IsAddNewSchedule == true)
            {
                return;
            }

            // Resets to single-day mode on today and then shows today's timetable when the
            // schedule has an entry for today.
            SelectedMode = true;
            CurrentSelectedDate = DateTime.Today;

            if (schedule.DayInfoList == null || schedule.DayInfoList.Count <= 0)
                return;

            ClickedDate = null;

            if (schedule != null && schedule.DayInfoList.Count > 0)
            {
                var day = schedule.DayInfoList.Find(o => o.DateTime.Date == CurrentSelectedDate?.Date);
                if (day != null)
                {
                    var temp = (TimeTableContents)CmsDataManager.Default.GetContents(day.TimeTableId);
                    if (temp != null)
                    {
                        TimeTable = temp;
                    }
                }
            }
        }

        /// <summary>
        /// selftRefreshedScheduleListInfo
        /// </summary>
        private void selftRefreshedScheduleListInfo()
        {
            // Uses the day of the current mode and returns when that day is missing.
            DateTime dt = DateTime.Today;
            if (SelectedMode)
            {
                if (CurrentSelectedDate != null)
                {
                    dt = CurrentSelectedDate.Value;
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (StartDate != null)
                {
                    dt = StartDate.Value;
                }
                else
                {
                    return;
                }
            }

            if (schedule != null && schedule.DayInfoList.Count > 0)
            {
                var day = schedule.DayInfoList.Find(o => o.DateTime.Date == dt.Date);
                if (day != null)
                {
                    var temp = (TimeTableContents)CmsDataManager.Default.GetContents(day.TimeTableId);
                    if (temp != null)
                    {
                        // Clearing first forces a change notification even when the same timetable
                        // object is selected again. IsRefreshedSchedule tells the resulting
                        // SpecifyRepeatedlyChange that code, not the user, set it.
                        TimeTable = null;
                        IsRefreshedSchedule = true;
                        TimeTable = temp;
                    }
                }
            }
        }

        /// <summary>
        /// refreshedScheduleInfo
        /// </summary>
        /// <param name="msg"></param>
        private void refreshedScheduleInfo(TransferValueMessage<ScheduleContents> msg)
        {
            ScheduleContents schefulInfo = msg.TValue;
            if (schefulInfo == null)
            {
                return;
            }

            // The same instance arriving again is ignored, so edits in progress are kept.
            if (schedule == schefulInfo)
            {
                return;
            }

            // A new schedule resets the panel to single-day mode with a fresh timetable list and
            // an empty range.
            schedule = schefulInfo;
            SelectedMode = true;
            setTimeTableList();
            setSingleDayTimeTable();
            StartDate = null;
            EndDate = null;
        }

        #endregion Messageハンドラ

        #region プライベートメソッド

        /// <summary>
        /// TimeTableList初期化 
        /// </summary>
        private void setTimeTableList()
        {
            // No list is built before a schedule has arrived.
            if (schedule == null)
            {
                return;
            }

            ObservableCollection<TimeTableContents> timeTables = new ObservableCollection<TimeTableContents>();

            // DayStaTime "NULL" marks the placeholder. singleDaySetting and MultiDaySetting treat
            // selecting it as "remove the timetable".
            timeTables.Insert(0, new TimeTableContents() { ContentsName = LanguageUtils.GetLanguageText(WordKey_CMS_S_Calender_NoSetting), DayStaTime = "NULL" });

            CmsDataManager.Default.TimeTableList.ForEach(o =>
            {
                timeTables.Add(o);
            });

            // Replacing the collection, rather than editing it, raises one property change for the
            // binding.
            TimeTables = timeTables;
        }

        /// <summary>
        /// singleDaySetting
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool singleDaySetting(System.Windows.Controls.SelectionChangedEventArgs obj)
        {
            // Returns true when the schedule changed, and also when the placeholder was chosen for
            // a day with no entry. Returns false when nothing can be written.
            if (TimeTable == null)
            {
                return false;
            }

            if (CurrentSelectedDate == null)
            {
                return false;
            }

            if (CurrentSelectedDate.Value.Date > DateTime.Today.AddYears(1).Date)
            {
                return false;
            }

            // The match is on the date part only, so a tick-nudged date still finds its entry.
            // Only the first match is used.
            int index = schedule.DayInfoList.FindIndex(o => o.DateTime.Date == CurrentSelectedDate.Value.Date);

            if (index < 0)
            {
                if (TimeTable.DayStaTime == "NULL")
                {
                    return true;
                }

                // Add Timetable for the day
                DayInfoContents day = new DayInfoContents();
                day.DateTime = CurrentSelectedDate.Value;
                day.TimeTableId = TimeTable.ContentsId;
                day.IsWeek = false;
                schedule.DayInfoList.Add(day);
            }
            else
            {
                if (TimeTable.DayStaTime == "NULL")
                {
                    schedule.DayInfoList.RemoveAt(index);
                }
                else
                {
                    // When the timetable was switched from one entry to another, the day is marked
                    // as a single-day entry (IsWeek false) before its timetable is replaced.
                    if (obj != null && obj.AddedItems.Count > 0 && obj.RemovedItems.Count > 0)
                    {
                        schedule.DayInfoList[index].IsWeek = false;
                    }

                    // Replace Timetable for the day
                    schedule.DayInfoList[index].TimeTableId = TimeTable.ContentsId;
                }
            }

            return true;
        }

        /// <summary>
        /// MultiDaySetting
        /// </summary>
        /// <returns></returns>
        private bool MultiDaySetting()
        {
            // First run after addNewSchedule: the combo box is set to the timetable stored for the
            // start date.
            if (StartDate != null)
            {
                if (EndDate != null && IsAddNewSchedule == true)
                {
                    if (schedule != null && schedule.DayInfoList.Count > 0)
                    {
                        var day = schedule.DayInfoList.Find(o => o.DateTime.Date == StartDate?.Date);
                        if (day != null)
                        {
                            var temp = (TimeTableContents)CmsDataManager.Default.GetContents(day.TimeTableId);
                            if (temp != null)
                            {
                                IsAddNewSchedule = false;
                                TimeTable = temp;
                            }
                        }
                    }
                }
            }

            // Without a timetable and both range ends nothing is written, and the one-shot
            // start-date lookup is cancelled.
            if (TimeTable == null || StartDate == null || EndDate == null)
            {
                IsAddNewSchedule = false;
                return false;
            }

            // The numbers match DayOfWeek values, from Sunday = 0 to Saturday = 6.
            List<int> weekdays = new List<int>();
            if (IsSun)
            {
                weekdays.Add(0);
            }

            if (IsMon)
            {
                weekdays.Add(1);
            }

            if (IsTue)
            {
                weekdays.Add(2);
            }

            if (IsWed)
            {
                weekdays.Add(3);
            }

            if (IsThu)
            {
                weekdays.Add(4);
            }

            if (IsFri)
            {
                weekdays.Add(5);
            }

            if (IsSat)
            {
                weekdays.Add(6);
            }

            // The range is inclusive. From a Monday to the next Sunday the span is 6 days, which
            // gives 7 iterations. Rounding absorbs the tick offsets: a span of 6 days minus one
            // tick still gives 7.
            TimeSpan ts = (DateTime)EndDate - (DateTime)StartDate;
            int numberOfDays = (int)Math.Round(ts.TotalDays) + 1;

            for (int i = 0; i < numberOfDays; i++)
            {
                DateTime currentDate = ((DateTime)StartDate).AddDays(i);
                int index = schedule.DayInfoList.FindIndex(o => o.DateTime.Date == currentDate.Date);

                // Days whose weekday is unchecked are left untouched, even inside the range.
                if (weekdays.Contains((int)currentDate.DayOfWeek))
                {
                    if (index < 0)
                    {
                        // The placeholder on a day with no entry leaves it empty. On a day that
                        // has an entry it removes that entry, and a real timetable is written with
                        // IsWeek true.
                        if (TimeTable.DayStaTime == "NULL")
                        {
                            continue;
                        }

                        // Add Timetable for the day
                        DayInfoContents day = new DayInfoContents();
                        day.DateTime = currentDate;
                        day.TimeTableId = TimeTable.ContentsId;
                        day.IsWeek = true;
                        schedule.DayInfoList.Add(day);
                    }
                    else
                    {
                        if (TimeTable.DayStaTime == "NULL")
                        {
                            schedule.DayInfoList.RemoveAt(index);
                        }
                        else
                        {
                            // Replace Timetable for the day
                            schedule.DayInfoList[index].TimeTableId = TimeTable.ContentsId;
                            schedule.DayInfoList[index].IsWeek = true;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// setSingleDayTimeTable
        /// </summary>
        private void setSingleDayTimeTable()
        {
            // This branch is taken whenever schedule is set.
            if (schedule != null && schedule.DayInfoList.Count >= 0)
            {
                if (CurrentSelectedDate != null)
                {
                    var day = schedule.DayInfoList.Find(o => o.DateTime.Date == CurrentSelectedDate?.Date);
                    if (day != null)
                    {
                        // The day's stored timetable is selected. An id that GetContents cannot
                        // resolve leaves TimeTable null.
                        var temp = (TimeTableContents)CmsDataManager.Default.GetContents(day.TimeTableId);

                        TimeTable = temp;
                        IsAddNewSchedule = false;

                        // During a calendar click the selection is updated but not broadcast. The
                        // click handler sets CurrentDate itself.
                        if (IsSelectedDateChanged)
                        {
                            return;
                        }

                        schedule.CurrentDate = CurrentSelectedDate.Value;
                        WeakReferenceMessenger.Default.Send(new TransferValueMessage<ScheduleContents>(schedule), MessageToken.ScheduleInfoUpdated);
                    }
                    else
                    {
                        TimeTable = null;

                        if (IsSelectedDateChanged)
                        {
                            return;
                        }

                        schedule.CurrentDate = CurrentSelectedDate.Value;
                        WeakReferenceMessenger.Default.Send(new TransferValueMessage<ScheduleContents>(schedule), MessageToken.ScheduleInfoUpdated);
                    }
                }
                else
                {
                    // With no day selected, the placeholder is chosen. Clearing first forces a
                    // change notification.
                    TimeTable = null;
                    TimeTable = TimeTables?[0];
                }
            }
            else
            {
                // Without a schedule, the placeholder is selected if the list has one.
                TimeTable = null;
                TimeTable = TimeTables?.FirstOrDefault();

                if (!IsSelectedDateChanged)
                {
                    // IsSelectedDateChangedがfalseの場合にWeakReferenceMessengerを実行
                    if (CurrentSelectedDate != null)
                    {
                        try
                        {
                            if (schedule == null)
                            {
                                throw new InvalidOperationException("CalendarPropertySectionViewModel.cs setSingleDayTimeTable schedule is null");
                            }
                            schedule.CurrentDate = CurrentSelectedDate.Value;
                            WeakReferenceMessenger.Default.Send(new TransferValueMessage<ScheduleContents>(schedule), MessageToken.ScheduleInfoUpdated);
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// SelectedDateChanged
        /// </summary>
        /// <param name="msg"></param>
        private void SelectedDateChanged(MonthDayInfo msg)
        {
            // The flag stays up for the whole handler, so code reached from these assignments
            // neither broadcasts the schedule nor resets the date. This overload and the
            // WeekDayInfo one act the same way.
            IsSelectedDateChanged = true;

            SelectedMode = true;
            // Clearing first makes the timetable from the message always raise a change
            // notification. An unknown id leaves the selection empty.
            TimeTable = null;
            ClickedDate = msg.DateValue;
            CurrentSelectedDate = msg.DateValue;

            try
            {
                if (schedule == null)
                {
                    throw new InvalidOperationException("CalendarPropertySectionViewModel.cs SelectedDateChanged schedule is null");
                }
                // A null DateValue also ends in the catch, because Nullable.Value throws
                // InvalidOperationException.
                schedule.CurrentDate = msg.DateValue.Value;
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
            }

            var temp = (TimeTableContents)CmsDataManager.Default.GetContents(msg.TimetableID);
            if (temp != null)
            {
                TimeTable = temp;
            }

            IsSelectedDateChanged = false;
        }

        /// <summary>
        /// SelectedDateChanged
        /// </summary>
        /// <param name="msg"></param>
        private void SelectedDateChanged(WeekDayInfo msg)
        {
            // Same steps as the MonthDayInfo overload, for clicks on the week page.
            IsSelectedDateChanged = true;

            SelectedMode = true;
            TimeTable = null;
            ClickedDate = msg.DateValue;
            CurrentSelectedDate = msg.DateValue;

            try
            {
                if (schedule == null)
                {
                    throw new InvalidOperationException("CalendarPropertySectionViewModel.cs SelectedDateChanged schedule is null");
                }
                schedule.CurrentDate = msg.DateValue.Value;
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
            }

            var temp = (TimeTableContents)CmsDataManager.Default.GetContents(msg.TimetableID);
            if (temp != null)
            {
                TimeTable = temp;
            }

            IsSelectedDateChanged = false;
        }

        /// <summary>
        /// InitSelectedDateChanged 選択スケジュールの日付変更時
        /// </summary>
        /// <param name="schedule"></param>
        private void InitSelectedDateChanged(ScheduleContents schedule)
        {
            // Works on the schedule in the message, not on the stored field. The panel shows that
            // schedule's first day and its timetable.
            IsInitSelectedDateChanged = true;

            TimeTable = null;
            ClickedDate = null;

            if (schedule.DayInfoList != null && schedule.DayInfoList.Count > 0)
            {

                // In single-day mode, the next RefreshCalendarSelectedMode is set to be skipped so
                // this selection survives it.
                if (SelectedMode == false)
                {
                    IsInit = false;
                }
                else
                {
                    IsInit = true;
                }
                CurrentSelectedDate = schedule.DayInfoList[0].DateTime;

                var temp = (TimeTableContents)CmsDataManager.Default.GetContents(schedule.DayInfoList[0].TimeTableId);
                if (temp != null)
                {
                    TimeTable = temp;
                }
            }

            // Unless a ranged schedule was just added, the panel falls back to single-day mode on
            // today.
            if (IsAddNewSchedule == false)
            {
                SelectedMode = true;
                CurrentSelectedDate = DateTime.Today;
            }

            IsInitSelectedDateChanged = false;
        }

        /// <summary>
        /// Shows a modal warning with localized title and text and one close button. ShowDialog
        /// blocks, so the calling validation continues only after the dialog is closed.
        /// </summary>
        private void ErrorMessage(string title, string Content)
        {
            MessageBoxWindow dlg = new MessageBoxWindow(null,
                                                   LanguageUtils.GetLanguageText(title),
                                                   LanguageUtils.GetLanguageText(Content),
                                                   string.Empty,
                                                   LanguageUtils.GetLanguageText("GL_Close")
                );
            dlg.MessageIcon = MessageBoxWindow.IconType.Warning;
            dlg.ShowDialog();
        }
        #endregion プライベートメソッド
    }
}
