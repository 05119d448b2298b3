/*
 * Bundles one projector lens's specification into a serializable struct. It holds throw ratio
 * bounds, aspect settings, shift points, per-aspect shift ranges, brightness, panel size and lens
 * kind. Many values are strings kept beside numeric fields. Because this is a struct, a copy
 * duplicates the scalar fields, but the copy shares the array fields. LensTransmittance is left
 * out of Newtonsoft.Json output.
 */
using Newtonsoft.Json;
using System;

namespace LorviZa.Model
{
    [Serializable]
    public struct ProjectorLensTypeObject
    {
        #region #6.レンズの処理

        public string LensName;
        public string f_;
        public string F_;
        public string ThrowRatio;
        public double ThrowRatioMin;
        public double ThrowRatioMax;
        public ProjectorAspect defaultAspect;
        public ProjectorAspect aspect;
        public int Polygon;
        public string ShiftDirection;
        /// <summary>
        /// Arrays are references: copying this struct shares the array, and it is null until
        /// assigned.
        /// </summary>
        public LensShiftVp[] LensShiftVp;
        public string VS1;
        public string VS2;
        public string HS1;
        public string HS2;
        public string A0;
        public string A3;
        public string L0;
        public string L5;
        public string L6;
        public float LensShiftOffsetV;
        public AspectRatio[] AspectRatio;
        /// <summary>
        /// ズームレンズ全倍率
        /// </summary>
        public double Zoom;

        /// <summary>
        /// 明るさ(WUXGAを100%に補正した値)の計算前
        /// 将来的に常時補正を検討できるように間を空けて保持しておく
        /// </summary>
        public double Lumen;
        /// <summary>
        /// 明るさ(WUXGAを100%に補正した値)の計算前
        /// 将来的に常時補正を検討できるように間を空けて保持しておく
        /// </summary>
        public double LumenCenter;

        public int aspectIndex;
        /// <summary>
        /// 明るさパース前
        /// </summary>
        public double Brightness1;

        /// <summary>
        /// 将来的に常時補正を検討できるように間を空けて保持しておく
        /// </summary>
        public double Brightness2;
        public string NativeAspectRatio;
        public float F;
        public float f;
        public float D;
        public string Dimensions;
        public string MinProjectionDistance;
        public string MaxProjectionDistance;

        public float PanelDiagonal;
        public float PanelWidth;
        public float PanelHeight;

        public LensTypeEnum LensType;

        /// <summary>
        /// JsonIgnore skips this member, so after Newtonsoft.Json deserializing it holds its type's
        /// default.
        /// </summary>
        [JsonIgnore]
        public LensTransmittance LensTransmittance;

        #endregion #6.レンズの処理
    }
}
