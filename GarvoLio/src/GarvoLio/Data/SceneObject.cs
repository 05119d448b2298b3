/*
 * Extends GeneralObject as a Layout tree item with a field of view that starts at 55.
 */
using LorviZa.Model;
using System;

namespace GarvoLio.Data
{
    [Serializable]
    public class SceneObject : GeneralObject
    {
        public SceneObject()
        {
            TreeType = TreeTypes.Layout;
        }

        private float _fov = 55.0f;

        public float Fov { get => _fov; set => _fov = value; }
    }
}
