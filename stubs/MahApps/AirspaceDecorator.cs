// Stand-in for MahApps.Metro's Microsoft.DwayneNeed.Interop.AirspaceDecorator: a decorator around
// hosted native content (e.g. a WindowsFormsHost). This stand-in only holds the child and the switch.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.DwayneNeed.Interop
{
    /// <summary>
    /// Decorator placed around hosted native content so WPF content can be drawn over it.
    /// </summary>
    public class AirspaceDecorator : Decorator
    {
        public static readonly DependencyProperty IsOutputRedirectionEnabledProperty =
            DependencyProperty.Register(nameof(IsOutputRedirectionEnabled), typeof(bool), typeof(AirspaceDecorator),
                new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Whether the hosted content's output is redirected into the WPF visual tree.
        /// </summary>
        public bool IsOutputRedirectionEnabled
        {
            get => (bool)GetValue(IsOutputRedirectionEnabledProperty);
            set => SetValue(IsOutputRedirectionEnabledProperty, value);
        }
    }
}
