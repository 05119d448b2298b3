/*
 * Holds the target position of a selected warp control point in absolute and relative horizontal
 * and vertical form, with an allowed range for each, plus two enable flags. The constructor reads
 * the device id from RightFloatingWindowViewModel, loads or creates that device's warp adjust data
 * to set IsEnable, and builds default ranges from the projector resolution. While active,
 * messenger handlers push new positions, ranges and flags in, but only when
 * Utilities.IsCurrentObject accepts _objectId. Each coordinate change is clamped, rounded to one
 * decimal and sent to the Projector3DSimGeoAdjustGridPanel, with _isRounding stopping the
 * write-backs from repeating that work.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.Pages.Object.Device;

public partial class Projector3DSimGeoDetailAdjustViewModel : ObservableRecipient
{
    /// <summary>
    /// Set once in the constructor from the stored IsGeoEnable flag (1 means enabled) and later by
    /// RefreshFmpGeoEnable messages.
    /// </summary>
    [ObservableProperty]
    private bool _isEnable;

    /// <summary>
    /// Writing this runs the MoveToVer_Abs case in OnPropertyChanged, which clamps it to
    /// AdjustRangeU_Abs..AdjustRangeD_Abs, rounds it and moves the grid control point.
    /// </summary>
    [ObservableProperty]
    private double _moveToVer_Abs;

    [ObservableProperty]
    private double _moveToHor_Abs;

    [ObservableProperty]
    private double _moveToVer_Rel;

    [ObservableProperty]
    private double _moveToHor_Rel;

    /// <summary>
    /// Changed only by refreshCoordianteEnable, and only after that method has zeroed the
    /// coordinates.
    /// </summary>
    [ObservableProperty]
    private bool _isControlPointSelected;

    [ObservableProperty]
    private System.Windows.Visibility _coordOfVerVisibility;

    // テキストボックスに表示される座標の初期値
    private double _overViewSize = 600;

    /// <summary>
    /// Lower bound for MoveToVer_Abs; defaults to -_overViewSize and is replaced by
    /// RefreshProjectorGeoCoordinateVAbs messages.
    /// </summary>
    [ObservableProperty]
    private double _adjustRangeU_Abs;

    [ObservableProperty]
    private double _adjustRangeD_Abs;

    [ObservableProperty]
    private double _adjustRangeL_Abs;

    [ObservableProperty]
    private double _adjustRangeR_Abs;

    [ObservableProperty]
    private double _adjustRangeU_Rel;

    [ObservableProperty]
    private double _adjustRangeD_Rel;

    [ObservableProperty]
    private double _adjustRangeL_Rel;

    [ObservableProperty]
    private double _adjustRangeR_Rel;

    /// <summary>
    /// Keeps its initial size unless the shown device is a ProjectorObject, and the default ranges
    /// are built from it.
    /// </summary>
    private Model.Resolution _resolutionInfo = new Model.Resolution();

    /// <summary>
    /// While true, the four coordinate cases in OnPropertyChanged stop at once, so the rounding
    /// write-back and anything raised during ShowCoordinate are not clamped or moved a second time.
    /// </summary>
    private bool _isRounding;

    /// <summary>
    /// Stays empty until GetGeoWarpAdjData runs; every message handler passes it to IsCurrentObject
    /// before acting.
    /// </summary>
    private string _objectId = string.Empty;

    /// <summary>
    /// True only while refreshCoordianteHAbs is running, so an HAbs message that arrives during
    /// that refresh is dropped; IsExecutingV does the same for VAbs, and the relative handlers have
    /// no such flag.
    /// </summary>
    private bool IsExecutingH = false;

    private bool IsExecutingV = false;

    /// <summary>
    /// Runs when the constructor sets IsActive; each handler is keyed by its token, so messages
    /// with other tokens never reach this view model.
    /// </summary>
    protected override void OnActivated()
    {
        WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<bool>, string>(this, Messager.MessageToken.RefreshFmpGeoEnable, (o, m) =>
        {
            this.refreshEnable(m);
        });

        WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double[]>, string>(this, Messager.MessageToken.RefreshProjectorGeoCoordinateHAbs, (o, m) =>
        {
            this.refreshCoordianteHAbs(m);
        });

        WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double[]>, string>(this, Messager.MessageToken.RefreshProjectorGeoCoordinateVAbs, (o, m) =>
        {
            this.refreshCoordianteVAbs(m);
        });

        WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double[]>, string>(this, Messager.MessageToken.RefreshProjectorGeoCoordinateHRel, (o, m) =>
        {
            this.refreshCoordianteHRel(m);
        });

        WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<double[]>, string>(this, Messager.MessageToken.RefreshProjectorGeoCoordinateVRel, (o, m) =>
        {
            this.refreshCoordianteVRel(m);
        });

        WeakReferenceMessenger.Default.Register<Messager.TransferValueMessage<bool>, string>(this, Messager.MessageToken.RefreshProjectorGeoCoordinateEnable, (o, m) =>
        {
            this.refreshCoordianteEnable(m);
        });
    }

    /// <summary>
    /// Removes the same six registrations; each type and token pair must match its Register call or
    /// that handler stays registered.
    /// </summary>
    protected override void OnDeactivated()
    {
        WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<bool>, string>(this, Messager.MessageToken.RefreshFmpGeoEnable);
        WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double[]>, string>(this, Messager.MessageToken.RefreshProjectorGeoCoordinateHAbs);
        WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double[]>, string>(this, Messager.MessageToken.RefreshProjectorGeoCoordinateVAbs);
        WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double[]>, string>(this, Messager.MessageToken.RefreshProjectorGeoCoordinateHRel);
        WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<double[]>, string>(this, Messager.MessageToken.RefreshProjectorGeoCoordinateVRel);
        WeakReferenceMessenger.Default.Unregister<Messager.TransferValueMessage<bool>, string>(this, Messager.MessageToken.RefreshProjectorGeoCoordinateEnable);
    }

    public Projector3DSimGeoDetailAdjustViewModel()
    {
        // Set first, so the handlers are registered before the device data loads; a message that
        // arrives during construction is filtered against an empty _objectId.
        IsActive = true;

        // プロジェクタの解像度の取得
        var window = IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
        // With no window service or an empty device id, IsEnable stays false, _objectId stays
        // empty and the ranges come from the initial resolution.
        string showDeviceId = string.Empty;
        if (window != null)
        {
            showDeviceId = window.ShowDeviceId;
            if (!string.IsNullOrEmpty(showDeviceId))
            {
                // 幾何ワープ補正の互換性
                var warpAdjData= GetGeoWarpAdjData(showDeviceId);
                // GetGeoWarpAdjData also stores _objectId and may add default warp data to the
                // model before this flag is read.
                IsEnable = warpAdjData.IsGeoEnable == 1;

                IIAController.Controller.MasterDataManager mdm = IIAController.Controller.MasterDataManager.Default;
                Model.BaseObject obj = mdm.GetObject(showDeviceId);
                // Only a ProjectorObject supplies a resolution; an FmpOutput keeps the initial
                // one.
                if (obj is Model.ProjectorObject project)
                {
                    _resolutionInfo.Height = (int)project.ProjectorInfo.ResolutionHeight;
                    _resolutionInfo.Width = (int)project.ProjectorInfo.ResolutionWidth;
                }
            }
        }

        // 解像度に合わせて座標の初期値の設定
        if (_resolutionInfo.Width >= 3840 || _resolutionInfo.Height >= 2160) //　4K
        {
            _overViewSize = 1200;
        }
        else
        {
            _overViewSize = 600;
        }
        // The ranges extend _overViewSize past each edge. For 1920x1080 the margin is 600, giving
        // U=-600, D=1680, L=-600, R=2520; for 3840x2160 it is 1200, giving D=3360 and R=5040.
        // These names are not in the OnPropertyChanged switch, so setting them moves nothing.
        this.AdjustRangeU_Abs = -_overViewSize;
        this.AdjustRangeD_Abs = _resolutionInfo.Height + _overViewSize;
        this.AdjustRangeL_Abs = -_overViewSize;
        this.AdjustRangeR_Abs = _resolutionInfo.Width + _overViewSize;
        this.AdjustRangeU_Rel = -_overViewSize;
        this.AdjustRangeD_Rel = _resolutionInfo.Height + _overViewSize;
        this.AdjustRangeL_Rel = -_overViewSize;
        this.AdjustRangeR_Rel = _resolutionInfo.Width + _overViewSize;
    }

    /// <summary>
    /// base.OnPropertyChanged runs first so bindings see the new value; the grid panel is fetched
    /// from the service container on every notification and may be null, in which case the value is
    /// still clamped and rounded but no point moves.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        LorviZa.Views.Pages.Object.Device.Projector3DSimGeoAdjustGridPanel? control =
            IntegratedImageAdjust.App.GetService<LorviZa.Views.Pages.Object.Device.Projector3DSimGeoAdjustGridPanel>();

        switch (e.PropertyName)
        {
            // Example with range -600..1680: 1234.56 becomes 1234.6, and -700 becomes -600. When
            // clamping changes the value, the setter re-enters this method with _isRounding false,
            // so the nested call also rounds and moves the point before this call continues.
            case nameof(MoveToVer_Abs):
                if (_isRounding)
                {
                    break;
                }

                if (MoveToVer_Abs < AdjustRangeU_Abs)
                {
                    MoveToVer_Abs = AdjustRangeU_Abs;
                }
                else if (MoveToVer_Abs > AdjustRangeD_Abs)
                {
                    MoveToVer_Abs = AdjustRangeD_Abs;
                }

                // 丸め込み処理
                this._isRounding = true;
                // Math.Round uses banker's rounding here, so an exact midpoint goes to the even
                // digit; the nested notification, if any, stops at the _isRounding check.
                MoveToVer_Abs = Math.Round(MoveToVer_Abs, 1);
                this._isRounding = false;

                // 制御点に移動する
                if (control is null)
                {
                    break;
                }

                // Both absolute axes are passed, so the axis that did not change keeps its current
                // value.
                control.SetCoordinate(MoveToHor_Abs, MoveToVer_Abs);

                // 座標の表示更新
                this._isRounding = true;
                // Any coordinate properties changed while this runs are skipped by this switch, so
                // the displayed value cannot loop back into another move.
                control.ShowCoordinate();
                this._isRounding = false;
                break;

            case nameof(MoveToHor_Abs):
                if (_isRounding)
                {
                    break;
                }

                if (MoveToHor_Abs < AdjustRangeL_Abs)
                {
                    MoveToHor_Abs = AdjustRangeL_Abs;
                }
                else if (MoveToHor_Abs > AdjustRangeR_Abs)
                {
                    MoveToHor_Abs = AdjustRangeR_Abs;
                }

                // 丸め込み処理
                this._isRounding = true;
                MoveToHor_Abs = Math.Round(MoveToHor_Abs, 1);
                this._isRounding = false;

                // 制御点に移動する
                if (control is null)
                {
                    break;
                }

                control.SetCoordinate(MoveToHor_Abs, MoveToVer_Abs);

                // 座標の表示更新
                this._isRounding = true;
                control.ShowCoordinate();
                this._isRounding = false;
                break;

            // Same clamp, round and move steps as the absolute cases, but against the _Rel ranges
            // and through SetCoordinateByRelative.
            case nameof(MoveToVer_Rel):
                if (_isRounding)
                {
                    break;
                }

                if (MoveToVer_Rel < AdjustRangeU_Rel)
                {
                    MoveToVer_Rel = AdjustRangeU_Rel;
                }
                else if (MoveToVer_Rel > AdjustRangeD_Rel)
                {
                    MoveToVer_Rel = AdjustRangeD_Rel;
                }

                // 丸め込み処理
                this._isRounding = true;
                MoveToVer_Rel = Math.Round(MoveToVer_Rel, 1);
                this._isRounding = false;

                // 制御点に移動する
                if (control is null)
                {
                    break;
                }

                control.SetCoordinateByRelative(MoveToHor_Rel, MoveToVer_Rel);

                // 座標の表示更新
                this._isRounding = true;
                control.ShowCoordinate();
                this._isRounding = false;
                break;

            case nameof(MoveToHor_Rel):
                if (_isRounding)
                {
                    break;
                }

                if (MoveToHor_Rel < AdjustRangeL_Rel)
                {
                    MoveToHor_Rel = AdjustRangeL_Rel;
                }
                else if (MoveToHor_Rel > AdjustRangeR_Rel)
                {
                    MoveToHor_Rel = AdjustRangeR_Rel;
                }

                // 丸め込み処理
                this._isRounding = true;
                MoveToHor_Rel = Math.Round(MoveToHor_Rel, 1);
                this._isRounding = false;

                // 制御点に移動する
                if (control is null)
                {
                    break;
                }

                control.SetCoordinateByRelative(MoveToHor_Rel, MoveToVer_Rel);

                // 座標の表示更新
                this._isRounding = true;
                control.ShowCoordinate();
                this._isRounding = false;
                break;
        }
    }

    /// <summary>
    /// Ignored unless IsCurrentObject accepts the id that was stored when the constructor ran.
    /// </summary>
    private void refreshEnable(TransferValueMessage<bool> msg)
    {
        if (!Utilities.Utilities.IsCurrentObject(_objectId))
        {
            return;
        }

        IsEnable = msg.TValue;
    }

    /// <summary>
    /// Reads the array as [0] position, [1] right bound and [2] left bound, so it needs at least
    /// three elements. The bounds are set before the position so the clamp in OnPropertyChanged
    /// uses the new range. Example: {100.04, 1920.0, 0.0} gives L=0, R=1920 and
    /// MoveToHor_Abs=100.0.
    /// </summary>
    private void refreshCoordianteHAbs(TransferValueMessage<double[]> msg)
    {
        if (!Utilities.Utilities.IsCurrentObject(_objectId))
        {
            return;
        }

        if (IsExecutingH)
        {
            return;
        }

        IsExecutingH = true;
        this.AdjustRangeL_Abs = Math.Round(msg.TValue[2], 1);
        this.AdjustRangeR_Abs = Math.Round(msg.TValue[1], 1);
        // This write runs the clamp, round and grid move in OnPropertyChanged.
        this.MoveToHor_Abs = Math.Round(msg.TValue[0], 1);
        IsExecutingH = false;
    }

    /// <summary>
    /// Same layout as the horizontal case: [0] position, [1] lower-edge bound D, [2] upper-edge
    /// bound U.
    /// </summary>
    private void refreshCoordianteVAbs(TransferValueMessage<double[]> msg)
    {
        if (!Utilities.Utilities.IsCurrentObject(_objectId))
        {
            return;
        }

        if (IsExecutingV)
        {
            return;
        }

        IsExecutingV = true;
        AdjustRangeU_Abs = Math.Round(msg.TValue[2], 1);
        this.AdjustRangeD_Abs = Math.Round(msg.TValue[1], 1);
        this.MoveToVer_Abs = Math.Round(msg.TValue[0], 1);
        IsExecutingV = false;
    }

    /// <summary>
    /// With no re-entry flag, a message raised while these properties are set is handled in full.
    /// </summary>
    private void refreshCoordianteHRel(TransferValueMessage<double[]> msg)
    {
        if (!Utilities.Utilities.IsCurrentObject(_objectId))
        {
            return;
        }

        this.AdjustRangeL_Rel = Math.Round(msg.TValue[2], 1);
        this.AdjustRangeR_Rel = Math.Round(msg.TValue[1], 1);
        this.MoveToHor_Rel = Math.Round(msg.TValue[0], 1);
    }

    private void refreshCoordianteVRel(TransferValueMessage<double[]> msg)
    {
        if (!Utilities.Utilities.IsCurrentObject(_objectId))
        {
            return;
        }

        this.AdjustRangeU_Rel = Math.Round(msg.TValue[2], 1);
        this.AdjustRangeD_Rel = Math.Round(msg.TValue[1], 1);
        this.MoveToVer_Rel = Math.Round(msg.TValue[0], 1);
    }

    /// <summary>
    /// When the incoming flag differs from IsControlPointSelected, the left and upper bounds and
    /// all four positions are set to 0 while the right and lower bounds stay. Each position write
    /// goes through OnPropertyChanged and moves the grid point to 0. If the flag is unchanged,
    /// nothing happens.
    /// </summary>
    private void refreshCoordianteEnable(TransferValueMessage<bool> msg)
    {
        if (!Utilities.Utilities.IsCurrentObject(_objectId))
        {
            return;
        }

        // 切り替わった場合は座標情報を0にする
        if (IsControlPointSelected != msg.TValue)
        {
            this.AdjustRangeL_Abs = 0;
            this.AdjustRangeU_Abs = 0;
            this.MoveToHor_Abs = 0;
            this.MoveToVer_Abs = 0;
            this.AdjustRangeL_Rel = 0;
            this.AdjustRangeU_Rel = 0;
            this.MoveToHor_Rel = 0;
            this.MoveToVer_Rel = 0;
            // Updated last, so the zeroing moves above happen while the old selection state is
            // still set.
            IsControlPointSelected = msg.TValue;
        }
    }

    /// <summary>
    /// Sets _objectId as a side effect even when the object is missing. If no object exists, or it
    /// is neither an FmpOutput nor a ProjectorObject, it returns a new default WarpAdjustData.
    /// Otherwise it returns the first WarpData entry in the object's warp history slot, creating
    /// the slot or the entry when absent.
    /// </summary>
    private Model.WarpAdjustData GetGeoWarpAdjData(string projectId)
    {
        IIAController.Controller.MasterDataManager mdm = IIAController.Controller.MasterDataManager.Default;
        Model.WarpAdjustData warpAdjData = new Model.WarpAdjustData();

        _objectId = projectId;
        Model.BaseObject obj = mdm.GetObject(projectId);
        if (obj is null)
        {
            // モデルがnullのため、ワープ補正のモデルをそのまま返す
            return warpAdjData;
        }

        if (obj is Model.FmpOutput fmp)
        {
            // 現在選択中のプロジェクターのFMPを対象とする
            // 現状、fmpAdjustInfoは一つだけ保持するため、初回のみ要素の追加を行って、二回目以降は変更しない
            if (fmp.FmpAdjustInfoList.Count == 0)
            {
                Model.FmpAdjustInformation fmpAdjustInformation = new Model.FmpAdjustInformation();
                fmp.FmpAdjustInfoList.Add(fmpAdjustInformation);
            }

            // Only history slot 0 of the first adjust info is used for an FmpOutput.
            if (fmp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] is null)
            {
                fmp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new Model.AdjustHistory();
            }

            bool exist = false;

            // FMP->ワープ補正の幾何情報の取得
            foreach (var data in fmp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
            {
                if (data.AdjustDataType == Model.AdjustDataTypes.WarpData)
                {
                    // 幾何ワープ補正
                    warpAdjData = (Model.WarpAdjustData)data;
                    exist = true;
                    break;
                }
            }

            // The default entry is added to the history so later calls find it instead of creating
            // another.
            if (!exist)
            {
                // FMP->ワープ補正の幾何情報がない場合はデフォルト値で作成
                // UVマップや補間方法などWarp情報は今後移行するかもしれないため、別処理としている
                warpAdjData.AdjustDataType = Model.AdjustDataTypes.WarpData;
                fmp.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(warpAdjData);
            }
        }
        else if (obj is Model.ProjectorObject proj)
        {
            // A projector uses the history slot chosen by GeoSaveInIndex instead of slot 0.
            if (proj.AdjustInfo.WarpHistoryList[proj.AdjustInfo.GeoSaveInIndex] is null)
            {
                proj.AdjustInfo.WarpHistoryList[proj.AdjustInfo.GeoSaveInIndex] = new Model.AdjustHistory();
            }

            bool exist = false;

            // プロジェクター->ワープ補正の幾何情報の取得
            foreach (var data in proj.AdjustInfo.WarpHistoryList[proj.AdjustInfo.GeoSaveInIndex].AdjustDataList)
            {
                if (data.AdjustDataType == Model.AdjustDataTypes.WarpData)
                {
                    // 幾何ワープ補正
                    warpAdjData = (Model.WarpAdjustData)data;
                    exist = true;
                    break;
                }
            }

            if (!exist)
            {
                // プロジェクターの幾何情報ない場合はデフォルト値で作成
                warpAdjData.AdjustDataType = Model.AdjustDataTypes.WarpData;
                proj.AdjustInfo.WarpHistoryList[proj.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(warpAdjData);
            }
        }

        return warpAdjData;
    }
}
