/*
 * Shows one FMP device's properties and a row for each of its outputs. UpdateShowData copies the
 * model, serial number, name, address, user and password from the master data and rebuilds the
 * rows. ChangeShow writes a row's show flag to its output and announces it with an
 * FmpOutputShowMessage, unless hiding a linked output, which is refused. SynchronizeData refetches
 * data and geometry for every listed output behind a progress dialog.
 */
using System;
using LorviZa.ViewModels.Common;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using LorviZa.ViewModels.Messager;
using System.Collections.ObjectModel;
using IIAController.Controller;
using LorviZa.Model;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Threading.Tasks;
using LorviZa.Utilities;
using LorviZa.Views.Windows;
using System.Windows;
using System.Collections.Generic;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpDevicePrppertySectionViewModel: BasePageViewModel
    {
        [ObservableProperty]
        private string _fmpModel = string.Empty;
        [ObservableProperty]
        private string _fmpSerialNum = string.Empty;
        [ObservableProperty]
        private ObservableCollection<FmpOutputItem> _fmpOutputList = new();
        [ObservableProperty]
        private string _fmpName = string.Empty;
        [ObservableProperty]
        private string _fmpIP = string.Empty;
        [ObservableProperty]
        private int _fmpPort;
        [ObservableProperty]
        private string _fmpUserName = string.Empty;
        [ObservableProperty]
        private string _fmpPassword = string.Empty;

        public FmpDevicePrppertySectionViewModel()
        { }

        [RelayCommand]
        private void ChangeShow(FmpOutputItem param)
        {
            // The link check differs by kind: 3D outputs use FmpOutputIsLinkedSim and the others
            // use FmpOutputIsLinked.
            var fmpoutObject = IIAController.Controller.MasterDataManager.Default.GetObject(param.FmpOutputId) as FmpOutput;
            if (fmpoutObject == null)
            {
                return;
            }
            bool result = false;

            if(fmpoutObject.Is3DObject == false)
            {
                result = IIAController.Controller.MasterDataManager.Default.FmpOutputIsLinked(param.FmpOutputId);
            }
            else
            {
                result = IIAController.Controller.MasterDataManager.Default.FmpOutputIsLinkedSim(param.FmpOutputId);
            }

            // Only hiding is refused; showing a linked output goes through. The row's flag is set
            // back to true so the view reverts, and the output's FmpInfo.IsShow is left untouched.
            if (param.IsShow == false && result == true)
            {
                foreach(var item in FmpOutputList)
                {
                    if(item.FmpOutputId == param.FmpOutputId)
                    {
                        item.IsShow = true;
                        break;
                    }
                }
                MessageBoxWindow.ShowWarningDialog(null, "GL_Warning", "WM_OnSite_LinkedDeviceDel_Content");
                return;
            }
            // The model flag is updated before the message is sent, so listeners see the same
            // value in both.
            fmpoutObject.FmpInfo.IsShow = param.IsShow;

            var message = new FmpOutputShowMessage();
            message.FmpOutputId = fmpoutObject.ObjId;
            message.IsShow = fmpoutObject.FmpInfo.IsShow;
            WeakReferenceMessenger.Default.Send(message);          
        }

        [RelayCommand]
        private void SynchronizeData()
        {
            // The action runs inside the progress dialog. For each output, GetFmpData runs on a
            // pool task while GetGeometry runs in turn on the action's thread. WaitAll holds the
            // dialog open until every data task has finished, and rethrows task failures as an
            // AggregateException.
            var action = new Action(() =>
            {
                List<Task> tasks = new List<Task>();
                foreach (var fmpOutputItem in FmpOutputList)
                {
                    // This variable is declared inside the loop, so each task captures its own
                    // output.
                    var fmpOutputObject = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(fmpOutputItem.FmpOutputId);
                    tasks.Add(Task.Run(() =>
                    {
                        Utilities.Utilities.GetFmpData(fmpOutputObject); 
                    }));
                    Utilities.Utilities.GetGeometry(fmpOutputObject);
                }
                Task.WaitAll(tasks.ToArray());
            });
            ProgressBarWindow.ShowDialog(null, action, "", "", false, "", null);
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        /// <summary>
        /// The argument is the device's object id. An id that does not resolve to an FmpObject
        /// leaves every field and row as it was.
        /// </summary>
        public override void UpdateShowData(string message)
        {
            var fmpObject = IIAController.Controller.MasterDataManager.Default.GetObject(message) as FmpObject;
            if (fmpObject != null)
            {
                FmpModel = fmpObject.FmpInfo.ModelName;
                FmpSerialNum = fmpObject.FmpInfo.SerialNo;
                FmpName = fmpObject.ObjName;
                FmpIP = fmpObject.FmpInfo.IpAddress;
                FmpUserName = fmpObject.FmpInfo.UserId;
                FmpPassword= fmpObject.FmpInfo.Password;
                
                // Clearing first keeps repeated calls from stacking duplicate rows.
                FmpOutputList.Clear();

                for (int i = 0; i < fmpObject.FmpOutputs.Count; i++)
                {
                    var fmpOutputObject = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(fmpObject.FmpOutputs[i]);
                    if(fmpOutputObject != null)
                    {
                        var index = GetFmpOutputIndex(fmpOutputObject.ObjId);
                        // Outputs with a negative index get no row, so a device with three outputs
                        // where one has no index shows two rows.
                        if(index >= 0)
                        {
                            FmpOutputItem item = new FmpOutputItem();
                            item.FmpOutputId = fmpOutputObject.ObjId;
                            item.FmpOutputName = fmpOutputObject.ObjName;
                            item.IsShow = fmpOutputObject.FmpInfo.IsShow;
                            item.IsEnable = fmpOutputObject.FmpInfo.IsEnable;
                            FmpOutputList.Add(item);
                        }
                    }
                }
            }
        }
    }
}
