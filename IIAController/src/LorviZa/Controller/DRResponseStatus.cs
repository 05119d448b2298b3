/*
 * Enumerates three response states with explicit integer values 0 to 2.
 */
namespace LorviZa.Controller
{
    public enum DRResponseStatus
    {
		/// <summary>
		/// Zero is the default, so an unset status reads as Waiting.
		/// </summary>
		Waiting = 0,
        Arrived = 1,
        Timeout = 2
    }
}
