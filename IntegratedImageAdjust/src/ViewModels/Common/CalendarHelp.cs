/*
 * Static date helpers for calendar views: week numbers, week start dates, month and day names,
 * rotating day-name arrays, and day offsets relative to a reference year.
 * GetWeekFirstDay(DateTime) feeds GetWeekNumber's result into the year/week overload. Both steps
 * count week 1 as the week that contains January 1, so they must be given the same first day of
 * the week.
 */
using System.Globalization;
using LorviZa.Utilities;
using System;

namespace LorviZa.ViewModels.Common;
public static class CalendarHelp
{
    public static int GetWeekNumber(DateTime date, DayOfWeek firstDayOfWeek = DayOfWeek.Sunday)
    {
        // Uses the calendar of LanguageUtils.CurrentCulture with the FirstDay rule, so January 1
        // is always in week 1, however few days of that week fall in the new year.
        CultureInfo defaultCulture = (CultureInfo)LanguageUtils.CurrentCulture.Clone();
        return defaultCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstDay, firstDayOfWeek);
    }
    public static string GetCultureInfoYear(DateTime dateTime)
    {
        // Formatted with the thread's current culture, not with LanguageUtils.CurrentCulture; the
        // same holds for the "dd" and "dddd" helpers below.
        return dateTime.ToString("yyyy");
    }
    public static string GetCultureInfoFullMonth(DateTime dateTime)
    {
        // MonthNames is zero-based, so January (Month 1) reads index 0.
        string month = LanguageUtils.CurrentCulture.DateTimeFormat.MonthNames[dateTime.Month - 1];
        return month;
    }
    public static string GetCultureInfoMonth(DateTime dateTime)
    {
        string month = LanguageUtils.CurrentCulture.DateTimeFormat.AbbreviatedMonthNames[dateTime.Month - 1];
        return month;
    }
    public static string GetCultureInfoDay(DateTime dateTime)
    {
        return dateTime.ToString("dd");
    }
    public static string GetCultureInfoWeek(DateTime dateTime)
    {
        return dateTime.ToString("dddd");
    }
    public static DateTime GetWeekFirstDay(DateTime date, DayOfWeek firstDayOfWeek = DayOfWeek.Sunday)
    {
        int number = GetWeekNumber(date, firstDayOfWeek);
        return GetWeekFirstDay(date.Year, number, firstDayOfWeek);
    }

    public static DateTime GetWeekFirstDay(int year, int week, DayOfWeek firstDayOfWeek = DayOfWeek.Sunday)
    {
        DateTime startDateFirst = new DateTime(year, 1, 1);
        int num = ((int)startDateFirst.DayOfWeek) - (int)firstDayOfWeek;
        // Moves back from January 1 to the nearest firstDayOfWeek on or before it; e.g. January 1
        // on Sunday (0) with Monday (1) as first day gives num -1, so AddDays(-6) lands on the
        // previous Monday.
        DateTime startDate = num < 0 ? startDateFirst.AddDays(-7 - num) : (num > 0 ? startDateFirst.AddDays(-1 * num) : startDateFirst);

        return startDate.AddDays((week - 1) * 7);
    }

    public static string[] AdjustDayNamesOrder(string[] dayNames, int firstDayOfWeek)
    {
        string[] newNames = new string[7];
        for (int i = 0; i < 7; i++)
        {
            // Rotates the names so the array starts at firstDayOfWeek; e.g. 1 puts dayNames[1]
            // first and dayNames[0] last.
            int newIndex = (i + firstDayOfWeek) % 7;
            newNames[i] = dayNames[newIndex];
        }
        return newNames;
    }
    public static int GetDayOfYear(DateTime date, int year)
    {
        int DayOfYear = 0;
        if (date.Year < year)
        {

            DateTime endFlagYearDate = new DateTime(date.Year, 12, 31);
            // A date in an earlier year gets a zero or negative offset; e.g. December 31 of the
            // prior year gives 0, and December 30 gives -1.
            DayOfYear = (date.DayOfYear - 0) - endFlagYearDate.DayOfYear;
        }
        else if (date.Year > year)
        {
            DateTime startSeekYearDate = new DateTime(year, 12, 31);
            // Adds the reference year's length once; e.g. reference year 2023 (365 days) and
            // January 1, 2024 give 366.
            DayOfYear = startSeekYearDate.DayOfYear + date.DayOfYear;
        }
        else
        {
            // 跟基準年同年
            DayOfYear = date.DayOfYear;
        }

        return DayOfYear;
    }
}
