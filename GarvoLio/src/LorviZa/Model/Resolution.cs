/*
 * Stores a width and height in plain properties with no validation, so zero or negative sizes pass
 * through unchanged. A new instance reads 0 by 0 until both are set.
 */
using System;
namespace LorviZa.Model
{
    [Serializable]
    public class Resolution
    {
        /// <summary>
        /// 幅 
        /// </summary>
        private int _width;
        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        /// <summary>
        /// 高さ 
        /// </summary>
        private int _height;
        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }
    }
}
