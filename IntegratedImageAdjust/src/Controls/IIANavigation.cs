/*
 * Extends a navigation store so that each item click first raises a bubbling PrevNavigateItemClick
 * event carrying the current page and the clicked item. A handler can cancel the navigation by
 * marking that event handled; otherwise the base class navigates as usual.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Controls
{
    public class IIANavigation : Wpf.Ui.Controls.NavigationStore
    {
        public static readonly RoutedEvent PrevNavigateItemClickEvent = EventManager.RegisterRoutedEvent(
        "PrevNavigateItemClick", RoutingStrategy.Bubble, typeof(Wpf.Ui.Common.RoutedNavigationEvent), typeof(IIANavigation));

        public event Wpf.Ui.Common.RoutedNavigationEvent PrevNavigateItemClick
        {
            add
            {
                AddHandler(PrevNavigateItemClickEvent, value);
            }
            remove
            {
                RemoveHandler(PrevNavigateItemClickEvent, value);
            }
        }


        protected override void OnNavigationItemClicked(object sender, RoutedEventArgs e)
        {
            // Current is read before the base navigation runs, so it is the item being left. The
            // cast throws if the click comes from something that is not an INavigationItem.
            var eventArg = new Wpf.Ui.Common.RoutedNavigationEventArgs(
            PrevNavigateItemClickEvent,
            Current,
            (Wpf.Ui.Controls.Interfaces.INavigationItem)sender);

            RaiseEvent(eventArg);

            if (eventArg.Handled == false)
            {
                base.OnNavigationItemClicked(sender, e);
            }
        }
    }
}
