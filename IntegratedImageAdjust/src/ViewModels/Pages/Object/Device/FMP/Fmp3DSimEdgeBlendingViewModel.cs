/*
 * Backs the edge-blending page for one FMP output in the 3D simulation. UpdateShowData loads that
 * output's first edge-blend adjust record into bindable properties, or creates and stores a
 * default record when none exists. After that, property changes pass through the OnPropertyChanged
 * override, which writes each value into that shared record and pushes it to the FMP device and
 * the Fmp3DSimEdgeBlendingPanel, unless _outputChanged or _isPassiveFlg is set. Changing the
 * adjust mode also carries the mode to the other outputs in the same simulated content area,
 * fetching or generating their blend images and uploading them. ApplyAllDeviceGamma spreads this
 * output's gamma the same way, with both paths running native init, geometry load, blend, clear
 * and finish in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages.Object.Device.FMP;
using LorviZa.Views.Windows;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    /// <summary>
    /// Viewmodel for Fmp3DSimEdgeBlendingPanel
    /// </summary>
    public partial class Fmp3DSimEdgeBlendingViewModel : BasePageViewModel
    {
        #region "Inner class"
        /// <summary>
        /// Language keys resolved through LanguageUtils.GetLanguageText to build the confirmation
        /// dialog shown the first time a blend edge is switched on for a record.
        /// </summary>
        private const String O_FMP_Msg1 = "O_FMP_Msg1";
        private const String O_FMP_Msg2 = "O_FMP_Msg2";
        private const String GL_Reset = "GL_Reset";
        private const String GL_Cancel = "GL_Cancel";
        #endregion

        #region "Properties"
        // ブレンド有効設定
        [ObservableProperty]
        private bool _isEbEnable;

        // 調整モード
        [ObservableProperty]
        private int _modeIdx;

        // ブレンドマーカー
        [ObservableProperty]
        private bool _isShowMarkers = true;

        // ライン太さ
        [ObservableProperty]
        private int _lineWidth = 3;

        /// <summary>
        /// Each of the four edge flags below maps to one bit of panel.LineFlg and one panel area
        /// index: left is 0x1 and area 0, upper is 0x2 and area 1, right is 0x4 and area 2, lower
        /// is 0x8 and area 3.
        /// </summary>
        [ObservableProperty]
        private bool _isShowLeft;

        [ObservableProperty]
        private bool _isShowUpper;

        [ObservableProperty]
        private bool _isShowRight;

        [ObservableProperty]
        private bool _isShowLower;

        /// <summary>
        /// Filled from FmpOutputIsLinkedSim while change handling is suppressed, so setting it
        /// never reaches the device or panel.
        /// </summary>
        [ObservableProperty]
        private bool _isInContents;

        /// <summary>
        /// Both visibilities start collapsed.
        /// </summary>
        [ObservableProperty]
        private Visibility _isMarkerShow = Visibility.Collapsed; 

        [ObservableProperty]
        private Visibility _isLineWidthShow = Visibility.Collapsed;
        #endregion

        #region "private params"
        /// <summary>
        /// The record being edited. After UpdateShowData it is the same object held in the output's
        /// EbHistory, so every write here changes the stored master data directly.
        /// </summary>
        private EdgeBlendingAdjustData _ebAdjustData = new EdgeBlendingAdjustData();
        /// <summary>
        /// Id of the shown output. It is used to find its controller and content area, and it is
        /// skipped when changes are passed on to the other outputs.
        /// </summary>
        private string _projectorObjId = string.Empty;
        /// <summary>
        /// Index from GetFmpOutputIndex, passed to SetBlendMode when blending is toggled.
        /// </summary>
        private int _outputIndex;
        /// <summary>
        /// True while UpdateShowData copies stored values into the properties, so OnPropertyChanged
        /// ignores those assignments instead of sending them back to the device.
        /// </summary>
        private bool _outputChanged = false;
        /// <summary>
        /// True only while a cancelled edge flag is being reset to false, so the reset does not
        /// re-enter the handler and show the dialog again.
        /// </summary>
        private bool _isPassiveFlg = false;
        #endregion

        #region "Constructor"
        /// <summary>
        /// Constructor
        /// </summary>
        public Fmp3DSimEdgeBlendingViewModel()
        { }

        /// <summary>
        /// 表示更新
        /// </summary>
        /// <param name="strObjId"></param>
        public override void UpdateShowData(string strObjId)
        {
            // Stored first because the change handler and ModeChangeForOthers read these fields
            // for any later edit.
            _projectorObjId = strObjId;
            _outputIndex = GetFmpOutputIndex(strObjId);

            // If the id does not resolve to an FmpOutput, nothing is loaded and _ebAdjustData
            // keeps whatever record it held before.
            var outputObj = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as FmpOutput;
            if (outputObj != null)
            {
                // Three cases: a stored edge-blend record exists, adjust info exists but its
                // history is empty, or the output has no adjust info at all. Only the first
                // FmpAdjustInfoList entry is ever used.
                if (outputObj.FmpAdjustInfoList.Count > 0)
                {
                    if (outputObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0)
                    {
                        // Suppress change handling while stored values are copied into the bound
                        // properties.
                        _outputChanged = true;

                        // Only the first entry of the history is loaded. The cast keeps a
                        // reference to the stored object, so later edits land in the history.
                        _ebAdjustData = (EdgeBlendingAdjustData)outputObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
                        IsEbEnable = _ebAdjustData.EbSetting.Enable;
                        ModeIdx = _ebAdjustData.EbSetting.ControlMode;
                        LineWidth = _ebAdjustData.EbSetting.LineWidth;
                        IsShowMarkers = _ebAdjustData.EbSetting.Marker;
                        // Only EbLocationL is tested. The other three edges are read whenever it
                        // is set, and every creation path here sets all four together.
                        if (_ebAdjustData.EbLocationL != null)
                        {
                            IsShowLeft = _ebAdjustData.EbLocationL.Enable;
                            IsShowUpper = _ebAdjustData.EbLocationT.Enable;
                            IsShowRight = _ebAdjustData.EbLocationR.Enable;
                            IsShowLower = _ebAdjustData.EbLocationB.Enable;
                        }

                        IsInContents = IIAController.Controller.MasterDataManager.Default.FmpOutputIsLinkedSim(strObjId);
                        // Cleared only after all assignments, so later user edits go through the
                        // handler again.
                        _outputChanged = false;
                    }
                    else
                    {
                        // Here the suppression covers only IsInContents. The default record is
                        // built afterwards and does not touch the bound properties.
                        _outputChanged = true;

                        IsInContents = IIAController.Controller.MasterDataManager.Default.FmpOutputIsLinkedSim(strObjId);
                        _outputChanged = false;

                        // Default record: four empty edge locations, the enable flag copied from
                        // the current IsEbEnable value, and the manual-mode image name.
                        _ebAdjustData = new EdgeBlendingAdjustData();
                        _ebAdjustData.EbLocationL = new EdgeBlendingLocation();
                        _ebAdjustData.EbLocationT = new EdgeBlendingLocation();
                        _ebAdjustData.EbLocationR = new EdgeBlendingLocation();
                        _ebAdjustData.EbLocationB = new EdgeBlendingLocation();
                        _ebAdjustData.EbSetting.Enable = IsEbEnable;
                        _ebAdjustData.ImagePath = "manual_Edgeblending.png";
                        // The record is appended as the same object that _ebAdjustData refers to,
                        // so the history and this view model share it.
                        var adjData = (AdjustData)_ebAdjustData;
                        adjData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
                        outputObj.FmpAdjustInfoList[0].EbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
                        outputObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Add(adjData);
                    }
                }
                else
                {
                    // No adjust info yet, so a new FmpAdjustInformation is created to hold the
                    // default record, and it is added to the output.
                    _outputChanged = true;

                    IsInContents = IIAController.Controller.MasterDataManager.Default.FmpOutputIsLinkedSim(strObjId);
                    _outputChanged = false;

                    _ebAdjustData = new EdgeBlendingAdjustData();
                    _ebAdjustData.EbLocationL = new EdgeBlendingLocation();
                    _ebAdjustData.EbLocationT = new EdgeBlendingLocation();
                    _ebAdjustData.EbLocationR = new EdgeBlendingLocation();
                    _ebAdjustData.EbLocationB = new EdgeBlendingLocation();
                    _ebAdjustData.EbSetting.Enable = IsEbEnable;
                    _ebAdjustData.ImagePath = "manual_Edgeblending.png";
                    AdjustData adjData = _ebAdjustData;
                    adjData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
                    var fmpAdjustInfo = new FmpAdjustInformation();
                    fmpAdjustInfo.EbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
                    fmpAdjustInfo.EbHistory.AdjustDataList.Add(adjData);
                    outputObj.FmpAdjustInfoList.Add(fmpAdjustInfo);
                }
            }
        }
        #endregion

        #region "Protected"
        /// <summary>
        /// プロパティ変更時の処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call runs first so bindings are notified even when the device and panel
            // updates below are skipped.
            base.OnPropertyChanged(e);
            // Skipped while UpdateShowData loads data or while a cancelled edge flag is being
            // reset.
            if (_outputChanged || _isPassiveFlg) return;

            // パネルの更新
            var panel = App.GetService<Fmp3DSimEdgeBlendingPanel>();

            switch (e.PropertyName)
            {
                // ブレンド有効
                case "IsEbEnable":
                    {
                        // The record is updated first, then the device receives 1 for enabled or 0
                        // for disabled through SetBlendMode.
                        _ebAdjustData.EbSetting.Enable = IsEbEnable;
                        FmpController fmpController = GetFmpControllerByOutput(_projectorObjId); // FMP Controllerを取得
                        if (fmpController != null)
                        {
                            fmpController.SetBlendMode(_outputIndex, IsEbEnable ? 1: 0);
                        }
                        if (panel != null)
                        {
                            if (IsEbEnable)
                            {
                                // In manual mode (0) the edge areas are rebuilt from the bits kept
                                // in LineFlg. For example, LineFlg 0x6 enables areas 1 and 2
                                // (upper and right) and disables 0 and 3. In automatic mode the
                                // areas are left unchanged.
                                if (ModeIdx == 0)
                                {
                                    panel.SetEdgeBlendingAreaEnable(0, (panel.LineFlg & 0x1) != 0 ? true : false);
                                    panel.SetEdgeBlendingAreaEnable(1, (panel.LineFlg & 0x2) != 0 ? true : false);
                                    panel.SetEdgeBlendingAreaEnable(2, (panel.LineFlg & 0x4) != 0 ? true : false);
                                    panel.SetEdgeBlendingAreaEnable(3, (panel.LineFlg & 0x8) != 0 ? true : false);
                                }

                                panel.UpdateProjectingMarkers();
                                panel.SetBackgroundImage(IsEbEnable);
                            }
                            else
                            {
                                // Disabling hides all four areas but leaves LineFlg as it is, so
                                // turning blending back on in manual mode restores the same edges.
                                panel.SetEdgeBlendingAreaEnable(0, false);
                                panel.SetEdgeBlendingAreaEnable(1, false);
                                panel.SetEdgeBlendingAreaEnable(2, false);
                                panel.SetEdgeBlendingAreaEnable(3, false);
                                panel.SetBackgroundImage(IsEbEnable);
                            }
                        }
                    }
                    break;

                // 調整モード
                case "ModeIdx":
                    // Mode 0 selects the manual blend image and shows the user-edited edge areas.
                    // Any other mode selects the content-generated image and hides all four areas.
                    _ebAdjustData.EbSetting.ControlMode = ModeIdx;
                    if (panel != null)
                    {
                        if (ModeIdx == 0)
                        {
                            _ebAdjustData.ImagePath = "manual_Edgeblending.png";
                            panel.SetEdgeBlendingAreaEnable(0, (panel.LineFlg & 0x1) != 0 ? true : false);
                            panel.SetEdgeBlendingAreaEnable(1, (panel.LineFlg & 0x2) != 0 ? true : false);
                            panel.SetEdgeBlendingAreaEnable(2, (panel.LineFlg & 0x4) != 0 ? true : false);
                            panel.SetEdgeBlendingAreaEnable(3, (panel.LineFlg & 0x8) != 0 ? true : false);
                        }
                        else
                        {
                            _ebAdjustData.ImagePath = "ContentEdgeBlend.png";
                            panel.SetEdgeBlendingAreaEnable(0, false);
                            panel.SetEdgeBlendingAreaEnable(1, false);
                            panel.SetEdgeBlendingAreaEnable(2, false);
                            panel.SetEdgeBlendingAreaEnable(3, false);
                        }

                        // The background is always set to true here, whatever IsEbEnable is.
                        panel.SetBackgroundImage(true);
                        panel.UploadData();
                        // Passes the new mode on to the other outputs in the content area. This
                        // only happens when the panel was found.
                        ModeChangeForOthers();
                    }
                    break;

                // ライン太さ
                case "LineWidth":
                    // Every width is stored, but the markers are only redrawn for widths from 1 to
                    // 10. For example, 0 or 11 are saved without a redraw.
                    _ebAdjustData.EbSetting.LineWidth = LineWidth;
                    if (panel != null &&
                        LineWidth > 0 && LineWidth < 11)
                    {
                        panel.UpdateProjectingMarkers();
                    }
                    break;

                // マーカー表示
                case "IsShowMarkers":
                    // Stored even when the panel is missing. The panel flag is updated next, and
                    // markers are redrawn only when they are being shown.
                    _ebAdjustData.EbSetting.Marker = IsShowMarkers;
                    if (panel != null)
                    {
                        panel.ShowMarkersFlg = IsShowMarkers;
                        if (IsShowMarkers)
                        {
                            panel.UpdateProjectingMarkers();
                        }
                    }
                    break;

                //左ブレンド
                case "IsShowLeft":
                    // The first time any edge is enabled for a record, the user is asked to
                    // confirm. ReloadFlg is shared by all four edges, so after one confirmation no
                    // edge asks again.
                    if (IsShowLeft && !_ebAdjustData.ReloadFlg)
                    {
                        bool? result = MessageBoxWindow.ShowDialog(null
                                                  , LanguageUtils.GetLanguageText(O_FMP_Msg1)
                                                  , LanguageUtils.GetLanguageText(O_FMP_Msg2)
                                                  , LanguageUtils.GetLanguageText(GL_Reset)
                                                  , LanguageUtils.GetLanguageText(GL_Cancel));

                        // Only an explicit false cancels. Any other dialog result carries on as a
                        // confirmation.
                        if (result == false)
                        {
                            // The flag is reset under _isPassiveFlg so the nested change event is
                            // ignored. The early return leaves EbLocationL.Enable and LineFlg
                            // unchanged.
                            _isPassiveFlg = true;
                            IsShowLeft = false;
                            _isPassiveFlg = false;
                            return;
                        }
                        // Recorded on the shared record, so the confirmation stays in effect until
                        // a record without the flag is loaded.
                        _ebAdjustData.ReloadFlg = true;
                    }
                    // The edge state is written to the record before the panel bit and area are
                    // updated to match.
                    _ebAdjustData.EbLocationL.Enable = IsShowLeft;
                    if (panel != null)
                    {
                        if (IsShowLeft)
                        {
                            // Sets or clears bit 0x1, which UpdateShowData's mode handling later
                            // reads to restore area 0.
                            panel.LineFlg |= 0x1;
                            panel.SetEdgeBlendingAreaEnable(0, true);
                        }
                        else
                        {
                            panel.LineFlg &= ~0x1;
                            panel.SetEdgeBlendingAreaEnable(0, false);
                        }

                        // Markers are redrawn after the area change, then the panel recomputes its
                        // per-edge blending.
                        panel.UpdateProjectingMarkers();

                        //個別に対応中はマーカー表示・選択を有効にできない
                        panel.CalcIndividualBlending();
                    }
                    break;

                //上ブレンド
                case "IsShowUpper":
                    // Same confirm-once logic as the left edge, using bit 0x2 and area 1.
                    if (IsShowUpper && !_ebAdjustData.ReloadFlg)
                    {
                        bool? result = MessageBoxWindow.ShowDialog(null
                                                  , LanguageUtils.GetLanguageText(O_FMP_Msg1)
                                                  , LanguageUtils.GetLanguageText(O_FMP_Msg2)
                                                  , LanguageUtils.GetLanguageText(GL_Reset)
                                                  , LanguageUtils.GetLanguageText(GL_Cancel));

                        // Only an explicit false cancels. The upper flag is then reset with the
                        // handler suppressed.
                        if (result == false)
                        {
                            _isPassiveFlg = true;
                            IsShowUpper = false;
                            _isPassiveFlg = false;
                            return;
                        }
                        _ebAdjustData.ReloadFlg = true;
                    }
                    // The top location's enable flag follows the property once any confirmation
                    // has passed.
                    _ebAdjustData.EbLocationT.Enable = IsShowUpper;
                    if (panel != null)
                    {
                        if (IsShowUpper)
                        {
                            panel.LineFlg |= 0x2;
                            panel.SetEdgeBlendingAreaEnable(1, true);
                        }
                        else
                        {
                            panel.LineFlg &= ~0x2;
                            panel.SetEdgeBlendingAreaEnable(1, false);
                        }

                        panel.UpdateProjectingMarkers();

                        //個別に対応中はマーカー表示・選択を有効にできない
                        panel.CalcIndividualBlending();
                    }
                    break;

                //右ブレンド
                case "IsShowRight":
                    // Same confirm-once logic, using bit 0x4 and area 2 for the right edge.
                    if (IsShowRight && !_ebAdjustData.ReloadFlg)
                    {
                        bool? result = MessageBoxWindow.ShowDialog(null
                                                  , LanguageUtils.GetLanguageText(O_FMP_Msg1)
                                                  , LanguageUtils.GetLanguageText(O_FMP_Msg2)
                                                  , LanguageUtils.GetLanguageText(GL_Reset)
                                                  , LanguageUtils.GetLanguageText(GL_Cancel));

                        if (result == false)
                        {
                            _isPassiveFlg = true;
                            IsShowRight = false;
                            _isPassiveFlg = false;
                            return;
                        }
                        _ebAdjustData.ReloadFlg = true;
                    }
                    // The right location's enable flag follows the property.
                    _ebAdjustData.EbLocationR.Enable = IsShowRight;
                    if (panel != null)
                    {
                        if (IsShowRight)
                        {
                            panel.LineFlg |= 0x4;
                            panel.SetEdgeBlendingAreaEnable(2, true);
                        }
                        else
                        {
                            panel.LineFlg &= ~0x4;
                            panel.SetEdgeBlendingAreaEnable(2, false);
                        }

                        panel.UpdateProjectingMarkers();

                        //個別に対応中はマーカー表示・選択を有効にできない
                        panel.CalcIndividualBlending();
                    }
                    break;

                //下ブレンド
                case "IsShowLower":
                    // Same confirm-once logic, using bit 0x8 and area 3 for the lower edge.
                    if (IsShowLower && !_ebAdjustData.ReloadFlg)
                    {
                        bool? result = MessageBoxWindow.ShowDialog(null
                                                  , LanguageUtils.GetLanguageText(O_FMP_Msg1)
                                                  , LanguageUtils.GetLanguageText(O_FMP_Msg2)
                                                  , LanguageUtils.GetLanguageText(GL_Reset)
                                                  , LanguageUtils.GetLanguageText(GL_Cancel));

                        if (result == false)
                        {
                            _isPassiveFlg = true;
                            IsShowLower = false;
                            _isPassiveFlg = false;
                            return;
                        }
                        _ebAdjustData.ReloadFlg = true;
                    }
                    // The bottom location's enable flag follows the property.
                    _ebAdjustData.EbLocationB.Enable = IsShowLower;
                    if (panel != null)
                    {
                        if (IsShowLower)
                        {
                            panel.LineFlg |= 0x8;
                            panel.SetEdgeBlendingAreaEnable(3, true);
                        }
                        else
                        {
                            panel.LineFlg &= ~0x8;
                            panel.SetEdgeBlendingAreaEnable(3, false);
                        }

                        panel.UpdateProjectingMarkers();

                        //個別に対応中はマーカー表示・選択を有効にできない
                        panel.CalcIndividualBlending();
                    }
                    break;
            }
        }

        /// <summary>
        /// 他のモード変更
        /// </summary>
        private void ModeChangeForOthers()
        {
            // Finds the simulated content area holding this output. If there is none, nothing is
            // propagated and the native library is never loaded.
            var csAreaObj = IIAController.Controller.MasterDataManager.Default.GetSimContentAreasByFmpOutputId(_projectorObjId);
            if (csAreaObj != null)
            {
                // The library handle opened here is used for every native call below and released
                // by FinishLibrary at the end.
                IIAAutoEdgeBlendNative nativeClient = new IIAAutoEdgeBlendNative();
                IntPtr hDll = nativeClient.InitLibrary();

                List<IntPtr> geoObjectList = new List<IntPtr>();

                Dictionary<string, int> geoIndexMap = new Dictionary<string, int>();

                // Geometry is loaded only for automatic mode. It includes this output's own
                // geometry, so the blend images generated for the others account for it.
                if (ModeIdx != 0) //自動
                {
                    foreach (var pjInfo in csAreaObj.PjLayoutInfo.PjLayoutList)
                    {
                        if (pjInfo.DevicseID.Count > 0)
                        {
                            // Only the first device id of each layout entry is used. Entries with
                            // no device id are skipped.
                            string pjObjId = pjInfo.DevicseID[0];
                            var fmpObj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId) as FmpOutput;
                            if (fmpObj != null)
                            {
                                string geoPath = ProjectManager.GetInstance().GetObjectSpace(fmpObj) + "manual_Geo.obj";
                                // The geometry file is read from the output's object space. A zero
                                // handle means it failed to load, and that output is left out of
                                // the list and the map.
                                IntPtr hGeoObj = nativeClient.LoadGeoObjDataFromFile(hDll, geoPath, ref IIAAutoEdgeBlendNative.DefaultTblSize);
                                if (hGeoObj != IntPtr.Zero)
                                {
                                    // The projector resolution comes from the output's FmpInfo and
                                    // is attached to its geometry before any blend runs.
                                    RmiaUnitSize unitSize = new RmiaUnitSize();
                                    unitSize.HorSize = fmpObj.FmpInfo.ResolutionInfo.Width;
                                    unitSize.VerSize = fmpObj.FmpInfo.ResolutionInfo.Height;
                                    nativeClient.SetGeoObjDataPjResolution(hDll, hGeoObj, ref unitSize);
                                    // The index is taken before Add, so it equals the handle's
                                    // position in the list. For example, if outputs A, B and C are
                                    // listed and B fails to load, A maps to 0 and C maps to 1.
                                    geoIndexMap[pjObjId] = geoObjectList.Count;
                                    geoObjectList.Add(hGeoObj);
                                }
                            }
                        }
                    }
                }

                // Second pass over the same layout. Each other output gets the new mode, a record
                // if it has none, and an updated blend image.
                foreach (var pjInfo in csAreaObj.PjLayoutInfo.PjLayoutList) //コンテンツエリアに紐づいているFMPをforeachする
                {
                    if (pjInfo.DevicseID.Count > 0)
                    {
                        string pjObjId = pjInfo.DevicseID[0];
                        // メインFMPで調整している場合は無処理
                        if (!_projectorObjId.Equals(pjObjId))
                        {
                            // The controller may be null. It is only used through the
                            // null-conditional call in the manual download.
                            FmpController fmpController = GetFmpControllerByOutput(pjObjId);

                            // 出力設定のインデックスを取得
                            int outputIdx = GetFmpOutputIndex(pjObjId);

                            var outputObj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId) as FmpOutput;
                            if (outputObj != null)
                            {
                                // This placeholder is replaced by the stored record when one
                                // exists. Otherwise it becomes the new record that is added below.
                                var ebAdjData = new EdgeBlendingAdjustData();
                                if (outputObj.FmpAdjustInfoList.Count > 0)
                                {
                                    if (outputObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0)
                                    {
                                        // An existing record is changed in place. Its edge
                                        // locations and enable flag are kept, and only the mode
                                        // and image name change.
                                        ebAdjData = (EdgeBlendingAdjustData)outputObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];

                                        ebAdjData.EbSetting.ControlMode = ModeIdx;
                                        if (ModeIdx == 0)
                                        {
                                            ebAdjData.ImagePath = "manual_Edgeblending.png";
                                        }
                                        else
                                        {
                                            ebAdjData.ImagePath = "ContentEdgeBlend.png";
                                        }
                                    }
                                    else
                                    {
                                        // A history with no records gets a new record with four
                                        // empty edges, the current mode and the matching image
                                        // name.
                                        ebAdjData.EbSetting.ControlMode = ModeIdx;
                                        ebAdjData.EbLocationL = new EdgeBlendingLocation();
                                        ebAdjData.EbLocationT = new EdgeBlendingLocation();
                                        ebAdjData.EbLocationR = new EdgeBlendingLocation();
                                        ebAdjData.EbLocationB = new EdgeBlendingLocation();
                                        if (ModeIdx == 0)
                                        {
                                            ebAdjData.ImagePath = "manual_Edgeblending.png";
                                        }
                                        else
                                        {
                                            ebAdjData.ImagePath = "ContentEdgeBlend.png";
                                        }
                                        var adjData = (AdjustData)ebAdjData;
                                        adjData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
                                        outputObj.FmpAdjustInfoList[0].EbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
                                        outputObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Add(adjData);
                                    }
                                }
                                else
                                {
                                    // An output with no adjust info gets a new
                                    // FmpAdjustInformation wrapping the new record.
                                    ebAdjData.EbSetting.ControlMode = ModeIdx;
                                    ebAdjData.EbLocationL = new EdgeBlendingLocation();
                                    ebAdjData.EbLocationT = new EdgeBlendingLocation();
                                    ebAdjData.EbLocationR = new EdgeBlendingLocation();
                                    ebAdjData.EbLocationB = new EdgeBlendingLocation();
                                    if (ModeIdx == 0)
                                    {
                                        ebAdjData.ImagePath = "manual_Edgeblending.png";
                                    }
                                    else
                                    {
                                        ebAdjData.ImagePath = "ContentEdgeBlend.png";
                                    }
                                    var adjData = (AdjustData)ebAdjData;
                                    adjData.AdjustDataType = AdjustDataTypes.EdgeBlendingData;
                                    var fmpAdjustInfo = new FmpAdjustInformation();
                                    fmpAdjustInfo.EbHistory.CurrentAdjustDataType = AdjustDataTypes.EdgeBlendingData;
                                    fmpAdjustInfo.EbHistory.AdjustDataList.Add(adjData);
                                    outputObj.FmpAdjustInfoList.Add(fmpAdjustInfo);
                                }

                                // Images are fetched or generated and uploaded only for outputs
                                // whose stored record has blending enabled.
                                if (ebAdjData.EbSetting.Enable)
                                {
                                    string mergeImagePath = ProjectManager.GetInstance().GetObjectSpace(outputObj) + ebAdjData.ImagePath;
                                    // An image that already exists at this path is reused as it
                                    // is. Only a missing image is downloaded or generated.
                                    if (!File.Exists(mergeImagePath))
                                    {
                                        if (ModeIdx == 0)
                                        {
                                            var blendImage = new IIAFmpCgiContent();
                                            // In manual mode the image is downloaded from the
                                            // device. It is written only if the controller
                                            // answered with at least one data item, and only the
                                            // first item's bytes are saved.
                                            blendImage = fmpController?.DownloadData(outputIdx, 3);
                                            if (blendImage != null && blendImage.FmpCgiDataList.Count() > 0)
                                            {
                                                using (var ms = new MemoryStream(blendImage.FmpCgiDataList[0].Data))
                                                using (var fs = File.Create(mergeImagePath))
                                                {
                                                    ms.CopyTo(fs);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // In automatic mode the image is generated from all
                                            // loaded geometries. The position passed is this
                                            // output's position in the geometry list.
                                            if (geoIndexMap.TryGetValue(pjObjId, out int geoIdx))
                                            {
                                                nativeClient.RunAutoEdgeBlendOne(hDll, geoObjectList.ToArray(), (uint)geoObjectList.Count, ebAdjData.EbGamma.GammaF, true, true, mergeImagePath, geoIdx);
                                            }
                                        }
                                    }
                                    // Called even when no image was produced. UploadData itself
                                    // skips a path that does not exist.
                                    UploadData(pjObjId, mergeImagePath);
                                }
                            }
                        }
                    }
                }

                // The loaded geometry handles are released before the library is closed. In manual
                // mode the list is empty and this step is skipped.
                if (geoObjectList.Count > 0)
                {
                    nativeClient.ClearGeoObjDataList(hDll, geoObjectList.ToArray(), (uint)geoObjectList.Count);
                }
                nativeClient.FinishLibrary(hDll);
            }
        }

        /// <summary>
        /// Looks up the output's controller and index, then imports the PNG. Nothing is sent if the
        /// file is missing or the controller is null.
        /// </summary>
        private void UploadData(string id, string path)
        {
            FmpController fmpController = GetFmpControllerByOutput(id); // FMP Controllerを取得

            // 出力設定のインデックスを取得
            int outputIdx = GetFmpOutputIndex(id);

            // アップロード
            if (File.Exists(path))
            {
                fmpController?.ImportBlendPngFile(outputIdx, path);
            }
        }

        /// <summary>
        /// Reads the whole file in one call sized to the stream length, and returns from inside
        /// both using blocks, so the streams are closed before the caller gets the bytes.
        /// </summary>
        private byte[] GetBytesByImagePath(string strFile)
        {
            byte[] bytes = null;
            using (var fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (var br = new BinaryReader(fs))
                {
                    bytes = br.ReadBytes((Int32)fs.Length);
                    return bytes;
                }
            }
        }

        /// <summary>
        /// Copies this output's GammaF to the stored record of every other output in the same
        /// content area that has one. Outputs with blending enabled then get a regenerated image,
        /// which is uploaded to the device.
        /// </summary>
        public void ApplyAllDeviceGamma()
        {
            // Without a content area nothing happens and the native library is not loaded.
            var csAreaObj = IIAController.Controller.MasterDataManager.Default.GetSimContentAreasByFmpOutputId(_projectorObjId);
            if (csAreaObj != null)
            {
                IIAAutoEdgeBlendNative nativeClient = new IIAAutoEdgeBlendNative();
                IntPtr hDll = nativeClient.InitLibrary();

                List<IntPtr> geoObjectList = new List<IntPtr>();

                Dictionary<string, int> geoIndexMap = new Dictionary<string, int>();

                // Geometry is loaded whatever the mode is, with the same list and index mapping as
                // ModeChangeForOthers, including this output's own geometry.
                foreach (var pjInfo in csAreaObj.PjLayoutInfo.PjLayoutList)
                {
                    if (pjInfo.DevicseID.Count > 0)
                    {
                        string pjObjId = pjInfo.DevicseID[0];
                        var fmpObj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId) as FmpOutput;
                        if (fmpObj != null)
                        {
                            string geoPath = ProjectManager.GetInstance().GetObjectSpace(fmpObj) + "manual_Geo.obj";
                            IntPtr hGeoObj = nativeClient.LoadGeoObjDataFromFile(hDll, geoPath, ref IIAAutoEdgeBlendNative.DefaultTblSize);
                            if (hGeoObj != IntPtr.Zero)
                            {
                                RmiaUnitSize unitSize = new RmiaUnitSize();
                                unitSize.HorSize = fmpObj.FmpInfo.ResolutionInfo.Width;
                                unitSize.VerSize = fmpObj.FmpInfo.ResolutionInfo.Height;
                                nativeClient.SetGeoObjDataPjResolution(hDll, hGeoObj, ref unitSize);
                                geoIndexMap[pjObjId] = geoObjectList.Count;
                                geoObjectList.Add(hGeoObj);
                            }
                        }
                    }
                }

                foreach (var pjInfo in csAreaObj.PjLayoutInfo.PjLayoutList) //コンテンツエリアに紐づいているFMPをforeachする
                {
                    if (pjInfo.DevicseID.Count > 0)
                    {
                        string pjObjId = pjInfo.DevicseID[0];
                        // メインFMPで調整している場合は無処理
                        if (!_projectorObjId.Equals(pjObjId))
                        {
                            // 出力設定のインデックスを取得
                            int outputIdx = GetFmpOutputIndex(pjObjId);

                            var outputObj = IIAController.Controller.MasterDataManager.Default.GetObject(pjObjId) as FmpOutput;
                            if (outputObj != null)
                            {
                                var ebAdjData = new EdgeBlendingAdjustData();
                                // Outputs without a stored edge-blend record are skipped. Unlike
                                // the mode change, no record is created here.
                                if (outputObj.FmpAdjustInfoList.Count > 0 && outputObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count > 0)
                                {
                                    ebAdjData = (EdgeBlendingAdjustData)outputObj.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];

                                    // The gamma is written into the stored record, so it is kept
                                    // even when blending is off for that output.
                                    ebAdjData.EbGamma.GammaF = _ebAdjustData.EbGamma.GammaF;
                                    if (ebAdjData.EbSetting.Enable)
                                    {
                                        // There is no existence check here: the image at the
                                        // record's path is regenerated every time an index is
                                        // found.
                                        string mergeImagePath = ProjectManager.GetInstance().GetObjectSpace(outputObj) + ebAdjData.ImagePath;
                                        if (geoIndexMap.TryGetValue(pjObjId, out int geoIdx))
                                        {
                                            // The image is regenerated at this output's position
                                            // in the geometry list using the gamma just copied,
                                            // then uploaded below.
                                            nativeClient.RunAutoEdgeBlendOne(hDll, geoObjectList.ToArray(), (uint)geoObjectList.Count, ebAdjData.EbGamma.GammaF, true, true, mergeImagePath, geoIdx);
                                        }
                                        // The upload happens even when the output had no geometry
                                        // index. In that case an existing file at the path is sent
                                        // as it is.
                                        UploadData(pjObjId, mergeImagePath);
                                    }
                                }
                            }
                        }
                    }
                }

                // Releases the geometry handles and then the library, in the same order as in
                // ModeChangeForOthers.
                if (geoObjectList.Count > 0)
                {
                    nativeClient.ClearGeoObjDataList(hDll, geoObjectList.ToArray(), (uint)geoObjectList.Count);
                }
                nativeClient.FinishLibrary(hDll);
            }
        }
        #endregion
    }
}
