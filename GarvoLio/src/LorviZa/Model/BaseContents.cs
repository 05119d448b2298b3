/*
 * Holds the common fields of a contents entry: id, name, type and last update time.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class BaseContents
    {
        private string _contentsId = string.Empty;
        public string ContentsId
        {
            get { return _contentsId; }
            set { _contentsId = value; }
        }

        private string _contentsName = string.Empty;
        public string ContentsName
        {
            get { return _contentsName; }
            set { _contentsName = value; }
        }

        private ContentsTypes _contentsType;
        public ContentsTypes ContentsType
        {
            get { return _contentsType; }
            set { _contentsType = value; }
        }

        /// <summary>
        /// default(DateTime) is DateTime.MinValue, so an entry that was never stamped reports that
        /// value rather than the current time.
        /// </summary>
        private DateTime _updateDateTime = default(DateTime);
        public DateTime UpdateDateTime
        {
            get { return _updateDateTime; }
            set { _updateDateTime = value; }
        }
    }
}
