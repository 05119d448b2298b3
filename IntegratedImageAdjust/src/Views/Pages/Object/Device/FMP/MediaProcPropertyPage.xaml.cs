using LorviZa.ViewModels.Pages.Object.Device.FMP;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device.FMP
{
    /// <summary>
    /// MediaProcPropertyPage.xaml の相互作用ロジック
    /// </summary>
    public partial class MediaProcPropertyPage : UiPage, IDisposable
    {
        private MediaProcPropertyPageViewModel _vm;
        public MediaProcPropertyPage()
        {
            this._vm = new MediaProcPropertyPageViewModel();
            this.DataContext = this._vm;
            InitializeComponent();
        }

        public void Dispose()
        {
            _vm.IsActive = false;
            this.DataContext = null;
        }

        /// <summary>
        /// This one flag is shared by every ComboBox on the page through the style. It tracks
        /// whether any drop-down is currently open.
        /// </summary>
        private bool isDropDownOpen = false;
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            isDropDownOpen = true;
        }

        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            isDropDownOpen = false;
        }

        /// <summary>
        /// While closed, the combo box swallows wheel input, so scrolling the page does not change
        /// the camera selection.
        /// </summary>
        private void cmbCamera_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!isDropDownOpen)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// This handles both key-down and key-up, so a closed combo box ignores all keys, including
        /// the ones that would open it.
        /// </summary>
        private void cmbCamera_PreviewKeyBoard(object sender, KeyboardEventArgs e)
        {
            if (!isDropDownOpen)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// The model, mode and resolution lists run the view model command in their Tag only for a
        /// choice made in an open drop-down (the ones it sets in turn included), so the values that
        /// LoadedCommand shows do not rebuild the outputs.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isDropDownOpen && ((FrameworkElement)sender).Tag is ICommand command)
            {
                command.Execute(null);
            }
        }

        /// <summary>
        /// A projector chosen in an output's drop-down is linked to that output.
        /// </summary>
        private void Device_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isDropDownOpen && sender is ComboBox { DataContext: FmpOutputItem output } comboBox)
            {
                _vm.FmpOutput = output;
                _vm.LinkedToDevice(comboBox.SelectedItem);
            }
        }
    }
}
