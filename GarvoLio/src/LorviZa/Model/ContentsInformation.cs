using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 投影コンテンツ情報 (ProjectorObject.ContentsInfo, FmpObject.ContentsInfoList)
    /// </summary>
    [Serializable]
    public class ContentsInformation
    {
    }
}
