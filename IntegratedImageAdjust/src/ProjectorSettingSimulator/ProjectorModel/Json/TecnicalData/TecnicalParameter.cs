/*
 * Technical data of one projector product, deserialized by Json.NET from the object that follows
 * the technical-data marker in the model data file. Opt-in mode means only fields marked
 * [JsonProperty] are read, and a missing key leaves a string null and a float 0. Most values stay
 * as text. PanelSize, Lumen, LumenCenter and NativeAspectRatio are the fields the fisheye parser
 * copies when it merges two models of the same name.
 */
using System;

using Newtonsoft.Json;

namespace ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData
{
    /// <summary>
    /// プロジェクター製品技術情報
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TecnicalParameter
    {
        [JsonProperty]
        public String Based;

        [JsonProperty]
        public String Dimensions;

        [JsonProperty]
        public String LensProtrudes;

        [JsonProperty]
        public String Panel;

        [JsonProperty]
        public String Resolution1;

        [JsonProperty]
        public String Resolution2;

        [JsonProperty]
        public String Brightness;       // 光束文字列

        [JsonProperty]
        public String BrightnessText;   // 光束文字列(テキスト)

        [JsonProperty]
        public String ContrastRatio;    // コントラスト比(string)

        [JsonProperty]
        public String OpticalAxisShift; // レンズシフト情報

        [JsonProperty]
        public String LightThrowRatioW;

        [JsonProperty]
        public String LightThrowRatioH;

        [JsonProperty]
        public String ProductImage;

        [JsonProperty]
        public String Portrait;

        [JsonProperty]
        public String Angle;

        [JsonProperty]
        public String Curved;

        [JsonProperty]
        public AspectRatio[] AspectRatio;

        [JsonProperty]
        public PanelSize PanelSize;                 // パネルサイズ

        /// <summary>
        /// As a float, a quoted number is converted by Json.NET, but non-numeric text throws, and
        /// that empties the parser's whole model list.
        /// </summary>
        [JsonProperty]
        public float Lumen;                         // ルーメン値

        [JsonProperty]
        public float LumenCenter;                   // 中心光束

        [JsonProperty]
        public String NativeAspectRatio;            // ネイティブの比率
    }
}
