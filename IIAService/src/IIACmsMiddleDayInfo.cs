/*
 * Groups one day's info with its play entries; the list stays null until a caller assigns it.
 */
using System.Collections.Generic;

namespace LorviZa.Service
{
    /// <summary>
    /// ラッパー内の Middle DayInfo
    /// </summary>
    public class IIACmsMiddleDayInfo
    {
        public CmsMiddleDayInfo MiddleDayInfo { get; set; }
        public List<IIACmsMiddlePlayInfo> MiddlePlayInfoList { get; set; }
    }
}
