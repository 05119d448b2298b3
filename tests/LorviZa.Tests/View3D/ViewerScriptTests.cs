using System;
using LorviZa.Model;
using LorviZa.View3D;
using Xunit;
using UVector3 = UnityEngine.Vector3;

namespace LorviZa.Tests.View3D
{
    // The 3D viewer's scripts run here against the engine stand-in under stubs/; each test plays the
    // engine's part for one job of the viewer.
    public class ViewerScriptTests
    {
        // Creating a cube structure: the viewer builds its mesh from the sizes the host sends, and
        // the mesh the engine receives spans exactly those sizes.
        [Fact]
        public void CubeStructure_MeshSpansTheRequestedSize()
        {
            var cube = new StructureCube { Size_X = 2f, Size_Y = 3f, Size_Z = 4f };

            var prefab = StructurePrefabManager.Instance.CreateStructurePrefab(cube);
            var unityMesh = prefab.GetUnityMesh();
            var mesh = new UnityEngine.Mesh { vertices = unityMesh.verts, triangles = unityMesh.inds };

            Assert.Equal(StructureTypes.Cube, prefab.StructureType);
            Assert.Equal(0, unityMesh.inds.Length % 3);
            Assert.Equal(new UVector3(2f, 3f, 4f), mesh.bounds.size);
            Assert.Equal(UVector3.zero, mesh.bounds.center);
        }

        // A pyramid whose top is as wide as its bottom is a plain box: every vertex still gets a UV.
        [Fact]
        public void PyramidStructure_BoxShapeHasAUvForEachVertex()
        {
            var box = new StructurePyramid { TopFacex = 1f, TopFacez = 1f };

            var unityMesh = StructurePrefabManager.Instance.CreateStructurePrefab(box).GetUnityMesh();

            Assert.Equal(unityMesh.verts.Length, unityMesh.uvs.Length);
        }

        // A cone wider at the bottom: on each inner (back) side quad, listed top i, bottom i, bottom
        // i+1, top i+1, the top edge's u runs the same way as the bottom edge's.
        [Fact]
        public void ConeStructure_WiderBottomBackSideEdgesRunTheSameWay()
        {
            var cone = new StructureCone { TopRadiusX = 0.25f, BottomRadiusX = 0.5f, Division = 8 };

            var uvs = StructurePrefabManager.Instance.CreateStructurePrefab(cone).GetUnityMesh().uvs;

            for (int k = uvs.Length - 4 * cone.Division; k < uvs.Length; k += 4)
                Assert.Equal(Math.Sign(uvs[k + 2].x - uvs[k + 1].x), Math.Sign(uvs[k + 3].x - uvs[k].x));
        }

        // A screen curved across and flat upright is built even though the unused upright radius
        // is zero, and keeps its full height.
        [Fact]
        public void ScreenStructure_CurvedOnOneAxisIsBuiltWithTheOtherRadiusZero()
        {
            var screen = new GarvoLio.Data.StructureScreen { Width = 4f, Height = 2f, HorCircleRadius = 5f, VerCircleRadius = 0f,
                ScreenHorScreenType = GarvoLio.Data.ScreenHorVerScreenType.Concave };

            var unityMesh = StructurePrefabManager.Instance.CreateStructurePrefab(screen).GetUnityMesh();
            var mesh = new UnityEngine.Mesh { vertices = unityMesh.verts, triangles = unityMesh.inds };

            Assert.NotEmpty(unityMesh.verts);
            Assert.Equal(2f, mesh.bounds.size.y, 4);
        }

        // The host asks for rotations given as X, then Y, then Z turns in the engine's Z-X-Y Euler
        // order: the engine's rotation from the answer must turn a vector as the three turns do,
        // with each angle wrapped into -180..180.
        [Fact]
        public void XYZEuler2ZXYEuler_GivesTheSameRotationInEngineOrder()
        {
            float x = -45f, y = 60f, z = 170f;
            var answer = (IIAVector3)new ConvertRotationMsg().XYZEuler2ZXYEuler(new IIAVector3(x, y, z));

            double[,] expected = Mul(Rz(z), Mul(Ry(y), Rx(x)));
            double[,] engine = Mul(Ry(answer.Y), Mul(Rx(answer.X), Rz(answer.Z)));
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    Assert.Equal(expected[i, j], engine[i, j], 4);
            Assert.InRange(answer.X, -180f, 180f);
            Assert.InRange(answer.Y, -180f, 180f);
            Assert.InRange(answer.Z, -180f, 180f);
        }

        private static double[,] Rx(double deg) { double c = Math.Cos(deg * Math.PI / 180), s = Math.Sin(deg * Math.PI / 180); return new double[,] { { 1, 0, 0 }, { 0, c, -s }, { 0, s, c } }; }
        private static double[,] Ry(double deg) { double c = Math.Cos(deg * Math.PI / 180), s = Math.Sin(deg * Math.PI / 180); return new double[,] { { c, 0, s }, { 0, 1, 0 }, { -s, 0, c } }; }
        private static double[,] Rz(double deg) { double c = Math.Cos(deg * Math.PI / 180), s = Math.Sin(deg * Math.PI / 180); return new double[,] { { c, -s, 0 }, { s, c, 0 }, { 0, 0, 1 } }; }
        private static double[,] Mul(double[,] a, double[,] b)
        {
            var r = new double[3, 3];
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) for (int k = 0; k < 3; k++) r[i, j] += a[i, k] * b[k, j];
            return r;
        }
    }
}
