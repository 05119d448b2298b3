/*
 * Code-behind for a pop-up window whose constructor only loads the XAML layout and adds nothing
 * else.
 */
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.ColorBright;


/// <summary>
/// Interaction logic for FailThreeColorBrightAutoAdjustPopWindow.xaml
/// </summary>
public partial class FailThreeColorBrightAutoAdjustPopWindow : Window {
    public FailThreeColorBrightAutoAdjustPopWindow() {
        this.InitializeComponent();
    }
}
