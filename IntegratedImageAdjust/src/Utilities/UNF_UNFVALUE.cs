namespace LorviZa.Utilities
{
    /// <summary>
    /// One colour value of the uniformity adjustment grid (a gain or a measured level), one float
    /// per channel; 1.0 is the full value.
    /// </summary>
    public struct UNF_UNFVALUE
    {
        public float r;
        public float g;
        public float b;
    }
}
