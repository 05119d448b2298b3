/*
 * Holds one entry cut from the model data file; without opt-in mode every public field, ParamName
 * included, takes part in Json.NET serialization.
 */
using System;

using ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData;
using ProjectorSettingSimulator.ProjectorModel.Json.LensData;
using Newtonsoft.Json;

namespace ProjectorSettingSimulator.ProjectorModel.Json
{
    public class ProjectorParameter
    {
        public String ParamName;

        [JsonProperty]
        public TecnicalParameter TecnicalParameter;

        [JsonProperty]
        public LensParameter[] LensParameter;
    }
}
