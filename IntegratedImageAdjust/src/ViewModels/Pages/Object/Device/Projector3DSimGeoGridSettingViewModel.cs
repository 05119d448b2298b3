/*
 * Backs the grid-count panel of a projector's 3D facility geometry adjustment. It holds the
 * horizontal and vertical grid division counts, an optional square-grid mode that snaps the counts
 * to a fixed table of pairs, and the enable and button-state flags the view binds to.
 * ProjectSelectChange must run first for the selected device: it picks the limits and the square
 * table from the projector resolution, loads the stored warp data into _data and seeds the
 * properties while _isInitial blocks saving. Later edits arrive as property changes or through the
 * half, double and square commands, and OnPropertyChanged pushes the counts to the shared
 * Projector3DSimGeoAdjustGridPanel service, writes them into _data and records undo history. The
 * _isPassiveFlg, _isUseSquare, _isInitial and _isSaveInChanging flags decide how much of that
 * handling runs for each change.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

using IIAController.Controller;

using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using LorviZa.Views.Pages.Object.Device;

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    /// <summary>
    /// 投影機 3D施設幾何調整タブ GRIDポジション調整画面
    /// </summary>
    public partial class Projector3DSimGeoGridSettingViewModel : BasePageViewModel
    {
        /// <summary>
        /// 正方形グリッドクラス
        /// </summary>
        private struct SquareGrid
        {
            /// <summary>
            /// H分割数
            /// </summary>
            public int hor { get; set; }

            /// <summary>
            /// V分割数
            /// </summary>
            public int ver { get; set; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="h">横分割数</param>
            /// <param name="v">縦分割数</param>
            public SquareGrid(int h, int v)
            {
                // The pair is stored as given; nothing here checks that the two counts form
                // squares, so the tables built in ProjectSelectChange carry that rule.
                hor = h;
                ver = v;
            }
        }

        /// <summary>
        /// Ordered table of allowed square-mode pairs, smallest first. GridNumIdx indexes it, and
        /// the Up/Down enable logic treats index 0 and Length-1 as its ends. It is rebuilt only
        /// when ProjectSelectChange finds a ProjectorObject, and until then it is null.
        /// </summary>
        private SquareGrid[] _squareGrid;

        /// <summary>
        /// 正方形グリッドOFF/ON
        /// </summary>
        [ObservableProperty]
        private bool _isSquare;

        /// <summary>
        /// V最大値
        /// </summary>
        [ObservableProperty]
        private int _gridNumVerMax = 54;

        /// <summary>
        /// H最大値
        /// </summary>
        [ObservableProperty]
        private int _gridNumHorMax = 96;

        /// <summary>
        /// グリッド数V
        /// </summary>
        [ObservableProperty]
        private int _gridNumVer;

        /// <summary>
        /// グリッド数H
        /// </summary>
        [ObservableProperty]
        private int _gridNumHor;

        /// <summary>
        /// 施設幾何調整OFF/ON
        /// </summary>
        [ObservableProperty]
        private bool _isEnable;

        /// <summary>
        /// 正方形グリッドOFF/ON設定可能フラグ
        /// </summary>
        [ObservableProperty]
        private bool _isSquareEnable = true;

        /// <summary>
        /// UpDownボタン表示 Visible/Hidden
        /// </summary>
        [ObservableProperty]
        private Visibility _upDownBtnVisibility = Visibility.Hidden;

        /// <summary>
        /// UPボタンの有効化フラグ
        /// </summary>
        [ObservableProperty]
        private bool _upBtnEnable;

        /// <summary>
        /// DOWNボタンの有効化フラグ
        /// </summary>
        [ObservableProperty]
        private bool _downBtnEnable;

        /// <summary>
        /// グリッド数の選択肢
        /// </summary>
        [ObservableProperty]
        private int _gridNumIdx = -1;

        /// <summary>
        /// While _isPassiveFlg is true, OnPropertyChanged returns right after the base call.
        /// Pushing to the panel, saving to _data, undo recording and the Up/Down visibility update
        /// are all skipped, so several counts can be set in sequence without each one reacting.
        /// </summary>
        private bool _fullWideScreenFlg;
        private bool _isPassiveFlg;
        /// <summary>
        /// While true, changes to GridNumHor or GridNumVer are not sent to the panel one at a time.
        /// UseSquareGridChange sets it so the panel gets a single SetGridNum call once both counts
        /// are final.
        /// </summary>
        private bool _isUseSquare;
        /// <summary>
        /// Chooses which rounding table CalculateSquareGridNum uses. It is true for 1920×1200 and
        /// 3840×2400, which have the 16:10 table, and false otherwise, which uses the 16:9 table.
        /// </summary>
        private bool _isWuxga;

        /// <summary>
        /// Id of the device whose data this view shows. GetGeoWarpAdjData looks it up, and the
        /// messenger handlers compare it with the current object to ignore messages meant for other
        /// devices.
        /// </summary>
        private string _projectId = "";
        /// <summary>
        /// True only while ProjectSelectChange seeds the properties. During that time
        /// OnPropertyChanged writes nothing to _data and records no undo, and the panel receives
        /// false as the third SetGridNum argument.
        /// </summary>
        private bool _isInitial;

        /// <summary>
        /// 現在設定されている幾何補正のデータを保持する。
        /// </summary>
        WarpAdjustData _data = new WarpAdjustData();

        /// <summary>
        /// 投影機3D施設幾何調整 GRIDポジション調整タブ
        /// </summary>
        public Projector3DSimGeoGridSettingViewModel()
        {
            // Setting IsActive on an ObservableRecipient calls OnActivated, so the messenger
            // registrations exist from construction on.
            IsActive = true;
        }

        /// <summary>
        /// ビューがアクティベートされた時に呼ばれる
        /// </summary>
        protected override void OnActivated()
        {
            // Both handlers use the RefreshFmpGeoEnable and RefreshProjectorGeoSaveIn tokens. They
            // are removed in OnDeactivated with the same message types and tokens, so registration
            // stays balanced across activation cycles.
            base.OnActivated();

            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable, (o, m) =>
            {
                refreshEnable(m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoSaveIn, (o, m) =>
            {
                refreshSaveIn(m);
            });
        }

        /// <summary>
        /// ビューの非アクティベート
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            // メッセージ受け取りを解除する
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoSaveIn);
        }

        /// <summary>
        /// プロパティ変更時の処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call runs first so that bound views are notified even when _isPassiveFlg
            // suppresses the rest of this handler.
            base.OnPropertyChanged(e);
            if (_isPassiveFlg)
            {
                return;
            }

            // 3D施設幾何調整画面
            Projector3DSimGeoAdjustGridPanel geoAdjustGridPanel = App.GetService<Projector3DSimGeoAdjustGridPanel>();

            switch (e.PropertyName)
            {
                case nameof(GridNumHor):
                case nameof(GridNumVer):
                    // A zero count is never pushed to the panel. Zero can appear before data is
                    // loaded or while a field is being edited.
                    if (GridNumHor != 0 && GridNumVer != 0)
                    {
                        if (geoAdjustGridPanel != null)
                        {
                            if (!_isUseSquare)
                            {
                                // The third argument is true for user edits and false while
                                // ProjectSelectChange is seeding values.
                                geoAdjustGridPanel.SetGridNum(GridNumHor, GridNumVer, !_isInitial);
                            }
                        }
                    }

                    break;
                case nameof(GridNumIdx):
                    // Setting GridNumIdx copies its table pair into GridNumHor and GridNumVer,
                    // which raises this handler again for each count. That second pass pushes the
                    // new size to the panel and records undo. An index of -1 or one past the end
                    // copies nothing but still updates the buttons.
                    if (0 <= GridNumIdx && GridNumIdx < _squareGrid.Length)
                    {
                        GridNumHor = _squareGrid[GridNumIdx].hor;
                        GridNumVer = _squareGrid[GridNumIdx].ver;
                    }

                    // The button state follows the table position. For example, with the six-entry
                    // 16:9 table, index 0 allows only Up, index 5 allows only Down, and indexes 1
                    // to 4 allow both.
                    if (GridNumIdx <= 0)
                    {
                        UpBtnEnable = true;
                        DownBtnEnable = false;
                    }
                    else if (GridNumIdx >= (_squareGrid.Length - 1))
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
            }

            // 初回だけ保存しない
            if (!_isInitial)
            {
                // 変更時を確認して、パラメータを保存する
                if ((e.PropertyName == nameof(GridNumHor)) || (e.PropertyName == nameof(GridNumVer)) || (e.PropertyName == nameof(IsSquare)) || (e.PropertyName == nameof(GridNumIdx)))
                {
                    // When refreshSaveIn reloads another save slot, values are still written to
                    // _data below, but no undo entry is created.
                    if (!_isSaveInChanging)
                    {
                        UndoPropertyValue undoPropertyValue = null;

                        if (e.PropertyName == nameof(GridNumHor))
                        {
                            // The old value is the count still stored in _data, because _data is
                            // updated only after this entry is built. So the entry runs from the
                            // previously saved count to the new property value.
                            undoPropertyValue = CreateUndoPropertyHistory(nameof(GridNumHor), _data.GridNumH, GridNumHor);
                        }
                        else if (e.PropertyName == nameof(GridNumVer))
                        {
                            undoPropertyValue = CreateUndoPropertyHistory(nameof(GridNumVer), _data.GridNumV, GridNumVer);
                        }

                        if (undoPropertyValue != null)
                        {
                            // Each entry also captures the panel's current grid rectangles and
                            // real grid positions, so an undo can restore the drawn grid and not
                            // just the counts.
                            UndoUtils.Add(new UndoGeoSetGridSize() { OwnerUIParts = this, PropertyValues = { undoPropertyValue }, OldOptGridRectangles = GetOldOptGridRects(), OldRealGridData = GetOldRealGridData() });
                        }
                    }

                    if (e.PropertyName == nameof(IsSquare))
                    {
                        _data.IsGridSquare = IsSquare;
                    }

                    // Zero counts are never written to _data, which matches the zero check used
                    // when pushing to the panel.
                    if ((GridNumHor != 0) && (e.PropertyName == nameof(GridNumHor)))
                    {
                        _data.GridNumH = GridNumHor;
                    }

                    if ((GridNumVer != 0) && (e.PropertyName == nameof(GridNumVer)))
                    {
                        _data.GridNumV = GridNumVer;
                    }
                }
            }

            // Up/Down buttons are shown only when square mode and geometry adjustment are both on.
            // This is recomputed after every non-passive property change, whatever property
            // changed.
            if (IsSquare)
            {
                if (IsEnable)
                {
                    UpDownBtnVisibility = Visibility.Visible;
                }
                else
                {
                    UpDownBtnVisibility = Visibility.Hidden;
                }
            }
            else
            {
                UpDownBtnVisibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// プロジェクター変更時の処理
        /// </summary>
        public void ProjectSelectChange()
        {
            // プロジェクタで選択中プロジェクターのIDを取得する
            RightFloatingWindowViewModel rigthFloatingWindowVMService = App.GetService<RightFloatingWindowViewModel>();
            // If the floating-window service is missing or reports no device, _projectId and the
            // limits keep their previous values, and the data is reloaded for that earlier id.
            string currentProjectID = string.Empty;
            if (rigthFloatingWindowVMService != null)
            {
                currentProjectID = rigthFloatingWindowVMService.ShowDeviceId;
                if (!string.IsNullOrEmpty(currentProjectID))
                {
                    _projectId = currentProjectID;

                    if (MasterDataManager.Default.GetObject(currentProjectID) is ProjectorObject projector)
                    {
                        // 1920×1200/3840×2400の場合、分割数はV=60を最大とする。
                        var resWidth = projector.ProjectorInfo.ResolutionWidth;
                        var resHeight = projector.ProjectorInfo.ResolutionHeight;
                        // For 1920×1200 and 3840×2400 the vertical maximum is 60 and the square
                        // table uses 8:5 steps. Every other resolution gets maximum 54 and 16:9
                        // steps.
                        if ((resWidth == 1920 && resHeight == 1200) ||
                            (resWidth == 3840 && resHeight == 2400))
                        {
                            GridNumVerMax = 60;
                            _squareGrid = new SquareGrid[]
                            {
                                new SquareGrid(8, 5),
                                new SquareGrid(16, 10),
                                new SquareGrid(24, 15),
                                new SquareGrid(32, 20),
                                new SquareGrid(40, 25),
                                new SquareGrid(48, 30),
                                new SquareGrid(64, 40),
                                new SquareGrid(80, 50),
                                new SquareGrid(96, 60)
                            };
                            _isWuxga = true;
                        }
                        else
                        {
                            GridNumVerMax = 54;
                            _squareGrid = new SquareGrid[]
                            {
                                new SquareGrid(16, 9),
                                new SquareGrid(32, 18),
                                new SquareGrid(48, 27),
                                new SquareGrid(64, 36),
                                new SquareGrid(80, 45),
                                new SquareGrid(96, 54)
                            };
                            _isWuxga = false;
                        }

                        // For 4096×2160, square mode is disabled and the horizontal maximum drops
                        // to 64. Every other resolution allows square mode with a maximum of 96.
                        if (resWidth == 4096 && resHeight == 2160)
                        {
                            IsSquareEnable = false;
                            GridNumHorMax = 64;
                        }
                        else
                        {
                            IsSquareEnable = true;
                            GridNumHorMax = 96;
                        }
                    }
                }
            }

            // Load設定
            _data = GetGeoWarpAdjData();

            // プロジェクターから取得したデータ範囲にHorとVが入るよう補正する
            // 同時に画面表示における初回フラグをTrueにし値の保存をしないようにしている
            _isInitial = true;

            // 施設幾何調整のオン/オフ
            IsEnable = _data.IsGeoEnable == 1;

            // 正方形グリッドOFF/ON設定不可能場合、IsSquareはFalseにする。
            if (!IsSquareEnable)
            {
                // Clearing the stored flag, not just the property, keeps _data from holding square
                // mode for a resolution that cannot use it.
                _data.IsGridSquare = false;
            }

            IsSquare = _data.IsGridSquare;

            GridNumHor = _data.GridNumH;
            GridNumVer = _data.GridNumV;

            // Stored counts are clamped to the limits just chosen. For example, a stored
            // horizontal count of 96 on a 4096×2160 projector becomes 64.
            if (GridNumHor > GridNumHorMax)
            {
                GridNumHor = GridNumHorMax;
            }

            if (GridNumVer > GridNumVerMax)
            {
                GridNumVer = GridNumVerMax;
            }

            // Squareの場合には、グリッド数がデータにあうようにし、他はそのままとする
            if (IsSquare)
            {
                // Snapping runs under _isPassiveFlg inside CalculateSquareGridNum. After it, the
                // index of the matching horizontal count is assigned, and its property-change pass
                // sets both counts from the table and updates the buttons. If no entry matches,
                // GridNumIdx keeps its previous value.
                CalculateSquareGridNum();

                for (int count = 0; count < _squareGrid.Length; count++)
                {
                    if (_squareGrid[count].hor == GridNumHor)
                    {
                        GridNumIdx = count;
                        break;
                    }
                }
            }

            _isInitial = false;
        }

        /// <summary>
        /// 正方形グリッドOFF/ON
        /// </summary>
        /// <param name="parameter"></param>
        [RelayCommand]
        public void UseSquareGridChange(object parameter)
        {
            // A single combined history entry is built for the whole toggle. The new values are
            // passed as placeholders (false or 0) and filled in after the changes are made.
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize();
            undoGeoSetGridSize.OwnerUIParts = this;

            // The previous square state is recorded as the negation of the current IsSquare, and
            // the new state is read back after the change.
            UndoPropertyValue undoIsUseSquareParam = CreateUndoPropertyHistory(nameof(IsSquare), !IsSquare, false);
            UndoPropertyValue undoGridNumHorParam = CreateUndoPropertyHistory(nameof(GridNumHor), GridNumHor, 0);
            UndoPropertyValue undoGridNumVerParam = CreateUndoPropertyHistory(nameof(GridNumVer), GridNumVer, 0);
            UndoPropertyValue undoGridNumIdxParam = CreateUndoPropertyHistory(nameof(GridNumIdx), GridNumIdx, 0);

            // The property changes happen between UndoUtils.Lock and UnLock, and the single
            // combined entry is added only after UnLock.
            UndoUtils.Lock();

            _isPassiveFlg = true;

            _isUseSquare = true;

            int hIndex = 0, vIndex = 0;
            if (IsSquare)
            {
                CalculateSquareGridNum();

                // CalculateSquareGridNum clears _isPassiveFlg when it returns, so the flag is set
                // again to keep the table assignments below from reacting one at a time.
                _isPassiveFlg = true;

                // The loop finds the table positions of the snapped horizontal and vertical counts
                // separately. A count that is not in the table leaves its index at 0.
                for (int count = 0; count < _squareGrid.Length; count++)
                {
                    if (_squareGrid[count].hor == GridNumHor)
                    {
                        hIndex = count;
                    }

                    if (_squareGrid[count].ver == GridNumVer)
                    {
                        vIndex = count;
                    }
                }

                // The larger of the two positions wins, so the square grid is never coarser than
                // either count. For example, with the 16:9 table, 32×36 gives hIndex 1 and vIndex
                // 3, so the result is 64×36.
                hIndex = vIndex > hIndex ? vIndex : hIndex;

                GridNumHor = _squareGrid[hIndex].hor;
                GridNumVer = _squareGrid[hIndex].ver;
                // _data is written directly because the assignments above ran under _isPassiveFlg,
                // which skips the save step in OnPropertyChanged.
                _data.GridNumH = GridNumHor;
                _data.GridNumV = GridNumVer;
            }

            _isPassiveFlg = false;

            _isUseSquare = false;

            // 画面の表示を更新する
            if (IsSquare)
            {
                // This assignment runs with _isPassiveFlg cleared, so the handler copies the pair
                // again and updates the Up/Down buttons. When square mode is off, the counts keep
                // their current values.
                GridNumIdx = hIndex;
            }

            Projector3DSimGeoAdjustGridPanel panel = App.GetService<Projector3DSimGeoAdjustGridPanel>();
            if (panel != null)
            {
                // A single push sends the final size to the panel, whether or not the toggle
                // changed the counts.
                panel.SetGridNum(GridNumHor, GridNumVer, !_isInitial);
            }

            UndoUtils.UnLock();

            undoIsUseSquareParam.NewValue.BoolValue = IsSquare;
            undoGridNumHorParam.NewValue.IntValue = GridNumHor;
            undoGridNumVerParam.NewValue.IntValue = GridNumVer;
            undoGridNumIdxParam.NewValue.IntValue = GridNumIdx;

            undoGeoSetGridSize.PropertyValues.Add(undoIsUseSquareParam);
            undoGeoSetGridSize.PropertyValues.Add(undoGridNumHorParam);
            undoGeoSetGridSize.PropertyValues.Add(undoGridNumVerParam);
            undoGeoSetGridSize.PropertyValues.Add(undoGridNumIdxParam);

            // The grid snapshots are taken after the panel was updated, and they come from the
            // panel's GetOldGridData.
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();

            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// 水平1/2
        /// </summary>
        /// <param name="parameter"></param>
        [RelayCommand]
        public void CalculateGridNumHalfV(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize() { OwnerUIParts = this };
            UndoPropertyValue undoPropertyValue = CreateUndoPropertyHistory(nameof(GridNumVer), GridNumVer, 0);

            UndoUtils.Lock();
            int verMin = 1;
            // Halves GridNumVer, rounding up, with 1 as the lower bound. For example, 9 gives
            // 4+1=5, 1 gives 1, and 0 gives 0 and is then raised to 1.
            int half = (GridNumVer / 2) + (GridNumVer % 2);
            GridNumVer = half >= verMin ? half : verMin;
            UndoUtils.UnLock();

            undoPropertyValue.NewValue.IntValue = GridNumVer;

            undoGeoSetGridSize.PropertyValues.Add(undoPropertyValue);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();
            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// 水平2倍
        /// </summary>
        /// <param name="parameter"></param>
        [RelayCommand]
        public void CalculateGridNumDoubleV(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize() { OwnerUIParts = this };
            UndoPropertyValue undoPropertyValue = CreateUndoPropertyHistory(nameof(GridNumVer), GridNumVer, 0);

            UndoUtils.Lock();
            int temp = GridNumVer * 2;
            // Doubling applies only if the result fits the limit; otherwise the count is left as
            // it is. For example, with a maximum of 60, 30 becomes 60 but 40 stays 40. The history
            // entry is added in either case.
            if (temp <= GridNumVerMax)
            {
                GridNumVer = temp;
            }
            UndoUtils.UnLock();

            undoPropertyValue.NewValue.IntValue = GridNumVer;

            undoGeoSetGridSize.PropertyValues.Add(undoPropertyValue);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();
            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// 垂直1/2
        /// </summary>
        /// <param name="parameter"></param>
        [RelayCommand]
        public void CalculateGridNumHalfH(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize() { OwnerUIParts = this };
            UndoPropertyValue undoPropertyValue = CreateUndoPropertyHistory(nameof(GridNumHor), GridNumHor, 0);

            UndoUtils.Lock();
            int horMin = 1;
            // Same rounding-up half as the vertical version, applied to GridNumHor. For example,
            // 15 gives 7+1=8.
            int half = (GridNumHor / 2) + (GridNumHor % 2);
            GridNumHor = half >= horMin ? half : horMin;
            UndoUtils.UnLock();

            undoPropertyValue.NewValue.IntValue = GridNumHor;

            undoGeoSetGridSize.PropertyValues.Add(undoPropertyValue);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();
            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// 垂直2倍
        /// </summary>
        /// <param name="parameter"></param>
        [RelayCommand]
        public void CalculateGridNumDoubleH(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize() { OwnerUIParts = this };
            UndoPropertyValue undoPropertyValue = CreateUndoPropertyHistory(nameof(GridNumHor), GridNumHor, 0);

            UndoUtils.Lock();
            int temp = GridNumHor * 2;
            // Doubling is checked against GridNumHorMax, which is 64 for 4096×2160 and 96
            // otherwise. For example, 48 becomes 96 on a 96 limit but stays 48 on a 64 limit.
            if (temp <= GridNumHorMax)
            {
                GridNumHor = temp;
            }
            UndoUtils.UnLock();

            undoPropertyValue.NewValue.IntValue = GridNumHor;

            undoGeoSetGridSize.PropertyValues.Add(undoPropertyValue);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();
            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// 正方形になるように適切な値を算出する
        /// </summary>
        private void CalculateSquareGridNum()
        {
            // The passive flag keeps these intermediate assignments from pushing to the panel or
            // saving. It is cleared again at the end, so callers that need more passive
            // assignments must set it again.
            _isPassiveFlg = true;
            if (_isWuxga)
            {
                // The vertical count rounds to the nearest 16:10 step. For example, 33 falls in
                // 28–35 and becomes 30. Values outside 1–60, such as 0, are left unchanged.
                if (1 <= GridNumVer && GridNumVer <= 7)
                {
                    GridNumVer = 5;
                }
                else if (8 <= GridNumVer && GridNumVer <= 12)
                {
                    GridNumVer = 10;
                }
                else if (13 <= GridNumVer && GridNumVer <= 17)
                {
                    GridNumVer = 15;
                }
                else if (18 <= GridNumVer && GridNumVer <= 22)
                {
                    GridNumVer = 20;
                }
                else if (23 <= GridNumVer && GridNumVer <= 27)
                {
                    GridNumVer = 25;
                }
                else if (28 <= GridNumVer && GridNumVer <= 35)
                {
                    GridNumVer = 30;
                }
                else if (36 <= GridNumVer && GridNumVer <= 45)
                {
                    GridNumVer = 40;
                }
                else if (46 <= GridNumVer && GridNumVer <= 55)
                {
                    GridNumVer = 50;
                }
                else if (56 <= GridNumVer && GridNumVer <= 60)
                {
                    GridNumVer = 60;
                }

                // The horizontal count rounds to the 8:5 steps in the same way. For example, 50
                // falls in 45–56 and becomes 48. The horizontal and vertical counts are rounded
                // independently, so they can land on different table entries.
                if (1 <= GridNumHor && GridNumHor <= 12)
                {
                    GridNumHor = 8;
                }
                else if (13 <= GridNumHor && GridNumHor <= 20)
                {
                    GridNumHor = 16;
                }
                else if (21 <= GridNumHor && GridNumHor <= 28)
                {
                    GridNumHor = 24;
                }
                else if (29 <= GridNumHor && GridNumHor <= 36)
                {
                    GridNumHor = 32;
                }
                else if (37 <= GridNumHor && GridNumHor <= 44)
                {
                    GridNumHor = 40;
                }
                else if (45 <= GridNumHor && GridNumHor <= 56)
                {
                    GridNumHor = 48;
                }
                else if (57 <= GridNumHor && GridNumHor <= 72)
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
            }
            else
            {
                // Same rounding with 16:9 steps. For example, a vertical count of 20 becomes 18,
                // and a value outside 1–54 is left unchanged.
                if (1 <= GridNumVer && GridNumVer <= 13)
                {
                    GridNumVer = 9;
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
                else if (41 <= GridNumVer && GridNumVer <= 49)
                {
                    GridNumVer = 45;
                }
                else if (50 <= GridNumVer && GridNumVer <= 54)
                {
                    GridNumVer = 54;
                }

                // For example, a horizontal count of 30 falls in 25–40 and becomes 32. Values
                // above 96 or below 1 are left unchanged.
                if (1 <= GridNumHor && GridNumHor <= 24)
                {
                    GridNumHor = 16;
                }
                else if (25 <= GridNumHor && GridNumHor <= 40)
                {
                    GridNumHor = 32;
                }
                else if (41 <= GridNumHor && GridNumHor <= 54)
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
            }
            _isPassiveFlg = false;
        }

        /// <summary>
        /// Set by refreshSaveIn while it reloads another save slot. OnPropertyChanged then skips
        /// undo recording but still writes to _data.
        /// </summary>
        private bool _isSaveInChanging = false;
        /// <summary>
        /// 対象プロジェクターのジオメトリ補正データを返します。
        /// </summary>
        /// <returns></returns>
        private WarpAdjustData GetGeoWarpAdjData()
        {
            var data = new WarpAdjustData();
            var obj = MasterDataManager.Default.GetObject(_projectId);
            if (obj != null)
            {
                // For an FmpOutput, the first adjust info and history slot 0 are used. Missing
                // entries are created on the spot, so this lookup can add data to the stored
                // object.
                if (obj is FmpOutput)
                {
                    var output = (FmpOutput)obj;
                    if (output.FmpAdjustInfoList.Count == 0)
                    {
                        var fmpAdjustInfo = new FmpAdjustInformation();
                        output.FmpAdjustInfoList.Add(fmpAdjustInfo);
                    }

                    if (output.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        output.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }

                    bool exists = false;
                    // The first entry of type WarpData is used. If none exists, the freshly
                    // created WarpAdjustData is appended to the list and returned.
                    foreach (var d in output.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (d.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            data = (WarpAdjustData)d;
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        data.AdjustDataType = AdjustDataTypes.WarpData;
                        output.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(data);
                    }
                }
                else if (obj is ProjectorObject)
                {
                    var projector = (ProjectorObject)obj;
                    // For a projector, the history slot comes from GeoSaveInIndex, so changing
                    // that index changes which data this view reads and writes.
                    if (projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex] == null)
                    {
                        projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                    }

                    bool exists = false;
                    foreach (var d in projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                    {
                        if (d.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            data = (WarpAdjustData)d;
                            exists = true;
                            break;
                        }
                    }

                    if (!exists)
                    {
                        data.AdjustDataType = AdjustDataTypes.WarpData;
                        projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(data);
                    }
                }
            }

            // If the id is unknown, or the object is neither an FmpOutput nor a ProjectorObject,
            // the result is a new WarpAdjustData that is not attached to any stored object.
            return data;
        }

        /// <summary>
        /// 幾何補正解除有効の受け取り
        /// </summary>
        /// <param name="msg"></param>
        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            // 現在参照中のオブジェクト以外は処理しない
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // Only IsEnable changes here. OnPropertyChanged then recomputes the Up/Down visibility
            // from the new value.
            IsEnable = msg.TValue;
        }

        /// <summary>
        /// 幾何補正保存先ポジション
        /// </summary>
        /// <param name="msg"></param>
        private void refreshSaveIn(TransferValueMessage<int> msg)
        {
            // 現在参照中のオブジェクト以外は処理しない
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            _isSaveInChanging = true;
            // The slot to read is taken from the projector's GeoSaveInIndex inside
            // GetGeoWarpAdjData, and the message payload is not used. The counts and IsSquare
            // assigned next go through OnPropertyChanged, which pushes them to the panel but
            // records no undo.
            _data = GetGeoWarpAdjData();

            var hor = _data.GridNumH;
            var ver = _data.GridNumV;

            GridNumHor = hor;
            GridNumVer = ver;
            IsSquare = _data.IsGridSquare;

            _isSaveInChanging = false;
        }

        #region Undo/Redo
        /// <summary>
        /// アンドゥ用の値を作成する
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="oldValue"></param>
        /// <param name="newVlaue"></param>
        /// <returns></returns>
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            UndoPropertyValue undoHistory = new UndoPropertyValue();
            undoHistory.OwnerUIParts = this;
            undoHistory.PropertyName = propertyName;

            // The type of oldValue decides which field is written. newVlaue is cast to the same
            // type, so both values must have matching types. Any other type leaves both values
            // empty.
            if (oldValue is int)
            {
                undoHistory.OldValue.IntValue = (int)oldValue;
                undoHistory.NewValue.IntValue = (int)newVlaue;
            }
            else if (oldValue is bool)
            {
                undoHistory.OldValue.BoolValue = (bool)oldValue;
                undoHistory.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (oldValue is double)
            {
                undoHistory.OldValue.DoubleValue = (double)oldValue;
                undoHistory.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (oldValue is string)
            {
                undoHistory.OldValue.StringValue = oldValue as string;
                undoHistory.NewValue.StringValue = newVlaue as string;
            }

            return undoHistory;
        }

        /// <summary>
        /// Undo/Redoの再描画で必要な情報である古いOPT補正用のグリッドの情報を返却する
        /// </summary>
        /// <returns></returns>
        private System.Collections.Generic.List<RectIntersection> GetOldOptGridRects()
        {
            // Both snapshot helpers read from the panel's GetOldGridData. If the panel or its data
            // is missing, an InvalidOperationException is raised and caught only so it can be
            // logged with location information, and an empty result is returned.
            Projector3DSimGeoAdjustGridPanel geoAdjustGridPanel = App.GetService<Projector3DSimGeoAdjustGridPanel>();
            if (geoAdjustGridPanel != null)
            {
                var undoGeoSetGridSize = geoAdjustGridPanel.GetOldGridData();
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

            // An empty list, not null, is returned so that the history entry always has a
            // collection.
            return new System.Collections.Generic.List<RectIntersection>();
        }

        /// <summary>
        /// Undo/Redoの再描画で必要な情報である古いポジション調整用のグリッドの情報を返却する
        /// </summary>
        /// <returns></returns>
        private RmiaPosition2D[] GetOldRealGridData()
        {
            Projector3DSimGeoAdjustGridPanel geoAdjustGridPanel = App.GetService<Projector3DSimGeoAdjustGridPanel>();
            if (geoAdjustGridPanel != null)
            {
                var undoGeoSetGridSize = geoAdjustGridPanel.GetOldGridData();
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

            // Like the rectangle helper, it returns an empty array instead of null when no
            // snapshot is available.
            return new RmiaPosition2D[] { };
        }

        /// <summary>
        /// アンドゥ／リドゥ実行時のコールバック
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Every view model sees the callback, and histories owned by other objects are
            // answered with 0.
            if (message.OwnerUIParts != this)
            {
                return 0;
            }

            if (message is UndoGeoSetGridSize)
            {
                UndoGeoSetGridSize history = message as UndoGeoSetGridSize;

                try
                {
                    DebugInfo.GetLocation();
                    if (history == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                    return 0;
                }

                // Values are applied in the order they were recorded, using the old value for undo
                // and the new value for redo. The assignments go through OnPropertyChanged, so the
                // counts reach the panel by that path. For a square toggle, the recorded
                // GridNumIdx comes last and sets the button state.
                foreach (UndoPropertyValue value in history.PropertyValues)
                {
                    if (value.PropertyName == nameof(IsSquare))
                    {
                        if (history.DataType == HistoryType.Undo)
                        {
                            IsSquare = value.OldValue.BoolValue;
                        }
                        else
                        {
                            IsSquare = value.NewValue.BoolValue;
                        }
                    }
                    else if (value.PropertyName == nameof(GridNumHor))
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
                    else if (value.PropertyName == nameof(GridNumVer))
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
                    else if (value.PropertyName == nameof(GridNumIdx))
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

                // Only undo also restores the panel's detailed grid data from the snapshots in the
                // entry. Redo depends only on the property assignments above.
                if (history.DataType == HistoryType.Undo)
                {
                    // 幾何補正グリッド表示
                    Projector3DSimGeoAdjustGridPanel geoAdjustGridPanel = App.GetService<Projector3DSimGeoAdjustGridPanel>();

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
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
            }

            // A return of 1 means this view handled the message, which also covers histories it
            // owns that are not grid-size entries.
            return 1;
        }
        #endregion Undo/Redo
    }
}
