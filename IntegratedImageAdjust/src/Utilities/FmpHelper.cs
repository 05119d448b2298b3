/*
 * Static helpers that drive an FMP device through its FmpController. They find a device record by
 * IP address, connect to a DR server, start or change a playlist, show and close progress ring
 * windows, and test a firmware version for HAP support. Playlist commands are chained through
 * callbacks, and each step is sent only after the previous one answers "OK". Any failure sends a
 * DrCommandCallBackUpdateFmpStatus message carrying the FMP's ObjId and then shows an error
 * dialog. Two static values are shared across calls: a cursor time that is only stored and
 * returned, and a loop flag that SetLoopStatus writes and ChangePlaylist reads.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System.Windows;
using System.Windows.Threading;
using Wpf.Ui.Mvvm.Contracts;
using System;



namespace LorviZa.Utilities;

/// <summary>
/// FmpHelper
/// </summary>
class FmpHelper {
    /// <summary>
    /// Written only by SetCursorTime and read only by GetCursorTime within this class.
    /// </summary>
    private static double cursorTime = 0;
    /// <summary>
    /// Decides in ChangePlaylist whether a position past the end wraps around or is held one frame
    /// before the end.
    /// </summary>
    private static bool loopStatus = false;
    /// <summary>
    /// Lowest firmware version that CheckHasHapCodec treats as supporting HAP; it is read with
    /// double.Parse.
    /// </summary>
    private static string HAP_FIRMWARE_VERSION = "2.0";//HAP enable firmware version
    /// <summary>
    /// Window opened by ShowDialogProcessWnd and closed by CloseDialog. ShowHintWindow uses its own
    /// local window instead.
    /// </summary>
    private static ProgressRingWnd? progressRingWnd;

    /// <summary>
    /// Device List Changed: Find deviceParams[i].gobalAddr == targetIpaddress
    /// </summary>
    /// <param name="ipAddress"></param>
    /// <param name="deviceCount"></param>
    /// <param name="deviceParams"></param>
    /// <returns></returns>
    public static DeviceParam FindTargetFmpByIp(string ipAddress, uint deviceCount, DeviceParam[] deviceParams) {
        // Scans only the first deviceCount entries and returns the first match, so deviceCount
        // must not exceed deviceParams.Length. A miss returns a new DeviceParam with gobalAddr 0
        // rather than null.
        DeviceParam defaultFmpParam = new DeviceParam();
        defaultFmpParam.gobalAddr = 0;
        // The text address is turned into the same uint form as gobalAddr so the two can be
        // compared directly.
        uint targetIpaddress = IpHelper.IPToLong(ipAddress);
        for (int i = 0; i < deviceCount; i++) {
            if (deviceParams[i].gobalAddr == targetIpaddress) {
                return deviceParams[i];
            }
        }
        return defaultFmpParam;
    }

    /// <summary>
    /// ConnectDrServer(true/false)
    /// </summary>
    /// <param name="fmp"></param>
    /// <returns></returns>
    public static int ConnectDrServer(FmpObject fmp) {
        // Returns 1 when connected, 2 when the DR server answers STANDBY, and -1 in every other
        // case; each failure first shows an error dialog. Dialogs go through Dispatcher.Invoke,
        // which runs them on the UI thread and waits for that delegate, so this method can be
        // called from a worker thread.
        FmpController fmpController = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmp.ObjId);
        // A null result means no address in the FMP's network segment was found, so no connection
        // is attempted.
        var fmpIp = IpHelper.GetSameNetworkSegmentIP(fmp.FmpInfo.IpAddress);
        if (fmpIp is null) {
            App.Current.Dispatcher.Invoke(() => {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRConnectTOErrorCode);
            });
            return -1;
        }

        FmpDRInfo info = new FmpDRInfo();
        info.szIpAddress = fmpIp.ToString();
        // The DR connection uses the address found above, a fixed port and fixed login values.
        info.wPortNo = 30000;
        info.szUserName = "sp";
        info.szPassword = "sp";

        ResResult resResult = fmpController.ConnectToDRServer(info, 0);
        if (!resResult.Result) {
            // The specific Error_cd checks must stay ahead of the plain "false" branch, which
            // would otherwise catch them first. A null or empty Result_cd gets the timeout dialog
            // instead of the generic one.
            if (resResult.Result_cd == "false" && resResult.Error_cd == "STANDBY") {            // 接続NGの場合
                App.Current.Dispatcher.Invoke(() => {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.EM_F_DRSTError_TitleCode);
                });
                return 2;
            }
            else if (resResult.Result_cd == "false" && resResult.Error_cd == "APP_ERROR") {          // 処理中の場合
                App.Current.Dispatcher.Invoke(() => {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRConnectErrorCode);
                });
                return -1;
            }
            else if (resResult.Result_cd == "false") {           // 接続できない場合(ファイヤーウォール)
                App.Current.Dispatcher.Invoke(() => {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRConnectErrorCode);
                });
                return -1;
            }
            else if (string.IsNullOrEmpty(resResult.Result_cd)) {      // タイムアウトで発生した場合
                App.Current.Dispatcher.Invoke(() => {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRConnectTOErrorCode);
                });
                return -1;
            }
            else {                                          // その他エラー
                App.Current.Dispatcher.Invoke(() => {
                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRConnectErrorCode);
                });
                return -1;
            }
        }
        return 1;
    }

    /// <summary>
    /// SendInfo
    /// </summary>
    /// <param name="fmp">fmp</param>
    /// <param name="item">item</param>
    /// <param name="isLoop">isLoop</param>
    /// <param name="dwPos">dwPos</param>
    public static void SendInfo(FmpObject fmp, PlaylistItemModel item, bool isLoop, long dwPos) {
        // Positions are compared against Duration × 1,000,000, so dwPos is on a scale a million
        // times finer than Duration. Example: with Duration 10 and dwPos 12,500,000, loop on gives
        // 2,500,000. Loop off gives 10,000,000 minus one frame, which at 30 fps is
        // (long)(10,000,000 − 33,333.3) = 9,966,666.
        FmpController fmpController = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmp.ObjId);
        // The playlist name is ContentsName--(VersionId). A name the device does not know comes
        // back as NOTFOUND.
        var fileName = item.PlaylistContent.ContentsName + "--(" + item.PlaylistContent.VersionId + ")";
        if (item.PlaylistContent.Duration * 1000 * 1000 <= dwPos) {
            if (isLoop) {
                // A zero duration would make the modulo divide by zero, so the position is reset
                // to 0 instead.
                if (item.PlaylistContent.Duration != 0) {
                    dwPos %= item.PlaylistContent.Duration * 1000 * 1000;
                }
                else {
                    dwPos = 0;
                }
            }
            else {
                dwPos = (long)((item.PlaylistContent.Duration * 1000 * 1000) - (1.0 / MediaFileHelper.GetFps() * 1000 * 1000));
            }
        }
        // SelectPlayList
        fmpController.SelectPlayList(fileName, dRResponse => {
            if (dRResponse.ResponseCode.Equals("OK")) {
                // Loop PlayList
                fmpController.LoopPlayList(isLoop, a => {
                    if (a.ResponseCode.Equals("OK")) {
                        // Seek PlayList
                        var delayMs = fmpController.GetDelayCommandTimeMs();
                        fmpController.SeekPlayList(delayMs.Item1, dwPos, b => {
                            // A successful seek needs no further action; only failures are
                            // reported.
                            if (!b.ResponseCode.Equals("OK")) {
                                if (b.ResponseCode.Equals("TIMEOUT")) {
                                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandTOErrorCode);
                                }
                                else {
                                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandErrorCode);
                                }
                            }
                        });
                    }
                    else {
                        if (a.ResponseCode.Equals("TIMEOUT")) {
                            WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandTOErrorCode);
                        }
                        else {
                            WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandErrorCode);
                        }
                    }
                });
            }
            else {
                if (dRResponse.ResponseCode.Equals("TIMEOUT")) {
                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandTOErrorCode);
                }
                else if (dRResponse.ResponseCode.Equals("NOTFOUND")) {
                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_SelectPlaylistErrorCode);
                }
                else {
                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_SelectPlaylistErrorCode);
                }
            }
        });
    }

    /// <summary>
    /// DRサーバとFMP本体間の接続状態を確認
    /// </summary>
    /// <returns></returns>
    public static bool DRServerCommandCheck() {
        // Returns false and shows a dialog when CmsDataManager reports the DR server connection as
        // down, so a caller can stop before sending DR commands.
        if (!CmsDataManager.Default.DRServerConnectStatus) {
            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_FMPtoDRKilledErrorCode);
            return false;
        }
        else {
            return true;
        }
    }

    /// <summary>
    /// 再生リスト変更
    /// </summary>
    /// <param name="fmp">fmp</param>
    /// <param name="item">item</param>
    /// <param name="dwPos">dwPos</param>
    public static void ChangePlaylist(FmpObject fmp, PlaylistItemModel item, long dwPos) {
        // Uses the same position handling and error reporting as SendInfo, with two differences.
        // The wrap-or-clamp choice comes from the stored loop flag. The chain is select, then
        // pause at dwPos, then seek to dwPos, with no loop command.
        FmpController fmpController = (FmpController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController, fmp.ObjId);
        var fileName = item.PlaylistContent.ContentsName + "--(" + item.PlaylistContent.VersionId + ")";
        if (item.PlaylistContent.Duration * 1000 * 1000 <= dwPos) {
            if (GetLoopStatus()) {
                if (item.PlaylistContent.Duration != 0) {
                    dwPos %= item.PlaylistContent.Duration * 1000 * 1000;
                }
                else {
                    dwPos = 0;
                }
            }
            else {
                dwPos = (long)((item.PlaylistContent.Duration * 1000 * 1000) - (1.0 / MediaFileHelper.GetFps() * 1000 * 1000));
            }
        }
        // SelectPlayList
        fmpController.SelectPlayList(fileName, dRResponse => {
            if (dRResponse.ResponseCode.Equals("OK")) {
                // The paused position and the seek target are the same adjusted dwPos.
                fmpController.PausePlayList(dwPos, a => {
                    if (a.ResponseCode.Equals("OK")) {
                        // Seek PlayList
                        var res = fmpController.GetDelayCommandTimeMs();
                        fmpController.SeekPlayList(res.Item1, dwPos, b => {
                            if (!b.ResponseCode.Equals("OK")) {
                                if (b.ResponseCode.Equals("TIMEOUT")) {
                                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandTOErrorCode);
                                }
                                else {
                                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandErrorCode);
                                }
                            }
                        });
                    }
                    else {
                        if (a.ResponseCode.Equals("TIMEOUT")) {
                            WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandTOErrorCode);
                        }
                        else {
                            WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandErrorCode);
                        }
                    }
                });
            }
            else {
                if (dRResponse.ResponseCode.Equals("TIMEOUT")) {
                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_DRCommandTOErrorCode);
                }
                else if (dRResponse.ResponseCode.Equals("NOTFOUND")) {
                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_SelectPlaylistErrorCode);
                }
                else {
                    WeakReferenceMessenger.Default.Send(fmp.ObjId, MessageToken.DrCommandCallBackUpdateFmpStatus);

                    MessageBoxWindow.ShowErrorDialog(null, ErrorCode.F_SelectPlaylistErrorCode);
                }
            }
        });
    }

    /// <summary>
    /// ShowHintWindow for the given seconds
    /// </summary>
    public static void ShowHintWindow(double seonds) {
        // Nothing is shown once Utilities.IsExit is set.
        if (Utilities.IsExit) {
            return;
        }
        ProgressRingWnd wnd = new ProgressRingWnd();
        // The timer is started before ShowDialog because ShowDialog blocks until the window
        // closes. DispatcherTimer ticks still run inside the modal loop, so the tick closes the
        // window and lets ShowDialog return after the given seconds.
        DispatcherTimer timer = new DispatcherTimer();
        timer.Interval = TimeSpan.FromSeconds(seonds);
        timer.Tick += (s, e) =>
        {
            timer.Stop();
            wnd.Close();
        };
        timer.Start();

        if (wnd.Owner == null) {
            // The owner is the navigation window taken from the service container.
            Window? owner = (Window?)App.GetService<INavigationWindow>();
            wnd.Owner = owner;
        }

        wnd.ShowDialog();
    }

    /// <summary>
    /// Show progress ring in fmp editor and set progress ring in start button click
    /// </summary>
    public static void ShowDialogProcessWnd() {
        // Each call replaces the field, so CloseDialog closes only the latest window. ShowDialog
        // blocks this caller until the window closes, so CloseDialog has to be called from
        // elsewhere, such as another thread.
        progressRingWnd = new ProgressRingWnd();
        progressRingWnd.ShowDialog();
    }

    /// <summary>
    /// Close dialog in fmp editor
    /// </summary>
    public static void CloseDialog() {
        // Dispatcher.Invoke moves the close onto the UI thread, so this can be called from a
        // worker thread. If no window has been opened yet, it does nothing.
        App.Current.Dispatcher.Invoke(() => {
            if (progressRingWnd != null) {
                progressRingWnd.Close();
            }
        });
    }

    /// <summary>
    /// SetCursorTime
    /// </summary>
    /// <param name="time"></param>
    public static void SetCursorTime(double time) {
        cursorTime = time;
    }

    /// <summary>
    /// GetCursorTime
    /// </summary>
    /// <returns></returns>
    public static double GetCursorTime() {
        return cursorTime;
    }

    /// <summary>
    /// GetLoopStatus
    /// </summary>
    /// <returns></returns>
    public static bool GetLoopStatus() {
        return loopStatus;
    }

    /// <summary>
    /// 設置ループ状態
    /// </summary>
    /// <param name="loop">loop</param>
    public static void SetLoopStatus(bool loop) {
        loopStatus = loop;
    }

    /// <summary>
    /// CheckHasHapCodec status
    /// </summary>
    /// <param name="modelName">FMP info model name：ET-FMP50</param>
    /// <param name="versionInfo">IfmpAppMgr.GetVersionInfo：(Body  Version:MB 3.21 H4.40  シリアル No :)</param>
    public static bool CheckHasHapCodec(string modelName, string versionInfo) {
        // Only the ET-FMP50 model is checked. Any other model, an empty version string, or fewer
        // than two dot-separated parts returns false. Both parts must parse as integers, or
        // int.Parse throws.
        bool isHapEnable = false;

        if (modelName == "ET-FMP50" && !string.IsNullOrEmpty(versionInfo)) {
            string[] parts = versionInfo.Split(".");
            if (parts != null && parts.Length >= 2) {
                int loVersion = int.Parse(parts[0]);
                int hiVersion = int.Parse(parts[1]);

                // Values over 900 are reduced modulo 900, so 903 becomes 3.
                if (loVersion > 900) {
                    loVersion %= 900;
                }

                // The second part is read as the decimal fraction, so "3.21" gives 3.21. This
                // value is compared against HAP_FIRMWARE_VERSION.
                double curVersion = loVersion + (hiVersion / Math.Pow(10, parts[1].Trim().Length));
                // Example: "2.05" gives 2 + 5/100 = 2.05, which passes. "1.99" gives 1.99, which
                // does not.
                if (curVersion >= double.Parse(HAP_FIRMWARE_VERSION)) {
                    isHapEnable = true;
                }
            }
        }
        return isHapEnable;
    }
}
