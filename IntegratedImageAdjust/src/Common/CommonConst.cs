/*
 * Holds the shared compile-time constants of the application: file names and extensions, screen
 * and panel sizes, object count caps, network and lens timing values, and a set of numeric uint
 * codes for edge-blending and black-level settings. Being const, every value is copied into each
 * assembly that reads it at build time, so a change here reaches dependent assemblies only after
 * they are rebuilt.
 */
namespace LorviZa.Common
{
    /// <summary>
    /// CommonConst class
    /// </summary>
    public class CommonConst
    {

        public const string COMPANY_NAME = "Lorvolin";
        public const string APP_SETTING_FILE = "Application_Setting.Json";
        public const string APP_NAME = "Visual Software Suite";
        public const string SIMPLE_APP_NAME = "IIA";
        /// <summary>
        /// The extension includes its leading dot, the same form Path.GetExtension returns, so the
        /// two can be compared directly.
        /// </summary>
        public const string FILE_EXNAME = ".iia";
        /// <summary>
        /// The value ends in a space, which stays part of any title built by appending to it.
        /// </summary>
        public const string APP_TITLE = "New Project ";
        public const string COPYRIGHT_NAME = "(C) Lorvolin Projector & Display Corporation";
        public const string COPYRIGHT_DATE_START = "2024";
        public const string COPYRIGHT_DATE_END = "2026";
        public const string SPECIAL_VERSION_NAME = "VSS";
        public const string SPECIAL_VERSION = "1.00";
        public const string SPLIT_CSV_CHAR = ",";
        public const int READ_CSV_VALID_POINT_COLUMN = 4;
        public const int READ_CSV_VALID_POINT_X = 0;
        public const int READ_CSV_VALID_POINT_Y = 1;
        /// <summary>
        /// A string rather than an int, so it cannot be compared with a parsed number without
        /// conversion; as text, " 1" or "1.0" would not equal it.
        /// </summary>
        public const string READ_CSV_IS_VALID_POINT = "1";

        public const string SECRET_KEY_VER = "<SECRET_KEY_VER>";
        public const string SECRET_KEY_DATE = "<SECRET_KEY_DATE>";
        public const string SECRET_KEY_FIX = "<SECRET_KEY_FIX>";
        /// <summary>
        /// Built by compile-time concatenation of the three parts in the order VER, DATE, FIX;
        /// changing any part, or that order, changes the combined key.
        /// </summary>
        public const string SECRET_KEY = SECRET_KEY_VER + SECRET_KEY_DATE + SECRET_KEY_FIX;

        public const string ACTIVATION_FILE_NAME = "activation.Json";
        public const string ACTIVATION_CONFIG_FILE_NAME = "config.Json";

        /// <summary>
        /// プロジェクト保存ファイル拡張子
        /// </summary>
        public const string SAVE_PROJECT_VSSSIM = ".vsssim";
        /// <summary>
        /// Like SAVE_PROJECT_VSSSIM and FILE_EXNAME, these extensions include the leading dot.
        /// </summary>
        public const string SAVE_PROJECT_VSSOS = ".vssos";
        public const string SAVE_PROJECT_VSSCMS = ".vsscms";

        public const string SAVE_PROJECT_RECENTLYOPENED = "RecentlyOpened.Json";

        public const string INTERNAL_FOLDER_NAME = "VisualSoftwareSuite";

        /// <summary>
        /// Kept as a string so the leading zero survives; as a number it would collapse to 0.
        /// </summary>
        public const string COMPANY_ID = "00";
        /// <summary>
        /// Ports are stored as strings and must be parsed before use as numeric ports; both values
        /// lie inside the 0–65535 port range.
        /// </summary>
        public const string INNER_PORT = "60000";
        public const string OUTER_PORT = "30000";
        public const string DRSERVER_APPNAME = "IIACMSRoutingServer.exe";

        //Screen resolution
        public const double SCREEN_WIDTH = 1920;
        /// <summary>
        /// SCREEN_WIDTH and SCREEN_HEIGHT give a 16:9 size, exactly half of the _DEF size on each
        /// axis (1920 × 2 = 3840, 1080 × 2 = 2160).
        /// </summary>
        public const double SCREEN_HEIGHT = 1080;

        public const double SCREEN_WIDTH_DEF = 3840;
        public const double SCREEN_HEIGHT_DEF = 2160;
        /// <summary>
        /// The _REDUCE size keeps 16:9: 2720 / 3840 and 1530 / 2160 both equal 17/24, about 0.708,
        /// so scaling from _DEF to this size does not distort the aspect.
        /// </summary>
        public const double SCREEN_WIDTH_REDUCE = 2720;
        public const double SCREEN_HEIGHT_REDUCE = 1530;
        /// <summary>
        /// The _ALL size, 800 by 900, is taller than it is wide and does not share the 16:9 shape
        /// of the other screen sizes.
        /// </summary>
        public const double SCREEN_WIDTH_ALL = 800;
        public const double SCREEN_HEIGHT_ALL = 900;

        /// <summary>
        /// float min width
        /// </summary>
        public const double FMP_MIN_WIDTH_FIX = 100;
        /// <summary>
        /// float min height
        /// </summary>
        public const double FMP_MIN_HEIGHT_FIX = 100;
        /// <summary>
        /// float pjLayout min width
        /// </summary>
        public const double FMP_PJLAYOUT_MIN_WIDTH_FIX = 480;
        /// <summary>
        /// float pjLayout min height
        /// </summary>
        public const double FMP_PJLAYOUT_MIN_HEIGHT_FIX = 270;
        /// <summary>
        /// float contents min width
        /// </summary>
        public const double FMP_CONTENTS_MIN_WIDTH_FIX = 240;
        /// <summary>
        /// float contents min height
        /// </summary>
        public const double FMP_CONTENTS_MIN_HEIGHT_FIX = 180;

        public const double CONTENTS_PANEL_SCALE = 0.131;
        public const string IMAGE_PAHT_GEO = @"pack://application:,,,/Resources/geopro.png";

        public const int MAX_NAMEINT = 99;
        public const string APP_INI_FILE = @"vsssclient.ini";
        public const string CMD_JSON_FILE = @"pjCommand.Json";

        public const int CONTENTSAREA_MEDIA_NUM = 99;
        public const int CONTENTSAREA_PROJECTOR_NUM = 99;
        public const int MEDIA_NUM = 99;
        public const int PROJECTOR_NUM = 99;
        public const int CAMERA_NUM = 99;
        public const int LIGHT_NUM = 99;
        public const int STRUCTURE_NUM = 99;
        /// <summary>
        /// Every cap in this group is 99 except import objects, which are capped at 9.
        /// </summary>
        public const int IMPORT_OBJ_NUM = 9;
        public const int LEDDISPLAY_OBJ_NUM = 99;
        public const int COLLECTION_NUM = 99;

        public const string CMS_FOLDER = "CmsFolder";
        public const string WORK_FOLDER = "WorkFolder";

        public const int LENS_LONG_PRESS_TIMES_COUNT = 5;
        /// <summary>
        /// Units are not stated here; LENS_EXIST_COMMAND_TIMEOUT (100) is twenty times the base
        /// value of 5, and the home and calibration values, 20 and 30, lie between them.
        /// </summary>
        public const int LENS_EXIST_COMMAND_TIMEOUT = 100;
        public const int LENS_NOT_EXIST_COMMAND_HOME_TIMEOUT = 20;
        public const int LENS_NOT_EXIST_COMMAND_CALIBRATION_TIMEOUT = 30;
        public const int LENS_NOT_EXIST_COMMAND_BASE_TIMEOUT = 5;
        /// <summary>
        /// A placeholder of three dashes; being non-empty, it is not caught by string.IsNullOrEmpty
        /// checks.
        /// </summary>
        public const string CONTENTSLAYOUT_PROJECTOR_CONTENTNAME_DEFAULT = "---";

        public const int RESOLUTION_WIDTH_FULLHD = 1920;
        public const int RESOLUTION_HEIGHT_FULLHD = 1080;
        /// <summary>
        /// WUXGA shares the 1920 width with FULLHD and differs only in height (1200 against 1080),
        /// so width alone cannot tell the two apart.
        /// </summary>
        public const int RESOLUTION_WIDTH_WUXGA = 1920;
        public const int RESOLUTION_HEIGHT_WUXGA = 1200;
        /// <summary>
        /// 4KUHD is exactly twice FULLHD on each axis and equals SCREEN_WIDTH_DEF and
        /// SCREEN_HEIGHT_DEF in value, though those are double and these int.
        /// </summary>
        public const int RESOLUTION_WIDTH_4KUHD = 3840;
        public const int RESOLUTION_HEIGHT_4KUHD = 2160;

        /// <summary>
        /// Written 0000, but C# has no octal literals, so the value is plain 0. The uint codes that
        /// follow are all distinct; their leading digit is 1 for EB_ names and 2 for BL_ names,
        /// with EDGE_BLENDING and BLACK_LEVEL at 10000 and 20000.
        /// </summary>
        public const uint EB_BL_ALL = 0000;
        public const uint EDGE_BLENDING = 10000;
        public const uint BLACK_LEVEL = 20000;
        public const uint EB_SETTING_CONTROLMODE = 11101;
        public const uint EB_SETTING_MARKER = 11102;
        public const uint BL_SETTING_BLACKLEVELAREA = 21101;
        public const uint BL_SETTING_CONTROLMODE = 21102;

        public const uint BL_BRIGHT_INSIDE_RESET = 22100;
        public const uint BL_BRIGHT_INSIDE_INTERLOCKED = 22101;
        public const uint BL_BRIGHT_INSIDE_COLOR = 22102;

        public const uint BL_BRIGHT_OUTSIDE_RESET = 23100;
        public const uint BL_BRIGHT_OUTSIDE_INTERLOCKED = 23101;
        public const uint BL_BRIGHT_OUTSIDE_COLOR = 23102;

        //EB - Left
        public const uint EB_GAMMA_L = 12101;
        /// <summary>
        /// In each side group from here on, the hundreds digit follows the side in the name: 1 for
        /// L, 2 for T, 3 for R, 4 for B, as in EB_GAMMA_L 12101 against EB_GAMMA_T 12201.
        /// </summary>
        public const uint EB_GAMMA_T = 12201;
        public const uint EB_GAMMA_R = 12301;
        public const uint EB_GAMMA_B = 12401;


        public const uint EB_LOCATION_L_ENABLE = 13101;
        public const uint EB_LOCATION_L_START = 14101;
        public const uint EB_LOCATION_L_WIDTH = 14102;

        public const uint BL_EBLOCATION_L_RESET = 24100;
        public const uint BL_EBLOCATION_L_OUTSIDEAREA = 24101;
        public const uint BL_EBLOCATION_L_KEYSTONEAREA = 24102;
        /// <summary>
        /// Within a location group, the tens digit sets the color sub-items (x10 reset, x11
        /// interlocked, x12 color) apart from the area items numbered from x00.
        /// </summary>
        public const uint BL_EBLOCATION_L_COLOR_RESET = 24110;
        public const uint BL_EBLOCATION_L_INTERLOCKED = 24111;
        public const uint BL_EBLOCATION_L_COLOR = 24112;

        //EB - Top
        public const uint EB_LOCATION_T_ENABLE = 13201;
        public const uint EB_LOCATION_T_START = 14201;
        public const uint EB_LOCATION_T_WIDTH = 14202;

        public const uint BL_EBLOCATION_T_RESET = 24200;
        public const uint BL_EBLOCATION_T_OUTSIDEAREA = 24201;
        public const uint BL_EBLOCATION_T_KEYSTONEAREA = 24202;
        public const uint BL_EBLOCATION_T_COLOR_RESET = 24210;
        public const uint BL_EBLOCATION_T_INTERLOCKED = 24211;
        public const uint BL_EBLOCATION_T_COLOR = 24212;
        //EB - Right
        public const uint EB_LOCATION_R_ENABLE = 13301;
        public const uint EB_LOCATION_R_START = 14301;
        public const uint EB_LOCATION_R_WIDTH = 14302;

        public const uint BL_EBLOCATION_R_RESET = 24300;
        public const uint BL_EBLOCATION_R_OUTSIDEAREA = 24301;
        public const uint BL_EBLOCATION_R_KEYSTONEAREA = 24302;
        public const uint BL_EBLOCATION_R_COLOR_RESET = 24310;
        public const uint BL_EBLOCATION_R_INTERLOCKED = 24311;
        public const uint BL_EBLOCATION_R_COLOR = 24312;

        //EB - Bottom
        public const uint EB_LOCATION_B_ENABLE = 13401;
        public const uint EB_LOCATION_B_START = 14401;
        public const uint EB_LOCATION_B_WIDTH = 14402;

        public const uint BL_EBLOCATION_B_RESET = 24400;
        public const uint BL_EBLOCATION_B_OUTSIDEAREA = 24401;
        public const uint BL_EBLOCATION_B_KEYSTONEAREA = 24402;
        public const uint BL_EBLOCATION_B_COLOR_RESET = 24410;
        public const uint BL_EBLOCATION_B_INTERLOCKED = 24411;
        public const uint BL_EBLOCATION_B_COLOR = 24412;

        //BL - Left
        public const uint BL_BLLOCATION_L_RESET = 25100;
        public const uint BL_BLLOCATION_L_BLACKBORDERWIDTH = 25101;
        public const uint BL_BLLOCATION_L_FREESHAPE = 25102;
        public const uint BL_BLLOCATION_L_ADJUSTMENTPOINTS = 25103;
        /// <summary>
        /// BLLOCATION groups have two more area items than EBLOCATION groups, running up to x04 for
        /// the point entry.
        /// </summary>
        public const uint BL_BLLOCATION_L_POINT = 25104;
        public const uint BL_BLLOCATION_L_COLOR_RESET = 25110;
        public const uint BL_BLLOCATION_L_INTERLOCKED = 25111;
        public const uint BL_BLLOCATION_L_COLOR = 25112;


        //BL - Top
        public const uint BL_BLLOCATION_T_RESET = 25200;
        public const uint BL_BLLOCATION_T_BLACKBORDERWIDTH = 25201;
        public const uint BL_BLLOCATION_T_FREESHAPE = 25202;
        public const uint BL_BLLOCATION_T_ADJUSTMENTPOINTS = 25203;
        public const uint BL_BLLOCATION_T_POINT = 25204;
        public const uint BL_BLLOCATION_T_COLOR_RESET = 25210;
        public const uint BL_BLLOCATION_T_INTERLOCKED = 25211;
        public const uint BL_BLLOCATION_T_COLOR = 25212;

        //BL - Right
        public const uint BL_BLLOCATION_R_RESET = 25300;
        public const uint BL_BLLOCATION_R_BLACKBORDERWIDTH = 25301;
        public const uint BL_BLLOCATION_R_FREESHAPE = 25302;
        public const uint BL_BLLOCATION_R_ADJUSTMENTPOINTS = 25303;
        public const uint BL_BLLOCATION_R_POINT = 25304;
        public const uint BL_BLLOCATION_R_COLOR_RESET = 25310;
        public const uint BL_BLLOCATION_R_INTERLOCKED = 25311;
        public const uint BL_BLLOCATION_R_COLOR = 25312;

        //BL - Bottom
        public const uint BL_BLLOCATION_B_RESET = 25400;
        public const uint BL_BLLOCATION_B_BLACKBORDERWIDTH = 25401;
        public const uint BL_BLLOCATION_B_FREESHAPE = 25402;
        public const uint BL_BLLOCATION_B_ADJUSTMENTPOINTS = 25403;
        public const uint BL_BLLOCATION_B_POINT = 25404;
        public const uint BL_BLLOCATION_B_COLOR_RESET = 25410;
        public const uint BL_BLLOCATION_B_INTERLOCKED = 25411;
        public const uint BL_BLLOCATION_B_COLOR = 25412;

        public const int TO_UNITY_SCALE_PERCENTAGE = 10;
    }
}
