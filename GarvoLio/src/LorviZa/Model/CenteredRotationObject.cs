/*
 * Holds a rotation as an int angle mode, a center point and a float angle, which start at mode 0,
 * center (0, 0, 0) and angle 0.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class CenteredRotationObject
    {
        private int _angleMode = 0;
        private IIAVector3 _rotationCenter = new IIAVector3(0, 0, 0);
        private float _rotationAngle = 0;

        public int AngleMode { get => _angleMode; set => _angleMode = value; }
        public IIAVector3 RotationCenter { get => _rotationCenter; set => _rotationCenter = value; }
        public float RotationAngle { get => _rotationAngle; set => _rotationAngle = value; }
    }
}
