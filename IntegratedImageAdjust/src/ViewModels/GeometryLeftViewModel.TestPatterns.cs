using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Buffers.Text;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Resources;
using IIAController.Controller;
using LorviZa.Common;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.TestPattern;
using LorviZa.Views.Windows;

namespace LorviZa.ViewModels
{
    public partial class GeometryLeftViewModel : BasePageViewModel
    {
        #region {****Update Projector Status *****}        
        /// <summary>
        /// Get projector status from network.
        /// </summary>
        private uint DoUpdatePjConnectStatus(string objId)
        {
            // An empty id is treated as not connected and returns 0 without touching any
            // controller.
            if (string.IsNullOrEmpty(objId))
                return 0;

            ProjectorController controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, objId) as ProjectorController;

            try
            {
                // A missing controller is logged and returns 0, the same value a real status of 0
                // returns. Callers cannot tell the two cases apart from the result.
                if (controller == null)
                {
                    DebugInfo.GetLocation();
                    throw new InvalidOperationException(DebugInfo.FormatMessage("controller is null"));
                }
            }
            catch (InvalidOperationException e)
            {
                LogUtils.Error(e);
                return 0;
            }

            // The status is refreshed before it is read. Without this call, PjStatus.ConnectStatus
            // could hold a stale value.
            controller.UpdateConnectStatus();
            uint retVal = controller.PjStatus.ConnectStatus;

            // Power and shutter are only read when ConnectStatus is 0. With any other status, the
            // tree node keeps its previous power and shutter values.
            if (retVal == 0)
            {
                var ext_status = controller.GetExtStatus();
                if (ext_status != null)
                {
                    TreeNodeViewModel targetNode = null;
                    TreeNodeViewModel parentNode = null;
                    targetNode = FindObjectInTree(DeviceCollection, objId, ref parentNode);

                    if (targetNode != null)
                    {
                        // A null or false reading for Power or Shutter maps to 0. Only an explicit
                        // true maps to 1.
                        targetNode.PowerStatus = ext_status.Power == true ? 1 : 0;
                        targetNode.ShutterStatus = ext_status.Shutter == true ? 1 : 0;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Project information
        /// </summary>
        private int UpdateStatus(string updateNodeId = "", bool isSkipCam = false)
        {
            int result = 0;

            // With no id given, the currently selected node is refreshed. If that is also empty,
            // nothing runs and the method returns 0.
            if (string.IsNullOrEmpty(updateNodeId))
            {
                updateNodeId = _selectedNodeId;
            }

            if (!string.IsNullOrEmpty(updateNodeId))
            {
                Dictionary<string, uint> updateList = new Dictionary<string, uint>();
                ProgressBarWindow.ShowDialog(null, () =>
                {
                    DoUpdateDeviceConnectStatusThread(updateNodeId, isSkipCam);
                });

            }
            // The result is always 0. The refresh outcome is never passed back to the caller.
            return result;
        }
        #endregion

        /// <summary>
        /// Adjust image
        /// </summary>
        /// <param name="TPList"></param>
        private void ProjectorTestPatternSort(TestPatternModel TPList)
        {
            List<TestPatternModel> ListTopPatternModels = null;

            if (!IsFMPTestPattern)
            {
                ListTopPatternModels = CommonGlobal.TopPatternModels;
            }
            else
            {
                ListTopPatternModels = CommonGlobal.TopFMPPatternModels;
            }

            // The list is shared through CommonGlobal, so reordering it here changes what
            // PJTestPatternOn resolves for a given index. Matching is by NameKey, so a pattern
            // already present moves to the front instead of being added twice.
            var existsItem = ListTopPatternModels.FirstOrDefault(p =>
            {
                return p.NameKey == TPList.NameKey;
            });

            if (existsItem != null)
            {
                // Moving an existing entry leaves the count unchanged, so the five-entry cap is
                // never exceeded on this path.
                ListTopPatternModels.Remove(existsItem);
                ListTopPatternModels.Insert(0, TPList);
            }
            else
            {
                // Once the list holds five entries, the oldest one at the end is dropped before
                // the new pattern goes in at the front. Example: with A,B,C,D,E, using F gives
                // F,A,B,C,D.
                if (ListTopPatternModels.Count >= 5)
                {
                    ListTopPatternModels.RemoveAt(ListTopPatternModels.Count - 1);
                    ListTopPatternModels.Insert(0, TPList);
                }
                else
                {
                    ListTopPatternModels.Insert(0, TPList);
                }
            }

            // This switch only turns slots on. A slot left from a larger earlier count keeps its
            // old image. The overload without a parameter clears the unused slots.
            switch (ListTopPatternModels.Count)
            {
                // Slot HR1 always shows the most recent pattern, because new and reused entries
                // are inserted at index 0.
                case 1:
                    FMPTestPatternImageHR1 = ListTopPatternModels[0].ImgSource;
                    FMPTestPatternIsEnabledHR1 = Visibility.Visible;
                    break;
                case 2:
                    FMPTestPatternImageHR1 = ListTopPatternModels[0].ImgSource;
                    FMPTestPatternIsEnabledHR1 = Visibility.Visible;

                    FMPTestPatternImageHR2 = ListTopPatternModels[1].ImgSource;
                    FMPTestPatternIsEnabledHR2 = Visibility.Visible;
                    break;
                case 3:
                    FMPTestPatternImageHR1 = ListTopPatternModels[0].ImgSource;
                    FMPTestPatternIsEnabledHR1 = Visibility.Visible;

                    FMPTestPatternImageHR2 = ListTopPatternModels[1].ImgSource;
                    FMPTestPatternIsEnabledHR2 = Visibility.Visible;

                    FMPTestPatternImageHR3 = ListTopPatternModels[2].ImgSource;
                    FMPTestPatternIsEnabledHR3 = Visibility.Visible;
                    break;
                case 4:
                    FMPTestPatternImageHR1 = ListTopPatternModels[0].ImgSource;
                    FMPTestPatternIsEnabledHR1 = Visibility.Visible;

                    FMPTestPatternImageHR2 = ListTopPatternModels[1].ImgSource;
                    FMPTestPatternIsEnabledHR2 = Visibility.Visible;

                    FMPTestPatternImageHR3 = ListTopPatternModels[2].ImgSource;
                    FMPTestPatternIsEnabledHR3 = Visibility.Visible;

                    FMPTestPatternImageHR4 = ListTopPatternModels[3].ImgSource;
                    FMPTestPatternIsEnabledHR4 = Visibility.Visible;
                    break;
                case 5:
                    FMPTestPatternImageHR1 = ListTopPatternModels[0].ImgSource;
                    FMPTestPatternIsEnabledHR1 = Visibility.Visible;

                    FMPTestPatternImageHR2 = ListTopPatternModels[1].ImgSource;
                    FMPTestPatternIsEnabledHR2 = Visibility.Visible;

                    FMPTestPatternImageHR3 = ListTopPatternModels[2].ImgSource;
                    FMPTestPatternIsEnabledHR3 = Visibility.Visible;

                    FMPTestPatternImageHR4 = ListTopPatternModels[3].ImgSource;
                    FMPTestPatternIsEnabledHR4 = Visibility.Visible;

                    FMPTestPatternImageHR5 = ListTopPatternModels[4].ImgSource;
                    FMPTestPatternIsEnabledHR5 = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Adjust images
        /// </summary>
        private void ProjectorTestPatternSort()
        {
            List<TestPatternModel> ListTopPatternModels = null;

            if (!IsFMPTestPattern)
            {
                ListTopPatternModels = CommonGlobal.TopPatternModels;
            }
            else
            {
                ListTopPatternModels = CommonGlobal.TopFMPPatternModels;
            }

            // Every case sets all five slots, so slots beyond the current count are cleared to an
            // empty image and collapsed. A count above five matches no case and leaves the slots
            // unchanged.
            switch (ListTopPatternModels.Count)
            {
                case 0:
                    FMPTestPatternImageHR1 = string.Empty;
                    FMPTestPatternIsEnabledHR1 = Visibility.Collapsed;
                    FMPTestPatternImageHR2 = string.Empty;
                    FMPTestPatternIsEnabledHR2 = Visibility.Collapsed;
                    FMPTestPatternImageHR3 = string.Empty;
                    FMPTestPatternIsEnabledHR3 = Visibility.Collapsed;
                    FMPTestPatternImageHR4 = string.Empty;
                    FMPTestPatternIsEnabledHR4 = Visibility.Collapsed;
                    FMPTestPatternImageHR5 = string.Empty;
                    FMPTestPatternIsEnabledHR5 = Visibility.Collapsed;
                    break;
                case 1:
                    FMPTestPatternImageHR1 = ListTopPatternModels[0].ImgSource;
                    FMPTestPatternIsEnabledHR1 = Visibility.Visible;

                    FMPTestPatternImageHR2 = string.Empty;
                    FMPTestPatternIsEnabledHR2 = Visibility.Collapsed;
                    FMPTestPatternImageHR3 = string.Empty;
                    FMPTestPatternIsEnabledHR3 = Visibility.Collapsed;
                    FMPTestPatternImageHR4 = string.Empty;
                    FMPTestPatternIsEnabledHR4 = Visibility.Collapsed;
                    FMPTestPatternImageHR5 = string.Empty;
                    FMPTestPatternIsEnabledHR5 = Visibility.Collapsed;
                    break;
                case 2:
                    FMPTestPatternImageHR1 = ListTopPatternModels[0].ImgSource;
                    FMPTestPatternIsEnabledHR1 = Visibility.Visible;

                    FMPTestPatternImageHR2 = ListTopPatternModels[1].ImgSource;
                    FMPTestPatternIsEnabledHR2 = Visibility.Visible;

                    FMPTestPatternImageHR3 = string.Empty;
                    FMPTestPatternIsEnabledHR3 = Visibility.Collapsed;
                    FMPTestPatternImageHR4 = string.Empty;
                    FMPTestPatternIsEnabledHR4 = Visibility.Collapsed;
                    FMPTestPatternImageHR5 = string.Empty;
                    FMPTestPatternIsEnabledHR5 = Visibility.Collapsed;
                    break;
                case 3:
                    FMPTestPatternImageHR1 = ListTopPatternModels[0].ImgSource;
                    FMPTestPatternIsEnabledHR1 = Visibility.Visible;

                    FMPTestPatternImageHR2 = ListTopPatternModels[1].ImgSource;
                    FMPTestPatternIsEnabledHR2 = Visibility.Visible;

                    FMPTestPatternImageHR3 = ListTopPatternModels[2].ImgSource;
                    FMPTestPatternIsEnabledHR3 = Visibility.Visible;

                    FMPTestPatternImageHR4 = string.Empty;
                    FMPTestPatternIsEnabledHR4 = Visibility.Collapsed;
                    FMPTestPatternImageHR5 = string.Empty;
                    FMPTestPatternIsEnabledHR5 = Visibility.Collapsed;
                    break;
                case 4:
                    FMPTestPatternImageHR1 = ListTopPatternModels[0].ImgSource;
                    FMPTestPatternIsEnabledHR1 = Visibility.Visible;

                    FMPTestPatternImageHR2 = ListTopPatternModels[1].ImgSource;
                    FMPTestPatternIsEnabledHR2 = Visibility.Visible;

                    FMPTestPatternImageHR3 = ListTopPatternModels[2].ImgSource;
                    FMPTestPatternIsEnabledHR3 = Visibility.Visible;

                    FMPTestPatternImageHR4 = ListTopPatternModels[3].ImgSource;
                    FMPTestPatternIsEnabledHR4 = Visibility.Visible;

                    FMPTestPatternImageHR5 = string.Empty;
                    FMPTestPatternIsEnabledHR5 = Visibility.Collapsed;
                    break;
                case 5:
                    FMPTestPatternImageHR1 = ListTopPatternModels[0].ImgSource;
                    FMPTestPatternIsEnabledHR1 = Visibility.Visible;

                    FMPTestPatternImageHR2 = ListTopPatternModels[1].ImgSource;
                    FMPTestPatternIsEnabledHR2 = Visibility.Visible;

                    FMPTestPatternImageHR3 = ListTopPatternModels[2].ImgSource;
                    FMPTestPatternIsEnabledHR3 = Visibility.Visible;

                    FMPTestPatternImageHR4 = ListTopPatternModels[3].ImgSource;
                    FMPTestPatternIsEnabledHR4 = Visibility.Visible;

                    FMPTestPatternImageHR5 = ListTopPatternModels[4].ImgSource;
                    FMPTestPatternIsEnabledHR5 = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Tests for a single projector off
        /// </summary>
        public void PJTestPatternOff()
        {
            if (string.IsNullOrEmpty(_selectedNodeId))
            {
                return;
            }
            ProgressBarWindow.ShowDialog(() =>
            {
                List<string> list;
                // When several nodes are selected, every projector under the selection is
                // targeted. Otherwise only the devices of the focused node are used.
                if (ListSelected.Count > 1)
                {
                    list = GetAllProjectorsInSelected(ListSelected);
                }
                else
                {
                    list = GetDeviceList(_selectedNodeId);
                }

                List<Task> tasks = new List<Task>();

                foreach (var item in list)
                {
                    // Each projector gets its own task, so one slow device does not delay the
                    // others. WaitAll keeps the progress dialog open until every send has
                    // returned, and it rethrows any failure as an AggregateException.
                    tasks.Add(Task.Run(() => SendTestPattern(item, "OFF")));
                }
                Task.WaitAll(tasks.ToArray());
            });
        }

        /// <summary>
        /// Tests for a single projector open
        /// </summary>
        /// <param name="index"></param>
        public void PJTestPatternOn(int index)
        {
            if (string.IsNullOrEmpty(_selectedNodeId))
            {
                return;
            }

            ProgressBarWindow.ShowDialog(() =>
            {
                List<string> list;
                if (ListSelected.Count > 1)
                {
                    list = GetAllProjectorsInSelected(ListSelected);
                }
                else
                {
                    list = GetDeviceList(_selectedNodeId);
                }

                string testPatternCmdName = string.Empty;

                if (!IsFMPTestPattern)
                {
                    // The index refers to the current order of the recent list, so it has to be
                    // read after any reordering by ProjectorTestPatternSort. An index at or past
                    // the list count throws inside the dialog action.
                    testPatternCmdName = CommonGlobal.TopPatternModels[index].CmdName;
                }
                else
                {
                    testPatternCmdName = CommonGlobal.TopFMPPatternModels[index].CmdName;

                    // When a pattern is used in FMP mode, the FMP sub-devices are switched off
                    // first, and this call blocks until they finish. Only then is the new pattern
                    // sent to the device list.
                    FmpPJTestPatternOff();
                }

                List<Task> tasks = new List<Task>();

                foreach (var item in list)
                {
                    // The loop variable is captured per iteration, because a foreach variable is
                    // scoped to each pass in C#, so each task sends to its own device.
                    tasks.Add(Task.Run(() => SendTestPattern(item, testPatternCmdName)));
                }

                Task.WaitAll(tasks.ToArray());
            });
        }

        public void FmpPJTestPatternOff()
        {
            List<string> FmpDevicesubIDList = GeFmpDevicseSubID(_selectedNodeId);

            if (FmpDevicesubIDList?.Count > 0)
            {
                List<Task> tasks = new List<Task>();

                foreach (var deviceId in FmpDevicesubIDList)
                {
                    tasks.Add(Task.Run(() =>
                    {
                        // A device id with no projector controller is skipped without any message,
                        // so the other devices still receive OFF.
                        var controller = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, deviceId) as ProjectorController;

                        controller?.SetTestPattern("OFF");
                    }));
                }
                Task.WaitAll(tasks.ToArray());
            }
        }

#if false // duplicate piece: the copy built is in GeometryLeftViewModel.cs, GeometryLeftViewModel.TreeNode.cs
        [ObservableProperty]
        private bool _sortIsEnabled;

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
        private ObservableCollection<TreeNodeViewModel> _deviceCollection;

        [ObservableProperty]
        private bool _isShowHintView;

        [ObservableProperty]
        private ObservableCollection<string> _treeContentMenu;

        [ObservableProperty]
        private int _clickCount;

        [ObservableProperty]
        private ObservableCollection<KeyValuePair<int, string>> _testPatternList;

        [ObservableProperty]
        private KeyValuePair<int, string> _selectedTestPattern;

        [ObservableProperty]
        private Visibility _isShowAddMenu;
#endif

        protected override void OnActivated()
        {
            base.OnActivated();
            // Each registration uses a MessageToken channel. Messages sent on another token do not
            // reach these handlers. The WeakReferenceMessenger does not keep this view model
            // alive.
            WeakReferenceMessenger.Default.Register<List<string>, string>(
                this, MessageToken.DeviceSelected, (o, m) =>
                {
                    OnSelectObject(m);
                });

            WeakReferenceMessenger.Default.Register<string, string>(
                this, MessageToken.ProjectorShutterStatusByPjBL, (o, m) =>
                {
                    projectorShutterStatusByPjBL(m);
                });

            WeakReferenceMessenger.Default.Register<string, string>(
                this, MessageToken.ProjectorPowerStatusByPjBL, (o, m) =>
                {
                    projectorPowerStatusByPjBL(m);
                });

            WeakReferenceMessenger.Default.Register<TestPatternModel, string>(
                this, MessageToken.UpdateProjectorTestPatternSort, (o, m) =>
                {
                    ProjectorTestPatternSort(m);
                });
        }

        private void OnSelectObject(List<string> message)
        {
            SetSelectedObjects(message);
        }

        public override void NeedUpdateLangText()
        {
            base.NeedUpdateLangText();

            string newText = LanguageUtils.GetLanguageText(CurrentTestPatternShowNameKey);
            // When no translation is found for the key, the key itself is shown, so the label
            // never ends up blank.
            if (string.IsNullOrEmpty(newText))
            {
                newText = CurrentTestPatternShowNameKey;
            }
            CurrentTestPatternShowName = newText;
            initLangText();
        }

        #region {***** Stack Part Controll ****}

        /// <summary>
        /// Reset
        /// </summary>
        private void ResetStackList()
        {
            ObservableCollection<string> list = new ObservableCollection<string>();
            // The placeholder keeps the stack list non-empty, so that index 0 stays a valid
            // selection while stack control is off.
            list.Add("---");
            StackControlEnable = false;
            StackList = list;
            SelectedStackIndex = 0;
        }

        /// <summary>
        /// Renewal Stack List
        /// </summary>
        private void UpdateStackList()
        {
            // If the selected object is not a ContentsOutlineObject, the stack list and its
            // enabled state stay as they were.
            var controller = MasterDataManager.Default.GetObject(_selectedObjId) as ContentsOutlineObject;
            if (controller != null)
            {
                ObservableCollection<string> list = new ObservableCollection<string>();

                // Add All
                list.Add("ALL");

                // With a single stack or none, only "ALL" is added. Otherwise "ALL" is followed by
                // the 1-based stack numbers. Example: PjLayoutNumS = 3 gives ALL,1,2,3.
                if (controller.PjLayoutInfo.PjLayoutNumS > 1)
                {
                    for (int i = 0; i < controller.PjLayoutInfo.PjLayoutNumS; i++)
                    {
                        list.Add((i + 1).ToString());
                    }
                }


                // Stack control is enabled only when there is more than one stack to choose from,
                // meaning the list holds more than just "ALL".
                if (list.Count > 1)
                {
                    // Select project only
                    StackControlEnable = true;
                }
                else
                {
                    // Select pj and ssm
                    StackControlEnable = false;
                }

                StackList = list;
                SelectedStackIndex = 0;
            }
        }
        #endregion
    }
}
