using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// プロジェクトのダウンロードウィンドウの ViewModel
    /// </summary>
    public partial class DownloadProjectPopWindowViewModel : ObservableObject
    {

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
