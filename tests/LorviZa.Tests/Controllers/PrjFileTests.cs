/*
 * Tests for reading projector setting files, in both the .prj text format (loaded with
 * GeoPrjFileUtils.LoadFile) and the .prjs ini format (loaded with IniConfig.Load, then mapped with
 * MapTo<PrjsConfig>). Each test writes its lines into a temporary directory and checks the values
 * that come back. xUnit makes a new instance for every test, so each test gets its own directory
 * from the constructor. Dispose then deletes that directory and its files recursively.
 */
using System;
using System.Globalization;
using System.IO;
using LorviZa.Controller;
using LorviZa.Model;
using Xunit;

namespace LorviZa.Tests.Controllers
{
    /// <summary>
    /// Reading projector setting files (.prj text and .prjs ini) as the import pages do.
    /// </summary>
    public class PrjFileTests : IDisposable
    {
        /// <summary>
        /// The "N" GUID format gives 32 hex digits without hyphens, so every instance gets its own
        /// folder name and repeated runs never share files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "prjtests-" + Guid.NewGuid().ToString("N"));

        public PrjFileTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Each string becomes one line of the file. The full path is returned so it can be passed
        /// straight to the loaders.
        /// </summary>
        private string Write(string name, params string[] lines)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void LoadFile_ReadsEachProjectorAndItsFmpSections()
        {
            // A PROJECTOR_ADDRESS[...] line starts a new projector, and the sections after it
            // belong to that projector until the next address line. That is why Major=8 lands on
            // PJ-B and not on PJ-A.
            string path = Write("a.prj",
                "[VERSION]", "MajorVersion=5", "MinorVersion=2",
                "PROJECTOR_ADDRESS[PJ-A]",
                "[PROJECTOR]", "Major=7", "Panel=1", "LAYOUT_X=-120", "Resol_X=1920", "Resol_Y=1200",
                "[FMP_GEOMETRY]", "ControlMode=3", "FilePath=geo/a.obj",
                "PROJECTOR_ADDRESS[PJ-B]",
                "[PROJECTOR]", "Major=8");

            // A return of 0 means the file was accepted. MajorVersion 5 passes the version check
            // that the v4 test below fails.
            int ret = GeoPrjFileUtils.LoadFile(path, out GeoPrjFile file);

            Assert.Equal(0, ret);
            Assert.Equal(2, file.MinorVersion);
            Assert.Equal(2, file.Projector.Count);
            GeoPrjFileFmp a = file.Projector[0];
            Assert.Equal("PJ-A", a.ProjectorAddress);
            Assert.Equal(7, a.Major);
            Assert.Equal(-120, a.LAYOUT_X);
            Assert.Equal(1200, a.Resol_Y);
            // hasNode shows whether the section appeared under that projector. PJ-B has no
            // [FMP_GEOMETRY], so its flag stays false.
            Assert.True(a.FMP_GEOMETRY.hasNode);
            Assert.Equal(3, a.FMP_GEOMETRY.ControlMode);
            Assert.Equal("geo/a.obj", a.FMP_GEOMETRY.FilePath);
            Assert.Equal(8, file.Projector[1].Major);
            Assert.False(file.Projector[1].FMP_GEOMETRY.hasNode);
        }

        [Fact]
        public void LoadFile_LeavesAColourPathThatTheFileOmitsEmpty()
        {
            string path = Write("cm.prj",
                "[VERSION]", "MajorVersion=5", "MinorVersion=0",
                "PROJECTOR_ADDRESS[PJ-A]",
                "[PROJECTOR]", "Major=7",
                "[FMP_COLORMATCHING]", "ControlMode=1", "FilePath_3Color=cm/a3.png");

            GeoPrjFileUtils.LoadFile(path, out GeoPrjFile file);

            GeoPrjFileFmpColorSetting cm = file.Projector[0].FMP_COLORMATCHING;
            Assert.Equal("cm/a3.png", cm.FilePath3Color);
            Assert.Equal(string.Empty, cm.FilePath7Color);
            // Path.Combine with an empty second part returns the first part unchanged. A caller
            // that joins a base folder with the missing 7-colour path therefore gets the folder
            // itself, not a file.
            Assert.Equal(_dir, Path.Combine(_dir, cm.FilePath7Color));
        }

        [Fact]
        public void LoadFile_RefusesAnotherMajorVersion()
        {
            string path = Write("v4.prj", "[VERSION]", "MajorVersion=4", "PROJECTOR_ADDRESS[PJ-A]", "[PROJECTOR]", "Major=7");

            int ret = GeoPrjFileUtils.LoadFile(path, out GeoPrjFile file);

            // Another major version gives -1, and the projector list is left empty but not null.
            Assert.Equal(-1, ret);
            Assert.Empty(file.Projector);
        }

        [Fact]
        public void GetMajorVersion_ReadsOnlyTheVersionSection()
        {
            // A MajorVersion key under [PROJECTOR] is ignored. Only the one under [VERSION]
            // counts, and a file that does not exist gives -1.
            string path = Write("v.prj", "[PROJECTOR]", "MajorVersion=9", "[VERSION]", "MajorVersion=4");

            Assert.Equal(4, GeoPrjFileUtils.GetMajorVersion(path));
            Assert.Equal(-1, GeoPrjFileUtils.GetMajorVersion(Path.Combine(_dir, "missing.prj")));
        }

        [Fact]
        public void IniConfig_MapsProjectorListAndWarpGrid()
        {
            // In .prjs files, ";" starts a comment and the projector address sits in double
            // brackets. Each OTHER_SCREEN_10 line reads "i,j=X,Y" and fills WarpData[i, j] with
            // point (X, Y).
            string path = Write("a.prjs",
                "; comment",
                "[VERSION]", "MajorVersion=4", "MinorVersion=1",
                "[[PROJECTOR_ADDRESS[PJ-A]]]",
                "[PROJECTOR]", "Resol_X=1920", "Grid_Y=3",
                "[OTHER_SCREEN_10]", "0,0=1.5,2", "1,2=10,20");
            var ini = new IniConfig();

            ini.Load(path);
            PrjsConfig config = ini.MapTo<PrjsConfig>();

            Assert.Equal(4, config.VERSION.MajorVersion);
            Assert.Equal(1, config.VERSION.MinorVersion);
            PrjsListItem item = Assert.Single(config.PROJECTOR_ADDRESS);
            Assert.Equal("PJ-A", item.PROJECTOR_ADDRESS);
            Assert.Equal(1920, item.PROJECTOR.Resol_X);
            Assert.Equal(3, item.PROJECTOR.Grid_Y);
            Assert.Equal(1.5, item.OTHER_SCREEN_10.WarpData[0, 0].X);
            Assert.Equal(20, item.OTHER_SCREEN_10.WarpData[1, 2].Y);
            Assert.Equal(3, item.OTHER_SCREEN_10.PointsX);
            Assert.Equal(2, item.OTHER_SCREEN_10.PointsY);
        }

        [Fact]
        public void IniConfig_ReadsDottedWarpGridOnACommaDecimalSystem()
        {
            string path = Write("b.prjs", "[[PROJECTOR_ADDRESS[PJ-A]]]", "[OTHER_SCREEN_10]", "0,0=1.5,2.25");
            var ini = new IniConfig();
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. A parse that followed the current culture would
            // misread "1.5" here and could not tell the decimal mark from the comma that separates
            // X from Y.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                ini.Load(path);
                PrjsConfig config = ini.MapTo<PrjsConfig>();

                PrjsListItem item = Assert.Single(config.PROJECTOR_ADDRESS);
                Assert.Equal(1.5, item.OTHER_SCREEN_10.WarpData[0, 0].X);
                Assert.Equal(2.25, item.OTHER_SCREEN_10.WarpData[0, 0].Y);
            }
            finally
            {
                // The old culture is restored even when an assert fails, so later tests on this
                // thread do not run under de-DE.
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
