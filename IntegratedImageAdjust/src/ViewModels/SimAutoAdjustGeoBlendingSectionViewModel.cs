/*
 * Drives a simulated auto geometry and edge-blending page. Its bound settings (grid counts, screen
 * type, margins, overlap in percent and pixels) are mirrored into one ContentsOutlineSimObject,
 * and grid changes are sent to the floating cursor window as DrawCursorMessage. DoAutoGeo runs the
 * virtual auto-adjust, moves its per-projector output into a numbered history folder, applies
 * blend, mask and geometry to every projector in parallel tasks, and appends the attempt to
 * GeoHistory. Restore re-applies a chosen entry, and DoStoreToProjector converts the selected
 * entry's geometry into fixed-grid OBJ files per chosen slot. OnPropertyChanged carries almost all
 * side effects, and the IsInit flag suppresses them while linked values are written together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.AutoAdjust;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using Wpf.Ui.Mvvm.Contracts;
using IIAController.Controller;
using Application = LorviZa.IntegratedImageAdjust.App;
using Color = System.Windows.Media.Color;
using OpencvUtilController = IIAController.Controller.OpencvUtilController;
using Point = System.Windows.Point;

namespace LorviZa.ViewModels
{
    public partial class SimAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {

        /// <summary>
        /// Snapshot of the settings that define a cursor layout: screen type, margin switch, grid
        /// counts (defaulting to 2 x 2) and margin points.
        /// </summary>
        private class PreAutoAdjustHistory
        {
            public int _screenType;

            public bool _marginEnable;
            public int _numV = 2;
            public int _numH = 2;
            public List<IIAPoint> _marginSettings = new List<IIAPoint>();
        }

        #region フィールド

        /// <summary>
        /// Cap on GeoHistory entries, counting the Original entry. DoAutoGeo compares the current
        /// count against it before each new attempt is added.
        /// </summary>
        private static int AUTO_ADJUST_HISTORY_MAX = 10;
        /// <summary>
        /// History folders are built as workspace\ObjId\&lt;this name&gt;\geo\&lt;entry name&gt;,
        /// for example ...\geo\Attempt3. initHistory deletes the whole folder under this name.
        /// </summary>
        private static string AUTO_ADJUST_HISTORY_FOLDER_NAME = "AutoAdustHistory";

        /// <summary>
        /// Created once in the constructor. DoAutoGeo uses it to create, execute and release the
        /// virtual auto-adjust project and to translate projector positions.
        /// </summary>
        AutoGeoEdgeblendingController _adjustController;

        /// <summary>
        /// Loaded from master data by ObjectId. Most methods read the layout, margins, grid and
        /// history through this object and write the bound settings back into it.
        /// </summary>
        public ContentsOutlineSimObject contents;

        /// <summary>
        /// Upper bound on HorGridNum * VerGridNum. OnPropertyChanged clamps to it, the insert
        /// buttons are disabled near it, and HandleInvalidData rejects screen types that would
        /// exceed it.
        /// </summary>
        private int MAX_CUSOR_NUM = 300;

        bool _isPrepared = false;

        /// <summary>
        /// Horizontal and vertical point counts of the standard grid that DoStoreToProjector passes
        /// to ConvertToStandardObjFile for every manual_Geo_n.obj file.
        /// </summary>
        private int munalObjHorNum = 121;

        private int munalObjVerNum = 76;

        #endregion

        #region プロパティ

        /// <summary>
        /// Selected index of CoordinateList. initCoodinate saves and restores it around a rebuild
        /// of the list.
        /// </summary>
        [ObservableProperty] private int _coorSelectIndex;

        /// <summary>
        /// Defaults to 1. Value 0 makes initTargetList list camera layouts and makes ArrangeCusor
        /// hide the floating window. changeShowCusor casts the value to the coordinate type of the
        /// draw message.
        /// </summary>
        [ObservableProperty] private int _coordinate = 1;

        [ObservableProperty]
        private ObservableCollection<string> _coordinateList = new ObservableCollection<string>();

        /// <summary>
        /// Key of the chosen target. A change redraws cursors through OnPropertyChanged unless
        /// IsInit is set, as it is inside changeShowCusor.
        /// </summary>
        [ObservableProperty] private string _targetValue = "0";

        [ObservableProperty] private ObservableCollection<KeyValuePair<string, string>> _targetList = new ObservableCollection<KeyValuePair<string, string>>();

        /// <summary>
        /// Keys match initScreenType: 0 flat, 1 horizontal curve, 2 vertical curve, 3 H-V curve.
        /// changeScreenType derives the minimum grid counts from it.
        /// </summary>
        [ObservableProperty] private int _screenType;

        [ObservableProperty] private ObservableCollection<KeyValuePair<int, string>> _screenTypeList = new ObservableCollection<KeyValuePair<int, string>>();

        /// <summary>
        /// Cursor line counts per axis. Both start at 2, and their product is held at or below
        /// MAX_CUSOR_NUM by OnPropertyChanged.
        /// </summary>
        [ObservableProperty] private int _horGridNum = 2;

        [ObservableProperty] private int _verGridNum = 2;

        [ObservableProperty] private bool _marginSetting;

        [ObservableProperty] private bool _edgeBlending;

        /// <summary>
        /// Value 2 makes changeShowCusor send a message with both cursors and grid hidden.
        /// </summary>
        [ObservableProperty] private int _guideValue;

        [ObservableProperty] private bool _isShowGuideEnable;

        [ObservableProperty] private ObservableCollection<KeyValuePair<int, string>> _guideItems =
            new ObservableCollection<KeyValuePair<int, string>>();

        [ObservableProperty] private ObservableCollection<Views.Pages.Contents.ExecuteResult> _dataGridItemSource =
            new ObservableCollection<Views.Pages.Contents.ExecuteResult>();

        /// <summary>
        /// -1 means no history row is selected, and Restore then returns without changes.
        /// OnPropertyChanged sets RestoreEnable to true once an index of 0 or more is chosen.
        /// </summary>
        [ObservableProperty] private int _selectedHistoryIndex = -1;

        [ObservableProperty] private bool _restoreEnable = false;

        /// <summary>
        /// Starts at 2. ArrangeCusor sets it to 0 and successful runs set it back to 2. Each change
        /// is copied to contents.ShowGuideType.
        /// </summary>
        [ObservableProperty] private int _showGuideType = 2;

        /// <summary>
        /// Lower limits set by changeScreenType. The delete buttons compare the halved grid count
        /// against them.
        /// </summary>
        [ObservableProperty] private int _minHorGridNum = 2;

        [ObservableProperty] private int _minVerGridNum = 2;

        [ObservableProperty] private bool _isEnablePixelH;

        [ObservableProperty] private bool _isEnablePixelV;

        [ObservableProperty] private int _horUnits = 1;

        [ObservableProperty] private int _verUnits = 1;

        /// <summary>
        /// Overlap in percent of one projector's size. Changing it recomputes OverlapHorNumPixel
        /// through OnPropertyChanged, and changing the pixel value recomputes the percent.
        /// </summary>
        [ObservableProperty] private double _overlapHorNum;

        [ObservableProperty] private double _overlapHorNumPixel;

        [ObservableProperty] private double _maxOverlapHorNumPixel;

        /// <summary>
        /// When true the pixel input is disabled by CheckEnablePixel and GetAutoOverlapValue fills
        /// the pixel value from the prj file after a run.
        /// </summary>
        [ObservableProperty] private bool _overlapHorAuto = true;

        [ObservableProperty] private double _overlapVerNum;

        [ObservableProperty] private double _overlapVerNumPixel;

        [ObservableProperty] private double _maxOverlapVerNumPixel;

        [ObservableProperty] private bool _overlapVerAuto = true;

        /// <summary>
        /// Set to false after a successful auto-adjust or restore. While false, the save-warning
        /// message opens the store dialog, and DoStoreToProjector sets it back to true.
        /// </summary>
        [ObservableProperty] private bool _isWarpDataSaved = true;

        /// <summary>
        /// Set to true after a successful DoAutoGeo or Restore.
        /// </summary>
        [ObservableProperty] private bool _isAutoAdjExecute;

        private List<List<CursorInfo>> preGeoHistory = new List<List<CursorInfo>>();

        private List<PreAutoAdjustHistory> preAutoAdjustHistoryList = new List<PreAutoAdjustHistory>();

        /// <summary>
        /// Reset to 0 before a store run and read after the progress dialog returns. A nonzero
        /// value selects the error message.
        /// </summary>
        [ObservableProperty] private int _warpDataMemSendRet;

        /// <summary>
        /// Button states. OnPropertyChanged, the constructor, ScreenTypeLink and
        /// checkGridSettingEnable recompute them from the grid counts.
        /// </summary>
        [ObservableProperty] private bool _horInsertBtnEnable = true;

        [ObservableProperty] private bool _verInsertBtnEnable = true;

        [ObservableProperty] private bool _horDeleteBtnEnable;

        [ObservableProperty] private bool _verDeleteBtnEnable;

        /// <summary>
        /// True only while the constructor runs.
        /// </summary>
        private bool isLoad;

        #endregion


        private bool blnRollback = false;

        private int preGeoHistorySelectIndex = 0;

        private bool firstEnter;
        private int bindingState;

        #region 初期化

        /// <summary>
        /// The constructor sets margins off and masking to 0 and resets the grid and cursors. It
        /// then copies the detected grid points and geocorrect.ini into the temporary folder that
        /// DoAutoGeo uses as its work path.
        /// </summary>
        public SimAutoAdjustGeoBlendingSectionViewModel()
        {
            // Marks the constructor as running until the end of its body.
            isLoad = true;

            // The field has no initializer, so it is loaded here by ObjectId. The cast throws if
            // master data returns an object of another type.
            if (contents == null)
            {
                contents = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default
                    .GetObject(ObjectId);
            }

            // Fills the coordinate, target, guide and screen-type lists and the history grid, and
            // may raise the grid counts for multi-camera layouts.
            initPageData();
            MarginSetting = false;
            contents.MarginEnable = MarginSetting;
            // AutoMasking 0 makes SendMarginSettingByPrj switch masking off for every projector
            // during later runs.
            contents.AutoMasking = 0;
            contents.MarginSettings.Clear();

            IsInit = false;

            // These are set while IsInit is false, so the pixel values and contents are updated
            // through OnPropertyChanged.
            OverlapHorNum = contents.PjLayoutInfo.BlendingX;
            OverlapVerNum = contents.PjLayoutInfo.BlendingY;

            // The defaults are true, so these assignments raise change notifications.
            // OnPropertyChanged then calls CheckEnablePixel and writes the auto flags into
            // contents.
            OverlapHorAuto = false;
            OverlapVerAuto = false;

            // Plain bound values. OnPropertyChanged has no case for them.
            HorUnits = contents.PjLayoutInfo.PjLayoutNumH;
            VerUnits = contents.PjLayoutInfo.PjLayoutNumV;


            // Must exist before any command runs, because DoAutoGeo uses this instance for
            // creating, running and releasing the virtual project.
            _adjustController = new AutoGeoEdgeblendingController();
            // Can clear the history after a grid re-detect and capture a new Original entry, which
            // opens a progress dialog.
            InitOrigHistoryData();

            // Needs the floating window service. Without it, the call only logs and returns.
            ArrangeCusor();

            // blnInit true marks this draw as the initial layout of the cursors.
            changeShowCusor(false, true);
            // Applies the screen type's minimum grid counts, which may raise HorGridNum or
            // VerGridNum and redraw.
            changeScreenType();
            // Computes the pixel overlap and its maximum from the projector resolutions and the
            // percents set above.
            CheckEnablePixel();

            // Each language switch rebuilds the coordinate list, the history grid and the
            // screen-type list with new texts.
            UpdateLangText += initCoodinate;
            UpdateLangText += RefreshHistoryView;
            UpdateLangText += initScreenType;

            // Delete is offered only for an odd count whose halved count (n+1)/2 still meets the
            // minimum. For example, 5 with a minimum of 3 gives 3, so delete is allowed. 4 is even
            // and 3 with a minimum of 3 gives 2, so neither can be deleted.
            if (HorGridNum % 2 == 0 || (HorGridNum + 1) / 2 < MinHorGridNum)
            {
                HorDeleteBtnEnable = false;
            }
            else
            {
                HorDeleteBtnEnable = true;
            }

            if (VerGridNum % 2 == 0 || (VerGridNum + 1) / 2 < MinVerGridNum)
            {
                VerDeleteBtnEnable = false;
            }
            else
            {
                VerDeleteBtnEnable = true;
            }

            isLoad = false;

            // DetectZoneの校正点座標をオートジオメトリーフォルダにコピーする
            var workspace = ProjectFileUtils.GetDetectGridDir(contents.ObjId);
            // Same temporary folder that DoAutoGeo assigns as WorkPath of the virtual project.
            var destPath = ProjectFileUtils.GetAutoAjustGeoTempDir(contents.ObjId);

            // The temporary folder must exist before the point CSV is written into it.
            Directory.CreateDirectory(destPath);
            
            // Passes the content with the detect-grid folder as source and the temporary folder as
            // destination.
            new AutoGeoEdgeblendingController().TranslateAndCopyPointCsv(contents, workspace,
                destPath);
            
            // geometryCorrect.iniをコピーする
            var iniPath = Path.Combine(workspace, "geocorrect.ini");
            if (File.Exists(iniPath))
            {
                // The ini file is overwritten on every entry, so the temporary copy always matches
                // the current grid.
                File.Copy(iniPath,Path.Combine(destPath,"geocorrect.ini"), true);
            }
        }
        #endregion

        #region メッセージ受信

        /// <summary>
        /// The registration here and the Unregister in OnDeactivated must stay paired. The
        /// messenger rejects a second registration of the same recipient and token.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            // While this page is active, the save-warning message triggers DoStoreToProjector if
            // the geometry has not been stored.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.AutoAdjustGeoSaveWarning, (o, m) =>
            {
                StoreToPjCheck();
            });
        }

        /// <summary>
        /// After this, the save warning no longer reaches this view model.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.AutoAdjustGeoSaveWarning);
        }

        /// <summary>
        /// DoStoreToProjector opens a modal dialog, so this blocks the message sender until the
        /// user answers.
        /// </summary>
        private void StoreToPjCheck()
        {
            if (!IsWarpDataSaved)
            {
                DoStoreToProjector();
            }
        }
        #endregion

        /// <summary>
        /// Re-applies the screen type's minimums, then recomputes only the delete buttons. Insert
        /// buttons change when the grid-count setters go through OnPropertyChanged.
        /// </summary>
        [RelayCommand]
        public void ScreenTypeLink(object obj)
        {
            changeScreenType();
            if (HorGridNum % 2 == 0 || (HorGridNum + 1) / 2 < MinHorGridNum)
            {
                HorDeleteBtnEnable = false;
            }
            else
            {
                HorDeleteBtnEnable = true;
            }

            if (VerGridNum % 2 == 0 || (VerGridNum + 1) / 2 < MinVerGridNum)
            {
                VerDeleteBtnEnable = false;
            }
            else
            {
                VerDeleteBtnEnable = true;
            }
        }

        /// <summary>
        /// Read by changeShowCusor while a grid-count setter is running. Its value is NONE at all
        /// other times.
        /// </summary>
        InsertType InsertType;

        /// <summary>
        /// "0" and "1" insert on the horizontal and vertical axis, "2" and "3" delete. Any other
        /// value changes nothing except resetting InsertType.
        /// </summary>
        [RelayCommand]
        private void AddCursors(string param)
        {
            switch (param)
            {
                case "0":
                    InsertType = InsertType.INSERT;
                    // Inserting puts a new line between each pair of existing lines, so n becomes
                    // 2n-1: 3 becomes 5, and 5 becomes 9.
                    HorGridNum = (HorGridNum * 2) - 1;
                    break;
                case "1":
                    InsertType = InsertType.INSERT;
                    VerGridNum = (VerGridNum * 2) - 1;
                    break;
                case "2":
                    // Delete assumes an odd count. For 4 the formula gives 3, but the delete
                    // button is disabled for even counts.
                    InsertType = InsertType.DELETE;
                    // Deleting keeps every other cursor line. The count n becomes n - (n-1)/2, so
                    // 9 becomes 5 and 5 becomes 3. This is the inverse of the 2n-1 insert.
                    HorGridNum = HorGridNum - ((HorGridNum - 1) / 2);
                    break;
                case "3":
                    InsertType = InsertType.DELETE;
                    VerGridNum = VerGridNum - ((VerGridNum - 1) / 2);
                    break;
            }
            // InsertType only has a value while the grid-count setter runs. OnPropertyChanged then
            // passes it through changeShowCusor in the DrawCursorMessage. It is reset right after,
            // so later redraws are not treated as inserts or deletes.
            InsertType = InsertType.NONE;
        }

        [RelayCommand]
        private void Restore()
        {
            int retCode = 0;

            // The window is looked up before the selection check. If it is missing, the error is
            // only logged, the restore continues and cursors are not rebuilt at the end.
            var simContentsCursorFloatingWin = Application.GetService<SimContentsCursorFloatingWindow>();
            SimContentsCursorFloatingViewModel simContentsCursorFloatingViewModel = null;
            if (simContentsCursorFloatingWin != null)
            {
                simContentsCursorFloatingViewModel = simContentsCursorFloatingWin.DataContext as SimContentsCursorFloatingViewModel;
            }
            else
            {
                // This throw-and-catch only logs through the Error extension. Execution continues
                // afterwards.
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simContentsCursorFloatingWin is null"));
                }
                catch (InvalidOperationException ex)
                {
                    ex.Error();
                }
            }
            


            // Nothing in contents or the projectors has been touched yet at this point.
            if (SelectedHistoryIndex < 0)
            {
                return;
            }
            // The chosen entry becomes the current selection. Margin, screen type, grid counts and
            // overlap are copied both into contents and into the bound properties.
            contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex = SelectedHistoryIndex;
            // Every later read of GeoHistory uses GeoSelectHistoryIndex, which was just set to the
            // selection.
            contents.MarginEnable = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginEnbale;
            MarginSetting = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginEnbale;
            contents.MarginSettings.Clear();
            for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginSettings.Count; i++)
            {
                IIAPoint point = new IIAPoint
                {
                    X = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginSettings[i].X,
                    Y = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginSettings[i].Y
                };
                contents.MarginSettings.Add(point);
            }
            // Setting ScreenType does not call changeScreenType, because OnPropertyChanged has no
            // case for it, so minimums are not re-applied here.
            contents.ScreenType = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].ScreenType;
            ScreenType = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].ScreenType;

            contents.NumH = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumH;
            // Setting the grid counts goes through OnPropertyChanged, which redraws cursors and
            // clamps to the 300-point cap.
            HorGridNum = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumH;

            contents.NumV = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumV;
            VerGridNum = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumV;

            // The overlap values are written into contents before the bound properties are set, so
            // handlers that read contents see the restored entry.
            contents.PjLayoutInfo.BlendingX_Overlap = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingX_Overlap;
            contents.PjLayoutInfo.BlendingY_Overlap = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingY_Overlap;
            contents.PjLayoutInfo.BlendingX_Overlap_Pixel = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingX_Overlap_Pixel;
            contents.PjLayoutInfo.BlendingY_Overlap_Pixel = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingY_Overlap_Pixel;
            contents.PjLayoutInfo.BlendingX_Overlap_Auto = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingX_Overlap_Auto;
            contents.PjLayoutInfo.BlendingY_Overlap_Auto = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].BlendingY_Overlap_Auto;
            // Each assignment goes through OnPropertyChanged: the percent first produces a pixel
            // value, then the stored pixel value re-derives the percent. With a stored 192 pixels
            // on 1920 wide, the final percent is 10. The Auto assignments then call
            // CheckEnablePixel.
            OverlapHorNum = contents.PjLayoutInfo.BlendingX_Overlap;
            OverlapVerNum = contents.PjLayoutInfo.BlendingY_Overlap;
            OverlapHorNumPixel = contents.PjLayoutInfo.BlendingX_Overlap_Pixel;
            OverlapVerNumPixel = contents.PjLayoutInfo.BlendingY_Overlap_Pixel;
            OverlapHorAuto = contents.PjLayoutInfo.BlendingX_Overlap_Auto;
            OverlapVerAuto = contents.PjLayoutInfo.BlendingY_Overlap_Auto;

            // The first delegate is the dialog's work and the second runs after it. Both are
            // passed before the title and message text keys.
            ProgressBarWindow.ShowDialog(null, () =>
            {
                var workspace = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contents.ObjId);
                var adjustHistory = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[
                    contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex];
                // Folder of the restored entry, for example ...\AutoAdustHistory\geo\Attempt2.
                var forlderPath = string.Format("{0}\\{1}\\{2}\\{3}", workspace, AUTO_ADJUST_HISTORY_FOLDER_NAME,
                    "geo", adjustHistory.Name);
                var tasks = new List<Task>();
                // One task is created per device ID of every layout.
                foreach (var pjLayout in contents.PjLayoutInfo.PjLayoutList)
                {
                    foreach (var deviceID in pjLayout.DevicseID)
                    {
                        tasks.Add(Task.Run(() =>
                        {
                            bool isFound = false;

                            // Jsonファイルにマニュアル調整を保存するプロジェクターのインデックスを見つけた
                            int tmpPjIndex = 0;
                            // The projector's position is recomputed by scanning device IDs in
                            // layout order. This matches the enumeration-order file names written
                            // by DoAutoGeo. For a duplicated ID the first match wins.
                            foreach (var tmpPjLayout in contents.PjLayoutInfo.PjLayoutList)
                            {
                                foreach (var tmpDeviceId in tmpPjLayout.DevicseID)
                                {
                                    if (tmpDeviceId.Equals(deviceID))
                                    {
                                        isFound = true;
                                        break;
                                    }

                                    ++tmpPjIndex;
                                }

                                if (isFound)
                                {
                                    break;
                                }
                            }

                            // File numbers are the scan position plus 1 in two digits. The first
                            // device found gives projector_01.obj.
                            var adjustLightObjPath = forlderPath + "\\" + "projector_" + (tmpPjIndex + 1).ToString("00") +
                                                     ".obj";
                            var adjustLightObjPath2 = forlderPath + "\\" + "projector_" + (tmpPjIndex + 1).ToString("00") +
                                                      ".png";
                            var adjustEdgeBlendPath = forlderPath + "\\" + "nowarp_blend_" +
                                                      (tmpPjIndex + 1).ToString("00") + ".png";
                            var adjustMaskPath = forlderPath + "\\" + "nowarp_mask_" + (tmpPjIndex + 1).ToString("00") + ".png";
                            // Per-projector folder under SaveFolder\SIM\Projector that receives
                            // the manual blend and mask copies.
                            var munalObjFilePath = string.Format("{0}\\{1}\\{2}\\{3}",
                                ProjectManager.GetInstance().SaveFolder, "SIM", "Projector", deviceID);

                            // The controller may be null, and the null-conditional calls then skip
                            // all device commands while the files are still copied.
                            var projectorController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceID) as ProjectorController;
                            
                            // The blend image is imported before blend mode 1 is set.
                            if (File.Exists(adjustEdgeBlendPath))
                            {
                                projectorController?.ImportBlendPngFile(adjustEdgeBlendPath);
                                projectorController?.SetBlendMode(1);
                            }

                            // Geometry is imported from the history OBJ and geometry mode 2 is
                            // set.
                            if (File.Exists(adjustLightObjPath))
                            {
                                projectorController?.ImportObjFile(adjustLightObjPath);
                                projectorController?.SetGeometryMode(2);
                            }

                            #region エッジブレンド

                            //　手動エッジブレンドdata
                            if (!File.Exists(munalObjFilePath))
                            {
                                // File.Exists is false for a directory, so this always runs.
                                // Creating an existing folder does nothing.
                                DirectoryInfo di = new DirectoryInfo(munalObjFilePath);
                                di.Create();
                            }
                            if (File.Exists(adjustEdgeBlendPath))
                            {
                                File.Copy(adjustEdgeBlendPath, Path.Combine(munalObjFilePath,"manual_Edgeblending.png"), true);
                            }

                            var projectorObj =
                                IIAController.Controller.MasterDataManager.Default.GetObject(deviceID) as ProjectorObject;
                            // If the projector object is missing, edge-blend history, margin mask
                            // and mask copy are all skipped for this device.
                            if (projectorObj != null)
                            {
                                projectorObj.AdjustInfo.OrigGeoSwitchState = true;
                                projectorObj.AdjustInfo.OrigBlendSwitchState = true;

                                EdgeBlendingAdjustData ebAdjustData = null;

                                // jsonファイルでエッジブレンド情報を取得
                                var projectorJsonFilePath = forlderPath + "\\" + "projector_" + (tmpPjIndex + 1).ToString("00") + ".prj";

                                if (File.Exists(projectorJsonFilePath))
                                {
                                    // ReadEdgeBlendDataByFile is only called when the prj file
                                    // exists and a controller was found. Otherwise ebAdjustData
                                    // stays null and the error branch logs.
                                    ebAdjustData = projectorController?.ReadEdgeBlendDataByFile(projectorJsonFilePath);
                                }

                                if (ebAdjustData != null)
                                {
                                    // The entry is enabled, flagged as automatic, and pointed at
                                    // the blend copy in the per-projector folder.
                                    ebAdjustData.EbSetting.Enable = true;
                                    ebAdjustData.ImagePath = "manual_Edgeblending.png";
                                    ebAdjustData.AutoFlg = true;
                                    projectorObj.AdjustInfo.EbHistory.AdjustDataList.Clear();
                                    projectorObj.AdjustInfo.EbHistory.AdjustDataList.Add(ebAdjustData);
                                }
                                else
                                {
                                    try
                                    {
                                        throw new InvalidOperationException(DebugInfo.FormatMessage("ebAdjustData is null"));
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        ex.Error();
                                    }
                                }

                                // This runs before the mask import below, so a mask regenerated
                                // from the prj lines is the one applied and copied.
                                SendMarginSettingByPrj(projectorJsonFilePath, deviceID, adjustMaskPath);

                                if (File.Exists(adjustMaskPath))
                                {
                                    projectorController?.ImportMaskPngFile(adjustMaskPath);
                                    projectorController?.SetMaskingMode(1);
                                    // The copy is named by AutoMasking - 1. With AutoMasking 2
                                    // this gives "manual_Mask_1.png".
                                    File.Copy(adjustMaskPath,
                                        Path.Combine(munalObjFilePath,
                                            "manual_Mask_" + (contents.AutoMasking - 1) + ".png"),
                                        true);
                                }
                            }

                            #endregion
                        }));
                    }
                }

                // The dialog work waits for every projector so the completion callback reports
                // after all devices are updated.
                Task.WaitAll(tasks.ToArray());
            }, () =>
            {
                // Runs after the dialog work completes and the tasks have been waited on.
                if (retCode == 0)
                {
                    // IsInit is raised around EdgeBlending so changeBlendingEnable is not run
                    // again. Blend mode 1 was already sent per projector in the tasks.
                    IsInit = true;
                    EdgeBlending = true;
                    IsInit = false;
                    // Notifies OnPropertyChanged, which copies the guide type into contents.
                    ShowGuideType = 2;
                    // Makes a later save warning open the store dialog.
                    IsWarpDataSaved = false;
                    IsAutoAdjExecute = true;
                    var simContentsCursorFloatingWindow = Application.GetService<SimContentsCursorFloatingWindow>();
                    if (simContentsCursorFloatingWindow != null)
                    {
                        simContentsCursorFloatingWindow.ShowGuideLine(ShowGuideType);
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("simContentsCursorFloatingWin is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            ex.Error();
                        }
                    }
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success,
                        LanguageUtils.GetLanguageText("O_CA_GB_Msg_Completed"), "");
                }
                else
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error,
                        LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "");
                }
            }, LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));

            // Cursors are rebuilt from the restored entry after the dialog finishes. Positions are
            // copied into new point objects.
            if (simContentsCursorFloatingViewModel != null)
            {
                // ジオデータからカーソル情報を反映
                simContentsCursorFloatingViewModel.CursorCollenction.Clear();
                // The restored entry's cursor list is copied into new CrossCursorInfo objects in
                // stored order.
                var data = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[
                    contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex];

                foreach (var cursorInfo in data.CursorInfoList)
                {
                    CrossCursorInfo info = new CrossCursorInfo();
                    info.CursorID = cursorInfo.CursorID;
                    info.ScreenCursorPos = new IIAPoint
                    {
                        X = cursorInfo.ScreenCursorPos.X,
                        Y = cursorInfo.ScreenCursorPos.Y
                    };

                    info.PosX = cursorInfo.PosX;
                    info.PosY = cursorInfo.PosY;
                    simContentsCursorFloatingViewModel.CursorCollenction.Add(info);
                }

                // blnInit true makes the cursor window treat this as a fresh layout of the
                // restored cursors.
                changeShowCusor(false, true);
            }
            else
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simContentsCursorFloatingViewModel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    ex.Error();
                }
            }
        }

        [RelayCommand]
        private void ResetGrid()
        {
            // blnReset true tells the receiver to reset cursors to the current grid. blnInit is
            // false, so it is not treated as a first layout.
            changeShowCusor(true, false);
        }

        /// <summary>
        /// This runs the virtual auto-adjust, stores the results as a new attempt, and applies
        /// blend, mask and geometry to each projector. Every layout must have a first device ID, or
        /// nothing happens.
        /// </summary>
        [RelayCommand]
        private void DoAutoGeo()
        {
            // Both the window and its view model are required. Missing ones are logged and
            // DoAutoGeo returns before anything is written.
            var simContentsCursorFloatingWin = Application.GetService<SimContentsCursorFloatingWindow>();
            SimContentsCursorFloatingViewModel simContentsCursorFloatingViewModel = null;
            if (simContentsCursorFloatingWin != null)
            {
                simContentsCursorFloatingViewModel = simContentsCursorFloatingWin.DataContext as SimContentsCursorFloatingViewModel;
            }
            // Separate lookup by the same ObjectId. The virtual project and the history list are
            // taken from this object.
            var contentsOutlineSimObject = IIAController.Controller.MasterDataManager.Default
                .GetObject(ObjectId) as ContentsOutlineSimObject;
            
            try
            {
                if (simContentsCursorFloatingWin == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simContentsCursorFloatingWin is null"));
                }
                if (simContentsCursorFloatingViewModel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simContentsCursorFloatingViewModel is null"));
                }
                if (contentsOutlineSimObject == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentsOutlineSimObject is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                ex.Error();
                return;
            }

            // Only the first ID of each layout is checked. Later empty IDs in a layout do not stop
            // the run.
            foreach (var item in contentsOutlineSimObject.PjLayoutInfo.PjLayoutList)
            {
                if (item.DevicseID.Count <= 0 || string.IsNullOrEmpty(item.DevicseID[0]))
                {
                    return;
                }
            }

            // Grid counts come from the floating window, which can differ from this page's values.
            contents.NumH = simContentsCursorFloatingViewModel.HorGridNum;
            contents.NumV = simContentsCursorFloatingViewModel.VerGridNum;

            // Fills the content's outline point list and grid counts from the floating window's
            // cursors before the virtual project is created from the same content object.
            PrepareLibCursorData();

            var workspace = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(),
                contentsOutlineSimObject.ObjId);
            // This is the live list in the content object, so entries added or removed here change
            // the project data directly.
            List<AutoAdjustHistory> historys = contentsOutlineSimObject.CamLayoutInfo.CamLayoutList[0].GeoHistory;
            // Temporary folder that the constructor filled with the point CSV and geocorrect.ini.
            var workDir = ProjectFileUtils.GetAutoAjustGeoTempDir(contents.ObjId);
            uint errorCode = 0;
            int _adjustHisIndex = 0;
            var nowTime = System.DateTime.Now;
            AutoAdjustHistory adjustHistory = new AutoAdjustHistory();
            // With an empty history the run itself is named Original. InitOrigHistoryData normally
            // creates the Original entry before this.
            if (historys.Count == 0)
            {
                adjustHistory.Name = "Original";
            }
            else if (historys.Count >= 1)
            {
                // The next attempt number comes from the last entry's name. For "Attempt3" the
                // next is Attempt4. "Original" does not parse, so the first real attempt becomes
                // Attempt1.
                if (!int.TryParse(historys[historys.Count - 1].Name.Replace("Attempt", ""), out _adjustHisIndex))
                {
                    _adjustHisIndex = 1;
                }
                else
                {
                    _adjustHisIndex++;
                }

                adjustHistory.Name = "Attempt" + _adjustHisIndex.ToString();
            }

            // Minutes-precision timestamp shown in the history grid.
            adjustHistory.UpdateTime = nowTime.ToString("yyyy-MM-dd HH:mm");
            var forlderPath = string.Format("{0}\\{1}\\{2}\\{3}", workspace, AUTO_ADJUST_HISTORY_FOLDER_NAME, "geo",
                adjustHistory.Name);
            // At the cap of 10 entries, the oldest attempt (index 1) and its folder are removed.
            // Index 0, the Original entry, is always kept. The check uses the count before the new
            // entry is added in the completion callback.
            if (historys.Count >= AUTO_ADJUST_HISTORY_MAX)
            {
                // Because the count is at least 10 here, index 1 exists. The entry's folder is
                // deleted together with the list entry.
                var deleteAdjustHistory = historys[1];
                ProjectFileUtils.SafeDeleteDirectory(
                    string.Format("{0}\\{1}\\{2}\\{3}", workspace, AUTO_ADJUST_HISTORY_FOLDER_NAME, "geo",
                        deleteAdjustHistory.Name), true);
                historys.RemoveAt(1);
            }

            // The new attempt's folder is created before the run, so the task file moves have a
            // destination.
            if (!Directory.Exists(forlderPath))
            {
                var folder = new DirectoryInfo(forlderPath);
                folder.Create();
            }

            errorCode = 0;
            var result = false;
            uint dllErrorCode = 0;

            ProgressBarWindow.ShowDialog(null, () =>
            {
                // WorkPath is replaced by the temporary folder before execution.
                var virtualAutoAdjustObj = _adjustController.CreateIIAAutoScreenProjectVirtual(contentsOutlineSimObject);
                virtualAutoAdjustObj.WorkPath = workDir;
                // Only the code returned here decides success: 0 succeeds outright and a nonzero
                // code succeeds only through the masked check below.
                errorCode = _adjustController.ExecuteAutoAdjust(virtualAutoAdjustObj);
                // Only the low 16 bits carry the library result code. EIF_E_AAS_GEO_Cur_OutOfArea there
                // still counts as success, but the history entry is marked as a warning.
                dllErrorCode = errorCode & 0x0000ffff;

                if (errorCode == 0 || dllErrorCode == (uint)EIF_AAS_Ret.EIF_E_AAS_GEO_Cur_OutOfArea)
                {
                    result = true;
                    if (dllErrorCode == (uint)EIF_AAS_Ret.EIF_E_AAS_GEO_Cur_OutOfArea)
                    {
                        adjustHistory.AdjustResult = AdjustResultTypes.Warning;
                    }
                }

                if (result)
                {
                    // Output folder of the virtual project, read before the files are moved out of
                    // it.
                    var tempWorkSpace = virtualAutoAdjustObj.WorkPath; // 仮想データフォルダのパス例：Temp\IIAAutoAdjust_20240624073828

                    var tasks = new List<Task>();
                    // Counts every device across all layouts in enumeration order. It names the
                    // destination files.
                    int projectorPos = 0;

                    foreach (var pjLayout in contentsOutlineSimObject.PjLayoutInfo.PjLayoutList)
                    {
                        foreach (var deviceID in pjLayout.DevicseID)
                        {
                            // The index is copied per iteration because the task below captures it
                            // after projectorPos has moved on. Destination files are named by
                            // enumeration order, which is what Restore and DoStoreToProjector look
                            // up.
                            var tmpPjIndex = projectorPos;
                            // Item1 and Item2 of the translated position feed the source-index
                            // formula below, together with the stack count and orientation mode.
                            var tmpProjectorIndexTuple = _adjustController.PositionTranslate(projectorPos,
                                contentsOutlineSimObject.PjLayoutInfo.PjLayoutNumH,
                                contentsOutlineSimObject.PjLayoutInfo.PjLayoutNumV,
                                contentsOutlineSimObject.PjLayoutInfo.PjLayoutNumS,
                                (ContentsOutlineObject.Layout_RenderingModeListMode)contentsOutlineSimObject.Sim_orientationModeSelectIndex);
                            var projectorIndex = 0;
                            if ((contentsOutlineSimObject.Sim_orientationModeSelectIndex ==
                                 ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.OWH_HorizontalWall)
                                || (contentsOutlineSimObject.Sim_orientationModeSelectIndex ==
                                    ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode.OWH_VerticalWall))
                            {
                                // Source files use the index that the auto-adjust output assigns
                                // by layout position. Example with NumH 3 and NumS 1: a translated
                                // position of (2, 1) gives 1*3*1 + 2*1 + 0 = 5, so projector_06 is
                                // read. The name may differ from the destination's
                                // enumeration-order index.
                                projectorIndex =
                                    tmpProjectorIndexTuple.Item2 * contentsOutlineSimObject.PjLayoutInfo.PjLayoutNumH *
                                    contentsOutlineSimObject.PjLayoutInfo.PjLayoutNumS +
                                    tmpProjectorIndexTuple.Item1 * contentsOutlineSimObject.PjLayoutInfo.PjLayoutNumS +
                                    pjLayout.DevicseID.IndexOf(deviceID);
                            }
                            else
                            {
                                // For other orientations the row stride uses PjLayoutNumV. With
                                // NumV 2, NumS 1, a tuple of (0, 1) and the first stacked ID,
                                // 1*2*1 + 0 + 0 = 2 gives projector_03. IndexOf returns the first
                                // match, so duplicate IDs in one layout share a stack offset.
                                projectorIndex =
                                    tmpProjectorIndexTuple.Item2 * contentsOutlineSimObject.PjLayoutInfo.PjLayoutNumV *
                                    contentsOutlineSimObject.PjLayoutInfo.PjLayoutNumS +
                                    tmpProjectorIndexTuple.Item1 * contentsOutlineSimObject.PjLayoutInfo.PjLayoutNumS +
                                    pjLayout.DevicseID.IndexOf(deviceID);
                            }

                            // 仮想データフォルダの例：Temp\IIAAutoAdjust_20240624073828\IIAAutoAdjust_20240624073828
                            // 仮想データフォルダにある各プロジェクタ工程での補正データ
                            var srcprojectorJsonFilePath = tempWorkSpace + "\\" + "projector_" +
                                                           (projectorIndex + 1).ToString("00") + ".prj";
                            // 作成したプロジェクトフォルダの1つのカスケード内のプロジェクタ補正ファイルのパス
                            var destprojectorJsonFilePath = forlderPath + "\\" + "projector_" +
                                                            (tmpPjIndex + 1).ToString("00") + ".prj";

                            // ジオメトリデータ(objファイル)
                            var srcAdjustLightObjPath = tempWorkSpace + "\\" + "projector_" +
                                                        (projectorIndex + 1).ToString("00") + ".obj";
                            var destAdjustLightObjPath = forlderPath + "\\" + "projector_" +
                                                         (tmpPjIndex + 1).ToString("00") + ".obj";

                            var srcAdjustLightObjPath2 = tempWorkSpace + "\\" + "projector_" +
                                                         (projectorIndex + 1).ToString("00") + ".png";
                            var destAdjustLightObjPath2 = forlderPath + "\\" + "projector_" +
                                                          (tmpPjIndex + 1).ToString("00") + ".png";

                            // エッジブレンドデータ(pngファイル)
                            var srcAdjustEdgeBlendPath = tempWorkSpace + "\\" + "nowarp_blend_" +
                                                         (projectorIndex + 1).ToString("00") + ".png";
                            var destAdjustEdgeBlendPath = forlderPath + "\\" + "nowarp_blend_" +
                                                          (tmpPjIndex + 1).ToString("00") + ".png";

                            // マスキングデータ(pngファイル)
                            var destAdjustMaskPath = forlderPath + "\\" + "nowarp_mask_" +
                                                     (tmpPjIndex + 1).ToString("00") + ".png";
                            var munalObjFilePath = string.Format("{0}\\{1}\\{2}\\{3}",
                                ProjectManager.GetInstance().SaveFolder, "SIM", "Projector", deviceID);

                            // File.Exists is false for a directory, so this always runs.
                            // DirectoryInfo.Create does nothing if the folder already exists.
                            if (!File.Exists(munalObjFilePath))
                            {
                                DirectoryInfo folder = new DirectoryInfo(munalObjFilePath);
                                folder.Create();
                            }

                            // プロジェクト設定ファイルを移動
                            if (File.Exists(srcprojectorJsonFilePath))
                            {
                                // Moving with overwrite replaces a file left at the destination.
                                // Afterwards the source no longer exists in the output folder.
                                File.Move(srcprojectorJsonFilePath, destprojectorJsonFilePath, true); // iiaalprjファイル
                            }

                            // objファイルを移動
                            if (File.Exists(srcAdjustLightObjPath))
                            {
                                File.Move(srcAdjustLightObjPath, destAdjustLightObjPath, true); // objファイル (uti形式)
                            }

                            // 投影予測png
                            if (File.Exists(srcAdjustLightObjPath2))
                            {
                                File.Move(srcAdjustLightObjPath2, destAdjustLightObjPath2, true);
                            }

                            // エッジブレンドファイルを移動
                            if (File.Exists(srcAdjustEdgeBlendPath))
                            {
                                File.Move(srcAdjustEdgeBlendPath, destAdjustEdgeBlendPath, true); // ブレンドpngファイル
                                // The per-projector copy keeps the fixed name
                                // manual_Edgeblending.png, which is the ImagePath set on the
                                // edge-blend entry below.
                                File.Copy(destAdjustEdgeBlendPath,
                                    Path.Combine(munalObjFilePath, "manual_Edgeblending.png"),
                                    true); // ブレンドpngファイル (プロジェクターごと)
                            }

                            // Each projector's device commands run in parallel. Each task only
                            // touches its own controller and ProjectorObject.
                            tasks.Add(Task.Run(() =>
                            {
                                // The task captures deviceID and tmpPjIndex from this iteration,
                                // and a missing controller makes every device call below a no-op.
                                var controller =
                                    ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController,
                                        deviceID) as ProjectorController;
                                //エッジブレンドファイルの適用
                                if (File.Exists(destAdjustEdgeBlendPath))
                                {
                                    controller?.ImportBlendPngFile(destAdjustEdgeBlendPath);
                                    controller?.SetBlendMode(1);
                                }
                                
                                string destAdjustNowarpMaskPath = Path.Combine(forlderPath, "nowarp_mask_" + (tmpPjIndex + 1).ToString("00") + ".png");
                                // A mask already in the history folder is applied first. The
                                // second import below uses the file after SendMarginSettingByPrj
                                // has had a chance to rewrite it.
                                if (File.Exists(destAdjustNowarpMaskPath))
                                {
                                    controller?.ImportMaskPngFile(destAdjustNowarpMaskPath);
                                    // The mask from the history folder is applied in the mode
                                    // given by AutoMasking. SendMarginSettingByPrj below may
                                    // regenerate it from the prj masking lines.
                                    controller?.SetMaskingMode(contentsOutlineSimObject.AutoMasking);
                                }

                                if (File.Exists(destAdjustLightObjPath))
                                {
                                    controller?.ImportObjFile(destAdjustLightObjPath);
                                    controller?.SetGeometryMode(2);
                                }

                                // Without a projector object the warp, edge-blend and mask updates
                                // are all skipped for this device.
                                var projectorObj =IIAController.Controller.MasterDataManager.Default.GetObject(deviceID) as ProjectorObject;
                                if (projectorObj != null)
                                {
                                    projectorObj.AdjustInfo.OrigGeoSwitchState = true;
                                    projectorObj.AdjustInfo.OrigBlendSwitchState = true;
                                    // Each of the three warp slots is guaranteed a Geometory entry
                                    // with geometry enabled, creating an empty slot when needed.
                                    // DoStoreToProjector later casts AdjustDataList[0] of each
                                    // slot to WarpAdjustData.
                                    for (int i = 0; i < 3; ++i)
                                    {
                                        if (projectorObj.AdjustInfo.WarpHistoryList[i] == null)
                                        {
                                            projectorObj.AdjustInfo.WarpHistoryList[i] = new AdjustHistory();
                                        }

                                        var hasGeoData = false;
                                        foreach (var adjustDataList in projectorObj.AdjustInfo.WarpHistoryList[i]
                                                     .AdjustDataList)
                                        {
                                            if (adjustDataList.AdjustDataType == AdjustDataTypes.WarpData)
                                            {
                                                hasGeoData = true;
                                                break;
                                            }
                                        }

                                        if (!hasGeoData)
                                        {
                                            var geoData = new WarpAdjustData();
                                            geoData.AdjustDataType = AdjustDataTypes.WarpData;
                                            geoData.IsGeoEnable = 1;
                                            projectorObj.AdjustInfo.WarpHistoryList[i].AdjustDataList.Add(geoData);
                                        }
                                    }

                                    EdgeBlendingAdjustData ebAdjustData = null;

                                    if (File.Exists(destprojectorJsonFilePath))
                                    {
                                        // Stays null when the prj file was not moved here or the
                                        // controller is missing, which leads to the logged error.
                                        ebAdjustData =
                                            controller?.ReadEdgeBlendDataByFile(destprojectorJsonFilePath);
                                    }

                                    if (ebAdjustData != null)
                                    {
                                        ebAdjustData.EbSetting.Enable = true;
                                        ebAdjustData.ImagePath = "manual_Edgeblending.png";
                                        ebAdjustData.AutoFlg = true;
                                        // The edge-blend history keeps only the latest entry. It
                                        // points at the per-projector copy
                                        // "manual_Edgeblending.png" made above.
                                        projectorObj.AdjustInfo.EbHistory.AdjustDataList.Clear();
                                        projectorObj.AdjustInfo.EbHistory.AdjustDataList.Add(ebAdjustData);
                                    }
                                    else
                                    {
                                        try
                                        {
                                            throw new InvalidOperationException(DebugInfo.FormatMessage("ebAdjustData is null"));
                                        }
                                        catch (InvalidOperationException ex)
                                        {
                                            ex.Error();
                                        }
                                    }

                                    // Sets the masking mode on the device and may write the mask
                                    // PNG at the history path used for the import that follows.
                                    SendMarginSettingByPrj(destprojectorJsonFilePath, deviceID, destAdjustNowarpMaskPath);

                                    if (File.Exists(destAdjustMaskPath))
                                    {
                                        controller?.ImportMaskPngFile(destAdjustMaskPath);
                                        // After regeneration the mask is imported again and
                                        // masking mode 1 is set. The copy in the per-projector
                                        // folder is named from AutoMasking - 1.
                                        controller?.SetMaskingMode(1);
                                        File.Copy(destAdjustMaskPath,
                                            Path.Combine(munalObjFilePath,
                                                "manual_Mask_" + (contentsOutlineSimObject.AutoMasking - 1) + ".png"),
                                            true); // ブレンドpngファイル (プロジェクターごと)
                                    }
                                }
                            }));

                            // Advanced after the task is created, so each task keeps the index
                            // captured in tmpPjIndex.
                            ++projectorPos;
                        }
                    }

                    // 待たないと作成したプロジェクトフォルダのプロジェクタ補正ファイル群が見つからない
                    Task.WaitAll(tasks.ToArray());
                }

                // The virtual project is released whether or not the adjustment succeeded. This
                // happens only after WaitAll, because the tasks read files the adjustment
                // produced.
                _adjustController.ReleaseIIAAutoScreenProjectVirtual(virtualAutoAdjustObj);
            }, () =>
            {
                // result is written by the work delegate and read here after it finished.
                if (result)
                {
                    // マニュアル調整トリガー
                    IsInit = true;
                    EdgeBlending = true;
                    IsInit = false;
                    // The history entry is added only after a successful run, on the completion
                    // callback. A failed run leaves its created folder without an entry.
                    historys.Add(adjustHistory);
                    // Rebuilds the grid so the new attempt shows with its name, time and OK or
                    // warning result.
                    RefreshHistoryView();
                    ShowGuideType = 2;
                    IsWarpDataSaved = false;
                    IsAutoAdjExecute = true;

                    // プロジェクターPrjのオーバーラップ値を画面回り込みの%値に反映
                    GetAutoOverlapValue(forlderPath);

                    var simContentsCursorFloatingWindow = Application.GetService<SimContentsCursorFloatingWindow>();
                    if (simContentsCursorFloatingWindow != null)
                    {
                        simContentsCursorFloatingWindow.ShowGuideLine(ShowGuideType);
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("simContentsCursorFloatingWin is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            ex.Error();
                        }
                    }

                    
                    if (dllErrorCode == (uint)EIF_AAS_Ret.EIF_E_AAS_GEO_Cur_OutOfArea)
                    {
                        // The title and content are passed as text keys, not translated strings.
                        MessageBoxWindow.ShowWarningDialog(null, 
                            "WM_O_GB_OutOfArea_Title", "WM_O_GB_OutOfArea_Content");
                    }
                    else
                    {
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success,
                            LanguageUtils.GetLanguageText("O_CA_GB_Msg_Completed"), "");
                    }
                }
                else
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error,
                        LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "");
                }
            }, LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));

            // ジオメトリアジャストトリガー
            if (result)
            {
                // This runs after the dialog has closed. The new attempt is then the last history
                // entry, and its cursor positions are recorded into it.
                CursorSave(contents.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count - 1);
            }
        }
        
        /// <summary>
        /// This rebuilds the masking state of one projector from the [MASKING_SETTING] section of
        /// its prj file, and may write a mask PNG to destImagePath. The saved "Masking" value for
        /// the projector is also replaced with the current AutoMasking.
        /// </summary>
        private void SendMarginSettingByPrj(string prjFilePath, string pjObjId, string destImagePath)
        {
            // (ゲイン、Blending、Mask共用)プロジェクター情報の取得
            if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(pjObjId))
            {
                // Only an existing "Masking" key is replaced. Projectors without saved settings or
                // without that key are left as they are.
                var dic = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[pjObjId];
                if (dic.ContainsKey("Masking"))
                {
                    dic["Masking"] = new IIAPjCmdValueSet
                    {
                        valueIdx = contents.AutoMasking
                    };
                }
            }

            ProjectorObject projectorObj =IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId) as ProjectorObject;
            // The controller may be null. Mode changes are then skipped but the projector object
            // is still updated.
            var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjObjId) as ProjectorController;

            if (projectorObj == null)
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("projectorObj is null"));
                }
                catch (InvalidOperationException ex)
                {
                    ex.Error();
                }
                return;
            }

            // Masking is off when margins are disabled or AutoMasking is below 1; the constructor
            // sets AutoMasking to 0. The device mask is switched off and each of the three mask
            // slots that has data is disabled.
            if (contents.MarginEnable == false || contents.AutoMasking < 1)
            {
                controller?.SetMaskingMode(0);
                projectorObj.AdjustInfo.OrigMaskSwitchState = false;
                // Only slot entries whose first adjust data is MaskAdjustData are disabled.
                for (int i = 0; i < 3; i++)
                {
                    if (projectorObj.AdjustInfo.MaskBmpHistoryList[i] != null
                    && projectorObj.AdjustInfo.MaskBmpHistoryList[i] != null
                    && projectorObj.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList.Count() != 0)
                    {
                        MaskAdjustData adjustData = projectorObj.AdjustInfo.MaskBmpHistoryList[i].AdjustDataList[0] as MaskAdjustData;
                        
                        if (adjustData != null)
                        {
                            adjustData.MaskSetting.Enable = false;
                        }
                    }
                }
                
                
                return;
            }

            // Masking is marked on only once margins are enabled and AutoMasking is at least 1.
            projectorObj.AdjustInfo.OrigMaskSwitchState = true;

            // prjファイルからマスキング情報の取得
            var controlMode = 0;
            double leftEnd1XA = 0;
            double leftEnd1YA = 0;
            double leftEnd2XA = 0;
            double leftEnd2YA = 0;
            double upperEnd1XA = 0;
            double upperEnd1YA = 0;
            double upperEnd2XA = 0;
            double upperEnd2YA = 0;
            double rightEnd1XA = 0;
            double rightEnd1YA = 0;
            double rightEnd2XA = 0;
            double rightEnd2YA = 0;
            double lowerEnd1XA = 0;
            double lowerEnd1YA = 0;
            double lowerEnd2XA = 0;
            double lowerEnd2YA = 0;
            IIALineMaskInfo leftLineMaskInfo = new IIALineMaskInfo();
            IIALineMaskInfo upperLineMaskInfo = new IIALineMaskInfo();
            IIALineMaskInfo rightLineMaskInfo = new IIALineMaskInfo();
            IIALineMaskInfo lowerLineMaskInfo = new IIALineMaskInfo();
            // File.OpenText throws when the prj file does not exist. Callers reach this even when
            // they skipped the file themselves.
            var marginPrjFile = File.OpenText(prjFilePath);
            if (marginPrjFile != null)
            {
                bool foundMarginInfo = false;
                string? line;
                while ((line = marginPrjFile.ReadLine()) != null)
                {
                    // A line only counts as a key when it starts with that text. Every matching
                    // line after the section header is read.
                    if (line.IndexOf("[MASKING_SETTING]") == 0)
                    {
                        foundMarginInfo = true;
                    }

                    if (foundMarginInfo)
                    {
                        if (line.IndexOf("ControlMode") == 0)
                        {
                            // ControlMode 0 stops reading. The ends stay 0 and no mask is created,
                            // because controlMode is checked again below.
                            controlMode = Convert.ToInt32(line.Split('=')[1]);
                            if (controlMode >= 1)
                            {
                                continue;
                            }
                            else
                            {
                                break;
                            }
                        }
                        // Suffix 0 feeds the left line, 1 the upper, 2 the right and 3 the lower.
                        // An ENABLE value counts as available only when it parses to exactly 1.
                        if (line.IndexOf("ENABLE_0") == 0)
                        {
                            var settingItem = line.Split('=');
                            leftLineMaskInfo.isAvailable = Convert.ToInt32(settingItem[1]) == 1;
                        }
                        else if (line.IndexOf("END1_X_0") == 0)
                        {
                            leftEnd1XA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END1_Y_0") == 0)
                        {
                            leftEnd1YA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END2_X_0") == 0)
                        {
                            leftEnd2XA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END2_Y_0") == 0)
                        {
                            leftEnd2YA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("ENABLE_1") == 0)
                        {
                            var settingItem = line.Split('=');
                            upperLineMaskInfo.isAvailable = Convert.ToInt32(settingItem[1]) == 1;
                        }
                        else if (line.IndexOf("END1_X_1") == 0)
                        {
                            upperEnd1XA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END1_Y_1") == 0)
                        {
                            upperEnd1YA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END2_X_1") == 0)
                        {
                            upperEnd2XA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END2_Y_1") == 0)
                        {
                            upperEnd2YA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("ENABLE_2") == 0)
                        {
                            var settingItem = line.Split('=');
                            rightLineMaskInfo.isAvailable = Convert.ToInt32(settingItem[1]) == 1;
                        }
                        else if (line.IndexOf("END1_X_2") == 0)
                        {
                            rightEnd1XA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END1_Y_2") == 0)
                        {
                            rightEnd1YA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END2_X_2") == 0)
                        {
                            rightEnd2XA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END2_Y_2") == 0)
                        {
                            rightEnd2YA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("ENABLE_3") == 0)
                        {
                            var settingItem = line.Split('=');
                            lowerLineMaskInfo.isAvailable = Convert.ToInt32(settingItem[1]) == 1;
                        }
                        else if (line.IndexOf("END1_X_3") == 0)
                        {
                            lowerEnd1XA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END1_Y_3") == 0)
                        {
                            lowerEnd1YA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END2_X_3") == 0)
                        {
                            lowerEnd2XA = Convert.ToDouble(line.Split('=')[1]);
                        }
                        else if (line.IndexOf("END2_Y_3") == 0)
                        {
                            lowerEnd2YA = Convert.ToDouble(line.Split('=')[1]);
                        }
                    }
                }

                // Without a masking section, the four lines default to the projector's own frame
                // edges with lines disabled. For 1920x1080 these are left (0,0)-(0,1080), upper
                // (0,0)-(1920,0), right (1920,0)-(1920,1080) and lower (0,1080)-(1920,1080).
                if (!foundMarginInfo)
                {
                    controlMode = 1;
                    // 左
                    leftLineMaskInfo.isAvailable = false;
                    leftEnd1XA = 0;
                    leftEnd1YA = 0;
                    leftEnd2XA = 0;
                    leftEnd2YA = projectorObj.ProjectorInfo.ResolutionHeight;

                    // 上
                    upperLineMaskInfo.isAvailable = false;
                    upperEnd1XA = 0;
                    upperEnd1YA = 0;
                    upperEnd2XA = projectorObj.ProjectorInfo.ResolutionWidth;
                    upperEnd2YA = 0;

                    // 右
                    rightLineMaskInfo.isAvailable = false;
                    rightEnd1XA = projectorObj.ProjectorInfo.ResolutionWidth;
                    rightEnd1YA = 0;
                    rightEnd2XA = projectorObj.ProjectorInfo.ResolutionWidth;
                    rightEnd2YA = projectorObj.ProjectorInfo.ResolutionHeight;

                    // 下
                    lowerLineMaskInfo.isAvailable = false;
                    lowerEnd1XA = 0;
                    lowerEnd1YA = projectorObj.ProjectorInfo.ResolutionHeight;
                    lowerEnd2XA = projectorObj.ProjectorInfo.ResolutionWidth;
                    lowerEnd2YA = projectorObj.ProjectorInfo.ResolutionHeight;
                }

                // The reader is closed once the whole file or the masking section has been read.
                marginPrjFile.Dispose();
                marginPrjFile = null;
            }

            // Since the earlier return already needs AutoMasking of at least 1, this mainly tests
            // controlMode. ControlMode=0 in the file skips the PNG and leaves every mask slot
            // unchanged.
            if (controlMode > 0 && contents.AutoMasking > 0)
            {
                // The mask is drawn at the projector's full resolution from the four line pairs.
                var openCvUtilController = new OpencvUtilController();

                OpencvPoint endPoint0 = new OpencvPoint
                {
                    X = leftEnd1XA,
                    Y = leftEnd1YA
                };

                OpencvPoint endPoint1 = new OpencvPoint
                {
                    X = leftEnd2XA,
                    Y = leftEnd2YA
                };

                OpencvPoint endPoint2 = new OpencvPoint
                {
                    X = upperEnd1XA,
                    Y = upperEnd1YA
                };

                OpencvPoint endPoint3 = new OpencvPoint
                {
                    X = upperEnd2XA,
                    Y = upperEnd2YA
                };

                OpencvPoint endPoint4 = new OpencvPoint
                {
                    X = rightEnd1XA,
                    Y = rightEnd1YA
                };

                OpencvPoint endPoint5 = new OpencvPoint
                {
                    X = rightEnd2XA,
                    Y = rightEnd2YA
                };

                OpencvPoint endPoint6 = new OpencvPoint
                {
                    X = lowerEnd1XA,
                    Y = lowerEnd1YA
                };

                OpencvPoint endPoint7 = new OpencvPoint
                {
                    X = lowerEnd2XA,
                    Y = lowerEnd2YA
                };

                // CreateMaskPng takes the upper pair first, then left, right and lower.
                openCvUtilController.CreateMaskPng(endPoint2, endPoint3, endPoint0, endPoint1,
                    endPoint4, endPoint5, endPoint6, endPoint7,
                    (int)projectorObj.ProjectorInfo.ResolutionWidth,
                    (int)projectorObj.ProjectorInfo.ResolutionHeight, destImagePath);
                // AutoMasking selects mask slot AutoMasking - 1. A new slot is given one
                // MaskAdjustData so the block below can enable it.
                if (projectorObj.AdjustInfo.MaskBmpHistoryList[contents.AutoMasking - 1] == null)
                {
                    projectorObj.AdjustInfo.MaskBmpHistoryList[contents.AutoMasking - 1] = new AdjustHistory();

                    MaskAdjustData maskAdjustData = new MaskAdjustData();
                    maskAdjustData.AdjustDataType = AdjustDataTypes.MaskAdjustData;
                    projectorObj.AdjustInfo.MaskBmpHistoryList[contents.AutoMasking - 1].AdjustDataList.Add(maskAdjustData);
                }

                if (projectorObj.AdjustInfo.MaskBmpHistoryList[contents.AutoMasking - 1] != null
                    && projectorObj.AdjustInfo.MaskBmpHistoryList[contents.AutoMasking - 1].AdjustDataList.Count() != 0)
                {
                    MaskAdjustData adjustData = projectorObj.AdjustInfo.MaskBmpHistoryList[contents.AutoMasking - 1].AdjustDataList[0] as MaskAdjustData;
                    if (adjustData != null)
                    {
                        adjustData.MaskSetting.Enable = true;
                        // Records the chosen slot index, for example 0 when AutoMasking is 1.
                        projectorObj.AdjustInfo.MaskSaveInIndex = contents.AutoMasking - 1;
                        adjustData.IsInitLine = true;
                        adjustData.IsLineEnable = true;
                        adjustData.IsLineInvert = false;
                        // The line ends are truncated to whole pixels: 1919.7 becomes 1919.
                        adjustData.LineLeftPoint1 = new System.Drawing.Point((int)leftEnd1XA, (int)leftEnd1YA);
                        adjustData.LineLeftPoint2 = new System.Drawing.Point((int)leftEnd2XA, (int)leftEnd2YA);
                        adjustData.LineRightPoint1 = new System.Drawing.Point((int)rightEnd1XA, (int)rightEnd1YA);
                        adjustData.LineRightPoint2 = new System.Drawing.Point((int)rightEnd2XA, (int)rightEnd2YA);
                        adjustData.LineUpperPoint1 = new System.Drawing.Point((int)upperEnd1XA, (int)upperEnd1YA);
                        adjustData.LineUpperPoint2 = new System.Drawing.Point((int)upperEnd2XA, (int)upperEnd2YA);
                        adjustData.LineLowerPoint1 = new System.Drawing.Point((int)lowerEnd1XA, (int)lowerEnd1YA);
                        adjustData.LineLowerPoint2 = new System.Drawing.Point((int)lowerEnd2XA, (int)lowerEnd2YA);
                    }
                }
                
            }
        }

        /// <summary>
        /// This copies the floating window's cursors into GeoHistory[historyIndex], then selects
        /// the last history entry and stores the current grid, margin and screen settings in it.
        /// Callers pass the last index, or 0 for the Original entry.
        /// </summary>
        private void CursorSave(int historyIndex)
        {
            // Both the window and its view model must exist. If one is missing, the error is
            // logged and nothing is saved.
            var simContentsCursorFloatingWin = Application.GetService<SimContentsCursorFloatingWindow>();
            SimContentsCursorFloatingViewModel simContentsCursorFloatingViewModel = null;
            if (simContentsCursorFloatingWin != null)
            {
                simContentsCursorFloatingViewModel = simContentsCursorFloatingWin.DataContext as SimContentsCursorFloatingViewModel;
            }

            try
            {
                if (simContentsCursorFloatingWin == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simContentsCursorFloatingWin is null"));
                }
                if (simContentsCursorFloatingViewModel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simContentsCursorFloatingViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                ex.Error();
                return;
            }

            // contents.CursorInfoList is emptied here. The copies below go only into the given
            // history entry.
            contents.CursorInfoList.Clear();


            foreach (var crossCursorInfo in simContentsCursorFloatingViewModel.CursorCollenction)
            {
                var cursorinfo = new CursorInfo();
                cursorinfo.CursorID = crossCursorInfo.CursorID;
                // New IIAPoint objects are made, so later edits in the floating window do not
                // change the saved entry.
                cursorinfo.ScreenCursorPos = new IIAPoint
                {
                    X = crossCursorInfo.ScreenCursorPos.X,
                    Y = crossCursorInfo.ScreenCursorPos.Y
                };
                cursorinfo.PosX = crossCursorInfo.PosX;
                cursorinfo.PosY = crossCursorInfo.PosY;
                // Cursors are appended, so the target entry is expected to hold none yet.
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[historyIndex].CursorInfoList.Add(cursorinfo);
            }

            // Selection always moves to the last entry, whatever historyIndex was. With only the
            // Original entry, index 0 is both targets.
            contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex = contents.CamLayoutInfo.CamLayoutList[0]
                .GeoHistory.Count - 1;
            // Grid counts come from this page's properties, not from the floating window values
            // used by DoAutoGeo.
            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0]
                    .GeoSelectHistoryIndex]
                .NumH = HorGridNum;
            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0]
                    .GeoSelectHistoryIndex]
                .NumV = VerGridNum;

            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0]
                .GeoSelectHistoryIndex].MarginEnbale = MarginSetting;
            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0]
                .GeoSelectHistoryIndex].ScreenType = ScreenType;

            // Margin points are also appended to the selected entry as copies.
            for (int i = 0; i < contents.MarginSettings.Count; i++)
            {
                IIAPoint point = new IIAPoint
                {
                    X = contents.MarginSettings[i].X,
                    Y = contents.MarginSettings[i].Y
                };
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0]
                    .GeoSelectHistoryIndex].MarginSettings.Add(point);
            }
        }

        #region 履歴処理

        private void RefreshHistoryView()
        {
            // Reads the history through a fresh lookup by ObjectId. If it is not a
            // ContentsOutlineSimObject, the grid keeps its old rows.
            var content = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineSimObject;
            if (content != null)
            {
                DataGridItemSource.Clear();
                CamLayout cameralayout = content.CamLayoutInfo.CamLayoutList[0];
                foreach (var item in cameralayout.GeoHistory)
                {
                    Views.Pages.Contents.ExecuteResult executeResult = new Views.Pages.Contents.ExecuteResult();
                    // The first entry is always shown as the Original. Later entries show the
                    // number that follows "Attempt" in their name.
                    if (cameralayout.GeoHistory.IndexOf(item) == 0)
                    {
                        executeResult.Date = item.UpdateTime;
                        executeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Original");
                        executeResult.Result = "---";
                        executeResult.ResultColor = new SolidColorBrush(Colors.White);
                    }
                    else
                    {
                        // For "Attempt12" the shown number is 12.
                        string index = item.Name.Replace(@"Attempt", "");
                        executeResult.Date = item.UpdateTime;
                        executeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Attempt") + index;
                        // Warning is set by DoAutoGeo when the library reported a cursor out of
                        // area.
                        if (item.AdjustResult == AdjustResultTypes.Warning)
                        {
                            executeResult.Result = LanguageUtils.GetLanguageText("O_CA_CL_Reliability_Fair");
                            executeResult.ResultColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFEB8E03"));
                        }
                        else
                        {
                            executeResult.Result = LanguageUtils.GetLanguageText("GL_OK");
                            executeResult.ResultColor = new SolidColorBrush(Colors.White);
                        }
                    }

                    DataGridItemSource.Add(executeResult);
                }
            }
        }
        #endregion

        [RelayCommand]
        public void DoStoreToProjector()
        {
            // The dialog lists the slots PC1, PC2 and PC3. SelectPcList holds the chosen names.
            var dlg = new SaveGeometryDataWindow();
            if (dlg.Owner == null)
            {
                // If no owner is set, the dialog is owned by the main navigation window.
                var window = (Window)Application.GetService<INavigationWindow>();
                dlg.Owner = window;
            }
            // Only an explicit true stores. False or null takes the cancel branch below.
            var ret = dlg.ShowDialog();
            if (ret == true)
            {
                // list[0] is read for every projector, so the dialog is expected to return at
                // least one slot when confirmed.
                var list = dlg.SelectPcList;
                var workspace = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(), contents.ObjId);
                // Uses the selected history entry, which Restore or CursorSave last set.
                var adjustHistory = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[
                    contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex];
                var forlderPath = string.Format("{0}\\{1}\\{2}\\{3}", workspace, AUTO_ADJUST_HISTORY_FOLDER_NAME,
                    "geo", adjustHistory.Name);
                int objIndex = 0;
                // Reset before the run so an older failure does not select the error message.
                WarpDataMemSendRet = 0;
                ProgressBarWindow.ShowDialog(null, () =>
                    {
                        foreach (var pjLayout in contents.PjLayoutInfo.PjLayoutList)
                        {
                            foreach (var deviceID in pjLayout.DevicseID)
                            {
                                ProjectorObject projectorObj =
                                    IIAController.Controller.MasterDataManager.Default
                                        .GetObject(deviceID) as ProjectorObject;
                                if (projectorObj != null)
                                {
                                    // The first selected slot decides GeoSaveInIndex. PC1, PC2 and
                                    // PC3 map to 0, 1 and 2.
                                    if (list[0] == "PC1")
                                    {
                                        projectorObj.AdjustInfo.GeoSaveInIndex = 0;
                                    }
                                    else if (list[0] == "PC2")
                                    {
                                        projectorObj.AdjustInfo.GeoSaveInIndex = 1;
                                    }
                                    else if (list[0] == "PC3")
                                    {
                                        projectorObj.AdjustInfo.GeoSaveInIndex = 2;
                                    }

                                    // The OBJ file is taken by enumeration position, matching the
                                    // destination names written by DoAutoGeo.
                                    var adjustLightObjPath =
                                        forlderPath + "\\" + "projector_" + (objIndex + 1).ToString("00") + ".obj";
                                    // The same per-projector folder that holds the manual blend
                                    // and mask copies.
                                    var destfolderPath = string.Format("{0}\\{1}\\{2}\\{3}",
                                        ProjectManager.GetInstance().SaveFolder, "SIM", "Projector", deviceID);

                                    ((WarpAdjustData)projectorObj.AdjustInfo.WarpHistoryList[0].AdjustDataList[0])
                                        .IsGeoEnable = 1;
                                    ((WarpAdjustData)projectorObj.AdjustInfo.WarpHistoryList[1].AdjustDataList[0])
                                            .IsGeoEnable =
                                        1;
                                    ((WarpAdjustData)projectorObj.AdjustInfo.WarpHistoryList[2].AdjustDataList[0])
                                            .IsGeoEnable =
                                        1;

                                    // The geometry is converted to a fixed 121 x 76 grid for every
                                    // selected slot. Slot n is written to manual_Geo_n.obj.
                                    if (File.Exists(adjustLightObjPath))
                                    {
                                        if (list.Contains("PC1"))
                                        {
                                            GeoObjFileUtils.ConvertToStandardObjFile(adjustLightObjPath,
                                                destfolderPath + "\\manual_Geo_0.obj",
                                                munalObjHorNum, munalObjVerNum);
                                        }

                                        if (list.Contains("PC2"))
                                        {
                                            GeoObjFileUtils.ConvertToStandardObjFile(adjustLightObjPath,
                                                destfolderPath + "\\manual_Geo_1.obj",
                                                munalObjHorNum, munalObjVerNum);
                                        }

                                        if (list.Contains("PC3"))
                                        {
                                            GeoObjFileUtils.ConvertToStandardObjFile(adjustLightObjPath,
                                                destfolderPath + "\\manual_Geo_2.obj",
                                                munalObjHorNum, munalObjVerNum);
                                        }
                                    }

                                    // objIndex advances only for projectors found in master data.
                                    // File numbering assumes every device ID resolves.
                                    ++objIndex;
                                }
                            }
                        }
                    }, () => { }, LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                    LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));
                if (WarpDataMemSendRet != 0)
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error,
                        LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "");
                }
                else
                {
                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success,
                        LanguageUtils.GetLanguageText("O_CA_GB_SG_Finish"), "");
                }
            }
            else
            {
                // Cancel only changes saved settings that already have a "Geo" key. Projector
                // files and device state are left as they are.
                foreach (var pjLayout in contents.PjLayoutInfo.PjLayoutList)
                {
                    foreach (var deviceID in pjLayout.DevicseID)
                    {
                        if (ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings.ContainsKey(deviceID))
                        {
                            var dic = ProjectManager.GetInstance().BeforeAutoAdjustProjectorSettings[deviceID];
                            if (dic.ContainsKey("Geo"))
                            {
                                // On cancel, the saved "Geo" setting of each projector is set to
                                // 0.
                                dic["Geo"] = new IIAPjCmdValueSet
                                {
                                    valueIdx = 0
                                };
                            }
                        }
                    }
                }
            }

            // This is set on both save and cancel, so the deactivation warning does not ask again.
            IsWarpDataSaved = true;
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call runs first, so bindings see the new value before any side effect runs.
            base.OnPropertyChanged(e);
            // While IsInit is set, all property side effects are skipped. Code that changes
            // several linked properties at once raises IsInit around the change to avoid re-entry.
            if (IsInit)
            {
                return;
            }

            // A clamped assignment changes the value again and notifies once more, and that pass
            // runs the cases below with the clamped count.
            if (e.PropertyName == "HorGridNum")
            {
                // The cursor grid is capped at MAX_CUSOR_NUM (300) points. With VerGridNum 10 and
                // HorGridNum 31 (310 points), HorGridNum drops to 30. That assignment re-enters
                // this handler, but the product is then within the cap.
                if (MAX_CUSOR_NUM < HorGridNum * VerGridNum)
                {
                    HorGridNum = MAX_CUSOR_NUM / VerGridNum;
                }
            }
            else if (e.PropertyName == "VerGridNum")
            {
                if (MAX_CUSOR_NUM < HorGridNum * VerGridNum)
                {
                    VerGridNum = MAX_CUSOR_NUM / HorGridNum;
                }
            }

            // プロジェクターの解像度取得　カーソルの座標が直接プロジェクター座標で表すため
            var firstDeviceId = contents.PjLayoutInfo.PjLayoutList.FirstOrDefault()?.DevicseID.FirstOrDefault();
            var projectorObj = string.IsNullOrEmpty(firstDeviceId)
                ? null
                : IIAController.Controller.MasterDataManager.Default
                    .GetObject(firstDeviceId) as ProjectorObject;
            try
            {
                // Without that projector, every case below is skipped after logging, including
                // MarginSetting and EdgeBlending.
                if (projectorObj == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("projectorObj is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                ex.Error();
                return;
            }
            var sizeWidth = projectorObj.ProjectorInfo.ResolutionWidth;
            var sizeHeight = projectorObj.ProjectorInfo.ResolutionHeight;
            switch (e.PropertyName)
            {
                case "MarginSetting":
                    changeMarginEnable();
                    break;
                case "EdgeBlending":
                    changeBlendingEnable();
                    break;
                // Coordinate changes have no side effect here.
                case "Coordinate":
                    break;
                case "HorGridNum":
                case "VerGridNum":
                case "TargetValue":
                    // Counts below 2 leave cursors, contents and button states unchanged.
                    if (HorGridNum < 2 || VerGridNum < 2)
                    {
                        return;
                    }
                    
                    // The default arguments draw without reset or initial layout. The InsertType
                    // set by AddCursors travels in the message.
                    changeShowCusor();
                    contents.NumH = HorGridNum;
                    contents.NumV = VerGridNum;

                    // Insert stays enabled only if doubling this axis (2n-1 lines) still fits
                    // within 300 points. In camera coordinates with more than one target it is
                    // disabled regardless.
                    if ((HorGridNum * 2 - 1) * VerGridNum > MAX_CUSOR_NUM || (Coordinate == 0 && TargetList.Count > 1))
                    {
                        HorInsertBtnEnable = false;
                    }
                    else
                    {
                        HorInsertBtnEnable = true;
                    }

                    if ((VerGridNum * 2 - 1) * HorGridNum > MAX_CUSOR_NUM || (Coordinate == 0 && TargetList.Count > 1))
                    {
                        VerInsertBtnEnable = false;
                    }
                    else
                    {
                        VerInsertBtnEnable = true;
                    }

                    // Example: 5 with a minimum of 2 gives (5+1)/2 = 3, so delete is enabled. 7
                    // with a minimum of 5 gives 4, so it is disabled.
                    if (HorGridNum % 2 == 0 || (HorGridNum + 1) / 2 < MinHorGridNum)
                    {
                        HorDeleteBtnEnable = false;
                    }
                    else
                    {
                        HorDeleteBtnEnable = true;
                    }

                    if (VerGridNum % 2 == 0 || (VerGridNum + 1) / 2 < MinVerGridNum)
                    {
                        VerDeleteBtnEnable = false;
                    }
                    else
                    {
                        VerDeleteBtnEnable = true;
                    }

                    break;
                case "ShowGuideType":
                    // Keeps the content's guide type in step with the page.
                    contents.ShowGuideType = ShowGuideType;
                    break;
                case "SelectedHistoryIndex":
                    if (SelectedHistoryIndex >= 0)
                    {
                        RestoreEnable = true;
                    }

                    break;

                case "OverlapHorNum":
                    contents.PjLayoutInfo.BlendingX_Overlap = this.OverlapHorNum;
                    IsInit = true;
                    // Percent to pixels, rounded to 0 decimals. 10% of a 1920-wide projector gives
                    // 192. IsInit is raised so that setting the pixel property does not convert
                    // back and overwrite the percent.
                    OverlapHorNumPixel = Utilities.Utilities.GetNumberDouble(this.OverlapHorNum / 100 * sizeWidth, 0);
                    contents.PjLayoutInfo.BlendingX_Overlap_Pixel = OverlapHorNumPixel;
                    IsInit = false;
                    break;
                case "OverlapVerNum":
                    contents.PjLayoutInfo.BlendingY_Overlap = OverlapVerNum;
                    IsInit = true;
                    // Example: 5 percent of a 1080 high projector gives 54 pixels.
                    OverlapVerNumPixel = Utilities.Utilities.GetNumberDouble(this.OverlapVerNum / 100 * sizeHeight, 0);
                    contents.PjLayoutInfo.BlendingY_Overlap_Pixel = OverlapVerNumPixel;
                    IsInit = false;

                    break;
                case "OverlapHorNumPixel":
                    contents.PjLayoutInfo.BlendingX_Overlap_Pixel = OverlapHorNumPixel;
                    IsInit = true;
                    // Pixels to percent, rounded to 4 decimals of the ratio. 192 / 1920 = 0.1000,
                    // which gives 10.
                    OverlapHorNum = Utilities.Utilities.GetNumberDouble((OverlapHorNumPixel / sizeWidth), 4) * 100;
                    contents.PjLayoutInfo.BlendingX_Overlap = OverlapHorNum;
                    IsInit = false;
                    break;
                case "OverlapVerNumPixel":
                    contents.PjLayoutInfo.BlendingY_Overlap_Pixel = OverlapVerNumPixel;
                    IsInit = true;
                    // Example: 54 / 1080 = 0.0500, which gives 5.
                    OverlapVerNum = Utilities.Utilities.GetNumberDouble((OverlapVerNumPixel / sizeHeight), 4) * 100;
                    contents.PjLayoutInfo.BlendingY_Overlap = OverlapVerNum;
                    IsInit = false;

                    break;
                // Auto changes re-run CheckEnablePixel, which also recalculates the pixel value
                // from the percent while IsInit is raised.
                case "OverlapHorAuto":
                    CheckEnablePixel();
                    contents.PjLayoutInfo.BlendingX_Overlap_Auto = OverlapHorAuto;
                    break;
                case "OverlapVerAuto":
                    CheckEnablePixel();
                    contents.PjLayoutInfo.BlendingY_Overlap_Auto = OverlapVerAuto;
                    break;
            }
        }

        /// <summary>
        /// The same rules as in OnPropertyChanged apply, except that here insert stops when the
        /// product reaches 300, not only when it passes it.
        /// </summary>
        private void checkGridSettingEnable()
        {
            // In camera coordinates with more than one target, all four grid buttons are disabled.
            if (Coordinate == 0 && TargetList.Count > 1)
            {
                HorInsertBtnEnable = false;
                VerInsertBtnEnable = false;
                HorDeleteBtnEnable = false;
                VerDeleteBtnEnable = false;
            }
            else
            {
                // With VerGridNum 10 and HorGridNum 15, inserting gives 29 * 10 = 290, so insert
                // stays enabled. With HorGridNum 16 it gives 310 and is disabled.
                if ((HorGridNum * 2 - 1) * VerGridNum >= MAX_CUSOR_NUM)
                {
                    HorInsertBtnEnable = false;
                }
                else
                {
                    HorInsertBtnEnable = true;
                }

                if ((VerGridNum * 2 - 1) * HorGridNum >= MAX_CUSOR_NUM)
                {
                    VerInsertBtnEnable = false;
                }
                else
                {
                    VerInsertBtnEnable = true;
                }

                if (HorGridNum % 2 == 0 || (HorGridNum + 1) / 2 < MinHorGridNum)
                {
                    HorDeleteBtnEnable = false;
                }
                else
                {
                    HorDeleteBtnEnable = true;
                }

                if (VerGridNum % 2 == 0 || (VerGridNum + 1) / 2 < MinVerGridNum)
                {
                    VerDeleteBtnEnable = false;
                }
                else
                {
                    VerDeleteBtnEnable = true;
                }
            }
        }

        #region プライベートメソッド

        private void initPageData()
        {
            // Loaded by ObjectId when the constructor has not done so yet.
            if (contents == null)
            {
                contents = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default
                    .GetObject(ObjectId);
            }

            // Lists are built before RefreshHistoryView and before the grid counts, which notify
            // and can redraw.
            initCoodinate();

            initTargetList();
            initShowGuide();
            initScreenType();
            RefreshHistoryView();
            // With more than one camera layout, the grid starts at one line more than the
            // projector count on each axis. For a 3 x 2 layout this is 4 x 3.
            if (contents.CamLayoutInfo.CamLayoutList.Count() > 1)
            {
                // These assignments go through OnPropertyChanged and may redraw and clamp.
                HorGridNum = contents.PjLayoutInfo.PjLayoutNumH + 1;
                VerGridNum = contents.PjLayoutInfo.PjLayoutNumV + 1;
            }
            
        }

        private void initCoodinate()
        {
            var selectIndex = CoorSelectIndex;
            CoordinateList.Clear();
            // Only the projector entry is offered, at index 0.
            CoordinateList.Add(LanguageUtils.GetLanguageText("GL_projector"));
            // The selection index is saved and restored because clearing the list resets the
            // binding. This also runs on language change.
            CoorSelectIndex = selectIndex;
        }

        private void initTargetList()
        {
            TargetList.Clear();
            // Coordinate 0 lists every camera layout with a camera ID, keyed by object ID and
            // shown by object name.
            if (Coordinate == 0)
            {
                if (contents.CamLayoutInfo.CamLayoutList.Count > 0)
                {
                    contents.CamLayoutInfo.CamLayoutList.FindAll((o) => { return !string.IsNullOrEmpty(o.CameraID); })
                        .ForEach((o) =>
                        {
                            TargetList.Add(new KeyValuePair<string, string>(o.ObjId, o.ObjName));
                        });
                }
            }
            else if (Coordinate == 1)
            {
                TargetList.Add(new KeyValuePair<string, string>("0", "---"));
            }

            // The list always has at least one "---" entry, so TargetList[0] exists.
            if (TargetList.Count == 0)
            {
                TargetList.Add(new KeyValuePair<string, string>("0", "---"));
            }
        }

        /// <summary>
        /// Keys 0, 1 and 2 are cursor guide, cursor only and off, matching the ShowGuideType values
        /// used elsewhere.
        /// </summary>
        private void initShowGuide()
        {
            GuideItems.Clear();
            GuideItems.Add(new KeyValuePair<int, string>(0, LanguageUtils.GetLanguageText("O_CA_GB_Adjust_SG_CursorGuide")));
            GuideItems.Add(new KeyValuePair<int, string>(1, LanguageUtils.GetLanguageText("O_CA_GB_Adjust_SG_CursorOnly")));
            GuideItems.Add(new KeyValuePair<int, string>(2, LanguageUtils.GetLanguageText("GL_OFF")));
        }

        private void initScreenType()
        {
            // The selection is saved before the list is cleared and written back afterwards, so a
            // language switch keeps the chosen type.
            var selectIndex = ScreenType;
            ScreenTypeList.Clear();
            // The keys match the cases in changeScreenType.
            ScreenTypeList.Add(new KeyValuePair<int, string>(0, LanguageUtils.GetLanguageText("GL_Flat")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(1, LanguageUtils.GetLanguageText("GL_HorizontalCurve")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(2, LanguageUtils.GetLanguageText("GL_VerticalCurve")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(3, LanguageUtils.GetLanguageText("GL_H-VCurve")));
            ScreenType = selectIndex;
        }

        private void initHistory()
        {
            // The whole history folder is removed, including the geo subfolder with every entry.
            var workspace = string.Format("{0}\\{1}\\{2}", ProjectManager.GetInstance().GetWorkspace(),
                contents.ObjId, AUTO_ADJUST_HISTORY_FOLDER_NAME);
            // Re-detecting the grid discards every saved attempt, both the folders and the
            // entries. Selection goes back to 0.
            if (Directory.Exists(workspace))
            {
                Directory.Delete(workspace, true);
            }

            // Only the first camera layout holds the geometry history.
            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory.Clear();
            contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex = 0;
        }

        private void changeShowCusor(bool blnReset = false, bool blnInit = false)
        {
            // IsInit stays set for the whole redraw, so properties changed here do not trigger
            // OnPropertyChanged handling.
            IsInit = true;

            DrawCursorMessage drawCursorMessage = new DrawCursorMessage();
            drawCursorMessage.ContentID = contents.ObjId;
            drawCursorMessage.CoordinateType = (LorviZa.Utilities.ContourUtil.CoordinatesType)Coordinate;
            var _mode = Coordinate;

            // id stays 0, so the image path always names the Cam001 folder.
            int id = 0;

            string path = LorviZa.Controller.ProjectManager.GetInstance().GetWorkspace();
            path = path + "\\" + contents.ObjId;
            // For workspace W and object O this gives W\O\testK\Cam001\cursor_adjust.png.
            string imagePath = string.Format("{0}\\testK\\Cam{1}\\cursor_adjust.png", path, (id + 1).ToString("000"));

            // The target list is rebuilt when empty, so TargetList[1] is read only when it exists.
            if (TargetList.Count == 0)
            {
                initTargetList();
            }

            // With several targets, the second one is picked.
            if (TargetList.Count > 1)
            {
                TargetValue = TargetList[1].Key;
            }

            drawCursorMessage.ShowImage = imagePath;
            // Cursors are limited to the normalized range 0.1 to 0.9 on both axes.
            drawCursorMessage.CursorRange = new Rect(new Point(0.1, 0.1), new Point(0.9, 0.9));
            drawCursorMessage.ShowGrid = true;
            drawCursorMessage.ScreenType = (LorviZa.Model.ScreenTypes)ScreenType;
            drawCursorMessage.CursorVerNum = VerGridNum;
            drawCursorMessage.CursorHorNum = HorGridNum;
            drawCursorMessage.ShowCursor = true;
            drawCursorMessage.ResetCursor = blnReset;
            drawCursorMessage.Init = blnInit;
            // Carries the insert or delete mode set by AddCursors, or NONE on other redraws.
            drawCursorMessage.InsertType = InsertType;

            // カーソルを初期化
            if (blnInit)
            {
                InitCursorCollection();
            }


            // GuideValue 2 means off, and then neither cursors nor grid are drawn.
            if (GuideValue == 2)
            {
                drawCursorMessage.ShowCursor = false;
                drawCursorMessage.ShowGrid = false;
            }

            // ①カーソルを作成 
            WeakReferenceMessenger.Default.Send<DrawCursorMessage, string>(drawCursorMessage, MessageToken
                .SimProjectorCursorChangeLayout);

            IsInit = false;
        }

        private void InitCursorCollection()
        {
        }

        /// <summary>
        /// Pixel overlap is editable only when every assigned projector has the same resolution. An
        /// empty device ID or a mismatch disables it and zeros both pixel values.
        /// </summary>
        private void CheckEnablePixel()
        {
            // Zero means no resolution has been read yet. The first resolved projector sets the
            // reference size.
            var tmpSizeWidth = 0;
            var tmpSizeHeight = 0;
            bool canByPassOtherChecking = true;
            var horUnits = contents.PjLayoutInfo.PjLayoutNumH;
            var verUnits = contents.PjLayoutInfo.PjLayoutNumV;
            var stackUnits = contents.PjLayoutInfo.PjLayoutNumS;
            foreach (var pjLayout in contents.PjLayoutInfo.PjLayoutList)
            {
                foreach (var deviceID in pjLayout.DevicseID)
                {
                    if (string.IsNullOrEmpty(deviceID))
                    {
                        canByPassOtherChecking = false;
                        break;
                    }
                    // Device IDs that resolve to no projector object are skipped and do not count
                    // as a mismatch.
                    var tmpProjectorObj =IIAController.Controller.MasterDataManager.Default.GetObject(deviceID) as ProjectorObject;
                    if (tmpProjectorObj != null)
                    {
                        if (tmpSizeWidth == 0)
                        {
                            tmpSizeWidth = (int)tmpProjectorObj.ProjectorInfo.ResolutionWidth;
                            tmpSizeHeight = (int)tmpProjectorObj.ProjectorInfo.ResolutionHeight;
                        }
                        else if (tmpSizeWidth != (int)tmpProjectorObj.ProjectorInfo.ResolutionWidth || tmpSizeHeight != (int)tmpProjectorObj.ProjectorInfo.ResolutionHeight)
                        {
                            canByPassOtherChecking = false;
                            break;
                        }
                    }
                }

                if (!canByPassOtherChecking)
                {
                    break;
                }
            }

            if (canByPassOtherChecking == true)
            {
                if (contents.PjLayoutInfo.PjLayoutNumH > 1)
                {
                    // Overlap is limited to half a projector. 1920 wide allows up to 960 pixels.
                    MaxOverlapHorNumPixel = tmpSizeWidth * 0.5;
                    // Auto overlap locks the pixel field, and manual overlap unlocks it.
                    if (OverlapHorAuto)
                    {
                        IsEnablePixelH = false;
                    }
                    else
                    {
                        IsEnablePixelH = true;
                    }
                    IsInit = true;

                    // Example: 10 percent of 1920 gives 192. IsInit keeps the percent from being
                    // re-derived.
                    OverlapHorNumPixel = Utilities.Utilities.GetNumberDouble((this.OverlapHorNum / 100 * tmpSizeWidth), 0);
                    IsInit = false;

                }
                else
                {
                    // With a single column there is nothing to blend horizontally, so the pixel
                    // overlap is 0.
                    IsEnablePixelH = false;
                    IsInit = true;
                    OverlapHorNumPixel = 0;
                    IsInit = false;
                }

                if (contents.PjLayoutInfo.PjLayoutNumV > 1)
                {
                    // Example: 1080 high allows up to 540 pixels.
                    MaxOverlapVerNumPixel = tmpSizeHeight * 0.5;
                    if (OverlapVerAuto)
                    {
                        IsEnablePixelV = false;
                    }
                    else
                    {
                        IsEnablePixelV = true;
                    }
                    IsInit = true;

                    OverlapVerNumPixel = Utilities.Utilities.GetNumberDouble((this.OverlapVerNum / 100 * tmpSizeHeight), 0);
                    IsInit = false;
                }
                else
                {
                    IsEnablePixelV = false;
                    IsInit = true;
                    OverlapVerNumPixel = 0;
                    IsInit = false;
                }

            }
            else
            {
                // Mixed resolutions or an empty ID lock both pixel fields and zero them without
                // touching the percent values.
                IsEnablePixelH = false;
                IsEnablePixelV = false;
                IsInit = true;
                OverlapHorNumPixel = 0;
                OverlapVerNumPixel = 0;
                IsInit = false;
            }
        }

        private void GetAutoOverlapValue(string forlderPath)
        {
            // Nothing is read when both axes are manual.
            if (OverlapHorAuto == false && OverlapVerAuto == false)
            {
                return;
            }

            // Only projector_01.prj is read. The value applies to the whole layout. File.OpenText
            // throws if it is missing.
            var prjFile = File.OpenText(forlderPath + "\\" + "projector_01" + ".prj");
            if (prjFile != null)
            {
                bool foundMarginInfo = false;
                double HorizontalBlendingWidth = 0;
                double VerticalBlendingWidth = 0;
                string? line;
                while ((line = prjFile.ReadLine()) != null)
                {
                    // Keys are read only from the [AUTOCALIB] section header onward.
                    if (line.IndexOf("[AUTOCALIB]") == 0)
                    {
                        foundMarginInfo = true;
                    }

                    if (foundMarginInfo)
                    {
                        // Prefix matching: the line must start with the key, and the text after
                        // the first '=' is parsed.
                        if (line.IndexOf("HorizontalBlendingWidth") == 0)
                        {
                            HorizontalBlendingWidth = Convert.ToDouble(line.Split('=')[1]);
                        }

                        if (line.IndexOf("VerticalBlendingWidth") == 0)
                        {
                            // VerticalBlendingWidth is expected after the horizontal value, and
                            // reading stops there.
                            VerticalBlendingWidth = Convert.ToDouble(line.Split('=')[1]);
                            break;
                        }
                    }
                }

                prjFile.Dispose();
                prjFile = null;

                // Only axes with auto overlap are updated. The other axis keeps its current value.
                if (OverlapHorAuto == true)
                {
                    // IsInit is not raised, so OnPropertyChanged converts these pixels to the
                    // percent value as well.
                    OverlapHorNumPixel = HorizontalBlendingWidth;
                }

                if (OverlapVerAuto == true)
                {
                    OverlapVerNumPixel = VerticalBlendingWidth;
                }
            }
        }

        private void ArrangeCusor()
        {
            var simContentsCursorFloatingWin = Application.GetService<SimContentsCursorFloatingWindow>();
            SimContentsCursorFloatingViewModel simContentsCursorFloatingViewModel = null;
            if (simContentsCursorFloatingWin != null)
            {
                simContentsCursorFloatingViewModel = simContentsCursorFloatingWin.DataContext as SimContentsCursorFloatingViewModel;
            }
            try
            {
                if (simContentsCursorFloatingWin == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simContentsCursorFloatingWin is null"));
                }
                if (simContentsCursorFloatingViewModel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simContentsCursorFloatingViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                ex.Error();
                return;
            }
            

            // Coordinate 0 hides the floating cursor window. Otherwise the window is shown and its
            // cursors are cleared and redrawn for this content.
            if (Coordinate == 0)
            {
                // The floating window is told to hide through the messenger. Its cursors and
                // guides are left untouched.
                WeakReferenceMessenger.Default.Send<string, string>("false", MessageToken.SimContentsCursorFloatingWinShow);
            }
            else
            {
                WeakReferenceMessenger.Default.Send<string, string>("true", MessageToken.SimContentsCursorFloatingWinShow);
                // Existing cursors are cleared before the window is refreshed for this content's
                // screen layout.
                simContentsCursorFloatingViewModel.CursorCollenction.Clear();
                WeakReferenceMessenger.Default.Send<string, string>(contents.ObjId, MessageToken.RefreshSimContentsCursorFloatingScreenMode);
                simContentsCursorFloatingWin.ShowScreenLayout(contents.ObjId);
                // ②カーソル枠を作成
                ShowGuideType = 0; // カーソルとカーソル枠を表示
                IsShowGuideEnable = true;
                // The floating view model is switched to projector coordinates.
                simContentsCursorFloatingViewModel.Coordinate = 1;
                simContentsCursorFloatingWin.ShowGuideLine(ShowGuideType);
                simContentsCursorFloatingWin.ShowGuide(ShowGuideType);
            }
        }

        private void changeScreenType()
        {
            // The previous type is kept so HandleInvalidData can roll back when the new minimum
            // would exceed the point cap.
            var sourceType = contents.ScreenType;
            // The new type is written into contents before validation. A rejection writes the old
            // value back.
            contents.ScreenType = ScreenType;
            switch (ScreenType)
            {
                case 0: //フラット
                    // With several cameras, the axis along which they are laid out needs one more
                    // line than there are cameras. For 3 cameras in horizontal mode the minimum
                    // horizontal count is 4.
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1)
                    {
                        // A single camera needs only the 2 x 2 minimum on a flat screen.
                        MinHorGridNum = 2;
                        MinVerGridNum = 2;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode)
                        {
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                            MinVerGridNum = 2;
                        }
                        else
                        {
                            MinHorGridNum = 2;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                        }
                    }

                    break;
                case 1: //水平曲面
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1)
                    {
                        // When the new minimum would push the grid past 300 points, the previous
                        // screen type is restored and nothing else changes.
                        if (!HandleInvalidData(sourceType, 3, 2))
                        {
                            return;
                        }

                        MinHorGridNum = 3;
                        MinVerGridNum = 2;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode)
                        {
                            if (!HandleInvalidData(sourceType, contents.CamLayoutInfo.CamLayoutList.Count() + 1, 2))
                            {
                                return;
                            }
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                            MinVerGridNum = 2;
                        }
                        else
                        {
                            if (!HandleInvalidData(sourceType, 3, contents.CamLayoutInfo.CamLayoutList.Count() + 1))
                            {
                                return;
                            }
                            MinHorGridNum = 3;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                        }
                    }

                    break;
                case 2: //垂直曲面
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1)
                    {
                        if (!HandleInvalidData(sourceType, 2, 3))
                        {
                            return;
                        }

                        MinHorGridNum = 2;
                        MinVerGridNum = 3;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode)
                        {
                            if (!HandleInvalidData(sourceType, contents.CamLayoutInfo.CamLayoutList.Count() + 1, 3))
                            {
                                return;
                            }

                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                            MinVerGridNum = 3;
                        }
                        else
                        {
                            if (!HandleInvalidData(sourceType, 2, contents.CamLayoutInfo.CamLayoutList.Count() + 1))
                            {
                                return;
                            }
                            MinHorGridNum = 2;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                        }
                    }

                    break;
                case 3: //凹面、H-V
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1)
                    {
                        // H-V curves need at least 3 lines on both axes.
                        if (!HandleInvalidData(sourceType, 3, 3))
                        {
                            return;
                        }

                        MinHorGridNum = 3;
                        MinVerGridNum = 3;
                    }
                    else if (contents.IsHorizontalMode)
                    {
                        if (!HandleInvalidData(sourceType, contents.CamLayoutInfo.CamLayoutList.Count() + 1, 3))
                        {
                            return;
                        }

                        MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                        MinVerGridNum = 3;
                    }
                    else
                    {
                        if (!HandleInvalidData(sourceType, 3, contents.CamLayoutInfo.CamLayoutList.Count() + 1))
                        {
                            return;
                        }

                        MinHorGridNum = 3;
                        MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count() + 1;
                    }

                    break;
            }

            // The grid is raised to the new minimum. The setter re-enters OnPropertyChanged, which
            // redraws and may clamp the grid.
            if (HorGridNum < MinHorGridNum)
            {
                HorGridNum = MinHorGridNum;
            }

            if (VerGridNum < MinVerGridNum)
            {
                VerGridNum = MinVerGridNum;
            }

            //水平曲面,H-V曲面
            if (ScreenType == 1 || ScreenType == 3)
            {
                // Curved axes always get at least 3 lines, even when the minimum set above is 2.
                if (HorGridNum < 3)
                {
                    HorGridNum = 3;
                }
            }

            //垂直曲面,H-V曲面
            if (ScreenType == 2 || ScreenType == 3)
            {
                if (VerGridNum < 3)
                {
                    VerGridNum = 3;
                }
            }
        }

        private bool HandleInvalidData(int SaveScreenType, int mHorGridNum, int mVerGridNum)
        {
            bool isValid = true;
            // This checks both axes against the current opposite count. With VerGridNum 150, a
            // horizontal minimum of 3 gives 450 and the change is rejected. On rejection, both
            // contents and the bound property are set back to SaveScreenType.
            if ((mHorGridNum * VerGridNum > MAX_CUSOR_NUM) || (mVerGridNum * HorGridNum > MAX_CUSOR_NUM))
            {
                // Resetting ScreenType does not call changeScreenType again, because
                // OnPropertyChanged has no ScreenType case.
                contents.ScreenType = SaveScreenType;
                ScreenType = SaveScreenType;
                isValid = false;
            }

            return isValid;
        }

        private void changeMarginEnable()
        {
            // Only the flag is mirrored. Margin points in contents stay unchanged.
            contents.MarginEnable = MarginSetting;
        }

        private void changeBlendingEnable()
        {
            foreach (var pjLayout in contents.PjLayoutInfo.PjLayoutList)
            {
                foreach (var deviceID in pjLayout.DevicseID)
                {
                    var controller =
                        ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController,
                            deviceID) as ProjectorController;
                    if (controller != null)
                    {
                        // Blending is switched on every projector that has a controller.
                        // Unassigned IDs are skipped.
                        controller.SetBlendMode(EdgeBlending ? 1 : 0);
                    }
                }
            }
        }
        
        private void redetCoordinate()
        {
            // A new collection with camera at index 0 and projector at 1 replaces the bound
            // instance instead of clearing it.
            var tmpItem = new ObservableCollection<string>();
            tmpItem.Add(LanguageUtils.GetLanguageText("GL_Camera"));
            tmpItem.Add(LanguageUtils.GetLanguageText("GL_projector"));
            CoordinateList = tmpItem;
        }

        private void InitOrigHistoryData()
        {
            // ジオ設定
            firstEnter = contents.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForGeo;
            // This must run before the history is read. It may clear the history, in which case a
            // new Original is captured below.
            PJExecuteAutoGeoCorrectSimOnsitePrepare(contents.ObjId);
            string workFolderPath = string.Format("{0}\\{1}", ProjectManager.GetInstance().GetWorkspace(),
                contents.ObjId);
            List<AutoAdjustHistory> historys = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory;

            // Shared with the completion delegate, which adds it to the history after the dialog
            // work.
            AutoAdjustHistory adjustHistory = new AutoAdjustHistory();
            var result = true;
            // The current projector geometry is captured as "Original" only when no history
            // exists. Downloaded files are moved from the workspace root into the Original folder
            // by enumeration order.
            if (historys.Count == 0)
            {
                // オリジナルのデータを取得してフォルダに保存しておく
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    DateTime dt = DateTime.Now;
                    adjustHistory.Name = "Original";
                    adjustHistory.UpdateTime = dt.ToString("yyyy-MM-dd HH:mm");
                    var folderPath = string.Format("{0}\\{1}\\{2}\\{3}", workFolderPath,
                        AUTO_ADJUST_HISTORY_FOLDER_NAME, "geo", adjustHistory.Name);
                    if (!Directory.Exists(folderPath))
                    {
                        DirectoryInfo folder = new DirectoryInfo(folderPath);
                        folder.Create();
                    }

                    // Runs inside the dialog work, before the loop that moves files into the
                    // Original folder.
                    DownloadAllPjObjFile(contents);

                    var tasks = new List<Task>();
                    var objIndex = 0;
                    foreach (var pjLayout in contents.PjLayoutInfo.PjLayoutList)
                    {
                        foreach (var deviceID in pjLayout.DevicseID)
                        {
                            // Numbering follows enumeration order, so the second device found
                            // moves projector_02.obj and projector_02.png.
                            var adjustLightObjPath = workFolderPath + "\\" + "projector_" + (objIndex + 1).ToString("00") +
                                                     ".obj";
                            var destLightObjPath = folderPath + "\\" + "projector_" + (objIndex + 1).ToString("00") +
                                                   ".obj";
                            var adjustLightObjPath2 = workFolderPath + "\\" + "projector_" +
                                                      (objIndex + 1).ToString("00") + ".png";
                            var destLightObjPath2 = folderPath + "\\" + "projector_" + (objIndex + 1).ToString("00") +
                                                    ".png";
                            if (File.Exists(adjustLightObjPath))
                            {
                                File.Move(adjustLightObjPath, destLightObjPath, true);
                            }

                            if (File.Exists(adjustLightObjPath2))
                            {
                                File.Move(adjustLightObjPath2, destLightObjPath2, true);
                            }

                            ++objIndex;
                        }
                    }
                }, () =>
                {
                    if (result)
                    {
                        // The Original entry is added only on completion, after its files were
                        // moved.
                        historys.Add(adjustHistory);
                        RefreshHistoryView();
                    }
                    else
                    {
                        MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error,
                            LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), "");
                    }
                }, LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                    LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));

                // firstEnter was read before the re-detect flag was cleared above. Cursors are
                // saved into the Original entry only after a re-detect, and only when
                // BindingStates is not 2.
                if (firstEnter && contents.BindingStates != 2)
                {
                    CursorSave(0);
                }
            } 
        }
        
        /// <summary>
        /// SIM案件のジオメトリ調整が必要かチェック
        /// 再計算する場合は、
        /// SIM案件に紐づいているプロジェクターのIsReDetectGridForGeoを再計算する
        /// 履歴情報を再計算する
        /// 再計算しない場合は、処理しない
        /// </summary>
        /// <param name="contentID"></param>
        private void PJExecuteAutoGeoCorrectSimOnsitePrepare(string contentID)
        {
            bool hasReDetectGrid = false;
            // This local shadows the field, and the lookup uses the given content ID.
            var contents = IIAController.Controller.MasterDataManager.Default
                .GetObject(contentID) as ContentsOutlineSimObject;
            if (contents != null)
            {
                // Every re-detect flag is cleared, so the history is reset only once per
                // re-detect.
                foreach (var camLayout in contents.CamLayoutInfo.CamLayoutList)
                {
                    // Any camera layout with the flag set triggers the reset, and every such flag
                    // is cleared.
                    if (camLayout.IsReDetectGridForGeo)
                    {
                        hasReDetectGrid = true;
                        camLayout.IsReDetectGridForGeo = false;
                    }
                }

                if (hasReDetectGrid)
                {
                    initHistory();
                }
            }
            else
            {
                try
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("contentArea is null"));
                }
                catch (InvalidOperationException ex)
                {
                    ex.Error();
                }
            }
        }

        #endregion

        /// <summary>
        /// LorviZa.Controller.Controller.GetPrjLibAutoGeoCorrectでカーソルデータを正しく分析するため
        /// DetectGridをOCVデータに合わせて変わる必要がある
        /// (ドット形のカーソルの位置がプロジェクター側の座標に変わる *ジオメトリ調整のみ適用)
        /// DetectGridを切り替えるたびにドット形のカーソルの位置もプロジェクトの座標に合わせて変更する
        /// </summary>
        public void PrepareLibCursorData()
        {
            var _cameraSectionView = Application.GetService<GeomtryPage>();
            var simContentsCursorFloatingWin = Application.GetService<SimContentsCursorFloatingWindow>();
            if (simContentsCursorFloatingWin != null)
            {
                var simContentsCursorFloatingViewModel = simContentsCursorFloatingWin.DataContext as SimContentsCursorFloatingViewModel;
                if (simContentsCursorFloatingViewModel != null)
                {
                    // This local shadows the field. Points are added through this.contents below.
                    var contents =
                        (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default
                            .GetObject(
                                ObjectId);
                    contents.ContetnsOutlinePointList.Clear();
                    contents.NumV = VerGridNum;
                    contents.NumH = HorGridNum;
                    // Points are added in CursorID order, one per cursor. A cursor outside every
                    // projector still adds a point, with a zero center and the default LayoutNo.
                    for (int i = 0; i < simContentsCursorFloatingViewModel.CursorCollenction.Count; i++)
                    {
                        // The list is sorted by CursorID on every pass, so the ith point belongs
                        // to the ith smallest ID. For IDs 5, 2 and 9 the points follow 2, 5, 9.
                        var item = simContentsCursorFloatingViewModel.CursorCollenction.OrderBy((o) => o.CursorID)
                            .ToList()[i];
                        ContentsOutlinePoint contentsOutlinePoint = new ContentsOutlinePoint();
                        IIAVector3 vec3 = new IIAVector3();
                        Point invisiblePoint = new Point();
                        var _camIndex = simContentsCursorFloatingWin.GetProjectId(item.ScreenCursorPos.X,
                            item.ScreenCursorPos.Y, ref invisiblePoint, true);
                        if (_camIndex >= 0)
                        {
                            // The screen point is converted to the coordinates of the projector it
                            // falls on, without rotation.
                            var newpoint = simContentsCursorFloatingWin.NoRotationScreenConvertToPjPosition(new IIAPoint
                            {
                                X = invisiblePoint.X,
                                Y = invisiblePoint.Y
                            }, _camIndex);
                            // LayoutNo is the projector index that GetProjectId returned for this
                            // screen point.
                            contentsOutlinePoint.LayoutNo = _camIndex;
                            // The projector coordinates are narrowed to float for the vector.
                            vec3.X = (float)newpoint.X;
                            vec3.Y = (float)newpoint.Y;
                        }

                        contentsOutlinePoint.ConfigInfo.Center = vec3;
                        this.contents.ContetnsOutlinePointList.Add(contentsOutlinePoint);
                    }
                }
            }
        }
    }
}
