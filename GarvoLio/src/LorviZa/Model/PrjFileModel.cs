/*
 * Defines the data shapes for project files. GeoObjFile covers the .obj format, and GeoPrjFile
 * holds one GeoPrjFileFmp entry per projector for the .prj format. PrjsConfig covers the
 * JSON-formatted .prj, and its PROJECTOR_ADDRESS list holds one PrjsListItem per projector
 * address. A PrjsListItem groups per-feature sections for login, projector info, geometry, edge
 * blending, black level, masking, uniformity, brightness, color matching, input signal, picture
 * and setup. The types here carry only properties; those with initializers start as empty objects,
 * and the rest, including every PrjsListItem section, start null.
 */
using GarvoLio.Data;
using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    /// <summary> .obj format </summary>
    [Serializable]
    public class GeoObjFile
    {
        /// <summary>
        /// Every value is an int, including the rotation and flip settings, with no range checks;
        /// the six point properties below start as new instances, so they are non-null until
        /// reassigned.
        /// </summary>
        public int AutoFlag { get; set; }
        public int ScreenType { get; set; }
        public int ProjectionRotation { get; set; }
        public int ContentRotation { get; set; }
        public int HorizontalFlip { get; set; }
        public int VerticalFlip { get; set; }
        public IIAPoint GridSize { get; set; } = new IIAPoint();
        public IIAPoint GUIGridCount { get; set; } = new IIAPoint();
        public IIAPoint ProjectionSize { get; set; } = new IIAPoint();
        public IIAPoint ProjectionPosition { get; set; } = new IIAPoint();
        public IIAPoint Contentsize { get; set; } = new IIAPoint();
        public IIAPoint ContentPosition { get; set; } = new IIAPoint();
    }

    /// <summary> .prj format </summary>
    [Serializable]
    public class GeoPrjFileFmpSetting
    {
        /// <summary> プロジェクターにデータが存在するかどうか </summary>
        public bool hasNode { get; set; }
        /// <summary>
        /// The same settings type is reused for the geometry, black level, edge blending and
        /// masking sections of each projector.
        /// </summary>
        public int ControlMode { get; set; }
        public string FilePath { get; set; } = string.Empty;
    }

    /// <summary> .prj format </summary>
    [Serializable]
    public class GeoPrjFileFmpColorSetting
    {
        /// <summary> プロジェクターにデータが存在するかどうか </summary>
        public bool hasNode { get; set; }
        public int ControlMode { get; set; }
        /// <summary>
        /// Color matching keeps two file paths, one for three-color data and one for seven-color
        /// data, and both start empty.
        /// </summary>
        public string FilePath3Color { get; set; } = string.Empty;
        public string FilePath7Color { get; set; } = string.Empty;
    }

    /// <summary> .prj format </summary>
    [Serializable]
    public class GeoPrjFileFmp
    {
        /// <summary>
        /// Connection details for this projector: address, port, User2 and Password2; none has an
        /// initializer, so the strings start null.
        /// </summary>
        public string ProjectorAddress { get; set; }
        public int Port { get; set; }
        public string User2 { get; set; }
        public string Password2 { get; set; }

        /// <summary>
        /// Twelve properties in this class carry Prop("Check"), from Major through Tbl_Y; LAYOUT_X,
        /// LAYOUT_Y and the connection fields do not.
        /// </summary>
        [Prop("Check")]
        public int Major { get; set; }
        [Prop("Check")]
        public int Minor { get; set; }
        [Prop("Check")]
        public int MajorVersion { get; set; }
        [Prop("Check")]
        public int MinorVersion { get; set; }
        [Prop("Check")]
        public int Panel { get; set; }
        [Prop("Check")]
        public int Screen { get; set; }
        public int LAYOUT_X { get; set; }
        public int LAYOUT_Y { get; set; }
        [Prop("Check")]
        public int Grid_X { get; set; }
        [Prop("Check")]
        public int Grid_Y { get; set; }
        [Prop("Check")]
        public int Resol_X { get; set; }
        [Prop("Check")]
        public int Resol_Y { get; set; }
        [Prop("Check")]
        public int Tbl_X { get; set; }
        [Prop("Check")]
        public int Tbl_Y { get; set; }

        /// <summary>
        /// All five feature sections start as new objects, so each projector entry has them even
        /// when nothing was read into them; check hasNode rather than null.
        /// </summary>
        public GeoPrjFileFmpSetting FMP_GEOMETRY { get; set; } = new GeoPrjFileFmpSetting();
        public GeoPrjFileFmpSetting FMP_BLACKLEVEL { get; set; } = new GeoPrjFileFmpSetting();
        public GeoPrjFileFmpSetting FMP_EDGEBLENDING { get; set; } = new GeoPrjFileFmpSetting();
        public GeoPrjFileFmpSetting FMP_MASKING { get; set; } = new GeoPrjFileFmpSetting();
        public GeoPrjFileFmpColorSetting FMP_COLORMATCHING { get; set; } = new GeoPrjFileFmpColorSetting();
    }

    /// <summary> .prj format </summary>
    [Serializable]
    public class GeoPrjFile
    {
        /// <summary>
        /// The file's format version is held as two ints, followed by the projector list, which
        /// starts empty rather than null.
        /// </summary>
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
        public List<GeoPrjFileFmp> Projector { get; set; } = new List<GeoPrjFileFmp>();
    }


    /// <summary> .prj(json formatted) </summary>
    [Serializable]
    public class PrjsConfig
    {
        /// <summary> prj version ver. 2.8.0.1 os newer check </summary>
        public PrjsVersionNode VERSION { get; set; }
        /// <summary>
        /// Each list entry carries its own PROJECTOR_ADDRESS string next to its sections; both
        /// properties here start null and stay null if their keys are absent.
        /// </summary>
        public List<PrjsListItem> PROJECTOR_ADDRESS { get; set; }
    }

    /// <summary> install version  </summary>
    [Serializable]
    public class PrjsVersionNode
    {
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
    }

    /// <summary> each address setting data  </summary>
    [Serializable]
    public class PrjsListItem
    {
        public string PROJECTOR_ADDRESS { get; set; }
        public PrjsLogin LOGIN { get; set; }
        public PrjsProjectorInfo PROJECTOR { get; set; }
        /// <summary>
        /// Geometry comes in three numbered groups: GEOMETRY_SETTING1 with the _10 sections, 2 with
        /// _20 and 3 with _30. Each group has a main block, a four-corner block, a keystone block
        /// and an other-screen block of the same types.
        /// </summary>
        public PrjsGeometryControl GEOMETRY_SETTING { get; set; }
        public PrjsGeometryMain GEOMETRY_SETTING1 { get; set; }
        public PrjsGeometry4Corner GEOMETRY_4CORNER_SCREEN_10 { get; set; }
        public PrjsGeometryKeystone GEOMETRY_KEYSTONE_SCREEN_10 { get; set; }
        public PrjsGeometryOtherScreen OTHER_SCREEN_10 { get; set; }
        public PrjsGeometryMain GEOMETRY_SETTING2 { get; set; }
        public PrjsGeometry4Corner GEOMETRY_4CORNER_SCREEN_20 { get; set; }
        public PrjsGeometryKeystone GEOMETRY_KEYSTONE_SCREEN_20 { get; set; }
        public PrjsGeometryOtherScreen OTHER_SCREEN_20 { get; set; }
        public PrjsGeometryMain GEOMETRY_SETTING3 { get; set; }
        public PrjsGeometry4Corner GEOMETRY_4CORNER_SCREEN_30 { get; set; }
        public PrjsGeometryKeystone GEOMETRY_KEYSTONE_SCREEN_30 { get; set; }
        public PrjsGeometryOtherScreen OTHER_SCREEN_30 { get; set; }
        /// <summary>
        /// Edge blending has one settings block, four side locations, inside and outside
        /// brightness, one gamma block and four side gamma data blocks. Locations are declared
        /// left, upper, right, lower, but gamma data and black level sides are declared left,
        /// right, upper, lower.
        /// </summary>
        public PrjsEdgeblendSetting EDGEBLEND_SETTING { get; set; }
        public PrjsEdgeblendLocation EDGEBLEND_LOCATION_LEFT { get; set; }
        public PrjsEdgeblendLocation EDGEBLEND_LOCATION_UPPER { get; set; }
        public PrjsEdgeblendLocation EDGEBLEND_LOCATION_RIGHT { get; set; }
        public PrjsEdgeblendLocation EDGEBLEND_LOCATION_LOWER { get; set; }
        public PrjsEdgeblendBright EDGEBLEND_BRIGHT_INSIDE { get; set; }
        public PrjsEdgeblendBright EDGEBLEND_BRIGHT_OUTSIDE { get; set; }
        public PrjsBlacklevelSetting BLACKLEVEL_SETTING { get; set; }
        public PrjsBlacklevelAreaSetting BLACKLEVEL_AREA_SETTING { get; set; }
        public PrjsBlacklevelLocation BLACKLEVEL_LOCATION_LEFT { get; set; }
        public PrjsBlacklevelLocation BLACKLEVEL_LOCATION_RIGHT { get; set; }
        public PrjsBlacklevelLocation BLACKLEVEL_LOCATION_UPPER { get; set; }
        public PrjsBlacklevelLocation BLACKLEVEL_LOCATION_LOWER { get; set; }
        public PrjsEdgeblendGamma EDGEBLEND_GAMMA { get; set; }
        public PrjsEdgeblendGammaData EDGEBLEND_GAMMADATA_LEFT { get; set; }
        public PrjsEdgeblendGammaData EDGEBLEND_GAMMADATA_RIGHT { get; set; }
        public PrjsEdgeblendGammaData EDGEBLEND_GAMMADATA_UPPER { get; set; }
        public PrjsEdgeblendGammaData EDGEBLEND_GAMMADATA_LOWER { get; set; }
        /// <summary>
        /// Masking repeats in three sets, unsuffixed, 2 and 3, and each set has setting, fixed,
        /// free and bitmap blocks.
        /// </summary>
        public PrjsMaskingSetting MASKING_SETTING { get; set; }
        public PrjsMaskingFixed MASKING_FIXED { get; set; }
        public PrjsMaskingFree MASKING_FREE { get; set; }
        public PrjsMaskingBitmap MASKING_BITMAP { get; set; }
        public PrjsMaskingSetting MASKING_SETTING2 { get; set; }
        public PrjsMaskingFixed MASKING_FIXED2 { get; set; }
        public PrjsMaskingFree MASKING_FREE2 { get; set; }
        public PrjsMaskingBitmap MASKING_BITMAP2 { get; set; }
        public PrjsMaskingSetting MASKING_SETTING3 { get; set; }
        public PrjsMaskingFixed MASKING_FIXED3 { get; set; }
        public PrjsMaskingFree MASKING_FREE3 { get; set; }
        public PrjsMaskingBitmap MASKING_BITMAP3 { get; set; }
        /// <summary>
        /// Uniformity, brightness, color matching, external signal, picture and projector setup
        /// appear once per item, not once per screen group.
        /// </summary>
        public PrjsUniformitySetting UNIFORMITY_SETTING { get; set; }
        public PrjsUniformityBackgrund UNIFORMITY_BACKGRUND { get; set; }
        public PrjsBrightness BRIGHTNESS { get; set; }
        public PrjsColorMatching COLOR_MATCHING { get; set; }
        public PrjsInputSignal EXTERNAL_SIGNAL { get; set; }
        public PrjsPicture PICTURE { get; set; }
        public PrjsProjectorSetup PROJECTOR_SETUP { get; set; }
    }

    /// <summary> FMP port Login </summary>
    [Serializable]
    public class PrjsLogin
    {
        public int Port { get; set; }
        public string User2 { get; set; }
        public string Password2 { get; set; }
    }

    /// <summary> FMP layout, projector data </summary>
    [Serializable]
    public class PrjsProjectorInfo
    {
        /// <summary>
        /// Projector identity and layout numbers; ExtId has no counterpart in GeoPrjFileFmp, which
        /// instead adds LAYOUT_X/Y and Tbl_X/Y.
        /// </summary>
        public int Major { get; set; }
        public int Minor { get; set; }
        public int ExtId { get; set; }
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
        public int Panel { get; set; }
        public int Screen { get; set; }
        public int Grid_X { get; set; }
        public int Grid_Y { get; set; }
        public int Resol_X { get; set; }
        public int Resol_Y { get; set; }
    }


    /// <summary> Geometry: top level control mode  </summary>
    [Serializable]
    public class PrjsGeometryControl
    {
        /// <summary> top level control mode, 0:4 corner, 1:keystone, 2:flexible </summary>
        public int ControlMode { get; set; }
    }

    /// <summary> Geometry [screen number][screen type]</summary>
    [Serializable]
    public class PrjsGeometryMain
    {
        /// <summary>
        /// One main geometry block per screen group; StoredDateTime is a long, while every other
        /// value is an int.
        /// </summary>
        public int Screen { get; set; }
        public int CheckMode { get; set; }
        public int Smoothing { get; set; }
        public int MovingArea { get; set; }
        public int GUIGridCount_X { get; set; }
        public int GUIGridCount_Y { get; set; }
        public int UserSquareGrid { get; set; }
        public long StoredDateTime { get; set; }
    }

    /// <summary> Geometry [screen number][screen type] </summary>
    [Serializable]
    public class PrjsGeometry4Corner
    {
        /// <summary>
        /// Four-corner geometry values, all ints: left and right, upper and lower corner X/Y pairs,
        /// shift, arc and linearity values, and a pincushion value for each of the four sides.
        /// </summary>
        public int ControlMode { get; set; }
        public int Angle { get; set; }
        public int Azimuth { get; set; }
        public int Flattening { get; set; }
        public int H_shift { get; set; }
        public int hHArc { get; set; }
        public int LeftLowX { get; set; }
        public int LeftLowY { get; set; }
        public int LeftUpX { get; set; }
        public int LeftUpY { get; set; }
        public int Pitching { get; set; }
        public int RightLowX { get; set; }
        public int RightLowY { get; set; }
        public int RightUpX { get; set; }
        public int RightUpY { get; set; }
        public int LinearityX { get; set; }
        public int LinearityY { get; set; }
        public int Rolling { get; set; }
        public int Screen { get; set; }
        public int SShape { get; set; }
        public int Th { get; set; }
        public int V_shift { get; set; }
        public int VArc { get; set; }
        public int W { get; set; }
        public int PincushionUpper { get; set; }
        public int PincushionLower { get; set; }
        public int PincushionLeft { get; set; }
        public int PincushionRight { get; set; }
    }
}
