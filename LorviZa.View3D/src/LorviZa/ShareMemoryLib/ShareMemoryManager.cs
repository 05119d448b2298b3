/*
 * Routes method calls between two processes on top of ShareMemoryCore. A singleton MonoBehaviour
 * owns the core, links it from the fourth command-line argument when present, and drains the
 * core's MessageQueue each frame. Outgoing calls are ShareMemoryMessage envelopes tagged with the
 * calling class and method names and a GUID, which is stored with a callback in ResultProxyDic
 * until a reply with that GUID arrives. Incoming requests are matched by class name to objects
 * registered with AddShareMemoryCallProxyObject; the same-named method is invoked reflectively and
 * its return value is written back under the request's GUID.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using LorviZa.View3D;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Xml.Linq;
using System.Transactions;
using System.Threading.Tasks;
using TMPro;
using Debug = UnityEngine.Debug;

namespace LorviZa.ShareMemoryLib
{
    /// <summary>
    /// Envelope for every message: a request carries ClassName and MethodName, and a reply carries
    /// only Argument and the request's GUID. Argument must be serializable too, since the whole
    /// envelope goes through BinaryFormatter.
    /// </summary>
    [Serializable]
    public class ShareMemoryMessage
    {
        public object Argument;
        public string GUID = "";
        public string MethodName = "";
        public string ClassName = "";

        public ShareMemoryMessage() {
            // Every new message gets a fresh GUID, which links a reply to its pending ResultProxy;
            // replies overwrite it with the request's GUID.
            GUID = Guid.NewGuid().ToString();
        }

        public string IToString() {
            string str =
            "ClassName:" + ClassName +
            "  MethodName:" + MethodName;

            return str;
        }
    }

    public class ShareMemoryManager : MonoBehaviour
    {
        /// <summary>
        /// Creates the manager on first access, through GetInstance.
        /// </summary>
        public static ShareMemoryManager Instance { get { return GetInstance(); } }

        private string linkMsg = string.Empty;
        private static ShareMemoryManager instance;    //单例外界访问实例接口
        /// <summary>
        /// Static, so registrations and pending replies are shared by all managers. Keys are simple
        /// class names, so two registered classes with the same name cannot coexist.
        /// </summary>
        private static Dictionary<string, CallerProxy> CallerProxyDic = new Dictionary<string, CallerProxy>();   //原方法调用回调代理
        /// <summary>
        /// Pending replies keyed by request GUID; 1000 is only an initial capacity, not a limit.
        /// </summary>
        private static Dictionary<string, ResultProxy> ResultProxyDic = new Dictionary<string, ResultProxy>(1000);    //返回方法调用回调代理
        private ShareMemoryCore shareMemoryCore;
        private bool isInit = false;

        void Awake()
        {
            // Runs inside AddComponent in GetInstance before instance is assigned, so that first
            // component becomes the singleton below. A manager added later while one exists
            // destroys its own GameObject.
            if (IsValidate()) {
                //对象已经存在，就删除新生成的
                Destroy(gameObject);
                return;
            }

            if (null != instance && instance.gameObject != this.gameObject) {
                //对象已经存在，就删除旧的
                Destroy(instance.gameObject);

                //处理单例
                instance = this.GetComponent<ShareMemoryManager>();
            }

            //处理单例
            if (instance == null) {
                instance = this.GetComponent<ShareMemoryManager>();
            }
        }
        public void Update() {
            Tick();
        }

        //当脚本被摧毁的时候，删除实例，如果这里不设置，那就等到应用程序退出的时候再判断。
        public void OnDestroy() {
            // The core is released on every destroyed manager, but the static reference is cleared
            // only when it points at this object.
            Destroy();

            if (null != instance && instance.gameObject == this.gameObject) {
                instance = null;
            }
        }

        public static bool IsValidate() {
            return null != instance;
        }

        private static ShareMemoryManager GetInstance() {

            //这里假设认为如果多次调用GetInstance，会返回同一个实例，那么采取单例模式。
            if (instance == null) {
                // The new GameObject survives scene loads. When the process was started with at
                // least four arguments (args[0] is the program path), args[3] is taken as the
                // initiator's link message and the channel is opened at once; otherwise Init must
                // be called explicitly.
                GameObject obj = new GameObject(typeof(ShareMemoryManager).Name);
                instance = obj.AddComponent<ShareMemoryManager>();

                DontDestroyOnLoad(obj);
                try {
                    //接收IIA终端传入共享内存
                    var args = System.Environment.GetCommandLineArgs();
                    if (args.Length >= 4)
                    {
                        var linkMsg = args[3];
                        instance.SetLinkMsg(linkMsg);

                        // Instance returns the already assigned instance here, so this does not
                        // create a second manager.
                        Instance.Init();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while linking is only logged, and the manager is still returned.
                    Debug.LogError(ex.Message);
                }
            }

            return instance;
        }

        public void Init() {
            isInit = false;
            // Each region is 50,000,000 bytes with 1,000,000-byte payload slots (1,000,004 bytes
            // with the header). That gives 49 slots, so at most 48 messages can be pending per
            // direction, and larger serialized messages are refused.
            shareMemoryCore = new ShareMemoryCore(50000000, 1000000);
            // An empty link message makes this side the initiator: it generates the names, which
            // GetLinkMsg then hands to the peer. A received message instead adopts the peer's
            // names.
            if (linkMsg == string.Empty)
            {
                linkMsg = shareMemoryCore.SendSharingMemoryLinkMessage();
            }
            else
            {
                shareMemoryCore.ReceiveSharingMemoryLinkMessage(linkMsg);
            }
            // isInit is set whatever Initialize returns; on -1 the core's own flag keeps its Read
            // and Write returning false.
            shareMemoryCore.Initialize();

            shareMemoryCore.ReadTask();
            isInit = true;
        }

        private void Destroy() {

            Release();
        }

        private void Release() {
            isInit = false;
            if (null != shareMemoryCore) {
                shareMemoryCore.Release();
                shareMemoryCore = null;
            }

            // Only the current singleton resets the shared static tables, so destroying a rejected
            // duplicate leaves registrations intact.
            if (instance == this) {
                CallerProxyDic.Clear();
                CallerProxyDic = new Dictionary<string, CallerProxy>();
                ResultProxyDic.Clear();
                ResultProxyDic = new Dictionary<string, ResultProxy>(1000);
            }
        }
        //快速读取处理消息
        private void ReadTick() {
            // Handles at most one queued message per call.
            if (!isInit || shareMemoryCore.MessageQueue.Count <= 0)
            {
                return;
            }
            ShareMemoryMessage message = null;
            if (shareMemoryCore.MessageQueue.TryDequeue(out message) && null != message)
            {
                // A GUID found among pending replies marks an answer to an earlier call.
                // Synchronous entries are removed and their callback runs on the Unity thread;
                // async ones are marked complete with the result left for the waiting task. Other
                // messages are dispatched by ClassName, and messages matching neither are dropped.
                if (ResultProxyDic.ContainsKey(message.GUID))
                {
                    ResultProxy resultProxy = ResultProxyDic[message.GUID];
                    if (!resultProxy.IsAsync)
                    {
                        //多次协同结束后，回收GUID
                        ResultProxyDic.Remove(message.GUID);
                        if (null != resultProxy.Callback)
                        {
                            resultProxy.Callback(message.Argument);
                        }
                    }
                    else
                    {
                        resultProxy.IsComplete = true;
                        resultProxy.Argument = message.Argument;
                    }
                    return;
                }
                else if (CallerProxyDic.ContainsKey(message.ClassName))
                {
                    CallerProxyInvoke(CallerProxyDic[message.ClassName], message);
                }
            }
        }
        /// <summary>
        /// 调用已注册对象的同名方法并回传结果
        /// </summary>
        /// <param name="callerProxy"></param>
        /// <param name="message"></param>
        private void CallerProxyInvoke(CallerProxy callerProxy, ShareMemoryMessage message) {
            // Takes the first declared public method whose name matches, whatever its parameters,
            // and passes the argument as its one parameter. The reply reuses the request's GUID so
            // the peer's ReadTick finds its ResultProxy. If no method matches, no reply is sent
            // and the peer's entry stays pending.
            if (null == callerProxy.MethodInfos || callerProxy.MethodInfos.Length == 0) {
                return;
            }
            
            for (int i = 0; i < callerProxy.MethodInfos.Length; i++) {
                if (callerProxy.MethodInfos[i].Name.Equals(message.MethodName)) {

                    //调用方法
                    object result = callerProxy.MethodInfos[i].Invoke(callerProxy.Caller, new object[] { message.Argument });

                    //返回数据给调用者
                    ShareMemoryMessage returnMessage = new ShareMemoryMessage();
                    returnMessage.Argument = result;
                    returnMessage.GUID = message.GUID;
                    WriteMessage(returnMessage);
                    return;
                }
            }
        }



        /// <summary>
        /// 读常规消息
        /// </summary>
        private void Tick() {
            //限制一下读取上限,否则不可控,直读完1s内的200+信息 0.005为200+
            for (int i = (int)(Time.deltaTime / 0.005f); i >= 0; i--) {
                // Makes deltaTime / 0.005 + 1 read attempts per frame, about one per 5 ms of frame
                // time, to keep pace with the core's 5 ms polling. At 60 fps (deltaTime ≈ 0.0167)
                // that is 3 + 1 = 4 attempts.
                ReadTick();
            }
            
        }

        /// <summary>
        /// 发送方传入自定义String数据
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool WriteMessage(object message) {
            // False before Init, or when the core refuses the message because it is too large for
            // a slot or the region is full.
            if (!isInit)
            {
                return false;
            }
            return shareMemoryCore.Write(message);
        }

        public string GetLinkMsg()
        {
            return linkMsg;
        }

        public void SetLinkMsg(string msg)
        {
            linkMsg = msg;
        }
        #region 向共享内存写入大文件
        /// <summary>
        /// Requires Init to have run, since shareMemoryCore is null before that; the same holds for
        /// ReadLargeFile.
        /// </summary>
        public bool WriteLargeFile(byte[] data)
        {
            return shareMemoryCore.WriteLargeFile(data);
        }
        #endregion

        /// <summary>
        /// 读LargeFile返回值
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool ReadLargeFile(ref byte[] data)
        {
            return shareMemoryCore.ReadLargeFile(ref data);
        }

        #region  简易版异步
        private async Task<object> CallRemoteMethodAsync(object message)
        {
            //获取方法类名,原方法名
            StackTrace st = new StackTrace(false);
            // Frame 1 is the method that called this one. Its declaring class name and method name
            // become the remote target, so the peer needs a registered class with that simple name
            // and a method of that name.
            MethodBase mb = st.GetFrame(1).GetMethod();

            ShareMemoryMessage messageBody = new ShareMemoryMessage();
            messageBody.Argument = message;
            messageBody.ClassName = mb.DeclaringType.Name;
            messageBody.MethodName = mb.Name;

            //发送消息
            WriteMessage(messageBody);

            //内存协同,协同接到消息后执行回传机制
            ResultProxy resultProxy = new ResultProxy();
            resultProxy.Callback = null;
            resultProxy.IsAsync = true;
            resultProxy.IsComplete = false;
            ResultProxyDic.Add(messageBody.GUID, resultProxy);
            return await Task.Run(() => {
                // Spins until ReadTick on the main thread marks the entry complete, then removes
                // the entry and returns the reply's Argument. If the entry has vanished, for
                // example because Release replaced the table, the task returns null.
                while (ResultProxyDic.ContainsKey(messageBody.GUID) && !ResultProxyDic[messageBody.GUID].IsComplete)
                {
                    //与回包的线程抢夺优先权,防止没有及时返回(强制堵塞)
                }
                object value = null;
                if (ResultProxyDic.ContainsKey(messageBody.GUID))
                {
                    value = ResultProxyDic[messageBody.GUID].Argument;
                    ResultProxyDic.Remove(messageBody.GUID);
                }
                return value;
            });
        }


        #endregion
        public void CallRemoteMethod(object message, Action<object> callback)
        {
            //调取此方法就是发读取信号
            if (!Boot.Instance.requestMode)
            {
                // Unless Boot.Instance.requestMode is true, nothing is sent and no pending entry
                // is created.
                return;
            }
            //获取方法类名,原方法名
            StackTrace st = new StackTrace(false);
            // As in CallRemoteMethodAsync, the caller's class and method name address the remote
            // method.
            MethodBase mb = st.GetFrame(1).GetMethod();

            ShareMemoryMessage messageBody = new ShareMemoryMessage();
            messageBody.Argument = message;
            messageBody.ClassName = mb.DeclaringType.Name;
            messageBody.MethodName = mb.Name;

            //发送消息
            WriteMessage(messageBody);

            //内存协同,协同接到消息后执行回传机制
            ResultProxy resultProxy = new ResultProxy();
            resultProxy.Callback = callback;
            resultProxy.IsAsync = false;
            resultProxy.IsComplete = false;
            // Registered after sending. The callback runs later from ReadTick on the Unity thread,
            // when the reply with this GUID is dequeued.
            ResultProxyDic.Add(messageBody.GUID, resultProxy);
        }


        public void CallRemoteMethod(ShareMemoryMessage shareMemoryMessage, Action<object> callback)
        {
            //发送消息
            WriteMessage(shareMemoryMessage);

            //内存协同,协同接到消息后执行回传机制
            ResultProxy resultProxy = new ResultProxy();
            resultProxy.Callback = callback;
            resultProxy.IsAsync = false;
            resultProxy.IsComplete = false;
            // The caller supplies ClassName, MethodName and GUID, and no requestMode check is
            // made. Passing the same message object again while its reply is pending throws on
            // Add, because its GUID is already a key.
            ResultProxyDic.Add(shareMemoryMessage.GUID, resultProxy);
        }


        //add proxy
        public void AddShareMemoryCallProxyObject(object instance) {

            CallerProxy callerProxy = new CallerProxy();
            callerProxy.Caller = instance;

            Type type = instance.GetType();
            // Only public instance methods declared on the type itself are exposed; inherited ones
            // cannot be called remotely. A second object with the same class name throws
            // ArgumentException from Dictionary.Add.
            callerProxy.MethodInfos = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);

            CallerProxyDic.Add(type.Name, callerProxy);

        }


    }
    /// <summary>
    /// Registered target: the object and the methods that remote requests may call by name.
    /// </summary>
    class CallerProxy
    {
        public object Caller;
        public MethodInfo[] MethodInfos;
    }

    /// <summary>
    /// Pending reply for one outgoing call. It holds either a Callback run by ReadTick, or, for
    /// async calls, the IsComplete flag and Argument that the waiting task reads.
    /// </summary>
    class ResultProxy
    {
        public Action<object> Callback;

        public bool IsAsync = false;
        public bool IsComplete = false;
        public object Argument;
    }

}
