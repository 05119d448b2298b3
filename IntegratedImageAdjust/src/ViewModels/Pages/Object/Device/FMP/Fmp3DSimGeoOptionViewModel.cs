/*
 * Drives the geometry-adjustment display options for an FMP output object and keeps them in step
 * with the grid panel and with the object's stored warp data. When a page shows an object,
 * ProjectSelectChange finds or creates the WarpData entry in the first slot of the object's first
 * warp history and copies its option fields into the observable properties. It then pushes the
 * guide, control-point and coordinate state to the grid panel. Later property changes are routed
 * by OnPropertyChanged to the panel and written back into that same stored entry. Messenger
 * handlers registered on activation update grid counts, cursor and enable state, but only while
 * StrObjId is the current object.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device.FMP;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using IIAController.Controller;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    public partial class Fmp3DSimGeoOptionViewModel : BasePageViewModel
    {
        #region Property

        [ObservableProperty]
        private string _strObjId = "";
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
        [ObservableProperty]
        private int _coordinateIdx;
        [ObservableProperty]
        private bool _isFlipV;
        [ObservableProperty]
        private bool _isFlipH;
        [ObservableProperty]
        private int _gridColorIdx;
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
        private Visibility _aspectRationVisibility = Visibility.Collapsed;
        [ObservableProperty]
        ObservableCollection<ColorkItem> _wColorkItems = ColorkItem.GeoOptionColorkItems;
        [ObservableProperty]
        private bool _isShowAspectRatio;
        [ObservableProperty]
        private int _aspectRatioIdx;

        /// <summary>
        /// Set true while ProjectSelectChange copies stored values into the properties, so
        /// OnPropertyChanged returns early and neither calls the panel nor writes back into _data.
        /// </summary>
        private bool _isInitial = false;
        /// <summary>
        /// After ProjectSelectChange this refers to the WarpData entry held inside the object's
        /// stored list, so writes to it change the stored data directly; the initial instance is
        /// only a placeholder until then.
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();
        #endregion

        #region Init
        public Fmp3DSimGeoOptionViewModel()
        {
            // Setting IsActive here activates the recipient, which runs OnActivated and registers
            // the message handlers until deactivation.
            IsActive = true;
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Each handler is keyed by a string token and typed by payload, so only a message of
            // the matching type on the matching token reaches it; every handler then checks that
            // StrObjId is the current object.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable, (o, m) => { refreshEnable(m); });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeoOptGridNumH, (o, m) => { refreshOpeGridNumH(m); });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeoOptGridNumV, (o, m) => { refreshOpeGridNumV(m); });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoOptCursor, (o, m) => { refreshOpeCursor(m); });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ShowFmpGeoOptGrid, (o, m) => { showGrid(m); });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // Mirrors each registration in OnActivated token for token, so a deactivated view
            // model no longer reacts to these messages.
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeoOptGridNumH);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeoOptGridNumV);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoOptCursor);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ShowFmpGeoOptGrid);
        }
        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
            // Labels are replaced by position only when the list has exactly eight entries, in the
            // order red, blue, green, cyan, magenta, yellow, white, black; with any other count
            // the existing labels stay untouched.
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
        #endregion

        #region Function

        public override void UpdateShowData(string strObjId)
        {
            // Page refresh simply reloads the options for the given object.
            ProjectSelectChange(strObjId);

        }

        public void ProjectSelectChange(string strObjId)
        {
            StrObjId = strObjId;
            // The cast yields null when the object is missing or is not an FmpOutput; then only
            // StrObjId changes and the current properties and _data are left as they were.
            FmpOutput? fmpOutput = MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
            if (fmpOutput != null)
            {
                // Guarantees an entry exists so the ElementAt(0) calls below do not throw on an
                // empty list.
                if (fmpOutput.FmpAdjustInfoList.Count == 0)
                {
                    FmpAdjustInformation fmpAdjustInformation = new FmpAdjustInformation();
                    fmpOutput.FmpAdjustInfoList.Add(fmpAdjustInformation);
                }
                // Indexing slot 0 requires WarpHistoryList to already have at least one slot; only
                // a null slot is filled here, not a missing one.
                if (fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                {
                    fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                }

                bool bFound = false;
                // The first WarpData entry wins; any later entries of the same type are ignored.
                foreach (AdjustData data in fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                {
                    if (data.AdjustDataType == AdjustDataTypes.WarpData)
                    {
                        _data = (WarpAdjustData)data;
                        bFound = true;
                        break;
                    }
                }

                // When no Warp entry exists, a new _data object is tagged as Warp and
                // appended. Later option edits are then written straight into the stored list
                // through this same reference.
                if (!bFound)
                {
                    _data = new WarpAdjustData();
                    _data.AdjustDataType = AdjustDataTypes.WarpData;
                    fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(_data);
                }

                //UpdateParam
                _isInitial = true;
                // Each assignment raises PropertyChanged, but with _isInitial set the handler
                // returns at once, so loading neither writes back into _data nor sends the
                // aspect-ratio message. Flips, grid counts and the cursor position are not loaded
                // from the stored data.
                IsShowGrid = _data.OptionGridCheck;
                GridColorIdx = _data.OptionGridColor;
                IsShowCursor = _data.OptionCursorCheck;
                IsShowGuide = _data.OptionGuideLineCheck;
                IsShowOpePoint = _data.OptionControlPointCheck;
                IsShowCoordinate = _data.OptionCoordinateCheck;
                CoordinateIdx = _data.OptionCoordinateMode;
                IsShowAspectRatio = _data.OptionAspectRatioCheck;
                AspectRatioIdx = _data.OptionAspectIndex;
                //Param Init
                Fmp3DSimGeoAdjustGridPanel? geoGrid = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
                // Without a registered panel only the properties are updated. The aspect ratio is
                // not pushed here, so the panel keeps its previous aspect state until that option
                // changes.
                if (geoGrid != null)
                {
                    geoGrid.SetGudiLineDispOrNot(IsShowGuide);
                    geoGrid.SetOpePointShowAlways(IsShowOpePoint);
                    if (IsShowCoordinate)
                    {
                        // Mode 0 means coordinates are off and any other mode is the list index
                        // plus one, e.g. CoordinateIdx 2 while shown gives mode 3.
                        geoGrid.SetCoordinateMode(CoordinateIdx + 1);
                    }
                    else
                    {
                        geoGrid.SetCoordinateMode(0);
                    }
                }

                // Cleared only after the panel has been set up, so later user edits flow through
                // OnPropertyChanged again.
                _isInitial = false;

            }
        }


        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call runs first so bindings are notified even while loading; only the
            // reactions below are suppressed by _isInitial.
            base.OnPropertyChanged(e);
            if (_isInitial)
            {
                return;
            }
            // The panel is resolved on every change rather than cached, and each case checks it
            // for null before using it.
            Fmp3DSimGeoAdjustGridPanel? geoGrid = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
            switch (e.PropertyName)
            {
                case nameof(IsShowCoordinate):
                // Both properties feed the same mode rule as in ProjectSelectChange, so changing
                // either one recomputes the mode from both.
                case nameof(CoordinateIdx):
                    if (geoGrid != null)
                    {
                        if (IsShowCoordinate)
                        {
                            geoGrid.SetCoordinateMode(CoordinateIdx + 1);
                        }
                        else
                        {
                            geoGrid.SetCoordinateMode(0);
                        }
                    }
                    break;
                case nameof(IsShowAspectRatio):
                case nameof(AspectRatioIdx):
                    if (geoGrid != null)
                    {
                        // The same value goes both to the projector through
                        // RefreshProjectorGeoAspectRatio and to the panel: 0 when hidden,
                        // otherwise the index plus one, e.g. AspectRatioIdx 1 sends 2. No message
                        // is sent when the panel is unavailable.
                        if (!IsShowAspectRatio)
                        {
                            TransferValueMessage<int> msgParams = new TransferValueMessage<int>(0);
                            WeakReferenceMessenger.Default.Send(msgParams, MessageToken.RefreshProjectorGeoAspectRatio);
                            geoGrid.ResetByAspectRatio(0);
                        }
                        else
                        {
                            TransferValueMessage<int> msgParams = new TransferValueMessage<int>(AspectRatioIdx + 1);
                            WeakReferenceMessenger.Default.Send(msgParams, MessageToken.RefreshProjectorGeoAspectRatio);
                            geoGrid.ResetByAspectRatio(AspectRatioIdx + 1);
                        }
                    }
                    break;
                case nameof(IsShowGuide):
                    if (geoGrid != null)
                    {
                        geoGrid.SetGudiLineDispOrNot(IsShowGuide);
                    }
                    break;
                case nameof(IsShowOpePoint):
                    if (geoGrid != null)
                    {
                        geoGrid.SetOpePointShowAlways(IsShowOpePoint);
                    }
                    break;
                case nameof(IsShowGrid):
                    {
                        IIAPjCmdValueSet pj_cmd_param;
                        pj_cmd_param = new IIAPjCmdValueSet();
                        int iRow = 0, iColumn = 0;
                        if (IsShowGrid)
                        {
                            pj_cmd_param.valueIdx = 1;
                        }
                        else
                        {
                            pj_cmd_param.valueIdx = 0;
                        }
                        if (geoGrid != null)
                        {
                            geoGrid.GetOpeGridNum(ref iRow, ref iColumn);
                        }
                    }
                    break;

                case nameof(GridNumHor):
                case nameof(GridNumVer):
                case nameof(GridColorIdx):
                    {
                        // Changes to grid count or colour are ignored while the grid is hidden.
                        if (!IsShowGrid)
                        {
                            break;
                        }
                        IIAPjCmdValueSet pj_cmd_param;
                        pj_cmd_param = new IIAPjCmdValueSet();
                        int iRow = 0, iColumn = 0;
                        pj_cmd_param.valueIdx = 1;

                        if (geoGrid != null)
                        {
                            geoGrid.GetOpeGridNum(ref iRow, ref iColumn);
                        }
                    }
                    break;


                case nameof(IsShowCursor):
                    {
                        IIAPjCmdValueSet pj_cmd_param;
                        pj_cmd_param = new IIAPjCmdValueSet();
                        if (IsShowCursor)
                        {
                            pj_cmd_param.valueIdx = 1;
                        }
                        else
                        {
                            pj_cmd_param.valueIdx = 0;
                        }

                        if (geoGrid != null)
                        {
                            int x = 0, y = 0;
                            if (geoGrid.GetCursorPosition(ref x, ref y) != 0)
                            {
                                pj_cmd_param.valueIdx = 0;
                            }
                        }
                    }
                    break;
                case nameof(CursorSelect):
                    {
                        // Cursor changes are ignored while the cursor is hidden.
                        if (!IsShowCursor)
                        {
                            break;
                        }
                        IIAPjCmdValueSet pj_cmd_param;
                        pj_cmd_param = new IIAPjCmdValueSet();
                        pj_cmd_param.valueIdx = 1;

                        if (geoGrid != null)
                        {
                            int x = 0, y = 0;
                            if (geoGrid.GetCursorPosition(ref x, ref y) != 0)
                            {
                                pj_cmd_param.valueIdx = 0;
                            }
                        }
                    }
                    break;

                case nameof(IsFlipV):
                    if (geoGrid != null)
                    {
                        // FlipVer runs on every change of IsFlipV, whether it became true or
                        // false, so the panel's flip state follows the number of changes rather
                        // than the property's value; FlipHor below behaves the same way.
                        geoGrid.FlipVer();
                    }
                    break;
                case nameof(IsFlipH):
                    if (geoGrid != null)
                    {
                        geoGrid.FlipHor();
                    }
                    break;
                default:
                    break;
            }
            if (!_isInitial)
            {
                // Only these nine options are persisted; flips, grid counts and the cursor
                // position are never written into _data.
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
                    // All nine fields are rewritten together from the current properties, and
                    // because _data is the stored list entry, the object's data changes
                    // immediately.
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
        #endregion
        #region Messager

        private void refreshOpeGridNumH(TransferValueMessage<int> msg)
        {
            // Messages for other objects are dropped, so a view model showing one object is not
            // changed by updates meant for another.
            if (!Utilities.Utilities.IsCurrentObject(StrObjId))
            {
                return;
            }
            // Setting the property runs the GridNumHor case of OnPropertyChanged, which does
            // nothing further while the grid is hidden.
            GridNumHor = msg.TValue;
        }
        private void refreshOpeGridNumV(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(StrObjId))
            {
                return;
            }
            // Same path as the horizontal count, through the GridNumVer case.
            GridNumVer = msg.TValue;
        }
        private void refreshOpeCursor(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(StrObjId))
            {
                return;
            }
            // Runs the CursorSelect case, which is skipped while the cursor is hidden.
            CursorSelect = msg.TValue;
        }

        private void showGrid(string s)
        {
            // The string payload is not used; the message only triggers the grid check for the
            // current object.
            if (!Utilities.Utilities.IsCurrentObject(StrObjId))
            {
                return;
            }
            Fmp3DSimGeoAdjustGridPanel? geoGrid = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
            IIAPjCmdValueSet pj_cmd_param;
            pj_cmd_param = new IIAPjCmdValueSet();
            int iRow = 0, iColumn = 0;
            if (IsShowGrid)
            {
                pj_cmd_param.valueIdx = 1;
            }
            else
            {
                pj_cmd_param.valueIdx = 0;
            }
            if (geoGrid != null)
            {
                geoGrid.GetOpeGridNum(ref iRow, ref iColumn);
            }

        }
        /// <summary>
        /// Maps positions in the colour list to 0x00RRGGBB values in the same order as the labels
        /// set in NeedUpdateLangText; any index outside 0 to 7 yields 0.
        /// </summary>
        private int getColorVal(int colorIdx)
        {
            int colorVal = 0;
            switch (colorIdx)
            {
                case 0:
                    colorVal = 0x00FF0000;//red
                    break;
                case 1:
                    colorVal = 0x000000FF;//blue
                    break;
                case 2:
                    colorVal = 0x0000FF00;//green
                    break;
                case 3:
                    colorVal = 0x0000FFFF;//cyan
                    break;
                case 4:
                    colorVal = 0x00FF00FF;//magenta
                    break;
                case 5:
                    colorVal = 0x00FFFF00;//yellow
                    break;
                case 6:
                    colorVal = 0x00FFFFFF;//white
                    break;
                case 7:
                    colorVal = 0x00000000;//black
                    break;
            }
            return colorVal;
        }

        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            // Enable state changes only for the current object; IsEnable is not among the
            // persisted options, so it is never written into _data.
            if (!Utilities.Utilities.IsCurrentObject(StrObjId))
            {
                return;
            }
            IsEnable = msg.TValue;
            Fmp3DSimGeoAdjustGridPanel? geoGrid = App.GetService<Fmp3DSimGeoAdjustGridPanel>();
        }
        #endregion
    }

}
