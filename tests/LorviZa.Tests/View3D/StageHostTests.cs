using System.Linq;
using LorviZa.Model;
using LorviZa.View3D;
using UnityEngine;
using Xunit;

namespace LorviZa.Tests.View3D
{
    // Plays the engine's part for the viewer: starts the scene the viewer expects, then sends a stage
    // the way the host does and runs a frame.
    [Collection("Viewer scene")]
    public class StageHostTests
    {
        [Fact]
        public void CreateIndoorStage_BuildsTheRoomAndDrawsItsGridInTheSceneCamera()
        {
            ViewerScene.Start();

            var stage = new StageObject { ObjId = "stage-1", ObjName = "Stage", ObjType = ObjectTypes.Stage };
            stage.Property.Type = StageTypes.InDoor;
            stage.Property.Size = new IIAVector3(10, 3, 8);
            stage.Appearance.Stage.ShowGrid = true;
            var created = ShareMemoryMsgManager.Instance.CreateObjectMsg.CreateObjectWpf(stage);

            Assert.Equal(true, created);
            var room = EntityManager.Instance.Get("stage-1").model.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(new UnityEngine.Vector3(-5, 0, -4), room.bounds.min);
            Assert.Equal(new UnityEngine.Vector3(5, 3, 4), room.bounds.max);

            Time.deltaTime = 0.2f;
            ViewManager.Instance.Tick();
            var grid = ViewManager.Instance.rteCamera_beforeImageEffects.CommandBuffer.Draws
                .Single(d => d.material.shader.name == "Battlehub/RTHandles/Grid").mesh;
            Assert.All(grid.vertices, v => Assert.True(v.x >= -5 && v.x <= 5 && v.y >= 0 && v.y <= 3 && v.z >= -4 && v.z <= 4));
            Assert.Contains(grid.vertices, v => v.y == 0.01f);

            // The next refresh draws the same grid mesh instead of building another one.
            ViewManager.Instance.Tick();
            Assert.Same(grid, ViewManager.Instance.rteCamera_beforeImageEffects.CommandBuffer.Draws
                .Single(d => d.material.shader.name == "Battlehub/RTHandles/Grid").mesh);
        }
    }
}
