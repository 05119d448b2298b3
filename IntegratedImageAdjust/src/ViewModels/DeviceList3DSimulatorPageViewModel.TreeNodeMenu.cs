using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using IIAController;
using GarvoLio;
using GarvoLio.Enumeration;
using IIAService;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.Views.Pages;
using System;
using System.Buffers.Text;
using System.Collections.Concurrent;
using System.Collections.Frozen;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Wpf.Ui.Appearance;
using Wpf.Ui.Controls;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using ListBox = System.Windows.Controls.ListBox;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBoxButton = System.Windows.MessageBoxButton;
using NumberBox = Wpf.Ui.Controls.NumberBox;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace LorviZa.ViewModels
{
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// TreeViewItemのViewModel
        /// </summary>
        public partial class TreeNodeViewModel : ObservableObject
        {
            #region コンストラクタ

            /// <summary>
            /// Each node gets a fresh GUID string in the default 36-character hyphenated form, so
            /// the id identifies the node instance rather than the device. Two nodes for the same
            /// IP address still get different ids, and a node built as a copy never inherits the
            /// source id.
            /// </summary>
            public TreeNodeViewModel()
            {
                // NodeIDを発行
                TreeNodeId = Guid.NewGuid().ToString();
            }

            #endregion

            /// <summary>
            /// The generator creates the public IpAddress property from this field. The field
            /// itself is also public, so writing to it directly changes the value without raising
            /// PropertyChanged, and bindings keep showing the old value.
            /// </summary>
            [ObservableProperty]
            public string _ipAddress = "";

            /// <summary>
            /// Like IpAddress, the public field bypasses change notification. Set DeviceName
            /// through the generated property so the tree label refreshes. The empty-string default
            /// keeps the name non-null before a device is assigned.
            /// </summary>
            [ObservableProperty]
            public string _deviceName = "";

            /// <summary>
            /// This starts empty rather than null, so a node without an assigned icon still binds
            /// to a string.
            /// </summary>
            [ObservableProperty]
            private string _deviceIcon = "";

#if false // duplicate piece: the copy built is in DeviceList3DSimulatorPageViewModel.TreeNodeStatus.cs
            /// <summary>
            /// The badge flags start false, so a new node shows no power, connect, shutter, warning
            /// or info badge until one is set.
            /// </summary>
            [ObservableProperty]
            bool _showPowerIcon;

            [ObservableProperty]
            bool _showConnectIcon;

            [ObservableProperty]
            bool _showShutterIcon;

            [ObservableProperty]
            bool _showWarningIcon;

            [ObservableProperty]
            bool _showInfoIcon;

            /// <summary>
            /// IsSelect is kept apart from IsCurrentSelected below, so a node can be selected
            /// without being the current object.
            /// </summary>
            [ObservableProperty]
            bool _isSelect;

            /// <summary>
            /// IsHide starts false, while IsVisible starts true. These are two separate flags, and
            /// nothing here keeps them in step.
            /// </summary>
            [ObservableProperty]
            bool _isHide;

            /// <summary>
            /// ロック状態
            /// </summary>
            [ObservableProperty]
            bool _isLock;

            /// <summary>
            /// 現在選択したオブジェクト
            /// </summary>
            [ObservableProperty]
            bool _isCurrentSelected;

            /// <summary>
            /// 「Expaned」属性は、要素が展開されるかどうかを示します
            /// </summary>
            [ObservableProperty]
            private bool _isExpaned;
#endif

            /// <summary>
            /// TreeViewItemの種類
            /// </summary>
            [ObservableProperty]
            private ObjectTypes _deviceType;

            /// <summary>
            /// No initialiser is given, so StructureType starts at the enum's zero value, as
            /// DeviceType and PairingType do.
            /// </summary>
            [ObservableProperty]
            private StructureTypes _structureType;

#if false // duplicate piece: the copy built is in DeviceList3DSimulatorPageViewModel.TreeNodeStatus.cs
            /// <summary>
            /// アイテムが兄弟ツリーかどうか
            /// </summary>
            [ObservableProperty]
            private bool _isAddSibiling;

            /// <summary>
            /// アイテムがサブかどうかを強調表示
            /// </summary>
            [ObservableProperty]
            private bool _isAddSub;

            /// <summary>
            /// アイテムの表示順序
            /// </summary>
            [ObservableProperty]
            private int _sortIndex;

            /// <summary>
            /// Treeのレベル
            /// </summary>
            [ObservableProperty]
            private int _levelIndex;

            /// <summary>
            /// アイテムの状態
            /// </summary>
            [ObservableProperty]
            private int _deviceStatus;
#endif

            /// <summary>
            /// コピーメニューアイテムが使用可能かどうか
            /// </summary>
            [ObservableProperty]
            private bool _copyMenuItemEnable = true;

            /// <summary>
            /// ペーストメニューアイテムが使用可能かどうか
            /// </summary>
            [ObservableProperty]
            private bool _pasteMenuItemEnable = true;

            /// <summary>
            /// 名前変更メニューアイテムが使用可能かどうか
            /// </summary>
            [ObservableProperty]
            private bool _renameMenuItemEnable = true;

            /// <summary>
            /// 表示メニューアイテムが使用可能かどうか
            /// </summary>
            [ObservableProperty]
            private bool _showMenuItemEnable = true;

            /// <summary>
            /// ロックメニューアイテムが使用可能かどうか
            /// </summary>
            [ObservableProperty]
            private bool _lockMenuItemEnable = true;

            /// <summary>
            /// 削除メニューアイテムが使用可能かどうか
            /// </summary>
            [ObservableProperty]
            private bool _deleteMenuItemEnable = true;

#if false // duplicate piece: the copy built is in DeviceList3DSimulatorPageViewModel.TreeNodeStatus.cs
            /// <summary>
            /// コンテンツメニューが開かれているかどうか
            /// </summary>
            [ObservableProperty]
            private bool _isContentMenuOpened;
#endif

            /// <summary>
            /// コレクトメニューアイテムが使用可能かどうか
            /// </summary>
            [ObservableProperty]
            private bool _collectItemEnable = true;

            /// <summary>
            /// コレクト解除メニューアイテムが使用可能かどうか
            /// </summary>
            [ObservableProperty]
            private bool _unCollectItemEnable = true;

            /// <summary>
            /// ペアリングメニューアイテムが使用可能かどうか
            /// </summary>
            [ObservableProperty]
            private bool _pairingMenuItemEnable = true;

            /// <summary>
            /// ペアリング解除メニューアイテムが使用可能かどうか
            /// </summary>
            [ObservableProperty]
            private bool _unpairingMenuItemEnable = true;

#if false // duplicate piece: the copy built is in DeviceList3DSimulatorPageViewModel.TreeNodeStatus.cs
            /// <summary>
            /// ペアリングをサポートしているかどうか
            /// </summary>
            [ObservableProperty]
            private bool _isSupportPairing;

            /// <summary>
            /// ペアリング
            /// </summary>
            [ObservableProperty]
            private bool _pairingIsEnabled;

            /// <summary>
            /// ペアリングのモデル
            /// </summary>
            [ObservableProperty]
            private PairingTypes _pairingType;
#endif

            /// <summary>
            /// 表示するかどうか
            /// </summary>
            [ObservableProperty]
            private bool _isVisible =true;

        }

    }
}
