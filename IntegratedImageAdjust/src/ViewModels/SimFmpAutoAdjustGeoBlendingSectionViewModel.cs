/*
 * Drives a page that lays out the cursor grid for automatic geometric correction of a
 * ContentsOutlineSimObject, runs that correction and the edge-blending switch, and lists and
 * restores its saved history. OnPropertyChanged turns user edits of the grid, coordinate mode and
 * target camera into writes to contents, button-state updates and DrawCursorMessage sends to the
 * floating cursor window; IsInit is raised around code-driven changes so they bypass it. Cursors
 * move between contents.CursorInfoList, the GeoHistory of the first camera layout and the floating
 * window's CursorCollenction. Loading snapshots the history before preparing the correction, and
 * the InitOriginalHistory message then finishes entry 0.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Contents;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels
{
    public partial class SimFmpAutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {
        /// <summary>
        /// Runs the prepare, correction and restore calls and looks up the most recent saved
        /// setting. It is created in the constructor just before initGeoHistoryGrid, its first
        /// user, and after initPageData, which does not need it.
        /// </summary>
        private SimAutoGeoEdgeblendingController _simAdjustController;

        /// <summary>
        /// Upper bound on HorGridNum * VerGridNum. The insert checks and HandleInvalidData use the
        /// same 300 as a literal.
        /// </summary>
        private int MAX_CUSOR_NUM = 300;

        /// <summary>
        /// Snapshot of one history entry's settings, taken when the page opens so that history
        /// entry 0 can later be rebuilt from it.
        /// </summary>
        private class PreAutoAdjustHistory
        {
            /// <summary>
            /// Copied from the history entry's ScreenType; CursorSave writes it back into entry 0.
            /// </summary>
            public int _screenType;
            /// <summary>
            /// Holds new IIAPoint copies of the entry's margin points, so later edits to the
            /// history entry do not reach the snapshot.
            /// </summary>
            public List<IIAPoint> _marginSettings = new List<IIAPoint>();
            public bool _marginEnable;

            /// <summary>
            /// Coordinate mode the entry was saved in, using the same numbering as Coordinate: 0
            /// for camera and 1 for screen.
            /// </summary>
            public int _coordinateIdx;
            /// <summary>
            /// The defaults of 2 are overwritten by initPreHistory, which fills every snapshot from
            /// its history entry.
            /// </summary>
            public int _numV = 2;
            public int _numH = 2;

            public PreAutoAdjustHistory()
            {
            }
        }

        /// <summary>
        /// Selected coordinate mode: 0 shows the camera panel and 1 the screen panel, in the order
        /// of CoordinateList. Because it starts at 1, the page opens in screen mode, and the
        /// constructor shows the screen panel to match.
        /// </summary>
        [ObservableProperty]
        private int _coordinate = 1;

        /// <summary>
        /// Combo items in the order camera, screen, so an item's index is the Coordinate value.
        /// initCoodinate rebuilds it when the language changes.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<string> _coordinateList = new ObservableCollection<string>();
        /// <summary>
        /// False only in camera mode with more than one target camera; checkGridSettingEnable sets
        /// it.
        /// </summary>
        [ObservableProperty]
        private bool _isGridSettingEnable = true;


        /// <summary>
        /// Checked in initGeoHistoryGrid. While it is false, the prepare call runs when the page
        /// opens.
        /// </summary>
        private bool _isPrepared = false;

        /// <summary>
        /// Index into TargetList. ShowCameraPanel and changeShowCusor also use it, plus one, as the
        /// Cam folder number of the camera image, so the list order has to match that folder
        /// numbering.
        /// </summary>
        [ObservableProperty] private int _targetValueIdx;

        /// <summary>
        /// True only when TargetList has more than one entry; initTargetList sets it.
        /// </summary>
        [ObservableProperty] private bool _targetEnable;

        /// <summary>
        /// The key is the camera object's ObjId and the value its ObjName, or the pair "0", "---"
        /// when no camera applies.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _targetList
            = new ObservableCollection<KeyValuePair<string, string>>();

        /// <summary>
        /// Index into ScreenTypeList, 0 to 3 in the order of its text keys. The property handler
        /// has no case for it, so changing it does not apply new minimums; ScreenTypeLink does that
        /// through changeScreenType.
        /// </summary>
        [ObservableProperty] private int _screenType;

        [ObservableProperty]
        private ObservableCollection<KeyValuePair<int, string>> _screenTypeList
            = new ObservableCollection<KeyValuePair<int, string>>();

        /// <summary>
        /// Number of cursor columns. Outside IsInit, a change goes through OnPropertyChanged, which
        /// clamps it, copies it to contents.NumH, redraws the cursors and recomputes the insert and
        /// delete buttons.
        /// </summary>
        [ObservableProperty] private int _horGridNum = 2;

        private int preHorGridNum = 2;
        
        /// <summary>
        /// Number of cursor rows. It is handled the same way as the columns and copied to
        /// contents.NumV.
        /// </summary>
        [ObservableProperty] private int _verGridNum = 2;

        private int preVerGridNum = 2;

        /// <summary>
        /// Mirrored into contents.MarginEnable by changeMarginEnable when changed outside IsInit.
        /// </summary>
        [ObservableProperty] private bool _marginSetting;
        /// <summary>
        /// A user change outside IsInit pushes the flag to the projector outputs through
        /// changeBlendingEnable.
        /// </summary>
        [ObservableProperty] private bool _edgeBlending;

        /// <summary>
        /// Selected key from GuideItems. OnPropertyChanged has no case for it, so it only takes
        /// effect at the next changeShowCusor call.
        /// </summary>
        [ObservableProperty] private int _guideValue;

        /// <summary>
        /// Keys 0, 1 and 2 in that order, filled by initShowGuide.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<int, string>> _guideItems
            = new ObservableCollection<KeyValuePair<int, string>>();

        /// <summary>
        /// Enabled by ShowScreenPanel and disabled by ShowCameraPanel, so the guide choice can only
        /// be used in screen mode.
        /// </summary>
        [ObservableProperty] private bool _isShowGuideEnable;

        /// <summary>
        /// One row per GeoHistory entry of the first camera layout, in the same order, so a row
        /// index is a history index for Restore.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ExecuteResult> _dataGridItemSource
            = new ObservableCollection<ExecuteResult>();
        
        /// <summary>
        /// Row selected in the history grid. Restore writes it to GeoSelectHistoryIndex and uses it
        /// for every history access.
        /// </summary>
        [ObservableProperty] private int _selectedHistoryIndex = -1;

        /// <summary>
        /// Set to true by any SelectedHistoryIndex change and not cleared anywhere in this class.
        /// </summary>
        [ObservableProperty] private bool _restoreEnable;

        /// <summary>
        /// Guide display type sent to the floating window. Outside IsInit it is copied to
        /// contents.ShowGuideType. The screen panel sets 0, and the camera panel and a correction
        /// run set 2.
        /// </summary>
        [ObservableProperty] private int _showGuideType = 2;

        /// <summary>
        /// Lowest column count allowed for the current screen type, set by changeScreenType. A
        /// column delete is only enabled if it would not go below this value.
        /// </summary>
        [ObservableProperty] private int _minHorGridNum = 2;

        /// <summary>
        /// Lowest row count allowed, with the same rule as MinHorGridNum.
        /// </summary>
        [ObservableProperty] private int _minVerGridNum = 2;

        /// <summary>
        /// Insert enables are recomputed by the grid-size handler and by checkGridSettingEnable.
        /// </summary>
        [ObservableProperty] private bool _horInsertBtnEnable = true;

        [ObservableProperty] private bool _verInsertBtnEnable = true;

        /// <summary>
        /// Starts false because the initial 2 x 2 grid is even, and only odd counts can be halved
        /// back.
        /// </summary>
        [ObservableProperty] private bool _horDeleteBtnEnable = false;

        [ObservableProperty] private bool _verDeleteBtnEnable = false;

        /// <summary>
        /// Set while Coordinate is being forced back after a panel fails to show, so the Coordinate
        /// handler does not run again.
        /// </summary>
        private bool blnRollback;
        /// <summary>
        /// Set while initTargetList resets TargetValueIdx to 0, so the reset does not run
        /// TargetValueChanged.
        /// </summary>
        private bool targetRollback;
        /// <summary>
        /// Read by changeShowCusor through the grid-size handler; it is only non-NONE during
        /// AddCursors.
        /// </summary>
        private InsertType InsertType;

        /// <summary>
        /// Cursor lists copied out of each history entry at load time, at the same index as
        /// preAutoAdjustHistoryList.
        /// </summary>
        private List<List<CursorInfo>> preGeoHistory = new List<List<CursorInfo>>();
        /// <summary>
        /// History index that was selected at load time. It picks the snapshot that CursorSave(0)
        /// copies into entry 0.
        /// </summary>
        private int preGeoHistorySelectIndex = 0;
        /// <summary>
        /// Settings half of the load-time snapshot, kept at the same index as preGeoHistory.
        /// </summary>
        private List<PreAutoAdjustHistory> preAutoAdjustHistoryList = new List<PreAutoAdjustHistory>();
        /// <summary>
        /// Set in initGeoHistoryGrid from the first layout's IsReDetectGridForGeo, and cleared by
        /// InitOriginalHistory once its merge finishes. The entry 0 save and the reset-point merge
        /// both run only while it is true.
        /// </summary>
        private bool firstEnter = false;
        private int bindingState;
        private int preTargetValueIdx = 0;
        private bool _isRestoreRunning = false;
        /// <summary>
        /// In this class, true only while the constructor runs.
        /// </summary>
        public bool isLoad = false;

        /// <summary>
        /// The content object for ObjectId from master data. Most methods read and write it
        /// directly.
        /// </summary>
        private ContentsOutlineSimObject contents;

        /// <summary>
        /// The steps depend on each other's order: contents before initPageData, the controller
        /// before initGeoHistoryGrid, and changeScreenType before the screen panel, so minimums and
        /// any raised counts are in place before the cursors are drawn.
        /// </summary>
        public SimFmpAutoAdjustGeoBlendingSectionViewModel()
        {
            isLoad = true;

            if (contents == null)
            {
                // The direct cast throws if the stored object for ObjectId is of another type.
                contents = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(
                    ObjectId);
            }

            initPageData();
            // From here on, property changes reach the handler, including a grid count raised by
            // changeScreenType below.
            IsInit = false;
            _simAdjustController = new SimAutoGeoEdgeblendingController();

            initGeoHistoryGrid();

            // Nothing in this class sends this message. The handler ignores the string payload and
            // runs InitOriginalHistory.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.InitOriginalHistory,
                (o, m) => { InitOriginalHistory(); });

            // These lists hold localized text, so they are rebuilt when the language changes.
            UpdateLangText += initCoodinate;
            UpdateLangText += RefreshHistoryView;
            UpdateLangText += initScreenType;

            
            // The screen type is applied first, so the minimums are set and every curved axis has
            // at least 3 cursors before the screen panel draws.
            changeScreenType();
            ShowScreenPanel();
            // Converts the screen cursor positions to camera ones, the same direction the
            // Coordinate handler uses when camera mode is chosen.
            calcScreenOrCamCursorPosition(ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera);
            DrawMiddlePanelCursor();
            
            preHorGridNum = HorGridNum;
            preVerGridNum = VerGridNum;

            // マッチングパターン挿入削除ボタンの無効化チェック
            if (HorGridNum % 2 != 0 && (HorGridNum + 1) / 2 >= MinHorGridNum)
            {
                // Delete halves an odd count back with n = (count + 1) / 2. For example, 5 columns
                // with a minimum of 3 gives 3 >= 3, so delete is enabled. 4 columns is even and
                // cannot be the result of an insert, so delete stays disabled.
                HorDeleteBtnEnable = true;
            }
            else
            {
                HorDeleteBtnEnable = false;
            }
            if (VerGridNum % 2 != 0 && (VerGridNum + 1) / 2 >= MinVerGridNum)
            {
                // Rows follow the same rule against MinVerGridNum.
                VerDeleteBtnEnable = true;
            }
            else
            {
                VerDeleteBtnEnable = false;
            }

            isLoad = false;
        }

        /// <summary>
        /// Bound with a string parameter. "0" and "1" turn n columns or rows into 2n - 1, and "2"
        /// and "3" undo that. For example, 3 columns become 5 by insert, and 5 go back to 3 by
        /// delete, since 5 - (5 - 1) / 2 = 3. Any other parameter changes nothing.
        /// </summary>
        [RelayCommand]
        void AddCursors(string param)
        {
            switch (param)
            {
                case "0":
                    // InsertType must be set before the grid count changes, because the
                    // property-changed handler sends it to the cursor panel at that moment.
                    InsertType = InsertType.INSERT;
                    // Each assignment runs the grid handler, which may clamp the result to
                    // MAX_CUSOR_NUM and recomputes all four buttons.
                    HorGridNum = HorGridNum * 2 - 1;
                    break;
                case "1":
                    InsertType = InsertType.INSERT;
                    VerGridNum = VerGridNum * 2 - 1;
                    break;
                case "2":
                    InsertType = InsertType.DELETE;
                    // This uses integer division: 6 columns would give 6 - 2 = 4. The delete
                    // button is only enabled for odd counts, where the result is exact.
                    HorGridNum = HorGridNum - (HorGridNum - 1) / 2;
                    break;
                case "3":
                    InsertType = InsertType.DELETE;
                    VerGridNum = VerGridNum - (VerGridNum - 1) / 2;
                    break;
                default:
                    break;
            }

            // Reset afterwards so that later grid changes are not treated as inserts or deletes.
            InsertType = InsertType.NONE;
        }

        /// <summary>
        /// Applies the selected history entry. Its margin, screen type and grid counts go to
        /// contents and to this page, the controller restores that entry inside a progress dialog,
        /// and then the entry's cursors are loaded into the floating panel for the current
        /// coordinate mode.
        /// </summary>
        [RelayCommand]
        void Restore()
        {
            // Stays -1 unless the dialog's work callback runs, so anything other than 0 reports
            // failure.
            int ret = -1;
            _isRestoreRunning = true;

            // シミュレーション用スクリーンとカーソルの取得
            SimFmpContentsCursorFloatingWindow simFmpContentsCursorFloatingWin = App.GetService<SimFmpContentsCursorFloatingWindow>();
            SimFmpContentsCursorFloatingViewModel simFmpContentsCursorFloatingViewModel = null;
            if (simFmpContentsCursorFloatingWin != null)
            {
                simFmpContentsCursorFloatingViewModel = simFmpContentsCursorFloatingWin.DataContext as SimFmpContentsCursorFloatingViewModel;
            }
            try
            {
                // Throwing and catching here sends both missing-window cases to the same
                // log-and-return path.
                if (simFmpContentsCursorFloatingWin == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simFmpContentsCursorFloatingWin is null"));
                }
                if (simFmpContentsCursorFloatingViewModel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simFmpContentsCursorFloatingViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // A value of -1 means no row is selected in the history grid.
            if (SelectedHistoryIndex < 0)
            {
                return;
            }

            // With no camera layouts there is no history to restore, and every access below goes
            // through layout 0.
            if (contents.CamLayoutInfo.CamLayoutList.Count <= 0)
            {
                return;
            }

            // Every access below goes through this index, so it has to be set first.
            contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex = this.SelectedHistoryIndex;
            contents.MarginEnable = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginEnbale;
            // If the value changes, the handler writes it to contents.MarginEnable again through
            // changeMarginEnable.
            this.MarginSetting = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginEnbale;

            // Cleared first, so the list ends up holding exactly the entry's margin points.
            contents.MarginSettings.Clear();
            // Each margin point is copied, so later edits to contents do not change the stored
            // history entry.
            for (int i = 0;
                 i < contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginSettings.Count;
                 i++)
            {
                var margin = new IIAPoint()
                {
                    X = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex]
                        .MarginSettings[i]
                        .X,
                    Y = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex]
                        .MarginSettings[i]
                        .Y,
                };
                contents.MarginSettings.Add(margin);
            }

            // ScreenType is set without running changeScreenType, so the minimum grid sizes stay
            // as they were.
            contents.ScreenType = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].ScreenType;
            ScreenType = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].ScreenType;
            contents.NumH = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumH;
            // Setting the count runs the grid handler, which also clamps and redraws. Columns are
            // set before rows, so the clamp uses the old row count. For example, with 20 current
            // rows and an entry of 30 columns, 30 x 20 = 600 exceeds 300, and the columns become
            // 15 before the entry's rows are applied.
            HorGridNum = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumH;
            contents.NumV = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumV;
            VerGridNum = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumV;

            // The controller gets the first layout's camera id and the selected index, the same
            // index already written to GeoSelectHistoryIndex.
            ProgressBarWindow.ShowDialog(null, () =>
                {
                    // ターゲットID取得
                    string targetID = contents.CamLayoutInfo.CamLayoutList[0].CameraID;
                    ret = _simAdjustController.ExecuteGeoOnsiteRestore(targetID, this.SelectedHistoryIndex);
                },
                () =>
                {
                    if (ret == 0)
                    {
                        // IsInit suppresses the property handler, so setting EdgeBlending here
                        // does not call SetBlendMode for every output again.
                        IsInit = true;
                        EdgeBlending = true;


                        IsInit = false;

                        MessageBoxWindow.ShowDialog(
                            null,
                            MessageBoxWindow.IconType.Success,
                            LanguageUtils.GetLanguageText("O_CA_GB_Msg_Completed"), null);
                    }
                    else
                    {
                        MessageBoxWindow.ShowDialog(
                            null,
                            MessageBoxWindow.IconType.Error,
                            LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), null);
                    }
                },
                LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));

            // 保存された設定を反映
            if (Coordinate == 0)
            {
                // Camera mode: copies of the entry's cursors become contents.CursorInfoList, which
                // InitCursorCollection and CursorSave also use. The panel then gets one
                // CrossCursorInfo per copy, with its camera position and camera id.
                List<CursorInfo> cursorInfoList = new List<CursorInfo>();
                foreach (var cursorInfo in this.contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[this.contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].CursorInfoList)
                {
                    CursorInfo tmpCursorInfo = new CursorInfo();
                    tmpCursorInfo.CursorID = cursorInfo.CursorID;
                    tmpCursorInfo.CursorPos = new IIAPoint { X = cursorInfo.CursorPos.X, Y = cursorInfo.CursorPos.Y };
                    tmpCursorInfo.CameraId = cursorInfo.CameraId;
                    tmpCursorInfo.PosX = cursorInfo.PosX;
                    tmpCursorInfo.PosY = cursorInfo.PosY;
                    cursorInfoList.Add(tmpCursorInfo);
                }
                // The list object is replaced rather than cleared.
                this.contents.CursorInfoList = cursorInfoList;

                simFmpContentsCursorFloatingViewModel.CursorCollenction.Clear();
                foreach (var cursorInfo in this.contents.CursorInfoList)
                {
                    var tmpCrossCursorInfo = new CrossCursorInfo();
                    tmpCrossCursorInfo.CameraId = cursorInfo.CameraId;
                    tmpCrossCursorInfo.CursorID = cursorInfo.CursorID;
                    tmpCrossCursorInfo.CursorPos = cursorInfo.CursorPos;
                    tmpCrossCursorInfo.PosX = cursorInfo.PosX;
                    tmpCrossCursorInfo.PosY = cursorInfo.PosY;
                    simFmpContentsCursorFloatingViewModel.CursorCollenction.Add(tmpCrossCursorInfo);
                }
            }
            else
            {
                // Screen mode: only the panel is refilled, with screen positions and no camera id.
                // contents.CursorInfoList keeps what it had.
                simFmpContentsCursorFloatingViewModel.CursorCollenction.Clear();
                foreach (var cursorInfo in this.contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[this.contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].CursorInfoList)
                {
                    var tmpCrossCursorInfo = new CrossCursorInfo();
                    tmpCrossCursorInfo.CursorID = cursorInfo.CursorID;
                    tmpCrossCursorInfo.ScreenCursorPos = new IIAPoint
                    {
                        X = cursorInfo.ScreenCursorPos.X, Y = cursorInfo.ScreenCursorPos.Y
                    };
                    tmpCrossCursorInfo.PosX = cursorInfo.PosX;
                    tmpCrossCursorInfo.PosY = cursorInfo.PosY;
                    simFmpContentsCursorFloatingViewModel.CursorCollenction.Add(tmpCrossCursorInfo);
                }
            }

            // The third argument keeps the panel from recalculating the positions that were just
            // restored.
            changeShowCusor(false, false, true);

            // Set after the cursors are in place. In camera mode a changed index runs
            // TargetValueChanged, which shows that camera's image and recalculates the cursors for
            // it.
            TargetValueIdx = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].TargetValueIdx;

            _isRestoreRunning = false;
        }

        /// <summary>
        /// Sends a DrawCursorMessage with ResetCursor set, using the current grid, screen type and
        /// coordinate mode. The receiver of SimFmpCursorChangeLayout carries out the reset.
        /// </summary>
        [RelayCommand]
        void ResetGrid()
        {
            changeShowCusor(true, false);
        }

        /// <summary>
        /// Runs the automatic geometric correction from the panel's cursors. The outline point list
        /// is rebuilt from those cursors in the current coordinate mode, and the controller runs
        /// the correction in a progress dialog. A success turns blending on, refreshes the history
        /// grid and saves the cursors into the new history entry.
        /// </summary>
        [RelayCommand]
        void DoAutoGeo()
        {
            // シミュレーション用スクリーンとカーソルの取得
            SimFmpContentsCursorFloatingWindow simFmpContentsCursorFloatingWin =
                App.GetService<SimFmpContentsCursorFloatingWindow>();
            SimFmpContentsCursorFloatingViewModel simFmpContentsCursorFloatingViewModel = null;
            if (simFmpContentsCursorFloatingWin != null)
            {
                simFmpContentsCursorFloatingViewModel =
                    simFmpContentsCursorFloatingWin.DataContext as SimFmpContentsCursorFloatingViewModel;
            }

            try
            {
                if (simFmpContentsCursorFloatingWin == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"simFmpContentsCursorFloatingWin is null"));
                }

                if (simFmpContentsCursorFloatingViewModel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage($"simFmpContentsCursorFloatingViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // contents gets the panel's grid counts here, not this page's HorGridNum and
            // VerGridNum.
            contents.NumH = simFmpContentsCursorFloatingViewModel.HorGridNum;
            contents.NumV = simFmpContentsCursorFloatingViewModel.VerGridNum;

            // Emptied here; the work callback fills it again in either coordinate mode.
            contents.ContetnsOutlinePointList.Clear();

            // Default size used when the shown image file does not exist. Camera cursors are
            // normalized to 0..1 and are scaled by this size.
            double imageWidth = 400;
            double imageHeight = 300;
            if (File.Exists(simFmpContentsCursorFloatingViewModel.ShowImagePath))
            {
                // The image is loaded only to read its size.
                BitmapImage image = new BitmapImage(new Uri(simFmpContentsCursorFloatingViewModel.ShowImagePath));
                imageWidth = image.Width;
                imageHeight = image.Height;
            }


            // Starts at 0. In camera mode nothing before the correction call sets it, so the
            // correction always runs there.
            int ret = 0;
            ProgressBarWindow.ShowDialog(null, () =>
                {
                    // The screen cursors are converted to projector points by the panel. A
                    // non-zero result skips the correction and goes to the error dialog.
                    if (Coordinate == 1)
                    {
                        List<ContentsOutlinePoint> tmpContentsOutlinePointList = new List<ContentsOutlinePoint>();
                        // The converted points reach contents only after a result of 0.
                        ret = simFmpContentsCursorFloatingWin.ConvertScreenCursorToPJ(ref tmpContentsOutlinePointList);
                        if (ret != 0)
                        {
                            return;
                        }

                        contents.ContetnsOutlinePointList.AddRange(tmpContentsOutlinePointList);
                    }
                    else
                    {
                        // Sorted by CursorID so that the point order matches the cursor numbering,
                        // whatever order the collection is in.
                        foreach (var cursorInfo in simFmpContentsCursorFloatingViewModel.CursorCollenction.OrderBy(
                                     o => o.CursorID).ToList())
                        {
                            ContentsOutlinePoint tmpContentsOutlinePoint = new ContentsOutlinePoint();
                            // With the default 400 x 300 size, a cursor at (0.25, 0.5) becomes the
                            // center (100, 150).
                            IIAVector3 centerPoint = new IIAVector3
                            {
                                X = (float)(cursorInfo.CursorPos.X * imageWidth),
                                Y = (float)(cursorInfo.CursorPos.Y * imageHeight),
                            };

                            tmpContentsOutlinePoint.ConfigInfo.Center = centerPoint;
                            // The camera id is stored as a negative layout number: camera 0
                            // becomes -1 and camera 2 becomes -3.
                            tmpContentsOutlinePoint.LayoutNo = -1 * (cursorInfo.CameraId + 1);
                            contents.ContetnsOutlinePointList.Add(tmpContentsOutlinePoint); //CursorPosは0~1の正規化したデータ
                        }
                    }

                    // Set inside the work callback. Outside IsInit the handler copies it to
                    // contents.ShowGuideType.
                    ShowGuideType = 2;

                    if (ret == 0)
                    {
                        // The configuration flag is passed as the second argument, so the two
                        // branches differ only in that value.
                        if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
                        {
                            ret = _simAdjustController.ExecuteAutoGeoCorrectOnsite(ObjectId, true);
                        }
                        else
                        {
                            ret = _simAdjustController.ExecuteAutoGeoCorrectOnsite(ObjectId, false);
                        }
                    }
                },
                () =>
                {
                    if (ret == 0)
                    {
                        IsInit = true;
                        EdgeBlending = true;

                        IsInit = false;

                        RefreshHistoryView();

                        MessageBoxWindow.ShowDialog(
                            null,
                            MessageBoxWindow.IconType.Success,
                            LanguageUtils.GetLanguageText("O_CA_GB_Msg_Completed"), null);
                    }
                    else
                    {
                        // Codes from the correction controller are mapped to their error dialogs.
                        // Any other non-zero code shows the generic "not completed" message.
                        switch (ret)
                        {
                            case 2001:
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode, "", "");
                                break;
                            case 2002:
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode, "", "");
                                break;
                            case 2004:
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode, "", "");
                                break;
                            case 2005:
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode, "", "");
                                break;
                            case 2006:
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode, "", "");
                                break;
                            case 2101:
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode, "", "");
                                break;
                            case 2104:
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode, "", "");
                                break;
                            case 2105:
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode, "", "");
                                break;
                            default:
                                MessageBoxWindow.ShowDialog(
                                    null,
                                    MessageBoxWindow.IconType.Error,
                                    LanguageUtils.GetLanguageText("O_CA_M_NotComleted"), null);
                                break;
                        }
                    }
                },
                LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));

            // A successful run appends a history entry, so the cursors are saved to the last
            // index.
            if (ret == 0)
            {
                CursorSave(contents.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count - 1);
            }
        }

        /// <summary>
        /// Applies the selected screen type through changeScreenType, then recomputes only the
        /// delete buttons against the new minimums. The insert buttons change only when
        /// changeScreenType raised a grid count and the handler ran.
        /// </summary>
        [RelayCommand]
        public void ScreenTypeLink(object obj)
        {
            // マッチングパターンのリセット
            changeScreenType();

            if (HorGridNum % 2 != 0 && (HorGridNum + 1) / 2 >= MinHorGridNum)
            {
                // For example, a horizontal curve on a single camera sets MinHorGridNum to 3. Then
                // 5 columns still allow delete, but 3 columns do not, since (3 + 1) / 2 = 2.
                HorDeleteBtnEnable = true;
            }
            else
            {
                HorDeleteBtnEnable = false;
            }
            if (VerGridNum % 2 != 0 && (VerGridNum + 1) / 2 >= MinVerGridNum)
            {
                VerDeleteBtnEnable = true;
            }
            else
            {
                VerDeleteBtnEnable = false;
            }
        }


        /// <summary>
        /// Called for every property change of this view model after the base class has raised
        /// PropertyChanged. Nothing below runs while IsInit is true.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // IsInit is true while the code itself sets properties, for example inside
            // changeShowCusor, so those changes are not handled as user edits.
            if (!IsInit)
            {
                if (e.PropertyName == "HorGridNum")
                {
                    // Clamps the grid so the product stays within MAX_CUSOR_NUM. For example, Ver
                    // 10 with Hor 40 gives Hor 300/10 = 30. The assignment raises this handler
                    // again.
                    if (MAX_CUSOR_NUM < (HorGridNum * VerGridNum))
                    {
                        // The assignment re-enters this handler. This outer call still reaches the
                        // HorGridNum case below, so the redraw and button updates run twice, both
                        // with the clamped value.
                        HorGridNum = MAX_CUSOR_NUM / VerGridNum;
                    }
                }
                else if (e.PropertyName == "VerGridNum")
                {
                    if (MAX_CUSOR_NUM < (HorGridNum * VerGridNum))
                    {
                        // Same clamp for rows: 20 columns with 20 rows gives 400, so the rows
                        // become 300 / 20 = 15.
                        VerGridNum = MAX_CUSOR_NUM / HorGridNum;
                    }
                }

                switch (e.PropertyName)
                {
                    case "MarginSetting":
                        changeMarginEnable();
                        break;
                    case "EdgeBlending":
                        changeBlendingEnable();
                        break;
                    case "Coordinate":
                        if (blnRollback) break;

                        // Entering camera mode converts the screen cursors to camera ones, and
                        // entering screen mode does the reverse. Each conversion runs after the
                        // panel for that mode has been shown.
                        if (Coordinate == 0)
                        {
                            ShowCameraPanel();
                            calcScreenOrCamCursorPosition(ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_ScreenToCamera);
                            DrawMiddlePanelCursor();
                        }
                        else
                        {
                            ShowScreenPanel();
                            calcScreenOrCamCursorPosition(ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToScreen);
                            DrawMiddlePanelCursor();
                        }

                        // Changing coordinates rebuilds the target list, and the reset of
                        // TargetValueIdx inside it must not trigger a camera switch.
                        targetRollback = true;
                        initTargetList();
                        targetRollback = false;
                        // Runs after the target list is rebuilt, because it depends on
                        // TargetList.Count.
                        checkGridSettingEnable();
                        break;
                    case "TargetValueIdx":
                        if (targetRollback) break;

                        // Acts only in camera mode. In screen mode the list holds just the "---"
                        // placeholder.
                        TargetValueChanged();
                        checkGridSettingEnable();
                        break;
                    case "HorGridNum":
                    case "VerGridNum":
                        // Sizes below 2 cannot form a grid and are not written to contents.
                        if (HorGridNum < 2 || VerGridNum < 2) return;
                        contents.NumH = HorGridNum;
                        contents.NumV = VerGridNum;

                        // Assigned here but not read anywhere in this class.
                        preHorGridNum = HorGridNum;
                        preVerGridNum = VerGridNum;

                        // Sends the redraw with the current InsertType, which is INSERT or DELETE
                        // only when the change came from AddCursors.
                        changeShowCusor();
                        // マッチングパターンが少ない場合、挿入削除を許可する(行、列別)
                        if ((HorGridNum * 2 - 1) * VerGridNum <= 300 && (Coordinate != 0 || TargetList.Count <= 1))
                        {
                            // Insert is offered when doubling the columns to 2n - 1 keeps the
                            // total within 300, and the page is not in camera mode with several
                            // targets. For example, 10 columns by 15 rows gives 19 x 15 = 285,
                            // which is allowed; 16 rows gives 304, which is not.
                            HorInsertBtnEnable = true;
                        }
                        else
                        {
                            HorInsertBtnEnable = false;
                        }
                        if ((VerGridNum * 2 - 1) * HorGridNum <= 300 && (Coordinate != 0 || TargetList.Count <= 1))
                        {
                            // Rows use the same test with the axes swapped.
                            VerInsertBtnEnable = true;
                        }
                        else
                        {
                            VerInsertBtnEnable = false;
                        }
                        // InitialValueの場合削除不可のため、削除を許可しない
                        if (HorGridNum % 2 != 0 && (HorGridNum + 1) / 2 >= MinHorGridNum)
                        {
                            HorDeleteBtnEnable = true;
                        }
                        else
                        {
                            HorDeleteBtnEnable = false;
                        }
                        if (VerGridNum % 2 != 0 && (VerGridNum + 1) / 2 >= MinVerGridNum)
                        {
                            VerDeleteBtnEnable = true;
                        }
                        else
                        {
                            VerDeleteBtnEnable = false;
                        }

                        break;
                    case "ShowGuideType":
                        // contents.ShowGuideType is written only here, so guide types set while
                        // IsInit is true are not copied.
                        this.contents.ShowGuideType = ShowGuideType;
                        break;
                    case "SelectedHistoryIndex":
                        // Any selection change enables Restore. This includes a change back to -1,
                        // which Restore ignores.
                        RestoreEnable = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Loads contents, fills the combo lists, snapshots history and resets the cursors. With
        /// more than one camera, the grid comes from pjLayout.json.
        /// </summary>
        private void initPageData()
        {
            if (contents == null)
            {
                contents = (ContentsOutlineSimObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            }

            // The combo lists are filled before initTargetList, which reads Coordinate to choose
            // between camera names and the placeholder.
            initCoodinate();

            initTargetList();
            initShowGuide();
            initScreenType();
            // The history snapshot is taken before anything below changes contents. It also
            // empties contents.CursorInfoList.
            initPreHistory();

    
            // Sent with an empty payload; only the token is used.
            WeakReferenceMessenger.Default.Send<string,string>("",MessageToken.HideFirstEnterCanvas);

            // SimFMP用
            if (contents.CamLayoutInfo.CamLayoutList.Count(_ => true) > 1)
            {
                // With more than one camera layout, the grid size comes from the saved projector
                // layout. If the window service is missing, the counts stay as they are.
                SimFmpContentsCursorFloatingWindow simFmpContentsCursorFloatingWin = App.GetService<SimFmpContentsCursorFloatingWindow>();
                if (simFmpContentsCursorFloatingWin != null)
                {
                    // 保存先ディレクトリ
                    var pjLayoutPath = ProjectManager.GetInstance().GetWorkspace();
                    // The file sits in the workspace folder named after ObjectId, as
                    // workspace\ObjectId\pjLayout.json.
                    pjLayoutPath = pjLayoutPath + @"\" + ObjectId;
                    PjLayoutJson jsonPjLayout = simFmpContentsCursorFloatingWin.analysePjLayoutJson(Path.Combine(pjLayoutPath, "pjLayout.json"));
                    // The json holds the largest zero-based index, so a count is that value + 1.
                    HorGridNum = jsonPjLayout.max_horizontial + 1;
                    VerGridNum = jsonPjLayout.max_vertical + 1;
                }
            }
            // blnInit reloads the panel from contents.CursorInfoList, which initPreHistory has
            // just emptied. The reload only happens in camera mode.
            changeShowCusor(false,true);
        }

        /// <summary>
        /// Prepares the correction once and shows the history. On the first entry in on-site mode
        /// it also saves history entry 0.
        /// </summary>
        private void initGeoHistoryGrid()
        {
            // Stays -1 when the prepare call is skipped, so the history grid is not refreshed in
            // that case.
            int ret = -1;
            ProgressBarWindow.ShowDialog(null, () =>
                {
                    if (!_isPrepared)
                    {
                        // Read before the prepare call. The check after the dialog depends on it.
                        firstEnter = contents.CamLayoutInfo.CamLayoutList[0].IsReDetectGridForGeo;
                        DownloadAllContentsObjFile(contents, false);
                        ret =
                            _simAdjustController.ExecuteAutoGeoCorrectOnsitePrepare(ObjectId);
                    }
                },
                () =>
                {
                    // A result of 0 turns blending on without calling SetBlendMode and fills the
                    // history grid. Any other result leaves both unchanged.
                    if (ret == 0)
                    {
                        IsInit = true;
                        EdgeBlending = true;


                        IsInit = false;

                        RefreshHistoryView();
                    }
                },
                LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));


            // いちを保存
            if (firstEnter)
            {
                // Only BindingStates 1, the case marked as on-site, rebuilds entry 0 here as a
                // default grid. InitOriginalHistory later adjusts its cursors from the panel's
                // reset points.
                if (contents.BindingStates == 1)
                {
                    // OnSITE
                    CursorSave(0);
                }
            }
        }

        /// <summary>
        /// Loads the most recent saved geometric setting from the controller into this page and the
        /// floating panel: coordinate mode, grid counts and every cursor with both its camera and
        /// screen position. It returns true when a setting was found and the panel was available.
        /// With no setting it changes nothing and returns false.
        /// </summary>
        public bool RestoreRecentlyCursor()
        {
            bool blnFindRecentlyHistory = false;
            var automatedAdjustHistory = _simAdjustController.GetRecentlyGeoSetting(contents);

            if (automatedAdjustHistory != null)
            {
                // シミュレーション用スクリーンとカーソルの取得
                SimFmpContentsCursorFloatingWindow simFmpContentsCursorFloatingWin =
                    App.GetService<SimFmpContentsCursorFloatingWindow>();
                SimFmpContentsCursorFloatingViewModel simFmpContentsCursorFloatingViewModel = null;
                if (simFmpContentsCursorFloatingWin != null)
                {
                    simFmpContentsCursorFloatingViewModel =
                        simFmpContentsCursorFloatingWin.DataContext as SimFmpContentsCursorFloatingViewModel;
                }

                try
                {
                    if (simFmpContentsCursorFloatingWin == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"simFmpContentsCursorFloatingWin is null"));
                    }

                    if (simFmpContentsCursorFloatingViewModel == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage($"simFmpContentsCursorFloatingViewModel is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return false;
                }

                // Setting Coordinate first runs the coordinate handler, which switches panels and
                // rebuilds the target list before the cursors are replaced.
                Coordinate = automatedAdjustHistory.CoordinateIdx;
                // The grid counts are set before the collection is filled, because changing them
                // redraws the cursors.
                VerGridNum = automatedAdjustHistory.NumV;
                HorGridNum = automatedAdjustHistory.NumH;
                simFmpContentsCursorFloatingViewModel.CursorCollenction.Clear();

                foreach (var cursorInfo in automatedAdjustHistory.CursorInfoList)
                {
                    var tmpCrossCursorInfo = new CrossCursorInfo();
                    tmpCrossCursorInfo.CursorPos = new IIAPoint
                    {
                        X = cursorInfo.CursorPos.X, Y = cursorInfo.CursorPos.Y
                    };

                    // 中間カーソル座標
                    tmpCrossCursorInfo.ScreenCursorPos = new IIAPoint
                    {
                        X = cursorInfo.ScreenCursorPos.X,
                        Y = cursorInfo.ScreenCursorPos.Y
                    };

                    tmpCrossCursorInfo.PosX = cursorInfo.PosX;
                    tmpCrossCursorInfo.PosY = cursorInfo.PosY;
                    tmpCrossCursorInfo.CursorID = cursorInfo.CursorID;
                    tmpCrossCursorInfo.CameraId = cursorInfo.CameraId;
                    simFmpContentsCursorFloatingViewModel.CursorCollenction.Add(tmpCrossCursorInfo);
                }

                changeShowCusor(false, false, true);

                blnFindRecentlyHistory = true;
            }

            return blnFindRecentlyHistory;
        }

        /// <summary>
        /// Copies each history entry, so CursorSave(0) can rebuild entry 0 after contents has been
        /// changed. It then empties the working cursor list.
        /// </summary>
        private void initPreHistory()
        {
            // Only the first camera layout's history is read, as everywhere else in this class.
            for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count; i++)
            {
                var history = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[i];
                List<CursorInfo> cursorInfos = new List<CursorInfo>();

                // Every point is copied into a new IIAPoint, so later moves of the working cursors
                // do not change the snapshot.
                foreach (var cursorInfo in history.CursorInfoList)
                {
                    CursorInfo tmpInfo = new CursorInfo();
                    tmpInfo.CursorID = cursorInfo.CursorID;
                    tmpInfo.CursorPos = new IIAPoint { X = cursorInfo.CursorPos.X, Y = cursorInfo.CursorPos.Y };
                    tmpInfo.CameraId = cursorInfo.CameraId;
                    tmpInfo.PosX = cursorInfo.PosX;
                    tmpInfo.PosY = cursorInfo.PosY;
                    tmpInfo.ScreenCursorPos = new IIAPoint { X = cursorInfo.ScreenCursorPos.X, Y = cursorInfo.ScreenCursorPos.Y };

                    cursorInfos.Add(tmpInfo);
                }
                preGeoHistory.Add(cursorInfos);

                PreAutoAdjustHistory preAutoAdjustHistory = new PreAutoAdjustHistory();
                preAutoAdjustHistory._screenType = history.ScreenType;
                preAutoAdjustHistory._numH = history.NumH;
                preAutoAdjustHistory._numV = history.NumV;
                preAutoAdjustHistory._marginEnable = history.MarginEnbale;
                preAutoAdjustHistory._coordinateIdx = history.CoordinateIdx;
                for (int j = 0; j < history.MarginSettings.Count; j++)
                {
                    var margin = new IIAPoint()
                    {
                        X = history.MarginSettings[j].X,
                        Y = history.MarginSettings[j].Y,
                    };
                    preAutoAdjustHistory._marginSettings.Add(margin);
                }
                preAutoAdjustHistoryList.Add(preAutoAdjustHistory);
            }

            // Clamped in CursorSave if it is out of range for the snapshot.
            this.preGeoHistorySelectIndex =
                contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex;

            // Emptied after the snapshot, so the working list starts empty.
            contents.CursorInfoList.Clear();
        }

        /// <summary>
        /// Runs on the InitOriginalHistory message. On the first entry it merges the floating
        /// panel's reset points into history entry 0. For BindingStates 0 and 2 it also converts
        /// every history entry's screen cursors into camera positions through the panel.
        /// </summary>
        private void InitOriginalHistory()
        {
            SimFmpContentsCursorFloatingWindow simFmpContentsCursorFloatingWin =
                App.GetService<SimFmpContentsCursorFloatingWindow>();
            SimFmpContentsCursorFloatingViewModel simFmpContentsCursorFloatingViewModel = null;
            if (simFmpContentsCursorFloatingWin != null)
            {
                simFmpContentsCursorFloatingViewModel =
                    simFmpContentsCursorFloatingWin.DataContext as SimFmpContentsCursorFloatingViewModel;
            }

            try
            {
                if (simFmpContentsCursorFloatingWin == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simFmpContentsCursorFloatingWin is null"));
                }

                if (simFmpContentsCursorFloatingViewModel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simFmpContentsCursorFloatingViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // 初回かつOnsite場合、カーソル位置調整
            if (simFmpContentsCursorFloatingViewModel != null)
            {
                if (firstEnter)
                {
                    // Nothing below is merged unless retsetCursorPoints has entries. With no reset
                    // points, entry 0 keeps its cursors.
                    if (simFmpContentsCursorFloatingViewModel.retsetCursorPoints.Count > 0)
                    {
                        if (contents.BindingStates == 1)
                        {
                            // OnSITE
                            var geoInfo = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0];
                            // Cursors are matched by grid position PosX and PosY, not by CursorID.
                            // Every cursor at a matching position takes the reset point's camera
                            // position.
                            foreach (var point in simFmpContentsCursorFloatingViewModel.retsetCursorPoints)
                            {
                                foreach (var info in geoInfo.CursorInfoList)
                                {
                                    if (info.PosX == point.PosX && info.PosY == point.PosY)
                                    {
                                        info.CursorPos = new IIAPoint { X = point.CursorPos.X, Y = point.CursorPos.Y };
                                    }
                                }
                            }

                            // The screen positions come from the panel's current collection, not
                            // from the reset points.
                            foreach (var point in simFmpContentsCursorFloatingViewModel.CursorCollenction)
                            {
                                foreach (var info in geoInfo.CursorInfoList)
                                {
                                    if (info.PosX == point.PosX && info.PosY == point.PosY)
                                    {
                                        info.ScreenCursorPos = new IIAPoint
                                        {
                                            X = point.ScreenCursorPos.X, Y = point.ScreenCursorPos.Y
                                        };
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (firstEnter)
            {
                if (simFmpContentsCursorFloatingViewModel != null)
                {
                    if (simFmpContentsCursorFloatingViewModel.retsetCursorPoints.Count > 0)
                    {
                        if (contents.BindingStates == 0)
                        {
                            // OffSITE
                            var geoInfo = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0];
                            // For state 0, the conversion loop below then overwrites CursorPos
                            // again for every cursor whose grid position appears in the converted
                            // collection.
                            foreach (var point in simFmpContentsCursorFloatingViewModel.retsetCursorPoints)
                            {
                                foreach (var info in geoInfo.CursorInfoList)
                                {
                                    if (info.PosX == point.PosX && info.PosY == point.PosY)
                                    {
                                        info.CursorPos = new IIAPoint { X = point.CursorPos.X, Y = point.CursorPos.Y };
                                    }
                                }
                            }
                        }

                        // Each history entry is loaded into the panel in turn, converted from
                        // screen to camera, and its CursorPos is written back. A failed conversion
                        // stops the loop and skips the rest.
                        if (contents.BindingStates == 0 || contents.BindingStates == 2)
                        {
                            // OffSiteとPj単独
                            foreach (var geoInfo in contents.CamLayoutInfo.CamLayoutList[0].GeoHistory)
                            {
                                // Only screen positions, grid positions and ids are loaded.
                                // CursorPos is read back after the conversion.
                                simFmpContentsCursorFloatingViewModel.CursorCollenction.Clear();
                                foreach (var info in geoInfo.CursorInfoList)
                                {
                                    var tmpCursorInfo = new CrossCursorInfo();
                                    tmpCursorInfo.ScreenCursorPos = new IIAPoint
                                    {
                                        X = info.ScreenCursorPos.X, Y = info.ScreenCursorPos.Y
                                    };
                                    tmpCursorInfo.PosX = info.PosX;
                                    tmpCursorInfo.PosY = info.PosY;
                                    tmpCursorInfo.CursorID = info.CursorID;
                                    simFmpContentsCursorFloatingViewModel.CursorCollenction.Add(tmpCursorInfo);
                                }

                                // The panel's grid counts are switched to the entry's size before
                                // converting.
                                simFmpContentsCursorFloatingViewModel.VerGridNum = geoInfo.NumV;
                                simFmpContentsCursorFloatingViewModel.HorGridNum = geoInfo.NumH;

                                if (simFmpContentsCursorFloatingWin.ConvertScreenCursorToCamera() !=
                                    0)
                                {
                                    // Returning here leaves firstEnter true, BindingStates
                                    // unchanged and the panel holding this entry's cursors, so the
                                    // next InitOriginalHistory message runs this block again.
                                    return;
                                }

                                foreach (var converted in simFmpContentsCursorFloatingViewModel.CursorCollenction)
                                {
                                    foreach (var info in geoInfo.CursorInfoList)
                                    {
                                        if (info.PosX == converted.PosX && info.PosY == converted.PosY)
                                        {
                                            info.CursorPos = new IIAPoint
                                            {
                                                X = converted.CursorPos.X, Y = converted.CursorPos.Y,
                                            };
                                        }
                                    }
                                }
                            }

                            // Afterwards the panel gets the reset points and the current grid size
                            // back.
                            simFmpContentsCursorFloatingViewModel.CursorCollenction.Clear();
                            foreach (var cursorInfo in simFmpContentsCursorFloatingViewModel.retsetCursorPoints)
                            {
                                var tmpInfo = new CrossCursorInfo();
                                tmpInfo.CursorPos = new IIAPoint
                                {
                                    X = cursorInfo.CursorPos.X, Y = cursorInfo.CursorPos.Y
                                };
                                // Some reset points carry no screen position; for those, none is
                                // copied.
                                if (cursorInfo.ScreenCursorPos != null)
                                {
                                    tmpInfo.ScreenCursorPos = new IIAPoint
                                    {
                                        X = cursorInfo.ScreenCursorPos.X, Y = cursorInfo.ScreenCursorPos.Y
                                    };
                                }

                                tmpInfo.PosX = cursorInfo.PosX;
                                tmpInfo.PosY = cursorInfo.PosY;
                                tmpInfo.CursorID = cursorInfo.CursorID;
                                simFmpContentsCursorFloatingViewModel.CursorCollenction.Add(tmpInfo);
                            }

                            // The panel's grid goes back to this page's counts, replacing the
                            // per-entry sizes set in the loop.
                            simFmpContentsCursorFloatingViewModel.VerGridNum = this.VerGridNum;
                            simFmpContentsCursorFloatingViewModel.HorGridNum = this.HorGridNum;
                        }
                    }
                }

                // Cleared after the first complete run, so later messages skip the merge.
                firstEnter = false;
            }

            // Set to 0 on every call, so the on-site path of CursorSave(0) only runs until this
            // message arrives.
            contents.BindingStates = 0;
        }

        private void initCoodinate()
        {
            // Clearing the list the combo box binds to can reset the selection, so the value is
            // saved and put back.
            int coodinateValue = Coordinate;
            CoordinateList.Clear();
            CoordinateList.Add(LanguageUtils.GetLanguageText("GL_Camera"));
            CoordinateList.Add(LanguageUtils.GetLanguageText("GL_Screen"));

            // The generated setter skips equal values. If the selection survived the clear, no
            // change is raised and the Coordinate handler does not run.
            Coordinate = coodinateValue;
        }

        /// <summary>
        /// Rebuilds TargetList for the current coordinate mode and resets the selection to the
        /// first entry. Camera mode lists each camera layout with a non-empty CameraID, using the
        /// camera object's ObjId and ObjName. Screen mode, and every case without cameras, gets the
        /// single placeholder.
        /// </summary>
        private void initTargetList()
        {
            ObservableCollection<KeyValuePair<string, string>> targetList =
                new ObservableCollection<KeyValuePair<string, string>>();
            if (Coordinate == 0)
            {
                // The one-layout and several-layout branches build the list in the same way.
                if (contents.CamLayoutInfo.CamLayoutList.Count(_ => true) == 1)
                {
                    contents.CamLayoutInfo.CamLayoutList
                        .FindAll(o => !string.IsNullOrEmpty(o.CameraID))
                        .ForEach(o =>
                        {
                            // Each CameraID must resolve to a CameraObject in master data, as the
                            // cast and the ObjId read require.
                            CameraObject camera =
                                (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(o.CameraID);
                            targetList.Add(new KeyValuePair<string, string>(camera.ObjId, camera.ObjName));
                        });
                }
                else if (contents.CamLayoutInfo.CamLayoutList.Count(_ => true) > 1)
                {
                    contents.CamLayoutInfo.CamLayoutList
                        .FindAll(o => !string.IsNullOrEmpty(o.CameraID))
                        .ForEach(o =>
                        {
                            CameraObject camera =
                                (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(o.CameraID);
                            targetList.Add(new KeyValuePair<string, string>(camera.ObjId, camera.ObjName));
                        });
                }
                else
                {
                    // When there are no camera layouts, a "---" placeholder is used. The list is
                    // never left empty.
                    targetList.Add(new KeyValuePair<string, string>("0", "---"));
                }
            }
            else if (Coordinate == 1)
            {
                targetList.Add(new KeyValuePair<string, string>("0", "---"));
            }

            if (targetList.Count == 0)
            {
                // This also covers camera mode when every layout's CameraID is empty, and any
                // Coordinate other than 0 or 1.
                targetList.Add(new KeyValuePair<string, string>("0", "---"));
            }

            // A new collection is assigned rather than the old one cleared, so bindings see a
            // single replacement.
            TargetList = targetList;
            // Outside IsInit and targetRollback, a change from another index runs
            // TargetValueChanged.
            TargetValueIdx = 0;
            preTargetValueIdx = 0;

            // The picker is only enabled when there is more than one camera to choose from.
            if (TargetList.Count > 1)
            {
                TargetEnable = true;
            }
            else
            {
                TargetEnable = false;
            }
        }

        /// <summary>
        /// Fills GuideItems with keys 0 to 2 in a fixed order. Unlike initCoodinate and
        /// initScreenType, it does not keep the selected value. It is called only from initPageData
        /// and not on language changes.
        /// </summary>
        private void initShowGuide()
        {
            GuideItems.Clear();
            GuideItems.Add(new KeyValuePair<int, string>(0,
                LanguageUtils.GetLanguageText("O_CA_GB_Adjust_SG_CursorGuide")));
            GuideItems.Add(
                new KeyValuePair<int, string>(1, LanguageUtils.GetLanguageText("O_CA_GB_Adjust_SG_CursorOnly")));
            GuideItems.Add(new KeyValuePair<int, string>(2, LanguageUtils.GetLanguageText("GL_OFF")));
        }

        /// <summary>
        /// Rebuilds ScreenTypeList with the current language texts and puts ScreenType back
        /// afterwards, the same save-and-restore as initCoodinate. Keys 0 to 3 are the values that
        /// changeScreenType switches on.
        /// </summary>
        private void initScreenType()
        {
            int screenTypeValue = ScreenType;
            ScreenTypeList.Clear();
            ScreenTypeList.Add(new KeyValuePair<int, string>(0, LanguageUtils.GetLanguageText("GL_Flat")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(1, LanguageUtils.GetLanguageText("GL_HorizontalCurve")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(2, LanguageUtils.GetLanguageText("GL_VerticalCurve")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(3, LanguageUtils.GetLanguageText("GL_H-VCurve")));
            ScreenType = screenTypeValue;
        }

        /// <summary>
        /// Sends the current grid, screen type and coordinate mode to the cursor panel. blnInit
        /// also reloads the camera cursors from contents, and bDontCalcCursorPos marks the message
        /// as Init so positions are not recalculated.
        /// </summary>
        public void changeShowCusor(bool blnReset = false, bool blnInit = false, bool bDontCalcCursorPos = false)
        {
            // Set so that properties changed inside this method are ignored by the handler.
            IsInit = true;


            DrawCursorMessage dcMessage = new DrawCursorMessage();
            // The cast relies on ContourUtil.CoordinatesType using the same numbering as
            // Coordinate.
            dcMessage.CoordinateType = (LorviZa.Utilities.ContourUtil.CoordinatesType)Coordinate; //座標切替
            if (Coordinate == 0) //カメラ
            {
                int cameraId = TargetValueIdx; //カメラID
                var path = ProjectManager.GetInstance().GetWorkspace();
                path = path + @"\" + contents.ObjId;
                // Cameras are numbered from 1 with three digits: TargetValueIdx 0 gives Cam001.
                string imagePath = string.Format(@"{0}\testK\Cam{1}\cursor_adjust.png", path,
                    (cameraId + 1).ToString("000"));
                dcMessage.ShowImage = imagePath; //カメラ画像とマトリクス詳細
                // If the target list is empty it is rebuilt here. IsInit is already set, so the
                // index reset inside does not reach TargetValueChanged.
                if (TargetList.Count == 0)
                {
                    initTargetList();
                }

                // Both modes keep the cursors inside the inner square from 0.1 to 0.9 of the
                // normalized area. Only screen mode shows the grid.
                dcMessage.CursorRange =
                    new Rect(new Point(0.1, 0.1),
                        new Point(0.9, 0.9)); //四角範囲
                dcMessage.ShowGrid = false; //グリッド表示・非表示
            }
            else //スクリーン
            {
                dcMessage.CursorRange =
                    new Rect(new Point(0.1, 0.1),
                        new Point(0.9, 0.9));
                dcMessage.ShowGrid = true;
            }

            dcMessage.ScreenType = (LorviZa.Model.ScreenTypes)ScreenType; //スクリーンタイプ
            dcMessage.CursorVerNum = VerGridNum; //グリッド行数
            dcMessage.CursorHorNum = HorGridNum; //グリッド列数
            dcMessage.ShowCursor = true; //カーソル表示・非表示
            dcMessage.ResetCursor = blnReset;
            
            dcMessage.Init = blnInit || bDontCalcCursorPos;

            // NONE except during AddCursors, which sets it around the grid change that leads here.
            dcMessage.InsertType = InsertType;

            if (blnInit)
            {
                // The collection is refilled before the message goes out.
                InitCursorCollection();
            }

            // Guide value 2 is the OFF item in GuideItems, so cursors and grid are hidden.
            if (GuideValue == 2)
            {
                dcMessage.ShowCursor = false;
                dcMessage.ShowGrid = false;
            }

            // IsInit is set to false afterwards whatever it was on entry, so a caller that had set
            // IsInit itself finds it cleared.
            WeakReferenceMessenger.Default.Send(dcMessage, MessageToken.SimFmpCursorChangeLayout);
            IsInit = false;
        }

        /// <summary>
        /// Sets the minimum grid size for the chosen screen type. A curved axis needs at least 3
        /// points, and with several cameras the chaining axis needs camera count + 1. For example,
        /// 3 cameras in horizontal mode gives a minimum of 4 columns.
        /// </summary>
        private void changeScreenType()
        {
            // The previous type is kept so HandleInvalidData can go back to it.
            int safeScreenType = contents.ScreenType;
            // contents.ScreenType takes the new type at once. HandleInvalidData writes the saved
            // type back if the new minimums do not fit.
            contents.ScreenType = ScreenType;
            switch (ScreenType)
            {
                // Flat type: there is no curved axis, so only the multi-camera axis raises its
                // minimum, and no 300-cursor check is made.
                case 0:
                    if (contents.CamLayoutInfo.CamLayoutList.Count(_ => true) == 1)
                    {
                        MinHorGridNum = 2;
                        MinVerGridNum = 2;
                    }
                    else
                    {
                        // IsHorizontalMode decides whether the camera-count minimum applies to
                        // columns or to rows.
                        if (contents.IsHorizontalMode)
                        {
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1;
                            MinVerGridNum = 2;
                        }
                        else
                        {
                            MinHorGridNum = 2;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1;
                        }
                    }

                    break;
                case 1:
                    // Horizontal curve: columns need at least 3 on a single camera.
                    if (contents.CamLayoutInfo.CamLayoutList.Count(_ => true) == 1)
                    {
                        // If the new minimums would exceed 300 cursors, the type is reverted and
                        // the minimums stay as they were.
                        if (!HandleInvalidData(safeScreenType, 3, 2))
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
                            // With several cameras only the camera-count minimum is applied. For 2
                            // cameras that is 3 columns, so a horizontal curve still has 3.
                            if (!HandleInvalidData(safeScreenType, contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1, 2))
                            {
                                return;
                            }
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1;
                            MinVerGridNum = 2;
                        }
                        else
                        {
                            // In vertical mode the column minimum is 2 even for a horizontal
                            // curve. The block after the switch still raises the current column
                            // count to 3.
                            if (!HandleInvalidData(safeScreenType, 2, contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1))
                            {
                                return;
                            }
                            MinHorGridNum = 2;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1;
                        }
                    }

                    break;
                case 2:
                    // Vertical curve mirrors case 1 with rows and columns swapped.
                    if (contents.CamLayoutInfo.CamLayoutList.Count(_ => true) == 1)
                    {
                        if (!HandleInvalidData(safeScreenType, 2, 3))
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
                            if (!HandleInvalidData(safeScreenType, contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1, 2))
                            {
                                return;
                            }
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1;
                            MinVerGridNum = 2;
                        }
                        else
                        {
                            if (!HandleInvalidData(safeScreenType, 2, contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1))
                            {
                                return;
                            }
                            MinHorGridNum = 2;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1;
                        }
                    }

                    break;
                case 3:
                    // Both axes curved: a single camera needs 3 x 3. With several cameras, the
                    // camera axis gets camera count + 1 and the other axis 3. For example, 4
                    // cameras in vertical mode give 3 columns and 5 rows.
                    if (contents.CamLayoutInfo.CamLayoutList.Count(_ => true) == 1)
                    {
                        if (!HandleInvalidData(safeScreenType, 3, 3))
                        {
                            return;
                        }

                        MinHorGridNum = 3;
                        MinVerGridNum = 3;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode)
                        {
                            if (!HandleInvalidData(safeScreenType, contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1, 3))
                            {
                                return;
                            }

                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1;
                            MinVerGridNum = 3;
                        }
                        else
                        {
                            if (!HandleInvalidData(safeScreenType, 3, contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1))
                            {
                                return;
                            }

                            MinHorGridNum = 3;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count(_ => true) + 1;
                        }
                    }

                    break;
                default:
                    // Any other value leaves the minimums unchanged.
                    break;
            }

            // The current grid is raised to the curved-axis minimum of 3. Camera-count minimums
            // are not enforced here.
            if (ScreenType == 1 || ScreenType == 3)
            {
                if (HorGridNum < 3)
                {
                    // Raising the count runs the grid handler, which copies it to contents and
                    // redraws.
                    HorGridNum = 3;
                }
            }

            if (ScreenType == 2 || ScreenType == 3)
            {
                if (VerGridNum < 3)
                {
                    VerGridNum = 3;
                }
            }
        }

        /// <summary>
        /// Returns false, and restores the saved screen type, when a minimum times the current
        /// other-axis count is over 300. For example, a minimum of 3 with 101 rows gives 303.
        /// </summary>
        private bool HandleInvalidData(int SaveScreenType, int mHorGridNum, int mVerGridNum)
        {
            // Each minimum is multiplied by the current count of the other axis, so only the
            // smallest grid allowed for the new type is tested. For example, 3 x 100 rows = 300
            // passes, because only values above 300 fail.
            bool blnRet = true;
            // マッチングパターン上限数を超えた場合スクリーンタイプをセーブデータに戻す
            if (mHorGridNum * VerGridNum > 300 || mVerGridNum * HorGridNum > 300)
            {
                contents.ScreenType = SaveScreenType; // 保存したデータを使用する。
                // Setting ScreenType back raises a change, but the handler has no case for it, so
                // nothing else runs.
                ScreenType = SaveScreenType;
                blnRet = false;
            }

            return blnRet;
        }

        /// <summary>
        /// Called only from the handler, so a MarginSetting change made while IsInit is true leaves
        /// contents.MarginEnable as it was.
        /// </summary>
        private void changeMarginEnable()
        {
            contents.MarginEnable = MarginSetting;
        }

        private void changeBlendingEnable()
        {
            // Applies the EdgeBlending flag to every FMP output of every projector layout. Devices
            // that are not FmpOutput are skipped.
            ProgressBarWindow.ShowDialog(null,
                () =>
                {
                    foreach (var layout in contents.PjLayoutInfo.PjLayoutList)
                    {
                        if (layout.DevicseID.Count > 0)
                        {
                            foreach (var outputId in layout.DevicseID)
                            {
                                if (IIAController.Controller.MasterDataManager.Default.GetObject(outputId) as FmpOutput ==
                                    null)
                                {
                                    continue;
                                }

                                // The controller and the output index are looked up for each
                                // output id, so outputs on different controllers each get their
                                // own call.
                                FmpController fmpController = GetFmpControllerByOutput(outputId);

                                //Output取得
                                int outputIndex = GetFmpOutputIndex(outputId);

                                int flag = 0;
                                if (EdgeBlending)
                                {
                                    flag = 1;
                                }
                                else
                                {
                                    flag = 0;
                                }

                                fmpController.SetBlendMode(outputIndex, flag);
                            }
                        }
                    }
                },
                LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));
        }

        /// <summary>
        /// Rebuilds DataGridItemSource from the first camera layout's GeoHistory, read again from
        /// master data by ObjectId. If that lookup is not a ContentsOutlineSimObject, the grid
        /// keeps its rows. Later entries show the OK result text, and entry 0 shows "---".
        /// </summary>
        private void RefreshHistoryView()
        {
            GarvoLio.Data.ContentsOutlineSimObject contentsOutline =
                IIAController.Controller.MasterDataManager.Default.GetObject(this.ObjectId) as
                    GarvoLio.Data.ContentsOutlineSimObject;
            if (contentsOutline != null)
            {
                DataGridItemSource.Clear();
                CamLayout camLayout = contentsOutline.CamLayoutInfo.CamLayoutList[0];
                foreach (var geoHistory in camLayout.GeoHistory)
                {
                    var executeResult = new ExecuteResult();
                    // Entry 0 is always shown as the original. Later entries show their number
                    // taken from the name, so "Attempt3" becomes "3".
                    if (camLayout.GeoHistory.IndexOf(geoHistory) == 0)
                    {
                        executeResult.Date = geoHistory.UpdateTime;
                        executeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Original");
                        executeResult.Result = "---";
                    }
                    else
                    {
                        var attemptText = geoHistory.Name.Replace("Attempt", "");
                        executeResult.Date = geoHistory.UpdateTime;
                        executeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Attempt") + attemptText;
                        executeResult.Result = LanguageUtils.GetLanguageText("GL_OK");
                    }

                    DataGridItemSource.Add(executeResult);
                }
            }
        }

        /// <summary>
        /// Shows the screen layout in the floating window. On success it turns the guide on with
        /// type 0 and sets the panel to screen coordinates. With no window or view model it does
        /// nothing, and Coordinate stays as the caller set it.
        /// </summary>
        private void ShowScreenPanel()
        {
            // シミュレーション用スクリーンとカーソルの取得
            SimFmpContentsCursorFloatingWindow simFmpContentsCursorFloatingWin =
                App.GetService<SimFmpContentsCursorFloatingWindow>();
            if (simFmpContentsCursorFloatingWin != null)
            {
                SimFmpContentsCursorFloatingViewModel sfcfcvm =
                    simFmpContentsCursorFloatingWin.DataContext as SimFmpContentsCursorFloatingViewModel;

                if (sfcfcvm != null)
                {
                    // If the screen layout fails to show, the coordinate is forced back to camera,
                    // with blnRollback set so the handler does not switch again.
                    if (simFmpContentsCursorFloatingWin.ShowScreenLayout() != 0)
                    {
                        blnRollback = true;
                        Coordinate = 0;
                        sfcfcvm.Coordinate = 0;
                        blnRollback = false;

                        return;
                    }

                    // Outside IsInit the handler also copies this to contents.ShowGuideType.
                    ShowGuideType = 0;
                    IsShowGuideEnable = true;

                    sfcfcvm.Coordinate = 1;
                    // The guide line and the guide are both updated with the same type.
                    simFmpContentsCursorFloatingWin.ShowGuideLine(ShowGuideType);
                    simFmpContentsCursorFloatingWin.ShowGuide(ShowGuideType);
                }
            }
        }

        /// <summary>
        /// Asks the receiver of SimFmpContentsCursorDraw to redraw; the payload is an empty string.
        /// </summary>
        private void DrawMiddlePanelCursor()
        {
            WeakReferenceMessenger.Default.Send("", MessageToken.SimFmpContentsCursorDraw);
        }

        /// <summary>
        /// Points the floating window at the image for the selected camera and shows the camera
        /// layout. On success it turns the guide off and disables it, sets the panel to camera
        /// coordinates and stops ProjectorCursorTaskProcessor. A failure falls back to screen mode.
        /// </summary>
        private void ShowCameraPanel()
        {
            // シミュレーション用スクリーンとカーソルの取得
            SimFmpContentsCursorFloatingWindow simFmpContentsCursorFloatingWin =
                App.GetService<SimFmpContentsCursorFloatingWindow>();
            if (simFmpContentsCursorFloatingWin != null)
            {
                SimFmpContentsCursorFloatingViewModel sfcfcvm =
                    simFmpContentsCursorFloatingWin.DataContext as SimFmpContentsCursorFloatingViewModel;

                if (sfcfcvm != null)
                {
                    var path = Path.Combine(ProjectManager.GetInstance().GetWorkspace(), contents.ObjId);
                    int cameraId = TargetValueIdx;
                    // Same path scheme as changeShowCusor, with the first part built by
                    // Path.Combine; for example, TargetValueIdx 2 gives Cam003.
                    string imagePath = string.Format(@"{0}\testK\Cam{1}\cursor_adjust.png", path, (cameraId + 1).ToString("000"));

                    if (File.Exists(imagePath))
                    {
                        sfcfcvm.ShowImage = true;
                        sfcfcvm.ShowImagePath = imagePath;
                    }
                    else
                    {
                        // ShowImagePath keeps its old value when the file is missing. DoAutoGeo
                        // checks that path again before reading the image size.
                        sfcfcvm.ShowImage = false;
                    }

                    // If the camera layout fails, the coordinate is forced back to screen in the
                    // same way.
                    if (simFmpContentsCursorFloatingWin.ShowCameraLayout() != 0)
                    {
                        blnRollback = true;
                        Coordinate = 1;
                        sfcfcvm.Coordinate = 1;
                        blnRollback = false;

                        return;
                    }

                    ShowGuideType = 2;
                    IsShowGuideEnable = false;

                    sfcfcvm.Coordinate = 0;
                    simFmpContentsCursorFloatingWin.ShowGuideLine(ShowGuideType);
                    simFmpContentsCursorFloatingWin.ShowGuide(ShowGuideType);
                    
                    // Stopped only after the camera layout has been shown successfully.
                    ProjectorCursorTaskProcessor.StopProcessing();
                }
            }
        }

        private void redetCoordinate()
        {
            ObservableCollection<string> coordinateList = new ObservableCollection<string>();
            coordinateList.Add(LanguageUtils.GetLanguageText("GL_Camera"));
            coordinateList.Add(LanguageUtils.GetLanguageText("GL_Screen"));
            CoordinateList = coordinateList;
        }

        /// <summary>
        /// Stores the current cursors in the given history entry. Entry 0 is rebuilt as a default
        /// grid or from the load-time snapshot, and any other index takes the panel's cursors and
        /// the current settings.
        /// </summary>
        private void CursorSave(int historyIndex)
        {
            // シミュレーション用スクリーンとカーソルの取得
            SimFmpContentsCursorFloatingWindow simFmpContentsCursorFloatingWin =
                App.GetService<SimFmpContentsCursorFloatingWindow>();
            SimFmpContentsCursorFloatingViewModel simFmpContentsCursorFloatingViewModel = null;
            if (simFmpContentsCursorFloatingWin != null)
            {
                simFmpContentsCursorFloatingViewModel =
                    simFmpContentsCursorFloatingWin.DataContext as SimFmpContentsCursorFloatingViewModel;
            }

            try
            {
                if (simFmpContentsCursorFloatingWin == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simFmpContentsCursorFloatingWin is null"));
                }

                if (simFmpContentsCursorFloatingViewModel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("simFmpContentsCursorFloatingViewModel is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            // カメラ座標系とスクリーン座標系のカーソルを変換
            if (Coordinate == 0 && historyIndex != 0)
            {
                // Camera mode converts the camera cursors to screen positions first, except for
                // entry 0, which is not taken from the panel.
                if (simFmpContentsCursorFloatingWin.ConvertCameraCursorToScreen() != 0)
                {
                    return;
                }
            }
            else if (Coordinate == 1)
            {
                // Screen mode converts the other way for every index, 0 included. A failed
                // conversion returns before contents is touched.
                if (simFmpContentsCursorFloatingWin.ConvertScreenCursorToCamera() != 0)
                {
                    return;
                }
            }
            
            // contents中身保存
            contents.CursorInfoList.Clear();

            if (historyIndex == 0)
            {
                // Used when there is no snapshot, or in on-site mode: a default grid with no
                // margin and flat type.
                if (preGeoHistory.Count == 0 || contents.BindingStates == 1)
                {
                    if (contents.CamLayoutInfo.CamLayoutList.Count(_ => true) == 1)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                // For example, i = 1 and j = 0 gives id 2 at (0.1, 0.9).
                                CursorInfo cursorInfo = new CursorInfo();
                                cursorInfo.CursorID = i * 2 + j;
                                // A 2x2 grid at 0.1 and 0.9, with ids in row-major order 0..3.
                                cursorInfo.CursorPos = new IIAPoint(){X = 0.1 + 0.8 * j, Y = 0.1 + 0.8 * i,};
                                cursorInfo.ScreenCursorPos = new IIAPoint(){X = 0.1 + 0.8 * j, Y = 0.1 + 0.8 * i,};
                                cursorInfo.PosX = j;
                                cursorInfo.PosY = i;
                                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].CursorInfoList.Add(cursorInfo);
                            }
                        }
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].NumH = 2;
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].NumV = 2;
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].ScreenType = 0;
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].MarginEnbale = false;
                    }
                    else
                    {
                        // Rows are counted by i and columns by j, so the ids run along each row
                        // first.
                        for (int i = 0; i < VerGridNum; i++)
                        {
                            for (int j = 0; j < HorGridNum; j++)
                            {
                                // 0.8 * j is a double, so the division below is not integer
                                // division. For example, HorGridNum 3 and VerGridNum 2 give id 5
                                // at (0.9, 0.9).
                                CursorInfo cursorInfo = new CursorInfo();
                                cursorInfo.CursorID = i * HorGridNum + j;
                                // Even spacing inside 0.1..0.9. For example, HorGridNum 3 gives X
                                // = 0.1, 0.5, 0.9. The count must be 2 or more, or the division is
                                // by zero.
                                cursorInfo.CursorPos = new IIAPoint(){X = 0.1 + 0.8 * j / (HorGridNum - 1), Y = 0.1 + 0.8 * i / (VerGridNum - 1),};
                                cursorInfo.ScreenCursorPos = new IIAPoint(){X = 0.1 + 0.8 * j / (HorGridNum - 1), Y = 0.1 + 0.8 * i / (VerGridNum - 1),};
                                cursorInfo.PosX = j;
                                cursorInfo.PosY = i;
                                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].CursorInfoList.Add(cursorInfo);
                            }
                        }

                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].NumH = HorGridNum;
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].NumV = VerGridNum;
                        // The rebuilt entry is always flat with margins off, whatever ScreenType
                        // and MarginSetting are on the page.
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].ScreenType = 0;
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].MarginEnbale = false;
                    }
                }
                else
                {
                    if (preGeoHistorySelectIndex >= preGeoHistory.Count)
                    {
                        preGeoHistorySelectIndex = 0;
                    }

                    foreach (var cursorInfo in this.preGeoHistory[this.preGeoHistorySelectIndex])
                    {
                        CursorInfo tmpCursorInfo = new CursorInfo();
                        tmpCursorInfo.CursorID = cursorInfo.CursorID;
                        // These IIAPoint instances are shared with the snapshot rather than
                        // copied.
                        tmpCursorInfo.CursorPos = cursorInfo.CursorPos;
                        tmpCursorInfo.ScreenCursorPos = cursorInfo.ScreenCursorPos;
                        tmpCursorInfo.CameraId = cursorInfo.CameraId;
                        tmpCursorInfo.PosX = cursorInfo.PosX;
                        tmpCursorInfo.PosY = cursorInfo.PosY;
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].CursorInfoList.Add(tmpCursorInfo);
                    }

                    // The settings come from the same snapshot index as the cursors.
                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].NumH =
                        this.preAutoAdjustHistoryList[this.preGeoHistorySelectIndex]._numH;
                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].NumV =
                        this.preAutoAdjustHistoryList[this.preGeoHistorySelectIndex]._numV;
                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].ScreenType =
                        this.preAutoAdjustHistoryList[this.preGeoHistorySelectIndex]._screenType;
                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].MarginEnbale =
                        this.preAutoAdjustHistoryList[this.preGeoHistorySelectIndex]._marginEnable;

                    for (int i = 0;
                         i < this.preAutoAdjustHistoryList[this.preGeoHistorySelectIndex]._marginSettings.Count;
                         i++)
                    {
                        var margin = new IIAPoint()
                        {
                            X = this.preAutoAdjustHistoryList[this.preGeoHistorySelectIndex]
                                ._marginSettings[i]
                                .X,
                            Y = this.preAutoAdjustHistoryList[this.preGeoHistorySelectIndex]
                                ._marginSettings[i]
                                .Y,
                        };
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].MarginSettings.Add(margin);
                    }

                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].CoordinateIdx =
                        this.preAutoAdjustHistoryList[this.preGeoHistorySelectIndex]._coordinateIdx;
                }
            }
            else
            {
                // Other indices take deep copies of the panel's cursors, with both positions, so
                // the history entry is not tied to the panel's collection.
                foreach (var cursorInfo in simFmpContentsCursorFloatingViewModel.CursorCollenction)
                {
                    CursorInfo tmpCursorInfo = new CursorInfo();
                    tmpCursorInfo.CursorID = cursorInfo.CursorID;
                    tmpCursorInfo.CursorPos = new IIAPoint { X = cursorInfo.CursorPos.X, Y = cursorInfo.CursorPos.Y };
                    tmpCursorInfo.ScreenCursorPos = new IIAPoint { X = cursorInfo.ScreenCursorPos.X, Y = cursorInfo.ScreenCursorPos.Y };
                    tmpCursorInfo.CameraId = cursorInfo.CameraId;
                    tmpCursorInfo.PosX = cursorInfo.PosX;
                    tmpCursorInfo.PosY = cursorInfo.PosY;
                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[historyIndex].CursorInfoList.Add(tmpCursorInfo);
                }

                // The values saved below go to the last history entry, whatever historyIndex was
                // passed.
                contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex =
                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count(_ => true) - 1;

                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumH =
                    HorGridNum;
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumV =
                    VerGridNum;
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex]
                    .MarginEnbale = MarginSetting;
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex]
                    .ScreenType = ScreenType;
                // Margin points are copied from contents.MarginSettings, not from this page.
                for (int i = 0; i < contents.MarginSettings.Count; i++)
                {
                    var margin = new IIAPoint()
                    {
                        X = contents.MarginSettings[i].X,
                        Y = contents.MarginSettings[i].Y,
                    };
                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex]
                        .MarginSettings.Add(margin);
                }

                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex]
                    .CoordinateIdx = Coordinate;
            }
        }

        /// <summary>
        /// In camera mode, replaces the panel's cursors with contents.CursorInfoList: id, camera
        /// position and grid position, without camera id or screen position. In screen mode the
        /// panel is left as it is.
        /// </summary>
        private void InitCursorCollection()
        {
            if (Coordinate == 0)
            {
                SimFmpContentsCursorFloatingWindow simFmpContentsCursorFloatingWin =
                    App.GetService<SimFmpContentsCursorFloatingWindow>();
                SimFmpContentsCursorFloatingViewModel simFmpContentsCursorFloatingViewModel = null;
                if (simFmpContentsCursorFloatingWin != null)
                {
                    simFmpContentsCursorFloatingViewModel =
                        simFmpContentsCursorFloatingWin.DataContext as SimFmpContentsCursorFloatingViewModel;
                }

                try
                {
                    if (simFmpContentsCursorFloatingWin == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("simFmpContentsCursorFloatingWin is null"));
                    }

                    if (simFmpContentsCursorFloatingViewModel == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("simFmpContentsCursorFloatingViewModel is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return;
                }
               
                simFmpContentsCursorFloatingViewModel.CursorCollenction.Clear();
                foreach (var cursorInfo in this.contents.CursorInfoList)
                {
                    var tmpCrossCursorInfo = new CrossCursorInfo();
                    tmpCrossCursorInfo.CursorID = cursorInfo.CursorID;
                    tmpCrossCursorInfo.CursorPos = cursorInfo.CursorPos;
                    tmpCrossCursorInfo.PosX = cursorInfo.PosX;
                    tmpCrossCursorInfo.PosY = cursorInfo.PosY;

                    simFmpContentsCursorFloatingViewModel.CursorCollenction.Add(tmpCrossCursorInfo);
                }
            }
        }

        private string getCameraImage(string cameraID)
        {
            return string.Empty;
        }

        /// <summary>
        /// Shows the newly selected camera's image and recalculates the cursors for it through the
        /// CameraToCamera conversion, with the new index as the camera id. Nothing happens in
        /// screen mode.
        /// </summary>
        private void TargetValueChanged()
        {
            if (Coordinate == 0)
            {
                ShowCameraPanel();
                calcScreenOrCamCursorPosition(ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToCamera, TargetValueIdx);
                DrawMiddlePanelCursor();
                preTargetValueIdx = TargetValueIdx;
            }
        }

        /// <summary>
        /// Passes a conversion in the given direction to the floating window. The
        /// CameraToStitchedImg mode is handled here instead: it sets the panel's CurrentCamId and
        /// sends a reset redraw. camid defaults to 0.
        /// </summary>
        private void calcScreenOrCamCursorPosition(ContentsCursorPanel.CoordinatePositionConverterType mode, int camid=0)
        {
            SimFmpContentsCursorFloatingWindow simFmpContentsCursorFloatingWin = App.GetService<SimFmpContentsCursorFloatingWindow>();

            try
            {
                if (simFmpContentsCursorFloatingWin == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("cursorPanel is null"));
                }

            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }

            if (mode == ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToStitchedImg)
            {
                SimFmpContentsCursorFloatingViewModel simFmpContentsCursorFloatingViewModel =
                    simFmpContentsCursorFloatingWin.DataContext as SimFmpContentsCursorFloatingViewModel;
                if (simFmpContentsCursorFloatingViewModel != null)
                {
                    simFmpContentsCursorFloatingViewModel.CurrentCamId = camid;
                }
                changeShowCusor(true, false, false);
            }
            else
            {
                if (simFmpContentsCursorFloatingWin != null)
                {
                    simFmpContentsCursorFloatingWin.CalcScreenOrCameraCursor(mode, camid);
                }
            }
        }
        
        
        private void checkGridSettingEnable()
        {
            // With several cameras in camera mode, grid size changes are not allowed at all. Note
            // that the insert limit here is < 300, while the handler uses <= 300.
            if (Coordinate == 0 && TargetList.Count > 1)
            {
                // マッチングパターンの挿入削除を無効化
                IsGridSettingEnable = false;
                HorInsertBtnEnable = false;
                VerInsertBtnEnable = false;
                HorDeleteBtnEnable = false;
                VerDeleteBtnEnable = false;
            }
            else
            {
                IsGridSettingEnable = true;

                // For example, 8 columns by 20 rows gives 15 x 20 = 300, which turns column insert
                // off here but on in the grid handler.
                if ((HorGridNum * 2 - 1) * VerGridNum < 300)
                {
                    HorInsertBtnEnable = true;
                }
                else
                {
                    HorInsertBtnEnable = false;
                }
                if ((VerGridNum * 2 - 1) * HorGridNum < 300)
                {
                    VerInsertBtnEnable = true;
                }
                else
                {
                    VerInsertBtnEnable = false;
                }
                // The delete rules here are the same as in the grid handler.
                if (HorGridNum % 2 != 0 && (HorGridNum + 1) / 2 >= MinHorGridNum)
                {
                    HorDeleteBtnEnable = true;
                }
                else
                {
                    HorDeleteBtnEnable = false;
                }
                if (VerGridNum % 2 != 0 && (VerGridNum + 1) / 2 >= MinVerGridNum)
                {
                    VerDeleteBtnEnable = true;
                }
                else
                {
                    VerDeleteBtnEnable = false;
                }
            }
        }
    }
}
