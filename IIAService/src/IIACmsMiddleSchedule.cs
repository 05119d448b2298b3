using System.Collections.Generic;

namespace LorviZa.Service
{
    /// <summary>
    /// ラッパー内の Middle スケジュール情報
    /// </summary>
    public class IIACmsMiddleSchedule
    {
        /// <summary>
        /// Not initialized, so it is null until it is assigned.
        /// </summary>
        public List<IIACmsMiddleDayInfo> MiddleDayInfoList { get; set; }
    }
}
