/*
 * Binds a transform page to its view model and turns presses on the rotation sliders and viewport
 * move, rotate or scale handle drags into single undo entries. At the start it snapshots the
 * matching transform kind and locks UndoUtils; at the end it unlocks and records the entry. It
 * also keeps a linked-scale icon in step with the view model's Scale_IsSolidLinked flag: the icon
 * is refreshed at construction and on each FlatScaleSelectedUpdate message, and toggled by a
 * click. Each time the page loads it sends false on SimUndoPageCommandActivation.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Common.CommonEnum;
using LorviZa.Models;
using LorviZa.ViewModels.Messager;
using LorviZa.ViewModels.Pages.Object;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CP = LorviZa.Controls;
using LorviZa.Utilities;
using System;

namespace LorviZa.Views.Pages.Object
{
    /// <summary>
    /// TransformPage.xaml の相互作用ロジック
    /// </summary>
    public partial class TransformPage : BasePage, IDisposable
    {
        private TransformPageViewModel _vm;
        /// <summary>
        /// White brush for the unlinked state; the click handler compares the icon's current colour
        /// with this brush to decide which state comes next.
        /// </summary>
        private SolidColorBrush originalBrushSolidLinked;

        public TransformPage()
        {
            _vm = new TransformPageViewModel();
            DataContext = _vm;
            
            this.Loaded += TransformPage_Loaded;

            InitializeComponent();

            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;

            // Must exist before ScaleChangeValue runs, because the unlinked branch assigns this
            // brush to the icon.
            originalBrushSolidLinked = new SolidColorBrush(Colors.White);

            // Syncs the icon with the flag's initial value; it runs after InitializeComponent
            // because it touches named XAML elements.
            ScaleChangeValue("IsSolidLinked");

            // WeakReferenceMessenger holds the page weakly, so this subscription does not keep the
            // page alive; only an "IsSolidLinked" message body changes anything.
            WeakReferenceMessenger.Default.Register<string, string>(
                this,
                MessageToken.FlatScaleSelectedUpdate,
                (o, m) =>
                {
                    ScaleChangeValue(m);
                });

            //コントローラー設定
            SliderRotationX.PreviewMouseDown += SliderRotation_MouseDown;
            // Only the three rotation sliders get undo grouping here; each records a Rotation
            // snapshot on press and an entry on release.
            SliderRotationX.PreviewMouseUp += SliderRotation_MouseUp;
            SliderRotationY.PreviewMouseDown += SliderRotation_MouseDown;
            SliderRotationY.PreviewMouseUp += SliderRotation_MouseUp;
            SliderRotationZ.PreviewMouseDown += SliderRotation_MouseDown;
            SliderRotationZ.PreviewMouseUp += SliderRotation_MouseUp;
        }
        private void TransformPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Broadcasts false on the SimUndoPageCommandActivation token each time the page is
            // loaded.
            WeakReferenceMessenger.Default.Send<object, string>(false, MessageToken.SimUndoPageCommandActivation);
        }

        private void SliderRotation_MouseUp(object sender, MouseButtonEventArgs e)
        {
            UndoUtils.UnLock(); // undo登録解除
            _vm.AddTransformUndoHistory(); // undo登録
        }

        private void SliderRotation_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Slider slider = (Slider)sender;
            slider.Focus();

            _vm.CreateTransformUndoHistory(TransformOperate.Rotation); // 操作開始時のオブジェクトの状態を保持
            UndoUtils.Lock(); // undo登録中はundoを登録しない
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
            _vm.IsActive = false;
            this.DataContext = null;
        }
        /// <summary>
        /// Maps the handle tool to the transform kind captured before the drag: move to Position,
        /// rotate to Rotation, scale to Scale. Any other tool or object takes no snapshot and no
        /// lock.
        /// </summary>
        public override void OnHandleBeginDrag(object objid, EntityHandleTool toolType)
        {
            if (objid is string objIdStr && objIdStr == _vm.ObjectId)
            {
                if (toolType == EntityHandleTool.GeneralMove)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.Position); // 操作開始時のオブジェクトの状態を保持
                    UndoUtils.Lock(); // undo登録中はundoを登録しない
                }
                else if (toolType == EntityHandleTool.GeneraRotate)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.Rotation); // 操作開始時のオブジェクトの状態を保持
                    UndoUtils.Lock(); // undo登録中はundoを登録しない
                }
                else if (toolType == EntityHandleTool.GeneraScale)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.Scale); // 操作開始時のオブジェクトの状態を保持
                    UndoUtils.Lock(); // undo登録中はundoを登録しない
                }
            }
        }

        /// <summary>
        /// Each branch mirrors OnHandleBeginDrag, so only drags that locked at the start unlock and
        /// record here.
        /// </summary>
        public override void OnHandleEndDrag(object objid, EntityHandleTool toolType)
        {
            if (objid is string objIdStr && objIdStr == _vm.ObjectId)
            {
                if (toolType == EntityHandleTool.GeneralMove)
                {
                    UndoUtils.UnLock(); // undo登録解除
                    _vm.AddTransformUndoHistory(); // undo登録
                }
                else if (toolType == EntityHandleTool.GeneraRotate)
                {
                    UndoUtils.UnLock(); // undo登録解除
                    _vm.AddTransformUndoHistory(); // undo登録
                }
                else if (toolType == EntityHandleTool.GeneraScale)
                {
                    UndoUtils.UnLock(); // undo登録解除
                    _vm.AddTransformUndoHistory(); // undo登録
                }
            }
        }

        /// <summary>
        /// Acts only on the "IsSolidLinked" key. When linked, the disable overlay hides and the
        /// icon shows in a fixed colour; otherwise the overlay shows and the icon is hidden with
        /// the white brush restored.
        /// </summary>
        private void ScaleChangeValue(string scale)
        {
            if (scale.Equals("IsSolidLinked"))
            {
                if (_vm.Scale_IsSolidLinked)
                {
                    disableIcon.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
                }
                else
                {
                    disableIcon.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Visibility = Visibility.Hidden; // 等倍幅のアイコンを非表示にする
                    SymbolIconSolidLinked.Foreground = originalBrushSolidLinked; // 等倍幅のアイコンの色を元に戻す
                }
            }
        }

        /// <summary>
        /// The final flag follows the icon's colour: a white icon makes it true and applies the
        /// linked look, any other colour makes it false. Example: when unlinked (white), a click
        /// shows and recolours the icon and sets the flag true. A non-solid foreground changes
        /// nothing.
        /// </summary>
        private void SolidLinkedSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // SymbolIcon の foreground の色を取得
            if (SymbolIconSolidLinked.Foreground is SolidColorBrush foregroundColor)
            {
                Color colorRGB = foregroundColor.Color;

                _vm.Scale_IsSolidLinked = !_vm.Scale_IsSolidLinked;

                // SymbolIcon の foreground の色を変更
                if (colorRGB == (originalBrushSolidLinked.Color))
                { 
                    disableIcon.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
                    _vm.Scale_IsSolidLinked = true;
                }
                else
                {
                    disableIcon.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Visibility = Visibility.Hidden; // 等倍幅のアイコンを非表示にする
                    SymbolIconSolidLinked.Foreground = originalBrushSolidLinked; // 等倍幅のアイコンの色を元に戻す
                    _vm.Scale_IsSolidLinked = false;
                }
            }
        }
    }
}
