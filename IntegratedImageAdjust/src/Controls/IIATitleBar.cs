/*
 * Extends the title bar so its Theme.Changed subscription follows the control's lifetime: it is
 * attached on each load and dropped on unload. Removing the handler before adding it keeps
 * repeated Loaded events from attaching it twice.
 */
using System;
using System.Windows;
using Wpf.Ui.Appearance;

namespace LorviZa.Controls
{
	public class IIATitleBar : Wpf.Ui.Controls.TitleBar
    {
        #region #### Override Functions ####
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // OnInitialized runs once per instance, so the unload handler is attached only once.
            Unloaded += OnUnLoad;
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);
            Theme.Changed -= OnThemeChanged;
            Theme.Changed += OnThemeChanged;
        }
        #endregion
        #region #### EventHandler ####
        protected void OnUnLoad(object sender, RoutedEventArgs e)
        {
            Theme.Changed -= OnThemeChanged;
        }

        #endregion
    }
}
