/*
 * Backs a panel that shows per-camera exposure result images on a canvas that can be scaled and
 * flipped. It holds a collection of ExposureInfoArea items. Once Loaded runs, each add or remove
 * re-raises GridColums and GridRows, and their getters choose the layout and also resize the
 * template cells as a side effect. Scale writes through to the shared CameraUIInfo and recomputes
 * the signed ScaleX and ScaleY. While activated, a messenger handler for the RefreshExposureImage
 * token points the matching camera's item at its result image on the UI thread.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.Runtime;
using System.Windows;
using System.Windows.Threading;

namespace LorviZa.ViewModels.Contents
{
    public partial class ProjectorContentsAdjustPanelViewModel : BasePageViewModel
    {
        /// <summary>
        /// Each getter looks up its key at read time, so a binding gets the text for whatever
        /// language LanguageUtils resolves at that moment.
        /// </summary>
        public string MenuItem_AddPoint { get { return LanguageUtils.GetLanguageText(O_FMP_AddPoint); } }
        public string MenuItem_DeletePoint { get { return LanguageUtils.GetLanguageText(O_FMP_DeletePoint); } }
        public string MenuItem_Enable { get { return LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable); } }
        public string MenuItem_Disable { get { return LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable); } }
        public string MenuItem_Reset { get { return LanguageUtils.GetLanguageText(GL_Reset); } }
        public string MenuItem_FlipVertical { get { return LanguageUtils.GetLanguageText(GL_FlipVertical); } }
        public string MenuItem_FlipHorizontal { get { return LanguageUtils.GetLanguageText(GL_FlipHorizontal); } }

        private const string O_FMP_AddPoint = "O_FMP_AddPoint";
        private const string O_FMP_DeletePoint = "O_FMP_DeletePoint";
        private const string O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";
        private const string O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";
        private const string GL_Reset = "GL_Reset";
        private const string GL_FlipVertical = "GL_FlipVertical";
        private const string GL_FlipHorizontal = "GL_FlipHorizontal";

        /// <summary>
        /// Changes also notify the properties derived from the width, so the canvas and border
        /// resize with the image.
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor("CanvasWidth")]
        [NotifyPropertyChangedFor(nameof(BorderWidth))]
        private double _imageWidth = 0;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanvasHeight))]
        [NotifyPropertyChangedFor(nameof(BorderHeight))]
        private double _imageHeight = 0;

        [ObservableProperty]
        private string _imagePath;

        /// <summary>
        /// The canvas adds a 100 margin to the image, so a 1920 wide image gives a 2020 wide
        /// canvas.
        /// </summary>
        public double CanvasWidth => ImageWidth + 100;

        public double CanvasHeight => ImageHeight + 100;

        /// <summary>
        /// The border adds 2 to the image size, so a 1920 wide image gives 1922.
        /// </summary>
        public double BorderWidth =>  ImageWidth + 2;

        public double BorderHeight => ImageHeight + 2;

        [ObservableProperty]
        private ObservableCollection<ExposureInfoArea> _autoAdjustCameraInfo = new ObservableCollection<ExposureInfoArea>();

        /// <summary>
        /// Read from the shared CameraUIInfo when the instance is built; flips start at 1, so
        /// ScaleX and ScaleY equal Scale until changed.
        /// </summary>
        [ObservableProperty]
        private double scaleX=ProjectManager.GetInstance().CameraUIInfo.Scale;

        [ObservableProperty]
        private double scaleY=ProjectManager.GetInstance().CameraUIInfo.Scale;

        [ObservableProperty]
        private string _toolbarVisible = "Visible";

        [ObservableProperty]
        private bool _hasContextMenu = true;

        /// <summary>
        /// Multipliers that the flip setters and Scale combine with Scale to produce ScaleX and
        /// ScaleY.
        /// </summary>
        private double flipX=1;

        private double flipY=1;

        private double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;

        /// <summary>
        /// Reference scale: GridX and GridY are this value divided by Scale.
        /// </summary>
        private double DefaultScale = 0.15;

        [ObservableProperty]
        private double _gridX=1;

        [ObservableProperty]
        private double _gridY=1;

        /// <summary>
        /// Defaults only; the GridColums and GridRows getters overwrite these template cell sizes
        /// whenever they are read.
        /// </summary>
        [ObservableProperty]
        private double _templateItemBlackGridWidth = 1920.0;

        [ObservableProperty]
        private double _templateItemBlackGridHeight = 1080.0;

        [ObservableProperty]
        private double _templateItemImageGridWidth = 1344.0;

        [ObservableProperty]
        private double _templateItemImageGridHeight = 756.0;

        public ProjectorContentsAdjustPanelViewModel()
        {
            InitializeData();
        }

        private void InitializeData()
        {

        }

        public double FlipX
        {
            get => flipX;
            set
            {
                // The field is stored first, so the product below uses the new flip value.
                SetProperty(ref flipX, value);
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

        public double Scale
        {
            get => scale;
            set
            {
                // The shared CameraUIInfo is updated before the local field, so other readers of
                // the project see the new scale.
                ProjectManager.GetInstance().CameraUIInfo.Scale = value;
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;

                // For example, Scale 0.3 gives GridX = GridY = 0.15 / 0.3 = 0.5, and Scale 0.15
                // gives 1.
                GridY = GridX = DefaultScale / Scale;
            }
        }

        /// <summary>
        /// Reading this has side effects: it also sets the template widths. With 0 or 1 items,
        /// count / 2.0 is below 1, so there is one 4010/4000 wide column; with 2 or more items
        /// there are two 2510/2500 wide columns.
        /// </summary>
        public int GridColums
        {
            get
            {
                int nCol = 0;
                var ColDetection= AutoAdjustCameraInfo.Count / 2.0;
                if (ColDetection < 1)
                {
                    nCol = 1;
                    TemplateItemBlackGridWidth = 4010.0;
                    TemplateItemImageGridWidth = 4000.0;
                }
                else
                {
                    nCol = 2;
                    TemplateItemBlackGridWidth = 2510.0;
                    TemplateItemImageGridWidth = 2500.0;
                }

                return nCol;
            }
        }

        /// <summary>
        /// With 0 or 1 items there is one 4010/4000 tall row. Otherwise the row count is the
        /// ceiling of count / 2, so 5 items give 2.5, which rounds up to 3 rows of 2510/2500.
        /// </summary>
        public int GridRows
        {
            get
            {
                double RowDetection = AutoAdjustCameraInfo.Count / 2.0;
                int nRow = 0;
                if (RowDetection < 1)
                {
                    nRow = 1;
                    TemplateItemBlackGridHeight = 4010.0;
                    TemplateItemImageGridHeight = 4000.0;
                }
                else
                {
                    nRow = (int)Math.Ceiling(RowDetection);
                    TemplateItemBlackGridHeight = 2510.0; 
                    TemplateItemImageGridHeight = 2500.0;
                }

                return nRow;
            }
        }

        /// <summary>
        /// Set by Loaded and cleared by UnLoaded; the collection-replacement hooks move the change
        /// handler only while this is true.
        /// </summary>
        private bool _isLoaded;

        [RelayCommand]
        public void Loaded()
        {
            AutoAdjustCameraInfo.CollectionChanged += AutoAdjustCameraInfo_CollectionChanged;
            _isLoaded = true;
        }

        /// <summary>
        /// Runs on the application dispatcher because the items are bound to the view. Items are
        /// matched by CameraID and only the first match is used; with no match nothing changes. The
        /// camera layout index is padded to three digits, so index 7 gives
        /// ...\testK\Cam007\Exposure_image.jpg under the workspace and content area folder.
        /// </summary>
        private void RefreshExposureImage(string cameraId)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                var exposureItem = AutoAdjustCameraInfo.FirstOrDefault(item => item.CameraID.Equals(cameraId));
                if (exposureItem != null)
                {
                    string exposureParentAdjustResultPath = ProjectManager.GetInstance().GetWorkspace() + "\\" + exposureItem.ContentAreaID;
                    string exposureAdjustResultPath = exposureParentAdjustResultPath + $"\\testK\\Cam{exposureItem.CameraLayoutIndex.ToString("000")}";
                    exposureItem.ResultImagePath = exposureAdjustResultPath + "\\Exposure_image.jpg";
                }
            }));
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            // The message payload is the camera ID that is handed to RefreshExposureImage.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshExposureImage,  (o, m) =>
            {
                RefreshExposureImage(m);
            });
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshExposureImage);
        }
        private void AutoAdjustCameraInfo_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove refresh the grid. Replace, Move and Reset, which includes Clear,
            // leave GridColums and GridRows unnotified.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    {
                        OnPropertyChanged("GridColums");
                        OnPropertyChanged("GridRows");
                    }
                    break;
                default:
                    break;
            }
        }

        [RelayCommand]
        public void UnLoaded()
        {
            // This unregisters the message as well, so exposure refreshes also stop when the panel
            // unloads, not only when it is deactivated.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshExposureImage);
            AutoAdjustCameraInfo.CollectionChanged -= AutoAdjustCameraInfo_CollectionChanged;
            _isLoaded = false;
        }

        partial void OnAutoAdjustCameraInfoChanging(ObservableCollection<ExposureInfoArea> value)
        {
            // Runs before the field is assigned, so _autoAdjustCameraInfo is still the outgoing
            // collection and the handler is detached from it.
            if (_isLoaded && _autoAdjustCameraInfo != null)
            {
                _autoAdjustCameraInfo.CollectionChanged -= AutoAdjustCameraInfo_CollectionChanged;
            }
        }

        partial void OnAutoAdjustCameraInfoChanged(ObservableCollection<ExposureInfoArea> value)
        {
            if (_isLoaded && value != null)
            {
                // Attaches the handler to the incoming collection so Add and Remove on it keep
                // driving the grid.
                value.CollectionChanged += AutoAdjustCameraInfo_CollectionChanged;
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Replacing the whole collection changes the item count without any collection event,
            // so both grid properties are re-raised here.
            if (e.PropertyName == nameof(AutoAdjustCameraInfo))
            {
                OnPropertyChanged("GridColums");
                OnPropertyChanged("GridRows");
            }
        }
    }
}
