/*
 * Holds an auto exposure flag, off by default, and an exposure compensation value that starts at
 * 1.0.
 */
using System;

namespace GarvoLio.Data
{
    [Serializable]
    public class CameraImage
    {
        private float _compensation = 1.0f;

        private bool _useAutoExposure;

        public bool UseAutoExposure { get => _useAutoExposure; set => _useAutoExposure = value; }
        public float Compensation { get => _compensation; set => _compensation = value; }
    }
}
