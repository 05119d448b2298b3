/*
 * Runs the edge blending page for one projector output and keeps the stored adjust data, the
 * device and the FmpEdgeBlendingPanel service in step. UpdateShowData must run first: it picks the
 * controller and device index for the chosen output and binds _ebAdjustData to the first entry of
 * that output's EbHistory, creating the entry if needed. After that, each user edit goes through
 * OnPropertyChanged, which writes the value into that shared entry, sends device commands and
 * updates the panel. The _outputChanged and _isPassiveFlg flags switch that handler off while
 * values are restored or reverted. Mode and gamma changes spread to the other outputs in the same
 * content area. For those outputs, ModeChangeForOthers and ApplyAllDeviceGamma load geometry into
 * the native blend library, write a blend image per output and send it with UploadData, while
 * SetMarkerInContentArea and MakeMarkersData project line markers built from each output's stored
 * settings.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages.FMP;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using LorviZa.Controls;
using IIAController.Controller;
using System.Windows;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpEdgeBlendingViewModel : BasePageViewModel
    {
        #region private key define
        /// <summary>
        /// Resource keys for the reset confirmation. All four are passed, in this order, through
        /// LanguageUtils.GetLanguageText to MessageBoxWindow.ShowDialog when an edge is first
        /// turned on.
        /// </summary>
        private const string O_FMP_Msg1 = "O_FMP_Msg1";
        private const string O_FMP_Msg2 = "O_FMP_Msg2";
        private const string GL_Reset = "GL_Reset";
        private const string GL_Cancel = "GL_Cancel";
        #endregion

        #region property
        /// <summary>
        /// Mirrors the device's edge blending switch. A user change reaches the device in
        /// OnPropertyChanged as valueIdx 1 or 0, but only while the panel service can be resolved.
        /// </summary>
        [ObservableProperty]
        private bool _isEbEnable;
        /// <summary>
        /// ModeIdx selects how the blend image is made and is copied to other outputs by
        /// ModeChangeForOthers. MarkerColorIdx is stored as RetouchMarkerColor and passed to the
        /// panel's SetContentAreaMarkerColor.
        /// </summary>
        [ObservableProperty]
        private int _modeIdx, _markerColorIdx;
        /// <summary>
        /// These start as true and hold those defaults only until UpdateShowData restores an output
        /// that has history. They feed EbSetting.Marker and EbSetting.RetouchMarker.
        /// </summary>
        [ObservableProperty]
        private bool _isShowMarkers = true, _isShowRetouchMarkers = true;
        /// <summary>
        /// The four edge toggles map to EbLocationL, T, R and B and to panel LineFlg bits 1, 2, 4
        /// and 8. IsInContents comes from FmpOutputIsLinked and has no case in OnPropertyChanged,
        /// so setting it only notifies bindings.
        /// </summary>
        [ObservableProperty]
        private bool _isShowLeft, _isShowUpper, _isShowRight, _isShowLower, _isInContents;
        /// <summary>
        /// Default width for projected marker lines. MakeMarkersData casts it to ushort for every
        /// line it builds, and the LineWidth handler refreshes markers only for 1 to 10.
        /// </summary>
        [ObservableProperty]
        private int _lineWidth = 3;
        /// <summary>
        /// Static, so every instance of this view model shares these four brushes and the
        /// collection that holds them.
        /// </summary>
        private static ObservableCollection<ColorkItem> markerColors = new ObservableCollection<ColorkItem>
        {
            new ColorkItem { ItemColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFB4FF00"))},
            new ColorkItem { ItemColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF00FFFF"))},
            new ColorkItem { ItemColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFFF8080"))},
            new ColorkItem { ItemColor = new SolidColorBrush((System.Windows.Media.Color)ColorConverter.ConvertFromString("#FFFFB400"))}
        };
        /// <summary>
        /// Starts as the same static collection instance, so a change made through WColorkItems is
        /// seen by every view model that has not replaced it.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ColorkItem> _wColorkItems = markerColors;
        #endregion

        #region field
        /// <summary>
        /// Replaced in UpdateShowData by the controller for the selected output. Every device
        /// command this class sends for the current output goes through the replaced instance.
        /// </summary>
        FmpController _controller = new FmpController();
        /// <summary>
        /// After UpdateShowData this is the same object as the first item in the output's EbHistory
        /// list. Every handler write therefore changes the stored history directly, and
        /// ApplyAllDeviceGamma reads its GammaF as the value to copy to the other outputs.
        /// </summary>
        EdgeBlendingAdjustData _ebAdjustData = new EdgeBlendingAdjustData();
        /// <summary>
        /// Device index of the current output. It is passed to every SetMarker, GetCustomCommand
        /// and SetCustomCommand call made for this output.
        /// </summary>
        private int _outputIndex;
        /// <summary>
        /// ID of the current output. It is used to find the content area and is matched in the
        /// layout loops so that the current output is not treated as one of the others.
        /// </summary>
        private string _outpuObjId = string.Empty;
        /// <summary>
        /// True only while UpdateShowData assigns observable properties from history or from the
        /// device. While it is set, OnPropertyChanged stops right after notifying bindings.
        /// </summary>
        private bool _outputChanged = false;
        /// <summary>
        /// True only for the moment a cancelled edge toggle is set back to false, so that the
        /// nested change does not prompt again or write to the entry.
        /// </summary>
        private bool _isPassiveFlg = false;
        #endregion
        #region method
        /// <summary>
        /// Nothing is set up here. All per-output state is filled in by UpdateShowData.
        /// </summary>
        public FmpEdgeBlendingViewModel()
        {

        }

        /// <summary>
        /// Loads the state for the selected output. The stored first history entry takes priority.
        /// If there is none, only the enable flag is read from the device, and a new entry with the
        /// manual image path is added. Linked outputs get their markers shown first, and this
        /// output's marker is turned off at the end.
        /// </summary>
        public override void UpdateShowData(string strObjId)
        {
            // The base class gets the ID before any local state changes.
            base.UpdateShowData(strObjId);
            _outpuObjId = strObjId;
            // The controller and index are resolved before any device call below, because every
            // later controller call in this method uses them.
            _controller = GetFmpControllerByOutput(strObjId);
            // selected device index
            _outputIndex = GetFmpOutputIndex(strObjId);
            // If the ID does not resolve to an FmpOutput, the method stops here, after only
            // storing the ID, controller and index.
            var outputObject = MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
            if (outputObject != null)
            {
                // Projects markers on the other outputs in the same content area before this
                // output's own state loads. The call blocks until all of those parallel sends
                // finish, and it runs on every path, including the early return below.
                SetMarkerInContentArea(strObjId, true);
                // There are three paths. If history exists, its values are restored. If there is
                // an info container with no history, the device is read and an entry is added. If
                // there is no container, the device is read and a new container is created.
                if (outputObject.FmpAdjustInfoList.Count != 0)
                {
                    if (outputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count != 0)
                    {
                        // _outputChanged has to be set before the observable properties are
                        // assigned. It keeps OnPropertyChanged from sending each restored value
                        // back to the device.
                        _outputChanged = true;
                        // Only index 0 of FmpAdjustInfoList and of AdjustDataList is read. The
                        // cast throws InvalidCastException if that entry is a different AdjustData
                        // type.
                        _ebAdjustData = (EdgeBlendingAdjustData)outputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
                        // These setters still raise PropertyChanged for bindings. The guard only
                        // stops the switch in OnPropertyChanged, so no device command or stored
                        // write follows from them.
                        IsEbEnable = _ebAdjustData.EbSetting.Enable;
                        ModeIdx = _ebAdjustData.EbSetting.ControlMode;
                        LineWidth = _ebAdjustData.EbSetting.LineWidth;
                        IsShowMarkers = _ebAdjustData.EbSetting.Marker;
                        IsShowRetouchMarkers = _ebAdjustData.EbSetting.RetouchMarker;
                        MarkerColorIdx = _ebAdjustData.EbSetting.RetouchMarkerColor;
                        // Only EbLocationL is null-checked here. The other three locations are
                        // read on the assumption that they exist whenever L does.
                        if (_ebAdjustData.EbLocationL != null)
                        {
                            IsShowLeft = _ebAdjustData.EbLocationL.Enable; 
                            IsShowUpper = _ebAdjustData.EbLocationT.Enable;
                            IsShowRight = _ebAdjustData.EbLocationR.Enable;
                            IsShowLower = _ebAdjustData.EbLocationB.Enable;
                        }
                        // Set while the guard is still on. IsInContents has no handler case
                        // anyway.
                        IsInContents = MasterDataManager.Default.FmpOutputIsLinked(strObjId);
                        // The panel is optional. If the service resolves to null, only the
                        // properties are restored and the panel keeps its previous object ID and
                        // mode.
                        var page = IntegratedImageAdjust.App.GetService<FmpEdgeBlendingPanel>();
                        if (page != null)
                        {
                            page.SetObjectId(strObjId);
                            // Retouch markers show only when both flags are on. For example, a
                            // stored RetouchMarker of true with Enable false gives false.
                            page.ShowRetouchMarkersFlg = IsShowRetouchMarkers && IsEbEnable;
                            page.ChangeModeShow(ModeIdx);
                            page.SetContentAreaMarkerColor(MarkerColorIdx);
                        }
                        // The early return skips the SetMarker call at the end of the method, so
                        // an output that has history keeps whatever marker it already shows.
                        _outputChanged = false;
                        return;
                    }

                    // read box and set all UI by box value
                    var enable = _controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", _outputIndex);
                    // The guard comes after the device read but before the first property
                    // assignment, which is the point where a handler could otherwise run.
                    _outputChanged = true;
                    if (enable != null)
                    {
                        // Any non-zero valueIdx counts as enabled. For example, 1 gives true and 0
                        // gives false.
                        IsEbEnable = (enable.Value.valueIdx != 0);
                    }
                    // The guard is still set here, so this assignment only notifies bindings.
                    IsInContents = MasterDataManager.Default.FmpOutputIsLinked(strObjId);
                    _outputChanged = false;

                    // This _ebAdjustData object is the same reference that gets added to the
                    // history list, so later edits made through the property handlers land in that
                    // stored entry.
                    _ebAdjustData = new EdgeBlendingAdjustData();
                    // All four locations are created so that the edge handlers can set Enable on
                    // L, T, R and B and MakeMarkersData can read them.
                    _ebAdjustData.EbLocationL = new EdgeBlendingLocation();
                    _ebAdjustData.EbLocationT = new EdgeBlendingLocation();
                    _ebAdjustData.EbLocationR = new EdgeBlendingLocation();
                    _ebAdjustData.EbLocationB = new EdgeBlendingLocation();
                    // Only the enable flag is taken from the device. The new entry's other
                    // settings keep their EdgeBlendingAdjustData defaults.
                    _ebAdjustData.EbSetting.Enable = IsEbEnable;
                    // The manual-mode image name. ModeChangeForOthers joins such names to an
                    // output's FMP space folder to build the full image path.
                    _ebAdjustData.ImagePath = "manual_Edgeblending.png";
                    AdjustData adjustData = _ebAdjustData;
                    adjustData.AdjustDataType = Model.AdjustDataTypes.EdgeBlendingData;
                    // The history is marked as holding edge blending data before the entry is
                    // appended.
                    outputObject.FmpAdjustInfoList[0].EbHistory.CurrentAdjustDataType = Model.AdjustDataTypes.EdgeBlendingData;
                    // The list was empty on this path, so the new entry becomes index 0, which is
                    // the only index that later reads use.
                    outputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Add(adjustData);
                }
                else
                {
                    // read box and set all UI by box value
                    var enable = _controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", _outputIndex);
                    // The guard is set after the read and before IsEbEnable is assigned, for the
                    // same reason as in the other path.
                    _outputChanged = true;
                    if (enable != null)
                    {
                        IsEbEnable = (enable.Value.valueIdx != 0);
                    }
                    IsInContents = MasterDataManager.Default.FmpOutputIsLinked(strObjId);
                    _outputChanged = false;

                    // The entry is built the same way as in the branch above, then wrapped in a
                    // new container instead of being added to an existing one.
                    _ebAdjustData = new EdgeBlendingAdjustData();
                    _ebAdjustData.EbLocationL = new EdgeBlendingLocation();
                    _ebAdjustData.EbLocationT = new EdgeBlendingLocation();
                    _ebAdjustData.EbLocationR = new EdgeBlendingLocation();
                    _ebAdjustData.EbLocationB = new EdgeBlendingLocation();
                    _ebAdjustData.EbSetting.Enable = IsEbEnable;
                    _ebAdjustData.ImagePath = "manual_Edgeblending.png";
                    AdjustData adjustData = _ebAdjustData;
                    adjustData.AdjustDataType = Model.AdjustDataTypes.EdgeBlendingData;
                    // A new container holds the entry. It becomes index 0 only if
                    // FmpAdjustInfoList is empty, which is true on this path.
                    FmpAdjustInformation adjustInfo = new FmpAdjustInformation();
                    adjustInfo.EbHistory.CurrentAdjustDataType = Model.AdjustDataTypes.EdgeBlendingData;
                    adjustInfo.EbHistory.AdjustDataList.Add(adjustData);
                    // The container is appended to the output's list, which makes it the one every
                    // later read at index 0 finds.
                    outputObject.FmpAdjustInfoList.Add(adjustInfo);
                }
                // Reached only on the two paths that create a new entry. It clears this output's
                // own projected markers, while the other linked outputs keep the markers shown
                // above.
                _controller.SetMarker(_outputIndex, false);
            }
        }

        /// <summary>
        /// Generated setters call this only when a value actually changes, so assigning the current
        /// value again never reaches the switch. The switch writes each change into _ebAdjustData
        /// and then drives the device and the panel.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Runs first, so bindings see the new value even when the guard below returns early.
            base.OnPropertyChanged(e);
            // While the output is loading, or while a cancelled edge toggle is being turned back,
            // property changes must not write to _ebAdjustData or send commands to the device.
            // Without this guard, every value restored from history would be pushed back out
            // again.
            if (_outputChanged || _isPassiveFlg) { return; }
            // The panel is looked up on every change. Most cases still update _ebAdjustData and
            // some device state when it is null, but skip all panel work.
            var pageMarkers = IntegratedImageAdjust.App.GetService<FmpEdgeBlendingPanel>();

            switch (e.PropertyName)
            {
                // Turning blending on or off also decides whether the edge areas come back from
                // LineFlg and whether the background image is shown.
                case "IsEbEnable":
                    // Stored even when the panel is missing, in which case the device switch
                    // command below is not sent.
                    _ebAdjustData.EbSetting.Enable = IsEbEnable;
                    // Projected markers are cleared when either flag is off. When both are on,
                    // they are redrawn later by UpdateProjectingMarkers instead.
                    if (!IsEbEnable || !IsShowMarkers)
                    {
                        _controller.SetMarker(_outputIndex, false);
                    }
                    if (pageMarkers != null)
                    {
                        pageMarkers.ShowRetouchMarkersFlg = IsShowRetouchMarkers && IsEbEnable;
                        // The device enable command is sent only inside this panel check, after
                        // the retouch marker flag has been updated.
                        _controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", _outputIndex, new IIAPjCmdValueSet { valueIdx = IsEbEnable ? 1 : 0 });

                        if (IsEbEnable)
                        {
                            // In the other modes the areas stay as they are when blending is
                            // turned on. Only manual mode rebuilds them from LineFlg.
                            if (ModeIdx == 0)
                            {
                                // LineFlg is a bitmask of the edges: 1 is left, 2 is upper, 4 is
                                // right and 8 is lower. For example, 5 turns on the left and right
                                // areas. Only manual mode, index 0, restores the areas from it.
                                pageMarkers.SetEdgeBlendingAreaEnable(0, (pageMarkers.LineFlg & 1) != 0);
                                pageMarkers.SetEdgeBlendingAreaEnable(1, (pageMarkers.LineFlg & 2) != 0);
                                pageMarkers.SetEdgeBlendingAreaEnable(2, (pageMarkers.LineFlg & 4) != 0);
                                pageMarkers.SetEdgeBlendingAreaEnable(3, (pageMarkers.LineFlg & 8) != 0);
                            }
                            // The color is applied before the redraw, so the projected markers use
                            // the current MarkerColorIdx.
                            pageMarkers.SetContentAreaMarkerColor(MarkerColorIdx);
                            pageMarkers.UpdateProjectingMarkers();
                        }
                        else
                        {
                            // All four areas are hidden, but LineFlg is left unchanged, so turning
                            // blending back on in manual mode brings back the same edges.
                            pageMarkers.SetEdgeBlendingAreaEnable(0, false);
                            pageMarkers.SetEdgeBlendingAreaEnable(1, false);
                            pageMarkers.SetEdgeBlendingAreaEnable(2, false);
                            pageMarkers.SetEdgeBlendingAreaEnable(3, false);
                        }
                        // The background image follows the enable state, and ChangeModeShow then
                        // updates the panel for the current mode.
                        pageMarkers.SetBackgroundImage(IsEbEnable);
                        pageMarkers.ChangeModeShow(ModeIdx);
                    }
                    break;
                // The mode indices are 0 for manual, 1 for content-based and anything else for
                // retouch. Modes 0 and 1 upload a blend image. Retouch resets the marker position
                // and color instead. After any mode change, the same mode is applied to the linked
                // outputs.
                case "ModeIdx":
                    // Stored before the panel check, so the mode is saved even when the panel
                    // cannot be resolved.
                    _ebAdjustData.EbSetting.ControlMode = ModeIdx;
                    if (pageMarkers != null)
                    {
                        if (ModeIdx == 0)
                        {
                            // ImagePath names the file that UploadData and ModeChangeForOthers
                            // look for in the output's FMP space.
                            _ebAdjustData.ImagePath = "manual_Edgeblending.png";
                            // Edge areas come back from the LineFlg bits. For example, a LineFlg
                            // of 10 turns on the upper and lower areas.
                            pageMarkers.SetEdgeBlendingAreaEnable(0, (pageMarkers.LineFlg & 1) != 0);
                            pageMarkers.SetEdgeBlendingAreaEnable(1, (pageMarkers.LineFlg & 2) != 0);
                            pageMarkers.SetEdgeBlendingAreaEnable(2, (pageMarkers.LineFlg & 4) != 0);
                            pageMarkers.SetEdgeBlendingAreaEnable(3, (pageMarkers.LineFlg & 8) != 0);
                            if (IsShowMarkers)
                            {
                                pageMarkers.UpdateProjectingMarkers();
                            }
                            else
                            {
                                _controller.SetMarker(_outputIndex, false);
                            }
                            // The background is shown and the panel's own UploadData sends this
                            // output's image.
                            pageMarkers.SetBackgroundImage(true);
                            pageMarkers.UploadData();
                        }
                        else if (ModeIdx == 1)
                        {
                            // The content-based image name. ModeChangeForOthers renders a file
                            // with this name through the native library when it is missing.
                            _ebAdjustData.ImagePath = "ContentEdgeBlend.png";
                            pageMarkers.SetEdgeBlendingAreaEnable(0, false);
                            pageMarkers.SetEdgeBlendingAreaEnable(1, false);
                            pageMarkers.SetEdgeBlendingAreaEnable(2, false);
                            pageMarkers.SetEdgeBlendingAreaEnable(3, false);
                            // Markers are cleared if either kind is showing. When both are off, no
                            // SetMarker command is sent.
                            if (IsShowMarkers || IsShowRetouchMarkers)
                            {
                                _controller.SetMarker(_outputIndex, false);
                            }
                            pageMarkers.SetBackgroundImage(true);
                            pageMarkers.UploadData();
                        }
                        else
                        {
                            // Setting IsShowRetouchMarkers and MarkerColorIdx here raises nested
                            // OnPropertyChanged calls for those properties, and their handlers run
                            // before the lines that follow.
                            IsShowRetouchMarkers = true;
                            // The marker position and color are reset on the stored entry
                            // directly. The nested MarkerColorIdx change below raises its handler
                            // only if the index was not already 0.
                            _ebAdjustData.EbSetting.RetouchMarkerX = _ebAdjustData.EbSetting.RetouchMarkerY = 0;
                            _ebAdjustData.EbSetting.RetouchMarkerColor = 0;
                            MarkerColorIdx = 0;
                            pageMarkers.SetEdgeBlendingAreaEnable(0, false);
                            pageMarkers.SetEdgeBlendingAreaEnable(1, false);
                            pageMarkers.SetEdgeBlendingAreaEnable(2, false);
                            pageMarkers.SetEdgeBlendingAreaEnable(3, false);
                            // The panel color is set from MarkerColorIdx, which the assignment
                            // above has just made 0.
                            pageMarkers.SetContentAreaMarkerColor(MarkerColorIdx);
                            if (IsShowRetouchMarkers)
                            {
                                pageMarkers.UpdateProjectingMarkers();
                            }
                            else
                            {
                                _controller.SetMarker(_outputIndex, false);
                            }
                        }

                        // The panel mode view is updated before the other outputs are changed, and
                        // the change spreads only when the panel is available.
                        pageMarkers.ChangeModeShow(ModeIdx);
                        ModeChangeForOthers();
                    }
                    break;
                case "LineWidth":
                    // Stored before the range check, so an out-of-range width still reaches the
                    // entry and, through MakeMarkersData, the other outputs' markers.
                    _ebAdjustData.EbSetting.LineWidth = LineWidth;
                    // Projected markers are only refreshed for widths from 1 to 10. A value
                    // outside that range is still stored in the setting.
                    if (pageMarkers != null && LineWidth > 0 && LineWidth < 11)
                    {
                        pageMarkers.UpdateProjectingMarkers();
                    }
                    break;
                case "IsShowMarkers":
                    // The stored flag follows the toggle. MakeMarkersData reads it to decide
                    // whether linked outputs get any lines.
                    _ebAdjustData.EbSetting.Marker = IsShowMarkers;
                    if (!IsEbEnable || !IsShowMarkers)
                    {
                        _controller.SetMarker(_outputIndex, false);
                    }
                    if (pageMarkers != null)
                    {
                        // The panel flag is updated on both on and off, but a redraw is requested
                        // only when markers are turned on.
                        pageMarkers.ShowMarkersFlg = IsShowMarkers;
                        if (IsShowMarkers)
                        {
                            pageMarkers.UpdateProjectingMarkers();
                        }
                    }
                    break;
                case "IsShowRetouchMarkers":
                    // Stored before anything else, so MakeMarkersData and later restores see the
                    // new value.
                    _ebAdjustData.EbSetting.RetouchMarker = IsShowRetouchMarkers;
                    if (!IsEbEnable || !IsShowRetouchMarkers)
                    {
                        _controller.SetMarker(_outputIndex, false);
                        // The null-conditional calls let the device-side clear happen even when
                        // the panel is missing.
                        pageMarkers?.SetContentAreaMarkerShow(false);
                    }
                    else
                    {
                        // Turning retouch markers back on puts the marker back at position 0,0
                        // with color index 0.
                        _ebAdjustData.EbSetting.RetouchMarkerX = _ebAdjustData.EbSetting.RetouchMarkerY = 0;
                        _ebAdjustData.EbSetting.RetouchMarkerColor = 0;
                        pageMarkers?.SetContentAreaMarkerShow(true);
                        pageMarkers?.SelectMarkerMode();
                        pageMarkers?.SetContentAreaMarkerColor(MarkerColorIdx);
                    }
                    if (pageMarkers != null)
                    {
                        // As on restore, retouch markers are drawn only when blending is also on.
                        pageMarkers.ShowRetouchMarkersFlg = IsShowRetouchMarkers && IsEbEnable;
                        if (IsShowRetouchMarkers)
                        {
                            pageMarkers.UpdateProjectingMarkers();
                        }
                    }
                    break;
                case "IsShowLeft":
                    // The first time any edge is enabled, the user is asked to confirm a reset,
                    // and ReloadFlg records that this has been done. The four edge cases share
                    // this flag, so the prompt appears only once per adjust data.
                    if (IsShowLeft && !_ebAdjustData.ReloadFlg)
                    {
                        bool? result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText(O_FMP_Msg1), LanguageUtils.GetLanguageText(O_FMP_Msg2), LanguageUtils.GetLanguageText(GL_Reset), LanguageUtils.GetLanguageText(GL_Cancel));
                        // This only counts as a cancel when the dialog returns false. If it
                        // returns null, the code carries on as though the user had confirmed.
                        if (result == false)
                        {
                            // The toggle is put back while _isPassiveFlg is set, so the nested
                            // change notification returns at once and does not prompt or store
                            // anything.
                            _isPassiveFlg = true;
                            IsShowLeft = false;
                            _isPassiveFlg = false;
                            return;
                        }
                        _ebAdjustData.ReloadFlg = true;
                    }
                    // Reached on confirm, on a null result, or when turning the edge off, which
                    // never prompts. A cancel returns before this line, so nothing is stored.
                    _ebAdjustData.EbLocationL.Enable = IsShowLeft;
                    if (pageMarkers != null)
                    {
                        if (IsShowLeft)
                        {
                            // Sets bit 0 and leaves the others alone. For example, a LineFlg of 4
                            // becomes 5.
                            pageMarkers.LineFlg |= 1;
                            pageMarkers.SetEdgeBlendingAreaEnable(0, true);
                        }
                        else
                        {
                            // Clears only bit 0. For example, a LineFlg of 5 becomes 4.
                            pageMarkers.LineFlg &= ~1;
                            pageMarkers.SetEdgeBlendingAreaEnable(0, false);
                        }
                        // Markers are redrawn before the per-edge blending is recalculated, on
                        // both on and off.
                        pageMarkers.UpdateProjectingMarkers();
                        pageMarkers.CalcIndividualBlending();
                    }
                    break;
                // Same prompt, revert and shared ReloadFlg as the left edge, using LineFlg bit 2
                // and area index 1.
                case "IsShowUpper":
                    if (IsShowUpper && !_ebAdjustData.ReloadFlg)
                    {
                        bool? result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText(O_FMP_Msg1), LanguageUtils.GetLanguageText(O_FMP_Msg2), LanguageUtils.GetLanguageText(GL_Reset), LanguageUtils.GetLanguageText(GL_Cancel));
                        if (result == false)
                        {
                            _isPassiveFlg = true;
                            IsShowUpper = false;
                            _isPassiveFlg = false;
                            return;
                        }
                        _ebAdjustData.ReloadFlg = true;
                    }
                    // Written only after the prompt passes, the same way as for the left edge.
                    _ebAdjustData.EbLocationT.Enable = IsShowUpper;
                    if (pageMarkers != null)
                    {
                        if (IsShowUpper)
                        {
                            // Sets bit 1 without touching the others. For example, 1 becomes 3.
                            pageMarkers.LineFlg |= 2;
                            pageMarkers.SetEdgeBlendingAreaEnable(1, true);
                        }
                        else
                        {
                            // Clears bit 1 only. For example, 3 becomes 1.
                            pageMarkers.LineFlg &= ~2;
                            pageMarkers.SetEdgeBlendingAreaEnable(1, false);
                        }
                        pageMarkers.UpdateProjectingMarkers();
                        pageMarkers.CalcIndividualBlending();
                    }
                    break;
                // Same prompt, revert and shared ReloadFlg as the left edge, using LineFlg bit 4
                // and area index 2.
                case "IsShowRight":
                    if (IsShowRight && !_ebAdjustData.ReloadFlg)
                    {
                        bool? result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText(O_FMP_Msg1), LanguageUtils.GetLanguageText(O_FMP_Msg2), LanguageUtils.GetLanguageText(GL_Reset), LanguageUtils.GetLanguageText(GL_Cancel));
                        if (result == false)
                        {
                            _isPassiveFlg = true;
                            IsShowRight = false;
                            _isPassiveFlg = false;
                            return;
                        }
                        _ebAdjustData.ReloadFlg = true;
                    }
                    // Written only after the prompt passes.
                    _ebAdjustData.EbLocationR.Enable = IsShowRight;
                    if (pageMarkers != null)
                    {
                        if (IsShowRight)
                        {
                            // Sets bit 2. For example, 3 becomes 7.
                            pageMarkers.LineFlg |= 4;
                            pageMarkers.SetEdgeBlendingAreaEnable(2, true);
                        }
                        else
                        {
                            // Clears bit 2 only. For example, 7 becomes 3.
                            pageMarkers.LineFlg &= ~4;
                            pageMarkers.SetEdgeBlendingAreaEnable(2, false);
                        }
                        pageMarkers.UpdateProjectingMarkers();
                        pageMarkers.CalcIndividualBlending();
                    }
                    break;
                // Same prompt, revert and shared ReloadFlg as the left edge, using LineFlg bit 8
                // and area index 3.
                case "IsShowLower":
                    if (IsShowLower && !_ebAdjustData.ReloadFlg)
                    {
                        bool? result = MessageBoxWindow.ShowDialog(null, LanguageUtils.GetLanguageText(O_FMP_Msg1), LanguageUtils.GetLanguageText(O_FMP_Msg2), LanguageUtils.GetLanguageText(GL_Reset), LanguageUtils.GetLanguageText(GL_Cancel));
                        if (result == false)
                        {
                            _isPassiveFlg = true;
                            IsShowLower = false;
                            _isPassiveFlg = false;
                            return;
                        }
                        _ebAdjustData.ReloadFlg = true;
                    }
                    // Written only after the prompt passes.
                    _ebAdjustData.EbLocationB.Enable = IsShowLower;
                    if (pageMarkers != null)
                    {
                        if (IsShowLower)
                        {
                            // Sets bit 3. For example, 7 becomes 15, with all four edges on.
                            pageMarkers.LineFlg |= 8;
                            pageMarkers.SetEdgeBlendingAreaEnable(3, true);
                        }
                        else
                        {
                            // Clears bit 3 only. For example, 15 becomes 7.
                            pageMarkers.LineFlg &= ~8;
                            pageMarkers.SetEdgeBlendingAreaEnable(3, false);
                        }
                        pageMarkers.UpdateProjectingMarkers();
                        pageMarkers.CalcIndividualBlending();
                    }
                    break;
                case "MarkerColorIdx":
                    // Stored before the panel check. Retouch mode and the retouch marker handler
                    // also reset this stored color to 0 on their own.
                    _ebAdjustData.EbSetting.RetouchMarkerColor = MarkerColorIdx;
                    if (pageMarkers != null)
                    {
                        // The panel gets the color every time, but the projected markers are
                        // refreshed only while retouch markers are on.
                        pageMarkers.SetContentAreaMarkerColor(MarkerColorIdx);
                        if (IsShowRetouchMarkers)
                        {
                            pageMarkers.UpdateProjectingMarkers();
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Applies the current ModeIdx to every other output in the content area and regenerates or
        /// uploads its blend image. The work runs inside a progress dialog. In content mode, 1, the
        /// geometry for every linked output is loaded first, because the native blend is computed
        /// across the whole layout.
        /// </summary>
        private void ModeChangeForOthers()
        {
            // If the output belongs to no content area, no other output is changed.
            var contents = MasterDataManager.Default.GetContentAreasByFmpOutputId(_outpuObjId);
            if (contents != null)
            {
                // All device and native work for the other outputs runs inside the delegate given
                // to the progress dialog.
                ProgressBarWindow.ShowDialog(() =>
                {
                    // A new native library context is created for each mode change. par is passed
                    // to every native call and released at the end of the delegate.
                    IIAAutoEdgeBlendNative nativeFMP = new IIAAutoEdgeBlendNative();
                    IntPtr par = nativeFMP.InitLibrary();

                    var geoObjDataList = new List<IntPtr>();
                    // Position of each output's geometry in geoObjDataList, keyed by output ID.
                    var geoIndexMap = new Dictionary<string, int>();
                    // index is the output's position in PjLayoutList. It is increased on every
                    // skip path too, so it stays in step with the layout order.
                    int index = 0;
                    // Geometry is loaded only for content mode. In the other modes geoObjDataList
                    // stays empty and no native render runs.
                    if (ModeIdx == 1)
                    {
                        // This loop includes the current output, so its geometry is part of the
                        // set that each other output's blend is computed against.
                        foreach (var pj in contents.PjLayoutInfo.PjLayoutList)
                        {
                            // Layout entries with no device are skipped, and only the first device
                            // ID of each entry is used.
                            if (pj.DevicseID.Count <= 0)
                            {
                                continue;
                            }
                            var key = pj.DevicseID[0];
                            var fmpOp = MasterDataManager.Default.GetObject(key) as FmpOutput;
                            if (fmpOp == null)
                            {
                                continue;
                            }
                            // GetFmpSpace is used as a directory prefix with no separator added,
                            // so it has to end with one.
                            var folderPath = $@"{ProjectManager.GetInstance().GetFmpSpace(fmpOp)}manual_Geo.obj";
                            IntPtr pGeoObj = nativeFMP.LoadGeoObjDataFromFile(par, folderPath, ref IIAAutoEdgeBlendNative.DefaultTblSize);
                            if (pGeoObj != IntPtr.Zero)
                            {
                                RmiaUnitSize size = new RmiaUnitSize();
                                size.HorSize = fmpOp.FmpInfo.ResolutionInfo.Width;
                                size.VerSize = fmpOp.FmpInfo.ResolutionInfo.Height;
                                nativeFMP.SetGeoObjDataPjResolution(par, pGeoObj, ref size);
                                // The map records the position the handle is about to take. For
                                // example, with two handles already loaded, the third output maps
                                // to 2.
                                geoIndexMap[key] = geoObjDataList.Count;
                                geoObjDataList.Add(pGeoObj);
                            }
                        }
                    }

                    // The second pass visits each layout entry again and updates only the outputs
                    // other than the current one.
                    foreach (var pj in contents.PjLayoutInfo.PjLayoutList)
                    {
                        if (pj.DevicseID.Count <= 0)
                        {
                            index++;
                            continue;
                        }
                        var key = pj.DevicseID[0];
                        // The current output is skipped because its mode and image were already
                        // handled by the ModeIdx case.
                        if (_outpuObjId.Equals(key))
                        {
                            index++;
                            continue;
                        }
                        // The controller and device index for the other output are resolved before
                        // it is known whether the output object exists.
                        var controller = GetFmpControllerByOutput(key);
                        int outputIndex = GetFmpOutputIndex(key);
                        var outputObject = MasterDataManager.Default.GetObject(key) as FmpOutput;
                        if (outputObject == null)
                        {
                            index++;
                            continue;
                        }
                        // This default object is used only on the two creation paths. The history
                        // path replaces it with the stored entry.
                        var ebAdjustData = new EdgeBlendingAdjustData();
                        if (outputObject.FmpAdjustInfoList.Count != 0)
                        {
                            if (outputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count != 0)
                            {
                                // The stored entry itself is taken, not a copy, so the mode and
                                // path changes below land in that output's history.
                                ebAdjustData = (EdgeBlendingAdjustData)outputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
                                // Only the mode changes. The output's Enable flag and edge
                                // locations stay as stored.
                                ebAdjustData.EbSetting.ControlMode = ModeIdx;
                                if (ModeIdx == 0)
                                {
                                    ebAdjustData.ImagePath = "manual_Edgeblending.png";
                                }
                                else if (ModeIdx == 1)
                                {
                                    ebAdjustData.ImagePath = "ContentEdgeBlend.png";
                                }
                                else
                                {
                                    // Retouch mode resets the marker position and color but keeps
                                    // the stored ImagePath.
                                    ebAdjustData.EbSetting.RetouchMarkerX = ebAdjustData.EbSetting.RetouchMarkerY = 0;
                                    ebAdjustData.EbSetting.RetouchMarkerColor = 0;
                                }                                
                            }
                            else
                            {
                                // An output that has an info container but no history gets a fresh
                                // entry. Its enable flag is read from the device and its four edge
                                // locations are empty.
                                var enable = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex);
                                if (enable != null)
                                {
                                    // A non-zero device value means enabled. On a null reply the
                                    // flag keeps the EbSetting default.
                                    ebAdjustData.EbSetting.Enable = (enable.Value.valueIdx != 0);
                                }
                                ebAdjustData.EbSetting.ControlMode = ModeIdx;
                                ebAdjustData.EbLocationL = new EdgeBlendingLocation();
                                ebAdjustData.EbLocationT = new EdgeBlendingLocation();
                                ebAdjustData.EbLocationR = new EdgeBlendingLocation();
                                ebAdjustData.EbLocationB = new EdgeBlendingLocation();
                                if (ModeIdx == 0)
                                {
                                    ebAdjustData.ImagePath = "manual_Edgeblending.png";
                                }
                                else if (ModeIdx == 1)
                                {
                                    ebAdjustData.ImagePath = "ContentEdgeBlend.png";
                                }
                                else
                                {
                                    ebAdjustData.EbSetting.RetouchMarkerX = ebAdjustData.EbSetting.RetouchMarkerY = 0;
                                    ebAdjustData.EbSetting.RetouchMarkerColor = 0;
                                }
                                // The entry is tagged and appended to the existing container, so
                                // it becomes index 0 of that container's empty history.
                                AdjustData adjustData = ebAdjustData;
                                adjustData.AdjustDataType = Model.AdjustDataTypes.EdgeBlendingData;
                                outputObject.FmpAdjustInfoList[0].EbHistory.CurrentAdjustDataType = Model.AdjustDataTypes.EdgeBlendingData;
                                outputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Add(adjustData);
                            }
                        }
                        else
                        {
                            // No container exists yet. The device is read and a new container
                            // holding the fresh entry is appended to the output.
                            var enable = controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING", outputIndex);
                            if (enable != null)
                            {
                                ebAdjustData.EbSetting.Enable = (enable.Value.valueIdx != 0);
                            }
                            ebAdjustData.EbSetting.ControlMode = ModeIdx;
                            ebAdjustData.EbLocationL = new EdgeBlendingLocation();
                            ebAdjustData.EbLocationT = new EdgeBlendingLocation();
                            ebAdjustData.EbLocationR = new EdgeBlendingLocation();
                            ebAdjustData.EbLocationB = new EdgeBlendingLocation();
                            if (ModeIdx == 0)
                            {
                                ebAdjustData.ImagePath = "manual_Edgeblending.png";
                            }
                            else if (ModeIdx == 1)
                            {
                                ebAdjustData.ImagePath = "ContentEdgeBlend.png";
                            }
                            else
                            {
                                ebAdjustData.EbSetting.RetouchMarkerX = ebAdjustData.EbSetting.RetouchMarkerY = 0;
                                ebAdjustData.EbSetting.RetouchMarkerColor = 0;
                            }
                            AdjustData adjustData = ebAdjustData;
                            adjustData.AdjustDataType = Model.AdjustDataTypes.EdgeBlendingData;
                            FmpAdjustInformation adjustInfo = new FmpAdjustInformation();
                            adjustInfo.EbHistory.CurrentAdjustDataType = Model.AdjustDataTypes.EdgeBlendingData;
                            adjustInfo.EbHistory.AdjustDataList.Add(adjustData);
                            outputObject.FmpAdjustInfoList.Add(adjustInfo);
                        }

                        // Disabled outputs get only the stored mode update. No image is written,
                        // no marker is cleared and nothing is uploaded.
                        if (ebAdjustData.EbSetting.Enable)
                        {
                            // The full image path is the output's FMP space joined directly to the
                            // mode's image name, the same way UploadData expects it.
                            var file = $@"{ProjectManager.GetInstance().GetFmpSpace(outputObject)}{ebAdjustData.ImagePath}"; 
                            // An existing image file is reused. An image is only created when the
                            // file is missing: manual mode downloads data type 3 from the device,
                            // and content mode renders it natively. Retouch mode creates nothing
                            // and uploads nothing.
                            if (!File.Exists(file))
                            {
                                if (ModeIdx == 0)
                                {
                                    var download = new IIAFmpCgiContent();
                                    download = controller.DownloadData(outputIndex, 3);
                                    // Only the first returned record is written. If the download
                                    // is null or empty, no file is made, and UploadData later
                                    // sends nothing.
                                    if (download != null && download.FmpCgiDataList.Count() > 0)
                                    {
                                        using (MemoryStream src = new MemoryStream(download.FmpCgiDataList[0].Data))
                                        using (FileStream dst = File.Create(file))
                                            src.CopyTo(dst);
                                    }
                                }
                                else if (ModeIdx == 1)
                                {
                                    // The whole geometry list is passed together with this
                                    // output's position in it, so the native render sees every
                                    // loaded output of the layout.
                                    if (geoObjDataList.Count > 0 && geoIndexMap.TryGetValue(key, out int geoIndex))
                                    { 
                                        // If this output's geometry did not load, no image is
                                        // rendered. The later upload then does nothing, because
                                        // UploadData checks that the file exists.
                                        nativeFMP.RunAutoEdgeBlendOne(par, geoObjDataList.ToArray(), (uint)geoObjDataList.Count, ebAdjustData.EbGamma.GammaF, true, true, file, geoIndex);
                                    }
                                }
                            }
                            // Projected markers are cleared on every enabled output, including in
                            // retouch mode, where no image is uploaded.
                            controller.SetMarker(outputIndex, false);
                            if (ModeIdx == 0 || ModeIdx == 1)
                            {
                                // The file is uploaded only for manual and content modes.
                                // UploadData does nothing if the file is still missing.
                                UploadData(key, file);
                            }
                        }
                        index++;
                    }
                    // The native geometry handles and the library context have to be released on
                    // every path. Here they are released after the loop.
                    if (geoObjDataList.Count > 0)
                    {
                        nativeFMP.ClearGeoObjDataList(par, geoObjDataList.ToArray(), (uint)geoObjDataList.Count);
                    }
                    nativeFMP.FinishLibrary(par);
                });
            }
        }
        /// <summary>
        /// Sends a PNG from disk to an output as a DATA_TYPE_CGI_RECORD2 record. If the file is
        /// missing, nothing is sent.
        /// </summary>
        private void UploadData(string id, string path)
        {
            // A missing file means no controller lookup and no device call at all.
            if (File.Exists(path))
            {
                FmpController controller = GetFmpControllerByOutput(id);
                //device index
                int index = GetFmpOutputIndex(id);
                // The whole PNG is read into memory and sent as the single record of the upload
                // content.
                var pngImageData = GetBytesByImagePath(path);
                var fmpCgiWriteContent = new IIAFmpCgiContent();
                var fmpCgiWriteData = new IIAFmpCgiData();
                // The record type tells the device what the bytes are. The content holds exactly
                // one record.
                fmpCgiWriteData.DataType = FmpCgiDataTypes.EBMaskFile;
                fmpCgiWriteData.Data = pngImageData;
                fmpCgiWriteContent.FmpCgiDataList.Add(fmpCgiWriteData);
                // The upload goes to the controller and device index of the given output, not to
                // this view model's own _controller.
                controller.UploadData(index, fmpCgiWriteContent);
            }
        }

        /// <summary>
        /// Opens the file for reading and returns all of its bytes. Opening throws if the file
        /// cannot be found, which is why UploadData checks File.Exists first.
        /// </summary>
        private byte[]? GetBytesByImagePath(string strFile)
        {
            byte[]? fileData = null;
            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            using (BinaryReader br = new BinaryReader(fs))
            {
                // Casting the length to int limits this to files under 2 GB.
                fileData = br.ReadBytes((int)fs.Length);
            }
            return fileData;
        }

        /// <summary>
        /// Shows or clears edge markers on every other output linked to fmpOutputId, running in
        /// parallel, and blocks until all of them finish. Outputs with empty or matching IDs are
        /// skipped.
        /// </summary>
        private void SetMarkerInContentArea(string fmpOutputId, bool isShow)
        {
            // If the output is in no content area, nothing is sent and nothing waits.
            var contents = MasterDataManager.Default.GetContentAreasByFmpOutputId(fmpOutputId);
            if (contents != null)
            {
                // One task is collected per other output, so the device sends run side by side.
                var taskList = new List<Task>();
                //group layout id
                foreach (var pj in contents.PjLayoutInfo.PjLayoutList)
                {
                    if (pj.DevicseID.Count <= 0)
                    {
                        continue;
                    }
                    var key = pj.DevicseID[0];
                    // Entries with an empty ID or the caller's own ID get no task.
                    if (string.IsNullOrEmpty(key) || key == fmpOutputId) { continue; }
                    var otherOutputId = key;

                    // Each task runs on the thread pool and resolves the controller, index and
                    // output object by itself.
                    taskList.Add(Task.Run(() =>
                    {
                        var outputObject = MasterDataManager.Default.GetObject(otherOutputId) as FmpOutput;
                        if (outputObject == null) { return; }
                        var controller = GetFmpControllerByOutput(otherOutputId);
                        int outputIndex = GetFmpOutputIndex(otherOutputId);
                        if (isShow)
                        {
                            // The markers come from the other output's own stored settings, not
                            // from this view model's properties.
                            var data = MakeMarkersData(outputObject);
                            // An output with no markers to draw is left as it is. Its old markers
                            // are not cleared.
                            if (data.LineInfoList.Count > 0 && controller != null)
                            {
                                controller.SetEBVssLineMarker(outputIndex, data);
                            }
                        }
                        else
                        {
                            // The hide path sends a marker clear for every resolved output,
                            // without checking its settings.
                            controller.SetMarker(outputIndex, false);
                        }
                    }));
                }
                if (taskList.Count > 0)
                {
                    // Blocks the calling thread until every task ends. An exception thrown in a
                    // task reaches the caller here as an AggregateException.
                    Task.WaitAll(taskList.ToArray());
                }
            }
        }

        /// <summary>
        /// Builds the projected line markers for an output from its stored settings. Each enabled
        /// edge adds a dotted line and a solid line, so there are at most 8 entries. The list stays
        /// empty unless blending is enabled, the mode is manual, 0, and markers are on.
        /// </summary>
        private IIAFmpVssLineMarker MakeMarkersData(FmpOutput fmpOutputObject)
        {
            // The list capacity comes from the FmpVssLineMarker maximum, and every early return
            // below hands back this empty list.
            var data = new IIAFmpVssLineMarker((int)FmpVssLineMarker.VATT_FMP_LINE_MARKER_MAX);
            MarkerLineInfo mkData = new MarkerLineInfo();
            RmiaPosition2D pos = new RmiaPosition2D();
            // With no container or no history there is nothing to draw, so no markers are
            // projected for that output.
            if (fmpOutputObject.FmpAdjustInfoList == null ||
                fmpOutputObject.FmpAdjustInfoList.Count <= 0 ||
                fmpOutputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList == null ||
                fmpOutputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count <= 0)
            {
                return data;
            }
            // Only the first history entry is read. The cast throws InvalidCastException if that
            // entry is another AdjustData type.
            var _ebAdjustData = (EdgeBlendingAdjustData)fmpOutputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
            // All three conditions must hold. For example, an enabled output in content mode with
            // markers on still gets an empty list.
            if (!_ebAdjustData.EbSetting.Enable || _ebAdjustData.EbSetting.ControlMode != 0 || !_ebAdjustData.EbSetting.Marker)
            {
                return data;
            }
            // Entries are added in the order left, upper, right, lower, with the dotted line
            // before the solid one for each edge. For example, left and right alone give four
            // entries.
            if (_ebAdjustData.EbLocationL != null && _ebAdjustData.EbLocationL.Enable)
            {
                var eb = _ebAdjustData.EbLocationL;
                // dot line
                var anchorStart = new AnchorPoint { X = eb.MarkerDotStr.Anchor.X, Y = eb.MarkerDotStr.Anchor.Y };
                mkData = new MarkerLineInfo();
                pos = new RmiaPosition2D();
                pos.X = anchorStart.X;
                pos.Y = anchorStart.Y;
                mkData.Anchor_1 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerDotStr.CtrlPoint1.X;
                pos.Y = eb.MarkerDotStr.CtrlPoint1.Y;
                mkData.CtrlPoint_1 = pos;
                var anchorEnd = new AnchorPoint { X = eb.MarkerDotEnd.Anchor.X, Y = eb.MarkerDotEnd.Anchor.Y };
                pos = new RmiaPosition2D();
                pos.X = anchorEnd.X;
                pos.Y = anchorEnd.Y;
                mkData.Anchor_2 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerDotEnd.CtrlPoint2.X;
                pos.Y = eb.MarkerDotEnd.CtrlPoint2.Y;
                mkData.CtrlPoint_2 = pos;
                // The edge colors match markerColors in order: left, upper, right, lower.
                mkData.Color.R = 180;
                mkData.Color.G = 255;
                mkData.Color.B = 0;
                // Both lines take their width from the stored LineWidth. With the default of 3,
                // every line is 3 wide.
                mkData.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                // The dotted line is sent with StatusInA.ON and the solid line with OFF. Apart
                // from their points, this is the only field that differs between the two lines.
                mkData.Attribute = (byte)IIAFmpVssLineMarker.StatusInA.ON;
                data.LineInfoList.Add(mkData);
                // solid line
                var anchorStart1 = new AnchorPoint { X = eb.MarkerSolidStr.Anchor.X, Y = eb.MarkerSolidStr.Anchor.Y };
                mkData = new MarkerLineInfo();
                pos = new RmiaPosition2D();
                pos.X = anchorStart1.X;
                pos.Y = anchorStart1.Y;
                mkData.Anchor_1 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerSolidStr.CtrlPoint1.X;
                pos.Y = eb.MarkerSolidStr.CtrlPoint1.Y;
                mkData.CtrlPoint_1 = pos;
                var anchorEnd1 = new AnchorPoint { X = eb.MarkerSolidEnd.Anchor.X, Y = eb.MarkerSolidEnd.Anchor.Y };
                pos = new RmiaPosition2D();
                pos.X = anchorEnd1.X;
                pos.Y = anchorEnd1.Y;
                mkData.Anchor_2 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerSolidEnd.CtrlPoint2.X;
                pos.Y = eb.MarkerSolidEnd.CtrlPoint2.Y;
                mkData.CtrlPoint_2 = pos;
                mkData.Color.R = 180;
                mkData.Color.G = 255;
                mkData.Color.B = 0;
                mkData.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                mkData.Attribute = (byte)IIAFmpVssLineMarker.StatusInA.OFF;
                data.LineInfoList.Add(mkData);
            }
            // The upper edge builds its two lines the same way as the left edge, with its own
            // color.
            if (_ebAdjustData.EbLocationT != null && _ebAdjustData.EbLocationT.Enable)
            {
                var eb = _ebAdjustData.EbLocationT;
                // dot line
                var anchorStart = new AnchorPoint { X = eb.MarkerDotStr.Anchor.X, Y = eb.MarkerDotStr.Anchor.Y };
                mkData = new MarkerLineInfo();
                pos = new RmiaPosition2D();
                pos.X = anchorStart.X;
                pos.Y = anchorStart.Y;
                mkData.Anchor_1 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerDotStr.CtrlPoint1.X;
                pos.Y = eb.MarkerDotStr.CtrlPoint1.Y;
                mkData.CtrlPoint_1 = pos;
                var anchorEnd = new AnchorPoint { X = eb.MarkerDotEnd.Anchor.X, Y = eb.MarkerDotEnd.Anchor.Y };
                pos = new RmiaPosition2D();
                pos.X = anchorEnd.X;
                pos.Y = anchorEnd.Y;
                mkData.Anchor_2 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerDotEnd.CtrlPoint2.X;
                pos.Y = eb.MarkerDotEnd.CtrlPoint2.Y;
                mkData.CtrlPoint_2 = pos;
                mkData.Color.R = 0;
                mkData.Color.G = 255;
                mkData.Color.B = 255;
                mkData.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                mkData.Attribute = (byte)IIAFmpVssLineMarker.StatusInA.ON;
                data.LineInfoList.Add(mkData);
                // solid line
                var anchorStart1 = new AnchorPoint { X = eb.MarkerSolidStr.Anchor.X, Y = eb.MarkerSolidStr.Anchor.Y };
                mkData = new MarkerLineInfo();
                pos = new RmiaPosition2D();
                pos.X = anchorStart1.X;
                pos.Y = anchorStart1.Y;
                mkData.Anchor_1 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerSolidStr.CtrlPoint1.X;
                pos.Y = eb.MarkerSolidStr.CtrlPoint1.Y;
                mkData.CtrlPoint_1 = pos;
                var anchorEnd1 = new AnchorPoint { X = eb.MarkerSolidEnd.Anchor.X, Y = eb.MarkerSolidEnd.Anchor.Y };
                pos = new RmiaPosition2D();
                pos.X = anchorEnd1.X;
                pos.Y = anchorEnd1.Y;
                mkData.Anchor_2 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerSolidEnd.CtrlPoint2.X;
                pos.Y = eb.MarkerSolidEnd.CtrlPoint2.Y;
                mkData.CtrlPoint_2 = pos;
                mkData.Color.R = 0;
                mkData.Color.G = 255;
                mkData.Color.B = 255;
                mkData.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                mkData.Attribute = (byte)IIAFmpVssLineMarker.StatusInA.OFF;
                data.LineInfoList.Add(mkData);
            }
            // The right edge builds its two lines the same way, with its own color.
            if (_ebAdjustData.EbLocationR != null && _ebAdjustData.EbLocationR.Enable)
            {
                var eb = _ebAdjustData.EbLocationR;
                // dot line
                var anchorStart = new AnchorPoint { X = eb.MarkerDotStr.Anchor.X, Y = eb.MarkerDotStr.Anchor.Y };
                mkData = new MarkerLineInfo();
                pos = new RmiaPosition2D();
                pos.X = anchorStart.X;
                pos.Y = anchorStart.Y;
                mkData.Anchor_1 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerDotStr.CtrlPoint1.X;
                pos.Y = eb.MarkerDotStr.CtrlPoint1.Y;
                mkData.CtrlPoint_1 = pos;
                var anchorEnd = new AnchorPoint { X = eb.MarkerDotEnd.Anchor.X, Y = eb.MarkerDotEnd.Anchor.Y };
                pos = new RmiaPosition2D();
                pos.X = anchorEnd.X;
                pos.Y = anchorEnd.Y;
                mkData.Anchor_2 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerDotEnd.CtrlPoint2.X;
                pos.Y = eb.MarkerDotEnd.CtrlPoint2.Y;
                mkData.CtrlPoint_2 = pos;
                mkData.Color.R = 255;
                mkData.Color.G = 128;
                mkData.Color.B = 128;
                mkData.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                mkData.Attribute = (byte)IIAFmpVssLineMarker.StatusInA.ON;
                data.LineInfoList.Add(mkData);
                // solid line
                var anchorStart1 = new AnchorPoint { X = eb.MarkerSolidStr.Anchor.X, Y = eb.MarkerSolidStr.Anchor.Y };
                mkData = new MarkerLineInfo();
                pos = new RmiaPosition2D();
                pos.X = anchorStart1.X;
                pos.Y = anchorStart1.Y;
                mkData.Anchor_1 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerSolidStr.CtrlPoint1.X;
                pos.Y = eb.MarkerSolidStr.CtrlPoint1.Y;
                mkData.CtrlPoint_1 = pos;
                var anchorEnd1 = new AnchorPoint { X = eb.MarkerSolidEnd.Anchor.X, Y = eb.MarkerSolidEnd.Anchor.Y };
                pos = new RmiaPosition2D();
                pos.X = anchorEnd1.X;
                pos.Y = anchorEnd1.Y;
                mkData.Anchor_2 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerSolidEnd.CtrlPoint2.X;
                pos.Y = eb.MarkerSolidEnd.CtrlPoint2.Y;
                mkData.CtrlPoint_2 = pos;
                mkData.Color.R = 255;
                mkData.Color.G = 128;
                mkData.Color.B = 128;
                mkData.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                mkData.Attribute = (byte)IIAFmpVssLineMarker.StatusInA.OFF;
                data.LineInfoList.Add(mkData);
            }
            // The lower edge builds its two lines the same way, with its own color.
            if (_ebAdjustData.EbLocationB != null && _ebAdjustData.EbLocationB.Enable)
            {
                var eb = _ebAdjustData.EbLocationB;
                // dot line
                var anchorStart = new AnchorPoint { X = eb.MarkerDotStr.Anchor.X, Y = eb.MarkerDotStr.Anchor.Y };
                mkData = new MarkerLineInfo();
                pos = new RmiaPosition2D();
                pos.X = anchorStart.X;
                pos.Y = anchorStart.Y;
                mkData.Anchor_1 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerDotStr.CtrlPoint1.X;
                pos.Y = eb.MarkerDotStr.CtrlPoint1.Y;
                mkData.CtrlPoint_1 = pos;
                var anchorEnd = new AnchorPoint { X = eb.MarkerDotEnd.Anchor.X, Y = eb.MarkerDotEnd.Anchor.Y };
                pos = new RmiaPosition2D();
                pos.X = anchorEnd.X;
                pos.Y = anchorEnd.Y;
                mkData.Anchor_2 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerDotEnd.CtrlPoint2.X;
                pos.Y = eb.MarkerDotEnd.CtrlPoint2.Y;
                mkData.CtrlPoint_2 = pos;
                mkData.Color.R = 255;
                mkData.Color.G = 180;
                mkData.Color.B = 0;
                mkData.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                mkData.Attribute = (byte)IIAFmpVssLineMarker.StatusInA.ON;
                data.LineInfoList.Add(mkData);
                // solid line
                var anchorStart1 = new AnchorPoint { X = eb.MarkerSolidStr.Anchor.X, Y = eb.MarkerSolidStr.Anchor.Y };
                mkData = new MarkerLineInfo();
                pos = new RmiaPosition2D();
                pos.X = anchorStart1.X;
                pos.Y = anchorStart1.Y;
                mkData.Anchor_1 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerSolidStr.CtrlPoint1.X;
                pos.Y = eb.MarkerSolidStr.CtrlPoint1.Y;
                mkData.CtrlPoint_1 = pos;
                var anchorEnd1 = new AnchorPoint { X = eb.MarkerSolidEnd.Anchor.X, Y = eb.MarkerSolidEnd.Anchor.Y };
                pos = new RmiaPosition2D();
                pos.X = anchorEnd1.X;
                pos.Y = anchorEnd1.Y;
                mkData.Anchor_2 = pos;
                pos = new RmiaPosition2D();
                pos.X = eb.MarkerSolidEnd.CtrlPoint2.X;
                pos.Y = eb.MarkerSolidEnd.CtrlPoint2.Y;
                mkData.CtrlPoint_2 = pos;
                mkData.Color.R = 255;
                mkData.Color.G = 180;
                mkData.Color.B = 0;
                mkData.Width = (ushort)(_ebAdjustData.EbSetting.LineWidth);
                mkData.Attribute = (byte)IIAFmpVssLineMarker.StatusInA.OFF;
                data.LineInfoList.Add(mkData);
            }
            // The list holds 0 to 8 lines, two per enabled edge.
            return data;
        }

        /// <summary>
        /// Copies this output's GammaF to every other linked output that has history, regenerates
        /// each enabled one's blend image with the native library and uploads it. Outputs that have
        /// no history are skipped and get no entry created.
        /// </summary>
        public void ApplyAllDeviceGamma()
        {
            // This runs directly on the caller's thread, with no progress dialog. If the output is
            // in no content area, nothing happens.
            var contents = MasterDataManager.Default.GetContentAreasByFmpOutputId(_outpuObjId);
            if (contents != null)
            {
                // As in ModeChangeForOthers, one native context serves the whole run and is
                // released at the end.
                var nativeFMP = new IIAAutoEdgeBlendNative();
                IntPtr par = nativeFMP.InitLibrary();

                var geoObjDataList = new List<IntPtr>();
                var geoIndexMap = new Dictionary<string, int>();
                // Geometry is loaded for every output in the layout, including this one, whatever
                // mode each output is in.
                foreach (var pj in contents.PjLayoutInfo.PjLayoutList)
                {
                    if (pj.DevicseID.Count <= 0)
                    {
                        continue;
                    }
                    var key = pj.DevicseID[0];
                    var fmpOp = MasterDataManager.Default.GetObject(key) as FmpOutput;
                    if (fmpOp == null)
                    {
                        continue;
                    }
                    var folderPath = $@"{ProjectManager.GetInstance().GetFmpSpace(fmpOp)}manual_Geo.obj";
                    IntPtr pGeoObj = nativeFMP.LoadGeoObjDataFromFile(par, folderPath, ref IIAAutoEdgeBlendNative.DefaultTblSize);
                    if (pGeoObj != IntPtr.Zero)
                    {
                        RmiaUnitSize size = new RmiaUnitSize();
                        size.HorSize = fmpOp.FmpInfo.ResolutionInfo.Width;
                        size.VerSize = fmpOp.FmpInfo.ResolutionInfo.Height;
                        nativeFMP.SetGeoObjDataPjResolution(par, pGeoObj, ref size);
                        geoIndexMap[key] = geoObjDataList.Count;
                        geoObjDataList.Add(pGeoObj);
                    }
                }


                int index = 0;
                foreach (var pj in contents.PjLayoutInfo.PjLayoutList)
                {
                    if (pj.DevicseID.Count <= 0)
                    {
                        index++;
                        continue;
                    }
                    var key = pj.DevicseID[0];
                    // The current output is skipped, because its own GammaF is the source value.
                    if (_outpuObjId.Equals(key))
                    {
                        index++;
                        continue;
                    }
                    // Only the device index is needed here. UploadData resolves the controller
                    // again by output ID.
                    int outputIndex = GetFmpOutputIndex(key);
                    var outputObject = MasterDataManager.Default.GetObject(key) as FmpOutput;
                    if (outputObject == null)
                    {
                        index++;
                        continue;
                    }
                    var ebAdjustData = new EdgeBlendingAdjustData();
                    if (outputObject.FmpAdjustInfoList.Count != 0)
                    {
                        if (outputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count != 0)
                        {
                            // The stored entry itself is taken, so the gamma copy below lands in
                            // that output's history.
                            ebAdjustData = (EdgeBlendingAdjustData)outputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
                            // Gamma is copied even to disabled outputs. Only enabled outputs are
                            // rendered and uploaded.
                            ebAdjustData.EbGamma.GammaF = this._ebAdjustData.EbGamma.GammaF;
                            if (ebAdjustData.EbSetting.Enable)
                            {
                                // The full image path is the output's FMP space joined to its
                                // stored ImagePath.
                                var file = $@"{ProjectManager.GetInstance().GetFmpSpace(outputObject)}{ebAdjustData.ImagePath}";
                                if (geoObjDataList.Count > 0 && geoIndexMap.TryGetValue(key, out int geoIndex))
                                {
                                    // The image is regenerated at its stored ImagePath no matter
                                    // which mode the output is in.
                                    nativeFMP.RunAutoEdgeBlendOne(par, geoObjDataList.ToArray(), (uint)geoObjDataList.Count, ebAdjustData.EbGamma.GammaF, true, true, file, geoIndex);
                                }
                                // The upload runs even when no geometry was found for this output.
                                // An existing file at that path is then sent unchanged.
                                UploadData(key, file);
                            }
                        }
                    }
                    index++;
                }
                // All loaded geometry handles are released together, and then the library context
                // is released.
                if (geoObjDataList.Count > 0)
                {
                    nativeFMP.ClearGeoObjDataList(par, geoObjDataList.ToArray(), (uint)geoObjDataList.Count);
                }
                nativeFMP.FinishLibrary(par);
            }
        }
        #endregion        
    }
}
