/*
 * A plane structure on StructurePrefabBase with a vertex count, X and Y sizes and a see-through
 * mode; its StructureType reads a field set to Plane.
 */
using System;
using LorviZa.Model;
namespace GarvoLio.Data
{
    [Serializable]
    public class StructurePlane : StructurePrefabBase
    {
        private StructureTypes structureType = StructureTypes.Plane;

        /// <summary>
        /// Vertex starts at 8, and the setter takes any int with no range check.
        /// </summary>
        private int vertex = 8;

        /// <summary>
        /// Both sizes start at 1.0; they are stored separately, with no aspect rule between them.
        /// </summary>
        private float size_X = 1.0f;

        private float size_Y = 1.0f;

        /// <summary>
        /// The field has no initializer, so the mode starts at the ScreenSeeThroughMode value 0.
        /// </summary>
        private ScreenSeeThroughMode seeThroughMode;

        public override StructureTypes StructureType
        {
            get
            {
                return structureType;
            }
        }

        public int Vertex
        {
            get
            {
                return vertex;
            }
            set
            {
                vertex = value;
            }
        }

        public float Size_X
        {
            get
            {
                return size_X;
            }
            set
            {
                size_X = value;
            }
        }

        public float Size_Y
        {
            get
            {
                return size_Y;
            }
            set
            {
                size_Y = value;
            }
        }

        public ScreenSeeThroughMode SeeThroughMode
        {
            get
            {
                return seeThroughMode;
            }
            set
            {
                seeThroughMode = value;
            }
        }
    }
}
