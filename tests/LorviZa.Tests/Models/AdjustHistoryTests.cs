/*
 * Builds a history entry with a cursor, a margin point and a storage-type mapping, deep-clones it
 * and changes each of these on the copy. It then checks that the original kept every value and
 * holds its own MaskAdjustData instance.
 */
using LorviZa.Model;
using Xunit;

namespace LorviZa.Tests.Models
{
    // Undo/redo and "restore a history entry" copy an AutoAdjustHistory with DeepClone; editing the
    // copy must leave the stored entry as it was.
    public class AdjustHistoryTests
    {
        [Fact]
        public void DeepClone_CopyCanBeEditedWithoutChangingTheHistoryEntry()
        {
            var entry = new AutoAdjustHistory { NumH = 4 };
            entry.CursorInfoList.Add(new CursorInfo { CursorID = 1, CursorPos = new IIAPoint { X = 10, Y = 20 } });
            entry.MarginSettings.Add(new IIAPoint { X = 1, Y = 2 });
            entry.PjGeoStorageType["PJ1"] = 1;

            var copy = entry.DeepClone();
            copy.NumH = 8;
            // Changing a point inside a list item catches a clone that copies the list but still
            // shares the items in it.
            copy.CursorInfoList[0].CursorPos.X = 99;
            copy.CursorInfoList.Add(new CursorInfo());
            copy.MarginSettings[0].Y = 50;
            copy.PjGeoStorageType["PJ1"] = 2;

            Assert.Equal(4, entry.NumH);
            Assert.Single(entry.CursorInfoList);
            Assert.Equal(10, entry.CursorInfoList[0].CursorPos.X);
            Assert.Equal(2, entry.MarginSettings[0].Y);
            Assert.Equal(1, entry.PjGeoStorageType["PJ1"]);
            // MaskAdjustData is not edited, so its separate instance is checked directly.
            Assert.NotSame(entry.MaskAdjustData, copy.MaskAdjustData);
        }
    }
}
