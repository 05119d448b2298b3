/*
 * Holds a rotation about a point: a center vector, an angle mode number and an angle, all starting
 * at zero.
 */
using LorviZa.Model;
using LorviZa.Models;
using System.Windows;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// 中心回転情報に
    /// </summary>
    public class CenteredRotationInfo
    {
        /// <summary>
        /// Starts at the origin, so rotation is about (0, 0, 0) until RotationCenter is set.
        /// </summary>
        IIAVector3 _rotationCenter = new IIAVector3(0, 0, 0);

        public IIAVector3 RotationCenter
        {
            get { return _rotationCenter; }

            set
            {
                _rotationCenter = value;
            }
        }
        public int AngleMode { get; set; } = 0;
        public float RotationAngle { get; set; } = 0;
    }
}
