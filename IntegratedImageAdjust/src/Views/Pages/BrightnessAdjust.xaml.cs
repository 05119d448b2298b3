/*
 * Hosts the projector brightness controls and binds them to a ProjecotrBrightnessAdjustViewModel
 * that it creates itself. The view model's light mode is reloaded on load, on the reload button,
 * and on each ImportPrjEnd message while the control is loaded. Releasing the max light level or
 * light output control sets the matching flag and runs the fetch inside
 * ProgressBarWindow.ShowDialog.
 */
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Messaging.Messages;
using Newtonsoft.Json.Linq;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Projector;
using LorviZa.Views.Windows;
using System.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages
{
    public partial class BrightnessAdjust : System.Windows.Controls.UserControl
    {
        public ProjecotrBrightnessAdjustViewModel _vm;


        public BrightnessAdjust()
        {
            _vm = new ProjecotrBrightnessAdjustViewModel();
            this.InitializeComponent();
            DataContext = _vm;
            this.Loaded += BrightnessAdjust_Loaded;
            this.Unloaded += BrightnessAdjust_Unloaded;
        }

        private void BrightnessAdjust_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the registration in Loaded. Without it, a later Loaded would register the
            // same token for this recipient a second time, which the messenger rejects.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
        }

        private void BrightnessAdjust_Loaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportPrjEnd, (o, p) => {
                RefreshPage();
            });
            // The page opens on the projector's current brightness settings.
            RefreshPage();
        }

        private void RefreshPage()
        {
            _vm.ReLightMode();
        }

        private void maxLightlevel_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The flag is cleared on mouse down and set on release just before the fetch starts,
            // so it is true only once a press has completed.
            _vm._isGetLightLevel = true;
            ProgressBarWindow.ShowDialog(() => _vm.GetMaxLightLevel());
        }

        private void lightOutput_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _vm._isGetLightOutput = true;
            ProgressBarWindow.ShowDialog(() => _vm.GetLightOutput());
        }

        private void maxLightlevel_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _vm._isGetLightLevel = false;
        }

        private void lightOutput_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _vm._isGetLightOutput = false;
        }

        private void ButtonReload_Click(object sender, RoutedEventArgs e)
        {
            RefreshPage();
        }
    }
}
