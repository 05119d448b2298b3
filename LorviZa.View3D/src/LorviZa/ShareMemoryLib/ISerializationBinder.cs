/*
 * Resolves every type named in a BinaryFormatter stream against the executing assembly only, so
 * both processes need that same assembly for messages to deserialize.
 */
using System;
using System.Buffers.Text;
using System.Reflection.Emit;
using System.Collections.Concurrent;
using System.Reflection;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
namespace LorviZa.ShareMemoryLib
{
    /// <summary>
    /// 构造者
    /// </summary>
    public class ISerializationBinder : SerializationBinder
    {
        /// <summary>
        /// 绑定已经反序列化的类型
        /// </summary>
        /// <param name="assemblyName">集合名称</param>
        /// <param name="typeName">类型名称</param>
        /// <returns>已经被反序列化的类型</returns>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // assemblyName is ignored; typeName must be a full type name, and a type not found in
            // this assembly yields null.
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
}
