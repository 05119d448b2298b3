/*
 * Drives the black-level adjustment page, where polygon masks listed in a data grid are drawn on
 * the shared FmpBlackLevelPanel. Each polygon exists in three places, matched by guid: a row model
 * in viewModel.PolygonList, a saved record in BlAdjustData.PolygonDataList (DefaultPolygonData for
 * the auto-adjust row) and a panel shape. Handlers update these copies, redraw masks through
 * RefreshAllPolygon, raise the upload flag and add undo entries that OnUndoCallback replays.
 * UserControl_Loaded registers messenger handlers and starts marker, upload and line-width polling
 * loops, which Page_Unloaded stops through shared flags before clearing the undo history.
 */
using CommunityToolkit.Mvvm.Messaging;
using IIAController.Controller;
using GarvoLio;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.Service;
using LorviZa.Utilities;
using LorviZa.ViewModels;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Messager;
using LorviZa.Views.Windows;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Bitmap = System.Drawing.Bitmap;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpBlackLevel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpBlackLevel : BasePage
    {
        /// <summary>
        /// The values are stored as int in PolygonModel.Type and BlackLevelLocation.PolygonType, so
        /// their order must not change.
        /// </summary>
        private enum PolygonType
        {
            /// <summary>
            /// Custom is 0, EdgeBlending is 1 and AutoAdjust is 2. The page casts these to int to
            /// compare them with PolygonModel.Type and UndoFmpBlackLevelCustomPolygonItemInfo.Type,
            /// and casts BlackLevelLocation.PolygonType back to this enum when it rebuilds rows
            /// from saved data.
            /// </summary>
            Custom,
            EdgeBlending,
            AutoAdjust
        }

        /// <summary>
        /// These resource keys are looked up through LanguageUtils and compared with the text of
        /// the chosen cbxMode item, so the mode is recognised by its translated label rather than
        /// by its position in the list.
        /// </summary>
        private const string O_FMP_SolidPaint = "O_FMP_SolidPaint";
        private const string O_FMP_BrightnessShift = "O_FMP_BrightnessShift";
        private const string O_FMP_Filtering = "O_FMP_Filtering";

        /// <summary>
        /// The drawing panel is taken from the app's service container when the page object is
        /// built. Mask creation and removal, colours, Z order, point keys and canvas selection
        /// queries all go through this field.
        /// </summary>
        private FmpBlackLevelPanel fmpBlackLevelPanel = App.GetService<FmpBlackLevelPanel>();
        /// <summary>
        /// Created in the constructor and set as the DataContext. It holds the row list, the saved
        /// black-level data and the values bound to the sliders and combo boxes.
        /// </summary>
        private FmpBlackLevelViewModel viewModel;
        /// <summary>
        /// White brush that marks the unlinked state of the solid link icon. The link handler
        /// compares the icon's current colour with this brush's colour to decide which way to
        /// toggle, so unlinking must put this colour back on the icon.
        /// </summary>
        private SolidColorBrush originalBrushSolidLinked;
        /// <summary>
        /// Foreground of the solid reset icon as built by the XAML. It is saved so that mouse up
        /// can remove the highlight that mouse down applies.
        /// </summary>
        private Brush originalBrushSolidReset;
        /// <summary>
        /// Same role as originalBrushSolidLinked, for the brightness link icon.
        /// </summary>
        private SolidColorBrush originalBrushBrightnessLinked;
        /// <summary>
        /// Original foreground of the brightness reset icon, restored on mouse up.
        /// </summary>
        private Brush originalBrushBrightnessReset;

        /// <summary>
        /// Output object of the device shown in the right floating window, filled on load or by
        /// addAutoAdjust. When it is set and is not the current object, the message handlers return
        /// without acting. When it is null those guards let the call through, and the upload loop
        /// skips reading the image file.
        /// </summary>
        private FmpOutput? fmpOutputObject;
        /// <summary>
        /// These flags are shared with the background loops started in UserControl_Loaded.
        /// </summary>
        private volatile bool _uploadFlag = false;
        /// <summary>
        /// Stop flags for the marker, upload and line-width loops. Page_Unloaded sets them and
        /// UserControl_Loaded clears them before starting new loops. A loop sees the change only
        /// after its current sleep.
        /// </summary>
        private bool _isStopMarker = false;
        private bool _isStopUpload = false;
        private bool _isStopLineWidth = false;
        /// <summary>
        /// Last line width sent by SetLineWidthProcessMessages. A send happens only when the
        /// view-model width differs from it.
        /// </summary>
        private int _lineWidth = 0;
        /// <summary>
        /// True from preview mouse down to preview mouse up on the grid. Grid selection changes are
        /// recorded as undo entries only while it is true.
        /// </summary>
        private bool _isDataGridMouseClicking = false;
        /// <summary>
        /// Grid index captured at preview mouse down. History entries use it as the old index, and
        /// comparing it with the new index decides between UndoUtils.Add and UndoUtils.Update.
        /// </summary>
        private int _dataGridSelectedIndexMouseClicking = -1;
        /// <summary>
        /// Snapshot of the panel's selected element (type, guid, Bezier parent and point parent),
        /// taken before a grid click or a batch operation. Undo hands it to
        /// RestoreOldSelectedElement so that the canvas gets its earlier selection back.
        /// </summary>
        private FmpBlackLevelSelectedElementInformation selectedElementInformation = new FmpBlackLevelSelectedElementInformation();
        /// <summary>
        /// Red, green and blue values captured at the start of a colour slider drag. The
        /// drag-completed handlers compare them with the current values to decide whether an undo
        /// entry is needed, and store them as the old colour.
        /// </summary>
        private int _sliderRedDragStartValue = 0;
        private int _sliderGreenDragStartValue = 0;
        private int _sliderBlueDragStartValue = 0;
        /// <summary>
        /// True between DropDownOpened and DropDownClosed. The mode and method handlers record undo
        /// history only while it is set, so index changes made from code are not recorded.
        /// </summary>
        private bool _isDropDownOpened = false;
        /// <summary>
        /// Index the combo box had when its drop-down opened. It becomes the old value of the
        /// ModeIdx or FilteringMethod entry.
        /// </summary>
        private int _comboBoxSelectedIndexDropDownOpening = -1;
        /// <summary>
        /// Last strength and border width seen by their change handlers. Each new undo entry uses
        /// them as its old value. They are updated after recording, and also when a value is loaded
        /// while SliderChanging is set.
        /// </summary>
        private int _lastStrength = 1;
        private int _lastBorderWidth = 0;

        /// <summary>
        /// The value is mirrored to the panel so that it can show the updating state.
        /// </summary>
        private volatile bool _isUploadTaskExists = false;
        /// <summary>
        /// Writes go through this property so that the panel's own IsUploadTaskExists follows the
        /// field. The delete and edge-blending waits poll the backing field directly.
        /// </summary>
        private bool IsUploadTaskExists
        {
            get
            {
                return this._isUploadTaskExists;
            }

            // The upload loop runs on a thread-pool thread, so this setter, and the panel property
            // it writes, are reached from that thread.
            set
            {
                this._isUploadTaskExists = value;
                if (this.fmpBlackLevelPanel != null)
                {
                    this.fmpBlackLevelPanel.IsUploadTaskExists = value;
                }
            }
        }

        public FmpBlackLevel()
        {
            InitializeComponent();

            // Each page instance builds its own view model instead of taking one from the service
            // container.
            this.viewModel = new FmpBlackLevelViewModel();

            // DataContext is set while undo recording is locked, so that values pushed by the
            // bindings on first attach are not recorded as user edits.
            UndoUtils.Lock();

            this.DataContext = this.viewModel;

            UndoUtils.UnLock();

            // Both link icons start unlinked: the white brush is installed, the link symbol is
            // collapsed and the disabled icon is shown. BlackLevelSelectedChange later sets them
            // from the selected row's stored link state.
            originalBrushSolidLinked = new SolidColorBrush(Colors.White);
            this.SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
            this.disableIcon.Visibility = Visibility.Visible;
            this.SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
            // The reset icon's XAML foreground is saved here so that mouse up on the reset icon
            // can restore it.
            originalBrushSolidReset = this.SymbolIconSolidReset.Foreground;

            originalBrushBrightnessLinked = new SolidColorBrush(Colors.White);
            this.SymbolIconBrightnessLinked.Foreground = originalBrushBrightnessLinked;
            this.disableIconBrightness.Visibility = Visibility.Visible;
            this.SymbolIconBrightnessLinked.Visibility = Visibility.Collapsed;
            originalBrushBrightnessReset = this.SymbolIconBrightnessReset.Foreground;

            // These are the starting "old" values for the first Strength and BorderWidth undo
            // entries.
            _lastStrength = this.viewModel.Strength;
            // Without these seeds, the first Strength or BorderWidth entry would use the field
            // initialisers 1 and 0 as its old value.
            _lastBorderWidth = this.viewModel.BorderWidth;
        }

        /// <summary>
        /// Undoが押された場合のコールバック
        /// </summary>
        /// <param name="recipient">受信者</param>
        /// <param name="message">undo履歴</param>
        /// <returns>処理成否（成功：1、失敗：0）</returns>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            // Every page receives undo messages. Entries owned by another page are declined with
            // 0.
            if (message.OwnerUIParts != this)
            {
                return 0;
            }

            // History types are tested one after another with pattern matching. The first type
            // that matches handles the entry, and a type that no branch matches still falls
            // through to return 1.
            if (message is UndoPropertyValueList undoPropertyList)
            {
                try
                {
                    if (undoPropertyList == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }

                // An entry can carry several property values. They are replayed in list order, and
                // a property name that no case matches is passed over.
                foreach (UndoPropertyValue undoProperty in undoPropertyList.PropertyValues)
                {
                    switch (undoProperty.PropertyName)
                    {
                        // The list's DataType decides the direction for all of its properties:
                        // Undo restores OldValue and anything else applies NewValue.
                        case "IsAllEnable":
                            bool enable;
                            // BeforeData means an undo is being applied and OldValue is restored.
                            // Otherwise a redo applies NewValue.
                            if (undoPropertyList.DataType == HistoryType.Undo)
                            {
                                enable = undoProperty.OldValue.BoolValue;
                            }
                            else
                            {
                                enable = undoProperty.NewValue.BoolValue;
                            }
                            // The switch is set, not the view model, so that the Checked and
                            // Unchecked handlers run and rebuild the masks.
                            this.allEnable_tgSwitch.IsChecked = enable;
                            break;
                        case "SliderBrightness":
                            if (undoPropertyList.DataType == HistoryType.Undo)
                            {
                                this.viewModel.SliderBrightness = undoProperty.OldValue.IntValue;
                            }
                            else
                            {
                                this.viewModel.SliderBrightness = undoProperty.NewValue.IntValue;
                            }
                            break;
                        // The combo index is written, not the stored mode, so
                        // CbxMode_SelectionChanged keeps the visible panels, the row and the saved
                        // record in step.
                        case "ModeIdx":
                            if (undoPropertyList.DataType == HistoryType.Undo)
                            {
                                // Setting the combo index runs CbxMode_SelectionChanged. No new
                                // history is added because the drop-down is not open.
                                this.cbxMode.SelectedIndex = undoProperty.OldValue.IntValue;
                            }
                            else
                            {
                                this.cbxMode.SelectedIndex = undoProperty.NewValue.IntValue;
                            }
                            break;
                        // Link toggles are pure flips, so both undo and redo call the same handler
                        // with no event arguments.
                        case "SolidLinked":
                            SolidLinkedSymbolIcon_MouseLeftButtonDown(null, null);
                            break;
                        case "BrightnessLinked":
                            BrightnessLinkedSymbolIcon_MouseLeftButtonDown(null, null);
                            break;
                        case "FilteringMethod":
                            if (undoPropertyList.DataType == HistoryType.Undo)
                            {
                                // Setting the combo index runs CbxMethod_SelectionChanged. No new
                                // history is added because the drop-down is not open.
                                this.cbxMethod.SelectedIndex = undoProperty.OldValue.IntValue;
                            }
                            else
                            {
                                this.cbxMethod.SelectedIndex = undoProperty.NewValue.IntValue;
                            }
                            break;
                        case "Strength":
                            if (undoPropertyList.DataType == HistoryType.Undo)
                            {
                                this.viewModel.Strength = undoProperty.OldValue.IntValue;
                            }
                            else
                            {
                                this.viewModel.Strength = undoProperty.NewValue.IntValue;
                            }
                            break;
                        case "BorderWidth":
                            if (undoPropertyList.DataType == HistoryType.Undo)
                            {
                                this.viewModel.BorderWidth = undoProperty.OldValue.IntValue;
                            }
                            else
                            {
                                this.viewModel.BorderWidth = undoProperty.NewValue.IntValue;
                            }
                            break;
                    }
                }
            }
            else if (message is UndoFmpBlackLevelChangeSelectionHistory undoFmpBlackLevelChangeSelectionHistory)
            {
                try
                {
                    if (undoFmpBlackLevelChangeSelectionHistory == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }

                // Undo of a selection change only hands the pre-click canvas selection back to the
                // panel. Redo sets the grid index, which raises SelectionChanged and loads the row
                // into the controls. That handler adds history only while _isDataGridMouseClicking
                // is set.
                if (undoFmpBlackLevelChangeSelectionHistory.DataType == HistoryType.Undo)
                {
                    // Before done.

                    if (this.fmpBlackLevelPanel != null)
                    {
                        this.fmpBlackLevelPanel.RestoreOldSelectedElement(undoFmpBlackLevelChangeSelectionHistory.OldSelectedElementType, undoFmpBlackLevelChangeSelectionHistory.OldSelectedElementGuid, undoFmpBlackLevelChangeSelectionHistory.OldSelectedBezierPointParentGuid, undoFmpBlackLevelChangeSelectionHistory.PointParentPolygonGuid);
                    }
                }
                else
                {
                    // After done.
                    this.polygon_datagrid.SelectedIndex = undoFmpBlackLevelChangeSelectionHistory.NewItemIndex;
                }
            }
            else if (message is UndoFmpBlackLevelLayerUpHistory undoFmpBlackLevelLayerUpHistory)
            {
                try
                {
                    if (undoFmpBlackLevelLayerUpHistory == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }

                // Undoing a move up presses the down button in code, so DownBtn_Click moves
                // whichever row is currently selected. This depends on the moved row still being
                // the grid selection. The saved canvas selection is restored after the move.
                if (undoFmpBlackLevelLayerUpHistory.DataType == HistoryType.Undo)
                {
                    // Before done.

                    this.DownBtn.RaiseEvent(new RoutedEventArgs(PathButton.ClickEvent));

                    if (this.fmpBlackLevelPanel != null)
                    {
                        this.fmpBlackLevelPanel.RestoreOldSelectedElement(undoFmpBlackLevelLayerUpHistory.OldSelectedElementType, undoFmpBlackLevelLayerUpHistory.OldSelectedElementGuid, undoFmpBlackLevelLayerUpHistory.OldSelectedBezierPointParentGuid, undoFmpBlackLevelLayerUpHistory.PointParentPolygonGuid);
                    }
                }
                else
                {
                    // After done.
                    this.upBtn.RaiseEvent(new RoutedEventArgs(PathButton.ClickEvent));
                }
            }
            else if (message is UndoFmpBlackLevelLayerDownHistory undoFmpBlackLevelLayerDownHistory)
            {
                try
                {
                    if (undoFmpBlackLevelLayerDownHistory == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }

                // Mirror of the move-up case: the up button moves the selected row back, and then
                // the old canvas selection is restored.
                if (undoFmpBlackLevelLayerDownHistory.DataType == HistoryType.Undo)
                {
                    // Before done.

                    this.upBtn.RaiseEvent(new RoutedEventArgs(PathButton.ClickEvent));

                    if (this.fmpBlackLevelPanel != null)
                    {
                        this.fmpBlackLevelPanel.RestoreOldSelectedElement(undoFmpBlackLevelLayerDownHistory.OldSelectedElementType, undoFmpBlackLevelLayerDownHistory.OldSelectedElementGuid, undoFmpBlackLevelLayerDownHistory.OldSelectedBezierPointParentGuid, undoFmpBlackLevelLayerDownHistory.PointParentPolygonGuid);
                    }
                }
                else
                {
                    // After done.
                    this.DownBtn.RaiseEvent(new RoutedEventArgs(PathButton.ClickEvent));
                }
            }
            else if (message is UndoFmpBlackLevelAddCustomPolygonHistory undoFmpBlackLevelAddCustomPolygonHistory)
            {
                try
                {
                    if (undoFmpBlackLevelAddCustomPolygonHistory == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }

                // A newly added custom row goes to index 0, AddViewModelData's default position,
                // and its entry stores ModelIndex 0. Undo therefore deletes row 0 in Undo mode,
                // which records nothing.
                if (undoFmpBlackLevelAddCustomPolygonHistory.DataType == HistoryType.Undo)
                {
                    // Before done.

                    // カスタムポリゴン削除
                    this.DeleteCustomPolygon(ExecutionMode.Undo, 0);
                    // If removing the added row left nothing selected, the panel border is
                    // cleared.
                    if (this.polygon_datagrid.SelectedIndex == -1)
                    {
                        this.fmpBlackLevelPanel.ClearPolygonBorder();
                    }
                }
                else
                {
                    // After done.

                    // カスタムポリゴン追加
                    this.AddCustomPolygon(ExecutionMode.Redo, undoFmpBlackLevelAddCustomPolygonHistory.AddedItem);
                }
            }
            else if (message is UndoFmpBlackLevelChangeCustomPolygonEnableHistory undoFmpBlackLevelChangeCustomPolygonEnableHistory)
            {
                try
                {
                    if (undoFmpBlackLevelChangeCustomPolygonEnableHistory == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }

                // IsEnable is written to the row first, because SetCustomPolygonEnabled reads the
                // new state from the row model and does not take it as an argument.
                if (undoFmpBlackLevelChangeCustomPolygonEnableHistory.DataType == HistoryType.Undo)
                {
                    // Before done.

                    // カスタムポリゴン有効・無効の変更
                    viewModel.PolygonList[undoFmpBlackLevelChangeCustomPolygonEnableHistory.NewItemIndex].IsEnable = undoFmpBlackLevelChangeCustomPolygonEnableHistory.OldValue;
                    // Undo mode applies the state to the panel and the saved record without adding
                    // another history entry.
                    this.SetCustomPolygonEnabled(ExecutionMode.Undo, undoFmpBlackLevelChangeCustomPolygonEnableHistory.NewItemIndex);

                    if (this.fmpBlackLevelPanel != null)
                    {
                        this.fmpBlackLevelPanel.RestoreOldSelectedElement(undoFmpBlackLevelChangeCustomPolygonEnableHistory.OldSelectedElementType, undoFmpBlackLevelChangeCustomPolygonEnableHistory.OldSelectedElementGuid, undoFmpBlackLevelChangeCustomPolygonEnableHistory.OldSelectedBezierPointParentGuid, undoFmpBlackLevelChangeCustomPolygonEnableHistory.PointParentPolygonGuid);
                    }
                }
                else
                {
                    // After done.
                    this.polygon_datagrid.SelectedIndex = undoFmpBlackLevelChangeCustomPolygonEnableHistory.NewItemIndex;

                    // カスタムポリゴン有効・無効の変更
                    viewModel.PolygonList[undoFmpBlackLevelChangeCustomPolygonEnableHistory.NewItemIndex].IsEnable = undoFmpBlackLevelChangeCustomPolygonEnableHistory.NewValue;
                    // The row was selected just above, so the reapplied state acts on the row the
                    // user sees. Redo mode also skips history.
                    this.SetCustomPolygonEnabled(ExecutionMode.Redo, undoFmpBlackLevelChangeCustomPolygonEnableHistory.NewItemIndex);
                }
            }
            else if (message is UndoFmpBlackLevelDeleteCustomPolygonHistory undoFmpBlackLevelDeleteCustomPolygonHistory)
            {
                try
                {
                    if (undoFmpBlackLevelDeleteCustomPolygonHistory == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }

                // Undoing a delete reinserts the stored row at its old model and data indices.
                // AddCustomPolygon clones the stored record, so the history entry keeps an
                // untouched copy for a later redo.
                if (undoFmpBlackLevelDeleteCustomPolygonHistory.DataType == HistoryType.Undo)
                {
                    // Before done.

                    this.AddCustomPolygon(ExecutionMode.Undo, undoFmpBlackLevelDeleteCustomPolygonHistory.DeletedItem);

                    if (this.fmpBlackLevelPanel != null)
                    {
                        this.fmpBlackLevelPanel.RestoreOldSelectedElement(undoFmpBlackLevelDeleteCustomPolygonHistory.OldSelectedElementType, undoFmpBlackLevelDeleteCustomPolygonHistory.OldSelectedElementGuid, undoFmpBlackLevelDeleteCustomPolygonHistory.OldSelectedBezierPointParentGuid, undoFmpBlackLevelDeleteCustomPolygonHistory.PointParentPolygonGuid);
                    }
                }
                else
                {
                    // After done.
                    this.polygon_datagrid.SelectedIndex = undoFmpBlackLevelDeleteCustomPolygonHistory.DeletedItemIndex;
                    // Redo mode deletes the current grid selection, which was set from
                    // DeletedItemIndex on the line above.
                    this.DeleteCustomPolygon(ExecutionMode.Redo);
                }
            }
            else if (message is UndoFmpBlackLevelChangeColorsHistory undoFmpBlackLevelChangeColorsHistory)
            {
                try
                {
                    if (undoFmpBlackLevelChangeColorsHistory == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }

                // Entries that are not resets carry their colours in the view-model properties and
                // their Last* copies, and the change is then pushed with BlackLevelRGBChange.
                if (!undoFmpBlackLevelChangeColorsHistory.IsReset)
                {
                    // Reset以外

                    if (undoFmpBlackLevelChangeColorsHistory.DataType == HistoryType.Undo)
                    {
                        // Before done.

                        this.viewModel.IsPassiveFlg = true;

                        // The old colours go back to the solid or brightness set named in the
                        // entry. IsPassiveFlg is raised around these writes and lowered before the
                        // change is applied to the row.
                        if (undoFmpBlackLevelChangeColorsHistory.ColorType == FmpBlackLevelColorType.Solid)
                        {
                            this.viewModel.SolidPolygonRed = undoFmpBlackLevelChangeColorsHistory.OldRed;
                            this.viewModel.SolidPolygonGreen = undoFmpBlackLevelChangeColorsHistory.OldGreen;
                            this.viewModel.SolidPolygonBlue = undoFmpBlackLevelChangeColorsHistory.OldBlue;
                            // The Last* values are restored as well, because BlackLevelRGBChange
                            // reads them, not the slider values.
                            this.viewModel.LastSolidRed = undoFmpBlackLevelChangeColorsHistory.OldRed;
                            this.viewModel.LastSolidGreen = undoFmpBlackLevelChangeColorsHistory.OldGreen;
                            this.viewModel.LastSolidBlue = undoFmpBlackLevelChangeColorsHistory.OldBlue;
                        }
                        else
                        {
                            this.viewModel.BrightnessPolygonRed = undoFmpBlackLevelChangeColorsHistory.OldRed;
                            this.viewModel.BrightnessPolygonGreen = undoFmpBlackLevelChangeColorsHistory.OldGreen;
                            this.viewModel.BrightnessPolygonBlue = undoFmpBlackLevelChangeColorsHistory.OldBlue;
                            this.viewModel.LastBrightnessRed = undoFmpBlackLevelChangeColorsHistory.OldRed;
                            this.viewModel.LastBrightnessGreen = undoFmpBlackLevelChangeColorsHistory.OldGreen;
                            this.viewModel.LastBrightnessBlue = undoFmpBlackLevelChangeColorsHistory.OldBlue;
                        }

                        // Lowered before the push, so the apply step below runs with IsPassiveFlg
                        // false.
                        this.viewModel.IsPassiveFlg = false;

                        // The RGB channel recorded at drag end tells BlackLevelRGBChange which
                        // channel to push when the colours are not linked.
                        this.BlackLevelRGBChange(undoFmpBlackLevelChangeColorsHistory.RGB);
                    }
                    else
                    {
                        // After done.

                        this.viewModel.IsPassiveFlg = true;

                        if (undoFmpBlackLevelChangeColorsHistory.ColorType == FmpBlackLevelColorType.Solid)
                        {
                            this.viewModel.SolidPolygonRed = undoFmpBlackLevelChangeColorsHistory.NewRed;
                            this.viewModel.SolidPolygonGreen = undoFmpBlackLevelChangeColorsHistory.NewGreen;
                            this.viewModel.SolidPolygonBlue = undoFmpBlackLevelChangeColorsHistory.NewBlue;
                            this.viewModel.LastSolidRed = undoFmpBlackLevelChangeColorsHistory.NewRed;
                            this.viewModel.LastSolidGreen = undoFmpBlackLevelChangeColorsHistory.NewGreen;
                            this.viewModel.LastSolidBlue = undoFmpBlackLevelChangeColorsHistory.NewBlue;
                        }
                        else
                        {
                            this.viewModel.BrightnessPolygonRed = undoFmpBlackLevelChangeColorsHistory.NewRed;
                            this.viewModel.BrightnessPolygonGreen = undoFmpBlackLevelChangeColorsHistory.NewGreen;
                            this.viewModel.BrightnessPolygonBlue = undoFmpBlackLevelChangeColorsHistory.NewBlue;
                            this.viewModel.LastBrightnessRed = undoFmpBlackLevelChangeColorsHistory.NewRed;
                            this.viewModel.LastBrightnessGreen = undoFmpBlackLevelChangeColorsHistory.NewGreen;
                            this.viewModel.LastBrightnessBlue = undoFmpBlackLevelChangeColorsHistory.NewBlue;
                        }

                        this.viewModel.IsPassiveFlg = false;

                        // Redo follows the same path with the New values and the recorded channel.
                        this.BlackLevelRGBChange(undoFmpBlackLevelChangeColorsHistory.RGB);
                    }
                }
                else
                {
                    // Resetの時はSliderのValueChangedイベントで処理するのでここではSliderのValueのみセットする

                    if (undoFmpBlackLevelChangeColorsHistory.DataType == HistoryType.Undo)
                    {
                        // Before done.

                        if (undoFmpBlackLevelChangeColorsHistory.ColorType == FmpBlackLevelColorType.Solid)
                        {
                            this.SliderSolidRed.Value = undoFmpBlackLevelChangeColorsHistory.OldRed;
                            this.SliderSolidGreen.Value = undoFmpBlackLevelChangeColorsHistory.OldGreen;
                            this.SliderSolidBlue.Value = undoFmpBlackLevelChangeColorsHistory.OldBlue;
                        }
                        else
                        {
                            this.SliderBrightnessRed.Value = undoFmpBlackLevelChangeColorsHistory.OldRed;
                            this.SliderBrightnessGreen.Value = undoFmpBlackLevelChangeColorsHistory.OldGreen;
                            this.SliderBrightnessBlue.Value = undoFmpBlackLevelChangeColorsHistory.OldBlue;
                        }
                    }
                    else
                    {
                        // After done.

                        if (undoFmpBlackLevelChangeColorsHistory.ColorType == FmpBlackLevelColorType.Solid)
                        {
                            this.SliderSolidRed.Value = undoFmpBlackLevelChangeColorsHistory.NewRed;
                            this.SliderSolidGreen.Value = undoFmpBlackLevelChangeColorsHistory.NewGreen;
                            this.SliderSolidBlue.Value = undoFmpBlackLevelChangeColorsHistory.NewBlue;
                        }
                        else
                        {
                            this.SliderBrightnessRed.Value = undoFmpBlackLevelChangeColorsHistory.NewRed;
                            this.SliderBrightnessGreen.Value = undoFmpBlackLevelChangeColorsHistory.NewGreen;
                            this.SliderBrightnessBlue.Value = undoFmpBlackLevelChangeColorsHistory.NewBlue;
                        }
                    }
                }

            }
            else if (message is UndoFmpBlackLevelBatchChangePolygonsHistory undoFmpBlackLevelBatchChangePolygonsHistory)
            {
                try
                {
                    if (undoFmpBlackLevelBatchChangePolygonsHistory == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return 0;
                }

                // A batch entry holds DeletedItems and AddedItems. Undo removes the added rows,
                // reinserts the deleted data records, rebuilds their rows and shapes, then
                // refreshes once. Redo does the reverse, or calls the panel's Reset for a reset
                // entry.
                if (undoFmpBlackLevelBatchChangePolygonsHistory.DataType == HistoryType.Undo)
                {
                    // Before done.

                    // AddedItemsに追加されたItemを削除
                    // AddedItemsのItemを[ModelIndex, PolygonsIndex]の降順で削除指示
                    foreach (UndoFmpBlackLevelCustomPolygonItemInfo item in undoFmpBlackLevelBatchChangePolygonsHistory.AddedItems.OrderByDescending(n => n.ModelIndex))
                    {
                        // Descending ModelIndex order means each removal only shifts rows below
                        // it, so the indices of rows still to be removed stay correct. For items
                        // at 1 and 3, row 3 goes first and row 1 is still at index 1.
                        DeleteCustomPolygon(ExecutionMode.Custom, item.ModelIndex);
                    }

                    // DeletedItemsに追加したItemを再生成
                    // PolygonDataListへの挿入の為に、削除した順に復元しなければならない
                    // DeletedItemsのItemを[DataIndex]の昇順で反映
                    foreach (UndoFmpBlackLevelCustomPolygonItemInfo item in undoFmpBlackLevelBatchChangePolygonsHistory.DeletedItems.OrderBy(n => n.DataIndex))
                    {
                        // Records go back in ascending DataIndex order so that each lands at its
                        // old index. From A, B, C, D with B (1) and D (3) deleted, the list is A,
                        // C. Inserting B at 1 gives A, B, C, and D at 3 gives A, B, C, D. The
                        // clone keeps the history copy separate for the next redo.
                        if (item.Data != null)
                        {
                            // ディープコピーして追加する
                            viewModel.BlAdjustData.PolygonDataList.Insert(item.DataIndex, item.Data.DeepClone());
                        }
                    }

                    // DeletedItemsのItemを[ModelIndex]の昇順で反映
                    foreach (UndoFmpBlackLevelCustomPolygonItemInfo item in undoFmpBlackLevelBatchChangePolygonsHistory.DeletedItems.OrderBy(n => n.ModelIndex))
                    {
                        // AutoAdjust rows have no entry in PolygonDataList and are rebuilt through
                        // addAutoAdjust instead.
                        if (item.Type == (int)PolygonType.AutoAdjust)
                        {
                            // An AutoAdjust item has no data record, so addAutoAdjust rebuilds its
                            // row and passes the stored guid and enable flag.
                            this.addAutoAdjust(item.Enable, item.Guid);
                        }
                        else
                        {
                            // The record for item.Guid was reinserted above, so AddViewModelData
                            // finds it by guid and fills the row's mode, colours, Z order and
                            // flags from it.
                            AddViewModelData((PolygonType)item.Type, item.Guid, item.ModelIndex, true);

                            BlackLevelLocation? location = item.Data;
                            if (location != null)
                            {
                                // The stored chip coordinates are copied into new Point
                                // collections for the points, the original points, the control
                                // points and their originals, which the panel takes as separate
                                // lists.
                                ObservableCollection<Point> points = new ObservableCollection<Point>();
                                foreach (var chip in location.PointCollection)
                                {
                                    Point point = new Point { X = chip.X, Y = chip.Y };
                                    points.Add(point);
                                }

                                ObservableCollection<Point> pointsOri = new ObservableCollection<Point>();
                                foreach (var chip in location.PointCollectionOri)
                                {
                                    Point point = new Point { X = chip.X, Y = chip.Y };
                                    pointsOri.Add(point);
                                }

                                ObservableCollection<Point> controls = new ObservableCollection<Point>();
                                foreach (var chip in location.ContrlPointCollection)
                                {
                                    Point point = new Point { X = chip.X, Y = chip.Y };
                                    controls.Add(point);
                                }

                                ObservableCollection<Point> controlsOri = new ObservableCollection<Point>();
                                foreach (var chip in location.ContrlPointCollectionOri)
                                {
                                    Point point = new Point { X = chip.X, Y = chip.Y };
                                    controlsOri.Add(point);
                                }

                                // The stored point keys are passed back so that the panel's
                                // per-point identities match those recorded before the delete.
                                this.fmpBlackLevelPanel.LoadAddPolygon(location.Guid, location.Zindex, points, pointsOri, controls, controlsOri, location.Left, location.Top, location.IsChecked, item.PointKeys);
                            }
                        }
                    }

                    // The full redraw happens once, after all rows exist, and its true argument
                    // requests a new upload.
                    this.RefreshAllPolygon("", true);

                    // Adding is disabled once 99 non-EdgeBlending rows exist. Otherwise it follows
                    // the overall enable switch.
                    if (viewModel.PolygonList.Where(x => x.Type != (int)PolygonType.EdgeBlending).ToList().Count >= 99)
                    {
                        // 閾値になった場合
                        viewModel.AddPolygonBtnEnable = false;
                    }
                    else if (viewModel.IsAllEnable)
                    {
                        // 閾値未満

                        // 全体表示が有効の場合
                        viewModel.AddPolygonBtnEnable = true;
                    }
                    else
                    {
                        // 全体表示が無効の場合
                        viewModel.AddPolygonBtnEnable = false;
                    }

                    // The canvas selection is restored after all rows exist again, since it may
                    // refer to a polygon or point that was just recreated.
                    this.fmpBlackLevelPanel.RestoreOldSelectedElement(undoFmpBlackLevelBatchChangePolygonsHistory.OldSelectedElementType, undoFmpBlackLevelBatchChangePolygonsHistory.OldSelectedElementGuid, undoFmpBlackLevelBatchChangePolygonsHistory.OldSelectedBezierPointParentGuid, undoFmpBlackLevelBatchChangePolygonsHistory.PointParentPolygonGuid);

                    // Isload is cleared after the rows are restored, so that the next load of the
                    // panel adds the AutoAdjust row again.
                    viewModel.BlAdjustData.BlSetting.Isload = false;
                }
                else
                {
                    // After done.

                    if (undoFmpBlackLevelBatchChangePolygonsHistory.OperationType == FmpBlackLevelBatchChangePolygonsOperationType.Reset)
                    {
                        // Redo of a full reset asks the panel to reset again instead of deleting
                        // rows one by one.
                        this.fmpBlackLevelPanel.Reset();
                    }
                    else
                    {
                        // DeletedItemsに追加したItemを削除
                        // DeletedItemsのItemを[ModelIndex, PolygonsIndex]の降順で削除指示
                        foreach (UndoFmpBlackLevelCustomPolygonItemInfo item in undoFmpBlackLevelBatchChangePolygonsHistory.DeletedItems.OrderByDescending(n => n.ModelIndex))
                        {
                            // Custom mode skips the per-row redraw, button update and history, so
                            // the batch does those once at the end.
                            DeleteCustomPolygon(ExecutionMode.Custom, item.ModelIndex);
                        }

                        // With nothing selected after the deletes, no polygon border should remain
                        // on the panel.
                        if (this.polygon_datagrid.SelectedIndex == -1)
                        {
                            this.fmpBlackLevelPanel.ClearPolygonBorder();
                        }

                        // AddedItemsに追加したItemを再生成
                        // PolygonDataListへの挿入の為に、削除した順に復元しなければならない
                        // AddedItemsのItemを[DataIndex]の昇順で反映
                        foreach (UndoFmpBlackLevelCustomPolygonItemInfo item in undoFmpBlackLevelBatchChangePolygonsHistory.AddedItems.OrderBy(n => n.DataIndex))
                        {
                            if (item.Data != null)
                            {
                                // Redo inserts the stored record object itself, not a clone, so
                                // afterwards the live list and the history entry refer to the same
                                // record.
                                viewModel.BlAdjustData.PolygonDataList.Insert(item.DataIndex, item.Data);
                            }
                        }

                        // AddedItemsのItemを[ModelIndex]の昇順で反映
                        foreach (UndoFmpBlackLevelCustomPolygonItemInfo item in undoFmpBlackLevelBatchChangePolygonsHistory.AddedItems.OrderBy(n => n.ModelIndex))
                        {
                            // Ascending ModelIndex order puts each row back at its recorded index,
                            // with lower rows already in place before higher ones go in.
                            AddViewModelData((PolygonType)item.Type, item.Guid, item.ModelIndex, true);
                            BlackLevelLocation? location = item.Data;
                            if (location != null)
                            {
                                ObservableCollection<Point> points = new ObservableCollection<Point>();
                                foreach (var chip in location.PointCollection)
                                {
                                    Point point = new Point { X = chip.X, Y = chip.Y };
                                    points.Add(point);
                                }

                                ObservableCollection<Point> pointsOri = new ObservableCollection<Point>();
                                foreach (var chip in location.PointCollectionOri)
                                {
                                    Point point = new Point { X = chip.X, Y = chip.Y };
                                    pointsOri.Add(point);
                                }

                                ObservableCollection<Point> controls = new ObservableCollection<Point>();
                                foreach (var chip in location.ContrlPointCollection)
                                {
                                    Point point = new Point { X = chip.X, Y = chip.Y };
                                    controls.Add(point);
                                }

                                ObservableCollection<Point> controlsOri = new ObservableCollection<Point>();
                                foreach (var chip in location.ContrlPointCollectionOri)
                                {
                                    Point point = new Point { X = chip.X, Y = chip.Y };
                                    controlsOri.Add(point);
                                }

                                this.fmpBlackLevelPanel.LoadAddPolygon(location.Guid, location.Zindex, points, pointsOri, controls, controlsOri, location.Left, location.Top, location.IsChecked, item.PointKeys);
                            }
                        }

                        // One redraw and upload request once the added rows and shapes are back.
                        this.RefreshAllPolygon("", true);

                        // Adding is disabled once 99 non-EdgeBlending rows exist. Otherwise it
                        // follows the overall enable switch.
                        if (viewModel.PolygonList.Where(x => x.Type != (int)PolygonType.EdgeBlending).ToList().Count >= 99)
                        {
                            // 閾値になった場合
                            viewModel.AddPolygonBtnEnable = false;
                        }
                        else if (viewModel.IsAllEnable)
                        {
                            // 閾値未満

                            // 全体表示が有効の場合
                            viewModel.AddPolygonBtnEnable = true;
                        }
                        else
                        {
                            // 全体表示が無効の場合
                            viewModel.AddPolygonBtnEnable = false;
                        }
                    }
                }
            }

            // Reached for every entry owned by this page, whichever branch ran.
            return 1;
        }

        /// <summary>
        /// 有効チェックボックス
        /// </summary>
        private void isEnable_chk_Click(object sender, RoutedEventArgs e)
        {
            // The grid selection is used as the target, so the checkbox acts on the selected row.
            this.SetCustomPolygonEnabled(ExecutionMode.Action, this.polygon_datagrid.SelectedIndex);
        }

        /// <summary>
        /// カスタムポリゴンの有効・無効の切替
        /// </summary>
        /// <param name="executionMode">実行モード</param>
        /// <param name="index">カスタムポリゴンのインデックス</param>
        private void SetCustomPolygonEnabled(ExecutionMode executionMode, int index)
        {
            // With no selection, the click changes nothing and records no history.
            if (index != -1)
            {
                // index must be a valid row. The row's IsEnable already holds the new state when
                // this runs, because the checkbox binding or OnUndoCallback sets it beforehand.
                PolygonModel model = viewModel.PolygonList[index];
                String guid = model.Guid;

                //選択したポリゴンをChange
                viewModel.ControlEnable = model.IsEnable;
                // The panel mask follows the row's new state before the saved records are updated.
                this.fmpBlackLevelPanel.SetMaskEnable(guid, model.IsEnable, true);
                // The AutoAdjust row keeps its state in DefaultPolygonData, not PolygonDataList,
                // so it is the only row marked selected there.
                if (model.Type == (int)PolygonType.AutoAdjust)
                {
                    // For AutoAdjust, the checkbox state goes to DefaultPolygonData.IsChecked,
                    // which AddViewModelData reads back whenever it rebuilds this row.
                    viewModel.BlAdjustData.DefaultPolygonData.IsChecked = model.IsEnable;
                    viewModel.BlAdjustData.DefaultPolygonData.Selected = true;
                    foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                    {
                        loc.Selected = false;
                    }
                }
                else
                {
                    foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                    {
                        if (loc.Guid == guid)
                        {
                            loc.IsChecked = model.IsEnable;
                            loc.Selected = true;
                        }
                        else
                        {
                            loc.Selected = false;
                        }
                    }
                    viewModel.BlAdjustData.DefaultPolygonData.Selected = false;
                }

                // Disabling the row clears the selection and controls. Enabling it focuses the
                // panel and refreshes the projected marker for this polygon.
                if (!model.IsEnable)
                {
                    // SetBlank clears the grid selection, so the disabled row is no longer
                    // selected and the edit controls go inactive.
                    this.SetBlank();
                }
                else
                {
                    this.fmpBlackLevelPanel.Focus();
                    // The marker loop takes this guid from the queue and sends the projected
                    // marker from its own thread.
                    WeakReferenceMessenger.Default.Send(guid, MessageToken.BlackLevelUpdateMarker);
                }

                // Only a direct user click records history. Undo and Redo replays fall through
                // without adding an entry.
                if (executionMode == ExecutionMode.Action)
                {
                    // Undoに追加
                    UndoFmpBlackLevelChangeCustomPolygonEnableHistory undoFmpBlackLevelChangeCustomPolygonEnableHistory = new UndoFmpBlackLevelChangeCustomPolygonEnableHistory();
                    undoFmpBlackLevelChangeCustomPolygonEnableHistory.OwnerUIParts = this;
                    // The checkbox has already flipped IsEnable through its binding, so the old
                    // value is its negation.
                    undoFmpBlackLevelChangeCustomPolygonEnableHistory.OldValue = !model.IsEnable;
                    undoFmpBlackLevelChangeCustomPolygonEnableHistory.NewValue = model.IsEnable;
                    // The old index is the grid selection from before the click, captured at
                    // preview mouse down.
                    undoFmpBlackLevelChangeCustomPolygonEnableHistory.OldItemIndex = this._dataGridSelectedIndexMouseClicking;
                    undoFmpBlackLevelChangeCustomPolygonEnableHistory.OldSelectedElementType = this.selectedElementInformation.SelectedElementType;
                    undoFmpBlackLevelChangeCustomPolygonEnableHistory.OldSelectedElementGuid = this.selectedElementInformation.SelectedElementGuid;
                    undoFmpBlackLevelChangeCustomPolygonEnableHistory.OldSelectedBezierPointParentGuid = this.selectedElementInformation.BezierPointParentGuid;
                    undoFmpBlackLevelChangeCustomPolygonEnableHistory.PointParentPolygonGuid = this.selectedElementInformation.PointParentPolygonGuid;
                    // NewItemIndex is the row that was toggled. Undo and redo both use it to find
                    // the row again.
                    undoFmpBlackLevelChangeCustomPolygonEnableHistory.NewItemIndex = index;

                    // If the same click also changed the grid selection, SelectionChanged has
                    // already recorded a history entry. This entry then goes through
                    // UndoUtils.Update instead of Add.
                    if (undoFmpBlackLevelChangeCustomPolygonEnableHistory.OldItemIndex == undoFmpBlackLevelChangeCustomPolygonEnableHistory.NewItemIndex)
                    {
                        UndoUtils.Add(undoFmpBlackLevelChangeCustomPolygonEnableHistory);
                    }
                    else
                    {
                        UndoUtils.Update(undoFmpBlackLevelChangeCustomPolygonEnableHistory);
                    }
                }
            }
        }

        /// <summary>
        /// deleteボタン
        /// </summary>
        private void delete_btn_Click(object sender, RoutedEventArgs e)
        {
            ProgressBarWindow.ShowDialog(null, (() =>
            {
                // The delete waits behind a progress dialog until any running upload finishes, so
                // that the polygon is not removed while its image is being built.
                while (_isUploadTaskExists)
                {
                }
            }), "", "", false, "", null);

            // The delete runs after the wait dialog returns and acts on the row that is selected
            // at that moment.
            this.DeleteCustomPolygon(ExecutionMode.Action);
        }

        /// <summary>
        /// カスタムポリゴン削除
        /// </summary>
        /// <param name="executionMode">実行モード</param>
        /// <param name="deleteIdx">削除対象のインデックス</param>
        private void DeleteCustomPolygon(ExecutionMode executionMode, int deleteIdx = -1)
        {
            // Guid of the row to redraw from after the delete. Left empty, RefreshAllPolygon
            // redraws every row.
            string focusGuid = "";
            string deletedPolygonGuid = "";

            // For Action and Redo, the target is the current grid selection. For Undo and Custom,
            // the caller's deleteIdx is used as given.
            if (executionMode == ExecutionMode.Action || executionMode == ExecutionMode.Redo)
            {
                // 通常の削除操作
                deleteIdx = this.polygon_datagrid.SelectedIndex;
            }

            // 削除するポリゴンの情報を保持して、Undoで戻せるようにしておく
            int deletedPolygonType = -1;
            // These values describe the removed row and record. They go into the undo entry when
            // the mode is Action.
            bool deletedPolygonElementIsEnable = false;
            BlackLevelLocation? deletedPolygonData = null;
            int deletedPolygonDataIndex = -1;
            List<string>? deletedPolygonPointKeys = null;

            // The next selection is chosen before removal. With rows R0 to R3 and R1 deleted, R2
            // (index 2) is selected and becomes index 1 after RemoveAt. Deleting R3 selects R2.
            // Deleting the only row clears the selection and disables the controls. Action and
            // Redo need a selected row, since deleteIdx then indexes PolygonList below.
            if (executionMode == ExecutionMode.Action || executionMode == ExecutionMode.Redo)
            {
                // 次に選択すべきインデックスを求める
                if (deleteIdx < this.polygon_datagrid.Items.Count - 1)
                {
                    // Changing SelectedIndex raises SelectionChanged, which loads the newly chosen
                    // row into the controls before the old row is removed.
                    this.polygon_datagrid.SelectedIndex = this.polygon_datagrid.SelectedIndex + 1;
                }
                else if (deleteIdx > 0)
                {
                    this.polygon_datagrid.SelectedIndex = this.polygon_datagrid.SelectedIndex - 1;
                }
                else
                {
                    this.polygon_datagrid.SelectedIndex = -1;
                    viewModel.ControlEnable = false;
                }

                // focusGuid names the row that is selected after the delete, so RefreshAllPolygon
                // redraws from that row upward.
                if (this.polygon_datagrid.SelectedIndex != -1)
                {
                    // The guid is kept rather than the index, since rows after deleteIdx move down
                    // by one when the deleted row is removed.
                    focusGuid = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Guid;
                }
            }
            else if (executionMode == ExecutionMode.Undo)
            {
                // カスタムポリゴン追加をUndo

                // UndoにてItemが追加済みなのでCountが0であることはないがレアケースの為判定する
                if (this.polygon_datagrid.Items.Count == 1)
                {
                    // 先頭にEdgeBlendingまたは、AutoAdjustがある
                    viewModel.ControlEnable = false;
                }
                else
                {
                    // In Undo mode deleteIdx is 0 here, so deleteIdx + 1 is the row that moves to
                    // the top once the added row is removed.
                    focusGuid = viewModel.PolygonList[deleteIdx + 1].Guid;
                }
            }
            else
            {
                // カスタムポリゴン削除をRedo
                if (this.polygon_datagrid.Items.Count == 1)
                {
                    // 先頭にEdgeBlendingまたは、AutoAdjustがある
                    viewModel.ControlEnable = false;
                }
            }

            // 削除対象のPolygonのGUIDを取得
            deletedPolygonGuid = viewModel.PolygonList[deleteIdx].Guid;

            // Point keys must be read before RemoveUIElement drops the shape from the panel. Undo
            // hands them back to LoadAddPolygon.
            if (executionMode == ExecutionMode.Action)
            {
                // Undo時のPointKeysを収集
                deletedPolygonPointKeys = this.fmpBlackLevelPanel.GetPolygonPointKeys(deletedPolygonGuid);
            }

            // ポリゴン削除
            this.fmpBlackLevelPanel.RemoveUIElement(deletedPolygonGuid);
            // The model is kept before RemoveAt so that its type and enable state can still be
            // read for the undo entry.
            PolygonModel polygonModel = viewModel.PolygonList.ElementAt(deleteIdx);
            // Deleting the default row sets Isload, so that LoadpolygonToPanel does not add it
            // back on the next load.
            if (polygonModel.Name == PolygonModel.ListItem_Default)
            {
                viewModel.BlAdjustData.BlSetting.Isload = true;
            }

            // The row leaves PolygonList here. For Action and Redo, the grid selection was moved
            // off it above.
            viewModel.PolygonList.RemoveAt(deleteIdx);
            deletedPolygonType = polygonModel.Type;
            deletedPolygonElementIsEnable = polygonModel.IsEnable;

            // The matching data record is detached along with the row. Its object and index are
            // kept for the undo entry.
            foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
            {
                if (loc.Guid == deletedPolygonGuid)
                {
                    // The record object itself is kept, not a copy. Undo clones it when
                    // reinserting.
                    deletedPolygonData = loc;
                    deletedPolygonDataIndex = viewModel.BlAdjustData.PolygonDataList.IndexOf(loc);
                    // The loop breaks right after removing, so the enumeration does not continue
                    // over the changed list.
                    viewModel.BlAdjustData.PolygonDataList.RemoveAt(deletedPolygonDataIndex);
                    break;
                }
            }

            // Custom mode is used by batch operations, which refresh once and record their own
            // history after all rows are changed.
            if (executionMode != ExecutionMode.Custom)
            {
                // ポリゴンを一括反映しない場合の処理

                this.RefreshAllPolygon(focusGuid, true);

                // Adding is disabled once 99 non-EdgeBlending rows exist. Otherwise it follows the
                // overall enable switch.
                if (viewModel.PolygonList.Where(x => x.Type != (int)PolygonType.EdgeBlending).ToList().Count >= 99)
                {
                    // 閾値になった場合
                    viewModel.AddPolygonBtnEnable = false;
                }
                else if (viewModel.IsAllEnable)
                {
                    // 閾値未満

                    // 全体表示が有効の場合
                    viewModel.AddPolygonBtnEnable = true;
                }
                else
                {
                    // 全体表示が無効の場合
                    viewModel.AddPolygonBtnEnable = false;
                }

                // Only the user's delete records history. Undo and Redo replays skip this block,
                // and Custom mode never reaches it.
                if (executionMode == ExecutionMode.Action)
                {
                    // Undo用に削除対象のポリゴンを保持しておく

                    // Undoに追加
                    UndoFmpBlackLevelDeleteCustomPolygonHistory undoFmpBlackLevelDeleteCustomPolygonHistory = new UndoFmpBlackLevelDeleteCustomPolygonHistory();
                    undoFmpBlackLevelDeleteCustomPolygonHistory.OwnerUIParts = this;
                    // ModelIndex and DataIndex are the positions before removal, which undo needs
                    // to put the row and record back in the same places.
                    undoFmpBlackLevelDeleteCustomPolygonHistory.DeletedItem = new UndoFmpBlackLevelCustomPolygonItemInfo
                    {
                        Guid = deletedPolygonGuid,
                        Type = deletedPolygonType,
                        Enable = deletedPolygonElementIsEnable,
                        ModelIndex = deleteIdx,
                        Data = deletedPolygonData,
                        DataIndex = deletedPolygonDataIndex,
                        PointKeys = deletedPolygonPointKeys
                    };
                    // The old index comes from the last grid click, captured at preview mouse
                    // down.
                    undoFmpBlackLevelDeleteCustomPolygonHistory.OldItemIndex = this._dataGridSelectedIndexMouseClicking;
                    undoFmpBlackLevelDeleteCustomPolygonHistory.OldSelectedElementType = this.selectedElementInformation.SelectedElementType;
                    undoFmpBlackLevelDeleteCustomPolygonHistory.OldSelectedElementGuid = this.selectedElementInformation.SelectedElementGuid;
                    undoFmpBlackLevelDeleteCustomPolygonHistory.OldSelectedBezierPointParentGuid = this.selectedElementInformation.BezierPointParentGuid;
                    undoFmpBlackLevelDeleteCustomPolygonHistory.PointParentPolygonGuid = this.selectedElementInformation.PointParentPolygonGuid;
                    // Redo selects this index and then deletes again in Redo mode.
                    undoFmpBlackLevelDeleteCustomPolygonHistory.DeletedItemIndex = deleteIdx;

                    // If the same click also changed the grid selection, SelectionChanged has
                    // already recorded a history entry. This entry then goes through
                    // UndoUtils.Update instead of Add.
                    if (undoFmpBlackLevelDeleteCustomPolygonHistory.OldItemIndex == undoFmpBlackLevelDeleteCustomPolygonHistory.DeletedItemIndex)
                    {
                        UndoUtils.Add(undoFmpBlackLevelDeleteCustomPolygonHistory);
                    }
                    else
                    {
                        UndoUtils.Update(undoFmpBlackLevelDeleteCustomPolygonHistory);
                    }
                }
            }
        }

        /// <summary>
        /// フォームのロード完了処理
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            #region Markerクラスの初期処理
            // Each page load starts fresh marker, upload and line-width loops. Unload stops them
            // through these flags.
            _isStopMarker = false;
            // The loop runs on a thread-pool thread and ends when _isStopMarker or
            // Utilities.IsExit becomes true.
            Task.Run(() => this.MarkerProcessMessages());
            #endregion

            // The flag is cleared before the loop starts. If the loop started first, a true value
            // left by an earlier unload would end it at once.
            _isStopUpload = false;
            Task.Run(() => this.UploadProcessMessages());

            // Resetting to 0 makes the loop send the first nonzero width it sees.
            _lineWidth = 0;
            _isStopLineWidth = false;
            Task.Run(() => this.SetLineWidthProcessMessages());



            // 画面選択アイテムのGUIDを受け取るメッセージング部分の登録。
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelSelectedChange);
            // WeakReferenceMessenger throws if the same recipient registers twice for the same
            // token and message type, so each token is unregistered first. This lets the page load
            // again after an earlier load.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.BlackLevelSelectedChange, (o, m) =>
            {
                BlackLevelSelectedChange(m);
            });

            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.BlackLevelAddResetUndoHistory);
            // This token carries an object rather than a string. The handler acts only when it is
            // an UndoFmpBlackLevelBatchChangePolygonsHistory.
            WeakReferenceMessenger.Default.Register<object, string>(this, MessageToken.BlackLevelAddResetUndoHistory, (o, m) =>
            {
                BlackLevelAddResetUndoHistory(m);
            });
            // 画面RESETボタンのメッセージング部分の登録。
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelReset);
            // The string payload is ignored. Any message on this token resets the whole page.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.BlackLevelReset, (o, m) =>
            {
                BlackLevelReset();
            });

            // Viewから座標情報を受け取るメッセージング部分の登録
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelMouseMoveCoordinates);
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.BlackLevelMouseMoveCoordinates, (o, m) =>
            {
                BlackLevelMouseMove(m);
            });

            // BlackLevelの反映依頼
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelUpload);
            // Upload requests from elsewhere only raise the flag, and the upload loop does the
            // work.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.BlackLevelUpload, (o, m) =>
            {
                UploadBlackLevel();
            });

            // 変更するRGBの値を指定して、各ポリゴンの表示色を変更するためのメッセージング部分の登録。
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelSelectedUpdate);
            // The payload names a channel as "R", "G" or "B". An empty payload only redraws the
            // masks without an upload.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.BlackLevelSelectedUpdate, (o, m) =>
            {
                BlackLevelRGBChangeValue(m);
            });

            // FMP.Markerの更新処理
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelUpdateMarker);
            // The payload is a polygon guid. SetBlank sends an empty string here.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.BlackLevelUpdateMarker, (o, m) =>
            {
                BlackLevelUpdateMarker(m);
            });

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelAddPolygon);
            // The payload "EdgeBlending" adds an edge-blending polygon. Any other value adds a
            // custom one.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.BlackLevelAddPolygon, (o, m) =>
            {
                BlackLevelAddPolygon(m);
            });

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelRefreshPolygon);
            // The payload is the guid to redraw from. This path does not request an upload.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.BlackLevelRefreshPolygon, (o, m) =>
            {
                BlackLevelRefreshPolygon(m);
            });

            /// 言語切替
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            // The language payload is not used. The grid is refreshed to pick up the new text.
            WeakReferenceMessenger.Default.Register<string, string>(this, MessageToken.SettingUpdateLangText, (o, m) =>
            {
                BlackLevelRefreshLanguage(m);
            });

            // The device id shown in the right floating window decides which output object this
            // page works on.
            RightFloatingWindowViewModel? rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            string showDeviceId = string.Empty;
            if (rightFloatingWindowViewModel != null)
            { 
                showDeviceId = rightFloatingWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(showDeviceId))
                {
                    // A panel is fetched again from the service container for this set-up instead
                    // of using the fmpBlackLevelPanel field.
                    FmpBlackLevelPanel? fmpBlackLevelPanel = App.GetService<FmpBlackLevelPanel>();
                    if (fmpBlackLevelPanel != null)
                    {
                        fmpBlackLevelPanel.SetObjectId(showDeviceId);

                        // `as` yields null when the object is missing or is not an FmpOutput, and
                        // a null value turns the current-object guards in the message handlers
                        // off.
                        fmpOutputObject = MasterDataManager.Default.GetObject(showDeviceId) as FmpOutput;

                        // 透視の場合は画面を変更する
                        BaseObject? baseObject = MasterDataManager.Default.GetObject(showDeviceId);
                        // The black-level panel is shown only when the object is missing or not a
                        // 3D object.
                        if (baseObject == null || baseObject.Is3DObject == false)
                        {
                            // The panel is hosted by the geometry page. If that page is not
                            // available from the container, nothing is shown.
                            GeomtryPage? geomtryPage = App.GetService<GeomtryPage>();
                            if (geomtryPage != null)
                            {
                                geomtryPage.ShowPanel(fmpBlackLevelPanel);
                            }
                        }
                    }
                }
            }

            // Loading polygons is done while undo recording is locked, so that rebuilding the list
            // is not recorded as user edits.
            UndoUtils.Lock();

            // An Enable value of -1 means no settings have been loaded yet, so OnLoad initialises
            // them. Otherwise 1 means enabled.
            if (viewModel.BlAdjustData.BlSetting.Enable == -1)
            {
                viewModel.OnLoad();
            }
            else
            {
                // A saved value other than 1, including 0, sets IsAllEnable to false.
                viewModel.IsAllEnable = (viewModel.BlAdjustData.BlSetting.Enable == 1);
            }
            // Rows and shapes are rebuilt from the saved data on every load, after IsAllEnable is
            // known, so the add-button limit inside it sees the right switch state.
            LoadpolygonToPanel();

            UndoUtils.UnLock();
        }

        /// <summary>
        /// Pageがアンロードされた
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // A marker command built with the argument 4 is sent once, before the handlers are
            // removed.
            IIAFmpVssLineMarker commandLine = new IIAFmpVssLineMarker(4);
            viewModel.SendMarker(commandLine);

            #region メッセージング

            /// 画面選択アイテムのGUIDを受け取るメッセージング部分の登録。
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelSelectedChange);

            /// 画面RESETボタンのメッセージング部分の登録。
            WeakReferenceMessenger.Default.Unregister<object, string>(this, MessageToken.BlackLevelAddResetUndoHistory);
            // Both reset tokens are removed: the object-typed one that records the reset and the
            // string-typed one that performs it.
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelReset);

            /// Viewから座標情報を受け取るメッセージング部分の登録
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelMouseMoveCoordinates);

            /// BlackLevelの反映依頼
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelUpload);

            /// 変更するRGBの値を指定して、各ポリゴンの表示色を変更するためのメッセージング部分の登録。
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelSelectedUpdate);

            /// MASK更新
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelUpdateMarker);

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelAddPolygon);

            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.BlackLevelRefreshPolygon);
            /// 言語切替
            WeakReferenceMessenger.Default.Unregister<string, string>(this, MessageToken.SettingUpdateLangText);
            #endregion

            // Each loop finishes its current pass and sleep before it sees these flags. The marker
            // and line-width loops stop within about 100 ms, and the upload loop within about 10
            // ms, plus any work in progress.
            _isStopMarker = true;
            _isStopUpload = true;
            _isStopLineWidth = true;

            // History is cleared on unload because its entries point at this page and its
            // controls.
            UndoUtils.Clear();
            fmpBlackLevelPanel.ResetUndoRedoEnable();
        }


        /// <summary>
        /// Markerの送信処理
        /// </summary>
        private void MarkerProcessMessages()
        {
            // Runs until unload or app exit. IsExit is read on each pass.
            while ((_isStopMarker == false) && (Utilities.Utilities.IsExit == false))
            {
                string message;
                IIAFmpVssLineMarker? marker = null;

                // The queue is drained each pass. BlackLevelUpdateMarker clears it before each
                // enqueue, so usually only the latest guid is waiting.
                while (viewModel.SetMarkerQueue.TryDequeue(out message))
                {
                    // Dispatcherクラスを使用してWPFのGUIと同じスレッドで処理を実施
                    if (message != null)
                    {
                        // The marker is computed on the UI thread because it reads the panel.
                        // Sending happens back on this background thread.
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // Dispatcher.Invoke blocks this thread until the UI thread has run the
                            // lambda, so marker is assigned before the check below.
                            marker = viewModel.UpdateProjectingMarkersVss(fmpBlackLevelPanel, message);
                        }));
                        // A null marker from the view model means nothing is sent for that guid.
                        if (marker != null) viewModel.SendMarker(marker);
                    }
                }

                // 100ms間隔は送信しない
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Polling loop started on a thread-pool thread when the page loads. Each pass checks
        /// _uploadFlag. If the flag is set, the pass builds the upload image on the UI thread, then
        /// reads the image file and hands its bytes to viewModel.UploadBlackLevel in a second task.
        /// Many requests made between two passes result in one upload.
        /// </summary>
        private async void UploadProcessMessages()
        {
            while ((_isStopUpload == false) && (Utilities.Utilities.IsExit == false))
            {
                // With no pending request, the pass only sleeps 10 ms and then drops the updating
                // indicator.
                if (_uploadFlag)
                {
                    // The flag is cleared before the work starts. A request that arrives during
                    // this upload sets it again and causes one more pass.
                    _uploadFlag = false;

                    // The indicator goes up before the work, so code polling _isUploadTaskExists
                    // waits until the image is built and sent.
                    this.IsUploadTaskExists = true;

                    // Brightness is read once, before the UI work, so the value restored below is
                    // the one in effect when this pass started. For example, 30 becomes 0 for the
                    // image build and is then set back to 30.
                    int brightness = viewModel.SliderBrightness;

                    byte[]? imageData = null;

                    // Awaited, so the file is read only after CreateUploadBlackLevelImageData has
                    // finished on the UI thread.
                    await Task.Run(() =>
                    {
                        // Dispatcherクラスを使用してWPFのGUIと同じスレッドで処理を実施

                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            // The view brightness is forced to 0 and the masks are redrawn before
                            // the upload image is built, so that preview-only brightness is not
                            // baked into the uploaded image. Afterwards the user's value is
                            // restored and the masks are redrawn again.
                            if (brightness > 0)
                            {
                                viewModel.SliderBrightness = 0;

                                this.RefreshAllPolygonWithoutTask();
                            }

                            // The view model receives the panel canvas and the panel view model's
                            // FlipX and FlipY for building the image.
                            viewModel.CreateUploadBlackLevelImageData(this.fmpBlackLevelPanel._canvas, this.fmpBlackLevelPanel.m_ViewModel.FlipX, this.fmpBlackLevelPanel.m_ViewModel.FlipY);

                            if (brightness > 0)
                            {
                                viewModel.SliderBrightness = brightness;

                                this.RefreshAllPolygonWithoutTask();
                            }
                        }));
                    });

                    // Runs on a thread-pool thread, so the UI is not held while the bytes are read
                    // and sent.
                    await Task.Run(() =>
                    {
                        // 透視表示用のblackleveleを作成する
                        if (fmpOutputObject != null)
                        {
                            // The bytes are read from this file in the project's temporary space
                            // after the image data is created above.
                            string fmpSpaceDir = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject);//プロジェクトのテンポラリ内のスペース領域を取得
                            // The path is the space directory joined to the file name with no
                            // separator added here, so the file is found only if GetFmpSpace's
                            // result ends with one.
                            string imagePath = fmpSpaceDir + @"manual_BlackLevel.png";

                            // A null result from the file read skips the send.
                            imageData = viewModel.GetBytesByImagePath(imagePath);

                            if (imageData != null)
                            {
                                // マニュアルタブ情報を更新
                                viewModel.UploadBlackLevel(imageData);
                            }
                        }
                    });
                }

                // The 10 ms sleep gives about 100 polls a second.
                System.Threading.Thread.Sleep(10);

                // 更新中表示フラグの取り下げ
                if ((_uploadFlag == false) && (this._isUploadTaskExists != false))
                {
                    // The indicator drops only if no new request arrived during the pass. A
                    // request that did arrive keeps it up for the next pass.
                    this.IsUploadTaskExists = false;
                }
            }

            // The indicator is cleared when the loop stops, so that waiters polling
            // _isUploadTaskExists are not left spinning after unload.
            this.IsUploadTaskExists = false;
        }

        /// <summary>
        /// ライン更新処理
        /// </summary>
        private void SetLineWidthProcessMessages()
        {
            // Polls every 100 ms until unload or app exit.
            while ((_isStopLineWidth == false) && (Utilities.Utilities.IsExit == false))
            {
                // The width is sent only when it changes, at most once every 100 ms.
                if (_lineWidth != viewModel.LineWidth)
                {
                    // Stored before sending so the same width is not sent again on the next pass.
                    // Example: after load _lineWidth is 0 and the view model holds 3, so 3 is sent
                    // once, and nothing more is sent until the width changes.
                    _lineWidth = viewModel.LineWidth;
                    // LineWidth is read again for the send. If it changes between these two lines,
                    // the newer value is sent while _lineWidth keeps the older one, so the next
                    // pass sends once more.
                    viewModel.SendLineWidth(viewModel.LineWidth);
                }

                // 100ms間隔は送信しない
                System.Threading.Thread.Sleep(100);
            }
        }

        /// <summary>
        /// BlackCoarrectionMode切り替え処理
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void CbxMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsInitialized keeps selection events raised during InitializeComponent from indexing
            // an empty list.
            if (this.IsInitialized)
            {
                // Without a selected row there is no polygon to change, so nothing is stored or
                // recorded.
                if (this.polygon_datagrid.SelectedIndex < 0) return;
                // The guid is used to find the saved record and to redraw from this row upward.
                String guid = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Guid;

                // The selected item is compared with the display text in the current language, not
                // with an index.
                if ((string)this.cbxMode.SelectedItem == LanguageUtils.GetLanguageText(O_FMP_SolidPaint))
                {
                    this.SolidPolygonGrid.Visibility = Visibility.Visible;
                    this.BrightnessPolygonGrid.Visibility = Visibility.Collapsed;
                    // The border-width panel is shown only for EdgeBlending rows in solid mode.
                    if (viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Type == (int)PolygonType.EdgeBlending)
                    {
                        this.BlackBorderGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.BlackBorderGrid.Visibility = Visibility.Collapsed;
                    }
                    this.FilteringGrid.Visibility = Visibility.Collapsed;

                    if (this.polygon_datagrid.SelectedIndex != -1)
                    {
                        // Mode codes are 0 for solid paint, 1 for brightness shift and 2 for
                        // filtering. They are stored on both the row and its saved record.
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].PolygonMode = 0;
                        foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                        {
                            if (loc.Guid == guid)
                            {
                                loc.Mode = 0;
                                break;
                            }
                        }
                    }

                    // The row's stored solid colour is loaded into the view-model slider values
                    // and into the panel view model.
                    int red = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].SolidPolygonRed;
                    int green = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].SolidPolygonGreen;
                    int blue = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].SolidPolygonBlue;

                    viewModel.SolidPolygonRed = red;
                    viewModel.SolidPolygonGreen = green;
                    viewModel.SolidPolygonBlue = blue;

                    fmpBlackLevelPanel.m_ViewModel.PolygonSolidRed = red;
                    fmpBlackLevelPanel.m_ViewModel.PolygonSolidGreen = green;
                    fmpBlackLevelPanel.m_ViewModel.PolygonSolidBlue = blue;
                }
                else if ((string)this.cbxMode.SelectedItem == LanguageUtils.GetLanguageText(O_FMP_BrightnessShift))
                {
                    this.SolidPolygonGrid.Visibility = Visibility.Collapsed;
                    this.BrightnessPolygonGrid.Visibility = Visibility.Visible;
                    this.BlackBorderGrid.Visibility = Visibility.Collapsed;
                    this.FilteringGrid.Visibility = Visibility.Collapsed;

                    if (this.polygon_datagrid.SelectedIndex != -1)
                    {
                        // Brightness mode. The brightness colours stored on the row are loaded
                        // into the view model below.
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].PolygonMode = 1;
                        foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                        {
                            if (loc.Guid == guid)
                            {
                                loc.Mode = 1;
                                break;
                            }
                        }
                    }

                    // The AutoAdjust row has no PolygonDataList entry, so its mode is also kept in
                    // DefaultPolygonData.
                    if (viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Type == (int)PolygonType.AutoAdjust)
                    {
                        viewModel.BlAdjustData.DefaultPolygonData.Mode = 1;
                    }

                    // The panel view model is not touched here, because brightness masks are
                    // rebuilt from the row colours inside GetBrightnessimg during the redraw.
                    int red = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].BrightnessPolygonRed;
                    int green = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].BrightnessPolygonGreen;
                    int blue = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].BrightnessPolygonBlue;

                    viewModel.BrightnessPolygonRed = red;
                    viewModel.BrightnessPolygonGreen = green;
                    viewModel.BrightnessPolygonBlue = blue;
                }
                else if ((string)this.cbxMode.SelectedItem == LanguageUtils.GetLanguageText(O_FMP_Filtering))
                {
                    this.SolidPolygonGrid.Visibility = Visibility.Collapsed;
                    this.BrightnessPolygonGrid.Visibility = Visibility.Collapsed;
                    this.BlackBorderGrid.Visibility = Visibility.Collapsed;
                    this.FilteringGrid.Visibility = Visibility.Visible;

                    if (this.polygon_datagrid.SelectedIndex != -1)
                    {
                        // Filtering mode also copies the row's method and strength into the
                        // controls and the saved record.
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].PolygonMode = 2;

                        // Setting cbxMethod.SelectedIndex raises CbxMethod_SelectionChanged when
                        // the index changes, which updates the row and record and redraws.
                        cbxMethod.SelectedIndex = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].FilteringMethod;
                        viewModel.FilteringMethod = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].FilteringMethod;
                        viewModel.Strength = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Strength;

                        // The record takes the mode, the method just shown in the combo box and
                        // the strength from the view model.
                        foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                        {
                            if (loc.Guid == guid)
                            {
                                loc.Mode = 2;
                                loc.FilteringMethod = this.cbxMethod.SelectedIndex;
                                loc.Strength = viewModel.Strength;
                                break;
                            }
                        }

                        // The AutoAdjust row has no PolygonDataList entry, so its filter settings
                        // are also kept in DefaultPolygonData.
                        if (viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Type == (int)PolygonType.AutoAdjust)
                        {
                            viewModel.BlAdjustData.DefaultPolygonData.Mode = 2;
                            viewModel.BlAdjustData.DefaultPolygonData.FilteringMethod = this.cbxMethod.SelectedIndex;
                            viewModel.BlAdjustData.DefaultPolygonData.Strength = viewModel.Strength;
                        }
                    }
                }

                // The redraw starts at this row and moves upward, then requests an upload.
                this.RefreshAllPolygon(guid);

                // History is recorded only for a change made from the open drop-down. Changes set
                // from code, during selection or undo, are not recorded.
                if (this._isDropDownOpened)
                {
                    // Recorded after the redraw, with the index from drop-down open as the old
                    // value and the current index as the new one.
                    UndoPropertyValueList undo = new UndoPropertyValueList();

                    UndoPropertyValue undoProperty = UndoUtils.CreateUndoPropertyHistory(this, "ModeIdx",
                        this._comboBoxSelectedIndexDropDownOpening,
                        this.cbxMode.SelectedIndex);
                    undo.PropertyValues.Add(undoProperty);

                    undo.OwnerUIParts = this;
                    UndoUtils.Add(undo);
                }
            }
        }

        /// <summary>
        /// Filteringのmethodの切り替え処理
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void CbxMethod_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same guard as the mode handler: events raised during InitializeComponent, and events
            // with no selected row, are ignored.
            if (this.IsInitialized)
            {
                if (this.polygon_datagrid.SelectedIndex < 0) return;
                String guid = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Guid;
                // The combo index is the filtering method code. It is stored on the row, on the
                // record and, for AutoAdjust, on DefaultPolygonData.
                viewModel.FilteringMethod = this.cbxMethod.SelectedIndex;
                int comboBoxSelectedIndex = this.cbxMethod.SelectedIndex;
                // Indices 0, 1 and 2 all copy the method to the row. Any other index leaves the
                // row's value as it was, while the record below still takes it.
                switch (comboBoxSelectedIndex)
                {
                    case 0:
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].FilteringMethod = viewModel.FilteringMethod;
                        break;
                    case 1:
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].FilteringMethod = viewModel.FilteringMethod;
                        break;
                    case 2:
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].FilteringMethod = viewModel.FilteringMethod;
                        break;
                }

                // Only the first record with this guid is updated, since the loop stops at the
                // match.
                foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                {
                    if (loc.Guid == guid)
                    {
                        loc.FilteringMethod = viewModel.FilteringMethod;
                        break;
                    }
                }

                // The AutoAdjust row has no record in PolygonDataList, so its method is kept in
                // DefaultPolygonData.
                if (viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Type == (int)PolygonType.AutoAdjust)
                {
                    viewModel.BlAdjustData.DefaultPolygonData.FilteringMethod = viewModel.FilteringMethod;
                }

                // Redraws from this row up, which runs GetFilteringimg with the new method, and
                // requests an upload.
                this.RefreshAllPolygon(guid);

                // History is recorded only for a change made from the open drop-down. Changes set
                // from code are not recorded.
                if (this._isDropDownOpened)
                {
                    UndoPropertyValueList undo = new UndoPropertyValueList();

                    UndoPropertyValue undoProperty = UndoUtils.CreateUndoPropertyHistory(this, "FilteringMethod",
                        this._comboBoxSelectedIndexDropDownOpening,
                        this.cbxMethod.SelectedIndex);
                    undo.PropertyValues.Add(undoProperty);

                    undo.OwnerUIParts = this;
                    UndoUtils.Add(undo);
                }
            }
        }

        /// <summary>
        /// コンボボックスがドロップダウンした
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void ComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // Both combo boxes share this handler, so the stored index belongs to whichever one
            // opened.
            ComboBox? comboBox = sender as ComboBox;
            if (comboBox != null)
            {
                // The index at open time becomes the "old" value of the undo entry.
                this._comboBoxSelectedIndexDropDownOpening = comboBox.SelectedIndex;
            }

            // Set even when sender is not a ComboBox.
            this._isDropDownOpened = true;
        }

        /// <summary>
        /// コンボボックスがドロップダウンした
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Cleared on close so that later index changes made from code are not recorded.
            this._isDropDownOpened = false;
        }

        /// <summary>
        /// SolidリンクON/OFF
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        // Link色
        private void SolidLinkedSymbolIcon_MouseLeftButtonDown(object? sender, MouseButtonEventArgs? e)
        {
            // A foreground that is not a SolidColorBrush leaves the state unchanged and records
            // nothing.
            var brush = this.SymbolIconSolidLinked.Foreground as SolidColorBrush;

            if (brush != null)
            {
                Color c = brush.Color;
                // The view-model flag flips first. The icon colour, not this flag, decides which
                // branch runs below.
                viewModel.IsSolidLinked = !viewModel.IsSolidLinked;

                // A grid row must be selected, since the index is used directly.
                String guid = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Guid;
                // The icon colour shows the state. Still having the original white brush means the
                // colours are unlinked now, so this click links them.
                if (c == originalBrushSolidLinked.Color)
                {
                    this.disableIcon.Visibility = Visibility.Collapsed;
                    this.SymbolIconSolidLinked.Visibility = Visibility.Visible;
                    // This colour marks the linked state. The next click sees a colour other than
                    // white and unlinks.
                    this.SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));

                    // The link state is stored on the row and on its saved record. AutoAdjust has
                    // no record in PolygonDataList, so only its row changes.
                    viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].IsSolidLinked = true;
                    foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                    {
                        if (loc.Guid == guid)
                        {
                            loc.IsSolidLinked = true;
                            break;
                        }
                    }
                }
                else
                {
                    this.disableIcon.Visibility = Visibility.Visible;
                    this.SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
                    // Putting the saved white brush back makes the next colour comparison match.
                    this.SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;

                    viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].IsSolidLinked = false;
                    foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                    {
                        if (loc.Guid == guid)
                        {
                            loc.IsSolidLinked = false;
                            break;
                        }
                    }
                }

                // The entry holds both states. Undo and redo replay it by calling this handler
                // again, which flips the link once more.
                UndoPropertyValueList undo = new UndoPropertyValueList();

                // IsSolidLinked was flipped above, so the old value is its negation.
                UndoPropertyValue undoProperty = UndoUtils.CreateUndoPropertyHistory(this, "SolidLinked", !viewModel.IsSolidLinked, viewModel.IsSolidLinked);
                undo.PropertyValues.Add(undoProperty);

                undo.OwnerUIParts = this;
                UndoUtils.Add(undo);
            }
        }

        /// <summary>
        /// Solidリセットボタン
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void SolidResetSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The colour before the reset is captured so that the entry can restore it.
            int oldRed = viewModel.SolidPolygonRed;
            int oldGreen = viewModel.SolidPolygonGreen;
            int oldBlue = viewModel.SolidPolygonBlue;

            // Removes the pressed highlight applied on mouse down.
            this.SymbolIconSolidReset.Foreground = originalBrushSolidReset;
            // Setting the slider values to 0 goes through their ValueChanged path, which carries
            // the zeroes into the view model and the polygon.
            this.SliderSolidRed.Value = 0;
            this.SliderSolidGreen.Value = 0;
            this.SliderSolidBlue.Value = 0;

            // A reset of sliders that were already at 0 records nothing.
            if (oldRed != viewModel.SolidPolygonRed || oldGreen != viewModel.SolidPolygonGreen || oldBlue != viewModel.SolidPolygonBlue)
            {
                // Marked IsReset, so undo and redo set the slider values and let ValueChanged
                // apply them instead of calling BlackLevelRGBChange.
                UndoUtils.Add(
                              new UndoFmpBlackLevelChangeColorsHistory
                              {
                                  OwnerUIParts = this,
                                  IsReset = true,
                                  ColorType = FmpBlackLevelColorType.Solid,
                                  OldRed = oldRed,
                                  OldGreen = oldGreen,
                                  OldBlue = oldBlue,
                                  NewRed = viewModel.SolidPolygonRed,
                                  NewGreen = viewModel.SolidPolygonGreen,
                                  NewBlue = viewModel.SolidPolygonBlue
                              });
            }
        }

        /// <summary>
        /// Solidリセットボタン
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void SolidResetSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The icon is highlighted while pressed. Mouse up restores the saved brush.
            this.SymbolIconSolidReset.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// Brightnessリンク切り替え
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void BrightnessLinkedSymbolIcon_MouseLeftButtonDown(object? sender, MouseButtonEventArgs? e)
        {
            // Same toggle as the solid link handler, applied to the brightness icons, the row and
            // its saved record.
            var brush = this.SymbolIconBrightnessLinked.Foreground as SolidColorBrush;

            if (brush != null)
            {
                Color c = brush.Color;
                viewModel.IsBrightnessLinked = !viewModel.IsBrightnessLinked;

                // Needs a selected row, since the index is used directly.
                String guid = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Guid;
                // Still having the original white brush means unlinked, so this click links them.
                if (c == originalBrushBrightnessLinked.Color)
                {
                    this.SymbolIconBrightnessLinked.Visibility = Visibility.Visible;
                    this.SymbolIconBrightnessLinked.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));
                    this.disableIconBrightness.Visibility = Visibility.Collapsed;

                    viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].IsBrightnessLinked = true;
                    foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                    {
                        if (loc.Guid == guid)
                        {
                            loc.IsBrightnessLinked = true;
                            break;
                        }
                    }
                }
                else
                {
                    this.SymbolIconBrightnessLinked.Visibility = Visibility.Collapsed;
                    this.SymbolIconBrightnessLinked.Foreground = originalBrushBrightnessLinked;
                    this.disableIconBrightness.Visibility = Visibility.Visible;

                    viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].IsBrightnessLinked = false;
                    foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                    {
                        if (loc.Guid == guid)
                        {
                            loc.IsBrightnessLinked = false;
                            break;
                        }
                    }
                }

                // Undo and redo call this handler again, so each replay flips the link state once.
                UndoPropertyValueList undo = new UndoPropertyValueList();

                // IsBrightnessLinked was flipped above, so the old value is its negation.
                UndoPropertyValue undoProperty = UndoUtils.CreateUndoPropertyHistory(this, "BrightnessLinked", !viewModel.IsBrightnessLinked, viewModel.IsBrightnessLinked);
                undo.PropertyValues.Add(undoProperty);

                undo.OwnerUIParts = this;
                UndoUtils.Add(undo);
            }
        }

        /// <summary>
        /// Brightnessリセットボタン
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void BrightnessResetSymbolIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Captured before the reset so that the entry can restore the previous brightness
            // colours.
            int oldRed = viewModel.BrightnessPolygonRed;
            int oldGreen = viewModel.BrightnessPolygonGreen;
            int oldBlue = viewModel.BrightnessPolygonBlue;

            this.SymbolIconBrightnessReset.Foreground = originalBrushBrightnessReset;
            // The slider ValueChanged path carries the zeroes into the view model and the polygon.
            this.SliderBrightnessRed.Value = 0;
            this.SliderBrightnessGreen.Value = 0;
            this.SliderBrightnessBlue.Value = 0;

            // A reset of sliders that were already at 0 records nothing.
            if (oldRed != viewModel.BrightnessPolygonRed || oldGreen != viewModel.BrightnessPolygonGreen || oldBlue != viewModel.BrightnessPolygonBlue)
            {
                // IsReset makes undo set the slider values back instead of using the Last* values.
                UndoUtils.Add(
                              new UndoFmpBlackLevelChangeColorsHistory
                              {
                                  OwnerUIParts = this,
                                  IsReset = true,
                                  ColorType = FmpBlackLevelColorType.Brightness,
                                  OldRed = oldRed,
                                  OldGreen = oldGreen,
                                  OldBlue = oldBlue,
                                  NewRed = viewModel.BrightnessPolygonRed,
                                  NewGreen = viewModel.BrightnessPolygonGreen,
                                  NewBlue = viewModel.BrightnessPolygonBlue
                              });
            }
        }

        /// <summary>
        /// Brightnessリセットボタン
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void BrightnessResetSymbolIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressed highlight. Mouse up restores originalBrushBrightnessReset.
            this.SymbolIconBrightnessReset.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));
        }

        /// <summary>
        /// カスタムポリゴンのZ順序並び替え
        /// </summary>
        private void SortMaskList()
        {
            for (int i = 0; i < viewModel.PolygonList.Count; i++)
            {
                // Z order runs opposite to list order, and every polygon stays above 5. With 3
                // items, rows 0, 1 and 2 get Z 8, 7 and 6, so the top row draws in front.
                viewModel.PolygonList[i].ZIndex = viewModel.PolygonList.Count - i + 5;
                // The panel shape, the row and the saved record each get the new Z value.
                this.fmpBlackLevelPanel.ResetZindex(viewModel.PolygonList[i].Guid, viewModel.PolygonList[i].ZIndex);
                // The AutoAdjust row has no record here, so its Z goes only to the row and the
                // panel.
                foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                {
                    if (loc.Guid == viewModel.PolygonList[i].Guid)
                    {
                        loc.Zindex = viewModel.PolygonList[i].ZIndex;
                        break;
                    }
                }
            }
            // A full redraw and an upload request follow the reorder.
            this.RefreshAllPolygon();
        }

        /// <summary>
        /// マスクの表示状態を決める処理
        /// </summary>
        /// <param name="guid">マスクのGUID</param>
        private void BlackLevelSelectedChange(String guid)
        {
            // 2点以外はBlackLevel設定では無視
            if (fmpOutputObject != null && Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId) == false)
            {
                return;
            }

            // SliderChanging is raised while the sliders are set from code, so
            // BlackLevelRGBChangeValue ignores the resulting value changes.
            viewModel.SliderChanging = true;

            // "Blank" clears every selection instead of naming a polygon.
            if (guid == "Blank")
            {
                // Every record is marked unselected before the controls are blanked.
                foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                {
                    loc.Selected = false;
                }

                // SetBlank clears the grid selection and puts the controls in their empty state.
                this.SetBlank();
                return;
            }
            else
            {
                // A guid with no matching row is ignored.
                var selectedPolygon = viewModel.PolygonList.FirstOrDefault(x => x.Guid == guid);
                if (selectedPolygon == null)
                {
                    return;
                }
                // The grid selection must equal this list index before the controls are loaded.
                int polygonIndex = viewModel.PolygonList.IndexOf(selectedPolygon);
                // If the grid points elsewhere, setting SelectedIndex runs SelectionChanged, which
                // calls this method again with the grid in sync, so this pass stops.
                if (this.polygon_datagrid.SelectedIndex == polygonIndex)
                {
                    // Passed to SetMaskSelected so that a disabled row, or a page with the overall
                    // switch off, is not shown as selected.
                    bool visible = false;
                    // The mask is shown as selected only when both the row and the overall switch
                    // are enabled.
                    if (selectedPolygon.IsEnable && viewModel.IsAllEnable)
                    {
                        visible = true;
                    }
                    //引数のポリゴンを一番前に表示して一旦透過度を最大にする
                    this.fmpBlackLevelPanel.SetMaskSelected(guid, visible);

                    // Only the record with this guid is marked selected. The AutoAdjust row has no
                    // record, so selecting it clears every record's flag.
                    foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                    {
                        if (loc.Guid == guid)
                        {
                            loc.Selected = true;
                        }
                        else
                        {
                            loc.Selected = false;
                        }
                    }
                }
                else
                {
                    // SelectionChanged runs before this call returns and enters this method again
                    // with the grid in sync, so the controls are loaded by that inner call.
                    this.polygon_datagrid.SelectedIndex = polygonIndex;
                    return;
                }

                if (viewModel.PolygonList[polygonIndex].Type == (int)PolygonType.EdgeBlending)
                {
                    // EdgeBlendModeList and CustomModelList choose which mode items cbxMode offers
                    // for the row type.
                    viewModel.EdgeBlendModeList();
                }
                else if (viewModel.PolygonList[polygonIndex].Type == (int)PolygonType.AutoAdjust)
                {
                    // The AutoAdjust row has no editable controls. SliderChanging is cleared here
                    // because this path returns early.
                    viewModel.ControlEnable = false;
                    viewModel.SliderChanging = false;
                    return;
                }
                else
                {
                    viewModel.CustomModelList();
                }

                // Mode 0 loads the solid colours, the border width and the solid link state.
                if (viewModel.PolygonList[polygonIndex].PolygonMode == 0)
                {
                    // Setting the mode index raises CbxMode_SelectionChanged when it changes,
                    // which writes mode 0 back to the row and redraws.
                    this.cbxMode.SelectedIndex = 0;
                    this.SolidPolygonGrid.Visibility = Visibility.Visible;
                    this.BrightnessPolygonGrid.Visibility = Visibility.Collapsed;
                    if (viewModel.PolygonList[polygonIndex].Type == (int)PolygonType.EdgeBlending)
                    {
                        this.BlackBorderGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.BlackBorderGrid.Visibility = Visibility.Collapsed;
                    }
                    this.FilteringGrid.Visibility = Visibility.Collapsed;

                    // The sliders are written while SliderChanging is true, so
                    // BlackLevelRGBChangeValue ignores the value changes they cause.
                    this.SliderSolidRed.Value = viewModel.PolygonList[polygonIndex].SolidPolygonRed;
                    this.SliderSolidGreen.Value = viewModel.PolygonList[polygonIndex].SolidPolygonGreen;
                    this.SliderSolidBlue.Value = viewModel.PolygonList[polygonIndex].SolidPolygonBlue;
                    // If BlackBorderWidth_ValueChanged runs for this write, it sees SliderChanging
                    // and only updates _lastBorderWidth instead of recording history.
                    viewModel.BorderWidth = viewModel.PolygonList[polygonIndex].BorderWidth;
                    viewModel.IsSolidLinked = viewModel.PolygonList[polygonIndex].IsSolidLinked;

                    // The link icons are set from the row's stored state, which also sets the
                    // colour the toggle handler compares against.
                    if (viewModel.IsSolidLinked)
                    {
                        this.disableIcon.Visibility = Visibility.Collapsed;
                        this.SymbolIconSolidLinked.Visibility = Visibility.Visible;
                        this.SymbolIconSolidLinked.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));
                    }
                    else
                    {
                        this.disableIcon.Visibility = Visibility.Visible;
                        this.SymbolIconSolidLinked.Visibility = Visibility.Collapsed;
                        this.SymbolIconSolidLinked.Foreground = originalBrushSolidLinked;
                    }
                }
                else if (viewModel.PolygonList[polygonIndex].PolygonMode == 1)
                {
                    // The AutoAdjust row uses a shorter mode list in which brightness is item 0
                    // and filtering item 1.
                    if (viewModel.PolygonList[polygonIndex].Type == (int)PolygonType.AutoAdjust)
                    {
                        this.cbxMode.SelectedIndex = 0;
                    }
                    else
                    {
                        this.cbxMode.SelectedIndex = 1;
                    }
                    this.SolidPolygonGrid.Visibility = Visibility.Collapsed;
                    this.BrightnessPolygonGrid.Visibility = Visibility.Visible;
                    if (viewModel.PolygonList[polygonIndex].Type == (int)PolygonType.EdgeBlending)
                    {
                        this.BlackBorderGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.BlackBorderGrid.Visibility = Visibility.Collapsed;
                    }
                    this.FilteringGrid.Visibility = Visibility.Collapsed;

                    // Brightness mode fills the brightness sliders and link icons from the row.
                    int red = viewModel.PolygonList[polygonIndex].BrightnessPolygonRed;
                    int green = viewModel.PolygonList[polygonIndex].BrightnessPolygonGreen;
                    int blue = viewModel.PolygonList[polygonIndex].BrightnessPolygonBlue;

                    this.SliderBrightnessRed.Value = red;
                    this.SliderBrightnessGreen.Value = green;
                    this.SliderBrightnessBlue.Value = blue;
                    viewModel.IsBrightnessLinked = viewModel.PolygonList[polygonIndex].IsBrightnessLinked;

                    if (viewModel.IsBrightnessLinked)
                    {
                        this.SymbolIconBrightnessLinked.Visibility = Visibility.Visible;
                        this.SymbolIconBrightnessLinked.Foreground = new SolidColorBrush(Color.FromRgb(0x50, 0xE6, 0xFF));
                        this.disableIconBrightness.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.SymbolIconBrightnessLinked.Visibility = Visibility.Collapsed;
                        this.SymbolIconBrightnessLinked.Foreground = originalBrushBrightnessLinked;
                        this.disableIconBrightness.Visibility = Visibility.Visible;
                    }
                }
                else if (viewModel.PolygonList[polygonIndex].PolygonMode == 2)
                {
                    // polygon_datagrid.SelectedIndex equals polygonIndex on this path, so these
                    // read the same row.
                    viewModel.Strength = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Strength;
                    viewModel.FilteringMethod = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].FilteringMethod;
                    // The AutoAdjust mode list has filtering at index 1. Other rows have it at
                    // index 2.
                    if (viewModel.PolygonList[polygonIndex].Type == (int)PolygonType.AutoAdjust)
                    {
                        this.cbxMode.SelectedIndex = 1;
                    }
                    else
                    {
                        this.cbxMode.SelectedIndex = 2;
                    }
                    this.SolidPolygonGrid.Visibility = Visibility.Collapsed;
                    this.BrightnessPolygonGrid.Visibility = Visibility.Collapsed;
                    if (viewModel.PolygonList[polygonIndex].Type == (int)PolygonType.EdgeBlending)
                    {
                        this.BlackBorderGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.BlackBorderGrid.Visibility = Visibility.Collapsed;
                    }
                    this.FilteringGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    // A mode code other than 0, 1 or 2 shows the solid layout without changing
                    // cbxMode or the sliders.
                    this.SolidPolygonGrid.Visibility = Visibility.Visible;
                    this.BrightnessPolygonGrid.Visibility = Visibility.Collapsed;
                    if (viewModel.PolygonList[polygonIndex].Type == (int)PolygonType.EdgeBlending)
                    {
                        this.BlackBorderGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.BlackBorderGrid.Visibility = Visibility.Collapsed;
                    }
                    this.FilteringGrid.Visibility = Visibility.Collapsed;
                }

                // The controls are editable only when the row and the overall switch are both
                // enabled.
                if (viewModel.PolygonList[polygonIndex].IsEnable && viewModel.IsAllEnable)
                {
                    viewModel.ControlEnable = true;
                }
                else
                {
                    viewModel.ControlEnable = false;
                }
            }
            // Cleared at the end so that later user slider changes are applied again.
            viewModel.SliderChanging = false;
        }

        /// <summary>
        /// Fills the batch reset entry received through the messenger with one item per current
        /// row. Each item records the row's guid, type, enable state, list index, data record,
        /// record index and panel point keys. Undo of the batch later uses these items to rebuild
        /// the rows, records and shapes.
        /// </summary>
        private void BlackLevelAddResetUndoHistory(object obj)
        {
            // Any other object type is ignored.
            LorviZa.Models.UndoFmpBlackLevelBatchChangePolygonsHistory undoFmpBlackLevelBatchChangePolygonsHistory = obj as LorviZa.Models.UndoFmpBlackLevelBatchChangePolygonsHistory;
            if (undoFmpBlackLevelBatchChangePolygonsHistory != null)
            {
                // AutoAdjust items keep DataIndex -1 and Data null. The batch undo skips null Data
                // when reinserting records and rebuilds AutoAdjust through addAutoAdjust.
                List<UndoFmpBlackLevelCustomPolygonItemInfo> deletedItems = new List<UndoFmpBlackLevelCustomPolygonItemInfo>();

                // ModelIndex i is each row's position in list order at the time this runs.
                for (int i = 0; i < viewModel.PolygonList.Count; i++)
                {
                    var viewModelInfo = viewModel.PolygonList[i];
                    var dataIndex = -1;
                    BlackLevelLocation? dataInfo = null;
                    if (viewModelInfo.Type != (int)PolygonType.AutoAdjust)
                    {
                        // The AutoAdjust row has no data record. Its item keeps DataIndex -1 and
                        // Data null.
                        dataIndex = viewModel.BlAdjustData.PolygonDataList.FindIndex(n => n.Guid == viewModelInfo.Guid);
                        dataInfo = viewModel.BlAdjustData.PolygonDataList[dataIndex];
                    }

                    // Point keys come from the panel shapes as they exist when this handler runs.
                    List<string>? pointKeys = fmpBlackLevelPanel?.GetPolygonPointKeys(viewModelInfo.Guid);

                    // The data record object itself is stored, not a clone. The batch undo clones
                    // it when reinserting.
                    var item = new UndoFmpBlackLevelCustomPolygonItemInfo
                    {
                        Guid = viewModelInfo.Guid,
                        Type = viewModelInfo.Type,
                        Enable = viewModelInfo.IsEnable,
                        ModelIndex = i,
                        Data = dataInfo,
                        DataIndex = dataIndex,
                        PointKeys = pointKeys,
                    };

                    deletedItems.Add(item);
                }

                // Only a non-empty list is recorded, so resetting an empty page adds no history.
                if (0 < deletedItems.Count)
                {
                    // The entry is made owned by this page, so this page's OnUndoCallback accepts
                    // it.
                    undoFmpBlackLevelBatchChangePolygonsHistory.OwnerUIParts = this;
                    undoFmpBlackLevelBatchChangePolygonsHistory.DeletedItems = deletedItems;

                    UndoUtils.Add(undoFmpBlackLevelBatchChangePolygonsHistory);
                }
            }
        }

        /// <summary>
        /// 画面のリセットボタンが押された
        /// </summary>
        private void BlackLevelReset()
        {
            // Blackリセットはあれば0点以上の時に有効ボタン使える
            if(fmpOutputObject != null && Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId) == false)
            {
                return;
            }

            // Rows are removed from the end so that the remaining indices stay valid.
            for (int i = viewModel.PolygonList.Count - 1; i >= 0; i--)
            {
                // For each row, the shape goes first, then its record (found by guid), then the
                // row itself.
                String guid = viewModel.PolygonList[i].Guid;
                fmpBlackLevelPanel.RemoveUIElement(guid);
                foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                {
                    if (loc.Guid == guid)
                    {
                        int j = viewModel.BlAdjustData.PolygonDataList.IndexOf(loc);
                        viewModel.BlAdjustData.PolygonDataList.RemoveAt(j);
                        break;
                    }
                }
                viewModel.PolygonList.RemoveAt(i);
            }
            // The list is now empty, so adding is allowed again, whatever the overall switch
            // state.
            viewModel.AddPolygonBtnEnable = true;
            // The panel view model's data is cleared as well.
            fmpBlackLevelPanel.m_ViewModel.clearData();
            this.SetBlank();
            // The default record is left checked, so a later rebuild of the AutoAdjust row from
            // this record starts enabled.
            viewModel.BlAdjustData.DefaultPolygonData.IsChecked = true;

            // Isload stops LoadpolygonToPanel from adding the AutoAdjust row back after a reset.
            viewModel.BlAdjustData.BlSetting.Isload = true;
        }

        /// <summary>
        /// 1つ上
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void upBtn_Click(object sender, RoutedEventArgs e)
        {
            // The top row cannot move up.
            if (this.polygon_datagrid.SelectedIndex == -1 || this.polygon_datagrid.SelectedIndex == 0)
            {
                return;
            }

            // Only Custom and EdgeBlending rows can be reordered.
            if (!(viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Type == (int)PolygonType.Custom ||
                viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Type == (int)PolygonType.EdgeBlending))
            {
                return;
            }

            // Moves the selected row up one place. SortMaskList then recomputes the Z values from
            // the new list order.
            viewModel.PolygonList.Move(this.polygon_datagrid.SelectedIndex, this.polygon_datagrid.SelectedIndex - 1);
            SortMaskList();

            // Undoに追加
            UndoFmpBlackLevelLayerUpHistory undoFmpBlackLevelLayerUpHistory = new UndoFmpBlackLevelLayerUpHistory();
            // The entry stores no index. Undo and redo act on whichever row is selected, and undo
            // also restores the saved canvas selection.
            undoFmpBlackLevelLayerUpHistory.OwnerUIParts = this;
            undoFmpBlackLevelLayerUpHistory.OldSelectedElementType = this.selectedElementInformation.SelectedElementType;
            undoFmpBlackLevelLayerUpHistory.OldSelectedElementGuid = this.selectedElementInformation.SelectedElementGuid;
            undoFmpBlackLevelLayerUpHistory.OldSelectedBezierPointParentGuid = this.selectedElementInformation.BezierPointParentGuid;
            undoFmpBlackLevelLayerUpHistory.PointParentPolygonGuid = this.selectedElementInformation.PointParentPolygonGuid;
            UndoUtils.Add(undoFmpBlackLevelLayerUpHistory);
        }

        /// <summary>
        /// 1つ下
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void DownBtn_Click(object sender, RoutedEventArgs e)
        {
            // An empty list has nothing to move.
            if (viewModel.PolygonList.Count == 0)
            {
                return;
            }

            // An AutoAdjust row at the bottom stays last, so nothing can move below it.
            if (viewModel.PolygonList[viewModel.PolygonList.Count - 1].Type == (int)PolygonType.AutoAdjust)
            {
                // With AutoAdjust last, the row just above it cannot move down either. In a
                // five-row list with AutoAdjust at index 4, index 3 and higher are refused.
                if (this.polygon_datagrid.SelectedIndex == -1 || this.polygon_datagrid.SelectedIndex >= viewModel.PolygonList.Count - 2)
                {
                    return;
                }
            }
            else
            {
                // Without AutoAdjust last, only the last row (Count - 1) is refused.
                if (this.polygon_datagrid.SelectedIndex == -1 || this.polygon_datagrid.SelectedIndex >= viewModel.PolygonList.Count - 1)
                {
                    return;
                }
            }

            // Only Custom and EdgeBlending rows move.
            if (!(viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Type == (int)PolygonType.Custom ||
                viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Type == (int)PolygonType.EdgeBlending))
            {
                return;
            }

            // Moves the selected row down one place, and the Z values are then recomputed from the
            // new order.
            viewModel.PolygonList.Move(this.polygon_datagrid.SelectedIndex, this.polygon_datagrid.SelectedIndex + 1);
            SortMaskList();

            // Undoに追加
            UndoFmpBlackLevelLayerDownHistory undoFmpBlackLevelLayerDownHistory = new UndoFmpBlackLevelLayerDownHistory();
            undoFmpBlackLevelLayerDownHistory.OwnerUIParts = this;
            undoFmpBlackLevelLayerDownHistory.OldSelectedElementType = this.selectedElementInformation.SelectedElementType;
            undoFmpBlackLevelLayerDownHistory.OldSelectedElementGuid = this.selectedElementInformation.SelectedElementGuid;
            undoFmpBlackLevelLayerDownHistory.OldSelectedBezierPointParentGuid = this.selectedElementInformation.BezierPointParentGuid;
            undoFmpBlackLevelLayerDownHistory.PointParentPolygonGuid = this.selectedElementInformation.PointParentPolygonGuid;
            UndoUtils.Add(undoFmpBlackLevelLayerDownHistory);
        }

        /// <summary>
        /// 追加ボタン
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void addPolygonBtn_Click(object sender, RoutedEventArgs e)
        {
            // A user click runs the Action path, which creates a new row, a new shape and an undo
            // entry.
            this.AddCustomPolygon(ExecutionMode.Action);
        }

        /// <summary>
        /// カスタムポリゴン追加
        /// </summary>
        /// <param name="executionMode">実行モード</param>
        /// <param name="historyItem">復元するカスタムポリゴンの情報</param>
        private void AddCustomPolygon(ExecutionMode executionMode, UndoFmpBlackLevelCustomPolygonItemInfo? historyItem = null)
        {
            // Set only by the Action path. The undo entry below reads it.
            PolygonModel? newModel = null;

            // Action creates a fresh custom row at index 0 and a panel shape with the same fixed
            // size and position arguments that new edge-blending shapes use.
            if (executionMode == ExecutionMode.Action)
            {
                // ビューモデルとモデルに追加
                newModel = AddViewModelData(PolygonType.Custom);

                // マスクを追加
                this.fmpBlackLevelPanel.AddPolygon(newModel.Guid, newModel.ZIndex, 576, 324, 760, 340);
            }
            else if (executionMode == ExecutionMode.Undo)
            {
                // カスタムポリゴン削除をUndo

                // ポリゴンを復活させる
                if (historyItem.Type == (int)PolygonType.AutoAdjust)
                {
                    // A deleted AutoAdjust row is rebuilt through addAutoAdjust, which also puts
                    // its image back when the setting is enabled.
                    this.addAutoAdjust(historyItem.Enable, historyItem.Guid);
                }
                else
                {
                    // モデルに追加
                    BlackLevelLocation? location = historyItem.Data.DeepClone();
                    // The record is cloned before insertion, so later edits do not change the copy
                    // held by the history entry. historyItem and its Data must not be null on this
                    // path.
                    viewModel.BlAdjustData.PolygonDataList.Insert(historyItem.DataIndex, location);
                    // Inserted after the record, so AddViewModelData finds the record by guid and
                    // fills the row from it.
                    AddViewModelData((PolygonType)historyItem.Type, historyItem.Guid, historyItem.ModelIndex);

                    // The shape is rebuilt from copies of the stored point, original point,
                    // control point and original control point lists.
                    ObservableCollection<Point> points = new ObservableCollection<Point>();
                    foreach (var chip in location.PointCollection)
                    {
                        Point point = new Point { X = chip.X, Y = chip.Y };
                        points.Add(point);
                    }

                    ObservableCollection<Point> pointsOri = new ObservableCollection<Point>();
                    foreach (var chip in location.PointCollectionOri)
                    {
                        Point point = new Point { X = chip.X, Y = chip.Y };
                        pointsOri.Add(point);
                    }

                    ObservableCollection<Point> controls = new ObservableCollection<Point>();
                    foreach (var chip in location.ContrlPointCollection)
                    {
                        Point point = new Point { X = chip.X, Y = chip.Y };
                        controls.Add(point);
                    }

                    ObservableCollection<Point> controlsOri = new ObservableCollection<Point>();
                    foreach (var chip in location.ContrlPointCollectionOri)
                    {
                        Point point = new Point { X = chip.X, Y = chip.Y };
                        controlsOri.Add(point);
                    }

                    // historyItem.PointKeys carries the keys read from the panel before the
                    // delete.
                    this.fmpBlackLevelPanel.LoadAddPolygon(location.Guid, location.Zindex, points, pointsOri, controls, controlsOri, location.Left, location.Top, location.IsChecked, historyItem.PointKeys);
                }

                // The redraw starts at the restored row and moves upward, then requests an upload.
                this.RefreshAllPolygon(historyItem.Guid, true);
            }
            else
            {
                // カスタムポリゴン追加をRedo

                // ポリゴンを復活させる
                if (historyItem.Type == (int)PolygonType.AutoAdjust)
                {
                    // An AutoAdjust add is redone by rebuilding the row and image, then redrawing
                    // from it.
                    this.addAutoAdjust(historyItem.Enable, historyItem.Guid);
                    this.RefreshAllPolygon(historyItem.Guid, true);
                }
                else
                {
                    // モデルに追加
                    BlackLevelLocation? location = historyItem.Data;
                    // Redo inserts the stored record object without cloning. The shape is then
                    // created from the fixed arguments together with the stored point keys.
                    viewModel.BlAdjustData.PolygonDataList.Insert(historyItem.DataIndex, location);
                    AddViewModelData((PolygonType)historyItem.Type, historyItem.Guid, historyItem.ModelIndex);

                    // マスクを追加
                    this.fmpBlackLevelPanel.AddPolygon(location.Guid, location.Zindex, 576, 324, 760, 340, historyItem.PointKeys);
                }
            }

            // Adding is disabled once 99 non-EdgeBlending rows exist. Otherwise it follows the
            // overall enable switch.
            if (viewModel.PolygonList.Where(x => x.Type != (int)PolygonType.EdgeBlending).ToList().Count >= 99)
            {
                // 閾値になった場合

                viewModel.AddPolygonBtnEnable = false;
            }
            else if (viewModel.IsAllEnable)
            {
                // 閾値未満

                // 全体表示が有効の場合
                viewModel.AddPolygonBtnEnable = true;
            }
            else
            {
                // 全体表示が無効の場合
                viewModel.AddPolygonBtnEnable = false;
            }

            // Only the user's add records history.
            if (executionMode == ExecutionMode.Action)
            {
                // Undoに追加

                try
                {
                    if (newModel == null)
                    {
                        throw new InvalidOperationException(DebugInfo.FormatMessage("newModel is null"));
                    }
                }
                catch (InvalidOperationException ex)
                {
                    LogUtils.Error(ex);
                    return;
                }

                // Redo用にカスタムポリゴンを復元する情報を保持しておく
                List<string> pointKeys = this.fmpBlackLevelPanel.GetPolygonPointKeys(newModel.Guid);
                // The data index is where redo reinserts the record.
                int dataIndex = viewModel.BlAdjustData.PolygonDataList.FindIndex(n => n.Guid == newModel.Guid);
                // The record is cloned so that later edits do not change what redo restores.
                BlackLevelLocation? data = viewModel.BlAdjustData.PolygonDataList[dataIndex].DeepClone();

                // ModelIndex 0 matches the position AddViewModelData gave the new row.
                UndoFmpBlackLevelAddCustomPolygonHistory undoFmpBlackLevelAddCustomPolygonHistory = new UndoFmpBlackLevelAddCustomPolygonHistory();
                undoFmpBlackLevelAddCustomPolygonHistory.OwnerUIParts = this;
                undoFmpBlackLevelAddCustomPolygonHistory.AddedItem = new UndoFmpBlackLevelCustomPolygonItemInfo
                {
                    Guid = newModel.Guid,
                    Type = newModel.Type,
                    Enable = newModel.IsEnable,
                    ModelIndex = 0,
                    Data = data,
                    DataIndex = dataIndex,
                    PointKeys = pointKeys
                };
                UndoUtils.Add(undoFmpBlackLevelAddCustomPolygonHistory);
            }
        }

        /// <summary>
        /// 追加時のViewModelとModelのデータ作成
        /// </summary>
        /// <param name="polygonType">ポリゴンの種別</param>
        /// <param name="guid">GUID</param>
        /// <returns>追加したViewModelのデータ</returns>
        private PolygonModel AddViewModelData(PolygonType polygonType, string guid = "", int newIndex = 0, bool isAutoAdjustEnable = true)
        {
            // Returns the new row model after inserting it into PolygonList and, for a brand-new
            // polygon, adding its record. Numbering, Z order and guid come from the existing rows
            // and records, and a passed guid selects a saved record to copy settings from.
            PolygonType type = polygonType;

            // Rows of the same type drive both the number and, for AutoAdjust, the replacement
            // below.
            var sameModels = viewModel.PolygonList.Where(x => x.Type == (int)type).ToList();
            // The first row of a type gets number 1.
            int count = 1;

            // 100点以上追加できないので追加枠もない
            if (0 < sameModels.Count)
            {
                count = sameModels.Max(o => o.CountIndex) + 1;
                // Numbering continues from the highest CountIndex of the same type. Past 99, the
                // lowest free number from 1 to 99 is reused. For example, with 1, 2 and 99 taken,
                // the next number is 3. If all 99 are taken, count stays at max + 1.
                if (count > 99)
                {
                    // 追加枠が存在するか確認(100~1は無いのでまず1から)
                    for (int i = 1; 99 >= i; i++)
                    {
                        // Each candidate number from 1 upward is searched for among the same-type
                        // rows, and the first unused one is taken.
                        if (sameModels.Find(o => o.CountIndex == i) == null)
                        {
                            count = i;
                            break;
                        }
                    }
                }
            }

            // Only one AutoAdjust row is allowed. Any existing one is replaced.
            if (polygonType == PolygonType.AutoAdjust && 0 < sameModels.Count)
            {
                // ビューモデルから削除
                foreach (var model in sameModels)
                {
                    // Removing the existing AutoAdjust rows leaves at most one in the list.
                    viewModel.PolygonList.Remove(model);
                }
            }

            // New rows start not inverted. AutoAdjust takes its enable flag from the caller, and
            // other types start enabled.
            var setModel = new PolygonModel();
            setModel.Type = (int)type;
            setModel.IsInvert = false;
            setModel.IsEnable = (polygonType == PolygonType.AutoAdjust ? isAutoAdjustEnable : true);
            // Row checkboxes are usable only while the saved setting Enable is 1.
            if (viewModel.BlAdjustData.BlSetting.Enable != 1)
            {
                setModel.IsItemEnable = false;
            }
            else
            {
                setModel.IsItemEnable = true;
            }

            // AutoAdjust sits at Z 0. Any other row goes one above the current maximum. The first
            // row in an empty list also gets 0.
            if (polygonType == PolygonType.AutoAdjust || viewModel.PolygonList.Count == 0)
            {
                setModel.ZIndex = 0;
            }
            else
            {
                // Example: rows at Z 6, 7 and 8 give the new row Z 9, above every existing row.
                setModel.ZIndex = viewModel.PolygonList.Max(c => c.ZIndex) + 1;
            }
            // The number chosen above. A new record copies it.
            setModel.CountIndex = count;
            // A passed guid is kept only for AutoAdjust. For other types, a guid taken from
            // existing data replaces this one below.
            setModel.Guid = (type == PolygonType.AutoAdjust && !string.IsNullOrEmpty(guid) ? guid : Guid.NewGuid().ToString());

            // AutoAdjust is appended at the end, while other rows go to newIndex, so AutoAdjust
            // stays last.
            if (polygonType == PolygonType.AutoAdjust)
            {
                viewModel.PolygonList.Add(setModel);
            }
            else
            {
                // newIndex defaults to 0, the top of the list.
                viewModel.PolygonList.Insert(newIndex, setModel);
            }

            if (type == PolygonType.Custom || type == PolygonType.EdgeBlending)
            {
                // An empty guid means a brand-new polygon that needs its own data record.
                // Otherwise the record already exists and the row is filled from it.
                if (guid.Length == 0)
                {
                    // モデルのデータ
                    BlackLevelLocation location = new BlackLevelLocation();
                    location.Guid = setModel.Guid;
                    location.Zindex = setModel.ZIndex;
                    location.CountIndex = setModel.CountIndex;
                    location.PolygonType = (int)type;
                    // The new record goes to the end of PolygonDataList while its row goes to
                    // newIndex in PolygonList, so the two lists need not share an order.
                    viewModel.BlAdjustData.PolygonDataList.Add(location);
                }
                else
                {
                    // 取消データ
                    var dataList = viewModel.BlAdjustData.PolygonDataList.Where(x => x.Guid == guid).ToList();
                    // If no record carries the guid, the row keeps the fresh guid and default
                    // values.
                    if (dataList.Count > 0)
                    {
                        // Every stored field is copied into the row, so it shows the saved state.
                        setModel.IsEnable = dataList[0].IsChecked;
                        setModel.ZIndex = dataList[0].Zindex;
                        setModel.CountIndex = dataList[0].CountIndex;
                        setModel.Guid = dataList[0].Guid;
                        setModel.PolygonMode = dataList[0].Mode;
                        setModel.SolidPolygonRed = dataList[0].SolidPolygonRed;
                        setModel.SolidPolygonGreen = dataList[0].SolidPolygonGreen;
                        setModel.SolidPolygonBlue = dataList[0].SolidPolygonBlue;
                        setModel.BrightnessPolygonRed = dataList[0].BrightnessPolygonRed;
                        setModel.BrightnessPolygonGreen = dataList[0].BrightnessPolygonGreen;
                        setModel.BrightnessPolygonBlue = dataList[0].BrightnessPolygonBlue;
                        setModel.BorderWidth = dataList[0].BlackBorderWidth;
                        setModel.FilteringMethod = dataList[0].FilteringMethod;
                        setModel.Strength = dataList[0].Strength;
                        setModel.IsSolidLinked = dataList[0].IsSolidLinked;
                        setModel.IsBrightnessLinked = dataList[0].IsBrightnessLinked;
                    }
                }
            }
            else if (type == PolygonType.AutoAdjust)
            {
                // An empty guid on DefaultPolygonData means it has never been created, so a new
                // default record is built from this row.
                if (viewModel.BlAdjustData.DefaultPolygonData.Guid.Length == 0)
                {
                    // デフォルトのモデルのデータ
                    BlackLevelLocation location = new BlackLevelLocation();
                    // A new default record starts in mode 0 with the row's guid, Z and number.
                    location.Guid = setModel.Guid;
                    location.Zindex = setModel.ZIndex;
                    location.CountIndex = setModel.CountIndex;
                    location.Mode = 0;
                    // This replaces DefaultPolygonData with the fresh record.
                    viewModel.BlAdjustData.DefaultPolygonData = location;
                }
                else
                {
                    // デフォルトのモデルの取消データ
                    setModel.IsEnable = viewModel.BlAdjustData.DefaultPolygonData.IsChecked;
                    // An existing default record overrides the row's guid, enable flag and
                    // settings, so the guid and enable flag passed in apply only when a new
                    // default record is made.
                    setModel.ZIndex = viewModel.BlAdjustData.DefaultPolygonData.Zindex;
                    setModel.CountIndex = viewModel.BlAdjustData.DefaultPolygonData.CountIndex;
                    setModel.Guid = viewModel.BlAdjustData.DefaultPolygonData.Guid;
                    setModel.PolygonMode = viewModel.BlAdjustData.DefaultPolygonData.Mode;
                    setModel.SolidPolygonRed = viewModel.BlAdjustData.DefaultPolygonData.SolidPolygonRed;
                    setModel.SolidPolygonGreen = viewModel.BlAdjustData.DefaultPolygonData.SolidPolygonGreen;
                    setModel.SolidPolygonBlue = viewModel.BlAdjustData.DefaultPolygonData.SolidPolygonBlue;
                    setModel.BrightnessPolygonRed = viewModel.BlAdjustData.DefaultPolygonData.BrightnessPolygonRed;
                    setModel.BrightnessPolygonGreen = viewModel.BlAdjustData.DefaultPolygonData.BrightnessPolygonGreen;
                    setModel.BrightnessPolygonBlue = viewModel.BlAdjustData.DefaultPolygonData.BrightnessPolygonBlue;
                    setModel.BorderWidth = viewModel.BlAdjustData.DefaultPolygonData.BlackBorderWidth;
                    setModel.FilteringMethod = viewModel.BlAdjustData.DefaultPolygonData.FilteringMethod;
                    setModel.Strength = viewModel.BlAdjustData.DefaultPolygonData.Strength;
                    setModel.IsSolidLinked = viewModel.BlAdjustData.DefaultPolygonData.IsSolidLinked;
                    setModel.IsBrightnessLinked = viewModel.BlAdjustData.DefaultPolygonData.IsBrightnessLinked;
                }

                // 初期表示はEdgeBlendingになっているので
                setModel.PolygonMode = viewModel.BlAdjustData.DefaultPolygonData.Mode;
            }

            return setModel;
        }

        /// <summary>
        /// 選択ポリゴン変更時の処理
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void polygon_datagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selected row is scrolled into view before its settings are loaded into the
            // controls.
            if (this.polygon_datagrid.SelectedIndex != -1)
            {
                this.polygon_datagrid.ScrollIntoView(this.polygon_datagrid.Items[this.polygon_datagrid.SelectedIndex]);

                // The row model at the new index supplies the guid and enable flag.
                var polygon = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex];
                String guid = polygon.Guid;
                if (polygon.IsEnable && viewModel.IsAllEnable)
                {
                    viewModel.ControlEnable = true;
                }
                else
                {
                    viewModel.ControlEnable = false;
                }

                // With the grid already on this row, BlackLevelSelectedChange loads the row's
                // mode, colours and links into the controls.
                this.BlackLevelSelectedChange(guid);

                // The selected guid is handed to the view model.
                viewModel.SelectedGuid = guid;
            }
            else
            {
                // An empty guid clears the mask selection on the panel.
                this.fmpBlackLevelPanel.SetMaskSelected("", false);
            }

            // Undoに追加(DataGridをマウスで操作したときのみ)
            if (this._isDataGridMouseClicking)
            {
                // The old values describe the state at preview mouse down. The new index is the
                // row just selected, or -1.
                var undoFmpBlackLevelChangeSelectionHistory = new UndoFmpBlackLevelChangeSelectionHistory();
                undoFmpBlackLevelChangeSelectionHistory.OwnerUIParts = this;
                undoFmpBlackLevelChangeSelectionHistory.OldItemIndex = this._dataGridSelectedIndexMouseClicking;
                undoFmpBlackLevelChangeSelectionHistory.OldSelectedElementType = this.selectedElementInformation.SelectedElementType;
                undoFmpBlackLevelChangeSelectionHistory.OldSelectedElementGuid = this.selectedElementInformation.SelectedElementGuid;
                undoFmpBlackLevelChangeSelectionHistory.OldSelectedBezierPointParentGuid = this.selectedElementInformation.BezierPointParentGuid;
                undoFmpBlackLevelChangeSelectionHistory.PointParentPolygonGuid = this.selectedElementInformation.PointParentPolygonGuid;
                // Replaying sets the grid back to this index on redo.
                undoFmpBlackLevelChangeSelectionHistory.NewItemIndex = this.polygon_datagrid.SelectedIndex;
                UndoUtils.Add(undoFmpBlackLevelChangeSelectionHistory);
            }
        }

        /// <summary>
        /// SolidAllをONにした場合の処理
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void allEnable_tgSwitch_Checked(object sender, RoutedEventArgs e)
        {
            // The output object id is given to the panel again before the rows are rebuilt.
            RightFloatingWindowViewModel? rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
            string showDeviceId = string.Empty;
            if (rightFloatingWindowViewModel != null)
            {
                showDeviceId = rightFloatingWindowViewModel.ShowDeviceId;
                if (!string.IsNullOrEmpty(showDeviceId))
                {
                    // The id is passed only when the floating window has a non-empty device id.
                    this.fmpBlackLevelPanel.SetObjectId(showDeviceId);
                }
            }

            // Turning the switch on reloads every polygon from data.
            LoadpolygonToPanel();

            /// FMPはブレンド調整を全体表示するためにマスクを作る（EventHandlerで処理）
            foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
            {
                // The selected polygon is re-sent so that its controls and mask selection are
                // restored after the reload.
                if (loc.Selected)
                {
                    // Sending through the messenger runs BlackLevelSelectedChange for the record
                    // that was selected before the reload.
                    WeakReferenceMessenger.Default.Send(loc.Guid, MessageToken.BlackLevelSelectedChange);
                }
            }
            // The reorder buttons come back with the switch, since the off handler disabled them.
            upBtn.IsEnabled = true;
            DownBtn.IsEnabled = true;

            // Undoに追加
            UndoPropertyValueList undo = new UndoPropertyValueList();

            // Recorded as false to true. Undo sets the switch back, which runs the off handler.
            UndoPropertyValue undoProperty = UndoUtils.CreateUndoPropertyHistory(this, "IsAllEnable", false, true);
            undo.PropertyValues.Add(undoProperty);

            undo.OwnerUIParts = this;
            UndoUtils.Add(undo);
        }

        /// <summary>
        /// SolidAllをOFFにした場合の処理
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">引数</param>
        private void allEnable_tgSwitch_Unchecked(object sender, RoutedEventArgs e)
        {
            // Switching off locks the reorder buttons, the edit controls and adding.
            upBtn.IsEnabled = false;
            DownBtn.IsEnabled = false;
            viewModel.ControlEnable = false;
            viewModel.AddPolygonBtnEnable = false;

            // Turning the switch off disables every row and mask without deleting any data.
            foreach (var loc in viewModel.PolygonList)
            {
                // Each row's checkbox is disabled and its mask is turned off on the panel.
                loc.IsItemEnable = false;
                this.fmpBlackLevelPanel.SetMaskEnable(loc.Guid, false);
            }

            // Undoに追加
            UndoPropertyValueList undo = new UndoPropertyValueList();

            // Recorded as true to false, so undo turns the switch back on and the on handler
            // reloads the rows.
            UndoPropertyValue undoProperty = UndoUtils.CreateUndoPropertyHistory(this, "IsAllEnable", true, false);
            undo.PropertyValues.Add(undoProperty);

            undo.OwnerUIParts = this;
            UndoUtils.Add(undo);
        }

        /// <summary>
        /// RGB値の変更上記
        /// </summary>
        /// <param name="rgb">変更対象のRGB(Solid/Brightness/Border)</param>
        private void BlackLevelRGBChangeValue(String rgb)
        {
            // 2点以外はBlackLevel設定では無視
            if(fmpOutputObject != null && Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId) == false)
            {
                return;
            }

            // お化けっぽい動作の抑制
            if (viewModel.SliderChanging) return;

            // RGBチェックボックスがOff
            if (rgb == "")
            {
                // An empty payload redraws every row without requesting an upload.
                this.RefreshAllPolygon("", false);
                return;
            }
            // A channel change needs a selected row to apply to.
            if (this.polygon_datagrid.SelectedIndex != -1)
            {
                // While a slider drag is running, SliderChanging returned early above, so drag
                // changes reach the row only through the drag-completed handlers, which call
                // BlackLevelRGBChange directly.
                this.BlackLevelRGBChange(rgb);
            }
        }

        /// <summary>
        /// Queues a marker request for the marker loop. Messages about another object are ignored.
        /// </summary>
        private void BlackLevelUpdateMarker(String guid)
        {
            if (fmpOutputObject != null && Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId) == false)
            {
                return;
            }

            // MESSAGEキューをクリア
            viewModel.SetMarkerQueue.Clear();

            viewModel.SetMarkerQueue.Enqueue(guid);
        }

        /// <summary>
        /// Adds an edge-blending or custom polygon when asked through the messenger. The
        /// edge-blending path creates the row and shape without a redraw, an add-button update or a
        /// history entry. The custom path runs the normal add button handler.
        /// </summary>
        private void BlackLevelAddPolygon(String guid)
        {
            // Messages about another object are ignored.
            if(fmpOutputObject != null && Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId) == false)
            {
                return;
            }

            // Edgeボタンを押す or CustomカスタムのAddボタンを押す.
            if (guid == "EdgeBlending")
            {
                // ビューモデルとモデルに追加
                PolygonModel newModel = AddViewModelData(PolygonType.EdgeBlending);

                // マスクを追加
                this.fmpBlackLevelPanel.AddPolygon(newModel.Guid, newModel.ZIndex, 576, 324, 760, 340);
            }
            else
            {
                // A payload other than "EdgeBlending" goes through the add button handler and so
                // records an undo entry.
                this.addPolygonBtn_Click(this, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Redraws from the given row upward without requesting an upload. An empty guid redraws
        /// every row.
        /// </summary>
        private void BlackLevelRefreshPolygon(String guid)
        {
            if(fmpOutputObject != null && Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId) == false)
            {
                return;
            }
            this.RefreshAllPolygon(guid, false);
        }

        /// <summary>
        /// 言語切替
        /// </summary>
        /// <param name="guid"></param>
        private void BlackLevelRefreshLanguage(String guid)
        {
            if(fmpOutputObject != null && Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId) == false)
            {
                return;
            }

            // Refreshing the items view re-reads each row's bindings, so text that depends on the
            // language is shown again.
            this.polygon_datagrid.Items.Refresh();
        }

        /// <summary>
        /// RGB値の変更下記
        /// </summary>
        /// <param name="rgb">変更対象のRGB(Solid/Brightness/Border)</param>
        private void BlackLevelRGBChange(String rgb)
        {
            // Applies the changed colour from the view model's Last* values to the selected row,
            // its record and, in solid mode, the panel view model. It then redraws from that row
            // upward and requests an upload.
            if (this.polygon_datagrid.SelectedIndex != -1)
            {
                String guid = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Guid;
                // Mode 0 is solid paint.
                if (viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].PolygonMode == 0)
                {
                    // While linked, all three channels are copied, whichever slider moved.
                    if (viewModel.IsSolidLinked)
                    {
                        fmpBlackLevelPanel.m_ViewModel.PolygonSolidRed = viewModel.LastSolidRed;
                        fmpBlackLevelPanel.m_ViewModel.PolygonSolidGreen = viewModel.LastSolidGreen;
                        fmpBlackLevelPanel.m_ViewModel.PolygonSolidBlue = viewModel.LastSolidBlue;
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].SolidPolygonRed = viewModel.LastSolidRed;
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].SolidPolygonGreen = viewModel.LastSolidGreen;
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].SolidPolygonBlue = viewModel.LastSolidBlue;
                    }
                    else if (rgb == "R")
                    {
                        // When unlinked, only the channel named by rgb goes to the row and the
                        // panel view model. Other values of rgb change neither.
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].SolidPolygonRed = viewModel.LastSolidRed;
                        fmpBlackLevelPanel.m_ViewModel.PolygonSolidRed = viewModel.LastSolidRed;
                    }
                    else if (rgb == "G")
                    {
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].SolidPolygonGreen = viewModel.LastSolidGreen;
                        fmpBlackLevelPanel.m_ViewModel.PolygonSolidGreen = viewModel.LastSolidGreen;
                    }
                    else if (rgb == "B")
                    {
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].SolidPolygonBlue = viewModel.LastSolidBlue;
                        fmpBlackLevelPanel.m_ViewModel.PolygonSolidBlue = viewModel.LastSolidBlue;
                    }

                    // The saved record takes all three Last* channels in either case.
                    foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                    {
                        if (loc.Guid == guid)
                        {
                            loc.SolidPolygonRed = viewModel.LastSolidRed;
                            loc.SolidPolygonGreen = viewModel.LastSolidGreen;
                            loc.SolidPolygonBlue = viewModel.LastSolidBlue;
                            break;
                        }
                    }
                }
                else if (viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].PolygonMode == 1)
                {
                    // Brightness mode updates the row and the records only. Brightness masks are
                    // rebuilt from the row during the redraw.
                    if (viewModel.IsBrightnessLinked)
                    {
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].BrightnessPolygonRed = viewModel.LastBrightnessRed;
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].BrightnessPolygonGreen = viewModel.LastBrightnessGreen;
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].BrightnessPolygonBlue = viewModel.LastBrightnessBlue;
                    }
                    else if (rgb == "R")
                    {
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].BrightnessPolygonRed = viewModel.LastBrightnessRed;
                    }
                    else if (rgb == "G")
                    {
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].BrightnessPolygonGreen = viewModel.LastBrightnessGreen;
                    }
                    else if (rgb == "B")
                    {
                        viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].BrightnessPolygonBlue = viewModel.LastBrightnessBlue;
                    }

                    // The AutoAdjust row keeps its brightness in DefaultPolygonData.
                    if (viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Type == (int)PolygonType.AutoAdjust)
                    {
                        viewModel.BlAdjustData.DefaultPolygonData.BrightnessPolygonRed = viewModel.LastBrightnessRed;
                        viewModel.BlAdjustData.DefaultPolygonData.BrightnessPolygonGreen = viewModel.LastBrightnessGreen;
                        viewModel.BlAdjustData.DefaultPolygonData.BrightnessPolygonBlue = viewModel.LastBrightnessBlue;
                    }

                    // Non-AutoAdjust rows keep their brightness in the matching record.
                    foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                    {
                        if (loc.Guid == guid)
                        {
                            loc.BrightnessPolygonRed = viewModel.LastBrightnessRed;
                            loc.BrightnessPolygonGreen = viewModel.LastBrightnessGreen;
                            loc.BrightnessPolygonBlue = viewModel.LastBrightnessBlue;
                            break;
                        }
                    }
                }

                // Redraws from the selected row upward. The default isUpload is true, so an upload
                // is requested.
                this.RefreshAllPolygon(guid);
            }
        }

        /// <summary>
        /// マウス移動した座標が送られてきた
        /// </summary>
        private void BlackLevelMouseMove(String type)
        {
            if (fmpOutputObject != null && Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId) == false)
            {
                return;
            }

            // マウスがViewからCanvasに出た時は何もしない
            if (type == "")
            {
                // The readouts are cleared when the pointer leaves the canvas.
                this.redTextBox.Text = "";
                this.greenTextBox.Text = "";
                this.blueTextBox.Text = "";
                return;
            }

            // The view model reads from the canvas at the panel's stored pointer position m_MovX
            // and m_MovY. The readouts then show its RedValue, GreenValue and BlueValue.
            viewModel.UploadCoordinatesRgb(this.fmpBlackLevelPanel._canvas, this.fmpBlackLevelPanel.m_MovX, this.fmpBlackLevelPanel.m_MovY);

            this.redTextBox.Text = viewModel.RedValue.ToString();
            this.greenTextBox.Text = viewModel.GreenValue.ToString();
            this.blueTextBox.Text = viewModel.BlueValue.ToString();
        }

        /// <summary>
        /// SilderBrightness_Dragが始まった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderBrightness_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // SliderChanging stays set for the whole drag, so BlackLevelRGBChangeValue ignores the
            // live value changes.
            viewModel.SliderChanging = true;
        }

        /// <summary>
        /// SilderBrightness_Dragが終わった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderBrightness_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            /// マスクを更新する
            this.RefreshAllPolygon("", false);
            // Cleared after the redraw. The redraw requests no upload, because the upload loop
            // sets the view brightness to 0 when it builds its image.
            viewModel.SliderChanging = false;
        }

        /// <summary>
        /// SilderSolidRed_Dragが始まった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderSolidRed_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Marks a drag in progress, so live value changes are ignored until DragCompleted.
            viewModel.SliderChanging = true;

            // All three channels are captured at drag start because linked sliders can move
            // together.
            this._sliderRedDragStartValue = viewModel.SolidPolygonRed;
            this._sliderGreenDragStartValue = viewModel.SolidPolygonGreen;
            this._sliderBlueDragStartValue = viewModel.SolidPolygonBlue;
        }

        /// <summary>
        /// SilderSolidRed_Dragが終わった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderSolidRed_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            /// マスクを更新してアップロードする
            this.BlackLevelRGBChange("R");
            // Cleared only after BlackLevelRGBChange has applied the final value.
            viewModel.SliderChanging = false;

            // If any channel differs from its drag-start value, an entry is recorded. A drag that
            // ends where it began adds nothing.
            if ((this._sliderRedDragStartValue != viewModel.SolidPolygonRed) ||
                (this._sliderGreenDragStartValue != viewModel.SolidPolygonGreen) ||
                (this._sliderBlueDragStartValue != viewModel.SolidPolygonBlue))
            {
                // RGB names the dragged channel, so undo and redo push the same channel through
                // BlackLevelRGBChange.
                UndoUtils.Add(
                              new UndoFmpBlackLevelChangeColorsHistory
                              {
                                  OwnerUIParts = this,
                                  ColorType = FmpBlackLevelColorType.Solid,
                                  RGB = "R",
                                  OldRed = this._sliderRedDragStartValue,
                                  OldGreen = this._sliderGreenDragStartValue,
                                  OldBlue = this._sliderBlueDragStartValue,
                                  NewRed = viewModel.SolidPolygonRed,
                                  NewGreen = viewModel.SolidPolygonGreen,
                                  NewBlue = viewModel.SolidPolygonBlue
                              });
            }
        }

        /// <summary>
        /// SilderSolidGreen_Dragが始まった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderSolidGreen_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Same start capture as the red slider.
            viewModel.SliderChanging = true;

            this._sliderRedDragStartValue = viewModel.SolidPolygonRed;
            this._sliderGreenDragStartValue = viewModel.SolidPolygonGreen;
            this._sliderBlueDragStartValue = viewModel.SolidPolygonBlue;
        }

        /// <summary>
        /// SilderSolidGreen_Dragが終わった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderSolidGreen_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            /// マスクを更新してアップロードする
            this.BlackLevelRGBChange("G");
            // Green is applied. With linking on, all three channels are copied regardless.
            viewModel.SliderChanging = false;

            if ((this._sliderRedDragStartValue != viewModel.SolidPolygonRed) ||
                (this._sliderGreenDragStartValue != viewModel.SolidPolygonGreen) ||
                (this._sliderBlueDragStartValue != viewModel.SolidPolygonBlue))
            {
                UndoUtils.Add(
                              new UndoFmpBlackLevelChangeColorsHistory
                              {
                                  OwnerUIParts = this,
                                  ColorType = FmpBlackLevelColorType.Solid,
                                  RGB = "G",
                                  OldRed = this._sliderRedDragStartValue,
                                  OldGreen = this._sliderGreenDragStartValue,
                                  OldBlue = this._sliderBlueDragStartValue,
                                  NewRed = viewModel.SolidPolygonRed,
                                  NewGreen = viewModel.SolidPolygonGreen,
                                  NewBlue = viewModel.SolidPolygonBlue
                              });
            }
        }

        /// <summary>
        /// SilderSolidBlue_Dragが始まった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderSolidBlue_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            viewModel.SliderChanging = true;

            this._sliderRedDragStartValue = viewModel.SolidPolygonRed;
            this._sliderGreenDragStartValue = viewModel.SolidPolygonGreen;
            this._sliderBlueDragStartValue = viewModel.SolidPolygonBlue;
        }

        /// <summary>
        /// SilderSolidBlue_Dragが終わった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderSolidBlue_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            /// マスクを更新してアップロードする
            this.BlackLevelRGBChange("B");
            // The final blue value, or all channels when linked, is applied before SliderChanging
            // drops.
            viewModel.SliderChanging = false;

            if ((this._sliderRedDragStartValue != viewModel.SolidPolygonRed) ||
                (this._sliderGreenDragStartValue != viewModel.SolidPolygonGreen) ||
                (this._sliderBlueDragStartValue != viewModel.SolidPolygonBlue))
            {
                UndoUtils.Add(
                              new UndoFmpBlackLevelChangeColorsHistory
                              {
                                  OwnerUIParts = this,
                                  ColorType = FmpBlackLevelColorType.Solid,
                                  RGB = "B",
                                  OldRed = this._sliderRedDragStartValue,
                                  OldGreen = this._sliderGreenDragStartValue,
                                  OldBlue = this._sliderBlueDragStartValue,
                                  NewRed = viewModel.SolidPolygonRed,
                                  NewGreen = viewModel.SolidPolygonGreen,
                                  NewBlue = viewModel.SolidPolygonBlue
                              });
            }
        }

        /// <summary>
        /// SilderBrightnessRed_Dragが始まった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderBrightnessRed_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Brightness drags capture the brightness colours, not the solid ones.
            viewModel.SliderChanging = true;

            this._sliderRedDragStartValue = viewModel.BrightnessPolygonRed;
            this._sliderGreenDragStartValue = viewModel.BrightnessPolygonGreen;
            this._sliderBlueDragStartValue = viewModel.BrightnessPolygonBlue;
        }

        /// <summary>
        /// SilderBrightnessRed_Dragが終わった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderBrightnessRed_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            /// マスクを更新してアップロードする
            this.BlackLevelRGBChange("R");
            // The red brightness value is applied, and history follows if anything changed.
            viewModel.SliderChanging = false;

            if ((this._sliderRedDragStartValue != viewModel.BrightnessPolygonRed) ||
                (this._sliderGreenDragStartValue != viewModel.BrightnessPolygonGreen) ||
                (this._sliderBlueDragStartValue != viewModel.BrightnessPolygonBlue))
            {
                UndoUtils.Add(
                              new UndoFmpBlackLevelChangeColorsHistory
                              {
                                  OwnerUIParts = this,
                                  ColorType = FmpBlackLevelColorType.Brightness,
                                  RGB = "R",
                                  OldRed = this._sliderRedDragStartValue,
                                  OldGreen = this._sliderGreenDragStartValue,
                                  OldBlue = this._sliderBlueDragStartValue,
                                  NewRed = viewModel.BrightnessPolygonRed,
                                  NewGreen = viewModel.BrightnessPolygonGreen,
                                  NewBlue = viewModel.BrightnessPolygonBlue
                              });
            }
        }

        /// <summary>
        /// SilderBrightnessGreen_Dragが始まった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderBrightnessGreen_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            viewModel.SliderChanging = true;

            this._sliderRedDragStartValue = viewModel.BrightnessPolygonRed;
            this._sliderGreenDragStartValue = viewModel.BrightnessPolygonGreen;
            this._sliderBlueDragStartValue = viewModel.BrightnessPolygonBlue;
        }

        /// <summary>
        /// SilderBrightnessGreen_Dragが終わった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderBrightnessGreen_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            /// マスクを更新してアップロードする
            this.BlackLevelRGBChange("G");
            // BlackLevelRGBChange reads LastBrightnessGreen from the view model, not the slider
            // itself.
            viewModel.SliderChanging = false;

            if ((this._sliderRedDragStartValue != viewModel.BrightnessPolygonRed) ||
                (this._sliderGreenDragStartValue != viewModel.BrightnessPolygonGreen) ||
                (this._sliderBlueDragStartValue != viewModel.BrightnessPolygonBlue))
            {
                UndoUtils.Add(
                              new UndoFmpBlackLevelChangeColorsHistory
                              {
                                  OwnerUIParts = this,
                                  ColorType = FmpBlackLevelColorType.Brightness,
                                  RGB = "G",
                                  OldRed = this._sliderRedDragStartValue,
                                  OldGreen = this._sliderGreenDragStartValue,
                                  OldBlue = this._sliderBlueDragStartValue,
                                  NewRed = viewModel.BrightnessPolygonRed,
                                  NewGreen = viewModel.BrightnessPolygonGreen,
                                  NewBlue = viewModel.BrightnessPolygonBlue
                              });
            }
        }

        /// <summary>
        /// SilderBrightnessBlue_Dragが始まった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderBrightnessBlue_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            viewModel.SliderChanging = true;

            this._sliderRedDragStartValue = viewModel.BrightnessPolygonRed;
            this._sliderGreenDragStartValue = viewModel.BrightnessPolygonGreen;
            this._sliderBlueDragStartValue = viewModel.BrightnessPolygonBlue;
        }

        /// <summary>
        /// SilderBrightnessBlue_Dragが終わった
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void SliderBrightnessBlue_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Same order as the other drags: apply, clear SliderChanging, then compare with the
            // drag-start values.
            this.BlackLevelRGBChange("B");
            viewModel.SliderChanging = false;

            if ((this._sliderRedDragStartValue != viewModel.BrightnessPolygonRed) ||
                (this._sliderGreenDragStartValue != viewModel.BrightnessPolygonGreen) ||
                (this._sliderBlueDragStartValue != viewModel.BrightnessPolygonBlue))
            {
                // ColorType Brightness sends undo and redo to the brightness properties.
                UndoUtils.Add(
                              new UndoFmpBlackLevelChangeColorsHistory
                              {
                                  OwnerUIParts = this,
                                  ColorType = FmpBlackLevelColorType.Brightness,
                                  RGB = "B",
                                  OldRed = this._sliderRedDragStartValue,
                                  OldGreen = this._sliderGreenDragStartValue,
                                  OldBlue = this._sliderBlueDragStartValue,
                                  NewRed = viewModel.BrightnessPolygonRed,
                                  NewGreen = viewModel.BrightnessPolygonGreen,
                                  NewBlue = viewModel.BrightnessPolygonBlue
                              });
            }
        }

        /// <summary>
        /// 自動計測ポリゴン追加
        /// </summary>
        /// <param name="isEnable">自動計測有効/無効</param>
        /// <param name="guid">GUID</param>
        private void addAutoAdjust(bool isEnable = true, string guid = "")
        {
            // Undo時にfmpOutputObjectがnullである(原因不明)ので条件を追加
            if (fmpOutputObject == null)
            {
                RightFloatingWindowViewModel? rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
                string showDeviceId = string.Empty;
                if (rightFloatingWindowViewModel != null)
                {
                    showDeviceId = rightFloatingWindowViewModel.ShowDeviceId;
                    if (!string.IsNullOrEmpty(showDeviceId))
                    {
                        // Unlike the load path, this uses a cast instead of `as`, so the object
                        // must be an FmpOutput.
                        fmpOutputObject = (FmpOutput)MasterDataManager.Default.GetObject(showDeviceId);
                    }
                }
            }

            // ビューモデルとモデルに追加
            var autoAdjustModel = AddViewModelData(PolygonType.AutoAdjust, guid, 0, isEnable);

            // 無効の場合にはマスク付けを行わない
            if (viewModel.BlAdjustData.BlSetting.Enable != 1)
            {
                // The row is added either way. Only the image is skipped while the setting is not
                // enabled.
                return;
            }

            // デフォルトのマスクを追加
            if (fmpOutputObject != null)
            {
                // The image path is built by appending the file name to the space directory.
                string fmpSpaceDir = ProjectManager.GetInstance().GetFmpSpace(fmpOutputObject);//プロジェクトのテンポラリ内のスペース領域を取得
                string imagePath = fmpSpaceDir + @"manual_BlackLevel_old.png";

                // When no image can be loaded from that path, the row has no image on the panel.
                BitmapImage? image = viewModel.GetImage(imagePath);
                if (image != null)
                {
                    // The image takes the row's guid, its Z (0 for AutoAdjust) and its enable
                    // flag.
                    this.fmpBlackLevelPanel.AddImage(image, autoAdjustModel.Guid, autoAdjustModel.ZIndex, autoAdjustModel.IsEnable);
                }
            }
        }

        /// <summary>
        /// 表示輝度以外のカスタムポリゴンを更新
        /// Sliderに対して閉塞を解除する
        /// </summary>
        private void RefreshAllPolygonWithoutTask()
        {
            // Synchronous form of RefreshAllPolygon for callers already on the UI thread, such as
            // the upload loop's dispatcher call, and it requests no upload. guid stays empty in
            // this method, so the loop's filter never applies and every row is redrawn.
            string guid = "";
            bool sliderChanged = false;
            // This method compares SliderBrightnessLast with the current value but does not update
            // it.
            if (viewModel.SliderBrightnessLast != viewModel.SliderBrightness)
            {
                sliderChanged = true;
            }

            PolygonModel? model = null;
            // Rows are drawn from the last row to the first, which after SortMaskList is from the
            // lowest Z to the highest.
            for (int i = viewModel.PolygonList.Count - 1; i >= 0; i--)
            {
                // When a guid is given, rows below it are skipped, and the target and every row
                // above it are redrawn. With 5 rows and the target at index 2, rows 2, 1 and 0 are
                // processed. Clearing guid turns the filter off for the rest of the loop.
                if (guid.Length != 0)
                {
                    if (viewModel.PolygonList[i].Guid != guid)
                    {
                        continue;
                    }
                    model = viewModel.PolygonList[i];
                    guid = "";
                }
                else
                {
                    model = viewModel.PolygonList[i];
                }

                // The default row is redrawn only when the view brightness has changed since it
                // was last applied.
                if (viewModel.PolygonList[i].Name == PolygonModel.ListItem_Default)
                {
                    if (sliderChanged)
                    {
                        // The default row's canvas image is captured, scaled by the view
                        // brightness and set over the default shape.
                        Bitmap beforeVBrightnessimg = viewModel.OpacityCanvasToBitmap(this.fmpBlackLevelPanel, viewModel.PolygonList[i].Guid, viewModel.PolygonList[i].ZIndex);
                        Bitmap afterVBrightnessimg = viewModel.CalcViewBrightnessRatio(beforeVBrightnessimg);

                        this.fmpBlackLevelPanel.SetBrightnessRGBOpacityOver(viewModel.PolygonList[i].Guid, afterVBrightnessimg);

                        if (afterVBrightnessimg != null)
                        {
                            afterVBrightnessimg.Dispose();
                            afterVBrightnessimg = null;
                        }
                    }
                }
                else if (model != null)
                {
                    // MaskModeで画像を取得する
                    if (model.PolygonMode == 0)
                    {
                        // Solid mode draws with the panel view-model colours, which are set here
                        // from the row.
                        int r = model.SolidPolygonRed;
                        int g = model.SolidPolygonGreen;
                        int b = model.SolidPolygonBlue;

                        // With view brightness above 0, the row colour is converted for display,
                        // and the stored row colour is left unchanged.
                        if (viewModel.SliderBrightness > 0)
                        {
                            // The colour is packed as B, G, R, A. That is why red is read back
                            // from afterColor[2] and blue from afterColor[0].
                            byte[] beforeColor = new byte[] { (byte)b, (byte)g, (byte)r, 0 };
                            byte[] afterColor = new byte[4];
                            viewModel.GetViewBrightnessColor(beforeColor, afterColor, 1, 1);

                            this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidRed = afterColor[2];
                            this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidGreen = afterColor[1];
                            this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidBlue = afterColor[0];
                        }
                        else
                        {
                            this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidRed = r;
                            this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidGreen = g;
                            this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidBlue = b;
                        }

                        // SetRGB reads the panel view-model colours written just above, so they
                        // must be set first.
                        this.fmpBlackLevelPanel.SetRGB(model.Guid);
                    }
                    else if (model.PolygonMode == 1)
                    {
                        int r = model.BrightnessPolygonRed;
                        int g = model.BrightnessPolygonGreen;
                        int b = model.BrightnessPolygonBlue;

                        // Brightness mode redraws the shape from a canvas capture scaled by the
                        // row's RGB.
                        this.GetBrightnessimg(model.Guid, model.ZIndex, r, g, b);
                    }
                    else if (model.PolygonMode == 2)
                    {
                        // Filtering mode redraws the shape with the row's method and strength.
                        this.GetFilteringimg(model.Guid, model.ZIndex, model.FilteringMethod, model.Strength);
                    }
                }
            }
        }

        /// <summary>
        /// 全モードの描画
        /// </summary>
        private async void RefreshAllPolygon(string guid = "", bool isUpload = true)
        {
            // The lambda is marshalled back onto the UI thread. Task.Run only lets the caller
            // return before the redraw.
            await Task.Run(() =>
            {
                // Dispatcherクラスを使用してWPFのGUIと同じスレッドで処理を実施
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Evaluated on the UI thread when the redraw runs, not when the call was made.
                    bool sliderChanged = false;
                    if (viewModel.SliderBrightnessLast != viewModel.SliderBrightness)
                    {
                        sliderChanged = true;
                    }

                    PolygonModel? model = null;
                    // Walks from the last row to the first, which after SortMaskList is from the
                    // lowest Z to the highest.
                    for (int i = viewModel.PolygonList.Count - 1; i >= 0; i--)
                    {
                        // When a guid is given, rows below it are skipped, and the target and
                        // every row above it are redrawn. With 5 rows and the target at index 2,
                        // rows 2, 1 and 0 are processed. Clearing guid here lets every higher row
                        // be redrawn too.
                        if (guid.Length != 0)
                        {
                            if (viewModel.PolygonList[i].Guid != guid)
                            {
                                continue;
                            }
                            model = viewModel.PolygonList[i];
                            guid = "";
                        }
                        else
                        {
                            model = viewModel.PolygonList[i];
                        }

                        // The default row is redrawn only when the view brightness changed. Other
                        // rows follow their mode.
                        if (viewModel.PolygonList[i].Name == PolygonModel.ListItem_Default)
                        {
                            if (sliderChanged)
                            {
                                Bitmap beforeVBrightnessimg = viewModel.OpacityCanvasToBitmap(this.fmpBlackLevelPanel, viewModel.PolygonList[i].Guid, viewModel.PolygonList[i].ZIndex);
                                Bitmap afterVBrightnessimg = viewModel.CalcViewBrightnessRatio(beforeVBrightnessimg);

                                this.fmpBlackLevelPanel.SetBrightnessRGBOpacityOver(viewModel.PolygonList[i].Guid, afterVBrightnessimg);

                                if (afterVBrightnessimg != null)
                                {
                                    afterVBrightnessimg.Dispose();
                                    afterVBrightnessimg = null;
                                }
                            }
                        }
                        else if (model != null)
                        {
                            // MaskModeで画像を取得する
                            if (model.PolygonMode == 0)
                            {
                                // Same solid-mode path as in RefreshAllPolygonWithoutTask.
                                int r = model.SolidPolygonRed;
                                int g = model.SolidPolygonGreen;
                                int b = model.SolidPolygonBlue;

                                if (viewModel.SliderBrightness > 0)
                                {
                                    // The colour is packed as B, G, R, A. That is why red is read
                                    // back from afterColor[2] and blue from afterColor[0].
                                    byte[] beforeColor = new byte[] { (byte)b, (byte)g, (byte)r, 0 };
                                    byte[] afterColor = new byte[4];
                                    viewModel.GetViewBrightnessColor(beforeColor, afterColor, 1, 1);

                                    this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidRed = afterColor[2];
                                    this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidGreen = afterColor[1];
                                    this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidBlue = afterColor[0];
                                }
                                else
                                {
                                    this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidRed = r;
                                    this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidGreen = g;
                                    this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidBlue = b;
                                }

                                // SetRGB uses the panel colours written just above.
                                this.fmpBlackLevelPanel.SetRGB(model.Guid);
                            }
                            else if (model.PolygonMode == 1)
                            {
                                int r = model.BrightnessPolygonRed;
                                int g = model.BrightnessPolygonGreen;
                                int b = model.BrightnessPolygonBlue;

                                this.GetBrightnessimg(model.Guid, model.ZIndex, r, g, b);
                            }
                            else if (model.PolygonMode == 2)
                            {
                                this.GetFilteringimg(model.Guid, model.ZIndex, model.FilteringMethod, model.Strength);
                            }
                        }
                    }
                }));
            });

            // The upload is requested after the redraw, so the image is built from current masks.
            if (isUpload)
            {
                // Callers that pass false for isUpload get the redraw only.
                UploadBlackLevel();
            }
        }

        /// <summary>
        /// Edgebrendingに沿ったポリゴンを自動生成する処理
        /// </summary>
        /// <param name="sender">送り元</param>
        /// <param name="e">イベント引数</param>
        private void addEdgeBlendingPolygonBtn_Click(object sender, RoutedEventArgs e)
        {
            // The warning window is created once and used by the checks below. A false or null
            // dialog result aborts the operation.
            MessageBoxWindow messageBoxWindow = new MessageBoxWindow(null, LanguageUtils.GetLanguageText("WM_OnSite_BLCEBP_Title"), LanguageUtils.GetLanguageText("WM_OnSite_BLCEBP_Content"), "", LanguageUtils.GetLanguageText("GL_Close"));
            messageBoxWindow.MessageIcon = MessageBoxWindow.IconType.Warning;

            // The warning can be cancelled when edge blending is off. Closing it with a false
            // result aborts the operation.
            if (!viewModel.EbAdjustData.EbSetting.Enable)
            {
                // GetValueOrDefault turns a null result into false, which aborts.
                if (!messageBoxWindow.ShowDialog().GetValueOrDefault())
                {
                    return;
                }
            }

            // Control mode 0 warns when none of the four edges (top, bottom, left, right) is
            // enabled.
            if (viewModel.EbAdjustData.EbSetting.ControlMode == 0)
            {
                if (!viewModel.EbAdjustData.EbLocationT.Enable && !viewModel.EbAdjustData.EbLocationB.Enable &&
                    !viewModel.EbAdjustData.EbLocationL.Enable && !viewModel.EbAdjustData.EbLocationR.Enable)
                {
                    if (!messageBoxWindow.ShowDialog().GetValueOrDefault())
                    {
                        return;
                    }
                }
            }
            else if (viewModel.EbAdjustData.EbSetting.ControlMode == 1)
            {
                // Control mode 1 lets the geometry file of the shown device decide whether to
                // warn.
                RightFloatingWindowViewModel? rightFloatingWindowViewModel = App.GetService<RightFloatingWindowViewModel>();
                string showDeviceId = string.Empty;
                if (rightFloatingWindowViewModel != null)
                {
                    showDeviceId = rightFloatingWindowViewModel.ShowDeviceId;
                    if (!string.IsNullOrEmpty(showDeviceId))
                    {
                        var geoFileName = "manual_Geo.obj";
                        // The file is in the device's space directory, and the name is appended
                        // directly.
                        string fmpGeoImageFileName = ProjectManager.GetInstance().GetFmpspaceById(showDeviceId) + geoFileName;

                        // A missing file also shows the warning.
                        if (File.Exists(fmpGeoImageFileName))
                        {
                            string[] fileContent = File.ReadAllLines(fmpGeoImageFileName);
                            // Lines are scanned until the first one whose first field is "#auto".
                            for (int iLineCount = 0; iLineCount < fileContent.Count(); iLineCount++)
                            {
                                // Fields are split on single spaces, so "#auto 0" gives "#auto"
                                // and "0".
                                string[] content = fileContent[iLineCount].Split(' ');
                                // Only the first "#auto" line is checked. A second field other
                                // than "0" shows the warning.
                                if (content[0].Equals("#auto"))
                                {
                                    // Example: "#auto 0" passes silently and "#auto 1" shows the
                                    // warning. The line needs a second field.
                                    if (!content[1].Equals("0"))
                                    {
                                        if (!messageBoxWindow.ShowDialog().GetValueOrDefault())
                                        {
                                            return;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        else if (!messageBoxWindow.ShowDialog().GetValueOrDefault())
                        {
                            return;
                        }
                    }
                }
            }



            // EdgeBlendingのポリゴンがある場合はBlackLevel画像が出るまで待つ
            if (viewModel.PolygonList.Any(n => n.Type == (int)PolygonType.EdgeBlending)==true)
            {
                // If EdgeBlending rows exist, generation waits until any running upload has
                // finished.
                ProgressBarWindow.ShowDialog(null, (() =>
                {
                    while (_isUploadTaskExists)
                    {
                    }
                }), "", "", false, "", null);
            }


            // The canvas selection before the change is saved for the batch undo entry.
            this.fmpBlackLevelPanel.GetSelectedElementInformation(this.selectedElementInformation);

            // The row that is selected and redrawn from after the old edge-blending rows are
            // removed.
            PolygonModel? targetPolygon = null;
            // undoHistories collects the edge-blending rows removed now. redoHistories collects
            // those that exist after generation.
            var undoHistories = new List<UndoFmpBlackLevelCustomPolygonItemInfo>();
            var redoHistories = new List<UndoFmpBlackLevelCustomPolygonItemInfo>();



            // The scan runs bottom-up. The target becomes the row directly below the lowest
            // EdgeBlending row. If that row is last, it is the nearest non-EdgeBlending row above.
            // With no EdgeBlending rows, it is the top row.
            for (int i = viewModel.PolygonList.Count - 1; i >= 0; i--)
            {
                // Example: with rows C0, E1, E2, C3, A4 scanned from the bottom, A4 and then C3
                // become the target while no EdgeBlending row has been seen. E2 and E1 are
                // collected, and C0 is passed over because a target exists. The target is C3.
                var polygon = viewModel.PolygonList[i];

                // EdgeBlendingの場合は削除
                if (polygon.Type == (int)PolygonType.EdgeBlending)
                {
                    // The record and its index are kept by reference for undo, which reinserts a
                    // clone.
                    int dataIndex = viewModel.BlAdjustData.PolygonDataList.FindIndex(n => n.Guid == polygon.Guid);
                    BlackLevelLocation? data = viewModel.BlAdjustData.PolygonDataList[dataIndex];
                    // Point keys are read while the shape still exists.
                    List<string>? pointKeys = this.fmpBlackLevelPanel.GetPolygonPointKeys(polygon.Guid);

                    var undoHistory = new UndoFmpBlackLevelCustomPolygonItemInfo
                    {
                        Guid = polygon.Guid,
                        Type = (int)PolygonType.EdgeBlending,
                        Enable = polygon.IsEnable,
                        ModelIndex = i,
                        Data = data,
                        DataIndex = dataIndex,
                        PointKeys = pointKeys
                    };

                    // Items are added bottom-up, so their ModelIndex values descend.
                    undoHistories.Add(undoHistory);
                }
                else
                {
                    if (undoHistories.Count == 0)
                    {
                        targetPolygon = polygon;
                    }
                    else if(targetPolygon is null)
                    {
                        targetPolygon = polygon;
                    }
                }
            }

            // undoHistories was filled bottom-up, so deleting in its order keeps the remaining
            // indices valid.
            foreach (var undoHistory in undoHistories)
            {
                // Custom mode removes the row, shape and record without a redraw or history, so
                // the batch does both once.
                DeleteCustomPolygon(ExecutionMode.Custom, undoHistory.ModelIndex);
            }

            if (targetPolygon != null)
            {
                // Looked up again, because removing the rows above the target shifted its index.
                int index = viewModel.PolygonList.IndexOf(targetPolygon);
                // Selecting the target loads it into the controls through SelectionChanged.
                this.polygon_datagrid.SelectedIndex = index;

                // Redraws from the target upward and requests an upload.
                this.RefreshAllPolygon(targetPolygon.Guid);
            }

            // Adding is disabled once 99 non-EdgeBlending rows exist. Otherwise it follows the
            // overall enable switch.
            if (viewModel.PolygonList.Where(x => x.Type != (int)PolygonType.EdgeBlending).ToList().Count >= 99)
            {
                // 閾値になった場合
                viewModel.AddPolygonBtnEnable = false;
            }
            else if (viewModel.IsAllEnable)
            {
                // 閾値未満

                // 全体表示が有効の場合
                viewModel.AddPolygonBtnEnable = true;
            }
            else
            {
                // 全体表示が無効の場合
                viewModel.AddPolygonBtnEnable = false;
            }

            if (viewModel.EbAdjustData.EbSetting.ControlMode == 0)
            {
                // Control mode 0 builds polygons from the edge-blend settings. Mode 1 builds them
                // from the content area.
                this.fmpBlackLevelPanel.LoadEdPointsAndLines(viewModel.EbAdjustData);
            }
            else if (viewModel.EbAdjustData.EbSetting.ControlMode == 1)
            {
                this.fmpBlackLevelPanel.LoadEdPointsAndLinesByContentArea();
            }

            // The new polygons are captured for redo only after any running upload has finished.
            ProgressBarWindow.ShowDialog(null, (() =>
            {
                while (_isUploadTaskExists)
                {
                }
            }), "", "", false, "", null);

            // Each EdgeBlending row present after generation is captured top-down, with its
            // current index, a clone of its record and its point keys.
            for (int i = 0; i < viewModel.PolygonList.Count; i++)
            {
                var polygon = viewModel.PolygonList[i];

                // EdgeBlendingの場合
                if (polygon.Type == (int)PolygonType.EdgeBlending)
                {
                    int dataIndex = viewModel.BlAdjustData.PolygonDataList.FindIndex(n => n.Guid == polygon.Guid);
                    // Redo records hold clones, so that later edits do not change what redo
                    // recreates.
                    BlackLevelLocation? data = viewModel.BlAdjustData.PolygonDataList[dataIndex].DeepClone();
                    List<string>? pointKeys = this.fmpBlackLevelPanel?.GetPolygonPointKeys(polygon.Guid);

                    var redoHistory = new UndoFmpBlackLevelCustomPolygonItemInfo
                    {
                        Guid = polygon.Guid,
                        Type = (int)PolygonType.EdgeBlending,
                        Enable = polygon.IsEnable,
                        ModelIndex = i,
                        Data = data,
                        DataIndex = dataIndex,
                        PointKeys = pointKeys
                    };
                    redoHistories.Add(redoHistory);
                }
            }

            // History is recorded only if rows were removed or created.
            if (0 < undoHistories.Count || 0 < redoHistories.Count)
            {
                // Undo履歴に追加
                UndoFmpBlackLevelBatchChangePolygonsHistory undoFmpBlackLevelReflectEdgeBlendingHistory = new UndoFmpBlackLevelBatchChangePolygonsHistory();
                // OwnerUIParts ties the entry to this page.
                undoFmpBlackLevelReflectEdgeBlendingHistory.OwnerUIParts = this;
                // The operation type makes redo delete and re-add rows instead of calling the
                // panel's Reset.
                undoFmpBlackLevelReflectEdgeBlendingHistory.OperationType = FmpBlackLevelBatchChangePolygonsOperationType.GeneratePolygonsFromEdgeBlending;
                // DeletedItems are the removed old rows and AddedItems the generated new ones.
                // Undo removes the new rows and restores the old.
                undoFmpBlackLevelReflectEdgeBlendingHistory.DeletedItems = undoHistories;
                undoFmpBlackLevelReflectEdgeBlendingHistory.AddedItems = redoHistories;
                undoFmpBlackLevelReflectEdgeBlendingHistory.OldSelectedElementType = this.selectedElementInformation.SelectedElementType;
                undoFmpBlackLevelReflectEdgeBlendingHistory.OldSelectedElementGuid = this.selectedElementInformation.SelectedElementGuid;
                undoFmpBlackLevelReflectEdgeBlendingHistory.OldSelectedBezierPointParentGuid = this.selectedElementInformation.BezierPointParentGuid;
                undoFmpBlackLevelReflectEdgeBlendingHistory.PointParentPolygonGuid = this.selectedElementInformation.PointParentPolygonGuid;
                UndoUtils.Add(undoFmpBlackLevelReflectEdgeBlendingHistory);
            }
        }

        /// <summary>
        /// BlackLevelをアップロードする
        /// </summary>
        private void UploadBlackLevel()
        {
            // 2点以外はBlackLevel設定では無視
            if (fmpOutputObject != null && Utilities.Utilities.IsCurrentObject(fmpOutputObject.ObjId) == false)
            {
                // 3Dの場合はデータのみ保管し、BlackLevel画像は更新しない
                return;
            }

            // The upload loop sees this flag within about 10 ms. Many requests in a row merge into
            // one pass.
            _uploadFlag = true;
        }

        /// <summary>
        /// Draws a brightness-shift mask. The shape is prepared with SetBrightnessRGBOpacity, the
        /// canvas for this guid and Z is captured to a bitmap and scaled by r, g and b in
        /// CalcBrightnessRatio, and the result is set over the shape.
        /// </summary>
        private void GetBrightnessimg(String guid, int zIndex, int r, int g, int b)
        {
            this.fmpBlackLevelPanel.SetBrightnessRGBOpacity(guid);

            Bitmap beforeimg = viewModel.OpacityCanvasToBitmap(this.fmpBlackLevelPanel, guid, zIndex);
            Bitmap afterimg = viewModel.CalcBrightnessRatio(beforeimg, r, g, b);

            this.fmpBlackLevelPanel.SetBrightnessRGBOpacityOver(guid, afterimg);

            // afterimg is disposed once the panel call has returned.
            if (afterimg != null)
            {
                afterimg.Dispose();
                afterimg = null;
            }
        }

        /// <summary>
        /// Same brightness path for the default image, built from the canvas and the panel's base
        /// bitmap. A null capture draws nothing.
        /// </summary>
        private void GetBrightnessimgDefault(String guid, int r, int g, int b)
        {
            Bitmap? beforeimg = viewModel.OpacityCanvasToBitmapDefault(this.fmpBlackLevelPanel._canvas, this.fmpBlackLevelPanel.GetBaseBitMap());

            if (beforeimg != null)
            {
                Bitmap afterimg = viewModel.CalcBrightnessRatio(beforeimg, r, g, b);

                this.fmpBlackLevelPanel.SetBrightnessRGBOpacityOverDefault(guid, afterimg);

                if (afterimg != null)
                {
                    afterimg.Dispose();
                    afterimg = null;
                }
            }
        }

        /// <summary>
        /// Same steps as GetBrightnessimg, with the scaling done by
        /// SetBrightnessAndViewBrightnessRatio.
        /// </summary>
        private void GetBrightnessAndViewBrightnessimg(String guid, int zIndex, int r, int g, int b)
        {
            this.fmpBlackLevelPanel.SetBrightnessRGBOpacity(guid);

            Bitmap beforeimg = viewModel.OpacityCanvasToBitmap(this.fmpBlackLevelPanel, guid, zIndex);
            Bitmap afterimg = viewModel.SetBrightnessAndViewBrightnessRatio(beforeimg, r, g, b);

            this.fmpBlackLevelPanel.SetBrightnessRGBOpacityOver(guid, afterimg);

            if (afterimg != null)
            {
                afterimg.Dispose();
                afterimg = null;
            }
        }

        /// <summary>
        /// Filtering form that uses SetFilteringAndViewBrightness. A null result leaves the shape
        /// as SetBrightnessRGBOpacity prepared it.
        /// </summary>
        private void GetFilteringAndViewBrightnessimg(String guid, int zIndex, int method, int strength)
        {
            this.fmpBlackLevelPanel.SetBrightnessRGBOpacity(guid);

            Bitmap beforeimg = viewModel.OpacityCanvasToBitmap(this.fmpBlackLevelPanel, guid, zIndex);
            Bitmap afterimg = viewModel.SetFilteringAndViewBrightness(beforeimg, method, strength);

            if (afterimg != null)
            {
                this.fmpBlackLevelPanel.SetBrightnessRGBOpacityOver(guid, afterimg);
            }

            if (afterimg != null)
            {
                afterimg.Dispose();
                afterimg = null;
            }

            // The capture and the result are both disposed before returning.
            if (beforeimg != null)
            {
                beforeimg.Dispose();
                beforeimg = null;
            }
        }

        /// <summary>
        /// Draws a filtering mask. Method 0 uses the shape's canvas capture as it is. Other methods
        /// filter it with the given method and strength, and a null filter result leaves the shape
        /// as prepared.
        /// </summary>
        private void GetFilteringimg(String guid, int zIndex, int method, int strength)
        {
            this.fmpBlackLevelPanel.SetBrightnessRGBOpacity(guid);

            Bitmap beforeimg = viewModel.OpacityCanvasToBitmap(this.fmpBlackLevelPanel, guid, zIndex);
            // Method 0 uses the unfiltered image.
            if (method == 0)
            {
                // The capture itself is handed to the panel and is disposed at the end of the
                // method.
                this.fmpBlackLevelPanel.SetBrightnessRGBOpacityOver(guid, beforeimg);
            }
            else
            {
                Bitmap afterimg = viewModel.SetFiltering(beforeimg, method, strength);

                if (afterimg != null)
                {
                    this.fmpBlackLevelPanel.SetBrightnessRGBOpacityOver(guid, afterimg);
                }

                if (afterimg != null)
                {
                    afterimg.Dispose();
                    afterimg = null;
                }
            }

            // Disposed after the panel calls have returned.
            if (beforeimg != null)
            {
                beforeimg.Dispose();
                beforeimg = null;
            }
        }

        /// <summary>
        /// Filtering form for the default image. Nothing is drawn when the capture is null.
        /// </summary>
        private void GetFilteringimgDefault(String guid, int method, int strength)
        {
            Bitmap? beforeimg = viewModel.OpacityCanvasToBitmapDefault(this.fmpBlackLevelPanel._canvas, this.fmpBlackLevelPanel.GetBaseBitMap());
            if (beforeimg != null)
            {
                if (method == 0)
                {
                    this.fmpBlackLevelPanel.SetBrightnessRGBOpacityOverDefault(guid, beforeimg);
                }
                else
                {
                    Bitmap afterimg = viewModel.SetFiltering(beforeimg, method, strength);

                    if (afterimg != null)
                    {
                        this.fmpBlackLevelPanel.SetBrightnessRGBOpacityOverDefault(guid, afterimg);
                    }

                    if (afterimg != null)
                    {
                        afterimg.Dispose();
                        afterimg = null;
                    }
                }

                beforeimg.Dispose();
                beforeimg = null;
            }
        }

        /// <summary>
        /// Returns the page to its no-selection state: controls off, solid layout with zeroed
        /// sliders, and the projected marker cleared.
        /// </summary>
        private void SetBlank()
        {
            viewModel.ControlEnable = false;
            // Clearing the selection runs SelectionChanged, which clears the mask selection.
            this.polygon_datagrid.SelectedIndex = -1;
            // The grid index is already -1, so the CbxMode_SelectionChanged raised by this line
            // returns at its selection guard and changes no row.
            this.cbxMode.SelectedIndex = 0;
            this.SolidPolygonGrid.Visibility = Visibility.Visible;
            this.BrightnessPolygonGrid.Visibility = Visibility.Collapsed;
            this.BlackBorderGrid.Visibility = Visibility.Collapsed;
            this.FilteringGrid.Visibility = Visibility.Collapsed;
            SliderSolidRed.Value = 0;
            SliderSolidGreen.Value = 0;
            SliderSolidBlue.Value = 0;
            // An empty guid clears the projected marker.
            WeakReferenceMessenger.Default.Send("", MessageToken.BlackLevelUpdateMarker);
        }

        /// <summary>
        /// Applies the strength box value to the selected row, its record and, for AutoAdjust,
        /// DefaultPolygonData. It then redraws from that row up and records an undo entry unless
        /// SliderChanging marks a load from code.
        /// </summary>
        private void Strength_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (this.IsInitialized)
            {
                if (this.polygon_datagrid.SelectedIndex < 0) return;
                String guid = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Guid;
                // The row takes the value already in the view model, which the strength box
                // updates.
                viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Strength = viewModel.Strength;

                foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                {
                    if (loc.Guid == guid)
                    {
                        loc.Strength = viewModel.Strength;
                        break;
                    }
                }

                // The AutoAdjust row has no record in PolygonDataList, so its strength is kept in
                // DefaultPolygonData.
                if (viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Type == (int)PolygonType.AutoAdjust)
                {
                    viewModel.BlAdjustData.DefaultPolygonData.Strength = viewModel.Strength;
                }

                // The redraw happens before the SliderChanging check, so values loaded from code
                // are redrawn too.
                this.RefreshAllPolygon(guid);

                // Values set from code while a row is being selected are not recorded.
                if (viewModel.SliderChanging)
                {
                    // _lastStrength still follows the loaded value, so the next user change has
                    // the right old value.
                    this._lastStrength = viewModel.Strength;
                    return;
                }

                // Undoに追加
                UndoPropertyValueList undo = new UndoPropertyValueList();

                // _lastStrength holds the value before this change and is updated after the entry
                // is added.
                UndoPropertyValue undoProperty = UndoUtils.CreateUndoPropertyHistory(this, "Strength", this._lastStrength, viewModel.Strength);
                undo.PropertyValues.Add(undoProperty);

                undo.OwnerUIParts = this;
                UndoUtils.Add(undo);
                // Example: with _lastStrength at 3 and the user choosing 5, an entry from 3 to 5
                // is added and _lastStrength becomes 5.
                this._lastStrength = viewModel.Strength;
            }
        }

        /// <summary>
        /// Checks each text change in the strength box and puts the current view-model strength
        /// back when the text is not an allowed value.
        /// </summary>
        private void integerNumberBox_BeforeTextChanging(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // e.Source is cast directly, so this handler must only be attached to a NumberBox.
            var block = (Wpf.Ui.Controls.NumberBox)e.Source;
            // Example: "7" is accepted, while "8" (even), "19" (over 17) and "0" are replaced by
            // the current strength.
            if (IsValidInteger(block.Text) && int.TryParse(block.Text, out int strength))
            {
                // The strength must be an odd number from 1 to 17, for example 1, 3, 5 and so on
                // up to 17. Anything else is replaced by the current view-model strength.
                if (0 > strength || 17 < strength || (strength % 2) != 1)
                {
                    block.Text = viewModel.Strength.ToString();
                }
            }
            else
            {
                // An empty box is left alone so that the user can type a fresh number.
                // Strength_LostFocus refills it if it is still empty when focus leaves.
                if (block.Text.Length != 0)
                {
                    // Text with a non-digit, such as "-3" or "2a", is replaced. Empty text is left
                    // as it is.
                    block.Text = viewModel.Strength.ToString();
                }
            }
        }

        /// <summary>
        /// True only for a non-empty string of characters that char.IsDigit accepts: "17" is true,
        /// and "-1", " 5" and "" are false.
        /// </summary>
        private bool IsValidInteger(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // char.IsDigit also accepts decimal digits from other scripts. Such text then fails
            // int.TryParse in the caller and is replaced.
            foreach (char c in text)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 表示輝度変更時に表示輝度以外のカスタムポリゴンを更新
        /// </summary>
        private void BlackLevelViewBrightnessChange()
        {
            // Recolours solid rows for the current view brightness without capturing bitmaps,
            // walking from the last row to the first. Rows in other modes are left unchanged.
            for (int i = viewModel.PolygonList.Count - 1; i >= 0; i--)
            {
                var model = viewModel.PolygonList[i];

                // MaskModeで画像を取得する
                if (model.PolygonMode == 0)
                {
                    // The colour is packed as B, G, R, A. Red comes back in afterColor[2].
                    byte[] beforeColor = new byte[] { (byte)model.SolidPolygonBlue, (byte)model.SolidPolygonGreen, (byte)model.SolidPolygonRed, 0 };
                    byte[] afterColor = new byte[4];
                    // The result colour comes back in B, G, R order.
                    viewModel.GetViewBrightnessColor(beforeColor, afterColor, 1, 1);

                    this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidRed = afterColor[2];
                    this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidGreen = afterColor[1];
                    this.fmpBlackLevelPanel.m_ViewModel.PolygonSolidBlue = afterColor[0];

                    // SetRGB paints the shape with the converted colour just written to the panel
                    // view model.
                    this.fmpBlackLevelPanel.SetRGB(model.Guid);
                }
            }
        }

        /// <summary>
        /// Borderの太さ処理
        /// </summary>
        private void BlackBorderWidth_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Applies the border width to the selected row, its record and the panel shape
            // directly, with no RefreshAllPolygon and no upload request. It then records an undo
            // entry unless SliderChanging is set.
            if (this.IsInitialized)
            {
                if (this.polygon_datagrid.SelectedIndex < 0) return;
                String guid = viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].Guid;
                // The row takes the value already in the view model.
                viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].BorderWidth = viewModel.BorderWidth;

                foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
                {
                    if (loc.Guid == guid)
                    {
                        loc.BlackBorderWidth = viewModel.BorderWidth;
                        break;
                    }
                }

                // The panel updates the border of the shape with this guid.
                this.fmpBlackLevelPanel.SetBlackBorderWidth(guid, viewModel.BorderWidth);

                // Values set from code while a row is being selected are not recorded.
                if (viewModel.SliderChanging)
                {
                    // _lastBorderWidth follows loaded values, so the next user change records the
                    // right old value.
                    this._lastBorderWidth = viewModel.BorderWidth;
                    return;
                }

                // Undoに追加
                UndoPropertyValueList undo = new UndoPropertyValueList();

                // _lastBorderWidth holds the value before this change.
                UndoPropertyValue undoProperty = UndoUtils.CreateUndoPropertyHistory(this, "BorderWidth", this._lastBorderWidth, viewModel.BorderWidth);
                undo.PropertyValues.Add(undoProperty);

                undo.OwnerUIParts = this;
                UndoUtils.Add(undo);

                // Example: with _lastBorderWidth at 2 and the user setting 4, an entry from 2 to 4
                // is added and _lastBorderWidth becomes 4.
                this._lastBorderWidth = viewModel.BorderWidth;
            }
        }

        /// <summary>
        /// FileからデータをロードしPanelにポリゴンを表示
        /// </summary>
        private void LoadpolygonToPanel()
        {
            // SliderBrightnessLast is set to 0, so a nonzero view brightness counts as changed and
            // the default row is redrawn.
            viewModel.SliderBrightnessLast = 0;

            // 画像がなければデフォルトを持ってくる
            if (viewModel.BlAdjustData.BlSetting.Enable == 1)
            {
                // With the setting enabled and no image on disk, the default image is downloaded
                // first.
                if (!File.Exists(viewModel.BlAdjustData.BlSetting.ImagePath))
                {
                    viewModel.DownLoadDefaultImg();
                }
            }

            // The list and the panel view-model data are cleared, so rows and shapes are rebuilt
            // from scratch on each call.
            viewModel.PolygonList.Clear();
            this.fmpBlackLevelPanel.m_ViewModel.clearData();

            // AutoAdjust is added first. Every data row is then inserted at index 0, so the list
            // ends up in reverse data order with AutoAdjust last.
            if (!viewModel.BlAdjustData.BlSetting.Isload)
            {
                // 自動計測ポリゴン追加
                this.addAutoAdjust();
            }

            // Example: records A and B give PolygonList Auto, then A, Auto, then B, A, Auto,
            // because each data row is inserted at index 0 after the AutoAdjust row was appended.
            foreach (var loc in viewModel.BlAdjustData.PolygonDataList)
            {
                // ビューモデルとモデルに追加
                this.AddViewModelData((PolygonType)loc.PolygonType, loc.Guid);

                // 無効の場合にはマスク付けを行わない
                if (viewModel.BlAdjustData.BlSetting.Enable != 1)
                {
                    // Rows are still added while the setting is disabled. Only their shapes are
                    // skipped.
                    continue;
                }

                // EdgeBrendとCustomMaskの場合
                ObservableCollection<Point> points = new ObservableCollection<Point>();
                // Point lists are copied into new collections for the panel, as in the undo paths.
                foreach (var chip in loc.PointCollection)
                {
                    Point point = new Point { X = chip.X, Y = chip.Y };
                    points.Add(point);
                }

                ObservableCollection<Point> pointsOri = new ObservableCollection<Point>();
                foreach (var chip in loc.PointCollectionOri)
                {
                    Point point = new Point { X = chip.X, Y = chip.Y };
                    pointsOri.Add(point);
                }

                ObservableCollection<Point> controls = new ObservableCollection<Point>();
                foreach (var chip in loc.ContrlPointCollection)
                {
                    Point point = new Point { X = chip.X, Y = chip.Y };
                    controls.Add(point);
                }

                ObservableCollection<Point> controlsOri = new ObservableCollection<Point>();
                foreach (var chip in loc.ContrlPointCollectionOri)
                {
                    Point point = new Point { X = chip.X, Y = chip.Y };
                    controlsOri.Add(point);
                }

                // No point keys are passed on load.
                this.fmpBlackLevelPanel.LoadAddPolygon(loc.Guid, loc.Zindex, points, pointsOri, controls, controlsOri, loc.Left, loc.Top, loc.IsChecked);
            }

            // 無効の場合にはマスク付けを行わない
            if (viewModel.BlAdjustData.BlSetting.Enable != 1)
            {
                // With the setting disabled, the load ends without a redraw, an upload request or
                // a change to the add button.
                return;
            }

            // 手動プリセットをロードした場合
            this.RefreshAllPolygon("", true);

            // Adding is disabled once 99 non-EdgeBlending rows exist. Otherwise it follows the
            // overall enable switch.
            if (viewModel.PolygonList.Where(x => x.Type != (int)PolygonType.EdgeBlending).ToList().Count >= 99)
            {
                // 閾値になった場合
                viewModel.AddPolygonBtnEnable = false;
            }
            else if (viewModel.IsAllEnable)
            {
                // 閾値未満

                // 全体表示が有効の場合
                viewModel.AddPolygonBtnEnable = true;
            }
            else
            {
                // 全体表示が無効の場合
                viewModel.AddPolygonBtnEnable = false;
            }
        }

        /// <summary>
        /// Puts the strength back into the box if it is left empty, since the text-change check
        /// leaves empty text alone.
        /// </summary>
        private void Strength_LostFocus(object sender, RoutedEventArgs e)
        {
            // An empty box shows the current strength again when focus leaves.
            if (this.numBox_Strength.Text.Length == 0)
            {
                // The number is formatted with string.Format using the current culture's default
                // integer format.
                this.numBox_Strength.Text = string.Format("{0}", viewModel.Strength);
            }
        }

        private void polygon_datagrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Undoに追加(DataGridをマウスで操作したときのみ)
            this._isDataGridMouseClicking = true;
            // The selection and canvas state from before the click become the "old" values of any
            // history this click records.
            this._dataGridSelectedIndexMouseClicking = this.polygon_datagrid.SelectedIndex;
            // With a null panel field, the `?.` skips the snapshot and the previous snapshot stays
            // in place.
            this.fmpBlackLevelPanel?.GetSelectedElementInformation(this.selectedElementInformation);
        }

        /// <summary>
        /// After a click on an enabled row, focus moves to the panel.
        /// </summary>
        private void polygon_datagrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A click that leaves no row selected, or lands on a disabled row, keeps focus on the
            // grid.
            if (this.polygon_datagrid.SelectedIndex != -1 && viewModel.PolygonList[this.polygon_datagrid.SelectedIndex].IsEnable)
            {
                this.fmpBlackLevelPanel.Focus();
            }
        }

        private void polygon_datagrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking ends here, so selection changes made later from code are not recorded.
            this._isDataGridMouseClicking = false;
        }
    }
}
