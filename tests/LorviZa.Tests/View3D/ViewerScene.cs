using System.Collections;
using System.Reflection;
using Battlehub.RTCommon;
using LorviZa.ShareMemoryLib;
using LorviZa.View3D;
using UnityEngine;
using Xunit;

namespace LorviZa.Tests.View3D
{
    // The viewer's singletons live for the whole test run, so the tests that start its scene run one
    // after another in this collection.
    [CollectionDefinition("Viewer scene")]
    public class ViewerSceneCollection { }

    // Plays the engine's part for the viewer: builds the scene the viewer expects (scene window with
    // its camera, editor service, grid, handle editor, screenshot and selection tools, boot object)
    // and starts it once, as the engine would.
    internal static class ViewerScene
    {
        private static bool started;

        public static void Start()
        {
            if (started) return;
            var camera = new GameObject("Main Camera").AddComponent<UnityEngine.Camera>();
            camera.gameObject.tag = "MainCamera";
            var window = new GameObject("Scene Window").AddComponent<RuntimeWindow>();
            window.Camera = camera;
            window.gameObject.AddComponent<Battlehub.RTEditor.RuntimeSceneComponent>().Window = window;
            var editor = new GameObject("RTE").AddComponent<RTEBase>();
            editor.MainWindow = window;
            editor.MainCamera = camera;
            IOC.Register<IRTE>(editor);
            new GameObject("SceneGrid").AddComponent<SceneGrid>();
            new GameObject("HandleEditor").AddComponent<HandleEditor>();
            new GameObject("Tools").AddComponent<Tools>();
            new GameObject("SelectFlatTool").AddComponent<SelectFlatTool>().gameObject.AddComponent<MeshRenderer>();
            var screenshot = new GameObject("Screenshot").AddComponent<ScreenshotToTexture>();
            typeof(ScreenshotToTexture).GetField("gameObjects", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screenshot, new GameObject[0]);
            LayerMask.Layers["IIAScene"] = 8;
            var lightPrefab = new GameObject("Directional Light1");
            lightPrefab.AddComponent<Light>();
            Resources.Assets["Directional Light1"] = lightPrefab;
            RenderSettings.sun = new GameObject("Directional Light").AddComponent<Light>();
            RenderSettings.skybox = new Material(Shader.Find("Skybox/Procedural"));
            var boot = new GameObject("Boot").AddComponent<Boot>();
            typeof(Boot).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(boot, null);
            ViewManager.Instance.Init();
            ViewportManager.Instance.Init();
            // The host's first message: the simulator settings, which every entity reads when built.
            var settings = new GarvoLio.Data.DeviceList3DSimulatorObject();
            settings.ViewSettingObject.EditMode = LorviZa.Model.EditModeType.Edit;
            ShareMemoryMsgManager.Instance.UpdateObjectMsg.UpdateDeviceList3DSimulatorWpf(new[] { settings });
            started = true;
        }

        // Hands a message from the host to the viewer's shared-memory dispatch, which calls the
        // method of that name on the handler registered under that class name.
        public static void Dispatch(string className, string methodName, object argument)
        {
            var proxies = (IDictionary)typeof(ShareMemoryManager).GetField("CallerProxyDic", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var message = new ShareMemoryMessage { ClassName = className, MethodName = methodName, Argument = argument };
            typeof(ShareMemoryManager).GetMethod("CallerProxyInvoke", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(ShareMemoryManager.Instance, new[] { proxies[className], message });
        }
    }
}
