using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace LorviZa.ViewModels.Camera
{
    /// <summary>
    /// カメラ及び姿勢変化AI調整画面_コンテンツ
    /// </summary>
    public partial class AutoAdjustPageContentModel : ObservableObject
    {

        #region プロパティ

        /// <summary>
        /// CameraIdプロパティ
        /// </summary>
        public string CameraId { get => cameraId; set => cameraId = value; }

        /// <summary>
        /// カメラ領域情報リスト
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<CameraInfoArea> _cameraInfoAreas = new ObservableCollection<CameraInfoArea>();


        /// <summary>
        /// 更新時刻
        /// </summary>
        [ObservableProperty]
        private string _time;

        /// <summary>
        /// カメラID
        /// </summary>
        private string cameraId;

        #endregion

        /// <summary>
        /// FMP正規化用の共通領域内判定メッセージ
        /// </summary>
        [ObservableProperty]
        private string _fMPCommonValidMessage = string.Empty;

        /// <summary>
        /// FMP正規化用の共通領域内判定比率
        /// </summary>
        [ObservableProperty]
        private int _commonValid;
    }
}
