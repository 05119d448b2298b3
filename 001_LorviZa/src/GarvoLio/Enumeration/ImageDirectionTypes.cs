namespace GarvoLio.Enumeration
{
    /// <summary>
    /// The numbers are explicit, and each member's comment repeats its value.
    /// </summary>
    public enum ImageDirectionTypes
    {
        Landscape = 0,              //0:横向き
        Landscape_Flipped = 1,      //1:横反転
        Portrait_Clockwise = 2,     //2:縦向き(プロジェクター上に設置時)
        Portrait_Counterclockwise = 3 //3:縦向き(プロジェクター下に設置時)
    }
}
