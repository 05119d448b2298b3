/*
 * Holds one lens entry read from JSON with Newtonsoft.Json. Most values, including distances,
 * angles and image references, are kept as raw strings, so whatever reads them must do the parsing
 * and handle units. Only LensShiftOffsetV, F, f and D are parsed as numbers. Nested arrays carry
 * shift points, x/y/z entries and aspect ratios.
 */
using Newtonsoft.Json;

namespace ProjectorSettingSimulator.ProjectorModel.Json.LensData
{
    /// <summary>
    /// OptIn means only members marked JsonProperty take part, so a new field without the attribute
    /// is ignored by both reading and writing.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class LensParameter
    {
        [JsonProperty]
        public string LensName;

        [JsonProperty]
        public string ThrowRatio;

        [JsonProperty]
        public string f_;

        [JsonProperty]
        public string F_;

        [JsonProperty]
        public string Diameter;

        [JsonProperty]
        public string Weight;

        [JsonProperty]
        public string LightAxisRatio;

        [JsonProperty]
        public string Polygon;

        [JsonProperty]
        public string ShiftDirection;

        /// <summary>
        /// Array fields stay null, not empty, when the key is missing from the JSON.
        /// </summary>
        [JsonProperty]
        public LensShiftVp[] LensShiftVp;

        [JsonProperty]
        public string VS1;

        [JsonProperty]
        public string VS2;

        [JsonProperty]
        public string HS1;

        [JsonProperty]
        public string HS2;

        [JsonProperty]
        public string LensType;

        [JsonProperty]
        public string ByZoom;

        [JsonProperty]
        public string ProductImage;

        [JsonProperty]
        public string ProjectionDistanceImage;

        [JsonProperty]
        public string ShiftRangeImage;

        [JsonProperty]
        public string MaxAngleVp;

        [JsonProperty]
        public string MaxAngleVn;

        [JsonProperty]
        public string MaxAngleHp;

        [JsonProperty]
        public string MaxAngleHn;

        [JsonProperty]
        public string MinR2byL2;

        [JsonProperty]
        public string MinR3byL3;

        [JsonProperty]
        public string A0;

        [JsonProperty]
        public string A3;

        [JsonProperty]
        public string L0;

        [JsonProperty]
        public string L5;

        [JsonProperty]
        public string L6;

        /// <summary>
        /// A missing numeric key deserializes as 0, which callers cannot tell apart from an
        /// explicit zero.
        /// </summary>
        [JsonProperty]
        public float LensShiftOffsetV;

        [JsonProperty]
        public PjBody[] PjBody;

        [JsonProperty]
        public AspectRatio[] AspectRatio;

        [JsonProperty]
        public string ModelPath;

        /// <summary>
        /// F and f, like F_ and f_, differ only by case, and each is written under its exact field
        /// name.
        /// </summary>
        [JsonProperty]
        public float F;

        [JsonProperty]
        public float f;

        [JsonProperty]
        public float D;

        [JsonProperty]
        public string Dimensions;

        [JsonProperty]
        public string MinProjectionDistance;

        [JsonProperty]
        public string MaxProjectionDistance;
    }
}
