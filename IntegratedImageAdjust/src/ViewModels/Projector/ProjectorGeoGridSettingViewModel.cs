/*
 * Holds the horizontal and vertical grid counts for a projector's geometry adjustment, plus a
 * square mode that snaps both counts to preset pairs chosen by the projector's resolution. Every
 * count change goes to the grid panel, is written into the warp adjust data loaded for the current
 * save slot, and is recorded for undo. Messenger messages switch the enabled state, switch the
 * save slot, or reload the counts from the device. ProjectSelectChange must run first: it fills
 * the preset table and the limits and loads the data. The flags _isPassiveFlg, _isInitial and
 * _isSaveInChanging decide how much of OnPropertyChanged runs for each change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Projector;
using LorviZa.Views.Windows;
using Wpf.Ui.Controls;

namespace LorviZa.ViewModels.Projector
{
    public partial class ProjectorGeoGridSettingViewModel : BasePageViewModel
    {
        // VM with [ObservableProperty]
        #region property
        [ObservableProperty]
        private int _gridNumVerMax = 54;
        /// <summary>
        /// Upper limits for the counts. The doubling commands and the clamp in ProjectSelectChange
        /// use them, and ProjectSelectChange resets them to 60 or 54 vertical and 64 or 96
        /// horizontal.
        /// </summary>
        [ObservableProperty]
        private int _gridNumHorMax = 96;
        /// <summary>
        /// When true, OnPropertyChanged shows the up/down buttons (if IsEnable is also true), and
        /// UseSquareGridChange snaps the counts to a _squareGrid pair.
        /// </summary>
        [ObservableProperty]
        private bool _isSquare;
        /// <summary>
        /// A value of 0 is never pushed to the panel or written into _data.
        /// </summary>
        [ObservableProperty]
        private int _gridNumVer;
        [ObservableProperty]
        private int _gridNumHor;
        /// <summary>
        /// Loaded from IsGeoEnable == 1 or set by the enable message; it is combined with IsSquare
        /// to decide whether the up/down buttons are visible.
        /// </summary>
        [ObservableProperty]
        private bool _isEnable;
        /// <summary>
        /// ProjectSelectChange sets this to false only for a 4096x2160 projector, and it then also
        /// forces the stored square flag off.
        /// </summary>
        [ObservableProperty]
        private bool _isSquareEnable = true;
        /// <summary>
        /// Recomputed at the end of every non-passive property change: Visible only while both
        /// IsSquare and IsEnable are true.
        /// </summary>
        [ObservableProperty]
        private Visibility _upDownBtnVisibility = Visibility.Collapsed;
        /// <summary>
        /// Driven only by the GridNumIdx branch of OnPropertyChanged, which enables Up at the first
        /// index and Down at the last.
        /// </summary>
        [ObservableProperty]
        private bool _upBtnEnable;
        [ObservableProperty]
        private bool _downBtnEnable;

        /// <summary>
        /// Index into _squareGrid for square mode. -1 means no preset is selected, and the
        /// GridNumIdx branch treats any value at or below 0 like the first entry when it sets the
        /// buttons.
        /// </summary>
        [ObservableProperty]
        private int _gridNumIdx = -1;
        #endregion

        #region private property
        private bool _fullWideScreenFlg;                // 4096*2160 flg
        /// <summary>
        /// While true, OnPropertyChanged returns right after the base call, so setters change
        /// values without reaching the panel, _data, undo or the button logic.
        /// </summary>
        private bool _isPassiveFlg = false;
        /// <summary>
        /// Set and cleared together with _isPassiveFlg in UseSquareGridChange; OnPropertyChanged
        /// skips SetGridNum while it is true.
        /// </summary>
        private bool _isUseSquare = false;
        /// <summary>
        /// True only while ProjectSelectChange loads values: changes still reach the panel, but no
        /// undo entry is made and _data is not written.
        /// </summary>
        private bool _isInitial = false;
        /// <summary>
        /// Chosen by resolution in ProjectSelectChange; it selects which set of snapping ranges
        /// CalculateSquareGridNum applies.
        /// </summary>
        private bool _isWuxga = false;
        /// <summary>
        /// Device id taken from the right floating window; refreshEnable and refreshSaveIn ignore
        /// messages unless this id is the current object.
        /// </summary>
        private string _projectId = "";
        /// <summary>
        /// The warp data entry that GetGeoWarpAdjData found in, or added to, the model for the
        /// current slot. OnPropertyChanged reads old counts from it for undo before writing the new
        /// ones.
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();
        /// <summary>
        /// Set during refreshSaveIn so that loading another slot's values writes _data but adds no
        /// undo entries.
        /// </summary>
        private bool _isSaveInChanging = false;
        #endregion
        
        /// <summary>
        /// One preset horizontal/vertical count pair for square mode.
        /// </summary>
        private struct SquareGrid
        {
            public int hor { get; set; }
            public int ver { get; set; }
            public SquareGrid(int h, int v)
            {
                hor = h;
                ver = v;
            }
        }
        /// <summary>
        /// Preset pairs in ascending order. ProjectSelectChange builds them, and GridNumIdx indexes
        /// them.
        /// </summary>
        private SquareGrid[] _squareGrid;

        /// <summary>
        /// Setting IsActive runs OnActivated, so the message handlers are registered as soon as the
        /// view model is built.
        /// </summary>
        public ProjectorGeoGridSettingViewModel() { IsActive = true; }

        /// <summary>
        /// Each registration uses a string token. OnDeactivated removes the same three by token.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // 有効無効切り変え
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this, MessageToken.RefreshProjectorGeoEnable, (o, m) =>
            {
                this.refreshEnable(m);
            });
            // PC指定切り変え
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoSaveIn, (o, m) =>
            {
                this.refreshSaveIn(m);
            });
            // storeからのメッセージ受取り
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ProjectorGeoReload, (o, m) => 
            {
                // The message content is ignored: the current IsEnable is resent, so an enabled
                // grid re-reads its counts from the device.
                this.refreshEnable(new TransferValueMessage<bool>(IsEnable));
            });
            
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>,string>(this, MessageToken.RefreshProjectorGeoEnable);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshProjectorGeoSaveIn);
            WeakReferenceMessenger.Default.Unregister<string,string>(this, MessageToken.ProjectorGeoReload);
        }

        /// <summary>
        /// Reacts to each property change in a fixed order: panel update or preset lookup first,
        /// then undo and _data write-back when not loading, then button visibility.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Early exit that CalculateSquareGridNum and UseSquareGridChange rely on to change
            // both counts without sending each intermediate value.
            if (_isPassiveFlg)
            {
                return;
            }

            // Looked up on every change; a null panel only skips the panel calls below.
            ProjectorGeoAdjustGridPanel? geoAdjustGridPanel = App.GetService<ProjectorGeoAdjustGridPanel>();

            switch (e.PropertyName)
            {
                case nameof(GridNumHor):
                case nameof(GridNumVer):
                    // Both counts must be non-zero before anything goes to the panel, so a
                    // half-loaded pair such as 16x0 is not sent.
                    if (GridNumHor != 0 && GridNumVer != 0 && geoAdjustGridPanel != null)
                    {
                        if (!_isUseSquare)
                        {
                            // The third argument is false while ProjectSelectChange loads values
                            // and true otherwise.
                            geoAdjustGridPanel.SetGridNum(GridNumHor, GridNumVer, !_isInitial);
                        }
                        geoAdjustGridPanel.SendGridNumCmd(GridNumHor, GridNumVer);
                    }
                    break;

                case nameof(GridNumIdx):
                    // Selecting a preset sets both counts, and each of those sets re-enters this
                    // method through the GridNumHor and GridNumVer branch. Example: index 2 of the
                    // 16:9 table gives 48x27.
                    if (0 <= GridNumIdx && GridNumIdx < _squareGrid.Length)
                    {
                        GridNumHor = _squareGrid[GridNumIdx].hor;
                        GridNumVer = _squareGrid[GridNumIdx].ver;
                    }
                    // With six presets, index 5 disables Up and enables Down, index 2 enables
                    // both, and index 0 or -1 enables only Up.
                    if (GridNumIdx <= 0)
                    {
                        UpBtnEnable = true;
                        DownBtnEnable = false;
                    }
                    else if (GridNumIdx >= _squareGrid.Length - 1)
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
            
            // Undo must be built before _data is written, because the old value is read from
            // _data. Writing first would record old and new as equal.
            if (!_isInitial)
            {
                if (e.PropertyName == nameof(GridNumHor) || e.PropertyName == nameof(GridNumVer) ||
                    e.PropertyName == nameof(IsSquare) || e.PropertyName == nameof(GridNumIdx))
                {
                    // Only the two count properties create undo entries here; IsSquare and
                    // GridNumIdx changes only reach the _data writes.
                    if (_isSaveInChanging == false)
                    {
                        UndoPropertyValue? undoPropertyHistory = null;
                        if (e.PropertyName == nameof(GridNumHor))
                        {
                            // Example: _data.GridNumH is 32 and the user enters 48, so the entry
                            // holds 32 to 48, and _data.GridNumH then becomes 48.
                            undoPropertyHistory = CreateUndoPropertyHistory(nameof(GridNumHor), _data.GridNumH, GridNumHor);
                        }
                        else if (e.PropertyName == nameof(GridNumVer))
                        {
                            undoPropertyHistory = CreateUndoPropertyHistory(nameof(GridNumVer), _data.GridNumV, GridNumVer);
                        }
                        if (undoPropertyHistory != null)
                        {
                            UndoUtils.Add(new UndoGeoSetGridSize()
                            {
                                OwnerUIParts = this,
                                PropertyValues = { undoPropertyHistory },
                                OldOptGridRectangles = GetOldOptGridRects(),
                                OldRealGridData = GetOldRealGridData()
                            });
                        }
                    }

                    // IsSquare is written to _data even when it changes while the counts are 0.
                    if (e.PropertyName == nameof(IsSquare))
                    {
                        _data.IsGridSquare = IsSquare;
                    }
                    // A zero count is not stored, so _data keeps the last non-zero value.
                    if (GridNumHor != 0 && e.PropertyName == nameof(GridNumHor))
                    {
                        _data.GridNumH = GridNumHor;
                    }
                    if (GridNumVer != 0 && e.PropertyName == nameof(GridNumVer))
                    {
                        _data.GridNumV = GridNumVer;
                    }
                }
            }

            // アップダウンボタンの設定
            if (IsSquare)
            {
                // IsSquare and IsEnable must both be true for the buttons to show; any other
                // combination collapses them.
                if (IsEnable)
                {
                    UpDownBtnVisibility = Visibility.Visible;
                }
                else
                {
                    UpDownBtnVisibility = Visibility.Collapsed;
                }
            }
            else
            {
                UpDownBtnVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Loads the settings for the device shown in the right floating window. It picks the
        /// preset table and limits from the resolution, then loads and clamps the counts with
        /// _isInitial set so no undo history is made.
        /// </summary>
        public void ProjectSelectChange()
        {
            RightFloatingWindowViewModel? right = App.GetService<RightFloatingWindowViewModel>();
            var showDeiceId = string.Empty;
            if (right != null)
            {
                showDeiceId = right.ShowDeviceId;
            }
            
            // With no device id, the tables and limits are left as they were and _data is loaded
            // for the previous _projectId.
            if (!string.IsNullOrEmpty(showDeiceId))
            {
                _projectId = showDeiceId;
                var po = MasterDataManager.Default.GetObject(showDeiceId);
                if (po is ProjectorObject project)
                {
                    // WUXGA limited projector
                    if((project.ProjectorInfo.ResolutionWidth == 1920 && project.ProjectorInfo.ResolutionHeight == 1200) ||
                       (project.ProjectorInfo.ResolutionWidth == 3840 && project.ProjectorInfo.ResolutionHeight == 2400) )
                    {
                        // 1920x1200 and 3840x2400 use the 16:10 presets (8x5 up to 96x60) with a
                        // vertical limit of 60. All other projectors use the 16:9 presets (16x9 up
                        // to 96x54) with a limit of 54.
                        GridNumVerMax = 60;
                        _squareGrid = new SquareGrid[] {
                            new SquareGrid(8,5),
                            new SquareGrid(16,10),
                            new SquareGrid(24,15),
                            new SquareGrid(32,20),
                            new SquareGrid(40,25),
                            new SquareGrid(48,30),
                            new SquareGrid(64,40),
                            new SquareGrid(80,50),
                            new SquareGrid(96,60) };
                        _isWuxga = true;
                    }

                    // その他
                    else
                    {
                        GridNumVerMax = 54;
                        _squareGrid = new SquareGrid[] {
                            new SquareGrid(16,9),
                            new SquareGrid(32,18),
                            new SquareGrid(48,27),
                            new SquareGrid(64,36),
                            new SquareGrid(80,45),
                            new SquareGrid(96,54) };
                        _isWuxga = false;
                    }

                    // Checked separately from the table choice, so 4096x2160 keeps the 16:9
                    // presets but caps horizontal at 64 and disables square mode.
                    if (project.ProjectorInfo.ResolutionWidth == 4096 && project.ProjectorInfo.ResolutionHeight == 2160)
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

            // _isInitial is raised only after _data is replaced, because OnPropertyChanged reads
            // _data for every later assignment.
            _data = GetGeoWarpAdjData();
            _isInitial = true;
            IsEnable = _data.IsGeoEnable == 1 ? true : false;

            // Writes into the loaded data itself, so the forced-off square flag is kept in the
            // model and not only shown.
            if (!IsSquareEnable)
            {
                _data.IsGridSquare = false;
            }

            IsSquare = _data.IsGridSquare;
            GridNumHor = _data.GridNumH;
            GridNumVer = _data.GridNumV;

            // Stored counts above the current limits are cut down. Example: a stored horizontal 96
            // on a 4096x2160 projector becomes 64.
            if( GridNumHor > GridNumHorMax)
            {
                GridNumHor = GridNumHorMax;
            }
            if (GridNumVer > GridNumVerMax)
            {
                GridNumVer = GridNumVerMax;
            }

            // In square mode the loaded counts are snapped and the preset index is found, while
            // _isInitial still suppresses undo.
            if (this.IsSquare)
            {
                CalculateSquareGridNum();

                // Matches on the horizontal count only. Setting GridNumIdx then sets the vertical
                // count from the pair, so 48x9 becomes 48x27. If nothing matches, GridNumIdx keeps
                // its current value.
                for (int i = 0; i < _squareGrid.Length; i++)
                {
                    if (_squareGrid[i].hor == GridNumHor)
                    {
                        GridNumIdx = i;
                        break;
                    }
                }
            }

            _isInitial = false;
        }

        #region command
        /// <summary>
        /// Runs after the square toggle has already changed IsSquare, which is why the old value is
        /// recorded as !IsSquare. In square mode it snaps both counts to one preset and selects it,
        /// then sends the result to the panel and records one combined undo entry.
        /// </summary>
        [RelayCommand]
        public void UseSquareGridChange(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize()
            {
                OwnerUIParts = this,
            };

            // The new values are placeholders here; they are replaced once the final values are
            // known.
            UndoPropertyValue undoPropertyHistoryIsSquare = CreateUndoPropertyHistory(nameof(IsSquare), !IsSquare, false);
            UndoPropertyValue undoPropertyHistoryGridNumHor = CreateUndoPropertyHistory(nameof(GridNumHor), GridNumHor, 0);
            UndoPropertyValue undoPropertyHistoryGridNumVer = CreateUndoPropertyHistory(nameof(GridNumVer), GridNumVer, 0);
            UndoPropertyValue undoPropertyHistoryGridNumIdx = CreateUndoPropertyHistory(nameof(GridNumIdx), GridNumIdx, 0);

            // The setters run between Lock and UnLock, and the combined entry is added only after
            // UnLock.
            UndoUtils.Lock();
            // Both flags make the setters below silent, so neither snapped count is sent to the
            // panel by itself.
            _isPassiveFlg = _isUseSquare = true;
            int hidx = 0, vidx = 0;

            // Turning square mode off leaves the counts unchanged and only resends them to the
            // panel.
            if (this.IsSquare)
            {
                this.CalculateSquareGridNum();
                // CalculateSquareGridNum clears _isPassiveFlg on exit, so it must be raised again
                // before the two counts are set from the table.
                _isPassiveFlg = true;
                // Finds the preset index of the snapped horizontal and vertical counts. If a count
                // matches no preset, its index stays 0.
                for (int i = 0; i < _squareGrid.Length; i++)
                {
                    if (_squareGrid[i].hor == GridNumHor)
                    {
                        hidx = i;

                    }
                    if (_squareGrid[i].ver == GridNumVer)
                    {
                        vidx = i;
                    }
                }
                // The larger index wins, so neither direction shrinks. Example on the 16:10 table:
                // 33x33 snaps to 32x30, with indexes 3 and 5, so the result is 48x30.
                hidx = vidx > hidx ? vidx : hidx;
                GridNumHor = _squareGrid[hidx].hor;
                GridNumVer = _squareGrid[hidx].ver;
            }
            // Flags are cleared before GridNumIdx is set so that its change runs the button logic
            // in OnPropertyChanged.
            _isPassiveFlg = _isUseSquare = false;
            if (IsSquare)
            {
                // Setting the index sets the counts again from the same pair. When the index or
                // the counts do not change, no change notification follows, so the panel calls
                // below handle the update.
                GridNumIdx = hidx;
            }

            // Sent here explicitly because the silent setters above did not reach the panel.
            ProjectorGeoAdjustGridPanel? geoAdjustGridPanel = App.GetService<ProjectorGeoAdjustGridPanel>();
            if (geoAdjustGridPanel != null)
            {
                geoAdjustGridPanel.SetGridNum(GridNumHor, GridNumVer, !_isInitial);
                geoAdjustGridPanel.SendGridNumCmd(GridNumHor, GridNumVer);
            }
            UndoUtils.UnLock();

            // The final values, including an unchanged GridNumIdx when square mode was turned off,
            // complete the entries created before the change.
            undoPropertyHistoryIsSquare.NewValue.BoolValue = IsSquare;
            undoPropertyHistoryGridNumHor.NewValue.IntValue = GridNumHor;
            undoPropertyHistoryGridNumVer.NewValue.IntValue = GridNumVer;
            undoPropertyHistoryGridNumIdx.NewValue.IntValue = GridNumIdx;
            undoGeoSetGridSize.PropertyValues.Add(undoPropertyHistoryIsSquare);
            undoGeoSetGridSize.PropertyValues.Add(undoPropertyHistoryGridNumHor);
            undoGeoSetGridSize.PropertyValues.Add(undoPropertyHistoryGridNumVer);
            undoGeoSetGridSize.PropertyValues.Add(undoPropertyHistoryGridNumIdx);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();

            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// Halves the vertical count, rounding up and never going below 1, and records the change
        /// as one undo entry.
        /// </summary>
        [RelayCommand]
        public void CalculateGridNumHalfV(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize()
            {
                OwnerUIParts = this,
            };

            UndoPropertyValue undoPropertyHistoryGridNumVer = CreateUndoPropertyHistory(nameof(GridNumVer), GridNumVer, 0);

            UndoUtils.Lock();
            var min = 1;
            // Example: 27 becomes 13 + 1 = 14, 1 stays 1, and 0 becomes 1 through the minimum.
            var x = GridNumVer / 2 + GridNumVer%2;
            GridNumVer = (x >= min) ? x : min;
            UndoUtils.UnLock();

            undoPropertyHistoryGridNumVer.NewValue.IntValue = GridNumVer;
            undoGeoSetGridSize.PropertyValues.Add(undoPropertyHistoryGridNumVer);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();

            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// Doubles the vertical count only if the result fits the limit. An undo entry is added
        /// even when the value is unchanged.
        /// </summary>
        [RelayCommand]
        public void CalculateGridNumDoubleV(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize()
            {
                OwnerUIParts = this,
            };

            UndoPropertyValue undoPropertyHistoryGridNumVer = CreateUndoPropertyHistory(nameof(GridNumVer), GridNumVer, 0);

            UndoUtils.Lock();
            var x = GridNumVer * 2;
            // Example with limit 54: 27 becomes 54, while 30 would become 60 and so stays 30.
            if ( x <= GridNumVerMax)
            {
                GridNumVer = x;
            }
            UndoUtils.UnLock();

            undoPropertyHistoryGridNumVer.NewValue.IntValue = GridNumVer;
            undoGeoSetGridSize.PropertyValues.Add(undoPropertyHistoryGridNumVer);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();

            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// Horizontal twin of CalculateGridNumHalfV: halves the count, rounding up, with a minimum
        /// of 1.
        /// </summary>
        [RelayCommand]
        public void CalculateGridNumHalfH(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize()
            {
                OwnerUIParts = this,
            };

            UndoPropertyValue undoPropertyHistoryGridNumHor = CreateUndoPropertyHistory(nameof(GridNumHor), GridNumHor, 0);

            UndoUtils.Lock();
            var min = 1;
            // Example: 96 becomes 48, and 9 becomes 4 + 1 = 5.
            var x = GridNumHor / 2 + GridNumHor % 2;
            GridNumHor = (x >= min) ? x : min;
            UndoUtils.UnLock();

            undoPropertyHistoryGridNumHor.NewValue.IntValue = GridNumHor;
            undoGeoSetGridSize.PropertyValues.Add(undoPropertyHistoryGridNumHor);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();

            UndoUtils.Add(undoGeoSetGridSize);

        }

        /// <summary>
        /// Horizontal twin of CalculateGridNumDoubleV, limited by GridNumHorMax.
        /// </summary>
        [RelayCommand]
        public void CalculateGridNumDoubleH(object parameter)
        {
            UndoGeoSetGridSize undoGeoSetGridSize = new UndoGeoSetGridSize()
            {
                OwnerUIParts = this,
            };

            UndoPropertyValue undoPropertyHistoryGridNumHor = CreateUndoPropertyHistory(nameof(GridNumHor), GridNumHor, 0);

            UndoUtils.Lock();
            // Example with limit 64 (4096x2160): 32 becomes 64, while 48 would become 96 and so
            // stays 48.
            var x = GridNumHor * 2;
            if (x <= GridNumHorMax)
            {
                GridNumHor = x;
            }
            UndoUtils.UnLock();

            undoPropertyHistoryGridNumHor.NewValue.IntValue = GridNumHor;
            undoGeoSetGridSize.PropertyValues.Add(undoPropertyHistoryGridNumHor);
            undoGeoSetGridSize.OldOptGridRectangles = GetOldOptGridRects();
            undoGeoSetGridSize.OldRealGridData = GetOldRealGridData();

            UndoUtils.Add(undoGeoSetGridSize);
        }

        /// <summary>
        /// Snaps each count on its own to the nearest value in its preset column, with the setters
        /// silenced. Values outside every range, such as 0 or anything above the top range, are
        /// left unchanged. This method clears _isPassiveFlg when it finishes, so a caller that
        /// still needs silence must raise it again.
        /// </summary>
        private void CalculateSquareGridNum()
        {
            _isPassiveFlg = true;

            // 16:10 ranges: vertical 1-7 becomes 5 and 28-35 becomes 30; horizontal 1-12 becomes 8
            // and 45-56 becomes 48.
            if (_isWuxga)
            {
                if ((1 <= GridNumVer) && GridNumVer <= 7)
                {
                    GridNumVer = 5;
                }
                else if ((8 <= GridNumVer) && GridNumVer <= 12)
                {
                    GridNumVer = 10;
                }
                else if ((13 <= GridNumVer) && GridNumVer <= 17)
                {
                    GridNumVer = 15;
                }
                else if ((18 <= GridNumVer) && GridNumVer <= 22)
                {
                    GridNumVer = 20;
                }
                else if ((23 <= GridNumVer) && GridNumVer <= 27)
                {
                    GridNumVer = 25;
                }
                else if ((28 <= GridNumVer) && GridNumVer <= 35)
                {
                    GridNumVer = 30;
                }
                else if ((36 <= GridNumVer) && GridNumVer <= 45)
                {
                    GridNumVer = 40;
                }
                else if ((46 <= GridNumVer) && GridNumVer <= 55)
                {
                    GridNumVer = 50;
                }
                else if ((56 <= GridNumVer) && GridNumVer <= 60)
                {
                    GridNumVer = 60;
                }

                if ((1 <= GridNumHor) && GridNumHor <= 12)
                {
                    GridNumHor = 8;
                }
                else if ((13 <= GridNumHor) && GridNumHor <= 20)
                {
                    GridNumHor = 16;
                }
                else if ((21 <= GridNumHor) && GridNumHor <= 28)
                {
                    GridNumHor = 24;
                }
                else if ((29 <= GridNumHor) && GridNumHor <= 36)
                {
                    GridNumHor = 32;
                }
                else if ((37 <= GridNumHor) && GridNumHor <= 44)
                {
                    GridNumHor = 40;
                }
                else if ((45 <= GridNumHor) && GridNumHor <= 56)
                {
                    GridNumHor = 48;
                }
                else if ((57 <= GridNumHor) && GridNumHor <= 72)
                {
                    GridNumHor = 64;
                }
                else if ((73 <= GridNumHor) && GridNumHor <= 88)
                {
                    GridNumHor = 80;
                }
                else if ((89 <= GridNumHor) && GridNumHor <= 96)
                {
                    GridNumHor = 96;
                }

            }
            else
            {
                // 16:9 ranges: vertical 1-13 becomes 9 and 50-54 becomes 54; horizontal 1-24
                // becomes 16 and 41-54 becomes 48.
                if ((1 <= GridNumVer) && GridNumVer <= 13)
                {
                    GridNumVer = 9;
                }
                else if ((14 <= GridNumVer) && GridNumVer <= 22)
                {
                    GridNumVer = 18;
                }
                else if ((23 <= GridNumVer) && GridNumVer <= 31)
                {
                    GridNumVer = 27;
                }
                else if ((32 <= GridNumVer) && GridNumVer <= 40)
                {
                    GridNumVer = 36;
                }
                else if ((41 <= GridNumVer) && GridNumVer <= 49)
                {
                    GridNumVer = 45;
                }
                else if ((50 <= GridNumVer) && GridNumVer <= 54)
                {
                    GridNumVer = 54;
                }

                if ((1 <= GridNumHor) && GridNumHor <= 24)
                {
                    GridNumHor = 16;
                }
                else if ((25 <= GridNumHor) && GridNumHor <= 40)
                {
                    GridNumHor = 32;
                }
                else if ((41 <= GridNumHor) && GridNumHor <= 54)
                {
                    GridNumHor = 48;
                }
                else if ((55 <= GridNumHor) && GridNumHor <= 72)
                {
                    GridNumHor = 64;
                }
                else if ((73 <= GridNumHor) && GridNumHor <= 88)
                {
                    GridNumHor = 80;
                }
                else if ((89 <= GridNumHor) && GridNumHor <= 96)
                {
                    GridNumHor = 96;
                }
            }

            // The flag is reset to false, not to its value before the call.
            _isPassiveFlg = false;
        }
        #endregion

        // Get Data 
        #region GetData
        private WarpAdjustData GetGeoWarpAdjData()
        {
            // Returns the WarpData entry for the current object, creating any missing container on
            // the way. When nothing matches, the returned object is new and not attached to the
            // model.
            WarpAdjustData adjustData = new WarpAdjustData();
            BaseObject? po = MasterDataManager.Default.GetObject(_projectId);
            if (po != null)
            {
                if (po is FmpOutput fmpOutput)
                {
                    // An output object always uses its first adjust information and the first
                    // history slot, both created on demand.
                    if (fmpOutput.FmpAdjustInfoList.Count == 0)
                    {
                        FmpAdjustInformation info = new FmpAdjustInformation();
                        fmpOutput.FmpAdjustInfoList.Add(info);
                    }
                    // An empty slot is filled with a new history so the search below always has a
                    // list to walk.
                    if (fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }
                    // The first entry of type WarpData is used. If there is none, a new one is
                    // typed and appended, so later calls find that same entry.
                    bool isdata = false;
                    foreach (var item in fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (item.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            adjustData = (WarpAdjustData)item;
                            isdata = true;
                            break;
                        }
                    }
                    if (!isdata)
                    {
                        adjustData.AdjustDataType = AdjustDataTypes.WarpData;
                        fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(adjustData);
                    }
                }
                else if (po is ProjectorObject project)
                {
                    // A projector uses the save slot chosen in the enable view model. SaveInIndex
                    // is 1-based, so index 2 reads slot 1.
                    var store = App.GetService<ProjectorGeoEnableViewModel>();
                    // With no enable view model, or a SaveInIndex of 0 or below, the projector
                    // branch returns a new unattached object.
                    if (store != null && (store.SaveInIndex > 0))
                    {
                        if (project.AdjustInfo.WarpHistoryList[store.SaveInIndex - 1] == null)
                        {
                            project.AdjustInfo.WarpHistoryList[store.SaveInIndex - 1] = new AdjustHistory();
                        }
                        bool isdata = false;
                        foreach (var item in project.AdjustInfo.WarpHistoryList[store.SaveInIndex - 1].AdjustDataList)
                        {
                            if (item.AdjustDataType == AdjustDataTypes.WarpData)
                            {
                                adjustData = (WarpAdjustData)item;
                                isdata = true;
                                break;
                            }
                        }
                        if (!isdata)
                        {
                            adjustData.AdjustDataType = AdjustDataTypes.WarpData;
                            project.AdjustInfo.WarpHistoryList[store.SaveInIndex - 1].AdjustDataList.Add(adjustData);
                        }
                    }
                }
            }
            return adjustData;
        }
        /// <summary>
        /// Applies the enable flag for the current device. When enabled, it reloads _data and reads
        /// the grid counts from the projector controller.
        /// </summary>
        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            // Messages for a device other than the current one are dropped.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            IsEnable = msg.TValue;
            if (IsEnable)
            {
                // _data must be reloaded before the counts are set, because OnPropertyChanged
                // builds undo from it and writes into it.
                _data = GetGeoWarpAdjData();

                // プロジェクターコントローラーを取得する
                if(ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectId) is ProjectorController controller)
                {
                    var store = App.GetService<ProjectorGeoEnableViewModel>();
                    if (store != null)
                    {
                        // The command name carries the 1-based save slot, so slot 3 queries GRID
                        // NUMBER PC3.
                        string commandName = string.Format("GRID NUMBER PC{0}", store.SaveInIndex);
                        var result = controller.GetCustomCommandOther("GEOMETRY", commandName);
                        // The device's two values are reduced by one. Example: a result of 17 and
                        // 10 gives 16x9. With fewer than two values, both counts fall back to 2.
                        if (result.Count > 1)
                        {

                            GridNumHor = result[0].Value - 1;
                            GridNumVer = result[1].Value - 1;
                        }
                        else
                        {
                            GridNumHor = 2;
                            GridNumVer = 2;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the counts and square flag from the newly selected save slot. The message value
        /// is not read; the slot comes from the enable view model inside GetGeoWarpAdjData.
        /// </summary>
        private void refreshSaveIn(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Raised before any setter runs, so loading the slot's values adds no undo history but
            // still writes the same values back into _data.
            _isSaveInChanging = true;
            _data = GetGeoWarpAdjData();

            var hor = _data.GridNumH;
            var ver = _data.GridNumV;
            GridNumHor = hor;
            GridNumVer = ver;

            // IsSquare is set after the counts. It only writes _data.IsGridSquare and the button
            // visibility, and does not snap the counts.
            IsSquare = _data.IsGridSquare;
            _isSaveInChanging = false;
        }
        /// <summary>
        /// Asks the panel for its stored old grid rectangles for an undo entry. If the panel or its
        /// data is missing, it logs an error and returns an empty list, so callers never get null.
        /// </summary>
        private List<RectIntersection>  GetOldOptGridRects()
        {
            ProjectorGeoAdjustGridPanel? geoAdjustGridPanel = App.GetService<ProjectorGeoAdjustGridPanel>();
            if(geoAdjustGridPanel != null)
            {
                var undoOptGeoSetData = geoAdjustGridPanel.GetOldGridData();
                if(undoOptGeoSetData != null)
                {
                    return undoOptGeoSetData.OldOptGridRectangles;
                }
                else
                {
                    // The exception is thrown and caught at once only to pass it to the logger;
                    // the method continues to its empty result.
                    try
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("undoGeoSetGridSize is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        Utilities.LogUtils.Error(ex);
                    }
                }
                return new List<RectIntersection>();
            }
            else
            {
                try
                {
                    Utilities.DebugInfo.GetLocation();
                    throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("geoAdjustGridPanel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    Utilities.LogUtils.Error(ex);
                }
            }
            return new List<RectIntersection>();
        }

        /// <summary>
        /// Same lookup as GetOldOptGridRects, returning the panel's stored real grid positions, or
        /// an empty array after logging when the panel or its data is missing.
        /// </summary>
        private RmiaPosition2D[] GetOldRealGridData()
        {
            ProjectorGeoAdjustGridPanel? geoAdjustGridPanel = App.GetService<ProjectorGeoAdjustGridPanel>();
            if (geoAdjustGridPanel != null)
            {
                var undoOptGeoSetData = geoAdjustGridPanel.GetOldGridData();
                if (undoOptGeoSetData != null)
                {
                    return undoOptGeoSetData.OldRealGridData;
                }
                else
                {
                    try
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("undoGeoSetGridSize is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        Utilities.LogUtils.Error(ex);
                    }
                }
                return new RmiaPosition2D[0];
            }
            else
            {
                try
                {
                    Utilities.DebugInfo.GetLocation();
                    throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("geoAdjustGridPanel is null"));
                }
                catch (InvalidOperationException ex)
                {
                    Utilities.LogUtils.Error(ex);
                }
            }
            return new RmiaPosition2D[0];
        }

        #endregion
        /// <summary>
        /// Copies the old and new values into the slot that matches the run-time type of oldValue.
        /// The new value must box the same type or the cast throws InvalidCastException. Other
        /// types leave both values unset.
        /// </summary>
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            var result = new UndoPropertyValue();
            result.OwnerUIParts = this;
            result.PropertyName = propertyName;
            // Callers pass 0 or false as a placeholder new value and overwrite it after the change
            // is applied.
            if (oldValue is int)
            {
                result.OldValue.IntValue = (int)oldValue;
                result.NewValue.IntValue = (int)newVlaue;
            }
            else if (oldValue is bool)
            {
                result.OldValue.BoolValue = (bool)oldValue;
                result.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (oldValue is double)
            {
                result.OldValue.DoubleValue = (double)oldValue;
                result.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (oldValue is string)
            {
                result.OldValue.StringValue = oldValue as string;
                result.NewValue.StringValue = newVlaue as string;
            }

            return result;
        }
        /// <summary>
        /// Applies an undo or redo entry owned by this view model. It returns 0 for entries owned
        /// by others and 1 for every owned entry, including types it does not handle.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Every view model receives each history message, so the owner check keeps this one
            // from applying another page's entry.
            if (message.OwnerUIParts != this)
            {
                return 0;
            }

            if (message is UndoGeoSetGridSize)
            {
                var h = message as UndoGeoSetGridSize;
                if(h != null)
                {
                    // Values are applied in list order. For a square toggle that order is
                    // IsSquare, then the counts, then the index. Undo uses OldValue, and any other
                    // DataType uses NewValue.
                    foreach (var item in h.PropertyValues)
                    {
                        if (item.PropertyName == nameof(IsSquare))
                        {
                            if (h.DataType == HistoryType.Undo)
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
                            if (h.DataType == HistoryType.Undo)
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
                            if (h.DataType == HistoryType.Undo)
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
                            if (h.DataType == HistoryType.Undo)
                            {
                                GridNumIdx = item.OldValue.IntValue;
                            }
                            else
                            {
                                GridNumIdx = item.NewValue.IntValue;
                            }
                        }
                    }

                    // Only undo asks the panel to restore the detailed adjustment data; redo sets
                    // the properties alone.
                    if (h.DataType == HistoryType.Undo)
                    {
                        ProjectorGeoAdjustGridPanel? geoAdjustGridPanel = App.GetService<ProjectorGeoAdjustGridPanel>();
                        if (geoAdjustGridPanel != null)
                        {
                            geoAdjustGridPanel.RestoreDetailAdjustData(h);
                        }
                        else
                        {
                            try
                            {
                                Utilities.DebugInfo.GetLocation();
                                throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("geoAdjustGridPanel is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                Utilities.LogUtils.Error(ex);
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        Utilities.DebugInfo.GetLocation();
                        throw new InvalidOperationException(Utilities.DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        Utilities.LogUtils.Error(ex);
                    }
                }
            }
            // Reached for owned entries of any type, and also after a restore failure was logged.
            return 1;
        }
    }
}
