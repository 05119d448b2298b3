/*
 * Holds the size and display scaling of an image shown on a canvas for color matching. The canvas
 * size is the image size plus a fixed margin. ScaleX and ScaleY are each the product of a flip
 * factor and one shared Scale. Scale starts from the project-wide camera UI info and is written
 * back there whenever it changes. Changing a flip factor or Scale recomputes the per-axis values.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.ViewModels.Common;

namespace LorviZa.ViewModels.Contents
{
    public partial class AutoAdjustColorMatchingPanelViewModel : BasePageViewModel
    {
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanvasWidth))]
        private double _imageWidth;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanvasHeight))]
        private double _imageHeight;
        [ObservableProperty]
        private double _scaleX = 1;
        [ObservableProperty]
        private double _scaleY = 1;

        [ObservableProperty]
        private string _imagePath;

        /// <summary>
        /// The canvas is 100 units larger than the image on each axis, e.g. width 640 gives 740;
        /// ImageWidth and ImageHeight raise change notifications for these computed properties.
        /// </summary>
        public double CanvasWidth => ImageWidth + 100;

        public double CanvasHeight => ImageHeight + 100;

        [ObservableProperty]
        private string _toolbarVisible = "Visible";

        [ObservableProperty]
        private bool _hasContextMenu = true;

        public AutoAdjustColorMatchingPanelViewModel()
        {
            this.InitializeData();
        }

        /// <summary>
        /// カメラ表示用Flip
        /// </summary>
        private double flipX = 1;

        /// <summary>
        /// カメラ表示用Flip
        /// </summary>
        private double flipY = 1;

        /// <summary>
        /// カメラ表示用Scale
        /// </summary>
        private double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;

        /// <summary>
        /// Field initializers run before the constructor body, so scale already holds the shared
        /// camera value here. For example, flip 1 and scale 0.5 give ScaleX 0.5.
        /// </summary>
        private void InitializeData()
        {
            this.ScaleX = this.FlipX * this.Scale;
            this.ScaleY = this.FlipY * this.Scale;
        }

        /// <summary>
        /// カメラ表示用Flip
        /// </summary>
        public double FlipX
        {
            get
            {
                return flipX;
            }
            set
            {
                SetProperty(ref flipX, value);
                // Recomputed after SetProperty so the product uses the new flip; a flip of -1 with
                // scale 2 gives ScaleX -2.
                ScaleX = FlipX * Scale;
            }
        }

        /// <summary>
        /// カメラ表示用Flip
        /// </summary>
        public double FlipY
        {
            get
            {
                return flipY;
            }
            set
            {
                SetProperty(ref flipY, value);
                ScaleY = FlipY * Scale;
            }
        }

        public double Scale
        {
            get => scale;
            set
            {
                // The shared camera info is updated before the local field, so other readers of
                // CameraUIInfo see the new scale. Both axes are then recomputed because both
                // depend on it.
                ProjectManager.GetInstance().CameraUIInfo.Scale = value;
                this.SetProperty(ref scale, value);
                this.ScaleX = this.FlipX * this.Scale;
                this.ScaleY = this.FlipY * this.Scale;
            }
        }
    }
}
