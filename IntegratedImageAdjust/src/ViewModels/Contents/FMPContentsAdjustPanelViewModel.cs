/*
 * Backs a panel that shows an image with adjustable zoom, mirror flags and grid spacing, plus a
 * template area whose size depends on how many exposure info areas are listed. The Scale setter
 * writes the zoom back to the shared ProjectManager camera UI info and derives ScaleX, ScaleY and
 * the grid spacing from it, so all four stay consistent. Loaded must run before collection changes
 * are tracked, and UnLoaded detaches that tracking again. UpdateOrientation can be called from any
 * thread and moves its assignment onto the UI dispatcher.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using log4net;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace LorviZa.ViewModels.Contents
{
    public partial class FMPContentsAdjustPanelViewModel : ObservableObject
    {
        // メッセージ
        private const String O_FMP_AddPoint = "O_FMP_AddPoint";                                                 // 点を増やす
        private const String O_FMP_DeletePoint = "O_FMP_DeletePoint";                                              // 点を減らす
        private const String O_FMP_CM_BC_Enable = "O_FMP_CM_BC_Enable";                                               // 歪みを有効化する
        private const String O_FMP_CM_BC_Disable = "O_FMP_CM_BC_Disable";                                              // 歪みを無効化する
        private const String GL_Reset = "GL_Reset";
        private const String GL_FlipVertical = "GL_FlipVertical";
        private const String GL_FlipHorizontal = "GL_FlipHorizontal";

        /// <summary>
        /// Each menu text is looked up by its key on every read, so the returned text follows
        /// whatever LanguageUtils returns at that moment.
        /// </summary>
        public String MenuItem_AddPoint => LanguageUtils.GetLanguageText(O_FMP_AddPoint);
        public String MenuItem_DeletePoint => LanguageUtils.GetLanguageText(O_FMP_DeletePoint);
        public String MenuItem_Enable => LanguageUtils.GetLanguageText(O_FMP_CM_BC_Enable);
        public String MenuItem_Disable => LanguageUtils.GetLanguageText(O_FMP_CM_BC_Disable);
        public String MenuItem_Reset => LanguageUtils.GetLanguageText(GL_Reset);
        public String MenuItem_FlipVertical => LanguageUtils.GetLanguageText(GL_FlipVertical);
        public String MenuItem_FlipHorizontal => LanguageUtils.GetLanguageText(GL_FlipHorizontal);
        /// <summary>
        /// 画像の幅
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanvasWidth))]
        [NotifyPropertyChangedFor(nameof(BorderWidth))]
        double _imageWidth;
        /// <summary>
        /// 画像の高さ
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(CanvasHeight))]
        [NotifyPropertyChangedFor(nameof(BorderHeight))]
        double _imageHeight;

        /// <summary>
        /// Canvasの幅
        /// </summary>
        public double CanvasWidth
        {
            get
            {
                // The canvas adds a 100 unit margin to the image, e.g. 800 gives 900, and the
                // change notice comes from the attributes on ImageWidth.
                return ImageWidth + 100;
            }
        }
        /// <summary>
        /// Canvasの高さ
        /// </summary>
        public double CanvasHeight
        {
            get
            {
                // Same margin as CanvasWidth, e.g. 600 gives 700, notified when ImageHeight
                // changes.
                return ImageHeight + 100;
            }
        }
        /// <summary>
        /// 枠の幅
        /// </summary>
        public double BorderWidth
        {
            get
            {
                // The border is 2 larger than the image, e.g. 800 gives 802. A change notice is
                // raised for it when ImageWidth changes.
                return ImageWidth + 2;
            }
        }
        /// <summary>
        /// 枠の高さ
        /// </summary>
        public double BorderHeight
        {
            get
            {
                // Same 2 unit border as BorderWidth, notified when ImageHeight changes.
                return ImageHeight + 2;
            }
        }
        /// <summary>
        /// 画像のパス
        /// </summary>
        [ObservableProperty]
        private String _imagePath;
        /// <summary>
        /// ガイド設定
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ExposureInfoArea> _autoAdjustCameraInfo = new ObservableCollection<ExposureInfoArea>();
        /// <summary>
        /// 画像の拡大率X
        /// It starts at the shared camera UI scale.
        /// </summary>
        [ObservableProperty]
        private double scaleX = ProjectManager.GetInstance().CameraUIInfo.Scale;
        /// <summary>
        /// 画像の拡大率Y
        /// It starts at the shared camera UI scale.
        /// </summary>
        [ObservableProperty]
        private double scaleY = ProjectManager.GetInstance().CameraUIInfo.Scale;

        [ObservableProperty]
        private String _toolbarVisible = "Visible";

        [ObservableProperty]
        private bool _hasContextMenu = true;

        /// <summary>
        /// Mirror multipliers: 1 leaves the matching ScaleX or ScaleY positive, and -1 makes it the
        /// negative of Scale.
        /// </summary>
        double flipX = 1;
        double flipY = 1;

        /// <summary>
        /// Reference zoom for the grid: the Scale setter divides it by the current zoom, e.g. Scale
        /// 0.3 gives grid 0.5.
        /// </summary>
        double DefaultScale = 0.15;

        /// <summary>
        /// グリッドX
        /// </summary>
        [ObservableProperty]
        private double _gridX = 1;
        /// <summary>
        /// グリッドY
        /// </summary>
        [ObservableProperty]
        private double _gridY = 1;

        /// <summary>
        /// Starts from the same shared value as scaleX and scaleY, so ScaleX equals FlipX times
        /// Scale from the start while both flips are 1.
        /// </summary>
        double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;

        /// <summary>
        /// テンプレートアイテムの幅
        /// </summary>
        [ObservableProperty]
        private double _templateItemBlackGridWidth = 5500;
        /// <summary>
        /// テンプレートアイテムの高さ
        /// </summary>
        [ObservableProperty]
        private double _templateItemBlackGridHeight = 3094 ;

        /// <summary>
        /// テンプレートアイテムの幅
        /// </summary>
        [ObservableProperty]
        private double _templateItemImageGridWidth = 4400;
        /// <summary>
        /// テンプレートアイテムの高さ
        /// </summary>
        [ObservableProperty]
        private double _templateItemImageGridHeight = 2164;

        /// <summary>
        /// 回転方向
        /// </summary>
        [ObservableProperty]
        private int _fMPOrientation = 1;

        public FMPContentsAdjustPanelViewModel()
        {
            InitializeData();
        }

        /// <summary>
        /// データの初期化を行う
        /// </summary>
        private void InitializeData()
        {
        }
        /// <summary>
        /// X軸の反転
        /// </summary>
        public double FlipX
        {
            get { return flipX; }
            set
            {
                // The field is stored first so that FlipX already returns the new value when
                // ScaleX is recomputed.
                SetProperty(ref flipX, value, nameof(FlipX));
                ScaleX = FlipX * Scale;
            }
        }
        /// <summary>
        /// Y軸の反転
        /// </summary>
        public double FlipY
        {
            get { return flipY; }
            set
            {
                SetProperty(ref flipY, value, nameof(FlipY));
                ScaleY = FlipY * Scale;
            }
        }
        /// <summary>
        /// スケール
        /// </summary>
        public double Scale
        {
            get { return scale; }
            set
            {
                // The shared CameraUIInfo.Scale is written before the local field, so every new
                // instance of this view model starts from the latest zoom.
                ProjectManager.GetInstance().CameraUIInfo.Scale = value;
                SetProperty(ref scale, value, nameof(Scale));
                // Both axes are recomputed here, e.g. Scale 0.5 with FlipX -1 and FlipY 1 gives
                // ScaleX -0.5 and ScaleY 0.5.
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
                // A larger zoom gives a finer grid, e.g. 0.15 / 0.6 = 0.25. With Scale 0, double
                // division gives positive infinity.
                double grid = DefaultScale / Scale;
                GridY = GridX = grid;
            }
        }

        public void UpdatePanel()
        {
            // Integer division makes this branch cover a count of 0 or 1, e.g. 1 / 2 = 0, and use
            // the 4000 square. A count of 2 or more gives 2500. The black grid is always 10 larger
            // than the image grid.
            if (AutoAdjustCameraInfo.Count / 2 < 1)
            {
                TemplateItemBlackGridWidth = 4010;
                TemplateItemImageGridWidth = 4000;
                TemplateItemBlackGridHeight = 4010 ;
                TemplateItemImageGridHeight = 4000 ;
            }
            else
            {
                TemplateItemBlackGridWidth = 2510;
                TemplateItemImageGridWidth = 2500;
                TemplateItemBlackGridHeight = 2510 ;
                TemplateItemImageGridHeight = 2500 ;
            }
        }
        #region -- MVVM --
        [RelayCommand]
        public void Loaded()
        {
            // The handler is attached to the collection instance present at load time. UpdatePanel
            // then syncs the template size with the current count.
            AutoAdjustCameraInfo.CollectionChanged += AutoAdjustCameraInfo_CollectionChanged;
            UpdatePanel();
        }

        private void AutoAdjustCameraInfo_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Only additions and removals resize the template. Reset, Replace and Move leave
                // it unchanged.
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    {
                        UpdatePanel();
                        break;
                    }
                default:
                    break;
            }
        }

        [RelayCommand]
        public void UnLoaded()
        {
            // This must pair with Loaded. Without it, each further Loaded adds another handler,
            // and UpdatePanel then runs once per handler for each change.
            AutoAdjustCameraInfo.CollectionChanged -= AutoAdjustCameraInfo_CollectionChanged;
        }
        #endregion

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call raises PropertyChanged, so bindings are still notified.
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
                case nameof(AutoAdjustCameraInfo):
                    break;
                default:
                    break;
            }
        }

        public void UpdateOrientation(List<object> msg)
        {
            // Only the first element is used. Its text must parse as an integer, otherwise
            // int.Parse throws a FormatException.
            string arrangementText = msg[0].ToString();

            if (arrangementText != null)
            {
                int arrangementMode = int.Parse(arrangementText);
                var mainWindow = Application.Current;
                // Invoke runs the assignment on the UI thread and blocks the caller until it
                // finishes, so the generated change notice for FMPOrientation is raised on that
                // thread.
                mainWindow.Dispatcher.Invoke(() => FMPOrientation = arrangementMode);
            }
        }
    }
}
