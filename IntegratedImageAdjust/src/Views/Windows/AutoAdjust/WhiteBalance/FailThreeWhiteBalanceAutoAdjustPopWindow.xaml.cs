/*
 * Code-behind for a WPF window. Its constructor only calls InitializeComponent, which builds the
 * layout declared in its XAML file.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.WhiteBalance
{
    /// <summary>
    /// FailThreeWhiteBalanceAutoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FailThreeWhiteBalanceAutoAdjustPopWindow : Window
    {
        public FailThreeWhiteBalanceAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
