/*
 * Represents a WPF element placed on a Canvas. Setting X, Y or Point moves the element by the
 * stored position plus MarginX or MarginY, and setting Size resizes it. Rect and IsHit test points
 * against the stored position and size. Each instance takes a sequential id from a static counter.
 * Duration reads through to the attached playlist content when one is set. A comparer orders
 * instances by Y.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
	public class DrawSyncObject
	{
        /// <summary>
        /// Shared by all instances; each constructor call takes its value, so ids run 0, 1, 2 in
        /// creation order.
        /// </summary>
        static int IDSEED = 0;

		public DrawSyncObject controlObj;

		public PlayListContents playListContent;

		public double MarginX;

		public double MarginY;

		public int id;

        public string groupId = string.Empty;

		private double time;

		private double duration;

		public FrameworkElement element;

		public Point SPoint;
		public System.Windows.Controls.CheckBox checkBox;

		public Image image;

		public Grid errorGrid;

        public StackPanel stackPanel;

        public TextBlock groupTextBlock;

        public TextBlock playlistTextBlock;

        public TextBlock durationTextBlock;

        private double x;

		private double y;

		private Point point;

		private Rect rect;

		private Size size;

		public ContextMenu Menu;

		public bool BChecked;

		public bool BUnchecked;

		public bool IsReplace;

		public double X
		{
			get
			{
				return x;
			}
			set
			{
				x = value;
				// Keeping point in step with x lets Rect and IsHit see the new position; element
				// must be set first or Canvas.SetLeft throws.
				point.X = x;
				Canvas.SetLeft(element, x + MarginX);
			}
		}

		public double Y
		{
			get
			{
				return y;
			}
			set
			{
				y = value;
				point.Y = y;
				Canvas.SetTop(element, y + MarginY);
			}
		}

		public Size Size
		{
			get
			{
				return size;
			}
			set
			{
				size = value;
				element.Width = size.Width;
				element.Height = size.Height;
			}
		}

		public Point Point
		{
			get
			{
				return point;
			}
			set
			{
				point = value;
				x = point.X;
				y = point.Y;
				Canvas.SetLeft(element, point.X + MarginX);
				Canvas.SetTop(element, point.Y + MarginY);
			}
		}

		public Rect Rect
		{
			get
			{
				// X includes MarginX but Y is the raw position: point (10, 20) with MarginX 5
				// gives a rect at (15, 20).
				rect.X = point.X + MarginX;
				rect.Y = point.Y;
				rect.Width = size.Width;
				rect.Height = size.Height;
				return rect;
			}
		}

		// Values of status: the item can be checked, is playing, or cannot be chosen.
		public const int NORMAL = 0;
		public const int PLAY = 1;
		public const int FORBITDED = 2;

		public int status;

		public double Time
		{
			get
			{
				return time;
			}
			set
			{
				time = value;
			}
		}

		public double Duration
		{
			get
			{
				// The cached field is refreshed from the content on each read, so a value assigned
				// through the setter only survives while playListContent is null.
				if (playListContent != null)
				{
					duration = playListContent.Duration;
				}
				return duration;
			}
			set
			{
				duration = value;
			}
		}

		public DrawSyncObject()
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
			return false;
		}

		public bool IsHit(Point point, double yoffset)
		{
			SPoint = this.point;
			Rect hitRect = Rect;
			// Only the top part stays hittable: height 40 with yoffset 10 leaves 30, and a yoffset
			// above the height makes Rect throw on the negative height.
			hitRect.Height = rect.Height - yoffset;
			if (hitRect.Contains(point))
			{
				return true;
			}
			return false;
		}
	}

	internal class DrawSyncObjectComparer : IComparer<DrawSyncObject>
	{
		public int Compare(DrawSyncObject x, DrawSyncObject y)
		{
			// Never returns 0, so equal Y values order x after y.
			if (!(x.Y < y.Y))
			{
				return 1;
			}
			return -1;
		}
	}
}
