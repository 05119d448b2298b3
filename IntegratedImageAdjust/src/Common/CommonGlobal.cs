/*
 * Holds process-wide state and lookup tables that many screens share: screen and window geometry,
 * current edit and view modes, selected object IDs, shared helper objects, and tables that turn
 * localized input-signal labels into command and port tokens. Every field is static, so writes
 * from one screen are seen by all others. Many dictionary keys are built by calling
 * LanguageUtils.GetLanguageText in the static initializers. Those keys are fixed when the class
 * first initializes, so lookups only match text produced by the same language in effect at that
 * moment.
 */
using Microsoft.Win32;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.ViewModels.Pages.Object.Device.Camera;
using LorviZa.ViewModels.TestPattern;
using LorviZa.Utilities;
using System.Xml.Linq;
using System.Windows;
using System.Xml.Serialization;
using LorviZa.ViewModels.Common;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Windows.Media.Media3D;
using System.Text.Json;
using LorviZa.Services;
using System.Collections.Generic;

namespace LorviZa.Common
{
    /// <summary>
    /// Touching any member runs every static initializer once. That creates the ColorDialog,
    /// ImageReader and other shared objects, and reads all localized labels. If two localized
    /// labels come back equal, a dictionary initializer throws ArgumentException, which surfaces as
    /// TypeInitializationException on that first access and on every later one.
    /// </summary>
    public static class CommonGlobal
    {

        #region 画面情報保持クラス
        /// <summary>
        /// 画面情報保持クラス
        /// </summary>
        public static double currentScreenH = 0;
        /// <summary>
        /// This is the width partner of currentScreenH. Both start at 0 and nothing here assigns
        /// them, so 0 means no caller has stored a screen size yet.
        /// </summary>
        public static double currentScreenW = 0;

        /// <summary>
        /// ｳｨﾝﾄﾞｳ位置
        /// </summary>
        public static double windowLeft = 0;
        /// <summary>
        /// The window's top edge, stored next to windowLeft. These values are plain doubles with no
        /// link to a live window, so they only change when some caller writes them.
        /// </summary>
        public static double windowTop = 0;
        /// <summary>
        /// The window height. It starts at 0 like the other three window fields, so a reader cannot
        /// tell "never stored" from a real 0 value.
        /// </summary>
        public static double windowHeight = 0;
        /// <summary>
        /// The window width. It completes the left/top/height/width set, which callers have to
        /// write and read together for a consistent position.
        /// </summary>
        public static double windowWidth = 0;
        #endregion

        /// <summary>
        /// サービスモードパスワード
        /// </summary>
        public const string ServiceModePwd = "<SERVICE_MODE_PASSWORD>";

        /// <summary>
        /// 射影変換の不具合を回避するため、操作中の射影変換データは、各モードで共有して使用
        /// </summary>
        public static TransformOperate NowTransformOperate;
        /// <summary>
        /// Jobオブジェクト
        /// </summary>
        public static Utilities.JobObject Glb_JobObject = new Utilities.JobObject();


        /// <summary>
        /// 配置図形/コンテンツレイアウトフラグ
        /// true;コンテンツレイアウト等間隔
        /// false;配置図形
        /// </summary>
        public static bool IsAlignLayoutType = true;

        /// <summary>
        /// 選択中のライブラリ
        /// </summary>
        public static string SelectedContentsPjLayoutID = "";

        /// <summary>
        /// A shared, writable factor that starts at 0.131. This class neither reads nor changes it,
        /// so its meaning comes from whichever callers use it.
        /// </summary>
        public static double scale = 0.131;

        /// <summary>
        /// 表示系FMPファイルDownload状態
        /// </summary>
        public static bool IsFMPDownload = true;

        // 現在のページIndex
        public static int lastPageIndex = default(int);

        /// <summary>
        /// マルチスクリーン設定から自動調整画面遷移0：初期値
        /// </summary>
        public static bool IsFromAutoAdjust = false;

        /// <summary>
        /// 画面起動中０：起動Flag
        /// </summary>
        public static bool isFirstOpenFloating = false;
        /// <summary>
        /// カラーダイアログインスタンス
        /// </summary>
        public static System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();

        /// <summary>
        /// 編集モード時の使用
        /// </summary>
        public static EditModeType VSEditMode = EditModeType.None;

        /// <summary>
        /// 選択モード時の使用
        /// </summary>
        public static ViewModeType VSViewMode = ViewModeType.Select;

        // ﾘｽﾄ名を表示するかどうか
        public static bool VSShowListName = false;

        /// <summary>
        /// カメラデバイスフレームデータ保持クラス
        /// </summary>
        public static ImageReader Sim_ImageReader = new ImageReader();


        /// <summary>
        /// 一時オブジェクトコピー時に使用するPageのIndex
        /// </summary>
        public static int Sim_LastPageIndex = default(int);

        /// <summary>
        /// 操作しているオブジェクト
        /// </summary>
        public static string Sim_lastObjectId = "";

        /// <summary>
        /// 色管理クラス
        /// </summary>
        public static ColorManager Sim_ColorManager = new ColorManager();

        /// <summary>
        /// 選択中のObject
        /// </summary>
        public static string Sim_SelectObjectId = string.Empty;

        /// <summary>
        /// 自動補正画面のデバイスリスト
        /// </summary>
        public static List<DeviceInfoItem> Sim_DeviceList = new List<DeviceInfoItem>();

        /// <summary>
        /// 自動補正画面のプロジェクター数
        /// </summary>
        public static int Sim_DeviceList_Projector_Num = 0;

        /// <summary>
        /// 3Dメニュー表示グラ制御フラグ
        /// </summary>
        public static bool IsMenuWith3D = true;

        /// <summary>
        /// 3DメニューパネルのContextMenuは
        /// </summary>
        public static bool IsContextMenuWith3D = true;

        /// <summary>
        /// VSビューポートの行列
        /// </summary>
        public static ViewPortType VPViewType = ViewPortType.View3D;

        /*                                     PlayList の Resolution リスト                                    */
        public static Dictionary<string, Aspect> Playlist_Resolution = new Dictionary<string, Aspect>
        {
            { "1:1", new Aspect { X = 1, Y = 1 } },
            { "4:3", new Aspect { X = 4, Y = 3 } },
            { "3:2", new Aspect { X = 3, Y = 2 } },
            { "16:10", new Aspect { X = 16, Y = 10 } },
            { "16:9", new Aspect { X = 16, Y = 9 } },
            { "2:1", new Aspect { X = 2, Y = 1 } },
            { "21:9", new Aspect { X = 21, Y = 9 } },
            { "32:9", new Aspect { X = 32, Y = 9 } },
            {"4:1", new Aspect{X = 4, Y = 1} }
        };

        /// <summary>
        /// An integer that starts at default(int), which is 0. It is public and writable, so any
        /// screen can change it for all the others.
        /// </summary>
        public static int ShowModel = default(int);
        /// <summary>
        /// There are exactly three entries, keyed 0, 1 and 2. Indexing with any other key throws
        /// KeyNotFoundException, so callers reading by index need TryGetValue or a range check. The
        /// field is not readonly, so the whole table can be replaced at runtime.
        /// </summary>
        public static Dictionary<int, string> GeometryDataDic = new Dictionary<int, string>
        {
            { 0, "PC-1" },
            { 1, "PC-2" },
            { 2, "PC-3" },
        };

        /// <summary>
        /// This starts empty and is shared by reference. Adding to or clearing it is seen by every
        /// holder, but assigning a new list leaves anyone who kept the old reference on the old
        /// contents.
        /// </summary>
        public static List<TestPatternModel> TopPatternModels = new List<TestPatternModel>();
        /// <summary>
        /// A separate list from TopPatternModels with the same sharing rules: it starts empty and
        /// any change or reassignment affects all readers of this field.
        /// </summary>
        public static List<TestPatternModel> TopFMPPatternModels = new List<TestPatternModel>();

        // 入力信号系の数据       
        public static List<string> InputSignalDataList = new List<string>
        {
           LanguageUtils.GetLanguageText("O_PJ_Input_RGB"),  LanguageUtils.GetLanguageText("O_PJ_Input_DVI"), LanguageUtils.GetLanguageText("O_PJ_Input_HDMI"), LanguageUtils.GetLanguageText("O_PJ_Input_DisplayPort"), LanguageUtils.GetLanguageText("O_PJ_Input_DigitalLink"),LanguageUtils.GetLanguageText("O_PJ_Input_SDI")
        };
        // SLOT入力信号系のコマンド系
        public static Dictionary<string, string> SlotDataDic = new Dictionary<string, string>
        {
            {LanguageUtils.GetLanguageText("O_PJ_Input_DVI"),"DVI-D"},
            {LanguageUtils.GetLanguageText("O_PJ_Input_HDMI"),"HDMI"},
            {LanguageUtils.GetLanguageText("O_PJ_Input_SDI"),"SDI"},
            {LanguageUtils.GetLanguageText("O_PJ_Input_DisplayPort"),"DP"},
            {LanguageUtils.GetLanguageText("O_PJ_Input_DigitalLink"),"DigitalLink"},
            {$"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_OPT1").Split('.')[0]}.","OP"},
            {$"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_WPS").Split('[')[0].Trim()}", "PressIT"},
            {$"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_FMP").Split('.')[0]}.","Media"},
            {$"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_3rdParty")}","3rd"},
        };
        /// <summary>
        /// SLOTポートナンバーのマッピング
        /// </summary>
        public static readonly Dictionary<string, List<string>> SlotMappingDic = new()
        {
            { "SLOT1", new() { "AU1", "DM1" } },
            { "SLOT2", new() { "AU2", "DM2" } }
        };

        /// <summary>
        /// 入力信号ごとのポートナンバーのマッピング
        /// </summary>
        public static readonly Dictionary<string, List<string>> SignalMappingDic = new()
        {
            { LanguageUtils.GetLanguageText("O_PJ_Input_RGB"), new() { "RG1", "RG2", "RG3", "RG4" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_DVI"), new() { "DVI", "DV1", "DV2", "DV3", "DV4" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_HDMI"), new() { "HD1", "HD2", "HD3", "HD4" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_DisplayPort"), new() { "DP1", "DP2", "DP3", "DP4" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_DigitalLink"), new() { "DL1", "DL2", "DL3", "DL4" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_SDI"), new() { "SD1", "SD2", "SD3", "SD4" } }
        };

        /// <summary>
        /// SLOT1ポートナンバーにおける入力信号ごとのパラメータ指定コマンドのマッピング
        /// </summary>
        public static readonly Dictionary<string, List<string>> Slot1MappingDic = new()
        {
            { LanguageUtils.GetLanguageText("O_PJ_Input_DVI"), new() { "SLII1=+00003" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_HDMI"), new() { "SLII1=+00002" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_DisplayPort"), new() { "SLII1=+00005" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_DigitalLink"), new() { "SLII1=+00103" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_SDI"), new() { "SLII1=+00001", "SLII1=+00004", "SLII1=+00101", "SLII1=+00104" } },
            { $"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_OPT1").Split('.')[0]}.", new() { "SLII1=+00006" } },
            { $"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_WPS").Split('[')[0].Trim()}", new () { "SLII1=+00102" } },
            { $"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_FMP").Split('.')[0]}.", new () { "SLII1=+00105" } },
            { $"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_3rdParty")}", new () { "SLII1=+00150" } }
        };

        /// <summary>
        /// SLOT2ポートナンバーにおける入力信号ごとのパラメータ指定コマンドのマッピング
        /// </summary>
        public static readonly Dictionary<string, List<string>> Slot2MappingDic = new()
        {
            { LanguageUtils.GetLanguageText("O_PJ_Input_DVI"), new() { "SLII2=+00003" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_HDMI"), new() { "SLII2=+00002" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_DisplayPort"), new() { "SLII2=+00005" } },
            { LanguageUtils.GetLanguageText("O_PJ_Input_SDI"), new() { "SLII2=+00001", "SLII2=+00004" } },
            { $"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_OPT1").Split('.')[0]}.", new() { "SLII2=+00006" } },
        };

        /// <summary>
        /// Maps each localized label to a two-letter code. For the six base signals the code is the
        /// prefix of that signal's port names in SignalMappingDic, for example HDMI gives "HD" and
        /// its ports are "HD1" to "HD4". The slot option, WPS, 3rd-party and FMP keys are built
        /// with the same Split and Trim rules as in SlotDataDic and Slot1MappingDic, so a label
        /// read from one table matches keys in the others. For example, a label "Opt.1" becomes the
        /// key "Opt." because Split('.')[0] keeps "Opt" and the code appends ".". A label with no
        /// '.' gets a trailing "." added to the whole text. A label "Name [x]" becomes "Name" after
        /// Split('[')[0].Trim().
        /// </summary>
        public static readonly Dictionary<string, string> SlotSignalMappingDic = new()
        {
            { LanguageUtils.GetLanguageText("O_PJ_Input_RGB"), "RG" },
            { LanguageUtils.GetLanguageText("O_PJ_Input_SDI"), "SD" },
            { LanguageUtils.GetLanguageText("O_PJ_Input_HDMI"), "HD" },
            { LanguageUtils.GetLanguageText("O_PJ_Input_DVI"), "DV" },
            { LanguageUtils.GetLanguageText("O_PJ_Input_DisplayPort"), "DP" },
            { $"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_OPT1").Split('.')[0]}.", "OP" },
            { LanguageUtils.GetLanguageText("O_PJ_Input_DigitalLink"), "DL" },
            { $"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_WPS").Split('[')[0].Trim()}", "WP" },
            { $"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_3rdParty")}", "TP" },
            { $"{LanguageUtils.GetLanguageText("O_PJ_Input_SLOT_FMP").Split('.')[0]}.", "MP" },
        };

        /// <summary>
        /// 　◀▶ボタン展開フラグ
        /// </summary>
        public static bool RightFloatingWindowExpand = true;
        /// <summary>
        /// Expansion flag for the left panel, paired with RightFloatingWindowExpand. Both start
        /// true, so both panels begin expanded until a caller clears them.
        /// </summary>
        public static bool LeftFloatingWindowExpand = true;


        /// <summary>
        /// Holds the same three selector values as cmbSelectorFromPrjList but in a different order:
        /// here index 0 is RGB and index 2 is Auto. An index taken from one list gives a different
        /// value in the other.
        /// </summary>
        public static readonly List<CommonEnum.InputSystemSelectorType> cmbSelectorInpSigList = new List<CommonEnum.InputSystemSelectorType>
        {
            CommonEnum.InputSystemSelectorType.RGB,
            CommonEnum.InputSystemSelectorType.YCbCr_YPbPr,
            CommonEnum.InputSystemSelectorType.Auto
        };

        /// <summary>
        /// Auto comes first here, so index 0 is Auto and RGB moves to index 1. Converting a combo
        /// index to a value must use this list whenever the items were built from it.
        /// </summary>
        public static readonly List<CommonEnum.InputSystemSelectorType> cmbSelectorFromPrjList = new List<CommonEnum.InputSystemSelectorType>
        {
            CommonEnum.InputSystemSelectorType.Auto,
            CommonEnum.InputSystemSelectorType.RGB,
            CommonEnum.InputSystemSelectorType.YCbCr_YPbPr,
        };

        /// <summary>
        /// Only two values, with no Auto. Index 2 does not exist here, so indexing with a value
        /// that is valid in the three-item selector lists throws ArgumentOutOfRangeException.
        /// </summary>
        public static readonly List<CommonEnum.InputSystemSelectorType> cmbDVISelectorInpSigOFromPrjList = new List<CommonEnum.InputSystemSelectorType>
        {
            CommonEnum.InputSystemSelectorType.RGB,
            CommonEnum.InputSystemSelectorType.YCbCr_YPbPr,
        };

        /// <summary>
        /// Holds all seven aspect values. Aspect4_3 sits at index 1 and HV_Fit at index 4, while
        /// cmbApectFromPrjList puts them at 3 and 6, so positions are not interchangeable between
        /// the two lists.
        /// </summary>
        public static readonly List<CommonEnum.InputAspectType> cmbApectInpSigList = new List<CommonEnum.InputAspectType>
        {
            CommonEnum.InputAspectType.Default,
            CommonEnum.InputAspectType.Aspect4_3,
            CommonEnum.InputAspectType.Aspect16_9,
            CommonEnum.InputAspectType.Through,
            CommonEnum.InputAspectType.HV_Fit,
            CommonEnum.InputAspectType.H_Fit,
            CommonEnum.InputAspectType.V_Fit
        };

        /// <summary>
        /// Contains the same seven members as cmbApectInpSigList in another order: Default,
        /// Through, 16:9, 4:3, H fit, V fit, then HV fit. Only Default keeps the same index, 0, in
        /// both lists.
        /// </summary>
        public static readonly List<CommonEnum.InputAspectType> cmbApectFromPrjList = new List<CommonEnum.InputAspectType>
        {
            CommonEnum.InputAspectType.Default,
            CommonEnum.InputAspectType.Through,
            CommonEnum.InputAspectType.Aspect16_9,
            CommonEnum.InputAspectType.Aspect4_3,
            CommonEnum.InputAspectType.H_Fit,
            CommonEnum.InputAspectType.V_Fit,
            CommonEnum.InputAspectType.HV_Fit
        };

        /// <summary>
        /// ServiceModeステータス
        /// </summary>
        public static bool ServiceModeStatus = false;
        /// <summary>
        /// ServiceModeステータスを覚える
        /// </summary>
        public static bool ServiceUseTransmittance = false;
        /// <summary>
        /// ServiceモードIsUncompress
        /// </summary>
        public static bool ServiceIsUncompress = false;
        /// <summary>
        /// ServiceモードIsDimensionModeを覚える
        /// </summary>
        public static bool IsDimensionMode = false;



        /// <summary>
        /// 暫定GammaObject
        /// </summary>
        public static GammaObject gammaObject = new GammaObject();

        /// <summary>
        /// 自動ショートカットキーサービスの登録
        /// </summary>
        public static bool IsShortCutKeyEnable = true;
    }
}
