using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System.Linq;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 仮想カメラを追加して紐づけるウィンドウの ViewModel: コンテンツエリア（ParentID）のカメラのない
    /// レイアウト枠ごとに、選んだ機種のカメラを追加して紐づける
    /// </summary>
    public partial class AddAndLinkVirtualCameraPopWindowViewModel : AddVirtualCameraPopWindowViewModel
    {
        public AddAndLinkVirtualCameraPopWindowViewModel()
        {
            // The dialog is opened directly, not through PopupWindowService.
            Initialize(null);
        }

        /// <summary>
        /// Adds one camera for each layout slot of the content area that has none and links it
        /// there, as choosing it in the slot's list does.
        /// </summary>
        protected override void Add()
        {
            if (MasterDataManager.Default.GetObject(ParentID) is GarvoLio.Data.ContentsOutlineSimObject contents)
            {
                foreach (var slot in contents.CamLayoutInfo.CamLayoutList.Where(s => string.IsNullOrEmpty(s.CameraID)))
                {
                    CameraObject? camera = BuildCamera(IIAObjectFactory.Default.GetObjectDefaultName(new CameraObject { Is3DObject = true }));
                    camera = camera == null ? null : ObjectManager.GetInstance().AddCamera(camera);
                    if (camera == null)
                    {
                        break;
                    }
                    slot.CameraID = camera.ObjId;
                    camera.ParentId = contents.ObjId;
                    WeakReferenceMessenger.Default.Send(new CameraLinkToContenArea { ContentAreaId = contents.ObjId, CameraId = camera.ObjId, LinkTo = true });
                }
            }
            OnCloseRequest();
        }
    }
}
