/*
 * Code-behind page that builds its own detail-adjust view model and binds it. Text boxes filter
 * each keystroke against a numeric pattern. When a coordinate box loses focus, the page looks up
 * the shared grid panel from the service container and passes it a coordinate pair.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.ViewModels.Pages.Object.Device;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using LorviZa.Controls;
using System.Windows.Threading;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    /// Projector3DSimGeoDetailAdjust.xaml の相互作用ロジック
    /// </summary>
    public partial class Projector3DSimGeoDetailAdjust : Page
    {
        private Projector3DSimGeoDetailAdjustViewModel viewModel;

        public Projector3DSimGeoDetailAdjust()
        {
            InitializeComponent();
            viewModel = new Projector3DSimGeoDetailAdjustViewModel();
            DataContext = viewModel;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Allows an optional sign, any digits, an optional dot and at most one digit after it,
            // so "-12.5" passes and "1.25" is rejected.
            string pattern = @"^[-+]?\d*\.?\d{0,1}$";
            if (sender is TextBox textBox)
            {
                // The candidate text is the current text with the new characters appended at the
                // end, whatever the caret position or selection.
                string input = textBox.Text + e.Text;
                // Setting Handled to true drops the keystroke, so only input that keeps the
                // pattern valid reaches the box.
                e.Handled = !Regex.IsMatch(input, pattern);
            }
        }

        private void lostFocusCoordV(object sender, RoutedEventArgs e)
        {
            double posX = 0;

            double posY = 0;

            Projector3DSimGeoAdjustGridPanel? geoAdjustGridPanel = IntegratedImageAdjust.App.GetService<Projector3DSimGeoAdjustGridPanel>();
            if (geoAdjustGridPanel != null)
            {
                // The arguments go Y first, then X.
                geoAdjustGridPanel.SetCoordinate(posY, posX);
            }
        }

        private void lostFocusCoordH(object sender, RoutedEventArgs e)
        {
            double posX = 0;

            double posY = 0;

            Projector3DSimGeoAdjustGridPanel? geoAdjustGridPanel = IntegratedImageAdjust.App.GetService<Projector3DSimGeoAdjustGridPanel>();
            if (geoAdjustGridPanel != null)
            {
                geoAdjustGridPanel.SetCoordinate(posY, posX);
            }
        }

    }
}
