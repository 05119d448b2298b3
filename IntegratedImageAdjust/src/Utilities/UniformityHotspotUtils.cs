/*
 * Models hotspot rectangles for uniformity adjustment and a manager that keeps a list of them plus
 * one selected hotspot. Each UniformityHotspot stores an outer rectangle nL..nB, an inner one
 * nCL..nCB and a color difference. Reset rebuilds the outer rectangle from the inner one plus a
 * fixed margin and clears the color difference.
 */
using LorviZa.Models;
using System.Collections.Generic;

namespace LorviZa.Utilities
{
    public class UniformityHotspot
    {

        /// <summary>
        /// Margin added on each side when Reset derives nL..nB from nCL..nCB.
        /// </summary>
        int UNF_DEF_AREA = 2;  // 指定範囲からのマージン.
        public int nL;
        public int nT;
        public int nR;
        public int nB;
        public int nCL;
        public int nCT;
        public int nCR;
        public int nCB;
        public UNF_UNFVALUE clrDiff;  // 表示補正前と補正
        public bool bChange;

        /// <summary>
        /// True only when r, g and b of clrDiff are all 0.
        /// </summary>
        public bool IsDefaultColor()
        {
            if (0 != this.clrDiff.r)
                return false;
            if (0 != this.clrDiff.g)
                return false;
            if (0 != this.clrDiff.b)
                return false;

            return true;
        }



        // リセットする
        public void Reset()
        {
            // Example: nCL 10, nCT 20, nCR 30 and nCB 40 give nL 8, nT 18, nR 32 and nB 42.
            nL = nCL - this.UNF_DEF_AREA;
            nT = nCT - this.UNF_DEF_AREA;
            nR = nCR + this.UNF_DEF_AREA;
            nB = nCB + this.UNF_DEF_AREA;
            this.clrDiff.r = 0;
            this.clrDiff.g = 0;
            this.clrDiff.b = 0;
            this.bChange = false;
        }


        // 大きさは同じか
        public bool IsEqual(UniformityHotspot pHotSpot)
        {
            // Compares the eight coordinates only; clrDiff and bChange play no part.
            if (this.nL != pHotSpot.nL)
                return false;
            if (this.nT != pHotSpot.nT)
                return false;
            if (this.nR != pHotSpot.nR)
                return false;
            if (this.nB != pHotSpot.nB)
                return false;

            if (this.nCL != pHotSpot.nCL)
                return false;
            if (this.nCT != pHotSpot.nCT)
                return false;
            if (this.nCR != pHotSpot.nCR)
                return false;
            if (this.nCB != pHotSpot.nCB)
                return false;

            return true;
        }

    }

    public class UniformityHotspotManager
    {
        public List<UniformityHotspot> list = new List<UniformityHotspot>();

        public UniformityHotspot pSelect = new UniformityHotspot();
        public bool bReset;

        // リセットする
        bool ResetSelectHotspot()
        {
            this.pSelect.Reset();

            return true;

        }

        void DeleteSelectHotspot()
        {
            // Empties the whole list, while pSelect keeps its current values.
            this.list.Clear();
        }
    }
}
