using System;
using System.IO;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using Xunit;

namespace LorviZa.Tests.OnSite
{
    /// <summary>
    /// Registering a network camera as RegisterCameraViewModel does, then the camera page's connection and
    /// capture, onto the IIACamDevice stand-in at this machine's address.
    /// </summary>
    public class CameraJobsTests
    {
        [Fact]
        public void SearchedCamera_IsRegisteredOnSiteConnectsAndCaptures()
        {
            AravisCameraInfo found = Assert.Single(new CameraScanController().SearchGigeCamera("127.0.0.1"));
            var param = new CameraObject();
            param.CameraInfo.DeviceType = CameraTypes.GiGE;
            param.CameraInfo.DeviceId = found.deviceId;
            param.CameraInfo.IpAddress = found.ipAddress;
            param.CameraInfo.ModelName = found.modelName;

            var camera = (CameraObject)IIAObjectFactory.Default.CreateObject(param, is3DObject: false);
            var controller = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camera.ObjId);
            controller.UpdateConnectStatus();

            Assert.False(camera.Is3DObject);
            Assert.Equal("127.0.0.1", camera.CameraInfo.IpAddress);
            Assert.Equal(IIAConnectionStatus.CONNECTED, controller.CameraStatus.ConnectStatus);

            string path = Path.Combine(Path.GetTempPath(), "lorviza_capture_" + Guid.NewGuid().ToString("N") + ".bmp");
            try
            {
                controller.Capture(path);
                Assert.True(new FileInfo(path).Length > 0);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
