/*
 * WPF template selector that picks TrueTemplate or FalseTemplate for a BlendingGammaSettingArea by
 * its IsQuantityTwo flag, and defers to the base selector for any other item.
 */
using LorviZa.Models;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Utilities
{
    public class BlendingAreaTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TrueTemplate { get; set; }

        public DataTemplate FalseTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var blendingGammaSettingArea = item as BlendingGammaSettingArea;
            if (blendingGammaSettingArea != null)
            {
                // Only a value of true picks TrueTemplate; anything else falls to FalseTemplate.
                return blendingGammaSettingArea.IsQuantityTwo != true ? FalseTemplate : TrueTemplate;
            }
            return base.SelectTemplate(item, container);
        }
    }
}
