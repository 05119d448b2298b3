/*
 * Pairs one MeasurementData with one TargetData; both start as new instances, so neither is null
 * unless a setter assigns null.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class Measurement
    {
        private MeasurementData _measureData = new MeasurementData();
        public MeasurementData MeasureData
        {
            get { return _measureData; }
            set { _measureData = value; }
        }
        private TargetData _tarData = new TargetData();
        public TargetData TarData
        {
            get { return _tarData; }
            set { _tarData = value; }
        }

        /// <summary>
        /// ڈ‘•ژ‌‚جDeepCopy
        /// </summary>
        public Measurement DeepClone()
        {
            Measurement clone = (Measurement)this.MemberwiseClone();
            // MemberwiseClone alone would leave the clone sharing both objects with the source;
            // these two calls give it its own copies, and a null member throws here.
            clone.MeasureData = MeasureData.DeepClone();
            clone.TarData = TarData.DeepClone();
            return clone;
        }
    }
}
