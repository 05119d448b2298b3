/*
 * Carries an object id with its start time and duration as plain fields.
 */
namespace LorviZa.Views.Pages.CMS.CMSControls;

internal class DrawObjectMessage
{
    public int id;
    public double Time;
    public double Duration;
}
