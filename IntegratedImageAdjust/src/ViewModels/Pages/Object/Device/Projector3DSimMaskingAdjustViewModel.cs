/*
 * Drives a page that edits a projector's mask shapes and saves them into three history slots held
 * in the projector's AdjustInfo. UpdateShowData loads the projector object, makes sure all three
 * slots exist through OnLoad, caches each slot's first MaskAdjustData in _data, and copies the
 * selected slot's entries into the bindable MaskList. To export, UpdateMaskAdjustData copies
 * MaskList back into m_maskAdjustData. CanvasToBitmap then redraws the panel's shapes off screen,
 * writes their geometry back into the matching entries and returns a bitmap, which is saved as
 * manual_Mask_{slot}.png. OnPropertyChanged reacts to SaveInIndex: it switches masking on or off,
 * backs up the slot's PNG and loads that backup as a default image. The _isInitial flag keeps
 * these side effects from firing while data is being loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Controls;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages.Object.Device;
using Point = System.Windows.Point;
using Polygon = System.Windows.Shapes.Polygon;
using Ellipse = System.Windows.Shapes.Ellipse;
using Image = System.Windows.Controls.Image;
using Stretch = System.Windows.Media.Stretch;
using Color = System.Windows.Media.Color;
using Size = System.Windows.Size;
using Rectangle = System.Drawing.Rectangle;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using IIAController.Controller;


namespace LorviZa.ViewModels.Pages.Object.Device
{
    public partial class Projector3DSimMaskingAdjustViewModel : BasePageViewModel
    {

        /// <summary>
        /// Language resource keys. LanguageUtils.GetLanguageText turns them into the localized
        /// labels that MaskModel.Name builds its display text from.
        /// </summary>
        private const string GL_Custom = "GL_Custom";
        private const string GL_Image = "GL_Image";
        private const string GL_Line = "GL_Line";
        private const string GL_Default = "GL_Default";
        #region propaty member
        public partial class MaskModel : ObservableObject
        {
            /// <summary>
            /// One bindable row of the mask list. Its nine fields match MaskDataModel one to one,
            /// and UpdateShowData and UpdateMaskAdjustData copy them field by field in each
            /// direction; ObservableProperty generates the public ZIndex, CountIndex and other
            /// properties.
            /// </summary>
            [ObservableProperty] private int zIndex;
            [ObservableProperty] private int countIndex;
            [ObservableProperty] private bool isEnable;
            [ObservableProperty] private bool isInvert;
            [ObservableProperty] private bool isGradation;
            [ObservableProperty] private double gradationValue = 1.0;
            [ObservableProperty] private string guid = string.Empty;
            [ObservableProperty] private string filepath =string.Empty;
            /// <summary>
            /// Type picks the label used in Name: 0 is the line, 1 a custom polygon, 2 a custom
            /// ellipse, 3 an image, and any other value (OnPropertyChanged uses 4 for the Default
            /// entry) gets the default label.
            /// </summary>
            [ObservableProperty] private int type;
            
            private string ListItem_Custom => LanguageUtils.GetLanguageText(GL_Custom);
            private string ListItem_Image => LanguageUtils.GetLanguageText(GL_Image);
            private string ListItem_Line => LanguageUtils.GetLanguageText(GL_Line);
            private string ListItem_Default => LanguageUtils.GetLanguageText(GL_Default);
            /// <summary>
            /// Computed on every read from Type and CountIndex; for example Type 2 with CountIndex
            /// 3 gives the custom label followed by "3(Ellipse)". Name has no backing field, so
            /// changing Type or CountIndex raises no change notification for it.
            /// </summary>
            public string Name
            {
                get
                {
                    if (Type == 0) return ListItem_Line;
                    if (Type == 1) return ListItem_Custom + CountIndex.ToString() + "(Polygon)";
                    if (Type == 2) return ListItem_Custom + CountIndex.ToString()+ "(Ellipse)" ;
                    if (Type == 3) return ListItem_Image + CountIndex.ToString();
                    return ListItem_Default;
                }
            }
        }
        
        /// <summary>
        /// Starts as "Line", the Guid of the entry InitializeData seeds; OnPropertyChanged looks up
        /// the selected MaskList entry by this value.
        /// </summary>
        [ObservableProperty] private string selectedGuid = "Line";

        /// <summary>
        /// Mirrors MaskSetting.Enable of the loaded data; SetMaskEnable sends it to the controller
        /// as 1 or 0.
        /// </summary>
        [ObservableProperty] private bool isAllEnable = true;
        [ObservableProperty] private bool isProjectingChecked = true;
        /// <summary>
        /// Loaded from MaskSetting.LineWidth; SendLineWidth only accepts values from 1 to 10.
        /// </summary>
        [ObservableProperty] private int lineWidth = 3;

        public int FmpOutputResolutionWidth { get; private set; }
        public int FmpOutputResolutionHeight { get; private set; }

        /// <summary>
        /// Save time text of the currently selected history slot, read in UpdateShowData.
        /// </summary>
        [ObservableProperty] private string _savedTime = "";

        /// <summary>
        /// Zero means masking is off; 1 to 3 stand for history slot 0 to 2 shifted by one. With
        /// MaskSaveInIndex 2 and masking enabled, UpdateShowData sets this to 3.
        /// </summary>
        [ObservableProperty]
        private int _saveInIndex;

        [ObservableProperty]
        private Visibility _saveInVisibility;

        [ObservableProperty]
        private Visibility _isMarkerShow = Visibility.Collapsed;

        [ObservableProperty]
        private Visibility _isLineWidthShow = Visibility.Collapsed;

        /// <summary>
        /// UI copy of the mask entries; UpdateMaskAdjustData rebuilds m_maskAdjustData.MaskList
        /// from it in the same order.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<MaskModel> maskList = new ObservableCollection<MaskModel>();
        [ObservableProperty]
        private int maskListCount;

        private double m_borderThickness = 2.0;
        /// <summary>
        /// Used only as the Stroke of polygon clones in CanvasToBitmap, whose StrokeThickness is 0.
        /// </summary>
        private SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(3, 165, 217));

        /// <summary>
        /// Resolved from the application's service container when the view model is created;
        /// OnPropertyChanged drives it through SetMaskEnable, SetMaskSelected,
        /// SetProjectorGeoSaveIn and AddDefaultImage, always through null-conditional calls.
        /// </summary>
        private Projector3DSimMaskingAdjustPanel maskingAdjustPanel = IntegratedImageAdjust.App.GetService<Projector3DSimMaskingAdjustPanel>();
        /// <summary>
        /// Data of the current save-in slot. It starts as a fresh instance and is replaced by the
        /// first AdjustDataList entry of the selected slot in UpdateShowData and at the end of a
        /// SaveInIndex change; the export methods and CanvasToBitmap write into it.
        /// </summary>
        private MaskAdjustData m_maskAdjustData = new MaskAdjustData();
        /// <summary>
        /// First entry of each of the three history slots, filled by UpdateShowData;
        /// OnPropertyChanged sets MaskSetting.Enable on all three together.
        /// </summary>
        private MaskAdjustData[] _data = new MaskAdjustData[3];

        /// <summary>
        /// Copied from the projector object's ObjName in UpdateShowData.
        /// </summary>
        public string ObjName = string.Empty;

        /// <summary>
        /// True only while UpdateShowData assigns properties, so OnPropertyChanged returns straight
        /// after raising the event instead of reacting to values that are only being loaded.
        /// </summary>
        private bool _isInitial = false;
        private ProjectorObject _projectorObject;

        #endregion

        #region constractor
        /// <summary>
        /// At construction the field initializer leaves MaskList empty, so the single default Line
        /// entry is seeded here.
        /// </summary>
        public Projector3DSimMaskingAdjustViewModel()
        {
            if (MaskList.Count == 0)
                InitializeData();
        }

        private void InitializeData()
        {
            // The seed is the Type 0 line entry with Guid "Line", the value SelectedGuid starts
            // with and the value CreateUploadMaskImageData searches for.
            MaskList = new ObservableCollection<MaskModel>
            {
                new MaskModel()
                {
                    IsEnable = true,
                    Type = 0,
                    CountIndex= 0,
                    ZIndex = 5,
                    Guid = "Line"
                }
            };
        }
        #endregion

        /// <summary>
        /// Makes sure each of the three MaskBmpHistoryList slots holds an AdjustHistory with one
        /// MaskAdjustData, so later code can index AdjustDataList[0]. Slots that already exist are
        /// skipped. The result is isSuccess, which is never changed from true, and any exception is
        /// swallowed by the catch. UpdateShowData calls this only after checking that
        /// _projectorObject is not null.
        /// </summary>
        public bool OnLoad()
        {
            var isSuccess = true;
            try
            {
                for (var i = 0; i < 3; i++)
                {
                    if (_projectorObject?.AdjustInfo.MaskBmpHistoryList[i] != null)
                        continue;

                    //FMP未设置history信息时，主动 add history info
                    _ = new AdjustHistory();
                    _projectorObject.AdjustInfo.MaskBmpHistoryList[i] = new AdjustHistory();
                  
                    var m_AdjustData = new MaskAdjustData
                    {
                        AdjustDataType = AdjustDataTypes.MaskAdjustData
                    };
                    // The new entry is tagged as MaskAdjustData so that readers which cast
                    // AdjustDataList[0] to MaskAdjustData get this type.
                    _projectorObject?.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList.Add(m_AdjustData);
                    
                }
            }
            catch (Exception)
            {
            }

            return isSuccess;
        }

        /// <summary>
        /// Loads the projector with id strObjId into this view model. Every property set below
        /// happens while _isInitial is true, so OnPropertyChanged has no side effects during
        /// loading. If the id is not found or is not a ProjectorObject, nothing is loaded and the
        /// previous values stay.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            _isInitial = true;
            _projectorObject = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as ProjectorObject;
            if (_projectorObject  != null)
            {
                ObjName = _projectorObject.ObjName;
                OnLoad();
                // SavedTime and the data below come from the slot MaskSaveInIndex, which must be
                // 0, 1 or 2 because the history list has three slots.
                SavedTime = _projectorObject.AdjustInfo.MaskBmpHistoryList[_projectorObject.AdjustInfo.MaskSaveInIndex].SavedTime;
                
                for (var i = 0; i < 3; i++)
                {
                    // Empty slots get a fresh MaskAdjustData, so none of the three _data entries
                    // is null when OnPropertyChanged sets Enable on all of them.
                    var slotDataList = _projectorObject.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList;
                    _data[i] = slotDataList.Count != 0
                        ? (MaskAdjustData)slotDataList[0]
                        : new MaskAdjustData { AdjustDataType = AdjustDataTypes.MaskAdjustData };
                }

                if (_projectorObject.AdjustInfo.MaskBmpHistoryList[_projectorObject.AdjustInfo.MaskSaveInIndex].AdjustDataList.Count != 0)
                {
                    m_maskAdjustData = (MaskAdjustData)_projectorObject.AdjustInfo.MaskBmpHistoryList[_projectorObject.AdjustInfo.MaskSaveInIndex].AdjustDataList[0];

                    // Maps the stored slot into the selector's range: MaskSaveInIndex 1 with
                    // Enable true gives 2; with Enable false it gives 0, whatever the slot.
                    SaveInIndex = m_maskAdjustData.MaskSetting.Enable ? _projectorObject.AdjustInfo.MaskSaveInIndex + 1 : 0;

                    IsAllEnable = m_maskAdjustData.MaskSetting.Enable;

                    LineWidth = m_maskAdjustData.MaskSetting.LineWidth;
                    IsProjectingChecked = m_maskAdjustData.MaskSetting.Marker;

                    // The list is replaced entirely by the stored entries. If the stored list is
                    // empty, MaskList ends up empty and the seeded Line entry is gone.
                    MaskList.Clear();
                    foreach (var mask in m_maskAdjustData.MaskList)
                    {
                        var data = new MaskModel()
                        {
                            ZIndex = mask.zIndex,
                            CountIndex = mask.countIndex,
                            Filepath = mask.filepath,
                            Guid = mask.guid,
                            IsEnable = mask.isEnable,
                            IsGradation = mask.isGradation,
                            GradationValue = mask.gradationValue,
                            IsInvert = mask.isInvert,
                            Type = mask.type
                        };
                        MaskList.Add(data);
                    }

                    MaskListCount = MaskList.Count;
                }

            }

            _isInitial = false;
        }

        public bool DownLoadDefaultImg()
        {

            return false;
        }

        /// <summary>
        /// Finds the ProjectorController for this object and sends 1 when IsAllEnable is true,
        /// otherwise 0; with no controller nothing is sent.
        /// </summary>
        public void SetMaskEnable()
        {
            var entity = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectorObject?.ObjId) as ProjectorController;
            if (entity == null) return;
            var val = (IsAllEnable) ? 1 : 0;
            entity.SetMaskingMode(val);
        }


        /// <summary>
        /// Exports the current mask as manual_Mask_{slot}.png. It syncs MaskList into
        /// m_maskAdjustData, redraws the panel into a bitmap (which also stores shape geometry),
        /// records the flip factors, and hands the locked ARGB pixels to ExportMaskPng. The pixels
        /// are unlocked only after the export, because Scan0 is valid only while the bits are
        /// locked.
        /// </summary>
        public void UploadMask(Projector3DSimMaskingAdjustPanel m_Canvas, double flipX, double flipY)
        {
            UpdateMaskAdjustData();

            if (m_Canvas != null)
            {
                var maskCanvas = CanvasToBitmap(m_Canvas);
                // Flip values are truncated to int before storing; for example 1.0 becomes 1 and
                // 0.9 becomes 0. The unconverted doubles still go to ExportMaskPng.
                m_maskAdjustData.MaskSetting.FlipX = (int)flipX;
                m_maskAdjustData.MaskSetting.FlipY = (int)flipY;
                var data =
                      maskCanvas.LockBits(new Rectangle(0, 0, maskCanvas.Width, maskCanvas.Height),
                          ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                var width = data.Width;
                var height = data.Height;
                var stride = data.Stride;
                
                var opencv = new OpencvUtilController();
                // For slot 2 the name is manual_Mask_2; it is appended straight to the object
                // space path, so that path must end with a directory separator for the file to
                // land inside it.
                var name = $"manual_Mask_{_projectorObject?.AdjustInfo.MaskSaveInIndex}";
                var filename =  ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + name + ".png";
                opencv.ExportMaskPng(data.Scan0, width, height, stride, flipX, flipY, maskCanvas.Width, maskCanvas.Height, filename);
                maskCanvas.UnlockBits(data);
                maskCanvas.Dispose();
                GC.Collect();
            }
        }
        /// <summary>
        /// Same export as UploadMask(panel), except that it first copies the IsInvert flag of the
        /// entry with Guid "Line" into IsLineInvert; without such an entry IsLineInvert keeps its
        /// previous value.
        /// </summary>
        public void CreateUploadMaskImageData(Projector3DSimMaskingAdjustPanel m_Canvas, double flipX, double flipY)
        {
            UpdateMaskAdjustData();

            var line = MaskList.FirstOrDefault(m => m.Guid == "Line");
            if (line != null)
            {
                m_maskAdjustData.IsLineInvert = line.IsInvert;
            }

            if (m_Canvas != null)
            {
                var maskCanvas = CanvasToBitmap(m_Canvas);
                m_maskAdjustData.MaskSetting.FlipX = (int)flipX;
                m_maskAdjustData.MaskSetting.FlipY = (int)flipY;
                var data =
                      maskCanvas.LockBits(new Rectangle(0, 0, maskCanvas.Width, maskCanvas.Height),
                          ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);

                var width = data.Width;
                var height = data.Height;
                var stride = data.Stride;

                var opencv = new OpencvUtilController();
                var name = $"manual_Mask_{_projectorObject?.AdjustInfo.MaskSaveInIndex}";
                var filename = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + name + ".png";
                opencv.ExportMaskPng(data.Scan0, width, height, stride, flipX, flipY, maskCanvas.Width, maskCanvas.Height, filename);
                maskCanvas.UnlockBits(data);
                maskCanvas.Dispose();
                GC.Collect();
            }
        }

        public void UploadMask(string filePath)
        {
            // Points at the PNG that the export methods write for the current slot.
            var name = $"manual_Mask_{_projectorObject?.AdjustInfo.MaskSaveInIndex}";
            var filename = ProjectManager.GetInstance().GetObjectSpace(_projectorObject) + name + ".png";

            // The ProjectorController for this object imports that PNG; if no controller is found,
            // nothing is imported.
            var entity = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectorObject?.ObjId) as ProjectorController;
            if (entity != null)
            {
               entity.ImportMaskPngFile(filename);
            }
        }

        /// <summary>
        /// Rebuilds the panel's canvas off screen at the same size and background and renders it
        /// into a System.Drawing.Bitmap. Ellipses, images and both polygon kinds are cloned with
        /// their position, z-order, fill and visibility, and outlines are drawn with zero
        /// thickness. As a side effect it writes each shape's position, size or points into the
        /// m_maskAdjustData entry whose guid equals the shape's Tag. So UpdateMaskAdjustData must
        /// run first, because it recreates those entries. Guide lines are recorded but not drawn.
        /// </summary>
        private Bitmap CanvasToBitmap(Projector3DSimMaskingAdjustPanel fmpMaskAdjustPanel)
        {
            var canvas = fmpMaskAdjustPanel.m_Canvas;

            var canvasEx = new System.Windows.Controls.Canvas();
            canvasEx.Width = canvas.Width;
            canvasEx.Height = canvas.Height;
            canvasEx.Background = canvas.Background;
            canvasEx.LayoutTransform = null;

            var rsize = new Size(canvasEx.Width,canvasEx.Height);

            // Measure here and Arrange after the clones are added give the off-screen canvas a
            // layout; without them Render would not place the children at their Canvas.Left and
            // Canvas.Top.
            canvasEx.Measure(rsize);

            // Each child is matched against the types in the order written; children of any other
            // type are neither cloned nor recorded.
            foreach (var newChild in canvas.Children)
            {
                if (newChild is Ellipse)
                {
                    var ellipse = (Ellipse)newChild;
                    var left = System.Windows.Controls.Canvas.GetLeft(ellipse);
                    var top = System.Windows.Controls.Canvas.GetTop(ellipse);
                    var zindex = Panel.GetZIndex(ellipse);
                    var ellipseNew = new Ellipse();
                    ellipseNew.Width = ellipse.Width;
                    ellipseNew.Height = ellipse.Height;
                    ellipseNew.Fill = ellipse.Fill;
                    ellipseNew.Visibility = ellipse.Visibility;
                    canvasEx.Children.Add(ellipseNew);
                    System.Windows.Controls.Canvas.SetLeft(ellipseNew, left);
                    System.Windows.Controls.Canvas.SetTop(ellipseNew, top);
                    Panel.SetZIndex(ellipseNew, zindex);

                    // The first entry whose guid equals the shape's Tag text gets the geometry; if
                    // no entry matches, the stored data is left unchanged while the shape is still
                    // drawn.
                    var cd = m_maskAdjustData.MaskList.Where(c => c.guid.Equals((ellipse.Tag).ToString())).FirstOrDefault();
                    if (cd != null)
                    {
                        cd.left = left;
                        cd.top = top;
                        cd.zIndex = zindex;
                        cd.width = ellipse.Width;
                        cd.height = ellipse.Height;
                    }
                }
                else if (newChild is Image)
                {
                    var image2 = (Image)newChild;
                    var left2 = System.Windows.Controls.Canvas.GetLeft(image2);
                    var top2 = System.Windows.Controls.Canvas.GetTop(image2);
                    var zindex = Panel.GetZIndex(image2);
                    var image = new Image();
                    image.Width = image2.Width;
                    image.Height = image2.Height;
                    image.Source = image2.Source;
                    // Fill stretches the source to exactly the recorded Width and Height, ignoring
                    // its aspect ratio.
                    image.Stretch = Stretch.Fill;
                    image.Visibility = image2.Visibility;

                    canvasEx.Children.Add(image);
                    System.Windows.Controls.Canvas.SetLeft(image, left2);
                    System.Windows.Controls.Canvas.SetTop(image, top2);
                    Panel.SetZIndex(image, zindex);

                    var cd = m_maskAdjustData.MaskList.Where(c => c.guid.Equals((image2.Tag).ToString())).FirstOrDefault();
                    if (cd != null)
                    {
                        cd.left = left2;
                        cd.top = top2;
                        cd.zIndex = zindex;
                        cd.width = image2.Width;
                        cd.height = image2.Height;
                    }
                }
                else if (newChild is CubicBezierPolygon)
                {
                    var cubicBezierPolygon = newChild as CubicBezierPolygon;
                    if (cubicBezierPolygon != null)
                    {
                        var left1 = System.Windows.Controls.Canvas.GetLeft(cubicBezierPolygon);
                        var top1 = System.Windows.Controls.Canvas.GetTop(cubicBezierPolygon);
                        var zindex = Panel.GetZIndex(cubicBezierPolygon);
                        var cubicBezierPolygonNew = new CubicBezierPolygon();
                        // The clone takes the original's point and control-point collections, then
                        // Refresh(true) is called on it before it is added to the canvas.
                        cubicBezierPolygonNew.PointCollection = cubicBezierPolygon.PointCollection;
                        cubicBezierPolygonNew.ContrlPointCollection = cubicBezierPolygon.ContrlPointCollection;
                        cubicBezierPolygonNew.Fill = cubicBezierPolygon.Fill;
                        cubicBezierPolygonNew.Stroke = cubicBezierPolygon.Stroke;
                        cubicBezierPolygonNew.Visibility = cubicBezierPolygon.Visibility;

                        // With zero thickness only the fill area marks pixels in the mask.
                        cubicBezierPolygonNew.StrokeThickness = 0;
                        cubicBezierPolygonNew.Refresh(true);
                        canvasEx.Children.Add(cubicBezierPolygonNew);
                        System.Windows.Controls.Canvas.SetLeft(cubicBezierPolygonNew, left1);
                        System.Windows.Controls.Canvas.SetTop(cubicBezierPolygonNew, top1);
                        Panel.SetZIndex(cubicBezierPolygonNew, zindex);

                        var cd = m_maskAdjustData.MaskList.Where(c => c.guid.Equals((cubicBezierPolygon.Tag).ToString())).FirstOrDefault();
                        if (cd != null)
                        {
                            // Points are stored as integers truncated toward zero, so (10.7, -3.2)
                            // becomes (10, -3).
                            var pts = new ObservableCollection<System.Drawing.Point>();
                            foreach (var pt in cubicBezierPolygon.PointCollection)
                            {
                                pts.Add(new System.Drawing.Point((int)pt.X, (int)pt.Y));
                            }
                            var pts2 = new ObservableCollection<System.Drawing.Point>();
                            foreach (var pt in cubicBezierPolygon.ContrlPointCollection)
                            {
                                pts2.Add(new System.Drawing.Point((int)pt.X, (int)pt.Y));
                            }

                            cd.left = left1;
                            cd.top = top1;
                            cd.zIndex = zindex;
                            cd.PointCollection = pts;
                            cd.ContrlPointCollection = pts2;
                        }
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
                else if (newChild is Polygon)
                {
                    // Plain polygons get a fresh copy of their points. Unlike the other shapes, no
                    // geometry is written back into m_maskAdjustData for them.
                    var polygon = newChild as Polygon;
                    if (polygon != null)
                    {
                        var left1 = System.Windows.Controls.Canvas.GetLeft(polygon);
                        var top1 = System.Windows.Controls.Canvas.GetTop(polygon);
                        var zindex = Panel.GetZIndex(polygon);
                        var polygonNew = new Polygon();
                        var pc = new PointCollection();
                        foreach (var pt in polygon.Points)
                        {
                            pc.Add(new Point(pt.X, pt.Y));
                        }
                        polygonNew.Points = pc;
                        polygonNew.Fill = polygon.Fill;
                        polygonNew.Stroke = this.m_BorderColorBrush;
                        polygonNew.Visibility = polygon.Visibility;

                        polygonNew.StrokeThickness = 0;
                        canvasEx.Children.Add(polygonNew);
                        System.Windows.Controls.Canvas.SetLeft(polygonNew, left1);
                        System.Windows.Controls.Canvas.SetTop(polygonNew, top1);
                        Panel.SetZIndex(polygonNew, zindex);
                    }
                    else
                    {
                        try
                        {
                            DebugInfo.GetLocation();
                            throw new InvalidOperationException(DebugInfo.FormatMessage("polygon is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex);
                        }
                    }
                }
                else if (newChild is Line)
                {
                    // The four guide lines are matched by reference to the panel's fields and only
                    // their end points are stored, truncated to int. They are never added to
                    // canvasEx, so they do not appear in the rendered mask.
                    var line = newChild as Line;
                    if (line == fmpMaskAdjustPanel.m_LineLeft)
                    {
                        // Only the left line sets IsInitLine and copies IsEnabled into
                        // IsLineEnable.
                        m_maskAdjustData.IsInitLine = true;
                        m_maskAdjustData.IsLineEnable =line.IsEnabled;
                        m_maskAdjustData.LineLeftPoint1 = new System.Drawing.Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineLeftPoint2 = new System.Drawing.Point((int)line.X2, (int)line.Y2);
                    }
                    else if (line == fmpMaskAdjustPanel.m_LineRight)
                    {
                        m_maskAdjustData.LineRightPoint1 = new System.Drawing.Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineRightPoint2 = new System.Drawing.Point((int)line.X2, (int)line.Y2);
                    }
                    else if (line == fmpMaskAdjustPanel.m_LineDown)
                    {
                        m_maskAdjustData.LineLowerPoint1 = new System.Drawing.Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineLowerPoint2 = new System.Drawing.Point((int)line.X2, (int)line.Y2);
                    }
                    else if (line == fmpMaskAdjustPanel.m_LineUp)
                    {
                        m_maskAdjustData.LineUpperPoint1 = new System.Drawing.Point((int)line.X1, (int)line.Y1);
                        m_maskAdjustData.LineUpperPoint2 = new System.Drawing.Point((int)line.X2, (int)line.Y2);
                    }
                }
            }
            
            canvasEx.Arrange(new Rect(rsize));
            // At 96 DPI one device-independent unit is one pixel, so a 1920 by 1080 canvas gives a
            // 1920 by 1080 bitmap; the sizes are truncated to int.
            var rtb = new RenderTargetBitmap((int)rsize.Width, (int)rsize.Height, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(canvasEx);
            // The render is saved as BMP into memory and loaded as a System.Drawing.Bitmap. The
            // stream stays open because a Bitmap created from a stream needs that stream for its
            // whole lifetime.
            var ms = new MemoryStream();
            var encode = new BmpBitmapEncoder();
            encode.Frames.Add(BitmapFrame.Create(rtb));
            encode.Save(ms);

            var bitmap = new Bitmap(ms);
            return bitmap;
        }

        public void SendMarker(IIAFmpVssLineMarker marker, bool isEnable = true)
        {

        }

        /// <summary>
        /// Values outside 1 to 10 return at once without touching MaskSetting; for example 0 or 11
        /// changes nothing.
        /// </summary>
        public void SendLineWidth(int lineWidth)
        {
            if (lineWidth < 1 || lineWidth > 10)
            {
                return;
            }

            m_maskAdjustData.MaskSetting.LineWidth = LineWidth;

            AddSendMarkerMessage(SelectedGuid);

        }

        private void AddSendMarkerMessage(string guid)
        {
        }

        /// <summary>
        /// Reacts after the base class has raised the change event. While loading, it returns at
        /// once; without a projector object it logs the error and stops. Only a change of
        /// SaveInIndex has further effects.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (_isInitial) return;

            try
            {
                DebugInfo.GetLocation();
                if (_projectorObject == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_projectorObject is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            if (e.PropertyName == nameof(SaveInIndex))
            {
                // Example: with IsAllEnable true and SaveInIndex set to 0, masking is turned off;
                // with IsAllEnable false and SaveInIndex set to 2, it is turned on. Picking
                // another slot while masking is already enabled is neither case.
                var isTurningOff = SaveInIndex == 0;
                var isTurningOn = IsAllEnable == false && SaveInIndex > 0;

                if (isTurningOff || isTurningOn)
                {
                    // Flipping IsAllEnable raises its own change, which this method ignores
                    // because only SaveInIndex is handled. The new state then goes to the
                    // controller and into the current data and all three cached slots.
                    IsAllEnable = !IsAllEnable;
                    SetMaskEnable();

                    m_maskAdjustData.MaskSetting.Enable = IsAllEnable;

                    _data[0].MaskSetting.Enable = IsAllEnable;
                    _data[1].MaskSetting.Enable = IsAllEnable;
                    _data[2].MaskSetting.Enable = IsAllEnable;

                    // Before masking is turned off, the current slot's manual_Mask PNG is copied
                    // over manual_Mask_old_{slot}.png; if the PNG does not exist, no backup is
                    // made.
                    if (isTurningOff)
                    {
                        if (IIAController.Controller.MasterDataManager.Default.GetObject(_projectorObject?.ObjId) is ProjectorObject objectProjector)
                        {
                            var oldpath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);
                            var old_name = $"manual_Mask_old_{_projectorObject?.AdjustInfo.MaskSaveInIndex}.png";
                            var name = $"manual_Mask_{_projectorObject?.AdjustInfo.MaskSaveInIndex}.png";
                            var oldMaskFile = oldpath + old_name;
                            var maskfile = oldpath + name;
                            if (File.Exists(maskfile))
                            {
                                File.Copy(maskfile, oldMaskFile, true);
                            }
                        }
                    }

                    // Stops here when turning off, or when turning on the slot already saved; for
                    // example MaskSaveInIndex 1 with SaveInIndex 2. In both cases the panel's
                    // visibility is restored instead of loading a default image.
                    if (isTurningOff || _projectorObject.AdjustInfo.MaskSaveInIndex == SaveInIndex - 1)
                    {
                        if (IsAllEnable)
                        {
                            // When enabled, each mask gets back its own IsEnable and the entry
                            // matching SelectedGuid is selected again with its gradation and
                            // invert settings; when disabled, every mask is hidden.
                            foreach (var item in MaskList)
                            {
                                maskingAdjustPanel?.SetMaskEnable(item.Guid, item.IsEnable, false);
                            }
                            var maskObject = MaskList.FirstOrDefault(x => x.Guid == SelectedGuid);
                            if (maskObject != null)
                            {
                                maskingAdjustPanel?.SetMaskSelected(SelectedGuid, maskObject.IsEnable, maskObject.IsGradation, maskObject.GradationValue, maskObject.IsInvert);

                                AddSendMarkerMessage(SelectedGuid);
                            }
                        }
                        else
                        {
                            foreach (var item in MaskList)
                            {
                                maskingAdjustPanel?.SetMaskEnable(item.Guid, IsAllEnable, false);
                            }
                        }

                        return;
                    }
                }

                // Reached when switching between slots while enabled, or when turning on a slot
                // other than the saved one. The backup copy is made only in the first case; for
                // example enabled at slot 0 (SaveInIndex 1) and picking 3 copies manual_Mask_0.png
                // to manual_Mask_old_0.png.
                if (!isTurningOn)
                {
                    if (IIAController.Controller.MasterDataManager.Default.GetObject(_projectorObject?.ObjId) is ProjectorObject objectProjector)
                    {
                        var oldpath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);
                        var old_name = $"manual_Mask_old_{_projectorObject?.AdjustInfo.MaskSaveInIndex}.png";
                        var name = $"manual_Mask_{_projectorObject?.AdjustInfo.MaskSaveInIndex}.png";
                        var oldMaskFile = oldpath + old_name;
                        var maskfile = oldpath + name;
                        if (File.Exists(maskfile))
                        {
                            File.Copy(maskfile, oldMaskFile, true);
                        }
                    }
                }

                if (maskingAdjustPanel != null)
                {
                    // The panel is told the new slot, then the backup PNG of slot MaskSaveInIndex
                    // is shown as the default image. If that file is missing, GetImage returns an
                    // empty BitmapImage.
                    maskingAdjustPanel.SetProjectorGeoSaveIn(SaveInIndex);
                    // SetDefaultImage.
                    var oldpath = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);
                    var old_name = $"manual_Mask_old_{_projectorObject?.AdjustInfo.MaskSaveInIndex}.png";
                    var filename = oldpath + old_name;
                    var imageSource = GetImage(filename);
                    var maskModel = new MaskModel()
                    {
                        IsEnable = true,
                        Type = 4,
                        CountIndex = 0,
                        ZIndex = 0,
                        Guid = "Default",
                        Filepath = old_name
                    };
                    // The Default entry (Type 4, ZIndex 0) is added to MaskList only once, while
                    // AddDefaultImage runs on every pass.
                    if (MaskList.Where(C=>C.Guid == "Default").ToList().Count()== 0)
                    {
                        MaskList.Add(maskModel);
                    }
                    maskingAdjustPanel.AddDefaultImage(imageSource, maskModel.Guid, maskModel.ZIndex, true);             
                }
                // MaskSaveInIndex is read here, after the panel call, and that slot's first data
                // entry becomes the working data.
                m_maskAdjustData = (MaskAdjustData)_projectorObject.AdjustInfo.MaskBmpHistoryList[_projectorObject.AdjustInfo.MaskSaveInIndex].AdjustDataList[0];
            }
        }

        /// <summary>
        /// Mask数据
        /// </summary>
        private void UpdateMaskAdjustData()
        {
            // Clearing and refilling keeps the stored order equal to MaskList's and drops entries
            // removed from the UI. Positions, sizes and points are not set here; CanvasToBitmap
            // fills them in afterwards.
            m_maskAdjustData.MaskList.Clear();
            foreach (var mask in MaskList)
            {
                var data = new MaskDataModel()
                {
                    zIndex = mask.ZIndex,
                    countIndex = mask.CountIndex,
                    filepath = mask.Filepath,
                    guid = mask.Guid,
                    isEnable = mask.IsEnable,
                    isGradation = mask.IsGradation,
                    gradationValue = mask.GradationValue,
                    isInvert = mask.IsInvert,
                    type = mask.Type
                };
                m_maskAdjustData.MaskList.Add(data);
            }
        }

        /// <summary>
        /// Reads the whole file into memory. The length is cast to int, which limits it to files
        /// under 2 GB, and a missing file makes the FileStream constructor throw.
        /// </summary>
        public byte[] GetBytesByImagePath(string strFile)
        {
            byte[] buffur = null;
            using (var fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    buffur = br.ReadBytes((int)fs.Length);
                }
            }
            return buffur;
        }

        /// <summary>
        /// Builds four straight segments around a rectangle, going top, right, bottom, then left
        /// edge; each control point equals its anchor, so every segment is straight. Example: left
        /// 10, top 20, width 100, height 50 gives (10,20) to (110,20) to (110,70) to (10,70) and
        /// back to (10,20). All four share the same color, width and attribute.
        /// </summary>
        private List<MarkerLineInfo> GetmarkerLineInfos(double left, double top, double width, double height, ushort lineWidth, ushort attribute)
        {
            var list = new List<MarkerLineInfo>();
            var marker = new MarkerLineInfo();
            marker.Anchor_1 = new RmiaPosition2D { X = left, Y = top };
            marker.CtrlPoint_1 = new RmiaPosition2D { X = left, Y = top };
            marker.Anchor_2 = new RmiaPosition2D { X = width + left, Y = top };
            marker.CtrlPoint_2 = new RmiaPosition2D { X = width + left, Y = top };
            marker.Color.R = 0x0;
            marker.Color.G = 0xB7;
            marker.Color.B = 0xF1;
            marker.Width = lineWidth;
            marker.Attribute = attribute;
            list.Add(marker);
            marker = new MarkerLineInfo();
            marker.Anchor_1 = new RmiaPosition2D { X = width + left, Y = top };
            marker.CtrlPoint_1 = new RmiaPosition2D { X = width + left, Y = top };
            marker.Anchor_2 = new RmiaPosition2D { X = width + left, Y = height + top };
            marker.CtrlPoint_2 = new RmiaPosition2D { X = width + left, Y = height + top };
            marker.Color.R = 0x0;
            marker.Color.G = 0xB7;
            marker.Color.B = 0xF1;
            marker.Width = lineWidth;
            marker.Attribute = attribute;
            list.Add(marker);
            marker = new MarkerLineInfo();
            marker.Anchor_1 = new RmiaPosition2D { X = width + left, Y = height + top };
            marker.CtrlPoint_1 = new RmiaPosition2D { X = width + left, Y = height + top };
            marker.Anchor_2 = new RmiaPosition2D { X = left, Y = height + top };
            marker.CtrlPoint_2 = new RmiaPosition2D { X = left, Y = height + top };
            marker.Color.R = 0x0;
            marker.Color.G = 0xB7;
            marker.Color.B = 0xF1;
            marker.Width = lineWidth;
            marker.Attribute = attribute;
            list.Add(marker);
            marker = new MarkerLineInfo();
            marker.Anchor_1 = new RmiaPosition2D { X = left, Y = height + top };
            marker.CtrlPoint_1 = new RmiaPosition2D { X = left, Y = height + top };
            marker.Anchor_2 = new RmiaPosition2D { X = left, Y = top };
            marker.CtrlPoint_2 = new RmiaPosition2D { X = left, Y = top };
            marker.Color.R = 0x0;
            marker.Color.G = 0xB7;
            marker.Color.B = 0xF1;
            marker.Width = lineWidth;
            marker.Attribute = attribute;
            list.Add(marker);
            return list;
        }

        /// <summary>
        /// Returns an uninitialized, empty BitmapImage when the file does not exist.
        /// </summary>
        private BitmapImage GetImage(string imagePath)
        {
            var imageSource = new BitmapImage();
            if (File.Exists(imagePath))
            {
                imageSource.BeginInit();
                // OnLoad decodes the pixels during EndInit, so the stream can be disposed right
                // after. ReadAllBytes has already closed the file, so it stays unlocked. Freeze
                // makes the image immutable and usable from other threads.
                imageSource.CacheOption = BitmapCacheOption.OnLoad;

                using (Stream stream = new MemoryStream(File.ReadAllBytes(imagePath)))
                {
                    imageSource.StreamSource = stream;
                    imageSource.EndInit();
                    imageSource.Freeze();
                }
            }

            return imageSource;
        }
    }
}
