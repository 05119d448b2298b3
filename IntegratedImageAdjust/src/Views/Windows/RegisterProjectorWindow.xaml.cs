/*
 * Creates its own registration view model, uses it as the DataContext and subscribes to
 * SearchIsEnabledChanged so the search button state is recomputed whenever a source option is
 * switched on. The state is also computed once at construction.
 */
using System.Windows;
using LorviZa.ViewModels;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// RegisterProjectorWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RegisterProjectorWindow : Window
    {
        private readonly RegisterProjectorViewModel _viewModel;

        public RegisterProjectorWindow()
        {
            InitializeComponent();
            RegisterProjectorViewModel viewModel = new RegisterProjectorViewModel();
            _viewModel = viewModel;
            this.DataContext = viewModel;
            viewModel.SearchIsEnabledChanged += ActionRadioButton;
            RefreshSearchButtonStatus();
        }
        private void ActionRadioButton()
        {
            RefreshSearchButtonStatus();
        }
        private void RefreshSearchButtonStatus()
        {
            // Range mode needs a port, a user id, a start address and a password.
            if (_viewModel.IsFromIpRange)
            {
                _viewModel.IsSearchEnabled = true;
                if (string.IsNullOrEmpty(_viewModel.Port.ToString())
                    || string.IsNullOrEmpty(_viewModel.UserId)
                    || string.IsNullOrEmpty(_viewModel.StartIp)
                    || string.IsNullOrEmpty(_viewModel.Password)
                    )
                {
                    _viewModel.IsSearchEnabled = false;
                }
            }
            else if (_viewModel.IsFromFile)
            {
                _viewModel.IsSearchEnabled = true;
                // File mode needs a chosen file.
                if (string.IsNullOrEmpty(_viewModel.SelectedFilePath))
                {
                    _viewModel.IsSearchEnabled = false;
                }
            }
            else
            {
                // The network source has no required inputs.
                _viewModel.IsSearchEnabled = true;
            }
        }
    }
}
