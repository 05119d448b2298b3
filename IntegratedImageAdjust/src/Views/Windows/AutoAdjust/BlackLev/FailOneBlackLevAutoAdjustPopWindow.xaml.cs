/*
 * Code-behind for a pop-up window that only loads its XAML layout when constructed and adds no
 * behavior of its own.
 */
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.BlackLev
{
    /// <summary>
    /// Interaction logic for FailOneBlackLevAutoAdjustPopWindow.xaml
    /// </summary>
    public partial class FailOneBlackLevAutoAdjustPopWindow : Window
    {
        public FailOneBlackLevAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
