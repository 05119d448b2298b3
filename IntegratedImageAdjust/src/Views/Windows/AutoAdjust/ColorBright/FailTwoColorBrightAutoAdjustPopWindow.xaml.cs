/*
 * Code-behind for a pop-up window that only loads its XAML layout on construction, with no other
 * logic.
 */
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.ColorBright;


/// <summary>
/// Interaction logic for FailTwoColorBrightAutoAdjustPopWindow.xaml
/// </summary>
public partial class FailTwoColorBrightAutoAdjustPopWindow : Window {
    public FailTwoColorBrightAutoAdjustPopWindow() {
        this.InitializeComponent();
    }
}
