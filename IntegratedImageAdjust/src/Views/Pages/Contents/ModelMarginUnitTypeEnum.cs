namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// Unit of the stored margin values (UnitType / TempUnitType): 0 is percent and 1 is pixels,
    /// as MarginSettingViewModel stores them.
    /// </summary>
    public enum ModelMarginUnitTypeEnum
    {
        Percent = 0,
        Pixel = 1,
    }
}
