/*
 * Import panel page that creates its own view model and binds it as DataContext before
 * InitializeComponent so bindings resolve.
 */
using Wpf.Ui.Controls;
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Structure.Diagram;

namespace LorviZa.Views.Pages.Object.Structure
{
    /// <summary>
    /// TransformExpandImportPage.xaml の相互作用ロジック
    /// </summary>
    public partial class TransformExpandImportPage : UiPage
    {
        private TransformExpandImportPageViewModel _vm;

        public TransformExpandImportPage()
        {
            _vm = new TransformExpandImportPageViewModel();
            DataContext = _vm;

            InitializeComponent();
        }

        /// <summary>
        /// Marks the view model inactive and detaches it from the page's bindings.
        /// </summary>
        public void Dispose()
        {
            _vm.IsActive = false;
            DataContext = null;
        }
    }
}
