/*
 * Shows a dialog for adding a virtual LED display, backed by its own view model. The parentID
 * constructor passes the parent's ID to that view model. On load it sets the focus service's menu
 * flag to true. When the view model raises CloseRequest, it sets the flag to false before closing.
 */
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.SingletonModel;
using LorviZa.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// AddVirtualLedDisplayPopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddVirtualLedDisplayPopWindow : Window
    {
        private readonly AddVirtualLedDisplayPopWindowViewModel _viewModel;
        public AddVirtualLedDisplayPopWindow()
        {
            // InitializeComponent runs before the view model exists, so bindings first see no
            // DataContext and resolve once it is assigned on the next lines.
            InitializeComponent();
            _viewModel = new AddVirtualLedDisplayPopWindowViewModel();
            DataContext = _viewModel;
            _viewModel.CloseRequest += viewModel_CloseRequest;
            this.Loaded += AddVirtualLedDisplayPopWindow_Loaded;
        }

        private void AddVirtualLedDisplayPopWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService; windowsFocusService?.SetIsMenu(true);
        }

        /// <summary>
        /// Chains to the parameterless constructor, so DataContext already holds the view model the
        /// cast expects when ParentID is set.
        /// </summary>
        public AddVirtualLedDisplayPopWindow(string parentID) : this()
        {
            AddVirtualLedDisplayPopWindowViewModel viewModel = (AddVirtualLedDisplayPopWindowViewModel)this.DataContext!;
            viewModel.ParentID = parentID;
        }
        private void viewModel_CloseRequest(object? sender, EventArgs e)
        {
            // A null result from the cast skips the flag reset but still closes the window.
            var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService; windowsFocusService?.SetIsMenu(false);
            this.Close();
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
