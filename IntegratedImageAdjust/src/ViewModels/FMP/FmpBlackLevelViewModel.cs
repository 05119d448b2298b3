using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using LorviZa.Views.Pages.FMP;
using LorviZa.ViewModels.Common;
using System.Resources;
using System.Windows.Controls;
using LorviZa.ViewModels.Messager;
using LorviZa.Models;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using LorviZa.Common;
using LorviZa.Controls;
using IIAController.Controller;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpBlackLevelViewModel : BasePageViewModel
    {
        #region O_Tag
        /// <summary>単色ペイントモードのポップアップに表示するメッセージ</summary>
        private const string O_FMP_SolidPaint = "O_FMP_SolidPaint";

        /// <summary>明るさシフトモードのポップアップに表示するメッセージ</summary>
        private const string O_FMP_BrightnessShift = "O_FMP_BrightnessShift";

        /// <summary>フィルターモードのポップアップに表示するメッセージ</summary>
        private const string O_FMP_Filtering = "O_FMP_Filtering";
        #endregion

        #region プロパティデータ
        /// <summary>フィルターモードの強度を取得</summary>
        [ObservableProperty]
        private int _strength = 1;

        /// <summary>単色ペイントモードのR値</summary>
        [ObservableProperty]
        private int _solidPolygonRed;

        /// <summary>単色ペイントモードのG値</summary>
        [ObservableProperty]
        private int _solidPolygonGreen;

        /// <summary>単色ペイントモードのB値</summary>
        [ObservableProperty]
        private int _solidPolygonBlue;

        /// <summary>明るさシフトモードのR値</summary>
        [ObservableProperty]
        private int _brightnessPolygonRed;

        /// <summary>明るさシフトモードのG値</summary>
        [ObservableProperty]
        private int _brightnessPolygonGreen;

        /// <summary>明るさシフトモードのB値</summary>
        [ObservableProperty]
        private int _brightnessPolygonBlue;

        /// <summary>単色ペイントモードのリンクボタン画像色</summary>
        [ObservableProperty]
        private Brush _solidLinkedIconColor = new SolidColorBrush(Colors.White);

        /// <summary>明るさシフトモードのリンクボタン画像色</summary>
        [ObservableProperty]
        private Brush _brightnessLinkedIconColor = new SolidColorBrush(Colors.White);

        /// <summary>過描画BorderWidthを取得</summary>
        [ObservableProperty]
        private int _borderWidth;

        /// <summary>フィルタリングコンボボックスの値を取得</summary>
        [ObservableProperty]
        private int _filteringMethod;

        /// <summary>単色リンクボタンの有効／リンク状態情報を取得</summary>
        [ObservableProperty]
        private bool _isSolidLinked;

        /// <summary>単色ペイントモードのR値を記録</summary>
        [ObservableProperty]
        private int _lastSolidRed;

        /// <summary>単色ペイントモードのG値を記録</summary>
        [ObservableProperty]
        private int _lastSolidGreen;

        /// <summary>単色ペイントモードのB値を記録</summary>
        [ObservableProperty]
        private int _lastSolidBlue;

        /// <summary>明るさシフトのリンクボタンの有効／リンク状態情報を取得</summary>
        [ObservableProperty]
        private bool _isBrightnessLinked;

        /// <summary>明るさシフトモードのR値を記録</summary>
        [ObservableProperty]
        private int _lastBrightnessRed;

        /// <summary>明るさシフトモードのG値を記録</summary>
        [ObservableProperty]
        private int _lastBrightnessGreen;

        /// <summary>明るさシフトモードのB値を記録</summary>
        [ObservableProperty]
        private int _lastBrightnessBlue;

        /// <summary>マーカーの表示</summary>
        [ObservableProperty]
        private bool _isShowMarkers = true;

        /// <summary>VSS PCから選択したプロジェクターの限定利用</summary>
        private bool _isPassiveFlg;

        /// <summary>出力</summary>
        [ObservableProperty]
        private int _outputIndex;

        /// <summary>
        /// 「Add Polygon」ボタン使用可能かどうか
        /// </summary>
        [ObservableProperty]
        private bool _addPolygonBtnEnable;

        /// <summary>
        /// Control Enable
        /// </summary>
        [ObservableProperty]
        private bool _controlEnable;

        /// <summary>
        /// 単色ペイントモードR
        /// </summary>
        [ObservableProperty]
        private int _RedValue;

        /// <summary>
        /// 単色ペイントモードG
        /// </summary>
        [ObservableProperty]
        private int _GreenValue;

        /// <summary>
        /// 単色ペイントモードB
        /// </summary>
        [ObservableProperty]
        private int _BlueValue;

        /// <summary>
        /// 「Set autoadjust configuration」のマーカーの線幅
        /// </summary>
        [ObservableProperty]
        private int _LineWidth = 3;

        /// <summary>
        /// Starts as an empty Resolution and is replaced in UpdateShowData by the output's
        /// FmpInfo.ResolutionInfo. Its Width and Height are the target size handed to
        /// ExportBlackLevelPng when the black level PNG is written.
        /// </summary>
        private Resolution _resolutionInfo = new Resolution();

        /// <summary>
        /// The property handlers write Enable, Marker, LineWidth and ViewBrightness into BlSetting
        /// as they change, and CanvasToBitmap writes polygon geometry into PolygonDataList. Once
        /// UpdateShowData has run, this is the object held in the output's stored adjustment list.
        /// </summary>
        [ObservableProperty]
        private BlackLevelAdjustData _blAdjustData = new BlackLevelAdjustData();

        /// <summary>
        /// Loaded from the first EbHistory entry in UpdateShowData, with _outputChanged raised so
        /// the assignment is ignored by OnPropertyChanged.
        /// </summary>
        [ObservableProperty]
        private EdgeBlendingAdjustData _ebAdjustData = new EdgeBlendingAdjustData();

        /// <summary>
        /// Guid
        /// </summary>
        [ObservableProperty]
        private string _selectedGuid = "";

        /// <summary>
        /// View brightness, clamped to 0 to 255 in OnPropertyChanged and stored as
        /// BlSetting.ViewBrightness. GetViewBrightnessColor turns it into a luma gain.
        /// </summary>
        [ObservableProperty]
        private int _sliderBrightness;

        /// <summary>
        /// Set to SliderBrightness each time GetViewBrightnessColor runs, so it holds the
        /// brightness of the last preview that was computed.
        /// </summary>
        [ObservableProperty]
        private int _sliderBrightnessLast;

        /// <summary>
        /// スライド調整中
        /// </summary>
        private bool _sliderChanging;

        /// <summary>
        /// 出力変更フラグ
        /// </summary>
        private bool _outputChanged;

        /// <summary>
        /// AddSendMarkerMessage clears this queue before each enqueue, so after that call it holds
        /// one guid, the newest request.
        /// </summary>
        [ObservableProperty]
        ConcurrentQueue<string> _setMarkerQueue = new ConcurrentQueue<string>();

        /// <summary>
        /// Each change is copied into _preSelIdx by OnPropertyChanged unless a guard flag is up.
        /// </summary>
        [ObservableProperty]
        private int _modeIdx;
        /// <summary>
        /// 0 after CustomModelList builds the three-entry list, 1 after EdgeBlendModeList builds
        /// the one-entry list. NeedUpdateLangText reads it to rebuild the same kind of list in the
        /// new language.
        /// </summary>
        private int _modeType;
        /// <summary>
        /// The last mode index seen while no guard was up. NeedUpdateLangText writes it back into
        /// ModeIdx after replacing ModeList.
        /// </summary>
        private int _preSelIdx;

        /// <summary>
        /// Replaced by a new empty collection in InitializeData.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<PolygonModel> polygonList = new ObservableCollection<PolygonModel>();
        /// <summary>
        /// Replaced as a whole by CustomModelList or EdgeBlendModeList, so bindings see a new
        /// collection rather than item changes.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<string> _modeList = new ObservableCollection<string>();
        /// <summary>
        /// メニュー表示状態
        /// </summary>
        [ObservableProperty]
        private bool _isAllEnable;

        /// <summary>
        /// Assigned in UpdateShowData from the output id. Every method that sends or fetches
        /// projector data goes through it, so those calls need UpdateShowData to have run first.
        /// </summary>
        private FmpController _controller;

        /// <summary>
        /// Set in UpdateShowData. Its FMP workspace folder, found through ProjectManager, is the
        /// directory for every PNG this class reads or writes.
        /// </summary>
        private Model.FmpOutput fmpOutputObject;

        /// <summary>
        /// 選択プロジェクターがVSS限定利用かどうかを取得
        /// </summary>
        public bool IsPassiveFlg
        {
            // Reads and writes the same field that OnPropertyChanged tests. Setting it to true
            // from outside silences every handler there until it is set back to false, which
            // OnUndoCallback relies on.
            get
            {
                return _isPassiveFlg;
            }

            set
            {
                _isPassiveFlg = value;
            }
        }

        /// <summary>
        /// Nothing in this class sets this value; it is only read. While it is true, colour edits
        /// update the Last fields and notify listeners, but AddChangeColorHistory is skipped.
        /// </summary>
        public bool SliderChanging
        {
            get
            {
                return _sliderChanging;
            }

            set
            {
                _sliderChanging = value;
            }
        }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// InitializeData runs before ControlEnable is set, so the mode list holds the three custom
        /// modes and _modeType is 0 when construction ends.
        /// </summary>
        public FmpBlackLevelViewModel()
        {
            InitializeData();
            // Controls bound to ControlEnable start disabled.
            this.ControlEnable = false;
        }
        #endregion

        #region メソッド
        private void InitializeData()
        {
            // Replacing the collection raises a PolygonList change notification, so a bound view
            // drops any items it showed before.
            this.PolygonList = new ObservableCollection<PolygonModel>();

            // Fills ModeList with the solid paint, brightness shift and filtering texts and sets
            // _modeType to 0.
            this.CustomModelList();
        }
        #endregion
        #region イベント

        /// <summary>
        /// プロパティ値更新後
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The base call raises PropertyChanged first, so listeners see the value as entered.
            // If a clamp below then corrects it, a second notification carries the corrected
            // value.
            base.OnPropertyChanged(e);

            // While a handler below is writing its own properties, or while UpdateShowData is
            // loading stored values, every property change is ignored here. Without this guard a
            // clamp or a linked write would re-enter the handler and record history a second time.
            if (_outputChanged || _isPassiveFlg)
                return;

            // フィルターモードの強度レベル変更時
            if (e.PropertyName == "Strength")
            {
                // フィルターモードの強度スライダーの奇数値より
                int value = this.Strength;
                // The filter strength is forced odd: an even value is bumped up by one, so 4
                // becomes 5. Re-assigning Strength re-enters this handler, and the second pass
                // sees an odd value and stops.
                this.Strength = (value % 2 == 0) ? value + 1 : value;
            }
            // 単色ペイントモードのR改正後で展開
            else if (e.PropertyName == "SolidPolygonRed")
            {
                // The flag is raised before any clamp or linked write so that those assignments do
                // not re-enter this handler. It must be lowered again at the end of the branch, or
                // all later edits are ignored.
                _isPassiveFlg = true;

                // Solid paint values are kept within 0 to 255: 300 becomes 255 and -4 becomes 0.
                // The corrected write raises another notification, which the passive flag turns
                // away.
                if (this.SolidPolygonRed < 0)
                {
                    this.SolidPolygonRed = 0;
                }
                else if (this.SolidPolygonRed > 255)
                {
                    this.SolidPolygonRed = 255;
                }

                // リンクの場合
                if (this.IsSolidLinked)
                {
                    // When the channels are linked, the change to this channel is applied to the
                    // other two. Example: Red goes from 100 to 110 with Green at 250, so diff is
                    // 10 and Green becomes 255.
                    var diff = this.SolidPolygonRed - this.LastSolidRed;

                    // The bounds test uses the Last value, but the non-clamped branch adds diff to
                    // the current value. The two match only while the Last fields mirror the
                    // current values, which the writes below keep true.
                    if (this.LastSolidGreen + diff < 0)
                    {
                        this.SolidPolygonGreen = 0;
                    }
                    else if (this.LastSolidGreen + diff > 255)
                    {
                        this.SolidPolygonGreen = 255;
                    }
                    else
                    {
                        // The unclamped case moves green by the same step as red, so a 10-step
                        // rise in red from 100 to 110 takes green from 80 to 90.
                        this.SolidPolygonGreen = this.SolidPolygonGreen + diff;
                    }

                    if (this.LastSolidBlue + diff < 0)
                    {
                        this.SolidPolygonBlue = 0;
                    }
                    else if (this.LastSolidBlue + diff > 255)
                    {
                        this.SolidPolygonBlue = 255;
                    }
                    else
                    {
                        // Blue gets the same treatment as green, checked on its own, so one
                        // channel can clamp while the other moves freely.
                        this.SolidPolygonBlue = this.SolidPolygonBlue + diff;
                    }
                }

                // While a slider is being dragged, no undo entry is added for each step. Old
                // values are taken from the Last fields, so this call has to come before they are
                // overwritten below.
                if (!this.SliderChanging)
                {
                    // The channel tag "R" is stored in the history entry. Undo and redo later pass
                    // it back to BlackLevelRGBChange so the view knows which channel changed.
                    AddChangeColorHistory(FmpBlackLevelColorType.Solid, "R");
                }

                // The Last fields are brought up to the current values only after history is
                // recorded. They become the base for the next diff and the old values of the next
                // undo entry.
                this.LastSolidRed = this.SolidPolygonRed;
                // All three Last fields are refreshed, not only red, because linked propagation
                // may have changed green and blue as well.
                this.LastSolidGreen = this.SolidPolygonGreen;
                this.LastSolidBlue = this.SolidPolygonBlue;

                // 変更通知
                BlackLevelRGBChange("R");

                // Lowering the flag here re-enables the handler for the next change. An exception
                // before this line would leave every later edit ignored.
                _isPassiveFlg = false;
            }
            // 単色ペイントモードのG改正後で展開
            else if (e.PropertyName == "SolidPolygonGreen")
            {
                // Same sequence as the red branch, with green as the source channel.
                _isPassiveFlg = true;

                if (this.SolidPolygonGreen < 0)
                {
                    this.SolidPolygonGreen = 0;
                }
                else if (this.SolidPolygonGreen > 255)
                {
                    this.SolidPolygonGreen = 255;
                }

                // リンクの場合
                if (this.IsSolidLinked)
                {
                    // Example: green goes from 200 to 190 with red at 5 and blue at 120, so diff
                    // is -10, red clamps to 0 and blue becomes 110.
                    var diff = this.SolidPolygonGreen - this.LastSolidGreen;

                    if (this.LastSolidRed + diff < 0)
                    {
                        this.SolidPolygonRed = 0;
                    }
                    else if (this.LastSolidRed + diff > 255)
                    {
                        this.SolidPolygonRed = 255;
                    }
                    else
                    {
                        this.SolidPolygonRed = this.SolidPolygonRed + diff;
                    }

                    if (this.LastSolidBlue + diff < 0)
                    {
                        this.SolidPolygonBlue = 0;
                    }
                    else if (this.LastSolidBlue + diff > 255)
                    {
                        this.SolidPolygonBlue = 255;
                    }
                    else
                    {
                        this.SolidPolygonBlue = this.SolidPolygonBlue + diff;
                    }
                }

                if (!this.SliderChanging)
                {
                    // Recorded with the "G" tag, and only when no slider drag is in progress.
                    AddChangeColorHistory(FmpBlackLevelColorType.Solid, "G");
                }

                // The new values become the base for the next diff and the old colour of the next
                // undo entry.
                this.LastSolidRed = this.SolidPolygonRed;
                this.LastSolidGreen = this.SolidPolygonGreen;
                this.LastSolidBlue = this.SolidPolygonBlue;

                // 変更通知
                BlackLevelRGBChange("G");

                // Re-enables the handler once the green change is fully processed.
                _isPassiveFlg = false;
            }
            // 単色ペイントモードのB改正後で展開
            else if (e.PropertyName == "SolidPolygonBlue")
            {
                // Same sequence as the red branch, with blue as the source channel.
                _isPassiveFlg = true;

                if (this.SolidPolygonBlue < 0)
                {
                    this.SolidPolygonBlue = 0;
                }
                else if (this.SolidPolygonBlue > 255)
                {
                    this.SolidPolygonBlue = 255;
                }

                // リンクの場合
                if (this.IsSolidLinked)
                {
                    // Example: blue goes from 10 to 40 with red at 240, so diff is 30 and red
                    // clamps to 255 while green, if at 100, becomes 130.
                    var diff = this.SolidPolygonBlue - this.LastSolidBlue;

                    if (this.LastSolidRed + diff < 0)
                    {
                        this.SolidPolygonRed = 0;
                    }
                    else if (this.LastSolidRed + diff > 255)
                    {
                        this.SolidPolygonRed = 255;
                    }
                    else
                    {
                        this.SolidPolygonRed = this.SolidPolygonRed + diff;
                    }

                    if (this.LastSolidGreen + diff < 0)
                    {
                        this.SolidPolygonGreen = 0;
                    }
                    else if (this.LastSolidGreen + diff > 255)
                    {
                        this.SolidPolygonGreen = 255;
                    }
                    else
                    {
                        this.SolidPolygonGreen = this.SolidPolygonGreen + diff;
                    }
                }

                if (!this.SliderChanging)
                {
                    // Recorded with the "B" tag.
                    AddChangeColorHistory(FmpBlackLevelColorType.Solid, "B");
                }

                this.LastSolidRed = this.SolidPolygonRed;
                this.LastSolidGreen = this.SolidPolygonGreen;
                this.LastSolidBlue = this.SolidPolygonBlue;

                // 変更通知
                BlackLevelRGBChange("B");

                // Re-enables the handler once the blue change is fully processed.
                _isPassiveFlg = false;
            }
            // 明るさシフトモードのR改正後で展開
            else if (e.PropertyName == "BrightnessPolygonRed")
            {
                // Brightness shift follows the same sequence as solid paint, but with its own Last
                // fields, its own link flag and signed bounds.
                _isPassiveFlg = true;

                // Brightness shift is signed and allowed from -255 to 255, unlike solid paint,
                // which runs from 0 to 255.
                if (this.BrightnessPolygonRed < -255)
                {
                    this.BrightnessPolygonRed = -255;
                }
                else if (this.BrightnessPolygonRed > 255)
                {
                    this.BrightnessPolygonRed = 255;
                }

                // リンクの場合
                if (this.IsBrightnessLinked)
                {
                    // This is the same linked propagation as for solid paint, but with the signed
                    // bounds. Example: a diff of -20 applied to a Last value of -250 clamps to
                    // -255.
                    var diff = this.BrightnessPolygonRed - this.LastBrightnessRed;

                    // The bound test adds the diff to the last green value. For example, with a
                    // last green of 250 and a diff of 10, the result 260 clamps to 255.
                    if (this.LastBrightnessGreen + diff < -255)
                    {
                        this.BrightnessPolygonGreen = -255;
                    }
                    else if (this.LastBrightnessGreen + diff > 255)
                    {
                        this.BrightnessPolygonGreen = 255;
                    }
                    else
                    {
                        this.BrightnessPolygonGreen = this.BrightnessPolygonGreen + diff;
                    }

                    if (this.LastBrightnessBlue + diff < -255)
                    {
                        this.BrightnessPolygonBlue = -255;
                    }
                    else if (this.LastBrightnessBlue + diff > 255)
                    {
                        this.BrightnessPolygonBlue = 255;
                    }
                    else
                    {
                        this.BrightnessPolygonBlue = this.BrightnessPolygonBlue + diff;
                    }
                }

                // Brightness entries carry FmpBlackLevelColorType.Brightness, so undo restores the
                // brightness fields rather than the solid paint ones.
                if (!this.SliderChanging)
                {
                    AddChangeColorHistory(FmpBlackLevelColorType.Brightness, "R");
                }

                // These become the base for the next linked diff and the old colour of the next
                // brightness undo entry.
                this.LastBrightnessRed = this.BrightnessPolygonRed;
                this.LastBrightnessGreen = this.BrightnessPolygonGreen;
                this.LastBrightnessBlue = this.BrightnessPolygonBlue;

                // 変更通知
                BlackLevelRGBChange("R");

                // Re-enables the handler after the brightness red change.
                _isPassiveFlg = false;
            }
            // 明るさシフトモードのG改正後で展開
            else if (e.PropertyName == "BrightnessPolygonGreen")
            {
                // Same sequence as the brightness red branch, with green as the source channel.
                _isPassiveFlg = true;

                if (this.BrightnessPolygonGreen < -255)
                {
                    this.BrightnessPolygonGreen = -255;
                }
                else if (this.BrightnessPolygonGreen > 255)
                {
                    this.BrightnessPolygonGreen = 255;
                }

                // リンクの場合
                if (this.IsBrightnessLinked)
                {
                    // Example: green goes from 0 to -30 with red at -240, so red would be -270 and
                    // clamps to -255.
                    var diff = this.BrightnessPolygonGreen - this.LastBrightnessGreen;

                    if (this.LastBrightnessRed + diff < -255)
                    {
                        this.BrightnessPolygonRed = -255;
                    }
                    else if (this.LastBrightnessRed + diff > 255)
                    {
                        this.BrightnessPolygonRed = 255;
                    }
                    else
                    {
                        this.BrightnessPolygonRed = this.BrightnessPolygonRed + diff;
                    }

                    if (this.LastBrightnessBlue + diff < -255)
                    {
                        this.BrightnessPolygonBlue = -255;
                    }
                    else if (this.LastBrightnessBlue + diff > 255)
                    {
                        this.BrightnessPolygonBlue = 255;
                    }
                    else
                    {
                        this.BrightnessPolygonBlue = this.BrightnessPolygonBlue + diff;
                    }
                }

                if (!this.SliderChanging)
                {
                    // Recorded as a brightness change with the "G" tag.
                    AddChangeColorHistory(FmpBlackLevelColorType.Brightness, "G");
                }

                this.LastBrightnessRed = this.BrightnessPolygonRed;
                this.LastBrightnessGreen = this.BrightnessPolygonGreen;
                this.LastBrightnessBlue = this.BrightnessPolygonBlue;

                // 変更通知
                BlackLevelRGBChange("G");

                // Re-enables the handler after the brightness green change.
                _isPassiveFlg = false;
            }
            // 明るさシフトモードのB改正後で展開
            else if (e.PropertyName == "BrightnessPolygonBlue")
            {
                // Same sequence as the brightness red branch, with blue as the source channel.
                _isPassiveFlg = true;

                if (this.BrightnessPolygonBlue < -255)
                {
                    this.BrightnessPolygonBlue = -255;
                }
                else if (this.BrightnessPolygonBlue > 255)
                {
                    this.BrightnessPolygonBlue = 255;
                }

                // リンクの場合
                if (this.IsBrightnessLinked)
                {
                    // Example: blue goes from 50 to 100 with red at 0 and green at 210, so red
                    // becomes 50 and green clamps to 255.
                    var diff = this.BrightnessPolygonBlue - this.LastBrightnessBlue;

                    if (this.LastBrightnessRed + diff < -255)
                    {
                        this.BrightnessPolygonRed = -255;
                    }
                    else if (this.LastBrightnessRed + diff > 255)
                    {
                        this.BrightnessPolygonRed = 255;
                    }
                    else
                    {
                        this.BrightnessPolygonRed = this.BrightnessPolygonRed + diff;
                    }

                    if (this.LastBrightnessGreen + diff < -255)
                    {
                        this.BrightnessPolygonGreen = -255;
                    }
                    else if (this.LastBrightnessGreen + diff > 255)
                    {
                        this.BrightnessPolygonGreen = 255;
                    }
                    else
                    {
                        this.BrightnessPolygonGreen = this.BrightnessPolygonGreen + diff;
                    }
                }

                if (!this.SliderChanging)
                {
                    // Recorded as a brightness change with the "B" tag.
                    AddChangeColorHistory(FmpBlackLevelColorType.Brightness, "B");
                }

                this.LastBrightnessRed = this.BrightnessPolygonRed;
                this.LastBrightnessGreen = this.BrightnessPolygonGreen;
                this.LastBrightnessBlue = this.BrightnessPolygonBlue;

                // Listeners on BlackLevelSelectedUpdate receive "B" after the brightness values
                // are settled.
                BlackLevelRGBChange("B");

                // Re-enables the handler after the brightness blue change.
                _isPassiveFlg = false;
            }
            // マーカーの表示
            else if (e.PropertyName == "IsShowMarkers")
            {
                // Raised so that nothing written during the marker handling re-enters the handler.
                _isPassiveFlg = true;
                // Markers are cleared whenever either adjustment or marker display is off.
                // Otherwise the target guid is queued, and the queue is drained somewhere else.
                if (!IsAllEnable || !IsShowMarkers)
                {
                    // Clearing goes straight to the controller for this output, with no queueing.
                    _controller.SetMarker(OutputIndex, false);
                }
                else
                {

                    // Enabling does not send the marker here; it only queues the selected polygon
                    // guid.
                    AddSendMarkerMessage(this.SelectedGuid);
                }

                // The marker flag is stored in the settings whichever path ran, so UpdateShowData
                // restores it on the next load.
                this.BlAdjustData.BlSetting.Marker = this.IsShowMarkers;
                _isPassiveFlg = false;
            }
            // Enable
            else if (e.PropertyName == "IsAllEnable")
            {
                // Raised so that writes made while sending the edge blending command are ignored.
                _isPassiveFlg = true;

                // Markers are turned off before the edge blending mode command is sent. valueIdx
                // is 1 for enabled and 0 for disabled.
                if (!IsAllEnable || !IsShowMarkers)
                {
                    _controller.SetMarker(this.OutputIndex, false);
                }
                // The value set carries the on or off state of the edge blending mode to the
                // projector.
                IIAPjCmdValueSet valueSet = new IIAPjCmdValueSet();

                valueSet.valueIdx = IsAllEnable ? 1 : 0;
                if (valueSet.valueIdx == 0)
                {
                    _controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", this.OutputIndex, valueSet);
                }
                else if (valueSet.valueIdx == 1)
                {
                    _controller.SetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", this.OutputIndex, valueSet);
                }

                // Stored as 1 or 0, the same encoding UpdateShowData tests when it restores
                // IsAllEnable from the settings.
                this.BlAdjustData.BlSetting.Enable = IsAllEnable ? 1 : 0;

                _isPassiveFlg = false;
            }

            //　LineWidth
            else if (e.PropertyName == "LineWidth")
            {
                // Line widths outside 1 to 10 are not saved to the settings, but the property
                // itself keeps the value.
                if (this.LineWidth < 1 || this.LineWidth > 10)
                {
                    return;
                }

                // The stored width is restored into LineWidth by UpdateShowData, and
                // UpdateProjectingMarkersVss uses the property as the marker line width.
                this.BlAdjustData.BlSetting.LineWidth = this.LineWidth;
            }
            // SliderBrightness
            else if (e.PropertyName == "SliderBrightness")
            {
                // Raised so that the clamping writes below do not re-enter this branch.
                _isPassiveFlg = true;

                // The view brightness is clamped to 0 to 255. GetViewBrightnessColor uses 255
                // minus this value as a divisor.
                if (this.SliderBrightness < 0)
                {
                    this.SliderBrightness = 0;
                }
                else if (this.SliderBrightness > 255)
                {
                    this.SliderBrightness = 255;
                }
                // An empty tag is sent, unlike the colour branches, which send "R", "G" or "B".
                BlackLevelRGBChange("");

                // Stored so that UpdateShowData can restore the slider position on the next load.
                this.BlAdjustData.BlSetting.ViewBrightness = this.SliderBrightness;

                _isPassiveFlg = false;
            }
            // BorderWidth
            else if (e.PropertyName == "BorderWidth")
            {
                // Raised so that the clamping writes below do not re-enter this branch.
                _isPassiveFlg = true;

                // The border width is kept within -32 to 32.
                if (this.BorderWidth < -32)
                {
                    // Example: -40 becomes -32. The border width is only clamped here and is not
                    // written to the settings.
                    this.BorderWidth = -32;
                }
                else if (this.BorderWidth > 32)
                {
                    this.BorderWidth = 32;
                }
                _isPassiveFlg = false;
            }
            else if (e.PropertyName == "ModeIdx")
            {
                // The selected mode index is remembered so that NeedUpdateLangText can restore it
                // after the mode list is rebuilt.
                _preSelIdx = this.ModeIdx;
            }
        }
        /// <summary>
        /// This records an undo entry with the previous colour, taken from the Last fields, and the
        /// new colour, taken from the current properties. It must be called before the Last fields
        /// are updated.
        /// </summary>
        private void AddChangeColorHistory(FmpBlackLevelColorType colorType, string rgb)
        {
            // One entry holds both the old and the new colour, so undo and redo use the same
            // object.
            var history = new UndoFmpBlackLevelChangeColorsHistory();
            // OnUndoCallback drops any entry whose owner is not this instance, so every entry
            // created here is tagged with it.
            history.OwnerUIParts = this;
            history.ColorType = colorType;
            history.RGB = rgb;

            // Any colour type other than Solid is read from the brightness fields.
            if (colorType == FmpBlackLevelColorType.Solid)
            {
                history.OldRed = LastSolidRed;
                history.OldGreen = LastSolidGreen;
                history.OldBlue = LastSolidBlue;

                history.NewRed = SolidPolygonRed;
                history.NewGreen = SolidPolygonGreen;
                history.NewBlue = SolidPolygonBlue;
            }
            else
            {
                history.OldRed = LastBrightnessRed;
                history.OldGreen = LastBrightnessGreen;
                history.OldBlue = LastBrightnessBlue;


                history.NewRed = BrightnessPolygonRed;
                history.NewGreen = BrightnessPolygonGreen;
                history.NewBlue = BrightnessPolygonBlue;
            }

            // UndoUtils holds the entry. Undo and redo come back through OnUndoCallback with the
            // entry's DataType set.
            UndoUtils.Add(history);
        }
        /// <summary>
        /// Undo処理のコールバック
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // 自身のUiPartsと異なる場合は無視
            if (message.OwnerUIParts != this)
                return 0;

            // Property-value entries are used only for IsAllEnable, which this class undoes
            // through its property.
            if (message is UndoPropertyValueList)
            {
                var history = message as UndoPropertyValueList;
                try
                {
                    if (history == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                    return 0;
                }

                // Entries for other property names are passed over. Writing IsAllEnable runs its
                // handler, unless a guard is up, which sends the edge blending command and updates
                // the settings.
                foreach (var value in history.PropertyValues)
                {
                    // Enable
                    if (value.PropertyName == "IsAllEnable")
                    {
                        if (history.DataType == HistoryType.Undo)
                        {
                            // Undo restores the old value, and any other DataType is treated as
                            // redo and applies the new value.
                            IsAllEnable = value.OldValue.BoolValue;
                        }
                        else
                        {
                            IsAllEnable = value.NewValue.BoolValue;
                        }
                    }
                }
            }
            else if (message is UndoFmpBlackLevelChangeColorsHistory)
            {
                // Colour entries restore all three channels at once, because linked edits can
                // change more than one channel in a single step.
                var history = message as UndoFmpBlackLevelChangeColorsHistory;
                try
                {
                    if (history == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex, null);
                    return 0;
                }

                // リセット判定
                if (!history.IsReset)
                {
                    // Undo restores the old colour, and any other DataType is treated as redo and
                    // applies the new colour.
                    if (history.DataType == HistoryType.Undo)
                    {
                        // The passive flag stops these writes from adding history or running
                        // linked propagation. The Last fields are set as well, so the next linked
                        // diff starts from the restored colour.
                        this.IsPassiveFlg = true;

                        if (history.ColorType == FmpBlackLevelColorType.Solid)
                        {
                            // With the passive flag up, these writes do no clamping, no linked
                            // propagation and no history recording.
                            SolidPolygonRed = history.OldRed;
                            SolidPolygonGreen = history.OldGreen;
                            SolidPolygonBlue = history.OldBlue;

                            LastSolidRed = history.OldRed;
                            LastSolidGreen = history.OldGreen;
                            LastSolidBlue = history.OldBlue;

                        }
                        else
                        {
                            BrightnessPolygonRed = history.OldRed;
                            BrightnessPolygonGreen = history.OldGreen;
                            BrightnessPolygonBlue = history.OldBlue;

                            LastBrightnessRed = history.OldRed;
                            LastBrightnessGreen = history.OldGreen;
                            LastBrightnessBlue = history.OldBlue;
                        }
                        // The flag is lowered before the notification so that later user edits are
                        // handled again.
                        this.IsPassiveFlg = false;

                        // The stored channel tag is sent, so listeners react as they did to the
                        // original edit.
                        BlackLevelRGBChange(history.RGB);
                    }
                    else
                    {
                        // Redo mirrors the undo path using the new colour.
                        this.IsPassiveFlg = true;

                        if (history.ColorType == FmpBlackLevelColorType.Solid)
                        {
                            // The new values are written directly, with the passive flag silencing
                            // the handler.
                            SolidPolygonRed = history.NewRed;
                            SolidPolygonGreen = history.NewGreen;
                            SolidPolygonBlue = history.NewBlue;

                            LastSolidRed = history.NewRed;
                            LastSolidGreen = history.NewGreen;
                            LastSolidBlue = history.NewBlue;

                        }
                        else
                        {
                            BrightnessPolygonRed = history.NewRed;
                            BrightnessPolygonGreen = history.NewGreen;
                            BrightnessPolygonBlue = history.NewBlue;

                            LastBrightnessRed = history.NewRed;
                            LastBrightnessGreen = history.NewGreen;
                            LastBrightnessBlue = history.NewBlue;
                        }
                        // The flag is lowered before the notification so that later user edits are
                        // handled again.
                        this.IsPassiveFlg = false;

                        // The stored channel tag is sent, so listeners react as they did to the
                        // original edit.
                        BlackLevelRGBChange(history.RGB);
                    }
                }
            }

            // 1 is returned for any message owned by this instance, including reset entries and
            // types not handled above. 0 is returned only when the owner differs or the cast gives
            // null.
            return 1;
        }

        /// <summary>
        /// Reads the edge blending mode from the projector and mirrors it into IsAllEnable and the
        /// settings.
        /// </summary>
        public bool OnLoad()
        {
            // Nothing here sets this to false, so callers get true whether or not the query
            // worked.
            bool bResult = true;

            try
            {
                // edge blendingの表示／非表示
                IIAPjCmdValueSet? edgeBlending = _controller.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING-MODE", OutputIndex);
                if (edgeBlending != null)
                {
                    // A valueIdx of 0 from the projector means disabled, and any other value means
                    // enabled. If the call returns null, the current IsAllEnable is kept.
                    // Exceptions are swallowed and true is still returned.
                    IsAllEnable = (edgeBlending.Value.valueIdx == 0) ? false : true;
                }
                // The settings are updated even when the query returned null, using the
                // IsAllEnable value already held.
                this.BlAdjustData.BlSetting.Enable = IsAllEnable ? 1 : 0;

            }
            catch (Exception)
            {
            }

            return bResult;
        }

        /// <summary>
        /// 言語テキスト更新
        /// </summary>
        public override void NeedUpdateLangText()
        {
            // The base update runs first, then the mode list is rebuilt with texts fetched again
            // from LanguageUtils.
            base.NeedUpdateLangText();

            // The passive flag keeps the ModeIdx write from overwriting _preSelIdx while the list
            // is rebuilt. The earlier selection is then put back.
            _isPassiveFlg = true;
            // _modeType chooses which list to rebuild, so the number of entries stays the same as
            // before.
            if (_modeType == 0)
            {
                CustomModelList();
            }
            else if (_modeType == 1)
            {
                EdgeBlendModeList();
            }
            // The saved index is written back after the list is replaced. With the passive flag
            // up, this write does not change _preSelIdx.
            this.ModeIdx = _preSelIdx;
            _isPassiveFlg = false;
        }

        /// <summary>
        /// データ更新処理
        /// </summary>
        /// <param name="strObjId"></param>
        public override void UpdateShowData(string strObjId)
        {
            // The controller and the output index are both resolved from the same object id, and
            // they stay set even if the lookup below fails.
            _controller = GetFmpControllerByOutput(strObjId);
            OutputIndex = GetFmpOutputIndex(strObjId);

            // If the id is missing or is not an FmpOutput, the method returns here and the
            // previous BlAdjustData stays as it was.
            fmpOutputObject = MasterDataManager.Default.GetObject(strObjId) as Model.FmpOutput;
            if (fmpOutputObject == null)
                return;

            // The resolution is taken before any branching, so it is current whichever branch runs
            // next.
            _resolutionInfo = fmpOutputObject.FmpInfo.ResolutionInfo;

            // With no stored adjustment info, the current BlAdjustData becomes the first entry.
            // The stored object and the view model then share that instance.
            if (fmpOutputObject.FmpAdjustInfoList.Count == 0)
            {

                BlackLevelAdjustData tempData = this.BlAdjustData;
                // ブラックレベルモードのみ
                tempData.AdjustDataType = AdjustDataTypes.BlackLevelData;
                // A new adjustment information entry is created with its black level history
                // marked as black-level data and holding the current data as its first item.
                FmpAdjustInformation adjustInfo = new FmpAdjustInformation();
                adjustInfo.BlHistory.CurrentAdjustDataType = AdjustDataTypes.BlackLevelData;
                adjustInfo.BlHistory.AdjustDataList.Add(tempData);
                fmpOutputObject.FmpAdjustInfoList.Add(adjustInfo);

            }
            else
            {
                // Only the first adjustment information entry and its first history item are used
                // when loading.
                if (fmpOutputObject.FmpAdjustInfoList[0].BlHistory.AdjustDataList.Count != 0)
                {
                    // _outputChanged makes OnPropertyChanged ignore these loads, so restoring
                    // stored settings sends no commands and records no history.
                    _outputChanged = true;
                    // The cast assumes the first stored item is a BlackLevelAdjustData.
                    this.BlAdjustData = (BlackLevelAdjustData)fmpOutputObject.FmpAdjustInfoList[0].BlHistory.AdjustDataList[0];
                    // Enable is stored as 1 for on, and any other value loads as off.
                    IsAllEnable = this.BlAdjustData.BlSetting.Enable == 1 ? true : false;
                    LineWidth = BlAdjustData.BlSetting.LineWidth;
                    IsShowMarkers = BlAdjustData.BlSetting.Marker;
                    // These loads run under _outputChanged, so the clamps and commands in
                    // OnPropertyChanged do not run for the restored values.
                    SliderBrightness = BlAdjustData.BlSetting.ViewBrightness;

                    // Lowered once the stored settings have been copied, so later user edits are
                    // handled normally.
                    _outputChanged = false;

                    // When black level data was loaded and there is no edge blending data, the
                    // method also returns here, before the marker command at the end.
                    if (fmpOutputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count == 0)
                        return;
                }
                else
                {

                    // With an empty black level history, the current data is appended as its first
                    // item.
                    BlackLevelAdjustData tempData = this.BlAdjustData;
                    // ブラックレベルモードのみ
                    tempData.AdjustDataType = AdjustDataTypes.BlackLevelData;
                    fmpOutputObject.FmpAdjustInfoList[0].BlHistory.CurrentAdjustDataType = AdjustDataTypes.BlackLevelData;

                    fmpOutputObject.FmpAdjustInfoList[0].BlHistory.AdjustDataList.Add(tempData);
                }
                // Reached after either the append above or a load of black level data that also
                // has edge blending data.
                if (fmpOutputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList.Count != 0)
                {
                    _outputChanged = true;
                    // The cast assumes the first stored edge blending item is an
                    // EdgeBlendingAdjustData.
                    this.EbAdjustData = (EdgeBlendingAdjustData)fmpOutputObject.FmpAdjustInfoList[0].EbHistory.AdjustDataList[0];
                    _outputChanged = false;
                    return;
                }
            }
            // The marker is turned off only when no stored edge blending data was loaded. Both
            // paths that load it return before reaching this line.
            _controller.SetMarker(OutputIndex, false);
        }

        /// <summary>
        /// CanvasをBitmapに変換し、ブラックレベル画像を出力
        /// </summary>
        public void CreateUploadBlackLevelImageData(Canvas m_Canvas, double flipX, double flipY)
        {
            // The canvas is rendered into a 24bpp buffer, then exported with the flip and the
            // output resolution. The bits stay locked until the export has read them.
            var bitmap = this.CanvasToBitmap(m_Canvas, true);

            // CanvasToBitmap returns null when its delegate did not produce a bitmap, and then
            // nothing is exported.
            if (bitmap is not null)
            {
                // Asking for Format24bppRgb makes GDI+ provide the pixels converted to three bytes
                // per pixel, whatever format the decoded bitmap uses.
                var data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                int width = data.Width;
                int height = data.Height;
                // Rows are padded to a multiple of four bytes, so the stride can exceed width
                // times 3. For example, a width of 1001 gives 3003 bytes of pixels and a stride of
                // 3004.
                int stride = data.Stride;

                OpencvUtilController opencvUtil = new OpencvUtilController();
                // The file name is fixed, so each export writes to the same path in the FMP
                // workspace.
                string brightnesspath = ProjectManager.GetInstance().GetFmpSpace(this.fmpOutputObject) + "manual_BlackLevel.png";
                // The canvas size and the output resolution are passed separately, along with the
                // flip factors.
                opencvUtil.ExportBlackLevelPng(data.Scan0, width, height, stride, flipX, flipY, _resolutionInfo.Width, _resolutionInfo.Height, brightnesspath);

                // Unlocking after the export call is what keeps the Scan0 pointer valid while the
                // export reads from it.
                bitmap.UnlockBits(data);
            }
        }

        /// <summary>
        /// 指定座標のRGB値を取得
        /// </summary>
        /// <param name="m_Canvas">キャンパス</param>
        /// <param name="m_X">X座標</param>
        /// <param name="m_Y">Y座標</param>
        public void UploadCoordinatesRgb(Canvas m_Canvas, double m_X, double m_Y)
        {
            // The cast truncates toward zero, so 12.9 samples pixel 12.
            int x = (int)m_X;
            int y = (int)m_Y;

            // Coordinates outside the canvas are ignored. The values are truncated toward zero, so
            // -0.5 becomes 0 and passes this test.
            if (x < 0 || y < 0 || x >= m_Canvas.Width || y >= m_Canvas.Height)
            {
                return;
            }

            // The whole canvas is rendered again for every sample, which includes the polygon
            // geometry write-back done in CanvasToBitmap.
            var bitmap = this.CanvasToBitmap(m_Canvas, false);
            if (bitmap != null)
            {
                // GetPixel reads the rendered result, so the value reflects the polygons and
                // images stacked at that point.
                var color = bitmap.GetPixel(x, y);
                // Only the red, green and blue components are kept; alpha is dropped.
                this.RedValue = color.R;
                this.GreenValue = color.G;
                this.BlueValue = color.B;
            }
        }

        /// <summary>
        /// BlackLevelをアップロードする
        /// </summary>
        /// <param name="imageData"></param>
        public void UploadBlackLevel(byte[] imageData)
        {
            // The upload content holds a single entry typed as a black level PNG.
            IIAFmpCgiContent cgiContent = new IIAFmpCgiContent();
            IIAFmpCgiData cgiData = new IIAFmpCgiData();
            cgiData.DataType = FmpCgiDataTypes.BlackLevelPng;
            // The bytes are sent as given, with no check that they hold a PNG.
            cgiData.Data = imageData;
            cgiContent.FmpCgiDataList.Add(cgiData);

            // The content is sent to the output resolved by UpdateShowData.
            _controller.UploadData(OutputIndex, cgiContent);
        }

        /// <summary>
        /// キャンパスでBitmapに変換
        /// </summary>
        /// <returns>Canvasから変換した画像</returns>
        private System.Drawing.Bitmap CanvasToBitmap(Canvas canvas, bool isForUpload = true)
        {
            // Stays null if the delegate produces no bitmap.
            System.Drawing.Bitmap brightnessPngFile = null;
            // The canvas is rebuilt and rendered on the UI thread, because the WPF elements belong
            // to it. The result is handed back through a captured variable.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The off-screen copy keeps the canvas size and background and has no layout
                // transform, so it renders at the canvas's own size.
                var tmpCanvas = new Canvas();
                tmpCanvas.Width = canvas.Width;
                tmpCanvas.Height = canvas.Height;
                tmpCanvas.Background = canvas.Background;
                tmpCanvas.LayoutTransform = null;

                // Width and Height need to be real numbers here, because the render target size is
                // derived from them.
                Size size = new Size(canvas.Width, canvas.Height);
                tmpCanvas.Measure(size);

                // 描画したポリゴンの数だけ処理
                foreach (var item in canvas.Children)
                {
                    // [3497]　黒色レベルCGI出力に線の太さ・色が反映されない
                    if (item is CubicBezierPolygon)
                    {
                        // Only the Bezier polygons write their geometry back, so rendering also
                        // saves the current shape of each polygon.
                        CubicBezierPolygon polygon = item as CubicBezierPolygon;
                        if (polygon != null)
                        {
                            // Position and z-order are copied so that the copy stacks the same way
                            // as the original.
                            var left = Canvas.GetLeft(polygon);
                            var top = Canvas.GetTop(polygon);
                            var zindex = Panel.GetZIndex(polygon);

                            CubicBezierPolygon newPolygon = new CubicBezierPolygon();
                            newPolygon.PointCollection = polygon.PointCollection;
                            newPolygon.ContrlPointCollection = polygon.ContrlPointCollection;
                            newPolygon.Fill = polygon.Fill;
                            newPolygon.Stroke = polygon.Stroke;
                            newPolygon.Visibility = polygon.Visibility;
                            //FMPの画像を保存する場合、枠線を保存しない
                            newPolygon.StrokeThickness = 0;
                            //新規的Polygon　点座標情報をブラックレベルの調整情報に反映する


                            foreach (var blackLevel in BlAdjustData.PolygonDataList)
                            {
                                // A polygon is matched to its data entry by comparing the entry
                                // Guid with the polygon Tag read as a string.
                                if (blackLevel != null && blackLevel.Guid == (string)polygon.Tag)
                                {
                                    // Existing points are cleared before the new ones are copied,
                                    // so the entry reflects only the current shape.
                                    if (blackLevel.PointCollection.Count > 0)
                                    {
                                        blackLevel.PointCollection.Clear();
                                    }

                                    foreach (var point in polygon.PointCollection)
                                    {
                                        var iiaPoint = new LorviZa.Model.IIAPoint();
                                        iiaPoint.X = point.X;
                                        iiaPoint.Y = point.Y;
                                        blackLevel.PointCollection.Add(iiaPoint);
                                    }
                                    //元点座標情報
                                    blackLevel.PointCollectionOri.Clear();
                                    // The original point collections are copied as well, so both
                                    // the current and the original shapes are saved.
                                    foreach (var point in polygon.PointCollectionOri)
                                    {
                                        var iiaPoint = new LorviZa.Model.IIAPoint();
                                        iiaPoint.X = point.X;
                                        iiaPoint.Y = point.Y;
                                        blackLevel.PointCollectionOri.Add(iiaPoint);
                                    }

                                    if (blackLevel.ContrlPointCollection.Count > 0)
                                    {
                                        blackLevel.ContrlPointCollection.Clear();
                                    }

                                    // The control points are copied the same way as the anchor
                                    // points, one IIAPoint for each point.
                                    foreach (var controlPoint in polygon.ContrlPointCollection)
                                    {
                                        var iiaControlPoint = new LorviZa.Model.IIAPoint();
                                        iiaControlPoint.X = controlPoint.X;
                                        iiaControlPoint.Y = controlPoint.Y;
                                        blackLevel.ContrlPointCollection.Add(iiaControlPoint);
                                    }
                                    //元制御点座標情報
                                    blackLevel.ContrlPointCollectionOri.Clear();
                                    foreach (var controlPoint in polygon.ContrlPointCollectionOri)
                                    {
                                        var iiaControlPoint = new LorviZa.Model.IIAPoint();
                                        iiaControlPoint.X = controlPoint.X;
                                        iiaControlPoint.Y = controlPoint.Y;
                                        blackLevel.ContrlPointCollectionOri.Add(iiaControlPoint);
                                    }

                                    // The stored point coordinates are relative to this position
                                    // on the canvas.
                                    blackLevel.Left = left;
                                    blackLevel.Top = top;
                                    // The search stops at the first matching entry, so a
                                    // duplicated Guid updates only the first one.
                                    break;
                                }
                            }

                            newPolygon.Refresh(false);

                            // The copy is added before it is positioned, and the attached
                            // properties are set on the copy.
                            tmpCanvas.Children.Add(newPolygon);

                            Canvas.SetLeft(newPolygon, left);
                            Canvas.SetTop(newPolygon, top);
                            Panel.SetZIndex(newPolygon, zindex);
                        }
                    }
                    // 調整する前のイメージ
                    else if (item is System.Windows.Controls.Image)
                    {
                        // The image copy shares its Source with the original and uses Stretch.Fill
                        // so it fills its set width and height.
                        var image = (System.Windows.Controls.Image)item;
                        var left = Canvas.GetLeft(image);
                        var top = Canvas.GetTop(image);
                        var zindex = Panel.GetZIndex(image);

                        System.Windows.Controls.Image tImage = new System.Windows.Controls.Image();
                        tImage.Width = image.Width;
                        tImage.Height = image.Height;
                        tImage.Source = image.Source;
                        tImage.Stretch = Stretch.Fill;
                        tImage.Visibility = image.Visibility;

                        tmpCanvas.Children.Add(tImage);

                        Canvas.SetLeft(tImage, left);
                        Canvas.SetTop(tImage, top);
                        Panel.SetZIndex(tImage, zindex);
                    }
                    // マーカーの格子線
                    else if (item is Polygon)
                    {
                        // Plain polygons are copied with the fixed border brush as their stroke;
                        // their stroke thickness is left at its default here.
                        var polygon = item as Polygon;
                        if (polygon != null)
                        {
                            var left = Canvas.GetLeft(polygon);
                            var top = Canvas.GetTop(polygon);
                            var zindex = Panel.GetZIndex(polygon);

                            var newPolygon = new Polygon();
                            newPolygon.Points = polygon.Points;
                            newPolygon.Fill = polygon.Fill;
                            newPolygon.Stroke = m_BorderColorBrush;
                            newPolygon.Visibility = polygon.Visibility;

                            tmpCanvas.Children.Add(newPolygon);
                            Canvas.SetLeft(newPolygon, left);
                            Canvas.SetTop(newPolygon, top);
                            Panel.SetZIndex(newPolygon, zindex);
                        }
                        else
                        {
                            try
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("polygon is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex, null);
                            }
                        }
                    }
                }

                // Arrange has to run after the children are added, or the render would use a
                // layout without them.
                Rect rel = new Rect(size);
                // Arrange with the canvas size completes layout for the copy and its children
                // before the render.
                tmpCanvas.Arrange(rel);

                // At 96 DPI one device-independent unit is one pixel, and the size is truncated,
                // so a width of 1920.6 gives 1920 pixels.
                var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap((int)size.Width, (int)size.Height,
                   96, 96,
                   PixelFormats.Pbgra32);

                bitmap.Render(tmpCanvas);

                // The WPF render is encoded as BMP into memory and decoded by System.Drawing,
                // which carries the pixels from WPF over to GDI+.
                var enc = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));

                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                enc.Save(stream);

                // The GDI+ bitmap is built from the stream, and the stream stays open while the
                // bitmap exists.
                brightnessPngFile = new System.Drawing.Bitmap(stream);
            });
            // Dispatcher.Invoke waits for the delegate to finish, so the variable has been set by
            // the time it is returned.
            return brightnessPngFile;
        }
        /// <summary>
        /// VSSの格子データ
        /// </summary>
        /// <param name="panel">パネル</param>
        /// <param name="guid">対象ポリゴンのGuid</param>
        /// <param name="zIdx">ZIndex</param>
        /// <returns>VSSの格子データ</returns>
        public System.Drawing.Bitmap OpacityCanvasToBitmap(FmpBlackLevelPanel panel, string guid, int zIdx)
        {
            // This method reads the canvas directly, without Dispatcher.Invoke, so it needs to be
            // called on the thread that owns the panel's canvas.
            System.Windows.Controls.Canvas canvas = panel._canvas;
            var tmpCanvas = new Canvas();
            // A 1000 px margin is added on every side. This lets the crop rectangle extend past
            // the canvas edges without going outside the render. Every crop offset adds 1000 for
            // this reason.
            tmpCanvas.Width = canvas.Width + 2000;
            tmpCanvas.Height = canvas.Height + 2000;
            // The margin area renders black, so any crop that reaches past the canvas edges is
            // filled with black.
            tmpCanvas.Background = Brushes.Black;


            Size size = new Size(tmpCanvas.Width, tmpCanvas.Height);
            tmpCanvas.Measure(size);

            // The inner canvas holds the copies at their original coordinates, and the outer
            // canvas places it 1000 px in on each side.
            var inTmpCanvas = new Canvas();
            inTmpCanvas.Width = canvas.Width;
            inTmpCanvas.Height = canvas.Height;
            inTmpCanvas.Background = canvas.Background;
            inTmpCanvas.LayoutTransform = null;

            // insize is the canvas plus 800 in each direction. It is the measure and arrange size
            // of the inner canvas and the upper limit of the crop size.
            Size insize = new Size(canvas.Width + 800, canvas.Height + 800);
            inTmpCanvas.Measure(insize);
            tmpCanvas.Children.Add(inTmpCanvas);
            Canvas.SetLeft(inTmpCanvas, 1000);
            Canvas.SetTop(inTmpCanvas, 1000);
            // polygon records the target polygon, and image records the last image copy added.
            CubicBezierPolygon polygon = null;

            Image image = null;

            // 描画したポリゴンの数だけ処理
            foreach (var item in canvas.Children)
            {
                // [3497]　黒色レベルCGI出力に線の太さ・色が反映されない
                if (item is CubicBezierPolygon)
                {
                    CubicBezierPolygon cpolygon = item as CubicBezierPolygon;
                    if (cpolygon != null)
                    {
                        var left = Canvas.GetLeft(cpolygon);
                        var top = Canvas.GetTop(cpolygon);
                        var zindex = Panel.GetZIndex(cpolygon);

                        CubicBezierPolygon newPolygon = new CubicBezierPolygon();
                        newPolygon.PointCollection = cpolygon.PointCollection;
                        newPolygon.ContrlPointCollection = cpolygon.ContrlPointCollection;
                        newPolygon.Fill = cpolygon.Fill;
                        newPolygon.Stroke = cpolygon.Stroke;
                        newPolygon.Visibility = cpolygon.Visibility;
                        //FMPの画像を保存する場合、枠線を保存しない
                        newPolygon.StrokeThickness = 0;
                        // The target polygon is made invisible and so are polygons above zIdx.
                        // This leaves only what lies beneath the target in the cropped image.
                        if (cpolygon.Tag != null && cpolygon.Tag.ToString() == guid)
                        {
                            // If several polygons carry the same guid, the last one in the child
                            // order becomes the crop target.
                            polygon = cpolygon;
                            newPolygon.Opacity = 0;
                        }
                        else if (zindex > zIdx)
                        {
                            // A polygon at exactly zIdx stays visible; only polygons strictly
                            // above it are hidden.
                            newPolygon.Opacity = 0;
                        }
                        newPolygon.Refresh(false);

                        inTmpCanvas.Children.Add(newPolygon);

                        Canvas.SetLeft(newPolygon, left);
                        Canvas.SetTop(newPolygon, top);
                        Panel.SetZIndex(newPolygon, zindex);
                    }
                }
                else if (item is Image)
                {
                    var srcImage = (Image)item;
                    var left = Canvas.GetLeft(srcImage);
                    var top = Canvas.GetTop(srcImage);
                    var zindex = Panel.GetZIndex(srcImage);

                    // Each Image child replaces the previous one, so the last image in the child
                    // order is the one used for the crop when no target polygon is found.
                    image = new Image();
                    image.Width = srcImage.Width;
                    image.Height = srcImage.Height;
                    image.Source = srcImage.Source;
                    image.Stretch = Stretch.Fill;
                    image.Visibility = srcImage.Visibility;

                    inTmpCanvas.Children.Add(image);

                    Canvas.SetLeft(image, left);
                    Canvas.SetTop(image, top);
                    Panel.SetZIndex(image, zindex);
                }
                else if (item is Polygon)
                {
                    var cpolygon = item as Polygon;
                    if (cpolygon != null)
                    {
                        var left = Canvas.GetLeft(cpolygon);
                        var top = Canvas.GetTop(cpolygon);
                        var zindex = Panel.GetZIndex(cpolygon);

                        var newPolygon = new Polygon();
                        newPolygon.Points = cpolygon.Points;
                        newPolygon.Fill = cpolygon.Fill;
                        newPolygon.Stroke = m_BorderColorBrush;
                        // Unlike CanvasToBitmap, the grid polygons here are drawn with the fixed
                        // 2-unit border thickness.
                        newPolygon.StrokeThickness = m_borderThickness;

                        if (cpolygon.Tag == guid)
                        {
                            newPolygon.Opacity = 0;
                        }

                        // Visibility is copied after the opacity is set; a hidden original stays
                        // hidden in the copy.
                        newPolygon.Visibility = cpolygon.Visibility;

                        inTmpCanvas.Children.Add(newPolygon);
                        Canvas.SetLeft(newPolygon, left);
                        Canvas.SetTop(newPolygon, top);
                        Panel.SetZIndex(newPolygon, zindex);
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("polygon is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
            }
            // These defaults give a 10 by 10 crop at the origin when neither a target polygon nor
            // an image is found.
            int boundrectheightmax = 10;
            int boundrectwidthmax = 10;
            int boundrectheightmin = 0;
            int boundrectwithmin = 0;
            if (polygon != null)
            {
                (var minx, var miny, var outPoint, var rectList) = polygon.GetboundRectWidthHeight();

                // The crop size comes from GetboundRectWidthHeight, capped by insize, which is the
                // canvas plus 800. The offset is the polygon position plus outPoint.
                boundrectheightmax = (int)miny > (int)insize.Height ? (int)insize.Height : (int)miny;
                boundrectwidthmax = (int)minx > (int)insize.Width ? (int)insize.Width : (int)minx;
                // Example: a polygon at Left 50 with outPoint.X of -20 gives a crop x of 30, which
                // becomes 1030 in the padded render.
                boundrectwithmin = (int)(Canvas.GetLeft(polygon) + outPoint.X);
                boundrectheightmin = (int)(Canvas.GetTop(polygon) + outPoint.Y);
            }
            else if (image != null)
            {
                // Without a target polygon, the image copy is redrawn from the panel's base bitmap
                // and the crop covers the image's own rectangle.
                image.Source = panel.GetBaseBitMap();
                boundrectwidthmax = (int)image.Width;
                boundrectheightmax = (int)image.Height;
                boundrectwithmin = (int)Canvas.GetLeft(image);
                boundrectheightmin = (int)Canvas.GetTop(image);
            }


            Rect rel = new Rect(size);
            Rect arrangeRect = new Rect(insize);
            // The inner canvas is arranged before the outer one; both have to be arranged before
            // the render.
            inTmpCanvas.Arrange(arrangeRect);
            tmpCanvas.Arrange(rel);


            // The render covers the whole padded canvas, that is, the canvas plus 2000 px in each
            // direction.
            var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap((int)size.Width, (int)size.Height,
                    96, 96,
               PixelFormats.Pbgra32);

            bitmap.Render(tmpCanvas);

            #region
            var crenderingBitmap = new System.Windows.Media.Imaging.CroppedBitmap();
            crenderingBitmap.BeginInit();
            crenderingBitmap.Source = bitmap;
            // Every crop offset adds the 1000 px margin, because the inner canvas starts at that
            // offset.
            crenderingBitmap.SourceRect = new System.Windows.Int32Rect(boundrectwithmin + 1000, boundrectheightmin + 1000, boundrectwidthmax, boundrectheightmax);
            crenderingBitmap.EndInit();

            // The conversion gives a Pbgra32 source for CopyPixels, whose byte layout matches the
            // 32bppPArgb GDI+ bitmap below.
            var crenderingBitmapConverted = new System.Windows.Media.Imaging.FormatConvertedBitmap();
            crenderingBitmapConverted.BeginInit();
            crenderingBitmapConverted.Source = crenderingBitmap;
            crenderingBitmapConverted.DestinationFormat = System.Windows.Media.PixelFormats.Pbgra32;
            crenderingBitmapConverted.EndInit();

            // The GDI+ bitmap takes its size from the cropped image, so the buffer below holds
            // exactly one cropped frame.
            System.Drawing.Bitmap croppedbitmap = new System.Drawing.Bitmap(crenderingBitmap.PixelWidth, crenderingBitmap.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            var bmpData = croppedbitmap.LockBits(new System.Drawing.Rectangle(0, 0, croppedbitmap.Width, croppedbitmap.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, croppedbitmap.PixelFormat);

            // Int32Rect.Empty copies the whole cropped source, and the buffer size is height times
            // stride of the locked bitmap.
            crenderingBitmapConverted.CopyPixels(System.Windows.Int32Rect.Empty, bmpData.Scan0, bmpData.Height * bmpData.Stride, bmpData.Stride);

            croppedbitmap.UnlockBits(bmpData);
            #endregion
            // The caller receives a new bitmap that shares no pixel memory with the WPF objects.
            return croppedbitmap;
        }

        /// <summary>
        /// Makes every polygon copy transparent and draws image children from the supplied bitmap,
        /// then crops to the image rectangle inside the same 1000 px padded render.
        /// </summary>
        public System.Drawing.Bitmap OpacityCanvasToBitmapDefault(Canvas canvas, System.Windows.Media.Imaging.BitmapImage bmpImage)
        {
            var tmpCanvas = new Canvas();
            tmpCanvas.Width = canvas.Width + 2000;
            tmpCanvas.Height = canvas.Height + 2000;
            // The margin renders black, as in OpacityCanvasToBitmap.
            tmpCanvas.Background = Brushes.Black;


            Size size = new Size(tmpCanvas.Width, tmpCanvas.Height);
            tmpCanvas.Measure(size);

            var inTmpCanvas = new Canvas();
            inTmpCanvas.Width = canvas.Width;
            inTmpCanvas.Height = canvas.Height;
            inTmpCanvas.Background = canvas.Background;
            inTmpCanvas.LayoutTransform = null;

            // Unlike OpacityCanvasToBitmap, the inner measure and arrange size here is the plain
            // canvas size, without the extra 800.
            Size insize = new Size(canvas.Width, canvas.Height);
            inTmpCanvas.Measure(insize);
            tmpCanvas.Children.Add(inTmpCanvas);
            Canvas.SetLeft(inTmpCanvas, 1000);
            Canvas.SetTop(inTmpCanvas, 1000);
            // This placeholder stands in until an Image child is found; each Image child found
            // replaces it, so the last one sets the crop rectangle.
            System.Windows.Controls.Image cImages = new System.Windows.Controls.Image();
            // 描画したポリゴンの数だけ処理
            foreach (var item in canvas.Children)
            {
                // [3497]　黒色レベルCGI出力に線の太さ・色が反映されない
                if (item is CubicBezierPolygon)
                {
                    CubicBezierPolygon cpolygon = item as CubicBezierPolygon;
                    if (cpolygon != null)
                    {
                        var left = Canvas.GetLeft(cpolygon);
                        var top = Canvas.GetTop(cpolygon);
                        var zindex = Panel.GetZIndex(cpolygon);

                        CubicBezierPolygon newPolygon = new CubicBezierPolygon();
                        newPolygon.PointCollection = cpolygon.PointCollection;
                        newPolygon.ContrlPointCollection = cpolygon.ContrlPointCollection;
                        newPolygon.Fill = cpolygon.Fill;
                        newPolygon.Stroke = cpolygon.Stroke;
                        newPolygon.Visibility = cpolygon.Visibility;
                        newPolygon.StrokeThickness = 0;
                        // Polygon copies are added but made fully transparent, so they do not
                        // cover the image.
                        newPolygon.Opacity = 0;
                        newPolygon.Refresh(false);


                        inTmpCanvas.Children.Add(newPolygon);

                        Canvas.SetLeft(newPolygon, left);
                        Canvas.SetTop(newPolygon, top);
                        Panel.SetZIndex(newPolygon, zindex);
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
                else if (item is Image)
                {
                    // cImages holds the original child, not the copy, and its size and position
                    // define the crop.
                    cImages = (System.Windows.Controls.Image)item;
                    var left = Canvas.GetLeft(cImages);
                    var top = Canvas.GetTop(cImages);
                    var zindex = Panel.GetZIndex(cImages);
                    // JF版：FMP0348側の2個目のプロジェクターにおいてブラックレベル調整画面のプロジェクター画面が表示されなくなる
                    System.Windows.Controls.Image tImage = new System.Windows.Controls.Image();
                    tImage.Width = cImages.Width;
                    tImage.Height = cImages.Height;
					// The image child is drawn with the supplied bitmap, not its own source, and
					// it is always made visible.
					tImage.Source = bmpImage;
                    tImage.Stretch = Stretch.Fill;
                    tImage.Visibility = Visibility.Visible;

                    inTmpCanvas.Children.Add(tImage);

                    Canvas.SetLeft(tImage, left);
                    Canvas.SetTop(tImage, top);
                    Panel.SetZIndex(tImage, zindex);
                }
                else if (item is Polygon)
                {
                    var cpolygon = item as Polygon;
                    if (cpolygon != null)
                    {
                        var left = Canvas.GetLeft(cpolygon);
                        var top = Canvas.GetTop(cpolygon);
                        var zindex = Panel.GetZIndex(cpolygon);

                        var newPolygon = new Polygon();
                        newPolygon.Points = cpolygon.Points;
                        newPolygon.Fill = cpolygon.Fill;
                        newPolygon.Stroke = m_BorderColorBrush;
                        newPolygon.StrokeThickness = m_borderThickness;

                        // Grid polygons are also made fully transparent, so only the image appears
                        // in the output.
                        newPolygon.Opacity = 0;

                        newPolygon.Visibility = cpolygon.Visibility;

                        inTmpCanvas.Children.Add(newPolygon);
                        Canvas.SetLeft(newPolygon, left);
                        Canvas.SetTop(newPolygon, top);
                        Panel.SetZIndex(newPolygon, zindex);
                    }
                    else
                    {
                        try
                        {
                            throw new InvalidOperationException(DebugInfo.FormatMessage("polygon is null"));
                        }
                        catch (InvalidOperationException ex)
                        {
                            LogUtils.Error(ex, null);
                        }
                    }
                }
            }
            // JF対応：デフェクトピクセルの補正のCGI送信する画像データを修正対応
            var boundrectheightmax = (int)cImages.Height;
            var boundrectwidthmax = (int)cImages.Width;
            // The crop origin comes from the image's position on the canvas.
            var boundrectwithmin = (int)Canvas.GetLeft(cImages);
            var boundrectheightmin = (int)Canvas.GetTop(cImages);

            // Returns null when no image child was found, because the placeholder Image has NaN or
            // 0 size, or when the image has a negative position.
            if (boundrectwidthmax <= 0 || boundrectheightmax <= 0 || boundrectwithmin < 0 || boundrectheightmin < 0)
            {
                return null;
            }

            Rect rel = new Rect(size);
            Rect arrangeRect = new Rect(insize);
            inTmpCanvas.Arrange(arrangeRect);
            // The inner canvas is arranged before the outer one, as in OpacityCanvasToBitmap.
            tmpCanvas.Arrange(rel);


            var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap((int)size.Width, (int)size.Height,
                    96, 96,
               PixelFormats.Pbgra32);

            bitmap.Render(tmpCanvas);

            #region
            var crenderingBitmap = new System.Windows.Media.Imaging.CroppedBitmap();
            crenderingBitmap.BeginInit();
            crenderingBitmap.Source = bitmap;
            // The image position plus the 1000 px margin gives the crop origin in the padded
            // render.
            crenderingBitmap.SourceRect = new System.Windows.Int32Rect(boundrectwithmin + 1000, boundrectheightmin + 1000, boundrectwidthmax, boundrectheightmax);
            crenderingBitmap.EndInit();

            var crenderingBitmapConverted = new System.Windows.Media.Imaging.FormatConvertedBitmap();
            crenderingBitmapConverted.BeginInit();
            crenderingBitmapConverted.Source = crenderingBitmap;
            crenderingBitmapConverted.DestinationFormat = System.Windows.Media.PixelFormats.Pbgra32;
            crenderingBitmapConverted.EndInit();

            // The pixels are copied into a new 32bppPArgb bitmap the same way as in
            // OpacityCanvasToBitmap.
            System.Drawing.Bitmap croppedbitmap = new System.Drawing.Bitmap(crenderingBitmap.PixelWidth, crenderingBitmap.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            var bmpData = croppedbitmap.LockBits(new System.Drawing.Rectangle(0, 0, croppedbitmap.Width, croppedbitmap.Height), System.Drawing.Imaging.ImageLockMode.WriteOnly, croppedbitmap.PixelFormat);

            crenderingBitmapConverted.CopyPixels(System.Windows.Int32Rect.Empty, bmpData.Scan0, bmpData.Height * bmpData.Stride, bmpData.Stride);

            croppedbitmap.UnlockBits(bmpData);
            #endregion
            // Returns the cropped image, or null from the early return above when the rectangle is
            // invalid.
            return croppedbitmap;
        }

        /// <summary>
        /// Reads a whole file into memory. FileMode.Open throws when the file does not exist.
        /// </summary>
        public byte[] GetBytesByImagePath(string strFile)
        {
            byte[] strreMessage = null;

            using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader bf = new BinaryReader(fs))
                {
                    // The length is cast to int, so a file larger than int.MaxValue bytes cannot
                    // be read this way.
                    strreMessage = bf.ReadBytes((int)fs.Length);
                }
            }

            return strreMessage;
        }

        /// <summary>
        /// SolidとBrightnessモードで表示の画像を再表示
        /// </summary>
        private void UpdateBlackLevel()
        {
            // Invoke runs the send on the UI thread and waits for it, so handlers have run by the
            // time this method returns.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The payload is empty; the BlackLevelUpload token alone tells the receivers what
                // to do.
                WeakReferenceMessenger.Default.Send(string.Empty, MessageToken.BlackLevelUpload);
            });
        }
        /// <summary>
        /// The source scratch buffer shared by CalcBrightnessRatio and CalcViewBrightnessRatio. It
        /// is reallocated only when a larger image arrives.
        /// </summary>
        private byte[] srcdata;
        /// <summary>
        /// The destination scratch buffer, always allocated together with srcdata, so both have the
        /// same length.
        /// </summary>
        byte[] dstdata;

        /// <summary>
        /// ビューブライトネス
        /// </summary>
        /// <param name="width">幅</param>
        ///<param name="height">高さ</param>
        /// <returns></returns>
        public void GetViewBrightnessColor(byte[] src, byte[] dst, int width, int height)
        {
            int viewColor = 0;
            // The brightness used here is recorded as the last one applied.
            SliderBrightnessLast = SliderBrightness;//发送CGI用的数据
            // The luma is scaled by 255 over (255 minus the slider value). At a slider value of
            // 255 the divisor would be 0, so it is raised to 1. Example: a slider value of 155
            // gives a gain of 2.55.
            viewColor = 255 - SliderBrightness;
            if (viewColor == 0)
                viewColor = 1;
            // The pixels are assumed to be 4 bytes each in BGRA order with no row padding, and the
            // alpha byte is left unchanged.
            int len = width * height * 4;
            for (int i = 0; i < len; i += 4)
            {
                // Val is the BT.601 luma (0.299 R + 0.587 G + 0.114 B) times the gain, clamped to
                // 0 to 255. Example: grey 100 with a slider value of 155 gives 100 times 2.55 =
                // 255.
                double Val = Math.Max(0, Math.Min(255, (0.299 * src[i + 2] + 0.587 * src[i + 1] + 0.114 * src[i + 0]) * (255.0 / viewColor)));
                // The chroma terms are the unscaled YCbCr differences of the source pixel, so only
                // brightness is raised and the colour balance is kept. For grey pixels the chroma
                // is 0 and all three channels equal Val.
                double cr = Val + 1.402 * (0.5 * src[i + 2] - 0.419 * src[i + 1] - 0.081 * src[i + 0]);
                // Green is rebuilt from luma and both chroma terms with the 0.344 and 0.714
                // factors of the standard YCbCr inverse.
                double cg = Val - 0.344 * (-0.169 * src[i + 2] - 0.331 * src[i + 1] + 0.5 * src[i + 0]) - 0.714 * (0.5 * src[i + 2] - 0.419 * src[i + 1] - 0.081 * src[i + 0]);
                // Blue is rebuilt from luma plus 1.772 times the blue chroma term.
                double cb = Val + 1.772 * (-0.169 * src[i + 2] - 0.331 * src[i + 1] + 0.5 * src[i + 0]);
                // Each result is clamped before the byte cast, so values such as 270 or -5 become
                // 255 or 0 rather than wrapping.
                dst[i + 0] = (byte)Math.Clamp(cb, 0, 255);
                dst[i + 1] = (byte)Math.Clamp(cg, 0, 255);
                dst[i + 2] = (byte)Math.Clamp(cr, 0, 255);
                // Alpha is copied unchanged from the source.
                dst[i + 3] = src[i + 3];
            }
        }

        /// <summary>
        /// 使用RGB值加成，不更改原画
        /// </summary>
        /// <param name="image">画像</param>
        /// <param name="r">R</param>
        /// <param name="g">G</param>
        /// <param name="b">B</param>
        /// <returns></returns>
        public System.Drawing.Bitmap CalcBrightnessRatio(System.Drawing.Bitmap image,
                                int r, int g, int b)
        {
            // A zero shift returns the same bitmap untouched, without locking it.
            if (r == 0 && g == 0 && b == 0)
            {
                return image;
            }
            // The bitmap is locked in its own pixel format, and the channel loop reads four bytes
            // per pixel.
            System.Drawing.Imaging.BitmapData bitmapData = image.LockBits(new System.Drawing.Rectangle(0, 0,
                image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, image.PixelFormat);
            IntPtr Scan0 = bitmapData.Scan0;
            // The byte count includes row padding; Abs handles bitmaps whose stride is negative
            // because they are stored bottom-up.
            int nVal = Math.Abs(bitmapData.Stride) * bitmapData.Height;


            // The scratch buffers are shared fields that only grow. They are reused between calls,
            // so these methods must not run at the same time.
            if (srcdata == null || srcdata.Length < nVal)
            {
                srcdata = new byte[nVal];
                dstdata = new byte[nVal];
            }
            // The pixels are copied out, transformed in the scratch buffers and copied back, so
            // the bitmap passed in is changed in place.
            System.Runtime.InteropServices.Marshal.Copy(Scan0, srcdata, 0, nVal);

            GetBrightnessRatioColor(srcdata, dstdata, bitmapData.Width, bitmapData.Height, r, g, b);
            System.Runtime.InteropServices.Marshal.Copy(dstdata, 0, Scan0, nVal);

            image.UnlockBits(bitmapData);

            // The same bitmap object is returned with its pixels changed.
            return image;

        }

        /// <summary>
        /// 获取预览的画像
        /// </summary>
        /// <param name="image">画像</param>
        ///<param name="r">R</param>
        ///<param name="g">G</param>
        ///<param name="b">B</param>
        /// <returns></returns>
        public System.Drawing.Bitmap SetBrightnessAndViewBrightnessRatio(System.Drawing.Bitmap image,
                                int r, int g, int b)
        {
            // The channel offset is applied before the view gain. Example: grey 100 with offsets
            // of 20 becomes 120, and a slider value of 155 then scales its luma to 255 after
            // clamping.
            image = CalcBrightnessRatio(image, r, g, b);
            image = CalcViewBrightnessRatio(image);
            return image;
        }

        /// <summary>
        /// ビューブライトネス用
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public System.Drawing.Bitmap CalcViewBrightnessRatio(System.Drawing.Bitmap image)
        {
            // Locks the bitmap in its own format and applies GetViewBrightnessColor in place,
            // using the shared scratch buffers.
            System.Drawing.Imaging.BitmapData bitmapData = image.LockBits(new System.Drawing.Rectangle(0, 0,
        image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, image.PixelFormat);
            IntPtr Scan0 = bitmapData.Scan0;
            int nVal = Math.Abs(bitmapData.Stride) * bitmapData.Height;

            if (srcdata == null || srcdata.Length < nVal)
            {
                srcdata = new byte[nVal];
                dstdata = new byte[nVal];
            }
            System.Runtime.InteropServices.Marshal.Copy(Scan0, srcdata, 0, nVal);

            // This call also updates SliderBrightnessLast as a side effect.
            GetViewBrightnessColor(srcdata, dstdata, bitmapData.Width, bitmapData.Height);
            System.Runtime.InteropServices.Marshal.Copy(dstdata, 0, Scan0, nVal);

            image.UnlockBits(bitmapData);

            // The same bitmap object is returned with its pixels changed.
            return image;
        }

        /// <summary>
        /// フィルター画像用
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public System.Drawing.Bitmap SetFilteringAndViewBrightness(System.Drawing.Bitmap image, int method,
                            int strength)
        {
            // SetFiltering returns null when the method has no case or the filtered file cannot be
            // loaded; then the null is returned without applying the gain.
            var bitmap = SetFiltering(image, method, strength);
            if (bitmap != null)
            {
                bitmap = CalcViewBrightnessRatio(bitmap);
            }
            return bitmap;
        }

        /// <summary>
        /// A signed per-channel offset, clamped to 0 to 255. Example: src 250 plus r 10 gives 255.
        /// Data is in BGRA order and alpha is left as it is.
        /// </summary>
        public void GetBrightnessRatioColor(byte[] src, byte[] dst, int width, int height, int r, int g, int b)
        {
            // Red and blue offsets apply to bytes 2 and 0 because the data is in BGRA order.
            int len = width * height * 4;
            for (int i = 0; i < len; i += 4)
            {
                dst[i + 0] = (byte)Math.Clamp(src[i + 0] + b, 0, 255);
                dst[i + 1] = (byte)Math.Clamp(src[i + 1] + g, 0, 255);
                dst[i + 2] = (byte)Math.Clamp(src[i + 2] + r, 0, 255);
                dst[i + 3] = src[i + 3];
            }
        }

        /// <summary>
        /// Stroke thickness for grid polygons in the two opacity renderers.
        /// </summary>
        double m_borderThickness = 2;
        /// <summary>
        /// Stroke brush for every grid polygon copied by the renderers.
        /// </summary>
        SolidColorBrush m_BorderColorBrush = new SolidColorBrush(Color.FromRgb(3, 165, 217));

        // 【モード】コンボリストをモードに設定し
        public void EdgeBlendModeList()
        {
            // The edge blend list offers solid paint alone.
            ModeList = new ObservableCollection<string>
            {
                LanguageUtils.GetLanguageText(O_FMP_SolidPaint)
            };
            // Recorded so that NeedUpdateLangText rebuilds this one-entry list.
            _modeType = 1;
        }

        //【モード】コンボリストをカスタムモードに設定し
        public void CustomModelList()
        {
            // The list order is solid paint, brightness shift, filtering, so ModeIdx 0, 1 and 2
            // select them in that order.
            ModeList = new ObservableCollection<string>
            {
                LanguageUtils.GetLanguageText(O_FMP_SolidPaint),
                LanguageUtils.GetLanguageText(O_FMP_BrightnessShift),
                LanguageUtils.GetLanguageText(O_FMP_Filtering)
            };
            // Recorded so that NeedUpdateLangText rebuilds this three-entry list.
            _modeType = 0;
        }

        /// <summary>
        /// FMPからブラックレベルの写真を取得した
        /// </summary>
        /// <returns></returns>
        public bool DownLoadDefaultImg()
        {
            // While an output switch is being loaded, the download is skipped and success is
            // reported.
            if (this._outputChanged)
            {
                return true;
            }

            // This instance is replaced at once by the result of the download.
            IIAFmpCgiContent cgiInContent = new IIAFmpCgiContent();
            // Requests the black level PNG from the output resolved by UpdateShowData.
            cgiInContent = _controller.DownloadData(OutputIndex, (int)FmpCgiDataTypes.BlackLevelPng);

            // A null result and an empty data list both report false.
            if (cgiInContent != null)
            {
                if (cgiInContent.FmpCgiDataList.Count() > 0)
                {
                    string strFile = "manual_BlackLevel_old.png";

                    string filePath = ProjectManager.GetInstance().GetFmpSpace(this.fmpOutputObject) + strFile;

                    // The path is written into the settings before the existence check, so it is
                    // set even when the file is already there.
                    BlAdjustData.BlSetting.ImagePath = filePath;
                    // An existing file is kept, so only the first download is saved to disk. The
                    // stored path is still set every time.
                    if (!System.IO.File.Exists(filePath))
                    {
                        // The first data entry is decoded with System.Drawing and saved again as
                        // PNG.
                        using (MemoryStream ms = new System.IO.MemoryStream(cgiInContent.FmpCgiDataList[0].Data))
                        {
                            using (var image = new System.Drawing.Bitmap(ms))
                            {
                                image.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
                            }
                        }
                    }

                    // Success is reported whether or not a file was written.
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// フィルタリング後の画像を逆アップロードし表示
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="method"></param>
        /// <param name="Strength"></param>
        /// <returns></returns>

        public System.Drawing.Bitmap SetFiltering(System.Drawing.Bitmap bmp, int method, int Strength)
        {
            OpencvUtilController opencvUtil = new OpencvUtilController();
            // Locking as 24bpp gives the filter three bytes per pixel along with the row stride.
            var bitmap = bmp.LockBits(new System.Drawing.Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            int width = bitmap.Width;
            int height = bitmap.Height;
            int stride = bitmap.Stride;


            bool isSend = false;
            // The filtered result goes to a fixed file name in the FMP workspace and is read back
            // below.
            string filePath = ProjectManager.GetInstance().GetFmpSpace(this.fmpOutputObject) + "manual_BlackLevelFiltering.png";
            // The old filter output is deleted first, so that a method with no case, or a failed
            // filter, leaves no stale file for GetImage to load.
            if(File.Exists(filePath)) File.Delete(filePath);
            // Method 1 selects the blur filter and 2 the median filter; any other value skips
            // filtering and leads to a null result. OnPropertyChanged keeps the Strength property
            // odd, but this method uses its parameter as given.
            switch (method)
            {
                case 1://blur
                    // The image size is passed twice, as the input size and as the output size.
                    opencvUtil.BlurBlackLevelImg(bitmap.Scan0, Strength, width, height, stride, width, height, filePath);
                    isSend = true;
                    break;
                case 2://median
                    opencvUtil.MedianBlackLevelImg(bitmap.Scan0, Strength, width, height, stride, width, height, filePath);
                    isSend = true;
                    break;
                default:
                    break;
            }

            // The bits are unlocked only after the filter has read them through Scan0.
            bmp.UnlockBits(bitmap);

            if (isSend)
            {
                // The filtered image is loaded back from the file that the filter call wrote.
                System.Windows.Media.Imaging.BitmapImage image = GetImage(filePath);
                if (image != null)
                {
                    System.Windows.Media.Imaging.BitmapSource source = image;
                    // The result is copied into a new 32bppPArgb GDI+ bitmap of the loaded image's
                    // size.
                    System.Drawing.Bitmap bitmapS = new System.Drawing.Bitmap(source.PixelWidth, source.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    System.Drawing.Imaging.BitmapData bitmapData = bitmapS.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmapS.Size),
                                                                          System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                    // Int32Rect.Empty copies the whole image into the locked buffer.
                    source.CopyPixels(Int32Rect.Empty, bitmapData.Scan0, bitmapData.Height * bitmapData.Stride, bitmapData.Stride);
                    bitmapS.UnlockBits(bitmapData);
                    return bitmapS;
                }
            }
            // Reached when filtering was skipped or the output file could not be loaded.
            return null;
        }

        /// <summary>
        /// SolidとBrightnessモードで表示の画像を変更
        /// </summary>
        /// <param name="rgb"></param>
        private void BlackLevelRGBChange(string rgb)
        {

            // Listeners on BlackLevelSelectedUpdate receive the channel tag, which is empty for
            // the view brightness change.
            WeakReferenceMessenger.Default.Send(rgb, MessageToken.BlackLevelSelectedUpdate);
        }

        /// <summary>
        /// ファイルパスから画像を取る
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        public System.Windows.Media.Imaging.BitmapImage GetImage(string imagePath)
        {
            // Stays null when the file does not exist.
            System.Windows.Media.Imaging.BitmapImage bitmapImage = null;
            if (System.IO.File.Exists(imagePath))
            {
                // 打开文件流并将其复制到内存流
                bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                // OnLoad reads the whole stream before EndInit returns, so disposing it right
                // after is fine. Freeze lets the image be used on other threads.
                using (Stream stream = new MemoryStream(System.IO.File.ReadAllBytes(imagePath)))
                {
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze(); // 冻结图像以支持跨线程访问
                }

            }
            // Returns a frozen image, or null when the path did not exist.
            return bitmapImage;

        }

        public void SetEBVssLineMarker(IIAFmpVssLineMarker vssLineMarker)
        {
            // Sends the line marker to the output resolved by UpdateShowData, with no enable
            // checks; SendMarker is the checked variant.
            _controller.SetEBVssLineMarker(this.OutputIndex, vssLineMarker);
        }

        /// <summary>
        /// Builds one cubic Bezier line marker for each anchor of the polygon tagged with guid, in
        /// canvas coordinates, and then mirrors them for the panel's flips.
        /// </summary>
        public IIAFmpVssLineMarker UpdateProjectingMarkersVss(FmpBlackLevelPanel blackLevelPanel, string guid)
        {
            var m_Canvas = blackLevelPanel._canvas;
            // The list capacity comes from the marker definition constant.
            IIAFmpVssLineMarker result = new IIAFmpVssLineMarker((int)IIAFmpVssLineMarkerDefs.MAX_LINES_IN_LINEINFOLIST);
            MarkerLineInfo info = new MarkerLineInfo();
            List<MarkerLineInfo> infoList = new List<MarkerLineInfo>();
            RmiaPosition2D posInfo = new RmiaPosition2D();
            // 描画したポリゴンの数だけ処理
            foreach (var item in m_Canvas.Children)
            {
                // [3922] JF版：FMPの格子設定と黒色レベル調整での調整結果が一致しない
                if (item is FrameworkElement && guid.Equals(((FrameworkElement)item).Tag))
                {
                    if (item is CubicBezierPolygon)
                    {
                        CubicBezierPolygon polygon = item as CubicBezierPolygon;
                        if (polygon != null)
                        {
                            // Points are stored relative to the polygon, so its canvas position is
                            // added to each coordinate.
                            var left = Canvas.GetLeft(polygon);
                            var top = Canvas.GetTop(polygon);
                            // Each anchor starts one segment, so n anchors need 2n control points.
                            // Example: with 4 anchors, the last segment runs from point 3 back to
                            // point 0 using control points 6 and 7.
                            for (int i = 0; i < polygon.PointCollection.Count; i++)
                            {
                                info = new MarkerLineInfo();

                                posInfo = new RmiaPosition2D();
                                posInfo.X = polygon.PointCollection[i].X + left;
                                posInfo.Y = polygon.PointCollection[i].Y + top;
                                info.Anchor_1 = posInfo;

                                posInfo = new RmiaPosition2D();
                                // Each segment i uses control points 2i and 2i+1. The last segment
                                // closes back to point 0.
                                posInfo.X = polygon.ContrlPointCollection[i * 2].X + left;
                                posInfo.Y = polygon.ContrlPointCollection[i * 2].Y + top;
                                info.CtrlPoint_1 = posInfo;

                                posInfo = new RmiaPosition2D();
                                if (i == polygon.PointCollection.Count - 1)
                                {
                                    posInfo.X = polygon.PointCollection[0].X + left;
                                    posInfo.Y = polygon.PointCollection[0].Y + top;
                                }
                                else
                                {
                                    posInfo.X = polygon.PointCollection[i + 1].X + left;
                                    posInfo.Y = polygon.PointCollection[i + 1].Y + top;
                                }
                                info.Anchor_2 = posInfo;

                                posInfo = new RmiaPosition2D();
                                posInfo.X = polygon.ContrlPointCollection[i * 2 + 1].X + left;
                                posInfo.Y = polygon.ContrlPointCollection[i * 2 + 1].Y + top;
                                info.CtrlPoint_2 = posInfo;


                                // The base marker colour is R 0, G 183, B 241 before scaling.
                                info.Color.R = 0;
                                info.Color.G = 183;
                                info.Color.B = 241;


                                // The marker colour is scaled to 40 percent. Example: 183 times
                                // 0.4 gives 73 after truncation.
                                info.Color.R = (byte)(info.Color.R * 0.4);
                                // After scaling, the colour is R 0, G 73, B 96, since 241 times
                                // 0.4 is 96.4 and truncates to 96.
                                info.Color.G = (byte)(info.Color.G * 0.4);
                                info.Color.B = (byte)(info.Color.B * 0.4);

                                // The line width is the current LineWidth property, which keeps
                                // the value even when it is outside 1 to 10.
                                info.Width = (ushort)this.LineWidth;

                                // Every segment gets the OFF attribute.
                                info.Attribute = (int)IIAFmpVssLineMarker.StatusInA.OFF;
                                infoList.Add(info);
                            }
                            // Only the first matching Bezier polygon is used; an element with the
                            // same tag that is not a Bezier polygon does not stop the loop.
                            break;
                        }
                        else
                        {
                            try
                            {
                                throw new InvalidOperationException(DebugInfo.FormatMessage("cubicBezierPolygon is null"));
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex, null);
                                // A null cast ends the search after logging.
                                break;
                            }
                        }
                    }
                }
            }
            // The second pass rebuilds each segment with every coordinate mirrored independently
            // on X and Y.
            for (int i = 0; i < infoList.Count; i++)
            {
                var data = infoList[i];
                info = new MarkerLineInfo();

                posInfo = new RmiaPosition2D();
                // When FlipX or FlipY is -1, the coordinate is mirrored about the output
                // resolution. Example: with a width of 1920, X 100 becomes 1820.
                if (blackLevelPanel.m_ViewModel.FlipX == -1)
                {
                    posInfo.X = blackLevelPanel._resolutionInfo.Width - data.Anchor_1.X;
                }
                else
                {
                    posInfo.X = data.Anchor_1.X;
                }

                if (blackLevelPanel.m_ViewModel.FlipY == -1)
                {
                    posInfo.Y = blackLevelPanel._resolutionInfo.Height - data.Anchor_1.Y;
                }
                else
                {
                    posInfo.Y = data.Anchor_1.Y;
                }
                info.Anchor_1 = posInfo;

                posInfo = new RmiaPosition2D();
                if (blackLevelPanel.m_ViewModel.FlipX == -1)
                {
                    posInfo.X = blackLevelPanel._resolutionInfo.Width - data.CtrlPoint_1.X;
                }
                else
                {
                    posInfo.X = data.CtrlPoint_1.X;
                }

                if (blackLevelPanel.m_ViewModel.FlipY == -1)
                {
                    posInfo.Y = blackLevelPanel._resolutionInfo.Height - data.CtrlPoint_1.Y;
                }
                else
                {
                    posInfo.Y = data.CtrlPoint_1.Y;
                }
                info.CtrlPoint_1 = posInfo;

                posInfo = new RmiaPosition2D();
                if (blackLevelPanel.m_ViewModel.FlipX == -1)
                {
                    posInfo.X = blackLevelPanel._resolutionInfo.Width - data.Anchor_2.X;
                }
                else
                {
                    posInfo.X = data.Anchor_2.X;
                }

                if (blackLevelPanel.m_ViewModel.FlipY == -1)
                {
                    posInfo.Y = blackLevelPanel._resolutionInfo.Height - data.Anchor_2.Y;
                }
                else
                {
                    posInfo.Y = data.Anchor_2.Y;
                }
                info.Anchor_2 = posInfo;

                posInfo = new RmiaPosition2D();
                if (blackLevelPanel.m_ViewModel.FlipX == -1)
                {
                    posInfo.X = blackLevelPanel._resolutionInfo.Width - data.CtrlPoint_2.X;
                }
                else
                {
                    posInfo.X = data.CtrlPoint_2.X;
                }

                if (blackLevelPanel.m_ViewModel.FlipY == -1)
                {
                    posInfo.Y = blackLevelPanel._resolutionInfo.Height - data.CtrlPoint_2.Y;
                }
                else
                {
                    posInfo.Y = data.CtrlPoint_2.Y;
                }
                info.CtrlPoint_2 = posInfo;


                // Colour, width and attribute are carried over unchanged; only the positions are
                // mirrored.
                info.Color.R = data.Color.R;
                info.Color.G = data.Color.G;
                info.Color.B = data.Color.B;
                info.Width = data.Width;
                info.Attribute = data.Attribute;
                // Each entry is replaced in place, so the list keeps its order and length.
                infoList[i] = info;
            }
            // The mirrored segments are appended to the marker's line list.
            result.LineInfoList.AddRange(infoList);
            return result;
        }

        /// <summary>
        /// Nothing is sent unless both adjustment and marker display are on.
        /// </summary>
        public void SendMarker(IIAFmpVssLineMarker marker, bool isEnable = true)
        {
            if (IsAllEnable && IsShowMarkers)
            {
                if (isEnable)
                {
                    // Sends the marker for the output resolved by UpdateShowData.
                    _controller.SetEBVssLineMarker(this.OutputIndex, marker);
                }
                else
                {
                    marker = new IIAFmpVssLineMarker((int)IIAFmpVssLineMarkerDefs.MAX_LINES_IN_LINEINFOLIST);
                    // With isEnable false, the marker on this output is turned off.
                    _controller.SetMarker(this.OutputIndex, false);
                }
            }
        }
        /// <summary>
        /// Uses the same 1 to 10 range as the LineWidth handler; a width outside it queues nothing.
        /// </summary>
        public void SendLineWidth(int lineWidth)
        {
            if (lineWidth < 1 || lineWidth > 10)
            {
                return;
            }

            // The width itself is not sent here; queuing the selected guid asks for the marker to
            // be rebuilt, picking up the current LineWidth.
            AddSendMarkerMessage(this.SelectedGuid);
        }

        private void AddSendMarkerMessage(string guid)
        {
            // Only the latest guid is kept. Any pending request is replaced by this one.
            this.SetMarkerQueue.Clear();
            // After the clear, the queue holds just this guid.
            this.SetMarkerQueue.Enqueue(guid);

        }
        #endregion
    }
}
