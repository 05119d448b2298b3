/*
 * Applies scene-wide settings sent by the host: lighting, run state, wireframe targets, viewport
 * layout, units, origin, projector values, shortcuts, screenshots, DXF export and quitting. Each
 * ...Wpf method checks the payload's type and shape, hands the value to a singleton manager or a
 * static setting, and returns true or that call's result, or false on a mismatch. The ...Unity
 * methods push results and progress back to the host and ignore its replies. The class keeps a
 * cached light plus the wireframe state in public fields that other code can read.
 */
using LorviZa.Model;
using UnityEngine;
using System.Collections.Generic;

namespace LorviZa.View3D
{
    public class ToolsMsg
    {
        /// <summary>
        /// Found by name on the first intensity call; if no such object exists it stays null and
        /// the search repeats on the next call.
        /// </summary>
        private Light directionalLight;
        /// <summary>
        /// Entities chosen by the last WireframeWpf call while wireframe is on; null while it is
        /// off.
        /// </summary>
        public BaseEntity[] entityArray;
        public bool wireframeIsOn = false;
        /// <summary>
        /// The payload must be a boxed float; a boxed double such as 1.0 or an int fails the type
        /// test and returns false.
        /// </summary>
        public object DirectionalLightIntensityWpf(object intensityValue)
        {
            if (null != intensityValue && intensityValue is float)
            {
                float intensity = (float)intensityValue;
                if (directionalLight == null)
                {
                    // GameObject.Find returns null when no object has this name, and the ?. then
                    // leaves the light null instead of throwing.
                    directionalLight = GameObject.Find("Directional Light")?.GetComponent<Light>();
                }
                if (directionalLight != null)
                {
                    directionalLight.intensity = intensity;
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Every entity gets the new run state before the viewport does.
        /// </summary>
        public object SetRunStateWpf(object isEnable)
        {
            if (null != isEnable && isEnable is bool)
            {
                bool isRunning = (bool)isEnable;
                List<BaseEntity> children = EntityManager.Instance.EntityList;

                // A null or empty entity list skips the per-entity step, but
                // ViewportManager.RunState is still set and true returned.
                if (null != children && children.Count > 0)
                {
                    children.ForEach(entity =>
                    {
                        entity.SetRunState(isRunning);
                    });
                }

                ViewportManager.Instance.RunState = isRunning;

                return true;
            }
            return false;
        }

        /// <summary>
        /// ワイヤーフレーム表示
        /// </summary>
        public object WireframeWpf(object daties)
        {
            // The payload is [bool on, string[] ids]; any other shape returns false and changes
            // nothing.
            if (null != daties && daties is object[])
            {
                object[] described = (object[])daties;
                if (described.Length == 2)
                {
                    // The elements are cast without type checks, so element 0 must be a bool and
                    // element 1 a string array or null.
                    bool isView = (bool)described[0];
                    string[] ids = (string[])described[1];
                    wireframeIsOn = isView;

                    BaseEntity[] entities = null;
                    // With no ids given, the entities come from EntityManager.Get with
                    // ObjectTypes.Unknown instead of a lookup by id.
                    if (ids == null || ids.Length == 0)
                    {
                        entities = EntityManager.Instance.Get(Model.ObjectTypes.Unknown);
                    }
                    else
                    {
                        entities = EntityManager.Instance.Get(ids);
                    }

                    // Turning wireframe off clears entityArray even though the entities were
                    // looked up above.
                    if (!isView)
                    {
                        entityArray = null;
                    }
                    else
                    {
                        entityArray = entities;
                    }


                    // True means the payload was accepted, not that any entity was found.
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// 視野タイプ設定
        /// </summary>
        public object SetViewPortTypeWpf(object daties)
        {
            // The payload is [ViewPortType layout, ViewPortType side]: the layout goes to the
            // viewport manager; with the 3D layout, a flat side (TOP, FORWARD, LEFT) turns the 3D
            // view's camera to look as that flat view does.
            if (null != daties && daties is object[])
            {
                object[] described = (object[])daties;
                // Both elements must be ViewPortType values; any other shape returns false and
                // leaves the layout unchanged.
                if (described.Length == 2 && described[0] is ViewPortType && described[1] is ViewPortType)
                {
                    ViewPortType layout = (ViewPortType)described[0];
                    ViewPortType side = (ViewPortType)described[1];
                    ViewportManager.Instance.ViewPortType = layout;
                    // Other sides, or a layout other than View3D, leave the camera rotation as it
                    // is, and a missing RuntimeSceneComponent skips the turn.
                    if (layout == ViewPortType.View3D && (side == ViewPortType.TOP || side == ViewPortType.FORWARD || side == ViewPortType.LEFT))
                    {
                        ViewManager.Instance.RuntimeSceneComponent?.SetRotition(ViewportManager.FlatViewRotation(side).eulerAngles);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 長さ単位設定
        /// </summary>
        public object SetSimLengthUnitTypeWpf(object lengthType)
        {
            // Dimension labels read LengthUnit.LengthTypes and redraw when it changes.
            if (null != lengthType && lengthType is GarvoLio.Enumeration.ApplicationSettingTypes.LengthTypes)
            {
                // The payload must be a boxed LengthTypes value; a plain boxed int fails the type
                // test and returns false.
                LengthUnit.LengthTypes = (GarvoLio.Enumeration.ApplicationSettingTypes.LengthTypes)lengthType;
                return true;
            }
            return false;
        }

        /// <summary>
        /// スクリーンショット作成
        /// </summary>
        public object CreateScreenshotWpf(object path)
        {
            // true means the capture has started; the saved path (empty on failure) follows
            // through CreateScreenshotCallBackUnity once the frame is drawn.
            if (null != path && path is string && null != ScreenshotToTexture.Instance)
            {
                // When ScreenshotToTexture has no instance, nothing is captured and false is
                // returned.
                ScreenshotToTexture.Instance.TakeScreenshot((string)path, CreateScreenshotCallBackUnity);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tells the host where the screenshot was saved, or an empty path if saving failed. The
        /// reply is ignored. Not inlined, so the link reads this method's name as the message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreateScreenshotCallBackUnity(string createPath)
        {
            ShareMemoryLib.ShareMemoryManager.Instance.CallRemoteMethod(createPath, (result) =>
            {

            });
        }

        /// <summary>
        /// 原点移動同期
        /// </summary>
        public object MovingOriginWpf(object daties)
        {
            // The payload's three components are copied into a Vector3 and given to the handle
            // editor, the scene grid and the entities, so all three use the same origin.
            if (null != daties && daties is IIAVector3)
            {
                IIAVector3 vector = (IIAVector3)daties;
                Vector3 setOriginPos = new Vector3(vector.X, vector.Y, vector.Z);
                HandleEditor.Instance.setOriginPos = setOriginPos;
                ViewManager.Instance.SceneGrid.OriginPos = setOriginPos;
                EntityManager.Instance.SetOriginPosition(setOriginPos);
                return true;
            }
            return false;
        }

        /// <summary>
        /// アプリケーション終了
        /// </summary>
        public object QuitApplicationWpf(object daties)
        {
            try
            {
                // Unity ignores Application.Quit in the editor, so true is returned there without
                // quitting.
                Application.Quit();
                return true;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
                return false;
            }
        }

        /// <summary>
        /// サービス用で投影物の透過率設定を使うかどうか
        /// </summary>
        public object IsServiceUseTransmittanceWpf(object isEnable)
        {
            if (isEnable != null && isEnable is bool)
            {
                // One static value shared by every projector entity rather than set per projector.
                ProjectorEntity.IsServiceUseTransmittance = (bool)isEnable;
                return true;
            }
            return false;
        }

        /// <summary>
        /// サービス用設定された輝度値を設定
        /// </summary>
        public object SetSimProBrightnessWpf(object brightness)
        {
            if (brightness != null && brightness is float)
            {
                // Only a boxed float is accepted; the value is stored once for all projector
                // entities.
                ProjectorEntity.SettingProBrightness = (float)brightness;
                return true;
            }
            return false;
        }

        /// <summary>
        /// プロジェクターに入力された理想像透過率を更新
        /// </summary>
        public object UpdateProLensTransmittanceWpf(object daties)
        {
            // The payload is [string id, LensTransmittance]; both are cast unchecked, and false is
            // returned when the id does not name a projector entity.
            if (null != daties && daties is object[])
            {
                object[] described = (object[])daties;
                if (null != described && described.Length == 2)
                {
                    string id = (string)described[0];
                    LensTransmittance lt = (LensTransmittance)described[1];
                    BaseEntity bentity = EntityManager.Instance.Get(id);
                    if (null != bentity && bentity is ProjectorEntity)
                    {
                        ProjectorEntity pentity = (ProjectorEntity)bentity;
                        pentity.UpdateLensTransmittance(lt);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// DXFファイルエクスポート
        /// </summary>
        public object ExportDxfWpf(object daties)
        {
            if (null != daties && daties is object[])
            {
                object[] described = (object[])daties;
                // Only elements 0 and 1 are type-checked; element 2 is cast to string and may be
                // null. The workspace path is set before the export starts, and the export's own
                // result becomes the reply.
                if (null != described && described.Length == 3 && described[0] is string && described[1] is bool[])
                {
                    string path = (string)described[0];
                    bool[] state = (bool[])described[1];
                    string workspace = (string)described[2];
                    DXFExporter.Instance.WorkSpacePath = workspace;
                    return DXFExporter.Instance.ExportDxf(path, state);
                }
            }
            return false;
        }

        /// <summary>
        /// Reports DXF export progress to the host as [progress, state]; the reply is ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ExportDxfCallBackUnity(float progress, bool state)
        {
            System.Object[] daties = { progress, state };
            ShareMemoryLib.ShareMemoryManager.Instance.CallRemoteMethod(daties, (result) =>
            {

            });
        }

        public object ExportDxfStopWpf(object daties)
        {
            // The payload is ignored; the reply is whatever ExportDxfStop returns.
            return DXFExporter.Instance.ExportDxfStop();
        }

        /// <summary>
        /// Tells the host a projector's lens-shift state changed, as [objId, state]; the reply is
        /// ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void LensShiftStateChangeUnity(string objId, bool state)
        {
            System.Object[] daties = { objId, state };
            ShareMemoryLib.ShareMemoryManager.Instance.CallRemoteMethod(daties, (result) =>
            {

            });
        }

        /// <summary>
        /// The payload is [id]. Only projector entities return their lens-shift state;
        /// everything else returns false.
        /// </summary>
        public object UpdateProLensShiftStateWpf(object daties)
        {
            if (null != daties && daties is object[])
            {
                object[] described = (object[])daties;
                if (described.Length == 1)
                {
                    string id = (string)described[0];
                    BaseEntity bentity = EntityManager.Instance.Get(id);
                    // The entity is recognised by its type code rather than by its class, and the
                    // cast below relies on projector-coded entities being ProjectorEntity.
                    if (null != bentity && bentity.type == (int)Model.ObjectTypes.Projector)
                    {
                        return ((ProjectorEntity)bentity).GetLensShiftState();
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The payload is [KeyShortcutsGroup[] groups, int orbitType]: the groups replace the
        /// current shortcuts.
        /// </summary>
        public object SetSimKeyShortcutsGroupWpf(object daties)
        {
            // Element 1 is cast to int without a check, and UpdateShortcuts runs only after both
            // the groups and the orbit type are stored.
            if (daties is object[] described && described.Length == 2 && described[0] is KeyShortcutsGroup[] groups)
            {
                KeyShortcutsGroupUnit.KeyShortcutsGroups = groups;
                KeyShortcutsGroupUnit.OrbitType = (int)described[1];
                KeyShortcutsGroupUnit.UpdateShortcuts();
                return true;
            }
            return false;
        }
    }
}
