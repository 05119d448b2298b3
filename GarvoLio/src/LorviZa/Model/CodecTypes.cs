namespace LorviZa.Model
{
    /// <summary>
    /// コーデックタイプ．
    /// </summary>
    public enum CodecTypes
    {
        /// <summary>
        /// h264.
        /// </summary>
        H264 = 1211250228,

        /// <summary>
        /// HEVC.
        /// </summary>
        HEVC = 1212503619,

        /// <summary>
        /// HAP.
        /// </summary>
        HAP = 1212239904,

        /// <summary>
        /// lpcm.
        /// </summary>
        LPCM = 1212239905,

        /// <summary>
        /// acc.
        /// </summary>
        AAC = 1094796064,

        /// <summary>
        /// other.
        /// </summary>
        OTHER = 1094796065,
        // Names that callers in the other projects use, where no member above means the same
        CODEC_DEFAULT = 1212503620,
    }
}
