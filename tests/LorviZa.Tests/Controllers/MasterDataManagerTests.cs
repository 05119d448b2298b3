using System.Collections.Generic;
using IIAController.Controller;
using LorviZa.Model;
using Xunit;

namespace LorviZa.Tests.Controllers
{
    /// <summary>
    /// The object store answers which on-site content area a projector belongs to.
    /// </summary>
    public class MasterDataManagerTests
    {
        [Fact]
        public void GetContentAreasByProjectorId_FindsTheOnSiteAreaHoldingTheProjector()
        {
            var store = MasterDataManager.Default;
            store.Clear();
            var simArea = NewArea("sim-area", true, "pj-1");
            var area = NewArea("area", false, "pj-1");
            store.AddObject(simArea);
            store.AddObject(NewArea("other", false, "pj-2"));
            store.AddObject(area);

            Assert.Same(area, store.GetContentAreasByProjectorId("pj-1"));
            Assert.Null(store.GetContentAreasByProjectorId("pj-3"));
            Assert.Single(store.ContentAreaList(true));
            store.Clear();
        }

        private static ContentsOutlineObject NewArea(string id, bool is3D, string projectorId)
        {
            var area = new ContentsOutlineObject { ObjId = id, Is3DObject = is3D };
            area.PjLayoutInfo.PjLayoutList.Add(new PjLayout { DevicseID = new List<string> { projectorId } });
            return area;
        }
    }
}
