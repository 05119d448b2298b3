/*
 * Defines how a dimension looks, plus the dimension drawing object itself. DimensionAppearance
 * holds a type, line and text colors, a size and an object-name flag. DimensionObject extends
 * BaseObject with points, an appearance, view-port and direction types and an end point, and its
 * constructor marks it as a drawing in the tree.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class DimensionAppearance
    {
        DimensionTypes _type = DimensionTypes.Aligned;
        /// <summary>
        /// Both colors start as IIAColor(255, 255, 255, 255), and the size starts at 16 with the
        /// object-name flag off.
        /// </summary>
        IIAColor _dimensionColor = new IIAColor(255, 255, 255, 255);
        IIAColor _textColor = new IIAColor(255, 255, 255, 255);
        float _size = 16f;
        bool _useObjectName = false;

        public DimensionTypes Type { get => _type; set => _type = value; }
        public IIAColor DimensionColor { get => _dimensionColor; set => _dimensionColor = value; }
        public IIAColor TextColor { get => _textColor; set => _textColor = value; }
        public float Size { get => _size; set => _size = value; }
        public bool UseObjectName { get => _useObjectName; set => _useObjectName = value; }
    }

    [Serializable]
    public class DimensionObject : BaseObject
    {
        /// <summary>
        /// Starts as an empty array instead of null, so code can read its Length on a new object.
        /// </summary>
        IIAVector3[] _pPoints = new IIAVector3[0];
        DimensionAppearance _appearance = new DimensionAppearance();
        ViewPortType _viewPortType;
        DimensionDirType _dimensionDirType;
        /// <summary>
        /// Starts at -1f rather than the float default of 0.
        /// </summary>
        float _dimensionEndPoint = -1f;

        public DimensionObject() : base()
        {
            // Runs after BaseObject's constructor, so TreeTypes.Drawing replaces any tree type the
            // base set.
            TreeType = TreeTypes.Drawing;
        }

        public DimensionAppearance Appearance { get => _appearance; set => _appearance = value; }
        public ViewPortType ViewPortType { get => _viewPortType; set => _viewPortType = value; }
        public DimensionDirType DimensionDirType { get => _dimensionDirType; set => _dimensionDirType = value; }
        public IIAVector3[] PPoints { get => _pPoints; set => _pPoints = value; }
        public float DimensionEndPoint { get => _dimensionEndPoint; set => _dimensionEndPoint = value; }
    }
}
