/*
 * Binds the editable connection settings of one FMP output (address, port, user, password, image
 * direction) to a property page and writes each edit straight back into that output's FmpInfo as
 * it happens. UpdateShowData must run first: it selects the output, its controller and its index,
 * and then fills the properties, which routes every loaded value back through OnPropertyChanged.
 * Update copies the credentials to the sibling outputs of the same parent, reconnects the
 * controller and broadcasts an UpdateDeviceEndCommand. OpenWeb builds an http URL from the same
 * state, and messenger registrations keep the displayed name current.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using GarvoLio.Enumeration;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Models;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;

namespace LorviZa.ViewModels.Pages.Object.Device.FMP
{
    /// <summary>
    /// FMP出力 FMPプロパティ
    /// </summary>
    public partial class FmpOutput3DSimPropertyViewModel : BasePageViewModel
    {

        /// <summary>
        /// FMP ポート
        /// </summary>
        [ObservableProperty]
        private int _fmpPort;
        /// <summary>
        /// FMP 投影方向
        /// </summary>
        [ObservableProperty]
        private int _cmbSelectedIndex;
        /// <summary>
        /// FMP モデル
        /// </summary>
        [ObservableProperty]
        private string _fmpModel = string.Empty;
        /// <summary>
        /// FMP シリアル番号
        /// </summary>
        [ObservableProperty]
        private string _fmpSerialNum = string.Empty;

        /// <summary>
        /// FMP 名前
        /// </summary>
        [ObservableProperty]
        private string _fmpName = string.Empty;
        /// <summary>
        /// FMP IP
        /// </summary>
        [ObservableProperty]
        private string _fmpIP = string.Empty;
        /// <summary>
        /// FMP ユーザー名
        /// </summary>
        [ObservableProperty]
        private string _fmpUserName = string.Empty;
        /// <summary>
        /// FMP PW
        /// </summary>
        [ObservableProperty]
        private string _fmpPassword = string.Empty;
        /// <summary>
        /// 更新ボタンのvisible
        /// </summary>
        [ObservableProperty]
        private Visibility _isUpdateButtonShow = Visibility.Hidden;
        /// <summary>
        /// Webコンソールに移動ボタンのvisible
        /// </summary>
        [ObservableProperty]
        private Visibility _isWebCtrlButtonShow = Visibility.Hidden;
        /// <summary>
        /// クリアボタン
        /// </summary>
        [ObservableProperty]
        private bool _clearButtonEnable;
        /// <summary>
        /// PW表示文字
        /// </summary>
        [ObservableProperty]
        private string _passWordChar = "●";
        /// <summary>
        /// PW表示
        /// </summary>
        [ObservableProperty]
        private bool _revealButtonEnabled = true;

        /// <summary>
        /// 出力素子ID
        /// </summary>
        private string _outputObjId = string.Empty;

        /// <summary>
        /// Fmpコントローラー
        /// </summary>
        private FmpController? _controller;
        /// <summary>
        /// 出力番号
        /// </summary>
        private int _outputIndex;
        /// <summary>
        /// FMP出力オブジェクト
        /// </summary>
        private FmpOutput? _fmpOutputObject;
        /// <summary>
        /// マスターIP
        /// </summary>
        private string _mainIp = string.Empty;

        /// <summary>
        /// valid char
        /// </summary>
        private char[] validFileNameChars = new[] { '[', ']', '\\' };

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FmpOutput3DSimPropertyViewModel() : base()
        {
        }

        /// <summary>
        /// Each case copies one edited value into the current output's FmpInfo, so the model
        /// changes on every edit and not only when Update runs; when no output is selected, only
        /// the bound property changes.
        /// </summary>
        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.PropertyName)
            {
                case nameof(CmbSelectedIndex):
                    if (_fmpOutputObject is FmpOutput fmpOutput)
                    {
                        // The combo index is cast straight to ImageDirectionTypes, so the combo
                        // items must be in the same order as the enum values.
                        fmpOutput.FmpInfo.ImageDirection = (ImageDirectionTypes)CmbSelectedIndex;
                    }
                    break;
                case nameof(FmpIP):
                    if (_fmpOutputObject is not null)
                        _fmpOutputObject.FmpInfo.IpAddress = FmpIP;
                    break;
                case nameof(FmpPort):
                    if (_fmpOutputObject is not null)
                        _fmpOutputObject.FmpInfo.Port = FmpPort;
                    break;
                case nameof(FmpUserName):
                    if (_fmpOutputObject is not null)
                        _fmpOutputObject.FmpInfo.UserId = FmpUserName;
                    break;
                case nameof(FmpPassword):
                    // Assigning the filtered text raises this handler again only if the text
                    // changed, and a second pass leaves it unchanged, so the recursion stops; for
                    // example "ab c" becomes "abc", and the repeat pass keeps "abc".
                    FmpPassword = deleteUnValidChar(FmpPassword);
                    if (_fmpOutputObject is not null)
                        _fmpOutputObject.FmpInfo.Password = FmpPassword;
                    break;
            }
        }

        /// <summary>
        /// The method to call when this object is activated
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            // Both handlers are keyed by message token, and the payload string is ignored;
            // UpdateDeviceName reloads the name and UnregisterSim removes both registrations.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
            {
                UnregisterSim();
            });
        }

        /// <summary>
        /// デバイス名を更新する
        /// </summary>
        private void UpadataDivicesName()
        {
            // The message reaches every registered page, so a page whose output is not the current
            // object does nothing.
            if (!Utilities.Utilities.IsCurrentObject(_outputObjId))
                return;
            if (_fmpOutputObject is not null)
            {
                // The name is taken here from the output's own ObjName, while UpdateShowData shows
                // the parent FmpObject's ObjName.
                FmpName = _fmpOutputObject.ObjName;
            }
        }

        /// <summary>
        /// Only the UpdateDeviceName registration is removed here; the UnregisterSim registration
        /// stays until that message arrives.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            // メッセージ削除
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
        }

        protected void UnregisterSim()
        {
            // メッセージ削除
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        /// <summary>
        /// ブラウザで FMP にアクセスする
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void OpenWeb(object obj)
        {
            // ブラウザで FMP にアクセスする
            String url = "http://";
            // Credentials are added only when both are non-empty and are URL-encoded so that ':'
            // or '@' inside them cannot split the user part; a user "a:b" is sent as "a%3ab".
            if (!string.IsNullOrEmpty(FmpUserName) && !string.IsNullOrEmpty(FmpPassword))
            {
                url = url + HttpUtility.UrlEncode(FmpUserName) + ":" + HttpUtility.UrlEncode(FmpPassword) + "@";
            }
            if (_controller is not null)
            {
                // The master address is fetched again on each call; with no controller, _mainIp
                // keeps whatever value an earlier call left in it.
                _mainIp = _controller.GetMasterIp(0);
            }
            // A non-empty master address takes precedence over the IP entered on the page.
            if (String.IsNullOrEmpty(_mainIp))
            {
                url += FmpIP;
            }
            else
            {
                url += _mainIp;
            }
            // UseShellExecute hands the URL to the shell, so the system's default browser opens
            // it.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// 更新する
        /// </summary>
        /// <param name="obj"></param>
        [RelayCommand]
        public void Update(object obj)
        {
            // FmpInfo already tracks every edit through OnPropertyChanged; these four assignments
            // write the same values again before they are shared.
            if (_fmpOutputObject is null)
                return;
            _fmpOutputObject.FmpInfo.IpAddress = FmpIP;
            _fmpOutputObject.FmpInfo.Port = FmpPort;
            _fmpOutputObject.FmpInfo.UserId = FmpUserName;
            _fmpOutputObject.FmpInfo.Password = FmpPassword;

            // Only the user and password go to the other outputs of the parent FMP; their address
            // and port are left as they are.
            FmpObject? fmpObject = IIAController.Controller.MasterDataManager.Default.GetObject(_fmpOutputObject.ParentId) as FmpObject;
            if (fmpObject is not null)
            {
                foreach (string outputId in fmpObject.FmpOutputs)
                {
                    FmpOutput? fmpOutput = IIAController.Controller.MasterDataManager.Default.GetObject(outputId) as FmpOutput;
                    if (fmpOutput is not null)
                    {
                        // Outputs are matched by index, not by ID, and the one at this page's
                        // index is skipped because its credentials were set just above.
                        if (GetFmpOutputIndex(outputId) != _outputIndex)
                        {
                            fmpOutput.FmpInfo.UserId = FmpUserName;
                            fmpOutput.FmpInfo.Password = FmpPassword;
                        }
                    }
                }
            }
            // 同じ IP アドレスがあった場合、コントローラーを共通にしているので、再接続する
            if (_controller is not null)
            {
               _controller.Reconnect();
            }

            // Listeners receive the edited output object itself.
            UpdateDeviceEndCommand message = new UpdateDeviceEndCommand();
            message.objectInfo = _fmpOutputObject;
            // send update name message
            WeakReferenceMessenger.Default.Send(message);
        }

        /// <summary>
        /// 選択された出力素子の表示を更新する
        /// </summary>
        /// <param name="message">出力素子ID</param>
        public override void UpdateShowData(string message)
        {
            // The ID, object, controller and index are set before any property, so the writes done
            // by OnPropertyChanged land on the newly selected output and not on the previous one.
            _outputObjId = message;
            _fmpOutputObject = IIAController.Controller.MasterDataManager.Default.GetObject(message) as FmpOutput;
            _controller = GetFmpControllerByOutput(message);
            _outputIndex = GetFmpOutputIndex(message);

            if (_fmpOutputObject != null)
            {

                // The displayed name comes from the parent FmpObject and is left unchanged when no
                // parent is found.
                FmpObject? fmpObject = IIAController.Controller.MasterDataManager.Default.GetObject(_fmpOutputObject.ParentId) as FmpObject;

                FmpModel = _fmpOutputObject.FmpInfo.ModelName;
                FmpSerialNum = _fmpOutputObject.FmpInfo.SerialNo;
                if (fmpObject is not null)
                {
                    FmpName = fmpObject.ObjName;
                }
                // Because FmpIP goes through OnPropertyChanged, an empty address is replaced by
                // this default both on screen and in the stored FmpInfo.
                if (_fmpOutputObject.FmpInfo.IpAddress.Length == 0)
                {
                    FmpIP = @"192.168.0.1";
                }
                else
                {
                    FmpIP = _fmpOutputObject.FmpInfo.IpAddress;
                }
                // A port of 0 is treated as unset; as with the address, the default is written
                // back into FmpInfo.
                if (_fmpOutputObject.FmpInfo.Port == 0)
                {
                    FmpPort = 1024;
                }
                else
                {
                    FmpPort = _fmpOutputObject.FmpInfo.Port;
                }
                FmpUserName = _fmpOutputObject.FmpInfo.UserId;
                // The loaded password passes through the character filter, so any character
                // outside the allowed set is also dropped from the stored password.
                FmpPassword = _fmpOutputObject.FmpInfo.Password;
                // The enum value becomes the combo index, the reverse of the cast done in
                // OnPropertyChanged.
                CmbSelectedIndex = (int)_fmpOutputObject.FmpInfo.ImageDirection;
            }
        }

        /// <summary>
        /// 接続エラー有無判断
        /// </summary>
        /// <returns></returns>
        public bool IsConnectError()
        {
            bool result = false;
            return result;
        }

        /// <summary>
        /// check validity
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private bool isValidChar(char val)
        {
            // The single character must be an ASCII letter, a digit or one of the listed symbols,
            // or one of '[', ']' or '\'; spaces, '-', '=', ':', ';', quotes and non-ASCII
            // characters fail the test.
            string pattern = @"^[a-zA-Z0-9~!@#$%^&*()_+|}{<>.,/?`]+$";
            return Regex.IsMatch(val.ToString(), pattern) || validFileNameChars.Contains(val);
        }

        /// <summary>
        /// delete unvalid characters
        /// </summary>
        /// <param name="oriStr"></param>
        /// <returns></returns>
        private string deleteUnValidChar(string oriStr)
        {
            // Null or empty input yields an empty string; otherwise the allowed characters are
            // kept in order, so "p-ss w" becomes "pssw".
            string returnStr = String.Empty;
            if (!String.IsNullOrEmpty(oriStr))
            {
                for (int i = 0; i < oriStr.Length; ++i)
                {
                    if (isValidChar(oriStr[i]))
                    {
                        returnStr += oriStr[i];
                    }
                }
            }
            return returnStr;
        }
    }
}
