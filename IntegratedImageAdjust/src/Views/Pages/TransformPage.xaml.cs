/*
 * Code-behind for a transform page that wraps each interactive transform change in one undo
 * record. Pressing a rotation slider, or starting a drag on this page's object, creates a pending
 * undo entry for that kind of change and then locks UndoUtils. Releasing the slider, or ending the
 * drag, unlocks and adds the entry to history. The view model is given delegates that call the
 * base class's undo registration, and Dispose deactivates the view model and clears DataContext.
 */
using IIAController.Controller;
using GarvoLio.Data;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using System;
using System.Reflection.Metadata;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Wpf.Ui.Controls;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// TransformPage.xaml の相互作用ロジック
    /// </summary>
    public partial class TransformPage : BasePage, IDisposable
    {
        private TransformPageViewModel _vm;
        public TransformPage()
        {
            _vm = new TransformPageViewModel();
            this.DataContext = _vm;
            InitializeComponent();

            Loaded += TransformPage_Loaded;
            Unloaded += TransformPage_Unloaded;
            // The view model triggers undo registration through these delegates, which forward to
            // the base page methods.
            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;

            //消除slider和mouse.up事件的冲突
            SliderRotationX.PreviewMouseDown += SliderRotation_MouseDown;
            // Preview events tunnel down before the slider handles the button, so these handlers
            // run even when the slider marks the bubbling mouse event as handled.
            SliderRotationX.PreviewMouseUp += SliderRotation_MouseUp;
            SliderRotationY.PreviewMouseDown += SliderRotation_MouseDown;
            SliderRotationY.PreviewMouseUp += SliderRotation_MouseUp;
            SliderRotationZ.PreviewMouseDown += SliderRotation_MouseDown;
            SliderRotationZ.PreviewMouseUp += SliderRotation_MouseUp;
        }
        private void TransformPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void SliderRotation_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The release unlocks first and then adds the entry, which is the reverse of the
            // press, where the entry is created before locking.
            UndoUtils.UnLock();
            _vm.AddTransformUndoHistory();
        }

        private void SliderRotation_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((System.Windows.Controls.Slider)sender).Focus();
            // Every rotation slider records a Rotation-type entry, whichever axis it controls.
            _vm.CreateTransformUndoHistory(TransformOperate.Rotation);
            UndoUtils.Lock();
        }

        private void TransformPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public void UIRegisterUndoAction()
        {
            SimUIRegisterUndoAction();
        }

        public void UnUIregisterUndoAction()
        {
            SimUnUIregisterUndoAction();
        }

        public void Dispose()
        {
            // The view model is deactivated and detached so the page no longer drives it after
            // disposal.
            _vm.IsActive = false;
            this.DataContext = null;
        }

        //base method
        public override void OnHandleBeginDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {
            // A non-string id becomes null and is ignored, as are drags on any object other than
            // this page's own ObjectId.
            var dragObjId = objid as string;
            if (dragObjId != null && dragObjId == _vm.ObjectId)
            {
                // Move maps to Position, rotate to Rotation and scale to Scale; any other tool
                // creates no entry and takes no lock.
                if (toolType == CommonEnum.EntityHandleTool.GeneralMove)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.Position);
                    UndoUtils.Lock();
                }
                else if (toolType == CommonEnum.EntityHandleTool.GeneraRotate)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.Rotation);
                    UndoUtils.Lock();
                }
                else if (toolType == CommonEnum.EntityHandleTool.GeneraScale)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.Scale);
                    UndoUtils.Lock();
                }
            }
        }
        //base method
        public override void OnHandleEndDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {
            // This mirrors the begin-drag handler, so each of the three tools unlocks and commits
            // the entry created when its drag began.
            var dragObjId = objid as string;
            if (dragObjId != null && dragObjId == _vm.ObjectId)
            {
                if (toolType == CommonEnum.EntityHandleTool.GeneralMove)
                {
                    UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
                else if (toolType == CommonEnum.EntityHandleTool.GeneraRotate)
                {
                    UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
                else if (toolType == CommonEnum.EntityHandleTool.GeneraScale)
                {
                    UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
            }
        }
    }
}
