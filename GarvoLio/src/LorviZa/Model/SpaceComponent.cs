/*
 * Groups the objects of a space into seven separate lists: structures, projectors, cameras, FMPs,
 * markers, LED hubs and cursors. Each list is created at construction and exposed without a
 * setter, so callers add and remove items on the same instances. All lists are typed as
 * BaseObject, so nothing here stops an object of one kind from being placed in another kind's list
 * or in several lists at once.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorviZa.Model
{
    [Serializable]
    public class SpaceComponent
    {
        /// <summary>
        /// Each list is created here and never reassigned, so its getter never returns null.
        /// </summary>
        private List<BaseObject> _structureList = new List<BaseObject>();
        private List<BaseObject> _projectorList = new List<BaseObject>();
        private List<BaseObject> _cameraList = new List<BaseObject>();
        private List<BaseObject> _fmpList = new List<BaseObject>();
        /// <summary>
        /// マーカーリスト
        /// </summary>
        private List<BaseObject> _markerList = new List<BaseObject>();
        /// <summary>
        /// LedHubリスト
        /// </summary>
        private List<BaseObject> _ledHubList = new List<BaseObject>();
        /// <summary>
        /// カーソルリスト
        /// </summary>
        private List<BaseObject> _cursorList = new List<BaseObject>();
        /// <summary>
        /// 構造物リスト
        /// </summary>
        public List<BaseObject> StructureList
        {
            get { return _structureList; }
        }
        /// <summary>
        /// プロジェクタリスト
        /// </summary>
        public List<BaseObject> ProjectorList
        {
            get { return _projectorList; }
        }
        /// <summary>
        /// カメラリスト
        /// </summary>
        public List<BaseObject> CameraList
        {
            get { return _cameraList; }
        }
        /// <summary>
        /// FMPリスト
        /// </summary>
        public List<BaseObject> FmpList
        {
            get { return _fmpList; }
        }
        /// <summary>
        /// マーカーリスト
        /// </summary>
        public List<BaseObject> MarkerList
        {
            get { return _markerList; }
        }
        /// <summary>
        /// LedHubリスト
        /// </summary>
        public List<BaseObject> LedHubList
        {
            get { return _ledHubList; }
        }
        /// <summary>
        /// カーソルリスト
        /// </summary>
        public List<BaseObject> CursorList
        {
            get { return _cursorList; }
        }
    }
}
