/*
 * Holds the preview's zoom, flip factors, rotation angle and flip flag for binding. ScaleX and
 * ScaleY are always FlipX or FlipY times Scale, and they are recomputed whenever any of those
 * three changes. For example, Scale 0.5 with FlipX −1 gives ScaleX −0.5.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;

namespace LorviZa.Views.Pages
{
    public partial class CameraSettingsGraphViewModel : BasePageViewModel
    {
        #region OberserbaleProperty
        /// <summary>
        /// Generated observable property. It is normally set only by the FlipX and Scale setters,
        /// which keep it equal to FlipX × Scale.
        /// </summary>
        [ObservableProperty]
        private double scaleX = 1;
        public double FlipX
        {
            get => flipX;
            set
            {
                SetProperty(ref flipX, value);
                // flipX is stored first, so the product uses the new value.
                this.ScaleX = this.FlipX * this.Scale;
            }
        }

        [ObservableProperty]
        private double scaleY = 1;
        public double FlipY
        {
            get => flipY;
            set
            {
                SetProperty(ref flipY, value);
                this.ScaleY = this.FlipY * this.Scale;
            }
        }

        public double Scale
        {
            get => scale;
            set
            {
                // Skips the update when the value is unchanged, so assigning the same scale writes
                // nothing to CameraUIInfo.
                if (scale != value)
                {
                    SetProperty(ref scale, value);
                    this.ScaleX = this.FlipX * this.Scale;
                    this.ScaleY = this.FlipY * this.Scale;
                    // Saves the zoom in the project-wide CameraUIInfo, and a new view model reads
                    // its starting Scale from there.
                    ProjectManager.GetInstance().CameraUIInfo.Scale = value;
                }
            }
        }
        /// <summary>
        /// 回転角度
        /// </summary>
        public int RotationAngle
        {
            get => _rotationAngle;
            set
            {
                if (_rotationAngle != value)
                {
                    SetProperty(ref _rotationAngle, value);
                }
            }
        }

        /// <summary>
        /// 反転値
        /// </summary>
        public bool IsFlip
        {
            get => _isFlip;
            set
            {
                if (_isFlip != value)
                {
                    SetProperty(ref _isFlip, value);
                }
            }
        }
        [ObservableProperty]
        private int _flipAngle;
        [ObservableProperty]
        private double _flipCenterX;
        [ObservableProperty]
        private double _flipCenterY;
        #endregion

        private double flipX = 1;
        private double flipY = 1;
        private double scale = 1;
        private int _rotationAngle;
        private bool _isFlip;

        public CameraSettingsGraphViewModel()
        {
            this.InitializeData();
        }
        private void InitializeData()
        {
        }
    }
}
