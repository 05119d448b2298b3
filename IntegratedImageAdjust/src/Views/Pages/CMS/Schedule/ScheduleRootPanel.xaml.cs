/*
 * Root schedule page with a timeline tab and a calendar tab. Each switch onto the calendar tab
 * sends messages asking for the calendar's timetable info and properties to be refreshed.
 */
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.Messaging;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    /// <summary>
    /// ScheduleRootPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleRootPanel : Page
    {
        // Tabs of tbcTS: the timetable (timeline) tab first, then the calendar.
        private enum TabSelected { Timeline = 0, Calendar = 1 }

        /// <summary>
        /// Index of the tab last recorded as selected, starting on the timeline tab.
        /// </summary>
        private int preIndex = 0;
        public ScheduleRootPanel()
        {
            InitializeComponent();
        }

        private void tbcTS_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the tabs as well, so preIndex
            // ensures the refresh messages go out only on an actual switch from the timeline to
            // the calendar.
            if (tbcTS.SelectedIndex != preIndex && tbcTS.SelectedIndex == (int)TabSelected.Calendar)
            {
                preIndex = (int)TabSelected.Calendar;
                WeakReferenceMessenger.Default.Send(string.Empty , MessageToken.UpdateTimeTableInfoInCalendar);
                WeakReferenceMessenger.Default.Send(string.Empty , MessageToken.UpdateCalendarProperty);  
            }
            else if(tbcTS.SelectedIndex == (int)TabSelected.Timeline)
            {
                preIndex = (int)TabSelected.Timeline;
            }
        }
    }
}
