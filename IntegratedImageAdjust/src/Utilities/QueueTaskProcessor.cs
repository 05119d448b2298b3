/*
 * Runs grid shape updates one after another on a background task. EnqueueData adds a TaskData, an
 * ID plus a VisualShape, and starts a worker when none exists or the last one has finished. The
 * worker drains the queue, skipping any queued update that has a later one with the same StepId.
 * ProcessTaskAsync treats the shape as a rotated rectangle contour, computes contour points and
 * uploads them through GeoObjFileUtils. An empty StepId updates every projector layout of the
 * content area; otherwise one grid is uploaded under the shape's Id.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace LorviZa.Utilities
{
    /// <summary>
    /// キューシステムを管理するクラス
    /// </summary>
    public static class QueueTaskProcessor
    {
        /// <summary>
        /// グリッドを順番に更新する（グリッドID, グリッドロケーション）
        /// </summary>
        private static readonly ConcurrentQueue<TaskData> _taskQueue = new ConcurrentQueue<TaskData>();
        /// <summary>
        /// This is the StepId of the last shape processed.
        /// </summary>
        public static string tqId = "";
        /// <summary>
        /// タスク
        /// </summary>
        static Task? _processingTask = null;

        /// <summary>
        /// タスクのキューの定義
        /// </summary>
        public class TaskData
        {
            public string Id { get; set; }

            public VisualShape VisualShape { get; set; }

            public TaskData(string id, VisualShape visualShape)
            {
                this.Id = id;
                this.VisualShape = visualShape;
            }
        }

        /// <summary>
        /// グリッドを更新するデータを追加
        /// </summary>
        public static void EnqueueData(TaskData taskData)
        {
            // No lock is needed here: the only consumer dequeues with TryDequeue, which is atomic
            // on ConcurrentQueue.
            _taskQueue.Enqueue(taskData);

            StartProcessing();
        }

        /// <summary>
        /// グリッド更新する処理
        /// </summary>
        private static void StartProcessing()
        {
            // A worker exits as soon as the queue is empty, so a completed task is treated like no
            // task and a new one is started.
            if (_processingTask is null || _processingTask.IsCompleted)
            {
                _processingTask = Task.Run(async () =>
                {
                    // 待機中のタスクがある限り実行
                    while (!_taskQueue.IsEmpty)
                    {
                        // Only the newest item is processed unconditionally. Older items are still
                        // run unless a newer item for the same StepId is queued, so updates for
                        // other grids are not lost.
                        while (_taskQueue.Count > 1)
                        {
                            // 最新以外のタスクは削除する

                            // 次のタスクを取る
                            TaskData? discardTaskData;
                            // For example, with the queue [A(step1), B(step2), C(step1)], A is
                            // dropped because C shares step1. B is processed because no later
                            // step2 is queued, and C is then handled as the newest item.
                            _taskQueue.TryDequeue(out discardTaskData);

                            if (discardTaskData is not null)
                            {
                                // Uses string.Equals, so two shapes whose StepId is null count as
                                // the same step and the older one is dropped.
                                if (!_taskQueue.Any(t => string.Equals(t.VisualShape.StepId, discardTaskData.VisualShape.StepId))) {
                                    await ProcessTaskAsync(discardTaskData);
                                }
                            }
                        }

                        // 次のタスクを取る
                        TaskData? taskData;
                        if (_taskQueue.TryDequeue(out taskData))
                        {
                            // tqId is set only for the item taken here, not for the older items
                            // processed in the inner loop.
                            tqId = taskData.VisualShape.StepId;
                            await ProcessTaskAsync(taskData);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// パラメータを公開する
        /// </summary>
        /// <param name="taskData"></param>
        /// <returns></returns>
        public static async Task ProcessTaskAsync(TaskData taskData)
        {
            if (taskData is null)
            {
                return;
            }

            bool bHorz = false;
            bool bVert = false;
            // A shape of any other type throws here. Inside Task.Run this faults the worker and
            // ends the loop, and a later EnqueueData starts a new worker because the task counts
            // as completed.
            VisualRotatedRectangleContour visualRotatedRectangleContour = (VisualRotatedRectangleContour)taskData.VisualShape;
            // ScaleTransformType 0 means no flip, 1 horizontal, 2 vertical and 3 both. Any other
            // value leaves both flags false, the same as 0.
            if (visualRotatedRectangleContour.ScaleTransformType == 0)
            {
                bHorz = false;
                bVert = false;
            }
            else if (visualRotatedRectangleContour.ScaleTransformType == 1)
            {
                bHorz = true;
                bVert = false;
            }
            else if (visualRotatedRectangleContour.ScaleTransformType == 2)
            {
                bHorz = false;
                bVert = true;
            }
            else if (visualRotatedRectangleContour.ScaleTransformType == 3)
            {
                bHorz = true;
                bVert = true;
            }

            // The master object is cast directly. An ID that is not found gives null, and the
            // first member access below then throws.
            LorviZa.Model.ContentsOutlineObject contentsOutlineObject =
                (LorviZa.Model.ContentsOutlineObject)IIAController.Controller.MasterDataManager.Default.GetObject(
                    visualRotatedRectangleContour.ObjectId);

            // Gridを更新対象にする場合
            if (string.IsNullOrEmpty(taskData.VisualShape.StepId))
            {
                // 全グリッド時
                for (int i = 0; i < contentsOutlineObject.PjLayoutInfo.PjLayoutList.Count; i++)
                {
                    var pjLayout = contentsOutlineObject.PjLayoutInfo.PjLayoutList[i];
                    // Widths and heights are truncated by the int cast, so 1919.6 becomes 1919.
                    var contourGridPointVt = ContourUtil.CreateContourGridPoint(
                        new System.Windows.Point(pjLayout.StartX, pjLayout.StartY),
                        (int)pjLayout.LayoutWidth,
                        (int)pjLayout.LayoutHeight,
                        pjLayout.Rotation,
                        pjLayout.Center);
                    Point[] pointVts = ContourUtil.CalculateContourPoinVt(
                        new System.Windows.Point(visualRotatedRectangleContour.Point1.X, visualRotatedRectangleContour.Point1.Y),
                        (int)visualRotatedRectangleContour.Width,
                        (int)visualRotatedRectangleContour.Height,
                        visualRotatedRectangleContour.RotateAngle,
                        bHorz,
                        bVert,
                        contourGridPointVt,
                        visualRotatedRectangleContour.Center);

                    // アップロードまで
                    LorviZa.Controller.GeoObjFileUtils.UpLoadAllContentsObjFile(contentsOutlineObject, pjLayout.ObjId, pointVts);
                }
            }
            else
            {
                // 一枚のグリッドだけ更新時
                var contourGridPointVt = ContourUtil.CreateContourGridPoint(
                    new System.Windows.Point(visualRotatedRectangleContour.Point1.X, visualRotatedRectangleContour.Point1.Y),
                    (int)visualRotatedRectangleContour.Width,
                    (int)visualRotatedRectangleContour.Height,
                    visualRotatedRectangleContour.RotateAngle,
                    visualRotatedRectangleContour.Center);
                var pointVts = ContourUtil.CalculateContourPoinVt(
                    new System.Windows.Point(contentsOutlineObject.PjLayoutInfo.ContentsStartX, contentsOutlineObject.PjLayoutInfo.ContentsStartY),
                    (int)contentsOutlineObject.PjLayoutInfo.ContentsLayoutWidth,
                    (int)contentsOutlineObject.PjLayoutInfo.ContentsLayoutHeight,
                    contentsOutlineObject.PjLayoutInfo.ContentsRotation,
                    bHorz,
                    bVert,
                    contourGridPointVt,
                    contentsOutlineObject.PjLayoutInfo.ContentsCenter);

                // アップロードまで
                LorviZa.Controller.GeoObjFileUtils.UpLoadAllContentsObjFile(contentsOutlineObject, taskData.VisualShape.Id, pointVts);
            }
        }

        /// <summary>
        /// グリッド更新する処理を停止
        /// </summary>
        public static void StopProcessing()
        {
            // Only clears the reference. A loop already running continues until the queue is
            // empty, and the next EnqueueData starts a new worker.
            _processingTask = null;
        }
    }
}
