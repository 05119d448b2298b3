/*
 * Edits expand-sphere transform settings through sliders, canvas handle drags and a link icon,
 * recording each edit as one undo step. A slider press, or a matching handle drag, creates a
 * StructureProp undo history and locks UndoUtils. The paired release unlocks UndoUtils and adds
 * that history, so the calls must stay paired and in this order. The link icon mirrors the view
 * model's IsSolidLinked flag, both at construction and whenever a FlatScaleSelectedUpdate message
 * arrives.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using LorviZa.Utilities;
using Wpf.Ui.Appearance;
using LorviZa.Models;
using LorviZa.Common.CommonEnum;
using System;

namespace LorviZa.Views.Pages.Object.Structure;

/// <summary>
/// TransformExpandSpherePage が担当画面
/// </summary>
public partial class TransformExpandSpherePage : BasePage, IDisposable
{
    TransformExpandSpherePageViewModel _vm;
    SolidColorBrush originalBrushSolidLinked;
    Brush originalBrushSolidReset;

    /// <summary>画面初期化</summary>
    public TransformExpandSpherePage()
    {
        _vm = new TransformExpandSpherePageViewModel();
        DataContext = _vm;

        InitializeComponent();

        Unloaded += TransformExpandSpherePage_Unloaded;

        // The view model calls these actions to register or unregister this page's UI undo
        // handling, and each forwards to the BasePage Sim method.
        _vm.UIUndoAction = new Action(UIRegisterUndoAction);
        _vm.UnUIUndoAction = new Action(UnUIregisterUndoAction);

        // IsInit is true only around the first icon update below.
        _vm.IsInit = true;

        // Must exist before ScaleChangeValue runs, because that method assigns this brush when the
        // icon is unlinked. The click handler also compares colours against it to detect the
        // unlinked state.
        originalBrushSolidLinked = new SolidColorBrush(Colors.White);

        ScaleChangeValue("IsSolidLinked");

        _vm.IsInit = false;

        // The message is the name of the changed setting. Only "IsSolidLinked" changes the icon;
        // any other name is ignored.
        WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FlatScaleSelectedUpdate, (o, m) =>
        {
            ScaleChangeValue(m);
        });

        SliderDivision.PreviewMouseDown += Slider_MouseDown;
        SliderDivision.PreviewMouseUp += Slider_MouseUp;
        SliderSolidX.PreviewMouseDown += Slider_MouseDown;
        SliderSolidX.PreviewMouseUp += Slider_MouseUp;
        SliderSolidY.PreviewMouseDown += Slider_MouseDown;
        SliderSolidY.PreviewMouseUp += Slider_MouseUp;
        SliderSolidZ.PreviewMouseDown += Slider_MouseDown;
        SliderSolidZ.PreviewMouseUp += Slider_MouseUp;
        SliderHorStartPos.PreviewMouseDown += Slider_MouseDown;
        SliderHorStartPos.PreviewMouseUp += Slider_MouseUp;
        SliderHorEndPos.PreviewMouseDown += Slider_MouseDown;
        SliderHorEndPos.PreviewMouseUp += Slider_MouseUp;
        SliderVerStartPos.PreviewMouseDown += Slider_MouseDown;
        SliderVerStartPos.PreviewMouseUp += Slider_MouseUp;
        SliderVerEndPos.PreviewMouseDown += Slider_MouseDown;
        SliderVerEndPos.PreviewMouseUp += Slider_MouseUp;
    }

    public void UIRegisterUndoAction()
    {
        SimUIRegisterUndoAction();
    }

    public void UnUIregisterUndoAction()
    {
        SimUnUIregisterUndoAction();
    }

    private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
    {
        UndoUtils.UnLock();
        _vm.AddTransformUndoHistory();
    }

    /// <summary>
    /// Paired with Slider_MouseUp: the history is created and UndoUtils locked when the press
    /// starts, then unlocked and added on release. One press therefore yields one
    /// AddTransformUndoHistory call.
    /// </summary>
    private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
    {
        ((Slider)sender).Focus();
        _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
        UndoUtils.Lock();
    }

    private void TransformExpandSpherePage_Unloaded(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Shows the cyan link icon when linked, or the disable icon with the white brush when not. The
    /// colour written here is what the click handler reads later.
    /// </summary>
    private void ScaleChangeValue(string scale)
    {                   
        if (scale.Equals("IsSolidLinked"))
        {
            if (_vm.IsSolidLinked)
            {
                disableIcon.Visibility = Visibility.Hidden;
                SymbolIconSolidLinked.Visibility = Visibility.Visible;
                SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
            }
            else
            {
                disableIcon.Visibility = Visibility.Visible;
                SymbolIconSolidLinked.Visibility = Visibility.Hidden;
                SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
            }
        }
    }
    
    /// <summary>
    /// BasePageのオーバーライド。
    /// ハンドルのドラッグ開始通知を受けた場合の処理です。
    /// </summary>
    public override void OnHandleBeginDrag(object objid, EntityHandleTool toolType)
    {
        // オブジェクトIDが一致する場合のみ
        if (objid is string tmp && tmp == _vm.ObjectId && toolType == EntityHandleTool.StructureSize)
        {
            // Only a StructureSize handle on this page's object starts a history. Drags of other
            // objects or tools leave UndoUtils untouched.
            _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
            UndoUtils.Lock();
        }
    }

    /// <summary>
    /// BasePageのオーバーライド。
    /// ハンドルのドラッグ終了通知を受けた場合の処理です。
    /// </summary>
    public override void OnHandleEndDrag(object objid, EntityHandleTool toolType)
    {
        // オブジェクトIDが一致する場合のみ
        if (objid is string tmp && tmp == _vm.ObjectId && toolType == EntityHandleTool.StructureSize)
        {
            // Uses the same object and tool check as OnHandleBeginDrag, so the unlock and history
            // calls stay paired with the begin handler's lock.
            UndoUtils.UnLock();
            _vm.AddTransformUndoHistory();
        }
    }

    public void Dispose()
    {
        _vm.IsActive = false;
        DataContext = null;
    }

    private void SolidLinkedSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Does nothing unless the foreground is a SolidColorBrush. The colour test below overrides
        // the toggle on the next line: a white foreground becomes cyan (80, 230, 255) with
        // IsSolidLinked true, and any other colour becomes white with IsSolidLinked false.
        if (SymbolIconSolidLinked.Foreground is SolidColorBrush triggerBrush)
        {
            Color scaleColor = triggerBrush.Color;
            _vm.IsSolidLinked = !_vm.IsSolidLinked;

            if (scaleColor == originalBrushSolidLinked.Color)
            {
                disableIcon.Visibility = Visibility.Hidden;
                SymbolIconSolidLinked.Visibility = Visibility.Visible;
                SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
                _vm.IsSolidLinked = true;
            }
            else
            {
                disableIcon.Visibility = Visibility.Visible;
                SymbolIconSolidLinked.Visibility = Visibility.Hidden;
                SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
                _vm.IsSolidLinked = false;
            }
        }
    }
}
