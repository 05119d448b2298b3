using System;

namespace LorviZa.Model
{
    /// <summary>
    /// トーラスプレハブクラス
    /// </summary>
    [Serializable]
    public class StructureTorus : StructurePrefabBase
    {
        /// <summary>
        /// 縦始点
        /// </summary>
        private float verticalStartPos = 0.0f;

        /// <summary>
        /// 横始点
        /// </summary>
        private float horizontalStartPos = 0.0f;

        /// <summary>
        /// ３Ｄ表示ステージ透過指定
        /// </summary>
        private ScreenSeeThroughMode seeThroughMode = ScreenSeeThroughMode.Both;

        #region public methods

        /// <summary>
        /// 縦始点
        /// </summary>
        public float VerticalStartPos
        {
            // Unlike the sphere, both the vertical and horizontal ranges default to 0 to 360,
            // because a torus tube sweeps a full circle in both directions.
            get { return verticalStartPos; }
            set { verticalStartPos = value; }
        }

        /// <summary>
        /// 縦終点
        /// </summary>
        private float verticalEndPos = 360;
        /// <summary>
        /// 縦終点
        /// </summary>
        public float VerticalEndPos
        {
            // No ordering against VerticalStartPos is enforced.
            get { return verticalEndPos; }
            set { verticalEndPos = value; }
        }

        /// <summary>
        /// 横始点
        /// </summary>
        public float HorizontalStartPos
        {
            get { return horizontalStartPos; }
            set { horizontalStartPos = value; }
        }

        /// <summary>
        /// 横終点
        /// </summary>
        private float horizontalEndPos = 360;

        /// <summary>
        /// 横終点
        /// </summary>
        public float HorizontalEndPos
        {
            // Can be set below HorizontalStartPos, because nothing here checks the order.
            get { return horizontalEndPos; }
            set { horizontalEndPos = value; }
        }

        /// <summary>
        /// 外側半径
        /// </summary>
        private float outsideRadius = 1.0f;

        /// <summary>
        /// 外側半径X
        /// </summary>
        private float outsideRadiusX = 1.0f;

        /// <summary>
        /// 外側半径Z
        /// </summary>
        private float outsideRadiusZ = 1.0f;

        /// <summary>
        /// 外側半径キー
        /// </summary>
        public float OutsideRadius
        {
            // Defaults to 1.0, twice InnerRadius at 0.5. The class does not require outer to
            // exceed inner.
            get { return outsideRadius; }
            set { outsideRadius = value; }
        }

        /// <summary>
        /// 外側半径キーX
        /// </summary>
        public float OutsideRadiusX
        {
            // Kept separately from OutsideRadius, with no syncing in this class.
            get { return outsideRadiusX; }
            set { outsideRadiusX = value; }
        }

        /// <summary>
        /// 外側半径キーZ
        /// </summary>
        public float OutsideRadiusZ
        {
            get { return outsideRadiusZ; }
            set { outsideRadiusZ = value; }
        }

        /// <summary>
        /// 内側半径
        /// </summary>
        private float innerRadius = 0.5f;

        /// <summary>
        /// 内側半径X
        /// </summary>
        private float innerRadiusX = 0.5f;

        /// <summary>
        /// 内側半径Y
        /// </summary>
        private float innerRadiusY = 0.5f;

        /// <summary>
        /// 内側半径キー
        /// </summary>
        public float InnerRadius
        {
            // Defaults to 0.5. Its X and Y variants are separate fields.
            get { return innerRadius; }
            set { innerRadius = value; }
        }

        /// <summary>
        /// 内側半径キーX
        /// </summary>
        public float InnerRadiusX
        {
            get { return innerRadiusX; }
            set { innerRadiusX = value; }
        }

        /// <summary>
        /// 内側半径キーY
        /// </summary>
        public float InnerRadiusY
        {
            get { return innerRadiusY; }
            set { innerRadiusY = value; }
        }

        /// <summary>
        /// 角数
        /// </summary>
        private int division = 32;

        /// <summary>
        /// 角数キー
        /// </summary>
        public int Division
        {
            // Defaults to 32, with no bounds.
            get { return division; }
            set { division = value; }
        }

        /// <summary>
        /// 構造体種類
        /// </summary>
        private StructureTypes structureType = StructureTypes.Torus;

        /// <summary>
        /// 構造体種類
        /// </summary>
        public override StructureTypes StructureType
        {
            // Getter only, so this always reports Torus.
            get{ return structureType; }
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
