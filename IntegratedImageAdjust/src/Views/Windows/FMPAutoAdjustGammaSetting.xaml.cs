/*
 * Code-behind for a WPF window that edits gamma values for blending areas drawn as polygons over
 * an image, in either an all-at-once mode or a per-area mode. The constructor creates the view
 * model, makes it the DataContext and hands it UpdateGammaArea_load, which redraws the polygon
 * overlay from a list of areas. Window_Loaded positions the window, loads the target list, image
 * and JSON, then schedules scaling of the canvas to the available space. Slider, number box and
 * reset handlers choose between BlendGammaArea and BlendGammaAtArea from the area's IsQuantityTwo
 * and IsInSync flags. Polygon clicks and list clicks keep the selection in step, and Unloaded sets
 * the flag that Loaded cleared.
 */
using LorviZa.Controls;
using LorviZa.Models;
using LorviZa.SingletonModel;
using LorviZa.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using static System.Windows.SystemParameters;
using static System.Windows.Window;
using Color = System.Windows.Media.Color;
using MessageBox = System.Windows.MessageBox;
using Screen = System.Windows.Forms.Screen;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace LorviZa.Views.Windows
{
    /// <summary>
    /// FMP AUTO GAMMA SETTING
    /// </summary>
    public partial class FMPAutoAdjustGammaSetting : Window
    {
        #region Keyboard & Mouse Event
        /// <summary>
        /// Win32 call used in Window_Loaded only to change this window's Z-order relative to the
        /// main window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        /// <summary>
        /// With SWP_NOMOVE the X and Y arguments are ignored, and with SWP_NOSIZE cx and cy are
        /// ignored, so the zeros passed in Window_Loaded leave position and size unchanged.
        /// </summary>
        private const UInt32 SWP_NOSIZE = 0x0001;
        private const UInt32 SWP_NOMOVE = 0x0002;
        private const UInt32 SWP_SHOWWINDOW = 0x0040;
        #endregion
        /// <summary>
        /// Main window handle of the current process, used as the hWndInsertAfter argument of
        /// SetWindowPos.
        /// </summary>
        private IntPtr mainWindowHandle;
        /// <summary>
        /// Opaque stroke brush for every polygon drawn by UpdateGammaArea_load.
        /// </summary>
        private SolidColorBrush m_BorderColorBrush = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF5EDAFF"));
        /// <summary>
        /// Same RGB as the stroke brush with a lower alpha (0x4C), used as the translucent fill for
        /// hovered and selected polygons.
        /// </summary>
        private SolidColorBrush check_BorderColorBrush = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#4C5EDAFF"));
        private SolidColorBrush m_FillColorBrush = Brushes.Black;

        /// <summary>
        /// View model that holds the image size, blending areas and gamma values, and performs the
        /// gamma operations these handlers trigger.
        /// </summary>
        private FMPAutoAdjustGammaSettingViewModel m_viewModel;
        /// <summary>
        /// Set only by SelectBlendingAreaItem; polygon clicks in Shape_MouseLeftButtonDown do not
        /// update it.
        /// </summary>
        private BlendingGammaSettingArea _selectedBlendingArea;
        /// <summary>
        /// Index of the mode combo box seen on its last handled change; -1 means no change has been
        /// handled since the window was built, so the first change only records the index.
        /// </summary>
        private int _lastSelectedIndex = -1;
        public string ObjectId;
        /// <summary>
        /// Uniform scale last applied to the canvas by CalculateAndApplyScale.
        /// </summary>
        private double currentScale = 1.0;
        /// <summary>
        /// Stays false until Window_Loaded, so selection and value events raised while bindings are
        /// first set up are ignored.
        /// </summary>
        private bool isLoad = false;
        #region 构造函数
        public FMPAutoAdjustGammaSetting(GammaObject gammaObject)
        {
            // The DataContext is set before InitializeComponent so the XAML bindings find the view
            // model as soon as they are created.
            m_viewModel = new FMPAutoAdjustGammaSettingViewModel();
            DataContext = m_viewModel;
            InitializeComponent();
            // The redraw callback is attached before GammaObject is assigned, so it is in place
            // for anything the view model does from that assignment on.
            m_viewModel.UpdateGammaArea = UpdateGammaArea_load;
            m_viewModel.GammaObject = gammaObject;

            this.Owner = System.Windows.Application.Current.MainWindow;
            mainWindowHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;

            // Both the window and the canvas host trigger rescaling, so the canvas is refitted
            // whenever either one resizes.
            SizeChanged += OnSizeChanged;
            GammaCanvas.SizeChanged += OnGridSizeChanged;
        }
        /// <summary>
        /// Builds a GammaObject from the view model's current state for the caller that opened the
        /// window.
        /// </summary>
        public GammaObject GetGammaObject()
        {
            return m_viewModel.CreateGammaObject();
        }
        #endregion

        #region 檢視比例縮放
        /// <summary>
        /// Rescales only once the canvas host has a real size; a zero width or height during layout
        /// would give a scale of zero.
        /// </summary>
        private void OnGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0 && e.NewSize.Height > 0)
            {
                CalculateAndApplyScale();
            }
        }
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculateAndApplyScale();
        }
        /// <summary>
        /// Fits the image into the canvas's parent Grid with a 40-pixel margin on each axis and
        /// keeps the aspect ratio. Example: a parent of 1040x740 gives a 1000x700 container, and a
        /// 1920x1080 image gives scaleX ≈ 0.521 and scaleY ≈ 0.648, so 0.521 is applied to both
        /// axes.
        /// </summary>
        private void CalculateAndApplyScale()
        {
            if (GammaCanvas.Parent == null) return;

            // The as-cast gives null if the parent is not a Grid.
            Grid canvasParent = GammaCanvas.Parent as Grid;
            if (canvasParent.ActualWidth <= 0 || canvasParent.ActualHeight <= 0)
            {
                return;
            }
            var containerSize = new Size(
            canvasParent.ActualWidth-40,
            canvasParent.ActualHeight-40
        );

            if (containerSize.Width <= 0 || containerSize.Height <= 0)
            {
                // 容器尺寸無效，不執行縮放
                return;
            }

            double imageWidth = m_viewModel.ImageWidth;
            double imageHeight = m_viewModel.ImageHight;

            // ImageHight is the view model's property name as written.
            double scaleX = containerSize.Width / imageWidth;
            double scaleY = containerSize.Height / imageHeight;

            // 使用較小的縮放比例
            currentScale = Math.Min(scaleX, scaleY);

            // 應用縮放
            canvas.LayoutTransform = new ScaleTransform(currentScale, currentScale);
        }



        /// <summary>
        /// Redraws the overlay from the view model's area list; a null list leaves the canvas as it
        /// is. Handlers are detached from the old polygons before they are removed, and any
        /// TextBlocks on the canvas are cleared along with them.
        /// </summary>
        private void UpdateGammaArea_load(List<BlendingArea> list)
        {
            if (list != null)
            {
                // ToList takes a snapshot, because the loop removes children from the collection
                // it would otherwise be iterating.
                foreach (var oldpolygon in canvas.Children.OfType<GammaPolygon>().ToList())
                {
                    oldpolygon.MouseLeftButtonDown -= Shape_MouseLeftButtonDown;
                    oldpolygon.MouseEnter -= M_currentpolygon_MouseEnter;
                    oldpolygon.MouseLeave -= M_currentpolygon_MouseLeave;
                    canvas.Children.Remove(oldpolygon);

                    var textBlocksToRemove = canvas.Children.OfType<TextBlock>().ToList();
                    foreach (var element in textBlocksToRemove)
                    {
                        canvas.Children.Remove(element);
                    }
                }

                foreach (var A in list)
                {
                    // Every new polygon starts unselected with a transparent fill; its ID comes
                    // from blending_area_id and later links it to the matching area in the list.
                    GammaPolygon polygon = new GammaPolygon()
                    {
                        ID = A.blending_area_id,
                        Stroke = m_BorderColorBrush,
                        Fill = Brushes.Transparent,
                        StrokeThickness = 2,
                        IsChecked = false,
                        PointCollection = ConvertToObservableCollection(A.polygon_point)
                    };

                    polygon.MouseLeftButtonDown += new MouseButtonEventHandler(Shape_MouseLeftButtonDown);
                    polygon.MouseEnter += new MouseEventHandler(M_currentpolygon_MouseEnter);
                    polygon.MouseLeave += new MouseEventHandler(M_currentpolygon_MouseLeave);
                    canvas.Children.Add(polygon);
                }
            }
        }

        /// <summary>
        /// Converts coordinate pairs to points divided by 10, so [1200, 800] becomes (120, 80).
        /// Entries that are null or have fewer than two values are skipped, extra values are
        /// ignored, and null input gives an empty collection.
        /// </summary>
        public static ObservableCollection<Point> ConvertToObservableCollection(List<List<double>> polygonPoints)
        {
            ObservableCollection<Point> observablePoints = new ObservableCollection<Point>();
            if (polygonPoints is null) return observablePoints;
            foreach (var point in polygonPoints)
            {
                if (point != null && point.Count >= 2)
                {
                    observablePoints.Add(new Point(point[0] / 10, point[1] / 10));
                }
            }
            return observablePoints;
        }
        #endregion

        #region 視窗Load
        /// <summary>
        /// isLoad is set first so the selection handlers work from here on. The target list is
        /// loaded before UIControl, which reads the item count of cmbTarget, and the upload flag is
        /// cleared just before the upload task starts.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            isLoad = true;
            // Places this window directly after the main window in the Z order and shows it,
            // without moving or resizing it.
            SetWindowPos(new WindowInteropHelper(this).Handle, mainWindowHandle, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_SHOWWINDOW);

            m_viewModel.initTargetList();

            #region 設定視窗顯示位置
            // Runs after load, when ActualWidth and ActualHeight are known; the saved position is
            // checked against these sizes.
            SetCustomWindowPosition();
            #endregion

            UIControl(); //UI Control

            m_viewModel.LoadShowImage(); //畫面顯示
            m_viewModel.LoadJson(); //loadJason
            //In UI rendering, windows size will be set first, then start calculate scale, else can't get correct size.
            Dispatcher.BeginInvoke(new Action(() => CalculateAndApplyScale()), System.Windows.Threading.DispatcherPriority.Render);

            m_viewModel._isStopUpload = false;
            m_viewModel.OnLoadUploadTask();
        }

        /// <summary>
        /// Hover highlight is removed only from unselected polygons, so a selected polygon keeps
        /// its fill when the pointer leaves.
        /// </summary>
        private void M_currentpolygon_MouseLeave(object sender, MouseEventArgs e)
        {
            GammaPolygon polygon = sender as GammaPolygon;
            if (polygon != null)
            {
                if (!polygon.IsChecked)
                {
                    polygon.Fill = Brushes.Transparent;
                }
            }
        }

        /// <summary>
        /// Hovering fills only unselected polygons; a selected polygon already has this fill.
        /// </summary>
        private void M_currentpolygon_MouseEnter(object sender, MouseEventArgs e)
        {
            GammaPolygon polygon = sender as GammaPolygon;
            if (polygon != null)
            {
                if (!polygon.IsChecked)
                {
                    polygon.Fill = check_BorderColorBrush;
                }
            }
        }

        /// <summary>
        /// Selects an area from a click on its polygon. It collects the first StackPanel of each
        /// item container that has been generated, clears all selection, then focuses the panel at
        /// position ID - 1 and scrolls it into view. The lookup assumes polygon IDs are 1-based
        /// positions in the item list: ID 3 maps to the third panel.
        /// </summary>
        private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GammaPolygon? cp = sender as GammaPolygon;
            if (cp != null)
            {
                List<DependencyObject> StackPanels = new List<DependencyObject>();
                for (int i = 0; i < itemsControl.Items.Count; i++)
                {
                    DependencyObject uIParent1 = itemsControl.ItemContainerGenerator.ContainerFromIndex(i);
                    if (uIParent1 != null)
                    {
                        // Passing 1 returns the first StackPanel found in depth-first order under
                        // the container.
                        StackPanel sp = FindVisualChild<StackPanel>(uIParent1, 1);
                        if (sp != null)
                        {
                            StackPanels.Add(sp);
                        }

                    }
                }
                ClearState();
                if (StackPanels[cp.ID - 1] is StackPanel found)
                {
                    found.Focus();
                    found.BringIntoView();
                    // SingleOrDefault expects at most one area with this Id.
                    var targetItem = m_viewModel.BlendingAreas.SingleOrDefault(b=>b.Id==cp.ID);
                    if (targetItem != null)
                    {
                        targetItem.IsSelected = true;
                    }
                }
                cp.Fill = check_BorderColorBrush;
                cp.IsChecked = true;
            }
        }

        /// <summary>
        /// Changing the target reloads the displayed image and the camera areas; the guard skips
        /// the change raised while the list is first filled.
        /// </summary>
        private void TargetComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isLoad) return;
            m_viewModel.LoadShowImage(); //畫面顯示
            m_viewModel.UpdateCameraArea();
        }
        #endregion

        #region Gamma Slider

        /// <summary>
        /// While GammaChanging is true, NB_gamma_ValueChanged does nothing, so value changes during
        /// a drag are applied once, on drag completion.
        /// </summary>
        private void SliderGamma_DragStarted(object sender, DragStartedEventArgs e)
        {
            m_viewModel.GammaChanging = true;
        }
        /// <summary>
        /// Applies the dragged value once. In a two-device area that is in sync, both devices get
        /// the value and their output IDs are merged into one BlendGammaArea call. In a two-device
        /// area that is not in sync, only this item's outputs go to BlendGammaAtArea. Any other
        /// area calls BlendGammaArea with this item's outputs.
        /// </summary>
        private void SliderGamma_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Slider slider = e.Source as Slider;
            if (slider != null)
            {
                BlendingGammaItem gammaItem = slider.DataContext as BlendingGammaItem;
                if (gammaItem != null)
                {
                    var blendingArea = m_viewModel.GetBlendingGammaSettingAreaById(gammaItem.AreaId);
                    //如果ledinout是2台連動模式
                    if (blendingArea?.IsQuantityTwo == true)
                    {
                        //如果區域內的兩台是連動模式
                        if (blendingArea?.IsInSync == true)
                        {
                            blendingArea.BlendingAreaDevices.ForEach(device =>
                            {
                                device.BlendingGamma = slider.Value;
                            });
                            var gammaOutputIdList = blendingArea.BlendingAreaDevices.SelectMany(item => item.OutputIdList).ToList();
                            m_viewModel.BlendGammaArea(gammaItem.AreaId, slider.Value, gammaOutputIdList);
                        }
                        else { m_viewModel.BlendGammaAtArea(gammaItem.AreaId, slider.Value, gammaItem.OutputIdList); }
                    }
                    else { m_viewModel.BlendGammaArea(gammaItem.AreaId, slider.Value, gammaItem.OutputIdList); }
                }
            }
            // Cleared even when the event source is not a Slider, so number box edits are never
            // left blocked.
            m_viewModel.GammaChanging = false;
        }
        /// <summary>
        /// Resets one item to gamma 2.2 and applies it through the same three routes as the slider
        /// handler.
        /// </summary>
        private void resetGamma_btn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Wpf.Ui.Controls.SymbolIcon icon = e.Source as Wpf.Ui.Controls.SymbolIcon;
            if (icon != null)
            {
                BlendingGammaItem item = icon.DataContext as BlendingGammaItem;
                item.BlendingGamma = 2.2;
                if (item != null)
                {

                    var blendingArea = m_viewModel.GetBlendingGammaSettingAreaById(item.AreaId);
                    //如果ledinout是2台連動模式
                    if (blendingArea?.IsQuantityTwo == true)
                    {
                        //如果區域內的兩台是連動模式
                        if (blendingArea?.IsInSync == true)
                        {
                            blendingArea.BlendingAreaDevices.ForEach(device =>
                            {
                                device.BlendingGamma = 2.2;
                            });
                            var gammaOutputIdList = blendingArea.BlendingAreaDevices.SelectMany(item => item.OutputIdList).ToList();
                            m_viewModel.BlendGammaArea(item.AreaId, 2.2, gammaOutputIdList);
                        }
                        else { m_viewModel.BlendGammaAtArea(item.AreaId, 2.2, item.OutputIdList); }
                    }
                    else { m_viewModel.BlendGammaArea(item.AreaId, 2.2, item.OutputIdList); }
                }
            }
        }
        #endregion




        #region Button Event
        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            // The view model's close step runs before the window closes.
            m_viewModel.BlendGammaClose();
            this.Close();
        }

        #endregion

        #region 模式切換事件
        /// <summary>
        /// Index 0 is the all-areas mode and index 1 the per-area mode, as UIControl shows. Going
        /// from per-area to all asks for confirmation; if confirmed, every gamma is reset to 2.2
        /// and applied. Other changes refresh the camera areas.
        /// </summary>
        private void cbxModel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isLoad) return;

            int index = cbxModel.SelectedIndex;
            if (_lastSelectedIndex != -1)
            {
                if (_lastSelectedIndex == 1 && index == 0)
                {
                    bool? isok = MessageBoxWindow.ShowWarningDialog(null, "O_CA_EBGammaSet_AllClear_Msg", "", "GL_Continue", "GL_Cancel");
                    if (isok == true)
                    {
                        m_viewModel.ALLGammaValue = 2.2;
                        m_viewModel.StartSetGammaALL();
                    }
                    else
                    {
                        // Setting SelectedIndex back to 1 raises this handler again with index 1.
                        // That nested call takes the UpdateCameraArea branch, records the index
                        // and refreshes the UI, so this call can return at once.
                        _lastSelectedIndex = cbxModel.SelectedIndex = 1;//回復原本的狀態
                        return;
                    }
                }
                else
                {
                    m_viewModel.UpdateCameraArea();
                }
            }

            _lastSelectedIndex = index;
            UIControl();
        }
        #endregion

        #region Device List Event
        /// <summary>
        /// The panel's Tag carries its BlendingGammaSettingArea; clicks on panels without one are
        /// ignored.
        /// </summary>
        private void StackPanel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var border = sender as StackPanel;
            var item = border?.Tag as BlendingGammaSettingArea;
            if (item != null)
            {
                SelectBlendingAreaItem(item);
            }
        }

        #endregion

        #region Function
        /// <summary>
        /// Uses the saved dialog position only when drag-move is enabled and one screen contains
        /// both the window's top-left and bottom-right corners at that position. Otherwise the
        /// window is centred. Example: at (1800, 100) a 400-wide window reaches x = 2200, so a
        /// single 1920-wide screen fails the test.
        /// </summary>
        private void SetCustomWindowPosition()
        {
            var screens = Screen.AllScreens;
            int screenX = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionX;
            int screenY = (int)GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.MessageBoxDialogPositionY;

            if (GlobalSettingModeService.Instance.GlobalSettingModes.AppConfigDatas.IsMessageBoxDropMove
                && screens.Any(x => x.Bounds.Contains(screenX, screenY)
                    && x.Bounds.Contains(screenX + (int)this.ActualWidth, screenY + (int)this.ActualHeight)
                    ))
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                this.Left = screenX;
                this.Top = screenY;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
        /// <summary>
        /// Clears selection in both the list and the canvas; ToList is needed because ForEach is a
        /// List method.
        /// </summary>
        private void ClearState()
        {
            m_viewModel.BlendingAreas.ToList().ForEach(item => item.IsSelected = false);
            foreach (var group in canvas.Children)
            {
                GammaPolygon point = group as GammaPolygon;
                if (point != null)
                {
                    point.Fill = Brushes.Transparent;
                    point.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Mode 0 shows the all-gamma panel and canvas and disables the target box. Any other mode
        /// shows the area list and polygon canvas, and enables target choice only when there is
        /// more than one target.
        /// </summary>
        private void UIControl()
        {
            if (cbxModel.SelectedIndex == 0)
            {
                GammaAll.Visibility = Visibility.Visible;
                GammaList.Visibility = Visibility.Collapsed;
                GammaCanvas.Visibility = Visibility.Collapsed;
                ALLGammaCanvas.Visibility = Visibility.Visible;
                cmbTarget.IsEnabled = false;
            }
            else
            {
                GammaAll.Visibility = Visibility.Collapsed;
                GammaList.Visibility = Visibility.Visible;
                GammaCanvas.Visibility = Visibility.Visible;
                ALLGammaCanvas.Visibility = Visibility.Collapsed;
                if (cmbTarget.Items.Count > 1)
                {
                    cmbTarget.IsEnabled = true;
                }
                else
                {
                    cmbTarget.IsEnabled = false;
                }
            }

        }

        /// <summary>
        /// 視覺上與邏輯上抬起選取項目
        /// </summary>
        /// <param name="targetItem"></param>
        private void SelectBlendingAreaItem(BlendingGammaSettingArea targetItem)
        {
            if (targetItem == null)
            {
                return;
            }
            // Exactly one area is left selected; polygons are matched to it by ID, and every other
            // polygon is cleared.
            m_viewModel.BlendingAreas.ToList().ForEach(item => item.IsSelected = false);
            targetItem.IsSelected = true;
            _selectedBlendingArea = targetItem;
            foreach (var group in canvas.Children)
            {
                GammaPolygon? point = group as GammaPolygon;
                if (point != null)
                {
                    if (point.ID == targetItem.Id)
                    {
                        point.Fill = check_BorderColorBrush;
                        point.IsChecked = true;
                    }
                    else
                    {
                        point.Fill = Brushes.Transparent;
                        point.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree for the idx-th match of T. idx is decremented on
        /// each match at this level and passed down by value into each subtree, and null is
        /// returned when nothing matches.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent, int idx) where T : DependencyObject
        {
            if (parent is null) { return null; }
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                {
                    if (--idx == 0)
                    {
                        return result;
                    }
                }
                var childResult = FindVisualChild<T>(child, idx);
                if (childResult != null)
                    return childResult;
            }
            return null;
        }


        #endregion

        /// <summary>
        /// Blocks number box handling while the all-areas slider is dragged.
        /// </summary>
        private void AllSliderGamma_DragStarted(object sender, DragStartedEventArgs e)
        {
            m_viewModel.GammaChanging = true;
        }

        /// <summary>
        /// Applies the all-areas value, then clears the flag so number box edits work again.
        /// </summary>
        private void AllSliderGamma_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            m_viewModel.StartSetGammaALL();
            m_viewModel.GammaChanging = false;
        }

        /// <summary>
        /// Sets only the view model's all-areas value to 2.2; unlike Reset_Click it does not call
        /// StartSetGammaALL.
        /// </summary>
        private void reset_btn_ALL_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_viewModel.ALLGammaValue = 2.2;
        }

        /// <summary>
        /// Asks for confirmation, then resets the all-areas gamma to 2.2 and applies it.
        /// </summary>
        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            bool? isok = MessageBoxWindow.ShowWarningDialog(null, "O_CA_EBGammaSet_AllClear_Msg", "", "GL_Continue", "GL_Cancel");
            if (isok == true)
            {
                m_viewModel.ALLGammaValue = 2.2;
                m_viewModel.StartSetGammaALL();
            }
        }

        /// <summary>
        /// Applies a typed gamma value through the same three routes as the slider, but only after
        /// load and outside a drag. An empty box sends nothing.
        /// </summary>
        private void NB_gamma_ValueChanged(object sender, RoutedEventArgs e)
        {
            if (!isLoad) return;
            if (!m_viewModel.GammaChanging)
            {
                Wpf.Ui.Controls.NumberBox NB_gamma = e.Source as Wpf.Ui.Controls.NumberBox;
                if (string.IsNullOrEmpty(NB_gamma?.Text))
                    return;

                if (NB_gamma != null)
                {
                    BlendingGammaItem blendingGammaItem = NB_gamma.DataContext as BlendingGammaItem;
                    if (blendingGammaItem != null)
                    {
                        var blendingArea = m_viewModel.GetBlendingGammaSettingAreaById(blendingGammaItem.AreaId);
                        //如果ledinout是2台連動模式
                        if (blendingArea?.IsQuantityTwo == true)
                        {
                            //如果區域內的兩台是連動模式
                            if (blendingArea?.IsInSync == true)
                            {
                                blendingArea.BlendingAreaDevices.ForEach(device =>
                                {
                                    // A null Value becomes 0 for the devices, while the call below
                                    // passes the item's BlendingGamma.
                                    device.BlendingGamma = NB_gamma.Value.GetValueOrDefault();
                                });
                                var gammaOutputIdList = blendingArea.BlendingAreaDevices.SelectMany(item => item.OutputIdList).ToList();
                                m_viewModel.BlendGammaArea(blendingGammaItem.AreaId, blendingGammaItem.BlendingGamma, gammaOutputIdList);
                            }
                            else { m_viewModel.BlendGammaAtArea(blendingGammaItem.AreaId, blendingGammaItem.BlendingGamma, blendingGammaItem.OutputIdList); }
                        }
                        else { m_viewModel.BlendGammaArea(blendingGammaItem.AreaId, blendingGammaItem.BlendingGamma, blendingGammaItem.OutputIdList); }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs with Window_Loaded, which cleared this flag before starting the upload task.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            m_viewModel._isStopUpload = true;
        }
    }
}
