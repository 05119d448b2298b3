/*
 * BitmapData starts null rather than empty, so readers must check it before enumerating.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsMaskingBitmapData
    {
        public List<string> BitmapData { get; set; } = null;
    }
}
