/*
 * An imported structure on StructurePrefabBase that holds a model file path and a solid-link flag;
 * its StructureType reads a field set to Import.
 */
using System;
using LorviZa.Model;

namespace GarvoLio.Data
{
    [Serializable]
    public class StructureImport : StructurePrefabBase
    {
        private StructureTypes structureType = StructureTypes.Import;

        /// <summary>
        /// Starts as an empty string, not null.
        /// </summary>
        private string modelFilePath = "";

        private bool isSolidLinked = true;

        public override StructureTypes StructureType => structureType;

        public string ModelFilePath
        {
            get { return modelFilePath; }
            set { modelFilePath = value; }
        }

        public bool IsSolidLinked
        {
            get { return isSolidLinked; }
            set { isSolidLinked = value; }
        }

    }
}
