/*
 * Records each pyramid property edit as a single undo step, whether it comes from a slider or from
 * a canvas handle. The page builds and binds its own view model and passes it delegates that call
 * the base page's undo registration. Eight sliders share one press/release pair: press focuses the
 * slider, creates a StructureProp transform history entry and locks UndoUtils; release unlocks and
 * adds that entry. Handle drags follow the same begin/end order, but only for the StructureSize
 * tool and only when the dragged id matches the view model's ObjectId.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;
using LorviZa.Common;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Pages.Object.Structure.Pyramid;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Object.Structure
{
    /// <summary>
    /// TransformExpandPyramidPage.xaml 的交互逻辑
    /// </summary>
    public partial class TransformExpandPyramidPage : BasePage
    {
        /// <summary>
        /// Owned by this page and also used as its DataContext.
        /// </summary>
        private TransformExpandPyramidPageViewModel _vm;

        public TransformExpandPyramidPage()
        {
            // Set before InitializeComponent so the bindings declared in XAML resolve against this
            // view model from the start.
            _vm = new TransformExpandPyramidPageViewModel();
            this.DataContext = this._vm;
            InitializeComponent();

            // The view model calls these to reach the base page's undo registration without
            // knowing the page type.
            this._vm.UIUndoAction = () => UIRegisterUndoAction();
            this._vm.UnUIUndoAction = () => UnUIregisterUndoAction();

            this.Unloaded += TransformExpandPyramidPage_Unloaded;

            // Every slider gets the same two handlers, so a new slider must be added in both
            // places to join the undo bracket.
            this.SliderTopSurfaceX.PreviewMouseDown += Slider_MouseDown;
            this.SliderTopSurfaceX.PreviewMouseUp += Slider_MouseUp;

            this.SliderTopSurfaceZ.PreviewMouseDown += Slider_MouseDown;
            this.SliderTopSurfaceZ.PreviewMouseUp += Slider_MouseUp;

            this.SliderBaseSurfaceX.PreviewMouseDown += Slider_MouseDown;
            this.SliderBaseSurfaceX.PreviewMouseUp += Slider_MouseUp;

            this.SliderBaseSurfaceY.PreviewMouseDown += Slider_MouseDown;
            this.SliderBaseSurfaceY.PreviewMouseUp += Slider_MouseUp;

            this.SliderBaseSurfaceZ.PreviewMouseDown += Slider_MouseDown;
            this.SliderBaseSurfaceZ.PreviewMouseUp += Slider_MouseUp;

            
            // The shear-angle sliders use the same undo bracketing as the size sliders above.
            this.SliderShearAngleX.PreviewMouseDown += Slider_MouseDown;
            this.SliderShearAngleX.PreviewMouseUp += Slider_MouseUp;

            this.SliderShearAngleY.PreviewMouseDown += Slider_MouseDown;
            this.SliderShearAngleY.PreviewMouseUp += Slider_MouseUp;

            this.SliderShearAngleZ.PreviewMouseDown += Slider_MouseDown;
            this.SliderShearAngleZ.PreviewMouseUp += Slider_MouseUp;
        }

        public void UIRegisterUndoAction()
        {
            this.SimUIRegisterUndoAction();
        }
        public void UnUIregisterUndoAction()
        {
            this.SimUnUIregisterUndoAction();
        }

        private void TransformExpandPyramidPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Undoes the press in reverse: unlock first, then add the entry that Slider_MouseDown
            // created.
            UndoUtils.UnLock();
            _vm.AddTransformUndoHistory();
        }

        private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Slider).Focus();
            // Taken on press, before the value moves.
            _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
            UndoUtils.Lock();
        }

        public override void OnHandleBeginDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {
            // A drag on another object, or with an id that is not a string, leaves the undo state
            // alone.
            if (objid is string id && id == _vm.ObjectId)
            {
                // This page reacts to StructureSize, where the plane and screen pages react to
                // StructureSizeXY.
                if(toolType == CommonEnum.EntityHandleTool.StructureSize)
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
                if(toolType == CommonEnum.EntityHandleTool.StructureSize)
                {
                    // Mirrors OnHandleBeginDrag, and fires under the same id and tool checks, so
                    // begin and end stay paired.
                    UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
            }
        }
    }
}
