/*
 * Pairs a focus status value with an integer score; both start at their type's default, so the
 * score is 0 until set.
 */
using LorviZa.Model;

namespace LorviZa.Service
{
    public class IIAFocusStatus
    {
        private IIAFocusStatusTypes _status;
        public IIAFocusStatusTypes Status
        {
            get { return _status; }
            set { _status = value; }
        }

        private int _score;
        public int Score
        {
            get { return _score; }
            set { _score = value; }
        }
    }
}
