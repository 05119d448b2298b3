/*
 * Turns each slider press and each on-canvas handle drag into one undo step for the object this
 * page edits. The constructor creates a view model, binds it as DataContext, and gives it two
 * delegates that call the base page's undo registration. Pressing any of the three sliders creates
 * a transform history entry and locks UndoUtils; releasing it unlocks and adds the entry. A
 * StructureSizeXY handle drag on the same object follows the same begin/end order, so every begin
 * needs its matching end.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Pages.Object.Structure.Plane;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Object.Structure
{
    /// <summary>
    /// TransformExpandPlanePage.xaml 的交互逻辑
    /// </summary>
    public partial class TransformExpandPlanePage : BasePage
    {
        /// <summary>
        /// Created by the page itself, so each page instance edits through its own view model.
        /// </summary>
        private TransformExpandPlanePageViewModel _vm;

        public TransformExpandPlanePage()
        {
            // Assigned before InitializeComponent so the XAML bindings find the view model as soon
            // as they are built.
            _vm = new TransformExpandPlanePageViewModel();
            this.DataContext = this._vm;
            InitializeComponent();

            // Lets the view model ask for base-page undo registration without holding a reference
            // to the page.
            this._vm.UIUndoAction = () => UIRegisterUndoAction();
            this._vm.UnUIUndoAction = () => UnUIregisterUndoAction();

            this.Unloaded += TransformExpandPlanePage_Unloaded;
            // Preview (tunnelling) events reach the page before the slider's own handling, so
            // press and release are seen even when the slider marks the bubbling events handled.
            this.SliderVertex.PreviewMouseDown += Slider_MouseDown;
            this.SliderVertex.PreviewMouseUp += Slider_MouseUp;

            this.SliderSolidX.PreviewMouseDown += Slider_MouseDown;
            this.SliderSolidX.PreviewMouseUp += Slider_MouseUp;
            
            this.SliderSolidY.PreviewMouseDown += Slider_MouseDown;
            this.SliderSolidY.PreviewMouseUp += Slider_MouseUp;
        }

        public void UIRegisterUndoAction()
        {
            this.SimUIRegisterUndoAction();
        }
        public void UnUIregisterUndoAction()
        {
            this.SimUnUIregisterUndoAction();
        }

        private void TransformExpandPlanePage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Reverses the press order: the lock taken on press is released first, then the entry
            // created on press is added.
            UndoUtils.UnLock();
            _vm.AddTransformUndoHistory();
        }

        private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Slider).Focus();
            // Created on press, before the slider value changes.
            _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
            UndoUtils.Lock();
        }

        public override void OnHandleBeginDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {
            // Handle events for other objects, or with a non-string id, are ignored.
            if (objid is string id && id == _vm.ObjectId)
            {
                // Only the StructureSizeXY handle opens an undo entry here; other handle tools
                // pass through untouched.
                if(toolType == CommonEnum.EntityHandleTool.StructureSizeXY)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
                    UndoUtils.Lock();
                }
            }
        }

        public override void OnHandleEndDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {
            if (objid is string id && id == _vm.ObjectId)
            {
                if(toolType == CommonEnum.EntityHandleTool.StructureSizeXY)
                {
                    UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
            }
        }

        public void Dispose()
        {
            // Detaches the view model from the page's bindings.
            this.DataContext = null;
        }
    }
}
