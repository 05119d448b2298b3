/*
 * Contract for structure prefabs in the view: it maps each RuntimeTool to an EntityHandleTool,
 * builds from a model prefab, reacts before, during and after a handle drag, and returns its
 * UnityMesh.
 */
using Battlehub.RTCommon;
using System.Collections.Generic;
using UnityEngine;

namespace LorviZa.View3D
{
    public interface UnityStructurePrefabBase
    {
        Dictionary<RuntimeTool, EntityHandleTool> usefulToolList { get; }
        LorviZa.Model.StructureTypes StructureType { get; }
        bool Create(LorviZa.Model.StructurePrefabBase structurePrefab);

        void OnHandleBeforeDrag(RuntimeTool tool, BaseHandle handle);
        void OnHandleEndDrag(RuntimeTool tool, BaseHandle handle);
        void OnHandleDrag(RuntimeTool tool, BaseHandle handle);

        UnityMesh GetUnityMesh();
    }
}
