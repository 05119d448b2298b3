/*
 * Groups the settings for one automatic adjustment: an id, parameter, screen and deflection types,
 * PjLayoutInformation and CamLayoutInformation objects, and two group ids. It is plain data. The
 * layout objects are created with the instance, and the enums start at their zero value.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class AutoAdjustParam
    {
        private string _paramId = string.Empty;
        public string ParamId
        {
            get { return _paramId; }
            set { _paramId = value; }
        }

        private ParamTypes _paramType;
        public ParamTypes ParamType
        {
            get { return _paramType; }
            set { _paramType = value; }
        }

        private ScreenTypes _screenType;
        public ScreenTypes ScreenType
        {
            get { return _screenType; }
            set { _screenType = value; }
        }

        /// <summary>
        /// Both layout objects exist from construction, so PjLayoutInfo and CamLayoutInfo are
        /// non-null until a setter assigns null.
        /// </summary>
        private PjLayoutInformation _pjLayoutInfo = new PjLayoutInformation();
        public PjLayoutInformation PjLayoutInfo
        {
            get { return _pjLayoutInfo; }
            set { _pjLayoutInfo = value; }
        }

        private CamLayoutInformation _camLayoutInfo = new CamLayoutInformation();
        public CamLayoutInformation CamLayoutInfo
        {
            get { return _camLayoutInfo; }
            set { _camLayoutInfo = value; }
        }

        /// <summary>
        /// The group ids default to string.Empty rather than null. Callers can compare or
        /// concatenate them without a null check unless one is set to null.
        /// </summary>
        private string _contentsOutlineGroupId = string.Empty;
        public string ContentsOutlineGroupId
        {
            get { return _contentsOutlineGroupId; }
            set { _contentsOutlineGroupId = value; }
        }

        private string _cursorGroupId = string.Empty;
        public string CursorGroupId
        {
            get { return _cursorGroupId; }
            set { _cursorGroupId = value; }
        }

        private DeflectionTypes _deflectionType;
        public DeflectionTypes DeflectionType
        {
            get { return _deflectionType; }
            set { _deflectionType = value; }
        }

    }
}
