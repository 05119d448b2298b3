/*
 * Holds one camera's exposure-adjust result for binding. Camera name and result image path raise
 * change notifications; the first-run flag and camera ID are plain properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LorviZa.ViewModels.Contents
{
    public partial class AZSExposureAdjustResult : ObservableObject
    {
        /// <summary>
        /// 初回判定
        /// </summary>
        public bool IsFirst { get; set; } = false;

        /// <summary>
        /// カメラ名
        /// </summary>
        [ObservableProperty]
        private string _cameraName;

        /// <summary>
        /// 結果画像パス
        /// </summary>
        [ObservableProperty]
        private string _resultImagePath;

        /// <summary>
        /// カメラID
        /// </summary>
        public string CameraID { get; set; }

        /// <summary>
        /// Raises the change again without touching the path, so bound views re-read it even when
        /// the string is unchanged.
        /// </summary>
        public void UpdateResultImage()
        {
            OnPropertyChanged(nameof(ResultImagePath));
        }
    }
}
