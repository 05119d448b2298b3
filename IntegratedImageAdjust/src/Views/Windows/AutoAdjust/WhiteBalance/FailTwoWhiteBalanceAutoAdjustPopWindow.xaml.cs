/*
 * Code-behind for a WPF window whose constructor does nothing except load the XAML-defined content
 * by calling InitializeComponent.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.WhiteBalance
{
    /// <summary>
    /// FailTwoWhiteBalanceAutoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FailTwoWhiteBalanceAutoAdjustPopWindow : Window
    {
        public FailTwoWhiteBalanceAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
