/*
 * Code-behind for a detail adjustment page that owns a newly created view model. It limits typing
 * in its text boxes to signed numbers with at most one decimal digit. When a coordinate box loses
 * focus, it passes coordinates to the shared grid panel taken from the app's service container.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.FMP;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;
using static System.Net.Mime.MediaTypeNames;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpGeoDetailAdjust.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpGeoDetailAdjust : Page
    {
        FmpGeoDetailAdjustViewModel viewModel = null;
        public FmpGeoDetailAdjust()
        {
            InitializeComponent();

            viewModel = new FmpGeoDetailAdjustViewModel();
            this.DataContext = viewModel;


        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Example: "-12.5" matches, but "12.55" and "1.2.3" do not. An empty string, "-" or
            // "." also matches, so partial entries can still be typed.
            string pattern = @"^[-+]?\d*\.?\d{0,1}$"; // 小数点1桁まで許可する正規表現

            if (sender is System.Windows.Controls.TextBox textBox)
            {
                // The candidate is the current text with the typed characters appended at the end.
                // Setting Handled to true discards the keystroke.
                string newText = textBox.Text + e.Text;
                e.Handled = !Regex.IsMatch(newText, pattern); // 新しいテキストが正規表現にマッチしない場合はtrueを返す
            }
        }

        private void lostFocusCoordV(object sender, RoutedEventArgs e)
        {
            double x = 0;
            double y = 0;

            // GetService can return null when no panel is registered, so the call is skipped in
            // that case.
            GeoAdjustGridPanel gridPanel = LorviZa.IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();
            if (gridPanel != null)
            {
                //（横）厳密には縦だが
                //元が横の問題で、間違っている
                gridPanel.SetCoordinate(y, x);
            }

        }

        private void lostFocusCoordH(object sender, RoutedEventArgs e)
        {
            double x = 0;
            double y = 0;

            GeoAdjustGridPanel gridPanel = LorviZa.IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();
            if (gridPanel != null)
            {
                gridPanel.SetCoordinate(y, x);
            }


        }
    }
}
