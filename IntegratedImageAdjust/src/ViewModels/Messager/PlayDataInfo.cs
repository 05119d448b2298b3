using System;
using System.Windows;

namespace LorviZa.ViewModels.Messager
{
    /// <summary>
    /// プレビュー再生先（ネイティブのウィンドウハンドルとそのホスト要素）を伝えるメッセージ
    /// </summary>
    public class PlayDataInfo
    {
        /// <summary>
        /// 動画を描画する PictureBox のハンドル
        /// </summary>
        public IntPtr? Handle { get; set; }

        /// <summary>
        /// ハンドルをホストする要素
        /// </summary>
        public FrameworkElement Element { get; set; }
    }
}
