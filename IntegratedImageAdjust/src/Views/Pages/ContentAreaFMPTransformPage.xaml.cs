/*
 * Connects the transform panel's controls to its view model and to the undo system. Pressing a
 * rotation or solid-scale slider, or starting a handle drag on this page's own object, opens an
 * undo entry tagged with the kind of transform and then locks UndoUtils. The matching release or
 * end-drag unlocks and commits the entry through AddTransformUndoHistory. The proportional-link
 * icon both shows and sets IsSolidLinked, and strings sent on the ScaleSelectedUpdate token
 * re-sync the icon from that flag.
 */
using LorviZa.Common;
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.Messager;
using CommunityToolkit.Mvvm.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommonEnum = LorviZa.Common.CommonEnum;
namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ContentAreaFMPTransformPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentAreaFMPTransformPage : BasePage
    {
        ContentAreaFMPTransformPageViewModel? _vm;
        /// <summary>
        /// White brush that marks the unlinked state; the icon click handler compares the icon's
        /// current color with it to decide which way to switch.
        /// </summary>
        SolidColorBrush? originalBrushSolidLinked;
        Brush? originalBrushSolidReset;

        public ContentAreaFMPTransformPage()
        {
            // The view model becomes DataContext before InitializeComponent, so the XAML bindings
            // find it as soon as the controls are built.
            _vm = new ContentAreaFMPTransformPageViewModel();
            this.DataContext = _vm;

            InitializeComponent();
            // IsInit stays true only while the initial icon state is applied. It is cleared before
            // message handling and the undo hooks are attached.
            _vm.IsInit = true;

            // The white brush must exist before ScaleChangeValue runs, because its unlinked branch
            // assigns this brush back to the icon.
            originalBrushSolidLinked = new SolidColorBrush(Colors.White);
            SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
            disableIcon.Visibility = Visibility.Visible;
            SymbolIconSolidLinked.Visibility = Visibility.Hidden;
            ScaleChangeValue("IsSolidLinked");

            _vm.IsInit = false;
            // Removes any earlier registration of this page on the token first, because the
            // messenger throws when the same recipient registers twice for one token.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.ScaleSelectedUpdate);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.ScaleSelectedUpdate, (o, m) =>
            {

                // The payload names a changed property. ScaleChangeValue acts only on
                // "IsSolidLinked" and ignores any other string.
                ScaleChangeValue(m);

            });

            Unloaded += ContentAreaFMPTransformPage_Unloaded;
            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;

            // Preview events tunnel, so they fire before the slider's thumb handles the press. The
            // rotation sliders tag their undo entry as Rotation and the solid sliders as Scale.
            SliderRotationX.PreviewMouseDown += Slider_RotationMouseDown;
            SliderRotationX.PreviewMouseUp += Slider_RotationMouseUp;
            SliderRotationY.PreviewMouseDown += Slider_RotationMouseDown;
            SliderRotationY.PreviewMouseUp += Slider_RotationMouseUp;
            SliderRotationZ.PreviewMouseDown += Slider_RotationMouseDown;
            SliderRotationZ.PreviewMouseUp += Slider_RotationMouseUp;
            SliderSolidX.PreviewMouseDown += Slider_MouseDown;
            SliderSolidX.PreviewMouseUp += Slider_MouseUp;
            SliderSolidY.PreviewMouseDown += Slider_MouseDown;
            SliderSolidY.PreviewMouseUp += Slider_MouseUp;
            SliderSolidZ.PreviewMouseDown += Slider_MouseDown;
            SliderSolidZ.PreviewMouseUp += Slider_MouseUp;
        }

        private void ContentAreaFMPTransformPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void Slider_RotationMouseUp(object s, MouseButtonEventArgs e)
        {
            UndoUtils.UnLock();
            _vm.AddTransformUndoHistory();
        }

        /// <summary>
        /// Gives the pressed slider focus and creates the history entry before locking UndoUtils.
        /// The lock is held until the matching mouse-up, which unlocks first and only then commits.
        /// </summary>
        private void Slider_RotationMouseDown(object s, MouseButtonEventArgs e)
        {
            ((Slider)s).Focus();
            _vm.CreateTransformUndoHistory(TransformOperate.Rotation);
            UndoUtils.Lock();
        }

        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            UndoUtils.UnLock();
            _vm.AddTransformUndoHistory();
        }

        /// <summary>
        /// Same press sequence as the rotation sliders, but the entry is tagged Scale.
        /// </summary>
        private void Slider_MouseDown(object s, MouseButtonEventArgs e)
        {
            ((Slider)s).Focus();
            _vm.CreateTransformUndoHistory(TransformOperate.Scale);

            UndoUtils.Lock();
        }

        /// <summary>
        /// Only drags whose id is a string equal to ObjectId open an entry. Move, rotate, scale and
        /// outline-rect tools map to Position, Rotation, Scale and PositionScale; any other tool
        /// opens nothing and leaves UndoUtils unlocked.
        /// </summary>
        public override void OnHandleBeginDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {

            if (objid is string id && id == _vm.ObjectId)
            {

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
                else if (toolType == CommonEnum.EntityHandleTool.ContentsOutLineRect)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.PositionScale);
                    UndoUtils.Lock();
                }

            }
        }

        /// <summary>
        /// Unlike the begin handler, this does not check the tool type: any end-drag on the
        /// matching object unlocks and commits.
        /// </summary>
        public override void OnHandleEndDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {

            if (objid is string id && id == _vm.ObjectId)
            {
                UndoUtils.UnLock();
                _vm.AddTransformUndoHistory();
            }
        }


        /// <summary>
        /// The branch below sets the flag explicitly, so the final value follows the icon's color
        /// rather than the toggle. A white icon switches to cyan and true; any other color goes
        /// back to the white brush and false. Nothing happens if the foreground is not a
        /// SolidColorBrush.
        /// </summary>
        private void SolidLinkedSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (SymbolIconSolidLinked.Foreground is SolidColorBrush brush)
            {
                var currentColor = brush.Color;

                // 制御フラグを切り替え
                _vm.IsSolidLinked = !_vm.IsSolidLinked;
                // Colors compare by value, so any white brush counts as unlinked, not only the
                // stored instance.
                if (currentColor == originalBrushSolidLinked!.Color)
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

        /// <summary>
        /// Given to the view model as UIUndoAction in the constructor; forwards to the base page.
        /// </summary>
        public void UIRegisterUndoAction()
        {
            SimUIRegisterUndoAction();
        }
        public void UnUIregisterUndoAction()
        {
            SimUnUIregisterUndoAction();
        }

        private void SliderSolidX_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {

        }

        private void SliderSolidX_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {

        }

        private void SliderSolidY_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {

        }

        private void SliderSolidY_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {

        }

        private void SliderSolidZ_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {

        }

        private void SliderSolidZ_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {

        }

        /// <summary>
        /// Mirrors IsSolidLinked onto the icons without changing the flag. The unlinked branch
        /// restores the white brush, which lets a later click read the icon as unlinked.
        /// </summary>
        private void ScaleChangeValue(string scale)
        {
            if (scale.Equals("IsSolidLinked"))
            {
                if (_vm.IsSolidLinked)
                {
                    // 比例アイコン表示有効
                    disableIcon.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
                }
                else
                {
                    // 比例アイコン表示無効
                    disableIcon.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
                }
            }
        }
    }
}
