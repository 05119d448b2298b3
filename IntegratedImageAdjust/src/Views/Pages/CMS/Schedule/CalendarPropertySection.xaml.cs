/*
 * Property panel for a calendar entry: it creates its own CalendarPropertySectionViewModel and
 * routes the mode buttons, three date pickers and the timetable combo box to its commands through
 * a CanExecute guard. A CalendarLoaded message resets the pickers' language to the current
 * culture, and opening a picker's calendar moves its display to the selected date or today. The
 * repeat button is kept opposite to SelectedMode, and Dispose switches the view model's IsActive
 * off.
 */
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

            // WeakReferenceMessenger throws when a recipient registers twice for the same message
            // type and token, so any earlier registration for this page is dropped first.
            WeakReferenceMessenger.Default.Unregister<string,string>(this, MessageToken.CalendarLoaded);
            WeakReferenceMessenger.Default.Register<string , string>(this , MessageToken.CalendarLoaded, (o , m) =>
            {
                // Setting Language to the current culture's IETF tag makes the pickers format
                // dates and name months in the application language.
                this.datePicker1.Language = this.datePicker2.Language = this.datePicker3.Language = System.Windows.Markup.XmlLanguage.GetLanguage(LanguageUtils.CurrentCulture.IetfLanguageTag);
            });

            this.datePicker1.CalendarOpened += this.DatePickerOnCalendarOpened;
            this.datePicker2.CalendarOpened += this.DatePickerOnCalendarOpened;
            this.datePicker3.CalendarOpened += this.DatePickerOnCalendarOpened;

            // Short shows only the date part, in the short pattern of the pickers' language.
            this.datePicker1.SelectedDateFormat = DatePickerFormat.Short;
            this.datePicker2.SelectedDateFormat = DatePickerFormat.Short;
            this.datePicker3.SelectedDateFormat = DatePickerFormat.Short;

            // The repeat button shows the other mode of SelectedMode, which the one-day button binds.
            _viewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(CalendarPropertySectionViewModel.SelectedMode))
                {
                    // SelectedMode true leaves RepeatDate unchecked, and false checks it.
                    RepeatDate.IsChecked = !_viewModel.SelectedMode;
                }
            };
        }

        /// <summary>
        /// The mode buttons, date pickers and timetable box hand their event to the view model's
        /// commands, which read the button's name or the selection's added and removed items.
        /// </summary>
        private void Mode_Checked(object sender, RoutedEventArgs e) => Run(_viewModel.RadioButtonCheckedCommand, e);

        private void datePicker1_SelectedDateChanged(object sender, SelectionChangedEventArgs e) => Run(_viewModel.StartDateTimeChangeCommand, e);

        private void datePicker2_SelectedDateChanged(object sender, SelectionChangedEventArgs e) => Run(_viewModel.StartTimeChangeCommand, e);

        private void datePicker3_SelectedDateChanged(object sender, SelectionChangedEventArgs e) => Run(_viewModel.EndTimeChangeCommand, e);

        private void cmbTimeTable_DropDownOpened(object sender, EventArgs e) => Run(_viewModel.OpenDropDownCommand, e);

        private void cmbTimeTable_SelectionChanged(object sender, SelectionChangedEventArgs e) => Run(_viewModel.SpecifyRepeatedlyChangeCommand, e);

        /// <summary>
        /// The event arguments themselves are the command parameter; when CanExecute returns false,
        /// the event is dropped without notice.
        /// </summary>
        private static void Run(System.Windows.Input.ICommand command, object args)
        {
            if (command.CanExecute(args))
            {
                command.Execute(args);
            }
        }

        private void DatePickerOnCalendarOpened(object sender , RoutedEventArgs e)
        {
            var datePicker = (DatePicker)sender;
            // With a selected date the calendar opens on that date's month; without one it opens
            // on the current month instead of the last month browsed.
            if (datePicker.SelectedDate.HasValue)
            {
                datePicker.DisplayDate = datePicker.SelectedDate.Value;
                return;
            }

            datePicker.DisplayDate = DateTime.Now;
        }

        /// <summary>
        /// The view model is not disposed; IsActive is turned off and the DataContext cleared so
        /// the bindings release it.
        /// </summary>
        public void Dispose()
        {
            _viewModel.IsActive = false;
            this.DataContext = null;
        }
    }
}
