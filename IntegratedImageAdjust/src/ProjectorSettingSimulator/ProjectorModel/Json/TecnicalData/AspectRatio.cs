/*
 * One aspect ratio name with its brightness, both kept as text; only these two fields serialize.
 */
using System;
using Newtonsoft.Json;

namespace ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AspectRatio
    {
        [JsonProperty]
        public String AspectRatioName;

        [JsonProperty]
        public String Brightness;
    }
}
