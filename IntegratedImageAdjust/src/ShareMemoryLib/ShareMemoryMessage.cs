using System;

namespace LorviZa.ShareMemoryLib
{
    /// <summary>
    /// One call or reply over the shared-memory link to the 3D viewer. It is serialized by both
    /// programs, so its name and fields are the same as on the viewer's side.
    /// </summary>
    [Serializable]
    public class ShareMemoryMessage
    {
        public object Argument;
        public string GUID = "";
        public string MethodName = "";
        public string ClassName = "";

        public ShareMemoryMessage()
        {
            GUID = Guid.NewGuid().ToString();
        }
    }
}
