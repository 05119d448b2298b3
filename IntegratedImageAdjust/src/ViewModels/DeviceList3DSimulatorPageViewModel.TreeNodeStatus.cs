using CommunityToolkit.Mvvm.ComponentModel;
using GarvoLio.Enumeration;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace LorviZa.ViewModels
{
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        #region 父子級聯類
        public partial class TreeNodeViewModel : ObservableObject
        {
            /// <summary>
            /// パワーステータスを表示するかを示す値を取得または設定
            /// </summary>
            [ObservableProperty]
            private bool _showPowerIcon = false;

            /// <summary>
            /// 接続ステータスを表示するかを示す値を取得または設定
            /// </summary>
            [ObservableProperty]
            private bool _showConnectIcon = false;
            /// <summary>
            /// シャッターステータスを表示するかを示す値を取得または設定
            /// </summary>
            [ObservableProperty]
            private bool _showShutterIcon = false;
            /// <summary>
            /// アラートステータスを表示するかを示す値を取得または設定
            /// </summary>
            [ObservableProperty]
            private bool _showWarningIcon = false;
            /// <summary>
            /// インフォステータスを表示するかを示す値を取得または設定
            /// </summary>
            [ObservableProperty]
            private bool _showInfoIcon = false;
            /// <summary>
            /// IsSelectを示す値を取得または設定
            /// </summary>
            [ObservableProperty]
            private bool _isSelect = false;
            /// <summary>
            /// デバイスの非表示ステータスを取得または設定
            /// </summary>
            [ObservableProperty]
            private bool _isHide = false;
            /// <summary>
            /// デバイスのロックステータスを取得または設定
            /// </summary>
            [ObservableProperty]
            private bool _isLock = false;
            /// <summary>
            /// デバイスの現在選択を取得または設定
            /// </summary>
            [ObservableProperty]
            private bool _isCurrentSelected;
            /// <summary>
            /// デバイスの自動展開を取得または設定
            /// </summary>
            [ObservableProperty]
            private bool _isExpaned = false;
#if false // duplicate piece: the copy built is in DeviceList3DSimulatorPageViewModel.TreeNodeMenu.cs
            /// <summary>
            /// DeviceType
            /// </summary>
            [ObservableProperty]
            public ObjectTypes _deviceType;
            /// <summary>
            /// StructureType
            /// </summary>
            [ObservableProperty]
            public StructureTypes _structureType;
#endif
            /// <summary>
            /// 新增表示
            /// </summary>
            [ObservableProperty]
            private bool _isAddSibiling;
            /// <summary>
            /// 新增表示
            /// </summary>
            [ObservableProperty]
            private bool _isAddSub;
            /// <summary>
            /// 排序
            /// </summary>
            [ObservableProperty]
            private int _sortIndex;
            /// <summary>
            /// 层级最大值记录
            /// </summary>
            [ObservableProperty]
            private int _levelIndex;
            /// <summary>
            /// 设备状态
            /// </summary>
            [ObservableProperty]
            private int _deviceStatus;
            /// <summary>
            /// 右键菜单打开状态
            /// </summary>
            [ObservableProperty]
            private bool _isContentMenuOpened;

            /// <summary>
            /// ペアリング機能を取得
            /// </summary>
            [ObservableProperty]
            private bool _isSupportPairing;

            /// <summary>
            /// プロジェクター情報：ペアリングのOnOff
            /// </summary>
            [ObservableProperty]
            private bool _pairingIsEnabled;

            /// <summary>
            /// プロジェクター情報：ペアリング種別
            /// </summary>
            [ObservableProperty]
            private PairingTypes _pairingType;

            /// <summary>
            /// SEシステムかどうか判断結果
            /// </summary>
            [ObservableProperty]
            private TreeTypes _treeType;

            /// <summary>
            /// ﾃﾞﾊﾞｲｽ固有ID
            /// </summary>
            public string? ObjectID { get; set; }
            /// <summary>
            /// ツリーノードID
            /// </summary>
            public string? TreeNodeId { get; set; }
            /// <summary>
            /// Child nodes of this node; it is nullable with no initializer, so a leaf or a freshly
            /// built node may hold null rather than an empty collection, and callers walking the
            /// tree must check for both.
            /// </summary>
            public ObservableCollection<TreeNodeViewModel>? ChildDevice { get; set; }

            /// <summary>
            /// Plain field, not an [ObservableProperty] like the other node flags, so assigning
            /// IsCollect raises no PropertyChanged and a bound view keeps showing the old value
            /// until it re-reads the node.
            /// </summary>
            private bool isCollect;
            /// <summary>
            /// フォルダー内にあるデバイスが集約されかどうか
            /// </summary>
            public bool IsCollect
            {
                // Returns the stored flag unchanged; nothing here derives it from the contents of
                // ChildDevice, so it only reflects whatever the last setter wrote.
                get { return isCollect; }
                // Stores the value with no change notification and no check against the current
                // value, so repeated or identical writes are silent.
                set { isCollect = value; }
            }
        }
        #endregion 父子級聯類

        #region Proerty/Event
        /// <summary>
        /// デバイスのツリービューコレクション
        /// </summary>
        [ObservableProperty]
        public static ObservableCollection<TreeNodeViewModel> _deviceCollection = new();
        #endregion

        #region Scene属性/事件
        /// <summary>
        /// プロジェクトタイトルの非表示チェックボックスボタン前景
        /// </summary>
        [ObservableProperty]
        public new SolidColorBrush _isSceneClick;
        /// <summary>
        /// 新規Scene追加機能の有効を取得または設定することを示す値
        /// </summary>
        [ObservableProperty]
        public new bool _canPerspectiveEditEnabled;
        /// <summary>
        /// SceneItemsList
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<SceneItem> _sceneItemsList = new ObservableCollection<SceneItem>();
        /// <summary>
        /// Sceneの有効
        /// </summary>
        [ObservableProperty]
        public bool _sceneIsEnabled;
        /// <summary>
        /// Sortの有効
        /// </summary>
        [ObservableProperty]
        public bool _sortIsEnabled;
        #endregion
    }
}
