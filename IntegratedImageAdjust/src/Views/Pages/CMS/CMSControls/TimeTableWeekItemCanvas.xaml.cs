/*
 * Shows a week column's schedule entries as PlayListCanvasItem controls on the cvWeekItem canvas.
 * Assigning a new list to the TimeTableItems dependency property runs the static change callback.
 * The callback removes the previous PlayListCanvasItem children and creates one per item, placed
 * at the item's cvTop with the item's height, left edge 0 and width bound to the canvas's
 * ActualWidth.
 */
using LorviZa.Utilities;
using LorviZa.ViewModels.CMS.Schedule;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// Interaction logic for TimeTableWeekItemCanvas.xaml
    /// </summary>
    public partial class TimeTableWeekItemCanvas : UserControl
    {
        /// <summary> Weekly calendar project
        /// 
        /// </summary>
        public static readonly DependencyProperty TimeTableItemsProperty =
                    DependencyProperty.Register("TimeTableItems", typeof(List<TimeTableItem>), typeof(TimeTableWeekItemCanvas), new PropertyMetadata(null, OnTimeTableItemsChenged));

        public TimeTableWeekItemCanvas()
        {
            InitializeComponent();
        }
        /// <summary>
        /// TimeTableItems of the weekly calendar project(list)
        /// </summary>
        public List<TimeTableItem> TimeTableItems
        {
            get { return (List<TimeTableItem>)GetValue(TimeTableItemsProperty); }
            set { SetValue(TimeTableItemsProperty, value); }
        }

        /// <summary>
        /// Runs only when the property value itself is replaced; adding to or removing from the
        /// same List instance does not rebuild the canvas.
        /// </summary>
        private static void OnTimeTableItemsChenged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimeTableWeekItemCanvas timeTableItemCanvas = d as TimeTableWeekItemCanvas;
            try
            {
                // The deliberate throw lands in the catch below, so a wrong sender is logged
                // rather than propagated; other exception types are not caught.
                if (timeTableItemCanvas == null) throw new InvalidOperationException("TimeTableWeekItemCanvas.xaml.cs OnTimeTableItemsChenged itemCanvas is null");

                timeTableItemCanvas.cvWeekItem.ClipToBounds = true; //Canvas Out of control cropped according to viewing area。
                // Walks backwards so each RemoveAt leaves the unvisited indices unchanged;
                // children of other types stay on the canvas.
                for (int i = timeTableItemCanvas.cvWeekItem.Children.Count - 1; i >= 0; i--)
                {
                    if (timeTableItemCanvas.cvWeekItem.Children[i] is PlayListCanvasItem) timeTableItemCanvas.cvWeekItem.Children.RemoveAt(i);
                }
                // A null list leaves the canvas cleared of entries.
                if (timeTableItemCanvas.TimeTableItems != null)
                {
                    foreach (var item in timeTableItemCanvas.TimeTableItems)
                    {
                        // Setting of the corresponding calendar project
                        var playlistItem = new PlayListCanvasItem(item.IsLosed)
                        {
                            ItemImg = item.playListImg,
                            ItemTitle = item.itemTitle,
                            ItemDur = item.itemDuration
                        };
                        playlistItem.InitItem();
                        playlistItem.Height = item.height;
                        // The HAP flag is looked up per item from its playlist content id.
                        playlistItem.IsShowHAP = CmsHelper.PlayListContainHAPVideo(item.playListContentId);
                        Canvas.SetTop(playlistItem, item.cvTop);
                        Canvas.SetLeft(playlistItem, 0);
                        // Width follows the canvas's actual width, so entries resize with the
                        // column.
                        playlistItem.SetBinding(FrameworkElement.WidthProperty, new System.Windows.Data.Binding() { Path = new PropertyPath("ActualWidth"), Source = timeTableItemCanvas.cvWeekItem });
                        timeTableItemCanvas.cvWeekItem.Children.Add(playlistItem);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        private void Init()
        {
            this.bdWeekItem.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF545454"));
            this.bdWeekItem.Background = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF313131"));
        }
    }
}
