/*
 * Code-behind for a pop-up window that only loads its layout from XAML in the constructor, with no
 * further logic or state.
 */
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.BlackLev
{
    /// <summary>
    /// Interaction logic for CompletionWarningBlackLevAutoAdjustPopWindow.xaml
    /// </summary>
    public partial class CompletionWarningBlackLevAutoAdjustPopWindow : Window
    {
        public CompletionWarningBlackLevAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
