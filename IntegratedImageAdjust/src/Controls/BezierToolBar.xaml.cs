/*
 * Keeps one tool mode, SelectTools, as a dependency property whose change callback marks the
 * matching button Primary and the other three Secondary. Each tool-button click captures the
 * previous mode as an int, applies the new mode, and pushes an UndoPropertyValueList entry owned
 * by this control to UndoUtils. Loaded registers the control with WeakReferenceMessenger for
 * UndoHistory messages, and Unloaded removes it again. An incoming message owned by this instance
 * sets SelectTools back to the stored old or new value, and that assignment runs the change
 * callback to update the button highlights.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Models;
using LorviZa.Utilities;
using LorviZa.Views.Windows;

namespace LorviZa.Controls
{
    /// <summary>
    /// Interaction logic for BezierToolBar.xaml
    /// </summary>
    public partial class BezierToolBar : UserControl
    {
        /// <summary>
        /// Enable/Disable Undo button (待ちUndo)
        /// </summary>
        public static readonly DependencyProperty UndoEnableProperty =
            DependencyProperty.Register("UndoEnable", typeof(bool), typeof(BezierToolBar), new PropertyMetadata(false));
        public bool UndoEnable
        {
            get { return (bool)GetValue(UndoEnableProperty); }
            set { SetValue(UndoEnableProperty, value); }
        }

        /// <summary>
        /// Enable/Disable Redo button  (復旧Redo)
        /// </summary>
        public static readonly DependencyProperty RedoEnableProperty =
            DependencyProperty.Register("RedoEnable", typeof(bool), typeof(BezierToolBar), new PropertyMetadata(false));
        public bool RedoEnable
        {
            get { return (bool)GetValue(RedoEnableProperty); }
            set { SetValue(RedoEnableProperty, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BezierToolBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Select Selector, Bezier or Edit
        /// </summary>
        public static readonly DependencyProperty SelectToolsProperty =
            DependencyProperty.Register("SelectTools", typeof(SelectTools), typeof(BezierToolBar), new PropertyMetadata(SelectTools.None, SelectToolsPropertyChanged));
        public SelectTools SelectTools
        {
            get { return (SelectTools)GetValue(SelectToolsProperty); }
            set { SetValue(SelectToolsProperty, value); }
        }
        /// <summary>
        /// WPF calls this only when the value actually changes, so assigning the mode that is
        /// already active repaints nothing. e.NewValue is the boxed enum, so the type test filters
        /// out anything that is not a SelectTools value.
        /// </summary>
        private static void SelectToolsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tempObj = d as BezierToolBar;
            if (tempObj is not null)
            {
                var newValue = e.NewValue;
                if (newValue is not null && newValue is SelectTools)
                {
                    switch ((SelectTools)newValue)
                    {
                        // None leaves the buttons as they were, so the previously Primary button
                        // stays highlighted.
                        case SelectTools.None:
                            // Do nothing
                            break;
                        // In every named mode exactly one of the four buttons is Primary and the
                        // rest are Secondary.
                        case SelectTools.Selector:
                            tempObj.selectBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                            tempObj.bezierBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            tempObj.addBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            tempObj.substractBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            break;
                        case SelectTools.Bezier:
                            tempObj.selectBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            tempObj.bezierBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                            tempObj.addBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            tempObj.substractBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            break;
                        case SelectTools.Add:
                            tempObj.selectBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            tempObj.bezierBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            tempObj.addBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                            tempObj.substractBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            break;
                        case SelectTools.Subtract:
                            tempObj.selectBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            tempObj.bezierBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            tempObj.addBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
                            tempObj.substractBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
                            break;
                        // An enum value outside the four named cases changes no button appearance.
                        default:
                            // not handle
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// property to enable or disable Add cutout mode
        /// </summary>
        public static readonly DependencyProperty IsEnableAddProperty =
            DependencyProperty.Register("IsEnableAdd", typeof(bool), typeof(BezierToolBar), new PropertyMetadata(true));
        /// <summary>
        /// This is read only in UserControl_Loaded, so it must be set before the control loads.
        /// Changing it later does not show or hide the Add and Subtract buttons.
        /// </summary>
        public bool IsEnableAdd
        {
            get { return (bool)GetValue(IsEnableAddProperty); }
            set { SetValue(IsEnableAddProperty, value); }
        }

        public static readonly DependencyProperty IsEnableUndoRedoProperty =
            DependencyProperty.Register("IsEnableUndoRedo", typeof(bool), typeof(BezierToolBar), new PropertyMetadata(false));
        /// <summary>
        /// The default is false, so the Undo and Redo buttons are collapsed at load unless this is
        /// set to true beforehand. Like IsEnableAdd, it is checked only once, in Loaded.
        /// </summary>
        public bool IsEnableUndoRedo
        {
            get { return (bool)GetValue(IsEnableUndoRedoProperty); }
            set { SetValue(IsEnableUndoRedoProperty, value); }
        }

        /// <summary>
        /// oldVal is read before the assignment because afterwards SelectTools already holds the
        /// new mode. For example, switching from Bezier to Selector records old=(int)Bezier and
        /// new=Selector, and undoing restores Bezier. Clicking the tool that is already active
        /// still records an entry whose old and new values are equal. The key "BezierToolBar" is
        /// the name OnUndoCallback matches on.
        /// </summary>
        private void selectBtn_Click(object sender, RoutedEventArgs e)
        {
            var oldVal = (int)SelectTools;
            SelectTools = SelectTools.Selector;
            var history = new UndoPropertyValueList();
            var undo = UndoUtils.CreateUndoPropertyHistory(this, "BezierToolBar", oldVal, SelectTools);
            history.PropertyValues.Add(undo);
            history.OwnerUIParts = this;
            UndoUtils.Add(history);
        }

        /// <summary>
        /// This follows the same recording pattern as selectBtn_Click, with Bezier as the new mode.
        /// </summary>
        private void btnBezier_Click(object sender, RoutedEventArgs e)
        {
            var oldVal = (int)SelectTools;
            SelectTools = SelectTools.Bezier;
            var history = new UndoPropertyValueList();
            var undo = UndoUtils.CreateUndoPropertyHistory(this, "BezierToolBar", oldVal, SelectTools);
            history.PropertyValues.Add(undo);
            history.OwnerUIParts = this;
            UndoUtils.Add(history);
        }

        /// <summary>
        /// This follows the same recording pattern as selectBtn_Click, with Add as the new mode.
        /// </summary>
        private void addBtn_Click(object sender, RoutedEventArgs e)
        {
            var oldVal = (int)SelectTools;
            SelectTools = SelectTools.Add;
            var history = new UndoPropertyValueList();
            var undo = UndoUtils.CreateUndoPropertyHistory(this, "BezierToolBar", oldVal, SelectTools);
            history.PropertyValues.Add(undo);
            history.OwnerUIParts = this;
            UndoUtils.Add(history);
        }

        /// <summary>
        /// This follows the same recording pattern as selectBtn_Click, with Subtract as the new
        /// mode.
        /// </summary>
        private void substractBtn_Click(object sender, RoutedEventArgs e)
        {
            var oldVal = (int)SelectTools;
            SelectTools = SelectTools.Subtract;
            var history = new UndoPropertyValueList();
            var undo = UndoUtils.CreateUndoPropertyHistory(this, "BezierToolBar", oldVal, SelectTools);
            history.PropertyValues.Add(undo);
            history.OwnerUIParts = this;
            UndoUtils.Add(history);
        }

        /// <summary>
        /// Initial Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //WeakReferenceMessengerで登録受け取りの元でReferenceが設定され，undo時の呼び出しで使われる
            if (WeakReferenceMessenger.Default.IsRegistered<UndoHistory>(this) == false)
            {
                // The IsRegistered guard matters because Loaded can fire again when the control
                // re-enters the visual tree. The messenger rejects a second registration of the
                // same recipient for the same message type.
                WeakReferenceMessenger.Default.Register<UndoHistory>(this, (recipient, message) =>
                {
                    OnUndoCallback(recipient, message);
                });
            }
            // Selector is highlighted directly here because the assignment at the end of this
            // method does not run the change callback when the mode is already Selector.
            selectBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Primary;
            bezierBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
            addBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
            substractBtn.Appearance = Wpf.Ui.Common.ControlAppearance.Secondary;
            if (IsEnableAdd == false)
            {
                addBtn.Visibility = Visibility.Collapsed;
                substractBtn.Visibility = Visibility.Collapsed;
            }
            if (IsEnableUndoRedo == false)
            {
                undoBtn.Visibility = Visibility.Collapsed;
                redoBtn.Visibility = Visibility.Collapsed;
            }
            // This initial mode is set without going through a click handler, so no undo entry is
            // recorded for it.
            SelectTools = SelectTools.Selector;
        }

        private void UserControl_UnLoaded(object sender, RoutedEventArgs e) 
        {
            // After unloading, this instance no longer receives undo messages. A later Loaded
            // registers it again.
            WeakReferenceMessenger.Default.Unregister<UndoHistory>(this);
        }

        /// <summary>
        /// OnUndoCallback
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        private int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Every registered toolbar receives each UndoHistory message, so this owner check
            // ensures that only the instance that recorded the entry reacts. The method returns 0
            // on every path.
            if (message.OwnerUIParts != this)
            {
                return 0;
            }
            if (message is UndoPropertyValueList == true)
            {
                var list = message as UndoPropertyValueList;
                try 
                {
                    if (list is null)
                    {
                        throw new InvalidOperationException("BezierToolBar.cs OnUndoCallback history is null\n");
                    }
                    // Only entries keyed "BezierToolBar" are applied. When DataType equals its
                    // default the old value is restored, otherwise the new value. Assigning
                    // SelectTools here runs the change callback but adds no history, because only
                    // the click handlers record entries.
                    foreach (var val in list.PropertyValues)
                    {
                        if (val.PropertyName == "BezierToolBar")
                        {
                            if (list.DataType == default)
                            {
                                SelectTools = (SelectTools)val.OldValue.IntValue;
                            }
                            else
                            {
                                SelectTools = (SelectTools)val.NewValue.IntValue;
                            }
                        }
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // A false dialog result shuts the application down, while true or no result
                    // lets execution continue. The exception is logged after the dialog in both
                    // cases.
                    var dialogResult = UnexpectedErrorMessageWindow.ShowErrorDialogUnexpected(null, ErrorCode.C_UnexpectedFatalerrorErrorCode, LanguageUtils.GetLanguageText("GL_Continue"), LanguageUtils.GetLanguageText("GL_End"));
                    if (dialogResult.HasValue)
                    {
                        if (dialogResult == false)
                        {
                            Application.Current.Shutdown();
                        }
                    }

                    LogUtils.Error(ex);
                }
            }
            return 0;
        }

        /// <summary>
        /// Undo Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnUndoBtnClick(object sender, RoutedEventArgs e)
        {
            // Any restore of this toolbar's mode relies on the recorded entry reaching
            // OnUndoCallback through the messenger registration made in Loaded.
            UndoUtils.Undo();
        }

        /// <summary>
        /// Redo Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRedoBtnClick(object sender, RoutedEventArgs e)
        {
            // As with Undo, restoring the mode depends on OnUndoCallback receiving the redo
            // message through the messenger.
            UndoUtils.Redo();
        }
    }
}
