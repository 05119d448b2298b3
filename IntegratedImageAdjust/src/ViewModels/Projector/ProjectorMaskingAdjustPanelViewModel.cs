/*
 * Holds the state for a projector masking adjustment panel: localized context-menu captions, a
 * rotation angle and center, horizontal and vertical flip factors, and a uniform scale. FlipX,
 * FlipY and Scale are the inputs, and each setter recomputes the observable ScaleX and ScaleY as
 * flip times scale. A change to Scale also asks the panel resolved from the app's service
 * container to reset its scale, and stores the new value on the ProjectManager singleton.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.Views.Pages.Projector;
using System.Windows;

namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// ProjectorMaskingAdjustPanelViewModel
    /// </summary>
    public partial class ProjectorMaskingAdjustPanelViewModel : ObservableObject
    {
        /// <summary>
        /// Keys passed to LanguageUtils.GetLanguageText to fetch the caption for each menu item.
        /// </summary>
        private  const string O_FMP_AddPoint = "O_FMP_AddPoint";

        private const string O_FMP_DeletePoint = "O_FMP_DeletePoint";

        private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";
        private const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";

        private const string GL_Reset = "GL_Reset";
        private const string GL_FlipVertical = "GL_FlipVertical";
        private const string GL_FlipHorizontal = "GL_FlipHorizontal";


        [ObservableProperty]
        private int _flipAngle;
        [ObservableProperty]
        private double _flipCenterX;
        [ObservableProperty]
        private double _flipCenterY;
        /// <summary>
        /// Derived values that the FlipX, FlipY and Scale setters overwrite. For example, FlipX =
        /// -1 with Scale = 1.5 gives ScaleX = -1.5.
        /// </summary>
        [ObservableProperty]
        private double scaleX = 1.0;
        [ObservableProperty]
        private double scaleY = 1.0;

        [ObservableProperty]
        private string _devicesName = "";

        [ObservableProperty]         
        private Visibility _titleVisibility;


        /// <summary>
        /// Captions looked up once, when the instance is constructed. The MenuItem_ properties
        /// assign these fields but never read them.
        /// </summary>
        public string _menuItem_AddPoint = LanguageUtils.GetLanguageText(O_FMP_AddPoint);

        public string _menuItem_DeletePoint = LanguageUtils.GetLanguageText(O_FMP_DeletePoint);

        public string _menuItem_Enable = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);

        public string _menuItem_Disable = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);

        public string _menuItem_Reset = LanguageUtils.GetLanguageText(GL_Reset);

        public string _menuItem_FlipVertical = LanguageUtils.GetLanguageText(GL_FlipVertical);
        public string _menuItem_FlipHorizontal = LanguageUtils.GetLanguageText(GL_FlipHorizontal);
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectorMaskingAdjustPanelViewModel"/> class.
        /// </summary>
        public ProjectorMaskingAdjustPanelViewModel()
        {
        }

        /// <summary>
        /// Expected to be 1 or -1, acting as the sign applied to Scale.
        /// </summary>
        private double flipX = 1;
        public double FlipX
        {
            get { return flipX; }
            set
            {
                SetProperty(ref flipX, value);
                // Recomputed even when SetProperty finds the value unchanged and raises no
                // notification.
                ScaleX = FlipX * Scale;
            }
        }
        private double flipY = 1;
        public double FlipY
        {
            get { return flipY; }
            set
            {
                SetProperty(ref flipY, value); ScaleY = FlipY * Scale;
            }
        }
        private double scale = 1;
        public double Scale
        {
            get { return scale; }
            set
            {
                // SetProperty raises the "Scale" notification synchronously, so the override below
                // runs before ScaleX and ScaleY pick up the new factor.
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }
        /// <summary>
        /// Extends the generated notification so that Scale changes reach the view and the project
        /// state.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == "Scale")
            {
                // If no panel instance is registered, the reset is skipped but the scale is still
                // stored.
                ProjectorMaskingAdjustPanel? projectorMaskingAdjustPanel = IntegratedImageAdjust.App.GetService<ProjectorMaskingAdjustPanel>();
                if (projectorMaskingAdjustPanel != null)
                {
                    projectorMaskingAdjustPanel.ResetScale();
                }
                // Only changes to Scale reach ProjectManager; flip changes do not.
                ProjectManager.GetInstance().ManualAdjustScale = this.Scale;
            }
        }

        /// <summary>
        /// Each MenuItem_ getter looks up the text again on every read, so bindings get the current
        /// language when they re-query. Values assigned through the setters do not affect what the
        /// getters return.
        /// </summary>
        public string MenuItem_AddPoint
        {
            get
            {
                return LanguageUtils.GetLanguageText(O_FMP_AddPoint);
            }
            set
            {
                _menuItem_AddPoint = value;
            }
        }

        public string MenuItem_DeletePoint
        {
            get
            {
                return LanguageUtils.GetLanguageText(O_FMP_DeletePoint);
            }
            set { _menuItem_DeletePoint = value; }
        }

        public string MenuItem_Enable
        {
            get { return LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable); }
            set { _menuItem_Enable = value; }
        }

        public string MenuItem_Disable
        {
            get { return LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable); }
            set { _menuItem_Disable = value; }
        }

        public string MenuItem_Reset
        {
            get { return LanguageUtils.GetLanguageText(GL_Reset); }
            set { _menuItem_Reset = value; }
        }
        public string MenuItem_FlipVertical
        {
            get { return LanguageUtils.GetLanguageText(GL_FlipVertical); }
            set { _menuItem_FlipVertical = value; }
        }
        public string MenuItem_FlipHorizontal
        {
            get { return LanguageUtils.GetLanguageText(GL_FlipHorizontal); }
            set { _menuItem_FlipHorizontal = value; }
        }
    }
}
