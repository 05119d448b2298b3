/*
 * A prefab that adds no settings beyond its kind.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 四角形プレハブクラス
    /// </summary>
    [Serializable]
    public class StructureRectangle : StructurePrefabBase
    {

        /// <summary>
        /// 構造体種類
        /// </summary>
        private StructureTypes structureType = StructureTypes.Rectangle;

        /// <summary>
        /// 構造体種類
        /// </summary>
        public override StructureTypes StructureType
        {
            // The getter always reports Rectangle, and the property has no setter.
            get{ return structureType; }
        }
    }
}
