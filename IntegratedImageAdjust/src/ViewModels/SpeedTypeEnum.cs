namespace LorviZa.ViewModels
{
    /// <summary>
    /// Lens speed type of a projector, as Utilities.GetLensSpeedType returns it and
    /// LensController.LensCommand.speedType carries it (IIAController LensSpeedType: 0 position, 1 speed, 3 unsupported).
    /// </summary>
    public enum SpeedTypeEnum
    {
        /// <summary>Absolute position command, no speed.</summary>
        None = 0,
        /// <summary>SHIFT v2: variable speed from the joystick gear.</summary>
        Variant = 1,
        /// <summary>SHIFT UDLR: one fixed step per button press.</summary>
        Button = 2,
        /// <summary>Neither supported: the controller falls back to the absolute shift.</summary>
        ButtonOrVariant = 3,
    }
}
