using UnityEngine;

namespace Draft.ScreenRecorder.Demo
{
    /// <summary>
    /// Simple object rotation for demo purposes
    /// </summary>
    public class ObjectRotate : MonoBehaviour
    {
        /// <summary>
        /// Rotation in degrees per second on each axis. The default turns 30 degrees per second
        /// about Y.
        /// </summary>
        public Vector3 rotationSpeed = new Vector3(0, 30, 0);

        void Start()
        {

        }

        void Update()
        {
            // Scaling by deltaTime keeps the speed independent of the frame rate.
            transform.Rotate(rotationSpeed * Time.deltaTime);
        }
    }
}
