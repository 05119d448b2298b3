/*
 * Describes a camera for JSON data, extending GeneralObject: a name, a camera type, its lenses,
 * sensor size and pixel counts, plus device id and address strings.
 */
using Newtonsoft.Json;
using LorviZa.Model;
using System;
using System.Collections.Generic;

namespace GarvoLio.Data
{
    [Serializable]
    public class Camera3DInformation : GeneralObject
    {
        /// <summary>
        /// The JSON key here is lowercase "name", unlike the other mapped keys, which match their
        /// property names.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /* カメラタイプ */
        [JsonProperty("CameraTypes")]
        public CameraTypes CameraTypes { get; set; }

        /* レンズ一覧 */
        [JsonProperty("Lenses")]
        public List<lens3DInformation> Lenses { get; set; }

        /* 撮像素子サイズX */
        [JsonProperty("SensorSizeX")]
        public float SensorSizeX { get; set; }

        /* 撮像素子サイズY */
        [JsonProperty("SensorSizeY")]
        public float SensorSizeY { get; set; }

        /* 撮像解像度X */
        [JsonProperty("PixelCountX")]
        public float PixelCountX { get; set; }

        /* 撮像解像度Y */
        [JsonProperty("PixelCountY")]
        public float PixelCountY { get; set; }

        [JsonProperty("Format")]
        public float Format { get; set; }

        /// <summary>
        /// DeviceId and IpAddress carry no JsonProperty, so Newtonsoft uses the property name
        /// itself as the key.
        /// </summary>
        public string DeviceId { get; set; }

        public string IpAddress { get; set; }
    }
}
