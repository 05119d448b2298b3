/*
 * Collapsible side panel: a toggle button switches its content frame between a fixed 384-unit
 * width and zero.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    /// <summary>
    /// CalendarLeftPanel.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarLeftPanel :UiPage
    {
        /// <summary>
        /// Width of the content frame when expanded, applied at construction and on every expand.
        /// </summary>
        private const double WindowWidth = 384;

        public CalendarLeftPanel()
        {
            InitializeComponent();
            this.contentFrame.Width = WindowWidth;
        }

        private void btnCollapsed_Click(object sender , RoutedEventArgs e)
        {
            ToggleButton? toggle = (ToggleButton)sender;
            if(toggle == null)
            {
                return;
            }

            // The toggle is read as two-state: checked expands the frame and unchecked collapses
            // it.
            setWindowExpand(toggle.IsChecked!.Value);
        }

        /// <summary>
        /// Set the window expand state
        /// </summary>
        /// <param name="flag">is window expand</param>
        private void setWindowExpand(bool flag)
        {
            if (flag)
            {
                this.contentFrame.Width = WindowWidth;
            }
            else
            {
                // A zero width hides the frame's content while the frame stays in the layout.
                this.contentFrame.Width = 0;
            }
        }
    }
}
