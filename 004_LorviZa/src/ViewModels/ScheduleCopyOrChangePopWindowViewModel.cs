using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// スケジュールのコピー・変更ウィンドウの ViewModel
    /// </summary>
    public partial class ScheduleCopyOrChangePopWindowViewModel : ObservableObject
    {

        /// <summary>
        /// The window closes itself when this is raised.
        /// </summary>
        public event EventHandler CloseRequest;

        protected virtual void OnCloseRequest()
        {
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }

        [RelayCommand]
        private void Close()
        {
            OnCloseRequest();
        }
    }
}
