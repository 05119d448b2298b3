/*
 * Holds an LED kit model's descriptive values as public string fields, and each field starts as an
 * empty string rather than null.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// LED KitModelの情報
    /// </summary>
    [Serializable]
    public class LedDisplayModelData
    {
        public string DisplayName = "";
        public string ModelName = "";
        public string Size = "";
        public string Weight = "";
        public string DisplayPanelSize = "";
        public string DisplayPanelWeight = "";
        public string ControlBoxSize = "";
        public string ControlBoxWeight = "";
        public string PowerBoxSize = "";
        public string PowerBoxWeight = "";
        public string ScreenSize = "";
        public string Resolution = "";
        public string Fov = "";
    }
}
