/*
 * Extends the edge blending adjustment data with four black-level location settings (left, top,
 * right, bottom), two native pointer handles, and user-curve and test-pattern flags. Clone makes a
 * full copy by writing the whole object, including fields inherited from EdgeBlendingAdjustData,
 * to memory with BinaryFormatter and reading it back.
 */
using GarvoLio.Data;
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class PjEdgeBlendingAdjustData : EdgeBlendingAdjustData
    {
        #region [field]
        /// <summary>
        /// Both handles start as IntPtr.Zero; a clone receives the same numeric pointer values, not
        /// copies of whatever they point to.
        /// </summary>
        IntPtr _iRmiaGeoAdjustInfo = IntPtr.Zero;
        IntPtr _blackLevelIRmiaGeoAdjustInfo = IntPtr.Zero;
        PjEdgeBlendingBlackLevelLocation _blLocationL = new PjEdgeBlendingBlackLevelLocation();
        PjEdgeBlendingBlackLevelLocation _blLocationT = new PjEdgeBlendingBlackLevelLocation();
        PjEdgeBlendingBlackLevelLocation _blLocationR = new PjEdgeBlendingBlackLevelLocation();
        PjEdgeBlendingBlackLevelLocation _blLocationB = new PjEdgeBlendingBlackLevelLocation();
        bool isUserCurveActive;
        bool isTestPatternChecked;
        #endregion

        #region [property]
        public PjEdgeBlendingBlackLevelLocation BlLocationL { get => _blLocationL; set => _blLocationL = value; }
        public PjEdgeBlendingBlackLevelLocation BlLocationT { get => _blLocationT; set => _blLocationT = value; }
        public PjEdgeBlendingBlackLevelLocation BlLocationR { get => _blLocationR; set => _blLocationR = value; }
        public PjEdgeBlendingBlackLevelLocation BlLocationB { get => _blLocationB; set => _blLocationB = value; }

        public IntPtr IRmiaGeoAdjustInfo { get => _iRmiaGeoAdjustInfo; set => _iRmiaGeoAdjustInfo = value; }
        public IntPtr BlackLevelIRmiaGeoAdjustInfo { get => _blackLevelIRmiaGeoAdjustInfo; set => _blackLevelIRmiaGeoAdjustInfo = value; }
        public bool IsUserCurveActive { get => isUserCurveActive; set => isUserCurveActive = value; }
        public bool IsTestPatternChecked { get => isTestPatternChecked; set => isTestPatternChecked = value; }
        #endregion


        #region [method]
        /// <summary>
        /// Every object reachable from this instance must be marked serializable, otherwise
        /// Serialize throws a SerializationException.
        /// </summary>
        public PjEdgeBlendingAdjustData Clone()
        {
            using (var stream = new System.IO.MemoryStream())
            {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                formatter.Serialize(stream, this);
                // Rewinding is required because Serialize leaves the position at the end of the
                // written data; without it Deserialize has nothing to read and throws.
                stream.Position = 0;
                return (PjEdgeBlendingAdjustData)formatter.Deserialize(stream);
            }
        }

        #endregion
    }
}
