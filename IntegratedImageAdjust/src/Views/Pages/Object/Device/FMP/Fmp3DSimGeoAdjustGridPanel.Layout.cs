/*
 * Builds the grid-adjust panel's whole visual tree in code and wires its events to handlers
 * elsewhere in the class. The context menu is stored under the "gridPanelMenu" resource key. The
 * drawing layers sit in a Viewbox inside a ScrollViewer, and zoom buttons float at the bottom
 * right.
 */
namespace LorviZa.Views.Pages.Object.Device.FMP;

using Grid = System.Windows.Controls.Grid;
using Image = System.Windows.Controls.Image;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Shapes;
using UIElement = System.Windows.UIElement;
using System.Windows;
using System.Windows.Media;
using System.Collections.Concurrent;
using System;
using System.Windows.Controls.Primitives;


/// <summary>
/// 缩放网格线面板
/// </summary>
public partial class Fmp3DSimGeoAdjustGridPanel : BasePage
{
    private static string prefixRectangle = "iia_gride_Rectangle";

    // The elements that InitializeComponent builds in code.
    private Wpf.Ui.Controls.Button disBezier, enBezier, undo, redo;
    private VisualHostView gridCanvas;
    private System.Windows.Controls.Border gridBorder, gridOutSideBorder, selectArea;
    /// <summary>
    /// Later children draw on top, so selectArea overlays the borders and gridCanvas. The mouse
    /// handlers are attached to this container, not to gridCanvas.
    /// </summary>
    private System.Windows.Controls.Canvas gridContainer;
    private System.Windows.Controls.Viewbox gridViewbox;
    private System.Windows.Controls.ScrollViewer mainsv;
    private System.Windows.Controls.TextBlock zoomText;
    /// <summary>
    /// While LockGrid is visible, its transparent background spans both rows and takes hit tests
    /// over everything.
    /// </summary>
    private Grid grid, LockGrid;

    /// <summary>
    /// Every field above stays null until this runs.
    /// </summary>
    public void InitializeComponent()
    {
        var menu = new System.Windows.Controls.ContextMenu();
        menu.Opened += preContextMenuShow;
        menu.Items.Add(CreateMenuItem("Enable Smoothing", enableBezier_MouseDown));
        menu.Items.Add(CreateMenuItem("Disable Smoothing", disableBezier_MouseDown));
        menu.Items.Add(CreateMenuItem("Reset", reset_MouseDown));
        menu.Items.Add(CreateMenuItem("Flip Vertical", flipVertical_MouseDown));
        menu.Items.Add(CreateMenuItem("Flip Horizontal", flipHorizontal_MouseDown));
        Resources.Add("gridPanelMenu", menu);

        disBezier = CreateButton("Edit", OnEditModeBtnClick);
        enBezier = CreateButton("Smooth", OnSmoothModeBtnClick);
        undo = CreateButton("Undo", OnUndoBtnClick);
        redo = CreateButton("Redo", OnRedoBtnClick);

        var toolbar = new System.Windows.Controls.StackPanel
        {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
            Margin = new Thickness(4)
        };
        toolbar.Children.Add(disBezier);
        toolbar.Children.Add(enBezier);
        toolbar.Children.Add(undo);
        toolbar.Children.Add(redo);

        gridCanvas = new VisualHostView();
        gridBorder = new System.Windows.Controls.Border();
        gridOutSideBorder = new System.Windows.Controls.Border();
        selectArea = new System.Windows.Controls.Border
        {
            BorderBrush = System.Windows.Media.Brushes.DodgerBlue,
            BorderThickness = new Thickness(1),
            Visibility = Visibility.Collapsed
        };

        gridContainer = new System.Windows.Controls.Canvas();
        gridContainer.Children.Add(gridCanvas);
        gridContainer.Children.Add(gridBorder);
        gridContainer.Children.Add(gridOutSideBorder);
        gridContainer.Children.Add(selectArea);
        gridContainer.MouseLeftButtonDown += gridCanvas_MouseLeftButtonDown;
        gridContainer.MouseMove += gridCanvas_MouseMove;
        gridContainer.MouseLeftButtonUp += gridCanvas_MouseLeftButtonUp;
        gridContainer.PreviewMouseRightButtonDown += GridContainer_PreviewMouseRightButtonDown;

        gridViewbox = new System.Windows.Controls.Viewbox { Child = gridContainer };

        var sketchpad = new Grid();
        sketchpad.MouseWheel += Sketchpad_MouseWheel;
        sketchpad.Children.Add(gridViewbox);

        mainsv = new System.Windows.Controls.ScrollViewer
        {
            HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto,
            Content = sketchpad
        };

        zoomText = new System.Windows.Controls.TextBlock
        {
            VerticalAlignment = System.Windows.VerticalAlignment.Center,
            Margin = new Thickness(4, 0, 4, 0)
        };

        var zoomPanel = new System.Windows.Controls.StackPanel
        {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
            Margin = new Thickness(8)
        };
        zoomPanel.Children.Add(CreateButton("-", gridZoomOut_Click));
        zoomPanel.Children.Add(zoomText);
        zoomPanel.Children.Add(CreateButton("+", gridZoomIn_Click));

        grid = new Grid();
        grid.Children.Add(mainsv);
        grid.Children.Add(zoomPanel);

        LockGrid = new Grid
        {
            Background = System.Windows.Media.Brushes.Transparent,
            Visibility = Visibility.Collapsed
        };

        var root = new Grid();
        root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        Grid.SetRow(toolbar, 0);
        Grid.SetRow(grid, 1);
        Grid.SetRowSpan(LockGrid, 2);
        root.Children.Add(toolbar);
        root.Children.Add(grid);
        root.Children.Add(LockGrid);

        Content = root;
    }

    private static Wpf.Ui.Controls.MenuItem CreateMenuItem(string header, RoutedEventHandler handler)
    {
        var item = new Wpf.Ui.Controls.MenuItem { Header = header };
        item.Click += handler;
        return item;
    }

    private static Wpf.Ui.Controls.Button CreateButton(string content, RoutedEventHandler handler)
    {
        var button = new Wpf.Ui.Controls.Button { Content = content, Margin = new Thickness(2) };
        button.Click += handler;
        return button;
    }
}
