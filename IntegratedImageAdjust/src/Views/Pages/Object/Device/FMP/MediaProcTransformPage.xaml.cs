/*
 * Code-behind for a media processing transform page that records undo history for position,
 * rotation and scale edits. Each edit is bracketed. When it starts, the view model snapshots the
 * transform for the given operation and UndoUtils is locked. When it ends, UndoUtils is unlocked
 * and the view model adds the history entry. Edits come from pressing and releasing the three
 * rotation sliders, and from drag handles reported through the BasePage overrides for the object
 * whose id matches the view model. The view model also receives callbacks that register or
 * unregister the page's UI undo actions.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Device.FMP;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Object.Device.FMP;

/// <summary>
/// MediaProcTransformPage.xaml の相互作用ロジック
/// </summary>
public partial class MediaProcTransformPage : BasePage, IDisposable
{
    private MediaProcTransformPageViewModel _vm;


    public MediaProcTransformPage()
    {
        this._vm = new();
        this.DataContext = _vm;
        InitializeComponent();

        Loaded += MediaProcTransformPage_Loaded;
        this.Unloaded += this.MediaProcTransformPage_Unloaded;
        // Hands these methods to the view model as delegates, so it can switch the page's UI undo
        // actions on and off itself.
        _vm.UIUndoAction = UIRegisterUndoAction;
        _vm.UnUIUndoAction = UnUIregisterUndoAction;

        SliderRotationX.PreviewMouseDown += SliderRotation_MouseDown;
        SliderRotationX.PreviewMouseUp += SliderRotation_MouseUp;

        SliderRotationY.PreviewMouseDown += SliderRotation_MouseDown;
        SliderRotationY.PreviewMouseUp += SliderRotation_MouseUp;

        SliderRotationZ.PreviewMouseDown += SliderRotation_MouseDown;
        SliderRotationZ.PreviewMouseUp += SliderRotation_MouseUp;
    }

    private void MediaProcTransformPage_Loaded(object sender, RoutedEventArgs e)
    {
    }

    private void SliderRotation_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // The lock is released before the entry is added, the reverse of the order used on mouse
        // down.
        UndoUtils.UnLock();
        _vm.AddTransformUndoHistory();
    }

    private void SliderRotation_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        (sender as Slider).Focus();
        _vm.CreateTransformUndoHistory(TransformOperate.Rotation);
        UndoUtils.Lock();
    }

    public new void UIRegisterUndoAction()
    {
        SimUIRegisterUndoAction();
    }

    public new void UnUIregisterUndoAction()
    {
        SimUnUIregisterUndoAction();
    }

    private void MediaProcTransformPage_Unloaded(object sender, RoutedEventArgs e)
    {
    }

    public void Dispose()
    {
        _vm.IsActive = false;

        this.DataContext = null;
    }

    public override void OnHandleBeginDrag(object objid, CommonEnum.EntityHandleTool toolType)
    {
        // Handles drags only for this page's object: an id that is not a string or belongs to
        // another object is ignored, as are tool types other than move, rotate and scale.
        if ((objid as string) is string id && id == this._vm.ObjectId)
        {
            if (toolType == CommonEnum.EntityHandleTool.GeneralMove)
            {
                this._vm.CreateTransformUndoHistory(TransformOperate.Position);
                UndoUtils.Lock();
            }
            else if (toolType == CommonEnum.EntityHandleTool.GeneraRotate)
            {
                this._vm.CreateTransformUndoHistory(TransformOperate.Rotation);
                UndoUtils.Lock();
            }
            else if (toolType == CommonEnum.EntityHandleTool.GeneraScale)
            {
                this._vm.CreateTransformUndoHistory(TransformOperate.Scale);
                UndoUtils.Lock();
            }
        }
    }

    public override void OnHandleEndDrag(object objid, CommonEnum.EntityHandleTool toolType)
    {
        // Applies the same id and tool checks as OnHandleBeginDrag and, for each matching tool,
        // unlocks before adding the history entry.
        if ((objid as string) is string id && id == this._vm.ObjectId)
        {
            if (toolType == CommonEnum.EntityHandleTool.GeneralMove)
            {
                UndoUtils.UnLock();
                this._vm.AddTransformUndoHistory();
            }
            else if (toolType == CommonEnum.EntityHandleTool.GeneraRotate)
            {
                UndoUtils.UnLock();
                this._vm.AddTransformUndoHistory();
            }
            else if (toolType == CommonEnum.EntityHandleTool.GeneraScale)
            {
                UndoUtils.UnLock();
                this._vm.AddTransformUndoHistory();
            }
        }
    }
}
