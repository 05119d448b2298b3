/*
 * Drives a panel that lays out per-camera exposure images in a grid and applies zoom and flip to
 * it. Setting Scale writes the zoom into the shared CameraUIInfo, combines it with FlipX/FlipY
 * into ScaleX/ScaleY, and derives GridX/GridY from it. GridColums and GridRows work out the layout
 * from the item count. Reading them also sets the template cell sizes, and they are raised again
 * whenever items are added or removed after Loaded. While the view model is active, a messenger
 * subscription updates one camera's image path on the UI thread.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static LorviZa.ViewModels.Contents.ProjectorContentsBlackLevelAdjustPanelViewModel;

namespace LorviZa.ViewModels.Contents
{
    public partial class ProjectorContentsBlackLevelAdjustPanelViewModel : BasePageViewModel
    {
        /// <summary>
        /// The constructor runs InitializeData so that the derived transform values match the
        /// stored scale from the start.
        /// </summary>
        public ProjectorContentsBlackLevelAdjustPanelViewModel()
        {
            InitializeData();
        }

        #region Data Source

        #region Language
        private const string O_FMP_AddPoint = "O_FMP_AddPoint";
        private const string O_FMP_DeletePoint = "O_FMP_DeletePoint";
        private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";
        private const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";
        private const string GL_Reset = "GL_Reset";
        private const string GL_FlipVertical = "GL_FlipVertical";
        private const string GL_FlipHorizontal = "GL_FlipHorizontal";

        public string MenuItem_AddPoint
        {
            get { return LanguageUtils.GetLanguageText(O_FMP_AddPoint); }
        }
        public string MenuItem_DeletePoint
        {
            get { return LanguageUtils.GetLanguageText(O_FMP_DeletePoint); }
        }
        public string MenuItem_Enable
        {
            get { return LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable); }
        }
        public string MenuItem_Disable
        {
            get { return LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable); }
        }
        public string MenuItem_Reset
        {
            get { return LanguageUtils.GetLanguageText(GL_Reset); }
        }
        public string MenuItem_FlipVertical
        {
            get { return LanguageUtils.GetLanguageText(GL_FlipVertical); }
        }
        public string MenuItem_FlipHorizontal
        {
            get { return LanguageUtils.GetLanguageText(GL_FlipHorizontal); }
        }
        #endregion
        /// <summary>
        /// This is a plain public field, so changing it raises no property notification.
        /// </summary>
        public bool isBlackLevelToImagePageBack = false;
        [ObservableProperty]
        private ObservableCollection<ExposureInfoArea> _autoAdjustCameraInfo = new ObservableCollection<ExposureInfoArea>();

        [ObservableProperty]
        private string _imagePath;

        [ObservableProperty]
        private double scaleX = 1;

        [ObservableProperty]
        private double scaleY = 1;

        [ObservableProperty]
        private string _toolbarVisible = "Visible";

        [ObservableProperty]
        private bool _hasContextMenu = true;
        private double flipX = 1;
        private double flipY = 1;
        /// <summary>
        /// This reads the scale kept in the project manager's camera UI info when the object is
        /// built, so the zoom carries over between instances.
        /// </summary>
        private double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
        /// <summary>
        /// This is the reference scale for GridX/GridY: at Scale 0.15 both are 1, and at Scale 0.3
        /// both are 0.5.
        /// </summary>
        private double DefaultScale = 0.15;

        [ObservableProperty]
        private double _gridX = 1;

        [ObservableProperty]
        private double _gridY = 1;

        [ObservableProperty]
        private double _templateItemBlackGridWidth = 1920;

        [ObservableProperty]
        private double _templateItemBlackGridHeight = 1080;

        [ObservableProperty]
        private double _templateItemImageGridWidth = 1344;

        [ObservableProperty]
        private double _templateItemImageGridHeight = 756;

        private void InitializeData()
        {
            // Assigning the property runs its setter. SetProperty sees no change and raises
            // nothing, but ScaleX, ScaleY and the grid factors are still computed from the loaded
            // value.
            Scale = scale;
            

        }
        /// <summary>
        /// The sign of FlipX becomes the sign of ScaleX. For example, FlipX -1 with Scale 0.2 gives
        /// ScaleX -0.2.
        /// </summary>
        public double FlipX
        {
            get { return flipX; }
            set
            {
                SetProperty(ref flipX, value);
                // ScaleX is recomputed on every assignment, even when SetProperty finds the value
                // unchanged.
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

        public double Scale
        {
            get { return scale; }
            set
            {
                // The shared project value is written before the local field, so other readers of
                // CameraUIInfo see the new zoom.
                ProjectManager.GetInstance().CameraUIInfo.Scale = value;
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
                // Grid factors shrink as zoom grows. For example, Scale 0.6 gives 0.15 / 0.6 =
                // 0.25 for both GridX and GridY.
                var temp = DefaultScale / Scale;
                GridY = GridX = temp;
            }
        }

        /// <summary>
        /// Reading this getter also sets the template widths. With 0 or 1 items it uses 1 column
        /// and widths 4010/4000. With 2 or more it uses 2 columns and widths 2510/2500.
        /// </summary>
        public int GridColums
        {
            get
            {
                // The count is divided as a double so odd counts keep their half, for example 3
                // items give 1.5.
                var temp_num = (double)AutoAdjustCameraInfo.Count / 2;
                int result = 0;
                if (temp_num < 1)
                {
                    result = 1;
                    TemplateItemBlackGridWidth = 4010;
                    TemplateItemImageGridWidth = 4000;
                }
                else
                {
                    result = 2;
                    TemplateItemBlackGridWidth = 2510;
                    TemplateItemImageGridWidth = 2500;
                }

                return result;
            }
        }
        /// <summary>
        /// The row count rounds up half the item count. For example, 5 items give 2.5, which
        /// becomes 3 rows. Both 0 and 1 items give a single row, with heights 4010/4000.
        /// </summary>
        public int GridRows
        {
            get
            {
                var temp_num = (double)AutoAdjustCameraInfo.Count / 2;
                int result = 0;
                if (temp_num < 1)
                {
                    result = 1;
                    TemplateItemBlackGridHeight = 4010;
                    TemplateItemImageGridHeight = 4000;
                }
                else
                {
                    result = (int)Math.Ceiling(temp_num);
                    TemplateItemBlackGridHeight = 2510;
                    TemplateItemImageGridHeight = 2500;
                }

                return result;
            }
        }

        /// <summary>
        /// This flag decides whether a newly assigned collection gets the change handler in
        /// OnPropertyChanged.
        /// </summary>
        private bool isPanelLoaded;

        [RelayCommand]
        public void Loaded()
        {
            isPanelLoaded = true;
            // Collection changes made before this point do not re-raise the grid properties.
            AutoAdjustCameraInfo.CollectionChanged += AutoAdjustCameraInfo_CollectionChanged;
        }

        #region 接收Master传来的信息
        /// <summary>
        /// The handler may run off the UI thread, so Invoke updates the item synchronously on the
        /// dispatcher. If no item has the given CameraID, nothing changes. The path is built as
        /// workspace\ContentAreaID\testK\Cam###\Exposure_image.jpg, with the layout index padded to
        /// three digits, for example 7 becomes Cam007.
        /// </summary>
        private void RefreshExposureImage(string cameraId)
        {

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var target = AutoAdjustCameraInfo.FirstOrDefault(item => item.CameraID.Equals(cameraId));
                if (target != null)
                {
                    var workpath = ProjectManager.GetInstance().GetWorkspace();

                    var path_jpg = workpath + "\\" + target.ContentAreaID;
                    path_jpg += string.Format(@"\testK\Cam{0}", target.CameraLayoutIndex.ToString("000"));
                    target.ResultImagePath = path_jpg + @"\Exposure_image.jpg";
                }
            }));
        }

        #endregion
        protected override void OnActivated()
        {
            base.OnActivated();

            // The registration is keyed by the token and the message payload is the camera id
            // passed on to RefreshExposureImage.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshExposureImage, (o, m) =>
            {
                RefreshExposureImage(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshExposureImage);
        }

        /// <summary>
        /// Only Add and Remove refresh the layout. Replace, Move and Reset, which Clear raises,
        /// leave the grid values as they were.
        /// </summary>
        private void AutoAdjustCameraInfo_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    // Raising these makes bindings read the getters again, which also resets the
                    // template cell sizes.
                    OnPropertyChanged(nameof(GridColums));
                    OnPropertyChanged(nameof(GridRows));
                    break;
                default:
                    break;
            }
        }

        #endregion


        [RelayCommand]
        public void UnLoaded()
        {
            // This undoes both subscriptions. Clearing the flag stops later collection
            // replacements from being hooked.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshExposureImage);
            AutoAdjustCameraInfo.CollectionChanged -= AutoAdjustCameraInfo_CollectionChanged;
            isPanelLoaded = false;
        }

        /// <summary>
        /// The handler is detached from the old collection before the property is replaced, so its
        /// later changes no longer reach this panel.
        /// </summary>
        protected override void OnPropertyChanging(PropertyChangingEventArgs e)
        {
            base.OnPropertyChanging(e);

            if (e.PropertyName == nameof(AutoAdjustCameraInfo) && AutoAdjustCameraInfo != null)
            {
                AutoAdjustCameraInfo.CollectionChanged -= AutoAdjustCameraInfo_CollectionChanged;
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(AutoAdjustCameraInfo))
            {
                // A new collection is hooked only after Loaded, since Loaded itself subscribes the
                // current instance.
                if (isPanelLoaded && AutoAdjustCameraInfo != null)
                {
                    AutoAdjustCameraInfo.CollectionChanged += AutoAdjustCameraInfo_CollectionChanged;
                }
                // These calls re-enter this override with other property names, so they do not
                // loop. They update the layout for the new collection's count.
                OnPropertyChanged(nameof(GridColums));
                OnPropertyChanged(nameof(GridRows));
            }
        }
    }
}
