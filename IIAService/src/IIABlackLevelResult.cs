/*
 * Pairs a projector object with its black level data; both are created at construction, so neither
 * property starts out null.
 */
namespace LorviZa.Service
{
    public class IIABlackLevelResult
    {
        private IIAPjObject _pjObject = new IIAPjObject();
        public IIAPjObject PjObject
        {
            get { return _pjObject; }
            set { _pjObject = value; }
        }

        private IIABlackLevelData _blackLevelData = new IIABlackLevelData();
        public IIABlackLevelData BlackLevelData
        {
            get { return _blackLevelData; }
            set { _blackLevelData = value; }
        }
    }
}
