// Stand-in for MahApps.Metro's Microsoft.DwayneNeed.Extensions: the tree look-up that IntegratedImageAdjust calls.
using System.Windows;
using System.Windows.Media;

namespace Microsoft.DwayneNeed.Extensions
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T in the visual (else logical) tree, or null.
        /// </summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = element;
            while (current != null)
            {
                current = current is Visual ? VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
                if (current is T found)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
