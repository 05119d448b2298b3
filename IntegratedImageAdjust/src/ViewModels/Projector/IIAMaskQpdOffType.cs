namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// RmiaModelInfo.GeoMaskQpdOff flag: 1 when the model can switch quad pixel drive off (as the
    /// masking page reads its MaskMarker flag).
    /// </summary>
    public enum IIAMaskQpdOffType
    {
        IIA_MASKQPD_OFF_USE = 1,
    }
}
