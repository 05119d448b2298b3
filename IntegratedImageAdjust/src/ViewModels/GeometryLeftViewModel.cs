/*
 * Keeps the left-hand device tree of the geometry correction screen in step with the master data
 * objects and the user's mouse actions. InitializeData turns the flat master object list into a
 * nested tree held in DeviceCollection, and the link and unlink methods later move output and
 * camera nodes between the root level and content area nodes. Nodes are located by object id
 * through FindObjectInTree, and FMP nodes that are missing are rebuilt from master data with empty
 * child lists. The right-click handlers work with ListSelected to decide whether the rename and
 * delete menu items appear.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using LorviZa.Model;
using LorviZa.Services;

using LorviZa.Utilities;
using LorviZa.ViewModels.Common;

using LorviZa.Views.Windows;

#endregion


namespace LorviZa.ViewModels
{
    /// <summary>
    /// The ViewModel Of Geometry Correction Screen(Project Left Part).
    /// </summary>
    public partial class GeometryLeftViewModel : BasePageViewModel
    {
        #region Event
        public event Action OnDeleteCompleted;
        #endregion

        /// <summary>
        /// Set to true while FmpOutputLinkToContentArea moves an output node into a content area.
        /// </summary>
        private bool _statusChkSkipFlg;

        public bool HasSecondLevel;

        public Action<TreeNodeViewModel> UpdateShiftAnchorNode;

        /// <summary>
        /// True when the last right-click landed on an already selected node while more than one
        /// node was selected, and false after any single-node right-click.
        /// </summary>
        private bool isRightClickMultiSelect;

        public bool IsChanging;

        [ObservableProperty]
        private bool _sortIsEnabled = true;

        [ObservableProperty]
        private string _contentsArea;

        [ObservableProperty]
        private string _contentsAreaProjector;

        [ObservableProperty]
        private string _fmp;

        [ObservableProperty]
        private string _projector;

        [ObservableProperty]
        private string _camera;

        [ObservableProperty]
        private bool _selectAll;

        [ObservableProperty]
        private int _clickCount;

        [ObservableProperty]
        private KeyValuePair<int, string> _selectedTestPattern;

        [ObservableProperty]
        private bool _basicControlEnable;

        [ObservableProperty]
        private bool _imageControlEnable;

        [ObservableProperty]
        private bool _stackControlEnable;

        [ObservableProperty]
        private int _selectedStackIndex;

        /// <summary>
        /// Language resource keys read by initLangText; GL_ContentsAreaFmp fills ContentsArea and
        /// GL_ContentsAreaProjector fills ContentsAreaProjector.
        /// </summary>
        private const string GL_ContentsAreaFmp = "S_CA_MediaProc";
        private const string GL_ContentsAreaProjector = "S_CA_Projector";
        private const string GL_FMP = "GL_FMP";
        private const string GL_projector = "GL_projector";
        private const string GL_Camera = "GL_Camera";

        /// <summary>
        /// Selected node id list
        /// </summary>
        private List<string> ListSelected = new List<string>();

        #region Left Part

        /// <summary>
        /// Dispaly Hint view flag
        /// </summary>
        [ObservableProperty]
        private bool _isShowHintView = true;

        /// <summary>
        /// Current selected device info
        /// </summary>
        private TreeNodeViewModel TreeViewSelectItem { get; set; }

        #endregion

        /// <summary>
        /// Tree view context menu items
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<string> _treeContentMenu = new ObservableCollection<string>();

        /// <summary>
        /// TestPatternList
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<KeyValuePair<int, string>> _testPatternList = new ObservableCollection<KeyValuePair<int, string>>();

        /// <summary>
        /// IsShowAddMenu
        /// </summary>
        [ObservableProperty]
        private Visibility _isShowAddMenu = Visibility.Collapsed;

        /// <summary>
        /// Tree view top item enable flag
        /// </summary>
        [ObservableProperty]
        private bool _treeViewTopEnable = true;

        /// <summary>
        /// Tree view  enable flag
        /// </summary>
        [ObservableProperty]
        private bool _treeViewEnable = true;

        /// <summary>
        /// _stackList
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<string> _stackList = new ObservableCollection<string>();

        /// <summary>
        /// The test pattern starts as "OFF", shown with the black image path below.
        /// </summary>
        [ObservableProperty]
        private string _currentTestPatternCmdName = "OFF";

        [ObservableProperty]
        private string _currentTestPatternShowName = "OFF";

        [ObservableProperty]
        private string _currentTestPatternShowNameKey = "GL_OFF";

        [ObservableProperty]
        private string _currentTestPatternImage = "../../../Resources/TestPattern/Black.png";

        private bool IsFMPTestPattern = true;

        /// <summary>
        /// Five image paths, one per HR slot. They start empty, and the matching visibility fields
        /// below start collapsed.
        /// </summary>
        [ObservableProperty]
        string _fMPTestPatternImageHR1 = string.Empty;

        [ObservableProperty]
        string _fMPTestPatternImageHR2 = string.Empty;

        [ObservableProperty]
        string _fMPTestPatternImageHR3 = string.Empty;

        [ObservableProperty]
        string _fMPTestPatternImageHR4 = string.Empty;

        [ObservableProperty]
        string _fMPTestPatternImageHR5 = string.Empty;

        [ObservableProperty]
        Visibility _fMPTestPatternIsEnabledHR1 = Visibility.Collapsed;

        [ObservableProperty]
        Visibility _fMPTestPatternIsEnabledHR2 = Visibility.Collapsed;

        [ObservableProperty]
        Visibility _fMPTestPatternIsEnabledHR3 = Visibility.Collapsed;

        [ObservableProperty]
        Visibility _fMPTestPatternIsEnabledHR4 = Visibility.Collapsed;

        [ObservableProperty]
        Visibility _fMPTestPatternIsEnabledHR5 = Visibility.Collapsed;

        private string _selectedObjId = "";
        private string _selectedNodeId = "";
        /// <summary>
        /// Holds the tree node id of the node last right-clicked alone. The multi-select branch of
        /// MouseRightButtonUp leaves it unchanged.
        /// </summary>
        private string _contentMenuSelectedNodeId = "";

        /// <summary>
        /// Constructor
        /// </summary>
        public GeometryLeftViewModel()
        {
            this.IsActive = true;

            // Events are registered before the tree is built, and the hint view is hidden once the
            // tree has at least one root node.
            this.RegisterEvent();
            this.InitializeData();
            if (this.DeviceCollection.Count > 0)
            {
                this.IsShowHintView = false;
            }

            // The labels are filled after the data load, and the stack list is reset last.
            this.initLangText();
            ResetStackList();
        }

        /// <summary>
        /// Reads all five label properties again from the current language resources through their
        /// keys. It is public, so it can be called after construction.
        /// </summary>
        public void initLangText()
        {
            this.ContentsAreaProjector = LanguageUtils.GetLanguageText(GL_ContentsAreaProjector);
            this.ContentsArea = LanguageUtils.GetLanguageText(GL_ContentsAreaFmp);
            this.Fmp = LanguageUtils.GetLanguageText(GL_FMP);
            this.Projector = LanguageUtils.GetLanguageText(GL_projector);
            this.Camera = LanguageUtils.GetLanguageText(GL_Camera);
        }
        /// <summary>
        /// Initialize device info data 
        /// </summary>
        private void InitializeData()
        {
            // The boolean argument passed to AllObjectList is used as it stands.
            List<BaseObject> objectList = IIAController.Controller.MasterDataManager.Default.AllObjectList(false);
            ObservableCollection<TreeNodeViewModel> dataList = new ObservableCollection<TreeNodeViewModel>();
            // First pass: every master object gets a node in a flat list. Because all nodes exist
            // before any linking, a child listed ahead of its parent still finds that parent.
            foreach (var item in objectList)
            {
                TreeNodeViewModel info = Object2DeviceInfo(item);
                dataList.Add(info);
            }
            // Second pass: each object with a ParentId is attached under the first node whose
            // ObjectID matches. If the parent is missing or has no child list, nothing is
            // attached.
            foreach (var item in objectList)
            {
                if (!string.IsNullOrEmpty(item.ParentId))
                {
                    TreeNodeViewModel parent = dataList.FirstOrDefault(e => e.ObjectID == item.ParentId);
                    TreeNodeViewModel child = dataList.FirstOrDefault(e => e.ObjectID == item.ObjId);
                    if (parent != null && parent.ChildDevice != null && child != null)
                    {
                        parent.ChildDevice.Add(child);
                    }
                }
            }

            // Third pass: every node whose object has a ParentId is removed from the flat list,
            // leaving only parentless objects at the root. Example: A (no parent), B (parent A)
            // and C (parent B) give [A,B,C], then A>B>C, then root [A]. An object whose parent is
            // absent from the list ends up in no part of the tree.
            foreach (var item in objectList)
            {
                if (!string.IsNullOrEmpty(item.ParentId))
                {
                    TreeNodeViewModel current = dataList.FirstOrDefault(e => e.ObjectID == item.ObjId);
                    if (current != null)
                    {
                        dataList.Remove(current);
                    }
                }
            }
            this.DeviceCollection = dataList;

            // The hint view shows only when no root nodes remain.
            if (this.DeviceCollection.Count > 0)
            {
                this.IsShowHintView = false;
            }
            else
            {
                this.IsShowHintView = true;
            }

        }

        /// <summary>
        /// The FMP and Media are connected.
        /// </summary>
        public void FmpOutputLinkToContentArea(string fmpOutputId, string contentAreaId)
        {
            TreeNodeViewModel parentFMP = null;
            TreeNodeViewModel parentOP = null;
            TreeNodeViewModel parentRoot = null;
            // Both ids are searched through the whole tree. The ref argument for the output,
            // parentOP, is used below as the output's current parent node.
            var contentArea = FindObjectInTree(this.DeviceCollection, contentAreaId, ref parentRoot);
            var fmpOutput = FindObjectInTree(this.DeviceCollection, fmpOutputId, ref parentOP);
            // When the output is not in the tree, the method changes nothing.
            if (fmpOutput != null)
            {
                var varFmpOutput = (IIAController.Controller.MasterDataManager.Default.GetObject(fmpOutput.ObjectID) as FmpOutput);
                try
                {
                    // A master object that is not an FmpOutput is thrown and caught here, so that
                    // the unexpected-error dialog handles it. A false dialog result shuts the
                    // application down. In every case the error is logged and the method returns
                    // with the tree unchanged.
                    if (varFmpOutput == null)
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                        owner: null,
                        errorCode: ErrorCode.C_UnexpectedFatalerrorErrorCode,
                        confirmButtonText: LanguageUtils.GetLanguageText("GL_Continue"),
                        closeButtonText: LanguageUtils.GetLanguageText("GL_End"));
                    if (result != null && result == false)
                    {
                        Application.Current.Shutdown();
                    }
                    LogUtils.Error(ex, null);
                    return;
                }


                // The move happens only when the target content area exists and has a child list.
                if (contentArea != null && contentArea.ChildDevice != null)
                {
                    // Looks for a copy of the output's FMP node that already sits under this
                    // content area.
                    var contentAreaFmp = FindObjectInTree(contentArea.ChildDevice, varFmpOutput.ParentId, ref parentFMP);
                    this._statusChkSkipFlg = true;
                    //前回FMPOutputの親を削除
                    if (parentOP.ChildDevice != null)
                    {
                        if (parentOP.ChildDevice.Count > 0)
                        {
                            parentOP.ChildDevice.Remove(fmpOutput);
                        }
                        if (parentOP.ChildDevice.Count == 0)
                        {
                            this.DeviceCollection.Remove(parentOP);
                        }
                    }
                    // When the content area holds no copy of this FMP yet, a fresh node is built
                    // from master data. Its children are cleared, so it carries only the outputs
                    // that are moved in explicitly, and the area is expanded to show it.
                    if (contentAreaFmp == null)
                    {
                        var mdFmpObject = IIAController.Controller.MasterDataManager.Default.GetObject(parentOP.ObjectID) as FmpObject;
                        if (mdFmpObject != null)
                        {
                            contentAreaFmp = Object2DeviceInfo(mdFmpObject);
                            if (contentAreaFmp.ChildDevice != null)
                            {
                                contentAreaFmp.ChildDevice.Clear();
                            }
                            contentArea.ChildDevice.Add(contentAreaFmp);

                            contentArea.IsExpaned = true;
                        }
                    }
                    // Example: root FMP F has outputs O and P. Linking O builds F' under the area
                    // holding O, and F stays at root with P. Linking P then finds F', adds P to
                    // it, and removes the now-empty F from the root.
                    if(contentAreaFmp != null)
                    { 
                        if (contentAreaFmp.ChildDevice != null)
                        {
                            contentAreaFmp.ChildDevice.Add(fmpOutput);
                        }
                        contentAreaFmp.IsExpaned = true;
                    }
                    this._statusChkSkipFlg = true;
                }
            }


        }

        /// <summary>
        /// The FMP and Media are unlinked.
        /// </summary>
        public void FmpOutputUnlinkContentArea(string fmpOutputId, string contentAreaId)
        {
            TreeNodeViewModel parentFMOP = null;
            // The master object is fetched before the null check, which uses the same error dialog
            // and logging path as the link method.
            var varFmpOutput = (IIAController.Controller.MasterDataManager.Default.GetObject(fmpOutputId) as FmpOutput);
            TreeNodeViewModel parentRoot = null;
            TreeNodeViewModel parentFMP = null;
            TreeNodeViewModel parentContents = null;
            var contentArea = FindObjectInTree(this.DeviceCollection, contentAreaId, ref parentRoot);

            try
            {
                if (varFmpOutput == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("fmpOutput is null"));
                }
            }
            catch (InvalidOperationException ex)
            {
                bool? result = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(
                    owner: null,
                    errorCode: ErrorCode.C_UnexpectedFatalerrorErrorCode,
                    confirmButtonText: LanguageUtils.GetLanguageText("GL_Continue"),
                    closeButtonText: LanguageUtils.GetLanguageText("GL_End"));
                if (result != null && result == false)
                {
                    Application.Current.Shutdown();
                }
                LogUtils.Error(ex, null);
                return;
            }


            if (contentArea != null && contentArea.ChildDevice != null)
            {
                // parentContents is the FMP copy under the content area, and selectFmp is the
                // output node found under that same area.
                parentContents = FindObjectInTree(contentArea.ChildDevice, varFmpOutput.ParentId, ref parentFMP);

                var selectFmp = FindObjectInTree(contentArea.ChildDevice, varFmpOutput.ObjId, ref parentFMP);
                // The output is taken out of the FMP copy inside the area, and that copy is
                // removed from the area once it has no children left.
                if (selectFmp != null && parentContents != null && parentContents.ChildDevice != null && parentContents.ChildDevice.Count > 0)
                {
                    parentContents.ChildDevice.Remove(selectFmp);
                }
                if (parentContents != null && parentContents.ChildDevice != null && parentContents.ChildDevice.Count <= 0)
                {
                    if (contentArea != null)
                    {
                        contentArea.ChildDevice.Remove(parentContents);
                    }
                }

                // Only root-level nodes are searched for the FMP. If it is missing there, a node
                // is rebuilt from master data with cleared children and added at the root.
                parentFMOP = FindObjectInRootNode(this.DeviceCollection, varFmpOutput.ParentId);
                if (parentFMOP == null)
                {
                    var mdFmpObject = IIAController.Controller.MasterDataManager.Default.GetObject(varFmpOutput.ParentId) as FmpObject;
                    if (mdFmpObject != null)
                    {
                        parentFMOP = Object2DeviceInfo(mdFmpObject);
                        if (parentFMOP.ChildDevice != null)
                        {
                            parentFMOP.ChildDevice.Clear();
                        }
                        this.DeviceCollection.Add(parentFMOP);
                    }
                }
                // The output goes back under the root FMP. If the output was not found under the
                // area, the root FMP may still be created but receives no child.
                if (parentFMOP != null && parentFMOP.ChildDevice != null && selectFmp != null)
                {
                    parentFMOP.ChildDevice.Add(selectFmp);
                }
            }
        }

        /// <summary>
        /// The camera and Media are connected.
        /// </summary>
        public void CameraLinkToContentArea(string cameraId, string contentAreaId)
        {
            TreeNodeViewModel parentCa = null;
            // Both lookups share parentCa, which is not read afterwards.
            var camera = FindObjectInTree(this.DeviceCollection, cameraId, ref parentCa);
            var contentArea = FindObjectInTree(this.DeviceCollection, contentAreaId, ref parentCa);
            if (camera != null)
            {
                // Only the root collection is edited here, so the camera is taken off the root
                // level before it is placed under the content area, and the area is expanded.
                this.DeviceCollection.Remove(camera);
                if (contentArea != null)
                {
                    if (contentArea.ChildDevice != null)
                    {
                        contentArea.ChildDevice.Add(camera);
                    }

                    contentArea.IsExpaned = true;
                }
            }
        }

        /// <summary>
        /// The camera and Media are unlinked.
        /// </summary>
        public void CameraUnlinkContentArea(string cameraId, string contentAreaId)
        {
            TreeNodeViewModel parentCa = null;
            var camera = FindObjectInTree(this.DeviceCollection, cameraId, ref parentCa);
            var contentArea = FindObjectInTree(this.DeviceCollection, contentAreaId, ref parentCa);
            if (camera != null)
            {
                // The camera is removed from the area only when the area has children. It is then
                // appended to the root collection whenever it was found, whether or not the
                // removal took place.
                if (contentArea != null && contentArea.ChildDevice != null && contentArea.ChildDevice.Count > 0)
                {
                    contentArea.ChildDevice.Remove(camera);
                }

                this.DeviceCollection.Add(camera);
            }
        }

        /// <summary>
        /// Page load event.
        /// </summary>
        [RelayCommand]
        public void Loaded()
        {
            // On page load, the projector test patterns are sorted and every node in the tree is
            // passed to UnSelectedNode.
            this.ProjectorTestPatternSort();
            this.UnSelectedNode(this.DeviceCollection);
        }

        /// <summary>
        /// on right mouse button up.
        /// </summary>
        [RelayCommand]
        public void MouseRightButtonUp(Object obj)
        {
            // A direct cast, so a non-node argument throws, while null returns early.
            var curNode = (TreeNodeViewModel)obj;
            if (curNode == null)
            {
                return;
            }
            // MouseRightButtonDown has already marked the clicked node selected, so this branch
            // depends on the right-click hitting part of a multi-selection larger than one. Rename
            // is hidden, and delete appears if any selected node passes IsDeletable. Example: an
            // FMP that has outputs plus a camera gives delete, because the camera qualifies.
            if (curNode.IsCurrentSelected && this.ListSelected.Count > 1)
            {
                this.isRightClickMultiSelect = true;
                
                //if any selected item is deletable, show delete menu.
                curNode.IsGridMenuItemUpdateNameShow = Visibility.Collapsed;

                bool showDel = false;
                foreach (var s in ListSelected)
                {
                    TreeNodeViewModel node = null;
                    var ch = FindObjectInTree(this.DeviceCollection, s, ref node);
                    if (ch != null && IsDeletable(ch))
                    {
                        showDel = true;
                        break;
                    }
                }

                if (showDel == true)
                {
                    curNode.IsGridMenuItemShow = Visibility.Visible;
                }
                else
                {
                    curNode.IsGridMenuItemShow = Visibility.Collapsed;
                }

                return;
            }
            // Single-node case: the node id is recorded, the menu is flagged open, rename is
            // shown, and delete follows the same rules as IsDeletable.
            this.isRightClickMultiSelect = false;
            this._contentMenuSelectedNodeId = curNode.TreeNodeId;
            curNode.IsContentMenuOpened = true;
            curNode.IsGridMenuItemUpdateNameShow = Visibility.Visible;

            if (curNode.DeviceType == ObjectTypes.OutputFocusTool)
            {
                curNode.IsGridMenuItemShow = Visibility.Collapsed;
            }
            else if (curNode.DeviceType == ObjectTypes.Fmp ||
                curNode.DeviceType == ObjectTypes.ContentsOutline)
            {
                //MediaProcessor and ContentsArea with child devices have no delete menu.
                if (curNode.ChildDevice != null && curNode.ChildDevice.Count > 0)
                {
                    curNode.IsGridMenuItemShow = Visibility.Collapsed;
                }
                else
                {
                    curNode.IsGridMenuItemShow = Visibility.Visible;
                }
            }
            else
            {
                curNode.IsGridMenuItemShow = Visibility.Visible;
            }
        }
        /// <summary>
        /// An OutputFocusTool is never deletable. An Fmp or ContentsOutline node is deletable only
        /// when it has no children, and every other type is always deletable.
        /// </summary>
        private bool IsDeletable(TreeNodeViewModel node)
        {
            if (node.DeviceType == ObjectTypes.OutputFocusTool)
            {
                return false;
            }
            else if(node.DeviceType == ObjectTypes.Fmp ||
                node.DeviceType == ObjectTypes.ContentsOutline)
            {
                if (node.ChildDevice != null && node.ChildDevice.Count > 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// on right mouse button down.
        /// </summary>
        [RelayCommand]
        public void MouseRightButtonDown(Object obj)
        {
            var curNode = (TreeNodeViewModel)obj;
            if (curNode == null)
            {
                return;
            }
            // Runs before the button-up handler and sets IsCurrentSelected, which
            // MouseRightButtonUp reads.
            curNode.IsCurrentSelected = true;
        }

        /// <summary>
        /// on left mouse button down.
        /// </summary>
        [RelayCommand]
        public void MouseLeftButtonDown(Object obj)
        {
        }

        /// <summary>
        /// ContextMenu Is Openning.
        /// </summary>
        [RelayCommand]
        public void ContextMenuOpening(Object obj)
        {
            var curNode = (TreeNodeViewModel)obj;
            if (curNode == null)
            {
                return;
            }
            // The opening and closing handlers keep IsContentMenuOpened in step with the node's
            // context menu.
            curNode.IsContentMenuOpened = true;
        }
        /// <summary>
        /// ContextMenu Is Closing.
        /// </summary>
        [RelayCommand]
        public void ContextMenuClosing(Object obj)
        {
            var curNode = (TreeNodeViewModel)obj;
            if (curNode == null)
            {
                return;
            }
            curNode.IsContentMenuOpened = false;
        }

        /// <summary>
        /// Add Fmp object
        /// </summary>
        [RelayCommand]
        public void AddFMP()
        {
            // Only asks ObjectManager to add a virtual FMP; the tree is not updated in this
            // method.
            ObjectManager.GetInstance().AddVirtualFMP();
        }

        [RelayCommand]
        public void DeleteDevices(Object obj)
        {
        }

        /// <summary>
        /// TreeViewClickCommand.
        /// </summary>
        [RelayCommand]
        public void TreeViewClick()
        {
        }

        /// <summary>
        /// Selected node changed Command.
        /// </summary>
        [RelayCommand]
        public async Task SelectedChanged(Object obj)
        {
            // The tree's selection is handled by SelectionChangeAsync.
            await SelectionChangeAsync(obj);
        }

        /// <summary>
        /// Returns true when any selected id resolves to a DisplayDevice or ContentsOutline node,
        /// or to an Fmp or ContentsOutlineProjector node with a direct DisplayDevice child. Only
        /// one level of children is checked, ids that are not found are skipped, and a null or
        /// empty list gives false.
        /// </summary>
        private Boolean HasProjectorInSelected(List<string> listSelected)
        {
            if (listSelected == null || listSelected.Count == 0)
            {
                return false;
            }
            foreach (string s in listSelected)
            {
                TreeNodeViewModel node = null;
                var ch = FindObjectInTree(this.DeviceCollection, s, ref node);
                if (ch != null)
                {
                    if (ch.DeviceType == ObjectTypes.DisplayDevice ||
                        ch.DeviceType == ObjectTypes.ContentsOutline)
                    {
                        return true;
                    }
                    else if (ch.DeviceType == ObjectTypes.Fmp ||
                        ch.DeviceType == ObjectTypes.ContentsOutlineProjector)
                    {
                        if (ch.ChildDevice != null)
                        {
                            foreach (var c in ch.ChildDevice)
                            {
                                if (c.DeviceType == ObjectTypes.DisplayDevice)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

    }
}
