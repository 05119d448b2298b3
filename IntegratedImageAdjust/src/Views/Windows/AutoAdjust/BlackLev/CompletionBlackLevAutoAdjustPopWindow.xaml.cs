/*
 * Code-behind for a pop-up window whose constructor only loads its XAML-defined layout and adds no
 * behavior of its own.
 */
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.BlackLev
{
    /// <summary>
    /// Interaction logic for CompletionBlackLevAutoAdjustPopWindow.xaml
    /// </summary>
    public partial class CompletionBlackLevAutoAdjustPopWindow : Window
    {
        public CompletionBlackLevAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
