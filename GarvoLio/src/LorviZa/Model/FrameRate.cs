/*
 * Stores a frame rate as two independent integers, Frame and Scale, with plain accessors and no
 * validation.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// FrameRate情報クラス
    /// </summary>
    [Serializable]
    public class FrameRate
    {
        /// <summary>
        /// Frame
        /// </summary>
        public int Frame
        {
            get
            {
                return _frame;
            }
            set
            {
                _frame = value;
            }
        }

        /// <summary>
        /// Scale
        /// </summary>
        public int Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
            }
        }

        /// <summary>
        /// Both fields start at 0 and are not checked for sign or zero when set.
        /// </summary>
        private int _frame;
        private int _scale;
    }
}
