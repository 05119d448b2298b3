// Stand-in for WPF-UI's Wpf.Ui.Controls.Interfaces: the navigation contracts that IntegratedImageAdjust uses.
using System;
using System.Windows.Controls;
using Wpf.Ui.Mvvm.Contracts;

namespace Wpf.Ui.Controls.Interfaces
{
    /// <summary>
    /// Anything placed in a navigation control's items (items and separators).
    /// </summary>
    public interface INavigationControl
    {
    }

    /// <summary>
    /// An item of a navigation control that leads to a page.
    /// </summary>
    public interface INavigationItem : INavigationControl
    {
        string PageTag { get; set; }

        Type PageType { get; set; }

        bool IsActive { get; set; }
    }

    /// <summary>
    /// A navigation control: items that show pages in a frame.
    /// </summary>
    public interface INavigation
    {
        Frame Frame { get; set; }

        IPageService PageService { get; set; }

        INavigationItem Current { get; }

        ItemCollection Items { get; }

        bool Navigate(Type pageType);

        bool Navigate(int pageIndex);
    }
}
