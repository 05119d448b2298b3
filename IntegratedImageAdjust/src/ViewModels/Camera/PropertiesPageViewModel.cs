/*
 * Shows a camera's model, name and, for GigE cameras, its IP address, and applies an edited
 * address by reconnecting the camera. UpdateShowData loads the fields from the master data object
 * and remembers its id. UpdateSetting and IsConnectError later use that id to find the camera
 * controller, so they depend on UpdateShowData having run first.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using LorviZa.Views.Windows;
using System;
using System.ComponentModel;
using System.Windows;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.Camera
{
    public partial class PropertiesPageViewModel : BasePageViewModel
    {
        #region 字段

        /// <summary>
        /// Id of the camera last shown; empty until UpdateShowData runs.
        /// </summary>
        private string _objectId = string.Empty;

        [ObservableProperty]
        private string _CameraModel;

        [ObservableProperty]
        private string _CameraID;

        [ObservableProperty]
        private string _IpAddress;

        [ObservableProperty]
        private bool _IsGige;
        #endregion


        #region 构造函数

        public PropertiesPageViewModel() : base()
        {
        }
        #endregion
        #region 事件
        /// <summary>
        /// IsInit is true while the fields below are assigned. The cast throws if the id does not
        /// resolve to a CameraObject. IpAddress is set only for GigE, so a non-GigE camera keeps
        /// whatever address was shown before.
        /// </summary>
        public override void UpdateShowData(string objectId)
        {
            IsInit = true;
            base.UpdateShowData(objectId);

            var cameraObject = (CameraObject)MasterDataManager.Default.GetObject(objectId);
            CameraModel = cameraObject.CameraInfo.ModelName;
            CameraID = cameraObject.ObjName;

            IsGige = cameraObject.CameraInfo.DeviceType == CameraTypes.GiGE;

            if (IsGige)
            {
                IpAddress = cameraObject.CameraInfo.IpAddress;
            }

            _objectId = objectId;
            IsInit = false;
        }

        /// <summary>
        /// Generated as UpdateSettingCommand. Acts only when the geometry page's frame shows the
        /// camera settings graph. Order matters: live view stops, the controller disconnects, the
        /// new IpAddress is written into the shared camera object, the controller reconnects, other
        /// view models are notified through the messenger, and live view restarts with GigE mode
        /// taken from the device type.
        /// </summary>
        [RelayCommand]
        public void UpdateSetting(object obj)
        {
            GeomtryPage geomtryPage = App.GetService<GeomtryPage>();

            if (geomtryPage == null)
            {
                return;
            }

            var page = geomtryPage.mainFrame.Content;

            if (page is CameraSettingsGraph)
            {
                var cameraPage = page as CameraSettingsGraph;

                try
                {
                    if (cameraPage == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraPage is null"));
                    }
                    // カメラのライブはここで止める
                    cameraPage.StopLive();
                    if (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, _objectId) is not CameraController cameraController)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("cameraController is null"));
                    }
                    

                    cameraController.DisConnect();

                    var cameraObject = (CameraObject)MasterDataManager.Default.GetObject(_objectId);
                    cameraObject.CameraInfo.IpAddress = IpAddress;

                    cameraController.Connect(true);

                    var updateDevice = new UpdateDeviceEndCommand();
                    updateDevice.objectInfo = cameraObject;
                    WeakReferenceMessenger.Default.Send(updateDevice);

                    cameraPage.StartLive(cameraObject.CameraInfo.DeviceType == CameraTypes.GiGE);
                    
                }
                catch (InvalidOperationException ex)
                {
                    // Only InvalidOperationException is caught here: the fatal-error dialog runs
                    // on the UI thread, a false result shuts the application down, and the error
                    // is logged. Other exceptions from the connect or live calls propagate.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        var unexpectedResult = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                        if (unexpectedResult == false)
                        {
                            System.Windows.Application.Current.Shutdown();
                        }   
                    });
                    LogUtils.Error(ex);
                }
            } 
        }      
        #endregion


        #region 私有方法

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }
        /// <summary>
        /// Returns true when a controller exists and its ConnectStatus is nonzero or ButteryStatus
        /// is 1; when no controller is found for the id it returns false.
        /// </summary>
        public bool IsConnectError()
        {
            var ret = false;
            if (ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, _objectId) is not CameraController cameraController)
            {
                return ret;
            }

            if (cameraController.CameraStatus.ConnectStatus != 0 || cameraController.CameraStatus.ButteryStatus == 1)
            {
                ret = true;
            }

            return ret;
        }
        #endregion
    }

    
}
