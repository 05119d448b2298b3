/*
 * Hosts a tab control that switches between the edge-blending and black-level pages. The tab index
 * is kept in an FmpBlendingViewModel taken from App.GetService. The constructor restores the saved
 * tab, and Loaded copies the shown device ID into the view model's ObjectId. On a real tab change,
 * the current marker is cleared at once and the other markers on a background task. The index is
 * then saved, and only the selected tab's page is created while the other tab is emptied.
 */
using log4net;
using LorviZa.IntegratedImageAdjust;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpBlending.xaml 的交互逻辑
    /// </summary>
    public partial class FmpBlending : Page
    {
        /// <summary>
        /// May be null; each use checks it first.
        /// </summary>
        private FmpBlendingViewModel? rfwvm = App.GetService<FmpBlendingViewModel>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FmpBlending()
        {
            InitializeComponent();

            if(rfwvm != null)
            {
                // If this raises SelectionChanged, the stored and selected indices match, so the
                // handler skips marker clearing and only builds the page.
                tabctl.SelectedIndex = rfwvm.FmpBlendingTabIdx;
            }
        }

        /// <summary>
        /// コントロールが全て読み込まれた時に実行されます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitBlending();
        }

        /// <summary>
        /// エッジブレンディング機能初期化
        /// </summary>
        private void InitBlending()
        {
            var vm = App.GetService<RightFloatingWindowViewModel>();
            if (vm != null && rfwvm != null)
            {
                rfwvm.ObjectId = vm.ShowDeviceId;
            }
        }

        /// <summary>
        /// タブ切替イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Tabctl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors inside the tab pages; only events raised
            // by a TabControl get past this check.
            if (!(e.Source is TabControl))
            {
                return;
            }
           
            if (rfwvm != null)
            {
                if (rfwvm.FmpBlendingTabIdx != tabctl.SelectedIndex)
                {
                    // ClearOtherMarker runs on the thread pool without being awaited, so it may
                    // still be running after the new page is built.
                    rfwvm.ClearCurrentMarker(rfwvm.ObjectId);
                    Task.Run(() =>
                    {
                        rfwvm.ClearOtherMarker(rfwvm.ObjectId);
                    });
                    
                }
                // Stored even when unchanged, so the constructor restores the same tab next time.
                rfwvm.FmpBlendingTabIdx = tabctl.SelectedIndex;
            }
            
            if (tabctl.SelectedIndex == 0)
            {
                // Each switch builds a new page and nulls the other tab's content, so only one of
                // the two pages exists at a time; for example, going from tab 0 to tab 1 drops
                // FmpEdgeBlending and creates FmpBlackLevel.
                EdgeBlending.Content = new FmpEdgeBlending();
                BlackLevel.Content = null;
            }
            else if (tabctl.SelectedIndex == 1)
            {
                BlackLevel.Content = new FmpBlackLevel();
                EdgeBlending.Content = null;
            }
        }
    }
}
