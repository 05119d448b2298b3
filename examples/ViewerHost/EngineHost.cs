// Plays the Unity engine's part for the 3D viewer (LorviZa.View3D), and no more: it holds what the
// engine's project and scenes would (layers, resources, render settings, the boot scene and, when
// Boot asks for it by name, the main scene with the runtime editor, grid, gizmo, handles, tools and
// video capture, which the repository does not hold), and runs the player loop: Start for the
// behaviours new to it, then Update and LateUpdate, then the coroutines, each frame, until the
// viewer quits. Nothing is drawn and there is no input device or camera navigation: the engine
// stand-in under stubs/UnityEngine holds plain state that a caller may set (Input, Time).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Battlehub.RTCommon;
using Battlehub.RTEditor;
using LorviZa.View3D;
using RenderHeads.Media.AVProMovieCapture;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace LorviZa.ViewerHost
{
    public static class EngineHost
    {
        /// <summary>The main scene's name, as Boot's MainScenesName holds it.</summary>
        public const string MainScene = "Main";

        /// <summary>The project's layers, which the scripts look up by name.</summary>
        private static readonly string[] Layers = { "IIAScene", "IIASceneIgore", "IIASurfaceLayer", "ContentArea", "contentlayout", "IIACameraVolume", "3DCam", "TopCam", "FwdCam", "LeftCam" };

        private static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();

        /// <summary>
        /// The project's settings and the boot scene, then its first frame: Boot registers the
        /// entities, opens the link and tells the program it is up. In request mode the program asks
        /// for the main scene; otherwise Boot loads it at once.
        /// </summary>
        public static Boot Start(bool requestMode)
        {
            for (int i = 0; i < Layers.Length; i++)
            {
                LayerMask.Layers[Layers[i]] = 8 + i;
            }
            Resources.Assets["ProjectorAsset"] = Labelled("ProjectorAsset");
            Resources.Assets["CameraAsset"] = Labelled("CameraAsset");
            Resources.Assets["Directional Light1"] = new GameObject("Directional Light1", typeof(Light));
            var meshSelectArea = new GameObject("MeshSelectArea", typeof(MeshFilter), typeof(MeshRenderer));
            meshSelectArea.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Universal Render Pipeline/Unlit"));
            Resources.Assets["MeshSelectArea"] = meshSelectArea;
            foreach (string material in new[] { "OpaqueMaterial", "TransparentMaterial", "TransparentMaterial2" })
            {
                Resources.Assets[material] = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = material };
            }
            RenderSettings.sun = new GameObject("Directional Light").AddComponent<Light>();
            RenderSettings.skybox = new Material(Shader.Find("Skybox/Procedural"));
            SceneManager.Builders[MainScene] = BuildMainScene;

            var boot = new GameObject("Boot").AddComponent<Boot>();
            SetField(boot, "canvas", new GameObject("Canvas", typeof(RectTransform)).AddComponent<Canvas>());
            boot.MainScenesName = MainScene;
            boot.requestMode = requestMode;
            Frame();
            return boot;
        }

        /// <summary>The main scene: the objects its scripts look up, each awake before the views start.</summary>
        private static void BuildMainScene()
        {
            // The editor service with the scene window and its camera, registered before any handle wakes.
            var camera = new GameObject("Main Camera").AddComponent<Camera>();
            camera.gameObject.tag = "MainCamera";
            var window = new GameObject("SceneWindow").AddComponent<RuntimeWindow>();
            window.Camera = camera;
            window.gameObject.AddComponent<RuntimeSceneComponent>().Window = window;
            window.gameObject.AddComponent<RuntimeSceneInput>();
            var editor = new GameObject("RTE").AddComponent<RTEBase>();
            editor.MainWindow = window;
            editor.MainCamera = camera;
            editor.MainMask = new GameObject("MainMask").AddComponent<UnityEngine.UI.Image>();
            IOC.Register<IRTE>(editor);

            new GameObject("SceneGrid").AddComponent<SceneGrid>();
            new GameObject("SceneGizmo").AddComponent<SceneGizmo>();
            EventSystem.current = new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("Volume").AddComponent<Volume>().profile.Add<ColorAdjustments>();

            // The handle editor and its twelve handles; the generic ones are the stand-in's ScaleHandle.
            var handleEditor = new GameObject("HandleEditor").AddComponent<HandleEditor>();
            SetField(handleEditor, "originHandle", new GameObject("OriginHandle").AddComponent<OriginHandle>());
            SetField(handleEditor, "disPoint1Handle", new GameObject("DisPoint1Handle").AddComponent<DisPointHandle>());
            SetField(handleEditor, "disPoint2Handle", new GameObject("DisPoint2Handle").AddComponent<DisPointHandle>());
            SetField(handleEditor, "generalSizeHandle", new GameObject("SizeHandle").AddComponent<StructureSizeHandle>());
            SetField(handleEditor, "sizeXYHandle", new GameObject("SizeXYHandle").AddComponent<StructureSizeXYHandle>());
            var generalHandles = new (string field, EntityHandleTool tool)[]
            {
                ("generalPositionHandle", EntityHandleTool.GeneralMove), ("generalRotationHandle", EntityHandleTool.GeneraRotate),
                ("generalScaleHandle", EntityHandleTool.GeneraScale), ("generalRectHandle", EntityHandleTool.GeneraRect),
                ("contentsOutlineRectHandle", EntityHandleTool.ContentsOutLineRect), ("cubeHandle", EntityHandleTool.Cube),
                ("cylinderHandle", EntityHandleTool.Cylinder),
            };
            foreach (var (field, tool) in generalHandles)
            {
                var handle = new GameObject(field).AddComponent<ScaleHandle>();
                handle.Tool = tool;
                if (tool == EntityHandleTool.GeneraRect)
                {
                    handle.gameObject.AddComponent<RectHandleInput>();
                }
                else
                {
                    handle.gameObject.AddComponent<BaseHandleInput>();
                }
                SetField(handleEditor, field, handle);
            }

            new GameObject("Tools").AddComponent<Tools>();
            new GameObject("DXFExporter").AddComponent<DXFExporter>();
            new GameObject("ResourceManager").AddComponent<ResourceManager>().fontOutLineMat = new Material(Shader.Find("TextMeshPro/Distance Field"));
            new GameObject("SelectFlatTool").AddComponent<SelectFlatTool>().gameObject.AddComponent<MeshRenderer>();
            SetField(new GameObject("Screenshot").AddComponent<ScreenshotToTexture>(), "gameObjects", new GameObject[0]);
            // The capture component goes first: IIAVideoCapture takes it when it wakes.
            camera.gameObject.AddComponent<CaptureFromCamera>();
            camera.gameObject.AddComponent<IIAVideoCapture>();
        }

        /// <summary>
        /// One frame of the player loop: Start for the behaviours new to it, then Update and
        /// LateUpdate, in their execution order, then their coroutines; the frame's input is then
        /// cleared.
        /// </summary>
        public static void Frame()
        {
            Time.time += Time.deltaTime;
            Behaviour[] behaviours = Object.FindObjectsByType<Behaviour>(FindObjectsSortMode.None)
                .OrderBy(b => b.GetType().GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0).ToArray();
            foreach (Behaviour behaviour in behaviours)
            {
                if (IsRunning(behaviour) && started.Add(behaviour)) Send(behaviour, "Start");
            }
            foreach (string message in new[] { "Update", "LateUpdate" })
            {
                foreach (Behaviour behaviour in behaviours)
                {
                    if (IsRunning(behaviour) && started.Contains(behaviour)) Send(behaviour, message);
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.OfType<MonoBehaviour>().Where(IsRunning))
            {
                behaviour.StepCoroutines();
            }
            Input.Pressed.Clear();
            Input.Released.Clear();
            Input.Axes.Clear();
        }

        /// <summary>Runs frames until the viewer quits (Application.Quit), writing the viewer's log as it grows.</summary>
        public static void Run()
        {
            int logged = 0;
            while (!Application.QuitRequested)
            {
                Frame();
                for (; logged < Debug.Messages.Count; logged++)
                {
                    Console.WriteLine(Debug.Messages[logged]);
                }
                Thread.Sleep((int)(Time.deltaTime * 1000));
            }
        }

        /// <summary>Ends the run as the engine does: every object is destroyed, so Boot releases its managers and ShareMemoryManager the link.</summary>
        public static void Quit()
        {
            foreach (GameObject root in Object.FindObjectsByType<GameObject>(FindObjectsSortMode.None).Where(g => g.transform.parent == null))
            {
                Object.Destroy(root);
            }
        }

        private static bool IsRunning(Behaviour behaviour) => behaviour && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        /// <summary>Calls an engine message that the script declares; as in the engine, an exception is logged and the frame goes on.</summary>
        private static void Send(Behaviour behaviour, string message)
        {
            for (Type type = behaviour.GetType(); type != null && type != typeof(Behaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try
                {
                    method.Invoke(behaviour, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException);
                }
                return;
            }
        }

        /// <summary>A model prefab with the name label that its entity shows.</summary>
        private static GameObject Labelled(string name)
        {
            var prefab = new GameObject(name);
            new GameObject("Label").AddComponent<TextMeshPro>().transform.SetParent(prefab.transform);
            return prefab;
        }

        /// <summary>Sets a serialized private field, as the scene file would.</summary>
        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
