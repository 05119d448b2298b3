using System.Drawing;
using LorviZa.Controller;
using LorviZa.Service;
using System.Collections.Generic;

namespace LorviZa.Views.Pages.Contents
{
    /// <summary>
    /// プロジェクターの位置情報Json
    /// </summary>
    public class PjInfoJson
    {
        /// <summary>
        /// プロジェクターの位置情報 反転有無
        /// </summary>
        public int flip;

        /// <summary>
        /// プロジェクターの位置情報 横反転有無
        /// </summary>
        public int horizontal;

        /// <summary>
        /// プロジェクターの位置情報 横方向の重複サイズ
        /// </summary>
        public int n_horizontal;

        /// <summary>
        /// プロジェクターの位置情報 縦方向の重複サイズ
        /// </summary>
        public int n_vertical;

        /// <summary>
        /// プロジェクターの位置情報
        /// </summary>
        public int pj;

        /// <summary>
        /// プロジェクターの位置情報 回転角度
        /// </summary>
        public int rotation;

        /// <summary>
        /// プロジェクターの位置情報 縦反転有無
        /// </summary>
        public int vertical;

        /// <summary>
        /// プロジェクターの位置情報 投影エリアX位置
        /// </summary>
        public int actualX;

        /// <summary>
        /// プロジェクターの位置情報 投影エリアY位置
        /// </summary>
        public int actualY;

        /// <summary>
        /// プロジェクターの位置情報 投影エリア高さ
        /// </summary>
        public int actualHeight;
    }

    /// <summary>
    /// PJレイアウトJson
    /// </summary>
    public class PjLayoutJson
    {
        /// <summary>
        /// PJレイアウトJson 最大プロジェクターの総数横方向
        /// </summary>
        public int max_horizontial;

        /// <summary>
        /// PJレイアウトJson 最大プロジェクターの総数縦方向
        /// </summary>
        public int max_vertical;

        /// <summary>
        /// PJレイアウトJson PJの総数
        /// </summary>
        public int n_pj;

        /// <summary>
        /// PJレイアウトJson プロジェクターの位置情報
        /// </summary>
        public List<PjInfoJson> pjInfoList;
    }

    /// <summary>
    /// カーソル情報Json
    /// </summary>
    public class CursorInfoJson
    {
        /// <summary>
        /// カーソル情報Json カメラ番号
        /// </summary>
        public int cam;

        /// <summary>
        /// カーソル情報Json カーソル
        /// </summary>
        public PointF cursor;

        /// <summary>
        /// カーソル情報Json カーソルindex
        /// </summary>
        public int cursor_index;

        /// <summary>
        /// カーソル情報Json PJ番号
        /// </summary>
        public int pj;
    }

    /// <summary>
    /// PJ位置情報
    /// </summary>
    public class PjLocation
    {
        /// <summary>
        /// PJ位置情報 PJ番号
        /// </summary>
        public int pj;

        /// <summary>
        /// PJ位置情報 行(TypeがNT1600：重複エリアを除いたPJサイズ、TypeがNT3200：投影エリアサイズ)
        /// </summary>
        public int rowIndex;

        /// <summary>
        /// PJ位置情報 列(TypeがNT1600：重複エリアを除いたPJサイズ、TypeがNT3200：投影エリアサイズ)
        /// </summary>
        public int colIndex;

        /// <summary>
        /// PJ位置情報 横方向の結合数(TypeがNT1600：重複エリアを除いたPJサイズ、TypeがNT3200：投影エリアサイズ)
        /// </summary>
        public int rowSpan;
    }

    /// <summary>
    /// 出力カーソル情報
    /// </summary>
    public class OutputCursorInfo
    {
        /// <summary>
        /// カメラリンクカーソルをセットするプロジェクターのコントローラー
        /// </summary>
        public BaseController deviceController;

        /// <summary>
        /// PJ番号
        /// </summary>
        public int outputIndex;

        /// <summary>
        /// 操作対象のプロジェクターのコントローラー
        /// </summary>
        public ProjectorController pjController;

        /// <summary>
        /// プロジェクター取得値
        /// </summary>
        public IIAPjCmdValueSet valueSet;

        /// <summary>
        /// カメラリンクカーソル
        /// </summary>
        public IIACameraLinkCursor[] cursors;

        /// <summary>
        /// カーソルの点数
        /// </summary>
        public uint num;

        /// <summary>
        /// マルチポインターの線の色
        /// </summary>
        public uint gridLineColor;
    }
}
