/*
 * Holds the absolute and relative coordinates of a selected geometry-warp control point, and the
 * bounds each may take, in observable properties that a view binds to. User edits are passed on to
 * the GeoAdjustGridPanel service. New values arrive as string-token messages, registered when the
 * instance becomes active, and each handler drops messages unless Utilities.IsCurrentObject
 * accepts the object id recorded by GetGeoWarpAdjData. Writes to any of the four coordinate
 * properties go through OnPropertyChanged, which clamps the value to its bounds, rounds it to one
 * decimal and sends the point to the grid panel. The shared _isRounding flag stops the writes made
 * during rounding and during the panel's ShowCoordinate call from being handled again.
 */
using System.ComponentModel;
using LorviZa.IntegratedImageAdjust;
using System;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using IIAController;

namespace LorviZa.ViewModels.FMP
{
    /// <summary>
    /// ViewModel of "OverViewGroupBox" on "MKubicCurveAdjustAreaForFmp.xaml".
    /// </summary>
    public partial class FmpGeoDetailAdjustViewModel : ObservableRecipient
    {
        /// <summary>
        /// Gets or sets whether the geometry adjustment has been done.
        /// </summary>
        [ObservableProperty]
        private bool _isEnable;

        /// <summary>
        /// Gets or sets V coordinate of control point to make UI change.
        /// </summary>
        [ObservableProperty]
        private double _moveToVer_Abs;

        /// <summary>
        /// Gets or sets H coordinate of control point to make UI change.
        /// </summary>
        [ObservableProperty]
        private double _moveToHor_Abs;

        /// <summary>
        /// Gets or sets V coordinate of control point to make UI change.
        /// </summary>
        [ObservableProperty]
        private double _moveToVer_Rel;

        /// <summary>
        /// Gets or sets H coordinate of control point to make UI change.
        /// </summary>
        [ObservableProperty]
        private double _moveToHor_Rel;

        /// <summary>
        /// Gets or sets whether the control point is selected.
        /// </summary>
        [ObservableProperty]
        private bool _isControlPointSelected;

        /// <summary>
        /// Gets or sets visibility of coordination of vertical.
        /// </summary>
        [ObservableProperty]
        private Visibility _coordOfVerVisibility;

        /// <summary>
        /// OverView resolution.
        /// </summary>
        private double _overViewSize;

        /// <summary>
        /// Gets or sets maximum upper value of swicToVer.
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeU_Abs;

        /// <summary>
        /// Gets or sets maximum downer value of swicTover.
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeD_Abs;

        /// <summary>
        /// Gets or sets maximum left value of swicToHol.
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeL_Abs;

        /// <summary>
        /// Gets or sets maximum right value of swicToHol.
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeR_Abs;

        /// <summary>
        /// Gets or sets maximum upper value of swicToVer.
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeU_Rel;

        /// <summary>
        /// Gets or sets maximum downer value of swicTover.
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeD_Rel;

        /// <summary>
        /// Gets or sets maximum left value of swicToHol.
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeL_Rel;

        /// <summary>
        /// Gets or sets maximum right value of swicToHol.
        /// </summary>
        [ObservableProperty]
        private double _adjustRangeR_Rel;

        /// <summary>
        /// Bool to recognize the values are rounded.
        /// </summary>
        private bool _isRounding;

        /// <summary>
        /// OnActivated
        /// </summary>
        protected override void OnActivated()
        {
            // The handlers receive the recipient and the message but pass on only the message, and
            // they filter by object id themselves.
            base.Messenger.Register<FmpGeoDetailAdjustViewModel, TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable, (o, m) =>
            {
                refreshEnable(m);
            });

            base.Messenger.Register<FmpGeoDetailAdjustViewModel, TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateHAbs, (o, m) =>
            {
                refreshCoordianteHAbs(m);
            });

            base.Messenger.Register<FmpGeoDetailAdjustViewModel, TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateVAbs, (o, m) =>
            {
                refreshCoordianteVAbs(m);
            });

            base.Messenger.Register<FmpGeoDetailAdjustViewModel, TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateHRel, (o, m) =>
            {
                refreshCoordianteHRel(m);
            });

            base.Messenger.Register<FmpGeoDetailAdjustViewModel, TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateVRel, (o, m) =>
            {
                refreshCoordianteVRel(m);
            });

            base.Messenger.Register<FmpGeoDetailAdjustViewModel, TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoCoordinateEnable, (o, m) =>
            {
                refreshCoordianteEnable(m);
            });
        }

        /// <summary>
        /// OnDeactivated
        /// </summary>
        protected override void OnDeactivated()
        {
            // Removes the six token registrations made in OnActivated, calling
            // WeakReferenceMessenger.Default directly.
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateHAbs);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateVAbs);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateHRel);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double[]>, string>(this, MessageToken.RefreshFmpGeoCoordinateVRel);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoCoordinateEnable);
        }
        /// <summary>
        /// Resolution
        /// </summary>
        private Resolution _resolutionInfo = new Resolution();

        /// <summary>
        /// Project Id
        /// </summary>
        private string _objectId = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        public FmpGeoDetailAdjustViewModel()
        {
            // Setting IsActive to true makes ObservableRecipient call OnActivated, so the message
            // handlers are registered before _objectId is assigned below.
            IsActive = true;

            // The device shown in the right floating window decides whose warp data is read; if
            // the service or its id is missing, IsEnable keeps its default false and _objectId
            // keeps its initial value.
            var rfVm = LorviZa.IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            var device_id = string.Empty;
            if (rfVm != null)
            {
                device_id = rfVm.ShowDeviceId;
                if (!string.IsNullOrEmpty(device_id))
                {
                    // GetGeoWarpAdjData also records device_id as _objectId, which every message
                    // handler checks. It may add missing history entries to the model object.
                    var wadata = GetGeoWarpAdjData(device_id);
                    // IsGeoEnable is an integer flag: exactly 1 enables, and any other value
                    // disables.
                    this.IsEnable = (wadata.IsGeoEnable == 1) ? true : false;
                }
            }

            // The resolution is fixed here at 1920x1080, so the branch below always picks 600. The
            // 1200 branch applies only to widths of 3840 or more or heights of 2160 or more.
            _resolutionInfo.Height = 1080;
            _resolutionInfo.Width = 1920;
            // OverviewのResolutionを計算する
            if (_resolutionInfo.Width >= 3840 ||
                    _resolutionInfo.Height >= 2160)
            {
                this._overViewSize = 1200;
            }
            else
            {
                this._overViewSize = 600;
            }

            // 初期化
            this.AdjustRangeU_Abs = -this._overViewSize;
            // Bounds reach _overViewSize beyond each image edge. With 1920x1080 and 600 this gives
            // up -600, down 1680, left -600 and right 2520, the same for the absolute and relative
            // pairs, until messages replace them.
            this.AdjustRangeD_Abs = _resolutionInfo.Height + this._overViewSize;
            this.AdjustRangeL_Abs = -this._overViewSize;
            this.AdjustRangeR_Abs = _resolutionInfo.Width + this._overViewSize;
            this.AdjustRangeU_Rel = -this._overViewSize;
            this.AdjustRangeD_Rel = _resolutionInfo.Height + this._overViewSize;
            this.AdjustRangeL_Rel = -this._overViewSize;
            this.AdjustRangeR_Rel = _resolutionInfo.Width + this._overViewSize;
        }

        /// <summary>
        /// Called when the value of any property of this class is changed.
        /// (overridden method of the base class)
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call runs first, so bound views get the change notice before clamping or
            // rounding rewrites the value.
            base.OnPropertyChanged(e);

            // Resolved on every property change, including unrelated ones; if the service is
            // missing, clamping and rounding still happen but nothing is sent to the panel.
            var geoSetting = IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();

            switch (e.PropertyName)
            {
                // The four cases below differ only in the property, the bounds pair and the panel
                // method called. Absolute edits go to SetCoordinate, relative edits go to
                // SetCoordinateByRelative, and each call passes the current value of both axes.
                case nameof(this.MoveToVer_Abs):
                    // 2青研163
                    if (_isRounding)
                    {
                        // Writes made during rounding or during ShowCoordinate land here and are
                        // ignored, so they do not clamp or send the point again.
                        return;
                    }

                    // Clamps to the up/down bounds; with the defaults, 2000 becomes 1680 and -700
                    // becomes -600. When the clamp changes the value, the assignment re-enters
                    // this method for the same property before the rounding below runs.
                    if (this.MoveToVer_Abs < this.AdjustRangeU_Abs)
                    {
                        this.MoveToVer_Abs = this.AdjustRangeU_Abs;
                    }
                    else if (this.MoveToVer_Abs > this.AdjustRangeD_Abs)
                    {
                        this.MoveToVer_Abs = this.AdjustRangeD_Abs;
                    }

                    this._isRounding = true;
                    // Rounds to one decimal, for example 123.456 to 123.5; the flag makes the
                    // resulting change notice return at once instead of recursing.
                    this.MoveToVer_Abs = Math.Round(this.MoveToVer_Abs, 1);
                    this._isRounding = false;

                    if (geoSetting != null)
                    {
                        // Sends both axes, so the horizontal value already held is paired with the
                        // new vertical one.
                        geoSetting.SetCoordinate(this.MoveToHor_Abs, this.MoveToVer_Abs);
                        // ShowCoordinate runs with the flag set, so any coordinate properties it
                        // writes back are not handled as new user edits.
                        this._isRounding = true;
                        // 変更した座標値を画面へ反映する
                        geoSetting.ShowCoordinate();
                        this._isRounding = false;
                    }
                    break;

                // Same steps as the vertical case, clamped against the left/right bounds; with the
                // defaults, 3000 becomes 2520.
                case nameof(this.MoveToHor_Abs):
                    // 2青研163
                    if (_isRounding)
                    {
                        return;
                    }

                    if (this.MoveToHor_Abs < this.AdjustRangeL_Abs)
                    {
                        this.MoveToHor_Abs = this.AdjustRangeL_Abs;
                    }
                    else if (this.MoveToHor_Abs > this.AdjustRangeR_Abs)
                    {
                        this.MoveToHor_Abs = this.AdjustRangeR_Abs;
                    }

                    this._isRounding = true;
                    this.MoveToHor_Abs = Math.Round(this.MoveToHor_Abs, 1);
                    this._isRounding = false;

                    if (geoSetting != null)
                    {
                        geoSetting.SetCoordinate(this.MoveToHor_Abs, this.MoveToVer_Abs);
                        this._isRounding = true;
                        // 変更した座標値を画面へ反映する
                        geoSetting.ShowCoordinate();
                        this._isRounding = false;
                    }
                    break;

                // The relative vertical value is clamped against the relative up/down bounds,
                // rounded, then sent with the relative horizontal value through
                // SetCoordinateByRelative.
                case nameof(this.MoveToVer_Rel):
                    // 2青研163
                    if (_isRounding)
                    {
                        return;
                    }

                    if (this.MoveToVer_Rel < this.AdjustRangeU_Rel)
                    {
                        this.MoveToVer_Rel = this.AdjustRangeU_Rel;
                    }
                    else if (this.MoveToVer_Rel > this.AdjustRangeD_Rel)
                    {
                        this.MoveToVer_Rel = this.AdjustRangeD_Rel;
                    }

                    this._isRounding = true;
                    this.MoveToVer_Rel = Math.Round(this.MoveToVer_Rel, 1);
                    this._isRounding = false;

                    if (geoSetting != null)
                    {
                        geoSetting.SetCoordinateByRelative(this.MoveToHor_Rel, this.MoveToVer_Rel);
                        this._isRounding = true;
                        // 変更した座標値を画面へ反映する
                        geoSetting.ShowCoordinate();
                        this._isRounding = false;
                    }
                    break;

                // The relative horizontal value is clamped against the relative left/right bounds
                // before it is rounded and sent.
                case nameof(this.MoveToHor_Rel):
                    // 2青研163
                    if (_isRounding)
                    {
                        return;
                    }

                    if (this.MoveToHor_Rel < this.AdjustRangeL_Rel)
                    {
                        this.MoveToHor_Rel = this.AdjustRangeL_Rel;
                    }
                    else if (this.MoveToHor_Rel > this.AdjustRangeR_Rel)
                    {
                        this.MoveToHor_Rel = this.AdjustRangeR_Rel;
                    }

                    this._isRounding = true;
                    this.MoveToHor_Rel = Math.Round(this.MoveToHor_Rel, 1);
                    this._isRounding = false;

                    if (geoSetting != null)
                    {
                        geoSetting.SetCoordinateByRelative(this.MoveToHor_Rel, this.MoveToVer_Rel);
                        this._isRounding = true;
                        // 変更した座標値を画面へ反映する
                        geoSetting.ShowCoordinate();
                        this._isRounding = false;
                    }
                    break;

                // Other properties, including the bounds and IsEnable, need no clamping or
                // forwarding.
                default:
                    break;
            }
        }

        /// <summary>
        /// Message Receiving process in Distoption Setting
        /// </summary>
        /// <param name="msg">Message</param>
        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            // Messages meant for objects other than the one whose data this instance loaded are
            // dropped.
            if (!Utilities.Utilities.IsCurrentObject(this._objectId))
            {
                return;
            }
            this.IsEnable = msg.TValue;
        }

        /// <summary>
        /// Message Receiving process in Distoption Setting
        /// </summary>
        /// <param name="msg">Message</param>
        private void refreshCoordianteHAbs(TransferValueMessage<double[]> msg)
        {
            // 2青研163
            if (!Utilities.Utilities.IsCurrentObject(this._objectId))
            {
                return;
            }

            // Array layout: index 0 is the position, 1 the upper (right) bound and 2 the lower
            // (left) bound, so the message needs at least three elements. The bounds are set first
            // so the clamp in OnPropertyChanged checks the new position against them.
            this.AdjustRangeL_Abs = Math.Round(msg.TValue[2], 1);   // 2青研158(引数の配列番号変更)
            this.AdjustRangeR_Abs = Math.Round(msg.TValue[1], 1);   // 2青研158(引数の配列番号変更)
            // If this changes the value, OnPropertyChanged sends it back to the grid panel through
            // SetCoordinate; rounding there changes nothing because the value is already rounded
            // here.
            this.MoveToHor_Abs = Math.Round(msg.TValue[0], 1);      // 2青研158(引数の配列番号変更)
        }

        /// <summary>
        /// Message Receiving process in Distoption Setting
        /// </summary>
        /// <param name="msg">Message</param>
        private void refreshCoordianteVAbs(TransferValueMessage<double[]> msg)
        {
            // 2青研163
            if (!Utilities.Utilities.IsCurrentObject(this._objectId))
            {
                return;
            }

            // Same layout for the vertical axis: index 2 is the up bound, 1 the down bound and 0
            // the position, set in that order.
            this.AdjustRangeU_Abs = Math.Round(msg.TValue[2], 1);   // 2青研158(引数の配列番号変更)
            this.AdjustRangeD_Abs = Math.Round(msg.TValue[1], 1);  // 2青研158(引数の配列番号変更)
            this.MoveToVer_Abs = Math.Round(msg.TValue[0], 1);      // 2青研158(引数の配列番号変更)
        }

        /// <summary>
        /// Message Receiving process in Distoption Setting
        /// </summary>
        /// <param name="msg">Message</param>
        private void refreshCoordianteHRel(TransferValueMessage<double[]> msg)
        {
            // 2青研163
            if (!Utilities.Utilities.IsCurrentObject(this._objectId))
            {
                return;
            }

            // Relative horizontal values use the same layout; setting MoveToHor_Rel afterwards
            // sends it on through SetCoordinateByRelative.
            this.AdjustRangeL_Rel = Math.Round(msg.TValue[2], 1);   // 2青研158(引数の配列番号変更)
            this.AdjustRangeR_Rel = Math.Round(msg.TValue[1], 1);   // 2青研158(引数の配列番号変更)
            this.MoveToHor_Rel = Math.Round(msg.TValue[0], 1);      // 2青研158(引数の配列番号変更)
        }

        /// <summary>
        /// Message Receiving process in Distoption Setting
        /// </summary>
        /// <param name="msg">Message</param>
        private void refreshCoordianteVRel(TransferValueMessage<double[]> msg)
        {
            // 2青研163
            if (!Utilities.Utilities.IsCurrentObject(this._objectId))
            {
                return;
            }

            // Relative vertical values use the same layout and order as the other three handlers.
            this.AdjustRangeU_Rel = Math.Round(msg.TValue[2], 1);   // 2青研158(引数の配列番号変更)
            this.AdjustRangeD_Rel = Math.Round(msg.TValue[1], 1);  // 2青研158(引数の配列番号変更)
            this.MoveToVer_Rel = Math.Round(msg.TValue[0], 1);      // 2青研158(引数の配列番号変更)
        }

        /// <summary>
        /// Message Receiving process in Distoption Setting
        /// </summary>
        /// <param name="msg">Message</param>
        private void refreshCoordianteEnable(TransferValueMessage<bool> msg)
        {

            // 2青研163
            if (!Utilities.Utilities.IsCurrentObject(this._objectId))
            {
                return;
            }
            // 座標値のGUIを初期化
            // 更新間隔を短くした際に、スライダーのドラッグ中に制御点を別の所へ
            // 動かしてしまうと、スライダー値がデフォルトに戻ってしまう事象が発生する
            // そのため、選択状態に変化があった場合のみ初期化処理を行うように変更
            if (this.IsControlPointSelected != msg.TValue)
            {
                // 表示されていたコントロールポイントのスライダー値初期化
                this.AdjustRangeL_Abs = 0;
                // Only the lower bounds L and U are zeroed here; the right and down bounds keep
                // their last values. Each position reset that changes a value goes through
                // OnPropertyChanged like a user edit.
                this.AdjustRangeU_Abs = 0;
                this.MoveToHor_Abs = 0;
                this.MoveToVer_Abs = 0;
                this.AdjustRangeL_Rel = 0;
                this.AdjustRangeU_Rel = 0;
                this.MoveToHor_Rel = 0;
                this.MoveToVer_Rel = 0;
                // Stored last, so the check above compares against the previous selection state; a
                // repeated message with the same state leaves all values alone.
                this.IsControlPointSelected = msg.TValue;
            }
        }

        /// <summary>
        /// Get WarpAdjData from project object.
        /// </summary>
        /// <param name="projectId">Project id.</param>
        private WarpAdjustData GetGeoWarpAdjData(string projectId)
        {
            // Returned as created when the object is missing or is neither an FmpOutput nor a
            // ProjectorObject; in that case it is not added to any model.
            var wadata = new WarpAdjustData();

            // Recorded before the lookup, so the message filters use this id even when no object
            // is found.
            this._objectId = projectId;
            BaseObject? baseObj = IIAController.Controller.MasterDataManager.Default.GetObject(projectId);


            if (baseObj != null)
            {
                if (baseObj is FmpOutput)
                {
                    var fmpo = (FmpOutput)baseObj;
                    // FMP outputs keep their adjustments in FmpAdjustInfoList, and only element 0
                    // is read and extended here. The code needs WarpHistoryList to already have a
                    // slot at index 0.
                    if (fmpo.FmpAdjustInfoList.Count == 0)
                    {
                        // Originalな調整保持領域が0個だったら、1つ作成する
                        var fai = new FmpAdjustInformation();
                        fmpo.FmpAdjustInfoList.Add(fai);
                    }
                    if (fmpo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        //Original領域にWarp調整が無かったら、新規作成する
                        fmpo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }
                    var chkHaveGeoData = false;
                    // Takes the first entry typed WarpData; the cast needs every such entry to be
                    // a WarpAdjustData.
                    foreach (var chkAdjData in fmpo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (chkAdjData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            wadata = (WarpAdjustData)chkAdjData;
                            chkHaveGeoData = true;
                            break;
                        }
                    }
                    // When no warp entry exists, the fresh object is typed and appended, so the
                    // returned instance is the one now stored in the history list.
                    if (!chkHaveGeoData)
                    {
                        wadata.AdjustDataType = AdjustDataTypes.WarpData;
                        fmpo.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(wadata);
                    }
                }
                else if (baseObj is ProjectorObject)
                {
                    var prjo = (ProjectorObject)baseObj;
                    // Projectors keep a single AdjustInfo and choose the warp history slot by
                    // GeoSaveInIndex instead of slot 0.
                    if (prjo.AdjustInfo.WarpHistoryList[prjo.AdjustInfo.GeoSaveInIndex] == null)
                    {
                        //Original領域にWarp調整が無かったら、新規作成する
                        prjo.AdjustInfo.WarpHistoryList[prjo.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                    }
                    var chkHaveGeoData = false;
                    // Same search and append steps as the FMP branch, applied to the slot chosen
                    // by GeoSaveInIndex.
                    foreach (var chkAdjData in prjo.AdjustInfo.WarpHistoryList[prjo.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                    {
                        if (chkAdjData.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            wadata = (WarpAdjustData)chkAdjData;
                            chkHaveGeoData = true;
                            break;
                        }
                    }
                    if (!chkHaveGeoData)
                    {
                        wadata.AdjustDataType = AdjustDataTypes.WarpData;
                        prjo.AdjustInfo.WarpHistoryList[prjo.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(wadata);
                    }
                }
            }
            return wadata;
        }
    }
}
