using System;
namespace LorviZa.Model
{
    /// <summary>
    /// Apart from All, which is 0, every value is a distinct power of two, so values can be
    /// combined as bits.
    /// </summary>
    [Serializable]
    public enum RestoreSettingType
    {
        All = 0,
        Geo = 2,
        EdgeBlending = 4,
        Masking = 8,
        Blacklevel = 16,
        Color = 32,
        ColorTemperature = 64,
        NX = 128,
        // Names that callers in the other projects use, where no member above means the same
        BackgroundImage = 129,
        BeforeAutoAdjustProjector = 130,
        Exposure = 131,
        FromAppSetting = 132,
        GammaConnectiong = 133,
        GeoBlendSnap = 134,
        HighlightEnhancingExposure = 135,
        LocalDimming = 136,
        UNDO_CONFIRMED_SETTING = 137,
    }
}
