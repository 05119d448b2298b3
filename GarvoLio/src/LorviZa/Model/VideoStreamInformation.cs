/*
 * Describes one video stream: codec, frame structure, resolution, aspect ratio and frame rate. The
 * codec starts as H264 and the three detail objects are created at construction.
 * FrameStructureType starts at its enum's zero value, and all properties are plain pass-throughs.
 */
using System;
using System.Xml.Serialization;
using GarvoLio.Enumeration;

namespace LorviZa.Model
{
    [Serializable]
    public class VideoStreamInformation
    {
        /// <summary>
        /// New streams report H264 until CodecType is set, so an unset codec cannot be told apart
        /// from a real H264 stream.
        /// </summary>
        private CodecTypes _codecType = CodecTypes.H264;
        /// <summary>
        /// The resolution, aspect and frame-rate objects are created at construction, so their
        /// getters return an object until a setter replaces it, possibly with null.
        /// </summary>
        private Resolution _resolutionInfo = new Resolution();
        private Aspect _aspectInfo = new Aspect();
        private FrameRate _frameRateInfo = new FrameRate();
        private FrameStructureTypes _frameStructureType;

        public CodecTypes CodecType
        {
            get { return _codecType; }
            set { _codecType = value; }
        }

        public FrameStructureTypes FrameStructureType
        {
            get { return _frameStructureType; }
            set { _frameStructureType = value; }
        }

        public Resolution ResolutionInfo
        {
            get { return _resolutionInfo; }
            set { _resolutionInfo = value; }
        }

        public Aspect AspectInfo
        {
            get { return _aspectInfo; }
            set { _aspectInfo = value; }
        }

        public FrameRate FrameRateInfo
        {
            get { return _frameRateInfo; }
            set { _frameRateInfo = value; }
        }
    }
}
