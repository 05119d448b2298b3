/*
 * Backs a projector property page. UpdateShowData loads a ProjectorObject from MasterDataManager
 * by id, looks up its ProjectorController, reads lens, name and projection data from the device,
 * and copies the ProjectorInfo fields into observable properties. Edits flow the other way: each
 * relay command writes the bound value into ProjectorInfo and, when a controller exists, sends it
 * to the device. Update pushes the connection settings and reconnects inside a progress dialog,
 * then broadcasts an UpdateDeviceEndCommand. _pjObject and _controller are shared by every command
 * and stay null until UpdateShowData finds a projector, so commands before then either return or
 * skip the device calls.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using LorviZa.ViewModels.Messager;
using IIAController.Controller;
using System.Web;
using GarvoLio.Enumeration;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorviZa.ViewModels.Projector
{
    public partial class ProjectorPropertyViewModel : BasePageViewModel
    {
        /// <summary>
        /// Null when no controller is registered for the object id; device calls are then skipped
        /// with ?. while local ProjectorInfo edits still happen.
        /// </summary>
        ProjectorController? _controller;

        [ObservableProperty]
        private string _deviceName = string.Empty;

        [ObservableProperty]
        private string _pjIP = string.Empty;

        [ObservableProperty]
        private int _pjPort;

        [ObservableProperty]
        private string _pjUserName = string.Empty;

        /// <summary>
        /// Starts as a mask; OnPropertyChanged copies whatever the user types here into
        /// _realPassword, which is the value Update and OpenWeb use.
        /// </summary>
        [ObservableProperty]
        private string _pjPassword = "********";

        /// <summary>
        /// Maps the lens model list index to the text SaveLensModel stores in
        /// ProjectorInfo.LensModel; only keys 0 through 9 exist, so any other index makes the
        /// lookup throw KeyNotFoundException.
        /// </summary>
        Dictionary<int, string> lensModelDic = new Dictionary<int, string>() { { 0, "USER" },
            { 1, "ET-D75LE6" },
            { 2, "ET-D75LE10" },
            { 3, "ET-D75LE20" },
            { 4, "ET-D75LE30" },
            { 5, "ET-D75LE40" },
            { 6, "ET-D75LE8" },
            { 7, "ET-D75LE95" },
            { 8, "ET-D75LE90" },
            { 9, "ET-D75LE50" },};

        /// <summary>
        /// Filled either from ProjectorInfo.Password in UpdateShowData or from edits to PjPassword,
        /// whichever happened last.
        /// </summary>
        private string _realPassword = string.Empty;

        /// <summary>
        /// Edits go straight into the object returned by MasterDataManager.GetObject, not into a
        /// copy held by this page.
        /// </summary>
        ProjectorObject _pjObject;

        [ObservableProperty]
        private int _cmbSelectedIndex;

        [ObservableProperty]
        private string _model = string.Empty;


        [ObservableProperty]
        private string _serialNo = string.Empty;

        [ObservableProperty]
        private string _lensId = string.Empty;


        [ObservableProperty]
        private string _lensName = string.Empty;


        [ObservableProperty]
        private int _lensModelListSelectedIndex;


        [ObservableProperty]
        private int _imageDirectionListSelectedIndex;


        [ObservableProperty]
        private string _lensModelString = string.Empty;

        [ObservableProperty]
        private bool _imageDirectionEnable = true;

        [ObservableProperty]
        private int _projectionMethodListSelectedIndex;

        [ObservableProperty]
        private string _projectionMethodListSelectedValue = string.Empty;

        [ObservableProperty]
        private bool _lensModelEdit = false;

        [ObservableProperty]
        private Visibility _projectionMethodVis = Visibility.Visible;


        /// <summary>
        /// The generated property setters raise this hook, so selection and password edits take
        /// effect here without separate handlers.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
                case nameof(ImageDirectionListSelectedIndex):
                    // The index maps directly onto ImageDirectionTypes, e.g. list entry 2 becomes
                    // (ImageDirectionTypes)2; before a projector is loaded the selection stays
                    // only in the view model.
                    if (_pjObject is not null)
                    {
                        _pjObject.ProjectorInfo.ImageDirection = (ImageDirectionTypes)ImageDirectionListSelectedIndex;
                    }
                    break;
                case nameof(PjPassword):
                    _realPassword = PjPassword;
                    break;
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Registered on activation and removed in OnDeactivated, so only an active page
            // reacts; the payload is ignored and the name is reread from master data.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (_, _) =>
            {
                UpadataDivicesName();
            });
        }

        private void UpadataDivicesName()
        {
            // A direct cast, so an object of another type under this id throws
            // InvalidCastException instead of giving null.
            var item = (ProjectorObject)MasterDataManager.Default.GetObject(ObjectId);
            if (item is not null)
            {
                DeviceName = item.ProjectorInfo.DeviceName;
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
        }

        [RelayCommand]
        public void Update(object obj)
        {
            // The same password goes into both the control and PJLink password fields.
            if (_pjObject is not null)
            {
                _pjObject.ProjectorInfo.IpAddress = PjIP;
                _pjObject.ProjectorInfo.NTCtrlPort = PjPort;
                _pjObject.ProjectorInfo.UserId = PjUserName;
                _pjObject.ProjectorInfo.Password = _realPassword;
                _pjObject.ProjectorInfo.PasswordPjLink = _realPassword;
            }

            // The first action reconnects while the dialog is shown; the second builds the
            // completion message, adding the extended status only when the controller has a device
            // object after reconnecting.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                _controller?.Reconnect();

            }, () =>
            {
                var command = new UpdateDeviceEndCommand();
                if (_pjObject is not null)
                {
                    command.objectInfo = _pjObject;
                }
                if (_controller?.iiaPjDevice is not null)
                {
                    var status = _controller.GetExtStatus();
                    command.PjExtStatus = status;
                }
                // Sent even when no projector is loaded, in which case objectInfo keeps its
                // default.
                WeakReferenceMessenger.Default.Send(command);
                
                //カラーPlugin用暗号化設定保存
                Utilities.Utilities.EncryptSaveFileForColorPlugin();
            });
        }


        /// <summary>
        /// Anything under the message id that is not a ProjectorObject leaves the page unchanged.
        /// </summary>
        public override void UpdateShowData(string message)
        {
            base.UpdateShowData(message);
            if (MasterDataManager.Default.GetObject(message) is ProjectorObject pjObject)
            {
                _pjObject = pjObject;
                // The controller is looked up by ObjectId, which the base UpdateShowData call is
                // expected to have set from the message, and the device is queried below only
                // when one is registered.
                _controller = (ProjectorController?)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, ObjectId);

                if (_pjObject is not null)
                {
                    // These defaults stand when there is no controller: lens model editing is off
                    // and the list index is not touched.
                    bool lensModelEdit = false;
                    int lensModelIndex = 0;

                    if (_controller is not null)
                    {
                        _pjObject.ProjectorInfo.LensName = _controller.GetLensName();
                        _pjObject.ProjectorInfo.LensID = _controller.GetLensID();
                        // GetLensModel also reports, through out parameters, whether the model is
                        // editable and which list index it matches.
                        _pjObject.ProjectorInfo.LensModel = _controller.GetLensModel((int)_pjObject.ProjectorInfo.MajorId, out lensModelEdit, out lensModelIndex);
                        _pjObject.ProjectorInfo.DeviceName = _controller.GetDeviceName();
                        _pjObject.ProjectorInfo.ProjectionMethod = _controller.GetProjectionMethod().valueIdx;
                        var valueList = _controller.GetProjectionMethodValueList();
                        // The projection method selector shows only when the device offers more
                        // than four values, e.g. five values show it and four hide it; without a
                        // controller it keeps its last state.
                        if (valueList.Count > 4)
                        {
                            ProjectionMethodVis = Visibility.Visible;
                        }
                        else
                        {
                            ProjectionMethodVis = Visibility.Collapsed;
                        }
                    }
                    Model= _pjObject.ProjectorInfo.ModelName;
                    SerialNo= _pjObject.ProjectorInfo.SerialNo;
                    if (string.IsNullOrEmpty(_pjObject.ProjectorInfo.LensName))
                    {
                        LensName = "---";
                    }
                    else
                    {
                        LensName = _pjObject.ProjectorInfo.LensName;
                    }
                    // A lens id of -1 is shown as ---, 0 as ALL, and any other id as its number,
                    // e.g. 12 shows "12".
                    if (_pjObject.ProjectorInfo.LensID == -1)
                    {
                        LensId = "---";
                    }
                    else if(_pjObject.ProjectorInfo.LensID == 0)
                    {
                        LensId = "ALL";
                    }
                    else
                    {
                        LensId = _pjObject.ProjectorInfo.LensID.ToString();
                    }
                    if(string.IsNullOrEmpty(_pjObject.ProjectorInfo.LensModel))
                    {
                        LensModelString = "---";
                    }
                    else
                    {
                        LensModelString = _pjObject.ProjectorInfo.LensModel;
                    }

                    DeviceName = _pjObject.ProjectorInfo.DeviceName;

                    PjIP = _pjObject.ProjectorInfo.IpAddress;
                    PjPort = _pjObject.ProjectorInfo.NTCtrlPort;
                    PjUserName = _pjObject.ProjectorInfo.UserId;
                    // Only the hidden password is refreshed; PjPassword keeps its mask, so the
                    // stored password is not put into the bound property.
                    _realPassword = _pjObject.ProjectorInfo.Password;
                    ProjectionMethodListSelectedIndex = _pjObject.ProjectorInfo.ProjectionMethod;
                    LensModelEdit = lensModelEdit;
                    // The lens list selection moves only when the model is editable, so a
                    // read-only model keeps the previous selection.
                    if (LensModelEdit)
                    {
                        LensModelListSelectedIndex = lensModelIndex;
                    }
                    ImageDirectionListSelectedIndex = (int)_pjObject.ProjectorInfo.ImageDirection;
                    // Any non-null result from GetContentAreasByProjectorId disables the image
                    // direction selector.
                    bool isOtsContent = (MasterDataManager.Default.GetContentAreasByProjectorId(ObjectId) is not null) ? true : false;
                    ImageDirectionEnable = isOtsContent ? false : true;
                }
            }
        }

        /// <summary>
        /// Rereads the projection method from the device and reselects it; does nothing unless both
        /// a projector and a controller are present.
        /// </summary>
        public void ReProjectionMethod()
        {
            if ((_pjObject is null) || (_controller is null))
            {
                return;
            }

            _pjObject.ProjectorInfo.ProjectionMethod = _controller.GetProjectionMethod().valueIdx;
            ProjectionMethodListSelectedIndex = _pjObject.ProjectorInfo.ProjectionMethod;
        }

        public bool IsConnectError()
        {
            bool isError = false;
            // A missing controller counts as an error, as does any ConnectStatus other than zero.
            if ((_controller is null) || (_controller.PjStatus.ConnectStatus != 0))
            {
                isError = true;
            }

            return isError;
        }

        [RelayCommand]
        public void OpenWeb(object obj)
        {
            var url = "http://";
            if ((!string.IsNullOrEmpty(PjUserName)) && (!string.IsNullOrEmpty(_realPassword)))
            {
                url = url + HttpUtility.UrlEncode(PjUserName) + ":" + HttpUtility.UrlEncode(_realPassword) + "@";
            }
            url = url + PjIP;
            // UseShellExecute makes the system's default handler open the address instead of
            // running it as a program.
            System.Diagnostics.Process.Start(new ProcessStartInfo(url)
            {
                UseShellExecute = true
            });
        }

        [RelayCommand]
        public void SaveDeviceName(object obj)
        {
            if (_pjObject is null)
            {
                return;
            }
            // A blank or whitespace-only name is rejected by restoring the stored one; otherwise
            // the untrimmed name is sent to the device when a controller exists and stored locally
            // either way.
            if (string.IsNullOrEmpty(DeviceName.Trim()))
            {
                DeviceName = _pjObject.ProjectorInfo.DeviceName;
            }
            else
            {
                _controller?.SetDeviceName(DeviceName);
                _pjObject.ProjectorInfo.DeviceName = DeviceName;
                //カラーPlugin用暗号化設定保存
                Utilities.Utilities.EncryptSaveFileForColorPlugin();
            }
        }

        [RelayCommand]
        public void SaveLensModel()
        {
            if (_pjObject is null)
            {
                return;
            }
            // The same list index goes to the controller and selects the text kept in
            // ProjectorInfo.
            _controller?.SetLensModel(LensModelListSelectedIndex);
            _pjObject.ProjectorInfo.LensModel = lensModelDic[LensModelListSelectedIndex];
        }

        [RelayCommand]
        public void ProjectionMethodSelectedChanged()
        {
            if (_pjObject is null)
            {
                return;
            }

            // Device first, then the local copy; without a controller only ProjectorInfo changes.
            _controller?.SetProjectionMethod(ProjectionMethodListSelectedIndex);
            _pjObject.ProjectorInfo.ProjectionMethod = ProjectionMethodListSelectedIndex;
        }
    }
}
