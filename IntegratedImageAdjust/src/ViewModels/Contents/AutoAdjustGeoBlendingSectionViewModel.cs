/*
 * Drives the page for automatic geometric correction and edge blending of one contents object. The
 * constructor loads the ContentsOutlineObject for ObjectId, fills the selection lists, runs a
 * prepare step behind a progress dialog and builds the history grid from the first camera layout's
 * GeoHistory. OnPropertyChanged clamps grid counts and redraws cursors through changeShowCusor,
 * which sends a DrawCursorMessage via WeakReferenceMessenger. Restore copies a history entry into
 * contents and its Temp fields. DoAutoGeo commits the Temp fields, runs the correction, and
 * CursorSave then stores the cursors in the newest entry.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.Models;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels.Contents
{
    public partial class AutoAdjustGeoBlendingSectionViewModel : BasePageViewModel
    {
        private class PreAutoAdjustHistory 
        {
            public int _screenType;
            public bool _marginEnable;
            public int _unitType;
            public double _marginSettingPixelWidth;
            public double _marginSettingPixelHeight;
            public int _pjMaskStorageType;
            public int _coordinateIdx;
            public int _targetValueIdx;
            public int _numV = 2;
            public int _numH = 2;
            public List<IIAPoint> _marginSettings = new List<IIAPoint>();

        }

        /// <summary>
        /// Upper bound on HorGridNum * VerGridNum. OnPropertyChanged clamps the edited count to it:
        /// with VerGridNum 10, setting HorGridNum to 31 gives 310, so HorGridNum becomes 300 / 10 =
        /// 30. The insert buttons use it to refuse a doubling that would pass it. HandleInvalidData
        /// compares against a literal 300 instead, so the two values have to be changed together.
        /// </summary>
        private int MAX_CUSOR_NUM = 300;

        #region Binding List
        /// <summary>
        /// Index into CoordinateList, in the order initCoodinate adds the entries: 0 is camera and
        /// 1 is screen. A change runs ArrangeCusor, initTargetList and checkGridSettingEnable
        /// unless blnRollback is set. The value also picks the outline-point path in DoAutoGeo and
        /// the conversion direction in CursorSave.
        /// </summary>
        [ObservableProperty]
        private int _coordinate = 0;

        [ObservableProperty]
        private ObservableCollection<string> _coordinateList = new ObservableCollection<string>();

        /// <summary>
        /// Position in TargetList. In camera coordinate it picks the camera image that
        /// changeShowCusor loads: index 0 loads the Cam001 image and index 2 loads Cam003.
        /// initTargetList resets it to 0 whenever it rebuilds the list.
        /// </summary>
        [ObservableProperty]
        private int _targetValueIdx = 0;

        /// <summary>
        /// True only when TargetList has more than one entry, as set at the end of initTargetList.
        /// </summary>
        [ObservableProperty]
        private bool _targetEnable = false;

        /// <summary>
        /// Cleared by checkGridSettingEnable when camera coordinate is chosen and several cameras
        /// are listed. All four insert and delete button flags are cleared at the same time.
        /// </summary>
        [ObservableProperty]
        private bool _isGridSettingEnable = true;

        [ObservableProperty]
        private ObservableCollection<KeyValuePair<string, string>> _targetList = new ObservableCollection<KeyValuePair<string, string>>();

        /// <summary>
        /// Key from ScreenTypeList, 0 to 3. changeScreenType turns it into minimum grid counts. It
        /// may set the value back to the previous type when the new minimums would push the cursor
        /// count over the cap.
        /// </summary>
        [ObservableProperty]
        private int _screenType = 0;

        [ObservableProperty]
        private ObservableCollection<KeyValuePair<int, string>> _screenTypeList = new ObservableCollection<KeyValuePair<int, string>>();


        /// <summary>
        /// Number of cursor columns. changeScreenType keeps it at or above MinHorGridNum. Outside
        /// IsInit, OnPropertyChanged keeps its product with VerGridNum within MAX_CUSOR_NUM. Values
        /// under 2 make the grid handler return without redrawing.
        /// </summary>
        [ObservableProperty]
        private int _horGridNum = 2;

        //Store Pre Count Num
        int preHorGridNum = 2;

        /// <summary>
        /// Number of cursor rows, held to the same rules as HorGridNum but checked against
        /// MinVerGridNum.
        /// </summary>
        [ObservableProperty]
        private int _verGridNum = 2;

        //Store Pre Count Num
        int preVerGridNum = 2;

        /// <summary>
        /// Has no reaction of its own in OnPropertyChanged. changeMarginEnable writes it to
        /// contents.MarginEnable when DoAutoGeo runs. SaveCurrentGeoSetting and CursorSave store it
        /// in GeoSetting or in a history entry.
        /// </summary>
        [ObservableProperty]
        private bool _marginSetting = false;

        /// <summary>
        /// A user change sends the edge-blending on/off command to the outputs through
        /// changeBlendingEnable and rechecks the gamma control. Code that only reflects a finished
        /// run sets IsInit around its assignment, so no command is sent.
        /// </summary>
        [ObservableProperty]
        private bool _edgeBlending = false;

        /// <summary>
        /// When this is 2, changeShowCusor hides both the cursors and the grid in the message it
        /// sends.
        /// </summary>
        [ObservableProperty]
        private int _guideValue = 0;

        [ObservableProperty]
        private bool _isShowGuideEnable = false;

        [ObservableProperty]
        private ObservableCollection<KeyValuePair<int, string>> _guideItems = new ObservableCollection<KeyValuePair<int, string>>();

        /// <summary>
        /// Follows SelectedHistoryIndex: true for any selected row, false for -1.
        /// </summary>
        [ObservableProperty]
        private bool _restoreEnable = false;

        //HistoryのGridの値を格納用
        [ObservableProperty]
        private ObservableCollection<ExecuteResult> _dataGridItemSource = new ObservableCollection<ExecuteResult>();

        /// <summary>
        /// Row in DataGridItemSource, or -1 for none. Rows map straight to GeoHistory unless
        /// RefreshHistoryView has inserted the saved-setting row at position 1; Restore undoes that
        /// shift when it picks the entry.
        /// </summary>
        [ObservableProperty]
        private int _selectedHistoryIndex = -1;

        /// <summary>
        /// OnPropertyChanged mirrors this into contents.ShowGuideType. ArrangeCusor sets 2 for
        /// camera coordinate and 0 for screen coordinate, and DoAutoGeo sets 2 before running the
        /// correction.
        /// </summary>
        [ObservableProperty]
        private int _showGuideType = 2;

        /// <summary>
        /// Lower bounds for the grid counts, set by changeScreenType from the screen type and the
        /// number of camera layouts. The delete buttons stay off when halving a count would drop it
        /// below its bound.
        /// </summary>
        [ObservableProperty]
        private int _minHorGridNum = 2;

        [ObservableProperty]
        private int _minVerGridNum = 2;

        /// <summary>
        /// Insert button states. They are recomputed after each grid change and by
        /// checkGridSettingEnable, and are off whenever doubling a count would pass MAX_CUSOR_NUM.
        /// </summary>
        [ObservableProperty]
        private bool _horInsertBtnEnable = true;

        [ObservableProperty]
        private bool _verInsertBtnEnable = true;

        /// <summary>
        /// Delete button states. They need an odd count, because AddCursors halves n as n - (n - 1)
        /// / 2, and a result no lower than the minimum for that axis.
        /// </summary>
        [ObservableProperty]
        private bool _horDeleteBtnEnable = false;

        [ObservableProperty]
        private bool _verDeleteBtnEnable = false;

        /// <summary>
        /// True only when edge blending is on, GeoHistory has more than one entry and more than one
        /// projector layout has a name; see GammaClickChecked.
        /// </summary>
        [ObservableProperty]
        private bool _isShowGammaEnable = false;

        /// <summary>
        /// Result of the license lookup in the constructor. Without it, history rows cannot be
        /// locked or deleted, and the saved-setting row is neither shown by RefreshHistoryView nor
        /// mapped by Restore.
        /// </summary>
        [ObservableProperty]
        private bool _isHasLicense = false;
        #endregion

        /// <summary>
        /// Runs the device-side prepare, correction and restore steps and supplies the most recent
        /// saved setting. Each caller here treats an integer result of 0 as success.
        /// </summary>
        private AutoGeoEdgeblendingController _adjustController;

        /// <summary>
        /// Model for ObjectId, shared by every method. Most methods read only CamLayoutList[0], so
        /// the page needs at least one camera layout to load.
        /// </summary>
        ContentsOutlineObject contents;

        int preTargetValueIdx = 1;

        private bool _isPrepared = false;

        /// <summary>
        /// Set while ArrangeCusor reverts Coordinate after a failed layout switch. It stops the
        /// Coordinate case in OnPropertyChanged from running ArrangeCusor again for the reverted
        /// value.
        /// </summary>
        private bool blnRollback;

        /// <summary>
        /// Passed to the cursor panel inside DrawCursorMessage. AddCursors sets it only for one
        /// grid-count assignment, because that assignment runs changeShowCusor synchronously; at
        /// all other times it is NONE.
        /// </summary>
        private InsertType InsertType;

        /// <summary>
        /// Captured in the constructor before initGeoHistoryGrid runs. When it is true,
        /// initGeoHistoryGrid seeds GeoHistory[0] with cursors through CursorSave(0).
        /// </summary>
        private bool noHistory;

        /// <summary>
        /// True while Restore runs. It keeps calcScreenOrCamCursorPosition from resetting the
        /// cursors in its stitched-image mode while restored positions are being applied.
        /// </summary>
        private bool _isRestoreRunning = false;

        /// <summary>
        /// Set by initGeoHistoryGrid when any camera layout asks for grid re-detection. It is
        /// passed to the next ExecuteAutoGeoCorrectOnsite call and then cleared, so the request is
        /// used once.
        /// </summary>
        private bool _isDoEdgeBlending = false;

        /// <summary>
        /// When true, Restore applies the entry only to the UI and the Temp fields. The live margin
        /// fields of contents, GeoSelectHistoryIndex and the device restore are left unchanged.
        /// </summary>
        private bool _onlySettingRestore = false;

        /// <summary>
        /// True only while the constructor runs.
        /// </summary>
        public bool isLoad;

        public AutoAdjustGeoBlendingSectionViewModel()
        {
            isLoad = true;
            _adjustController = new AutoGeoEdgeblendingController();
            if (contents == null)
            {
                // ObjectId comes from the base class. The hard cast fails if the object found is
                // not a ContentsOutlineObject.
                contents = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            }
            IsHasLicense = LicenseUtility.GetLicenseStateByLicenseNameWordKey(LicenseUtility.ISOPRONAME);


            // Without a license, the lock flags on the first camera layout's history are cleared,
            // so no entry stays locked while the lock controls are disabled.
            if (IsHasLicense == false)
            {
                CamLayout layout = contents.CamLayoutInfo.CamLayoutList[0];

                if (layout is not null)
                {
                    foreach (AutoAdjustHistory history in layout.GeoHistory)
                    {
                        history.IsGeoAdjustDataLocked = false;
                    }
                }
            }

            // Recorded before the prepare step, so initGeoHistoryGrid knows whether the original
            // entry still needs its cursors saved.
            if (contents.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count > 0)
            {
                noHistory = false;
            }
            else
            {
                noHistory = true;
            }

            // Fills the lists and grid counts first, because initGeoHistoryGrid and
            // changeScreenType read the Coordinate, ScreenType and grid counts it sets.
            initPageData();

            IsInit = false;

            initGeoHistoryGrid();
            
            RefreshHistoryView();

            // Raises the grid counts to the minimums for the stored screen type. The pre counts
            // are taken afterwards, so they hold the adjusted values.
            changeScreenType();

            preHorGridNum = HorGridNum;
            preVerGridNum = VerGridNum;

            // Delete halves an odd count, so it is offered only when the count is odd and the
            // halved count (n + 1) / 2 stays at or above the minimum. With HorGridNum 5 and
            // MinHorGridNum 3 the halved count is 3, so delete is enabled; HorGridNum 4, or a
            // minimum of 4, disables it.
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
            // Set after isLoad is cleared. The MarginSetting case in OnPropertyChanged has no
            // action, so this only updates the binding.
            MarginSetting = contents.MarginEnable;
        }


        /// <summary>
        /// Registers the InitOriginalHistory handler once. WeakReferenceMessenger throws when the
        /// same recipient registers twice for one token, which is why IsRegistered is checked
        /// first.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            if (!(WeakReferenceMessenger.Default.IsRegistered<string, string>(this, ViewModels.Messager.MessageToken.InitOriginalHistory)))
            {
                WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.InitOriginalHistory, (o, m) =>
                {
                    InitOriginalHistory();
                });
            }
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Removes the handler so the page ignores the message while inactive and OnActivated
            // can register it again.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.InitOriginalHistory);
        }


        #region Binding Function
        /// <summary>
        /// Applies the selected history row. It copies the row's margin, mask, screen type, grid
        /// counts, coordinate, target and cursors into contents and this view model. For a full
        /// restore of a history entry it also runs the device restore behind a progress dialog. The
        /// generated RestoreCommand is run through RestoreCommandExecute or RestoreSettingOnly.
        /// </summary>
        [RelayCommand]
        private void Restore()
        {
            int restoreResult = -1;
            bool isCursorSetting = false;
            _isRestoreRunning = true;
            // The cursor panel is taken from the content of the geometry page's frame. Either the
            // panel or its view model may be null, and each use below checks for that.
            ContentsCursorPanel cursorPanel = App.GetService<GeomtryPage>()?.mainFrame.Content as ContentsCursorPanel;
            ContentsCursorPanelViewModel cursorPanelVM = cursorPanel?.DataContext as ContentsCursorPanelViewModel;

            // history list index
            if (SelectedHistoryIndex < 0)
            {
                return;
            }

            if (contents.CamLayoutInfo.CamLayoutList.Count <= 0)
            {
                return;
            }

            // Asks the listeners to refresh device state; a reply of "False" cancels the restore.
            // The Response getter of a toolkit request message throws if no recipient has replied.
            String apiResponse = WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId)).Response;
            if (apiResponse.Equals("False"))
                return;

            // Clears the panel's selection before its cursors are replaced.
            if (cursorPanel is not null)
            {
                cursorPanel.ClearSelectedCursors();
            }

            CamLayout cameraLayout = contents.CamLayoutInfo.CamLayoutList[0];
            // The row-to-entry mapping mirrors RefreshHistoryView. When the saved setting has
            // cursors and a license is present, row 0 is GeoHistory[0], row 1 is GeoSetting and
            // row n >= 2 is GeoHistory[n - 1], so row 3 restores GeoHistory[2]. Otherwise row n is
            // GeoHistory[n].
            AutoAdjustHistory adjustHistory = null;

            // if user enable cursor, there is two options in geometrical list : 
            if (cameraLayout.GeoSetting.CursorInfoList.Count != 0 && IsHasLicense)
            {
                // when user clicks the first option, handle the history data
                if (SelectedHistoryIndex == 0) 
                {
                    adjustHistory = cameraLayout.GeoHistory[SelectedHistoryIndex];
                    if (!_onlySettingRestore)
                    {
                        cameraLayout.GeoSelectHistoryIndex = SelectedHistoryIndex;
                    }
                }
                // when user clicks the second option, handle user manual cursor data
                else if (SelectedHistoryIndex == 1) 
                {
                    adjustHistory = cameraLayout.GeoSetting;
                    isCursorSetting = true;
                }
                else 
                {
                    // Shifted back by one to skip the saved-setting row. GeoSelectHistoryIndex is
                    // left unchanged in setting-only mode.
                    adjustHistory = cameraLayout.GeoHistory[SelectedHistoryIndex - 1];
                    if (!_onlySettingRestore)
                    {
                        cameraLayout.GeoSelectHistoryIndex = SelectedHistoryIndex - 1;
                    }
                }
            }
            else 
            {
                adjustHistory = cameraLayout.GeoHistory[SelectedHistoryIndex];
                if (!_onlySettingRestore)
                {
                    cameraLayout.GeoSelectHistoryIndex = SelectedHistoryIndex;
                }
            }
             

            try
            {
                // The catch turns a failed assertion into a logged early return.
                DebugInfo.DebugAssert(adjustHistory is not null, $"adjustHistory is null");
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }

            // Live margin, mask and unit fields are overwritten only for a full restore of a
            // history entry. The saved-setting row and setting-only restores change only the Temp
            // copies below.
            if (isCursorSetting == false && !_onlySettingRestore)
            {
                // 把选中的 adjustHistory 赋值给 contents
                contents.MarginEnable = adjustHistory.MarginEnbale;
                contents.AutoMasking = adjustHistory.PjMaskStorageType;
                contents.MarginSettings.Clear();
                for (int i = 0; i < adjustHistory.MarginSettings.Count; i++)
                {
                    var mSetting = new IIAPoint
                    {
                        X = adjustHistory.MarginSettings[i].X,
                        Y = adjustHistory.MarginSettings[i].Y,
                    };
                    contents.MarginSettings.Add(mSetting);
                }
                contents.UnitType = adjustHistory.UnitType;
                contents.MarginSettingPixelHeight = adjustHistory.MarginSettingPixelHeight;
                contents.MarginSettingPixelWidth = adjustHistory.MarginSettingPixelWidth;

                // 把选中的 adjustHistory 赋值给 contents end
            }

            MarginSetting = adjustHistory.MarginEnbale;
            // 把选中的 adjustHistory 赋值给 contents
            contents.TempAutoMasking = adjustHistory.PjMaskStorageType;
            // The Temp fields hold the pending settings that DoAutoGeo commits and
            // SaveCurrentGeoSetting stores. Each point is rebuilt as a new IIAPoint from its X and
            // Y.
            contents.TempMarginSettings.Clear();
            for (int i = 0; i < adjustHistory.MarginSettings.Count; i++)
            {
                var mSetting = new IIAPoint
                {
                    X = adjustHistory.MarginSettings[i].X,
                    Y = adjustHistory.MarginSettings[i].Y,
                };
                contents.TempMarginSettings.Add(mSetting);
            }
            contents.TempUnitType = adjustHistory.UnitType;
            contents.TempMarginSettingPixelHeight = adjustHistory.MarginSettingPixelHeight;
            contents.TempMarginSettingPixelWidth = adjustHistory.MarginSettingPixelWidth;
            // 把选中的 adjustHistory 赋值给 contents end

            contents.ScreenType = adjustHistory.ScreenType;
            ScreenType = adjustHistory.ScreenType;
            contents.NumH = adjustHistory.NumH;
            // Assigning the grid counts raises OnPropertyChanged, which clamps them and redraws
            // the cursors for the new layout before the cursor list is replaced below.
            HorGridNum = adjustHistory.NumH;
            contents.NumV = adjustHistory.NumV;
            VerGridNum = adjustHistory.NumV;

            if (isCursorSetting == false && !_onlySettingRestore)
            {
                // The first delegate does the work and the second runs after it. The restore is
                // given the entry's position in GeoHistory, found with IndexOf.
                ProgressBarWindow.ShowDialog(
                    null,
                    () =>
                    {
                        string objectid = contents.CamLayoutInfo.CamLayoutList[0].CameraID;
                        restoreResult = _adjustController.ExecuteGeoOnsiteRestore(objectid, cameraLayout.GeoHistory.IndexOf(adjustHistory));
                    },
                    () =>
                    {
                        if (restoreResult == 0)
                        {
                            // IsInit suppresses the EdgeBlending reaction, so blending is shown as
                            // on without the command being sent to the outputs again.
                            IsInit = true;
                            EdgeBlending = true;
                            IsInit = false;
                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, string.Empty, LanguageUtils.GetLanguageText("O_CA_GB_Msg_Completed"));
                        }
                        else
                        {
                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                        }
                    },
                    title: LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                    content: LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));
            }
            else
            {
                // Clears the flag on this path too, so a setting-only restore does not carry over
                // into the next Restore call.
                _onlySettingRestore = false;
            }

            // If this changes Coordinate, its handler rebuilds TargetList and resets
            // TargetValueIdx to 0, which is why TargetValueIdx is applied last.
            Coordinate = adjustHistory.CoordinateIdx;

            // Copies the entry's cursors into new CursorInfo objects. Positions are rebuilt only
            // when present, so null positions stay null.
            List<CursorInfo> cursorInfoList = new List<CursorInfo>();

            foreach (CursorInfo item in adjustHistory.CursorInfoList)
            {
                CursorInfo cursorInfo = new CursorInfo();
                cursorInfo.CameraId = item.CameraId;
                cursorInfo.CursorID = item.CursorID;

                if (item.CursorPos is not null)
                {
                    cursorInfo.CursorPos = new IIAPoint()
                    {
                        X = item.CursorPos.X,
                        Y = item.CursorPos.Y
                    };
                }

                if (item.ScreenCursorPos is not null)
                {
                    cursorInfo.ScreenCursorPos = new IIAPoint()
                    {
                        X = item.ScreenCursorPos.X,
                        Y = item.ScreenCursorPos.Y
                    };
                }

                cursorInfo.PosX = item.PosX;
                cursorInfo.PosY = item.PosY;

                cursorInfoList.Add(cursorInfo);
            }

            contents.CursorInfoList = cursorInfoList;

            if (cursorPanelVM is not null)
            {
                // Mirrors the restored cursors into the panel's collection as CrossCursorInfo
                // items.
                cursorPanelVM.CursorCollenction.Clear();
                foreach (CursorInfo item in contents.CursorInfoList)
                {
                    CrossCursorInfo cursorInfo = new CrossCursorInfo();
                    cursorInfo.CameraId = item.CameraId;
                    cursorInfo.CursorID = item.CursorID;
                    cursorInfo.CursorPos = item.CursorPos;
                    cursorInfo.ScreenCursorPos = item.ScreenCursorPos;
                    cursorInfo.PosX = item.PosX;
                    cursorInfo.PosY = item.PosY;
                    cursorPanelVM.CursorCollenction.Add(cursorInfo);
                }
            }

            // bDontCalcCursorPos sets the message's Init flag, so the panel draws the restored
            // positions instead of recomputing them.
            changeShowCusor(false, false, true);

            TargetValueIdx = adjustHistory.TargetValueIdx;

            _isRestoreRunning = false;
        }

        /// <summary>
        /// Redraws the cursor grid with ResetCursor set in the message, for the current coordinate,
        /// screen type and grid counts.
        /// </summary>
        [RelayCommand]
        private void ResetGrid()
        {
            changeShowCusor(true, false, false);
        }

        /// <summary>
        /// Stores the current page state in the first camera layout's GeoSetting.
        /// RefreshHistoryView shows it as the saved-setting row at position 1 once it holds cursors
        /// and a license is present. Cursor positions come from the panel, and margin data comes
        /// from the Temp fields, meaning the pending values rather than those DoAutoGeo last
        /// committed.
        /// </summary>
        [RelayCommand]
        private void SaveCurrentGeoSetting()
        {
            ContentsCursorPanel cursorPanel = App.GetService<GeomtryPage>()?.mainFrame.Content as ContentsCursorPanel;
            ContentsCursorPanelViewModel cursorPanelVM = cursorPanel?.DataContext as ContentsCursorPanelViewModel;

            try
            {
                DebugInfo.DebugAssert(cursorPanel is not null, $"cursorPanel is null");
                DebugInfo.DebugAssert(cursorPanelVM is not null, $"cursorPanelVM is null");
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex, null);
                return;
            }

            DateTime currentTime = DateTime.Now;
            // The time is stored as text to the minute, for display in the history grid.
            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.UpdateTime = currentTime.ToString("yyyy-MM-dd HH:mm");

            // 保存操作时用户手动调整的cursorInfo
            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.CursorInfoList.Clear();

            if (cursorPanelVM is not null)
            {
                // Each panel cursor is copied into a new CursorInfo with rebuilt points. Null
                // positions are left null.
                foreach (CrossCursorInfo item in cursorPanelVM.CursorCollenction)
                {
                    CursorInfo cursorInfo = new CursorInfo();
                    cursorInfo.CameraId = item.CameraId;
                    cursorInfo.CursorID = item.CursorID;

                    if (item.CursorPos is not null)
                    {
                        cursorInfo.CursorPos = new IIAPoint()
                        {
                            X = item.CursorPos.X,
                            Y = item.CursorPos.Y
                        };
                    }

                    if (item.ScreenCursorPos is not null)
                    {
                        cursorInfo.ScreenCursorPos = new IIAPoint()
                        {
                            X = item.ScreenCursorPos.X,
                            Y = item.ScreenCursorPos.Y
                        };
                    }

                    cursorInfo.PosX = item.PosX;
                    cursorInfo.PosY = item.PosY;

                    contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.CursorInfoList.Add(cursorInfo);
                }
            }

            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.NumH = HorGridNum;
            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.NumV = VerGridNum;

            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.MarginEnbale = MarginSetting;

            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.ScreenType = ScreenType;

            // geoSetting 保存 margin temp history
            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.MarginSettings.Clear();
            for (int i = 0; i < contents.TempMarginSettings.Count; i++)
            {
                var mSetting = new IIAPoint
                {
                    X = contents.TempMarginSettings[i].X,
                    Y = contents.TempMarginSettings[i].Y,
                };
                contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.MarginSettings.Add(mSetting);
            }
            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.UnitType = contents.TempUnitType;
            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.MarginSettingPixelHeight = contents.TempMarginSettingPixelHeight;
            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.MarginSettingPixelWidth = contents.TempMarginSettingPixelWidth;

            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.PjMaskStorageType = contents.TempAutoMasking;

            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.CoordinateIdx = Coordinate;

            contents.CamLayoutInfo.CamLayoutList[0].GeoSetting.TargetValueIdx = TargetValueIdx;

            // Rebuilds the grid so the saved-setting row appears or updates. This also clears the
            // selection.
            RefreshHistoryView();
        }

        /// <summary>
        /// Runs the automatic geometric correction. It checks device state and disk space, then
        /// commits the pending Temp margin and mask settings to the live contents fields. Next it
        /// converts the panel cursors into contents.ContetnsOutlinePointList and runs the
        /// correction behind a progress dialog, reporting success or a mapped error. On success the
        /// cursors are saved into the last GeoHistory entry.
        /// </summary>
        [RelayCommand]
        private void DoAutoGeo()
        {
            // The request carries true as its second argument, unlike the one in Restore. A reply
            // of "False" cancels the run.
            String apiResponse = WeakReferenceMessenger.Default.Send(new UpdateDeviceRequestMessage(ObjectId, true)).Response;
            if (apiResponse.Equals("False"))
                return;

            // Stops before any state is changed when the disk-space check fails.
            if (!Utilities.Utilities.CheckDiskSpaceForAutoAdjust(contents, 1))
            {
                return;
            }

            // cursor panel
            ContentsCursorPanel cursorPanel = (App.GetService<GeomtryPage>()?.mainFrame.Content) as ContentsCursorPanel;
            ContentsCursorPanelViewModel cursorPanelVM = cursorPanel?.DataContext as ContentsCursorPanelViewModel;
            // 把选中的 adjustHistory 赋值给 contents
            if (cursorPanelVM is not null)
            {
                // Grid counts for the run come from the panel's view model, not from this view
                // model's HorGridNum and VerGridNum.
                contents.NumH = cursorPanelVM.HorGridNum;
                contents.NumV = cursorPanelVM.VerGridNum;
            }
            changeMarginEnable();
            
            // The pending Temp values become the live values that the correction and CursorSave
            // use. Margin points are copied into new objects.
            contents.AutoMasking = contents.TempAutoMasking;
            contents.MarginSettingPixelHeight = contents.TempMarginSettingPixelHeight;
            contents.MarginSettingPixelWidth = contents.TempMarginSettingPixelWidth;
            contents.MarginSettings.Clear();
            foreach (IIAPoint item in contents.TempMarginSettings)
            {
                IIAPoint iiaPoint = new IIAPoint();
                iiaPoint.X = item.X;
                iiaPoint.Y = item.Y;
                contents.MarginSettings.Add(iiaPoint);
            }
            contents.UnitType = contents.TempUnitType;
            // 把选中的 adjustHistory 赋值给 contents end

            contents.ContetnsOutlinePointList.Clear();

            // camera size
            double imageWidth = 400;
            // Fallback image size. In camera coordinate it is replaced by each cursor's camera
            // image size, and the screen path does not read it.
            double imageHeight = 300;

            int result = 0;

            // geo correct progress
            ProgressBarWindow.ShowDialog(
                    null,
                    () =>
                    {
                        // Screen coordinate: the panel converts its screen cursors into outline
                        // points. A nonzero result leaves the lambda early and skips the
                        // correction, and the completion delegate then shows the mapped error.
                        if (Coordinate == 1)
                        {
                            // screen
                            List<ContentsOutlinePoint> contentsOutlinePointList = new List<ContentsOutlinePoint>();

                            if (cursorPanel is not null)
                            {
                                result = cursorPanel.ConvertScreenCursorToPJ(ref contentsOutlinePointList);
                            }

                            if (result != 0)
                            {
                                return;
                            }

                            contents.ContetnsOutlinePointList.AddRange(contentsOutlinePointList);
                        }
                        else
                        {
                            if (cursorPanelVM is not null)
                            {
                                // Camera coordinate: cursors are taken in CursorID order, and each
                                // normalized CursorPos is scaled by the image size of the camera
                                // at CamLayoutList[CameraId]. For example, CursorPos (0.1, 0.9) on
                                // a 1920 x 1080 image gives (192, 972).
                                for (int i = 0; i < cursorPanelVM.CursorCollenction.Count; i++)
                                {
                                    var crossCursorInfo = cursorPanelVM.CursorCollenction.OrderBy(o => o.CursorID).ToList()[i];

                                    ContentsOutlinePoint contentsOutlinePoint = new ContentsOutlinePoint();

                                    CameraObject cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(contents.CamLayoutInfo.CamLayoutList[crossCursorInfo.CameraId].CameraID);

                                    imageWidth = cameraObject.SettingInfo.ImageWidth;
                                    imageHeight = cameraObject.SettingInfo.ImageHeight;

                                    var point = new IIAVector3()
                                    {
                                        X = (float)(crossCursorInfo.CursorPos.X * imageWidth),
                                        Y = (float)(crossCursorInfo.CursorPos.Y * imageHeight),
                                    };

                                    contentsOutlinePoint.ConfigInfo.Center = point;
                                    // LayoutNo stores the camera as a negative one-based number:
                                    // CameraId 0 gives -1 and CameraId 2 gives -3.
                                    contentsOutlinePoint.LayoutNo = -1 * (crossCursorInfo.CameraId + 1);

                                    contents.ContetnsOutlinePointList.Add(contentsOutlinePoint);

                                }
                            }
                        }
                        // Turns the guide off for the run; OnPropertyChanged copies the value to
                        // contents.ShowGuideType.
                        ShowGuideType = 2;
                        if (result == 0)
                        {
                            // The app configuration flag chooses the second argument, and the
                            // third carries the one-time re-detection request.
                            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsNewGeoCorrectExecuteMode)
                            {
                                result = _adjustController.ExecuteAutoGeoCorrectOnsite(ObjectId, true, _isDoEdgeBlending);
                            }
                            else 
                            {
                                result = _adjustController.ExecuteAutoGeoCorrectOnsite(ObjectId, false, _isDoEdgeBlending);
                            }
                            // Cleared whether or not the correction succeeds, so the re-detection
                            // request is not repeated.
                            _isDoEdgeBlending = false;   
                        }
                    },
                    () =>
                    {
                        if (result == 0)
                        {
                            // Shows blending as on without sending the command, because IsInit is
                            // set, and rebuilds the history grid so the new attempt appears.
                            IsInit = true;
                            EdgeBlending = true;
                            IsInit = false;

                            RefreshHistoryView();

                            MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Success, string.Empty, LanguageUtils.GetLanguageText("O_CA_GB_Msg_Completed"));
                        }
                        else
                        {
                            // Known result codes are shown through their ErrorCode dialogs; any
                            // other nonzero code gets the generic not-completed message.
                            switch (result)
                            {
                                case 2001:
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadGeoInfoErrorCode);
                                    break;
                                case 2002:
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ReadPointcsvErrorCode);
                                    break;
                                case 2004:
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_GeoCorrectErrorCode);
                                    break;

                                case 2005:
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorErrorCode);
                                    break;
                                case 2006:
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_OutOfAreaErrorCode);
                                    break;

                                case 2101:
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_ArgumentErrorCode);
                                    break;
                                case 2104:
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorTransformationErrorCode);
                                    break;
                                case 2105:
                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.D_CursorOutOfAreaErrorCode);
                                    break;
                                default:
                                    MessageBoxWindow.ShowDialog(null, MessageBoxWindow.IconType.Error, string.Empty, LanguageUtils.GetLanguageText("O_CA_M_NotComleted"));
                                    break;
                            }
                        }
                    },
                    title: LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                    content: LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));


            // Writes the panel cursors and current settings into the last GeoHistory entry. When
            // GeoHistory holds a single entry the index is 0, and CursorSave refreshes the
            // original entry instead.
            if (result == 0)
            {
                CursorSave(contents.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count - 1);
            }
            // Rechecked on both outcomes, because a successful run changes EdgeBlending and the
            // history count.
            GammaClickChecked();
        }

        /// <summary>
        /// Doubles or halves one grid axis: "0" and "1" insert on the horizontal and vertical axis,
        /// "2" and "3" delete, and any other value changes nothing. Insert maps n to 2n - 1,
        /// putting a cursor between each pair, so 3 becomes 5. Delete maps n to n - (n - 1) / 2, so
        /// 5 becomes 3 and 9 becomes 5, which undoes an insert on odd counts.
        /// </summary>
        [RelayCommand]
        private void AddCursors(string param)
        {
            switch (param)
            {
                case "0":
                    // InsertType is set before the assignment because the count change runs
                    // changeShowCusor synchronously, and that copies InsertType into the
                    // DrawCursorMessage. It is reset to NONE after the switch.
                    InsertType = InsertType.INSERT;
                    HorGridNum = HorGridNum * 2 - 1;
                    break;
                case "1":
                    InsertType = InsertType.INSERT;
                    VerGridNum = VerGridNum * 2 - 1;
                    break;
                case "2":
                    InsertType = InsertType.DELETE;
                    HorGridNum = HorGridNum - (HorGridNum - 1) / 2;
                    break;
                case "3":
                    InsertType = InsertType.DELETE;
                    VerGridNum = VerGridNum - (VerGridNum - 1) / 2;
                    break;
                default:
                    break;
            }
            InsertType = InsertType.NONE;
        }

        /// <summary>
        /// Handles a screen type change from the view. It applies the new minimums and raises the
        /// counts, then recomputes the delete buttons with the same odd-count rule as the
        /// constructor.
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
        #endregion

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call runs first, so bindings see the new value before the reactions below
            // change other properties.
            base.OnPropertyChanged(e);    

            // All reactions are skipped while IsInit is set; changeShowCusor, and code that
            // applies a finished run, set it around their assignments.
            if (!IsInit)
            {
                if (e.PropertyName == nameof(HorGridNum))
                {
                    if (MAX_CUSOR_NUM < HorGridNum * VerGridNum)
                    {
                        // Integer division keeps the product at or below the cap. The assignment
                        // re-enters this method for HorGridNum, which handles the grid with the
                        // clamped value before this call continues.
                        HorGridNum = MAX_CUSOR_NUM / VerGridNum;
                    }
                }
                else if (e.PropertyName == nameof(VerGridNum))
                {
                    if (MAX_CUSOR_NUM < HorGridNum * VerGridNum)
                    {
                        VerGridNum = MAX_CUSOR_NUM / HorGridNum;
                    }
                }

                switch (e.PropertyName)
                {
                    case nameof(MarginSetting):
                        break;
                    case nameof(EdgeBlending):
                        changeBlendingEnable();
                        GammaClickChecked();
                        break;

                    case nameof(Coordinate):
                        if (blnRollback)
                        {
                            break;
                        }
                        // Order matters here. ArrangeCusor may revert Coordinate, initTargetList
                        // then builds the list for the final coordinate, and
                        // checkGridSettingEnable reads that list.
                        ArrangeCusor();
                        initTargetList();
                        checkGridSettingEnable();
                        break;

                    case nameof(TargetValueIdx):
                        // Only camera coordinate reacts: the panel recomputes cursor positions for
                        // the chosen camera, then the cursors are redrawn without recalculation.
                        // The return exits the whole method when a count is below 2.
                        if (Coordinate == 0 && TargetValueIdx >= 0)
                        {
                            calcScreenOrCamCursorPosition(ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToCamera, TargetValueIdx);

                            if (HorGridNum < 2 || VerGridNum < 2)
                            {
                                return;
                            }
                            changeShowCusor(false, false, true);
                        }
                        break;

                    case nameof(HorGridNum):
                    case nameof(VerGridNum):
                        {
                            // Counts below 2 cannot form a grid, so nothing is redrawn or
                            // recomputed.
                            if (HorGridNum < 2 || VerGridNum < 2)
                            {
                                return;
                            }
                            preHorGridNum = HorGridNum;
                            preVerGridNum = VerGridNum;
                            //screenTypeのグリッドでカーソルを表示する
                            changeShowCusor(false, false, false);
                            // Insert is refused when doubling would pass the cap, or when several
                            // cameras are listed in camera coordinate. For example, HorGridNum 10
                            // with VerGridNum 16 gives 19 * 16 = 304, so horizontal insert is
                            // disabled.
                            if ((HorGridNum * 2 - 1) * VerGridNum > MAX_CUSOR_NUM || (Coordinate == 0 && TargetList.Count > 1))
                            {
                                HorInsertBtnEnable = false;
                            }
                            else
                            {
                                HorInsertBtnEnable = true;
                            }
                            //UIに操作不可
                            if ((VerGridNum * 2 - 1) * HorGridNum > MAX_CUSOR_NUM || (Coordinate == 0 && TargetList.Count > 1))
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
                        break;

                    case nameof(ShowGuideType):

                        contents.ShowGuideType = ShowGuideType;
                        break;

                    case nameof(SelectedHistoryIndex):
                        if (SelectedHistoryIndex >= 0)
                        {
                            RestoreEnable = true;
                        }
                        else
                        {
                            RestoreEnable = false;
                        }

                        break;
                }
            }
        }

        // Commandを使用してexecuteを実施します。
        // このメソッドを利用せず、直接に「RestoreCommand」の「Execute」を呼ぶと、
        // [CanExecute] が実施されないこと。
        public void RestoreCommandExecute()
        {
            if (RestoreCommand.CanExecute(null))
            {
                RestoreCommand.Execute(null);
            }
        }

        /// <summary>
        /// Runs Restore in setting-only mode. The flag is cleared again afterwards because Restore,
        /// when CanExecute is false or it returns early, does not reach the point where it clears
        /// the flag itself.
        /// </summary>
        public void RestoreSettingOnly()
        {
            _onlySettingRestore = true;
            if (RestoreCommand.CanExecute(null))
            {
                RestoreCommand.Execute(null);
            }
            _onlySettingRestore = false;
        }

        /// <summary>
        /// Enables the gamma control only when edge blending is on, more than one GeoHistory entry
        /// exists and more than one projector layout has a non-empty name. Any other case disables
        /// it.
        /// </summary>
        private void GammaClickChecked()
        {
            var camLayout = contents.CamLayoutInfo.CamLayoutList[0];
            if (EdgeBlending && camLayout.GeoHistory.Count > 1) // 初期の時はGeoHistory.Countが1
            {
                if (contents.PjLayoutInfo.PjLayoutList.Where(x => !string.IsNullOrEmpty(x.ObjName)).Count() > 1)
                {
                    IsShowGammaEnable = true;
                    return;
                }
            }
            IsShowGammaEnable = false;
        }

        /// <summary>
        /// Sets up the lists and grid counts in dependency order: initTargetList reads Coordinate,
        /// and ScreenType is assigned after its list exists. With more than one camera layout, the
        /// counts come from pjLayout.json in the ObjectId folder of the workspace; max_horizontial
        /// 2 and max_vertical 1 give a 3 x 2 grid. It ends with an initial cursor draw.
        /// </summary>
        private void initPageData()
        {
            if (contents == null)
            {
                contents = (ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            }
            initCoodinate();
            initTargetList();
            initShowGuide();
            initScreenType();
            ScreenType = contents.ScreenType;

            WeakReferenceMessenger.Default.Send<string, string>("", MessageToken.HideFirstEnterCanvas);

            // This panel comes from the service provider, whereas Restore and DoAutoGeo use the
            // content of the geometry page frame.
            ContentsCursorPanel cursorPanel = App.GetService<ContentsCursorPanel>();
            if (cursorPanel is not null)
            {
                cursorPanel.InitPanelData();

                // BaseFolder
                if (contents.CamLayoutInfo.CamLayoutList.Count > 1)
                {
                    string basePath = ProjectManager.GetInstance().GetWorkspace();
                    basePath = basePath + "\\" + ObjectId;
                    PjLayoutJson pjLayout = cursorPanel.analysePjLayoutJson(basePath + "\\pjLayout.json");

                    HorGridNum = pjLayout.max_horizontial + 1;
                    VerGridNum = pjLayout.max_vertical + 1;
                }

            }
            changeShowCusor(false, true, false);
        }

        /// <summary>
        /// Moves each camera layout's re-detection flag into _isDoEdgeBlending and runs the prepare
        /// step in the background. When the prepare step returns 0, it resets EdgeBlending to off
        /// without sending the command and rebuilds the history grid. If the page started without
        /// history, cursors are then saved into GeoHistory[0].
        /// </summary>
        private void initGeoHistoryGrid()
        {
            int result = -1;

            // 再解析を行うかどうか
            ContentsOutlineObject model = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            if (model is not null)
            {
                foreach (var cameraLayout in model.CamLayoutInfo.CamLayoutList)
                {
                    if (cameraLayout.IsReDetectGridForGeoGamma)
                    {
                        _isDoEdgeBlending = true;
                        // Cleared on the model once read, so the request is acted on only once.
                        cameraLayout.IsReDetectGridForGeoGamma = false;
                    }
                }
            }

            ProgressBarWindow.ShowDialog(
                null,
                () =>
                {

                    if (!_isPrepared)
                    {
                        // Geometric Adjust開始時のみ呼び出す
                        result = _adjustController.ExecuteAutoGeoCorrectOnsitePrepare(ObjectId);
                    }

                },
                () =>
                {

                    if (result == 0)
                    {
                        IsInit = true;
                        EdgeBlending = false;
                        IsInit = false;
                        RefreshHistoryView();
                    }
                },
                title: LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                content: LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));

            // History 存在しない場合はcursorをsaveする
            if (noHistory)
            {
                // Index 0 takes CursorSave's original-entry path, which copies the most recent
                // setting or, if there is none, writes default cursors.
                CursorSave(0);
            }
        }


        /// <summary>
        /// Applies the controller's most recent geometric setting to the coordinate, the grid
        /// counts and the given panel view model's cursors, then returns true. It returns false and
        /// changes nothing when there is no such setting. Coordinate goes first because its handler
        /// rebuilds the target list, and each count assignment redraws the grid before the cursors
        /// are replaced and drawn without recalculation.
        /// </summary>
        public bool RestoreRecentlyCursor(ContentsCursorPanelViewModel cursorPanelVM)
        {
            bool result = false;
            AutoAdjustHistory adjustHistory = _adjustController.GetRecentlyGeoSetting(contents);

            if (adjustHistory != null)
            {
                Coordinate = adjustHistory.CoordinateIdx;
                VerGridNum = adjustHistory.NumV;
                HorGridNum = adjustHistory.NumH;

                cursorPanelVM.CursorCollenction.Clear();

                foreach (CursorInfo item in adjustHistory.CursorInfoList)
                {
                    CrossCursorInfo crossCursorInfo = new CrossCursorInfo();

                    crossCursorInfo.CursorPos = new IIAPoint()
                    {
                        X = item.CursorPos.X,
                        Y = item.CursorPos.Y
                    };

                    crossCursorInfo.ScreenCursorPos = new IIAPoint()
                    {
                        X = item.ScreenCursorPos.X,
                        Y = item.ScreenCursorPos.Y
                    };

                    crossCursorInfo.PosX = item.PosX;
                    crossCursorInfo.PosY = item.PosY;
                    crossCursorInfo.CursorID = item.CursorID;
                    crossCursorInfo.CameraId = item.CameraId;

                    cursorPanelVM.CursorCollenction.Add(crossCursorInfo);
                }

                changeShowCusor(false, false, true);
                result = true;
            }

            return result;
        }

        private void InitOriginalHistory()
        {
        }

        /// <summary>
        /// The insertion order defines the Coordinate values: camera is 0 and screen is 1.
        /// </summary>
        private void initCoodinate()
        {
            CoordinateList.Clear();
            CoordinateList.Add(LanguageUtils.GetLanguageText("GL_Camera"));
            CoordinateList.Add(LanguageUtils.GetLanguageText("GL_Screen"));
        }

        // camera target値初期化
        private void initTargetList()
        {
            // Camera coordinate lists the camera of each layout that has a CameraID, keyed by
            // object id. Screen coordinate, or finding no camera, gives a single "---" placeholder
            // keyed "0". Assigning TargetValueIdx 0 below re-enters OnPropertyChanged when the
            // value changes and IsInit is off.
            ObservableCollection<KeyValuePair<string, string>> cameraList = new ObservableCollection<KeyValuePair<string, string>>();

            if (Coordinate == 0)
            {
                if (contents.CamLayoutInfo.CamLayoutList.Count == 1)
                {
                    contents.CamLayoutInfo.CamLayoutList.FindAll(o => !string.IsNullOrEmpty(o.CameraID)).ForEach(o =>
                    {
                        var cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(o.CameraID);
                        cameraList.Add(new KeyValuePair<string, string>(cameraObject!.ObjId, cameraObject.ObjName));
                    });
                }
                else if (contents.CamLayoutInfo.CamLayoutList.Count > 1)
                {
                    contents.CamLayoutInfo.CamLayoutList.FindAll(o => !string.IsNullOrEmpty(o.CameraID)).ForEach(o =>
                    {
                        var cameraObject = (CameraObject)IIAController.Controller.MasterDataManager.Default.GetObject(o.CameraID);
                        cameraList.Add(new KeyValuePair<string, string>(cameraObject!.ObjId, cameraObject.ObjName));
                    });
                }
                else
                {
                    cameraList.Add(new KeyValuePair<string, string>("0", "---"));
                }
            }
            else if (Coordinate == 1)//screen
            {
                cameraList.Add(new KeyValuePair<string, string>("0", "---"));
            }

            // Ensures at least one entry, so the index 0 assigned below always points at an item.
            if (cameraList.Count == 0)
            {
                cameraList.Add(new KeyValuePair<string, string>("0", "---"));
            }

            TargetList = cameraList;
            TargetValueIdx = 0;
            preTargetValueIdx = 0;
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
        /// Keys 0, 1 and 2 are the stored guide values. Key 2 is the value that changeShowCusor
        /// checks on GuideValue and that ArrangeCusor and DoAutoGeo assign to ShowGuideType.
        /// </summary>
        private void initShowGuide()
        {
            GuideItems.Clear();
            GuideItems.Add(new KeyValuePair<int, string>(0, LanguageUtils.GetLanguageText("O_CA_GB_Adjust_SG_CursorGuide")));
            GuideItems.Add(new KeyValuePair<int, string>(1, LanguageUtils.GetLanguageText("O_CA_GB_Adjust_SG_CursorOnly")));
            GuideItems.Add(new KeyValuePair<int, string>(2, LanguageUtils.GetLanguageText("GL_OFF")));

        }

        /// <summary>
        /// Keys 0 to 3 are the ScreenType values that changeScreenType switches on and that
        /// changeShowCusor casts to ScreenTypes.
        /// </summary>
        private void initScreenType()
        {
            ScreenTypeList.Clear();
            ScreenTypeList.Add(new KeyValuePair<int, string>(0, LanguageUtils.GetLanguageText("GL_Flat")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(1, LanguageUtils.GetLanguageText("GL_HorizontalCurve")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(2, LanguageUtils.GetLanguageText("GL_VerticalCurve")));
            ScreenTypeList.Add(new KeyValuePair<int, string>(3, LanguageUtils.GetLanguageText("GL_H-VCurve")));

        }

        /// <summary>
        /// Builds a DrawCursorMessage from the current coordinate, screen type, grid counts and
        /// InsertType, and sends it on the CursorChangeLayout token. IsInit is held during the
        /// build so property changes it causes are ignored, and on exit it is set to false whatever
        /// its earlier value. blnReset asks for reset positions; blnInit or bDontCalcCursorPos sets
        /// the message's Init flag.
        /// </summary>
        public void changeShowCusor(bool blnReset = false, bool blnInit = false, bool bDontCalcCursorPos = false)
        {
            IsInit = true;
            DrawCursorMessage message = new DrawCursorMessage();
            message.CoordinateType = (LorviZa.Utilities.ContourUtil.CoordinatesType)Coordinate;

            if (Coordinate == 0)
            {
                int target = TargetValueIdx;
                string baseFloder = ProjectManager.GetInstance().GetWorkspace();
                baseFloder = baseFloder + "\\" + contents.ObjId;
                // The camera number is one-based and padded to three digits: TargetValueIdx 0
                // gives testK\Cam001\cursor_adjust.png under the contents folder in the workspace.
                string imagePath = string.Format("{0}\\testK\\Cam{1}\\cursor_adjust.png", baseFloder, (target + 1).ToString("000"));
                message.ShowImage = imagePath;
                if (TargetList.Count == 0)
                {
                    initTargetList();
                }
                // The cursor range is in normalized image coordinates, an inset of 0.1 on each
                // side. The grid is drawn only in screen coordinate.
                message.CursorRange = new Rect(new Point(0.1, 0.1), new Point(0.9, 0.9));
                message.ShowGrid = false;
            }
            else
            {
                message.CursorRange = new Rect(new Point(0.1, 0.1), new Point(0.9, 0.9));
                message.ShowGrid = true;
            }

            message.ScreenType = (LorviZa.Model.ScreenTypes)ScreenType;
            message.CursorVerNum = VerGridNum;
            message.CursorHorNum = HorGridNum;
            message.ShowCursor = true;
            message.ResetCursor = blnReset;
            message.Init = blnInit | bDontCalcCursorPos;  // 画像切り替え時にカーソル座標再計算しない
            message.InsertType = InsertType;
            if (blnInit)
            {
                InitCursorCollection();
            }

            if (GuideValue == 2)
            {
                message.ShowCursor = false;
                message.ShowGrid = false;
            }
            WeakReferenceMessenger.Default.Send<DrawCursorMessage, string>(message, ViewModels.Messager.MessageToken.CursorChangeLayout);
            IsInit = false;
        }

        /// <summary>
        /// Writes ScreenType into contents and sets the minimum grid counts. Flat needs 2 x 2, and
        /// a curved axis needs 3; with several camera layouts, the axis chosen by
        /// contents.IsHorizontalMode needs the layout count plus one. For example, a horizontal
        /// curve with 3 layouts in horizontal mode gives MinHorGridNum 4 and MinVerGridNum 2. If
        /// HandleInvalidData rejects the minimums, the method returns before any count changes.
        /// </summary>
        private void changeScreenType()
        {
            // The previous value is kept so HandleInvalidData can roll back to it.
            int saveScreenType = contents.ScreenType;
            contents.ScreenType = ScreenType;
            switch (ScreenType)
            {
                case 0://flat
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1)
                    {
                        MinHorGridNum = 2;
                        MinVerGridNum = 2;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode)
                        {
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count + 1;
                            MinVerGridNum = 2;
                        }
                        else
                        {
                            MinHorGridNum = 2;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count + 1;
                        }
                    }
                    break;

                case 1://curveHor
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1)
                    {
                        if (!HandleInvalidData(saveScreenType, 3, 2)) return;
                        MinHorGridNum = 3;
                        MinVerGridNum = 2;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode)
                        {
                            if (!HandleInvalidData(saveScreenType, contents.CamLayoutInfo.CamLayoutList.Count + 1, 2)) return;
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count + 1;
                            MinVerGridNum = 2;
                        }
                        else
                        {
                            if (!HandleInvalidData(saveScreenType, 3, contents.CamLayoutInfo.CamLayoutList.Count + 1)) return;                            
                            MinHorGridNum = 3;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count + 1;
                        }
                    }
                    break;
                case 2://curveVer
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1)
                    {
                        if (!HandleInvalidData(saveScreenType, 2, 3)) return;
                        MinHorGridNum = 2;
                        MinVerGridNum = 3;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode)
                        {
                            if (!HandleInvalidData(saveScreenType, contents.CamLayoutInfo.CamLayoutList.Count + 1, 3)) return;
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count + 1;
                            MinVerGridNum = 3;
                        }
                        else
                        {
                            if (!HandleInvalidData(saveScreenType, 2, contents.CamLayoutInfo.CamLayoutList.Count + 1)) return;
                            MinHorGridNum = 2;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count + 1;
                        }
                    }
                    break;
                case 3://curveHV
                    if (contents.CamLayoutInfo.CamLayoutList.Count() == 1)
                    {
                        if (!HandleInvalidData(saveScreenType, 3, 3)) return;
                        MinHorGridNum = 3;
                        MinVerGridNum = 3;
                    }
                    else
                    {
                        if (contents.IsHorizontalMode)
                        {
                            if (!HandleInvalidData(saveScreenType, contents.CamLayoutInfo.CamLayoutList.Count + 1, 3)) return;
                            MinHorGridNum = contents.CamLayoutInfo.CamLayoutList.Count + 1;
                            MinVerGridNum = 3;
                        }
                        else
                        {
                            if (!HandleInvalidData(saveScreenType, 3, contents.CamLayoutInfo.CamLayoutList.Count + 1)) return;                            
                            MinHorGridNum = 3;
                            MinVerGridNum = contents.CamLayoutInfo.CamLayoutList.Count + 1;
                        }
                    }
                    break;

            };

            // Raising a count here re-enters OnPropertyChanged, which redraws and may clamp
            // against MAX_CUSOR_NUM.
            if (HorGridNum < MinHorGridNum)
            {
                HorGridNum = MinHorGridNum;
            }
            if (VerGridNum < MinVerGridNum)
            {
                VerGridNum = MinVerGridNum;
            }

            if (ScreenType == 1 || ScreenType == 3)
            {
                if (HorGridNum < 3)
                {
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

        // 制御点数が300を超えた場合、もとに戻すため
        private bool HandleInvalidData(int SaveScreenType, int mHorGridNum, int mVerGridNum)
        {
            // Checks each axis's new minimum against the current count of the other axis. For
            // example, switching a single layout to horizontal curve with VerGridNum 120 gives 3 *
            // 120 = 360 > 300, so contents.ScreenType and ScreenType go back to SaveScreenType and
            // false is returned.
            bool flag = true;
            if (mHorGridNum * VerGridNum > 300 || mVerGridNum * HorGridNum > 300)
            {
                contents.ScreenType = SaveScreenType;
                ScreenType = SaveScreenType;
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Called by DoAutoGeo to commit the margin switch before the correction runs.
        /// </summary>
        private void changeMarginEnable()
        {
            contents.MarginEnable = MarginSetting;
        }

        /// <summary>
        /// Runs in a progress dialog with no completion step. For each device id in each projector
        /// layout that resolves to an FmpOutput, it sends the EDGE BLENDING custom command to that
        /// output's controller at its output index. The value index is 1 when EdgeBlending is on
        /// and 0 when off; device ids of other types are skipped.
        /// </summary>
        private void changeBlendingEnable()
        {
            ProgressBarWindow.ShowDialog(
                    null,
                    () =>
                    {
                        foreach (var pjLayout in contents.PjLayoutInfo.PjLayoutList)
                        {
                            if (pjLayout.DevicseID.Count > 0)
                            {
                                foreach (var item in pjLayout.DevicseID)
                                {
                                    if (IIAController.Controller.MasterDataManager.Default.GetObject(item) is FmpOutput)
                                    {
                                        var fmpController = GetFmpControllerByOutput(item);
                                        var idx = GetFmpOutputIndex(item);
                                        var vs = new IIAPjCmdValueSet
                                        {
                                            valueIdx = EdgeBlending == true ? 1 : 0,
                                        };
                                        fmpController.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", idx, vs);
                                    }
                                }

                            }
                        }
                    },
                    title: LanguageUtils.GetLanguageText("O_CA_GB_Running"),
                    content: LanguageUtils.GetLanguageText("O_CA_GB_Running_Msg_PleaseWait"));
        }

        /// <summary>
        /// Rebuilds DataGridItemSource from the first camera layout's GeoHistory. Entry 0 becomes
        /// the original row with result "---". Later entries become attempt rows labeled with the
        /// localized attempt text plus the entry Name with "Attempt" removed, so Name "Attempt3"
        /// shows the suffix "3". Lock and delete controls are enabled only with a license.
        /// </summary>
        public void RefreshHistoryView()
        {
            ContentsOutlineObject model = IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId) as ContentsOutlineObject;
            if (model is not null)
            {
                ObservableCollection<ExecuteResult> executeResultList = new ObservableCollection<ExecuteResult>();

                var camLayout = model.CamLayoutInfo.CamLayoutList[0];



                foreach (AutoAdjustHistory item in camLayout.GeoHistory)
                {
                    ExecuteResult executeResult = new ExecuteResult();
                    if (camLayout.GeoHistory.IndexOf(item) == 0)
                    {
                        executeResult.Date = item.UpdateTime;
                        executeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Original");
                        executeResult.Result = "---";

                    }
                    else
                    {
                        string str = item.Name.Replace("Attempt", "");

                        executeResult.Date = item.UpdateTime;
                        executeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Adjust_Attempt") + str;
                        executeResult.Result = LanguageUtils.GetLanguageText("GL_OK");
                        if (IsHasLicense)
                        {
                            executeResult.IsLocked = item.IsGeoAdjustDataLocked;
                            executeResult.IsUnLocked = !item.IsGeoAdjustDataLocked;
                            executeResult.IsDeletable = true;
                        }
                        else
                        {
                            executeResult.IsLocked = false;
                            executeResult.IsUnLocked = false;
                            executeResult.IsDeletable = false;
                        }
                    }
                    executeResultList.Add(executeResult);
                }

                if (camLayout.GeoSetting.CursorInfoList.Count() != 0 && IsHasLicense)
                {
                    ExecuteResult executeResult = new ExecuteResult();
                    executeResult.Date = camLayout.GeoSetting.UpdateTime;
                    executeResult.Name = LanguageUtils.GetLanguageText("O_CA_GB_Saved_Setting");
                    executeResult.Result = "---";
                    executeResult.ResultColor = new SolidColorBrush(Colors.White);
                    // Inserting at 1 needs at least one history row already in the list. Restore
                    // applies the same shift when it maps rows back to entries.
                    executeResultList.Insert(1, executeResult);
                }

                DataGridItemSource = executeResultList;

                // Resets RestoreEnable through OnPropertyChanged, so an earlier selection does not
                // point at a row whose position may have moved.
                SelectedHistoryIndex = -1;
            }
        }

        /// <summary>
        /// Switches the cursor panel between camera and screen layout for the new Coordinate. If
        /// the panel reports a nonzero result, Coordinate is reverted under blnRollback,
        /// CoordinateList is replaced, and the panel view model is set back too. Camera coordinate
        /// turns the guide off, disables its checkbox and stops FmpCursorTaskProcessor. Screen
        /// coordinate passes ObjectId to the panel, shows guide type 0 and enables the checkbox.
        /// </summary>
        private void ArrangeCusor()
        {
            var cursorPanel = App.GetService<ContentsCursorPanel>();
            if (cursorPanel is not null)
            {
                ContentsCursorPanelViewModel cursorPanelVM = cursorPanel.DataContext as ContentsCursorPanelViewModel;
                if (Coordinate == 0)
                {
                    if (cursorPanel.ShowCameraLayout() != 0)
                    {
                        blnRollback = true;
                        redetCoordinate();
                        Coordinate = 1;
                        if (cursorPanelVM is not null)
                        {
                            cursorPanelVM.Coordinate = 1;
                        }
                        blnRollback = false;
                        return;
                    }


                    ShowGuideType = 2;
                    IsShowGuideEnable = false;

                    if (cursorPanelVM is not null)
                    {
                        cursorPanelVM.Coordinate = 0;
                    }
                    cursorPanel.ShowGuideLine(ShowGuideType);
                    cursorPanel.ShowGuide(ShowGuideType);

                    // stop process
                    FmpCursorTaskProcessor.StopProcessing();
                }
                else
                {
                    cursorPanel._objectId = ObjectId;
                    if (cursorPanel.ShowScreenLayout() != 0)
                    {
                        blnRollback = true;
                        redetCoordinate();
                        Coordinate = 0;
                        if (cursorPanelVM is not null)
                        {
                            cursorPanelVM.Coordinate = 0;
                        }
                        blnRollback = false;
                        return;
                    }

                    ShowGuideType = 0;

                    //カーソルの表示、エリアガイドのチェックは常に表示に変更する
                    IsShowGuideEnable = true;

                    if (cursorPanelVM is not null)
                    {
                        cursorPanelVM.Coordinate = 1;
                    }
                    cursorPanel.ShowGuideLine(ShowGuideType);
                    cursorPanel.ShowGuide(ShowGuideType);
                }
            }
        }

        /// <summary>
        /// Holds the same entries as initCoodinate, but assigns them as a new collection so the
        /// CoordinateList property itself changes.
        /// </summary>
        private void redetCoordinate()
        {
            ObservableCollection<string> list = new ObservableCollection<string>();
            list.Add(LanguageUtils.GetLanguageText("GL_Camera"));
            list.Add(LanguageUtils.GetLanguageText("GL_Screen"));
            CoordinateList = list;
        }

        // historyIndex: saveしたhistoryのindex、すでにhistory配列　+　1しているので-1を入れます
        private void CursorSave(int historyIndex)
        {
            // First converts the panel cursors between camera and screen positions so both
            // positions are current when copied; a nonzero conversion result stops the save. In
            // camera coordinate the conversion is skipped for index 0, which takes its data from
            // the recent setting instead.
            ContentsCursorPanel cursorPanelView = App.GetService<GeomtryPage>()?.mainFrame.Content as ContentsCursorPanel;
            ContentsCursorPanelViewModel cursorPanel = cursorPanelView?.DataContext as ContentsCursorPanelViewModel;

            if (cursorPanel == null)
            {
                return;
            }

            if (Coordinate == 0 && historyIndex != 0 && cursorPanelView is not null)
            {
                if (cursorPanelView.ConvertCameraCursorToScreen() != 0)
                {
                    return;
                }
            }
            else if (Coordinate == 1 && cursorPanelView is not null && cursorPanelView.ConvertScreenCursorToCamera() != 0)
            {
                return;
            }

            contents.CursorInfoList.Clear();

            // Index 0 is the original entry. It is filled from the controller's most recent
            // setting, or with default cursors when there is none.
            if (historyIndex == 0)
            {
                AutoAdjustHistory adjustHistory = _adjustController.GetRecentlyGeoSetting(contents);
                if (adjustHistory == null)
                {
                    // カメラレイアウトにカーソル情報がないの場合
                    // デフォルトのカーソル情報を保存する
                    if (contents.CamLayoutInfo.CamLayoutList.Count == 1)
                    {
                        // The default single-layout grid is 2 x 2 at the corners of the 0.1 to 0.9
                        // range, with row-major ids: id 0 at (0.1, 0.1), id 1 at (0.9, 0.1), id 2
                        // at (0.1, 0.9) and id 3 at (0.9, 0.9).
                        for (int i = 0; i < 2; i++)
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                CursorInfo cursorInfo = new CursorInfo();
                                cursorInfo.CursorID = i * 2 + j;
                                cursorInfo.CursorPos = new IIAPoint() { X = 0.1 + 0.8 * j, Y = 0.1 + 0.8 * i };
                                cursorInfo.ScreenCursorPos = new IIAPoint() { X = 0.1 + 0.8 * j, Y = 0.1 + 0.8 * i };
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
                        // The multi-layout default spreads the current grid evenly over 0.1 to
                        // 0.9; with HorGridNum 3 the X values are 0.1, 0.5 and 0.9. The division
                        // needs both counts to be at least 2.
                        for (int i = 0; i < VerGridNum; i++)
                        {
                            for (int j = 0; j < HorGridNum; j++)
                            {
                                CursorInfo cursorInfo = new CursorInfo();
                                cursorInfo.CursorID = i * HorGridNum + j;
                                cursorInfo.CursorPos = new IIAPoint() { X = 0.1 + 0.8 * j / (HorGridNum - 1), Y = 0.1 + 0.8 * i / (VerGridNum - 1) };
                                cursorInfo.ScreenCursorPos = new IIAPoint() { X = 0.1 + 0.8 * j / (HorGridNum - 1), Y = 0.1 + 0.8 * i / (VerGridNum - 1) };
                                cursorInfo.PosX = j;
                                cursorInfo.PosY = i;
                                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].CursorInfoList.Add(cursorInfo);
                            }
                        }
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].NumH = HorGridNum;
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].NumV = VerGridNum;
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].ScreenType = 0;
                        contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].MarginEnbale = false;
                    }

                    // Defaults are recorded as screen coordinate with the first target.
                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].CoordinateIdx = 1;
                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].TargetValueIdx = 0;
                    return;
                }

                foreach (CursorInfo item in adjustHistory.CursorInfoList)
                {
                    CursorInfo cursorInfo = new CursorInfo();
                    cursorInfo.CameraId = item.CameraId;
                    cursorInfo.CursorID = item.CursorID;
                    cursorInfo.CursorPos = item.CursorPos;
                    cursorInfo.ScreenCursorPos = item.ScreenCursorPos;
                    cursorInfo.PosX = item.PosX;
                    cursorInfo.PosY = item.PosY;
                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].CursorInfoList.Add(cursorInfo);
                }
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].NumH = adjustHistory.NumH;
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].NumV = adjustHistory.NumV;
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].ScreenType = adjustHistory.ScreenType;
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].MarginEnbale = adjustHistory.MarginEnbale;

                for (int i = 0; i < adjustHistory.MarginSettings.Count; i++)
                {
                    var mSetting = new IIAPoint
                    {
                        X = adjustHistory.MarginSettings[i].X,
                        Y = adjustHistory.MarginSettings[i].Y,
                    };
                    contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].MarginSettings.Add(mSetting);
                }
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].UnitType = adjustHistory.UnitType;
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].MarginSettingPixelHeight = adjustHistory.MarginSettingPixelHeight;
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].MarginSettingPixelWidth = adjustHistory.MarginSettingPixelWidth;

                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].PjMaskStorageType = adjustHistory.PjMaskStorageType;
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].CoordinateIdx = adjustHistory.CoordinateIdx;
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[0].TargetValueIdx = adjustHistory.TargetValueIdx;
                return;
            }

            // Other indexes copy the panel cursors into GeoHistory[historyIndex]. The settings
            // below go to the last entry through GeoSelectHistoryIndex, which is the same entry
            // when the call comes from DoAutoGeo.
            foreach (CrossCursorInfo item in cursorPanel.CursorCollenction)
            {
                CursorInfo cursorInfo = new CursorInfo();
                cursorInfo.CameraId = item.CameraId;
                cursorInfo.CursorID = item.CursorID;
                cursorInfo.CursorPos = new IIAPoint()
                {
                    X = item.CursorPos.X,
                    Y = item.CursorPos.Y
                };
                cursorInfo.ScreenCursorPos = new IIAPoint()
                {
                    X = item.ScreenCursorPos.X,
                    Y = item.ScreenCursorPos.Y
                };
                cursorInfo.PosX = item.PosX;
                cursorInfo.PosY = item.PosY;
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[historyIndex].CursorInfoList.Add(cursorInfo);
            }

            // Marks the newest entry as the selected one.
            contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex = contents.CamLayoutInfo.CamLayoutList[0].GeoHistory.Count - 1;

            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumH = HorGridNum;
            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].NumV = VerGridNum;

            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginEnbale = MarginSetting;

            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].ScreenType = ScreenType;

            // geoSetting save margin save temp margin data
            for (int i = 0; i < contents.MarginSettings.Count; i++)
            {
                var mSetting = new IIAPoint
                {
                    X = contents.MarginSettings[i].X,
                    Y = contents.MarginSettings[i].Y,
                };
                contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginSettings.Add(mSetting);
            }
            // Margin, unit and mask values are taken from the live contents fields that DoAutoGeo
            // committed, not from the Temp copies that SaveCurrentGeoSetting uses.
            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].UnitType = contents.UnitType;
            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginSettingPixelHeight = contents.MarginSettingPixelHeight;
            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].MarginSettingPixelWidth = contents.MarginSettingPixelWidth;

            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].PjMaskStorageType = contents.AutoMasking;

            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].CoordinateIdx = Coordinate;

            contents.CamLayoutInfo.CamLayoutList[0].GeoHistory[contents.CamLayoutInfo.CamLayoutList[0].GeoSelectHistoryIndex].TargetValueIdx = TargetValueIdx;
        }

        private void InitCursorCollection()
        {

        }

        private string getCameraImage(string cameraID)
        {
            return string.Empty;
        }

        /// <summary>
        /// In stitched-image mode, the current camera id is passed to the panel's data context when
        /// that is a ProjectorContentsCursorPanelViewModel, and the cursors are reset and redrawn
        /// unless Restore is running. Other modes hand the conversion for camid to the panel, which
        /// is found through the service provider.
        /// </summary>
        private void calcScreenOrCamCursorPosition(ContentsCursorPanel.CoordinatePositionConverterType mode, int camid = 0)
        {
            var cursorPanelView = App.GetService<ContentsCursorPanel>();
            if (mode == ContentsCursorPanel.CoordinatePositionConverterType.CoordinatePositionConverterType_CameraToStitchedImg)
            {
                if (cursorPanelView?.DataContext is ProjectorContentsCursorPanelViewModel viewModel)
                {
                    viewModel.CurrentCamId = camid;
                }
                if (_isRestoreRunning == false)
                {
                    changeShowCusor(true);
                }
            }
            else
            {
                if (cursorPanelView is not null)
                {
                    cursorPanelView.CalcScreenOrCameraCursor(mode, camid);
                }

            }
        }

        /// <summary>
        /// Grid editing is locked in camera coordinate with several cameras. Otherwise insert stays
        /// allowed while the doubled count times the other count is under the cap: HorGridNum 10
        /// with VerGridNum 15 gives 19 * 15 = 285, so it is enabled, while VerGridNum 16 gives 304
        /// and disables it. The delete buttons follow the odd-count rule used elsewhere.
        /// </summary>
        private void checkGridSettingEnable()
        {
            if (Coordinate == 0 && TargetList.Count > 1)
            {
                IsGridSettingEnable = false;
                HorInsertBtnEnable = false;
                VerInsertBtnEnable = false;
                HorDeleteBtnEnable = false;
                VerDeleteBtnEnable = false;
            }
            else
            {
                IsGridSettingEnable = true;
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

        /// <summary>
        /// Visits each camera layout whose camera controller is found and loads that camera's
        /// preset exposure setting from the previous run. Each success switches the contents to
        /// fixed exposure through the adjust controller, so with several cameras the switch can be
        /// requested more than once.
        /// </summary>
        public void GetCameraSettingFromPre()
        {
            if (contents is not null)
            {
                for (int i = 0; i < contents.CamLayoutInfo.CamLayoutList.Count; i++)
                {
                    CamLayout layout = contents.CamLayoutInfo.CamLayoutList[i];
                    var camCtr = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.CameraController, layout.CameraID) as CameraController;
                    if (camCtr is not null)
                    {
                        // 前回の露出固定の設定を取得
                        bool isSuccess = camCtr.GetCameraSettingFromPre(ExposureType.Preset);
                        if (isSuccess)
                        {
                            // 露出固定の設定に切り替える
                            _adjustController.SwitchExposureSetting(ObjectId, true);
                        }
                    }
                }
            }
        }

    }
}
