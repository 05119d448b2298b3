/*
 * Page that creates its view model before InitializeComponent, so bindings resolve against it from
 * the start, and tells the view model when the page unloads. The Loaded handler does nothing.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Services;
using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// ExportImageListWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ExportImageListWindow : Page
    {
        private ExportImageListWindowViewModel _vm;

        public ExportImageListWindow()
        {
            _vm = new ExportImageListWindowViewModel();
            this.DataContext = _vm;

            InitializeComponent();
            Loaded += ExportImageListWindow_Loaded;
            Unloaded += ExportImageListWindow_Unloaded;
        }
        private void ExportImageListWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // ?. skips the call when no view model is set.
            _vm?.UnLoaded();
        }

        private void ExportImageListWindow_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
