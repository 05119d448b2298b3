using System;

namespace LorviZa.Model
{
    /// <summary>
    /// グループオブジェクトクラス
    /// </summary>
    [Serializable]
    public class CollectObject : GeneralObject
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CollectObject() {

            // ツリータイプ
            this.TreeType = TreeTypes.Layout;
        }
    }
}
