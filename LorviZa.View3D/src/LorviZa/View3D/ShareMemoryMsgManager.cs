/*
 * Holds one instance of each message handler class and registers them with ShareMemoryManager as
 * call proxy objects, so host calls reach their ...Wpf methods. Init must run before any handler
 * property is read; until then every property returns null. Init registers all handlers first and
 * only then sends the UNITYINIT notice. Release drops the singleton, and a later Instance read
 * builds a fresh manager whose handlers stay null until Init runs again.
 */
using LorviZa.ShareMemoryLib;

namespace LorviZa.View3D
{
    public class ShareMemoryMsgManager
    {
        // シングルトン
        public static ShareMemoryMsgManager _instance;

        // 各メッセージ
        CreateObjectMsg createObjectMsg;
        DeleteObjectMsg deleteObjectMsg;
        UpdateObjectMsg updateObjectMsg;
        SelectionObjectMsg selectionObjectMsg;
        UpdateProjectorMsg updateProjectorMsg;
        HandleToolMsg handleToolMsg;
        /// <summary>
        /// Held as a ViewMsg while the field and its property use the name EnvContextMsg.
        /// </summary>
        ViewMsg envContextMsg;
        ContentAreaMsg contentAreaMsg;
        UnityCommunicationMsg unityCommunicationMsg;
        GizmoLayoutMsg gizmoLayoutMsg;

        ToolsMsg toolMsg;

        ConvertRotationMsg convertRotationMsg;

        public static ShareMemoryMsgManager Instance
        {
            get
            {
                return getInstance();
            }
        }

        /// <summary>
        /// Creates the manager on first use without calling Init, so a fresh instance has all
        /// handler fields null.
        /// </summary>
        private static ShareMemoryMsgManager getInstance()
        {
            if (null == _instance)
            {
                _instance = new ShareMemoryMsgManager();

            }
            return _instance;
        }

        /// <summary>
        /// Each handler property returns the field set by Init, or null before Init has run.
        /// </summary>
        public CreateObjectMsg CreateObjectMsg
        {
            get
            {
                return createObjectMsg;
            }
        }

        public DeleteObjectMsg DeleteObjectMsg
        {
            get
            {
                return deleteObjectMsg;
            }
        }

        public UpdateObjectMsg UpdateObjectMsg
        {
            get
            {
                return updateObjectMsg;
            }
        }


        public SelectionObjectMsg SelectionObjectMsg
        {
            get
            {
                return selectionObjectMsg;
            }
        }

        public HandleToolMsg HandleToolMsg
        {
            get
            {
                return handleToolMsg;
            }
        }

        public ViewMsg EnvContextMsg
        {
            get
            {
                return envContextMsg;
            }
        }

        public ContentAreaMsg ContentAreaMsg
        {
            get
            {
                return contentAreaMsg;
            }
        }

        public UnityCommunicationMsg UnityCommunicationMsg
        {
            get
            {
                return unityCommunicationMsg;
            }
        }

        public GizmoLayoutMsg GizmoLayoutMsg
        {
            get
            {
                return gizmoLayoutMsg;
            }
        }

        public ToolsMsg ToolMsg
        {
            get
            {
                return toolMsg;
            }
        }

        public UpdateProjectorMsg UpdateProjectorMsg
        {
            get
            {
                return updateProjectorMsg;
            }
        }

        public ConvertRotationMsg ConvertRotationMsg
        {
            get
            {
                return convertRotationMsg;
            }
        }

        /// <summary>
        /// Every call builds new handler objects and registers them again with ShareMemoryManager.
        /// </summary>
        public void Init()
        {
            createObjectMsg = new CreateObjectMsg();
            deleteObjectMsg = new DeleteObjectMsg();
            updateObjectMsg = new UpdateObjectMsg();
            updateProjectorMsg = new UpdateProjectorMsg();
            selectionObjectMsg = new SelectionObjectMsg();
            handleToolMsg = new HandleToolMsg();
            envContextMsg = new ViewMsg();
            contentAreaMsg = new ContentAreaMsg();
            unityCommunicationMsg = new UnityCommunicationMsg();
            gizmoLayoutMsg = new GizmoLayoutMsg();
            toolMsg = new ToolsMsg();
            convertRotationMsg = new ConvertRotationMsg();

            // Registration comes before the UNITYINIT notice below, so every handler is registered
            // by the time the host is told the view has started.
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(createObjectMsg);
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(deleteObjectMsg);
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(updateObjectMsg);
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(selectionObjectMsg);
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(handleToolMsg);
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(envContextMsg);
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(contentAreaMsg);
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(unityCommunicationMsg);
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(gizmoLayoutMsg);
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(toolMsg);
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(updateProjectorMsg);
            ShareMemoryManager.Instance.AddShareMemoryCallProxyObject(convertRotationMsg);

            // The start notice is sent last, after the twelve handlers above are created and
            // registered.
            UnityInitializeMsg unityInitializeMsg = new UnityInitializeMsg();
            unityInitializeMsg.UnityInit();
        }

        /// <summary>
        /// Only the static reference is cleared; the handlers already registered with
        /// ShareMemoryManager are not removed here.
        /// </summary>
        public void Release()
        {
            _instance = null;
        }
    }
}
