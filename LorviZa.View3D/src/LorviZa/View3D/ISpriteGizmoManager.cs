/*
 * Declares registering a material per ObjectTypes value, unregistering that returns the material,
 * and a refresh call.
 */
using LorviZa.Model;
using UnityEngine;

namespace LorviZa.View3D
{
    /// <summary>
    /// Spriteを管理するインターフェイス。
    /// </summary>
    public interface ISpriteGizmoManager
    {
        void Register(ObjectTypes type, Material material);
        UnityEngine.Material Unregister(ObjectTypes type);

        void Refresh();
    }
}
