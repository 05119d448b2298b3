/*
 * Lets the user switch service mode and lens-transmittance use. On load the two check boxes are
 * filled while Isinit is set, so checking the service-mode box in code does not ask for a
 * password. A check by the user opens a password dialog and keeps the box checked only if that
 * dialog returns true. OK copies the boxes into CommonGlobal; cancel changes nothing.
 */
using LorviZa.Common;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using LorviZa.SingletonModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// ServiceModeMessage.xaml の相互作用ロジック
    /// </summary>
    public partial class ServiceModeMessage : Window
    {
        public ServiceModeMessage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// マウスクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Border_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 閉じるをクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// 確定をクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtOk_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as false.
            CommonGlobal.ServiceModeStatus = SMChecked.IsChecked.GetValueOrDefault();
            // Lens transmittance is used only in service mode; saving the settings then loads the
            // lens data (SaveAppSettings -> LoadProjectorLensTransmittance).
            CommonGlobal.ServiceUseTransmittance = CommonGlobal.ServiceModeStatus && UTChecked.IsChecked.GetValueOrDefault();
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// True only while Window_Loaded fills the check boxes, so SMChecked_Checked ignores that
        /// change made in code.
        /// </summary>
        private bool Isinit = false;
        private void SMChecked_Checked(object sender, RoutedEventArgs e)
        {
            if (Isinit) return;
            ServicePassWordMessage bes = new ServicePassWordMessage();
            // A new password window has no owner yet, so it gets the navigation window; it stays
            // on the focus service's except list only while it is shown.
            if (bes.Owner == null)
            {
                bes.Owner = App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>() as Window;
            }
            IWindowsFocusService windowsFocusService = App.GetService<IWindowsFocusService>();
            (windowsFocusService as WindowsFocusService)?.AddWindowToExceptList(bes);
            bool? openbp = bes.ShowDialog();
            if (openbp.HasValue && openbp.Value)
            {
                // Setting true on a box that is already checked raises no new Checked event, so
                // the handler is not re-entered.
                SMChecked.IsChecked = true;
            }
            else
            {
                SMChecked.IsChecked = false;
            }
            (windowsFocusService as WindowsFocusService)?.RemoveWindowFromExceptList(bes);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Isinit = true;
            SMChecked.IsChecked = GlobalSettingModeService.Instance.GlobalSettingModes.GeneralSettingDatas.ServiceModeStatus;
            // The transmittance box is read from CommonGlobal, while the service-mode box is read
            // from the stored settings.
            UTChecked.IsChecked = CommonGlobal.ServiceUseTransmittance;
            Isinit = false;
        }
    }
}
