/*
 * Describes an audio stream as a codec type plus sampling frequency, channel and bitrate integers.
 * The codec starts as LPCM and the numbers start at 0. The setters accept any integer, including
 * negative values.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class AudioStreamInformation
    {
        private CodecTypes _codecType = CodecTypes.LPCM;
        public CodecTypes CodecType
        {
            get { return _codecType; }
            set { _codecType = value; }
        }

        private int _samplingFrequency = 0;
        public int SamplingFrequency
        {
            get { return _samplingFrequency; }
            set { _samplingFrequency = value; }
        }

        private int _channel = 0;
        public int Channel
        {
            get { return _channel; }
            set { _channel = value; }
        }

        private int _bitrate = 0;

        public int Bitrate
        {
            get { return _bitrate; }
            set { _bitrate = value; }
        }

    }
}
