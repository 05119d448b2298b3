using System;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Schedule;
using LorviZa.ViewModels.Messager;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    public partial class CalendarPropertySection :UiPage, IDisposable
    {
        CalendarPropertySectionViewModel _viewModel;

        public CalendarPropertySection()
        {
            _viewModel = new CalendarPropertySectionViewModel();
            this.DataContext = _viewModel;

            this.InitializeComponent();

            // Unregistering first keeps a repeated registration on this token from throwing for
            // the same recipient.
            WeakReferenceMessenger.Default.Unregister<string,string>(this, MessageToken.CalendarLoaded);
            WeakReferenceMessenger.Default.Register<string , string>(this , MessageToken.CalendarLoaded, (o , m) =>
            {
                // All three pickers follow the current culture's language tag, so the short date
                // format matches the selected UI language each time the calendar loads.
                this.datePicker1.Language = this.datePicker2.Language = this.datePicker3.Language = System.Windows.Markup.XmlLanguage.GetLanguage(LanguageUtils.CurrentCulture.IetfLanguageTag);
            });

            this.datePicker1.CalendarOpened += this.DatePickerOnCalendarOpened;
            this.datePicker2.CalendarOpened += this.DatePickerOnCalendarOpened;
            this.datePicker3.CalendarOpened += this.DatePickerOnCalendarOpened;

            this.datePicker1.SelectedDateFormat = DatePickerFormat.Short;
            this.datePicker2.SelectedDateFormat = DatePickerFormat.Short;
            this.datePicker3.SelectedDateFormat = DatePickerFormat.Short;
        }

        /// <summary>
        /// Opening the calendar shows the month of the selected date, or the current month when
        /// nothing is selected.
        /// </summary>
        private void DatePickerOnCalendarOpened(object sender , RoutedEventArgs e)
        {
            var datePicker = (DatePicker)sender;
            if (datePicker.SelectedDate.HasValue)
            {
                datePicker.DisplayDate = datePicker.SelectedDate.Value;
                return;
            }

            datePicker.DisplayDate = DateTime.Now;
        }

        public void Dispose()
        {
            _viewModel.IsActive = false;
            this.DataContext = null;
        }
    }
}
