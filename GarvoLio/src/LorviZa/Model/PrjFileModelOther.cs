using System;

namespace LorviZa.Model
{
    /// <summary> [screen number][screen type] </summary>
    [Serializable]
    public class PrjsUniformitySetting
    {
        /// <summary>
        /// The misspelt name matches the stored key and must not be corrected.
        /// </summary>
        public int Mode { get; set; }
        /// <summary> 
        /// Measure を行なったかどうか 
        /// （行うと非ゼロ、OFFまたは設定消失で 0になる）
        /// </summary>
        public int IsMesured { get; set; }
    }

    /// <summary> [screen number][screen type] </summary>
    [Serializable]
    public class PrjsUniformityBackgrund
    {
        /// <summary>
        /// These are integer levels with no range checked here.
        /// </summary>
        public int BackgroundBrightness { get; set; }
        public int BackgroundChrominance { get; set; }
    }

    /// <summary> bright </summary>
    [Serializable]
    public class PrjsBrightness
    {
        /// <summary> backlight </summary>
        public int Backlight { get; set; }
        /// <summary> bright red channel </summary>
        public int RedChannel { get; set; }
        /// <summary> bright green channel </summary>
        public int GreenChannel { get; set; }
        /// <summary> bright blue channel </summary>
        public int BlueChannel { get; set; }
    }

    /// <summary> color </summary>
    [Serializable]
    public class PrjsColorMatching
    {
        /// <summary> color mode [screen number][screen type] </summary>
        public int ColorCorrectionMode { get; set; }
        /// <summary> inter locked on-off [screen number][screen type] </summary>
        public int InterLocked_Mode { get; set; }
        /// <summary> inter locked threshold level </summary>
        public int InterLockedThreshold { get; set; }

    }

    /// <summary> External signal </summary>
    [Serializable]
    public class PrjsInputSignal
    {
        /// <summary> external signal mode </summary>
        public int SignalLevel { get; set; }
    }

    /// <summary> Image quality </summary>
    [Serializable]
    public class PrjsPicture
    {
        /// <summary> Image quality mode </summary>
        public int GammaMode { get; set; }
    }

    /// <summary> install sutting </summary>
    [Serializable]
    public class PrjsProjectorSetup
    {
        /// <summary> projector orientation </summary>
        public int UpsideDownMode { get; set; }
        /// <summary> projector layout direction </summary>
        public int ProjectionMethod { get; set; }
        /// <summary> projector number in layout direction（MODELキーでの指名）</summary>
        public int ScreenNo { get; set; }
    }
}
