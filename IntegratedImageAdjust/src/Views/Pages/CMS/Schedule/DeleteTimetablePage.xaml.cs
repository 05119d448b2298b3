/*
 * Confirmation page for deleting a timetable: OK stores true and Cancel stores false in Tag, then
 * the hosting window is closed, so the caller reads the answer from Tag.
 */
using LorviZa.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    /// <summary>
    /// DeleteTimetablePage.xaml 的交互逻辑
    /// </summary>
    public partial class DeleteTimetablePage : Page
    {
        public DeleteTimetablePage()
        {
            this.InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Tag is set before the close so the answer is present once the dialog returns.
            this.Tag = false;
            Utilities.Utilities.CloseWindow(this);
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            this.Tag = true;
            Utilities.Utilities.CloseWindow(this);
        }
    }
}
