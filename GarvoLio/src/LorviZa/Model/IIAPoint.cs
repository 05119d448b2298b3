/*
 * A serializable 2D point with two double coordinates, both 0.0 at first; JSON conversion of X and
 * Y goes through DoubleNormalConverter.
 */
using Newtonsoft.Json;
using GarvoLio.Data;
using System;
using System.Xml.Serialization;

namespace LorviZa.Model
{
    [Serializable]
    public class IIAPoint
    {
        private double _x = 0.0;
        private double _y = 0.0;

        [JsonConverter(typeof(DoubleNormalConverter))]
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }
        [JsonConverter(typeof(DoubleNormalConverter))]
        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }
        /// <summary>
        /// ڈ‘•ژ‌‚جDeepCopy
        /// </summary>
        public IIAPoint DeepClone()
        {
            // MemberwiseClone is a full copy here because both fields are value types, so the copy
            // shares nothing with the source.
            return (IIAPoint)this.MemberwiseClone();
        }
    }
}
