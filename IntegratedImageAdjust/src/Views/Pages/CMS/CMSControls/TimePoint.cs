/*
 * Pairs a time value with an integer index in mutable public fields.
 */
namespace LorviZa.Views.Pages.CMS.CMSControls;

internal class TimePoint(double time, int index)
{
    public double Time = time;
    public int index = index;
}
