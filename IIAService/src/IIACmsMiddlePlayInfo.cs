/*
 * Groups one play entry's info with its content entries; the list stays null until a caller
 * assigns it.
 */
using System.Collections.Generic;

namespace LorviZa.Service
{
    /// <summary>
    /// ラッパー内の Middle Playinfo
    /// </summary>
    public class IIACmsMiddlePlayInfo
    {
        public CmsMiddlePlayInfo MiddlePlayInfo { get; set; }
        public List<CmsMiddleContentInfo> MiddleContentInfoList { get; set; }
    }
}
