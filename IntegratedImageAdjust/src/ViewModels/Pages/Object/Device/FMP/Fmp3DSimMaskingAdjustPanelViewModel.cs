/*
 * Backs the masking adjust panel of the FMP 3D simulation with the device name, localized
 * context-menu captions and a combined render scale. FlipX and FlipY hold sign factors and Scale
 * holds a magnitude. Each of their setters recomputes the observable ScaleX and ScaleY as flip
 * times scale. A change to Scale is also sent to the panel view, taken from the service container,
 * and stored as the project manager's manual projector adjust scale. The device name is read once,
 * at construction, from the device shown in the right floating window.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Model;
using LorviZa.Views.Pages.Object.Device.FMP;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimMaskingAdjustPanelViewModel : ObservableObject
    {

        #region Const
        /// <summary>
        /// Language resource keys, passed to LanguageUtils.GetLanguageText both for the cached
        /// fields below and in the MenuItem getters.
        /// </summary>
        private const string O_FMP_AddPoint = "O_FMP_AddPoint";
        private const string O_FMP_DeletePoint = "O_FMP_DeletePoint";
        private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";
        private const string O_FMP_CM_BC_Disable =  "O_FMP_CM_BC_Disable";
        private const string GL_Reset =  "GL_Reset";
        private const string GL_FlipVertical =  "GL_FlipVertical";
        private const string GL_FlipHorizontal =  "GL_FlipHorizontal";
        #endregion Const
        #region WindowResource

        /// <summary>
        /// Captions looked up once when the view model is created, so they keep the language that
        /// was active at that moment.
        /// </summary>
        public string _menuItem_AddPoint = Utilities.LanguageUtils.GetLanguageText(O_FMP_AddPoint);
        public string _menuItem_DeletePoint = Utilities.LanguageUtils.GetLanguageText(O_FMP_DeletePoint);
        public string _menuItem_Enable = Utilities.LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
        public string _menuItem_Disable = Utilities.LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);
        public string _menuItem_Reset = Utilities.LanguageUtils.GetLanguageText(GL_Reset);
        public string _menuItem_FlipVertical = Utilities.LanguageUtils.GetLanguageText(GL_FlipVertical);
        public string _menuItem_FlipHorizontal = Utilities.LanguageUtils.GetLanguageText(GL_FlipHorizontal);
        #endregion
        /// <summary>
        /// Effective horizontal factor, equal to FlipX * Scale; for example FlipX = -1 and Scale =
        /// 1.5 give ScaleX = -1.5.
        /// </summary>
        [ObservableProperty]
        private double scaleX = 1;
        [ObservableProperty]
        private double scaleY = 1;
        [ObservableProperty]
        private int _flipAngle;

        [ObservableProperty]
        private double _flipCenterX;

        [ObservableProperty]
        private double _flipCenterY;

        [ObservableProperty]
        private string _devicesName = "";

        [ObservableProperty]
        private System.Windows.Visibility _titleVisibility;

        /// <summary>
        /// Backing values for FlipX, FlipY and Scale; all start at 1, so ScaleX and ScaleY also
        /// start at 1.
        /// </summary>
        private double flipX = 1;
        private double flipY = 1;
        private double scale = 1.0;


        public Fmp3DSimMaskingAdjustPanelViewModel()
        {
            this.InitializeData();
        }

        /// <summary>
        /// DevicesName stays empty if the floating window service is missing, no device id is
        /// shown, or the id does not resolve to an FmpOutput (the as cast then yields null).
        /// </summary>
        private void InitializeData()
        {
            var win = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();

            string outputId = string.Empty;
            if (win != null)
            {
                outputId = win.ShowDeviceId;
                if (!string.IsNullOrEmpty(outputId))
                {
                    var fmp = IIAController.Controller.MasterDataManager.Default.GetObject(outputId) as FmpOutput;

                    if (fmp != null)
                    {
                        DevicesName = fmp.ObjName;
                    }
                }
            }
        }

        public double FlipX
        {
            get
            {
                return flipX;
            }
            set
            {
                SetProperty(ref flipX, value);
                // Recomputed on every set, even when SetProperty found the value unchanged and
                // raised no notification.
                this.ScaleX = FlipX * Scale;
            }
        }
        public double FlipY
        {
            get
            {
                return flipY;
            }
            set
            {
                SetProperty(ref flipY, value);
                this.ScaleY = FlipY * Scale;
            }
        }
        public double Scale
        {
            get
            {
                return scale;
            }
            set
            {
                // SetProperty raises the Scale notification here, so OnPropertyChanged below runs
                // before ScaleX and ScaleY are recomputed on the next two lines.
                SetProperty(ref scale, value);
                this.ScaleX = FlipX * Scale;
                this.ScaleY = FlipY * Scale;
            }
        }
        /// <summary>
        /// Acts only on Scale: asks the panel view, if the container returns one, to reset its
        /// scale, then stores the new value in the project manager.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(this.Scale))
            {
                var view = IntegratedImageAdjust.App.GetService<Fmp3DSimMaskingAdjustPanel>();
                view?.ResetScale();
                Controller.ProjectManager.GetInstance().ManualProjectorAdjustScale = Scale;
            }
        }
        public string MenuItem_AddPoint
        {
            get
            {
                // Looked up on each read, so the caption follows the current language; the other
                // MenuItem getters work the same way.
                return Utilities.LanguageUtils.GetLanguageText(O_FMP_AddPoint);
            }
            set
            {
                _menuItem_AddPoint =value;
            }
        }
        public string MenuItem_DeletePoint
        {
            get
            {
                return Utilities.LanguageUtils.GetLanguageText(O_FMP_DeletePoint);
            }
            set
            {
                _menuItem_DeletePoint = value;
            }
        }
        public string MenuItem_Enable
        {
            get
            {
                return Utilities.LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
            }
            set
            {
                _menuItem_Enable = value;
            }
        }
        public string MenuItem_Disable
        {
            get
            {
                return Utilities.LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);
            }
            set
            {
                _menuItem_Disable = value;
            }
        }
        public string MenuItem_Reset
        {
            get
            {
                return Utilities.LanguageUtils.GetLanguageText(GL_Reset);
            }
            set
            {
                _menuItem_Reset = value;
            }
        }
        public string MenuItem_FlipVertical
        {
            get
            {
                return Utilities.LanguageUtils.GetLanguageText(GL_FlipVertical);
            }
            set
            {
                _menuItem_FlipVertical = value;
            }
        }
        public string MenuItem_FlipHorizontal
        {
            get
            {
                return Utilities.LanguageUtils.GetLanguageText(GL_FlipHorizontal);
            }
            set
            {
                _menuItem_FlipHorizontal = value;
            }
        }
    }
}
