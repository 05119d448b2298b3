using System;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using Xunit;

namespace LorviZa.Tests.Sim3D
{
    /// <summary>
    /// The 3D add dialogs hand the chosen device to ObjectManager, which has it made by the object
    /// factory before the viewer is asked to show it.
    /// </summary>
    [Collection("Object store")]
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

        /// <summary>
        /// The 3D object list imports an OBJ into a virtual projector and switches its geometry
        /// and blending on through the projector's controller; the switch states are kept on the
        /// projector.
        /// </summary>
        [Fact]
        public void AVirtualProjectorTakesAnImportedObjAndSwitchesItOn()
        {
            var store = MasterDataManager.Default;
            store.Clear();
            var projector = (ProjectorObject)IIAObjectFactory.Default.CreateObject(new ProjectorObject());
            var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projector.ObjId);
            controller.SetupPjVirtualDevice("CommandXML", "PT-VSIM", IntPtr.Zero, new PjInfo4Rmia());

            Assert.Equal(0, controller.ImportObjFile("manual_Geo.obj"));
            Assert.Equal(0, controller.SetGeometryMode(2));
            Assert.Equal(0, controller.SetBlendMode(1));

            Assert.True(projector.AdjustInfo.GeoSwitchState);
            Assert.True(projector.AdjustInfo.BlendSwitchState);
            store.Clear();
        }
    }
}
