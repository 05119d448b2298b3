/*
 * Code-behind for a WPF window whose constructor only calls InitializeComponent, loading the
 * content defined in XAML.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.Geo
{
    /// <summary>
    /// ExecuteGeoAuoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ExecuteGeoAuoAdjustPopWindow : Window
    {
        public ExecuteGeoAuoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
