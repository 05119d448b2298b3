/*
 * Drives a projector colour-temperature settings page whose choices and values live in
 * ProjectorPictureViewModel. Init fits the mode combo box to the display device by removing some
 * items, hiding others and showing user-given names. It then refreshes the mode and enables
 * renaming only for the two user modes. The page reruns Init when a project-import-finished
 * message arrives or Reload is clicked. It unregisters that message and disposes the view model
 * when unloaded.
 */
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Projector
{
    /// <summary>
    /// ProjectorPicture.xaml 的交互逻辑
    /// </summary>
    public partial class ProjectorPicture : UiPage
    {
        private ProjectorPictureViewModel _vm;

        public ProjectorPicture()
        {
            // The DataContext is assigned before InitializeComponent, so the XAML bindings resolve
            // against this view model as soon as they are created.
            _vm = new ProjectorPictureViewModel();
            DataContext = _vm;
            InitializeComponent();
            Init();
            Loaded += ProjectorPicture_Loaded;
            Unloaded += ProjectorPicture_Unloaded;
        }

        private void ProjectorPicture_Loaded(object sender, RoutedEventArgs e)
        {
            //接收导入完毕消息
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ImportPrjEnd, (o, p) =>
            {
                RefreshPage();
            });
        }

        private void RefreshPage()
        {
            _vm.UpdateItemName();
            Init();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            // Items.Remove takes an item out of the list, whereas Collapsed keeps it in place.
            // Only the removal shifts the indexes that cbxTemperatureMode_SelectionChanged
            // switches on.
            if (_vm.DisplayDevice == (int)DisplayDevice.AWXGA || _vm.DisplayDevice == (int)DisplayDevice.AWUXGA)
            {
                cbxTemperatureMode.Items.Remove(this.userItem);
                // In DICOM picture mode the default entry is hidden on these devices.
                if ("DICOM".Equals(this._vm.PictureMode))
                {
                    defaultItem.Visibility = Visibility.Collapsed;
                }
                highItem.Visibility = Visibility.Collapsed;
                lowItem.Visibility = Visibility.Collapsed;

                if (!string.IsNullOrEmpty(this._vm.User1TempName))
                {
                    user1Item.Content = this._vm.User1TempName;
                }

                if (!string.IsNullOrEmpty(this._vm.User2TempName))
                {
                    user2Item.Content = this._vm.User2TempName;
                }
            }
            else if (_vm.DisplayDevice == (int)DisplayDevice.DZF700)
            {
                cbxTemperatureMode.Items.Remove(this.user1Item);
                if ("DICOM".Equals(this._vm.PictureMode))
                {
                    defaultItem.Visibility = Visibility.Collapsed;
                }
                user2Item.Visibility = Visibility.Collapsed;
                customItem.Visibility = Visibility.Collapsed;

                if (!string.IsNullOrEmpty(this._vm.User1TempName))
                {
                    userItem.Content = this._vm.User1TempName;
                }
            }

            // The mode setting is refreshed before CurMode is read, so the rename button follows
            // the refreshed mode.
            this._vm.UpdateModeSetting();
            if (this._vm.CurMode == ColorTemperatureMode.USER1 || this._vm.CurMode == ColorTemperatureMode.USER2)
            {
                this.renameBtn.IsEnabled = true;
            }
            else
            {
                this.renameBtn.IsEnabled = false;
            }
        }

        private void ProjectorPicture_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ImportPrjEnd);
            this._vm.Dispose();
        }

        private void cbxTemperatureMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cases follow the items' original XAML order. Any other index, such as -1 when
            // nothing is selected, leaves the grids and button unchanged.
            switch (this.cbxTemperatureMode.SelectedIndex)
            {
                case 0: // default
                case 4: // high
                case 5: // low
                    this.UserSettingGrid.Visibility = Visibility.Collapsed;
                    this.CustomSettingGrid.Visibility = Visibility.Collapsed;
                    this.renameBtn.IsEnabled = false;
                    break;
                case 1: // user1
                case 2: // user2
                    this.UserSettingGrid.Visibility = Visibility.Visible;
                    this.CustomSettingGrid.Visibility = Visibility.Collapsed;
                    this.renameBtn.IsEnabled = true;
                    break;
                case 3: // custom
                    this.UserSettingGrid.Visibility = Visibility.Collapsed;
                    this.CustomSettingGrid.Visibility = Visibility.Visible;
                    this.renameBtn.IsEnabled = false;
                    break;
            }
        }

        private void renameBtn_Click(object sender, RoutedEventArgs e)
        {
            var name = string.Empty;
            if (this.cbxTemperatureMode.SelectedItem != null)
            {
                ComboBoxItem? item = this.cbxTemperatureMode.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    name = item.Content?.ToString();

                    // The dialog limits the name to 15 characters made of ASCII letters, digits,
                    // dots and hyphens.
                    int maxLength = 15;

                    RenameWindow rw = new RenameWindow(null, LanguageUtils.GetLanguageText("O_PJ_Color_Pic_ColorTemp_Rename"), LanguageUtils.GetLanguageText("O_PJ_Color_Pic_ColorTemp_Name"), LanguageUtils.GetLanguageText("GL_Save"), LanguageUtils.GetLanguageText("GL_Close"), maxLength, false);
                    rw.newName = name;
                    rw.CustomPattern = "^[a-zA-Z0-9.-]+$";
                    // With no owner set, the dialog is owned by the navigation window from the
                    // service container.
                    if (rw.Owner == null)
                    {
                        Window? win = (Window?)App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();
                        rw.Owner = win;
                    }
                    bool? result = rw.ShowDialog();
                    if (result.HasValue && result.Value && !string.IsNullOrEmpty(rw.newName))
                    {
                        // The name is saved under the view model's current mode rather than the
                        // selected item. The item's label changes only when SetUserTempName
                        // reports success.
                        if (this._vm.CurMode == ColorTemperatureMode.USER1 || this._vm.CurMode == ColorTemperatureMode.USER2)
                        {
                            if (this._vm.SetUserTempName(this._vm.CurMode, rw.newName))
                            {
                                item.Content = rw.newName;
                            }
                        }
                    }
                }
            }
            e.Handled = true;
        }

        private void CustomValueSlider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // DragStarted and DragCompleted bracket each slider drag, so the view model can tell a
            // drag in progress from its end.
            this._vm.DragStarted();
            e.Handled = true;
        }

        private void CustomValueSlider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            this._vm.DragCompleted();
            e.Handled = true;
        }

        private void ButtonReload_Click(object sender, RoutedEventArgs e)
        {
            // Re-reads the item names before rerunning Init, so the renamed labels are shown.
            RefreshPage();
        }
    }
}
