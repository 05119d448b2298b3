/*
 * WarpAdjustData holds the settings of one warp adjustment as a serializable object. These
 * settings are the grid size and control-point counts, per-channel grid points, a base grid,
 * Bezier edge points with enable flags, four-corner, linearity, pincushion and keystone values,
 * display option flags, and aspect values kept for restore. Each property only reads or writes its
 * backing field, with no range check, no link to other properties and no change notification.
 * Callers therefore keep related values, such as point counts and list lengths, consistent
 * themselves. DeepClone is the one method with logic: it copies every field and then gives the
 * clone its own copies of the nine lists.
 */
using System.Windows;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Point = System.Windows.Point;

namespace LorviZa.Model
{
    /// <summary>
    /// WarpAdjustData型
    /// </summary>
    [Serializable]
    public class WarpAdjustData : AdjustData
    {
        /// <summary>
        /// GridSize is stored apart from _gridNumH and _gridNumV, and nothing here keeps them in
        /// step, so changing one leaves the others as they were.
        /// </summary>
        private int _gridSize;
        /// <summary>
        /// These three lists have no property setter, so only this class can replace them.
        /// DeepClone does that by assigning the fields of the clone directly.
        /// </summary>
        private List<PointF> _gridDataListR = new List<PointF>();
        private List<PointF> _gridDataListG = new List<PointF>();
        private List<PointF> _gridDataListB = new List<PointF>();

        /// <summary>
        /// These three FMP indexes start at 0 and are stored as given, so any int, including a
        /// negative one, passes through unchanged.
        /// </summary>
        private int _fmpAdjMode = 0;
        private int _fmpGeoAdjTabIdx = 0;
        private int _fmpGeoAdjMidPanelIdx = 0;
        private bool _isGridSquare;
        /// <summary>
        /// The Bezier edge lists use System.Windows.Point, with double coordinates through the
        /// using alias, while the grid lists use System.Drawing.PointF, with float coordinates.
        /// DeepClone keeps each list in its own type.
        /// </summary>
        private List<Point> _bezierTopPoints = new List<Point>();
        private List<Point> _bezierBottomPoints = new List<Point>();
        private List<Point> _bezierLeftPoints = new List<Point>();
        private List<Point> _bezierRightPoints = new List<Point>();
        /// <summary>
        /// Nothing here ties the length of this list to the Bezier point lists, so a caller that
        /// indexes one by the other must keep their lengths matched.
        /// </summary>
        private List<bool> _bezierPointEnable = new List<bool>();

        /// <summary>
        /// The grid starts at 2 by 2 control points rather than zero, so a new instance already has
        /// a usable grid size.
        /// </summary>
        private int _gridNumH = 2;
        /// <summary>
        /// Like _gridNumH, this value is never compared with the length of any grid list, so a
        /// count and its points can disagree.
        /// </summary>
        private int _gridNumV = 2;
        private bool _isKyeStone = false;
        /// <summary>
        /// The eight four-corner values hold a vertical and a horizontal offset for each corner,
        /// upper-left, upper-right, bottom-left and bottom-right, and all start at 0.
        /// </summary>
        private double _fourCornerUL_V = 0;
        private double _fourCornerUL_H = 0;
        private double _fourCornerUR_V = 0;
        private double _fourCornerUR_H = 0;
        private double _fourCornerBL_V = 0;
        private double _fourCornerBL_H = 0;
        private double _fourCornerBR_V = 0;
        private double _fourCornerBR_H = 0;
        /// <summary>
        /// The base grid starts as an empty list, so DeepClone of a new instance copies an empty
        /// list rather than failing.
        /// </summary>
        private List<PointF> _baseGridData = new List<PointF>();
        private bool _linearityAuto = false;
        private double _linearityV = 0;
        private double _linearityH = 0;
        /// <summary>
        /// The four pincushion values hold the top, bottom, left and right sides separately, and
        /// all start at 0.
        /// </summary>
        private double _pincushionU = 0;
        private double _pincushionD = 0;
        private double _pincushionL = 0;
        private double _pincushionR = 0;
        /// <summary>
        /// The auto flag and the rotation value are separate fields, so turning the flag on or off
        /// leaves the stored rotation as it was.
        /// </summary>
        private bool _fourCornerRotationAuto = false;
        private double _fourCornerRotation = 0;
        /// <summary>
        /// The keystone rotations and shifts start at 0, while _keyStoneDistance starts at 2. A new
        /// instance therefore reads as rotations 0, shifts 0 and distance 2.
        /// </summary>
        private double _keyStoneRotationX = 0;
        private double _keyStoneRotationY = 0;
        private double _keyStoneShiftX = 0;
        private double _keyStoneShiftY = 0;
        /// <summary>
        /// KeyStoneDistance starts at 2, not 0, unlike the other keystone values.
        /// </summary>
        private double _keyStoneDistance = 2;
        private bool _keyStoneRotationAuto = false;
        private double _keyStoneRotation = 0;
        /// <summary>
        /// Of the option flags, only the guide line and control point flags start as true. A new
        /// instance shows those two and hides the grid, cursor and coordinates.
        /// </summary>
        private bool _optionGridCheck = false;
        private int _optionGridColor = 0;
        private bool _optionCursorCheck = false;
        private bool _optionGuideLineCheck = true;
        private bool _optionControlPointCheck = true;
        private bool _optionCoordinateCheck = false;
        private int _optionCoordinateMode = 0;
        /// <summary>
        /// This is an int, not a bool. It starts at -1, which is a third state besides the values a
        /// flag would hold.
        /// </summary>
        private int _isGeoEnable = -1;
        private bool _midPanelBezierMode = false;
        private bool _optionAspectRatioCheck = false;
        private int _optionAspectIndex = 0;
        /// <summary>
        /// This flag has no initializer, so it starts false. Unlike _optionAspectIndexForRestore,
        /// it has no value that marks it as never stored.
        /// </summary>
        private bool _optionAspectRatioCheckForRestore;
        /// <summary>
        /// This starts at -1 while OptionAspectIndex starts at 0, so a restore value that was never
        /// stored can be told apart from index 0.
        /// </summary>
        private int _optionAspectIndexForRestore = -1;
        /// <summary>
        /// The error flag starts false and only changes when a caller sets it.
        /// </summary>
        private bool _isReadWarpDataError = false;


        /// <summary>
        /// グリッドサイズ
        /// </summary>
        public int GridSize
        {
            get
            {
                return _gridSize;
            }
            set
            {
                // The setter stores any value, including 0 or a negative one, without touching
                // GridNumH, GridNumV or the grid lists.
                _gridSize = value;
            }
        }

        /// <summary>
        /// This property has no setter, so callers change this list in place. DeepClone gives
        /// the clone its own copy of it.
        /// </summary>
        public List<PointF> GridDataListR
        {
            get { return _gridDataListR; }
        }

        /// <summary>
        /// This property has no setter, so callers change this list in place. DeepClone gives
        /// the clone its own copy of it.
        /// </summary>
        public List<PointF> GridDataListG
        {
            get { return _gridDataListG; }
        }

        /// <summary>
        /// This property has no setter, so callers change this list in place. DeepClone gives
        /// the clone its own copy of it.
        /// </summary>
        public List<PointF> GridDataListB
        {
            get { return _gridDataListB; }
        }
        /// <summary>
        /// The setter replaces the list reference, and DeepClone relies on that to give the clone
        /// its own copy of the points.
        /// </summary>
        public List<PointF> BaseGridData
        {
            get { return _baseGridData; }
            // Assigning a list stores the caller's reference, so the object and the caller share
            // it until a DeepClone. A null assigned here makes DeepClone throw
            // ArgumentNullException from Select.
            set { _baseGridData = value; }
        }

        public List<Point> BezierTopPoints
        {
            get { return _bezierTopPoints; }
            // Like the other Bezier setters, this stores the list reference as given, so later
            // changes made through the caller's list show here. A null list makes DeepClone throw.
            set { _bezierTopPoints = value; }
        }

        public List<Point> BezierBottomPoints
        {
            get { return _bezierBottomPoints; }
            set { _bezierBottomPoints = value; }
        }

        public List<Point> BezierLeftPoints
        {
            get { return _bezierLeftPoints; }
            set { _bezierLeftPoints = value; }
        }

        public List<Point> BezierRightPoints
        {
            get { return _bezierRightPoints; }
            set { _bezierRightPoints = value; }
        }

        /// <summary>
        /// DeepClone copies this list, so a clone does not share it with the original.
        /// </summary>
        public List<bool> BezierPointEnable
        {
            get { return _bezierPointEnable; }
            // The stored list is shared with the caller until a clone is made, and null makes
            // DeepClone throw from ToList.
            set { _bezierPointEnable = value; }
        }

        /// <summary>
        /// Fields are copied by MemberwiseClone first. The four Bezier edge lists, BaseGridData,
        /// GridDataListR, GridDataListG, GridDataListB and BezierPointEnable are then replaced
        /// with new lists of copied values, so a change to them through one object does not show
        /// in the other.
        /// </summary>
        public WarpAdjustData DeepClone()
        {
            // MemberwiseClone copies every field of this object, including those declared in
            // AdjustData. Value fields such as the grid counts and keystone doubles are then
            // independent, but every reference field still points at the same object as the
            // original until the lines below replace it.
            var newData = (WarpAdjustData)this.MemberwiseClone();
            // Point is a struct, so the copy that matters is the new list. For a top list of (0,0)
            // and (10,5), the clone gets a new two-element list with the same points, and adding a
            // point to the clone's list leaves the original with two.
            newData.BezierTopPoints = BezierTopPoints.Select(p => new Point(p.X, p.Y)).ToList();
            newData.BezierBottomPoints = BezierBottomPoints.Select(p => new Point(p.X, p.Y)).ToList();
            newData.BezierLeftPoints = BezierLeftPoints.Select(p => new Point(p.X, p.Y)).ToList();
            newData.BezierRightPoints = BezierRightPoints.Select(p => new Point(p.X, p.Y)).ToList();
            // BaseGridData is replaced through its property, while the three channel lists below
            // are replaced through their fields because they have no setter.
            newData.BaseGridData = BaseGridData.Select(p => new PointF(p.X, p.Y)).ToList();
            // Writing the private field of another instance is allowed because newData is the same
            // class. The result is that the R, G and B lists of the clone and the original no
            // longer share storage.
            newData._gridDataListR = _gridDataListR.Select(p => new PointF(p.X, p.Y)).ToList();
            newData._gridDataListG = _gridDataListG.Select(p => new PointF(p.X, p.Y)).ToList();
            newData._gridDataListB = _gridDataListB.Select(p => new PointF(p.X, p.Y)).ToList();
            // Enumerable.ToList on a list of bools makes a new list of the same values in the same
            // order, so toggling a flag in the clone does not change the original.
            newData.BezierPointEnable = BezierPointEnable.ToList();

            // Only the nine lists replaced above are separate. Any other reference-typed field
            // inherited from AdjustData is still shared between the clone and the original.
            return newData;
        }
        public int FmpAdjMode
        {
            get
            {
                return _fmpAdjMode;
            }
            set
            {
                _fmpAdjMode = value;
            }
        }
        public int FmpGeoAdjTabIdx
        {
            get
            {
                return _fmpGeoAdjTabIdx;
            }
            set
            {
                _fmpGeoAdjTabIdx = value;
            }
        }
        public int FmpGeoAdjMidPanelIdx
        {
            get
            {
                return _fmpGeoAdjMidPanelIdx;
            }
            set
            {
                _fmpGeoAdjMidPanelIdx = value;
            }
        }

        public bool IsGridSquare
        {
            get
            {
                return _isGridSquare;
            }
            set
            {
                _isGridSquare = value;
            }
        }

        public int GridNumH
        {
            get
            {
                return _gridNumH;
            }
            set
            {
                // The count is stored unchecked. A value of 0, a negative value, or a count that
                // does not match the points in the grid lists is accepted.
                _gridNumH = value;
            }
        }

        public int GridNumV
        {
            get
            {
                return _gridNumV;
            }
            set
            {
                _gridNumV = value;
            }
        }

        public bool IsKyeStone
        {
            get
            {
                return _isKyeStone;
            }
            set
            {
                // Setting this flag does not reset or recompute the keystone rotation, shift or
                // distance values, so they keep their last stored values.
                _isKyeStone = value;
            }
        }

        public double FourCornerUL_V
        {
            get
            {
                return _fourCornerUL_V;
            }
            set
            {
                _fourCornerUL_V = value;
            }
        }

        public double FourCornerUL_H
        {
            get
            {
                return _fourCornerUL_H;
            }
            set
            {
                _fourCornerUL_H = value;
            }
        }

        public double FourCornerUR_V
        {
            get
            {
                return _fourCornerUR_V;
            }
            set
            {
                _fourCornerUR_V = value;
            }
        }

        public double FourCornerUR_H
        {
            get
            {
                return _fourCornerUR_H;
            }
            set
            {
                _fourCornerUR_H = value;
            }
        }

        public double FourCornerBL_V
        {
            get
            {
                return _fourCornerBL_V;
            }
            set
            {
                _fourCornerBL_V = value;
            }
        }

        public double FourCornerBL_H
        {
            get
            {
                return _fourCornerBL_H;
            }
            set
            {
                _fourCornerBL_H = value;
            }
        }

        public double FourCornerBR_V
        {
            get
            {
                return _fourCornerBR_V;
            }
            set
            {
                _fourCornerBR_V = value;
            }
        }

        public double FourCornerBR_H
        {
            get
            {
                return _fourCornerBR_H;
            }
            set
            {
                _fourCornerBR_H = value;
            }
        }

        public bool LinearityAuto
        {
            get
            {
                return _linearityAuto;
            }
            set
            {
                // The auto flag and the two linearity values are independent, so switching auto
                // leaves LinearityV and LinearityH as they were.
                _linearityAuto = value;
            }
        }

        public double LinearityV
        {
            get
            {
                return _linearityV;
            }
            set
            {
                _linearityV = value;
            }
        }

        public double LinearityH
        {
            get
            {
                return _linearityH;
            }
            set
            {
                _linearityH = value;
            }
        }

        public double PincushionU
        {
            get
            {
                return _pincushionU;
            }
            set
            {
                _pincushionU = value;
            }
        }

        public double PincushionD
        {
            get
            {
                return _pincushionD;
            }
            set
            {
                _pincushionD = value;
            }
        }

        public double PincushionL
        {
            get
            {
                return _pincushionL;
            }
            set
            {
                _pincushionL = value;
            }
        }

        public double PincushionR
        {
            get
            {
                return _pincushionR;
            }
            set
            {
                _pincushionR = value;
            }
        }

        public bool FourCornerRotationAuto
        {
            get
            {
                return _fourCornerRotationAuto;
            }
            set
            {
                // This setter changes only the flag, and FourCornerRotation keeps its stored
                // value.
                _fourCornerRotationAuto = value;
            }
        }

        public double FourCornerRotation
        {
            get
            {
                return _fourCornerRotation;
            }
            set
            {
                _fourCornerRotation = value;
            }
        }

        public double KeyStoneRotationX
        {
            get
            {
                return _keyStoneRotationX;
            }
            set
            {
                _keyStoneRotationX = value;
            }
        }

        public double KeyStoneRotationY
        {
            get
            {
                return _keyStoneRotationY;
            }
            set
            {
                _keyStoneRotationY = value;
            }
        }

        public double KeyStoneShiftX
        {
            get
            {
                return _keyStoneShiftX;
            }
            set
            {
                _keyStoneShiftX = value;
            }
        }

        public double KeyStoneShiftY
        {
            get
            {
                return _keyStoneShiftY;
            }
            set
            {
                _keyStoneShiftY = value;
            }
        }

        public double KeyStoneDistance
        {
            get
            {
                return _keyStoneDistance;
            }
            set
            {
                // The distance is stored as given, with no lower bound, so 0 or a negative value
                // replaces the initial 2.
                _keyStoneDistance = value;
            }
        }

        public bool KeyStoneRotationAuto
        {
            get
            {
                return _keyStoneRotationAuto;
            }
            set
            {
                // As with the four-corner rotation, this flag is separate from KeyStoneRotation,
                // and setting it changes only the flag.
                _keyStoneRotationAuto = value;
            }
        }

        public double KeyStoneRotation
        {
            get
            {
                return _keyStoneRotation;
            }
            set
            {
                _keyStoneRotation = value;
            }
        }

        public bool OptionGridCheck
        {
            get
            {
                return _optionGridCheck;
            }
            set
            {
                _optionGridCheck = value;
            }
        }

        public int OptionGridColor
        {
            get
            {
                return _optionGridColor;
            }
            set
            {
                // The color is kept as an int index and is stored without a range check.
                _optionGridColor = value;
            }
        }

        public bool OptionCursorCheck
        {
            get
            {
                return _optionCursorCheck;
            }
            set
            {
                _optionCursorCheck = value;
            }
        }

        public bool OptionGuideLineCheck
        {
            get
            {
                return _optionGuideLineCheck;
            }
            set
            {
                _optionGuideLineCheck = value;
            }
        }

        public bool OptionControlPointCheck
        {
            get
            {
                return _optionControlPointCheck;
            }
            set
            {
                _optionControlPointCheck = value;
            }
        }

        public bool OptionCoordinateCheck
        {
            get
            {
                return _optionCoordinateCheck;
            }
            set
            {
                _optionCoordinateCheck = value;
            }
        }

        public int OptionCoordinateMode
        {
            get
            {
                return _optionCoordinateMode;
            }
            set
            {
                // The coordinate mode is an int that starts at 0 and is stored without a check,
                // separately from OptionCoordinateCheck.
                _optionCoordinateMode = value;
            }
        }

        /// <summary>
        /// Values other than the initial -1 are set by callers. This class does not check the
        /// range.
        /// </summary>
        public int IsGeoEnable
        {
            get => this._isGeoEnable;
            set => this._isGeoEnable = value;
        }

        public bool MidPanelBezierMode
        {
            get
            {
                return _midPanelBezierMode;
            }
            set
            {
                // This flag is stored alone, and setting it does not change the Bezier lists or
                // FmpGeoAdjMidPanelIdx.
                _midPanelBezierMode = value;
            }
        }

        public bool OptionAspectRatioCheck
        {
            get
            {
                return _optionAspectRatioCheck;
            }
            set
            {
                _optionAspectRatioCheck = value;
            }
        }
        public int OptionAspectIndex
        {
            get
            {
                return _optionAspectIndex;
            }
            set
            {
                // The index starts at 0 and is never copied to or from OptionAspectIndexForRestore
                // by this class, so callers move values between the two.
                _optionAspectIndex = value;
            }
        }
        public bool OptionAspectRatioCheckForRestore
        {
            get
            {
                return _optionAspectRatioCheckForRestore;
            }
            set
            {
                // Like the index for restore, this flag is written only by callers, and this class
                // never fills it from OptionAspectRatioCheck.
                _optionAspectRatioCheckForRestore = value;
            }
        }
        public int OptionAspectIndexForRestore
        {
            get
            {
                return _optionAspectIndexForRestore;
            }
            set
            {
                // While this still reads -1, no restore index has been stored. For example, after
                // OptionAspectIndex is set to 3 alone, this property still returns -1.
                _optionAspectIndexForRestore = value;
            }
        }
        /// <summary>
        /// This only holds a flag that callers set. Nothing in this class reads it.
        /// </summary>
        public bool IsReadWarpDataError
        {
            get
            {
                return _isReadWarpDataError;
            }
            set
            {
                _isReadWarpDataError = value;
            }
        }
    }
}
