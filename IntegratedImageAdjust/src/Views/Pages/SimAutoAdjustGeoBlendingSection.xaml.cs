/*
 * Code-behind for a geometry-blending page that links its view model to a floating cursor window
 * taken from the app's services. The constructor reads the device id shown by the right floating
 * window view model, uses it to load the matching outline object from the master data, and
 * resolves the cursor window. Guide selections are forwarded to that window, unloading the page
 * sends a message to hide the cursor panel, and clicking a reliability result equal to the
 * localized "Fair" text raises an out-of-area warning.
 */
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.Views.Pages.Contents;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IIAController.Controller;
using GarvoLio.Data;
using Wpf.Ui.Controls;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;

namespace LorviZa.Views.Pages
{
    public partial class SimAutoAdjustGeoBlendingSection : UiPage
    {        
        SimAutoAdjustGeoBlendingSectionViewModel _viewModel;
        /// <summary>
        /// Stays null when the view model service is missing or the device id is empty.
        /// </summary>
        ContentsOutlineSimObject _contentOulineSimObj = null!;
        /// <summary>
        /// Stays null if the view model service is not resolved, which disables guide display.
        /// </summary>
        private SimContentsCursorFloatingWindow? simContentsCursorFloatingWin = null;        
        private bool cursorPanelFirstEnter = true;
        public SimAutoAdjustGeoBlendingSection()
        {
            _viewModel = new SimAutoAdjustGeoBlendingSectionViewModel();
            this.DataContext = _viewModel;
            this.InitializeComponent();
            var inst = LorviZa.IntegratedImageAdjust.App.GetService<LorviZa.ViewModels.RightFloatingWindowViewModel>();
            var deviceId = string.Empty;
            if (inst != null)
            {
                deviceId = inst.ShowDeviceId;
                if (!string.IsNullOrEmpty(deviceId))
                {
                    // The direct cast throws if the stored object is of a different type.
                    _contentOulineSimObj = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(deviceId);
                }
                simContentsCursorFloatingWin = LorviZa.IntegratedImageAdjust.App.GetService<SimContentsCursorFloatingWindow>();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens the margin settings as a modal dialog through the shared helper.
            var marginWindow = new MarginSetting();
            PopWindowHelper.ShowDialogWindow(marginWindow);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            //disabled ContentsCursorPanel
            WeakReferenceMessenger.Default.Send("false", MessageToken.SimContentsCursorFloatingWinShow);
        }
        #region Auto Guide
        /// <summary>
        /// AutoGuide combo box selection change event handler
        /// </summary>
        private void CbxShowGuide_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowGuideLine();
        }
        /// <summary>
        /// Method to display Guide line.
        /// </summary>
        private void ShowGuideLine()
        {
            // Does nothing until guides are enabled and the cursor window exists. When active, it
            // passes the same guide type to both the guide-line call and the guide call.
            if (_viewModel.IsShowGuideEnable && simContentsCursorFloatingWin != null)
            {
                simContentsCursorFloatingWin.ShowGuideLine(_viewModel.ShowGuideType);
                simContentsCursorFloatingWin.ShowGuide(_viewModel.ShowGuideType);
            }
        }
        #endregion 
        #region Show Hide Reliability Info Message
        private void ResultTextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var relTextBlock = sender as TextBlock;
            // The comparison uses the localized text, so it matches whatever the current language
            // renders for that key.
            if (relTextBlock != null && relTextBlock.Text.Equals(LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair")))
            {
                // Show message box for Outside of Scope
                MessageBoxWindow.ShowWarningDialog(null, "WM_O_GB_OutOfArea_Title", "WM_O_GB_OutOfArea_Content", "", "");
            }
        }
        #endregion
    }
}
