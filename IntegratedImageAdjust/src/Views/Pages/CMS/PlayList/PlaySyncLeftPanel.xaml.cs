/*
 * Builds its own view model before InitializeComponent so bindings resolve on first load. It
 * limits the scroll viewer to the height left below its top, and on load it enables "send all"
 * only if there are group sections.
 */
using LorviZa.ViewModels.CMS.Playlist;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// PlaySyncLeftPanel.xaml 的交互逻辑
    /// </summary>
    public partial class PlaySyncLeftPanel : Page
    {
        private PlaySyncLeftPanelViewModel viewModel;

        public PlaySyncLeftPanel()
        {
            viewModel = new PlaySyncLeftPanelViewModel();
            DataContext = viewModel;

            InitializeComponent();
        }

        private void page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //设置高度，使用滚动条
            var topLeftCorner = new System.Windows.Point(0, 0);
            // Example: a 600-high page whose scroll viewer starts at Y = 120 gives a MaxHeight of
            // 480, so the viewer scrolls instead of growing.
            var topScroll = scrollView.TranslatePoint(new System.Windows.Point(0, 0), this);
            double heightAvailable = this.ActualHeight - (topScroll.Y - topLeftCorner.Y);
            scrollView.MaxHeight = heightAvailable;
        }
        /// <summary>
        /// The flag is set only on load, so later changes to GroupSections do not update it here.
        /// </summary>
        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            //全部发送按钮状态
            if (viewModel.GroupSections.Count > 0)
                viewModel.IsEnableSendAll = true;
            else
                viewModel.IsEnableSendAll = false;
        }

    }
}
