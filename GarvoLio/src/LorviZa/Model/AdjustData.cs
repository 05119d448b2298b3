/*
 * Holds one adjustment-data record for serialization: an integer id, a kind, a name, an update
 * time, the parent project id and a file path. Each property reads and writes its own backing
 * field with no checks, so the ints start at 0 and the strings start as empty.
 */
using System;

namespace LorviZa.Model
{
    /// <summary>
    /// The Serializable mark covers the fields of subclasses such as WarpInitalCalibData as well,
    /// and that subclass carries its own mark.
    /// </summary>
    [Serializable]
    public class AdjustData
    {
        /// <summary>
        /// 機器連結ID
        /// </summary>
        private int _adjustDataId = 0;

        /// <summary>
        /// 機器連結ID
        /// </summary>
        public int AdjustDataId
        {
            get { return this._adjustDataId; }
            // Any int is stored as given, including 0 or negative values.
            set { this._adjustDataId = value; }
        }

        /// <summary>
        /// 調整データ種類
        /// </summary>
        private AdjustDataTypes _adjustDataType;

        /// <summary>
        /// 調整データ種類
        /// </summary>
        public AdjustDataTypes AdjustDataType
        {
            get { return this._adjustDataType; }
            set { this._adjustDataType = value; }
        }

        /// <summary>
        /// 調整データ名
        /// </summary>
        private string _name = string.Empty;

        /// <summary>
        /// 調整データ名
        /// </summary>
        public string Name
        {
            get { return this._name; }
            // A caller can set null here, which replaces the empty-string default.
            set { this._name = value; }
        }

        /// <summary>
        /// 更新日時
        /// </summary>
        private string _updateTime = string.Empty;

        /// <summary>
        /// 更新日時
        /// </summary>
        public string UpdateTime
        {
            // The time is kept as a plain string and never parsed, so its format is whatever the
            // writer chose.
            get { return this._updateTime; }
            set { this._updateTime = value; }
        }

        /// <summary>
        /// 親プロジェクトID
        /// </summary>
        private int _parentPjId = 0;

        /// <summary>
        /// 親プロジェクトID
        /// </summary>
        public int ParentPjId
        {
            get { return this._parentPjId; }
            set { this._parentPjId = value; }
        }

        /// <summary>
        /// ファイルパス
        /// </summary>
        private string _filePath = string.Empty;

        /// <summary>
        /// ファイルパス
        /// </summary>
        public string FilePath
        {
            get { return this._filePath; }
            set { this._filePath = value; }
        }
    }
}
