using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 球体プレハブクラス
    /// </summary>
    [Serializable]
    public class StructureSphere : StructurePrefabBase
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
        /// 構造体種類
        /// </summary>
        private StructureTypes structureType = StructureTypes.Sphere;

        /// <summary>
        /// 構造体種類
        /// </summary>
        public override StructureTypes StructureType
        {
            // Getter only, so this always reports Sphere after JSON loading.
            get{ return structureType; }
        }

        /// <summary>
        /// 縦始点
        /// </summary>
        public float VerticalStartPos
        {
            // The vertical range defaults to 0 to 180 and the horizontal range to 0 to 360, which
            // together cover the full sphere.
            get { return verticalStartPos; }
            set { verticalStartPos = value; }
        }

        /// <summary>
        /// 縦終点
        /// </summary>
        private float verticalEndPos = 180;
        /// <summary>
        /// 縦終点
        /// </summary>
        public float VerticalEndPos
        {
            // No ordering against VerticalStartPos is enforced, and the value is not clamped.
            get { return verticalEndPos; }
            set { verticalEndPos = value; }
        }

        /// <summary>
        /// 横始点
        /// </summary>
        public float HorizontalStartPos
        {
            // Can exceed HorizontalEndPos, because nothing here checks the order.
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
            get { return horizontalEndPos; }
            set { horizontalEndPos = value; }
        }

        /// <summary>
        /// 半径
        /// </summary>
        private float radius = 0.5f;

        /// <summary>
        /// 半径X
        /// </summary>
        private float radiusX = 0.5f;

        /// <summary>
        /// 半径Y
        /// </summary>
        private float radiusY = 0.5f;

        /// <summary>
        /// 半径Z
        /// </summary>
        private float radiusZ = 0.5f;

        /// <summary>
        /// 半径キー
        /// </summary>
        public float Radius
        {
            // Defaults to 0.5, giving a diameter of 1. RadiusX, RadiusY and RadiusZ are separate
            // and not synced here.
            get { return radius; }
            set { radius = value; }
        }
        /// <summary>
        /// 半径キー
        /// </summary>
        public float RadiusX
        {
            // Together with RadiusY and RadiusZ, this allows an ellipsoid.
            get { return radiusX; }
            set { radiusX = value; }
        }
        /// <summary>
        /// 半径キー
        /// </summary>
        public float RadiusY
        {
            get { return radiusY; }
            set { radiusY = value; }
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
        /// 角数
        /// </summary>
        private int division = 32;

        /// <summary>
        /// 角数
        /// </summary>
        public int Division
        {
            // Defaults to 32, with no lower bound enforced.
            get { return division; }
            set { division = value; }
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
            // Defaults to true. It is a plain stored flag with no side effects.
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
