/*
 * Code-behind for a WPF window. Its constructor only calls InitializeComponent, which loads the
 * XAML-defined content.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.Geo
{
    /// <summary>
    /// FailOneGeoAutoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FailOneGeoAutoAdjustPopWindow : Window
    {
        public FailOneGeoAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
