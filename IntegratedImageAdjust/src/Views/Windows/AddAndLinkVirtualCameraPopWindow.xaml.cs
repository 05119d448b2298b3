/*
 * Shows a dialog for adding and linking a virtual camera, backed by its own view model. The
 * parentID constructor passes the parent's ID to that view model. On load it sets the focus
 * service's menu flag to true. When the view model raises CloseRequest, it sets the flag back to
 * false and then closes.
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
    /// AddAndLinkVirtualCameraPopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddAndLinkVirtualCameraPopWindow : Window
    {
        private readonly AddAndLinkVirtualCameraPopWindowViewModel _viewModel;
        public AddAndLinkVirtualCameraPopWindow()
        {
            _viewModel = new AddAndLinkVirtualCameraPopWindowViewModel();
            DataContext = _viewModel;
            InitializeComponent();
            _viewModel.CloseRequest += viewModel_CloseRequest;
        }
        /// <summary>
        /// The cast to WindowsFocusService gives null for any other IWindowsFocusService
        /// implementation, in which case the flag call is skipped.
        /// </summary>
        private void viewModel_CloseRequest(object? sender, EventArgs e)
        {
            var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService; windowsFocusService?.SetIsMenu(false);
            Close();
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so the view model and DataContext exist
        /// before ParentID is set.
        /// </summary>
        public AddAndLinkVirtualCameraPopWindow(string parentID) : this()
        {
            AddAndLinkVirtualCameraPopWindowViewModel viewModel = (AddAndLinkVirtualCameraPopWindowViewModel)this.DataContext!;
            viewModel.ParentID = parentID;
        }
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var windowsFocusService = App.GetService<IWindowsFocusService>() as WindowsFocusService; windowsFocusService?.SetIsMenu(true);
        }
    }
}
