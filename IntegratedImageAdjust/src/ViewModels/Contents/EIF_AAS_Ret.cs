namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Return codes of the automatic geometry adjustment (low 16 bits of the code the geometry
    /// correction returns), as the cursor panels and windows map them to their error dialogs.
    /// </summary>
    public enum EIF_AAS_Ret : uint
    {
        /// <summary>正常終了</summary>
        EIF_E_AAS_SUCCESS = 0,
        /// <summary>幾何補正情報読込に失敗した</summary>
        EIF_E_AAS_GEO_ReadGeoInfo = 2001,
        /// <summary>Point.csv読込に失敗した</summary>
        EIF_E_AAS_GEO_ReadPointcsv = 2002,
        /// <summary>幾何補正処理に失敗した</summary>
        EIF_E_AAS_GEO_Correct = 2004,
        /// <summary>カーソル情報書き出しに失敗した</summary>
        EIF_E_AAS_GEO_Cur = 2005,
        /// <summary>カーソルが投射エリアを外れた</summary>
        EIF_E_AAS_GEO_Cur_OutOfArea = 2006,
        /// <summary>引数不正</summary>
        EIF_E_AAS_GEO_Arg = 2101,
        /// <summary>カーソル移動処理に失敗した</summary>
        EIF_E_AAS_GEO_Cur_Trans = 2104,
        /// <summary>カーソル算出可能領域外</summary>
        EIF_E_AAS_GEO_Cur_Trans_OutOfArea = 2105,
    }
}
