using System;
using System.Collections.Generic;

namespace LorviZa.CommunicationMsg
{
    /// <summary>
    /// Registry of the message senders to the 3D viewer. Each sender is created once; creating it
    /// registers it with the shared-memory link, so the viewer's calls reach it.
    /// </summary>
    public class CommunicationMsgManager
    {
        public static CommunicationMsgManager Default { get; } = new CommunicationMsgManager();

        private readonly Dictionary<Type, object> _messages = new Dictionary<Type, object>();

        private readonly object _lock = new object();

        private CommunicationMsgManager()
        {
        }

        /// <summary>
        /// Creates the senders that the viewer calls back, before the link is started.
        /// </summary>
        public void Initialize()
        {
            GetMessage<ToolsMsg>();
            GetMessage<CreateObjectMsg>();
            GetMessage<DeleteObjectMsg>();
            GetMessage<UpdateObjectMsg>();
            GetMessage<UpdateProjectorMsg>();
            GetMessage<SelectionObjectMsg>();
            GetMessage<HandleToolMsg>();
            GetMessage<ContentAreaMsg>();
            GetMessage<UnityCommunicationMsg>();
            GetMessage<ViewMsg>();
        }

        /// <summary>
        /// Returns the one sender of type T, creating it on first use.
        /// </summary>
        public T GetMessage<T>() where T : class, new()
        {
            lock (_lock)
            {
                if (!_messages.TryGetValue(typeof(T), out object message))
                {
                    message = new T();
                    _messages[typeof(T)] = message;
                }
                return (T)message;
            }
        }
    }
}
