/*
 * The root container for a project: a project ID, an update-time string, one SpaceComponent and a
 * list for each kind of object, adjustment and content. Space and every collection are exposed
 * get-only and created once with the object, so callers fill them in place. Only ProjId and
 * UpdateTime can be replaced.
 */
using System.Collections.Generic;

namespace LorviZa.Model
{

    [System.Serializable]
    public class MasterDataSet
    {
        public string ProjId
        {
            get
            {
                return _projId;
            }

            set
            {
                _projId = value;
            }
        }

        /// <summary>
        /// UpdateTime is a string; no date format is parsed or enforced.
        /// </summary>
        public string UpdateTime
        {
            get
            {
                return _updateTime;
            }

            set
            {
                _updateTime = value;
            }
        }

        public SpaceComponent Space
        {
            get
            {
                return _space;
            }
        }

        public List<StructureObject> StructureList
        {
            get
            {
                return _structureList;
            }
        }

        public List<ProjectorObject> ProjectorList
        {
            get
            {
                return _projectorList;
            }
        }

        public List<CameraObject> CameraList
        {
            get
            {
                return _cameraList;
            }
        }

        public List<FmpObject> FmpList
        {
            get
            {
                return _fmpList;
            }
        }

        public List<MarkerObject> MarkerList
        {
            get
            {
                return _markerList;
            }
        }

        public List<MarkerGroupObject> MarkerGroupList
        {
            get
            {
                return _markerGroupList;
            }
        }

        public List<LedHubObject> LedHubList
        {
            get
            {
                return _ledHubList;
            }
        }

        public List<CursorObject> CursorList
        {
            get
            {
                return _cursorList;
            }
        }

        public List<CursorGroupObject> CursorGroupList
        {
            get
            {
                return _cursorGroupList;
            }
        }

        public List<AutoAdjustParam> AutoAdjustParamList
        {
            get
            {
                return _autoAdjustParamList;
            }
        }

        /// <summary>
        /// Typed as the base AdjustData, so one list can hold EdgeBlendingAdjustData and
        /// LineMaskAdjustData items side by side; readers must test the runtime type.
        /// </summary>
        public List<AdjustData> AdjustDataList
        {
            get
            {
                return _adjustDataList;
            }
        }

        /// <summary>
        /// Typed as BaseContents, so it can hold ImageContents and PlayListContents items.
        /// PlayListContents also has its own list below, and nothing here keeps the two in step.
        /// </summary>
        public List<BaseContents> ContentsList
        {
            get
            {
                return _contentsList;
            }
        }

        public List<PlayListContents> PlayListContentsList
        {
            get
            {
                return _playListContentsList;
            }
        }

        public List<ScheduleContents> ScheduleContentsList
        {
            get
            {
                return _scheduleContentsList;
            }
        }

        /// <summary>
        /// Both strings start empty, not null, on a new instance.
        /// </summary>
        private string _projId = string.Empty;
        private string _updateTime = string.Empty;
        /// <summary>
        /// Space, like every list that follows, is assigned only here, so its reference stays fixed
        /// for the life of the object.
        /// </summary>
        private SpaceComponent _space = new SpaceComponent();
        private List<StructureObject> _structureList = new List<StructureObject>();
        private List<ProjectorObject> _projectorList = new List<ProjectorObject>();
        private List<CameraObject> _cameraList = new List<CameraObject>();
        /// <summary>
        /// FmpList, MarkerList and LedHubList hold GeneralObject-derived nodes. A
        /// MarkerGroupObject's own MarkerList may reference the same markers, and no uniqueness
        /// across lists is checked.
        /// </summary>
        private List<FmpObject> _fmpList = new List<FmpObject>();
        private List<MarkerObject> _markerList = new List<MarkerObject>();
        private List<MarkerGroupObject> _markerGroupList = new List<MarkerGroupObject>();
        private List<LedHubObject> _ledHubList = new List<LedHubObject>();
        private List<CursorObject> _cursorList = new List<CursorObject>();
        private List<CursorGroupObject> _cursorGroupList = new List<CursorGroupObject>();
        private List<AutoAdjustParam> _autoAdjustParamList = new List<AutoAdjustParam>();
        private List<AdjustData> _adjustDataList = new List<AdjustData>();
        private List<BaseContents> _contentsList = new List<BaseContents>();
        private List<PlayListContents> _playListContentsList = new List<PlayListContents>();
        private List<ScheduleContents> _scheduleContentsList = new List<ScheduleContents>();
    }
}
