/*
 * Hosts its XAML layout and, on a button click, opens a fixed support web page through the shell;
 * any exception from the launch is caught and ignored.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Controls
{
    /// <summary>
    /// ThreeDSimulationItem.xaml の相互作用ロジック
    /// </summary>
    public partial class ThreeDSimulationItem : UserControl
    {
        public ThreeDSimulationItem()
        {
            InitializeComponent();
        }

        private void btnUrlJump_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute lets the system open the URL with its default handler.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.vendor.example/products-services_projector_supportcenter_contact") { UseShellExecute = true });
            }
            catch (System.Exception)
            {
            }
        }
    }
}
