/*
 * Code-behind whose only logic creates a ContentAreaProjectorPropertiesPageViewModel and sets it
 * as DataContext before InitializeComponent, so the page's behaviour comes from XAML bindings to
 * that view model.
 */
using System.Windows;
using System.Windows.Controls;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.Utilities;
using IIAController.Controller;
using LorviZa.Models;
using LorviZa.ViewModels.Contents;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ContentAreaProjectorPropertiesPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentAreaProjectorPropertiesPage : Wpf.Ui.Controls.UiPage
    {
        ContentAreaProjectorPropertiesPageViewModel _vm;

        public ContentAreaProjectorPropertiesPage()
        {
            _vm = new ContentAreaProjectorPropertiesPageViewModel();

            this.DataContext = _vm;

            InitializeComponent();
        }
    }
}
