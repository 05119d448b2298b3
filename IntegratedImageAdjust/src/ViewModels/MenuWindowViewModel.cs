/*
 * Drives a context menu for the selected scene objects. A MenuWinShow message carries object ids
 * and a pointer position; setMenuShow stores them in ObjectID, and MenuControl turns the selection
 * into an enabled flag for each menu item. Those flags depend on object type, pairing state, links
 * from FmpObject outputs to ProObjects or content areas, tree type and clipboard contents. Two
 * bool fields, IsCollection and IsDimensionCollection, are filled by separate reply messages that
 * MenuControl asks for before reading them. The ShowChange event reports visibility changes,
 * MenuVisibility shows or hides the menu from outside, and a floating-window resize message is
 * forwarded as PositionChange.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using GarvoLio.Enumeration;
using LorviZa.CommunicationMsg;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Services;
using LorviZa.ViewModels.Messager;
using LorviZa.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wpf.Ui.Mvvm.Contracts;

namespace LorviZa.ViewModels
{
    public partial class MenuWindowViewModel : ObservableRecipient
    {
        /// <summary>
        /// Bound menu visibility. The constructor replaces this Hidden initializer with Collapsed,
        /// and ShowChange is always raised with the value just assigned here.
        /// </summary>
        [ObservableProperty]
        private Visibility _isShowStatus = Visibility.Hidden;

        /// <summary>
        ///  Geometryコントロールにあるパネルの右側のみパネル対応なので、フラグで制御する
        /// </summary>
        [ObservableProperty]
        private bool _isContentsDeviceRightPanel = false;

        [ObservableProperty]
        private double _geo3DToolbarH = 310;
        [ObservableProperty]
        private double _geo3DToolbarW = 140;

        /// <summary>
        /// Tool-mode flags bound to the view; IsSelect starts true and the other three start false.
        /// </summary>
        [ObservableProperty]
        private bool _isSelect = true;

        [ObservableProperty]
        private bool _isMove;

        [ObservableProperty]
        private bool _isRotates;

        [ObservableProperty]
        private bool _isResize;

        private HandleToolMsg handleToolMsg;

        private bool _hadNavigate = true;  //一度しかメニューに入れないようにしたいので

        /// <summary>
        /// Enabled state of each context-menu item. All start true, but MenuControl assigns every
        /// one of them on each of its paths before the menu is made visible.
        /// </summary>
        [ObservableProperty]
        private bool _copyMenuItemEnable = true;
        [ObservableProperty]
        private bool _pasteMenuItemEnable = true;
        [ObservableProperty]
        private bool _renameMenuItemEnable = true;
        [ObservableProperty]
        private bool _showMenuItemEnable = true;
        [ObservableProperty]
        private bool _lockMenuItemEnable = true;
        [ObservableProperty]
        private bool _deleteMenuItemEnable = true;
        [ObservableProperty]
        private bool _collectItemEnable = true;
        [ObservableProperty]
        private bool _unCollectItemEnable = true;
        [ObservableProperty]
        private bool _pairingMenuItemEnable = true;
        [ObservableProperty]
        private bool _unpairingMenuItemEnable = true;

        private List<string> showIndexs;
        /// <summary>
        /// Ids of the objects the menu acts on, refilled by setMenuShow. When the incoming id array
        /// is empty, a new list replaces this one, so a reference taken earlier points to the
        /// cleared old list.
        /// </summary>
        public List<string> ObjectID = new List<string> { };
        /// <summary>
        /// Menu anchor: X is copied from the pointer, and Y is counted from the opposite edge of
        /// RootFrame's height.
        /// </summary>
        public float MenuX;
        public float MenuY;
        /// <summary>
        /// Answers to the collection-state queries that MenuControl sends; each keeps the last
        /// value received and defaults to false.
        /// </summary>
        private bool IsCollection;   //アイテムをコレクションにするかフラグ
        private bool IsDimensionCollection;   //アイテムをディメンジョンコレクションにするかフラグ

        public string ShowDeviceId { get; set; }
        /// <summary>
        /// Raised with the new IsShowStatus by setMenuShow and MenuVisibility.
        /// </summary>
        public event EventHandler<Visibility> ShowChange;
        protected virtual void OnShowChange(Visibility visibility)
        {
            // The null-conditional call lets visibility change even when nothing has subscribed.
            ShowChange?.Invoke(this, visibility);
        }
        /// <summary>
        /// Raised for every FloatingWinChangeSize message; the event carries no data, and the
        /// string payload of that message is ignored.
        /// </summary>
        public event EventHandler PositionChange;
        protected virtual void OnPositionChange()
        {
            PositionChange?.Invoke(this, EventArgs.Empty);
        }

        public MenuWindowViewModel()
        {
            // Setting IsActive calls OnActivated, so the four message handlers are registered from
            // construction on.
            IsActive = true;
            ShowDeviceId = string.Empty;
            showIndexs = new List<string> { "1" };
            // Menu starts collapsed.
            IsShowStatus = Visibility.Collapsed;
        }

        protected override void OnActivated()
        {
            // MenuWinShow payloads are expected to be an object array holding the selected ids and
            // the pointer position; the recipient argument o is unused by all four handlers.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuWinShow, (o, m) =>
            {
                setMenuShow(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FloatingWinChangeSize, (o, m) =>
            {
                setFloatingWinPosition();
            });

            // Collection-state replies arrive here; SetCollectionState ignores any message that is
            // not a bool.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuItemSetCollectionState, (o, m) =>
            {
                SetCollectionState(m);
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuItemSetDimensionCollectionState, (o, m) =>
            {
                SetDimensionCollectionState(m);
            });
        }

        protected override void OnDeactivated()
        {
            // ObservableRecipient's base OnDeactivated unregisters this recipient from its
            // messenger; the two explicit calls then name the collection-state tokens.
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuItemSetCollectionState);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuItemSetDimensionCollectionState);
        }

        [RelayCommand]
        public void Loaded(object obj)
        {
            // Caches the HandleToolMsg instance from CommunicationMsgManager when the view's
            // Loaded command runs; the field stays null until then.
            handleToolMsg = CommunicationMsgManager.Default.GetMessage<HandleToolMsg>();
        }

        [RelayCommand]
        public void SelectNavigatePage(object obj)
        {
            _hadNavigate = true;
        }

        private void SetCollectionState(object obj)
        {
            // The pattern match keeps the previous value when the message is not a bool.
            if (obj is bool isCollection)
            {
                IsCollection = isCollection;
            }
        }

        private void SetDimensionCollectionState(object obj)
        {
            if (obj is bool isCollection)
            {
                IsDimensionCollection = isCollection;
            }
        }

        /// <summary>
        /// Accepts only a two-element payload: a string array of ids and an IIAVector2 position.
        /// Any other shape leaves flags, position and visibility untouched.
        /// </summary>
        private void setMenuShow(object daties)
        {
            // Clearing first means a payload of the wrong shape still leaves ObjectID empty.
            ObjectID.Clear();
            var minfo = (object[])daties;
            if (minfo.Length == 2 && minfo[0] is string[] && minfo[1] is IIAVector2)
            {
                // The main window supplies RootFrame's height for the Y conversion below.
                var geo = (IIAMainWindow)App.GetService<INavigationWindow>();
                var objid = (string[])minfo[0];
                var mospt = (IIAVector2)minfo[1];
                if (objid.Length > 0)
                {
                    // Ids are copied in payload order, duplicates included.
                    for (int z = 0; z < objid.Length; z++)
                        ObjectID.Add(objid[z]);
                }
                else
                { ObjectID = new List<string>(); };

                // Flags are computed before the position is stored and before ShowChange fires, so
                // listeners see the final item states.
                MenuControl(ObjectID);
                MenuX = mospt.X;
                // Y is flipped against RootFrame.ActualHeight: with a height of 720 and a pointer
                // Y of 120, MenuY becomes 600.
                MenuY = (float)geo?.RootFrame.ActualHeight - mospt.Y;
                // MenuControl assigns Visible on each of its paths, so the focus service is told
                // the menu is open before ShowChange is raised.
                if (IsShowStatus == Visibility.Visible)
                {
                    (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(true);
                }
                OnShowChange(IsShowStatus);
            }
        }

        /// <summary>
        /// Takes one of three paths: one object, several objects, or none. Each path first assigns
        /// every item flag, then enables items from object data and clipboard contents, and finally
        /// makes the menu visible.
        /// </summary>
        private void MenuControl(List<string> objId)
        {
            // 選択したオブジェクトにはデムションコレクションが含まれているかチョックする
            WeakReferenceMessenger.Default.Send(objId, MessageToken.MenuItemGetDimensionCollectionState);

            // WeakReferenceMessenger delivers synchronously. A reply sent through
            // MenuItemSetDimensionCollectionState during that call has therefore already updated
            // IsDimensionCollection when it is read below; without a reply, the previous value
            // stays.
            if (ObjectID.Count > 0)
            {
                // 単一オブジェクトを選択したケース
                if (ObjectID.Count == 1)
                {
                    //一般設定
                    CopyMenuItemEnable = true;
                    // Paste starts disabled and is turned on only by a matching clipboard entry
                    // below.
                    PasteMenuItemEnable = false;
                    RenameMenuItemEnable = true;
                    ShowMenuItemEnable = true;
                    LockMenuItemEnable = true;
                    DeleteMenuItemEnable = true;
                    // Pairing and collection items start off; only the type and tree checks below
                    // turn them on.
                    PairingMenuItemEnable = false;
                    UnpairingMenuItemEnable = false;
                    CollectItemEnable = false;
                    UnCollectItemEnable = false;

                    //貼り付け処理
                    IDataObject iData = Clipboard.GetDataObject();
                    // iData is checked for null here, as in the multi-copy check below.
                    if (iData != null && iData.GetDataPresent(typeof(VSSObjectCopyModel)))
                    {
                        // A present format whose data comes back null does not enable paste.
                        if (((VSSObjectCopyModel)iData.GetData(typeof(VSSObjectCopyModel))) != null)
                        {
                            PasteMenuItemEnable = true;
                        };
                    }

                    // Either copy model enables paste, so both single and multi copies can be
                    // pasted with one object selected.
                    if (iData != null && iData.GetDataPresent(typeof(VSSMultiObjectCopyModel)) &&
                        iData.GetData(typeof(VSSMultiObjectCopyModel)) is VSSMultiObjectCopyModel)
                    {
                        PasteMenuItemEnable = true;
                    }

                    // Only the first id is used on this path. The type blocks below run in order,
                    // and a later block can overwrite flags set by an earlier one.
                    var obj = MasterDataManager.Default.GetObject(ObjectID[0]);

                    // ペアリング
                    /*
                     * 1.ProjectorOrganizationを選択すると、
                     * 「ペアリング」「ペアリング解除」「表示／非表示」「ロック」「名前の変更」
                     * に対応している。
                     * その他の項目はグレーアウト。
                     * 
                     * 2.CameraConrganizationを選択すると、
                     * 「表示／非表示」「ロック」「名前の変更」 に対応している。
                     * その他の項目はグレーアウト。
                     * 
                     * 3.各プロジェクト・各カメラを選択すると
                     * 「表示／非表示」「ロック」「名前の変更」 に対応している。
                     * その他の項目はグレーアウト。
                     * 
                     * 4.コンテンツエリアを選択すると、下記で表示するように変更する。
                     * コンテンツエリア内に平面レイアウトのプロジェクターとタイル表示設定のカメラがペアリングされていない場合は以下のとおり。↓
                     * 「キャプチャのペアリング」「ペアリング解除」
                     * 「表示／非表示」「ロック」「名前の変更」「削除」
                     */
                    if (obj is ContentsOutlineSimObject)
                    {
                        bool pairingResult = false;
                        var ct = obj as ContentsOutlineSimObject;
                        // && binds tighter than ||, so the area counts as holding devices when
                        // some camera layout entry has a non-empty CameraID or when some projector
                        // layout entry lists a non-empty device id.
                        if (ct?.CamLayoutInfo.CamLayoutList.Count > 0 && ct?.CamLayoutInfo.CamLayoutList.Any(c => !string.IsNullOrEmpty(c.CameraID)) == true ||
                            ct.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => !string.IsNullOrEmpty(j))))
                        {
                            pairingResult = true;
                        }
                        // A content area without any device keeps the general defaults set above:
                        // copy and delete stay enabled, and pairing and unpairing stay off.
                        if (pairingResult)
                        {
                            CopyMenuItemEnable = false;
                            RenameMenuItemEnable = true;
                            ShowMenuItemEnable = true;
                            LockMenuItemEnable = true;
                            DeleteMenuItemEnable = false;
                            // Pairing follows the area's own PairingIsEnabled; unpairing is
                            // offered only when the area reports Paired.
                            PairingMenuItemEnable = ct.PairingIsEnabled;
                            UnpairingMenuItemEnable = false;
                            if (ct.PairingType == PairingTypes.Paired)
                            {
                                UnpairingMenuItemEnable = true;
                            }
                        }
                    }

                    // FmpObjectを選択する。
                    // しかも終点ステータスに含まれる出力先(FmpObject)の一つはProObjectsと同様、
                    // （即ち、FMPを使う時は必ず終点ステータスに、どれかProjectorObjectを含まれていないとFMPを設置できないので、
                    // FMPを使える場合は必ずそういう終点ステータスを含まれている）
                    // 三つ条件を満たし場合、render4個同時にペアリングし、表示可能性が合るので、
                    // その場、コピー、削除、名前の変更、表示／非表示、ロックの機能が無く、ペアリング、ペアリングの解除が可能。
                    if (obj is FmpObject)
                    {
                        bool hasLinkedProObject = false;
                        var fmpObject = (FmpObject)obj;
                        // hasLinkedProObject is true when some ProObject's ParentId is one of this FmpObject's
                        // outputs.
                        foreach (var f in MasterDataManager.Default.AllObjectList(true).FindAll(
                            o => o.ObjType == ObjectTypes.ProObject))
                        {
                            if (fmpObject.FmpOutputs.Contains(f.ParentId))
                            {
                                hasLinkedProObject = true;
                                break;
                            }
                        }

                        bool found = false;
                        bool isInContentArea = false;
                        // isInContentArea is true when some content area's projector layout lists one of this
                        // FmpObject's outputs; found only exits the outer loop once a match is
                        // found.
                        foreach (var co in MasterDataManager.Default.ContentAreaSimList(true))
                        {
                            foreach (var item in fmpObject.FmpOutputs)
                            {
                                if (co.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(item))))
                                {
                                    isInContentArea = true;
                                    found = true;
                                    break;
                                }
                            }
                            if (found) { break; }
                        }
                        // Either link blocks copy and delete. Rename, show and lock stay enabled,
                        // and the pairing flags keep their disabled defaults.
                        if (isInContentArea || hasLinkedProObject)
                        {
                            CopyMenuItemEnable = false;
                            RenameMenuItemEnable = true;
                            ShowMenuItemEnable = true;
                            LockMenuItemEnable = true;
                            DeleteMenuItemEnable = false;
                        }
                    }

                    //　プロジェクターとカメラの場合はペ アリングでそれぞれペアリングされる場合は、
                    // その場、コピー、削除、名前の変更、表示／非表示、ロックの機能が無く、ペアリング、
                    // ペアリングの解除が可能。

                    if (obj is ProjectorObject || obj is CameraObject)
                    {
                        // A projector or camera with a parent keeps copy but loses delete; without
                        // a parent, the defaults stay.
                        if (!string.IsNullOrEmpty(obj.ParentId))
                        {
                            CopyMenuItemEnable = true;
                            RenameMenuItemEnable = true;
                            ShowMenuItemEnable = true;
                            LockMenuItemEnable = true;
                            DeleteMenuItemEnable = false;
                        }
                    }

                    if (obj is ProjectorObject)
                    {
                        var p = (ProjectorObject)obj;
                        // Projectors and cameras always offer pairing, and unpairing only when
                        // already Paired. For example, an unpaired projector shows pairing enabled
                        // and unpairing disabled.
                        PairingMenuItemEnable = true;
                        UnpairingMenuItemEnable = false;
                        if (p.PairingType == PairingTypes.Paired)
                        {
                            UnpairingMenuItemEnable = true;
                        }
                    }

                    if (obj is CameraObject)
                    {
                        var c = (CameraObject)obj;
                        PairingMenuItemEnable = true;
                        UnpairingMenuItemEnable = false;
                        if (c.PairingType == PairingTypes.Paired)
                        {
                            UnpairingMenuItemEnable = true;
                        }
                    }

                    // コレクションの設定
                    if (obj.TreeType == TreeTypes.Organization || obj.TreeType == TreeTypes.COLLECTION)
                    {
                        // Organization and COLLECTION tree types enable collect and uncollect
                        // together; every other tree type disables both.
                        CollectItemEnable = true;
                        UnCollectItemEnable = true;
                    }
                    else
                    {
                        CollectItemEnable = false;
                        UnCollectItemEnable = false;
                    }

                    // A dimension collection overrides the type rules, leaving only paste, show
                    // and lock as they were set.
                    if (IsDimensionCollection)
                    {
                        CopyMenuItemEnable = false;
                        RenameMenuItemEnable = false;
                        DeleteMenuItemEnable = false;
                        PairingMenuItemEnable = false;
                        UnpairingMenuItemEnable = false;
                        CollectItemEnable = false;
                        UnCollectItemEnable = false;
                    }

                    // The same dimension override runs again after this branch, with the same
                    // result.
                    IsShowStatus = Visibility.Visible;
                }
                else
                {
                    // 複数オブジェクトを選択したケース
                    // オブジェクトリストを渡して、コレクションが含まれているかチョックする
                    WeakReferenceMessenger.Default.Send(objId, MessageToken.MenuItemGetCollectionState);

                    // Every item starts disabled here. Rename depends only on IsCollection, which
                    // a synchronous reply to the query just sent may have updated.
                    CopyMenuItemEnable = false;
                    PasteMenuItemEnable = false;
                    if (IsCollection)
                    {
                        RenameMenuItemEnable = true;
                    }
                    else
                    {
                        RenameMenuItemEnable = false;
                    }
                    ShowMenuItemEnable = false;
                    LockMenuItemEnable = false;
                    DeleteMenuItemEnable = false;
                    PairingMenuItemEnable = false;
                    UnpairingMenuItemEnable = false;
                    CollectItemEnable = false; UnCollectItemEnable = false;


                    //貼り付け処理
                    IDataObject idata = Clipboard.GetDataObject();
                    // cpy records whether either copy model is on the clipboard; both checks run,
                    // and either one can set it.
                    bool cpy = false;

                    if (idata != null && idata.GetDataPresent(typeof(VSSMultiObjectCopyModel))
                                      && idata.GetData(typeof(VSSMultiObjectCopyModel)) is VSSMultiObjectCopyModel)
                    {
                        cpy = true;
                    }

                    if (idata != null && idata.GetDataPresent(typeof(VSSObjectCopyModel)))
                    {
                        if (((VSSObjectCopyModel)idata.GetData(typeof(VSSObjectCopyModel))) != null)
                        {
                            cpy = true;
                        };
                    }

                    PasteMenuItemEnable = cpy;

                    // An item is enabled for the whole menu as soon as one object allows it. For
                    // example, with two content areas selected, one holding a paired camera and
                    // one empty, the empty one leaves copyResult true, so copy is enabled.
                    foreach (var id in ObjectID)
                    {
                        var obj = MasterDataManager.Default.GetObject(id);
                        if (obj != null)
                        {
                            // showResult and lockResult are never set false, so show and lock
                            // become enabled whenever at least one id resolves to an object.
                            bool copyResult = true;
                            bool showResult = true;
                            bool lockResult = true;
                            bool deleteResult = true;

                            // 複数コンテンツエリアで指定したケースでは、コピー、削除をできないよう、ログは二つケースが含まれている。
                            // 即ち、一つのケースの上で考慮に入れてください
                            // １　一つコンテンツエリアは平面レイアウトのプロジェクター又はタイル表示設定のカメラが含まれていない場合、
                            // コピー、削除をできないようにする。
                            // ２　一つのコンテンツエリアは終点ステータスに含まれる出力先(FmpObject)の一つはProObjectsと同様な場合、
                            // コピー、削除をできないようにする。
                            // ３　一つのプロジェクターは既存コンテンツエリアと対応した場合、
                            // コピー、削除をできないようにする。
                            // ４　ただし、コンテンツエリアの内部設定の変更によって、３の概念がなくなった場合、
                            // もう一回前三つの結果を考慮に入れて、最後の結果をもらいましょう。
                            if (obj is ContentsOutlineSimObject)
                            {
                                // Same device test as the single-object path; a content area
                                // holding devices blocks copy and delete for itself.
                                bool pairingResult = false;
                                var ct = obj as ContentsOutlineSimObject;
                                if (ct.CamLayoutInfo.CamLayoutList.Count > 0 && ct.CamLayoutInfo.CamLayoutList.Any(c => !string.IsNullOrEmpty(c.CameraID)) == true ||
                                    ct.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => !string.IsNullOrEmpty(j))))
                                {
                                    pairingResult = true;
                                }
                                if (pairingResult)
                                {
                                    copyResult = false;
                                    deleteResult = false;
                                }
                            }
                            else if (obj is FmpObject)
                            {
                                // Same ProObject and content-area link tests as the single-object
                                // path; either link blocks copy and delete for this object.
                                bool hasLinkedProObject = false;
                                var fmpObject = (FmpObject)obj;
                                foreach (var f in MasterDataManager.Default.AllObjectList(true).FindAll(
                                    o => o.ObjType == ObjectTypes.ProObject))
                                {
                                    if (fmpObject.FmpOutputs.Contains(f.ParentId))
                                    {
                                        hasLinkedProObject = true;
                                        break;
                                    }
                                }

                                bool found = false;
                                bool isInContentArea = false;
                                foreach (var co in MasterDataManager.Default.ContentAreaSimList(true))
                                {
                                    foreach (var item in fmpObject.FmpOutputs)
                                    {
                                        if (co.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(item))))
                                        {
                                            isInContentArea = true;
                                            found = true;
                                            break;
                                        }
                                    }
                                    if (found) { break; }
                                }
                                if (isInContentArea || hasLinkedProObject)
                                {
                                    copyResult = false;
                                    deleteResult = false;
                                }
                            }
                            else if (obj is ProjectorObject || obj is CameraObject)
                            {
                                // Unlike the single-object path, a parented projector or camera
                                // blocks only delete here.
                                if (!string.IsNullOrEmpty(obj.ParentId))
                                {
                                    deleteResult = false;
                                }
                            }
                            // Flags are only switched on here, so a disabled default survives only
                            // when no object in the selection permits that item.
                            if (copyResult) CopyMenuItemEnable = true;
                            if (showResult) ShowMenuItemEnable = true;
                            if (lockResult) LockMenuItemEnable = true;
                            if (deleteResult) DeleteMenuItemEnable = true;
                        }
                    }

                    // オブジェクトリストにコレクションが含まれているけど、
                    // 一つでもコレクションが含まれていれば、
                    // コレクションの設定は可能に設定。
                    // 逆の場合は、設定不可に設定
                    bool coll = false;
                    // One Organization or COLLECTION object is enough to enable both collection
                    // items for the whole selection; the loop stops at the first match.
                    foreach (var id in ObjectID)
                    {
                        var obj = MasterDataManager.Default.GetObject(id);
                        if (obj.TreeType == TreeTypes.Organization || obj.TreeType == TreeTypes.COLLECTION)
                        {
                            coll = true;
                            break;
                        }
                    }
                    if (!coll)
                    { UnCollectItemEnable = false; CollectItemEnable = false; }
                    else
                    {
                        CollectItemEnable = true;
                        UnCollectItemEnable = true;
                    }

                    IsShowStatus = Visibility.Visible;
                }

                // Runs after both the single and the multi path, so a dimension collection
                // disables copy, rename, delete, pairing and the collection items in either case.
                if (IsDimensionCollection)
                {
                    CopyMenuItemEnable = false;
                    RenameMenuItemEnable = false;
                    DeleteMenuItemEnable = false;
                    PairingMenuItemEnable = false;
                    UnpairingMenuItemEnable = false;
                    CollectItemEnable = false;
                    UnCollectItemEnable = false;
                }
            }
            else
            {
                // ペースト処理

                CopyMenuItemEnable = false;
                // With no selection, paste is the only item that can become enabled.
                PasteMenuItemEnable = false;
                RenameMenuItemEnable = false;
                ShowMenuItemEnable = false;
                LockMenuItemEnable = false;
                DeleteMenuItemEnable = false;
                PairingMenuItemEnable = false;
                UnpairingMenuItemEnable = false;
                UnCollectItemEnable = false;
                CollectItemEnable = false;


                //貼り付け処理
                IDataObject? iData = Clipboard.GetDataObject();
                // The checks are exclusive: when the single copy format is present, the multi
                // format is not examined, even if the single data is null.
                if (iData != null && iData.GetDataPresent(typeof(VSSObjectCopyModel)))
                {
                    if (((VSSObjectCopyModel)iData.GetData(typeof(VSSObjectCopyModel))) != null)
                    {
                        PasteMenuItemEnable = true;
                    };
                }
                else if (iData != null && iData.GetDataPresent(typeof(VSSMultiObjectCopyModel)) &&
                        iData.GetData(typeof(VSSMultiObjectCopyModel)) is VSSMultiObjectCopyModel)
                {
                    PasteMenuItemEnable = true;
                }
                // The empty-selection menu is still shown, with at most paste enabled.
                IsShowStatus = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hiding also clears the focus service's menu state; showing does not call SetIsMenu,
        /// unlike setMenuShow. ShowChange is raised in both cases.
        /// </summary>
        public void MenuVisibility(bool b)
        {
            if (b)
            {
                IsShowStatus = Visibility.Visible;
            }
            else
            {
                IsShowStatus = Visibility.Collapsed;
                (App.GetService<IWindowsFocusService>() as WindowsFocusService)?.SetIsMenu(false);
            }
            OnShowChange(IsShowStatus);
        }

        private void setFloatingWinPosition()
        {
            // Forwards a floating-window resize as PositionChange; subscribers read MenuX and
            // MenuY themselves, since the event carries no data.
            OnPositionChange();
        }
    }
}
