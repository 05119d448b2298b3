using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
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
