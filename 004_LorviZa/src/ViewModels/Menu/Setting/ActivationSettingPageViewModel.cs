using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;

namespace LorviZa.ViewModels.Menu.Setting
{
    /// <summary>
    /// アクティベーション設定ページの ViewModel
    /// </summary>
    public partial class ActivationSettingPageViewModel : ObservableObject
    {
        /// <summary>
        /// コンピュータ名
        /// </summary>
        [ObservableProperty]
        private string _computerName;

        /// <summary>
        /// リクエストコード
        /// </summary>
        [ObservableProperty]
        private string _requestCode;

        /// <summary>
        /// アクティベーションコード（解除時は解除コード）
        /// </summary>
        [ObservableProperty]
        private string _activationCode;

        /// <summary>
        /// アクティベーション操作が可能か
        /// </summary>
        [ObservableProperty]
        private bool _isEnabledActivation;

        /// <summary>
        /// 解除操作が可能か
        /// </summary>
        [ObservableProperty]
        private bool _isEnabledDeactivate;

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
