/*
 * Code-behind for a structure transform panel that binds a freshly built view model and keeps a
 * linked/unlinked icon pair in step with its IsSolidLinked flag. A click on the icon flips the
 * flag, and a FlatScaleSelectedUpdate message re-syncs the icons from it. Presses on six sliders,
 * and StructureSize handle drags on the view model's own object, are bracketed by
 * CreateTransformUndoHistory plus UndoUtils.Lock at the start and UndoUtils.UnLock plus
 * AddTransformUndoHistory at the end, so each start must be matched by an end.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.ViewModels.Messager;
using LorviZa.Common.CommonEnum;
using LorviZa.ViewModels.Pages.Object.Structure;
using MessageToken = LorviZa.ViewModels.Messager.MessageToken;
using LorviZa.Utilities;
using LorviZa.Controls;
using System.Windows.Input;
using Brushes = System.Windows.Media.Brushes;
using LorviZa.Common;
using LorviZa.Models;
using System;

namespace LorviZa.Views.Pages.Object.Structure
{
    /// <summary>
    ///TransformExpandCylindarPage.xaml の相互作用ロジック
    /// </summary>
    public partial class TransformExpandCylinderPage : BasePage, IDisposable
    {
        private TransformExpandCylinderPageViewModel _vm;

        /// <summary>
        /// White brush shown on the linked icon while unlinked; the click handler also compares
        /// against its color to tell the current state.
        /// </summary>
        private SolidColorBrush? originalBrushSolidLinked;
        private Brush originalBrushSolidReset;
        public TransformExpandCylinderPage()
        {
            // DataContext is set before InitializeComponent so the XAML bindings find the view
            // model as they are created.
            _vm = new TransformExpandCylinderPageViewModel();
            DataContext = _vm;

            InitializeComponent();

            _vm.UIUndoAction = UIRegisterUndoAction;
            _vm.UnUIUndoAction = UnUIregisterUndoAction;
            Unloaded += TransformExpandCylinderPage_Unloaded;

            // IsInit stays true only while the icons are first synced from the view model's
            // starting IsSolidLinked value.
            _vm.IsInit = true;

            originalBrushSolidLinked = new SolidColorBrush(Colors.White);

            ScaleChangeValue(nameof(_vm.IsSolidLinked));

            _vm.IsInit = false;

            // The payload is a property name; ScaleChangeValue reacts only to IsSolidLinked and
            // ignores any other name.
            WeakReferenceMessenger.Default.Register<string, string>(this, LorviZa.ViewModels.Messager.MessageToken.FlatScaleSelectedUpdate, (o, m) =>
            {
                ScaleChangeValue(m);
            });

            // Every slider gets the same press/release pair, so the undo bracket applies whichever
            // one is dragged.
            SliderDivision.PreviewMouseDown += Slider_MouseDown;
            SliderDivision.PreviewMouseUp += Slider_MouseUp;
            SliderSolidX.PreviewMouseDown += Slider_MouseDown;
            SliderSolidX.PreviewMouseUp += Slider_MouseUp;
            SliderSolidY.PreviewMouseDown += Slider_MouseDown;
            SliderSolidY.PreviewMouseUp += Slider_MouseUp;
            SliderSolidZ.PreviewMouseDown += Slider_MouseDown;
            SliderSolidZ.PreviewMouseUp += Slider_MouseUp;
            SliderStartPos.PreviewMouseDown += Slider_MouseDown;
            SliderStartPos.PreviewMouseUp += Slider_MouseUp;
            SliderEndPos.PreviewMouseDown += Slider_MouseDown;
            SliderEndPos.PreviewMouseUp += Slider_MouseUp;

        }

        public void UIRegisterUndoAction()
        {
            SimUIRegisterUndoAction();
        }
        public void UnUIregisterUndoAction()
        {
            SimUnUIregisterUndoAction();
        }

        private void TransformExpandCylinderPage_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reverses Slider_MouseDown: the lock is released first, then the view model adds the
        /// history created at press.
        /// </summary>
        private void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            UndoUtils.UnLock();
            _vm.AddTransformUndoHistory();
        }

        /// <summary>
        /// Focus moves to the pressed slider, then the history is created before UndoUtils.Lock is
        /// taken.
        /// </summary>
        private void Slider_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ((Slider)sender).Focus();
            _vm.CreateTransformUndoHistory(TransformOperate.StructureProp);
            UndoUtils.Lock();
        }
        private void ScaleChangeValue(string scale)
        {
            // Linked hides the slashed icon and shows the linked icon in RGB 80,230,255; unlinked
            // shows the slashed icon and restores the white brush.
            if (scale.Equals(nameof(_vm.IsSolidLinked)))
            {
                if (_vm.IsSolidLinked)
                {
                    this.disableIcon.Visibility = Visibility.Collapsed;
                    this.SymbolIconSolidLinked.Visibility = Visibility.Visible;
                    this.SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
                }
                else
                {
                    this.disableIcon.Visibility = Visibility.Visible;
                    this.SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
                    this.SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
                }
            }
        }

        private void SolidLinkedSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A foreground that is not a SolidColorBrush makes the click do nothing.
            SolidColorBrush? symbolIconBrush = this.SymbolIconSolidLinked.Foreground as SolidColorBrush;
            if (symbolIconBrush != null)
            {
                Color symbolIconOriginalColor = symbolIconBrush.Color;
                // The final flag comes from the color branch below, not this toggle: a white icon
                // was unlinked and becomes true, any other color becomes false.
                _vm.IsSolidLinked = !_vm.IsSolidLinked;

                if (symbolIconOriginalColor == originalBrushSolidLinked.Color)
                {
                    this.disableIcon.Visibility = Visibility.Collapsed;
                    this.SymbolIconSolidLinked.Visibility = Visibility.Visible;
                    this.SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(80, 230, 255));
                    _vm.IsSolidLinked = true;
                }
                else
                {
                    this.disableIcon.Visibility = Visibility.Visible;
                    this.SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
                    this.SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
                    _vm.IsSolidLinked = false;
                }
            }
        }

        public void Dispose()
        {
            _vm.IsActive = false;
            DataContext = null;
        }

        /// <summary>
        /// Acts only for a string id equal to the view model's ObjectId and the StructureSize tool,
        /// matching OnHandleEndDrag so lock and unlock stay paired.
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
    }
}
