/*
 * Pressing a thumb selects the anchor point whose key matches the thumb's data context, optionally
 * enables Bezier on it, then shows the selection.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Wpf.Ui.Controls;
using CommunityToolkit.Mvvm.Messaging;
using Wpf.Ui.Appearance;
using LorviZa.ViewModels.FMP;
using System.Windows.Input.Manipulations;
using LorviZa.Controls;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// Interaction logic for FmpEdgeBlendingPanel.xaml
    /// </summary>
    public partial class FmpEdgeBlendingPanel : UiPage
    {
        #region Edge Blending        

        private void Thumb_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var thumb = (Thumb)sender;
            // Single throws unless exactly one anchor key equals the thumb's data context text.
            _selectedAnchorPoint = _anchorPointList.Where(o => o.Key == thumb.DataContext.ToString()).Single();
            // Bezier CP
            if (_bezierModeFlg && !_selectedAnchorPoint.Tag.Contains("3") && !_selectedAnchorPoint.IsEnableBezier)
            {
                // Runs only in Bezier mode, for a point not yet Bezier-enabled whose tag lacks
                // "3".
                EnableBezier();
            }
            // Runs on every press, after any Bezier enabling.
            ShowSelectedPoint();
        }

        #endregion        
    }
}
