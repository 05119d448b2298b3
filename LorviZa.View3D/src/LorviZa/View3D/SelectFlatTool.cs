using UnityEngine;

namespace LorviZa.View3D
{
    /// <summary>
    /// The flat selection tool placed in the scene; its renderer is hidden with the handles while
    /// a screenshot is taken. Written from its caller (ScreenshotToTexture).
    /// </summary>
    public class SelectFlatTool : MonoBehaviour
    {
        private static SelectFlatTool _instance;

        public static SelectFlatTool Instance
        {
            get { return _instance; }
        }

        void Awake()
        {
            _instance = this;
        }
    }
}
