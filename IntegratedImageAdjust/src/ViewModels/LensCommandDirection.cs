namespace LorviZa.ViewModels
{
    /// <summary>
    /// Direction codes put in LensController.LensCommand.lLensDirection (LEFT, DOWN, RIGHT as IIAController's
    /// IIAPjLens_Shift_Kind), and the one-step amount put in lLensHor / lLensVert.
    /// </summary>
    public enum LensCommandDirection
    {
        LENS_COMMAND_LEFT = 0,
        LENS_COMMAND_DOWN = 1,
        LENS_COMMAND_RIGHT = 2,
        LENS_COMMAND_UP = 3,
        LENS_COMMAND_STOP = 4,
        /// <summary>One step of a button press; the sign gives the way.</summary>
        LENS_COMMAND_DIRECTION_ONE = 1,
    }
}
