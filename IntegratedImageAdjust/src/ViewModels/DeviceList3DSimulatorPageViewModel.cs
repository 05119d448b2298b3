/*
 * Handles the device tree of the 3D simulator page: tree selection, the content toggle, the edit
 * mode, and the messages that other views send to this page. SelectedChanged is guarded by
 * _selectionLock. It collects the selected ids from DeviceCollection into ListSelected and passes
 * them to MasterDataManager. It then hands a single selection to SelectedChangedNoMessage with its
 * node, or a multiple selection with null after broadcasting the lock state. OnActivated
 * subscribes handlers to WeakReferenceMessenger tokens, then refreshes contents and language text.
 * OnDeactivated removes those subscriptions by recipient, message type and token.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio.Data;
using log4net;
using LorviZa.CommunicationMsg;
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static IIAController.Controller.MasterDataManager;
using System.Windows;
using System.Media;
using Point = System.Windows.Point;
using static LorviZa.CommunicationMsg.UpdateObjectMsg;
using System.Windows.Media;

namespace LorviZa.ViewModels
{
    public partial class DeviceList3DSimulatorPageViewModel : BasePageViewModel
    {

        #region Commands

        /// <summary>
        /// Multi-selection tree view
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        [RelayCommand(CanExecute = nameof(CanEnable))]
        public async Task SelectedChanged(object obj)
        {
            // The drag check runs before the semaphore is taken, so this early return needs no
            // Release. Every later return sits inside the try and passes through the finally.
            if (_isMoving)
            {  // Disables selection during drag operations
                return;
            }
            // Tree selection events can arrive while an earlier awaited run is still pending, so
            // runs are serialized here. The finally block's Release must stay paired with this
            // wait, or every later selection would block forever.
            await _selectionLock.WaitAsync(); // 确保只有一个线程进入选择逻辑
            try
            {
                // The command parameter is expected to be the tree's routed SelectedItemChanged
                // arguments; any other object type makes this cast throw before any state is
                // touched.
                System.Windows.RoutedPropertyChangedEventArgs<object> args = (RoutedPropertyChangedEventArgs<object>)obj;

                // Selecting a tree node ends any selection in the scene list, so the scene item is
                // cleared and its highlight brush is reset to the fixed background colour.
                if (args.NewValue != null)
                {
                    SelectSceneItem = null;
                    IsSceneClick = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#353535"));
                }

                // A null NewValue means the tree lost its selection: image controls are disabled
                // and the stack list is cleared. ListSelected is left as it was, so the finally
                // block still reads the previous count.
                if (args.NewValue == null)
                {
                    ImageControlEnable = false;
                    ResetStackList();
                    return;
                }

                if (obj == null)
                {
                    return;
                }

                TreeNodeViewModel selectednode = (TreeNodeViewModel)args.NewValue;

                // Remembered before any early return, so the id of the last clicked node is kept
                // even when a modifier rule below discards the click.
                _selectedNodeId = selectednode.TreeNodeId;

                // The key combinations come from the user's shortcut settings rather than fixed
                // keys, so range select and shift click follow any remapping.
                InputCombination rangeSelectInput = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.RangeSelect);
                InputCombination shiftClickInput = KeyShortcutUtils.GetInputCombinationByInputActionTypes(InputActionTypes.ShiftClick);
                bool isRangeSelectPressed = AreUnityModifiersPressed(rangeSelectInput);
                bool isShiftClickPressed = AreUnityModifiersPressed(shiftClickInput);

                // Only the top level of DeviceCollection is scanned, so a scene counts as
                // displayed only when a root scene node is the current selection.
                bool IsSceneDisplyed = false;
                foreach (TreeNodeViewModel item in DeviceCollection)
                {
                    if (item.DeviceType == ObjectTypes.Scene && item.IsCurrentSelected)
                    {
                        IsSceneDisplyed = true;
                        break;
                    }
                }

                // Multi-select gestures are ignored whenever a scene is involved. For example,
                // shift-clicking a scene node, or shift-clicking a device while a root scene is
                // open, returns here and leaves ListSelected and the master data unchanged.
                if ((isRangeSelectPressed || isShiftClickPressed) && (selectednode.DeviceType == ObjectTypes.Scene || IsSceneDisplyed))
                {
                    return;
                }

                // With a second level open, the click replaces the whole selection with this one
                // node. The shift anchor is moved to it so that a later range select starts from
                // here.
                if (HasSecondLevel)//Use shift + select to open a camvas or stack
                {
                    ResetSelection(selectednode);
                    selectednode.IsCurrentSelected = true;
                    selectednode.IsSelect = true;
                    UpdateShiftAnchorNode?.Invoke(selectednode);
                }

                // The selection is rebuilt from the IsSelect flags in the tree rather than from
                // the event, so nodes marked by range or shift selection are included. Distinct
                // removes ids that the tree walk reports more than once, for example ["A","A","B"]
                // becomes ["A","B"] and takes the multiple path.
                ListSelected.Clear();
                var listidstrings = new List<string>();
                CollectSelectedStrings(DeviceCollection, listidstrings);
                // Remove duplicates
                ListSelected = listidstrings.Distinct().ToList();

                #region Multiple selection

               

                // The controller receives the full id list before either branch runs, so single
                // and multiple selections both reach MasterDataManager.
                MasterDataManager.Default.SetMultiControlObject(ListSelected);
                // One id takes the single-object path: the node is looked up in the tree and
                // handed to SelectedChangedNoMessage. The method returns before the
                // multiple-selection broadcast.
                if (ListSelected.Count == 1)
                {
                    TreeNodeViewModel? parentNode = null;
                    TreeNodeViewModel singleNode = FindObjectInTree(DeviceCollection, ListSelected[0], ref parentNode);
                    await SelectedChangedNoMessage(obj, singleNode);
                    return;
                }
                else if(ListSelected.Count > 0)
                {
                    // Get the object at the top level for judgment, because only stack commands can exist under the stack. There cannot be the status of other commands
                    TreeNodeViewModel? parentNode = null;
                    // Only the first selected id is checked for its own lock. If that node is
                    // locked, the toolbar gets "True" regardless of the others.
                    TreeNodeViewModel? resultLevel = FindObjectInTree(DeviceCollection, ListSelected[0], ref parentNode);

                    if (resultLevel != null && resultLevel.IsLock == true)
                        WeakReferenceMessenger.Default.Send<string, string>("True", MessageToken.MultipletToolsChange);
                    else
                    {
                        // When the first node is unlocked, "True" is sent if the selected items'
                        // lock states differ and "False" if they all match. For example, two
                        // unlocked items send "False", and one unlocked plus one locked send
                        // "True".
                        bool @bool = CheckAllLockStatusSame(ListSelected);
                        if (@bool == false)//Lock different
                        {
                            WeakReferenceMessenger.Default.Send<string, string>("True", MessageToken.MultipletToolsChange);
                        }
                        else
                        {
                            WeakReferenceMessenger.Default.Send<string, string>("False", MessageToken.MultipletToolsChange);
                        }
                    }
                }
                // Reached for more than one id and also for an empty list. In both cases the
                // shared handler runs with no single node and MultipleDeviceSelected is broadcast.
                await SelectedChangedNoMessage(obj, null);
                WeakReferenceMessenger.Default.Send<string, string>(string.Empty, MessageToken.MultipleDeviceSelected);
                #endregion

            }
            finally
            {

                // Runs on every exit, including the early returns inside the try, so stack editing
                // is switched off whenever more than one object is selected, even if the method
                // returned early.
                if (ListSelected.Count > 1)
                {
                    StackControlEnable = false;
                }
                
                _selectionLock.Release();
            }
        }

        /// <summary>
        /// Switch test pattern or play content
        /// </summary>
        /// <param name="param"></param>
        [RelayCommand]
        private void ChangeContent(string param)
        {

            // "1" hides both panels and "2" shows the test pattern. Any other value, including
            // null, shows the play content, so the two flags are never both true.
            if(param == "1")
            {
                ShowTestPattern = false;
                ShowPlayContent = false;
            }
            else if(param == "2")
            {
                ShowTestPattern = true;
                ShowPlayContent = false;
            }
            else
            {
                ShowTestPattern = false;
                ShowPlayContent = true;
            }
        }

        /// <summary>
        /// 1. Radio button,The editing mode selected when switching
        /// </summary>
        /// <param name="obj">被选择的编辑模式</param>
        [RelayCommand]
        private void EditModeRadioButtonChecked(object obj)
        {
            // The mode is chosen from IsSurface rather than from the command parameter: surface
            // editing maps to PREVIEW and everything else to Edit. It is written both to the
            // global setting and to the simulator object's view settings so they agree.
            if (IsSurface)
            {
                // Edit at the surface
                CommonGlobal.VSEditMode = EditModeType.PREVIEW;
                _deviceList3DSimulatObjec.ViewSettingObject.EditMode = EditModeType.PREVIEW;
            }
            else
            {
                // Position edit
                CommonGlobal.VSEditMode = EditModeType.Edit;
                _deviceList3DSimulatObjec.ViewSettingObject.EditMode = EditModeType.Edit;
            }


            // The view-setting broadcast is sent from the callback, so listeners are told about
            // the new mode only after the simulator update call has handed it back.
            updateObjectMsg.UpdateDeviceList3DSimulatorWpf(_deviceList3DSimulatObjec, v =>
            {
                WeakReferenceMessenger.Default.Send(_deviceList3DSimulatObjec.ViewSettingObject, MessageToken.EditModeSelectedUpdateSim);
            });
        }
        #endregion

        #region Messager

        /// <summary>
        /// Each handler is registered under a string token, so the same message type such as string
        /// or object can serve many unrelated commands. The toolkit messenger rejects a second
        /// registration of the same recipient, message type and token, so reactivation depends on
        /// OnDeactivated removing each one with that same type and token.
        /// </summary>
        protected override void OnActivated()
        {
            base.OnActivated();
            WeakReferenceMessenger.Default.Register<DeviceTreeUpdateMessage, string>(this, MessageToken.DeviceTreeUpadate, (o, m) =>
                {//Tree
                    RefreshDeviceTree(m);
                });
            WeakReferenceMessenger.Default.Register<SceneObject, string>(this, MessageToken.ShowSceneContents, (o, m) =>
                {//左侧Scene
                    LoadSceneRightPanel(m);
                });

            WeakReferenceMessenger.Default.Register<List<string>, string>(this, MessageToken.DeviceSelected, (o, m) =>
                {//Tree,Rectangle,AddNewSence
                    OnSelectObject(m);
                });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.UpdateEditModeSelectedSim, (o, m) =>
                {//RadioButton
                    UpdateEditMode(m);
                });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FMPUpdateFmpOutPutSim, (o, m) =>
            {//FMPUpdate
                FMPUpdateFmpOutPut(m);
            });


            WeakReferenceMessenger.Default.Register<List<object>, string>(this, MessageToken.PairingRelationshipSim, (o, m) =>
            {//Tree
                PairingRelationship(m);
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuItemCopy, (o, m) =>
            {
                CopyControl(m);
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuItemPaste, (o, m) =>
            {
                PasteControl(m);
            });
            WeakReferenceMessenger.Default.Register<List<object>, string>(this, MessageToken.MenuItemDelete, (o, m) =>
            {
                DeleteControl(m);
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuItemRename, (o, m) =>
            {
                ItemRename(m);
            });
            

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuShowHide, (o, m) =>
            {
                ShowControl(m);
            });


            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuItemLock, (o, m) =>
            {
                LockControl(m);
            });
            WeakReferenceMessenger.Default.Register<List<object>, string>(this, MessageToken.MenuItemCollection, (o, m) =>
            {
                CreateCollectionControl(m);
            });
            WeakReferenceMessenger.Default.Register<List<object>, string>(this, MessageToken.MenuItemUnCollection, (o, m) =>
            {
                UnCollectionControl(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MenuItemFrameAll, (o, m) =>
            {
                FrameALL(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.MenuItemFocusonSelection, (o, m) =>
            {
                FocusOnSelection(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.EditModeChange, (o, m) =>
           {
               EditModeChange(m);
           });

            WeakReferenceMessenger.Default.Register<SceneObject, string>(this, MessageToken.StructureUpdateInfo, (o, m) =>
            {
                loadSence(m);
            });


            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.SceneItemDoubleClickEvent, (o, m) =>
            {
                SceneItemDoubleClickEvent_CallBack(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.RestoreSim, (o, m) =>
            {
                Restore3D(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ReInitValues, (o, m) =>
            {
                ReInit(m);
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuItemGetCollectionState, (o, m) =>
            {
                GetCollectionState(m);
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuItemGetDimensionCollectionState, (o, m) =>
            {
                GetDimensionCollectionState(m);
            });

            WeakReferenceMessenger.Default.Register<TestPatternUpdateMessage>(this,
               (recipient, message) =>
               {
                   // Test pattern updates are shared with other views, so this page only handles
                   // those flagged for the 3D simulator.
                   if (message.Is3DSim == true)
                   {
                       OnTestPatternUpdate(message);
                   }
               });


            // Registered without a token, so it receives every SelectPlaylistMessage sent on the
            // default channel.
            WeakReferenceMessenger.Default.Register<SelectPlaylistMessage>(this,
               (recipient, message) =>
               {
                   OnContentsUpdate(message);
               });



            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ActivatSceneItem, (o, m) =>
            {
                ActivatSceneItem(m);
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.ChangeCanEditFlag, (o, m) =>
            {
                ChangeCanEditFlag(m);
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SetIsSelectState_CallBack, (o, m) =>
            {
                SetIsSelectState_CallBack(m);
            });

          

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.PerspectiveEditEnabled, (o, m) =>
            {
                // Convert.ToBoolean accepts only "True" or "False" in any letter case, turns null
                // into false, and throws FormatException for any other text.
                bool value = Convert.ToBoolean(m);

                CanPerspectiveEditEnabled = value;
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.CreateDimensionObject, (o, m) =>
            {
                CreateDimension(m);
            });

            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuItemPairing, (o, m) =>
            {
                PairingControl(m);
            });
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.MenuItemUnPairing, (o, m) =>
            {
                UnPairingControl(m);
            });

            // Run after all handlers are registered, so messages sent during the content refresh
            // or the language update can already reach this page.
            RefreshContents();
            NeedUpdateLangText();
        }

        /// <summary>
        /// Each removal matches by recipient, message type and token, so a type that differs from
        /// the one used in OnActivated leaves that registration in place.
        /// </summary>
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
            WeakReferenceMessenger.Default.Unregister<DeviceTreeUpdateMessage, string>(this, MessageToken.DeviceTreeUpadate);
            WeakReferenceMessenger.Default.Unregister<SceneObject, string>(this, MessageToken.ShowSceneContents);
            WeakReferenceMessenger.Default.Unregister<List<string>, string>(this, MessageToken.DeviceSelected);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuItemCopy);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuItemPaste);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuItemDelete);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuItemRename);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuShowHide);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuItemLock);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MenuItemFrameAll);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.MenuItemFocusonSelection);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.EditModeChange);

            WeakReferenceMessenger.Default.Unregister<SceneObject, string>(this, MessageToken.StructureUpdateInfo);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.SceneItemDoubleClickEvent);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.RestoreSim);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ReInitValues);
            // The untokened overloads remove the default-channel registrations for test patterns
            // and playlists, matching how they were registered in OnActivated.
            WeakReferenceMessenger.Default.Unregister<TestPatternUpdateMessage>(this);
            WeakReferenceMessenger.Default.Unregister<SelectPlaylistMessage>(this);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ActivatSceneItem);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.ChangeCanEditFlag);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SetIsSelectState_CallBack);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.PairingRelationshipSim);

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.PerspectiveEditEnabled);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.CreateDimensionObject);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuItemPairing);
            WeakReferenceMessenger.Default.Unregister<List<object>, string>(this, MessageToken.MenuItemCollection);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuItemUnPairing);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuItemGetCollectionState);
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.MenuItemGetDimensionCollectionState);
        }
        #endregion
    }

}
