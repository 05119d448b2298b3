/*
 * Code-behind for a page with no view model whose only behavior is closing the window that hosts
 * it when its close button is clicked.
 */
using System.Windows.Controls;
using System.Windows;
using LorviZa.Utilities;
namespace LorviZa.Views.Pages.Menu.Help
{
    public partial class SendingCompletedPage : Page
    {
        public SendingCompletedPage()
        {
            InitializeComponent();
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Utilities.Utilities.CloseWindow(this);
        }
    }
}
