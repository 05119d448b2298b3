namespace LorviZa.Model
{
    /// <summary>
    /// コントロールポイントの算出方式 
    /// </summary>
    public enum ColorAberrationType
    {
        // コントロールポイントの算出方式 : Red
        Red,      

        // コントロールポイントの算出方式 : Green
        Green,   

        // コントロールポイントの算出方式 : Blue
        Blue    

    }
}
