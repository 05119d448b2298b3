/*
 * Lazily created, process-wide list of model objects that is looked up by ObjId. Add ignores items
 * the list already contains (List.Contains), but it does not stop two different objects that share
 * an ObjId from both being stored. Get and Set then act only on the first of these. Release
 * empties the list and drops the singleton, so the next Instance read starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LorviZa.View3D
{
    public class ObjectManager
    {
        private static ObjectManager _instance;
        public static ObjectManager Instance
        {
            get => getInstance();
        }
        private List<LorviZa.Model.BaseObject> m_objectList = new List<LorviZa.Model.BaseObject>();

        private static ObjectManager getInstance()
        {
            if (_instance == null)
            {
                _instance = new ObjectManager();
            }
            return _instance;
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="data"></param>
        public void Add(LorviZa.Model.BaseObject data)
        {
            // Duplicates are judged by List.Contains, not by ObjId.
            if (!m_objectList.Contains(data))
            {
                m_objectList.Add(data);
            }
        }

        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="objId"></param>
        /// <returns></returns>
        public LorviZa.Model.BaseObject Get(string objId)
        {
            // Returns the first object whose ObjId equals objId, or null when none matches.
            for (int i = 0; i < m_objectList.Count; i++)
            {
                if (m_objectList[i].ObjId == objId)
                {
                    return m_objectList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 替换数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool Set(LorviZa.Model.BaseObject data)
        {
            // Replaces the first entry that has the same ObjId and returns true; when none exists
            // the data is not added and the result is false.
            for (int i = 0; i < m_objectList.Count; i++)
            {
                if (m_objectList[i].ObjId == data.ObjId)
                {
                    m_objectList[i] = data;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="objId"></param>
        public void Remove(string objId)
        {
            // Only the first object with this ObjId is removed.
            LorviZa.Model.BaseObject data = Get(objId);
            if (data != null)
            {
                RemoveObject(data);
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="data"></param>
        public void Remove(LorviZa.Model.BaseObject data)
        {
            if (m_objectList.Contains(data))
            {
                RemoveObject(data);
            }
        }

        private void RemoveObject(LorviZa.Model.BaseObject data)
        {
            m_objectList.Remove(data);
        }

        public void Release()
        {
            m_objectList.Clear();
            _instance = null;
        }

        public void Init()
        {

        }
    }
}
