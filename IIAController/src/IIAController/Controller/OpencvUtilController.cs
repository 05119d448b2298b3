/*
 * Wraps a native image library, called through IIAOpencvUtilNative, to build projector blending
 * masks, black-level images, edge-blend images and homographies. Each public method turns WPF-side
 * values into native structs, codes or arrays, then makes exactly one native call. Those values
 * are System.Windows.Point lists, RmiaColorRGB colours, and flip factors given as doubles. Image
 * buffers arrive as raw pointers with width, height and stride and are handed on as they are. The
 * class holds no fields, so any state kept between calls sits on the native side. For example, a
 * homography handle from CreateHomography is then given to HomographyTransform and finally to
 * DeleteHomography.
 */
using LorviZa.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace IIAController.Controller
{
    /// <summary>
    /// Has no fields of its own, so one instance can serve any number of calls; anything that
    /// persists between calls is behind IIAOpencvUtilNative.
    /// </summary>
    public class OpencvUtilController
    {
        /// <summary>
        /// Exports a mask image from a raw buffer to dstFilename, sending the source size and
        /// stride and the requested dstWidth by dstHeight to the native call. flipx and flipy are
        /// compared exactly with -1 and 1, so they work as sign factors rather than amounts.
        /// </summary>
        public void ExportMaskPng(IntPtr data, int width, int height, int stride, double flipx, double flipy, int dstWidth, int dstHeight, String dstFilename)
        {
            bool _bFlip = false;
            int _flipcode = 0;

            // A zero buffer pointer ends the call silently: no exception is thrown and no native
            // call is made.
            if(data == IntPtr.Zero)
            {
                return;
            }

            // Maps the sign pair to a flip code matching OpenCV's convention. (-1, -1) gives -1,
            // flipping both axes; (-1, 1) gives 1, mirroring left-right; (1, -1) gives 0,
            // mirroring top-bottom. Any other pair, such as (1, 1) or a value like 0.5, leaves
            // _bFlip false.
            if ((flipx == -1) && (flipy == -1))
            {
                _bFlip = true;
                _flipcode = -1;
            }
            else if ((flipx == -1) && (flipy == 1))
            {
                _bFlip = true;
                _flipcode = 1;
            }
            else if ((flipx == 1) && (flipy == -1))
            {
                _bFlip = true;
                _flipcode = 0;
            }

            // When no flip is wanted, _flipcode is still 0, the same value the top-bottom case
            // uses, so only _bFlip tells those two cases apart.
            IIAOpencvUtilNative.iiaExportMaskPng(data, width, height, stride, _bFlip, _flipcode, dstWidth, dstHeight, dstFilename);
        }

        /// <summary>
        /// Follows the same path as ExportMaskPng, with the same zero-pointer return and flip
        /// mapping, but ends in the native colour export.
        /// </summary>
        public void ExportMaskPngColor(IntPtr data, int width, int height, int stride, double flipx, double flipy, int dstWidth, int dstHeight, String dstFilename)
        {
            bool _bFlip = false;
            int _flipcode = 0;

            if (data == IntPtr.Zero)
            {
                return;
            }

            // Flip mapping identical to ExportMaskPng: (-1, -1) to -1, (-1, 1) to 1, (1, -1) to 0,
            // anything else to no flip.
            if ((flipx == -1) && (flipy == -1))
            {
                _bFlip = true;
                _flipcode = -1;
            }
            else if ((flipx == -1) && (flipy == 1))
            {
                _bFlip = true;
                _flipcode = 1;
            }
            else if ((flipx == 1) && (flipy == -1))
            {
                _bFlip = true;
                _flipcode = 0;
            }

            IIAOpencvUtilNative.iiaExportMaskPngColor(data, width, height, stride, _bFlip, _flipcode, dstWidth, dstHeight, dstFilename);
        }

        /// <summary>
        /// Sends four edge segments, each a start and an end point, plus the mask size and target
        /// path to the native call.
        /// </summary>
        public void CreateMaskPng(OpencvPoint topS, OpencvPoint topE, OpencvPoint leftS, OpencvPoint leftE, OpencvPoint rightS, OpencvPoint rightE, OpencvPoint bottomS, OpencvPoint bottomE, int width, int height, String dstFilename)
        {
            // The points go by ref, but they are this method's own parameter copies, so anything
            // the native side writes into them never reaches the caller.
            IIAOpencvUtilNative.iiaCreateMaskPng(ref topS, ref topE, ref leftS, ref leftE, ref rightS, ref rightE, ref bottomS, ref bottomE, width, height, dstFilename);
        }

        /// <summary>
        /// Passes the buffer, its geometry and blendPercent straight through; unlike the export
        /// methods, no zero-pointer check is made here.
        /// </summary>
        public void EllipseMaskBlend(IntPtr data, int width, int height, int stride, double blendPercent)
        {
            IIAOpencvUtilNative.iiaEllipseMaskBlend(data, width, height, stride, blendPercent);
        }

        public void PolygonMaskBlend(IntPtr data, int width, int height, int stride, List<Point> polypoints, double blendPercent)
        {
            // A null list throws NullReferenceException here; an empty list gives a zero-length
            // array and npoints 0.
            int npoints = polypoints.Count;
            OpencvPoint[] _points = new OpencvPoint[npoints];

            // Points are copied one by one without any Scale factor, unlike the blending-mask
            // methods below, which multiply every coordinate.
            for (int i = 0; i < npoints; i++)
            {
                _points[i] = new OpencvPoint { X = polypoints[i].X, Y = polypoints[i].Y };
            }

            // In this call the points and their count come before stride, an order that differs
            // from the other buffer calls.
            IIAOpencvUtilNative.iiaPolygonMaskBlend(data, width, height, _points, npoints, stride, blendPercent);
        }

        /// <summary>
        /// Builds four FmpBlendInfo records: index 0 left, 1 up, 2 right, 3 down. Each holds its
        /// side's marker lists, check flag and gamma, and all four go to the native call in one
        /// array. Every marker point is multiplied by Scale before it is stored, and gammas are
        /// sent exactly as given.
        /// </summary>
        public void CalcIndividualBlendingMask(IntPtr data, int width, int height, int stride, double Scale,
            List<Point> leftStartPoints, List<Point> leftWidthPoints, bool isLeftChecked, double leftGamma,
            List<Point> upStartPoints, List<Point> upWidthPoints, bool isUpChecked, double upGamma,
            List<Point> rightStartPoints, List<Point> rightWidthPoints, bool isRightChecked, double rightGamma,
            List<Point> downStartPoints, List<Point> downWidthPoints, bool isDownChecked, double downGamma)
        {
            // The native call receives the four entries in this fixed left, up, right, down order;
            // swapping the blocks below would hand markers to the wrong side.
            FmpBlendInfo[] _info = new FmpBlendInfo[4];

            _info[0].gamma = leftGamma;
            _info[0].isCheck = isLeftChecked;
            // The counts record how many of the 200 slots hold real points; slots past the count
            // keep their default values.
            _info[0].startMarker_pointsCount = leftStartPoints.Count;
            _info[0].widthMarker_pointsCount = leftWidthPoints.Count;

            // Each marker array always gets 200 slots whatever the list length; a list of more
            // than 200 points makes its copy loop throw IndexOutOfRangeException before the native
            // call.
            _info[0].startMarker_points = new OpencvPoint[200];
            _info[0].widthMarker_points = new OpencvPoint[200];

            // Both axes use the same factor: a point (120, 40) with Scale 0.5 is stored as (60,
            // 20), and Scale 1.0 leaves coordinates unchanged.
            for (int i = 0; i < leftStartPoints.Count; i++)
            {
                _info[0].startMarker_points[i] = new OpencvPoint { X = leftStartPoints[i].X * Scale, Y = leftStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < leftWidthPoints.Count; i++)
            {
                _info[0].widthMarker_points[i] = new OpencvPoint { X = leftWidthPoints[i].X * Scale, Y = leftWidthPoints[i].Y * Scale };
            }


            // Index 1, the upward side, filled by the same rules as index 0.
            _info[1].gamma = upGamma;
            _info[1].isCheck = isUpChecked;
            _info[1].startMarker_pointsCount = upStartPoints.Count;
            _info[1].widthMarker_pointsCount = upWidthPoints.Count;

            _info[1].startMarker_points = new OpencvPoint[200];
            _info[1].widthMarker_points = new OpencvPoint[200];

            for (int i = 0; i < upStartPoints.Count; i++)
            {
                _info[1].startMarker_points[i] = new OpencvPoint { X = upStartPoints[i].X * Scale, Y = upStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < upWidthPoints.Count; i++)
            {
                _info[1].widthMarker_points[i] = new OpencvPoint { X = upWidthPoints[i].X * Scale, Y = upWidthPoints[i].Y * Scale };
            }


            // Index 2, the right side, filled by the same rules.
            _info[2].gamma = rightGamma;
            _info[2].isCheck = isRightChecked;
            _info[2].startMarker_pointsCount = rightStartPoints.Count;
            _info[2].widthMarker_pointsCount = rightWidthPoints.Count;

            _info[2].startMarker_points = new OpencvPoint[200];
            _info[2].widthMarker_points = new OpencvPoint[200];

            for (int i = 0; i < rightStartPoints.Count; i++)
            {
                _info[2].startMarker_points[i] = new OpencvPoint { X = rightStartPoints[i].X * Scale, Y = rightStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < rightWidthPoints.Count; i++)
            {
                _info[2].widthMarker_points[i] = new OpencvPoint { X = rightWidthPoints[i].X * Scale, Y = rightWidthPoints[i].Y * Scale };
            }


            // Index 3, the downward side, filled by the same rules.
            _info[3].gamma = downGamma;
            _info[3].isCheck = isDownChecked;
            _info[3].startMarker_pointsCount = downStartPoints.Count;
            _info[3].widthMarker_pointsCount = downWidthPoints.Count;

            _info[3].startMarker_points = new OpencvPoint[200];
            _info[3].widthMarker_points = new OpencvPoint[200];

            for (int i = 0; i < downStartPoints.Count; i++)
            {
                _info[3].startMarker_points[i] = new OpencvPoint { X = downStartPoints[i].X * Scale, Y = downStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < downWidthPoints.Count; i++)
            {
                _info[3].widthMarker_points[i] = new OpencvPoint { X = downWidthPoints[i].X * Scale, Y = downWidthPoints[i].Y * Scale };
            }


            // The buffer pointer is not checked for zero in this method before the native call.
            IIAOpencvUtilNative.iiaCalcIndividualBlendingMask(data, width, height, stride, _info);
        }

        /// <summary>
        /// Fills the same four left, up, right, down records in the same way as
        /// CalcIndividualBlendingMask, including the Scale factor and the 200-slot limit. It
        /// differs only in the native routine it calls.
        /// </summary>
        public void CalcIndividualBlendingMaskProjectorEdgeBlending(IntPtr data, int width, int height, int stride, double Scale,
            List<Point> leftStartPoints, List<Point> leftWidthPoints, bool isLeftChecked, double leftGamma,
            List<Point> upStartPoints, List<Point> upWidthPoints, bool isUpChecked, double upGamma,
            List<Point> rightStartPoints, List<Point> rightWidthPoints, bool isRightChecked, double rightGamma,
            List<Point> downStartPoints, List<Point> downWidthPoints, bool isDownChecked, double downGamma)
        {
            FmpBlendInfo[] _info = new FmpBlendInfo[4];

            // Gamma is sent as given here; only CalcIndividualBlendingMaskProjector replaces a
            // zero gamma with 1.0.
            _info[0].gamma = leftGamma;
            _info[0].isCheck = isLeftChecked;
            _info[0].startMarker_pointsCount = leftStartPoints.Count;
            _info[0].widthMarker_pointsCount = leftWidthPoints.Count;

            _info[0].startMarker_points = new OpencvPoint[200];
            _info[0].widthMarker_points = new OpencvPoint[200];

            for (int i = 0; i < leftStartPoints.Count; i++)
            {
                _info[0].startMarker_points[i] = new OpencvPoint { X = leftStartPoints[i].X * Scale, Y = leftStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < leftWidthPoints.Count; i++)
            {
                _info[0].widthMarker_points[i] = new OpencvPoint { X = leftWidthPoints[i].X * Scale, Y = leftWidthPoints[i].Y * Scale };
            }


            _info[1].gamma = upGamma;
            _info[1].isCheck = isUpChecked;
            _info[1].startMarker_pointsCount = upStartPoints.Count;
            _info[1].widthMarker_pointsCount = upWidthPoints.Count;

            _info[1].startMarker_points = new OpencvPoint[200];
            _info[1].widthMarker_points = new OpencvPoint[200];

            for (int i = 0; i < upStartPoints.Count; i++)
            {
                _info[1].startMarker_points[i] = new OpencvPoint { X = upStartPoints[i].X * Scale, Y = upStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < upWidthPoints.Count; i++)
            {
                _info[1].widthMarker_points[i] = new OpencvPoint { X = upWidthPoints[i].X * Scale, Y = upWidthPoints[i].Y * Scale };
            }


            _info[2].gamma = rightGamma;
            _info[2].isCheck = isRightChecked;
            _info[2].startMarker_pointsCount = rightStartPoints.Count;
            _info[2].widthMarker_pointsCount = rightWidthPoints.Count;

            _info[2].startMarker_points = new OpencvPoint[200];
            _info[2].widthMarker_points = new OpencvPoint[200];

            for (int i = 0; i < rightStartPoints.Count; i++)
            {
                _info[2].startMarker_points[i] = new OpencvPoint { X = rightStartPoints[i].X * Scale, Y = rightStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < rightWidthPoints.Count; i++)
            {
                _info[2].widthMarker_points[i] = new OpencvPoint { X = rightWidthPoints[i].X * Scale, Y = rightWidthPoints[i].Y * Scale };
            }


            _info[3].gamma = downGamma;
            _info[3].isCheck = isDownChecked;
            _info[3].startMarker_pointsCount = downStartPoints.Count;
            _info[3].widthMarker_pointsCount = downWidthPoints.Count;

            _info[3].startMarker_points = new OpencvPoint[200];
            _info[3].widthMarker_points = new OpencvPoint[200];

            for (int i = 0; i < downStartPoints.Count; i++)
            {
                _info[3].startMarker_points[i] = new OpencvPoint { X = downStartPoints[i].X * Scale, Y = downStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < downWidthPoints.Count; i++)
            {
                _info[3].widthMarker_points[i] = new OpencvPoint { X = downWidthPoints[i].X * Scale, Y = downWidthPoints[i].Y * Scale };
            }


            // Same record layout as the non-projector variant, sent to a separate native routine.
            IIAOpencvUtilNative.iiaCalcIndividualBlendingMaskProjectorEdgeBlending(data, width, height, stride, _info);
        }


        /// <summary>
        /// Builds eight PJBlendInfo records. Entries 0 to 3 are the left, up, right and down blend
        /// zones, each with its own gamma and colour. Entries 4 to 7 are the matching border zones
        /// in the same side order. The non-overlap black-level colour travels in its own array, and
        /// isBlackLevelOnly is forwarded as an int unchanged.
        /// </summary>
        public void CalcIndividualBlendingMaskProjector(IntPtr data, int width, int height, int stride, double Scale, int isBlackLevelOnly,
            RmiaColorRGB rmiaColorRGBNonOverlapBL, RmiaColorRGB rmiaColorRGBBLBorder,
            List<Point> leftStartPoints, List<Point> leftWidthPoints, bool isLeftChecked, double leftGamma, RmiaColorRGB rmiaColorRGBLeft,
            List<Point> leftBorderStartPoints, List<Point> leftBorderWidthPoints, bool isLeftBorderChecked, double leftBorderGamma,
            List<Point> upStartPoints, List<Point> upWidthPoints, bool isUpChecked, double upGamma, RmiaColorRGB rmiaColorRGBUp,
            List<Point> upBorderStartPoints, List<Point> upBorderWidthPoints, bool isBorderUpChecked, double upBorderGamma,
            List<Point> rightStartPoints, List<Point> rightWidthPoints, bool isRightChecked, double rightGamma, RmiaColorRGB rmiaColorRGBRight,
            List<Point> rightBorderStartPoints, List<Point> rightBorderWidthPoints, bool isBorderRightChecked, double rightBorderGamma,
            List<Point> downStartPoints, List<Point> downWidthPoints, bool isDownChecked, double downGamma, RmiaColorRGB rmiaColorRGBDown,
            List<Point> downBorderStartPoints, List<Point> downBorderWidthPoints, bool isDownBorderChecked, double downBorderGamma
            )
        {
            // Entry k plus 4 is the border belonging to the side at entry k, so the two halves of
            // the array must stay in the same side order.
            PJBlendInfo[] _info = new PJBlendInfo[8];

            // A gamma of exactly 0.0 is replaced with 1.0: leftGamma 0.0 is sent as 1.0, while 2.2
            // is sent as 2.2. Negative or tiny non-zero values pass through untouched.
            _info[0].gamma = (leftGamma == 0.0) ? 1.0 : leftGamma;
            _info[0].isCheck = isLeftChecked;
            _info[0].startMarker_pointsCount = leftStartPoints.Count;
            _info[0].widthMarker_pointsCount = leftWidthPoints.Count;
            _info[0].startMarker_points = new OpencvPoint[200];
            _info[0].widthMarker_points = new OpencvPoint[200];
            // Colours are stored blue first: rgb[0] is B, rgb[1] is G and rgb[2] is R, which
            // matches OpenCV's default blue-green-red channel order. A colour with R 10, G 20, B
            // 30 becomes {30, 20, 10}.
            _info[0].rgb = new int[3];
            _info[0].rgb[2] = rmiaColorRGBLeft.R;
            _info[0].rgb[1] = rmiaColorRGBLeft.G;
            _info[0].rgb[0] = rmiaColorRGBLeft.B;

            for (int i = 0; i < leftStartPoints.Count; i++)
            {
                _info[0].startMarker_points[i] = new OpencvPoint { X = leftStartPoints[i].X * Scale, Y = leftStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < leftWidthPoints.Count; i++)
            {
                _info[0].widthMarker_points[i] = new OpencvPoint { X = leftWidthPoints[i].X * Scale, Y = leftWidthPoints[i].Y * Scale };
            }


            // Up side: same zero-gamma rule, blue-first colour layout and Scale factor as the left
            // side.
            _info[1].gamma = (upGamma == 0.0) ? 1.0 : upGamma;
            _info[1].isCheck = isUpChecked;
            _info[1].startMarker_pointsCount = upStartPoints.Count;
            _info[1].widthMarker_pointsCount = upWidthPoints.Count;
            _info[1].startMarker_points = new OpencvPoint[200];
            _info[1].widthMarker_points = new OpencvPoint[200];
            _info[1].rgb = new int[3];
            _info[1].rgb[2] = rmiaColorRGBUp.R;
            _info[1].rgb[1] = rmiaColorRGBUp.G;
            _info[1].rgb[0] = rmiaColorRGBUp.B;

            for (int i = 0; i < upStartPoints.Count; i++)
            {
                _info[1].startMarker_points[i] = new OpencvPoint { X = upStartPoints[i].X * Scale, Y = upStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < upWidthPoints.Count; i++)
            {
                _info[1].widthMarker_points[i] = new OpencvPoint { X = upWidthPoints[i].X * Scale, Y = upWidthPoints[i].Y * Scale };
            }


            // Right side, filled by the same rules.
            _info[2].gamma = (rightGamma == 0.0) ? 1.0 : rightGamma;
            _info[2].isCheck = isRightChecked;
            _info[2].startMarker_pointsCount = rightStartPoints.Count;
            _info[2].widthMarker_pointsCount = rightWidthPoints.Count;
            _info[2].startMarker_points = new OpencvPoint[200];
            _info[2].widthMarker_points = new OpencvPoint[200];
            _info[2].rgb = new int[3];
            _info[2].rgb[2] = rmiaColorRGBRight.R;
            _info[2].rgb[1] = rmiaColorRGBRight.G;
            _info[2].rgb[0] = rmiaColorRGBRight.B;

            for (int i = 0; i < rightStartPoints.Count; i++)
            {
                _info[2].startMarker_points[i] = new OpencvPoint { X = rightStartPoints[i].X * Scale, Y = rightStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < rightWidthPoints.Count; i++)
            {
                _info[2].widthMarker_points[i] = new OpencvPoint { X = rightWidthPoints[i].X * Scale, Y = rightWidthPoints[i].Y * Scale };
            }


            // Down side, filled by the same rules.
            _info[3].gamma = (downGamma == 0.0) ? 1.0 : downGamma;
            _info[3].isCheck = isDownChecked;
            _info[3].startMarker_pointsCount = downStartPoints.Count;
            _info[3].widthMarker_pointsCount = downWidthPoints.Count;
            _info[3].startMarker_points = new OpencvPoint[200];
            _info[3].widthMarker_points = new OpencvPoint[200];
            _info[3].rgb = new int[3];
            _info[3].rgb[2] = rmiaColorRGBDown.R;
            _info[3].rgb[1] = rmiaColorRGBDown.G;
            _info[3].rgb[0] = rmiaColorRGBDown.B;

            for (int i = 0; i < downStartPoints.Count; i++)
            {
                _info[3].startMarker_points[i] = new OpencvPoint { X = downStartPoints[i].X * Scale, Y = downStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < downWidthPoints.Count; i++)
            {
                _info[3].widthMarker_points[i] = new OpencvPoint { X = downWidthPoints[i].X * Scale, Y = downWidthPoints[i].Y * Scale };
            }


            //四角の遮光BL
            _info[4].gamma = 1.0;
            // Border entries take their enabled flag from the main side's flag, isLeftChecked
            // here, always use gamma 1.0, and all four share the rmiaColorRGBBLBorder colour.
            _info[4].isCheck = isLeftChecked;
            _info[4].startMarker_pointsCount = leftBorderStartPoints.Count;
            _info[4].widthMarker_pointsCount = leftBorderWidthPoints.Count;
            _info[4].startMarker_points = new OpencvPoint[200];
            _info[4].widthMarker_points = new OpencvPoint[200];
            _info[4].rgb = new int[3];
            _info[4].rgb[2] = rmiaColorRGBBLBorder.R;
            _info[4].rgb[1] = rmiaColorRGBBLBorder.G;
            _info[4].rgb[0] = rmiaColorRGBBLBorder.B;

            // Border marker points get the same Scale factor and the same 200-point limit as the
            // main markers.
            for (int i = 0; i < leftBorderStartPoints.Count; i++)
            {
                _info[4].startMarker_points[i] = new OpencvPoint { X = leftBorderStartPoints[i].X * Scale, Y = leftBorderStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < leftBorderWidthPoints.Count; i++)
            {
                _info[4].widthMarker_points[i] = new OpencvPoint { X = leftBorderWidthPoints[i].X * Scale, Y = leftBorderWidthPoints[i].Y * Scale };
            }


            // Upper border, enabled by isUpChecked, with the shared border colour.
            _info[5].gamma = 1.0;
            _info[5].isCheck = isUpChecked;
            _info[5].startMarker_pointsCount = upBorderStartPoints.Count;
            _info[5].widthMarker_pointsCount = upBorderWidthPoints.Count;
            _info[5].startMarker_points = new OpencvPoint[200];
            _info[5].widthMarker_points = new OpencvPoint[200];
            _info[5].rgb = new int[3];
            _info[5].rgb[2] = rmiaColorRGBBLBorder.R;
            _info[5].rgb[1] = rmiaColorRGBBLBorder.G;
            _info[5].rgb[0] = rmiaColorRGBBLBorder.B;

            for (int i = 0; i < upBorderStartPoints.Count; i++)
            {
                _info[5].startMarker_points[i] = new OpencvPoint { X = upBorderStartPoints[i].X * Scale, Y = upBorderStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < upBorderWidthPoints.Count; i++)
            {
                _info[5].widthMarker_points[i] = new OpencvPoint { X = upBorderWidthPoints[i].X * Scale, Y = upBorderWidthPoints[i].Y * Scale };
            }


            // Right border, enabled by isRightChecked, with the shared border colour.
            _info[6].gamma = 1.0;
            _info[6].isCheck = isRightChecked;
            _info[6].startMarker_pointsCount = rightBorderStartPoints.Count;
            _info[6].widthMarker_pointsCount = rightBorderWidthPoints.Count;
            _info[6].startMarker_points = new OpencvPoint[200];
            _info[6].widthMarker_points = new OpencvPoint[200];
            _info[6].rgb = new int[3];
            _info[6].rgb[2] = rmiaColorRGBBLBorder.R;
            _info[6].rgb[1] = rmiaColorRGBBLBorder.G;
            _info[6].rgb[0] = rmiaColorRGBBLBorder.B;

            for (int i = 0; i < rightBorderStartPoints.Count; i++)
            {
                _info[6].startMarker_points[i] = new OpencvPoint { X = rightBorderStartPoints[i].X * Scale, Y = rightBorderStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < rightBorderWidthPoints.Count; i++)
            {
                _info[6].widthMarker_points[i] = new OpencvPoint { X = rightBorderWidthPoints[i].X * Scale, Y = rightBorderWidthPoints[i].Y * Scale };
            }


            // Lower border, enabled by isDownChecked, with the shared border colour.
            _info[7].gamma = 1.0;
            _info[7].isCheck = isDownChecked;
            _info[7].startMarker_pointsCount = downBorderStartPoints.Count;
            _info[7].widthMarker_pointsCount = downBorderWidthPoints.Count;
            _info[7].startMarker_points = new OpencvPoint[200];
            _info[7].widthMarker_points = new OpencvPoint[200];
            _info[7].rgb = new int[3];
            _info[7].rgb[2] = rmiaColorRGBBLBorder.R;
            _info[7].rgb[1] = rmiaColorRGBBLBorder.G;
            _info[7].rgb[0] = rmiaColorRGBBLBorder.B;

            for (int i = 0; i < downBorderStartPoints.Count; i++)
            {
                _info[7].startMarker_points[i] = new OpencvPoint { X = downBorderStartPoints[i].X * Scale, Y = downBorderStartPoints[i].Y * Scale };
            }

            for (int i = 0; i < downBorderWidthPoints.Count; i++)
            {
                _info[7].widthMarker_points[i] = new OpencvPoint { X = downBorderWidthPoints[i].X * Scale, Y = downBorderWidthPoints[i].Y * Scale };
            }


            // The non-overlap black-level colour uses the same blue-first order as the per-zone
            // rgb arrays.
            int[] _rgb = new int[3];
            _rgb[2] = rmiaColorRGBNonOverlapBL.R;
            _rgb[1] = rmiaColorRGBNonOverlapBL.G;
            _rgb[0] = rmiaColorRGBNonOverlapBL.B;


            // The colour array and the eight records follow stride, then isBlackLevelOnly; the
            // buffer pointer is not checked for zero here.
            IIAOpencvUtilNative.iiaCalcIndividualBlendingMaskProjector(data, width, height, stride, _rgb, _info, isBlackLevelOnly);
        }

        /// <summary>
        /// Exports a black-level image with the same zero-pointer guard and flip-code mapping as
        /// ExportMaskPng, sending dstWidth and dstHeight alongside the source size.
        /// </summary>
        public void ExportBlackLevelPng(IntPtr data, int width, int height, int stride, double flipx, double flipy, int dstWidth, int dstHeight, String dstFilename)
        {
            bool _bFlip = false;
            int _flipcode = 0;

            if (data == IntPtr.Zero)
            {
                return;
            }

            // (-1, -1) to -1, (-1, 1) to 1, (1, -1) to 0; any other pair requests no flip.
            if ((flipx == -1) && (flipy == -1))
            {
                _bFlip = true;
                _flipcode = -1;
            }
            else if ((flipx == -1) && (flipy == 1))
            {
                _bFlip = true;
                _flipcode = 1;
            }
            else if ((flipx == 1) && (flipy == -1))
            {
                _bFlip = true;
                _flipcode = 0;
            }

            IIAOpencvUtilNative.iiaExportBlackLevelPng(data, width, height, stride, _bFlip, _flipcode, dstWidth, dstHeight, dstFilename);
        }

        /// <summary>
        /// Returns without a native call when data is zero. Otherwise strength, the source
        /// geometry, the output size and dstFilename go to the native blur routine unchanged. Note
        /// that strength comes before width in the argument list.
        /// </summary>
        public void BlurBlackLevelImg(IntPtr data, int strength, int width, int height, int stride, int dstWidth, int dstHeight, String dstFilename)
        {
            // No range check is made on strength or the sizes; only the pointer is tested.
            if (data == IntPtr.Zero)
            {
                return;
            }

            IIAOpencvUtilNative.iiaBlurBlackLevelImg(data, strength, width, height, stride, dstWidth, dstHeight, dstFilename);
        }

        /// <summary>
        /// Same guard and argument order as BlurBlackLevelImg, ending in the native median routine
        /// instead.
        /// </summary>
        public void MedianBlackLevelImg(IntPtr data, int strength, int width, int height, int stride, int dstWidth, int dstHeight, String dstFilename)
        {
            if (data == IntPtr.Zero)
            {
                return;
            }

            IIAOpencvUtilNative.iiaMedianBlackLevelImg(data, strength, width, height, stride, dstWidth, dstHeight, dstFilename);
        }

        /// <summary>
        /// Takes no arguments, so whatever it resets is held on the native side rather than in this
        /// class.
        /// </summary>
        public void ClearEdgeBlendInstance()
        {
            IIAOpencvUtilNative.iiaClearInstance();
        }

        /// <summary>
        /// Registers content under strobj with its width, height and four corner points. The
        /// corners are converted to OpencvPoint values without scaling and, unlike in
        /// CreateMaskPng, passed by value.
        /// </summary>
        public void AddContentEdgeBlendInfo(string strobj, double width, double height, Point lefttopPoint, Point righttopPoint, Point leftbottomPoint, Point rightbottomPoint)
        {
            OpencvPoint lefttop = new OpencvPoint { X = lefttopPoint.X, Y = lefttopPoint.Y };
            OpencvPoint righttop = new OpencvPoint { X = righttopPoint.X, Y = righttopPoint.Y };
            OpencvPoint leftbottom = new OpencvPoint { X = leftbottomPoint.X, Y = leftbottomPoint.Y };
            OpencvPoint rightbottom = new OpencvPoint { X = rightbottomPoint.X, Y = rightbottomPoint.Y };

            IIAOpencvUtilNative.iiaAddEdgeBlendInfo(strobj, width, height, lefttop, righttop, leftbottom, rightbottom);
        }

        /// <summary>
        /// Sends strobj, gamma, the flip flag and code, and the output filename to the native call.
        /// With no buffer pointer to test, the flip mapping always runs.
        /// </summary>
        public void SaveEdgeBlendIMG(string strobj, double gamma, double flipx, double flipy, string filename)
        {
            bool _bFlip = false;
            int _flipcode = 0;

            // Same mapping as the export methods: (-1, -1) to -1, (-1, 1) to 1, (1, -1) to 0,
            // otherwise no flip.
            if ((flipx == -1) && (flipy == -1))
            {
                _bFlip = true;
                _flipcode = -1;
            }
            else if ((flipx == -1) && (flipy == 1))
            {
                _bFlip = true;
                _flipcode = 1;
            }
            else if ((flipx == 1) && (flipy == -1))
            {
                _bFlip = true;
                _flipcode = 0;
            }

            IIAOpencvUtilNative.iiaSaveEdgeBlendIMG(strobj, gamma, _bFlip, _flipcode, filename);
        }
        /// <summary>
        /// Passes both paths and gamma through in one native call; no path or gamma check is made
        /// here.
        /// </summary>
        public void SaveEdgeBlendIMGWithGamma(string srcFilePath, string destFilePath, double gamma)
		{
            IIAOpencvUtilNative.iiaSaveEdgeBlendIMGWithGamma(srcFilePath, destFilePath, gamma);
        }

        /// <summary>
        /// pointCount is forwarded separately from selectPoints, so the caller has to keep it
        /// within the array's length; isErase goes through unchanged.
        /// </summary>
        public void FixFmpEdgeBlendingImage(string srcFilePath, OpencvPoint[] selectPoints, int pointCount, bool isErase)
        {
            IIAOpencvUtilNative.iiaFixFmpEdgeBlendingImage(srcFilePath, selectPoints, pointCount, isErase);    
           
        }
        /// <summary>
        /// strobj, inPointNum, pointList and pointCountList are inputs; the native call writes the
        /// polygon and point totals back through outPolygonNum and outPointNum.
        /// </summary>
        public void GetPolygonAndPoints(string strobj, uint inPointNum, RmiaPosition2D[] pointList, int[] pointCountList, ref uint outPolygonNum, ref uint outPointNum)
        {
            IIAOpencvUtilNative.iiaGetPolygonAndPoints(
                strobj, inPointNum, pointList, pointCountList, ref outPolygonNum, ref outPointNum);
        }

        /// <summary>
        /// Converts both point lists to OpencvPoint arrays and asks the native side for a
        /// homography, treating a return code of 1 as success. On any other code the default WPF
        /// Matrix, the identity, comes back, so a failure looks the same as an identity result.
        /// </summary>
        public System.Windows.Media.Matrix FindHomography(List<System.Windows.Point> srcPoints, List<System.Windows.Point> dstPoints)
        {
            // Array sizes come from the list counts; no length check is made on either list before
            // the native call.
            OpencvPoint[] _srcPoint = new OpencvPoint[srcPoints.Count()];
            for (int i = 0; i < srcPoints.Count; i++)
            {
                _srcPoint[i].X = srcPoints[i].X;
                _srcPoint[i].Y = srcPoints[i].Y;
            }

            OpencvPoint[] _dstPoint = new OpencvPoint[dstPoints.Count()];
            for (int i = 0; i < dstPoints.Count; i++)
            {
                _dstPoint[i].X = dstPoints[i].X;
                _dstPoint[i].Y = dstPoints[i].Y;
            }

            // Created up front so it can be passed by ref; its fields are read only when the call
            // reports success.
            IIA_Matrix _matrix = new IIA_Matrix();

            int retFindHomography = IIAOpencvUtilNative.iiaFindHomography(_srcPoint, srcPoints.Count(), _dstPoint, dstPoints.Count(), ref _matrix);

            System.Windows.Media.Matrix ret = new System.Windows.Media.Matrix();

            // Only six entries are copied, because a WPF Matrix holds just a 2 by 2 linear part
            // and a translation. M31 and M32 become OffsetX and OffsetY: M31 = 15 and M32 = -4
            // shift each point by (15, -4) after the linear part.
            if (retFindHomography == 1)
            {
                ret.M11 = _matrix.M11;
                ret.M12 = _matrix.M12;

                ret.M21 = _matrix.M21;
                ret.M22 = _matrix.M22;

                ret.OffsetX = _matrix.M31;
                ret.OffsetY = _matrix.M32;
            }

            return ret;
        }

        /// <summary>
        /// HonographyTransformに渡すパラメータを作成する
		/// </summary>
        public IntPtr CreateHomography(List<System.Windows.Point> srcPoints, List<System.Windows.Point> dstPoints)
        {
            // Same point conversion as FindHomography, but the result stays native and only a
            // handle comes back. That handle is then given to HomographyTransform and finally to
            // DeleteHomography.
            OpencvPoint[] _srcPoint = new OpencvPoint[srcPoints.Count()];
            for (int i = 0; i < srcPoints.Count; i++)
            {
                _srcPoint[i].X = srcPoints[i].X;
                _srcPoint[i].Y = srcPoints[i].Y;
            }

            OpencvPoint[] _dstPoint = new OpencvPoint[dstPoints.Count()];
            for (int i = 0; i < dstPoints.Count; i++)
            {
                _dstPoint[i].X = dstPoints[i].X;
                _dstPoint[i].Y = dstPoints[i].Y;
            }

            // Whatever the native call returns, including IntPtr.Zero, is handed back unchecked.
            return IIAOpencvUtilNative.iiaCreateHomography(_srcPoint, srcPoints.Count(), _dstPoint, dstPoints.Count());
        }

        /// <summary>
        /// srcPointをdstPointに補正する
		/// </summary>
        public void HomographyTransform(IntPtr pBlockTransfer, System.Windows.Point srcPoint, ref System.Windows.Point dstPoint)
        {
            // Copies srcPoint into an OpencvPoint; _dstPoint starts at (0, 0) and is filled by the
            // native call through ref.
            OpencvPoint _srcPoint = new OpencvPoint();
            _srcPoint.X = srcPoint.X;
            _srcPoint.Y = srcPoint.Y;

            OpencvPoint _dstPoint = new OpencvPoint();

            IIAOpencvUtilNative.iiaHomographyTransform(pBlockTransfer, ref _srcPoint, ref _dstPoint);

            // dstPoint is written only after the native call returns, with both coordinates taken
            // from _dstPoint.
            dstPoint.X = _dstPoint.X;
            dstPoint.Y = _dstPoint.Y;
        }

        /// <summary>
        /// Ends the create, transform, delete sequence for a handle obtained from CreateHomography.
        /// </summary>
        public void DeleteHomography(IntPtr pBlockTransfer)
        {
            IIAOpencvUtilNative.iiaDeleteHomography(pBlockTransfer);
        }

        /// <summary>
        /// Start and end colours go as separate ints in R, G, B order, unlike the blue-first arrays
        /// used for the projector masks; the buffer is not checked for zero.
        /// </summary>
        public void EllipseUniformityBlend(IntPtr data, int width, int height, int stride, double blendPercent, int startR, int startG, int startB, int endR, int endG, int endB)
        {
            IIAOpencvUtilNative.iiaEllipseUniformityBlend(data, width, height, stride, blendPercent, startR, startG, startB, endR, endG, endB);
        }

        /// <summary>
        /// Passes only a size and a target path to the native call, with no buffer involved.
        /// </summary>
        public void CreateBlackLevelResetPng(int width, int height, string dstFilename)
        {
            IIAOpencvUtilNative.iiaCreateBlackLevelResetPng(width, height, dstFilename);
        }
        /// <summary>
        /// Same shape as CreateBlackLevelResetPng, calling the native edge-blending reset routine.
        /// </summary>
        public void CreateEdgeBlendingResetPng(int width, int height, string dstFilename)
        {
            IIAOpencvUtilNative.iiaCreateEdgeBlendingResetPng(width, height, dstFilename);
        }


        /// <summary>
        /// Three per-channel paths in R, G, B order plus one destination path go to a single native
        /// call; no path is checked here.
        /// </summary>
        public void CombinBlackLevelRGBPng(String rFilename, String gFilename, String bFilename, String dstFilename)
        {
            IIAOpencvUtilNative.iiaCombinBlackLevelRGBPng(rFilename, gFilename, bFilename, dstFilename);
        }
    }
}
