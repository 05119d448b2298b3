using System.Collections.ObjectModel;
using System.Windows;
using LorviZa.Controls;

namespace LorviZa.SingletonModel
{
    /// <summary>
    /// The list of recently opened projects shown on Home (RecentlyOpened.Json) and whether the
    /// 3D simulation is shown.
    /// </summary>
    public class GlobalRecentlyOpenedService
    {
        public static GlobalRecentlyOpenedService Instance { get; } = new GlobalRecentlyOpenedService();

        private GlobalRecentlyOpenedService()
        {
        }

        public ObservableCollection<RecentlyOpenedFileItemMode> RecentlyOpenedFileItems { get; set; } = new ObservableCollection<RecentlyOpenedFileItemMode>();

        /// <summary>Visible once the 3D simulation licence is open and 3D is not hidden.</summary>
        public Visibility Is3DSimVisibility { get; set; } = Visibility.Collapsed;
    }
}
