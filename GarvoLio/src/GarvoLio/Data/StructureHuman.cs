/*
 * A human structure on top of StructurePrefabBase: a HumanType, a ShapeType, column and row
 * counts, and X, Y and Z sizes. Its StructureType override returns Human from a field that nothing
 * in this class reassigns.
 */
using GarvoLio.Enumeration;
using System;
using LorviZa.Model;

namespace GarvoLio.Data
{
    [Serializable]
    public class StructureHuman : StructurePrefabBase
    {
        private StructureTypes structureType = StructureTypes.Human;

        /// <summary>
        /// Type and Shape have no initializer, so each starts at its enum's zero value.
        /// </summary>
        private HumanType type;
        private ShapeType shape;
        /// <summary>
        /// Columns and Rows start at 1, and the setters take any int, so zero or negative counts
        /// are stored as given.
        /// </summary>
        private int columns = 1;
        private int rows = 1;
        /// <summary>
        /// All three sizes start at 1.0 and are independent of each other.
        /// </summary>
        private float size_X = 1.0f;
        private float size_Y = 1.0f;
        private float size_Z = 1.0f;

        public float Size_X
        {
            get { return size_X; }
            set { size_X = value; }
        }

        public float Size_Y
        {
            get { return size_Y; }
            set { size_Y = value; }
        }

        public float Size_Z
        {
            get { return size_Z; }
            set { size_Z = value; }
        }

        public override StructureTypes StructureType
        {
            get
            {
                return structureType;
            }
        }

        public HumanType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public ShapeType Shape
        {
            get
            {
                return shape;
            }
            set
            {
                shape = value;
            }
        }

        public int Columns
        {
            get
            {
                return columns;
            }
            set
            {
                columns = value;
            }
        }

        public int Rows
        {
            get
            {
                return rows;
            }
            set
            {
                rows = value;
            }
        }
    }
}
