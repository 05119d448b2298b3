/*
 * View model for a projector masking adjust panel. It holds localized context-menu labels,
 * undo/redo flags, flip angle and center values, and a zoom factor. On construction it takes the
 * device id shown by RightFloatingWindowViewModel from the app's service container and copies that
 * ProjectorObject's name into DevicesName. FlipX, FlipY and Scale are multiplied into the
 * observable ScaleX and ScaleY. A change to Scale also makes the panel view reset its scale and
 * copies the value into ProjectManager.
 */
using System.ComponentModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.Views.Pages.Object.Device;
using IIAController.Controller;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    /// <summary>
    /// Project 3D(Group linear 3D converter) Masking AdjustPanelViewModel
    /// </summary>
    public partial class Projector3DSimMaskingAdjustPanelViewModel : ObservableObject
    {
        #region Constant

        // LanguageUtils
        private const string O_FMP_AddPoint = "O_FMP_AddPoint";

        private const string O_FMP_DeletePoint = "O_FMP_DeletePoint";

        private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";

        private const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";

        private const string GL_Reset = "GL_Reset";

        private const string GL_FlipVertical = "GL_FlipVertical";

        private const string GL_FlipHorizontal = "GL_FlipHorizontal";
        #endregion

        [ObservableProperty]
        private int _flipAngle = 0;
        
        [ObservableProperty]
        private double _flipCenterX = 0;
        
        [ObservableProperty]
        private double _flipCenterY = 0;

        [ObservableProperty]
        private Visibility _titleVisibility = Visibility.Visible;

        [ObservableProperty]
        private bool _undoEnable = false;
        
        [ObservableProperty]
        private bool _redoEnable = false;

        #region Property

        /// <summary>
        /// These fields are filled once, when the object is built, in the language active at that
        /// time. The MenuItem_ properties below write to them but do not read them.
        /// </summary>
        public string _menuItem_AddPoint = LanguageUtils.GetLanguageText(O_FMP_AddPoint);
        public string _menuItem_DeletePoint = LanguageUtils.GetLanguageText(O_FMP_DeletePoint);
        public string _menuItem_Enable = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
        public string _menuItem_Disable = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);
        public string _menuItem_Reset = LanguageUtils.GetLanguageText(GL_Reset);
        public string _menuItem_FlipVertical = LanguageUtils.GetLanguageText(GL_FlipVertical);
        public string _menuItem_FlipHorizontal = LanguageUtils.GetLanguageText(GL_FlipHorizontal);

        /// <summary>
        /// Starts at 1, which equals the starting flipX times scale (1 × 1), so the stored product
        /// is consistent before any setter runs.
        /// </summary>
        [ObservableProperty]
        private double scaleX = 1;

        [ObservableProperty]
        private double scaleY = 1;

        [ObservableProperty]
        private string _devicesName = "";

        /// <summary>
        /// Multipliers applied to scale. At 1 the product equals scale; a value of -1 yields a
        /// negative ScaleX or ScaleY.
        /// </summary>
        private double flipX = 1;
        private double flipY = 1;
        private double scale = 1;

        #endregion

        #region Initialize
        /// <summary>
        ///  Constructor
        /// </summary>
        public Projector3DSimMaskingAdjustPanelViewModel()
        {
            InitializeData();
           
        }
        

        /// <summary>
        /// the data of initialize
        /// </summary>
        private void InitializeData()
        {
            // If the service, its ShowDeviceId or the master-data object is missing, DevicesName
            // keeps its empty initial value.
            RightFloatingWindowViewModel? rightFloatingViewModel = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string selectedProjectorDeviceId = string.Empty;
            if (rightFloatingViewModel != null)
            {
                selectedProjectorDeviceId = rightFloatingViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(selectedProjectorDeviceId))
                {
                    // The as cast gives null when the id maps to an object that is not a
                    // ProjectorObject, and that case is handled the same as a missing object.
                    ProjectorObject? data = MasterDataManager.Default.GetObject(selectedProjectorDeviceId) as ProjectorObject;
                    if (data != null)
                    {
                        DevicesName = data.ObjName;
                    }
                }
            }

        }
        #endregion


        #region Method
        /// <summary>
        /// FlipX
        /// </summary>
        public double FlipX
        {
            get { return flipX; }
            set
            {
                // SetProperty raises FlipX's change notification before ScaleX is recomputed. For
                // example, FlipX = -1 with Scale = 1.5 gives ScaleX = -1.5.
                SetProperty(ref flipX, value);
                ScaleX = FlipX * Scale;
            }
        }

        /// <summary>
        /// FlipY
        /// </summary>
        public double FlipY
        {
            get { return flipY; }
            set
            {
                // Mirrors FlipX for the vertical axis. For example, FlipY = -1 with Scale = 2
                // gives ScaleY = -2.
                SetProperty(ref flipY, value);
                ScaleY = FlipY * Scale;
            }
        }

        /// <summary>
        /// Scale
        /// </summary>
        public double Scale
        {
            get { return scale; }
            set
            {
                // SetProperty raises "Scale" only when the value actually changes, and that runs
                // the OnPropertyChanged override below. This happens before the next two lines, so
                // the panel's ResetScale runs while ScaleX and ScaleY still hold the products
                // built from the old scale. The two products are recomputed even when the value
                // did not change.
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only the Scale notification matches this exact name. ScaleX, ScaleY and the flip
            // properties raise their own names and pass through unchanged.
            if (e.PropertyName == "Scale")
            {
                // If the panel cannot be resolved, its reset is skipped, but ProjectManager is
                // still given the new scale.
                Projector3DSimMaskingAdjustPanel ? panel = IntegratedImageAdjust.App.GetService<Projector3DSimMaskingAdjustPanel>();
                if(panel !=null)
                {
                    panel.ResetScale();
                }
                
                // Reads the Scale property, which SetProperty has already updated by the time this
                // notification fires.
                ProjectManager.GetInstance().ManualProjectorAdjustScale = this.Scale;
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Add point
        /// </summary>
        public string MenuItem_AddPoint
        {
            get
            {
                // Looks up the text on every get rather than returning the backing field, so the
                // label follows the language active at the moment of binding. Each MenuItem_
                // getter below does the same with its own key.
                return LanguageUtils.GetLanguageText(O_FMP_AddPoint);
            }
            set
            {
                _menuItem_AddPoint = value;
            }
        }

        /// <summary>
        /// Delete point
        /// </summary>
        public string MenuItem_DeletePoint
        {
            get
            {
                return LanguageUtils.GetLanguageText(O_FMP_DeletePoint);
            }
            set
            {
                _menuItem_DeletePoint = value;
            }
        }

        /// <summary>
        /// Blanking enable
        /// </summary>
        public string MenuItem_Enable
        {
            get
            {
                return LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
            }
            set
            {
                _menuItem_Enable = value;
            }
        }

        /// <summary>
        /// Blanking disable
        /// </summary>
        public string MenuItem_Disable
        {
            get
            {
                return LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);
            }
            set
            {
                _menuItem_Disable = value;
            }
        }

        /// <summary>
        /// Reset
        /// </summary>
        public string MenuItem_Reset
        {
            get
            {
                return LanguageUtils.GetLanguageText(GL_Reset);
            }
            set
            {
                _menuItem_Reset = value;
            }
        }

        /// <summary>
        /// Flip Vertical
        /// </summary>
        public string MenuItem_FlipVertical
        {
            get
            {
                return LanguageUtils.GetLanguageText(GL_FlipVertical);
            }
            set
            {
                _menuItem_FlipVertical = value;
            }
        }

        /// <summary>
        /// Flip Horizontal
        /// </summary>
        public string MenuItem_FlipHorizontal
        {
            get
            {
                return LanguageUtils.GetLanguageText(GL_FlipHorizontal);
            }
            set
            {
                _menuItem_FlipHorizontal = value;
            }
        }
        #endregion

    }
}
