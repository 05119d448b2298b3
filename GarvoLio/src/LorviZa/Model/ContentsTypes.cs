namespace LorviZa.Model
{
    /// <summary>
    /// FMPコンテンツのタイプの定義
    /// </summary>
    public enum ContentsTypes
    {
        /// ビデオ
        Video,
        /// 画像
        Image,
        /// プレイリスト
        PlayList,
        /// プレイリスト情報
        PlayListInfo,
        /// タイムテーブル
        TimeTable,
        /// 日時情報
        DayInfo,
        /// スケジュール
        Schedule,
        /// グループ
        Group,
        // Names that callers in the other projects use, where no member above means the same
        Featur,
    }
}
