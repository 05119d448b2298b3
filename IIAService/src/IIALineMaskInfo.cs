/*
 * Holds one line segment used for masking: a start position, an end position and an availability
 * flag, all stored as plain properties with no checks.
 */
namespace LorviZa.Service
{
    public class IIALineMaskInfo
    {
        private bool _isAvailable = false;
        public bool isAvailable {
            get { return _isAvailable; }
            set { _isAvailable = value; }
        }

        private RmiaPosition2D _startPos;
        public RmiaPosition2D StartPos {
            get{ return _startPos; }
            set { _startPos = value; }
        }

        private RmiaPosition2D _endPos;
        public RmiaPosition2D EndPos {
            get { return _endPos; }
            set { _endPos = value; }
        }
    }
}
