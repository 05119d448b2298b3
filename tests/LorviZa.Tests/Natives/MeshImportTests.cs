using System;
using System.IO;
using System.Linq;
using LorviZa.View3D;
using Xunit;

namespace LorviZa.Tests.Natives
{
    // Importing a model file into the viewer: its mesh loader (006's IIAMeshLoader over the stand-in that
    // hands on to assimp) reads the file, and the viewer builds the engine's mesh from what it read.
    public class MeshImportTests
    {
        [Fact]
        public void ObjImport_BuildsTheQuadAsTwoTriangles()
        {
            string path = Path.Combine(Path.GetTempPath(), "lorviza_quad_" + Guid.NewGuid().ToString("N") + ".obj");
            File.WriteAllText(path, "o quad\nv 0 0 0\nv 2 0 0\nv 2 1 0\nv 0 1 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\nvn 0 0 1\nf 1/1/1 2/2/1 3/3/1 4/4/1\n");
            try
            {
                var info = new MeshLoadService().LoadFile(path, "");
                var model = StructurePrefabManager.Instance.CreateStructurePrefabImport(info, false, null, null);

                var mesh = Assert.Single(model.GetComponentsInChildren<UnityEngine.MeshFilter>()).sharedMesh;
                Assert.Equal("quad", mesh.name);
                Assert.Equal(6, mesh.triangles.Length);
                Assert.Equal(4, mesh.uv.Length);
                // Files other than FBX are mirrored on X into the engine's left-handed space.
                Assert.Equal(new[] { 0f, -2f, -2f, 0f }, mesh.vertices.Select(v => v.x).ToArray());
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
