/*
 * Sends playlists and schedules to the checked devices, imports CMS data into the in-memory lists,
 * and answers codec and device-model questions about that data. Each send builds its payload in
 * the fixed CmsFolder and WorkFolder paths under the Templates folder. It then passes a work
 * callback, an abort callback and a progress callback to a progress window, deletes both folders,
 * and turns the per-device ResResult slots into dialogs or window-model text. These callbacks
 * share only captured locals: a result array, a finished-send count, an abort flag and a
 * completion flag that the abort callback waits on.
 */
using GarvoLio.Data;
using IIAService;
using IIAService.Service;
using Newtonsoft.Json;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.SingletonModel;
using LorviZa.ViewModels.CMS.Playlist;
using LorviZa.ViewModels.CMS.Schedule;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using PlaylistItemModel = LorviZa.ViewModels.CMS.Playlist.PlaylistItemModel;
using ResResult = LorviZa.Service.ResResult;

namespace LorviZa.Utilities
{
    /// <summary>
    /// Static helpers with no fields. All state for one send lives in locals of that call, captured
    /// by its lambdas, so separate calls share only the two folders on disk.
    /// </summary>
    internal class CmsHelper
    {
        #region 送信

        /// <summary>
        /// プレイリストをFMPに送信します。
        /// </summary>
        /// <param name="fmpItemLists">送信先のデバイスリスト<br/>
        /// Sending destination device list</param>
        /// <param name="playListItemLists">送信するプレイリスト<br/>
        /// playlist to send</param>
        public static void SendPlayListToFmp(List<FMPItemModel> fmpItemLists, List<PlaylistItemModel> playListItemLists)
        {
            //送信結果保存配列
            var resList = new ResResult[fmpItemLists.Count];
            // Counts checked devices whose send has returned, not list positions. It equals a list
            // index only while every earlier device was checked. The abort callback copies it to
            // decide which controllers get the end-send flag.
            var currentIndex = 0;
            // Set by the abort callback and read by the work loop after each send. Once it is
            // true, a failed device keeps its checked state.
            var isAbort = false;
            // Raised by the work callback as its last step. The abort callback's wait loop ends on
            // it, and the progress callback stops recomputing once it is true.
            var isAllTaskComplete = false;
            for (var i = 0; i < resList.Length; i++)
            {
                // Every slot is filled before any send starts. The ref pass into SendPlaylistToFmp
                // and the result loop after the dialog therefore both have an object to use,
                // including the slots of devices that are never sent to.
                resList[i] = new ResResult();
            }
            // The dialog runs the work callback, runs the abort callback when its abort button is
            // pressed, and calls the progress callback with its progress bar. Its nullable bool
            // result gates the whole result check below, while the folder cleanup runs whatever it
            // returns.
            var result = ProgressMessageBoxWindow.ShowProgresssDialog(null,
                                                                     LanguageUtils.GetLanguageText("NM_CMS_SEP_Title"), //プレイリスト送信中 / Sending playlist
                                                                     LanguageUtils.GetLanguageText("NM_CMS_SEP_Content"),                                                                                                          //デバイスへプレイリストを送信しています。 / Uploading the playlist to the device.
                                                                     "",
                                                                     LanguageUtils.GetLanguageText("CMS_S_SendM_SendingSAbort"), true,                    //送信を中止 / Abort
                                                                     ProgressMessageBoxWindow.IconType.Info,
                                                                     work: () =>                                                                  //送信実行
                                                                     {
                                                                         //送信データ作成
                                                                         var strCms = string.Empty;
                                                                         var strWork = string.Empty;
                                                                         // The playlist payload is built once into the shared
                                                                         // folders. The same two paths are then sent to every
                                                                         // checked device in turn.
                                                                         CreateCmsFile(out strCms, out strWork, playListItemLists);

                                                                         // Unchecked devices are skipped but stay in the
                                                                         // list, so index i keeps resList[i] paired with
                                                                         // fmpItemLists[i].
                                                                         for (var i = 0; i < fmpItemLists.Count; i++)
                                                                         {
                                                                             if (fmpItemLists[i].IsChecked)
                                                                             {
                                                                                 // The controller writes its outcome into resList[i]
                                                                                 // through the ref argument. The loop makes these
                                                                                 // calls one after another.
                                                                                 SendPlaylistToFmp(fmpItemLists[i], strCms, strWork, ref resList[i]);
                                                                                 // Raised after the send returns. With four devices,
                                                                                 // all checked, and abort pressed during the third
                                                                                 // send, currentIndex is 2. The flag then reaches
                                                                                 // indices 2 and 3: the device in progress and the
                                                                                 // one after it.
                                                                                 currentIndex++;
                                                                                 // Failures that happen after cancel are not
                                                                                 // unchecked, so the device keeps its selection and
                                                                                 // connection state.
                                                                                 if (!resList[i].Result && !isAbort)
                                                                                 {
                                                                                     // A device that failed is unchecked in both the list
                                                                                     // item and its FmpObj, then its connection status is
                                                                                     // refreshed.
                                                                                     fmpItemLists[i].IsChecked = false;
                                                                                     // Clears the row's own connection flag. The status
                                                                                     // refresh below runs after this and after the FmpObj
                                                                                     // changes.
                                                                                     fmpItemLists[i].IsConnectSuccess = false;
                                                                                     //選択を解除する
                                                                                     var fmData = fmpItemLists[i];
                                                                                     // Both null checks throw exceptions that are caught
                                                                                     // just below. A missing object is therefore logged,
                                                                                     // and the loop still reaches the status refresh and
                                                                                     // the next device.
                                                                                     try
                                                                                     {
                                                                                         if (fmData == null)
                                                                                         {
                                                                                             throw new InvalidOperationException("CmsHelper.cs SendPlayListToFmp fmData is null");
                                                                                         }
                                                                                         if (fmData.FmpObj == null)
                                                                                         {
                                                                                             throw new InvalidOperationException("CmsHelper.cs SendPlayListToFmp fmData.FmpObj is null");
                                                                                         }
                                                                                         // The device object is deselected as well as the
                                                                                         // list row, so the selection held in FmpObj matches
                                                                                         // the unchecked row.
                                                                                         fmData.FmpObj.IsSelected = false;
                                                                                         fmData.FmpObj.IsConnectSuccess = false;
                                                                                     }
                                                                                     catch (InvalidOperationException ex)
                                                                                     {
                                                                                         LogUtils.Error(ex);
                                                                                     }

                                                                                     // Runs after both the row and FmpObj have been
                                                                                     // cleared, so the refresh sees the failed state.
                                                                                     fmpItemLists[i].UpdateConnectionStatus();
                                                                                 }
                                                                             }
                                                                         }

                                                                         // Set only after every device in the list has been
                                                                         // visited. The abort callback's wait cannot end
                                                                         // while this loop is still sending.
                                                                         isAllTaskComplete = true;
                                                                     }, abortwork: () => //中断ボタンを押した
                                                                     {
                                                                         // The wait cursor stays until the flags have been
                                                                         // reset at the end of this callback.
                                                                         Mouse.SetCursor(Cursors.Wait);
                                                                         // Set first, so the work loop stops unchecking
                                                                         // failed devices before any controller receives the
                                                                         // end-send flag.
                                                                         isAbort = true;
                                                                         // Only devices from currentIndex onward get the
                                                                         // end-send flag. Devices the runner has already
                                                                         // counted are left alone.
                                                                         var abortIndex = currentIndex;
                                                                         // Runs from the copied count to the end of the list,
                                                                         // so unchecked devices in that range are included
                                                                         // too. A controller that is not found is skipped by
                                                                         // the null-conditional call.
                                                                         for (var i = abortIndex; i < fmpItemLists.Count; i++)
                                                                         {
                                                                             // The controller is looked up by the device object's
                                                                             // id. The as cast gives null for anything that is
                                                                             // not an FmpController.
                                                                             var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                                                                                 fmpItemLists[i].FmpObj.ObjId) as FmpController;
                                                                             // Flag 1 asks each remaining controller to stop
                                                                             // sending. The wait below holds until the runner has
                                                                             // finished.
                                                                             fmpController?.Cms_SetEndSendFlag(1);
                                                                         }

                                                                         // Holds this callback until the work callback has
                                                                         // visited every device, so the flags are not reset
                                                                         // while a send could still see them.
                                                                         while (true)
                                                                         {
                                                                             if (isAllTaskComplete)
                                                                             {
                                                                                 break;
                                                                             }

                                                                             Task.Delay(100);
                                                                         }

                                                                         // Once the runner is done, the flag goes back to 0
                                                                         // so that the next send to these devices is not
                                                                         // stopped at once.
                                                                         for (var i = abortIndex; i < fmpItemLists.Count; i++)
                                                                         {
                                                                             // Same lookup over the same index range as the first
                                                                             // loop, so exactly the controllers that were given 1
                                                                             // are set back to 0.
                                                                             var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                                                                                 fmpItemLists[i].FmpObj.ObjId) as FmpController;
                                                                             fmpController?.Cms_SetEndSendFlag(0);
                                                                         }

                                                                         // Restored only after the reset loop, so the cursor
                                                                         // shows waiting for the whole abort.
                                                                         Mouse.SetCursor(Cursors.Arrow);
                                                                     }, processWork: (progressBar) =>
                                                                     {
                                                                         //進捗表示更新
                                                                         if (!isAllTaskComplete)
                                                                         {
                                                                             // Both sums restart at 0 on every call, unlike the
                                                                             // schedule methods, which keep their total between
                                                                             // calls.
                                                                             long allSize = 0;
                                                                             long upSize = 0;
                                                                             // Every device in the list is read, checked or not.
                                                                             // A device whose controller reports nothing is
                                                                             // passed over.
                                                                             for (var i = 0; i < fmpItemLists.Count; i++)
                                                                             {
                                                                                 // Uses the FMPItemModel overload, which gives an
                                                                                 // empty string for a null item or a missing
                                                                                 // controller.
                                                                                 GetCmsUserData(fmpItemLists[i], out var userData);
                                                                                 // A null or empty string means this device has no
                                                                                 // progress report yet.
                                                                                 if (userData != null && !(userData == string.Empty))
                                                                                 {
                                                                                     // The user data is read as "total&sent". Anything
                                                                                     // that does not split into exactly two parts is
                                                                                     // skipped.
                                                                                     var splitWord = userData.Split('&');
                                                                                     if (splitWord != null && splitWord.Length == 2)
                                                                                     {
                                                                                         // A total of 0 is skipped. Otherwise it would set
                                                                                         // allSize to the device count times 0 and the bar
                                                                                         // would drop to 0.
                                                                                         if (long.Parse(splitWord[0]) != 0)
                                                                                         {
                                                                                             // allSize is the device count times the per-device
                                                                                             // total, and upSize counts devices before index i as
                                                                                             // fully sent, plus this device's sent bytes. With 3
                                                                                             // devices, a total of 1000 and device 1 reporting
                                                                                             // "1000&400", that gives 1400 / 3000 = 46.7%. Each
                                                                                             // matching device overwrites both values, so the
                                                                                             // last device with a non-zero total sets the bar.
                                                                                             allSize = fmpItemLists.Count * long.Parse(splitWord[0]);
                                                                                             upSize = (i * long.Parse(splitWord[0])) + long.Parse(splitWord[1]);
                                                                                         }
                                                                                     }
                                                                                 }
                                                                             }

                                                                             // The bar value is a percentage. With no device
                                                                             // reporting a non-zero total it stays at 0.
                                                                             progressBar.Value = allSize == 0 ? 0 : (double)upSize / allSize * 100;
                                                                         }
                                                                     });

            // There is a 200 ms pause before the temporary folders are removed.
            System.Threading.Thread.Sleep(200);
            //送信データ削除
            var temp = Environment.GetFolderPath(Environment.SpecialFolder.Templates);
            // CmsFolder and WorkFolder under Templates are fixed paths shared by every send method
            // here, so two sends at the same time would use the same files.
            var strCmsPath = Path.Combine(temp, "CmsFolder");
            var strWorkPath = Path.Combine(temp, "WorkFolder");
            // Keeps the delete loop going until one pass either removes both folders or logs an
            // exception; either way the loop ends after that pass.
            var isComplete = true;
            // Deletion is attempted for both folders. An exception is logged and ends the
            // loop.
            while (isComplete)
            {
                try
                {
                    // Each folder is checked first, so a folder that was already removed or never
                    // created is not an error.
                    if (Directory.Exists(strCmsPath))
                    {
                        // The recursive flag removes the folder together with every exported file
                        // inside it.
                        Directory.Delete(strCmsPath, true);
                    }

                    if (Directory.Exists(strWorkPath))
                    {
                        Directory.Delete(strWorkPath, true);
                    }

                    // Both deletes succeeded, which ends the loop.
                    isComplete = false;
                }
                catch (Exception e)
                {
                    // The exception is only logged. A folder that could not be removed is wiped by
                    // the next CreateCmsFile call before it writes.
                    LogUtils.Error(e);
                    isComplete = false;
                }
            }

            //送信結果判定
            if (result != null && result.Value)
            {
                // Starts true and is cleared by any failed slot whose error dialog does not return
                // true.
                bool isSuccess = true;
                //送信がキャンセルされていないか
                foreach (var r in resList)
                {
                    // Only slots whose Result is false are reported. The slot's code decides which
                    // error dialog opens.
                    if (!r.Result)
                    {
                        // A Result_cd of "false" is shown as an upload error and an empty code as
                        // a timeout. Any other code is shown as an upload error. One dialog is
                        // shown for each failed device.
                        if (r.Result_cd == "false")
                        {
                            //送信の失敗メッセージを表示する
                            if(!MessageBoxWindow.ShowErrorDialog(null,
                                                            ErrorCode.F_PlaylistUpErrorCode, "", "").GetValueOrDefault())
                            {
                                // isSuccess is cleared only when the error dialog does not return
                                // true, and the success message needs isSuccess to still be true.
                                isSuccess = false;
                            }
                        }
                        else if (string.IsNullOrEmpty(r.Result_cd))
                        {
                            //送信のタイムアウトメッセージを表示する
                            if (!MessageBoxWindow.ShowErrorDialog(null,
                                                            ErrorCode.F_PlaylistUpTOErrorCode, "", "").GetValueOrDefault())
                            {
                                // A timeout dialog that does not return true blocks the success
                                // message as well.
                                isSuccess = false;
                            }
                        }
                        else
                        {
                            //送信の失敗メッセージを表示する
                            if (!MessageBoxWindow.ShowErrorDialog(null,
                                                            ErrorCode.F_PlaylistUpErrorCode, "", "").GetValueOrDefault())
                            {
                                // Codes other than "false" and empty follow the same rule as an
                                // upload error.
                                isSuccess = false;
                            }
                        }
                    }

                }

                // Reached with isSuccess true when no slot failed, or when every error dialog
                // returned true.
                if (isSuccess)
                {
                    // The success box is modal, and its return value is read with
                    // GetValueOrDefault and then dropped.
                    new MessageBoxWindow(null,
                                                                 LanguageUtils.GetLanguageText("SM_CMS_SCS_Title"), //送信しました / Transferred
                                                                 LanguageUtils.GetLanguageText("SM_CMS_SCS_Content"),                                                                                    //指定されたデバイスにコンテンツ情報を送信しました。 / Contents data have been transferred.
                                                                 "",
                                                                 LanguageUtils.GetLanguageText("GL_Close"))

                    { MessageIcon = MessageBoxWindow.IconType.Success }.ShowDialog().GetValueOrDefault();
                }
            }
        }

        /// <summary>
        /// プレイリストをFMPに送信します。
        /// </summary>
        /// <param name="fmpItemLists">送信先のデバイスリスト<br/>
        /// Sending destination device list</param>
        /// <param name="playListItemLists">送信するプレイリスト<br/>
        /// playlist to send</param>
        public static bool SendAllPlayListToFmp(List<FMPItemModel> fmpItemLists, List<PlaylistItemModel> playListItemLists, string groupId, UploadingFilesToFMPWindow messageBox)
        {
            //送信結果保存配列
            var resList = new ResResult[fmpItemLists.Count];
            // One slot per list entry, filled before the window starts, so checked and unchecked
            // devices keep matching indices.
            for (var i = 0; i < resList.Length; i++)
            {
                resList[i] = new ResResult();
            }
            // Counts checked sends that have returned. The abort callback starts its flag loop at
            // this count.
            var currentIndex = 0;
            // Written by the abort callback, read by the work loop after each send, and returned
            // at the end of this method.
            var isAbort = false;
            // Set last by the work callback. The abort wait and the progress callback both read
            // it.
            var isAllTaskComplete = false;
            // The upload window gets the same three callbacks as the dialog version plus
            // resultWork. resultWork receives the window model, so the folder cleanup and the
            // result text happen there and no error dialogs are opened.
            UploadingFilesToFMPWindow.UploadingPlayList(messageBox,
                groupId,
                work: () =>                                                                  //送信実行
                {
                    //送信データ作成
                    var strCms = string.Empty;
                    var strWork = string.Empty;
                    // Builds the playlist payload once. The same folder paths then go to each
                    // checked device.
                    CreateCmsFile(out strCms, out strWork, playListItemLists);
                    // Runs over the whole list, so index i pairs each device with resList[i].
                    for (var i = 0; i < fmpItemLists.Count; i++)
                    {
                        if (fmpItemLists[i].IsChecked)
                        {
                            // The controller fills resList[i] through the ref argument.
                            SendPlaylistToFmp(fmpItemLists[i], strCms, strWork, ref resList[i]);
                            // Raised after each send returns, so an abort treats the device in
                            // progress as not yet sent and flags it.
                            currentIndex++;
                            // A failure before abort unchecks the device. A failure after abort
                            // leaves the device as it was.
                            if (!resList[i].Result && !isAbort)
                            {
                                // The row's checked and connected flags are cleared first, and
                                // then the device object's.
                                fmpItemLists[i].IsChecked = false;
                                fmpItemLists[i].IsConnectSuccess = false;
                                //選択を解除する
                                var fmData = fmpItemLists[i];
                                // A null row or FmpObj raises an exception that is caught and
                                // logged below. The status refresh still runs afterwards.
                                try
                                {
                                    if (fmData == null)
                                    {
                                        throw new InvalidOperationException("CmsHelper.cs SendAllPlayListToFmp fmData is null");
                                    }
                                    if (fmData.FmpObj == null)
                                    {
                                        throw new InvalidOperationException("CmsHelper.cs SendAllPlayListToFmp fmData.FmpObj is null");
                                    }
                                    // Deselects the device object so it matches the unchecked row.
                                    fmData.FmpObj.IsSelected = false;
                                    fmData.FmpObj.IsConnectSuccess = false;
                                }
                                catch (InvalidOperationException ex)
                                {
                                    LogUtils.Error(ex);
                                }
                                // The status refresh runs through the dispatcher, because the
                                // runner may not be on the UI thread.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    fmpItemLists[i].UpdateConnectionStatus();
                                });

                            }
                        }
                    }

                    // Set after every device has been visited. This is what ends the abort
                    // callback's wait.
                    isAllTaskComplete = true;
                }, abortwork: () => //中断ボタンを押した
                {
                    Mouse.SetCursor(Cursors.Wait);
                    // Raised before the flags are sent, so failures the work loop sees from now on
                    // leave the device checked.
                    isAbort = true;
                    // Devices at or after currentIndex get the end-send flag. The wait below holds
                    // until the runner sets isAllTaskComplete, and then the flags are reset to 0.
                    var abortIndex = currentIndex;
                    // Flag 1 goes to every controller from the finished count to the end of the
                    // list. Unchecked devices in that range that have a controller get it too.
                    for (var i = abortIndex; i < fmpItemLists.Count; i++)
                    {
                        // A missing controller, or one that is not an FmpController, gives null
                        // and is skipped by the null-conditional call.
                        var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                            fmpItemLists[i].FmpObj.ObjId) as FmpController;
                        fmpController?.Cms_SetEndSendFlag(1);
                    }

                    // Polls until the work callback sets its completion flag.
                    while (true)
                    {
                        if (isAllTaskComplete)
                        {
                            break;
                        }

                        Task.Delay(100);
                    }

                    // Uses the same index range as the first loop, so each controller that got 1
                    // is set back to 0 before the next send.
                    for (var i = abortIndex; i < fmpItemLists.Count; i++)
                    {
                        var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                            fmpItemLists[i].FmpObj.ObjId) as FmpController;
                        fmpController?.Cms_SetEndSendFlag(0);
                    }

                    // The cursor goes back to the arrow only after the reset loop.
                    Mouse.SetCursor(Cursors.Arrow);
                }, processWork: (progressBar) =>
                    {
                        //進捗表示更新
                        if (!isAllTaskComplete)
                        {
                            // Recomputed from zero on every call.
                            long allSize = 0;
                            long upSize = 0;
                            // Every device is read. Empty or malformed reports are skipped by the
                            // checks below.
                            for (var i = 0; i < fmpItemLists.Count; i++)
                            {
                                GetCmsUserData(fmpItemLists[i], out var userData);
                                if (userData != null && !(userData == string.Empty))
                                {
                                    var splitWord = userData.Split('&');
                                    if (splitWord != null && splitWord.Length == 2)
                                    {
                                        if (long.Parse(splitWord[0]) != 0)
                                        {
                                            // As in SendPlayListToFmp, the last device with a
                                            // non-zero total decides both values.
                                            allSize = fmpItemLists.Count * long.Parse(splitWord[0]);
                                            // Devices before index i count as fully sent. For
                                            // index 2, a report of "500&100" gives 2 * 500 + 100 =
                                            // 1100.
                                            upSize = (i * long.Parse(splitWord[0])) + long.Parse(splitWord[1]);
                                        }
                                    }
                                }
                            }

                            // Writes a percentage to the window model. It is 0 when no device has
                            // reported a non-zero total.
                            progressBar.UploadProgressForBarValue = allSize == 0 ? 0 : (double)upSize / allSize * 100;
                        }
                    }, resultWork: model =>
                    {
                        // Pauses 200 ms before the folders are removed, as the dialog version
                        // does.
                        System.Threading.Thread.Sleep(200);
                        //送信データ削除
                        var temp = Environment.GetFolderPath(Environment.SpecialFolder.Templates);
                        // Same fixed paths that CreateCmsFile wrote to.
                        var strCmsPath = Path.Combine(temp, "CmsFolder");
                        var strWorkPath = Path.Combine(temp, "WorkFolder");
                        // The loop ends after one pass: either both folders are deleted or the
                        // exception is logged.
                        var isComplete = true;
                        while (isComplete)
                        {
                            try
                            {
                                if (Directory.Exists(strCmsPath))
                                {
                                    Directory.Delete(strCmsPath, true);
                                }

                                if (Directory.Exists(strWorkPath))
                                {
                                    Directory.Delete(strWorkPath, true);
                                }

                                isComplete = false;
                            }
                            catch (Exception e)
                            {
                                LogUtils.Error(e);
                                isComplete = false;
                            }
                        }

                        //送信結果判定
                        bool isSuccess = true;
                        //送信がキャンセルされていないか
                        foreach (var r in resList)
                        {
                            // Only failed slots change the model. The slot's code picks the title
                            // and tip.
                            if (!r.Result)
                            {
                                // A code of "false" is reported as an upload error.
                                if (r.Result_cd == "false")
                                {
                                    //送信の失敗メッセージを表示する
                                    model.Title = LanguageUtils.GetLanguageText("EM_F_PError_Title");
                                    // When several devices fail, the model keeps the title and tip
                                    // of the last failure in resList order.
                                    model.Tip = LanguageUtils.GetLanguageText("EM_F_PError_Happen") + "\n" + LanguageUtils.GetLanguageText("EM_F_PError_Approach");
                                    // Any failure clears the success outcome for the whole send.
                                    isSuccess = false;
                                    // Marks the window model as showing an error.
                                    model.IsError = true;
                                }
                                else if (string.IsNullOrEmpty(r.Result_cd))
                                {
                                    //送信のタイムアウトメッセージを表示する
                                        model.Title = LanguageUtils.GetLanguageText("EM_F_PTO_Title");
                                        // A failed slot with no code gets the timeout title and
                                        // tip.
                                        model.Tip =  LanguageUtils.GetLanguageText("EM_F_PTO_Happen") + "\n" + LanguageUtils.GetLanguageText("EM_F_PTO_Approach");
                                        isSuccess = false;
                                        model.IsError = true;
                                }
                                else
                                {
                                    //送信の失敗メッセージを表示する
                                    model.Title = LanguageUtils.GetLanguageText("EM_F_PError_Title");
                                    model.Tip = LanguageUtils.GetLanguageText("EM_F_PError_Happen") + "\n" + LanguageUtils.GetLanguageText("EM_F_PError_Approach");
                                    isSuccess = false;
                                    model.IsError = true;
                                }
                            }

                            
                        }
                        // Still true only when no slot failed.
                        if (isSuccess)
                        {
                            // Sets both success flags together with the success title and tip.
                            model.IsSuccessResult = true;
                            model.IsSuccess = true;
                            model.Title = LanguageUtils.GetLanguageText("SM_CMS_SCS_Title");
                            model.Tip = LanguageUtils.GetLanguageText("SM_CMS_SCS_Content");
                        }
                        else
                        {
                            // On failure, IsSuccessResult is false and the window controls are
                            // refreshed so the error can be shown.
                            model.IsSuccessResult = false;
                            model.Running_UpdateUIControl();
                        }
                    }
                    );
            // Returns whether cancel was pressed during the upload.
            return isAbort;

        }
        /// <summary>
        /// 指定されたスケジュールをデバイスに送信します。
        /// </summary>
        /// <param name="allFmpList">デバイスリスト<br/>
        /// Device list</param>
        /// <param name="schedule">デバイスに送信するスケジュール情報<br/>
        /// Schedule information to be sent to devices</param>
        public static void SendScheduleToFmp(ObservableCollection<FmpItem> allFmpList, ScheduleContents schedule)
        {
            //チェックタブレット取得
            var fmplist = allFmpList.Where(fmp => fmp.IsChecked).ToList();
            //送信結果保存配列
            var resList = new ResResult[fmplist.Count];
            // Sized to the checked devices, so resList[index] pairs with fmplist[index] and not
            // with allFmpList.
            for (var i = 0; i < resList.Length; i++)
            {
                resList[i] = new ResResult();
            }
            // Read by every send task after its own send. Once it is set, a failed device keeps
            // its selection.
            var isAbort = false;             //中断未実行
            // Set by the work callback after Task.WaitAll has returned, or at once when the export
            // fails.
            var isAllTaskComplete = false;   //転送終了検知 中止終了の待合用

            // Declared outside the callbacks, so allSize survives from one progress call to the
            // next. upSize is reset at the top of each call.
            long allSize = 0;
            long upSize = 0;
            //中止バナー表示
            var result = ProgressMessageBoxWindow.ShowProgresssDialog(null,
                LanguageUtils.GetLanguageText("NM_CMS_SES_Title"), //スケジュール送信中 / Sending schedule
                LanguageUtils.GetLanguageText("NM_CMS_SES_Content"),                                                                                                          //デバイスへスケジュールを送信しています。 / Uploading the schedule to the device.
                "",
                LanguageUtils.GetLanguageText("CMS_S_SendM_SendingSAbort"), true,                    //送信を中止 / Abort
                ProgressMessageBoxWindow.IconType.Info,
                work: () =>                                                                  //送信実行
                {
                    //送信データ中間情報ファイル生成
                    var strCms = string.Empty;
                    // The schedule overload returns the export result. When it is false no task is
                    // started and the work callback goes straight to marking itself complete.
                    var strWork = string.Empty;
                    //スケジュールファイル作成＆送信
                    if (CreateCmsFile(out strCms, out strWork, schedule))
                    {
                        //送信データ作成
                        List<Task> taskList = new List<Task>();
                        // One task per checked device, each started 5 ms after the previous one,
                        // so the sends to different devices overlap.
                        for (var i = 0; i < fmplist.Count; i++)
                        {
                            // Each task gets its own copy of the index. Capturing i itself would
                            // let a task read the loop variable after it has moved on.
                            var index = i;
                            //送信実行
                            taskList.Add(Task.Run(() =>
                            {

                                // Each task writes only its own slot in resList, so no two tasks
                                // share a result object.
                                SendCmsDataToFmp(fmplist[index], strCms, strWork, ref resList[index]);
                                // isAbort is read from several tasks at once. A failure after
                                // cancel leaves the device selected.
                                if (!resList[index].Result && !isAbort)
                                {
                                    // Clears the row's flags first, then the device object's
                                    // selection, schedule selection and connection flag.
                                    fmplist[index].IsChecked = false;
                                    fmplist[index].IsConnectSuccess = false;
                                    //選択を解除する
                                    fmplist[index].Fmp.IsSelected = false;
                                    // Schedule selection is cleared too, which the playlist path
                                    // does not touch.
                                    fmplist[index].Fmp.IsScheduleSelected = false;
                                    fmplist[index].Fmp.IsConnectSuccess = false;
                                }
                            }));
                            // Each device send is started 5 ms after the previous one.
                            Thread.Sleep(5);
                        }
                        //終了待ち
                        Task.WaitAll(taskList.ToArray());
                    }
                    //結果表示
                    isAllTaskComplete = true;
                }, abortwork: () =>
                {
                    // The wait cursor covers the whole abort, including the wait for the tasks.
                    Mouse.SetCursor(Cursors.Wait);
                    // Raised before the flags, so tasks that fail from now on keep their devices
                    // selected.
                    isAbort = true; //送信喪失
                    // Schedules go to every checked device at once, so every device gets the
                    // end-send flag, not just the ones still waiting.
                    for (var i = 0; i < fmplist.Count; i++)
                    {
                        // Each checked device's controller is looked up by the device object's id
                        // and given flag 1.
                        var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                            fmplist[i].Fmp.ObjId) as FmpController;
                        fmpController?.Cms_SetEndSendFlag(1);
                    }

                    // Ends once the completion flag is set, which the work callback does only
                    // after Task.WaitAll or a failed export.
                    while (true)
                    {
                        if (isAllTaskComplete)
                        {
                            break;
                        }

                        Task.Delay(100);
                    }

                    // The same controllers are set back to 0 so later sends to them are not
                    // stopped.
                    for (var i = 0; i < fmplist.Count; i++)
                    {
                        var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                            fmplist[i].Fmp.ObjId) as FmpController;
                        fmpController?.Cms_SetEndSendFlag(0);
                    }

                    Mouse.SetCursor(Cursors.Arrow);
                }, processWork: (progressBar) =>
                    {
                        //進捗表示更新
                        upSize = 0;
                        // Adds every checked device's report into one running sum.
                        for (var idx = 0; idx < fmplist.Count; idx++)
                        {
                            // Uses the id overload, which gives an empty string for an empty id or
                            // a missing controller.
                            GetCmsUserData(fmplist[idx].Fmp.ObjId, out var userData);
                            if (userData != null && !(userData == string.Empty))
                            {
                                var splitWord = userData.Split('&');
                                if (splitWord != null && splitWord.Length == 2)
                                {
                                    // allSize is declared outside the callback, so it is taken
                                    // from the first positive total seen and then kept for every
                                    // later refresh. Only upSize is reset on each refresh.
                                    if (allSize <= 0)
                                    {
                                        allSize = long.Parse(splitWord[0]);
                                    }
                                    // A device with a non-zero total adds its sent size.
                                    if (long.Parse(splitWord[0]) != 0)
                                    {
                                        upSize += long.Parse(splitWord[1]);
                                    }
                                    else
                                    {
                                        // A total of 0 adds a full allSize, as though that device
                                        // were done. Before any positive total has been seen this
                                        // adds 0.
                                        upSize += allSize;
                                    }

                                }
                            }
                        }

                        // Each device adds its sent size, and a device reporting a total of 0 adds
                        // a full allSize. With 2 devices, allSize 1000, "1000&500" and "0&0", the
                        // bar shows 1500 / 2000 = 75%.
                        progressBar.Value = (allSize == 0) ? 0 : upSize / ((double)fmplist.Count * allSize) * 100;
                    });

            //送信データ削除
            System.Threading.Thread.Sleep(200);
            // Same fixed folders the export used.
            var temp = Environment.GetFolderPath(Environment.SpecialFolder.Templates);
            var strCmsPath = Path.Combine(temp, "CmsFolder");
            var strWorkPath = Path.Combine(temp, "WorkFolder");
            // The loop ends after one pass, whether both folders were deleted or the exception was
            // logged.
            var isComplete = true;
            while (isComplete)
            {
                try
                {
                    if (Directory.Exists(strCmsPath))
                    {
                        Directory.Delete(strCmsPath, true);
                    }

                    if (Directory.Exists(strWorkPath))
                    {
                        Directory.Delete(strWorkPath, true);
                    }

                    isComplete = false;
                }
                catch (Exception e)
                {
                    LogUtils.Error(e);
                    isComplete = false;
                }
            }

            //送信結果判定
            if (result != null && result.Value)
            {
                //送信がキャンセルされていないか
                var countFail = 0;
                // Inspects each checked device's slot. This runs only when the dialog returned
                // true.
                foreach (var r in resList)
                {
                    if (!r.Result)
                    {
                        // A code of "false" is reported as a schedule upload error.
                        if (r.Result_cd == "false")
                        {
                            //送信の失敗メッセージを表示
                            MessageBoxWindow.ShowErrorDialog(null,
                                ErrorCode.F_ScheduleUpErrorCode, "", "");
                            // Unlike the playlist dialog path, the error dialog's return value is
                            // not read, so every failure counts.
                            countFail++;
                        }
                        else if (string.IsNullOrEmpty(r.Result_cd))
                        {
                            //送信のタイムアウトメッセージを表示
                            MessageBoxWindow.ShowErrorDialog(null,
                                ErrorCode.F_ScheduleUpTOErrorCode, "", "");
                            // An empty code means timeout. This includes the null-item and
                            // missing-controller cases of SendCmsDataToFmp.
                            countFail++;
                        }
                        else
                        {
                            //送信の失敗メッセージを表示
                            MessageBoxWindow.ShowErrorDialog(null,
                                ErrorCode.F_ScheduleUpErrorCode, "", "");
                            
                            // Any other code still counts as a failure and gets the upload error
                            // dialog.
                            countFail++;
                        }
                    }
                }

                // The success message is shown only when no device result failed. Error dialogs
                // are shown one per failed device.
                if (countFail == 0)
                {
                    // Shown only when countFail is still 0 after the loop.
                    new MessageBoxWindow(null,
                        LanguageUtils.GetLanguageText("SM_CMS_SCS_Title"), //送信しました / Transferred
                        LanguageUtils.GetLanguageText("SM_CMS_SCS_Content"),                                                                                    //指定されたデバイスにコンテンツ情報を送信しました。 / Contents data have been transferred.
                        "",
                        LanguageUtils.GetLanguageText("GL_Close"))

                    { MessageIcon = MessageBoxWindow.IconType.Success }.ShowDialog().GetValueOrDefault();
                }
            }
        }

        /// <summary>
        /// 指定されたスケジュールをデバイスに送信します。
        /// </summary>
        /// <param name="allFmpList">デバイスリスト<br/>
        /// Device list</param>
        /// <param name="schedule">デバイスに送信するスケジュール情報<br/>
        /// Schedule information to be sent to devices</param>
        public static bool SendAllScheduleToFmp(ObservableCollection<FmpItem> allFmpList, ScheduleContents schedule, Action action, string groupId, UploadingFilesToFMPWindow messageBox)
        {            
            //チェックタブレット取得
            var fmplist = allFmpList.Where(fmp => fmp.IsChecked).ToList();
            //送信結果保存配列
            var resList = new ResResult[fmplist.Count];
            // Sized to the checked devices, so indices follow fmplist.
            for (var i = 0; i < resList.Length; i++)
            {
                resList[i] = new ResResult();
            }

            // Read inside the Parallel.For bodies after each send. Once it is true, failed devices
            // keep their selection.
            var isAbort = false;             //中断未実行
            // Set after Parallel.For returns, that is, after every iteration has finished, or at
            // once when the export fails.
            var isAllTaskComplete = false;   //転送終了検知 中止終了の待合用

            // Kept across progress calls. upSize restarts at 0 in each call.
            long allSize = 0;
            long upSize = 0;
            //中止バナー表示
            UploadingFilesToFMPWindow.UploadingSchedule(messageBox,
                groupId,
                work: () =>                                                                  //送信実行
                {
                    //送信データ作成
                    var strCms = string.Empty;
                    // The paths come back through the out arguments even when the export returns
                    // false.
                    var strWork = string.Empty;
                    //スケジュールファイル作成＆送信
                    if (CreateCmsFile(out strCms, out strWork, schedule))
                    {
                        //送信データ作成
                        Parallel.For(0, fmplist.Count, (index) =>
                        {
                            // Parallel.For runs the iterations on pool threads and returns only
                            // when all of them have finished. Each iteration writes only
                            // resList[index].
                            SendCmsDataToFmp(fmplist[index], strCms, strWork, ref resList[index]);
                            if (!resList[index].Result && !isAbort)
                            {
                                // A failed device is unchecked and its device object deselected,
                                // including its schedule selection.
                                fmplist[index].IsChecked = false;
                                fmplist[index].IsConnectSuccess = false;
                                //選択を解除する
                                fmplist[index].Fmp.IsSelected = false;
                                fmplist[index].Fmp.IsScheduleSelected = false;
                                fmplist[index].Fmp.IsConnectSuccess = false;

                            }
                        });
                    }
                    //結果表示
                    isAllTaskComplete = true;
                }, abortwork: () =>
                {
                    // The wait cursor stays until the flags are reset.
                    Mouse.SetCursor(Cursors.Wait);
                    isAbort = true; //送信喪失
                    // Flag 1 goes to every checked device, since any of them may be sending at the
                    // same time.
                    for (var i = 0; i < fmplist.Count; i++)
                    {
                        var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                            fmplist[i].Fmp.ObjId) as FmpController;
                        fmpController?.Cms_SetEndSendFlag(1);
                    }

                    // Waits until Parallel.For has returned and the completion flag is set.
                    while (true)
                    {
                        if (isAllTaskComplete)
                        {
                            break;
                        }

                        Task.Delay(100);
                    }

                    // Resets each controller that got 1 back to 0.
                    for (var i = 0; i < fmplist.Count; i++)
                    {
                        var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                            fmplist[i].Fmp.ObjId) as FmpController;
                        fmpController?.Cms_SetEndSendFlag(0);
                    }

                    Mouse.SetCursor(Cursors.Arrow);
                }, processWork: (model) =>
                    {
                        //進捗表示更新
                        upSize = 0;
                        // Sums the sent sizes of all checked devices.
                        for (var idx = 0; idx < fmplist.Count; idx++)
                        {
                            // Uses the id overload. An empty id or a missing controller gives an
                            // empty string, which is skipped.
                            GetCmsUserData(fmplist[idx].Fmp.ObjId, out var userData);
                            if (userData != null && !(userData == string.Empty))
                            {
                                var splitWord = userData.Split('&');
                                if (splitWord != null && splitWord.Length == 2)
                                {
                                    // allSize keeps the first positive total across refreshes, and
                                    // only upSize restarts at 0. A device reporting a total of 0
                                    // is counted as a full allSize.
                                    if (allSize <= 0)
                                    {
                                        // Assigned only while allSize is not positive, so the
                                        // first positive total stays fixed.
                                        allSize = long.Parse(splitWord[0]);
                                    }
                                    if (long.Parse(splitWord[0]) != 0)
                                    {
                                        upSize += long.Parse(splitWord[1]);
                                    }
                                    else
                                    {
                                        upSize += allSize;
                                    }
                                }
                            }
                        }

                        // The bar shows the summed sent size over device count times allSize, and
                        // stays at 0 until a total has been seen.
                        model.UploadProgressForBarValue = (allSize == 0) ? 0 : upSize / ((double)fmplist.Count * allSize) * 100;
                    }, resultWork: model =>
                    {
                        //送信データ削除
                        System.Threading.Thread.Sleep(200);
                        // Same fixed folder names that CreateCmsFile used.
                        var temp = Environment.GetFolderPath(Environment.SpecialFolder.Templates);
                        var strCmsPath = Path.Combine(temp, "CmsFolder");
                        var strWorkPath = Path.Combine(temp, "WorkFolder");
                        // The loop ends after one pass, whether the deletes succeed or the
                        // exception is logged.
                        var isComplete = true;
                        while (isComplete)
                        {
                            try
                            {
                                if (Directory.Exists(strCmsPath))
                                {
                                    Directory.Delete(strCmsPath, true);
                                }

                                if (Directory.Exists(strWorkPath))
                                {
                                    Directory.Delete(strWorkPath, true);
                                }

                                isComplete = false;
                            }
                            catch (Exception e)
                            {
                                LogUtils.Error(e);
                                isComplete = false;
                            }
                        }

                        //送信結果判定
                        var countFail = 0;
                        // Looks at each checked device's slot.
                        foreach (var r in resList)
                        {
                            if (!r.Result)
                            {

                                // Same classification as for playlists: "false" is an error, empty
                                // is a timeout, and any other code is an error. The last failure's
                                // text is the one shown.
                                if (r.Result_cd == "false")
                                {
                                    //送信の失敗メッセージを表示する
                                    model.Title = LanguageUtils.GetLanguageText("EM_F_SUError_Title");
                                    // The title and tip are overwritten by each later failure.
                                    model.Tip = LanguageUtils.GetLanguageText("EM_F_SUError_Happen") + "\n" + LanguageUtils.GetLanguageText("EM_F_SUError_Approach");
                                    model.IsError = true;
                                    countFail++;
                                }
                                else if (string.IsNullOrEmpty(r.Result_cd))
                                {
                                    // An empty code gets the schedule timeout title and tip.
                                    model.Title = LanguageUtils.GetLanguageText("EM_F_SUTO_Title");
                                    model.Tip = LanguageUtils.GetLanguageText("EM_F_SUTO_Happen") + "\n" + LanguageUtils.GetLanguageText("EM_F_SUTO_Approach");
                                    model.IsError = true;
                                    countFail++;
                                }
                                else
                                {
                                    //送信の失敗メッセージを表示する
                                    model.Title = LanguageUtils.GetLanguageText("EM_F_SUError_Title");
                                    model.Tip = LanguageUtils.GetLanguageText("EM_F_SUError_Happen") + "\n" + LanguageUtils.GetLanguageText("EM_F_SUError_Approach");
                                    model.IsError = true;
                                    countFail++;
                                }
                            }
                        }
                        // No failed slot means the send succeeded.
                        if (countFail == 0)
                        {
                            // Sets both success flags and the success title and tip.
                            model.IsSuccessResult = true;
                            model.IsSuccess = true;
                            model.Title = LanguageUtils.GetLanguageText("SM_CMS_SCS_Title");
                            model.Tip = LanguageUtils.GetLanguageText("SM_CMS_SCS_Content");
                        }
                        else
                        {
                            // Marks the result as failed, then refreshes the window controls.
                            model.IsSuccessResult = false;
                            model.Running_UpdateUIControl();
                        }

                    }
                    );
            // Returns whether cancel was pressed.
            return isAbort;

        }

        /// <summary>
        /// A null item or a missing controller is recorded as a failure with an empty code, which
        /// the result check later reports as a timeout.
        /// </summary>
        private static void SendPlaylistToFmp(FMPItemModel fmpItem, string strCms, string strWork, ref ResResult result)
        {
            // A null item records a failure without any controller lookup.
            if (fmpItem == null)
            {
                result.Result = false;
                result.Result_cd = string.Empty;
                result.ResponseCode = 0;
                return;
            }
            // The controller is found by the device object's id. Anything that is not an
            // FmpController gives null.
            var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                fmpItem.FmpObj.ObjId) as FmpController;
            if (fmpController != null)
            {
                // The controller writes its outcome straight into the caller's slot through the
                // ref argument.
                fmpController.SendPlaylist(strCms, strWork, ref result);
            } else
            {
                // Same failure values as for a null item, so both cases are reported as a timeout.
                result.Result = false;
                result.Result_cd = string.Empty;
                result.ResponseCode = 0;
            }
        }

        /// <summary>
        /// Gives an empty string when there is no item or no controller, and the progress code then
        /// skips that device.
        /// </summary>
        private static void GetCmsUserData(FMPItemModel fmpItem, out string userdata)
        {
            // A null item gives an empty string, which the progress callbacks skip.
            if (fmpItem == null)
            {
                userdata = string.Empty;
                return;
            }
            // Looked up by the device object's id.
            var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                fmpItem.FmpObj.ObjId) as FmpController;
            if (fmpController != null)
            {
                // The controller's own user data string, which callers read as a total and a sent
                // size separated by '&'.
                fmpController.GetCmsUserData(out userdata);
            } else
            {
                userdata = string.Empty;
            }
        }

        /// <summary>
        /// Overload taking a device id, used by the schedule progress callbacks.
        /// </summary>
        private static void GetCmsUserData(string objId, out string userdata)
        {
            // Only an empty id is short-cut; any other id is looked up.
            if (objId == string.Empty)
            {
                userdata = string.Empty;
                return;
            }
            // Looked up by the given id. A missing or non-FmpController result gives null.
            var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                objId) as FmpController;
            if (fmpController != null)
            {
                // Same output as the item overload, so both progress paths parse the same format.
                fmpController.GetCmsUserData(out userdata);
            }
            else
            {
                userdata = string.Empty;
            }
        }

        /// <summary>
        /// Both temporary folders are wiped and recreated first, so no files from an earlier send
        /// are left behind.
        /// </summary>
        private static void CreateCmsFile(out string cms, out string work, List<PlaylistItemModel> playListItemLists)
        {
            // Both payload folders live under the Templates folder, the same place every send and
            // cleanup step uses.
            var temp = Environment.GetFolderPath(Environment.SpecialFolder.Templates);
            var strCms = Path.Combine(temp, "CmsFolder");
            var strWork = Path.Combine(temp, "WorkFolder");
            // Subfolders the export may create inside CmsFolder. They are removed below.
            var scheduleInfo = Path.Combine(strCms, "info", "schedule");
            var dayInfo = Path.Combine(strCms, "info", "day");
            // Any folder from an earlier send is deleted with its contents.
            if (Directory.Exists(strCms))
            {
                Directory.Delete(strCms, true);
            }

            if (Directory.Exists(strWork))
            {
                Directory.Delete(strWork, true);
            }

            // Both folders are recreated empty before the export writes into CmsFolder.
            Directory.CreateDirectory(strCms);
            Directory.CreateDirectory(strWork);

            // Writes the playlist data through the CMS manager into CmsFolder. It returns only
            // after the manager has finished.
            ExportPlayListFile(strCms, playListItemLists);
            // The schedule and day info folders are removed after export, so only playlist data is
            // sent.
            if (Directory.Exists(scheduleInfo))
            {
                // Removed recursively, so nothing in it reaches the device.
                Directory.Delete(scheduleInfo, true);
            }
            if (Directory.Exists(dayInfo))
            {
                Directory.Delete(dayInfo, true);
            }

            // The out values are set after the export and the cleanup.
            cms = strCms;
            work = strWork;
        }

        /// <summary>
        /// Returns the result of the export. When it is false, the schedule runner sends nothing
        /// and only marks itself complete.
        /// </summary>
        private static bool CreateCmsFile(out string cms, out string work, ScheduleContents schedule)
        {
            //送信データ作成
            var temp = Environment.GetFolderPath(Environment.SpecialFolder.Templates);
            // Same folder names as the playlist overload, so the two kinds of payload overwrite
            // each other on disk.
            var strCms = Path.Combine(temp, "CmsFolder");
            var strWork = Path.Combine(temp, "WorkFolder");
            // Cleared before use, as in the playlist overload.
            if (Directory.Exists(strCms))
            {
                Directory.Delete(strCms, true);
            }

            if (Directory.Exists(strWork))
            {
                Directory.Delete(strWork, true);
            }

            // Recreated empty before the export.
            Directory.CreateDirectory(strCms);
            Directory.CreateDirectory(strWork);
            // The out paths are set before the export runs, so callers get them even when the
            // export fails.
            var scheduleId = schedule.ContentsId;
            cms = strCms;
            work = strWork;
            //中間情報ファイル生成
            return CmsDataManager.Default.ExportFile(scheduleId, strCms);
        }

        /// <summary>
        /// A null item or a missing controller fails with an empty code, which is reported as a
        /// timeout.
        /// </summary>
        private static void SendCmsDataToFmp(FmpItem fmpItem, string strCms, string strWork, ref ResResult result)
        {
            // A null item records a failure without any controller lookup.
            if (fmpItem == null)
            {
                result.Result = false;
                result.Result_cd = string.Empty;
                result.ResponseCode = 0;
                return;
            }
            // Looked up through FmpItem.Fmp, not FmpObj as in the playlist path.
            var fmpController = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.FmpController,
                fmpItem.Fmp.ObjId) as FmpController;
            if (fmpController != null)
            {
                // Schedules go through SendCmsData, which fills the caller's slot through the ref
                // argument.
                fmpController.SendCmsData(strCms, strWork, ref result);
            }
            else
            {
                // Same failure values as for a null item.
                result.Result = false;
                result.Result_cd = string.Empty;
                result.ResponseCode = 0;
            }
        }

        #endregion

        #region CmsFile

        /// <summary>
        /// Builds one day entry holding every playlist, then exports it through the CMS manager
        /// into SavePath.
        /// </summary>
        private static bool ExportPlayListFile(string SavePath, List<PlaylistItemModel> playListItemLists)
        {
            var ret = false;
            //IIACmsManager ここで扱いましょう
            IIACmsManager cm = null;

            //〇 CmsManager作成に必要な情報だけ作成
            var mangerConfig = new CmsManagerConfig
            {
                dayChangeTime = DateTime.Now.ToString("yyyyMMdd"),
                outDir = SavePath
            };

            //◎作った情報から送信情報を生成
            //（１）IIACmsMiddleSchedule
            // -> MiddleDayInfoListに以下を設定。一旦１つのみにしておく
            var cms_middle = new IIACmsMiddleSchedule();
            // Holds a single day entry, which carries every playlist.
            cms_middle.MiddleDayInfoList = new List<IIACmsMiddleDayInfo>();

            //（２）IIACmsMiddleDayInfo
            var middle_Dat = new CmsMiddleDayInfo()
            {
                dayInfoId = "TempDayID",
                dayTime = DateTime.Now.ToString("yyyyMMdd"),
                name = "dayInfoName01",
                updateDateTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                duration = 1
            };
            //-> MiddlePlayInfoListに以下を設定。複数作る
            var middleday_DatList = new IIACmsMiddleDayInfo()
            {
                MiddleDayInfo = middle_Dat
            };
            // Gets one play-info entry per playlist.
            middleday_DatList.MiddlePlayInfoList = new List<IIACmsMiddlePlayInfo>();

            // Playlists are added in list order.
            for (var i = 0; i < playListItemLists.Count; i++)
            {
                // Each play-info entry takes its name, version and duration from the playlist's
                // PlaylistContent.
                var plVm = playListItemLists[i];

                //（３）IIACmsMiddlePlayInfo
                var middleplay_Dat = new CmsMiddlePlayInfo()
                {
                    name = plVm.PlaylistContent.ContentsName,
                    fileName = $"{plVm.PlaylistContent.ContentsName}--({plVm.PlaylistContent.VersionId})",
                    itemType = "list",
                    startTime = "00:00:00",
                    endTime = "00:00:00",
                    duration = ConvertSecondsToTimeFormat(plVm.PlaylistContent.Duration),
                    durationT = ConvertSecondsToTimeFormat(plVm.PlaylistContent.Duration),
                    update_datetime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")
                };
                //-> MiddleContentInfoListに以下を設定  
                var middle_DatList = new IIACmsMiddlePlayInfo()
                {
                    MiddlePlayInfo = middleplay_Dat
                };
                // Holds the content entries of one playlist.
                middle_DatList.MiddleContentInfoList = new List<CmsMiddleContentInfo>();
                //（４）CmsMiddleContentInfo
                foreach (var item in plVm.PlaylistContent.PlayItemList.OrderBy(o => o.PlayBackStaTime).ToList())
                {
                    // Entries follow PlayBackStaTime order. Backslashes in the path become forward
                    // slashes, so "a\b\c.mp4" gives "a/b/c.mp4", and anything that is not a movie
                    // is typed "still".
                    var cmsMiddle = new CmsMiddleContentInfo()
                    {
                        contentId = item.ContentsId,
                        updateDateTime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                        label = item.ContentsName,
                        filePath = item.SourcePath.Replace(@"\", "/"),
                        ContentType = (item.ContentsType == ContentsTypes.Video) ? "video" : "still",
                        thumbnail = "thumbnail",
                        duration = (int)item.Duration,
                        fadein = (int)item.FadeInTime,
                        fadeout = (int)item.FadeOutTime,
                        durationP = ConvertSecondsToTimeFormat(item.Duration)
                    };
                    middle_DatList.MiddleContentInfoList.Add(cmsMiddle);
                }
                // The playlist entry is added after all its contents.
                middleday_DatList.MiddlePlayInfoList.Add(middle_DatList);
            }

            // The day entry is added after all its playlists.
            cms_middle.MiddleDayInfoList.Add(middleday_DatList);

            // This service both creates the manager and reports its status.
            var model = new ContentCreateService();
            // The manager is built from the middle schedule and the config whose outDir is
            // SavePath.
            cm = model.CreateCmsManager(cms_middle, mangerConfig);
            // Polls every 500 ms until the manager reports status 2 (done) or 1 (failed), with no
            // timeout. The manager is released only after that.
            while (true)
            {
                // Sleeps before the first status check, so every export takes at least 500 ms.
                Thread.Sleep(500);
                // 変換終了まで待つ
                if (model.GetStatusCmsManager(cm) is 1 or 2)   //終了通知
                    break;
            }

            // Released only after the polling loop has ended.
            model.ReleaseCmsManager(cm);

            return ret;
        }

        /// <summary>
        /// Splits seconds into zero-padded hours:minutes:seconds. 3725 gives "01:02:05", and hours
        /// are not capped, so 90000 gives "25:00:00".
        /// </summary>
        static string ConvertSecondsToTimeFormat(long totalSeconds)
        {
            // Whole hours: 7384 / 3600 = 2.
            long hours = totalSeconds / 3600;
            // Minutes from what remains after the hours: 7384 % 3600 = 184, and 184 / 60 = 3.
            long minutes = (totalSeconds % 3600) / 60;
            // 7384 % 60 = 4, so the result is "02:03:04".
            long seconds = totalSeconds % 60;

            // D2 pads each part to at least two digits and does not cut longer values.
            return $"{hours:D2}:{minutes:D2}:{seconds:D2}";
        }

        /// <summary>
        /// Rebuilds media items, playlists, group links and time tables from the import lists in
        /// CmsDataManager.
        /// </summary>
        public static void ImportCMSFileByImportList()
        {
            if (CmsDataManager.Default.ImportMediaFileOverviewList.Count > 0)
            {
                // The media list is cleared and rebuilt only when there are media entries to
                // import. Otherwise it is left as it is.
                MediaFileHelper.MediaItemModels.Clear();

                foreach (var fileoverview in CmsDataManager.Default.ImportMediaFileOverviewList)
                {
                    // Each overview supplies its path, id and name to the media item factory.
                    MediaItemModel item = MediaFileHelper.GenerateMediaItemModel(fileoverview, fileoverview.ContentsPath, fileoverview.ContentId, fileoverview.Name);
                    MediaFileHelper.MediaItemModels.Add(item);
                }
            }
            // Playlists are processed only when the import list has entries. The group and time
            // table steps below run in every case.
            if (CmsDataManager.Default.ImportPlayListContentsList.Count > 0)
            {
                // Each imported playlist's items are updated before the playlist is added.
                CmsDataManager.Default.ImportPlayListContentsList.ForEach(pls =>
                {
                    pls.PlayItemList.ForEach(item =>
                    {
                        //ファイルが存在するか
                        string ThumbnailPath = Path.Combine(ProjectManager.GetInstance().GetThumbnailPath(), $"{item.MediaId}.png");
                        // If a source file exists, its type, duration and thumbnail are refreshed.
                        // If it does not, the item and its playlist are marked lost.
                        if (File.Exists(item.SourcePath))
                        {
                            // Media content already cached under MediaId is reused, and a new one
                            // is created from the file only when the cache has none.
                            var data = CmsDataManager.Default.GetIIATimelineMediaContent(item.MediaId);
                            // Cache miss for this MediaId.
                            if (data == null)
                            {
                                // Built from the source file, which was just found to exist.
                                data = TimelineService.Instance.CreateMediaContent(item.SourcePath);
                            }

                            // The type is taken from the file itself, overwriting the imported
                            // value.
                            item.ContentsType = MediaFileHelper.ConvertToContentsTypes(data.MediaContentInfo.ContentType);                       
                            // The default duration is filled only for movies that have none yet.
                            // It is the stream duration divided by its timescale, so 900000 /
                            // 90000 gives 10.
                            if (item.ContentsType == ContentsTypes.Video && item.DefaultDuration <= 0)
                            {
                                //MediaControlServiceからデータ取得
                                item.DefaultDuration = data.MediaContentInfo.Duration.llDuration / data.MediaContentInfo.Duration.llTimeScale;

                                // The play duration is cut down so that it never runs past the
                                // media length.
                                if (item.Duration > item.DefaultDuration)
                                {
                                    // Cast back to long to match Duration.
                                    item.Duration = (long)item.DefaultDuration;
                                }
                            }
                            // A thumbnail is made only when none exists under either ContentsId or
                            // MediaId, and a new one is always stored under MediaId.
                            if (CmsDataManager.Default.GetContentThumbnail(item.ContentsId) == null &&
                                CmsDataManager.Default.GetContentThumbnail(item.MediaId) == null)
                            {
                                // Movies get a thumbnail rendered from the file. Other types use
                                // the file as the image.
                                if (item.ContentsType == ContentsTypes.Video)
                                {
                                    LorviZa.Service.VideoResolution res;
                                    // The resolution is passed by ref to thumbnail creation.
                                    res.Width = 192;
                                    res.Height = 108;

                                    // A saved PNG named after MediaId in the thumbnail folder is
                                    // used before trying to render a new one.
                                    if (File.Exists(ThumbnailPath))
                                    {
                                        // Loads the saved PNG instead of rendering a new one.
                                        CmsDataManager.Default.AddContentThumbnail(item.MediaId, MediaFileHelper.GetThumbnail(ThumbnailPath, 108, 64).bmp);
                                    }
                                    else
                                    {
                                        //使用率設定の格納
                                        var useCode = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
                                        // If rendering fails, a black 108x64 image is stored so
                                        // the item always has a thumbnail.
                                        if (TimelineService.Instance.CreateMediaContentThumbnail(data.CIntPtr, 5000, ref res, ThumbnailPath, useCode))
                                        {
                                            // Loads the PNG that was just rendered to
                                            // ThumbnailPath.
                                            CmsDataManager.Default.AddContentThumbnail(item.MediaId, MediaFileHelper.GetThumbnail(ThumbnailPath, 108, 64).bmp);
                                        }
                                        else
                                        {
                                            //サムネイルができなかった場合は黒画像を代わりに設定する
                                            CmsDataManager.Default.AddContentThumbnail(item.MediaId, MediaFileHelper.CreateBlackImg(108, 64));
                                        }
                                    }
                                }
                                else
                                {
                                    // For non-movie items the source file itself is used as the
                                    // thumbnail.
                                    CmsDataManager.Default.AddContentThumbnail(item.MediaId, MediaFileHelper.GetThumbnail(item.SourcePath, 108, 64).bmp);
                                }
                            }
                        }
                        else
                        {
                            //存在しなかった場合　ロストフラグをtrue
                            item.IsLosed = true;
                            // One lost item marks the whole playlist as lost.
                            pls.IsLosed = true;

                            //サムネイル作成
                            if (CmsDataManager.Default.GetContentThumbnail(item.MediaId) == null)
                            {
                                // A lost item uses a saved PNG if there is one.
                                if (File.Exists(ThumbnailPath))
                                {
                                    CmsDataManager.Default.AddContentThumbnail(item.MediaId, MediaFileHelper.GetThumbnail(ThumbnailPath, 108, 64).bmp);
                                }
                                else
                                {
                                    //サムネイルがなかった場合は黒画像を代わりに設定する
                                    CmsDataManager.Default.AddContentThumbnail(item.MediaId, MediaFileHelper.CreateBlackImg(108, 64));
                                }
                            }
                        }
                    });
                    // The playlist is added only after all its items have been updated, including
                    // lost flags.
                    CmsDataManager.Default.AddContent(pls);
                });
            }

            // Read after all imported playlists have been added, so those instances are the ones
            // the groups are matched to.
            var playListContents = CmsDataManager.Default.PlayListList;

            // Each group's playlist references are swapped for the instances in PlayListList,
            // matched by ContentsId. Null and unmatched entries are dropped.
            CmsDataManager.Default.GroupList.ForEach(group =>
            {
                // A fresh list for each group replaces its old references.
                List<PlayListContents> tempPlayListContents = new List<PlayListContents>();
                group.PlaylistContentsList.ForEach(item =>
                {
                    if (item != null)
                    {
                        // The first playlist with the same ContentsId is used.
                        var some = playListContents.FirstOrDefault(it => it.ContentsId == item.ContentsId);
                        if (some != null)
                        {
                            tempPlayListContents.Add(some);
                        }
                    }
                });
                // The group's list is replaced, so the group now points at instances from
                // PlayListList.
                group.PlaylistContentsList = tempPlayListContents;
            });

            // Imported time tables are added after the playlists.
            List<TimeTableContents> timeTableContentss = CmsDataManager.Default.ImportTimeTableContentsList;
            // Every imported time table is added in list order.
            for (int i = 0; i < timeTableContentss.Count; i++)
            {
                CmsDataManager.Default.AddContent(timeTableContentss[i]);
            }
        }

        /// <summary>
        /// Same as ImportCMSFileByImportList but without rebuilding media items. A lost file with
        /// no saved PNG gets no thumbnail here, not a black one.
        /// </summary>
        public static void ImportCMSFileByImportList_Data()
        {
            // Same playlist step as ImportCMSFileByImportList. Media items are left untouched.
            if (CmsDataManager.Default.ImportPlayListContentsList.Count > 0)
            {
                CmsDataManager.Default.ImportPlayListContentsList.ForEach(pls =>
                {
                    pls.PlayItemList.ForEach(item =>
                    {
                        //ファイルが存在するか
                        string ThumbnailPath = Path.Combine(ProjectManager.GetInstance().GetThumbnailPath(), $"{item.MediaId}.png");
                        if (File.Exists(item.SourcePath))
                        {
                            // The cached media content is used first, and one is created from the
                            // file only on a miss.
                            var data = CmsDataManager.Default.GetIIATimelineMediaContent(item.MediaId);
                            if (data == null)
                            {
                                data = TimelineService.Instance.CreateMediaContent(item.SourcePath);
                            }

                            // The type is taken from the file, overwriting the imported value.
                            item.ContentsType = MediaFileHelper.ConvertToContentsTypes(data.MediaContentInfo.ContentType);
                            if (item.ContentsType == ContentsTypes.Video && item.DefaultDuration <= 0)
                            {
                                //MediaControlServiceからデータ取得
                                item.DefaultDuration = data.MediaContentInfo.Duration.llDuration / data.MediaContentInfo.Duration.llTimeScale;

                                if (item.Duration > item.DefaultDuration)
                                {
                                    item.Duration = (long)item.DefaultDuration;
                                }
                            }
                            if (CmsDataManager.Default.GetContentThumbnail(item.ContentsId) == null &&
                                CmsDataManager.Default.GetContentThumbnail(item.MediaId) == null)
                            {
                                if (item.ContentsType == ContentsTypes.Video)
                                {
                                    LorviZa.Service.VideoResolution res;
                                    res.Width = 192;
                                    res.Height = 108;

                                    if (File.Exists(ThumbnailPath))
                                    {
                                        CmsDataManager.Default.AddContentThumbnail(item.MediaId, MediaFileHelper.GetThumbnail(ThumbnailPath, 108, 64).bmp);
                                    }
                                    else
                                    {
                                        //使用率設定の格納
                                        var useCode = GlobalSettingModeService.Instance.GlobalSettingModes.PlayListSettingDatas.CodeSettingIsChecked;
                                        if (TimelineService.Instance.CreateMediaContentThumbnail(data.CIntPtr, 5000, ref res, ThumbnailPath, useCode))
                                        {
                                            CmsDataManager.Default.AddContentThumbnail(item.MediaId, MediaFileHelper.GetThumbnail(ThumbnailPath, 108, 64).bmp);
                                        }
                                        else
                                        {
                                            //サムネイルができなかった場合は黒画像を代わりに設定する
                                            CmsDataManager.Default.AddContentThumbnail(item.MediaId, MediaFileHelper.CreateBlackImg(108, 64));
                                        }
                                    }
                                }
                                else
                                {
                                    CmsDataManager.Default.AddContentThumbnail(item.MediaId, MediaFileHelper.GetThumbnail(item.SourcePath, 108, 64).bmp);
                                }
                            }
                        }
                        else
                        {
                            //存在しなかった場合　ロストフラグをtrue
                            item.IsLosed = true;
                            // One lost item marks the whole playlist as lost.
                            pls.IsLosed = true;

                            //サムネイル作成
                            if (CmsDataManager.Default.GetContentThumbnail(item.MediaId) == null && File.Exists(ThumbnailPath))
                            {
                                // A lost item gets only a saved PNG.
                                CmsDataManager.Default.AddContentThumbnail(item.MediaId, MediaFileHelper.GetThumbnail(ThumbnailPath, 108, 64).bmp);
                            }
                        }
                    });
                    // Added after all its items have been updated.
                    CmsDataManager.Default.AddContent(pls);
                });
            }

            // Read after the additions above.
            var playListContents = CmsDataManager.Default.PlayListList;

            CmsDataManager.Default.GroupList.ForEach(group =>
            {
                List<PlayListContents> tempPlayListContents = new List<PlayListContents>();
                group.PlaylistContentsList.ForEach(item =>
                {
                    if (item != null)
                    {
                        var some = playListContents.FirstOrDefault(it => it.ContentsId == item.ContentsId);
                        if (some != null)
                        {
                            tempPlayListContents.Add(some);
                        }
                    }
                });
                // The group now holds only matched instances.
                group.PlaylistContentsList = tempPlayListContents;
            });

            // Imported time tables are added after the playlists.
            List<TimeTableContents> timeTableContentss = CmsDataManager.Default.ImportTimeTableContentsList;
            for (int i = 0; i < timeTableContentss.Count; i++)
            {
                CmsDataManager.Default.AddContent(timeTableContentss[i]);
            }
        }

        /// <summary>
        /// Only the media item rebuild part of ImportCMSFileByImportList.
        /// </summary>
        public static void ImportCMSFileByImportList_UI()
        {
            // The media list is cleared and rebuilt only when there are entries to import.
            if (CmsDataManager.Default.ImportMediaFileOverviewList.Count > 0)
            {
                // All current media items are dropped before the rebuild.
                MediaFileHelper.MediaItemModels.Clear();

                foreach (var fileoverview in CmsDataManager.Default.ImportMediaFileOverviewList)
                {
                    MediaItemModel item = MediaFileHelper.GenerateMediaItemModel(fileoverview, fileoverview.ContentsPath, fileoverview.ContentId, fileoverview.Name);
                    MediaFileHelper.MediaItemModels.Add(item);
                }
            }
        }

        /// <summary>
        /// A null device counts as not supporting HAP.
        /// </summary>
        public static bool FmpSupportHAP(FmpObject fmpObject)
        {
            bool IsSupport = false;
            if (fmpObject != null)
            {
                // The HAP support flag comes from the device's FmpInfo.
                if (fmpObject.FmpInfo.HasHapCodec)
                {
                    IsSupport = true;
                }
            }
            return IsSupport;
        }

        //デバイス
        public static bool IsSDMDevice(string modelName)
        {
            // False unless the name matches exactly.
            bool IsSDM = false;
            // Only these two model names count. The comparison is exact and case-sensitive.
            if (modelName == "ET-FMP20" || modelName == "ET-SBFMP10")
            {
                IsSDM = true;
            }
            return IsSDM;
        }

        //デバイス
        public static bool IsSDMDevice(FmpObject fmpObject)
        {
            // A null device gives false.
            return fmpObject != null ? IsSDMDevice(fmpObject.FmpInfo.ModelName) : default;
        }
        //グループ
        public static bool GroupContainSDM(string groupId)
        {
            // False unless a matching device is found.
            bool IsSdmContain = false;
            // An unknown group id gives false. The scan stops at the first matching device.
            GroupContents group = CmsDataManager.Default.GroupList.FirstOrDefault(g => g.ContentsId == groupId);
            if (group != null)
            {
                // Each device in the group's FmpList is checked in list order.
                foreach (FmpObject item in group.FmpList)
                {
                    if (IsSDMDevice(item))
                    {
                        IsSdmContain = true;
                        break;
                    }
                }
            }
            return IsSdmContain;
        }

        //プレイリスト
        public static bool PlayListContainHAPVideo(string playListId)
        {
            // False for an unknown playlist, a playlist with no movies, or one with no HAP movie.
            bool IsHap = false;
            // The playlist is looked up by ContentsId.
            PlayListContents playList = CmsDataManager.Default.PlayListList.FirstOrDefault(p => p.ContentsId == playListId);

            if (playList != null)
            {
                foreach (PlayItemInformation item in playList.PlayItemList)
                {
                    // Items that are not movies are not checked.
                    if (item.ContentsType == ContentsTypes.Video)
                    {
                        // The item's MediaId is matched against ContentsId in VideoList.
                        VideoContents media = CmsDataManager.Default.VideoList.FirstOrDefault(m => m.ContentsId == item.MediaId);
                        // Only the first video stream's codec is checked, and the scan stops at
                        // the first HAP movie.
                        if (media != null && media.VideoStreamList != null && media.VideoStreamList.Count >= 1 && media.VideoStreamList[0] != null)
                        {
                            // A movie that is not HAP moves the scan on to the next item.
                            if (media.VideoStreamList[0].CodecType != CodecTypes.HAP)
                            {
                                continue;
                            }

                            IsHap = true;
                            break;
                        }
                        else
                        {
                            try
                            {
                                // A movie with no matching media or stream opens the fatal error
                                // dialog. Choosing End shuts the application down, and in every
                                // case the scan stops here.
                                throw new InvalidOperationException("PlayList:" + playList.ContentsName + " PlayItemId:" + item.MediaId + " media is null");
                            }
                            catch (InvalidOperationException ex)
                            {
                                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null,
                                    ErrorCode.C_UnexpectedFatalerrorErrorCode,
                                    LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                                if (result.HasValue)
                                {
                                    if (result == false) { Application.Current.Shutdown(); }
                                }

                                // Logged after the dialog closes, unless the application was shut
                                // down.
                                LogUtils.Error(ex);
                                break;
                            }
                        }
                    }
                }
            }

            return IsHap;
        }

        //スケジュール
        public static bool ScheduleContainHAPVideo(string scheduleId)
        {
            // False for an unknown schedule.
            bool IsHap = false;
            ScheduleContents schedule = CmsDataManager.Default.ScheduleList.FirstOrDefault(s => s.ContentsId == scheduleId);

            if (schedule != null)
            {
                foreach (DayInfoContents dayInfo in schedule.DayInfoList)
                {
                    // Each day info's time table is looked up by its TimeTableId.
                    TimeTableContents timeTable = CmsDataManager.Default.TimeTableList.FirstOrDefault(t => t.ContentsId == dayInfo.TimeTableId);

                    if (timeTable != null)
                    {
                        foreach (PlayListInformation pl in timeTable.PlayListInfoList)
                        {
                            // One HAP playlist in any time table ends both loops. Day infos whose
                            // time table is not found are skipped.
                            if (PlayListContainHAPVideo(pl.PlayListContentId))
                            {
                                IsHap = true;
                                break;
                            }
                        }
                    }

                    // Stops the outer loop as soon as a HAP playlist has been found.
                    if (IsHap)
                    {
                        break;
                    }
                }
            }

            return IsHap;
        }

        /// <summary>
        /// Types not listed here return an empty string.
        /// </summary>
        public static string ConvertCodecName(CodecTypes codecType)
        {
            // Stays empty for codec types that are not listed.
            var codecName = "";
            switch (codecType)
            {
                case CodecTypes.H264:
                    codecName = "H264";
                    break;
                case CodecTypes.HEVC:
                    codecName = "HEVC";
                    break;
                case CodecTypes.HAP:
                    codecName = "HAP";
                    break;
                default:
                    break;
            }
            return codecName;
        }

        public static string GetMediaCodecName(string mediaId)
        {
            var codecName = "";

            // An empty string is returned for unknown ids or non-movie media. For movies, only the
            // first stream's codec is named.
            VideoContents video = CmsDataManager.Default.VideoList.FirstOrDefault(m => m.ContentsId == mediaId);
            // Both a missing id and media that is not a movie give the empty string.
            if (video != null && video.ContentsType == ContentsTypes.Video)
            {
                // The mapping matches ConvertCodecName: H264, HEVC and HAP get names, and any
                // other type stays empty.
                switch (video.VideoStreamList[0].CodecType)
                {
                    case CodecTypes.H264:
                        codecName = "H264";
                        break;
                    case CodecTypes.HEVC:
                        codecName = "HEVC"; ;
                        break;
                    case CodecTypes.HAP:
                        codecName = "HAP";
                        break;
                    default:
                        break;
                }
            }

            return codecName;
        }
        #endregion
    }
}
