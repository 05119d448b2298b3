using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 仮想プロジェクタ追加ウィンドウの ViewModel
    /// </summary>
    public partial class AddVirtualProjectorPopWindowViewModel : ObservableObject
    {
        /// <summary>
        /// 追加先の親オブジェクトの ID
        /// </summary>
        public string ParentID { get; set; }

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
