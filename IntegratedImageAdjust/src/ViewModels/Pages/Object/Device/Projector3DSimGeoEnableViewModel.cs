/*
 * Keeps a projector's geometry-enable switch and its chosen save slot in step across the page
 * bindings, the projector's stored adjust info, a grid panel and messenger listeners.
 * UpdateShowData links one warp entry per history slot into _data, creating missing histories and
 * entries, then derives SaveInIndex and IsGeoEnable. Later changes run through OnPropertyChanged:
 * picking a slot sets the enable flag, which rewrites every slot's flag, updates the panel and
 * broadcasts, and a picked slot also pushes its saved time, selection and warp data before the
 * flag is stored and an update message sent. The _data entries are first created in
 * UpdateShowData.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.CommunicationMsg;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Pages.Object.Device;
using System;
using System.Windows;

namespace LorviZa.ViewModels.Pages.Object.Device
{
    public partial class Projector3DSimGeoEnableViewModel : BasePageViewModel
    {
        /// <summary>
        /// Changing this rewrites the IsGeoEnable value of all three warp entries to 1 or 0.
        /// </summary>
        [ObservableProperty]
        bool _isGeoEnable;

        /// <summary>
        /// Zero means no slot is chosen; 1 to 3 map to history index 0 to 2, so the value minus one
        /// is used as the index.
        /// </summary>
        [ObservableProperty]
        int _saveInIndex;

        [ObservableProperty]
        Visibility _saveInVisibility;

        [ObservableProperty]
        string _strObjId = "";

        [ObservableProperty]
        string _savedTime = "";

        /// <summary>
        /// One warp entry per WarpHistoryList slot, shared by reference with the stored history
        /// once UpdateShowData has run.
        /// </summary>
        Model.WarpAdjustData[] _data = new Model.WarpAdjustData[3];

        UndoGeSaveIn undoHistory = new UndoGeSaveIn();

        public Projector3DSimGeoEnableViewModel()
        {
            IsActive = true;
        }

        public override void UpdateShowData(String strObjId)
        {
            // Fresh entries act as fallbacks for slots whose history holds no warp entry.
            _data[0] = new Model.WarpAdjustData();
            _data[1] = new Model.WarpAdjustData();
            _data[2] = new Model.WarpAdjustData();

            StrObjId = strObjId;

            ProjectorObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(strObjId) as ProjectorObject;
            if(obj != null)
            {
                for(int i = 0; i < 3; i++)
                {
                    // An empty slot gets a new history so the lookups and SavedTime reads below
                    // have an object to use.
                    if (obj.AdjustInfo.WarpHistoryList[i] == null)
                        obj.AdjustInfo.WarpHistoryList[i] = new AdjustHistory();

                    bool bFind = false;
                    // The first WarpData entry wins; if there is none, the fallback is tagged and
                    // appended, so later flag edits land in the stored history.
                    foreach (Model.AdjustData data in obj.AdjustInfo.WarpHistoryList[i].AdjustDataList)
                    {
                        if (data.AdjustDataType == AdjustDataTypes.WarpData)
                        {
                            _data[i] = (Model.WarpAdjustData)data;
                            bFind = true;
                            break;
                        }
                    }
                    if (!bFind)
                    {
                        _data[i].AdjustDataType = AdjustDataTypes.WarpData;
                        obj.AdjustInfo.WarpHistoryList[i].AdjustDataList.Add(_data[i]);
                    }
                }

                // GeoSaveInIndex indexes _data directly. For example, 1 with that entry's flag at
                // 1 gives SaveInIndex 2, while a flag of 0 or -1 gives 0.
                Model.WarpAdjustData nameData = _data[obj.AdjustInfo.GeoSaveInIndex];
                if (nameData != null && nameData.IsGeoEnable == 1)
                {
                    // If the value changes, the setter runs the SaveInIndex case, which also sets
                    // IsGeoEnable and sends the update message.
                    SaveInIndex = obj.AdjustInfo.GeoSaveInIndex + 1;
                }
                else
                {
                    SaveInIndex = 0;
                }
                SavedTime = obj.AdjustInfo.WarpHistoryList[obj.AdjustInfo.GeoSaveInIndex].SavedTime;
            }

            // A flag of -1 in slot 0 is read as never set: the switch goes off and every slot is
            // reset to 0.
            if (_data[0].IsGeoEnable == -1)
            {
                IsGeoEnable = false;

                _data[0].IsGeoEnable = 0;
                _data[1].IsGeoEnable = 0;
                _data[2].IsGeoEnable = 0;
            }
            else
            {
                // Otherwise the switch follows the chosen slot's flag, and no chosen slot means
                // off.
                if(SaveInIndex > 0)
                {
                    if(_data[SaveInIndex - 1].IsGeoEnable == 0)
                    {
                        IsGeoEnable = false;
                    }else
                    {
                        IsGeoEnable = true;
                    }
                }else
                {
                    IsGeoEnable = false;
                }
            }
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // The panel is looked up on each change and may be null, so every call to it is
            // guarded.
            Projector3DSimGeoAdjustGridPanel panel = App.GetService<Projector3DSimGeoAdjustGridPanel>();

            switch (e.PropertyName)
            {
                case "IsGeoEnable":
                    {
                        var msg = new TransferValueMessage<bool>(IsGeoEnable);
                        WeakReferenceMessenger.Default.Send<TransferValueMessage<bool>, string>(msg, MessageToken.RefreshFmpGeoEnable);

                        if (panel != null)
                        {
                            panel.SetFmpGeoEnable(IsGeoEnable);
                        }

                        if (IsGeoEnable)
                        {
                            _data[0].IsGeoEnable = 1;
                            _data[1].IsGeoEnable = 1;
                            _data[2].IsGeoEnable = 1;
                        }
                        else
                        {
                            _data[0].IsGeoEnable = 0;
                            _data[1].IsGeoEnable = 0;
                            _data[2].IsGeoEnable = 0;
                        }
                    }
                    break;
                case "SaveInIndex":
                    {
                        // Setting IsGeoEnable here runs the IsGeoEnable case first, before the
                        // code below, if the value changes.
                        if (SaveInIndex > 0)
                        {
                            IsGeoEnable = true;
                        }
                        else
                        {
                            IsGeoEnable = false;
                        }

                        ProjectorObject obj = IIAController.Controller.MasterDataManager.Default.GetObject(StrObjId) as ProjectorObject;

                        if (IsGeoEnable)
                        {
                            if (obj != null)
                            {
                                // For example, SaveInIndex 3 reads the saved time of history index
                                // 2.
                                SavedTime = obj.AdjustInfo.WarpHistoryList[SaveInIndex - 1].SavedTime;
                            }


                            if (panel != null)
                            {
                                panel.SetProjectorGeoSaveIn(SaveInIndex - 1);
                            }

                            // Receivers get the zero-based slot index.
                            var msg = new TransferValueMessage<int>(SaveInIndex - 1);
                            WeakReferenceMessenger.Default.Send<TransferValueMessage<int>, string>(msg, MessageToken.RefreshProjectorGeoSaveIn);

                            if (panel != null)
                            {
                                // Warp data is sent only after the panel has been told which slot
                                // is active.
                                panel.SendGeoWarpData();
                            }
                        }

                        // 情報を保存
                        if (obj != null)
                        {
                            // Stored even when the switch is off, so the projector records that no
                            // slot is in use.
                            obj.AdjustInfo.GeoSaveInIndexEnable = IsGeoEnable;
                            CommunicationMsgManager.Default.GetMessage<UpdateProjectorMsg>().WpfCallUnityCommonSend(UpdateProjectorMsgType.UpdateProjectorMsgType_GeoSaveIndex, StrObjId, obj, null);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

    }
}
