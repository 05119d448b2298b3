/*
 * Extends GeneralObject with an image name, a scene image path and a field of view; the strings
 * start null and Fov starts at 0.
 */
using LorviZa.Model;
using System;

namespace GarvoLio.Data
{
    [Serializable]
    public class SceneItemObject : GeneralObject
    {

        private string _imageName;

        private string _sceneImagePath;

        private float _fov;
        public string SceneImagePath { get => _sceneImagePath; set => _sceneImagePath = value; }
        public string ImageName { get => _imageName; set => _imageName = value; }
        public float Fov { get => _fov; set => _fov = value; }
    }
}
