/*
 * Handles a left-button press on an anchor-point thumb: it finds the anchor whose key equals the
 * thumb's DataContext text, enables Bezier editing for it when Bezier mode allows, then shows the
 * selection.
 */
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LorviZa.Controls;
using Wpf.Ui.Controls;

namespace LorviZa.Views.Pages.Object.Device.FMP;

/// <summary>
/// Fmp3DSimEdgeBlendingPanel.xaml の相互作用ロジック
/// </summary>
public partial class Fmp3DSimEdgeBlendingPanel : UiPage
{
    #region "アンカーポイント制御"

    /// <summary>
    /// Thumb の MouseLeftButtonDown イベントハンドラー
    /// </summary>
    /// <param name="sender">送信元オブジェクト</param>
    /// <param name="e">イベント引数</param>
    private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var thumb = (Thumb)sender;
        // Single throws unless exactly one anchor key matches, so keys must be unique.
        _selectedAnchorPoint = _anchorPointList
            .Where(o => o.Key == thumb.DataContext.ToString())
            .Single();

        // Anchors whose Tag contains "3", or that already have Bezier enabled, are skipped.
        if (_bezierModeFlg
            && !_selectedAnchorPoint.Tag.Contains("3")
            && !_selectedAnchorPoint.IsEnableBezier
        )
        {
            EnableBezier();
        }

        ShowSelectedPoint();
    }
    #endregion
}
