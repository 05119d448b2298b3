// Stand-in for the project's customised Battlehub runtime handles: handle axes and locks, the scene
// component, gizmo and grid. Only the members the LorviZa.View3D scripts call. The scripts name SceneGrid and
// RuntimeSelectionComponent without importing a Battlehub namespace, so this customisation keeps
// them in the global namespace; the scene component and gizmo are in Battlehub.RTEditor. The
// handle base is in ScriptSide/BaseHandle.cs.
using System.Collections.Generic;
using Battlehub.RTCommon;
using Battlehub.RTHandles;
using UnityEngine;
using UnityEngine.Events;

namespace Battlehub.RTHandles
{
    public enum FocusMode { Default = 0, Selected = 1 }
    public enum RuntimeHandleAxis { None = 0, X = 1, Y = 2, Z = 4, XY = 3, XZ = 5, YZ = 6, Free = 16 }
}

namespace Battlehub.RTCommon
{

    public class LockObject
    {
        public bool PositionX, PositionY, PositionZ;
    }

}

    /// <summary>The scene view's camera controller: its pivot and the project's position/rotation setters.</summary>
    public class RuntimeSelectionComponent : MonoBehaviour
    {
        public IRTE Editor => IOC.Resolve<IRTE>();
        public RuntimeWindow Window;
        public Vector3 Pivot;
        public virtual void Focus(Battlehub.RTHandles.FocusMode mode)
        {
            if (Window?.Camera == null) return;
            Window.Camera.transform.LookAt(Pivot);
        }
        public void Focus(Transform[] targets)
        {
            if (targets == null || targets.Length == 0) return;
            Vector3 c = Vector3.zero;
            foreach (Transform t in targets) c += t.position;
            Pivot = c / targets.Length;
            Focus(Battlehub.RTHandles.FocusMode.Selected);
        }
    }

namespace Battlehub.RTEditor
{
    public class RuntimeSceneComponent : RuntimeSelectionComponent
    {
        public UnityAction<Vector3> cameraPositionChangeCallback;
        public UnityAction<Quaternion> cameraRotationChangeCallback;
        private Transform CameraTransform => Window?.Camera?.transform;
        public void SetPosition(Vector3 position)
        {
            if (CameraTransform == null) return;
            CameraTransform.position = position;
            cameraPositionChangeCallback?.Invoke(position);
        }
        /// <summary>Turns the scene camera to the Euler angles.</summary>
        public void SetRotition(Vector3 eulerAngles)
        {
            if (CameraTransform == null) return;
            CameraTransform.eulerAngles = eulerAngles;
            cameraRotationChangeCallback?.Invoke(CameraTransform.rotation);
        }
        public void SetPositionAndRotition(Vector3 position, Vector3 eulerAngles) { SetPosition(position); SetRotition(eulerAngles); }
        public void SetCameraPositionAndPivot(Vector3 position, Vector3 pivot)
        {
            Pivot = pivot;
            if (CameraTransform == null) return;
            CameraTransform.position = position;
            CameraTransform.LookAt(pivot);
            cameraPositionChangeCallback?.Invoke(position);
        }
    }

    public class RuntimeSceneInput : MonoBehaviour
    {
        public bool isDrag;
    }

    /// <summary>The axis gizmo in a corner of the scene view.</summary>
    public class SceneGizmo : MonoBehaviour
    {
        public Vector2 Anchor = new Vector2(1f, 1f);
        public bool IsOrthographic { get; private set; }
        public void SetOrthographic(bool orthographic) { IsOrthographic = orthographic; }
        public void UpdateLayout() { }
        public void DoSceneGizmo() { }
    }

}

    /// <summary>The scene grid, drawn by each camera added to it, centred on the origin point.</summary>
    public class SceneGrid : MonoBehaviour
    {
        public readonly List<IRTECamera> Cameras = new List<IRTECamera>();
        public Vector3 OriginPos;
        public void AddRTECamera(IRTECamera camera) { if (!Cameras.Contains(camera)) Cameras.Add(camera); }
    }
