/*
 * Mirrors one stored four-corner warp record, for an FMP output or a projector, as bindable
 * properties for the corner offsets, pincushion, linearity, keystone rotation and slide, and the
 * lens throw ratio. SetProjectId loads the record for the shown device with change handling
 * suppressed by _isInitial. RecalcByBasicAdjustParam then reads the panel resolution, derives the
 * corner range and sends every value to the grid panel. After that, every property change passes
 * through OnPropertyChanged, whether it comes from the screen, from a remote message registered in
 * OnActivated, or from undo and redo. OnPropertyChanged sends the affected values to the panel,
 * may recompute the automatic linearity, records a full-snapshot undo entry and writes the values
 * back into the stored record. Slider drags are also bracketed by SliderMouseDown and
 * SliderMouseUp, which add one entry spanning the value before and after the whole drag.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device.FMP;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    /// <summary>
    /// FMP基本補正パラメータViewModelクラス
    /// </summary>
    public partial class Fmp3DSimGeoBasicAdjustViewModel : BasePageViewModel
    {
        /// <summary>
        /// キーストーン補正入力状態
        /// </summary>
        [ObservableProperty]
        private bool _isKeystoneChecked = false;

        /// <summary>
        /// 4隅補正パラメータ上限値
        /// </summary>
        [ObservableProperty]
        private int _cornerMax = 0;

        /// <summary>
        /// 4隅補正パラメータ下限値
        /// </summary>
        [ObservableProperty]
        private int _cornerMin = 0;

        /// <summary>
        /// 左上補正水平補正値
        /// </summary>
        [ObservableProperty]
        private double _upperLeftH = 0;

        /// <summary>
        /// 左上補正垂直補正値
        /// </summary>
        [ObservableProperty]
        private double _upperLeftV = 0;

        /// <summary>
        /// 右上補正水平補正値
        /// </summary>
        [ObservableProperty]
        private double _upperRightH = 0;

        /// <summary>
        /// 右上補正垂直補正値
        /// </summary>
        [ObservableProperty]
        private double _upperRightV = 0;

        /// <summary>
        /// 左下補正水平補正値
        /// </summary>
        [ObservableProperty]
        private double _lowerLeftH = 0;

        /// <summary>
        /// 左下補正垂直補正値
        /// </summary>
        [ObservableProperty]
        private double _lowerLeftV = 0;

        /// <summary>
        /// 右下補正水平補正値
        /// </summary>
        [ObservableProperty]
        private double _lowerRightH = 0;

        /// <summary>
        /// 右下補正垂直補正値
        /// </summary>
        [ObservableProperty]
        private double _lowerRightV = 0;

        /// <summary>
        /// 周辺光量自動均一化フラグ
        /// </summary>
        [ObservableProperty]
        private bool _autoAdjustFlg = false;

        /// <summary>
        /// ラスター直線補正垂直補正値
        /// </summary>
        [ObservableProperty]
        private int _linearityV = 0;

        /// <summary>
        /// ラスター直線補正水平補正値
        /// </summary>
        [ObservableProperty]
        private int _linearityH = 0;

        /// <summary>
        /// 上辺糸巻歪補正補正値
        /// </summary>
        [ObservableProperty]
        private int _pincushionU = 0;

        /// <summary>
        /// 下辺糸巻歪補正補正値
        /// </summary>
        [ObservableProperty]
        private int _pincushionD = 0;

        /// <summary>
        /// 左辺糸巻歪補正補正値
        /// </summary>
        [ObservableProperty]
        private int _pincushionL = 0;

        /// <summary>
        /// 右辺糸巻歪補正補正値
        /// </summary>
        [ObservableProperty]
        private int _pincushionR = 0;

        /// <summary>
        /// キーストーン垂直回転補正値
        /// </summary>
        [ObservableProperty]
        private double _keystoneVK = 0;

        /// <summary>
        /// キーストーン水平回転補正値
        /// </summary>
        [ObservableProperty]
        private double _keystoneHK = 0;

        /// <summary>
        /// キーストーン垂直スライド補正値
        /// </summary>
        [ObservableProperty]
        private double _keystoneVB = 0;

        /// <summary>
        /// キーストーン水平スライド補正値
        /// </summary>
        [ObservableProperty]
        private double _keystoneHB = 0;

        /// <summary>
        /// レンズスロー比調整値
        /// </summary>
        [ObservableProperty]
        private double _lensThrowRatio = 2.0;

        /// <summary>
        /// 操作可否
        /// </summary>
        [ObservableProperty]
        private bool _isEnable = false;

        /// <summary>
        /// 4隅補正の自動繰り込み
        /// </summary>
        [ObservableProperty]
        private bool _is4CornerAutoReduce = false;

        /// <summary>
        /// キーストーン補正の自動繰り込み
        /// </summary>
        [ObservableProperty]
        private bool _isKeyStoneAutoReduce = false;

        /// <summary>
        /// 4隅補正の回転補正値
        /// </summary>
        [ObservableProperty]
        private double _rotation4Corner = 0;

        /// <summary>
        /// キーストーン補正の回転補正値
        /// </summary>
        [ObservableProperty]
        private double _rotationKeystone = 0;

        /// <summary>
        /// 4隅補正調整値リセットフラグ
        /// </summary>
        [ObservableProperty]
        private double _cornerResetFlag = 0;

        /// <summary>
        /// 初期化管理フラグ
        /// </summary>
        private bool _isInitial = false;

        /// <summary>
        /// 解像度情報
        /// </summary>
        private Resolution _resolutionInfo = new Resolution();

        /// <summary>
        /// 機器固有情報
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();

        /// <summary>
        /// プロジェクトID
        /// </summary>
        private string _projectId = "";

        /// <summary>
        /// Undo/Redo用のスライダー変更前の値
        /// </summary>
        private UndoPropertyValue? sliderUndoPropertyValue;

        /// <summary>
        /// コンストラクター
        /// </summary>
        public Fmp3DSimGeoBasicAdjustViewModel()
        {
            // Setting IsActive to true here runs OnActivated, so the remote-message handlers are
            // registered as soon as the view model exists. They are removed again by OnDeactivated
            // when IsActive becomes false.
            IsActive = true;
        }

        /// <summary>
        /// アクティベート時の処理です。
        /// </summary>
        protected override void OnActivated()
        {
            // Each registration below pairs a message type with a token, and OnDeactivated must
            // use the same pair to remove it. WeakReferenceMessenger throws if this recipient
            // registers the same message type and token twice, so activation must not run twice
            // without a deactivation in between.
            base.OnActivated();

            // リモートメッセージ基本パラメータのレンジ情報通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(
                this,
                MessageToken.RefreshFmpGeoEnable,
                (o, m) =>
                {
                    // The lambda receives the recipient and the message but uses only the message.
                    // Like every handler below, it forwards the message to a private refresh
                    // method, which checks the current device before applying it.
                    refreshEnable(m);
                });

            // リモートメッセージ基本パラメータの左上パラメータ通知を受け取ることを通知登録（水平補間数）
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLTH,
                (o, m) =>
                {
                    // The eight corner messages carry doubles. The values they deliver land in the
                    // corner properties and then run the corner branch of OnPropertyChanged,
                    // exactly as a user edit does.
                    refresh4CornerLTH(m);
                });

            // リモートメッセージ基本パラメータの左上パラメータ通知を受け取ることを通知登録（垂直補間数）
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLTV,
                (o, m) =>
                {
                    refresh4CornerLTV(m);
                });

            // リモートメッセージ基本パラメータの右上パラメータ通知を受け取ることを通知登録（水平補間数）
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerRTH,
                (o, m) =>
                {
                    refresh4CornerRTH(m);
                });

            // リモートメッセージ基本パラメータの右上パラメータ通知を受け取ることを通知登録（垂直補間数）
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerRTV,
                (o, m) =>
                {
                    refresh4CornerRTV(m);
                });

            // リモートメッセージ基本パラメータの左下パラメータ通知を受け取ることを通知登録（水平補間数）
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLBH,
                (o, m) =>
                {
                    refresh4CornerLBH(m);
                });

            // リモートメッセージ基本パラメータの左下パラメータ通知を受け取ることを通知登録（垂直補間数）
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLBV,
                (o, m) =>
                {
                    refresh4CornerLBV(m);
                });

            // リモートメッセージ基本パラメータの右下パラメータ通知を受け取ることを通知登録（水平補間数）
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerRBH,
                (o, m) =>
                {
                    refresh4CornerRBH(m);
                });

            // リモートメッセージ基本パラメータの右下パラメータ通知を受け取ることを通知登録（垂直補間数）
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerRBV,
                (o, m) =>
                {
                    refresh4CornerRBV(m);
                });

            // リモートメッセージ基本パラメータの水平リニアリティパラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLinearityH,
                (o, m) =>
                {
                    // The linearity and pincushion messages carry int values, which match the int
                    // properties they set. A message of another type sent under the same token
                    // does not reach this handler, because the message type is part of the
                    // registration key.
                    refresh4CornerLinearityH(m);
                });

            // リモートメッセージ基本パラメータの垂直リニアリティパラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLinearityV,
                (o, m) =>
                {
                    refresh4CornerLinearityV(m);
                });

            // リモートメッセージ基本パラメータの上辺パラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerPincushionU,
                (o, m) =>
                {
                    refresh4CornerPincushionU(m);
                });

            // リモートメッセージ基本パラメータの下辺パラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerPincushionD,
                (o, m) =>
                {
                    refresh4CornerPincushionD(m);
                });

            // リモートメッセージ基本パラメータの左辺パラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerPincushionL,
                (o, m) =>
                {
                    refresh4CornerPincushionL(m);
                });

            // リモートメッセージ基本パラメータの右辺パラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerPincushionR,
                (o, m) =>
                {
                    refresh4CornerPincushionR(m);
                });

            // リモートメッセージ基本パラメータの垂直回転パラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneVK,
                (o, m) =>
                {
                    // The keystone rotation and slide messages carry doubles. OnPropertyChanged
                    // later rounds the two rotation values to one decimal, while the slide values
                    // are kept as received.
                    refreshKeyStoneVK(m);
                });

            // リモートメッセージ基本パラメータの水平回転パラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneHK,
                (o, m) =>
                {
                    refreshKeyStoneHK(m);
                });

            // リモートメッセージ基本パラメータの垂直スライドパラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneVB,
                (o, m) =>
                {
                    refreshKeyStoneVB(m);
                });

            // リモートメッセージ基本パラメータの水平スライドパラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneHB,
                (o, m) =>
                {
                    refreshKeyStoneHB(m);
                });

            // リモートメッセージ基本パラメータの回転パラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerRotation,
                (o, m) =>
                {
                    // The two rotation values received here are sent to the panel. They are not
                    // part of the stored record or of the undo snapshots, and SetProjectId does
                    // not reload them.
                    refresh4CornerRotation(m);
                });

            // リモートメッセージ基本パラメータの回転パラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneRotation,
                (o, m) =>
                {
                    refreshKeyStoneRotation(m);
                });

            // リモートメッセージ基本パラメータの4隅補正繰り込み有無パラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerAutoReduce,
                (o, m) =>
                {
                    // Like the rotations, the two auto-reduce flags only change what is sent to
                    // the panel, and OnPropertyChanged records no undo entry when they change.
                    refresh4CornerAutoReduce(m);
                });
            // リモートメッセージ基本パラメータのキーストーン繰り込み有無パラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<bool>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneAutoReduce,
                (o, m) =>
                {
                    refreshKeyStoneAutoReduce(m);
                });

            // リモートメッセージ基本パラメータのセーブイン切り替え用パラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshProjectorGeoSaveIn,
                (o, m) =>
                {
                    // A save-in change reloads the whole record and resends it, because for a
                    // projector the stored record depends on the selected save-in slot.
                    refreshSaveIn(m);
                });

            // リモートメッセージ基本パラメータのアスペクト比切替えパラメータ通知を受け取ることを通知登録
            WeakReferenceMessenger.Default.Register<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshProjectorGeoAspectRatio,
                (o, m) =>
                {
                    // An aspect ratio change resets the geometry values to their defaults through
                    // the normal property setters.
                    refreshAspectRatio(m);
                });
        }

        /// <summary>
        /// 非表示時の処理です。
        /// </summary>
        protected override void OnDeactivated()
        {
            // Each Unregister below must use the same message type as the matching Register call
            // in OnActivated. With another type, that registration would stay in place, and the
            // next activation would throw on the duplicate.
            base.OnDeactivated();

            // 再同期用通知受け取り登録解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(
                this,
                MessageToken.RefreshFmpGeoEnable);

            // The corner offset tokens were registered with double messages, so they are removed
            // with TransferValueMessage<double>.
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLTH);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLTV);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerRTH);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerRTV);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLBH);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLBV);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerRBH);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerRBV);

            // The linearity and pincushion tokens were registered with int messages and are
            // removed with the same type.
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLinearityH);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerLinearityV);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerPincushionU);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerPincushionD);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerPincushionL);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerPincushionR);

            // The keystone rotation and slide tokens use double messages, as do the two rotation
            // tokens that follow.
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneVK);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneHK);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneVB);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneHB);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerRotation);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneRotation);

            // 再同期用通知受け取り登録解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(
                this,
                MessageToken.RefreshFmpGeo4CornerAutoReduce);

            // 再同期用通知受け取り登録解除
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(
                this,
                MessageToken.RefreshFmpGeoKeyStoneAutoReduce);

            // The save-in and aspect ratio tokens use int messages. Their handlers never read the
            // payload value, only the arrival of the message.
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(
               this,
               MessageToken.RefreshProjectorGeoSaveIn);

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(
               this,
               MessageToken.RefreshProjectorGeoAspectRatio);
        }

        /// <summary>
        /// プロジェクトIDを設定する
        /// </summary>
        public void SetProjectId()
        {
            // The device to load is taken from the ShowDeviceId of the right floating window. The
            // null-forgiving operator only silences the compiler, so the null check below still
            // guards against a missing service.
            RightFloatingWindowViewModel viewModel = App.GetService<RightFloatingWindowViewModel>()!;
            string deviceId = string.Empty;
            if (viewModel != null)
            {
                deviceId = viewModel.ShowDeviceId;
                // If no device ID is shown, _projectId keeps its previous value, and the record
                // below is looked up again for that earlier device.
                if (!string.IsNullOrEmpty(deviceId))
                {
                    _projectId = deviceId;
                }
            }
            // The record is reloaded on every call, so after a save-in switch it points to the
            // data of the new slot.
            _data = GetGeoWarpAdjData();

            // The whole load runs with _isInitial set, so filling the screen from stored data
            // creates no undo entry and pushes nothing to the panel. RecalcByBasicAdjustParam does
            // the panel update instead.
            _isInitial = true;
            // The order of these assignments does not matter, because no branch of
            // OnPropertyChanged runs during the load. The panel receives the keystone mode and the
            // values only when RecalcByBasicAdjustParam is called.
            IsKeystoneChecked = _data.IsKyeStone;                        // キーストーン入力状態
            // The corner values are offsets from each corner of the resolution rectangle.
            // Update4cornerLinearityAuto adds them to the panel width and height to get the actual
            // positions.
            UpperLeftH = _data.FourCornerUL_H;                           // 左上補正点の左右補正値
            UpperLeftV = _data.FourCornerUL_V;                           // 左上補正点の上下補正値
            UpperRightH = _data.FourCornerUR_H;                          // 右上補正点の左右補正値
            UpperRightV = _data.FourCornerUR_V;                          // 右上補正点の上下補正値
            LowerLeftH = _data.FourCornerBL_H;                           // 左下補正点の左右補正値
            LowerLeftV = _data.FourCornerBL_V;                           // 左下補正点の上下補正値
            LowerRightH = _data.FourCornerBR_H;                          // 右下補正点の左右補正値
            LowerRightV = _data.FourCornerBR_V;                          // 右下補正点の上下補正値
            // Pincushion and linearity are stored as non-int values but shown as int, so any
            // fractional part is truncated on load.
            PincushionU = (int)_data.PincushionU;                        // 糸巻き歪み補正値（上）
            PincushionD = (int)_data.PincushionD;                        // 糸巻き歪み補正値（下）
            PincushionL = (int)_data.PincushionL;                        // 糸巻き歪み補正値（左）
            PincushionR = (int)_data.PincushionR;                        // 糸巻き歪み補正値（右）
            LinearityH = (int)_data.LinearityH;                          // ラスタ直線化補正値（左右）
            LinearityV = (int)_data.LinearityV;                          // ラスタ直線化補正値（上下）
            // AutoAdjustFlg is loaded, but the automatic linearity is not recomputed here, because
            // OnPropertyChanged is skipped. The stored LinearityH and LinearityV are shown as they
            // are.
            AutoAdjustFlg = _data.LinearityAuto;                         // ラスタ直線化の自動補正
            // KeyStoneRotationX feeds the vertical rotation and KeyStoneRotationY the horizontal
            // one. The undo snapshot and the write-back in OnPropertyChanged use the same pairing,
            // as does ShiftX for the horizontal slide and ShiftY for the vertical slide.
            KeystoneVK = _data.KeyStoneRotationX;                        // キーストン歪み（上下回転）
            KeystoneHK = _data.KeyStoneRotationY;                        // キーストン歪み（左右回転）
            KeystoneHB = _data.KeyStoneShiftX;                           // キーストン歪み（左右スライド）
            KeystoneVB = _data.KeyStoneShiftY;                           // キーストン歪み（上下スライド）
            // Loaded values are not rounded here. The one-decimal rounding of LensThrowRatio and
            // of the keystone rotations happens only on the next change handled by
            // OnPropertyChanged.
            LensThrowRatio = _data.KeyStoneDistance;                     // レンズスロー比
            // Rotation4Corner, RotationKeystone and the two auto-reduce flags are not part of this
            // load, so they keep whatever values they had before the reload.
            _isInitial = false;
        }

        /// <summary>
        /// 基本補正パラメータ調整で変更した場合の再計算
        /// </summary>
        public void RecalcByBasicAdjustParam()
        {
            // This must run after SetProjectId, because it sends the current property values to
            // the panel. It is also the only place that updates _resolutionInfo, on which both the
            // corner range and the automatic linearity depend. With no panel available, nothing
            // here changes.
            var panel = App.GetService<Fmp3DSimGeoAdjustGridPanel>()!;
            if (panel != null)
            {
                int nx = 0;
                int ny = 0;
                // Both variables start at 0 because C# requires ref arguments to be assigned
                // before the call. GetResolution fills them through the references.
                panel.GetResolution(ref nx, ref ny);
                _resolutionInfo.Width = nx;
                _resolutionInfo.Height = ny;

                // The usable corner offset range is symmetric and derived from the panel height
                // only: for a height of 1080 the limit is 1080 / 2 - 1 = 539, so corners range
                // from -539 to 539. Integer division applies, so an odd height of 1081 gives the
                // same 539.
                CornerMax = _resolutionInfo.Height / 2 - 1;
                // The lower limit mirrors the upper one, so the corner range is always symmetric
                // around 0.
                CornerMin = CornerMax * -1;

                // All panel calls here pass false as their last argument, unlike the user-driven
                // updates in OnPropertyChanged, which pass true.
                panel.SetKeyStoneMode(IsKeystoneChecked, false);
                // Both the four-corner set and the keystone set are sent here, whatever
                // IsKeystoneChecked holds. OnPropertyChanged, by contrast, sends only one of them,
                // chosen by that flag.
                panel.SetLinearity(LinearityV, LinearityH, false);
                panel.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH, LowerLeftV, LowerRightH, LowerRightV,
                                                   PincushionU, PincushionD, PincushionL, PincushionR, Is4CornerAutoReduce, false);
                panel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, false);
                // The 0 argument is passed the same way in every SetKeyStone call in this class.
                panel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, false);
            }
        }

        /// <summary>
        /// 調整点リセットボタンクリック時処理（左上調整点）
        /// </summary>
        public void ResetLeftTopCorner()
        {
            // The bound controls still show the zeroed values right away, because
            // OnPropertyChanged calls the base implementation before it checks _isInitial.
            _isInitial = true;
            UpperLeftH = 0;
            UpperLeftV = 0;
            _isInitial = false;
            // Both corner values are set while _isInitial is true, so OnPropertyChanged skips
            // them. Bumping this counter raises a single CornerResetFlag change instead, which
            // pushes all four corners to the panel once and records one undo entry for the whole
            // reset rather than one per axis.
            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// 調整点リセットボタンクリック時処理（右上調整点）
        /// </summary>
        public void ResetRightTopCorner()
        {
            // The upper right point is reset with the same pattern: two silent assignments, then
            // one CornerResetFlag change that sends all the corners and records a single undo
            // entry.
            _isInitial = true;
            UpperRightH = 0;
            UpperRightV = 0;
            _isInitial = false;
            // The step of 0.0000001 only has to make the double differ from its previous value,
            // because the generated setter raises no change for an equal value. No code in this
            // class reads the flag's value as a quantity.
            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// 調整点リセットボタンクリック時処理（左下調整点）
        /// </summary>
        public void ResetLeftBottomCorner()
        {
            // If both lower left values were already 0, the assignments change nothing, but the
            // flag step still sends the corners and records an undo entry.
            _isInitial = true;
            LowerLeftH = 0;
            LowerLeftV = 0;
            _isInitial = false;
            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// 調整点リセットボタンクリック時処理（右下調整点）
        /// </summary>
        public void ResetRightBottomCorner()
        {
            // The lower right point is reset with the same sequence as the other three corner
            // resets.
            _isInitial = true;
            LowerRightH = 0;
            LowerRightV = 0;
            _isInitial = false;
            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// プロパティ変更時処理
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base call comes first, so bindings receive PropertyChanged for every change,
            // including those made while _isInitial is set.
            base.OnPropertyChanged(e);

            // UIの初期更新中の場合は処理をスキップ
            if (_isInitial)
            {
                // During SetProjectId and the corner resets, this returns before any panel call,
                // linearity update or undo recording takes place.
                return;
            }

            // The panel is looked up again on every change. When it is not available, the panel
            // calls are skipped, but the automatic linearity and the undo recording below still
            // run.
            var panel = App.GetService<Fmp3DSimGeoAdjustGridPanel>()!;

            // IsKeystoneChecked変更通知
            if (e.PropertyName == "IsKeystoneChecked")
            {
                if (panel != null)
                {
                    // _isInitial is always false at this point because of the early return above,
                    // so every panel call in this method passes true as its last argument.
                    panel.SetKeyStoneMode(IsKeystoneChecked, !_isInitial);
                    // Turning keystone mode on sends the keystone parameters. Turning it off sends
                    // only the corner rotation, not the corner points.
                    if (IsKeystoneChecked)
                    {
                        // キーストーン補正 が有効の場合
                        panel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                    }
                    else
                    {
                        panel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                    }
                }
            }

            // 4隅補正
            if ((e.PropertyName == "UpperLeftH")
                || (e.PropertyName == "LowerLeftH")
                || (e.PropertyName == "UpperLeftV")
                || (e.PropertyName == "LowerLeftV")
                || (e.PropertyName == "UpperRightH")
                || (e.PropertyName == "LowerRightH")
                || (e.PropertyName == "UpperRightV")
                || (e.PropertyName == "LowerRightV")
                || (e.PropertyName == "PincushionU")
                || (e.PropertyName == "PincushionD")
                || (e.PropertyName == "PincushionL")
                || (e.PropertyName == "PincushionR")
                || (e.PropertyName == "CornerResetFlag"))
            {
                if (panel != null)
                {
                    // All eight corner values and all four pincushion values are sent together,
                    // whichever single property changed.
                    panel.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH,
                        LowerLeftV, LowerRightH, LowerRightV, PincushionU, PincushionD, PincushionL, PincushionR,
                        Is4CornerAutoReduce, !_isInitial);
                }
                // Any corner or edge change can alter the automatic linearity. When AutoAdjustFlg
                // is on, the helper assigns LinearityH and LinearityV, which re-enter this method
                // and push the new linearity to the panel.
                Update4cornerLinearityAuto();
            }

            // 周辺光量均一化
            if (e.PropertyName == "AutoAdjustFlg")
            {
                // Switching AutoAdjustFlg on recomputes the linearity from the current corners at
                // once. Switching it off leaves LinearityH and LinearityV at their last values.
                Update4cornerLinearityAuto();
            }

            // ラスター直線補正
            if (((e.PropertyName == "LinearityH") || (e.PropertyName == "LinearityV")) && panel != null)
            {
                // This branch also runs for linearity changes made by Update4cornerLinearityAuto,
                // by remote messages and by undo, because each of them sets the properties through
                // their setters.
                panel.SetLinearity(LinearityV, LinearityH, !_isInitial);
            }

            // 垂直回転
            if (e.PropertyName == "KeystoneVK")
            {
                // Rounding to one decimal through decimal avoids double midpoint errors. Writing
                // the rounded value back raises a second change for the same property, and this
                // block runs again. The second pass rounds an already rounded value, so the
                // assignment makes no change and the recursion stops, but the panel update and the
                // undo entry happen on both passes.
                decimal tmpVal = (decimal)KeystoneVK;
                // 小数点以下1桁で丸める
                tmpVal = Math.Round(tmpVal, 1, MidpointRounding.AwayFromZero);
                KeystoneVK = (double)tmpVal;
                if (panel != null)
                {
                    // The panel call follows the write-back, so after a rounding change the inner
                    // pass and the outer pass both send the rounded value.
                    panel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                }
            }

            // 水平回転
            if (e.PropertyName == "KeystoneHK")
            {
                // The horizontal rotation is rounded like the vertical one: through decimal to one
                // decimal, with midpoints going away from zero. So 1.25 becomes 1.3 and -1.25
                // becomes -1.3.
                decimal tmpVal = (decimal)KeystoneHK;
                // 小数点以下1桁で丸める
                tmpVal = Math.Round(tmpVal, 1, MidpointRounding.AwayFromZero);
                KeystoneHK = (double)tmpVal;
                if (panel != null)
                {
                    panel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                }
            }

            // 垂直スライド
            if (e.PropertyName == "KeystoneVB")
            {
                // The slide values are not rounded, so any precision from a slider or a remote
                // message is sent to the panel and stored as it is.
                if (panel != null)
                {
                    panel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                }
            }

            // 水平スライド
            if (e.PropertyName == "KeystoneHB")
            {
                if (panel != null)
                {
                    panel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                }
            }

            // 4隅補正/キーストーン自動繰り込み有無
            if (((e.PropertyName == "Is4CornerAutoReduce") || (e.PropertyName == "IsKeyStoneAutoReduce")) && panel != null)
            {
                // Changing either auto-reduce flag resends only the set that IsKeystoneChecked
                // selects. A change to the flag of the inactive mode therefore goes out only with
                // the next call that includes that flag.
                if (IsKeystoneChecked)
                {
                    panel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                }
                else
                {
                    // In four-corner mode, both the points and the rotation are resent, because
                    // both calls take Is4CornerAutoReduce.
                    panel.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH, LowerLeftV, LowerRightH, LowerRightV,
                        PincushionU, PincushionD, PincushionL, PincushionR, Is4CornerAutoReduce, !_isInitial);

                    panel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                }
            }

            // レンズスロー比調整値[-]
            if (e.PropertyName == "LensThrowRatio")
            {
                decimal tmpVal = (decimal)LensThrowRatio;
                tmpVal = Math.Round(tmpVal, 1, MidpointRounding.AwayFromZero);
                // As with the keystone rotation, assigning the rounded value re-enters
                // OnPropertyChanged. Example: 2.25 becomes 2.3, and then 2.3 rounds to itself,
                // which ends the recursion.
                LensThrowRatio = (double)tmpVal;
                if (panel != null)
                {
                    // The panel always receives the rounded throw ratio, even when the rounding
                    // changed the value and re-entered this method.
                    panel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                }
            }

            // 4隅補正/キーストーンの回転補正
            if (((e.PropertyName == "Rotation4Corner")
                || (e.PropertyName == "RotationKeystone"))
                && (panel != null))
            {
                // As with auto-reduce, a rotation change for the inactive mode is not sent now. It
                // goes out with the next call that includes it.
                if (IsKeystoneChecked)
                {
                    panel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0, IsKeyStoneAutoReduce, !_isInitial);
                }
                else
                {
                    panel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                }
            }

            // Undo/Redoスタックに更新情報を格納
            if ((e.PropertyName == "IsKeystoneChecked")
                || (e.PropertyName == "UpperLeftH")
                || (e.PropertyName == "UpperLeftV")
                || (e.PropertyName == "UpperRightH")
                || (e.PropertyName == "UpperRightV")
                || (e.PropertyName == "LowerLeftH")
                || (e.PropertyName == "LowerLeftV")
                || (e.PropertyName == "LowerRightH")
                || (e.PropertyName == "LowerRightV")
                || (e.PropertyName == "PincushionU")
                || (e.PropertyName == "PincushionD")
                || (e.PropertyName == "PincushionL")
                || (e.PropertyName == "PincushionR")
                || (e.PropertyName == "LinearityH")
                || (e.PropertyName == "LinearityV")
                || (e.PropertyName == "AutoAdjustFlg")
                || (e.PropertyName == "KeystoneVK")
                || (e.PropertyName == "KeystoneHK")
                || (e.PropertyName == "KeystoneVB")
                || (e.PropertyName == "KeystoneHB")
                || (e.PropertyName == "LensThrowRatio")
                || (e.PropertyName == "CornerResetFlag")
                )
            {
                // Undo用補正データ
                UndoPropertyValueList data = new UndoPropertyValueList();

                // Each undo entry is a snapshot of every basic parameter, not just the one that
                // changed. The old values come from _data, which still holds the previous state
                // because it is overwritten only after UndoUtils.Add.
                UndoPropertyValue tmpData;
                // キーストーン変形
                tmpData = CreateUndoPropertyHistory("IsKeystoneChecked", _data.IsKyeStone, IsKeystoneChecked);
                // The entry always holds these 21 properties in this order, and OnUndoCallback
                // restores them in the same order.
                data.PropertyValues.Add(tmpData);
                // 左上調整点H
                tmpData = CreateUndoPropertyHistory("UpperLeftH", _data.FourCornerUL_H, UpperLeftH);
                data.PropertyValues.Add(tmpData);
                // 左上調整点V
                tmpData = CreateUndoPropertyHistory("UpperLeftV", _data.FourCornerUL_V, UpperLeftV);
                data.PropertyValues.Add(tmpData);
                // 右上調整点H
                tmpData = CreateUndoPropertyHistory("UpperRightH", _data.FourCornerUR_H, UpperRightH);
                data.PropertyValues.Add(tmpData);
                // 右上調整点V
                tmpData = CreateUndoPropertyHistory("UpperRightV", _data.FourCornerUR_V, UpperRightV);
                data.PropertyValues.Add(tmpData);
                // 左下調整点H
                tmpData = CreateUndoPropertyHistory("LowerLeftH", _data.FourCornerBL_H, LowerLeftH);
                data.PropertyValues.Add(tmpData);
                // 左下調整点V
                tmpData = CreateUndoPropertyHistory("LowerLeftV", _data.FourCornerBL_V, LowerLeftV);
                data.PropertyValues.Add(tmpData);
                // 右下調整点H
                tmpData = CreateUndoPropertyHistory("LowerRightH", _data.FourCornerBR_H, LowerRightH);
                data.PropertyValues.Add(tmpData);
                // 右下調整点V
                tmpData = CreateUndoPropertyHistory("LowerRightV", _data.FourCornerBR_V, LowerRightV);
                data.PropertyValues.Add(tmpData);
                // 枕型歪み上
                tmpData = CreateUndoPropertyHistory("PincushionU", (int)_data.PincushionU, PincushionU);
                // The old pincushion and linearity values are cast to int so that both boxed
                // values are int. CreateUndoPropertyHistory needs this to choose the int slot and
                // to unbox the new value.
                data.PropertyValues.Add(tmpData);
                // 枕型歪み下
                tmpData = CreateUndoPropertyHistory("PincushionD", (int)_data.PincushionD, PincushionD);
                data.PropertyValues.Add(tmpData);
                // 枕型歪み左
                tmpData = CreateUndoPropertyHistory("PincushionL", (int)_data.PincushionL, PincushionL);
                data.PropertyValues.Add(tmpData);
                // 枕型歪み右
                tmpData = CreateUndoPropertyHistory("PincushionR", (int)_data.PincushionR, PincushionR);
                data.PropertyValues.Add(tmpData);
                // リニアリティ水平
                tmpData = CreateUndoPropertyHistory("LinearityH", (int)_data.LinearityH, LinearityH);
                data.PropertyValues.Add(tmpData);
                // リニアリティ垂直
                tmpData = CreateUndoPropertyHistory("LinearityV", (int)_data.LinearityV, LinearityV);
                data.PropertyValues.Add(tmpData);
                // リニアリティ水平垂直自動調整フラグ
                tmpData = CreateUndoPropertyHistory("AutoAdjustFlg", _data.LinearityAuto, AutoAdjustFlg);
                // The flag comes after the linearity values in the snapshot. On undo, the recorded
                // linearity values are therefore applied before the flag itself is restored.
                data.PropertyValues.Add(tmpData);
                // 垂直回転
                tmpData = CreateUndoPropertyHistory("KeystoneVK", _data.KeyStoneRotationX, KeystoneVK);
                data.PropertyValues.Add(tmpData);
                // 水平回転
                tmpData = CreateUndoPropertyHistory("KeystoneHK", _data.KeyStoneRotationY, KeystoneHK);
                data.PropertyValues.Add(tmpData);
                // 水平スライド
                tmpData = CreateUndoPropertyHistory("KeystoneHB", _data.KeyStoneShiftX, KeystoneHB);
                data.PropertyValues.Add(tmpData);
                // 垂直スライド
                tmpData = CreateUndoPropertyHistory("KeystoneVB", _data.KeyStoneShiftY, KeystoneVB);
                data.PropertyValues.Add(tmpData);
                // レンズスロー比
                tmpData = CreateUndoPropertyHistory("LensThrowRatio", _data.KeyStoneDistance, LensThrowRatio);
                data.PropertyValues.Add(tmpData);

                // The owner is set so that OnUndoCallback can tell this view's entries from those
                // of other views.
                data.OwnerUIParts = this;
                // One entry is added per handled change. A rounding pass or a linearity
                // recomputation that re-enters this method adds its own entry as well.
                UndoUtils.Add(data);

                // 基本補正のパラメータ
                _data.IsKyeStone = IsKeystoneChecked;                        // キーストーン入力状態
                // After recording, _data becomes the new baseline for the next undo entry and for
                // slider undo capture. This is also the stored device record returned by
                // GetGeoWarpAdjData, so every recorded change persists to it immediately.
                _data.FourCornerUL_H = UpperLeftH;                           // 左上補正点の左右補正値
                _data.FourCornerUL_V = UpperLeftV;                           // 左上補正点の上下補正値
                _data.FourCornerUR_H = UpperRightH;                          // 右上補正点の左右補正値
                _data.FourCornerUR_V = UpperRightV;                          // 右上補正点の上下補正値
                _data.FourCornerBL_H = LowerLeftH;                           // 左下補正点の左右補正値
                _data.FourCornerBL_V = LowerLeftV;                           // 左下補正点の上下補正値
                _data.FourCornerBR_H = LowerRightH;                          // 右下補正点の左右補正値
                _data.FourCornerBR_V = LowerRightV;                          // 右下補正点の上下補正値
                // The int pincushion and linearity values are written back into the record's
                // fields. Any fractional part truncated on load is therefore also gone from the
                // stored record after the first recorded change.
                _data.PincushionU = PincushionU;                             // 糸巻き歪み補正値（上）
                _data.PincushionD = PincushionD;                             // 糸巻き歪み補正値（下）
                _data.PincushionL = PincushionL;                             // 糸巻き歪み補正値（左）
                _data.PincushionR = PincushionR;                             // 糸巻き歪み補正値（右）
                _data.LinearityH = LinearityH;                               // ラスタ直線化補正値（左右）
                _data.LinearityV = LinearityV;                               // ラスタ直線化補正値（上下）
                _data.LinearityAuto = AutoAdjustFlg;                         // ラスタ直線化の自動補正
                _data.KeyStoneRotationX = KeystoneVK;                        // キーストン歪み（上下回転）
                _data.KeyStoneRotationY = KeystoneHK;                        // キーストン歪み（左右回転）
                _data.KeyStoneShiftX = KeystoneHB;                           // キーストン歪み（左右スライド）
                _data.KeyStoneShiftY = KeystoneVB;                           // キーストン歪み（上下スライド）
                // The throw ratio is stored after rounding, because by this point LensThrowRatio
                // already holds its one-decimal value.
                _data.KeyStoneDistance = LensThrowRatio;                     // レンズスロー比
            }
        }

        /// <summary>
        /// 周辺光量均一化のラスタ直線線補正値計算
        /// </summary>
        /// <returns>計算結果が有効（自動補正が有効、補正値が変化）か</returns>
        private bool Update4cornerLinearityAuto()
        {
            // The method returns true only when AutoAdjustFlg is on and at least one linearity
            // value changed. With the flag off, nothing is computed and false is returned.
            bool result = false;
            
            // 「周辺光量均一化」が有効状態
            if (AutoAdjustFlg == true)
            {
                // The corner points are placed in panel pixel coordinates. The right corners are
                // offset by Width and the bottom corners by Height, so with zero offsets the four
                // points form the full resolution rectangle.
                double d00 = UpperLeftH;
                double d01 = UpperLeftV;
                // The width and height come from the last RecalcByBasicAdjustParam call. Before
                // that call, they hold whatever new Resolution() set.
                double d10 = _resolutionInfo.Width + UpperRightH;
                double d11 = UpperRightV;
                double d20 = LowerLeftH;
                // For a 1920 × 1080 panel with only UpperLeftV = 10, the left side runs from 10 to
                // 1080 and the right side from 0 to 1080, so the vertical ratio is 1070 / 1080.
                double d21 = _resolutionInfo.Height + LowerLeftV;
                double d30 = _resolutionInfo.Width + LowerRightH;
                double d31 = _resolutionInfo.Height + LowerRightV;
                // The vertical coordinates feed the value stored as LinearityH, and the horizontal
                // ones feed LinearityV. This pairing is kept as is, because the panel and the undo
                // entries use the same names.
                int tmpLinearityH = CalcLinearity(d01, d11, d21, d31);                 //  垂直方向リニアリティ
                // Assigning LinearityH re-enters OnPropertyChanged, which sends the linearity to
                // the panel and records an undo entry before LinearityV is computed.
                if (tmpLinearityH != LinearityH)
                {
                    LinearityH = tmpLinearityH;
                    result = true;
                }
                // The horizontal pass divides the top width, from UpperLeftH to Width +
                // UpperRightH, by the bottom width, from LowerLeftH to Width + LowerRightH.
                int tmpLinearityV = CalcLinearity(d00, d20, d10, d30);                 //  水平方向リニアリティ
                if (tmpLinearityV != LinearityV)
                {
                    LinearityV = tmpLinearityV;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// リニアリティ値を計算
        /// </summary>
        /// <param name="d00">位置00</param>
        /// <param name="d01">位置01</param>
        /// <param name="d10">位置10</param>
        /// <param name="d11">位置11</param>
        /// <returns>計算結果</returns>
        private int CalcLinearity(double d00, double d01, double d10, double d11)
        {
            // Equal far-side coordinates would make the divisor zero, so the linearity is 0. This
            // includes the state where the resolution is still 0 × 0 and all offsets are zero.
            if ((d11 - d01) == 0)
            {
                return 0;
            }

            int retVal;
            // The ratio is the first side's length over the second side's length, in the order the
            // callers pass them. For a 1080-high panel with UpperLeftV = 10, it is 1070 / 1080,
            // about 0.9907.
            double tmpVal = (d10 - d00) / (d11 - d01);
            // A ratio of exactly 1 means both sides have the same length, so no correction is
            // needed. The polynomial at 1 gives about 0.14, so this branch pins the result to 0
            // instead.
            if (tmpVal == 1)
            {
                retVal = 0;
            }
            else
            {
                // Continuing that example, the square is about 0.9816 and the cubic gives about
                // -3.41. Adding 0.5 gives -2.91, and the int cast truncates that to -2.
                tmpVal *= tmpVal;
                // The ratio is squared first and then fed into a cubic, so the result depends only
                // on the magnitude of the ratio and not its sign. The + 0.5 before the int cast
                // rounds positive results to nearest but only truncates negative ones toward zero.
                // Example: a ratio of 1.1 gives a square of 1.21 and about 45.9, which becomes 46.
                retVal = (int)(42.6521 * tmpVal * tmpVal * tmpVal - 232.6243 * tmpVal * tmpVal + 527.8745 * tmpVal - 337.7671 + 0.5);
            }
            // The result is clamped to the signed range of -127 to 127.
            if (retVal < -127)
            {
                // A ratio of 0.5 squares to 0.25, and the cubic gives about -219, which is clamped
                // here to -127.
                retVal = -127;
            }
            if (retVal > 127)
            {
                // A ratio of 2 squares to 4, and the cubic gives about 781, which is clamped here
                // to 127.
                retVal = 127;
            }
            return retVal;
        }

        /// <summary>
        /// ジオメトリー補正データ取得処理
        /// </summary>
        /// <returns>ジオメトリー補正データ</returns>
        private WarpAdjustData GetGeoWarpAdjData()
        {
            // This default record is returned when the lookup finds nothing usable. Otherwise, it
            // is replaced by the stored record or added to the history below.
            var data = new WarpAdjustData();
            BaseObject baseObj = MasterDataManager.Default.GetObject(_projectId);
            if (baseObj != null)
            {
                // An FMP output uses a fixed slot. A projector, handled in the next branch, uses
                // the slot selected by its save-in index.
                if (baseObj is FmpOutput)
                {
                    var fmpOutput = (FmpOutput)baseObj;
                    if (fmpOutput.FmpAdjustInfoList.Count == 0)
                    {
                        var fmpadjustinfo = new FmpAdjustInformation();
                        fmpOutput.FmpAdjustInfoList.Add(fmpadjustinfo);
                    }
                    // Only the first adjust-info entry and the first slot of its warp history are
                    // used for this output type. An empty info list gets one default entry first,
                    // so ElementAt(0) has something to read.
                    if (fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                    {
                        // A missing history in the first slot is created in place, so the
                        // four-corner search below always has a history to search.
                        fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                    }

                    bool b = false;
                    // Only the first entry typed Fourcorner is used. Any later entry with the same
                    // type is ignored.
                    foreach (var a in fmpOutput.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                    {
                        if (a.AdjustDataType == AdjustDataTypes.Fourcorner)
                        {
                            // This cast requires every entry typed Fourcorner to be a
                            // WarpAdjustData, or it throws InvalidCastException.
                            data = (WarpAdjustData)a;
                            b = true;
                            break;
                        }
                    }
                    // When no four-corner record exists, a new one is created and added to the
                    // history. From then on, the returned object is the stored record itself, so
                    // later writes to _data change the device data directly.
                    if (!b)
                    {
                        data.AdjustDataType = AdjustDataTypes.Fourcorner;
                        fmpOutput.FmpAdjustInfoList.ElementAt(0).
                            WarpHistoryList[0].AdjustDataList.Add(data);
                    }
                }
                else if (baseObj is ProjectorObject)
                {
                    var projector = (ProjectorObject)baseObj;
                    // A projector keeps one history per save-in slot, and the slot is chosen by
                    // GeoSaveInIndex. Changing the save-in therefore needs a reload through
                    // SetProjectId.
                    if (projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex] == null)
                    {
                        // GeoSaveInIndex must be a valid index into WarpHistoryList, or the
                        // indexer throws here.
                        projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex] = new AdjustHistory();
                    }

                    bool b = false;
                    foreach (var a in projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex].AdjustDataList)
                    {
                        if (a.AdjustDataType == AdjustDataTypes.Fourcorner)
                        {
                            data = (WarpAdjustData)a;
                            b = true;
                            break;
                        }
                    }
                    if (!b)
                    {
                        data.AdjustDataType = AdjustDataTypes.Fourcorner;
                        // The new record is added to the selected slot only. Other save-in slots
                        // keep their own records, or none.
                        projector.AdjustInfo.WarpHistoryList[projector.AdjustInfo.GeoSaveInIndex].AdjustDataList.Add(data);
                    }
                }
            }
            // If the ID is not found, or the object is neither type, the result is a fresh,
            // detached record with default values that is not stored anywhere.
            return data;
        }

        /// <summary>
        /// リモートメッセージ左上角のパラメータ通知を受け取る（水平補間数）
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerLTH(TransferValueMessage<double> msg)
        {
            // Remote messages are broadcast for all devices. Each handler ignores the message
            // unless the device loaded here is the current object.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // Remote corner values get 0.01 added before rounding to one decimal, so a value
            // sitting just below a tenth moves up to it. Example: 3.449 + 0.01 = 3.459, which
            // rounds to 3.5 instead of 3.4. The default rounding mode is to even, so 2.24 becomes
            // 2.25 and then 2.2.
            UpperLeftH = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// リモートメッセージ左上角のパラメータ通知を受け取る（垂直補間数）
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerLTV(TransferValueMessage<double> msg)
        {
            // This handler uses the same current-device check as refresh4CornerLTH, and the
            // vertical offset gets the same + 0.01 and one-decimal rounding.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // For negative values, the added 0.01 moves the value toward zero: -3.449 + 0.01 =
            // -3.439, which rounds to -3.4.
            UpperLeftV = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// リモートメッセージ右上角のパラメータ通知を受け取る（水平補間数）
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerRTH(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // A value that is already on a tenth stays there: 5.3 + 0.01 = 5.31, which rounds back
            // to 5.3.
            UpperRightH = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// リモートメッセージ右上角のパラメータ通知を受け取る（垂直補間数）
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerRTV(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // Like the other corner handlers, this stores a value that has already been rounded,
            // so OnPropertyChanged does no further rounding for corners.
            UpperRightV = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// リモートメッセージ左下角のパラメータ通知を受け取る（水平補間数）
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerLBH(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The rounded value reaches OnPropertyChanged only if it differs from the current
            // LowerLeftH. An equal value raises no change, so no panel call or undo entry follows.
            LowerLeftH = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// リモートメッセージ左下角のパラメータ通知を受け取る（垂直補間数）
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerLBV(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // When AutoAdjustFlg is on, assigning a corner value here can also change LinearityH
            // and LinearityV, through the corner branch of OnPropertyChanged.
            LowerLeftV = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// リモートメッセージ右下角のパラメータ通知を受け取る（水平補間数）
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerRBH(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The lower right values follow the same steps: a device check, + 0.01, one-decimal
            // rounding and a setter call.
            LowerRightH = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// リモートメッセージ右下角のパラメータ通知を受け取る（垂直補間数）
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerRBV(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The lower right vertical value uses the same steps as the other seven corner
            // handlers.
            LowerRightV = Math.Round(msg.TValue + 0.01, 1);
        }

        /// <summary>
        /// リモートメッセージ水平リニアリティ補間数通知
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerLinearityH(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The received int is applied without conversion. If AutoAdjustFlg is on, the next
            // corner change replaces it with the computed value.
            LinearityH = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ垂直リニアリティ補間数通知
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerLinearityV(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // A LinearityV message triggers the linearity branch of OnPropertyChanged, which sends
            // both linearity values to the panel.
            LinearityV = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ上辺の通知を受け取る
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerPincushionU(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // Pincushion changes go through the corner branch of OnPropertyChanged. They resend
            // all the corner points and may recompute the automatic linearity.
            PincushionU = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ下辺の通知を受け取る
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerPincushionD(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The lower pincushion value is applied as received, through the same corner branch.
            PincushionD = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ左辺の通知を受け取る
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerPincushionL(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The left pincushion value is applied as received, through the same corner branch.
            PincushionL = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ右辺の通知を受け取る
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refresh4CornerPincushionR(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The right pincushion value is applied as received, through the same corner branch.
            PincushionR = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ垂直パラメータ通知を受け取る
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refreshKeyStoneVK(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The value is stored without rounding here. The OnPropertyChanged handler then rounds
            // it to one decimal.
            KeystoneVK = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ水平パラメータ通知を受け取る
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refreshKeyStoneHK(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // Like the vertical rotation, this value is rounded to one decimal by
            // OnPropertyChanged. When the rounding alters it, a second change event follows.
            KeystoneHK = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ垂直スライドパラメータ通知を受け取る
        /// </summary>
        /// <param name="msg">垂直スライド</param>
        private void refreshKeyStoneVB(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The slide values are applied without rounding, both here and in OnPropertyChanged.
            KeystoneVB = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ水平スライドパラメータ通知を受け取る
        /// </summary>
        /// <param name="msg">水平スライド</param>
        private void refreshKeyStoneHB(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The horizontal slide is stored as received and is sent to the panel together with
            // all the other keystone parameters.
            KeystoneHB = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ4隅補正回転補正値通知を受け取る
        /// </summary>
        /// <param name="msg">回転に関するパラメータ</param>
        private void refresh4CornerRotation(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // OnPropertyChanged sends Rotation4Corner to the panel only while keystone mode is
            // off, and records no undo entry for it.
            Rotation4Corner = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージキーストーン回転補正値通知を受け取る
        /// </summary>
        /// <param name="msg">回転に関するパラメータ</param>
        private void refreshKeyStoneRotation(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // OnPropertyChanged sends RotationKeystone to the panel only while keystone mode is
            // on.
            RotationKeystone = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ4隅補正繰り込み有無通知を受け取る
        /// </summary>
        /// <param name="msg">有無に関するパラメータ</param>
        private void refresh4CornerAutoReduce(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The four-corner auto-reduce flag is resent with the four-corner set only when
            // keystone mode is off.
            Is4CornerAutoReduce = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージキーストーン補正繰り込み有無通知を受け取る
        /// </summary>
        /// <param name="msg">有無に関するパラメータ</param>
        private void refreshKeyStoneAutoReduce(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // The keystone auto-reduce flag is resent with the keystone set only when keystone
            // mode is on.
            IsKeyStoneAutoReduce = msg.TValue;
        }

        /// <summary>
        /// リモートメッセージ非活性/活性切り替え通知
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // IsEnable has no branch in OnPropertyChanged, so this only updates the bindings.
            IsEnable = msg.TValue;
        }

        /// <summary>
        /// セーブイン切り替え通知を受け取る
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refreshSaveIn(TransferValueMessage<int> msg)
        {
            // The message value is not used. The notification alone triggers the reload and the
            // resend to the panel.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // プロジェクトIDを再設定
            SetProjectId();

            // ジオメトリー情報を再設定
            RecalcByBasicAdjustParam();
        }

        /// <summary>
        /// アスペクト比変更通知を受け取る
        /// </summary>
        /// <param name="msg">通知メッセージ</param>
        private void refreshAspectRatio(TransferValueMessage<int> msg)
        {
            // The resets that follow the device check are separate property assignments. Every
            // value that actually changes runs OnPropertyChanged on its own, sending to the panel
            // and adding an undo entry. Values already at their default raise no change.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }

            // 歪み補正をリセットする
            //左上調整点H
            UpperLeftH = 0;
            //左上調整点V
            UpperLeftV = 0;
            //右上調整点H
            UpperRightH = 0;
            //右上調整点V
            UpperRightV = 0;
            //左下調整点H
            LowerLeftH = 0;
            //左下調整点V
            LowerLeftV = 0;
            //右下調整点H
            LowerRightH = 0;
            //右下調整点V
            LowerRightV = 0;
            //枕型歪み上
            PincushionU = 0;
            //枕型歪み下
            PincushionD = 0;
            //枕型歪み左
            PincushionL = 0;
            //枕型歪み右
            PincushionR = 0;
            //リニアリティ水平
            LinearityH = 0;
            //リニアリティ垂直
            LinearityV = 0;
            //垂直回転
            KeystoneVK = 0;
            //水平回転
            KeystoneHK = 0;
            //水平スライド
            KeystoneHB = 0;
            //垂直スライド
            KeystoneVB = 0;

            // 2.0 matches the field's initial value.
            LensThrowRatio = 2.0;
        }

        /// <summary>
        /// UndoPropertyValueを作る
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        /// <param name="oldValue">変更前値</param>
        /// <param name="newVlaue">変更後値</param>
        /// <returns>UndoPropertyValue</returns>
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            // This builds one property entry. The owner is set on the entry itself and also on the
            // list that later holds it.
            UndoPropertyValue history = new UndoPropertyValue();
            history.OwnerUIParts = this;
            history.PropertyName = propertyName;
            // The value kind is chosen by the runtime type of oldValue. Callers must pass the old
            // and new values boxed as the same type, or the unboxing cast on the new value throws.
            // Any other type leaves both values at their defaults.
            if (oldValue is int)
            {
                // An int old value requires an int new value, as in the pincushion and linearity
                // snapshots, where the old values are cast to int for this reason.
                history.OldValue.IntValue = (int)oldValue;
                history.NewValue.IntValue = (int)newVlaue;
            }
            else if (oldValue is bool)
            {
                history.OldValue.BoolValue = (bool)oldValue;
                history.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (oldValue is double)
            {
                history.OldValue.DoubleValue = (double)oldValue;
                history.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (oldValue is string)
            {
                // For strings, the as casts give null instead of throwing when a value is not a
                // string.
                history.OldValue.StringValue = oldValue as string;
                history.NewValue.StringValue = newVlaue as string;
            }

            // The entry has no result of its own. It is either added to a snapshot list or kept as
            // the captured slider entry.
            return history;
        }

        /// <summary>
        /// UndoPropertyValueの変更後値を更新
        /// </summary>
        /// <param name="propertyValue">変更内容</param>
        /// <param name="newVlaue">変更後値</param>
        /// <returns>変更後値結果</returns>
        private int UpdateNewPropertyHistory(UndoPropertyValue propertyValue, object newVlaue)
        {
            // The branch is chosen by the runtime type of the new value and writes only the
            // matching slot. The old value captured in SliderMouseDown must sit in the same slot
            // for the comparison to hold.
            if (newVlaue is int)
            {
                propertyValue!.NewValue.IntValue = (int)newVlaue;
                // A return of -1 means the slider ended on its starting value, so no undo entry is
                // needed. 0 means it changed.
                if (propertyValue.NewValue.IntValue == propertyValue.OldValue.IntValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is bool)
            {
                propertyValue!.NewValue.BoolValue = (bool)newVlaue;
                if (propertyValue.NewValue.BoolValue == propertyValue.OldValue.BoolValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is double)
            {
                propertyValue!.NewValue.DoubleValue = (double)newVlaue;
                // Doubles are compared exactly. The keystone rotations are rounded to one decimal
                // by OnPropertyChanged, so a drag that ends where it started compares equal.
                if (propertyValue.NewValue.DoubleValue == propertyValue.OldValue.DoubleValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is string)
            {
                propertyValue!.NewValue.StringValue = newVlaue as string;
                if (propertyValue.NewValue.StringValue == propertyValue.OldValue.StringValue)
                {
                    return -1;
                }
            }

            // Types other than the four handled ones leave NewValue untouched and are treated as a
            // change.
            return 0;
        }

        /// <summary>
        /// Undo発生時の処理
        /// </summary>
        /// <param name="recipient">送信者</param>
        /// <param name="message">メッセージ</param>
        /// <returns>処理結果</returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Undo messages for other views are ignored with a return of 0. Every message owned by
            // this view returns 1.
            if (message.OwnerUIParts != this)
            {
                return 0;
            }

            if (message is UndoPropertyValueList)
            {
                UndoPropertyValueList? history = message as UndoPropertyValueList;
                if (history != null)
                {
                    // Entries are applied in list order. For a full snapshot, IsKeystoneChecked
                    // comes first and LensThrowRatio last. A slider entry holds just one property.
                    foreach (UndoPropertyValue propertyValue in history.PropertyValues)
                    {
                        // Restoring each property raises OnPropertyChanged, which records new undo
                        // entries unless the undo utility suppresses them while undoing.
                        if (propertyValue.PropertyName! == "IsKeystoneChecked")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // An Undo entry applies OldValue, and any other DataType applies
                                // NewValue, so redo replays the value that the entry recorded as
                                // new.
                                IsKeystoneChecked = propertyValue.OldValue.BoolValue;
                            }
                            else
                            {
                                IsKeystoneChecked = propertyValue.NewValue.BoolValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "UpperLeftH")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // Restoring a corner runs the corner branch of OnPropertyChanged,
                                // which recomputes the linearity if AutoAdjustFlg is on at that
                                // moment. The linearity entries restored later in the list then
                                // set the recorded values.
                                UpperLeftH = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperLeftH = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "UpperLeftV")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                UpperLeftV = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperLeftV = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "UpperRightH")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                UpperRightH = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperRightH = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "UpperRightV")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                UpperRightV = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperRightV = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "LowerLeftH")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerLeftH = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerLeftH = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "LowerLeftV")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerLeftV = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerLeftV = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "LowerRightH")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerRightH = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerRightH = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "LowerRightV")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerRightV = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerRightV = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "PincushionU")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // Pincushion values are read from the int slot, matching the int
                                // boxing used when the snapshot was built.
                                PincushionU = propertyValue.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionU = propertyValue.NewValue.IntValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "PincushionD")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                PincushionD = propertyValue.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionD = propertyValue.NewValue.IntValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "PincushionL")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                PincushionL = propertyValue.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionL = propertyValue.NewValue.IntValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "PincushionR")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                PincushionR = propertyValue.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionR = propertyValue.NewValue.IntValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "LinearityH")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // Linearity values are restored after all the corners and
                                // pincushions, so they override any value that automatic linearity
                                // computed during the earlier restores.
                                LinearityH = propertyValue.OldValue.IntValue;
                            }
                            else
                            {
                                LinearityH = propertyValue.NewValue.IntValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "LinearityV")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                LinearityV = propertyValue.OldValue.IntValue;
                            }
                            else
                            {
                                LinearityV = propertyValue.NewValue.IntValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "AutoAdjustFlg")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // The flag is restored after the linearity values. If it turns on
                                // here, OnPropertyChanged recomputes the linearity from the
                                // restored corners.
                                AutoAdjustFlg = propertyValue.OldValue.BoolValue;
                            }
                            else
                            {
                                AutoAdjustFlg = propertyValue.NewValue.BoolValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "KeystoneVK")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // A restored rotation passes through the one-decimal rounding in
                                // OnPropertyChanged again. Recorded values are already rounded, so
                                // this normally causes no second change.
                                KeystoneVK = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneVK = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "KeystoneHK")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                KeystoneHK = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneHK = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "KeystoneHB")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                KeystoneHB = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneHB = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "KeystoneVB")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                KeystoneVB = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneVB = propertyValue.NewValue.DoubleValue;
                            }
                        }
                        else if (propertyValue.PropertyName! == "LensThrowRatio")
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // A restored throw ratio is rounded again in the same way and is
                                // then sent to the panel with the keystone set.
                                LensThrowRatio = propertyValue.OldValue.DoubleValue;
                            }
                            else
                            {
                                LensThrowRatio = propertyValue.NewValue.DoubleValue;
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        // The exception is created and caught at once and passed to
                        // LogUtils.Error, so it is logged and not propagated to the caller.
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }

            // Any message owned by this view counts as handled, whatever its type.
            return 1;
        }

        /// <summary>
        /// スライダーマウスダウン時の処理
        /// </summary>
        /// <param name="sliderType"></param>
        [RelayCommand]
        private void SliderMouseDown(string sliderType)
        {
            // UNDO/REDOのロック
            UndoUtils.Lock();

            // Only the linearity, pincushion and keystone sliders are tracked. For any other
            // slider type, sliderUndoPropertyValue keeps its previous value, which is null after a
            // completed mouse up, while UndoUtils.Lock has still been called.
            if (sliderType == "LinearityV")
            {
                // The old value is read from _data, so it is the last recorded state rather than
                // the slider's live value.
                sliderUndoPropertyValue = CreateUndoPropertyHistory("LinearityV", (int)_data.LinearityV, LinearityV);
            }
            else if (sliderType == "LinearityH")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("LinearityH", (int)_data.LinearityH, LinearityH);
            }
            else if (sliderType == "PincushionU")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("PincushionU", (int)_data.PincushionU, PincushionU);
            }
            else if (sliderType == "PincushionD")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("PincushionD", (int)_data.PincushionD, PincushionD);
            }
            else if (sliderType == "PincushionL")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("PincushionL", (int)_data.PincushionL, PincushionL);
            }
            else if (sliderType == "PincushionR")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("PincushionR", (int)_data.PincushionR, PincushionR);
            }
            else if (sliderType == "KeystoneVK")
            {
                // The old keystone rotation and slide values come from _data as doubles, matching
                // the double properties compared on mouse up.
                sliderUndoPropertyValue = CreateUndoPropertyHistory("KeystoneVK", _data.KeyStoneRotationX, KeystoneVK);
            }
            else if (sliderType == "KeystoneHK")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("KeystoneHK", _data.KeyStoneRotationY, KeystoneHK);
            }
            else if (sliderType == "KeystoneVB")
            {
                // The vertical slide pairs with KeyStoneShiftY, the same field that the write-back
                // in OnPropertyChanged uses for KeystoneVB.
                sliderUndoPropertyValue = CreateUndoPropertyHistory("KeystoneVB", _data.KeyStoneShiftY, KeystoneVB);
            }
            else if (sliderType == "KeystoneHB")
            {
                sliderUndoPropertyValue = CreateUndoPropertyHistory("KeystoneHB", _data.KeyStoneShiftX, KeystoneHB);
            }
        }

        /// <summary>
        /// スライダーマウスアップ時の処理
        /// </summary>
        /// <param name="sliderType"></param>
        [RelayCommand]
        private void SliderMouseUp(string sliderType)
        {
            // A mouse up without a matching tracked mouse down, or for an untracked slider such as
            // a corner, returns without unlocking.
            if (sliderUndoPropertyValue == null)
            {
                return;
            }

            // UNDO/REDOのアンロック
            int result = 0;
            // This unlocks before the entry is added. Otherwise UndoUtils.Add might be ignored
            // while the lock is held.
            UndoUtils.UnLock();
            // The current property value becomes the new value. It is compared against the old
            // value stored in SliderMouseDown to decide whether an entry is worth adding.
            if (sliderType == "LinearityV")
            {
                // The name passed in is assumed to match the one given on mouse down. A different
                // name would write a value of another property into the captured entry.
                result = UpdateNewPropertyHistory(sliderUndoPropertyValue, LinearityV);
            }
            else if (sliderType == "LinearityH")
            {
                result = UpdateNewPropertyHistory(sliderUndoPropertyValue, LinearityH);
            }
            else if (sliderType == "PincushionU")
            {
                result = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionU);
            }
            else if (sliderType == "PincushionD")
            {
                result = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionD);
            }
            else if (sliderType == "PincushionL")
            {
                result = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionL);
            }
            else if (sliderType == "PincushionR")
            {
                result = UpdateNewPropertyHistory(sliderUndoPropertyValue, PincushionR);
            }
            else if (sliderType == "KeystoneVK")
            {
                result = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneVK);
            }
            else if (sliderType == "KeystoneHK")
            {
                result = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneHK);
            }
            else if (sliderType == "KeystoneVB")
            {
                result = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneVB);
            }
            else if (sliderType == "KeystoneHB")
            {
                result = UpdateNewPropertyHistory(sliderUndoPropertyValue, KeystoneHB);
            }

            // 出力値に変化があればUNDO/REDOに値を格納
            if (result == 0)
            {
                // The slider entry holds one property, with the value from before the drag as old
                // and the final value as new, so a single undo step reverts the whole drag.
                UndoPropertyValueList history = new UndoPropertyValueList();
                history.PropertyValues.Add(sliderUndoPropertyValue);
                history.OwnerUIParts = this;
                // During the drag, OnPropertyChanged also called UndoUtils.Add for each value step
                // while the lock was held, and updated _data each time.
                UndoUtils.Add(history);
            }

            // Clearing the captured entry makes a second mouse up without a new mouse down return
            // early.
            sliderUndoPropertyValue = null;
        }
    }
}
