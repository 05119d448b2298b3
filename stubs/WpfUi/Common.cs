// Stand-in for WPF-UI's Wpf.Ui.Common types that IntegratedImageAdjust uses: appearance kinds, symbol names and the
// navigation event.
using System.Windows;
using Wpf.Ui.Controls.Interfaces;

namespace Wpf.Ui.Common
{
    /// <summary>
    /// Colour role of a control.
    /// </summary>
    public enum ControlAppearance
    {
        Primary,
        Secondary,
        Info,
    }

    /// <summary>
    /// Names of the outline symbols that IntegratedImageAdjust shows. The size suffix is the design size.
    /// </summary>
    public enum SymbolRegular
    {
        Empty = 0,
        ArrowCounterclockwise24,
        ArrowMaximize24,
        ArrowMinimize24,
        ArrowRedo24,
        ArrowReset24,
        ArrowUndo24,
        CheckboxChecked24,
        Checkmark24,
        CheckmarkCircle20,
        CheckmarkCircle24,
        CheckmarkCircle28A,
        ChevronRight20,
        CircleHint24,
        Delete24,
        Dismiss24,
        Error20,
        ErrorCircle16,
        ErrorCircle20,
        ErrorCircle24,
        Hand24,
        ImageOff16,
        Info20,
        Info24,
        Info28,
        Link24,
        Maximize24,
        Pause24,
        Play20,
        Play24,
        Restore24,
        Stop24,
        Subtract24,
        Warning24,
        Warning28,
        Warning32,
        ZoomIn24,
        ZoomOut24,
    }

    /// <summary>
    /// Names of the filled symbols that IntegratedImageAdjust shows; their values follow on from SymbolRegular's.
    /// </summary>
    public enum SymbolFilled
    {
        CheckmarkCircle16 = 1000,
    }

    public delegate void RoutedNavigationEvent(INavigation sender, RoutedNavigationEventArgs e);

    /// <summary>
    /// Navigation event: the source is the item being left, CurrentPage the item navigated to.
    /// </summary>
    public class RoutedNavigationEventArgs : RoutedEventArgs
    {
        public RoutedNavigationEventArgs(RoutedEvent routedEvent, object source, INavigationItem currentPage)
            : base(routedEvent, source)
        {
            CurrentPage = currentPage;
        }

        public INavigationItem CurrentPage { get; }
    }
}
