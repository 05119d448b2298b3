using System;
using System.IO;
using System.Linq;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using Xunit;

namespace LorviZa.Tests.OnSite
{
    /// <summary>
    /// Registering a media processor, an LED hub and a camera as their dialogs do, then the output, hub and
    /// camera pages' calls, onto the IIAFmpDevice, IIALedDevice and IIACamDevice stand-ins at this machine's
    /// address.
    /// </summary>
    public class ProcessorHubAndCameraJobsTests
    {
        /// <summary>
        /// Registers the media processor a search finds, as the processor register dialog does.
        /// </summary>
        internal static FmpController RegisterProcessor(out FmpObject fmp)
        {
            // Assert.Single fails the test unless the search reports exactly one unit.
            FmpDeviceInfo unit = Assert.Single(new ProjectorScanController().SearchFmpDevice("admin", "pw", 1024, "127.0.0.1"));
            var param = new FmpObject { OutputNum = unit.dwOutputNum };
            // Only the output count and the first device entry's address go into the parameter
            // object that the factory copies from.
            param.FmpInfo.IpAddress = unit.devideInfoList[0].szIpAddress;
            fmp = (FmpObject)IIAObjectFactory.Default.CreateObject(param, is3DObject: false);
            // The lookup is keyed by the ObjId that CreateObject assigned, so it has to follow
            // that call.
            var controller = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmp.ObjId);
            // Take passes at most dwOutputNum device entries, one per output; a shorter list
            // passes fewer.
            controller.SetupDevice((short)unit.dwOutputNum, unit.devideInfoList.Take((int)unit.dwOutputNum).ToArray(), "admin", "pw", "pw");
            // Runs after SetupDevice so the status reflects the device that was just set up.
            controller.UpdateConnectStatus(0);
            return controller;
        }

        [Fact]
        public void SearchedProcessor_IsRegisteredWithItsOutputsAndTakesOutputSettings()
        {
            FmpController controller = RegisterProcessor(out FmpObject fmp);

            Assert.False(fmp.Is3DObject);
            // The output is kept in MasterDataManager under the id listed in FmpOutputs, so it is
            // read back from there.
            var output = (FmpOutput)MasterDataManager.Default.GetObject(Assert.Single(fmp.FmpOutputs));
            Assert.False(output.Is3DObject);
            Assert.Equal(fmp.ObjId, output.ParentId);
            var model = new IIAPjCmdValueSet();
            // GetFmpModelInfo fills the value set passed by ref instead of returning one.
            controller.GetFmpModelInfo(0, ref model);
            Assert.Equal("FullHD", model.valueName);

            controller.SetGeometoryMode(0, new IIAPjCmdValueSet { valueIdx = 2 });
            // A round trip on output 0: the index written is read back, and the null-forgiving !
            // assumes the getter gives a value.
            Assert.Equal(2, controller.GetGeometoryMode(0)!.Value.valueIdx);
        }

        [Fact]
        public void SearchedLedHub_KeepsItsAddressAndSetsThePinsOfThePanel()
        {
            IIALedHubDevice found = Assert.Single(new LEDScanController().SearchDevice("dispadmin", "pw", "127.0.0.1", "127.0.0.1", "9200"));
            // dwIpAddr holds the address as a uint; converting it back checks that the address the
            // search was given survives.
            Assert.Equal("127.0.0.1", BaseController.IpUintToString(found.ConnectParam.dwIpAddr));
            var param = new LedHubObject();
            param.LedHubInfo.IpAddress = "127.0.0.1";
            param.LedHubInfo.Port = "9200";
            param.LedHubInfo.UserName = "dispadmin";
            param.LedHubInfo.PassWord = "pw";

            var hub = (LedHubObject)IIAObjectFactory.Default.CreateObject(param, is3DObject: false);
            var controller = (LedHubController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.LedHubController, hub.ObjId);

            Assert.Equal("127.0.0.1", hub.LedHubInfo.IpAddress);
            Assert.Equal("dispadmin", hub.LedHubInfo.UserName);
            // The device returned here carries the ILedHub handle that the native reads below
            // query.
            IIALedHubDevice device = controller.ConnectLED(hub.LedHubInfo.UserName, hub.LedHubInfo.PassWord, hub.LedHubInfo.IpAddress, hub.LedHubInfo.Port);
            controller.SetLedPinStatus(5, true);

            var native = new IIALedDeviceNative();
            IntPtr lib = native.InitLibrary();
            // Pin 5 is read straight from the native library, so the check does not go through the
            // controller's own state.
            Assert.Equal((int)LedPinStatusTypes.LedPinStatus_ON, native.LedHub_GetLedPinStatus(lib, device.ILedHub, 5));
            // Pin 3 staying off shows that only the requested pin was changed.
            Assert.Equal((int)LedPinStatusTypes.LedPinStatus_OFF, native.LedHub_GetLedPinStatus(lib, device.ILedHub, 3));
            native.FinishLibrary(lib);
        }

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
            // Must run before CameraStatus is read, or the connection state would not be updated.
            controller.UpdateConnectStatus();

            Assert.False(camera.Is3DObject);
            Assert.Equal("127.0.0.1", camera.CameraInfo.IpAddress);
            Assert.Equal(IIAConnectionStatus.CONNECTED, controller.CameraStatus.ConnectStatus);

            // A GUID in "N" form, 32 hex digits with no hyphens, keeps the capture file name
            // unique in the shared temp folder.
            string path = Path.Combine(Path.GetTempPath(), "lorviza_capture_" + Guid.NewGuid().ToString("N") + ".bmp");
            try
            {
                controller.Capture(path);
                Assert.True(new FileInfo(path).Length > 0);
            }
            finally
            {
                // Runs even when Capture or the assert throws; File.Delete does not throw when the
                // file was never written.
                File.Delete(path);
            }
        }
    }
}
