/*
 * Code-behind for a collection settings page that only builds its XAML content; Dispose drops the
 * data context so bindings let go of their source.
 */
using LorviZa.Utilities;
using System;
using System.Windows.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Collection
{
    /// <summary>
    /// CollectionSettingsPage.xaml
    /// </summary>
    public partial class CollectionSettingsPage : UiPage, IDisposable
    {
        public CollectionSettingsPage()
        {
            InitializeComponent();
        }

        public void Dispose()
        {
            this.DataContext = null;
        }
    }
}
