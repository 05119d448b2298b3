/*
 * Holds a time string and an observable collection of CameraInfoArea entries, each with a title,
 * plant names, a progress value and an activation flag.
 */
using System;
using System.Collections.ObjectModel;

namespace GarvoLio.Data
{
    [Serializable]
    public class CameraInfoArea
    {
        private string _areaTitle;

        private string _plantNames;

        private int _progress;

        private bool _isActivateChecked;

        /// <summary>
        /// The strings start empty rather than null, progress starts at 0, and the activation check
        /// starts on.
        /// </summary>
        public CameraInfoArea()
        {
            _areaTitle = string.Empty;
            _plantNames = string.Empty;
            _progress = 0;
            _isActivateChecked = true;
        }

        public string AreaTitle { get => _areaTitle; set => _areaTitle = value; }
        public string PlantNames { get => _plantNames; set => _plantNames = value; }
        public int Progress { get => _progress; set => _progress = value; }
        public bool IsActivateChecked { get => _isActivateChecked; set => _isActivateChecked = value; }
    }

    [Serializable]
    public class CameraInfoOutPutResult
    {
        public CameraInfoOutPutResult()
        {
        }

        private string _time;

        /// <summary>
        /// The collection starts empty; ObservableCollection raises CollectionChanged on add and
        /// remove, but replacing it through the setter sends no notice, since this class raises
        /// none.
        /// </summary>
        private ObservableCollection<CameraInfoArea> _cameraInfoAreas = new ObservableCollection<CameraInfoArea>();

        public string Time { get => _time; set => _time = value; }
        public ObservableCollection<CameraInfoArea> CameraInfoAreas { get => _cameraInfoAreas; set => _cameraInfoAreas = value; }
    }
}
