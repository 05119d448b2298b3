namespace LorviZa.Model
{
    /// <summary>
    /// ZoomLens is 0, so it is the default.
    /// </summary>
    public enum LensTypeEnum
    {
        ZoomLens,
        FisheyeLens,
        // Names that callers in the other projects use, where no member above means the same
        ED,
        Fix,
        NP_ELPMB_Like,
    };
}
