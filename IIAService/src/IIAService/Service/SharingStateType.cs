namespace IIAService.Service
{
    /// <summary>
    /// Status of a timeline player (IIATimelinePlayer.GetdwStatus): 0 idle, 1 initialising,
    /// 2 paused, 3 playing.
    /// </summary>
    public enum sharing_state_type_t
    {
        state_type_pause = 2,
    }
}
