using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Controller;
using LorviZa.SingletonModel;
using System;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// プロジェクト保存ウィンドウの ViewModel
    /// </summary>
    public partial class SaveProjectPopWindowViewModel : ObservableObject
    {
        /// <summary>
        /// プロジェクト名
        /// </summary>
        [ObservableProperty]
        private string _titleName;

        /// <summary>
        /// 保存先のフォルダ
        /// </summary>
        [ObservableProperty]
        private string _savePath;

        /// <summary>
        /// The dialog opens on the current project's name and the last save folder.
        /// </summary>
        public SaveProjectPopWindowViewModel()
        {
            TitleName = ProjectManager.GetInstance().ProjectName;
            SavePath = GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath;
        }

        /// <summary>
        /// Set by the window; closes it.
        /// </summary>
        public Action CloseAction { get; set; }

        [RelayCommand]
        private void Close()
        {
            CloseAction?.Invoke();
        }
    }
}
