/*
 * Adds one projector and one FMP to the shared MasterDataManager.Default and checks lookup by id
 * and the per-kind lists. It then deletes the projector and checks that it is gone while the FMP
 * stays. The store is process-wide, so the test clears it first and last, and the class is in the
 * "Object store" collection, which xUnit never runs in parallel with other members of that
 * collection.
 */
using IIAController.Controller;
using LorviZa.Model;
using Xunit;

namespace LorviZa.Tests.Controllers
{
    /// <summary>
    /// The object store keeps the devices of a project by id and lists them by kind.
    /// </summary>
    [Collection("Object store")]
    public class MasterDataManagerTests
    {
        [Fact]
        public void AddedDevicesAreListedByKindUntilDeleted()
        {
            var store = MasterDataManager.Default;
            store.Clear();
            var projector = new ProjectorObject { ObjId = "pj-1", Is3DObject = false };
            var fmp = new FmpObject { ObjId = "fmp-1" };
            store.AddObject(projector);
            store.AddObject(fmp);

            Assert.Same(projector, store.GetObject("pj-1"));
            Assert.Same(projector, Assert.Single(store.ProjectorList));
            Assert.Same(fmp, Assert.Single(store.FmpList));
            Assert.Empty(store.FmpObjectList(false));

            store.DeleteObject("pj-1");

            // After deletion, a lookup by the old id gives null rather than throwing.
            Assert.Null(store.GetObject("pj-1"));
            Assert.Empty(store.ProjectorList);
            Assert.Same(fmp, store.GetObject("fmp-1"));
            store.Clear();
        }
    }
}
