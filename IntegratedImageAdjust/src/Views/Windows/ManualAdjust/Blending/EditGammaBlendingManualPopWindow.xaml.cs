/*
 * Code-behind for a pop-up window whose only logic is closing itself from a button click.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Windows.ManualAdjust.Blending
{
    /// <summary>
    /// EditGammaBlendingManualPopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EditGammaBlendingManualPopWindow : Window
    {
        public EditGammaBlendingManualPopWindow()
        {
            this.InitializeComponent();

        }

        /// <summary>
        /// Closes without setting DialogResult or any other result.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
