using System;
using System.Collections.Generic;
using System.Dynamic;

namespace LorviZa.Model
{
    /// <summary>
    /// VSS複数オブジェクトコピーモデル
    /// </summary>
    [Serializable]
    public class VSSMultiObjectCopyModel
    {
        /// <summary>
        /// 複数オブジェクト
        /// </summary>
        public List<VSSObjectCopyModel> Objects { get; set; } = new List<VSSObjectCopyModel>();
    }
}
