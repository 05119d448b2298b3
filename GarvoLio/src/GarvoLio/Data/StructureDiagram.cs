/*
 * A diagram structure on top of StructurePrefabBase, with width and height sizes that both start
 * at 1.0.
 */
using System;
using LorviZa.Model;
namespace GarvoLio.Data
{
    [Serializable]
    public class StructureDiagram : StructurePrefabBase
    {
        private StructureTypes structureType = StructureTypes.Diagram;

        private float size_W = 1.0f;

        private float size_H = 1.0f;

        public float Size_W
        {
            get { return size_W; }
            set { size_W = value; }
        }

        public float Size_H
        {
            get { return size_H; }
            set { size_H = value; }
        }

        /// <summary>
        /// A read-only override that returns the field set to Diagram, which nothing in this class
        /// reassigns.
        /// </summary>
        public override StructureTypes StructureType
        {
            get
            {
                return structureType;
            }
        }
    }
}
