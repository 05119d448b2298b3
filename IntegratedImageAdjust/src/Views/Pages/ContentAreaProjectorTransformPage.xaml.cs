/*
 * The page sets up its own view model as the data context and brackets every transform edit with
 * an undo snapshot. A slider press or handle-drag start records the state with
 * CreateTransformUndoHistory and locks undo/redo. The matching release or drag end unlocks and
 * commits the entry with AddTransformUndoHistory. It also keeps the solid-link icon in step with
 * the view model's IsSolidLinked flag, both when the icon is clicked and when a string message
 * arrives on the FlatScaleSelectedUpdate token.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Accessibility;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Common;
using LorviZa.Utilities;
using LorviZa.Models;
using System.Windows.Controls;
using System.Windows.Media;
using static LorviZa.Common.CommonConst;
using static LorviZa.ViewModels.Messager.MessageToken;
using LorviZa.Common.CommonEnum;
using LorviZa.ViewModels;

namespace LorviZa.Views.Pages
{
    /// <summary>
    /// ContentAreaProjectorTransformPage.xaml の相互作用ロジック
    /// </summary>
    public partial class ContentAreaProjectorTransformPage : BasePage
    {
        /// <summary>
        /// Created once in the constructor and never replaced; every handler and the undo callbacks
        /// act on this instance.
        /// </summary>
        private ContentAreaProjectorTransformPageViewModel _vm;
        /// <summary>
        /// White "unlinked" brush; the click handler compares against its Color to decide which way
        /// to toggle.
        /// </summary>
        private SolidColorBrush originalBrushSolidLinked;

        private Brush originalBrushSolidReset;
        /// <summary>
        /// Contents 変形プロパティ画面
        /// </summary>
        public ContentAreaProjectorTransformPage()
        {
            // DataContext is assigned before InitializeComponent, so bindings declared in the XAML
            // see the view model from the first load.
            _vm = new ContentAreaProjectorTransformPageViewModel();
            DataContext = _vm;
            InitializeComponent();
            // Hands the page's undo-registration methods to the view model as callbacks.
            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;
            // IsInit stays true while the enable flags and link icon are set up below, and is
            // cleared once ScaleChangeValue has run.
            _vm.IsInit = true;
            // Exactly one size group is enabled: flat type enables the flat size controls, and any
            // other type enables the circle size and circle settings instead.
            if (_vm.IsFlatType)
            {
                _vm.IsSizeFlatEnabled = true;
                _vm.IsSizeCircleEnabled = false;
                _vm.IsCircleSettingEnabled = false;
            }
            else
            {
                _vm.IsSizeFlatEnabled = false;
                _vm.IsSizeCircleEnabled = true;
                _vm.IsCircleSettingEnabled = true;
            }
            // The icon starts white and hidden with the disabled icon shown; ScaleChangeValue then
            // replaces this with the view model's actual IsSolidLinked state.
            originalBrushSolidLinked = new SolidColorBrush(Colors.White);
            SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
            disableIcon.Visibility = Visibility.Visible;
            SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
            ScaleChangeValue("IsSolidLinked");
           
            _vm.IsInit = false;
            // WeakReferenceMessenger throws if the same recipient registers twice for one message
            // type and token, so any earlier registration is removed first.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, FlatScaleSelectedUpdate);
            // コンテンツ変形プロパティ画面スケールボタンの選択状態変更メッセージ受信
            WeakReferenceMessenger.Default.Register<string, string>(this, FlatScaleSelectedUpdate, (o, m) =>
            {
                // 選択状態変更
                ScaleChangeValue(m);
            });

            // アンロード
            this.Unloaded += ContentAreaProjectorTransformPage_Unloaded;

            // スライダードラックＳＴＡＲＴイベント登録
            SliderRotationX.PreviewMouseDown += new MouseButtonEventHandler(Slider_RotationMouseDown);
            // Preview events let these handlers run even though the slider thumb handles the
            // bubbling mouse events. Rotation sliders record TransformOperate.Rotation.
            SliderRotationX.PreviewMouseUp += new MouseButtonEventHandler(Slider_RotationMouseUp);
            SliderRotationY.PreviewMouseDown += new MouseButtonEventHandler(Slider_RotationMouseDown);
            SliderRotationY.PreviewMouseUp += new MouseButtonEventHandler(Slider_RotationMouseUp);
            SliderRotationZ.PreviewMouseDown += new MouseButtonEventHandler(Slider_RotationMouseDown);
            SliderRotationZ.PreviewMouseUp += new MouseButtonEventHandler(Slider_RotationMouseUp);
            // The solid X/Y/Z sliders record TransformOperate.Scale.
            SliderSolidX.PreviewMouseDown += new MouseButtonEventHandler(Slider_MouseDown);
            SliderSolidX.PreviewMouseUp += new MouseButtonEventHandler(Slider_MouseUp);
            SliderSolidY.PreviewMouseDown += new MouseButtonEventHandler(Slider_MouseDown);
            SliderSolidY.PreviewMouseUp += new MouseButtonEventHandler(Slider_MouseUp);
            SliderSolidZ.PreviewMouseDown += new MouseButtonEventHandler(Slider_MouseDown);
            SliderSolidZ.PreviewMouseUp += new MouseButtonEventHandler(Slider_MouseUp);

            // The circle height, radius and angle sliders record TransformOperate.Cylinder.
            CircleSliderSolidHeight.PreviewMouseDown += new MouseButtonEventHandler(Slider_CircleMouseDown);
            CircleSliderSolidHeight.PreviewMouseUp += new MouseButtonEventHandler(Slider_CircleMouseUp);
            CircleSliderSolidRadius.PreviewMouseDown += new MouseButtonEventHandler(Slider_CircleMouseDown);
            CircleSliderSolidRadius.PreviewMouseUp += new MouseButtonEventHandler(Slider_CircleMouseUp);
            CircleSliderSolidAngle.PreviewMouseDown += new MouseButtonEventHandler(Slider_CircleMouseDown);
            CircleSliderSolidAngle.PreviewMouseUp += new MouseButtonEventHandler(Slider_CircleMouseUp);
        }

        /// <summary>
        /// ページアンロード
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContentAreaProjectorTransformPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Pairs with Slider_RotationMouseDown: releases the lock taken there, then commits the
        /// snapshot that was opened.
        /// </summary>
        private void Slider_RotationMouseUp(object sender, MouseButtonEventArgs e)
        {
            //変更処理終了、Undo・Redoロック解除

            UndoUtils.UnLock();

            _vm.AddTransformUndoHistory();

        }

        private void Slider_RotationMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Slider)sender).Focus();

            // The snapshot is taken before the lock and before the slider value moves, so it holds
            // the pre-drag transform.
            _vm.CreateTransformUndoHistory(TransformOperate.Rotation);


            //undo、redo処理中ロックを行う
            UndoUtils.Lock();
        }

        /// <summary>
        /// Same release-and-commit sequence as the rotation sliders, for the solid scale sliders.
        /// </summary>
        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            //変更処理終了、Undo・Redoロック解除

            UndoUtils.UnLock();

            _vm.AddTransformUndoHistory();

        }

        private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Slider)sender).Focus();

            // Opens a Scale snapshot before the drag changes any value.
            _vm.CreateTransformUndoHistory(TransformOperate.Scale);


            //undo、redo処理中ロックを行う
            UndoUtils.Lock();
        }

        /// <summary>
        /// Same release-and-commit sequence, for the circle sliders.
        /// </summary>
        private void Slider_CircleMouseUp(object sender, MouseButtonEventArgs e)
        {
            //変更処理終了、Undo・Redoロック解除

            UndoUtils.UnLock();

            _vm.AddTransformUndoHistory();

        }

        private void Slider_CircleMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Slider)sender).Focus();

            // Opens a Cylinder snapshot before the drag changes any value.
            _vm.CreateTransformUndoHistory(TransformOperate.Cylinder);


            //undo、redo処理中ロックを行う
            UndoUtils.Lock();
        }

        /// <summary>
        /// Public so the view model can invoke it through UIUndoAction; it forwards to the base
        /// page.
        /// </summary>
        public void UIRegisterUndoAction()
        {
            SimUIRegisterUndoAction();
        }

        /// <summary>
        /// Counterpart callback stored in UnUIUndoAction; it forwards to the base page.
        /// </summary>
        public void UnUIregisterUndoAction()
        {
            SimUnUIregisterUndoAction();
        }

        /// <summary>
        /// Acts only when objid is a string equal to the page's ObjectId. Tool types not listed
        /// below neither open a snapshot nor take the lock.
        /// </summary>
        public override void OnHandleBeginDrag(object objid, EntityHandleTool toolType)
        {
            string id = objid as string;
            if (id != null)
            {
                if (id == _vm.ObjectId)
                {
                    // Mapping: GeneralMove to Position, GeneraRotate to Rotation, GeneraScale to
                    // Scale, ContentsOutLineRect to PositionScale, Cylinder to Cylinder.
                    if (toolType == EntityHandleTool.GeneralMove)
                    {
                        _vm.CreateTransformUndoHistory(TransformOperate.Position);
                        //undo、redo処理中ロックを行う
                        UndoUtils.Lock();
                    }
                    else if (toolType == EntityHandleTool.GeneraRotate)
                    {
                        _vm.CreateTransformUndoHistory(TransformOperate.Rotation);
                        //undo、redo処理中ロックを行う
                        UndoUtils.Lock();
                    }
                    else if (toolType == EntityHandleTool.GeneraScale)
                    {
                        _vm.CreateTransformUndoHistory(TransformOperate.Scale);
                        //undo、redo処理中ロックを行う
                        UndoUtils.Lock();
                    }
                    else if (toolType == EntityHandleTool.ContentsOutLineRect)
                    {
                        _vm.CreateTransformUndoHistory(TransformOperate.PositionScale);
                        //undo、redo処理中ロックを行う
                        UndoUtils.Lock();
                    }
                    else if (toolType == EntityHandleTool.Cylinder)
                    {
                        _vm.CreateTransformUndoHistory(TransformOperate.Cylinder);
                        //undo、redo処理中ロックを行う
                        UndoUtils.Lock();
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグ終了を検知
        /// </summary>
        /// <param name="objid"></param>
        /// <param name="toolType"></param>
        public override void OnHandleEndDrag(object objid, EntityHandleTool toolType)
        {
            // Unlike OnHandleBeginDrag, this commits for any tool type once the id matches,
            // including types that opened no snapshot.
            string id = objid as string;
            if (id != null)
            {
                if (id == _vm.ObjectId)
                {
                    //変更処理終了、Undo・Redoロック解除

                    UndoUtils.UnLock();

                    // The unlock runs before the commit, matching the slider release handlers.
                    _vm.AddTransformUndoHistory();
                }
            }
        }

        /// <summary>
        /// 連係設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SolidLinkedSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // If the foreground is not a SolidColorBrush, the click is ignored and the flag is
            // left untouched.
            var brush = SymbolIconSolidLinked.Foreground as SolidColorBrush;

            if (brush != null)
            {
                Color color = brush.Color;
                // This toggle is overwritten by both branches below, so the final flag follows the
                // icon colour rather than the previous flag value.
                _vm.IsSolidLinked = !_vm.IsSolidLinked;
                // Colours are compared, not brush instances. Example: a white foreground
                // (FF,FF,FF) matches, so the icon turns cyan (50,E6,FF) and the link is set to
                // true; any other colour turns it back to white and false.
                if (color == originalBrushSolidLinked.Color)
                {
                    disableIcon.Visibility = Visibility.Collapsed;
                    SymbolIconSolidLinked.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));
                    _vm.IsSolidLinked = true;
                }
                else
                {
                    disableIcon.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
                    SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
                    _vm.IsSolidLinked = false;
                }
            }

        }

        /// <summary>
        /// スケール選択状態変更
        /// </summary>
        /// <param name="scale">スケールキー</param>
        private void ScaleChangeValue(string scale)
        {
            // Only the "IsSolidLinked" key is handled; any other message string leaves the icon
            // unchanged.
            if (scale.Equals("IsSolidLinked"))
            {
                if (_vm.IsSolidLinked)
                {
                    disableIcon.Visibility = Visibility.Collapsed;
                    SymbolIconSolidLinked.Visibility = Visibility.Visible;
                    // Uses the same cyan as the click handler, so a later click sees a non-white
                    // colour and toggles the link off.
                    SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));
                }
                else
                {
                    disableIcon.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
                    SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
                }
            }

        }



    }


}
