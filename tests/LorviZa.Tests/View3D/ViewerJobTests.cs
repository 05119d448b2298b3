using System.Collections.Generic;
using System.IO;
using System.Linq;
using Battlehub.RTCommon;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.View3D;
using LorviZa.ViewerHost;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace LorviZa.Tests.View3D
{
    // The viewer's jobs as the program drives them, through the example host's scene and frames and
    // the viewer's own dispatch.
    [Collection("Viewer scene")]
    public class ViewerJobTests
    {
        private static Camera EditorCamera => IOC.Resolve<IRTE>().GetWindow(RuntimeWindowType.Scene).Camera;

        // The handshake's library handle has Boot load the main scene by name; the host builds it
        // and the views start on its editor. The program's quit ends the host's run.
        [Fact]
        public void Handshake_BringsUpTheMainSceneWhoseViewsRunUntilTheProgramQuits()
        {
            ViewerScene.Start();

            Assert.Contains(EngineHost.MainScene, SceneManager.Loaded);
            Assert.Same(EditorCamera, ViewManager.Instance.rteCamera_beforeImageEffects.Camera);

            ViewerScene.Dispatch("ToolsMsg", "QuitApplicationWpf", null);
            EngineHost.Run();
            Assert.True(Application.QuitRequested);
        }

        // The program gives simulator content areas the type ContentsOutline: the viewer builds its
        // content-area entity for that type.
        [Fact]
        public void ContentAreas_AreBuiltForTheTypeTheProgramGivesThem()
        {
            ViewerScene.Start();

            Assert.True(EntityFactory.Instance.TryGetType((int)ObjectTypes.ContentsOutline));
        }

        // A click on an object in the select view asks the program to select it; the program's
        // answer selects it in the viewer.
        [Fact]
        public void ClickOnAnObject_AsksTheProgramAndSelectsWhatItAnswers()
        {
            ViewerScene.Start();
            ViewerScene.ShowSceneView(new Vector3(0, 1, -10));
            var marker = new MarkerObject { ObjId = "marker-click", ObjName = "Marker", ObjType = ObjectTypes.Marker };
            marker.ConfigInfo.Center = new IIAVector3(0, 1, 0);
            marker.ConfigInfo.IsCreate = false;
            ViewerScene.Dispatch("CreateObjectMsg", "CreateObjectWpf", marker);

            ViewerScene.Click(EditorCamera.WorldToScreenPoint(new Vector3(0, 1, 0)), 0);
            ViewerScene.Reply("marker-click");

            Assert.Equal("marker-click", ViewManager.Instance.SelectionView.SelectionEntity.Single().objId);
        }

        // Dimension mode: the measuring view draws the segment between two clicks on the floor; the
        // program then creates the dimension it was told of, drawn through its points, and recolours it.
        [Fact]
        public void DimensionMode_MeasuresBetweenClicksAndTheCreatedDimensionIsDrawnThroughItsPoints()
        {
            ViewerScene.Start();
            ViewerScene.ShowSceneView(new Vector3(0, 5, -10), new Vector3(30, 0, 0));
            var stage = new StageObject { ObjId = "stage-dimension", ObjName = "Stage", ObjType = ObjectTypes.Stage };
            stage.Property.Type = StageTypes.OutDoor;
            stage.Property.Size = new IIAVector3(20, 3, 20);
            ViewerScene.Dispatch("CreateObjectMsg", "CreateObjectWpf", stage);
            ViewerScene.Dispatch("HandleToolMsg", "EnableDimensionWpf", true);

            ViewerScene.Click(EditorCamera.WorldToScreenPoint(new Vector3(-2, 0, 0)), 0);
            ViewerScene.Click(EditorCamera.WorldToScreenPoint(new Vector3(2, 0, 0)), 0);
            var tape = ((RTECamera)ViewManager.Instance.TapelineView.GetType().GetField("m_rteCamera", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ViewManager.Instance.TapelineView)).CommandBuffer;
            Assert.Contains(tape.Draws, d => Mathf.Abs(d.matrix.GetPosition().x) < 0.01f && d.mesh.bounds.size.magnitude > 3.9f);
            ViewerScene.Click(Vector3.zero, 1);
            ViewerScene.Dispatch("HandleToolMsg", "EnableDimensionWpf", false);

            var dimension = new DimensionObject { ObjId = "dimension-1", ObjName = "Dimension", ObjType = ObjectTypes.Dimension, ViewPortType = ViewPortType.View3D };
            dimension.PPoints = new[] { new IIAVector3(-2, 0, 0), new IIAVector3(2, 0, 0) };
            ViewerScene.Dispatch("CreateObjectMsg", "CreateObjectWpf", dimension);
            ViewerScene.Run(0.2f);
            var line = EntityManager.Instance.Get("dimension-1").gameObject.GetComponentInChildren<MeshRenderer>();
            Assert.Equal(4f, line.GetComponent<MeshFilter>().sharedMesh.bounds.size.x, 3);
            dimension.Appearance.DimensionColor = new IIAColor(255, 0, 0, 255);
            ViewerScene.Dispatch("UpdateObjectMsg", "UpdateDimensionWpf", new[] { dimension });
            Assert.Equal(Color.red, line.sharedMaterial.GetColor("_Color"));
        }

        // The scene list plays: the editor camera moves from scene to scene and ends on the last
        // one's view, and the editor is free again.
        [Fact]
        public void PlaySceneList_MovesTheEditorCameraThroughTheScenesToTheLast()
        {
            ViewerScene.Start();
            ViewerScene.ShowSceneView(Vector3.zero);
            ViewerScene.Dispatch("CreateObjectMsg", "CreateObjectWpf", Scene("scene-current", 0, 0));

            ViewerScene.Dispatch("UpdateObjectMsg", "PlaySceneListWpf", new object[] { new[] { Scene("scene-a", 0, 0), Scene("scene-b", 10, 90) }, 1f, 0f, false });
            ViewerScene.Run(0.5f);
            Assert.InRange(EditorCamera.transform.position.x, 2f, 8f);
            ViewerScene.Run(1f);

            Assert.Equal(10f, EditorCamera.transform.position.x, 3);
            Assert.Equal(90f, EditorCamera.transform.eulerAngles.y, 1);
            Assert.False(IOC.Resolve<IRTE>().IsBusy);
        }

        // Before any tour has played (a fresh scene option), a stop and an empty scene list, which
        // the walk-through page sends when it has no scenes, have nothing to stop.
        [Fact]
        public void StopAndEmptySceneList_BeforeAnyTour_HaveNothingToStop()
        {
            var sceneOption = new SceneOption();

            sceneOption.StopSceneAnimation();
            Assert.True(sceneOption.PlayScenesAnimation(new SceneObject[0], 1f, 0f, false, false));
        }

        // A tour stopped while the program has set no scene object still stops and frees the editor.
        [Fact]
        public void StopTour_WithNoSceneObjectSet_FreesTheEditor()
        {
            ViewerScene.Start();
            ViewerScene.ShowSceneView(Vector3.zero);
            var sceneOption = new SceneOption();

            sceneOption.PlayScenesAnimation(new[] { Scene("scene-a", 0, 0), Scene("scene-b", 10, 90) }, 1f, 0f, false, false);
            ViewerScene.Run(0.5f);
            sceneOption.StopSceneAnimation();

            Assert.False(IOC.Resolve<IRTE>().IsBusy);
        }

        // The video export records the scene tour frame by frame: progress rises while it runs and
        // the capture ends in success once the tour's frames are in.
        [Fact]
        public void ExportVideo_ReportsRisingProgressAndSuccessAtTheTourEnd()
        {
            ViewerScene.Start();
            ViewerScene.ShowSceneView(Vector3.zero);
            ViewerScene.Dispatch("CreateObjectMsg", "CreateObjectWpf", Scene("scene-current", 0, 0));
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mp4");

            ViewerScene.Dispatch("UpdateObjectMsg", "ExportVideoStartWpf", new object[] { new[] { Scene("scene-a", 0, 0), Scene("scene-b", 10, 0) }, path, 1f, 0f, 720, 10 });
            var reports = new List<(float progress, bool ok)>();
            var forward = IIAVideoCapture.Instance.ProgressEvent;
            IIAVideoCapture.Instance.ProgressEvent = (progress, ok) => { reports.Add((progress, ok)); forward(progress, ok); };
            ViewerScene.Run(3f);

            Assert.Contains(reports, r => r.progress > 0 && r.progress < 100 && r.ok);
            Assert.Equal((100f, true), reports.Last());
            Assert.False(IIAVideoCapture.Instance.IsCapturing);
        }

        // The DXF export writes the structures' faces into the file the program names.
        [Fact]
        public void ExportDxf_WritesTheStructuresFacesToTheNamedFile()
        {
            ViewerScene.Start();
            var cube = new StructureObject { ObjId = "cube-dxf", ObjName = "Cube", ObjType = ObjectTypes.Structure, StructureType = StructureTypes.Cube };
            cube.StructurePrefab = new StructureCube { Size_X = 2f, Size_Y = 2f, Size_Z = 2f };
            cube.StructurePropertiesPrefab = new StructureProperties();
            cube.ConfigInfo.IsCreate = false;
            ViewerScene.Dispatch("CreateObjectMsg", "CreateObjectWpf", cube);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".dxf");

            ViewerScene.Dispatch("ToolsMsg", "ExportDxfWpf", new object[] { path, new[] { false, false, false, false, true }, Path.GetTempPath() });
            ViewerScene.Run(1.5f);

            Assert.Contains("3DFACE", File.ReadAllText(path));
            File.Delete(path);
        }

        private static SceneObject Scene(string id, float x, float turn)
        {
            var scene = new SceneObject { ObjId = id, ObjName = id, ObjType = ObjectTypes.Scene, Fov = 60 };
            scene.ConfigInfo.Center = new IIAVector3(x, 1, 0);
            scene.ConfigInfo.Rotation = new IIAVector3(0, turn, 0);
            return scene;
        }
    }
}
