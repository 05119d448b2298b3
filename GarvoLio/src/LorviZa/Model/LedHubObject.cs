/*
 * A tree node built on GeneralObject that owns a list of LedMarkerObject items and one
 * LedHubInformation. Its constructor marks every instance with TreeType Layout, where FmpObject
 * uses LayoutAndSystem.
 */
using System;
using System.Collections.Generic;

using GarvoLio.Data;
namespace LorviZa.Model
{
    /// <summary>
    /// 発光ハブ情報クラス
    /// </summary>
    [Serializable]
    public class LedHubObject : GeneralObject
    {
        /// <summary>
        /// 発光マーカーリスト
        /// </summary>
        public List<LedMarkerObject> LedMarkerList
        {
            get
            {
                return _ledMarkerList;
            }
        }

        /// <summary>
        /// 発光ハブ情報
        /// </summary>
        public LedHubInformation LedHubInfo
        {
            get
            {
                return _ledHubInfo;
            }
            set
            {
                _ledHubInfo = value;
            }
        }

        /// <summary>
        /// The list is exposed get-only, so this instance is kept for the object's life and markers
        /// are added or removed in place.
        /// </summary>
        private List<LedMarkerObject> _ledMarkerList = new List<LedMarkerObject>();
        private LedHubInformation _ledHubInfo = new LedHubInformation();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LedHubObject()
        {
            //ツリーのタイプ
            TreeType = TreeTypes.Layout;
        }
    }
}
