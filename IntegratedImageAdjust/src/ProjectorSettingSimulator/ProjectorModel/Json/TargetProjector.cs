/*
 * Json.NET pair of a display name and a model path, with opt-in serialization.
 */
using System;

using Newtonsoft.Json;

namespace ProjectorSettingSimulator.ProjectorModel.Json
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TargetProjector
    {
        [JsonProperty]
        public String Name;

        [JsonProperty]
        public String ModelPath;
    }
}
