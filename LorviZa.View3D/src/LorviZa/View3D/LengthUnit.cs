/*
 * Formats positions and lengths, taken as metres, in the unit chosen by the shared LengthTypes
 * setting: metres, millimetres, inches or feet and inches, with any other value falling back to
 * two-decimal metres. Both public formatters read the setting on every call and route feet and
 * inches through one private helper.
 */
using System;
using UnityEngine;

namespace LorviZa.View3D
{
    public static class LengthUnit
    {
        /// <summary>
        /// Shared by every caller; changing it switches the output of all later format calls.
        /// </summary>
        public static GarvoLio.Enumeration.ApplicationSettingTypes.LengthTypes LengthTypes;

        /// <summary>
        /// 将米转换为英尺和英寸
        /// </summary>
        /// <param name="meters">单位:米</param>
        /// <returns>字符串(英尺 - 英寸)</returns>
        private static string ConvertMetersToFeetInches(double meters)
        {
            // 1 英尺 = 0.3048 米
            double totalFeet = meters * 3.28084;

            // 计算英尺
            int feet = (int)totalFeet;

            // 计算剩余的英寸
            double inches = Math.Round((Math.Truncate((totalFeet - feet) * 12 * 1000) / 1000), 2);
            // Truncating the fraction to three decimals and rounding to two can reach 12: 0.99996
            // ft gives 11.99952, truncated 11.999, rounded 12, so feet rise by one and inches
            // become 0.
            feet += (int)(inches / 12);
            inches = inches % 12;

            // 1 m gives 3.28084 ft, so 3 feet and 3.37 inches, printed 3'3.37"; negative input
            // truncates toward zero on both parts.
            string feetStr = string.Format("{0}'", feet);
            string inchesStr = string.Format("{0:G}\"", inches);
            if (string.IsNullOrEmpty(feetStr) && string.IsNullOrEmpty(inchesStr)) { return "0\""; }
            return feetStr + inchesStr;
        }
        public static string PositionFormmat(Vector3 pos)
        {
            string str = "";
            // Millimetres print as whole numbers and inches use 39.37 per metre with one decimal;
            // feet and inches are formatted per axis.
            if (LengthTypes == GarvoLio.Enumeration.ApplicationSettingTypes.LengthTypes.Meter)
            {
                str = string.Format("({0},{1},{2})", pos.x.ToString("f2"), pos.y.ToString("f2"), pos.z.ToString("f2"));//f2;Decimal format numbers - two decimal degrees
            }
            else if (LengthTypes == GarvoLio.Enumeration.ApplicationSettingTypes.LengthTypes.Millimeters)
            {
                str = string.Format("({0},{1},{2})", (pos.x * 1000).ToString("f0"), (pos.y * 1000).ToString("f0"), (pos.z * 1000).ToString("f0"));
            }
            else if (LengthTypes == GarvoLio.Enumeration.ApplicationSettingTypes.LengthTypes.Inches)
            {
                str = string.Format("({0},{1},{2})", (pos.x * 39.37f).ToString("f1"), (pos.y * 39.37f).ToString("f1"), (pos.z * 39.37f).ToString("f1"));
            }
            else if (LengthTypes == GarvoLio.Enumeration.ApplicationSettingTypes.LengthTypes.FeetInches)
            {
                str = string.Format("({0},{1},{2})", ConvertMetersToFeetInches(pos.x), ConvertMetersToFeetInches(pos.y), ConvertMetersToFeetInches(pos.z));
            }
            else
            {
                str = string.Format("({0},{1},{2})", pos.x.ToString("f2"), pos.y.ToString("f2"), pos.z.ToString("f2"));
            }
        
            return str;
        }
        /// <summary>
        /// Same unit choice as PositionFormmat plus a suffix: 1 gives 1.00m, 1000mm, 39.4in or
        /// 3'3.37"ft-in, and an unmatched setting gives 1.00M.
        /// </summary>
        public static string LengthFormmat(float length)
        {
            string str = "";
            if (LengthTypes == GarvoLio.Enumeration.ApplicationSettingTypes.LengthTypes.Meter)
            {
                str = string.Format("{0}m", length.ToString("f2"));
            }
            else if (LengthTypes == GarvoLio.Enumeration.ApplicationSettingTypes.LengthTypes.Millimeters)
            {
                str = string.Format("{0}mm", (length * 1000).ToString("f0"));
            }
            else if (LengthTypes == GarvoLio.Enumeration.ApplicationSettingTypes.LengthTypes.Inches)
            {
                str = string.Format("{0}in", (length * 39.37f).ToString("f1"));
            }
            else if (LengthTypes == GarvoLio.Enumeration.ApplicationSettingTypes.LengthTypes.FeetInches)
            {
                str = string.Format("{0}ft-in", ConvertMetersToFeetInches(length));
            }
            else
            {
                str = string.Format("{0}M", length.ToString("f2"));
            }
            return str;
        }

    }
}
