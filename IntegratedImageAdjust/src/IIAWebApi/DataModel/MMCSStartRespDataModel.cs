/*
 * Pairs an int Result with an Info object whose SessionId starts as "", so Info is not null on a
 * new instance.
 */
namespace IIAWebApi.DataModel
{
    public class MMCSStartRespDataModel
    {
        public int Result { set; get; }

        public MMSStartSessionIdDataModel Info { set; get; } = new MMSStartSessionIdDataModel();
    }
    public class MMSStartSessionIdDataModel
    {
        public string SessionId { set; get; } = "";
    }
}
