/*
 * Defines the shared identity and display state of an object: a name, string and numeric ids, a
 * parent id, object, module and tree types, and lock, hide and 3D flags. ParentId links objects by
 * id, but nothing here checks that the id exists.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class BaseObject
    {
        private string _objName = string.Empty;
        public string ObjName
        {
            get { return _objName; }
            set { _objName = value; }
        }

        private string _objId = string.Empty;
        public string ObjId
        {
            get { return _objId; }
            set { _objId = value; }
        }

        private string _parentId = string.Empty;
        public string ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }

        private ObjectTypes _objType;
        public ObjectTypes ObjType
        {
            get { return _objType; }
            set { _objType = value; }
        }

        /// <summary>
        /// Objects count as 3D by default, so a caller must clear this flag for flat objects.
        /// </summary>
        private bool _is3DObject = true;
        public bool Is3DObject
        {
            get { return _is3DObject; }
            set { _is3DObject = value; }
        }

        /// <summary>
        /// New objects start in the OnSite module.
        /// </summary>
        private VSSModuleTypes _moduleTypes = VSSModuleTypes.OnSite;
        public VSSModuleTypes ModuleTypes
        {
            get { return _moduleTypes; }
            set { _moduleTypes = value; }
        }

        private bool _lock = false;
        public bool Lock
        {
            get { return _lock; }
            set { _lock = value; }
        }

        private bool _hide = false;
        public bool Hide
        {
            get { return _hide; }
            set { _hide = value; }
        }

        private int _objNumId = 0;
        public int ObjNumId
        {
            get { return _objNumId; }
            set { _objNumId = value; }
        }

        /// <summary>
        /// Virtual so a subclass can supply its own default. CameraObject overrides it with a
        /// separate field that starts true, while this base field starts false.
        /// </summary>
        private bool _isSupportPairing = false;
        public virtual bool IsSupportPairing
        {
            get { return _isSupportPairing; }
            set { _isSupportPairing = value; }
        }

        /// <summary>
        /// With no initializer, TreeType starts at the enum's zero value unless a constructor sets
        /// it, as CameraObject's does.
        /// </summary>
        private TreeTypes treeType;
        public TreeTypes TreeType
        {
            get
            {
                return treeType;
            }
            set
            {
                treeType = value;
            }
        }


    }
}
