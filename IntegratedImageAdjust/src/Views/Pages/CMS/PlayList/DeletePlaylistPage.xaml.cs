/*
 * Playlist delete confirmation that puts true in Tag on OK and false on Cancel, then closes its
 * host window so the caller can read the choice.
 */
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.PlayList
{
    /// <summary>
    /// Delete Playlist popup
    /// </summary>
    public partial class DeletePlaylistPage : Page
    {
        public DeletePlaylistPage()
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
