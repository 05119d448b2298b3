/*
 * Backs the grid-count panel of a 3D simulation geometry adjustment. It holds horizontal and
 * vertical grid counts, an optional square mode limited to six 16:9 pairs, and the state of the
 * Up/Down and halve/double controls. Each count change runs through OnPropertyChanged, which
 * passes the pair to the Fmp3DSimGeoAdjustGridPanel service via SetGridNum, writes it into _data
 * (the WarpAdjustData stored in master data for the shown device) and records undo history. Until
 * ProjectSelectChange has run, _data is a detached object. The flags _isInitial, _isPassiveFlg and
 * _isUseSquare silence parts of that handler during loading and square conversion, while messenger
 * callbacks and OnUndoCallback push values back in from outside.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device.FMP;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    /// <summary>
    /// 3D シムジオメトリ設定 メッシュ設定 View Model class
    /// </summary>
    public partial class Fmp3DSimGeoGridSettingViewModel : BasePageViewModel
    {
        /// <summary>
        /// 正方格子数最大値
        /// </summary>
        private const int GRID_NUM_VER_MAX = 41;
        private const int GRID_NUM_VER_MED = 21;
        private const int GRID_NUM_VER_MIN = 11;
        private const int GRID_NUM_VER_MAX_FULL = 37;
        private const int GRID_NUM_VER_MED_FULL = 19;
        /// <summary>
        /// CalculateSquareGridNum uses this value as the square vertical count for any input from 1
        /// to 13. It is not a ver entry of _squareGrid, so the index search in UseSquareGridChange
        /// finds no vertical match for it.
        /// </summary>
        private const int GRID_NUM_VER_MIN_FULL = 10;

        private const int GRID_NUM_HOR_MAX = 65;
        private const int GRID_NUM_HOR_MED = 33;
        private const int GRID_NUM_HOR_MIN = 17;

        /// <summary>
        /// 格子設定 正方格子使用フラグ
        /// </summary>
        [ObservableProperty]
        private bool _isSquare;

        /// <summary>
        /// 格子設定 Vertical 格子数
        /// </summary>
        [ObservableProperty]
        private int _gridNumVer = 0;

        /// <summary>
        /// 格子設定 Horizontal 格子数
        /// </summary>
        [ObservableProperty]
        private int _gridNumHor = 0;

        /// <summary>
        /// 格子設定 使用可否
        /// </summary>
        [ObservableProperty]
        private bool _isEnable = false;

        /// <summary>
        /// 格子設定 Vertical 格子数最大値
        /// </summary>
        [ObservableProperty]
        private int _gridNumVerMax = 54;

        /// <summary>
        /// 格子設定 縦横比固定ボタン表示可否
        /// </summary>
        [ObservableProperty]
        private Visibility _upDownBtnVisibility = Visibility.Hidden;

        /// <summary>
        /// 格子設定 Up ボタン使用可否
        /// </summary>
        [ObservableProperty]
        private bool _upBtnEnable;

        /// <summary>
        /// 格子設定 Down ボタン使用可否
        /// </summary>
        [ObservableProperty]
        private bool _downBtnEnable;

        /// <summary>
        /// 格子設定 グリッド数 SquareGridテーブル
        /// </summary>
        private SquareGrid[] _squareGrid = new SquareGrid[] {
            new SquareGrid(16, 9),
            new SquareGrid(32, 18),
            new SquareGrid(48, 27),
            new SquareGrid(64, 36),
            new SquareGrid(80, 45),
            new SquareGrid(96, 54)
        };

        /// <summary>
        /// 格子設定 グリッド数 SquareGrid Index
        /// </summary>
        [ObservableProperty]
        private int _gridNumIdx = -1;

        /// <summary>
        /// 全画面調整処理中フラグ
        /// </summary>
        private bool _fullWideScreenFlg = false;

        /// <summary>
        /// プロパティ変更中判定フラグ
        /// </summary>
        private bool _isPassiveFlg;

        /// <summary>
        /// 治具組込みポイント配置 Grid 正方格子使用フラグ
        /// </summary>
        private bool _isUseSquare;

        /// <summary>
        /// 初期化中フラグ
        /// </summary>
        private bool _isInitial;

        /// <summary>
        /// プロジェクトID
        /// </summary>
        private string _projectId = "";

        /// <summary>
        /// 調整ファイルデータ
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();

        /// <summary>
        /// Constructor
        /// </summary>
        public Fmp3DSimGeoGridSettingViewModel()
        {
            // ページは常にアクティブにする
            IsActive = true;

            // 54 equals the largest ver in _squareGrid and the cap used by
            // CalculateGridNumDoubleV.
            GridNumVerMax = 54;
        }

        /// <summary>
        /// Setting IsActive in the constructor brings the page here. The two registrations are
        /// keyed by message type and token, and this instance is the recipient.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            // The token limits delivery to enable-state refreshes. The sender argument is ignored,
            // and the message is handed to refreshEnable, which filters by the current device.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable, (o, m) =>
            {
                refreshEnable(m);
            });
            // This fires when the projector's save-in slot changes. refreshSaveIn reloads _data
            // from that slot and shows its counts.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoSaveIn, (o, m) =>
            {
                refreshSaveIn(m);
            });
        }
        /// <summary>
        /// Unregistering both tokens keeps activation and deactivation paired.
        /// WeakReferenceMessenger rejects a second registration of the same recipient, message type
        /// and token.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoSaveIn);
        }

        /// <summary>
        /// プロパティ変更時のイベント
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call raises PropertyChanged first, so bindings see the new value before the
            // cascading updates below run.
            base.OnPropertyChanged(e);

            // While the square conversion or UseSquareGridChange sets counts, the whole handler is
            // skipped. No panel call, undo record, _data write or visibility update happens for
            // those assignments.
            if (_isPassiveFlg)
            {
                return;
            }
            // The panel is looked up on every change and may be null. The count branch then skips
            // SetGridNum but still falls through to the _data and undo section below.
            Fmp3DSimGeoAdjustGridPanel geoAdjustGridPanel = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
            switch (e.PropertyName)
            {
                //-------------
                // ヨコ方向グリッド数
                //-------------
                // fall
                case "GridNumHor":
                // fall
                //-------------
                // タテ方向グリッド数
                //-------------
                case "GridNumVer":
                    // チェック
                    if (GridNumHor == 0 || GridNumVer == 0 || geoAdjustGridPanel is null || _isUseSquare)
                    {
                        // A zero count means "not set yet". _isUseSquare blocks panel updates
                        // while a square conversion is in progress. Breaking here leaves only the
                        // switch, so the undo and _data steps after it still run.
                        break;
                    }

                    // The third argument is false while ProjectSelectChange is loading values,
                    // because _isInitial is then true. It is true for user-driven changes.
                    geoAdjustGridPanel.SetGridNum(GridNumHor, GridNumVer, !_isInitial);
                    break;
                // グリッドコンボボックスのインデックス値変更時
                case "GridNumIdx":
                    // 0～5 の範囲内
                    if (0 <= GridNumIdx && GridNumIdx < 6)
                    {
                        // 対応する Gridサイズの値に変更する
                        GridNumHor = _squareGrid[GridNumIdx].hor;
                        // Each assignment raises its own change only if the value differs. Each
                        // changed axis then re-enters this handler and calls SetGridNum
                        // separately. For example, index 2 yields 48×27, and an axis already equal
                        // to its table value triggers nothing.
                        GridNumVer = _squareGrid[GridNumIdx].ver;
                    }
                    // インデックスが 0 以下　
                    if (GridNumIdx <= 0)
                    {
                        // Upボタン押下可、Downボタン押下不可にする
                        UpBtnEnable = true;
                        // The index ranges over 0 to 5, but this branch also catches the initial
                        // value -1. So before any square index is chosen, Up is enabled and Down
                        // is disabled.
                        DownBtnEnable = false;
                    }
                    // インデックスが 5 以上　
                    else if (GridNumIdx >= 5)
                    {
                        // Upボタン押下不可、Downボタン押下可にする
                        UpBtnEnable = false;
                        // Index 5 is the largest pair (96×54), so only Down can move further.
                        DownBtnEnable = true;
                    }
                    // 0 < GridNumIdx < 5
                    else
                    {
                        // Up、Downどちらのボタンも押下可にする
                        UpBtnEnable = true;
                        // Both directions are still available for indices 1 to 4.
                        DownBtnEnable = true;
                    }
                    break;
                default:
                    break;
            }
            // 初期化中でない
            if (!_isInitial)
            {
                // HorizonalグリッドまたはVerticalグリッドまたはGrid Square または Gridコンボボックスの場合
                if (e.PropertyName == "GridNumHor" || e.PropertyName == "GridNumVer" || e.PropertyName == "IsSquare" || e.PropertyName == "GridNumIdx")
                {
                    // Only the count properties create an undo record here. IsSquare and
                    // GridNumIdx changes only refresh _data, and their history comes from
                    // UseSquareGridChange.
                    if (e.PropertyName == "GridNumHor")
                    {
                        // The old value is taken from _data before it is overwritten below, so it
                        // is the last stored count rather than the previous property value. With
                        // GridNumH at 32 and a new 64, the record holds 32 → 64.
                        var propertyValues = CreateUndoPropertyHistory("GridNumHor", _data.GridNumH, GridNumHor);
                        // The grid rectangles and real-coordinate points are fetched from the
                        // panel at this moment. If the panel is missing, each helper logs and
                        // returns an empty collection.
                        UndoUtils.Add(new UndoGeoSetGridSize()
                        {
                            OwnerUIParts = this,
                            PropertyValues = { propertyValues },
                            OldOptGridRectangles = GetOldOptGridRects(),
                            OldRealGridData = GetOldRealGridData()
                        });
                    }
                    else if (e.PropertyName == "GridNumVer")
                    {
                        var propertyValues = CreateUndoPropertyHistory("GridNumVer", _data.GridNumV, GridNumVer);
                        UndoUtils.Add(new UndoGeoSetGridSize()
                        {
                            OwnerUIParts = this,
                            PropertyValues = { propertyValues },
                            OldOptGridRectangles = GetOldOptGridRects(),
                            OldRealGridData = GetOldRealGridData()
                        });
                    }
                    // _data is the stored WarpAdjustData reference returned by GetGeoWarpAdjData,
                    // so these writes change the device's adjustment data directly.
                    _data.IsGridSquare = IsSquare;
                    // Zero is treated as "not set". A zero count never replaces a stored value.
                    if (GridNumHor != 0)
                    {
                        _data.GridNumH = GridNumHor;
                    }
                    if (GridNumVer != 0)
                    {
                        _data.GridNumV = GridNumVer;
                    }
                }
            }

            // 正方格子使用判定
            if (IsSquare)
            {
                // 使用可否判定
                if (IsEnable)
                {
                    // 縦横比固定ボタンを表示する
                    UpDownBtnVisibility = Visibility.Visible;
                }
                else
                {
                    // 縦横比固定ボタンを表示しない
                    UpDownBtnVisibility = Visibility.Hidden;
                }
            }
            else
            {
                // 縦横比固定ボタンを表示しない
                UpDownBtnVisibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// 投射系情報タブ、フロー、プロジェクト情報の選択変更時
        /// </summary>
        public void ProjectSelectChange()
        {
            // 表示中のプロジェクトIDを取得する
            RightFloatingWindowViewModel rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            // If the floating window service is missing or has no device id, _projectId keeps its
            // previous value. Data is then reloaded for the same device.
            string projectId = string.Empty;
            if (rightFloatingWindowViewModel is not null)
            {
                projectId = rightFloatingWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(projectId))
                {
                    _projectId = projectId;
                }
            }

            // 画面に表示している投射系の調整値を取得し、画面に反映する
            _data = GetGeoWarpAdjData();
            // _isInitial turns off undo recording and _data writes for the assignments below. It
            // also makes SetGridNum receive false as its third argument.
            _isInitial = true;
            // IsGeoEnable is stored as an integer, and only 1 means enabled.
            IsEnable = _data.IsGeoEnable == 1 ? true : false;
            // IsSquare is set before the counts, so the visibility step in OnPropertyChanged
            // already sees the square flag when the counts arrive.
            IsSquare = _data.IsGridSquare;
            GridNumHor = _data.GridNumH;
            GridNumVer = _data.GridNumV;
            // The index is matched on the horizontal count only. For example, a stored 64 selects
            // index 3. If no entry matches, GridNumIdx keeps its previous value.
            if (IsSquare)
            {
                // 対応するインデックスを探す
                for (int index = 0; index < 6; index++)
                {
                    if (_squareGrid[index].hor == GridNumHor)
                    {
                        // Setting the index here re-runs the GridNumIdx handler. That copies the
                        // table pair over the loaded counts (for 64 that is 64×36) and updates the
                        // Up/Down buttons.
                        GridNumIdx = index;
                        break;
                    }
                }
            }

            // It is cleared only at the end. Every cascaded change above is therefore still
            // treated as initial.
            _isInitial = false;
        }

        /// <summary>
        /// 正方格子使用切り替え時アクション
        /// </summary>
        [RelayCommand]
        public void UseSquareGridChange(object parameter)
        {
            // One history entry groups all four property changes, so a single undo restores the
            // whole switch.
            var geoSetGridSizeData = new UndoGeoSetGridSize();
            geoSetGridSizeData.OwnerUIParts = this;

            // The command runs after the binding has already flipped IsSquare, so the value before
            // the switch is its negation. The new values passed here are placeholders that are
            // filled in near the end.
            var propertyValue = CreateUndoPropertyHistory("IsSquare", !IsSquare, false);
            // Each record is keyed by the property name string it is given. This one holds
            // GridNumHor even though its variable says Ver, and the next one holds GridNumVer.
            var recordGridVer = CreateUndoPropertyHistory("GridNumHor", GridNumHor, 0);
            var recordGridHor = CreateUndoPropertyHistory("GridNumVer", GridNumVer, 0);
            var recordGridIdx = CreateUndoPropertyHistory("GridNumIdx", GridNumIdx, 0);

            // UndoUtils is locked while properties change, so cascading handlers do not interleave
            // their own history with this grouped entry.
            UndoUtils.Lock();

            _isPassiveFlg = true;
            _isUseSquare = true;
            // If square mode is off, both indices stay 0 and the index branch below is skipped.
            int indexVer = 0;
            int indexHor = 0;

            if (IsSquare)
            {
                // 正方格子数の変換をする
                CalculateSquareGridNum();
                // CalculateSquareGridNum clears the passive flag on exit, so it is raised again
                // before the loop.
                _isPassiveFlg = true;
                // ヨコ方向： GridNumHorの値と垂直格子の値から格子数に変更する
                for (int i = 0; i < 6; i++)
                {
                    if (_squareGrid[i].hor == GridNumHor)
                    {
                        // The names are crossed: indexVer records the entry whose hor matches
                        // GridNumHor, and indexHor the entry whose ver matches GridNumVer.
                        indexVer = i;
                    }
                    if (_squareGrid[i].ver == GridNumVer)
                    {
                        indexHor = i;
                    }
                }
                // The larger index wins, so the pair grows to fit the larger axis. For example,
                // 70×20 snaps to 64×18, giving indices 3 and 1, and index 3 gives 64×36. For 20×5,
                // the snap gives 16×10. No ver is 10, so index 0 gives 16×9.
                indexVer = indexHor > indexVer ? indexHor : indexVer;
                GridNumHor = _squareGrid[indexVer].hor;
                GridNumVer = _squareGrid[indexVer].ver;
            }
            // Both flags are cleared before GridNumIdx is assigned. The index handler then runs in
            // full: it copies the table pair, calls SetGridNum for each axis and sets the Up/Down
            // button states. An unchanged index raises no change, so the handler is then run
            // directly.
            _isPassiveFlg = false;
            _isUseSquare = false;
            // Only in square mode is the index updated. Leaving square mode keeps the current
            // counts and index.
            if (IsSquare)
            {
                if (GridNumIdx == indexVer)
                {
                    // The setter raises no change when the value is equal, so the handler is
                    // invoked directly. That keeps the Up/Down button states in step with the
                    // index.
                    OnPropertyChanged(nameof(GridNumIdx));
                }
                else
                {
                    // Because the counts were already set to this pair under the passive flag, the
                    // handler's count copies change nothing. Its main effect is the button state
                    // and the _data write.
                    GridNumIdx = indexVer;
                }
            }
            Fmp3DSimGeoAdjustGridPanel geoAdjustGridPanel = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
            if (geoAdjustGridPanel is not null)
            {
                // Here the panel is updated explicitly, because the count assignments above were
                // either silenced or raised no change.
                geoAdjustGridPanel.SetGridNum(GridNumHor, GridNumVer, !_isInitial);
            }

            UndoUtils.UnLock();

            // The new values are read only after all cascades have finished, so they show the
            // final state the panel received.
            propertyValue.NewValue.BoolValue = IsSquare;
            recordGridVer.NewValue.IntValue = GridNumHor;
            recordGridHor.NewValue.IntValue = GridNumVer;
            recordGridIdx.NewValue.IntValue = GridNumIdx;
            geoSetGridSizeData.PropertyValues.Add(propertyValue);
            geoSetGridSizeData.PropertyValues.Add(recordGridVer);
            geoSetGridSizeData.PropertyValues.Add(recordGridHor);
            geoSetGridSizeData.PropertyValues.Add(recordGridIdx);
            // The grid snapshots are taken after the panel update, from whatever the panel's
            // GetOldGridData returns at this point.
            geoSetGridSizeData.OldOptGridRectangles = GetOldOptGridRects();
            geoSetGridSizeData.OldRealGridData = GetOldRealGridData();
            UndoUtils.Add(geoSetGridSizeData);
        }
        /// <summary>
        /// 垂直格子数 1/2ボタン押下時アクション
        /// </summary>
        [RelayCommand]
        public void CalculateGridNumHalfV(object parameter)
        {
            var geoSetGridSizeData = new UndoGeoSetGridSize();
            geoSetGridSizeData.OwnerUIParts = this;

            // The record holds the count before halving. Its new value is filled in after the
            // update.
            var propertyValue = CreateUndoPropertyHistory("GridNumVer", GridNumVer, 0);

            UndoUtils.Lock();

            // 下限値
            int limitMin = 1;
            if (IsSquare)
            {
                // In square mode the vertical count does not go below 9, the smallest ver in
                // _squareGrid.
                limitMin = 9;
            }

            // プロパティの更新
            int gridNum = GridNumVer / 2 + GridNumVer % 2;
            // Halving rounds up. For example, 27 becomes 13 + 1 = 14, 1 stays 1, and in square
            // mode 9 becomes 5, which is then raised to 9. The setter runs OnPropertyChanged,
            // which calls SetGridNum and records its own entry against _data while the lock is
            // held.
            GridNumVer = gridNum >= limitMin ? gridNum : limitMin;

            UndoUtils.UnLock();

            // If the count did not change, the entry still records old and new as equal values.
            propertyValue.NewValue.IntValue = GridNumVer;
            geoSetGridSizeData.PropertyValues.Add(propertyValue);

            geoSetGridSizeData.OldOptGridRectangles = GetOldOptGridRects();
            geoSetGridSizeData.OldRealGridData = GetOldRealGridData();

            UndoUtils.Add(geoSetGridSizeData);
        }

        /// <summary>
        /// 垂直格子数 2倍ボタン押下時アクション
        /// </summary>
        [RelayCommand]
        public void CalculateGridNumDoubleV(object parameter)
        {
            var geoSetGridSizeData = new UndoGeoSetGridSize();
            geoSetGridSizeData.OwnerUIParts = this;

            var propertyValue = CreateUndoPropertyHistory("GridNumVer", GridNumVer, 0);

            UndoUtils.Lock();

            // Doubling applies only if the result is 54 or less. For example, 27 becomes 54, while
            // 28 would give 56 and so stays 28. A history entry is still added when nothing
            // changed.
            int gridNum = GridNumVer * 2;
            if (gridNum <= 54)
            {
                GridNumVer = gridNum;
            }

            UndoUtils.UnLock();

            propertyValue.NewValue.IntValue = GridNumVer;
            geoSetGridSizeData.PropertyValues.Add(propertyValue);

            geoSetGridSizeData.OldOptGridRectangles = GetOldOptGridRects();
            geoSetGridSizeData.OldRealGridData = GetOldRealGridData();

            UndoUtils.Add(geoSetGridSizeData);
        }

        /// <summary>
        /// ヨコ格子数 1/2ボタン押下時アクション
        /// </summary>
        [RelayCommand]
        public void CalculateGridNumHalfH(object parameter)
        {
            var geoSetGridSizeData = new UndoGeoSetGridSize();
            geoSetGridSizeData.OwnerUIParts = this;

            var propertyValue = CreateUndoPropertyHistory("GridNumHor", GridNumHor, 0);

            UndoUtils.Lock();

            // 下限値
            int limitMin = 1;
            if (IsSquare)
            {
                // In square mode the horizontal count does not go below 16, the smallest hor in
                // the table.
                limitMin = 16;
            }

            // プロパティの更新
            int gridNum = GridNumHor / 2 + GridNumHor % 2;
            // This rounds up like the vertical case. For example, 33 becomes 17, and in square
            // mode 16 becomes 8, which is raised to 16.
            GridNumHor = gridNum >= limitMin ? gridNum : limitMin;

            UndoUtils.UnLock();

            propertyValue.NewValue.IntValue = GridNumHor;
            geoSetGridSizeData.PropertyValues.Add(propertyValue);

            geoSetGridSizeData.OldOptGridRectangles = GetOldOptGridRects();
            geoSetGridSizeData.OldRealGridData = GetOldRealGridData();

            UndoUtils.Add(geoSetGridSizeData);
        }

        /// <summary>
        /// ヨコ格子数 2倍ボタン押下時アクション
        /// </summary>
        [RelayCommand]
        public void CalculateGridNumDoubleH(object parameter)
        {
            var geoSetGridSizeData = new UndoGeoSetGridSize();
            geoSetGridSizeData.OwnerUIParts = this;

            var propertyValue = CreateUndoPropertyHistory("GridNumHor", GridNumHor, 0);

            UndoUtils.Lock();

            int gridNum = GridNumHor * 2;
            // The horizontal limit is 96, the largest hor in the table. For example, 48 doubles to
            // 96, while 49 stays unchanged.
            if (gridNum <= 96)
            {
                GridNumHor = gridNum;
            }

            UndoUtils.UnLock();

            propertyValue.NewValue.IntValue = GridNumHor;
            geoSetGridSizeData.PropertyValues.Add(propertyValue);

            geoSetGridSizeData.OldOptGridRectangles = GetOldOptGridRects();
            geoSetGridSizeData.OldRealGridData = GetOldRealGridData();

            UndoUtils.Add(geoSetGridSizeData);
        }

        /// <summary>
        /// 格子数比率を正方格子数比率に該当するように変換する
        /// </summary>
        private void CalculateSquareGridNum()
        {
            // This makes the property assignments below skip OnPropertyChanged entirely, so only
            // the final values are used by the caller.
            _isPassiveFlg = true;
            // タテ方向： 垂直格子数の値から正方格子数に変更する
            if (1 <= GridNumVer && GridNumVer <= 13)
            {
                // Each branch maps a range of counts to the nearest value at or around its middle.
                // Counts of 0 or above 54 match no branch and stay unchanged.
                GridNumVer = GRID_NUM_VER_MIN_FULL;
            }
            else if (14 <= GridNumVer && GridNumVer <= 22)
            {
                GridNumVer = 18;
            }
            else if (23 <= GridNumVer && GridNumVer <= 31)
            {
                GridNumVer = 27;
            }
            else if (32 <= GridNumVer && GridNumVer <= 40)
            {
                GridNumVer = 36;
            }
            else if (GRID_NUM_VER_MAX <= GridNumVer && GridNumVer <= 49)
            {
                // GRID_NUM_VER_MAX is 41, so this branch covers 41 to 49 and gives 45.
                GridNumVer = 45;
            }
            else if (50 <= GridNumVer && GridNumVer <= 54)
            {
                GridNumVer = 54;
            }

            // ヨコ方向： 水平格子数の値から格子数に変更する
            if (1 <= GridNumHor && GridNumHor <= 24)
            {
                // 1 to 24 gives 16, and 25 to 40 gives 32. Counts of 0 or above 96 stay unchanged.
                GridNumHor = 16;
            }
            else if (25 <= GridNumHor && GridNumHor <= 40)
            {
                GridNumHor = 32;
            }
            else if (GRID_NUM_VER_MAX <= GridNumHor && GridNumHor <= 54)
            {
                // With GRID_NUM_VER_MAX at 41, this branch covers horizontal counts 41 to 54 and
                // gives 48.
                GridNumHor = 48;
            }
            else if (55 <= GridNumHor && GridNumHor <= 72)
            {
                GridNumHor = 64;
            }
            else if (73 <= GridNumHor && GridNumHor <= 88)
            {
                GridNumHor = 80;
            }
            else if (89 <= GridNumHor && GridNumHor <= 96)
            {
                GridNumHor = 96;
            }
            // The flag is cleared on exit, so the caller must raise it again if it keeps assigning
            // silently.
            _isPassiveFlg = false;
        }

        /// <summary>
        /// ジオメトリ調整値を取得
        /// </summary>
        /// <returns>warpAdjustData</returns>
        private WarpAdjustData GetGeoWarpAdjData()
        {
            // If the object is missing or is neither output type, this detached instance is
            // returned. Writes to _data then reach no stored model.
            WarpAdjustData warpAdjustData = new WarpAdjustData();
            BaseObject baseObject = IIAController.Controller.MasterDataManager.Default.GetObject(_projectId);
            if (baseObject is not null)
            {
                // 出力デバイスの場合
                if (baseObject is FmpOutput)
                {
                    FmpOutput outputDevice = (FmpOutput)baseObject;
                    // The first adjustment entry is created on demand, so ElementAt(0) below
                    // always has an element.
                    if (outputDevice.FmpAdjustInfoList.Count == 0)
                    {
                        FmpAdjustInformation data = new FmpAdjustInformation();
                        outputDevice.FmpAdjustInfoList.Add(data);
                    }
                    // Slot 0 of the warp history is filled with a new history if it is empty
                    // before its data list is read.
                    if (outputDevice.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] is null)
                    {
                        outputDevice.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }

                    bool hasData = false;
                    // 参照を取得後、値を配置する
                    foreach (AdjustData adjData in outputDevice.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (adjData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            // The stored object itself is returned, not a copy. Later writes
                            // through _data update the device directly.
                            warpAdjustData = (WarpAdjustData)adjData;
                            hasData = true;
                            break;
                        }
                    }
                    // データがない場合、新規作成してデータを格納する
                    if (!hasData)
                    {
                        // The fresh instance is appended to the slot, so later calls find it
                        // instead of creating another.
                        warpAdjustData.AdjustDataType = AdjustDataTypes.WarpData;
                        outputDevice.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(warpAdjustData);
                    }
                }
                // プロジェクターの場合
                else if (baseObject is ProjectorObject)
                {
                    ProjectorObject projectorDevice = (ProjectorObject)baseObject;
                    // For projectors, the slot is chosen by GeoSaveInIndex. That is why
                    // refreshSaveIn reloads through this method when the index changes.
                    if (projectorDevice.AdjustInfo.WarpHistoryList[projectorDevice.AdjustInfo.GeoSaveInIndex] is null)
                    {
                        projectorDevice.AdjustInfo.WarpHistoryList[projectorDevice.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                    }

                    bool hasData = false;
                    // 参照を取得後、値を配置する
                    foreach (AdjustData adjData in projectorDevice.AdjustInfo.WarpHistoryList[projectorDevice.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                    {
                        if (adjData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            warpAdjustData = (WarpAdjustData)adjData;
                            hasData = true;
                            break;
                        }
                    }
                    // データがない場合、新規作成してデータを格納する
                    if (!hasData)
                    {
                        warpAdjustData.AdjustDataType = AdjustDataTypes.WarpData;
                        projectorDevice.AdjustInfo.WarpHistoryList[projectorDevice.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(warpAdjustData);
                    }
                }
            }
            return warpAdjustData;
        }

        /// <summary>
        /// 使用可否変更時メッセージ受信アクション
        /// </summary>
        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            //現在操作中のデバイスでない場合、中断
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                // Messages sent for other devices are ignored.
                return;
            }

            // IsEnable changes flow through OnPropertyChanged and toggle the Up/Down visibility
            // when square mode is on.
            IsEnable = msg.TValue;
        }

        /// <summary>
        /// Save In変更時メッセージ受信アクション
        /// </summary>
        private void refreshSaveIn(TransferValueMessage<int> msg)
        {
            //現在操作中のデバイスでない場合、中断
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // 調整ファイルデータの更新
            _data = GetGeoWarpAdjData();
            int geoGridH = _data.GridNumH;
            int geoGridV = _data.GridNumV;

            // These assignments are not marked initial, so each changed axis calls SetGridNum and
            // records history like a user edit.
            GridNumHor = geoGridH;
            GridNumVer = geoGridV;
        }

        /// <summary>
        /// UndoPropertyValueのインスタンス生成
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        /// <param name="oldValue">最初の値</param>
        /// <param name="newVlaue">変更後の値</param>
        /// <returns></returns>
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            // Value types are read by boxing. The type of oldValue selects which typed field pair
            // is filled. newVlaue is unboxed as the same type, so passing an int with a bool would
            // throw InvalidCastException. Any other type leaves both values at their defaults.
            var undoData = new UndoPropertyValue();
            undoData.OwnerUIParts = this;
            undoData.PropertyName = propertyName;
            if (oldValue is int)
            {
                undoData.OldValue.IntValue = (int)oldValue;
                undoData.NewValue.IntValue = (int)newVlaue;
            }
            else if (oldValue is bool)
            {
                undoData.OldValue.BoolValue = (bool)oldValue;
                undoData.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (oldValue is double)
            {
                undoData.OldValue.DoubleValue = (double)oldValue;
                undoData.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (oldValue is string)
            {
                undoData.OldValue.StringValue = oldValue as string;
                undoData.NewValue.StringValue = newVlaue as string;
            }

            return undoData;
        }
        /// <summary>
        /// アンドゥ処理
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // A return of 0 tells the undo dispatcher that this entry belongs to another owner.
            if (message.OwnerUIParts != this)
            {
                return 0;
            }

            // An entry of another history type owned by this instance is not applied, but it still
            // returns 1.
            if (message is UndoGeoSetGridSize)
            {
                UndoGeoSetGridSize? history = message as UndoGeoSetGridSize;
                if (history is not null)
                {
                    // 記録したプロパティを戻す
                    foreach (UndoPropertyValue value in history.PropertyValues)
                    {
                        // Values are replayed in recorded order. For a square switch that order is
                        // IsSquare, GridNumHor, GridNumVer, then GridNumIdx. Setting the index
                        // last re-runs its handler, which copies the table pair again for indices
                        // 0 to 5.
                        if (value.PropertyName == "IsSquare")
                        {
                            // The same record serves both directions. Undo restores OldValue, and
                            // any other history type restores NewValue.
                            if (history.DataType == HistoryType.Undo)
                            {
                                IsSquare = value.OldValue.BoolValue;
                            }
                            else
                            {
                                IsSquare = value.NewValue.BoolValue;
                            }
                        }
                        else if (value.PropertyName == "GridNumHor")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                GridNumHor = value.OldValue.IntValue;
                            }
                            else
                            {
                                GridNumHor = value.NewValue.IntValue;
                            }
                        }
                        else if (value.PropertyName == "GridNumVer")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                GridNumVer = value.OldValue.IntValue;
                            }
                            else
                            {
                                GridNumVer = value.NewValue.IntValue;
                            }
                        }
                        else if (value.PropertyName == "GridNumIdx")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                GridNumIdx = value.OldValue.IntValue;
                            }
                            else
                            {
                                GridNumIdx = value.NewValue.IntValue;
                            }
                        }
                    }

                    // 値を戻づし、画面を更新する
                    if (history.DataType == HistoryType.Undo)
                    {
                        // Only undo restores the panel's rectangles and real-coordinate data from
                        // the snapshot. Redo relies on the property assignments above to refresh
                        // the panel.
                        Fmp3DSimGeoAdjustGridPanel? geoAdjustGridPanel = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
                        if (geoAdjustGridPanel is not null)
                        {
                            geoAdjustGridPanel.RestoreDetailAdjustData(history);
                        }
                        else
                        {
                            try
                            {
                                // The exception is thrown and caught at once, so the missing panel
                                // is only logged with its location and never propagates to the
                                // undo dispatcher.
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("geoAdjustGridPanel is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex, null);
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
            // Any entry owned by this instance reports 1, whether or not it was applied.
            return 1;
        }

        /// <summary>
        /// Undo用の開始時選択部位の保持情報を取得
        /// </summary>
        /// <returns>開始時選択部位の保持情報</returns>
        private List<RectIntersection> GetOldOptGridRects()
        {
            Fmp3DSimGeoAdjustGridPanel? geoAdjustGridPanel = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
            if (geoAdjustGridPanel is not null)
            {
                // GetOldGridData is called separately by each helper, so the rectangles and the
                // real grid data come from two separate calls.
                UndoGeoSetGridSize? undoGeoSetGridSize = geoAdjustGridPanel.GetOldGridData();
                if (undoGeoSetGridSize is not null)
                {
                    return undoGeoSetGridSize.OldOptGridRectangles;
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("undoGeoSetGridSize is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("geoAdjustGridPanel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                }
            }
            // An empty list is returned whenever the panel or its snapshot is missing, so callers
            // never receive null.
            return new List<RectIntersection>();
        }

        /// <summary>
        /// Undo用の開始時実座標制御点の保持情報を取得
        /// </summary>
        /// <returns>開始時実座標制御点の保持情報</returns>
        private RmiaPosition2D[] GetOldRealGridData()
        {
            Fmp3DSimGeoAdjustGridPanel? geoAdjustGridPanel = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
            if (geoAdjustGridPanel is not null)
            {
                UndoGeoSetGridSize? undoGeoSetGridSize = geoAdjustGridPanel.GetOldGridData();
                if (undoGeoSetGridSize is not null)
                {
                    return undoGeoSetGridSize.OldRealGridData;
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("undoGeoSetGridSize is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("geoAdjustGridPanel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                }
            }
            // An empty array is returned on failure, matching the empty-list fallback of
            // GetOldOptGridRects.
            return new RmiaPosition2D[0];
        }

        /// <summary>
        /// 格子数比率構造体
        /// </summary>
        private struct SquareGrid
        {
            /// <summary>
            /// Each table entry is k+1 times 16 by 9 for index k, so every pair has a 16:9 ratio.
            /// </summary>
            public int hor { get; set; }
            public int ver { get; set; }

            public SquareGrid(int h, int v)
            {
                hor = h;
                ver = v;
            }
        }
    }
}
