
namespace LorviZa.Service
{
    /// <summary>
    /// ラッパー内の 3 次元行列
    /// </summary>
    public class IIAMatrixInfo
    {
        /// <summary>
        /// Always 4x4; the setter can replace it with an array of any shape.
        /// </summary>
        public float[,] ModelMatrix { get; set; } = new float[4, 4];
    }
}
