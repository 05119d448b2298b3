/*
 * A tree node built on GeneralObject that groups one FmpInformation with its contents, mapping
 * adjustments and output names, plus several runtime status flags. The three collections are
 * exposed get-only, so each instance is created once per object and callers fill or clear it in
 * place. FmpInfo and the scalar members are settable. The constructor sets the inherited TreeType,
 * so every new instance is classified as LayoutAndSystem.
 */
using System.Collections.Generic;

namespace LorviZa.Model
{
    /// <summary>
    /// FMPのクラス
    /// </summary>
    [System.Serializable]
    public class FmpObject : GeneralObject
    {
        /// <summary>
        /// コンテンツ情報リスト
        /// </summary>
        public Dictionary<string, ContentsInformation> ContentsInfoList
        {
            get
            {
                return _contentsInfoList;
            }
        }

        /// <summary>
        /// フォーマットプロジェクター情報
        /// </summary>
        public FmpInformation FmpInfo
        {
            get
            {
                return _fmpInfo;
            }
            set
            {
                _fmpInfo = value;
            }
        }

        /// <summary>
        /// マッピング情報リスト
        /// </summary>
        public List<FmpAdjustInformation> FmpAdjustInfoList
        {
            get
            {
                return _fmpAdjustInfoList;
            }
        }

        /// <summary>
        /// カスタムレイアウトID
        /// </summary>
        public string ContensId
        {
            get
            {
                return _contensId;
            }

            set
            {
                _contensId = value;
            }
        }

        /// <summary>
        /// 出力数
        /// </summary>
        public uint OutputNum
        {
            get
            {
                return _outputNum;
            }
            set
            {
                _outputNum = value;
            }
        }

        /// <summary>
        /// 今のOutputList
        /// </summary>
        public List<string> FmpOutputs
        {
            get
            {
                return _outputList;
            }
        }

        /// <summary>
        /// 選択済みフラグ
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Caでのスケジュール選択済みフラグ
        /// </summary>
        public bool IsScheduleSelected { get; set; }

        /// <summary>
        /// RemoteServerの接続成功かどうかフラグ
        /// </summary>
        public bool IsConnectSuccess { get; set; }

        /// <summary>
        /// DrServerとの接続におうかどうかフラグ
        /// </summary>
        public int IsConnectionDrServer { get; set; }

        /// <summary>
        /// DrServerへ時刻を要求した時刻
        /// </summary>
        public long currentTimeMs { get; set; }

        /// <summary>
        /// Keyed by string: Dictionary.Add throws on a duplicate key, while the indexer overwrites
        /// the existing entry.
        /// </summary>
        private Dictionary<string, ContentsInformation> _contentsInfoList = new Dictionary<string, ContentsInformation>();
        /// <summary>
        /// FmpInfo starts as a fresh FmpInformation, so it is non-null until a setter stores null.
        /// </summary>
        private FmpInformation _fmpInfo = new FmpInformation();
        private List<FmpAdjustInformation> _fmpAdjustInfoList = new List<FmpAdjustInformation>();
        private string _contensId = string.Empty;
        /// <summary>
        /// OutputNum is stored on its own; nothing here keeps it equal to FmpOutputs.Count.
        /// </summary>
        private uint _outputNum;
        /// <summary>
        /// Backs FmpOutputs; a caller holding the returned reference sees every later addition and
        /// removal.
        /// </summary>
        private List<string> _outputList = new List<string>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FmpObject()
        {
            //ツリーのタイプ
            TreeType = TreeTypes.LayoutAndSystem;
        }
    }
}
