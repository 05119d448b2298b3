/*
 * Confirmation page for sending schedule data: OK stores true and Cancel false in Tag before the
 * hosting window closes, for the caller to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.Schedule
{
    public partial class ProceedDataSendSchedulePage : Page
    {
        public ProceedDataSendSchedulePage()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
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
