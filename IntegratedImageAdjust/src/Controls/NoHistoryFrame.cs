using System.Windows.Controls;
using System.Windows.Navigation;

namespace LorviZa.Controls
{
    /// <summary>
    /// Frame that keeps no back/forward history: each page it shows replaces the previous one, and
    /// it shows no navigation bar.
    /// </summary>
    public class NoHistoryFrame : Frame
    {
        public NoHistoryFrame()
        {
            NavigationUIVisibility = NavigationUIVisibility.Hidden;
            JournalOwnership = JournalOwnership.OwnsJournal;
            Navigated += (sender, e) =>
            {
                while (CanGoBack)
                {
                    RemoveBackEntry();
                }
            };
        }
    }
}
