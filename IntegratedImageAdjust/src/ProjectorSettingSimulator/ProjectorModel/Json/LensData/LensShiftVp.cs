/*
 * One x/y point in a lens shift list, with both values read as JSON numbers.
 */
using Newtonsoft.Json;

namespace ProjectorSettingSimulator.ProjectorModel.Json.LensData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LensShiftVp
    {
        [JsonProperty]
        public float x;

        [JsonProperty]
        public float y;
    }
}
