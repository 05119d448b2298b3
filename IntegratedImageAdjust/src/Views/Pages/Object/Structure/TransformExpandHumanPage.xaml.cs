/*
 * Code-behind for a human structure panel that binds its own view model and wires its column and
 * row sliders to undo steps. Pressing either slider, or starting a StructureSize handle drag on
 * the object whose id equals the view model's ObjectId, creates transform history and locks
 * UndoUtils; releasing the slider or ending that drag unlocks and adds the history. Begin and end
 * use the same id and tool filter, so each Lock has its UnLock.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object.Structure.Human;
using LorviZa.Utilities;
using LorviZa.Common.CommonEnum;
using LorviZa.Common;
using LorviZa.Models;

namespace LorviZa.Views.Pages.Object.Structure
{
    /// <summary>
    ///TransformExpandHumanPage.xaml の相互作用ロジック
    /// </summary>
    public partial class TransformExpandHumanPage : BasePage
    {
        private TransformExpandHumanPageViewModel _vm;

        public TransformExpandHumanPage()
        {
            _vm = new TransformExpandHumanPageViewModel();
            DataContext = _vm;

            InitializeComponent();

            // Lets the view model invoke the base page's undo registration and unregistration.
            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;
            Unloaded += TransformExpandScreenPage_Unloaded;
            Loaded += TransformExpandScreenPage_Loaded;
            // Both sliders share one press/release pair, so either one opens and closes the same
            // kind of undo step.
            SliderCloumns.PreviewMouseDown += Slider_MouseDown;
            SliderCloumns.PreviewMouseUp += Slider_MouseUp;
            SliderRows.PreviewMouseDown += Slider_MouseDown;
            SliderRows.PreviewMouseUp += Slider_MouseUp;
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
        /// Focus moves to the pressed slider, then history is created before UndoUtils.Lock;
        /// Slider_MouseUp unlocks before adding the history.
        /// </summary>
        private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Slider)sender).Focus();
            _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
            UndoUtils.Lock();
        }

        private void TransformExpandScreenPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void TransformExpandScreenPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Non-string ids, other objects and tools other than StructureSize are ignored.
        /// </summary>
        public override void OnHandleBeginDrag(object objid, EntityHandleTool toolType)
        {
            string? id = objid as string;
            if (id != null)
                if (id == _vm.ObjectId)
                    if (toolType == EntityHandleTool.StructureSize)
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
                    if (toolType == EntityHandleTool.StructureSize)
                    {
                        UndoUtils.UnLock();
                        _vm.AddTransformUndoHistory();
                    }
        }
        /// <summary>
        /// Only detaches the view model from the page's bindings.
        /// </summary>
        public void Dispose()
        {
            //Disposeの実装
            DataContext = null;
        }
    }
}
