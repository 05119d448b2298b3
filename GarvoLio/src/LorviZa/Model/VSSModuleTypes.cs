using System;

namespace LorviZa.Model
{
    /// <summary>
    /// オブジェクトを使うモジュール (flags: a 3D object is tagged STAGE_3D | MAP_CONTROLLER)
    /// </summary>
    [Flags]
    public enum VSSModuleTypes
    {
        /// <summary> オンサイト </summary>
        OnSite = 1,

        /// <summary> 3Dステージ </summary>
        STAGE_3D = 2,

        /// <summary> マップコントローラー </summary>
        MAP_CONTROLLER = 4
    }
}
