using System;

namespace LorviZa.Model
{
    /// <summary>
    /// エッジブレンディング 明るさ (inside/outside of the overlap)
    /// </summary>
    [Serializable]
    public class EdgeBlendingBright
    {
        /// <summary> RGB as a decimal long in a string </summary>
        public string Color { get; set; } = "0";
        public int InterLocked { get; set; }

        public EdgeBlendingBright DeepClone()
        {
            return (EdgeBlendingBright)this.MemberwiseClone();
        }
    }
}
