namespace LorviZa.Model
{
    /// <summary>
    /// ZoomLens is 0, so it is the default.
    /// </summary>
    public enum LensTypeEnum
    {
        ZoomLens,
        FisheyeLens
    };
}
