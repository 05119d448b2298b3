using System;
using System.IO;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using Xunit;

namespace LorviZa.Tests.Sim3D
{
    /// <summary>
    /// The 3D add dialogs hand the chosen device to ObjectManager, which has it made by the object
    /// factory before the viewer is asked to show it.
    /// </summary>
    [Collection("Object store")]
    public class VirtualDeviceTests
    {
        [Fact]
        public void AVirtualFmpIsStoredWithOneOutputPerOutputOfItsMode()
        {
            var store = MasterDataManager.Default;
            store.Clear();
            string name = IIAObjectFactory.Default.GetObjectDefaultName(new FmpObject { Is3DObject = true });

            var fmp = (FmpObject)IIAObjectFactory.Default.CreateObject(new FmpObject { OutputNum = 2 });

            Assert.Equal(name, fmp.ObjName);
            Assert.Equal(1, store.GetObjectNum(ObjectTypes.Fmp));
            Assert.Equal(2, fmp.FmpOutputs.Count);
            Assert.All(fmp.FmpOutputs, id => Assert.Equal(fmp.ObjId, store.GetObject(id).ParentId));
            Assert.NotEqual(name, IIAObjectFactory.Default.GetObjectDefaultName(new FmpObject { Is3DObject = true }));
            store.Clear();
        }

        /// <summary>
        /// The 3D object list imports an OBJ into a virtual projector and switches its geometry
        /// and blending on through the projector's controller; the switch states are kept on the
        /// projector.
        /// </summary>
        [Fact]
        public void AVirtualProjectorTakesAnImportedObjAndSwitchesItOn()
        {
            var store = MasterDataManager.Default;
            store.Clear();
            var (projector, controller) = CreateVirtualProjector();

            Assert.Equal(0, controller.ImportObjFile("manual_Geo.obj"));
            Assert.Equal(0, controller.SetGeometryMode(2));
            Assert.Equal(0, controller.SetBlendMode(1));

            Assert.True(projector.AdjustInfo.GeoSwitchState);
            Assert.True(projector.AdjustInfo.BlendSwitchState);
            store.Clear();
        }

        /// <summary>
        /// A virtual projector's geometry mode list holds its geometry modes, not its test patterns.
        /// </summary>
        [Fact]
        public void AVirtualProjectorListsItsGeometryModesNotItsPatterns()
        {
            var store = MasterDataManager.Default;
            store.Clear();
            var (_, controller) = CreateVirtualProjector();

            var modes = new PjVirtualControlService().GetGeometoryModeList(controller.iiaPjVirtualDevice);

            Assert.DoesNotContain(modes, mode => mode.valueName == "White");
            store.Clear();
        }

        /// <summary>
        /// The simulated auto adjustment (DoAutoGeo of the sim auto-adjust section) hands the library
        /// a content area's virtual projectors, virtual cameras and cursors, and each projector
        /// renders the geometry correction that comes back. The content area itself holds WPF
        /// points, which do not load here, so the test lays the library's project out as
        /// CreateIIAAutoScreenProjectVirtual does for a one-projector, one-camera area with 2 x 2
        /// cursors.
        /// </summary>
        [Fact]
        public void ASimulatedAutoAdjustmentCorrectsAndRendersEachVirtualProjector()
        {
            var store = MasterDataManager.Default;
            store.Clear();
            var (_, controller) = CreateVirtualProjector();
            var project = new IIAAutoScreenProject { Coordinate = 1, WorkPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) };
            project.ProjectorLayout.HorNum = project.ProjectorLayout.VerNum = project.ProjectorLayout.StackNum = 1;
            project.ProjectorLayout.SetProjector(0, 0, 0, new IIAPjObject { PjVirtual = controller.iiaPjVirtualDevice, RmiaPjSetting = new RmiaPjSetting { PjResolution = { Width = 1920, Height = 1080 } } });
            project.CameraLayout.HorNum = project.CameraLayout.VerNum = project.CameraLayout.CameraLayoutShape = 1;
            var range = new RmiaCaptureRange { lHorStartIdx = 1, lHorEndIdx = 1, lVerStartIdx = 1, lVerEndIdx = 1 };
            project.CameraLayout.SetCamera(0, 0, new IIACamObject { CamVirtual = new CamVirtualControlService().CreateCamVirtual(IntPtr.Zero, range) });
            project.CursorLayout.HorNum = project.CursorLayout.VerNum = 2;
            for (int i = 0; i < 4; i++)
            {
                project.CursorLayout.SetCursor(i / 2, i % 2, new IIACursor { CursorPos = new RmiaPosition2D(i % 2 * 1920, i / 2 * 1080) });
            }

            IIAGeoCorrectResult result = new GeoCorrectService().GeoCorrectVirtual(project, null);

            Assert.Equal(0u, result.ErrorCode);
            IIAWarpData warp = Assert.Single(result.GCResultPjList).WarpDataList[0];
            Assert.NotEqual(IntPtr.Zero, warp.IRmiaGeoAdjustInfo);
            Assert.True(warp.GridSizeHor > 0 && warp.GridSizeVer > 0);
            Assert.Equal(0u, new AutoGeoEdgeblendingController().ExecuteAutoAdjust(project));
            Directory.Delete(project.WorkPath, true);
            store.Clear();
        }

        /// <summary>
        /// The grid detection that the camera-driven adjustment runs (DetectGridService.DetectGrid)
        /// gives each projector of the layout its own detected grid.
        /// </summary>
        [Fact]
        public void GridDetectionGivesEachProjectorItsOwnGrid()
        {
            var project = new IIAAutoScreenProject { WorkPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()) };
            project.ProjectorLayout.VerNum = project.ProjectorLayout.StackNum = 1;
            project.ProjectorLayout.HorNum = 2;
            project.CameraLayout.HorNum = project.CameraLayout.VerNum = project.CameraLayout.CameraLayoutShape = 1;
            int error = 0;

            var points = new DetectGridService().DetectGrid(project, project.WorkPath, ref error);

            Assert.Equal(2, points.Count);
            Assert.NotEqual(points[0].IRmiaGridPoint, points[1].IRmiaGridPoint);
            Directory.Delete(project.WorkPath, true);
        }

        private static (ProjectorObject, ProjectorController) CreateVirtualProjector()
        {
            var projector = (ProjectorObject)IIAObjectFactory.Default.CreateObject(new ProjectorObject());
            var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projector.ObjId);
            controller.SetupPjVirtualDevice("CommandXML", "VPJ-1000", IntPtr.Zero, new PjInfo4Rmia());
            return (projector, controller);
        }
    }
}
