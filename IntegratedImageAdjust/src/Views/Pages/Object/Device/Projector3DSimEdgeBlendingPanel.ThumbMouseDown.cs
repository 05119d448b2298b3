/*
 * Handles a left click on an anchor thumb by recording the matching anchor point as the selection,
 * turning on its Bezier handling when the mode requires it, and then showing the selected point.
 */
using System;
using System.Linq;
using LorviZa.Controls;
using LorviZa.Models;
using Wpf.Ui;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device
{
    /// <summary>
    ///  [3DSIM 向けエッジブレンディングをする]
    ///  3DSIM background 画像をエッジブレンディングで利用する塗りつぶし領域の疑似画像を作成する
    /// </summary>
    public partial class Projector3DSimEdgeBlendingPanel : UiPage
    {
        /// <summary>
        /// アンカーポイント選択時の処理
        /// </summary>
        private void Thumb_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.Primitives.Thumb selectedThumb = (System.Windows.Controls.Primitives.Thumb)sender;
            // The match is on the string form of the thumb's DataContext, and Single throws unless
            // exactly one anchor key matches, so keys must be unique.
            _selectedAnchorPoint = _anchorPointList.Where(o => o.Key == selectedThumb.DataContext.ToString()).Single();

            if (_bezierModeFlg && !_selectedAnchorPoint.Tag.Contains("3") && !_selectedAnchorPoint.IsEnableBezier)
            {
                // bezierモードONでタグが3ではない場合はここで有効化する
                EnableBezier();
            }
            // Runs after any Bezier enabling, whether or not the condition above held.
            ShowSelectedPoint();
        }
    }
}
