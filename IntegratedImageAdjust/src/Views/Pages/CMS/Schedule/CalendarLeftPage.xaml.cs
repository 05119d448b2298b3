/*
 * Page hosting the calendar's left panel; it caps its scroll viewer's height to the space left
 * below the viewer's top edge.
 */
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels.CMS.Schedule;

namespace LorviZa.Views.Pages.CMS.Schedule
{
	/// <summary>
	///  CalendarLeftPage.xaml 的交互逻辑
	/// </summary>
	public partial class CalendarLeftPage : Page
    {
        CalendarLeftPanelViewModel _vm;

		public CalendarLeftPage()
		{
            // The view model is set as DataContext before InitializeComponent, so XAML bindings
            // resolve against it when they are created.
            this._vm = new CalendarLeftPanelViewModel();
            this.DataContext = this._vm;

            this.InitializeComponent();
        }

        private void page_SizeChanged(object sender , SizeChangedEventArgs e)
        {
            var parentScreenPosition = this.PointToScreen(new Point(0, 0));
            var thisScreenPosition = scrollView.PointToScreen(new Point(0, 0));
            // The height is the page height minus the viewer's offset from the page top; for
            // example, a 600-tall page with the viewer 120 down gives MaxHeight 480.
            double height = this.ActualHeight - (thisScreenPosition.Y - parentScreenPosition.Y);
            scrollView.MaxHeight = height;
        }

        private void page_Loaded(object sender , RoutedEventArgs e)
        {
        }

    }
}
