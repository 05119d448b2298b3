/*
 * Shows one FMP output's settings from the master data store as bindable fields and writes edits
 * back to that output's model. UpdateShowData must run first, because it caches the output object,
 * its controller and its output index, and the combo handler, OpenWeb, Update and IsConnectError
 * all use them. Changing the combo index writes the image direction to the model at once. Address,
 * port and credentials are written only by Update, which also copies the credentials to the
 * sibling outputs under the same parent, reconnects and then sends UpdateDeviceEndCommand.
 * Messenger registrations made on activation refresh the shown name or remove both registrations.
 */
using System.Diagnostics;
using System.Web;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Enumeration;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpOutputPropertyViewModel : BasePageViewModel
    {
        [ObservableProperty]
        private string _fmpModel = string.Empty;

        [ObservableProperty]
        private string _fmpSerialNum = string.Empty;

        [ObservableProperty]
        private string _fmpName = string.Empty;

        [ObservableProperty]
        private string _fmpIP = string.Empty;

        [ObservableProperty]
        private int _fmpPort = 0;

        [ObservableProperty]
        private string _fmpUserName = string.Empty;

        [ObservableProperty]
        private string _fmpPassword = string.Empty;

        /// <summary>
        /// Used directly as the ImageDirectionTypes value, for example index 2 becomes
        /// (ImageDirectionTypes)2, so the list order and the enum values have to line up.
        /// </summary>
        [ObservableProperty]
        private int _cmbSelectedIndex = 0;

        [ObservableProperty]
        private Visibility _isUpdateButtonShow;

        [ObservableProperty]
        private Visibility _isWebCtrlButtonShow;

        [ObservableProperty]
        private string _passWordChar = string.Empty;

        [ObservableProperty]
        private bool _clearButtonEnable = true;

        [ObservableProperty]
        private bool _revealButtonEnabled = false;

        /// <summary>
        /// Id of the output on display, set by UpdateShowData and checked by UpadataDivicesName
        /// before it refreshes the name.
        /// </summary>
        private string _outputObjId = string.Empty;

        private FmpController _controller;
        /// <summary>
        /// Position of this output inside its controller, used to index OutputStatusList and, in
        /// Update, to tell this output apart from its siblings.
        /// </summary>
        private int _outputIndex;
        private FmpOutput _fmpOutputObject;
        /// <summary>
        /// Refreshed from the controller on every OpenWeb call.
        /// </summary>
        private string _mainIp = string.Empty;

        public FmpOutputPropertyViewModel() { }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The property is matched by its name string, so renaming CmbSelectedIndex would
            // silently stop the image direction from reaching the model.
            if (e.PropertyName == "CmbSelectedIndex")
            {
                // This also runs when UpdateShowData loads the index from the model, which just
                // writes the same value back.
                _fmpOutputObject.FmpInfo.ImageDirection = (ImageDirectionTypes)CmbSelectedIndex;
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Both registrations use tokens, so UnregisterSim can remove them by token later.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
            {
                UnregisterSim();
            });
        }

        private void UpadataDivicesName()
        {
            // Name-change messages are broadcast, so this returns early unless this view's output
            // is the current object.
            if (!Utilities.Utilities.IsCurrentObject(_outputObjId))
            {
                return;
            }
            FmpOutput model = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(_outputObjId);
            if (model != null)
            {
                // The fetched model only decides whether to update, and the name itself is read
                // from the object cached by UpdateShowData.
                FmpName = _fmpOutputObject.ObjName;
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Only the name registration is dropped here, and the UnregisterSim registration stays
            // until that message arrives.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
        }

        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        [RelayCommand]
        public void OpenWeb(object obj)
        {
            string conn = "http://";
            if (!string.IsNullOrEmpty(FmpUserName) && !string.IsNullOrEmpty(FmpPassword))
            {
                conn = conn + HttpUtility.UrlEncode(FmpUserName) + ":" + HttpUtility.UrlEncode(FmpPassword) + "@";
            }
            // A master address from the controller takes priority over the edited FmpIP whenever
            // it is non-empty.
            _mainIp = _controller.GetMasterIp(0);
            // ユニットは未設定の場合、一時メモリ上の値を設定
            if (string.IsNullOrEmpty(_mainIp))
            {
                conn += FmpIP;
            }
            else
            {
                conn += _mainIp;
            }
            // UseShellExecute is needed so the URL opens in the default browser instead of being
            // run as an executable.
            Process.Start(new ProcessStartInfo(conn) { UseShellExecute = true });  // Web設定画面を開く
        }

        [RelayCommand]
        public void Update(object obj)
        {
            // The edited connection values are stored on this output before the siblings are
            // touched and before the reconnect.
            _fmpOutputObject.FmpInfo.IpAddress = FmpIP;
            _fmpOutputObject.FmpInfo.Port = FmpPort;
            _fmpOutputObject.FmpInfo.UserId = FmpUserName;
            _fmpOutputObject.FmpInfo.Password = FmpPassword;

            FmpObject parentObj = IIAController.Controller.MasterDataManager.Default.GetObject(_fmpOutputObject.ParentId) as FmpObject;
            if (parentObj != null)
            {
                // Only the user id and password are shared across outputs of the same parent, and
                // each output keeps its own address and port.
                foreach (string op in parentObj.FmpOutputs)
                {
                    var fmpOutput = IIAController.Controller.MasterDataManager.Default.GetObject(op) as FmpOutput;
                    if (fmpOutput != null)
                    {
                        int opIndex = GetFmpOutputIndex(op);
                        // Siblings are told apart by their output index, not by their object id.
                        if (opIndex != _outputIndex)
                        {
                            fmpOutput.FmpInfo.UserId = FmpUserName;
                            fmpOutput.FmpInfo.Password = FmpPassword;
                        }
                    }
                }
            }
            // The reconnect runs after every model has been updated, so it sees the new settings.
            _controller.Reconnect();

            UpdateDeviceEndCommand cmd = new UpdateDeviceEndCommand();
            cmd.objectInfo = _fmpOutputObject;
            WeakReferenceMessenger.Default.Send(cmd);
        }

        public override void UpdateShowData(string message)
        {
            // The id, object, controller and index are cached before any property is set, because
            // setting CmbSelectedIndex triggers OnPropertyChanged, which writes into
            // _fmpOutputObject.
            _outputObjId = message;
            _fmpOutputObject = IIAController.Controller.MasterDataManager.Default.GetObject(message) as FmpOutput;
            _controller = GetFmpControllerByOutput(message);
            _outputIndex = GetFmpOutputIndex(message);
            // If the lookup fails, the fields keep whatever the previous output showed.
            if (_fmpOutputObject != null)
            {
                FmpModel = _fmpOutputObject.FmpInfo.ModelName;
                FmpSerialNum = _fmpOutputObject.FmpInfo.SerialNo;
                FmpName = _fmpOutputObject.ObjName;
                FmpIP = _fmpOutputObject.FmpInfo.IpAddress;
                FmpPort = _fmpOutputObject.FmpInfo.Port;
                FmpUserName = _fmpOutputObject.FmpInfo.UserId;
                FmpPassword = _fmpOutputObject.FmpInfo.Password;
                CmbSelectedIndex = (int)_fmpOutputObject.FmpInfo.ImageDirection;
            }
        }

        public bool IsConnectError()
        {
            var result = false;
            // Any non-zero ConnectStatus counts as an error. _outputIndex must be a valid position
            // in OutputStatusList.
            if (_controller.OutputStatusList[_outputIndex].ConnectStatus != 0)
            {
                result = true;
            }
            return result;
        }
    }
}
