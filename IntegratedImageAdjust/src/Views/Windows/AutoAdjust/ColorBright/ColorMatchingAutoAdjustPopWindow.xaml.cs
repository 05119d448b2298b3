/*
 * Code-behind for a WPF window. Its constructor only loads the window's XAML-defined content
 * through InitializeComponent, and it has no other logic.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.ColorBright
{
    /// <summary>
    /// ColorMatchingAutoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ColorMatchingAutoAdjustPopWindow : Window
    {
        public ColorMatchingAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
