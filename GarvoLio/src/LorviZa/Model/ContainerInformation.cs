using System;

namespace LorviZa.Model
{
    /// <summary>
    /// ビデオコンテナ情報 (VideoContents.ContainerInfo)
    /// </summary>
    [Serializable]
    public class ContainerInformation
    {
    }
}
