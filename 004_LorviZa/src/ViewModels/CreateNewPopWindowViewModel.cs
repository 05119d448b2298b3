using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 新規作成ウィンドウの ViewModel
    /// </summary>
    public partial class CreateNewPopWindowViewModel : ObservableObject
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
