/*
 * Orders DrawObjects by ascending X; it never returns 0, so an equal X compares as greater.
 */
using System.Collections.Generic;

namespace LorviZa.Views.Pages.CMS.CMSControls;

internal class DrawObjectComparer : IComparer<DrawObject>
{
    public int Compare(DrawObject x, DrawObject y)
    {
        return x.X < y.X ? -1 : 1;
    }
}
