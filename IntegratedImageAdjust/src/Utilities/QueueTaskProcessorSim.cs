/*
 * Runs shape edits one at a time on a background task: EnqueueData adds an edit to a concurrent
 * queue and starts a worker when none is running. The worker drains the queue, skips any edit
 * whose StepId still has a newer edit queued, and records the StepId of the final edit it takes in
 * tqId. Each processed edit is treated as a rotated rectangle. Its flip mode becomes two mirror
 * flags, its owning object is fetched from MasterDataManager, and ContourUtil combines the
 * rectangle with the owner's layout before GeoObjFileUtils uploads the resulting points.
 */
using IIAController;
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Utilities;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Threading.Tasks;

namespace LorviZa.Utilities
{
    public static class QueueTaskProcessorSim
    {
        /// <summary>
        /// One queued edit: the shape to upload, together with an identifier.
        /// </summary>
        public class TaskData
        {
            public string Id { get; set; }
            public VisualShape VisualShape { get; set; }

            public TaskData(string id, VisualShape visualShape)
            {
                Id = id;
                VisualShape = visualShape;
            }
        }

        /// <summary>
        /// This queue is shared by callers of EnqueueData and the worker task, and ConcurrentQueue
        /// lets edits be enqueued while the worker dequeues.
        /// </summary>
        private static ConcurrentQueue<TaskData> _taskQueue = new ConcurrentQueue<TaskData>();
        /// <summary>
        /// Holds the worker task; StartProcessing starts a new one only when this is null or has
        /// completed.
        /// </summary>
        public static Task _processingTask;
        /// <summary>
        /// Holds the StepId of the most recent edit taken as the last item in the queue, and starts
        /// empty.
        /// </summary>
        public static string tqId = "";

        public static void EnqueueData(TaskData taskData)
        {
            _taskQueue.Enqueue(taskData);
            StartProcessing();
        }

        private static void StartProcessing()
        {
            // A worker that is still running is reused so edits are handled in order, and a
            // finished worker is replaced.
            if (_processingTask == null || _processingTask.IsCompleted)
            {
                _processingTask = Task.Run(async () =>
                {
                    // 等待所有任务处理完成
                    while (!_taskQueue.IsEmpty)
                    {
                        // 处理 ProcessTaskAsync 倒数几次，处理回检测区域时 移动结果 和 放大缩小 隔太久了没处理
                        while (_taskQueue.Count > 1)
                        { 
                            // While more than one edit is waiting, older edits are drained first;
                            // an edit is dropped only when a newer edit for the same StepId is
                            // still queued.
                            _taskQueue.TryDequeue(out TaskData pp);
                            if (pp != null)
                            {
                                // string.Equals also matches two null StepIds. Example: for the
                                // queue A1, B1, A2, C1, A1 is dropped because A2 remains, B1 and
                                // A2 are processed, and C1 is taken as the last item.
                                if (!_taskQueue.Any(t => string.Equals(t.VisualShape.StepId, pp.VisualShape.StepId)))
                                {
                                    await ProcessTaskAsync(pp);
                                }
                            }
                        }
                        // The last queued edit is always processed, and its StepId becomes tqId.
                        if (_taskQueue.TryDequeue(out TaskData taskData))
                        { 
                            // Set before processing starts, so tqId names the step being applied
                            // while its upload runs.
                            tqId = taskData.VisualShape.StepId;
                            await ProcessTaskAsync(taskData); // 处理单个任务
                        }
                    }
                });
            }
        }
        private static async Task ProcessTaskAsync(TaskData taskData)
        {
            if (taskData == null)
            {
                return;
            }
            // 初始化水平和垂直镜像标志
            bool isHorizontalMirror = false;
            bool isVerticalMirror = false;
            // This is a direct cast: a shape of another type throws InvalidCastException here, and
            // a null shape yields null.
            VisualRotatedRectangleContourSim visualRotatedRectangleContour = (VisualRotatedRectangleContourSim)taskData.VisualShape;
            if (visualRotatedRectangleContour != null)
            {
                // None leaves both flags false, FlipHorizontal sets horizontal, FlipVertical sets
                // vertical and FlipBothVertically sets both; any other value keeps both false.
                if (visualRotatedRectangleContour.ScaleTransformType == ScaleTransformTypeEnum.None)
                {
                    isHorizontalMirror = false;
                    isVerticalMirror = false;
                }
                if (visualRotatedRectangleContour.ScaleTransformType == ScaleTransformTypeEnum.FlipHorizontal)
                {
                    isHorizontalMirror = true;
                    isVerticalMirror = false;
                }
                if (visualRotatedRectangleContour.ScaleTransformType == ScaleTransformTypeEnum.FlipVertical)
                {
                    isHorizontalMirror = false;
                    isVerticalMirror = true;
                }
                if (visualRotatedRectangleContour.ScaleTransformType == ScaleTransformTypeEnum.FlipBothVertically)
                {
                    isHorizontalMirror = true;
                    isVerticalMirror = true;
                }
            }

            var parentObject = (ContentsOutlineSimObject)MasterDataManager.Default.GetObject(visualRotatedRectangleContour.ObjectId);
            // An edit without a StepId is applied to every layout entry of the owning object, with
            // one upload per entry's ObjId.
            if (string.IsNullOrEmpty(taskData.VisualShape.StepId))
            {
                for (int index = 0; index < parentObject.PjLayoutInfo.PjLayoutList.Count; index++)
                {
                    var item = parentObject.PjLayoutInfo.PjLayoutList[index];
                    var contour = ContourUtil.CreateContourGridPoint(new Point(item.StartX, item.StartY), (int)item.LayoutWidth, (int)item.LayoutHeight, item.Rotation, item.Center);
                    // The roles swap between the branches. Here the layout entry supplies the
                    // grid, and the edit's rectangle is passed with the mirror flags. In the other
                    // branch the edit supplies the grid, and the object's contents layout is
                    // passed with the flags.
                    var pv = ContourUtil.CalculateContourPoinVt(new Point(visualRotatedRectangleContour.Point1.X, visualRotatedRectangleContour.Point1.Y), (int)visualRotatedRectangleContour.Width, (int)visualRotatedRectangleContour.Height, visualRotatedRectangleContour.RotateAngle, isHorizontalMirror, isVerticalMirror, contour, visualRotatedRectangleContour.Center);
                    GeoObjFileUtils.UpLoadAllContentsObjFileSim(parentObject, item.ObjId, pv);
                }
            }
            else
            {
                var contour = ContourUtil.CreateContourGridPoint(new Point(visualRotatedRectangleContour.Point1.X, visualRotatedRectangleContour.Point1.Y), (int)visualRotatedRectangleContour.Width, (int)visualRotatedRectangleContour.Height, visualRotatedRectangleContour.RotateAngle, visualRotatedRectangleContour.Center);
                var pv = ContourUtil.CalculateContourPoinVt(new Point(parentObject.PjLayoutInfo.ContentsStartX, parentObject.PjLayoutInfo.ContentsStartY), (int)parentObject.PjLayoutInfo.ContentsLayoutWidth, (int)parentObject.PjLayoutInfo.ContentsLayoutHeight, parentObject.PjLayoutInfo.ContentsRotation, isHorizontalMirror, isVerticalMirror, contour, parentObject.PjLayoutInfo.ContentsCenter);
                // This upload is keyed by the shape's Id rather than by an ObjId from the layout
                // list.
                GeoObjFileUtils.UpLoadAllContentsObjFileSim(parentObject, taskData.VisualShape.Id, pv);
            }
        }
        public static void StopProcessing()
        {
            // Clears the stored reference without waiting for the current worker, so the next
            // EnqueueData starts a fresh worker.
            _processingTask = null;
        }
    }
}
