/*
 * Holds one color adjustment entry: a picture mode name, an int mode, a brightness value,
 * seven-color data and two measurements. All nested objects start non-null, and DeepClone returns
 * a copy whose nested objects are separate from the original's.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 自動色調整個体情報
    /// </summary>
    [Serializable]
    public class ColorIndividualInfo
    {
        #region Field
        private string _pictureMode = string.Empty;
        private int _mode = 0;
        private int _pjBrightness = 0;
        private Colors7 _colorData7 = new Colors7();
        private Measurement _userMeasure = new Measurement();
        private Measurement _uncorrectedMeasured = new Measurement();
        #endregion Field

        public int Mode { get => _mode; set => _mode = value; }
        public string PictureMode { get => _pictureMode; set => _pictureMode = value; }
        public int PjBrightness { get => _pjBrightness; set => _pjBrightness = value; }
        public Colors7 ColorData7 { get => _colorData7; set => _colorData7 = value; }
        public Measurement UserMeasure { get => _userMeasure; set => _userMeasure = value; }
        public Measurement UncorrectedMeasured { get => _uncorrectedMeasured; set => _uncorrectedMeasured = value; }

        public ColorIndividualInfo DeepClone()
        {
            // MemberwiseClone alone would leave ColorData7 and both Measurement objects shared, so
            // each is replaced by its own DeepClone. Mode, PjBrightness and the immutable
            // PictureMode string need no further copying.
            ColorIndividualInfo copy = (ColorIndividualInfo)this.MemberwiseClone();
            copy.ColorData7 = this.ColorData7.DeepClone();
            copy.UserMeasure = this.UserMeasure.DeepClone();
            copy.UncorrectedMeasured = this.UncorrectedMeasured.DeepClone();
            return copy;
        }
    }
}
