/*
 * Unpacks object-array payloads from the companion app, finds the named entities through
 * EntityManager.Instance, and hands the work to ContentsOutlineSimEntity methods such as layout,
 * outline refresh, colour and mesh switch. Results go back as bool, null or arrays of ids, config
 * infos and handles that are index-aligned with each other. A payload that is not an object[] of
 * the expected length gives false or null, but an element of the wrong type throws at its
 * unchecked cast. The creating handlers add entities to EntityManager before they look up the
 * content area, so those entities remain even when the handler returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarvoLio.Data;
using LorviZa.Model;
using LorviZa.ShareMemoryLib;
using System.Runtime.CompilerServices;

namespace LorviZa.View3D
{
    /// <summary>
    /// Holds no fields; each handler reads EntityManager.Instance when it is called, so its result
    /// depends on entities that earlier calls created or deleted.
    /// </summary>
    public class ContentAreaMsg
    {
        /// <summary>
        /// Sends the creation result back to the companion app; the reply callback ignores whatever
        /// comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateContentAreaUnity( bool result, object resultValue)
        {
            // The remote side receives the pair in this order: the success flag first, then the
            // value.
            var datas = new object[]
            {
                result,
                resultValue
            };
            ShareMemoryManager.Instance.CallRemoteMethod(datas, (value) => { });
        }

        /// <summary>
        /// Expects ids, projector layouts and camera layouts, all index-aligned. Returns false on a
        /// wrong shape or count, and also when any one entity is missing or fails.
        /// </summary>
        public object UpdateLayoutWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return false;
            var objs = ((object[])daties);
            if (objs.Length != 3) return false;
            // These casts are not guarded, so an element of another array type throws
            // InvalidCastException instead of returning false.
            var ids = (string[])objs[0];
            var pjLayoutInfos = (PjLayoutInformation[])objs[1];
            var camLayoutInfos = (CamLayoutInformation[])objs[2];

            var result = true;

            // The array form of Get is used slot by slot with ids, so entities[i] belongs to
            // ids[i], pjLayoutInfos[i] and camLayoutInfos[i].
            var entities = EntityManager.Instance.Get(ids);
            // Only the projector array length is checked against the entities; the camera layout
            // array is indexed with the same index.
            if (entities == null || entities.Length != pjLayoutInfos.Length) return false;
            // Example: with three ids where the second names a non-outline entity, entity 0
            // refreshes, slot 1 sets result to false, and entity 2 is still refreshed, so the
            // method returns false.
            for (int i = 0; i < entities.Length; i++)
            {
                if (entities[i] != null && entities[i] is ContentsOutlineSimEntity)
                {
                    // The refresh call comes first in the expression so every entity is still
                    // refreshed after an earlier failure.
                    result = ((ContentsOutlineSimEntity)entities[i]).RefreshLayoutInfo(pjLayoutInfos[i], camLayoutInfos[i]) && result;
                }
                else
                {
                    // A null slot or an entity of another type marks the whole call as failed but
                    // does not stop the loop.
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Expects four parallel arrays of the same length: ids, line indexes, create indices and
        /// outline point sets.
        /// </summary>
        public object UpdateCursorLayoutWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return false;
            var objs = ((object[])daties);
            if (objs.Length != 4) return false;
            var ids = (string[])objs[0];
            var lineIndexes = (int[])objs[1];
            var CreateIndices = (int[])objs[2];
            var contentsOutlinePoints = (ContentsOutlinePoint[][])objs[3];

            var result = true;

            var entities = EntityManager.Instance.Get(ids);
            // All four lengths are compared with the entity count, so every index used in the loop
            // is in range for every array.
            if (entities == null || entities.Length != contentsOutlinePoints.Length || entities.Length != lineIndexes.Length || entities.Length != CreateIndices.Length) return false;
            for (int i = 0; i < entities.Length; i++)
            {
                if (entities[i] != null && entities[i] is ContentsOutlineSimEntity)
                {
                    // As in the layout update, the refresh call is on the left of && so it always
                    // runs.
                    result = ((ContentsOutlineSimEntity)entities[i]).RefreshContentOutlinePoint(lineIndexes[i], CreateIndices[i], contentsOutlinePoints[i]) && result;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Each entity receives its own array of point indexes and a matching array of centres.
        /// </summary>
        public object UpdateCursorCenterWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return false;
            var objs = ((object[])daties);
            if (objs.Length != 3) return false;
            var ids = (string[])objs[0];
            // These are jagged arrays: pointIndexes[i] and centers[i] both go to entity i, and
            // their inner lengths are not compared here.
            var pointIndexes = (int[][])objs[1];
            var centers = (IIAVector3[][])objs[2];

            var result = true;

            var entities = EntityManager.Instance.Get(ids);
            // Both outer arrays must have one entry per returned entity, or the call fails before
            // any entity is touched.
            if (entities == null || entities.Length != pointIndexes.Length || entities.Length != centers.Length) return false;
            for (int i = 0; i < entities.Length; i++)
            {
                if (entities[i] != null && entities[i] is ContentsOutlineSimEntity)
                {

                    // Each entity gets its own pair of arrays, and the && order keeps later
                    // entities refreshing after a failure.
                    result = ((ContentsOutlineSimEntity)entities[i]).RefreshContentOutLinePointIndexCenter(pointIndexes[i], centers[i]) && result;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Creates the given projectors and then lays them out inside the content area. Returns
        /// parallel arrays of ids, config infos and sender handles, or null when the input is
        /// malformed or the area is unknown.
        /// </summary>
        public object LayoutProjectorsWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return null;
            var objs = ((object[])daties);
            if (objs.Length != 2) return null;
            var contentId = (string)objs[0];
            // The projector objects are created one by one in input order, before the content area
            // is looked up.
            var pjObjs = (ProjectorObject[])objs[1];
            var prjectors = new List<BaseEntity>();
            // Projectors are created before the content area lookup, so they already exist when
            // null is returned for an unknown area.
            pjObjs.ToList().ForEach(obj =>
            {
                var projector=EntityManager.Instance.Create(obj);
                // A failed create is dropped. Example: with three inputs where the second fails,
                // two projectors are laid out and each returned array has two entries, so output
                // index 1 is input index 2.
                if (projector != null)
                {
                    prjectors.Add(projector);
                }
            });
            var entity = EntityManager.Instance.Get(contentId);
            if (entity != null)
            {
                ((ContentsOutlineSimEntity)entity).LayoutProjectors(prjectors);
                // The three Select calls walk the same list in the same order, so objIds[k],
                // conigInfos[k] and senders[k] describe one projector. Each created entity must be
                // a ProjectorEntity whose data is a ProjectorObject, or the casts throw.
                var objIds = prjectors.Select<BaseEntity, string>((entity) => { return entity.objId; }).ToArray();
                var conigInfos = prjectors.Select<BaseEntity, ConfigInformation>((entity) => { return ((ProjectorObject)entity.data).ConfigInfo; }).ToArray();
                var senders = prjectors.Select<BaseEntity, IntPtr>((entity) => { return ((ProjectorEntity)entity).Sender; }).ToArray();
                return new object[] { objIds, conigInfos, senders };
            }
            return null;
        }

        public object LayoutProjectorByIndexWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return null;
            var objs = ((object[])daties);
            if (objs.Length != 3) return null;
            // parentId is the id of the projector being placed; contentId is the content area that
            // places it.
            var parentId = (string)objs[0];
            var contentId = (string)objs[1];
            // The layout index is unboxed directly, so the third element must be a boxed int.
            var layoutIndex = (int)objs[2];

            // The content area is looked up only after the projector is found, and either lookup
            // missing gives null.
            var projectorEntity = EntityManager.Instance.Get(parentId);
            if (projectorEntity != null)
            {
                var entity = EntityManager.Instance.Get(contentId);
                if (entity != null)
                {
                    ((ContentsOutlineSimEntity)entity).LayoutProjectorByLayoutIndex(projectorEntity, layoutIndex);
                    string id = projectorEntity.objId;
                    // The config is read after the layout call, so any change the layout makes to
                    // it is in the reply.
                    ConfigInformation config = ((ProjectorObject)projectorEntity.data).ConfigInfo;
                    return new object[] { id, config };
                }
            }

            return null;
        }

        public object LayoutCameraByIndexWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return null;
            var objs = ((object[])daties);
            if (objs.Length != 4) return null;
            var parentId = (string)objs[0];
            var contentId = (string)objs[1];
            var layoutInfo = (CamLayoutInformation)objs[2];
            // camOldParentId is the fourth element and is used below as the camera's previous
            // parent.
            var camOldParentId = (string)objs[3];

            // A missing camera or a missing content area returns null, and in that case the
            // camera's ParentId is left unchanged.
            var cameraEntity = EntityManager.Instance.Get(parentId);
            if (cameraEntity != null)
            {
                var entity = EntityManager.Instance.Get(contentId);
                if (entity != null)
                {
                    // The old parent id is written back before layout, so the layout call sees the
                    // camera's previous parent.
                    cameraEntity.data.ParentId = camOldParentId;
                    ((ContentsOutlineSimEntity)entity).LayoutCamerasByLayoutIndex(cameraEntity, layoutInfo);

                    string id = cameraEntity.objId;
                    // The reply is [id, config], and the entity's data must be a CameraObject.
                    ConfigInformation config = ((CameraObject)cameraEntity.data).ConfigInfo;
                    return new object[] { id, config };
                }
            }

            return null;
        }

        /// <summary>
        /// Works the same way as LayoutProjectorsWpf but for cameras, and returns receiver handles
        /// instead of senders.
        /// </summary>
        public object CreateCameraByContentArea(object daties)
        {
            if (daties == null || !(daties is object[])) return null;
            var objs = ((object[])daties);
            if (objs.Length != 2) return null;
            var contentId = (string)objs[0];
            var cameraObjs = (CameraObject[])objs[1];
            var cameras = new List<BaseEntity>();
            // Cameras are created before the area lookup, as with projectors, and failed creates
            // are dropped, which shortens the returned arrays.
            cameraObjs.ToList().ForEach(obj => {
                var camera=EntityManager.Instance.Create(obj);
                if (camera != null)
                {
                    cameras.Add(camera);
                }
            });
            var entity = EntityManager.Instance.Get(contentId);
            if (entity != null)
            {
                ((ContentsOutlineSimEntity)entity).LayoutCameras(cameras);
                var objIds = cameras.Select<BaseEntity, string>((entity) => { return entity.objId; }).ToArray();
                var conigInfos = cameras.Select<BaseEntity, ConfigInformation>((entity) => { return ((CameraObject)entity.data).ConfigInfo; }).ToArray();
                // Each created entity must be a CameraEntity; its Receiver handle sits at the same
                // index as its id and config.
                var recivers = cameras.Select<BaseEntity, IntPtr>((entity) => { return ((CameraEntity)entity).Receiver; }).ToArray();

                return new object[] { objIds, conigInfos, recivers };
            }

            return null;
        }

        public object ContentAreaMeshSwitchWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return false;
            var objs = ((object[])daties);
            if (objs.Length != 2) return false;
            var id = (string)objs[0];
            // The switch value is unboxed directly, so the second element must be a boxed bool.
            var switchValue = (bool)objs[1];
            var entity = EntityManager.Instance.Get(id);
            if (entity != null)
            {
                ((ContentsOutlineSimEntity)entity).SetMeshSwitch(switchValue);
                // True only means that the entity was found; SetMeshSwitch returns no status.
                return true;
            }
            return false;
        }

        public object DeleteCameraByContentArea(object daties)
        {
            if (daties == null || !(daties is object[])) return false;
            var objs = ((object[])daties);
            if (objs.Length != 3) return false;
            var cameraIds = (string[])objs[0];
            var contentId = (string)objs[1];
            // The layout info is stored on the area's ContentsOutlineSimObject data before any
            // camera is deleted.
            var camLayoutInfo = (CamLayoutInformation)objs[2];
            var entity = EntityManager.Instance.Get(contentId);
            if (entity != null)
            {
                ((ContentsOutlineSimObject)entity.data).CamLayoutInfo = camLayoutInfo;
                // Each id is handed to Delete in order, and the method returns true once the area
                // is found, without reading any result from the deletes.
                cameraIds.ToList().ForEach((id) =>
                {
                    EntityManager.Instance.Delete(id);
                });
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns id and config arrays for projectors produced by the layout, true when there are
        /// none, and false for bad input or an unknown area.
        /// </summary>
        public object LayoutProjectorByPjLayoutInfoWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return false;
            var objs = ((object[])daties);
            if (objs.Length != 3) return false;
            string id = (string)objs[0];
            var pjLayoutInfo = (PjLayoutInformation)objs[1];
            // isSetChildBaseLocal is passed through unchanged to the entity's layout method.
            var isSetChildBaseLocal = (bool)objs[2];
            var entity = EntityManager.Instance.Get(id);
            if (entity != null)
            {
                var uiEntities = ((ContentsOutlineSimEntity)entity).LayoutProjectorByPjLayoutInfo(pjLayoutInfo, isSetChildBaseLocal);
                // A null list and an empty list are treated the same, so the caller gets true,
                // meaning the area was found but no projectors came out.
                if (uiEntities != null && uiEntities.Count > 0)
                {
                    var objIds = uiEntities.Select<ProjectorEntity, string>((entity) => { return entity.objId; }).ToArray();
                    var conigInfos = uiEntities.Select<ProjectorEntity, ConfigInformation>((entity) => { return ((ProjectorObject)entity.data).ConfigInfo; }).ToArray();
                    return new object[] { objIds, conigInfos };
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        public object LayoutSubProjectorByPjLayoutInfoWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return false;
            var objs = ((object[])daties);
            if (objs.Length != 4) return false;
            string id = (string)objs[0];
            var info = (PjLayoutInformation)objs[1];
            // The main ids must arrive as a List<string>, not an array, or the cast throws.
            var mainIds = (List<string>)objs[2];
            var isSetChildBaseLocal = (bool)objs[3];
            var entity = EntityManager.Instance.Get(id);
            if (entity != null)
            {

                // mainIds is passed along with the layout info; the result list holds
                // TransformEntity items.
                var uiEntities = ((ContentsOutlineSimEntity)entity).LayoutSubProjectorByPjLayoutInfo(info, mainIds, isSetChildBaseLocal);
                if (uiEntities != null && uiEntities.Count > 0)
                {
                    var objIds = uiEntities.Select<TransformEntity, string>((entity) => { return entity.objId; }).ToArray();
                    // Each entry's data must be a GeneralObject, which lets this method read
                    // configs from whatever TransformEntity types the sub-layout returns.
                    var conigInfos = uiEntities.Select<TransformEntity, ConfigInformation>((entity) => { return ((GeneralObject)entity.data).ConfigInfo; }).ToArray();
                    return new object[] { objIds, conigInfos };

                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first id and the first info are used; any further elements are ignored.
        /// </summary>
        public object UpdateColorWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return false;
            var objs = ((object[])daties);
            if (objs.Length != 2) return false;
            // Only the type of the id array is checked; the infos element is cast without a check
            // below.
            if (!(objs[0] is string[])) return false;
            var id = ((string[])objs[0])[0];
            ContentsOutlineSimObject[] infos = (ContentsOutlineSimObject[])objs[1];
            var entity = EntityManager.Instance.Get(id);
            // A null infos array gives false, the same as an unknown id.
            if (entity != null && infos != null)
            {
                var info = infos[0];
                ((ContentsOutlineSimEntity)entity).UpdateContentAreaColor(info);
                return true;
            }
            return false;
        }

        /// <summary>
        /// As with the colour update, only the first id and the first mode take effect.
        /// </summary>
        public object UpdateOrientationModeWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return false;
            var objs = ((object[])daties);
            if (objs.Length != 2) return false;
            if (!(objs[0] is string[])) return false;
            var id = ((string[])objs[0])[0];
            // modes must be an array of the rendering-mode enum; only modes[0] is passed on.
            var modes = (ContentsOutlineSimObject.Sim_Layout_RenderingModeListMode[])objs[1];
            var entity = EntityManager.Instance.Get(id);
            if (entity != null)
            {
                ((ContentsOutlineSimEntity)entity).UpdateOrientationMode(modes[0]);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns true when the layout produced no cameras, otherwise parallel arrays of ids and
        /// config infos.
        /// </summary>
        public object LayoutCameraByCamLayoutInfoWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return false;
            var objs = ((object[])daties);
            if (objs.Length != 3) return false;
            string id = (string)objs[0];
            var camLayoutInfo = (CamLayoutInformation)objs[1];
            var isSetChildBaseLocal = (bool)objs[2];
            var entity = EntityManager.Instance.Get(id);
            if (entity != null)
            {
                // The returned entries are TransformEntity items whose data must be a CameraObject
                // for the config cast below.
                var uiEntities = ((ContentsOutlineSimEntity)entity).LayoutCameraByCamLayoutInfo(camLayoutInfo, isSetChildBaseLocal);
                // An empty result returns true, so true tells the caller that the area exists, not
                // that cameras were made.
                if (uiEntities == null || uiEntities.Count == 0) return true;
                var objIds = uiEntities.Select<TransformEntity, string>((entity) => { return entity.objId; }).ToArray();
                var conigInfos = uiEntities.Select<TransformEntity, ConfigInformation>((entity) => { return ((CameraObject)entity.data).ConfigInfo; }).ToArray();
                return new object[] { objIds, conigInfos };
            }
            return false;
        }

        /// <summary>
        /// Unlinks every projector from the content area: { content id, null, null }.
        /// </summary>
        public object LayoutProjectorUnLinkAllByContentIdWpf(object daties)
        {
            // `as string` turns a non-string id into null, and the pattern match fails for a
            // missing entity or one of another type, so all of these return false. The second and
            // third elements are never read.
            if (daties is object[] objs && objs.Length == 3 && EntityManager.Instance.Get(objs[0] as string) is ContentsOutlineSimEntity entity)
            {
                entity.UnLinkAllProjectors();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same contract as the camera layout: false for bad input or an unknown area, true when
        /// nothing was produced, otherwise id and config arrays.
        /// </summary>
        public object LayoutSubCameraByCamLayoutInfoWpf(object daties)
        {
            if (daties == null || !(daties is object[])) return false;
            var objs = ((object[])daties);
            if (objs.Length != 3) return false;
            string id = (string)objs[0];
            var camLayoutInfo = (CamLayoutInformation)objs[1];
            var isSetChildBaseLocal = (bool)objs[2];
            var entity = EntityManager.Instance.Get(id);
            if (entity != null)
            {
                // This calls the sub-camera variant of the layout; the result shape and the casts
                // match LayoutCameraByCamLayoutInfoWpf.
                var uiEntities = ((ContentsOutlineSimEntity)entity).LayoutSubCameraByCamLayoutInfo(camLayoutInfo, isSetChildBaseLocal);
                if (uiEntities == null || uiEntities.Count == 0) return true;
                var objIds = uiEntities.Select<TransformEntity, string>((entity) => { return entity.objId; }).ToArray();
                var conigInfos = uiEntities.Select<TransformEntity, ConfigInformation>((entity) => { return ((CameraObject)entity.data).ConfigInfo; }).ToArray();
                return new object[] { objIds, conigInfos };
            }
            return false;
        }
    }
}
