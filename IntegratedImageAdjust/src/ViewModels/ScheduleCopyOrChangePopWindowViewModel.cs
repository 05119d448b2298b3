using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// スケジュールのコピー・変更ウィンドウの ViewModel
    /// </summary>
    public partial class ScheduleCopyOrChangePopWindowViewModel : ObservableObject, IBaseViewModel
    {
        private ScheduleContents schedule;

        /// <summary>
        /// The schedule's name and the date it shows, as changed in the window.
        /// </summary>
        [ObservableProperty]
        private string _name = string.Empty;

        [ObservableProperty]
        private DateTime? _date;

        public int InputMaxLength => Utilities.Utilities.InputMaxLength;

        /// <summary>
        /// The window closes itself when this is raised.
        /// </summary>
        public event EventHandler CloseRequest;

        protected virtual void OnCloseRequest()
        {
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The calendar's edit passes [the schedule, 1]; the index 1 names the change (edit) form.
        /// </summary>
        public void Initialize(object? parameter)
        {
            if (parameter is List<object> list && list.Count > 0 && list[0] is ScheduleContents sc)
            {
                schedule = sc;
                Name = sc.ContentsName;
                Date = sc.CurrentDate == DateTime.MinValue ? DateTime.Today : sc.CurrentDate;
            }
        }

        [RelayCommand]
        private void Close()
        {
            OnCloseRequest();
        }

        /// <summary>
        /// Renames the schedule and moves it to the chosen date: the calendar panel lists it again,
        /// and the property section shows that date's timetable.
        /// </summary>
        [RelayCommand]
        private void Change()
        {
            if (schedule == null || !AddTimeTablePopWindowViewModel.IsNameAccepted(Name))
            {
                return;
            }
            schedule.ContentsName = Name.Trim();
            if (Date != null)
            {
                schedule.CurrentDate = Date.Value.Date;
            }
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<ScheduleContents>(schedule), MessageToken.ScheduleInfoUpdated);
            if (Date != null)
            {
                WeakReferenceMessenger.Default.Send(new TransferValueMessage<DateTime>(Date.Value.Date), MessageToken.EditScheduleInfo);
            }
            OnCloseRequest();
        }
    }
}
