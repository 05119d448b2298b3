/*
 * Code-behind for a WPF window whose only behaviour is the constructor's InitializeComponent call,
 * which builds the content declared in XAML.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.ColorBright
{
    /// <summary>
    /// FailOneColorBrightAutoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FailOneColorBrightAutoAdjustPopWindow : Window
    {
        public FailOneColorBrightAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
