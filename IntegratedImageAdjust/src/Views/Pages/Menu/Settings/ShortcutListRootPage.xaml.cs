using System.Windows.Controls;

namespace LorviZa.Views.Pages.Menu.Settings
{
    /// <summary>
    /// Page of the shortcut-list window: shows the shortcut manager page.
    /// </summary>
    public partial class ShortcutListRootPage : Page
    {
        public ShortcutListRootPage()
        {
            InitializeComponent();
            ShowShortcutManagerPage();
        }

        /// <summary>
        /// Shows the list of shortcut keys and their settings.
        /// </summary>
        public void ShowShortcutManagerPage()
        {
            if (RootFrame.Content is not CommonShortcutManagerPage)
            {
                RootFrame.Navigate(new CommonShortcutManagerPage());
            }
        }
    }
}
