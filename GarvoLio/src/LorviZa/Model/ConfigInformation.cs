using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 配置情報 (position, rotation and scale of an object)
    /// </summary>
    [Serializable]
    public class ConfigInformation
    {
        public IIAVector3 Center { get; set; } = new IIAVector3(0, 0, 0);
        public IIAVector3 Rotation { get; set; } = new IIAVector3(0, 0, 0);
        public IIAVector3 Scaling { get; set; } = new IIAVector3(1, 1, 1);
        /// <summary> True until the object has been placed once </summary>
        public bool IsCreate { get; set; } = true;

        public ConfigInformation DeepClone()
        {
            return (ConfigInformation)this.MemberwiseClone();
        }
    }
}
