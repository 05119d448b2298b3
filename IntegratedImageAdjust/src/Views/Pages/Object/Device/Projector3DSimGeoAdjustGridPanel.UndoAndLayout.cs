/*
 * Keeps an undo/redo history for a grid of draggable warp points, and builds this panel's controls
 * in code. Coordinate edits are routed through the panel's own press, move and release handlers,
 * with a snapshot taken before and after each edit and pushed to UndoUtils. OnUndoCallback
 * receives history entries owned by this panel and dispatches on their type. In mode 0 it restores
 * the selection and replays a single drag. In other modes it copies a whole stored grid snapshot
 * back onto the live rectangles and resends the grid data through the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorviZa.Service;
using LorviZa.Controller;
using LorviZa.Utilities;
using LorviZa.Models;
using LorviZa.Controls;
using LorviZa.ViewModels.Pages.Object.Device;
using Wpf.Ui.Controls;
using Button = Wpf.Ui.Controls.Button;
using ContextMenu = System.Windows.Controls.ContextMenu;

namespace LorviZa.Views.Pages.Object.Device
{
    public partial class Projector3DSimGeoAdjustGridPanel : BasePage
    {
        static string prefixRectangle = "iia_gride_Rectangle";

        /// <summary>
        /// Builds a new list with one fresh RectIntersection per input entry, each filled by
        /// CloneRect, in the same order; an empty input gives an empty list.
        /// </summary>
        private List<RectIntersection> CloneRectList(List<RectIntersection> rects)
        {
            List<RectIntersection> ret = new List<RectIntersection>();
            foreach(RectIntersection rc in rects)
            {
                RectIntersection clone = new RectIntersection();
                CloneRect(rc, clone);
                ret.Add(clone);
            }
            return ret;
        }

        /// <summary>
        /// Copies selection, grid indices, original position, canvas position and size, the bezier
        /// flags and the four bezier operation points from srcRect into destRect, then returns
        /// destRect. The values are written into destRect's existing Rectangle rather than
        /// replacing it, so a live grid entry keeps the same drawn element on the canvas. The
        /// Ellipse is not copied.
        /// </summary>
        private RectIntersection CloneRect(RectIntersection srcRect, RectIntersection destRect)
        {
            destRect.Selected = srcRect.Selected;
            destRect.HorIdx = srcRect.HorIdx;
            destRect.VerIdx = srcRect.VerIdx;
            destRect.OriLeft = srcRect.OriLeft;
            destRect.OriTop = srcRect.OriTop;
            destRect.Rectangle.SetValue(Canvas.LeftProperty, srcRect.Rectangle.GetValue(Canvas.LeftProperty));
            destRect.Rectangle.SetValue(Canvas.TopProperty, srcRect.Rectangle.GetValue(Canvas.TopProperty));
            destRect.Rectangle.Width = srcRect.Rectangle.Width;
            destRect.Rectangle.Height = srcRect.Rectangle.Height;
            destRect.IsBezierEnable = srcRect.IsBezierEnable;
            destRect.IsBezierOpePointSelected = srcRect.IsBezierOpePointSelected;
            destRect.BezierOpePointLeft = new System.Windows.Point(srcRect.BezierOpePointLeft.X, srcRect.BezierOpePointLeft.Y);
            destRect.BezierOpePointTop = new System.Windows.Point(srcRect.BezierOpePointTop.X, srcRect.BezierOpePointTop.Y);
            destRect.BezierOpePointRight = new System.Windows.Point(srcRect.BezierOpePointRight.X, srcRect.BezierOpePointRight.Y);
            destRect.BezierOpePointBottom = new System.Windows.Point(srcRect.BezierOpePointBottom.X, srcRect.BezierOpePointBottom.Y);
            return destRect;
        }
        /// <summary>
        /// Moves the selection to a coordinate given relative to the first selected point's
        /// original position. It does nothing if nothing is selected, if the mouse is held down, or
        /// if the mode is not 1. For example, h = 10 with OriLeft = 100 and overViewSize = 50 gives
        /// 60, and with paddingLeft = 20 the simulated cursor X is 80.
        /// </summary>
        public void SetCoordinateByRelative(double h, double v)
        {
            if (selectedRectangles.Count <= 0) return;
            if (this.mouseDown) return;
            if (_geoAdjMode != 1) return;

            // The snapshot taken before the move (true) and after it (false) go into one history
            // entry, which is added only after the release has run.
            UndoMouseEvent move = new UndoMouseEvent();
            move.OwnerUIParts = this;
            CollectUndoPointsInfo(move, true);

            System.Windows.Point lastCenterPoint = this.GetCenterPoint(selectedRectangles[0].Rectangle);
            h = h + selectedRectangles[0].OriLeft - this.overViewSize;
            v = v + selectedRectangles[0].OriTop - this.overViewSize;

            // The move is fed through the same press/move/release handlers as a real drag,
            // starting at the first selected point's current center, so it follows the same path
            // as a mouse edit.
            this.Grid_MouseLeftButtonDown(lastCenterPoint);

            lastCenterPoint.X = h + paddingLeft;
            lastCenterPoint.Y = v + paddingTop;
            this.Grid_MouseMove(lastCenterPoint);
            // _isFromCoordinate is true only while the release handler runs and is reset right
            // after.
            _isFromCoordinate = true;
            this.Grid_MouseLeftButtonUp(lastCenterPoint);
            _isFromCoordinate = false;
            CollectUndoPointsInfo(move, false);
            move.IsMouseUp = true;
            UndoUtils.Add(move);
        }
        /// <summary>
        /// Enables the undo and redo buttons only while UndoUtils holds at least one entry of that
        /// kind.
        /// </summary>
        private void refreshRedoUndoBtn()
        {
            viewModel.UndoEnable = UndoUtils.UndoCount() > 0;
            viewModel.RedoEnable = UndoUtils.RedoCount() > 0;
        }

        /// <summary>
        /// Ignores entries owned by other panels and returns 0 on every path. Mouse moves and grid
        /// resets share one restore path chosen by mode. Bezier entries restore their selection
        /// before the action is applied.
        /// </summary>
        public override int OnUndoCallback(object recipient, UndoHistory message)
        {
            if (message.OwnerUIParts != this)
            {
                return 0;
            }

            if (message is UndoSwitchBezierView)
            {
                // The entry stores which button was clicked last. Each replay clicks the other
                // button and stores that one instead. For example, an entry holding enBezier
                // clicks disBezier on undo, so the following redo clicks enBezier again.
                RoutedEventArgs click = new RoutedEventArgs(ButtonBase.ClickEvent);
                var switchBazierMode = message as UndoSwitchBezierView;
                if (switchBazierMode != null)
                {
                    if (switchBazierMode.TriggerUIParts == enBezier)
                    {
                        switchBazierMode.TriggerUIParts = disBezier;
                        disBezier.RaiseEvent(click);

                    }
                    else
                    {
                        switchBazierMode.TriggerUIParts = enBezier;
                        enBezier.RaiseEvent(click);
                    }
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
            else if (message is UndoMouseEvent)
            {
                var move = message as UndoMouseEvent;
                // _keyEvent is cleared before restoring.
                _keyEvent = null;
                if (move != null)
                {
                    if (_geoAdjMode == 0)
                    {
                        RestoreBasicAdjustData(move);
                    }
                    else
                    {
                        RestoreDetailAdjustData(move);
                    }
                }
            }
            else if (message is UndoGeoResetGridPoint)
            {
                var reset = message as UndoGeoResetGridPoint;
                _keyEvent = null;
                if (reset != null)
                {
                    if (_geoAdjMode == 0)
                    {
                        RestoreBasicAdjustData(reset);
                    }
                    else
                    {
                        RestoreDetailAdjustData(reset);
                    }
                }
            }
            else if (message is UndoGeoPointBezier)
            {
                var bezier = message as UndoGeoPointBezier;
                if (bezier != null)
                {
                    // Undo restores the old selection and applies the opposite of the recorded
                    // action. Redo restores the new selection and applies the recorded action
                    // again. Both are applied by calling the menu handlers with null sender and
                    // arguments.
                    if (bezier.DataType == HistoryType.Undo)
                    {
                        RestoreSelectedRect(bezier.OldSelectedRectangles);
                        if (bezier.EnableBezierAction)
                        {
                            disableBezier_MouseDown(null, null);
                        }
                        else
                        {
                            enableBezier_MouseDown(null, null);
                        }
                    }
                    else
                    {
                        RestoreSelectedRect(bezier.NewSelectedRectangles);
                        if (bezier.EnableBezierAction)
                        {
                            enableBezier_MouseDown(null, null);
                        }
                        else
                        {
                            disableBezier_MouseDown(null, null);
                        }
                    }
                }
                else
                {
                    try
                    {
                        DebugInfo.GetLocation();
                        throw new InvalidOperationException(DebugInfo.FormatMessage("history is null"));
                    }
                    catch (InvalidOperationException ex)
                    {
                        LogUtils.Error(ex, null);
                    }
                }
            }
            else if (message is UndoGeoGridFlipH)
            {
                // The same flip handler runs for both undo and redo, with no check of DataType.
                flipHorizontal_MouseDown(null, null);
            }
            else if (message is UndoGeoGridFlipV)
            {
                flipVertical_MouseDown(null, null);

            }


            return 0;
        }

        /// <summary>
        /// Restores the old selection on undo or the new one on redo. A drag is replayed only when
        /// both selections are non-empty, have the same count and start with the same grid indices.
        /// Otherwise both points stay at (0,0) and no drag is replayed. For example, with an old
        /// center of (100,80) and a new one of (120,80), undo presses at (120,80) and releases at
        /// (100,80).
        /// </summary>
        private void RestoreBasicAdjustData(UndoGeoWarpDataBase history)
        {
            List<RectIntersection> historySelectedRect = null;
            System.Windows.Point foo = new System.Windows.Point(0.0, 0.0);
            System.Windows.Point bar = new System.Windows.Point(0.0, 0.0);
            if (history.DataType == HistoryType.Undo)
            {
                historySelectedRect = history.OldSelectedRectangles;
                if (history.OldSelectedRectangles.Count > 0 &&
                    history.OldSelectedRectangles.Count == history.NewSelectedRectangles.Count &&
                    history.OldSelectedRectangles[0].HorIdx == history.NewSelectedRectangles[0].HorIdx &&
                    history.OldSelectedRectangles[0].VerIdx == history.NewSelectedRectangles[0].VerIdx )
                {
                    // The start point foo is where the point is now and bar is where it must
                    // return to. The redo branch swaps the two.
                    foo = GetCenterPoint(history.NewSelectedRectangles[0].Rectangle);
                    bar = GetCenterPoint(history.OldSelectedRectangles[0].Rectangle);
                }
            }
            else
            {
                historySelectedRect = history.NewSelectedRectangles;
                if (history.OldSelectedRectangles.Count > 0 &&
                    history.OldSelectedRectangles.Count == history.NewSelectedRectangles.Count &&
                    history.OldSelectedRectangles[0].HorIdx == history.NewSelectedRectangles[0].HorIdx &&
                    history.OldSelectedRectangles[0].VerIdx == history.NewSelectedRectangles[0].VerIdx)
                {
                    foo = GetCenterPoint(history.OldSelectedRectangles[0].Rectangle);
                    bar = GetCenterPoint(history.NewSelectedRectangles[0].Rectangle);
                }
            }
            // The selection must be restored before the drag replays, because the mouse handlers
            // act on the current selection.
            RestoreSelectedRect(historySelectedRect);
            if (Math.Abs(foo.X - bar.X) != 0 || Math.Abs(foo.Y - bar.Y) != 0)
            {
                this.Grid_MouseLeftButtonDown(foo);
                this.Grid_MouseMove(bar);
                this.Grid_MouseLeftButtonUp(bar);
            }
        }

        /// <summary>
        /// Matches live grid entries to history entries by HorIdx and VerIdx rather than by
        /// reference, so cloned snapshots map back onto the live objects. The selection lists are
        /// rebuilt in grid order, and an empty history list deselects every point.
        /// </summary>
        private void RestoreSelectedRect(List<RectIntersection> historySelectedRect)
        {
            selectedRectangles.Clear();
            selectedPoints.Clear();
            foreach (RectIntersection geo in geoGridRectangles)
            {
                bool matched = false;
                foreach (RectIntersection old in historySelectedRect)
                {
                    if (geo.HorIdx == old.HorIdx && geo.VerIdx == old.VerIdx)
                    {
                        matched = true;
                        break;
                    }
                }
                if (matched)
                {
                    geo.Selected = true;
                    this.selectedRectangles.Add(geo);
                    var loc = GetCenterPoint(geo.Rectangle);
                    this.selectedPoints.Add(loc);
                }
                else
                {
                    geo.Selected = false;
                }
            }
            ShowCoordinate();
        }

        /// <summary>
        /// Clears the bezier operation point and the selection first, so an early return leaves
        /// nothing selected. In mode 0 it only resends the current warp data. Otherwise it applies
        /// the old snapshot on undo or the new one on redo.
        /// </summary>
        public void RestoreDetailAdjustData(UndoGeoWarpDataBase history)
        {
            this.DeleteBezierOpePoint();
            this.selectedRectangles.Clear();
            this.selectedPoints.Clear();
            _isUpdateCursor = true;
            if (_geoAdjMode == 0)
            {
                viewModel.SendGeoWarpData();
                return;
            }
            List<RectIntersection> historyOptGridRectangles = null;
            RmiaPosition2D[] historyRealGridData = null;
            if (history.DataType == HistoryType.Undo)
            {

                historyOptGridRectangles = history.OldOptGridRectangles;
                historyRealGridData = history.OldRealGridData;
                _bezierOpePointIdx = history.OldBezierOpePointIdx;
            }
            else
            {
                historyOptGridRectangles = history.NewOptGridRectangles;
                historyRealGridData = history.NewRealGridData;
                _bezierOpePointIdx = history.NewBezierOpePointIdx;
            }
            if (historyOptGridRectangles == null || historyRealGridData == null)
            {
                return;
            }
            if (historyOptGridRectangles.Count() == 0 || historyRealGridData.Count() == 0)
            {
                return;
            }

            // The snapshot is read by the live grid's index, so it must hold at least as many
            // entries as geoGridRectangles, in the same order.
            for (var index = 0; index < geoGridRectangles.Count; index++)
            {

                CloneRect(historyOptGridRectangles[index], geoGridRectangles[index]);
                Rectangle item = geoGridRectangles[index].Rectangle;
                var loc = GetCenterPoint(item);
                var rectData = geoGridRectangles[index];
                // Both shapes are removed before one is re-added: the Ellipse when bezier is
                // enabled, otherwise the Rectangle. This keeps the canvas showing only the shape
                // for the restored mode.
                if (rectData.IsBezierEnable)
                {
                    gridCanvas.RemoveChild(rectData.Rectangle);
                    gridCanvas.RemoveChild(rectData.Ellipse);
                    gridCanvas.AddChild(rectData.Ellipse);
                }
                else
                {
                    gridCanvas.RemoveChild(rectData.Ellipse);
                    gridCanvas.RemoveChild(rectData.Rectangle);
                    gridCanvas.AddChild(rectData.Rectangle);
                }
                // The selection lists are rebuilt from the restored Selected flags.
                if (rectData.Selected)
                {
                    System.Windows.Point a = GetCenterPoint(rectData.Rectangle);
                    this.selectedRectangles.Add(rectData);
                    this.selectedPoints.Add(a);
                }
            }
            // The restored _bezierOpePointIdx is applied only after the selection is rebuilt,
            // because RestoreBezierOpePoint needs exactly one selected point.
            ShowBezierOpePoint();
            this.RestoreBezierOpePoint();
            this.ShowCoordinate();
            if (historyRealGridData != null)
            {
                viewModel.SetGeometryGridData(historyRealGridData, (uint)historyRealGridData.Length);
            }
            viewModel.SendGeoWarpData();

        }

        /// <summary>
        /// Acts only when exactly one point is selected, has bezier enabled and has an index above
        /// 0. Indices 1 to 4 highlight the left, top, right and bottom handles, and other values
        /// highlight none. The center rectangle is then filled white.
        /// </summary>
        private void RestoreBezierOpePoint()
        {
            if (this.selectedRectangles.Count != 1)
            {
                return;
            }
            var selectColor = new SolidColorBrush(Color.FromRgb(0x75, 0xDE, 0xFF));
            var selectedRectangle = this.selectedRectangles[0];
            if (selectedRectangle.IsBezierEnable && selectedRectangle.Selected && _bezierOpePointIdx > 0)
            {
                switch (_bezierOpePointIdx)
                {
                    case 1:
                        _bezierOpePointLeft.Fill = selectColor;
                        break;

                    case 2:
                        _bezierOpePointTop.Fill = selectColor;
                        break;

                    case 3:
                        _bezierOpePointRight.Fill = selectColor;
                        break;

                    case 4:
                        _bezierOpePointBottom.Fill = selectColor;
                        break;

                    default:
                        break;
                }
                var center = selectedRectangle.Rectangle;
                center.Fill = Brushes.White;
            }
        }

        /// <summary>
        /// Returns the setGridSizeUndo field unchanged.
        /// </summary>
        public UndoGeoSetGridSize GetOldGridData()
        {
            return setGridSizeUndo;
        }

        /// <summary>
        /// Ignores projects other than the current one and the "StandBy" message. When a projector
        /// controller exists for the project, it clears the whole undo history and disables both
        /// buttons.
        /// </summary>
        private void storeConfirm(string msg)
        {
            if (!Utilities.Utilities.IsCurrentObject(_projectId))
            {
                return;
            }
            if (msg == "StandBy")
            {
                return;
            }
            var ctrler = ProjectManager.GetInstance().GetController(ProjectManager.ControllerType.ProjectorController, _projectId) as ProjectorController;

            if (ctrler != null)
            {
                UndoUtils.Clear();
                refreshRedoUndoBtn();
            }
        }

#region "Display"

        #region "Value Change Event"

        /// <summary>
        /// Marks the preview event handled and opens the "gridPanelMenu" resource itself, clamped
        /// inside the grid. The menu is measured with unbounded size to get its natural width and
        /// height. For example, with a grid 400 wide, a menu 150 wide and a click at X = 300, the
        /// menu opens at X = 250. A menu wider than the grid is pinned to 0.
        /// </summary>
        private void GridContainer_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            ContextMenu contextMenu = (ContextMenu)this.FindResource("gridPanelMenu");
            if (contextMenu == null)
            {
                return;
            }
            System.Windows.Point mousePosition = e.GetPosition(grid);
            contextMenu.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            double menuWidth = contextMenu.DesiredSize.Width;
            double menuHeight = contextMenu.DesiredSize.Height;
            double posX = mousePosition.X;
            double posY = mousePosition.Y;
            if ((posX + menuWidth) > grid.ActualWidth)
            {
                posX = grid.ActualWidth - menuWidth;
            }
            posX = Math.Max(0, posX);
            if ((posY + menuHeight) > grid.ActualHeight)
            {
                posY = grid.ActualHeight - menuHeight;
            }
            posY = Math.Max(0, posY);
            contextMenu.PlacementTarget = grid;
            contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Relative;
            contextMenu.HorizontalOffset = posX;
            contextMenu.VerticalOffset = posY;
            contextMenu.IsOpen = true;
        }
        #endregion

        #endregion

        #region "Layout"

        // The elements that InitializeComponent builds in code.
        private bool _contentLoaded;
        private Button disBezier, enBezier, undo, redo;
        private VisualHostView gridCanvas;
        private System.Windows.Controls.Border gridBorder, gridOutSideBorder, selectArea;
        private System.Windows.Controls.Canvas gridContainer;
        private System.Windows.Controls.Viewbox gridViewbox;
        private System.Windows.Controls.ScrollViewer mainsv;
        private System.Windows.Controls.Grid grid;
        private System.Windows.Controls.TextBlock zoomText;

        /// <summary>
        /// Builds the visual tree once; the _contentLoaded flag makes any later call return at
        /// once. The context menu is stored as the "gridPanelMenu" resource that the right-click
        /// handler looks up. The drawing host and three borders sit in a Canvas that takes the
        /// mouse handlers. That Canvas is wrapped in a Viewbox, a wheel-handling Grid, a
        /// ScrollViewer and the outer grid used to position menus. The tool bar is docked top, the
        /// zoom bar bottom, and the grid is added last so it fills the rest.
        /// </summary>
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;

            // Context menu of the grid area
            ContextMenu gridPanelMenu = new ContextMenu();
            gridPanelMenu.Opened += preContextMenuShow;
            AddGridPanelMenuItem(gridPanelMenu, enableBezier_MouseDown);
            AddGridPanelMenuItem(gridPanelMenu, disableBezier_MouseDown);
            AddGridPanelMenuItem(gridPanelMenu, reset_MouseDown);
            AddGridPanelMenuItem(gridPanelMenu, flipVertical_MouseDown);
            AddGridPanelMenuItem(gridPanelMenu, flipHorizontal_MouseDown);
            AddGridPanelMenuItem(gridPanelMenu, mirrorVertical_MouseDown);
            AddGridPanelMenuItem(gridPanelMenu, mirrorHorizontal_MouseDown);
            this.Resources.Add("gridPanelMenu", gridPanelMenu);

            // Edit mode, smooth mode, undo and redo buttons
            disBezier = new Button();
            disBezier.Click += OnEditModeBtnClick;
            enBezier = new Button();
            enBezier.Click += OnSmoothModeBtnClick;
            undo = new Button();
            undo.Click += OnUndoBtnClick;
            redo = new Button();
            redo.Click += OnRedoBtnClick;

            System.Windows.Controls.StackPanel toolBar = new System.Windows.Controls.StackPanel();
            toolBar.Orientation = System.Windows.Controls.Orientation.Horizontal;
            toolBar.Children.Add(disBezier);
            toolBar.Children.Add(enBezier);
            toolBar.Children.Add(undo);
            toolBar.Children.Add(redo);

            // Grid drawing area
            gridCanvas = new VisualHostView();
            gridBorder = new System.Windows.Controls.Border();
            gridOutSideBorder = new System.Windows.Controls.Border();
            selectArea = new System.Windows.Controls.Border();

            gridContainer = new System.Windows.Controls.Canvas();
            gridContainer.Children.Add(gridCanvas);
            gridContainer.Children.Add(gridBorder);
            gridContainer.Children.Add(gridOutSideBorder);
            gridContainer.Children.Add(selectArea);
            gridContainer.MouseLeftButtonDown += gridCanvas_MouseLeftButtonDown;
            gridContainer.MouseMove += gridCanvas_MouseMove;
            gridContainer.MouseLeftButtonUp += gridCanvas_MouseLeftButtonUp;
            gridContainer.PreviewMouseRightButtonDown += GridContainer_PreviewMouseRightButtonDown;

            gridViewbox = new System.Windows.Controls.Viewbox();
            gridViewbox.Child = gridContainer;

            System.Windows.Controls.Grid sketchpad = new System.Windows.Controls.Grid();
            sketchpad.MouseWheel += Sketchpad_MouseWheel;
            sketchpad.Children.Add(gridViewbox);

            mainsv = new System.Windows.Controls.ScrollViewer();
            mainsv.Content = sketchpad;

            grid = new System.Windows.Controls.Grid();
            grid.Children.Add(mainsv);

            // Zoom controls
            zoomText = new System.Windows.Controls.TextBlock();
            Button zoomOut = new Button();
            zoomOut.Click += gridZoomOut_Click;
            Button zoomIn = new Button();
            zoomIn.Click += gridZoomIn_Click;

            System.Windows.Controls.StackPanel zoomBar = new System.Windows.Controls.StackPanel();
            zoomBar.Orientation = System.Windows.Controls.Orientation.Horizontal;
            zoomBar.Children.Add(zoomOut);
            zoomBar.Children.Add(zoomText);
            zoomBar.Children.Add(zoomIn);

            System.Windows.Controls.DockPanel root = new System.Windows.Controls.DockPanel();
            System.Windows.Controls.DockPanel.SetDock(toolBar, System.Windows.Controls.Dock.Top);
            System.Windows.Controls.DockPanel.SetDock(zoomBar, System.Windows.Controls.Dock.Bottom);
            root.Children.Add(toolBar);
            root.Children.Add(zoomBar);
            root.Children.Add(grid);
            this.Content = root;
        }

        /// <summary>
        /// Creates a menu item that has only a Click handler and appends it, so the order of calls
        /// sets the menu order.
        /// </summary>
        private void AddGridPanelMenuItem(ContextMenu menu, RoutedEventHandler click)
        {
            Wpf.Ui.Controls.MenuItem item = new Wpf.Ui.Controls.MenuItem();
            item.Click += click;
            menu.Items.Add(item);
        }

        #endregion
    }
}
