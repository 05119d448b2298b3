using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;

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

        /// <summary>
        /// The new name, starting as the current one.
        /// </summary>
        [ObservableProperty]
        private string _name;

        public int InputMaxLength => Utilities.Utilities.InputMaxLength;

        public TimeTableChangeNamePopWindowViewModel(TimeTableContents timeTable)
        {
            TimeTable = timeTable;
            _name = timeTable.ContentsName;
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

        /// <summary>
        /// Sends the timetable's new name, with its tag colour, to the timetable sections; the
        /// section of this timetable writes it to the CMS data and its header.
        /// </summary>
        [RelayCommand]
        private void Rename()
        {
            if (!AddTimeTablePopWindowViewModel.IsNameAccepted(Name))
            {
                return;
            }
            var updated = new TimeTableContents
            {
                ContentsId = TimeTable.ContentsId,
                ContentsName = Name.Trim(),
                TagColorA = TimeTable.TagColorA,
                TagColorR = TimeTable.TagColorR,
                TagColorG = TimeTable.TagColorG,
                TagColorB = TimeTable.TagColorB,
            };
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<TimeTableContents>(updated), MessageToken.TimeTableInfoUpdated);
            OnCloseRequest();
        }
    }
}
