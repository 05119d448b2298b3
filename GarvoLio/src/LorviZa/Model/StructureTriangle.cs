using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 三角形プレハブクラス
    /// </summary>
    [Serializable]
    public class StructureTriangle : StructurePrefabBase
    {

        /// <summary>
        /// 構造体種類
        /// </summary>
        private StructureTypes structureType = StructureTypes.Triangle;

        /// <summary>
        /// 構造体種類
        /// </summary>
        public override StructureTypes StructureType
        {
            // Getter only, so this always reports Triangle.
            get{ return structureType; }
        }

        /// <summary>
        /// Ａ位置横
        /// </summary>
        private float ax = 0;

        /// <summary>
        /// Ａ位置横
        /// </summary>
        public float Ax
        {
            // All nine vertex coordinates default to 0, so a new triangle collapses to a single
            // point until A, B and C are set.
            get { return ax; }
            set { ax = value; }
        }

        /// <summary>
        /// Ａ位置高さ
        /// </summary>
        private float ay = 0;

        /// <summary>
        /// Ａ位置高さ
        /// </summary>
        public float Ay
        {
            get { return ay; }
            set { ay = value; }
        }

        /// <summary>
        /// Ａ位置奥
        /// </summary>
        private float az = 0;

        /// <summary>
        /// Ａ位置奥
        /// </summary>
        public float Az
        {
            get { return az; }
            set { az = value; }
        }

        /// <summary>
        /// Ｂ位置横
        /// </summary>
        private float bx = 0;

        /// <summary>
        /// Ｂ位置横
        /// </summary>
        public float Bx
        {
            // Independent of A and C. Collinear or duplicate vertices are not rejected.
            get { return bx; }
            set { bx = value; }
        }

        /// <summary>
        /// Ｂ位置高さ
        /// </summary>
        private float by = 0;

        /// <summary>
        /// Ｂ位置高さ
        /// </summary>
        public float By
        {
            get { return by; }
            set { by = value; }
        }

        /// <summary>
        /// Ｂ位置奥
        /// </summary>
        private float bz = 0;

        /// <summary>
        /// Ｂ位置奥
        /// </summary>
        public float Bz
        {
            get { return bz; }
            set { bz = value; }
        }

        /// <summary>
        /// Ｃ位置横
        /// </summary>
        private float cx = 0;

        /// <summary>
        /// Ｃ位置横
        /// </summary>
        public float Cx
        {
            // There is no winding or order check between A, B and C.
            get { return cx; }
            set { cx = value; }
        }

        /// <summary>
        /// Ｃ位置高さ
        /// </summary>
        private float cy = 0;

        /// <summary>
        /// Ｃ位置高さ
        /// </summary>
        public float Cy
        {
            get { return cy; }
            set { cy = value; }
        }

        /// <summary>
        /// Ｃ位置奥
        /// </summary>
        private float cz = 0;
        /// <summary>
        /// Ｃ位置奥
        /// </summary>
        public float Cz
        {
            get { return cz; }
            set { cz = value; }
        }
    }
}
