/*
 * Wraps an imported model for the editor's handle tools, mapping each runtime tool to a general
 * move, rotate or scale handle and leaving all geometry to the model itself. Only the end of a
 * scale drag on a ScaleHandle with a live Target changes anything: the clamped local scale is
 * written back onto that Target's transform.
 */
using Battlehub.RTCommon;
using GarvoLio.Data;
using LorviZa.Model;
using System.Collections.Generic;
using UnityEngine;

namespace LorviZa.View3D
{
    /// <summary>
    /// An imported model handled by transform scale; it builds no mesh, and Create always succeeds.
    /// </summary>
    public class UnityStructureImport : UnityStructurePrefabBase
    {
        private StructureTypes _structureTypes = StructureTypes.Import;
        public StructureTypes StructureType
        {
            get
            {
                return _structureTypes;
            }
        }

        /// <summary>
        /// Scale maps to the general scale handle, so resizing changes the target's transform scale
        /// rather than any stored size values.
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
        /// <summary>
        /// Hold the clamped scale from the last finished scale drag; only OnHandleEndDrag writes
        /// and reads them.
        /// </summary>
        private float m_refX;
        private float m_refY;
        private float m_refZ;

        public bool Create(StructurePrefabBase structurePrefab)
        {
            return true;
        }

        /// <summary>
        /// Returns null, so callers get no generated mesh for this structure.
        /// </summary>
        public UnityMesh GetUnityMesh()
        {
            return null;
        }


        public void OnHandleBeforeDrag(RuntimeTool tool, BaseHandle handle)
        {
            if (tool == RuntimeTool.Scale && handle != null)
            {
                if ((handle is ScaleHandle))
                {
                    if (handle.Target)
                    {
                    }
                }
            }
        }

        public void OnHandleDrag(RuntimeTool tool, BaseHandle handle)
        {
            
        }

        /// <summary>
        /// Clamps only once the drag ends, so the scale may leave the 0.1 to 1000 range while
        /// dragging and snaps back on release.
        /// </summary>
        public void OnHandleEndDrag(RuntimeTool tool, BaseHandle handle)
        {
            if (tool == RuntimeTool.Scale && handle != null)
            {
                if (handle is ScaleHandle)
                {
                    // The Unity bool conversion also skips a Target that has been destroyed.
                    if (handle.Target)
                    {
                        // Each axis is clamped on its own, so a local scale of (0.05, 2, 1500)
                        // becomes (0.1, 2, 1000).
                        m_refX = Mathf.Clamp(handle.Target.transform.localScale.x, 0.1f, 1000f);
                        m_refY = Mathf.Clamp(handle.Target.transform.localScale.y, 0.1f, 1000f);
                        m_refZ = Mathf.Clamp(handle.Target.transform.localScale.z, 0.1f, 1000f);
                        handle.Target.transform.localScale = new Vector3(m_refX, m_refY, m_refZ);
                    }
                }
            }
        }
    }
}
