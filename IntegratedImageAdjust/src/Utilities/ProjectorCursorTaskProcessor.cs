/*
 * Sends projector cursor updates from a single background worker. EnqueueData queues one list of
 * per-projector OutputCursorInfo and starts the worker if none exists. The worker polls every 10
 * ms, takes only the newest queued list and drops older ones. It compares that list index by index
 * with the previous one, so that only changed cursors are sent. Each resulting entry is pushed to
 * its projector controller on its own pool task, and the worker waits for all of them before
 * polling again. StopProcessing cancels the worker and clears it, so the next EnqueueData starts a
 * fresh one with no previous list to compare against.
 */
using LorviZa.Service;
using LorviZa.Views.Pages.Contents;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace LorviZa.Utilities
{
    public static class ProjectorCursorTaskProcessor
    {
        /// <summary>
        /// カーソルを更新するデータのキュー
        /// </summary>
        private static readonly ConcurrentQueue<List<OutputCursorInfo>> _taskQueue = new ConcurrentQueue<List<OutputCursorInfo>>();
        /// <summary>
        /// タスク
        /// </summary>
        static Task? _processingTask = null;
        /// <summary>
        /// スレットセーフのフラグ
        /// </summary>
        private static bool _stopFlag = false;
        /// <summary>
        /// 現在のワーカーの停止要求
        /// </summary>
        private static CancellationTokenSource? _stopSource = null;

        private static Stopwatch sw = new Stopwatch();
        private static TimeSpan ts;

        /// <summary>
        /// カーソルを更新するデータを追加
        /// </summary>
        public static void EnqueueData(List<OutputCursorInfo> outputCursorInfoList)
        {
            // The lock pairs with the worker's Last-then-Clear. Those two calls are not atomic
            // together, and without it a list enqueued between them would be discarded unseen.
            lock (_taskQueue)
            {
                _taskQueue.Enqueue(outputCursorInfoList);
            }

            // Called on every enqueue, but a worker starts only while _processingTask is null.
            StartProcessing();
        }

        /// <summary>
        /// カーソルを更新する処理
        /// </summary>
        private static void StartProcessing()
        {
            if (_processingTask is null)
            {
                // The token source is captured locally, so each worker keeps watching its own
                // token even after _stopSource is replaced for a later worker.
                var stopSource = new CancellationTokenSource();
                _stopSource = stopSource;
                _processingTask = Task.Run(async () =>
                {
                    // Starts as null, so the first batch a worker handles is sent unfiltered.
                    List<OutputCursorInfo>? lastOutputCursorInfoList = null;

                    _stopFlag = false;

                    while (!stopSource.IsCancellationRequested)
                    {
                        if (_taskQueue.Count > 0)
                        {
                            List<OutputCursorInfo> tempOutputCursorInfoList;

                            lock (_taskQueue)
                            {
                                // Only the newest list is kept. For example, if three lists arrive
                                // between polls, the first two are dropped and only the third is
                                // compared and sent.
                                tempOutputCursorInfoList = _taskQueue.Last();
                                _taskQueue.Clear();
                            }

                            List<OutputCursorInfo> myOutputCursorInfoList = new List<OutputCursorInfo>();

                            if (lastOutputCursorInfoList is null)
                            {
                                myOutputCursorInfoList = tempOutputCursorInfoList;
                            }
                            else
                            {
                                for (var idx = 0; idx < tempOutputCursorInfoList.Count; idx++)
                                {
                                    // Entries beyond the length of the previous list have nothing
                                    // to compare against and are sent in full.
                                    if (idx >= lastOutputCursorInfoList.Count)
                                    {
                                        // 前回データが無い場合はそのまま出力
                                        myOutputCursorInfoList.Add(tempOutputCursorInfoList[idx]);
                                        continue;
                                    }

                                    var lastOutputCursorInfo = lastOutputCursorInfoList[idx];
                                    var myOutputCursorInfo = tempOutputCursorInfoList[idx];

                                    var outputCursorInfo = new OutputCursorInfo();

                                    int j = 0;
                                    // The array is sized for all cursors, but changed ones are
                                    // packed from index 0 and num is set to how many changed. For
                                    // example, 4 cursors with only the third and fourth changed
                                    // give cursors[0] and cursors[1] filled and num = 2.
                                    outputCursorInfo.cursors = new IIACameraLinkCursor[myOutputCursorInfo.cursors.Count()];

                                    // A change in cursor count sends the whole entry unfiltered.
                                    if (lastOutputCursorInfo.cursors.Count() != myOutputCursorInfo.cursors.Count())
                                    {
                                        myOutputCursorInfoList.Add(myOutputCursorInfo);
                                    }
                                    else
                                    {
                                        bool isdiff = false;
                                        for (var curidx = 0; curidx < myOutputCursorInfo.cursors.Count(); curidx++)
                                        {
                                            // 前回と違う時だけ出力
                                            var lastvalue = lastOutputCursorInfo.cursors[curidx];
                                            var myvalue = myOutputCursorInfo.cursors[curidx];
                                            // A cursor counts as changed if any of on/off, grid
                                            // number, X, Y or the RGB components differ.
                                            if (lastvalue.isOnOff != myvalue.isOnOff ||
                                                lastvalue.gridNo != myvalue.gridNo ||
                                                lastvalue.positionX != myvalue.positionX ||
                                                lastvalue.positionY != myvalue.positionY ||
                                                lastvalue.colorR != myvalue.colorR ||
                                                lastvalue.colorG != myvalue.colorG ||
                                                lastvalue.colorB != myvalue.colorB)
                                            {
                                                isdiff = true;
                                                outputCursorInfo.cursors[j++] = myvalue;
                                            }
                                        }

                                        // A projector whose cursors are all unchanged gets no
                                        // entry, and therefore no call, in this round.
                                        if (isdiff)
                                        {
                                            // 違うグリッドが存在する場合のみ
                                            outputCursorInfo.valueSet = myOutputCursorInfo.valueSet;
                                            outputCursorInfo.deviceController = myOutputCursorInfo.deviceController;
                                            outputCursorInfo.pjController = myOutputCursorInfo.pjController;
                                            outputCursorInfo.num = (uint)j;
                                            outputCursorInfo.gridLineColor = myOutputCursorInfo.gridLineColor;

                                            myOutputCursorInfoList.Add(outputCursorInfo);
                                        }
                                    }
                                }
                            }

                            // 実行するタスクが存在する場合のみ実行する
                            if (myOutputCursorInfoList.Count > 0)
                            {
                                // カーソル更新開始
                                await ProcessTaskAsync(myOutputCursorInfoList);
                            }

                            // 今回データの保存
                            lastOutputCursorInfoList = tempOutputCursorInfoList;
                        }

                        // 短い時間待機
                        Thread.Sleep(10);
                    }
                });
            }
        }

        /// <summary>
        /// Starts one pool task per projector entry so that projectors are updated in parallel.
        /// WaitAll blocks until every one has finished.
        /// </summary>
        private static async Task ProcessTaskAsync(List<OutputCursorInfo> outputCursorInfoList)
        {
            List<Task> taskList = new List<Task>();

            foreach (var outputCursorInfo in outputCursorInfoList)
            {
                taskList.Add(Task.Run(() =>
                {
                    outputCursorInfo.pjController.SetProjectorDispCursorCameraLink(outputCursorInfo.valueSet, outputCursorInfo.cursors, outputCursorInfo.num);
                }));
            }

            try
            {
                Task.WaitAll(taskList.ToArray());
            }
            catch (AggregateException ex)
            {
                Debug.WriteLine(ex);
            }
        }

        public static void StopProcessing()
        {
            _stopFlag = true;
            // Cancellation ends the loop at its next check, after any send already in progress.
            // Lists still queued remain and are picked up by the next worker.
            _stopSource?.Cancel();
            // Clearing the reference lets the next EnqueueData start a new worker. That worker has
            // no baseline, so its first list is sent in full.
            _processingTask = null;
        }
    }
}
