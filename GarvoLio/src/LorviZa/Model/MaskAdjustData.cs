/*
 * Holds the masking adjustment state: a mask setting, an ordered list of mask shapes, an outline
 * and a background image path. The outline is four pairs of points for the left, right, upper and
 * lower edges, with enable, invert and init flags. DeepClone starts from a memberwise copy, which
 * also carries the fields inherited from AdjustData as shared references. It then gives the copy
 * its own MaskSetting, mask list and outline points. The selected guid and the sending flag are
 * excluded from serialization, so they live only in memory.
 */
using GarvoLio;
using GarvoLio.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace LorviZa.Model
{
    [Serializable]
    public class MaskAdjustData : AdjustData
    {
        #region [field]
        /* 書き込み済みフラグ */
        [NonSerialized]
        private bool? _requiresSending;

        /// <summary>
        /// Starts as "Line"; a binary deserializer does not run field initializers, so a restored
        /// instance holds null here instead.
        /// </summary>
        [NonSerialized]
        private string selectedGuid = "Line";
        private MaskSetting _maskSetting = new MaskSetting();
        private List<MaskDataModel> _maskList = new List<MaskDataModel>();

        // 外周線
        private bool _isLineEnable = true;
        /// <summary>
        /// Each edge of the outline is stored as two endpoints; these System.Drawing.Point values
        /// have integer coordinates and stay (0,0) until set.
        /// </summary>
        private Point _lineLeftPoint1;
        private Point _lineLeftPoint2;
        private Point _lineRightPoint1;
        private Point _lineRightPoint2;
        private Point _lineUpperPoint1;
        private Point _lineUpperPoint2;
        private Point _lineLowerPoint1;
        private Point _lineLowerPoint2;
        /// <summary>
        /// _isInitLine starts false while _isLineEnable starts true, so a new instance has the
        /// outline enabled but not yet initialized.
        /// </summary>
        private bool _isInitLine;
        private bool _isLineInvert;
        // Image:BackgroundImageExtraAdjustDataクラスから移行
        private string _imagePath = string.Empty;
        #endregion

        #region [property]
        /// <summary>
        /// 書き込み済みフラグ
        /// </summary>
        public bool? RequiresSending
        {
            // Nullable, so null is kept apart from true and false; as a non-serialized field it
            // comes back null after binary deserialization.
            get { return _requiresSending; }
            set { _requiresSending = value; }
        }
        public string SelectedGuid { get => selectedGuid; set => selectedGuid = value; }
        public bool IsInitLine { get => _isInitLine; set => _isInitLine = value; }
        public bool IsLineEnable { get => _isLineEnable; set => _isLineEnable = value; }
        public bool IsLineInvert { get => _isLineInvert; set => _isLineInvert = value; }
        public MaskSetting MaskSetting { get => _maskSetting; set => _maskSetting = value; }
        public List<MaskDataModel> MaskList { get => _maskList; set => _maskList = value; }
        public Point LineLeftPoint1 { get => _lineLeftPoint1; set => _lineLeftPoint1 = value; }
        public Point LineLeftPoint2 { get => _lineLeftPoint2; set => _lineLeftPoint2 = value; }
        public Point LineRightPoint1 { get => _lineRightPoint1; set => _lineRightPoint1 = value; }
        public Point LineRightPoint2 { get => _lineRightPoint2; set => _lineRightPoint2 = value; }
        public Point LineUpperPoint1 { get => _lineUpperPoint1; set => _lineUpperPoint1 = value; }
        public Point LineUpperPoint2 { get => _lineUpperPoint2; set => _lineUpperPoint2 = value; }
        public Point LineLowerPoint1 { get => _lineLowerPoint1; set => _lineLowerPoint1 = value; }
        public Point LineLowerPoint2 { get => _lineLowerPoint2; set => _lineLowerPoint2 = value; }
        public string ImagePath { get => _imagePath; set => _imagePath = value; }

        #endregion

        #region [method]
        public MaskAdjustData DeepClone()
        {
            var result = (MaskAdjustData)this.MemberwiseClone();
            // MaskSetting holds only value-type fields, so its clone is fully independent;
            // MaskSetting and MaskList must be non-null here or this throws.
            result.MaskSetting = this.MaskSetting.DeepClone();
            // Each mask is copied with MaskDataModel.DeepClone in the same order, so the clone's
            // list can be edited without touching the original; a null entry throws.
            result.MaskList = new List<MaskDataModel>(this.MaskList.Select(item =>
            {
                return item.DeepClone();
            }).ToList());

            // Every outline endpoint is rebuilt from its X and Y, so the copy holds the same eight
            // coordinates.
            result.LineLeftPoint1 = new Point(this.LineLeftPoint1.X, this.LineLeftPoint1.Y);
            result.LineLeftPoint2 = new Point(this.LineLeftPoint2.X, this.LineLeftPoint2.Y);
            result.LineUpperPoint1 = new Point(this.LineUpperPoint1.X, this.LineUpperPoint1.Y);
            result.LineUpperPoint2 = new Point(this.LineUpperPoint2.X, this.LineUpperPoint2.Y);
            result.LineRightPoint1 = new Point(this.LineRightPoint1.X, this.LineRightPoint1.Y);
            result.LineRightPoint2 = new Point(this.LineRightPoint2.X, this.LineRightPoint2.Y);
            result.LineLowerPoint1 = new Point(this.LineLowerPoint1.X, this.LineLowerPoint1.Y);
            result.LineLowerPoint2 = new Point(this.LineLowerPoint2.X, this.LineLowerPoint2.Y);

            return result;
        }
        #endregion
    }
}
