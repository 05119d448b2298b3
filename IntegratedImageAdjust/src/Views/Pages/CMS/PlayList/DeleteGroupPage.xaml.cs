/*
 * Group delete confirmation that puts true in Tag on OK and false on Cancel, then closes its host
 * window so the caller can read the choice.
 */
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// Page Controller Display Group(Delete Group)
    /// </summary>
    public partial class DeleteGroupPage : Page
    {
        public DeleteGroupPage()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Tag = false;
            Utilities.Utilities.CloseWindow(this);
        }

        private void OkButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Tag = true;
            Utilities.Utilities.CloseWindow(this);
        }
    }
}
