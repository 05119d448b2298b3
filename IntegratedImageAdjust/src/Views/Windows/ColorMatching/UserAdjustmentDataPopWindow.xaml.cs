/*
 * Lets the user choose a user data entry from cbxTemperatureMode, rename it, or open
 * LoadUserAdjustmentDataPopWindow for it. The constructor builds the view model from the project
 * id, stores the color model on it and makes it the data context. On Loaded, the view model
 * refreshes its item names, Init copies them onto the combo box items, and the focus service
 * enters menu mode. Both closes this class performs leave menu mode. A view-model close request
 * gives DialogResult false, and a confirmed load gives true.
 */
using System;
using GarvoLio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorviZa.Utilities;
using LorviZa.ViewModels.ColorMatching;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorviZa.Views.Windows.ColorMatching
{
    public partial class UserAdjustmentDataPopWindow : Window
    {
        private UserAdjustmentDataPopWindowViewModel _viewModel;

        public UserAdjustmentDataPopWindow(int _colorModel ,string PjId)
        {
            _viewModel = new UserAdjustmentDataPopWindowViewModel(PjId);
            _viewModel.ColorModel = _colorModel;
            this.DataContext = _viewModel;
            InitializeComponent();
            this.Loaded += AddVirtualFMPPopWindow_Loaded;
            _viewModel.CloseRequest += viewModel_CloseRequest;
        }
        private void AddVirtualFMPPopWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Must run before Init, because Init reads the User1TempName to User3TempName values
            // that this call refreshes.
            _viewModel.UpdateItemName();
            Init();
            (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(true);
        }

        /// <summary>
        /// An empty or null name leaves that combo box item with the content it was given in XAML.
        /// </summary>
        private void Init()
        {
            if (!string.IsNullOrEmpty(_viewModel.User1TempName))
            {
                user1Item.Content = _viewModel.User1TempName;
            }
            if (!string.IsNullOrEmpty(_viewModel.User2TempName))
            {
                user2Item.Content = _viewModel.User2TempName;
            }
            if (!string.IsNullOrEmpty(_viewModel.User3TempName))
            {
                user3Item.Content = _viewModel.User3TempName;
            }
        }
        private void viewModel_CloseRequest(object sender, EventArgs e)
        {
            this.DialogResult = false;
            (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(false);
            this.Close();
        }
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        /// <summary>
        /// Opens a rename dialog prefilled with the selected item's text and applies the new name
        /// only if the dialog returns true with a non-empty name. The label changes only when
        /// SetUserAdjustmentDataName reports success.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string newname = string.Empty;
            if (cbxTemperatureMode.SelectedItem != null)
            {
                var _userDataName = cbxTemperatureMode.SelectedItem as ComboBoxItem;
                if (_userDataName != null)
                {
                    newname = (_userDataName.Content)?.ToString();
                    int maxLength = 15;
                    RenameWindow _renameWindow = new RenameWindow(null, LanguageUtils.GetLanguageText("O_PJ_Color_Pic_ColorTemp_Rename"), LanguageUtils.GetLanguageText("O_PJ_Color_Pic_ColorTemp_Name"), LanguageUtils.GetLanguageText("GL_Save"), LanguageUtils.GetLanguageText("GL_Close"), maxLength, false);
                    _renameWindow.newName = newname;
                    // Accepts one or more ASCII letters, digits, dots or hyphens, so spaces and
                    // other symbols are rejected.
                    _renameWindow.CustomPattern = "^[a-zA-Z0-9.-]+$";
                    // The window was created with a null first argument, so the navigation window
                    // is used as its owner when none is set.
                    if (_renameWindow.Owner == null)
                    {
                        var window = (Window)App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>();
                        _renameWindow.Owner = window;
                    }
                    var dlgRes = _renameWindow.ShowDialog();
                    if (dlgRes.HasValue && dlgRes.Value && !string.IsNullOrEmpty(_renameWindow.newName))
                    {
                        // SelectUserDataIndex is cast directly to the enum, so the combo box order
                        // must match the enum's values.
                        if (_viewModel.SetUserAdjustmentDataName((ColorUserAdjustmentDataMode)_viewModel.SelectUserDataIndex, _renameWindow.newName))
                        {
                            _userDataName.Content = _renameWindow.newName;
                        }
                    }
                }
            }
            // Marks the click as handled so the routed event does not travel further up the
            // element tree.
            e.Handled = true;
        }
        /// <summary>
        /// Refuses to open the load dialog when the view model reports no stored data, and shows an
        /// error box instead. Otherwise it opens the load dialog for the selected entry. If that
        /// dialog returns true, this window also closes with true. A false or null result keeps
        /// this window open.
        /// </summary>
        private void LoadDialog_Click(object sender, RoutedEventArgs e)
        {
            if (cbxTemperatureMode.SelectedItem != null)
            {
                var _userDataName = cbxTemperatureMode.SelectedItem as ComboBoxItem;
                if (_userDataName != null)
                {
                    var UserName = _userDataName.Content?.ToString();
                    // This check runs before the name is tested for null, so the error box appears
                    // whenever no data exists.
                    if (!_viewModel.IsUserAdjustmentContainsData())
                    {
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, LanguageUtils.GetLanguageText("O_PJ_Color_CM_UserAdjustData_NoDataTitle"), LanguageUtils.GetLanguageText("O_PJ_Color_CM_UserAdjustData_NoDataMsg"), "", "");
                        return;
                    }
                    if (UserName != null)
                    {
                        var dlgRes = new LoadUserAdjustmentDataPopWindow(_viewModel.ColorModel,UserName, _viewModel.PjObjId,_viewModel.SelectUserDataIndex).ShowDialog();
                        if (dlgRes.HasValue)
                        {
                            if (dlgRes.Value == true)
                            {
                                this.DialogResult = true;
                                (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(false);
                                this.Close();
                            }
                        }
                    }
                }
            }
        }
    }
}
