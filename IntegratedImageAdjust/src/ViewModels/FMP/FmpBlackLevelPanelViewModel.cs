/*
 * Backs the black-level panel by holding two sets of RGB values, a flip and scale transform for
 * the displayed image, localized context-menu labels and undo/redo button states. Setting FlipX,
 * FlipY or Scale recomputes the bound ScaleX and ScaleY as flip times scale. A Scale change also
 * reaches OnPropertyChanged, which resets the panel's own scale and stores the new value in the
 * project manager. The undo callbacks refresh UndoEnable and RedoEnable from the undo history
 * counts after the base class has handled the change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages.FMP;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpBlackLevelPanelViewModel : BasePageViewModel
    {
        #region Const Member

        /// <summary>
        /// Keys passed to LanguageUtils to fetch the localized menu captions.
        /// </summary>
        private const string O_FMP_AddPoint = "O_FMP_AddPoint";
        private const string O_FMP_DeletePoint = "O_FMP_DeletePoint";
        private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";
        private const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";

        private const string GL_Reset = "GL_Reset";
        private const string GL_FlipVertical = "GL_FlipVertical";
        private const string GL_FlipHorizontal = "GL_FlipHorizontal";

        #endregion       

        #region Property

        /// <summary>
        /// Colour components of the solid polygon and the brightness polygon, all reset to 0 by
        /// clearData.
        /// </summary>
        [ObservableProperty]
        private int _polygonSolidRed;

        [ObservableProperty]
        private int _polygonSolidGreen;

        [ObservableProperty]
        private int _polygonSolidBlue;

        [ObservableProperty]
        private int _brightnessPolygonRed;

        [ObservableProperty]
        private int _brightnessPolygonGreen;

        [ObservableProperty]
        private int _brightnessPolygonBlue;

        [ObservableProperty]
        private int _flipAngle;

        [ObservableProperty]
        private double _flipCenterX;

        [ObservableProperty]
        private double _flipCenterY;

        /// <summary>
        /// Bound enable flags for undo and redo, kept in step with UndoUtils counts by the two undo
        /// overrides.
        /// </summary>
        [ObservableProperty]
        private bool _undoEnable;

        [ObservableProperty]
        private bool _redoEnable;

        /// <summary>
        /// Filled once with the localized text, but the MenuItem getters below look the text up
        /// again on every read.
        /// </summary>
        private string _menuItem_AddPoint = LanguageUtils.GetLanguageText(O_FMP_AddPoint);

        private string _menuItem_DeletePoint = LanguageUtils.GetLanguageText(O_FMP_DeletePoint);

        private string _menuItem_Enable = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);

        private string _menuItem_Disable = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);

        private string _menuItem_Reset = LanguageUtils.GetLanguageText(GL_Reset);
        private string _menuItem_FlipVertical = LanguageUtils.GetLanguageText(GL_FlipVertical);
        private string _menuItem_FlipHorizontal = LanguageUtils.GetLanguageText(GL_FlipHorizontal);

        /// <summary>
        /// Effective render scales bound by the view; they are derived values and are rewritten
        /// whenever FlipX, FlipY or Scale is set.
        /// </summary>
        [ObservableProperty]
        private double scaleX = 1.0;
        [ObservableProperty]
        private double scaleY = 1.0;
        private double flipX = 1.0;
        private double flipY = 1.0;
        /// <summary>
        /// Starting zoom, so ScaleX and ScaleY start at 1.0 and only line up with FlipX * Scale
        /// after the first set.
        /// </summary>
        private double scale = 0.25;

        public FmpBlackLevelPanelViewModel()
        {
            InitializeData();
        }

        /// <summary>
        /// InitializeData
        /// </summary>
        private void InitializeData()
        {
        }

        /// <summary>
        /// The flip factor multiplies the scale, so a FlipX of -1 with Scale 0.25 gives ScaleX
        /// -0.25, mirroring the image at the same size.
        /// </summary>
        public double FlipX
        {
            get => flipX;
            set
            {
                SetProperty(ref flipX, value);
                // Runs even when SetProperty found no change, so ScaleX is always recomputed from
                // the stored values.
                ScaleX = FlipX * Scale;
            }
        }
        public double FlipY
        {
            get => flipY;
            set
            {
                SetProperty(ref flipY, value);
                ScaleY = FlipY * Scale;
            }
        }
        /// <summary>
        /// Setting Scale raises its change notification before ScaleX and ScaleY are recomputed, so
        /// OnPropertyChanged's panel reset runs first.
        /// </summary>
        public double Scale
        {
            get => scale;
            set
            {
                // A zero scale is replaced by 0.03125, so Scale = 0 with FlipX 1 leaves ScaleX at
                // 0.03125 instead of collapsing the image.
                if (value == 0)
                {
                    value = 0.03125;
                }
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }

        /// <summary>
        /// Each MenuItem getter returns a fresh lookup, so the caption follows the current language
        /// without the setter being called.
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

            set
            {
                _menuItem_DeletePoint = value;
            }
        }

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

        #region Function

        /// <summary>
        /// OnActivated
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
        }

        /// <summary>
        /// OnDeactivated
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        /// <summary>
        /// Clears only the six colour values; flip, scale and undo state are left as they are.
        /// </summary>
        public void clearData()
        {
            PolygonSolidRed = 0;
            PolygonSolidGreen = 0;
            PolygonSolidBlue = 0;
            BrightnessPolygonRed = 0;
            BrightnessPolygonGreen = 0;
            BrightnessPolygonBlue = 0;
        }

        /// <summary>
        /// OnPropertyChanged
        /// Some property changes cannot be captured at the place where it was set.
        /// In this case, it is necessary to detect the PropertyChanged.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Reacts only to Scale; ScaleX, ScaleY and the flip properties pass through after the
            // base notification.
            if (e.PropertyName == nameof(Scale))
            {
                FmpBlackLevelPanel panel = App.GetService<FmpBlackLevelPanel>();
                // The panel service can come back null, in which case only the project manager
                // update below happens.
                if (panel != null)
                {
                    panel.ResetScale();
                }

                // Mirrors each accepted Scale, including the 0.03125 substitute for zero, into the
                // project-wide ManualAdjustScale.
                ProjectManager.GetInstance().ManualAdjustScale = Scale;

            }            
        }

        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            int outNo = base.OnUndoCallback(recipient, message);

            // Runs after the base class has applied the undo or redo, so the counts reflect the
            // new history; the base result is returned unchanged.
            UndoEnable = UndoUtils.UndoCount() > 0;
            RedoEnable = UndoUtils.RedoCount() > 0;

            return outNo;
        }

        public override int OnChangeUndoHistory()
        {
            int outNo = base.OnChangeUndoHistory();

            // Same refresh as after an undo, applied when the history itself changes so the
            // buttons match the new counts.
            UndoEnable = UndoUtils.UndoCount() > 0;
            RedoEnable = UndoUtils.RedoCount() > 0;

            return outNo;
        }

        #endregion

    }
}
