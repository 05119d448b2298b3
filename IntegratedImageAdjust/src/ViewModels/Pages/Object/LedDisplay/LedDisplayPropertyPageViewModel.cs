/*
 * View model for the LED display property page, keeping the master-data object's model selection
 * and power/control box flags in step with the view. Loaded copies the object into the bindable
 * properties under IsInit, so those writes are not sent back. After that, a view change to
 * IsPowerBox or IsControlBox goes through OnPropertyChanged to NotifyUnityToProperties, which
 * writes the values onto the object and sends UpdateObjectMsg. A model change goes instead through
 * UpdateLedDisplayDevice, which copies the catalog specs onto the object, deletes and recreates
 * it, sets up its controller and reselects it.
 */
using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using IIAController.Controller;
using LorviZa.CommunicationMsg;
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Mvvm.Input;
using LorviZa.Utilities;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.ViewModels.Pages.Object.LedDisplay
{
    /// <summary>
    /// プロパティビューモデル
    /// </summary>
    public partial class LedDisplayPropertyPageViewModel : BasePageViewModel
    {
        [ObservableProperty]
        private string _ledDisplayName = "";
        /// <summary>
        /// Fetched once in the constructor; the null-conditional call in NotifyUnityToProperties
        /// skips sending when no message was obtained.
        /// </summary>
        UpdateObjectMsg updateObjectMsg;

        /// <summary>
        /// Each method that uses this looks the object up again by id first, so it only holds the
        /// most recent lookup result.
        /// </summary>
        LedDisplayObject ledDisplayObject;
        [ObservableProperty]
        private bool _isPowerBox = true;
        [ObservableProperty]
        private bool _isControlBox = true;

        // This value is for unity and does not synchronize with its view.
        bool isUnitySend = false;

        /// <summary>
        /// Catalog of selectable models; SelectLedDisplayIndex indexes into it, and each path
        /// checks the index range before reading.
        /// </summary>
        [ObservableProperty]
        public ObservableCollection<LedDisplayModel.LedDisplayDevice> _listDevice;

        [ObservableProperty]
        public LedDisplayModel.LedDisplayDevice _selectDevice;

        /// <summary>
        /// May be -1 when Loaded finds no catalog entry named like the object's ModelName; the
        /// range checks then turn pushes and rebuilds into no-ops.
        /// </summary>
        [ObservableProperty]
        public int _selectLedDisplayIndex;


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LedDisplayPropertyPageViewModel()
        {
            ledDisplayObject = ((LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId));
            updateObjectMsg = CommunicationMsgManager.Default.GetMessage<UpdateObjectMsg>();
            // Assigns the backing field directly, so no property-change notification is raised
            // during construction.
            _listDevice = LedDisplayModel.GetLedDisplayModelList();
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // IsInit is raised while Loaded, UpdateShowData and InitModelData fill properties, so
            // those programmatic writes are not pushed.
            if (!IsInit)
            {
                // Reflection over BasePageViewModel's public properties: a change to any of them
                // returns here, so only this class's own properties can reach the push.
                if (typeof(BasePageViewModel).GetProperties().ToList<System.Reflection.PropertyInfo>().Find(p => p.Name == e.PropertyName) != null)
                {
                    return;
                }
                // Selection changes are left to SelectLedDisplayChange and InitModelNameData,
                // which rebuild the object instead of just updating it.
                if (e.PropertyName == "SelectDevice" || e.PropertyName == "SelectLedDisplayIndex")
                {
                    return;
                }
                NotifyUnityToProperties(ObjectId);
            }
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            //画面閉じる
            WeakReferenceMessenger.Default.Register<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose,
           (o, m) =>
           {
               // Replies true for its own ObjectId; requests for other objects get no reply from
               // this page.
               CheckCanbeClose(m);
           });

        }

        protected override void OnDeactivated()
        {
            base.OnDeactivated();

            //Clear handler
            WeakReferenceMessenger.Default.Unregister<CloseSubPageRequestMessager<bool>, string>(this, MessageToken.SettingExpandPageClose);
        }

        protected void CheckCanbeClose(CloseSubPageRequestMessager<bool> message)
        {
            if (message.ObjectId != ObjectId)
            {
                return;
            }
            message.Reply(true);
        }

        /// <summary>
        /// 表示データを更新する
        /// </summary>
        public override void UpdateShowData(string message)
        {
            // Guards the base update so property writes it makes do not trigger
            // NotifyUnityToProperties.
            IsInit = true;
            base.UpdateShowData(message);
            LedDisplayObject pFieldObject = ((LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(message))!;
            IsInit = false;
        }


        // 全ソフトにリンクフラグ
        private void NotifyUnityToProperties(string objID)
        {
            if (isUnitySend == true)
            {
                return;
            }
            // Writes go to the object currently returned for objID, not the cached one.
            ledDisplayObject = ((LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(objID));
            if (ledDisplayObject == null)
            {
                return;
            }

            if (SelectDevice == null)
            {
                return;
            }

            if (SelectLedDisplayIndex < 0 || SelectLedDisplayIndex >= ListDevice.Count)
            {
                return;
            }

            // Reassigning SelectDevice raises a change that OnPropertyChanged filters out, so this
            // does not recurse.
            SelectDevice = ListDevice[SelectLedDisplayIndex];
            ledDisplayObject.ModelName = SelectDevice.Name;
            ledDisplayObject.IsControlBox = IsControlBox;
            ledDisplayObject.IsPowerBox = IsPowerBox;
            // The result callback is ignored; the call is fire-and-forget.
            updateObjectMsg?.UpdateLedDisplayWpf(ledDisplayObject, (v) => { });
        }

        /// <summary>
        /// Deviceの情報を編集する(同類の場合、更新を反映する。異なる場合、接続部と解除部のDBを維持し、機器を再生成する。)
        /// </summary>
        public void UpdateLedDisplayDevice()
        {
            // Rebuilds the object for the selected catalog model: specs are copied, then the
            // object is deleted and created again.
            ledDisplayObject = ((LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId));
            if (ledDisplayObject == null)
            {
                return;
            }

            if (SelectDevice == null)
            {
                return;
            }

            if (SelectLedDisplayIndex < 0 || SelectLedDisplayIndex >= ListDevice.Count)
            {
                return;
            }

            // tmpLed is the same reference, so the spec writes below land on ledDisplayObject,
            // which is what CreateObjectWpf receives.
            LedDisplayObject tmpLed = ledDisplayObject;
            SelectDevice = ListDevice[SelectLedDisplayIndex];
            tmpLed.ModelName = SelectDevice.Name;
            tmpLed.LedDisplayModelData.ModelName = SelectDevice.Name;
            tmpLed.LedDisplayModelData.Size = SelectDevice.Size;
            tmpLed.LedDisplayModelData.Weight = SelectDevice.Weight;
            tmpLed.LedDisplayModelData.DisplayPanelSize = SelectDevice.DisplayPanelSize;
            tmpLed.LedDisplayModelData.ControlBoxSize = SelectDevice.ControlBoxSize;
            tmpLed.LedDisplayModelData.DisplayPanelWeight = SelectDevice.DisplayPanelWeight;
            tmpLed.LedDisplayModelData.ControlBoxWeight = SelectDevice.ControlBoxWeight;
            tmpLed.LedDisplayModelData.PowerBoxSize = SelectDevice.PowerBoxSize;
            tmpLed.LedDisplayModelData.PowerBoxWeight = SelectDevice.PowerBoxWeight;
            tmpLed.LedDisplayModelData.ScreenSize = SelectDevice.ScreenSize;
            tmpLed.LedDisplayModelData.Resolution = SelectDevice.Resolution;
            tmpLed.LedDisplayModelData.Fov = SelectDevice.Fov;

            // Creation runs only inside the delete callback and only when it reports true; a false
            // result ends the rebuild here.
            CommunicationMsgManager.Default.GetMessage<DeleteObjectMsg>().DeleteObjectWpf(ledDisplayObject.ObjId, (result) =>
            {
                if (result)
                {
                    CommunicationMsgManager.Default.GetMessage<CreateObjectMsg>().CreateObjectWpf(ledDisplayObject, (res) =>
                    {
                        // Only a non-zero IntPtr counts as success; it is stored as TextureSender
                        // and handed to SetupVirtualDevice.
                        if (res is IntPtr && (IntPtr)res != System.IntPtr.Zero)
                        {
                            ledDisplayObject.TextureSender = (IntPtr)res;
                            IIAController.Controller.LedDisplayController ledDisplayController = ProjectManager.GetInstance().GetController((ProjectManager.ControllerType.LedDisplayController), ledDisplayObject.ObjId) as IIAController.Controller.LedDisplayController;
                            try
                            {
                                if (ledDisplayController == null)
                                {
                                    // Thrown and caught in the same try, so a missing controller
                                    // is only logged and the selection steps below still run.
                                    throw new InvalidOperationException("ObjectManager.cs CreateObjectWpf LedDisplayController is null");
                                }

                                ledDisplayController.SetupVirtualDevice(ledDisplayObject.ModelName, ledDisplayObject.TextureSender);

                                // Name display takes priority; otherwise the first test pattern is
                                // applied when the list has entries.
                                if (ledDisplayController.isShowVirtualDeviceName)
                                {
                                    ledDisplayController.ShowName(DeviceName.Enable);
                                }
                                else if (ledDisplayController.testPatternList != null && ledDisplayController.testPatternList.Count > 0)
                                {
                                    ledDisplayController.SetTestPattern(ledDisplayController.testPatternList[0]);
                                }
                            }
                            catch (InvalidOperationException ex)
                            {
                                LogUtils.Error(ex);
                            }

                            // Announces the recreated object as selected in the view, then sends
                            // the selection to the other side with an empty callback.
                            WeakReferenceMessenger.Default.Send<List<string>, string>(new List<string>() { ledDisplayObject.ObjId }, MessageToken.DeviceSelected);
                            CommunicationMsgManager.Default.GetMessage<SelectionObjectMsg>().SelectionObjectWpf(ledDisplayObject.ObjId, (res1) =>
                            {
                            });
                        }
                    });
                }
            });
        }


        [RelayCommand]
        public void InitModelData()
        {
            // Both resets happen under IsInit so they do not push twice; a single explicit push
            // follows.
            IsInit = true;
            IsControlBox = true;
            IsPowerBox = true;
            IsInit = false;
            NotifyUnityToProperties(ObjectId);
        }

        [RelayCommand]
        public void InitModelNameData()
        {
            // Skipped when already at index 0, so repeating the command does not delete and
            // recreate again; setting the index itself is filtered, so the explicit call does the
            // rebuild.
            if (SelectLedDisplayIndex != 0)
            {
                SelectLedDisplayIndex = 0;
                UpdateLedDisplayDevice();
            }
        }

        [RelayCommand]
        public void Loaded(object obj)
        {
            ledDisplayObject = ((LedDisplayObject)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId));
            if (ledDisplayObject == null)
            {
                return;
            }

            IsInit = true;
            // Exact name match; FindIndex yields -1 if nothing matches, and an empty catalog
            // leaves the index unchanged.
            if (ListDevice.Count > 0)
                SelectLedDisplayIndex = ListDevice.ToList().FindIndex(o => o.Name.Equals(ledDisplayObject.ModelName));

            IsPowerBox = ledDisplayObject.IsPowerBox;
            IsControlBox = ledDisplayObject.IsControlBox;
            IsInit = false;
        }


        [RelayCommand]
        public void SelectLedDisplayChange(object obj)
        {
            // The view sets SelectDevice; the index is recomputed from its name (first match if
            // names repeat) and then the rebuild runs.
            if (SelectDevice != null)
            {
                if (ListDevice.Count > 0)
                    SelectLedDisplayIndex = ListDevice.ToList().FindIndex(o => o.Name.Equals(SelectDevice.Name));

                UpdateLedDisplayDevice();
            }
        }
    }
}
