using System;
using System.Collections.Generic;
using System.Dynamic;

namespace LorviZa.Model
{
    /// <summary>
    /// VSSオブジェクトコピーモデル
    /// </summary>
    [Serializable]
    public class VSSObjectCopyModel
    {
        /// <summary>
        /// オブジェクトタイプ
        /// </summary>
        private ObjectTypes _objectType;
        /// <summary>
        /// オブジェクトタイプ
        /// </summary>
        public ObjectTypes ObjectType
        {
            // Stored separately from Object, and no check is made that the two agree.
            get { return this._objectType; }
            set { this._objectType = value; }
        }

        /// <summary>
        /// オブジェクト内容
        /// </summary>
        private BaseObject _object;
        /// <summary>
        /// オブジェクト内容
        /// </summary>
        public BaseObject Object
        {
            // Holds a reference to the object, not a copy, so later edits to the source are
            // visible through it.
            get { return this._object; }
            set { this._object = value; }
        }

        /// <summary>
        /// オブジェクトID
        /// </summary>
        private string _objectId = "";
        /// <summary>
        /// オブジェクトID
        /// </summary>
        public string ObjectId
        {
            // Defaults to an empty string, not null.
            get { return this._objectId; }
            set { this._objectId = value; }
        }

        /// <summary>
        /// オブジェクト名
        /// </summary>
        private string _objName = string.Empty;
        /// <summary>
        /// オブジェクト名
        /// </summary>
        public string ObjName
        {
            get { return this._objName; }
            set { this._objName = value; }
        }

        /// <summary>
        /// 集合オブジェクト。
        /// 集合オブジェクトコピー時にのみ使用。それ以外のオブジェクトコピー、およびペースト時は未使用。
        /// Contains所属オブジェクトのIDが格納される。
        /// </summary>
        private List<string> _collection = new List<string>();
        /// <summary>
        /// 集合オブジェクトリスト
        /// </summary>
        public List<string> CollectionList
        {
            // Starts as an empty list, but the setter allows null to be assigned.
            get { return this._collection; }
            set { this._collection = value; }
        }
    }
}
