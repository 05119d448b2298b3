/*
 * Code-behind for a WPF window. Its constructor only calls InitializeComponent to build the layout
 * declared in XAML.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;

namespace LorviZa.Views.Windows.AutoAdjust.Geo
{
    /// <summary>
    /// CompletionGeoAutoAdjustPopWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CompletionGeoAutoAdjustPopWindow : Window
    {
        public CompletionGeoAutoAdjustPopWindow()
        {
            InitializeComponent();
        }
    }
}
