/*
 * Holds the settings of one polygon item as observable properties, which the toolkit's source
 * generator creates from each annotated field with change notification. The settings cover
 * ordering, enable and invert flags, mode, solid and brightness colour channels, border width,
 * filtering and strength. Name builds a display label from Type and CountIndex, fetching localized
 * prefixes on each read.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Utilities;

namespace LorviZa.ViewModels.FMP
{
    public partial class PolygonModel : ObservableObject
    {
        private const string GL_Custom = "GL_Custom";
        private const string GL_EdgeBlending = "GL_EdgeBlending";
        private const string GL_Default = "GL_Default";
        [ObservableProperty]
        private int zIndex = 0;
        [ObservableProperty]
        private int countIndex = 0;
        [ObservableProperty]
        private bool isEnable = false;
        [ObservableProperty]
        private bool isItemEnable = false;
        [ObservableProperty]
        private bool isInvert = false;
        [ObservableProperty]
        private string guid = string.Empty;
        [ObservableProperty]
        private int type = 0;

        [ObservableProperty]
        private int polygonMode = 0;

        [ObservableProperty]
        private int brightness = 0;

        [ObservableProperty]
        private int solidPolygonRed = 0;
        [ObservableProperty]
        private int solidPolygonGreen = 0;
        [ObservableProperty]
        private int solidPolygonBlue = 0;

        [ObservableProperty]
        private int brightnessPolygonRed = 0;
        [ObservableProperty]
        private int brightnessPolygonGreen = 0;
        [ObservableProperty]
        private int brightnessPolygonBlue = 0;
        [ObservableProperty]
        private int borderWidth = 0;
        [ObservableProperty]
        private int filteringMethod = 0;
        
        /// <summary>
        /// Strength starts at 1, while every other numeric setting starts at 0.
        /// </summary>
        [ObservableProperty]
        private int strength = 1;

        [ObservableProperty]
        private bool isSolidLinked;
        [ObservableProperty]
        private bool isBrightnessLinked;

        /// <summary>
        /// These shared labels are set once when the type initializes and are overwritten whenever
        /// any instance reads Name.
        /// </summary>
        public static string ListItem_Custom = LanguageUtils.GetLanguageText(GL_Custom);
        public static string ListItem_EdgeBlending = LanguageUtils.GetLanguageText(GL_EdgeBlending);
        public static string ListItem_Default = LanguageUtils.GetLanguageText(GL_Default);

        public string Name
        {
            get
            {
                // Fetching again on each read lets the label follow a language change without
                // rebuilding the model.
                ListItem_Custom = LanguageUtils.GetLanguageText(GL_Custom);
                ListItem_EdgeBlending = LanguageUtils.GetLanguageText(GL_EdgeBlending);
                ListItem_Default = LanguageUtils.GetLanguageText(GL_Default);
                if (Type == 0)
                {
                    // D2 pads CountIndex to at least two digits, so 3 gives the prefix followed by
                    // "03", while 123 stays "123".
                    return String.Format(ListItem_Custom+ "{0:D2}", CountIndex);
                }
                else if (Type == 1)
                {
                    return String.Format(ListItem_EdgeBlending + "{0:D2}", CountIndex);
                }
                else if (Type == 2)
                {
                    // Type 2 ignores CountIndex and formats the default text with no arguments.
                    return String.Format(ListItem_Default, Array.Empty<object>());
                }
                else
                {
                    // Any Type outside 0 to 2 appends "0" to the default label.
                    return ListItem_Default + "0";
                }
            }
        }
    }
}
