/*
 * Holds a single integer Mode, which is zero unless set.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsBlacklevelAreaSetting
    {
        public int Mode { get; set; }
    }
}
