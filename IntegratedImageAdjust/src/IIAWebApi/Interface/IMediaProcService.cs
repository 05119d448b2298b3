/*
 * FMP operations: pushing a content layout to the FMPs, reading an FMP's firmware version and
 * checking whether playlist items can't play as HAP on their target FMPs.
 */
using System.Collections.Generic;
using LorviZa.Model;
using LorviZa.ViewModels.CMS.Playlist;

namespace IIAWebApi.Interface
{
    /// <summary>
    /// FMPサービスのインターフェース
    /// </summary>
    public interface IMediaProcService
    {
        /// <summary>
        /// FMPのレイアウトを更新する
        /// </summary>
        /// <param name="contents"></param>
        public void UpdateFMPLayout(ContentsOutlineObject contents);


        /// <summary>
        /// Needs the FMP address, a user id, two passwords and a port to reach the FMP, and returns
        /// the firmware version as a string.
        /// </summary>
        string GetFirmWareVersion(string fmpIp, string userId,string ntPassword,string pjPassword, uint portNo);

        /// <summary>
        /// HAPファイルエラーメッセージ表示確認
        /// </summary>
        /// <param name="playListItemLists">プレイリストアイテムコレクション</param>
        /// <param name="fmpList">再生先FMPリスト</param>
        /// <returns>Trueの場合、エラーメッセージ表示、Falseの場合、エラーメッセージ非表示</returns>
        public bool CheckCannotPlayHAPError(IList<PlaylistItemModel> playListItemLists, IList<FMPItemModel> fmpList);
    }
}
