/*
 * Writes a version-5 project file with two projector sections to a temporary .prj file and runs
 * GeoPrjFileUtils.CheckLoadFileByNodeKey on it twice. It returns 0 when both sections are complete
 * and -1 when the second section lacks one key.
 */
using System;
using System.IO;
using LorviZa.Controller;
using Xunit;

namespace LorviZa.Tests.MainWindow
{
    /// <summary>
    /// The main window's .prj/.prjs (version 5) import first checks the file's keys
    /// (CheckFileBeforeImportPrj): every projector section must hold each checked key once.
    /// </summary>
    public class PrjImportCheckTests
    {
        private static readonly string[] Projector =
        {
            "[PROJECTOR]", "Major=7", "Minor=1", "MajorVersion=5", "MinorVersion=0", "Panel=1", "Screen=0",
            "LAYOUT_X=0", "Grid_X=3", "Grid_Y=3", "Resol_X=1920", "Resol_Y=1200", "Tbl_X=17", "Tbl_Y=17",
        };

        [Fact]
        public void CheckLoadFileByNodeKey_RefusesAProjectorThatLacksACheckedKey()
        {
            string path = Path.Combine(Path.GetTempPath(), "prjimport-" + Guid.NewGuid().ToString("N") + ".prj");
            string[] head = { "[VERSION]", "MajorVersion=5", "MinorVersion=0", "PROJECTOR_ADDRESS[PJ-A]" };
            try
            {
                // Each PROJECTOR_ADDRESS line opens a projector section, and here both sections
                // hold the full key list.
                File.WriteAllLines(path, [.. head, .. Projector, "PROJECTOR_ADDRESS[PJ-B]", .. Projector]);
                Assert.Equal(0, GeoPrjFileUtils.CheckLoadFileByNodeKey(path));

                // Projector[..^1] drops the last line, Tbl_Y=17, from the second section only, so
                // one checked key is missing there.
                File.WriteAllLines(path, [.. head, .. Projector, "PROJECTOR_ADDRESS[PJ-B]", .. Projector[..^1]]);
                Assert.Equal(-1, GeoPrjFileUtils.CheckLoadFileByNodeKey(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
