/*
 * Describes one lens for JSON data: its name, scale interval, wide and tele focal lengths, blade
 * count and a fisheye flag.
 */
using Newtonsoft.Json;
using LorviZa.Model;
using System;

namespace GarvoLio.Data
{
    /// <summary>
    /// Only LensName maps to a different JSON key, "Name"; the others use keys equal to their
    /// property names. BladeCount is stored as a float, not an int.
    /// </summary>
    [Serializable]
    public class lens3DInformation
    {


        /// <summary>
        /// レンズ名称
        /// </summary>
        [JsonProperty("Name")]
        public string LensName { get; set; }

        /// <summary>
        /// レンズ目盛間隔
        /// </summary>
        [JsonProperty("ScaleInterval")]
        public float ScaleInterval { get; set; }

        /// <summary>
        /// レンズ焦点距離（広角端）
        /// </summary>
        [JsonProperty("FocalLengthWide")]
        public float FocalLengthWide { get; set; }

        /// <summary>
        /// レンズ焦点距離（望遠端）
        /// </summary>
        [JsonProperty("FocalLengthTele")]
        public float FocalLengthTele { get; set; }

        /// <summary>
        /// レンズ絞り羽根枚数
        /// </summary>
        [JsonProperty("BladeCount")]
        public float BladeCount { get; set; }

        /// <summary>
        /// レンズが魚眼かどうか
        /// </summary>
        [JsonProperty("FishEye")]
        public bool FishEye { get; set; }
    }
}
