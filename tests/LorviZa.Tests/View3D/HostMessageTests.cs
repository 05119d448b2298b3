using System.IO;
using System.Linq;
using GarvoLio.Enumeration;
using LorviZa.Model;
using LorviZa.View3D;
using UnityEngine;
using Xunit;

namespace LorviZa.Tests.View3D
{
    // Messages the host sends to the viewer, handed to the viewer's own dispatch as the shared-memory
    // link hands them over (where the test reads the reply, straight to the handler).
    [Collection("Viewer scene")]
    public class HostMessageTests
    {
        // The host's view switch: a flat view fills the screen alone; back in the 3D layout with a
        // side named, the 3D view's camera turns to look as that side's view does.
        [Fact]
        public void SetViewPortType_ShowsTheFlatViewAloneAndTurnsThe3DViewToTheNamedSide()
        {
            ViewerScene.Start();
            ViewerScene.Dispatch("ToolsMsg", "SetRunStateWpf", true);

            ViewerScene.Dispatch("ToolsMsg", "SetViewPortTypeWpf", new object[] { ViewPortType.TOP, ViewPortType.View3D });

            var cameras = Object.FindObjectsByType<UnityEngine.Camera>(FindObjectsSortMode.None);
            var top = cameras.Single(c => c.name == "TopView");
            var main = cameras.Single(c => c.name == "Main Camera");
            Assert.True(top.enabled);
            Assert.Equal(new Rect(0, 0, 1, 1), top.rect);
            Assert.Equal(-1f, top.transform.forward.y, 4);
            Assert.False(main.enabled);
            Assert.False(cameras.Single(c => c.name == "ForwordView").enabled);

            ViewerScene.Dispatch("ToolsMsg", "SetViewPortTypeWpf", new object[] { ViewPortType.View3D, ViewPortType.FORWARD });

            Assert.True(main.enabled);
            Assert.False(top.enabled);
            Assert.Equal(-1f, main.transform.forward.z, 4);
        }

        // The host's length-unit setting reaches the dimension labels' text.
        [Fact]
        public void SetSimLengthUnitType_DimensionLengthsAreWrittenInThatUnit()
        {
            ViewerScene.Start();

            ViewerScene.Dispatch("ToolsMsg", "SetSimLengthUnitTypeWpf", ApplicationSettingTypes.LengthTypes.Millimeters);

            Assert.Equal("1250mm", LengthUnit.LengthFormmat(1.25f));
        }

        // The host's screenshot: once the frame is drawn, a PNG of the screen is at the path it sent.
        [Fact]
        public void CreateScreenshot_WritesAPngOfTheScreenToTheHostsPath()
        {
            ViewerScene.Start();
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");

            ViewerScene.Dispatch("ToolsMsg", "CreateScreenshotWpf", path);
            ScreenshotToTexture.Instance.StepCoroutines();

            var png = new Texture2D(2, 2);
            Assert.True(png.LoadImage(File.ReadAllBytes(path)));
            Assert.Equal(Screen.width, png.width);
            Assert.Equal(Screen.height, png.height);
            File.Delete(path);
        }

        // The host's "rotate about a point": the reply holds the object's present place and
        // heading turned by the angle about the given center, for the host to store and send back.
        [Fact]
        public void CalcCenteredRotation_TurnsTheObjectsPlaceAndHeadingAboutTheCenter()
        {
            ViewerScene.Start();
            var marker = new MarkerObject { ObjId = "marker-turn", ObjName = "Marker", ObjType = ObjectTypes.Marker };
            marker.ConfigInfo.Center = new IIAVector3(3, 0, 1);
            marker.ConfigInfo.IsCreate = false;
            ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(marker);
            var turn = new CenteredRotationObject { AngleMode = 0, RotationCenter = new IIAVector3(1, 0, 1), RotationAngle = 90 };

            var reply = (object[])ShareMemoryMsgManager.Instance.UpdateObjectMsg.CalcCenteredRotationWpf(new object[] { "marker-turn", turn });

            var center = (IIAVector3)reply[1];
            var rotation = (IIAVector3)reply[2];
            Assert.Equal("marker-turn", reply[0]);
            Assert.Equal(1f, center.X, 4);
            Assert.Equal(-1f, center.Z, 4);
            Assert.Equal(90f, rotation.Y, 4);
        }

        // The host's "focus on selection" in a flat view: the flat view's camera moves over the
        // object.
        [Fact]
        public void DeviceDoubleClickQuad_FramesTheObjectInTheFlatView()
        {
            ViewerScene.Start();
            ViewerScene.Dispatch("ToolsMsg", "SetRunStateWpf", true);
            ViewerScene.Dispatch("ToolsMsg", "SetViewPortTypeWpf", new object[] { ViewPortType.TOP, ViewPortType.View3D });
            var marker = new MarkerObject { ObjId = "marker-frame", ObjName = "Marker", ObjType = ObjectTypes.Marker };
            marker.ConfigInfo.Center = new IIAVector3(-4, 0, 6);
            marker.ConfigInfo.IsCreate = false;
            ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(marker);

            ViewerScene.Dispatch("UpdateObjectMsg", "DeviceDoubleClickQuadWpf", new object[] { ViewPortType.TOP, "marker-frame" });

            var top = Object.FindObjectsByType<UnityEngine.Camera>(FindObjectsSortMode.None).Single(c => c.name == "TopView");
            Assert.True(top.enabled);
            Assert.Equal(-4f, top.transform.position.x, 3);
            Assert.Equal(6f, top.transform.position.z, 3);
            Assert.True(top.transform.position.y > 0);
        }
    }
}
