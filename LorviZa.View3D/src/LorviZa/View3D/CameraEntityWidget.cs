using UnityEngine;
using TMPro;

namespace LorviZa.View3D
{
    /// <summary>
    /// The overlay of screen labels for the 3D objects: list names and view-angle readouts, each a
    /// RectTransform with a TextMeshProUGUI child, kept under the boot canvas. Written from its
    /// callers (BaseEntity, CameraEntity, ProjectorEntity, LedDisplayEntity).
    /// </summary>
    public class CameraEntityWidget : MonoBehaviour
    {
        private static CameraEntityWidget _instance;

        public static CameraEntityWidget Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject obj = new GameObject("CameraEntityWidget", typeof(RectTransform));
                    if (Boot.Instance != null && Boot.Instance.Canvas != null)
                    {
                        obj.transform.SetParent(Boot.Instance.Canvas.transform, false);
                    }
                    _instance = obj.AddComponent<CameraEntityWidget>();
                }
                return _instance;
            }
        }

        void Awake()
        {
            _instance = this;
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        /// <summary>A label for an object's name in the list overlay.</summary>
        public RectTransform CreateListName()
        {
            return CreateLabel("ListName");
        }

        /// <summary>A label for a view-angle or distance readout.</summary>
        public RectTransform CreateViewInfo()
        {
            return CreateLabel("ViewInfo");
        }

        /// <summary>Removes the preview image that shows the camera's texture, if there is one.</summary>
        public void RemoveTexture(CameraEntity camera)
        {
            Transform image = transform.Find("Texture_" + camera.objId);
            if (image != null)
            {
                Destroy(image.gameObject);
            }
        }

        private RectTransform CreateLabel(string name)
        {
            GameObject root = new GameObject(name, typeof(RectTransform));
            root.transform.SetParent(transform, false);
            GameObject text = new GameObject("Text", typeof(RectTransform));
            text.transform.SetParent(root.transform, false);
            text.AddComponent<TextMeshProUGUI>();
            return (RectTransform)root.transform;
        }
    }
}
