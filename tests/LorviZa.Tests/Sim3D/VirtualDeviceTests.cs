using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using Xunit;

namespace LorviZa.Tests.Sim3D
{
    /// <summary>
    /// The 3D add dialogs hand the chosen device to ObjectManager, which has it made by the object
    /// factory before the viewer is asked to show it.
    /// </summary>
    public class VirtualDeviceTests
    {
        [Fact]
        public void AVirtualFmpIsStoredWithOneOutputPerOutputOfItsMode()
        {
            var store = MasterDataManager.Default;
            store.Clear();
            string name = IIAObjectFactory.Default.GetObjectDefaultName(new FmpObject { Is3DObject = true });

            var fmp = (FmpObject)IIAObjectFactory.Default.CreateObject(new FmpObject { OutputNum = 2 });

            Assert.Equal(name, fmp.ObjName);
            Assert.Equal(1, store.GetObjectNum(ObjectTypes.Fmp));
            Assert.Equal(2, fmp.FmpOutputs.Count);
            Assert.All(fmp.FmpOutputs, id => Assert.Equal(fmp.ObjId, store.GetObject(id).ParentId));
            Assert.NotEqual(name, IIAObjectFactory.Default.GetObjectDefaultName(new FmpObject { Is3DObject = true }));
            store.Clear();
        }
    }
}
