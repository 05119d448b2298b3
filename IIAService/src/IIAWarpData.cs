/*
 * Holds plain containers for per-channel geometric warp data and white-balance data, built around
 * native handles. IIAWarpData keeps three RmiaPosition2D grids, one each for red, green and blue,
 * with GridSizeVer rows and GridSizeHor columns. The grids are allocated only once both sizes are
 * non-zero. IIAWhiteBalanceData pairs a color-info handle with a picture tag.
 */
using System;

namespace LorviZa.Service
{
    public class IIAWarpData
    {
        private int hor;
        private int ver;
        public System.IntPtr IRmiaGeoAdjustInfo { get; set; }

        public System.IntPtr IRmiaGeoOtherScreenTagR { get; set; }

        public System.IntPtr IRmiaGeoOtherScreenTagG { get; set; }

        public System.IntPtr IRmiaGeoOtherScreenTagB { get; set; }

        public int GridSizeHor
        {
            get
            {
                return this.hor;
            }
            set
            {
                this.hor = value;
                // Each size setter reallocates all three grids and discards their earlier
                // contents. For example, setting GridSizeHor to 4 while ver is 0 allocates
                // nothing; setting GridSizeVer to 3 afterwards allocates three 3x4 arrays indexed
                // [ver, hor]. Setting a size back to 0 leaves the old grids in place.
                if (this.hor != 0 && this.ver != 0)
                {
                    this.position2D_R = new RmiaPosition2D[this.ver, this.hor];
                    this.position2D_G = new RmiaPosition2D[this.ver, this.hor];
                    this.position2D_B = new RmiaPosition2D[this.ver, this.hor];
                }
            }
        }
        public int GridSizeVer
        {
            get
            {
                return this.ver;
            }
            set
            {
                this.ver = value;
                if (this.hor != 0 && this.ver != 0)
                {
                    this.position2D_R = new RmiaPosition2D[this.ver, this.hor];
                    this.position2D_G = new RmiaPosition2D[this.ver, this.hor];
                    this.position2D_B = new RmiaPosition2D[this.ver, this.hor];
                }
            }
        }

        private RmiaPosition2D[,] position2D_R;
        private RmiaPosition2D[,] position2D_G;
        private RmiaPosition2D[,] position2D_B;

        /// <summary>
        /// The getters return the array itself, so callers fill the grid in place. Each grid is
        /// null until both sizes have been set.
        /// </summary>
        public RmiaPosition2D[,] WarpDataR
        {
            get
            {
                return this.position2D_R;
            }
        }

        public RmiaPosition2D[,] WarpDataG
        {
            get
            {
                return this.position2D_G;
            }
        }

        public RmiaPosition2D[,] WarpDataB
        {
            get
            {
                return this.position2D_B;
            }
        }
    }

    public class IIAWhiteBalanceData
    {
        private RmiaGeoPictureTag _pictureTag;

        public IntPtr IRmiaGeoColorInfo
        {
            get { return this._iRmiaGeoColorInfo; }
            set { this._iRmiaGeoColorInfo = value; }
        }

        public RmiaGeoPictureTag PictureTag
        {
            get { return this._pictureTag; }
            set { this._pictureTag = value; }
        }

        /// <summary>
        /// IRmiaGeoColorInfo
        /// </summary>
        private IntPtr _iRmiaGeoColorInfo = IntPtr.Zero;
    }
}
