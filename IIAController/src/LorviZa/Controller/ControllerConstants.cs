namespace LorviZa.Controller
{
    // Value names the controllers pass to the projector commands and to the geometry info file.
    // No part of the repo defined them; they are written from their callers, with only the
    // members the callers use. Values come from the callers' comments where these state them.

    /// <summary>
    /// Codes written into geoinfo.txt by OutputGeoIniFile.
    /// </summary>
    public static class ServiceDefinitionNo
    {
        public static class CommonDef
        {
            /// <summary>
            /// A content area with this many cameras is a single-camera area.
            /// </summary>
            public enum FIXED_CAMERA_TYPE
            {
                SGL_CAMERA = 1,
            }

            /// <summary>
            /// Line 1: 0 one camera, 1 horizontal, 2 vertical, 3 grid; the same mapping as
            /// CreateAutoScreenProject.
            /// </summary>
            public enum MODE_TYPE
            {
                NOT_USE = 0,
                TWO_BOTH_POSITIONS = 1,
                TWO_ONE_ON_TOP_OF_ANOTHER = 2,
                FOUR = 3,
            }

            public enum CNCT_MODE_TYPE
            {
                FOUR = 0,
                H8 = 1,
                V8 = 2,
                V12 = 3,
            }

            public enum FISHEYE_OPTION_TYPE
            {
                NOT_USE = 0,
                USE = 1,
                FOUR = 2,
            }

            public enum PG_CTRL_TYPE
            {
                CUSTOM_CONVERSION_POINT = 0,
            }
        }
    }

    /// <summary>
    /// ContentsOutlineObject.LayoutType: 0 individual, 1 composite.
    /// </summary>
    public static class ContentsOutlineModel
    {
        public enum LAYOUT_TYPE
        {
            bothside = 0,
            mixed = 1,
        }
    }

    /// <summary>
    /// 0:SUCCESS.
    /// </summary>
    public enum ReturnCode
    {
        SUCCESS = 0,
    }

    /// <summary>
    /// Returned when a command is not sent.
    /// </summary>
    public enum ResultStatus
    {
        FAIL = -1,
    }

    /// <summary>
    /// Returned by the brightness reads while the projector is not connected.
    /// </summary>
    public enum CommandResult
    {
        Idle = -1,
    }

    /// <summary>
    /// The type argument of BaseOptController.SendCommand: 1 clears the queue first, 2 drops
    /// the queued commands of the same type.
    /// </summary>
    public enum CommandType
    {
        Force = 1,
        Immediate = 2,
    }

    /// <summary>
    /// Color matching modes, as valueIdx of COLOR MATCHING RESET MODE.
    /// </summary>
    public enum COLOR_MODE
    {
        THREE_COLORS = 0,
        SEVEN_COLORS = 1,
        MEASURED = 2,
        LUMINANCE_MEASUREMENT = 3,
    }

    /// <summary>
    /// valueName of the COLOR TEMPERATURE values.
    /// </summary>
    public static class LPM_COLOR_TEMPERATURE
    {
        public const string DEFAULT = "DEFAULT";
        public const string USER1 = "USER1";
        public const string USER2 = "USER2";
        public const string DETAIL_SET = "DETAIL_SET";
        public const string HIGH = "HIGH";
        public const string LOW = "LOW";
    }

    public enum QPD_MODE
    {
        OFF = 0,        // SetProjectorQPD(0) switches quad pixel drive off, as the masking page does
        FULLHD = 1,
    }

    public enum GEO_MODE
    {
        CURVEDSCREEN_TYPE3 = 3,
    }

    /// <summary>
    /// GEOMETRY mode: Manual is 2.
    /// </summary>
    public enum GEOModeTypes
    {
        Manual = 2,
    }

    /// <summary>
    /// EDGE BLENDING: on 1, off 0.
    /// </summary>
    public enum EDGEBLENDINGModeTypes
    {
        On = 1,
    }

    /// <summary>
    /// CUSTOM MASKING: off 0.
    /// </summary>
    public enum BLANKINGModeTypes
    {
        Custom = 1,
    }

    /// <summary>
    /// EDGE BLENDING - BLACK LEVEL AREA.
    /// </summary>
    public enum GeometryBlackLevelAreaLink
    {
        OFF = 0,
        ON = 1,
    }

    /// <summary>
    /// PrjsMaskingBitmap.METHOD: bit run-length; any other value is byte run-length.
    /// </summary>
    public enum MaskingMethodValue
    {
        BIT = 1,
    }

    /// <summary>
    /// LensCommand.speedType: 0 absolute position, 1 speed (SHIFT v2), 3 neither supported.
    /// </summary>
    public enum LensSpeedType
    {
        PositionSpeedType = 0,
        SpeedType = 1,
        UnSupportLens = 3,
    }

    /// <summary>
    /// The axis read back by GetLensInfoCmd.
    /// </summary>
    public enum LensPostionKind
    {
        All = 0,
        Horizont = 1,
        Vertical = 2,
    }

    /// <summary>
    /// LensCommand.lLensDirection; direction 1 is the vertical one.
    /// </summary>
    public enum IIAPjLens_Shift_Kind
    {
        LEFT = 0,
        DOWN = 1,
        RIGHT = 2,
    }

    /// <summary>
    /// GetZoomMode: 0 for a stepping motor.
    /// </summary>
    public enum LensZoomModeType
    {
        Stage = 0,
        Continuously = 1,
    }

    /// <summary>
    /// COLOR ABERRATION: 1 on.
    /// </summary>
    public enum LensColorAberrationType
    {
        NotColorAberration = 0,
        ColorAberration = 1,
    }
}
