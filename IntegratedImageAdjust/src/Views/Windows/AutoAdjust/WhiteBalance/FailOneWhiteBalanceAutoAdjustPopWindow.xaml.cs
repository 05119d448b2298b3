/*
 * Code-behind for a WPF window whose only behaviour is the constructor's InitializeComponent call,
 * which loads the XAML-defined content.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.WhiteBalance
{
    /// <summary>
    /// FailOneWhiteBalanceAutoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FailOneWhiteBalanceAutoAdjustPopWindow : Window
    {
        public FailOneWhiteBalanceAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
