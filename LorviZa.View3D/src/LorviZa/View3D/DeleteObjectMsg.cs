/*
 * Deletes entities by id through EntityManager.Instance.Delete, for calls in either direction. The
 * Wpf methods take an untyped payload, check its type, and return whether the delete succeeded,
 * with false for null or any other type. The Unity methods send the id or ids through
 * ShareMemoryManager.Instance.CallRemoteMethod and delete whatever the reply callback hands back,
 * once its type checks out.
 */
using System.Linq;
using LorviZa.Model;
using LorviZa.ShareMemoryLib;
using System.Runtime.CompilerServices;

namespace LorviZa.View3D
{
    public class DeleteObjectMsg
    {

        /// <summary>
        /// Attempts every id even after a failure and returns true only if all deletes succeed.
        /// </summary>
        public object DeleteObjectsWpf(object objIds)
        {
            if (objIds != null && objIds is string[])
            {
                var ids = (string[])objIds;
                var result = true;
                // Delete sits on the left of && so that it still runs after an earlier false;
                // swapping the operands would skip the remaining deletes.
                ids.ToList().ForEach(id => { result = EntityManager.Instance.Delete(id)&& result; });
                return result;
            }
            return false;
        }

        public object DeleteObjectWpf(object objId)
        {
            if (objId != null && objId is string)
            {
                var id = (string)objId;
                return EntityManager.Instance.Delete(id);
            }
            return false;
        }

        /// <summary>
        /// Deletes the ids returned by the remote call; individual delete results are discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteObjectsUnity(string[] objIds)
        {
            object objIdsObj = objIds;
            ShareMemoryManager.Instance.CallRemoteMethod(objIdsObj, (ids) =>
            {
                if (ids != null && ids is string[])
                {
                    var objIds = (string[])ids;
                    objIds.ToList().ForEach(id=>
                    {
                        EntityManager.Instance.Delete(id);
                    });
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteObjectUnity(string objId)
        {
            object objIdObj = objId;
            // Only a string reply is deleted. A null or other reply does nothing, and the delete's
            // outcome is not passed back to the caller.
            ShareMemoryManager.Instance.CallRemoteMethod(objIdObj, (id) =>
            {
                if (id != null && id is string)
                {
                    var objId = (string)id;
                    EntityManager.Instance.Delete(objId);
                }
            });
        }
    }
}
