/*
 * A BaseContents play list whose totals are computed on each read from PlayItemList. Duration and
 * DurationD sum the item durations, FileSize sums the item sizes and IsLosed reports whether any
 * item is lost. The value stored through IsLosed's setter matters only while the list is empty.
 * The resolution scale defaults to "16:9", and the other members are plain stored values.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Model
{
    /// <summary>
    /// 劇場モード のクラス
    /// </summary>
    [System.Serializable]
    public class PlayListContents : BaseContents
    {
        /// <summary>
        /// １タスク当たりのデュレーション
        /// </summary>
        public long Duration
        {
            get
            {
                // Recomputed on every read; an empty list gives 0, and items of 1000 and 2500 give
                // 3500.
                return _playItemList.Count == 0 ? 0 : _playItemList.Sum(t => t.Duration);
            }
        }

        /// <summary>
        /// １タスク当たりのデュレーション
        /// </summary>
        public double DurationD
        {
            get
            {
                // Same sum as Duration, converted to double.
                return _playItemList.Count == 0 ? 0 : _playItemList.Sum(t => t.Duration);
            }
        }

        /// <summary>
        /// アイテムリストのインスタンス
        /// </summary>
        public List<PlayItemInformation> PlayItemList
        {
            get
            {
                return _playItemList;
            }
        }

        /// <summary>
        /// サイズ
        /// </summary>
        public long FileSize
        {
            get
            {
                return _playItemList.Count == 0 ? 0 : _playItemList.Sum(t => t.FileSize);
            }
        }

        /// <summary>
        /// プレイスト内リストの選択項目
        /// </summary>
        public int SelectedPlayItemListIndex
        {
            get
            {
                // The index is not checked against PlayItemList.Count, so it can be negative or
                // out of range after items are removed.
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        /// <summary>
        /// サムムネール時間
        /// </summary>
        public long ThumbnailTime
        {
            get
            {
                return _thumbnailTime;
            }
            set
            {
                _thumbnailTime = value;
            }
        }

        /// <summary>
        /// ファイルが見つからないフラグ
        /// </summary>
        public bool IsLosed
        {
            get
            {
                // With no items, the flag stored by the setter is returned. With items, that flag
                // is ignored and the result is true if any item is lost; items [false, true] give
                // true.
                return _playItemList.Count == 0 ? isLosed : _playItemList.FirstOrDefault(it => it.IsLosed) != null;
            }
            set
            {
                isLosed = value;
            }
        }

        /// <summary>
        /// 解像度スケール情報
        /// </summary>
        public string ResoutionScale
        {
            get
            {
                return _resoutionScale;
            }
            set
            {
                _resoutionScale = value;
            }
        }
        public string VersionId {get;set;}

        private List<PlayItemInformation> _playItemList = new List<PlayItemInformation>();
        private string _resoutionScale = "16:9";
        private long _duration;
        private long _thumbnailTime;
        private int _index;
        private bool isLosed;
    }
}
