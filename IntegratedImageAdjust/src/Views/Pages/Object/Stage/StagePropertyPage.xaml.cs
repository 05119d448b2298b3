/*
 * Code-behind for the stage property page. It switches the height NumberBox between two modes
 * based on the view model's IsOutdoor flag. When IsOutdoor is true, the box is unbound and shows a
 * fixed 500. Otherwise it is bound TwoWay to Height. The same rule is applied after load() on page
 * load and whenever a radio button is checked.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using LorviZa.ViewModels.Pages.Object.Stage;
using Wpf.Ui.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Stage
{
    /// <summary>
    /// StagePropertyPage.xaml の相互作用ロジック
    /// </summary>
    public partial class StagePropertyPage : BasePage, IDisposable
    {
        private StagePropertyPageViewModel _vm;

        public StagePropertyPage()
        {
            _vm = new StagePropertyPageViewModel();
            DataContext = _vm;
            InitializeComponent();
            Unloaded += StagePropertyPage_Unloaded;
        }

        private void StagePropertyPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        public void Dispose()
        {
            _vm.IsActive = false;
            DataContext = null;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can be raised while InitializeComponent is still building the tree, before
            // StageHight is assigned; such calls do nothing at all, including the view model
            // notification.
            if (StageHight != null) {
                if (_vm.IsOutdoor)
                {
                    // The binding is cleared before 500 is written. If it were still bound TwoWay,
                    // that write would flow back into the view model's Height.
                    BindingOperations.ClearBinding(StageHight, Wpf.Ui.Controls.NumberBox.ValueProperty);
                    StageHight.Value = 500;

                }
                else {
                    StageHight.SetBinding(Wpf.Ui.Controls.NumberBox.ValueProperty, new Binding("Height") { Mode = BindingMode.TwoWay });
                }
                // The binding above is chosen from IsOutdoor as it stands before the view model
                // sees which radio button was checked.
                _vm.RadioButtonChecked(sender);
            }
        }

        private void UiPage_Loaded(object sender, RoutedEventArgs e)
        {
            // load() runs first so that IsOutdoor reflects the loaded state before the height box
            // mode is chosen.
            _vm.load();
            if (_vm.IsOutdoor)
            {
                BindingOperations.ClearBinding(StageHight, Wpf.Ui.Controls.NumberBox.ValueProperty);
                StageHight.Value = 500;

            }
            else
            {
                StageHight.SetBinding(Wpf.Ui.Controls.NumberBox.ValueProperty, new Binding("Height") { Mode = BindingMode.TwoWay });
            }
        }
    }
}
