namespace LorviZa.Model
{
    /// <summary>
    /// レンズ歪み補正の算出方式 
    /// </summary>
    public enum DeflectionTypes
    {
        // レンズ歪み補正の算出方式 : No
        NoDeflection,

        // レンズ歪み補正の算出方式 : あり
        Deflection,

        // レンズ歪み補正の算出方式 : 魚眼
        FishEye        

    }
}
