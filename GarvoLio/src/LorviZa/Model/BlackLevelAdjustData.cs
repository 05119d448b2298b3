/*
 * Extends AdjustData with black-level data: four BlackLevelLocation entries named L, T, R and B, a
 * BlackLevelSetting, a list of polygon locations and a default polygon. Every member is created
 * with the object, so none is null on a new instance.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    [Serializable]
    public class BlackLevelAdjustData : AdjustData
    {
        private BlackLevelLocation _blLocationL = new BlackLevelLocation();
        public BlackLevelLocation BlLocationL
        {
            get { return _blLocationL; }
            set { _blLocationL = value; }
        }

        private BlackLevelLocation _blLocationT = new BlackLevelLocation();
        public BlackLevelLocation BlLocationT
        {
            get { return _blLocationT; }
            set { _blLocationT = value; }
        }

        private BlackLevelLocation _blLocationR = new BlackLevelLocation();
        public BlackLevelLocation BlLocationR
        {
            get { return _blLocationR; }
            set { _blLocationR = value; }
        }

        private BlackLevelLocation _blLocationB = new BlackLevelLocation();
        public BlackLevelLocation BlLocationB
        {
            get { return _blLocationB; }
            set { _blLocationB = value; }
        }

        private BlackLevelSetting _blSetting = new BlackLevelSetting();
        public BlackLevelSetting BlSetting
        {
            get { return _blSetting; }
            set { _blSetting = value; }
        }

        /// <summary>
        /// Getter-only: the list reference is fixed, but entries can be added or removed. Adding
        /// the same BlackLevelLocation instance twice makes both entries change together, so use
        /// DeepClone to get an independent copy.
        /// </summary>
        private List<BlackLevelLocation> _polygonDataList = new List<BlackLevelLocation>();
        public List<BlackLevelLocation> PolygonDataList
        {
            get { return _polygonDataList; }
        }

        /// <summary>
        /// Settable, unlike PolygonDataList, so callers can swap in a new default location.
        /// </summary>
        private BlackLevelLocation _defaultPolygonData = new BlackLevelLocation();

        public BlackLevelLocation DefaultPolygonData
        {
            get { return _defaultPolygonData; }
            set { _defaultPolygonData = value; }
        }



    }
}
