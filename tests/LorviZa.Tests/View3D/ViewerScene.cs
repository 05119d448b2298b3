using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Battlehub.RTCommon;
using LorviZa.ShareMemoryLib;
using LorviZa.View3D;
using LorviZa.ViewerHost;
using UnityEngine;
using Xunit;

namespace LorviZa.Tests.View3D
{
    // The viewer's singletons live for the whole test run, so the tests that start its scene run one
    // after another in this collection.
    [CollectionDefinition("Viewer scene")]
    public class ViewerSceneCollection { }

    // Starts the viewer once through the example host (examples/ViewerHost), which plays the engine's
    // part, with the program's first messages: the handshake's library handle, on which Boot has the
    // main scene built and starts its views, then the simulator settings that every entity reads.
    internal static class ViewerScene
    {
        private static bool started;

        public static void Start()
        {
            if (started) return;
            started = true;
            EngineHost.Start(requestMode: true);
            Dispatch("UnityCommunicationMsg", "SetLibraryIntPtr", IntPtr.Zero);
            var settings = new GarvoLio.Data.DeviceList3DSimulatorObject();
            settings.ViewSettingObject.EditMode = LorviZa.Model.EditModeType.Edit;
            Dispatch("UpdateObjectMsg", "UpdateDeviceList3DSimulatorWpf", new[] { settings });
            Dispatch("ToolsMsg", "SetRunStateWpf", true);
            EngineHost.Frame();
        }

        // The running 3D view alone, its editor camera placed as given.
        public static void ShowSceneView(Vector3 position, Vector3 eulerAngles = default)
        {
            Dispatch("ToolsMsg", "SetRunStateWpf", true);
            Dispatch("ToolsMsg", "SetViewPortTypeWpf", new object[] { LorviZa.Model.ViewPortType.View3D, LorviZa.Model.ViewPortType.View3D });
            IOC.Resolve<IRTE>().GetWindow(RuntimeWindowType.Scene).Camera.transform.SetPositionAndRotation(position, Quaternion.Euler(eulerAngles));
        }

        // A mouse click at the screen point: pressed in one frame, released in the next.
        public static void Click(Vector3 screenPoint, int button)
        {
            Input.mousePosition = screenPoint;
            Input.Pressed.Add(KeyCode.Mouse0 + button);
            EngineHost.Frame();
            Input.Released.Add(KeyCode.Mouse0 + button);
            EngineHost.Frame();
        }

        // Plays the program's answer to the viewer's last message: the callback waiting for it runs.
        public static void Reply(object answer)
        {
            var pending = (IDictionary)typeof(ShareMemoryManager).GetField("ResultProxyDic", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            object last = pending.Values.Cast<object>().Last();
            ((Action<object>)last.GetType().GetField("Callback").GetValue(last))(answer);
        }

        // Runs the host's frames for the given time, a tenth of a second each.
        public static void Run(float seconds)
        {
            Time.deltaTime = 0.1f;
            for (float t = 0; t < seconds; t += Time.deltaTime) EngineHost.Frame();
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
