using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.View3D;
using UnityEngine;
using Xunit;

namespace LorviZa.Tests.View3D
{
    // The content-area layout and the DXF export, run through the example host as the program drives them.
    [Collection("Viewer scene")]
    public class ViewerLayoutAndDxfTests
    {
        // A content area's layout places the projectors of its cell and answers them. The area's data
        // (PjLayoutInformation) holds a WPF Point, which loads only on Windows, so the layout manager is
        // handed what the content-area entity hands it: its cells and its transform.
        [Fact]
        public void ContentAreaLayout_AnswersTheLaidOutProjectorIds()
        {
            ViewerScene.Start();
            ViewerDeviceTests.Projector("pj-layout", 0);
            var area = new GameObject("area-layout").transform;
            var cells = new List<Rect> { new Rect(-0.5f, -0.5f, 1f, 1f) };

            var laidOut = ContentAreaLayoutManager.Instance.LayoutProjectorByPjLayoutInfoFlat(cells, area, new Dictionary<int, List<string>> { { 0, new List<string> { "pj-layout" } } });

            Assert.Equal(new[] { "pj-layout" }, laidOut.Select(projector => projector.objId));
        }

        // A cell with two stacked projectors: the layout places both at the cell.
        [Fact]
        public void ContentAreaLayout_PlacesEveryStackedProjector()
        {
            ViewerScene.Start();
            var lower = ViewerDeviceTests.Projector("pj-stack-1", 0);
            var upper = ViewerDeviceTests.Projector("pj-stack-2", 5);
            var area = new GameObject("area-stack").transform;
            var cells = new List<Rect> { new Rect(-0.5f, -0.5f, 1f, 1f) };

            ContentAreaLayoutManager.Instance.LayoutProjectors(cells, area, new List<BaseEntity> { lower, upper }, 2);

            Assert.Equal(lower.gameObject.transform.position, upper.gameObject.transform.position);
        }

        // A projector inside an indoor stage: its frustum lines in the DXF run from the lens to the
        // room's walls, so none is of zero length.
        [Fact]
        public void ExportDxf_ProjectorInsideAStage_DrawsFrustumLinesToTheWalls()
        {
            ViewerScene.Start();
            var stage = new StageObject { ObjId = "stage-dxf", ObjName = "Stage", ObjType = ObjectTypes.Stage };
            stage.Property.Type = StageTypes.InDoor;
            stage.Property.Size = new IIAVector3(20, 6, 20);
            ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(stage);
            ViewerDeviceTests.Projector("pj-dxf", 0, 2);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".dxf");

            ViewerScene.Dispatch("ToolsMsg", "ExportDxfWpf", new object[] { path, new[] { false, false, false, true, false }, Path.GetTempPath() });
            ViewerScene.Run(1.5f);

            string[] codes = File.ReadAllLines(path);
            var lengths = new List<double>();
            for (int i = 0; i + 1 < codes.Length; i += 2)
            {
                if (codes[i] == "0" && codes[i + 1] == "LINE" && codes[i + 3].EndsWith("pj-dxf_Frustum"))
                {
                    // LINE: layer (8), colour, then start (10, 20, 30) and end (11, 21, 31).
                    float At(int k) => float.Parse(codes[i + k], CultureInfo.InvariantCulture);
                    lengths.Add((new Vector3(At(13), At(15), At(17)) - new Vector3(At(7), At(9), At(11))).magnitude);
                }
            }
            File.Delete(path);
            Assert.Equal(4, lengths.Count);
            Assert.All(lengths, length => Assert.True(length > 1));
        }
    }
}
