/*
 * Data record per lens: a name, float values named Wide, Tele and Fixed, and a string array named
 * Projector.
 */
namespace ProjectorSettingSimulator.ProjectorModel
{
    public class LensTransmittanceModel
    {
        public string LensName { get; set; }
        public float Wide { get; set; }
        public float Tele { get; set; }
        public float Fixed { get; set; }
        public string[] Projector { get; set; }
    }
}
