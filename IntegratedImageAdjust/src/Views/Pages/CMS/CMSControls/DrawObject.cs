/*
 * Keeps a WPF element on a Canvas in step with logical coordinates: setting X, Y or Point stores
 * the value and places the element at that position plus MarginX/MarginY, and Size sets its Width
 * and Height, so element must be assigned first. Time and Duration read and write through an
 * attached PlayItemInformation when one is set, and fall back to local fields otherwise. IsHit
 * tests a point against Rect, whose X includes MarginX but whose Y does not.
 */
using LorviZa.Model;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.CMSControls;

public class DrawObject
{
    /// <summary>
    /// Shared counter; each new instance takes its current value as id, so ids run 0, 1, 2 in
    /// creation order.
    /// </summary>
    private static int IDSEED;
    public DrawObject controlObj;
    public PlayItemInformation playItemInformation;
    public double MarginX;
    public double MarginY;
    public double MaxDuration;
    public int id;

    private double time;
    private double duration;
    public FrameworkElement element;
    public Point SPoint;

    private double x;
    public double X
    {
        get => x;
        set
        {
            x = value;
            point.X = x;
            Canvas.SetLeft(element, x + MarginX);
        }
    }

    private double y;
    public double Y
    {
        get => y;
        set
        {
            y = value;
            point.Y = y;
            Canvas.SetTop(element, y + MarginY);
        }
    }
    private Size size;
    public Size Size
    {
        get => size;
        set
        {
            size = value;
            element.Width = size.Width;
            element.Height = size.Height;
        }
    }

    private Point point;
    public Point Point
    {
        get => point;
        set
        {
            point = value;
            x = point.X;
            y = point.Y;
            Canvas.SetLeft(element, point.X + MarginX);
            Canvas.SetTop(element, point.Y + MarginY);
        }
    }


    private Rect rect;
    public Rect Rect
    {
        get
        {
            // Example: point (10, 5), MarginX 20 and size 40x30 give Rect (30, 5, 40, 30); MarginY
            // is not added here.
            rect.X = point.X + MarginX;
            rect.Y = point.Y;
            rect.Width = size.Width;
            rect.Height = size.Height;
            return rect;
        }
    }

    public double Time
    {
        get
        {
            if (playItemInformation != null)
            {
                time = playItemInformation.PlayBackStaTime;
            }
            return time;
        }
        set
        {
            time = value;
            if (playItemInformation != null)
            {
                // The cast drops the fraction: setting 12.7 stores 12, and Time then reads back 12
                // from the linked item.
                playItemInformation.PlayBackStaTime = (long)time;
            }
        }
    }
    public double Duration
    {
        get
        {
            if (playItemInformation != null)
            {
                duration = playItemInformation.Duration;
            }
            return duration;
        }
        set
        {
            duration = value;
            if (playItemInformation != null)
            {
                playItemInformation.Duration = (long)duration;
            }
        }
    }

    public DrawObject()
    {
        id = IDSEED;
        IDSEED++;
    }

    public bool IsHit(Point point)
    {
        SPoint = this.point;
        if (Rect.Contains(point))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsHit(Point point, double yoffset)
    {
        SPoint = this.point;
        var tp = Rect;
        // rect was just refreshed by the Rect getter; with height 40 and yoffset 10, only the top
        // 30 units count as a hit.
        tp.Height = rect.Height - yoffset;
        if (tp.Contains(point))
        {
            return true;
        }
        else
        {
            return false;
        }
    }


}
