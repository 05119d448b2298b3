/*
 * Wraps a VisualShape with an ID, an external flag and an updating flag, and exposes the shape's
 * contour type through Type. Two contours are equal, and hash alike, by shape and external flag
 * only, so ContourID and the updating flag do not affect comparisons or use as dictionary keys.
 */
using System;
namespace LorviZa.Utilities
{
    /// <summary>
    /// 輪郭情報を管理する輪郭クラスです。
    /// </summary>
    public class Contour
    {
        /// <summary>
        /// 輪郭IDを取得または設定します。
        /// </summary>
        internal int ContourID
        {
            get { return _contourID; }
            set { _contourID = value; }
        }
        /// <summary>
        /// 外側かどうかを取得または設定します。
        /// </summary>
        public bool IsExternal
        {
            get { return _isExternal; }
            set { _isExternal = value; }
        }
        /// <summary>
        /// 対象の図形情報を取得または設定します。
        /// </summary>
        public VisualShape Shape
        {
            get { return _shape; }
            internal set { _shape = value; }
        }
        /// <summary>
        /// 輪郭の種別を取得します。
        /// </summary>
        public ContourUtil.ViewerTools Type
        {
            get { return _shape.ContourType; }
        }
        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public Contour(VisualShape shape)
        {
            // A null shape is rejected because Type, ToString and GetHashCode dereference the
            // shape without checking it.
            if (shape == null)
            {
                throw new ArgumentNullException("shape");
            }

            _shape = shape;
            // New contours start with ID zero and are marked external; callers change these
            // through the setters.
            _contourID = 0;
            _isExternal = true;
        }
        /// <summary>
        /// 更新状態を設定します。
        /// </summary>
        internal void HandleUpdatingMessage(bool newUpdating)
        {
            _updating = newUpdating;
        }
        /// <summary>
        /// 内部の項目文字列を返します。
        /// </summary>
        public override string ToString()
        {
            return "Contour: Type=" + Type.ToString()
                + ", Shape=" + Shape.ToString();
        }
        #region 比較メンバー

        /// <summary>
        /// ContourクラスのEquals()メソッドです。
        /// </summary>
        public bool Equals(Contour other)
        {
            // Shapes are compared with the static object.Equals, so two null shapes count as equal
            // and otherwise the shape's own Equals decides; ContourID and _updating are ignored.
            return ((other != null) && Equals(_shape, other._shape) && (_isExternal == other._isExternal));
        }
        /// <summary>
        /// ContourクラスのObject.Equalsメソッドです。
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) { return false; }
            // An exact type match is required, so a derived contour never equals a plain Contour
            // even with the same shape and flag.
            if (obj.GetType() != GetType()) { return false; }
            var tmp = (Contour)obj;
            return Equals(tmp);
        }
        /// <summary>
        /// ContourクラスのGetHashCodeメソッドです。
        /// </summary>
        public override int GetHashCode()
        {
            // XORs the same two fields that Equals compares, so equal contours get equal hashes;
            // for one shape, the external and internal contours differ only by the flag's hash,
            // which is 1 for true and 0 for false.
            return _shape.GetHashCode() ^ _isExternal.GetHashCode();
        }

        #endregion
        #region メンバー変数
        /// <summary>
        /// 輪郭のIDです。
        /// </summary>
        private int _contourID;
        /// <summary>
        /// 対象の図形情報です。
        /// </summary>
        internal VisualShape _shape;
        /// <summary>
        /// 外側かどうかを表すフラグです。
        /// </summary>
        private bool _isExternal;
        /// <summary>
        /// 更新中の状態です。
        /// </summary>
        internal bool _updating;
        #endregion
    }
}
