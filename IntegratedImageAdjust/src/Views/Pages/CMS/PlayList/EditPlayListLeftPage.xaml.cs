/*
 * Collapsible left panel whose toggle button sets the content frame's width to 384 when checked
 * and to 0 when unchecked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// Interaction logic for EditPlayListLeftPage.xaml
    /// </summary>
    public partial class EditPlayListLeftPage : Page
    {
        public EditPlayListLeftPage()
        {
            InitializeComponent();
            
            // Matches the expanded width used in setWindowExpand, so the panel opens expanded.
            this.contentFrame.Width = 384;
        }

        private void btnCollapsed_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton toggleButton = sender as ToggleButton;
            if (toggleButton == null) return;
            setWindowExpand(toggleButton.IsChecked.Value);

            // Keyboard focus is cleared after the click so no element keeps it.
            System.Windows.Input.Keyboard.ClearFocus();
        }

        private void setWindowExpand(bool flag)
        {
            if (!flag)
            {
                this.contentFrame.Width = 0;
            }
            else
            {
                this.contentFrame.Width = 384;
            }
        }
    }
}
