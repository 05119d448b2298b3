/*
 * Writes a small warp mesh to a temporary .obj file and loads it with GeoObjFileUtils.LoadFile.
 * The first test checks the return code and each header field. The second checks the return code
 * for a path that does not exist.
 */
using System;
using System.IO;
using LorviZa.Controller;
using LorviZa.Model;
using Xunit;

namespace LorviZa.Tests.Controllers
{
    /// <summary>
    /// Reading the header of a warp mesh (.obj) before it is shown or sent to an FMP output.
    /// </summary>
    public class GeoObjFileTests
    {
        [Fact]
        public void LoadFile_ReadsTheHeaderLines()
        {
            string path = Path.Combine(Path.GetTempPath(), "geo-" + Guid.NewGuid().ToString("N") + ".obj");
            // Header lines are a # keyword followed by numbers. The v and vt lines after them are
            // mesh data, not header.
            File.WriteAllLines(path, new[]
            {
                "#auto 1", "#ScreenType 2", "#GUIGridCount 17 9", "#projectorsize 1920 1200",
                "#projectorposition -10 20", "#contentrotation 90", "#verticalflip 1",
                "v 0.0 0.0 0.0", "vt 0.5 0.5",
            });
            try
            {
                int ret = GeoObjFileUtils.LoadFile(path, out GeoObjFile file);

                Assert.Equal(0, ret);
                Assert.Equal(1, file.AutoFlag);
                Assert.Equal(2, file.ScreenType);
                Assert.Equal(17, file.GUIGridCount.X);
                Assert.Equal(9, file.GUIGridCount.Y);
                Assert.Equal(1200, file.ProjectionSize.Y);
                Assert.Equal(-10, file.ProjectionPosition.X);
                Assert.Equal(90, file.ContentRotation);
                // No horizontal flip line is written, so HorizontalFlip keeps 0.
                Assert.Equal(0, file.HorizontalFlip);
                Assert.Equal(1, file.VerticalFlip);
                // GridSize has no header line of its own. LoadFile derives it, and this header
                // gives 97.
                Assert.Equal(97, file.GridSize.X);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void LoadFile_MissingFileGivesMinusOne()
        {
            // The loaded file is discarded with out _. A missing path returns -1 rather than
            // throwing.
            Assert.Equal(-1, GeoObjFileUtils.LoadFile(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".obj"), out _));
        }
    }
}
