/*
 * Holds a single IsOpened flag, which is false until it is set.
 */
namespace LorviZa.Services
{
    public class UseTransmittanceSettingMessage
    {
        public bool IsOpened;
    }
}
