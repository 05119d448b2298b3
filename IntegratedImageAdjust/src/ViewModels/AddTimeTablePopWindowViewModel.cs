using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Windows.Media;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// タイムテーブル追加ウィンドウの ViewModel
    /// </summary>
    public partial class AddTimeTablePopWindowViewModel : ObservableObject
    {
        /// <summary>
        /// The name of the new timetable; the next free default name is offered.
        /// </summary>
        [ObservableProperty]
        private string _name = Utilities.Utilities.GetDefaultName(CmsDataManager.Default.TimeTableList, "Timetable");

        public int InputMaxLength => Utilities.Utilities.InputMaxLength;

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
        /// Creates the timetable in the CMS data (starting at 00:00, in the default tag colour the
        /// timetable list gives an unset colour) and sends it to the timetable panel.
        /// </summary>
        [RelayCommand]
        private void Add()
        {
            if (!IsNameAccepted(Name))
            {
                return;
            }
            Color tagColor = (Color)ColorConverter.ConvertFromString("#FFFF0055");
            var timeTable = (TimeTableContents)CmsFactory.Defalut.CreateContent(new TimeTableContents
            {
                DayStaTime = IIAConstant.START_TIME_ZERO,
                TagColorA = tagColor.A,
                TagColorR = tagColor.R,
                TagColorG = tagColor.G,
                TagColorB = tagColor.B,
            });
            timeTable.ContentsName = Name.Trim();
            WeakReferenceMessenger.Default.Send(new TransferValueMessage<TimeTableContents>(timeTable), MessageToken.AddNewTimeTable);
            OnCloseRequest();
        }

        /// <summary>
        /// A CMS name must not be blank and must hold only the characters media names may hold; the
        /// user is warned otherwise, as the playlist dialogs do.
        /// </summary>
        internal static bool IsNameAccepted(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                MessageBoxWindow.ShowWarningDialog(null, "WM_CMS_NB_Title", "WM_CMS_NB_Content");
                return false;
            }
            if (!MediaFileHelper.ValidateInputStr(name))
            {
                MessageBoxWindow.ShowWarningDialog(null, "WM_CMS_ICL_Title", "WM_CMS_ICL_Content");
                return false;
            }
            return true;
        }
    }
}
