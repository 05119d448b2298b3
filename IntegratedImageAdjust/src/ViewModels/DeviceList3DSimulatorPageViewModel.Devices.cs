using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using System.Threading.Tasks;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// The calls that the tree's commands make on the selected device: the import and mode
    /// transfers and the on-screen name go to the selected virtual projector through its
    /// controller; a single selection shows the device's page in the right panel.
    /// </summary>
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        private static ProjectorController GetProjectorController(string objId)
        {
            return ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, objId) as ProjectorController;
        }

        /// <summary>
        /// 幾何補正の .obj ファイルを取り込む
        /// </summary>
        private bool SendhObj(string objId, string filePath)
        {
            var controller = GetProjectorController(objId);
            return controller != null && controller.ImportObjFile(filePath) == 0;
        }

        /// <summary>
        /// エッジブレンディングの画像を取り込む
        /// </summary>
        private bool SendhBlend(string objId, string filePath)
        {
            var controller = GetProjectorController(objId);
            return controller != null && controller.ImportBlendPngFile(filePath) == 0;
        }

        /// <summary>
        /// マスクの画像を取り込む
        /// </summary>
        private bool SendhMask(string objId, string filePath)
        {
            var controller = GetProjectorController(objId);
            return controller != null && controller.ImportMaskPngFile(filePath) == 0;
        }

        /// <summary>
        /// 幾何補正のモードを設定する（param はモード番号）
        /// </summary>
        private bool SendhGeoMode(string objId, string param)
        {
            var controller = GetProjectorController(objId);
            return controller != null && int.TryParse(param, out int mode) && controller.SetGeometryMode(mode) == 0;
        }

        /// <summary>
        /// エッジブレンディングのモードを設定する（param はモード番号）
        /// </summary>
        private bool SendhBlendMode(string objId, string param)
        {
            var controller = GetProjectorController(objId);
            return controller != null && int.TryParse(param, out int mode) && controller.SetBlendMode(mode) == 0;
        }

        /// <summary>
        /// マスクのモードを設定する（param はモード番号）
        /// </summary>
        private bool SendhMaskMode(string objId, string param)
        {
            var controller = GetProjectorController(objId);
            return controller != null && int.TryParse(param, out int mode) && controller.SetMaskingMode(mode) == 0;
        }
    
        /// <summary>
        /// 選択したデバイスの名前をスクリーンに表示する（isSingle: ツリーで 1 つだけ選択したとき）
        /// </summary>
        private bool SendDsplayOnscreenName(string objId, bool show, bool isSingle = false)
        {
            var controller = GetProjectorController(objId);
            return controller != null && controller.ShowName(show ? 1 : 0) == 0;
        }

        /// <summary>
        /// 選択の変更を反映する（選択メッセージは送らない）。1 つだけ選択したときはそのデバイスの
        /// ページを右パネルに表示し、node が null（複数・未選択）のときは何もしない
        /// </summary>
        private Task SelectedChangedNoMessage(object obj, TreeNodeViewModel node)
        {
            if (node != null)
            {
                _selectedObjId = node.ObjectID;
                PageUtilities.RightPanelNavigatePage(node.DeviceType.ToString(), node.ObjectID);
            }
            return Task.CompletedTask;
        }
    }
}
