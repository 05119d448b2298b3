using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.SingletonModel;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System.Windows;

namespace LorviZa.ViewModels
{
    public partial class HomeViewViewModel : ObservableObject
    {
        /// <summary>
        /// Opens a project of the recent list, once the open one is saved or given up.
        /// </summary>
        [RelayCommand]
        private void OpenRecent(RecentlyOpenedFileItemMode item)
        {
            if (Utilities.Utilities.ConfirmSaveProject())
            {
                Open(item.ProjectSavePath, item);
            }
        }

        /// <summary>
        /// Downloads a project of the cloud list into a folder of its own, then opens it.
        /// </summary>
        [RelayCommand]
        private void Download(RecentlyOpenedFileItemMode item)
        {
            if (!Utilities.Utilities.ConfirmSaveProject())
            {
                return;
            }
            var window = new DownloadProjectPopWindow();
            var download = (DownloadProjectPopWindowViewModel)window.DataContext;
            download.ProjectId = item.VssProjectId;
            download.ProjectName = item.ProjectName;
            window.ShowDialog();
            if (download.ProjectFolder != null)
            {
                Open(download.ProjectFolder, item);
            }
        }

        /// <summary>
        /// After the project is loaded, the main window shows its page (3D when the project has a
        /// simulation and the 3D page is shown, on-site, then playlist, as OpenProject chooses by
        /// file) and its name.
        /// </summary>
        private static void Open(string projectFolder, RecentlyOpenedFileItemMode item)
        {
            if (Utilities.Utilities.OpenRecentProject(projectFolder, item.ProjectName) != 0)
            {
                return;
            }
            Utilities.Utilities.IsOpenRecentProject = true;
            GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath = Utilities.Utilities.GetParentFolderPath(projectFolder);

            int page = item.IsSim && GlobalRecentlyOpenedService.Instance.Is3DSimVisibility == Visibility.Visible ? 1
                : item.IsSim || item.IsOs ? 2
                : item.IsCms ? 3 : 0;
            WeakReferenceMessenger.Default.Send(new[] { page.ToString(), item.ProjectName }, MessageToken.OnNavigationItem);
            WeakReferenceMessenger.Default.Send("existing", MessageToken.ReInitValues);
        }
    }
}
