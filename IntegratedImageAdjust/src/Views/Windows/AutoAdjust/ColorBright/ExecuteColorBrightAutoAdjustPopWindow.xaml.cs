/*
 * Code-behind for a WPF window whose only behaviour is the constructor's InitializeComponent call,
 * which builds the XAML-defined content.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.ColorBright
{
    /// <summary>
    /// ExecuteColorBrightAutoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ExecuteColorBrightAutoAdjustPopWindow : Window
    {
        public ExecuteColorBrightAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
