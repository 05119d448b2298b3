using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 構造体プレハブ
    /// </summary>
    [Serializable]
    public class StructurePrefabBase
    {

        #region public method

        /// <summary>
        /// 構造体種類
        /// </summary>
        public virtual StructureTypes StructureType { get; }

        #endregion
    }
}
