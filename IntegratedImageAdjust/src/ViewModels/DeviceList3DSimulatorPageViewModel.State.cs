/*
 * Holds the fields that the partial pieces of the device tree view model share: the selected and
 * menu-target ids, the right-click, paste and pairing flags, the callbacks and events for the
 * page, the wait handles and the properties the view binds to.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using GarvoLio.Data;
using LorviZa.CommunicationMsg;
using LorviZa.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace LorviZa.ViewModels
{
    /// <summary>
    /// The state of the 3D simulation device tree that its pieces use and none declares.
    /// </summary>
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// ツリーノードに対する右クリックメニューの操作
        /// </summary>
        public enum TreeNodeOperation
        {
            /// <summary>
            /// Copy is 0, Delete 1 and ShowHide 2 by declaration order, so reordering them changes
            /// any numeric value that is stored or compared.
            /// </summary>
            Copy,
            Delete,
            ShowHide,
        }

        #region Event
        /// <summary>
        /// Shift+クリックの範囲選択の起点を更新する（ページが設定する）
        /// </summary>
        public Action<TreeNodeViewModel> UpdateShiftAnchorNode;

        /// <summary>
        /// ツリーのスクロール位置を直す（ページが設定する）
        /// </summary>
        public Action ChangeScrollVerticalOffsetEvent;

        /// <summary>
        /// ノードを追加し終えたとき
        /// </summary>
        public event Action<List<TreeNodeViewModel>> NodeAddedCompleted;

        /// <summary>
        /// 貼り付けたノードを追加し終えたとき
        /// </summary>
        public event Action<TreeNodeViewModel> PasteNodeAddedCompleted;

        /// <summary>
        /// ツリーの表示種類（TreeRadioType）を切り替えたとき
        /// </summary>
        public event Action UpdateTreeRadio;
        #endregion

        /// <summary>
        /// Unity 側とやり取りするオブジェクト更新メッセージ
        /// </summary>
        private UpdateObjectMsg updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();

        /// <summary>
        /// Unity 側に送る表示設定（編集モード・視点・名前表示）
        /// </summary>
        private DeviceList3DSimulatorObject _deviceList3DSimulatObjec = new DeviceList3DSimulatorObject();

        /// <summary>
        /// Selected node id list
        /// </summary>
        public List<string> ListSelected = new List<string>();

        /// <summary>
        /// 右クリックメニューを開いたときの選択（メニューの操作対象）
        /// </summary>
        private List<string> TempListSelected = new List<string>();

        private string _selectedNodeId;
        /// <summary>
        /// SelectedChangedNoMessage sets this to the node's ObjectID when one node is selected; a
        /// null node (several or none selected) leaves the previous id in place.
        /// </summary>
        private string _selectedObjId;
        private string _contentMenuSelectedObjId;
        private string SelectTreeNodeId;

        /// <summary>
        /// ツリーの表示種類（0, 1, 2）
        /// </summary>
        public int TreeRadioType;

        public bool HasSecondLevel;
        public bool IsDelete;
        public bool IsNotDelete;
        public bool IsPairingClick;

        private bool isRightClickMultiSelect;
        private bool isRightClickUnSelectedCollection;
        private bool isRightClickUnSelectedDimensionCollection;
        public bool isPaste;
        private int PasteCount;
        private int PasteIndex;
        private bool isContentAreaPairing;
        private bool _isMoving;
        private bool _statusChkSkipFlg;
        /// <summary>
        /// Starts true, unlike the other flags here, which start false.
        /// </summary>
        private bool _addSceneIsEnabled = true;

        /// <summary>
        /// 選択処理を一度に 1 つだけ走らせる
        /// </summary>
        private readonly SemaphoreSlim _selectionLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// 再生中のシーンリスト（再生が終わると null に戻る）
        /// </summary>
        private Task PlaySceneListTask;

        /// <summary>
        /// AR シーン再生・ツールバー選択の完了を待つ側に知らせる
        /// </summary>
        private AutoResetEvent ARScenePlay = new AutoResetEvent(false);
        /// <summary>
        /// Starts null, whereas ARScenePlay is created here unsignalled; an instance must be
        /// assigned before Set or WaitOne is called on this one.
        /// </summary>
        private AutoResetEvent ARToolbarSelect;

        /// <summary>
        /// The toolkit generates a public CanEnable property from this field that raises
        /// PropertyChanged on change; each field marked this way below works the same. It starts
        /// true.
        /// </summary>
        [ObservableProperty]
        private bool _canEnable = true;

        [ObservableProperty]
        private bool _treeViewTopEnable = true;

        [ObservableProperty]
        private bool _viewSetEnable = true;

        /// <summary>
        /// Starts false, as do the stack control, test pattern and play content flags below.
        /// </summary>
        [ObservableProperty]
        private bool _imageControlEnable;

        [ObservableProperty]
        private bool _stackControlEnable;

        /// <summary>
        /// Starts empty; adding items raises CollectionChanged, while assigning a new collection
        /// goes through the generated StackList setter.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<string> _stackList = new ObservableCollection<string>();

        /// <summary>
        /// Starts at 0, and nothing here keeps it within StackList's count, so with an empty list
        /// it points at no item.
        /// </summary>
        [ObservableProperty]
        private int _selectedStackIndex;

        [ObservableProperty]
        private bool _showTestPattern;

        [ObservableProperty]
        private bool _showPlayContent;
    }
}
