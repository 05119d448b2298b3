/*
 * Holds uniformity adjustment data: a list of UniformityDataModel entries plus
 * flexible-correction, cursor and test-pattern settings. RequiresSending and the selected GUID are
 * marked NonSerialized, so serializers that honour that attribute leave them out, and they come
 * back null after such a round trip. UniformityDataModel is a public-field record for one entry,
 * with step and calibration rectangles and two sets of colour values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorviZa.Model
{
    [Serializable]
    public class UniformityAdjustData : AdjustData
    {
        private List<UniformityDataModel> _uniformityList = new List<UniformityDataModel>();

        /// <summary>
        /// The nullable bool has three states: true, false, or null for not yet determined. It
        /// starts null, and because of NonSerialized it is null again after binary deserialization.
        /// </summary>
        [NonSerialized]
        private bool? _requiresSending = null;
        [NonSerialized]
        private string selectedGuid = null;

        /// <summary>
        /// The correction settings start at 0 and false; the ints are not range-checked.
        /// </summary>
        private int _flexibleCorrection = 0;
        private bool _isShowCursor = false;
        private int _flexibleCorrectionMode = 0;
        private bool _isTestPatternDisp = false;

        /// <summary>
        /// 送信の必要があるかどうかをチェックする。
        /// </summary>
        public bool? RequiresSending
        {
            get { return _requiresSending; }
            set { _requiresSending = value; }
        }

        public string SelectedGuid
        {
            get { return selectedGuid; }
            set { selectedGuid = value; }
        }
        /// <summary>
        /// 柔軟補正
        /// </summary>
        public int FlexibleCorrection
        {
            get { return _flexibleCorrection; }
            set { _flexibleCorrection = value; }
        }
        /// <summary>
        /// コードネット型補正用　カーソル表示・非表示
        /// </summary>
        public bool IsShowCursor
        {
            get { return _isShowCursor; }
            set { _isShowCursor = value; }
        }
        /// <summary>
        /// 柔軟補正モード
        /// </summary>
        public int FlexibleCorrectionMode
        {
            get { return _flexibleCorrectionMode; }
            set { _flexibleCorrectionMode = value; }
        }
        /// <summary>
        /// テストパターン
        /// </summary>
        public bool IsTestPatternDisp
        {
            get { return _isTestPatternDisp; }
            set { _isTestPatternDisp = value; }
        }
        /// <summary>
        /// 輝度・色超一様性補正データリスト
        /// </summary>
        public List<UniformityDataModel> UniformityList
        {
            // Unlike the lists in the other model classes, this one has a setter, so it can be
            // replaced wholesale or set to null after construction.
            get { return _uniformityList; }
            set { _uniformityList = value; }
        }
    }

    [Serializable]
    public class UniformityDataModel
    {
        /// <summary>
        /// guid is a plain string with no uniqueness or format check here.
        /// </summary>
        public string guid;

        //1:仮想面
        //2:QUAD_MASK
        //3:QUAD_CC
        //4:QUAD_CURSOR
        //5:IMAGE
        //6:QUAD_GRADATION
        public int type;
        public string filepath;
        public int countIndex;
        public int zIndex;

        public bool isEnable;
        public bool isGradation;
        /// <summary>
        /// gradationValue is stored independently of isGradation; setting one does not change the
        /// other.
        /// </summary>
        public double gradationValue;

        /// <summary>
        /// ステップ範囲
        /// </summary>
        public double g_left;
        public double g_top;
        public double g_width;
        public double g_height;

        /// <summary>
        /// キャリブレーション範囲
        /// </summary>
        public double c_left;
        public double c_top;
        public double c_width;
        public double c_height;

        /// <summary>
        /// r, g and b are ints and can hold values outside 0–255, while colorR, colorG and colorB
        /// are bytes limited to that range; nothing here converts between the two sets.
        /// </summary>
        public int r;
        public int g;
        public int b;

        public byte colorR;
        public byte colorG;
        public byte colorB;
    }
}
