/*
 * Describes one marker point as an anchor with two control points and a flag that enables Bezier
 * curves. DeepClone copies the flag memberwise and gives the copy its own anchor and control
 * points, so moving a point on the clone leaves the source untouched.
 */
using GarvoLio.Data;
using System;
using System.Windows;

namespace LorviZa.Model
{
    [Serializable]
    public class FmpMarkerPointInfo
    {
        #region [field]
        IIAPoint _anchor = new IIAPoint();
        IIAPoint _ctrlPoint1 = new IIAPoint();
        IIAPoint _ctrlPoint2 = new IIAPoint();
        bool _isEnableBezier;
        #endregion

        #region [property]
        public bool IsEnableBezier { get => _isEnableBezier; set => _isEnableBezier = value; }
        public IIAPoint Anchor { get => _anchor; set => _anchor = value; }
        public IIAPoint CtrlPoint1 { get => _ctrlPoint1; set => _ctrlPoint1 = value; }
        public IIAPoint CtrlPoint2 { get => _ctrlPoint2; set => _ctrlPoint2 = value; }
        #endregion

        #region [method]
        /// <summary>
        /// All three points must be non-null; if any property has been set to null, this throws.
        /// </summary>
        public FmpMarkerPointInfo DeepClone()
        {
            var result = (FmpMarkerPointInfo) this.MemberwiseClone();
            result.Anchor = this.Anchor.DeepClone();
            result.CtrlPoint1 = this.CtrlPoint1.DeepClone();
            result.CtrlPoint2 = this.CtrlPoint2.DeepClone();

            return result;
        }
        #endregion
    }
}
