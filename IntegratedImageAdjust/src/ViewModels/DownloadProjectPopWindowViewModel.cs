using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.SingletonModel;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using System;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// プロジェクトのダウンロードウィンドウの ViewModel
    /// </summary>
    public partial class DownloadProjectPopWindowViewModel : ObservableObject
    {
        /// <summary>
        /// クラウド上のプロジェクト ID（呼び出し元が設定する）
        /// </summary>
        public string ProjectId { get; set; } = string.Empty;

        /// <summary>
        /// クラウド上のプロジェクト名
        /// </summary>
        [ObservableProperty]
        private string _projectName = string.Empty;

        /// <summary>
        /// ダウンロード先のフォルダ（既定は前回の保存先）
        /// </summary>
        [ObservableProperty]
        private string _savePath = GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.LatestSaveRootPath;

        /// <summary>
        /// The folder the project was extracted into; null until a download succeeds.
        /// </summary>
        public string? ProjectFolder { get; private set; }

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
        /// Downloads the project's archive and extracts it under the folder, then closes; a
        /// failure is shown and the window stays open.
        /// </summary>
        [RelayCommand]
        private void Download()
        {
            string errorMessage = string.Empty;
            ProgressBarWindow.ShowDialog(null, () =>
            {
                try
                {
                    ProjectFolder = new CloudTransferHelper().DownloadAndDecompressFile(ProjectId, ProjectName, SavePath);
                }
                catch (Exception ex)
                {
                    errorMessage = ex.InnerException?.Message ?? ex.Message;
                }
            }, LanguageUtils.GetLanguageText("GL_PleaseWait"));

            if (ProjectFolder == null)
            {
                MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, "Download failed", errorMessage);
                return;
            }
            Close();
        }
    }
}
