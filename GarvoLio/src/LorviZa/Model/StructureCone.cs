using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 円錐プレハブクラス
    /// </summary>
    [Serializable]
    public class StructureCone : StructurePrefabBase
    {

        /// <summary>
        /// 円周角の開始位置
        /// </summary>
        private float circleAngleStartPos = 0.0f;

        /// <summary>
        /// 斜角
        /// </summary>
        private float hypot = 0;
        /// <summary>
        /// 円周
        /// </summary>
        private float circum = 0;
        /// <summary>
        /// 直径
        /// </summary>
        private float diameter = 0;

        /// <summary>
        /// ３Ｄ表示ステージ透過指定
        /// </summary>
        private ScreenSeeThroughMode seeThroughMode = ScreenSeeThroughMode.Both;

        #region public methods

        /// <summary>
        /// 構造体種類
        /// </summary>
        private StructureTypes structureType = StructureTypes.Cone;

        /// <summary>
        /// 構造体種類
        /// </summary>
        public override StructureTypes StructureType
        {
            // This property has no setter, so deserialization cannot change it and it always
            // reports Cone.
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
            // Both the top and bottom caps are included by default.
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
        /// 上面半径
        /// </summary>
        private float topRadius = 0.25f;

        /// <summary>
        /// 上面最大半径
        /// </summary>
        private float topRadiusX = 0.25f;

        /// <summary>
        /// 上面最小半径
        /// </summary>
        private float topRadiusZ = 0.25f;

        /// <summary>
        /// 上面半径キー
        /// </summary>
        public float TopRadius
        {
            // Defaults to 0.25, half of the bottom radius of 0.5, so a new cone is a frustum
            // rather than a point-topped cone.
            get { return topRadius; }
            set { topRadius = value; }
        }
        /// <summary>
        /// 上面最大半径キー
        /// </summary>
        public float TopRadiusX
        {
            // Stored separately from TopRadius. Nothing in this class keeps the X, Z and combined
            // radii in step.
            get { return topRadiusX; }
            set { topRadiusX = value; }
        }
        /// <summary>
        /// 上面最小半径キー
        /// </summary>
        public float TopRadiusZ
        {
            get { return topRadiusZ; }
            set { topRadiusZ = value; }
        }

        /// <summary>
        /// 円周角の開始位置
        /// </summary>
        public float CircleAngleStartPos
        {
            // Together with CircleAngleEndPos, the default range of 0 to 360 gives a full
            // revolution. Neither value is clamped or ordered.
            get { return circleAngleStartPos; }
            set { circleAngleStartPos = value; }
        }

        /// <summary>
        /// 円周角の終了位置
        /// </summary>
        private float circleAngleEndPos = 360;

        /// <summary>
        /// 円周角の終了位置
        /// </summary>
        public float CircleAngleEndPos
        {
            get { return circleAngleEndPos; }
            set { circleAngleEndPos = value; }
        }

        /// <summary>
        /// 下面半径
        /// </summary>
        private float bottomRadius = 0.5f;

        /// <summary>
        /// 下面最大半径
        /// </summary>
        private float bottomRadiusX = 0.5f;

        /// <summary>
        /// 下面最小半径
        /// </summary>
        private float bottomRadiusZ = 0.5f;

        /// <summary>
        /// 下面半径キー
        /// </summary>
        public float BottomRadius
        {
            // Defaults to 0.5, so a new cone is 1.0 across at its base.
            get { return bottomRadius; }
            set { bottomRadius = value; }
        }
        /// <summary>
        /// 下面半径キー
        /// </summary>
        public float BottomRadiusX
        {
            get { return bottomRadiusX; }
            set { bottomRadiusX = value; }
        }
        /// <summary>
        /// 下面半径キー
        /// </summary>
        public float BottomRadiusZ
        {
            get { return bottomRadiusZ; }
            set { bottomRadiusZ = value; }
        }

        /// <summary>
        /// 高さ
        /// </summary>
        private float coneHeight = 1.0f;

        /// <summary>
        /// 高さキー
        /// </summary>
        public float ConeHeight
        {
            // Defaults to 1.0. Zero or negative values are accepted.
            get { return coneHeight; }
            set { coneHeight = value; }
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
            // Defaults to 32 segments. There is no lower bound, so zero or negative values are
            // stored as given.
            get { return division; }
            set { division = value; }
        }

        /// <summary>
        /// 斜角
        /// </summary>
        public float Hypot
        {
            // Starts at 0 and is never derived in this class. It keeps whatever value is assigned
            // to it.
            get { return hypot; }
            set { hypot = value; }
        }
        /// <summary>
        /// 円周
        /// </summary>
        public float Circum
        {
            get { return circum; }
            set { circum = value; }
        }
        /// <summary>
        /// 直径
        /// </summary>
        public float Diameter
        {
            get { return diameter; }
            set { diameter = value; }
        }

        /// <summary>
        /// 上面半径連動
        /// </summary>
        private bool isSolidLinked_Top = true;

        /// <summary>
        /// 下面半径連動
        /// </summary>
        private bool isSolidLinked_Base = true;

        /// <summary>
        /// 上面半径連動
        /// </summary>
        public bool IsSolidLinked_Top
        {
            // Both the top and base link flags default to true, and they can be set independently.
            get { return isSolidLinked_Top; }
            set { isSolidLinked_Top = value; }
        }

        /// <summary>
        /// 下面半径連動
        /// </summary>
        public bool IsSolidLinked_Base
        {
            get { return isSolidLinked_Base; }
            set { isSolidLinked_Base = value; }
        }

        /// <summary>
        /// ３Ｄ表示ステージ透過指定キー
        /// </summary>
        public ScreenSeeThroughMode SeeThroughMode
        {
            // Defaults to Front, as in the other prefab shapes.
            get { return seeThroughMode; }
            set { seeThroughMode = value; }
        }

        #endregion
    }
}
