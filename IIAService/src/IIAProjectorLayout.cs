/*
 * Arranges projectors in a vertical by horizontal by stack grid stored as one flat list, with a
 * second flat list of virtual outputs keyed by the same grid position. Every accessor turns the
 * three indices into one list position with the same formula. Setting any dimension rebuilds the
 * projector list and discards assigned projectors, so all three dimensions should be set before
 * projectors are placed; the output list is untouched by those setters.
 */
using LorviZa.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorviZa.Service
{
    public class IIAProjectorLayout
    {
        private int hor;
        private int ver;
        private int stack;
        private RmiaProjectorLayoutType layoutType;
        private RmiaProjectorType projectorType;
        /// <summary>
        /// InitPjObjectList pre-fills this with one empty object per grid cell; SetProjector
        /// overwrites slots but never grows the list.
        /// </summary>
        List<IIAPjObject> iIAPjObject = new List<IIAPjObject>();
        /// <summary>
        /// Not pre-filled: it grows only through Insert in SetFmpOutputVirtual, so a slot can be
        /// set only when its index is at most the current count.
        /// </summary>
        List<IIAFmpVirtualOutput> iIAFmpVirtualOutputs = new List<IIAFmpVirtualOutput>();

        public int VerNum {
            get
            {
                return ver;
            }
            set
            {
                ver = value;
                InitPjObjectList();
            }
        }

        public int HorNum
        {
            get
            {
                return hor;
            }
            set
            {
                hor = value;
                InitPjObjectList();
            }
        }

        public int StackNum
        {
            get
            {
                return stack;
            }
            set
            {
                stack = value;
                InitPjObjectList();
            }
        }

        public RmiaProjectorLayoutType LayoutType
        {
            get { return layoutType; }
            set { layoutType = value; }
        }

        public RmiaProjectorType ProjectorType
        {
            get { return projectorType; }
            set { projectorType = value; }
        }

        public void SetProjector(int iverIdx, int ihorIdx, int istackIdx, IIAPjObject pjObj)
        {
            // The vertical index varies slowest and the stack index fastest. With HorNum 3 and
            // StackNum 2, cell (ver 1, hor 2, stack 1) maps to ((3*1)+2)*2+1 = 11. An index
            // outside the list makes the List indexer throw here, unlike GetProjector.
            int index = ((HorNum * iverIdx) + ihorIdx) * StackNum + istackIdx;
            iIAPjObject[index] = pjObj;
        }

        public IIAPjObject GetProjector(int iverIdx, int ihorIdx, int istackIdx)
        {
            int index = ((HorNum * iverIdx) + ihorIdx) * StackNum + istackIdx;
            if (index >= 0 && index <= iIAPjObject.Count()-1)
            {
                return iIAPjObject[index];
            }
            return null;
        }

        private void InitPjObjectList()
        { 
            iIAPjObject.Clear();
            // Until all three dimensions are positive the list stays empty, so while they are set
            // one at a time GetProjector returns null for every cell.
            if (HorNum > 0 && VerNum > 0 && StackNum > 0)
            {
                for (int i = 0; i < HorNum * VerNum * StackNum; i++)
                {
                    iIAPjObject.Add(new IIAPjObject());
                }
            }
        }

        public void SetFmpOutputVirtual(int iverIdx, int ihorIdx, int istackIdx, IIAFmpVirtualOutput fmpVirtualOutput)
        {
            int index = ((HorNum * iverIdx) + ihorIdx) * StackNum + istackIdx;
            // Removal happens at the computed index, not where the object was found, so the two
            // only match if the same object already sits in that slot. A non-null output also
            // replaces whatever output already sits in that slot. Passing null removes
            // nothing unless the list holds a null.
            if (iIAFmpVirtualOutputs.Contains(fmpVirtualOutput)
                || (fmpVirtualOutput != null && index < iIAFmpVirtualOutputs.Count))
            {
                iIAFmpVirtualOutputs.RemoveAt(index);
            }
            if (fmpVirtualOutput != null)
            {
                iIAFmpVirtualOutputs.Insert(index, fmpVirtualOutput);
            }
        }

        public IIAFmpVirtualOutput GetFmpOutputVirtual(int iverIdx, int ihorIdx, int istackIdx)
        {
            int index = ((HorNum * iverIdx) + ihorIdx) * StackNum + istackIdx;
            // Cells beyond the outputs inserted so far give null rather than throwing, and entries
            // keep positions computed under whatever dimensions applied when they were inserted.
            if (index >= 0 && index <= iIAFmpVirtualOutputs.Count() - 1)
            {
                return iIAFmpVirtualOutputs[index];
            }
            return null;
        }
    }
}
