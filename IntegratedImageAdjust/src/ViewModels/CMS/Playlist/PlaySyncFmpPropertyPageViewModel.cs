/*
 * Keeps the editable name, IP address, user and password of one FMP for the synchronized-playback
 * and schedule property page, next to Back* copies of the values the page opened with. Save checks
 * the inputs, writes them into FmpObj and decides whether the current connection still counts.
 * CancelOperation copies the Back* values back into the bound properties. Both methods read the
 * Back* values, so those have to hold the opening values first.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LorviZa.Model;
using System.Net;

namespace LorviZa.ViewModels.CMS.Playlist
{
    /// <summary>
    /// 同期再生・スケジュールの FMP プロパティページの ViewModel
    /// Back* は開いたときの値で、キャンセル時に戻す
    /// </summary>
    public partial class PlaySyncFmpPropertyPageViewModel : ObservableObject
    {
        [ObservableProperty]
        private string _titleName;

        [ObservableProperty]
        private string _fmpName;

        [ObservableProperty]
        private string _ipAddress;

        [ObservableProperty]
        private string _userName;

        [ObservableProperty]
        private string _passwords;

        public string BackFmpName { get; set; }
        public string BackIpAddress { get; set; }
        public string BackUserName { get; set; }
        public string BackPasswords { get; set; }

        /// <summary>
        /// 編集対象の FMP
        /// </summary>
        public FmpObject FmpObj { get; set; }

        [ObservableProperty]
        private bool _isScheduleShow;

        [ObservableProperty]
        private bool _isShowProperty;

        [ObservableProperty]
        private bool _revealButtonEnabled;

        [ObservableProperty]
        private bool _enabledSave = true;

        [ObservableProperty]
        private bool _enabledAcquiring = true;

        /// <summary>
        /// 接続できているか（接続先を変更したら再接続が要るので false）
        /// </summary>
        public bool IsConnectSuccess { get; set; }

        /// <summary>
        /// 入力値を FMP に反映する
        /// </summary>
        /// <returns>入力値が不正でページを閉じない場合 true</returns>
        public bool Save()
        {
            // Returning true keeps the page open and leaves FmpObj untouched. That happens for a
            // null FmpObj, a blank or whitespace-only name, or an address IPAddress.TryParse
            // rejects, such as "abc". IPv6 text also passes this check.
            if (FmpObj == null || string.IsNullOrWhiteSpace(FmpName) || !IPAddress.TryParse(IpAddress, out _))
            {
                return true;
            }
            // The comparison is against the values the page opened with, not against FmpObj. A
            // name change alone does not count as a new connection target.
            bool changed = IpAddress != BackIpAddress || UserName != BackUserName || Passwords != BackPasswords;
            FmpObj.ObjName = FmpName;
            FmpObj.FmpInfo.IpAddress = IpAddress;
            FmpObj.FmpInfo.UserId = UserName;
            FmpObj.FmpInfo.Password = Passwords;
            // Changing only the name keeps a working connection marked as connected. Changing the
            // password sets the flag to false, so a reconnect is needed.
            IsConnectSuccess = !changed && FmpObj.IsConnectSuccess;
            return false;
        }

        /// <summary>
        /// 入力値を開いたときの値に戻す
        /// </summary>
        public void CancelOperation()
        {
            // Going through the generated properties raises PropertyChanged, so the bound fields
            // show the opening values again.
            FmpName = BackFmpName;
            IpAddress = BackIpAddress;
            UserName = BackUserName;
            Passwords = BackPasswords;
        }
    }
}
