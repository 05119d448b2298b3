/*
 * Holds a schedule's data on top of BaseContents: the FMP list outside playlists, the playlist
 * list, a schedule id, a play-on-FMP flag and the selected schedule. Every member is plain field
 * access with no checks.
 */
using System;
using System.Collections.Generic;
using LorviZa.Model;
using Newtonsoft.Json;

namespace GarvoLio.Data
{
    /// <summary>
    /// Scheduleの情報管理
    /// </summary>
    [Serializable]
    public class GroupContents : BaseContents
    {

        /// <summary>
        /// Playlistに含まれなかったFMP情報のリスト
        /// </summary>
        private List<FmpObject> _fmpList = new List<FmpObject>();

        /// <summary>
        /// プレイリスト情報のリスト
        /// </summary>
        private List<PlayListContents> _playlistContentsList = new List<PlayListContents>();

        /// <summary>
        ///  ScheduleIdを保存しておく格納場所
        /// </summary>
        private string _scheduleId;

        /// <summary>
        /// FMP上で実行(再生ボタン)
        /// </summary>
        private bool isPlayOnFMP;

        /// <summary>
        /// 選択されたスケジュール
        /// </summary>
        private ScheduleContents _groupSelectItem;


        /// <summary>
        /// The property has no setter, so callers change the list in place, and the list created
        /// with the object stays the one returned.
        /// </summary>
        public List<FmpObject> FmpList
        {
            get
            {
                return _fmpList;
            }
        }

        /// <summary>
        /// <para> _scheduleIdを取得する </para>
        /// </summary>
        public string ScheduleId
        {
            get
            {
                return _scheduleId;
            }
            // Stores any string as given, null or empty included; no format check is made.
            set
            {
                _scheduleId = value;
            }
        }

        /// <summary>
        /// <para>isPlayOnFmpを設定を取得する</para>
        /// </summary>
        public bool IsPlayOnFmp
        {
            get
            {
                return isPlayOnFMP;
            }
            // The flag starts false, and setting it has no side effect in this class.
            set
            {
                isPlayOnFMP = value;
            }
        }

        /// <summary>
        /// <para>_playlistContentsListを設定を取得する</para>
        /// </summary>
        public List<PlayListContents> PlaylistContentsList { get => _playlistContentsList; set => _playlistContentsList = value; }

        /// <summary>
        /// <para>__groupSelectItemを設定を取得する</para>
        /// </summary>
        public ScheduleContents GroupSelectItem
        {
            // GroupSelectItem is null until set, so callers must check for null before use.
            get
            {
                return _groupSelectItem;
            }
            set
            {
                _groupSelectItem = value;
            }
        }
    }
}
