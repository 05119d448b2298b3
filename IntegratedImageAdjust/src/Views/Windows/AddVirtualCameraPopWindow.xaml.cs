/*
 * Shows a dialog for adding a virtual camera, backed by its own view model. The parentID
 * constructor passes the parent's ID to that view model. Once loaded, it sets the focus service's
 * menu flag to true. When the view model raises CloseRequest, it sets the flag to false and then
 * closes.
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
    /// AddVirtualCameraPopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddVirtualCameraPopWindow : Window
    {
        private readonly AddVirtualCameraPopWindowViewModel _viewModel;
        public AddVirtualCameraPopWindow()
        {
            _viewModel = new AddVirtualCameraPopWindowViewModel();
            DataContext = _viewModel;
            InitializeComponent();
            // The menu flag is raised only when the window has loaded, not at construction.
            this.Loaded += AddVirtualCameraPopWindow_Loaded;
            _viewModel.CloseRequest += viewModel_CloseRequest; 
        }

        private void AddVirtualCameraPopWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService; windowsFocusService?.SetIsMenu(true);
        }

        private void viewModel_CloseRequest(object? sender, EventArgs e)
        {
            // A null result from the cast skips the flag reset but still closes the window.
            var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService; windowsFocusService?.SetIsMenu(false);
            Close();
        }

        /// <summary>
        /// Runs after the parameterless constructor, so DataContext already holds the view model
        /// the cast expects.
        /// </summary>
        public AddVirtualCameraPopWindow(string parentID) : this()
        {
            AddVirtualCameraPopWindowViewModel viewModel = (AddVirtualCameraPopWindowViewModel)this.DataContext!;
            viewModel.ParentID = parentID;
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
