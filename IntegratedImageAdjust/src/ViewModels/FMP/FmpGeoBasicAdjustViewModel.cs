/*
 * Keeps the geometric correction values of the projector currently shown: four corner offsets,
 * pincushion, linearity, keystone, lens throw ratio, rotation and auto-reduce. It mirrors them
 * into GeoAdjustGridPanel and records undo history for them. SetProjectId loads a WarpAdjustData
 * entry from master data into the properties while _isInitial suppresses side effects, and
 * RecalcByBasicAdjustParam then reads the resolution and pushes the whole state to the panel.
 * Every later change, whether from bindings, messenger handlers, corner resets or undo callbacks,
 * passes through OnPropertyChanged. That method updates the panel, pushes an undo list comparing
 * _data with the current properties, and then copies the properties into _data. Slider drags lock
 * UndoUtils and record one single-property entry between press and release.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages;
using System;
using System.ComponentModel;
using System.Linq;

namespace LorviZa.ViewModels.FMP
{
    /// <summary>
    /// ジオメトリ補正基本調整ビューモデルクラスです。
    /// </summary>
    public partial class FmpGeoBasicAdjustViewModel : BasePageViewModel
    {
        #region --- field(s) ---
        /// <summary>
        /// RIV
        /// </summary>
        [ObservableProperty]
        private double _lensThrowRatio = 2.0;

        /// <summary>
        /// 解像度情報
        /// </summary>
        private Model.Resolution _resolutionInfo = new Model.Resolution();
        /// <summary>
        /// ジオメトリ補正調整値情報
        /// </summary>
        private WarpAdjustData _data = new WarpAdjustData();
        /// <summary>
        /// 投影機ID
        /// </summary>
        private string _projectId = "";
        /// <summary>
        /// 初期化中フラグ
        /// </summary>
        private bool _isInitial;
        #endregion

        #region --- プロパティ定義 ---
        /// <summary>
        /// キーストーングリッドの有無
        /// </summary>
        [ObservableProperty]
        private bool _isKeystoneChecked;

        /// <summary>
        /// 最大値
        /// </summary>
        [ObservableProperty]
        private int _cornerMax;

        /// <summary>
        /// 最小値
        /// </summary>
        [ObservableProperty]
        private int _cornerMin;

        // 4コーナー色付きの点
        // 左上緑×
        [ObservableProperty]
        private double _upperLeftH;

        // 左上緑×
        [ObservableProperty]
        private double _upperLeftV;

        // 右上赤×
        [ObservableProperty]
        private double _upperRightH;

        // 右上赤×
        [ObservableProperty]
        private double _upperRightV;

        // 左下青×
        [ObservableProperty]
        private double _lowerLeftH;

        // 左下青×
        [ObservableProperty]
        private double _lowerLeftV;

        // 右下黄色×
        [ObservableProperty]
        private double _lowerRightH;

        // 右下黄色×
        [ObservableProperty]
        private double _lowerRightV;

        /// <summary>
        /// ディストーション補正
        /// </summary>
        // オートの場合はtrue
        [ObservableProperty]
        private bool _autoAdjustFlg;

        // 垂直（V）
        [ObservableProperty]
        private int _linearityV;

        // 水平（H）
        [ObservableProperty]
        private int _linearityH;

        /// <summary>
        /// 蜘蛛型補正
        /// </summary>
        // 上
        [ObservableProperty]
        private int _pincushionU;

        // 下
        [ObservableProperty]
        private int _pincushionD;

        // 左
        [ObservableProperty]
        private int _pincushionL;

        // 右
        [ObservableProperty]
        private int _pincushionR;

        /// <summary>
        /// キーストーン補正
        /// </summary>
        // 垂直キーストン補正
        [ObservableProperty]
        private double _keystoneVK;

        // 水平キーストン補正
        [ObservableProperty]
        private double _keystoneHK;

        // 垂直系統画像シフト
        [ObservableProperty]
        private double _keystoneVB;

        // 水平系統画像シフト
        [ObservableProperty]
        private double _keystoneHB;

        /// <summary>
        /// UIの制御
        /// </summary>
        // キーストーンモードのUI制御用
        [ObservableProperty]
        private bool _isEnable;

        /// <summary>
        /// 効果範囲の自動縮小:Fourコーナー
        /// </summary>
        [ObservableProperty]
        private bool _is4CornerAutoReduce;

        /// <summary>
        /// 効果範囲の自動縮小:キーストーン
        /// </summary>
        [ObservableProperty]
        private bool _isKeyStoneAutoReduce;

        /// <summary>
        /// 回転補正：Fourコーナー
        /// </summary>
        [ObservableProperty]
        private double _rotation4Corner;

        /// <summary>
        /// 回転補正：キーストーン
        /// </summary>
        [ObservableProperty]
        private double _rotationKeystone;

        /// <summary>
        /// 4コーナーリセットフラグ
        /// RECT変更通知を行うために使用
        /// </summary>
        [ObservableProperty]
        private double _cornerResetFlag;

        /// <summary>
        /// ViewModelがAttachedされた時の処理。
        /// スライダーのActive状態判断。
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();

            // Each registration uses this instance as recipient and a MessageToken value as
            // channel, so only messages sent with that token and message type reach the handler.
            // The messenger holds the recipient weakly, and OnDeactivated removes the handlers by
            // the same recipient and token.
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<bool>, string>(
               this, MessageToken.RefreshFmpGeoEnable,
               (o, m) =>
               {
                   // The handlers ignore the recipient argument and pass the message on. Each
                   // refresh method checks the current device before assigning, so instances for
                   // other devices ignore it.
                   refreshEnable(m);
               });
            // FG 4コーナーLT-H設定
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
               this, MessageToken.RefreshFmpGeo4CornerLTH,
               (o, m) =>
               {
                   // Corner messages carry doubles, which the refresh method rounds to one decimal
                   // before assigning. The assignment then goes through OnPropertyChanged like a
                   // UI edit: it updates the panel, may recompute linearity and records undo.
                   refresh4CornerLTH(m);
               });
            // FG 4コーナーLT-V設定
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
               this, MessageToken.RefreshFmpGeo4CornerLTV,
               (o, m) =>
               {
                   refresh4CornerLTV(m);
               });
            // FG 4コーナーRT-H設定
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
               this, MessageToken.RefreshFmpGeo4CornerRTH,
               (o, m) =>
               {
                   refresh4CornerRTH(m);
               });
            // FG 4コーナーRT-V設定
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
               this, MessageToken.RefreshFmpGeo4CornerRTV,
               (o, m) =>
               {
                   refresh4CornerRTV(m);
               });
            // FG 4コーナーLB-H設定
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
               this, MessageToken.RefreshFmpGeo4CornerLBH,
               (o, m) =>
               {
                   refresh4CornerLBH(m);
               });
            // FG 4コーナーLB-V設定
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
               this, MessageToken.RefreshFmpGeo4CornerLBV,
               (o, m) =>
               {
                   refresh4CornerLBV(m);
               });
            // FG 4コーナーRB-H設定
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
               this, MessageToken.RefreshFmpGeo4CornerRBH,
               (o, m) =>
               {
                   refresh4CornerRBH(m);
               });
            // FG 4コーナーRB-V設定
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
               this, MessageToken.RefreshFmpGeo4CornerRBV,
               (o, m) =>
               {
                   refresh4CornerRBV(m);
               });
            // 線形性H設定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<int>, string>(
              this, MessageToken.RefreshFmpGeo4CornerLinearityH,
              (o, m) =>
              {
                  // Linearity and pincushion messages carry ints that are assigned unchanged. A
                  // later corner change can overwrite linearity again while AutoAdjustFlg is on.
                  refresh4CornerLinearityH(m);
              });
            // 線形性V設定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<int>, string>(
              this, MessageToken.RefreshFmpGeo4CornerLinearityV,
              (o, m) =>
              {
                  refresh4CornerLinearityV(m);
              });
            // 上設定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<int>, string>(
              this, MessageToken.RefreshFmpGeo4CornerPincushionU,
              (o, m) =>
              {
                  refresh4CornerPincushionU(m);
              });
            // 下設定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<int>, string>(
              this, MessageToken.RefreshFmpGeo4CornerPincushionD,
              (o, m) =>
              {
                  refresh4CornerPincushionD(m);
              });
            // 左設定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<int>, string>(
              this, MessageToken.RefreshFmpGeo4CornerPincushionL,
              (o, m) =>
              {
                  refresh4CornerPincushionL(m);
              });
            // 右設定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<int>, string>(
              this, MessageToken.RefreshFmpGeo4CornerPincushionR,
              (o, m) =>
              {
                  refresh4CornerPincushionR(m);
              });
            // FG キーストン垂直キーストン補正設定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
              this, MessageToken.RefreshFmpGeoKeyStoneVK,
              (o, m) =>
              {
                  // Keystone values are assigned as sent; OnPropertyChanged then rounds VK and HK
                  // to one decimal, while VB and HB are kept as they are.
                  refreshKeyStoneVK(m);
              });
            // FG キーストン水平キーストン補正設定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
              this, MessageToken.RefreshFmpGeoKeyStoneHK,
              (o, m) =>
              {
                  refreshKeyStoneHK(m);
              });
            // FG キーストン垂直系統画像シフト設定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
              this, MessageToken.RefreshFmpGeoKeyStoneVB,
              (o, m) =>
              {
                  refreshKeyStoneVB(m);
              });
            // FG キーストン水平系統画像シフト設定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
              this, MessageToken.RefreshFmpGeoKeyStoneHB,
              (o, m) =>
              {
                  refreshKeyStoneHB(m);
              });
            // FG 回転補正设定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
              this, MessageToken.RefreshFmpGeo4CornerRotation,
              (o, m) =>
              {
                  // Rotation and auto-reduce values only affect what is sent to the panel. They
                  // are not part of the undo snapshot and are never written to _data.
                  refresh4CornerRotation(m);
              });
            // FG キーストン回転補正设定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<double>, string>(
              this, MessageToken.RefreshFmpGeoKeyStoneRotation,
              (o, m) =>
              {
                  refreshKeyStoneRotation(m);
              });
            // FG 効果範囲の自動縮小:Fourコーナー设定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<bool>, string>(
              this, MessageToken.RefreshFmpGeo4CornerAutoReduce,
              (o, m) =>
              {
                  refresh4CornerAutoReduce(m);
              });
            // FG 効果範囲の自動縮小:キーストン设定値更新
            WeakReferenceMessenger.Default.Register<object, TransferValueMessage<bool>, string>(
              this, MessageToken.RefreshFmpGeoKeyStoneAutoReduce,
              (o, m) =>
              {
                  refreshKeyStoneAutoReduce(m);
              });
        }

        /// <summary>
        /// ViewModelがちぎられた時の処理。
        /// </summary>
        protected override void OnDeactivated()
        {
            // Each call removes the handler registered for this recipient under the given message
            // type and token, so refresh methods stop running once the page is detached.
            base.OnDeactivated();

            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<bool>, string>(this, MessageToken.RefreshFmpGeoEnable);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLTH);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLTV);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRTH);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRTV);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLBH);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerLBV);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRBH);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRBV);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerLinearityH);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerLinearityV);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionU);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionD);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionL);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<int>, string>(this, MessageToken.RefreshFmpGeo4CornerPincushionR);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneVK);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneHK);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneVB);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneHB);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerRotation);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneRotation);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeo4CornerAutoReduce);
            WeakReferenceMessenger.Default.Unregister<TransferValueMessage<double>, string>(this, MessageToken.RefreshFmpGeoKeyStoneAutoReduce);
        }
        #endregion

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public FmpGeoBasicAdjustViewModel()
        {
            // Setting IsActive to true runs OnActivated, so the message handlers are registered
            // from construction on rather than waiting for the page to be attached.
            this.IsActive = true;
        }

        /// <summary>
        /// JSONから画面のパラメータを再設定
        /// </summary>
        public void SetProjectId()
        {
            // The device id comes from the floating window view model. A missing service or an
            // empty id leaves _projectId unchanged, and the refresh handlers keep comparing
            // against that value.
            RightFloatingWindowViewModel vtmp =
                LorviZa.IntegratedImageAdjust.App.GetService<RightFloatingWindowViewModel>();
            string currentDeviceId = string.Empty;
            if (vtmp != null)
            {
                // currentDeviceId stays empty when the service is null, and the master data lookup
                // below still runs with that empty id.
                currentDeviceId = vtmp.ShowDeviceId;
                if (!String.IsNullOrEmpty(currentDeviceId))
                {
                    _projectId = currentDeviceId;
                }
            }

            // 投影機IDが、FMP機なのか判断する
            FmpOutput fmpData = IIAController.Controller.MasterDataManager.Default.GetObject(currentDeviceId) as FmpOutput;
            #region 異常データの対策
            // If the lookup finds nothing, or finds an object that is not an FmpOutput, the cast
            // yields null and this block is skipped. _data then keeps the instance it already had,
            // which on first use is the one created with the field.
            if (fmpData != null)
            {
                // An empty adjust list gets one new FmpAdjustInformation so that ElementAt(0)
                // below has an entry to read; only the first entry is ever used.
                if (fmpData.FmpAdjustInfoList.Count == 0)
                {
                    // FmpAdjustInformation新規作成
                    FmpAdjustInformation adjustInformation = new FmpAdjustInformation();
                    fmpData.FmpAdjustInfoList.Add(adjustInformation);
                }
                // 選択した投影機のパラメータ取得
                if (fmpData.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] == null)
                {
                    // Indexing [0] needs WarpHistoryList to hold at least one slot. A null slot is
                    // filled with a new AdjustHistory so that its AdjustDataList can be searched.
                    fmpData.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0] = new AdjustHistory();
                }
                // flag records whether a warp entry exists. The loop takes the first AdjustData
                // whose type is WarpData and stops, so any later warp entries are ignored.
                bool flag = false;
                foreach (AdjustData adjustData in fmpData.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList)
                {
                    if (adjustData.AdjustDataType == AdjustDataTypes.WarpData)
                    {
                        // _data becomes a reference to the stored entry, not a copy, so every
                        // write-back in OnPropertyChanged changes the master data record directly.
                        _data = (WarpAdjustData)adjustData;
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    // With no warp entry found, a new _data instance is added to the list, and
                    // from then on it is both the page state and the stored record.
                    _data = new WarpAdjustData();
                    _data.AdjustDataType = AdjustDataTypes.WarpData;
                    fmpData.FmpAdjustInfoList.ElementAt(0).WarpHistoryList[0].AdjustDataList.Add(_data);

                }
            }
            #endregion

            // Undo Redo避免する
            _isInitial = true;
            // _isInitial is set just above, so each assignment below still raises PropertyChanged
            // but OnPropertyChanged returns early. No panel call is made, no undo entry is
            // recorded and _data is not rewritten while loading.
            IsKeystoneChecked = _data.IsKyeStone;

            // UL, UR, BL and BR in _data map to UpperLeft, UpperRight, LowerLeft and LowerRight.
            // The same pairs are used in the undo snapshot and in the write-back.
            UpperLeftH = _data.FourCornerUL_H;
            UpperLeftV = _data.FourCornerUL_V;
            UpperRightH = _data.FourCornerUR_H;
            UpperRightV = _data.FourCornerUR_V;
            LowerLeftH = _data.FourCornerBL_H;
            LowerLeftV = _data.FourCornerBL_V;
            LowerRightH = _data.FourCornerBR_H;
            LowerRightV = _data.FourCornerBR_V;

            // ディストーション補正
            PincushionU = (int)_data.PincushionU;
            // Pincushion and linearity are stored as non-int values and cast here; the cast
            // truncates toward zero, e.g. 12.7 becomes 12 and -3.9 becomes -3.
            PincushionD = (int)_data.PincushionD;
            PincushionL = (int)_data.PincushionL;
            PincushionR = (int)_data.PincushionR;
            LinearityH = (int)_data.LinearityH;
            LinearityV = (int)_data.LinearityV;
            // LinearityAuto maps to AutoAdjustFlg. Because _isInitial is still set, loading it as
            // true does not start the automatic linearity calculation.
            AutoAdjustFlg = _data.LinearityAuto;

            // キーストーン補正
            KeystoneVK = _data.KeyStoneRotationX;
            // Mapping used throughout the class: VK to KeyStoneRotationX, HK to KeyStoneRotationY,
            // HB to KeyStoneShiftX, VB to KeyStoneShiftY, and LensThrowRatio to KeyStoneDistance.
            KeystoneHK = _data.KeyStoneRotationY;
            KeystoneHB = _data.KeyStoneShiftX;
            KeystoneVB = _data.KeyStoneShiftY;
            // Rotation4Corner, RotationKeystone and the two auto-reduce flags are not loaded from
            // _data and keep whatever values they had.
            LensThrowRatio = _data.KeyStoneDistance;

            // Clearing the flag re-enables panel updates and undo recording. The values loaded
            // above reach the panel only when RecalcByBasicAdjustParam runs.
            _isInitial = false;
        }

        /// <summary>
        /// 再値設定
        /// </summary>
        public void RecalcByBasicAdjustParam()
        {
            // サンプリング解像度情報を取得する
            GeoAdjustGridPanel geoAdjustGridPanel = LorviZa.IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();
            // Without the panel service nothing is recalculated, and _resolutionInfo keeps its
            // previous size, which Update4cornerLinearityAuto also reads.
            if (geoAdjustGridPanel != null)
            {
                int tempWidth = 0, tempHeight = 0;
                // GetResolution fills both values through ref parameters. They start at 0 and are
                // stored as returned, so the panel's sampling resolution drives both the corner
                // limits and the automatic linearity.
                geoAdjustGridPanel.GetResolution(ref tempWidth, ref tempHeight);
                _resolutionInfo.Width = tempWidth;
                _resolutionInfo.Height = tempHeight;

                // 4コーナー自動縮小のリミット
                CornerMax = _resolutionInfo.Height / 2 - 1;
                // CornerMax is half the height minus one using integer division, and CornerMin is
                // its negative. For example, heights of 1080 and 1081 both give 539 and -539.
                CornerMin = CornerMax * -1;

                // Every Set call here passes false as the last argument, while OnPropertyChanged
                // passes true. The panel receives the full state in this order: mode, linearity,
                // corner points, corner rotation, keystone. The seventh SetKeyStone argument is
                // 0.0 in every call in this class.
                geoAdjustGridPanel.SetKeyStoneMode(IsKeystoneChecked, false);
                geoAdjustGridPanel.SetLinearity(LinearityV, LinearityH, false);
                geoAdjustGridPanel.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH, LowerLeftV, LowerRightH, LowerRightV,
                            PincushionU, PincushionD, PincushionL, PincushionR, Is4CornerAutoReduce, false);
                geoAdjustGridPanel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, false);
                geoAdjustGridPanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0.0, IsKeyStoneAutoReduce, false);
            }
        }

        /// <summary>
        /// 左上コーナー　リセットボタン
        /// </summary>
        public void ResetLeftTopCorner()
        {
            // With _isInitial set, zeroing the two coordinates changes the properties without a
            // panel call or undo entry. _data therefore still holds the pre-reset corner values.
            _isInitial = true;
            UpperLeftH = 0;
            UpperLeftV = 0;
            // After the flag clears, bumping CornerResetFlag is a real change that raises
            // PropertyChanged. That one notification sends all corners to the panel and records a
            // single undo list whose old values are the pre-reset corners in _data, then writes
            // the zeros into _data.
            _isInitial = false;
            // RECT変更通知を行うために使用
            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// 右上コーナー　リセットボタン
        /// </summary>
        public void ResetRightTopCorner()
        {
            // Same sequence as ResetLeftTopCorner for the upper-right pair. The flag is bumped
            // even when both values were already 0, so an undo list is still recorded, with
            // identical old and new corners.
            _isInitial = true;
            UpperRightH = 0;
            UpperRightV = 0;
            _isInitial = false;
            // RECT変更通知を行うために使用
            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// 左下コーナー　リセットボタン
        /// </summary>
        public void ResetLeftBottomCorner()
        {
            // Same sequence for the lower-left pair. Clearing them under _isInitial means
            // automatic linearity is recomputed only once, by the CornerResetFlag case, rather
            // than after each coordinate.
            _isInitial = true;
            LowerLeftH = 0;
            LowerLeftV = 0;
            _isInitial = false;
            // RECT変更通知を行うために使用
            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// 右下コーナー　リセットボタン
        /// </summary>
        public void ResetRightBottomCorner()
        {
            // Same sequence for the lower-right pair. The flag keeps growing by a tiny step on
            // each reset, which only serves to make the value differ so that a notification is
            // raised.
            _isInitial = true;
            LowerRightH = 0;
            LowerRightV = 0;
            _isInitial = false;
            // RECT変更通知を行うために使用
            CornerResetFlag += 0.0000001;
        }

        /// <summary>
        /// プロパティ値変更時の処理
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call runs for every change, including those made while _isInitial is set.
            // Only the work below is skipped in that state.
            base.OnPropertyChanged(e);
            // 初期化状態の場合、return
            if (_isInitial)
            {
                // Returning here skips the panel update, automatic linearity and the undo/_data
                // block. This is how loading and the coordinate zeroing in the reset methods avoid
                // creating history.
                return;
            }

            // ジオメトリ補正調整値情報
            GeoAdjustGridPanel geoAdjustGridPanel = LorviZa.IntegratedImageAdjust.App.GetService<GeoAdjustGridPanel>();
            // The panel is fetched on each change. A null service skips only the panel calls;
            // automatic linearity and the undo block still run.
            decimal tmpV;

            //プロパティ毎に処理
            switch (e.PropertyName)
            {
                // Any corner coordinate, pincushion value or reset bump resends all eight
                // coordinates and four pincushion values together, then recomputes automatic
                // linearity from the new corners.
                case nameof(UpperLeftH):
                case nameof(LowerLeftH):
                case nameof(UpperLeftV):
                case nameof(LowerLeftV):
                case nameof(UpperRightH):
                case nameof(LowerRightH):
                case nameof(UpperRightV):
                case nameof(LowerRightV):
                case nameof(PincushionU):
                case nameof(PincushionD):
                case nameof(PincushionL):
                case nameof(PincushionR):
                case nameof(CornerResetFlag):
                    if (geoAdjustGridPanel != null)
                    {
                        // The last argument is true on every call in this method, since the
                        // _isInitial case has already returned.
                        geoAdjustGridPanel.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH, LowerLeftV, LowerRightH, LowerRightV,
                            PincushionU, PincushionD, PincushionL, PincushionR, Is4CornerAutoReduce, !_isInitial);
                    }
                    // When AutoAdjustFlg is on and a computed linearity differs from the current
                    // one, this assigns LinearityH or LinearityV. That assignment re-enters
                    // OnPropertyChanged, sends the linearity to the panel and records its own undo
                    // list before this call's undo list is built.
                    Update4cornerLinearityAuto();
                    break;
                case nameof(AutoAdjustFlg):
                    // Turning automatic mode on recomputes linearity at once from the current
                    // corners; turning it off leaves the last linearity values as they are.
                    Update4cornerLinearityAuto();
                    break;
                case nameof(LinearityH):
                case nameof(LinearityV):
                    if (geoAdjustGridPanel != null)
                    {
                        // Both axes are always sent together, V before H, whichever one changed.
                        geoAdjustGridPanel.SetLinearity(LinearityV, LinearityH, !_isInitial);
                    }
                    break;
                case nameof(KeystoneVK):
                    // Min=-60.0,Max=60.0,単位0.1刻み,F1
                    tmpV = (decimal)KeystoneVK;
                    // Converting to decimal first makes a value such as 12.35 an exact midpoint,
                    // so AwayFromZero gives 12.4 and -12.35 gives -12.4, while 12.34 gives 12.3.
                    tmpV = Math.Round(tmpV, 1, MidpointRounding.AwayFromZero);
                    // If rounding changed the value, this assignment raises PropertyChanged and
                    // re-enters this method for KeystoneVK. The nested pass finds the value
                    // already rounded, sends it to the panel and records undo, and the outer pass
                    // then continues with the same value.
                    KeystoneVK = (double)tmpV;
                    if (geoAdjustGridPanel != null)
                    {
                        geoAdjustGridPanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0.0, IsKeyStoneAutoReduce, !_isInitial);
                    }
                    break;
                case nameof(KeystoneHK):
                    // Min=-60.0,Max=60.0,単位0.1刻み,F1
                    tmpV = (decimal)KeystoneHK;
                    tmpV = Math.Round(tmpV, 1, MidpointRounding.AwayFromZero);
                    // Same decimal rounding as KeystoneVK, e.g. -7.25 becomes -7.3. A changed
                    // value re-enters this method once before the outer pass continues.
                    KeystoneHK = (double)tmpV;
                    if (geoAdjustGridPanel != null)
                    {
                        geoAdjustGridPanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0.0, IsKeyStoneAutoReduce, !_isInitial);
                    }
                    break;
                case nameof(KeystoneVB):
                    if (geoAdjustGridPanel != null)
                    {
                        // Shift values are sent to the panel unrounded, with all keystone
                        // parameters resent, not just the shift.
                        geoAdjustGridPanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0.0, IsKeyStoneAutoReduce, !_isInitial);
                    }
                    break;
                case nameof(KeystoneHB):
                    if (geoAdjustGridPanel != null)
                    {
                        geoAdjustGridPanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0.0, IsKeyStoneAutoReduce, !_isInitial);
                    }
                    break;
                case nameof(IsKeystoneChecked):
                    if (geoAdjustGridPanel != null)
                    {
                        // The mode goes to the panel first. The state of the newly active mode
                        // follows: all keystone values when it is turned on, only the 4-corner
                        // rotation when it is turned off.
                        geoAdjustGridPanel.SetKeyStoneMode(IsKeystoneChecked, !_isInitial);
                        if (IsKeystoneChecked)
                        {
                            geoAdjustGridPanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0.0, IsKeyStoneAutoReduce, !_isInitial);
                        }
                        else
                        {
                            geoAdjustGridPanel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                        }
                    }
                    break;
                case nameof(Is4CornerAutoReduce):
                case nameof(IsKeyStoneAutoReduce):
                    if (geoAdjustGridPanel != null)
                    {
                        // Either auto-reduce flag resends the active mode only. With keystone off,
                        // both the corner points and the corner rotation are sent, because both
                        // take Is4CornerAutoReduce.
                        if (IsKeystoneChecked)
                        {
                            geoAdjustGridPanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0.0, IsKeyStoneAutoReduce, !_isInitial);
                        }
                        else
                        {
                            geoAdjustGridPanel.Set4CornerPoint(UpperLeftH, UpperLeftV, UpperRightH, UpperRightV, LowerLeftH, LowerLeftV, LowerRightH, LowerRightV,
                                PincushionU, PincushionD, PincushionL, PincushionR, Is4CornerAutoReduce, !_isInitial);
                            geoAdjustGridPanel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                        }
                    }
                    break;
                case nameof(LensThrowRatio):
                    // Min=0.3,Max=5.0,単位0.1刻み,F1
                    tmpV = (decimal)LensThrowRatio;
                    // Rounded like KeystoneVK, e.g. 2.25 becomes 2.3 and 0.34 becomes 0.3. A
                    // changed value re-enters this method once.
                    tmpV = Math.Round(tmpV, 1, MidpointRounding.AwayFromZero);
                    LensThrowRatio = (double)tmpV;
                    if (geoAdjustGridPanel != null)
                    {
                        geoAdjustGridPanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0.0, IsKeyStoneAutoReduce, !_isInitial);
                    }
                    break;
                case nameof(Rotation4Corner):
                case nameof(RotationKeystone):
                    if (geoAdjustGridPanel != null)
                    {
                        // A rotation change is forwarded for the active mode only. With keystone
                        // on, a Rotation4Corner change causes a SetKeyStone call that does not
                        // carry it, so it reaches the panel only after keystone mode is switched
                        // off.
                        if (IsKeystoneChecked)
                        {
                            geoAdjustGridPanel.SetKeyStone(KeystoneVK, KeystoneHK, RotationKeystone, LensThrowRatio, KeystoneHB, KeystoneVB, 0.0, IsKeyStoneAutoReduce, !_isInitial);
                        }
                        else
                        {
                            geoAdjustGridPanel.Set4CornerRotation(Rotation4Corner, Is4CornerAutoReduce, !_isInitial);
                        }
                    }
                    break;
            }
            // IsInitialがfalseの場合、undo/redoを実行する
            if (e.PropertyName == nameof(IsKeystoneChecked)
                || e.PropertyName == nameof(UpperLeftH)
                || e.PropertyName == nameof(UpperLeftV)
                || e.PropertyName == nameof(UpperRightH)
                || e.PropertyName == nameof(UpperRightV)
                || e.PropertyName == nameof(LowerLeftH)
                || e.PropertyName == nameof(LowerLeftV)
                || e.PropertyName == nameof(LowerRightH)
                || e.PropertyName == nameof(LowerRightV)
                || e.PropertyName == nameof(PincushionU)
                || e.PropertyName == nameof(PincushionD)
                || e.PropertyName == nameof(PincushionL)
                || e.PropertyName == nameof(PincushionR)
                || e.PropertyName == nameof(LinearityH)
                || e.PropertyName == nameof(LinearityV)
                || e.PropertyName == nameof(AutoAdjustFlg)
                || e.PropertyName == nameof(KeystoneVK)
                || e.PropertyName == nameof(KeystoneHK)
                || e.PropertyName == nameof(KeystoneVB)
                || e.PropertyName == nameof(KeystoneHB)
                || e.PropertyName == nameof(LensThrowRatio)
                || e.PropertyName == nameof(CornerResetFlag))
            {
                // Rotation, auto-reduce, IsEnable and the corner limits are not in the condition
                // above, so they make no undo entry and are never stored in _data.
                UndoPropertyValueList undoPropertyValueList = new UndoPropertyValueList();
                UndoPropertyValue? undoPropertyValue = null;
                // The snapshot covers all 21 stored values, not just the changed one. Old values
                // come from _data, which holds the state as of the last recorded change or load,
                // and new values come from the properties.
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(IsKeystoneChecked), _data.IsKyeStone, IsKeystoneChecked);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(UpperLeftH), _data.FourCornerUL_H, UpperLeftH);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(UpperLeftV), _data.FourCornerUL_V, UpperLeftV);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(UpperRightH), _data.FourCornerUR_H, UpperRightH);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(UpperRightV), _data.FourCornerUR_V, UpperRightV);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(LowerLeftH), _data.FourCornerBL_H, LowerLeftH);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(LowerLeftV), _data.FourCornerBL_V, LowerLeftV);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(LowerRightH), _data.FourCornerBR_H, LowerRightH);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(LowerRightV), _data.FourCornerBR_V, LowerRightV);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);

                // The int casts make the old values boxed ints, so CreateUndoPropertyHistory takes
                // its int branch and the cast of the int property as new value succeeds.
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(PincushionU), (int)_data.PincushionU, PincushionU);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(PincushionD), (int)_data.PincushionD, PincushionD);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(PincushionL), (int)_data.PincushionL, PincushionL);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(PincushionR), (int)_data.PincushionR, PincushionR);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(LinearityH), (int)_data.LinearityH, LinearityH);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(LinearityV), (int)_data.LinearityV, LinearityV);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(AutoAdjustFlg), _data.LinearityAuto, AutoAdjustFlg);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);

                // Keystone old values come from the rotation, shift and distance fields of _data,
                // using the same mapping as SetProjectId.
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(KeystoneVK), _data.KeyStoneRotationX, KeystoneVK);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(KeystoneHK), _data.KeyStoneRotationY, KeystoneHK);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(KeystoneHB), _data.KeyStoneShiftX, KeystoneHB);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(KeystoneVB), _data.KeyStoneShiftY, KeystoneVB);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);
                undoPropertyValue = this.CreateUndoPropertyHistory(nameof(LensThrowRatio), _data.KeyStoneDistance, LensThrowRatio);
                undoPropertyValueList.PropertyValues.Add(undoPropertyValue);

                // OwnerUIParts ties the list to this instance; OnUndoCallback ignores lists owned
                // by any other object.
                undoPropertyValueList.OwnerUIParts = this;
                // The list is added before _data is rewritten, because its old values were read
                // from _data above.
                UndoUtils.Add(undoPropertyValueList);
                // ジオメトリ補正調整値情報
                _data.IsKyeStone = IsKeystoneChecked;
                // Writing every value back makes _data equal to the properties, so the next change
                // records these as its old values. Because _data is the stored master data entry,
                // this also updates the saved record.
                _data.FourCornerUL_H = UpperLeftH;
                _data.FourCornerUL_V = UpperLeftV;
                _data.FourCornerUR_H = UpperRightH;
                _data.FourCornerUR_V = UpperRightV;
                _data.FourCornerBL_H = LowerLeftH;
                _data.FourCornerBL_V = LowerLeftV;
                _data.FourCornerBR_H = LowerRightH;
                _data.FourCornerBR_V = LowerRightV;
                _data.PincushionU = PincushionU;
                _data.PincushionD = PincushionD;
                _data.PincushionL = PincushionL;
                _data.PincushionR = PincushionR;
                _data.LinearityH = LinearityH;
                _data.LinearityV = LinearityV;
                _data.LinearityAuto = AutoAdjustFlg;
                _data.KeyStoneRotationX = KeystoneVK;
                _data.KeyStoneRotationY = KeystoneHK;
                _data.KeyStoneShiftX = KeystoneHB;
                _data.KeyStoneShiftY = KeystoneVB;
                _data.KeyStoneDistance = LensThrowRatio;
            }
        }

        /// <summary>
        /// Returns whether either linearity was changed, though no caller in this class uses the
        /// result. Corner offsets become absolute positions here: right corners add the width and
        /// lower corners add the height from the last RecalcByBasicAdjustParam.
        /// </summary>
        private bool Update4cornerLinearityAuto()
        {
            bool ret = false;
            if (AutoAdjustFlg == true)
            {
                // With a 1920 by 1080 resolution and no offsets, the four corners are (0,0),
                // (1920,0), (0,1080) and (1920,1080).
                double d00 = UpperLeftH;
                double d01 = UpperLeftV;
                double d10 = _resolutionInfo.Width + UpperRightH;
                double d11 = UpperRightV;
                double d20 = LowerLeftH;
                double d21 = _resolutionInfo.Height + LowerLeftV;
                double d30 = _resolutionInfo.Width + LowerRightH;
                double d31 = _resolutionInfo.Height + LowerRightV;

                //水平-S形（垂直補正）	d11 = D31 d01 = D21 d10 = D30 d00 = D20
                int tLinearityH = CalcLinearity(d01, d11, d21, d31);
                // LinearityH takes the vertical coordinates, so CalcLinearity divides the left
                // edge height (d21-d01) by the right edge height (d31-d11). With height 1080,
                // LowerRightV -108 and the rest 0, t is 1080/972, about 1.111, and the result is
                // 40.
                if (tLinearityH != LinearityH)
                {
                    // Only a differing value is assigned. An unchanged result raises no
                    // notification and records no extra undo list.
                    LinearityH = tLinearityH;
                    ret = true;
                }

                //垂直S形（水平補正）    d10 = D11 d00 = D01 d11 = D21 d01 = D31
                int tLinearityV = CalcLinearity(d00, d20, d10, d30);
                // LinearityV takes the horizontal coordinates: top width (d10-d00) over bottom
                // width (d30-d20). Equal widths give t = 1 and so 0.
                if (tLinearityV != LinearityV)
                {
                    LinearityV = tLinearityV;
                    ret = true;
                }
            }
            return ret;
        }

        // 4コーナー線型性の値算出
        private int CalcLinearity(double d00, double d01, double d10, double d11)
        {
            // A zero second span returns 0 instead of dividing, e.g. when both lower points have
            // the same coordinate as both upper ones.
            if ((d11 - d01) == 0)
            {
                return 0;
            }

            int ret;
            // t is the first span divided by the second. Equal spans give exactly 1 and map
            // straight to 0.
            double t = (d10 - d00) / (d11 - d01);
            if (t == 1.0)
            {
                ret = 0;
            }
            else
            {
                // t is squared and then put through a cubic in that square. Adding 0.5 before the
                // (int) cast, which truncates toward zero, rounds positive results to the nearest
                // integer. For t about 1.111, the square is about 1.2346, the cubic about 39.63,
                // plus 0.5 gives 40.13, so the result is 40.
                t *= t;
                ret = (int)(42.6521 * t * t * t - 232.6243 * t * t + 527.8745 * t - 337.7671 + 0.5);
            }
            // The result is clamped to the range -127 to 127, so very unequal spans still give a
            // bounded value.
            if (ret <= -127)
            {
                ret = -127;
            }
            if (ret >= 127)
            {
                ret = 127;
            }
            return ret;
        }

        // FG 4コーナーLTH設定値更新
        private void refresh4CornerLTH(TransferValueMessage<double> msg)
        {
            // A message is applied only when IsCurrentObject returns true for _projectId;
            // otherwise the property is left unchanged.
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Adding 0.01 before rounding to one decimal with Math.Round's default to-even
            // midpoint rule shifts results upward. For example, 5.27 becomes 5.28 and then 5.3,
            // and 5.33 becomes 5.34 and then 5.3.
            UpperLeftH = Math.Round(msg.TValue + 0.01, 1);
        }
        // FG 4コーナーLTV設定値更新
        private void refresh4CornerLTV(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Same 0.01 offset and one-decimal rounding as UpperLeftH. The change goes through
            // OnPropertyChanged and resends all corner points.
            UpperLeftV = Math.Round(msg.TValue + 0.01, 1);
        }
        // FG 4コーナーRTH設定値更新
        private void refresh4CornerRTH(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Same rounding. A change here can alter the top width and so LinearityV when
            // automatic mode is on.
            UpperRightH = Math.Round(msg.TValue + 0.01, 1);
        }
        // FG 4コーナーRTV設定値更新
        private void refresh4CornerRTV(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Same rounding. A change here can alter the right edge height and so LinearityH when
            // automatic mode is on.
            UpperRightV = Math.Round(msg.TValue + 0.01, 1);
        }
        // FG 4コーナーLBH設定値更新
        private void refresh4CornerLBH(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Same rounding. A change here affects the bottom width used for LinearityV.
            LowerLeftH = Math.Round(msg.TValue + 0.01, 1);
        }
        // FG 4コーナーLBV設定値更新
        private void refresh4CornerLBV(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Same rounding. A change here affects the left edge height used for LinearityH.
            LowerLeftV = Math.Round(msg.TValue + 0.01, 1);
        }
        // FG 4コーナーRBH設定値更新
        private void refresh4CornerRBH(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Same rounding. A change here affects the bottom width used for LinearityV.
            LowerRightH = Math.Round(msg.TValue + 0.01, 1);
        }
        // FG 4コーナーRBV設定値更新
        private void refresh4CornerRBV(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Same rounding. A change here affects the right edge height used for LinearityH.
            LowerRightV = Math.Round(msg.TValue + 0.01, 1);
        }
        // FG 線形性H設定値更新
        private void refresh4CornerLinearityH(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // The value is applied as sent. With AutoAdjustFlg on, the next corner change can
            // overwrite it.
            LinearityH = msg.TValue;
        }
        // FG 線形性V設定値更新
        private void refresh4CornerLinearityV(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // The value is applied as sent and goes to the panel together with LinearityH.
            LinearityV = msg.TValue;
        }
        // FG 蜘蛛型上設定値更新
        private void refresh4CornerPincushionU(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Pincushion values pass through unrounded; the change resends all corner points and
            // pincushion values to the panel.
            PincushionU = msg.TValue;
        }
        // FG 蜘蛛型下設定値更新
        private void refresh4CornerPincushionD(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Applied as sent, and it triggers the same full corner resend as the other pincushion
            // values.
            PincushionD = msg.TValue;
        }
        // FG 蜘蛛型左設定値更新
        private void refresh4CornerPincushionL(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Applied as sent; the corner resend also recomputes automatic linearity, which does
            // not depend on pincushion.
            PincushionL = msg.TValue;
        }
        // FG 蜘蛛型右設定値更新
        private void refresh4CornerPincushionR(TransferValueMessage<int> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Applied as sent, with the same corner resend and undo recording.
            PincushionR = msg.TValue;
        }
        // FG キーストン垂直キーストン補正設定値更新
        private void refreshKeyStoneVK(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // OnPropertyChanged rounds this afterwards, e.g. 3.14 becomes 3.1 and 3.15 becomes
            // 3.2.
            KeystoneVK = msg.TValue;
        }
        // FG キーストン水平キーストン補正設定値更新
        private void refreshKeyStoneHK(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Rounded afterwards in the same way as KeystoneVK.
            KeystoneHK = msg.TValue;
        }
        // FG キーストン垂直系統画像シフト設定値更新
        private void refreshKeyStoneVB(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Stored unrounded, and sent to the panel with every other keystone value.
            KeystoneVB = msg.TValue;
        }
        // FG キーストン水平系統画像シフト設定値更新
        private void refreshKeyStoneHB(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // Stored unrounded, and sent to the panel with every other keystone value.
            KeystoneHB = msg.TValue;
        }
        // FG 回転補正设定値更新
        private void refresh4CornerRotation(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // This rotation reaches the panel only while keystone mode is off; it creates no undo
            // entry.
            Rotation4Corner = msg.TValue;
        }
        // FG キーストン回転補正设定値更新
        private void refreshKeyStoneRotation(TransferValueMessage<double> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // This rotation is sent through SetKeyStone only while keystone mode is on; it creates
            // no undo entry.
            RotationKeystone = msg.TValue;
        }
        // FG 効果範囲の自動縮小:Fourコーナー设定値更新
        private void refresh4CornerAutoReduce(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // This flag is sent with the corner points and corner rotation only while keystone
            // mode is off.
            Is4CornerAutoReduce = msg.TValue;
        }
        // FG 効果範囲の自動縮小:キーストン设定値更新
        private void refreshKeyStoneAutoReduce(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // This flag is sent through SetKeyStone only while keystone mode is on.
            IsKeyStoneAutoReduce = msg.TValue;
        }
        // UIの制御
        private void refreshEnable(TransferValueMessage<bool> msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            // IsEnable is only a UI flag; OnPropertyChanged has no case for it and it is not
            // recorded.
            IsEnable = msg.TValue;
        }

        /// <summary>
        /// The branch is chosen by the runtime type of oldValue, and newVlaue is cast to that same
        /// type, so both must box the same type; an int paired with a double would throw
        /// InvalidCastException. Any other type leaves both value slots unwritten.
        /// </summary>
        private UndoPropertyValue CreateUndoPropertyHistory(string propertyName, object oldValue, object newVlaue)
        {
            UndoPropertyValue item = new UndoPropertyValue();
            item.OwnerUIParts = this;
            item.PropertyName = propertyName;
            // Boxed ints come from the pincushion and linearity callers, which cast the _data
            // value to int so this branch is taken.
            if (oldValue is int)
            {
                item.OldValue.IntValue = (int)oldValue;
                item.NewValue.IntValue = (int)newVlaue;
            }
            else if (oldValue is bool)
            {
                item.OldValue.BoolValue = (bool)oldValue;
                item.NewValue.BoolValue = (bool)newVlaue;
            }
            else if (oldValue is double)
            {
                item.OldValue.DoubleValue = (double)oldValue;
                item.NewValue.DoubleValue = (double)newVlaue;
            }
            else if (oldValue is string)
            {
                // as string yields null rather than throwing when newVlaue is not a string.
                item.OldValue.StringValue = oldValue as string;
                item.NewValue.StringValue = newVlaue as string;
            }
            return item;
        }

        /// <summary>
        /// Writes the value at drag end into NewValue and returns -1 when it equals the value
        /// captured at drag start. It returns 0 otherwise, including for a type matching no branch,
        /// and SliderMouseUp uses the -1 to skip entries that change nothing.
        /// </summary>
        private int UpdateNewPropertyHistory(UndoPropertyValue propertyValue, object newVlaue)
        {
            if (newVlaue is int)
            {
                propertyValue.NewValue.IntValue = (int)newVlaue;
                if (propertyValue.NewValue.IntValue == propertyValue.OldValue.IntValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is bool)
            {
                propertyValue.NewValue.BoolValue = (bool)newVlaue;
                if (propertyValue.NewValue.BoolValue == propertyValue.OldValue.BoolValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is double)
            {
                propertyValue.NewValue.DoubleValue = (double)newVlaue;
                // This compares doubles exactly, so a slider that ends on the same value it
                // started from, e.g. 12.3 to 12.3, gives -1.
                if (propertyValue.NewValue.DoubleValue == propertyValue.OldValue.DoubleValue)
                {
                    return -1;
                }
            }
            else if (newVlaue is string)
            {
                propertyValue.NewValue.StringValue = newVlaue as string;
                if (propertyValue.NewValue.StringValue == propertyValue.OldValue.StringValue)
                {
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Undo/Redo Callback function
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // History owned by another object returns 0 without being touched, so only lists
            // created by this instance are applied here.
            if (message.OwnerUIParts != this)
            {
                return 0;
            }
            if (message is UndoPropertyValueList)
            {
                UndoPropertyValueList history = message as UndoPropertyValueList;
                if (history != null)
                {
                    // Items are restored in list order, using old values for Undo and new values
                    // for any other DataType. Each assignment that changes a value passes through
                    // OnPropertyChanged like a normal edit, so the panel is updated and _data is
                    // rewritten.
                    foreach (UndoPropertyValue item in history.PropertyValues)
                    {
                        if (item.PropertyName == nameof(IsKeystoneChecked))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // The mode is restored first in a full snapshot, so the keystone
                                // or corner values restored after it reach the panel in the
                                // restored mode.
                                IsKeystoneChecked = item.OldValue.BoolValue;
                            }
                            else
                            {
                                IsKeystoneChecked = item.NewValue.BoolValue;
                            }
                        }
                        else if (item.PropertyName == nameof(UpperLeftH))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // Restored corners resend all corner points and, with automatic
                                // mode on, may recompute linearity before the recorded linearity
                                // is restored below.
                                UpperLeftH = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperLeftH = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(UpperLeftV))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                UpperLeftV = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperLeftV = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(UpperRightH))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                UpperRightH = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperRightH = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(UpperRightV))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                UpperRightV = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                UpperRightV = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(LowerLeftH))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerLeftH = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerLeftH = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(LowerLeftV))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerLeftV = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerLeftV = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(LowerRightH))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerRightH = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerRightH = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(LowerRightV))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                LowerRightV = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                LowerRightV = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(PincushionU))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                PincushionU = item.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionU = item.NewValue.IntValue;
                            }
                        }
                        else if (item.PropertyName == nameof(PincushionD))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                PincushionD = item.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionD = item.NewValue.IntValue;
                            }
                        }
                        else if (item.PropertyName == nameof(PincushionL))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                PincushionL = item.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionL = item.NewValue.IntValue;
                            }
                        }
                        else if (item.PropertyName == nameof(PincushionR))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                PincushionR = item.OldValue.IntValue;
                            }
                            else
                            {
                                PincushionR = item.NewValue.IntValue;
                            }
                        }
                        else if (item.PropertyName == nameof(LinearityH))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // Linearity follows the corners in a full snapshot, so a recorded
                                // value replaces any automatic value computed during the corner
                                // restores.
                                LinearityH = item.OldValue.IntValue;
                            }
                            else
                            {
                                LinearityH = item.NewValue.IntValue;
                            }
                        }
                        else if (item.PropertyName == nameof(LinearityV))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                LinearityV = item.OldValue.IntValue;
                            }
                            else
                            {
                                LinearityV = item.NewValue.IntValue;
                            }
                        }
                        else if (item.PropertyName == nameof(AutoAdjustFlg))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // This comes after linearity in a full snapshot. If it turns
                                // automatic mode on, linearity is recomputed from the restored
                                // corners and replaces the values just restored.
                                AutoAdjustFlg = item.OldValue.BoolValue;
                            }
                            else
                            {
                                AutoAdjustFlg = item.NewValue.BoolValue;
                            }
                        }
                        else if (item.PropertyName == nameof(KeystoneVK))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // Restored keystone values are rounded again in OnPropertyChanged;
                                // a value that already has one decimal stays the same.
                                KeystoneVK = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneVK = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(KeystoneHK))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                KeystoneHK = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneHK = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(KeystoneHB))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                KeystoneHB = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneHB = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(KeystoneVB))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                KeystoneVB = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                KeystoneVB = item.NewValue.DoubleValue;
                            }
                        }
                        else if (item.PropertyName == nameof(LensThrowRatio))
                        {
                            if (history.DataType == HistoryType.Undo)
                            {
                                // LensThrowRatio is the last item of a full snapshot, so its
                                // restore sends the complete keystone set to the panel once more.
                                LensThrowRatio = item.OldValue.DoubleValue;
                            }
                            else
                            {
                                LensThrowRatio = item.NewValue.DoubleValue;
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        // The exception is thrown and caught at once so that LogUtils receives it
                        // with the formatted message; the callback then returns 0 instead of
                        // propagating it.
                        throw new System.InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                    catch (System.InvalidOperationException e)
                    {
                        LogUtils.Error(e);
                        return 0;
                    }
                }
            }
            // Also reached for owned history that is not an UndoPropertyValueList; such history is
            // left unapplied.
            return 1;
        }

        /// <summary>
        /// Holds the single-property undo entry between SliderMouseDown and SliderMouseUp; null
        /// means no drag is being tracked.
        /// </summary>
        private UndoPropertyValue? sliderUndoPropertyValue = null;

        /// <summary>
        /// The undo lock is taken on press and released in SliderMouseUp. While the slider moves,
        /// OnPropertyChanged keeps rewriting _data, so the value read from _data here is the value
        /// at press time.
        /// </summary>
        [RelayCommand]
        private void SliderMouseDown(string sliderType)
        {
            UndoUtils.Lock();
            // sliderType is compared with fixed names, and an unknown name leaves the field as it
            // was. At press time old and new both hold the current value, and SliderMouseUp
            // replaces the new one.
            if (sliderType == "LinearityV")
            {
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory(nameof(LinearityV), (int)_data.LinearityV, LinearityV);
            }
            else if (sliderType == "LinearityH")
            {
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory(nameof(LinearityH), (int)_data.LinearityH, LinearityH);
            }
            else if (sliderType == "PincushionU")
            {
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory(nameof(PincushionU), (int)_data.PincushionU, PincushionU);
            }
            else if (sliderType == "PincushionD")
            {
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory(nameof(PincushionD), (int)_data.PincushionD, PincushionD);
            }
            else if (sliderType == "PincushionL")
            {
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory(nameof(PincushionL), (int)_data.PincushionL, PincushionL);
            }
            else if (sliderType == "PincushionR")
            {
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory(nameof(PincushionR), (int)_data.PincushionR, PincushionR);
            }
            else if (sliderType == "KeystoneVK")
            {
                // KeystoneVK reads KeyStoneRotationX, the same mapping used by SetProjectId and
                // the undo snapshot.
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory(nameof(KeystoneVK), _data.KeyStoneRotationX, KeystoneVK);
            }
            else if (sliderType == "KeystoneHK")
            {
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory(nameof(KeystoneHK), _data.KeyStoneRotationY, KeystoneHK);
            }
            else if (sliderType == "KeystoneVB")
            {
                // KeystoneVB reads KeyStoneShiftY and KeystoneHB reads KeyStoneShiftX, matching
                // the mapping in SetProjectId.
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory(nameof(KeystoneVB), _data.KeyStoneShiftY, KeystoneVB);
            }
            else if (sliderType == "KeystoneHB")
            {
                sliderUndoPropertyValue = this.CreateUndoPropertyHistory(nameof(KeystoneHB), _data.KeyStoneShiftX, KeystoneHB);
            }
        }

        /// <summary>
        /// Without a captured entry it returns before UnLock. Otherwise it fills in the released
        /// value and adds a one-item undo list unless the value is back where it started.
        /// </summary>
        [RelayCommand]
        private void SliderMouseUp(string sliderType)
        {
            if (sliderUndoPropertyValue == null)
            {
                return;
            }
            // result stays 0 when sliderType matches no branch, so the entry is added with the new
            // value captured at press time.
            int result = 0;
            UndoUtils.UnLock();
            if (sliderType == "LinearityV")
            {
                // The current property value at release is compared with the value captured at
                // press.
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
            // -1 means unchanged; for example, dragging PincushionU from 5 to 9 and back to 5 adds
            // nothing.
            if (result == 0)
            {
                UndoUtils.Add(new UndoPropertyValueList
                {
                    PropertyValues = { sliderUndoPropertyValue },
                    OwnerUIParts = this
                });
            }
            // Clearing the entry makes a release without a new press return early.
            sliderUndoPropertyValue = null;
        }

    }
}
