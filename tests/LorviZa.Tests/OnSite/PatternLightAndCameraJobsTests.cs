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
        /// ProjectorColorMatchingViewModel sends one value set for the 3-colour white and three for each other colour and
        /// measured-mode datum, and applies a read only when it gets as many as it sends.
        /// </summary>
        [Fact]
        public void ColourMatchingValues_ReadBackAsSent()
        {
            ProjectorController controller = ProjectorJobsTests.Register(out _);
            var commands = new[]
            {
                ("COLOR MATCHING-7COLORS", "COLOR MATCHING-7COLORS-CYAN", new[] { 812, 305, 140 }),
                ("COLOR MATCHING-3COLORS", "COLOR MATCHING-3COLORS-WHITE", new[] { 733 }),
                ("COLOR MATCHING", "COLOR MATCHING-MEASURED MODE-MEASURED DATA RED", new[] { 120, 640, 330 }),
            };

            foreach ((string function, string command, int[] values) in commands)
            {
                controller.SetColors(function, command, values.Select(v => new IIAPjCmdValueSetOther { Type = 1, Value = v }).ToArray());

                Assert.Equal(values, controller.GetColors(function, command).Select(v => v.Value));
            }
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
