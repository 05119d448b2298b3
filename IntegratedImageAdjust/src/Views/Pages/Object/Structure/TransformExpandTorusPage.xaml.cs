/*
 * Turns presses on the page's structure sliders and drags of the viewport structure-size handle
 * into single undo steps. At the start of either, the view model snapshots the object's structure
 * properties and UndoUtils is locked, so intermediate value changes add no entries. On release or
 * drag end the lock is lifted and the view model records the snapshot as one entry. The view model
 * also gets delegates into the base page's undo registration.
 */
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Pages.Object.Structure;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CP = LorviZa.Controls;
using System;

namespace LorviZa.Views.Pages.Object.Structure
{
    /// <summary>
    /// TransformExpandTorusPage.xaml の相互作用ロジック
    /// </summary>
    public partial class TransformExpandTorusPage : BasePage, IDisposable
    {
        private TransformExpandTorusPageViewModel _vm;
        
        public TransformExpandTorusPage()
        {
            // DataContext is set before InitializeComponent so bindings resolve against this view
            // model as the controls are created.
            _vm = new TransformExpandTorusPageViewModel();
            DataContext = _vm;
            InitializeComponent();

            this.Unloaded += TransformExpandTorusPage_Unloaded;
            
            // Gives the view model callbacks that run the base page's undo registration and
            // unregistration without it needing a reference to the view.
            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;
            
            //コントローラー設定
            SliderRadiusY2.PreviewMouseDown += Slider_MouseDown;
            // Preview events tunnel, so they fire even when the slider itself handles the mouse;
            // each slider needs both lines, or a press leaves UndoUtils locked or no entry gets
            // recorded.
            SliderRadiusY2.PreviewMouseUp += Slider_MouseUp;
            SliderRadiusY3.PreviewMouseDown += Slider_MouseDown;
            SliderRadiusY3.PreviewMouseUp += Slider_MouseUp;
            
            SliderRadiusX2.PreviewMouseDown += Slider_MouseDown;
            SliderRadiusX2.PreviewMouseUp += Slider_MouseUp;
            SliderRadiusX3.PreviewMouseDown += Slider_MouseDown;
            SliderRadiusX3.PreviewMouseUp += Slider_MouseUp;
            SliderDivision.PreviewMouseDown += Slider_MouseDown;
            SliderDivision.PreviewMouseUp += Slider_MouseUp;
            SliderHorStart.PreviewMouseDown += Slider_MouseDown;
            SliderHorStart.PreviewMouseUp += Slider_MouseUp;
            SliderHorEnd.PreviewMouseDown += Slider_MouseDown;
            SliderHorEnd.PreviewMouseUp += Slider_MouseUp;

            SliderVerStart.PreviewMouseDown += Slider_MouseDown;
            SliderVerStart.PreviewMouseUp += Slider_MouseUp;
            SliderVerEnd.PreviewMouseDown += Slider_MouseDown;
            SliderVerEnd.PreviewMouseUp += Slider_MouseUp;
        }

        public void UIRegisterUndoAction()
        {
            SimUIRegisterUndoAction();
        }

        public void UnUIregisterUndoAction()
        {
            SimUnUIregisterUndoAction();
        }

        private void TransformExpandTorusPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The unlock comes before recording so the lock taken on press does not hold back the
        /// entry built from that snapshot.
        /// </summary>
        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            UndoUtils.UnLock(); // undo登録解除
            _vm.AddTransformUndoHistory(); // undo登録
        }

        private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Slider slider = (Slider)sender;
            slider.Focus();
            
            _vm.CreateTransformUndoHistory(TransformOperate.StructureProp); // 操作開始時のオブジェクトの状態を保持
            UndoUtils.Lock(); // undo登録中はundoを登録しない
        }

        /// <summary>
        /// Acts only when the dragged object is this page's object and the tool is the
        /// structure-size handle; anything else leaves history and the lock untouched.
        /// </summary>
        public override void OnHandleBeginDrag(object objid, EntityHandleTool toolType)
        {
            // 操作対象
            if (objid is string objIdStr && objIdStr == _vm.ObjectId && toolType == EntityHandleTool.StructureSize)
            {
                _vm.CreateTransformUndoHistory(TransformOperate.StructureProp); // 操作開始時のオブジェクトの状態を保持
                UndoUtils.Lock(); // undo登録中はundoを登録しない
            }
        }

        /// <summary>
        /// Uses the same filter as OnHandleBeginDrag, so only a drag that locked at its start
        /// unlocks and records here.
        /// </summary>
        public override void OnHandleEndDrag(object objid, EntityHandleTool toolType)
        {
            // 操作対象
            if (objid is string objIdStr && objIdStr == _vm.ObjectId && toolType == EntityHandleTool.StructureSize)
            {
                UndoUtils.UnLock(); // undo登録解除
                _vm.AddTransformUndoHistory(); // undo登録
            }
        }

        public void Dispose()
        {
            _vm.IsActive = false;
            this.DataContext = null;
        }
    }
}
