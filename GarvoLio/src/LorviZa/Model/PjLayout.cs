/*
 * One area of a projector layout as a BaseObject. It holds the device IDs assigned to the area,
 * its name, start and end points, centre, size and rotation, and its row and column. It also has
 * point-filter settings, an effective point ratio, a description and per-device results. All
 * geometric values are stored independently: changing StartX or EndX neither moves Center nor
 * resizes LayoutWidth, so they agree only if each is set. Point here is the System.Windows struct,
 * so Center is copied on every get and set.
 */
using System.Collections.Generic;
using System.Windows;

using GarvoLio.Data;

namespace LorviZa.Model
{
    /// <summary>
    /// プロジェクター情報クラス
    /// </summary>
    [System.Serializable]
    public class PjLayout :BaseObject
    {
        /// <summary>
        /// DevicseID and DevicseSubID have setters, so a whole list can be replaced or set to null,
        /// unlike FilterList.
        /// </summary>
        public List<string> DevicseID
        {
            get
            {
                return _devicesID;
            }

            set
            {
                _devicesID = value;
            }
        }

        public List<string> DevicseSubID
        {
            get
            {
                return _devicesSubID;
            }

            set
            {
                _devicesSubID = value;
            }
        }

        /// <summary>
        /// プロジェクター自身のID
        /// </summary>
        public string ObjNameHV
        {
            get
            {
                return _objNameHV;
            }

            set
            {
                _objNameHV = value;
            }
        }

        /// <summary>
        /// プロジェクターのレイアウトの始点XPoint
        /// </summary>
        public double StartX
        {
            get
            {
                return _startX;
            }
            set
            {
                _startX = value;
            }
        }
        /// <summary>
        /// プロジェクターのレイアウトの始点YPoint
        /// </summary>
        public double StartY
        {
            get
            {
                return _startY;
            }
            set
            {
                _startY = value;
            }
        }

        /// <summary>
        /// プロジェクターのレイアウトの終点XPoint
        /// </summary>
        public double EndX
        {
            get
            {
                return _endX;
            }

            set
            {
                _endX = value;
            }
        }
        /// <summary>
        /// プロジェクターのレイアウトの終点YPoint
        /// </summary>
        public double EndY
        {
            get
            {
                return _endY;
            }

            set
            {
                _endY = value;
            }
        }

        /// <summary>
        /// プロジェクターのレイアウトの中心点XPoint
        /// </summary>
        public Point Center
        {
            // Center returns a copy of the Point; to move it, assign a new Point rather than
            // changing X or Y on the returned value.
            get
            {
                return _center;
            }

            set
            {
                _center = value;
            }
        }

        /// <summary>
        /// プロジェクターのレイアウトのサイズ情報幅
        /// </summary>
        public double LayoutWidth
        {
            get
            {
                return _layoutWidth;
            }
            set
            {
                _layoutWidth = value;
            }
        }

        /// <summary>
        /// プロジェクターのレイアウトのサイズ情報高さ
        /// </summary>
        public double LayoutHeight
        {
            get
            {
                return _layoutHeight;
            }
            set
            {
                _layoutHeight = value;
            }
        }

        /// <summary>
        /// プロジェクターの回転角度
        /// </summary>
        public double Rotation
        {
            get
            {
                return _rotation;
            }
            set
            {
                _rotation = value;
            }
        }

        /// <summary>
        /// Row and column of this area in the projector layout (matched with CamLayout's).
        /// </summary>
        public int PjLayoutRow { get; set; }
        /// <summary>
        /// PjLayoutRow and PjLayoutColumn default to 0 and are not range-checked against any grid
        /// size.
        /// </summary>
        public int PjLayoutColumn { get; set; }

        /// <summary>
        /// FilterEnable is a separate flag; FilterList keeps its entries whether or not filtering
        /// is enabled.
        /// </summary>
        public bool FilterEnable
        {
            get
            {
                return filterEnable;
            }
            set
            {
                filterEnable = value;
            }
        }

        public List<GarvoLio.Data.IIAPointFilterInfo> FilterList
        {
            get
            {
                return filterList;
            }
            
        }

        /// <summary>
        /// Defaults to 0 and is not clamped to any range.
        /// </summary>
        public double EffectivePointRatio
        {
            get
            {
                return _effectivePointRatio;
            }

            set
            {
                _effectivePointRatio = value;
            }
        }

        public string PjlayoutDescription
        {
            get
            {
                return _pjlayoutDescription;
            }

            set
            {
                _pjlayoutDescription = value;
            }
        }

        /// <summary>
        /// Settable, so the list can be replaced; code holding the old reference will not see the
        /// new list.
        /// </summary>
        public List<PjDeviceResult> PjDeviceResultList
        {
            get
            {
                return _pjDeviceResultList;
            }

            set
            {
                _pjDeviceResultList = value;
            }
        }
        
        #region Field
        private List<string> _devicesID =new List<string>();
        private List<string> _devicesSubID = new List<string>();
        private List<PjDeviceResult> _pjDeviceResultList = new List<PjDeviceResult>();

        private string _objNameHV = string.Empty;

        /// <summary>
        /// Start, end, size and rotation all start at 0, so a new layout has zero extent until
        /// these are set.
        /// </summary>
        private double _startX;
        private double _startY;
        private double _endX;
        private double _endY;
        private double _layoutWidth;
        private double _layoutHeight;
        private double _rotation;
        private bool filterEnable;
        private double _effectivePointRatio;

        /// <summary>
        /// Center is explicitly initialized to (0,0), which matches the struct default.
        /// </summary>
        private Point _center = new Point(0d, 0d);
        #endregion フィールド

        /// <summary>
        /// Created once and exposed get-only, so filters are added or removed in place.
        /// </summary>
        private List<GarvoLio.Data.IIAPointFilterInfo> filterList = new List<GarvoLio.Data.IIAPointFilterInfo>();

        /// <summary>
        /// The description starts empty, not null.
        /// </summary>
        private string _pjlayoutDescription = "";

    }
}
