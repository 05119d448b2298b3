using System;
using System.Collections.Generic;
using System.Dynamic;

namespace LorviZa.Model
{
    /// <summary>
    /// タイムテーブルコンテンツモデル
    /// </summary>
    [Serializable]
    public class TimeTableContents : BaseContents
    {
        /// <summary>
        /// プレイリスト情報リスト
        /// </summary>
        private List<PlayListInformation> _playListInfoList = new List<PlayListInformation>();

        /// <summary>
        /// プレイリスト情報リスト
        /// </summary>
        public List<PlayListInformation> PlayListInfoList
        {
            // Getter only, so callers change the existing list in place and cannot replace it.
            // Newtonsoft.Json fills this existing instance when loading.
            get { return _playListInfoList; }
        }

        /// <summary>
        /// 1日開始時刻
        /// </summary>
        private string _dayStaTime;

        /// <summary>
        /// 1日開始時刻
        /// </summary>
        public string DayStaTime
        {
            // Stored as a raw string and never parsed or validated here. It starts as null.
            get { return _dayStaTime; }
            set { _dayStaTime = value; }
        }
        
        /// <summary>
        /// タグ色R
        /// </summary>
        private byte _tagColorR;

        /// <summary>
        /// タグ色R
        /// </summary>
        public byte TagColorR
        {
            // Each channel is a byte from 0 to 255. All four channels start at 0, including alpha,
            // which makes the tag fully transparent by default.
            get { return _tagColorR; }
            set { _tagColorR = value; }
        }

        /// <summary>
        /// タグ色G
        /// </summary>
        private byte _tagColorG;

        /// <summary>
        /// タグ色G
        /// </summary>
        public byte TagColorG
        {
            get { return _tagColorG; }
            set { _tagColorG = value; }
        }
        /// <summary>
        /// タグ色B
        /// </summary>
        private byte _tagColorB;

        /// <summary>
        /// タグ色B
        /// </summary>
        public byte TagColorB
        {
            get { return _tagColorB; }
            set { _tagColorB = value; }
        }

        /// <summary>
        /// タグ色A
        /// </summary>
        private byte _tagColorA;

        /// <summary>
        /// タグ色A
        /// </summary>
        public byte TagColorA
        {
            // A value of 0 here makes the tag fully transparent.
            get { return _tagColorA; }
            set { _tagColorA = value; }
        }

        /// <summary>
        /// タイムラインスライダー値(プライベート)
        /// </summary>
        public double SliderValue { get; set; }

        /// <summary>
        /// タイムラインスクロールオフセット値(プライベート)
        /// </summary>
        public double ScrollOffset { get; set; }

        /// <summary>
        /// タイムラインスライダー値(パブリック)
        /// </summary>
        public double PublicSliderValue { get; set; }

        /// <summary>
        /// タイムラインスクロールオフセット値(パブリック)
        /// </summary>
        public double PublicScrollOffset { get; set; }
    }
}
