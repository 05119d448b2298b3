/*
 * View model for a floating window that adjusts masking over a simulated image. It derives canvas
 * and border sizes from the image size, and folds a flip sign and a zoom factor into the ScaleX
 * and ScaleY values. The zoom is stored in the shared camera UI settings of the ProjectManager
 * singleton. A messenger message carrying "true" or "false" shows or hides the center status and
 * raises ShowChange for listeners.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using System;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Controls;
using static LorviZa.Controller.ProjectManager;
using static System.Net.Mime.MediaTypeNames;

namespace LorviZa.ViewModels
{
    public partial class SimContentsMaskingAdjustFloatingWindowViewModel : ObservableObject
    {
        #region 多言語化表示
        /// <summary>
        /// Resource keys for the context menu texts; the public menu text fields below resolve them
        /// through LanguageUtils.
        /// </summary>
        private const string O_FMP_AddPoint = "O_FMP_AddPoint";//マスキング編集Contextメニュー：ポイント追加メニュー
        private const string O_FMP_DeletePoint = "O_FMP_DeletePoint";//マスキング編集Contextメニュー：ポイント削除メニュー
        private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";//マスキング編集Contextメニュー：遮蔽オン
        private const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";//マスキング編集Contextメニュー：遮蔽オフ
        private const string GL_Reset = "GL_Reset";//マスキング編集Contextメニュー：初期化
        private const string GL_FlipVertical = "GL_FlipVertical";//マスキング編集Contextメニュー：上下反転
        private const string GL_FlipHorizontal = "GL_FlipHorizontal";//マスキング編集Contextメニュー：左右反転
        #endregion
        #region properties
        #region private(can't)
        /// <summary>
        /// The generated ImageWidth property also raises change notices for CanvasWidth and
        /// BorderWidth, since both are computed from it.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanvasWidth))]
        [NotifyPropertyChangedFor(nameof(BorderWidth))]
        private double _imageWidth;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanvasHeight))]
        [NotifyPropertyChangedFor(nameof(BorderHeight))]
        private double _imageHeight;
        [ObservableProperty]
        private string _imagePath;
        [ObservableProperty]
        private int _flipAngle;
        [ObservableProperty]
        private double _flipCenterX;
        [ObservableProperty]
        private double _flipCenterY;
        #endregion
        #region private(can)
        [ObservableProperty]
        private System.Windows.Visibility _isShowCenterStatus = System.Windows.Visibility.Collapsed;
        [ObservableProperty]
        private double scaleX = ProjectManager.GetInstance().CameraUIInfo.Scale;
        [ObservableProperty]
        private double scaleY = ProjectManager.GetInstance().CameraUIInfo.Scale;
        [ObservableProperty]
        private string _toolbarVisible = "Visible";
        [ObservableProperty]
        private bool _isInitSizeAndPos = true;
        [ObservableProperty]
        private bool _hasContextMenu = true;
        private double flipX = 1;
        private double flipY = 1;
        private double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
        #endregion
        #region public
        /// <summary>
        /// Leaves a 100-unit margin around the image, e.g. an ImageWidth of 640 gives a CanvasWidth
        /// of 740 and a BorderWidth of 642.
        /// </summary>
        public double CanvasWidth
        {
            get { return ImageWidth + 100; }
        }
        public double CanvasHeight
        {
            get { return ImageHeight + 100; }
        }
        /// <summary>
        /// Two units wider than the image. A change notice is raised for it when ImageWidth
        /// changes.
        /// </summary>
        public double BorderWidth
        {
            get { return ImageWidth + 2; }
        }
        public double BorderHeight
        {
            get { return ImageHeight + 2; }
        }
        /// <summary>
        /// Texts are looked up once, when the instance is built.
        /// </summary>
        public string MenuItem_AddPoint = LanguageUtils.GetLanguageText(O_FMP_AddPoint);
        public string MenuItem_DeletePoint = LanguageUtils.GetLanguageText(O_FMP_DeletePoint);
        public string MenuItem_Enable = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
        public string MenuItem_Disable = LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);
        public string MenuItem_Reset = LanguageUtils.GetLanguageText(GL_Reset);
        public string MenuItem_FlipVertical = LanguageUtils.GetLanguageText(GL_FlipVertical);
        public string MenuItem_FlipHorizontal = LanguageUtils.GetLanguageText(GL_FlipHorizontal);
        /// <summary>
        /// A value of -1 mirrors the image and 1 leaves it as is; setting it recomputes ScaleX,
        /// e.g. FlipX -1 with Scale 1.5 gives ScaleX -1.5.
        /// </summary>
        public double FlipX
        {
            get { return flipX; }
            set
            {
                SetProperty(ref flipX, value);
                ScaleX = FlipX * Scale;
            }
        }
        public double FlipY
        {
            get { return flipY; }
            set
            {
                SetProperty(ref flipY, value);
                ScaleY = FlipY * Scale;
            }
        }
        /// <summary>
        /// Writes the zoom to the shared camera settings before storing it here, then recomputes
        /// both axes so the flip signs are kept.
        /// </summary>
        public double Scale
        {
            get { return scale; }
            set
            {
                ProjectManager.GetInstance().CameraUIInfo.Scale = value;
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
            }
        }

        #endregion
        #endregion
        #region ctor && init
        public SimContentsMaskingAdjustFloatingWindowViewModel()
        {
            //データ初期化
            InitializeData();

            // Only messages sent with this token reach the handler; the weak messenger does not
            // keep this view model alive.
            WeakReferenceMessenger.Default.Register<string, string>(
              this, MessageToken.SimContentsMaskingAdjustFloatingWinShow, (o, m) =>
              {
                  setVisibility(m);
              });

        }

        private void InitializeData()
        {

        }
        #endregion
        #region Methods
        /// <summary>
        /// Boolean.Parse accepts "true" or "false" in any case; other text throws FormatException
        /// and null throws ArgumentNullException.
        /// </summary>
        private void setVisibility(string message)
        {
            if (Boolean.Parse(message))
            {
                IsShowCenterStatus = System.Windows.Visibility.Visible;
            }
            else
            {
                IsShowCenterStatus = System.Windows.Visibility.Collapsed;
            }
            // Listeners get the visibility that was just stored.
            OnShowChange(IsShowCenterStatus);
        }
        public event EventHandler<Visibility> ShowChange;

        /// <summary>
        /// The null-conditional call means nothing happens when no handler is attached.
        /// </summary>
        protected virtual void OnShowChange(Visibility visibility)
        {
            ShowChange?.Invoke(this, visibility);
        }
        #endregion
    }
}
