/*
 * View model for a panel that shows one result image per camera of a content area in a grid, with
 * zoom and flip controls. The Loaded command clears the camera list, subscribes to its changes,
 * then fills it from master data. Each add makes the view re-read GridColums and GridRows, whose
 * getters also resize the template cells. While activated, it listens for a refresh message
 * carrying a camera ID and rebuilds that camera's image path on the UI thread. Scale is written
 * back to the project's camera UI info and combined with the flip factors into ScaleX and ScaleY.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// ProjectorContentsFreeShapeAdjustPanel.xaml の ViewModelです。
    /// </summary>
    public partial class ProjectorContentsFreeShapeAdjustPanelViewModel : BasePageViewModel
    {
        #region Properties

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanvasWidth))]
        [NotifyPropertyChangedFor(nameof(BorderWidth))]
        private double _imageWidth;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanvasHeight))]
        [NotifyPropertyChangedFor(nameof(BorderHeight))]
        private double _imageHeight;
        /// <summary>
        /// These derived sizes have no backing field; the NotifyPropertyChangedFor attributes on
        /// the image size fields make the view re-read them.
        /// </summary>
        public double CanvasWidth => ImageWidth + 100.0;
        public double CanvasHeight => ImageHeight + 100.0;
        public double BorderWidth => ImageWidth + 2.0;
        public double BorderHeight => ImageHeight + 2.0;
        [ObservableProperty]
        private ObservableCollection<ExposureInfoArea> _autoAdjustCameraInfo = new ObservableCollection<ExposureInfoArea>();
        /// <summary>
        /// ScaleX and ScaleY start at the stored scale, which matches the initial flip factors of
        /// 1.0.
        /// </summary>
        [ObservableProperty]
        private double scaleX = ProjectManager.GetInstance().CameraUIInfo.Scale;
        [ObservableProperty]
        private double scaleY = ProjectManager.GetInstance().CameraUIInfo.Scale;

        [ObservableProperty]
        private string _imagePath;

        [ObservableProperty]
        private string _toolbarVisible = Visibility.Visible.ToString();

        [ObservableProperty]
        private bool _hasContextMenu = true;

        /// <summary>
        /// Multiplied with Scale into ScaleX, so the sign of this factor decides whether the
        /// horizontal axis is mirrored.
        /// </summary>
        double flipX = 1.0;
        public double FlipX
        {
            get => flipX;
            set
            {
                SetProperty(ref flipX, value);
                // ScaleX is recomputed even when SetProperty saw no change.
                ScaleX = FlipX * Scale;
            }
        }
        double flipY = 1.0;
        public double FlipY
        {
            get => flipY;
            set
            {
                SetProperty(ref flipY, value);
                ScaleY = FlipY * Scale;
            }
        }

        double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;
        double DefaultScale = 0.15;
        public double Scale
        {
            get => scale;
            set
            {
                // Written to the shared camera UI info before the local field, so a later instance
                // of this view model, whose field initializers read it, starts at this zoom.
                ProjectManager.GetInstance().CameraUIInfo.Scale = value;
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;


                // Grid spacing is the inverse of the zoom relative to 0.15: at Scale 0.15 the grid
                // is 1.0, at 0.3 it is 0.5.
                double gridScale = DefaultScale / Scale;
                // include better gridline to easier understand resoluiton
                GridY = GridX = gridScale;
            }
        }

        [ObservableProperty]
        private double _gridX = 1.0;
        [ObservableProperty]
        private double _gridY = 1.0;

        /// <summary>
        /// These defaults are replaced once the GridColums and GridRows getters run.
        /// </summary>
        [ObservableProperty]
        private double _templateItemBlackGridWidth = 1920.0;
        [ObservableProperty]
        private double _templateItemBlackGridHeight = 1080.0;
        [ObservableProperty]
        private double _templateItemImageGridWidth = 1344.0;
        [ObservableProperty]
        private double _templateItemImageGridHeight = 756.0;

        /// <summary>
        /// Changed when auto adjust camera collection changed
        /// </summary>
        public int GridColums
        {
            // Reading this sets the cell widths as a side effect. Zero or one camera gives
            // Count/2.0 below 1, so one column with 4000-wide images. Three cameras give 1.5, so
            // two columns with 2500-wide images.
            get
            {
                double col = 0;
                int gridColums = 0;

                col = AutoAdjustCameraInfo.Count / 2.0;
                if (col < 1)
                {
                    gridColums = 1;
                    TemplateItemBlackGridWidth = 4010.0;
                    TemplateItemImageGridWidth = 4000.0;
                }
                else
                {
                    gridColums = 2;
                    TemplateItemBlackGridWidth = 2510.0;
                    TemplateItemImageGridWidth = 2500.0;
                }
                return gridColums;
            }
        }
        /// <summary>
        /// Changed when auto adjust camera collection changed
        /// </summary>
        public int GridRows
        {
            // Rows are Count/2.0 rounded up, so five cameras give 2.5 and three rows of 2500-high
            // cells. Fewer than two cameras give one 4000-high row, which pairs with GridColums to
            // make a single square cell.
            get
            {
                double row = 0;
                int gridRows = 0;
                row = AutoAdjustCameraInfo.Count / 2.0;
                if (row < 1)
                {
                    gridRows = 1;
                    TemplateItemBlackGridHeight = 4010.0;
                    TemplateItemImageGridHeight = 4000.0;
                }
                else
                {
                    gridRows = (int)Math.Ceiling(row);
                    TemplateItemBlackGridHeight = 2510.0;
                    TemplateItemImageGridHeight = 2500.0;
                }
                return gridRows;
            }
        }
        #endregion Properties

        public ProjectorContentsFreeShapeAdjustPanelViewModel()
        {
            InitializeData();
        }

        private void InitializeData()
        {
        }

        [RelayCommand]
        public void Loaded()
        {
            // The list is cleared before subscribing. The Reset that Clear raises is ignored by
            // the handler anyway, while each Add made by RefreshCameraInfo refreshes the grid
            // size.
            AutoAdjustCameraInfo.Clear();
            AutoAdjustCameraInfo.CollectionChanged += AutoAdjustCameraInfo_CollectionChanged;
            RefreshCameraInfo();
        }
        
        /// <summary>
        /// Refresh exposure image
        /// </summary>
        /// <param name="cameraId"></param>
        private void RefreshExposureImage(string cameraId)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The camera is matched by ID; if none matches, nothing changes.
                var cameraInfo = AutoAdjustCameraInfo.FirstOrDefault((item) => item.CameraID.Equals(cameraId));
                if (cameraInfo != null)
                {
                    // Rebuilds the same path form as RefreshCameraInfo, using the stored layout
                    // index padded to three digits, so index 2 gives Cam002.
                    var focusFolderName = string.Format(@"\testK\Cam{0}",cameraInfo.CameraLayoutIndex.ToString("000"));
                    var prepath = ProjectManager.GetInstance().GetWorkspace() + "\\" + cameraInfo.ContentAreaID + focusFolderName;
                    cameraInfo.ResultImagePath = prepath + "\\cursor_adjust.png";
                }
            });
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            // The handler is keyed by the RefreshExposureImage token and receives the camera ID as
            // the message string.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshExposureImage, (o, m) => RefreshExposureImage(m));
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshExposureImage);
        }

        /// <summary>
        /// Only Add and Remove resize the grid; Reset, Replace and Move are ignored.
        /// </summary>
        private void AutoAdjustCameraInfo_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    OnPropertyChanged(nameof(GridColums));
                    OnPropertyChanged(nameof(GridRows));
                    break;
                default: break;
            }
        }

        [RelayCommand]
        public void UnLoaded()
        {
            // Unsubscribes both the message and the collection handler that Loaded attached.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshExposureImage);
            AutoAdjustCameraInfo.CollectionChanged -= AutoAdjustCameraInfo_CollectionChanged;
        }
        /// <summary>
        /// Assigning a whole new collection through the generated setter raises a change for
        /// AutoAdjustCameraInfo; this forwards it to the grid size properties.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.PropertyName == nameof(AutoAdjustCameraInfo))
            {
                OnPropertyChanged(nameof(GridColums));
                OnPropertyChanged(nameof(GridRows));
            }
        }

        /// <summary>
        /// Refresh camera information
        /// </summary>
        private void RefreshCameraInfo()
        {
            // If ObjectId does not resolve to a content area, the list stays empty and the grid
            // stays at one cell.
            if (MasterDataManager.Default.GetObject(ObjectId) is ContentsOutlineObject contentArea)
            {
                var workspace = ProjectManager.GetInstance().GetWorkspace() + "\\" + contentArea.ObjId;

                // The index advances for every layout entry, even ones whose camera is not found,
                // so folder numbers follow layout position: if the second entry is missing, the
                // third still gets Cam003 and layout index 3.
                int rowIndex = 0;
                foreach (var camera in contentArea.CamLayoutInfo.CamLayoutList)
                {
                    if (MasterDataManager.Default.GetObject(camera.CameraID) is CameraObject cameraInstance)
                    {
                        var focusFolderName = string.Format(@"\testK\Cam{0}", (rowIndex + 1).ToString("000"));
                        var resultImagePath = workspace + focusFolderName + "\\cursor_adjust.png";
                        AutoAdjustCameraInfo.Add(new ExposureInfoArea()
                        {
                            CameraID = camera.CameraID,
                            CameraName = cameraInstance.ObjName,
                            ResultImagePath = resultImagePath,
                            IsFlip = cameraInstance.SettingInfo.IsFlip,
                            RotationAngle = cameraInstance.SettingInfo.RotationAngle,
                            ContentAreaID = contentArea.ObjId,
                            CameraLayoutIndex = rowIndex + 1
                        });
                    }
                    rowIndex++;
                }
            }
        }
    }
}
