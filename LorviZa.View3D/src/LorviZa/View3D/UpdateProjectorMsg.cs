/*
 * Applies projector settings sent from the WPF side to projector entities in the 3D scene. Each
 * handler takes one object payload that must be an object[]. Its first element is a string[] of
 * entity ids, and the remaining elements carry the new value or values. The handler resolves the
 * ids through EntityManager.Instance.Get, calls one ProjectorEntity setter on each resolved entity
 * that is a ProjectorEntity, and skips the rest. Handlers return a boxed bool: false for a null
 * payload, a wrong element count or a null or empty id list, and true once the lookup yields a
 * non-null result. The class holds no fields, so the handlers can be called in any order.
 */
using UnityEngine;
using LorviZa.View3D;
using LorviZa.Model;
namespace LorviZa.View3D
{
    public class UpdateProjectorMsg 
    { 
        /// <summary>
        /// Expects { string[] ids, int rotation }, and the same rotation goes to every matching
        /// projector.
        /// </summary>
        public object UpdateProjector_LensRotateWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    // The element count must match exactly; a payload with an extra trailing
                    // element returns false rather than ignoring it.
                    if (dt_info.Length == 2)
                    {
                        // This cast throws InvalidCastException if element 0 is non-null but not a
                        // string[]. Only a null or zero-length array becomes a false result.
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        // This unboxes with (int), so the value must be a boxed int exactly. A
                        // boxed long, short or double throws InvalidCastException instead of
                        // returning false.
                        int projectorLensRotation = (int)(dt_info[1]);
                        bool result = true;
                        // Both casts happen before this lookup, so a payload that fails to cast
                        // throws before any projector is touched.
                        var entitys = EntityManager.Instance.Get(ids);
                        // A non-null lookup result takes this branch even when it holds no
                        // entities. For example, ids { "a", "b" } that name two non-projector
                        // entities change nothing but still return true.
                        if (entitys != null && entitys.Length >= 0)
                        {
                            for (int i = 0; i < entitys.Length; i++)
                            {
                                // Entities of other kinds are skipped, and skipping one does not
                                // change the returned value.
                                if (entitys[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)entitys[i]).SetLensRotation(projectorLensRotation);
                                }
                            }
                            // result is never set to anything but true, so this branch always
                            // reports success.
                            return result;
                        }
                    }
                }
            }

            // Reached for a null payload, a payload that is not object[] or one without exactly
            // two elements, and also when the lookup returns null.
            return false;
        }

        /// <summary>
        /// Expects { string[] ids, double illuminance }.
        /// </summary>
        public object UpdateProjector_IlluminanceWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    if (dt_info.Length == 2)
                    {
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        double projectorIlluminance = (double)(dt_info[1]);
                        bool result = true;
                        // The same illuminance value is applied unchanged to every selected
                        // projector, with no range check here.
                        var entitys = EntityManager.Instance.Get(ids);
                        if (entitys != null && entitys.Length >= 0)
                        {
                            for (int i = 0; i < entitys.Length; i++)
                            {
                                if (entitys[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)entitys[i]).SetIlluminance(projectorIlluminance);
                                }
                            }
                            return result;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expects { string[] ids, double zoom }.
        /// </summary>
        public object UpdateProjector_LensZoomWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    if (dt_info.Length == 2)
                    {
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        // This uses the same strict unboxing as illuminance, so a whole-number
                        // zoom must still be sent as a double, for example 2.0 and not 2.
                        double projectorZoom = (double)(dt_info[1]);
                        bool result = true;
                        var entitys = EntityManager.Instance.Get(ids);
                        if (entitys != null && entitys.Length >= 0)
                        {

                            for (int i = 0; i < entitys.Length; i++)
                            {
                                if (entitys[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)entitys[i]).SetZoom(projectorZoom);// 设置相机焦距
                                }
                            }
                            return result;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expects { string[] ids, double verticalShift }. The horizontal handler below takes the same
        /// shape.
        /// </summary>
        public object UpdateProjector_LensShiftVWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    if (dt_info.Length == 2)
                    {
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        double projectorLensShiftV = System.Convert.ToDouble(dt_info[1]);
                        bool result = true;
                        var entitys = EntityManager.Instance.Get(ids);
                        if (entitys != null && entitys.Length >= 0)
                        {
                            // Each projector in the selection gets the same vertical shift. The
                            // horizontal shift is set only by the separate handler below.
                            for (int i = 0; i < entitys.Length; i++)
                            {
                                if (entitys[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)entitys[i]).SetLensShiftV(projectorLensShiftV);
                                }
                            }
                            return result;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expects { string[] ids, double horizontalShift }.
        /// </summary>
        public object UpdateProjector_LensShiftHWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    if (dt_info.Length == 2)
                    {
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        // This is converted the same way as the vertical shift, so integer and
                        // float payloads are accepted here too.
                        double projectorLensShiftH = System.Convert.ToDouble(dt_info[1]);
                        bool result = true;
                        var entitys = EntityManager.Instance.Get(ids);
                        if (entitys != null && entitys.Length >= 0)
                        {
                            for (int i = 0; i < entitys.Length; i++)
                            {
                                if (entitys[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)entitys[i]).SetLensShiftH(projectorLensShiftH);
                                }
                            }
                            return result;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expects { string[] ids, ProjectorLensTypeObject lensType }.
        /// </summary>
        public object UpdateProjector_LensTypeWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    if (dt_info.Length == 2)
                    {
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        // The element is checked with `is` before casting, so a null or
                        // wrong-typed lens type returns false instead of throwing.
                        if (dt_info[1] == null || !(dt_info[1] is ProjectorLensTypeObject))
                        {
                            return false;
                        }

                        ProjectorLensTypeObject projectorLensType = (ProjectorLensTypeObject)(dt_info[1]);
                        bool result = true;
                        var entitys = EntityManager.Instance.Get(ids);
                        if (entitys != null && entitys.Length >= 0)
                        {
                            // SetLensType is called with true as its second argument for every
                            // projector this handler reaches.
                            for (int i = 0; i < entitys.Length; i++)
                            {
                                if (entitys[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)entitys[i]).SetLensType(projectorLensType, true);
                                }
                            }
                            return result;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expects four elements: { string[] ids, ProjectorInformation, ProjectorLensTypeObject,
        /// AdjustInformation }. Any other count returns false.
        /// </summary>
        public object UpdateProjectorInformationWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    if (dt_info.Length == 4)
                    {
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        // All three objects are type-checked before any is cast or applied. One
                        // null or wrong element rejects the whole update, so no projector receives
                        // part of the set.
                        if (dt_info[1] == null || !(dt_info[1] is ProjectorInformation))
                        {
                            return false;
                        }

                        if (dt_info[2] == null || !(dt_info[2] is ProjectorLensTypeObject))
                        {
                            return false;
                        }

                        if (dt_info[3] == null || !(dt_info[3] is AdjustInformation))
                        {
                            return false;
                        }

                        ProjectorInformation projectorinfo = (ProjectorInformation)(dt_info[1]);
                        ProjectorLensTypeObject projectorLensType = (ProjectorLensTypeObject)(dt_info[2]);
                        AdjustInformation projectorAdjustinfo = (AdjustInformation)(dt_info[3]);
                        bool result = true;

                        var entitys = EntityManager.Instance.Get(ids);
                        if (entitys != null && entitys.Length >= 0)
                        {
                            // All three objects go to one SetProjectorInformation call per
                            // projector rather than to separate setters.
                            for (int i = 0; i < entitys.Length; i++)
                            {
                                if (entitys[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)entitys[i]).SetProjectorInformation(projectorinfo, projectorLensType, projectorAdjustinfo);
                                }
                            }
                            return result;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expects { string[] ids, ProjectorAppearanceObject appearance }.
        /// </summary>
        public object UpdateProjector_AppearanceInfoWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    if (dt_info.Length == 2)
                    {
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        // Unlike the lens-type handler, this is a direct cast with no `is` check.
                        // A wrong-typed element throws InvalidCastException instead of returning
                        // false.
                        ProjectorAppearanceObject appearance = (ProjectorAppearanceObject)(dt_info[1]);
                        bool result = true;

                        var entitys = EntityManager.Instance.Get(ids);
                        if (entitys != null && entitys.Length >= 0)
                        {
                            for (int i = 0; i < entitys.Length; i++)
                            {
                                if (entitys[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)entitys[i]).RefreshAppearance(appearance);
                                }
                            }
                            return result;
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Expects { string[] ids, int method }.
        /// </summary>
        public object UpdateProjector_ProjectionMethodWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    if (dt_info.Length == 2)
                    {
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        // No range check happens here. Any int, for example -1, is passed straight
                        // to SetProjectionMethod, and it must be a boxed int to unbox.
                        int method = (int)(dt_info[1]);
                        bool result = true;

                        // The lookup result is named cameras here, but it is filtered and returned
                        // the same way as in the other handlers.
                        var cameras = EntityManager.Instance.Get(ids);
                        if (cameras != null && cameras.Length >= 0)
                        {
                            for (int i = 0; i < cameras.Length; i++)
                            {
                                if (cameras[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)cameras[i]).SetProjectionMethod(method);// 设置相机投影方式
                                }
                            }
                            return result;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expects { string[] ids, int direction }.
        /// </summary>
        public object UpdateProjector_ImageDirectionWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    if (dt_info.Length == 2)
                    {
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        // This uses the same strict int unboxing as the lens rotation, and the
                        // direction is passed on without validation.
                        int direction = (int)(dt_info[1]);
                        bool result = true;

                        var entitys = EntityManager.Instance.Get(ids);
                        if (entitys != null && entitys.Length >= 0)
                        {
                            for (int i = 0; i < entitys.Length; i++)
                            {
                                if (entitys[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)entitys[i]).SetImageDirection(direction);
                                }
                            }
                            return result;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expects { string[] ids, double minimumDistance }.
        /// </summary>
        public object UpdateProjector_DistanceMinWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    if (dt_info.Length == 2)
                    {
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        // The value must be a boxed double. It reaches SetProjectorDistanceMin as
                        // given, so zero or negative numbers are passed on.
                        double min = (double)(dt_info[1]);
                        bool result = true;

                        var entitys = EntityManager.Instance.Get(ids);
                        if (entitys != null && entitys.Length >= 0)
                        {
                            for (int i = 0; i < entitys.Length; i++)
                            {
                                if (entitys[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)entitys[i]).SetProjectorDistanceMin(min);
                                }
                            }
                            return result;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Expects three elements: { string[] ids, int index, bool isGeoSaveIn }. A two-element
        /// payload like the other handlers' returns false here.
        /// </summary>
        public object UpdateProjector_GeoSaveInIndexWpf(object daties)
        {
            if (daties != null)
            {
                if (daties is object[])
                {
                    object[] dt_info = (object[])daties;
                    if (dt_info.Length == 3)
                    {
                        string[] ids = (string[])(dt_info[0]);
                        if (ids == null || ids.Length == 0)
                        {
                            return false;
                        }

                        // Both values are unboxed strictly. The index must be a boxed int and the
                        // flag a boxed bool, or InvalidCastException is thrown before the lookup.
                        int index = (int)(dt_info[1]);
                        bool isGeoSaveIn = (bool)(dt_info[2]);

                        var entitys = EntityManager.Instance.Get(ids);
                        if (entitys != null && entitys.Length >= 0)
                        {
                            for (int i = 0; i < entitys.Length; i++)
                            {
                                if (entitys[i] is ProjectorEntity)
                                {
                                    ((ProjectorEntity)entitys[i]).SetGeoSaveInIndex(index, isGeoSaveIn);
                                }
                            }
                            // This returns true directly instead of through a result variable,
                            // with the same outcome as the other handlers.
                            return true;
                        }
                    }
                }
            }

            // Reached when the payload is null, not object[] or not three elements long, or when
            // the lookup returns null.
            return false;
        }
    } 
}
