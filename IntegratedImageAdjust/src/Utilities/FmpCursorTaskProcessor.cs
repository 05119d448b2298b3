/*
 * Pushes cursor settings to FMP and projector controllers from a single background loop, and sends
 * only the entries that changed since the previous pass. EnqueueData queues a whole list and
 * starts the loop when no task reference is held. Each pass takes only the newest queued list and
 * discards the rest. It compares that list index by index with the list remembered from the
 * previous pass and hands the differing entries to ProcessTaskAsync. The queue, the remembered
 * list, the task reference and the stop source are static and shared by all callers, so
 * ClearAllCursor and StopProcessing affect every later pass.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using LorviZa.Controller;
using LorviZa.Service;
using LorviZa.Views.Pages.Contents;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Threading;

namespace LorviZa.Utilities;

public static class FmpCursorTaskProcessor {
    /// <summary>
    /// Holds whole cursor lists waiting for the loop. Every use of this queue that matters for
    /// ordering is locked, so an Enqueue cannot slip in between the loop's Last() and Clear() and
    /// be dropped unread.
    /// </summary>
    private static ConcurrentQueue<List<OutputCursorInfo>> _taskQueue = new ConcurrentQueue<List<OutputCursorInfo>>();

    /// <summary>
    /// Null means no loop is running. StartProcessing creates a loop only in that case, and
    /// StopProcessing sets it back to null.
    /// </summary>
    private static Task _processingTask;
    private static bool _stopFlag = false;
    private static CancellationTokenSource _stopSource = null;
    private static Stopwatch sw = new Stopwatch();
    private static TimeSpan ts;
    /// <summary>
    /// Baseline for change detection: the complete list from the last pass, not just the entries
    /// that were sent. Null makes the next pass send every entry.
    /// </summary>
    private static List<OutputCursorInfo> latestCursorInfoList = null;

    /// <summary>
    /// Every call also tries to start the loop, so the first enqueue after startup or after
    /// StopProcessing brings the loop up again.
    /// </summary>
    public static void EnqueueData(List<OutputCursorInfo> outputCursorInfoList) {
        lock (_taskQueue) {
            _taskQueue.Enqueue(outputCursorInfoList);
        }

        StartProcessing();
    }

    private static void StartProcessing() {
        if (_processingTask == null) {
            // Kept in a local so the lambda keeps watching this token even after a later
            // StartProcessing replaces _stopSource.
            var stopSource = new CancellationTokenSource();
            _stopSource = stopSource;
            _processingTask = Task.Run(async () => {
                _stopFlag = false;

                while (!stopSource.IsCancellationRequested) {
                    // Only the newest list counts. If three lists arrive between passes, the first
                    // two are cleared unread, and only the third is compared and sent.
                    if (_taskQueue.Count > 0) {
                        List<OutputCursorInfo> tempOutputCursorInfoList;
                        lock (_taskQueue) {
                            tempOutputCursorInfoList = _taskQueue.Last();
                            _taskQueue.Clear();
                        }

                        List<OutputCursorInfo> validInfo = new List<OutputCursorInfo>();
                        // Read once into a local so that a ClearAllCursor during this pass cannot
                        // switch the baseline halfway through the comparison.
                        List<OutputCursorInfo> previousList = latestCursorInfoList;

                        // With no earlier list, or after ClearAllCursor dropped it, every entry is
                        // sent.
                        if (previousList == null || previousList.Count == 0) {
                            validInfo = tempOutputCursorInfoList;
                        }
                        else {
                            // Entries are matched by index, so this expects the new list to be in
                            // the same output order. Entries past the end of the old list are sent.
                            for (int i = 0; i < tempOutputCursorInfoList.Count; i++) {
                                if (i >= previousList.Count) {
                                    validInfo.Add(tempOutputCursorInfoList[i]);
                                    continue;
                                }
                                OutputCursorInfo latestCursorInfo = previousList[i];
                                OutputCursorInfo tempCursorInfo = tempOutputCursorInfoList[i];
                                // A changed cursor count sends the whole entry without comparing
                                // cursors. This also avoids indexing past the end of the shorter
                                // array.
                                if (latestCursorInfo.cursors.Count() != tempCursorInfo.cursors.Count()) {
                                    validInfo.Add(tempCursorInfo);
                                }
                                else {
                                    // isValidSame turns true at the first cursor index whose
                                    // compared fields differ, and the entry is then sent with all
                                    // its cursors.
                                    bool isValidSame = false;
                                    for (int j = 0; j < tempCursorInfo.cursors.Count(); j++) {
                                        IIACameraLinkCursor latestLinkCursor = latestCursorInfo.cursors[j];
                                        IIACameraLinkCursor tempLinkCursor = tempCursorInfo.cursors[j];
                                        // Seven fields are compared. Example: the old cursor 1 is
                                        // at positionX 100 and the new one is at 120, with all
                                        // else equal; the check trips at j = 1 and the entry is
                                        // added to validInfo.
                                        if (latestLinkCursor.isOnOff != tempLinkCursor.isOnOff ||
                                            latestLinkCursor.gridNo != tempLinkCursor.gridNo ||
                                            latestLinkCursor.positionX != tempLinkCursor.positionX ||
                                            latestLinkCursor.positionY != tempLinkCursor.positionY ||
                                            latestLinkCursor.colorR != tempLinkCursor.colorR ||
                                            latestLinkCursor.colorG != tempLinkCursor.colorG ||
                                            latestLinkCursor.colorB != tempLinkCursor.colorB) {
                                            isValidSame = true;
                                            break;
                                        }
                                    }

                                    if (isValidSame) {
                                        validInfo.Add(tempCursorInfo);
                                    }
                                }
                            }
                        }

                        // No controller call is made when nothing changed, but the baseline below
                        // is still updated.
                        if (validInfo.Count > 0) {
                            await ProcessTaskAsync(validInfo);
                        }
                        // Saved only after the send finishes, so the next pass compares against
                        // the list this pass received.
                        latestCursorInfoList = tempOutputCursorInfoList;
                    }
                    // Pauses 10 ms between checks, both after a pass and while the queue is empty.
                    Thread.Sleep(10);
                }
            });
        }
    }

    /// <summary>
    /// Each entry goes to its controller by type. FMP controllers get the output index as an extra
    /// first argument and projector controllers do not. Entries with any other controller type are
    /// skipped. Exceptions are logged per entry, so one failing call does not stop the remaining
    /// entries.
    /// </summary>
    private static async Task ProcessTaskAsync(List<OutputCursorInfo> outputCursorInfoList) {
        foreach (var outputCursorInfo in outputCursorInfoList) {
            if (outputCursorInfo.deviceController is FmpController) {
                FmpController controller = outputCursorInfo.deviceController as FmpController;
                try {
                    if (controller == null) {
                        throw new InvalidOperationException("FmpCursorTaskProcessor.cs ProcessTaskAsync controller is null");
                    }

                    controller.SetDispCursorCameraLink(outputCursorInfo.outputIndex, outputCursorInfo.valueSet, outputCursorInfo.cursors, outputCursorInfo.num);
                }
                catch (Exception ex) {
                    LogUtils.Error(ex, null);
                }
            }
            else if (outputCursorInfo.deviceController is ProjectorController) {
                ProjectorController projectorController = outputCursorInfo.deviceController as ProjectorController;
                try {
                    if (projectorController == null) {
                        throw new InvalidOperationException("FmpCursorTaskProcessor.cs ProcessTaskAsync Projector controller is null");
                    }

                    projectorController.SetDispCursorCameraLink(outputCursorInfo.valueSet, outputCursorInfo.cursors, outputCursorInfo.num);
                }
                catch (Exception ex) {
                    LogUtils.Error(ex, null);
                }
            }
        }
    }

    /// <summary>
    /// Dropping the remembered list makes the next pass send every entry in full. This is how a
    /// full redraw is forced.
    /// </summary>
    public static void ClearAllCursor() {
        if (latestCursorInfoList != null) {
            latestCursorInfoList = null;
        }
    }

    /// <summary>
    /// Clearing the task reference lets the next EnqueueData start a new loop. Each loop checks its
    /// own stop request, so the old loop ends on its next check even after a new loop has started.
    /// </summary>
    public static void StopProcessing() {
        _stopFlag = true;
        _stopSource?.Cancel();
        _processingTask = null;
    }
}
