/*
 * Holds a single Installation integer, which is zero unless set.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PrjsProjectorSetup
    {
        public int Installation { get; set; }
    }
}
