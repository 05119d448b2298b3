/*
 * Holds a single integer Mode, which is zero unless set.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsBlacklevelSetting
    {
        public int Mode { get; set; }
    }
}
