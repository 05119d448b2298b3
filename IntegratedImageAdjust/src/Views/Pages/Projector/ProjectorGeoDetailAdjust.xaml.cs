/*
 * Hosts the detailed geometry adjustment page, bound to a view model it creates itself. It filters
 * keystrokes in the coordinate boxes to short signed decimals. When either coordinate box loses
 * focus, it calls SetCoordinate on the grid panel held by the service container.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.Projector;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorGeoDetailAdjust.xaml interaction logic
    /// </summary>
    public partial class ProjectorGeoDetailAdjust : Page
    {
        ViewModels.Projector.ProjectorGeoDetailAdjustViewModel viewModel;

        public ProjectorGeoDetailAdjust()
        {
            this.InitializeComponent();
            // Created here rather than fetched from App.GetService, so this page holds its own
            // instance.
            viewModel = new ProjectorGeoDetailAdjustViewModel();
            this.DataContext = viewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allows an optional sign, digits, an optional point and at most one decimal digit, so
            // "-12.5" passes and "12.34" is refused; a lone "-" or "." still matches so entry can
            // be built up.
            string sNumRegex = @"^[-+]?\d*\.?\d{0,1}$";
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                string sInput = tb.Text + e.Text;
                // The candidate assumes the new text lands at the end of the current text; setting
                // Handled drops the keystroke.
                e.Handled = (!Regex.IsMatch(sInput, sNumRegex));
            }
        }

        private void lostFocusCoordV(object sender, RoutedEventArgs e)
        {
            double valH = 0;
            double valV = 0;
            ProjectorGeoAdjustGridPanel ucGridPanel = App.GetService<ProjectorGeoAdjustGridPanel>();
            if (ucGridPanel != null)
            {
                // Vertical comes first, then horizontal.
                ucGridPanel.SetCoordinate(valV, valH);
            }
        }

        private void lostFocusCoordH(object sender, RoutedEventArgs e)
        {
            double valH = 0;
            double valV = 0;
            ProjectorGeoAdjustGridPanel ucGridPanel = App.GetService<ProjectorGeoAdjustGridPanel>();
            if (ucGridPanel != null)
            {
                ucGridPanel.SetCoordinate(valV, valH);
            }
        }
    }
}
