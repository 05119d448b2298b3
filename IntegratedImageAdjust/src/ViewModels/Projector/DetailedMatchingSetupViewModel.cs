/*
 * Drives the detailed colour matching screen by keeping the Bxy and Sp rates, the reset switch and
 * the measurement data in sync with the projectors through the controller and the projector
 * controllers. The constructor finds the content area, reads the starting rates from the
 * projectors on the first visit only, and fills the bound properties while a passive flag keeps
 * OnPropertyChanged from acting. Loaded runs the first matching pass behind a progress dialog and
 * then starts a background loop. The loop polls a shared flag every 100 ms and runs a matching
 * pass when the flag is set. OnPropertyChanged sets that flag when a rate changes and sends a
 * reset when the reset switch changes. ReleaseResource ends the loop, and SetMeasurement writes
 * the stored measured and target colours to every projector in the layout.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Controller;
using IIAController.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Windows;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// 詳細マッチング設定画面
    /// </summary>
    public partial class DetailedMatchingSetupViewModel : BasePageViewModel
    {
        #region 定数
        /// <summary>
        /// Main command name passed as the first argument of every SetColors call in
        /// SetMeasurement; the subcommand constants below pick which colour and which data set the
        /// three values belong to.
        /// </summary>
        private const string COLOR_MATCHING = "COLOR MATCHING";
        /// <summary>測定モード 計測データ 黒</summary>
        private const string COLOR_MATCHING_MEASURED_MEASURED_BLACK = "COLOR MATCHING-MEASURED MODE-MEASURED DATA BLACK";
        /// <summary>測定モード 計測データ 赤</summary>
        private const string COLOR_MATCHING_MEASURED_MEASURED_RED = "COLOR MATCHING-MEASURED MODE-MEASURED DATA RED";
        /// <summary>測定モード 計測データ 緑</summary>
        private const string COLOR_MATCHING_MEASURED_MEASURED_GREEN = "COLOR MATCHING-MEASURED MODE-MEASURED DATA GREEN";
        /// <summary>測定モード 計測データ 青</summary>
        private const string COLOR_MATCHING_MEASURED_MEASURED_BLUE = "COLOR MATCHING-MEASURED MODE-MEASURED DATA BLUE";
        /// <summary>測定モード 計測データ 白</summary>
        private const string COLOR_MATCHING_MEASURED_MEASURED_WHITE = "COLOR MATCHING-MEASURED MODE-MEASURED DATA WHITE";
        /// <summary>測定モード ターゲットデータ 赤</summary>
        private const string COLOR_MATCHING_MEASURED_TARGET_RED = "COLOR MATCHING-MEASURED MODE-TARGET DATA RED";
        /// <summary>測定モード ターゲットデータ 緑</summary>
        private const string COLOR_MATCHING_MEASURED_TARGET_GREEN = "COLOR MATCHING-MEASURED MODE-TARGET DATA GREEN";
        /// <summary>測定モード ターゲットデータ 青</summary>
        private const string COLOR_MATCHING_MEASURED_TARGET_BLUE = "COLOR MATCHING-MEASURED MODE-TARGET DATA BLUE";
        /// <summary>測定モード ターゲットデータ シアン</summary>
        private const string COLOR_MATCHING_MEASURED_TARGET_CYAN = "COLOR MATCHING-MEASURED MODE-TARGET DATA CYAN";
        /// <summary>測定モード ターゲットデータ マゼンタ</summary>
        private const string COLOR_MATCHING_MEASURED_TARGET_MAGENTA = "COLOR MATCHING-MEASURED MODE-TARGET DATA MAGENTA";
        /// <summary>測定モード ターゲットデータ 黄</summary>
        private const string COLOR_MATCHING_MEASURED_TARGET_YELLOW = "COLOR MATCHING-MEASURED MODE-TARGET DATA YELLOW";
        /// <summary>測定モード ターゲットデータ 白</summary>
        private const string COLOR_MATCHING_MEASURED_TARGET_WHITE = "COLOR MATCHING-MEASURED MODE-TARGET DATA WHITE";
        #endregion

        #region フィールド
        /// <summary>
        /// 自動カラーマッチング制御
        /// </summary>
        private AutoGeoEdgeblendingController _adjustController;

        /// <summary>
        /// Model ContentsOutlineObject
        /// </summary>
        private Model.ContentsOutlineObject _contentArea;

        /// <summary>
        /// パッシブフラグ
        /// </summary>
        private bool _isPassiveFlg;

        /// <summary>
        /// BxyRateBindingに値を
        /// </summary>
        private bool _bxyRateChanging = false;

        /// <summary>
        /// SpRateBindingに値を
        /// </summary>
        private bool _spRateChanging = false;

        /// <summary>
        /// マッチングポジション変動フラグ
        /// </summary>
        private bool _matchingFlag = false;

        /// <summary>
        /// 詳細マッチング処理の停止要求
        /// </summary>
        private CancellationTokenSource _matchingCts;
        #endregion

        #region プロパティ
        /// <summary>
        /// The toolkit generates a public BxyRate property from this field, and its setter raises
        /// PropertyChanged only when the new value differs from the old one, so assigning the same
        /// rate again does not queue a matching pass.
        /// </summary>
        [ObservableProperty]
        private double _bxyRate;

        /// <summary>
        /// Generates the SpRate property, which OnPropertyChanged handles the same way as BxyRate.
        /// </summary>
        [ObservableProperty]
        private double _spRate;

        /// <summary>
        /// Generates IsResetEnable; any change to it, to true or to false, sends a reset to the
        /// projectors once the passive flag is cleared.
        /// </summary>
        [ObservableProperty]
        private bool _isResetEnable;

        /// <summary>
        /// Generates SpRateEnable, which is only set from DiffFlg in the constructor;
        /// OnPropertyChanged takes no action when it changes.
        /// </summary>
        [ObservableProperty]
        private bool _spRateEnable;

        /// <summary>
        /// BxyRateBindingに値を
        /// </summary>
        public bool BxyRateChanging
        {
            // Plain field access with no change notification, so setting this flag never reaches
            // OnPropertyChanged.
            get
            {
                return _bxyRateChanging;
            }
            // Clearing this flag does not queue a pass by itself; the stored rates are only used
            // once a later rate change sets the matching flag or some other path runs a pass.
            set
            {
                _bxyRateChanging = value;
            }
        }
        /// <summary>
        /// SpRateBindingに値を
        /// </summary>
        public bool SpRateChanging
        {
            get
            {
                return _spRateChanging;
            }
            // Works the same way as BxyRateChanging; if either flag is true, rate changes are
            // stored without queuing a pass.
            set
            {
                _spRateChanging = value;
            }
        }
        #endregion

        #region コマンド
        #endregion

        #region メソッド
        /// <summary>
        /// The field initializer runs before the constructor body, which then replaces this
        /// instance with the object that is passed in.
        /// </summary>
        private AutoColorMatching _orgColorMatching = new AutoColorMatching();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="colorMatching">カラーマッチング情報</param>
        public DetailedMatchingSetupViewModel(AutoColorMatching colorMatching)
        {
            // Setting the passive flag first keeps the property assignments below from reaching
            // OnPropertyChanged's handling, so opening the screen neither queues a matching pass
            // nor sends a reset to the projectors.
            _isPassiveFlg = true;
            // Every later read or write of rates, flags and measurement data in this class goes
            // through this object.
            _orgColorMatching = colorMatching;

            // Each view model creates its own controller, and ReleaseResource releases that
            // controller's matching resources.
            _adjustController = new();

            // The content area is looked up by the ObjectId inherited from the base page; every
            // controller call in this class works on this object.
            _contentArea = (ContentsOutlineObject)MasterDataManager.Default.GetObject(this.ObjectId);

            // 画面表示初回の場合 本体をBxyレート値参照
            if (!_orgColorMatching.CorrectionFlg)
            {
                // DoInitialize builds a layout from the content area and reads the current rates
                // through the controller.
                var val = this.DoInitialize();

                // The rate info object names its Sp field SPRate; both values are copied into the
                // matching object so a later constructor can reuse them.
                _orgColorMatching.BxyRate = val.BxyRate;
                _orgColorMatching.SpRate = val.SPRate;
            }

            // These four assignments raise PropertyChanged for the view. Because the passive flag
            // is still set, OnPropertyChanged returns right after the base call.
            BxyRate = _orgColorMatching.BxyRate;
            SpRate = _orgColorMatching.SpRate;
            IsResetEnable = _orgColorMatching.ResetFlg;
            SpRateEnable = _orgColorMatching.DiffFlg;

            // From here on, changes to the bound properties go through OnPropertyChanged.
            _isPassiveFlg = false;
        }

        /// <summary>
        /// Bxy Sp 初期化
        /// </summary>
        /// <returns></returns>
        private RmiaCCompRateInfo DoInitialize()
        {
            // IIAProjectorLayoutインスタンス生成
            IIAProjectorLayout layout = new();
            // The object created on the line above is replaced here by the layout the controller
            // builds from the content area.
            layout = this._adjustController.CreateIIAProjectorLayout(this._contentArea);

            // The result is used only by the constructor, and only when CorrectionFlg is false.
            return this._adjustController.GetColorCompRate(layout);
        }

        /// <summary>
        /// 詳細マッチングを準備
        /// </summary>
        private void PrepareDetailedMatching()
        {
            // Loaded calls this once, before the first DetailedMatching call and inside the same
            // progress dialog.
            this._adjustController.PrepareMatching(this._contentArea, _orgColorMatching);
        }

        /// <summary>
        /// 詳細マッチングを実行
        /// </summary>
        public void DoDetailedMatching()
        {
            // Called on the UI side inside the progress dialog from Loaded, and from the
            // background thread in MatchingProcess whenever the matching flag is set.
            this._adjustController.DetailedMatching(this._contentArea, _orgColorMatching);
        }

        /// <summary>
        /// PJmeasured リセット
        /// </summary>
        private void DoResetPJMeasured()
        {
            // 通信中プログレス画面表示
            ProgressBarWindow.ShowDialog(() =>
            {
                // The reset reads ResetFlg from the matching object, which OnPropertyChanged sets
                // before calling this method.
                this._adjustController.ResetPJMeasured(this._contentArea,_orgColorMatching);
            });
        }

        /// <summary>
        /// 詳細マッチング処理
        /// </summary>
        private async void OnLoadMatchingTask()
        {
            // The awaited task ends only after the loop sees its token cancelled, which happens in
            // ReleaseResource or when this method is called again.
            await MatchingTaskCheckAsync();
        }

        /// <summary>
        /// 非同期処理登録メソッド
        /// </summary>
        /// <returns>実行結果</returns>
        private Task<string> MatchingTaskCheckAsync()
        {
            // Cancelling the previous source means a second call to Loaded stops the earlier loop,
            // so only one loop keeps polling the flag.
            _matchingCts?.Cancel();
            _matchingCts = new CancellationTokenSource();
            // The token is captured here, so the running loop checks its own token even after the
            // field is replaced by a later call.
            CancellationToken token = _matchingCts.Token;
            // The loop runs on a thread-pool thread, so DoDetailedMatching runs off the UI thread
            // for every pass after the first one.
            return Task.Run(() =>
            {
                this.MatchingProcess(token);
                // The empty string is returned only after the loop has ended.
                return string.Empty;
            });
        }

        /// <summary>
        /// 計測値書込み補正処理
        /// </summary>
        private void MatchingProcess(CancellationToken token)
        {
            // Cancellation is checked only between iterations, so a pass or sleep that has already
            // started finishes before the loop exits.
            while (!token.IsCancellationRequested)
            {
                if (_matchingFlag)
                {
                    // The flag is cleared before the pass starts, so a rate change made during the
                    // pass sets it again and causes one more pass. Several changes made between
                    // two checks lead to a single pass.
                    _matchingFlag = false;
                    // The pass reads the rates that are in the matching object at that moment,
                    // which are the values most recently clamped by OnPropertyChanged.
                    DoDetailedMatching();
                }
                else
                {
                    // With a 100 ms poll, a rate change waits up to about 100 ms before its pass
                    // starts.
                    Thread.Sleep(100);
                }
            }
        }
        #endregion

        #region イベント
        /// <summary>
        /// Loaded ボタンコマンド
        /// </summary>
        [RelayCommand]
        public void Loaded()
        {
            // 画面表示初回の場合 本体に計測値書込み
            if (!_orgColorMatching.CorrectionFlg)
            {
                // 通信中プログレス画面表示
                ProgressBarWindow.ShowDialog(() =>
                {
                    // PrepareMatching has to run before the first DetailedMatching call; both run
                    // inside the dialog callback.
                    this.PrepareDetailedMatching();
                    // This first pass is run directly here, not through the matching flag, because
                    // the background loop is started only at the end of Loaded.
                    this.DoDetailedMatching();
                });
                // This is set only after the dialog returns, so the constructor of a later screen
                // reads the stored rates instead of asking the projectors again.
                _orgColorMatching.CorrectionFlg = true;
            }
            // 詳細マッチング処理

            OnLoadMatchingTask();
        }

        /// <summary>
        /// プロパティ変更イベント
        /// </summary>
        /// <param name="e">イベント引数</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call comes first, so the view is notified even while the passive flag is
            // set.
            base.OnPropertyChanged(e);

            //パッシブフラグ設立中は処理しない
            if (this._isPassiveFlg)
            {
                // This early return covers the property assignments the constructor makes.
                return;
            }

            //カラーレート変更時
            if (e.PropertyName ==  "BxyRate")
            {
                // Bxyレート値制御処理
                double Rate = 0.0;

                // Clamps to the range 0 to 1: -0.2 gives 0.0, 1.3 gives 1.0 and 0.45 stays 0.45.
                // Only the stored copy is clamped, so the bound BxyRate still holds -0.2 or 1.3.
                if (this.BxyRate < 0.0)
                {
                    Rate = 0.0;
                }
                else if (this.BxyRate > 1.0)
                {
                    // NaN fails both comparisons, so it reaches the last branch and is stored as
                    // it is.
                    Rate = 1.0;
                }
                else
                {
                    // Values that are already in range are stored unchanged.
                    Rate = this.BxyRate;
                }

                // カラーレート設定
                _orgColorMatching.BxyRate = Rate;
                // While either changing flag is set, the rate is still stored but no matching pass
                // is queued. This lets both rates be updated before one pass picks them up.
                if (!_bxyRateChanging && !_spRateChanging)
                {
                    // The loop picks this flag up within about 100 ms and runs a pass that uses
                    // both stored rates.
                    _matchingFlag = true;
                }
            }
            //カラーレート変更時
            else if (e.PropertyName == "SpRate")
            {
                // Spレート値制御処理
                double Rate = 0.0;

                // Uses the same range as BxyRate: 1.7 gives 1.0 and -0.5 gives 0.0, while the
                // bound SpRate keeps the value that was entered.
                if (this.SpRate < 0.0)
                {
                    Rate = 0.0;
                }
                else if (this.SpRate > 1.0)
                {
                    Rate = 1.0;
                }
                else
                {
                    Rate = this.SpRate;
                }

                // Stored before the gate below is checked, so a held-back change is still seen by
                // the next pass.
                _orgColorMatching.SpRate = Rate;

                if (!_bxyRateChanging && !_spRateChanging)
                {
                    // The flag is shared with the Bxy branch, so changing both rates before the
                    // loop checks it gives one pass.
                    _matchingFlag = true;
                }
            }
            //リセットボタン変更時
            else if (e.PropertyName == "IsResetEnable")
            {
                // The flag is stored first because ResetPJMeasured receives the matching object
                // that carries it.
                _orgColorMatching.ResetFlg = this.IsResetEnable;

                // The reset is sent while the progress dialog is shown; the rate branches only
                // queue work for the background loop.
                DoResetPJMeasured();
            }
            //その他
            else
            {
                // SpRateEnable and any other property end here with no projector traffic.
                return;
            }
        }

        /// <summary>
        /// リソース解放
        /// </summary>
        public void ReleaseResource()
        {
            // Cancel only requests a stop and is not awaited, so a pass that is already running
            // can still be working when the next line runs.
            _matchingCts?.Cancel();
            // Called after the cancel request so that the loop exits at its next check instead of
            // starting new passes.
            this._adjustController.ReleaseDetailedMatchingResource();
        }
        /// <summary>
        /// 測定データ書込み
        /// </summary>
        public void SetMeasurement()
        {
            // These starting values are replaced inside the loop for each command and are never
            // sent as they are.
            IIAPjCmdValueSetOther[] values = new IIAPjCmdValueSetOther[3];
            IIAPjCmdValueSetOther data = new IIAPjCmdValueSetOther();
            string param = string.Empty;
            string subparam = string.Empty;
            int colorNo = 0;

            // S is the number of devices in each layout entry, and H and V are the number of
            // entries across and down. If any of the three is 0, no command is sent.
            int PJSNum = this._contentArea.PjLayoutInfo.PjLayoutNumS;
            int PJHNum = this._contentArea.PjLayoutInfo.PjLayoutNumH;
            int PJVNum = this._contentArea.PjLayoutInfo.PjLayoutNumV;

            // The loops go row by row, then column by column, then device by device. The layout
            // list is indexed row-major as v × PJHNum + h, so with PJHNum = 3, v = 1 and h = 2
            // pick entry 5.
            for (int v = 0; v < PJVNum; v++)
            {
                for (int h = 0; h < PJHNum; h++)
                {
                    for (int s = 0; s < PJSNum; s++)
                    {
                        //プロジェクタと通信
                        string pjid = this._contentArea.PjLayoutInfo.PjLayoutList[(v * PJHNum) + h].DevicseID[s];
                        // The controller is looked up by device ID each time, and the result is
                        // cast to ProjectorController.
                        ProjectorController pjCon = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, pjid);

                        // A device without a controller is skipped, so none of its colours are
                        // written. The other devices are still written.
                        if (pjCon != null)
                        {
                            // ColorInfoList has PJSNum entries for each layout entry, so the index
                            // is (layout entry × PJSNum) + s. For example, with PJHNum = 3 and
                            // PJSNum = 2, v = 1, h = 2, s = 1 give (3 + 2) × 2 + 1 = 11.
                            colorNo = ((v * PJHNum) + h) * PJSNum + s;

                            // Each device gets 12 SetColors calls, 5 for measured data and 7 for
                            // target data. A layout with V = 2, H = 3 and S = 2 has 12 devices and
                            // so sends 144 calls in all.
                            param = COLOR_MATCHING;
                            subparam = COLOR_MATCHING_MEASURED_MEASURED_BLACK;
                            // A new array and new value objects are created for each command, so
                            // no value object is shared between two SetColors calls.
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            // Every value sent by this method uses Type 1.
                            data.Type = 1;
                            // The measured luminance is passed without an int cast, unlike the
                            // coordinates below.
                            data.Value = _orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.BlackY;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            // The (int) cast cuts off the fraction toward zero, so 12.9 becomes 12
                            // and -3.7 becomes -3.
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.BlackCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.BlackCoordY;
                            values[2] = data;
                            // Each call sends three values in order: the luminance or G value,
                            // then the x coordinate, then the y coordinate.
                            pjCon.SetColors(param, subparam, values);

                            param = COLOR_MATCHING;
                            // Red, green, blue and white measured data follow the same pattern as
                            // black: Y without a cast, and the coordinates cast to int.
                            subparam = COLOR_MATCHING_MEASURED_MEASURED_RED;
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = _orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.RedY;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.RedCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.RedCoordY;
                            values[2] = data;
                            // Calls to one device are made in sequence, so the red data is sent
                            // only after the black data call has returned.
                            pjCon.SetColors(param, subparam, values);

                            param = COLOR_MATCHING;
                            subparam = COLOR_MATCHING_MEASURED_MEASURED_GREEN;
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = _orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.GreenY;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.GreenCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.GreenCoordY;
                            values[2] = data;
                            pjCon.SetColors(param, subparam, values);

                            param = COLOR_MATCHING;
                            subparam = COLOR_MATCHING_MEASURED_MEASURED_BLUE;
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = _orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.BlueY;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.BlueCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.BlueCoordY;
                            values[2] = data;
                            // Blue measured data is sent fourth, after black, red and green.
                            pjCon.SetColors(param, subparam, values);

                            param = COLOR_MATCHING;
                            subparam = COLOR_MATCHING_MEASURED_MEASURED_WHITE;
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = _orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.WhiteY;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.WhiteCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.MeasureData.WhiteCoordY;
                            values[2] = data;
                            // White closes the measured set; the target set below starts with red,
                            // because the target data has no black entry.
                            pjCon.SetColors(param, subparam, values);

                            // The target data below uses the G field as its first value and casts
                            // all three values to int.
                            param = COLOR_MATCHING;
                            subparam = COLOR_MATCHING_MEASURED_TARGET_RED;
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            // Casting G to int drops the fraction, so 250.8 is sent as 250.
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.RedG;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.RedCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.RedCoordY;
                            values[2] = data;
                            pjCon.SetColors(param, subparam, values);

                            param = COLOR_MATCHING;
                            subparam = COLOR_MATCHING_MEASURED_TARGET_GREEN;
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.GreenG;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.GreenCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.GreenCoordY;
                            values[2] = data;
                            pjCon.SetColors(param, subparam, values);

                            param = COLOR_MATCHING;
                            subparam = COLOR_MATCHING_MEASURED_TARGET_BLUE;
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.BlueG;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.BlueCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.BlueCoordY;
                            values[2] = data;
                            pjCon.SetColors(param, subparam, values);

                            // Cyan, magenta and yellow are only in the target data, which is why
                            // the target set has seven colours while the measured set has five.
                            param = COLOR_MATCHING;
                            subparam = COLOR_MATCHING_MEASURED_TARGET_CYAN;
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.CyanG;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.CyanCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.CyanCoordY;
                            values[2] = data;
                            pjCon.SetColors(param, subparam, values);

                            param = COLOR_MATCHING;
                            subparam = COLOR_MATCHING_MEASURED_TARGET_MAGENTA;
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.MagentaG;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.MagentaCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.MagentaCoordY;
                            values[2] = data;
                            pjCon.SetColors(param, subparam, values);

                            param = COLOR_MATCHING;
                            subparam = COLOR_MATCHING_MEASURED_TARGET_YELLOW;
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.YellowG;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.YellowCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.YellowCoordY;
                            values[2] = data;
                            pjCon.SetColors(param, subparam, values);

                            // White target data is the last command sent to each device before the
                            // loop moves on to the next device.
                            param = COLOR_MATCHING;
                            subparam = COLOR_MATCHING_MEASURED_TARGET_WHITE;
                            values = new IIAPjCmdValueSetOther[3];
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.WhiteG;
                            values[0] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.WhiteCoordX;
                            values[1] = data;
                            data = new IIAPjCmdValueSetOther();
                            data.Type = 1;
                            data.Value = (int)_orgColorMatching.ColorInfoList[colorNo].UserMeasure.TarData.WhiteCoordY;
                            values[2] = data;
                            // After this call the loop moves to the next s, and then to the next h
                            // and v, until every device in the layout has been handled.
                            pjCon.SetColors(param, subparam, values);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
