/*
 * Represents a human structure with no generated geometry: Create stores the StructureHuman it
 * receives, GetUnityMesh returns null so no mesh data is supplied, and the three drag callbacks do
 * nothing. Its tool map adds GeneraScale for the Scale tool alongside move and rotate.
 */
using Battlehub.RTCommon;
using GarvoLio.Data;
using LorviZa.Model;
using System.Collections.Generic;
using UnityEngine;

namespace LorviZa.View3D
{
    public class UnityStructureHuman : UnityStructurePrefabBase
    {

        private StructureTypes _structureTypes = StructureTypes.Human;
        public StructureHuman StructureHuman;
        public StructureTypes StructureType
        {
            get
            {
                return _structureTypes;
            }
        }

        /// <summary>
        /// A new dictionary is built on each access. Unlike the cube's map, Scale goes to
        /// GeneraScale rather than to the size handle.
        /// </summary>
        public Dictionary<RuntimeTool, EntityHandleTool> usefulToolList
        {
            get
            {
                Dictionary<RuntimeTool, EntityHandleTool> list = new Dictionary<RuntimeTool, EntityHandleTool>();
                list.Add(RuntimeTool.None, EntityHandleTool.None);
                list.Add(RuntimeTool.Move, EntityHandleTool.GeneralMove);
                list.Add(RuntimeTool.Rotate, EntityHandleTool.GeneraRotate);
                list.Add(RuntimeTool.Scale, EntityHandleTool.GeneraScale);
                return list;
            }
        }

        public bool Create(StructurePrefabBase structurePrefab)
        {
            if (structurePrefab is StructureHuman)
            {
                this.StructureHuman = (StructureHuman)structurePrefab;
                return true;
            }

            return true;
        }

        public void OnHandleBeforeDrag(RuntimeTool tool, BaseHandle handle)
        {
            
        }

        public void OnHandleEndDrag(RuntimeTool tool, BaseHandle handle)
        {
           
        }

        public void OnHandleDrag(RuntimeTool tool, BaseHandle handle)
        {
           
        }
        /// <summary>
        /// Returns null, so callers that build a mesh from the result must handle null.
        /// </summary>
        public UnityMesh GetUnityMesh()
        {
            return null;
        }
    }
}
