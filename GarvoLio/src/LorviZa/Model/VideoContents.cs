using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorviZa.Model
{
    /// <summary>
    /// A video file entry; only the path and file size survive binary serialization.
    /// </summary>
    [Serializable]
    public class VideoContents : BaseContents
    {
        private string _contentsPath = string.Empty;
        /// <summary>
        /// Duration, container and stream details are NonSerialized, so after binary
        /// deserialization duration and container are 0 or null and the stream lists are empty;
        /// rebuild them from the file before use.
        /// </summary>
        [NonSerialized]
        private long _duration = 0;

        [NonSerialized]
        private ContainerInformation _containerInfo = new ContainerInformation();
        /// <summary>
        /// Stream lists have no setter; add and clear in place.
        /// </summary>
        [NonSerialized]
        private List<VideoStreamInformation> _videoStreamList = new List<VideoStreamInformation>();
        [NonSerialized]
        private List<AudioStreamInformation> _audioStreamList = new List<AudioStreamInformation>();

        /// <summary>
        /// File size persists, so compare it with the file on disk to tell whether the stored path
        /// still matches.
        /// </summary>
        private long _fileSize;

        /// <summary>
        /// ビデオコンテンツのファイルパスを表すファイルパスのプロパティをゲットし、セットします。
        /// </summary>
        public string ContentsPath
        {
            get { return _contentsPath; }
            set { _contentsPath = value; }
        }

        /// <summary>
        /// 再生時間のプロパティをゲットし、セットします。
        /// </summary>
        public long Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>
        /// コンテナ情報のプロパティをゲットし、セットします。
        /// </summary>
        public ContainerInformation ContainerInfo
        {
            get { return _containerInfo; }
            set { _containerInfo = value; }
        }

        /// <summary>
        /// ビデオストリームリストのプロパティをゲットします。
        /// </summary>
        public List<VideoStreamInformation> VideoStreamList
        {
            get { return _videoStreamList ?? (_videoStreamList = new List<VideoStreamInformation>()); }
        }

        /// <summary>
        /// オーディオストリームリストのプロパティをゲットします。
        /// </summary>
        public List<AudioStreamInformation> AudioStreamList
        {
            get { return _audioStreamList ?? (_audioStreamList = new List<AudioStreamInformation>()); }
        }

        /// <summary>
        /// ファイルサイズのプロパティをゲットし、セットします。
        /// </summary>
        public long FileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; }
        }
    }
}
