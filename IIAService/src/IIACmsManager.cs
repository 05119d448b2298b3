
namespace LorviZa.Service
{
    /// <summary>
    /// ラッパー内の CmsManager
    /// </summary>
    public class IIACmsManager
    {
        /// <summary>
        /// A bare native handle; default is Zero, and this class does not release it.
        /// </summary>
        public System.IntPtr ICmsManager { get; set; }
    }
}
