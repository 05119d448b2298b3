/*
 * Holds the request and response shapes for a device-detail lookup. The request pairs a SessionId
 * with a DeviceId. The response wraps a list of detail records in Info. Each detail nests fan
 * readings, a filter with three parts lists, signal frequency data, four fixed lamp slots and an
 * error list. Every list and nested object is initialized, so a new instance has empty lists and
 * default child objects rather than nulls.
 */
using System.Collections.Generic;
namespace IIAWebApi.DataModel
{
    /// <summary>
    /// Both request strings default to "", so an unset field is sent as an empty string rather than
    /// omitted.
    /// </summary>
    public class MMCSSearchDeviceDetailDataModel
    {
        public string SessionId { set; get; } = "";

        public string DeviceId { set; get; } = "";
    }
    public class MMCSDeviceDetailRespDataModel
    {
        /// <summary>
        /// A response can hold any number of device records, including none; a new instance starts
        /// with an empty list.
        /// </summary>
        public List<MMCSDeviceDetailDataModel> Info { set; get; } = new List<MMCSDeviceDetailDataModel>();
    }
    public class MMCSDeviceDetailDataModel
    {
        public int AvMuteStatus { set; get; }

        public int ConnectStatus { set; get; }

        /// <summary>
        /// Result is an int status per device; its meaning is not defined in this code.
        /// </summary>
        public int Result { set; get; }

        public string DeviceId { set; get; } = "";

        public string ModelName { set; get; } = "";

        public string Name { set; get; } = "";

        public string ErrorInfo { set; get; } = "";

        public List<MMCSDeviceFanPartsDataModel> FanParts { set; get; } = new List<MMCSDeviceFanPartsDataModel>();

        /// <summary>
        /// Filter starts as an empty MMCSDeviceFilterDataModel with three empty parts lists.
        /// </summary>
        public MMCSDeviceFilterDataModel Filter { set; get; } = new MMCSDeviceFilterDataModel();

        public string IPAddress { set; get; } = "";

        public string InputSelect { set; get; } = "";

        public string InputSignal { set; get; } = "";

        public MMCSDeviceSignalFreqDataModel SignalFreq { set; get; } = new MMCSDeviceSignalFreqDataModel();

        /// <summary>
        /// Lamps are four fixed properties rather than a list, so a device with more lamps cannot
        /// be represented; IsExist on each slot records whether that lamp is present.
        /// </summary>
        public MMCSDeviceLampDataModel Lamp1 { set; get; } = new MMCSDeviceLampDataModel();

        public MMCSDeviceLampDataModel Lamp2 { set; get; } = new MMCSDeviceLampDataModel();

        public MMCSDeviceLampDataModel Lamp3 { set; get; } = new MMCSDeviceLampDataModel();

        public MMCSDeviceLampDataModel Lamp4 { set; get; } = new MMCSDeviceLampDataModel();

        public string LightDevice1Runtime { set; get; } = "";

        public string LightDevice2Runtime { set; get; } = "";

        public string MainVersion { set; get; } = "";

        public string ParentGroupId { set; get; } = "";

        public string ParentGroupName { set; get; } = "";

        public string PowerStatus { set; get; } = "";

        public string SerialNumber { set; get; } = "";

        public string TotalUsedTime { set; get; } = "";

        /// <summary>
        /// Errors are a list of string-only records; a new instance starts with no entries.
        /// </summary>
        public List<MMCSDeviceErrorDataModel> Error { set; get; } = new List<MMCSDeviceErrorDataModel>();
    }

    public class MMCSDeviceErrorDataModel
    {
        public string Detail { set; get; } = "";

        public string DetailMessageId { set; get; } = "";

        public string ProcedureMessage { set; get; } = "";

        public string Status { set; get; } = "";

        public string SubMessage { set; get; } = "";
    }

    public class MMCSDeviceSignalFreqDataModel
    {
        public string HorizontalClockNumber { set; get; } = "";

        /// <summary>
        /// Status here is an int while the frequency and clock counts beside it are strings.
        /// </summary>
        public int Status { set; get; }

        public string SignalFreq { set; get; } = "";

        public string VerticalClockNumber { set; get; } = "";
    }
    public class MMCSDeviceFanPartsDataModel
    {
        public string Name { set; get; } = "";

        public int Rpm { set; get; }

        public int Status { set; get; }
    }
    public class MMCSDeviceFilterDataModel
    {
        public int AveTimePer1Day { set; get; }

        /// <summary>
        /// One parts model is reused for the cleaning, overhaul and replacement lists, each item
        /// carrying a name with two int time counters.
        /// </summary>
        public List<MMCSDevicePartsDataModel> CleaningParts { set; get; } = new List<MMCSDevicePartsDataModel>();

        public List<MMCSDevicePartsDataModel> OverhaulParts { set; get; } = new List<MMCSDevicePartsDataModel>();

        public List<MMCSDevicePartsDataModel> ReplaceParts { set; get; } = new List<MMCSDevicePartsDataModel>();
    }
    public class MMCSDevicePartsDataModel
    {
        public string PartsName { set; get; } = "";

        public int NotifyTime { set; get; }

        public int UsedTime { set; get; }
    }

    /// <summary>
    /// Each lamp slot pairs two flags with an int status and an int time counter.
    /// </summary>
    public class MMCSDeviceLampDataModel
    {
        public bool IsExist { set; get; }

        public bool IsOn { set; get; }

        public int Status { set; get; }

        public int Time { set; get; }
    }
}
