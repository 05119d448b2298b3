/*
 * Keeps a process-wide registry of the 3D entities built from model data, with one shared root
 * GameObject that they are parented under. Create asks EntityFactory for an entity, rejects an
 * objId that is already listed, and adds the entity to the list. Entity set-up runs inside the
 * callback given to CreateObj. Callers look entities up by objId, type or clicked GameObject,
 * refresh them from new data, and delete them, which raises DeleteCallBack. Init must run before
 * the root exists, before Tick does anything and before root-move events reach the entities.
 * Release tears everything down and drops the singleton.
 */
using LorviZa.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
namespace LorviZa.View3D
{
    /// <summary>
    /// Lazily created singleton; Release clears the static so the next Instance read builds a
    /// fresh, un-initialised manager.
    /// </summary>
    public class EntityManager
    {

        /// <summary>
        /// Backing field for Instance; null until the first read and again after Release.
        /// </summary>
        private static EntityManager _instance;
        public static EntityManager Instance { get => getInstance(); }

        public EntityManager()
        {
        }

        /// <summary>
        /// Entities in creation order; lookups scan it linearly and return the first match.
        /// </summary>
        private List<BaseEntity> m_entityList = new List<BaseEntity>();
        /// <summary>
        /// Set by Init and cleared by Release; while false, Tick returns at once.
        /// </summary>
        private bool isInit = false;

        //删除回调
        public UnityEvent<BaseEntity> DeleteCallBack = new UnityEvent<BaseEntity>();

        //创建回调
        public UnityEvent<BaseEntity> CreateCallBack = new UnityEvent<BaseEntity>();

        //刷新回调
        public UnityAction<BaseEntity> Refresh;

        /// <summary>
        /// 当前管理实体
        /// </summary>
        public List<BaseEntity> EntityList
        {
            get
            {
                return m_entityList;
            }
        }

        /// <summary>
        /// 根节点开始移动箭头
        /// </summary>

        public UnityEvent EntityRootBeginMove = new UnityEvent();
        /// <summary>
        /// 根节点移动箭头
        /// </summary>
        public UnityEvent<Vector3> EntityRootMoving = new UnityEvent<Vector3>();

        /// <summary>
        /// 根节点停止移动箭头
        /// </summary>
        public UnityEvent<Vector3> EntityRootEndMove = new UnityEvent<Vector3>();

        /// <summary>
        /// Created in Init and destroyed in Release; stays null before Init, so Create's callback
        /// then leaves entities unparented.
        /// </summary>
        private GameObject entityRoot;

        /// <summary>
        /// 实体根节点
        /// </summary>
        public GameObject EntityRoot
        {
            get
            {
                return entityRoot;
            }
        }

        /// <summary>
        /// Builds the manager on first use, with no locking.
        /// </summary>
        private static EntityManager getInstance()
        {
            if (_instance == null)
            {
                _instance = new EntityManager();
            }
            return _instance;
        }

        /// <summary>
        /// 创建实体
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public BaseEntity Create(BaseObject data)
        {
            // Passing an explicit null picks the two-parameter overload, so only this top-level
            // entry point raises CreateCallBack; calls made directly to the other overload, and
            // child creation, do not.
            BaseEntity result = Create(data, null);
            if (result != null)
            {
                // Skipped when Create refused the data (null data, duplicate objId, or no entity
                // from the factory).
                CreateCallBack?.Invoke(result);
            }
            return result;
        }

        /// <summary>
        /// 为父类创建子类实体
        /// </summary>
        /// <param name="parent">父类</param>
        /// <param name="ditas">子类</param>
        /// <returns></returns>
        private BaseEntity[] CreateEntityChildren(BaseEntity parent, BaseObject[] ditas)
        {
            // Returns an array index-aligned with the child data, holding null where Create
            // refused an item; empty or null input yields null rather than an empty array.
            if (ditas == null || ditas.Length == 0)
            {
                return null;
            }
            BaseEntity[] entityList = new BaseEntity[ditas.Length];
            for (int i = 0; i < ditas.Length; i++)
            {
                entityList[i] = Create(ditas[i], parent);
            }
            return entityList;
        }

        /// <summary>
        /// 创建实体
        /// </summary>
        /// <param name="data"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public BaseEntity Create(BaseObject data, BaseEntity parent = null)
        {
            // Null data is logged and ignored rather than thrown.
            if (data == null)
            {
                Debug.LogWarning("BaseObject is Null");
                return null;
            }
            // An objId already in the list is refused, so each non-empty objId maps to at most one
            // entity; hasSameObjId skips the check for an empty objId.
            if (hasSameObjId(data.ObjId))
            {
                Debug.LogWarning(string.Format("objId:{0} is exist in EntityList", data.ObjId));
                return null;
            }
            // The factory picks the concrete entity type for the data; a null result is returned
            // as is and is not listed.
            BaseEntity entity = EntityFactory.Instance.Create(data);
            if (entity != null)
            {
                entity.Parent = parent;

                // The set-up steps run in the callback's order: parent under the root, CreateOver,
                // a refresh that passes null, Init, then hook Refresh.
                entity.CreateObj(delegate (object obj)
                {
                    // SetParent keeps the current world position, so later moves of the root carry
                    // the entity with it.
                    if (entityRoot != null && entity.gameObject != null)
                    {
                        entity.gameObject.transform.SetParent(entityRoot.transform);
                    }
                    entity.CreateOver();
                    entity.RefreshEntity(null);
                    entity.Init();
                    // Refresh is copied onto each entity only when the entity is set up, so
                    // entities created before Refresh was assigned never receive it.
                    if (Refresh != null)
                    {
                        entity.Refresh.AddListener(Refresh);
                    }
                });

                // Add runs right after CreateObj is called, whether or not the callback has
                // already run, so the objId is already reserved against duplicates.
                Add(entity);
            }

            return entity;
        }

        /// <summary>
        /// 添加实例
        /// </summary>
        /// <param name="entity"></param>
        public void Add(BaseEntity entity)
        {
            if (m_entityList != null)
            {
                // Duplicates are checked with List.Contains, so adding the same entity twice keeps
                // a single entry.
                if (!m_entityList.Contains(entity))
                {
                    m_entityList.Add(entity);
                }
            }
        }

        /// <summary>
        /// 获取多个实例
        /// </summary>
        /// <param name="objIds"></param>
        /// <returns></returns>
        public BaseEntity[] Get(string[] objIds)
        {
            // Unknown ids are skipped, so the result can be shorter than the input; a null array
            // gives an empty result.
            var entities = new List<BaseEntity>();
            if (objIds != null)
            {
                for (int i = 0; i < objIds.Length; i++)
                {
                    BaseEntity entity = Get(objIds[i]);
                    if (entity != null)
                    {
                        entities.Add(entity);
                    }
                }
            }
            return entities.ToArray();
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <param name="objId"></param>
        /// <returns></returns>
        public BaseEntity Get(string objId)
        {
            // Null or empty ids never match and return null.
            if (objId != null && objId != string.Empty)
            {
                if (m_entityList != null)
                {
                    for (int i = 0; i < m_entityList.Count; i++)
                    {
                        if (m_entityList[i] != null)
                        {
                            if (m_entityList[i].objId == objId)
                            {
                                return m_entityList[i];
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public BaseEntity[] Get(ObjectTypes objectType)
        {
            // Matches the entity's integer type against the enum's underlying value.
            return m_entityList.Where(entity => entity.type == (int)objectType).ToList().ToArray();
        }

        /// <summary>
        /// 获取实例数量
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public int GetBaseEntityCount(ObjectTypes objectType)
        {
            int count = 0;
            foreach (var entity in m_entityList)
            {
                if (entity.type == (int)objectType)
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// 是否包含所需对象
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public bool IsExistBaseEntity(ObjectTypes objectType)
        {
            foreach (var entity in m_entityList)
            {
                if (entity.type == (int)objectType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 删除实例
        /// </summary>
        /// <param name="objId"></param>
        /// <returns></returns>
        public bool Delete(string objId)
        {
            // A null id passes this test but Get(null) returns null, so the result is still false.
            if (objId != string.Empty)
            {
                BaseEntity entity = Get(objId);
                if (entity != null)
                {
                    DeleteEntity(entity);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 删除实例
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool Delete(BaseEntity entity)
        {
            if (entity != null)
            {
                if (m_entityList != null)
                {
                    // Only entities held in this manager are deleted; any other entity gives false
                    // and is left untouched.
                    if (m_entityList.Contains(entity))
                    {
                        DeleteEntity(entity);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 移除实例
        /// 根据objId
        /// 目前没用，不能使用
        /// </summary>
        /// <param name="objId"></param>
        [Obsolete("Can not be used")]
        public void Remove(string objId)
        {
            if (objId != string.Empty)
            {
                BaseEntity entity = Get(objId);
                if (entity != null)
                {
                    RemoveEntity(entity);
                }
            }
        }

        /// <summary>
        /// 移除实例根据Object
        /// 目前没用，不能使用
        /// </summary>
        /// <param name="entity"></param>
        [Obsolete("Can not be used")]
        public void Remove(BaseEntity entity)
        {
            if (entity != null)
            {
                if (m_entityList != null)
                {
                    if (m_entityList.Contains(entity))
                    {
                        RemoveEntity(entity);
                    }
                }
            }
        }

        /// <summary>
        /// Only drops the list entry; unlike DeleteEntity, it neither destroys the entity nor
        /// raises DeleteCallBack.
        /// </summary>
        private void RemoveEntity(BaseEntity entity)
        {
            if (entity != null)
            {
                if (m_entityList != null)
                {
                    m_entityList.Remove(entity);
                }
            }
        }

        /// <summary>
        /// Order: unlist, destroy, then notify; by the time DeleteCallBack listeners run, Get with
        /// the entity's objId already returns null.
        /// </summary>
        private void DeleteEntity(BaseEntity entity)
        {
            if (entity != null)
            {
                RemoveEntity(entity);
                entity.Destroy();
                DeleteCallBack?.Invoke(entity);
            }
        }

        /// <summary>
        /// 刷新实体
        /// </summary>
        /// <returns></returns>
        public bool RefreshEntity(BaseObject BaseObject)
        {
            if (BaseObject != null)
            {
                // Looks the entity up by the new data's ObjId and hands that data to the entity;
                // returns false when the data is null or no entity has that id.
                BaseEntity entity = Get(BaseObject.ObjId);
                if (entity != null)
                {
                    entity.RefreshEntity(BaseObject);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 筛选实体
        /// </summary>
        /// <param name="objects"></param>
        /// <returns></returns>
        public BaseEntity[] FilterEntities(GameObject[] objects)
        {
            List<BaseEntity> entities = new List<BaseEntity>();

            // Returns null for null or empty input, but an empty array when nothing matches.
            if (objects == null || objects.Length == 0 || m_entityList == null)
            {
                return null;
            }

            // Results follow the input order, with at most one entity per input object; a repeated
            // object yields its entity twice, and objects that are not an entity's own GameObject
            // are dropped, with no parent walk as in FilterEntity.
            for (int index = 0; index < objects.Length; index++)
            {
                for (int i = 0; i < m_entityList.Count; i++)
                {
                    if (m_entityList[i] != null)
                    {
                        if (objects[index] != null)
                        {
                            if (objects[index] == m_entityList[i].gameObject)
                            {
                                entities.Add(m_entityList[i]);
                                break;
                            }
                        }
                    }
                }
            }
            return entities.Where((a) =>
             {
                 return a != null;
             }).ToArray();
        }

        /// <summary>
        /// 筛选实体
        /// </summary>
        /// <param name="_object"></param>
        /// <returns></returns>
        public BaseEntity FilterEntity(GameObject _object)
        {
            BaseEntity entity = null;
            // Resolves a hit object, such as a child mesh under an entity, to its entity by
            // climbing the transform hierarchy one parent per recursive call.
            if (_object == null || m_entityList == null)
            {
                return null;
            }
            for (int i = 0; i < m_entityList.Count; i++)
            {
                if (m_entityList[i] != null)
                {
                    if (_object == m_entityList[i].gameObject)
                    {
                        entity = m_entityList[i];
                        break;
                    }
                }
            }
            //如果当前实体为空并且父对象不为空 则查找父对象物体是否是实体
            if (entity == null && _object.transform.parent != null)
            {
                // Recursion ends at a hierarchy root; if no ancestor is an entity's GameObject,
                // the result is null.
                entity = FilterEntity(_object.transform.parent.gameObject);
            }
            return entity;
        }

        /// <summary>
        /// list中是否包含该实体
        /// </summary>
        /// <param name="objId"></param>
        /// <returns></returns>
        private bool hasSameObjId(string objId)
        {
            // An empty objId always reports false, so empty ids are never blocked as duplicates.
            if (objId != string.Empty)
            {
                if (m_entityList != null)
                {
                    for (int i = 0; i < m_entityList.Count; i++)
                    {
                        if (m_entityList[i] != null)
                        {
                            if (m_entityList[i].objId == objId)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public void Tick()
        {
            // Does nothing until Init has run, and again after Release.
            if (!isInit)
            {
                return;
            }
            if (m_entityList != null)
            {
                for (int i = 0; i < m_entityList.Count; i++)
                {
                    if (m_entityList[i] != null)
                    {
                        // Entities whose own isInit flag is false are skipped.
                        if (m_entityList[i].isInit)
                        {
                            m_entityList[i].Tick();
                        }
                    }
                }
            }
        }

        public void Release()
        {
            // Unhooks the handlers Init added before tearing down the entities and the root.
            EntityRootBeginMove.RemoveListener(OnRootBeginMove);
            EntityRootMoving.RemoveListener(OnRootMoving);
            EntityRootEndMove.RemoveListener(OnRootEndMove);

            if (m_entityList != null)
            {
                for (int i = 0; i < m_entityList.Count; i++)
                {
                    if (m_entityList[i] != null)
                    {
                        // Entities are destroyed directly, so DeleteCallBack is not raised during
                        // Release.
                        m_entityList[i].Destroy();
                    }
                }
                m_entityList.Clear();
            }

            if (entityRoot != null)
            {
                GameObject.Destroy(entityRoot);
            }

            isInit = false;

            // Dropping the singleton means listeners added to this instance's events are not
            // carried over to the next Instance.
            _instance = null;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Call once before creating entities so they are parented under the root and Tick
            // becomes active.
            isInit = true;

            // The root starts at the origin with no rotation, so until it moves, entity local
            // transforms equal world ones.
            entityRoot = new GameObject("EntityRoot");
            entityRoot.transform.position = Vector3.zero;
            entityRoot.transform.rotation = Quaternion.identity;
            // Keeps the root, and every entity parented under it, alive across scene loads until
            // Release destroys it.
            GameObject.DontDestroyOnLoad(entityRoot);

            // The move events are raised from outside; these handlers forward each phase to every
            // listed entity.
            EntityRootBeginMove.AddListener(OnRootBeginMove);
            EntityRootMoving.AddListener(OnRootMoving);
            EntityRootEndMove.AddListener(OnRootEndMove);
        }

        private void OnRootBeginMove()
        {
            if (EntityList != null)
            {
                EntityList.ForEach((entity) =>
               {
                   // Start of a root drag: each entity receives the root transform before it
                   // moves.
                   entity.OnRootBeforeDrag(entityRoot.transform);
               });
            }
        }


        private void OnRootMoving(Vector3 rootPos)
        {
            if (EntityList != null && entityRoot != null)
            {
                // The root is moved first, so entities see the root already at rootPos when
                // OnRootDrag runs.
                entityRoot.transform.position = rootPos;
                EntityList.ForEach((entity) =>
                {
                    entity.OnRootDrag(rootPos);
                });
            }
        }

        private void OnRootEndMove(Vector3 rootPos)
        {
            if (EntityList != null && entityRoot != null)
            {
                // The final position is applied to the root before entities are given the root
                // transform and that position.
                entityRoot.transform.position = rootPos;
                EntityList.ForEach((entity) =>
                {
                    entity.OnRootEndDrag(entityRoot.transform, rootPos);
                });
            }
        }


        /// <summary>
        /// 设置坐标原点偏移
        /// </summary>
        /// <param name="offset"></param>
        public void SetOriginPosition(Vector3 offset)
        {
            // Moving the root shifts every entity parented under it, because their local
            // transforms stay relative to the root; before Init this does nothing.
            if (entityRoot != null)
            {
                entityRoot.transform.position = offset;
            }
        }
    }
}
