/*
 * Code-behind for a multi-control transform page that turns rotation slider use and 3D handle
 * drags into undo records and passes slider values to the view model. Each gesture brackets its
 * edit: at the start the view model snapshots state for the operation and UndoUtils is locked; at
 * the end UndoUtils is unlocked and the view model commits the history entry. The IsUpdateValue
 * flag stops dragged sliders from updating objects on every value change and leaves a single
 * update for when the drag completes. The view model gets two delegates through which it can
 * trigger the base page's undo registration.
 */
using LorviZa.Controls;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.MultiControl;
using Wpf.Ui.Controls;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LorviZa.Models;
using LorviZa.Common.CommonEnum;
using System.Windows.Controls;

namespace LorviZa.Views.Pages.MultiControl
{
    /// <summary>
    /// Interaction logic for MultiControlTransformPage.xaml
    /// </summary>
    public partial class MultiControlTransformPage : BasePage, IDisposable
    {
        #region at Constructor

        private MultiControlTransformPageViewModel _vm;
        public MultiControlTransformPage()
        {
            // The view model is created and set as DataContext before InitializeComponent, so XAML
            // bindings resolve against it.
            _vm = new MultiControlTransformPageViewModel();
            DataContext = _vm;

            InitializeComponent();

            Loaded += TransformPage_Loaded;


            Unloaded += TransformPage_Unloaded;

            // These delegates let the view model call back into the page to register and
            // unregister undo actions.
            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;

            // Preview events tunnel to the slider before its own handling of the press, so the
            // undo snapshot is taken before the value moves.
            SliderRotationX.PreviewMouseDown += SliderRotation_MouseDown;
            SliderRotationX.PreviewMouseUp += SliderRotation_MouseUp;
            SliderRotationY.PreviewMouseDown += SliderRotation_MouseDown;
            SliderRotationY.PreviewMouseUp += SliderRotation_MouseUp;
            SliderRotationZ.PreviewMouseDown += SliderRotation_MouseDown;
            SliderRotationZ.PreviewMouseUp += SliderRotation_MouseUp;
            
        }

        private void TransformPage_Loaded(object sender, RoutedEventArgs e)
        {
            //Page描画後の処理
            _vm.Onload();
        }

        private void SliderRotation_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

            // アンドゥ処理終了
            UndoUtils.UnLock();
            // Unlock comes before AddTransformUndoHistory, the reverse of the mouse-down order of
            // create and then lock.
            _vm.AddTransformUndoHistory();
        }

        private void SliderRotation_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // フォーカスが起点となる画面を固定
            ((Slider)sender).Focus();

            // TreeViewでEntityが変更になるも、先にUndo格納のロックをかけてしまうので
            // ここで格納用のEntityを指定
            _vm.CreateTransformUndoHistory(TransformOperate.Rotation);
            // アンドゥ処理開始
            UndoUtils.Lock();

        }

        private void TransformPage_Unloaded(object sender, RoutedEventArgs e)
        {
            //Page削除前の処理
        }
        #endregion at Constructor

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
            _vm.IsActive = false;

            DataContext = null;

        }

        #region method

        /// <summary>
        /// ハンドル操作開始処理
        /// </summary>
        /// <param name="objid">アイテムID</param>
        /// <param name="toolType">操作ツールタイプ</param>
        public override void OnHandleBeginDrag(object objid, Common.CommonEnum.EntityHandleTool toolType)
        {
            if (objid is Array array && array.Length > 0 )
            {
                // objid must hold a string array, because any other array type fails this cast
                // with InvalidCastException. A non-array or an empty array does nothing.
                _vm.objectList = (String[])(object)array;
                // Only the move, rotate and scale tools start an undo record; for other tools the
                // list is stored but nothing is locked.
                if (toolType == Common.CommonEnum.EntityHandleTool.GeneralMove)
                {
                    // Undo用:ドラッグスタート
                    _vm.CreateTransformUndoHistory(TransformOperate.Position);
                    UndoUtils.Lock();
                }
                else if (toolType == Common.CommonEnum.EntityHandleTool.GeneraRotate)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.Rotation);
                    UndoUtils.Lock();
                }
                else if (toolType == Common.CommonEnum.EntityHandleTool.GeneraScale)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.Scale);
                    UndoUtils.Lock();
                }
            }
        }

        /// <summary>
        /// ハンドル操作終了処理
        /// </summary>
        /// <param name="objid">アイテムID</param>
        /// <param name="toolType">操作ツールタイプ</param>
        public override void OnHandleEndDrag(object objid, Common.CommonEnum.EntityHandleTool toolType)
        {
            if (objid is Array array && array.Length > 0)
            {
                // The end of a drag mirrors its start for each tool: unlock, then commit the
                // record created in OnHandleBeginDrag.
                _vm.objectList = (String[])(object)array;
                if (toolType == Common.CommonEnum.EntityHandleTool.GeneralMove)
                {
                    // Undo用
                    UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
                else if (toolType == Common.CommonEnum.EntityHandleTool.GeneraRotate)
                {
                    // Undo用
                    UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
                else if (toolType == Common.CommonEnum.EntityHandleTool.GeneraScale)
                {
                    // Undo用
                    UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
            }
        }

        #endregion

        #region 各値の操作
        private void SliderRotationX_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            _vm.UpdateObjectData();
            // The object is updated once with the final slider value, and then the flag is cleared
            // so that later single value changes update at once again.
            _vm.IsUpdateValue = false;
        }
        private void SliderRotationY_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            _vm.UpdateObjectData();
            _vm.IsUpdateValue = false;
        }
        private void SliderRotationZ_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            _vm.UpdateObjectData();
            _vm.IsUpdateValue = false;
        }
        private void SliderRotationX_DragStarted(object sender, DragStartedEventArgs e)
        {
            // While this flag is true, the ValueChanged handlers skip their updates, so a drag
            // does not update objects for each intermediate value.
            _vm.IsUpdateValue = true;
        }
        private void SliderRotationY_DragStarted(object sender, DragStartedEventArgs e)
        {
            _vm.IsUpdateValue = true;
        }
        private void SliderRotationZ_DragStarted(object sender, DragStartedEventArgs e)
        {
            _vm.IsUpdateValue = true;
        }
        private void RotationX_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Value changes made outside a thumb drag, such as a track click or a key press,
            // update the objects immediately.
            if (!_vm.IsUpdateValue)
            {
                _vm.UpdateObjectData();
            }
        }
        private void RotationY_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!_vm.IsUpdateValue)
            {
                _vm.UpdateObjectData();
            }
        }
        private void RotationZ_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!_vm.IsUpdateValue)
            {
                _vm.UpdateObjectData();
            }
        }
        #endregion
    }
}
