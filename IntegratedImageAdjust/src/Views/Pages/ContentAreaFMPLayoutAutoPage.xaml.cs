/*
 * Backs the automatic layout page. It creates its own view model, binds the page to it and
 * subscribes to its CloseRequest event, whose handler passes this page to a shared CloseWindow
 * utility.
 */
using System;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Controls;
using LorviZa.ViewModels;
using LorviZa.Utilities;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ContentAreaFMPLayoutAutoPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentAreaFMPLayoutAutoPage : Page
    {
        /* ビューモデルのインスタンス */
        private ContentAreaFMPLayoutAutoPageViewModel _vm;

        public ContentAreaFMPLayoutAutoPage()
        {
            _vm = new ContentAreaFMPLayoutAutoPageViewModel();
            // Set before InitializeComponent so the XAML bindings resolve against this view model
            // as soon as they are created.
            this.DataContext = _vm;
            InitializeComponent();

            _vm.CloseRequest += new System.EventHandler(viewModel_CloseRequest);
        }

        private void viewModel_CloseRequest(object? sender, System.EventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }
    }
}
