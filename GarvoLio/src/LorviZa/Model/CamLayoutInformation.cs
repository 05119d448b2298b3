using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    /// <summary>
    /// カメラ配置情報 (cameras over a content area, as a grid of CamLayoutNumH x CamLayoutNumV)
    /// </summary>
    [Serializable]
    public class CamLayoutInformation
    {
        public int CamNum { get; set; }
        public int CamLayoutNumH { get; set; }
        public int CamLayoutNumV { get; set; }
        public List<CamLayout> CamLayoutList { get; set; } = new List<CamLayout>();
    }
}
