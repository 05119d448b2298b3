using System.Collections.Generic;
using System.Linq;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using Xunit;

namespace LorviZa.Tests.OnSite
{
    /// <summary>
    /// The test-pattern page, the brightness setting, the colour-matching page and the camera register dialog, through the controllers onto
    /// the IIAPjDevice, IIAFmpDevice and IIACamDevice stand-ins at this machine's addresses.
    /// </summary>
    public class PatternLightAndCameraJobsTests
    {
        /// <summary>
        /// TestPatternPageViewModel.SendTestPattern hands the projector controller the name of the pattern chosen.
        /// </summary>
        [Fact]
        public void APatternFromThePageNames_ReachesTheProjector()
        {
            ProjectorController controller = ProjectorJobsTests.Register(out _);

            controller.SetTestPattern("Cross Hatch");

            Assert.Equal("Cross Hatch", controller.GetTestPatternDataByPj().valueName);
        }

        /// <summary>
        /// The page's media-processor list hands the FMP controller the name and the output.
        /// </summary>
        [Fact]
        public void APatternFromThePageNames_ReachesTheProcessorOutput()
        {
            FmpController controller = ProcessorHubAndCameraJobsTests.RegisterProcessor(out FmpObject fmp);

            controller.SetTestPattern("Focus Red", 0);

            Assert.Equal("Focus Red", controller.GetTestPattern(0));
            MasterDataManager.Default.DeleteObject(fmp.ObjId);
        }

        [Fact]
        public void LightOutputSet_IsTheLightOutputRead()
        {
            ProjectorController controller = ProjectorJobsTests.Register(out _);

            controller.SetLightOutput(70);

            Assert.Equal(70, controller.GetLightOutput());
        }

        /// <summary>
        /// ProjectorColorMatchingViewModel sends three value sets for each colour and applies a read only when it
        /// gets three.
        /// </summary>
        [Fact]
        public void ThreeColourMatchingValues_ReadBackAsSent()
        {
            ProjectorController controller = ProjectorJobsTests.Register(out _);
            IIAPjCmdValueSetOther[] sent = new[] { 812, 305, 140 }.Select(v => new IIAPjCmdValueSetOther { Type = 1, Value = v }).ToArray();

            controller.SetColors("COLOR MATCHING-7COLORS", "COLOR MATCHING-7COLORS-CYAN", sent);

            Assert.Equal(new[] { 812, 305, 140 }, controller.GetColors("COLOR MATCHING-7COLORS", "COLOR MATCHING-7COLORS-CYAN").Select(v => v.Value));
        }

        /// <summary>
        /// RegisterCameraViewModel: each search at an adapter address lists the GigE cameras whose id is not
        /// registered yet (IsAlreadyExist), and OnConnectClick registers them.
        /// </summary>
        [Fact]
        public void CamerasAtTwoAddresses_AreBothRegistered()
        {
            var registered = new List<CameraObject>();
            foreach (string address in new[] { "127.0.0.3", "127.0.0.4" })
            {
                foreach (AravisCameraInfo found in new CameraScanController().SearchGigeCamera(address))
                {
                    if (MasterDataManager.Default.CameraList.Any(c => c.CameraInfo.DeviceId == found.deviceId))
                    {
                        continue;
                    }
                    var param = new CameraObject();
                    param.CameraInfo.DeviceType = CameraTypes.GiGE;
                    param.CameraInfo.DeviceId = found.deviceId;
                    param.CameraInfo.IpAddress = found.ipAddress;
                    param.CameraInfo.Vendor = found.vendor;
                    param.CameraInfo.ModelName = found.modelName;
                    param.CameraInfo.SerialNo = found.serialNo;
                    registered.Add((CameraObject)IIAObjectFactory.Default.CreateObject(param, is3DObject: false));
                }
            }

            Assert.Equal(new[] { "127.0.0.3", "127.0.0.4" }, registered.Select(c => c.CameraInfo.IpAddress));
            foreach (CameraObject camera in registered)
            {
                var controller = (CameraController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camera.ObjId);
                controller.UpdateConnectStatus();
                Assert.Equal(IIAConnectionStatus.CONNECTED, controller.CameraStatus.ConnectStatus);
                MasterDataManager.Default.DeleteObject(camera.ObjId);
            }
        }
    }
}
