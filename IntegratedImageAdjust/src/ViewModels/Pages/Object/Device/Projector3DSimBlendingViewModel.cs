using System.Windows;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    /// <summary>
    /// プロジェクター シミュレーション設定Blending画面
    /// </summary>
    public class Projector3DSimBlendingViewModel : BasePageViewModel
    {
        /// <summary>
        /// ブレンディングタブインデックス
        /// 0:マニュアル、1:オート
        /// </summary>
        private int _blendingTabIdx;
        /// <summary>
        /// ブレンディングタブインデックス
        /// 0:マニュアル、1:オート
        /// </summary>
        public int BlendingTabIdx
        {
            // Plain accessors raise no change notification, so the view reads the tab index only
            // at binding time.
            get { return this._blendingTabIdx; }
            set { this._blendingTabIdx = value; }
        }

        /// <summary>
        /// ブラックレベル表示の表示／非表示を取得します。
        /// </summary>
        /// <value>ブラックレベル表示の表示／非表示。</value>

        public System.Windows.Visibility IsBlackLevelShow
        {
            // Setting this property raises no change notification, so bindings only see the value
            // current at binding time.
            get { return this._isBlackLevelShow; }
            set { this._isBlackLevelShow = value; }
        }

        /// <summary>
        /// ブラックレベル表示の表示／非表示を格納するフィールドです。
        /// </summary>
        private System.Windows.Visibility _isBlackLevelShow = Visibility.Collapsed;

        /// <summary>
        /// マーカー掃除する
        /// </summary>
        /// <param name="objID"></param>
        public void ClearCurrentMarker(string objID)
        {
        }

        /// <summary>
        /// 掃除他のマーカー
        /// </summary>
        /// <param name="objID"></param>
        public void ClearOtherMarker(string objID)
        {
        }

        /// <summary>
        /// Projector3DSimBlendingViewModel
        /// </summary>
        public Projector3DSimBlendingViewModel()
        {
        }
    }
}
