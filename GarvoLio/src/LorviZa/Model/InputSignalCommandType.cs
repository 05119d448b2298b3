namespace LorviZa.Model
{
    /// <summary>
    /// Slot is 1, while Slot1 and Slot2 are 2 and 3.
    /// </summary>
    public enum InputSignalCommandType
    {
        Signal = 0,
        Slot = 1,
        Slot1 = 2,
        Slot2 = 3,
        // Names that callers in the other projects use, where no member above means the same
        CMD_3rdParty = 4,
        CMD_Main = 5,

    };
}
