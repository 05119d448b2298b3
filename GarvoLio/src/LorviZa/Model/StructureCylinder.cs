using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 円柱プレハブクラス
    /// </summary>
    [Serializable]
    public class StructureCylinder : StructurePrefabBase
    {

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
        /// 円周角の開始位置
        /// </summary>
        private float circleAngleStartPos = 0.0f;

        /// <summary>
        /// ３Ｄ表示ステージ透過指定
        /// </summary>
        private ScreenSeeThroughMode seeThroughMode = ScreenSeeThroughMode.Both;

        #region public methods

        /// <summary>
        /// 構造体種類
        /// </summary>
        private StructureTypes structureType = StructureTypes.Cylinder;

        /// <summary>
        /// 構造体種類
        /// </summary>
        public override StructureTypes StructureType
        {
            // Getter only, so this always reports Cylinder, whatever the JSON contains.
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
        /// 半径
        /// </summary>
        private float radius = 0.5f;

        /// <summary>
        /// 半径X方向
        /// </summary>
        private float radiusX = 0.5f;

        /// <summary>
        /// 半径Z方向
        /// </summary>
        private float radiusZ = 0.5f;

        /// <summary>
        /// 半径キー
        /// </summary>
        public float Radius
        {
            // Defaults to 0.5, giving a diameter of 1.0. RadiusX and RadiusZ are separate fields
            // with the same default, and they are not synced here.
            get { return radius; }
            set { radius = value; }
        }

        /// <summary>
        /// 半径キー
        /// </summary>
        public float RadiusX
        {
            // Combined with RadiusZ, this allows an elliptical cross-section. Nothing in this
            // class ties it to Radius.
            get { return radiusX; }
            set { radiusX = value; }
        }
        /// <summary>
        /// 半径キー
        /// </summary>
        public float RadiusZ
        {
            get { return radiusZ; }
            set { radiusZ = value; }
        }

        /// <summary>
        /// 高さ
        /// </summary>
        private float height = 1;

        /// <summary>
        /// 高さキー
        /// </summary>
        public float Height
        {
            // Defaults to 1. Zero or negative values are accepted.
            get { return height; }
            set { height = value; }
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
            // Defaults to 32 segments around the circumference, with no bounds.
            get { return division; }
            set { division = value; }
        }

        /// <summary>
        /// 斜角
        /// </summary>
        public float Hypot
        {
            // Starts at 0 and is only ever assigned. No value is computed from radius or height
            // here.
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
        /// 円周角の開始位置
        /// </summary>
        public float CircleAngleStartPos
        {
            // The default range of 0 to 360 covers the full circle. Start may exceed end, because
            // no ordering is enforced.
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
        /// 半径連動
        /// </summary>
        private bool isSolidLinked = true;

        /// <summary>
        /// 半径連動
        /// </summary>
        public bool IsSolidLinked
        {
            // Defaults to true. It is a stored flag only, and the setters do not act on it.
            get { return isSolidLinked; }
            set { isSolidLinked = value; }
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
