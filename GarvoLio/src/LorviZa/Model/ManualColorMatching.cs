/*
 * Groups the manual color matching state: three-color and seven-color data, measurement data, a
 * mode and a reset mode. Each object field starts as a new instance, so it is non-null until it is
 * reassigned.
 */
using GarvoLio.Data;
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class ManualColorMatching
    {
        #region [field]

        Colors3 _colorData3 = new Colors3();
        Colors7 _colorData7 = new Colors7();
        Measurement _measure = new Measurement();        // ColorChecker情報
		int _mode;
        int _resetMode;
        #endregion

        #region [property]

#pragma warning disable 0108
        public int Mode { get => _mode; set => _mode = value; }
#pragma warning restore 0108
        public Colors3 ColorData3 { get => _colorData3; set => _colorData3 = value; }
        public Colors7 ColorData7 { get => _colorData7; set => _colorData7 = value; }
        public Measurement Measure { get => _measure; set => _measure = value; }
        public int ResetMode { get => _resetMode; set => _resetMode = value; }

        #endregion

    }
}
