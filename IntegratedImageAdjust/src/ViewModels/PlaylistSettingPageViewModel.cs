/*
 * Exposes the playlist settings page's two toggles as observable properties and fills them once,
 * at construction, from the shared global settings singleton when its playlist data exists, or
 * else from fixed defaults.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.ViewModels.Common;
using LorviZa.SingletonModel;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// プレイリスト設定ページのViewModel
    /// </summary>
    public partial class PlaylistSettingPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// コード設定欄へ表示しているかどうか
        /// </summary>
        [ObservableProperty]
        bool _codeSettingIsChecked = true;

        /// <summary>
        /// ログ表示 or ログ非表示
        /// </summary>
        [ObservableProperty]
        bool _logOutPutIsChecked;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PlaylistSettingPageViewModel()
        {
            //プレイリスト設定情報が存在する場合は、代入
            if(GlobalSettingModeService.Instance.GlobalSettingModes?.PlayListSettingDatas != null)
            {
                // Values are read once here, and this class never writes later toggle changes back
                // to the global settings.
                this.CodeSettingIsChecked = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
                this.LogOutPutIsChecked = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.LogOutPutIsChecked;
            }
            else
            {
                // This branch also runs when GlobalSettingModes itself is null, because the ?.
                // makes the whole check null. The values match the field initializers.
                this.CodeSettingIsChecked = true;
                this.LogOutPutIsChecked = false;
            }
        }
    }
}
