using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 映像表示エリアの自動レイアウトページの ViewModel
    /// </summary>
    public partial class ContentAreaProjectorLayoutAutoPageViewModel : ObservableObject
    {
        /// <summary>
        /// The page closes the window that holds it when this is raised.
        /// </summary>
        public event EventHandler CloseRequest;

        [RelayCommand]
        private void Close()
        {
            CloseRequest?.Invoke(this, EventArgs.Empty);
        }
    }
}
