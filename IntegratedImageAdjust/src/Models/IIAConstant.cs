/*
 * Supplies two start-time strings in hours:minutes:seconds form, for zero and three o'clock.
 */
namespace LorviZa.Models;

public static class IIAConstant
{
    public static string START_TIME_ZERO = "00:00:00";

    public static string START_TIME_THREE = "03:00:00";
}
