/*
 * Groups one FMP object's id with optional adjustment histories for warp, mask, edge blending,
 * white balance, color matching, black level and uniformity.
 */
using LorviZa.Model;
using System;
using Newtonsoft.Json;

namespace GarvoLio.Data
{
    [Serializable]
    public class FmpAdjustSetting
    {
        public string fmpObjId { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore leaves a null history out of the JSON output and skips a null
        /// JSON value on read; fmpObjId has no such setting and is written even when null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public WarpAdjustData warpHistory { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public MaskAdjustData maskHistory { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public EdgeBlendingAdjustData ebHistory { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public WhiteBalanceAdjustData wbHistory { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ColorMatchingAdjustData cmHistory { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public BlackLevelAdjustData blHistory { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public UniformityAdjustData uniHistory { get; set; }
    }
}
