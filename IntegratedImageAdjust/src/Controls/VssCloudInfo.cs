using CommunityToolkit.Mvvm.ComponentModel;
using static System.Net.Mime.MediaTypeNames;

namespace LorviZa.Controls
{
    /// <summary>
    /// SingletonをObservableObjectとして実装
    /// </summary>
    public partial class VssCloudInfo : ObservableRecipient
    {
		/// <summary>
		/// IsLoggedIn プロパティを作成
		/// </summary>
		[ObservableProperty]
		private bool _IsLoggedIn;

		/// <summary>
		/// AccountText プロパティを作成
		/// </summary>
		[ObservableProperty]
		private string _AccountText = "";

		/// <summary>
		/// StorageText プロパティを作成
		/// </summary>
		[ObservableProperty]
		private string _StorageText = "";

		/// <summary>
		/// IsHide プロパティを作成
		/// </summary>
		[ObservableProperty]
		private bool _IsHide = true;

		/// <summary>
		/// Created lazily on the first read of Instance. All callers then share one object, so
		/// login state and texts are the same in every view that binds to it.
		/// </summary>
		private static VssCloudInfo _instance;

		/// <summary>
		/// インスタンスの取得処理
		/// </summary>
		public static VssCloudInfo Instance
        {
            // Creates the instance only when none exists yet; every later read returns that same
            // object.
            get => _instance ?? (_instance = new VssCloudInfo());
        }
    }
}
