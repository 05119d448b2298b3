namespace LorviZa.Common.CommonEnum
{
    /// <summary>
    /// 入力システム切替え方向
    /// </summary>
    public enum InputSystemSelectorType
    {
        /// <summary>
        /// RGB
        /// </summary>
        RGB = 0,

        /// <summary>
        /// YCbCr/YPbPr
        /// </summary>
        YCbCr_YPbPr = 1,

        /// <summary>
        /// Auto
        /// </summary>
        Auto = 2
    }

    /// <summary>
    /// 入力アスペクト切替え方向
    /// </summary>
    public enum InputAspectType
    {
        /// <summary>
        /// Default
        /// </summary>
        Default = 0,

        /// <summary>
        /// 4:3
        /// </summary>
        Aspect4_3 = 1,

        /// <summary>
        /// 16:9
        /// </summary>
        Aspect16_9 = 2,

        /// <summary>
        /// Through
        /// </summary>
        Through = 5,

        /// <summary>
        /// HV Fit
        /// </summary>
        HV_Fit = 6,

        /// <summary>
        /// H Fit
        /// </summary>
        H_Fit = 9,

        /// <summary>
        /// V Fit
        /// </summary>
        V_Fit = 10
    }

    /// <summary>
    /// 入力ズーム切替え方向
    /// </summary>
    public enum InputZoomModeType
    {
        /// <summary>
        /// Internal
        /// </summary>
        Internal = 0,

        /// <summary>
        /// Full
        /// </summary>
        Full = 1,
    }

    /// <summary>
    /// ConstantModeType
    /// </summary>
    public enum ConstantModeType
    {
        /// <summary>
        /// Off
        /// </summary>
        OFF = 0,
        /// <summary>
        /// Auto
        /// </summary>
        Auto = 1,
        /// <summary>
        /// PC
        /// </summary>
        PC = 2
    }

    /// <summary>
    /// OperationModeType
    /// </summary>
    public enum OperationModeType
    {
        /// <summary>
        /// Normal
        /// </summary>
        Normal = 0,
        /// <summary>
        /// Eco
        /// </summary>
        Eco = 1,
        /// <summary>
        /// Quiet
        /// </summary>
        Quiet = 2,
        /// <summary>
        /// Quiet1 onward carry no doc comments; their numbers continue in sequence from Quiet, so
        /// an inserted member would shift them.
        /// </summary>
        Quiet1 = 3,
        Quiet2 = 4,
        LongLife1 = 5,
        LongLife2 = 6,
        LongLife3 = 7,
        User1 = 8,
        User2 = 9,
        User3 = 10
    }

    /// <summary>
    /// Values 0 to 5 index the colours used for edge blending overlap and border drawing; the doc
    /// comments show that several entries serve two roles.
    /// </summary>
    public enum EdgeBlendingColorType
    {
        /// <summary>
        /// 対象外色
        /// </summary>
        NonOverlappedColor = 0,
        /// <summary>
        /// 左フレーム重複色/左ラインガンマ表示用色
        /// </summary>
        BlackBorderColor = 1,
        /// <summary>
        /// 左境界線用1 
        /// </summary>
        BlackBorderColorLeft = 2,
        /// <summary>
        /// 上フレーム重複色/上重複エリア数色
        /// </summary>
        BlackBorderColorUpper = 3,
        /// <summary>
        /// 右境界線用
        /// </summary>
        BlackBorderColorRight = 4,
        /// <summary>
        /// 右フレーム重複色/右重複エリア数色
        /// </summary>
        BlackBorderColorBottom = 5
    }

    /// <summary>
    /// レンズ補正データ取得種別
    /// </summary>
    public enum LensCalibrationType
    {
        /// <summary>
        /// フルサーチ
        /// </summary>
        All = 0,

        /// <summary>
        /// カスタムサーチ
        /// </summary>
        Custom = 1,
    }

    /// <summary>
    /// レンズ補正データ取得コマンド
    /// </summary>
    public enum LensCalibrationCmdType
    {
        /// <summary>
        /// すべて
        /// </summary>
        All = 0,

        /// <summary>
        /// シフト
        /// </summary>
        Shift = 1,

        /// <summary>
        /// フォーカス
        /// </summary>
        Focus = 2,

        /// <summary>
        /// ズーム
        /// </summary>
        Zoom = 3,

        /// <summary>
        /// シフト＋フォーカス
        /// </summary>
        ShiftFocus = 4,

        /// <summary>
        /// シフト＋ズーム
        /// </summary>
        ShiftZoom = 5,

        /// <summary>
        /// ズーム＋フォーカス
        /// </summary>
        ZoomFocus = 6
    }

    /// <summary>
    /// レンズボタン種別
    /// </summary>
    public enum LensButtonType
    {
        /// <summary>
        /// シフトボタン
        /// </summary>
        ShiftButton = 1,

        /// <summary>
        /// ズームボタン
        /// </summary>
        ZoomButton = 2,

        /// <summary>
        /// フォーカスボタン
        /// </summary>
        FocusButton = 3,

        /// <summary>
        /// 周辺フォーカスボタン
        /// </summary>
        PeripheryFocusButton = 4
    }

    public enum MaskingUploadType
    {
        /// <summary>
        /// Line, Bitmap and All take implicit values 1, 2 and 3, so inserting a member before All
        /// renumbers it.
        /// </summary>
        None = 0,
        Line,
        Bitmap,
        All,

        /// <summary>
        /// The upper layer, the line mask, and the layer under it, the bitmap mask: the same
        /// uploads as Line and Bitmap.
        /// </summary>
        Upper = Line,
        Under = Bitmap
    }

    public enum DeviceOptionType
    {
        // 削除
        Delete = 0,
        // 新規
        Add = 1,
    }

    /// <summary>
    /// The spelling Enevt is kept as it stands; renaming it breaks every reference.
    /// </summary>
    public enum EntityHandleEnevt
    {
        None = 0,
        Down = 1,
        Up = 2,
    }

    /// <summary>
    /// From GeneralMove on, values are implicit and run from 1 to 9, so the order of the members
    /// fixes their numbers.
    /// </summary>
    public enum EntityHandleTool
    {
        None = 0,
        GeneralMove,
        GeneraRotate,
        GeneraScale,
        StructureSize,
        StructureSizeXY,
        GeneraRect,
        ContentsOutLineRect,
        //選択用
        Cube,
        Cylinder
    }
    /// <summary>
    /// 黒レベル設定の各辺の位置ID
    /// </summary>
    public enum EdgeBlendingFrameType
    {
        /// <summary>
        /// 全て
        /// </summary>
        ALL = -1,
        /// <summary>
        /// 左フレーム
        /// </summary>
        LeftFrame = 0,
        /// <summary>
        /// 上フレーム
        /// </summary>
        UpperFrame = 1,
        /// <summary>
        /// 右フレーム
        /// </summary>
        RightFrame = 2,
        /// <summary>
        /// 下フレーム
        /// </summary>
        LowerFrame = 3,
        /// <summary>
        /// ガンマ用ライン
        /// </summary>
        GammaFrame = 4
    }
    /// <summary>
    /// Values pair up per side as start then width, and then border width then keystone area, so
    /// each side's code can be derived from its frame index times two.
    /// </summary>
    public enum  EdgeBlendingLocationType
    {
        
        LeftStartPstion = 0,
        LeftWidthPostion = 1,
        UpperStartPosition = 2,
        UpperWidthPostion = 3,
        RightStartPosition = 4,
        RightWidthPostion = 5,
        LowerStartPosition = 6,
        LowerWidthPostion = 7,
        LeftBorderWidth = 8,
        LeftBorderKeystoneArea = 9,
        UpperBorderWidth = 10,
        UpperBorderKeystoneArea = 11,
        RightBorderWidth = 12,
        RightBorderKeystoneArea = 13,
        LowerBorderWidth = 14,
        LowerBorderKeystoneArea = 15,
        LeftAdjustmentBorderWidth = 16,
        UpperAdjustmentBorderWidth = 17,
        RightAdjustmentBorderWidth = 18,
        LowerAdjustmentBorderWidth = 19
    }
    /// <summary>
    /// 輝度むら補正調整点数識別定数
    /// </summary>
    public enum EdgeBlendingBLAdjustmentPointsType
    {
        /// <summary>
        /// 調整点数2
        /// </summary>
        AdjustmentPoints_2 = 0,
        /// <summary>
        /// 調整点数3
        /// </summary>
        AdjustmentPoints_3 = 1,
        /// <summary>
        /// 調整点数5
        /// </summary>
        AdjustmentPoints_5 = 2,
        /// <summary>
        /// 調整点数9
        /// </summary>
        AdjustmentPoints_9 = 3,
        /// <summary>
        /// 調整点数17
        /// </summary>
        AdjustmentPoints_17 = 4,
        /// <summary>
        /// 調整点数33
        /// </summary>
        AdjustmentPoints_33 = 5
    }
    /// <summary>
    /// 黒レベル用色要素種別識別コード
    /// </summary>
    public enum EdgeBlendingColorElementType
    {
        /// <summary>
        /// 赤
        /// </summary>
        R = 0,
        /// <summary>
        /// 緑
        /// </summary>
        G = 1,
        /// <summary>
        /// 青
        /// </summary>
        B = 2,
        /// <summary>
        /// 黒
        /// </summary>
        A = 3
    }
    /// <summary>
    /// OFF is 0; the groups run from 1 to 4.
    /// </summary>
    public enum LintType
    {
        OFF = 0,
        Group_A = 1,
        Group_B = 2,
        Group_C = 3,
        Group_D = 4
    }

    /// <summary>
    /// Edge-blending control modes (EdgeBlendingSetting.ControlMode, an int): 0 blends no edge,
    /// 1 and 2 blend the edges, 3 and up are free shapes.
    /// </summary>
    public static class EBControlMode
    {
        public const int SimpleMode = 0;
    }

    /// <summary>
    /// The same modes as the area pages name them: Native (0) leaves the blending to the device;
    /// Off (1) is set when every enabled area's curve is Disable (SetControlModeValue), and shows
    /// Disable again.
    /// </summary>
    public static class EbControlMode
    {
        public const int Native = 0;
        public const int Off = 1;
    }
}
