using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;
using LorviZa.Utilities;

namespace LorviZa.ShareMemoryLib
{
    /// <summary>
    /// The program's side of the link to the 3D viewer. CallRemoteMethod sends a call of a
    /// message class's method to the viewer and runs the callback with the viewer's reply; the
    /// viewer's calls reach the objects registered with AddShareMemoryCallProxyObject, by class
    /// and method name, and their results are sent back. Replies and calls are handled on the UI
    /// thread.
    /// </summary>
    public class ShareMemoryManager
    {
        private static readonly Lazy<ShareMemoryManager> instance = new Lazy<ShareMemoryManager>(() => new ShareMemoryManager());

        public static ShareMemoryManager Instance => instance.Value;

        /// <summary>Size of each direction's mapping and of one message slot; the viewer uses the same.</summary>
        private const uint MemoryLength = 50000000;
        private const int DataUnitLength = 1000000;

        private readonly Dictionary<string, (object Caller, MethodInfo[] Methods)> callerProxies = new Dictionary<string, (object, MethodInfo[])>();
        private readonly Dictionary<string, Action<object>> resultProxies = new Dictionary<string, Action<object>>();
        private readonly object proxyLock = new object();
        private ShareMemoryCore shareMemoryCore;
        private DispatcherTimer readTimer;
        private string linkMsg = string.Empty;
        private bool isInit;

        private ShareMemoryManager()
        {
        }

        /// <summary>Opens the link and starts handling the viewer's messages.</summary>
        public void Init()
        {
            isInit = false;
            shareMemoryCore = new ShareMemoryCore(MemoryLength, DataUnitLength);
            linkMsg = shareMemoryCore.SendSharingMemoryLinkMessage();
            if (shareMemoryCore.Initialize() != 0)
            {
                LogUtils.Error("ShareMemoryManager.Init: the shared memory could not be created");
                return;
            }
            shareMemoryCore.ReadTask();
            Dispatcher dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            readTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(5), DispatcherPriority.Background, (s, e) => ReadTick(), dispatcher);
            readTimer.Start();
            isInit = true;
        }

        /// <summary>The link message the viewer is started with.</summary>
        public string GetLinkMsg()
        {
            return linkMsg;
        }

        public void Release()
        {
            isInit = false;
            readTimer?.Stop();
            shareMemoryCore?.Release();
            shareMemoryCore = null;
        }

        private void ReadTick()
        {
            while (isInit && shareMemoryCore.MessageQueue.TryDequeue(out ShareMemoryMessage message))
            {
                Action<object> callback = null;
                bool isReply;
                (object Caller, MethodInfo[] Methods) proxy = default;
                bool isCall;
                lock (proxyLock)
                {
                    isReply = resultProxies.TryGetValue(message.GUID, out callback);
                    if (isReply)
                    {
                        resultProxies.Remove(message.GUID);
                    }
                    isCall = !isReply && callerProxies.TryGetValue(message.ClassName, out proxy);
                }
                try
                {
                    if (isReply)
                    {
                        callback?.Invoke(message.Argument);
                    }
                    else if (isCall)
                    {
                        CallerProxyInvoke(proxy.Caller, proxy.Methods, message);
                    }
                }
                catch (Exception ex)
                {
                    LogUtils.Error($"ShareMemoryManager: {message.ClassName}.{message.MethodName} failed", ex);
                }
            }
        }

        /// <summary>Runs the registered object's method of the message's name and sends the result back.</summary>
        private void CallerProxyInvoke(object caller, MethodInfo[] methods, ShareMemoryMessage message)
        {
            MethodInfo method = methods.FirstOrDefault(m => m.Name.Equals(message.MethodName));
            if (method == null)
            {
                return;
            }
            object result = method.Invoke(caller, new object[] { message.Argument });
            shareMemoryCore.Write(new ShareMemoryMessage { Argument = result, GUID = message.GUID });
        }

        /// <summary>
        /// Calls the method of the viewer's class; the callback gets the viewer's reply. Nothing
        /// is sent while the link is not open.
        /// </summary>
        public void CallRemoteMethod(string className, string methodName, object message, Action<object> callback)
        {
            if (!isInit)
            {
                return;
            }
            var messageBody = new ShareMemoryMessage { Argument = message, ClassName = className, MethodName = methodName };
            lock (proxyLock)
            {
                resultProxies[messageBody.GUID] = callback;
            }
            if (!shareMemoryCore.Write(messageBody))
            {
                lock (proxyLock)
                {
                    resultProxies.Remove(messageBody.GUID);
                }
                LogUtils.Error($"ShareMemoryManager: {className}.{methodName} could not be sent");
            }
        }

        /// <summary>
        /// Calls the viewer's method of the same class and name as the calling method (as the
        /// viewer's own ShareMemoryManager does).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CallRemoteMethod(object message, Action<object> callback)
        {
            MethodBase caller = new StackTrace(false).GetFrame(1)?.GetMethod();
            CallRemoteMethod(caller?.DeclaringType?.Name, caller?.Name, message, callback);
        }

        /// <summary>Registers an object whose public methods the viewer may call, by its class name.</summary>
        public void AddShareMemoryCallProxyObject(object instance)
        {
            Type type = instance.GetType();
            lock (proxyLock)
            {
                callerProxies[type.Name] = (instance, type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly));
            }
        }
    }
}
