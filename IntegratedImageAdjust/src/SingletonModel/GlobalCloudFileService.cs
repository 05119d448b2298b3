using System.Collections.ObjectModel;
using LorviZa.Controls;

namespace LorviZa.SingletonModel
{
    /// <summary>
    /// The projects stored in the cloud, shown on Home.
    /// </summary>
    public static class GlobalCloudFileService
    {
        public static ObservableCollection<RecentlyOpenedFileItemMode> CloudFileItems { get; } = new ObservableCollection<RecentlyOpenedFileItemMode>();
    }
}
