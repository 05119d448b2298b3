/*
 * A BaseObject with a get-only list of BaseObject items, so a group can contain any
 * BaseObject-derived item, including other groups.
 */
using System.Collections.Generic;

namespace LorviZa.Model
{
    /// <summary>
    /// マーカーグループのクラス
    /// </summary>
    [System.Serializable]
    public class MarkerGroupObject : BaseObject
    {
        /// <summary>
        /// マーカーリスト
        /// </summary>
        public List<BaseObject> MarkerList
        {
            get
            {
                return _markerList;
            }
        }

        private List<BaseObject> _markerList = new List<BaseObject>();
    }
}
