/*
 * Backs a projector's geometry-option panel: observable display flags, grid, cursor, coordinate
 * and aspect-ratio settings that mirror the Option fields of one WarpAdjustData.
 * ProjectSelectChange finds or creates that WarpAdjustData in the selected projector's first warp
 * history entry and loads its values into the properties while _isInitial holds off side effects.
 * After that, each property change goes through OnPropertyChanged, which drives the
 * Projector3DSimGeoAdjustGridPanel service, writes the values back into _data and records undo
 * entries for aspect-ratio changes. Messenger handlers registered in OnActivated push grid counts,
 * cursor and enable state in, but only while StrObjId is the current object. OnUndoCallback
 * restores aspect-ratio values from those undo entries.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device;
using System.Collections.ObjectModel;
using System.Windows;
using LorviZa.ViewModels.Pages.Object.Device;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    public partial class Projector3DSimGeoOptionViewModel : BasePageViewModel
    {
        /// <summary>
        /// Identifies the projector whose options are shown; every message handler compares it
        /// through IsCurrentObject and drops messages for other objects.
        /// </summary>
        [ObservableProperty]
        private string _strObjId = "";

        /// <summary>
        /// Each [ObservableProperty] field becomes a generated property whose setter raises
        /// PropertyChanged only when the value actually changes, and OnPropertyChanged reacts to
        /// those changes.
        /// </summary>
        [ObservableProperty]
        private bool _isShowGrid;
        [ObservableProperty]
        private bool _isShowCursor;
        [ObservableProperty]
        private bool _isShowGuide = true;
        [ObservableProperty]
        private bool _isShowOpePoint;
        [ObservableProperty]
        private bool _isShowCoordinate;
        /// <summary>
        /// Zero-based; the panel receives CoordinateIdx + 1, because mode 0 means coordinates
        /// hidden. For example, index 2 with IsShowCoordinate true gives SetCoordinateMode(3).
        /// </summary>
        [ObservableProperty]
        private int _coordinateIdx;
        [ObservableProperty]
        private bool _isFlipV;
        [ObservableProperty]
        private bool _isFlipH;

        [ObservableProperty]
        private int _gridColorIdx;
        /// <summary>
        /// Starts at 2 and is replaced by RefreshFmpGeoOptGridNumH messages; the grid counts are
        /// never written into _data.
        /// </summary>
        [ObservableProperty]
        private int _gridNumHor = 2;
        [ObservableProperty]
        private int _gridNumVer = 2;
        [ObservableProperty]
        private double _cursorSelect;

        [ObservableProperty]
        private bool _isEnable;

        [ObservableProperty]
        private Visibility _projectionSettingVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private Visibility _aspectRationVisibility;

        [ObservableProperty]
        private bool _isShowAspectRatio;

        /// <summary>
        /// Zero-based like CoordinateIdx; the panel and the RefreshProjectorGeoAspectRatio message
        /// get AspectRatioIdx + 1, and 0 when the aspect ratio is hidden.
        /// </summary>
        [ObservableProperty]
        private int _aspectRatioIdx;

        /// <summary>
        /// NeedUpdateLangText relabels entries by position, so the order of this collection must
        /// match the order of its colour keys.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ColorkItem> _wColorkItems = ColorkItem.GeoOptionColorkItems;

        /// <summary>
        /// True only while ProjectSelectChange copies stored values into the properties, so
        /// OnPropertyChanged returns at once: no panel calls, no undo entries and no write-back
        /// into the _data being read.
        /// </summary>
        private bool _isInitial;

        /// <summary>
        /// Starts as a detached instance; after ProjectSelectChange it is the object held in the
        /// projector's history list, so every write-back changes that projector's stored data.
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();
        /// <summary>
        ///  Init
        /// </summary>
        public Projector3DSimGeoOptionViewModel()
            : base()
        {
            // Setting IsActive runs OnActivated, so the message handlers are registered from
            // construction on.
            IsActive = true;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // Registrations are keyed by message type plus token, so OnDeactivated must unregister
            // with the same type and token pairs.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable, (o, m) =>
            {
                refreshEnable(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeoOptGridNumH, (o, m) =>
            {
                refreshOpeGridNumH(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeoOptGridNumV, (o, m) =>
            {
                refreshOpeGridNumV(m);
            });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoOptCursor, (o, m) =>
            {
                refreshOpeCursor(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ShowFmpGeoOptGrid, (o, m) =>
            {
                showGrid(m);
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeoOptGridNumH);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeoOptGridNumV);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoOptCursor);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ShowFmpGeoOptGrid);
        }

        /// <summary>
        ///  Language Update
        /// </summary>
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            // Relabelling runs only when the collection has exactly eight items; any other count
            // leaves the texts unchanged.
            if (WColorkItems.Count == 8)
            {
                WColorkItems.ElementAt(0).ItemText = LanguageUtils.GetLanguageText("GL_Red");
                WColorkItems.ElementAt(1).ItemText = LanguageUtils.GetLanguageText("GL_Blue");
                WColorkItems.ElementAt(2).ItemText = LanguageUtils.GetLanguageText("GL_Green");
                WColorkItems.ElementAt(3).ItemText = LanguageUtils.GetLanguageText("GL_Cyan");
                WColorkItems.ElementAt(4).ItemText = LanguageUtils.GetLanguageText("GL_Magenta");
                WColorkItems.ElementAt(5).ItemText = LanguageUtils.GetLanguageText("GL_Yellow");
                WColorkItems.ElementAt(6).ItemText = LanguageUtils.GetLanguageText("GL_White");
                WColorkItems.ElementAt(7).ItemText = LanguageUtils.GetLanguageText("GL_Black");
            }
        }
        /// <summary>
        /// Only records the id; option values are loaded by ProjectSelectChange.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            StrObjId = strObjId;
        }

        public void ProjectSelectChange(string strObjId)
        {
            StrObjId = strObjId;

            // StrObjId is updated even when the object is not a ProjectorObject, in which case no
            // values are loaded and _data keeps its previous instance.
            if (IIAController.Controller.MasterDataManager.Default.GetObject( strObjId) as ProjectorObject is ProjectorObject obj)
            {
                // Fills slot 0 with an empty history so the search below has a list to walk; slot
                // 0 must already exist in WarpHistoryList.
                if (obj.AdjustInfo.WarpHistoryList[0] == null) obj.AdjustInfo.WarpHistoryList[0] = new AdjustHistory();

                bool isMatch = false;
                // The first WarpData entry in the list wins; any later ones are ignored.
                foreach (AdjustData ad in obj.AdjustInfo.WarpHistoryList[0].AdjustDataList)
                {
                    if (ad.AdjustDataType == AdjustDataTypes.WarpData)
                    {
                        _data = (WarpAdjustData)ad;
                        isMatch = true;
                        break;
                    }
                }

                // With no WarpAdjust item present, a new _data object is added to the
                // history. From then on, edits to _data write straight into that projector's
                // history.
                if (!isMatch)
                {
                    _data = new WarpAdjustData();
                    _data.AdjustDataType = AdjustDataTypes.WarpData;
                    obj.AdjustInfo.WarpHistoryList[0].AdjustDataList.Add(_data);
                }

                // Set before the assignments below so that each property change they raise is
                // ignored by OnPropertyChanged.
                _isInitial = true;
                IsShowGrid = _data.OptionGridCheck;
                GridColorIdx = _data.OptionGridColor;
                IsShowCursor = _data.OptionCursorCheck;
                IsShowGuide = _data.OptionGuideLineCheck;
                IsShowOpePoint = _data.OptionControlPointCheck;
                IsShowCoordinate = _data.OptionCoordinateCheck;
                CoordinateIdx = _data.OptionCoordinateMode;
                IsShowAspectRatio = _data.OptionAspectRatioCheck;
                AspectRatioIdx = _data.OptionAspectIndex;

                // The panel is refreshed here directly because OnPropertyChanged skips it while
                // _isInitial is true; when the service is null only the properties change.
                var opt = App.GetService<Projector3DSimGeoAdjustGridPanel>();
                if (opt != null)
                {
                    opt.SetGudiLineDispOrNot(IsShowGuide);
                    opt.SetOpePointShowAlways(IsShowOpePoint);

                    if (IsShowCoordinate)
                    {
                        opt.SetCoordinateMode(CoordinateIdx + 1);
                    }
                    else
                    {
                        opt.SetCoordinateMode(0);
                    }
                }

                // Cleared so later edits from the user, messages or undo go through the normal
                // change handling.
                _isInitial = false;
            }
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Base notification is still raised above, so bindings update even during loading.
            if (_isInitial) return;

            // The panel is looked up on each change; when it is null the panel calls are skipped
            // but the write-back below still runs.
            var opt = App.GetService<Projector3DSimGeoAdjustGridPanel>();

            switch (e.PropertyName)
            {
                case nameof(IsShowCoordinate):
                case nameof(CoordinateIdx):
                    if (opt != null)
                    {
                        if (IsShowCoordinate)
                        {
                            opt.SetCoordinateMode(CoordinateIdx + 1);
                        }
                        else
                        {
                            opt.SetCoordinateMode(0);
                        }
                        opt.ShowCoordinate();
                    }
                    break;
                case nameof(IsShowAspectRatio):
                case nameof(AspectRatioIdx):
                    if (opt != null)
                    {
                        // For example, AspectRatioIdx 1 sends message value 2 and calls
                        // ResetByAspectRatio(2).
                        if (IsShowAspectRatio)
                        {
                            TransferValueMessage<int> tm;

                            tm = new TransferValueMessage<int>(AspectRatioIdx + 1);
                            WeakReferenceMessenger.Default.Send(tm, MessageToken.RefreshProjectorGeoAspectRatio);

                            opt.ResetByAspectRatio(AspectRatioIdx + 1);
                        }
                        else
                        {
                            // While hidden, a change of AspectRatioIdx alone sends nothing and
                            // leaves the panel as is; only turning the aspect ratio off sends 0
                            // and resets the panel.
                            if (e.PropertyName == nameof(IsShowAspectRatio))
                            {
                                var tm = new TransferValueMessage<int>(0);
                                WeakReferenceMessenger.Default.Send(tm, MessageToken.RefreshProjectorGeoAspectRatio);

                                opt.ResetByAspectRatio(0);
                            }
                        }
                    }
                    break;
                case nameof(IsShowGuide):
                    if (opt != null)
                    {
                        opt.SetGudiLineDispOrNot(IsShowGuide);
                    }
                    break;
                case nameof(IsShowOpePoint):
                    if (opt != null)
                    {
                        opt.SetOpePointShowAlways(IsShowOpePoint);
                    }
                    break;
                case nameof(IsShowGrid):
                    {
                        IIAPjCmdValueSet vs = new IIAPjCmdValueSet();
                        int nHor = 0, nVer = 0;
                        if (IsShowGrid)
                            vs.valueIdx = 1;
                        else
                            vs.valueIdx = 0;

                        if (opt != null)
                        {
                            opt.GetOpeGridNum(ref nHor, ref nVer);
                        }
                    }
                    break;
                // GridNumHor and GridNumVer are absent from the write-back list below, so they
                // never reach _data; of the three only GridColorIdx is stored.
                case nameof(GridNumHor):
                case nameof(GridNumVer):
                case nameof(GridColorIdx):
                    if (IsShowGrid)
                    {
                        IIAPjCmdValueSet vs = new IIAPjCmdValueSet();
                        int nHor = 0, nVer = 0;
                        vs.valueIdx = 1;

                        if (opt != null)
                        {
                            opt.GetOpeGridNum(ref nHor, ref nVer);
                        }
                    }
                    break;
                case nameof(IsShowCursor):
                    {
                        IIAPjCmdValueSet vs = new IIAPjCmdValueSet();
                        if (IsShowCursor)
                            vs.valueIdx = 1;
                        else
                            vs.valueIdx = 0;

                        if (opt != null)
                        {
                            int nPosX = 0, nPosY = 0;
                            // A non-zero return from GetCursorPosition sets valueIdx back to 0.
                            if (opt.GetCursorPosition(ref nPosX, ref nPosY) != 0)
                            {
                                vs.valueIdx = 0;
                            }
                        }
                    }
                    break;
                case nameof(CursorSelect):
                    if (IsShowCursor)
                    {
                        {
                            IIAPjCmdValueSet vs = new IIAPjCmdValueSet();
                            vs.valueIdx = 1;
                            if (opt != null)
                            {
                                int nPosX = 0, nPosY = 0;
                                if (opt.GetCursorPosition(ref nPosX, ref nPosY) != 0)
                                {
                                    vs.valueIdx = 0;
                                }
                            }
                        }
                    }
                    break;
                // FlipVer runs on every change of IsFlipV whichever way it toggles, and neither
                // flip flag is written into _data.
                case nameof(IsFlipV):
                    if (opt != null)
                    {
                        opt.FlipVer();
                    }
                    break;
                case nameof(IsFlipH):
                    if (opt != null)
                    {
                        opt.FlipHor();
                    }
                    break;

            }

            if (!_isInitial)
            {
                // Only these nine properties are persisted; CursorSelect, grid counts, flips and
                // IsEnable change the view model alone.
                if (e.PropertyName == nameof(IsShowGrid) ||
                    e.PropertyName == nameof(GridColorIdx) ||
                    e.PropertyName == nameof(IsShowCursor) ||
                    e.PropertyName == nameof(IsShowGuide) ||
                    e.PropertyName == nameof(IsShowOpePoint) ||
                    e.PropertyName == nameof(IsShowCoordinate) ||
                    e.PropertyName == nameof(CoordinateIdx) ||
                    e.PropertyName == nameof(IsShowAspectRatio) ||
                    e.PropertyName == nameof(AspectRatioIdx))
                {
                    // The undo entry must be built before the write-back below, because its old
                    // values are read from _data; writing first would record old and new as equal.
                    if (e.PropertyName == nameof(IsShowAspectRatio) ||
                        e.PropertyName == nameof(AspectRatioIdx))
                    {

                        UndoPropertyValueList ulist = new UndoPropertyValueList();
                        UndoPropertyValue u = null;

                        // Both aspect properties are recorded even when only one changed. For
                        // example, IsShowAspectRatio false to true with index 1 records (false,
                        // true) and (1, 1).
                        u = UndoUtils.CreateUndoPropertyHistory(this, nameof(IsShowAspectRatio), _data.OptionAspectRatioCheck, IsShowAspectRatio);
                        ulist.PropertyValues.Add(u);
                        u = UndoUtils.CreateUndoPropertyHistory(this, nameof(AspectRatioIdx), _data.OptionAspectIndex, AspectRatioIdx);
                        ulist.PropertyValues.Add(u);
                        ulist.OwnerUIParts = this;

                        UndoUtils.Add(ulist);
                    }

                    // All nine fields are copied on every qualifying change, not just the one that
                    // changed.
                    _data.OptionGridCheck = IsShowGrid;
                    _data.OptionGridColor = GridColorIdx;
                    _data.OptionCursorCheck = IsShowCursor;
                    _data.OptionGuideLineCheck = IsShowGuide;
                    _data.OptionControlPointCheck = IsShowOpePoint;
                    _data.OptionCoordinateCheck = IsShowCoordinate;
                    _data.OptionCoordinateMode = CoordinateIdx;
                    _data.OptionAspectRatioCheck = IsShowAspectRatio;
                    _data.OptionAspectIndex = AspectRatioIdx;
                }
            }
        }

        private void refreshOpeGridNumH(TransferValueMessage<int> msg)
        {
            // Messages for other objects are ignored, so several instances can share the token.
            if (!Utilities.Utilities.IsCurrentObject(StrObjId)) return;

            // Assigning it raises a change that OnPropertyChanged handles in its grid case.
            GridNumHor = msg.TValue;
        }

        private void refreshOpeGridNumV(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(StrObjId)) return;

            GridNumVer = msg.TValue;
        }

        private void refreshOpeCursor(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(StrObjId)) return;

            // The assignment goes through OnPropertyChanged's CursorSelect case, which acts only
            // while IsShowCursor is true.
            CursorSelect = msg.TValue;
        }

        private void showGrid(string s)
        {
            // The string argument is not read; the grid state comes from IsShowGrid and the panel.
            if (!Utilities.Utilities.IsCurrentObject(StrObjId)) return;

            IIAPjCmdValueSet vs = new IIAPjCmdValueSet();
            var opt = App.GetService<Projector3DSimGeoAdjustGridPanel>();
            int nHor = 0, nVer = 0;
            if (IsShowGrid)
                vs.valueIdx = 1;
            else
                vs.valueIdx = 0;

            if (opt != null)
            {
                opt.GetOpeGridNum(ref nHor, ref nVer);
            }
        }

        /// <summary>
        /// Indices outside 0 to 7 fall through the switch and return 0, the same value as index 7.
        /// </summary>
        private int getColorVal(int colorIdx)
        {
            int colorVal = 0;
            switch (colorIdx)
            {
                case 0: colorVal = 0x00ff0000; break;
                case 1: colorVal = 0x000000ff; break;
                case 2: colorVal = 0x0000ff00; break;
                case 3: colorVal = 0x0000ffff; break;
                case 4: colorVal = 0x00ff00ff; break;
                case 5: colorVal = 0x00ffff00; break;
                case 6: colorVal = 0x00ffffff; break;
                case 7: colorVal = 0x00000000; break;
            }

            return colorVal;
        }

        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(StrObjId)) return;

            // Only the bound property changes; IsEnable is not written into _data.
            IsEnable = msg.TValue;
            var opt = App.GetService<Projector3DSimGeoAdjustGridPanel>();
        }

        /// <summary>
        /// Undo Callback
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Returns 0 for entries owned by other view models and 1 for every entry owned by this
            // one.
            if (message.OwnerUIParts != this)
                return 0;

            if (message is UndoPropertyValueList)
            {

                UndoPropertyValueList? u = message as UndoPropertyValueList;
                if (u != null)
                {
                    foreach (UndoPropertyValue v in u.PropertyValues)
                    {
                        if (v.PropertyName == nameof(IsShowAspectRatio))
                        {
                            if (u.DataType == HistoryType.Undo)
                            {
                                // Assigning the property runs OnPropertyChanged, which resends the
                                // aspect ratio to the panel and writes the value into _data; if
                                // the value equals the current one the generated setter raises
                                // nothing.
                                IsShowAspectRatio = v.OldValue.BoolValue;
                            }
                            else
                            {
                                IsShowAspectRatio = v.NewValue.BoolValue;
                            }
                        }
                        else if (v.PropertyName == nameof(AspectRatioIdx))
                        {
                            // Undo restores the value that _data held before the change; redo
                            // reapplies the value the property had then.
                            if (u.DataType == HistoryType.Undo)
                            {
                                AspectRatioIdx = v.OldValue.IntValue;
                            }
                            else
                            {
                                AspectRatioIdx = v.NewValue.IntValue;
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
                    } catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
            return 1;
        }
    }
}
