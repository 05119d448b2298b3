using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace LorviZa.ViewModels.Contents
{
    /// <summary>
    /// Settings page view model for a tiled projector wall. It keeps the rows × columns × stacks
    /// grid in the ContentsOutlineObject's PjLayoutInfo, and the flat LinkedDeviceList that binds
    /// each stack slot to a projector.
    /// </summary>
    public partial class ContentsProjectorDeviceLayoutSectionViewModel : BasePageViewModel
    {
        private ContentAreaMsg updateObjectMsg;
        /// <summary>
        /// Settings read from each projector (geometry and edge-blending indexes), cached per
        /// device ID. LoadDeviceList queries a projector only when its ID is not yet in this
        /// dictionary.
        /// </summary>
        public Dictionary<string, ProjectorSettingValue> _projectorSettingDic = new Dictionary<string, ProjectorSettingValue>();
        /// <summary>
        /// Second settings cache keyed by device ID. LoadDeviceList consults it only for IDs that
        /// are already in _projectorSettingDic. When an ID is found here, its indexes decide
        /// IsGeometry, and GeoIsEnable is set to true whatever those indexes are. DeviceShowHide
        /// removes an ID from both dictionaries when it is given that ID.
        /// </summary>
        public Dictionary<string, ProjectorSettingValue> _projectorCurrentSettingDic = new Dictionary<string, ProjectorSettingValue>();
        /// <summary>
        /// The contents outline this page edits. The constructor and UpdateShowData set it only
        /// while it is null and only when ObjectId resolves to a ContentsOutlineObject, and
        /// InitPageData re-reads it. Most methods dereference it without a check, so UpdateShowData
        /// (reached through Loaded) must have set it before the grid, overlap or link handlers run.
        /// </summary>
        private ContentsOutlineObject contents = null!;

        #region property

        /// <summary>
        /// Layout type flags. Loaded always turns the free type off and the aligned type on.
        /// sendDrawDeviceForFreeCommand copies IsAlignLayoutType to CommonGlobal and onto each tile
        /// it draws.
        /// </summary>
        [ObservableProperty]
        private bool _isFreeLayoutType;

        [ObservableProperty]
        private bool _isAlignLayoutType = true;

        /// <summary>
        /// Whether horizontal overlap is entered in pixels. While false, OverlapHorNumPixel is held
        /// at 0 and the blending ratio is derived from the percent value. CheckEnablePixel turns it
        /// on only with more than one column and every slot linked to listed devices that share one
        /// resolution.
        /// </summary>
        [ObservableProperty]
        private bool _isEnablePixelH;

        /// <summary>
        /// Vertical counterpart of IsEnablePixelH. CheckEnablePixel turns it on only when there is
        /// more than one row.
        /// </summary>
        [ObservableProperty]
        private bool _isEnablePixelV;

        /// <summary>
        /// Snapshot of HorUnits, VerUnits and Stacks taken in OnPropertyChanging. If
        /// checkLayoutUnits rejects the new grid, OnPropertyChanged writes these values back.
        /// </summary>
        private int horUnits, verUnits, stacks;

        /// <summary>
        /// Column count. checkLayoutUnits accepts 1 to 99 as long as columns × rows × stacks stays
        /// at most 99. A rejected value is put back from the snapshot fields.
        /// </summary>
        [ObservableProperty]
        private int _horUnits = 1;

        /// <summary>
        /// Row count, with the same limits and rollback as HorUnits.
        /// </summary>
        [ObservableProperty]
        private int _verUnits = 1;

        /// <summary>
        /// Spin-box limits for the column count. OnPropertyChanged lowers the maximum to 4 when
        /// VerUnits is 5 or more and restores 19 otherwise, and InitPageData resets both to 1 and
        /// 19.
        /// </summary>
        [ObservableProperty]
        private int _numberBoxMinHorUnits = 1;

        [ObservableProperty]
        private int _numberBoxMaxHorUnits = 19;

        [ObservableProperty]
        private int _numberBoxMinVerUnits = 1;

        [ObservableProperty]
        private int _numberBoxMaxVerUnits = 19;

        /// <summary>
        /// Number of projectors stacked on each tile, 1 to 6 by checkLayoutUnits. Each tile's
        /// DevicseID list is padded or trimmed to this count, and LinkedDeviceList holds one entry
        /// per tile and stack.
        /// </summary>
        [ObservableProperty]
        private int _stacks = 1;

        /// <summary>
        /// Lower bound for the column count. When it rises above HorUnits, the OnPropertyChanged
        /// case raises HorUnits to match. Lowering it changes nothing else.
        /// </summary>
        [ObservableProperty]
        private int _minHorUnits = 1;

        /// <summary>
        /// Projection orientation. It is stored in contents and cast by number onto each linked
        /// projector's ImageDirection. In getAlignedDrawInfo it decides whether tile rectangles are
        /// drawn landscape or with width and height swapped.
        /// </summary>
        [ObservableProperty]
        private ContentsOutlineObject.Layout_RenderingModeListMode _orientationModeSelectIndex;

        [ObservableProperty]
        private KeyValuePair<int, string> _orientation;

        /// <summary>
        /// Horizontal overlap as a percent of a tile's width. A change redraws the tiles, is stored
        /// in PjLayoutInfo.BlendingX and recomputes OverlapHorNumPixel.
        /// </summary>
        [ObservableProperty]
        private double _overlapHorNum;

        /// <summary>
        /// Horizontal overlap in pixels. A change redraws through the pixel path and recomputes
        /// OverlapHorNum. The value stays 0 while IsEnablePixelH is false.
        /// </summary>
        [ObservableProperty]
        private double _overlapHorNumPixel;

        /// <summary>
        /// Upper bound for the horizontal pixel overlap. CheckEnablePixel sets it to the width the
        /// linked devices share.
        /// </summary>
        [ObservableProperty]
        private double _maxOverlapHorNumPixel;

        /// <summary>
        /// Vertical overlap percent, stored in PjLayoutInfo.BlendingY and paired with
        /// OverlapVerNumPixel in the same way as the horizontal fields.
        /// </summary>
        [ObservableProperty]
        private double _overlapVerNum;

        [ObservableProperty]
        private double _overlapVerNumPixel;

        /// <summary>
        /// Upper bound for the vertical pixel overlap. CheckEnablePixel sets it to the height the
        /// linked devices share.
        /// </summary>
        [ObservableProperty]
        private double _maxOverlapVerNumPixel;

        /// <summary>
        /// Flat view of every slot: one item per tile and stack, ordered by tile name and then by
        /// stack index. Each item carries the tile ID, the position name and the linked device ID.
        /// transferPjLayoutToDRAtAligned rebuilds the whole list from the tiles' DevicseID lists.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<ContentsDeviceLinkItem> _linkedDeviceList = new ObservableCollection<ContentsDeviceLinkItem>();

        /// <summary>
        /// When true, both Notify methods return at once and leave the blending ratios in
        /// PjLayoutInfo unchanged.
        /// </summary>
        private bool isUnitySend = false;

        /// <summary>
        /// Devices that can be offered for linking. LoadDeviceList rebuilds it from the candidate
        /// projectors, and DeviceShowHide then replaces it with its filtered list, so what it holds
        /// depends on which of the two ran last.
        /// </summary>
        [ObservableProperty]
        private List<DeviceInfoItem> _deviceList = new List<DeviceInfoItem>();
        [ObservableProperty]
        private ObservableCollection<PjLayoutViewModel> _pjLayouts = new ObservableCollection<PjLayoutViewModel>();
        [ObservableProperty]
        private bool _isEnabledPlacement = true;

        /// <summary>
        /// Device picked in the list. IsProjectionChanged shows a projector number only on the
        /// projector with this ID. Loaded and InitPageData select the first listed device.
        /// </summary>
        [ObservableProperty]
        private DeviceInfoItem _deviceSelectItem;

        /// <summary>
        /// Declared static, so one collection is shared by every instance of this view model.
        /// </summary>
        [ObservableProperty]
        public static ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel> _deviceCollection = new ObservableCollection<GeometryLeftViewModel.TreeNodeViewModel>();
        public string imagePath = "pack://application:,,,/Resources/geopro.png";
        private int _regPjLayoutNum;

        /// <summary>
        /// Starts at 1 to match the default 1 × 1 × 1 grid.
        /// </summary>
        private int _allPjLayoutNum = 1;

        /// <summary>
        /// Number of linked projectors. Setting it also rebuilds the "linked / total" text.
        /// </summary>
        public int RegPjLayoutNum
        {
            get => _regPjLayoutNum;
            set
            {
                _regPjLayoutNum = value;
                RegAllPjLayoutText = $"{RegPjLayoutNum} / {AllPjLayoutNum}";
                OnPropertyChanged("RegPjLayoutNum");
            }
        }

        /// <summary>
        /// Total slot count (HorUnits × VerUnits × Stacks). Setting it also rebuilds the "linked /
        /// total" text.
        /// </summary>
        public int AllPjLayoutNum
        {
            get => _allPjLayoutNum;
            set
            {
                _allPjLayoutNum = value;
                RegAllPjLayoutText = $"{RegPjLayoutNum} / {AllPjLayoutNum}";
                OnPropertyChanged("AllPjLayoutNum");
            }
        }

        /// <summary>
        /// Linked-over-total text. For example, three of six slots linked gives "3 / 6".
        /// </summary>
        [ObservableProperty]
        private string _regAllPjLayoutText;

        /// <summary>
        /// Batch flags read by LinkedToDevice. While isDealAll is true, a link refreshes the
        /// blending ratios only when isDeal is also true.
        /// </summary>
        public bool isDealAll = false;
        public bool isDeal = false;

        #region Right Complete status

        /// <summary>
        /// Projection test state. A change made outside IsInit runs IsProjectionChanged, which
        /// either sends black screens or turns the test pattern off.
        /// </summary>
        [ObservableProperty]
        private bool _isProjection;

        /// <summary>
        /// When true, DeviceShowHide drops linked devices from DeviceList. When false, every device
        /// is listed and shown.
        /// </summary>
        [ObservableProperty]
        private bool _isChecked = true;

        /// <summary>
        /// Set by DeviceShowHide when any device has been given the red warning brush. InitPageData
        /// clears it.
        /// </summary>
        [ObservableProperty]
        private bool _isCheckWariningEnable;
        /// <summary>
        /// Candidate projectors from LoadedAllProjectorList: those with no parent, or linked to a
        /// tile of this content. Loaded and refreshProjectorList refresh it. The bulk commands act
        /// on every entry, whether linked or not.
        /// </summary>
        public List<BaseObject> AllProjectorList = new List<BaseObject>();

        #endregion Right Complete status

        #endregion property

        /// <summary>
        /// contents is resolved here only when ObjectId already names a ContentsOutlineObject.
        /// Otherwise it stays null until UpdateShowData.
        /// </summary>
        public ContentsProjectorDeviceLayoutSectionViewModel()
        {
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<ContentAreaMsg>();
            if (contents == null)
            {
                if (MasterDataManager.Default.GetObject(ObjectId) is ContentsOutlineObject)
                {
                    contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
                }
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            // Messenger registrations live only while the page is active. OnDeactivated must
            // unregister each token and type pair exactly as registered here.
            WeakReferenceMessenger.Default.Register<PjLayoutViewModel, string>(this, MessageToken.ChangePJLayout, (o, m) =>
            {
                changePjLayout(m);
            });

            //簡易連携画面でのデバイス情報が変更時の更新処理
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.LinkedToDevice, (o, m) =>
            {
                LinkedToDevice(m);
            });

            //作動方式の変更を受信した際の再描の処理
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RefreshModeChanged, (o, m) =>
            {
                // A refresh-mode change only redraws with pjLayoutNum 0, so no tile is added or
                // removed.
                sendDrawDeviceCommand_Rect();
            });

            // 入替（上へ移動下へ移動）変更時のLinked List更新処理
            WeakReferenceMessenger.Default.Register<ContentProjectorMoveDownOrUp, string>(this, MessageToken.RefreshLinkDeviceList, (o, m) =>
            {
                RefreshLinkDeviceList(m);
            });

            //　デバイスツリーレフレッシュ操作の変更の処理（プロジェクター）
            WeakReferenceMessenger.Default.Register<UpdateDeviceTreeRefreshDeviceList, string>(this, MessageToken.RefreshProjectorList, (o, m) =>
            {
                refreshProjectorList(m);
            });

            // 名称の変更時
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });
        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<PjLayoutViewModel, string>(this, MessageToken.ChangePJLayout);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.LinkedToDevice);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RefreshModeChanged);
            WeakReferenceMessenger.Default.Unregister<UpdateDeviceTreeRefreshDeviceList, string>(this, MessageToken.RefreshProjectorList);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
        }

        public void UpadateLayout()
        {
        }

        private void refreshProjectorList(UpdateDeviceTreeRefreshDeviceList deviceInfo)
        {
            // The message payload is not read. The candidate list is rebuilt from master data, and
            // the device list is reloaded and filtered. Dispatcher.Invoke waits for the UI thread,
            // so DeviceList has been replaced before this method returns.
            AllProjectorList = LoadedAllProjectorList();
            Application.Current.Dispatcher.Invoke(() =>
            {
                DeviceShowHide();
            });
        }

        /// <summary>
        /// DealType 0 swaps the entry with the one above it, 1 swaps it with the one below, and 2
        /// clears its link. At the list ends the index is clamped, so the entry swaps with itself
        /// and nothing moves.
        /// </summary>
        private void RefreshLinkDeviceList(ContentProjectorMoveDownOrUp m)
        {
            int newIndex = 0;
            int oldIndex = 0;

            ContentsDeviceLinkItem oldDeviceLinkItem = new ContentsDeviceLinkItem();
            ContentsDeviceLinkItem newDeviceLinkItem = new ContentsDeviceLinkItem();

            // The slot is found by its linked device ID, and the first match wins. An empty
            // DeviceId therefore selects the first unlinked slot. An ID that is not in the list
            // ends the method before the camera layouts are touched.
            oldDeviceLinkItem = LinkedDeviceList.FirstOrDefault(x => x.LinkedDeviceId.Equals(m.DeviceId));

            if (oldDeviceLinkItem == null)
            {
                return;
            }

            oldIndex = LinkedDeviceList.IndexOf(oldDeviceLinkItem);

            // Only LinkedDeviceList entries are reordered or edited here. The tiles' DevicseID
            // lists are not written by this method. Example with four entries: DealType 1 on index
            // 1 swaps entries 1 and 2.
            if (m.DealType == 0 || m.DealType == 1)
            {
                if (m.DealType == 0)
                {
                    newIndex = oldIndex - 1;
                    if (newIndex < 0)
                    {
                        newIndex = 0;
                    }
                }
                else if (m.DealType == 1)
                {
                    newIndex = oldIndex + 1;
                    if (newIndex > LinkedDeviceList.Count() - 1)
                    {
                        newIndex = LinkedDeviceList.Count() - 1;
                    }
                }

                newDeviceLinkItem = LinkedDeviceList[newIndex];
                LinkedDeviceList[newIndex] = oldDeviceLinkItem;
                LinkedDeviceList[oldIndex] = newDeviceLinkItem;
            }
            else if (m.DealType == 2)
            {
                oldDeviceLinkItem.LinkedDeviceId = "";
            }

            // Any change to projector order invalidates camera grid detection, so every camera
            // layout is reset.
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
            // Second pass over the same camera layouts, which empties their projector filter
            // lists. A DealType other than 0, 1 or 2 edits no entry but still reaches both resets.
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
        }

        private void projectorAutoLinkSim(DeviceTreeUpdateMessage message)
        {
        }

        /// <summary>
        /// Reloads DeviceList so renamed projectors get their new "[nn]name" text. It then rebuilds
        /// the aligned list and redraws without any change in tile count.
        /// </summary>
        private void UpadataDivicesName()
        {
            LoadDeviceList();
            transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);
            sendDrawDeviceCommand_Rect();
        }

        private void changePjLayout(PjLayoutViewModel msg)
        {
            var pjla = PjLayouts.FirstOrDefault(o => o.PjLayoutID == msg.PjLayoutID);
            if (pjla != null)
            {
            }
        }

        /// <summary>
        /// int.Parse throws FormatException on text that is not a whole number. When IsInit is
        /// false, the assignment runs the MinHorUnits case of OnPropertyChanged.
        /// </summary>
        private void changePjLayoutByType(string msg)
        {
            MinHorUnits = int.Parse(msg);
        }
        /// <summary>
        /// Refreshes the blending ratios only when the column count already equals the parsed
        /// value. Any other value does nothing.
        /// </summary>
        private void changePjLayoutNotifyUnityByType(string msg)
        {
            if (HorUnits == int.Parse(msg))
            {
                NotifyUnityToContentsOutlineSim(ObjectId);
                NotifyUnityToLayoutProjectorAll(false);
            }
        }

        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();
        }

        /// <summary>
        /// Runs before the generated setter stores the new value, so the fields capture the
        /// previous grid size.
        /// </summary>
        protected override void OnPropertyChanging(System.ComponentModel.PropertyChangingEventArgs e)
        {
            base.OnPropertyChanging(e);
            string propertyName = e.PropertyName!;
            if (propertyName == nameof(HorUnits) || propertyName == nameof(VerUnits) || propertyName == nameof(Stacks))
            {
                // All three counts are copied together even though only one property changes, so a
                // rollback puts back a consistent grid.
                horUnits = HorUnits;
                verUnits = VerUnits;
                stacks = Stacks;
            }
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Tile-count change returned by createPjLayout: positive when tiles were added,
            // negative when removed. It stays 0 when only stacks changed, on a rollback, and for
            // every non-grid property.
            var del = 0;
            // IsInit marks programmatic updates. While it is true, none of the cascading layout
            // logic below runs. That is why internal writes are wrapped in IsInit = true / false.
            if (!IsInit)
            {
                switch (e.PropertyName)
                {
                    case nameof(HorUnits):
                    case nameof(VerUnits):
                    case nameof(Stacks):
                        // With 5 or more columns the row box is limited to 4, and the reverse
                        // below. Together with checkLayoutUnits this keeps the grid within the
                        // 99-slot total.
                        if (HorUnits >= 5)
                        {
                            // Example: HorUnits 6 caps the rows at 4, so the grid has at most 24
                            // tiles before stacks are counted. checkLayoutUnits still has the
                            // final say through the 99-slot limit.
                            NumberBoxMinVerUnits = 1;
                            NumberBoxMaxVerUnits = 4;
                        }
                        else
                        {
                            NumberBoxMinVerUnits = 1;
                            NumberBoxMaxVerUnits = 19;
                        }


                        if (VerUnits >= 5)
                        {
                            NumberBoxMinHorUnits = 1;
                            NumberBoxMaxHorUnits = 4;
                        }
                        else
                        {
                            NumberBoxMinHorUnits = 1;
                            NumberBoxMaxHorUnits = 19;
                        }
                        // On an invalid grid, restore the snapshot under IsInit so the restore
                        // does not re-enter this handler.
                        if (!checkLayoutUnits())
                        {
                            // Example: 4 × 4 with 6 stacks is 96 slots. Raising the columns to 5
                            // gives 120, which checkLayoutUnits rejects, so HorUnits goes back to
                            // 4 and no tile or link is touched.
                            IsInit = true;
                            HorUnits = horUnits;
                            VerUnits = verUnits;
                            Stacks = stacks;
                            IsInit = false;
                        }
                        else
                        {
                            // Filled only when columns are removed. Passing a non-empty list on to
                            // sendDrawDeviceCommand_Rect makes that redraw skip
                            // DeletePjLayout_Rect.
                            List<ContentsDeviceLinkItem> delLinkedDeviceList = new List<ContentsDeviceLinkItem>();

                            // Zero-padded position names of the tiles that a column increase
                            // creates, such as "04" and "08".
                            List<string> addDeviceProjectionAreaList = new List<string>();

                            // The old H, V and S are kept here because contents.PjLayoutInfo is
                            // overwritten with the new counts before createPjLayout runs.
                            List<int> pjLayoutHVS = new List<int>();
                            pjLayoutHVS.Add(contents.PjLayoutInfo.PjLayoutNumH);
                            pjLayoutHVS.Add(contents.PjLayoutInfo.PjLayoutNumV);
                            pjLayoutHVS.Add(contents.PjLayoutInfo.PjLayoutNumS);

                            if (e.PropertyName == nameof(VerUnits))
                            {
                                // Slots lost when rows change. For example, 3×2 → 3×1 gives 6 − 3
                                // = 3, so 3 × Stacks entries are unlinked from the end of
                                // LinkedDeviceList. A negative value (rows added) skips the loop.
                                var differenceOfPJCount = (contents.PjLayoutInfo.PjLayoutNumH * contents.PjLayoutInfo.PjLayoutNumV) - (HorUnits * VerUnits);

                                if (differenceOfPJCount < 0)
                                {
                                    IsEnablePixelH = false;
                                }

                                // LinkedDeviceList is in tile-name then stack order, so its last
                                // differenceOfPJCount × Stacks entries are exactly the slots of
                                // the removed last rows. Example: 3 × 2 with 2 stacks has 12
                                // entries, and going to 3 × 1 unlinks entries 11 down to 6, the
                                // slots of tiles 04 to 06. Entries are only unlinked here;
                                // createPjLayout trims the tiles.
                                for (var i = 1; i <= differenceOfPJCount * Stacks; i++)
                                {
                                    ContentsDeviceLinkItem delDeviceLink = LinkedDeviceList[LinkedDeviceList.Count - i];
                                    LinkedToDeviceDel(delDeviceLink);
                                }

                                // The counts are written before createPjLayout because it names
                                // new tiles with GetNameHV from these stored counts.
                                contents.PjLayoutInfo.PjLayoutNumH = HorUnits;
                                contents.PjLayoutInfo.PjLayoutNumV = VerUnits;
                                contents.PjLayoutInfo.PjLayoutNumS = Stacks;

                                // Rows are added or removed at the end of the row-major order, so
                                // appending or trimming tiles by count keeps names and positions
                                // aligned. Example: 2 × 2 to 2 × 3 appends "05" and "06".
                                del = createPjLayout();
                            }
                            else if (e.PropertyName == nameof(HorUnits))
                            {
                                // A positive difference means columns were removed. Tiles in the
                                // removed columns are unlinked and collected for createPjLayout to
                                // drop.
                                if ((contents.PjLayoutInfo.PjLayoutNumH * contents.PjLayoutInfo.PjLayoutNumV - HorUnits * VerUnits) > 0)
                                {
                                    // The outer loop walks the old rows, and the inner loop walks
                                    // each removed column, leftmost first.
                                    for (int i = 1; i <= contents.PjLayoutInfo.PjLayoutNumV; i++)
                                    {
                                        for (int j = 1; j <= Math.Abs(HorUnits - contents.PjLayoutInfo.PjLayoutNumH); j++)
                                        {
                                            // Name of a tile in a removed column. For old H = 4,
                                            // new H = 3, V = 2: row 1 gives 3·1 + 1 + 0 = "04",
                                            // and row 2 gives 3·2 + 1 + 1·1 = "08". These are the
                                            // old last-column tiles.
                                            var strNum = (HorUnits * i + j + Math.Abs(HorUnits - contents.PjLayoutInfo.PjLayoutNumH) * (i - 1)).ToString("D2");

                                            // Every stack slot of that tile is unlinked and
                                            // collected, so a tile with 3 stacks adds 3 items that
                                            // share one PjLayoutID.
                                            foreach (var item in LinkedDeviceList.Where(x => x.ProjectionArea.Equals(strNum)).ToList())
                                            {
                                                LinkedToDeviceDel(item);
                                                delLinkedDeviceList.Add(item);
                                            }
                                        }
                                    }

                                    for (int k = 0; k < delLinkedDeviceList.Count(); k++)
                                    {
                                        // transferPjLayoutToDRAtAligned rebuilds the whole list
                                        // from the tiles after createPjLayout in any case.
                                        LinkedDeviceList.Remove(delLinkedDeviceList[k]);
                                    }

                                    contents.PjLayoutInfo.PjLayoutNumH = HorUnits;
                                    contents.PjLayoutInfo.PjLayoutNumV = VerUnits;
                                    contents.PjLayoutInfo.PjLayoutNumS = Stacks;

                                    // The collected items name the tiles to drop by ID, and the
                                    // remaining tiles are renamed to their positions in the
                                    // narrower grid.
                                    del = createPjLayout(delLinkedDeviceList);
                                }
                                else
                                {
                                    // Reached when columns are added. Pixel entry is switched off
                                    // here and is turned back on by CheckEnablePixel at the end of
                                    // this case only if its conditions still hold.
                                    IsEnablePixelV = false;

                                    for (int i = 1; i <= contents.PjLayoutInfo.PjLayoutNumV; i++)
                                    {
                                        // Example with old H = 2, new H = 4, V = 2: row 1 gives
                                        // "03" and "04", and row 2 gives 2·2 + 1 + 2·1 = "07" and
                                        // then "08". These are the right two columns of the 4-wide
                                        // grid.
                                        for (int j = 1; j <= Math.Abs(HorUnits - contents.PjLayoutInfo.PjLayoutNumH); j++)
                                        {
                                            // Name of a tile in an added column. For old H = 3,
                                            // new H = 4, V = 2: row 1 gives "04" and row 2 gives
                                            // 3·2 + 1 + 1 = "08".
                                            var strNum = (contents.PjLayoutInfo.PjLayoutNumH * i + j + Math.Abs(HorUnits - contents.PjLayoutInfo.PjLayoutNumH) * (i - 1)).ToString("D2");

                                            // Names stop at 99, the same cap checkLayoutUnits puts
                                            // on the slot total.
                                            if (int.Parse(strNum) > 99)
                                            {
                                                break;
                                            }

                                            addDeviceProjectionAreaList.Add(strNum);
                                        }
                                    }

                                    contents.PjLayoutInfo.PjLayoutNumH = HorUnits;
                                    contents.PjLayoutInfo.PjLayoutNumV = VerUnits;
                                    contents.PjLayoutInfo.PjLayoutNumS = Stacks;

                                    // pjLayoutHVS still holds the old counts, which this overload
                                    // needs to find each existing tile's row.
                                    del = createPjLayout(addDeviceProjectionAreaList, pjLayoutHVS);
                                }
                            }
                            else if (e.PropertyName == nameof(Stacks))
                            {
                                // Slots lost when stacks are reduced. The inner query selects
                                // entries whose Index is the first tile's stack count minus i, so
                                // the highest stack indexes are unlinked first.
                                var needDelNum = contents.PjLayoutInfo.PjLayoutNumS - Stacks;

                                // A decrease in stacks gives a positive count. An increase gives a
                                // negative count and skips the loop, and the extra empty slots
                                // come from the padding in transferPjLayoutToDRAtAligned.
                                for (int i = 1; i <= needDelNum; i++)
                                {
                                    // The inner count is the number of entries that share the
                                    // first entry's tile ID, which is the old stack count because
                                    // LinkedDeviceList has not been rebuilt yet. Example: 3 stacks
                                    // to 1 gives needDelNum 2, so i = 1 unlinks every Index 2
                                    // entry and i = 2 every Index 1 entry, leaving Index 0.
                                    // LinkedDeviceList must hold at least one entry here.
                                    foreach (var item in LinkedDeviceList.Where(x => x.Index == LinkedDeviceList.Where(y => y.PjLayoutID.Equals(LinkedDeviceList[0].PjLayoutID)).Count() - i).ToList())
                                    {
                                        LinkedToDeviceDel(item);
                                    }
                                }

                                // Only the stack count changes. createPjLayout then finds the tile
                                // count unchanged and returns 0, so the canvas size is not resent.
                                contents.PjLayoutInfo.PjLayoutNumS = Stacks;
                                del = createPjLayout();
                            }

                            // The aligned list is rebuilt from the updated layout before drawing,
                            // so the canvas and LinkedDeviceList match the new grid.
                            transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);
                            // The sign of del decides the drawing path. A negative value (tiles
                            // removed) without collected items also sends DeletePjLayout_Rect.
                            sendDrawDeviceCommand_Rect(del, delLinkedDeviceList);
                            new AutoGeoEdgeblendingController().ClearRecentlyGeoSetting(contents);
                            // The canvas size is resent only when the tile count actually changed.
                            if (del != 0)
                            {
                                System.Drawing.Point objHV = new System.Drawing.Point(HorUnits, VerUnits);
                                WeakReferenceMessenger.Default.Send<object, string>(objHV, MessageToken.UpdateCanvasHW);
                            }

                            // Pixel overlap entry depends on the new grid and its links, so its
                            // availability is re-evaluated here.
                            CheckEnablePixel();
                            // Sent with the content's ID after every accepted grid change.
                            WeakReferenceMessenger.Default.Send(contents.ObjId, MessageToken.ContentsProjectorUpdateStack);
                        }

                        // These resets sit outside the accept/reject branch, so a rejected grid
                        // edit also clears camera grid detection.
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                        break;

                    // The redraw runs first and reads OverlapHorNum and OverlapVerNum directly, so
                    // it already uses the new percent values.
                    case nameof(OverlapHorNum):
                    case nameof(OverlapVerNum):
                        sendDrawDeviceCommand_Rect();
                        contents.PjLayoutInfo.BlendingX = OverlapHorNum;
                        contents.PjLayoutInfo.BlendingY = OverlapVerNum;

                        // The pixel fields are recomputed under IsInit so their change does not
                        // feed back into the percent fields.
                        IsInit = true;

                        if (IsEnablePixelH)
                        {
                            // Percent to pixels, based on the first tile's width. For example, 10
                            // % of 3840 gives 384.
                            OverlapHorNumPixel = Utilities.Utilities.GetNumberDouble(OverlapHorNum / 100d * contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 0);
                        }
                        else
                        {
                            OverlapHorNumPixel = 0;
                        }

                        if (IsEnablePixelV)
                        {
                            // Same conversion against the first tile's height. For example, 10 %
                            // of 2160 gives 216.
                            OverlapVerNumPixel = Utilities.Utilities.GetNumberDouble(OverlapVerNum / 100d * contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 0);
                        }
                        else
                        {
                            OverlapVerNumPixel = 0;
                        }

                        IsInit = false;

                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                        break;

                    case nameof(OverlapHorNumPixel):
                    case nameof(OverlapVerNumPixel):
                        // The pixel path draws each tile at its own resolution and sends
                        // RefershPjLayout instead of the _Rect token.
                        sendDrawDeviceCommandPixel(OverlapHorNumPixel, OverlapVerNumPixel);

                        IsInit = true;
                        // Pixels to percent, rounded to 3 decimals before × 100. For example, 384
                        // / 3840 = 0.1 gives 10.
                        OverlapHorNum = Utilities.Utilities.GetNumberDouble(OverlapHorNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 3) * 100;
                        // Rounding example: 385 px of 3840 gives 0.10026, which rounds to 0.1 and
                        // shows as 10. BlendingX_double is refreshed from the pixel values
                        // themselves by NotifyUnityToContentsOutlineSim at the end of this
                        // handler.
                        OverlapVerNum = Utilities.Utilities.GetNumberDouble(OverlapVerNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 3) * 100;
                        IsInit = false;

                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
                        contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());
                        break;

                    // Raising the minimum column count pulls HorUnits up. The assignment re-enters
                    // this handler through the HorUnits case.
                    case nameof(MinHorUnits):
                        if (HorUnits < MinHorUnits)
                        {
                            HorUnits = MinHorUnits;
                        }
                        break;

                    case nameof(OrientationModeSelectIndex):
                        // The orientation is stored in contents but is not pushed to the
                        // projectors here. OrientationModeChange and LinkedToDevice write it to
                        // each linked projector's ImageDirection.
                        contents.OrientationModeSelectIndex = OrientationModeSelectIndex;
                        transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);
                        sendDrawDeviceCommand_Rect();

                        System.Drawing.Point objHVOMSI = new System.Drawing.Point(HorUnits, VerUnits);
                        // The canvas size is resent on every orientation change. Grid changes
                        // resend it only when the tile count moves.
                        WeakReferenceMessenger.Default.Send<object, string>(objHVOMSI, MessageToken.UpdateCanvasHW);
                        break;

                    case nameof(IsProjection):
                        IsProjectionChanged();
                        break;

                    default:
                        break;
                }
                try
                {
                    if (e.PropertyName!=null)
                    {
                        // The simulation update is skipped for list and minimum-column changes. A
                        // null property name is logged rather than thrown to the caller.
                        if (!(e.PropertyName.Equals(nameof(LinkedDeviceList)) || e.PropertyName.Equals(nameof(MinHorUnits))))
                        {
                            // Runs for every other property change made outside IsInit, including
                            // the grid case after a rollback.
                            NotifyUnityToContentsOutlineSim(ObjectId);
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException("ContentsProjectorDeviceLayoutSectionViewModel.cs OnPropertyChanged PropertyName is null");
                    }

                }
                catch (InvalidOperationException disposedEx)
                {
                    LogUtils.Error(disposedEx);
                }

                // The total is written under IsInit because its setter raises a change that would
                // otherwise run this handler again.
                IsInit = true;
                // The total uses the current counts, so after a rollback it shows the restored
                // grid.
                AllPjLayoutNum = HorUnits * VerUnits * Stacks;
                IsInit = false;
            }
        }

        /// <summary>
        /// Writes the blending ratio with 5-decimal precision into PjLayoutInfo. In percent mode
        /// the value first passes through whole pixels. For example, 10.04 % of 3840 = 385.536 →
        /// 386 px → 386 / 3840 = 0.10052 → 10.052.
        /// </summary>
        public void NotifyUnityToContentsOutlineSim(string objID)
        {
            if (isUnitySend)
            {
                return;
            }

            // Reads the first tile's size, so PjLayoutList must hold at least one tile.
            ContentsOutlineObject contentsOutlineObject = new ContentsOutlineObject();

            if (IsEnablePixelH)
            {
                // Pixel mode takes the ratio straight from the pixel overlap. For example, 384 /
                // 3840 = 0.1 gives 10.
                contents.PjLayoutInfo.BlendingX_double = (Utilities.Utilities.GetNumberDouble((OverlapHorNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth), 5) * 100);
            }
            else
            {
                var blendingXPixel = Utilities.Utilities.GetNumberDouble((OverlapHorNum / 100) * contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 0);
                contents.PjLayoutInfo.BlendingX_double = Utilities.Utilities.GetNumberDouble(blendingXPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 5) * 100;
            }

            if (IsEnablePixelV)
            {
                contents.PjLayoutInfo.BlendingY_double = (Utilities.Utilities.GetNumberDouble((OverlapVerNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight), 5) * 100);
            }
            else
            {
                var blendingYPixel = Utilities.Utilities.GetNumberDouble((OverlapVerNum / 100) * contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 0);
                contents.PjLayoutInfo.BlendingY_double = Utilities.Utilities.GetNumberDouble(blendingYPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 5) * 100;
            }
        }

        /// <summary>
        /// Same blending computation as NotifyUnityToContentsOutlineSim. The two should be kept in
        /// step.
        /// </summary>
        public void NotifyUnityToLayoutProjectorAll(bool isLayout)
        {
            if (isUnitySend)
            {
                return;
            }
            if (IsEnablePixelH)
            {
                contents.PjLayoutInfo.BlendingX_double = (Utilities.Utilities.GetNumberDouble((OverlapHorNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth), 5) * 100);
            }
            else
            {
                var blendingXPixel = Utilities.Utilities.GetNumberDouble((OverlapHorNum / 100) * contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 0);
                contents.PjLayoutInfo.BlendingX_double = Utilities.Utilities.GetNumberDouble(blendingXPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 5) * 100;
            }

            if (IsEnablePixelV)
            {
                contents.PjLayoutInfo.BlendingY_double = (Utilities.Utilities.GetNumberDouble((OverlapVerNumPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight), 5) * 100);
            }
            else
            {
                var blendingYPixel = Utilities.Utilities.GetNumberDouble((OverlapVerNum / 100) * contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 0);
                contents.PjLayoutInfo.BlendingY_double = Utilities.Utilities.GetNumberDouble(blendingYPixel / contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 5) * 100;
            }
        }

        /// <summary>
        /// Grows or shrinks PjLayoutList to HorUnits × VerUnits. Returns new count minus old count:
        /// positive when tiles were added, negative when removed.
        /// </summary>
        private int createPjLayout(List<ContentsDeviceLinkItem>? delLinkedDeviceList = null)
        {
            // Only the tile count is compared, not the stacks, so a stack-only change returns 0
            // and leaves the list as it is. Example: 2 × 2 growing to 3 × 2 gives 6 − 4 = 2.
            var delNum = 0;
            var layoutCount = 0;
            layoutCount = HorUnits * VerUnits;
            delNum = layoutCount - contents.PjLayoutInfo.PjLayoutList.Count;
            if (contents.PjLayoutInfo.PjLayoutList.Count < layoutCount)
            {
                // New tiles are appended with position names "01", "02", … and one empty device
                // slot per stack.
                for (int i = contents.PjLayoutInfo.PjLayoutList.Count; i < layoutCount; i++)
                {
                    // Each new tile gets a fresh GUID as ObjId. DevicseID links, LinkedDeviceList
                    // items and projector ParentId values refer to tiles by this ID.
                    PjLayout item = new PjLayout();
                    item.ObjId = Guid.NewGuid().ToString();
                    item.ParentId = contents.ObjId;
                    item.ObjName = (i + 1).ToString("00");
                    // PjLayoutNumH and PjLayoutNumV must already hold the new counts, which is why
                    // the callers write them before calling.
                    item.ObjNameHV = Utilities.Utilities.GetNameHV(item.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                    item.Is3DObject = true;
                    for (int j = 0; j < Stacks; j++)
                    {
                        item.DevicseID.Add(string.Empty);
                    }

                    contents.PjLayoutInfo.PjLayoutList.Add(item);
                }
            }
            else if (contents.PjLayoutInfo.PjLayoutList.Count > layoutCount)
            {
                // When a list of removed links is given, the tiles it references are removed. All
                // remaining tiles are then renumbered from "01" so names stay contiguous.
                if (delLinkedDeviceList != null && delLinkedDeviceList.Count > 0)
                {
                    for (var i = 0; i < delLinkedDeviceList.Count(); i++)
                    {
                        // A tile ID appears once per stack among the collected items. After the
                        // first removal the lookup finds nothing, and List.Remove(null) returns
                        // false, so the duplicates remove nothing more.
                        var pjLayout = contents.PjLayoutInfo.PjLayoutList.Where(x => x.ObjId == delLinkedDeviceList[i].PjLayoutID).FirstOrDefault();

                        contents.PjLayoutInfo.PjLayoutList.Remove(pjLayout);
                    }

                    // Example: 4 × 2 losing column 4 removes "04" and "08". The remaining tiles
                    // 01, 02, 03, 05, 06 and 07 become 01 to 06, so old 05 is now 04, the first
                    // tile of row 2 in the 3-wide grid. This depends on the list being in name
                    // order, the order transferPjLayoutToDRAtAligned leaves it in.
                    for (var i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
                    {
                        contents.PjLayoutInfo.PjLayoutList[i].ObjName = (i + 1).ToString("D2");
                        contents.PjLayoutInfo.PjLayoutList[i].ObjNameHV =
                            Utilities.Utilities.GetNameHV(contents.PjLayoutInfo.PjLayoutList[i].ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                    }
                }
                else
                {
                    // Without such a list, tiles are trimmed from the end.
                    for (var i = contents.PjLayoutInfo.PjLayoutList.Count; i > layoutCount; i--)
                    {
                        // Example: 3 × 2 to 3 × 1 removes indexes 5, 4 and 3, which are the tiles
                        // of the old last row.
                        contents.PjLayoutInfo.PjLayoutList.RemoveAt(i - 1);
                    }
                }
            }

            return delNum;
        }

        /// <summary>
        /// Inserts tiles for added columns. New tiles default to 3840×2160, and existing tiles are
        /// renamed to their positions in the wider grid. Returns the number of tiles added.
        /// </summary>
        private int createPjLayout(List<string> addDeviceProjectionAreaList, List<int> pjLayoutHVS)
        {
            List<PjLayout> addPjLayoutList = new List<PjLayout>();
            List<PjLayout> pjLayoutList = new List<PjLayout>();
            for (var i = 0; i < addDeviceProjectionAreaList.Count; i++)
            {
                PjLayout item = new PjLayout();
                item.ObjId = Guid.NewGuid().ToString();
                item.ParentId = contents.ObjId;
                item.ObjName = addDeviceProjectionAreaList[i];
                // The numbers already used by projectors and by tiles created earlier in this call
                // are combined before GetMaxNumWithVacancy picks ObjNumId, so the earlier picks
                // are taken into account.
                var deviceNumIdList = IIACommonUtility.GetNumList(MasterDataManager.Default.ProjectorList);
                deviceNumIdList.AddRange(addPjLayoutList.Select(x => x.ObjNumId));
                item.ObjNumId = IIACommonUtility.GetMaxNumWithVacancy(deviceNumIdList);
                item.ObjNameHV = Utilities.Utilities.GetNameHV(item.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                item.Is3DObject = true;
                item.LayoutWidth = 3840;
                item.LayoutHeight = 2160;
                for (int j = 0; j < Stacks; j++)
                {
                    item.DevicseID.Add(string.Empty);
                }

                addPjLayoutList.Add(item);
            }
            int pjLayoutCountInV = 0;
            int pjLayoutCountInAdd = 1;
            // Trace for old H = 3, new H = 4, V = 2 with added names 04 and 08. Tiles 01 to 03 are
            // kept. At 04, the new tile 04 is placed and the old one becomes 05. Old 05 now
            // clashes with that name and becomes 06, and old 06 becomes 07. The loop after this
            // one appends the new 08, and sorting gives 01 to 08.
            for (var i = 0; i < contents.PjLayoutInfo.PjLayoutList.Count; i++)
            {
                var contentsObjName = contents.PjLayoutInfo.PjLayoutList[i].ObjName;
                // Row of an existing tile in the old grid, from name ÷ old column count. The shift
                // below moves a tile by (new H − old H) × (row − 1). For example, with old H = 3
                // and new H = 4, "04" gives 4 / 3 = 1.33 → row 2, so it is shifted by 1 to "05".
                var value = decimal.Parse(contentsObjName) / pjLayoutHVS[0];
                if (value <= 1)
                {
                    pjLayoutCountInAdd = (int)Math.Ceiling(value) + 1;
                }
                else
                {
                    pjLayoutCountInAdd = (int)Math.Ceiling(value);
                }
                // An existing tile is renamed only when its name is already taken in the new list,
                // either by a renamed earlier tile or, in the branch below, by an added tile.
                // Tiles are visited in name order, so one rename can cascade to the next.
                if (!addDeviceProjectionAreaList.Contains(contentsObjName))
                {
                    if (pjLayoutList.Where(x => x.ObjName.Equals(contentsObjName)).ToList().Count() > 0)
                    {
                        contents.PjLayoutInfo.PjLayoutList[i].ObjName = (int.Parse(contents.PjLayoutInfo.PjLayoutList[i].ObjName) +
                            (contents.PjLayoutInfo.PjLayoutNumH - pjLayoutHVS[0]) * (pjLayoutCountInAdd - 1)).ToString("D2");

                        contents.PjLayoutInfo.PjLayoutList[i].ObjNameHV = Utilities.Utilities.GetNameHV(contents.PjLayoutInfo.PjLayoutList[i].ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                        pjLayoutList.Add(contents.PjLayoutInfo.PjLayoutList[i]);
                    }
                    else
                    {
                        pjLayoutList.Add(contents.PjLayoutInfo.PjLayoutList[i]);
                    }
                }
                else
                {
                    // Added tiles are used in the order of addDeviceProjectionAreaList, which is
                    // ascending, matching the order in which their names are met here.
                    pjLayoutList.Add(addPjLayoutList[pjLayoutCountInV]);
                    pjLayoutCountInV++;
                    contents.PjLayoutInfo.PjLayoutList[i].ObjName = (int.Parse(contents.PjLayoutInfo.PjLayoutList[i].ObjName) +
                        (contents.PjLayoutInfo.PjLayoutNumH - pjLayoutHVS[0]) * (pjLayoutCountInAdd - 1)).ToString("D2");

                    contents.PjLayoutInfo.PjLayoutList[i].ObjNameHV = Utilities.Utilities.GetNameHV(contents.PjLayoutInfo.PjLayoutList[i].ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                    pjLayoutList.Add(contents.PjLayoutInfo.PjLayoutList[i]);
                }
            }

            // Added tiles not yet placed by the loop above are appended, unless a tile with that
            // name already exists.
            for (var i = pjLayoutCountInV; i < addDeviceProjectionAreaList.Count(); i++)
            {
                if (pjLayoutList.Where(x => x.ObjName.Equals(addDeviceProjectionAreaList[i])).ToList().Count() <= 0)
                {
                    pjLayoutList.Add(addPjLayoutList[i]);
                }
            }

            // Ordered numerically so the list follows grid order again.
            pjLayoutList = pjLayoutList.OrderBy(x => int.Parse(x.ObjName)).ToList();

            // PjLayoutList is cleared and refilled, so the tiles keep their object identity while
            // the order changes.
            contents.PjLayoutInfo.PjLayoutList.Clear();
            contents.PjLayoutInfo.PjLayoutList.AddRange(pjLayoutList);
            // The count of added tiles becomes the positive del the caller passes to the redraw.
            return addPjLayoutList.Count();
        }

        private void transferPjLayoutToDRAtAligned(List<PjLayout> pjLayoutList)
        {
            // Example: tiles 01 and 02 with 2 stacks give four items: 01/0, 01/1, 02/0 and 02/1.
            // The stack-reduction code in OnPropertyChanged depends on this grouping.
            ObservableCollection<ContentsDeviceLinkItem> aligendLinkedDeviceList = new ObservableCollection<ContentsDeviceLinkItem>();
            // An ordinal string sort gives grid order only because names are zero-padded to two
            // digits.
            pjLayoutList.Sort((x, y) => x.ObjName.CompareTo(y.ObjName));
            // The Sort above works in place on the list passed in, which callers give as
            // contents.PjLayoutInfo.PjLayoutList, so the stored tiles are also left in name order.
            foreach (var pjLayout in pjLayoutList)
            {
                // Each tile's device slot list is trimmed or padded with empty IDs to exactly
                // Stacks entries, so the DevicseID[i] reads below stay in range.
                if (pjLayout.DevicseID.Count > Stacks)
                {
                    for(int deIndex = pjLayout.DevicseID.Count; deIndex > Stacks; deIndex--)
                    {
                        pjLayout.DevicseID.RemoveAt(deIndex-1);
                    }
                }
                else if (pjLayout.DevicseID.Count < Stacks)
                {
                    for (int deIndex = pjLayout.DevicseID.Count; deIndex < Stacks; deIndex++)
                    {
                        pjLayout.DevicseID.Add(string.Empty);
                    }
                }
                for (int i = 0; i < Stacks; i++)
                {
                    ContentsDeviceLinkItem contentsDeviceLinkItem = new ContentsDeviceLinkItem();
                    contentsDeviceLinkItem.PjLayoutID = pjLayout.ObjId;
                    // A tile with an empty name is shown as "01".
                    contentsDeviceLinkItem.ProjectionArea = string.IsNullOrEmpty(pjLayout.ObjName) ? "01" : pjLayout.ObjName;
                    // ObjNameHV is recomputed from the current counts on every call, so the names
                    // follow a grid change.
                    pjLayout.ObjNameHV = Utilities.Utilities.GetNameHV(pjLayout.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                    contentsDeviceLinkItem.ProjectionAreaHV = pjLayout.ObjNameHV;
                    contentsDeviceLinkItem.Index = i;
                    // The link comes straight from the tile's slot, so this list shows exactly
                    // what the DevicseID slots hold.
                    contentsDeviceLinkItem.LinkedDeviceId = pjLayout.DevicseID[i];
                    aligendLinkedDeviceList.Add(contentsDeviceLinkItem);
                }
            }

            // The list is replaced as a whole rather than edited, so bindings see a single change.
            LinkedDeviceList = aligendLinkedDeviceList;
        }

        private void sendDrawDeviceCommand(int pjLayoutNum = 0, List<ContentsDeviceLinkItem>? delLinkedDeviceList = null)
        {
        }

        /// <summary>
        /// pjLayoutNum is the tile-count change. Zero or a positive value redraws once. A negative
        /// value first sends DeletePjLayout_Rect with that count, unless delLinkedDeviceList has
        /// items, and then redraws.
        /// </summary>
        private void sendDrawDeviceCommand_Rect(int pjLayoutNum = 0, List<ContentsDeviceLinkItem>? delLinkedDeviceList = null)
        {
            List<PjLayoutViewModel> pjLayouts = new List<PjLayoutViewModel>();
            if (pjLayoutNum >= 0)
            {
                // Rectangles are drawn at a fixed size per display mode, not at each tile's
                // resolution. Mode 0 uses 3840×2160, mode 1 uses 2720×1530, and mode 2 uses
                // 800×900.
                pjLayouts = getAlignedDrawInfo(CommonGlobal.ShowModel);
                WeakReferenceMessenger.Default.Send(pjLayouts, MessageToken.RefershPjLayout_Rect);
                return;
            }
            else if (pjLayoutNum < 0)
            {
                if (delLinkedDeviceList != null && delLinkedDeviceList.Count() > 0)
                {
                    pjLayouts = getAlignedDrawInfo(CommonGlobal.ShowModel);
                    WeakReferenceMessenger.Default.Send(pjLayouts, MessageToken.RefershPjLayout_Rect);
                    return;
                }
                // Example: 3 × 2 to 3 × 1 gives −3, so the delete message carries −3 before the
                // refresh.
                WeakReferenceMessenger.Default.Send(new TransferValueMessage<int>(pjLayoutNum), MessageToken.DeletePjLayout_Rect);
                pjLayouts = getAlignedDrawInfo(CommonGlobal.ShowModel);
                WeakReferenceMessenger.Default.Send(pjLayouts, MessageToken.RefershPjLayout_Rect);
            }
        }

        /// <summary>
        /// Draws with the pixel overlap values passed in, which shadow the properties of the same
        /// names.
        /// </summary>
        private void sendDrawDeviceCommandPixel(double OverlapHorNumPixel, double OverlapVerNumPixel)
        {
            List<PjLayoutViewModel> pjLayouts = new List<PjLayoutViewModel>();
            pjLayouts = getAlignedDrawInfoPixel(OverlapHorNumPixel, OverlapVerNumPixel);
            WeakReferenceMessenger.Default.Send(pjLayouts, MessageToken.RefershPjLayout);
        }

        /// <summary>
        /// Builds one rectangle per grid position in row-major order, HorUnits × VerUnits of them.
        /// A position with no tile of that name still yields an item, holding only default geometry
        /// and its link descriptions. A showModel other than 0, 1 or 2 returns an empty list.
        /// </summary>
        private List<PjLayoutViewModel> getAlignedDrawInfo(int showModel)
        {
            List<PjLayoutViewModel> pjLayouts = new List<PjLayoutViewModel>();
            if (showModel == 0 || showModel == 1)
            {
                double width = 0;
                double height = 0;
                if (showModel == 0)
                {
                    width = 3840;
                    height = 2160;
                }
                else if (showModel == 1)
                {
                    width = 2720;
                    height = 1530;
                }
                // The step between tiles is (1 − overlap). For example, at 10 % overlap tile
                // column 2 starts at 3840 × 2 × 0.9 = 6912.
                double offsetX = 1-(OverlapHorNum / 100);
                double offsetY = 1- (OverlapVerNum / 100);
                for (int i = 0; i < VerUnits; i++)
                {
                    for (int j = 0; j < HorUnits; j++)
                    {
                        // Position names run across each row. With 3 columns, row 2 column 1 is
                        // 1·3 + 0 + 1 = "04".
                        var num = i * HorUnits + j + 1;
                        var strPjArea = num.ToString("00");
                        PjLayoutViewModel item = new PjLayoutViewModel();
                        var pjLayout = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjName == strPjArea);
                        if (pjLayout != null)
                        {
                            item.PjLayoutID = pjLayout.ObjId;
                            item.PjLayoutName = pjLayout.ObjName;
                            item.PjLayoutNameHV = Utilities.Utilities.GetNameHV(pjLayout.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                            item.IsAlignLayoutType = true;
                            if (OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.Forward_Horizontal || OrientationModeSelectIndex == ContentsOutlineObject.Layout_RenderingModeListMode.BackProjection_Horizontal)
                            {
                                item.Width = pjLayout.LayoutWidth != 0 ? width : width;
                                item.Height = pjLayout.LayoutHeight != 0 ? height : height;

                                item.Left = item.Width * j * offsetX;
                                item.Top = item.Height * i * offsetY;

                                item.Right = item.Left + (pjLayout.LayoutWidth != 0 ? width : width);
                                item.Bottom = item.Top + (pjLayout.LayoutHeight != 0 ? height : height);
                                item.CenterPoint = new System.Windows.Point((item.Left + item.Right) / 2, (item.Top + item.Bottom) / 2);
                            }
                            else
                            {
                                // Orientations other than the two horizontal ones swap the
                                // rectangle: the height takes the mode's width, the width takes
                                // its height, Top uses the horizontal overlap factor and Left uses
                                // the vertical one. Example in mode 0 at 10 % horizontal overlap:
                                // row 2 starts at 3840 × 1 × 0.9 = 3456.
                                item.Height = pjLayout.LayoutWidth != 0 ? width : width;
                                item.Width = pjLayout.LayoutHeight != 0 ? height : height;
                                item.Top = item.Height * i * offsetX;
                                item.Left = item.Width * j * offsetY;

                                item.Bottom = item.Top + (pjLayout.LayoutWidth != 0 ? width : width);
                                item.Right = item.Left + (pjLayout.LayoutHeight != 0 ? height : height);
                                item.CenterPoint = new System.Windows.Point((item.Left + item.Right) / 2, (item.Top + item.Bottom) / 2);
                            }
                        }

                        // One description entry per stack slot. An empty string keeps the slot's
                        // position when nothing is linked.
                        var linkedDeviceIdList = LinkedDeviceList.ToList().FindAll(o => o.ProjectionArea == strPjArea);
                        if (linkedDeviceIdList.Count > 0)
                        {
                            foreach (ContentsDeviceLinkItem deviceLinkItem in linkedDeviceIdList)
                            {
                                if (string.IsNullOrEmpty(deviceLinkItem.LinkedDeviceId))
                                {
                                    item.PjlayoutDescriptionList?.Add("");
                                }
                                else
                                {
                                    item.PjlayoutDescriptionList?.Add(deviceLinkItem.LinkedDeviceId);
                                }
                            }
                        }
                        pjLayouts.Add(item);
                    }
                }
            }
            else if (showModel == 2)
            {
                // Mode 2 uses a fixed 800 × 900 rectangle for every orientation, with Top stepped
                // by the horizontal factor and Left by the vertical one. Example at 0 % overlap:
                // column 3 has Left 800 × 2 = 1600.
                double offsetX = 1-(OverlapHorNum / 100);
                double offsetY = 1 - (OverlapVerNum / 100);
                for (int i = 0; i < VerUnits; i++)
                {
                    for (int j = 0; j < HorUnits; j++)
                    {
                        var num = i * HorUnits + j + 1;
                        var strPjArea = num.ToString("00");
                        PjLayoutViewModel item = new PjLayoutViewModel();
                        var pjLayout = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjName == strPjArea);
                        if (pjLayout != null)
                        {
                            item.PjLayoutID = pjLayout.ObjId;
                            item.PjLayoutName = pjLayout.ObjName;
                            item.PjLayoutNameHV = Utilities.Utilities.GetNameHV(pjLayout.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                            item.IsAlignLayoutType = true;
                            item.Height = 900;
                            item.Width = 800;

                            item.Top = item.Height * i * offsetX;
                            item.Left = item.Width * j * offsetY;

                            item.Bottom = item.Top + 900;
                            item.Right = item.Left + 800;
                            item.CenterPoint = new System.Windows.Point((item.Left + item.Right) / 2, (item.Top + item.Bottom) / 2);
                        }

                        // Same per-slot description list as in the modes above, one entry per
                        // linked-list item at this position.
                        var linkedDeviceIdList = LinkedDeviceList.ToList().FindAll(o => o.ProjectionArea == strPjArea);
                        if (linkedDeviceIdList.Count > 0)
                        {
                            foreach (ContentsDeviceLinkItem deviceLinkItem in linkedDeviceIdList)
                            {
                                if (string.IsNullOrEmpty(deviceLinkItem.LinkedDeviceId))
                                {
                                    item.PjlayoutDescriptionList?.Add("");
                                }
                                else
                                {
                                    item.PjlayoutDescriptionList?.Add(deviceLinkItem.LinkedDeviceId);
                                }
                            }
                        }
                        pjLayouts.Add(item);
                    }
                }
            }

            return pjLayouts;
        }

        /// <summary>
        /// Pixel variant: each tile uses its own resolution (default 3840×2160) and subtracts a
        /// fixed pixel overlap per step. For example, 3840 × 2 − 384 × 2 = 6912.
        /// </summary>
        private List<PjLayoutViewModel> getAlignedDrawInfoPixel(double OverlapHorNumPixel, double OverlapVerNumPixel)
        {
            List<PjLayoutViewModel> pjLayouts = new List<PjLayoutViewModel>();

            for (int i = 0; i < VerUnits; i++)
            {
                for (int j = 0; j < HorUnits; j++)
                {
                    // strPjArea matches tile names because both use two-digit, zero-padded
                    // numbers.
                    var strPjArea = (i * HorUnits + j + 1).ToString("00");
                    PjLayoutViewModel item = new PjLayoutViewModel();
                    var pjLayout = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjName == strPjArea);
                    if (pjLayout != null)
                    {
                        item.PjLayoutID = pjLayout.ObjId;
                        item.PjLayoutName = pjLayout.ObjName;
                        item.PjLayoutNameHV = Utilities.Utilities.GetNameHV(pjLayout.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                        item.IsAlignLayoutType = true;
                        // A stored width or height of 0 falls back to 3840 × 2160.
                        item.Width = pjLayout.LayoutWidth != 0 ? pjLayout.LayoutWidth : 3840;
                        item.Height = pjLayout.LayoutHeight != 0 ? pjLayout.LayoutHeight : 2160;

                        item.Left = item.Width * j - (OverlapHorNumPixel * j);
                        item.Top = item.Height * i - (OverlapVerNumPixel * i);

                        item.Right = item.Left + (pjLayout.LayoutWidth != 0 ? pjLayout.LayoutWidth : 3840);
                        item.Bottom = item.Top + (pjLayout.LayoutHeight != 0 ? pjLayout.LayoutHeight : 2160);
                        item.CenterPoint = new System.Windows.Point((item.Left + item.Right) / 2, (item.Top + item.Bottom) / 2);
                    }

                    var linkedDeviceIdList = LinkedDeviceList.ToList().FindAll(o => o.ProjectionArea == strPjArea);
                    if (linkedDeviceIdList.Count > 0)
                    {
                        foreach (ContentsDeviceLinkItem deviceLinkItem in linkedDeviceIdList)
                        {
                            // Names are joined with CRLF. While the text is still empty, the next
                            // name replaces it instead of being appended, so leading unlinked
                            // slots leave no blank lines.
                            if (string.IsNullOrEmpty(item.PjlayoutDescription))
                            {
                                item.PjlayoutDescription = getLinkedDeviceShowName(deviceLinkItem.LinkedDeviceId);
                            }
                            else
                            {
                                item.PjlayoutDescription += "\r\n" + getLinkedDeviceShowName(deviceLinkItem.LinkedDeviceId);
                            }
                        }
                    }
                    pjLayouts.Add(item);
                }
            }

            return pjLayouts;
        }

        /// <summary>
        /// PjLayoutに表示されるプロジェクター名を取得する
        /// </summary>
        /// <param name="deviceID"></param>
        /// <returns></returns>
        private string getLinkedDeviceShowName(string deviceID)
        {
            // A projector layer is shown as "parent name - layer name". Other object types give an
            // empty string.
            string deviceShowName = string.Empty;
            // An ID with no master-data object gives an empty name.
            var baseObj = MasterDataManager.Default.GetObject(deviceID);
            if (baseObj != null)
            {
                switch (baseObj.ObjType)
                {
                    case ObjectTypes.Projector:
                        deviceShowName = baseObj.ObjName;
                        break;

                    case ObjectTypes.ProjectorLayer:
                        // For a layer, the parent object is looked up by ParentId and its name
                        // comes first. A parent named A and a layer named B give "A - B".
                        deviceShowName = MasterDataManager.Default.GetObject(baseObj.ParentId).ObjName + " - " + baseObj.ObjName;
                        break;

                    default:
                        break;
                }
            }
            return deviceShowName;
        }

        /// <summary>
        /// Lists the projectors linked to a contents outline. Each found projector has its ParentId
        /// set to its tile's ID as a side effect.
        /// </summary>
        private List<ProjectorObject> getAllProjectorByContentId(string deviceID)
        {
            string projectorID = string.Empty;
            List<ProjectorObject> projectors = new List<ProjectorObject>();

            // Only a ContentsOutline object is walked. Any other ID, or an unknown one, yields an
            // empty list, and empty slot IDs and non-projector objects are skipped.
            var baseOjb = MasterDataManager.Default.GetObject(deviceID);
            if (baseOjb != null && baseOjb.ObjType == ObjectTypes.ContentsOutline)
            {
                foreach (PjLayout pjLayout in ((ContentsOutlineObject)baseOjb).PjLayoutInfo.PjLayoutList)
                {
                    foreach (var projector in pjLayout.DevicseID)
                    {
                        var obj = MasterDataManager.Default.GetObject(projector);
                        if (obj != null && obj.ObjType == ObjectTypes.Projector)
                        {
                            obj.ParentId = pjLayout.ObjId;
                            obj.ObjType = ObjectTypes.Projector;
                            projectors.Add((ProjectorObject)obj);
                        }
                    }
                }
            }

            return projectors;
        }

        /// <summary>
        /// LinkedDeviceIdを削除する
        /// </summary>
        public void LinkedToDeviceDel(object obj)
        {
            // Clears one stack slot, resets the tile to 3840×2160, and sends an unlink message for
            // the projector that was in it. When that projector is listed, its resolution is
            // applied to the tile's size instead.
            ContentsDeviceLinkItem contentsDeviceLinkItem = (ContentsDeviceLinkItem)obj;
            // DeviceList is reloaded first, so the lookup of the old device below sees current
            // data.
            LoadDeviceList();

            var pjLayout = getPjLayoutDel(contentsDeviceLinkItem.PjLayoutID);
            if (pjLayout == null)
            {
                return;
            }
            // contentsDeviceLinkItem.Index must be a valid slot in DevicseID.
            // transferPjLayoutToDRAtAligned sizes that list to Stacks.
            var oldDeviceId = pjLayout.DevicseID[contentsDeviceLinkItem.Index];
            // Only this stack slot is cleared. Other stacks on the same tile keep their links.
            pjLayout.DevicseID[contentsDeviceLinkItem.Index] = "";
            pjLayout.LayoutWidth = 3840;
            pjLayout.LayoutHeight = 2160;
            string pjLayoutDescription = string.Empty;
            DeviceInfoItem newDevice = new DeviceInfoItem();

            foreach (var item in pjLayout.DevicseID)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    // Example: with slots A, "" and B after the clear, the text is "A\r\nB\r\n",
                    // which is trimmed to "A\r\nB".
                    pjLayoutDescription += getLinkedDeviceShowName(item) + "\r\n";
                }
            }

            if (pjLayout.DevicseID.Count > 0)
            {
                // The old occupant is looked up in DeviceList. When it is listed, the tile takes
                // its resolution (a 0 falls back to 3840 × 2160) and the device is marked
                // unlinked.
                newDevice = DeviceList.FirstOrDefault(x => x.DeviceID == oldDeviceId);
            }

            List<PjLayoutViewModel> pjLayoutViewModels = new List<PjLayoutViewModel>();
            PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
            pjLayoutViewModel.PjLayoutID = contentsDeviceLinkItem.PjLayoutID;
            pjLayoutViewModel.PjlayoutDescription = pjLayoutDescription.Trim();
            if (newDevice != null && !string.IsNullOrEmpty(newDevice.DeviceID))
            {
                pjLayoutViewModel.Width = (newDevice.ResolutionInfo.Width != 0 ? newDevice.ResolutionInfo.Width : 3840);
                pjLayoutViewModel.Height = newDevice.ResolutionInfo.Height != 0 ? newDevice.ResolutionInfo.Height : 2160;
                pjLayout.LayoutWidth = pjLayoutViewModel.Width;
                pjLayout.LayoutHeight = pjLayoutViewModel.Height;
                newDevice.IsLinkDevice = false;
            }
            pjLayoutViewModels.Add(pjLayoutViewModel);
            if (!string.IsNullOrEmpty(oldDeviceId))
            {
                // Unlink message for the old projector, carrying this content's ID.
                ProjectorLinkToContenArea contenArea = new ProjectorLinkToContenArea();
                contenArea.ContentAreaId = ObjectId;
                if (!string.IsNullOrEmpty(oldDeviceId))
                {
                    contenArea.LinkTo = false;
                    contenArea.ProjectorId = oldDeviceId;
                    WeakReferenceMessenger.Default.Send(contenArea);
                }
                var device = MasterDataManager.Default.ProjectorList.FirstOrDefault(x => x.ObjId.Equals(oldDeviceId));
                if (device != null)
                {
                    // Clearing ParentId in the master projector list makes the next LoadDeviceList
                    // treat the projector as unlinked, and LoadedAllProjectorList still keeps it
                    // as a candidate.
                    device.ParentId = "";
                }
            }

            new AutoGeoEdgeblendingController().ClearRecentlyGeoSetting(contents);

            //LinkDevice件数を更新
            var deviceCount = 0;
            // The linked count is taken from DeviceList after LoadDeviceList and the ParentId
            // reset above.
            foreach (var device in DeviceList)
            {
                if (device.IsLinkDevice)
                {
                    deviceCount++;
                }
            }
            // Example: three listed devices marked linked, with the removed one among them, gives
            // 2.
            RegPjLayoutNum = deviceCount;
            DeviceShowHide();
        }

        /// <summary>
        /// Looks the tile up by ObjId in contents. Returns null when contents is null or no tile
        /// has that ID.
        /// </summary>
        private PjLayout? getPjLayoutDel(string deviceID)
        {
            PjLayout? ret = null;
            var baseObject = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            if (contents != null)
            {
                ret = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == deviceID);
            }
            return ret;
        }

        /// <summary>
        /// 設定の水平と垂直の投射の数
        /// </summary>
        /// <returns></returns>
        private bool checkLayoutUnits()
        {
            // Example: 4 × 4 × 6 = 96 passes, and 5 × 4 × 5 = 100 fails. A zero or negative count
            // fails at the first checks.
            var bResult = false;
            if (HorUnits < 1 || HorUnits > 99)
            {
                return bResult;
            }
            if (VerUnits < 1 || VerUnits > 99)
            {
                return bResult;
            }

            if (Stacks < 1 || Stacks > 6)
            {
                return bResult;
            }

            if (HorUnits * VerUnits * Stacks > 99)
            {
                bResult = false;
            }
            else
            {
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// UIの行×列から接続データのデータ行を生成する
        /// </summary>
        private void updatePjLayout()
        {
            // Used by InitPageData under IsInit. With unchanged counts createPjLayout leaves the
            // tiles as they are, and the aligned list is rebuilt from them.
            createPjLayout();
            transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);
        }

        /// <summary>
        /// detvceIDからPjLayout取得
        /// </summary>
        /// <param name="deviceID"></param>
        private PjLayout? getPjLayout(string deviceID)
        {
            // Same lookup as getPjLayoutDel. LinkedToDevice uses it to find the tile a projector
            // was dropped on.
            PjLayout? ret = null;
            var baseObject = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
            if (contents != null)
            {
                ret = contents.PjLayoutInfo.PjLayoutList.Find(o => o.ObjId == deviceID);
            }
            return ret;
        }

        public override void UpdateShowData(string objectId)
        {
            // IsInit keeps every property write below out of the layout cascade until it is
            // cleared further down.
            IsInit = true;
            base.UpdateShowData(objectId);
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<ContentAreaMsg>();
            // contents is resolved only while it is null. Once set, later calls keep the same
            // object whatever objectId they pass.
            if (contents == null)
            {
                if (MasterDataManager.Default.GetObject(ObjectId) is ContentsOutlineObject)
                {
                    contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
                }
                else
                {
                    return;
                }
            }
            

            // Loaded before the link count below, which reads IsLinkDevice from DeviceList.
            LoadDeviceList();

            var pjLayoutInformation = contents.PjLayoutInfo;
            // Setting 1 to −1 first forces the next assignment to raise a change, even when the
            // stored count is also 1, because the generated setter ignores equal values. IsInit
            // keeps both writes out of the layout logic.
            if (HorUnits == 1)
            {
                HorUnits = -1;
            }
            if (VerUnits == 1)
            {
                VerUnits = -1;
            }
            if (Stacks == 1)
            {
                Stacks = -1;
            }
            HorUnits = pjLayoutInformation.PjLayoutNumH;
            VerUnits = pjLayoutInformation.PjLayoutNumV;
            Stacks = pjLayoutInformation.PjLayoutNumS;

            // Written under IsInit, so no redraw or pixel conversion runs here. The redraw below
            // covers it.
            OverlapHorNum = pjLayoutInformation.BlendingX;
            OverlapVerNum = pjLayoutInformation.BlendingY;

            OrientationModeSelectIndex = contents.OrientationModeSelectIndex;
            // Rebuilt before drawing, because getAlignedDrawInfo reads LinkedDeviceList for the
            // slot descriptions.
            transferPjLayoutToDRAtAligned(pjLayoutInformation.PjLayoutList);

            sendDrawDeviceCommand_Rect();

            //LinkedPJ件数表示
            var deviceCount = 0;
            foreach (var device in DeviceList)
            {
                if (device.IsLinkDevice)
                {
                    deviceCount++;
                }
            }
            // The linked count comes from the DeviceList that was just loaded.
            RegPjLayoutNum = deviceCount;
            //PJ総数表示
            AllPjLayoutNum = HorUnits * VerUnits * Stacks;

            IsInit = false;
            // The device list is refreshed inside a progress dialog on the UI thread, because
            // LoadDeviceList may query projectors.
            Application.Current.Dispatcher.Invoke(() =>
            {
                ProgressBarWindow.ShowDialog(() =>
                {
                    DeviceShowHide();
                });
            });

            // Reapplies the current image direction to every linked projector.
            OrientationModeChange(null);
        }

        private void sendDrawDeviceForFreeCommand(List<PjLayout> pjLayouts)
        {
            // Free-layout drawing. Each tile is drawn at its stored start, end, centre, size and
            // rotation instead of at a grid position, and the list is sent with RefershPjLayout.
            List<PjLayoutViewModel> pjLayoutViewModels = new List<PjLayoutViewModel>();

            CommonGlobal.IsAlignLayoutType = IsAlignLayoutType;
            foreach (var pjLayout in pjLayouts)
            {
                PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
                pjLayoutViewModel.PjLayoutID = pjLayout.ObjId;
                pjLayoutViewModel.PjLayoutName = pjLayout.ObjName;
                pjLayoutViewModel.PjlayoutDescription = pjLayout.PjlayoutDescription;
                pjLayoutViewModel.Left = pjLayout.StartX;
                pjLayoutViewModel.Top = pjLayout.StartY;
                pjLayoutViewModel.Width = pjLayout.LayoutWidth;
                pjLayoutViewModel.Height = pjLayout.LayoutHeight;
                pjLayoutViewModel.RotateAngle = pjLayout.Rotation;
                pjLayoutViewModel.IsAlignLayoutType = IsAlignLayoutType;
                pjLayoutViewModel.Right = pjLayout.EndX;
                pjLayoutViewModel.Bottom = pjLayout.EndY;
                pjLayoutViewModel.CenterPoint = pjLayout.Center;
                pjLayoutViewModels.Add(pjLayoutViewModel);
            }
            WeakReferenceMessenger.Default.Send(pjLayoutViewModels, MessageToken.RefershPjLayout);
        }

        /// <summary>
        /// Pixel overlap is allowed only when every slot (H × V × S) is linked to a listed device
        /// and all of them share one resolution. The pixel maximum is that resolution, and an axis
        /// with a single tile stays disabled.
        /// </summary>
        public void CheckEnablePixel()
        {
            var firstResolutionWidth = 0;
            var firstResolutionHeight = 0;

            bool allMatch = true;
            // Example: a 2 × 1 grid with 1 stack needs 2 linked slots. Two devices both at 1920 ×
            // 1080 turn on horizontal pixel entry with a maximum of 1920, while vertical stays off
            // because there is a single row.
            int allProjectorCount = contents.PjLayoutInfo.PjLayoutNumH
                * contents.PjLayoutInfo.PjLayoutNumV
                * contents.PjLayoutInfo.PjLayoutNumS;
            List<ContentsDeviceLinkItem> linkedDeviceListTemp = LinkedDeviceList.Where(x => !string.IsNullOrEmpty(x.LinkedDeviceId)).ToList();
            if (allProjectorCount == linkedDeviceListTemp.Count())
            {
                for (var i = 0; i < allProjectorCount; i++)
                {
                    // Each linked ID must be found in DeviceList as it stands at the time of the
                    // call. A missing entry turns pixel entry off for both axes.
                    var device = DeviceList.FirstOrDefault(x => x.DeviceID == linkedDeviceListTemp[i].LinkedDeviceId);
                    if (device == null)
                    {
                        allMatch = false;
                        break;
                    }

                    if (i == 0)
                    {
                        firstResolutionWidth = device.ResolutionInfo.Width;
                        firstResolutionHeight = device.ResolutionInfo.Height;
                    }
                    else
                    {
                        if (firstResolutionWidth != device.ResolutionInfo.Width
                            || firstResolutionHeight != device.ResolutionInfo.Height)
                        {
                            allMatch = false;
                            break;
                        }
                    }
                }

                if (allMatch)
                {
                    if (contents.PjLayoutInfo.PjLayoutNumH > 1)
                    {
                        // The maximum is the width the devices share, while the starting pixel
                        // value comes from the first tile's LayoutWidth.
                        MaxOverlapHorNumPixel = firstResolutionWidth;
                        IsEnablePixelH = true;
                        IsInit = true;
                        // Pixel values are written under IsInit so they do not re-trigger the
                        // percent conversion.
                        OverlapHorNumPixel = Utilities.Utilities.GetNumberDouble(OverlapHorNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutWidth, 0);
                        IsInit = false;
                    }
                    else
                    {
                        IsEnablePixelH = false;
                        IsInit = true;
                        OverlapHorNumPixel = 0;
                        IsInit = false;
                    }

                    if (contents.PjLayoutInfo.PjLayoutNumV > 1)
                    {
                        MaxOverlapVerNumPixel = firstResolutionHeight;
                        IsEnablePixelV = true;
                        IsInit = true;
                        OverlapVerNumPixel = Utilities.Utilities.GetNumberDouble(OverlapVerNum / 100 * contents.PjLayoutInfo.PjLayoutList[0].LayoutHeight, 0);
                        IsInit = false;
                    }
                    else
                    {
                        IsEnablePixelV = false;
                        IsInit = true;
                        OverlapVerNumPixel = 0;
                        IsInit = false;
                    }
                }
                else
                {
                    IsEnablePixelH = false;
                    IsEnablePixelV = false;
                    IsInit = true;
                    OverlapHorNumPixel = 0;
                    OverlapVerNumPixel = 0;
                    IsInit = false;
                }
            }
            else
            {
                // Any unlinked slot turns both axes off and sets the pixel values to 0.
                IsEnablePixelH = false;
                IsEnablePixelV = false;
                IsInit = true;
                OverlapHorNumPixel = 0;
                OverlapVerNumPixel = 0;
                IsInit = false;
            }
        }

        /// <summary>
        /// Projection on shows black on every candidate projector and its number only on the
        /// selected one. Projection off turns the test pattern off and hides the numbers. Commands
        /// are sent in parallel.
        /// </summary>
        private void IsProjectionChanged()
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                if (IsProjection)
                {
                    // Parallel.For returns only after every projector has been handled, so the
                    // progress dialog closes after all commands. DeviceSelectItem is read from the
                    // worker threads.
                    Parallel.For(0, AllProjectorList.Count, i =>
                    {
                        var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, AllProjectorList[i].ObjId);
                        if (controller != null)
                        {
                            controller.HideProjectorNumber();
                            controller.SetTestPatternByName("Black");
                            if (DeviceSelectItem != null && DeviceSelectItem.DeviceID.Equals(controller.Objectid)) //選択したプロジェクターのみ番号の送信処理
                            {
                                controller.ShowProjectorNumber(DeviceSelectItem.DeviceNumId);
                            }
                        }
                    });
                }
                else
                {
                    Parallel.For(0, AllProjectorList.Count, i =>
                    {
                        var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, AllProjectorList[i].ObjId);
                        if (controller != null)
                        {
                            // Turning projection off sends "OFF" as the test pattern and hides the
                            // number on every candidate.
                            controller.SetTestPattern("OFF");
                            controller.HideProjectorNumber();
                        }
                    });
                }
            });
        }
        private List<BaseObject> LoadedAllProjectorList()
        {
            // Candidate projectors: those with no parent, or whose parent is a tile of this
            // content.
            var allProjector = MasterDataManager.Default.AllObjectList().FindAll(x => ((string.IsNullOrEmpty(x.ParentId) || contents.PjLayoutInfo.PjLayoutList.Any(j => j.ObjId.Equals(x.ParentId))) && x.ObjType == ObjectTypes.Projector));
            return allProjector;
        }
        #region Command

        [RelayCommand]
        public void Loaded(object obj)
        {
            // Refreshed first, so later bulk commands see the current candidates.
            AllProjectorList = LoadedAllProjectorList();
            // IsActive is set under IsInit, which triggers OnActivated and the messenger
            // registrations.
            if (!IsActive)
            {
                IsInit = true;
                IsActive = true;
                IsInit = false;
            }
            if (contents != null)
            {
                // UpdateShowData fills the grid from PjLayoutInfo under IsInit. The HorUnits and
                // VerUnits writes that follow assign values already set, so the generated setters
                // raise nothing.
                UpdateShowData(contents.ObjId);

                HorUnits = contents.PjLayoutInfo.PjLayoutNumH;
                VerUnits = contents.PjLayoutInfo.PjLayoutNumV;
            }

            if (contents != null)
            {
                // This page always works in the aligned layout type.
                contents.PjLayoutInfo.LayoutType = PjLayoutTypes.Aligned;
                // IsInit is cleared before the layout-type flags are set. Neither flag has a case
                // in OnPropertyChanged, but their changes still reach the simulation update at its
                // end.
                IsInit = false;
                IsFreeLayoutType = false;
                IsAlignLayoutType = true;
                CommonGlobal.IsAlignLayoutType = true;
                CommunityToolkit.Mvvm.Messaging.WeakReferenceMessenger.Default.Send("1", MessageToken.UpdateAutoAdjustEnable);
            }
            // Runs after the links are loaded, so the pixel switches reflect the current slots.
            CheckEnablePixel();
            IsInit = true;
            if (DeviceList != null && DeviceList.Count() > 0)
            {
                // Selected under IsInit, so the selection starts no layout work or simulation
                // update.
                DeviceSelectItem = DeviceList.First();
            }
            IsInit = false;
            if (contents != null)
            {
                Utilities.Utilities.CheckStandbyStatus(contents);
            }
        }

        [RelayCommand]
        public void UnLoaded(object obj)
        {
            // Setting IsActive to false runs OnDeactivated, which removes the messenger
            // registrations listed there.
            IsActive = false;
        }

        [RelayCommand]
        public void InitPageData()
        {
            // Nothing is reset unless the dialog returns true.
            var result = MessageBoxWindow.ShowDialog(null,
             MessageBoxWindow.IconType.Warning,
             LanguageUtils.GetLanguageText("O_CA_Reset_Title"),
             LanguageUtils.GetLanguageText("O_CA_Reset_Msg"),
             LanguageUtils.GetLanguageText("GL_Continue"),
             LanguageUtils.GetLanguageText("GL_Cancel"));
            if (result == true)
            {
                IsInit = true;
                // IsInit stays on while slots are unlinked and the layout is replaced, so none of
                // these writes runs the grid cascade.
                LoadDeviceList();

                // Unlinking runs from the end so the indexes still to be visited do not shift.
                for (var i = LinkedDeviceList.Count() - 1; i > -1; i--)
                {
                    ContentsDeviceLinkItem delDeviceLink = LinkedDeviceList[i];
                    LinkedToDeviceDel(delDeviceLink);
                }

                // Rebuilds LinkedDeviceList from the tiles, with every slot now empty.
                updatePjLayout();

                // The delete messages carry the current tile count and this content's ID. They are
                // sent before the layout is replaced.
                WeakReferenceMessenger.Default.Send(new TransferValueMessage<int>(contents.PjLayoutInfo.PjLayoutList.Count), MessageToken.DeleteBaseContents);
                WeakReferenceMessenger.Default.Send<string, string>(ObjectId, MessageToken.DeletePjLayoutOne);

                // The layout info is replaced, and contents is re-read from the master data before
                // the 1×1 defaults are written.
                contents.PjLayoutInfo = new PjLayoutInformation();
                contents = (ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId);
                contents.PjLayoutInfo.PjLayoutNumH = 1;
                contents.PjLayoutInfo.PjLayoutNumV = 1;
                contents.PjLayoutInfo.PjLayoutNumS = 1;
                contents.PjLayoutInfo.BlendingX = 0;
                contents.PjLayoutInfo.BlendingY = 0;
                contents.OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.Forward_Horizontal;

                var layoutCount = contents.PjLayoutInfo.PjLayoutNumV * contents.PjLayoutInfo.PjLayoutNumH;
                // With the 1 × 1 defaults this adds one tile, "01". No DevicseID entries are added
                // here; transferPjLayoutToDRAtAligned pads them to Stacks when UpdateShowData
                // runs.
                for (int i = 0; i < layoutCount; i++)
                {
                    PjLayout item = new PjLayout();
                    item.ObjId = Guid.NewGuid().ToString();
                    item.ObjName = (i + 1).ToString("00");
                    item.ObjNameHV = Utilities.Utilities.GetNameHV(item.ObjName, contents.PjLayoutInfo.PjLayoutNumH, contents.PjLayoutInfo.PjLayoutNumV);
                    item.ParentId = this.ObjectId;
                    contents.PjLayoutInfo.PjLayoutList.Add(item);
                }

                // The rollback snapshot is reset to match the new 1×1 grid.
                horUnits = 1; verUnits = 1;
                IsInit = false;
                IsEnablePixelH = false;
                IsEnablePixelV = false;

                // UpdateShowData reads the new 1 × 1 info. Its reset to −1 forces the counts to be
                // raised even if they were already 1.
                UpdateShowData(ObjectId);
                //unityによるシミュレーションの開始
                NotifyUnityToContentsOutlineSim(ObjectId);
                IsInit = false;
                // Assigned with IsInit off. If the orientation was not already forward horizontal,
                // the orientation case stores it, redraws and resends the canvas size.
                OrientationModeSelectIndex = ContentsOutlineObject.Layout_RenderingModeListMode.Forward_Horizontal;

                //LinkedPJ件数表示
                RegPjLayoutNum = 0;
                //PJ総数表示
                AllPjLayoutNum = HorUnits * VerUnits * Stacks;
                // Every listed device is marked unlinked to match the emptied slots.
                foreach (var item in DeviceList)
                {
                    if (item.IsLinkDevice)
                    {
                        item.IsLinkDevice = false;
                    }
                }
                //右ステを初期化
                IsChecked = true;
                NumberBoxMinHorUnits = 1;
                NumberBoxMaxHorUnits = 19;
                NumberBoxMinVerUnits = 1;
                NumberBoxMaxVerUnits = 19;
                IsProjection = false;
                IsCheckWariningEnable = false;

                sendDrawDeviceCommand_Rect();
                System.Drawing.Point objHV = new System.Drawing.Point(HorUnits, VerUnits);
                WeakReferenceMessenger.Default.Send<object, string>(objHV, MessageToken.UpdateCanvasHW);
                if (DeviceList.Count > 0)
                {
                    DeviceSelectItem = DeviceList.First();
                }
                WeakReferenceMessenger.Default.Send(contents.ObjId, MessageToken.ContentsProjectorUpdateStack);
            }
        }

        /// <summary>
        /// Links the projector dropped on a tile rectangle into that tile's stack slot and sends
        /// unlink and link messages. When the device ID is not yet in the slot list, the slot index
        /// comes from the rectangle's position in its stack list.
        /// </summary>
        public void LinkedToDevice(object obj)
        {
            string pjLayoutId = "";
            var pjLayoutIndex = 0;
            DeviceInfoItem _deviceInfoItem = new DeviceInfoItem();
            PjLayout pjLayout = new PjLayout();
            // The three rectangle types differ in how a missing tile is handled. The landscape one
            // returns early, and the others carry on with a null tile.
            if (obj is RectLayoutLandScape)
            {
                RectLayoutLandScape rectLayout = (RectLayoutLandScape)obj;
                pjLayoutId = rectLayout.PjLayoutId;
                pjLayout = getPjLayout(pjLayoutId);
                if (pjLayout == null)
                {
                    return;
                }
                if (rectLayout.Stack != null)
                {
                    // The dropped stack item's current device ID is searched for in the tile's
                    // slots, and an empty ID matches the tile's first empty slot. When the ID is
                    // not found, the item's position in its parent stack list is used instead.
                    pjLayoutIndex = pjLayout.DevicseID.IndexOf(rectLayout.Stack.DeviceID);
                    if (pjLayoutIndex == -1)
                    {
                        var parentViewModel = (StackListViewItemViewModel)rectLayout.DataContext;
                        pjLayoutIndex = parentViewModel.Items.IndexOf(rectLayout.Stack);
                    }
                }
                _deviceInfoItem = rectLayout.deviceInfoItem;
            }
            else if (obj is RectLayoutPortrait)
            {
                RectLayoutPortrait rectLayout = (RectLayoutPortrait)obj;
                pjLayoutId = rectLayout.PjLayoutId;
                pjLayout = getPjLayout(pjLayoutId);
                if (rectLayout.Stack != null && pjLayout != null)
                {
                    pjLayoutIndex = pjLayout.DevicseID.IndexOf(rectLayout.Stack.DeviceID);
                    if (pjLayoutIndex == -1)
                    {
                        var parentViewModel = (StackListViewItemViewModel)rectLayout.DataContext;
                        pjLayoutIndex = parentViewModel.Items.IndexOf(rectLayout.Stack);
                    }
                }
                _deviceInfoItem = rectLayout.deviceInfoItem;
            }
            else if (obj is RectLayoutSimple)
            {
                RectLayoutSimple rectLayout = (RectLayoutSimple)obj;
                pjLayoutId = rectLayout.PjLayoutId;
                pjLayout = getPjLayout(pjLayoutId);
                if (rectLayout.Stack != null && pjLayout != null)
                {
                    pjLayoutIndex = pjLayout.DevicseID.IndexOf(rectLayout.Stack.DeviceID);
                    if (pjLayoutIndex == -1)
                    {
                        var parentViewModel = (StackListViewItemViewModel)rectLayout.DataContext;
                        pjLayoutIndex = parentViewModel.Items.IndexOf(rectLayout.Stack);
                    }
                }
                _deviceInfoItem = rectLayout.deviceInfoItem;
            }
            // The previous occupant is read before the slot is overwritten, so it can be unlinked
            // and have its ParentId cleared.
            var oldDeviceId = pjLayout?.DevicseID[pjLayoutIndex];
            if (pjLayout != null)
            {
                // The new device ID overwrites the slot, and later rebuilds read it back through
                // transferPjLayoutToDRAtAligned.
                pjLayout.DevicseID[pjLayoutIndex] = _deviceInfoItem.DeviceID;
            }
            string pjLayoutDescription = string.Empty;
            DeviceInfoItem newDevice = new DeviceInfoItem();
            if (pjLayout != null)
            {
                if (pjLayout.DevicseID.Count >= pjLayoutIndex)
                {
                    newDevice = DeviceList.FirstOrDefault(x => x.DeviceID == _deviceInfoItem.DeviceID);
                }

                List<PjLayoutViewModel> pjLayoutViewModels = new List<PjLayoutViewModel>();
                PjLayoutViewModel pjLayoutViewModel = new PjLayoutViewModel();
                pjLayoutViewModel.PjLayoutID = pjLayoutId;
                pjLayoutViewModel.PjlayoutDescription = pjLayoutDescription.Trim();
                // Every slot ID, empty ones included, goes into the description list.
                foreach (var item in pjLayout.DevicseID)
                {
                    pjLayoutViewModel.PjlayoutDescriptionList?.Add(item);
                }
                if (newDevice != null && !string.IsNullOrEmpty(newDevice.DeviceID))
                {
                    // The tile takes the new device's resolution, with 0 falling back to 3840 ×
                    // 2160.
                    pjLayoutViewModel.Width = (newDevice.ResolutionInfo.Width != 0 ? newDevice.ResolutionInfo.Width : 3840);
                    pjLayoutViewModel.Height = newDevice.ResolutionInfo.Height != 0 ? newDevice.ResolutionInfo.Height : 2160;

                    pjLayout.LayoutWidth = pjLayoutViewModel.Width;
                    pjLayout.LayoutHeight = pjLayoutViewModel.Height;
                }
                pjLayoutViewModels.Add(pjLayoutViewModel);
            }

            // One ProjectorLinkToContenArea instance is reused. It is sent with LinkTo false for
            // the old occupant, then changed and sent again with LinkTo true for the new device.
            if (!string.IsNullOrEmpty(oldDeviceId) || !string.IsNullOrEmpty(_deviceInfoItem.DeviceID))
            {
                ProjectorLinkToContenArea contenArea = new ProjectorLinkToContenArea();
                contenArea.ContentAreaId = ObjectId;
                if (!string.IsNullOrEmpty(oldDeviceId))
                {
                    ((ProjectorObject)MasterDataManager.Default.GetObject(oldDeviceId)).ParentId = "";
                    contenArea.LinkTo = false;
                    contenArea.ProjectorId = oldDeviceId;
                    if (newDevice != null)
                    {
                        newDevice.IsLinkDevice = false;
                    }
                    //表示するプロジェクター情報を更新する
                    var device = DeviceList.FirstOrDefault(x => x.DeviceID.Equals(oldDeviceId));
                    if (device != null)
                    {
                        device.IsLinkDevice = false;
                    }
                    WeakReferenceMessenger.Default.Send(contenArea);
                }
                if (!string.IsNullOrEmpty(_deviceInfoItem.DeviceID))
                {
                    ProjectorObject projectorObject = (ProjectorObject)MasterDataManager.Default.GetObject(_deviceInfoItem.DeviceID);
                    // ParentId becomes the tile's ID. That makes LoadDeviceList count this
                    // projector as linked and keeps it among this content's candidates.
                    projectorObject.ParentId = pjLayoutId;
                    projectorObject.ObjType = ObjectTypes.Projector;
                    contenArea.LinkTo = true;
                    contenArea.ProjectorId = _deviceInfoItem.DeviceID;
                    if (newDevice == null)
                    {
                        newDevice = DeviceList.FirstOrDefault(x => x.DeviceID == _deviceInfoItem.DeviceID);
                    }
                    if (newDevice != null)
                    {
                        newDevice.IsLinkDevice = true;
                    }
                    WeakReferenceMessenger.Default.Send(contenArea);
                }
            }
            // The pixel switches are re-evaluated after the slot change.
            CheckEnablePixel();
            new AutoGeoEdgeblendingController().ClearRecentlyGeoSetting(contents);
            // While a batch link is running (isDealAll), the simulation is notified only when
            // isDeal is set.
            if (!isDealAll)
            {
                NotifyUnityToLayoutProjectorAll(false);
            }
            else if (isDeal)
            {
                NotifyUnityToLayoutProjectorAll(true);
            }
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.IsDetectGridDone = false);
            contents.CamLayoutInfo.CamLayoutList.ToList().ForEach(item => item.PjObjectFilterList.Clear());

            //LinkDevice件数を更新
            var deviceCount = 0;
            // DeviceList is rebuilt before counting, so the count reflects the ParentId values
            // just written.
            LoadDeviceList();
            foreach (var device in DeviceList)
            {
                if (device.IsLinkDevice)
                {
                    deviceCount++;
                    //LinkedPJ件数表示
                    BaseObject deviceObj = MasterDataManager.Default.AllObjectList().FirstOrDefault(x => x.ObjId.Equals(device.DeviceID));
                    // Each linked device gets the current orientation, cast by its number to
                    // ImageDirectionTypes.
                    if (deviceObj is ProjectorObject)
                    {
                        ((ProjectorObject)deviceObj).ProjectorInfo.ImageDirection = (GarvoLio.Enumeration.ImageDirectionTypes)OrientationModeSelectIndex;
                    }
                }
            }
            RegPjLayoutNum = deviceCount;
            DeviceShowHide();
            // Final rebuild, so LinkedDeviceList shows the new slot contents.
            transferPjLayoutToDRAtAligned(contents.PjLayoutInfo.PjLayoutList);
        }

        [RelayCommand]
        public void LoadDeviceList()
        {
            // Rebuilds the device list from the candidate projectors. Projectors used by another
            // content area are skipped, unless this area already has them linked.
            DeviceList.Clear();
            foreach (var device in LoadedAllProjectorList())
            {
                // An ID already added this pass is not added again.
                if (!DeviceList.ToList().Exists(o => o.DeviceID == device.ObjId))
                {
                    if (device.ObjType == ObjectTypes.Projector)
                    {
                        //Content配下使用デバイスを除く
                        var contents = MasterDataManager.Default.ContentAreaList();
                        // This local contents is the list of all content areas, and it hides the
                        // field of the same name inside this block.
                        var content = contents.FirstOrDefault(x => x.ObjId.Equals(ObjectId));
                        // Example: a projector in a slot of another content area and in no slot of
                        // this one is skipped. A projector in a slot here is kept even if another
                        // area also uses it.
                        if (content != null
                            && !content.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(device.ObjId)))
                            && contents.Any(x => x.PjLayoutInfo.PjLayoutList.Any(j => j.DevicseID.Any(z => z.Equals(device.ObjId))))
                            )
                        {
                            continue;
                        }
                        
                        if (!DeviceList.ToList().Exists(o => o.DeviceID == device.ObjId))
                        {
                            DeviceInfoItem _DeviceInfoItem = new DeviceInfoItem();
                            _DeviceInfoItem.DeviceID = device.ObjId;
                            _DeviceInfoItem.DeviceNumId = device.ObjNumId;
                            // The display name puts the number, in two digits, in brackets before
                            // the name. Number 3 gives "[03]" in front.
                            _DeviceInfoItem.DeviceName = "[" + device.ObjNumId.ToString("00") + "]" + device.ObjName;
                            _DeviceInfoItem.ResolutionInfo.Width = (int)((ProjectorObject)device).ProjectorInfo.ResolutionWidth;
                            _DeviceInfoItem.ResolutionInfo.Height = (int)((ProjectorObject)device).ProjectorInfo.ResolutionHeight;
                            _DeviceInfoItem.DeviceModel = ((ProjectorObject)device).ProjectorInfo.ModelName;
                            _DeviceInfoItem.IsShow = true;

                            // Candidates have no parent or a parent tile of this content, so a
                            // non-empty ParentId here means linked to this content.
                            if (!string.IsNullOrEmpty(device.ParentId))
                            {
                                _DeviceInfoItem.IsLinkDevice = true;
                            }
                            if (!_projectorSettingDic.ContainsKey(_DeviceInfoItem.DeviceID))
                            {
                                var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _DeviceInfoItem.DeviceID) as ProjectorController;
                                // −1 means the projector gave no value. Geometry index 3, 4 or 5,
                                // or edge-blending index 1, marks the device as having geometry
                                // set.
                                var geo = -1;
                                var edgeBlending = -1;
                                // Each uncached projector is queried inside its own progress
                                // dialog, so a first load with many new projectors shows one
                                // dialog per projector. The result is cached even when both values
                                // stay −1.
                                ProgressBarWindow.ShowDialog(null, () =>
                                {
                                    // A projector with ConnectStatus 0 gets its status refreshed
                                    // before it is queried.
                                    if(controller.PjStatus.ConnectStatus == 0)
                                    {
                                        controller.UpdateConnectStatus();
                                    }
                                    var ret = controller!.GetGeometoryMode();
                                    if (ret != null)
                                    {
                                        geo = ret.Value.valueIdx;
                                    }
                                    ret = controller!.GetCustomCommand(VisualProtocolTypes.VisProtocol_MIS, "EDGE BLENDING", "EDGE BLENDING");
                                    if (ret != null)
                                    {
                                        edgeBlending = ret.Value.valueIdx;
                                    }
                                });
                                _projectorSettingDic.Add(_DeviceInfoItem.DeviceID, new ProjectorSettingValue { GeoIndex = geo, EdgeBlendingIndex = edgeBlending });
                                if (geo == 3 || geo == 4 || geo == 5 || edgeBlending == 1)
                                {
                                    _DeviceInfoItem.GeoIsEnable = true;
                                    _DeviceInfoItem.IsGeometry = true;
                                }
                                else
                                {
                                    _DeviceInfoItem.GeoIsEnable = false;
                                    _DeviceInfoItem.IsGeometry = false;
                                }
                            }
                            else if (_projectorCurrentSettingDic.ContainsKey(_DeviceInfoItem.DeviceID))
                            {
                                // Here GeoIsEnable is set to true whatever the cached indexes say.
                                // Only IsGeometry follows them.
                                _DeviceInfoItem.GeoIsEnable = true;
                                var geoInfo = _projectorCurrentSettingDic[_DeviceInfoItem.DeviceID];
                                if (geoInfo.GeoIndex == 3 || geoInfo.GeoIndex == 4 || geoInfo.GeoIndex == 5 || geoInfo.EdgeBlendingIndex == 1)
                                {
                                    _DeviceInfoItem.IsGeometry = true;
                                }
                                else
                                {
                                    _DeviceInfoItem.IsGeometry = false;
                                }
                            }
                            else
                            {
                                var geoInfo = _projectorSettingDic[_DeviceInfoItem.DeviceID];
                                if (geoInfo.GeoIndex == 3 || geoInfo.GeoIndex == 4 || geoInfo.GeoIndex == 5 || geoInfo.EdgeBlendingIndex == 1)
                                {
                                    _DeviceInfoItem.GeoIsEnable = true;
                                    _DeviceInfoItem.IsGeometry = true;
                                }
                                else
                                {
                                    _DeviceInfoItem.GeoIsEnable = false;
                                    _DeviceInfoItem.IsGeometry = false;
                                }
                            }
                            DeviceList.Add(_DeviceInfoItem);

                        }
                    }
                }
                else
                {
                    // Reached only when an ID repeats within the candidate list. It refreshes that
                    // entry's display name.
                    var deviceItem = DeviceList.FirstOrDefault(x => x.DeviceID.Equals(device.ObjId));
                    if (deviceItem != null)
                    {
                        deviceItem.DeviceName = "[" + device.ObjNumId.ToString("00") + "]" + device.ObjName;
                    }
                }
            }
            // Devices already in LinkedDeviceList are hidden from the selectable list.
            foreach (DeviceInfoItem item in DeviceList)
            {
                // An item with an empty ID is always shown.
                if (string.IsNullOrEmpty(item.DeviceID))
                {
                    item.IsShow = true;
                }
                else if (LinkedDeviceList.ToList().Exists(o => o.LinkedDeviceId == item.DeviceID))
                {
                    item.IsShow = false;
                }
                else
                {
                    item.IsShow = true;
                }
            }

            // The list is reassigned rather than sorted in place, so the property raises a change.
            DeviceList = DeviceList.OrderBy(item => item.DeviceNumId).ToList();
        }

        [RelayCommand]
        public void InitColorData(object obj)
        {
        }

        [RelayCommand]
        public void OrientationModeChange(object obj)
        {
            // Reads the tiles from the master-data object for ObjectId, not from the contents
            // field. The cast maps orientation values to ImageDirectionTypes by number, so the two
            // enums must keep matching numeric order.
            var list = ((ContentsOutlineObject)MasterDataManager.Default.GetObject(ObjectId)).PjLayoutInfo.PjLayoutList;
            foreach (var layout in list)
            {
                foreach (var item in layout.DevicseID)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        ((ProjectorObject)MasterDataManager.Default.GetObject(item)).ProjectorInfo.ImageDirection = (GarvoLio.Enumeration.ImageDirectionTypes)OrientationModeSelectIndex;
                    }
                }
            }
        }

        [RelayCommand]
        public void AllProjectorON()
        {
            //Content配下のProjectorか確認し、されているもののみ
            ProgressBarWindow.ShowDialog(() =>
            {
                List<Task> tasks = new List<Task>();
                // Acts on every candidate, whether linked or not. Each projector gets its own
                // task, and WaitAll keeps the progress dialog open until all of them finish.
                foreach (ProjectorObject item in AllProjectorList)
                {
                    //電源ON
                    if (!string.IsNullOrEmpty(item.ObjId))
                    {
                        tasks.Add(Task.Run(() =>
                        {
                            ((ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, item.ObjId)).SetPower(true);
                            // The status message is sent for each projector after its SetPower
                            // call returns.
                            WeakReferenceMessenger.Default.Send(item.ObjId, MessageToken.ProjectorPowerStatusByPjBL);
                        }));
                    }
                }
                Task.WaitAll(tasks.ToArray());
            });
        }

        [RelayCommand]
        public void AllProjectorShutterOpen()
        {
            //Content配下のProjectorか確認し、されているもののみ
            ProgressBarWindow.ShowDialog(() =>
            {
                List<Task> tasks = new List<Task>();
                // Same pattern as AllProjectorON, using SetShutter(false) and a shutter status
                // message for each projector.
                foreach (ProjectorObject item in AllProjectorList)
                {
                    if (!string.IsNullOrEmpty(item.ObjId))
                    {
                        tasks.Add(Task.Run(() =>
                        {
                            ((ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, item.ObjId)).SetShutter(false);
                            WeakReferenceMessenger.Default.Send(item.ObjId, MessageToken.ProjectorShutterStatusByPjBL);
                        }));
                    }
                }
                Task.WaitAll(tasks.ToArray());
            });
        }

        [RelayCommand]
        public void DeviceShowHide(string? deviceId = null)
        {
            // The list is rebuilt first, so the filter works on fresh data.
            LoadDeviceList();
            List<DeviceInfoItem> deviceInfoItemList = new List<DeviceInfoItem>();

            // When IsChecked is true, linked devices are hidden from the returned list.
            if (!IsChecked)
            {
                foreach (DeviceInfoItem item in DeviceList)
                {
                    item.IsShow = true;
                    deviceInfoItemList.Add(item);
                }
            }
            else
            {
                foreach (DeviceInfoItem item in DeviceList)
                {
                    if (item.IsLinkDevice)
                    {
                        item.IsShow = false;
                    }
                    else
                    {
                        deviceInfoItemList.Add(item);
                    }
                }
            }

            // The first linked device is the reference. Any linked device with a different
            // resolution, or with no black-level/geometry link, is shown in red.
            var isFirst = true;
            // Example: A is the first linked device, B has the same resolution and a
            // black-level/geometry link, and C has a different resolution. A and B get the
            // secondary text brush when that resource exists. C turns red and its link check is
            // skipped.
            string standardProjectorId = string.Empty;
#pragma warning disable CA1416 // 此调用站点可跨平台访问
            // Dispatcher.Invoke blocks until the UI thread has set the brushes and the warning
            // flag.
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var item in DeviceList)
                {
                    if (item.IsLinkDevice)
                    {
                        if (isFirst)
                        {
                            standardProjectorId = item.DeviceID;
                            isFirst = false;
                        }
                        var firstProjector = DeviceList.Where(x => x.DeviceID.Equals(standardProjectorId)).FirstOrDefault();

                        if (firstProjector != null && item.IsLinkDevice && Utilities.Utilities.CompareResolution(item.DeviceID, firstProjector.DeviceID))
                        {
                            var res = System.Windows.Application.Current!.Resources;
                            if (res.Contains("TextFillColorSecondaryBrush"))
                            {
#pragma warning disable CS8605 // 取消装箱可能为 null。
                                item.WarningColor = (SolidColorBrush)res["TextFillColorSecondaryBrush"];
#pragma warning restore CS8605 // 取消装箱可能为 null。
                            }
                        }
                        else
                        {
                            item.WarningColor = new SolidColorBrush(Colors.Red);
                            continue;
                        }

                        if (((ProjectorObject)MasterDataManager.Default.GetObject(item.DeviceID)).ProjectorInfo.BlkLevelGeoLinked != (int)IIACommonUtility.BlkLevelGeoLinkedState.NoLink)
                        {
                            var res = System.Windows.Application.Current!.Resources;
                            if (res.Contains("TextFillColorSecondaryBrush"))
                            {
#pragma warning disable CS8605 // 取消装箱可能为 null。
                                item.WarningColor = (SolidColorBrush)res["TextFillColorSecondaryBrush"];
#pragma warning restore CS8605 // 取消装箱可能为 null。
                            }
                        }
                        else
                        {
                            item.WarningColor = new SolidColorBrush(Colors.Red);
                        }
                    }
                }

                // Red brushes print as "#FFFF0000", so this string test finds any warning set
                // above.
                if (DeviceList.Any(x => x.WarningColor.ToString().Equals("#FFFF0000")))
                {
                    IsCheckWariningEnable = true;
                }
                else
                {
                    IsCheckWariningEnable = false;
                }
            });
#pragma warning restore CA1416 // 此调用站点可跨平台访问
            // The full list has been colour-checked. Only the filtered list stays bound.
            DeviceList.Clear();
            DeviceList = deviceInfoItemList;

            //選択したプロジェクターを非表示にしたら、辞書からパラメーターを削除
            if (!string.IsNullOrEmpty(deviceId))
            {
                _projectorSettingDic.Remove(deviceId);
                _projectorCurrentSettingDic.Remove(deviceId);
            }
        }

        [RelayCommand]
        public void ShowProjectorNum()
        {
            ProgressBarWindow.ShowDialog(() =>
            {
                // Here, linked means a non-empty ParentId. Unlinked candidates have their number
                // hidden and get a black test pattern.
                Parallel.For(0, AllProjectorList.Count, i =>
                {
                    var projector = AllProjectorList[i] as ProjectorObject;
                    if (projector != null)
                    {
                        var controller = (ProjectorController)ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, projector.ObjId);
                        if (!string.IsNullOrEmpty(projector.ParentId))
                        {
                            // Projector numbers are shown modulo 100, so they fit two digits.
                            var num = projector.ObjNumId % 100;
                            // Example: projector number 123 is shown as 23.
                            if (controller != null)
                            {
                                controller.ShowProjectorNumber(num);
                            }
                        }
                        else
                        {
                            if (controller != null)
                            {
                                controller.HideProjectorNumber();
                                controller.SetTestPatternByName("Black");
                            }
                        }
                    }
                });
            });
        }

        [RelayCommand]
        public void ShowWarningMessage()
        {
            List<DeviceInfoItem> deviceInfoItemList = new List<DeviceInfoItem>();
            // The check is built from the candidate projectors, not the filtered list. It first
            // warns about a resolution mismatch against the first projector linked in this
            // content, then about the first linked projector with no black-level/geometry link.
            foreach (var device in AllProjectorList)
            {
                DeviceInfoItem _DeviceInfoItem = new DeviceInfoItem();
                _DeviceInfoItem.DeviceID = device.ObjId;
                _DeviceInfoItem.DeviceNumId = device.ObjNumId;
                _DeviceInfoItem.DeviceName = "[" + device.ObjNumId.ToString("00") + "]" + device.ObjName;
                _DeviceInfoItem.ResolutionInfo.Width = (int)((ProjectorObject)device).ProjectorInfo.ResolutionWidth;
                _DeviceInfoItem.ResolutionInfo.Height = (int)((ProjectorObject)device).ProjectorInfo.ResolutionHeight;
                _DeviceInfoItem.DeviceModel = ((ProjectorObject)device).ProjectorInfo.ModelName;
                _DeviceInfoItem.IsShow = true;

                if (!string.IsNullOrEmpty(device.ParentId))
                {
                    _DeviceInfoItem.IsLinkDevice = true;
                }
                deviceInfoItemList.Add(_DeviceInfoItem);
            }

            // The reference is the first candidate, in AllProjectorList order, whose ID sits in
            // any slot of this content.
            string standardProjectorId = string.Empty;
            foreach (var item in deviceInfoItemList)
            {
                if (contents.PjLayoutInfo.PjLayoutList.Any(x => x.DevicseID.Any(j => j.Equals(item.DeviceID))))
                {
                    standardProjectorId = item.DeviceID;
                    break;
                }
            }
            var projector = deviceInfoItemList.Where(x => x.DeviceID.Equals(standardProjectorId)).FirstOrDefault();
            // Only linked candidates are compared. Any mismatch shows the resolution warning once.
            if (projector != null && deviceInfoItemList.Any(x => x.IsLinkDevice && !Utilities.Utilities.CompareResolution(x.DeviceID, projector.DeviceID)))
            {
                MessageBoxWindow.ShowWarningDialog(null, ErrorCode.WM_O_CA_RErrorCode);
            }

            // The loop stops at the first linked projector with no black-level/geometry link, so
            // at most one such warning is shown. The resolution warning may already have appeared
            // before it.
            foreach (var item in deviceInfoItemList)
            {
                if (item.IsLinkDevice && ((ProjectorObject)MasterDataManager.Default.GetObject(item.DeviceID)).ProjectorInfo.BlkLevelGeoLinked == (int)IIACommonUtility.BlkLevelGeoLinkedState.NoLink)
                {
                    MessageBoxWindow.ShowWarningDialog(null, ErrorCode.WM_O_CA_LBLErrorCode);
                    return;
                }
            }
        }

        #endregion Command
    }
}
