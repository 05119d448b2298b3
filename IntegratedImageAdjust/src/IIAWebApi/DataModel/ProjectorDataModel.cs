/*
 * Describes a projector's specification. It holds display strings, per-aspect-ratio settings and a
 * list of lens records. Each lens carries its own shift-range polygon points, body vertices and a
 * LensAspectRatio list. Almost every spec value, numeric ones included, is a string, so consumers
 * must parse them. Child rows repeat projectorId and lensId as plain ints, and nothing here checks
 * them against their parent.
 */
using System;
using System.Collections.Generic;

namespace IIAWebApi.DataModel
{
    //映像機構成情報
    // Data model for projector data
    public class ProjectorDataModel
    {
        public string ProjectorShortName { set; get; } = "";    

        /// <summary>
        /// Specification values such as brightness and dimensions are kept as text, so units and
        /// formatting travel inside the string.
        /// </summary>
        public string Based { set; get; } = "";

        public string Dimensions { set; get; } = "";

        public string LensProtrudes { set; get; } =  "";

        public string Panel { set; get; } = "";

        public string Resolution1 { set; get; } = "";

        public string Resolution2 { set; get; } = "";

        public string Brightness { set; get; } = "";

        public string BrightnessText { set; get; } = "";

        public string ContrastRatio { set; get; } = "";

        public string OpticalAxisShift { set; get; } = "";

        /// <summary>
        /// The throw ratio is split into two strings, W and H, both empty by default.
        /// </summary>
        public string LightThrowRatioW { set; get; } = "";

        public string LightThrowRatioH { set; get; } = "";

        public string ProductImage { set; get; } = "";

        public string Portrait { set; get; } = "";

        public string Angle { set; get; } = "";

        public string Curved { set; get; } = "";

        /// <summary>
        /// Aspect-ratio settings and lenses are separate lists; each starts empty.
        /// </summary>
        public List<AspectRatioDataModel> AspectRatio { set; get; } = new List<AspectRatioDataModel>();

        /// <summary>
        /// This list property is lower-camel-cased, unlike the other list on this class.
        /// </summary>
        public List<LensDataModel> lensData { set; get; } = new List<LensDataModel>();
    }

    //アスペクト比別設定
    public class AspectRatioDataModel
    {
        /// <summary>
        /// The aspect ratio number is a string, so ordering by it is textual: "10" sorts before
        /// "9".
        /// </summary>
        public string aspectRatioNo { set; get; } = "";

        public string aspectRatioName {  set; get; } = "";

        public string brightness { set; get; } = "";

        /// <summary>
        /// This projectorId is an int while the parent class has no numeric id, so the link to a
        /// parent is held only here.
        /// </summary>
        public int projectorId { set; get; }

        /// <summary>
        /// The audit timestamps have no initializer and read as DateTime.MinValue when unset, while
        /// the user ids read as "".
        /// </summary>
        public DateTime insertYmd { set; get; }

        public string insertUserId { set; get; } = "";

        public DateTime updateYmd { set; get; }

        public string updateUserId { set; get; } = "";
    }

    //レンズ別設定
    // Data model for lens settings
    public class LensDataModel
    {
        public int projectorId { set; get; }

        /// <summary>
        /// The pair of projectorId and lensId is repeated in the LensShiftVp and PjBody rows.
        /// </summary>
        public int lensId { set; get; }

        public string lensName { set; get; } = "";

        public string throwRatio { set; get; } = "";

        public string fSmall { set; get; } = "";

        public string fBig { set; get; } = "";

        public string diameter { set; get; } = "";

        public string protrudes { set; get; } = "";

        public string weight { set; get; } = "";

        public string lightAxisRatio { set; get; } = "";

        /// <summary>
        /// polygon is a single string on the lens, separate from the LensShiftVp point list below.
        /// </summary>
        public string polygon { set; get; } = "";

        public string shiftDirection { set; get; } = "";

        public string vs1 { set; get; } = "";

        public string vs2 { set; get; } = "";

        public string hs1 { set; get; } = "";

        public string hs2 { set; get; } = "";

        public string lensType { set; get; } = "";

        public string byZoom { set; get; } = "";

        public DateTime insertYmd { set; get; }

        public string insertUserId { set; get; } = "";

        public DateTime updateYmd { set; get; }

        public string updateUserId { set; get; } = "";

        public string productImage { set; get; } = "";

        public string projectionDistanceImage { set; get; } = "";

        public string shiftRangeImage { set; get; } = "";

        public string maxAngleVp { set; get; } = "";

        public string maxAngleVn { set; get; } = "";

        public string maxAngleHp { set; get; } = "";

        public string maxAngleHn { set; get; } = "";

        /// <summary>
        /// These values are strings like the rest of the lens data; no numeric range is enforced
        /// here.
        /// </summary>
        public string minR2byL2 { set; get; } = "";

        public string minR3byL3 { set; get; } = "";

        public string a0 { set; get; } = "";

        public string a3 { set; get; } = "";

        public string l0 { set; get; } = "";

        public string l5 { set; get; } = "";

        public string l6 { set; get; } = "";

        public string lensShiftOffsetV { set; get; } = "";

        /// <summary>
        /// The shift-range points and the body vertices each start as an empty list.
        /// </summary>
        public List<LensShiftVpDataModel> LensShiftVp { set; get; } = new List<LensShiftVpDataModel>();

        public List<PjBodyDataModel> PjBody { set; get; } = new List<PjBodyDataModel>();

        /// <summary>
        /// The lens keeps its own aspect-ratio list, typed LensAspectRatio rather than the
        /// AspectRatioDataModel used on the projector.
        /// </summary>
        public List<LensAspectRatio> AspectRatio { set; get; } = new List<LensAspectRatio>();
    }

    //レンズシフト範囲データモデル                    
    public class LensShiftVpDataModel
    {
        public int projectorId { set; get; }

        public int lensId { set; get; }

        /// <summary>
        /// polygonNo is an int index, while the x and y coordinates are strings that must be parsed
        /// for geometry.
        /// </summary>
        public int polygonNo { set; get; }

        public string x { set; get; } = "";

        public string y { set; get; } = "";

        public DateTime insertYmd { set; get; }

        public string insertUserId { set; get; } = "";

        public DateTime updateYmd { set; get; }

        public string updateUserId { set; get; } = "";
    }

    public class PjBodyDataModel
    {
        public int projectorId { set; get; }

        public int lensId { set; get; }

        /// <summary>
        /// Body vertices add a z coordinate; like x and y it is a string.
        /// </summary>
        public int vertexNo { set; get; }

        public string x { set; get; } = "";

        public string y { set; get; } = "";

        public string z { set; get; } = "";

        public DateTime insertYmd { set; get; }

        public string insertUserId { set; get; } = "";

        public DateTime updateYmd { set; get; }

        public string updateUserId { set; get; } = "";
    }
}
