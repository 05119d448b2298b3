/*
 * Code-behind for the device right panel: each construction shows a new ContentsRootPanel in the
 * GeomtryPage service and then binds a new view model. Navigation requests from the view model are
 * sent to FmpDeviceNavigation on the UI thread. A back-navigation click that targets the "Manual
 * Adjust" page is intercepted when the projector layout is incomplete.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Common;
using Wpf.Ui.Controls.Interfaces;

namespace LorviZa.Views.Pages.Contents
{   /// <summary>
    /// User Controlデバイス右PageControl
    /// </summary>
    public partial class ContentsDeviceRightPanel : Page
    {
        public bool AutoAdjustEnable { get; set; }

        /// <summary>
        /// User Controlデバイス右PageControl
        /// </summary>
        public ContentsDeviceRightPanelViewModel ViewModel { get; set; }
        public ContentsDeviceRightPanel()
        {
            // Runs before InitializeComponent and builds a new panel on every construction.
            loadContentsRootPage();
            InitializeComponent();

            ViewModel = new ContentsDeviceRightPanelViewModel();
            ViewModel.NavigationPage += NavigationPage;

            DataContext = ViewModel;
        }

        private void loadContentsRootPage()
        {
            var geometryPage = App.GetService<GeomtryPage>();
            if (geometryPage != null)
            {
                var contentsRootPanel = new ContentsRootPanel();
                geometryPage.ShowPanel(contentsRootPanel);
            }
        }

        private void NavigationPage(object? sender, int e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                // When Navigate returns false, setting SelectedPageIndex is the fallback way to
                // reach page e.
                if (!FmpDeviceNavigation.Navigate(e))
                {
                    FmpDeviceNavigation.SelectedPageIndex = e;
                }
            }));
        }

        private void OnPrevNavigateItemClick(INavigation sender, RoutedNavigationEventArgs e)
        {
            var objectManager = IIAController.Controller.MasterDataManager.Default;
            // This is a direct cast, so any object other than a ContentsOutlineObject throws here
            // instead of giving null.
            var obj = (Model.ContentsOutlineObject)objectManager.GetObject(this.ViewModel.ObjectId);
            if (obj == null)
            {
                return;
            }
            // Counts layout entries whose DevicseID values are all non-empty; an entry with no IDs
            // also counts, because All is true on an empty sequence.
            var pjLayoutCount = obj.PjLayoutInfo.PjLayoutList.Where(x => x.DevicseID.All(item => !string.IsNullOrEmpty(item))).ToList().Count;
            // Expected count is H×V×S, so a 2×2×1 layout needs 4 entries; with only 3 fully
            // assigned entries the check below fires.
            var selectDevicesCount = obj.PjLayoutInfo.PjLayoutNumH * obj.PjLayoutInfo.PjLayoutNumV * obj.PjLayoutInfo.PjLayoutNumS;

            // Shows the localized notice with only a close button, then marks the navigation event
            // handled.
            if (obj != null && e.CurrentPage.PageTag.Equals("Manual Adjust") && pjLayoutCount != selectDevicesCount)
            {
                _ = Views.Windows.MessageBoxWindow.ShowDialog(
                    null,
                    Utilities.LanguageUtils.GetLanguageText("WM_OnSite_NBM_Title"),
                    Utilities.LanguageUtils.GetLanguageText("WM_OnSite_NBM_Content"),
                    "",
                    Utilities.LanguageUtils.GetLanguageText("GL_Close")
                );
                e.Handled = true;
            }
        }
    }
}
