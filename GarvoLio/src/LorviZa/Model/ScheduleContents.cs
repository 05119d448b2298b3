/*
 * Describes a schedule: a list of day entries, a start time kept as a string, seven independent
 * weekday flags, and start, end and calendar dates. Every member is a pass-through property with
 * no validation or derived logic, so any meaning given to the flags or dates comes from callers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorviZa.Model
{
    [Serializable]
    public class ScheduleContents : BaseContents
    {
        /// <summary>
        /// DayInfoList has no setter, so this one list exists for the object's lifetime and callers
        /// add or remove entries on it rather than replacing it.
        /// </summary>
        private List<DayInfoContents> _dayInfoList = new List<DayInfoContents>();
        /// <summary>
        /// The start time is kept as raw text with no parsing or format check, and it is null until
        /// assigned.
        /// </summary>
        private string _dayStaTime;
        /// <summary>
        /// The seven flags are independent and all start false, so a new schedule selects no
        /// weekday until callers set one.
        /// </summary>
        private bool _hasMonday;
        private bool _hasTuesday;
        private bool _hasWednesday;
        private bool _hasThursday;
        private bool _hasFriday;
        private bool _hasSaturday;
        private bool _hasSunday;
        /// <summary>
        /// The three dates start at DateTime.MinValue, and nothing here requires StartDate to come
        /// before EndDate or CurrentDate to fall between them.
        /// </summary>
        private DateTime _startDate;
        private DateTime _endDate;
        private DateTime _currentDate;

        /// <summary>
        /// 日時情報リスト
        /// </summary>
        public List<DayInfoContents> DayInfoList
        {
            get { return this._dayInfoList; }
        }

        /// <summary>
        /// 再生開始時刻
        /// </summary>
        public string DayStaTime
        {
            get { return this._dayStaTime; }
            set { this._dayStaTime = value; }
        }

        /// <summary>
        /// 月曜日あり/なし
        /// </summary>
        public bool HasMonday
        {
            get { return this._hasMonday; }
            set { this._hasMonday = value; }
        }

        /// <summary>
        /// 火曜日あり/なし
        /// </summary>
        public bool HasTuesday
        {
            get { return this._hasTuesday; }
            set { this._hasTuesday = value; }
        }

        /// <summary>
        /// 水曜日あり/なし
        /// </summary>
        public bool HasWednesday
        {
            get { return this._hasWednesday; }
            set { this._hasWednesday = value; }
        }

        /// <summary>
        /// 木曜日あり/なし
        /// </summary>
        public bool HasThursday
        {
            get { return this._hasThursday; }
            set { this._hasThursday = value; }
        }

        /// <summary>
        /// 金曜日あり/なし
        /// </summary>
        public bool HasFriday
        {
            get { return this._hasFriday; }
            set { this._hasFriday = value; }
        }

        /// <summary>
        /// 土曜日あり/なし
        /// </summary>
        public bool HasSaturday
        {
            get { return this._hasSaturday; }
            set { this._hasSaturday = value; }
        }

        /// <summary>
        /// 日曜日あり/なし
        /// </summary>
        public bool HasSunday
        {
            get { return this._hasSunday; }
            set { this._hasSunday = value; }
        }

        /// <summary>
        /// 開始日
        /// </summary>
        public DateTime StartDate
        {
            get { return this._startDate; }
            set { this._startDate = value; }
        }

        /// <summary>
        /// 終了日
        /// </summary>
        public DateTime EndDate
        {
            get { return this._endDate; }
            set { this._endDate = value; }
        }

        /// <summary>
        /// カレンダーの日付
        /// </summary>
        public DateTime CurrentDate
        {
            get { return this._currentDate; }
            set { this._currentDate = value; }
        }
    }
}
