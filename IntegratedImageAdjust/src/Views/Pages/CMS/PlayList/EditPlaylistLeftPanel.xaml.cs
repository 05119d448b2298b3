/*
 * Code-behind for a left panel holding two list views, an image view and a list view, with radio
 * buttons choosing which one is visible. Files dropped onto the image view are passed as paths to
 * the view model's GenerateMediaControl. Dragging a selected item out starts a copy drag-and-drop.
 * The drag cursor is drawn from the item under the pointer. The isDrop flag links the handlers: a
 * left-button press sets it, and a mouse move with the button held reads it. The cursor built at
 * drag start is read by GiveFeedback.
 */
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// EditPlaylistLeftPanel.xaml 的交互逻辑
    /// </summary>
    public partial class EditPlaylistLeftPanel : Page
    {
        EditPlaylistLeftPanelViewModel ViewModel;
        /// <summary>
        /// Built when a drag starts and read by GiveFeedback; it is not cleared after the drag
        /// ends.
        /// </summary>
        System.Windows.Input.Cursor customCursor;
        /// <summary>
        /// Set on each left-button press when the press lands away from the list's right edge; a
        /// drag may start only while it is true.
        /// </summary>
        private bool isDrop;

        public EditPlaylistLeftPanel()
        {
            ViewModel = new EditPlaylistLeftPanelViewModel();
            DataContext = ViewModel;
            InitializeComponent();
        }

        private void CustomRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checked can fire while InitializeComponent is still building the page, before the
            // named list views may be assigned.
            if (this.IsInitialized)
            {
                if (imgRadioBtn.IsChecked == true)
                {
                    this.listLstView.Visibility = Visibility.Collapsed;
                    this.imgLstView.Visibility = Visibility.Visible;
                }
                else
                {
                    // If neither radio button is checked, the current visibility is left as it is.
                    if (listRadioBtn.IsChecked == true)
                    {
                        this.listLstView.Visibility = Visibility.Visible;
                        this.imgLstView.Visibility = Visibility.Collapsed;
                    }
                }
            }

        }

        private void imgLstView_Drop(object sender, DragEventArgs e)
        {
            if (this.IsInitialized)
            {
                // Only file drops are handled; other data formats fall through with no effect.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    string[] filePaths = (string[])e.Data.GetData(DataFormats.FileDrop);
                    ViewModel.GenerateMediaControl(filePaths);
                }
            }
        }

        private void ListView_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is ListView listView && e.LeftButton == MouseButtonState.Pressed && listView.SelectedItem != null)
            {
                if (isDrop)
                {
                    // The cursor image comes from the ListViewItem under the pointer, while the
                    // dragged data is the selected item.
                    ListViewItem item = Utilities.Utilities.FindAncestor<ListViewItem>((DependencyObject)e.OriginalSource);
                    customCursor = CursorHelper.CreateCursor(item);
                    // DoDragDrop blocks until the drop finishes or is cancelled, offering only a
                    // copy effect.
                    System.Windows.DragDrop.DoDragDrop(listView, listView.SelectedItem, DragDropEffects.Copy);
                }
            }
        }

        private void ListView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (e.Effects == DragDropEffects.Copy && null != customCursor)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(customCursor);
            }
            // The event is marked handled in every case; the custom cursor replaces the default
            // ones only while the effect is Copy.
            e.Handled = true;
        }

        private void listLstView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reset on every press, so a press near the edge cancels any drag allowed by an
            // earlier press.
            isDrop = false;
            ListView? listView = null; // 自己的控件定义

            if (imgRadioBtn.IsChecked == true)
            {
                listView = this.imgLstView;
            }
            else if (listRadioBtn.IsChecked == true)
            {
                listView = this.listLstView;
            }

            Point point = e.GetPosition(listView);//自己的控件名

            if (listView != null)
            {
                var dpiInfo = VisualTreeHelper.GetDpi(this);
                // The margin is 20 scaled by the DPI factor: at 150% scale with a list 300 wide
                // the limit is 300 - 30 = 270, so a press at X = 280 sets no drag.
                if (point.X < listView.ActualWidth - 20 * dpiInfo.DpiScaleX)
                    isDrop = true;
            }
        }

        private void imgLstView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
