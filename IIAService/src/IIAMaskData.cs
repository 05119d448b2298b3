/*
 * Gathers the mask settings for one device: two native mask handles, the frame size, enable and
 * invert flags for the bitmap and the line masks, the bitmap mask bytes and a list of line
 * segments. Each member is a plain property with no checks. Keeping the flags, sizes and data
 * consistent is therefore left to the code that fills the object.
 */
using System;
using System.Collections.Generic;

namespace LorviZa.Service
{
    public class IIAMaskData
    {
        /// <summary>
        /// Starts as IntPtr.Zero, and this class never creates or releases the native object, so
        /// its owner manages the object's lifetime.
        /// </summary>
        private IntPtr _iRmiaGeoMaskFrame = IntPtr.Zero;
        /// <summary>
        /// Geometryマスク設定用IRmiaGeoMask
        /// </summary>
        public IntPtr IRmiaGeoMaskFrame
        {
            get { return _iRmiaGeoMaskFrame; }
            set { _iRmiaGeoMaskFrame = value; }
        }

        private IntPtr _IRmiaGeoMaskLine = IntPtr.Zero;
        /// <summary>
        /// Geometryマスク設定用IRmiaGeoMask
        /// </summary>
        public IntPtr IRmiaGeoMaskLine
        {
            get { return _IRmiaGeoMaskLine; }
            set { _IRmiaGeoMaskLine = value; }
        }

        private int _frameSizeHor;
        /// <summary>
        /// 機材の水平解像度サイズ
        /// </summary>
        public int FrameSizeHor
        {
            get { return _frameSizeHor; }
            set { _frameSizeHor = value; }
        }

        /// <summary>
        /// This is the vertical counterpart of FrameSizeHor, and both stay 0 until they are set.
        /// </summary>
        private int _frameSizeVer;
        public int FrameSizeVer
        {
            get { return _frameSizeVer; }
            set { _frameSizeVer = value; }
        }

        private bool _isAvailableBitmapMask;
        public bool IsAvailableBitmapMask
        {
            get { return _isAvailableBitmapMask; }
            set { _isAvailableBitmapMask = value; }
        }

        private bool _isAvailableLineMask;
        public bool IsAvailableLineMask
        {
            get { return _isAvailableLineMask; }
            set { _isAvailableLineMask = value; }
        }

        private bool _isBitmapInvertON;
        public bool IsBitmapInvertON {
            get { return _isBitmapInvertON; }
            set { _isBitmapInvertON = value; }
        }

        private bool _isLineInvertON;
        public bool IsLineInvertON {
            get { return _isLineInvertON; }
            set { _isLineInvertON = value; }
        }

        /// <summary>
        /// Starts as an empty list, but the setter stores any list reference it is given, including
        /// null.
        /// </summary>
        private List<byte> _maskFrameData = new List<byte>();
        public List<byte> MaskFrameData {
            get { return _maskFrameData; }
            set { _maskFrameData = value; }
        }

        private List<IIALineMaskInfo> _lineMaskList = new List<IIALineMaskInfo>();
        public List<IIALineMaskInfo> LineMaskList {
            get { return _lineMaskList;  }
            set { _lineMaskList = value; }
        }
    }
}
