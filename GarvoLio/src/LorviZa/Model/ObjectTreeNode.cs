/*
 * One serializable tree node: it carries IDs, display strings, a device type, pairing, hide, lock
 * and collect flags and a tree type, and it nests child nodes through ChildDevice, so a whole tree
 * hangs from its root. No property is computed here; LevelIndex and the child list stay consistent
 * only if the code that builds the tree keeps them so.
 */
using GarvoLio.Enumeration;
using System.Collections.Generic;

namespace LorviZa.Model
{
    /// <summary>
    /// ƒcƒٹپ[‚ج1Node•ھ‚جƒfپ[ƒ^
    /// </summary>
    [System.Serializable]
    public class ObjectTreeNode
    {
        /// <summary>
        /// ƒIƒuƒWƒFƒNƒgID
        /// </summary>
        public string ObjectID { get; set; }
        /// <summary>
        /// ƒcƒٹپ[ƒmپ[ƒhID
        /// “¯Oگ؟’è“™پA’P—ژپ›’P‰ً•ْ‚¹’²ٹيپA“¯وأƒIƒuƒWƒFƒNƒg‚ً•،گ”‘è—pژ‍‚ة
        /// ‹CژE‚¦‚é‚½‚ك‚جIDپB
        /// </summary>
        public string TreeNodeId { get; set; }
        /// <summary>
        /// ‚à‚ج
        /// </summary>
        public string IpAddress { get; set; } = "";
        public string DeviceName { get; set; } = "";
        public string DeviceIcon { get; set; } = "";
        public bool IsExpaned { get; set; } = false;
        public ObjectTypes DeviceType { get; set; }
        public int LevelIndex { get; set; }
        /// <summary>
        /// This list has no initializer, so it is null on a new node, and code that walks the tree
        /// must treat null as no children.
        /// </summary>
        public IList<ObjectTreeNode> ChildDevice { get; set; }
        public bool IsSupportPairing { get; set; }
        public bool PairingIsEnabled { get; set; }
        public PairingTypes PairingType { get; set; }
        public bool IsHide { get; set; } // ‰B‚µ
        public bool IsLock { get; set; } // ƒچƒbƒN
        public TreeTypes TreeType { get; set; }
        public bool IsCollect { get; set; } = false; // چXگV

        /// <summary>
        /// Simghian@‹L‰¯ƒtƒ@ƒCƒ‹—p@‚à‚ج
        /// </summary>
        public StructureTypes StructureType { get; set; }
    }
}
