/*
 * Describes a structure in the layout: its type, a list of reflection floats, a prefab and a
 * properties prefab. StructurePrefab goes through StructurePrefabConverter when Newtonsoft JSON
 * reads or writes it. The constructor places the object in the TreeTypes.Layout tree.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GarvoLio;
using GarvoLio.Enumeration;

namespace LorviZa.Model
{
    [Serializable]
    public class StructureObject : GeneralObject
    {
        private StructureTypes _structureType;
        /// <summary>
        /// ReflectionInfo is get-only, so callers fill this list in place; it starts empty.
        /// </summary>
        private List<float> _reflectionInfo = new List<float>();

        private StructurePrefabBase _structurePrefab;
        private StructureProperties _structurePropertiesPrefab;

        public List<float> ReflectionInfo
        {
            get { return _reflectionInfo; }
        }

        public StructureTypes StructureType
        {
            get { return _structureType; }
            set { _structureType = value; }
        }

        /// <summary>
        /// StructurePrefab is serialized and deserialized through StructurePrefabConverter, so any
        /// JSON shape change for prefabs has to be made there.
        /// </summary>
        [JsonConverter(typeof(StructurePrefabConverter))]
        public StructurePrefabBase StructurePrefab
        {
            get { return _structurePrefab; }
            set { _structurePrefab = value; }
        }
        public StructureProperties StructurePropertiesPrefab
        {
            get { return _structurePropertiesPrefab; }
            set { _structurePropertiesPrefab = value; }
        }

        /// <summary>
        /// Structures go in the TreeTypes.Layout tree, while ProjectorObject uses LayoutAndSystem.
        /// </summary>
        public StructureObject()
        {
            TreeType = TreeTypes.Layout;
        }
    }
}
