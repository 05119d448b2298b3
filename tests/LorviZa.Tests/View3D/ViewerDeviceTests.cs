using System;
using System.IO;
using System.Linq;
using GarvoLio.Enumeration;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.View3D;
using UnityEngine;
using Xunit;

namespace LorviZa.Tests.View3D
{
    // The viewer's device jobs, which run on the native stand-ins of the image link and the mesh
    // loader, driven as the program drives them.
    [Collection("Viewer scene")]
    public class ViewerDeviceTests
    {
        // The program's lens shift (a double, in percent) moves the frame off the lens axis, so the
        // spot widens to hold it; the image direction is kept with the projector.
        [Fact]
        public void ProjectorLensShiftAndImageDirection_ReachTheProjector()
        {
            ViewerScene.Start();
            var projector = Projector("pj-shift", 0);
            float spotAngle = projector.projector.spotAngle;

            ViewerScene.Dispatch("UpdateProjectorMsg", "UpdateProjector_LensShiftHWpf", new object[] { new[] { "pj-shift" }, 25.0 });
            ViewerScene.Dispatch("UpdateProjectorMsg", "UpdateProjector_ImageDirectionWpf", new object[] { new[] { "pj-shift" }, ImageDirectionTypes.Portrait_Clockwise });

            Assert.True(projector.projector.spotAngle > spotAngle);
            Assert.Equal(ImageDirectionTypes.Portrait_Clockwise, ((ProjectorObject)projector.data).ProjectorInfo.ImageDirection);
        }

        // A camera that the program switches on renders its view and hands it over: the program
        // then finds a frame at the camera's receiver.
        [Fact]
        public void CameraSwitchedOn_HandsItsViewToTheProgram()
        {
            ViewerScene.Start();
            var camera = new CameraObject { ObjId = "camera-frames", ObjName = "Camera", ObjType = ObjectTypes.Camera };
            camera.CameraInfo.SensorSizeX = 36;
            camera.CameraInfo.SensorSizeY = 24;
            camera.CameraInfo.FocalLengthWide = 10;
            camera.CameraInfo.FocalLengthTele = 100;
            camera.CameraInfo.FocalLenght = 24;
            camera.ConfigInfo.IsCreate = false;
            var receiver = (IntPtr)ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(camera);
            var link = new IIAUnityCommunicationNative();

            link.SetTextureReceiverStatus(receiver, true);
            ViewerScene.Run(0.5f);

            Assert.NotEqual(IntPtr.Zero, link.GetVideoFrame(receiver));
        }

        // A camera whose lens data gives no focal length draws no capture area; its frames still run.
        [Fact]
        public void CameraWithoutFocalLength_RunsItsFramesWithoutError()
        {
            ViewerScene.Start();
            var camera = new CameraObject { ObjId = "camera-no-focal", ObjName = "Camera", ObjType = ObjectTypes.Camera };
            camera.CameraInfo.SensorSizeX = 36;
            camera.CameraInfo.SensorSizeY = 24;
            camera.ConfigInfo.IsCreate = false;
            ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(camera);
            int logged = Debug.Messages.Count;

            ViewerScene.Run(0.5f);

            Assert.DoesNotContain(Debug.Messages.Skip(logged), message => message != null && message.Contains("CameraEntity"));
        }

        // An imported structure is built from the mesh file the program names.
        [Fact]
        public void ImportStructure_IsBuiltFromTheMeshFile()
        {
            ViewerScene.Start();
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".obj");
            File.WriteAllText(path, "v 0 0 0\nv 3 0 0\nv 0 2 0\nv 0 0 1\nf 1 2 3\nf 1 3 4\n");
            var import = new StructureObject { ObjId = "import-obj", ObjName = "Import", ObjType = ObjectTypes.Structure, StructureType = StructureTypes.Import };
            import.StructurePrefab = new GarvoLio.Data.StructureImport { ModelFilePath = path };
            import.StructurePropertiesPrefab = new StructureProperties();
            import.ConfigInfo.IsCreate = false;

            Assert.Equal(true, ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(import));

            var mesh = EntityManager.Instance.Get("import-obj").gameObject.GetComponentInChildren<MeshFilter>().sharedMesh;
            Assert.Equal(new Vector3(3, 2, 1), mesh.bounds.size);
            File.Delete(path);
        }

        // An LED display is built and answers with its image sender; the program's updates reach it.
        [Fact]
        public void LedDisplay_AnswersWithItsSenderAndTakesTheProgramsUpdates()
        {
            ViewerScene.Start();
            var led = new LedDisplayObject { ObjId = "led-display", ObjName = "LED", ObjType = ObjectTypes.LedDisplay };
            led.ConfigInfo.IsCreate = false;

            var sender = ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(led);
            led.Hide = true;
            ViewerScene.Dispatch("UpdateObjectMsg", "UpdateLedDisplayWpf", new[] { led });

            Assert.NotEqual(IntPtr.Zero, Assert.IsType<IntPtr>(sender));
            Assert.False(EntityManager.Instance.Get("led-display").model.activeSelf);
        }

        // The program links a media processor's output to a projector: a line runs from the
        // processor to the projector until the processor's links are cleared.
        [Fact]
        public void FmpLink_DrawsALineToTheLinkedProjectorUntilCleared()
        {
            ViewerScene.Start();
            Projector("pj-link", 4);
            var fmp = new FmpObject { ObjId = "fmp-link", ObjName = "FMP", ObjType = ObjectTypes.Fmp };
            fmp.ConfigInfo.IsCreate = false;
            ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(fmp);
            var fmpObject = EntityManager.Instance.Get("fmp-link").gameObject;

            ViewerScene.Dispatch("UpdateObjectMsg", "UpdateFMPLinkPJWPF", new object[] { "", "pj-link", "fmp-link" });
            ViewerScene.Run(0.1f);
            var line = fmpObject.GetComponentInChildren<LineRenderer>();
            Assert.Equal(4f, line.GetPosition(1).x, 3);
            Assert.Equal(fmpObject.transform.position, line.GetPosition(0));

            ViewerScene.Dispatch("UpdateObjectMsg", "ClearFMPLinkPJWPF", new object[] { "fmp-link" });
            Assert.Null(fmpObject.GetComponentInChildren<LineRenderer>());
        }

        // A projector with a zoom lens of the program's lens data, placed at (x, y, 0).
        internal static ProjectorEntity Projector(string id, float x, float y = 0)
        {
            var projector = new ProjectorObject { ObjId = id, ObjName = "Projector", ObjType = ObjectTypes.Projector };
            var lens = projector.ProjectorAndLensTypeObject;
            lens.LensType = LensTypeEnum.ZoomLens;
            lens.aspect = lens.defaultAspect = new ProjectorAspect { x = 16, y = 10 };
            lens.ThrowRatioMin = 1.5;
            lens.ThrowRatioMax = 2.0;
            lens.Zoom = 1.5;
            lens.LensShiftVp = new LensShiftVp[0];
            projector.ProjectorAndLensTypeObject = lens;
            projector.ConfigInfo.Center = new IIAVector3(x, y, 0);
            projector.ConfigInfo.IsCreate = false;
            ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(projector);
            return (ProjectorEntity)EntityManager.Instance.Get(id);
        }
    }
}
