/*
 * Json.NET model of one projector model, holding its name, technical data and lens list; opt-in
 * mode reads and writes only the three [JsonProperty] fields.
 */
using System;

using ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData;
using ProjectorSettingSimulator.ProjectorModel.Json.LensData;
using Newtonsoft.Json;

namespace ProjectorSettingSimulator.ProjectorModel.Json
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ModelParameter
    {
        [JsonProperty]
        public String ModelName;

        [JsonProperty]
        public TecnicalParameter TecnicalParameter;

        /// <summary>
        /// The fisheye parser fills this from the model data file, then Combine can append lenses
        /// from a later model with the same name.
        /// </summary>
        [JsonProperty]
        public LensParameter[] LensParameters;
    }
}
