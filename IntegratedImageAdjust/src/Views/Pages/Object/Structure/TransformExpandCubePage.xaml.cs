/*
 * Code-behind for a cube transform page: it sets a TransformExpandCubePageViewModel as DataContext
 * and hands it the page's undo register and unregister callbacks. A StructureSize handle drag on
 * the object held by the view model becomes one undo entry. When the drag begins, an undo history
 * snapshot is created and UndoUtils is locked, and the matching end drag unlocks it and adds the
 * history. Begin and end must therefore come in pairs for the same object and tool.
 */
using LorviZa.Common;
using LorviZa.Model;
using LorviZa.Utilities;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Structure;
using LorviZa.ViewModels.Pages.Object.Structure.Cube;
using LorviZa.Views.Windows;
using System.Windows;
using System.Xaml;
using LorviZa.Controller;
using LorviZa.IntegratedImageAdjust;
using System.Windows.Interop;
using LorviZa.Models;
using Point = System.Windows.Point;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Object.Structure
{
    /// <summary>
    /// TransformExpandCubePage.xaml 的交互逻辑
    /// </summary>
    public partial class TransformExpandCubePage : BasePage
    {
        TransformExpandCubePageViewModel _vm;

        public TransformExpandCubePage()
        {
            _vm = new TransformExpandCubePageViewModel();
            DataContext = _vm;
            InitializeComponent();
            // The view model calls these delegates to register or drop the page's UI undo actions
            // through the BasePage helpers.
            _vm.UIUndoAction = this.UIRegisterUndoAction;
            _vm.UnUIUndoAction = this.UnUIregisterUndoAction;
            this.Loaded += TransformExpandCubePage_Loaded;
            this.Unloaded += TransformExpandCubePage_Unloaded;
        }

        public void UIRegisterUndoAction()
        {
            this.SimUIRegisterUndoAction();
        }

        public void UnUIregisterUndoAction()
        {
            this.SimUnUIregisterUndoAction();
        }

        private void TransformExpandCubePage_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void TransformExpandCubePage_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        public override void OnHandleBeginDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {
            var v = objid as string;
            // objid must be a string equal to the view model's ObjectId; drags of other objects or
            // with other tools are ignored.
            if(v != null && v==_vm.ObjectId && toolType == CommonEnum.EntityHandleTool.StructureSize)
            {
                _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
                UndoUtils.Lock();
            }
        }

        public override void OnHandleEndDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {
            var v = objid as string;
            if (v != null && v == _vm.ObjectId && toolType == CommonEnum.EntityHandleTool.StructureSize)
            {
                // Unlocking comes before the history is added, the reverse of the order used when
                // the drag begins.
                UndoUtils.UnLock();
                _vm.AddTransformUndoHistory();
            }
        }

    }
}
