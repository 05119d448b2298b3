/*
 * Hosts the auto-adjust step navigation and opens it on index 0. When navigation moves between two
 * items with different tags, it broadcasts "true" on entering the item tagged "Geo/Blending" and
 * "false" on leaving it, using the SelectPageChangeAction token. After each navigation it copies
 * the selected index into the view model, where other pages read it back.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Common;
using Wpf.Ui.Controls.Interfaces;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// ContentsAutoAdjustPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentsAutoAdjustPanel : Page
    {

        /// <summary>
        /// ViewModel
        /// </summary>
        public ContentsAutoAdjustPanelViewModel _viewModel;

        /// <summary>
        /// The view model becomes the DataContext before InitializeComponent, so the XAML elements
        /// are built with it already in place.
        /// </summary>
        public ContentsAutoAdjustPanel()
        {
            _viewModel = new();
            DataContext = _viewModel;

            InitializeComponent();
            // Opens on the first step, shown once the frame is loaded.
            AutoAdjustNavigation.SelectedPageIndex = 0;
        }

        /// <summary>
        /// The item being left is taken from e.OriginalSource and the target from e.CurrentPage. If
        /// either is missing, the error is logged and no message is sent.
        /// </summary>
        private void OnPrevNavigateItemClick(INavigation sender, RoutedNavigationEventArgs e)
        {
            INavigationItem? oldNvigationItem = e.OriginalSource as INavigationItem;

            INavigationItem? newNvigationItem = e.CurrentPage;

            try
            {
                if (oldNvigationItem == null)
                {
                    DebugInfo.GetLocation();
                    string message = DebugInfo.FormatMessage("oldNvigationItem is null");
                    throw new InvalidOperationException(message);
                }

                if (newNvigationItem == null)
                {
                    DebugInfo.GetLocation();
                    string message = DebugInfo.FormatMessage("newNvigationItem is null");
                    throw new InvalidOperationException(message);
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // 画面遷移が行われない場合は何もしない
            if (oldNvigationItem?.PageTag == newNvigationItem.PageTag)
            {
                return;
            }

            // GeoBending画面に遷移する場合
            if (newNvigationItem.PageTag == "Geo/Blending")
            {
                WeakReferenceMessenger.Default.Send("true", MessageToken.SelectPageChangeAction);
            }
            // GeoBending画面から遷移する場合
            if (oldNvigationItem?.PageTag == "Geo/Blending")
            {
                WeakReferenceMessenger.Default.Send("false", MessageToken.SelectPageChangeAction);
            }
        }

        /// <summary>
        /// The view model follows the page shown (its sections test it, e.g. for the black level page).
        /// </summary>
        private void OnNavigated(object sender, RoutedEventArgs e)
        {
            // ContentsBlackLevelPanel.Page_Unloaded compares this stored index with 2 to decide
            // whether to keep its white capture.
            _viewModel.ShowContentsIndex = AutoAdjustNavigation.SelectedPageIndex;
        }
    }
}
