/*
 * Plain data holder for camera settings: every value is an int property over a private field, with
 * no validation, conversion or range checking, so each holds whatever a caller stores. Red, green,
 * blue, analog and digital gain each come as a value with its own min and max, and nothing here
 * keeps the value inside those bounds.
 */
namespace LorviZa.Service
{
    public class IIAAravisCamSetting
    {
        public int Brightness { get => _brightness; set => _brightness = value; }
        /// <summary>
        /// AutoGain, AutoExposure and AutoWhiteBalance are ints rather than bools, so any integer
        /// is accepted; their meaning is left to the code that reads them.
        /// </summary>
        public int AutoGain { get => _autoGain; set => _autoGain = value; }
        public int GainRed { get => _gainRed; set => _gainRed = value; }
        /// <summary>
        /// Min and max are independent fields; nothing stops a min from exceeding its max or the
        /// value from lying outside them.
        /// </summary>
        public int GainRedMin { get => _gainRedMin; set => _gainRedMin = value; }
        public int GainRedMax { get => _gainRedMax; set => _gainRedMax = value; }
        public int GainGreen { get => _gainGreen; set => _gainGreen = value; }
        public int GainGreenMin { get => _gainGreenMin; set => _gainGreenMin = value; }
        public int GainGreenMax { get => _gainGreenMax; set => _gainGreenMax = value; }
        public int GainBlue { get => _gainBlue; set => _gainBlue = value; }
        public int GainBlueMin { get => _gainBlueMin; set => _gainBlueMin = value; }
        public int GainBlueMax { get => _gainBlueMax; set => _gainBlueMax = value; }
        public int GainAnalog { get => _gainAnalog; set => _gainAnalog = value; }
        public int GainAnalogMin { get => _gainAnalogMin; set => _gainAnalogMin = value; }
        public int GainAnalogMax { get => _gainAnalogMax; set => _gainAnalogMax = value; }
        public int GainDigital { get => _gainDigital; set => _gainDigital = value; }
        public int GainDigitalMin { get => _gainDigitalMin; set => _gainDigitalMin = value; }
        public int GainDigitalMax { get => _gainDigitalMax; set => _gainDigitalMax = value; }
        public int AutoExposure { get => _autoExposure; set => _autoExposure = value; }
        public int ExposureTime { get => _exposureTime; set => _exposureTime = value; }
        public int AutoWhiteBalance { get => _autoWhiteBalance; set => _autoWhiteBalance = value; }
        public int ShutterSpeed { get => _shutterSpeed; set => _shutterSpeed = value; }
        /// <summary>
        /// Stored as a raw int code; no mapping to an actual pixel format is defined here.
        /// </summary>
        public int PixelFormat { get => _pixelFormat; set => _pixelFormat = value; }
        /// <summary>
        /// The type puts no upper or lower bound on FrameRate, so zero or negative values are
        /// stored as given.
        /// </summary>
        public int FrameRate { get => _frameRate; set => _frameRate = value; }

        private int _brightness;
        private int _autoGain;
        private int _gainRed;
        private int _gainRedMin;
        private int _gainRedMax;
        private int _gainGreen;
        private int _gainGreenMin;
        private int _gainGreenMax;
        private int _gainBlue;
        private int _gainBlueMin;
        private int _gainBlueMax;
        private int _gainAnalog;
        private int _gainAnalogMin;
        private int _gainAnalogMax;
        private int _gainDigital;
        private int _gainDigitalMin;
        private int _gainDigitalMax;
        private int _autoExposure;
        private int _exposureTime;
        private int _autoWhiteBalance;
        private int _shutterSpeed;
        private int _pixelFormat;
        private int _frameRate;

        /// <summary>
        /// The empty constructor leaves every field at 0, so a new instance reports zero gain,
        /// exposure time, shutter speed and frame rate until they are set.
        /// </summary>
        public IIAAravisCamSetting() { }
    }
}
