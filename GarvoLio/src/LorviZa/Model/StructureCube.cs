using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 立方体プレハブクラス
    /// </summary>
    [Serializable]
    public class StructureCube : StructurePrefabBase
    {
        /// <summary>
        /// ３Ｄ表示ステージ透過指定
        /// </summary>
        private ScreenSeeThroughMode seeThroughMode = ScreenSeeThroughMode.Both;

        #region public methods

        /// <summary>
        /// 構造体種類
        /// </summary>
        private StructureTypes structureType = StructureTypes.Cube;

        /// <summary>
        /// 構造体種類
        /// </summary>
        public override StructureTypes StructureType
        {
            // Getter only, so this always reports Cube, even after JSON loading.
            get { return structureType; }
        }


        /// <summary>
        /// 上面
        /// </summary>
        private bool isTopFace = true;

        /// <summary>
        /// 上面
        /// </summary>
        public bool IsTopFace
        {
            // Both the top and bottom faces are shown by default.
            get { return isTopFace; }
            set { isTopFace = value; }
        }

        /// <summary>
        /// 下面
        /// </summary>
        private bool isBottomFace = true;
        /// <summary>
        /// 下面
        /// </summary>
        public bool IsBottomFace
        {
            get { return isBottomFace; }
            set { isBottomFace = value; }
        }

        /// <summary>
        /// 大きさ横
        /// </summary>
        private float size_X = 1;

        /// <summary>
        /// 大きさ横キー
        /// </summary>
        public float Size_X
        {
            // The three sizes default to 1, giving a unit cube. No sign or zero checks are made.
            get { return size_X; }
            set { size_X = value; }
        }

        /// <summary>
        /// 大きさ縦
        /// </summary>
        private float size_Y = 1;

        /// <summary>
        /// 大きさ縦キー
        /// </summary>
        public float Size_Y
        {
            // Independent of Size_X and Size_Z, and no ratio is kept between them.
            get { return size_Y; }
            set { size_Y = value; }
        }

        /// <summary>
        /// 大きさ奥
        /// </summary>
        private float size_Z = 1;

        /// <summary>
        /// 大きさ奥キー
        /// </summary>
        public float Size_Z
        {
            get { return size_Z; }
            set { size_Z = value; }
        }

        /// <summary>
        /// ３Ｄ表示ステージ透過指定キー
        /// </summary>
        public ScreenSeeThroughMode SeeThroughMode
        {
            // Defaults to Front.
            get { return seeThroughMode; }
            set { seeThroughMode = value; }
        }

        #endregion
    }
}
