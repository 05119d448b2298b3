/*
 * Code-behind for a diagram structure panel that binds its own view model and hands it the base
 * page's undo registration callbacks. Slider presses and StructureSizeXY handle drags on the view
 * model's object open an undo step with CreateTransformUndoHistory and UndoUtils.Lock, and the
 * matching release or drag end calls UndoUtils.UnLock and AddTransformUndoHistory.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Structure.Diagram;
using LorviZa.Utilities;
using LorviZa.Common.CommonEnum;
using LorviZa.Models;

namespace LorviZa.Views.Pages.Object.Structure
{
    /// <summary>
    ///TransformExpandDiagramPage.xaml の相互作用ロジック
    /// </summary>
    public partial class TransformExpandDiagramPage : BasePage
    {
        private TransformExpandDiagramPageViewModel _vm;

        public TransformExpandDiagramPage()
        {
            _vm = new TransformExpandDiagramPageViewModel();
            DataContext = _vm;

            InitializeComponent();
            Unloaded += TransformExpandDiagramPage_Unloaded;

            // Lets the view model invoke the base page's undo registration and unregistration.
            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;
        }

        public void UIRegisterUndoAction()
        {
            SimUIRegisterUndoAction();
        }
        public void UnUIregisterUndoAction()
        {
            SimUnUIregisterUndoAction();
        }

        private void TransformExpandDiagramPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }


        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            UndoUtils.UnLock();
            _vm.AddTransformUndoHistory();
        }

        /// <summary>
        /// Focus moves to the pressed slider before the history is created and the lock taken;
        /// Slider_MouseUp releases them in reverse order.
        /// </summary>
        private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Slider)sender).Focus();
            _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
            UndoUtils.Lock();
        }

        /// <summary>
        /// Ignores ids that are not strings, other objects and any tool but StructureSizeXY, the
        /// same filter as OnHandleEndDrag so each Lock has its UnLock.
        /// </summary>
        public override void OnHandleBeginDrag(object objid, EntityHandleTool toolType)
        {
            string? id = objid as string;
            if (id != null)
                if (id == _vm.ObjectId)
                    if (toolType == EntityHandleTool.StructureSizeXY)
                    {
                        _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
                        UndoUtils.Lock();
                    }
        }
        public override void OnHandleEndDrag(object objid, EntityHandleTool toolType)
        {
            string? id = objid as string;
            if (id != null)
                if (id == _vm.ObjectId)
                    if (toolType == EntityHandleTool.StructureSizeXY)
                    {
                        UndoUtils.UnLock();
                        _vm.AddTransformUndoHistory();
                    }
        }

        /// <summary>
        /// Marks the view model inactive and detaches it from the page's bindings.
        /// </summary>
        public void Dispose()
        {
            _vm.IsActive = false;
            DataContext = null;
        }
    }
}
