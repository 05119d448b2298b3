/*
 * Shows a projector's display name and simulation lock state and refreshes them when messages
 * arrive through WeakReferenceMessenger. Both values are re-read from MasterDataManager by
 * ObjectId, once in the constructor and again on each update message. Handlers are registered in
 * OnActivated and removed either in OnDeactivated or when an UnregisterSim message arrives.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Model;
using LorviZa.ViewModels.Common;
using LorviZa.ViewModels.Messager;
using System;
using IIAController.Controller;

namespace LorviZa.ViewModels.Pages.Object.Device;

public partial class Projector3DSimSettingPageViewModel : BasePageViewModel
{
    /// <summary>
    /// Holds the inverse of the projector's Lock flag, so true means the device is unlocked.
    /// </summary>
    [ObservableProperty]
    private bool _simLock = true;

    [ObservableProperty]
    private string _devicesName = string.Empty;


    public Projector3DSimSettingPageViewModel()
    {
        UpadataDivicesLock();
        UpadataDivicesName();
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // The message payload is ignored, and the handler re-reads the current value from master
        // data.
        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceLockSim, (o, m) =>
        {
            UpadataDivicesLock();
        });

        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UpdateDeviceName, (o, m) =>
        {
            UpadataDivicesName();
        });
        // This lets a sender remove this page's three handlers without deactivating the page.
        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.UnregisterSim, (o, m) =>
        {
            UnregisterSim();
        });
    }

    /// <summary>
    /// Every registration, UnregisterSim and the base page's included, is removed, so the next
    /// OnActivated can register them again.
    /// </summary>
    protected override void OnDeactivated()
    {
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
        base.OnDeactivated();
    }

    /// <summary>
    /// Removes the same three registrations as OnDeactivated but leaves the base class
    /// registrations in place.
    /// </summary>
    protected void UnregisterSim()
    {
        // メッセージ登録またはメッセージ削除を実行
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceName);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UpdateDeviceLockSim);
        WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.UnregisterSim);
    }
    /// <summary>
    /// ロック設定を読み込む
    /// </summary>
    private void UpadataDivicesLock()
    {
        // A null result passes the cast and leads to the return below, while an object of another
        // type throws InvalidCastException here.
        var projector = (ProjectorObject)MasterDataManager.Default.GetObject(ObjectId);

        if (projector == null)
            return;

        SimLock = !projector.Lock;
    }
    /// <summary>
    /// デバイス名を取得
    /// </summary>
    private void UpadataDivicesName()
    {
        // When no object is found, the name keeps its current value, which is the empty string at
        // startup.
        var projector = (ProjectorObject)MasterDataManager.Default.GetObject(ObjectId);

        if (projector != null)
        {
            DevicesName = projector.ObjName;
        }
    }
}
