/*
 * Week view page that builds its hour grid in code: 97 rows holding full hour lines, hour labels
 * and dashed half-hour lines, with labels kept in a dictionary by hour. The labels are written
 * once at construction and again on each ChgTimeTableTimeFormat message, in 12- or 24-hour form
 * according to the schedule settings. Press, leave and release on day headers go to the
 * CalendarWeekPageViewModel's day commands.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.CMS.Schedule;
using LorviZa.ViewModels.Messager;
using LorviZa.SingletonModel;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    /// <summary>
    /// CalendarWeekPage.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarWeekPage :UiPage
    {
        /// <summary>
        /// Hour labels keyed by the hour as text, "0" to "23", filled by InitTimeGrid and read by
        /// drawTimeTable.
        /// </summary>
        Dictionary<string , TextBlock> dicTxtBlock = new Dictionary<string , TextBlock>();
        public CalendarWeekPage()
        {
            this.InitializeComponent();
            // Unlike the other pages, the DataContext is set after InitializeComponent, so
            // bindings are first evaluated without it and update when it arrives.
            this.DataContext = new CalendarWeekPageViewModel(null);
            // Each format change message rewrites the existing labels in place; no grid rows are
            // rebuilt.
            WeakReferenceMessenger.Default.Register<string , string>(this , MessageToken.ChgTimeTableTimeFormat , (o , m) =>
             {
                 drawTimeTable();
             });
            InitTimeGrid();
        }

        /// <summary>
        /// Each hour uses four rows: a full line, the label, a dashed half-hour line and a spacer.
        /// That makes 96 rows plus one closing row (97).
        /// </summary>
        /// <summary>
        /// A press, leave and release on a day header reach the view model as its day commands.
        /// </summary>
        private void DayItem_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) => ((CalendarWeekPageViewModel)DataContext).DayItemMouseDownCommand.Execute(((FrameworkElement)sender).DataContext);

        private void DayItem_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) => ((CalendarWeekPageViewModel)DataContext).DayItemMouseLeaveCommand.Execute(((FrameworkElement)sender).DataContext);

        private void DayItem_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) => ((CalendarWeekPageViewModel)DataContext).DayItemMouseUpCommand.Execute(((FrameworkElement)sender).DataContext);

        void InitTimeGrid()
        {
            // Set the number of Rows in the Grid.
            for (int j = 0; j < 24; j++)
            {
                // Star heights of 1, 50, 1 and 50 per hour give 102 units an hour and 2449 in all
                // with the closing row; a 2449-unit-tall grid gets 1-unit line rows and 50-unit
                // text rows.
                timeGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new GridLength(1 , GridUnitType.Star) });
                timeGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new GridLength(50 , GridUnitType.Star) });
                timeGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new GridLength(1 , GridUnitType.Star) });
                timeGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new GridLength(50 , GridUnitType.Star) });
            }
            // The closing row is index 96, after the 96 hour rows 0 to 95.
            timeGrid.RowDefinitions.Add(new System.Windows.Controls.RowDefinition() { Height = new GridLength(1 , GridUnitType.Star) });

            // The three styles are looked up by key in the page's own Resources.
            Style fullStyle = (Style)Resources["FullBorderRectStyle"];
            Style dashStyle = (Style)Resources["DashedBorderRectStyle"];
            Style txtBlockStyle = (Style)Resources["TxtBkStyle"];

            for (int i = 0; i < 24; i++)
            {
                Rectangle full1 = new Rectangle { Style = fullStyle };
                Grid.SetColumn(full1 , 0);
                Grid.SetColumnSpan(full1 , 8);
                // Hour i uses rows 4i, 4i+1 and 4i+2; for hour 3 these are rows 12, 13 and 14, and
                // row 15 stays empty.
                Grid.SetRow(full1 , (i) * 4);
                timeGrid.Children.Add(full1);

                TextBlock text = new TextBlock { Style = txtBlockStyle };
                Grid.SetColumn(text , 0);
                Grid.SetRow(text , (i) * 4 + 1);

                timeGrid.Children.Add(text);
                // The key is the hour number, so drawTimeTable reaches the label by the same loop
                // index.
                dicTxtBlock.Add(i.ToString() , text);

                Rectangle dashed = new Rectangle { Style = dashStyle };
                Grid.SetColumn(dashed , 0);
                Grid.SetColumnSpan(dashed , 8);
                Grid.SetRow(dashed , (i) * 4 + 2);
                timeGrid.Children.Add(dashed);
            }
            Rectangle full2 = new Rectangle { Style = fullStyle };
            Grid.SetColumn(full2 , 0);
            Grid.SetColumnSpan(full2 , 8);
            // Row 97 is past the last defined row, index 96, and Grid places the line in that last
            // row.
            Grid.SetRow(full2 , (24) * 4 + 1);
            timeGrid.Children.Add(full2);

            drawTimeTable();
        }

        void drawTimeTable()
        {
            // Parsing a bare time gives today's date at midnight; only the hour and minute are
            // formatted.
            DateTime date = DateTime.Parse("00:00:00");
            if (GlobalSettingModeService.Instance.GlobalSettingModes.ScheduleSettingDatas.IsTime12HourFormat)
            {
                string h = string.Empty;
                for (int i = 0; i < 24; i++)
                {
                    // Hour 0 is a fixed "AM 0:00" and hour 12 gets a "PM " prefix; the other hours
                    // use "hh:mm" without a marker, so hour 13 shows "01:00", the same text as
                    // hour 1.
                    if (i == 0)
                    {
                        h = "AM 0:00";
                    }
                    else if (i == 12)
                    {
                        h = "PM " + date.AddHours(i).ToString("hh:mm");
                    }
                    else
                    {
                        h = date.AddHours(i).ToString("hh:mm");
                    }
                    dicTxtBlock[i.ToString()].Text = h;
                }
            }
            else
            {
                for (int i = 0; i < 24; i++)
                {
                    // The 24-hour form uses "HH:mm", so hour 13 shows "13:00".
                    dicTxtBlock[i.ToString()].Text = date.AddHours(i).ToString("HH:mm");
                }
            }
        }
    }
}
