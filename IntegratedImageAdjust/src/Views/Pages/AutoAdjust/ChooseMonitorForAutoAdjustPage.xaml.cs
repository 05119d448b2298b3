using System;
using System.Windows;

namespace LorviZa.Views.Pages.AutoAdjust
{
    /// <summary>
    /// Opened by StartAutoAdjust once per projector device: the user chooses the layout type the
    /// auto adjust uses for that device (0 normal, 1 360, 2 one by one); confirming reports the choice
    /// and calls back, which ends that device's wait.
    /// </summary>
    public partial class ChooseMonitorForAutoAdjustPage : Wpf.Ui.Controls.UiPage
    {
        private readonly Action<int> _updateLayoutType;

        private readonly Action _callback;

        private LorviZa.ViewModels.ContentAreaProjectorAutoAdjustViewModel _viewModel;

        /// <summary>
        /// View model of the auto adjust page; its mode flags enable the choices.
        /// </summary>
        public LorviZa.ViewModels.ContentAreaProjectorAutoAdjustViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
            }
        }

        public ChooseMonitorForAutoAdjustPage(string deviceId, Action<int> updateLayoutType, Action callback)
        {
            _updateLayoutType = updateLayoutType;
            _callback = callback;
            InitializeComponent();
            DeviceIdText.Text = deviceId;
        }

        /// <summary>
        /// Checks the layout type the view model holds now.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            switch (_viewModel?.LayoutType)
            {
                case 1:
                    rBtn360.IsChecked = true;
                    break;
                case 2:
                    rBtn1by1.IsChecked = true;
                    break;
                default:
                    rBtnNormal.IsChecked = true;
                    break;
            }
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            int choice = rBtn360.IsChecked == true ? 1 : rBtn1by1.IsChecked == true ? 2 : 0;
            _updateLayoutType(choice);
            _callback();
        }
    }
}
