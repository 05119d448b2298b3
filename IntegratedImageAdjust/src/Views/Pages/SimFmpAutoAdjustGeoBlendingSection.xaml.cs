/*
 * Code-behind for a WPF page that works with a cursor floating window taken from the app's service
 * container. The constructor reads the device id shown by the right floating window's view model,
 * looks up the matching object in the master data manager and passes the id to the floating
 * window. It then creates the view model and sets it as DataContext. Loading the page links the
 * window's cursor refresh back to the view model and sends a "true" show message; unloading sends
 * "false". Changing the guide selection clears the cursors before the window draws the guide.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// SimFmpAutoAdjustGeoBlendingSection.xaml 的交互逻辑
    /// </summary>
    public partial class SimFmpAutoAdjustGeoBlendingSection : Wpf.Ui.Controls.UiPage
    {
        private SimFmpAutoAdjustGeoBlendingSectionViewModel? _viewModel;
        private ContentsOutlineSimObject _contentOulineSimObj;
        private SimFmpContentsCursorFloatingWindow simFmpContentsCursorFloatingWin = null;
        private bool simFmpFloatingWinFirstEnter = true;

        public SimFmpAutoAdjustGeoBlendingSection()
        {
            simFmpContentsCursorFloatingWin = App.GetService<SimFmpContentsCursorFloatingWindow>();
            var rightFloatingViewModel = App.GetService<RightFloatingWindowViewModel>();
            string curId = string.Empty;
            // With no view model or an empty id, the object lookup and the window id step are both
            // skipped and the page still builds.
            if (rightFloatingViewModel is not null)
            {
                curId = rightFloatingViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(curId))
                {
                    _contentOulineSimObj = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(curId);
                    if (simFmpContentsCursorFloatingWin is not null && simFmpFloatingWinFirstEnter)
                    {
                        simFmpContentsCursorFloatingWin.SetObjectId(curId);
                        simFmpFloatingWinFirstEnter = false;
                    }
                }
            }

            // The view model is assigned to DataContext before InitializeComponent, so XAML
            // bindings resolve against it from the start.
            _viewModel = new SimFmpAutoAdjustGeoBlendingSectionViewModel();
            this.DataContext = _viewModel;
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PopWindowHelper.ShowDialogWindow(new MarginSetting());
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            WeakReferenceMessenger.Default.Send("false", MessageToken.SimFmpContentsCursorFloatingWinShow);
        }

        private void CbxShowGuide_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowGuideLine();
        }

        private void ShowGuideLine()
        {
            // Nothing happens while guides are disabled; the null-forgiving operator relies on the
            // constructor having set the view model.
            if (_viewModel!.IsShowGuideEnable)
            {
                if (simFmpContentsCursorFloatingWin is not null)
                {
                    // Cursor processing is stopped and all cursors cleared first, then the guide
                    // line and guide are drawn with the same guide type.
                    FmpCursorTaskProcessor.StopProcessing();
                    FmpCursorTaskProcessor.ClearAllCursor();

                    simFmpContentsCursorFloatingWin.ShowGuideLine(_viewModel.ShowGuideType);
                    simFmpContentsCursorFloatingWin.ShowGuide(_viewModel.ShowGuideType);
                }
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // This local resolves the window again from the service container and hides the field
            // of the same name.
            var simFmpContentsCursorFloatingWin = App.GetService<SimFmpContentsCursorFloatingWindow>();
            if (simFmpContentsCursorFloatingWin is not null)
            {
                // Gives the window a callback so it can ask this page's view model to restore the
                // most recent cursor.
                simFmpContentsCursorFloatingWin.RefreshCursor = new Action(RestoreRecentlyCursor);
                simFmpContentsCursorFloatingWin.InitCameraCursorPoint();
                simFmpContentsCursorFloatingWin.Focus();
            }
            WeakReferenceMessenger.Default.Send("true", MessageToken.SimFmpContentsCursorFloatingWinShow);
        }

        private void RestoreRecentlyCursor()
        {
            _viewModel!.RestoreRecentlyCursor();
        }

        // 处理 ComboBox 的 SelectionChanged 事件
        private void TargetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;

            // 获取当前选中的选项对象
            if (comboBox.SelectedIndex >= 0)
            {
                // Sets SelectedValue to the TargetList item at the same index, so index 2 yields
                // TargetList[2]; an index of -1 (no selection) is skipped.
                comboBox.SelectedValue = _viewModel!.TargetList[comboBox.SelectedIndex];
            }
        }
    }
}
