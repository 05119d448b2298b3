/*
 * Computes the four corners of a width-by-height rectangle placed at a top-left point and rotated
 * by a degree angle about its own centre.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorviZa.Views.Pages.FMP
{
    public partial class FmpBlackLevelPanel : BasePage
    {
        private List<PointF> CreateCornerPoint(System.Drawing.PointF tlPoint, int width, int height, double angle)
        {
            var retList = new List<System.Drawing.PointF>();
            var w = width;
            var h = height;
            // Converts degrees to radians and negates, so the matrix below turns by minus angle.
            var sita = angle * Math.PI / 180 * -1;
            var cos = Math.Cos(sita);
            var sin = Math.Sin(sita);

            for (var i = 0; i < 4; i++)
            {
                // i%2 picks left or right and i/2 top or bottom, giving centre-relative corners
                // TL, TR, BL, BR.
                var p = new System.Drawing.PointF
                {
                    X = w * (i % 2) - width * 0.5f,
                    Y = h * (i / 2) - height * 0.5f,
                };

                var x = p.X * cos - p.Y * sin;
                var y = p.X * sin + p.Y * cos;
                p.X = (float)x + width * 0.5f;
                p.Y = (float)y + height * 0.5f;
                p.X = p.X + tlPoint.X;
                p.Y = p.Y + tlPoint.Y;
                retList.Add(p);
            }

            // The swap yields TL, TR, BR, BL, which trace the outline; e.g. width 4, height 2,
            // angle 0, tlPoint (10,20) gives (10,20), (14,20), (14,22), (10,22).
            var temp = new PointF();
            temp = retList[2];
            retList[2] = retList[3];
            retList[3  ] = temp;

            return retList;
        }
    }
}
