/*
 * Code-behind for a pop-up window whose constructor only loads the XAML layout; everything it
 * shows comes from that markup.
 */
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.BlackLev
{
    /// <summary>
    /// Interaction logic for ExecuteBlackLevAutoAdjustPopWindow.xaml
    /// </summary>
    public partial class ExecuteBlackLevAutoAdjustPopWindow : Window
    {
        public ExecuteBlackLevAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
