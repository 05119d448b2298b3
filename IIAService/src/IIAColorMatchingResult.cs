/*
 * Bundles a projector object with its color unevenness data and white balance data. All three are
 * created at construction, so no property starts out null, and each setter replaces its object
 * without checks.
 */
namespace LorviZa.Service
{
    public class IIAColorMatchingResult
    {
        private IIAPjObject _pjObject = new IIAPjObject();
        public IIAPjObject PjObject
        {
            get { return _pjObject; }
            set { _pjObject = value; }
        }

        private IIAColorData _colorData = new IIAColorData();
        public IIAColorData ColorData
        {
            get { return _colorData; }
            set { _colorData = value; }
        }

        private IIAWhiteBalanceData _wbData = new IIAWhiteBalanceData();
        public IIAWhiteBalanceData WhiteBalanceData
        {
            get { return _wbData; }
            set { _wbData = value; }
        }
    }
}
