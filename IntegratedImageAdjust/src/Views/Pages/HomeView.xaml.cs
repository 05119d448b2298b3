/*
 * Code-behind for the home page. It binds a HomeViewViewModel, lets the user remove an entry from
 * the shared recently-opened list through a context menu, and loads the cloud project list on load
 * and after a successful login. Removal takes two events in order: ContextMenuOpening records the
 * item under the menu, then the menu item click removes that item from GlobalRecentlyOpenedService
 * and saves the list as JSON. All cloud work is skipped while VssCloudInfo.Instance.IsHide is set.
 */
using LorviZa.Controls;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.Views.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// HomeView.xaml 的互動邏輯
    /// </summary>
    public partial class HomeView
    {
        public HomeView()
        {
            // DataContext is assigned before InitializeComponent, so XAML bindings see the view
            // model as soon as they are created.
            DataContext = new HomeViewViewModel();
            InitializeComponent();
        }

        #region RecentlyOpened menu
        /// <summary>
        /// Written by RecentlyOpenedFileItem_ContextMenuOpening and read by RecentlyMenuItem_Click.
        /// It becomes null when the sender's DataContext is not a RecentlyOpenedFileItemMode.
        /// </summary>
        private RecentlyOpenedFileItemMode _openMenuSelectedItem;

        private void RecentlyMenuItem_Click(object sender, RoutedEventArgs e)
        {
            ObservableCollection<Controls.RecentlyOpenedFileItemMode> recentlyList = GlobalRecentlyOpenedService.Instance.RecentlyOpenedFileItems;
            recentlyList?.Remove(_openMenuSelectedItem);

            // The list is saved even when nothing was removed, so the file is rewritten from the
            // current list.
            Utilities.Utilities.SaveRecentlyOpenedJson();
        }

        private void RecentlyOpenedFileItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var item = sender as RecentlyOpenedFileItem;
            try
            {
                // A sender that is not a RecentlyOpenedFileItem is logged and the stored item is
                // left unchanged. A later click then acts on whatever entry was recorded before.
                if (item is null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("textBox is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }

            _openMenuSelectedItem = item.DataContext as RecentlyOpenedFileItemMode;
        }
        #endregion ///RecentlyOpened menu

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var cloudFileList = new List<VssProjectInfo>();
            CloudHelper cloudHelper = new();
            if (!VssCloudInfo.Instance.IsHide)
            {
                ProgressBarWindow.ShowDialog(null
                    , () =>
                    {
                        cloudFileList = cloudHelper.GetFilesList();
                        var cloudInfo = cloudHelper.GetVssCloudInfo();
                        CloudHelper.FillVssCloudInfo(VssCloudInfo.Instance, cloudInfo);
                    });               
                // This runs after ShowDialog returns. If the callback never assigned
                // cloudFileList, the empty list created above is passed on.
                CloudHelper.FillCloudFile(cloudFileList, GlobalCloudFileService.CloudFileItems);
            }
        }

        /// <summary>
        /// Cloud login; once it succeeds, the cloud list is fetched again as at load. Without the
        /// cloud licence (IsHide, set by LicenseUtility) there is no cloud, as at load.
        /// </summary>
        private void CustomBtn_Click(object sender, RoutedEventArgs e)
        {
            if (VssCloudInfo.Instance.IsHide) { return; }
            if (new LoginWindow(Window.GetWindow(this)).ShowDialog() == true)
            {
                VssCloudInfo.Instance.IsLoggedIn = true;
                Window_Loaded(sender, e);
            }
        }
    }
}
