/*
 * Code-behind for a playlist timeline section bound to a new view model. A RefreshTimelineChildren
 * message clears the time axis. It then refills the axis with the PlayItemControl children of the
 * playlist selected in lstView and updates the timeline once. Resolution box changes are forwarded
 * to the view model's command.
 */
using LorviZa.ViewModels.Messager;
using LorviZa.Model;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.Views.Pages.CMS.CMSControls;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// EditPlaylistTimelineSection.xaml 的交互逻辑
    /// </summary>
    public partial class EditPlaylistTimelineSection : Page
    {
        private EditPlaylistTimelineSectionViewModel viewModel;
        public EditPlaylistTimelineSection()
        {
            viewModel = new EditPlaylistTimelineSectionViewModel();
            DataContext = viewModel;
            InitializeComponent();
            // Unregistering first avoids the messenger's error on registering the same recipient
            // twice for one token.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshTimelineChildren);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshTimelineChildren,
                (o, p) =>
                {
                    // The message payload is handed on but not used by the refresh.
                    RefreshTimelineChildren(p);
                });
        }

        private void RefreshTimelineChildren(string p)
        {
            ResetChildren();
        }

        private void lstView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// The resolution box follows the selected playlist; a change, whether chosen or brought by
        /// a newly selected playlist, goes to the view model's SelectionChanged.
        /// </summary>
        private void cmbResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo box itself is passed as the command parameter.
            viewModel.SelectionChangedCommand.Execute(sender);
        }

        void ResetChildren()
        {
            // Clearing first keeps repeated refreshes from stacking duplicate children; with no
            // playlist selected the axis stays empty.
            this.timeAxis.ClearChildren();
            if (this.lstView.SelectedItem is PlayListContentModel info)
            {
                foreach (PlayItemControl item in info.ChildrenContent)
                {
                    this.timeAxis.AddCanvasChildren(item);
                }
                // The timeline is updated once after every child has been added, not per child.
                this.timeAxis.UpdatePlayListTimeLine(true);
            }
        }

    }
}
