/*
 * Shows a dialog for adding a virtual FMP, backed by its own view model. The parentID constructor
 * passes the parent's ID to that view model. On load it sets the focus service's menu flag to
 * true. When the view model raises CloseRequest, it sets the flag to false before closing.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.ViewModels;
using System;
using System.Windows;
using System.Windows.Input; 

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// AddVirtualFMPPopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddVirtualFMPPopWindow : Window
    {
        private readonly AddVirtualFMPPopWindowViewModel _viewModel;
        public AddVirtualFMPPopWindow()
        {
            _viewModel = new AddVirtualFMPPopWindowViewModel();
            DataContext = _viewModel;
            InitializeComponent();
            this.Loaded += AddVirtualFMPPopWindow_Loaded;
            _viewModel.CloseRequest += viewModel_CloseRequest;
        }

        private void AddVirtualFMPPopWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService; windowsFocusService?.SetIsMenu(true);
        }

        /// <summary>
        /// Uses the _viewModel field directly; the chained parameterless constructor has already
        /// assigned it.
        /// </summary>
        public AddVirtualFMPPopWindow(string parentID) : this()
        {
            _viewModel.ParentID = parentID;
        }
        private void viewModel_CloseRequest(object? sender, EventArgs e)
        {
            // A null result from the cast skips the flag reset but still closes the window.
            var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService; windowsFocusService?.SetIsMenu(false);
            Close();
        }
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
