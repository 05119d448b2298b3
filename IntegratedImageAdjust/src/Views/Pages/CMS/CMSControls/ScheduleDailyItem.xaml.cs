/*
 * Code-behind for one entry in a daily schedule view, whose border and background brushes are
 * recomputed from IsClicked, IsLosed, IsSelected and whether the mouse is over it. A change to
 * TimeTableId looks up the timetable in CmsDataManager.Default and sets IsLosed if any of its
 * playlists is flagged lost. A change to TimeTableName shows or hides the title parts. IsClicked
 * and IsSelected share one repaint callback, and the mouse overrides repaint on enter, leave and
 * button release. The brushes are static, so every instance shares the same brush objects.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorviZa.Utilities;
using LorviZa.Controller;
using LorviZa.Model;
using System.Linq;
using System;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    /// <summary>
    /// Interaction logic for ScheduleDailyItem.xaml
    /// </summary>
    public partial class ScheduleDailyItem : UserControl
    {
        /// <summary>
        /// Set on left-button down, and cleared on button up or on entering without the button
        /// pressed.
        /// </summary>
        private bool isMouseDown = false;
        private bool isMouseOver = false;
        /// <summary>
        /// bgBrush serves as both border and fill for an item that is selected, not clicked and not
        /// hovered.
        /// </summary>
        private static SolidColorBrush bgBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#994B4B4B"));
        private static SolidColorBrush defaultBorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF545454"));
        private static SolidColorBrush defaultBgBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF313131"));
        private static SolidColorBrush warningBorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFCC0E00"));
        private static SolidColorBrush warningBgBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#33CC0E00"));
        private static SolidColorBrush focusedBorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF00B7F1"));
        private static SolidColorBrush focusedBgBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3300B7F1"));
        private static SolidColorBrush transparentBrush = new SolidColorBrush(Colors.Transparent);

        public ScheduleDailyItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When not clicked, hover wins over selection, and selection wins over transparent. Once
        /// clicked, only IsLosed matters. For example, IsClicked false, mouse away and IsSelected
        /// true give bgBrush, while the same item hovered gives defaultBgBrush.
        /// </summary>
        private System.Windows.Media.SolidColorBrush GetBgBrush()
        {
            if(!IsClicked)
            {
                return isMouseOver ? defaultBgBrush: IsSelected ? bgBrush : transparentBrush;
            }
            else
            {
                return IsLosed ? warningBgBrush : focusedBgBrush;
            }
        }

        /// <summary>
        /// Same decision order as GetBgBrush but with border brushes. The selected, unhovered case
        /// reuses bgBrush, so the border matches the fill.
        /// </summary>
        private System.Windows.Media.SolidColorBrush GetBorderBrush()
        {
            if (!IsClicked)
            {
                return isMouseOver ? defaultBorderBrush : IsSelected ? bgBrush : transparentBrush;
            }
            else
            {
                return IsLosed ? warningBorderBrush : focusedBorderBrush;
            }
            
        }

        /// <summary>
        /// A plain property, so changing it triggers no repaint. A new value shows only when a
        /// repaint path next calls GetBorderBrush or GetBgBrush.
        /// </summary>
        public bool IsLosed { get; set; } = false;
        /// <summary>
        /// Starts IsLosed at false and finds the first timetable whose ContentsId equals id.
        /// IsLosed turns true at the first of that timetable's playlists whose contents are flagged
        /// IsLosed, and the rest are not checked. An unknown id leaves IsLosed false, and this
        /// method does not repaint.
        /// </summary>
        private void SetLosedColor(string id)
        {
            this.IsLosed = false;

            TimeTableContents selectedTimeTable = CmsDataManager.Default.TimeTableList.FirstOrDefault(ttb => ttb.ContentsId == id);
            if(selectedTimeTable != null)
            {
                foreach (PlayListInformation? playListInfo in selectedTimeTable.PlayListInfoList)
                {
                    // The explicit cast throws InvalidCastException if GetContents returns some
                    // other non-null type. A null result passes the cast and is skipped by the
                    // check below.
                    PlayListContents playListContent = (PlayListContents)CmsDataManager.Default.GetContents(playListInfo.PlayListContentId);
                    if(playListContent != null && playListContent.IsLosed)
                    {
                        this.IsLosed = true;
                        return;
                    }
                }
            }
        }

        public string TimeTableId
        {
            get { return (string)GetValue(TimeTableIdProperty); }
            set { SetValue(TimeTableIdProperty, value); }
        }
        public static readonly DependencyProperty TimeTableIdProperty = DependencyProperty.Register(nameof(TimeTableId), typeof(string), typeof(ScheduleDailyItem), new PropertyMetadata(string.Empty, OnTimeTableIdChanged));
        private static void OnTimeTableIdChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The pattern match skips null, so a null id leaves IsLosed as it was.
            if(e.NewValue is string newId)
            {
                ((ScheduleDailyItem)d).SetLosedColor(newId);
            }
           
        }
        public string TimeTableName
        {
            get { return (string)GetValue(TimeTableNameProperty); }
            set { SetValue(TimeTableNameProperty, value); }
        }
        public static readonly DependencyProperty TimeTableNameProperty = DependencyProperty.Register(nameof(TimeTableName), typeof(string), typeof(ScheduleDailyItem), new PropertyMetadata(string.Empty,OnTimeTableNameChanged));
        /// <summary>
        /// A non-empty name shows the divider and title and paints by current state. A null or
        /// empty name hides them, clears both brushes and deselects the item; Hidden keeps their
        /// layout space.
        /// </summary>
        private static void OnTimeTableNameChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ScheduleDailyItem ctrl = d as ScheduleDailyItem;

            try
            {
                // The null check sits inside the try, so a sender that is not a ScheduleDailyItem
                // is logged rather than thrown back to WPF.
                if (ctrl == null) { throw new InvalidOperationException("ScheduleDailyItem.xaml.cs OnTimeTableNameChanged ctrl is null"); }

                if (!string.IsNullOrEmpty((string)e.NewValue))
                {
                    ctrl.verLineItem.Visibility = System.Windows.Visibility.Visible;
                    ctrl.titleNMItem.Visibility = System.Windows.Visibility.Visible;
                    ctrl.ItemBorder.BorderBrush = ctrl.GetBorderBrush();
                    ctrl.ItemBorder.Background = ctrl.GetBgBrush();
                }
                else
                {
                    ctrl.verLineItem.Visibility = System.Windows.Visibility.Hidden;
                    ctrl.titleNMItem.Visibility = System.Windows.Visibility.Hidden;
                    ctrl.ItemBorder.BorderBrush = transparentBrush;
                    ctrl.ItemBorder.Background = transparentBrush;
                    // If IsSelected was true, clearing it fires OnIsSelectedChanged, which
                    // repaints through the state brushes. The transparent values set above then
                    // survive only when the item is neither clicked nor hovered.
                    ctrl.IsSelected = false;
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }

        public bool IsClicked
        {
            get { return (bool)GetValue(IsClickedProperty); }
            set { SetValue(IsClickedProperty, value); }
        }
        /// <summary>
        /// Shares OnIsSelectedChanged with IsSelected, because either change only needs a repaint
        /// from current state.
        /// </summary>
        public static readonly DependencyProperty IsClickedProperty = DependencyProperty.Register(nameof(IsClicked), typeof(bool), typeof(ScheduleDailyItem), new PropertyMetadata(false, OnIsSelectedChanged));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(ScheduleDailyItem), new PropertyMetadata(false, OnIsSelectedChanged));
        private static void OnIsSelectedChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ScheduleDailyItem ctrl = d as ScheduleDailyItem;

            try
            {
                if (ctrl == null) { throw new InvalidOperationException("ScheduleDailyItem.cs OnIsSelectedChanged ctrl is null"); }

                ctrl.ItemBorder.BorderBrush = ctrl.GetBorderBrush();
                ctrl.ItemBorder.Background = ctrl.GetBgBrush();
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
            }
        }
        public System.Windows.Media.Brush ShowColor
        {
            get { return (System.Windows.Media.Brush)GetValue(ShowColorProperty); }
            set { SetValue(ShowColorProperty, value); }
        }
        /// <summary>
        /// Defaults to Brushes.Blue and has no callback, so nothing in this class reacts when it
        /// changes.
        /// </summary>
        public static readonly DependencyProperty ShowColorProperty = DependencyProperty.Register(nameof(ShowColor), typeof(System.Windows.Media.Brush), typeof(ScheduleDailyItem), new PropertyMetadata(System.Windows.Media.Brushes.Blue));
        public ICommand MyCommand
        {
            get { return (ICommand)GetValue(MyCommandProperty); }
            set { SetValue(MyCommandProperty, value); }
        }
        public static readonly DependencyProperty MyCommandProperty = DependencyProperty.Register(nameof(MyCommand), typeof(ICommand), typeof(ScheduleDailyItem), new PropertyMetadata(null));
        /// <summary>
        /// Entering without the left button held drops any press recorded earlier, because its
        /// release happened outside this control.
        /// </summary>
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                isMouseDown = false;
            }
            isMouseOver = true;

            this.ItemBorder.BorderBrush = this.GetBorderBrush();
            this.ItemBorder.Background = this.GetBgBrush();

            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            isMouseOver = false;

            this.ItemBorder.BorderBrush = this.GetBorderBrush();
            this.ItemBorder.Background = this.GetBgBrush();

            base.OnMouseLeave(e);
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            isMouseDown = true;
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Repaints from current state but does not change IsClicked. This class never sets
        /// IsClicked or IsSelected from mouse input.
        /// </summary>
        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            isMouseDown = false;
           
            this.ItemBorder.BorderBrush = this.GetBorderBrush();
            this.ItemBorder.Background = this.GetBgBrush();

            base.OnMouseLeftButtonUp(e);
        }

        public bool SingleDays
        {
            get { return (bool)GetValue(SingleDaysProperty); }
            set { SetValue(SingleDaysProperty, value); }
        }
        public static readonly DependencyProperty SingleDaysProperty = DependencyProperty.Register(nameof(SingleDays), typeof(bool), typeof(ScheduleDailyItem), new PropertyMetadata(false, OnSingleDaysChanged));
        private static void OnSingleDaysChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
