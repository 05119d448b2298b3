/*
 * Drives a projector autofocus adjustment screen for one content area. On Loaded it walks that
 * area's camera layout grid, stops each camera's live feed and builds one ExposureInfoArea per
 * placed camera, with a result image path and one AutoFocusArea rectangle for each projector
 * layout the camera covers. UpdatePanel sets the template grid sizes that CreateAutoFocusArea
 * measures against, so it runs before the areas are built. It runs again whenever the collection
 * is replaced or gains or loses items. Scale, FlipX and FlipY combine into ScaleX, ScaleY, GridX
 * and GridY, and Scale is written back to the shared CameraUIInfo.
 */
#region プロジェクタAF調整画面
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Utilities;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Controls;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using System.Collections.Specialized;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.ViewModels.Contents
{
    public partial class ContentareaProjectorAutoFocusPanelViewModel : BasePageViewModel
    {
        #region Declare
        /// <summary>
        /// Set in the constructor from the object looked up by ObjectId; it stays null when that
        /// object is not a ContentsOutlineObject, and then Loaded builds no camera entries.
        /// </summary>
        public ContentsOutlineObject? _contents = null;

        [ObservableProperty]
        private string _imagePath = string.Empty;

        [ObservableProperty]
        private double _gridX = 1;

        [ObservableProperty]
        private double _gridY = 1;

        /// <summary>
        /// Starts from the shared CameraUIInfo.Scale; since both flips start at 1, ScaleX and
        /// ScaleY begin equal to Scale.
        /// </summary>
        [ObservableProperty]
        private double scaleX = ProjectManager.GetInstance().CameraUIInfo.Scale;

        [ObservableProperty]
        private double scaleY = ProjectManager.GetInstance().CameraUIInfo.Scale;

        private double flipX = 1;

        private double flipY = 1;
        /// <summary>
        /// Backing field for Scale; the setter also writes to the shared CameraUIInfo.Scale, so the
        /// chosen value outlives this view model instance.
        /// </summary>
        private double scale = ProjectManager.GetInstance().CameraUIInfo.Scale;

        #region [ TemplateGrid - Size ]
        /// <summary>
        /// These defaults are overwritten by UpdatePanel in Loaded before any autofocus area is
        /// laid out.
        /// </summary>
        [ObservableProperty]
        private double _templateItemBlackGridWidth = 1920;
        [ObservableProperty]
        private double _templateItemBlackGridHeight = 1080;
        [ObservableProperty]
        private double _templateItemImageGridWidth = 1344;
        [ObservableProperty]
        private double _templateItemImageGridHeight = 756;
        #endregion
        [ObservableProperty]
        private int _cameraOrientation = 1;

        [ObservableProperty]
        private ObservableCollection<ExposureInfoArea> _autoAdjustCameraInfo = new ObservableCollection<ExposureInfoArea>();

        [ObservableProperty]
        private double _minAreaWidth;
        [ObservableProperty]
        private double _minAreaHeight;

        /// <summary>
        /// Numerator for GridX and GridY: a Scale of 0.3 gives 0.15 / 0.3 = 0.5, and a Scale of
        /// 0.15 gives 1.
        /// </summary>
        private double DefaultScale = 0.15;
        #endregion

        public double FlipX
        {
            get
            {
                return flipX;
            }

            set
            {
                SetProperty(ref flipX, value);
                // Sign and size are combined here, so a FlipX of -1 with Scale 0.3 yields ScaleX
                // -0.3.
                ScaleX = FlipX * Scale;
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
                ScaleY = FlipY * Scale;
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
                // Written to the shared info before SetProperty, so it is stored even when the
                // value is unchanged and no notification is raised.
                ProjectManager.GetInstance().CameraUIInfo.Scale = value;
                SetProperty(ref scale, value);
                ScaleX = FlipX * Scale;
                ScaleY = FlipY * Scale;
                // Double division, so a Scale of 0 gives an infinite grid factor instead of an
                // exception.
                double convertScale = DefaultScale / Scale;
                GridY = GridX = convertScale;
            }
        }
        #region Constructor
        public ContentareaProjectorAutoFocusPanelViewModel()
        {
            if (_contents == null)
            {

                var obj = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
                if (obj is ContentsOutlineObject contentsObject)
                {
                    _contents = contentsObject;
                }
            }
        }
        #endregion

        #region Events
        [RelayCommand]
        public void Loaded()
        {
            // Building runs only while the collection is empty, so a second Loaded keeps the
            // existing entries. The event subscription below sits inside the same guard.
            if (AutoAdjustCameraInfo.Count == 0)
            {
                if (_contents != null)
                {
                    string cameraName = string.Empty;
                    bool isFlip = false;
                    int rotateAngle = 0;
                    string imageResultPath = "";
                    // Called first because CreateAutoFocusArea reads TemplateItemImageGridWidth
                    // and Height, which must already match the camera count.
                    UpdatePanel();
                    ObservableCollection<ExposureInfoArea> coll = new ObservableCollection<ExposureInfoArea>();
                    var totalColumns = _contents.CamLayoutInfo.CamLayoutNumH;
                    for (int row = 0; row < _contents.CamLayoutInfo.CamLayoutNumV; row++)
                    {
                        for (int col = 0; col < totalColumns; col++)
                        {
                            // Row-major index: with CamLayoutNumH 3, row 1 column 2 gives 5.
                            // Skipped cells still advance the index, so CameraLayoutIndex and the
                            // folder number keep the grid position.
                            int index = row * totalColumns + col;
                            if (index < _contents.CamLayoutInfo.CamLayoutList.Count && !string.IsNullOrEmpty(_contents.CamLayoutInfo.CamLayoutList[index].CameraID))
                            {
                                var camId = _contents.CamLayoutInfo.CamLayoutList[index].CameraID;
                                var camObj = IIAController.Controller.MasterDataManager.Default.GetObject(camId) as CameraObject;
                                if (camObj != null)
                                {
                                    var camerController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, camObj.ObjId) as CameraController;
                                    if (camerController != null)
                                    {
                                        //camエンジンが止まっていない場合、止まる必要がある
                                        camerController.StopCameraLive();
                                    }
                                    string workspace = ProjectManager.GetInstance().GetWorkspace();
                                    workspace = workspace + "\\" + _contents.ObjId;
                                    cameraName = camObj.ObjName;
                                    isFlip = camObj.SettingInfo.IsFlip;
                                    rotateAngle = camObj.SettingInfo.RotationAngle;

                                    // The one-based index is padded to three digits, so index 4
                                    // becomes folder Cam005 under testK in the content area's
                                    // workspace folder.
                                    imageResultPath = string.Format("{0}\\testK\\Cam{1}\\auto_focus.png", workspace, (index + 1).ToString("000"));
                                    var item = new ExposureInfoArea()
                                    {
                                        CameraID = camId!,
                                        CameraName = cameraName!,
                                        IsFlip = isFlip,
                                        RotationAngle = rotateAngle,
                                        ResultImagePath = imageResultPath!,
                                        ContentAreaID = _contents.ObjId,
                                        CameraLayoutIndex = index
                                    };
                                    CreateAutoFocusArea(_contents.CamLayoutInfo.CamLayoutList[index], camObj, item.AutoFocusAreaList);
                                    coll.Add(item);
                                }

                            }

                        }
                    }
                    // Assigning the property raises AutoAdjustCameraInfo and so runs UpdatePanel
                    // again through OnPropertyChanged.
                    AutoAdjustCameraInfo = coll;
                }
                // Attached after the assignment so the handler watches the new collection rather
                // than the empty initial one.
                AutoAdjustCameraInfo.CollectionChanged += AutoAdjustCameraInfo_CollectionChanged;
            }

            // Sent on every Loaded, including reloads that skip the rebuild.
            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.AutoFocusRefreshTargetAreaVisibility);
        }

        /// <summary>
        /// Only Add and Remove recompute the panel size; Replace, Move and Reset leave it
        /// unchanged.
        /// </summary>
        private void AutoAdjustCameraInfo_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Remove:
                    UpdatePanel();
                    break;
            }
        }

        [RelayCommand]
        public void UnLoaded()
        {
            // Detaches from whichever collection the property holds at unload time.
            AutoAdjustCameraInfo.CollectionChanged -= AutoAdjustCameraInfo_CollectionChanged;
        }

        #endregion

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
                // The literal must match the generated property name, otherwise replacing the
                // collection would no longer resize the panel.
                case "AutoAdjustCameraInfo":
                    UpdatePanel();
                    break;
            }
        }

        public void UpdatePanel()
        {
            // With _contents null the comparison is false, so the multi-camera sizes apply. Each
            // black grid is 10 larger than its image grid, leaving 5 on every side.
            if (_contents?.CamLayoutInfo.CamLayoutList.Count == 1)
            {
                TemplateItemBlackGridWidth = 4010;
                TemplateItemImageGridWidth = 4000;
                TemplateItemBlackGridHeight = 4010;
                TemplateItemImageGridHeight = 4000;
            }
            else
            {
                TemplateItemBlackGridWidth = 2510;
                TemplateItemImageGridWidth = 2500;
                TemplateItemBlackGridHeight = 2510;
                TemplateItemImageGridHeight = 2500;
            }
        }

        /// <summary>
        /// CreateAutoFocusArea
        /// </summary>
        /// <param name="camLayout"></param>
        /// <param name="cameraObject"></param>
        /// <param name="areaList"></param>
        private void CreateAutoFocusArea(CamLayout camLayout, CameraObject cameraObject, ObservableCollection<AutoFocusArea> areaList)
        {
            if (_contents == null)
            {
                return;
            }
            List<int> HLocationList = new List<int>();
            List<int> VLocationList = new List<int>();
            for (int pjIndex = 0; pjIndex < camLayout.PjObjIdList.Count; pjIndex++)
            {
                PjLayout? pjObj = _contents.PjLayoutInfo.PjLayoutList.Find(item => item.ObjId == camLayout.PjObjIdList[pjIndex]);
                if (pjObj != null)
                {
                    // GetNameHV output is split on "-" into vertical then horizontal position;
                    // names not giving exactly two parts are left out of the counts, and a
                    // non-numeric part makes Convert.ToInt32 throw.
                    string[] nameSplit = LorviZa.Utilities.Utilities.GetNameHV(pjObj.ObjName, _contents.PjLayoutInfo.PjLayoutNumH, _contents.PjLayoutInfo.PjLayoutNumV).Split("-");
                    if (nameSplit.Length == 2)
                    {
                        VLocationList.Add(Convert.ToInt32(nameSplit[0]));
                        HLocationList.Add(Convert.ToInt32(nameSplit[1]));
                    }
                }
            }
            // Distinct positions give the projector columns and rows this camera spans; duplicates
            // of one row or column count once.
            int projHCount = HLocationList.Distinct().Count();
            int projVCount = VLocationList.Distinct().Count();
            int projMax = Math.Max(projHCount, projVCount);

            var oriImageShowWidth = 0.0;
            var oriImageShowHeight = 0.0;
            // Fits the longer side to the grid: a 4000 by 3000 image in a 2500 grid shows 2500
            // wide and 1875 high, while a square or portrait image is fitted by height.
            if (cameraObject.SettingInfo.ImageWidth > cameraObject.SettingInfo.ImageHeight)
            {
                oriImageShowWidth = TemplateItemImageGridWidth;
                oriImageShowHeight = (double)cameraObject.SettingInfo.ImageHeight / cameraObject.SettingInfo.ImageWidth * oriImageShowWidth;
            }
            else
            {
                oriImageShowHeight = TemplateItemImageGridHeight;
                oriImageShowWidth = (double)cameraObject.SettingInfo.ImageWidth / cameraObject.SettingInfo.ImageHeight * oriImageShowHeight;
            }
            // One cell per projector position: with 2 columns and 2 rows in the example above,
            // each cell is 1250 by 937.5.
            var oriRectIntervalWidth = oriImageShowWidth / projHCount;
            var oriRectIntervalHeight = oriImageShowHeight / projVCount;
            // The minimum is 1% of the larger projector count's cell: 2500 / 2 * 0.01 = 12.5.
            MinAreaWidth = oriImageShowWidth / projMax * 0.01;
            MinAreaHeight = oriImageShowHeight / projMax * 0.01;

            for (int pjIndex = 0; pjIndex < camLayout.PjObjIdList.Count; pjIndex++)
            {
                AutoFocusArea autoFocusArea = new AutoFocusArea();
                autoFocusArea.CanvasWidth = (int)TemplateItemImageGridWidth;
                autoFocusArea.CanvasHeight = (int)TemplateItemImageGridHeight;
                autoFocusArea.ImgOffsetX = (TemplateItemImageGridWidth - oriImageShowWidth) / 2;
                autoFocusArea.ImgOffsetY = (TemplateItemImageGridHeight - oriImageShowHeight) / 2;
                autoFocusArea.ImgRealWidth = oriImageShowWidth;
                autoFocusArea.ImgRealHeight = oriImageShowHeight;
                // Index of the matching layout in PjLayoutList, or -1 when none matches; the area
                // is still created in that case, only without a label.
                autoFocusArea.ProjectorId = _contents.PjLayoutInfo.PjLayoutList.FindIndex(item => item.ObjId.Equals(camLayout.PjObjIdList[pjIndex]));
                autoFocusArea.PjLayoutId = camLayout.PjObjIdList[pjIndex];
                // Dividing by the square root of 10 makes the rectangle's area one tenth of that
                // cell: 2500 / 2 / 3.162 is about 395.3.
                autoFocusArea.RectangleWidth = oriImageShowWidth / projMax / Math.Sqrt(10);
                autoFocusArea.RectangleHeight = oriImageShowHeight / projMax / Math.Sqrt(10);
                // Treats PjObjIdList as row-major: pjIndex modulo the column count gives the
                // column, the floored quotient the row, and each rectangle is centred in its cell.
                // For pjIndex 3 with 2 columns, left is 1.5 * 1250 - 197.6 + 0, about 1677.4. Top
                // is 1.5 * 937.5 - 148.2 + 312.5, about 1570.5.
                autoFocusArea.RectangleLeft = ((double)pjIndex % projHCount + 0.5d) * oriRectIntervalWidth - autoFocusArea.RectangleWidth / 2 + autoFocusArea.ImgOffsetX;
                autoFocusArea.RectangleTop = (Math.Floor((double)pjIndex / projHCount) + 0.5d) * oriRectIntervalHeight - autoFocusArea.RectangleHeight / 2 + autoFocusArea.ImgOffsetY;

                PjLayout? pjLayout = _contents.PjLayoutInfo.PjLayoutList.Find(item => item.ObjId == camLayout.PjObjIdList[pjIndex]);
                if (pjLayout != null)
                {
                    string labelStr = string.Empty;
                    foreach (var projectorObjID in pjLayout.DevicseID)
                    {
                        var projectorObj = IIAController.Controller.MasterDataManager.Default.GetObject(projectorObjID) as ProjectorObject;
                        if (projectorObj != null)
                        {
                            // Builds a label such as "01,03" from the two-digit numeric ids of the
                            // layout's projectors, skipping ids that do not resolve to a
                            // ProjectorObject.
                            labelStr += projectorObj.ObjNumId.ToString("00") + ",";
                        }
                    }

                    if (labelStr.Length > 0)
                    {
                        // Drops the trailing comma; an empty label stays empty.
                        labelStr = labelStr.Substring(0, labelStr.Length - 1);
                    }
                    autoFocusArea.LabelText = labelStr;
                }
                // Called only after size, offset and position are all set, since the anchors
                // derive from them.
                autoFocusArea.RefreshAnchorPosition();
                areaList.Add(autoFocusArea);
            }
        }

        /// <summary>
        /// UpdateOrientation
        /// </summary>
        /// <param name="msg"></param>
        public void UpdateOrientation(List<Object> msg)
        {
            string pArrangementMode = msg[0].ToString()!;    // 並び方向
            if (pArrangementMode != null)
            {
                // int.Parse throws when the first message element is not an integer.
                int arrangementMode = int.Parse(pArrangementMode);

                // Invoke runs synchronously on the UI thread, so the bound CameraOrientation
                // changes there even when the message arrives on another thread.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    CameraOrientation = arrangementMode;
                });
            }
        }
    }
}
#endregion
