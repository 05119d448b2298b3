/*
 * Five nested record classes describe content areas, display devices, cameras, cursor coordinates
 * and automatic adjustment settings. Each is a flat set of auto-properties with no behaviour.
 * Every string property starts as "" and every number starts at zero, so a new instance has no
 * null strings. All five classes repeat contentAreaId, insertUserId, updateUserId and projectId.
 */
using System;

namespace IIAWebApi.DataModel;
/// <summary>
/// The outer class has no members of its own, only nested types, so callers must qualify them, as
/// in GEODataModel.CameraDataModel.
/// </summary>
public class GEODataModel
{
    public class ContentAreasDataModel
    {
        public string contentAreaId { set; get; } = "";

        public string contentAreaName { set; get; } = "";

        public string contentAreaType { set; get; } = "";

        /// <summary>
        /// The layout fields are free-form strings and ints; nothing here checks them against any
        /// set of allowed values.
        /// </summary>
        public string pjLayoutOrientation { set; get; } = "";

        public int pjLayoutUnitHorizontal { set; get; }

        public int pjLayoutUnitVertical { set; get; }

        public int pjLayoutStackLayer { set; get; }

        public string cameraLayoutType { set; get; } = "";

        public string cameraLayoutArrangementDirection { set; get; } = "";

        public int cameraLayoutUnitCount { set; get; }

        public string insertUserId { set; get; } = "";

        public string updateUserId { set; get; } = "";

        /// <summary>
        /// This has no initializer, so an instance that is never set holds DateTime.MinValue rather
        /// than a null.
        /// </summary>
        public DateTime lastAdjustedAt { set; get; }

        public int projectId { set; get; }
    }
    public class DisplayDeviceDataModel
    {
        public string contentAreaId { set; get; } = "";

        public string displayDeviceId { set; get; } = "";

        public string displayDeviceType { set; get; } = "";

        public string displayDeviceModel { set; get; } = "";

        public string ipAddress { set; get; } = "";

        public string port { set; get; } = "";

        public string userName { set; get; } = "";

        public string password { set; get; } = "";

        public int outputCount { set; get; }

        /// <summary>
        /// The explicit = 0 on these three layout positions gives the same value as the int
        /// default.
        /// </summary>
        public int layoutPositionUnitHorizontal { set; get; } = 0;

        public int layoutPositionUnitVertical { set; get; } = 0;

        public int layoutPositionStackLayer { set; get; } = 0;

        public string insertUserId { set; get; } = "";

        public string updateUserId { set; get; } = "";

        public int projectId { set; get; }
    }
    public class CameraDataModel
    {
        public string contentAreaId { set; get; } = "";
        public string cameraId { set; get; } = "";
        public string cameraModelName { set; get; } = "";

        public string connectionType { set; get; } = "";

        public string ipAddress { set; get; } = "";

        public string layoutType { set; get; } = "";

        public string arrangementDirection { set; get; } = "";

        public int unitCount { set; get; }

        public string insertUserId { set; get; } = "";

        public string updateUserId { set; get; } = "";

        public int projectId { set; get; }
    }
    public class CursorCoordinatesDataModel
    {
        public string contentAreaId { set; get; } = "";

        public string cursorId { set; get; } = "";

        /// <summary>
        /// The cursor position is held as float, unlike the int layout and margin fields in the
        /// other classes.
        /// </summary>
        public float cursorX { set; get; }

        public float cursorY { set; get; }

        public string insertUserId { set; get; } = "";

        public string updateUserId { set; get; } = "";

        public int projectId { set; get; }  
    }
    public class AutoAdjustmentsDataModel
    {
        public string contentAreaId { set; get; } = "";

        public string coordinateSystem { set; get; } = "";

        public string targetCamera { set; get; } = "";

        /// <summary>
        /// Overlap percentages are ints, so a fractional percentage such as 12.5 cannot be held.
        /// </summary>
        public int overlapHorizontalPercentage { set; get; }

        public int overlapVerticalPercentage { set; get; }

        public string screenType { set; get; } = "";

        public string marginUnit { set; get; } = "";

        /// <summary>
        /// All four margins are plain ints; their unit is held separately as a string in
        /// marginUnit.
        /// </summary>
        public int marginTop { set; get; } = 0;

        public int marginBottom { set; get; } = 0;

        public int marginLeft { set; get; } = 0;

        public int marginRight { set; get; } = 0;

        public string marginAutoMasking { set; get; } = "";

        public string insertUserId { set; get; } = "";

        public string updateUserId { set; get; } = "";

        /// <summary>
        /// This explicit 0 matches the implicit default that projectId has in the other four
        /// classes.
        /// </summary>
        public int projectId { set; get; } = 0;
    }
}
