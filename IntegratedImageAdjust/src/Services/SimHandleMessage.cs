/*
 * Carries a handle tool, an event type and one or several object ids, which default to empty.
 */
using LorviZa.Common.CommonEnum;

namespace LorviZa.Services
{
    public class SimHandleMessage
    {
        public EntityHandleTool handleTool;
        public EntityHandleEnevt eventType;
        public string objId = "";
        public string[] objIds = [];
    }
}
