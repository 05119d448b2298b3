/*
 * Panel diagonal, width and height as floats; Json.NET leaves a field at 0 when its key is absent.
 */
using Newtonsoft.Json;

namespace ProjectorSettingSimulator.ProjectorModel.Json.TecnicalData
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PanelSize
    {
        [JsonProperty]
        public float diagonal;

        [JsonProperty]
        public float width;

        [JsonProperty]
        public float height;
    }
}
