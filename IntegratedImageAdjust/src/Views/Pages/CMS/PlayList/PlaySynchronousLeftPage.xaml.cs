/*
 * A collapsible side page. It starts with its content frame 384 wide, and the toggle button sets
 * the width to 384 when checked or 0 when not.
 */
using LorviZa.ViewModels.CMS.Playlist;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// PlaySynchronousLeftPage.xaml 的交互逻辑
    /// </summary>
    public partial class PlaySynchronousLeftPage : Page
    {
        public PlaySynchronousLeftPage()
        {
            InitializeComponent();
            contentFrame.Width = 384;
        }

        private void btnCollapsed_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender is not System.Windows.Controls.Primitives.ToggleButton btn)
                return;

            // IsChecked.Value throws if the toggle is ever in the null third state, so the button
            // must stay two-state.
            setWindowExpand(btn.IsChecked.Value);
        }

        private void setWindowExpand(bool flag)
        {
            if (!flag)
            {
                contentFrame.Width = 0;
            }
            else
            {
                contentFrame.Width = 384;
            }
        }
    }
}
