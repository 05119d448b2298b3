/*
 * Shows the shared command-control log as an observable list sorted by time. The list is filled
 * once on construction and refilled by UpdataLog, and the delete command clears both the stored
 * log and the list.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using LorviZa.Utilities;

namespace LorviZa.ViewModels.Command
{
    internal partial class CmdLogCtrlViewModel : ObservableRecipient, IBaseViewModel
    {
        [ObservableProperty]
        public ObservableCollection<CommandControlLogModel> _cmdLogList = new ObservableCollection<CommandControlLogModel>();
        
        public CmdLogCtrlViewModel()
        {

            UpdataLog();
        }
        [RelayCommand]

        private void DelLog()
        {
            CommandControlUtils.DeleteLog();
            // The stored log is deleted first, and the displayed list is then emptied so the view
            // matches it.
            if (CmdLogList.Any())
            {
                CmdLogList.Clear();
            }

        }
        
        public void UpdataLog()
        {
            
            if(CommandControlUtils.LogList.Any())
            {
                // Copying before sorting leaves the shared LogList order untouched. OrderBy is
                // stable, so entries with equal times keep their stored order. When LogList is
                // empty, the displayed list is left as it is.
                List<CommandControlLogModel> s = new List<CommandControlLogModel>(CommandControlUtils.LogList);
                s = s.OrderBy(log => log.Time).ToList();
                if (CmdLogList.Any())
                {
                    CmdLogList.Clear();
                }
                foreach(CommandControlLogModel l in s)
                {
                    CmdLogList.Add(l);
                }
            }
        }

        public void Initialize(object? parameter){
        }
    }
}
