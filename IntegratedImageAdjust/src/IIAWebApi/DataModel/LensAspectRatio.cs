/*
 * Holds one lens record's throw-ratio and screen-size limits for an aspect ratio number. Every
 * limit and parameter is stored as text, so any caller doing arithmetic must parse the strings
 * first.
 */
using System;


namespace IIAWebApi.DataModel
{
    public class LensAspectRatio
    {
        public LensAspectRatio()
        {

        }

        public int projectorId { get; set; }
        public int lensId { get; set; }
        /// <summary>
        /// Each string property starts as an empty string rather than null. An unset limit
        /// therefore reads as "", and number parsing fails on it unless empty is checked first.
        /// </summary>
        public string aspectRatioNo { get; set; } = "";
        public string minThrowRatioValue { get; set; } = "";
        public string maxThrowRatioValue { get; set; } = "";
        /// <summary>
        /// The limits come in three groups, fix, min and max. Each group has a screen-size range
        /// and three calculate values.
        /// </summary>
        public string fixMinScreenSize { get; set; } = "";
        public string fixMaxScreenSize { get; set; } = "";
        public string fixCalculateValue1 { get; set; } = "";
        public string fixCalculateValue2 { get; set; } = "";
        public string fixCalculateValue3 { get; set; } = "";
        public string minMinScreenSize { get; set; } = "";
        public string minMaxScreenSize { get; set; } = "";
        public string maxMinScreenSize { get; set; } = "";
        public string maxMaxScreenSize { get; set; } = "";
        public string minCalculateValue1 { get; set; } = "";
        public string minCalculateValue2 { get; set; } = "";
        public string minCalculateValue3 { get; set; } = "";
        public string maxCalculateValue1 { get; set; } = "";
        public string maxCalculateValue2 { get; set; } = "";
        public string maxCalculateValue3 { get; set; } = "";
        public string maxLimitValue { get; set; } = "";
        public string parameter1 { get; set; } = "";
        public string parameter2 { get; set; } = "";
        public string parameter3 { get; set; } = "";
        public string parameter4 { get; set; } = "";
        public string parameter5 { get; set; } = "";
        /// <summary>
        /// This has no initializer, so it stays at DateTime.MinValue, the default for DateTime,
        /// until assigned.
        /// </summary>
        public DateTime insertYmd { get; set; }
        public string insertUserId { get; set; } = "";
        public DateTime updateYmd { get; set; }
        public string updateUserId { get; set; } = "";
    }
}
