/*
 * Keeps two 33-by-21 grids of RGB values. It adds hotspot corrections to a work grid, rebalances
 * colour against the grid centre, and renders the grid as a colour map. pcData is the base grid:
 * InitHotspot copies it into a caller's work grid, and CalcHotspot then adds each hotspot's
 * clrDiff with a falloff from its core rectangle to its outer border, capped by the selected
 * hotspot's difference and by 0..1. wkData is what the drawing code reads, and
 * CalcChromaOnlyHotspot rewrites it in place relative to the centre point. CreateUniformityImage
 * fills a quarter-scale pixel rectangle for every cell between adjacent grid points, drawing 1
 * minus the value so that zero shows white.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LorviZa.Utilities
{
    public class UniformityUtility
    {
        /// <summary>
        /// Array bounds for both value grids. szGridCountX and szGridCountY default to fewer points
        /// (31 and 20), so cells that read their neighbour at index + 1 still stay inside.
        /// </summary>
        public const int UNF_COLUMN_MAX = 33;
        public const int UNF_ROW_MAX = 21;
        /// <summary>
        /// Pixel size of one grid cell before the drawing code divides by 4. It must be set before
        /// drawing. Width equal to Height selects the triangular corner blend; otherwise the
        /// bilinear distance-weighting path is used.
        /// </summary>
        public System.Drawing.Size szCellSize = new System.Drawing.Size();

        // ワークの初期化
        public void InitHotspot(UNF_UNFVALUE[,] pWork)
        {
            // Copies the whole 33×21 base grid, not just the szGridCount region, so pWork must be
            // at least that large. Calling this before CalcHotspot discards increments left from
            // an earlier pass, because calcHotspot adds onto whatever pWork holds.
            for (int x = 0; x < UNF_COLUMN_MAX; x++)
            {
                for (int y = 0; y < UNF_ROW_MAX; y++)
                {
                    pWork[x, y] = pcData[x, y];
                }
            }
        }
        public void CalcHotspot(UNF_UNFVALUE[,] pWork, int nXMax, int nYMax)
        {
            // Hotspots are applied in list order, and each adds onto pWork as the previous one
            // left it; the caps in calcHotspot are re-applied after every hotspot.
            foreach (UniformityHotspot it in hotspotManager.list)
            {
                calcHotspot(it, pWork, nXMax, nYMax);
            }
        }
        public void CalcChromaOnlyHotspot()
        {
            // Snapshot of wkData so that every cell is transformed from its original value, even
            // though wkData is overwritten inside the loop below.
            UNF_UNFVALUE[,] p = new UNF_UNFVALUE[UNF_COLUMN_MAX, UNF_ROW_MAX];

            for (int x = 0; x < UNF_COLUMN_MAX; x++)
            {
                for (int y = 0; y < UNF_ROW_MAX; y++)
                {
                    p[x, y] = wkData[x, y];
                }
            }

            // With the default counts of 31 and 20, the reference point is (15, 10).
            int nX = (szGridCountX / 2);
            int nY = (szGridCountY / 2);

            UNF_UNFVALUE centerPoint;
            // Each channel v maps to 1/(1-v) after v is capped at 0.9999. So v=0 gives 1, v=0.5
            // gives 2, and v≥1 gives 10000 instead of a division by zero.
            centerPoint.r = 1f / (1f - ((p[nX, nY].r < 0.9999f) ? p[nX, nY].r : 0.9999f));
            centerPoint.g = 1f / (1f - ((p[nX, nY].g < 0.9999f) ? p[nX, nY].g : 0.9999f));
            centerPoint.b = 1f / (1f - ((p[nX, nY].b < 0.9999f) ? p[nX, nY].b : 0.9999f));
            // Red and blue of the centre measured against its green. A cell whose ratios match the
            // centre's ends up as 0 in every channel.
            float rScale = centerPoint.r / centerPoint.g;
            float bScale = centerPoint.b / centerPoint.g;

            // Only the szGridCount region is rewritten; cells beyond it in wkData keep their
            // untransformed values.
            for (int x = 0; x < szGridCountX; x++)
            {
                for (int y = 0; y < szGridCountY; y++)
                {
                    wkData[x, y].r = 1f / (1f - ((p[x, y].r < 0.9999f) ? p[x, y].r : 0.9999f));
                    wkData[x, y].g = 1f / (1f - ((p[x, y].g < 0.9999f) ? p[x, y].g : 0.9999f));
                    wkData[x, y].b = 1f / (1f - ((p[x, y].b < 0.9999f) ? p[x, y].b : 0.9999f));

                    // 高輝度を白に戻す
                    UNF_UNFVALUE t;
                    // t.r works out to rScale·g/r of the transformed cell, so t is 1 wherever the
                    // cell's ratio matches the centre. Example: a centre of (0.5,0,0) transforms
                    // to (2,1,1) with rScale 2; a cell equal to it gives t=(1,1,1) and a stored
                    // result of (0,0,0).
                    t.r = 1f / ((wkData[x, y].r / wkData[x, y].g) / rScale);
                    t.g = 1f;
                    t.b = 1f / ((wkData[x, y].b / wkData[x, y].g) / bScale);
                    // 極端にmax値が高くならないよう補正
                    if (t.r > t.g && t.r >= t.b)
                    {
                        // Red is strictly above green and at least equal to blue, so dividing
                        // every channel by it makes red 1 and the others at most 1.
                        t.g /= t.r;
                        t.b /= t.r;
                        t.r = 1f;
                    }
                    else if (t.b > t.g)
                    {
                        // Blue exceeds green and red did not win. When neither test holds, green's
                        // 1 is already the largest value and t stays as it is.
                        t.g /= t.b;
                        t.r /= t.b;
                        t.b = 1f;
                    }

                    // Inverting makes the largest t channel exactly 0. Example with centre (0,0,0)
                    // and cell (0.5,0.5,0): transformed (2,2,1), t=(1,1,2), the blue branch gives
                    // t=(0.5,0.5,1), stored as (0.5,0.5,0).
                    wkData[x, y].r = 1f - t.r;
                    wkData[x, y].g = 1f - t.g;
                    wkData[x, y].b = 1f - t.b;
                }
            }
        }

        /// <summary>
        /// Adds one hotspot's clrDiff to pWork across its outer rectangle nL..nR × nT..nB. Strength
        /// is full inside the core rectangle nCL..nCR × nCT..nCB, zero on the outer border, and a
        /// distance-weighted fraction in between. A hotspot whose IsDefaultColor is true adds
        /// nothing. nXMax and nYMax clip both rectangles and must not exceed the array bounds of
        /// pWork and pcData.
        /// </summary>
        private void calcHotspot(UniformityHotspot pInfo, UNF_UNFVALUE[,] pWork, int nXMax, int nYMax)
        {
            if (pInfo.IsDefaultColor()) return;

            for (int y = pInfo.nT; y <= pInfo.nB; y++)
            {
                if ((0 <= y) && (y < nYMax))
                {
                    for (int x = pInfo.nL; x <= pInfo.nR; x++)
                    {
                        if ((0 <= x) && (x < nXMax))
                        {
                            // Skips a cell already equal to pcData plus the selected hotspot's
                            // difference in all three channels, which is the value the cap below
                            // would set. The comparison is exact, so a cell that is only nearly
                            // there is processed again.
                            if ((pWork[x, y].r != pcData[x, y].r + hotspotManager.pSelect.clrDiff.r)
                                || (pWork[x, y].g != pcData[x, y].g + hotspotManager.pSelect.clrDiff.g)
                                || (pWork[x, y].b != pcData[x, y].b + hotspotManager.pSelect.clrDiff.b))
                            {
                                float nRetR, nRetG, nRetB;
                                // nMin becomes the smallest squared distance to any in-range core
                                // cell. It stays -1 when no core cell lies inside the nXMax ×
                                // nYMax bounds.
                                int nMin = -1;

                                for (int yy = pInfo.nCT; yy <= pInfo.nCB; yy++)
                                {
                                    if ((0 <= yy) && (yy < nYMax))
                                    {
                                        for (int xx = pInfo.nCL; xx <= pInfo.nCR; xx++)
                                        {
                                            if ((0 <= xx) && (xx < nXMax))
                                            {
                                                int nL = getDistanceSquare(x, y, xx, yy);

                                                if ((0 > nMin) || (nMin > nL)) nMin = nL;
                                            }
                                        }
                                    }
                                }

                                // Zero means the cell lies in the core itself. The value -1 (no
                                // core cell in range) also lands here, so in that case the whole
                                // outer rectangle gets full strength.
                                if (0 >= nMin)
                                {
                                    nRetR = pInfo.clrDiff.r;
                                    nRetG = pInfo.clrDiff.g;
                                    nRetB = pInfo.clrDiff.b;
                                }
                                else if ((y == pInfo.nT) || (y == pInfo.nB) || (x == pInfo.nL) || (x == pInfo.nR))
                                {
                                    // Reached only after the core test, so a core that touches the
                                    // outer border keeps full strength there, while other border
                                    // cells get no increment.
                                    nRetR = 0.0f;
                                    nRetG = 0.0f;
                                    nRetB = 0.0f;
                                }
                                else
                                {
                                    // n5 and n6 are the squared distances to the nearer horizontal
                                    // edge and the nearer vertical edge of the outer rectangle.
                                    // Both are positive here, because border cells took the branch
                                    // above.
                                    System.Drawing.Point p1 = new System.Drawing.Point(x, pInfo.nT);
                                    int n1 = getDistanceSquare(x, y, p1.X, p1.Y);

                                    System.Drawing.Point p2 = new System.Drawing.Point(x, pInfo.nB);
                                    int n2 = getDistanceSquare(x, y, p2.X, p2.Y);

                                    System.Drawing.Point p3 = new System.Drawing.Point(pInfo.nL, y);
                                    int n3 = getDistanceSquare(x, y, p3.X, p3.Y);

                                    System.Drawing.Point p4 = new System.Drawing.Point(pInfo.nR, y);
                                    int n4 = getDistanceSquare(x, y, p4.X, p4.Y);

                                    int n5 = n1 <= n2 ? n1 : n2;
                                    int n6 = n3 <= n4 ? n3 : n4;

                                    if (0 == nMin && 0 == n5 && 0 == n6) return;
                                    UNF_UNFVALUE clrD = pInfo.clrDiff;
                                    // The weight 2/nMin divided by (2/nMin + 1/n5 + 1/n6) rises
                                    // toward 1 near the core and falls toward 0 near the border.
                                    // Example: nMin=1, n5=4, n6=4 gives 2/(2+0.25+0.25) = 0.8 of
                                    // clrDiff.
                                    nRetR = (float)(clrD.r * 2.0 / nMin / (2.0 / nMin + 1.0 / n5 + 1.0 / n6));
                                    nRetG = (float)(clrD.g * 2.0 / nMin / (2.0 / nMin + 1.0 / n5 + 1.0 / n6));
                                    nRetB = (float)(clrD.b * 2.0 / nMin / (2.0 / nMin + 1.0 / n5 + 1.0 / n6));
                                }

                                // Increments accumulate on whatever pWork already held, including
                                // contributions from earlier hotspots in the same CalcHotspot
                                // pass.
                                pWork[x, y].r += nRetR;
                                pWork[x, y].g += nRetG;
                                pWork[x, y].b += nRetB;

                                // ホットスポット補正量の絶対値が選択中の補正量以下になるようにクリッピング
                                if (Math.Abs(pWork[x, y].r - pcData[x, y].r) > Math.Abs(hotspotManager.pSelect.clrDiff.r))
                                {
                                    // When the total change from pcData exceeds the magnitude of
                                    // the selected hotspot's difference, the channel is set to
                                    // pcData plus that selected difference, sign included.
                                    pWork[x, y].r = pcData[x, y].r + hotspotManager.pSelect.clrDiff.r;
                                }

                                if (Math.Abs(pWork[x, y].g - pcData[x, y].g) > Math.Abs(hotspotManager.pSelect.clrDiff.g))
                                {
                                    pWork[x, y].g = pcData[x, y].g + hotspotManager.pSelect.clrDiff.g;
                                }

                                if (Math.Abs(pWork[x, y].b - pcData[x, y].b) > Math.Abs(hotspotManager.pSelect.clrDiff.b))
                                {
                                    pWork[x, y].b = pcData[x, y].b + hotspotManager.pSelect.clrDiff.b;
                                }

                                // 低輝度はマイナスにならないようクリッピング
                                if (0.0f > pWork[x, y].r) { pWork[x, y].r = 0.0f; }
                                if (0.0f > pWork[x, y].g) { pWork[x, y].g = 0.0f; }
                                if (0.0f > pWork[x, y].b) { pWork[x, y].b = 0.0f; }

                                // 高輝度はmax以上にならないようクリッピング
                                if (1.0 < pWork[x, y].r) { pWork[x, y].r = 1.0f; }
                                if (1.0 < pWork[x, y].g) { pWork[x, y].g = 1.0f; }
                                if (1.0 < pWork[x, y].b) { pWork[x, y].b = 1.0f; }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Integer squared Euclidean distance, kept squared so comparisons need no square root;
        /// (0,0) to (3,4) gives 25.
        /// </summary>
        private int getDistanceSquare(int x1, int y1, int x2, int y2)
        {
            return ((x1 - x2) * (x1 - x2)) + ((y1 - y2) * (y1 - y2));
        }

        /// <summary>
        /// 目視補正可視化画像を作成
        /// </summary>
        /// <param name="bitmap">成果物</param>
        public void CreateUniformityImage(WriteableBitmap bitmap)
        {
            // szCellSizeはWとHでサイズが異なる可能性がある。
            int w = (szGridCountX - 1) * szCellSize.Width / 4;
            // The image is a quarter of the full cell span. Example: 31 and 20 grid points with
            // 64-pixel cells give (31-1)·64/4 = 480 by (20-1)·64/4 = 304 pixels.
            int h = (szGridCountY - 1) * szCellSize.Height / 4;

            // 注意）指定されたBitmapのサイズが足りていない可能性有り
            if (bitmap == null || bitmap.PixelWidth < w || bitmap.PixelHeight < h) { return; }

            int xLen = szGridCountX;
            int yLen = szGridCountY;

            // The loops stop one short of each count because each cell also reads its right and
            // lower neighbours. Cells skipped by DrawUniformity leave the caller's existing pixels
            // untouched.
            for (int y = 0; y < yLen - 1; y++)
            {
                for (int x = 0; x < xLen - 1; x++)
                {
                    DrawUniformity(x, y, bitmap);
                }
            }
        }

        /// <summary>
        /// 目視補正可視化画像を作成
        /// </summary>
        /// <param name="filePath">保存先ファイル</param>
        public void CreateUniformityImage(string filePath)
        {
            // There is no size check here. A zero szCellSize gives a zero width or height, which
            // the System.Drawing Bitmap constructor rejects with an exception.
            int w = (szGridCountX - 1) * szCellSize.Width / 4;
            int h = (szGridCountY - 1) * szCellSize.Height / 4;
            Bitmap bitmap = new System.Drawing.Bitmap(w, h);

            int xLen = szGridCountX;
            int yLen = szGridCountY;

            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // Filling white first makes skipped all-zero cells appear white, the same colour a
                // zero value would be drawn in.
                g.Clear(Color.White);
            }

            for (int y = 0; y < yLen - 1; y++)
            {
                for (int x = 0; x < xLen - 1; x++)
                {
                    DrawUniformity(x, y, bitmap);
                }
            }
            // Saved as PNG whatever extension filePath carries.
            bitmap.Save(filePath, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Bayerデータを座標のグリッド単位で作画
        /// </summary>
        /// <param name="nX">Bitmapで作画する座標X</param>
        /// <param name="nY">Bitmapで作画する座標Y</param>
        /// <param name="bitmap">成果物</param>
        private void DrawUniformity(int nX, int nY, WriteableBitmap bitmap)
        {
            // ホワイト時はBayerデータがすべて0なのでスキップ
            if (isWhiteCell(nX, nY))
            {
                return;
            }

            // 縦と横が違うサイズの場合は、別アルゴリズム分岐
            if (szCellSize.Width != szCellSize.Height)
            {
                DrawUniformityDistanceWeighting(bitmap, nX, nY);
                return;
            }

            // Cell bounds at quarter scale; example: 16-pixel cells with nX=2 give x1=8 and x2=12.
            int x1 = (szCellSize.Width * nX) / 4;
            int x2 = (szCellSize.Width * (nX + 1)) / 4;
            int y1 = (szCellSize.Height * nY) / 4;
            int y2 = (szCellSize.Height * (nY + 1)) / 4;

            // sz counts grid points including both edges, 5 in that example. Only the first sz-1
            // rows and columns are written; the last row and column belong to the neighbouring
            // cell.
            int sz = Math.Min(x2 - x1 + 1, y2 - y1 + 1);
            UNF_UNFVALUE[] data = new UNF_UNFVALUE[sz * sz];

            // Filled with 1 because each sweep below multiplies into data.
            for (int t = 0; t < sz * sz; t++)
            {
                data[t].r = 1;
                data[t].g = 1;
                data[t].b = 1;
            }

            // Top-left sweep along anti-diagonals n. clr1 is the value n points down the left edge
            // and clr2 the value n points along the top edge, both interpolated from the corner
            // values and capped at 1.
            for (int n = 0; n < sz; n++)
            {
                UNF_UNFVALUE clr1, clr2;

                clr1.r = wkData[nX, nY].r + (wkData[nX, nY + 1].r - wkData[nX, nY].r) * n / (y2 - y1);
                clr1.g = wkData[nX, nY].g + (wkData[nX, nY + 1].g - wkData[nX, nY].g) * n / (y2 - y1);
                clr1.b = wkData[nX, nY].b + (wkData[nX, nY + 1].b - wkData[nX, nY].b) * n / (y2 - y1);
                clr2.r = wkData[nX, nY].r + (wkData[nX + 1, nY].r - wkData[nX, nY].r) * n / (x2 - x1);
                clr2.g = wkData[nX, nY].g + (wkData[nX + 1, nY].g - wkData[nX, nY].g) * n / (x2 - x1);
                clr2.b = wkData[nX, nY].b + (wkData[nX + 1, nY].b - wkData[nX, nY].b) * n / (x2 - x1);

                if (1.0 < clr1.r) clr1.r = 1.0f;
                if (1.0 < clr1.g) clr1.g = 1.0f;
                if (1.0 < clr1.b) clr1.b = 1.0f;
                if (1.0 < clr2.r) clr2.r = 1.0f;
                if (1.0 < clr2.g) clr2.g = 1.0f;
                if (1.0 < clr2.b) clr2.b = 1.0f;

                // Point (n-m, m) on diagonal n gets clr1 blended toward clr2 by (n-m)/(n+1). This
                // sweep covers every point with x + y ≤ sz-1.
                for (int m = n; m >= 0; m--)
                {
                    int nnX = n - m;
                    int nnY = m;
                    data[nnY * sz + nnX].r *= clr1.r + ((clr2.r - clr1.r) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].g *= clr1.g + ((clr2.g - clr1.g) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].b *= clr1.b + ((clr2.b - clr1.b) * (n - m) / (n + 1));
                }
            }
            // Same sweep from the bottom-left corner, this time covering every point with x ≤ y.
            for (int n = 0; n < sz; n++)
            {
                UNF_UNFVALUE clr1, clr2;

                clr1.r = wkData[nX, nY + 1].r + (wkData[nX, nY].r - wkData[nX, nY + 1].r) * n / (y2 - y1);
                clr1.g = wkData[nX, nY + 1].g + (wkData[nX, nY].g - wkData[nX, nY + 1].g) * n / (y2 - y1);
                clr1.b = wkData[nX, nY + 1].b + (wkData[nX, nY].b - wkData[nX, nY + 1].b) * n / (y2 - y1);
                clr2.r = wkData[nX, nY + 1].r + (wkData[nX + 1, nY + 1].r - wkData[nX, nY + 1].r) * n / (x2 - x1);
                clr2.g = wkData[nX, nY + 1].g + (wkData[nX + 1, nY + 1].g - wkData[nX, nY + 1].g) * n / (x2 - x1);
                clr2.b = wkData[nX, nY + 1].b + (wkData[nX + 1, nY + 1].b - wkData[nX, nY + 1].b) * n / (x2 - x1);

                if (1.0 < clr1.r) clr1.r = 1.0f;
                if (1.0 < clr1.g) clr1.g = 1.0f;
                if (1.0 < clr1.b) clr1.b = 1.0f;
                if (1.0 < clr2.r) clr2.r = 1.0f;
                if (1.0 < clr2.g) clr2.g = 1.0f;
                if (1.0 < clr2.b) clr2.b = 1.0f;

                for (int m = n; m >= 0; m--)
                {
                    int nnX = n - m;
                    int nnY = sz - 1 - m;
                    data[nnY * sz + nnX].r *= clr1.r + ((clr2.r - clr1.r) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].g *= clr1.g + ((clr2.g - clr1.g) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].b *= clr1.b + ((clr2.b - clr1.b) * (n - m) / (n + 1));
                }
            }
            // The top-right sweep stops at sz-2 and so covers exactly the points with x > y;
            // together with the bottom-left sweep, each point gets one of the two.
            for (int n = 0; n < sz - 1; n++)
            {
                UNF_UNFVALUE clr1, clr2;

                clr1.r = wkData[nX + 1, nY].r + (wkData[nX + 1, nY + 1].r - wkData[nX + 1, nY].r) * n / (y2 - y1);
                clr1.g = wkData[nX + 1, nY].g + (wkData[nX + 1, nY + 1].g - wkData[nX + 1, nY].g) * n / (y2 - y1);
                clr1.b = wkData[nX + 1, nY].b + (wkData[nX + 1, nY + 1].b - wkData[nX + 1, nY].b) * n / (y2 - y1);
                clr2.r = wkData[nX + 1, nY].r + (wkData[nX, nY].r - wkData[nX + 1, nY].r) * n / (x2 - x1);
                clr2.g = wkData[nX + 1, nY].g + (wkData[nX, nY].g - wkData[nX + 1, nY].g) * n / (x2 - x1);
                clr2.b = wkData[nX + 1, nY].b + (wkData[nX, nY].b - wkData[nX + 1, nY].b) * n / (x2 - x1);

                if (1.0 < clr1.r) clr1.r = 1.0f;
                if (1.0 < clr1.g) clr1.g = 1.0f;
                if (1.0 < clr1.b) clr1.b = 1.0f;
                if (1.0 < clr2.r) clr2.r = 1.0f;
                if (1.0 < clr2.g) clr2.g = 1.0f;
                if (1.0 < clr2.b) clr2.b = 1.0f;

                for (int m = n; m >= 0; m--)
                {
                    int nnX = sz - 1 - (n - m);
                    int nnY = m;
                    data[nnY * sz + nnX].r *= clr1.r + ((clr2.r - clr1.r) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].g *= clr1.g + ((clr2.g - clr1.g) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].b *= clr1.b + ((clr2.b - clr1.b) * (n - m) / (n + 1));
                }
            }
            // The bottom-right sweep, also stopping at sz-2, covers x + y ≥ sz, the complement of
            // the top-left sweep. Each point therefore ends as the product of exactly two corner
            // blends.
            for (int n = 0; n < sz - 1; n++)
            {
                UNF_UNFVALUE clr1, clr2;

                clr1.r = wkData[nX + 1, nY + 1].r + (wkData[nX + 1, nY].r - wkData[nX + 1, nY + 1].r) * n / (y2 - y1);
                clr1.g = wkData[nX + 1, nY + 1].g + (wkData[nX + 1, nY].g - wkData[nX + 1, nY + 1].g) * n / (y2 - y1);
                clr1.b = wkData[nX + 1, nY + 1].b + (wkData[nX + 1, nY].b - wkData[nX + 1, nY + 1].b) * n / (y2 - y1);
                clr2.r = wkData[nX + 1, nY + 1].r + (wkData[nX, nY + 1].r - wkData[nX + 1, nY + 1].r) * n / (x2 - x1);
                clr2.g = wkData[nX + 1, nY + 1].g + (wkData[nX, nY + 1].g - wkData[nX + 1, nY + 1].g) * n / (x2 - x1);
                clr2.b = wkData[nX + 1, nY + 1].b + (wkData[nX, nY + 1].b - wkData[nX + 1, nY + 1].b) * n / (x2 - x1);

                if (1.0 < clr1.r) clr1.r = 1.0f;
                if (1.0 < clr1.g) clr1.g = 1.0f;
                if (1.0 < clr1.b) clr1.b = 1.0f;
                if (1.0 < clr2.r) clr2.r = 1.0f;
                if (1.0 < clr2.g) clr2.g = 1.0f;
                if (1.0 < clr2.b) clr2.b = 1.0f;

                for (int m = n; m >= 0; m--)
                {
                    int nnX = sz - 1 - (n - m);
                    int nnY = sz - 1 - m;
                    data[nnY * sz + nnX].r *= clr1.r + ((clr2.r - clr1.r) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].g *= clr1.g + ((clr2.g - clr1.g) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].b *= clr1.b + ((clr2.b - clr1.b) * (n - m) / (n + 1));
                }
            }

            // Lock gives direct access to the back buffer; the finally block makes Unlock run even
            // if a write throws.
            bitmap.Lock();
            try
            {
                IntPtr pBackBuffer = bitmap.BackBuffer;
                int nBackBufferStride = bitmap.BackBufferStride;

                for (int s = 0; s < sz - 1; s++)
                {
                    for (int t = 0; t < sz - 1; t++)
                    {
                        int nPosY = y1 + s;
                        int nPosX = x1 + t;

                        // The byte offset uses the bitmap's own bits per pixel. Blue, green and
                        // red then go to the first three bytes, the order of the BGR pixel
                        // formats, so the format needs at least three bytes per pixel.
                        int nPos = nPosY * nBackBufferStride + nPosX * bitmap.Format.BitsPerPixel / 8;
                        // Drawn as 1 minus the value, so 0 becomes 255 (white) and 1 becomes 0.
                        byte r = (byte)((1.0 - data[s * sz + t].r) * 255);
                        byte g = (byte)((1.0 - data[s * sz + t].g) * 255);
                        byte b = (byte)((1.0 - data[s * sz + t].b) * 255);

                        System.Runtime.InteropServices.Marshal.WriteByte(pBackBuffer, nPos, b);
                        System.Runtime.InteropServices.Marshal.WriteByte(pBackBuffer, nPos + 1, g);
                        System.Runtime.InteropServices.Marshal.WriteByte(pBackBuffer, nPos + 2, r);
                    }
                }

                // Only the written (sz-1)×(sz-1) area is marked for redraw.
                System.Windows.Int32Rect dirtyRect = new Int32Rect(x1, y1, sz - 1, sz - 1);
                bitmap.AddDirtyRect(dirtyRect);
            }
            finally
            {
                bitmap.Unlock();
            }
        }

        /// <summary>
        /// Bayerデータを座標のグリッド単位で作画
        /// </summary>
        /// <param name="nX">Bitmapで作画する座標X</param>
        /// <param name="nY">Bitmapで作画する座標Y</param>
        /// <param name="bitmap">成果物</param>
        private void DrawUniformity(int nX, int nY, Bitmap bitmap)
        {
            // ホワイト時はBayerデータがすべて0なのでスキップ
            if (isWhiteCell(nX, nY))
            {
                return;
            }

            // 縦と横が違うサイズの場合は、別アルゴリズム分岐
            if (szCellSize.Width != szCellSize.Height)
            {
                DrawUniformityDistanceWeighting(bitmap, nX, nY);
                return;
            }

            // Same geometry and the same four corner sweeps as the WriteableBitmap overload; only
            // the final output step differs.
            int x1 = (szCellSize.Width * nX) / 4;
            int x2 = (szCellSize.Width * (nX + 1)) / 4;
            int y1 = (szCellSize.Height * nY) / 4;
            int y2 = (szCellSize.Height * (nY + 1)) / 4;

            int sz = Math.Min(x2 - x1 + 1, y2 - y1 + 1);
            UNF_UNFVALUE[] data = new UNF_UNFVALUE[sz * sz];

            for (int t = 0; t < sz * sz; t++)
            {
                data[t].r = 1;
                data[t].g = 1;
                data[t].b = 1;
            }

            for (int n = 0; n < sz; n++)
            {
                UNF_UNFVALUE clr1, clr2;

                clr1.r = wkData[nX, nY].r + (wkData[nX, nY + 1].r - wkData[nX, nY].r) * n / (y2 - y1);
                clr1.g = wkData[nX, nY].g + (wkData[nX, nY + 1].g - wkData[nX, nY].g) * n / (y2 - y1);
                clr1.b = wkData[nX, nY].b + (wkData[nX, nY + 1].b - wkData[nX, nY].b) * n / (y2 - y1);
                clr2.r = wkData[nX, nY].r + (wkData[nX + 1, nY].r - wkData[nX, nY].r) * n / (x2 - x1);
                clr2.g = wkData[nX, nY].g + (wkData[nX + 1, nY].g - wkData[nX, nY].g) * n / (x2 - x1);
                clr2.b = wkData[nX, nY].b + (wkData[nX + 1, nY].b - wkData[nX, nY].b) * n / (x2 - x1);

                if (1.0 < clr1.r) clr1.r = 1.0f;
                if (1.0 < clr1.g) clr1.g = 1.0f;
                if (1.0 < clr1.b) clr1.b = 1.0f;
                if (1.0 < clr2.r) clr2.r = 1.0f;
                if (1.0 < clr2.g) clr2.g = 1.0f;
                if (1.0 < clr2.b) clr2.b = 1.0f;

                for (int m = n; m >= 0; m--)
                {
                    int nnX = n - m;
                    int nnY = m;
                    data[nnY * sz + nnX].r *= clr1.r + ((clr2.r - clr1.r) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].g *= clr1.g + ((clr2.g - clr1.g) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].b *= clr1.b + ((clr2.b - clr1.b) * (n - m) / (n + 1));
                }
            }
            for (int n = 0; n < sz; n++)
            {
                UNF_UNFVALUE clr1, clr2;

                clr1.r = wkData[nX, nY + 1].r + (wkData[nX, nY].r - wkData[nX, nY + 1].r) * n / (y2 - y1);
                clr1.g = wkData[nX, nY + 1].g + (wkData[nX, nY].g - wkData[nX, nY + 1].g) * n / (y2 - y1);
                clr1.b = wkData[nX, nY + 1].b + (wkData[nX, nY].b - wkData[nX, nY + 1].b) * n / (y2 - y1);
                clr2.r = wkData[nX, nY + 1].r + (wkData[nX + 1, nY + 1].r - wkData[nX, nY + 1].r) * n / (x2 - x1);
                clr2.g = wkData[nX, nY + 1].g + (wkData[nX + 1, nY + 1].g - wkData[nX, nY + 1].g) * n / (x2 - x1);
                clr2.b = wkData[nX, nY + 1].b + (wkData[nX + 1, nY + 1].b - wkData[nX, nY + 1].b) * n / (x2 - x1);

                if (1.0 < clr1.r) clr1.r = 1.0f;
                if (1.0 < clr1.g) clr1.g = 1.0f;
                if (1.0 < clr1.b) clr1.b = 1.0f;
                if (1.0 < clr2.r) clr2.r = 1.0f;
                if (1.0 < clr2.g) clr2.g = 1.0f;
                if (1.0 < clr2.b) clr2.b = 1.0f;

                for (int m = n; m >= 0; m--)
                {
                    int nnX = n - m;
                    int nnY = sz - 1 - m;
                    data[nnY * sz + nnX].r *= clr1.r + ((clr2.r - clr1.r) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].g *= clr1.g + ((clr2.g - clr1.g) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].b *= clr1.b + ((clr2.b - clr1.b) * (n - m) / (n + 1));
                }
            }
            for (int n = 0; n < sz - 1; n++)
            {
                UNF_UNFVALUE clr1, clr2;

                clr1.r = wkData[nX + 1, nY].r + (wkData[nX + 1, nY + 1].r - wkData[nX + 1, nY].r) * n / (y2 - y1);
                clr1.g = wkData[nX + 1, nY].g + (wkData[nX + 1, nY + 1].g - wkData[nX + 1, nY].g) * n / (y2 - y1);
                clr1.b = wkData[nX + 1, nY].b + (wkData[nX + 1, nY + 1].b - wkData[nX + 1, nY].b) * n / (y2 - y1);
                clr2.r = wkData[nX + 1, nY].r + (wkData[nX, nY].r - wkData[nX + 1, nY].r) * n / (x2 - x1);
                clr2.g = wkData[nX + 1, nY].g + (wkData[nX, nY].g - wkData[nX + 1, nY].g) * n / (x2 - x1);
                clr2.b = wkData[nX + 1, nY].b + (wkData[nX, nY].b - wkData[nX + 1, nY].b) * n / (x2 - x1);

                if (1.0 < clr1.r) clr1.r = 1.0f;
                if (1.0 < clr1.g) clr1.g = 1.0f;
                if (1.0 < clr1.b) clr1.b = 1.0f;
                if (1.0 < clr2.r) clr2.r = 1.0f;
                if (1.0 < clr2.g) clr2.g = 1.0f;
                if (1.0 < clr2.b) clr2.b = 1.0f;

                for (int m = n; m >= 0; m--)
                {
                    int nnX = sz - 1 - (n - m);
                    int nnY = m;
                    data[nnY * sz + nnX].r *= clr1.r + ((clr2.r - clr1.r) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].g *= clr1.g + ((clr2.g - clr1.g) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].b *= clr1.b + ((clr2.b - clr1.b) * (n - m) / (n + 1));
                }
            }
            for (int n = 0; n < sz - 1; n++)
            {
                UNF_UNFVALUE clr1, clr2;

                clr1.r = wkData[nX + 1, nY + 1].r + (wkData[nX + 1, nY].r - wkData[nX + 1, nY + 1].r) * n / (y2 - y1);
                clr1.g = wkData[nX + 1, nY + 1].g + (wkData[nX + 1, nY].g - wkData[nX + 1, nY + 1].g) * n / (y2 - y1);
                clr1.b = wkData[nX + 1, nY + 1].b + (wkData[nX + 1, nY].b - wkData[nX + 1, nY + 1].b) * n / (y2 - y1);
                clr2.r = wkData[nX + 1, nY + 1].r + (wkData[nX, nY + 1].r - wkData[nX + 1, nY + 1].r) * n / (x2 - x1);
                clr2.g = wkData[nX + 1, nY + 1].g + (wkData[nX, nY + 1].g - wkData[nX + 1, nY + 1].g) * n / (x2 - x1);
                clr2.b = wkData[nX + 1, nY + 1].b + (wkData[nX, nY + 1].b - wkData[nX + 1, nY + 1].b) * n / (x2 - x1);

                if (1.0 < clr1.r) clr1.r = 1.0f;
                if (1.0 < clr1.g) clr1.g = 1.0f;
                if (1.0 < clr1.b) clr1.b = 1.0f;
                if (1.0 < clr2.r) clr2.r = 1.0f;
                if (1.0 < clr2.g) clr2.g = 1.0f;
                if (1.0 < clr2.b) clr2.b = 1.0f;

                for (int m = n; m >= 0; m--)
                {
                    int nnX = sz - 1 - (n - m);
                    int nnY = sz - 1 - m;
                    data[nnY * sz + nnX].r *= clr1.r + ((clr2.r - clr1.r) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].g *= clr1.g + ((clr2.g - clr1.g) * (n - m) / (n + 1));
                    data[nnY * sz + nnX].b *= clr1.b + ((clr2.b - clr1.b) * (n - m) / (n + 1));
                }
            }

            for (int s = 0; s < sz - 1; s++)
            {
                for (int t = 0; t < sz - 1; t++)
                {
                    int r = (int)((1.0 - data[s * sz + t].r) * 255);
                    int g = (int)((1.0 - data[s * sz + t].g) * 255);
                    int b = (int)((1.0 - data[s * sz + t].b) * 255);

                    // Color.FromArgb throws when a channel falls outside 0..255, so data must stay
                    // within 0..1 at this point.
                    Color color = Color.FromArgb(r, g, b);
                    bitmap.SetPixel(t + x1, s + y1, color);
                }
            }
        }

        // パラメータ計算
        private UNF_UNFVALUE CalcGain(UNF_UNFVALUE gainSrc, UNF_UNFVALUE gainDst, float length, float diff)
        {
            // Linear interpolation with ratio diff/length; length 8 and diff 2 give 0.75·src +
            // 0.25·dst. A zero length returns gainSrc instead of dividing by zero.
            if (length == 0) return gainSrc;

            float ratio = diff / length;
            return new UNF_UNFVALUE
            {
                r = (1f - ratio) * gainSrc.r + ratio * gainDst.r,
                g = (1f - ratio) * gainSrc.g + ratio * gainDst.g,
                b = (1f - ratio) * gainSrc.b + ratio * gainDst.b,
            };
        }

        /// <summary>
        /// Bayerデータを座標のグリッド単位で作画
        /// </summary>
        /// <param name="bitmap">成果物</param>
        /// <param name="gridX">Bitmapで作画する座標X</param>
        /// <param name="gridY">Bitmapで作画する座標Y</param>
        public void DrawUniformityDistanceWeighting(WriteableBitmap bitmap, int gridX, int gridY)
        {
            // 分母を細かくする為、ピクセル使う4で割るため。
            int sx = ((szCellSize.Width * gridX) / 4);
            // The width is the difference of two rounded ends, so neighbouring cells tile with no
            // gap or overlap. Example: 30-pixel cells and gridX=1 give sx=7 and w=15-7=8.
            int w = ((szCellSize.Width * (gridX + 1)) / 4) - sx;
            int sy = ((szCellSize.Height * gridY) / 4);
            int h = ((szCellSize.Height * (gridY + 1)) / 4) - sy;

            // Each row is padded up to a multiple of 4 bytes at 3 bytes per pixel; for example,
            // w=5 needs 15 bytes and gets 16.
            int stride = (w * 3 + 3) & ~3;
            byte[] pixels = new byte[stride * h];

            // Rows run in parallel. Each dy writes only its own row of pixels and only reads
            // wkData, so the iterations share no written state.
            System.Threading.Tasks.Parallel.For(0, h, dy =>
            {

                for (int dx = 0; dx < w; dx++)
                {
                    // X方向距離ウェイトで水平方向のウェイトを算出
                    UNF_UNFVALUE gainX1 = CalcGain(wkData[gridX, gridY], wkData[(gridX + 1), gridY], w, dx);
                    // dx runs from 0 to w-1, so the blend never reaches the right-hand corner
                    // values; that column is the first column of the next cell.
                    UNF_UNFVALUE gainX2 = CalcGain(wkData[gridX, (gridY + 1)], wkData[(gridX + 1), (gridY + 1)], w, dx);

                    // Y方向距離ウェイトで垂直方向のウェイトを算出
                    UNF_UNFVALUE gain = CalcGain(gainX1, gainX2, h, dy);

                    // Gains above 1 clamp to black, and a gain of 0 draws white.
                    int nR = (int)((1f - Math.Min(gain.r, 1f)) * 255);
                    int nG = (int)((1f - Math.Min(gain.g, 1f)) * 255);
                    int nB = (int)((1f - Math.Min(gain.b, 1f)) * 255);

                    int idx = (dy * stride) + (dx * 3);
                    pixels[idx + 0] = (byte)nB;
                    pixels[idx + 1] = (byte)nG;
                    pixels[idx + 2] = (byte)nR;
                };
            });

            System.Windows.Int32Rect dirtyRect = new Int32Rect(sx, sy, w, h);
            // WritePixels reads the buffer in the bitmap's own pixel format, so this 3-byte B,G,R
            // layout matches a 24-bit BGR bitmap.
            bitmap.WritePixels(dirtyRect, pixels, stride, 0);
        }

        /// <summary>
        /// Bayerデータを座標のグリッド単位で作画
        /// </summary>
        /// <param name="bitmap">成果物</param>
        /// <param name="gridX">Bitmapで作画する座標X</param>
        /// <param name="gridY">Bitmapで作画する座標Y</param>
        public void DrawUniformityDistanceWeighting(Bitmap bitmap, int gridX, int gridY)
        {
            int sx = ((szCellSize.Width * gridX) / 4);
            // Same bounds and bilinear blend as the WriteableBitmap overload, but drawn pixel by
            // pixel with SetPixel rather than through a row buffer.
            int w = ((szCellSize.Width * (gridX + 1)) / 4) - sx;
            int sy = ((szCellSize.Height * gridY) / 4);
            int h = ((szCellSize.Height * (gridY + 1)) / 4) - sy;

            // Columns form the outer loop because the top-edge and bottom-edge gains depend only
            // on x, so they are computed once per column.
            for (int x = 0; x < w; x++)
            {
                // X方向距離ウェイトで水平方向のウェイトを算出
                UNF_UNFVALUE gainX1 = CalcGain(wkData[gridX, gridY], wkData[(gridX + 1), gridY], w, x);
                UNF_UNFVALUE gainX2 = CalcGain(wkData[gridX, (gridY + 1)], wkData[(gridX + 1), (gridY + 1)], w, x);

                for (int y = 0; y < h; y++)
                {
                    // Y方向距離ウェイトで垂直方向のウェイトを算出
                    UNF_UNFVALUE gain = CalcGain(gainX1, gainX2, h, y);

                    int nR = (int)((1f - Math.Min(gain.r, 1f)) * 255);
                    int nG = (int)((1f - Math.Min(gain.g, 1f)) * 255);
                    int nB = (int)((1f - Math.Min(gain.b, 1f)) * 255);

                    Color color = Color.FromArgb(nR, nG, nB);
                    bitmap.SetPixel(x + sx, y + sy, color);
                };
            }
        }

        /// <summary>
        /// True only when all four corners are exactly 0 in every channel; any nonzero channel at
        /// any corner causes the cell to be drawn.
        /// </summary>
        private bool isWhiteCell(int nX, int nY)
        {
            // 目視補正マップとして出力するのはグリッドの四隅の色差。
            if (0 != wkData[nX, nY].r || 0 != wkData[nX, nY].g || 0 != wkData[nX, nY].b)
            {
                return false;
            }

            if (0 != wkData[(nX + 1), nY].r || 0 != wkData[(nX + 1), nY].g || 0 != wkData[(nX + 1), nY].b)
            {
                return false;
            }

            if (0 != wkData[nX, (nY + 1)].r || 0 != wkData[nX, (nY + 1)].g || 0 != wkData[nX, (nY + 1)].b)
            {
                return false;
            }

            if (0 != wkData[(nX + 1), (nY + 1)].r || 0 != wkData[(nX + 1), (nY + 1)].g || 0 != wkData[(nX + 1), (nY + 1)].b)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Values the drawing code reads and CalcChromaOnlyHotspot rewrites in place, indexed [x,
        /// y].
        /// </summary>
        public UNF_UNFVALUE[,] wkData = new UNF_UNFVALUE[UNF_COLUMN_MAX, UNF_ROW_MAX];
        /// <summary>
        /// Base values: InitHotspot copies them into the work grid, and calcHotspot measures both
        /// its skip test and its caps against them.
        /// </summary>
        public UNF_UNFVALUE[,] pcData = new UNF_UNFVALUE[UNF_COLUMN_MAX, UNF_ROW_MAX];
        public UniformityHotspotManager hotspotManager = new UniformityHotspotManager();
        /// <summary>
        /// Grid points in use, 31 and 20 by default. Drawing reaches index count-1 through the +1
        /// neighbour reads, which stays inside the 33×21 arrays.
        /// </summary>
        public int szGridCountX = (UNF_COLUMN_MAX - 2);
        public int szGridCountY = (UNF_ROW_MAX - 1);
    }
}
