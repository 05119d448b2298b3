/*
 * Sets up its view model as DataContext before loading the XAML. The loop button keeps its on/off
 * state only in its own Appearance, switching between Secondary and Info, and tells the view model
 * nothing.
 */
using LorviZa.ViewModels.CMS.Playlist;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Common;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// PlaySyncTimelineSection.xaml 的交互逻辑
    /// </summary>
    public partial class PlaySyncTimelineSection : Page
    {
        public PlaySyncTimelineSection()
        {
            viewModel = new PlaySyncTimelineSectionViewModel();
            DataContext = viewModel;

            InitializeComponent();
        }

        private PlaySyncTimelineSectionViewModel viewModel;
        /// <summary>
        /// Any appearance other than Secondary, including the starting one if it differs, goes back
        /// to Secondary.
        /// </summary>
        private void btnLoop_Click(object sender, RoutedEventArgs e)
        {
            if (this.btnLoop.Appearance == ControlAppearance.Secondary)
            {
                this.btnLoop.Appearance = ControlAppearance.Info;
            }
            else
            {
                this.btnLoop.Appearance = ControlAppearance.Secondary;
            }
        }



    }
}
