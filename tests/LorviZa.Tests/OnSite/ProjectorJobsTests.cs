using System;
using System.Linq;
using System.Threading;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using Xunit;

// The device tests register objects in the process-wide MasterDataManager and ProjectManager, which other
// tests also count and clear: test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorviZa.Tests.OnSite
{
    /// <summary>
    /// The on-site projector jobs, from the register dialog's calls through ProjectorController and its
    /// sub-controllers onto the IIAPjDevice stand-in, at this machine's address.
    /// </summary>
    public class ProjectorJobsTests
    {
        /// <summary>
        /// Registers the projector a search finds, as RegisterProjectorViewModel.OnConnectClick does.
        /// </summary>
        internal static ProjectorController Register(out ProjectorObject projector)
        {
            // The search must find exactly one unit at the loopback address, or the test fails
            // here. The same "dispadmin", empty string and 1024 are passed to SetupPjDevice below.
            DetectProjectorInfo unit = Assert.Single(new ProjectorScanController().SearchDevice("dispadmin", "", 1024, "127.0.0.1"));
            var param = new ProjectorObject();
            param.ProjectorInfo.IpAddress = unit.IpAddress;
            // CreateObject puts the object into MasterDataManager and makes a controller for its
            // ObjId available from ProjectManager. The next line depends on that.
            projector = (ProjectorObject)IIAObjectFactory.Default.CreateObject(param, is3DObject: false);
            var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projector.ObjId);
            // The device has to be set up before UpdateConnectStatus. Only then can the status
            // checks in the tests report CONNECTED.
            controller.SetupPjDevice(unit.IpAddress, unit.DeviceName, 1024, "dispadmin", "", "");
            controller.UpdateConnectStatus();
            // The set-up reads the projector's pattern list in the background; the commands that
            // follow (and the release on delete) use it.
            Assert.True(SpinWait.SpinUntil(() => controller.TestPatternList != null, 5000));
            // SpinUntil returns false if the list is still null after 5000 ms, and the assert then
            // fails.
            return controller;
        }

        [Fact]
        public void SearchedProjector_IsRegisteredAsConnectedOnSiteDevice()
        {
            ProjectorController controller = Register(out ProjectorObject projector);

            Assert.Equal("127.0.0.1", projector.ProjectorInfo.IpAddress);
            // GetObject must return the very instance CreateObject gave back, not a copy.
            Assert.Same(projector, MasterDataManager.Default.GetObject(projector.ObjId));
            Assert.Contains(projector, MasterDataManager.Default.ProjectorList.Where(p => !p.Is3DObject));
            Assert.Equal(IIAConnectionStatus.CONNECTED, controller.PjStatus.ConnectStatus);
            // Both the projector's own status and the input-select sub-controller's service status
            // must read CONNECTED after Register.
            Assert.Equal(IIAConnectionStatus.CONNECTED, controller.InputSelectController.PjServiceConnectStatus);
        }

        [Fact]
        public void DeletedProjectors_ReleaseTheirControllersOnce()
        {
            Register(out ProjectorObject connected);
            // This projector never went through SetupPjDevice, so it has a controller but no
            // device.
            var unconnected = (ProjectorObject)IIAObjectFactory.Default.CreateObject(new ProjectorObject(), is3DObject: false);

            // The tree's delete: the object and its controller go; a never connected projector has no device.
            MasterDataManager.Default.DeleteObject(connected.ObjId);
            MasterDataManager.Default.DeleteObject(unconnected.ObjId);
            // Forcing a collection and waiting for finalizers makes any cleanup of the released
            // controllers run inside this test rather than during a later one.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            Assert.Null(MasterDataManager.Default.GetObject(connected.ObjId));
            // After the delete, ProjectManager no longer returns a controller for the unconnected
            // projector's ObjId.
            Assert.Null(ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, unconnected.ObjId));
        }

        [Fact]
        public void PowerShutterOsdStatusNameAndColourPattern_ReachTheProjector()
        {
            ProjectorController controller = Register(out _);

            controller.SetPower(false);
            controller.SetShutter(true);
            controller.SetOsdEnable(false);
            controller.SetStatusEnable(true);
            controller.ShowName();
            controller.SetTestPattern("ColorPattern");

            // Power, shutter and OSD come back through the extended status. The status menu, the
            // name display and the colour pattern are read back below as MIS custom commands.
            IIAPjStatus status = controller.GetExtStatus();
            Assert.False(status.Power);
            Assert.True(status.Shutter);
            Assert.False(status.OsdEnable);
            // The getter returns a nullable value, so .Value reads the set. valueIdx 1 is the
            // state that SetStatusEnable(true) produced.
            Assert.Equal(1, controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "DISPLAY STATUS MENU", "DISPLAY STATUS MENU")!.Value.valueIdx);
            Assert.Equal(1, controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "DISPLAY PROJECTOR NO", "DISPLAY PROJECTOR NO")!.Value.valueIdx);
            Assert.Equal(1, controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "CAMERA LINK", "CAMERA LINK - DISPLAY TEST PATTERN")!.Value.valueIdx);
        }

        [Fact]
        public void CommandLineAndInputSelection_ReachTheProjector()
        {
            ProjectorController controller = Register(out _);

            string reply = string.Empty;
            Assert.Equal(0, controller.CommandControlController.SendCommand("QPW", ref reply));
            Assert.Equal("QPW", reply);

            controller.InputSelectController.OnSetCommand(2);
            int selected = -1;
            // The selected input comes back through the ref argument, and the method returns 0
            // when the read succeeds.
            Assert.Equal(0, controller.InputSelectController.GetInputSignalSelected(ref selected));
            Assert.Equal(2, selected);
        }

        [Fact]
        public void GeometryMode_ReachesTheProjectorAfterQuadPixelDrive()
        {
            ProjectorController controller = Register(out _);

            // valueIdx 3 is not off, so the Quad Pixel Drive check below applies.
            controller.SetGeometoryMode(new IIAPjCmdValueSet { valueIdx = 3 });
            var mode = new IIAPjCmdValueSet();
            controller.GetGeometryMode(ref mode);
            Assert.Equal(3, mode.valueIdx);
            // A geometry mode other than off first puts Quad Pixel Drive to Full HD.
            Assert.Equal((int)QPD_MODE.FULLHD, controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "QUAD PIXEL DRIVE", "QUAD PIXEL DRIVE")!.Value.valueIdx);
        }

        [Fact]
        public void AdjustmentPageSettings_ReachTheProjector()
        {
            ProjectorController controller = Register(out _);

            controller.LensController.SendLensPositionZoomCmd(420);
            bool isOk = false;
            // isOk is passed by ref to the getter. The zoom is the first element of the returned
            // array.
            Assert.Equal(420, controller.LensController.GetLensZoomCmd(ref isOk)[0]);

            controller.BrightnessController.SendProjectorMaxLightOutputCmd(80);
            Assert.Equal(80, controller.BrightnessController.GetProjectorMaxLightOutputCmd()[0]);

            controller.InputSignalController.SendProjectorAspectCmd(3);
            int aspect = -1;
            controller.InputSignalController.GetProjectorAspectCmd(ref aspect);
            Assert.Equal(3, aspect);

            Assert.True(controller.SetUniformityFlexbleCorrection(2));
            Assert.Equal(2, controller.GetUniformityFlexbleCorrection()!.Value.valueIdx);

            // All four sides get their own EdgeBlendingLocation. Only the left side is changed,
            // and only the left side is checked.
            var edgeBlend = new PjEdgeBlendingAdjustData
            {
                EbLocationL = new EdgeBlendingLocation(),
                EbLocationT = new EdgeBlendingLocation(),
                EbLocationR = new EdgeBlendingLocation(),
                EbLocationB = new EdgeBlendingLocation(),
            };
            edgeBlend.EbLocationL.Enable = true;
            edgeBlend.EbLocationL.Start = 10;
            edgeBlend.EbLocationL.End = 200;
            controller.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(edgeBlend, 0);
            RmiaGeoEBBLMaunalTag read = controller.EdgeBlendingController.GetProjectorRmiaGeoEBBLMaunalInfoCmd();
            // Enable true comes back as ENABLE 1, and End 200 comes back in the WIDTH field.
            Assert.Equal(1, read.EBLocationTag.LEFT.ENABLE);
            Assert.Equal(10, read.EBLocationTag.LEFT.START);
            Assert.Equal(200, read.EBLocationTag.LEFT.WIDTH);
        }

        /// <summary>
        /// The black border area's free-shape values are read from the side asked for.
        /// </summary>
        [Fact]
        public void BlackBorderFreeShape_LowerSideReadsItsOwnValue()
        {
            ProjectorController controller = Register(out _);
            const string freeShape = "EDGE BLENDING - BLACK LEVEL ADJUST - BLACK BORDER AREA - FREE SHAPE-";

            // Upper and lower get different values (7 and 3). A getter that read the upper side
            // would return 7 and fail the check below.
            controller.SetCustomCommandOther("EDGE BLENDING", freeShape + "UPPER", new[] { new IIAPjCmdValueSetOther { Type = 1, Value = 7 } });
            controller.SetCustomCommandOther("EDGE BLENDING", freeShape + "LOWER", new[] { new IIAPjCmdValueSetOther { Type = 1, Value = 3 } });

            // [0][0] is the first value of the first value set read back.
            Assert.Equal(3, controller.EdgeBlendingController.GetProjectorEBBlackLevelAdjustBlackBorderAreaFreeShapeLowerCmd()[0][0]);
        }

        /// <summary>
        /// LensAdjustViewModel shows the zoom that a zoom position command reports.
        /// </summary>
        [Fact]
        public void ZoomPosition_ReportsTheZoomReadBack()
        {
            ProjectorController controller = Register(out _);

            object zoom = null;
            // This overload hands the zoom read back to the callback as an object. The assert
            // right after the call expects the callback to have run before SendLensPositionZoomCmd
            // returns.
            controller.LensController.SendLensPositionZoomCmd(420, v => zoom = v);

            // Equal compares a boxed object with 420, so it passes only if the callback received
            // an int 420.
            Assert.Equal(420, zoom);
        }
    }
}
