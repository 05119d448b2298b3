using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.IO;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 新規作成ウィンドウの ViewModel
    /// </summary>
    public partial class CreateNewPopWindowViewModel : ObservableObject
    {
        /// <summary>
        /// 新しいプロジェクト名（既定は保存先で空いている "New Project N"）
        /// </summary>
        [ObservableProperty]
        private string _titleName = Utilities.Utilities.GetDefaultProjectName(GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath);

        /// <summary>
        /// Set by the window; closes it.
        /// </summary>
        public Action CloseAction { get; set; }

        [RelayCommand]
        private void Close()
        {
            CloseAction?.Invoke();
        }

        /// <summary>
        /// Makes the new project: the open one is cleared as opening a project clears it
        /// (LoadProject), and the new one gets its name and folder under the last save root, as
        /// the project made at start does (CreateDefaultProject). It stays new until it is saved.
        /// </summary>
        [RelayCommand]
        private void Create()
        {
            if (string.IsNullOrWhiteSpace(TitleName))
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_ProjectName_EmptyErrorCode);
                return;
            }
            string saveFolder = Path.GetFullPath(Path.Combine(GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath, TitleName));
            if (Directory.Exists(saveFolder))
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_CreateNewErrorCode);
                return;
            }

            ProjectManager project = ProjectManager.GetInstance();
            if (!project.IsNewProject)
            {
                ProjectFileUtils.RemoveTestKDir();
            }
            Utilities.Utilities.ClearSimProject();
            MasterDataManager.Default.ScenceItemImageList.Clear();
            ProgressBarWindow.ShowDialog(() => { Utilities.Utilities.InitAppProject(); });
            // An unsaved new project that was open is removed from disk, as LoadProject does.
            if (project.IsNewProject)
            {
                Utilities.Utilities.RemoveProject(project.ProjectName, project.SaveFolder);
            }

            project.ProjectName = TitleName;
            project.CreateTime = DateTime.Now;
            project.UpdateTime = DateTime.Now;
            project.SaveFolder = saveFolder;
            project.IsNewProject = true;
            Directory.CreateDirectory(saveFolder);

            WeakReferenceMessenger.Default.Send(TitleName, MessageToken.SetMainViewTitle);
            WeakReferenceMessenger.Default.Send("new", MessageToken.ReInitValues);
            Close();
        }
    }
}
