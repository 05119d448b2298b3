using System;

namespace LorviZa.Model
{
    /// <summary>
    /// ピラミットプレハブクラス
    /// </summary>
    [Serializable]
    public class StructurePyramid : StructurePrefabBase
    {

        /// <summary>
        /// せん断角x軸
        /// </summary>
        private float shearAnglex = 0;
        /// <summary>
        /// せん断角y軸
        /// </summary>
        private float shearAngley = 0;
        /// <summary>
        /// せん断角z軸
        /// </summary>
        private float shearAnglez = 0;

        /// <summary>
        /// ３Ｄ表示ステージ透過指定
        /// </summary>
        private ScreenSeeThroughMode seeThroughMode = ScreenSeeThroughMode.Both;

        #region public methods

        /// <summary>
        /// 構造体種類
        /// </summary>
        private StructureTypes structureType = StructureTypes.Pyramid;

        /// <summary>
        /// 構造体種類
        /// </summary>
        public override StructureTypes StructureType
        {
            // Getter only, so this always reports Pyramid, even after deserialization.
            get{ return structureType; }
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
            // Both faces are shown by default.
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
        /// 上面横
        /// </summary>
        private float topFacex = 0.5f;

        /// <summary>
        /// 上面高さ
        /// </summary>
        private float topFacey = 0.5f;

        /// <summary>
        /// 上面奥
        /// </summary>
        private float topFacez = 0.5f;

        /// <summary>
        /// 上面横
        /// </summary>
        public float TopFacex
        {
            // The top face defaults to 0.5 on each axis and the bottom face to 1, so a new pyramid
            // tapers to half its base size.
            get { return topFacex; }
            set { topFacex = value; }
        }

        /// <summary>
        /// 上面高さ
        /// </summary>
        public float TopFacey
        {
            // Stored independently of BottomFacey. No ordering between top and bottom is enforced.
            get { return topFacey; }
            set { topFacey = value; }
        }
        /// <summary>
        /// 上面奥
        /// </summary>
        public float TopFacez
        {
            get { return topFacez; }
            set { topFacez = value; }
        }

        /// <summary>
        /// 下面横
        /// </summary>
        private float bottomFacex = 1;

        /// <summary>
        /// 下面高さ
        /// </summary>
        private float bottomFacey = 1;

        /// <summary>
        /// 下面奥
        /// </summary>
        private float bottomFacez = 1;

        /// <summary>
        /// 下面横
        /// </summary>
        public float BottomFacex
        {
            // Defaults to 1. Zero or negative values are accepted.
            get { return bottomFacex; }
            set { bottomFacex = value; }
        }

        /// <summary>
        /// 下面高さ
        /// </summary>
        public float BottomFacey
        {
            get { return bottomFacey; }
            set { bottomFacey = value; }
        }

        /// <summary>
        /// 下面奥
        /// </summary>
        public float BottomFacez
        {
            get { return bottomFacez; }
            set { bottomFacez = value; }
        }

        /// <summary>
        /// せん断角x軸
        /// </summary>
        public float ShearAnglex
        {
            // The shear angles default to 0, meaning no shear. They are stored without wrapping or
            // bounds.
            get { return shearAnglex; }
            set { shearAnglex = value; }
        }
        /// <summary>
        /// せん断角y軸
        /// </summary>
        public float ShearAngley
        {
            get { return shearAngley; }
            set { shearAngley = value; }
        }
        /// <summary>
        /// せん断角z軸
        /// </summary>
        public float ShearAnglez
        {
            get { return shearAnglez; }
            set { shearAnglez = value; }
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
