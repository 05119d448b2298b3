/*
 * Restores an earlier selection in the black-level panel from a selection type and up to three
 * GUIDs. Polygon, Image and Blank selections are broadcast through WeakReferenceMessenger on the
 * BlackLevelSelectedChange token. Blank also hides the anchor points, the bezier lines and the
 * border, and resets the current marker fields. Point and bezier-handle selections are rebuilt in
 * order: the parent shape is found in m_uiDictionary and selected, the canvas selection is
 * cleared, then the anchor thumb is selected, then the handle thumb. ClearPolygonBorder performs
 * the same border and marker reset as the Blank branch.
 */
using CommunityToolkit.Mvvm.Messaging;
using LorviZa.Controls;
using LorviZa.IntegratedImageAdjust;
using LorviZa.Models;
using LorviZa.ViewModels.FMP;
using LorviZa.ViewModels.Messager;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace LorviZa.Views.Pages.FMP
{
    /// <summary>
    /// FmpBlackLevelPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class FmpBlackLevelPanel : BasePage
    {
        /// <summary>
        /// Compares the entry's element by reference with the element the canvas currently holds as
        /// selected.
        /// </summary>
        private bool IsCanvasSelectedElement(KeyValuePair<string, UIElement> q)
        {
            return q.Value == m_Canvas.SelectedElement;
        }

        /// <summary>
        /// Resume State set polygon Border
        /// </summary>
        public void RestoreOldSelectedElement(FmpBlackLevelSelectableElementType oldSelectedElementType, string oldSelectedElementGuid, string oldSelectedBezierPointParentGuid, string oldPointParentPolygonGuid)
        {
            // Polygon and Image share one path: only the GUID is sent, and receivers of
            // BlackLevelSelectedChange perform the selection.
            if (oldSelectedElementType == FmpBlackLevelSelectableElementType.Polygon || oldSelectedElementType == FmpBlackLevelSelectableElementType.Image)
            {
                var send = oldSelectedElementGuid;
                WeakReferenceMessenger.Default.Send(send, MessageToken.BlackLevelSelectedChange);
            }
            else if (oldSelectedElementType == FmpBlackLevelSelectableElementType.Blank)
            {
                // The literal "Blank" is sent on the same token in place of a GUID, so receivers
                // can tell an empty selection from an element.
                var send = "Blank";
                WeakReferenceMessenger.Default.Send(send, MessageToken.BlackLevelSelectedChange);

                // Hides every anchor point, and the bezier handle lines along with them.
                foreach (var item in m_anchorPoints)
                {
                    item.IsVisibility = false;
                    SetBezierLineVisibility(false);
                }

                // The marker and element fields get fresh empty instances rather than null.
                m_currentBezierBorder.Visibility = Visibility.Hidden;
                m_currentBezierBorder.Tag = null;
                _currentSelectMarker = new CubicBezierPolygon();
                m_currentSeletedUIelement = new FrameworkElement();
            }
            else if (oldSelectedElementType == FmpBlackLevelSelectableElementType.Point)
            {
                // If the parent polygon is no longer in m_uiDictionary, shape selection is
                // skipped, but the anchor lookup below still runs.
                if (m_uiDictionary.ContainsKey(oldPointParentPolygonGuid))
                {
                    var a = m_uiDictionary[oldPointParentPolygonGuid];
                    SelectShape(a);
                    
                    //take the old shape off the secection
                    m_Canvas.SelectedElement = null;
                }

                // The anchor is matched by Key; with no match, no thumb is selected.
                var k = m_anchorPoints.FirstOrDefault(n => n.Key == oldSelectedElementGuid);
                if (k != null)
                {
                    SelectThumb(k.Thumb);
                }
            }
            else if (oldSelectedElementType == FmpBlackLevelSelectableElementType.BezierPoint1)
            {
                if (m_uiDictionary.ContainsKey(oldPointParentPolygonGuid))
                {
                    var a = m_uiDictionary[oldPointParentPolygonGuid];
                    SelectShape(a);
                    //take the old shape off the secection
                    m_Canvas.SelectedElement = null;
                }

                // For a handle, the anchor is looked up by the handle's parent GUID, not by
                // oldSelectedElementGuid, and it is selected before the handle.
                var k = m_anchorPoints.FirstOrDefault(n => n.Key == oldSelectedBezierPointParentGuid);
                if (k != null)
                {
                    SelectThumb(k.Thumb);
                }
                // Runs even when no anchor matched, selecting the first bezier handle thumb.
                SelectBezierThumb(m_BezierPoint1.Thumb);
            }
            else if (oldSelectedElementType == FmpBlackLevelSelectableElementType.BezierPoint2)
            {
                //1. select the polygon
                if (oldPointParentPolygonGuid != oldSelectedElementGuid)
                {
                    // This shape step is skipped when the parent polygon GUID equals the selected
                    // element GUID.
                    if (m_uiDictionary.ContainsKey(oldPointParentPolygonGuid))
                    {
                        var a = m_uiDictionary[oldPointParentPolygonGuid];
                        SelectShape(a);
                        //take the old shape off the secection
                        m_Canvas.SelectedElement = null;
                    }
                }

                //2. select the point
                var k = m_anchorPoints.FirstOrDefault(n => n.Key == oldSelectedBezierPointParentGuid);
                if (k != null)
                {
                    SelectThumb(k.Thumb);
                }
                //3. select the bezier point
                SelectBezierThumb(m_BezierPoint2.Thumb);
            }
        }

        /// <summary>
        /// clear polygon's border
        /// </summary>
        public void ClearPolygonBorder()
        {
            // Same reset as the Blank branch, without sending a message or hiding anchors.
            m_currentBezierBorder.Visibility = Visibility.Hidden;
            m_currentBezierBorder.Tag = null;
            _currentSelectMarker = new CubicBezierPolygon();
            m_currentSeletedUIelement = new FrameworkElement();
        }
    }
}
