/*
 * Holds a projector's geometry detail adjustment state: one control point's target coordinates, in
 * absolute and relative form, and the range each may take. The constructor reads the shown device
 * from RightFloatingWindowViewModel and loads or creates its warp adjust data through
 * GetGeoWarpAdjData, which also records _objectId. It then sets the enable flag and resolution,
 * and derives the starting ranges from the resolution plus a margin. While active, messenger
 * handlers update the enable flag, ranges and coordinates, but only when Utilities.IsCurrentObject
 * accepts _objectId. OnPropertyChanged clamps and rounds each coordinate edit and pushes it to
 * ProjectorGeoAdjustGridPanel, with _isRounding stopping re-entrant writes from being handled
 * again.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.ViewModels.Messager;
using System.ComponentModel;
using System.Linq;
using LorviZa.Utilities;
using LorviZa.Views.Pages.Projector;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging.Messages;
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.IntegratedImageAdjust;

namespace LorviZa.ViewModels.Projector
{
    public partial class ProjectorGeoDetailAdjustViewModel : ObservableRecipient
    {
        //-- Var
        [ObservableProperty] bool _isEnable = false;
        /// <summary>
        /// Abs coordinates go to the panel through SetCoordinate and Rel coordinates through
        /// SetCoordinateByRelative; both pairs are clamped and rounded in OnPropertyChanged.
        /// </summary>
        [ObservableProperty] double _moveToVer_Abs = 0;
        [ObservableProperty] double _moveToHor_Abs = 0;
        [ObservableProperty] double _moveToVer_Rel = 0;
        [ObservableProperty] double _moveToHor_Rel = 0;
        /// <summary>
        /// Holds the last value from the coordinate enable message, and a change in it resets the
        /// coordinates and lower bounds in refreshCoordianteEnable.
        /// </summary>
        [ObservableProperty] bool _isControlPointSelected = false;
        [ObservableProperty] Visibility _coordOfVerVisibility=Visibility.Visible;

        // 解像度
        private Resolution _resolutionInfo = new();
        //-- adjust range
        private double _overViewSize;
        /// <summary>
        /// Bounds used for clamping in OnPropertyChanged; the constructor sets them from the
        /// resolution, and coordinate messages later replace them.
        /// </summary>
        [ObservableProperty] double _adjustRangeU_Abs = 0;
        [ObservableProperty] double _adjustRangeD_Abs = 0;
        [ObservableProperty] double _adjustRangeL_Abs = 0;
        [ObservableProperty] double _adjustRangeR_Abs = 0;
        [ObservableProperty] double _adjustRangeU_Rel = 0;
        [ObservableProperty] double _adjustRangeD_Rel = 0;
        [ObservableProperty] double _adjustRangeL_Rel = 0;
        [ObservableProperty] double _adjustRangeR_Rel = 0;
        // 四捨五入中のフラグ
        private bool _isRounding = false;
        // 表示装置のObjectID
        private string _objectId = string.Empty;

        //-- Provate func
        protected override void OnActivated()
        {
            // Each registration uses a string token and forwards the message to a refresh method,
            // which drops it unless _objectId is the current object.
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this, MessageToken.RefreshProjectorGeoEnable, (o, m) =>
            {
                refreshEnable(m);
            });
            // Coordinate payloads are laid out as [0] coordinate, [1] upper bound (right or down),
            // [2] lower bound (left or up).
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshProjectorGeoCoordinateHAbs, (o, m) =>
            {
                refreshCoordianteHAbs(m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshProjectorGeoCoordinateVAbs, (o, m) =>
            {
                refreshCoordianteVAbs(m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshProjectorGeoCoordinateHRel, (o, m) =>
            {
                refreshCoordianteHRel(m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshProjectorGeoCoordinateVRel, (o, m) =>
            {
                refreshCoordianteVRel(m);
            });
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(this, MessageToken.RefreshProjectorGeoCoordinateEnable, (o, m) =>
            {
                refreshCoordianteEnable(m);
            });
        }

        protected override void OnDeactivated()
        {
            // Each unregister must use the same message type and token pair as its registration in
            // OnActivated, or that handler stays registered.
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshProjectorGeoEnable);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshProjectorGeoCoordinateHAbs);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshProjectorGeoCoordinateVAbs);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshProjectorGeoCoordinateHRel);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshProjectorGeoCoordinateVRel);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshProjectorGeoCoordinateEnable);
        }

        // Constructor
        public ProjectorGeoDetailAdjustViewModel()
        {
            // Setting IsActive runs OnActivated, so the handlers are registered before _objectId
            // is assigned below.
            IsActive = true;
            // If the service or ShowDeviceId is missing, _objectId stays empty and the resolution
            // keeps its newly constructed values.
            var rightWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            var showDeviceId = string.Empty;
            if (rightWindowViewModel != null)
            {
                showDeviceId = rightWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(showDeviceId))
                {
                    // Besides returning the data, this call stores showDeviceId in _objectId,
                    // which every message handler checks.
                    var adjData = GetGeoWarpAdjData(showDeviceId);
                    // Only an IsGeoEnable value of 1 counts as enabled; any other value disables.
                    IsEnable = adjData.IsGeoEnable == 1 ? true : false;
                    // 解像度取得
                    // 取得解像度はMasterDataの情報を使う
                    if (MasterDataManager.Default.GetObject(showDeviceId) is ProjectorObject projector)
                    {
                        // The resolution is read from master data only for a ProjectorObject, so
                        // an FmpOutput device keeps the default resolution.
                        _resolutionInfo.Height = (int)projector.ProjectorInfo.ResolutionHeight;
                        _resolutionInfo.Width = (int)projector.ProjectorInfo.ResolutionWidth;
                    }
                }
            }

            // 調整範囲
            if (_resolutionInfo.Width >= 3840
                || _resolutionInfo.Height >= 2160)
                _overViewSize = 1200d;
            else
                _overViewSize = 600d;

            // The margin extends the ranges past the panel on every side, for example 3840x2160
            // with margin 1200 gives vertical -1200..3360 and horizontal -1200..5040, while
            // 1920x1080 with margin 600 gives -600..1680 and -600..2520.
            AdjustRangeU_Abs = 0 - _overViewSize;
            AdjustRangeD_Abs = _resolutionInfo.Height + _overViewSize;
            AdjustRangeL_Abs = 0 - _overViewSize;
            AdjustRangeR_Abs = _resolutionInfo.Width + _overViewSize;

            // Relative ranges start identical to the absolute ones and diverge only when relative
            // messages arrive.
            AdjustRangeU_Rel = 0 - _overViewSize;
            AdjustRangeD_Rel = _resolutionInfo.Height + _overViewSize;
            AdjustRangeL_Rel = 0 - _overViewSize;
            AdjustRangeR_Rel = _resolutionInfo.Width + _overViewSize;
        }

        /// <summary>
        /// The base call comes first so bindings are notified before the value is clamped and
        /// forwarded.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The panel is resolved on every change, and when it is null edits are still clamped
            // and rounded but not shown.
            var geoAdjustPage = App.GetService<ProjectorGeoAdjustGridPanel>();
            switch (e.PropertyName)
            {
                case nameof(MoveToVer_Abs):
                    // A clamping write below re-enters this handler with the flag clear, so the
                    // nested call pushes the in-range value to the panel before the outer call
                    // goes on.
                    if (!_isRounding)
                    {
                        if (MoveToVer_Abs < AdjustRangeU_Abs)
                        {
                            MoveToVer_Abs = AdjustRangeU_Abs;
                        }
                        else if (MoveToVer_Abs > AdjustRangeD_Abs)
                        {
                            MoveToVer_Abs = AdjustRangeD_Abs;
                        }
                        _isRounding = true;
                        // Rounds to one decimal, e.g. 12.34 becomes 12.3, and the raised flag
                        // makes the re-entered call skip all handling.
                        MoveToVer_Abs = Math.Round(MoveToVer_Abs, 1);
                        _isRounding = false;
                        if (geoAdjustPage != null)
                        {
                            // The panel always receives both absolute coordinates, so the
                            // unchanged horizontal value is sent along with the new vertical one.
                            geoAdjustPage.SetCoordinate(MoveToHor_Abs, MoveToVer_Abs);
                            // ShowCoordinate runs with the flag raised, so coordinate writes it
                            // makes back into this view model are neither clamped nor forwarded
                            // again.
                            _isRounding = true;
                            geoAdjustPage.ShowCoordinate();
                            _isRounding = false;
                        }
                    }
                    break;
                case nameof(MoveToHor_Abs):
                    // Same steps as the vertical case, clamped against the left and right bounds.
                    if (!_isRounding)
                    {
                        if (MoveToHor_Abs < AdjustRangeL_Abs)
                        {
                            MoveToHor_Abs = AdjustRangeL_Abs;
                        }
                        else if (MoveToHor_Abs > AdjustRangeR_Abs)
                        {
                            MoveToHor_Abs = AdjustRangeR_Abs;
                        }
                        _isRounding = true;
                        MoveToHor_Abs = Math.Round(MoveToHor_Abs, 1);
                        _isRounding = false;
                        if (geoAdjustPage != null)
                        {
                            geoAdjustPage.SetCoordinate(MoveToHor_Abs, MoveToVer_Abs);
                            _isRounding = true;
                            geoAdjustPage.ShowCoordinate();
                            _isRounding = false;
                        }
                    }
                    break;
                case nameof(MoveToVer_Rel):
                    // Relative edits follow the same clamp, round and show order but reach the
                    // panel through SetCoordinateByRelative.
                    if (!_isRounding)
                    {
                        if (MoveToVer_Rel < AdjustRangeU_Rel)
                        {
                            MoveToVer_Rel = AdjustRangeU_Rel;
                        }
                        else if (MoveToVer_Rel > AdjustRangeD_Rel)
                        {
                            MoveToVer_Rel = AdjustRangeD_Rel;
                        }
                        _isRounding = true;
                        MoveToVer_Rel = Math.Round(MoveToVer_Rel, 1);
                        _isRounding = false;
                        if (geoAdjustPage != null)
                        {
                            geoAdjustPage.SetCoordinateByRelative(MoveToHor_Rel, MoveToVer_Rel);
                            _isRounding = true;
                            geoAdjustPage.ShowCoordinate();
                            _isRounding = false;
                        }
                    }
                    break;
                case nameof(MoveToHor_Rel):
                    // Same as the relative vertical case, using the left and right relative
                    // bounds.
                    if (!_isRounding)
                    {
                        if (MoveToHor_Rel < AdjustRangeL_Rel)
                        {
                            MoveToHor_Rel = AdjustRangeL_Rel;
                        }
                        else if (MoveToHor_Rel > AdjustRangeR_Rel)
                        {
                            MoveToHor_Rel = AdjustRangeR_Rel;
                        }
                        _isRounding = true;
                        MoveToHor_Rel = Math.Round(MoveToHor_Rel, 1);
                        _isRounding = false;
                        if (geoAdjustPage != null)
                        {
                            geoAdjustPage.SetCoordinateByRelative(MoveToHor_Rel, MoveToVer_Rel);
                            _isRounding = true;
                            geoAdjustPage.ShowCoordinate();
                            _isRounding = false;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Messages for other devices are ignored, so several panels can share the same token.
        /// </summary>
        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
                return;

            IsEnable = msg.TValue;
        }

        private void refreshCoordianteHAbs(TransferValueMessage<double[]> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
                return;

            // The bounds are written before the coordinate so that clamping in OnPropertyChanged
            // uses the new range, e.g. {100.26, 1920, -600} sets L to -600, R to 1920 and the
            // horizontal value to 100.3, which is then pushed to the panel.
            AdjustRangeL_Abs = Math.Round(msg.TValue[2], 1);
            AdjustRangeR_Abs = Math.Round(msg.TValue[1], 1);
            MoveToHor_Abs = Math.Round(msg.TValue[0], 1);
        }

        private void refreshCoordianteVAbs(TransferValueMessage<double[]> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
                return;

            // Vertical mapping: [1] becomes the down bound and [2] the up bound.
            AdjustRangeU_Abs = Math.Round(msg.TValue[2], 1);
            AdjustRangeD_Abs = Math.Round(msg.TValue[1], 1);
            MoveToVer_Abs = Math.Round(msg.TValue[0], 1);
        }

        private void refreshCoordianteHRel(TransferValueMessage<double[]> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
                return;

            // Same mapping as the absolute horizontal handler, applied to the relative range and
            // coordinate.
            AdjustRangeL_Rel = Math.Round(msg.TValue[2], 1);
            AdjustRangeR_Rel = Math.Round(msg.TValue[1], 1);
            MoveToHor_Rel = Math.Round(msg.TValue[0], 1);
        }

        private void refreshCoordianteVRel(TransferValueMessage<double[]> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
                return;

            // Same mapping as the absolute vertical handler, applied to the relative range and
            // coordinate.
            AdjustRangeU_Rel = Math.Round(msg.TValue[2], 1);
            AdjustRangeD_Rel = Math.Round(msg.TValue[1], 1);
            MoveToVer_Rel = Math.Round(msg.TValue[0], 1);

        }

        /// <summary>
        /// Acts only when the selection flag changes, so repeated messages with the same value
        /// leave the coordinates untouched.
        /// </summary>
        private void refreshCoordianteEnable(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_objectId))
                return;

            // 始点終点が決定済イベントは1度のみ処理する
            if (IsControlPointSelected != msg.TValue)
            {
                // Lower bounds are zeroed before the coordinates so that the zero writes are
                // within range; upper bounds are kept, and each coordinate write still runs
                // through OnPropertyChanged.
                AdjustRangeL_Abs = 0;
                AdjustRangeU_Abs = 0;
                MoveToHor_Abs = 0;
                MoveToVer_Abs = 0;
                AdjustRangeL_Rel = 0;
                AdjustRangeU_Rel = 0;
                MoveToHor_Rel = 0;
                MoveToVer_Rel = 0;

                // Updated last, so the check above skips later messages carrying the same value.
                IsControlPointSelected = msg.TValue;
            }
        }

        /// <summary>
        /// Returns the first WarpData entry in the device's warp history, creating any missing
        /// container and appending a new entry when none exists; for null or other object types it
        /// returns a new, unattached object.
        /// </summary>
        private WarpAdjustData GetGeoWarpAdjData(string projectId)
        {
            var warpAdjData = new WarpAdjustData();
            _objectId = projectId;
            var info = MasterDataManager.Default.GetObject(projectId);
            if (info != null)
            {
                if (info is FmpOutput)
                {
                    var fmpOut = (FmpOutput)info;
                    // An empty adjust info list gets one new entry, because only element 0 is used
                    // below.
                    if (fmpOut.FmpAdjustInfoList.Count == 0)
                    {
                        var fmpAdjustInfo = new FmpAdjustInformation();
                        fmpOut.FmpAdjustInfoList.Add(fmpAdjustInfo);
                    }
                    // Indexing slot 0 requires the history list to already contain that slot, and
                    // only a null entry there is replaced.
                    if (fmpOut. FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        fmpOut. FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }
                    var dataExists = false;
                    // The first entry typed WarpData wins and is cast to WarpAdjustData.
                    foreach (var data in fmpOut. FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (data.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            warpAdjData = (WarpAdjustData)data;
                            dataExists = true;
                            break;
                        }
                    }
                    // A new entry is typed and appended, so edits to the returned object go into
                    // the stored history.
                    if (!dataExists)
                    {
                        warpAdjData.AdjustDataType = AdjustDataTypes.WarpData;
                        fmpOut. FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(warpAdjData);
                    }
                }
                else if (info is ProjectorObject)
                {
                    var proj = (ProjectorObject)info;
                    // Projectors use the history slot at GeoSaveInIndex rather than slot 0.
                    if (proj.AdjustInfo.WarpHistoryList[proj.AdjustInfo.GeoSaveInIndex] == null)
                        proj.AdjustInfo.WarpHistoryList[proj.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                    var dataExists = false;
                    foreach (var data in proj.AdjustInfo.WarpHistoryList[proj.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                    {
                        if (data.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            warpAdjData = (WarpAdjustData)data;
                            dataExists = true;
                            break;
                        }
                    }
                    if (!dataExists)
                    {
                        warpAdjData.AdjustDataType = AdjustDataTypes.WarpData;
                        proj.AdjustInfo.WarpHistoryList[proj.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(warpAdjData);
                    }
                }
            }
            // The returned object is either the stored entry, a newly appended one, or for
            // unmatched objects an unattached default.
            return warpAdjData;
        }
    }
}
