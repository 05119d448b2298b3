/*
 * Holds one edge-blending adjustment as an AdjustData: a blending setting, four optional locations
 * (suffixes L, T, R and B), inside and outside brightness, gamma, an image path and two flags.
 * Every property stores and returns its backing field with no validation, so keeping the values
 * consistent is left to callers. DeepClone builds an independent copy. It clones the object
 * memberwise and then replaces each owned sub-object with that sub-object's own DeepClone. Edits
 * made to the copy's nested objects therefore never reach the source.
 */
using System;

namespace LorviZa.Model
{
    [Serializable]
    public class EdgeBlendingAdjustData : AdjustData
    {
        public EdgeBlendingSetting EbSetting
        {
            get
            {
                return _ebSetting;
            }
            set
            {
                _ebSetting = value;
            }
        }

        /// <summary>
        /// EbLocationL and its T, R and B siblings start as null, unlike the other sub-objects, so
        /// any reader must allow for a missing location.
        /// </summary>
        public EdgeBlendingLocation EbLocationL
        {
            get
            {
                return _ebLocationL;
            }
            set
            {
                _ebLocationL = value;
            }
        }

        public EdgeBlendingLocation EbLocationT
        {
            get
            {
                return _ebLocationT;
            }
            set
            {
                _ebLocationT = value;
            }
        }

        public EdgeBlendingLocation EbLocationR
        {
            get
            {
                return _ebLocationR;
            }
            set
            {
                _ebLocationR = value;
            }
        }

        public EdgeBlendingLocation EbLocationB
        {
            get
            {
                return _ebLocationB;
            }
            set
            {
                _ebLocationB = value;
            }
        }

        public EdgeBlendingBright EbBrightInside
        {
            get
            {
                return _ebBrightInside;
            }
            set
            {
                _ebBrightInside = value;
            }
        }

        public EdgeBlendingBright EbBrightOutside
        {
            get
            {
                return _ebBrightOutside;
            }
            set
            {
                _ebBrightOutside = value;
            }
        }

        public EdgeBlendingGamma EbGamma
        {
            get
            {
                return _ebGamma;
            }
            set
            {
                _ebGamma = value;
            }
        }

        /// <summary>
        /// Defaults to a bare file name with no directory part.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return _imagePath;
            }
            set
            {
                _imagePath = value;
            }
        }

        public bool ReloadFlg
        {
            get
            {
                return _reloadFlg;
            }
            set
            {
                _reloadFlg = value;
            }
        }

        public bool AutoFlg
        {
            get
            {
                return _autoFlg;
            }
            set
            {
                _autoFlg = value;
            }
        }


        private EdgeBlendingSetting _ebSetting = new EdgeBlendingSetting();
        private EdgeBlendingLocation _ebLocationL;
        private EdgeBlendingLocation _ebLocationT;
        private EdgeBlendingLocation _ebLocationR;
        private EdgeBlendingLocation _ebLocationB;
        private EdgeBlendingBright _ebBrightInside = new EdgeBlendingBright();
        private EdgeBlendingBright _ebBrightOutside = new EdgeBlendingBright();
        private EdgeBlendingGamma _ebGamma = new EdgeBlendingGamma();
        private string _imagePath = "manual_Edgeblending.png";
        private bool _reloadFlg;
        private bool _autoFlg;

        public EdgeBlendingAdjustData DeepClone()
        {
            // MemberwiseClone copies every field shallowly, including fields inherited from
            // AdjustData. The flags and the ImagePath string are therefore already correct, and
            // only the reference-typed sub-objects below need replacing.
            EdgeBlendingAdjustData ebAdjustData = ((EdgeBlendingAdjustData)this.MemberwiseClone());
            // EbSetting, the two brightness objects and EbGamma are dereferenced without a null
            // check. They must be non-null here, or DeepClone throws NullReferenceException.
            ebAdjustData.EbSetting = this.EbSetting.DeepClone();
            // The four locations may be null; the ?. operator carries null into the copy instead
            // of throwing.
            ebAdjustData.EbLocationL = this.EbLocationL?.DeepClone();
            ebAdjustData.EbLocationT = this.EbLocationT?.DeepClone();
            ebAdjustData.EbLocationR = this.EbLocationR?.DeepClone();
            ebAdjustData.EbLocationB = this.EbLocationB?.DeepClone();
            ebAdjustData.EbBrightInside = this.EbBrightInside.DeepClone();
            ebAdjustData.EbBrightOutside = this.EbBrightOutside.DeepClone();
            ebAdjustData.EbGamma = this.EbGamma.DeepClone();
            return ebAdjustData;
        }
    }
}
