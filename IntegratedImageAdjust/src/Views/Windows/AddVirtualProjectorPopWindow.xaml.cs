/*
 * Shows a dialog for adding a virtual projector, backed by its own view model. The parentID
 * constructor passes the parent's ID to that view model. On load it sets the focus service's menu
 * flag to true. When the view model raises CloseRequest, it sets the flag to false before closing.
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
    /// AddVirtualProjectorPopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddVirtualProjectorPopWindow : Window
    {
        private readonly AddVirtualProjectorPopWindowViewModel _viewModel;
        public AddVirtualProjectorPopWindow()
        {
        	// InitializeComponent runs before the view model exists, so bindings resolve only once
        	// DataContext is assigned below.
        	InitializeComponent();
            _viewModel = new AddVirtualProjectorPopWindowViewModel();
            DataContext = _viewModel;
           _viewModel.CloseRequest += viewModel_CloseRequest;
           this.Loaded += AddVirtualProjectorPopWindow_Loaded;
        }

        private void AddVirtualProjectorPopWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService; windowsFocusService?.SetIsMenu(true);
        }

        /// <summary>
        /// Chains to the parameterless constructor, so DataContext already holds the view model the
        /// cast expects when ParentID is set.
        /// </summary>
        public AddVirtualProjectorPopWindow(string parentID) : this()
        {
            AddVirtualProjectorPopWindowViewModel viewModel = (AddVirtualProjectorPopWindowViewModel)this.DataContext!;
            viewModel.ParentID = parentID;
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
