/*
 * Draws a 24-hour vertical time ruler on a canvas, where each hour is LineDistance × ZoomRatio
 * pixels tall. It draws grey half-hour lines, white hour lines, a white divider at x = 80, hour
 * labels right-aligned to x = 68, and finer ticks with minute:second labels whose density grows
 * with ZoomRatio. OnRender rebuilds everything on every call: it recomputes the ticks per hour
 * into timePoints, then refills the two reused StreamGeometry fields before drawing them.
 * DayStaTime, VisibleArea, ZoomRatio and LineDistance are public fields read during rendering, and
 * the global 12/24-hour setting picks the label format. Two static helpers convert between "AM
 * h:mm:ss" strings and 24-hour "HH:mm:ss" strings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using LorviZa.Utilities;

namespace LorviZa.Views.Pages.CMS.CMSControls
{
    public class TimeScaleLine : System.Windows.Controls.Canvas
    {
        /// <summary>
        /// White one-pixel pen for hour lines, tick marks and the vertical divider.
        /// </summary>
        private Pen whitePen;
        /// <summary>
        /// Dark grey pen, used only for the half-hour lines.
        /// </summary>
        private Pen greyPen;
        /// <summary>
        /// Geometry for every white stroke; it is cleared and refilled on each render rather than
        /// reallocated.
        /// </summary>
        private StreamGeometry streamGeometry = new StreamGeometry();
        /// <summary>
        /// Geometry for the grey half-hour lines, refilled on each render.
        /// </summary>
        private StreamGeometry streamGeometryTwo = new StreamGeometry();
        /// <summary>
        /// Length in pixels of the hour and half-hour lines, which start at x = 0.
        /// </summary>
        private const int lineLength = 230;
        /// <summary>
        /// X position of the vertical divider and of the right end of every tick mark.
        /// </summary>
        private const int timeColumnWidth = 80;
        /// <summary>
        /// Multiplier on LineDistance; below 2 the tick count floor(ZoomRatio / 2) × 10 is 0, so
        /// only lines and hour labels appear.
        /// </summary>
        public double ZoomRatio = 1;
        /// <summary>
        /// Pixel height of one hour at ZoomRatio 1.
        /// </summary>
        public double LineDistance = 60.0;
        private const double startValue = 0;
        /// <summary>
        /// Seconds in one hour; this span is divided evenly among the ticks.
        /// </summary>
        private const double endValue = 3600;
        /// <summary>
        /// Ticks per hour, computed by OnRender; it is always 0 or a multiple of 10.
        /// </summary>
        private double scalePointsInOneHour;
        /// <summary>
        /// Seconds between ticks (3600 / scalePointsInOneHour); it is infinity when there are no
        /// ticks, and then no TimePoint is created.
        /// </summary>
        private double unit;
        /// <summary>
        /// Right edge of label text: each label is drawn at x = 68 minus its measured width.
        /// </summary>
        private int timeTextPointX = 68;
        /// <summary>
        /// Compared with IIAConstant.START_TIME_ZERO; any other value shifts every label forward by
        /// three hours.
        /// </summary>
        public string DayStaTime;
        /// <summary>
        /// Ticks and minute labels are drawn only where their y lies between Top and twice Bottom;
        /// hour lines and hour labels ignore this. At its default all-zero value no tick passes the
        /// test, since every tick y is above 0.
        /// </summary>
        public Rect VisibleArea;
        /// <summary>
        /// One tick inside an hour: Time is its offset in seconds and index its position, where 0
        /// is the hour line itself.
        /// </summary>
        private struct TimePoint
        {
            public double Time;
            public int index;
            public TimePoint(double time, int index)
            {
                Time = time;
                this.index = index;
            }
        }
        /// <summary>
        /// Tick list reused across renders and rebuilt at the start of each one.
        /// </summary>
        private List<TimePoint> timePoints = new List<TimePoint>();

        public TimeScaleLine()
        {
            whitePen = new Pen(
                new SolidColorBrush((Color)ColorConverter
                .ConvertFromString("#FFFFFFFF")),
                1);
            greyPen = new Pen(
                new SolidColorBrush((Color)ColorConverter
                .ConvertFromString("#FF2A2A2A")),
                1);
        }

        /// <summary>
        /// Tick layout is computed first because every tick y depends on timePoints.Count. The grey
        /// lines are drawn next, then labels are drawn straight onto the context while the white
        /// geometry is built, and that geometry is drawn last, over the labels.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Example: ZoomRatio 4 gives 10 × floor(2) = 20 ticks, so unit = 180 s; ZoomRatio 1
            // gives 0 ticks.
            scalePointsInOneHour = 10 * Math.Floor(ZoomRatio / 2);

            unit = endValue / scalePointsInOneHour;
            int count = 1;
            // Skipped when there are no ticks, which leaves timePoints empty.
            if (scalePointsInOneHour != 0)
            {
                // Steps the tick count down by 10 until it divides 3600 evenly. For ZoomRatio 14,
                // 70 ticks give 51.43 s, so the count drops to 60 with unit 60. It stops by 10 at
                // the latest, since 3600 / 10 = 360.
                while (unit % 1 != 0)
                {
                    scalePointsInOneHour = 10 * Math.Floor(ZoomRatio / 2 - count);
                    unit = endValue / scalePointsInOneHour;
                    count++;
                }
            }


            timePoints.Clear();

            for (int i = 0; i < scalePointsInOneHour; i++)
            {
                // Example: with 20 ticks, index 10 has Time 1800.
                timePoints.Add(new TimePoint(unit * i, i));
            }

            streamGeometry.Clear();
            streamGeometryTwo.Clear();

            using (StreamGeometryContext ctx = streamGeometryTwo.Open())
            {
                for (int i = 0; i <= 24; i++)
                {
                    // Breaking at 24 keeps exactly 24 grey lines, at (i + 0.5) hour heights, e.g.
                    // y = 30, 90, … for LineDistance 60 and ZoomRatio 1.
                    if (i == 24)
                    {
                        break;
                    }
                    ctx.BeginFigure(new Point(0, LineDistance * ZoomRatio / 2 + i * LineDistance * ZoomRatio), true, false);
                    ctx.LineTo(new Point(lineLength, LineDistance * ZoomRatio / 2 + i * LineDistance * ZoomRatio), true, true);
                }
            }

            drawingContext.DrawGeometry(null, greyPen, streamGeometryTwo);


            using (StreamGeometryContext ctx = streamGeometry.Open())
            {
                for (int i = 0; i <= 24; i++)
                {
                    // Row 0 gets no line because its top is the canvas edge; the loop reaches i =
                    // 24 only to draw the bottom line.
                    if (i != 0)
                    {
                        ctx.BeginFigure(new Point(0, i * LineDistance * ZoomRatio), true, false);
                        ctx.LineTo(new Point(lineLength, i * LineDistance * ZoomRatio), true, true);
                    }

                    // Row 24 is only the closing line, so no ticks or label are drawn below it.
                    if (i == 24)
                    {

                        break;
                    }

                    for (var j = 0; j < timePoints.Count; j++)
                    {
                        // Index 0 coincides with the hour line and its label, so it is skipped.
                        if (timePoints[j].index != 0)
                        {
                            // Ticks split the hour evenly. With 20 ticks, LineDistance 60 and
                            // ZoomRatio 4 (240 px per hour), index 5 of row 1 sits at 240 + 5 ×
                            // 240 / 20 = 300.
                            var y = i * LineDistance * ZoomRatio + timePoints[j].index * LineDistance * ZoomRatio / timePoints.Count;
                            if (VisibleArea.Top <= y && y <= VisibleArea.Bottom * 2)
                            {
                                // Every fifth tick spans x 60–80; the rest span x 70–80.
                                if (timePoints[j].index % 5 == 0)
                                {
                                    ctx.BeginFigure(new Point(60, i * LineDistance * ZoomRatio + timePoints[j].index * LineDistance * ZoomRatio / timePoints.Count), true, false);
                                    ctx.LineTo(new Point(timeColumnWidth, i * LineDistance * ZoomRatio + timePoints[j].index  * LineDistance * ZoomRatio/ timePoints.Count), true, true);
                                }
                                else
                                {
                                    ctx.BeginFigure(new Point(70, i * LineDistance * ZoomRatio + timePoints[j].index * LineDistance * ZoomRatio / timePoints.Count), true, false);
                                    ctx.LineTo(new Point(timeColumnWidth, i * LineDistance * ZoomRatio + timePoints[j].index * LineDistance * ZoomRatio / timePoints.Count), true, true);
                                }

                                // Every tenth tick is labelled; with 10 ticks per hour none are,
                                // because index runs only from 1 to 9.
                                if (timePoints[j].index % 10 == 0)
                                {
                                    string time = string.Empty;
                                    // Minutes and seconds within the hour come from Time, e.g.
                                    // 1800 gives "30" and "00"; the hour part comes from the row
                                    // index i.
                                    string timeMin = string.Format("{0:00}", Math.Floor(timePoints[j].Time / 60));
                                    string timeSec = string.Format("{0:00}", Math.Floor(timePoints[j].Time % 60));

                                    if (this.DayStaTime == Models.IIAConstant.START_TIME_ZERO)
                                    {
                                        if (SingletonModel.GlobalSettingModeService.Instance
                                            .GlobalSettingModes.ScheduleSettingDatas.IsTime12HourFormat)
                                        {
                                            // 12-hour minute labels use i % 12, so rows 0 and 12
                                            // both read 0.
                                            time = $"{i % 12}:" + $"{timeMin}:" + $"{timeSec}";
                                        }
                                        else
                                        {
                                            time = $"{i}:" + $"{timeMin}:" + $"{timeSec}";
                                        }
                                    }
                                    else
                                    {
                                        if (SingletonModel.GlobalSettingModeService
                                            .Instance.GlobalSettingModes.ScheduleSettingDatas
                                            .IsTime12HourFormat)
                                        {
                                            // Shifted rows start at hour 3: row i shows (i + 3) %
                                            // 12 or (i + 3) % 24.
                                            time = $"{(i + 3) % 12}:" + $"{timeMin}:" + $"{timeSec}";
                                        }
                                        else
                                        {
                                            time = $"{(i + 3) % 24}:" + $"{timeMin}:" + $"{timeSec}";
                                        }
                                    }


                                    FormattedText formattedText = new FormattedText(time, LanguageUtils.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, new SolidColorBrush(Colors.White), 1);
                                    drawingContext.DrawText(formattedText, new Point(timeTextPointX - formattedText.Width, i * LineDistance * ZoomRatio + timePoints[j].index * LineDistance * ZoomRatio / timePoints.Count));
                                }
                            }
                        }
                    }
                    // Hour label for the top of row i, right-aligned at the row's y.
                    string text = string.Empty;
                    if (this.DayStaTime == Models.IIAConstant.START_TIME_ZERO)
                    {
                        if (SingletonModel.GlobalSettingModeService.Instance
                                .GlobalSettingModes.ScheduleSettingDatas.IsTime12HourFormat)
                        {
                            // Only rows 0 and 12 carry an AM or PM prefix; row 0 reads "AM
                            // 0:00:00".
                            if (i == 0)
                            {
                                text = "AM " + $"{i % 12}" + ":00:00";
                            }
                            else if (i == 12)
                            {
                                text = "PM" + " 12:00:00";
                            }
                            else
                            {
                                text = $"{i % 12}" + ":00:00";
                            }
                        }
                        else
                        {
                            text = $"{i}" + ":00:00";
                        }
                    }
                    else
                    {
                        if (SingletonModel.GlobalSettingModeService
                            .Instance.GlobalSettingModes.ScheduleSettingDatas
                            .IsTime12HourFormat)
                        {
                            // With the three-hour shift, row 9 is hour 12 and row 21 is hour 24,
                            // and both read 12:00:00. Rows 10 and 22 add PM and AM to the hour
                            // that follows each, e.g. row 10 reads "PM 1:00:00".
                            if (i == 0)
                            {
                                text = "AM " + $"{(i + 3) % 12}" + ":00:00";
                            }
                            else if (i == 9)
                            {
                                text = "12:00:00";
                            }
                            else if (i == 10)
                            {
                                text = "PM " + $"{(i + 3) % 12}" + ":00:00";
                            }
                            else if (i == 22)
                            {
                                text = "AM " + $"{(i + 3) % 12}" + ":00:00";
                            }
                            else if (i == 21)
                            {
                                text = "12:00:00";
                            }
                            else
                            {
                                text = $"{(i + 3) % 12}" + ":00:00";
                            }
                        }
                        else
                        {
                            // Row 21 is hour 24 and reads 24:00:00 instead of 0.
                            if (i == 21)
                            {
                                text = "24:00:00";
                            }
                            else
                            {
                                text = $"{(i + 3) % 24}" + ":00:00";
                            }
                        }
                    }

                    FormattedText formattedTextHr = new FormattedText(text, LanguageUtils.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Arial"), 12, new SolidColorBrush(Colors.White), 1);
                    drawingContext.DrawText(formattedTextHr, new Point(timeTextPointX - formattedTextHr.Width, i * LineDistance * ZoomRatio));

                }
                // Vertical divider from y = 0 down to the bottom of row 24, i.e. 24 hour heights.
                ctx.BeginFigure(new Point(timeColumnWidth, 0), true, false);
                ctx.LineTo(new Point(timeColumnWidth, 24 * LineDistance * ZoomRatio), true, true);
            }
            drawingContext.DrawGeometry(null, whitePen, streamGeometry);
            base.OnRender(drawingContext);
        }

        #region  12-hour or 24-hour conversion tool functions
        /// <summary>
        /// Convert 12-hour format time to 24 hour time
        /// </summary>
        /// <param name="time12Hour">12 hour format time</param>
        /// <returns>24 hour time，Conversion failed, empty is returned</returns>
        private static string Convert12To24Hour(string time12Hour)
        {
            // extract time section and AM/PM part
            string[] parts = time12Hour.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Input puts the period first, e.g. "PM 3:05:00"; any other count of space-separated
            // parts returns empty.
            if (parts.Length != 2)
            {
                return "";
            }

            string time = parts[1];
            // Upper-casing lets "am" and "pm" match.
            string period = parts[0].ToUpper();
            // Parsing time sections
            string[] timeParts = time.Split(':');
            if (timeParts.Length != 3)
            {
                return "";
            }

            // Non-numeric fields make Convert.ToInt32 throw FormatException rather than return
            // empty.
            int hour = Convert.ToInt32(timeParts[0]);
            int minute = Convert.ToInt32(timeParts[1]);
            int second = Convert.ToInt32(timeParts[2]);

            // Verification time legitimacy
            if (hour < 1 || hour > 12 || minute < 0 || minute > 59 || second < 0 || second > 59)
            {
                return "";
            }

            // Hour Conversion 
            if (period == "AM")
            {
                // 12 AM becomes 0 while 12 PM stays 12: "AM 12:05:09" gives "00:05:09" and "PM
                // 3:05:00" gives "15:05:00".
                hour = (hour == 12) ? 0 : hour;
            }
            else if (period == "PM")
            {
                hour = (hour == 12) ? 12 : hour + 12;
            }
            else
            {
                return "";
            }

            return $"{hour:D2}:{minute:D2}:{second:D2}";
        }
        /// <summary>
        /// Convert 24-hour format time to 12 hour time
        /// </summary>
        /// <param name="time24Hour">24 hour format time</param>
        ///  <returns>12 hour time, Conversion failed, empty is returned</returns>
        private static string Convert24To12Hour(string time24Hour)
        {
            // Parsing time sections
            string[] timeParts = time24Hour.Split(':');
            // Expects exactly three colon-separated numeric fields; other counts return empty.
            if (timeParts.Length != 3)
            {
                return "";
            }

            int hour = Convert.ToInt32(timeParts[0]);
            int minute = Convert.ToInt32(timeParts[1]);
            int second = Convert.ToInt32(timeParts[2]);

            // Verification time legitimacy
            if (hour < 0 || hour > 23 || minute < 0 || minute > 59 || second < 0 || second > 59)
            {
                return "";
            }

            // Hour Conversion 
            string period;
            // Hour 0 maps to 12 AM and 12 stays PM, e.g. "13:05:07" gives "PM 1:05:07" with the
            // hour unpadded. The period comes first, the shape Convert12To24Hour reads.
            if (hour == 0)
            {
                hour = 12;
                period = "AM";
            }
            else if (hour < 12)
            {
                period = "AM";
            }
            else if (hour == 12)
            {
                period = "PM";
            }
            else
            {
                hour -= 12;
                period = "PM";
            }

            return $"{period} {hour}:{minute:D2}:{second:D2}";
        }
        #endregion

    }
}
