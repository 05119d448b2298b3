/*
 * Wraps a DeviceId string; the response pairs an int Result with a list of these wrappers in Info,
 * which starts empty.
 */
using System.Collections.Generic;
namespace IIAWebApi.DataModel
{
    public class MMCSStartDeviceIdDataModel
    {
        public string DeviceId { set; get; } = "";

    }
    public class MMCSDeviceIdListRespDataModel
    {
        public int Result { set; get; }

        public List<MMCSStartDeviceIdDataModel> Info { set; get; } = new List<MMCSStartDeviceIdDataModel>();
    }
}
