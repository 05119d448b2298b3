/*
 * Holds a user and a password string, both "" by default.
 */
namespace IIAWebApi.DataModel
{
    public class MMCSStartRequestDataModel
    {
        public string user { set; get; } = "";
        public string password { set; get; } = "";
    }
}
