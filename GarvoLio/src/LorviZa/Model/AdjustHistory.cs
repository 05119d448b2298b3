/*
 * Holds one adjustment's history: the id and type of the current adjust data, two lists of
 * AdjustData entries, and a saved-time string kept as plain text. It is only state, and nothing
 * here orders, bounds or checks its values.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    [Serializable]
    public class AdjustHistory
    {
        private int _currentAdjustDataId = 0;
        public int CurrentAdjustDataId
        {
            get { return _currentAdjustDataId; }
            set { _currentAdjustDataId = value; }
        }

        private AdjustDataTypes _currentAdjustDataType;
        public AdjustDataTypes CurrentAdjustDataType
        {
            get { return _currentAdjustDataType; }
            set { _currentAdjustDataType = value; }
        }

        /// <summary>
        /// Getter-only, so callers can add or remove entries but cannot swap the list.
        /// PjadjustDataList is different: its setter can replace the list or set it to null.
        /// </summary>
        private List<AdjustData> _adjustDataList = new List<AdjustData>();
        public List<AdjustData> AdjustDataList
        {
            get { return _adjustDataList; }
        }

        private string _savedTime = "";
        public string SavedTime
        {
            get { return _savedTime; }
            set { _savedTime = value; }
        }

        private List<AdjustData> _pjadjustDataList = new List<AdjustData>();

        public List<AdjustData> PjadjustDataList
        {
            get { return _pjadjustDataList; }
            set { _pjadjustDataList = value; }
        }

    }
}
