using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// スケジュール追加ウィンドウの ViewModel
    /// </summary>
    public partial class AddSchedulePopWindowViewModel : ObservableObject
    {
        /// <summary>
        /// The new schedule's name; the next free default name is offered.
        /// </summary>
        [ObservableProperty]
        private string _name = Utilities.Utilities.GetDefaultName(CmsDataManager.Default.ScheduleList, "Schedule");

        /// <summary>
        /// True for a one-day schedule (the first date picker), false for one repeated from the
        /// start to the end date (the second and third pickers).
        /// </summary>
        [ObservableProperty]
        private bool _isSingleDay = true;

        [ObservableProperty]
        private DateTime? _singleDate = DateTime.Today;

        [ObservableProperty]
        private DateTime? _startDate = DateTime.Today;

        [ObservableProperty]
        private DateTime? _endDate;

        public int InputMaxLength => Utilities.Utilities.InputMaxLength;

        /// <summary>
        /// The window closes itself when this is raised.
        /// </summary>
        public event EventHandler CloseRequest;

        protected virtual void OnCloseRequest()
        {
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        [RelayCommand]
        private void Close()
        {
            OnCloseRequest();
        }

        /// <summary>
        /// Creates the schedule in the CMS data: one day, or every weekday between the start and end
        /// dates. The calendar panel lists and selects it, then the property section opens it.
        /// </summary>
        [RelayCommand]
        private void Add()
        {
            if (!AddTimeTablePopWindowViewModel.IsNameAccepted(Name))
            {
                return;
            }
            DateTime? first = IsSingleDay ? SingleDate : StartDate;
            if (first == null || (!IsSingleDay && EndDate == null))
            {
                MessageBoxWindow.ShowWarningDialog(null, "WM_CMS_DB_Title", "WM_CMS_DB_Content");
                return;
            }
            if (!IsSingleDay && EndDate.Value.Date < StartDate.Value.Date)
            {
                MessageBoxWindow.ShowWarningDialog(null, "WM_CMS_RD_Title", "WM_CMS_RD_Content");
                return;
            }

            var schedule = (ScheduleContents)CmsFactory.Defalut.CreateContent(new ScheduleContents());
            schedule.ContentsName = Name.Trim();
            schedule.CurrentDate = first.Value.Date;
            if (IsSingleDay)
            {
                schedule.DayInfoList.Add(new DayInfoContents { DateTime = first.Value.Date });
            }
            else
            {
                schedule.StartDate = StartDate.Value.Date;
                schedule.EndDate = EndDate.Value.Date;
                schedule.HasMonday = schedule.HasTuesday = schedule.HasWednesday = schedule.HasThursday =
                    schedule.HasFriday = schedule.HasSaturday = schedule.HasSunday = true;
            }

            // The right panel and the groups take the first form; the property section, which by
            // then holds the schedule the right panel selected, takes the second.
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<ScheduleContents>(schedule), MessageToken.AddNewSchedule);
            WeakReferenceMessenger.Default.Send<ScheduleContents, string>(schedule, MessageToken.AddNewSchedule);
            OnCloseRequest();
        }
    }
}
