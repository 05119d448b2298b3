/*
 * Lets users drag items between the lists of one play group section and moves a dropped
 * FMPItemModel into this group. Each MouseMove handler remembers the pressed ListViewItem and
 * builds a cursor from it before starting the drag. The matching GiveFeedback handler then shows
 * that cursor, so both handlers share customCursor. The playlist list drags with Copy and the fmp
 * list drags with Move. Only a Move drop is accepted. It updates both the view model collections
 * and the GroupContents held by CmsDataManager, taking the item from its old group and adding it
 * to the group named by groupId.Text.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Playlist;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// PlaySyncGroupSection.xaml 的交互逻辑
    /// </summary>
    public partial class PlaySyncGroupSection : UserControl
    {
        public PlaySyncGroupSection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to null, so a host must bind or set it before any drop, because fmpLstView_Drop
        /// calls FirstOrDefault on it.
        /// </summary>
        public static readonly DependencyProperty GroupSectionsProperty =
               DependencyProperty.Register("GroupSections", typeof(ObservableCollection<PlaySyncGroupSectionViewModel>),
               typeof(PlaySyncGroupSection), new PropertyMetadata(null));

        /// <summary>
        /// 本物理页面显示的播放组
        /// </summary>
        public ObservableCollection<PlaySyncGroupSectionViewModel> GroupSections
        {
            get => (ObservableCollection<PlaySyncGroupSectionViewModel>)GetValue(GroupSectionsProperty);
            set => SetValue(GroupSectionsProperty, value);
        }

        /// <summary>
        /// Set in playlistLstView_MouseMove, just before DoDragDrop starts, so the item is known
        /// while the drag is running.
        /// </summary>
        private ListViewItem selectPalylistViewItem;
        private ListViewItem selectFmpViewItem;
        /// <summary>
        /// Shared by both drags and replaced at the start of each one; CreateCursor reads it during
        /// feedback.
        /// </summary>
        private Cursor customCursor;

        private void playlistLstView_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is ListView listView)
            {
                if (e.LeftButton == MouseButtonState.Pressed && listView.SelectedItem != null)
                {
                    // Walks up from the element under the mouse to its ListViewItem, so the cursor
                    // is built from the whole row, not the inner text or image.
                    selectPalylistViewItem = LorviZa.Utilities.Utilities.FindAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
                    customCursor = CursorHelper.CreateCursor(selectPalylistViewItem);

                    // DoDragDrop blocks until the drag ends; the payload is the selected item
                    // itself, and only Copy is offered.
                    DragDrop.DoDragDrop(listView, listView.SelectedItem, DragDropEffects.Copy);  //开始拖拽
                }
            }
        }
        private void playlistLstView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.Copy)
            {
                CreateCursor(selectPalylistViewItem, e);
            }

            // Marked handled even when the effect is not Copy, so WPF never switches back to its
            // default cursor handling here.
            e.Handled = true;
        }
        private void fmpLstView_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is ListView listView)
            {
                if (e.LeftButton == MouseButtonState.Pressed && listView.SelectedItem != null)
                {
                    selectFmpViewItem = LorviZa.Utilities.Utilities.FindAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
                    customCursor = CursorHelper.CreateCursor(selectFmpViewItem);

                    DragDrop.DoDragDrop(listView, listView.SelectedItem, DragDropEffects.Move);  //开始拖拽
                }
            }
        }
        private void fmpLstView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.Move)
            {
                CreateCursor(selectFmpViewItem, e);
            }
            e.Handled = true;
        }
        private void fmpLstView_Drop(object sender, DragEventArgs e)
        {
            // Only Move drops count, which means only drags that started in an fmp list.
            if (e != null && e.Effects == DragDropEffects.Move)
            {
                if (e != null && e.Data.GetData(typeof(FMPItemModel)) is FMPItemModel fmp)
                {
                    //判断是否存在，存在则不添加
                    if (((GarvoLio.Data.GroupContents)CmsDataManager.Default.GetContents(this.groupId.Text)).FmpList.Any(a => a.FmpInfo.IpAddress == fmp.FmpObj?.FmpInfo.IpAddress))
                        return;

                    ((GarvoLio.Data.GroupContents)CmsDataManager.Default.GetContents(fmp.ParentId)).FmpList.Remove(fmp.FmpObj);

                    // The source group is found by the dragged item's ParentId so its row can
                    // leave that section's list; if no section matches, only the data model is
                    // changed.
                    var group = GroupSections.FirstOrDefault(gc => gc.GroupId == fmp.ParentId);
                    if (group != null)
                        group.FmpModelsCollection.Remove(fmp);

                    // A new model is built instead of moving the old one, so its ParentId points
                    // at this group, it starts checked, and it carries no playlist items.
                    var newFmpM = new FMPItemModel()
                    {
                        FmpObj = fmp.FmpObj,
                        IsChecked = true,
                        IsConnectSuccess = fmp.IsConnectSuccess,
                        PlaylistItemsCollection = null,
                        ParentId = this.groupId.Text,
                    };
                    (DataContext as PlaySyncGroupSectionViewModel).FmpModelsCollection.Add(newFmpM);
                    ((GarvoLio.Data.GroupContents)CmsDataManager.Default.GetContents(newFmpM.ParentId)).FmpList.Add(newFmpM.FmpObj);
                }
                // The drop reports no effect back to DoDragDrop, even when the duplicate check
                // above returned early without reaching here.
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
        }

        private void CreateCursor(UIElement element, GiveFeedbackEventArgs e)
        {
            // With no cursor built, the default drag cursors stay in use.
            if (customCursor != null)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(customCursor);
            }
        }
    }
}
