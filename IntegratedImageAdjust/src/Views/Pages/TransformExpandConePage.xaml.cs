/*
 * Code-behind for a page that edits cone expansion settings through a
 * TransformExpandConePageViewModel, which it creates and sets as its DataContext. For the Top and
 * Base groups it keeps a link icon and a disable icon in step with the view model's
 * IsSolidLinked_Top/IsSolidLinked_Base flags: on startup, when a messenger message names one of
 * those flags, and when the user clicks the icon. Slider presses and StructureSize handle drags on
 * this page's object follow the same undo pattern: press calls CreateTransformUndoHistory and then
 * UndoUtils.Lock, and release calls UndoUtils.UnLock and then AddTransformUndoHistory.
 */
using Wpf.Ui.Controls;

using System.Windows.Media;



using LorviZa.ViewModels;
using LorviZa.Models;
using LorviZa.Common;
using LorviZa.ViewModels.Messager;

using LorviZa.Utilities;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using System;
using CommonEnum = LorviZa.Common.CommonEnum;

namespace LorviZa.Views.Pages
{

    /// <summary>
    /// TransformExpandConePage.xaml の相互作用ロジック
    /// </summary>
    public partial class TransformExpandConePage : BasePage, IDisposable
    {
        /// <summary>
        /// Created in the constructor and shared by every handler here; Dispose clears the
        /// DataContext reference to it.
        /// </summary>
        private TransformExpandConePageViewModel _vm;

        /// <summary>
        /// White brush used as the "unlinked" foreground; the click handlers compare the icon's
        /// current colour against it to decide which state to switch to.
        /// </summary>
        private SolidColorBrush originalBrushSolidLinked_Top;
        private System.Windows.Media.Brush originalBrushSolidReset_Top;
        private SolidColorBrush originalBrushSolidLinked_Base;
        private System.Windows.Media.Brush originalBrushSolidReset_Base;

        public TransformExpandConePage()
        {
            // The view model is assigned as DataContext before InitializeComponent, so XAML
            // bindings have it from the start.
            _vm = new TransformExpandConePageViewModel();
            this.DataContext = _vm;
            InitializeComponent();
            // Hands the page's undo registration methods to the view model as callbacks.
            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;

            // IsInit stays true only while the two initial icon syncs below run, and is cleared
            // straight after them.
            _vm.IsInit = true;

            // Must exist before the sync call, because its unlinked branch assigns this brush as
            // the icon foreground.
            originalBrushSolidLinked_Top = new SolidColorBrush(Colors.White);
            ScaleChangeValue_Top(nameof(TransformExpandConePageViewModel.IsSolidLinked_Top));

            originalBrushSolidLinked_Base = new SolidColorBrush(Colors.White);
            ScaleChangeValue_Base(nameof(TransformExpandConePageViewModel.IsSolidLinked_Base));

            _vm.IsInit = false;

            // Each message carries a property name; the handlers react only to the matching
            // IsSolidLinked_* name and ignore any other string.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FlatScaleSelectedUpdate_Top, (o, m) =>
            {
                ScaleChangeValue_Top(m);
            });

            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.FlatScaleSelectedUpdate_Base, (o, m) =>
            {
                ScaleChangeValue_Base(m);
            });

            this.Unloaded += TransformExpandConePage_Unloaded;

            //スライダーバーを操作した時にUndo/Redoを処理する
            SliderSolidX_Top.PreviewMouseDown += Slider_MouseDown;
            SliderSolidX_Top.PreviewMouseUp += Slider_MouseUp;
            SliderSolidY_Top.PreviewMouseDown += Slider_MouseDown;
            SliderSolidY_Top.PreviewMouseUp += Slider_MouseUp;

            SliderSolidX_Base.PreviewMouseDown += Slider_MouseDown;
            SliderSolidX_Base.PreviewMouseUp += Slider_MouseUp;
            SliderSolidY_Base.PreviewMouseDown += Slider_MouseDown;
            SliderSolidY_Base.PreviewMouseUp += Slider_MouseUp;
            SliderSolidZ_Base.PreviewMouseDown += Slider_MouseDown;
            SliderSolidZ_Base.PreviewMouseUp += Slider_MouseUp;

            // The division, start and end sliders share the same handler pair, so each drag of any
            // listed slider brackets one undo entry.
            SliderDivisionBox.PreviewMouseDown += Slider_MouseDown;
            SliderDivisionBox.PreviewMouseUp += Slider_MouseUp;

            SliderStartPos.PreviewMouseDown += Slider_MouseDown;
            SliderStartPos.PreviewMouseUp += Slider_MouseUp;
            SliderEndPos.PreviewMouseDown += Slider_MouseDown;
            SliderEndPos.PreviewMouseUp += Slider_MouseUp;
        }

        private void TransformExpandConePage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Redraws the Top icons from the view model: linked shows the link icon in cyan and hides
        /// the disable icon, unlinked does the reverse and restores the white brush; other names do
        /// nothing, and a null name throws on Equals.
        /// </summary>
        private void ScaleChangeValue_Top(string scale)
        {
            if (scale.Equals(nameof(TransformExpandConePageViewModel.IsSolidLinked_Top)))
            {
                if (_vm.IsSolidLinked_Top)
                {
                    disableIcon_Top.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked_Top.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked_Top.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));
                }
                else
                {
                    disableIcon_Top.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked_Top.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked_Top.Foreground = originalBrushSolidLinked_Top;
                }
            }
        }

        /// <summary>
        /// Same as ScaleChangeValue_Top, for the Base icons and IsSolidLinked_Base.
        /// </summary>
        private void ScaleChangeValue_Base(string scale)
        {
            if (scale.Equals(nameof(TransformExpandConePageViewModel.IsSolidLinked_Base)))
            {
                if (_vm.IsSolidLinked_Base)
                {
                    disableIcon_Base.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked_Base.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked_Base.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));
                }
                else
                {
                    disableIcon_Base.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked_Base.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked_Base.Foreground = originalBrushSolidLinked_Base;
                }
            }
        }
        /// <summary>
        /// The new state comes from the icon colour, not from the flag: a white icon becomes
        /// linked, any other colour becomes unlinked. The toggle on the flag is then overwritten by
        /// the explicit assignment, so for example a white icon always ends with IsSolidLinked_Top
        /// true. If the foreground is not a SolidColorBrush, the click has no effect.
        /// </summary>
        private void SolidLinkedSymbolIcon_Top_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var scaleBrightness = SymbolIconSolidLinked_Top.Foreground as SolidColorBrush;
            if (scaleBrightness != null)
            {
                var scaleColor = scaleBrightness.Color;
                _vm.IsSolidLinked_Top = !_vm.IsSolidLinked_Top;
                if (scaleColor == originalBrushSolidLinked_Top.Color)
                {
                    disableIcon_Top.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked_Top.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked_Top.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));
                    _vm.IsSolidLinked_Top = true;
                }
                else
                {
                    disableIcon_Top.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked_Top.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked_Top.Foreground = originalBrushSolidLinked_Top;
                    _vm.IsSolidLinked_Top = false;
                }
            }
        }
        /// <summary>
        /// Mirror of the Top click handler for the Base icons and IsSolidLinked_Base.
        /// </summary>
        private void SolidLinkedSymbolIcon_Base_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var scaleBrightness = SymbolIconSolidLinked_Base.Foreground as SolidColorBrush;
            if (scaleBrightness != null)
            {
                var scaleColor = scaleBrightness.Color;
                _vm.IsSolidLinked_Base = !_vm.IsSolidLinked_Base;
                if (scaleColor == originalBrushSolidLinked_Base.Color)
                {
                    disableIcon_Base.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked_Base.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked_Base.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));
                    _vm.IsSolidLinked_Base = true;
                }
                else
                {
                    disableIcon_Base.Visibility = Visibility.Visible;
                    SymbolIconSolidLinked_Base.Visibility = Visibility.Hidden;
                    SymbolIconSolidLinked_Base.Foreground = originalBrushSolidLinked_Base;
                    _vm.IsSolidLinked_Base = false;
                }
            }
        }

        /// <summary>
        /// Marks the view model inactive and detaches it from the page's bindings.
        /// </summary>
        public void Dispose()
        {
            _vm.IsActive = false;
            this.DataContext = null;
        }

        //スライダーバーを操作した時にUndo/Redoを処理する
        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Runs in the reverse order of Slider_MouseDown: unlock first, then record the entry
            // against the snapshot taken on press.
            UndoUtils.UnLock();
            _vm.AddTransformUndoHistory();
        }
        private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((System.Windows.Controls.Slider)sender).Focus();
            // The snapshot is taken before the lock and before the slider value changes, so the
            // later entry spans the whole drag.
            _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
            UndoUtils.Lock();
        }

        #region イベント

        /// <summary>
        /// Only reacts when the handle belongs to this page's object and the tool is StructureSize;
        /// other ids, non-string ids and other tools are ignored.
        /// </summary>
        public override void OnHandleBeginDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {
            if (objid is string id && id == _vm.ObjectId)
            {
                if (toolType == CommonEnum.EntityHandleTool.StructureSize)
                {
                    _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
                    UndoUtils.Lock();
                }
            }
        }

        /// <summary>
        /// Closes the pair opened in OnHandleBeginDrag under the same id and tool checks, so a
        /// matching end without a begin still unlocks and adds an entry.
        /// </summary>
        public override void OnHandleEndDrag(object objid, CommonEnum.EntityHandleTool toolType)
        {
            if (objid is string id && id == _vm.ObjectId)
            {
                if (toolType == CommonEnum.EntityHandleTool.StructureSize)
                {
                    UndoUtils.UnLock();
                    _vm.AddTransformUndoHistory();
                }
            }
        }

        #endregion

        #region UIへの登録処理

        /// <summary>
        /// Passed to the view model in the constructor; it forwards straight to the base page's
        /// registration method, as UnUIregisterUndoAction does for unregistering.
        /// </summary>
        public void UIRegisterUndoAction()
        {
            SimUIRegisterUndoAction();
        }
        public void UnUIregisterUndoAction()
        {
            SimUnUIregisterUndoAction();
        }

        #endregion

    }
}
