/*
 * Holds uniformity correction state: a native handle each for the flexible and gradient modes, a
 * flag for whether flexible mode is available, a list of flexible entries, and one colour for each
 * gradient direction. The class only stores these values, and its properties pass straight through
 * to the fields.
 */
using System;
using System.Collections.Generic;
using LorviZa.Model;

namespace LorviZa.Service
{
    public class IIAUniformityData
    {
        private IntPtr _iRmiaGeoUniformityFlexible = IntPtr.Zero;
        private IntPtr _iRmiaGeoUniformityGradient = IntPtr.Zero;
        private bool _isAvailFlexibleMode;
        /// <summary>
        /// Starts as an empty list, but the FlexibleList setter swaps in whatever list is passed,
        /// so callers holding the old reference no longer see later changes.
        /// </summary>
        private List<IIAFlexibleInfo> _flexibleList = new List<IIAFlexibleInfo>();
        private RmiaColorWRGB _gradientColorVer;
        private RmiaColorWRGB _gradientColorHor;

        public IntPtr IRmiaGeoUniformityFlexible
        {
            get { return _iRmiaGeoUniformityFlexible; }
            set { _iRmiaGeoUniformityFlexible = value; }
        }

        public IntPtr IRmiaGeoUniformityGradient
        {
            get { return _iRmiaGeoUniformityGradient; }
            set { _iRmiaGeoUniformityGradient = value; }
        }

        public bool IsAvailFlexibleMode
        {
            get { return _isAvailFlexibleMode; }
            set { _isAvailFlexibleMode = value; }
        }
        
        public List<IIAFlexibleInfo> FlexibleList
        {
            get { return _flexibleList; }
            set { _flexibleList = value; }
        }

        public RmiaColorWRGB GradientColorVer
        {
            get { return _gradientColorVer; }
            set { _gradientColorVer = value; }
        }

        public RmiaColorWRGB GradientColorHor
        {
            get { return _gradientColorHor; }
            set { _gradientColorHor = value; }
        }
    }
}
