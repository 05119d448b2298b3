/*
 * Converts lengths between millimetres, centimetres, inches, points and WPF device-independent
 * units (DIP) at a fixed 96 per inch, and reads or estimates screen DPI. Every DPI method starts
 * from GetSystemDpiFactor, which needs Application.Current.MainWindow to be shown.
 * GetScreenIndependentScaleFactor combines two steps: it estimates the physical DPI from a
 * diagonal size, then divides it by the system DPI.
 */
using System.Windows;

namespace LorviZa.Controls
{
    public static class DipHelper
    {
        private const double DpiBase = 96;    //基準DPI

        public static double MmToDip(double mm)
        {
            // Goes through centimetres: 25.4 mm becomes 2.54 cm and then 96 DIP.
            return CmToDip(mm / 10);
        }
        public static double CmToDip(double cm)
        {
            // 1 cm gives 96 / 2.54, about 37.8 DIP.
            return (cm * DpiBase) / 2.54;    //1inch=2.54cm
        }
        public static double InchToDip(double inch)
        {
            return inch * DpiBase;
        }
        public static double DipToInch(double dip)
        {
            return dip / DpiBase;
        }
        public static double PtToDip(double pt)
        {
            // 12 pt gives 12 × 96 / 72 = 16 DIP.
            return pt * DpiBase / 72;    //Dipは1/96inch Ptは1/72inch
        }
        public static double DipToCm(double dip)
        {
            return (dip * 2.54) / DpiBase;    //1inch=2.54cm
        }
        public static double DipToMm(double dip)
        {
            return DipToCm(dip) * 10;
        }

        /// <summary>
        /// システムのDPIと生DPIの倍率を取得する
        /// </summary>
        /// <returns></returns>
        private static Point GetSystemDpiFactor()
        {
            // M11 and M22 are the horizontal and vertical DIP-to-pixel scales, for example 1.5 at
            // 150% display scaling; if the main window has no presentation source, FromVisual
            // returns null and this line throws.
            var matrix = PresentationSource.FromVisual(Application.Current.MainWindow).CompositionTarget.TransformToDevice;
            return new Point(matrix.M11, matrix.M22);
        }

        /// <summary>
        /// システムDPIを取得
        /// </summary>
        /// <returns></returns>
        public static Point GetSystemDpi()
        {
            var dst = GetSystemDpiFactor();
            // A factor of 1.5 gives 144 DPI on each axis.
            return new Point(dst.X * DpiBase, dst.Y * DpiBase);
        }

        /// <summary>
        /// 物理DPIを求める
        /// </summary>
        /// <param name="diagonalScreenSize"></param>
        /// <returns></returns>
        public static Point GetPhysicalDpi(double diagonalScreenSize)
        {
            var magnification = GetSystemDpiFactor();

            // プライマリスクリーンの解像度
            double w = SystemParameters.PrimaryScreenWidth * magnification.X;
            // Multiplying by the factor turns DIP screen sizes into device pixels, e.g. 1280 DIP ×
            // 1.5 = 1920 pixels.
            double h = SystemParameters.PrimaryScreenHeight * magnification.Y;

            // プライマリスクリーンのアスペクト比
            var aspectRatio = w / h;

            // アスペクト比と画面の対角線のサイズから、画面のサイズを求める
            // 画面のサイズを x, アスペクト比を rx:ry, 対角線の長さを r とすると、以下の式が成り立つ
            // r^2 = (rx * x)^2 + (ry * x)^2
            // rx, ry, r は既知の値のため、上記式の x を求める
            var pWidth = diagonalScreenSize / System.Math.Sqrt(aspectRatio * aspectRatio + 1);
            // For 1920×1080 pixels and a 24 inch diagonal: aspect 1.778, pWidth = 24 / 2.04 ≈
            // 11.77 and pHeight ≈ 20.92, so pHeight holds the extent that matches w.
            var pHeight = aspectRatio * pWidth;

            // dpi を解像度/画面のサイズ (単位は inch) で求める
            var dpiX = System.Math.Round(w / pHeight);
            // Continuing the example, 1920 / 20.92 and 1080 / 11.77 both round to 92.
            var dpiY = System.Math.Round(h / pWidth);
            return new Point(dpiX, dpiY);
        }

        /// <summary>
        /// DIPに枚DPIをセットして比率を算出する
        /// </summary>
        /// <param name="dpi"></param>
        /// <returns></returns>
        public static Point DpiToScaleFactor(Point dpi)
        {
            var dst = GetSystemDpi();

            // A physical 92 DPI against a system 144 DPI gives about 0.64.
            return new Point(dpi.X / dst.X, dpi.Y / dst.Y);
        }

        /// <summary>
        /// 解像度に依存しないスケールファクタを取得する
        /// </summary>
        /// <returns></returns>
        public static Point GetScreenIndependentScaleFactor(double diagonalScreenSize)
        {
            var dpi = GetPhysicalDpi(diagonalScreenSize);

            return DpiToScaleFactor(dpi);

        }
    }
}
