/*
 * Shows the playing windows in a uniform grid and keeps them at the right aspect ratio. The view
 * model raises ShowPlayingEvent to refill the grid and SetItemControlViewWH to resize. Page size
 * changes are copied into the view model and then trigger the same resize. When nothing is
 * playing, only the preview area is sized, at 16:9.
 */
using LorviZa.ViewModels.CMS.Playlist;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// PlaySyncViewSection.xaml 的交互逻辑
    /// </summary>
    public partial class PlaySyncViewSection : Page
    {
        private PlaySyncViewSectionViewModel viewModel;

        #region New Playlist
        public PlaySyncViewSection()
        {

            viewModel = new PlaySyncViewSectionViewModel();
            // Both events are wired before DataContext and InitializeComponent, so nothing the
            // view model raises after this point is missed.
            viewModel.ShowPlayingEvent += ViewModel_ShowPlayingEvent;
            viewModel.SetItemControlViewWH += SetItemControlWH;
            DataContext = viewModel;

            InitializeComponent();
            Unloaded += PlaySyncViewSection_Unloaded;
        }
        #endregion 播放组类
        #region Event Action
        /// <summary>
        /// 页面卸载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlaySyncViewSection_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {

        }
        /// <summary>
        /// 显示播放窗口和适配item大小  需要在viewModel.Playinglist添加窗口之前
        /// </summary>
        private void ViewModel_ShowPlayingEvent()
        {
            //视频窗口显示区域 填充一个和宽高
            uniformGrid.Children.Clear();
            // The grid is cleared first, so calling it again gives no duplicates; cells follow the
            // order of Playinglist.
            foreach (var item in viewModel.Playinglist)
            {
                uniformGrid.Children.Add(item);
            }
        }
        /// <summary>
        /// 大小改变控制item大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void vedioPage_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // The playing windows are sized from these stored values, not from the w and h
            // arguments, so they must be updated before the resize call.
            viewModel.ActualHeight = vedioPage.ActualHeight;
            viewModel.ActualWidth = vedioPage.ActualWidth;
            //修改wh会循环多次SizeChanged 用方法避免
            SetItemControlWH(vedioPage.ActualWidth, vedioPage.ActualHeight);
        }
        private double titleHeight = 25;
        /// <summary>
        /// 设置宽高
        /// </summary>
        /// <param name="w"></param>
        /// <param name="h"></param>
        private void SetItemControlWH(double w, double h)
        {
            //视频窗口显示区域 固定一个宽高比
            double aspectRatio;//16:9 4:3
            if (viewModel.Playinglist.Count > 0)
            {
                // If no view control or DataView is set, the playing windows keep their size.
                if (viewModel.viewItemCtrl != null && viewModel.viewItemCtrl.DataView != null)
                {
                    // The resolution table is indexed by ResoutionScale, and the window ratio is
                    // its X divided by its Y.
                    var resSale = Common.CommonGlobal.Playlist_Resolution[viewModel.viewItemCtrl.DataView.ResoutionScale];
                    aspectRatio = (double)resSale.X / resSale.Y;
                    viewModel.Playinglist.ForEach(Playlist =>
                    {
                        // Fit to height first, then to width. For a 16:9 ratio in a 600 by 400
                        // area, the width 711.1 is too wide, so the window becomes 600 by 337.5.
                        Playlist.Height = viewModel.ActualHeight;//高
                        Playlist.Width = viewModel.ActualHeight * aspectRatio;//宽
                        if (Playlist.Width > viewModel.ActualWidth)
                        {
                            Playlist.Width = viewModel.ActualWidth;
                            Playlist.Height = viewModel.ActualWidth / aspectRatio;
                        }

                    });
                }
            }
            else
            {
                // With no playing windows, the preview uses the passed w and h at 16:9. For
                // example, 1000 by 400 gives 711.1 by 400.
                aspectRatio = 16.0 / 9.0;
                previewAirspace.Height = h;
                previewAirspace.Width = h * aspectRatio;
                if (previewAirspace.Width > w)
                {
                    previewAirspace.Width = w;
                    previewAirspace.Height = w / aspectRatio;
                }
            }
        }
        #endregion
    }
}
