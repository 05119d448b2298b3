// Stand-in for WPF-UI's navigation controls (NavigationStore, NavigationItem, NavigationSeparator):
// a vertical list of buttons that shows the page of the clicked item in a Frame.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Wpf.Ui.Common.Interfaces;
using Wpf.Ui.Controls.Interfaces;
using Wpf.Ui.Mvvm.Contracts;

namespace Wpf.Ui.Controls
{
    /// <summary>
    /// Navigation control: its items are NavigationItems; clicking one shows the item's page in Frame.
    /// </summary>
    public class NavigationStore : ItemsControl, INavigation
    {
        public static readonly DependencyProperty FrameProperty =
            DependencyProperty.Register(nameof(Frame), typeof(Frame), typeof(NavigationStore), new PropertyMetadata(null, (d, e) => ((NavigationStore)d).NavigatePending()));

        public static readonly RoutedEvent NavigatedEvent = EventManager.RegisterRoutedEvent(
            nameof(Navigated), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NavigationStore));

        public NavigationStore()
        {
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnItemClick));
            Loaded += (s, e) =>
            {
                // As in WPF-UI, where SelectedPageIndex starts at 0, the first item's page is
                // shown when nothing was selected before the control came up.
                if (Current == null && Items.Count > 0)
                {
                    SelectedPageIndex = 0;
                }
                NavigatePending();
            };
        }

        /// <summary>
        /// Shows the page of a selection made before the frame was there.
        /// </summary>
        private void NavigatePending()
        {
            if (_pendingNavigation && Current != null && Frame != null)
            {
                _pendingNavigation = false;
                NavigateTo(Current, Current.PageType);
            }
        }

        public Frame Frame
        {
            get => (Frame)GetValue(FrameProperty);
            set => SetValue(FrameProperty, value);
        }

        public IPageService PageService { get; set; }

        /// <summary>
        /// Raised after the page of an item has been shown.
        /// </summary>
        public event RoutedEventHandler Navigated
        {
            add => AddHandler(NavigatedEvent, value);
            remove => RemoveHandler(NavigatedEvent, value);
        }

        /// <summary>
        /// The item whose page is shown, or null before the first navigation.
        /// </summary>
        public INavigationItem Current { get; private set; }

        /// <summary>
        /// Position in Items of the selected item, -1 when none is. Setting it shows that item's
        /// page, at once or, while the frame is not there yet, as soon as it is.
        /// </summary>
        public int SelectedPageIndex
        {
            get => Current == null ? -1 : Items.IndexOf(Current);
            set
            {
                if (!Navigate(value))
                {
                    if (Current != null)
                    {
                        Current.IsActive = false;
                    }

                    Current = value >= 0 && value < Items.Count ? Items[value] as INavigationItem : null;
                    if (Current != null)
                    {
                        Current.IsActive = true;
                        _pendingNavigation = true;
                    }
                }
            }
        }

        private bool _pendingNavigation;

        public bool Navigate(Type pageType)
        {
            if (pageType == null)
            {
                return false;
            }

            INavigationItem item = Items.OfType<INavigationItem>().FirstOrDefault(i => i.PageType == pageType);
            return NavigateTo(item, pageType);
        }

        public bool Navigate(int pageIndex)
        {
            if (pageIndex < 0 || pageIndex >= Items.Count || Items[pageIndex] is not INavigationItem item
                || !NavigateTo(item, item.PageType))
            {
                return false;
            }

            // An item selected by its index runs its command, as a click on it does.
            if (item is ButtonBase button && button.Command != null && button.Command.CanExecute(button.CommandParameter))
            {
                button.Command.Execute(button.CommandParameter);
            }

            return true;
        }

        /// <summary>
        /// Called when one of the items is clicked; navigates to its page.
        /// </summary>
        protected virtual void OnNavigationItemClicked(object sender, RoutedEventArgs e)
        {
            if (sender is INavigationItem item)
            {
                NavigateTo(item, item.PageType);
            }
        }

        private void OnItemClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is INavigationItem item && Items.Contains(item))
            {
                OnNavigationItemClicked(item, e);
            }
        }

        private bool NavigateTo(INavigationItem item, Type pageType)
        {
            if (pageType == null || Frame == null)
            {
                return false;
            }

            object page = PageService != null ? PageService.GetPage(pageType) : Activator.CreateInstance(pageType);
            if (page == null)
            {
                return false;
            }

            NotifyAware(Frame.Content, false);

            if (Current != null)
            {
                Current.IsActive = false;
            }

            _pendingNavigation = false;
            Current = item;
            if (item != null)
            {
                item.IsActive = true;
            }

            Frame.Navigate(page);
            NotifyAware(page, true);
            RaiseEvent(new RoutedEventArgs(NavigatedEvent, this));
            return true;
        }

        private static void NotifyAware(object page, bool navigatedTo)
        {
            foreach (object target in new[] { page, (page as FrameworkElement)?.DataContext })
            {
                if (target is INavigationAware aware)
                {
                    if (navigatedTo)
                    {
                        aware.OnNavigatedTo();
                    }
                    else
                    {
                        aware.OnNavigatedFrom();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Item of a NavigationStore: a button that leads to PageType.
    /// </summary>
    public class NavigationItem : System.Windows.Controls.Button, INavigationItem
    {
        public static readonly DependencyProperty PageTagProperty =
            DependencyProperty.Register(nameof(PageTag), typeof(string), typeof(NavigationItem), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty PageTypeProperty =
            DependencyProperty.Register(nameof(PageType), typeof(Type), typeof(NavigationItem), new PropertyMetadata(null));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(NavigationItem), new PropertyMetadata(false));

        public string PageTag
        {
            get => (string)GetValue(PageTagProperty);
            set => SetValue(PageTagProperty, value);
        }

        public Type PageType
        {
            get => (Type)GetValue(PageTypeProperty);
            set => SetValue(PageTypeProperty, value);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }
    }

    /// <summary>
    /// Separator line between the items of a NavigationStore.
    /// </summary>
    public class NavigationSeparator : Separator, INavigationControl
    {
    }
}
