/*
 * Holds what is known about one detected projector: its address and control port, a user ID and
 * two passwords (Password and PasswordPjLink), identity strings such as model, lens, device name,
 * serial number and MAC address, a command string, and two integer state codes. Every property is
 * a direct get/set over its backing field, with no validation and no change notification. Strings
 * start as empty strings and integers as 0, so a new instance can be read without null checks; a
 * setter given null stores null, though.
 */
namespace LorviZa.Model
{
    public class DetectProjectorInfo
    {
        private string _ipAddress = string.Empty;
        /// <summary>
        /// NTCtrlPort reads and writes this field; it stays 0 until a port is assigned.
        /// </summary>
        private int _ntcPort = 0;
        private string _userId = string.Empty;
        private string _password = string.Empty;
        private string _passwordPjLink = string.Empty;
        private string _modelName = string.Empty;
        private string _lensName = string.Empty;
        private string _deviceName = string.Empty;
        private string _serialNo = string.Empty;
        private string _macAddress = string.Empty;
        private string _command = string.Empty;
        /// <summary>
        /// ActivationState and ResponseState are raw integers: this class defines no named values
        /// for them, and the setters accept any int.
        /// </summary>
        private int _activationState = 0;
        private int _responseState = 0;

        public string IpAddress
        {
            get { return _ipAddress; }
            set { _ipAddress = value; }
        }

        public int NTCtrlPort
        {
            get { return _ntcPort; }
            set { _ntcPort = value; }
        }

        public string UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string PasswordPjLink
        {
            get { return _passwordPjLink; }
            set { _passwordPjLink = value; }
        }

        public string ModelName
        {
            get { return _modelName; }
            set { _modelName = value; }
        }

        public string LensName
        {
            get { return _lensName; }
            set { _lensName = value; }
        }

        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }

        public string SerialNo
        {
            get { return _serialNo; }
            set { _serialNo = value; }
        }

        public string MacAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }

        public string Command
        {
            get { return _command; }
            set { _command = value; }
        }

        public int ActivationState
        {
            get { return _activationState; }
            set { _activationState = value; }
        }
        public int ResponseState
        {
            get { return _responseState; }
            set { _responseState = value; }
        }
    }
}
