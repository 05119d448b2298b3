/*
 * Groups each screen-property edit into one undo step, from either a slider drag or a canvas
 * handle drag. The constructor creates and binds a view model and gives it delegates that reach
 * the base page's undo registration. The width, height and the two circle-radius sliders share one
 * press/release pair: press creates a StructureProp history entry and locks UndoUtils; release
 * unlocks and adds it. A StructureSizeXY handle drag on the object whose id matches ObjectId uses
 * the same begin/end order.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Wpf.Ui.Controls;
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels.Pages.Object.Structure.Screen;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages.Object.Structure
{
    /// <summary>
    /// TransformExpandScreenPage.xaml 的交互逻辑
    /// </summary>
    public partial class TransformExpandScreenPage : BasePage
    {
        /// <summary>
        /// Page-owned view model that also serves as DataContext.
        /// </summary>
        private TransformExpandScreenPageViewModel _vm;

        public TransformExpandScreenPage()
        {
            // Bound before InitializeComponent so XAML bindings see the view model as soon as they
            // are created.
            _vm = new TransformExpandScreenPageViewModel();
            this.DataContext = this._vm;
            InitializeComponent();

            // Gives the view model a way to trigger the base page's undo registration.
            this._vm.UIUndoAction = () => UIRegisterUndoAction();
            this._vm.UnUIUndoAction = () => UnUIregisterUndoAction();

            this.Unloaded += TransformExpandScreenPage_Unloaded;
            this.Loaded += TransformExpandScreenPage_Loaded;
            // Preview events are used so the page sees press and release before the slider handles
            // them.
            this.SliderWidthmm.PreviewMouseDown += Slider_MouseDown;
            this.SliderWidthmm.PreviewMouseUp += Slider_MouseUp;

            this.SliderHeightmm.PreviewMouseDown += Slider_MouseDown;
            this.SliderHeightmm.PreviewMouseUp += Slider_MouseUp;

            this.SliderHorCircleRadius.PreviewMouseDown += Slider_MouseDown;
            this.SliderHorCircleRadius.PreviewMouseUp += Slider_MouseUp;

            this.SliderVerCircleRadiu.PreviewMouseDown += Slider_MouseDown;
            this.SliderVerCircleRadiu.PreviewMouseUp += Slider_MouseUp;
        }
        
        public void UIRegisterUndoAction()
        {
            this.SimUIRegisterUndoAction();
        }
        public void UnUIregisterUndoAction()
        {
            this.SimUnUIregisterUndoAction();
        }

        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Reverse of the press: release the lock, then add the entry created when the slider
            // was pressed.
            UndoUtils.UnLock();
            _vm.AddTransformUndoHistory();
        }

        private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as Slider).Focus();
            // Created before the slider's value starts to change.
            _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
            UndoUtils.Lock();
        }

        private void TransformExpandScreenPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void TransformExpandScreenPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        public override void OnHandleBeginDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {
            // Ignores drags on other objects and ids that are not strings.
            if (objid is string id && id == _vm.ObjectId)
            {
                // Only the StructureSizeXY handle is bracketed; other handle tools create no entry
                // here.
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
                    // Runs only when the begin checks would also have passed, keeping lock and
                    // unlock paired.
                    UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
            }
        }
    }
}
