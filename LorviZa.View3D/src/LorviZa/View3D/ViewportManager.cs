/*
 * Lazily created singleton that lays out the scene cameras: the main camera plus three cameras it
 * creates for top, front and side views, each registered with the SceneGrid. Refresh records in a
 * camera-to-flag table which cameras the current ViewPortType needs, sets their viewport rects and
 * aims the flat views at the bounds of the current selection, then enables the recorded cameras
 * only while RunState is true. Init must run first, because Refresh needs the grid and the
 * selection it fetches. Selection changes re-frame only in the four-pane layout, while Frame and
 * both property setters always refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.VisualScripting;
using LorviZa.Model;
using UnityEngine;
using UnityEngine.Rendering;

namespace LorviZa.View3D
{
    public class ViewportManager
    {
        private static ViewportManager _instance;

        public static ViewportManager Instance => getInstance();

        private static ViewportManager getInstance()
        {
            if (_instance == null)
            {
                _instance = new ViewportManager();
            }
            return _instance;
        }

        private ViewPortType viewPortType;

        private bool runState = false;

        private Battlehub.RTCommon.IRTE m_editor;

        private SceneGrid m_sceneGrid;

        /// <summary>
        /// Wanted enabled state per camera, written by Refresh; it reaches Camera.enabled only
        /// while running, so a pause keeps the layout for the next resume.
        /// </summary>
        private Dictionary<Camera, bool> viewCameraStateDic = new Dictionary<Camera, bool>();
        private Camera cameraTopView;
        private Camera cameraForwordView;
        private Camera cameraLeftView;
        private Camera editorView;

        /// <summary>
        /// Entities the flat views frame; must not be null when Refresh runs.
        /// </summary>
        private BaseEntity[] seletionTargets;

        public ViewPortType ViewPortType { get => viewPortType; set  { viewPortType = value; Refresh(); } }
        public bool RunState { get => runState; 
            set
            {
                runState = value;          
                // Interval 1 renders every frame and int.MaxValue in practice renders none, while
                // a zero timeScale stops scaled time, so pausing stops both drawing and time-based
                // motion.
                OnDemandRendering.renderFrameInterval = runState ? 1 : int.MaxValue;
                Time.timeScale = runState ? 1.0f : 0.0f;
                Refresh();
            }
        }

        public void Init()
        {
            m_editor = Battlehub.RTCommon.IOC.Resolve<Battlehub.RTCommon.IRTE>();
            m_sceneGrid = UnityEngine.Object.FindFirstObjectByType<SceneGrid>();
            ViewManager.Instance.SelectionView.OnSelectionChanged.AddListener(OnSelectionChange);
            seletionTargets = ViewManager.Instance.SelectionView.SelectionEntity;
        }

        /// <summary>
        /// Targets are always updated, but only the four-pane layout re-frames at once; other
        /// layouts pick them up on their next Refresh.
        /// </summary>
        private void OnSelectionChange(BaseEntity[] entities)
        {
            seletionTargets = entities;
            if (ViewPortType == ViewPortType.ThreeViews)
            {
                Refresh();
            }
        }

        public void Tick()
        {
        }

        /// <summary>
        /// Frames the given entities in the flat views, as a selection change does in the four-pane
        /// layout; the next selection change frames the selection again.
        /// </summary>
        public void Frame(BaseEntity[] entities)
        {
            seletionTargets = entities;
            Refresh();
        }

        public void Release()
        {
            // Only the three created cameras are destroyed; the main camera taken in Refresh is
            // left alive.
            ViewManager.Instance.SelectionView.OnSelectionChanged.RemoveListener(OnSelectionChange);
            if (cameraTopView != null)
            {
                UnityEngine.Object.Destroy(cameraTopView);
                UnityEngine.Object.Destroy(cameraTopView.gameObject);
            }

            if (cameraForwordView != null)
            {
                UnityEngine.Object.Destroy(cameraForwordView);
                UnityEngine.Object.Destroy(cameraForwordView.gameObject);
            }

            if (cameraLeftView != null)
            {
                UnityEngine.Object.Destroy(cameraLeftView);
                UnityEngine.Object.Destroy(cameraLeftView.gameObject);
            }
        }

        public void Refresh()
        {
            // Each view camera is created once, disabled from the start and registered with the
            // grid; later calls reuse it.
            if(cameraTopView == null)
            {
                GameObject topGameObj = new GameObject("TopView");
                cameraTopView = topGameObj.AddComponent<Camera>();
                cameraTopView.enabled = false;
                var topRteCamera = topGameObj.AddComponent<Battlehub.RTCommon.RTECamera>();
                m_sceneGrid.AddRTECamera(topRteCamera);

                if (!viewCameraStateDic.ContainsKey(cameraTopView))
                {
                    viewCameraStateDic.Add(cameraTopView, false);
                }
            }

            if (cameraForwordView == null)
            {
                GameObject forwordGameObj = new GameObject("ForwordView");
                cameraForwordView = forwordGameObj.AddComponent<Camera>();
                cameraForwordView.enabled = false;
                var forwordRteCamera = forwordGameObj.AddComponent<Battlehub.RTCommon.RTECamera>();
                m_sceneGrid.AddRTECamera(forwordRteCamera);

                if (!viewCameraStateDic.ContainsKey(cameraForwordView))
                {
                    viewCameraStateDic.Add(cameraForwordView, false);
                }
            }

            if (cameraLeftView == null)
            {
                GameObject leftGameObj = new GameObject("LeftView");
                cameraLeftView = leftGameObj.AddComponent<Camera>();
                cameraLeftView.enabled = false;
                var leftRteCamera = leftGameObj.AddComponent<Battlehub.RTCommon.RTECamera>();
                m_sceneGrid.AddRTECamera(leftRteCamera);

                if (!viewCameraStateDic.ContainsKey(cameraLeftView))
                {
                    viewCameraStateDic.Add(cameraLeftView, false);
                }
            }

            if (editorView == null)
            {
                // The main camera is taken as the perspective view and kept disabled until the run
                // state allows it.
                editorView = Camera.main;
                editorView.enabled = false;

                if (!viewCameraStateDic.ContainsKey(editorView))
                {
                    viewCameraStateDic.Add(editorView, false);
                }
            }

            // Null entities and entities without a GameObject become null entries here rather than
            // being dropped.
            var entityTransformArray = seletionTargets.Select(o =>
            {
                if (o != null && o.gameObject != null)
                {
                    return o.gameObject.transform;
                }

                return null;

            }).ToArray();

            var rotation = Quaternion.identity;
            Vector3 position = Vector3.zero;
            Vector3 center = Vector3.zero;
            switch (viewPortType)
            {
                case ViewPortType.View3D:

                    // Perspective only: the main camera fills the screen and the three flat views
                    // are marked off.
                    if (viewCameraStateDic.ContainsKey(cameraTopView))
                    {
                        viewCameraStateDic[cameraTopView] = false;
                    }

                    if (viewCameraStateDic.ContainsKey(cameraForwordView))
                    {
                        viewCameraStateDic[cameraForwordView] = false;
                    }

                    if (viewCameraStateDic.ContainsKey(cameraLeftView))
                    {
                        viewCameraStateDic[cameraLeftView] = false;
                    }

                    if (viewCameraStateDic.ContainsKey(editorView))
                    {
                        viewCameraStateDic[editorView] = true;
                        editorView.rect = new Rect(0, 0, 1, 1);
                    }

                    break;
                case ViewPortType.ThreeViews:

                    // Four-pane layout in normalized viewport coordinates from the bottom-left:
                    // top view bottom-right, front view top-right, side view top-left, main camera
                    // bottom-left.
                    if (viewCameraStateDic.ContainsKey(cameraTopView))
                    {
                        viewCameraStateDic[cameraTopView] = true;
                        cameraTopView.rect = new Rect(0.5f, 0f, 0.5f, 0.5f);

                        var topDirection = Vector3.down;
                        var topInfo = BoundsInfo(cameraTopView, entityTransformArray);
                        rotation = Quaternion.LookRotation(topDirection, Vector3.up);
                        // rotation * Vector3.back points opposite the view direction, so the
                        // camera sits distance units behind the bounds centre and looks at it; for
                        // the top view that is straight above the centre.
                        center = topInfo.center + rotation * Vector3.back * topInfo.distance;

                        cameraTopView.transform.position = center;
                        cameraTopView.transform.rotation = rotation;

                    }

                    if (viewCameraStateDic.ContainsKey(cameraForwordView))
                    {
                        viewCameraStateDic[cameraForwordView] = true;
                        cameraForwordView.rect = new Rect(0.5f, 0.5f, 0.5f, 0.5f);

                        var forwordDirection = Vector3.back;
                        var forwordInfo = BoundsInfo(cameraForwordView, entityTransformArray);

                        rotation = Quaternion.LookRotation(forwordDirection, Vector3.up);
                        center = forwordInfo.center + rotation * Vector3.back * forwordInfo.distance;

                        cameraForwordView.transform.position = center;
                        cameraForwordView.transform.rotation = rotation;
                    }

                    if (viewCameraStateDic.ContainsKey(cameraLeftView))
                    {
                        viewCameraStateDic[cameraLeftView] = true;
                        cameraLeftView.rect = new Rect(0f, 0.5f, 0.5f, 0.5f);

                        var leftDirection = Vector3.right;
                        var leftInfo = BoundsInfo(cameraLeftView, entityTransformArray);

                        rotation = Quaternion.LookRotation(leftDirection, Vector3.up);
                        center = leftInfo.center + rotation * Vector3.back * leftInfo.distance;

                        cameraLeftView.transform.position = center;
                        cameraLeftView.transform.rotation = rotation;
                    }

                    if (viewCameraStateDic.ContainsKey(editorView))
                    {
                        viewCameraStateDic[editorView] = true;
                        editorView.rect = new Rect(0, 0, 0.5f, 0.5f);
                    }

                    break;
                case ViewPortType.TOP:
                case ViewPortType.FORWARD:
                case ViewPortType.LEFT:
                    // One flat view fills the screen, placed as its pane is in the four-pane layout;
                    // the other cameras are off.
                    var flatCamera = viewPortType == ViewPortType.TOP ? cameraTopView : viewPortType == ViewPortType.FORWARD ? cameraForwordView : cameraLeftView;
                    // The indexer assignment adds any camera not yet in the table, and all four
                    // cameras exist by this point.
                    foreach (var viewCamera in new[] { cameraTopView, cameraForwordView, cameraLeftView, editorView })
                    {
                        viewCameraStateDic[viewCamera] = viewCamera == flatCamera;
                    }
                    flatCamera.rect = new Rect(0, 0, 1, 1);

                    var flatInfo = BoundsInfo(flatCamera, entityTransformArray);
                    rotation = FlatViewRotation(viewPortType);
                    flatCamera.transform.position = flatInfo.center + rotation * Vector3.back * flatInfo.distance;
                    flatCamera.transform.rotation = rotation;
                    break;
            }


            // While paused every camera is switched off but the table keeps the layout; setting
            // RunState to true calls Refresh, which then applies it.
            if (!runState)
            {
                cameraTopView.enabled = false;
                cameraLeftView.enabled = false;
                cameraForwordView.enabled = false;
                editorView.enabled = false;
                return;
            }

            if (viewCameraStateDic.TryGetValue(cameraTopView, out var viewState))
            {
                cameraTopView.enabled = viewState;
            }

            if (viewCameraStateDic.TryGetValue(cameraLeftView, out viewState))
            {
                cameraLeftView.enabled = viewState;
            }

            if (viewCameraStateDic.TryGetValue(cameraForwordView, out viewState))
            {
                cameraForwordView.enabled = viewState;
            }

            if (viewCameraStateDic.TryGetValue(editorView, out viewState))
            {
                editorView.enabled = viewState;
            }
        }

        /// <summary>
        /// The way a flat view looks, as its pane does in the four-pane layout: top looks down, front
        /// looks back, side looks right.
        /// </summary>
        public static Quaternion FlatViewRotation(ViewPortType flatView)
        {
            var direction = flatView == ViewPortType.TOP ? Vector3.down : flatView == ViewPortType.FORWARD ? Vector3.back : Vector3.right;
            return Quaternion.LookRotation(direction, Vector3.up);
        }

        /// <summary>
        /// The distance is the largest full dimension of the selection bounds divided by the sine
        /// of half the field of view, and a zero-size bound is widened to a 1-unit cube. Example:
        /// extents (1, 2, 0.5) give height 4, and at a 60° field of view sin 30° is 0.5, so the
        /// distance is 8. With nothing selected the camera goes 10 units from the origin.
        /// </summary>
        private (float distance, Vector3 center) BoundsInfo(Camera camera, Transform[] transforms)
        {
            if (transforms != null && transforms.Length > 0)
            {
                var bound = Battlehub.Utils.TransformUtility.CalculateBounds(transforms);
                if(bound.extents == Vector3.zero)
                {
                    bound.extents = Vector3.one * 0.5f;
                }

                float height = Mathf.Max(new float[] { bound.extents.y, bound.extents.x, bound.extents.z }) * 2;
                float halfPI = camera.fieldOfView * Mathf.Deg2Rad;
                var distance = Mathf.Abs(height / Mathf.Sin(halfPI / 2));

                var center = bound.center;

                return (distance, center);
            }

            return (10, Vector3.zero);
        }
    }
}
