/*
 * Code-behind for a WPF window whose sole behaviour is the constructor calling InitializeComponent
 * to load its XAML.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.Geo
{
    /// <summary>
    /// FailTwoGeoAutoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FailTwoGeoAutoAdjustPopWindow : Window
    {
        public FailTwoGeoAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
