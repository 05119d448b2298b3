/*
 * Holds the coordinates of one geometry-warp control point for the device shown in the right
 * floating window, in absolute and relative form, and forwards them to the
 * Fmp3DSimGeoAdjustGridPanel. The constructor reads the device's warp enable flag and resolution
 * from MasterDataManager and derives starting ranges from them. By setting IsActive, it also
 * registers messenger handlers that later replace the enable flag, the ranges and the coordinates
 * for the current object. OnPropertyChanged clamps each coordinate into its range, rounds it to
 * one decimal place and pushes it to the panel. The _isRounding flag is shared by these steps so
 * that property changes they raise themselves are not processed a second time.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Windows;
using LorviZa.ViewModels.Messager;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Views.Pages.Object.Device.FMP;
using System.Diagnostics.CodeAnalysis;
using LorviZa.Model;
using LorviZa.Utilities;
using IIAController.Controller;
using System.Linq;
using System.ComponentModel;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    /// <summary>
    /// Fmp3DSimGeoDetailAdjust_ViewModel
    /// </summary>
    public partial class Fmp3DSimGeoDetailAdjustViewModel : ObservableRecipient
    {
        #region Variables
        /// <summary>
        /// Projector/FMPのResolution
        /// </summary>
        private Resolution _resolutionInfo = new Resolution();

        /// <summary>
        /// ObjectId
        /// </summary>
        private string _objectId = string.Empty;

        #region ObservableProperty

        /// <summary>
        /// Enable
        /// </summary>
        [ObservableProperty]
        private bool _isEnable;

        /// <summary>
        /// Vertical Coordinates
        /// </summary>
        [ObservableProperty]
        private double _moveToVer_Abs;

        /// <summary>
        /// Horizontal Coordinates
        /// </summary>
        [ObservableProperty]
        private double _moveToHor_Abs;

        /// <summary>
        /// Vertical Relative
        /// </summary>
        [ObservableProperty]
        private double _moveToVer_Rel;

        /// <summary>
        /// Horizontal Relative
        /// </summary>
        [ObservableProperty]
        private double _moveToHor_Rel;

        /// <summary>
        /// Is a Control Point Selected
        /// </summary>
        [ObservableProperty]
        private bool _isControlPointSelected;

        /// <summary>
        /// CoordOfVerVisibility
        /// </summary>
        [ObservableProperty]
        private Visibility _coordOfVerVisibility;

        #endregion

        /// <summary>
        /// OverView Size
        /// </summary>
        private double _overViewSize;

        #region ObservableProperty for Coords

        /// <summary>
        /// AdjustRangeU
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeU_Abs;

        /// <summary>
        /// AdjustRangeD
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeD_Abs;

        /// <summary>
        /// AdjustRangeL
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeL_Abs;

        /// <summary>
        /// AdjustRangeR
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeR_Abs;

        /// <summary>
        /// AdjustRangeU
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeU_Rel;

        /// <summary>
        /// AdjustRangeD
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeD_Rel;

        /// <summary>
        /// AdjustRangeL
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeL_Rel;

        /// <summary>
        /// AdjustRangeR
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeR_Rel;

        /// <summary>
        /// IsRounding for Move value
        /// </summary>
        private bool _isRounding = false;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public Fmp3DSimGeoDetailAdjustViewModel()
        {
            // Activate
            IsActive = true;

            // The device to show comes from the RightFloatingWindowViewModel service. If that
            // service is missing or its ShowDeviceId is empty, _objectId stays empty and the
            // resolution keeps the values of a new Resolution, which then feed the ranges below.
            var vm = App.GetService<RightFloatingWindowViewModel>();
            string objectId = string.Empty;

            if (vm != null)
            {
                // Get Show DeviceId from RightFloatingWindowViewModel
                objectId = vm.ShowDeviceId;
                // _objectId is kept for the refresh handlers, which test it with
                // Utilities.IsCurrentObject before applying any message.
                _objectId = objectId;

                if (!string.IsNullOrEmpty(objectId))
                {
                    // Get Enable
                    var geoData = GetGeoWarpAdjData(objectId);
                    // Only an IsGeoEnable of exactly 1 turns IsEnable on. GetGeoWarpAdjData
                    // creates and stores a default warp entry when the device has none, so this
                    // read can add data to the master object.
                    IsEnable = geoData.IsGeoEnable == 1;

                    // Get Resolution
                    var adjustData = MasterDataManager.Default.GetObject(objectId);
                    // A null result or any other object type matches neither branch, leaving the
                    // resolution as it was.
                    if (adjustData is ProjectorObject)
                    {
                        ProjectorObject pjt = adjustData as ProjectorObject;
                        if (pjt != null)
                        {
                            // The projector's resolution values are cast to int, so any fraction
                            // is cut off.
                            _resolutionInfo.Height = (int)pjt.ProjectorInfo.ResolutionHeight;
                            _resolutionInfo.Width = (int)pjt.ProjectorInfo.ResolutionWidth;
                        }
                    }
                    else if (adjustData is FmpOutput)
                    {
                        FmpOutput fmp = adjustData as FmpOutput;
                        if (fmp != null)
                        {
                            _resolutionInfo.Height = fmp.FmpInfo.ResolutionInfo.Height;
                            _resolutionInfo.Width = fmp.FmpInfo.ResolutionInfo.Width;
                        }
                    }
                }
            }

            // Limit Size of OverView can show
            if (_resolutionInfo.Width >= 3840 || _resolutionInfo.Height >= 2160)
            {
                // The margin is 1200 when either side alone reaches the 3840 or 2160 threshold,
                // otherwise 600; for example 3840x1080 takes 1200 and 1920x1080 takes 600.
                _overViewSize = 1200;
            }
            else
            {
                _overViewSize = 600;
            }

            // Initialize AdjustRange
            AdjustRangeU_Abs = -_overViewSize;
            // Each range extends the margin beyond every edge of the image. For 1920x1080 with
            // margin 600 this gives U -600, D 1680, L -600, R 2520. These are only starting
            // values; the refresh handlers overwrite them with ranges sent by message.
            AdjustRangeD_Abs = _resolutionInfo.Height + _overViewSize;
            AdjustRangeL_Abs = -_overViewSize;
            AdjustRangeR_Abs = _resolutionInfo.Width + _overViewSize;

            // Initialize AdjustRange
            AdjustRangeU_Rel = -_overViewSize; // Include relative ver to upper coords for standard
            // The relative ranges start from the same numbers as the absolute ones.
            AdjustRangeD_Rel = _resolutionInfo.Height + _overViewSize; // Include relative ver to under coords for standard
            AdjustRangeL_Rel = -_overViewSize; // Include relative hor to left coords for standard
            AdjustRangeR_Rel = _resolutionInfo.Width + _overViewSize; // Include relative hor to right coords for standard
        }
        #endregion

        #region Override Method

        /// <summary>
        /// OnActivated ViewModel
        /// </summary>
        protected override void OnActivated()
        {
            // Refresh Enable
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(
                this,
                MessageToken.RefreshFmpGeoEnable,
                (o, m) =>
                {
                    // Enable messages arrive on a shared token; refreshEnable itself drops those
                    // not meant for _objectId.
                    refreshEnable(m);
                });

            // Refresh Coordinate
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double[]>, string>(
                this,
                MessageToken.RefreshFmpGeoCoordinateHAbs,
                (o, m) =>
                {
                    refreshCoordianteHAbs(m);
                });

            // ObservableRecipient runs OnActivated when IsActive turns true at the start of the
            // constructor, so these handlers are registered before _objectId is set. They read
            // _objectId only when a message arrives.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double[]>, string>(
                this,
                MessageToken.RefreshFmpGeoCoordinateVAbs,
                (o, m) =>
                {
                    refreshCoordianteVAbs(m);
                });

            WeakReferenceMessenger.Default.Register<TransferValueMessage<double[]>, string>(
                this,
                MessageToken.RefreshFmpGeoCoordinateHRel,
                (o, m) =>
                {
                    refreshCoordianteHRel(m);
                });

            // Refresh Coordinate
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double[]>, string>(
                this,
                MessageToken.RefreshFmpGeoCoordinateVRel,
                (o, m) =>
                {
                    refreshCoordianteVRel(m);
                });

            // Refresh Coordinate
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(
                this,
                MessageToken.RefreshFmpGeoCoordinateEnable,
                (o, m) =>
                {
                    refreshCoordianteEnable(m);
                });
        }

        /// <summary>
        /// OnDeactivated ViewModel
        /// </summary>
        protected override void OnDeactivated()
        {
            // Remove message receiver
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable);
            // Each Unregister has to use the same message type and token as the matching Register
            // in OnActivated, or that handler stays registered.
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateHAbs);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateVAbs);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateHRel);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateVRel);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoCoordinateEnable);
        }

        /// <summary>
        /// OnPropertyChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call raises PropertyChanged with the raw value first. A clamped or rounded
            // value assigned below raises a further notification of its own.
            base.OnPropertyChanged(e);

            // The panel is looked up on every property change, including the range and flag
            // properties the switch ignores. When the panel is null, a coordinate is still clamped
            // and rounded but not shown.
            var control = App.GetService<Fmp3DSimGeoAdjustGridPanel>();

            switch (e.PropertyName)
            {
                // A new vertical absolute value is clamped to [AdjustRangeU_Abs,
                // AdjustRangeD_Abs], rounded to one decimal place and sent to the panel together
                // with the current horizontal value. With range -600..1680, 1700.26 becomes 1680
                // and 12.34 becomes 12.3. The clamping assignment raises its own change, which
                // runs this case once more before the outer call continues. Setters generated by
                // ObservableProperty raise nothing when the value is equal, so re-setting the same
                // number skips this case entirely.
                case nameof(MoveToVer_Abs):
                    // _isRounding is true while this code rounds a value itself or while
                    // ShowCoordinate runs. Coordinate changes raised during those moments are left
                    // as they are, which keeps the rounding assignment from recursing.
                    if (!_isRounding)
                    {
                        // Restretch out range values to nearest condition
                        if (MoveToVer_Abs < AdjustRangeU_Abs)
                        {
                            MoveToVer_Abs = AdjustRangeU_Abs;
                        }
                        else if (MoveToVer_Abs > AdjustRangeD_Abs)
                        {
                            MoveToVer_Abs = AdjustRangeD_Abs;
                        }

                        // Set IsRounding
                        _isRounding = true;

                        // Rounding to One Decimal Places
                        MoveToVer_Abs = Math.Round(MoveToVer_Abs, 1);

                        // Reset IsRounding
                        _isRounding = false;

                        // SetCoordinate takes the horizontal value first. ShowCoordinate is
                        // wrapped in _isRounding so that any coordinate set while the panel
                        // redraws is not clamped, rounded or sent back to it.
                        if (control != null)
                        {
                            // Refresh Control Point
                            control.SetCoordinate(MoveToHor_Abs, MoveToVer_Abs);

                            // Set IsRounding
                            _isRounding = true;

                            // Refresh Show
                            control.ShowCoordinate();

                            // Reset IsRounding
                            _isRounding = false;
                        }
                    }
                    break;
                // Same steps as the vertical case, using the left and right bounds.
                case nameof(MoveToHor_Abs):
                    if (!_isRounding)
                    {
                        // Restretch out range values to nearest condition
                        if (MoveToHor_Abs < AdjustRangeL_Abs)
                        {
                            MoveToHor_Abs = AdjustRangeL_Abs;
                        }
                        else if (MoveToHor_Abs > AdjustRangeR_Abs)
                        {
                            MoveToHor_Abs = AdjustRangeR_Abs;
                        }

                        // Set IsRounding
                        _isRounding = true;

                        // Rounding to One Decimal Places
                        MoveToHor_Abs = Math.Round(MoveToHor_Abs, 1);

                        // Reset IsRounding
                        _isRounding = false;

                        if (control != null)
                        {
                            // Refresh Control Point
                            control.SetCoordinate(MoveToHor_Abs, MoveToVer_Abs);

                            // Set IsRounding
                            _isRounding = true;

                            // Refresh Show
                            control.ShowCoordinate();

                            // Reset IsRounding
                            _isRounding = false;
                        }
                    }
                    break;
                // Relative coordinates go through the same clamp and round steps against their own
                // ranges, but reach the panel through SetCoordinateByRelative.
                case nameof(MoveToVer_Rel):
                    if (!_isRounding)
                    {
                        // Restretch out range values to nearest condition
                        if (MoveToVer_Rel < AdjustRangeU_Rel)
                        {
                            MoveToVer_Rel = AdjustRangeU_Rel;
                        }
                        else if (MoveToVer_Rel > AdjustRangeD_Rel)
                        {
                            MoveToVer_Rel = AdjustRangeD_Rel;
                        }

                        // Set IsRounding
                        _isRounding = true;

                        // Rounding to One Decimal Places
                        MoveToVer_Rel = Math.Round(MoveToVer_Rel, 1);

                        // Reset IsRounding
                        _isRounding = false;

                        if (control != null)
                        {
                            // Refresh Control Point
                            control.SetCoordinateByRelative(MoveToHor_Rel, MoveToVer_Rel);

                            // Set IsRounding
                            _isRounding = true;

                            // Refresh Show
                            control.ShowCoordinate();

                            // Reset IsRounding
                            _isRounding = false;
                        }
                    }
                    break;
                // Horizontal relative value, clamped to [AdjustRangeL_Rel, AdjustRangeR_Rel], then
                // handled as in the vertical relative case.
                case nameof(MoveToHor_Rel):
                    if (!_isRounding)
                    {
                        // Restretch out range values to nearest condition
                        if (MoveToHor_Rel < AdjustRangeL_Rel)
                        {
                            MoveToHor_Rel = AdjustRangeL_Rel;
                        }
                        else if (MoveToHor_Rel > AdjustRangeR_Rel)
                        {
                            MoveToHor_Rel = AdjustRangeR_Rel;
                        }

                        // Set IsRounding
                        _isRounding = true;

                        // Rounding to One Decimal Places
                        MoveToHor_Rel = Math.Round(MoveToHor_Rel, 1);

                        // Reset IsRounding
                        _isRounding = false;

                        if (control != null)
                        {
                            // Refresh Control Point
                            control.SetCoordinateByRelative(MoveToHor_Rel, MoveToVer_Rel);

                            // Set IsRounding
                            _isRounding = true;

                            // Refresh Show
                            control.ShowCoordinate();

                            // Reset IsRounding
                            _isRounding = false;
                        }
                    }
                    break;
            }

        }
        #endregion

        #region Refresh Method

        /// <summary>
        /// refreshEnable
        /// </summary>
        /// <param name="msg"></param>
        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            // Every handler below starts with this same check and ignores a message when
            // Utilities.IsCurrentObject rejects _objectId.
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
            {
                return;
            }

            // Set Enable
            IsEnable = msg.TValue;
        }
        /// <summary>
        /// refreshCoordianteHAbs
        /// </summary>
        /// <param name="msg"></param>
        private void refreshCoordianteHAbs(TransferValueMessage<double[]> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
            {
                return;
            }

            // Set HAbsolute Coords
            AdjustRangeL_Abs = Math.Round(msg.TValue[2], 1);
            // The message array needs at least three entries: [0] is the coordinate, [1] the right
            // bound and [2] the left bound.
            AdjustRangeR_Abs = Math.Round(msg.TValue[1], 1);
            // The bounds are set before the coordinate so that the clamp in OnPropertyChanged uses
            // the new range. For example, with bounds 0 and 1920 a value of 1925.04 ends as 1920.
            // Setting a bound alone does not re-clamp the current coordinate.
            MoveToHor_Abs = Math.Round(msg.TValue[0], 1);

            // Set below the current coordinates to comply with the Out-Range.
            MoveToHor_Abs = Math.Round(msg.TValue[0], 1);
        }
        /// <summary>
        /// refreshCoordianteVAbs
        /// </summary>
        /// <param name="msg"></param>
        private void refreshCoordianteVAbs(TransferValueMessage<double[]> msg)
        {
            // Applies only to the current object, like the other handlers.
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
            {
                return;
            }

            // Set VAbsolute Coords
            AdjustRangeU_Abs = Math.Round(msg.TValue[2], 1);
            // Here [1] becomes the lower edge D and [2] the upper edge U. Both are set before the
            // coordinate so that the clamp uses them.
            AdjustRangeD_Abs = Math.Round(msg.TValue[1], 1);

            // Set below the current coordinates to comply with the Out-Range.
            MoveToVer_Abs = Math.Round(msg.TValue[0], 1);
        }
        /// <summary>
        /// refreshCoordianteHRel
        /// </summary>
        /// <param name="msg"></param>
        private void refreshCoordianteHRel(TransferValueMessage<double[]> msg)
        {
            // Applies only to the current object.
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
            {
                return;
            }

            // Set Relative Coords
            AdjustRangeL_Rel = Math.Round(msg.TValue[2], 1);
            // The same layout as the absolute horizontal message: [1] is the right bound and [2]
            // the left. The coordinate is set afterwards and reaches the panel through
            // SetCoordinateByRelative.
            AdjustRangeR_Rel = Math.Round(msg.TValue[1], 1);

            // Set below the current coordinates to comply with the Out-Range.
            MoveToHor_Rel = Math.Round(msg.TValue[0], 1);
        }
        /// <summary>
        /// refreshCoordianteVRel
        /// </summary>
        /// <param name="msg"></param>
        private void refreshCoordianteVRel(TransferValueMessage<double[]> msg)
        {
            // Applies only to the current object.
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
            {
                return;
            }

            // Set Relative Coords
            AdjustRangeU_Rel = Math.Round(msg.TValue[2], 1);
            // [1] is the lower relative edge and [2] the upper. The coordinate follows so that it
            // is clamped against them.
            AdjustRangeD_Rel = Math.Round(msg.TValue[1], 1);

            // Set below the current coordinates to comply with the Out-Range.
            MoveToVer_Rel = Math.Round(msg.TValue[0], 1);
        }

        /// <summary>
        /// Acts only when the selection state flips. For both modes it zeroes the upper and left
        /// bounds and all four coordinates, while the right and lower bounds keep their values.
        /// Zeroing the bounds first means a coordinate of 0 already sits on the lower edge when it
        /// is clamped. Each coordinate change still runs through OnPropertyChanged and, when the
        /// panel exists, is sent to it. IsControlPointSelected is set last, after the values have
        /// been reset.
        /// </summary>
        private void refreshCoordianteEnable(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
            {
                return;
            }

            // Set IsControlPointSelected
            if (IsControlPointSelected != msg.TValue)
            {
                // After selected a controlPoint, click another GeoMenu, should reset values of Coord and AdjustRange.
                AdjustRangeL_Abs = 0;
                AdjustRangeU_Abs = 0;

                // Absolute coordinates are reset here; each assignment that changes a value also
                // calls SetCoordinate on the panel.
                MoveToHor_Abs = 0;
                MoveToVer_Abs = 0;

                AdjustRangeL_Rel = 0;
                AdjustRangeU_Rel = 0;

                // Relative coordinates are reset the same way through SetCoordinateByRelative.
                MoveToHor_Rel = 0;
                MoveToVer_Rel = 0;

                // Reactivate Coordinate
                IsControlPointSelected = msg.TValue;
            }
        }

        #endregion

        #region DataModel2ViewModel

        /// <summary>
        /// GetAdjData
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        private WarpAdjustData GetGeoWarpAdjData(string projectId)
        {
            // This object is returned as-is when the device is missing or is neither type; in that
            // case it is not stored anywhere.
            WarpAdjustData ret = new WarpAdjustData();
            var deviceObject = MasterDataManager.Default.GetObject(projectId);

            if (deviceObject != null)
            {
                // FMP outputs use the first entry of FmpAdjustInfoList and its first warp history
                // slot, creating either one when absent.
                if (deviceObject is Model.FmpOutput)
                {
                    Model.FmpOutput deviceInfo = (Model.FmpOutput)deviceObject;
                    #region 端末のAdjustInfoを見て、補正情報を確認し
                    // リリースを無視する場合、現状機種ごとのAdjustInfoListは1つしかないが、将来3D SIMに対応するなら、複数になる可能性がある。
                    if (deviceInfo.FmpAdjustInfoList.Count == 0)
                    {
                        // An empty list gets one default FmpAdjustInformation so that ElementAt(0)
                        // below has an entry to read.
                        Model.FmpAdjustInformation fmpAdjustInformation = new Model.FmpAdjustInformation();
                        deviceInfo.FmpAdjustInfoList.Add(fmpAdjustInformation);
                    }
                    // A null history slot is replaced with a new AdjustHistory before its
                    // AdjustDataList is read.
                    if (deviceInfo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        deviceInfo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }
                    bool isFind = false;
                    // Only the first entry typed WarpData is used; any later ones are skipped by
                    // the break.
                    foreach (AdjustData adjData in deviceInfo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (adjData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            ret = (WarpAdjustData)adjData;
                            isFind = true;
                            break;
                        }
                    }

                    // When no warp entry exists, the default WarpAdjustData is tagged as WarpData
                    // and appended. The next call then finds it instead of adding another.
                    if (!isFind)
                    {
                        // Warp 情報がないのは、Warp 補正を行っていないことを表わす。 行っていない場合のデフォルト値を指定する。
                        ret.AdjustDataType = AdjustDataTypes.WarpData;

                        deviceInfo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(ret);
                    }
                    #endregion
                }
                else if (deviceObject is ProjectorObject)
                {
                    // Projectors keep their history in AdjustInfo, and the slot is chosen by
                    // GeoSaveInIndex rather than fixed at 0.
                    ProjectorObject deviceInfo = (ProjectorObject)deviceObject;
                    #region 機種ごとのAdjustInfo内のデータで指定する。

                    // A null slot at GeoSaveInIndex is filled with a new AdjustHistory, as in the
                    // FMP branch.
                    if (deviceInfo.AdjustInfo.WarpHistoryList[deviceInfo.AdjustInfo.GeoSaveInIndex] == null)
                    {
                        deviceInfo.AdjustInfo.WarpHistoryList[deviceInfo.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                    }
                    bool isFind = false;
                    // The search and the default append follow the FMP branch, but inside the
                    // GeoSaveInIndex slot.
                    foreach (AdjustData adjData in deviceInfo.AdjustInfo.WarpHistoryList[deviceInfo.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                    {
                        if (adjData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            ret = (WarpAdjustData)adjData;
                            isFind = true;
                            break;
                        }
                    }

                    if (!isFind)
                    {
                        // Warp 情報がないのは、Warp 補正を行っていないことを表わす。 行っていない場合のデフォルト値を指定する。
                        ret.AdjustDataType = AdjustDataTypes.WarpData;
                        // After this append, later calls for the same projector find and return
                        // this entry.
                        deviceInfo.AdjustInfo.WarpHistoryList[deviceInfo.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(ret);
                    }

                    #endregion
                }
            }
            // The constructor reads only IsGeoEnable from the result.
            return ret;
        }
        #endregion
    }
}
