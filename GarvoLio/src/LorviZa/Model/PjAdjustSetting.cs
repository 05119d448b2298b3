/*
 * Per-projector adjustment record: lens shift, focus and zoom with their limits, rotation,
 * projection and save-slot indexes, flip type and switch states, plus optional adjustment
 * histories. Properties marked NullValueHandling.Ignore are left out of the JSON when they are
 * null, so a saved record lists only the histories that exist, and a loaded record without them
 * keeps its initial value.
 */
using Newtonsoft.Json;
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PjAdjustSetting
    {
        public int LensShift { get; set; } = 0;
        public int LensFocus { get; set; } = 0;
        public double LensShiftV { get; set; } = 0;
        public double LensShiftVMax { get; set; } = 0;
        public double LensShiftVMin { get; set; } = 0;
        public double LensShiftH { get; set; } = 0;
        public double LensShiftHMax { get; set; } = 0;
        public double LensShiftHMin { get; set; } = 0;
        public double LensZoom { get; set; } = 0;
        public double LensZoomMax { get; set; } = 0;
        public double LensZoomMin { get; set; } = 0;
        public int LensRotate { get; set; } = 0;
        public double DistanceMin { get; set; } = 0;
        public int ProjectionMethod { get; set; } = 0;
        public int GeoSaveInIndex { get; set; } = 0;
        public int MaskSaveInIndex { get; set; } = 0;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public WarpAdjustData[] WarpAdjustDataList { get; set; } = new WarpAdjustData[3];
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public MaskAdjustData[] MaskAdjustDataList { get; set; } = new MaskAdjustData[3];
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public EdgeBlendingAdjustData EbHistory { get; set; } = null;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public WhiteBalanceAdjustData WbHistory { get; set; } = null;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ColorMatchingAdjustData CmHistory { get; set; } = null;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public BlackLevelAdjustData BlHistory { get; set; } = null;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public UniformityAdjustData[] UniHistoryList { get; set; } = null;
        public FlipTypes FlipType { get; set; }
        public bool GeoSaveInIndexEnable { get; set; }
        public bool GeoSwitchState { get; set; } = false;
        public bool BlendSwitchState { get; set; } = false;
        public bool MaskSwitchState { get; set; } = false;
        /// <summary>
        /// The three Orig flags are separate fields from the matching switch states, and nothing
        /// here copies values between them.
        /// </summary>
        public bool OrigGeoSwitchState { get; set; } = false;
        public bool OrigBlendSwitchState { get; set; } = false;
        public bool OrigMaskSwitchState { get; set; } = false;
    }
}
