/*
 * Lazily created singleton registry that maps an integer type id to a delegate that builds the
 * matching BaseEntity. Create looks the delegate up by the int value of data.ObjType, so each
 * object type must be registered before objects of that type arrive; an unknown type logs an error
 * and yields null. Release empties the table and drops the instance, so the next Instance access
 * starts with no registrations.
 */
using LorviZa.Model;
using System.Collections.Generic;
using UnityEngine;

namespace LorviZa.View3D
{
    public class EntityFactory
    {
        public delegate BaseEntity CommandDataCreationFunction(BaseObject data);

        private static EntityFactory _instance;
        public static EntityFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EntityFactory();
                }
                return _instance;
            }
        }

        private Dictionary<int, CommandDataCreationFunction> m_creationFunctions = new Dictionary<int, CommandDataCreationFunction>();

        /// <summary>
        /// The first registration wins: a later one for the same id is ignored and returns false. A
        /// null delegate can be stored, and Create then treats that id as unregistered.
        /// </summary>
        public bool Register(int id, CommandDataCreationFunction cdcFunction)
        {
            if (m_creationFunctions != null && !m_creationFunctions.ContainsKey(id))
            {
                m_creationFunctions.Add(id, cdcFunction);

                return true;
            }

            return false;
        }

        public BaseEntity Create(BaseObject data)
        {
            if (data != null && m_creationFunctions != null && m_creationFunctions.TryGetValue((int)data.ObjType, out var creationFunction))
            {
                if (creationFunction != null)
                {
                    return creationFunction(data);
                }
            }

            Debug.LogError("do not find register function! id :" + (data != null ? ((int)data.ObjType).ToString() : "null"));
            return null;
        }

        /// <summary>
        /// True when anything, even a null delegate, is registered for id.
        /// </summary>
        public bool TryGetType(int id)
        {
            if (m_creationFunctions != null && m_creationFunctions.ContainsKey(id))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike Create, data must be non-null here; the cast throws InvalidCastException when the
        /// registered delegate builds an entity that is not a T.
        /// </summary>
        public T Create<T>(BaseObject data) where T : BaseEntity
        {
            if (m_creationFunctions != null && m_creationFunctions.TryGetValue((int)data.ObjType, out var creationFunction))
            {
                if (creationFunction != null)
                {
                    return (T)creationFunction(data);
                }
            }

            Debug.LogError($"{typeof(T)}do not find register function!id :" + (int)data.ObjType);
            return default;
        }

        public void Release()
        {
            m_creationFunctions?.Clear();
            _instance = null;
        }
    }
}
