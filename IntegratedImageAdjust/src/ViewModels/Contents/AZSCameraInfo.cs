/*
 * Holds one camera's state for the run settings and preview as an observable object whose changes
 * reach WPF bindings. CameraName, ResultImagePath and the two exposure-button flags raise change
 * notifications through the toolkit's generated properties. The other properties are plain
 * auto-properties. Setting ShutterSpeedIndexForPreview recomputes both button flags from
 * ShutterSpeedCount, so ShutterSpeedCount must be set first.
 */
using LorviZa.Common;
using LorviZa.Model;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// 実行設定のカメラ情報
    /// </summary>
    public partial class AZSCameraInfo : ObservableObject
    {
        /// <summary>
        /// カメラID
        /// </summary>
        public string CameraID { get; set; } = null!;
        /// <summary>
        /// カメラ名
        /// </summary>
        [ObservableProperty]
        private string _cameraName;

        /// <summary>
        /// カメラ番号
        /// </summary>
        public int Num { get; set; }


        /// <summary>
        /// カメラ撮影結果の画像ファイル
        /// </summary>
        [ObservableProperty]
        private string _resultImagePath;

        /// <summary>
        /// カメラのタイプ: プロジェクターか、カメラか
        /// </summary>
        public CameraTypes CameraType { set; get; }

        /// <summary>
        /// シャッタースピードの項目数
        /// </summary>
        public int ShutterSpeedCount { set; get; }
        /// <summary>
        /// シャッタースピード変更前の選択値 - ダイアログが閉じたときに戻す用に保持
        /// </summary>
        public int ShutterSpeedIndexOriginal { set; get; }
        /// <summary>
        /// Backing field for ShutterSpeedIndexForPreview. No notification is raised for the index
        /// itself, only for the two button flags it sets.
        /// </summary>
        private int _shutterSpeedIndexForPreview;
        /// <summary>
        /// プレビュー上のシャッタースピード選択値 - ずっと保持されて再計算時に利用される
        /// </summary>
        public int ShutterSpeedIndexForPreview
        {
            get => _shutterSpeedIndexForPreview; set
            {
                _shutterSpeedIndexForPreview = value;
                // Index 0 is the lower end, so only the down flag stays on. For example, with
                // ShutterSpeedCount 5, index 4 leaves only up on and index 2 turns both on.
                if (_shutterSpeedIndexForPreview == 0)
                {
                    IsExposureUpEnabled = false;
                    IsExposureDownEnabled = true;
                }
                else if (_shutterSpeedIndexForPreview == ShutterSpeedCount - 1)
                {
                    IsExposureUpEnabled = true;
                    IsExposureDownEnabled = false;
                }
                else
                {
                    IsExposureUpEnabled = true;
                    IsExposureDownEnabled = true;
                }
            }
        }

        /// <summary>
        /// The attribute generates IsExposureUpEnabled. The index setter assigns that generated
        /// property, so the change reaches bound buttons.
        /// </summary>
        [ObservableProperty]
        /// <summary>
        /// プレビュー上のシャッタースピードを下げるボタンの有効/無効 - ずっと保持されて再計算時に利用される
        /// </summary>
        bool _isExposureUpEnabled = false;
        [ObservableProperty]
        /// <summary>
        /// プレビュー上のシャッタースピードを上げるボタンの有効/無効 - ずっと保持されて再計算時に利用される
        /// </summary>
        bool _isExposureDownEnabled = false;

        /// <summary>
        /// 画像設定後の再描画を促す
        /// </summary>
        public void RefreshResultImage()
        {
            // Raising the notification without changing the value makes bindings re-read the same
            // path, so an image rewritten at an unchanged path is shown again.
            this.OnPropertyChanged(nameof(ResultImagePath));
        }
    }
}
