/*
 * An AdjustData that carries four LineMaskData entries, one for each of the suffixes L, T, R and
 * B. Each entry is a separate instance created with the object, and each property can replace its
 * entry wholesale.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// 線形データのクラス
    /// </summary>
    [Serializable]
    public class LineMaskAdjustData : AdjustData
    {
        /// <summary>
        /// 線形マスキングデータ
        /// </summary>
        public LineMaskData MaskDataL
        {
            get
            {
                return _maskDataL;
            }

            // The setter stores the reference as given, including null.
            set
            {
                _maskDataL = value;
            }
        }

        /// <summary>
        /// 線形マスキングデータ
        /// </summary>
        public LineMaskData MaskDataT
        {
            get
            {
                return _maskDataT;
            }

            set
            {
                _maskDataT = value;
            }
        }

        /// <summary>
        /// 線形マスキングデータ
        /// </summary>
        public LineMaskData MaskDataR
        {
            get
            {
                return _maskDataR;
            }

            set
            {
                _maskDataR = value;
            }
        }

        /// <summary>
        /// 線形マスキングデータ
        /// </summary>
        public LineMaskData MaskDataB
        {
            get
            {
                return _maskDataB;
            }

            set
            {
                _maskDataB = value;
            }
        }

        /// <summary>
        /// Four separate instances are created, so editing one entry never changes another.
        /// Assigning the same LineMaskData to two properties would link them.
        /// </summary>
        private LineMaskData _maskDataL = new LineMaskData();
        private LineMaskData _maskDataT = new LineMaskData();
        private LineMaskData _maskDataR = new LineMaskData();
        private LineMaskData _maskDataB = new LineMaskData();
    }
}
