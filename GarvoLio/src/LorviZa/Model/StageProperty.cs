using System;

namespace LorviZa.Model
{
    /// <summary>
    /// ステージプロパティクラス
    /// </summary>
    [Serializable]
    public class StageProperty
    {
        /// <summary>
        /// ステージ種類
        /// </summary>
        private StageTypes _type;
        /// <summary>
        /// ステージ種類
        /// </summary>
        public StageTypes Type
        {
            // Left at the enum's default value until it is set, because the field has no
            // initializer.
            get { return _type; }
            set { _type = value; }
        }

        /// <summary>
        /// サイズ
        /// </summary>
        private IIAVector3 _size = new IIAVector3(10, 5, 10);
        /// <summary>
        /// サイズ
        /// </summary>
        public IIAVector3 Size
        {
            // Defaults to (10, 5, 10). The setter does not check sign or zero.
            get { return _size; }
            set { _size = value; }
        }
    }
}
