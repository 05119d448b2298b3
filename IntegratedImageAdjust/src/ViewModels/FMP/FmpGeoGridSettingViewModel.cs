/*
 * Backs the grid-count settings of the geometry adjustment screen. It keeps horizontal and
 * vertical grid counts, a square-grid mode built on six 16:9 presets, and an enable flag in step
 * with the device's warp data, the grid panel and the undo history. Every property change passes
 * through OnPropertyChanged. That method pushes counts to GeoAdjustGridPanel.SetGridNum, records
 * per-property undo entries and copies values into _data, unless _isPassiveFlg, _isUseSquare or
 * _isInitial holds it back. Until ProjectSelectChange runs, _data is a standalone object attached
 * to no device. The command methods wrap their own writes in one combined undo entry, and
 * OnUndoCallback plays such entries back through the same properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace LorviZa.ViewModels.FMP
{
    /// <summary>
    /// Geo調整画面　グリッド設定用の ViewModel　クラスです。
    /// </summary>
    public partial class FmpGeoGridSettingViewModel : BasePageViewModel
    {
        #region variable
        /// <summary>
        /// GRID_NUM_VER_MAX (41) serves in CalculateSquareGridNum as the lower bound of both the
        /// 41–49 vertical range and the 41–54 horizontal range.
        /// </summary>
        private const int GRID_NUM_VER_MAX = 41;
        private const int GRID_NUM_VER_MED = 21;
        private const int GRID_NUM_VER_MIN = 11;
        private const int GRID_NUM_VER_MAX_FULL = 37;
        private const int GRID_NUM_VER_MED_FULL = 19;
        private const int GRID_NUM_VER_MIN_FULL = 10;
        private const int GRID_NUM_HOR_MAX = 65;
        private const int GRID_NUM_HOR_MED = 33;
        private const int GRID_NUM_HOR_MIN = 17;

        /// <summary>
        /// True while square-grid mode is on. In that mode, counts are snapped to the _squareGrid
        /// presets and the up/down step buttons may be shown.
        /// </summary>
        [ObservableProperty]
        private bool _isSquare;

        /// <summary>
        /// Vertical grid count. The doubling command refuses values above 54, and halving never
        /// goes below 1, or below 9 in square mode.
        /// </summary>
        [ObservableProperty]
        private int _gridNumVer;

        /// <summary>
        /// Horizontal grid count. Doubling stops at 96, and halving never goes below 1, or below 16
        /// in square mode.
        /// </summary>
        [ObservableProperty]
        private int _gridNumHor;

        /// <summary>
        /// Starts at 54, the same ceiling that CalculateGridNumDoubleV applies and the vertical
        /// count of the largest preset.
        /// </summary>
        [ObservableProperty]
        private int _gridNumVerMax = 54;

        /// <summary>
        /// Loaded from _data.IsGeoEnable == 1 and later driven by RefreshFmpGeoEnable messages.
        /// Together with IsSquare, it decides UpDownBtnVisibility.
        /// </summary>
        [ObservableProperty]
        private bool _isEnable;

        [ObservableProperty]
        private Visibility _upDownBtnVisibility = Visibility.Hidden;

        /// <summary>
        /// Step-button states are recomputed in the GridNumIdx branch of OnPropertyChanged from the
        /// index's position among the six presets.
        /// </summary>
        [ObservableProperty]
        private bool _upBtnEnable;

        [ObservableProperty]
        private bool _downBtnEnable;

        /// <summary>
        /// Index into _squareGrid. It starts at -1, outside the preset range, and values outside
        /// 0–5 change no counts.
        /// </summary>
        [ObservableProperty]
        private int _gridNumIdx = -1;

        private bool _fullWideScreenFlg;

        /// <summary>
        /// While true, OnPropertyChanged returns right after the base call, so property writes
        /// reach neither the panel, the undo history, _data nor the button visibility.
        /// </summary>
        private bool _isPassiveFlg;

        /// <summary>
        /// While true, grid-count changes skip the SetGridNum call, so UseSquareGridChange can
        /// adjust both counts first and then send them to the panel once.
        /// </summary>
        private bool _isUseSquare;
        /// <summary>
        /// Set for the duration of ProjectSelectChange loading. It stops undo recording and _data
        /// writes, and makes SetGridNum receive false as its third argument.
        /// </summary>
        private bool _isInitial;

        /// <summary>
        /// Device id of the project last loaded. refreshEnable ignores enable messages unless this
        /// id is the current object, and the id is left unchanged when the lookup yields an empty
        /// one.
        /// </summary>
        private string _projectId = "";
        /// <summary>
        /// Six square presets, each k·(16, 9) for k = 1 to 6. GridNumIdx picks one, and the
        /// square-mode code matches counts against these hor and ver values.
        /// </summary>
        private SquareGrid[] _squareGrid = new SquareGrid[]
        {
            new SquareGrid(16, 9),
            new SquareGrid(32, 18),
            new SquareGrid(48, 27),
            new SquareGrid(64, 36),
            new SquareGrid(80, 45),
            new SquareGrid(96, 54)
        };
        /// <summary>
        /// Warp settings written back on each recorded change. ProjectSelectChange replaces this
        /// with the entry held in the device's history list, so writes here change that device's
        /// data.
        /// </summary>
        private Model.WarpAdjustData _data = new Model.WarpAdjustData();
        #endregion variable

        #region constructor
        /// <summary>
        /// 画面表示純に ViewModel が初期化される
        /// </summary>
        public FmpGeoGridSettingViewModel()
        {
            IsActive = true;
            GridNumVerMax = 54;
        }
        #endregion constructor

        #region method
        /// <summary>
        /// 画面表示の開始
        /// 画像調整など他の画面から戻ってきたときにも呼ばれる
        /// </summary>
        protected override void OnActivated()
        {
            // The handler lets other parts of the application switch IsEnable while this page is
            // active. OnDeactivated removes it with the same token, so a page that has been
            // navigated away from receives no updates.
            base.OnActivated();
            // 他の場所から有効の制御を行う
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(
                this, MessageToken.RefreshFmpGeoEnable, (o, m) => { refreshEnable(m); });
        }

        /// <summary>
        /// 画面表示の終了
        /// 画像調整など他の画面に遷移したときにも呼ばれる
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // 他の場所から有効の制御を行う
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable);
        }

        /// <summary>
        /// プロパティの変更 共通処理
        /// </summary>
        /// <param name="e">プロパティ変更情報</param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call comes first so bindings see the change even when the rest of this
            // handler is suppressed by _isPassiveFlg.
            base.OnPropertyChanged(e);

            if (_isPassiveFlg)
            {
                return;
            }

            // The panel is resolved from the application's services on every change and may be
            // null, in which case counts still reach _data but are not drawn.
            GeoAdjustGridPanel? geoAdjustGridPanel = IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();

            switch (e.PropertyName)
            {
            case nameof(GridNumHor):
            case nameof(GridNumVer):
                // Counts below 1, a missing panel, or a square-mode recalculation in progress skip
                // the redraw. The third argument is false while a project is being loaded.
                if (GridNumHor >= 1 && GridNumVer >= 1 && geoAdjustGridPanel != null && !_isUseSquare)
                {
                    geoAdjustGridPanel.SetGridNum(GridNumHor, GridNumVer, !_isInitial);
                }
                break;
            case nameof(GridNumIdx):
                // Selecting a preset assigns both counts, which re-enters this method once per
                // changed count; outside loading, each re-entry triggers SetGridNum and its own
                // undo entry. Example: going from index 1 to 2 sets GridNumHor 32→48 (drawn as
                // 48×18), then GridNumVer 18→27 (drawn as 48×27).
                if (GridNumIdx >= 0 && GridNumIdx < 6)
                {
                    GridNumHor = _squareGrid[GridNumIdx].hor;
                    GridNumVer = _squareGrid[GridNumIdx].ver;
                }
                // An index of 0 or less enables only Up, 5 or more enables only Down, and anything
                // between enables both. The starting value -1 therefore behaves like the first
                // preset for the buttons.
                if (GridNumIdx <= 0)
                {
                    UpBtnEnable = true;
                    DownBtnEnable = false;
                }
                else if (GridNumIdx >= 5)
                {
                    UpBtnEnable = false;
                    DownBtnEnable = true;
                }
                else
                {
                    UpBtnEnable = true;
                    DownBtnEnable = true;
                }
                break;
            default:
                break;
            }

            // Changes made while a project loads are neither recorded nor written back, since they
            // come from _data itself.
            if (_isInitial != true)
            {
                if (
                    e.PropertyName == nameof(GridNumHor) ||
                    e.PropertyName == nameof(GridNumVer) ||
                    e.PropertyName == nameof(IsSquare) ||
                    e.PropertyName == nameof(GridNumIdx)
                   )
                {
                    UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize();
                    UndoPropertyValue? hisOldData = null;
                    // The old value is taken from _data, which still holds the previous committed
                    // count because it is updated only further below. For example, GridNumHor
                    // going 32→48 records old 32 and new 48.
                    if (e.PropertyName == nameof(GridNumHor))
                    {
                        hisOldData = CreateUndoPropertyHistory(
                            nameof(GridNumHor),
                            _data.GridNumH,
                            GridNumHor
                        );
                    }
                    else if (e.PropertyName == nameof(GridNumVer))
                    {
                        hisOldData = CreateUndoPropertyHistory(
                            nameof(GridNumVer),
                            _data.GridNumV,
                            GridNumVer
                        );
                    }

                    // IsSquare and GridNumIdx changes produce no entry here; UseSquareGridChange
                    // records them in its combined entry instead.
                    if (hisOldData != null)
                    {
                        undoGeoSetGridSize.OwnerUIParts = this;
                        undoGeoSetGridSize.PropertyValues.Add(hisOldData);
                        undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
                        undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();
                        UndoUtils.Add(undoGeoSetGridSize);
                    }
                    
                    _data.IsGridSquare = IsSquare;
                    // A zero count is not written, so _data keeps its last nonzero value.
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

            // The up/down buttons are visible only when square mode and the enable flag are both
            // on. This runs on every non-passive change, including the one this assignment raises,
            // which then sets the same value and raises nothing further.
            if (IsSquare)
            {
                if ( IsEnable )
                    UpDownBtnVisibility = Visibility.Visible;
                else
                    UpDownBtnVisibility = Visibility.Hidden;
            }
            else
            {
                UpDownBtnVisibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 調整するプロジェクトが変更された際の処理
        /// </summary>
        public void ProjectSelectChange()
        {
            // The device id comes from the right floating window. If that view model is missing,
            // the lookup below runs with an empty id.
            RightFloatingWindowViewModel? rightFloatingWindowViewModel = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string deviceId = string.Empty;
            if (rightFloatingWindowViewModel != null)
            {
                deviceId = rightFloatingWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(deviceId))
                {
                    _projectId = deviceId;
                } 
            }

            // プロジェクト情報を設定
            Model.FmpOutput? noNullObj = MasterDataManager.Default.GetObject(deviceId) as Model.FmpOutput;

            // When no FmpOutput is found, _data keeps its previous object and the properties are
            // reloaded from it.
            if (noNullObj != null)
            {
                // Ensures the first adjust info and the first warp history slot exist, creating
                // them on demand, before the search below indexes element 0.
                if (noNullObj.FmpAdjustInfoList.Count == 0)
                {
                    Model.FmpAdjustInformation fmpAdjustInformation = new Model.FmpAdjustInformation();
                    noNullObj.FmpAdjustInfoList.Add(fmpAdjustInformation);
                }

                if (noNullObj.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                {
                    noNullObj.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new Model.AdjustHistory();
                }

                bool flag = false;
                // The first WarpData entry in the list is adopted by reference; later entries of
                // that type are not looked at.
                foreach (Model.AdjustData item in noNullObj.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                {
                    if (item.AdjustDataType == Model.AdjustDataTypes.WarpData)
                    {
                        _data = (Model.WarpAdjustData)item;
                        flag = true;
                        break;
                    }
                }

                // When no Warp entry exists, a new _data object is tagged as Warp and
                // attached. From then on, edits to _data reach the device data through that shared
                // reference.
                if (flag == false)
                {
                    _data = new Model.WarpAdjustData();
                    _data.AdjustDataType = Model.AdjustDataTypes.WarpData;
                    noNullObj.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(_data);
                }
            }
            
            // Loading runs with _isInitial set, so the assignments below redraw the panel without
            // recording undo entries or writing back to _data.
            _isInitial = true;
            IsEnable = (_data.IsGeoEnable == 1);
            IsSquare = _data.IsGridSquare;
            GridNumHor = _data.GridNumH;
            GridNumVer = _data.GridNumV;

            // マウスホイールの"Idx"初期値算出
            if (IsSquare == true)
            {
                // Only the horizontal count is matched. When it equals a preset, setting
                // GridNumIdx reapplies that preset, so a stored 48×30 becomes 48×27. If GridNumIdx
                // already held that index, no change is raised and the button states are not
                // refreshed; with no match, GridNumIdx keeps its prior value.
                for (int i = 0; i < 6; i ++)
                {
                    if (_squareGrid[i].hor == GridNumHor)
                    {
                        GridNumIdx = i;
                        break;
                    }
                }
            }
            // Cleared last so that every later change is recorded again.
            _isInitial = false;
        }

        #region Command method
        /// <summary>
        /// グリッド正方形のチェックボックスのチェック状態が変化した際の処理
        /// パターン表示中の場合、SetGridNumメソッドによるパターン表示は実行されない
        /// </summary>
        /// <param name="parameter"></param>
        [RelayCommand]
        public void UseSquareGridChange(object parameter)
        {
            // The history records capture the current values now. IsSquare has already been
            // toggled by the checkbox, so its old value is the inverse. The 0 and false arguments
            // are placeholders, replaced after the update below.
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize();
            undoGeoSetGridSize.OwnerUIParts = this;
            UndoPropertyValue IsSquareHis =
                CreateUndoPropertyHistory(nameof(IsSquare), !IsSquare, false);
            UndoPropertyValue gridNumHorHis =
                CreateUndoPropertyHistory(nameof(GridNumHor), GridNumHor, 0);
            UndoPropertyValue gridNumVerHis =
                CreateUndoPropertyHistory(nameof(GridNumVer), GridNumVer, 0);
            UndoPropertyValue gridNumIdxHis =
                CreateUndoPropertyHistory(nameof(GridNumIdx), GridNumIdx, 0);

            // The counts are changed between Lock and UnLock, and the combined entry is added only
            // after UnLock.
            UndoUtils.Lock();

            // 本関数で更新した、Vが設定される場合
            _isPassiveFlg = true;
            // SetGridNumメソッドによるパターン表示は実行しない
            _isUseSquare = true;

            int idx1 = 0;  // IsSquare = true で更新したHor(横分割数)の "["Grid横ML”]"配列のインデックス
            int idx2 = 0;  // IsSquare = true で更新したVer(縦分割数)の "["Grid横ML”]"配列のインデックス

            // ”格子点は正方形”の場合
            if (IsSquare)
            {
                // 現在の横分割数 及び 縦分割数 を配列に基づく値に変更
                CalculateSquareGridNum();
                // CalculateSquareGridNum clears _isPassiveFlg on exit, so it is set again before
                // the preset assignment below.
                _isPassiveFlg = true;  // 本関数で更新した、Verが設定される場合

                // 縦横分割数から、マウスホイールの"Idx"を算出し設定
                for (int i = 0; i < 6; i++)
                {
                    // Both checks scan all six presets, and a count the snap did not land on
                    // leaves its index at 0. Example: hor 30 and ver 40 snap to 32 and 36, giving
                    // idx1 = 1 and idx2 = 3.
                    if (_squareGrid[i].hor == GridNumHor)
                    {
                        idx1 = i;
                    }
                    if (_squareGrid[i].ver == GridNumVer)
                    {
                        idx2 = i;
                    }
                }
                // The larger index wins so neither axis shrinks. In the example above, preset 3
                // makes the grid 64×36; if neither count matched, preset 0 gives 16×9.
                idx1 = idx2 > idx1 ? idx2 : idx1;

                GridNumHor = _squareGrid[idx1].hor;
                GridNumVer = _squareGrid[idx1].ver;
            }
            
            // Both flags are cleared before GridNumIdx is set, so its handler is not suppressed.
            _isPassiveFlg = false;
            _isUseSquare = false;

            // GridNumIdx is set after the passive flag is cleared, so its handler stores the
            // preset counts into _data and updates the step buttons. An unchanged index raises no
            // change, so the handler is then run directly.
            if (IsSquare)
            {
                if (GridNumIdx == idx1)
                    OnPropertyChanged(nameof(GridNumIdx));
                else
                    GridNumIdx = idx1;
            }


            // プロパティの変更が実施されなかったため、SetGridNumを直接実行する
            GeoAdjustGridPanel? geoAdjustGridPanel = IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();
            if (geoAdjustGridPanel != null)
            {
                geoAdjustGridPanel.SetGridNum(GridNumHor, GridNumVer, !_isInitial);
            }
            UndoUtils.UnLock();

            // New values are filled in after the update so the entry holds the final state,
            // including the preset index.
            IsSquareHis.NewValue.BoolValue = IsSquare;
            gridNumHorHis.NewValue.IntValue = GridNumHor;
            gridNumVerHis.NewValue.IntValue = GridNumVer;
            gridNumIdxHis.NewValue.IntValue = GridNumIdx;

            undoGeoSetGridSize.PropertyValues.Add(IsSquareHis);
            undoGeoSetGridSize.PropertyValues.Add(gridNumHorHis);
            undoGeoSetGridSize.PropertyValues.Add(gridNumVerHis);
            undoGeoSetGridSize.PropertyValues.Add(gridNumIdxHis);
            // The prior grid geometry is read from the panel after SetGridNum has already run.
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();
            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// グリッド表示数の 縦（垂直方向）1/2 ボタンがクリックされた際の処理
        /// </summary>
        /// <param name="parameter"></param>
        [RelayCommand]
        public void CalculateGridNumHalfV(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize();
            undoGeoSetGridSize.OwnerUIParts = this;
            UndoPropertyValue gridNumVerHis =
                CreateUndoPropertyHistory(nameof(GridNumVer), GridNumVer, 0);

            UndoUtils.Lock();

            // Square mode keeps at least 9 rows, the smallest preset's vertical count.
            int min = 1;
            if (IsSquare == true)
            {
                min = 9;
            }

            // Halving rounds up: 27 gives 13 + 1 = 14, and in square mode 9 gives 5, clamped to 9.
            // The result need not be a preset value, and an entry is added even when the count is
            // unchanged.
            int num = GridNumVer / 2 + GridNumVer % 2;
            GridNumVer = (num >= min) ? num : min;
            UndoUtils.UnLock();

            gridNumVerHis.NewValue.IntValue = GridNumVer;
            undoGeoSetGridSize.PropertyValues.Add(gridNumVerHis);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();
            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// グリッド表示数の 縦（垂直方向）2倍 ボタンがクリックされた際の処理
        /// </summary>
        /// <param name="parameter"></param>
        [RelayCommand]
        public void CalculateGridNumDoubleV(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize();
            undoGeoSetGridSize.OwnerUIParts = this;
            UndoPropertyValue gridNumVerHis =
                CreateUndoPropertyHistory(nameof(GridNumVer), GridNumVer, 0);

            UndoUtils.Lock();

            int num = GridNumVer * 2;
            // Values above 54 leave the count unchanged. For example, 36 would give 72, so it
            // stays 36 and the entry records 36 as both old and new.
            if (num <= 54)
            {
                GridNumVer = num;
            }
            UndoUtils.UnLock();

            gridNumVerHis.NewValue.IntValue = GridNumVer;
            undoGeoSetGridSize.PropertyValues.Add(gridNumVerHis);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();
            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// グリッド表示数の 横（水平方向）1/2 ボタンがクリックされた際の処理
        /// </summary>
        /// <param name="parameter"></param>
        [RelayCommand]
        public void CalculateGridNumHalfH(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize();
            undoGeoSetGridSize.OwnerUIParts = this;
            UndoPropertyValue gridNumHorHis =
                CreateUndoPropertyHistory(nameof(GridNumHor), GridNumHor, 0);

            UndoUtils.Lock();

            int min = 1;
            if (IsSquare == true)
            {
                // Square mode keeps at least 16 columns, the smallest preset's horizontal count.
                min = 16;
            }

            // Rounds up like the vertical halving: 17 gives 8 + 1 = 9, and 96 gives 48.
            int num = GridNumHor / 2 + GridNumHor % 2;
            GridNumHor = (num >= min) ? num : min;
            UndoUtils.UnLock();

            gridNumHorHis.NewValue.IntValue = GridNumHor;
            undoGeoSetGridSize.PropertyValues.Add(gridNumHorHis);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();
            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// グリッド表示数の 横（水平方向）2倍 ボタンがクリックされた際の処理
        /// </summary>
        /// <param name="parameter"></param>
        [RelayCommand]
        public void CalculateGridNumDoubleH(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize();
            undoGeoSetGridSize.OwnerUIParts = this;
            UndoPropertyValue gridNumHorHis =
                CreateUndoPropertyHistory(nameof(GridNumHor), GridNumHor, 0);

            UndoUtils.Lock();

            int num = GridNumHor * 2;
            // Doubling is refused above 96. For example, 64 would give 128, so the count stays 64.
            if (num <= 96)
            {
                GridNumHor = num;
            }
            UndoUtils.UnLock();

            gridNumHorHis.NewValue.IntValue = GridNumHor;
            undoGeoSetGridSize.PropertyValues.Add(gridNumHorHis);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();
            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// Snaps each count to a representative value by range, writing with _isPassiveFlg set so
        /// no redraw or history happens per step. Counts outside the listed ranges (0, negative,
        /// vertical above 54, horizontal above 96) are left as they are. It clears _isPassiveFlg on
        /// return, whatever its earlier state.
        /// </summary>
        private void CalculateSquareGridNum()
        {
            _isPassiveFlg = true;

            // The vertical ranges map 1–13 to 10, 14–22 to 18, 23–31 to 27, 32–40 to 36, 41–49 to
            // 45 and 50–54 to 54. The value 10 matches no preset ver, so the index search in
            // UseSquareGridChange then falls back on the horizontal match.
            if (1 <= GridNumVer && GridNumVer <= 13)
            {
                GridNumVer = 10;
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
                GridNumVer = 45;
            }
            else if (50 <= GridNumVer && GridNumVer <= 54)
            {
                GridNumVer = 54;
            }

            // The horizontal ranges map 1–24 to 16, 25–40 to 32, 41–54 to 48, 55–72 to 64, 73–88
            // to 80 and 89–96 to 96, each a preset hor value.
            if (1 <= GridNumHor && GridNumHor <= 24)
            {
                GridNumHor = 16;
            }
            else if (25 <= GridNumHor && GridNumHor <= 40)
            {
                GridNumHor = 32;
            }
            else if (GRID_NUM_VER_MAX <= GridNumHor && GridNumHor <= 54)
            {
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
            _isPassiveFlg = false;
        }

        #endregion Command method

        /// <summary>
        ///　有効パラメータの有無を更新する
        /// </summary>
        /// <param name="msg"></param>
        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            // A message is applied only when the loaded device id is the current object; otherwise
            // IsEnable stays as it is.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            IsEnable = msg.TValue;
        }	

        /// <summary>
        /// 変更前のグリッド矩形座標取得処理
        /// </summary>
        /// <returns>変更前のグリッド補正座標</returns>
        private List<RectIntersection> GetOldOptGridRects()
        {
            // Takes the rectangles from the panel's saved old-grid snapshot. A missing panel or
            // snapshot is logged through a thrown and caught InvalidOperationException, and an
            // empty list is returned instead.
            GeoAdjustGridPanel? geoAdjustGridPanel = IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();

            if (geoAdjustGridPanel != null)
            {
                UndoGeoSetGridSize? undoGeoSetGridSize = geoAdjustGridPanel.GetOldGridData();

                if (undoGeoSetGridSize != null)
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
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                    }
                    return new List<RectIntersection>();
                }
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("geoAdjustGridPanel is null"));
                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                }
                return new List<RectIntersection>();
            }
        }

        /// <summary>
        /// 変更前のグリッド座標取得処理
        /// </summary>
        /// <returns>変更前のグリッド座標</returns>
        private RmiaPosition2D[] GetOldRealGridData()
        {
            // Uses the same lookup as GetOldOptGridRects, returning the snapshot's grid positions,
            // or an empty array when the panel or snapshot is missing.
            GeoAdjustGridPanel? geoAdjustGridPanel = IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();

            if (geoAdjustGridPanel != null)
            {
                UndoGeoSetGridSize? undoGeoSetGridSize = geoAdjustGridPanel.GetOldGridData();

                if (undoGeoSetGridSize != null)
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
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                    }
                    return new RmiaPosition2D[0];
                }
            }
            else
            {
                try
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("geoAdjustGridPanel is null"));
                }
                catch (InvalidOperationException e)
                {
                    LogUtils.Error(e);
                }
                return new RmiaPosition2D[0];
            }
        }

        /// <summary>
        /// Builds one property history record. The branch is chosen by the runtime type of
        /// oldValue, and newValue is unboxed to that same type, so both must match: an int paired
        /// with a bool throws InvalidCastException. Values of other types leave both slots unset.
        /// </summary>
        private UndoPropertyValue CreateUndoPropertyHistory(
           string propertyName, object oldValue, object newVlaue)
        {
            UndoPropertyValue _undoPropertyValue =
                new UndoPropertyValue();
            _undoPropertyValue.OwnerUIParts = this;
            _undoPropertyValue.PropertyName = propertyName;

            if (oldValue is int)
            {
                _undoPropertyValue.OldValue.IntValue = (int)oldValue;
                _undoPropertyValue.NewValue.IntValue = (int)newVlaue;
            }
            else if (oldValue is bool)
            {
                _undoPropertyValue.OldValue.BoolValue = (bool)oldValue;
                _undoPropertyValue.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (oldValue is double)
            {
                _undoPropertyValue.OldValue.DoubleValue = (double)oldValue;
                _undoPropertyValue.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (oldValue is string)
            {
                _undoPropertyValue.OldValue.StringValue = oldValue as string;
                _undoPropertyValue.NewValue.StringValue = newVlaue as string;
            }

            return _undoPropertyValue;
        }

        /// <summary>
        /// Applies a grid-size history entry owned by this instance; entries from other owners
        /// return 0. Undo restores each old value and any other history type applies the new value,
        /// in the order the values were recorded.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            if (message.OwnerUIParts != this)
            {
                return 0;
            }
            if (message is UndoGeoSetGridSize)
            {
                UndoGeoSetGridSize? history = message as UndoGeoSetGridSize;
                if (history != null)
                {
                    // Each assignment goes through OnPropertyChanged, so for a square-mode entry,
                    // GridNumIdx, stored last, reapplies its preset after the counts when it lies
                    // in range.
                    foreach (var item in history.PropertyValues)
                    {
                        if (item.PropertyName == nameof(IsSquare))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                IsSquare = item.OldValue.BoolValue;
                            }
                            else
                            {
                                IsSquare = item.NewValue.BoolValue;
                            }
                        }
                        else if (item.PropertyName == nameof(GridNumHor))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                GridNumHor = item.OldValue.IntValue;
                            }
                            else
                            {
                                GridNumHor = item.NewValue.IntValue;
                            }
                        }
                        else if (item.PropertyName == nameof(GridNumVer))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                GridNumVer = item.OldValue.IntValue;
                            }
                            else
                            {
                                GridNumVer = item.NewValue.IntValue;
                            }
                        }
                        else if (item.PropertyName == nameof(GridNumIdx))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                GridNumIdx = item.OldValue.IntValue;
                            }
                            else
                            {
                                GridNumIdx = item.NewValue.IntValue;
                            }
                        }
                    }

                    // Only undo asks the panel to restore the saved grid detail; redo relies on
                    // the property assignments alone.
                    if (history.DataType == HistoryType.Undo)
                    {
                        var geoAdjustGridPanel = IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();
                        if (geoAdjustGridPanel != null)
                        {
                            geoAdjustGridPanel.RestoreDetailAdjustData(history);
                        }
                        else
                        {
                            try
                            {
                                DebugInfo.GetLocation();
                                throw new InvalidOperationException(DebugInfo.FormatMessage("geoAdjustGridPanel is null"));
                            }
                            catch (InvalidOperationException e)
                            {
                                LogUtils.Error(e);
                                return 0;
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
                    catch (InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                        return 0;
                    }
                }
            }
            // 1 is returned for an owned entry that did not fail, including history types other
            // than UndoGeoSetGridSize.
            return 1;
        }
        #endregion method

        /// <summary>
        /// Pairs a preset's horizontal and vertical grid counts.
        /// </summary>
        private struct SquareGrid
        {
            public int hor { get; set; }
            public int ver { get; set; }

            public SquareGrid(int h, int v)
            {
                this.hor = h;
                this.ver = v;
            }
        }
    }
}
