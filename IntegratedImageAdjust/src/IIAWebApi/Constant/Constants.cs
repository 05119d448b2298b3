/*
 * Keeps a request-wide static registry of background tasks, plus plain settings classes whose
 * properties start with defaults. AddTask appends a task and drops the oldest once 20 are held.
 * GetTask returns the newest entry matching both id and type. ClearTask removes finished entries
 * and asks running feature-detection tasks to cancel. All three lock on the ApiTasks list itself,
 * so they do not interleave with one another.
 */
using LorviZa.Controller;
using LorviZa.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Linq;
using System.Net.Http;



namespace IIAWebApi.Constant
{
    /// <summary>
    /// Shared static state for all requests; ApiTasks is locked in AddTask, GetTask and
    /// ClearTask.
    /// </summary>
    public class APIManager
    {
        //@接口调用task
		public static List<LorviZa.Model.ContentsOutlineObject> Contents { get; set; } = new List<LorviZa.Model.ContentsOutlineObject>();
		/// <summary>
		/// Kept in insertion order, oldest at index 0. AddTask holds it to at most 20 entries, and
		/// ClearTask prunes it.
		/// </summary>
		public static List<VssTask> ApiTasks { get; set; } = new List<VssTask>();
        public static int CheckEquipmentProcessStatus { get; set; }

        /// <summary>
        /// 背景グリッド撮影task実行リストに登録する
        /// @param addTask
        /// </summary>
        /// <param name="addTask">登録するtask</param>
        /// <returns>登録OKならtrue、NGならfalse</returns>
        public static bool AddTask(VssTask addTask)
		{
			// When 20 tasks are already held, adding one more first removes index 0. For example,
			// a 21st add drops the first task ever added, and the count stays at 20.
			bool result = false;

			// lock
			lock (ApiTasks)
			{
				// 巡回用リストMAX数チェック
				if (ApiTasks.Count >= 20)
				{
					// リスト put 20よりあふれる場合、先頭要素を削除
					ApiTasks.RemoveAt(0);
				}

				// リスト put 巡回用リストに追加
				ApiTasks.Add(addTask);

				result = true;
			}
			// Set to true once the add has run, so a caller that gets past the lock sees true.
			return result;
        }

		/// <summary>
		/// AddTask does not check for duplicate ids, so several entries may share an id and type;
		/// LastOrDefault picks the most recently added one. It returns null when nothing matches,
		/// including when the task has already been evicted.
		/// </summary>
		public static VssTask GetTask(string taskId, VssTaskType taskType)
		{
			VssTask result = null;
			lock(ApiTasks)
			{
				result = ApiTasks.LastOrDefault(task => task.TaskType == taskType && task.TaskId == taskId);
			}
			return result;
		}

		public static bool ClearTask()
        {
			lock (ApiTasks)
			{
			// Walks backwards so that RemoveAt(i) only shifts entries already visited. For
			// example, with three entries where index 2 is Success, index 2 is removed and indices
			// 1 and 0 are still checked.
			for (int i = ApiTasks.Count - 1; i >= 0; i--)
			{
				VssTask task = ApiTasks[i];
				if (task.Status == VssTaskStatus.Success
					|| task.Status == VssTaskStatus.Fail
					|| task.Status == VssTaskStatus.UnauthorizedFail)
				{
					ApiTasks.RemoveAt(i);
				}
                else if (task.TaskType == VssTaskType.FeatureDetection)
                {
                    // An unfinished FeatureDetection task stays in the list; only its controller
                    // is told to cancel. Unfinished tasks of other types are left as they are.
                    task.Controller.CancelDetectGridOnsiteWithCamera();
                }
            }
			}
			// Every call returns true once the loop completes.
			return true;
        }
	}

	/// <summary>
	/// task类
	/// </summary>
	public class VssTask
	{
		/// <summary>
		/// task名称
		/// </summary>
		public VssTaskType TaskType { get; set; }

		/// <summary>
		/// task OFF List索引
		/// </summary>
		public string TaskId { get; set; } = "";

		/// <summary>
		/// task状态
		/// </summary>
		public VssTaskStatus Status { get; set; }

		/// <summary>
		/// 非同期task
		/// </summary>
		public Task TaskObject { get; set; }
        /// <summary>
        /// ClearTask calls the cancel method on this controller for unfinished FeatureDetection
        /// tasks.
        /// </summary>
        public AutoGeoEdgeblendingController Controller { get; set; }
        /// <summary>
        /// What the task found (per-device results), read back by its status route.
        /// </summary>
        public object Results { get; set; }
	}
    public class AppSettings
    {
        public AppConstants AppConstants { get; set; }
        public AppConfig AppConfig { get; set; }
    }

    /// <summary>
    /// 常量类
    /// </summary>
    public class AppConstants
    {
        public string ApplicationUrl { get; set; } = "";
        public ASDevices Devices { get; set; }
        public int Port { get; set; }

        public string DBUri { get; set; } = "";
        public string DefaultFolder { get; set; } = "";
        public string MMCSUser { get; set; } = "";
        public string MMCSPassword { get; set; } = "";
        public string MMCSUri { get; set; } = "";
        public string ServicePassword { get; set; } = "";
    }

    public class AppConfig
    {
        public string VssWebUri { get; set; }

    }

    /// <summary>
    /// 設備類
    /// </summary>
    public class ASDevices
    {
        public List<ASDFmp> Fmps { get; set; } = new List<ASDFmp>();
        public List<ASDProjector> Projectors { get; set; } = new List<ASDProjector>();
        public List<ASDCamera> Cameras { get; set; } = new List<ASDCamera>();
    }

    /// <summary>
    /// FMP類
    /// </summary>
    public class ASDFmp
    {
        public string Ip { get; set; } = "";
        public string UserId { get; set; } = "";
        public string Password { get; set; } = "";
        /// <summary>
        /// Defaults to 1024 when the setting omits a port, as the projector port also does.
        /// </summary>
        public int Port { get; set; } = 1024;
        public List<string> Outputs { get; set; } = new List<string>();
    }

    /// <summary>
    /// プロジェクト類
    /// </summary>
    public class ASDProjector
    {
        public string Ip { get; set; } = "";
        public string UserId { get; set; } = "";
        public string Password { get; set; } = "";
        public int Port { get; set; } = 1024;
    }

    /// <summary>
    /// カメラ類
    /// </summary>
    public class ASDCamera
    {
        public string Ip { get; set; } = "";
        /// <summary>
        /// Camera port defaults to 40000 when not configured.
        /// </summary>
        public int Port { get; set; } = 40000;
    }
}
