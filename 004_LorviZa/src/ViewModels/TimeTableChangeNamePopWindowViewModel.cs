using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using LorviZa.Model;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// タイムテーブル名変更ウィンドウの ViewModel
    /// </summary>
    public partial class TimeTableChangeNamePopWindowViewModel : ObservableObject
    {
        /// <summary>
        /// 名前を変更するタイムテーブル
        /// </summary>
        public TimeTableContents TimeTable { get; }

        public TimeTableChangeNamePopWindowViewModel(TimeTableContents timeTable)
        {
            TimeTable = timeTable;
        }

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
