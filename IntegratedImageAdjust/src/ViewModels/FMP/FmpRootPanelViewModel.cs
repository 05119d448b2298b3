/*
 * Keeps the root panel's device name in step with the FMP output named by ObjectId, and clears
 * markers, grid, cursor and geometric guides on FMP outputs. Each clear method scans the master
 * FmpOutputList, finds the controller and output index for an output id, and sends commands only
 * when that index is non-negative. The "Current" variants act on the matching output and finish
 * before they return. The "Other" variants start one Task.Run per output, act on every output
 * except the given one, and return without waiting. Name refreshes arrive through the
 * UpdateDeviceName message, and the UnregisterSim message removes both registrations.
 */
using LorviZa.Controller;
using LorviZa.Model;
using LorviZa.Service;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Utilities;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;

namespace LorviZa.ViewModels.FMP
{
    public partial class FmpRootPanelViewModel : BasePageViewModel
    {
        [ObservableProperty]
        private string _devicesName = string.Empty;

        public FmpRootPanelViewModel()
        {
            // The name is filled here only if IsCurrentObject accepts ObjectId at construction,
            // and later changes arrive through the UpdateDeviceName message.
            UpadataDivicesName();
        }

        protected override void OnActivated()
        {
            base.OnActivated();
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
            {
                UpadataDivicesName();
            });
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
            {
                UnregisterSim();
            });
        }

        protected void UnregisterSim()
        {
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        }

        private void UpadataDivicesName()
        {
            // Name-change messages are broadcast, so only the current object's panel updates its
            // name.
            if (!Utilities.Utilities.IsCurrentObject(ObjectId))
            {
                return;
            }
            FmpOutput model = (FmpOutput)IIAController.Controller.MasterDataManager.Default.GetObject(ObjectId);
            if (model != null)
            {
                // A stored object that is not an FmpOutput makes the cast throw instead of
                // returning null.
                DevicesName = model.ObjName;
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }

        //各アウトプットを実行する際に前回のマーカーをクリアする
        public void ClearCurrentMarker(string objID)
        {
            // Every list entry is checked, so duplicate ids would each get the marker command.
            foreach (FmpOutput model in IIAController.Controller.MasterDataManager.Default.FmpOutputList)
            {
                if (objID.Equals(model.ObjId))
                {
                    int index = 0;
                    FmpController controller = new FmpController();
                    controller = GetFmpControllerByOutput(model.ObjId);
                    index = GetFmpOutputIndex(model.ObjId);
                    // A negative index is skipped, and false switches the marker off at that
                    // index.
                    if (index >= 0) { controller.SetMarker(index, false); }
                }
            }
        }
        //現在マーカー中でほかのアウトプットがある場合、切り替えてから実行する時にそのアウトプットのマーカーを削除する
        public void ClearOtherMarker(string objID)
        {
            foreach (FmpOutput model in IIAController.Controller.MasterDataManager.Default.FmpOutputList)
            {
                // A task is started even for the output being kept, and the id check runs inside
                // it. The tasks are not awaited, so their commands may finish after this method
                // returns and in any order.
                Task.Run(() =>
                {
                    if (!objID.Equals(model.ObjId))
                    {
                        int index = 0;
                        FmpController controller = new FmpController();
                        controller = GetFmpControllerByOutput(model.ObjId);
                        index = GetFmpOutputIndex(model.ObjId);
                        if (index >= 0) { controller.SetMarker(index, false); }
                    }
                });
            }
        }
        public void ClearGeoGuideAndCursor(string objID)
        {
            foreach (FmpOutput model in IIAController.Controller.MasterDataManager.Default.FmpOutputList)
            {
                if (objID.Equals(model.ObjId))
                {
                    int index = 0;
                    FmpController controller = new FmpController();
                    controller = GetFmpControllerByOutput(model.ObjId);
                    index = GetFmpOutputIndex(model.ObjId);
                    if (index >= 0)
                    {
                        // The grid and cursor commands share one value set whose valueIdx is 0.
                        var value = new IIAPjCmdValueSet();
                        value.valueIdx = 0;
                        controller.SetDispGridAll(index, value, 1, 1, 0);
                        controller.SetDispCursorAll(index, value, 0, 0, 0);
                        controller.SetGeoGridPoint(index, 0, 0, null);
                    }
                }
            }
        }
        public void ClearOtherGeoGuideAndCursor(string objID)
        {
            foreach (FmpOutput model in IIAController.Controller.MasterDataManager.Default.FmpOutputList)
            {
                // The tasks are not awaited, so the other outputs may still be clearing when the
                // caller goes on to drive the kept output.
                Task.Run(() =>
                {
                    if (!objID.Equals(model.ObjId))
                    {
                        int index = 0;
                        FmpController controller = new FmpController();
                        controller = GetFmpControllerByOutput(model.ObjId);
                        index = GetFmpOutputIndex(model.ObjId);
                        if (index >= 0)
                        {
                            // The arguments match ClearGeoGuideAndCursor exactly, so any change to
                            // the clearing values must be made in both methods.
                            var value = new IIAPjCmdValueSet();
                            value.valueIdx = 0;
                            controller.SetDispGridAll(index, value, 1, 1, 0);
                            controller.SetDispCursorAll(index, value, 0, 0, 0);
                            controller.SetGeoGridPoint(index, 0, 0, null);
                        }
                    }
                });
            }
        }
    }
}
