/*
 * Shows a dialog for adding a schedule, whose view model closes it by raising CloseRequest. Its
 * three date pickers use the application's current culture and the long date format. Each opens
 * its calendar on the selected date, or on today when nothing is selected.
 */
using LorviZa.Services; 
using LorviZa.ViewModels;
using LorviZa.Utilities;
using System; 
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// AddSchedulePopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddSchedulePopWindow : Window
    {
        private AddSchedulePopWindowViewModel _vm;
        public AddSchedulePopWindow()
        {
            _vm = new AddSchedulePopWindowViewModel();
            DataContext = _vm;
            _vm.CloseRequest += Vm_CloseRequest;
            InitializeComponent();
            // An XmlLanguage built from the current culture's IETF tag makes the pickers format
            // dates and month names in the app's language instead of the WPF default of en-US.
            datePicker1.Language = datePicker2.Language = datePicker3.Language = System.Windows.Markup.XmlLanguage.GetLanguage(LanguageUtils.CurrentCulture.IetfLanguageTag);


            this.datePicker1.CalendarOpened +=

                new RoutedEventHandler(this.DatePickerOnCalendarOpened);


            this.datePicker2.CalendarOpened +=

               new RoutedEventHandler(this.DatePickerOnCalendarOpened);


            this.datePicker3.CalendarOpened +=

              new RoutedEventHandler(this.DatePickerOnCalendarOpened);
            this.datePicker1.SelectedDateFormat = DatePickerFormat.Long;

            this.datePicker2.SelectedDateFormat = DatePickerFormat.Long;

            this.datePicker3.SelectedDateFormat = DatePickerFormat.Long;
        }

        /// <summary>
        /// Runs each time a calendar drop-down opens. A picker holding a date three months ahead
        /// opens on that month; an empty picker opens on the current month.
        /// </summary>
        private void DatePickerOnCalendarOpened(object? sender, RoutedEventArgs e)
        {

            // The constructor wires this handler only to the three date pickers, so the cast
            // matches those senders.
            DatePicker datePicker = (DatePicker)sender;


            if (datePicker.SelectedDate.HasValue)
            {

                datePicker.DisplayDate = datePicker.SelectedDate.Value;
            }

            else
            {

                datePicker.DisplayDate = DateTime.Now;
            }

        }



        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Vm_CloseRequest(object? sender, EventArgs e)
        {
            Close();
        }
    }
}
