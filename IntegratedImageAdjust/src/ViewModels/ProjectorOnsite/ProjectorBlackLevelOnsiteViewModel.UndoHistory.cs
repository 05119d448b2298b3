using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;

namespace LorviZa.ViewModels.ProjectorOnsite
{
    /// <summary>
    /// <para>ModuleName : ProjectorBlackLevelOnsiteViewModel</para>
    /// <para>ClassName : ProjectorBlackLevelOnsiteViewModel</para>
    /// <para>Overview : Class used to control ProjectorBlackLevelOnsiteViewModel</para>
    /// <para>Date : 2024/04/27</para>
    /// </summary>
    public partial class ProjectorBlackLevelOnsiteViewModel : BasePageViewModel
    {
        #region Test pattern

        /// <summary>
        /// The function use to set test pattern
        /// </summary>
        public void SetTestPattern(string valueName)
        {
            // Without a controller nothing is sent and no dialog opens.
            if (pjController != null)
            {
                // Runs the send behind a modal progress dialog.
                ProgressBarWindow.ShowDialog(() =>
                {
                    pjController.SetTestPattern(valueName);
                });
            }
        }

        #endregion

        #region Set Interlocked Color

        /// <summary>
        /// Interlocked setting r,g,b
        /// </summary>
        /// <param name="colorsType"></param>
        /// <param name="colorType"></param>
        /// <param name="changeValue"></param>
        public void SetInterlockedColor(EdgeBlendingColorType colorsType, EdgeBlendingColorElementType colorType, int changeValue)
        {
            // Linking only happens while lockedChanging is true. Each branch clears it before
            // setting the other two channels, so their setters do not call back into this method
            // and cascade, then sets it again.
            if (lockedChanging)
            {
                // The channel that changed is left alone and the other two take its value. For
                // example, R = 40 on the left border sets the left G and B values to 40.
                switch (colorType)
                {
                    case EdgeBlendingColorElementType.R:
                        switch (colorsType)
                        {
                            case EdgeBlendingColorType.NonOverlappedColor:
                                lockedChanging = false;
                                NonOverlappedGValue = changeValue;
                                NonOverlappedBValue = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColor:
                                lockedChanging = false;
                                BackBorderGValue = changeValue;
                                BackBorderBValue = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorLeft:
                                lockedChanging = false;
                                BackBorderGValueLeft = changeValue;
                                BackBorderBValueLeft = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorUpper:
                                lockedChanging = false;
                                BackBorderGValueUpper = changeValue;
                                BackBorderBValueUpper = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorRight:
                                lockedChanging = false;
                                BackBorderGValueRight = changeValue;
                                BackBorderBValueRight = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorBottom:
                                lockedChanging = false;
                                BackBorderGValueLower = changeValue;
                                BackBorderBValueLower = changeValue;
                                lockedChanging = true;
                                break;
                        }
                        break;
                    case EdgeBlendingColorElementType.G:
                        switch (colorsType)
                        {
                            case EdgeBlendingColorType.NonOverlappedColor:
                                lockedChanging = false;
                                NonOverlappedRValue = changeValue;
                                NonOverlappedBValue = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColor:
                                lockedChanging = false;
                                BackBorderRValue = changeValue;
                                BackBorderBValue = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorLeft:
                                lockedChanging = false;
                                BackBorderRValueLeft = changeValue;
                                BackBorderBValueLeft = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorUpper:
                                lockedChanging = false;
                                BackBorderRValueUpper = changeValue;
                                BackBorderBValueUpper = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorRight:
                                lockedChanging = false;
                                BackBorderRValueRight = changeValue;
                                BackBorderBValueRight = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorBottom:
                                lockedChanging = false;
                                BackBorderRValueLower = changeValue;
                                BackBorderBValueLower = changeValue;
                                lockedChanging = true;
                                break;
                        }
                        break;
                    case EdgeBlendingColorElementType.B:
                        switch (colorsType)
                        {
                            case EdgeBlendingColorType.NonOverlappedColor:
                                lockedChanging = false;
                                NonOverlappedGValue = changeValue;
                                NonOverlappedRValue = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColor:
                                lockedChanging = false;
                                BackBorderRValue = changeValue;
                                BackBorderGValue = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorLeft:
                                lockedChanging = false;
                                BackBorderGValueLeft = changeValue;
                                BackBorderRValueLeft = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorUpper:
                                lockedChanging = false;
                                BackBorderGValueUpper = changeValue;
                                BackBorderRValueUpper = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorRight:
                                lockedChanging = false;
                                BackBorderGValueRight = changeValue;
                                BackBorderRValueRight = changeValue;
                                lockedChanging = true;
                                break;
                            case EdgeBlendingColorType.BlackBorderColorBottom:
                                lockedChanging = false;
                                BackBorderGValueLower = changeValue;
                                BackBorderRValueLower = changeValue;
                                lockedChanging = true;
                                break;
                        }
                        break;
                }
                // All three panel channels take the value cast to byte, so values outside 0 to 255
                // wrap. The index comes from the colour type's enum value, so the array order must
                // match that enum.
                if (_edgeBlendingPanel != null)
                {
                    _edgeBlendingPanel.RmiaColorRGBArray[(int)colorsType].R = (byte)changeValue;
                    _edgeBlendingPanel.RmiaColorRGBArray[(int)colorsType].G = (byte)changeValue;
                    _edgeBlendingPanel.RmiaColorRGBArray[(int)colorsType].B = (byte)changeValue;
                }
                else
                {
                    // A missing panel is only logged, and the view-model values set above are
                    // still kept.
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPanel is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex);
                    }
                }
            }
        }

        #endregion

        #region Undo/Redo processing

        /// <summary>
        /// Gets the old data used for the undo process.
        /// </summary>
        /// <param name="oldMidEbAdjustData">Edge blending adjust data before reset waiting 2 second</param>
        public void GetUndoOldData(PjEdgeBlendingAdjustData oldMidEbAdjustData = null, PjEdgeBlendingAdjustData oldMidEbHistoryData = null)
        {
            try
            {
                DebugInfo.GetLocation();
                // Leaves the previous snapshots untouched when there is no adjust data.
                if (_ebAdjustData == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustData is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            oldEbAdjustData = new PjEdgeBlendingAdjustData();
            oldHistoryEbAdjustData = new PjEdgeBlendingAdjustData();
            if (oldMidEbAdjustData != null && oldMidEbHistoryData != null)
            {
                oldEbAdjustData = oldMidEbAdjustData.Clone();
                oldHistoryEbAdjustData = oldMidEbHistoryData.Clone();
            }
            else
            {
                oldEbAdjustData = _ebAdjustData.Clone();
                oldHistoryEbAdjustData = edgeBlendBLDataHistory.Clone();
            }
        }

        /// <summary>
        /// set up the data used for the undo process.
        /// </summary>
        public void SetUndoHistoryData(bool isReset = false)
        {
            try
            {
                DebugInfo.GetLocation();
                if (_ebAdjustData == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustData is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return;
            }
            var newUndoRedoItem = new UndoPropertyValue();
            var newUndoResetRedoItem = new UndoPjProgressPropertyValue();
            // Built before the geometry flag is overwritten below, so the old list keeps the flag
            // from the previous record. The send code is the same current value in both lists.
            var oldEbAdjustDataList = new List<Object> { oldEbAdjustData, oldHistoryEbAdjustData, isUndoOldGeometryCheckedValue, SEND_CODE };

            // Remembered so that the next record and a reset undo can compare it with the flag
            // being restored.
            isUndoOldGeometryCheckedValue = GeometryChecked;

            // Cloned so that later edits to the live data do not change this history entry.
            newEbAdjustData = _ebAdjustData.Clone();
            newHistoryEbAdjustData = edgeBlendBLDataHistory.Clone();
            var newEbAdjustDataList = new List<Object> { newEbAdjustData, newHistoryEbAdjustData, GeometryChecked, SEND_CODE };
            var prpItLt = new UndoPropertyValueList();
            prpItLt.OwnerUIParts = this;
            if (isReset)
            {
                newUndoResetRedoItem = CreateUndoResetPropertyHistory("onsiteEbBlackLevel", oldEbAdjustDataList, newEbAdjustDataList);
                prpItLt.PropertyValues.Add(newUndoResetRedoItem);
            }
            else
            {
                newUndoRedoItem = CreateUndoPropertyHistory("onsiteEbBlackLevel", oldEbAdjustDataList, newEbAdjustDataList);
                prpItLt.PropertyValues.Add(newUndoRedoItem);
            }

            UndoUtils.Add(prpItLt);

        }
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            var newUndoRedoItem = new UndoPropertyValue
            {
                OwnerUIParts = this,
                PropertyName = propertyName,
                OldValue = { ObjectValue = oldValue },
                NewValue = { ObjectValue = newVlaue },
            };

            return newUndoRedoItem;
        }

        private UndoPjProgressPropertyValue CreateUndoResetPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            var newUndoRedoItem = new UndoPjProgressPropertyValue
            {
                OwnerUIParts = this,
                PropertyName = propertyName,
                OldValue = { ObjectValue = oldValue },
                NewValue = { ObjectValue = newVlaue },
            };

            return newUndoRedoItem;
        }

        /// <summary>
        /// Undo/redo handler for the black-level history entries. Entries owned by another view
        /// model are ignored and return 0; a missing panel, page, page view model, controller or
        /// adjust data also returns 0 after logging, so nothing is restored.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            PjEdgeBlendingAdjustData undoOldEbAdjustData = new PjEdgeBlendingAdjustData();
            List<PjEdgeBlendingAdjustData> ebLocationR = new List<PjEdgeBlendingAdjustData>();
            bool isOldGeometryChecked = false;
            if (message.OwnerUIParts != this)
            {
                return 0;
            }

            try
            {
                DebugInfo.GetLocation();
                if (_ebAdjustData == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_ebAdjustData is null"));
                }

                if (_edgeBlendingPageVM == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPageVM is null"));
                }

                if (_edgeBlendingPage == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPage is null"));
                }

                if (_edgeBlendingPanel == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("_edgeBlendingPanel is null"));
                }

                if (pjController == null)
                {
                    throw new InvalidOperationException(DebugInfo.FormatMessage("pjController is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                LogUtils.Error(ex);
                return 0;
            }

            if (message is UndoPropertyValueList)
            {
                var value = message as UndoPropertyValueList;
                try
                {
                    DebugInfo.GetLocation();
                    if (value == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }
                foreach (UndoPropertyValue pvh in value.PropertyValues)
                {
                    if (pvh.PropertyName == "onsiteEbBlackLevel")
                    {
                        // DataType 0 restores the recorded old state (undo); any other value
                        // restores the new state (redo). Both branches read the send code from the
                        // old list, so redo resends with the code recorded before the change.
                        if (value.DataType == 0)
                        {
                            // The stored lists are cloned again here so that later edits to the
                            // live data cannot alter what stays in the undo history.
                            ebLocationR.Add((((List<Object>)pvh.OldValue.ObjectValue)[0] as PjEdgeBlendingAdjustData).Clone());
                            ebLocationR.Add((((List<Object>)pvh.OldValue.ObjectValue)[1] as PjEdgeBlendingAdjustData).Clone());
                            isOldGeometryChecked = (bool)((List<Object>)pvh.OldValue.ObjectValue)[2];
                            // The list layout is fixed by SetUndoHistoryData: index 0 adjust data,
                            // 1 history data, 2 geometry flag, 3 send code as uint. Changing that
                            // order or the boxed types breaks these casts.
                            SEND_CODE = (uint)((List<Object>)pvh.OldValue.ObjectValue)[3];
                        }
                        else
                        {
                            ebLocationR.Add((((List<Object>)pvh.NewValue.ObjectValue)[0] as PjEdgeBlendingAdjustData).Clone());
                            ebLocationR.Add((((List<Object>)pvh.NewValue.ObjectValue)[1] as PjEdgeBlendingAdjustData).Clone());
                            isOldGeometryChecked = (bool)((List<Object>)pvh.NewValue.ObjectValue)[2];
                            SEND_CODE = (uint)((List<Object>)pvh.OldValue.ObjectValue)[3];
                        }

                        // Kept before the live data is replaced, so the width and keystone checks
                        // below can compare the restored values with the ones just shown.
                        undoOldEbAdjustData = _ebAdjustData.Clone();

                        _ebAdjustData = ebLocationR[0].Clone();
                        // The page view model shares the same instance rather than a copy, so both
                        // see later edits.
                        _edgeBlendingPageVM._ebAdjustData = _ebAdjustData;

                        // Only the first history entry is overwritten, and only when one exists.
                        // The two assignments below still read element 0, so an empty list throws
                        // there.
                        if (pjObject.AdjustInfo.PjEbHistory.PjadjustDataList.Count > 0)
                        {
                            AdjustData blackLevelData = ebLocationR[1].Clone();
                            blackLevelData.AdjustDataType = AdjustDataTypes.OnsiteEbBlackLevelData;
                            pjObject.AdjustInfo.PjEbHistory.PjadjustDataList[0] = blackLevelData;
                        }

                        _edgeBlendingPageVM._ebAdjustDataHistory = (PjEdgeBlendingAdjustData)pjObject.AdjustInfo.PjEbHistory.PjadjustDataList[0];
                        edgeBlendBLDataHistory = (PjEdgeBlendingAdjustData)pjObject.AdjustInfo.PjEbHistory.PjadjustDataList[0];
                    }
                    // The undo manager stays locked while values are resent, so property changes
                    // made by the resend are not recorded as new history.
                    IsInit = false;
                    UndoUtils.Lock();
                    if (pvh.GetType().Name.Equals("UndoPropertyValue"))
                    {
                        // The first send uses the restored code. The branches below may send once
                        // more with a partner code when a width or keystone area actually changed,
                        // because the linked opposite value has to be resent as well.
                        SendDataMode(0);
                        // RはB値を、Bは対向のR値を連動して値を変更する、太さを水平、垂直、線で再送信する
                        if ((SEND_CODE.Equals(25104) || SEND_CODE.Equals(25301))
                            && _ebAdjustData.BlLocationR.BlackBorderWidth != undoOldEbAdjustData.BlLocationR.BlackBorderWidth)
                        {
                            // For example, a recorded code of 25104 whose right border width
                            // differs from the value before undo is resent as 25301. At most one
                            // width branch runs per entry.
                            SEND_CODE = 25301;
                            SendDataMode(0);
                        }
                        else if ((SEND_CODE.Equals(25304) || SEND_CODE.Equals(25101))
                            && _ebAdjustData.BlLocationL.BlackBorderWidth != undoOldEbAdjustData.BlLocationL.BlackBorderWidth)
                        {
                            SEND_CODE = 25101;
                            SendDataMode(0);
                        }
                        else if ((SEND_CODE.Equals(25204) || SEND_CODE.Equals(25401))
                            && _ebAdjustData.BlLocationB.BlackBorderWidth != undoOldEbAdjustData.BlLocationB.BlackBorderWidth)
                        {
                            SEND_CODE = 25401;
                            SendDataMode(0);
                        }
                        else if ((SEND_CODE.Equals(25404) || SEND_CODE.Equals(25201))
                            && _ebAdjustData.BlLocationT.BlackBorderWidth != undoOldEbAdjustData.BlLocationT.BlackBorderWidth)
                        {
                            SEND_CODE = 25201;
                            SendDataMode(0);
                        }

                        // RはB値を、Bは対向のR値を連動して値を変更する、台形歪み左右で再送信する
                        if ((SEND_CODE.Equals(24101) || SEND_CODE.Equals(24102))
                            && _ebAdjustData.EbLocationL.KeystoneArea != undoOldEbAdjustData.EbLocationL.KeystoneArea)
                        {
                            // Keystone codes come in pairs and swap with each other, so 24101
                            // becomes 24102 and 24102 becomes 24101, and the other edge of the
                            // same side is resent. The left pair is checked independently of the
                            // chain below it.
                            if (SEND_CODE.Equals(24101))
                            {
                                SEND_CODE = 24102;
                            }
                            else
                            {
                                SEND_CODE = 24101;
                            }
                            SendDataMode(0);
                        }
                        else if ((SEND_CODE.Equals(24301) || SEND_CODE.Equals(24302))
                            && _ebAdjustData.EbLocationR.KeystoneArea != undoOldEbAdjustData.EbLocationR.KeystoneArea)
                        {
                            if (SEND_CODE.Equals(24301))
                            {
                                SEND_CODE = 24302;
                            }
                            else
                            {
                                SEND_CODE = 24301;
                            }
                            SendDataMode(0);
                        }
                        // RはB値を、Bは対向のR値を連動して値を変更する、台形歪み上下で再送信する
                        else if ((SEND_CODE.Equals(24201) || SEND_CODE.Equals(24202))
                            && _ebAdjustData.EbLocationT.KeystoneArea != undoOldEbAdjustData.EbLocationT.KeystoneArea)
                        {
                            if (SEND_CODE.Equals(24201))
                            {
                                SEND_CODE = 24202;
                            }
                            else
                            {
                                SEND_CODE = 24201;
                            }
                            SendDataMode(0);
                        }
                        else if ((SEND_CODE.Equals(24401) || SEND_CODE.Equals(24402))
                            && _ebAdjustData.EbLocationB.KeystoneArea != undoOldEbAdjustData.EbLocationB.KeystoneArea)
                        {
                            if (SEND_CODE.Equals(24401))
                            {
                                SEND_CODE = 24402;
                            }
                            else
                            {
                                SEND_CODE = 24401;
                            }
                            SendDataMode(0);
                        }
                    }
                    else if (pvh.GetType().Name.Equals("UndoPjProgressPropertyValue"))
                    {
                        // For a reset entry, a geometry flag that differs from the current one is
                        // restored through GeometryChecked. Otherwise all manual black-level
                        // values are sent in one command behind the progress dialog.
                        if (isUndoOldGeometryCheckedValue != isOldGeometryChecked)
                        {
                            GeometryChecked = isOldGeometryChecked;
                        }
                        else
                        {
                            ProgressBarWindow.ShowDialog(() =>
                            {
                                pjController.EdgeBlendingController.Objectid = ObjectId;
                                pjController.EdgeBlendingController.SendProjectorRmiaEBBLAllManualInfoCmd(_ebAdjustData, SEND_CODE, true);
                            });
                        }
                    }

                    // Unlocked before the page refresh, so the refresh runs with history recording
                    // active again.
                    UndoUtils.UnLock();
                    _edgeBlendingPage.RefreshPage(_edgeBlendingPanel.isUndoOrRedo);
                    _edgeBlendingPanel.MakeIndividualData();
                }
            }
            // Cleared once after every entry has been processed, so each refresh inside the loop
            // sees the undo/redo state as it was on entry.
            _edgeBlendingPanel.isUndoOrRedo = false;

            return 1;
        }


        #endregion

        #region Onsite flags
#if false // duplicate piece: the copy built is in ProjectorBlackLevelOnsiteViewModel.cs
        /// <summary>
        /// Changing either flag also raises change notification for IsBlackBorderColorEnable, which
        /// depends on both.
        /// </summary>
        [NotifyPropertyChangedFor(nameof(IsBlackBorderColorEnable))]
        [ObservableProperty]
        public bool _geometryChecked;

        [NotifyPropertyChangedFor(nameof(IsBlackBorderColorEnable))]
        [ObservableProperty]
        public bool _isShowGeometry;

        [ObservableProperty]
        public bool _markersChecked;

        [ObservableProperty]
        public bool _patternChecked;
#endif
        #endregion


        #region Marker screen data
#if false // duplicate piece: the copy built is in ProjectorBlackLevelOnsiteViewModel.cs
        [ObservableProperty]
        public bool _isShowMarker;

        [ObservableProperty]
        public bool _isEnableMarker;
#endif
        #endregion


        #region Edge blending mode data
#if false // duplicate piece: the copy built is in ProjectorBlackLevelOnsiteViewModel.cs
        [ObservableProperty]
        public int _edgeBlendingIdx;

        [ObservableProperty]
        public bool _isFreeShapeMode;

        [ObservableProperty]
        public bool _isSupportPC123;

        [ObservableProperty]
        public int _modeSelectIndex;
#endif
        #endregion
    }
}
