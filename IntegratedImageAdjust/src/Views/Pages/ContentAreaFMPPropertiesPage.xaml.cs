/*
 * Backs the properties page by creating its view model and making it the DataContext before the
 * XAML is loaded, so the page's bindings resolve against it from the start.
 */
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;
using LorviZa.ViewModels;


namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ContentAreaFMPPropertiesPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentAreaFMPPropertiesPage : UiPage
    {
        /* ビューモデルのインスタンス */
        private ContentAreaFMPPropertiesPageViewModel _vm;

        public ContentAreaFMPPropertiesPage()
        {
            _vm = new ContentAreaFMPPropertiesPageViewModel();
            this.DataContext = _vm;
            InitializeComponent();
        }
    }
}
