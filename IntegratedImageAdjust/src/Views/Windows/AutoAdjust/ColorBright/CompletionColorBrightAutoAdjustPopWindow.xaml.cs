/*
 * Code-behind for a WPF window whose constructor does nothing except load the XAML-defined layout
 * by calling InitializeComponent.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.ColorBright
{
    /// <summary>
    /// CompletionColorBrightAutoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CompletionColorBrightAutoAdjustPopWindow : Window
    {
        public CompletionColorBrightAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
