/*
 * Holds automatic color matching settings: correction, difference, reset, target, max-light and
 * brightness-decrease flags, two rates, a target index and a list of ColorIndividualInfo entries.
 * DeepClone copies the scalars with MemberwiseClone and then rebuilds the list from clones of each
 * entry.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Model
{
    [Serializable]
    public class AutoColorMatching
    {
        #region Field
        private bool _correctionFlg;
        /// <summary>
        /// Starts empty, so DeepClone on a new instance produces an empty list instead of failing.
        /// </summary>
        private List<ColorIndividualInfo> _colorInfoList = new List<ColorIndividualInfo>();
        private double _bxyRate;
        private double _spRate;
        private bool _diffFlg;
        private bool _resetFlg;
        private bool _targetFlg;
        private int _targetPjIdx;
        private bool _maxLightFlg;
        private bool _decreaseBrightnessFlg;
        #endregion Field

        public bool CorrectionFlg { get => _correctionFlg; set => _correctionFlg = value; }
        public double BxyRate { get => _bxyRate; set => _bxyRate = value; }
        public double SpRate { get => _spRate; set => _spRate = value; }
        public bool DiffFlg { get => _diffFlg; set => _diffFlg = value; }
        public bool ResetFlg { get => _resetFlg; set => _resetFlg = value; }
        public bool TargetFlg { get => _targetFlg; set => _targetFlg = value; }
        public int TargetPjIdx { get => _targetPjIdx; set => _targetPjIdx = value; }
        public bool MaxLightFlg { get => _maxLightFlg; set => _maxLightFlg = value; }
        public bool DecreaseBrightnessFlg { get => _decreaseBrightnessFlg; set => _decreaseBrightnessFlg = value; }
        public List<ColorIndividualInfo> ColorInfoList { get => _colorInfoList; set => _colorInfoList = value; }

        /// <summary>
        /// クローン
        /// </summary>
        /// <returns></returns>
        public AutoColorMatching DeepClone()
        {

            AutoColorMatching copy = (AutoColorMatching)this.MemberwiseClone();

            // A new list is assigned before copying, because after MemberwiseClone the copy still
            // points at the original's list, and adding to that list would change both objects.
            copy.ColorInfoList = new List<ColorIndividualInfo>();
            foreach (ColorIndividualInfo item in ColorInfoList)
            {
                // Each entry is cloned in its original order, so a given index into ColorInfoList
                // names the matching entry in both objects.
                copy.ColorInfoList.Add(item.DeepClone());
            }
            return copy;
        }

    }
}
