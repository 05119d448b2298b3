/*
 * Shows playlists in a tree bound to a TimetableLeftPanelViewModel, and lets the user open a
 * playlist preview or drag a playlist out of the tree. For a drag, the MouseMove handler renders a
 * DragTitleAdorner into customCursor and starts DoDragDrop, and GiveFeedback shows that cursor
 * while the drag runs. When IsFrom3DSim is set, a double-click sends SelectPlaylistMessage, the
 * handler registered in Page_Loaded opens the preview, and the close button unregisters that
 * handler. In that mode the host window is hidden while the modal preview runs and is then shown
 * again as a dialog. AvDataInputList is handed on to every preview window opened here.
 */
using Microsoft.DwayneNeed.Extensions;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using LorviZa.IntegratedImageAdjust;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorviZa.Models;
using Wpf.Ui.Appearance;
using Wpf.Ui.Common;
using Wpf.Ui.Controls;
using Wpf.Ui.Mvvm.Contracts;
using System.Linq;
namespace LorviZa.Views.Pages.Object
{
    /// <summary>
    /// Interaction logic for PlayListPage.xaml
    /// </summary>
    public partial class PlayListPage : Page
    {
        /// <summary>
        /// Created and set as DataContext before InitializeComponent, so XAML bindings resolve
        /// against it from the start.
        /// </summary>
        private TimetableLeftPanelViewModel ViewModel;

        /// <summary>
        /// Built from the drag adorner on each drag and overwritten by the next one; while it is
        /// still null, GiveFeedback keeps the default cursors.
        /// </summary>
        private Cursor customCursor = null;
        /// <summary>
        /// Passed unchanged to each PlayListPreViewWindow this page opens.
        /// </summary>
        public List<nint> AvDataInputList { get; set; }
        /// <summary>
        /// Must be set before Loaded fires, because Page_Loaded reads it once to decide whether to
        /// register for SelectPlaylistMessage; it also gates double-click selection, the hover play
        /// button and the hide-then-reshow window flow.
        /// </summary>
        public bool IsFrom3DSim { get; set; }

        public PlayListPage()
        {
            ViewModel = new TimetableLeftPanelViewModel();
            this.DataContext = ViewModel;
            this.InitializeComponent();
            // 384 is the expanded width, the same value setWindowExpand restores.
            content.Width = 384;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsFrom3DSim)
            {
                // Unregistering first leaves a page that is loaded more than once with a single
                // handler, since WeakReferenceMessenger throws when the same recipient registers a
                // message type twice.
                WeakReferenceMessenger.Default.Unregister<SelectPlaylistMessage>(this);
                WeakReferenceMessenger.Default.Register<SelectPlaylistMessage>(this, (recipient, message) =>
                {
                    // Items are ordered by PlayBackStaTime, and an empty list shows the timeline
                    // error instead of opening a preview.
                    var items = ((PlayListContents)CmsDataManager.Default.GetContents(message.PlaylistId)).PlayItemList.OrderBy(it => it.PlayBackStaTime).ToList();
                    if (items == null || items.Count <= 0)
                    {
                        MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_TimelineErrorCode);
                        return;
                    }
                    var owner = App.GetService<INavigationWindow>() as Window;
                    var page = new PlayListPreViewWindow(message.PlaylistId);
                    page.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    page.Owner = owner;
                    page.AvDataInputList = AvDataInputList;
                    // The host window is hidden while the modal preview runs, then reopened with
                    // ShowDialog, which blocks this handler until that window closes.
                    var window = Window.GetWindow(this);
                    window.Hide();
                    page.ShowDialog();
                    window.ShowDialog();
                });
            }
        }

        /// <summary>
        /// false collapses the content panel to width 0, and true restores the 384 width set in the
        /// constructor.
        /// </summary>
        private void setWindowExpand(bool flag)
        {
            if (!flag)
            {
                content.Width = 0;
            }
            else
            {
                content.Width = 384;
            }
        }

        private void TreeView_MouseMove(object sender, MouseEventArgs e)
        {
            var tree = sender as TreeView;
            if(tree is null)
            {
                return;
            }

            // A drag starts only with the left button held and a selected item that has children,
            // the same test the play button and double-click use.
            if (e.LeftButton == MouseButtonState.Pressed && tree.SelectedItem != null && ((TimetableLeftPanelViewModel.ContentItemModel)tree.SelectedItem).Children.Count != 0)
            {
                // Walks up from the element under the mouse to its TreeViewItem container.
                var selectedItem = Utilities.Utilities.FindAncestor<TreeViewItem>((e.OriginalSource as DependencyObject)!);
                if (selectedItem != null)
                {
                    var isExpanded = selectedItem.IsExpanded;
                    // An expanded item is collapsed and laid out again, with its play button
                    // hidden, so the adorner is built from a single row; it is re-expanded once
                    // the cursor exists.
                    if (isExpanded)
                    {
                        ((TimetableLeftPanelViewModel.ContentItemModel)selectedItem.DataContext).BtnPlayVisible = Visibility.Hidden;
                        selectedItem.IsExpanded = false;
                        selectedItem.UpdateLayout();
                    }
                    // 创建 DragTitleAdorner
                    var drag = new DragTitleAdorner(selectedItem,
                    ((TimetableLeftPanelViewModel.ContentItemModel)selectedItem.DataContext).DescImage,
                    ((TimetableLeftPanelViewModel.ContentItemModel)selectedItem.DataContext).Title,
                    ((TimetableLeftPanelViewModel.ContentItemModel)selectedItem.DataContext).Duration);
                    // The adorner is never added to an adorner layer here, so measure and arrange
                    // are run by hand before CursorHelper turns it into a cursor.
                    var size = new Size(selectedItem.ActualWidth, 40);
                    var rct = new Rect(size);
                    drag.Measure(size);
                    drag.Arrange(rct);
                    customCursor = CursorHelper.CreateCursor(drag);
                    if (isExpanded)
                    {
                        selectedItem.IsExpanded = true;
                    }
                    // DoDragDrop blocks until the drop or cancel, carrying the selected view-model
                    // item as data; GiveFeedback is raised repeatedly during it.
                    DragDrop.DoDragDrop(tree, tree.SelectedItem, DragDropEffects.Move);
                }
            }
        }

        private void TreeView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // The custom cursor is used only for a Move effect; Handled is set in every case so
            // the event goes no further.
            if (e.Effects == DragDropEffects.Move && customCursor != null)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(customCursor);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Draws a horizontal strip of accent bar, icon, thumbnail, title and duration, hosted in
        /// one ContentPresenter that is its only visual child.
        /// </summary>
        public class DragTitleAdorner : Adorner
        {
            private readonly ContentPresenter _contentPresenter;

            /// <summary>
            /// The cast requires the adorned element to be a Control; TreeViewItem, the only
            /// element adorned here, is one.
            /// </summary>
            private Control Control
            {
                get { return (Control)AdornedElement; }
            }

            public DragTitleAdorner(UIElement adornedElement, ImageSource Image, string Title = "", string TimeStr = "") : base(adornedElement)
            {
                // Turning off hit testing keeps the adorner from catching mouse input meant for
                // the elements beneath it.
                IsHitTestVisible = false;
                var grid = new StackPanel() { Orientation = Orientation.Horizontal };
                grid.Background = Brushes.Transparent;
                var rect = new Rectangle()
                {
                    RadiusX = 2,
                    RadiusY = 2,
                    Fill = new SolidColorBrush(Color.FromArgb(255, 0, 183, 241)),
                    Width = 3,
                    Height = 18,
                };

                var icon = new SymbolIcon
                {
                    Symbol = SymbolRegular.CircleHint24,
                    Margin = new Thickness(6, 0, 0, 0),
                    FontSize = 12,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Center
                };

                var image = new Image
                {
                    Margin = new Thickness(14, 0, 0, 0),
                    Width = 54,
                    Height = 32,
                    Stretch = Stretch.Fill,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Source = Image
                };
                
                // The fixed 120 width with ellipsis trimming keeps a long title from widening the
                // strip.
                var title = new TextBlock
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    Width = 120,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    Foreground = new SolidColorBrush(Color.FromArgb(255, 231, 235, 237)),
                    FontSize = 14,
                    Text = Title
                };

                var time = new TextBlock
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    Width = 80,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Foreground = new SolidColorBrush(Color.FromArgb(255, 161, 177, 181)),
                    FontSize = 14,
                    Text = TimeStr
                };
                // The order in which children are added sets their left-to-right order in the
                // strip.
                grid.Children.Add(rect);
                grid.Children.Add(icon);
                grid.Children.Add(image);
                grid.Children.Add(title);
                grid.Children.Add(time);
                _contentPresenter = new ContentPresenter();
                _contentPresenter.Content = grid;
                // AddVisualChild, together with the VisualChildrenCount and GetVisualChild
                // overrides, is what puts the presenter into the visual tree so it is drawn.
                AddVisualChild(_contentPresenter);
                Margin = new Thickness(5, 10, 0, 0);
            }

            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            /// <summary>
            /// Any index returns the presenter, matching the count of 1 above.
            /// </summary>
            protected override Visual GetVisualChild(int index)
            {
                return _contentPresenter;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                // The constraint is ignored, so the desired size is the adorned item's rendered
                // size; for an item rendered at 300×28 the desired size is 300×28, while the
                // Arrange call in MouseMove still lays it out at 300×40.
                _contentPresenter.Measure(Control.RenderSize);
                return Control.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                _contentPresenter.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }

        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            var data = (sender as StackPanel)?.DataContext as TimetableLeftPanelViewModel.ContentItemModel;
            // Outside 3D simulation mode, hovering over an item with children shows its play
            // button; MouseLeave hides it in either mode.
            if (data != null && data.Children.Count > 0&&IsFrom3DSim is false)
            {
                data.BtnPlayVisible = Visibility.Visible;
            }
        }

        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            var data = (sender as StackPanel)?.DataContext as TimetableLeftPanelViewModel.ContentItemModel;
            if (data != null && data.Children.Count > 0)
            {
                data.BtnPlayVisible = Visibility.Hidden;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the ContentsId of the playlist to preview.
            if (sender is not System.Windows.Controls.Button button)
            {
                return;
            }
            var item = button.FindAncestor<TreeViewItem>();
            // Selecting the row first makes the tree's selection match the playlist being played.
            item.IsSelected = true;
            var owner = App.GetService<INavigationWindow>() as Window;
            var playListContent = CmsDataManager.Default.PlayListList.FirstOrDefault(pl => pl.ContentsId == button.Tag.ToString());
            if (playListContent is not null)
            {
                // When the play path has an error, the preview opens only if the error dialog
                // returns true.
                if (MediaFileHelper.GetPlayPathError(playListContent))
                {
                    if (MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_PlayPathErrorCode) != true)
                    {
                        return;
                    }
                }
                var fileId = button.Tag.ToString();
                if (fileId == null) { return; }
                var page = new PlayListPreViewWindow(fileId);
                page.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                page.Owner = owner;
                page.AvDataInputList = AvDataInputList;
                // In 3D simulation mode this follows the same hide, preview and reshow order as
                // the message handler; otherwise the preview simply runs modal over the navigation
                // window.
                if (IsFrom3DSim)
                {
                    var window = Window.GetWindow(this);
                    window.Hide();
                    page.ShowDialog();
                    window.ShowDialog();
                }
                else
                {
                    page.ShowDialog();
                }
            }
        }

        /// <summary>
        /// From the 3D simulation a playlist is picked by double-clicking it: the pick goes out as
        /// SelectPlaylistMessage, which this page (preview) and the 3D object list (shown
        /// contents) receive.
        /// </summary>
        private void TreeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only items with children are sent, so double-clicking a leaf entry does nothing.
            if (IsFrom3DSim && (sender as TreeView)?.SelectedItem is TimetableLeftPanelViewModel.ContentItemModel item && item.Children.Count > 0)
            {
                WeakReferenceMessenger.Default.Send(new SelectPlaylistMessage { PlaylistId = item.Id });
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Unregistering before the close means a message sent later no longer reaches this
            // page.
            WeakReferenceMessenger.Default.Unregister<SelectPlaylistMessage>(this);
            Utilities.Utilities.CloseWindow(this);
        }
    }

}
