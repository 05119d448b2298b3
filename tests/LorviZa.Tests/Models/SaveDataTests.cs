/*
 * Round-trips StructureObject and IIAVector3 through Newtonsoft.Json. The concrete prefab type
 * survives a save, and an unlisted StructureType loads as a null prefab instead of failing. A
 * missing prefab stays null, and a null vector component reads as 0.
 */
using LorviZa.Model;
using Newtonsoft.Json;
using Xunit;

namespace LorviZa.Tests.Models
{
    // Saving and reopening a project: the JSON form of its objects that the program writes and reads.
    public class SaveDataTests
    {
        [Fact]
        public void StructureSaveRoundTrip_KeepsStructureKind()
        {
            // VerticalStartPos exists on StructureTorus, so reading 45 back shows the prefab was
            // rebuilt as that type and not as its base.
            var structure = new StructureObject { ObjId = "S1", StructurePrefab = new StructureTorus { VerticalStartPos = 45 } };

            var loaded = JsonConvert.DeserializeObject<StructureObject>(JsonConvert.SerializeObject(structure));

            Assert.Equal("S1", loaded.ObjId);
            var prefab = Assert.IsType<StructureTorus>(loaded.StructurePrefab);
            Assert.Equal(45, prefab.VerticalStartPos);
        }

        [Fact]
        public void StructureOfUnlistedKind_LoadsWithoutPrefab()
        {
            // The prefab's kind is named by StructureType in the JSON, and "Properties" is not a
            // kind the reader maps to a class.
            var json = "{\"ObjId\":\"S2\",\"StructurePrefab\":{\"StructureType\":\"Properties\"}}";

            var loaded = JsonConvert.DeserializeObject<StructureObject>(json);

            Assert.Equal("S2", loaded.ObjId);
            Assert.Null(loaded.StructurePrefab);
        }

        [Fact]
        public void StructureWithoutPrefab_SavesAndLoads()
        {
            var structure = new StructureObject { ObjId = "S3" };

            var loaded = JsonConvert.DeserializeObject<StructureObject>(JsonConvert.SerializeObject(structure));

            Assert.Equal("S3", loaded.ObjId);
            Assert.Null(loaded.StructurePrefab);
        }

        [Fact]
        public void VectorWithNullComponent_ReadsAsZero()
        {
            var v = JsonConvert.DeserializeObject<IIAVector3>("{\"X\":1.5,\"Y\":null,\"Z\":-2}");

            // The whole vector is compared with Equals, so X and Z must come through unchanged
            // while the null Y becomes 0.
            Assert.Equal(new IIAVector3(1.5f, 0f, -2f), v);
        }
    }
}
