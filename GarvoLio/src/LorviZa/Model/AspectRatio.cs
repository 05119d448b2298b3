using System;

namespace LorviZa.Model
{
    /// <summary>
    /// Several calculation values are strings, not floats, so callers must parse them. In a default
    /// struct the string fields are null and the float fields are 0.
    /// </summary>
    [Serializable]
    public struct AspectRatio
    {
        /// <summary>
        /// 画面の最小サイズ
        /// </summary>
        public float FixMinScreenSize;

        /// <summary>
        /// 画面の最大サイズ
        /// </summary>
        public float FixMaxScreenSize;

        /// <summary>
        /// 修正方法を決める計算式に使用する第1値
        /// </summary>
        public float FixCaluclateValue1;

        /// <summary>
        /// 修正方法を決める計算式に使用する第2値
        /// </summary>
        public float FixCaluclateValue2;

        /// <summary>
        /// 修正方法を決める計算式に使用する第3値
        /// </summary>
        public string FixCaluclateValue3;

        /// <summary>
        /// シフトによるアスペクト比調整最小範囲の画面の最小サイズ
        /// </summary>
        public float MinMinScreenSize;

        /// <summary>
        /// シフトによるアスペクト比調整最小範囲の画面の最大サイズ
        /// </summary>
        public float MinMaxScreenSize;

        /// <summary>
        /// シフトによるアスペクト比調整最大範囲の画面の最小サイズ
        /// </summary>
        public float MaxMinScreenSize;

        /// <summary>
        /// シフトによるアスペクト比調整最大範囲の画面の最大サイズ
        /// </summary>
        public float MaxMaxScreenSize;

        /// <summary>
        /// シフトによるアスペクト比での最小範囲の計算式に使用する第1値
        /// </summary>
        public float MinCaluclateValue1;

        /// <summary>
        /// シフトによるアスペクト比での最小範囲の計算式に使用する第2値
        /// </summary>
        public float MinCaluclateValue2;

        /// <summary>
        /// シフトによるアスペクト比での最小範囲の計算式に使用する第3値
        /// </summary>
        public string MinCaluclateValue3;

        /// <summary>
        /// シフトによるアスペクト比での最大範囲の計算式に使用する第1値
        /// </summary>
        public float MaxCaluclateValue1;

        /// <summary>
        /// シフトによるアスペクト比での最大範囲の計算式に使用する第2値
        /// </summary>
        public float MaxCaluclateValue2;

        /// <summary>
        /// シフトによるアスペクト比での最大範囲の計算式に使用する第3値
        /// </summary>
        public string MaxCaluclateValue3;
        /// <summary>
        /// シフトによるアスペクト比での最大範囲のシフト上限値
        /// </summary>
        public string MaxLimitValue;
        /// <summary>
        /// パラメータ計算に使用する変数1
        /// </summary>
        public string Parameter1;
        /// <summary>
        /// パラメータ計算に使用する変数2
        /// </summary>
        public string Parameter2;
        /// <summary>
        /// パラメータ計算に使用する変数3
        /// </summary>
        public string Parameter3;
        /// <summary>
        /// パラメータ計算に使用する変数4
        /// </summary>
        public string Parameter4;
        /// <summary>
        /// パラメータ計算に使用する変数5
        /// </summary>
        public string Parameter5;
    }
}
