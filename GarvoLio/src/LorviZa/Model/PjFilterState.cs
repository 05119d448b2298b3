/*
 * Records, for one projector object ID, whether its point filter is on and which filter entries it
 * holds.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    /// <summary>
    /// カメラ配置ごとのプロジェクターのフィルター (CamLayout.PjObjectFilterList)
    /// </summary>
    [Serializable]
    public class PjFilterState
    {
        public PjFilterState()
        {
        }

        /// <summary>
        /// FilterList is always a new empty list; pjObjId is stored unchecked, so a null replaces
        /// the empty default.
        /// </summary>
        public PjFilterState(string pjObjId, bool filterEnable)
        {
            PjObjId = pjObjId;
            FilterEnable = filterEnable;
        }

        public string PjObjId { get; set; } = string.Empty;
        public bool FilterEnable { get; set; }
        public List<GarvoLio.Data.IIAPointFilterInfo> FilterList { get; set; } = new List<GarvoLio.Data.IIAPointFilterInfo>();
    }
}
