using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    /// <summary>
    /// プロジェクター シミュレーション設定EdgeBlending画面
    /// (the page's DataContext for a 3D projector; the edge-blend adjustment itself is done by
    /// Projector3DSimEdgeBlendingPanel and its Projector3DSimEdgeBlendingPanelViewModel)
    /// </summary>
    public class Projector3DSimEdgeBlendingViewModel : BasePageViewModel
    {
    }
}
