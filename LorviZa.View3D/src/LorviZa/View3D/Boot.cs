/*
 * Boots the 3D view and keeps it alive across scene loads. Awake records the single static
 * instance and keeps it and its canvas from being destroyed on scene load. Start then readies the
 * entity manager, registers one entity constructor per object type, subscribes to scene loads,
 * loads the main scene itself when requestMode is false, and starts shared-memory messaging.
 * Entities tick every frame, but views tick and take focus events only after the main scene has
 * loaded. OnDestroy undoes the subscription and releases every manager it started.
 */
using UnityEngine;
using LorviZa.Model;
using LorviZa.ShareMemoryLib;
using GarvoLio.Data;
using UnityEngine.SceneManagement;

namespace LorviZa.View3D
{
    public class Boot : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so it is null before Awake runs and after this
        /// object is destroyed.
        /// </summary>
        private static Boot _instance = null;

        public static Boot Instance { get { return _instance; } }
        [SerializeField]
        private Canvas canvas;
        [HideInInspector]
        public Canvas Canvas { get { return canvas; } }

        public string MainScenesName;
        /// <summary>
        /// When false, Start loads the main scene itself. When true, the scene loads only when
        /// something calls LoadStartScene.
        /// </summary>
        public bool requestMode = true;

        void Awake()
        {
            _instance = this;
            // LoadScene in single mode unloads the current scene's objects, so without this the
            // per-frame Update loop would stop after the main scene loads.
            DontDestroyOnLoad(this);
            if (Canvas)
            {
                DontDestroyOnLoad(Canvas);
            }
        }

        void Start()
        {
            EntityManager.Instance.Init();
            EntityFactoryRegisterHandle();
            // The views start once the main scene's objects (editor, grid, handles) are awake.
            SceneManager.sceneLoaded += OnMainSceneLoaded;

            // The sceneLoaded subscription just above must come first, because LoadStartScene can
            // raise the event for the main scene, and a later subscription would miss it and the
            // views would never start.
            if (requestMode == false)
            {
                LoadStartScene();
            }
            ShareMemoryMsgManager.Instance.Init();
        }

        void Update()
        {
            EntityManager.Instance.Tick();
            // ViewManager is initialized only in OnMainSceneLoaded, so ticking it before then
            // would run it uninitialized.
            if (mainSceneLoaded) ViewManager.Instance.Tick();
        }

        void OnApplicationFocus(bool focus)
        {
            if (mainSceneLoaded) ViewManager.Instance.OnApplicationFocus(focus);
        }

        void OnDestroy()
        {
            // sceneLoaded is a static event, so without this it would keep calling into this
            // destroyed component on later loads.
            SceneManager.sceneLoaded -= OnMainSceneLoaded;
            EntityManager.Instance.Release();
            EntityFactory.Instance.Release();
            ShareMemoryMsgManager.Instance.Release();
            _instance = null;
        }

        /// <summary>
        /// Each entry maps an ObjectTypes value, cast to int, to a lambda that builds the matching
        /// entity class from the object data. Scene has no entry here.
        /// </summary>
        private void EntityFactoryRegisterHandle()
        {
            EntityFactory.Instance.Register((int)ObjectTypes.Projector, (data) => { return new ProjectorEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.Camera, (data) => { return new CameraEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.Structure, (data) => { return new StructureEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.ContentsOutline, (data) => { return new ContentsOutlineSimEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.Marker, (data) => { return new MarkerEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.Light, (data) => { return new LightEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.Fmp, (data) => { return new FmpEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.LedMarker, (data) => { return new LedMarkerEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.LedHub, (data) => { return new LedHubEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.Stage, (data) => { return new StageEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.MeshSelectArea, (data) => { return new MeshSelectAreaEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.LedDisplay, (data) => { return new LedDisplayEntity(data); });

            EntityFactory.Instance.Register((int)ObjectTypes.Dimension, (data) => { return new DimensionEntity(data); });
        }

        public void LoadStartScene()
        {
            SceneManager.LoadScene(MainScenesName);
        }

        /// <summary>
        /// Set once the main scene has loaded and never reset, so Update and OnApplicationFocus
        /// reach the views only after initialization.
        /// </summary>
        private bool mainSceneLoaded;

        /// <summary>
        /// Starts the views, the viewports and the scene list's camera sync on the main scene's
        /// editor, then enters the select view, so clicks in the scene select objects.
        /// </summary>
        private void OnMainSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Loads of any other scene are ignored, so the views are initialized only for the
            // scene named in MainScenesName.
            if (scene.name != MainScenesName) return;
            ViewManager.Instance.Init();
            ViewportManager.Instance.Init();
            SceneOption.Instance.Init();
            ViewManager.Instance.EnterView(ViewType.SelectView);
            mainSceneLoaded = true;
        }
    }
}
