/*
 * One row of the schedule list: a schedule's id and display name, plus an edit-state visibility
 * and its inverse for bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Utilities;
using System.Windows;

namespace LorviZa.ViewModels.CMS.Schedule
{
    public partial class ScheduleItem : ObservableRecipient
    {
        [ObservableProperty]
        private string _scheduleName = string.Empty;
        [ObservableProperty]
        private string _scheduleId = string.Empty;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsShowOnly))]
        private Visibility _isEdit = Visibility.Collapsed;

        /// <summary>
        /// Always the opposite of IsEdit. Visible gives Collapsed, and any other value gives
        /// Visible.
        /// </summary>
        public Visibility IsShowOnly
        {
            get 
            {
                return IsEdit == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible; 
            }

        }

    }
}
