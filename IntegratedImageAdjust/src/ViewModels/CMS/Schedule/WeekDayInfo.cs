/*
 * Holds the bindable state of one schedule day: its date, display text, timetable id and name,
 * several flags, a colour and its timetable entries. Each [ObservableProperty] field gets a
 * generated property that raises change notification when set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;

namespace LorviZa.ViewModels.CMS.Schedule
{

    public partial class WeekDayInfo : ObservableRecipient
    {
        bool IsInit;

        public WeekDayInfo()
        {
            IsInit = true;
        }

        [ObservableProperty]
        private bool _canEdit = true;


        #region // bindable
        [ObservableProperty]
        private DateTime? _dateValue;

        [ObservableProperty]
        private string _showText;

        [ObservableProperty]
        private string _timetableID;

        [ObservableProperty]
        private string _timetableName;
        #endregion
        #region // bindable
        [ObservableProperty]
        private bool _isClicked;
        #endregion

        [ObservableProperty]
        private bool _isSelected;

        [ObservableProperty]
        private System.Windows.Media.Brush _showColor
            = System.Windows.Media.Brushes.Transparent;

        /// <summary>
        /// Starts as an empty list, not null. Replacing the list raises notification, but adding to
        /// it does not, since List&lt;T&gt; raises no change events.
        /// </summary>
        [ObservableProperty]
        private List<TimeTableItem> _timeTableItems = new List<TimeTableItem>();

        [ObservableProperty]
        private bool _singleDays;

        [ObservableProperty]
        private bool _enable = true;

        [ObservableProperty]
        private bool _isLosed;
    }
}
