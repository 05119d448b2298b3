/*
 * Code-behind for a WPF window. Its constructor only calls InitializeComponent, which builds the
 * content declared in its XAML file.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.WhiteBalance
{
    /// <summary>
    /// ExecuteWhiteBalanceAutoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ExecuteWhiteBalanceAutoAdjustPopWindow : Window
    {
        public ExecuteWhiteBalanceAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
