/*
 * Shows the schedule page's left-hand tree of content items. The panel can be collapsed, items can
 * be dragged out of it, and a playlist can be previewed in a small window. The constructor builds
 * the view model, makes it the DataContext and subscribes it to playlist-refresh messages.
 * Dragging an item builds a DragTitleAdorner by hand, turns it into a cursor kept in customCursor,
 * and the GiveFeedback handler shows that cursor while the move is under way. Hover handlers show
 * the play button, and the button opens a modal preview for the playlist whose ContentsId equals
 * the button's Tag.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.DwayneNeed.Extensions;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Wpf.Ui.Controls;
using Button = System.Windows.Controls.Button;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    /// <summary>
    /// TimetableLeftPanel.xaml 的交互逻辑
    /// </summary>
    public partial class TimetableLeftPanel : System.Windows.Controls.Page
    {
        /// <summary>
        /// 视图模型
        /// </summary>
        private TimetableLeftPanelViewModel ViewModel;

        /// <summary>
        /// 定义拖拽光标
        /// </summary>
        private Cursor customCursor;

        /// <summary>
        /// 时间表左侧初始化
        /// </summary>
        public TimetableLeftPanel()
        {
            // The view model is made the DataContext before InitializeComponent, so the bindings
            // read from XAML resolve against it from the start.
            ViewModel = new TimetableLeftPanelViewModel();
            DataContext = ViewModel;
            InitializeComponent();
            // 384 is the expanded width, the same value setWindowExpand restores, so the two must
            // be changed together.
            content.Width = 384;
            // Playlists added, renamed or replaced on the playlist page are shown here again.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshPlayList, (o, m) => ViewModel.LoadPlaylists());
        }

        /// <summary>
        /// Takes the expanded state from the toggle's IsChecked.Value, so it relies on the toggle
        /// holding true or false. Clearing focus afterwards stops the toggle from keeping keyboard
        /// focus.
        /// </summary>
        private void btnCollapsed_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton _toggleButton = sender as ToggleButton;
            if (_toggleButton == null)
            {
                return;
            }
            setWindowExpand(_toggleButton.IsChecked.Value);
            Keyboard.ClearFocus();
        }

        /// <summary>
        /// 是否扩展窗口
        /// </summary>
        /// <param name="flag"></param>
        private void setWindowExpand(bool flag)
        {
            // Collapsing sets the width to 0 rather than hiding the element, so the panel keeps
            // its place in the layout but takes no horizontal space.
            if (!flag)
            {
                content.Width = 0;
                return;
            }
            content.Width = 384;
        }

        /// <summary>
        /// 左侧列表拖拽
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeView_MouseMove(object sender, MouseEventArgs e)
        {
            if (!(sender is TreeView tv))
            {
                return;
            }

            // A drag starts only while the left button is down and the selected item has at least
            // one child, so an empty item cannot be dragged. The cast assumes every selected item
            // is a ContentItemModel.
            if (e.LeftButton != MouseButtonState.Pressed || tv.SelectedItem == null || ((TimetableLeftPanelViewModel.ContentItemModel)tv.SelectedItem).Children.Count <= 0)
            {
                return;
            }

            // Walks up from the element under the mouse to its TreeViewItem. If the mouse is not
            // over a row, no drag starts.
            if (!(Utilities.Utilities.FindAncestor<TreeViewItem>((DependencyObject)e.OriginalSource) is TreeViewItem item))
            {
                return;
            }

            // An expanded row is first collapsed and its play button hidden, and UpdateLayout
            // applies this at once, so the row's layout is current before the adorner is built
            // from it. Expansion is restored afterwards, but BtnPlayVisible stays Hidden.
            bool preStates = item.IsExpanded;
            if (preStates)
            {
                ((TimetableLeftPanelViewModel.ContentItemModel)item.DataContext).BtnPlayVisible = Visibility.Hidden;
                item.IsExpanded = false;
                item.UpdateLayout();
            }
            // The adorner copies the row's image, title, duration and HAP flag. It is never added
            // to an AdornerLayer; it is only measured and arranged here so CursorHelper can render
            // it.
            var adorner = new DragTitleAdorner(item, ((TimetableLeftPanelViewModel.ContentItemModel)item.DataContext).DescImage, ((TimetableLeftPanelViewModel.ContentItemModel)item.DataContext).Title, ((TimetableLeftPanelViewModel.ContentItemModel)item.DataContext).Duration, ((TimetableLeftPanelViewModel.ContentItemModel)item.DataContext).IsShowHAP);
            // The drag image is as wide as the row and 40 high, for example 384 × 40 when the row
            // is 384 wide.
            var desiredSize = new Size(item.ActualWidth, 40);
            var rect = new Rect(desiredSize);
            adorner.Measure(desiredSize);
            adorner.Arrange(rect);
            // customCursor keeps this cursor after the drop and is only replaced on the next drag.
            customCursor = CursorHelper.CreateCursor(adorner);
            if (preStates)
            {
                item.IsExpanded = true;
            }

            // DoDragDrop blocks until the drop ends. The data carried is the selected view-model
            // item, not the TreeViewItem, and only Move is offered.
            DragDrop.DoDragDrop(tv, tv.SelectedItem, DragDropEffects.Move);

        }

        /// <summary>
        /// 给反馈提示添加一个自定义的鼠标指针
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeView_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // The custom cursor is used only while the effect is Move. For any other effect, or
            // before a cursor exists, the default cursors stay in use. The event is marked handled
            // in every case.
            if (e.Effects == DragDropEffects.Move && customCursor != null)
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(customCursor);
            }

            e.Handled = true;
        }

        /// <summary>
        /// 小窗口预览
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var PlayButton = sender as Button;
            if (PlayButton == null)
            {
                return;
            }

            // Selects the row that holds the clicked button, so the tree's selection matches the
            // playlist being previewed.
            TreeViewItem CurTreeViewItem = PlayButton.FindAncestor<TreeViewItem>();
            CurTreeViewItem.IsSelected = true;
            // The navigation window from the app's service container becomes the Owner of the
            // preview dialog.
            var owner = LorviZa.IntegratedImageAdjust.App.GetService<Wpf.Ui.Mvvm.Contracts.INavigationWindow>() as Window;
            // The button's Tag holds the playlist's ContentsId. If no playlist in CmsDataManager
            // has that id, the click does nothing.
            var preView = CmsDataManager.Default.PlayListList.FirstOrDefault(pl => pl.ContentsId == PlayButton.Tag.ToString());
            if (preView != null)
            {
                // When the playlist's play path has an error, an error dialog is shown, and the
                // preview opens only if that dialog returns true.
                if (MediaFileHelper.GetPlayPathError(preView))
                {
                    if (MessageBoxWindow.ShowErrorDialog(null, ErrorCode.CMS_PlayPathErrorCode) != true)
                    {
                        return;
                    }
                }

                if (PlayButton.Tag.ToString() is string PlayListContentId)
                {
                    var Win = new PlayListPreViewWindow(PlayListContentId)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        Owner = owner,
                    };
                    // ShowDialog blocks until the preview window closes.
                    var result = Win.ShowDialog();
                }
            }
        }

        /// <summary>
        /// 文件鼠标划入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            var element = sender as StackPanel;
            // The play button appears on hover only for items with children, matching the rule
            // that only such items can be dragged.
            if (element?.DataContext is TimetableLeftPanelViewModel.ContentItemModel dataContext)
            {
                if (dataContext.Children.Count > 0)
                {
                    dataContext.BtnPlayVisible = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// 文件鼠标划出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            var element = sender as StackPanel;
            // Mirrors the MouseEnter handler, hiding the play button again for items with
            // children.
            if (element?.DataContext is TimetableLeftPanelViewModel.ContentItemModel dataContext)
            {
                if (dataContext.Children.Count > 0)
                {
                    dataContext.BtnPlayVisible = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Drag image for a tree row: a horizontal strip with an accent bar, a chevron, a 54 × 32
        /// thumbnail, a title trimmed at 120 wide, an 80-wide duration and an optional HAP icon.
        /// The strip is hosted in one ContentPresenter, which is the adorner's only visual child.
        /// </summary>
        public class DragTitleAdorner : Adorner
        {
            private Control Control => (Control)AdornedElement;
            private readonly ContentPresenter _contentPresenter;

            public DragTitleAdorner(UIElement adornedElement, ImageSource Image, string Title = "", string TimeStr = "", bool ShowHAP = false)
                : base(adornedElement)
            {
                // The adorner takes no hit tests, so it does not intercept the mouse.
                IsHitTestVisible = false;
                var visual = new StackPanel()
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    Background = System.Windows.Media.Brushes.Transparent
                };

                var shape = new System.Windows.Shapes.Rectangle()
                {
                    RadiusX = 2,
                    RadiusY = 2,
                    Fill = new SolidColorBrush(Color.FromArgb(0xff, 0x00, 0xb7, 0xf1)),
                    Width = 3,
                    Height = 18
                };

                var dragicon = new SymbolIcon()
                {
                    Symbol = Wpf.Ui.Common.SymbolRegular.ChevronRight20,
                    Margin = new Thickness(6, 0, 0, 0),
                    FontSize = 12,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Center
                };

                var image = new Image()
                {
                    Margin = new Thickness(14, 0, 0, 0),
                    Width = 54,
                    Height = 32,
                    Stretch = Stretch.Fill,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Source = Image
                };

                var title = new TextBlock
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    Width = 120,
                    VerticalAlignment = VerticalAlignment.Center,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0xe7, 0xeb, 0xed)),
                    FontSize = 14,
                    Text = Title
                };

                var time = new TextBlock
                {
                    Margin = new Thickness(10, 0, 0, 0),
                    Width = 80,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Foreground = new SolidColorBrush(Color.FromArgb(0xff, 0xa1, 0xb1, 0xb5)),
                    FontSize = 14,
                    Text = TimeStr
                };

                // When ShowHAP is false the icon is Collapsed, so it adds no width to the strip.
                var hapIcon = new Image()
                {
                    Margin = new Thickness(2, 0, 2, 0),
                    Height = 22,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Source = new BitmapImage(new Uri("pack://application:,,,/Resources/CMS/HAP.png")),
                    Visibility = ShowHAP ? Visibility.Visible : Visibility.Collapsed
                };

                visual.Children.Add(shape);
                visual.Children.Add(dragicon);
                visual.Children.Add(image);
                visual.Children.Add(title);
                visual.Children.Add(time);
                visual.Children.Add(hapIcon);
                _contentPresenter = new ContentPresenter();
                _contentPresenter.Content = visual;
                // Registers the presenter as a visual child. VisualChildrenCount and
                // GetVisualChild below must agree with this single child.
                AddVisualChild(_contentPresenter);
                Margin = new Thickness(5, 10, 0, 0);
            }

            protected override int VisualChildrenCount => 1;

            /// <summary>
            /// Returns the presenter for any index, which holds because the count is fixed at 1.
            /// </summary>
            protected override Visual GetVisualChild(int index) => _contentPresenter;

            protected override Size MeasureOverride(Size constraint)
            {
                // Measures against the adorned control's RenderSize instead of the given
                // constraint, and reports that size. The 40-high size passed in by
                // TreeView_MouseMove therefore does not shape the measure.
                _contentPresenter.Measure(Control.RenderSize);
                return Control.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                // Arranges the content in the final size it is given, which in TreeView_MouseMove
                // is the rectangle of row width by 40.
                _contentPresenter.Arrange(new Rect(finalSize));
                return finalSize;
            }
        }
    }
}
