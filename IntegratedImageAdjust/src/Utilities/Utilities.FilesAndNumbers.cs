/*
 * Rebuilds an off-screen copy of a panel's canvas and renders it to a GDI+ bitmap, and gathers
 * shared static helpers: grid mesh generation, number rounding, layout numbering and naming,
 * colour lookup, file pickers, reflection access and copying a 3D model with its material and
 * texture into the project folder. initVVT with initF, and initPjVVT with initPjF, work as pairs:
 * the first fills vertex and texture coordinates over a regular grid, the second builds quad faces
 * as 1-based index strings into those same arrays, so each pair must keep the same grid
 * dimensions. IsCurrentObject and Is3DObject both read the selected device id from the
 * RightFloatingWindowViewModel service. The file pickers and CopyFileToDesc report failure by
 * returning an empty string rather than throwing.
 */
using IIAController.Controller;
using LorviZa.Controller;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Model;
using LorviZa.Models;
using LorviZa.ViewModels;
using LorviZa.Views.Pages;
using LorviZa.Views.Pages.Contents;
using LorviZa.Views.Windows;
using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace LorviZa.Utilities
{
    public partial class Utilities
    {
        #region Public基础方法
        /// <summary>
        /// <上下调整界面截图>
        /// </summary>
        /// <param name="contentsMaskingAdjustPanel"></param>
        /// <param name="m_borderThickness"></param>
        /// <param name="m_BorderColorBrush"></param>
        /// <param name="IsProjectingChecked"></param>
        /// <returns></returns>
        private static System.Drawing.Bitmap CanvasToBitmap(ContentsMaskingAdjustPanel contentsMaskingAdjustPanel, double m_borderThickness, SolidColorBrush m_BorderColorBrush, bool IsProjectingChecked)
        {
            // 创建和绘图区界面一样的界面用来截图
            Canvas canvas = new Canvas();
            // The copy takes only size and background from the panel's canvas and leaves
            // LayoutTransform empty, so a zoom or rotation applied on screen does not reach the
            // snapshot.
            canvas.Width = contentsMaskingAdjustPanel.m_Canvas.Width;
            canvas.Height = contentsMaskingAdjustPanel.m_Canvas.Height;
            canvas.Background = contentsMaskingAdjustPanel.m_Canvas.Background;
            canvas.LayoutTransform = null;
            Size size = new Size(canvas.Width, canvas.Height);
            // The copy is never shown, so this Measure and the Arrange below with the same size
            // are what lay it out before it is rendered.
            canvas.Measure(size);

            // Only ellipses, images, CubicBezierPolygon and Polygon children are copied; anything
            // else on the source canvas is left out. Each copy keeps the source's Canvas left, top
            // and ZIndex so the stacking order matches. The type tests run in order, so a child
            // matching an earlier branch never reaches a later one.
            foreach (var child in contentsMaskingAdjustPanel.m_Canvas.Children)
            {
                if (child is System.Windows.Shapes.Ellipse ellipse)
                {
                    var left = Canvas.GetLeft(ellipse);
                    var top = Canvas.GetTop(ellipse);
                    var zIndex = Panel.GetZIndex(ellipse);
                    Ellipse newEllipse = new Ellipse();
                    newEllipse.Width = ellipse.Width;
                    newEllipse.Height = ellipse.Height;
                    // Ellipses are copied whether visible or not, keeping their Visibility; only
                    // size, fill and visibility carry over, so any stroke is not drawn.
                    newEllipse.Fill = ellipse.Fill; // Set the fill as needed
                    newEllipse.Visibility = ellipse.Visibility;
                    canvas.Children.Add(newEllipse);
                    Panel.SetZIndex(newEllipse, zIndex);
                    Canvas.SetLeft(newEllipse, left);
                    Canvas.SetTop(newEllipse, top);
                }
                else if (child is Image)
                {
                    // The panel's default image is left out of the snapshot, as is any image whose
                    // Visibility is not Visible.
                    if (child == contentsMaskingAdjustPanel.m_DefaultImage)
                    {
                        continue;
                    }

                    Image image = (Image)child;
                    if (image.Visibility != Visibility.Visible)
                    {
                        continue;
                    }
                    var left = Canvas.GetLeft(image);
                    var top = Canvas.GetTop(image);
                    var zIndex = Panel.GetZIndex(image);

                    Image newImage = new Image();
                    newImage.Width = image.Width;
                    newImage.Height = image.Height;
                    // The same Source object is reused, and Stretch is set to Fill so the picture
                    // fills the copied Width and Height whatever Stretch the source used.
                    newImage.Source = image.Source;
                    newImage.Stretch = Stretch.Fill;
                    newImage.Visibility = image.Visibility;
                    // 添加新图片到父容器
                    canvas.Children.Add(newImage);
                    Canvas.SetLeft(newImage, left);
                    Canvas.SetTop(newImage, top);
                    Panel.SetZIndex(newImage, zIndex);
                }
                else if (child is CubicBezierPolygon)
                {
                    var cubicBezierPolygon = child as CubicBezierPolygon;
                    // Bezier polygons without a fill are skipped; filled ones are redrawn with a
                    // zero stroke thickness, so only their fill shows.
                    if (cubicBezierPolygon == null || cubicBezierPolygon.Fill == null)
                    {
                        continue;
                    }
                    var left = Canvas.GetLeft(cubicBezierPolygon);
                    var top = Canvas.GetTop(cubicBezierPolygon);
                    var zIndex = Panel.GetZIndex(cubicBezierPolygon);
                    CubicBezierPolygon newCubicBezierPolygon = new CubicBezierPolygon();
                    newCubicBezierPolygon.PointCollection = cubicBezierPolygon.PointCollection;
                    newCubicBezierPolygon.ContrlPointCollection = cubicBezierPolygon.ContrlPointCollection;
                    newCubicBezierPolygon.Fill = cubicBezierPolygon.Fill;
                    newCubicBezierPolygon.Stroke = cubicBezierPolygon.Stroke;
                    newCubicBezierPolygon.Visibility = cubicBezierPolygon.Visibility;
                    newCubicBezierPolygon.StrokeThickness = 0.0;                    
                    // 刷新按钮
                    newCubicBezierPolygon.Refresh(true);

                    // 添加新图片到父容器
                    canvas.Children.Add(newCubicBezierPolygon);
                    Canvas.SetLeft(newCubicBezierPolygon, left);
                    Canvas.SetTop(newCubicBezierPolygon, top);
                    Panel.SetZIndex(newCubicBezierPolygon, zIndex);
                }
                else if (child is Polygon)
                {
                    var polygon = child as Polygon;
                    if (polygon == null)
                    {
                        continue;
                    }
                    var left = Canvas.GetLeft(polygon);
                    var top = Canvas.GetTop(polygon);
                    var zIndex = Panel.GetZIndex(polygon);
                    Polygon newPolygon = new Polygon();
                    newPolygon.Points = polygon.Points;
                    newPolygon.Fill = polygon.Fill;
                    // Plain polygons take the caller's border brush instead of their own stroke;
                    // the border thickness applies only when IsProjectingChecked is true,
                    // otherwise the stroke is zero wide and the brush shows nothing.
                    newPolygon.Stroke = m_BorderColorBrush;
                    if (IsProjectingChecked)
                    {
                        newPolygon.StrokeThickness = m_borderThickness;
                    }
                    else
                    {
                        newPolygon.StrokeThickness = 0;
                    }
                    newPolygon.Visibility = polygon.Visibility;
                    // 添加新图片到父容器
                    canvas.Children.Add(newPolygon);
                    Canvas.SetLeft(newPolygon, left);
                    Canvas.SetTop(newPolygon, top);
                    Panel.SetZIndex(newPolygon, zIndex);
                }
            }

            var rect = new Rect(size);
            canvas.Arrange(rect);
            // Rendering at 96 DPI maps one device-independent unit to one pixel, so a 1920 by 1080
            // canvas gives a 1920 by 1080 bitmap. The int casts truncate fractional sizes, e.g. a
            // width of 800.7 renders 800 pixels wide.
            var renderBitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96d, 96d, PixelFormats.Pbgra32);
            renderBitmap.Render(canvas);
            var bmpBitmapEncoder = new BmpBitmapEncoder();
            bmpBitmapEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));
            // The WPF bitmap reaches GDI+ by encoding it as BMP into a memory stream and building
            // System.Drawing.Bitmap from that stream; a Bitmap built from a stream depends on it,
            // so the stream is not closed here.
            var memoryStream = new MemoryStream();
            bmpBitmapEncoder.Save(memoryStream);
            return new System.Drawing.Bitmap(memoryStream);
        }

        /// <summary>
        /// <内推选中判断>
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public static bool IsCurrentObject(string objectId)
        {
            // 当前选择的设备
            var service = App.GetService<RightFloatingWindowViewModel>();
            // Returns true only when the service exists, ShowDeviceId is non-empty and equals
            // objectId exactly (ordinal, case-sensitive). An empty selection is rejected first, so
            // a null or empty objectId never matches.
            var selectedId = string.Empty;
            if (service != null)
            {
                selectedId = service.ShowDeviceId;
                if (!string.IsNullOrEmpty(selectedId) && objectId == selectedId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// <隐藏线>
        /// </summary>
        /// <param name="v"></param>
        /// <param name="vt"></param>
        /// <returns></returns>
        public static void initVVT(out (double, double, double)[] v, out (double, double)[] vt)
        {
            // Builds a 55-row by 97-column grid in row-major order (index = i * 97 + j). X runs
            // from 0 to 1 left to right, Y runs from 1 down to 0 as the row grows, Z is always 0.
            // Values are rounded to four decimals: column 1 gives X = 1/96 = 0.0104, row 1 gives Y
            // = 1 - 1/54 = 0.9815.
            double[] vX = new double[55 * 97];
            double[] vY = new double[55 * 97];
            double[] vZ = new double[55 * 97];
            (double, double, double)[] vCombined = new (double, double, double)[55 * 97];
            double[] vtX = new double[55 * 97];
            double[] vtY = new double[55 * 97];
            (double, double)[] vtCombined = new (double, double)[55 * 97];

            for (int i = 0; i < 55; i++)
            {
                for (int j = 0; j < 97; j++)
                {
                    int index = i * 97 + j;
                    vX[index] = Math.Round((double)j / (97 - 1), 4);
                    vY[index] = Math.Round(1 - (double)i / (55 - 1), 4);
                    vZ[index] = 0;
                    vCombined[index] = (vX[index], vY[index], vZ[index]);
                    // The texture coordinate works out equal to the vertex X and Y, so vertex and
                    // texture entries share one index.
                    vtX[index] = Math.Round(0 + 1 * (double)j / (97 - 1), 4);
                    vtY[index] = Math.Round(0 + 1 * (1 - (double)i / (55 - 1)), 4);
                    vtCombined[index] = (vtX[index], vtY[index]);
                }
            }

            v = vCombined;
            vt = vtCombined;
        }

        public static void initF(out (string, string, string, string)[] f)
        {
            // 定义f
            f = new (string, string, string, string)[54 * 96]; // 创建一个足够大的数组
                                                               // 生成f的值
            int outerLoopCount = 55;
            // Each face joins one cell between rows i and i+1 and columns j and j+1; 54 row pairs
            // times 96 columns gives 5184 faces, exactly the array length.
            int innerLoopCount = 97;
            int k = 0;
            // The walk starts at i = 53, whose lower row has Y = 0 in initVVT, so the bottom strip
            // of faces is written first and the top strip last.
            for (int i = outerLoopCount - 2; i >= 0; i--)
            {
                for (int j = 0; j < innerLoopCount - 1; j++)
                {
                    // Indices are 1-based, and each corner uses the same number for vertex and
                    // texture. Example i = 53, j = 0: a = 1 + 54 * 97 = 5239 and b = 1 + 53 * 97 =
                    // 5142, giving 5239, 5240, 5143, 5142. The corner order lower-left,
                    // lower-right, upper-right, upper-left runs counterclockwise when Y points up.
                    int a = 1 + (i + 1) * innerLoopCount + j;
                    int b = 1 + i * innerLoopCount + j;
                    f[k] = ($"{a}/{a}", $"{a + 1}/{a + 1}", $"{b + 1}/{b + 1}", $"{b}/{b}");
                    k++;
                }
            }
        }

        /// <summary>
        /// <投写机隐藏线>
        /// </summary>
        /// <param name="v"></param>
        /// <param name="vt"></param>
        /// <returns></returns>
        public static void initPjVVT(out (double, double, double)[] v, out (double, double)[] vt)
        {
            // Same row-major layout as initVVT on a 76-row by 121-column grid, except that Y rises
            // from 0 to 1 with the row index instead of falling. Row 1 gives Y = 1/75 = 0.0133 and
            // column 1 gives X = 1/120 = 0.0083.
            double[] vX = new double[76 * 121];
            double[] vY = new double[76 * 121];
            double[] vZ = new double[76 * 121];
            (double, double, double)[] vCombined = new (double, double, double)[76 * 121];
            double[] vtX = new double[76 * 121];
            double[] vtY = new double[76 * 121];
            (double, double)[] vtCombined = new (double, double)[76 * 121];

            for (int i = 0; i < 76; i++)
            {
                for (int j = 0; j < 121; j++)
                {
                    int index = i * 121 + j;
                    vX[index] = Math.Round((double)j / (121 - 1), 4);
                    vY[index] = Math.Round((double)i / (76 - 1), 4);
                    vZ[index] = 0;
                    vCombined[index] = (vX[index], vY[index], vZ[index]);
                    vtX[index] = Math.Round(0 + 1 * (double)j / (121 - 1), 4);
                    vtY[index] = Math.Round(0 + 1 * (double)i / (76 - 1), 4);
                    vtCombined[index] = (vtX[index], vtY[index]);
                }
            }

            v = vCombined;
            vt = vtCombined;
        }

        public static void initPjF(out (string, string, string, string)[] f)
        {
            // 定义f
            f = new (string, string, string, string)[75 * 120]; // 创建一个足够大的数组
                                                               // 生成f的值
            int outerLoopCount = 76;
            // 75 row pairs times 120 columns gives 9000 faces, exactly filling the array. Because
            // Y grows with the row in initPjVVT, the corner order a, a+1, b+1, b runs clockwise
            // when Y points up, the reverse of initF's winding.
            int innerLoopCount = 121;
            int k = 0;
            for (int i = outerLoopCount - 2; i >= 0; i--)
            {
                for (int j = 0; j < innerLoopCount - 1; j++)
                {
                    // Same corner formula as initF, with the row length fixed at 121 and the row
                    // pairs at 75.
                    int a = 1 + (i + 1) * innerLoopCount + j;
                    int b = 1 + i * innerLoopCount + j;
                    f[k] = ($"{a}/{a}", $"{a + 1}/{a + 1}", $"{b + 1}/{b + 1}", $"{b}/{b}");
                    k++;
                }
            }
        }

        /// <summary>
        /// T:创建控件的树对象,无参数，用于递归时构建类型
        /// depObj：当前对象
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            // Depth-first and pre-order: each matching child is yielded before its own
            // descendants, and the walk still goes down into children that are not T. A null root
            // yields nothing. As an iterator it walks nothing until enumerated, and the child
            // count is read again on every step.
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
        /// <summary>
        /// Counts empty slots: a layout whose DevicseID list is null or empty counts once, and a
        /// layout with a list counts once for each null or empty id. Returns false only when every
        /// id of every layout is filled, and true as soon as one slot is empty. An empty
        /// pjLayoutList counts 0 and gives false. Example: layouts ["A", ""] and ["B"] count 1, so
        /// true.
        /// </summary>
        public static bool isContentAreaPlacementContiune(List<PjLayout> pjLayoutList)
        {
            bool isContiune = true;
            int count = 0;

            foreach (PjLayout item in pjLayoutList)
            {
                if (item.DevicseID != null && item.DevicseID.Count > 0)
                {
                    foreach (string devicseID in item.DevicseID)
                    {
                        if (string.IsNullOrEmpty(devicseID))
                        {
                            count++;
                        }
                    }
                }
                else
                {
                    count++;
                }
            }

            if (count == 0)
            {
                isContiune=false;
            }
            else
            {
                isContiune = true;
            }
            return isContiune;
        }
        /// <summary>
        /// 指定した小数点の桁まで有効とした区間[a, b]の数を返す
        /// </summary>
        /// <param name="number">対象の数値</param>
        /// <param name="decimals">小数点以下の有効桁数</param>
        public static double GetNumberDouble(double number, int decimals)
        {
            // NaN and the infinities become 0 first; casting them to decimal would throw
            // OverflowException.
            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                number = 0;
            }

            // Rounding goes through decimal, so a value such as 2.675, whose double is slightly
            // below the written decimal, still rounds as written: 2 decimals gives 2.68. Midpoints
            // go away from zero, so -0.125 gives -0.13. decimals must be 0 to 28, and a magnitude
            // beyond the decimal range throws OverflowException.
            var ret = (double)Math.Round((decimal)number, decimals, MidpointRounding.AwayFromZero);
            // マイナスゼロ対策
            if (ret == 0)
            {
                // Negative zero compares equal to 0, so this replaces any zero result, -0
                // included, with positive zero.
                ret = 0;
            }
            return ret;
        }
        public static String GetNameHV(String curNum, int pjLayoutH, int pjLayoutV)
        {
            // 横軸 × 縦軸の組み合わせを作る
            List<string> pjLayoutNameList = new List<string>();
            // Names are built row by row with the vertical index first, so curNum is a 1-based
            // position in row-major order: with pjLayoutH = 3 and pjLayoutV = 2 the list is 1-1,
            // 1-2, 1-3, 2-1, 2-2, 2-3, and curNum "4" gives "2-1". int.Parse throws on non-numeric
            // text, and a value outside 1 to H times V throws from the list indexer.
            for (int int_v = 1; int_v <= pjLayoutV; int_v++)
            {
                for (int int_h = 1; int_h <= pjLayoutH; int_h++)
                {
                    pjLayoutNameList.Add(int_v.ToString() + "-" + int_h.ToString());
                }
            }
            return pjLayoutNameList[int.Parse(curNum) - 1];
        }

        /// <summary>
        /// Pjコンテンツ配置エリア設定：マトリックスリストよりの未使用Num採番
        /// </summary>
        /// <param name="pjLayout">対象のレイアウト</param>
        /// <returns>採番されるNum</returns>
        public static List<int> GetNumList(PjLayout pjLayout)
        {
            List<int> numList = new List<int>();
            if (pjLayout != null)
            {
                // Collects the 0-based positions whose DevicseID entry is non-empty, e.g. ["A",
                // "", "C"] gives [0, 2]; a null layout gives an empty list. A non-null layout
                // needs a non-null DevicseID, as Count() is called on it directly.
                for (int j = 0; j < pjLayout.DevicseID.Count(); j++)
                {
                    if (!String.IsNullOrEmpty(pjLayout.DevicseID[j]))
                    {
                        numList.Add(j);
                    }
                }
            }

            return numList;
        }
        /// <summary>
        /// <投写機設定：投写機の編号獲得>
        /// </summary>
        /// <param name="numList"></param>
        /// <returns></returns>
        public static int GetMaxNumWithVacancy(List<int> numList)
        {
            int result_num = 0;
            if (numList.Count() > 0)
            {
                int[] numbers = numList.ToArray();
                // Finds the smallest number from 1 up to the current maximum that is absent. When
                // nothing is missing, FirstOrDefault gives 0 and the result is max + 1. Examples:
                // [1, 2, 4] gives 3, [1, 2, 3] gives 4, [0] gives 1, an empty list gives 0. A
                // negative maximum makes Enumerable.Range throw.
                int missing = Enumerable.Range(1, numbers.Max()).Except(numbers).FirstOrDefault();
                if (missing == 0)
                {
                    result_num = numList.Max() + 1;
                }
                else
                {
                    result_num = missing;
                }
            }
            return result_num;
        }
        /// <summary>
        /// <投写颜色获取对应的色标名称>
        /// </summary>
        /// <param name="ac"></param>
        /// <param name="ColorItemList"></param>
        /// <returns></returns>
        public static int ColorController(IIAColor ac, ObservableCollection<ColorkItem> ColorItemList)
        {
            var color = System.Windows.Media.Color.FromArgb((byte)ac.a, (byte)ac.r, (byte)ac.g, (byte)ac.b);
            int index = 0;
            // 白色特殊处理
            if (color.A == 255 && color.B == 255 && color.G == 255 && color.R == 255)
            {
                // 白色直接返回其在列表中的位置
                index = ColorItemList.ToList().FindIndex(p => p.ItemColor.Color == color);
                return index;
            }
            // Any other colour returns its list position when present. When absent, a new item is
            // inserted at the front and 0 is returned as its position; the insert moves every
            // existing item down one place, so positions returned by earlier calls no longer point
            // at the same item.
            if (ColorItemList.Any(q => q.ItemColor.Color == color))
            {
                index = ColorItemList.ToList().FindIndex(p => p.ItemColor.Color == color);
            }
            else
            {
                ColorItemList.Insert(0, new ColorkItem()
                {
                    ItemColor = new SolidColorBrush(color)
                });
            }
            return index;
        }
        /// <summary>
        /// 指定したフォルダよりファイル選択する
        /// </summary>
        /// <param name="width">ビットマップ用の幅</param>
        /// <param name="height">ビットマップ用の長さ</param>
        /// <returns>ファイルパス</returns>
        public static string OpenImageFile(int width = 8192, int height = 8192)
        {
            System.Windows.Forms.OpenFileDialog of = null;
            try
            {
                of = new System.Windows.Forms.OpenFileDialog();
                of.Filter = "(*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.PNG;*.bmp;*.BMP;*.jpg;*.JPG; *.jpeg; *.JPEG";

                if (of.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //OKボタンが押されたとき
                    var ofilepath = of.FileName;

                    // The file is opened as a GDI+ bitmap so its pixel size can be checked against
                    // width and height, 8192 by default. A file that cannot be decoded throws and
                    // lands in the catch, which shows the same format error.
                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(ofilepath))
                    {
                        if (bitmap.Width > width || bitmap.Height > height)
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode, "", "");
                            return "";
                        }

                        // The extension is lowered first, so .PNG and .png are both accepted; a
                        // BMP must be 24 bits per pixel RGB, so a 32-bit BMP is refused.
                        var extention = System.IO.Path.GetExtension(ofilepath).ToLower();
                        if (extention == ".png" || extention == ".jpeg" || extention == ".bmp" || extention == ".jpg")
                        {
                            // bmpはDrawing.Imaging.PixelFormat.Format24bppRgbという形式しかサポートしてないため、それ以外の形式にはエラーにする
                            if (extention == ".bmp" && bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                            {
                                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode, "", "");
                                return "";
                            }
                        }
                        else
                        {
                            MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode, "", "");
                            return "";
                        }
                    }
                    // The using block has already disposed the bitmap, so the image file is not
                    // held open when the path is returned.
                    return of.FileName;
                }
                else
                {
                    //OKボタン以外のとき
                    return "";
                }
            }
            catch
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode, "", "");
                return "";
            }
            finally
            {
                // ダイアログボックスのリソースを解放する
                if (of != null)
                {
                    // The finally block runs after every return in try or catch, so the dialog is
                    // disposed whichever path is taken.
                    of.Dispose();
                    of = null;
                }
            }
        }

        /// <summary>
        /// 指定したフォルダよりファイル選択する
        /// </summary>
        /// <returns>ファイルパス</returns>
        public static string Open3DFile()
        {
            System.Windows.Forms.OpenFileDialog of = null;
            try
            {
                of = new System.Windows.Forms.OpenFileDialog();
                of.Filter = "(*.DXF;*.FBX;*.OBJ;*.STL)|*.dxf;*.DXF;*.fbx;*.FBX;*.obj;*.OBJ; *.stl; *.STL";

                // Only the dialog result is checked; unlike OpenImageFile, the chosen file's
                // content and size are not inspected here.
                if (of.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //OKボタンが押されたとき
                    var ofilepath = of.FileName;

                    return of.FileName;
                }
                else
                {
                    //OKボタン以外のとき
                    return "";
                }
            }
            catch
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode, "", "");
                return "";
            }
            finally
            {
                // ダイアログボックスのリソースを解放する
                if (of != null)
                {
                    of.Dispose();
                    of = null;
                }
            }
        }

        /// <summary>
        /// csvファイル
        /// </summary>
        /// <returns>ファイルパス</returns>
        public static string OpenCsv()
        {
            System.Windows.Forms.OpenFileDialog of = null;
            try
            {
                of = new System.Windows.Forms.OpenFileDialog();
                of.Filter = "(*.csv)|*.csv;*.CSV";

                // Returns the chosen path, or an empty string on cancel; an exception shows the
                // format error dialog and also gives an empty string.
                if (of.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    //OKボタンが押されたとき
                    var ofilepath = of.FileName;
                    return of.FileName;
                }
                else
                {
                    //OKボタン以外のとき
                    return "";
                }
            }
            catch
            {
                MessageBoxWindow.ShowErrorDialog(null, ErrorCode.C_FileFmtErrorCode, "", "");
                return "";
            }
            finally
            {
                // ダイアログボックスのリソースを解放する
                if (of != null)
                {
                    of.Dispose();
                    of = null;
                }
            }
        }

        /// <summary>
        /// 指定した小数点の桁まで有効とした区間[a, b]の数を返す
        /// </summary>
        /// <param name="number">対象の数値</param>
        /// <param name="decimals">小数点以下の有効桁数</param>
        public static float GetNumberFloat2(double number, int decimals = 6)
        {
            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                number = 0;
            }

            // Unlike GetNumberDouble, rounding acts on the double directly, so a decimal midpoint
            // that a double cannot hold exactly may round down, and decimals must be 0 to 15. The
            // final float cast keeps about seven significant digits, e.g. 1234.567891 comes back
            // as about 1234.5679.
            var result = Math.Round(number, decimals, MidpointRounding.AwayFromZero);
            // マイナスゼロ対策
            if (result == 0)
            {
                result = 0;
            }
            return (float)result;
        }

        /// <summary>
        /// 指定した小数点の桁まで有効とした区間[a, b]の数を返す
        /// </summary>
        /// <param name="number">対象の数値</param>
        /// <param name="decimals">小数点以下の有効桁数</param>
        public static double GetNumberFloat(double number, int decimals)
        {
            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                number = 0;
            }

            // Computes the same value as GetNumberDouble for every input, including the NaN and
            // infinity handling and the zero sign fix.
            var ret = (double)Math.Round((decimal)number, decimals, MidpointRounding.AwayFromZero);
            // マイナスゼロ対策
            if (ret == 0)
            {
                ret = 0;
            }
            return ret;
        }

        /// <summary>
        /// 指定した数値をそのまま返す
        /// </summary>
        /// <param name="number">対象の数値</param>
        /// <param name="decimals">小数点以下の有効桁数</param>
        public static double GetNumberFloatDown(double number, int decimals)
        {
            return number;
        }
        public static double GetNumberDoubleDown(double number, int decimals)
        {
            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                number = 0;
            }

            double ret = 0;
            // multiple is 10 to the power decimals as an int; decimals of 0 or less leave it at 1,
            // so the result is cut to a whole number.
            int multiple = 1;
            for (int i = 1; i <= decimals; ++i)
            {
                multiple *= 10;
            }

            // Truncates toward zero: Floor for positive values, Ceiling for zero and negatives.
            // With 2 decimals, 1.239 gives Floor(123.9) / 100 = 1.23, and -1.239 gives
            // Ceiling(-123.9) / 100 = -1.23.
            if (number > 0)
            {
                ret = Math.Floor((number) * multiple) / multiple;
            }
            else
            {
                ret = Math.Ceiling((number) * multiple) / multiple;
            }
            // マイナスゼロ対策
            if (ret == 0)
            {
                // Example: -0.001 with 2 decimals gives Ceiling(-0.1) = -0, and -0 / 100 stays -0,
                // which this replaces with 0.
                ret = 0;
            }
            return ret;
        }

        public static StructureCylinder AutoCalculaterStructureCylinder(ref StructureCylinder cylinder)
        {
            // The span is the absolute difference in degrees, converted to radians, so swapping
            // start and end gives the same result. Because cylinder is passed by ref, the caller's
            // variable is updated and the return value carries the same results.
            double angle_Rad = Math.Abs(cylinder.CircleAngleEndPos - cylinder.CircleAngleStartPos) * (Math.PI / 180);

            //cord（弦の長さ）計算
            cylinder.Hypot = (float)(2 * cylinder.Radius * Math.Sin(angle_Rad / 2.0));

            //arc（弧の長さ）円周と円弧の長さ
            cylinder.Circum = (float)(angle_Rad * cylinder.Radius);

            //开始角度和结束角度之间的长度
            double height = cylinder.Hypot / 2f;

            // Hypot is the chord 2r sin(θ/2) and Circum the arc length rθ. This square root is the
            // distance from the centre to the chord, and Diameter ends up as the depth of the arc
            // from its chord: r minus that distance up to 180°, r plus it beyond. Example r = 10,
            // 90°: chord 14.142, arc 15.708, distance 7.071, Diameter 2.929; at 270° the chord is
            // the same and Diameter is 17.071.
            cylinder.Diameter = (float)Math.Sqrt(cylinder.Radius * cylinder.Radius - height * height);
            if (Math.Abs(cylinder.CircleAngleEndPos - cylinder.CircleAngleStartPos) > 180)
            {
                cylinder.Diameter += cylinder.Radius;
            }
            else
            {
                cylinder.Diameter = cylinder.Radius - cylinder.Diameter;
            }

            return cylinder;
        }

        public static StructureCone AutoCalculaterStructureCone(ref StructureCone cone)
        {
            // Same construction as the cylinder, on BottomRadius: chord, arc length and depth.
            double angle_Rad = Math.Abs(cone.CircleAngleEndPos - cone.CircleAngleStartPos) * (Math.PI / 180);

            //cord（弦の長さ）計算
            cone.Hypot = (float)(2 * cone.BottomRadius * Math.Sin(angle_Rad / 2.0));

            //arc（弧の長さ）円周と円弧の長さ
            cone.Circum = (float)(angle_Rad * cone.BottomRadius);

            //開始角と終了角の間の垂直軸の長さ
            double height = cone.Hypot / 2;

            // Only BottomRadius and the two angles are read. Example BottomRadius = 5 with a 60°
            // span: chord 5, arc 5.236, centre distance 4.330, Diameter 0.670.
            cone.Diameter = (float)Math.Sqrt(cone.BottomRadius * cone.BottomRadius - height * height);
            if (Math.Abs(cone.CircleAngleEndPos - cone.CircleAngleStartPos) > 180)
            {
                cone.Diameter += cone.BottomRadius;
            }
            else
            {
                cone.Diameter = cone.BottomRadius - cone.Diameter;
            }

            return cone;
        }

        public static string GetNameHV_V(int curNum, int num)
        {
            // Returns curNum modulo num as text, with a remainder of 0 mapped to 1: curNum 5 and
            // num 3 give "2", curNum 6 and num 3 give "1". A num of 0 throws
            // DivideByZeroException.
            int row = curNum % num;
            if (row == 0)
            {
                row = 1;
            }
            return row.ToString();
        }

        public static string GetNameHV_H(int curNum, int num)
        {
            // Same remainder as GetNameHV_V, but a remainder of 0 returns curNum itself: curNum 5
            // and num 3 give "2", curNum 6 and num 3 give "6".
            int rol = curNum % num;
            if (rol == 0)
            {
                rol = curNum;
            }
            return rol.ToString();
        }

        public static bool Is3DObject()
        {
            // 当前选择的设备
            var service = App.GetService<RightFloatingWindowViewModel>();
            var selectedId = string.Empty;
            if (service != null)
            {
                selectedId = service.ShowDeviceId;
                if (!string.IsNullOrEmpty(selectedId))
                {
                    // Looks up the selected id in MasterDataManager.Default and returns that
                    // object's Is3DObject flag; a missing service, an empty selection or an id
                    // with no object all give false.
                    var task = MasterDataManager.Default.GetObject(selectedId);
                    if (task != null)
                    {
                        return task.Is3DObject;
                    }
                }
            }
            return false;
        }

        #endregion

        #region 3D相关
        public static void InvokeMethod(object classObj, string methodName, object[] parameters)
        {
            Type t = classObj.GetType();
            // GetMethod with a name alone finds only public methods and throws
            // AmbiguousMatchException if the name is overloaded. When no method is found the call
            // does nothing, and an exception inside the invoked method comes back wrapped in
            // TargetInvocationException.
            MethodInfo? m = t.GetMethod(methodName);
            m?.Invoke(classObj, parameters);
        }

        public static object GetFieldValueByName(object classObj, string fieldName)
        {
            if (classObj == null)
            {
                throw new ArgumentNullException("classObj");
            }

            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentException("fieldName");
            }

            Type t = classObj.GetType();

            // Only instance members are searched, public or not. A field of that name is read
            // first, and only when no field exists is a property of the same name tried; the
            // property is read only if it also has a setter, so a get-only property ends in the
            // "Field not found." exception.
            FieldInfo? fieldInfo = t.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (fieldInfo == null)
            {
                PropertyInfo? propertyInfo = t.GetProperty(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic); ;
                if (propertyInfo != null && propertyInfo.CanWrite)
                {
                    return propertyInfo.GetValue(classObj);
                }
                else
                {
                    throw new ArgumentException("Field not found.", "fieldName");
                }
            }

            return fieldInfo.GetValue(classObj);
        }

        public static void SetFieldValueByName(object obj, string name, object value)
        {
            Type type = obj.GetType();
            // A field is set first, then a writable property of the same name; a value of the
            // wrong type throws ArgumentException from SetValue, and a null obj fails at GetType.
            FieldInfo? fieldInfo = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (fieldInfo != null)
            {
                fieldInfo.SetValue(obj, value);

                return;
            }

            PropertyInfo? propertyInfo = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (propertyInfo != null && propertyInfo.CanWrite)
            {
                propertyInfo.SetValue(obj, value);

                return;
            }

            throw new ArgumentException("Name does not correspond to a field or property.");
        }

        private static bool IsPathInFolder(string? baseFolder, string path)
        {
            if (string.IsNullOrEmpty(baseFolder))
            {
                return false;
            }
            // Both paths pass through GetFullPath, so .. segments are resolved before comparing:
            // base C:\models with path C:\models\..\x.mtl resolves to C:\x.mtl and is refused. The
            // added trailing separator stops C:\models2\a from matching base C:\models. Case is
            // ignored.
            string basePath = System.IO.Path.GetFullPath(baseFolder);
            if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
            {
                basePath += System.IO.Path.DirectorySeparatorChar;
            }
            string fullPath = System.IO.Path.GetFullPath(path);
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public static string CopyFileToDesc(string baseFilePath, string type, string objectId, int width = 8192, int height = 8192)
        {
            // The destination is SaveFolder\SIM\type\objectId\, built by plain concatenation with
            // backslashes; the model keeps its own file name there, and an existing file of that
            // name is overwritten.
            string server_ProjectpPath = ProjectManager.GetInstance().SaveFolder;
            // 项目下--三维模型资源文件夹--机器设备
            //..\projects\2024-03-18_07-09-20\SIM\Floor\{D57E4BCA-AE47-45E3-8058-BB8BBA7BB07F}
            string desc = server_ProjectpPath + @"\SIM\" + type + @"\" + objectId + @"\";
            FileInfo fInfo = new FileInfo(baseFilePath);

            //DXF设备目标地址
            //..\projects\2024-03-18_07-09-20\SIM\Floor\{D57E4BCA-AE47-45E3-8058-BB8BBA7BB07F}\原始文件名字.dxf
            var target_dxf = desc + fInfo.Name;
            try
            {
                if (!Directory.Exists(desc))
                {
                    Directory.CreateDirectory(desc);
                }
                //复制模型文件
                System.IO.File.Copy(baseFilePath, target_dxf, true);
                // For each of the four accepted extensions the model is read as text lines, and
                // the first line starting with mtllib names the material file. If no such line
                // exists, mtl_filename stays empty, the derived path is the model's own folder
                // rather than a file, and nothing more is copied.
                if (fInfo.Extension.ToLower().Equals(".dxf") || fInfo.Extension.ToLower().Equals(".fbx") || fInfo.Extension.ToLower().Equals(".obj") || fInfo.Extension.ToLower().Equals(".stl"))
                {
                    //复制包含的mtl文件
                    //获取MTL文件名称
                    string mtl_filename = "";
                    string[] lines_t = System.IO.File.ReadAllLines(baseFilePath);
                    for (int i = 0; i < lines_t.Count(); i++)
                    {
                        string text = lines_t[i];
                        if (text.StartsWith("mtllib"))
                        {
                            mtl_filename = text.Replace("mtllib ", "");
                            break;
                        }
                    }
                    //获取MTL文件路径
                    var mtlFilePath = fInfo.DirectoryName + "\\" + mtl_filename;
                    FileInfo mtlInfo = new FileInfo(mtlFilePath);

                    // The material file is copied only if it exists and resolves inside the
                    // model's folder, so a name that climbs out with .. is not followed.
                    if (mtlInfo.Exists && IsPathInFolder(fInfo.DirectoryName, mtlFilePath))
                    {
                        //mtl目标地址
                        target_dxf = desc + mtlInfo.Name;
                        //复制
                        System.IO.File.Copy(mtlFilePath, target_dxf, true);

                        //复制mtl的图片文件
                        //获取图片名称
                        string jpg_filename = "";
                        // Only the first map_Kd line, the diffuse texture, is taken; other texture
                        // maps named in the material file are not copied.
                        string[] lines_mtlpath = System.IO.File.ReadAllLines(mtlFilePath);
                        for (int i = 0; i < lines_mtlpath.Count(); i++)
                        {
                            string text = lines_mtlpath[i];
                            if (text.StartsWith("map_Kd"))
                            {
                                jpg_filename = text.Replace("map_Kd ", "");
                                break;
                            }
                        }
                        var jpgFilePath = fInfo.DirectoryName + "\\" + jpg_filename;
                        FileInfo jpgInfo = new FileInfo(jpgFilePath);

                        if (jpgInfo.Exists && IsPathInFolder(fInfo.DirectoryName, jpgFilePath))
                        {

                            // The texture passes the same size and format checks as OpenImageFile,
                            // but a failure here returns an empty string with no dialog, after the
                            // model and material files have already been copied into the
                            // destination.
                            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(jpgFilePath))
                            {
                                if (bitmap.Width > width || bitmap.Height > height)
                                {
                                    return "";
                                }

                                var extention = jpgInfo.Extension.ToLower();
                                if (extention == ".png" || extention == ".jpeg" || extention == ".bmp" || extention == ".jpg")
                                {
                                    // bmpはDrawing.Imaging.PixelFormat.Format24bppRgbという形式しかサポートしてないため、それ以外の形式にはエラーにする
                                    if (extention == ".bmp" && bitmap.PixelFormat != System.Drawing.Imaging.PixelFormat.Format24bppRgb)
                                    {
                                        return "";
                                    }
                                }
                                else
                                {
                                    return "";
                                }
                            }


                            target_dxf = desc + jpgInfo.Name;
                            //复制
                            System.IO.File.Copy(jpgFilePath, target_dxf, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing source or an unreadable file, gives an empty
                // string; on success the result is the model's file name within the destination
                // folder, not a full path.
                return "";
            }
            return fInfo.Name;
        }
        #endregion
    }
}
