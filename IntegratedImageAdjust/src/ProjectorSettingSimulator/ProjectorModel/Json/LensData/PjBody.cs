/*
 * One x, y, z entry read from JSON; each coordinate stays a string, so callers must parse it.
 */
using Newtonsoft.Json;

namespace ProjectorSettingSimulator.ProjectorModel.Json.LensData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PjBody
    {
        [JsonProperty]
        public string x;

        [JsonProperty]
        public string y;

        [JsonProperty]
        public string z;
    }
}
