/*
 * Right-hand calendar panel whose add button opens AddSchedulePopWindow as a modal dialog over the
 * main navigation window. When CmsDataManager's ScheduleList already holds Utilities.Maximum
 * entries, a warning box is shown first, and the add window opens only if that box returns true.
 */
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Schedule;
using LorviZa.Views.Windows;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.Schedule
{
	/// <summary>
	/// CalendarRightPanel.xaml 的交互逻辑
	/// </summary>
	public partial class CalendarRightPanel : Page
	{
        CalendarRightPanelViewModel _vm;
		public CalendarRightPanel()
		{
            _vm = new CalendarRightPanelViewModel();
            this.DataContext = _vm;

            this.InitializeComponent();
        }

		private void BtnAddSchedule_Click(object sender , RoutedEventArgs e)
		{
            if (CmsDataManager.Default.ScheduleList.Count >= Utilities.Utilities.Maximum)
            {
                // The warning has an empty first button text and a close button; a null ShowDialog
                // result counts as false.
                bool res = new MessageBoxWindow(null , LanguageUtils.GetLanguageText("WM_CMS_MS_Title") , LanguageUtils.GetLanguageText("WM_CMS_MS_Content") , "" , LanguageUtils.GetLanguageText("GL_Close"))
                {
                    MessageIcon = MessageBoxWindow.IconType.Warning
                }.ShowDialog() ?? false;
                // Closing the warning without a true result ends the click, so no add window
                // appears.
                if (!res)
                {
                    return;
                }
            }

            AddSchedulePopWindow addWindow = new AddSchedulePopWindow();
            addWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The owner comes from the app's INavigationWindow service, so CenterOwner centres the
            // dialog over the main window.
            addWindow.Owner = (Window)App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();
            addWindow.ShowDialog();
        }
	
	}
}
